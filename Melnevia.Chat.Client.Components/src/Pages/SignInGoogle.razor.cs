/*
 * Renders the Google sign-in page under two routes, /sigin-google and /signin-google, so links
 * using either spelling reach it. The layout follows the sign-in page: a menu on desktop devices,
 * then a centered panel with the logo, a fixed caption and a GoogleSignInButton in a centered row.
 * The page takes no parameters and reads nothing from the query string.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/sigin-google")]
[Route("/signin-google")]
public class SignInGoogle : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainFrame>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(frame =>
        {
            frame.OpenComponent<OnDevice>(2);
            // Only the desktop layout adds the menu. The panel below sits outside OnDevice and
            // shows on every device.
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
                // The caption is literal markup and is not looked up through a translator.
                panel.AddMarkupContent(11, "<div class=\"mb-3 text-center text-secondary\">Sign in with Google</div>\r\n\r\n        ");
                panel.OpenElement(12, "div");
                panel.AddAttribute(13, "class", "mb-3 d-flex justify-content-center");
                panel.OpenComponent<GoogleSignInButton>(14);
                panel.CloseComponent();
                panel.CloseElement();
            }));
            frame.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
