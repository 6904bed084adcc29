/*
 * Renders a Blazor card that lists installed applications from a ListApplicationResult payload. It
 * picks one of four views: the list, an empty-state message, a loading spinner when no payload
 * exists yet, or a warning alert when the payload exists but its D is null. Rows for
 * user-installed apps get an uninstall button wired to UninstallApp. UninstallApp runs the
 * "Uninstall" action, then either shows the error result or reruns "ListApplications" and shows
 * that result through ParentFrame. Every visible string comes from an Application.Translator key.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Abstraction.Client;
using Installer.Client;
using Installer.Model;

namespace Installer.GUI;

/// <summary>
/// Control for displaying list of installed applications
/// </summary>
public class InstalledApplicationsControl : BasePayloadControlThinClient<ListApplicationResult, InstallerApp>
{
    /// <summary>
    /// Sends an uninstall request for one app, then hands either the failure or a freshly fetched
    /// application list to the parent frame.
    /// </summary>
    private async Task UninstallApp(string appId, string appName)
    {
        // The request is built from appId alone.
        var request = new UninstallRequest
        {
            Id = appId
        };

        var result = await this.RunAction<InstallationResult>("Uninstall", request);

        // On error the InstallationResult itself goes to ParentFrame.Show. On success the list is
        // fetched again so the removed app no longer appears.
        if (result.IsError())
        {
            await this.ParentFrame.Show(result);
        }
        else
        {
            // Refresh the list
            var listResult = await this.RunAction<ListApplicationResult>("ListApplications", null);
            // The refreshed result is passed to ParentFrame.Show rather than assigned to Payload
            // here.
            await this.ParentFrame.Show(listResult);
        }

    }

    /// <summary>
    /// Sequence numbers are fixed literals tied to source position, which Blazor's diffing relies
    /// on. Each branch has its own range: 2–50 for the card, 51–64 for loading and 65–88 for the
    /// warning.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container-fluid  mt-4 mb-4");

        // Case choice: Payload and D both present gives the card. A null Payload gives the
        // spinner. A Payload with a null D falls to the warning branch.
        if (Payload != null && Payload.D != null)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header");
            builder.OpenElement(6, "h5");
            builder.AddAttribute(7, "class", "card-title mb-0");
            builder.OpenComponent<OIcon>(8);
            builder.AddComponentParameter(9, "Name", "list");
            builder.AddComponentParameter(10, "Size", "1em");
            builder.AddComponentParameter(11, "Class", "me-2");
            builder.CloseComponent();
            builder.AddMarkupContent(12, "\r\n                    ");
            // Count() enumerates D, and the result fills the header format. For example, three
            // entries pass 3 to the ApplicationsHeader key.
            builder.AddContent(13, Application.Translator.Format("Installer.Client.InstallerApp.ApplicationsHeader", Payload.D.Count()));
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(14, "\r\n            ");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "card-body");

            // An empty but non-null D is not an error. It shows the inbox empty state instead of
            // the list.
            if (Payload.D.Any())
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "list-group list-group-flush");

                // The same sequence numbers 19–40 repeat for every item and no key is set, so
                // Blazor matches rows by position when the list changes. appName holds the whole
                // item, not just its name.
                foreach (var appName in Payload.D)
                {
                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "list-group-item d-flex align-items-center");
                    builder.OpenComponent<OIcon>(21);
                    builder.AddComponentParameter(22, "Name", "circle-check");
                    builder.AddComponentParameter(23, "Size", "1em");
                    builder.AddComponentParameter(24, "Class", "text-success me-3");
                    builder.CloseComponent();
                    builder.AddMarkupContent(25, "\r\n                                ");
                    builder.OpenElement(26, "span");
                    builder.AddAttribute(27, "class", "fw-medium");
                    builder.AddContent(28, appName.Name);
                    builder.CloseElement();

                    // Only items flagged InstalledByUser get the badge and the uninstall button.
                    // All other rows show just the check icon and the name.
                    if (appName.InstalledByUser)
                    {
                        builder.OpenElement(29, "span");
                        builder.AddAttribute(30, "class", "badge installer-tag ms-2");
                        builder.AddContent(31, Application.Translator.Format("Installer.Client.InstallerApp.InstalledByUser"));
                        builder.CloseElement();

                        builder.OpenElement(32, "button");
                        builder.AddAttribute(33, "class", "btn btn-sm btn-outline-danger ms-auto");
                        // The lambda captures this iteration's item, so each button uninstalls its
                        // own row's Id. Creating the callback with this as receiver ties the
                        // handler to this component, which Blazor re-renders after the handler
                        // completes.
                        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await UninstallApp(appName.Id, appName.Name)));
                        builder.OpenComponent<OIcon>(35);
                        builder.AddComponentParameter(36, "Name", "trash");
                        builder.AddComponentParameter(37, "Size", "1em");
                        builder.AddComponentParameter(38, "Class", "me-1");
                        builder.CloseComponent();
                        builder.AddContent(39, " ");
                        builder.AddContent(40, Application.Translator.Format("Installer.Client.InstallerApp.Uninstall"));
                        builder.CloseElement();
                    }

                    // Closes the list-group-item row opened at the top of the loop body.
                    builder.CloseElement();
                }

                // Closes the list-group container, which exists only when D has entries.
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "text-center py-4");
                builder.OpenComponent<OIcon>(43);
                builder.AddComponentParameter(44, "Name", "inbox");
                builder.AddComponentParameter(45, "Size", "4em");
                builder.AddComponentParameter(46, "Class", "text-muted");
                builder.CloseComponent();
                builder.AddMarkupContent(47, "\r\n                        ");
                builder.OpenElement(48, "p");
                builder.AddAttribute(49, "class", "text-muted mt-2");
                builder.AddContent(50, Application.Translator.Format("Installer.Client.InstallerApp.NoApplicationsInstalled"));
                builder.CloseElement();
                builder.CloseElement();
            }

            // These two closes end card-body and then the card, matching the opens of both the
            // list and empty-state paths.
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (Payload == null)
        {
            // A null Payload means no result has been shown yet, so a spinner with a visually
            // hidden label is rendered.
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "card");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "card-body text-center py-5");
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "spinner-border text-primary me-3");
            builder.AddAttribute(57, "role", "status");
            builder.OpenElement(58, "span");
            builder.AddAttribute(59, "class", "visually-hidden");
            builder.AddContent(60, Application.Translator.Format("Installer.Client.InstallerApp.Loading"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(61, "\r\n                ");
            builder.OpenElement(62, "p");
            builder.AddAttribute(63, "class", "mb-0");
            builder.AddContent(64, Application.Translator.Format("Installer.Client.InstallerApp.LoadingApplications"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // Reached only when Payload exists but D is null. A generic translated warning is
            // shown instead of the list.
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "alert alert-warning");
            builder.AddAttribute(67, "role", "alert");
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "d-flex align-items-center");
            builder.OpenComponent<OIcon>(70);
            builder.AddComponentParameter(71, "Name", "warning");
            builder.AddComponentParameter(72, "Size", "1.2em");
            builder.AddComponentParameter(73, "Class", "me-3");
            builder.CloseComponent();
            builder.AddMarkupContent(74, "\r\n                ");
            builder.OpenElement(75, "div");
            builder.OpenElement(76, "h6");
            builder.AddAttribute(77, "class", "alert-heading mb-1");
            builder.AddContent(78, Application.Translator.Format("Installer.Client.InstallerApp.Warning"));
            builder.CloseElement();
            builder.AddMarkupContent(79, "\r\n                    ");
            builder.OpenElement(80, "p");
            builder.AddAttribute(81, "class", "mb-0");
            builder.AddContent(82, Application.Translator.Format("Installer.Client.InstallerApp.ErrorMessage"));
            builder.CloseElement();

            // The error code line is added only when Code is non-empty. A null or empty Code
            // leaves just the heading and message.
            if (!string.IsNullOrEmpty(Payload.Code))
            {
                builder.OpenElement(83, "small");
                builder.AddAttribute(84, "class", "d-block mt-1");
                builder.OpenElement(85, "strong");
                builder.AddContent(86, Application.Translator.Format("Installer.Client.InstallerApp.ErrorCodeLabel"));
                builder.CloseElement();
                builder.AddContent(87, " ");
                builder.AddContent(88, Payload.Code);
                builder.CloseElement();
            }

            // Closes the inner text div, the flex row and then the alert, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // Closes the outer container-fluid div opened first, which wraps all three branches.
        builder.CloseElement();
    }
}
