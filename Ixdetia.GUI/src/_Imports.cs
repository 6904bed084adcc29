/*
 * Lists the framework and project namespaces used by the GUI components, and declares an empty
 * _Imports class whose protected Execute method does nothing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using Ixdetia;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Client.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using Ixdetia.Client;
using Ixdetia.GUI;
namespace Ixdetia.GUI
{
    public class _Imports
    {
        protected void Execute() { }
    }
}
