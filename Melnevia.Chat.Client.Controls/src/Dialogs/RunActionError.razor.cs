using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls.Dialogs;

namespace Melnevia.Chat.Client.Controls.Dialogs;

public partial class RunActionError
{
    [Inject] IApplicationManager ApplicationManager { get; set; } = null!;
    [Inject] private ITranslator<RunActionError> Translator { get; set; } = null!;

    [Parameter] public RunActionErrorRequest Payload { get; set; } = null!;

    /// <summary>
    /// The app name and action name are translated by the failing application's own translator.
    /// </summary>
    public ITranslator ApplicationTranslator()
    {
        // GetApplication returns a nullable app; when it is missing, the dialog's own translator is
        // used.
        IApp? app = ApplicationManager.GetApplication(Payload.AppId);

        return app?.Translator ?? Translator;
    }
}
