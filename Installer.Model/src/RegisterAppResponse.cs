/*
 * Reply to a registration, carrying the entity or an error.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class RegisterAppResponse : BasePayloadWithError<AppRegistrationEntity>
{
}
