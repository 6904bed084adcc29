/*
 * Wraps child content in an error boundary and, when a child throws, shows a panel with the
 * exception message, the full exception text and a button that reloads the app at /home instead of
 * the failed content. The boundary instance is captured into a field while rendering. The error
 * view reads the exception through that field rather than through the exception argument it is
 * given.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.GUI;

public class Error : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    private ExceptionErrorBoundary? boundary = null;

    private void Home()
    {
        // Passing true forces a full browser load that bypasses client-side routing, so in-memory
        // component state is discarded along with the error.
        NavigationManager.NavigateTo("/home", true);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals, unique within this method, so Blazor's diff can
        // match frames between renders; computing them or reusing one would break that matching.
        builder.OpenComponent<ExceptionErrorBoundary>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(2, ChildContent);
        }));
        builder.AddAttribute(3, "ErrorContent", (RenderFragment<Exception>)(exception => errorView =>
        {
            errorView.OpenComponent<RootPanel>(4);
            errorView.AddAttribute(5, "ChildContent", (RenderFragment)(panel =>
            {
                panel.OpenComponent<PublicMode>(6);
                panel.AddAttribute(7, "Details", (RenderFragment)(details =>
                {
                    details.OpenElement(8, "div");
                    details.AddAttribute(9, "class", "alert alert-danger w-75");
                    details.OpenElement(10, "pre");
                    details.OpenElement(11, "code");
                    details.AddContent(12, boundary?.CurrentException?.Message);
                    details.CloseElement();
                    details.CloseElement();
                    details.AddMarkupContent(13, "<hr>");
                    details.OpenElement(14, "pre");
                    details.OpenElement(15, "code");
                    details.AddContent(16, boundary?.CurrentException?.ToString());
                    details.CloseElement();
                    details.CloseElement();
                    // This closes the alert div before the button opens, so the home button sits
                    // outside the red alert box.
                    details.CloseElement();

                    details.OpenElement(17, "button");
                    details.AddAttribute(18, "id", "homeButton");
                    details.AddAttribute(19, "class", "btn btn-sm btn-outline-primary");
                    details.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Home));
                    details.OpenComponent<OIcon>(21);
                    details.AddComponentParameter(22, "Name", "home");
                    details.AddComponentParameter(23, "Size", "2em");
                    details.CloseComponent();
                    details.CloseElement();
                }));
                panel.CloseComponent();
            }));
            errorView.CloseComponent();
        }));
        // The captured reference is only set once the boundary component exists, which is why the
        // message and text lookups above use null-conditional access.
        builder.AddComponentReferenceCapture(24, value => boundary = (ExceptionErrorBoundary)value);
        builder.CloseComponent();
    }
}
