/*
 * Builds the app container's render tree by hand, with everything inside a GUI.Error wrapper.
 * First comes an OnDevice switch that supplies separate fragments for desktop, mobile and web,
 * then a CentralPanel holding an AppResults panel, bracketed by two HTML comment markers. On
 * desktop, a DesktopMenu hosts an AppFunction launcher whose results go to Show. Mobile and web
 * share AddHeader, which renders an AppHeader that receives this control as the IFrame it shows
 * results in. HasMain switches off the launcher, the header, panel scrolling and result actions
 * together.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

namespace Melnevia.Chat.Client.Components.App
{
    /// <summary>
    /// Container control for the full app experience.
    ///
    /// Renders platform-specific app chrome (desktop menu or app header), the application
    /// function launcher, and the central results panel with input/actions. Shows new results
    /// raised by the launcher in the results panel.
    /// </summary>
    public partial class AppControl : AppControlBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The OnDevice switch, both comment markers and the CentralPanel are siblings inside
            // the ChildContent of GUI.Error.
            builder.OpenComponent<GUI.Error>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<GUI.OnDevice>(2);
                content.AddAttribute(3, "OnDesktop", (RenderFragment)(desktop =>
                {
                    desktop.OpenComponent<GUI.Utils.DesktopMenu>(4);
                    desktop.AddComponentParameter(5, "ChatId", ChatId);
                    desktop.AddAttribute(6, "ChildContent", (RenderFragment)(menu =>
                    {
                        // When a main view is present, the desktop menu stays empty. Otherwise the
                        // launcher's NewResult is routed to Show, so an action run from the menu
                        // lands in this control's results.
                        if (!HasMain)
                        {
                            menu.OpenComponent<AppFunction>(7);
                            menu.AddComponentParameter(8, "Target", Target);
                            menu.AddComponentParameter(9, "NewResult",
                                EventCallback.Factory.Create<IPayload>(this, async payload => await Show(payload)));
                            menu.CloseComponent();
                        }
                    }));
                    desktop.CloseComponent();
                }));
                // Mobile and web share one header builder, so both slots render the same
                // AppHeader, or both stay empty.
                content.AddAttribute(10, "OnMobile", (RenderFragment)(mobile => AddHeader(mobile)));
                content.AddAttribute(16, "OnWeb", (RenderFragment)(web => AddHeader(web)));
                content.CloseComponent();

                content.AddContent(23, new MarkupString("<!-- Start: App -->"));

                content.OpenComponent<CentralPanel>(25);
                content.AddComponentParameter(26, "Border", false);
                content.AddComponentParameter(27, "Scroll", !HasMain);
                content.AddAttribute(28, "ChildContent", (RenderFragment)(panel =>
                {
                    panel.OpenComponent<AppResults>(29);
                    panel.AddComponentParameter(30, "BreadCrumps", false);
                    panel.AddComponentParameter(31, "ShowActions", !HasMain);
                    panel.AddComponentParameter(32, "ChatId", ChatId);
                    // Blazor assigns component references after rendering, so ReferenceToApp stays
                    // null until the first render has completed.
                    panel.AddComponentReferenceCapture(33, value => ReferenceToApp = (AppResults)value);
                    panel.CloseComponent();
                }));
                // This capture follows the CentralPanel's attributes and comes before its
                // CloseComponent, so it stores the panel itself in ReferenceToInputControl.
                content.AddComponentReferenceCapture(34, value => ReferenceToInputControl = (CentralPanel)value);
                content.CloseComponent();

                content.AddContent(36, new MarkupString("<!-- Eof: App -->"));
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The header is rendered only when ShowHeader is true and HasMain is false; otherwise the
        /// mobile or web slot stays empty.
        /// </summary>
        private void AddHeader(RenderTreeBuilder builder)
        {
            if (ShowHeader && !HasMain)
            {
                builder.OpenComponent<AppHeader>(11);
                builder.AddComponentParameter(12, "Target", Target);
                builder.AddComponentParameter(13, "Parent", (IFrame)this);
                builder.AddComponentParameter(14, "HasMain", HasMain);
                builder.AddComponentParameter(15, "ChatId", ChatId);
                builder.CloseComponent();
            }
        }
    }
}
