/*
 * Header bar for an application target. It renders the target's icon as raw SVG markup. On
 * navigation it asks the dialog service to open the application by the target's id, then collapses
 * the Bootstrap navbar through JavaScript interop so the menu closes after a choice.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction.Client;
using System;

namespace Melnevia.Chat.Client.Components.App
{
    public partial class AppHeader : ComponentBase
    {
        [Parameter]
        public IInterlocutor Target { get; set; }

        [Parameter]
        public IFrame Parent { get; set; }
        
        [Parameter]
        public bool HasMain { get; set; }

        [Inject]
        private IInstanceInfo InstanceInfo { get; set; }

        private AppFunction AppFunction { get; set; }

        [Inject]
        public IJSRuntime JSRuntime { get; set; }

        [Inject]
        private IDialogService DialogService { get; set;}

        /// <summary>
        /// A null interlocutor or a null icon renders as empty markup. The icon string is cast to
        /// MarkupString, so it is emitted without HTML encoding.
        /// </summary>
        private MarkupString IconSVG(IInterlocutor i)
        {
            return (MarkupString)(i?.IconSVG ?? "");
        }

        private void NavigateToApp()
        {
            // Navigation happens only when both Target and its Id are set; otherwise the click
            // does nothing.
            if (Target?.Id != null)
            {
                DialogService.OpenApplication(Target.Id);
                CollapseNavbar();
            }
        }

        /// <summary>
        /// This method is async void, so the caller does not wait for it. The catch keeps interop
        /// failures from escaping.
        /// </summary>
        private async void CollapseNavbar()
        {
            try
            {
                // The script reuses an existing Collapse instance, or creates one with toggle
                // false so that creating it does not flip the panel, and then hides it. If the
                // element is missing, nothing happens.
                await JSRuntime.InvokeVoidAsync("eval", @"
                var navbarElement = document.getElementById('navbarSupportedContent');
                if (navbarElement) {
                    var bsCollapse = bootstrap.Collapse.getInstance(navbarElement);
                    if (!bsCollapse) {
                        bsCollapse = new bootstrap.Collapse(navbarElement, { toggle: false });
                    }
                    bsCollapse.hide();
                }
            ");
            }
            catch (Exception)
            {
                // Ignore JavaScript interop errors
            }
        }
    }
}
