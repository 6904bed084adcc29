/*
 * Payload whose base type carries a list of JavaScript app projects.
 */
using Melnevia.Chat.Abstraction.Base;

namespace SDK.Model;

public class ProjectList : BasePayload<List<MelneviaApplicationProject>>
{
}
