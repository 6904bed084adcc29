using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;

namespace Melnevia.Chat.Client.Controls;

/// <summary>
/// Blazor component that displays a single <see cref="ITranslatableError"/> payload to the user.
/// </summary>
public class PayloadError : ComponentBase
{
    /// <summary>
    /// The payload to display; if it is null or not an error, nothing is rendered.
    /// </summary>
    [Parameter]
    public ITranslatableError? Data { get; set; }


    /// <summary>
    /// Translator for translating the error code (if available) into a user-friendly message; 
    /// otherwise, the raw error code is displayed.
    /// </summary>
    [Parameter]
    public ITranslator? Translator { get; set; }

    /// <summary>
    /// Renders the error message inside a centered warning box.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing is rendered for a null payload or one that ErrorHelper does not count as an
        // error.
        if (Data == null || !ErrorHelper.IsError(Data)) return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex  mb-1 justify-content-center");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "border rounded p-2 w-auto alert alert-warning");
        builder.OpenElement(4, "p");
        builder.AddAttribute(5, "class", "mb-0");
        // pre-wrap keeps line breaks and runs of spaces from the message.
        builder.AddAttribute(6, "style", "white-space: pre-wrap;");
        builder.AddContent(7, ErrorMessage());
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The formatted error message to display; returns empty string if Data is null.
    /// Uses the translated error code if a translator is provided, otherwise combines
    /// the message with the code in parentheses.
    /// </summary>
    /// <returns>Formatted error text.</returns>
    public string ErrorMessage()
    {
        if (Data != null)
        {
            if (Translator != null)
            {
                // With a translator only the code is shown, used as the lookup key, and Message is
                // dropped.
                return Translator[Data.Code];
            }

            // For example, message "Timeout" with code "E42" gives "Timeout (E42)".
            return Data.Message + " " + '(' + Data.Code + ')';
        }

        return "";
    }
}
