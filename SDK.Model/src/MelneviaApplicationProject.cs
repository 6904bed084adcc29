using Melnevia.Chat.Abstraction.Base;

namespace SDK.Model;

/// <summary>
/// A JavaScript app project: the folder it lives in and its name.
/// </summary>
public class MelneviaApplicationProject : BasePayload
{
    public string Path { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
