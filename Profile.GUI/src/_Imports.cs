/*
 * Brings HTTP, JSON, component, forms, routing, web and JS interop namespaces into scope, with the
 * IDE0005 unused-import warning silenced around them.
 */
#pragma warning disable IDE0005
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.JSInterop;
#pragma warning restore IDE0005
using static Microsoft.AspNetCore.Components.Web.RenderMode;

namespace Profile.GUI;

/// <summary>
/// Holds no state, and Execute does nothing.
/// </summary>
public class _Imports
{
    protected void Execute()
    {
    }
}
