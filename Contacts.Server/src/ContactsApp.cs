/*
 * Serves a per-user address book and contact discovery through the chat server's action handlers.
 * ServerOnInit registers four handlers, and each one first throws if the caller is not
 * authenticated. The address book handlers scope application storage to the sender and this app's
 * Id, then read the "address-book" entry, falling back to an empty book. The discovery handlers
 * query stored email profiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Contacts.Client.Payloads;
using Contacts.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.Server;
using Contacts.Client;

namespace Contacts.Server;

public class ContactsApp: BaseServerApp
{
    protected override Task ServerOnInit()
    {
        AddAction<AddContactRequest>(AddContact);
        AddAction<GetExistingUsersRequest, GetExistingUsersResponse>(GetExistingUsers);
        AddAction<LetsConnectRequest, LetsConnectResponse>(AddFriend);
        AddAction<AddressBookResponse>(ListContacts);

        return Task.CompletedTask;
    }

    public async Task<AddressBookResponse>  ListContacts(IMelneviaServerContext context)
    {
        if (context.IsNotAuthenticated())
        {
            throw new Exception("Not authenticated");
        }
        
        // Storage must be initialised for this sender and app before ApplicationStorage is read,
        // so the book returned belongs to the caller.
        context.InitApplicationStorage(context.MelneviaIdSender, base.Id);
        AddressBook addressBook = await context.ApplicationStorage.Get<AddressBook>("address-book") ?? new AddressBook();
        return new AddressBookResponse
        {
            D = addressBook
        };
    }

    private async Task<LetsConnectResponse> AddFriend(IMelneviaServerContext ctx, LetsConnectRequest request)
    {
        if (ctx.IsNotAuthenticated())
        {
            throw new Exception("Not authenticated");
        }
        LetsConnectResponse response = new LetsConnectResponse();

        // The request's email is matched against EmailProfile.Id. When nothing matches, the same
        // empty response comes back as on success, so callers cannot tell whether a question was
        // sent.
        var u =  ctx.Repository.Find<EmailProfile>(ep => ep.Id == request.Email).FirstOrDefault();
        if (u is null)
            return response;
        await ctx.Comms.Send(new LetsBeFriendsQuestion
        {
            From = ctx.User,
        }, u.MelneviaUserId);

        return response;
    }
    
    private Task<GetExistingUsersResponse> GetExistingUsers(IMelneviaServerContext arg, GetExistingUsersRequest request)
    {
        if (arg.IsNotAuthenticated())
        {
            throw new Exception("Not authenticated");
        }

        List<string> emails = request?.D ?? [];
        
        GetExistingUsersResponse response = new GetExistingUsersResponse()
        {
            D = []
        };
        
        // Emails are looked up ten at a time, so 23 emails give batches starting at 0, 10 and 20,
        // of sizes 10, 10 and 3.
        const int batchSize = 10;
        for (int i = 0; i < emails.Count; i += batchSize)
        {
            List<string>? batchElements = emails.Skip(i).Take(batchSize).ToList();
            if (batchElements is {Count: > 0})
            {
                List<EmailProfile>? matchingUsers = arg.Repository.Find<EmailProfile>(ep => batchElements.Contains(ep.Id));
                if (matchingUsers is {Count: > 0})
                {
                    // Profile Ids are the emails themselves, so the response lists the submitted
                    // emails that belong to registered users.
                    response.D.AddRange(matchingUsers.Select(up => up.Id));
                }
            }
        }
        return Task.FromResult(response);
    }

    public async Task AddContact(IMelneviaServerContext context, AddContactRequest request)
    {
        if (context.IsNotAuthenticated())
        {
            throw new Exception("Not authenticated");
        }
        context.InitApplicationStorage(context.MelneviaIdSender, base.Id);
        AddressBook addressBook = await context.ApplicationStorage.Get<AddressBook>("address-book") ?? new AddressBook();
        // The contact is appended without checking for an existing Id, and then the whole book is
        // written back.
        addressBook.Persons.Add(new Contact
        {
            DisplayName = request.Contact.Name,
            Id = request.Contact.Id,
        });
        await context.ApplicationStorage.Store(addressBook);
    }
}
