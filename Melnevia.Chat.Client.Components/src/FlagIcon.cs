/*
 * Renders an SVG with an 8-by-8 viewBox and Size as both width and height. Its inner markup is
 * looked up in the Flags1x1 resource by the Name parameter.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Client.Components.Resources;

namespace Melnevia.Chat.Client.Components;

public class FlagIcon : ComponentBase
{
    [Parameter] public string Name { get; set; } = "pl";
    [Parameter] public string Size { get; set; } = "16";
    /// <summary>
    /// Keeps the last markup that was found. An empty Name, a missing entry or a non-byte entry
    /// falls back to this value, which is empty at first.
    /// </summary>
    string Icon = "";
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "svg");
        __builder.AddAttribute(1, "xmlns", "http://www.w3.org/2000/svg");
        __builder.AddAttribute(2, "width", Size);
        __builder.AddAttribute(3, "height", Size);
        __builder.AddAttribute(4, "viewBox", "0 0 8 8");
        __builder.AddAttribute(5, "class", "m-0 p-0");
        __builder.AddContent(6,IconSVG());
        __builder.CloseElement();
    }

    MarkupString IconSVG()
    {
        if (string.IsNullOrEmpty(Name))
        {
            return (MarkupString)Icon;
        }

        var value = Flags1x1.ResourceManager.GetObject(Name);
        if (value is byte[] bytes)
        {
            // Resource entries hold UTF-8 bytes; the decoded text is later inserted as raw markup,
            // not escaped.
            Icon = System.Text.Encoding.UTF8.GetString(bytes);
            return (MarkupString)Icon;
        }

        return (MarkupString)Icon;
    }
}
