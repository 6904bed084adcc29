namespace Melnevia.Chat.Messaging;

/// <summary>
/// Payload envelope to send payloads over the topics
/// </summary>
public interface IPayloadEnvelope<T>
{
    /// <summary>
    /// Authorization token to identify message sender
    /// </summary>
    string Token { get; set; }
    
    /// <summary>
    /// Data payload
    /// </summary>
    T D { get; set; }
    
    /// <summary>
    /// Full type name for data payload
    /// </summary>
    string TypeName { get; set; }
}
