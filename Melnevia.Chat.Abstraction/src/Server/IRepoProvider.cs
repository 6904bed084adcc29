/*
 * Provides user-entity repositories, found from an entity or from application and user ids, and
 * other repositories chosen by an entity type string.
 */
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Abstraction.Server;

public interface IRepoProvider
{
    IBaseRepository<TUE> GetUserRepo<TUE>(TUE entity) where TUE : IUserEntity;
    IBaseRepository<TUE> GetUserRepo<TUE>(string appid, string userid) where TUE : IUserEntity;
    IRepository GetRepo(string getEntityType);
}
