/*
 * Renders the whole HTML host document: a dark-themed html element, a head with stylesheets and a
 * HeadOutlet, and a body holding Main, the framework's error banner and the scripts. HeadOutlet
 * and Main run in interactive server mode, while the rest of the document is rendered statically.
 * Stylesheet and Script emit tags for library assets whose URLs are resolved through the
 * component's Assets collection.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Melnevia.Chat.Client.Components;

public class PageApp : ComponentBase
{
    /// <summary>
    /// Static web asset prefix under which this component library's files are served. It is joined
    /// with a relative path before the Assets lookup.
    /// </summary>
    private const string ContentRoot = "_content/Melnevia.Chat.Client.Components/";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<!DOCTYPE html>\r\n\r\n");
        builder.OpenElement(1, "html");
        builder.AddAttribute(2, "lang", "en");
        builder.AddAttribute(3, "data-bs-theme", "dark");

        builder.OpenElement(4, "head");
        builder.AddMarkupContent(5, "<meta charset=\"utf-8\">\r\n    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">\r\n    <base href=\"/\">\r\n    <script src=\"_content/Melnevia.Chat.Client.Components/js/theme.js\"></script>\r\n    <link rel=\"stylesheet\" href=\"app.css\">\r\n    <link rel=\"stylesheet\" href=\"Melnevia.Chat.Web.styles.css\">\r\n    ");
        // Stylesheet uses three sequence numbers from its start, so 6 covers 6 to 8 and the next
        // free number is 9; the call at 10 likewise covers 10 to 12.
        Stylesheet(builder, 6, ContentRoot + "css/bootstrap/bootstrap.min.css");
        builder.AddMarkupContent(9, "\r\n    ");
        Stylesheet(builder, 10, ContentRoot + "css/app.css");
        builder.AddMarkupContent(13, "\r\n\r\n    ");
        builder.OpenComponent<HeadOutlet>(14);
        builder.AddComponentRenderMode(RenderMode.InteractiveServer);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(15, "\r\n\r\n");

        builder.OpenElement(16, "body");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "id", "app");
        builder.OpenComponent<Main>(19);
        builder.AddComponentRenderMode(RenderMode.InteractiveServer);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n\r\n\r\n    ");
        // The framework script loaded at the end of this markup reveals the blazor-error-ui
        // element when an unhandled error occurs. It is emitted before the bootstrap, jQuery,
        // Google sign-in and interop scripts.
        builder.AddMarkupContent(21, "<div id=\"blazor-error-ui\" class=\"alert alert-danger w-50 align-content-center\" role=\"alert\" data-nosnippet>\r\n        Guru Meditation \r\n        <br>\r\n        <a href class=\"reload\" target=\"_self\"><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"32\" height=\"32\" fill=\"currentColor\" class=\"bi bi-bootstrap-reboot\" viewBox=\"0 0 16 16\"><path d=\"M1.161 8a6.84 6.84 0 1 0 6.842-6.84.58.58 0 1 1 0-1.16 8 8 0 1 1-6.556 3.412l-.663-.577a.58.58 0 0 1 .227-.997l2.52-.69a.58.58 0 0 1 .728.633l-.332 2.592a.58.58 0 0 1-.956.364l-.643-.56A6.812 6.812 0 0 0 1.16 8z\"></path>\r\n                <path d=\"M6.641 11.671V8.843h1.57l1.498 2.828h1.314L9.377 8.665c.897-.3 1.427-1.106 1.427-2.1 0-1.37-.943-2.246-2.456-2.246H5.5v7.352h1.141zm0-3.75V5.277h1.57c.881 0 1.416.499 1.416 1.32 0 .84-.504 1.324-1.386 1.324h-1.6z\"></path></svg></a>\r\n        <a href=\"/\" class=\"dismiss\">Mediate</a>\r\n        <a href=\"/home\" target=\"_self\" class=\"dismiss\">at home</a></div>  \r\n    \r\n    \r\n    <script src=\"_framework/blazor.web.js\"></script>\r\n\r\n    ");
        // Script uses two sequence numbers: 22 and 23 here, 25 and 26 for jQuery, and 28 and 29
        // for the sign-in interop file.
        Script(builder, 22, ContentRoot + "js/bootstrap.bundle.min.js");
        builder.AddMarkupContent(24, "\r\n    ");
        Script(builder, 25, ContentRoot + "js/jquery-3.7.1.min.js");
        builder.AddMarkupContent(27, "\r\n    <script src=\"https://accounts.google.com/gsi/client\" async defer></script>\r\n    ");
        Script(builder, 28, ContentRoot + "googleSignInInterop.js");
        builder.CloseElement();

        builder.CloseElement();
    }

    private void Stylesheet(RenderTreeBuilder builder, int sequence, string path)
    {
        // The href is the Assets entry for path, so the served URL can differ from the path passed
        // in.
        builder.OpenElement(sequence, "link");
        builder.AddAttribute(sequence + 1, "rel", "stylesheet");
        builder.AddAttribute(sequence + 2, "href", Assets[path]);
        builder.CloseElement();
    }

    private void Script(RenderTreeBuilder builder, int sequence, string path)
    {
        // The src comes from the same Assets lookup; this uses sequence and sequence plus one.
        builder.OpenElement(sequence, "script");
        builder.AddAttribute(sequence + 1, "src", Assets[path]);
        builder.CloseElement();
    }
}
