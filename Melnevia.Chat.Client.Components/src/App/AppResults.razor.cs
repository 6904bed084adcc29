/*
 * Frame that keeps an in-memory list of payloads, with currentResult pointing at the latest one.
 * Show appends a payload, makes it current, re-renders and scrolls the central panel to the
 * bottom. Hide removes a payload and re-renders. Whenever parameters are applied, currentResult is
 * reset to the last list entry.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.App
{
    public partial class AppResults : ComponentBase, IFrame
    {
        [Parameter]
        public bool ShowActions { get; set; }

        [Parameter]
        public bool BreadCrumps { get; set; }

        public List<IPayload> Results { get; set; } = new ();

        [Parameter]
        public IPayload? currentResult { get; set; }

        public IMelneviaPayloadControl ?CurrentControl => this.ReferenceToDynamicUserControl.GetMelneviaPayloadControl();

        private Melnevia.Chat.Client.Controls.CentralPanel? ReferenceToInputControl { get; set; }
        private Melnevia.Chat.Client.Controls.DynamicUserControl? ReferenceToDynamicUserControl { get; set; }

        private async Task ScrollToBottom()
        {
            if (ReferenceToInputControl != null)
            {
                await ReferenceToInputControl.ScrollToBottom();
            }
        }

        protected override void OnParametersSet()
        {
            // Any currentResult value passed in by the parent is overwritten here. An empty list
            // gives null through LastOrDefault.
            this.currentResult = this.Results?.LastOrDefault();
        }

    
        /// <summary>
        /// Keeps only the payload from the tuple. Unlike Show, it neither calls StateHasChanged nor
        /// scrolls.
        /// </summary>
        private void Callback((ApplicationActionDescription, IPayload) obj)
        {
            this.Results.Add(obj.Item2);
            this.currentResult = obj.Item2;
        }

        public async Task Show(IPayload data)
        {
            this.Results.Add(data);
            this.currentResult = data;
            this.StateHasChanged();
            // Scrolling runs after StateHasChanged, so the new payload is queued for rendering
            // before the panel moves. Without a panel reference it is skipped.
            await ScrollToBottom();
        }

        public Task Hide(IPayload data)
        {
            // List.Remove drops only the first matching entry and ignores a payload that is not in
            // the list. currentResult is not changed here.
            this.Results.Remove(data);
            this.StateHasChanged();
            return Task.CompletedTask;
        }
    }
}
