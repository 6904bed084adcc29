/*
 * Request with no fields of its own, paired by name with GetWebAppsResponse.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;

public class GetWebAppsRequest : BasePayload
{
}
