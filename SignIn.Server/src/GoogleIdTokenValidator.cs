/*
 * Checks a Google ID token's signature and claims with GoogleJsonWebSignature and returns the
 * email and name only when the payload carries an email marked verified; a blank token returns
 * null before any validation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth;

namespace SignIn.Server;

public class GoogleIdTokenValidator : IGoogleIdTokenValidator
{
    public async Task<(string Email, string? DisplayName)?> GetVerifiedInfoAsync(
        string idToken,
        IReadOnlyCollection<string> allowedAudiences,
        CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(idToken))
            return null;

        var settings = new GoogleJsonWebSignature.ValidationSettings();
        // An empty list leaves Audience at its default, so the allowed audiences restrict the
        // token only when at least one is given.
        if (allowedAudiences.Count > 0)
            settings.Audience = allowedAudiences;

        var payload = await GoogleJsonWebSignature.ValidateAsync(idToken, settings);
        if (payload is null || string.IsNullOrWhiteSpace(payload.Email) || !payload.EmailVerified)
            return null;

        return (payload.Email, payload.Name);
    }
}
