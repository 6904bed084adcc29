/*
 * Reads and writes the Settings object in a context's device storage under a fixed key. When
 * nothing is stored it returns fresh defaults. Update reads the settings, applies the caller's
 * transform and stores the result. A null context throws InvalidOperationException.
 */
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.Apps.Settings;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.Logic;

public class SettingsService
{
    public SettingsService()
    {
    }
    
    IUserStorage GetStorage(IThinClientContext? context)
    {
        if (context == null)
        {
            throw new InvalidOperationException("No context provided for SettingsService.");
        }
        
        return context.DeviceStorage;
    }
    
    public async Task<Settings> Get(IThinClientContext? context = null)
    {
        return await GetStorage(context).Get<Settings>("melnevia-settings") ??
               new Settings();
    }

    public async Task Update(IThinClientContext context, Func<Settings, Settings> settingsUpdate)
    {
        var current = await Get(context);
        var modified = settingsUpdate(current);
        
        await GetStorage(context).Store<Settings>(modified);
    }
}
