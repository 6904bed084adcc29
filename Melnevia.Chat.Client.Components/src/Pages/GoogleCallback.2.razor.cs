/*
 * Landing page for the Google sign-in redirect. It shows the logo with a returning message and
 * emits an inline script that forwards the ID token to the app.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/google-callback")]
public class GoogleCallback : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainFrame>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(frame =>
        {
            frame.OpenComponent<CentralPanel>(2);
            frame.AddComponentParameter(3, "CenterContent", true);
            frame.AddAttribute(4, "ChildContent", (RenderFragment)(panel =>
            {
                panel.OpenComponent<Logo>(5);
                panel.CloseComponent();
                panel.AddMarkupContent(6, "\r\n        ");
                panel.AddMarkupContent(7, "<div class=\"mb-3 text-center text-secondary\">Returning to app...</div>");
            }));
            frame.CloseComponent();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(8, "\r\n\r\n");
        // The script reads the URL fragment after the hash as query parameters; with no id_token
        // it does nothing and the message stays. Otherwise it URL-encodes the token into the
        // fragment of the app's custom-scheme deep link and uses location.replace, so this page is
        // not kept in history.
        builder.AddMarkupContent(9, "<script>\r\n(function () {\r\n    const hash = window.location.hash && window.location.hash.startsWith(\"#\")\r\n        ? window.location.hash.substring(1)\r\n        : \"\";\r\n\r\n    const params = new URLSearchParams(hash);\r\n    const idToken = params.get(\"id_token\");\r\n\r\n    if (!idToken) {\r\n        return;\r\n    }\r\n\r\n    const deepLink = \"melnevia://chat/google#id_token=\" + encodeURIComponent(idToken);\r\n    window.location.replace(deepLink);\r\n})();\r\n</script>");
    }
}
