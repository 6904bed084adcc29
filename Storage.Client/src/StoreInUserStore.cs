/*
 * Store request that reuses the StoreInStore fields unchanged.
 */
namespace Storage.Client;

/// <summary>
/// ForEntity is inherited and returns StoreInStore, so a chained call yields a base-typed
/// reference.
/// </summary>
public class StoreInUserStore : StoreInStore {
}
