/*
 * Reply holding registration entities or an error; the list constructor hands the list to the base
 * payload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class ListRegistrationRequestsResponse : BasePayloadWithError<List<AppRegistrationEntity>>
{
    public ListRegistrationRequestsResponse() { }
    public ListRegistrationRequestsResponse(List<AppRegistrationEntity> list) : base(list) { }
}
