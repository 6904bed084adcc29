/*
 * Open raises OnPanelOpened for subscribers without awaiting the tasks they return.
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
