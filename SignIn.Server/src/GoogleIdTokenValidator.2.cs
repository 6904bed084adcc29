/*
 * Checks a Google ID token through Google.Apis.Auth and returns its email and optional name only
 * when the email is present and marked verified. A blank token or an unverified email gives null.
 */
using Google.Apis.Auth;

namespace SignIn.Server;

public interface IGoogleIdTokenValidator
{
    Task<(string Email, string? Name)?> GetVerifiedInfoAsync(
        string idToken,
        IReadOnlyCollection<string> allowedAudiences,
        CancellationToken cancellationToken = default);
}

public class GoogleIdTokenValidator : IGoogleIdTokenValidator
{
    public async Task<(string Email, string? Name)?> GetVerifiedInfoAsync(
        string idToken,
        IReadOnlyCollection<string> allowedAudiences,
        CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(idToken)) return null;

        var settings = new GoogleJsonWebSignature.ValidationSettings();
        if (allowedAudiences.Count > 0)
            settings.Audience = allowedAudiences;

        // A token that fails validation makes ValidateAsync throw, so that case propagates instead
        // of returning null.
        var payload = await GoogleJsonWebSignature.ValidateAsync(idToken, settings);
        if (payload is null || string.IsNullOrWhiteSpace(payload.Email) || !payload.EmailVerified)
            return null;

        return (payload.Email, payload.Name);
    }
}
