/*
 * Renders the sign-in page and takes the return address from the returnUrl query parameter.
 * OnInitialized runs before the first render, so ReturnUrl is already set when BuildRenderTree
 * passes it to SignInControl. OnInitialized also builds GoogleSignInHref, which points to the
 * Google sign-in route and carries the same returnUrl.
 */
using Melnevia.Chat.Client.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Specialized;
using System.Web;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Components.GUI.Logic;
using Microsoft.Extensions.Configuration;

namespace Melnevia.Chat.Client.Components.Pages;
#pragma warning disable format

[Route("/signin")]
public class SignIn : ComponentBase
{

    /// <summary>
    /// Null when the address has no returnUrl parameter. The value is passed unchanged to
    /// SignInControl.
    /// </summary>
    string? ReturnUrl { get; set; }
    /// <summary>
    /// Matches one of the two routes SignInGoogle answers. This default stays in place until
    /// OnInitialized replaces it.
    /// </summary>
    string GoogleSignInHref { get; set; } = "/sigin-google";

    [Inject] IConfiguration Configuration { get; set; }
    [Inject] NavigationManager NavigationManager { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainFrame>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(frame =>
        {
            frame.OpenComponent<OnDevice>(2);
            // OnDevice gets only OnDesktop, so the menu appears only on desktop. The panel after
            // it sits outside OnDevice and shows on every device.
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
                panel.AddMarkupContent(10, "\r\n\r\n        ");
                panel.OpenComponent<SignInControl>(11);
                panel.AddComponentParameter(12, "ReturnUrl", ReturnUrl);
                panel.CloseComponent();
                panel.AddMarkupContent(13, "\r\n\r\n        ");
                panel.OpenComponent<FramedLine>(14);
                panel.AddComponentParameter(15, "Centered", true);
                panel.AddAttribute(16, "ChildContent", (RenderFragment)(line =>
                {
                    line.OpenComponent<Language>(17);
                    line.AddComponentParameter(18, "RefreshOnClick", true);
                    line.CloseComponent();
                }));
                panel.CloseComponent();
            }));
            frame.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // NavigationManager.Uri is absolute, so Uri can parse it. Its Query keeps the leading ?,
        // which ParseQueryString skips.
        Uri uri = new Uri(NavigationManager.Uri);
        NameValueCollection queryParams = HttpUtility.ParseQueryString(uri.Query);
        // The value comes back URL-decoded. If returnUrl appears more than once, the collection
        // joins the values with commas.
        ReturnUrl = queryParams["returnUrl"];

        // Parsing an empty string gives an empty collection whose ToString URL-encodes each entry,
        // so /chat?x=1 becomes returnUrl=%2fchat%3fx%3d1.
        var googleQuery = HttpUtility.ParseQueryString(string.Empty);
        // A blank or whitespace-only return address is dropped, which leaves the link with no
        // query.
        if (!string.IsNullOrWhiteSpace(ReturnUrl))
        {
            googleQuery["returnUrl"] = ReturnUrl;
        }
        var queryString = googleQuery.ToString();
        // An empty query gives the bare route, so the link never ends in a lone ?.
        GoogleSignInHref = string.IsNullOrWhiteSpace(queryString) 
            ? "/sigin-google" 
            : $"/sigin-google?{queryString}";
    }

}
