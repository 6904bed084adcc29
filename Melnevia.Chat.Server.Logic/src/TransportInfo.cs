using Melnevia.Chat.Abstraction.Server;

namespace Melnevia.Chat.Server.Logic
{
    /// <summary>
    /// Carries the per-request token, user id and connection id that UserSessions matches sessions
    /// against.
    /// </summary>
    public class TransportInfo : ITransportInfo
    {

        /// <summary>
        /// Unique for each request
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// melnevia id is fixed
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// connection id is socket.id
        /// </summary>
        public string SenderConnectionId { get; set; }


    }
}
