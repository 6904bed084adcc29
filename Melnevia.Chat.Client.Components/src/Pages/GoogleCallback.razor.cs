/*
 * Landing page for /google-callback. It shows the logo and a returning message, then an inline
 * script passes an ID token from the URL fragment back to the app through a custom-scheme deep
 * link.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Logic;

namespace Melnevia.Chat.Client.Components.Pages
{
    [Route("/google-callback")]
    public partial class GoogleCallback : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.MainFrame>(0);
            __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<global::Melnevia.Chat.Client.Controls.CentralPanel>(2);
                __builder2.AddComponentParameter(3, "CenterContent", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(4, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.Utils.Logo>(5);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(6, "\r\n        ");
                    __builder3.AddMarkupContent(7, "<div class=\"mb-3 text-center text-secondary\">Returning to app...</div>");
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(8, "\r\n\r\n");
            // The fragment never reaches the server, so only browser script can read it. For a
            // fragment of #id_token=a.b&state=1, the script takes a.b, URL-encodes it into the
            // deep link's own fragment and calls location.replace, which keeps the callback page
            // out of the history. With no id_token, the script returns and the page stays on the
            // message.
            __builder.AddMarkupContent(9, "<script>\r\n(function () {\r\n    const hash = window.location.hash && window.location.hash.startsWith(\"#\")\r\n        ? window.location.hash.substring(1)\r\n        : \"\";\r\n\r\n    const params = new URLSearchParams(hash);\r\n    const idToken = params.get(\"id_token\");\r\n\r\n    if (!idToken) {\r\n        return;\r\n    }\r\n\r\n    const deepLink = \"melnevia://chat/google#id_token=\" + encodeURIComponent(idToken);\r\n    window.location.replace(deepLink);\r\n})();\r\n</script>");
        }
    }
}
