/*
 * Renders an InstallationResult as an alert box whose colour, icon and heading all follow
 * Payload.IsError(), with the message below them.
 */
using Installer.Client;
using Installer.Model;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Installer.GUI;

/// <summary>
/// Outcome of an install or uninstall: success or failure with the result's message, and the
/// error code on failure.
/// </summary>
public class InstallationResultControl : BasePayloadControlThinClient<InstallationResult, InstallerApp>
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing is rendered until a result is set.
        if (Payload == null)
        {
            return;
        }

        // This one flag picks all three variants: danger class, warning icon and the Failed
        // heading, or success class, circle-check icon and the Success heading.
        var failed = Payload.IsError();
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", failed ? "alert alert-danger mt-4" : "alert alert-success mt-4");
        builder.AddAttribute(2, "role", "alert");
        builder.OpenElement(3, "h5");
        builder.OpenComponent<OIcon>(4);
        builder.AddComponentParameter(5, "Name", failed ? "warning" : "circle-check");
        builder.AddComponentParameter(6, "Size", "1em");
        builder.AddComponentParameter(7, "Class", "me-2");
        builder.CloseComponent();
        builder.AddContent(8, Application.Translator.Format(failed
            ? "Installer.Client.InstallerApp.InstallFromGithub.Result.Failed"
            : "Installer.Client.InstallerApp.InstallFromGithub.Result.Success"));
        builder.CloseElement();
        builder.OpenElement(9, "p");
        builder.AddAttribute(10, "class", "mb-0");
        // The message is shown for both outcomes.
        builder.AddContent(11, Payload.Message);
        builder.CloseElement();
        // The code line appears only on failure with a non-empty Code. For example, Code E1
        // renders the translated label, a space, then E1.
        if (failed && !string.IsNullOrEmpty(Payload.Code))
        {
            builder.OpenElement(12, "small");
            builder.AddAttribute(13, "class", "d-block mt-2");
            builder.AddContent(14, Application.Translator.Format("Installer.Client.InstallerApp.ErrorCodeLabel") + " " + Payload.Code);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
