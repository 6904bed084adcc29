/*
 * Extension method that registers the installer GUI. It calls the installer client registration
 * first, then adds four thin controls bound to InstallerApp and three fat controls bound to
 * AppRegistryApp.
 */
using Microsoft.Extensions.DependencyInjection;
using Installer.Client;
using Melnevia.Chat.Base;

namespace Installer.GUI;

public static class IoC
{
    public static void AddInstallerGUI(this IServiceCollection  services)
    {
        Installer.Client.IoC.AddInstaller(services);
        services.AddControl<InstalledApplicationsControl,InstallerApp>();
        services.AddControl<InstallFromGithubControl,InstallerApp>();
        services.AddControl<InstallationResultControl,InstallerApp>();
        services.AddControl<ApplicationPackageInformationControl,InstallerApp>();


        
        services.AddFatControl<RegisterAppControl,AppRegistryApp>();  
        services.AddFatControl<RegisteredAppsControl,AppRegistryApp>();
        services.AddFatControl<RootRegistrationRequestsControl,AppRegistryApp>();
      
    }
}
