/*
 * Collects payloads pushed by the client transport into a list that the component renders. Each
 * payload is handled on the render context and paired with the first application action registered
 * for its runtime type. It is stored with that application's translated action label and SVG icon.
 * Show records a chosen payload in Data.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components;

public partial class IncomingMessages : IDisposable
{
    [Inject] IApplicationManager ApplicationManager { get; set; }
    [Inject] IClientTransport Transport { get; set; }

    /// <summary>
    /// Each entry holds the label, the icon markup, the payload and the matching action. When
    /// nothing matched, the label is empty and the action is null.
    /// </summary>
    List<(string, string, IPayload, Abstraction.AppsDescription.ApplicationActionDescription)> _messages = new();

    IPayload Data { get; set; } = null;

    protected override void OnInitialized()
    {
        Transport.IncomingMessage += OnIncomingMessage;
    }

    public void Dispose()
    {
        // Unsubscribing stops the transport from calling a disposed component.
        Transport.IncomingMessage -= OnIncomingMessage;
    }

    private async Task OnIncomingMessage(IPayload arg)
    {
        // The transport event can fire off the render context, so the list update and re-render go
        // through InvokeAsync.
        await InvokeAsync(() =>
        {
            PrepareNiceMessage(arg);
            StateHasChanged();
        });
    }

    void PrepareNiceMessage(IPayload arg)
    {
        var niceButtonAppAction = ApplicationManager.GetActionsForType(arg.GetType()).FirstOrDefault();
        // This generic icon is used when no action handles the payload type.
        string msg = """
<svg xmlns="http://www.w3.org/2000/svg" width="8" height="8" viewBox="0 0 8 8"
 style="color: currentColor; fill: currentColor;"
>
  <path d="M0 0v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm-6 2v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm-6 2v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm-6 2v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1z"
  />
</svg>
""";
        string niceMsg = "";
        if (niceButtonAppAction != null)
        {
            // The label comes from the owning application's translator, keyed by the action name.
            niceMsg = ApplicationManager.GetApplication(niceButtonAppAction.ApplicationId).Translator[niceButtonAppAction.Name];
            msg = ApplicationManager.GetApplication(niceButtonAppAction.ApplicationId).SVGIcon;
        }

        _messages.Add((
            niceMsg,
            msg,
            arg,
            niceButtonAppAction
        ));
    }

    private MarkupString IconSvg(string icon) => (MarkupString)icon;


    private Task Show(IPayload data)
    {
        Data = data;
        return Task.CompletedTask;
    }
}
