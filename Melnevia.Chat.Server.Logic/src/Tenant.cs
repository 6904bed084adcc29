/*
 * Implements ITenant with a settable code seeded from the constructor argument.
 */
using Melnevia.Chat.Base.Server.Abstractions;

namespace Melnevia.Chat.Server.Logic;

public class Tenant(string code)
    : ITenant
{
    public string Code { get; set; } = code;
}
