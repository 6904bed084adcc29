/*
 * Error with an empty message and no translator.
 */
namespace Melnevia.Chat.Abstraction.Exceptions;

public class DeviceStorageNotAvailable : MelneviaException
{
    public DeviceStorageNotAvailable() : base("")
    {
    }
}
