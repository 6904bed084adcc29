/// <summary>
/// Holds two settable string settings for Google sign-in, with no defaults or validation.
/// </summary>
public class GoogleSignInOptions
{
    public string ClientId { get; set; }

    public string ExternalRedirectUri { get; set; }
}
