/*
 * Generic repository over TE entities; each method works on a concrete class type T derived from
 * TE with a public parameterless constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Server;

public interface IBaseRepository<TE> where TE : IEntity
{
    Task<T> FindById<T>(string key) where T : class, TE, new();
    Task<IEntityEnvelope<T>> FindByIdWithEnvelope<T>(string key) where T : class, TE, new();
    /// <summary>
    /// data defaults to null, so Insert can be called with no argument.
    /// </summary>
    Task<T> Insert<T>(T data = null) where T : class, TE, new();
    /// <summary>
    /// Find takes an expression tree and returns a materialised List, while Query returns a
    /// composable IQueryable.
    /// </summary>
    List<T> Find<T>(Expression<System.Func<T, bool>> where) where T : class, TE, new();
    Task Delete<T>(string id) where T : class, TE, new();
    Task Update<T>(T data) where T : class, TE, new();
    string GetCollectionName<T>() where T : class, TE, new();
    IQueryable<T> Query<T>() where T : class, TE, new();
}
