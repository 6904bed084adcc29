/*
 * Redirects to the sign-in page half a second after the component initializes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Components.Apps.Settings;
using Melnevia.Chat.Client.Components.Logic;
using System.Web;

namespace Melnevia.Chat.Client.Components.GUI.Logic
{
    public partial class SignInRequestControl
    {
		#region Services

		[Inject]
		private NavigationManager NavigationManager { get; set; } = default!;

        #endregion

        protected override void OnInitialized()
        {
			// The continuation is not awaited, so OnInitialized returns at once and the navigation
			// runs from a task continuation after the 500 ms delay.
			Task.Delay(500).ContinueWith((t) =>
			{
				NavigationManager.NavigateTo("/signin");
			});
		}
	}
}
