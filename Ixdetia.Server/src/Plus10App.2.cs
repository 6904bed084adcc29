/*
 * Handles invitations that users send by email to bring new people into the service. Each
 * invitation is a Plus10Invitation record in the context repository, keyed by its owner's user id,
 * and moves from New to Sent and then to Accepted or Canceled. InvitationStatus creates a user's
 * pool of ten New records through AddInvitations the first time that user has none. SendInvitation
 * uses up one New record, emails a link built by GenerateShowLink and marks the record Sent.
 * AcceptInvitation turns a Sent record into a new account and links the inviter and the new user
 * as contacts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Link.Model;
using Link.Server;
using Ixdetia.Client;
using Ixdetia.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Base.Server.Abstractions;
using Melnevia.Chat.Ixdetia;

namespace Ixdetia.Server;

public class Plus10App : BaseServerApp
{
    private readonly IEmailService _emailService;
    private readonly IEmailValidator _emailValidator;
    private readonly ITranslator<Translations> _translator;
    private readonly IMelneviaUserService _userService;

    public Plus10App(IMelneviaUserService userService, ITranslator<Translations> translator,
        IEmailValidator emailValidator, IEmailService emailService) :
        base(translator)
    {
        _userService = userService;
        _translator = translator;
        _emailValidator = emailValidator;
        _emailService = emailService;
    }

    protected override Task ServerOnInit()
    {
        // Each handler is registered with its request and response payload types; AddInvitations
        // is registered without a response type, so it answers nothing.
        AddAction<Plus10InvitationRequestList, Plus10InvitationsSummary>(InvitationStatus);
        AddAction<Plus10Invitation, Plus10InvitationSendResult>(SendInvitation);
        AddAction<Plus10AddInvitations>(AddInvitations);
        AddAction<Plus10AcceptRequest, Plus10AcceptResponse>(AcceptInvitation);
        AddAction<InvitedEmailsListRequest, BasePayloadWithError<List<string>>>(InvitedEmailList);
        return Task.CompletedTask;
    }

    public Task<BasePayloadWithError<List<string>>> InvitedEmailList(IMelneviaServerContext context,
        InvitedEmailsListRequest arg2)
    {
        var payload = new BasePayloadWithError<List<string>>();
        if (context.IsNotAuthenticated())
            return Task.FromResult(payload.WithError(_translator, arg2, "notAuthenticated"));
        // Only Sent records count, so accepted and canceled addresses are left out, and a caller
        // with no such records gets an empty list.
        var invitations =
            context.Repository.Find<Plus10Invitation>(i =>
                i.InvitationOwner == context.MelneviaIdSender && i.State == Plus10Invitation.Status.Sent);
        payload.D = invitations.Select(e => e.EmailAddres).ToList();
        return Task.FromResult(payload);
    }

    public async Task<Plus10AcceptResponse> AcceptInvitation(IMelneviaServerContext arg1, Plus10AcceptRequest arg2)
    {
        var result = new Plus10AcceptResponse();
        // The checks below run in a fixed order, so the first failing rule decides the error key:
        // record exists, still Sent, display name not blank, email valid, email matches.
        var invitation = await arg1.Repository.FindById<Plus10Invitation>(arg2.Id);
        if (invitation == null)
            return result.WithError(_translator, arg2, "invitationNotFound");
        if (invitation.State != Plus10Invitation.Status.Sent)
            return result.WithError(_translator, arg2, "invitationAlreadyUsed");
        if (string.IsNullOrWhiteSpace(arg2.DisplayName))
            return result.WithError(_translator, invitation, "emptyDisplayName");
        var emailFromInvitation = invitation?.EmailAddres?.ToLower();
        var emailFromRequest = arg2?.Email?.ToLower();
        if (!_emailValidator.IsEmailValid(emailFromRequest))
            return result.WithError(_translator, arg2, "invalidEmail");
        if (!string.Equals(emailFromRequest, emailFromInvitation))
            return result.WithError(_translator, arg2, "invitationNotFOrThisEmail");
        // The account is created only when no profile exists for the invited address; otherwise
        // the call ends with userAlreadyExists.
        var user = await _userService.GetProfileByEmail(arg1, invitation.EmailAddres);
        if (user == null)
        {
            // The Accepted state is written by the Update below, which runs only after the account
            // has been created and the inviter's profile loaded.
            invitation.State = Plus10Invitation.Status.Accepted;
            var newMelneviaUser = await _userService.AddMelneviaUser(invitation.EmailAddres, arg2.DisplayName);
            var userWhichInvited = await _userService.GetProfile(arg1, invitation.InvitationOwner);
            await arg1.Repository.Update(invitation);
            // Contacts are added in both directions, so each user appears in the other's list.
            await _userService.AddContact(arg1, userWhichInvited.D.Id, newMelneviaUser);
            await _userService.AddContact(arg1, newMelneviaUser.Id, userWhichInvited.D);
            result.Success = true;
            return result;
        }

        return result.WithError(_translator, arg2, "userAlreadyExists");
    }

    /// <summary>
    /// Creates the caller's pool of New invitation records, but only for the caller's own id, at
    /// most 10, and only when the caller owns no records yet.
    /// </summary>
    public async Task AddInvitations(IMelneviaServerContext ctx, Plus10AddInvitations addInvitationRequest)
    {
        if (ctx.IsNotAuthenticated())
            return;
        var senderId = ctx.MelneviaIdSender;
        if (addInvitationRequest.TargetMelneviaUserId != senderId || addInvitationRequest.TotalNumber > 10)
            return;
        // Any existing record, in any state, blocks this, so a user's pool is created only once.
        if (ctx.Repository.Find<Plus10Invitation>(i => i.InvitationOwner == senderId).Count > 0)
            return;
        // The loop counts down the request's own TotalNumber, so a value of 10 inserts ten New
        // records and leaves the field at 0. A zero or negative value inserts nothing.
        while (addInvitationRequest.TotalNumber > 0)
        {
            await ctx.Repository.Insert(new Plus10Invitation
            {
                InvitationOwner = addInvitationRequest.TargetMelneviaUserId,
                State = Plus10Invitation.Status.New
            });
            addInvitationRequest.TotalNumber--;
        }
    }

    public async Task<Plus10InvitationSendResult> SendInvitation(IMelneviaServerContext context,
        Plus10Invitation invitation)
    {
        if (context.IsNotAuthenticated())
            return new Plus10InvitationSendResult().WithError(_translator, invitation, "notAuthenticated");
        if (!_emailValidator.IsEmailValid(invitation.EmailAddres))
            return new Plus10InvitationSendResult().WithError(_translator, invitation, "invalidEmail");
        // Lowercased here so that the duplicate check and the stored address use the same form.
        var email = invitation.EmailAddres.ToLower();
        var melneviaUserId = context.MelneviaIdSender;
        // Loaded once; the two lookups below filter this in-memory list instead of querying again.
        var data = context.Repository.Find<Plus10Invitation>(i => i.InvitationOwner == melneviaUserId);
        var user = await _userService.GetProfileByEmail(context, email);
        // user already exists
        if (user != null)
            return new Plus10InvitationSendResult().Respond(invitation).WithError(_translator, invitation,
                "userAlreadyExists");
        var invitationAlreadySent =
            data.FirstOrDefault(i =>
                i.InvitationOwner == melneviaUserId && i.EmailAddres == email && i.State == Plus10Invitation.Status.Sent);

        // there is already invitation with sent to this email
        if (invitationAlreadySent != null)
        {
            // The earlier invitation to this address is canceled before a free record is looked
            // for. The cancel therefore stays in place even when the call then ends with
            // noInvitationsLeft.
            invitationAlreadySent.State = Plus10Invitation.Status.Canceled;
            await context.Repository.Update(invitationAlreadySent);
        }

        var firstFreeInvitation =
            data.FirstOrDefault(i => i.InvitationOwner == melneviaUserId && i.State == Plus10Invitation.Status.New);

        if (firstFreeInvitation != null)
        {
            firstFreeInvitation.InvitationOwner = melneviaUserId;
            firstFreeInvitation.CustomMessage = invitation.CustomMessage;
            // This raw address is replaced by the lowercased one below before the record is saved.
            firstFreeInvitation.EmailAddres = invitation.EmailAddres;
            firstFreeInvitation.State = Plus10Invitation.Status.Sent;
            var from = await _userService.GetProfile(context, melneviaUserId);
            var emailSubject = _translator.FormatWithCulture(invitation.Culture, "plus10InvitationTopic");
            var emailBody = (string)_translator.ValueWithCulture(invitation.Culture, "plus10InvitationEmail");

            // The link carries this record's Id and type, so it points at the specific invitation
            // record being sent.
            var url = await GenerateShowLink(context, firstFreeInvitation.Id, invitation.Culture);
            var emailHeader = (string)_translator.ValueWithCulture(invitation.Culture, "plus10InvitationHeader");
            var sender = from.D.Name;
            // The email goes out before the record is saved. If sending throws, the Update is
            // never reached.
            await _emailService.SendEmail(email, emailSubject, emailHeader, emailBody,
                url, invitation.CustomMessage, sender);
            firstFreeInvitation.EmailAddres = email;
            firstFreeInvitation.State = Plus10Invitation.Status.Sent;
            await context.Repository.Update(firstFreeInvitation);
        }
        else
        {
            return new Plus10InvitationSendResult().Respond(invitation).WithError(_translator, invitation,
                "noInvitationsLeft");
        }

        // Only this path reports EmailSent as true; every error path leaves it at its default.
        var result = new Plus10InvitationSendResult { EmailSent = true }.Respond(invitation);
        return result;
    }

    /// <summary>
    /// Asks LinkApp through the server context for a Show link carrying the record id, the full
    /// type name and the culture. It returns null when the reply is missing or is not a
    /// GenerateLinkResponse.
    /// </summary>
    public async Task<string> GenerateShowLink(IMelneviaServerContext melneviaServerContext, string id,
        string invitationCulture)
    {
        var data = new GenerateLinkRequest(MelneviaAction.Show, invitationCulture,
            ("id", id), ("type", typeof(Plus10Invitation).FullName));
        var link = await melneviaServerContext.Run<LinkApp>("GenerateLink", data) as GenerateLinkResponse;
        var url = link?.Url;
        return url;
    }

    public async Task<Plus10InvitationsSummary> InvitationStatus(IMelneviaServerContext context,
        Plus10InvitationRequestList invite)
    {
        if (context.IsNotAuthenticated())
            return new Plus10InvitationsSummary().WithError(_translator, invite, "notAuthenticated");
        var melneviaUserId = context.MelneviaIdSender;
        var data =
            context.Repository.Find<Plus10Invitation>(i => i.InvitationOwner == melneviaUserId);

        // A user with no records gets the default pool of ten on first query.
        if (data.Count == 0)
        {
            await AddInvitations(context,
                new Plus10AddInvitations { TotalNumber = 10, TargetMelneviaUserId = melneviaUserId });
            // Reloaded because AddInvitations has just inserted the new records.
            data =
                context.Repository.Find<Plus10Invitation>(i => i.InvitationOwner == melneviaUserId);
        }

        // Canceled records fall into no count. For example, ten records with 3 Sent, 1 Accepted
        // and 6 New give Sent 3, Accepted 1 and Available 6.
        var result = new Plus10InvitationsSummary
        {
            Owner = melneviaUserId,
            Sent = data.Count(i => i.State == Plus10Invitation.Status.Sent),
            Available = data.Count(i => i.State == Plus10Invitation.Status.New),
            Accepted = data.Count(i => i.State == Plus10Invitation.Status.Accepted)
        };
        return result;
    }
}
