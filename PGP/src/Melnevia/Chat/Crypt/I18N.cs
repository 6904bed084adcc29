/*
 * Supplies the user-facing messages for the cryptography features in two cultures, en-US and
 * pl-PL, as one static TranslationSet. The outer dictionary is keyed by culture tag, and each
 * inner Entries dictionary maps a message key to its text. Both cultures define the same fourteen
 * keys, so a key found in one is also found in the other. Keys come in two spellings: camelCase
 * ones such as notAuthenticated and upper-case ones such as PRIVATE_KEY_NOT_FOUND. A caller must
 * use the exact spelling, because these dictionaries use the default case-sensitive string
 * comparer.
 */
using Melnevia.Chat.Base.I18N;
using System.Collections.Generic;

namespace Melnevia.Chat.Crypt;

/// <summary>
/// This is a static holder only and has no methods, so all behaviour comes from the code that reads
/// CryptI18N.
/// </summary>
public static class I18N
{
    /// <summary>
    /// The static field initializer builds this set once. The field is public and not readonly, and
    /// its dictionaries are ordinary mutable ones, so other code can replace the set or add entries
    /// at runtime. Adding a culture means adding another Translation under its tag with every key
    /// listed here, so that all cultures keep the same key set.
    /// </summary>
    public static TranslationSet CryptI18N = new TranslationSet()
    {
        Translations = new Dictionary<string, Translation>()
        {
            ["en-US"] = new Translation
            {
                Entries = new Dictionary<string, string>()
                {
                    ["notAuthenticated"] = "User is not authenticated",
                    ["cannotOverridePublicKey"] = "Public key already exists on server and cannot be overridden. Please contact support if you need to change your public key.",
                    ["failedToInitializeCryptography"] = "Failed to initialize cryptography (user is not sigend in)",
                    ["failedToInitializeCryptographyNoApplication"] = "Failed to initialize cryptography (no pgp application registered)",
                    ["keysExistPleaseRecoverWithMnemonic"] = "Encryption keys already exist on server. Please enter your recovery mnemonic phrase to restore your keys on this device.",
                    ["failedToDecryptNoUserKeys"] = "Failed to decrypt data (no user keys)",
                    ["publicKeyMismatch"] = "The recovered public key does not match the key on the server. Please verify your recovery phrase.",
                    ["failedToStoreKeys"] = "Failed to store encryption keys on this device.",
                    ["PRIVATE_KEY_NOT_FOUND"] = "Private key not found",
                    ["SIGNING_KEY_NOT_FOUND"] = "Signing key not found",
                    ["ENCRYPTION_KEYS_NOT_FOUND"] = "No recipient encryption keys found",
                    ["ENCRYPTED_DATA_NOT_FOUND"] = "Encrypted data not found",
                    ["SECRET_KEY_NOT_FOUND"] = "Secret key not found",
                    ["MESSAGE_NOT_SIMPLE_ENCRYPTED_FILE"] = "Encrypted message format not supported"
                }
            },
            ["pl-PL"] = new Translation
            {
                Entries = new Dictionary<string, string>()
                {
                    ["notAuthenticated"] = "Użytkownik nie jest zalogowany",
                    ["cannotOverridePublicKey"] = "Klucz publiczny już istnieje na serwerze i nie może zostać nadpisany. Skontaktuj się z pomocą techniczną, jeśli musisz zmienić swój klucz publiczny.",
                    ["failedToInitializeCryptography"] = "Nie udało się skonfigurować szyfrowania (użytkownik jest niezalogowany)",
                    ["failedToInitializeCryptographyNoApplication"] = "Nie udało się skonfigurować szyfrowania (brak aplikacji PGP)",
                    ["keysExistPleaseRecoverWithMnemonic"] = "Klucze szyfrowania już istnieją na serwerze. Wprowadź frazę odzyskiwania, aby przywrócić klucze na tym urządzeniu.",
                    ["failedToDecryptNoUserKeys"] = "Nie udało się odszyfrować danych (brak kluczy)",
                    ["publicKeyMismatch"] = "Odzyskany klucz publiczny nie pasuje do klucza na serwerze. Sprawdź swoją frazę odzyskiwania.",
                    ["failedToStoreKeys"] = "Nie udało się zapisać kluczy szyfrowania na tym urządzeniu.",
                    ["PRIVATE_KEY_NOT_FOUND"] = "Nie znaleziono klucza prywatnego",
                    ["SIGNING_KEY_NOT_FOUND"] = "Nie znaleziono klucza do podpisywania",
                    ["ENCRYPTION_KEYS_NOT_FOUND"] = "Nie znaleziono kluczy szyfrujących odbiorcy",
                    ["ENCRYPTED_DATA_NOT_FOUND"] = "Nie znaleziono zaszyfrowanych danych",
                    ["SECRET_KEY_NOT_FOUND"] = "Nie znaleziono klucza sekretnego",
                    ["MESSAGE_NOT_SIMPLE_ENCRYPTED_FILE"] = "Format zaszyfrowanej wiadomości nie jest obsługiwany"
                }
            }
        }
    };
}
