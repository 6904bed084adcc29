/*
 * Draws one chat line as a Bootstrap alert bubble. The bubble is aligned to the end of the row and
 * green when the current user wrote it, and blue at the start otherwise. Its text is set once,
 * during initialization, by decrypting the payload's D through the injected ICrypt. Until that
 * completes only the empty bubble frame is drawn.
 */
using Chat.Client;
using Chat.Model.View;
using Contacts.Model;
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using System.ComponentModel.DataAnnotations;

namespace Chat.GUI;

public class BaloonUserControl : BasePayloadControlFatClient<ChatLineView, ChatApp>
{

    /// <summary>
    /// Stays null until OnInitializedAsync finishes, and BuildRenderTree leaves out the paragraph
    /// while it is null.
    /// </summary>
    string Text = null;

    [Inject]
    private ICrypt Crypt { get; set; } = null;

    /// <summary>
    /// When Payload is null the left side is null, so this is false unless the user id is also
    /// null.
    /// </summary>
    bool IsAuthor => Payload?.AuthorId == Context.User.Id;

    string Style => IsAuthor ? $"justify-content-end " : "";

    string BorderStyle => IsAuthor ? $"alert-success " : "alert-primary";

    protected override async Task OnInitializedAsync()
    {
       
        // Decryption runs only here, so a Payload that changes after initialization keeps the old
        // text.
        Text = await Get();
    }

    /// <summary>
    /// Returns Payload.D decrypted; if decrypting throws, the exception message becomes the bubble
    /// text.
    /// </summary>
    public async Task<string> Get()
    {

        var result = "";
        try
        {
            // A null decryption result becomes "", so Text is non-null after initialization and
            // the paragraph is drawn, possibly empty.
            result = await Crypt.Decrypt<string>(Payload.D) ?? "";
        }
        catch (Exception e)
        {
            result = e.Message;
        }
        return result; ;
     }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (Payload != null)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", $"d-flex  mb-1 {Style} ");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", $"alert  rounded p-2 w-auto {BorderStyle} mb-0");
            // Skips the paragraph during the first render, before the awaited decryption in
            // OnInitializedAsync has assigned Text.
            if (Text != null)
            {
                __builder.OpenElement(4, "p");
                __builder.AddAttribute(5, "class", "mb-0");
                __builder.AddAttribute(6, "style", "white-space: pre-wrap;");
                __builder.AddContent(7, Text);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
