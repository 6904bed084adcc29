/*
 * Image resize request: the inherited int is the scale factor.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Diagnostics;

public class PngResizeRequest : BasePayload<int>
{
    public PngResizeRequest()
    {
    }

    public PayloadBase64File Image { get; set; }
}
