/*
 * Derives PGP RSA key pairs from a Mnemonikey seed, and signs and encrypts or decrypts text with
 * armored OpenPGP keys. GenerateKeyPair draws a random seed and RecoverKeyPair decodes one from a
 * phrase. Both pass the seed bytes and a timestamp to GenerateRsaKeysFromSeed, whose RSA generator
 * draws from a DeterministicRandom seeded with those bytes. Encrypt and Decrypt take the armored
 * secret key that method produces and extract it with an empty passphrase, the one it is protected
 * with, and each runs its work on a thread-pool task.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.Utilities.IO;
using MnemonikeyCs;
using Melnevia.Chat.Abstraction.Exceptions;

namespace Melnevia.Chat.Crypt
{
    public class CryptHelper
    {
        /// <summary>
        /// Returns the phrase with armored public and secret key rings. One UTC timestamp goes into
        /// both the phrase and the key's creation time, so decoding the phrase gives RecoverKeyPair
        /// back the time it needs. The seed is disposed once its bytes have been taken.
        /// </summary>
        public static (string MnemonicPhrase, string PublicKey, string PrivateKey) GenerateKeyPair(string userId)
        {
            var seed = Mnemonikey.GenerateRandomSeed();

            DateTime timestamp = DateTime.UtcNow;
            string mnemonicPhrase = Mnemonikey.EncodeMnemonic(seed, timestamp);
            var (publicKey, privateKey) = GenerateRsaKeysFromSeed(seed.ToBytes(), userId, timestamp);
            seed.Dispose();

            return (mnemonicPhrase, publicKey, privateKey);
        }

        private static (string PublicKey, string PrivateKey) GenerateRsaKeysFromSeed(byte[] seedBytes, string userId, DateTime creationTime)
        {
            // The RSA generator takes its randomness from this source, so the same seed bytes give
            // the same 2048-bit key material.
            var drbg = new DeterministicRandom(seedBytes);

            var kpg = new RsaKeyPairGenerator();
            kpg.Init(new KeyGenerationParameters(drbg, 2048));
            var rsaKeyPair = kpg.GenerateKeyPair();

            // RsaGeneral marks the key for both signing and encryption. That is why Encrypt can
            // find this one master key both as the sender's signing key and as a recipient's
            // encryption key, without a subkey.
            PgpKeyPair pgpRsaKeyPair = new PgpKeyPair(PublicKeyAlgorithmTag.RsaGeneral, rsaKeyPair, creationTime);

            // The ring generator certifies the user ID and protects the secret key with AES-256
            // under an empty passphrase. It draws from a fresh SecureRandom rather than the seeded
            // source, so only the RSA numbers follow from the seed, not the armored text.
            var keyRingGenerator = new PgpKeyRingGenerator(
                PgpSignature.DefaultCertification,
                pgpRsaKeyPair,
                userId,
                SymmetricKeyAlgorithmTag.Aes256,
                string.Empty.ToCharArray(),
                useSha1: true,
                hashedPackets: null,
                unhashedPackets: null,
                rand: new SecureRandom()
            );

            PgpSecretKeyRing secretKeyRing = keyRingGenerator.GenerateSecretKeyRing();
            PgpPublicKeyRing publicKeyRing = keyRingGenerator.GeneratePublicKeyRing();



            // Export to Armored PGP strings
            using var publicKeyString = new MemoryStream();
            using var privateKeyString = new MemoryStream();
            // Each armored stream is disposed before ToArray so that its footer and checksum are
            // written into the buffer first.
            using (ArmoredOutputStream armoredOut = new ArmoredOutputStream(publicKeyString))
            {
                publicKeyRing.Encode(armoredOut);
            }
            using (ArmoredOutputStream armoredOut = new ArmoredOutputStream(privateKeyString))
            {
                secretKeyRing.Encode(armoredOut);
            }

            return (Encoding.UTF8.GetString(publicKeyString.ToArray()), Encoding.UTF8.GetString(privateKeyString.ToArray()));
        }



        /// <summary>
        /// Accepts armored or binary input through the decoder stream and returns the fingerprint
        /// of the ring's first public key, its master key.
        /// </summary>
        internal static byte[] Fingerprint(string publicKey)
        {
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(publicKey));
            return new PgpPublicKeyRing(PgpUtilities.GetDecoderStream(stream)).GetPublicKey().GetFingerprint();
        }

        public static bool IsValidMnemonic(string mnemonicPhrase)
        {
            return Mnemonikey.IsValidMnemonic(mnemonicPhrase);
        }

        /// <summary>
        /// The phrase is validated first, so a malformed phrase raises ArgumentException before any
        /// decoding. The decoded timestamp becomes the key's creation time again, and the phrase is
        /// returned unchanged.
        /// </summary>
        public static (string MnemonicPhrase, string PublicKey, string PrivateKey) RecoverKeyPair(string mnemonicPhrase, string userId)
        {
            if (!IsValidMnemonic(mnemonicPhrase))
            {
                throw new ArgumentException("Invalid mnemonic phrase", nameof(mnemonicPhrase));
            }


            var (decodedSeed, timestamp) = Mnemonikey.DecodeMnemonic(mnemonicPhrase);

           
            var (publicKey, privateKey) = GenerateRsaKeysFromSeed(decodedSeed.ToBytes(), userId, timestamp);
            decodedSeed.Dispose();
           

            return (mnemonicPhrase, publicKey, privateKey);
        }

        // Custom DRBG implementation
        private class DeterministicRandom : SecureRandom
        {
            /// <summary>
            /// Copy of the seed; nothing reassigns it, so every block hashes the same prefix and
            /// only the counter makes blocks differ.
            /// </summary>
            private byte[] state;
            private int counter;
            private readonly SHA256 sha256 = SHA256.Create();

            public DeterministicRandom(byte[] seed)
            {
                this.state = (byte[])seed.Clone();
                this.counter = 0;
            }

            /// <summary>
            /// Fills the buffer with 32-byte SHA-256 blocks of state followed by the counter,
            /// written as the four bytes BitConverter gives for an int in machine byte order. The
            /// unused tail of the last block is dropped: a 40-byte request takes all of block 0 and
            /// 8 bytes of block 1, and the next call starts at block 2. So the output depends on
            /// the size and order of every request, and an empty buffer consumes no block.
            /// </summary>
            public override void NextBytes(byte[] buffer)
            {
                int offset = 0;
                while (offset < buffer.Length)
                {
                    // Generate new state block
                    byte[] counterBytes = BitConverter.GetBytes(counter++);
                    byte[] combined = new byte[state.Length + counterBytes.Length];

                    Array.Copy(state, 0, combined, 0, state.Length);
                    Array.Copy(counterBytes, 0, combined, state.Length, counterBytes.Length);

                    byte[] hash = sha256.ComputeHash(combined);

                    // Copy requested bytes
                    int bytesToCopy = Math.Min(hash.Length, buffer.Length - offset);
                    Array.Copy(hash, 0, buffer, offset, bytesToCopy);
                    offset += bytesToCopy;
                }
            }
        }



        /// <summary>
        /// Produces one armored message for every recipient, signed with the first signing key
        /// found in privateKey. Each recipients entry is read as an armored public key bundle.
        /// Blank entries are skipped, and each ring adds only its first encryption-capable key, so
        /// ["", keyA] yields one recipient key from keyA's ring.
        /// </summary>
        internal static async Task<string> Encrypt(List<string> recipients, string privateKey, string input)
        {
            return await Task.Run(() =>
            {


            if (string.IsNullOrEmpty(privateKey))
                throw new MelneviaException("PRIVATE_KEY_NOT_FOUND");

            using var secretKeyStream = new MemoryStream(Encoding.UTF8.GetBytes(privateKey));
            using var outputStream = new MemoryStream();

            var secretBundle = new PgpSecretKeyRingBundle(PgpUtilities.GetDecoderStream(secretKeyStream));
            PgpSecretKey signingKey = null;
            foreach (PgpSecretKeyRing kRing in secretBundle.GetKeyRings())
            {
                foreach (PgpSecretKey key in kRing.GetSecretKeys())
                {
                    if (key.IsSigningKey) { signingKey = key; break; }
                }
                if (signingKey != null) break;
            }

            if (signingKey == null) throw new MelneviaException("SIGNING_KEY_NOT_FOUND");
            PgpPrivateKey pgpPrivKey = signingKey.ExtractPrivateKey(string.Empty.ToCharArray());

            var publicKeys = new List<PgpPublicKey>();
            foreach (var keyData in recipients)
            {
                if (string.IsNullOrEmpty(keyData)) continue;
                using var pubStream = new MemoryStream(Encoding.UTF8.GetBytes(keyData));
                var pubBundle = new PgpPublicKeyRingBundle(PgpUtilities.GetDecoderStream(pubStream));
                foreach (PgpPublicKeyRing kRing in pubBundle.GetKeyRings())
                {
                    foreach (PgpPublicKey key in kRing.GetPublicKeys())
                    {
                        if (key.IsEncryptionKey) { publicKeys.Add(key); break; }
                    }
                }
            }

            if (publicKeys.Count == 0) throw new MelneviaException("ENCRYPTION_KEYS_NOT_FOUND");



    

            // Packets nest from the outside in: armor, the encrypted packet, then compressed data
            // holding the one-pass signature, the literal data and the final signature. The
            // streams are opened in that order and closed in reverse.
            using var armoredOut = new ArmoredOutputStream(outputStream);

            // 1. Encrypt with AES-256
            var encryptedGenerator = new PgpEncryptedDataGenerator(SymmetricKeyAlgorithmTag.Aes256, true, new SecureRandom());
            // The true flag adds the integrity-protection packet that Decrypt requires. Each
            // AddMethod writes a session-key packet for that key, so any one recipient's private
            // key opens the message.
            foreach (var key in publicKeys) encryptedGenerator.AddMethod(key);

            // With a 64 KiB buffer, the packet is written in partial-length chunks instead of
            // needing its total length upfront.
            using var encryptedOut = encryptedGenerator.Open(armoredOut, new byte[1 << 16]);

            // 2. Compress
            var compressGen = new PgpCompressedDataGenerator(CompressionAlgorithmTag.Zip);
            using var compressedOut = compressGen.Open(encryptedOut);

            // 3. One-pass signature
            var signatureGenerator = new PgpSignatureGenerator(signingKey.PublicKey.Algorithm, HashAlgorithmTag.Sha256);
            signatureGenerator.InitSign(PgpSignature.BinaryDocument, pgpPrivKey);

            var onePassPacket = signatureGenerator.GenerateOnePassVersion(false);
            onePassPacket.Encode(compressedOut);

            // 4. Literal Data
            var literalGenerator = new PgpLiteralDataGenerator();
            // The signature is computed over the same UTF-8 bytes that are written into this
            // binary literal packet.
            using var literalOut = literalGenerator.Open(compressedOut, PgpLiteralData.Binary, "data", DateTime.UtcNow, new byte[1 << 16]);

            var bytes = Encoding.UTF8.GetBytes(input);
            literalOut.Write(bytes, 0, bytes.Length);
            signatureGenerator.Update(bytes, 0, bytes.Length);

            // The literal packet has to be closed before the signature packet is written after it
            // in the compressed stream.
            literalOut.Dispose();

            // Finalize Signature Packet
            var signature = signatureGenerator.Generate();
            signature.Encode(compressedOut);

           

            // Closing compression, encryption and armor in this order flushes each layer into the
            // next one. The using declarations would run only after the return, which is too late
            // for ToArray.
            compressedOut.Dispose();
            encryptedOut.Dispose();
            armoredOut.Dispose();
            return Encoding.UTF8.GetString(outputStream.ToArray());
            });
        }
        /// <summary>
        /// Opens an armored message with the first session-key packet that matches a key in
        /// privateKey and returns the literal content as UTF-8 text. Messages without integrity
        /// protection, or whose check fails, raise INTEGRITY_CHECK_FAILED. Any other packet layout
        /// ends in MESSAGE_NOT_SIMPLE_ENCRYPTED_FILE.
        /// </summary>
        internal static async Task<string> Decrypt(string privateKey, string encryptedData)
        {

            return await Task.Run(() =>
            {
                using var privateKeyStream = new MemoryStream(Encoding.UTF8.GetBytes(privateKey));
                using var encryptedStream = new MemoryStream(Encoding.UTF8.GetBytes(encryptedData));

                PgpSecretKeyRingBundle secretBundle = new PgpSecretKeyRingBundle(PgpUtilities.GetDecoderStream(privateKeyStream));
                PgpObjectFactory factory = new PgpObjectFactory(PgpUtilities.GetDecoderStream(encryptedStream));

                // One other packet, such as a marker packet, may come before the encrypted data
                // list, so a second object is tried before giving up.
                var firstObj = factory.NextPgpObject();
                PgpEncryptedDataList encDataList = null;
                if (firstObj is PgpEncryptedDataList dl) encDataList = dl;
                else
                {
                    var next = factory.NextPgpObject();
                    if (next is PgpEncryptedDataList dl2) encDataList = dl2;
                }

                if (encDataList == null) throw new MelneviaException("ENCRYPTED_DATA_NOT_FOUND");

                PgpPrivateKey privateKey2 = null;
                PgpPublicKeyEncryptedData encData = null;

                // Entries for other recipients have no matching key in the bundle, give null and
                // are passed over.
                foreach (PgpEncryptedData obj in encDataList.GetEncryptedDataObjects())
                {
                    PgpPublicKeyEncryptedData pked = (PgpPublicKeyEncryptedData)obj;
                    PgpSecretKey key = secretBundle.GetSecretKey(pked.KeyId);
                    privateKey2 = key?.ExtractPrivateKey(string.Empty.ToCharArray());
                    if (privateKey2 != null)
                    {
                        encData = pked;
                        break;
                    }
                }

                if (privateKey2 == null) throw new MelneviaException("SECRET_KEY_NOT_FOUND");

                using var clearStream = encData.GetDataStream(privateKey2);
                var clearFactory = new PgpObjectFactory(clearStream);
                var message = clearFactory.NextPgpObject();

                // Handle Compression Layer
                if (message is PgpCompressedData compressedData)
                {
                    using var cStream = compressedData.GetDataStream();
                    var cFactory = new PgpObjectFactory(cStream);
                    message = cFactory.NextPgpObject();

                    // Skip one-pass signature packets if present
                    if (message is PgpOnePassSignatureList) message = cFactory.NextPgpObject();

                    // READ AND RETURN CONTENT
                    if (message is PgpLiteralData literalDecompressed)
                    {
                        using var out2 = literalDecompressed.GetInputStream();
                        using var memBuff = new MemoryStream();
                        Streams.PipeAll(out2, memBuff);
                        // Verify runs only after the literal stream has been drained, because the
                        // integrity packet follows the content.
                        if (!encData.IsIntegrityProtected() || !encData.Verify())
                            throw new MelneviaException("INTEGRITY_CHECK_FAILED");
                        return Encoding.UTF8.GetString(memBuff.ToArray());
                    }
                }

                // Handle Uncompressed Messages (Skip One-Pass Signatures)
                if (message is PgpOnePassSignatureList)
                {
                    // An uncompressed message may also open with a one-pass list, so the literal
                    // packet is then the next object of the outer factory.
                    message = clearFactory.NextPgpObject();
                }

                // CRITICAL: Use the literal data we found, NOT a fresh call to factory.NextPgpObject()
                if (message is PgpLiteralData literalData)
                {
                    using var output = literalData.GetInputStream();
                    using var memoryBuffer = new MemoryStream();
                    Streams.PipeAll(output, memoryBuffer);
                    if (!encData.IsIntegrityProtected() || !encData.Verify())
                        throw new MelneviaException("INTEGRITY_CHECK_FAILED");
                    return Encoding.UTF8.GetString(memoryBuffer.ToArray());
                }

                throw new MelneviaException("MESSAGE_NOT_SIMPLE_ENCRYPTED_FILE");
            });
        }

    }
}
