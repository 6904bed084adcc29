/*
 * A control bound to one payload through its settable Data property.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IMelneviaPayloadControl
{
    IPayload Data { get; set; }
}
