/*
 * Declares a repository for entities of type TE. Each operation works on a concrete class derived
 * from TE that has a parameterless constructor. The operations find by id, with or without an
 * envelope, insert, update, delete by id, and name the collection.
 */
using System.Linq.Expressions;

namespace Melnevia.Chat.Abstraction.Server;

public interface IBaseRepository<TE> where TE : IEntity
{
    Task<T> FindById<T>(string key) where T : class, TE, new();
    Task<IEntityEnvelope<T>> FindByIdWithEnvelope<T>(string key) where T : class, TE, new();
    Task<T> Insert<T>(T data=null) where T : class, TE, new();
    /// <summary>
    /// Find runs synchronously and returns a list, while Query returns an IQueryable that callers
    /// can compose further.
    /// </summary>
    List<T> Find<T>(Expression<Func<T, bool>> where) where T : class, TE, new();
    Task Delete<T>(string id) where T : class, TE, new();
    Task Update<T>(T data) where T : class, TE, new();
    string GetCollectionName<T>() where T : class, TE, new();
    IQueryable<T> Query<T>() where T : class, TE, new();
}
