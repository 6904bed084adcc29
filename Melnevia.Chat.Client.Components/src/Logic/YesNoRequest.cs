/*
 * Payload type that adds no members beyond BasePayload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Logic;
public class YesNoRequest(): BasePayload
{
}
