/*
 * Loads the Settings object from the device storage of a thin-client context under a fixed key.
 * Update applies the caller's transform to the current settings and stores the result.
 */
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.Apps.Settings;

namespace Melnevia.Chat.Client.Components.Logic;

public class SettingsService
{
    private const string CACHE_KEY = "melnevia-settings";

    public SettingsService()
    {
    }

    private IUserStorage GetStorage(IThinClientContext? context)
    {
        if (context == null)
        {
            // Get allows context to default to null, but a call without a context always ends
            // here.
            throw new InvalidOperationException("No context provided for SettingsService.");
        }
        return context.DeviceStorage;
    }

    public async Task<Settings> Get(IThinClientContext? context = null)
    {
        // When nothing is stored, new default Settings are returned, so callers never receive
        // null.
        return await GetStorage(context).Get<Settings>(CACHE_KEY) ?? new Settings();
    }

    public async Task Update(IThinClientContext context, Func<Settings, Settings> settingsUpdate)
    {
        var settings = await Get(context);
        var newSettings = settingsUpdate.Invoke(settings);

        await GetStorage(context).Store(newSettings);
    }
}
