/*
 * Adapts repository calls to storage types known only at runtime by name. Each operation resolves
 * a type, either from a supplied override or by name, then builds the matching generic method
 * (Store, FindById or Delete) with reflection and invokes it on this instance, so the repository
 * receives a closed generic call. MakeGenericMethod fails if the type does not meet the class, TE
 * and parameterless-constructor constraints.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Common;

namespace Storage.Server;

public class RepoWrapper<TE>(IBaseRepository<TE> repository, ITypeResolver typeResolver) where TE : IEntity
{
    public static IEntity ExtractData(string type, BasePayload<object> data, System.Type? typeOverride = null)
    {
        // Name lookup here goes through the static resolver, not the injected one.
        var customType = typeOverride ?? TypeResolverSingleton.Resolver.Resolve(type);

        if (customType == null)
        {
            throw new MelneviaException("Repository " + type + " not found.");
        }

        // Turns the loose payload into the target type by serializing it and deserializing as that
        // type; a result that is not an IEntity becomes null.
        return (SerializationHelper.Deserialize(SerializationHelper.Serialize(data.D), customType) as IEntity)!;
    }

    public async Task StoreData(Client.StoreInStore arg, System.Type? typeOverride = null)
    {
        var postData = ExtractData(arg.TypeName, arg, typeOverride);

        if(postData==null)
        {
            throw new MelneviaException("Failed to understand data wile trying to Store. It should be IEntity");
        }

        var method = typeof(RepoWrapper<>).MakeGenericType(typeof(TE)).GetMethod("Store").MakeGenericMethod([postData.GetType()]);
        await ((method.Invoke(this, [postData])) as Task)!;
    }

    public async Task<IEntity?> Search(Client.FindInStore arg, System.Type? typeOverride = null)
    {
        var customType = typeOverride ?? typeResolver.Resolve(arg.Repository);

        if (customType == null)
        {
            throw new MelneviaException("Repository " + arg.Repository + " not found. (Failed to resolve type.)");
        }

        var method = typeof(RepoWrapper<>).MakeGenericType(typeof(TE)).GetMethod("FindById").MakeGenericMethod([customType]);
        // FindById returns Task<IEntity> for every T, which is what lets this cast succeed.
        var task = method.Invoke(this, [arg.Id]) as Task<IEntity>;
        if (task == null)
        {
            throw new MelneviaException("Failed to understand delegate wile trying to FindById");
        }

        var result = await task;
        return result;
    }

    public async Task<IEntity> FindById<T>(string? key) where T : class, TE, new()
    {
        return (await repository.FindById<T>(key))!;
    }

    public async Task Store<T>(T data) where T : class, TE, new()
    {
        try
        {
            await repository.Update<T>(data);
        }
        catch (Exception ex)
        {
            // Wraps any repository failure, keeping the original as the inner exception.
            throw new MelneviaException("Failed to store data",ex);
        }
    }

    public async Task Remove(Client.RemoveFromUserStore arg)
    {
        var method = typeof(RepoWrapper<>).MakeGenericType(typeof(TE)).GetMethod("Delete");
        // Unlike the other operations, removal takes no type override.
        var customType = typeResolver.Resolve(arg.TypeName);
        if (customType == null)
        {
            throw new MelneviaException("Repository " + arg.TypeName + " not found. (Failed to resolve type.)");
        }
        var genericMethod = method.MakeGenericMethod([customType]);
        await ((genericMethod.Invoke(this, [arg.Id])) as Task)!;
    }

    public async Task Delete<T>(string id)
        where T : class, TE, new()
    {
        await repository.Delete<T>(id);
    }
}
