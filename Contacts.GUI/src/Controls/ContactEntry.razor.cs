/*
 * Blazor component parameters for one contact entry, with a pending-invitation flag, a translator
 * and nested child content supplied by the parent markup.
 */
using Contacts.Client;
using Contacts.Model;

using Microsoft.AspNetCore.Components;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Models;

namespace Contacts.GUI.Controls
{
    public partial class ContactEntry: ComponentBase
    {
        /// <summary>
        /// Defaults to false, so the component shows no pending invitation unless the parent passes
        /// true.
        /// </summary>
        [Parameter] public bool isInvitationPending { get; set; } = false;

        [Parameter] public Contact c { get; set; } = null!;

        [Parameter] public ITranslator Translator { get; set; } = null!;

        [Parameter] public RenderFragment ChildContent { get; set; } = null!;
    }
}
