/*
 * Store request that holds an object payload in D, together with the full name of its type.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Storage.Client;

public class StoreInStore : BasePayload<object> {

    /// <summary>
    /// T is inferred from the argument's static type, so TypeName records the declared type and not
    /// the runtime type.
    /// </summary>
    public StoreInStore ForEntity<T>(T payload) {
        TypeName = typeof(T).FullName!;
        D = payload;
        return this;
    }

    public string TypeName { get; set; } = string.Empty;
}
