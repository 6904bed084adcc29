using Microsoft.AspNetCore.Components;

namespace Melnevia.Chat.Client.Controls.Dialogs;

/// <summary>
/// Generic error prompt for the ChatApp App that has Details
/// </summary>
public partial class ErrorPrompt
{
    /// <summary>
    /// the payload from the ChatApp ApplicationOjbect.
    /// </summary>
    [Parameter]
    public ErrorPromptRequest Payload { get; set; } = null!;

}
