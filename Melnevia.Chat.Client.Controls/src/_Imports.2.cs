/*
 * Imports component, forms, routing and JS interop namespaces for a class whose Execute method
 * does nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Controls;

public class _Imports
{
    protected void Execute()
    {
    }
}
