/*
 * Bridges store, find and remove requests that name their entity type by string to a repository
 * whose methods need that type as a generic argument. Each request resolves a Type, from an
 * override or from a type resolver. It then builds the matching generic method of this class with
 * MakeGenericMethod, invokes it and awaits the returned task. The generic methods require T to be
 * a class deriving from TE with a parameterless constructor, so a resolved type that breaks these
 * constraints fails when the method is built.
 */
using System.Linq.Expressions;
using System.Reflection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Client;
using Melnevia.Chat.Common;
using Storage.Client;

namespace Storage.Server;
public class RepoWrapper<TE> where TE : IEntity
{
    private readonly Melnevia.Chat.Abstraction.Server.IBaseRepository<TE> _repository;
    private readonly ITypeResolver _typeResolver;

    public RepoWrapper(Melnevia.Chat.Abstraction.Server.IBaseRepository<TE> repository, ITypeResolver typeResolver)
    {
        _repository = repository;
        _typeResolver = typeResolver;
    }

    /// <summary>
    /// Converts the untyped payload by serializing it and deserializing it into the resolved type.
    /// This uses the global resolver rather than the injected one, and it yields null when the
    /// result is not an IEntity.
    /// </summary>
    public static IEntity? ExtractData(string type, BasePayload<object> data, Type? typeOverride = null)
    {
        var repoType = typeOverride ?? TypeResolverSingleton.Resolver.Resolve(type);
        if (repoType == null)
            throw new MelneviaException($"Repository {type} not found.");
        var serialized = SerializationHelper.Serialize(data.D);
        var datatype = SerializationHelper.Deserialize(serialized, repoType);
        return datatype as IEntity;
    }


    public async Task StoreData(StoreInStore arg, Type? typeOverride = null)
    {
        var data = ExtractData(arg.TypeName, arg, typeOverride);

        if (data is null)
            throw new MelneviaException("Failed to understand data wile trying to Store. It should be IEntity");

        var genericClassType = typeof(RepoWrapper<>);
        var generizedClassTye = genericClassType.MakeGenericType(typeof(TE));
        var mi = generizedClassTye.GetMethod(nameof(Store)) as MethodInfo;
        // The runtime type of the deserialized object, not the requested name, becomes T, so Store
        // receives a correctly typed argument.
        MethodInfo? genericMethod = mi.MakeGenericMethod(data.GetType());
        // Invoke hands back the task of the async method, so exceptions raised inside Store
        // surface at the await as MelneviaException.
        var t = genericMethod.Invoke(this, [data]) as Task;
        await t;
    }

    public async Task<IEntity> Search(FindInStore arg, Type? typeOverride = null)
    {
        var genericType = typeOverride ?? _typeResolver.Resolve(arg.Repository);
        if (genericType == null) 
            throw new MelneviaException("Repository " + arg.Repository + " not found. (Failed to resolve type.)");
        var genericClassType = typeof(RepoWrapper<>);
        var generizedClassTye = genericClassType.MakeGenericType(typeof(TE));
        var mi = generizedClassTye.GetMethod(nameof(FindById)) as MethodInfo;
        var genericMethod = mi.MakeGenericMethod(genericType);

        // A null here means the invoked method did not return a task of the expected shape.
        var entity = genericMethod.Invoke(this, [arg.Id]) as Task<IEntity>;
        if (entity == null) 
            throw new MelneviaException("Failed to understand delegate wile trying to FindById");

        var entityData = await entity;

        return entityData;
    }

    public async Task<IEntity?> FindById<T>(string key) where T : class, TE, new()
    {
        var result = await _repository.FindById<T>(key);
        return result as IEntity;
    }

    public async Task Store<T>(T data) where T : class, TE, new()
    {
        try
        {
             // Every failure from the repository is rewrapped as MelneviaException, with the
             // original kept as the inner exception.
             await _repository.Update(data);
        }
        catch (Exception ex)
        {
            throw new MelneviaException($"Failed to store data", ex);
        }
    }

    public async Task Remove(RemoveFromUserStore arg)
    {
        var genericClassType = typeof(RepoWrapper<>);
        var generalizedClassTye = genericClassType.MakeGenericType(typeof(TE));
        var mi = generalizedClassTye.GetMethod(nameof(Delete)) as MethodInfo; ;
        // Unlike StoreData and Search, removal takes no type override and relies only on the
        // injected resolver.
        var typeToRemove = _typeResolver.Resolve(arg.TypeName);
        if (typeToRemove == null)
            throw new MelneviaException("Repository " + arg.TypeName + " not found. (Failed to resolve type.)");
        var genericMethod = mi.MakeGenericMethod(typeToRemove);

        var t = genericMethod.Invoke(this, [arg.Id]) as Task;
        await t;
    }

    public async Task Delete<T>(string id) where T : class, TE, new()
    {
        await _repository.Delete<T>(id);
    }
}
