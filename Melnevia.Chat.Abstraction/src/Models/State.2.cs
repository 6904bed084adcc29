/*
 * Connection states; Connected is value 0, so an unset State reads as Connected.
 */
namespace Melnevia.Chat.Abstraction.Models;

public enum State
{
    Connected, Connecting, Failed, Disconnected
}
