/*
 * Wraps child content in a component that holds an ExceptionErrorBoundary reference and offers a
 * Home action that leaves the current page.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Client.Components.GUI
{
    public partial class Error : ComponentBase
    {
        private ExceptionErrorBoundary? boundary;

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        protected override void OnInitialized()
        {
        }

        private void Home()
        {
            // Passing true forces a full browser load of /home instead of client-side routing, so
            // in-memory component state is discarded.
            NavigationManager.NavigateTo("/home", true);
        }
        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;
    }
}
