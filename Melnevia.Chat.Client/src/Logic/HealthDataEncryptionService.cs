using Microsoft.Extensions.Logging;
using System.Security.Cryptography;
using System.Text.Json;
using Windows.Storage;

namespace Melnevia.Chat.Client.Logic;

/// <summary>
/// Service for encrypting and decrypting health data
/// </summary>
public class HealthDataEncryptionService
{
    private readonly ILogger<HealthDataEncryptionService> _logger;
    /// <summary>
    /// Base64 text of the key, read once when the service is built, so a later change to the key
    /// file is not seen by this instance.
    /// </summary>
    private readonly string _encryptionKey;
    
    public HealthDataEncryptionService(ILogger<HealthDataEncryptionService> logger)
    {
        _logger = logger;
        // Never throws on key problems: if the file cannot be read or written, the key lives only
        // in memory, and data encrypted with it cannot be decrypted by a later instance.
        _encryptionKey = GetOrCreateEncryptionKey();
    }

    /// <summary>
    /// Encrypt health data for storage
    /// </summary>
    /// <typeparam name="T">Type of health data to encrypt</typeparam>
    /// <param name="healthData">Health data to encrypt</param>
    /// <returns>Encrypted health data string</returns>
    public async Task<string> EncryptHealthDataAsync<T>(T healthData) where T : class
    {
        try
        {
            var jsonData = JsonSerializer.Serialize(healthData);
            var encrypted = await EncryptStringAsync(jsonData);
            
            _logger.LogDebug("Health data encrypted successfully");
            return encrypted;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error encrypting health data");
            throw;
        }
    }

    /// <summary>
    /// Decrypt health data from storage
    /// </summary>
    /// <typeparam name="T">Type of health data to decrypt</typeparam>
    /// <param name="encryptedData">Encrypted health data string</param>
    /// <returns>Decrypted health data</returns>
    public async Task<T?> DecryptHealthDataAsync<T>(string encryptedData) where T : class
    {
        try
        {
            // Null or empty input gives null without touching the key.
            if (string.IsNullOrEmpty(encryptedData))
                return null;

            var decrypted = await DecryptStringAsync(encryptedData);
            var result = JsonSerializer.Deserialize<T>(decrypted);
            
            _logger.LogDebug("Health data decrypted successfully");
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error decrypting health data");
            // Any failure here (bad base64, wrong key, bad padding, JSON that does not match T) is
            // logged and turned into null, while encryption rethrows instead.
            return null;
        }
    }

    /// <summary>
    /// Encrypt a string using AES
    /// </summary>
    /// <param name="plainText">Text to encrypt</param>
    /// <returns>Encrypted string</returns>
    private async Task<string> EncryptStringAsync(string plainText)
    {
        if (string.IsNullOrEmpty(plainText))
            return string.Empty;

        using var aes = Aes.Create();
        aes.Key = GetKeyBytes();
        // A fresh IV on every call, so the same record encrypts to different text each time.
        aes.GenerateIV();

        using var encryptor = aes.CreateEncryptor();
        using var msEncrypt = new MemoryStream();
        
        // Write IV first
        await msEncrypt.WriteAsync(aes.IV, 0, aes.IV.Length);
        
        // Write encrypted data
        using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
        using (var swEncrypt = new StreamWriter(csEncrypt))
        {
            await swEncrypt.WriteAsync(plainText);
        }
        
        // Read only after the writers are disposed, because disposing the CryptoStream writes the
        // final padded block. Layout is a 16-byte IV, then the ciphertext; for example, 20 bytes
        // of JSON become 32 cipher bytes, 48 in all, or 64 base64 characters.
        return Convert.ToBase64String(msEncrypt.ToArray());
    }

    /// <summary>
    /// Decrypt a string using AES
    /// </summary>
    /// <param name="encryptedText">Text to decrypt</param>
    /// <returns>Decrypted string</returns>
    private async Task<string> DecryptStringAsync(string encryptedText)
    {
        if (string.IsNullOrEmpty(encryptedText))
            return string.Empty;

        var fullCipher = Convert.FromBase64String(encryptedText);
        
        using var aes = Aes.Create();
        aes.Key = GetKeyBytes();
        
        // Get IV from the beginning of the cipher
        var iv = new byte[aes.BlockSize / 8];
        // The block size is 128 bits, so the IV is 16 bytes. Input shorter than that throws here,
        // and the public caller returns null.
        Array.Copy(fullCipher, 0, iv, 0, iv.Length);
        aes.IV = iv;
        
        using var decryptor = aes.CreateDecryptor();
        using var msDecrypt = new MemoryStream(fullCipher, iv.Length, fullCipher.Length - iv.Length);
        using var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
        using var srDecrypt = new StreamReader(csDecrypt);
        
        return await srDecrypt.ReadToEndAsync();
    }

    /// <summary>
    /// Get or create encryption key
    /// </summary>
    /// <returns>Base64 encoded encryption key</returns>
    private string GetOrCreateEncryptionKey()
    {
        try
        {
            var keyPath = GetEncryptionKeyPath();
            
            if (File.Exists(keyPath))
            {
                var existingKey = File.ReadAllText(keyPath);
                // Any content of at least 32 characters is accepted as the key; a generated key is
                // 44 characters. Shorter or empty content is replaced, and records encrypted under
                // the old key can no longer be read.
                if (!string.IsNullOrEmpty(existingKey) && existingKey.Length >= 32)
                {
                    return existingKey;
                }
            }
            
            // Generate new key
            var newKey = GenerateSecureKey();
            Directory.CreateDirectory(Path.GetDirectoryName(keyPath)!);
            File.WriteAllText(keyPath, newKey);
            
            // Set file permissions (Unix only)
            if (OperatingSystem.IsLinux() || OperatingSystem.IsMacOS())
            {
                // Owner-only read and write is set on Linux and macOS only; on Windows the file
                // keeps its default permissions.
                File.SetUnixFileMode(keyPath, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            }
            
            _logger.LogInformation("Created new health data encryption key");
            return newKey;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error managing encryption key, using fallback");
            // Fallback: generate a new random key that is not persisted
            return GenerateSecureKey();
        }
    }

    /// <summary>
    /// Generate a secure random key
    /// </summary>
    /// <returns>Base64 encoded secure key</returns>
    private string GenerateSecureKey()
    {
        using var rng = RandomNumberGenerator.Create();
        // 32 bytes give 44 base64 characters.
        var keyBytes = new byte[32]; // 256 bits
        rng.GetBytes(keyBytes);
        return Convert.ToBase64String(keyBytes);
    }

    /// <summary>
    /// Get the path for storing encryption key
    /// </summary>
    /// <returns>Key file path</returns>
    private string GetEncryptionKeyPath()
    {
        var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        return Path.Combine(appData, "MelneviaChat", "Health", "health.key");
    }

    /// <summary>
    /// Get encryption key as bytes
    /// </summary>
    /// <returns>Key bytes</returns>
    private byte[] GetKeyBytes()
    {
        try
        {
            var keyBytes = Convert.FromBase64String(_encryptionKey);
            // Only a value that decodes to exactly 32 bytes is used as is. Anything else,
            // including text that is not base64, is hashed below with SHA-256, which always gives
            // a 32-byte AES-256 key.
            if (keyBytes.Length == 32)
            {
                return keyBytes;
            }
        }
        catch
        {
            // Key is not valid base64, use as string
        }
        
        // Key is stored as string or invalid, hash it for consistency
        using var sha256 = SHA256.Create();
        return sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(_encryptionKey));
    }

    /// <summary>
    /// Securely delete encryption key (for app uninstall)
    /// </summary>
    public void DeleteEncryptionKey()
    {
        try
        {
            var keyPath = GetEncryptionKeyPath();
            if (File.Exists(keyPath))
            {
                // Secure delete by overwriting with random data
                var fileInfo = new FileInfo(keyPath);
                using var rng = RandomNumberGenerator.Create();
                // The file is overwritten with random bytes of its own length before it is
                // removed. This instance still holds the key in memory; the next instance creates
                // a new one.
                var randomData = new byte[fileInfo.Length];
                rng.GetBytes(randomData);
                File.WriteAllBytes(keyPath, randomData);
                File.Delete(keyPath);
                
                _logger.LogInformation("Health data encryption key securely deleted");
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error deleting encryption key");
        }
    }
}
