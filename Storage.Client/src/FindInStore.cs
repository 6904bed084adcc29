/*
 * Request payload that names an entity Id and a Repository. Both start as empty strings, and
 * ForType sets Repository to a type's full name.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Storage.Client;

public class FindInStore : BasePayload {
    public string Repository { get; set; } = string.Empty;
    public string Id { get; set; } = string.Empty;

    public FindInStore() { }

    public FindInStore(string id) {
        Id = id;
    }
    /// <summary>
    /// Returns the same instance so calls chain, as in new FindInStore(id).ForType&lt;T&gt;().
    /// </summary>
    public FindInStore ForType<T>() {
        Repository = typeof(T).FullName!;
        return this;
    }
}
