/*
 * Declares a class with no fields or members, so an instance holds no data beyond its type.
 */
namespace RouterGuard.Model.Messages
{
    public class DeviceSearchStarted
    {
        public DeviceSearchStarted()
        {
        }
    }
}
