/*
 * Draws one bubble around ChildContent with the same Bootstrap classes as BaloonUserControl. With
 * Left true the bubble is pushed to the end of the row and styled alert-success; otherwise it sits
 * at the start with alert-primary.
 */
using Chat.GUI.JS;
using Chat.Model;
using Chat.Model.View;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction.Client;

namespace Chat.GUI.Controls;

public class ChatLine : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; } = null;

    [Parameter]
    public bool Left { get; set; } = false;

    [Parameter]
    public Entry Data { get; set; } = null;
    public string Style => Left ? $"justify-content-end " : "";

    public string BorderStyle => Left ? $"alert-success " : "alert-primary";

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", $"d-flex  mb-1 {Style} ");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", $"alert  rounded p-2 w-auto {BorderStyle} mb-0");
        __builder.OpenElement(4, "p");
        __builder.AddAttribute(5, "class", "mb-0");
        // pre-wrap keeps line breaks and runs of spaces in the content.
        __builder.AddAttribute(6, "style", "white-space: pre-wrap;");
        __builder.AddContent(7, ChildContent);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
