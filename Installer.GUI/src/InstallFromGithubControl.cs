/*
 * Renders the GitHub install form as a card with a header, three bound text fields and two
 * buttons, and drives the work through the app's named actions. Field edits are written straight
 * into Payload by onchange binders, so Install sends the last committed values. While Install
 * awaits, _busy disables both buttons.
 */
using Installer.Client;
using Installer.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Installer.GUI;

/// <summary>
/// Form for an install from a GitHub release: edits Repo, Tag and Token of the payload in place,
/// Install runs InstallFromGithub and shows its result, Cancel shows the application list.
/// </summary>
public class InstallFromGithubControl : BasePayloadControlThinClient<InstallFromGithubRequest, InstallerApp>
{
    /// <summary>
    /// True only while Install awaits its action, and rendered as the disabled state of both
    /// buttons.
    /// </summary>
    private bool _busy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container mt-4 mb-4");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-header");
        builder.OpenElement(6, "h5");
        builder.AddAttribute(7, "class", "mb-0");
        builder.OpenComponent<OIcon>(8);
        builder.AddComponentParameter(9, "Name", "cloud-download");
        builder.AddComponentParameter(10, "Size", "1em");
        builder.AddComponentParameter(11, "Class", "me-2");
        builder.CloseComponent();
        builder.AddContent(12, " ");
        builder.AddContent(13, Translate("InstallFromGithub"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "card-body");
        // Without a payload the card body renders empty, because the setters would have no object
        // to write to.
        if (Payload != null)
        {
            // Sequence numbers 16 to 18 each open a separate region in AddField, so the inner
            // numbers of the fields never collide.
            AddField(builder, 16, "Repo", "owner/repo", Payload.Repo, v => Payload.Repo = v);
            AddField(builder, 17, "Tag", "v1.0.0", Payload.Tag, v => Payload.Tag = v);
            AddField(builder, 18, "Token", string.Empty, Payload.Token, v => Payload.Token = v);
        }
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "card-footer d-flex gap-2");
        builder.OpenElement(21, "button");
        builder.AddAttribute(22, "class", "btn btn-primary");
        builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Install));
        builder.AddAttribute(24, "disabled", _busy);
        builder.AddContent(25, Translate("InstallFromGithub.Install"));
        builder.CloseElement();
        builder.OpenElement(26, "button");
        builder.AddAttribute(27, "class", "btn btn-outline-secondary");
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(29, "disabled", _busy);
        builder.AddContent(30, Translate("InstallFromGithub.Cancel"));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits one labelled input inside its own region, so the inner sequence numbers 0 to 10
    /// restart for each field. The label key and input id both come from name: for example, Tag
    /// gives key InstallFromGithub.Tag and id installFromGithubTag.
    /// </summary>
    private void AddField(RenderTreeBuilder builder, int sequence, string name, string placeholder, string? value, Action<string?> set)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mb-3");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "class", "form-label fw-semibold");
        builder.AddContent(4, Translate("InstallFromGithub." + name));
        builder.CloseElement();
        builder.OpenElement(5, "input");
        builder.AddAttribute(6, "class", "form-control");
        builder.AddAttribute(7, "id", "installFromGithub" + name);
        builder.AddAttribute(8, "placeholder", placeholder);
        builder.AddAttribute(9, "value", BindConverter.FormatValue(value));
        // CreateBinder calls set with the new text on change, writing it into the payload.
        // SetUpdatesAttributeName marks value as the attribute this event updates, so the renderer
        // keeps the two in step.
        builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this, set, value));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each key is prefixed, so InstallFromGithub.Install becomes
    /// Installer.Client.InstallerApp.InstallFromGithub.Install.
    /// </summary>
    private string Translate(string key) => Application.Translator.Format("Installer.Client.InstallerApp." + key);

    private async Task Install()
    {
        _busy = true;
        try
        {
            // A null result leaves the form showing, so the user can correct the fields and try
            // again.
            var result = await RunAction<InstallationResult>("InstallFromGithub", Payload);
            if (result != null)
            {
                await ParentFrame.Show(result);
            }
        }
        finally
        {
            // Reset in finally, so an exception from the action still re-enables the buttons.
            _busy = false;
        }
    }

    private async Task Cancel()
    {
        // Replaces this form with the application list returned by the ListApplications action.
        var list = await RunAction<ListApplicationResult>("ListApplications");
        await ParentFrame.Show(list);
    }
}
