/*
 * Gets, stores and removes user entities by id, where each entity type must be a class
 * implementing IUserEntity with a parameterless constructor; Store returns a payload carrying an
 * error and an id.
 */
using Melnevia.Chat.Abstraction.Server;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.Payloads;

namespace Melnevia.Chat.Abstraction.Client;

public interface IUserStorage
{
    Task<T> Get<T>(string id) where T : class, IUserEntity, new();
    Task<IPayloadWithErrorAndId> Store<T>(T id) where T : class, IUserEntity, new();
    Task Remove<T>(string id) where T : class, IUserEntity, new();
}
