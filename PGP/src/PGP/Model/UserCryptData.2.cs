/*
 * Per-user record that holds a PGP public and private key as strings, plus an optional recovery
 * mnemonic phrase.
 */
using Melnevia.Chat.Abstraction.Base;

namespace PGP.Model;

public class UserCryptData : BaseUserEntity<string>
{
    public const string FileName = "user-crypt-data";
    
    public string PublicKey { get; set; } = null!;
    public string PrivateKey { get; set; } = null!;
    public string? MnemonicPhrase { get; set; }
}
