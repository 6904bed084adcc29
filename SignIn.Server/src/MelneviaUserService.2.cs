/*
 * Reads and creates user records through the injected repository. Each email address is linked to
 * a user by an EmailProfile whose id is the address. A lookup by email therefore takes two reads:
 * first the profile by address, then the user by the id stored in it. Adding a contact is handed
 * to the contacts app, which runs under a context derived for the given user.
 */
using Contacts.Client.Payloads;
using Contacts.Server;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server.Abstractions;
using Melnevia.Chat.Base.Server.Models;

namespace SignIn.Server;

public class MelneviaUserService : IMelneviaUserService
{
    private readonly IRepository _storage;

    public MelneviaUserService(IRepository storage)
    {
        _storage = storage;
    }

    public async Task<MelneviaUserPayload> GetProfile(IMelneviaServerContext context, string melneviaId)
    {
        var melneviaUserById = await _storage.FindById<MelneviaUser>(melneviaId);

        return new MelneviaUserPayload() { D = melneviaUserById };
    }

    public async Task UpdatePublicKey(IMelneviaServerContext context, string melneviaId, string rsaKey)
    {
        var melneviaUserById = await _storage.FindById<MelneviaUser>(melneviaId);
        melneviaUserById.PublicKey = rsaKey;

        await _storage.Update(melneviaUserById);
    }

    public async Task<MelneviaUserPayload?> GetProfileByEmail(IMelneviaServerContext context, string email)
    {
        var existingUserByEmail = await _storage.FindById<EmailProfile>(email);

        if (existingUserByEmail != null)
        {
            // The user id comes from the profile found by address and is taken as non-null here.
            var melneviaUserById = await _storage.FindById<MelneviaUser>(existingUserByEmail.MelneviaUserId!);

            return new MelneviaUserPayload() { D = melneviaUserById };
        }

        return null;
    }

    public async Task<MelneviaUser> AddMelneviaUser(string email, string name)
    {
        // The user is inserted first because its Id, taken from the object Insert returns, becomes
        // the profile's MelneviaUserId.
        var user = await _storage.Insert(new MelneviaUser() { Name = name });

        // The address is stored as given. SignInApp looks profiles up by the lowercased address,
        // so a mixed-case address stored here would not match those lookups.
        await _storage.Insert(
            new EmailProfile()
            {
                Id = email,
                MelneviaUserId = user.Id,
            }
        );

        return user;
    }

    public async Task AddContact(
        IMelneviaServerContext melneviaServerContext,
        string userMelneviaId,
        MelneviaUser userToAddToContact
    )
    {
        // The request runs in a context for userMelneviaId, so the contact is added on that user's
        // behalf.
        var derivedUserContext = melneviaServerContext.GetForUser(userMelneviaId);

        await derivedUserContext.Run<ContactsApp>(
            nameof(ContactsApp.AddContact),
            new AddContactRequest() { UserId = userMelneviaId, Contact = userToAddToContact }
        );
    }
}
