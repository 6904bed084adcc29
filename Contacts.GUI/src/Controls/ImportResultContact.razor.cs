/*
 * Shows one imported contact and an optional action whose handler gets this entry's data.
 */
using System;
using System.Threading.Tasks;

using Contacts.Client.Model;

using Microsoft.AspNetCore.Components;

namespace Contacts.GUI.Controls
{
    public partial class ImportResultContact
    {
        [Parameter] public ImportContactInfo Data { get; set; }

        private async Task RunActionCallback()
        {
            // If no handler is set, call stays null and nothing runs; otherwise the returned task
            // is awaited.
            var call = OnActionClicked?.Invoke(Data);

            if(call is not null) await call;
        }

        /// <summary>
        /// Null unless the parent sets a label.
        /// </summary>
        [Parameter] public string? ActionLabel { get; set; } = null;
        [Parameter] public Func<ImportContactInfo, Task>? OnActionClicked { get; set; } = null;
    }
}
