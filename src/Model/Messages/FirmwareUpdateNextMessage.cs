/*
 * Carries no data and is internal; its type alone signals.
 */
namespace RouterGuard.Model.Messages
{
    internal class FirmwareUpdateNextMessage
    {
        public FirmwareUpdateNextMessage()
        {
        }
    }
}
