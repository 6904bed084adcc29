/*
 * Lazily imports the chat GUI's JavaScript module and calls its scrollToEnd function with an
 * element id.
 */
using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;
 
namespace Chat.GUI.JS;

public class Interop : IDisposable
{
    private readonly IJSRuntime _jsRuntime;

    private Task<IJSObjectReference>? _module;


    public Interop(IJSRuntime jsRuntime) => _jsRuntime = jsRuntime;
    
    /// <summary>
    /// The import starts on first access, and the cached task is reused after that.
    /// </summary>
    public Task<IJSObjectReference> Module => 
        _module ??= _jsRuntime.InvokeAsync<IJSObjectReference>("import", importPath()).AsTask();

    public void Dispose()
    {
        _module?.Dispose();
    }

    public string importPath()
    {
        return "./_content/Chat.GUI/js/chat_gui.js";
    }
    
    /// <summary>
    /// Any failure, including a failed import, is swallowed, so callers never see an exception.
    /// </summary>
    public async Task ScrollToEnd(string id)
    {
        try
        {
            var module = await Module;
            await module.InvokeVoidAsync("scrollToEnd", id);
        }
        catch
        {
            // ignored
        }
    }
}
