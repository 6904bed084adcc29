/*
 * Describes a client script module by id, name and description, all empty strings by default.
 */
namespace Melnevia.Chat.Abstraction.Client;

public class JavaScriptModule
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
}
