using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

/// <summary>
/// The stored text of one entry; D holds only the ciphertext.
/// </summary>
public class CommunicationLine : BaseEntity
{
    public string? D { get; set; }
}
