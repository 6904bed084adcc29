#region

using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server.Models;

#endregion

namespace Melnevia.Chat.Base.Server.Abstractions;

public interface IMelneviaUserService
{
	Task<MelneviaUserPayload> GetProfile(IMelneviaServerContext context, string melneviaId);
	Task<MelneviaUserPayload> GetProfileByEmail(IMelneviaServerContext context, string email);
	/// <summary>
	/// The only member here that takes no server context.
	/// </summary>
	Task<MelneviaUser> AddMelneviaUser(string email, string name);
	/// <summary>
	/// Adds the given user to the contacts of the user with melneviaUserId.
	/// </summary>
	Task AddContact(IMelneviaServerContext melneviaServerContext, string melneviaUserId, MelneviaUser userToAddToContact);
	/// <summary>
	/// Stores a public key string for the user with that id.
	/// </summary>
	Task UpdatePublicKey(IMelneviaServerContext context, string melneviaId, string rsaKey);
	/// <summary>
	/// Creates the feed user of an app (and its AppFeedEntity) when it does not exist yet.
	/// </summary>
	Task EnsureFeedUser(string feedUserId, string displayName);
}
