using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Controls.Resources;
using System.Text;

namespace Melnevia.Chat.Client.Controls;

/// <summary>
/// Blazor component that renders an O-icon using raw SVG markup.
///
/// Supports either resolving the icon from the generated resource manager by using the <see cref="Name"/>
/// parameter or providing raw SVG via the <see cref="Icon"/> parameter directly. The icon is rendered inside an
/// <c>svg</c> element allowing control of size, CSS class and inline style (notably <c>currentColor</c> usage).
///
/// Typical usage:
/// - Set <see cref="Name"/> to the icon resource key to load bytes from <c>StaticOIcons.ResourceManager</c>.
/// - Alternatively set <see cref="Icon"/> to a raw SVG string to render directly.
/// - Adjust <see cref="Size"/>, <see cref="Color"/> and <see cref="Class"/> to control presentation.
/// </summary>
public class OIcon : ComponentBase
{
    /// <summary>
    /// Holds the last decoded markup between renders, so an empty Name or an unknown resource shows
    /// the previously loaded icon.
    /// </summary>
    private string Icon { get; set; } = "";


    /// <summary>
    /// Name of the icon resource to render.
    /// </summary>
    [Parameter]
    public string Name { get; set; } = "question-mark";


    /// <summary>
    /// Size (width and height) of the <c>svg</c> element.
    /// Default value is "8"
    /// </summary>
    [Parameter]
    public string Size { get; set; } = "8";

    /// <summary>
    /// CSS color assigned to the inline style for the icon,
    /// defaults to 'currentColor'
    /// </summary>
    [Parameter]
    public string Color { get; set; } = "currentColor";


    /// <summary>
    /// Many icon have a margin, adjust it here, defaults to m-0 p-0
    /// </summary>
    [Parameter]
    public string Class { get; set; } = "m-0 p-0";

    /// <summary>
    /// Renders the <c>svg</c> element that wraps the icon markup.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "svg");
        builder.AddAttribute(1, "xmlns", "http://www.w3.org/2000/svg");
        builder.AddAttribute(2, "width", Size);
        builder.AddAttribute(3, "height", Size);
        // The view box is fixed at 8 by 8 units and Size only scales it; for example, Size "16"
        // draws every unit as two pixels.
        builder.AddAttribute(4, "viewBox", "0 0 8 8");
        builder.AddAttribute(5, "class", Class);
        // fill follows currentColor, so shapes take the colour set just before it in the same
        // style.
        builder.AddAttribute(6, "style", "color: " + Color + "; fill: currentColor;");
        builder.AddContent(7, IconSVG());
        builder.CloseElement();
    }


    private MarkupString IconSVG()
    {
        // An empty Name skips the resource lookup and renders the stored markup unchanged.
        if (string.IsNullOrEmpty(Name))
        {
            return new MarkupString(Icon);
        }

        var rm = StaticOIcons.ResourceManager;
        // Resource keys use underscores, so "question-mark" is looked up as "question_mark".
        var obj = rm.GetObject(Name.Replace("-", "_"));
        // A missing resource, or one that is not a byte array, falls back to the stored markup.
        if (obj == null) return new MarkupString(Icon);

        if (obj is byte[] bytes)
        {
            Icon = IconString(bytes);
            return new MarkupString(Icon);
        }

        return new MarkupString(Icon);
    }

    /// <summary>
    /// Converts a UTF-8 encoded SVG byte array into an SVG string that uses the inline style
    /// <c>color: currentColor</c>, ensuring the icon adopts the surrounding text color.
    /// </summary>
    /// <param name="bytes">Byte array containing the UTF-8 encoded SVG markup.</param>
    /// <param name="color">optional color, default is 'currentColor'</param>
    /// <returns>
    /// A well-formed SVG markup string that includes the provided content and an inline <c>style</c> attribute
    /// with <c>color: currentColor</c> so that the icon's fill/stroke follows the current CSS <c>color</c>.
    /// </returns>
    /// <remarks>
    /// This is a non-destructive utility: it only wraps/returns the decoded SVG string and does not parse or
    /// modify the underlying SVG structure.
    /// </remarks>
    public static string SvgWithCurrentColor(byte[] bytes, string color = "currentColor")
    {
        // Wraps the decoded markup in an outer svg that carries no width, height or viewBox; the
        // colour goes to both color and fill.
        return $"""
                <svg xmlns="http://www.w3.org/2000/svg"
                     style="color: {color}; fill: {color};">
                    {IconString(bytes)}
                </svg>
                """;
    }

    /// <summary>
    /// Converts a UTF-8 encoded byte array into its string representation.
    /// </summary>
    /// <param name="bytes">The byte array containing UTF-8 encoded text.</param>
    /// <returns>A <see cref="string"/> decoded from the provided UTF-8 bytes.</returns>
    /// <remarks>
    /// Uses <see cref="Encoding.UTF8"/> to perform the conversion. No BOM handling or additional
    /// validation is performed beyond what the underlying UTF-8 decoder provides.
    /// </remarks>
    public static string IconString(byte[] bytes)
    {
        // A null array throws ArgumentNullException from the decoder.
        return Encoding.UTF8.GetString(bytes);
    }

}
