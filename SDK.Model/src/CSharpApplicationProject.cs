using Melnevia.Chat.Abstraction.Base;

namespace SDK.Model;

/// <summary>
/// A C# app project: the folder it lives in, its name and what it builds.
/// </summary>
public class CSharpApplicationProject : BasePayload
{
    public string Path { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string ProjectType { get; set; } = string.Empty;
    public string TargetFramework { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
}
