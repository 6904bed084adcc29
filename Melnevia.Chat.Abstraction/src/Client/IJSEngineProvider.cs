/*
 * Lets callers set an IJSEngine and later retrieve one through GetEngine.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IJSEngineProvider
{
    IJSEngine GetEngine();

    void SetEngine(IJSEngine engine);
}
