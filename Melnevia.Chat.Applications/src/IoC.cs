/*
 * Registers the client application modules with a dependency-injection service collection. The
 * thin-client entry adds nothing. The fat-client entry wires each module in turn. Some modules
 * register their application type, controls and translations inline; the rest are delegated to
 * their own extension methods. Both entries return the collection they were given, so calls can be
 * chained.
 */
using Chat.GUI;
using Contacts.Client.Common;
using Contacts.GUI;
using Installer.GUI;
using Link.Client;
using Link.GUI;
using Microsoft.Extensions.DependencyInjection;
using Ixdetia.Client;
using Ixdetia.GUI;
using Profile.Client;
using Profile.GUI;
using Puzzle.Client;
using SDK.GUI;
using Melnevia.Chat.JSApplication.Controls;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Storage.Client;
using Storage.GUI;
using Workflow.Client;

namespace Melnevia.Chat.Applications;

public static class IoC
{
	public static IServiceCollection AddThinClientApps(this IServiceCollection services)
	{
		return services;
	}

	/// <summary>
	/// TContactsProvider is used only by passing it on to AddContacts; the constraint requires a
	/// class implementing IContactsProvider.
	/// </summary>
	public static IServiceCollection AddFatClientApps<TContactsProvider>(this IServiceCollection services)
		where TContactsProvider : class, IContactsProvider
	{
		#region Ixdetia
		{
			Base.IoC.AddApplication<Plus10App>(services);

			// The second type argument pairs each control with the application registered just
			// above.
			Base.IoC.AddFatControl<Plus10MainWindow, Plus10App>(services);
			Base.IoC.AddFatControl<Plus10InvitationControl, Plus10App>(services);

			TranslationsIoC.AddTranslations<global::Ixdetia.Model.Translations>(services);

		}
		#endregion

		#region Link
		{
			Base.IoC.AddApplication<LinkApp>(services);

			Base.IoC.AddFatControl<GetPublicLinkResponseControl, LinkApp>(services);
			Base.IoC.AddFatControl<OpenLinkFromQueryControl, LinkApp>(services);
		}
		#endregion

		#region Storage
		{
			Base.IoC.AddApplication<Storage.Client.App>(services);

			Base.IoC.AddFatControl<FindInStoreResultControl, Storage.Client.App>(services);
			Base.IoC.AddFatControl<StorageMainResultControl, Storage.Client.App>(services);
			TranslationsIoC.AddTranslations<Storage.Client.Translations>(services);
		}
		#endregion

		#region Chat
		{
			// From here on, each module registers itself through its own extension method rather
			// than through inline calls here.
			services.AddChat();
		}
		#endregion
		
		#region Contacts
		{
			services.AddContacts<TContactsProvider>();
		}
		#endregion
		
		#region PGP
		{
			services.AddPGP();
		}
		#endregion
		
		#region Profile
		{
			services.AddProfileApp();
			services.AddProfileGUI();
		}
		#endregion

		#region Workflow
		{
			services.AddWorkflow();
		}
		#endregion
		
		#region Installer
		{
			services.AddInstallerGUI();
		}
		#endregion
		
		#region Puzzle
		{
			services.AddPuzzle();
		}
		#endregion

		#region SDK
		{
			services.AddSDKWithGUI();
			services.AddJSApplicationWithGui();
		}
		#endregion

		// This is the same instance passed in, so callers can keep chaining registrations.
		return services;
	}
}
