/*
 * Serves a contacts feature. ServerOnInit registers four handlers, and each one throws if the
 * caller is not authenticated. ListContacts and AddContact bind application storage to the sender
 * and this app, then read the "address-book" entry; a missing entry counts as an empty book.
 * AddContact appends one contact and stores the book back. GetExistingUsers reports which
 * submitted ids match EmailProfile records, and AddFriend sends a friendship question to the
 * profile whose id equals the given email.
 */
using Contacts.Model;
using Contacts.Client.Payloads;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;

namespace Contacts.Server;

public class ContactsApp : BaseServerApp
{
    public ContactsApp() : base((ITranslator)null)
    {
    }

    /// <summary>
    /// Handlers are reachable only after these registrations; the type arguments give the request
    /// and response payloads each action exchanges.
    /// </summary>
    protected override Task ServerOnInit()
    {
        AddAction<AddContactRequest>(AddContact);
        AddAction<GetExistingUsersRequest, GetExistingUsersResponse>(GetExistingUsers);
        AddAction<LetsConnectRequest, LetsConnectResponse>(AddFriend);
        AddAction<AddressBookResponse>(ListContacts);
        return Task.CompletedTask;
    }

    public async Task<AddressBookResponse> ListContacts(IMelneviaServerContext context)
    {
        if (context.IsNotAuthenticated())
            throw new Exception("Not authenticated");
        // This must come before any ApplicationStorage access, so that reads land in the sender's
        // storage for this app.
        context.InitApplicationStorage(context.MelneviaIdSender, Id);
        var addressBook = await context.ApplicationStorage.Get<AddressBook>("address-book") ?? new AddressBook();
        
        var response = new AddressBookResponse
        {
            D = addressBook
        };
        return response;
    }


    private async Task<LetsConnectResponse> AddFriend(IMelneviaServerContext ctx, LetsConnectRequest arg2)
    {
        if (ctx.IsNotAuthenticated())
            throw new Exception("Not authenticated");
        var response = new LetsConnectResponse();
        var userProfile = ctx.Repository.Find<EmailProfile>(ep => ep.Id == arg2.Email).FirstOrDefault();
        // An unknown email gets the same empty response as a successful send.
        if (userProfile is null)
            return response;
        await ctx.Comms.Send(new LetsBeFriendsQuestion { From = ctx.User }, userProfile.Id);

        return response;
    }

    private Task<GetExistingUsersResponse> GetExistingUsers(IMelneviaServerContext arg, GetExistingUsersRequest request)
    {
        if (arg.IsNotAuthenticated())
            throw new Exception("Not authenticated");
        // A null request or null list is treated as empty, which yields an empty D.
        var elements = request?.D ?? [];
        var response = new GetExistingUsersResponse
        {
            D = []
        };
        // Ids are queried ten at a time; for 25 ids the loop runs at i = 0, 10 and 20, taking 10,
        // 10 and 5.
        int batchSize = 10;

        for (int i = 0; i < elements.Count; i += batchSize)
        {
            List<string> batchElements = elements.Skip(i).Take(batchSize).ToList();

            if (batchElements is not null && batchElements.Any())
            {
                List<EmailProfile> matchedProfiles = arg.Repository.Find<EmailProfile>(ep => batchElements.Contains(ep.Id));

                if (matchedProfiles is not null && matchedProfiles.Any())
                {
                    response.D.AddRange(matchedProfiles.Select(up => up.Id));
                }
            }
        }

        return Task.FromResult(response);
    }

    public async Task AddContact(IMelneviaServerContext arg1, AddContactRequest arg2)
    {
        if (arg1.IsNotAuthenticated())
            throw new Exception("Not authenticated");
        arg1.InitApplicationStorage(arg1.MelneviaIdSender, Id);
        var addressBook = await arg1.ApplicationStorage.Get<AddressBook>("address-book") ?? new AddressBook();
        // Nothing checks for duplicates, so adding an existing Id creates a second entry.
        addressBook.Persons.Add(new Contact
        {
            DisplayName = arg2.Contact.Name,
            Id = arg2.Contact.Id
        });
        // Writes the whole book back, so the new contact persists only once this completes.
        await arg1.ApplicationStorage.Store(addressBook);
    }
}
