/*
 * Renders a flag as raw SVG markup. It looks up Name in the Flags1x1 resources and decodes a
 * byte[] entry as UTF-8.
 */
using Microsoft.AspNetCore.Components;
using System.Text;
using Melnevia.Chat.Client.Components.Resources;

namespace Melnevia.Chat.Client.Components;

public partial class FlagIcon
{
    [Parameter]
    public string Name { get; set; } = "pl";

    [Parameter]
    public string Size { get; set; } = "16";

    private string Icon = "";

    private MarkupString IconSVG()
    {
        if (string.IsNullOrEmpty(Name))
            return (MarkupString)Icon;

        object? resource = Flags1x1.ResourceManager.GetObject(Name);
        if (resource is byte[] utf8Bytes)
        {
            Icon = Encoding.UTF8.GetString(utf8Bytes);
            return (MarkupString)Icon;
        }

        // A missing or non-byte resource falls back to the last icon that loaded, which starts out
        // empty.
        return (MarkupString)Icon;
    }
}
