/*
 * Renders a test page with a JavaScript sandbox, a link back to the start page, three buttons and
 * the transport's ToString text. The Popup and Long action buttons hand work to
 * DialogService.Handle. One passes a delegate that throws an exception with a very long message.
 * The other runs the Run5SecsDelay action of the Diagnostics app through the application runner.
 * The Blow it button throws straight from its click handler without going through the dialog
 * service.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.Pages;


[Route("/tester")]
public class Tester : ComponentBase
{

    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private IClientTransport Transport { get; set; }
    [Inject] private IApplicationRunner ApplicationRunner { get; set; }
    [Inject] private IApplicationManager ApplicationManager { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainFrame>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(frame =>
        {
            frame.OpenComponent<CentralPanel>(2);
            frame.AddComponentParameter(3, "Border", true);
            frame.AddComponentParameter(4, "CenterContent", true);
            frame.AddComponentParameter(5, "Scroll", false);
            frame.AddAttribute(6, "ChildContent", (RenderFragment)(panel =>
            {
                panel.AddMarkupContent(7, "<hr>\r\n        ");
                panel.OpenComponent<JavaScriptSandbox>(8);
                panel.CloseComponent();
                panel.AddMarkupContent(9, "\r\n        <hr>\r\n        ");
                panel.AddMarkupContent(10, "<a href=\"/\">Back</a>\r\n        ");
                panel.OpenElement(11, "button");
                panel.AddAttribute(12, "class", "btn btn-warning");
                panel.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PopUp));
                panel.AddContent(14, "Popup");
                panel.CloseElement();
                panel.AddMarkupContent(15, "\r\n        ");
                panel.OpenElement(16, "button");
                panel.AddAttribute(17, "class", "btn btn-warning");
                panel.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BlowItUp));
                panel.AddContent(19, "Blow it");
                panel.CloseElement();
                panel.AddMarkupContent(20, "\r\n        ");
                panel.OpenElement(21, "button");
                panel.AddAttribute(22, "class", "btn btn-warning");
                panel.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LongAction));
                panel.AddContent(24, "Long action");
                panel.CloseElement();
                panel.AddMarkupContent(25, "\r\n        ");
                panel.OpenElement(26, "pre");
                // Shows whatever the injected transport's ToString returns. The text is read again
                // only when the page re-renders.
                panel.AddContent(27, Transport.ToString());
                panel.CloseElement();
                panel.AddMarkupContent(28, "\r\n        <hr>");
            }));
            frame.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private RenderFragment AddContent()
    {
        return Render;
    }

    private void Render(RenderTreeBuilder builder)
    {
        
    }

    private void BlowItUp()
    {
        throw new NotImplementedException();
    }

    private void PopUp()
    {
        // The method group is passed, not called, so the exception is raised only when the dialog
        // service invokes the delegate.
        DialogService.Handle<BasePayload>(ReturnVeryLongException);
    }

    private void LongAction()
    {
        // The lambda awaits the action and then returns null as the payload.
        DialogService.Handle<BasePayload>(async () =>
        {
            // Null is passed as the action's argument.
            await ApplicationRunner.RunAction<global::Diagnostics.App>("Run5SecsDelay", null);
            return null;
        }
        );
    }



    public Task<BasePayload?> ReturnVeryLongException()
    {
        string line = "lorem ipsum dolor sit amet, consectetur adipiscing elit. Sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum.";
        // The message is six copies of the text joined with no separator. The throw happens
        // synchronously, not through a faulted task, so it reaches whoever invokes the delegate.
        throw new NotImplementedException(line + line + line + line + line + line);
    }
}
