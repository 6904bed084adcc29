/*
 * Saves, loads and removes entities by id; Load and Remove take the entity type as a generic
 * parameter.
 */
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Client;

public interface IDeviceStorage
{
    Task Save(IEntity entity);
    Task<T> Load<T>(string id) where T : class, IEntity;
    Task Remove<T>(string id) where T : class, IEntity;
}
