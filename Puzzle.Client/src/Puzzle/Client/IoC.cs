using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Base.I18N;

namespace Puzzle.Client;

/// <summary>
/// Provides IoC (Inversion of Control) support methods for the Puzzle.Client module.
/// </summary>
public static class IoC
{
    /// <summary>
    /// Adds Puzzle to the service container.
    /// </summary>
    public static void AddPuzzle(this IServiceCollection services)
    {
        // One App instance is shared by every user and request, so it should keep no per-user
        // state.
        services.AddSingleton<IApp, App>();

        // Registers the translator that App takes in its constructor.
        services.AddTranslations<Translations>();
    }
}
