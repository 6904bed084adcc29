namespace Melnevia.Chat.Abstraction.Client;

public interface IDeviceStorage
{
    Task Save(IEntity entity);

    /// <summary>
    /// Check if data is loaded and load from server if not.
    /// </summary>
    Task<T> Load<T>(string id) where T : class, IEntity;
    /// <summary>
    /// Save needs no type argument, while Load and Remove take T alongside the id.
    /// </summary>
    Task Remove<T>(string id) where T : class, IEntity;
}
