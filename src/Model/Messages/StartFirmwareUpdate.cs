/*
 * Carries no data; the message type alone is the signal.
 */
namespace RouterGuard.Model.Messages
{
    public class StartFirmwareUpdate
    {
        public StartFirmwareUpdate()
        {

        }
    }
}
