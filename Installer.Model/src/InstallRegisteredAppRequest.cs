/*
 * Request carrying one registration entity to install; the second constructor passes it to the
 * base payload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;

public class InstallRegisteredAppRequest : BasePayload<AppRegistrationEntity>
{
    public InstallRegisteredAppRequest()
    {
    }

    public InstallRegisteredAppRequest(AppRegistrationEntity entity)
        : base(entity)
    {
    }
}
