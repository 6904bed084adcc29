/*
 * Registers ProfileUserControl together with ProfileApp through AddFatControl.
 */
using Microsoft.Extensions.DependencyInjection;
using Profile.Client;
using Melnevia.Chat.Base;

namespace Profile.GUI;

public static class IoC
{
#pragma warning disable CA1852 // Type can be sealed
    /// <summary>
    /// Extension on IServiceCollection, so startup code calls it as services.AddProfileGUI().
    /// </summary>
    public static void AddProfileGUI(this IServiceCollection services)
#pragma warning restore CA1852 // Type can be sealed
    {
        services.AddFatControl<ProfileUserControl, ProfileApp>();
    }
}
