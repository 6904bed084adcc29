/*
 * Runs email-code sign-in as a server app with four registered actions. SignIn checks the address
 * and finds the user through its EmailProfile. It then deletes the user's earlier codes, stores
 * the SHA-256 hash of a fresh nine-digit code and emails the plain code. VerifyTokenHandler hashes
 * the submitted code, matches it against this user's stored hashes, checks expiry and opens a
 * session whose token goes back to the client. UseToken later confirms that the caller's transport
 * token belongs to one of the sender's sessions.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Constants;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.ModelValidation;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Base.Server.Abstractions;
using Melnevia.Chat.Base.Server.Models;
using SignIn.Model;

namespace SignIn.Server;

public class SignInApp : BaseServerApp
{
    private readonly IEmailService _emailService;
    private readonly IEmailValidator _emailValidator;
    private readonly IUserSessions _userSessions;
    private readonly ILogger<SignInApp> _logger;
    private readonly IRepository _storage;
    private readonly ITranslator<LocalizedStrings> _translator;
    private readonly UrlHandlerService _urlHandlerService;

    public SignInApp(
        ILogger<SignInApp> logger,
        IRepository storage,
        IEmailService emailService,
        UrlHandlerService urlHandlerService,
        ITranslator<LocalizedStrings> translator,
        IEmailValidator emailValidator,
        IUserSessions userSessions
    )
        : base(translator)
    {
        _logger = logger;
        _storage = storage;
        _emailService = emailService;
        _urlHandlerService = urlHandlerService;
        // The same translator is also passed to the base class; SignIn uses the base Translator,
        // while the other handlers use this field.
        _translator = translator;
        _emailValidator = emailValidator;
        _userSessions = userSessions;
    }

    protected override Task ServerOnInit()
    {
        // Each call binds a request payload type to the handler that answers it with the given
        // response type.
        AddAction<SignInRequest, SignInResponse>(SignIn);
        AddAction<VerifyToken, VerifyTokenResponse>(VerifyTokenHandler);
        AddAction<UseTokenRequest, UseTokenResponse>(UseToken);
        AddAction<UserEmail, MelneviaUserPayload>(GetProfile);

        return Task.CompletedTask;
    }

    private async Task<UseTokenResponse> UseToken(
        IMelneviaServerContext context,
        UseTokenRequest arg2
    )
    {
        // An unauthenticated context is rejected before any sessions are read, because
        // MelneviaIdSender is the key for the session lookup.
        if (context.IsNotAuthenticated())
            return new UseTokenResponse().WithError(_translator, arg2, nameof(LocalizedStrings.NotAuthenticated));

        var sessions = _userSessions.GetSessions(context.MelneviaIdSender);

        foreach (var session in sessions)
        {
            // A session counts only if its token equals the token the caller is connected with;
            // the sender id alone is not enough.
            if (session.Token == context.TransportInfo.Token)
            {
                // Refreshes the matching session from the current transport info, then returns a
                // response with no error.
                await _userSessions.UpdateSession(context.TransportInfo);

                return new UseTokenResponse();
            }
        }

        return new UseTokenResponse().WithError(_translator, arg2, nameof(LocalizedStrings.NotAuthenticated));
    }

    private async Task<MelneviaUserPayload?> GetProfile(
        IMelneviaServerContext context,
        UserEmail userEmail
    )
    {
        // The address is lowercased to match the keys that SignIn and VerifyTokenHandler also look
        // up.
        var email = userEmail.Email.ToLower();
        var existingUserByEmail = await _storage.FindById<EmailProfile>(email);

        // An address without a profile gives null rather than an error payload.
        if (existingUserByEmail == null)
            return null;

        var melneviaUserById = await _storage.FindById<MelneviaUser>(existingUserByEmail.MelneviaUserId);

        return new MelneviaUserPayload() { D = melneviaUserById };
    }

    public async Task<VerifyTokenResponse> VerifyTokenHandler(
        IMelneviaServerContext ctx,
        VerifyToken arg
    )
    {
        // Checks run from cheapest to most costly: the code and email must be present, then the
        // email format is checked, then the profile is read, then the token is queried.
        if (string.IsNullOrEmpty(arg.Code))
            return new VerifyTokenResponse().WithError(_translator, arg, nameof(LocalizedStrings.TokenNotValid));

        if (string.IsNullOrEmpty(arg.Email))
            return new VerifyTokenResponse().WithError(_translator, arg, nameof(LocalizedStrings.TokenEmptyEmail));

        arg.Email = arg.Email.ToLower();

        if (!_emailValidator.IsEmailValid(arg.Email))
        {
            _logger.LogWarning("SignIn request received with invalid email address.");

            return new VerifyTokenResponse().WithError(
                _translator,
                arg,
                nameof(LocalizedStrings.TokenEmailNotValid)
            );
        }

        var emailProfile = await _storage.FindById<EmailProfile>(arg.Email);

        if (emailProfile == null)
            return new VerifyTokenResponse().WithError(
                _translator,
                arg,
                nameof(LocalizedStrings.TokenUserNotFound)
            );

        // Only hashes are stored, so the submitted code is hashed exactly as InsertToken hashed
        // it. For example, "123456789" is compared by its 64-character hex digest.
        var rehash = QuickHash(arg.Code);

        // The query is limited to this user, so a valid code issued to another user does not
        // match.
        var token = _storage
            .Find<Token>(t =>
                t.MelneviaUserId == emailProfile.MelneviaUserId && t.Code == rehash
            )
            .FirstOrDefault();

        if (
            token != null
            && token.Code != null
            && token.Code.Equals(rehash)
            && token.MelneviaUserId != null
        )
        {
            // A code that matches but has expired gets TokenExpired rather than TokenNotValid.
            if (token.Expiration < DateTime.UtcNow)
                return new VerifyTokenResponse().WithError(
                    _translator,
                    arg,
                    nameof(LocalizedStrings.TokenExpired)
                );

            string userId = emailProfile.MelneviaUserId!;

            // The new token is an id from IdProvider.Get() joined to the user id with a slash, so
            // user "u42" gets "{id}/u42".
            var newToken = GenerateAuthenticationTokenWithClaimsAndUser(userId);

            var melneviaProfile = await _storage.FindById<MelneviaUser>(userId);

            // The session is tied to the caller's connection id. The response returns the
            // session's token and expiry.
            var userSession = await _userSessions.AddSession(
                userId,
                newToken,
                ctx.TransportInfo.SenderConnectionId
            );

            return new VerifyTokenResponse()
            {
                LoggedUserId = userSession.MelneviaUserId,
                DisplayName = melneviaProfile.Name,
                AuthToken = userSession.Token,
                Expires = userSession.Expires,
            };
        }

        // Reached when no stored hash matches the code for this user.
        return new VerifyTokenResponse().WithError(_translator, arg, nameof(LocalizedStrings.TokenNotValid));
    }

    private string GenerateAuthenticationTokenWithClaimsAndUser(string melneviaUserId) =>
        $"{IdProvider.Get()}/{melneviaUserId}";

    // The email addresses that are being used as testers, whose unexpired
    // tokens are not removed when a new token is requested.
    private static string[] testers =
    [
        "android-tester@testers.example",
        "iphone-tester@testers.example",
    ];

    public async Task<SignInResponse> SignIn(IMelneviaServerContext ctx, SignInRequest sir)
    {
        // Errors here also set State to Error, so a client can read the status without inspecting
        // the error.
        if (string.IsNullOrEmpty(sir.Email))
            return new SignInResponse() { State = SignInResponse.Status.Error }.WithError(
                Translator,
                sir,
                nameof(LocalizedStrings.SignInEmailNotProvided)
            );

        sir.Email = sir.Email.ToLower();

        if (!_emailValidator.IsEmailValid(sir.Email))
        {
            _logger.LogWarning("SignIn request received with invalid email address.");

            return new SignInResponse() { State = SignInResponse.Status.Error }.WithError(
                Translator,
                sir,
                nameof(LocalizedStrings.SignInEmailNotValid)
            );
        }

        MelneviaUser? user = null;
        // Repository failures are logged and returned as SignInServerError instead of propagating.
        try
        {
            var emailProfile = await _storage.FindById<EmailProfile>(sir.Email);
            // A profile without a user id leaves user null, which falls through to
            // SignInUserNotFound below.
            if (emailProfile is { MelneviaUserId: not null })
                user = await _storage.FindById<MelneviaUser>(emailProfile.MelneviaUserId);
            else
                _logger.LogWarning("Found email without user " + sir.Email);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error while trying to find user by email.");

            return new SignInResponse() { State = SignInResponse.Status.Error }.WithError(
                Translator,
                sir,
                nameof(LocalizedStrings.SignInServerError)
            );
        }

        if (user == null || user.Id == null)
            return new SignInResponse() { State = SignInResponse.Status.Error }.WithError(
                Translator,
                sir,
                nameof(LocalizedStrings.SignInUserNotFound)
            );

        // The new code is stored only after the delete loop, so the loop never removes its hash.
        var token = CreateNumericToken();
        var oldTokens = _storage.Find<Token>(token1 => token1.MelneviaUserId == user.Id);

        // Every earlier code for this user is deleted, so only the newest emailed code verifies.
        // The exception is a tester address, which keeps codes whose Expiration is still in the
        // future.
        foreach (var oldToken in oldTokens)
        {
            // Entries without an id cannot be deleted by id, so they are skipped.
            if (string.IsNullOrEmpty(oldToken.Id))
                continue;

            if (testers.Contains(sir.Email))
            {
                if (oldToken.Expiration > DateTime.UtcNow)
                {
                    continue;
                }
            }

            await _storage.Delete<Token>(oldToken.Id);
        }

        await InsertToken(_storage, token, user.Id);

        // The email carries the plain code and a redirect URL built from it. Its subject, header
        // and body are localized for the request's culture.
        var r = await _emailService.SendEmail(
            sir.Email,
            _translator.ValueWithCulture(sir.Culture, nameof(LocalizedStrings.TokenEmailSubject)),
            _translator.ValueWithCulture(sir.Culture, nameof(LocalizedStrings.TokenEmailHeader)),
            _translator.ValueWithCulture(sir.Culture, nameof(LocalizedStrings.TokenEmailHtml)),
            token,
            _urlHandlerService.GenerateEmailRedirectTokenUrl(token)
        );

        // State reports only whether the email was sent; the hashed code is stored either way.
        return new SignInResponse()
        {
            State = r ? SignInResponse.Status.Ok : SignInResponse.Status.Error,
        };
    }

    private async Task InsertToken(IRepository storage, string token, string melneviaUserId)
    {
        await storage.Insert(
            new Token() { Code = QuickHash(token), MelneviaUserId = melneviaUserId }
        );
    }

    /// <summary>
    /// GetInt32 excludes its upper bound, so the range 100,000,000 to 999,999,998 always yields
    /// nine digits and "D9" never pads; 123456789 becomes "123456789".
    /// </summary>
    public static string CreateNumericToken()
    {
        var token = RandomNumberGenerator.GetInt32(100_000_000, 999_999_999).ToString("D9");

        return token;
    }

    /// <summary>
    /// Returns the uppercase hex of the SHA-256 of the UTF-8 bytes, 64 characters long. Codes are
    /// hashed with this function both when stored and when verified, so changing it makes every
    /// outstanding code fail to match.
    /// </summary>
    public static string QuickHash(string input)
    {
        byte[] inputBytes = Encoding.UTF8.GetBytes(input);
        byte[] hashBytes = SHA256.HashData(inputBytes);

        return Convert.ToHexString(hashBytes);
    }
}
