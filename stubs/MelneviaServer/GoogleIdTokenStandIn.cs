// Stand-in for Google's sign-in service, which can't be reached from here: GoogleIdTokenValidator
// (036) fetches Google's signing keys before it reads a token. This validator reads the ID token's
// claims with Google.Apis.Auth's own payload type and checks what can be checked without those
// keys: issuer, audience (SignIn:Google:AllowedAudiences), expiry and a verified e-mail. The
// signature is not checked.
using System.Buffers.Text;
using System.Text;
using Google.Apis.Auth;
using Google.Apis.Json;
using SignIn.Server;

namespace MelneviaServer;

public class GoogleIdTokenStandIn : IGoogleIdTokenValidator
{
    private static readonly string[] Issuers = ["accounts.google.com", "https://accounts.google.com"];

    public Task<(string Email, string? DisplayName)?> GetVerifiedInfoAsync(string idToken,
        IReadOnlyCollection<string> allowedAudiences, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(idToken))
            return Task.FromResult<(string, string?)?>(null);

        var parts = idToken.Split('.');
        if (parts.Length != 3)
            throw new InvalidJwtException("JWT must consist of Header, Payload, and Signature");

        var payload = NewtonsoftJsonSerializer.Instance.Deserialize<GoogleJsonWebSignature.Payload>(
            Encoding.UTF8.GetString(Base64Url.DecodeFromChars(parts[1])));
        if (!Issuers.Contains(payload.Issuer))
            throw new InvalidJwtException("JWT issuer incorrect");
        if (allowedAudiences.Count > 0 && !payload.AudienceAsList.Any(allowedAudiences.Contains))
            throw new InvalidJwtException("JWT contains untrusted 'aud' claim.");
        if (payload.ExpirationTimeSeconds is not { } expires || DateTimeOffset.FromUnixTimeSeconds(expires) < DateTimeOffset.UtcNow)
            throw new InvalidJwtException("JWT has expired.");

        if (string.IsNullOrWhiteSpace(payload.Email) || !payload.EmailVerified)
            return Task.FromResult<(string, string?)?>(null);
        return Task.FromResult<(string, string?)?>((payload.Email, payload.Name));
    }
}
