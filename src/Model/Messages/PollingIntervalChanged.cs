/*
 * Carries the new polling interval as a double; only the constructor sets it.
 */
namespace RouterGuard.Model.Messages
{
    public class PollingIntervalChanged
    {
        public double Interval { get; private set; }

        public PollingIntervalChanged(double interval)
        {
            Interval = interval;
        }
    }
}
