/*
 * Runs a utility chat app that serves contacts from a device-side cache and rebuilds that cache on
 * demand. MelneviaMain answers from the cached merged list only while it is under a day old, and
 * otherwise returns a refreshNeeded error. RefreshContactsCache gathers the server address book
 * when signed in, the previous cache and the device phone book, then merges them and stores the
 * result back. Reading device contacts first checks the provider's permission, and each action
 * handles a denial differently.
 */
using Contacts.Client.Common;
using Contacts.Client.Payloads;
using Contacts.Model;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Contacts.Client
{
	public class ContactsApp : BaseFatClientApp
	{
		private readonly IContactsProvider _contactsProvider;
		private readonly ICultureManager _cultureManager;
		private readonly IDialogService _dialogService;
		private readonly ILogger<ContactsApp> _logger;

		public override bool IsUtility => true;

		public ContactsApp(ITranslator<T> translator, IContactsProvider contactsProvider, ICultureManager cultureManager, IDialogService dialogService, ILogger<ContactsApp> logger) : base(translator)
		{
			_contactsProvider = contactsProvider;
			_cultureManager = cultureManager;
			_dialogService = dialogService;
			_logger = logger;
		}

		public override string SVGIcon => """
		<path fill="currentColor" d="M5.5 0c-.51 0-.95.35-1.22.88c.45.54.72 1.28.72 2.13c0 .29-.03.55-.09.81c.19.11.38.19.59.19c.83 0 1.5-.9 1.5-2s-.67-2-1.5-2zm-3 1C1.67 1 1 1.9 1 3s.67 2 1.5 2S4 4.1 4 3s-.67-2-1.5-2zm4.75 3.16c-.43.51-1.02.82-1.69.84c.27.38.44.84.44 1.34V7h2V5.34c0-.52-.31-.97-.75-1.19zm-6.5 1C.31 5.38 0 5.83 0 6.35v1.66h5V6.35c0-.52-.31-.97-.75-1.19C3.8 5.69 3.19 6 2.5 6S1.2 5.68.75 5.16z"/>
		""";

		/// <summary>
		/// Registers the public handlers as app actions; the dialog in GetDeviceContacts refers
		/// back to AllowedToTakeContacts by name.
		/// </summary>
		protected override Task OnInit()
		{
			AddAction<ContactListResponse>(MelneviaMain);
			AddAction<ContactListResponse>(AllowedToTakeContacts);
			AddAction<GetContactsResponse>(ListServerSideAddressBook);

			AddAction<ContactsListPayload>(GetContacts);

			AddAction<DeviceContactsListResponse>(RefreshDeviceContacts);
			AddAction<ContactListResponse>(RefreshContactsCache);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Asks for permission only when it is not already granted, and a refusal yields a rejected
		/// error. After a grant it still answers from the cache, so a stale cache returns
		/// refreshNeeded.
		/// </summary>
		public async Task<ContactListResponse> AllowedToTakeContacts(IFatClientContext arg)
		{
			var IsReadingAllowed = await _contactsProvider.IsReadingAllowed();
			if (!IsReadingAllowed)
			{
				var r = await _contactsProvider.Request();
				if (!r)
				{
					return new ContactListResponse().WithError(Translator, _cultureManager.Current, "rejected");
				}
			}
			return await MelneviaMain(arg);
		}

		/// <summary>
		/// Flattens MelneviaMain's result into one merged list. When the cache is stale, the
		/// response's three lists keep their empty defaults, so D is an empty list and the error is
		/// not carried over.
		/// </summary>
		public async Task<ContactsListPayload> GetContacts(IFatClientContext arg1)
		{
			var contacts = await MelneviaMain(arg1);

			var r = new ContactsListPayload
			{
				D = contacts.All()
			};

			return r;
		}

		public async Task<ContactListResponse> MelneviaMain(IFatClientContext arg1)
		{
			// see if we have it cached on the device storage
			var cached = await GetDeviceStorageContacts(arg1);
			// A cache stored 23 hours ago passes and one stored 25 hours ago fails; a null
			// LastUpdated makes the comparison false, so a missing timestamp also counts as stale.
			if (cached != null && cached.LastUpdated > DateTime.UtcNow.AddDays(-1))
			{
				_logger.LogInformation("Using cached contacts from device storage for user {UserId}", arg1.User?.Id ?? "unknown");
				return new ContactListResponse()
				{
					DeviceContacts = cached
				};
			}

			return new ContactListResponse().WithError(Translator, _cultureManager.Current, "refreshNeeded");
		}

		/// <summary>
		/// Permission is checked before anything else, so without it neither the server list nor
		/// the cache is read.
		/// </summary>
		public async Task<ContactListResponse> RefreshContactsCache(IFatClientContext arg1)
		{
			var IsReadingAllowed = await _contactsProvider.IsReadingAllowed();
			if (!IsReadingAllowed)
			{
				return new ContactListResponse().WithError(Translator, _cultureManager.Current, "noAccess");
			}

			var result = new ContactListResponse();

			// download server side address book

			if (arg1.Client.IsSignedIn)
			{
				var serverContacts = await GetServerSideContacts(arg1);
				result.RemoteList.D.AddRange(serverContacts);
				result.RemoteList.Touch();
			}

			// The previous cache is itself an earlier merged list and becomes the DeviceContacts
			// tier, so contacts from earlier refreshes stay even if they drop out of the phone
			// book.
			var deviceStorageContacts = await GetDeviceStorageContacts(arg1);
			result.DeviceContacts.D.AddRange(deviceStorageContacts?.D ?? []);
			result.DeviceContacts.Touch();

			// let's see if we can get the latest contacts from the device provider, and save them to device storage for future use
			var deviceContacts = await GetDeviceContacts(arg1);
			// The device response goes through ThrowIfError before its contacts are merged and
			// saved.
			deviceContacts.ThrowIfError(Translator);
			result.PhoneBook.D.AddRange(deviceContacts?.D ?? []);
			result.PhoneBook.Touch();

			// add result to cache
			var list = result.All();
			// Only the merged list is cached, and MelneviaMain later judges freshness by this
			// list's LastUpdated.
			list.Touch();

			await SaveCachedCompleteList(arg1, list);

			return result;
		}

		/// <summary>
		/// Unlike RefreshDeviceContacts, a denied permission here opens a yes/no dialog naming this
		/// app's Id and its AllowedToTakeContacts action, then returns a response without an error.
		/// </summary>
		public async Task<DeviceContactsListResponse> GetDeviceContacts(IFatClientContext arg1)
		{
			_logger.LogInformation("Checking if reading contacts from device is allowed for user {UserId}", arg1.User?.Id ?? "unknown");
			var IsReadingAllowed = await _contactsProvider.IsReadingAllowed();
			if (!IsReadingAllowed)
			{
				_dialogService.YesNo(Translator["canIAskForContacts"], Id, "AllowedToTakeContacts");
				return new DeviceContactsListResponse();
			}

			_logger.LogInformation("Reading contacts from device is allowed for user {UserId}", arg1.User?.Id ?? "unknown");

			_logger.LogInformation("Getting contacts from device provider for user {UserId}", arg1.User?.Id ?? "unknown");

			var allContacts = await _contactsProvider.GetAllContacts();

			_logger.LogInformation("Got {Count} contacts from device provider for user {UserId}", allContacts.Count(), arg1.User?.Id ?? "unknown");

			var result = new DeviceContactsListResponse
			{
				D = allContacts
			};

			return result;
		}

		/// <summary>
		/// Performs the same device read as GetDeviceContacts, but a denied permission returns a
		/// noAccess error instead of prompting.
		/// </summary>
		public async Task<DeviceContactsListResponse> RefreshDeviceContacts(IFatClientContext arg1)
		{
			_logger.LogInformation("RefreshDeviceContacts called for user {UserId}", arg1.User?.Id ?? "unknown");

			var IsReadingAllowed = await _contactsProvider.IsReadingAllowed();
			if (!IsReadingAllowed)
			{
				_logger.LogWarning("Permission not granted to read contacts for user {UserId}", arg1.User?.Id ?? "unknown");
				return new DeviceContactsListResponse().WithError(Translator, _cultureManager.Current, "noAccess");
			}

			_logger.LogInformation("Fetching contacts from device provider for user {UserId}", arg1.User?.Id ?? "unknown");

			var allContacts = await _contactsProvider.GetAllContacts();

			_logger.LogInformation("Fetched {Count} contacts from device provider for user {UserId}", allContacts.Count(), arg1.User?.Id ?? "unknown");

			var result = new DeviceContactsListResponse
			{
				D = allContacts
			};

			return result;
		}

		/// <summary>
		/// Reads the cached merged list stored under ContactsList.ContactsListId; callers treat a
		/// null result as no cache.
		/// </summary>
		private async Task<ContactsList?> GetDeviceStorageContacts(IFatClientContext arg1)
		{
			var melneviaDeviceStorage = arg1.DeviceStorage;

			_logger.LogInformation("Getting contacts from device storage");
			return await melneviaDeviceStorage.Get<ContactsList>(ContactsList.ContactsListId);
		}

		/// <summary>
		/// Storing under the fixed ContactsListId lets the next GetDeviceStorageContacts read find
		/// this list; with no device storage, nothing is saved.
		/// </summary>
		private async Task SaveCachedCompleteList(IFatClientContext arg1, ContactsList contacts)
		{
			var melneviaDeviceStorage = arg1.DeviceStorage;
			if (melneviaDeviceStorage != null)
			{
				contacts.Id = ContactsList.ContactsListId;
				await melneviaDeviceStorage.Store(contacts);
			}
		}

		/// <summary>
		/// Errors on the address book response go through ThrowIfError, and a null contact list
		/// becomes an empty one.
		/// </summary>
		private async Task<List<Contact>> GetServerSideContacts(IFatClientContext arg1)
		{
			_logger.LogInformation("User is signed in, downloading server side address book");

			var downloadFromServer = await ListServerSideAddressBook(arg1);
			downloadFromServer.ThrowIfError(Translator);
			return downloadFromServer.ContactsList ?? [];
		}

		/// <summary>
		/// Reads the AddressBook stored under the key address-book in application storage and
		/// returns its Persons; missing storage or a missing book yields a failedToGetContacts
		/// error.
		/// </summary>
		public async Task<GetContactsResponse> ListServerSideAddressBook(IFatClientContext ctx)
		{
			var appDataStorage = ctx.ApplicationStorage;
			if (appDataStorage == null) return new GetContactsResponse().WithError(Translator, _cultureManager.Current, "failedToGetContacts");

			var list = await appDataStorage.Get<AddressBook>("address-book");
			var result = new GetContactsResponse();

			if (list != null)
				result.ContactsList = list.Persons;
			else
				result.WithError(Translator, result, "failedToGetContacts");
			
			return result;
		}
	}
}
