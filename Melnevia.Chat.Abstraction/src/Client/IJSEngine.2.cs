using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Client;

/// <summary>
/// Abstraction for JavaScript engine running in Sandbox mode.
/// </summary>
public interface IJSEngine
{
    /// <summary>
    /// Scrolls the element that the reference points to down to its end.
    /// </summary>
    Task ScrollToEnd(object reference);
    Task Log(string message);
    /// <summary>
    /// Calls an exported function of a loaded module and reads the result as T.
    /// </summary>
    Task<T> CallMethod<T>(string moduleName, string methodName, object args = null);
    
    /// <summary>
    /// Initialize the JavaScript sandbox in a dedicated iframe.
    /// </summary>
    /// <param name="iframeId">ID of the iframe element to use as sandbox</param>
    Task InitializeSandbox(string iframeId);
    
    /// <summary>
    /// Evaluate JavaScript code in the sandbox context.
    /// </summary>
    /// <typeparam name="T">Type of result to return</typeparam>
    /// <param name="javascriptCode">JavaScript code to execute</param>
    Task<T> EvaluateInSandbox<T>(string javascriptCode, bool catchOutput = true);
    
    /// <summary>
    /// Pre-inject a module into the sandbox.
    /// </summary>
    /// <param name="moduleName">Name used to reference the module</param>
    /// <param name="moduleContent">JavaScript source code of the module</param>
    Task InjectPredefinedModuleInSandbox(string moduleName, string moduleContent);
}
