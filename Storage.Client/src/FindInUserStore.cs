/*
 * Lookup request scoped to one user and one application. It adds those ids and an optional Creator
 * to the inherited Repository and Id.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Server;

namespace Storage.Client;

public class FindInUserStore : FindInStore, IUserEntity {
    public string MelneviaUserId { get; set; } = string.Empty;
    public string ApplicationId { get; set; } = string.Empty;

    public FindInUserStore() { }

    /// <summary>
    /// Sets only Id, so Repository stays empty until ForType is called.
    /// </summary>
    public FindInUserStore(string id) {
        Id = id;
    }

    public string? Creator { get; set; }
}
