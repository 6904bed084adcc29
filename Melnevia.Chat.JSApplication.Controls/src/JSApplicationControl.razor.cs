/*
 * Renders a JS application package payload as a card with its name, application id, author id and
 * file names, plus an Install button, or a loading notice while Payload is null. Clicking Install
 * runs Install, which, inside DialogService.Handle, builds the application with
 * Application.CreateAppInGui from the injected engine provider and the payload, then hands it to
 * the application manager. The render tree is built by hand with fixed sequence numbers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.JSApplication;
using Melnevia.Chat.JSApplication.Models;
using Melnevia.Chat.Abstraction;
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Melnevia.Chat.JSApplication.Controls;

/// <summary>
/// The type arguments tie this control to JSApplicationPackage payloads and to
/// JSApplicationManagerApp, the same pairing IoC registers.
/// </summary>
public class JSApplicationControl : BasePayloadControlThinClient<JSApplicationPackage, JSApplicationManagerApp>
{
    /// <summary>
    /// Blazor fills these [Inject] properties before the first render; the null initialisers stand
    /// only until then.
    /// </summary>
    [Inject]
    private IApplicationManager manager { get; set; } = null;

    [Inject]
    private IDialogService DialogService { get; set; } = null;

    [Inject]
    private IJSEngineProvider JSEngineProvider { get; set; } = null;

    [Inject]
    private IJSEngine JSEngineWithGui { get; set; } = null;

    /// <summary>
    /// Sequence numbers are fixed per source position, not per element, so Blazor's diff can match
    /// frames across renders; they must stay constant when the markup is edited.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container my-3");
        builder.AddAttribute(2, "style", "max-width: 600px;");

        // Payload comes from the base control; while it is null, only the loading alert at
        // sequence 41 is shown.
        if (Payload != null)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card mb-3 shadow-sm border-0");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-header bg-primary text-white");
            builder.OpenElement(7, "h5");
            builder.AddAttribute(8, "class", "card-title mb-0");
            builder.AddContent(9, Payload.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n            ");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "card-body");

            builder.OpenElement(13, "p");
            builder.AddAttribute(14, "class", "card-text");
            // AddMarkupContent inserts raw HTML, so it is used only for fixed strings, while
            // payload values below go through AddContent and render as encoded text.
            builder.AddMarkupContent(15, "<strong>Application ID:</strong> ");
            builder.OpenElement(16, "small");
            builder.AddAttribute(17, "class", "text-muted");
            builder.AddContent(18, Payload.ApplicationId);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n                ");

            builder.OpenElement(20, "p");
            builder.AddAttribute(21, "class", "card-text");
            builder.AddMarkupContent(22, "<strong>Author ID:</strong> ");
            builder.OpenElement(23, "small");
            builder.AddAttribute(24, "class", "text-muted");
            builder.AddContent(25, Payload.AuthorId);
            builder.CloseElement();
            builder.CloseElement();

            // A null list and an empty list both fall through to the "No files" message.
            if (Payload.Files != null && Payload.Files.Any())
            {
                builder.AddMarkupContent(26, "<h6 class=\"card-subtitle mb-2 text-muted\">Files:</h6>\r\n                    ");
                builder.OpenElement(27, "ul");
                builder.AddAttribute(28, "class", "list-group list-group-flush");
                // Every file reuses sequences 29 to 32 with no key, so Blazor matches list items
                // by position; three files give three li elements at sequence 29.
                foreach (JSApplicationFile file in Payload.Files)
                {
                    builder.OpenElement(29, "li");
                    builder.AddAttribute(30, "class", "list-group-item py-1 d-flex justify-content-between align-items-center");
                    builder.OpenElement(31, "span");
                    builder.AddContent(32, file.FileName);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(33, "<p class=\"card-text text-muted\">No files included in this package.</p>");
            }

            // Closes the card-body opened at sequence 11.
            builder.CloseElement();
            builder.AddMarkupContent(34, "\r\n            ");

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "card-footer text-end");
            builder.OpenElement(37, "button");
            // Passing this as receiver makes Blazor re-render this component after Install's task
            // finishes.
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Install));
            builder.AddAttribute(39, "class", "btn btn-success btn-sm");
            builder.AddContent(40, "Install");
            builder.CloseElement();
            builder.CloseElement();

            // Closes the card opened at sequence 3; the final CloseElement below closes the outer
            // container.
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(41, "<div class=\"alert alert-info\" role=\"alert\">\r\n            Loading application package details...\r\n        </div>");
        }

        builder.CloseElement();
    }

    public async Task Install(MouseEventArgs e)
    {
        this.StateHasChanged();
        await DialogService.Handle<IPayload>(async () =>
        {
            // Payload is non-null here because the Install button is rendered only inside the
            // Payload != null branch.
            var newApplication = await Application.CreateAppInGui(JSEngineProvider, this.Payload);
            // Installs under the application's local id (author and package ids), which the SDK
            // looks up to tell an installed project.
            await manager.Install(newApplication.GenerateLocalId(), newApplication);
            // The lambda returns no payload to Handle; installation is its only effect.
            return null;
        });
    }
}
