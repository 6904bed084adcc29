/*
 * Removal request that names an entity type by its full name. Id, MelneviaUserId and ApplicationId
 * are optional and start as null.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Server;

namespace Storage.Client;

public class RemoveFromUserStore : BasePayload, IUserEntity {

    /// <summary>
    /// Sets TypeName from T's full name and returns this, so it can be chained after construction.
    /// </summary>
    public RemoveFromUserStore ForEntity<T>() {
        TypeName = typeof(T).FullName!;
        return this;
    }

    public string TypeName { get; set; } = string.Empty;
    public string? Id { get; set; } = null;
    public string? MelneviaUserId { get; set; } = null;
    public string? ApplicationId { get; set; } = null;
}
