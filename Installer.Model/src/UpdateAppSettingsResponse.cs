/*
 * Reply to a settings update, carrying the registration entity or an error.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class UpdateAppSettingsResponse : BasePayloadWithError<AppRegistrationEntity>
{
}
