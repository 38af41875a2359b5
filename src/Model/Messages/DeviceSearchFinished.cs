/*
 * Declares a class with no fields or members, so an instance carries no data beyond its type.
 */
namespace RouterGuard.Model.Messages
{
    public class DeviceSearchFinished
    {
        public DeviceSearchFinished()
        {
        }
    }
}
