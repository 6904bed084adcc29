using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Messaging;

/// <summary>
/// Envelope for Base64 encoded payload.
/// </summary>
public interface IBase64Envelope
{
    /// <summary>
    /// Base64 encoded payload
    /// </summary>
    string D { get; set; }
    
    /// <summary>
    /// Get typed payload from envelope
    /// </summary>
    T Get<T>() where T : IPayload;
    
    /// <summary>
    /// Set payload to envelope
    /// </summary>
    void Set(IPayload data);
}
