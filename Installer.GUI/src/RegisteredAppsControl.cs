/*
 * Renders a card that lists registered applications grouped by name and repository, and lets the
 * user install, update, uninstall, approve, reject or reconfigure them by calling named actions
 * through RunAction. OnInitializedAsync copies the install state, root flag and user id from
 * Payload and Context into fields. BuildRenderTree then regroups Payload.D on every render and
 * picks each group's buttons from its newest entry's status, the viewer's ownership and the root
 * flag. Click handlers change the lookup fields or the entities themselves, and every reported
 * failure or exception is written to _errorMessage, which is shown as an alert. Confirm and
 * CheckForNewVersion do not patch local state: they hand a new request to ParentFrame.Show.
 */
namespace Installer.GUI
{
    using Melnevia.Chat.Client.Base.Abstractions;
    using Installer.Client;
    using Installer.Model;
    using System.Collections.Generic;
    using System.Text.Json;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Melnevia.Chat.Client.Controls;
    using Melnevia.Chat.Abstraction.Client;
    using Melnevia.Chat.Abstraction.Extensions;

    /// <summary>
    /// A FatClient control that displays a catalogue of applications that can be installed.
    /// </summary>
    public class RegisteredAppsControl : BasePayloadControlFatClient<ShowRegisteredAppsRequest, AppRegistryApp>
    {
        /// <summary>
        /// Base of the web-portal link. GetPublicAppUrl appends the escaped package app id to it,
        /// so an id "my app" is appended as "my%20app".
        /// </summary>
        private const string PublicAppUrlPrefix = "https://app.chatportal.example/app/";

        /// <summary>
        /// Emitted as the first render node on every render. The class names defined here
        /// (registered-apps-*, installer-*) are the ones BuildRenderTree assigns, so renaming one
        /// means renaming it in both places. The data-bs-theme=dark rules restyle the header when
        /// an ancestor carries that attribute.
        /// </summary>
        private const string StyleMarkup = "<style>\r\n    .registered-apps-card {\r\n        border: 0;\r\n        box-shadow: 0 10px 28px rgba(18, 34, 51, 0.08);\r\n        border-radius: 1rem;\r\n        overflow: hidden;\r\n    }\r\n\r\n    .registered-apps-header {\r\n        background: linear-gradient(120deg, #f4f8ff 0%, #f8fcff 100%);\r\n        border-bottom: 1px solid rgba(32, 54, 74, 0.08);\r\n        color: var(--bs-body-color);\r\n    }\r\n\r\n    .registered-apps-header .btn-outline-secondary {\r\n        color: var(--bs-body-color);\r\n        border-color: rgba(var(--bs-body-color-rgb), 0.35);\r\n    }\r\n\r\n    [data-bs-theme=dark] .registered-apps-header {\r\n        background: linear-gradient(120deg, rgba(255, 255, 255, 0.04) 0%, rgba(255, 255, 255, 0.06) 100%);\r\n        border-bottom-color: rgba(255, 255, 255, 0.08);\r\n        color: var(--bs-body-color);\r\n    }\r\n\r\n    [data-bs-theme=dark] .registered-apps-header .btn-outline-secondary {\r\n        color: var(--bs-body-color);\r\n        border-color: rgba(255, 255, 255, 0.35);\r\n    }\r\n\r\n    .registered-apps-subtitle {\r\n        margin: 0;\r\n        font-size: 0.8rem;\r\n        color: var(--bs-secondary-color, #6c757d);\r\n    }\r\n\r\n    .registered-apps-count {\r\n        font-size: 0.78rem;\r\n        background: rgba(10, 88, 202, 0.08);\r\n        color: #0a58ca;\r\n        border: 1px solid rgba(10, 88, 202, 0.2);\r\n        border-radius: 999px;\r\n        padding: 0.2rem 0.6rem;\r\n        margin-left: 0.55rem;\r\n    }\r\n\r\n    .registered-apps-list .list-group-item {\r\n        border-left: 0;\r\n        border-right: 0;\r\n        border-top: 0;\r\n        border-bottom: 1px solid rgba(34, 52, 70, 0.08);\r\n        padding-top: 0.9rem;\r\n        padding-bottom: 0.9rem;\r\n    }\r\n\r\n    .registered-apps-list .list-group-item:last-child {\r\n        border-bottom: 0;\r\n    }\r\n\r\n    .app-title-row {\r\n        row-gap: 0.3rem;\r\n    }\r\n\r\n    .app-main-name {\r\n        font-size: 1rem;\r\n        letter-spacing: 0.01em;\r\n    }\r\n\r\n    .installer-tag {\r\n        background-color: transparent !important;\r\n        border: 1px solid currentColor !important;\r\n        text-transform: uppercase !important;\r\n        font-size: 0.72rem;\r\n        line-height: 1.2;\r\n        padding: 0.12rem 0.38rem;\r\n        margin-left: 0.2rem;\r\n        display: inline-block;\r\n        vertical-align: middle;\r\n        opacity: 0.85;\r\n    }\r\n\r\n    .installer-tag-large {\r\n        background-color: transparent !important;\r\n        border: 1px solid currentColor !important;\r\n        font-size: 0.72rem;\r\n        padding: 0.12rem 0.38rem;\r\n        text-transform: uppercase !important;\r\n    }\r\n\r\n    .installer-tag-group {\r\n        gap: 0.25rem;\r\n        margin-top: 0.25rem;\r\n        align-items: center;\r\n        display: inline-flex;\r\n    }\r\n\r\n    .installer-details {\r\n        font-size: 0.82rem;\r\n        color: var(--bs-secondary-color, #6c757d);\r\n        padding: 0.4rem 0 0 0;\r\n        margin-top: 0.35rem;\r\n        border-top: 1px solid var(--bs-border-color, #dee2e6);\r\n    }\r\n\r\n    .installer-details dt {\r\n        font-weight: 500;\r\n        min-width: 4.5rem;\r\n        display: inline-block;\r\n    }\r\n\r\n    .installer-detail-toggle {\r\n        font-size: 0.75rem;\r\n        padding: 0;\r\n        opacity: 0.6;\r\n    }\r\n\r\n    .installer-detail-toggle:hover {\r\n        opacity: 1;\r\n    }\r\n\r\n    .installer-secondary-actions {\r\n        margin-top: 0.5rem;\r\n        gap: 0.35rem;\r\n    }\r\n\r\n    .installer-secondary-actions .btn {\r\n        --bs-btn-padding-y: 0.18rem;\r\n        --bs-btn-padding-x: 0.5rem;\r\n        --bs-btn-font-size: 0.73rem;\r\n    }\r\n</style>\r\n\r\n";

        /// <summary>
        /// Copied from the payload once in OnInitializedAsync. When true, approved entries get the
        /// web-enabled and disabled toggles, and the public link appears whether or not the viewer
        /// requested the app.
        /// </summary>
        private bool _isRoot;
        /// <summary>
        /// Signed-in user id taken from the context during initialisation. A blank value selects
        /// the not-signed-in panel instead of the list, and IsOwner compares this value against
        /// RequestedBy.
        /// </summary>
        private string _currentUserId;
        /// <summary>
        /// Text of the red alert at the bottom of the card. Every action handler clears it first
        /// and fills it on a reported error or an exception, so only the latest failure is visible.
        /// CheckForNewVersion also writes its no-new-version notice here.
        /// </summary>
        private string _errorMessage = string.Empty;
        /// <summary>
        /// Registration ids known to be installed, compared ignoring case. The payload seeds it,
        /// Install adds the installed id and UninstallByReference removes it.
        /// </summary>
        private HashSet<string> _installedRegistrationIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Installed applications as last reported, either by the payload or by the
        /// GetInstalledApplications refresh that follows a successful install or uninstall.
        /// </summary>
        private List<InstallationReference> _installedApplications = new List<InstallationReference>();
        /// <summary>
        /// Maps a registration id to its installation and is always rebuilt from
        /// _installedApplications. Installations with a blank RegistrationId are left out, so they
        /// never mark a catalogue entry as installed. The install, update and uninstall buttons are
        /// chosen from this map.
        /// </summary>
        private Dictionary<string, InstallationReference> _installedByRegistrationId = new Dictionary<string, InstallationReference>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Group keys whose older-versions panel is open. The keys use the same ignore-case
        /// comparison as the grouping, so a stored key always matches its group. Entries are kept
        /// across renders.
        /// </summary>
        private HashSet<string> _expandedGroups = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Group keys whose details panel (source, repo, requester, date) is open. The info button
        /// of each group toggles its key here.
        /// </summary>
        private HashSet<string> _expandedDetails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public override bool HasActions => true;

        /// <summary>
        /// Builds the markup by hand with RenderTreeBuilder. The integer before each call is a
        /// sequence number tied to its position in the source, not a running counter. Frames
        /// produced inside the loops reuse the same numbers on every iteration, which is the shape
        /// the render diffing expects. New calls need their own unused numbers; existing ones
        /// should not be renumbered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Added as raw markup, so the style rules arrive in the same output as the card they
            // style.
            builder.AddMarkupContent(0, StyleMarkup);
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container-fluid mt-4 mb-4");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card registered-apps-card");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-header registered-apps-header d-flex justify-content-between align-items-center");
            builder.OpenElement(7, "div");
            builder.OpenElement(8, "h5");
            builder.AddAttribute(9, "class", "mb-0 d-flex align-items-center");
            builder.OpenComponent<OIcon>(10);
            builder.AddComponentParameter(11, "Name", "grid-three-up");
            builder.AddComponentParameter(12, "Size", "1em");
            builder.AddComponentParameter(13, "Class", "me-2");
            builder.CloseComponent();
            builder.AddMarkupContent(14, "\r\n                    ");
            builder.AddContent(15, Application.Translator.Format("Installer.Client.AppRegistryApp.RegisteredApps"));
            builder.AddMarkupContent(16, "\r\n                    ");
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "registered-apps-count");
            // Counts groups, not registration entries: five entries spread over two name-and-repo
            // pairs show 2. GetGroupedApps runs its grouping query here and again for the list
            // loop below.
            builder.AddContent(19, GetGroupedApps().Count());
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n                ");
            builder.OpenElement(21, "p");
            builder.AddAttribute(22, "class", "registered-apps-subtitle");
            builder.AddContent(23, Application.Translator.Format("Installer.Client.AppRegistryApp.RegisteredApps.Subtitle"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(24, "\r\n        ");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "card-body");

            // The signed-in check comes first, so a user without an id sees the sign-in hint even
            // when the payload carries apps.
            if (string.IsNullOrWhiteSpace(_currentUserId))
            {
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "text-center py-5 text-muted");
                builder.OpenComponent<OIcon>(29);
                builder.AddComponentParameter(30, "Name", "person");
                builder.AddComponentParameter(31, "Size", "3.5em");
                builder.AddComponentParameter(32, "Class", "text-secondary mb-2");
                builder.CloseComponent();
                builder.AddMarkupContent(33, "\r\n                    ");
                builder.OpenElement(34, "p");
                builder.AddAttribute(35, "class", "mb-1 fw-semibold");
                builder.AddContent(36, Application.Translator.Format("Installer.Client.AppRegistryApp.NotSignedIn"));
                builder.CloseElement();
                builder.AddMarkupContent(37, "\r\n                    ");
                builder.OpenElement(38, "p");
                builder.AddAttribute(39, "class", "small");
                builder.AddContent(40, Application.Translator.Format("Installer.Client.AppRegistryApp.NotSignedIn.Subtitle"));
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (Payload?.D == null || !Payload.D.Any())
            {
                // Reached only when a user is signed in but Payload.D is null or empty.
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "text-center py-4 text-muted");
                builder.OpenComponent<OIcon>(43);
                builder.AddComponentParameter(44, "Name", "inbox");
                builder.AddComponentParameter(45, "Size", "4em");
                builder.AddComponentParameter(46, "Class", "text-muted");
                builder.CloseComponent();
                builder.AddMarkupContent(47, "\r\n                    ");
                builder.OpenElement(48, "p");
                builder.AddAttribute(49, "class", "mt-2");
                builder.AddContent(50, Application.Translator.Format("Installer.Client.AppRegistryApp.NoApps"));
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // One list item per group. Only the newest entry (Latest) drives the title, tags
                // and main buttons; older entries appear only in the collapsible panel further
                // down.
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "list-group list-group-flush registered-apps-list");
                foreach (var group in GetGroupedApps())
                {
                    var latest = group.Latest;
                    var olderVersions = group.OlderVersions;
                    // groupKey is a fresh local on every iteration, so each click lambda below
                    // captures the key of its own group.
                    var groupKey = group.GroupKey;
                    bool groupExpanded = _expandedGroups.Contains(groupKey);
                    bool detailsExpanded = _expandedDetails.Contains(groupKey);

                    builder.OpenElement(53, "div");
                    builder.AddAttribute(54, "class", "list-group-item");
                    builder.OpenElement(55, "div");
                    builder.AddAttribute(56, "class", "d-flex align-items-center justify-content-between");

                    builder.OpenElement(57, "div");
                    builder.AddAttribute(58, "class", "flex-grow-1 me-2");
                    builder.OpenElement(59, "div");
                    builder.AddAttribute(60, "class", "d-flex align-items-center gap-2 flex-wrap app-title-row");
                    builder.OpenElement(61, "span");
                    builder.AddAttribute(62, "class", "fw-semibold app-main-name");
                    // Shows the name cut at its first dot (see GetFriendlyName). The full AppName
                    // appears under Source in the details panel.
                    builder.AddContent(63, GetFriendlyName(latest.AppName));
                    builder.CloseElement();
                    // The tag badge is skipped when the latest entry has a blank tag, so nothing
                    // empty is drawn.
                    if (!string.IsNullOrWhiteSpace(latest.Tag))
                    {
                        builder.OpenElement(64, "span");
                        builder.AddAttribute(65, "class", "installer-tag");
                        builder.AddContent(66, latest.Tag);
                        builder.CloseElement();
                    }
                    // The web-enabled and disabled badges read the flags on the entity.
                    // ToggleWebEnabled and ToggleDisabled overwrite those flags after a successful
                    // update, so the badges change on the next render without a new payload.
                    if (latest.WebEnabled)
                    {
                        builder.OpenElement(67, "span");
                        builder.AddAttribute(68, "class", "installer-tag text-primary");
                        builder.AddAttribute(69, "title", Application.Translator.Format("Installer.Client.AppRegistryApp.WebEnabled.Tooltip"));
                        builder.AddContent(70, Application.Translator.Format("Installer.Client.AppRegistryApp.WebEnabled"));
                        builder.CloseElement();
                    }
                    if (latest.Disabled)
                    {
                        builder.OpenElement(71, "span");
                        builder.AddAttribute(72, "class", "installer-tag text-danger");
                        builder.AddAttribute(73, "title", Application.Translator.Format("Installer.Client.AppRegistryApp.Disabled.Tooltip"));
                        builder.AddContent(74, Application.Translator.Format("Installer.Client.AppRegistryApp.Disabled"));
                        builder.CloseElement();
                    }
                    // The expand button only exists when the group has older entries, and it shows
                    // how many there are: a group of three registrations shows 2. Its chevron
                    // points up while the panel is open.
                    if (olderVersions.Count > 0)
                    {
                        builder.OpenElement(75, "button");
                        builder.AddAttribute(76, "class", "btn btn-link btn-sm p-0 text-muted");
                        // ToggleGroup only flips the key in _expandedGroups; the panel is drawn
                        // from that set on the next render.
                        builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleGroup(groupKey)));
                        builder.OpenComponent<OIcon>(78);
                        builder.AddComponentParameter(79, "Name", groupExpanded ? "chevron-top" : "chevron-bottom");
                        builder.AddComponentParameter(80, "Size", "1em");
                        builder.AddComponentParameter(81, "Class", "me-1");
                        builder.CloseComponent();
                        builder.AddMarkupContent(82, "\r\n                                                ");
                        builder.OpenElement(83, "small");
                        builder.AddContent(84, olderVersions.Count);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    // Every group gets the details toggle. Its icon switches from info to the
                    // collapse chevron while the panel is open.
                    builder.OpenElement(85, "button");
                    builder.AddAttribute(86, "class", "btn btn-link btn-sm installer-detail-toggle");
                    builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleDetails(groupKey)));
                    builder.AddAttribute(88, "title", "Show details");
                    builder.OpenComponent<OIcon>(89);
                    builder.AddComponentParameter(90, "Name", detailsExpanded ? "chevron-top" : "info");
                    builder.AddComponentParameter(91, "Size", "0.9em");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();

                    // The description line is omitted when blank, leaving just the title row.
                    if (!string.IsNullOrWhiteSpace(latest.Description))
                    {
                        builder.OpenElement(92, "small");
                        builder.AddAttribute(93, "class", "d-block text-muted");
                        builder.AddContent(94, latest.Description);
                        builder.CloseElement();
                    }
                    // The link appears only for root or the requester, and only when the package
                    // info carries an app id. target _blank with noopener noreferrer opens it in a
                    // new tab without giving the new page a handle back to this one.
                    if (CanOpenPublicApp(latest))
                    {
                        builder.OpenElement(95, "div");
                        builder.AddAttribute(96, "class", "d-flex flex-wrap installer-secondary-actions");
                        builder.OpenElement(97, "a");
                        builder.AddAttribute(98, "class", "btn btn-sm btn-outline-info");
                        builder.AddAttribute(99, "href", GetPublicAppUrl(latest));
                        builder.AddAttribute(100, "target", "_blank");
                        builder.AddAttribute(101, "rel", "noopener noreferrer");
                        builder.AddAttribute(102, "title", Application.Translator.Format("Installer.Client.AppRegistryApp.OpenWebPortal.Tooltip"));
                        builder.OpenComponent<OIcon>(103);
                        builder.AddComponentParameter(104, "Name", "link-intact");
                        builder.AddComponentParameter(105, "Size", "0.95em");
                        builder.AddComponentParameter(106, "Class", "me-1");
                        builder.CloseComponent();
                        builder.AddContent(107, Application.Translator.Format("Installer.Client.AppRegistryApp.OpenWebPortal"));
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    // The details panel always shows source, requester and date, and shows the
                    // repository only when one is set. It describes the latest entry only.
                    if (detailsExpanded)
                    {
                        builder.OpenElement(108, "div");
                        builder.AddAttribute(109, "class", "installer-details");
                        builder.OpenElement(110, "small");
                        builder.AddAttribute(111, "class", "d-block");
                        // The label is a fixed markup string; the value that follows is added with
                        // AddContent, so the value is written as text rather than parsed as
                        // markup.
                        builder.AddMarkupContent(112, "<dt>Source</dt> ");
                        builder.AddContent(113, latest.AppName);
                        builder.CloseElement();
                        if (!string.IsNullOrWhiteSpace(latest.Repo))
                        {
                            builder.OpenElement(114, "small");
                            builder.AddAttribute(115, "class", "d-block");
                            builder.AddMarkupContent(116, "<dt>Repo</dt> ");
                            builder.OpenComponent<OIcon>(117);
                            builder.AddComponentParameter(118, "Name", "link-intact");
                            builder.AddComponentParameter(119, "Size", "0.9em");
                            builder.AddComponentParameter(120, "Class", "me-1");
                            builder.CloseComponent();
                            builder.AddContent(121, latest.Repo);
                            builder.CloseElement();
                        }
                        builder.OpenElement(122, "small");
                        builder.AddAttribute(123, "class", "d-block");
                        builder.AddMarkupContent(124, "<dt>By</dt> ");
                        builder.OpenComponent<OIcon>(125);
                        builder.AddComponentParameter(126, "Name", "person");
                        builder.AddComponentParameter(127, "Size", "0.9em");
                        builder.AddComponentParameter(128, "Class", "me-1");
                        builder.CloseComponent();
                        builder.AddContent(129, latest.RequestedBy);
                        builder.CloseElement();
                        builder.AddMarkupContent(130, "\r\n                                            ");
                        builder.OpenElement(131, "small");
                        builder.AddAttribute(132, "class", "d-block");
                        builder.AddMarkupContent(133, "<dt>Date</dt> ");
                        builder.OpenComponent<OIcon>(134);
                        builder.AddComponentParameter(135, "Name", "calendar");
                        builder.AddComponentParameter(136, "Size", "0.9em");
                        builder.AddComponentParameter(137, "Class", "me-1");
                        builder.CloseComponent();
                        // Only the date part of RequestedAt is shown; the time of day is dropped.
                        builder.AddContent(138, latest.RequestedAt.ToString("yyyy-MM-dd"));
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    builder.AddMarkupContent(139, "\r\n                                ");
                    builder.OpenElement(140, "div");
                    builder.AddAttribute(141, "class", "d-flex align-items-center gap-2 flex-shrink-0");
                    // Install, update and uninstall buttons exist only for an approved latest
                    // entry; pending and rejected latest entries get none of them.
                    if (latest.Status == RegistrationStatus.Approved)
                    {
                        // installedReference is looked up by the latest entry's id.
                        // groupInstalledReference scans the latest entry first and then the older
                        // versions. Exactly one branch follows: if the latest is installed,
                        // Uninstall; if only an older version is installed, Update plus Uninstall
                        // of that older installation; otherwise Install. Example: latest has id c,
                        // older has id b, and b is installed; installedReference is null and
                        // groupInstalledReference is b's installation, so olderInstalled is true
                        // and Update and Uninstall are drawn.
                        var installedReference = GetInstalledReference(latest);
                        var groupInstalledReference = GetInstalledReferenceFromGroup(group);
                        bool latestInstalled = installedReference != null
                            && string.Equals(installedReference.RegistrationId, latest.Id, StringComparison.OrdinalIgnoreCase);
                        bool olderInstalled = groupInstalledReference != null && !latestInstalled;
                        if (latestInstalled)
                        {
                            builder.OpenElement(142, "button");
                            builder.AddAttribute(143, "class", "btn btn-sm btn-outline-danger");
                            // Uninstall removes exactly the installation found for the latest
                            // entry.
                            builder.AddAttribute(144, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UninstallByReference(installedReference)));
                            builder.OpenComponent<OIcon>(145);
                            builder.AddComponentParameter(146, "Name", "trash");
                            builder.AddComponentParameter(147, "Size", "1em");
                            builder.AddComponentParameter(148, "Class", "me-1");
                            builder.CloseComponent();
                            builder.AddContent(149, Application.Translator.Format("Installer.Client.AppRegistryApp.Uninstall"));
                            builder.CloseElement();
                        }
                        else if (olderInstalled)
                        {
                            builder.OpenElement(150, "button");
                            builder.AddAttribute(151, "class", "btn btn-sm btn-outline-primary");
                            // Update installs the latest entry of the group.
                            builder.AddAttribute(152, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Update(latest)));
                            builder.OpenComponent<OIcon>(153);
                            builder.AddComponentParameter(154, "Name", "arrow-circle-top");
                            builder.AddComponentParameter(155, "Size", "1em");
                            builder.AddComponentParameter(156, "Class", "me-1");
                            builder.CloseComponent();
                            builder.AddContent(157, Application.Translator.Format("Installer.Client.AppRegistryApp.Update"));
                            builder.CloseElement();
                            builder.AddMarkupContent(158, "\r\n                                            ");
                            builder.OpenElement(159, "button");
                            builder.AddAttribute(160, "class", "btn btn-sm btn-outline-danger");
                            // This Uninstall targets the older installation found in the group,
                            // not the latest entry.
                            builder.AddAttribute(161, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UninstallByReference(groupInstalledReference)));
                            builder.OpenComponent<OIcon>(162);
                            builder.AddComponentParameter(163, "Name", "trash");
                            builder.AddComponentParameter(164, "Size", "1em");
                            builder.AddComponentParameter(165, "Class", "me-1");
                            builder.CloseComponent();
                            builder.AddContent(166, Application.Translator.Format("Installer.Client.AppRegistryApp.Uninstall"));
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(167, "button");
                            builder.AddAttribute(168, "class", "btn btn-sm btn-outline-primary");
                            // Install is given the latest entry; installing a specific older entry
                            // goes through the buttons in the older-versions panel.
                            builder.AddAttribute(169, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Install(latest)));
                            builder.OpenComponent<OIcon>(170);
                            builder.AddComponentParameter(171, "Name", "cloud-download");
                            builder.AddComponentParameter(172, "Size", "1em");
                            builder.AddComponentParameter(173, "Class", "me-1");
                            builder.CloseComponent();
                            builder.AddContent(174, Application.Translator.Format("Installer.Client.AppRegistryApp.Install"));
                            builder.CloseElement();
                        }
                    }
                    // The check-for-new-version button needs all three conditions: the viewer
                    // requested the entry, a repository is set, and the entry is approved. Being
                    // root alone does not show it.
                    if (IsOwner(latest) && !string.IsNullOrWhiteSpace(latest.Repo) && latest.Status == RegistrationStatus.Approved)
                    {
                        builder.OpenElement(175, "button");
                        builder.AddAttribute(176, "class", "btn btn-sm btn-outline-secondary");
                        builder.AddAttribute(177, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CheckForNewVersion(latest)));
                        builder.OpenComponent<OIcon>(178);
                        builder.AddComponentParameter(179, "Name", "arrow-path");
                        builder.AddComponentParameter(180, "Size", "1em");
                        builder.AddComponentParameter(181, "Class", "me-1");
                        builder.CloseComponent();
                        builder.AddContent(182, Application.Translator.Format("Installer.Client.AppRegistryApp.CheckForNewVersion"));
                        builder.CloseElement();
                    }
                    // A pending latest entry gets approve and reject buttons. Both call Confirm
                    // with the entry id, passing true for approve and false for reject.
                    if (latest.Status == RegistrationStatus.Pending)
                    {
                        builder.OpenElement(183, "button");
                        builder.AddAttribute(184, "class", "btn btn-sm btn-outline-success");
                        builder.AddAttribute(185, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Confirm(latest.Id, true)));
                        builder.OpenComponent<OIcon>(186);
                        builder.AddComponentParameter(187, "Name", "check");
                        builder.AddComponentParameter(188, "Size", "1em");
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.AddMarkupContent(189, "\r\n                                        ");
                        builder.OpenElement(190, "button");
                        builder.AddAttribute(191, "class", "btn btn-sm btn-outline-danger");
                        builder.AddAttribute(192, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Confirm(latest.Id, false)));
                        builder.OpenComponent<OIcon>(193);
                        builder.AddComponentParameter(194, "Name", "circle-x");
                        builder.AddComponentParameter(195, "Size", "1em");
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    // These toggles are drawn only for root on approved entries. A filled style
                    // shows the current flag (filled primary when web-enabled, red when disabled),
                    // and a click sends the opposite value.
                    if (_isRoot && latest.Status == RegistrationStatus.Approved)
                    {
                        builder.OpenElement(196, "button");
                        builder.AddAttribute(197, "class", "btn btn-sm " + (latest.WebEnabled ? "btn-primary" : "btn-outline-secondary"));
                        builder.AddAttribute(198, "title", Application.Translator.Format("Installer.Client.AppRegistryApp.WebEnabled.Tooltip"));
                        builder.AddAttribute(199, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleWebEnabled(latest)));
                        builder.OpenComponent<OIcon>(200);
                        builder.AddComponentParameter(201, "Name", "globe");
                        builder.AddComponentParameter(202, "Size", "1em");
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.AddMarkupContent(203, "\r\n                                        ");
                        builder.OpenElement(204, "button");
                        builder.AddAttribute(205, "class", "btn btn-sm " + (latest.Disabled ? "btn-danger" : "btn-outline-secondary"));
                        // The tooltip names the action a click would take: enable when currently
                        // disabled, disable otherwise.
                        builder.AddAttribute(206, "title", Application.Translator.Format(latest.Disabled
                            ? "Installer.Client.AppRegistryApp.Enable.Tooltip"
                            : "Installer.Client.AppRegistryApp.Disable.Tooltip"));
                        builder.AddAttribute(207, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleDisabled(latest)));
                        builder.OpenComponent<OIcon>(208);
                        builder.AddComponentParameter(209, "Name", latest.Disabled ? "lock-locked" : "lock-unlocked");
                        builder.AddComponentParameter(210, "Size", "1em");
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();

                    // The older-versions panel is drawn only when the group is expanded and has
                    // older entries. They are listed newest first, as ordered in GetGroupedApps.
                    if (groupExpanded && olderVersions.Count > 0)
                    {
                        builder.OpenElement(211, "div");
                        builder.AddAttribute(212, "class", "mt-2 ps-3 border-start border-2");
                        builder.AddMarkupContent(213, "<small class=\"text-muted fw-semibold d-block mb-1\">Previous versions</small>");
                        foreach (var ver in olderVersions)
                        {
                            builder.OpenElement(214, "div");
                            builder.AddAttribute(215, "class", "d-flex align-items-center justify-content-between py-1");
                            builder.OpenElement(216, "div");
                            builder.OpenElement(217, "span");
                            builder.AddAttribute(218, "class", "badge installer-tag me-1");
                            builder.AddAttribute(219, "style", "font-size:0.65rem;");
                            // A missing tag is shown as an em dash so the badge is never empty.
                            builder.AddContent(220, string.IsNullOrWhiteSpace(ver.Tag) ? "—" : ver.Tag);
                            builder.CloseElement();
                            builder.AddMarkupContent(221, "\r\n                                                ");
                            builder.OpenElement(222, "small");
                            builder.AddAttribute(223, "class", "text-muted");
                            builder.AddContent(224, ver.RequestedAt.ToString("yyyy-MM-dd"));
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.AddMarkupContent(225, "\r\n                                            ");
                            builder.OpenElement(226, "div");
                            builder.AddAttribute(227, "class", "d-flex gap-1");

                            // Any status other than Approved or Rejected falls into the default
                            // arm, so it is labelled and coloured as pending.
                            string statusKey = ver.Status switch
                            {
                                RegistrationStatus.Approved => "Installer.Client.AppRegistryApp.Status.Approved",
                                RegistrationStatus.Rejected => "Installer.Client.AppRegistryApp.Status.Rejected",
                                _ => "Installer.Client.AppRegistryApp.Status.Pending"
                            };
                            string statusClass = ver.Status switch
                            {
                                RegistrationStatus.Approved => "bg-transparent text-success border border-success",
                                RegistrationStatus.Rejected => "bg-danger text-white",
                                _ => "bg-warning text-dark"
                            };

                            builder.OpenElement(228, "span");
                            builder.AddAttribute(229, "class", "badge " + statusClass);
                            builder.AddAttribute(230, "style", "font-size:0.65rem;");
                            builder.AddContent(231, Application.Translator.Format(statusKey));
                            builder.CloseElement();
                            // Only approved older versions get buttons. Each one is checked on its
                            // own against the installation lookup, so an older version can be
                            // installed or removed independently of the latest.
                            if (ver.Status == RegistrationStatus.Approved)
                            {
                                // vInstalledRef is a fresh local per iteration, so the uninstall
                                // lambda removes this version's installation and no other.
                                var vInstalledRef = GetInstalledReference(ver);
                                if (vInstalledRef != null)
                                {
                                    builder.OpenElement(232, "span");
                                    builder.AddAttribute(233, "class", "badge installer-tag");
                                    builder.AddAttribute(234, "style", "font-size:0.65rem;");
                                    builder.AddContent(235, Application.Translator.Format("Installer.Client.AppRegistryApp.Installed"));
                                    builder.CloseElement();
                                    builder.AddMarkupContent(236, "\r\n                                                        ");
                                    builder.OpenElement(237, "button");
                                    builder.AddAttribute(238, "class", "btn btn-sm btn-outline-danger");
                                    builder.AddAttribute(239, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UninstallByReference(vInstalledRef)));
                                    builder.OpenComponent<OIcon>(240);
                                    builder.AddComponentParameter(241, "Name", "trash");
                                    builder.AddComponentParameter(242, "Size", "1em");
                                    builder.CloseComponent();
                                    builder.CloseElement();
                                }
                                else
                                {
                                    builder.OpenElement(243, "button");
                                    builder.AddAttribute(244, "class", "btn btn-sm btn-outline-secondary");
                                    // Installs this specific older entry through the same Install
                                    // method the main button uses.
                                    builder.AddAttribute(245, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Install(ver)));
                                    builder.OpenComponent<OIcon>(246);
                                    builder.AddComponentParameter(247, "Name", "cloud-download");
                                    builder.AddComponentParameter(248, "Size", "1em");
                                    builder.CloseComponent();
                                    builder.CloseElement();
                                }
                            }
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // The alert sits below whichever body branch was drawn, so an error is visible in the
            // not-signed-in and empty states as well.
            if (!string.IsNullOrEmpty(_errorMessage))
            {
                builder.OpenElement(249, "div");
                builder.AddAttribute(250, "class", "alert alert-danger mt-3 py-2");
                builder.AddContent(251, _errorMessage);
                builder.CloseElement();
            }
            // These three closes end the card body, the card and the outer container opened at the
            // top.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Base initialisation runs first, then the fields are derived from Payload and Context.
        /// With no payload the defaults remain: empty sets, not root, and no installations.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (Payload?.InstalledRegistrationIds != null)
            {
                // Copies the ids into a new set with ignore-case comparison; the payload's own
                // collection is not kept.
                _installedRegistrationIds = new HashSet<string>(Payload.InstalledRegistrationIds, StringComparer.OrdinalIgnoreCase);
            }
            _isRoot = Payload?.IsRoot ?? false;
            // A missing context or user leaves _currentUserId null, which later selects the
            // not-signed-in panel.
            _currentUserId = Context?.User?.Id;
            if (Payload?.InstalledApplications != null)
            {
                // Keeps the payload's list and builds the lookup from it. Registration ids must be
                // unique ignoring case, because ToDictionary throws on a repeated key.
                _installedApplications = Payload.InstalledApplications;
                _installedByRegistrationId = _installedApplications
                    .Where(a => !string.IsNullOrWhiteSpace(a.RegistrationId))
                    .ToDictionary(a => a.RegistrationId, a => a, StringComparer.OrdinalIgnoreCase);
            }
            // Opens the older-versions panel up front for each group whose latest entry has an
            // installation carrying a different registration id.
            foreach (var group in GetGroupedApps())
            {
                var latest = group.Latest;
                var installed = GetInstalledReference(latest);
                if (installed != null && !string.Equals(installed.RegistrationId, latest.Id, StringComparison.OrdinalIgnoreCase))
                {
                    _expandedGroups.Add(group.GroupKey);
                }
            }
        }

        /// <summary>
        /// Returns the part before the first dot: "Chess.Pkg.Web" gives "Chess". A name with no
        /// dot, or one starting with a dot such as ".cfg", comes back whole, as do null and blank
        /// names.
        /// </summary>
        private static string GetFriendlyName(string appName)
        {
            if (string.IsNullOrWhiteSpace(appName))
            {
                return appName;
            }
            int dot = appName.IndexOf('.');
            if (dot <= 0)
            {
                return appName;
            }
            return appName.Substring(0, dot);
        }

        /// <summary>
        /// Flips membership. Remove returns false when the key was absent, and the key is then
        /// added. The change shows on the next render.
        /// </summary>
        private void ToggleDetails(string key)
        {
            if (!_expandedDetails.Remove(key))
            {
                _expandedDetails.Add(key);
            }
        }

        /// <summary>
        /// Same flip as ToggleDetails, but for the older-versions panel of a group.
        /// </summary>
        private void ToggleGroup(string key)
        {
            if (!_expandedGroups.Remove(key))
            {
                _expandedGroups.Add(key);
            }
        }

        /// <summary>
        /// Groups entries by AppName and Repo joined with "|", ignoring case, so one name in two
        /// repositories forms two groups. A null Repo concatenates as empty: "Chess.Pkg" with no
        /// repo gets the key "Chess.Pkg|". Returns an empty sequence when the payload has no list.
        /// The query is deferred, so every enumeration regroups the current entities and sees flags
        /// changed by the toggle handlers.
        /// </summary>
        private IEnumerable<AppGroup> GetGroupedApps()
        {
            if (Payload?.D == null)
            {
                return Enumerable.Empty<AppGroup>();
            }
            return Payload.D
                .GroupBy(a => a.AppName + "|" + a.Repo, StringComparer.OrdinalIgnoreCase)
                .Select(g =>
                {
                    // Sorts newest RequestedAt first. GroupBy never yields an empty group, so
                    // ordered[0] always exists. Example: entries requested at times t1 < t3 < t5
                    // give Latest = t5 and OlderVersions = [t3, t1].
                    var ordered = g.OrderByDescending(a => a.RequestedAt).ToList();
                    return new AppGroup(g.Key, ordered[0], ordered.Skip(1).ToList());
                })
                .OrderBy(g => g.Latest.AppName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True only when both the current user id and RequestedBy are non-blank and equal ignoring
        /// case. A null app, a blank RequestedBy or a signed-out user all give false.
        /// </summary>
        private bool IsOwner(AppRegistrationEntity app)
        {
            if (!string.IsNullOrWhiteSpace(_currentUserId) && !string.IsNullOrWhiteSpace(app?.RequestedBy))
            {
                return string.Equals(_currentUserId, app.RequestedBy, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        /// <summary>
        /// Reads the app id from the package info and tolerates a null at any step of the chain. A
        /// blank id is returned as null, so callers only need a null check.
        /// </summary>
        private string GetPublicAppId(AppRegistrationEntity app)
        {
            var id = app?.PackageInfo?.App?.Id;
            if (!string.IsNullOrWhiteSpace(id))
            {
                return id;
            }
            return null;
        }

        /// <summary>
        /// Requires root or the requester, and a non-null public app id; the render draws the
        /// portal link only when this holds.
        /// </summary>
        private bool CanOpenPublicApp(AppRegistrationEntity app)
        {
            return (_isRoot || IsOwner(app)) && GetPublicAppId(app) != null;
        }

        /// <summary>
        /// The id is escaped with Uri.EscapeDataString, so spaces or slashes in it cannot alter the
        /// path. Returns null when there is no id; the render only calls this after
        /// CanOpenPublicApp has confirmed one.
        /// </summary>
        private string GetPublicAppUrl(AppRegistrationEntity app)
        {
            var id = GetPublicAppId(app);
            if (id != null)
            {
                return PublicAppUrlPrefix + Uri.EscapeDataString(id);
            }
            return null;
        }

        /// <summary>
        /// Runs the installer app's InstallRegisteredApp action for the registration entity. On a
        /// reported error the alert text falls back from Message to Code to a fixed text, and local
        /// state is left untouched. On success the id is recorded and the installed list is fetched
        /// again, so the lookup behind button choice reflects the new installation. An exception at
        /// any step becomes the alert text.
        /// </summary>
        private async Task Install(AppRegistrationEntity app)
        {
            _errorMessage = string.Empty;
            try
            {
                var request = new InstallRegisteredAppRequest(app);
                var result = await RunAction<InstallationResult>("Installer.Client.InstallerApp", "InstallRegisteredApp", request);
                if (ErrorHelper.IsError(result))
                {
                    _errorMessage = result.Message ?? result.Code ?? "Installation failed";
                    return;
                }
                // A blank registration id is not added to the set, though the install itself has
                // already succeeded.
                if (!string.IsNullOrWhiteSpace(app.Id))
                {
                    _installedRegistrationIds.Add(app.Id);
                }
                // The refresh sends no request body. If it returns no data the previous lookup
                // stays, and the entry keeps its Install button until a later successful refresh.
                var installed = await RunAction<InstalledApplicationsResult>("Installer.Client.InstallerApp", "GetInstalledApplications", null);
                if (installed?.D != null)
                {
                    _installedApplications = installed.D.Applications;
                    _installedByRegistrationId = _installedApplications
                        .Where(a => !string.IsNullOrWhiteSpace(a.RegistrationId))
                        .ToDictionary(a => a.RegistrationId, a => a, StringComparer.OrdinalIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Performs the same steps as Install, for the newer entry. No uninstall of the older
        /// installation is issued from this method.
        /// </summary>
        private async Task Update(AppRegistrationEntity app)
        {
            await Install(app);
        }

        /// <summary>
        /// Sends the installation's own Id, not its registration id, to the Uninstall action. After
        /// a successful call the registration id is dropped from both local lookups before the
        /// refresh, so the entry switches back to Install even when the refresh returns no data. A
        /// successful refresh then replaces the lookup entirely.
        /// </summary>
        private async Task UninstallByReference(InstallationReference installedApp)
        {
            _errorMessage = string.Empty;
            try
            {
                var result = await RunAction<InstallationResult>("Installer.Client.InstallerApp", "Uninstall", new UninstallRequest { Id = installedApp.Id });
                if (ErrorHelper.IsError(result))
                {
                    // On a reported failure nothing is removed locally, so the Uninstall button
                    // stays in place.
                    _errorMessage = result.Message ?? result.Code ?? "Uninstall failed";
                    return;
                }
                if (!string.IsNullOrWhiteSpace(installedApp.RegistrationId))
                {
                    _installedRegistrationIds.Remove(installedApp.RegistrationId);
                    _installedByRegistrationId.Remove(installedApp.RegistrationId);
                }
                var installed = await RunAction<InstalledApplicationsResult>("Installer.Client.InstallerApp", "GetInstalledApplications", null);
                if (installed?.D != null)
                {
                    _installedApplications = installed.D.Applications;
                    _installedByRegistrationId = _installedApplications
                        .Where(a => !string.IsNullOrWhiteSpace(a.RegistrationId))
                        .ToDictionary(a => a.RegistrationId, a => a, StringComparer.OrdinalIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Returns the installation whose RegistrationId equals the entry's Id ignoring case.
        /// Returns null for a null entry, a blank id or no match.
        /// </summary>
        private InstallationReference GetInstalledReference(AppRegistrationEntity app)
        {
            if (app == null || string.IsNullOrWhiteSpace(app.Id))
            {
                return null;
            }
            _installedByRegistrationId.TryGetValue(app.Id, out var reference);
            return reference;
        }

        /// <summary>
        /// Checks Latest first, then the older versions newest first, and returns the first
        /// installed match. If several versions of a group are installed, the newest installed one
        /// wins.
        /// </summary>
        private InstallationReference GetInstalledReferenceFromGroup(AppGroup group)
        {
            if (group == null || group.Latest == null)
            {
                return null;
            }
            foreach (var entry in new[] { group.Latest }.Concat(group.OlderVersions))
            {
                var reference = GetInstalledReference(entry);
                if (reference != null)
                {
                    return reference;
                }
            }
            return null;
        }

        private async Task GoToRootRequests()
        {
            _errorMessage = string.Empty;
            try
            {
                var requests = await RunAction<ShowRegistrationRequestsRequest>("ShowRegistrationRequests", null);
                await ParentFrame.Show(requests);
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Sends the approve or reject decision for the registration id. On success it requests the
        /// registered-apps view again and passes the result to ParentFrame.Show, so the list comes
        /// from a fresh payload rather than being patched locally. On failure the current view
        /// stays and shows the error text. This RunAction overload takes no app name, unlike the
        /// installer calls.
        /// </summary>
        private async Task Confirm(string appId, bool approve)
        {
            _errorMessage = string.Empty;
            try
            {
                var response = await RunAction<ConfirmAppRegistrationResponse>("ConfirmRegistration", new ConfirmAppRegistrationRequest { AppId = appId, Approve = approve });
                if (ErrorHelper.IsError(response))
                {
                    _errorMessage = response.Message ?? response.Code ?? "Error";
                    return;
                }
                var apps = await RunAction<ShowRegisteredAppsRequest>("ShowRegisteredApps", null);
                await ParentFrame.Show(apps);
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Sends the negated web-enabled flag for the entry. The entity changes only to the value
        /// returned in the response, so without response data the badge and the button keep their
        /// old state. The entity lives in Payload.D, and the next grouping reads it there.
        /// </summary>
        private async Task ToggleWebEnabled(AppRegistrationEntity app)
        {
            _errorMessage = string.Empty;
            try
            {
                var response = await RunAction<UpdateAppSettingsResponse>("UpdateAppSettings", new UpdateAppSettingsRequest { AppId = app.Id, WebEnabled = !app.WebEnabled });
                if (ErrorHelper.IsError(response))
                {
                    _errorMessage = response.Message ?? response.Code ?? "Error";
                    return;
                }
                if (response.D != null)
                {
                    app.WebEnabled = response.D.WebEnabled;
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Same pattern for the disabled flag. The lock icon, the button colour and the disabled
        /// badge follow app.Disabled once the response has been applied.
        /// </summary>
        private async Task ToggleDisabled(AppRegistrationEntity app)
        {
            _errorMessage = string.Empty;
            try
            {
                var response = await RunAction<UpdateAppSettingsResponse>("UpdateAppSettings", new UpdateAppSettingsRequest { AppId = app.Id, Disabled = !app.Disabled });
                if (ErrorHelper.IsError(response))
                {
                    _errorMessage = response.Message ?? response.Code ?? "Error";
                    return;
                }
                if (response.D != null)
                {
                    app.Disabled = response.D.Disabled;
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Loads the package information from the entry's repository with its stored token and
        /// compares tags after trimming, ignoring case. "v1.2 " and "V1.2" count as equal and
        /// produce the no-new-version notice in the alert. A different tag starts a new
        /// registration with the loaded package and shows the returned request through ParentFrame.
        /// A null registration result shows nothing.
        /// </summary>
        private async Task CheckForNewVersion(AppRegistrationEntity app)
        {
            _errorMessage = string.Empty;
            try
            {
                // Returns a translated message instead of calling the action when the entry or its
                // repository is missing.
                if (app == null || string.IsNullOrWhiteSpace(app.Repo))
                {
                    _errorMessage = Application.Translator.Format("Installer.Client.AppRegistryApp.GitHubRepoRequired");
                    return;
                }
                var request = new InstallFromGithubRequest { Repo = app.Repo, Token = app.GithubToken };
                var package = await RunAction<ApplicationPackageInformation>("Installer.Client.InstallerApp", "Load", request);
                // A null result and an error-carrying result are reported separately; the error
                // case prefers the message or code supplied by the result.
                if (package == null)
                {
                    _errorMessage = Application.Translator.Format("Installer.Client.AppRegistryApp.GitHubCheckFailed");
                    return;
                }
                if (ErrorHelper.IsError(package))
                {
                    _errorMessage = package.Message ?? package.Code ?? Application.Translator.Format("Installer.Client.AppRegistryApp.GitHubCheckFailed");
                    return;
                }
                // A null tag on either side becomes null after the ?. trim, so two missing tags
                // compare equal and count as no new version.
                if (string.Equals(package.Tag?.Trim(), app.Tag?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    _errorMessage = Application.Translator.Format("Installer.Client.AppRegistryApp.NoNewVersionFound");
                    return;
                }
                var registration = await RunAction<ShowRegisterAppRequest>("Installer.Client.InstallerApp", "StartRegistration", package);
                if (registration != null)
                {
                    await ParentFrame.Show(registration);
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Result of grouping: the key used for expansion state, the newest entry, and the
        /// remaining entries in newest-first order.
        /// </summary>
        private record AppGroup(string GroupKey, AppRegistrationEntity Latest, List<AppRegistrationEntity> OlderVersions);
    }
}
