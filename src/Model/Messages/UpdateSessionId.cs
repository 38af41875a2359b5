/*
 * Carries the new session id string.
 */
namespace RouterGuard.Model.Messages
{
    public class UpdateSessionId
    {
        public string SessionId { get; }

        public UpdateSessionId(string sessionId)
        {
            SessionId = sessionId;
        }
    }
}
