/*
 * Renders a fixed sandboxed iframe and, after the first render when that element exists, asks the
 * injected JS engine to set up a sandbox on it by id. ExecuteCode retries the setup if it did not
 * succeed, then evaluates code inside the sandbox. Failures in either step are written to the
 * console and not rethrown.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Client;
using System;
using static Microsoft.AspNetCore.Components.Web.RenderMode;

namespace Melnevia.Chat.Client.Components;

/// <summary>
/// Sandboxed JavaScript execution component
/// </summary>
public class JavaScriptSandbox : ComponentBase
{
    private const string placeholderJsCode =
@"
const m=window.modules['main']
m.helloWorld()
";

    [Inject] IJSEngine JSEngine { get; set; } = null!;
    private bool isSandboxInitialized = false;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The iframe id here must match the id passed to InitializeSandbox.
        __builder.AddMarkupContent(0, "<div class=\"panel panel-default \"><iframe id=\"js-sandbox-iframe\" class=\"w-100 border-0 mb-3 \" sandbox=\"allow-scripts allow-same-origin\" style=\"height: 300px;\"></iframe></div>");
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Only on the first render; the iframe markup is fixed, so later renders need no new
        // setup.
        if (firstRender)
        {
            await InitializeSandbox();
        }
    }

    private async Task InitializeSandbox()
    {
        try
        {
            await JSEngine.InitializeSandbox("js-sandbox-iframe");
            // Set only when InitializeSandbox returned without throwing, so ExecuteCode retries
            // after a failed attempt.
            isSandboxInitialized = true;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error initializing sandbox: {ex.Message}");
        }
    }

    private async Task ExecuteCode(string javascriptCode = placeholderJsCode)
    {
        if (!isSandboxInitialized)
        {
            await InitializeSandbox();
        }

        // Empty or whitespace-only code returns after any setup attempt, without evaluating
        // anything.
        if (string.IsNullOrWhiteSpace(javascriptCode))
        {
           return;
        }

        try
        {
            await JSEngine.EvaluateInSandbox<object>(javascriptCode, true);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error executing code: {ex.Message}");
        }
    }
}
