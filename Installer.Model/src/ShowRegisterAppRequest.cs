/*
 * Request carrying one registration entity to display, set through the second constructor or left
 * to the base default.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;

public class ShowRegisterAppRequest : BasePayload<AppRegistrationEntity>
{
    public ShowRegisterAppRequest()
    {
    }

    public ShowRegisterAppRequest(AppRegistrationEntity entity)
        : base(entity)
    {
    }
}
