/*
 * Carries the PowerModes value reported by Microsoft.Win32.
 */
using Microsoft.Win32;

namespace RouterGuard.Model.Messages
{
    public class PowerModeChanged
    {
        public PowerModes PowerMode { get; }

        public PowerModeChanged(PowerModes powerMode)
        {
            this.PowerMode = powerMode;
        }
    }
}
