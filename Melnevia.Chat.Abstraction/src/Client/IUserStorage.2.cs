/*
 * Per-user entity storage: Get fetches by id, Store takes the entity itself and returns a result
 * carrying an error and an id, and Remove deletes by id.
 */
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Abstraction.Server;

namespace Melnevia.Chat.Abstraction.Client;

public interface IUserStorage
{
    Task<T> Get<T>(string id) where T : class, IUserEntity, new();
    Task<IPayloadWithErrorAndId> Store<T>(T id) where T : class, IUserEntity, new();
    Task Remove<T>(string id) where T : class, IUserEntity, new();
}
