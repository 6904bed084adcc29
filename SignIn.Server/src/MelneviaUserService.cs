/*
 * Users live as MelneviaUser records, reached either by user id or through an EmailProfile whose
 * id is the email address and which holds the user id. AddMelneviaUser inserts the user first so
 * that its returned Id can be stored in the new EmailProfile. EnsureFeedUser pairs a feed user
 * with an AppFeedEntity in the same way. AddContact hands the work to the contacts app under the
 * given user's context.
 */
using Contacts.Client.Payloads;
using Contacts.Server;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server.Abstractions;
using Melnevia.Chat.Base.Server.Models;

namespace SignIn.Server;

/// <summary>
/// Reads and writes MelneviaUser, EmailProfile and AppFeedEntity records through IRepository.
/// </summary>
public class MelneviaUserService(IRepository storage) : IMelneviaUserService
{
    private readonly IRepository _storage = storage;

    public async Task<MelneviaUserPayload?> GetProfile(IMelneviaServerContext context, string melneviaId)
    {
        // A missing id still yields a payload, with D null, whereas GetProfileByEmail returns null
        // itself when no EmailProfile matches.
        var response = await _storage.FindById<MelneviaUser>(melneviaId);
        return new MelneviaUserPayload() { D = response };
    }

    public async Task UpdatePublicKey(IMelneviaServerContext context, string melneviaId, string rsaKey)
    {
        var response = await _storage.FindById<MelneviaUser>(melneviaId);
        response.PublicKey = rsaKey;
        await _storage.Update(response);
    }

    public async Task<MelneviaUserPayload?> GetProfileByEmail(IMelneviaServerContext context, string email)
    {
        var emailProfile = await _storage.FindById<EmailProfile>(email);

        if (emailProfile is not null)
        {
            var response = await _storage.FindById<MelneviaUser>(emailProfile.MelneviaUserId);
            return new MelneviaUserPayload() { D = response };
        }

        return null;
    }

    public async Task<MelneviaUser> AddMelneviaUser(string email, string name)
    {
        var user = await _storage.Insert(new MelneviaUser() { Name = name });

        await _storage.Insert(new EmailProfile() { Id = email, MelneviaUserId = user.Id });

        return user;
    }

    public async Task EnsureFeedUser(string feedUserId, string displayName)
    {
        // Both inserts happen only when no user has this id, so calling again for an existing feed
        // user adds nothing.
        var existing = await _storage.FindById<MelneviaUser>(feedUserId);
        if (existing is null)
        {
            await _storage.Insert(new MelneviaUser { Id = feedUserId, Name = displayName });
            // Example: "feed-news" gives the AppFeedEntity id "news", while an id without the
            // prefix is used unchanged.
            var appFeedId = feedUserId.StartsWith("feed-")
                ? feedUserId.Substring("feed-".Length)
                : feedUserId;
            await _storage.Insert(new AppFeedEntity { Id = appFeedId, FeedUserId = feedUserId });
        }
    }

    public async Task AddContact(IMelneviaServerContext melneviaServerContext, string userMelneviaId, MelneviaUser userToAddToContact)
    {
        // The call runs in the context obtained for userMelneviaId, and the request carries that
        // same id as UserId.
        await melneviaServerContext
            .GetForUser(userMelneviaId)
            .Run<ContactsApp>(
                nameof(ContactsApp.AddContact),
                new AddContactRequest
                {
                    UserId = userMelneviaId,
                    Contact = userToAddToContact
                }
            );
    }
}
