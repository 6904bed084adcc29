/*
 * Serves the secure storage interface by passing each GetStorage call on, unchanged, to the plain
 * local client storage provider given in the constructor.
 */
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic.LocalStore
{
    internal class InsecureLocalStorageProviderAdapter : ISecureLocalStorageProvider
    {
        private readonly ILocalClientStorageProvider _localClientStorageProvider;

        public InsecureLocalStorageProviderAdapter(ILocalClientStorageProvider localClientStorageProvider)
        {
            _localClientStorageProvider = localClientStorageProvider;
        }

        public IUserStorage GetStorage(string userId, string appId)
        {
            return _localClientStorageProvider.GetStorage(userId, appId);
        }
    }
}
