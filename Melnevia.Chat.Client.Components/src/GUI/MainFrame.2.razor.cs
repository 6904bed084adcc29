/*
 * Builds the application's root frame: a RootPanel holding an OnDevice switch that renders the
 * child content followed by platform-specific overlay controls. Desktop gets the JavaScript panel,
 * dialog and progress line. Mobile gets the same plus a rich toolbar. Web gets only the dialog and
 * the progress line. When it initializes, the frame clears the window app manager's MainFrame
 * reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.GUI;

public class MainFrame : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; } = null;

    [Inject]
    private IInstanceInfo InstanceInfo { get; set; } = null!;

    [Inject]
    private IWindowAppManager WindowAppManager { get; set; } = null!;
    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;
    
    [Inject]
    private UrlHandlerService UrlHandlerService { get; set; } = null!;
    
    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    protected override void OnInitialized()
    {
        // Any MainFrame value the window app manager held before this component initialized is
        // dropped here.
        WindowAppManager.MainFrame = null;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RootPanel>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(panel =>
        {
            panel.OpenComponent<OnDevice>(2);
            panel.AddAttribute(3, "OnDesktop", (RenderFragment)(desktop =>
            {
                // Child content comes first, so the overlay controls after it follow it in the
                // render tree of each branch.
                desktop.AddContent(4, ChildContent);
                desktop.OpenComponent<JavaScriptPanelControl>(5);
                desktop.CloseComponent();
                desktop.OpenComponent<Utils.DialogControl>(6);
                desktop.CloseComponent();
                desktop.OpenComponent<Utils.ProgressLine>(7);
                desktop.CloseComponent();
            }));
            panel.AddAttribute(8, "OnMobile", (RenderFragment)(mobile =>
            {
                mobile.AddContent(9, ChildContent);
                mobile.OpenComponent<JavaScriptPanelControl>(10);
                mobile.CloseComponent();
                mobile.OpenComponent<Utils.DialogControl>(11);
                mobile.CloseComponent();
                // Only the mobile branch adds the rich toolbar, placed between the dialog and the
                // progress line.
                mobile.OpenComponent<Utils.RichToolBarrazor>(12);
                mobile.CloseComponent();
                mobile.OpenComponent<Utils.ProgressLine>(13);
                mobile.CloseComponent();
            }));
            // The web branch leaves out the JavaScript panel control that both the desktop and
            // mobile branches include.
            panel.AddAttribute(14, "OnWeb", (RenderFragment)(web =>
            {
                web.AddContent(15, ChildContent);
                web.OpenComponent<Utils.DialogControl>(16);
                web.CloseComponent();
                web.OpenComponent<Utils.ProgressLine>(17);
                web.CloseComponent();
            }));
            panel.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
