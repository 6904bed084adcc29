/*
 * Reply with the registered app entities or an error; IsRoot, false by default, travels alongside
 * the list.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class ListRegisteredAppsResponse : BasePayloadWithError<List<AppRegistrationEntity>>
{
    public ListRegisteredAppsResponse()
    {
    }

    public ListRegisteredAppsResponse(List<AppRegistrationEntity> apps) : base(apps)
    {
    }

    public bool IsRoot { get; set; } = false;
}
