/*
 * Keeps an ordered list of result payloads and one current result. It renders an optional
 * breadcrumb trail over the list and shows the current result in a DynamicUserControl, or a
 * centered shrug when there is none. New results arrive either through Show, called by the frame's
 * owner, or through the hosted control's OnActionStarted callback; both append the payload to
 * Results and make it current. Breadcrumb clicks switch currentResult to an earlier entry, while
 * each parameter update resets it to the last entry.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.App
{
    /// <summary>
    /// Content panel that hosts the application results and handles top-level navigation
    /// between results. Manages the current visible result, renders the breadcrumb trail of
    /// results, and renders the current result through <see cref="DynamicUserControl"/>.
    /// </summary>
    public partial class AppResults : ComponentBase, IFrame
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null or empty list renders nothing at all, not even the shrug placeholder.
            if (Results == null || Results.Count == 0)
            {
                return;
            }

            if (BreadCrumps)
            {
                builder.OpenElement(0, "nav");
                builder.AddAttribute(1, "aria-label", "breadcrumb");
                builder.AddAttribute(2, "class", "rounded border border-single bg-dark m-1");
                builder.OpenElement(3, "ol");
                builder.AddAttribute(4, "class", "breadcrumb mb-0 p-1");
                foreach (IPayload result in Results)
                {
                    builder.OpenElement(5, "li");
                    builder.AddAttribute(6, "class", "breadcrumb-item ");
                    builder.AddAttribute(7, "aria-current", "page");
                    // A handler created with this as its receiver re-renders the component after
                    // running, so setting currentResult is enough to switch the displayed result.
                    builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { currentResult = result; }));
                    builder.AddContent(9, result?.ToString());
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            if (currentResult != null)
            {
                builder.OpenComponent<DynamicUserControl>(10);
                builder.AddComponentParameter(11, "Data", currentResult);
                // Passing this panel as ParentFrame gives the hosted control access to this
                // panel's Show and Hide.
                builder.AddComponentParameter(12, "ParentFrame", (IFrame)this);
                builder.AddComponentParameter(13, "ShowActions", ShowActions);
                builder.AddComponentParameter(14, "OnActionStarted",
                    EventCallback.Factory.Create<(ApplicationActionDescription, IPayload)>(this, Callback));
                builder.AddComponentParameter(15, "ChatId", ChatId);
                builder.AddComponentReferenceCapture(16, value => ReferenceToDynamicUserControl = (DynamicUserControl)value);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<Center>(17);
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(19, "<pre>¯\\_(ツ)_/¯</pre>");
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// This reads through the captured reference, which is assigned only after a
        /// DynamicUserControl has been rendered.
        /// </summary>
        public IMelneviaPayloadControl CurrentControl => ReferenceToDynamicUserControl.GetMelneviaPayloadControl();

        private async Task ScrollToBottom()
        {
            // When no input panel has been captured, scrolling is skipped.
            if (ReferenceToInputControl != null)
            {
                await ReferenceToInputControl.ScrollToBottom();
            }
        }

        protected override void OnParametersSet()
        {
            // Every parameter update makes the last result current, or null for a missing or empty
            // list. For example, with Results [A, B, C] and A picked from the breadcrumbs, a
            // parent re-render switches the view back to C.
            currentResult = Results?.LastOrDefault();
        }

        /// <summary>
        /// No explicit StateHasChanged is needed here, because this method runs as an EventCallback
        /// with this as its receiver, which re-renders afterwards.
        /// </summary>
        private void Callback((ApplicationActionDescription, IPayload) obj)
        {
            Results.Add(obj.Item2);
            currentResult = obj.Item2;
        }

        public async Task Show(IPayload data)
        {
            Results.Add(data);
            currentResult = data;
            // Show is called directly rather than through an event, so it requests a re-render
            // itself before scrolling to the new content.
            StateHasChanged();
            await ScrollToBottom();
        }

        public Task Hide(IPayload data)
        {
            // List.Remove drops only the first equal entry and ignores a payload that is not in
            // the list; currentResult is left as it was.
            Results.Remove(data);
            StateHasChanged();
            return Task.CompletedTask;
        }

        [Parameter]
        public string ChatId { get; set; } = null;

        [Parameter]
        public bool ShowActions { get; set; } = false;

        [Parameter]
        public bool BreadCrumps { get; set; } = false;

        /// <summary>
        /// Not a parameter: Show and Callback append to this list and Hide removes from it.
        /// </summary>
        public List<IPayload> Results { get; set; } = new List<IPayload>();

        [Parameter]
        public IPayload currentResult { get; set; } = null;

        private CentralPanel ReferenceToInputControl { get; set; } = null;

        private DynamicUserControl ReferenceToDynamicUserControl { get; set; } = null;
    }
}
