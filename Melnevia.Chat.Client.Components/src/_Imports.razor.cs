/*
 * Carries shared namespace imports for the components; the class adds only an empty Execute
 * method, so calling it has no effect.
 */
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Components.Pages;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Components.GUI.Logic;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base;

namespace Melnevia.Chat.Client.Components;

public partial class _Imports
{
    protected void Execute()
    {
    }
}
