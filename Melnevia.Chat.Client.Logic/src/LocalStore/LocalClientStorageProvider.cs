/*
 * Hands out storage scoped to one user and one app, all backed by the single injected device
 * storage; each GetStorage call builds a fresh UserLocalStorage, so nothing is cached between
 * calls.
 */
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic.LocalStore;
internal class LocalClientStorageProvider(IDeviceStorage localStorage) : ILocalClientStorageProvider
{
    private readonly IDeviceStorage _localStorage = localStorage;

    public IUserStorage GetStorage(string userId, string appId)
    {
        return new UserLocalStorage(_localStorage, userId, appId);
    }

    public override string ToString()
    {
        return "Local storage provider uses " + _localStorage.GetType().FullName + " for device storage: " + Environment.NewLine + _localStorage.ToString();
    }
}
