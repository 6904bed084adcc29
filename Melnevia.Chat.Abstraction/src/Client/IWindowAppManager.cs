/*
 * Exposes the main frame as a settable IFrame.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IWindowAppManager
{
    IFrame MainFrame { get; set; }
}
