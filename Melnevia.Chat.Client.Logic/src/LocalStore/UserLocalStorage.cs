/*
 * Keeps user entities in device storage under keys scoped to one user and one app, so callers only
 * ever handle short ids. Get, Store and Remove all build the stored key through GetId, which
 * throws InvalidOperationException when either scope id is blank. Store briefly puts the scoped
 * key into the entity's Id for saving, then puts the short id back.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Abstraction.Server;

namespace Melnevia.Chat.Client.Logic.LocalStore;

public class UserLocalStorage : IUserStorage
{
    private readonly IDeviceStorage _localStorage;
    private readonly string _userId;
    private readonly string _appId;

    public UserLocalStorage(IDeviceStorage localStorage, string userId, string appId)
    {
        _localStorage = localStorage;
        _userId = userId;
        _appId = appId;
    }

    public async Task<T?> Get<T>(string id) where T : class, IUserEntity, new()
    {
        var idToUse = GetId(id);
        var res = await _localStorage.Load<T>(idToUse);
        if (res != null)
        {
            // The loaded entity gets the caller's id with any "appId_" text removed: app "a" and
            // id "a_42" give "42".
            res.Id = id.Replace(_appId + "_", "");
        }
        return res;
    }

    private string GetId(string id)
    {
        if (string.IsNullOrWhiteSpace(_userId))
        {
            throw new InvalidOperationException("UserId is not set");
        }
        if (string.IsNullOrWhiteSpace(_appId))
        {
            throw new InvalidOperationException("AppId is not set");
        }

        // User "u1", app "a" and id "42" give the key "u1_a_42".
        return $"{_userId}_{_appId}_{id}";
    }

    public async Task<IPayloadWithErrorAndId> Store<T>(T data) where T : class, IUserEntity, new()
    {
        // An entity with no Id gets a new GUID, which is what SaveResult reports.
        data.Id ??= Guid.NewGuid().ToString();
        var oldId = data.Id;
        data.Id = GetId(data.Id);

        await _localStorage.Save(data);

        // Putting the short id back keeps the caller's object free of the scoped key.
        data.Id = oldId;
        
        return new SaveResult
        {
            Id = oldId
        };
    }

    public async Task Remove<T>(string id) where T : class, IUserEntity, new()
    {
        var idToUse = GetId(id);
        await _localStorage.Remove<T>(idToUse);
    }
}
