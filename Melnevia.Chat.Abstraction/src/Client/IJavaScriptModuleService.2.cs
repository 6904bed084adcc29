using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Client;

/// <summary>
/// Service for loading and providing pre-defined JavaScript modules.
/// </summary>
public interface IJavaScriptModuleService
{
    /// <summary>
    /// Get list of available pre-defined modules.
    /// </summary>
    Task<IEnumerable<JavaScriptModule>> GetAvailableModulesAsync();
    
    /// <summary>
    /// Get the full source code of a module by ID.
    /// </summary>
    Task<string> GetModuleCodeAsync(string moduleId);
}
