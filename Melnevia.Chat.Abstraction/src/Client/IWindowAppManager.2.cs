/*
 * Exposes a settable main IFrame for the window application.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IWindowAppManager
{
    IFrame MainFrame { get; set; }
}
