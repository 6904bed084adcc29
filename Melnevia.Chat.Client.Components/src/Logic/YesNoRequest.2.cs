/*
 * Declares a payload type that adds no members to BasePayload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Logic;

public class YesNoRequest : BasePayload
{
}
