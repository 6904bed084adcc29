/*
 * Button code-behind. Its click asks the injected JSPanelControlService to open the JavaScript
 * panel, which panel components observe through OnPanelOpened.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.Logic;

namespace Melnevia.Chat.Client.Components;

public partial class JavaScriptButtonControl
{
    [Inject] private JSPanelControlService JSPanelControlService { get; set; }
    [Inject] private IJSEngine JSEngineWithGui { get; set; }
    [Inject] private IJSEngineProvider JSEngineProvider { get; set; }

    protected override async Task OnInitializedAsync()
    {

    }


    private async Task OnClick()
    {
        JSPanelControlService.Open();
    }
}
