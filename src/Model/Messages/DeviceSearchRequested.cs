/*
 * Declares a class with no fields, so an instance carries nothing but its type.
 */
namespace RouterGuard.Model.Messages
{
    public class DeviceSearchRequested
    {
        public DeviceSearchRequested()
        {
        }
    }
}
