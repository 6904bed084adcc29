using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components;

public partial class JavaScriptSandbox
{
    [Inject] private IJSEngine JSEngine { get; set; }

    private const string placeholderJsCode = """

                                             const m=window.modules['main']
                                             m.helloWorld()

                                             """;

    private bool isSandboxInitialized;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Initialize the sandbox when component is first rendered
            await InitializeSandbox();
        }
    }

    private async Task InitializeSandbox()
    {
        try
        {
            // The id must match the iframe id in the markup. That frame exists only after the
            // first render.
            await JSEngine.InitializeSandbox("js-sandbox-iframe");
            // Set only on success, so a failed attempt is retried by the next execution.
            isSandboxInitialized = true;
        }
        catch (Exception ex)
        {
            // If there are JavaScript interop issues, capture and log them
            // rather than letting them crash the UI
            Console.WriteLine($"Error initializing sandbox: {ex.Message}");
            // Continue without sandbox initialization
        }
    }

    /// <summary>
    /// Without an argument, the placeholder script runs. Blank or whitespace code still triggers
    /// the initialization attempt, then returns without evaluating.
    /// </summary>
    private async Task ExecuteCode(string javascriptCode = placeholderJsCode)
    {
        // Only initialize the sandbox if it hasn't been initialized yet
        if (!isSandboxInitialized)
        {
            await InitializeSandbox();
        }

        // Execute the user's JavaScript code within the sandbox
        if (string.IsNullOrWhiteSpace(javascriptCode))
        {
            return;
        }

        // Evaluation errors are written to the console and not rethrown.
        try
        {
            await JSEngine.EvaluateInSandbox<object>(javascriptCode);
        }
        catch (Exception ex)
        {
            // Capture and log any JavaScript execution errors
            Console.WriteLine($"Error executing code: {ex.Message}");
        }
    }
}
