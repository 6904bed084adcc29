/*
 * Routes /settings to the settings application by hosting SettingsApp inside RootAppControl with
 * no parameters, so that control lays out the whole page.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Components.Apps.Settings;
using Melnevia.Chat.Client.Components.GUI;
using Microsoft.AspNetCore.Components;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/settings")]
public class Settings : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RootAppControl<SettingsApp>>(0);
        builder.CloseComponent();
    }
}
