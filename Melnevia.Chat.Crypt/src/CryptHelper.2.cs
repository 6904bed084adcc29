/*
 * Derives an OpenPGP key pair from a random seed that a mnemonic phrase can later reproduce, and
 * performs sign-then-encrypt and decrypt on UTF-8 text using ASCII-armored keys. GenerateKeyPair
 * and RecoverKeyPair both go through GenerateRsaKeysFromSeed, which feeds the seed into
 * DeterministicRandom so the same seed always drives the RSA generator the same way. The secret
 * key ring is protected with an empty passphrase, and Encrypt and Decrypt unlock it with that same
 * empty passphrase. Encrypt nests armor, encryption, compression, a one-pass signature and literal
 * data, and Decrypt unwraps that nesting in reverse.
 */
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.IO;
using System.Security.Cryptography;
using System.Text;
using MnemonikeyCs;
using MnemonikeyCs.Core;

namespace Melnevia.Chat.Crypt;

public class CryptHelper
{
    /// <summary>
    /// Creates a fresh seed, encodes it with the creation time into a mnemonic, and builds the key
    /// pair from the same seed and time. Returns the mnemonic alongside the armored keys.
    /// </summary>
    public static (string mnemonic, string publicKey, string privateKey) GenerateKeyPair(string userId)
    {
        // The seed is disposed when the method returns, after its bytes have been used.
        using var seed = Mnemonikey.GenerateRandomSeed();
        // The creation time is stored in the mnemonic because it is part of the PGP key. Recovery
        // needs both the seed and this exact time to rebuild the same key.
        var creationTime = DateTime.UtcNow;
        var mnemonic = Mnemonikey.EncodeMnemonic(seed, creationTime);
        var (publicKey, privateKey) = GenerateRsaKeysFromSeed(seed.ToBytes(), userId, creationTime);
        return (mnemonic, publicKey, privateKey);
    }

    /// <summary>
    /// Produces armored public and secret key rings. Only the RSA key material depends on the seed.
    /// </summary>
    private static (string publicKey, string privateKey) GenerateRsaKeysFromSeed(byte[] seedBytes, string userId, DateTime creationTime)
    {
        // All randomness the RSA generator draws comes from this seeded stream, so equal seeds
        // give equal primes.
        var random = new DeterministicRandom(seedBytes);
        var keyGen = new RsaKeyPairGenerator();
        keyGen.Init(new KeyGenerationParameters(random, 2048));
        var rsaKp = keyGen.GenerateKeyPair();
        // RsaGeneral marks the key for both signing and encryption. The ring holds only this one
        // key, so it serves both roles in Encrypt and Decrypt.
        var pgpKp = new PgpKeyPair(PublicKeyAlgorithmTag.RsaGeneral, rsaKp, creationTime);

        // The empty passphrase protects the secret key with AES-256, and the true flag selects a
        // SHA-1 checksum. This generator gets a fresh SecureRandom, so the armored secret ring
        // text can differ between runs for the same seed, even though the key itself is the same.
        var generator = new PgpKeyRingGenerator(
            PgpSignature.DefaultCertification,
            pgpKp,
            userId,
            SymmetricKeyAlgorithmTag.Aes256,
            string.Empty.ToCharArray(),
            true,
            null,
            null,
            new SecureRandom());

        var secretKeyRing = generator.GenerateSecretKeyRing();
        var publicKeyRing = generator.GeneratePublicKeyRing();

        using var publicKeyMs = new MemoryStream();
        using var secretKeyMs = new MemoryStream();

        // The armored stream is closed inside its own block so its footer is written before the
        // memory stream is read.
        using (var armoredOut = new ArmoredOutputStream(publicKeyMs))
        {
            publicKeyRing.Encode(armoredOut);
        }

        using (var armoredOut = new ArmoredOutputStream(secretKeyMs))
        {
            secretKeyRing.Encode(armoredOut);
        }

        // Armored output is ASCII, so decoding it as UTF-8 gives the same text.
        return (Encoding.UTF8.GetString(publicKeyMs.ToArray()), Encoding.UTF8.GetString(secretKeyMs.ToArray()));
    }

    public static bool IsValidMnemonic(string mnemonicPhrase) => Mnemonikey.IsValidMnemonic(mnemonicPhrase);

    /// <summary>
    /// Rebuilds the key pair from a valid mnemonic and returns the phrase unchanged as the first
    /// element.
    /// </summary>
    public static (string mnemonic, string publicKey, string privateKey) RecoverKeyPair(string mnemonicPhrase, string userId)
    {
        if (!IsValidMnemonic(mnemonicPhrase))
        {
            throw new ArgumentException("Invalid mnemonic phrase", nameof(mnemonicPhrase));
        }

        // The decoded creation time is passed through so the rebuilt key matches the one made by
        // GenerateKeyPair.
        var (seed, creationTime) = Mnemonikey.DecodeMnemonic(mnemonicPhrase);
        var (publicKey, privateKey) = GenerateRsaKeysFromSeed(seed.ToBytes(), userId, creationTime);
        seed.Dispose();
        return (mnemonicPhrase, publicKey, privateKey);
    }

    /// <summary>
    /// Signs the input with the caller's key and encrypts it to every recipient's encryption key.
    /// Recipients are armored public keys, not user ids. The work runs on a thread-pool task.
    /// </summary>
    internal static async Task<string> Encrypt(List<string> recipients, string privateKey, string input)
    {
        return await Task.Run(() =>
        {
            using var privStream = new MemoryStream(Encoding.UTF8.GetBytes(privateKey));
            var pgpSec = new PgpSecretKeyRingBundle(PgpUtilities.GetDecoderStream(privStream));

            // Takes the first signing key found, scanning rings in bundle order and stopping at
            // the first hit.
            PgpSecretKey? signKey = null;
            foreach (PgpSecretKeyRing keyRing in pgpSec.GetKeyRings())
            {
                foreach (PgpSecretKey pk in keyRing.GetSecretKeys())
                {
                    if (pk.IsSigningKey)
                    {
                        signKey = pk;
                        break;
                    }
                }
                if (signKey != null)
                    break;
            }

            if (signKey == null) throw new Exception("No signing key found");

            // Unlocks with an empty passphrase, which matches how GenerateRsaKeysFromSeed
            // protected the key.
            var pgpPriv = signKey.ExtractPrivateKey(string.Empty.ToCharArray());

            var pubEncKeys = new List<PgpPublicKey>();

            foreach (var rec in recipients)
            {
                // Blank entries are skipped. Each ring then adds at most its first encryption key,
                // so three recipients with one empty entry give two keys.
                if (rec == null || rec == "")
                    continue;

                using var pubStream = new MemoryStream(Encoding.UTF8.GetBytes(rec));
                var pgpPub = new PgpPublicKeyRingBundle(PgpUtilities.GetDecoderStream(pubStream));

                foreach (PgpPublicKeyRing keyRing in pgpPub.GetKeyRings())
                {
                    foreach (PgpPublicKey key in keyRing.GetPublicKeys())
                    {
                        if (key.IsEncryptionKey)
                        {
                            pubEncKeys.Add(key);
                            break;
                        }
                    }
                }
            }

            if (pubEncKeys.Count == 0) throw new Exception("No encryption keys found for recipients");

            using var outStream = new MemoryStream();
            using var armoredOut = new ArmoredOutputStream(outStream);

            // The true flag adds an integrity packet, which Decrypt requires and checks.
            var encryptedDataGenerator = new PgpEncryptedDataGenerator(SymmetricKeyAlgorithmTag.Aes256, true, new SecureRandom());
            foreach (var pubKey in pubEncKeys)
            {
                encryptedDataGenerator.AddMethod(pubKey);
            }

            // Packets nest as armor, then encryption, then ZIP compression, then the signed
            // literal data. The 64 KB buffers make the streams write partial-length packets.
            using var encryptedOut = encryptedDataGenerator.Open(armoredOut, new byte[64 * 1024]);

            var compressedDataGenerator = new PgpCompressedDataGenerator(CompressionAlgorithmTag.Zip);
            using var compressedOut = compressedDataGenerator.Open(encryptedOut);

            var signatureGenerator = new PgpSignatureGenerator(signKey.PublicKey.Algorithm, HashAlgorithmTag.Sha256);
            signatureGenerator.InitSign(PgpSignature.BinaryDocument, pgpPriv);

            // The one-pass header goes before the literal data so a reader can hash while it
            // reads. The signature itself follows the data.
            var onePassSignature = signatureGenerator.GenerateOnePassVersion(false);
            onePassSignature.Encode(compressedOut);

            var literalDataGenerator = new PgpLiteralDataGenerator();
            using var literalOut = literalDataGenerator.Open(compressedOut, PgpLiteralData.Binary, "data", DateTime.UtcNow, new byte[64 * 1024]);

            var data = Encoding.UTF8.GetBytes(input);
            literalOut.Write(data, 0, data.Length);
            // The signature is fed exactly the bytes written as literal data.
            signatureGenerator.Update(data, 0, data.Length);
            // The literal stream must close before the signature is written into the compressed
            // stream. The outer streams then close from inner to outer so each trailer is flushed
            // before the buffer is read.
            literalOut.Dispose();

            signatureGenerator.Generate().Encode(compressedOut);
            compressedOut.Dispose();
            encryptedOut.Dispose();
            armoredOut.Dispose();

            return Encoding.UTF8.GetString(outStream.ToArray());
        });
    }

    /// <summary>
    /// Decrypts an armored message with the first matching secret key, unwraps the compression and
    /// one-pass signature layers, and returns the literal text. It throws if the integrity check
    /// fails.
    /// </summary>
    internal static async Task<string> Decrypt(string privateKey, string encryptedData)
    {
        return await Task.Run(() =>
        {
            using var privStream = new MemoryStream(Encoding.UTF8.GetBytes(privateKey));
            var pgpSec = new PgpSecretKeyRingBundle(PgpUtilities.GetDecoderStream(privStream));

            using var inputStream = new MemoryStream(Encoding.UTF8.GetBytes(encryptedData));
            var decoderStream = PgpUtilities.GetDecoderStream(inputStream);
            var pgpF = new PgpObjectFactory(decoderStream);
            // The first object may be something other than the encrypted list, such as a marker
            // packet, so one more object is tried.
            var pgpObject = pgpF.NextPgpObject();

            PgpEncryptedDataList? encryptedDataList = null;

            if (pgpObject is PgpEncryptedDataList dataList)
            {
                encryptedDataList = dataList;
            }
            else
            {
                pgpObject = pgpF.NextPgpObject();
                if (pgpObject is PgpEncryptedDataList dataList2)
                {
                    encryptedDataList = dataList2;
                }
            }
            if (encryptedDataList == null) throw new Exception("Encrypted data not found");

            PgpPrivateKey? privateKeyDecrypt = null;
            PgpPublicKeyEncryptedData? encryptedData1 = null;
            // Picks the first recipient entry whose key id has a secret key in the bundle.
            foreach (PgpEncryptedData ed in encryptedDataList.GetEncryptedDataObjects())
            {
                var publicKeyEncryptedData = (PgpPublicKeyEncryptedData)ed;
                privateKeyDecrypt = pgpSec.GetSecretKey(publicKeyEncryptedData.KeyId)?.ExtractPrivateKey(string.Empty.ToCharArray());
                if (privateKeyDecrypt != null)
                {
                    encryptedData1 = publicKeyEncryptedData;
                    break;
                }
            }

            if (privateKeyDecrypt == null)
                throw new Exception("Secret key for message not found");

            using var clearStream = encryptedData1!.GetDataStream(privateKeyDecrypt);
            var pgpFact = new PgpObjectFactory(clearStream);
            pgpObject = pgpFact.NextPgpObject();

            // This is the layout Encrypt produces: compressed data holding a one-pass list
            // followed by the literal.
            if (pgpObject is PgpCompressedData compressedData)
            {
                using var compressedStream = compressedData.GetDataStream();
                var ignoreStream = new PgpObjectFactory(compressedStream);
                // If no literal is inside, pgpObject keeps this inner object and the checks below
                // see it.
                pgpObject = ignoreStream.NextPgpObject();

                if (pgpObject is PgpOnePassSignatureList)
                {
                    pgpObject = ignoreStream.NextPgpObject();
                }

                if (pgpObject is PgpLiteralData literalData)
                {
                    using var literalStream = literalData.GetInputStream();
                    using var data = new MemoryStream();
                    Streams.PipeAll(literalStream, data);
                    // Verify needs the whole stream to have been read, so the check comes after
                    // copying. Data without an integrity packet is rejected.
                    if (!encryptedData1.IsIntegrityProtected() || !encryptedData1.Verify())
                        throw new Exception("Message integrity check failed");
                    return Encoding.UTF8.GetString(data.ToArray());
                }
            }

            // This handles messages that are not compressed, where the one-pass list or literal
            // comes straight after decryption.
            if (pgpObject is PgpOnePassSignatureList)
            {
                pgpObject = pgpFact.NextPgpObject();
            }

            if (pgpObject is PgpLiteralData data2)
            {
                using var literalStream2 = data2.GetInputStream();
                using var data3 = new MemoryStream();
                Streams.PipeAll(literalStream2, data3);
                if (!encryptedData1.IsIntegrityProtected() || !encryptedData1.Verify())
                    throw new Exception("Message integrity check failed");
                return Encoding.UTF8.GetString(data3.ToArray());
            }

            // Reached when no literal data is found in either layout.
            throw new Exception("Message is not a simple encrypted file");
        });
    }

    // Helper class for deterministic random number generation
    private class DeterministicRandom : SecureRandom
    {
        /// <summary>
        /// state is a private copy of the seed and never changes. counter carries over between
        /// calls, so the output depends on the whole sequence of requests.
        /// </summary>
        private byte[] state;
        private int counter;
        private readonly SHA256 sha256 = SHA256.Create();

        public DeterministicRandom(byte[] seed)
        {
            state = (byte[])seed.Clone();
            counter = 0;
        }

        /// <summary>
        /// Fills the buffer with SHA-256(seed || counter) blocks of 32 bytes each. A 40-byte buffer
        /// takes counter 0 for bytes 0–31 and counter 1 for bytes 32–39; the other 24 bytes of that
        /// second hash are dropped.
        /// </summary>
        public override void NextBytes(byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                // BitConverter gives the counter as four bytes in the platform's byte order.
                byte[] counterBytes = BitConverter.GetBytes(counter++);
                byte[] combined = new byte[state.Length + counterBytes.Length];
                Array.Copy(state, 0, combined, 0, state.Length);
                Array.Copy(counterBytes, 0, combined, state.Length, counterBytes.Length);

                var hash = sha256.ComputeHash(combined);

                int bytesToCopy = Math.Min(hash.Length, buffer.Length - offset);
                Array.Copy(hash, 0, buffer, offset, bytesToCopy);
                offset += bytesToCopy;
            }
        }
    }
}
