/*
 * Asks a yes/no question on behalf of an application; choosing yes opens that application through
 * the dialog service with the request's YesAction, while choosing no does nothing here.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Controls.Dialogs;

public partial class YesNoControl
{
    [Parameter]
    public YesNoRequest Payload { get; set; } = null!;

    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IApplicationManager ApplicationManager { get; set; } = null!;
    [Inject] private ITranslator<YesNoControl> Translator { get; set; } = null!;

    private void NoCallback()
    {
    }

    private async Task YesCallback()
    {
        DialogService.OpenApplication(Payload.ApplicationId, Payload.YesAction);
    }
}
