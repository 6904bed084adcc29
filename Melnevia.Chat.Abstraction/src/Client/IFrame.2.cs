/*
 * Shows and hides payload data and exposes the current payload control.
 */
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Client;

public interface IFrame
{
    Task Show(IPayload data);
    Task Hide(IPayload data);
    IMelneviaPayloadControl CurrentControl { get; }
}
