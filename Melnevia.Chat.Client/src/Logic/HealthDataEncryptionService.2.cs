/*
 * Serializes objects to JSON and encrypts them with AES under one key, which is read once in the
 * constructor, so every call on an instance uses the same key. The key is stored as Base64 text in
 * a file under local application data. A new key of 32 random bytes is written when the file is
 * missing or holds fewer than 32 characters. If file access fails, a key held only in memory is
 * used instead. Encryption output is the Base64 of a random IV followed by the ciphertext, and
 * decryption reads the IV back from that prefix.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Melnevia.Chat.Client.Logic
{
    /// <summary>
    /// Service for encrypting and decrypting health data
    /// </summary>
    public class HealthDataEncryptionService
    {
        private readonly ILogger<HealthDataEncryptionService> _logger;
        private readonly string _encryptionKey;

        public HealthDataEncryptionService(ILogger<HealthDataEncryptionService> logger)
        {
            _logger = logger;
            // This runs file I/O in the constructor but does not throw, because any failure falls
            // back to a fresh in-memory key.
            _encryptionKey = GetOrCreateEncryptionKey();
        }

        /// <summary>
        /// Encrypts health data for secure storage
        /// </summary>
        public async Task<string> EncryptHealthDataAsync<T>(T healthData) where T : class
        {
            try
            {
                var json = System.Text.Json.JsonSerializer.Serialize(healthData);
                var encrypted = await EncryptStringAsync(json);
                _logger.LogDebug("Health data encrypted successfully");
                return encrypted;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error encrypting health data");
                // After logging, the exception is rethrown so callers see it; the decrypt path
                // returns null instead.
                throw;
            }
        }

        /// <summary>
        /// Decrypts health data
        /// </summary>
        public async Task<T?> DecryptHealthDataAsync<T>(string encryptedData) where T : class
        {
            try
            {
                // Empty input yields null without touching the cipher.
                if (string.IsNullOrEmpty(encryptedData)) return null;

                var decrypted = await DecryptStringAsync(encryptedData);
                var result = System.Text.Json.JsonSerializer.Deserialize<T>(decrypted);
                _logger.LogDebug("Health data decrypted successfully");
                return result;
            }
            catch (Exception ex)
            {
                // Bad Base64, a changed key or JSON that doesn't fit T all end here as null, so
                // null can't tell missing data from unreadable data.
                _logger.LogError(ex, "Error decrypting health data");
                return null;
            }
        }

        /// <summary>
        /// Encrypts a string using AES
        /// </summary>
        private async Task<string> EncryptStringAsync(string plainText)
        {
            // Empty plaintext comes back as an empty string, not a ciphertext, and
            // DecryptStringAsync maps empty back to empty.
            if (string.IsNullOrEmpty(plainText)) return string.Empty;

            using var aes = Aes.Create();
            aes.Key = GetKeyBytes();
            // A fresh IV on each call makes two encryptions of the same JSON differ.
            aes.GenerateIV();

            using var encryptor = aes.CreateEncryptor();
            using var msEncrypt = new MemoryStream();
            
            // Write IV first
            await msEncrypt.WriteAsync(aes.IV, 0, aes.IV.Length);

            // The CryptoStream must be disposed before ToArray so the final padded block is
            // flushed; disposing it also closes msEncrypt, and ToArray still works on a closed
            // MemoryStream.
            using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
            using (var swEncrypt = new StreamWriter(csEncrypt))
            {
                await swEncrypt.WriteAsync(plainText);
            }

            // With the default 128-bit block and PKCS7 padding, 10 bytes of JSON become a 16-byte
            // IV plus 16 bytes of ciphertext: 32 bytes, or 44 Base64 characters.
            var encrypted = msEncrypt.ToArray();
            return Convert.ToBase64String(encrypted);
        }

        /// <summary>
        /// Decrypts a string using AES
        /// </summary>
        private async Task<string> DecryptStringAsync(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText)) return string.Empty;

            var encrypted = Convert.FromBase64String(encryptedText);
            
            using var aes = Aes.Create();
            aes.Key = GetKeyBytes();

            // Extract IV from the beginning of encrypted data
            var iv = new byte[aes.BlockSize / 8];
            // Input shorter than the 16-byte IV makes Array.Copy throw, which
            // DecryptHealthDataAsync turns into null.
            Array.Copy(encrypted, 0, iv, 0, iv.Length);
            aes.IV = iv;

            using var decryptor = aes.CreateDecryptor();
            using var msDecrypt = new MemoryStream(encrypted, iv.Length, encrypted.Length - iv.Length);
            using var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
            using var srDecrypt = new StreamReader(csDecrypt);
            
            return await srDecrypt.ReadToEndAsync();
        }

        /// <summary>
        /// Gets or creates an encryption key stored securely
        /// </summary>
        private string GetOrCreateEncryptionKey()
        {
            try
            {
                var keyPath = GetEncryptionKeyPath();
                
                if (File.Exists(keyPath))
                {
                    var existingKey = File.ReadAllText(keyPath);
                    // A file shorter than 32 characters is replaced by a new key; a generated key
                    // is 44 characters long, so it always passes this check.
                    if (!string.IsNullOrEmpty(existingKey) && existingKey.Length >= 32)
                    {
                        return existingKey;
                    }
                }

                // Create new key
                var newKey = GenerateSecureKey();
                Directory.CreateDirectory(Path.GetDirectoryName(keyPath)!);
                File.WriteAllText(keyPath, newKey);
                
                // Set secure file permissions
                if (OperatingSystem.IsLinux() || OperatingSystem.IsMacOS())
                {
                    // The file is limited to owner read and write on Linux and macOS; on other
                    // platforms no permissions are set here.
                    File.SetUnixFileMode(keyPath, UnixFileMode.UserWrite | UnixFileMode.UserRead);
                }

                _logger.LogInformation("Created new health data encryption key");
                return newKey;
            }
            catch (Exception ex)
            {
                // An in-memory key differs on every construction, so data encrypted under it can't
                // be decrypted by a later instance.
                _logger.LogError(ex, "Error managing encryption key, using fallback");
                // Fallback to in-memory key (data will not persist between sessions)
                return GenerateSecureKey();
            }
        }

        /// <summary>
        /// Generates a secure random key
        /// </summary>
        private string GenerateSecureKey()
        {
            using var rng = RandomNumberGenerator.Create();
            var keyBytes = new byte[32]; // 256 bits
            rng.GetBytes(keyBytes);
            return Convert.ToBase64String(keyBytes);
        }

        /// <summary>
        /// Gets the path to store the encryption key
        /// </summary>
        private string GetEncryptionKeyPath()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var melneviaPath = Path.Combine(appData, "MelneviaChat", "Health");
            return Path.Combine(melneviaPath, "health.key");
        }

        /// <summary>
        /// Converts string key to byte array
        /// </summary>
        private byte[] GetKeyBytes()
        {
            try
            {
                // Try to decode as Base64 first
                var keyBytes = Convert.FromBase64String(_encryptionKey);
                // A string that decodes to exactly 32 bytes is used as the key as it is; a string
                // that decodes to 24 bytes, for example, is not padded but replaced by the SHA-256
                // of its text.
                if (keyBytes.Length == 32) return keyBytes;
                
                // If not a 256-bit key, use SHA256 hash
                using var sha256 = SHA256.Create();
                return sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(_encryptionKey));
            }
            catch
            {
                // Last resort: hash the string
                using var sha256 = SHA256.Create();
                // This is reached when the text isn't valid Base64, and the hash gives 32 bytes,
                // the AES-256 key size.
                return sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(_encryptionKey));
            }
        }

        /// <summary>
        /// Securely deletes the encryption key
        /// </summary>
        public void DeleteEncryptionKey()
        {
            try
            {
                var keyPath = GetEncryptionKeyPath();
                if (File.Exists(keyPath))
                {
                    // Overwrite with random data first
                    var fileInfo = new FileInfo(keyPath);
                    using var rng = RandomNumberGenerator.Create();
                    // The random data matches the file's current length, so the old key bytes are
                    // overwritten before the file is deleted.
                    var randomData = new byte[fileInfo.Length];
                    rng.GetBytes(randomData);
                    File.WriteAllBytes(keyPath, randomData);
                    
                    // Then delete
                    File.Delete(keyPath);
                    // Only the file is removed: _encryptionKey stays in this instance, which keeps
                    // using the old key, while a later instance creates a new one.
                    _logger.LogInformation("Health data encryption key securely deleted");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a caller can't tell whether the key file is
                // gone.
                _logger.LogError(ex, "Error deleting encryption key");
            }
        }
    }
}
