/*
 * Get and set access to the current IJSEngine instance.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IJSEngineProvider
{
    IJSEngine GetEngine();
    void SetEngine(IJSEngine engine);
}
