/*
 * Describes a frame that shows or hides payload data asynchronously and exposes its current
 * control.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IFrame
{
    Task Show(IPayload data);
    Task Hide(IPayload data);

    IMelneviaPayloadControl CurrentControl { get; }
}
