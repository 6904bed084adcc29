/*
 * Presents an IApp as a chat interlocutor. Name, icon, description and the anonymous flag are
 * copied once in the constructor. Reflection marks thin-client apps, and those allow anonymous use
 * whatever the app's own flag says.
 */
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Abstraction;

public class AppInterlocutor : IInterlocutor
{
    private readonly bool _allowAnonymous;
    private readonly bool _isThinClient;
    private readonly IApp _melneviaClientApp;

    public AppInterlocutor(string id, IApp melneviaClientApp)
    {
        Id = id;
        _melneviaClientApp = melneviaClientApp;
        Description = new ApplicationDescription(melneviaClientApp);
        Name = Description.Name;
        IconSVG = melneviaClientApp.SVGIcon;
        _isThinClient = CheckIfItsThinClient(melneviaClientApp);
        _allowAnonymous = melneviaClientApp.AllowAnonymous;
    }

    public ApplicationDescription Description { get; set; }
    public ITranslator T => _melneviaClientApp.Translator;

    public bool AllowAnonymous => _allowAnonymous || _isThinClient;

    public string Id { get; set; }
    public string IconSVG { get; }
    public string Name { get; }

    /// <summary>
    /// True only if the first IApp&lt;&gt; interface found on the runtime type has
    /// IThinClientContext as its type argument. Any later closed IApp&lt;&gt; forms are not
    /// checked.
    /// </summary>
    private static bool CheckIfItsThinClient(IApp melneviaClientApp)
    {
        var thinClientApp = melneviaClientApp.GetType()
            .GetInterfaces()
            .FirstOrDefault(e => e.IsGenericType && e.GetGenericTypeDefinition() == typeof(IApp<>));

        return thinClientApp != null && thinClientApp.GetGenericArguments()[0] == typeof(IThinClientContext);
    }
}
