/*
 * Request carrying registration entities to display, passed through the list constructor to the
 * base payload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class ShowRegistrationRequestsRequest : BasePayload<List<AppRegistrationEntity>>
{
    public ShowRegistrationRequestsRequest() { }
    public ShowRegistrationRequestsRequest(List<AppRegistrationEntity> list) : base(list) { }
}
