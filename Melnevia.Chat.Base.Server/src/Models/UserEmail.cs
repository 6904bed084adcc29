/*
 * Payload carrying a single email address, empty by default.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Base.Server.Models;

public class UserEmail : BasePayload
{
    public string Email { get; set; } = string.Empty;
}
