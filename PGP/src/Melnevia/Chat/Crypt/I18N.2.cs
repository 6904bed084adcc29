/*
 * Holds the crypt module's user-facing messages as one static translation set, keyed first by
 * culture name and then by message key. The en-US culture defines all eight keys. The pl-PL
 * culture supplies Polish text for only three of them, so the other five keys have no pl-PL entry
 * here.
 */
using Melnevia.Chat.Base.I18N;

namespace Melnevia.Chat.Crypt;

public static class I18N
{
    /// <summary>
    /// Built once with the class. Callers must use exactly these key strings, because a misspelled
    /// key matches no entry in either culture's dictionary.
    /// </summary>
    public static TranslationSet CryptI18N = new()
    {
        Translations = new Dictionary<string, Translation>
        {
            ["en-US"] = new()
            {
                Entries = new Dictionary<string, string>
                {
                    ["notAuthenticated"] = "User is not authenticated",
                    ["cannotOverridePublicKey"] = "Public key already exists on server and cannot be overridden. Please contact support if you need to change your public key.",
                    ["failedToInitializeCryptography"] = "Failed to initialize cryptography (user is not sigend in)",
                    ["failedToInitializeCryptographyNoApplication"] = "Failed to initialize cryptography (no pgp application registered)",
                    ["keysExistPleaseRecoverWithMnemonic"] = "Encryption keys already exist on server. Please enter your recovery mnemonic phrase to restore your keys on this device.",
                    ["failedToDecryptNoUserKeys"] = "Failed to decrypt data (no user keys)",
                    ["publicKeyMismatch"] = "The recovered public key does not match the key on the server. Please verify your recovery phrase.",
                    ["failedToStoreKeys"] = "Failed to store encryption keys on this device."
                }
            },
            ["pl-PL"] = new()
            {
                Entries = new Dictionary<string, string>
                {
                    ["failedToInitializeCryptography"] = "Nie udało się skonfigurować szyfrowania (użytkownik jest niezalogowany)",
                    ["failedToInitializeCryptographyNoApplication"] = "Nie udało się skonfigurować szyfrowania (brak aplikacji PGP)",
                    ["failedToDecryptNoUserKeys"] = "Nie udało się odszyfrować danych (brak kluczy)"
                }
            }
        }
    };
}
