using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Melnevia.Chat.Client.Controls;

/// <summary>
/// Represents a Blazor component that displays an SVG icon using a custom markup string.
/// </summary>
public class SvgIcon : ComponentBase
{
    /// <summary>
    /// Icon as a Svg markup string.
    /// </summary>
    [Parameter]
    public string SvgString { get; set; } = "";

    /// <summary>
    /// Optional flag to specifically indicate the component to change all display
    /// elements to use 'currentColor' as their color styling.
    /// </summary>
    [Parameter]
    public bool UseCurrentColor { get; set; } = false;

    /// <summary>
    /// CSS color applied to the svg element's inline style.
    /// </summary>
    [Parameter]
    public string Color { get; set; } = "currentColor";

    /// <summary>
    /// Component Icons are sized for 32 pixel resolution displays,
    /// large icons need a scaler to fit smaller components.
    /// </summary>
    [Parameter]
    public string ReSize { get; set; } = "32";

    /// <summary>
    /// Fixed for better formatting in component.
    /// </summary>
    [Parameter]
    public string MaxSize { get; set; } = "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, IconSVG());
    }

    private MarkupString IconSVG()
    {
        var css = "";
        // Colour styling is left out only when a caller explicitly sets Color to null.
        if (Color != null)
        {
            css = $"color: {Color}; fill: {Color}; ";
        }

        var controlBox = "";
        if (!string.IsNullOrWhiteSpace(ReSize))
        {
            // This is raw attribute text placed inside the svg tag, not a style entry.
            controlBox = $"width=\"{ReSize}\" height=\"{ReSize}\"";
        }

        if (!string.IsNullOrWhiteSpace(MaxSize))
        {
            css += $"max-width: {MaxSize}; max-height:{MaxSize};";
        }


        // Only with Color null and both sizes blank is SvgString emitted without a wrapping svg
        // element.
        if (string.IsNullOrWhiteSpace(css) && string.IsNullOrWhiteSpace(controlBox))
        {
            return new MarkupString(SvgString);
        }

        // The supplied markup is nested inside a new outer svg that has no viewBox, so ReSize sets
        // the outer box and does not scale the inner drawing.
        return new MarkupString($"""
                                 <svg xmlns="http://www.w3.org/2000/svg" 
                                             style="{css}"
                                             {controlBox}
                                     >
                                         {SvgString}   
                                     </svg>
                                 """);
    }
}
