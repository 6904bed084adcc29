/*
 * Reply to a confirmation, carrying the registration entity or an error.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class ConfirmAppRegistrationResponse : BasePayloadWithError<AppRegistrationEntity>
{
}
