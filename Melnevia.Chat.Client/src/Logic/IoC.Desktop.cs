namespace Melnevia.Chat.Client.Logic
{
    #region Desktop

    public static partial class IoC
    {
        /// <summary>
        /// Runs once the autostart has installed the apps. The app only a desktop uses, Diagnostics
        /// (window screenshots and sizes), comes with the local device providers, so nothing is
        /// left to configure here.
        /// </summary>
        /// <param name="services">The built provider.</param>
        /// <returns>The same provider.</returns>
        public static IServiceProvider ConfigureAppsOnDesktop(this IServiceProvider services)
        {
            return services;
        }
    }

    #endregion Desktop
}
