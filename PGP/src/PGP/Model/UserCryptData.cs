using Melnevia.Chat.Abstraction.Base;

namespace PGP.Model;

/// <summary>
/// User encryption keys and recovery phrase
/// </summary>
public class UserCryptData : BaseUserEntity<string>
{
    /// <summary>
    /// User file name
    /// </summary>
    public const string FileName = "user-crypt-data";

    /// <summary>
    /// The recovery phrase is kept in the same record as the key pair.
    /// </summary>
    public string PublicKey { get; set; }

    public string PrivateKey { get; set; }

    public string MnemonicPhrase { get; set; }
}
