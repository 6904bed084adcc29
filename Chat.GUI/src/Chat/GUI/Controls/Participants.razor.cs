/*
 * Carries the inputs for a participant list: the users to show and a click callback for adding a
 * person, plus a Contact property that is not a component parameter.
 */
using Contacts.Model;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

using Melnevia.Chat.Abstraction.Models;

using System.Collections.Generic;

namespace Chat.GUI.Controls;

public partial class Participants : ComponentBase
{
    [Parameter]
    public EventCallback<MouseEventArgs> AddPerson { get; set; } = default!;
    [Parameter] public List<UserReference>? Data { get; set; } = null;

    public RequestGetMelneviaContact? Contact { get; set; } = null;


}
