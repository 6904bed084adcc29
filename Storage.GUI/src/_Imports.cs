#pragma warning disable IDE0130 // Namespace does not match folder structure

global using global::Microsoft.AspNetCore.Components;
global using global::Microsoft.AspNetCore.Components.Forms;
global using global::Microsoft.AspNetCore.Components.Routing;
global using global::Microsoft.AspNetCore.Components.Web;
global using global::Microsoft.JSInterop;
global using global::Melnevia.Chat.Client.Controls;
global using global::Storage.GUI;
global using global::System;
global using global::System.Collections.Generic;
global using global::System.Linq;
global using global::System.Net.Http;
global using global::System.Net.Http.Json;
global using global::System.Threading.Tasks;

namespace Storage.GUI
{
    /// <summary>
    /// Holds the shared global usings for every component in Storage.GUI, so individual files need
    /// not repeat them; Execute is empty and renders nothing.
    /// </summary>
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
