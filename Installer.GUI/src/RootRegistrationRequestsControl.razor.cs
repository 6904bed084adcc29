/*
 * Renders a card that lists the pending app registration requests carried in the payload. Each
 * request gets a web-enabled checkbox and approve and reject buttons. On initialization and on
 * every reload, the control fetches the registered apps and builds a map from repository to AppId.
 * That map drives a warning when a pending request comes from a repository already registered
 * under a different AppId. Confirm sends the decision, including the checkbox choice kept in a
 * per-control dictionary, then calls Reload on success; any failure text goes to _errorMessage and
 * is shown as an alert at the top of the card body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Installer.Client;
using Installer.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Installer.GUI;

/// <summary>
/// Typed on ShowRegistrationRequestsRequest, whose D list is read as the pending requests during
/// rendering.
/// </summary>
public class RootRegistrationRequestsControl
    : BasePayloadControlFatClient<ShowRegistrationRequestsRequest, AppRegistryApp>
{
    /// <summary>
    /// Cleared at the start of Reload and Confirm and set from an exception or error response;
    /// while non-null, a red alert is rendered above the list.
    /// </summary>
    private string? _errorMessage;
    /// <summary>
    /// Keys are trimmed repository strings compared without regard to case; each value is the AppId
    /// of the first registered app seen for that repository. The whole map is replaced on a
    /// successful refresh and emptied when the refresh throws.
    /// </summary>
    private Dictionary<string, string> _repoExistingAppIds = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Checkbox state per AppId, compared without regard to case; a missing key reads as false.
    /// Reload does not touch it, so a choice survives a refresh of the list.
    /// </summary>
    private Dictionary<string, bool> _webEnabledSelections = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Sequence numbers are fixed per source position, so the same numbers repeat for every app in
    /// the loop. Each AddIcon call reserves four numbers, which is why 8 is followed by 12 and 32
    /// by 36.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var translator = Application.Translator;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container-fluid mt-4 mb-4");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-header d-flex justify-content-between align-items-center");
        builder.OpenElement(6, "h5");
        builder.AddAttribute(7, "class", "mb-0");
        AddIcon(builder, 8, "cog", "1em", "me-2");
        builder.AddMarkupContent(12, "\n");
        builder.AddContent(13, translator.Format("Installer.Client.AppRegistryApp.RootRequests"));
        builder.CloseElement();
        builder.AddMarkupContent(14, "\n");
        builder.OpenElement(15, "button");
        builder.AddAttribute(16, "class", "btn btn-sm btn-outline-secondary");
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
        AddIcon(builder, 18, "reload", "1em", "me-1");
        builder.AddMarkupContent(22, "\n");
        builder.AddContent(23, translator.Format("Installer.Client.AppRegistryApp.RootRequests.Reload"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(24, "\n\n");

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "card-body");

        if (_errorMessage != null)
        {
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "alert alert-danger");
            builder.AddContent(29, _errorMessage);
            builder.CloseElement();
        }

        // A null payload and an empty list both fall through to the empty-state block.
        var apps = Payload?.D;
        if (apps == null || !apps.Any())
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "text-center py-4 text-muted");
            AddIcon(builder, 32, "inbox", "4em", "text-muted");
            builder.AddMarkupContent(36, "\n");
            builder.OpenElement(37, "p");
            builder.AddAttribute(38, "class", "mt-2");
            builder.AddContent(39, translator.Format("Installer.Client.AppRegistryApp.RootRequests.Empty"));
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "list-group list-group-flush");
            foreach (var app in apps)
            {
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "list-group-item");
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "d-flex align-items-center justify-content-between");

                builder.OpenElement(46, "div");
                builder.OpenElement(47, "span");
                builder.AddAttribute(48, "class", "fw-semibold");
                builder.AddContent(49, app.AppName);
                builder.CloseElement();
                if (!string.IsNullOrWhiteSpace(app.Description))
                {
                    builder.OpenElement(50, "small");
                    builder.AddAttribute(51, "class", "d-block text-muted");
                    builder.AddContent(52, app.Description);
                    builder.CloseElement();
                }
                builder.OpenElement(53, "small");
                builder.AddAttribute(54, "class", "text-muted");
                builder.OpenElement(55, "span");
                builder.AddAttribute(56, "class", "text-monospace");
                builder.AddContent(57, app.Id);
                builder.CloseElement();
                builder.AddMarkupContent(58, "\n");
                builder.AddMarkupContent(59, "<span class=\"mx-1\">•</span>\nrequested by ");
                builder.AddContent(60, app.RequestedBy);
                builder.CloseElement();

                // The warning needs three things: the request has a repository, that repository is
                // in the map, and the mapped AppId differs from the request's own. For example, if
                // the map holds "repo-x" to "app.a", a request with Repo " repo-x " and package id
                // "app.b" shows a warning. If the request's own id is "APP.A", the
                // case-insensitive comparison hides it.
                var existingAppId = string.Empty;
                if (!string.IsNullOrWhiteSpace(app.Repo) && _repoExistingAppIds.TryGetValue(app.Repo.Trim(), out var repoAppId))
                {
                    // Prefers PackageInfo.App.Id over Id, the same preference used when building
                    // the map, so both sides compare the same kind of id.
                    var ownAppId = !string.IsNullOrWhiteSpace(app.PackageInfo?.App?.Id) ? app.PackageInfo!.App!.Id : app.Id;
                    if (!string.IsNullOrWhiteSpace(repoAppId) && !string.Equals(repoAppId, ownAppId, StringComparison.OrdinalIgnoreCase))
                    {
                        existingAppId = repoAppId;
                    }
                }
                if (!string.IsNullOrWhiteSpace(existingAppId))
                {
                    builder.OpenElement(61, "div");
                    builder.AddAttribute(62, "class", "alert alert-warning mt-2 py-1");
                    builder.AddAttribute(63, "style", "font-size:0.85rem;");
                    builder.AddMarkupContent(64, "\nExisting app from same repo already registered with AppId: ");
                    builder.OpenElement(65, "strong");
                    builder.AddContent(66, existingAppId);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(67, "\n");

                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "d-flex align-items-center gap-2");
                builder.AddMarkupContent(70, "<span class=\"badge bg-warning text-dark\">Pending</span>\n");
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "form-check form-check-inline mb-0");
                builder.AddAttribute(73, "title", translator.Format("Installer.Client.AppRegistryApp.WebEnabled.Tooltip"));
                builder.OpenElement(74, "input");
                builder.AddAttribute(75, "class", "form-check-input");
                builder.AddAttribute(76, "type", "checkbox");
                builder.AddAttribute(77, "id", "web-" + app.Id);
                // Reads from _webEnabledSelections, so an app with a blank or null Id is always
                // unchecked.
                builder.AddAttribute(78, "checked", GetWebEnabled(app.Id));
                // A null Id becomes an empty string, which SetWebEnabled ignores, so such a row's
                // checkbox state is never stored.
                builder.AddAttribute(79, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                    e => SetWebEnabled(app.Id ?? string.Empty, (bool)(e.Value ?? false))));
                builder.CloseElement();
                builder.AddMarkupContent(80, "\n");
                builder.OpenElement(81, "label");
                builder.AddAttribute(82, "class", "form-check-label small");
                builder.AddAttribute(83, "for", "web-" + app.Id);
                builder.AddContent(84, translator.Format("Installer.Client.AppRegistryApp.WebEnabled.Label"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(85, "\n");

                builder.OpenElement(86, "button");
                builder.AddAttribute(87, "class", "btn btn-sm btn-outline-success");
                // Approve and reject are disabled for a blank Id; Confirm repeats the same check.
                builder.AddAttribute(88, "disabled", string.IsNullOrWhiteSpace(app.Id));
                builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => Confirm(app.Id ?? string.Empty, true)));
                AddIcon(builder, 90, "check", "1em", null);
                builder.CloseElement();
                builder.AddMarkupContent(93, "\n");

                builder.OpenElement(94, "button");
                builder.AddAttribute(95, "class", "btn btn-sm btn-outline-danger");
                builder.AddAttribute(96, "disabled", string.IsNullOrWhiteSpace(app.Id));
                builder.AddAttribute(97, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => Confirm(app.Id ?? string.Empty, false)));
                AddIcon(builder, 98, "x", "1em", null);
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Occupies sequence through sequence+3 even when cssClass is null, so callers must leave a gap
    /// of four before their next sequence number.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder builder, int sequence, string name, string size, string? cssClass)
    {
        builder.OpenComponent<OIcon>(sequence);
        builder.AddComponentParameter(sequence + 1, "Name", name);
        builder.AddComponentParameter(sequence + 2, "Size", size);
        if (cssClass != null)
        {
            builder.AddComponentParameter(sequence + 3, "Class", cssClass);
        }
        builder.CloseComponent();
    }

    /// <summary>
    /// Fills the repository map after base initialization; a failed fetch leaves the map empty
    /// instead of failing initialization.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await RefreshExistingRepoAppIds();
    }

    /// <summary>
    /// Registered apps with a blank Repo are skipped. The rest are grouped by trimmed repository,
    /// ignoring case, and each group keeps the first app's id in response order. For example,
    /// "Repo" and "repo " share one group whose key is "Repo". A response with a null D leaves the
    /// previous map in place, and any exception clears it, which hides every warning.
    /// </summary>
    private async Task RefreshExistingRepoAppIds()
    {
        try
        {
            var response = await RunAction<ShowRegisteredAppsRequest>("ShowRegisteredApps");
            if (response?.D is not null)
            {
                _repoExistingAppIds = response.D
                    .Where(a => !string.IsNullOrWhiteSpace(a.Repo))
                    .GroupBy(a => a.Repo!.Trim(), StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(
                        g => g.Key,
                        g => g.Select(a => string.IsNullOrWhiteSpace(a.PackageInfo?.App?.Id) ? a.Id! : a.PackageInfo!.App!.Id!)
                              .FirstOrDefault() ?? string.Empty,
                        StringComparer.OrdinalIgnoreCase);
            }
        }
        catch
        {
            // Swallowing the error means RefreshExistingRepoAppIds never throws, so Reload and
            // initialization continue without the duplicate-repository warnings.
            _repoExistingAppIds.Clear();
        }
    }

    /// <summary>
    /// The map is refreshed before the pending list is requested, so the warnings shown with the
    /// new list use the new map. Failures from the request or from ParentFrame.Show end up in
    /// _errorMessage.
    /// </summary>
    private async Task Reload()
    {
        _errorMessage = null;
        try
        {
            await RefreshExistingRepoAppIds();
            var request = await RunAction<ShowRegistrationRequestsRequest>("ShowRegistrationRequests");
            await base.ParentFrame.Show(request);
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
        }
    }

    /// <summary>
    /// True only for a non-blank id whose stored value is true.
    /// </summary>
    private bool GetWebEnabled(string? id)
        => !string.IsNullOrWhiteSpace(id) && _webEnabledSelections.TryGetValue(id, out var v) && v;

    /// <summary>
    /// Blank ids are dropped, so no entry is ever stored under an empty key.
    /// </summary>
    private void SetWebEnabled(string id, bool value)
    {
        if (!string.IsNullOrWhiteSpace(id))
        {
            _webEnabledSelections[id] = value;
        }
    }

    /// <summary>
    /// The checkbox state is read when the button is clicked, not when the row was rendered, so the
    /// latest toggle is what gets sent.
    /// </summary>
    private async Task Confirm(string appId, bool approve)
    {
        if (string.IsNullOrWhiteSpace(appId))
        {
            return;
        }

        _errorMessage = null;
        try
        {
            var webEnabled = GetWebEnabled(appId);
            var request = new ConfirmAppRegistrationRequest
            {
                AppId = appId,
                Approve = approve,
                WebEnabled = webEnabled
            };

            // The action name and request object are passed to the shared RunAction of the base
            // class; the typed response decides between the error and success branches.
            var response = await RunAction<ConfirmAppRegistrationResponse>("ConfirmRegistration", request);
            if (response.IsError())
            {
                // Falls back from Message to Code to a fixed "Error", so the alert always has
                // text.
                _errorMessage = response.Message ?? response.Code ?? "Error";
            }
            else
            {
                // On success, Reload clears the error, refreshes the map and shows the updated
                // pending list.
                await Reload();
            }
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
        }
    }
}
