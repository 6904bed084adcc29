/*
 * Result control for StorageMainResult payloads whose render tree is empty, so it renders nothing.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Base.Abstractions;
using Storage.Client;

namespace Storage.GUI;

public class StorageMainResultControl : BasePayloadControlFatClient<StorageMainResult, App>
{
    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
    }
}
