/*
 * Renders the complete HTML document around the app: a dark-themed html element, a head with
 * styles and a HeadOutlet, and a body whose app div hosts Main. HeadOutlet and Main both use the
 * interactive server render mode, so the router and pages run over a live server connection. URLs
 * for the library's bundled CSS and JS files are looked up through Assets. The framework script,
 * the error banner and the Google sign-in client are written as fixed markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Components.Utils;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components;

public partial class PageApp : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<!DOCTYPE html>\r\n\r\n");
        __builder.OpenElement(1, "html");
        __builder.AddAttribute(2, "lang", "en");
        // Setting data-bs-theme to dark selects Bootstrap's dark color mode for the whole page.
        __builder.AddAttribute(3, "data-bs-theme", "dark");
        __builder.OpenElement(4, "head");
        // The base href of / makes relative paths such as app.css resolve from the site root
        // whatever the current route is.
        __builder.AddMarkupContent(5,
            "<meta charset=\"utf-8\">\r\n    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">\r\n    <base href=\"/\">\r\n    <link rel=\"stylesheet\" href=\"app.css\">\r\n    <link rel=\"stylesheet\" href=\"Melnevia.Chat.Web.styles.css\">\r\n    ");
        __builder.OpenElement(6, "link");
        __builder.AddAttribute(7, "rel", "stylesheet");
        // Assets maps each listed static-asset path to the URL actually served for it.
        __builder.AddAttribute(8, "href", (string?)Assets["_content/Melnevia.Chat.Client.Components/css/bootstrap/bootstrap.min.css"]);
        __builder.CloseElement();
        __builder.AddMarkupContent(9, "\r\n    ");
        __builder.OpenElement(10, "link");
        __builder.AddAttribute(11, "rel", "stylesheet");
        __builder.AddAttribute(12, "href", (string?)Assets["_content/Melnevia.Chat.Client.Components/css/app.css"]);
        __builder.CloseElement();
        __builder.AddMarkupContent(13, "\r\n\r\n    ");
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.HeadOutlet>(14);
        global::Microsoft.AspNetCore.Components.IComponentRenderMode __modehc0 = global::Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
        // HeadOutlet gets the same interactive server mode as Main, so content that pages set for
        // the head can still change after interaction starts.
        __builder.AddComponentRenderMode(__modehc0);
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(15, "\r\n\r\n");
        __builder.OpenElement(16, "body");
        __builder.OpenElement(17, "div");
        __builder.AddAttribute(18, "id", "app");
        __builder.OpenComponent<global::Melnevia.Chat.Client.Components.Main>(19);
        global::Microsoft.AspNetCore.Components.IComponentRenderMode __modehc1 = global::Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
        __builder.AddComponentRenderMode(__modehc1);
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(20, "\r\n\r\n\r\n    ");
        // The blazor-error-ui block stays in the page and is shown by the framework script when an
        // unhandled error occurs. Its links reload the page, go to / or fully load /home. The
        // framework script is placed before the library and sign-in scripts that follow.
        __builder.AddMarkupContent(21,
            "<div id=\"blazor-error-ui\" class=\"alert alert-danger w-50 align-content-center\" role=\"alert\" data-nosnippet>\r\n        Guru Meditation \r\n        <br>\r\n        <a href class=\"reload\" target=\"_self\"><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"32\" height=\"32\" fill=\"currentColor\" class=\"bi bi-bootstrap-reboot\" viewBox=\"0 0 16 16\"><path d=\"M1.161 8a6.84 6.84 0 1 0 6.842-6.84.58.58 0 1 1 0-1.16 8 8 0 1 1-6.556 3.412l-.663-.577a.58.58 0 0 1 .227-.997l2.52-.69a.58.58 0 0 1 .728.633l-.332 2.592a.58.58 0 0 1-.956.364l-.643-.56A6.812 6.812 0 0 0 1.16 8z\"></path>\r\n                <path d=\"M6.641 11.671V8.843h1.57l1.498 2.828h1.314L9.377 8.665c.897-.3 1.427-1.106 1.427-2.1 0-1.37-.943-2.246-2.456-2.246H5.5v7.352h1.141zm0-3.75V5.277h1.57c.881 0 1.416.499 1.416 1.32 0 .84-.504 1.324-1.386 1.324h-1.6z\"></path></svg></a>\r\n        <a href=\"/\" class=\"dismiss\">Mediate</a>\r\n        <a href=\"/home\" target=\"_self\" class=\"dismiss\">at home</a></div>  \r\n    \r\n    \r\n    <script src=\"_framework/blazor.web.js\"></script>\r\n\r\n    ");
        __builder.OpenElement(22, "script");
        __builder.AddAttribute(23, "src", (string?)Assets["_content/Melnevia.Chat.Client.Components/js/bootstrap.bundle.min.js"]);
        __builder.CloseElement();
        __builder.AddMarkupContent(24, "\r\n    ");
        __builder.OpenElement(25, "script");
        __builder.AddAttribute(26, "src", (string?)Assets["_content/Melnevia.Chat.Client.Components/js/jquery-3.7.1.min.js"]);
        __builder.CloseElement();
        __builder.AddMarkupContent(27,
            "\r\n    <script src=\"https://accounts.google.com/gsi/client\" async defer></script>\r\n    ");

        // The interop script is loaded as a plain synchronous script after the Google sign-in
        // client, whose tag is marked async defer.
        __builder.OpenElement(28, "script");
        __builder.AddAttribute(29, "src", (string?)Assets["_content/Melnevia.Chat.Client.Components/googleSignInInterop.js"]);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
