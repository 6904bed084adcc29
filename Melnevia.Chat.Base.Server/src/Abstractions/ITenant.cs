/*
 * Declares a tenant contract whose only member is a settable Code.
 */
namespace Melnevia.Chat.Base.Server.Abstractions;

public interface ITenant
{
    string Code { get; set; }
}
