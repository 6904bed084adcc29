/*
 * Renders a profile response by hand through a render tree. It emits an empty CameraControl
 * element, a divider, and the payload serialized as readable text inside a pre block. When the
 * payload reports an error, it adds an ErrorLine that shows the error code passed through the
 * injected translator.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Profile.Client;
using Profile.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Common;

namespace Profile.GUI;

public class ProfileUserControl : BasePayloadControlFatClient<GetProfileResponse, ProfileApp>
{
    [Inject]
    private ITranslator<T> Translator { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "CameraControl");
        builder.CloseElement();
        // Sequence numbers are fixed per source position so Blazor's diffing can match frames
        // between renders.
        builder.AddMarkupContent(1, "\r\n    <hr>\r\n    <br>\r\n\r\n    ");

        builder.OpenElement(2, "pre");
        builder.AddContent(3, SerializationHelper.SerializeForHumans(Payload));
        builder.CloseElement();

        // The cast to BasePayloadWithError is only reached on error payloads, where Code is looked
        // up in the translator.
        if (Payload.IsError())
        {
            builder.OpenComponent<ErrorLine>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(6, Translator[((BasePayloadWithError) Payload).Code]);
                content.AddMarkupContent(7, "\r\n        ");
            }));
            builder.CloseComponent();
        }
    }

    public async void TakePhoto()
    {
    }
}
