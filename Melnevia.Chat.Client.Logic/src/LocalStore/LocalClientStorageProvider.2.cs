/*
 * Gives out per-user storage views over one shared device store: each GetStorage call wraps the
 * same IDeviceStorage in a new UserLocalStorage for the given user and app ids.
 */
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic.LocalStore;

internal class LocalClientStorageProvider : ILocalClientStorageProvider
{
    private readonly IDeviceStorage _localStorage;

    public LocalClientStorageProvider(IDeviceStorage localStorage)
    {
        _localStorage = localStorage;
    }
    /// <summary>
    /// Nothing is cached, so each call returns a new wrapper; note the argument order is userId,
    /// then appId.
    /// </summary>
    public IUserStorage GetStorage(string userId, string appId)
    {
        return new UserLocalStorage(_localStorage, userId, appId);
    }
    public override string ToString()
    {
        return "Local sotrage privder uses " +  _localStorage.GetType().FullName +" for device storage: " +System.Environment.NewLine+_localStorage.ToString();
    }
}
