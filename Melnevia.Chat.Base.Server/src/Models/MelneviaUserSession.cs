/*
 * Holds a user's session as an entity with user id, token, connection id and expiry, and can be
 * copied from any IMelneviaUserSession.
 */
#region

using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Server;

#endregion

namespace Melnevia.Chat.Base.Server.Models;

public class MelneviaUserSession : BaseEntity, IMelneviaUserSession
{
	public MelneviaUserSession()
	{
	}

	/// <summary>
	/// Copy constructor: takes all four session fields from any IMelneviaUserSession.
	/// </summary>
	public MelneviaUserSession(IMelneviaUserSession session)
	{
		MelneviaUserId = session.MelneviaUserId;
		Token = session.Token;
		ConnectionId = session.ConnectionId;
		Expires = session.Expires;
	}

	/// <summary>
	/// A new session defaults to an empty connection id and expires at its own creation instant
	/// unless Expires is set.
	/// </summary>
	public string ConnectionId { get; set; } = string.Empty;
	public DateTimeOffset Expires { get; set; } = DateTimeOffset.UtcNow;
	public string MelneviaUserId { get; set; }
	public string Token { get; set; }
}
