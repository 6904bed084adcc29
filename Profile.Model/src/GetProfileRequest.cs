using Melnevia.Chat.Abstraction.Base;

namespace Profile.Model;

/// <summary>
/// Carries no fields; the server answers with the sender's own profile.
/// </summary>
public class GetProfileRequest : BasePayload
{
}
