/*
 * Single flag telling whether a connection is up.
 */
namespace Melnevia.Chat.Abstraction.Models;

public class MelneviaConnectionStatus
{
    public bool IsConnected { get; set; }
}
