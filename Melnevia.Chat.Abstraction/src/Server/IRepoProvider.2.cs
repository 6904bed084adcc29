/*
 * Returns user repositories by entity or by app and user ids, and a repository by entity type
 * name.
 */
namespace Melnevia.Chat.Abstraction.Server;

public interface IRepoProvider
{
    IBaseRepository<TUE> GetUserRepo<TUE>(TUE entity) where TUE : IUserEntity;
    IBaseRepository<TUE> GetUserRepo<TUE>(string appid, string userid) where TUE : IUserEntity;
    IRepository GetRepo(string getEntityType);
}
