/*
 * Request to check a code sent for an email address.
 */
namespace Melnevia.Chat.Abstraction.Payloads;
using Base;

public class VerifyToken : BasePayload
{ 
    public string Code { get; set; }
    public string Email { get; set; }
}
