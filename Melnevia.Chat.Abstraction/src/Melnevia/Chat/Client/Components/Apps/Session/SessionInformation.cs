/*
 * Stored session of the signed-in user under the fixed Id "melnevia-session", holding the token,
 * expiry and display name.
 */
namespace Melnevia.Chat.Client.Components.Apps.Session;
using Melnevia.Chat.Abstraction.Base;

public class SessionInformation : BaseEntity
{
    public SessionInformation() : base("melnevia-session") { }

    public string? MelneviaUserId { get; set; }
    public string? Token { get; set; }
    public DateTimeOffset? Expires { get; set; }
    public string? DisplayName { get; set; }
    
    public override string? ToString()
    {
        // A null Expires makes the comparison false, so the session reports "Active". Only an
        // expiry in the past reads "Expired".
        var expired = (Expires < DateTimeOffset.Now) ? "Expired" : "Active";
        return $"SessionInformation: {MelneviaUserId} {DisplayName} {Expires} {expired}";
    }
}
