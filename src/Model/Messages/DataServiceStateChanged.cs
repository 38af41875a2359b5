/*
 * Carries the new ServiceState of the data service; it is read-only once built.
 */
using RouterGuard.Model.Enums;

namespace RouterGuard.Model.Messages
{
    public class DataServiceStateChanged
    {
        public ServiceState ServiceState { get; }

        public DataServiceStateChanged(ServiceState serviceState)
        {
            ServiceState = serviceState;
        }
    }
}
