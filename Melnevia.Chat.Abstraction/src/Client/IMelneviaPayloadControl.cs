/*
 * Exposes a settable IPayload as the control's data.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IMelneviaPayloadControl
{
    IPayload Data { get; set; }
}
