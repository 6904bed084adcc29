/*
 * Describes an entity with a settable id and read-only name, SVG icon, application description,
 * anonymous-access flag and T property.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IInterlocutor
{
    string Id { get; set; }
    string IconSVG { get; }
    string Name { get; }
    bool AllowAnonymous { get; }
    AppsDescription.ApplicationDescription Description { get; }
    ITranslator T { get; }
}
