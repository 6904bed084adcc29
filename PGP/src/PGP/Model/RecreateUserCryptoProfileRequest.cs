namespace PGP.Model;

/// <summary>
/// Replaces the public key the server holds. The server picks a handler by the request's type, so
/// a replacement needs a type of its own beside UserCryptoProfileRequest, which sets a key only once.
/// </summary>
public class RecreateUserCryptoProfileRequest : UserCryptoProfileRequest
{
}
