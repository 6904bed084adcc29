/*
 * Frame component that renders its child content and takes instance info, the window app manager,
 * navigation, URL handling and dialogs from dependency injection. On initialization it sets the
 * window app manager's MainFrame reference to null.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.GUI;

public partial class MainFrame : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }
    [Inject]
    private IInstanceInfo InstanceInfo { get; set; } = default!;
    [Inject]
    private IWindowAppManager WindowAppManager { get; set; } = default!;
    [Inject]
    NavigationManager NavigationManager { get; set; } = default!;
    [Inject]
    UrlHandlerService UrlHandlerService { get; set; } = default!;
    [Inject]
    IDialogService DialogService { get; set; } = default!;

    protected override void OnInitialized()
    {
        WindowAppManager.MainFrame = null;
    }
}
