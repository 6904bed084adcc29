/*
 * Wraps one MQTTnet client as a chat connection: Connect builds TCP or WebSocket options from
 * ClientConfig, connects, and subscribes to the topics a subclass returns from OnGetTopics. Status
 * results come from SetStatus, and the Connecting, Connected and Disconnected changes are also
 * raised through ConnectionStatusChange. Each incoming message is decoded from a UTF-8 envelope
 * and passed first to IncomingMessage, then to the abstract OnMessage. Send publishes one way,
 * while Request publishes on a per-call req topic and waits up to ten seconds for a reply on the
 * matching res topic. Both send paths throw unless the tracked status is Connected and the live
 * client is connected.
 */
using System.Buffers;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MQTTnet;
using MQTTnet.Exceptions;
using MQTTnet.Protocol;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Transport.Mqtt;

public abstract partial class  BaseMqConnection : IConnection
{
    /// <summary>
    /// Starts as Disconnected; IsConnected and Status read its State.
    /// </summary>
    private ConnectionStatus _status = new () { State = State.Disconnected };
    private readonly ClientConfig _config;
    private readonly IMqttClient _mqttClient;
    private readonly ILogger _logger;
    /// <summary>
    /// Static, so the count is shared by every connection instance; Send and Request increment it
    /// on entry and decrement it only when they complete normally.
    /// </summary>
    private static int _send;
    /// <summary>
    /// Topics passed to SubscribeToTopics since the last successful connect; Request's response
    /// topics are not added, and only ToString reads it.
    /// </summary>
    private readonly List<string> _subscribedTopicsLog = [];
    /// <summary>
    /// Set after the first successful ConnectAsync; GetClient connects lazily only while this is
    /// false, and Disconnect does not clear it.
    /// </summary>
    private bool _initialized;

    protected BaseMqConnection(IOptions<ClientConfig> cfg, ILogger logger)
    {
        _config = cfg.Value;
        _logger = logger;
        var factory = new MqttClientFactory();
        _mqttClient = factory.CreateMqttClient();
        // Handlers are attached before any connect so the first Connected event and every received
        // message are seen.
        _mqttClient.ConnectedAsync += MqttClientOnConnectedAsync;
        _mqttClient.DisconnectedAsync += MqttClientOnDisconnectedAsync;
        _mqttClient.ApplicationMessageReceivedAsync += MqttClientOnApplicationMessageReceivedAsync;
        _mqttClient.ConnectingAsync += _mqttClient_ConnectingAsync;
        SetStatus(new ConnectionStatus { State = State.Disconnected });
    }

    public event Func<ConnectionStatus, Task>? ConnectionStatusChange;

    /// <summary>
    /// Wraps the payload and token in a PayloadEnvelope, serializes it and publishes it at QoS 2
    /// with no reply expected.
    /// </summary>
    public async Task Send(IPayload payload, string topic, string token )
    {
        _send++;
        IfNotConnectedException();
        var envelopedData = new PayloadEnvelope(payload) { Token = token };
        var payloadData = GenericEnvelopeHelpers.Serialize(envelopedData);

        var applicationMessage = BuildMessage(payload, topic, payloadData);
        IMqttClient client = await GetClient();
        await client.PublishAsync(applicationMessage, CancellationToken.None);
        _send--;
    }

    public abstract Task<List<Exception>> OnMessage(string topic, PayloadEnvelope e, string? token);
    
    /// <summary>
    /// Raises Connecting to listeners, then opens the connection; a failure status built in the
    /// catches is returned but not raised through ConnectionStatusChange.
    /// </summary>
    public async Task<ConnectionStatus> Connect()
    {
        try
        {
            var statusChange = SetStatus(new ConnectionStatus { State = State.Connecting, Error = null, Details = Reason.NotUsed });
            if (ConnectionStatusChange != null)
                await ConnectionStatusChange(statusChange);

            return await OpenConnection();
        }
        catch (MqttCommunicationTimedOutException timeout)
        {
            // This catch must come before the MqttCommunicationException one, because the timeout
            // type derives from it and would otherwise be reported as a network error.
            return SetStatus(new ConnectionStatus
            {
                State = _mqttClient.IsConnected ? State.Connected : State.Disconnected,
                Details = Reason.Timeout
            }, timeout);
        }
        catch (SocketException socketError)
        {
            return SetStatus(new ConnectionStatus
            {
                State = _mqttClient.IsConnected ? State.Connected : State.Disconnected
            }, socketError);
        }
        catch (MqttProtocolViolationException violation)
        {
            return SetStatus(new ConnectionStatus
            {
                State = _mqttClient.IsConnected ? State.Connected : State.Disconnected
            }, violation);
        }
        catch (InvalidOperationException ioe)
        {
            return SetStatus(new ConnectionStatus
            {
                State = _mqttClient.IsConnected ? State.Connected : State.Disconnected
            }, ioe);
        }
        catch (MqttCommunicationException  mex)
        {
            // A SocketException inside the MQTT error, such as no broker listening on the port, is
            // reported as ConnectionRefused; any other cause becomes NetworkError.
            if (mex.InnerException is SocketException)
                return SetStatus(new ConnectionStatus
                {
                    State = State.FailedTemporary,
                    Details = Reason.ConnectionRefused
                }, mex);
            
            return SetStatus(new ConnectionStatus
            {
                State = State.FailedTemporary,
                Details = Reason.NetworkError
            }, mex)
            ;
        }
        catch (AggregateException ae)
        {
            // Only AggregateException is logged before being rethrown; other exception types leave
            // Connect without logging.
            _logger.LogError(ae, "Unhandled exception");
            throw;
        }
    }

    /// <summary>
    /// Runs on any disconnect, including one started by Disconnect, so listeners can receive two
    /// Disconnected notifications; Exception is null for a clean close.
    /// </summary>
    private async Task MqttClientOnDisconnectedAsync(MqttClientDisconnectedEventArgs arg)
    {
        if (arg.Exception != null)
            _logger.LogError(arg.Exception, "Disconnected from MQTT broker");
        
        var statusChange = SetStatus(new ConnectionStatus { State = State.Disconnected }, arg.Exception);
        if (ConnectionStatusChange != null)
            await ConnectionStatusChange(statusChange);
    }

    /// <summary>
    /// Connected is raised to listeners only here; OpenConnection merely returns the status.
    /// </summary>
    private async Task MqttClientOnConnectedAsync(MqttClientConnectedEventArgs arg)
    {
        if (ConnectionStatusChange != null)
            await ConnectionStatusChange(SetStatus(new ConnectionStatus { State = State.Connected }));
    }

    private Task _mqttClient_ConnectingAsync(MqttClientConnectingEventArgs arg)
    {
        _logger.LogDebug("Connecting to MQTT broker at {0}", arg.ClientOptions.ClientId);
        return Task.CompletedTask;
    }

    private async Task<ConnectionStatus> OpenConnection()
    {
        // The client id is the configured Prefix followed by IdProvider's id, and the same id is
        // passed to OnGetTopics below.
        string id = _config.Prefix + IdProvider.Get();
        _logger.LogInformation("Connecting to {0}:{1} as {3} with client id {2}", 
            _config.Server,
            _config.Port, 
            id,
            _config.Username);
        var optionsBuilder = new MqttClientOptionsBuilder();
        if (_config.WebSocket)
        {
            string scheme = _config.Tls ? "wss" : "ws";
            var url = new UriBuilder(scheme, _config.Server, _config.Port, "ws");
            _logger.LogInformation("Using " + url.ToString());

            optionsBuilder
                .WithTimeout(TimeSpan.FromSeconds(10))
                .WithWebSocketServer(webSocketOptionsBuilder =>
                {
                    webSocketOptionsBuilder.WithUri(url.ToString());
                }
                );
        }
        else
        {
            // The TCP branch always attaches the strict TLS options object and switches it on or
            // off through UseTls.
            var tlsOptions = TlsOptions(_logger);
            tlsOptions.UseTls = _config.Tls;
            optionsBuilder
                .WithTimeout(TimeSpan.FromSeconds(10))
                .WithTcpServer(_config.Server, _config.Port)
                .WithTlsOptions(tlsOptions);
        }
        
        optionsBuilder.WithClientId(id);

        // Credentials are sent only when a username is configured.
        if (!string.IsNullOrEmpty(_config.Username))
            optionsBuilder.WithCredentials(_config.Username, _config.Password);

        MqttClientOptions mqttClientOptions = optionsBuilder.Build();
        // An already connected client is reported as Connected without reconnecting or
        // resubscribing, so the options just built go unused.
        if (_mqttClient.IsConnected) return SetStatus(new ConnectionStatus { State = State.Connected });

        MqttClientConnectResult? result = await _mqttClient.ConnectAsync(mqttClientOptions, CancellationToken.None);
        // Result code 0 is Success; any other code leaves the session unsubscribed and yields
        // FailedTemporary.
        if (result.ResultCode != 0)
        {
            _logger.LogError("Could not connect to MQTT broker. Status: {0} error: {1}", result.ResultCode, result.ReasonString);
        }
        else
        {
            _initialized = true;
            // Cleared before resubscribing so ToString lists only this session's topics.
            _subscribedTopicsLog.Clear();
            // If a subscription is rejected, the InvalidOperationException reaches Connect's
            // catch, which reports Connected because the client is already connected.
            await SubscribeToTopics(OnGetTopics(id));
        }
        
        return SetStatus(new ConnectionStatus {State = result.ResultCode == 0 ? State.Connected : State.FailedTemporary });
    }
    
    /// <summary>
    /// Also runs for Request replies, because Request adds its own handler beside this one, so
    /// replies reach IncomingMessage and OnMessage as well.
    /// </summary>
    private async Task MqttClientOnApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs arg)
    {
        _logger.LogDebug("Received message from " + arg.ClientId + " on topic " + arg.ApplicationMessage.Topic);
        // Empty payloads are ignored without logging.
        if (!arg.ApplicationMessage.Payload.IsEmpty)
        {
            var data = Encoding.UTF8.GetString(arg.ApplicationMessage.Payload);
            try
            {
                var messageData = PayloadEnvelope.Deserialize(data);
                if (messageData != null)
                {
                    if (IncomingMessage != null)
                        await IncomingMessage(messageData.D);

                    string incomingMessageTopic = arg.ApplicationMessage.Topic;
                    string token = messageData.Token;
                    var exceptions = await OnMessage(incomingMessageTopic, messageData, token);
                    // Only the first exception returned by OnMessage is logged.
                    if (exceptions.Any())
                        _logger.LogError(exceptions.FirstOrDefault(), "Error handling message");
                }
            }
            catch (Exception ex)
            {
                // Decoding and handler errors are caught here so they do not escape into the
                // client's event dispatch.
                _logger.LogError(ex, "Error handling message");
            }
        }
    }

    public event Func<IPayload, Task>? IncomingMessage;

    /// <summary>
    /// Appends a non-blank inner exception message in parentheses, e.g. "Connect failed" with inner
    /// "refused" gives "Connect failed (refused)".
    /// </summary>
    private string AddInnerDetails(string erroLine, Exception? ex)
    {
        if (ex != null && ex.InnerException != null)
        {
            string? innerMessage = ex.InnerException.Message;
            if (!string.IsNullOrWhiteSpace(innerMessage)) 
                erroLine += $" ({innerMessage})";
        }

        return erroLine;
    }

    /// <summary>
    /// Requires a trusted, unrevoked certificate chain; whether TLS is used is left to the caller.
    /// </summary>
    private static MqttClientTlsOptions TlsOptions(ILogger logger)
    {
        var tlsOptions = new MqttClientTlsOptions
        {
            AllowUntrustedCertificates = false,
            IgnoreCertificateRevocationErrors = false,
            IgnoreCertificateChainErrors = false
        };
        return tlsOptions;
    }

    /// <summary>
    /// With topicPrefix "rooms" and id "abc", it publishes on "rooms/req/abc" and waits for one
    /// reply on "rooms/res/abc".
    /// </summary>
    protected async Task<T> Request<T>(IPayload payload, string topicPrefix, string token) where T :  IPayload
    {
        _send++;
        IfNotConnectedException();
        var envelopeData = new PayloadEnvelope(payload) { Token = token };
        var payloadData = GenericEnvelopeHelpers.Serialize(envelopeData);

        string id = IdProvider.Get();
        string publishTopic = topicPrefix + "/req/" + id;
        string responseTopic = topicPrefix + "/res/" + id;

        var subscriptionResult = await _mqttClient.SubscribeAsync(responseTopic, MqttQualityOfServiceLevel.ExactlyOnce);
        // Unlike SubscribeToTopics, only a granted QoS 2 is accepted here.
        if (subscriptionResult.Items.Any(e => e.ResultCode != MqttClientSubscribeResultCode.GrantedQoS2))
        {
            throw new InvalidOperationException("Could not subscribe to topic " + responseTopic);
        }

        // Starts at zero so WaitAsync blocks until the handler's single Release.
        var semaphore = new SemaphoreSlim(0, 1);
        T? result = default;
        // This handler is added for this request and removed once the publish and wait end.
        Func<MqttApplicationMessageReceivedEventArgs, Task> handler = args =>
        {
            // The handler sees every incoming message, so anything not on this call's response
            // topic is passed over.
            if (args.ApplicationMessage.Topic != responseTopic) return Task.CompletedTask;


            string data = Encoding.UTF8.GetString(args.ApplicationMessage.Payload);
            var receivedData = PayloadEnvelope.Deserialize(data);
            result = (T?)receivedData.D;
            semaphore.Release();
            return Task.CompletedTask;
        };
        _mqttClient.ApplicationMessageReceivedAsync += handler;
        var applicationMessage = BuildMessage(payload, publishTopic, payloadData, responseTopic);
        bool waiting;
        try
        {
            await _mqttClient.PublishAsync(applicationMessage, CancellationToken.None);
            // Returns false when no reply arrives within ten seconds.
            waiting = await semaphore.WaitAsync(TimeSpan.FromSeconds(10));
        }
        finally
        {
            _mqttClient.ApplicationMessageReceivedAsync -= handler;
        }
        // Runs only when publish did not throw.
        await _mqttClient.UnsubscribeAsync(responseTopic);
        if (!waiting)
        {
            _logger.LogError("Timeout while waiting for response on topic {0} from {1}", responseTopic, publishTopic);
            throw new TimeoutFailure("timeoutError", "While waiting on message from " + publishTopic + " to " +
                                                     responseTopic);
        }

        _send--;
        // Can be default if the reply envelope carried no payload.
        return result;
    }

    /// <summary>
    /// Checks both the tracked status and the live client, since they can differ, for example after
    /// the broker drops the link but before the Disconnected handler has run.
    /// </summary>
    [DebuggerDisableUserUnhandledExceptions]
    protected void IfNotConnectedException()
    {
        if (!IsConnected)
        {
            throw new ConnectionFailure("Client is not connected");
        }

        if (!_mqttClient.IsConnected)
        {
            throw new ConnectionFailure("Client is not connected");
        }
    }

    /// <summary>
    /// Every message goes at QoS 2 as UTF-8 character data, with the payload's runtime type name as
    /// content type, e.g. a TextMessage payload gives "TextMessage"; a response topic is set only
    /// for Request.
    /// </summary>
    private MqttApplicationMessage BuildMessage(IPayload payload, string publishTopic, string payloadData, string? responseTopic  = null)
    {
        var builder = new MqttApplicationMessageBuilder().WithTopic(publishTopic)
            .WithPayload(payloadData)
            .WithContentType(payload.GetType().Name)
            .WithPayloadFormatIndicator(MqttPayloadFormatIndicator.CharacterData)
            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce);

        if (!string.IsNullOrWhiteSpace(responseTopic))
            builder.WithResponseTopic(responseTopic);
        
        MqttApplicationMessage applicationMessage = builder.Build();
        return applicationMessage;
    }

    /// <summary>
    /// Reads the tracked status, not the live client state.
    /// </summary>
    public bool IsConnected => Status == State.Connected;

    public State Status => _status.State;

    /// <summary>
    /// Null until the client has options from a connect.
    /// </summary>
    protected string? ConnectionId => _mqttClient?.Options?.ClientId;

    /// <summary>
    /// Disconnect errors are only logged; the status is then set to Disconnected with
    /// RemoteDisconnect and raised.
    /// </summary>
    public async Task Disconnect()
    {
        try
        {
            await _mqttClient.DisconnectAsync();

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while disconnecting");
        }

        var statusChange = SetStatus(new ConnectionStatus { State = State.Disconnected, Error = null, Details = Reason.RemoteDisconnect });
        if (ConnectionStatusChange != null)
            await ConnectionStatusChange(statusChange);
    }
    
    /// <summary>
    /// Connect's result is ignored, so after a failed lazy connect the client is still returned and
    /// the publish fails there.
    /// </summary>
    private async Task<IMqttClient> GetClient()
    {
        if (!_initialized)
            await Connect();

        return _mqttClient!;
    }

    /// <summary>
    /// Supplies the topic filters subscribed after each successful connect, given that session's
    /// client id.
    /// </summary>
    protected abstract List<string> OnGetTopics(string clientId);

    private async Task SubscribeToTopics(List<string> topics)
    {
         _subscribedTopicsLog.AddRange(topics);
         var subscriptionResult = await _mqttClient.SubscribeAsync(
            new MqttClientSubscribeOptions()
            {
                TopicFilters = topics.Select(e => new MqttTopicFilter {Topic = e }).ToList()
            });

        var result = subscriptionResult.Items.Select(e => e.ResultCode).ToList();
        // Each filter is requested at the default QoS, so granted codes 0, 1 and 2 are accepted
        // and any other code throws.
        if (result.Any(e => e != 0 && e != MqttClientSubscribeResultCode.GrantedQoS1 && e != MqttClientSubscribeResultCode.GrantedQoS2))
            throw new InvalidOperationException("Could not subscribe to topic");
    }

    public override string ToString()
    {
        return $"Id: {ConnectionId} {Environment.NewLine}" +
               $"Initialized: {_initialized} {Environment.NewLine}" +
               $"Server: {_config.Server} {Environment.NewLine}" +
               $"Topics: {string.Join(',', _subscribedTopicsLog)}";
    }

    public void Dispose()
    {
        _mqttClient.DisconnectAsync();
        _mqttClient.Dispose();
    }
}
