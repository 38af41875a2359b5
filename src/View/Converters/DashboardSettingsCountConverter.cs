using RouterGuard.Model.Enums;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace RouterGuard.View.Converters {
    /// <summary>
    /// Value Converter for the count of not optimized settings to a dashboard TextBlock
    /// </summary>
    [ValueConversion(typeof(int), typeof(TextBlock))]
    public class DashboardSettingsCountConverter : IMultiValueConverter {
        /// <summary>
        /// Each text is split into a part before and a part after the count, so the number can get
        /// its own run and style. The style keys are resource keys, not translations.
        /// </summary>
        private readonly Dictionary<DashboardSettingsCountKey, string> _keys = new Dictionary<DashboardSettingsCountKey, string>() {
            {DashboardSettingsCountKey.AllOptimized1, "RouterGuard.Dashboard.Settings.Status.AllSettingsOptimized1"},
            {DashboardSettingsCountKey.AllOptimized2, "RouterGuard.Dashboard.Settings.Status.AllSettingsOptimized2"},
            {DashboardSettingsCountKey.OneNotOptimized1, "RouterGuard.Dashboard.Settings.Status.OneSettingNotOptimized1"},
            {DashboardSettingsCountKey.OneNotOptimized2, "RouterGuard.Dashboard.Settings.Status.OneSettingNotOptimized2"},
            {DashboardSettingsCountKey.MultipleNotOptimized1, "RouterGuard.Dashboard.Settings.Status.MultipleSettingsNotOptimized1"},
            {DashboardSettingsCountKey.MultipleNotOptimized2, "RouterGuard.Dashboard.Settings.Status.MultipleSettingsNotOptimized2"},

            {DashboardSettingsCountKey.RunNotOptimizedStyle, "Run.NotOptimizedSettingsHeader"},
            {DashboardSettingsCountKey.RunOptimizedStyle, "Run.OptimizedSettingsHeader"},
            {DashboardSettingsCountKey.RunSettingsStyle, "Run.Highlight"}
        };

        /// <summary>
        /// Value Converter to convert the count of not optimized settings and the total count to a TextBlock
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must supply exactly two values, the not optimized count and the total
            // count; anything else shows nothing.
            if (values == null || values.Length != 2) {
                return null;
            }

            //Check if both values are numbers
            if (values[0] is int count && values[1] is int) {
                // values[1] is total settings count -> find the color based on these values
                var totalCount = (int)values[1];

                // A count above the total gives a negative percentage in the colour step and
                // therefore the lowest colour band.
                return CreateDashboardTextBlock(count, totalCount, _keys);
            }
            // Values that are not both ints, for example UnsetValue while a binding is still
            // loading, give null instead of throwing.
            return null;
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The binding is one way, so converting back is never expected.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a TextBlock for the Count number of settings to be displayed on the Dashboard
        /// </summary>
        /// <param name="count">The number of settings that are not optimized</param>
        /// <param name="overallCount">The total number of settings checked by RouterGuard</param>
        /// <param name="keys">Translation and style resource keys</param>
        /// <returns>TextBlock</returns>
        private TextBlock CreateDashboardTextBlock(int count, int overallCount, Dictionary<DashboardSettingsCountKey, string> keys) {
            // A new TextBlock is built on every conversion, so the result is never shared between
            // elements.
            var textBlock = new TextBlock();

            //If there are no settings are not optimized, return with a simple message
            if (count == 0) {
                // When all settings are optimized, no number is shown and the first part uses the
                // optimized style.
                AddTranslation(textBlock, keys[DashboardSettingsCountKey.AllOptimized1], keys[DashboardSettingsCountKey.RunOptimizedStyle]);
                AddTranslation(textBlock, keys[DashboardSettingsCountKey.AllOptimized2], keys[DashboardSettingsCountKey.RunSettingsStyle]);
                // Returning early skips the count run and the colour calculation completely.
                return textBlock;
            }

            //If there are settings that are not optimized, return with the count
            if (count == 1) {
                // Count 1 uses the singular texts; every other count above 0, including negative
                // values, takes the plural branch.
                AddTranslation(textBlock, keys[DashboardSettingsCountKey.OneNotOptimized1], keys[DashboardSettingsCountKey.RunNotOptimizedStyle]);
                // No key is passed, so only the number run is added between the two text parts.
                AddCountTranslation(textBlock, count, overallCount, keys[DashboardSettingsCountKey.RunNotOptimizedStyle]);
                AddTranslation(textBlock, keys[DashboardSettingsCountKey.OneNotOptimized2], keys[DashboardSettingsCountKey.RunSettingsStyle]);
            } else {
                AddTranslation(textBlock, keys[DashboardSettingsCountKey.MultipleNotOptimized1], keys[DashboardSettingsCountKey.RunNotOptimizedStyle]);
                AddCountTranslation(textBlock, count, overallCount, keys[DashboardSettingsCountKey.RunNotOptimizedStyle]);
                AddTranslation(textBlock, keys[DashboardSettingsCountKey.MultipleNotOptimized2], keys[DashboardSettingsCountKey.RunSettingsStyle]);
            }
            return textBlock;
        }

        /// <summary>
        /// Add a translation to the text block
        /// </summary>
        /// <param name="textBlock">Text block to add translation to</param>
        /// <param name="translationKey">Translation key to add</param>
        private void AddTranslation(TextBlock textBlock, string translationKey, string runStyle) {
            // Blank keys are skipped so that no empty run with an unresolved reference is added.
            if (string.IsNullOrWhiteSpace(translationKey)) {
                return;
            }
            var run = new Run();
            // SetResourceReference looks the style up dynamically, so theme changes apply without
            // rebuilding the TextBlock.
            run.SetResourceReference(Run.StyleProperty, runStyle);
            // The text is a dynamic resource reference, so switching the language updates the run
            // in place.
            run.SetResourceReference(Run.TextProperty, translationKey);

            textBlock.Inlines.Add(run);
        }

        /// <summary>
        /// Add a count to the text block that is styled to standout and optionally at a not recommended value
        /// </summary>
        /// <param name="textBlock">Text block to add count to</param>
        /// <param name="count">Count of settings that are not optimized</param>
        /// <param name="overallCount">Total number of settings checked by RouterGuard</param>
        /// <param name="runNotRecommendedStyle">Style resource key to use for the run number style</param>
        /// <param name="key">Optional parameter - String resource key for what is the count - turns the number bold if it is not recommended</param>
        private void AddCountTranslation(TextBlock textBlock, int count, int overallCount, string runNotRecommendedStyle, string key = null) {
            // The count is formatted with the invariant culture so digits never take
            // culture-specific forms.
            var runCount = new Run {
                Text = count.ToString(CultureInfo.InvariantCulture),
                FontSize = 25
            };
            runCount.SetResourceReference(Run.StyleProperty, runNotRecommendedStyle);
            // A local Foreground outranks the style's foreground, so the colour band always wins
            // over the style.
            runCount.Foreground = GetForegroundBrush(count, overallCount);
            textBlock.Inlines.Add(runCount);

            if (!string.IsNullOrWhiteSpace(key)) {
                var run = new Run();
                // This sets the size on the number run again, not on the new label run.
                runCount.FontSize = 25;
                run.SetResourceReference(Run.StyleProperty, runNotRecommendedStyle);
                run.SetResourceReference(Run.TextProperty, key);

                textBlock.Inlines.Add(run);
            }
        }

        /// <summary>
        /// Calculate the brush that should be used for the number and the dashboard progress bar
        /// </summary>
        /// <param name="count">Count of settings that are not optimized</param>
        /// <param name="overallCount">Total number of settings checked by RouterGuard</param>
        /// <returns>Brush to be used as the foreground color</returns>
        private Brush GetForegroundBrush(int count, int overallCount) {
            // The percentage of settings that are optimized. For example, 3 of 20 not optimized
            // gives (20-3)/20*100 = 85, so the second brush is used. A total of 0 divides by zero
            // and gives NaN or infinity, not an exception.
            var percent = (((double)overallCount - count) / overallCount) * 100;
            // At 40 or below, the first brush is used. NaN fails both comparisons and falls
            // through to the last brush.
            if (percent <= 40) {
                // FindResource throws if the key is missing from the application resources.
                return (Brush)Application.Current.FindResource("DashboardProgressBar.ForegroundCircle.Stroke1");
            } else if (percent <= 95) {
                return (Brush)Application.Current.FindResource("DashboardProgressBar.ForegroundCircle.Stroke2");
            } else {
                return (Brush)Application.Current.FindResource("DashboardProgressBar.ForegroundCircle.Stroke3");
            }
        }
    }
}
