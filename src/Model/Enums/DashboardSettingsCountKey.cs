namespace RouterGuard.Model.Enums
{
    /// <summary>
    /// Each value is cast to and from int, so the explicit numbers must stay stable when entries
    /// are added or reordered.
    /// </summary>
    public enum DashboardSettingsCountKey
    {
        // The enum entries are named like DashboardView[EnumEntry].xaml resource keys
        // The integer value is fixed so we don't recognize false flags and therefore use explicit values.

        AllOptimized1 = 0,
        AllOptimized2 = 1,
        OneNotOptimized1 = 2,
        OneNotOptimized2 = 3,
        MultipleNotOptimized1 = 4,
        MultipleNotOptimized2 = 5,
        RunNotOptimizedStyle = 6,
        RunOptimizedStyle = 7,
        RunSettingsStyle = 8
    }
}
