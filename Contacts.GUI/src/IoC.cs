/*
 * Registers the contacts app in a service collection with the caller-chosen provider type, then
 * registers five user controls, each paired with ContactsApp.
 */
using Contacts.Client;
using Contacts.Client.Common;
using Contacts.GUI.UserControls;
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base;

namespace Contacts.GUI;

public static class IoC
{
	/// <summary>
	/// The provider type must be a class implementing IContactsProvider; it is passed unchanged to
	/// AddContactsApp.
	/// </summary>
	public static void AddContacts<TContactsProvider>(this IServiceCollection services) where TContactsProvider : class, IContactsProvider
	{
		services.AddContactsApp<TContactsProvider>();
		services.AddFatControl<ContactListUserControl, ContactsApp>();
		services.AddFatControl<InvitationRequestUserControl, ContactsApp>();
		services.AddFatControl<CreateContactResponseUserControl, ContactsApp>();
		services.AddFatControl<GetContactsResponseUserControl, ContactsApp>();
		services.AddFatControl<ContactSelectorUserControl, ContactsApp>();
	}
}
