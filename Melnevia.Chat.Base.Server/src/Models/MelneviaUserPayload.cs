using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Models.Entities;

namespace Melnevia.Chat.Base.Server.Models;

/// <summary>
/// Payload wrapper carrying a MelneviaUser.
/// </summary>
public class MelneviaUserPayload: BasePayload<MelneviaUser>
{
}
