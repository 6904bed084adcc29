/*
 * Code and message pair that ErrorHelper can use as an ITranslatableError.
 */
namespace Melnevia.Chat.Abstraction.Models;
using Payloads;

public class ConnectionStatusError : ITranslatableError
{
    public string Code { get; set; }
    public string Message { get; set; }
}
