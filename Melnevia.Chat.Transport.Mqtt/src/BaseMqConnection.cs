/*
 * Wraps an MQTTnet client as an IConnection. Connect reports a Connecting status, builds broker
 * options from ClientConfig (TCP or WebSocket, optional TLS and credentials) and, on success,
 * subscribes to the topics a subclass returns from OnGetTopics. Incoming publications are decoded
 * from UTF-8 envelopes and passed first to the IncomingMessage event, then to the abstract
 * OnMessage, whose returned exceptions are logged. Send publishes without waiting for a reply,
 * while Request publishes on a per-call req topic and waits up to ten seconds for one reply on the
 * matching res topic. Status changes go through SetStatus and are reported through
 * ConnectionStatusChange, both from explicit calls and from the client's connected and
 * disconnected events.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MQTTnet;
using MQTTnet.Exceptions;
using MQTTnet.Packets;
using MQTTnet.Protocol;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Transport.Mqtt;

/// <summary>
/// Low-level MQTT client
/// </summary>
public abstract partial class BaseMqConnection : IConnection
{
    /// <summary>
    /// Broker settings captured once in the constructor; OpenConnection reads the server, port,
    /// prefix, TLS and WebSocket flags and the credentials from here.
    /// </summary>
    private readonly ClientConfig _config;

    private readonly IMqttClient _mqttClient;

    private readonly ILogger _logger;

    /// <summary>
    /// Static, so one counter is shared by every connection in the process; Send and Request
    /// increment it on entry and decrement it when they finish normally.
    /// </summary>
    private static int _send = 0;

    /// <summary>
    /// Cached status; IsConnected and Status read this value rather than asking the MQTT client.
    /// </summary>
    private ConnectionStatus _status = new()
    {
        State = State.Disconnected
    };
    /// <summary>
    /// Becomes true only after a ConnectAsync that returns Success; GetClient uses it to decide
    /// whether to connect first.
    /// </summary>
    private bool _initialized = false;

    /// <summary>
    /// Topics passed to SubscribeToTopics since the last successful connect, used only by ToString;
    /// per-request response topics from Request are not recorded here.
    /// </summary>
    private readonly List<string> _subscribedTopicsLog = [];

    /// <summary>
    /// Create a new MQTT client
    /// </summary>
    protected BaseMqConnection(IOptions<ClientConfig> cfg, ILogger logger)
    {
        _config = cfg.Value;
        _logger = logger;
        var factory = new MqttClientFactory();
        _mqttClient = factory.CreateMqttClient();

        // Handlers are attached before any connect, so events raised by the first ConnectAsync are
        // already observed.
        _mqttClient.ConnectedAsync += MqttClientOnConnectedAsync;
        _mqttClient.DisconnectedAsync += MqttClientOnDisconnectedAsync;
        _mqttClient.ApplicationMessageReceivedAsync += MqttClientOnApplicationMessageReceivedAsync;
        _mqttClient.ConnectingAsync += _mqttClient_ConnectingAsync;
        // No one can have subscribed to ConnectionStatusChange yet, so this only sets the cached
        // status.
        SetStatus(new ConnectionStatus { State = State.Disconnected });
    }


    /// <summary>
    /// Determine if client is connected
    /// </summary>
    public bool IsConnected => _status.State == State.Connected;

    /// <summary>
    /// Get a connection status
    /// </summary>
    public State Status => _status.State;

    /// <summary>
    /// Get connection or client id
    /// </summary>
    protected string? ConnectionId => _mqttClient?.Options?.ClientId;

    /// <inheritdoc cref="IConnection" />
    public event Func<ConnectionStatus, Task>? ConnectionStatusChange;

    /// <summary>
    /// On message callback
    /// </summary>
    public abstract Task<List<Exception>> OnMessage(string topic, PayloadEnvelope e, string? token);

    /// <summary>
    /// Get a list of topics to subscribe to
    /// </summary>
    protected abstract List<string> OnGetTopics(string clientId);

    /// <summary>
    /// Check if a connection is established, if not it will throw an exception
    /// </summary>
    [DebuggerDisableUserUnhandledExceptions]
    protected void IfNotConnectedException()
    {
        // Checks both the cached status and the client's own flag, because the cached value is
        // updated only through SetStatus and can differ from the client's actual state.
        if (!IsConnected) throw new ConnectionFailure("Client is not connected");
        if (!_mqttClient.IsConnected) throw new ConnectionFailure("Client is not connected");
    }

    #region Data Sending

    /// <summary>
    /// Called when incoming message is received at client
    /// </summary>
    public event Func<IPayload, Task>? IncomingMessage;


    /// <summary>
    /// Send a message and do not expect a response
    /// </summary>
    public async Task Send(IPayload payload, string topic, string? token)
    {
        _send++;

        // Throws ConnectionFailure before anything is serialized or published.
        IfNotConnectedException();

        // The token travels inside the envelope, so the receiving side's OnMessage gets it back as
        // the envelope's Token.
        var envelope = new PayloadEnvelope(payload);
        envelope.Token = token;
        var payloadData = GenericEnvelopeHelpers.Serialize(envelope);
        // No response topic is set, so the receiver is not asked to reply.
        var message = BuildMessage(payload, topic, payloadData, null);
        // GetClient runs Connect first if no connection has ever succeeded.
        await (await GetClient()).PublishAsync(message);

        _send--;
    }

    private async ValueTask<IMqttClient> GetClient()
    {
        if (!_initialized)
        {
            await Connect();
        }

        return _mqttClient;

    }

    /// <summary>
    /// Disconnect the client
    /// </summary>
    public async Task Disconnect()
    {
        try
        {
            // Errors from the client's disconnect are logged and swallowed, so the status below is
            // still set to Disconnected and reported.
            await _mqttClient.DisconnectAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while disconnecting");
        }
        var status = SetStatus(new ConnectionStatus
        {
            State = State.Disconnected,
            Error = null,
            Details = Reason.Disconnected
        });
        
        // The client's DisconnectedAsync event can also report a Disconnected status through
        // MqttClientOnDisconnectedAsync.
        if (ConnectionStatusChange != null)
        {
            await ConnectionStatusChange(status);
        }
    }

    /// <summary>
    /// Send a message and wait for a response. Can raise a TimeoutError
    /// </summary>
    /// <exception cref="TimeoutFailure"></exception>
    protected async Task<T> Request<T>(IPayload payload, string topicPrefix, string? token)
        where T : IPayload
    {
        _send++;
        IfNotConnectedException();
        var envelope = new PayloadEnvelope(payload);
        envelope.Token = token;
        var payloadData = GenericEnvelopeHelpers.Serialize(envelope);

        // A fresh id gives each call its own topic pair, for example prefix "rpc" and id "42"
        // publish to rpc/req/42 and wait on rpc/res/42.
        var id = IdProvider.Get();
        var publishTopic = $"{topicPrefix}/req/{id}";
        var responseTopic = $"{topicPrefix}/res/{id}";

        // Subscribing before publishing means a quick reply cannot arrive unobserved; any result
        // other than granted QoS 2 throws.
        var subResult = await _mqttClient.SubscribeAsync(responseTopic, MqttQualityOfServiceLevel.ExactlyOnce);
        if (subResult.Items.Any(e => e.ResultCode != MqttClientSubscribeResultCode.GrantedQoS2))
        {
            throw new InvalidOperationException($"Could not subscribe to topic {responseTopic}");
        }

        // Starts at zero with a maximum of one, so the wait below completes only after the handler
        // releases it once.
        var semaphore = new SemaphoreSlim(0, 1);
        var receivedResponse = default(T);

        // The handler sees every incoming message, so it filters on the response topic; the
        // general MqttClientOnApplicationMessageReceivedAsync handler also receives the reply and
        // passes it on to OnMessage.
        Func<MqttApplicationMessageReceivedEventArgs, Task> handler = args =>
        {
            if (args.ApplicationMessage.Topic != responseTopic) return Task.CompletedTask;

            var encoding = Encoding.UTF8;
            var dataPayload = PayloadEnvelope.Deserialize(encoding.GetString(args.ApplicationMessage.Payload));
            // Throws InvalidCastException if the reply's payload is not of type T.
            receivedResponse = (T)dataPayload.D;
            semaphore.Release();
            return Task.CompletedTask;
        };
        _mqttClient.ApplicationMessageReceivedAsync += handler;

        var message = BuildMessage(payload, publishTopic, payloadData, responseTopic);
        await _mqttClient.PublishAsync(message);
        // Returns false if no reply arrives within ten seconds.
        var waiting = await semaphore.WaitAsync(TimeSpan.FromSeconds(10));
        // The handler, semaphore and response subscription are all released whether or not a reply
        // arrived, before the timeout is checked.
        _mqttClient.ApplicationMessageReceivedAsync -= handler;
        semaphore.Dispose();
        await _mqttClient.UnsubscribeAsync(responseTopic);
        
        if (!waiting)
        {
            _logger.LogError("Timeout while waiting for response on topic {0} from {1}", responseTopic, publishTopic);
            throw new TimeoutFailure("timeoutError", $"While waiting on message from {publishTopic} to {responseTopic}");
        }

        _send--;
        return receivedResponse;
    }

    #endregion


    #region Connection and Status Handling

    /// <summary>
    /// Connect to the MQTT broker
    /// </summary>
    public async Task<ConnectionStatus> Connect()
    {
        try
        {
            // Listeners see Connecting before the broker is contacted.
            var status = SetStatus(new ConnectionStatus
            {
                State = State.Connecting,
                Error = null,
                Details = Reason.Connecting
            });

            if (ConnectionStatusChange != null) await ConnectionStatusChange(status);

            return await OpenConnection();
        }
        catch (MqttCommunicationTimedOutException ex)
        {
            // Known transport failures become a returned status instead of an exception; the state
            // reflects whether the client is actually connected at that moment, and the exception
            // is handed to SetStatus.
            return SetStatus(new ConnectionStatus
            {
                State = _mqttClient.IsConnected ? State.Connected : State.Disconnected,
                Details = Reason.ConnectionTimeout,
            }, ex);
        }
        catch (SocketException ex)
        {
            return SetStatus(new ConnectionStatus
            {
                State = _mqttClient.IsConnected ? State.Connected : State.Disconnected,
            }, ex);
        }
        catch (MqttProtocolViolationException ex)
        {
            return SetStatus(new ConnectionStatus
            {
                State = _mqttClient.IsConnected ? State.Connected : State.Disconnected,
            }, ex);
        }
        catch (InvalidOperationException ex)
        {
            return SetStatus(new ConnectionStatus
            {
                State = _mqttClient.IsConnected ? State.Connected : State.Disconnected,
            }, ex);
        }
        catch (MqttCommunicationException ex)
        {
            // An inner SocketException is reported as Reason.Authentication and any other
            // communication failure as Reason.TransportUnknown; both set the state to
            // MisConfigured.
            if (ex.InnerException != null && ex.InnerException is SocketException )
                return SetStatus(new ConnectionStatus
                {
                    State = State.MisConfigured,
                    Details = Reason.Authentication,
                }, ex);
            return SetStatus(new ConnectionStatus
            {
                State = State.MisConfigured,
                Details = Reason.TransportUnknown,
            }, ex);
        }
    }

    /// <summary>
    /// Called when the client is disconnected
    /// </summary>
    private async Task MqttClientOnDisconnectedAsync(MqttClientDisconnectedEventArgs arg)
    {
        // SetStatus runs only as the argument of this call, so with no ConnectionStatusChange
        // subscriber the cached status is not changed to Disconnected.
        if (ConnectionStatusChange != null)
            await ConnectionStatusChange(SetStatus(new ConnectionStatus
            {
                State = State.Disconnected
            }, arg.Exception));
    }

    /// <summary>
    /// Called when the client is connected
    /// </summary>
    private async Task MqttClientOnConnectedAsync(MqttClientConnectedEventArgs arg)
    {
        // As with disconnects, the cached status becomes Connected here only when a listener is
        // attached.
        if (ConnectionStatusChange != null)
        {
            await ConnectionStatusChange(SetStatus(new ConnectionStatus
            {
                State = State.Connected
            }));
        }
    }

    private Task _mqttClient_ConnectingAsync(MqttClientConnectingEventArgs arg)
    {
        // Logs the client id from the options being used to connect.
        _logger.LogDebug("Connecting to MQTT broker at {0}", arg.ClientOptions.ClientId);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Open the connection to the MQTT broker
    /// </summary>
    private async Task<ConnectionStatus> OpenConnection()
    {
        // A new client id is made on each connect and also passed to OnGetTopics, for example
        // Prefix "app-" and id "7" give "app-7".
        var id = $"{_config.Prefix}{IdProvider.Get()}";
        _logger.LogInformation("Connecting to {0}:{1} as {3} with client id {2}", _config.Server, _config.Port, id, _config.Username);

        var optionsBuilder = new MqttClientOptionsBuilder();
        // A connect that takes longer than ten seconds surfaces as
        // MqttCommunicationTimedOutException, which Connect turns into a ConnectionTimeout status.
        optionsBuilder.WithTimeout(TimeSpan.FromSeconds(10));
        if (_config.WebSocket)
        {
            var crypt = _config.Tls ? "wss" : "ws";
            var url = new UriBuilder(crypt, _config.Server, _config.Port, "ws");
            
            _logger.LogInformation("Using "+ url, Array.Empty<object>());
            optionsBuilder.WithWebSocketServer((MqttClientWebSocketOptionsBuilder webSocketOptionsBuilder) =>
            {
                webSocketOptionsBuilder.WithUri(url.ToString());
                return;
            });
        }
        else
        {
            // Over TCP, TLS is switched on or off by the Tls flag on otherwise default options.
            var tlsOptions = TlsOptions(_logger);
            tlsOptions.UseTls = _config.Tls;
            optionsBuilder.WithTcpServer(_config.Server, _config.Port)
                .WithTlsOptions(tlsOptions);
        }
        optionsBuilder.WithClientId(id);
        // Credentials are sent only when a username is set; the password is then passed as
        // configured.
        if (!string.IsNullOrEmpty(_config.Username))
            optionsBuilder.WithCredentials(_config.Username, _config.Password);

        var options = optionsBuilder.Build();

        // An already connected client returns Connected without reconnecting or resubscribing, and
        // _initialized keeps its value.
        if (_mqttClient.IsConnected) return SetStatus(new ConnectionStatus
        {
            State = State.Connected
        });
        
        var result = await _mqttClient.ConnectAsync(options);

        // A non-success code is logged, no topics are subscribed, and the status becomes
        // MisConfigured.
        if (result.ResultCode != MqttClientConnectResultCode.Success)
        {
            _logger.LogError("Could not connect to MQTT broker. Status: {0} error: {1}", result.ResultCode, result.ReasonString);
        }
        else
        {
            _initialized = true;
            // Cleared before resubscribing so the log lists only this connection's topics.
            _subscribedTopicsLog.Clear();
            // A rejected subscription throws InvalidOperationException, which Connect catches and
            // reports as Connected if the client is still connected.
            await SubscribeToTopics(OnGetTopics(id));
        }

        return SetStatus(new ConnectionStatus
        {
            State = result.ResultCode == MqttClientConnectResultCode.Success
                ? State.Connected
                : State.MisConfigured
        });
    }

    private async Task MqttClientOnApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs arg)
    {
        _logger.LogDebug("Received message from " + arg.ClientId + " on topic " + arg.ApplicationMessage.Topic,
            Array.Empty<object>());

        // Messages with an empty payload are ignored entirely.
        if (!arg.ApplicationMessage.Payload.IsEmpty)
        {
            var encoding = Encoding.UTF8;
            var strData = encoding.GetString(arg.ApplicationMessage.Payload);

            try
            {
                // IncomingMessage runs before OnMessage, and an exception from either is caught
                // below and logged, so one bad message does not escape this event handler.
                var messageData = PayloadEnvelope.Deserialize(strData);
                if (messageData != null)
                {
                    if (IncomingMessage != null) await IncomingMessage(messageData.D);
                    var list = await OnMessage(arg.ApplicationMessage.Topic, messageData, messageData.Token);
                    // Only the first returned exception is logged.
                    if (list.Any())
                    {
                        _logger.LogError(list.FirstOrDefault(), "Error handling message");
                    }
                }
                
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error handling message");
            }
        }
    }


    #endregion

    #region Private Methods

    /// <summary>
    /// Appends the inner exception's message in parentheses, for example "Failed" with inner
    /// "refused" becomes "Failed (refused)"; a blank inner message is skipped.
    /// </summary>
    private string AddInnerDetails(string errorLine, Exception? ex)
    {
        if (ex != null && ex.InnerException != null)
        {
            var inner = ex.InnerException.Message;
            if (!string.IsNullOrWhiteSpace(inner))
            {
                errorLine += $" ({inner})";
            }
        }

        return errorLine;
    }

    /// <summary>
    /// Create TLS options
    /// </summary>
    private static MqttClientTlsOptions TlsOptions(ILogger logger)
    {
        // Returns default TLS options; OpenConnection then sets UseTls from the config.
        var tlsOptions = new MqttClientTlsOptions();
        return tlsOptions;
    }

    private MqttApplicationMessage BuildMessage(IPayload payload, string publishTopic, string payloadData,
        string? responseTopic)
    {
        // Every message uses QoS 2, is flagged as character data and carries the payload's runtime
        // class name as its content type.
        var mqttApplicationMessageBuilder = new MqttApplicationMessageBuilder()
            .WithTopic(publishTopic)
            .WithPayload(payloadData)
            .WithContentType(payload.GetType().Name)
            .WithPayloadFormatIndicator(MqttPayloadFormatIndicator.CharacterData)
            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce);
        // Only Request passes a response topic.
        if (!string.IsNullOrWhiteSpace(responseTopic))
        {
            mqttApplicationMessageBuilder.WithResponseTopic(responseTopic);
        }

        return mqttApplicationMessageBuilder.Build();
    }

    /// <summary>
    /// Subscribe to the given topics on the MQTT broker
    /// </summary>
    private async Task SubscribeToTopics(List<string> topics)
    {
        // Topics are logged before the broker answers, so they appear in ToString even if the
        // subscription is rejected.
        _subscribedTopicsLog.AddRange(topics);
        var subscribeResults = await _mqttClient.SubscribeAsync(new MqttClientSubscribeOptions()
        {
            TopicFilters = topics.Select(e => new MqttTopicFilter
            {
                Topic = e
            }).ToList()
        }, CancellationToken.None);

        // Any granted QoS level is accepted; any failure code throws.
        if (subscribeResults.Items.Select(e => e.ResultCode)
            .ToList()
            .Any(e => e is not MqttClientSubscribeResultCode.GrantedQoS0
                and not MqttClientSubscribeResultCode.GrantedQoS1
                and not MqttClientSubscribeResultCode.GrantedQoS2))
            throw new InvalidOperationException("Could not subscribe to topic");
    }
    #endregion

    public override string ToString() => $"Id: {ConnectionId} {Environment.NewLine}Initialized: {_initialized} {Environment.NewLine}Server: {_config.Server} {Environment.NewLine}Topics: {string.Join(',', _subscribedTopicsLog)}";

    /// <summary>
    /// Starts a disconnect without awaiting it and disposes the client; the cached status is not
    /// changed and ConnectionStatusChange is not raised.
    /// </summary>
    public void Dispose()
    {
        _mqttClient.DisconnectAsync();
        _mqttClient.Dispose();
    }
}
