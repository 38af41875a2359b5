/*
 * Explicit, non-contiguous numbers; values must stay exactly as written.
 */
namespace RouterGuard.Model.Enums
{
    public enum CallType
    {
        Incoming = 1,
        Missed = 2,
        Outgoing = 3,
        ActiveIncoming = 9,
        RejectedIncoming = 10,
        ActiveOutgoing = 11
    }
}
