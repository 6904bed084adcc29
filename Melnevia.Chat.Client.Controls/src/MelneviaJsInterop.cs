/*
 * Wraps a browser JavaScript module, imported lazily on first use, behind the IJSEngine methods:
 * prompts, scrolling, sandbox setup, evaluation, module injection and named method calls. Each
 * call awaits the same shared import task, so the module loads once per instance and is reused.
 * Sandbox evaluation returns a success/result wrapper, and a failed result becomes a
 * MelneviaException. Disposal releases the module only if it was ever requested.
 */
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;

namespace Melnevia.Chat.Client.Controls
{
    /// <summary>
    /// Shape of the sandbox evaluation reply: a success flag and either the value or, on failure,
    /// the error result.
    /// </summary>
    class ResultWrapper<T>
    {
        public bool success { get; set; }
        public T? result { get; set; }

    }
    public class MelneviaJsInterop : IAsyncDisposable, IJSEngine
    {
        /// <summary>
        /// Lazy defers the import until a method first reads Value. Later calls reuse the same
        /// task, and a failed import stays cached as a failed task.
        /// </summary>
        private readonly Lazy<Task<IJSObjectReference>> melneviaScriptModuleTask;
        private readonly IJSRuntime jsRuntime;

        public MelneviaJsInterop(IJSRuntime jsRuntime)
        {
            // The path points into the static web assets of the components package.
            this.melneviaScriptModuleTask = new(() => jsRuntime.InvokeAsync<IJSObjectReference>(
                "import", "./_content/Melnevia.Chat.Client.Components/melneviaScript.js").AsTask());
            this.jsRuntime = jsRuntime;
        }

        public async ValueTask<string> Prompt(string message)
        {
            var module = await melneviaScriptModuleTask.Value;
            return await module.InvokeAsync<string>("showPrompt", message);
        }

        public async ValueTask DisposeAsync()
        {
            // When no method ever triggered the import, disposal is skipped rather than importing
            // the module only to dispose it.
            if (melneviaScriptModuleTask.IsValueCreated)
            {
                var module = await melneviaScriptModuleTask.Value;

                // Errors from disposing the module are written to the console instead of
                // propagating.
                try
                {
                    await module.DisposeAsync();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error disposing JS module: {ex.Message}");
                }
            }
        }

        public async Task ScrollToEnd(object reference)
        {
            var module = await melneviaScriptModuleTask.Value;
            // The reference is passed unchanged, so an ElementReference reaches the script as its
            // DOM element.
            await module.InvokeVoidAsync("scrollToEnd", reference);
        }

        public async Task InitializeSandbox(string iframeId)
        {
            var module = await melneviaScriptModuleTask.Value;
            await module.InvokeVoidAsync("initializeSandbox", iframeId);
        }
        public async Task<T> EvaluateInSandbox<T>(string javascriptCode, bool catchOutput = true)
        {
            var module = await melneviaScriptModuleTask.Value;

            // we need to catch exceptions from JS and wrap the result in a wrapper class 
            // because of limitations in the way blazor handles exceptions from JS
            var resultWrapper = await module.InvokeAsync<ResultWrapper<T>>("evaluateInSandbox", javascriptCode, catchOutput);
            // A failed evaluation throws MelneviaException with the script's result text, or
            // "Unknown error" when that is null.
            if (!resultWrapper.success) {
                throw new MelneviaException("Error evaluating JavaScript in sandbox: " + (resultWrapper.result?.ToString() ?? "Unknown error"));
            }
            return resultWrapper.result;
        }

        public async Task InjectPredefinedModuleInSandbox(string moduleName, string moduleContent)
        {

            // Every failure, including a false return, is rethrown as MelneviaException naming the
            // module. A false return ends up wrapped twice.
            try
            {
                var module = await melneviaScriptModuleTask.Value;
                if (!await module.InvokeAsync<bool>("injectPredefinedModuleInSandbox", moduleName, moduleContent))
                {
                    throw new MelneviaException("Method injectPredefinedModuleInSandbox returned false during injection of: '" + moduleName + "' in sandbox.");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Error injecting predefined module: {e.Message}");
                throw new MelneviaException($"Failed to inject predefined module '{moduleName}': {e.Message}", e);
            }
        }

        public async Task Log(string message)
        {
            var module = await melneviaScriptModuleTask.Value;
        }

        public async Task<T> CallMethod<T>(string moduleName, string methodName, object? args = null)
        {
            var module = await melneviaScriptModuleTask.Value;
            // A null args value is sent as the string "null", so the script always receives a
            // third argument.
            return await module.InvokeAsync<T>("callMethod", moduleName, methodName, args??"null");
        }
    }
}
