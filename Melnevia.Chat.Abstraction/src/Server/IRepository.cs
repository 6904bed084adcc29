namespace Melnevia.Chat.Abstraction.Server;

/// <summary>
/// Repository of any entity, as the host hands it in.
/// </summary>
public interface IRepository : IBaseRepository<IEntity>
{
}
