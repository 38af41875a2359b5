/*
 * Carries the LogPresetFilterType to apply to the log.
 */
using RouterGuard.Model.Enums;

namespace RouterGuard.Model.Messages
{
    public class SetPresetFilter
    {
        public LogPresetFilterType Filter { get; }

        public SetPresetFilter(LogPresetFilterType filter)
        {
            Filter = filter;
        }
    }
}
