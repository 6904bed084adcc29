/*
 * Relays Open calls to event subscribers without awaiting their tasks.
 */
namespace Melnevia.Chat.Client.Components.Logic;

public class JSPanelControlService
{
    public event Func<Task>? OnPanelOpened;

    public void Open()
    {
        OnPanelOpened?.Invoke();
    }

}
