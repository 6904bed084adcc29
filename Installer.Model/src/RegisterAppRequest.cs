/*
 * Request wrapping a registration entity to submit; the entity constructor hands it to the base.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class RegisterAppRequest : BasePayload<AppRegistrationEntity>
{
    public RegisterAppRequest()
    {
    }

    public RegisterAppRequest(AppRegistrationEntity entity) : base(entity)
    {
    }
}
