/*
 * Handles sign-in for a chat server by opening a user session after one of two proofs: a
 * nine-digit code sent by email, or a Google ID token. SignIn finds the user by lower-cased email
 * and replaces that user's stored codes with a new one. The code is stored only as a SHA-256 hex
 * hash that expires in 15 minutes, and the plain code is mailed with a redirect link.
 * VerifyTokenHandler hashes the submitted code and matches it against the stored hash before
 * adding a session through IUserSessions. SignInGoogle validates the ID token against the
 * configured audiences. It then opens a session for the email's user, first accepting a sent
 * invitation when no user is linked.
 */
using Google.Apis.Auth;
using Google.Apis.Auth.OAuth2;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Ixdetia.Model;
using Ixdetia.Server;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Base.Server.Abstractions;
using Melnevia.Chat.Base.Server.Models;
using Melnevia.Chat.Ixdetia;
using SignIn.Model;
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using System.Text;

namespace SignIn.Server;

/// <summary>
/// Each handler registered in ServerOnInit receives the server context plus its request payload.
/// Each answers failures with a translated error key instead of throwing.
/// </summary>
public class SignInApp : BaseServerApp
{

    private readonly IEmailService _emailService;
    private readonly IEmailValidator _emailValidator;
    private readonly IUserSessions _userSessions;
    private readonly ILogger<SignInApp> _logger;
    private readonly IRepository _storage;
    private readonly UrlHandlerService _urlHandlerService;
    private readonly IGoogleIdTokenValidator _googleIdTokenValidator;
    /// <summary>
    /// Empty when no configuration is given. The empty collection is still passed to the Google
    /// validator, which decides how to treat it.
    /// </summary>
    private readonly IReadOnlyCollection<string> _googleAllowedAudiences;

    public SignInApp(
        ILogger<SignInApp> logger,
        IRepository storage,
        IEmailService emailService,
        UrlHandlerService urlHandlerService,
        ITranslator<Contacts.Client.T> translator,
        IEmailValidator emailValidator,
        IUserSessions userSessions,
        IGoogleIdTokenValidator googleIdTokenValidator,
        IConfiguration? configuration = null
        )
        : base(new Melnevia.Chat.Base.I18N.StaticTranslator(I18N.SignInSet))
    {
        _logger = logger;
        _storage = storage;
        _emailService = emailService;
        _urlHandlerService = urlHandlerService;
        _emailValidator = emailValidator;
        _userSessions = userSessions;
        _googleIdTokenValidator = googleIdTokenValidator;
        // Reads every child value under SignIn:Google:AllowedAudiences and drops blank entries.
        // For example, children "a", " " and "b" yield ["a","b"]. The Cast only narrows
        // nullability after the Where filter.
        _googleAllowedAudiences = configuration?
            .GetSection("SignIn:Google:AllowedAudiences")
            .GetChildren()
            .Select(c => c.Value)
            .Where(v => !string.IsNullOrWhiteSpace(v))
            .Cast<string>()
            .ToArray()
            ?? Array.Empty<string>();

    }

    protected override Task ServerOnInit()
    {
        // Binds each request payload type to its handler, so a payload of that type is routed to
        // the listed method.
        AddAction<SignInRequest, SignInResponse>(SignIn);
        AddAction<GoogleSignInRequest, VerifyTokenResponse>(SignInGoogle);
        AddAction<VerifyToken, VerifyTokenResponse>(VerifyTokenHandler);
        AddAction<UseTokenRequest, UseTokenResponse>(UseToken);
        AddAction<UserEmail, MelneviaUserPayload>(GetProfile);

        return Task.CompletedTask;
    }







    public async Task<VerifyTokenResponse?> SignInGoogle(IMelneviaServerContext ctx, GoogleSignInRequest request)
    {
        // A blank token is rejected before any validation call is made.
        if (string.IsNullOrWhiteSpace(request.IdToken))
            return new VerifyTokenResponse().WithError(Translator, request, "GoogleTokenMissing");

        (string Email, string? DisplayName)? tokenInfo = null;
        try
        {
            // A null result and either exception both leave tokenInfo null. Every validation
            // failure therefore reaches the same GoogleTokenInvalid reply, and only the log level
            // tells the cases apart.
            tokenInfo = await _googleIdTokenValidator.GetVerifiedInfoAsync(request.IdToken, _googleAllowedAudiences);
        }
        catch (InvalidJwtException ex)
        {
            _logger.LogWarning(ex, "Google token rejected during validation.");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unexpected error while validating Google token.");
        }

        if (tokenInfo == null)
            return new VerifyTokenResponse().WithError(Translator, request, "GoogleTokenInvalid");

        // Item1 and Item2 are the Email and DisplayName elements of the validated tuple.
        return await IssueSessionForExistingEmail(ctx, request, tokenInfo.Value.Item1, tokenInfo.Value.Item2);
    }

    private async Task<VerifyTokenResponse?> IssueSessionForExistingEmail(
        IMelneviaServerContext ctx,
        IPayload sourcePayload,
        string email,
        string? displayName = null)
    {
        // Profiles are keyed by lower-case email, so any casing from the token finds the same
        // record.
        var normalizedEmail = email.ToLowerInvariant();
        var emailProfile = await _storage.FindById<EmailProfile>(normalizedEmail);

        // This branch runs only when no profile exists or the profile has no linked user. In that
        // case a sent invitation for the same address is the only way in.
        if (emailProfile?.MelneviaUserId == null)
        {
            var pendingInvitation = ((IBaseRepository<Melnevia.Chat.Abstraction.IEntity>)ctx.Repository)
                .Find<Plus10Invitation>(i => i.EmailAddres == normalizedEmail && i.State == Plus10Invitation.Status.Sent)
                .FirstOrDefault();

            // Also fails when the invitation has no Id, because the accept request needs one.
            if (pendingInvitation == null || pendingInvitation.Id == null)
                return new VerifyTokenResponse().WithError(Translator, sourcePayload, "TokenUserNotFound");

            // Without a name from Google, the part before '@' is used. For example, "name@host"
            // gives "name".
            var fallbackDisplayName = displayName ?? normalizedEmail.Split('@')[0];
            var acceptRequest = new Melnevia.Chat.Ixdetia.Plus10AcceptRequest
            {
                Id = pendingInvitation.Id,
                Email = normalizedEmail,
                DisplayName = fallbackDisplayName
            };

            // Only a response of type Plus10AcceptResponse with Success true triggers the reload.
            // Any other result keeps the old, unlinked profile, which is then rejected just below.
            if (await ctx.Run<Ixdetia.Server.Plus10App>("AcceptInvitation", (IPayload)acceptRequest) is Melnevia.Chat.Ixdetia.Plus10AcceptResponse { Success: true })
            {
                // Reloaded because a successful acceptance is expected to have created or linked
                // the profile.
                emailProfile = await _storage.FindById<EmailProfile>(normalizedEmail);
            }

            if (emailProfile?.MelneviaUserId == null)
                return new VerifyTokenResponse().WithError(Translator, sourcePayload, "TokenUserNotFound");
        }

        var melneviaProfile = await _storage.FindById<MelneviaUser>(emailProfile.MelneviaUserId);

        if (melneviaProfile?.Id == null)
            return new VerifyTokenResponse().WithError(Translator, sourcePayload, "TokenUserNotFound");

        // Creates a new auth token, registers it as a session bound to the sender's connection,
        // and returns the session's values rather than the raw token.
        var token = GenerateAuthenticationTokenWithClaimsAndUser(melneviaProfile.Id);
        var session = await _userSessions.AddSession(melneviaProfile.Id, token, ctx.TransportInfo.SenderConnectionId);

        return new VerifyTokenResponse
        {
            LoggedUserId = session.MelneviaUserId,
            DisplayName = melneviaProfile.Name,
            AuthToken = session.Token,
            Expires = session.Expires
        };
    }

    private async Task<UseTokenResponse> UseToken(IMelneviaServerContext context, UseTokenRequest request)
    {
        // Only a sender that is already authenticated can refresh a session.
        if(context.IsNotAuthenticated())
            return new UseTokenResponse().WithError(Translator, request, "NotAuthenticated");
        var sessions = _userSessions.GetSessions(context.MelneviaIdSender);

        // The session is refreshed only when one of the sender's sessions holds exactly the token
        // carried by this transport. Otherwise the request is rejected.
        foreach (var session in sessions)
        {
            if (session.Token == context.TransportInfo.Token)
            {
                await _userSessions.UpdateSession(context.TransportInfo);
                return new UseTokenResponse();
            }
        }

        return new UseTokenResponse().WithError(Translator, request, "NotAuthenticated");
    }

    private async Task<MelneviaUserPayload> GetProfile(IMelneviaServerContext context, UserEmail userEmail)
    {
        // Lower-cased to match the key used when profiles are stored.
        var email = userEmail.Email.ToLower();
        var email_profile = await _storage.FindById<EmailProfile>(email);
        // An unknown email returns an empty payload rather than an error.
        if (email_profile?.MelneviaUserId == null)
            return new Melnevia.Chat.Base.Server.Models.MelneviaUserPayload();
        var user_profile = await _storage.FindById<Melnevia.Chat.Abstraction.Models.Entities.MelneviaUser>(email_profile.MelneviaUserId);

        // D holds the found user. It may be null when the profile points at a user that no longer
        // exists.
        return new Melnevia.Chat.Base.Server.Models.MelneviaUserPayload()
        {
            D = user_profile
        };

    }

    public async Task<VerifyTokenResponse?> VerifyTokenHandler(IMelneviaServerContext ctx, VerifyToken arg)
    {

        // The checks run in a fixed order: code present, email present, email well-formed, profile
        // found. The first check that fails decides the error key.
        if (string.IsNullOrEmpty(arg.Code))
            return new VerifyTokenResponse().WithError(Translator, arg, "TokenNotValid");
 
        if (string.IsNullOrEmpty(arg.Email))
            return new VerifyTokenResponse().WithError(Translator, arg, "TokenEmptyEmail");

        // Lower-cased before validation and lookup, matching the casing used by SignIn.
        arg.Email = arg.Email.ToLower();

        if (!_emailValidator.IsEmailValid(arg.Email))
        {
            _logger.LogWarning("SignIn request received with invalid email address.");
            return new VerifyTokenResponse().WithError(Translator, arg, "TokenEmailNotValid");
        }

        EmailProfile? email_profile = await _storage.FindById<EmailProfile>(arg.Email);

        

        if (email_profile == null)
            return new VerifyTokenResponse().WithError(Translator, arg, "TokenUserNotFound");
            
        // Codes are stored only as hashes, so the submitted code is hashed the same way for
        // comparison.
        var rehash=QuickHash(arg.Code);

        // The match requires both the user id and the hash, so a valid code belonging to another
        // user cannot match.
        Token? token = _storage.Find<Token>(t => t.MelneviaUserId == email_profile.MelneviaUserId && t.Code == rehash).FirstOrDefault();

        if (token != null && token.Code != null && token.Code.Equals(rehash) && token.MelneviaUserId != null)
        {
            // An expired match returns TokenExpired, which is distinct from TokenNotValid for a
            // code that does not match at all.
            if (token.Expiration < DateTime.UtcNow)
                return new VerifyTokenResponse().WithError(Translator, arg, "TokenExpired");

            var melneviaUserId = email_profile.MelneviaUserId;
            string newAuthToken = GenerateAuthenticationTokenWithClaimsAndUser(melneviaUserId);
            var melneviaProfile = await _storage.FindById<Melnevia.Chat.Abstraction.Models.Entities.MelneviaUser>(melneviaUserId);
           

            var sess = await _userSessions.AddSession(melneviaUserId, newAuthToken, ctx.TransportInfo.SenderConnectionId);
    
            return new VerifyTokenResponse()
            {
                LoggedUserId = sess.MelneviaUserId,
                DisplayName = melneviaProfile.Name,
                AuthToken = sess.Token,
                Expires = sess.Expires
            

            };
            
        }

        return new VerifyTokenResponse().WithError(Translator, arg, "TokenNotValid");
    }

    private string GenerateAuthenticationTokenWithClaimsAndUser(string melneviaUserId)
    {
        // The token combines an id from IdProvider, a '/', and the user id. For example, id "k"
        // and user "u1" give "k/u1".
        return IdProvider.Get() + "/" + melneviaUserId;
    }

    /// <summary>
    /// Addresses in this list keep their unexpired earlier codes on a new SignIn, so several codes
    /// can be valid at once.
    /// </summary>
    private static string[] testers = ["android-tester@mail.example", "iphone-tester@mail.example"];
    

    public async Task<SignInResponse?> SignIn(IMelneviaServerContext ctx, SignInRequest sir)
    {
        if (string.IsNullOrEmpty(sir.Email))
        {
            return new SignInResponse() { State= SignInResponse.Status.Error }.WithError(Translator, sir, "SignInEmailNotProvided");
        }
        // Lower-cased so it matches the stored EmailProfile keys.
        sir.Email = sir.Email.ToLower();
        if (!_emailValidator.IsEmailValid(sir.Email))        {
            _logger.LogWarning("SignIn request received with invalid email address.");
            return new SignInResponse() { State = SignInResponse.Status.Error }.WithError(Translator, sir, "SignInEmailNotValid");
        }
        MelneviaUser? user = null;
        try
        {
            var email = await _storage.FindById<EmailProfile>(sir.Email);
            if (email != null && email.MelneviaUserId != null)
            {
                user = await _storage.FindById<MelneviaUser>(email.MelneviaUserId);
            }
            else
            {
                _logger.LogWarning("Found email without user " + sir.Email);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error while trying to find user by email.");
            // A storage failure gives SignInServerError, kept separate from SignInUserNotFound.
            return new SignInResponse() { State = SignInResponse.Status.Error }.WithError(Translator, sir, "SignInServerError");
        }

        if (user == null || user.Id == null)
            return new SignInResponse() { State = SignInResponse.Status.Error }.WithError(Translator, sir, "SignInUserNotFound");

        string token = CreateNumericToken();

        // Earlier codes are removed before the new one is inserted, so the new code is never
        // caught by this loop. For most users this leaves one valid code.
        var users_tokens = _storage.Find<Token>(token1 => token1.MelneviaUserId == user.Id);
        foreach (var item in users_tokens)
        {
            if (!string.IsNullOrEmpty(item.Id))
            {
                // For a tester address, a code is deleted only once it has expired; for any other
                // address, every earlier code is deleted.
                if (!testers.Contains(sir.Email) || item.Expiration <= DateTime.UtcNow)
                    await _storage.Delete<Token>(item.Id);
            }
        }
        // Stores only the hash of the plain code. The plain code goes out solely in the email
        // below.
        await InsertToken(_storage, token, user.Id);

        var emailSent = await _emailService.SendEmail(
            sir.Email, 
            Translator.ValueWithCulture(sir.Culture,"TokenEmailSubject"),
            Translator.ValueWithCulture(sir.Culture, "TokenEmailHeader"),
            Translator.ValueWithCulture(sir.Culture,"TokenEmailHtml"),
            token,_urlHandlerService.GenerateEmailRedirectTokenUrl(token)
        );

        // The code is already stored even when sending fails. In that case State is Error.
        return new SignInResponse() { State = emailSent?
            SignInResponse.Status.OK: 
            SignInResponse.Status.Error 
        };


    }

    private async Task InsertToken(IRepository storage, string token, string melneviaUserId)
    {
        await storage.Insert( 
            new Token() 
            { 
                Code = QuickHash(token), 
                MelneviaUserId = melneviaUserId, 
                Expiration = DateTime.UtcNow.AddMinutes(15) 
            }
        );
    }




    public static string CreateNumericToken()
    {
        // The upper bound of GetInt32 is exclusive, so values run from 100000000 to 999999998.
        // These always have nine digits, and D9 never has to pad.
        return RandomNumberGenerator.GetInt32(100_000_000, 999_999_999).ToString("D9");
    }


    public static string QuickHash(string input)
    {
        // Hashes the UTF-8 bytes with SHA-256 and returns 64 uppercase hex characters. The same
        // input always yields the same string, which makes the database equality match possible.
        byte[] bytes = SHA256.HashData(Encoding.UTF8.GetBytes(input));
        return Convert.ToHexString(bytes); ;
    }

}

/// <summary>
/// Abstracts Google ID token checking. SignInApp treats a null result the same as a thrown
/// exception.
/// </summary>
public interface IGoogleIdTokenValidator
{
    Task<(string Email, string? DisplayName)?> GetVerifiedInfoAsync(
        string idToken,
        IReadOnlyCollection<string> allowedAudiences,
        CancellationToken cancellationToken = default);
}
