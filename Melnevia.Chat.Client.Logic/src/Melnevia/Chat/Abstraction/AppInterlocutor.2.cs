using System.Linq;

using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Abstraction;

/// <summary>
/// Represents an interlocutor within the application.
/// </summary>
public class AppInterlocutor : IInterlocutor
{
    private readonly bool _allowAnonymous;
    private readonly bool _isThinClient;
    private readonly IApp _melneviaClientApp;

    /// <summary>
    /// Gets or sets the description of the application associated with the interlocutor.
    /// </summary>
    public ApplicationDescription Description { get; set; }

    /// <summary>
    /// Gets the translator associated with the interlocutor.
    /// </summary>
    public ITranslator T => _melneviaClientApp.Translator;

    /// <summary>
    /// Gets a value indicating whether anonymous access is allowed.
    /// </summary>
    public bool AllowAnonymous => _allowAnonymous || _isThinClient;

    /// <summary>
    /// Gets the unique identifier of the interlocutor.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Gets the SVG representation of the interlocutor's icon.
    /// </summary>
    public string IconSVG { get; }

    /// <summary>
    /// Gets the name of the interlocutor.
    /// </summary>
    public string Name { get; }

    public AppInterlocutor(string id, IApp melneviaClientApp)
    {
        Id = id;
        _melneviaClientApp = melneviaClientApp;
        Description = new ApplicationDescription(melneviaClientApp);
        Name = Description.Name;
        IconSVG = melneviaClientApp.SVGIcon;
        // Thin clients are treated as anonymous-capable whatever the app's own flag says.
        _isThinClient = CheckIfItsThinClient(melneviaClientApp);
        _allowAnonymous = melneviaClientApp.AllowAnonymous;
    }

    /// <summary>
    /// Checks if the given application is a thin client based on its type.
    /// </summary>
    /// <param name="melneviaClientApp">The application instance to check.</param>
    /// <returns><c>true</c> if the application is a thin client; otherwise, <c>false</c>.</returns>
    static bool CheckIfItsThinClient(IApp melneviaClientApp)
    {
        // Uses the runtime type, so interfaces implemented by derived classes count too.
        var type = melneviaClientApp.GetType();
        // Only the first IApp<> interface found is checked.
        var appBaseType = type.GetInterfaces()
            .FirstOrDefault(e => e.IsGenericType && e.GetGenericTypeDefinition() == typeof(IApp<>));
        if (appBaseType != null)
        {
            var modelType = appBaseType.GetGenericArguments()[0];
            // Exact type match: a context type that derives from IThinClientContext does not
            // qualify.
            return modelType == typeof(IThinClientContext);
        }

        return false;
    }
}
