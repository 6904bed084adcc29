/*
 * Renders a Bootstrap card describing an application package in the Blazor render tree, using the
 * payload held by the thin-client base control. BuildRenderTree chooses one of three bodies: a
 * loading spinner while no payload exists, an error alert when the payload reports an error, or
 * the details view. The details view nests helper methods (app accordion, name lists, storage
 * cards, storage definitions), and each helper wraps its output in its own region so its sequence
 * numbers can restart at zero. The buttons call back into the component, which runs a named action
 * and hands the result to the parent frame to display.
 */
using System.Text.Json;
using Installer.Client;
using Installer.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Installer.GUI;

/// <summary>
/// The <see cref="ApplicationPackageInformationControl"/> component showing the details of an application package
/// </summary>
public class ApplicationPackageInformationControl : BasePayloadControlThinClient<ApplicationPackageInformation, InstallerApp>
{
    /// <summary>
    /// Inserted through AddMarkupContent, so it is emitted as raw HTML. It is a fixed constant and
    /// carries no payload data.
    /// </summary>
    private const string LoadingMarkup =
        "<div class=\"text-center py-5\"><div class=\"spinner-border text-primary me-3\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>\n<p class=\"mb-0\">Loading package information...</p></div>";

    /// <summary>
    /// Muted dash used as the empty placeholder for values that would otherwise be a link or
    /// wrapped span, so empty cells look the same as the plain "-" text fallbacks.
    /// </summary>
    private const string EmptyValueMarkup = "<span class=\"text-muted\">-</span>";

    /// <summary>
    /// Sequence numbers here are fixed per source position so Blazor's diff can match elements
    /// across renders. The helpers receive one outer number and open a region, so their inner
    /// 0-based numbers never clash with these.
    /// </summary>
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
        // Icon and translated title sit inside the h5, separated by a literal space so they do not
        // run together.
        AddIcon(builder, 8, "box", "me-2");
        builder.AddContent(9, " ");
        builder.AddContent(10, Translate("Installer.Client.InstallerApp.PackageInformation"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "card-body");
        // Three-way choice: a null payload means nothing has arrived yet, and an error payload
        // takes precedence over any detail fields it might also carry.
        if (Payload is null)
            builder.AddMarkupContent(13, LoadingMarkup);
        else if (Payload.IsError())
            AddError(builder, 14, Payload);
        else
            AddDetails(builder, 15, Payload);
        // Closes card-body; the two closes after the blank line end the card and the container in
        // reverse order of opening.
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Shows the translated error title and the payload message, plus the code line only when a
    /// code exists.
    /// </summary>
    private void AddError(RenderTreeBuilder builder, int sequence, ApplicationPackageInformation payload)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "alert alert-danger");
        builder.AddAttribute(2, "role", "alert");
        AddTextElement(builder, 3, "h5", null, Translate("Installer.Client.InstallerApp.PackageInformation.ErrorTitle"));
        AddTextElement(builder, 4, "p", null, payload.Message);
        // An empty or null code skips the whole small element, so no bare "Error code:" label
        // appears.
        if (!string.IsNullOrEmpty(payload.Code))
        {
            builder.OpenElement(5, "small");
            builder.AddAttribute(6, "class", "d-block mt-2");
            // The label is fixed markup, while the code itself goes through AddContent and is
            // rendered as text rather than HTML.
            builder.AddMarkupContent(7, "<strong>Error code:</strong> ");
            builder.AddContent(8, payload.Code);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Lays out two definition-list columns (repository, tag and asset on the left, app count and
    /// source on the right), then the app section and the action buttons.
    /// </summary>
    private void AddDetails(RenderTreeBuilder builder, int sequence, ApplicationPackageInformation payload)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row mb-3");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md-6");
        builder.OpenElement(4, "dl");
        builder.AddAttribute(5, "class", "row");
        AddTerm(builder, 6, "Installer.Client.InstallerApp.PackageInformation.Repo");
        builder.OpenElement(7, "dd");
        builder.AddAttribute(8, "class", "col-sm-8");
        // A non-blank repo becomes a link to its repository page on GitHub, formed by appending
        // the value to the site root. A blank one shows the muted dash instead.
        if (!string.IsNullOrWhiteSpace(payload.Repo))
        {
            builder.OpenElement(9, "a");
            builder.AddAttribute(10, "href", "https://github.com/" + payload.Repo);
            builder.AddAttribute(11, "target", "_blank");
            // Paired with target _blank so the opened tab does not get a reference back to this
            // page and no referrer is sent.
            builder.AddAttribute(12, "rel", "noopener noreferrer");
            builder.AddContent(13, payload.Repo);
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(14, EmptyValueMarkup);
        }
        builder.CloseElement();
        AddTerm(builder, 15, "Installer.Client.InstallerApp.PackageInformation.Tag");
        // Tag and asset name fall back to a plain "-" text node, not the muted markup used for the
        // repo.
        AddTextElement(builder, 16, "dd", "col-sm-8", !string.IsNullOrWhiteSpace(payload.Tag) ? payload.Tag : "-");
        AddTerm(builder, 17, "Installer.Client.InstallerApp.PackageInformation.AssetName");
        AddTextElement(builder, 18, "dd", "col-sm-8", !string.IsNullOrWhiteSpace(payload.AssetName) ? payload.AssetName : "-");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "col-md-6");
        builder.OpenElement(21, "dl");
        builder.AddAttribute(22, "class", "row");
        AddTerm(builder, 23, "Installer.Client.InstallerApp.PackageInformation.AppCount");
        // The count is derived only from whether a single App exists, so it can only show "1" or
        // "0".
        AddTextElement(builder, 24, "dd", "col-sm-8", payload.App is not null ? "1" : "0");
        AddTerm(builder, 25, "Installer.Client.InstallerApp.PackageInformation.Source");
        builder.OpenElement(26, "dd");
        builder.AddAttribute(27, "class", "col-sm-8");
        // Shows the source's repo with text-break so a long value wraps inside the column.
        if (payload.PackageSource is not null)
            AddTextElement(builder, 28, "span", "text-break", payload.PackageSource.Repo);
        else
            builder.AddMarkupContent(29, EmptyValueMarkup);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "mb-4");
        AddTextElement(builder, 32, "h6", null, Translate("Installer.Client.InstallerApp.PackageInformation.AppsTitle"));
        // With no app the section still renders its title, followed by a muted "no apps" note.
        if (payload.App is not null)
            AddApp(builder, 33, payload.App);
        else
            AddMutedNote(builder, 34, "Installer.Client.InstallerApp.PackageInformation.NoAppsFound");
        builder.CloseElement();

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "d-flex gap-2");
        // Registration is offered only when the payload carries an app. Reload and Back are always
        // present.
        if (payload.App is not null)
            AddButton(builder, 37, "btn btn-primary", StartRegistration, "share-boxed", "Installer.Client.InstallerApp.PackageInformation.RegisterApp");
        AddButton(builder, 38, "btn btn-outline-secondary", Reload, "arrow-clockwise", "Installer.Client.InstallerApp.PackageInformation.Reload");
        AddButton(builder, 39, "btn btn-outline-secondary", NavigateBack, "arrow-left", "Installer.Client.InstallerApp.BackToInstall");
        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>
    /// Renders the single app as one accordion item. Its header shows the name, type and a utility
    /// badge, and its collapsible body shows the id, action and control lists, and storage
    /// definitions.
    /// </summary>
    private void AddApp(RenderTreeBuilder builder, int sequence, PackageApplicationInfo app)
    {
        // The id is constant because at most one app is shown. It yields heading_app_0 and
        // collapse_app_0, which the toggle button and the collapse panel must share.
        const string id = "app_0";
        const string collapseId = "collapse_" + id;

        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "accordion");
        builder.AddAttribute(2, "id", "appsAccordion");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "accordion-item");

        builder.OpenElement(5, "h2");
        builder.AddAttribute(6, "class", "accordion-header");
        builder.AddAttribute(7, "id", "heading_" + id);
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "class", "accordion-button collapsed");
        builder.AddAttribute(10, "type", "button");
        builder.AddAttribute(11, "data-bs-toggle", "collapse");
        // Bootstrap finds the panel through this selector, so it must match the id set on the
        // collapse div below. Starting as "collapsed" with aria-expanded false keeps the panel
        // closed on first render.
        builder.AddAttribute(12, "data-bs-target", "#" + collapseId);
        builder.AddAttribute(13, "aria-expanded", "false");
        builder.AddAttribute(14, "aria-controls", collapseId);
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "d-flex flex-column");
        AddTextElement(builder, 17, "span", "fw-semibold", app.Name);
        AddTextElement(builder, 18, "small", "text-muted", app.TypeName);
        builder.CloseElement();
        builder.OpenElement(19, "span");
        builder.AddAttribute(20, "class", "badge bg-light text-dark ms-auto");
        builder.AddContent(21, Translate("Installer.Client.InstallerApp.PackageInformation.App.Utility"));
        builder.AddContent(22, ":");
        builder.CloseElement();
        // The badge colour and text both follow IsUtility: true gives bg-info with the Yes key,
        // false gives bg-secondary with the No key.
        AddTextElement(builder, 23, "span", $"badge {(app.IsUtility ? "bg-info text-dark" : "bg-secondary")} ms-2",
            Translate(app.IsUtility
                ? "Installer.Client.InstallerApp.PackageInformation.App.UtilityYes"
                : "Installer.Client.InstallerApp.PackageInformation.App.UtilityNo"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "id", collapseId);
        builder.AddAttribute(26, "class", "accordion-collapse collapse");
        builder.AddAttribute(27, "aria-labelledby", "heading_" + id);
        // Ties the panel to the appsAccordion container, so Bootstrap closes sibling panels in the
        // same accordion when this one opens.
        builder.AddAttribute(28, "data-bs-parent", "#appsAccordion");
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "accordion-body");

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "mb-2");
        builder.OpenElement(33, "small");
        builder.AddAttribute(34, "class", "text-muted");
        builder.AddContent(35, Translate("Installer.Client.InstallerApp.PackageInformation.App.Id"));
        builder.AddContent(36, ":");
        builder.CloseElement();
        AddTextElement(builder, 37, "div", "text-monospace text-break", app.Id);
        builder.CloseElement();

        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "row g-2");
        AddNameList(builder, 40, "Installer.Client.InstallerApp.PackageInformation.ActionsTitle", app.Actions, "Installer.Client.InstallerApp.PackageInformation.NoActions");
        AddNameList(builder, 41, "Installer.Client.InstallerApp.PackageInformation.ControlsTitle", app.Controls, "Installer.Client.InstallerApp.PackageInformation.NoControls");
        // The app id is passed on so that storage accordion ids are scoped to this app and do not
        // collide with the outer accordion.
        AddStorageCard(builder, 42, app.StorageDefinitions, id);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders a small card with a translated title and one badge per name. A null or empty list
    /// shows the translated empty note instead.
    /// </summary>
    private void AddNameList(RenderTreeBuilder builder, int sequence, string titleKey, List<string>? names, string emptyKey)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-4");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card shadow-sm");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-body p-2");
        AddTextElement(builder, 6, "h6", "card-title mb-2", Translate(titleKey));
        // The null-conditional comparison with true treats both null and an empty list as "nothing
        // to show".
        if (names?.Any() == true)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex flex-wrap gap-1");
            foreach (var name in names)
                AddTextElement(builder, 9, "span", "badge bg-secondary text-white", name);
            builder.CloseElement();
        }
        else
        {
            AddMutedNote(builder, 10, emptyKey);
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds a nested accordion of storage definitions inside a card, or a muted note when the
    /// list is null or empty.
    /// </summary>
    private void AddStorageCard(RenderTreeBuilder builder, int sequence, List<StorageDefinitionInfo>? storageDefinitions, string appId)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-4");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card shadow-sm");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-body p-2");
        AddTextElement(builder, 6, "h6", "card-title mb-2", Translate("Installer.Client.InstallerApp.PackageInformation.StorageTitle"));
        if (storageDefinitions?.Any() == true)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "accordion");
            builder.AddAttribute(9, "id", "storageAccordion_" + appId);
            // The loop index makes each item id unique. For example, appId "app_0" and index 2
            // give storage_app_0_2.
            for (int s = 0; s < storageDefinitions.Count; s++)
                AddStorageDefinition(builder, 10, storageDefinitions[s], $"storage_{appId}_{s}", appId);
            builder.CloseElement();
        }
        else
        {
            AddMutedNote(builder, 11, "Installer.Client.InstallerApp.PackageInformation.NoStorage");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders one storage definition as an accordion item whose body shows the indented JSON
    /// schema. Its ids are derived from storageId, for example collapse_storage_app_0_2 and
    /// heading_storage_app_0_2.
    /// </summary>
    private void AddStorageDefinition(RenderTreeBuilder builder, int sequence, StorageDefinitionInfo definition, string storageId, string appId)
    {
        var collapseId = "collapse_" + storageId;

        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "accordion-item");

        builder.OpenElement(2, "h2");
        builder.AddAttribute(3, "class", "accordion-header");
        builder.AddAttribute(4, "id", "heading_" + storageId);
        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "class", "accordion-button collapsed");
        builder.AddAttribute(7, "type", "button");
        builder.AddAttribute(8, "data-bs-toggle", "collapse");
        builder.AddAttribute(9, "data-bs-target", "#" + collapseId);
        builder.AddAttribute(10, "aria-expanded", "false");
        builder.AddAttribute(11, "aria-controls", collapseId);
        AddTextElement(builder, 12, "span", "me-2", definition.TypeName);
        builder.AddMarkupContent(13, "<span class=\"badge bg-light text-dark\">JSON schema</span>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "id", collapseId);
        builder.AddAttribute(16, "class", "accordion-collapse collapse");
        builder.AddAttribute(17, "aria-labelledby", "heading_" + storageId);
        // Points at the storageAccordion_ container built in AddStorageCard, so only one schema
        // per app is expanded at a time.
        builder.AddAttribute(18, "data-bs-parent", "#storageAccordion_" + appId);
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "accordion-body p-2");
        builder.OpenElement(21, "pre");
        builder.AddAttribute(22, "class", "small bg-dark text-white p-2");
        // pre-wrap keeps the indentation produced by GetPrettyJson while letting long lines wrap
        // inside the card.
        builder.AddAttribute(23, "style", "white-space: pre-wrap; word-break: break-word;");
        builder.AddContent(24, GetPrettyJson(definition.JsonSchema));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The caller supplies the handler, icon name and translation key, so all three buttons share
    /// this markup.
    /// </summary>
    private void AddButton(RenderTreeBuilder builder, int sequence, string cssClass, Func<Task> onClick, string icon, string textKey)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", cssClass);
        // Creating the callback with this as receiver lets the component re-render after the async
        // handler completes.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        AddIcon(builder, 3, icon, "me-1");
        builder.AddContent(4, " ");
        builder.AddContent(5, Translate(textKey));
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Emits a dt in the col-sm-4 column, pairing with the col-sm-8 dd elements the callers add
    /// next.
    /// </summary>
    private void AddTerm(RenderTreeBuilder builder, int sequence, string key)
    {
        AddTextElement(builder, sequence, "dt", "col-sm-4", Translate(key));
    }

    private void AddMutedNote(RenderTreeBuilder builder, int sequence, string key)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "text-muted");
        AddTextElement(builder, 2, "em", null, Translate(key));
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Shared leaf helper. When cssClass is null the class attribute is left out entirely, and the
    /// text goes through AddContent, so it is rendered as text, not HTML.
    /// </summary>
    private static void AddTextElement(RenderTreeBuilder builder, int sequence, string tag, string? cssClass, string? text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, tag);
        if (cssClass is not null)
            builder.AddAttribute(1, "class", cssClass);
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Embeds the OIcon component with a fixed 1em size so the icon scales with the surrounding
    /// font.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder builder, int sequence, string name, string cssClass)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<OIcon>(0);
        builder.AddComponentParameter(1, "Name", name);
        builder.AddComponentParameter(2, "Size", "1em");
        builder.AddComponentParameter(3, "Class", cssClass);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Every visible label passes through the application's translator, using the key as given.
    /// </summary>
    private string Translate(string key) => Application.Translator.Format(key);

    /// <summary>
    /// Runs the "Reload" action on the current payload and shows the result in the parent frame. A
    /// null result leaves the current view unchanged, and with no payload nothing is sent.
    /// </summary>
    private async Task Reload()
    {
        if (Payload is not null)
        {
            var updated = await RunAction<ApplicationPackageInformation>("Reload", Payload);
            if (updated is not null)
                await ParentFrame.Show(updated);
        }
    }

    /// <summary>
    /// Without a payload there is nothing to register, so no action runs. Otherwise the
    /// "StartRegistration" result is passed straight to the parent frame.
    /// </summary>
    private async Task StartRegistration()
    {
        if (Payload is null)
            return;

        var request = await RunAction<ShowRegisterAppRequest>("StartRegistration", Payload);
        await ParentFrame.Show(request);
    }

    /// <summary>
    /// Passes no payload to the action and shows whatever request it returns, returning to the
    /// install-from-GitHub view.
    /// </summary>
    private async Task NavigateBack()
    {
        var req = await RunAction<InstallFromGithubRequest?>("ShowInstallFromGithub", null);
        await ParentFrame.Show(req);
    }

    /// <summary>
    /// Re-indents a schema for display. Blank input gives an empty string, and for example {"a":1}
    /// comes back on separate lines with "a": 1 indented.
    /// </summary>
    private string GetPrettyJson(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
            return string.Empty;

        try
        {
            // Parsing into a JsonDocument and serializing it with WriteIndented reformats the JSON
            // without needing a typed model. The using disposes the document.
            using var doc = JsonDocument.Parse(json);
            return JsonSerializer.Serialize(doc, new JsonSerializerOptions { WriteIndented = true });
        }
        catch
        {
            // The bare catch covers any parse or serialize failure, so a malformed schema is still
            // shown as its raw text instead of breaking the render.
            return json; // fallback to raw text on invalid JSON
        }
    }
}
