// Stand-in for the document store of the Melnevia server program (the repository interface is
// shaped for MongoDB, which can't be had here). Everything is kept in memory for the life of the
// process: one collection per entity type, Insert gives an id, Update upserts, queries are LINQ
// over the stored objects.
using System.Collections.Concurrent;
using System.Linq.Expressions;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Server;

namespace MelneviaServer;

public class MemoryRepository<TE>(ConcurrentDictionary<string, ConcurrentDictionary<string, IEntity>> collections, string prefix = "")
    : IBaseRepository<TE> where TE : IEntity
{
    private ConcurrentDictionary<string, IEntity> Collection<T>() where T : class, TE, new()
        => collections.GetOrAdd(GetCollectionName<T>(), _ => new ConcurrentDictionary<string, IEntity>());

    public string GetCollectionName<T>() where T : class, TE, new() => prefix + typeof(T).FullName;

    public Task<T> FindById<T>(string key) where T : class, TE, new()
        => Task.FromResult(key != null && Collection<T>().TryGetValue(key, out var found) ? found as T : null);

    public Task<IEntityEnvelope<T>> FindByIdWithEnvelope<T>(string key) where T : class, TE, new()
        => throw new NotSupportedException("Nothing in the server apps reads envelopes.");

    public Task<T> Insert<T>(T data = null) where T : class, TE, new()
    {
        data ??= new T();
        data.Id ??= IdProvider.Get();
        OnStore(data);
        if (!Collection<T>().TryAdd(data.Id, data))
            throw new InvalidOperationException($"{typeof(T).Name} {data.Id} is already stored");
        return Task.FromResult(data);
    }

    public List<T> Find<T>(Expression<Func<T, bool>> where) where T : class, TE, new()
        => Query<T>().Where(where).ToList();

    public Task Delete<T>(string id) where T : class, TE, new()
    {
        Collection<T>().TryRemove(id, out _);
        return Task.CompletedTask;
    }

    public Task Update<T>(T data) where T : class, TE, new()
    {
        data.Id ??= IdProvider.Get();
        OnStore(data);
        Collection<T>()[data.Id] = data;
        return Task.CompletedTask;
    }

    public IQueryable<T> Query<T>() where T : class, TE, new()
        => Collection<T>().Values.OfType<T>().ToList().AsQueryable();

    protected virtual void OnStore(IEntity data)
    {
    }
}

/// <summary>
/// The shared store that the host hands to the apps as IRepository.
/// </summary>
public class MemoryRepository() : MemoryRepository<IEntity>(new()), IRepository, IRepoProvider
{
    private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, IEntity>> _userCollections = new();

    public IBaseRepository<TUE> GetUserRepo<TUE>(TUE entity) where TUE : IUserEntity
        => GetUserRepo<TUE>(entity.ApplicationId, entity.MelneviaUserId);

    public IBaseRepository<TUE> GetUserRepo<TUE>(string appid, string userid) where TUE : IUserEntity
        => new UserRepository<TUE>(_userCollections, appid, userid);

    /// <summary>
    /// Every entity type has its own collection in the one store, so the type name picks nothing
    /// more.
    /// </summary>
    public IRepository GetRepo(string getEntityType) => this;
}

/// <summary>
/// The store of one user in one app: its own collections, and each stored entity stamped with
/// the user and app ids.
/// </summary>
public class UserRepository<TUE>(ConcurrentDictionary<string, ConcurrentDictionary<string, IEntity>> collections, string appId, string userId)
    : MemoryRepository<TUE>(collections, $"{appId}/{userId}/") where TUE : IUserEntity
{
    protected override void OnStore(IEntity data)
    {
        var entity = (IUserEntity)data;
        entity.ApplicationId = appId;
        entity.MelneviaUserId = userId;
    }
}
