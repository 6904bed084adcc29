/*
 * Page for entering an authentication code. It takes the email from the route and an optional
 * returnUrl from the query string, and passes both to AuthCodeControl in a centered panel under
 * the logo. The desktop menu is given to OnDevice as its desktop content.
 */
using System.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Components.GUI.Logic;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/authcode/{Email}")]
public class AuthCode : ComponentBase
{
    /// <summary>
    /// Null when the query has no returnUrl; it is filled in OnInitialized before the first render.
    /// </summary>
    private string? ReturnUrl { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainFrame>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(frame =>
        {
            frame.OpenComponent<OnDevice>(2);
            frame.AddAttribute(3, "OnDesktop", (RenderFragment)(desktop =>
            {
                desktop.OpenComponent<DesktopMenu>(4);
                desktop.CloseComponent();
            }));
            frame.CloseComponent();
            frame.AddMarkupContent(5, "\r\n\r\n    ");

            frame.OpenComponent<CentralPanel>(6);
            frame.AddComponentParameter(7, "CenterContent", true);
            frame.AddAttribute(8, "ChildContent", (RenderFragment)(panel =>
            {
                panel.OpenComponent<Logo>(9);
                panel.CloseComponent();
                panel.AddMarkupContent(10, "\r\n        ");
                panel.OpenComponent<AuthCodeControl>(11);
                panel.AddComponentParameter(12, "Email", Email);
                panel.AddComponentParameter(13, "ReturnUrl", ReturnUrl);
                panel.CloseComponent();
            }));
            frame.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs once per component instance, so ReturnUrl holds the query from the first
    /// initialization. For /authcode/x?returnUrl=%2Fchat, Query is ?returnUrl=%2Fchat and the
    /// parsed, decoded value is /chat; without the key the value stays null.
    /// </summary>
    protected override void OnInitialized()
    {
        var uri = NavigationManager.Uri;
        var returnUrl = new Uri(uri).Query; // keep query string only
        var queryCollection = HttpUtility.ParseQueryString(returnUrl);
        ReturnUrl = queryCollection["returnUrl"];
    } //load QueryString into Property

    [Parameter] public string Email { get; set; } = string.Empty;

    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
}
