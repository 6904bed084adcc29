/*
 * Holds the main frame in a settable property that is null until assigned.
 */
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic;
public class WindowAppManager : IWindowAppManager
{
    public IFrame MainFrame {get;set;} = null;
}
