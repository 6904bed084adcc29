/*
 * A utility fat-client app that registers its invitation actions when it is initialized, and each
 * action talks to the server through the context's client. Creating an invitation checks sign-in
 * and the remaining count, then returns either a blank invitation or one marked through WithError
 * with a message key and the current culture. Sending, accepting and listing pending invited
 * emails forward a request and return the client's reply unchanged.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base.Abstractions;
using Ixdetia.Model;
using Melnevia.Chat.Ixdetia;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixdetia.Client;

public class Plus10App
	: BaseFatClientApp
{
	/// <summary>
	/// Read each time an error is built, so errors use the culture that is current at that call.
	/// </summary>
	private readonly ICultureManager _cultureManager;

	public Plus10App(ITranslator<Translations> translations, ICultureManager cultureManager)
		: base(translations)
	{
		_cultureManager = cultureManager;
	}
	public override string SVGIcon => "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"8\" height=\"8\" viewBox=\"0 0 8 8\" style=\"color: currentColor; fill: currentColor;\">\r\n  <path d=\"M0 0v2l3 3 1.5-1.5.5-.5-2-2-1-1h-2zm3.41 0l3 3-1.19 1.22.78.78 2-2-3-3h-1.59zm-1.91 1c.28 0 .5.22.5.5s-.22.5-.5.5-.5-.22-.5-.5.22-.5.5-.5z\" transform=\"translate(0 1)\" />\r\n</svg>";
	public override bool IsUtility => true;
	protected override Task OnInit()
	{
		// Actions given two type arguments take a payload and return a result; those given one
		// take only the context.
		AddAction<Plus10Invitation, Plus10InvitationSendResult>(SendInvitation);
		AddAction<Plus10Invitation>(CreateInvitation);
		// MelneviaMain is registered with the same payload type as CreateInvitation and only
		// forwards to it, so both actions always give the same result.
		AddAction<Plus10Invitation>(MelneviaMain);
		AddAction<Plus10AcceptRequest, Plus10AcceptResponse>(AcceptInvitation);
		AddAction<BasePayload<List<string>>>(PendingInvitedEmails);
		return Task.CompletedTask;
	}

	private async Task<Plus10Invitation> MelneviaMain(IFatClientContext arg1)
	{
		return await CreateInvitation(arg1);
	}

	public async Task<BasePayload<List<string>>> PendingInvitedEmails(IFatClientContext arg)
	{
		var resposne = await arg.Client.Request<BasePayload<List<string>>>(new InvitedEmailsListRequest());
		return resposne;
	}
	public async Task<Plus10Invitation> CreateInvitation(IFatClientContext context)
	{
		// Sign-in is checked first, so a signed-out user never triggers the summary request.
		if (context.Client.IsSignedIn)
		{
			var response = await context.Client.Request<Plus10InvitationsSummary>(new Plus10InvitationRequestList());
			// Only an Available of exactly 0 yields the error; any other value returns a blank
			// invitation.
			if (response.Available == 0)
			{
				return new Plus10Invitation().WithError(Translator, _cultureManager.Current, "noInvitationsLeft");
			}
			return new Plus10Invitation();
		}
		return new Plus10Invitation().WithError(Translator, _cultureManager.Current, "notSignedIn");
	}

	private async Task<Plus10InvitationSendResult> SendInvitation(IFatClientContext context, Plus10Invitation arg)
	{
		// The invitation payload is sent as the request itself, without being copied or checked.
		return await context.Client.Request<Plus10InvitationSendResult>(arg);
	}
	public async Task<Plus10AcceptResponse> AcceptInvitation(IFatClientContext context, Plus10AcceptRequest arg)
	{
		return await context.Client.Request<Plus10AcceptResponse>(arg);
	}
}
