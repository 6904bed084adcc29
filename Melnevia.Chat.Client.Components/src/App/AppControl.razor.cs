using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base.Extensions;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.ViewControllers;

namespace Melnevia.Chat.Client.Components.App
{
    public partial class AppControl : AppControlBase
    {
 
    }
}
