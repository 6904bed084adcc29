/*
 * A fat-client app that registers invitation actions with its base class: creating, sending,
 * accepting and listing invitations, and fetching pending invited emails. Most actions pass a
 * request object to context.Client.Request and return the typed reply unchanged. CreateInvitation
 * checks sign-in and the remaining invitation count. It returns either an empty invitation or one
 * carrying a translated error. A mutable flag backs IsUtility and is flipped by one of the
 * registered actions.
 */
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Ixdetia;

namespace Ixdetia.Client;

public class Plus10App : BaseFatClientApp
{
    private readonly Melnevia.Chat.Base.I18N.ICultureManager _cultureManager;
    /// <summary>
    /// Starts true, so the app reports itself as a utility until ToggleIsUtility has run an odd
    /// number of times.
    /// </summary>
    private bool util = true;

    public Plus10App(Melnevia.Chat.Abstraction.ITranslator<Model.Translations> translations, Melnevia.Chat.Base.I18N.ICultureManager cultureManager) : base(translations)
    {
        _cultureManager = cultureManager;
    }

    public override string SVGIcon => @"<svg xmlns=""http://www.w3.org/2000/svg"" width=""8"" height=""8"" viewBox=""0 0 8 8"" style=""color: currentColor; fill: currentColor;"">
  <path d=""M0 0v2l3 3 1.5-1.5.5-.5-2-2-1-1h-2zm3.41 0l3 3-1.19 1.22.78.78 2-2-3-3h-1.59zm-1.91 1c.28 0 .5.22.5.5s-.22.5-.5.5-.5-.22-.5-.5.22-.5.5-.5z"" transform=""translate(0 1)"" />
</svg>";

    public override bool IsUtility => util;

    protected override Task OnInit()
    {
        // Two-type registrations take an input payload plus the context and return the second
        // type; single-type ones receive only the context.
        AddAction<Plus10Invitation, Plus10InvitationSendResult>(SendInvitation);
        AddAction<Plus10Invitation>(CreateInvitation);
        // MelneviaMain delegates to CreateInvitation, so both action names give the same result.
        AddAction<Plus10Invitation>(MelneviaMain);
        AddAction<Plus10AcceptRequest, Plus10AcceptResponse>(AcceptInvitation);
        AddAction<Melnevia.Chat.Abstraction.Base.BasePayload<List<string>>>(PendingInvitedEmails);
        AddAction<Plus10InvitationsSummary>(ListInvitations);
        AddAction<Melnevia.Chat.Abstraction.Base.BasePayload>(ToggleIsUtility);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Unlike the other handlers it takes a thin-client context; each call inverts the flag, so two
    /// calls restore it, and the returned payload is empty.
    /// </summary>
    private async Task<Melnevia.Chat.Abstraction.Base.BasePayload> ToggleIsUtility(Melnevia.Chat.Abstraction.Client.IThinClientContext context)
    {
        util = !util;
        return new Melnevia.Chat.Abstraction.Base.BasePayload();
    }

    private async Task<Plus10Invitation> MelneviaMain(Melnevia.Chat.Abstraction.Client.IFatClientContext context)
    {
        return await CreateInvitation(context);
    }

    public async Task<Melnevia.Chat.Abstraction.Base.BasePayload<List<string>>> PendingInvitedEmails(Melnevia.Chat.Abstraction.Client.IFatClientContext arg)
        => await arg.Client.Request<Melnevia.Chat.Abstraction.Base.BasePayload<List<string>>>(new InvitedEmailsListRequest());

    public async Task<Plus10InvitationsSummary> ListInvitations(Melnevia.Chat.Abstraction.Client.IFatClientContext context)
        => await context.Client.Request<Plus10InvitationsSummary>(new Plus10InvitationRequestList());

    public async Task<Plus10Invitation> CreateInvitation(Melnevia.Chat.Abstraction.Client.IFatClientContext context)
    {
        if (context.Client.IsSignedIn)
        {
            // The summary is fetched only to read its Available count.
            var currentUser = await context.Client.Request<Plus10InvitationsSummary>(new Plus10InvitationRequestList());

            // Only exactly zero triggers the error; Available 3 yields a blank invitation.
            if (currentUser.Available == 0)
                return new Plus10Invitation().WithError(Translator, _cultureManager.Current, "noInvitationsLeft");

            return new Plus10Invitation();
        }
        // When signed out, no request is sent before returning the error.
        return new Plus10Invitation().WithError(Translator, _cultureManager.Current, "notSignedIn");
    }

    /// <summary>
    /// The invitation payload itself is the request object.
    /// </summary>
    private async Task<Plus10InvitationSendResult> SendInvitation(Melnevia.Chat.Abstraction.Client.IFatClientContext context, Plus10Invitation arg) =>
        await context.Client.Request<Plus10InvitationSendResult>(arg);

    public async Task<Plus10AcceptResponse> AcceptInvitation(Melnevia.Chat.Abstraction.Client.IFatClientContext context, Plus10AcceptRequest arg) =>
        await context.Client.Request<Plus10AcceptResponse>(arg);
}
