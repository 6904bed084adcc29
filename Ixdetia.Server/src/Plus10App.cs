/*
 * Manages a per-user quota of invitations kept in the repository, each moving through the states
 * Available, Sent, Accepted or VirtuallyRemoved. InvitationStatus gives an owner ten Available
 * invitations the first time they have none. SendInvitation turns the first Available one into
 * Sent and emails a link built by GenerateShowLink through LinkApp. AcceptInvitation, given that
 * invitation's id, creates the invited user, marks the invitation Accepted and makes both users
 * contacts of each other. Failures are returned as translated error keys on the response payload,
 * not as exceptions.
 */
namespace Ixdetia.Server;

using Link.Model;
using Link.Server;
using Ixdetia.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Base.Server.Abstractions;
using Melnevia.Chat.Ixdetia;

public class Plus10App(IMelneviaUserService userService, ITranslator<Translations> translator, IEmailValidator emailValidator, IEmailService emailService) : BaseServerApp(translator)
{
    private readonly IEmailService _emailService = emailService;

    private readonly IEmailValidator _emailValidator = emailValidator;

    private readonly ITranslator<Translations> _translator = translator;

    private readonly IMelneviaUserService _userService = userService;

    protected override Task ServerOnInit()
    {
        // Each handler is bound to its request payload type; AddInvitations has no response type,
        // so callers get nothing back from it.
        AddAction<Plus10InvitationRequestList, Plus10InvitationsSummary>(InvitationStatus);
        AddAction<Plus10Invitation, Plus10InvitationSendResult>(SendInvitation);
        AddAction<Plus10AddInvitations>(AddInvitations);
        AddAction<Plus10AcceptRequest, Plus10AcceptResponse>(AcceptInvitation);
        AddAction<Ixdetia.Client.InvitedEmailsListRequest, BasePayloadWithError<List<string>>>(this.InvitedEmailList);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Lists the addresses of the caller's invitations that are still Sent, so Available, Accepted
    /// and VirtuallyRemoved ones are left out.
    /// </summary>
    public Task<BasePayloadWithError<List<string>>> InvitedEmailList(IMelneviaServerContext context, Ixdetia.Client.InvitedEmailsListRequest arg2)
    {
        BasePayloadWithError<List<string>> ret = new();
        if (context.IsNotAuthenticated())
        {
            return Task.FromResult(ret.WithError(_translator, arg2, "notAuthenticated"));
        }

        var invitations = context.Repository.Find<Plus10Invitation>(i => i.InvitationOwner == context.MelneviaIdSender && i.State == Plus10Invitation.Status.Sent);
        ret.D = invitations.Select(e => e.EmailAddres).ToList();

        return Task.FromResult(ret);
    }

    /// <summary>
    /// Checks run in a fixed order (invitation exists, is still Sent, display name given, email
    /// valid, email matches), and the first failure decides the error key.
    /// </summary>
    public async Task<Plus10AcceptResponse> AcceptInvitation(IMelneviaServerContext arg1,
        Plus10AcceptRequest arg2)
    {
        Plus10AcceptResponse result = new();
        var invitation = await arg1.Repository.FindById<Plus10Invitation>(arg2.Id);

        if (invitation is null)
        {
            return result.WithError(_translator, arg2, "invitationNotFound");
        }

        if (invitation.State != Plus10Invitation.Status.Sent)
        {
            return result.WithError(_translator, arg2, "invitationAlreadyUsed");
        }

        if (string.IsNullOrWhiteSpace(arg2.DisplayName))
        {
            return result.WithError(_translator, invitation, "emptyDisplayName");
        }

        var emailInvitation = invitation?.EmailAddres?.ToLower();
        var emailRequest = arg2?.Email?.ToLower();

        if(this._emailValidator.IsEmailValid(emailRequest) == false)
        {
            return result.WithError(this._translator, arg2, "invalidEmail");
        }

        if(!string.Equals(emailRequest, emailInvitation))
        {
            return result.WithError(_translator, arg2, "invitationNotFOrThisEmail");
        }

        // A user is created only when no profile exists yet for the invited address; otherwise the
        // invitation stays Sent and userAlreadyExists is returned.
        if (await _userService.GetProfileByEmail(arg1, invitation.EmailAddres) is null)
        {
            invitation.State = Plus10Invitation.Status.Accepted;
            var newMelneviaUser = await _userService.AddMelneviaUser(invitation.EmailAddres, arg2.DisplayName);

            // The inviter's profile is needed so that both contact links can be written, one in
            // each direction.
            var userWhichInvited = await _userService.GetProfile(arg1, invitation.InvitationOwner);

            await arg1.Repository.Update(invitation);
            await _userService.AddContact(arg1, userWhichInvited.D.Id, newMelneviaUser);
            await _userService.AddContact(arg1, newMelneviaUser.Id, userWhichInvited.D);
            result.Success = true;
            return result;
        }

        return result.WithError(_translator, arg2, "userAlreadyExists");
    }

    /// <summary>
    /// Silently does nothing unless the caller is authenticated and the target is the caller, so an
    /// owner can only add invitations for themselves.
    /// </summary>
    public async Task AddInvitations(IMelneviaServerContext ctx,
        Plus10AddInvitations addInvitationRequest)
    {
        if (ctx.IsNotAuthenticated() || addInvitationRequest.TargetMelneviaUserId != ctx.MelneviaIdSender)
        {
            return;
        }

        // The loop counts down the request's own TotalNumber, so after the call it reads 0; a
        // value of zero or less inserts nothing.
        while (addInvitationRequest.TotalNumber > 0)
        {
            await ctx.Repository.Insert(new Plus10Invitation
            {
                InvitationOwner = addInvitationRequest.TargetMelneviaUserId,
                State = Plus10Invitation.Status.Available
            });

            addInvitationRequest.TotalNumber--;
        }
    }

    /// <summary>
    /// Uses up one Available invitation of the caller for the given address; if the address already
    /// belongs to a user, nothing changes and userAlreadyExists is returned.
    /// </summary>
    public async Task<Plus10InvitationSendResult> SendInvitation(IMelneviaServerContext context,
        Plus10Invitation invitation)
    {
        if (context.IsNotAuthenticated())
        {
            return new Plus10InvitationSendResult().WithError(_translator, invitation, "notAuthenticated");
        }

        if (!_emailValidator.IsEmailValid(invitation.EmailAddres))
        {
            return new Plus10InvitationSendResult().WithError(_translator, invitation, "invalidEmail");
        }

        var email = invitation.EmailAddres.ToLower();
        var melneviaUserId = context.MelneviaIdSender;

        // The owner's invitations are loaded once; both searches below run over this same list.
        var data = context.Repository.Find<Plus10Invitation>(i => i.InvitationOwner == melneviaUserId);

        if (await _userService.GetProfileByEmail(context, email) is not null)
        {
            return new Plus10InvitationSendResult().Respond(invitation).WithError(_translator, invitation, "userAlreadyExists");
        }

        // An earlier Sent invitation to the same lowercased address is marked VirtuallyRemoved
        // before a free one is looked for, so that address has only one live Sent invitation.
        var bo = data.FirstOrDefault(i => i.InvitationOwner == melneviaUserId &&
                                                                                i.EmailAddres == email &&
                                                                                i.State == Plus10Invitation.Status.Sent);
        if (bo is not null)
        {
            bo.State = Plus10Invitation.Status.VirtuallyRemoved;
            await context.Repository.Update(bo);
        }

        // An Available invitation is picked from the list loaded before the update above; an
        // invitation just set to VirtuallyRemoved was Sent, not Available, so it is never picked
        // here.
        var firstFreeInvitation = data.FirstOrDefault(i => i.InvitationOwner == melneviaUserId &&
                                                                             i.State == Plus10Invitation.Status.Available);

        if (firstFreeInvitation is not null)
        {
            firstFreeInvitation.InvitationOwner = melneviaUserId;
            firstFreeInvitation.CustomMessage = invitation.CustomMessage;
            firstFreeInvitation.EmailAddres = invitation.EmailAddres;
            firstFreeInvitation.State = Plus10Invitation.Status.Sent;

            var from = await _userService.GetProfile(context, melneviaUserId);
            string emailSubject = this._translator.FormatWithCulture(invitation.Culture, "plus10InvitationTopic");
            string emailBody = this._translator.ValueWithCulture(invitation.Culture, "plus10InvitationEmail");
            // The link carries the id of the stored invitation, which AcceptInvitation later reads
            // back by FindById.
            string id = await this.GenerateShowLink(context, firstFreeInvitation.Id, invitation.Culture);
            string header = this._translator.ValueWithCulture(invitation.Culture, "plus10InvitationHeader");
            string name = from.D.Name;

            await _emailService.SendEmail(email, emailSubject, header, emailBody, id, invitation.CustomMessage, name);

            // The address is first copied in its original case, then overwritten in lowercase
            // before saving, so stored addresses compare equal to lowercased input.
            firstFreeInvitation.EmailAddres = email;
            firstFreeInvitation.State = Plus10Invitation.Status.Sent;
            await context.Repository.Update(firstFreeInvitation);
        }
        else
        {
            return new Plus10InvitationSendResult().Respond(invitation).WithError(_translator, invitation, "noInvitationsLeft");
        }

        return new Plus10InvitationSendResult
        {
            EmailSent = true,
        }.Respond(invitation);
    }

    /// <summary>
    /// Asks LinkApp for a Show link whose parameters carry the invitation id and the full type name
    /// of Plus10Invitation, in the given culture; it returns null when the reply is not a
    /// GenerateLinkResponse.
    /// </summary>
    public async Task<string> GenerateShowLink(IMelneviaServerContext melneviaServerContext,
        string id,
        string invitationCulture)
    {

        var request = new GenerateLinkRequest(MelneviaAction.Show, invitationCulture,
        [
            ("id", id),
            ("type", typeof(Plus10Invitation).FullName),
        ]);

        var data = await melneviaServerContext
            .Run<LinkApp>(nameof(LinkApp.GenerateLink),
                request);

        return (data as GenerateLinkResponse)?.Url;
    }

    /// <summary>
    /// Counts the caller's invitations by state; VirtuallyRemoved ones are in none of the three
    /// totals.
    /// </summary>
    public async Task<Plus10InvitationsSummary> InvitationStatus(IMelneviaServerContext context,
        Plus10InvitationRequestList invite)
    {
        if (context.IsNotAuthenticated())
        {
            return new Plus10InvitationsSummary().WithError(_translator, invite, "notAuthenticated");
        }

        var melneviaUserId = context.MelneviaIdSender;

        var invitations = context.Repository.Find<Plus10Invitation>(i => i.InvitationOwner == melneviaUserId);

        // An owner with no invitations at all is given ten, then the list is read again. A new
        // user therefore sees Sent 0, Available 10, Accepted 0.
        if (invitations.Count == 0)
        {
            // The target is set to the caller, which passes the owner check in AddInvitations.
            await AddInvitations(context, new Plus10AddInvitations { TotalNumber = 10, TargetMelneviaUserId = melneviaUserId});
            invitations = context.Repository.Find<Plus10Invitation>(i => i.InvitationOwner == melneviaUserId);
        }

        return new Plus10InvitationsSummary
        {
            Owner = melneviaUserId,
            Sent = invitations.Count(i => i.State == Plus10Invitation.Status.Sent),
            Available = invitations.Count(i => i.State == Plus10Invitation.Status.Available),
            Accepted = invitations.Count(i => i.State == Plus10Invitation.Status.Accepted)
        };
    }
}
