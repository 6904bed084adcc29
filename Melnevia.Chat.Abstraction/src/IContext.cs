/*
 * Calling user and culture name. ErrorHelper translates errors built from a context with
 * CurrentCulture.
 */
namespace Melnevia.Chat.Abstraction;

using Models;

public interface IContext
{
    UserReference User { get; }
    string CurrentCulture { get; }
}
