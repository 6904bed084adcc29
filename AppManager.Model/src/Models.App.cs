/*
 * Empty request and response payloads for listing apps; they add no members to BasePayload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace AppManager.Model;

public class ListAppsRequest : BasePayload
{
}

public class ListAppsResponse : BasePayload
{
}
