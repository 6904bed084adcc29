/*
 * Marker payload with no fields beyond those BasePayload provides.
 */
using Melnevia.Chat.Abstraction.Base;
namespace Link.Model;

public class OpenLinkFromQuery : BasePayload
{
}
