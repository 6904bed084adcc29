/*
 * Holds the main IFrame; it stays null until someone assigns it.
 */
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic;
public class WindowAppManager : IWindowAppManager
{
    public IFrame MainFrame { get ; set; }
}
