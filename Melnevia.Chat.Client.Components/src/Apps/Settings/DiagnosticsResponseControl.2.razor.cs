/*
 * Renders a diagnostics response as a two-column table of labelled values, followed by a
 * collapsible block holding the payload's human-readable serialization. BuildRenderTree draws one
 * table row per pair yielded by GetPayloadProperties. That method reads the inherited Payload and
 * yields nothing when it is null.
 */
using System.Collections.Generic;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Components.Apps.Settings;
using Melnevia.Chat.Common;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

/// <summary>
/// Control for displaying diagnostics response payload details.
/// </summary>
public class DiagnosticsResponseControl : BasePayloadControlThinClient<DiagnosticsResponse, SettingsApp>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The outer div is closed last, at the end of the method; each CloseElement pairs with the
        // most recent unclosed OpenElement: th, td, tr, tbody, table, pre, details, inner div,
        // outer div.
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "d-flex justify-content-between m-0 p-0");
        __builder.AddAttribute(2, "style", "max-height: 75%;");
        __builder.AddAttribute(3, "id", "melneviaDialogControl");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "w-100 mx-auto h-100 m-2");
        __builder.AddMarkupContent(6, "<h5>Diagnostics Response</h5>\r\n\r\n       \r\n            ");
        __builder.OpenElement(7, "table");
        __builder.AddAttribute(8, "class", "table table-sm table-striped table-borderless");
        __builder.OpenElement(9, "tbody");
        // Every row reuses sequence numbers 10 to 16, so rows are distinguished by their position
        // in the loop. A null Payload yields no pairs, leaving the tbody empty while the heading
        // and details block still render.
        foreach (var (label, value) in GetPayloadProperties())
        {
            __builder.OpenElement(10, "tr");
            __builder.OpenElement(11, "th");
            __builder.AddAttribute(12, "style", "width: 30%;");
            __builder.AddContent(13, label);
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\r\n                            ");
            __builder.OpenElement(15, "td");
            __builder.AddContent(16, value);
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(17, "\r\n     \r\n            ");
        __builder.OpenElement(18, "details");
        __builder.AddAttribute(19, "class", "mt-3");
        __builder.AddMarkupContent(20, "<summary style=\"cursor: pointer;\">View raw JSON payload</summary>\r\n                ");
        __builder.OpenElement(21, "pre");
        __builder.AddAttribute(22, "class", "small text-muted mt-2");
        // If Payload is null, the null-conditional passes null here and the pre element renders
        // with no text.
        __builder.AddContent(23, Payload?.SerializeForHumans());
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// Extracts a list of key-value pairs representing all properties from the DiagnosticsResponse payload.
    /// </summary>
    private IEnumerable<(string Label, object Value)> GetPayloadProperties()
    {
        // This ends the iterator before any pair is produced.
        if (Payload is null)
            yield break;

        // The boolean is shown as "Yes" or "No" rather than True or False.
        yield return new("ClientIsConnected", Payload.ClientIsConnected ? "Yes" : "No");
        // A null, empty or whitespace-only value such as "  " is shown as "<empty>", so no row
        // appears blank; the same rule applies to each string property below.
        yield return new("ClientState", string.IsNullOrWhiteSpace(Payload.ClientState) ? "<empty>" : Payload.ClientState);
        yield return new("DeviceInfo", string.IsNullOrWhiteSpace(Payload.DeviceInfo) ? "<empty>" : Payload.DeviceInfo);
        yield return new("LocalStorageInfo", string.IsNullOrWhiteSpace(Payload.LocalStorageInfo) ? "<empty>" : Payload.LocalStorageInfo);
        yield return new("LogFilePath", string.IsNullOrWhiteSpace(Payload.LogFilePath) ? "<empty>" : Payload.LogFilePath);
        yield return new("MelneviaId", string.IsNullOrWhiteSpace(Payload.MelneviaId) ? "<empty>" : Payload.MelneviaId);
        yield return new("DeviceStorageInfo", string.IsNullOrWhiteSpace(Payload.DeviceStorageInfo) ? "<empty>" : Payload.DeviceStorageInfo);
        yield return new("ExeFilePath", string.IsNullOrWhiteSpace(Payload.ExeFilePath) ? "<empty>" : Payload.ExeFilePath);
    }
}
