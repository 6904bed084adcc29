/*
 * Holds the imported contacts and a per-item render template for the list component.
 */
using System.Collections.Generic;

using Contacts.Client.Model;

using Microsoft.AspNetCore.Components;

namespace Contacts.GUI.Controls
{
    public partial class ListOfImportedContacts
    {
        private bool ShowAll { get; set; }

        /// <summary>
        /// The template takes one ImportContactInfo, so each entry in Data renders through it.
        /// </summary>
        [Parameter] public RenderFragment<ImportContactInfo> ListElement { get; set; } = null!;
        [Parameter] public List<ImportContactInfo> Data { get; set; } = null!;

    }

}
