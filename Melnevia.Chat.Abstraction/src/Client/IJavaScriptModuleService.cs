/*
 * Lists available JavaScript modules and fetches one module's code by its id, both asynchronously.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IJavaScriptModuleService
{
    Task<IEnumerable<JavaScriptModule>> GetAvailableModulesAsync();
    Task<string> GetModuleCodeAsync(string moduleId);
}
