/*
 * Scopes a shared device store to one user and one app by prefixing each entity key with
 * "{userId}_{appId}_". Callers only deal in unprefixed ids: Store swaps in the prefixed key just
 * for the save, and Get writes the caller's id back onto the loaded entity.
 */
using System.Threading.Tasks;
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

    public async Task<T> Get<T>(string id) where T : class, IUserEntity, new()
    {
        string Id = GetId(id);
        var data = await _localStorage.Load<T>(Id);
        if (data != null)
        {
            // Restores the caller-facing id with any "{appId}_" text removed; for user u, app a1
            // and id x the stored key was u_a1_x and Id becomes x.
            data.Id = id.Replace($"{_appId}_", "");
        }
        return data;
    }

    private string GetId(string id)
    {
        // Checked on each call, not in the constructor, so a storage with a blank user or app id
        // can be built, but its Get, Store and Remove all throw.
        if (string.IsNullOrWhiteSpace(_userId))
            throw new System.InvalidOperationException("UserId is not set");
        if (string.IsNullOrWhiteSpace(_appId))
            throw new System.InvalidOperationException("AppId is not set");


        return $"{_userId}_{_appId}_{id}";
    }

    public async Task<IPayloadWithErrorAndId> Store<T>(T data) where T : class, IUserEntity, new()
    {
        if (data.Id == null)
            data.Id = System.Guid.NewGuid().ToString();

        var dataId = data.Id;
        // Save is given no separate key, so Id holds the prefixed key during the save and is set
        // back afterwards; if Save throws, Id keeps the prefixed value.
        data.Id = GetId(data.Id);
        await _localStorage.Save(data);
        data.Id = dataId;
        return new SaveResult { Id = dataId };
    }

    public async Task Remove<T>(string id) where T : class, IUserEntity, new()
    {
        string Id = GetId(id);
        await _localStorage.Remove<T>(Id);
    }
}

public class SaveResult : Melnevia.Chat.Abstraction.Base.BasePayloadWithError, Abstraction.Payloads.IPayloadWithErrorAndId
{
    public string Id { get; set; }
}
