/*
 * Completes sign-in with a code: a token from the URL handler is Base64-decoded to UTF-8 text,
 * stored in Token, and sent with the Email parameter as a VerifyToken request. An error response
 * fills ErrorCode and Error for display. On success it navigates to ReturnUrl if that resolves to
 * the same scheme and server as the app's base URI, and to the root otherwise. Pressing Enter
 * submits whatever Token currently holds.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Logic;
using System.Text;

namespace Melnevia.Chat.Client.Components.GUI.Logic
{
	public partial class AuthCodeControl : ComponentBase
	{
		#region Fields
		[Inject]
		private ITranslator<TransC> Translator { get; set; } = default!;

		[Inject]
		private UrlHandlerService UrlHandlerService { get; set; } = default!;

		[Inject]
		private ISessionService MelneviaUserService { get; set; } = default!;

		[Inject]
		private NavigationManager NavigationManager { get; set; } = default!;

		[Inject]
		private IClientTransport Transport { get; set; } = default!;

		[Inject]
		private IClient Client { get; set; } = default!;

		#endregion

		#region Properties

		public string Token { get; set; } = string.Empty;

		[Parameter]
		public string Email { get; set; } = string.Empty;

		#endregion

		#region Parameters

		[Parameter]
		public string? ReturnUrl { get; set; }

		#endregion

		public string? ErrorCode { get; set; }

		public string? Error { get; set; }

		protected override Task OnInitializedAsync()
		{
			UrlHandlerService.ChatAuthTokenReceived += OnUrlHandlerServiceOnChatAuthTokenReceived;

			return Task.CompletedTask;
		}

		private void OnUrlHandlerServiceOnChatAuthTokenReceived(string token)
		{
			// Invalid Base64 makes Convert.FromBase64String throw FormatException before Token is
			// changed.
			var utF8Token = Encoding.UTF8.GetString(Convert.FromBase64String(token));
			Token = utF8Token;
			InvokeAsync(StateHasChanged);

			// Both the render and SignIn are queued on the component's dispatcher without being
			// awaited.
			InvokeAsync(SignIn);
		}

		private async Task SignIn()
		{
			var result = await Client.Request<VerifyTokenResponse>(
				new VerifyToken()
				{
					Email = Email,
					Code = Token
				});

			if (result.IsError())
			{
				ErrorCode = result.Code;
				Error = result.Message?.ToString();
				await InvokeAsync(StateHasChanged);
			}
			else
			{
				NavigationManager.NavigateTo(GetLocalReturnUrl());
			}
		}

		private string GetLocalReturnUrl()
		{
			if (string.IsNullOrEmpty(ReturnUrl))
			{
				return "/";
			}

			var baseUri = new Uri(NavigationManager.BaseUri);
			// ReturnUrl is resolved against the base URI: a relative path such as chat/room
			// becomes the base URI plus that path and passes the check, while an absolute URL on
			// another host fails it and yields the root.
			if (Uri.TryCreate(baseUri, ReturnUrl, out var target)
				&& Uri.Compare(target, baseUri, UriComponents.SchemeAndServer,
					UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0)
			{
				// The original string is returned, not the resolved absolute URI.
				return ReturnUrl;
			}

			return "/";
		}

		private async Task HandleKeyDown(KeyboardEventArgs obj)
		{
			if (obj.Key == "Enter")
			{
				await SignIn();
			}
		}
	}
}
