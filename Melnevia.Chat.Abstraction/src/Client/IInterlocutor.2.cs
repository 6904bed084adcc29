/*
 * Chat party description with a settable id, display name, SVG icon, anonymous-access flag and
 * application description.
 */
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Abstraction.Client;

public interface IInterlocutor
{
    string Id { get; set; }
    string IconSVG { get; }
    string Name { get; }
    bool AllowAnonymous { get; }
    ApplicationDescription Description { get; }
    ITranslator T { get; }
}
