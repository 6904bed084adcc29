using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction.Models;

namespace Melnevia.Chat.Transport.Mqtt;

public abstract partial class BaseMqConnection
{
    /// <summary>
    /// Stores the status that IsConnected and Status read, and returns it. An exception becomes
    /// the status error: its type name as the code, its message with the inner one as the text.
    /// </summary>
    private ConnectionStatus SetStatus(ConnectionStatus status, Exception? ex = null)
    {
        if (ex != null)
        {
            _logger.LogError(ex, "MQTT connection {0}", status.State);
            status.Error = new ConnectionStatusError
            {
                Code = ex.GetType().Name,
                Message = AddInnerDetails(ex.Message, ex)
            };
        }

        _status = status;
        return status;
    }
}
