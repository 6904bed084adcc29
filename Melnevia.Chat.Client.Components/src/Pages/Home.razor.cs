/*
 * Renders the start page, which lists the installed applications and opens one in a dialog when it
 * is picked. Apps starts empty and OnInitializedAsync fills it from the application manager; with
 * no await it finishes before the first render. BuildRenderTree gives MainFrame an OnDevice
 * component with three layouts. The mobile layout shows a button for each non-utility app. The web
 * layout shows the logo and, only while DebugMode is true, a list of every app with its key. The
 * desktop layout shows a menu and the logo. Every click goes through OpenApp, which passes the
 * app's key to the dialog service.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/")]
[Route("/home")]
public class Home : ComponentBase
{

    [Inject] private ITranslator<TransC> Translator { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private IClient Client { get; set; }
    [Inject] private IApplicationManager ApplicationManager { get; set; }

    /// <summary>
    /// Pairs of app key and app. The key is the value OpenApp hands to the dialog service, and the
    /// pair order is the display order.
    /// </summary>
    private List<KeyValuePair<string, IApp>> Apps { get; set; } = new List<KeyValuePair<string, IApp>>();
    /// <summary>
    /// While this is true, the web layout adds a list of every app, utilities included. It has no
    /// [Parameter] attribute, so markup that uses the page can't set it.
    /// </summary>
    public bool DebugMode = false;

    /// <summary>
    /// Sequence numbers are fixed per source position, not per item, so the renderer's diff can
    /// match frames between renders. Inside the loops the same numbers repeat for each app.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainFrame>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(frame =>
        {
            frame.OpenComponent<OnDevice>(2);
            // Mobile layout: a wrapping flex row with one large button per app.
            frame.AddAttribute(3, "OnMobile", (RenderFragment)(mobile =>
            {
                mobile.OpenComponent<CentralPanel>(4);
                mobile.AddComponentParameter(5, "Border", false);
                mobile.AddComponentParameter(6, "CenterContent", true);
                mobile.AddComponentParameter(7, "Scroll", false);
                mobile.AddAttribute(8, "ChildContent", (RenderFragment)(panel =>
                {
                    panel.OpenElement(9, "div");
                    panel.AddAttribute(10, "class", "d-flex align-content-between flex-wrap overflow-auto");
                    foreach (KeyValuePair<string, IApp> c in Apps)
                    {
                        // Copied to a local so that each onclick closure opens its own app.
                        string key = c.Key;
                        new AppInterlocutor(c.Key, c.Value);
                        string d = "";
                        // Utility apps get no button here and show up only in the web layout's
                        // debug list.
                        if (!c.Value.IsUtility)
                        {
                            panel.OpenElement(11, "button");
                            panel.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OpenApp(e, key)));
                            panel.AddAttribute(13, "class", "btn btn-outline-light m-2 flex-fill p-2 " + d);
                            panel.OpenElement(14, "svg");
                            panel.AddAttribute(15, "xmlns", "http://www.w3.org/2000/svg");
                            // The 8x8 viewBox is scaled up to a 64px icon. The web list uses the
                            // same viewBox at 16px.
                            panel.AddAttribute(16, "width", "64");
                            panel.AddAttribute(17, "height", "64");
                            panel.AddAttribute(18, "viewBox", "0 0 8 8");
                            panel.AddAttribute(19, "class", " m-1 p-1 ");
                            // The app's SVGIcon is inserted as raw markup inside the svg element.
                            // An app with no icon leaves the element empty.
                            panel.AddContent(20, IconSvg(c.Value));
                            panel.CloseElement();
                            panel.AddMarkupContent(21, "\r\n                                ");
                            panel.OpenElement(22, "span");
                            panel.AddAttribute(23, "class", "mb-4");
                            // The label is the app's Name, looked up in that app's own translator.
                            panel.AddContent(24, c.Value.Translator[c.Value.Name]);
                            panel.CloseElement();
                            panel.CloseElement();
                        }
                    }
                    panel.CloseElement();
                }));
                mobile.CloseComponent();
            }));
            frame.AddAttribute(25, "OnWeb", (RenderFragment)(web =>
            {
                web.OpenComponent<LogoPanel>(26);
                web.AddAttribute(27, "ChildContent", (RenderFragment)(logo =>
                {
                    logo.OpenComponent<Logo>(28);
                    logo.CloseComponent();
                }));
                web.CloseComponent();
                if (DebugMode)
                {
                    web.OpenElement(29, "ul");
                    web.AddAttribute(30, "class", "list-unstyled d-flex flex-wrap justify-content-center");
                    foreach (KeyValuePair<string, IApp> c in Apps)
                    {
                        string key = c.Key;
                        new AppInterlocutor(c.Key, c.Value);
                        string d = "";
                        web.OpenElement(31, "li");
                        web.OpenElement(32, "a");
                        web.AddAttribute(33, "href", "#");
                        web.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OpenApp(e, key)));
                        web.AddAttribute(35, "class", d);
                        web.OpenElement(36, "svg");
                        web.AddAttribute(37, "xmlns", "http://www.w3.org/2000/svg");
                        web.AddAttribute(38, "width", "16");
                        web.AddAttribute(39, "height", "16");
                        web.AddAttribute(40, "viewBox", "0 0 8 8");
                        web.AddAttribute(41, "class", " m-1 p-1 ");
                        web.AddContent(42, IconSvg(c.Value));
                        web.CloseElement();
                        web.AddMarkupContent(43, "\r\n                            ");
                        web.OpenElement(44, "span");
                        web.AddAttribute(45, "class", "mb-4");
                        web.AddContent(46, c.Value.Translator[c.Value.Name]);
                        web.CloseElement();
                        web.CloseElement();
                        web.AddMarkupContent(47, "\r\n                        ");
                        // After the link, the item repeats the translated name followed by the key
                        // in parentheses, for example "Name (key) ".
                        web.AddContent(48, c.Value.Translator[c.Value.Name]);
                        web.AddContent(49, " (");
                        web.AddContent(50, c.Key);
                        web.AddContent(51, ") ");
                        // This list is the only place where utility apps appear, and here they
                        // carry a muted marker.
                        if (c.Value.IsUtility)
                        {
                            web.AddMarkupContent(52, "<span class=\"text-muted\">(utility)</span>");
                        }
                        web.CloseElement();
                    }
                    web.CloseElement();
                }
            }));
            frame.AddAttribute(53, "OnDesktop", (RenderFragment)(desktop =>
            {
                desktop.OpenComponent<DesktopMenu>(54);
                desktop.CloseComponent();
                desktop.AddMarkupContent(55, "\r\n            ");
                desktop.OpenComponent<LogoPanel>(56);
                desktop.AddAttribute(57, "ChildContent", (RenderFragment)(logo =>
                {
                    logo.OpenComponent<Logo>(58);
                    logo.CloseComponent();
                }));
                desktop.CloseComponent();
            }));
            frame.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {

        // An app is kept if any of its actions is named "MelneviaMain" or takes no arguments, so
        // apps with no actions are dropped. Order follows GetApplications.
        Apps = ApplicationManager.GetApplications()
            .ToList()
            .Where(e => e.Value.GetActions().Any(a => a.Name == "MelneviaMain" || a.Arguments.Count == 0))
            .ToList();
    }

    /// <summary>
    /// A null app or a null SVGIcon gives an empty string. The cast to MarkupString means the text
    /// is rendered as HTML, not escaped.
    /// </summary>
    private static MarkupString IconSvg(IApp? i) => (MarkupString)(i?.SVGIcon ?? "");

    /// <summary>
    /// The mouse event is ignored; only the app key reaches the dialog service.
    /// </summary>
    private void OpenApp(MouseEventArgs e, string i) => DialogService.OpenApplication(i);

}
