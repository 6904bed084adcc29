namespace Melnevia.Chat.Abstraction.Client;
public interface IJSEngine
{
    /// <summary>
    /// reference is typed as object, so any handle can be passed.
    /// </summary>
    Task ScrollToEnd(object reference);
    Task Log(string message);
    /// <summary>
    /// args is optional and defaults to null.
    /// </summary>
    Task<T> CallMethod<T>(string moduleName, string methodName, object args = null);
    // Initialize the sandboxed environment
    Task InitializeSandbox(string iframeId);
    // Evaluate JavaScript code in the sandbox
    Task<T> EvaluateInSandbox<T>(string javascriptCode, bool catchOutput = true);
    // Inject a predefined JS module if allowed
    Task InjectPredefinedModuleInSandbox(string moduleName, string moduleContent);
}
