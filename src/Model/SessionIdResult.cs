/*
 * Result of a session-id request: a status plus an error message and a session id. Both strings
 * default to empty, so a construction with no arguments means success.
 */
namespace RouterGuard.Model
{
    public class SessionIdResult
    {
        public enum SessionIdStatus
        {
            Success,
            NetworkError,
            Failed
        }

        public SessionIdStatus Status { get; set; }

        public string? ErrorMessage { get; set; }

        public string? SessionId { get; set; }

        public SessionIdResult(SessionIdStatus status = SessionIdStatus.Success, string errorMessage = "", string sessionId = "")
        {
            Status = status;
            ErrorMessage = errorMessage;
            SessionId = sessionId;
        }
    }
}
