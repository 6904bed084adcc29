/*
 * Runs the contacts app on the client and keeps one merged contact list in device storage. The
 * handlers registered in OnInit serve the requests. MelneviaMain answers from the stored cache
 * only while it is under a day old, and otherwise reports refreshNeeded. RefreshContactsCache
 * rebuilds the cache by merging the previous cache, the device phone book and, for signed-in
 * users, the server-side address book. SaveContact edits the cache in place. Both phone-book reads
 * check permission through IContactsProvider first, and every cache read and write uses the one
 * entry under ContactsList.ContactsListId.
 */
using Contacts.Client.Common;
using Contacts.Client.Payloads;
using Contacts.Model;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Base.I18N;

namespace Contacts.Client;

/// <summary>
/// The dependencies come from the container, where ContactsAppIoCHelper registers this app and the
/// chosen IContactsProvider.
/// </summary>
public class ContactsApp(ITranslator<T> translator, IContactsProvider contactsProvider, ICultureManager cultureManager, IDialogService dialogService, ILogger<ContactsApp> logger) : BaseFatClientApp(translator)
{
    private readonly IContactsProvider _contactsProvider = contactsProvider;
    private readonly ICultureManager _cultureManager = cultureManager;
    private readonly IDialogService _dialogService = dialogService;
    private readonly ILogger<ContactsApp> _logger = logger;
    /// <summary>
    /// Starts true and only ToggleUtility flips it; IsUtility reports the current value for this
    /// instance.
    /// </summary>
    private bool isUtility = true;

    public override bool IsUtility => isUtility;
    public override string SVGIcon => """
                                     <path fill="currentColor" d="M5.5 0c-.51 0-.95.35-1.22.88c.45.54.72 1.28.72 2.13c0 .29-.03.55-.09.81c.19.11.38.19.59.19c.83 0 1.5-.9 1.5-2s-.67-2-1.5-2zm-3 1C1.67 1 1 1.9 1 3s.67 2 1.5 2S4 4.1 4 3s-.67-2-1.5-2zm4.75 3.16c-.43.51-1.02.82-1.69.84c.27.38.44.84.44 1.34V7h2V5.34c0-.52-.31-.97-.75-1.19zm-6.5 1C.31 5.38 0 5.83 0 6.35v1.66h5V6.35c0-.52-.31-.97-.75-1.19C3.8 5.69 3.19 6 2.5 6S1.2 5.68.75 5.16z"/>
                                     """;

    protected override Task OnInit()
    {
        AddAction<ContactListResponse>(MelneviaMain);
        // GetDeviceContacts names this handler as the target of its yes/no dialog.
        AddAction<ContactListResponse>(AllowedToTakeContacts);
        AddAction<GetContactsResponse>(ListServerSideAddressBook);
        AddAction<ContactsListPayload>(GetContacts);
        AddAction<DeviceContactsListResponse>(RefreshDeviceContacts);
        AddAction<ContactListResponse>(RefreshContactsCache);
        AddAction<BasePayload>(ToggleUtility);
        AddAction<EditContactRequest, EditContactResponse>(SaveContact);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Asks only when permission is not already granted. A refusal returns "rejected". A grant does
    /// not read the phone book; it only returns what MelneviaMain finds in the cache.
    /// </summary>
    public async Task<ContactListResponse> AllowedToTakeContacts(IFatClientContext arg)
    {
        // Request runs only when reading is not yet allowed. If it returns false, the handler
        // stops with the rejected error and never looks at the cache.
        if (!await _contactsProvider.IsReadingAllowed())
        {
            if (!await _contactsProvider.Request())
            {
                return new ContactListResponse().WithError(Translator, _cultureManager.Current, "rejected");
            }
        }

        return await MelneviaMain(arg);
    }

    /// <summary>
    /// Flattens MelneviaMain's result. On the "refreshNeeded" path DeviceContacts is empty, so D is an
    /// empty list.
    /// </summary>
    public async Task<ContactsListPayload?> GetContacts(IFatClientContext context)
    {
        var contacts = await MelneviaMain(context);

        return new ContactsListPayload()
        {
            D = contacts.All()
        };
    }
    
    public async Task<ContactListResponse> MelneviaMain(IFatClientContext context)
    {
        // A null result falls through to the refreshNeeded error below.
        var cachedContacts = await GetDeviceStorageContacts(context);
        
        // Use cached contacts only if they were updated within the last day
        if (cachedContacts != null && cachedContacts.LastUpdated > DateTime.UtcNow.AddDays(-1))
        {
            // Example: a cache whose LastUpdated is 23 hours old passes the one-day check and is
            // returned here. One that is 25 hours old, or has no LastUpdated (a null compares
            // false), gets refreshNeeded instead. The cutoff is measured in UTC.
            _logger.LogInformation("Using cached contacts from device storage for user {UserId}", context.User?.Id ?? "unknown");
            // Only DeviceContacts is filled here, while PhoneBook and RemoteList stay empty.
            return new ContactListResponse() 
            { 
                DeviceContacts = cachedContacts
            };
        }
        
        // No recent cached contacts available
        return new ContactListResponse()
            .WithError(Translator, _cultureManager.Current, "refreshNeeded");
    }

    public async Task<ContactListResponse> RefreshContactsCache(IFatClientContext context)
    {
        // This check comes first, so without permission nothing is downloaded from the server and
        // the cache is not rewritten.
        if(!await _contactsProvider.IsReadingAllowed())
        {
            return new ContactListResponse().WithError(Translator, _cultureManager.Current, "noAccess");
        }

        var result = new ContactListResponse();

        // A signed-out user gets an empty RemoteList that is never touched.
        if (context.Client.IsSignedIn)
        {
            var userContacts = await GetServerSideContacts(context);
            result.RemoteList.D.AddRange(userContacts);
            result.RemoteList.Touch();
        }

        // The previous cache goes into DeviceContacts so that earlier edits, such as
        // SaveContact's, are kept. All() starts from this list, so its entries are the base into
        // which phone-book and remote entries with the same Id are merged.
        var previousCache = await GetDeviceStorageContacts(context);
        result.DeviceContacts.D.AddRange(previousCache?.D ?? new List<Contacts.Model.Contact>());
        result.DeviceContacts.Touch();
        
        var deviceContacts = await GetDeviceContacts(context);
        // Saving comes after this check, so if it throws, the stored cache is left as it was.
        deviceContacts.ThrowIfError(Translator);
        
        result.PhoneBook.D.AddRange(deviceContacts?.D ?? new List<Contacts.Model.Contact>());
        result.PhoneBook.Touch();

        // Save the complete cached list with timestamps
        var completeList = result.All();
        completeList.Touch(); // Set timestamp for when this was cached

        // Overwrites the single cached entry. The returned result still carries the three separate
        // lists, not the merged one.
        await SaveCachedCompleteList(context, completeList);

        return result;
    }

    public async Task<DeviceContactsListResponse> GetDeviceContacts(IFatClientContext context)
    {
        _logger.LogInformation("Checking if reading contacts from device is allowed for user {UserId}", context.User?.Id ?? "unknown");
        if (!await _contactsProvider.IsReadingAllowed())
        {
            // Without permission, this only opens a yes/no dialog and returns a response with no
            // error set, which callers see the same as an empty phone book.
            _dialogService.YesNo(Translator["canIAskForContacts"], Id, nameof(AllowedToTakeContacts));
            return new DeviceContactsListResponse();
        }

        _logger.LogInformation("Reading contacts from device is allowed for user {UserId}", context.User?.Id ?? "unknown");

        _logger.LogInformation("Getting contacts from device provider for user {UserId}", context.User?.Id ?? "unknown");
        // A null result from the provider becomes an empty list.
        var contacts = await _contactsProvider.GetAllContacts() ?? new();
        _logger.LogInformation("Got {Count} contacts from device provider for user {UserId}", contacts.Count, context.User?.Id ?? "unknown");

        return new DeviceContactsListResponse() { D = contacts };
    }

    public async Task<DeviceContactsListResponse> RefreshDeviceContacts(IFatClientContext context)
    {
        _logger.LogInformation("RefreshDeviceContacts called for user {UserId}", context.User?.Id ?? "unknown");
        
        // Unlike GetDeviceContacts, a missing permission here returns the noAccess error and shows
        // no dialog.
        if (!await _contactsProvider.IsReadingAllowed())
        {
            _logger.LogWarning("Permission not granted to read contacts for user {UserId}", context.User?.Id ?? "unknown");
            return new DeviceContactsListResponse().WithError(Translator, _cultureManager.Current, "noAccess");
        }

        _logger.LogInformation("Fetching contacts from device provider for user {UserId}", context.User?.Id ?? "unknown");
        var contacts = await _contactsProvider.GetAllContacts() ?? new();
        _logger.LogInformation("Fetched {Count} contacts from device provider for user {UserId}", contacts.Count, context.User?.Id ?? "unknown");

        return new DeviceContactsListResponse() { D = contacts };
    }

    /// <summary>
    /// A null result is handled by each caller in its own way: MelneviaMain reports refreshNeeded,
    /// RefreshContactsCache uses an empty list and SaveContact starts a new list.
    /// </summary>
    private async Task<ContactsList?> GetDeviceStorageContacts(IFatClientContext context)
    {
        var deviceStorage = context.DeviceStorage;
        
        _logger.LogInformation("Getting contacts from device storage");
        return await deviceStorage.Get<ContactsList>(ContactsList.ContactsListId);
    }

    private async Task SaveCachedCompleteList(IFatClientContext context, ContactsList contacts)
    {
        var deviceStorage = context.DeviceStorage;

        // Without device storage the save is skipped, and the caller is not told.
        if (deviceStorage != null)
        {
            contacts.Id = ContactsList.ContactsListId;
            await deviceStorage.Store(contacts);
        }
    }


    private async Task<List<Contacts.Model.Contact>?> GetServerSideContacts(IFatClientContext context)
    {
        _logger.LogInformation("User is signed in, downloading server side address book");

        // Reuses the public handler, so a missing ApplicationStorage comes back as its
        // failedToGetContacts error and is raised at ThrowIfError.
        var userContacts = await ListServerSideAddressBook(context);

        userContacts.ThrowIfError(Translator);

        // A null ContactsList becomes an empty list, so the AddRange in RefreshContactsCache never
        // receives null.
        return userContacts.ContactsList ?? new List<Contacts.Model.Contact>();
    }

    // Server side address book as contacts

    public async Task<GetContactsResponse> ListServerSideAddressBook(IFatClientContext ctx)
    {
        // Checked first because the lookup below dereferences ApplicationStorage.
        if (ctx.ApplicationStorage == null)
        {
            return new GetContactsResponse().WithError(Translator, _cultureManager.Current, "failedToGetContacts");
        }

        // The address book is read from the fixed key "address-book", and its Persons become the
        // contact list. A user with none yet has an empty one, as the server reads it.
        var addressBook = await ctx.ApplicationStorage.Get<AddressBook>("address-book") ?? new AddressBook();

        var contactsResponse = new GetContactsResponse();
        contactsResponse.ContactsList = addressBook.Persons;

        return contactsResponse;
    }

    /// <summary>
    /// Puts the edited contact in the device cache in place of the one with its id, so the next
    /// RefreshContactsCache merges from the edited copy.
    /// </summary>
    public async Task<EditContactResponse> SaveContact(IFatClientContext ctx, EditContactRequest request)
    {
        var contact = request.Contact;
        var cached = await GetDeviceStorageContacts(ctx) ?? new ContactsList();

        // An edit with a blank Id removes nothing and is appended as a new entry. Otherwise every
        // cached entry with that Id is replaced by this single copy.
        cached.D.RemoveAll(c => !string.IsNullOrWhiteSpace(contact.Id) && c.Id == contact.Id);
        cached.D.Add(contact);
        cached.Touch();
        // The whole stored list is replaced, under the fixed cache Id.
        await SaveCachedCompleteList(ctx, cached);

        return new EditContactResponse { D = contact };
    }

    // Utilities

    public async Task<BasePayload> ToggleUtility(IFatClientContext ctx)
    {
        // Flips the flag for this app instance and returns an empty payload.
        isUtility = !isUtility;
        return new();
    }

}
