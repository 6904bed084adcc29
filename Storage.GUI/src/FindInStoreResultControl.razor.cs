/*
 * Renders one result payload in one of two ways. If the payload's typed data is itself an
 * IPayload, it goes to a DynamicUserControl as its Data parameter. Otherwise the raw data is
 * printed as text between horizontal rules. The TypedData helper decides which branch runs.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Common;
using Melnevia.Chat.Messaging;
using Storage.Client;

namespace Storage.GUI;

public class FindInStoreResultControl : BasePayloadControlFatClient<FindInStoreResult, App>
{
    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (TypedData() is IPayload typedData)
        {
            // Sequence numbers are fixed per source position so Blazor's diffing can match frames
            // across renders, and each branch uses its own numbers.
            __builder.OpenComponent<DynamicUserControl>(0);
            __builder.AddComponentParameter(1, "Data", typedData);
            __builder.CloseComponent();
        }
        else
        {
            __builder.AddMarkupContent(2, "<hr>\r\n    ");
            __builder.OpenElement(3, "pre");
            __builder.AddContent(4, Payload?.Data.D);
            __builder.AddContent(5, " : ");
            __builder.AddContent(6, Payload?.Data.SerializeForHumans());
            __builder.CloseElement();
            __builder.AddMarkupContent(7, "\r\n    <hr>");
        }
    }

    /// <summary>
    /// Returns null when there is no payload or its typed data is not an IPayload, which selects
    /// the text fallback.
    /// </summary>
    private IPayload? TypedData()
    {
        if (Payload is not null)
        {
            var data = Payload.TypedData();
            if (data is IPayload typed)
            {
                return typed;
            }
        }

        return null;
    }
}
