/*
 * Renders a Bootstrap-styled top navigation bar for the chat client. It holds a brand link, an
 * Applications dropdown, optional child content and a sign-in or sign-out area. On initialization
 * the component reads the client's signed-in state, subscribes to its status-change event and
 * builds the list of launchable apps once. Later status events update SignedIn and re-render the
 * bar. Clicks either do a full page navigation, open dialogs through the dialog service, or clear
 * the session.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Client.Translators;

namespace Melnevia.Chat.Client.Components.GUI.Utils;

public class DesktopMenu : ComponentBase
{
    /// <summary>
    /// Every translation key used here is this prefix plus a suffix, e.g. KeyPrefix + "SignIn"
    /// yields "Melnevia.Chat.Client.Components.GUI.Utils.DesktopMenu.SignIn".
    /// </summary>
    private const string KeyPrefix = "Melnevia.Chat.Client.Components.GUI.Utils.DesktopMenu.";

    [Inject] private ITranslator<TransC> Translator { get; set; } = default!;
    [Inject] private ISessionService SessionService { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IClient Client { get; set; } = default!;
    [Inject] private IApplicationManager ApplicationManager { get; set; } = default!;
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Drives which branch of the right-hand area is rendered; it is set from the client at
    /// startup, by status events and by SignOut.
    /// </summary>
    private bool SignedIn { get; set; }

    private List<KeyValuePair<string, IApp>> Apps { get; set; } = [];

    protected override async Task OnInitializedAsync()
    {
        // The current state is read before subscribing, so the first render is correct even if no
        // status event ever fires.
        SignedIn = Client.IsSignedIn;
        Client.SignedInStatusChange += Client_SignedInStatusChange;

        var allApps = ApplicationManager.GetApplications().ToList();
        // An app is listed when any of its actions is named "MelneviaMain" or takes no arguments,
        // and it is not a utility. The list is built once per component instance.
        Apps = allApps
            .Where(app => app.Value.GetActions().Any(a => a.Name == "MelneviaMain" || a.Arguments.Count == 0))
            .Where(app => !app.Value.IsUtility)
            .ToList();
    }

    /// <summary>
    /// May be raised outside the renderer's synchronization context, so the re-render is marshalled
    /// through InvokeAsync rather than calling StateHasChanged directly.
    /// </summary>
    private async Task Client_SignedInStatusChange(MelneviaConnectionStatus status)
    {
        SignedIn = status.IsConnected;
        await InvokeAsync(StateHasChanged);
    }

    private void GoHome()
    {
        // forceLoad makes the browser reload the page instead of routing client-side, so this
        // component and its state are created anew.
        NavigationManager.NavigateTo("/home", forceLoad: true);
    }

    private void GoChat()
    {
        NavigationManager.NavigateTo("/chat", forceLoad: true);
    }

    private void GoContacts()
    {
        NavigationManager.NavigateTo("/contacts", forceLoad: true);
    }

    private void OpenApp(string appId)
    {
        DialogService.OpenApplication(appId);
    }

    private Task SignIn()
    {
        // Only asks the dialog service to show a prompt, passing "/home" as its argument; SignedIn
        // is not changed here but by the later status event.
        DialogService.RequestLoginPrompt("/home");
        return Task.CompletedTask;
    }

    private async Task SignOut()
    {
        // Clearing the session is awaited first; SignedIn is then set locally so the button flips
        // without waiting for a status event.
        await SessionService.SetSession(null);
        SignedIn = false;
        await InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "nav");
        builder.AddAttribute(1, "class", "navbar navbar-expand-lg navbar-dark bg-dark shadow-sm");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "container-fluid px-3");

        builder.OpenElement(4, "a");
        builder.AddAttribute(5, "class", "navbar-brand text-white");
        builder.AddAttribute(6, "style", "cursor:pointer;");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoHome));
        builder.AddContent(8, "Melnevia");
        builder.CloseElement();
        // Whitespace markup keeps the rendered HTML spacing; it carries no behaviour.
        builder.AddMarkupContent(9, "\r\n        ");
        // The toggler is static markup handled by Bootstrap's script, not Blazor; its
        // data-bs-target must match the id set on the collapse div below.
        builder.AddMarkupContent(10,
            "<button class=\"navbar-toggler\" type=\"button\" data-bs-toggle=\"collapse\" data-bs-target=\"#melneviaDesktopMenu\" "
            + "aria-controls=\"melneviaDesktopMenu\" aria-expanded=\"false\" aria-label=\"Toggle navigation\">"
            + "<span class=\"navbar-toggler-icon\"></span></button>\r\n\r\n        ");

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "collapse navbar-collapse");
        builder.AddAttribute(13, "id", "melneviaDesktopMenu");
        builder.OpenElement(14, "ul");
        builder.AddAttribute(15, "class", "navbar-nav me-auto mb-2 mb-lg-0");
        builder.OpenElement(16, "li");
        builder.AddAttribute(17, "class", "nav-item dropdown");

        builder.OpenElement(18, "a");
        builder.AddAttribute(19, "class", "nav-link dropdown-toggle text-white");
        builder.AddAttribute(20, "href", "#");
        builder.AddAttribute(21, "id", "appsDropdown");
        builder.AddAttribute(22, "role", "button");
        builder.AddAttribute(23, "data-bs-toggle", "dropdown");
        builder.AddAttribute(24, "aria-expanded", "false");
        builder.AddContent(25, Translator[KeyPrefix + "Applications"]);
        builder.CloseElement();
        builder.AddMarkupContent(26, "\r\n                    ");

        builder.OpenElement(27, "ul");
        builder.AddAttribute(28, "class", "dropdown-menu");
        builder.AddAttribute(29, "aria-labelledby", "appsDropdown");
        // A null or empty Apps list shows a single muted "NoApplications" entry instead of
        // buttons.
        if (Apps?.Any() == true)
        {
            foreach (var app in Apps)
            {
                // Sequence numbers 30 to 35 repeat for each item; the renderer diffs these list
                // items by position, since no key is set.
                builder.OpenElement(30, "li");
                builder.OpenElement(31, "button");
                builder.AddAttribute(32, "type", "button");
                builder.AddAttribute(33, "class", "dropdown-item text-start");
                // Each loop iteration has its own app variable, so each button's lambda opens the
                // app it was rendered for, e.g. the second button passes the second entry's Key.
                builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenApp(app.Key)));
                // The label is looked up with the app's own translator using its Name, not with
                // this menu's translator and prefix.
                builder.AddContent(35, app.Value.Translator[app.Value.Name]);
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        else
        {
            builder.OpenElement(36, "li");
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", "dropdown-item text-muted");
            builder.AddContent(39, Translator[KeyPrefix + "NoApplications"]);
            builder.CloseElement();
            builder.CloseElement();
        }
        // Closes the dropdown list, then its nav-item; ChildContent is rendered after them inside
        // the same navbar-nav list.
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(40, "\r\n                \r\n                ");
        builder.AddContent(41, ChildContent);
        // Closes the navbar-nav list; the sign-in area below still sits inside the collapsible
        // div.
        builder.CloseElement();
        builder.AddMarkupContent(42, "\r\n\r\n            ");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "d-flex align-items-center gap-2");
        if (SignedIn)
        {
            builder.OpenElement(45, "span");
            builder.AddAttribute(46, "class", "navbar-text text-light");
            builder.AddContent(47, Translator[KeyPrefix + "SignedIn"]);
            builder.CloseElement();
            builder.AddMarkupContent(48, "\r\n                    ");
            builder.OpenElement(49, "button");
            builder.AddAttribute(50, "class", "btn btn-outline-light btn-sm");
            builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SignOut));
            builder.AddContent(52, Translator[KeyPrefix + "SignOut"]);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(53, "button");
            builder.AddAttribute(54, "class", "btn btn-outline-light btn-sm");
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SignIn));
            builder.AddContent(56, Translator[KeyPrefix + "SignIn"]);
            builder.CloseElement();
        }
        builder.CloseElement();

        // Closes, in order, the collapse div, the container-fluid div and the nav element opened
        // at the top.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
