/*
 * Describes an entity type an app stores: its full type name, or its plain name when FullName is
 * null, and a JSON schema that BaseApp fills in.
 */
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base;

public class StorageDefinition<TStorage> : IStorageDefintion
    where TStorage : IUserEntity
{
    public string TypeName { get; } = typeof(TStorage).FullName ?? typeof(TStorage).Name;
    public string JsonSchema { get; set; } = string.Empty;
}
