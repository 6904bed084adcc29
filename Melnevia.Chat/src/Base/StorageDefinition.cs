/*
 * Describes a user entity type stored for an app, giving its type name and JSON schema.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Common;

namespace Melnevia.Chat.Base;

public class StorageDefinition<TStorage> : IStorageDefintion where TStorage : IUserEntity
{
    /// <summary>
    /// FullName can be null, for example for a generic type parameter; the short name is used in
    /// that case.
    /// </summary>
    public string TypeName => typeof(TStorage).FullName ?? typeof(TStorage).Name;

    public string JsonSchema { get; set; } = string.Empty;
}
