/*
 * Attached WPF properties that let a DataTemplate supply an element's visual state groups. Setting
 * VisualStateFromTemplate instantiates the template and moves its root's state groups onto the
 * target element. The target's own groups are replaced, and then its layout is refreshed.
 * VisualStateGroupTemplate is only stored and read back; it has no change callback.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace RouterGuard.Helper
{
    public class VisualStateExtensions : DependencyObject
    {
        public static readonly DependencyProperty VisualStateGroupTemplateProperty =
            DependencyProperty.RegisterAttached("VisualStateGroupTemplate",
                                                typeof(DataTemplate),
                                                typeof(VisualStateExtensions),
                                                new PropertyMetadata(null));

        public static readonly DependencyProperty VisualStateFromTemplateProperty =
            DependencyProperty.RegisterAttached("VisualStateFromTemplate",
                                                typeof(DataTemplate),
                                                typeof(VisualStateExtensions),
                                                new PropertyMetadata(null, VisualStateFromTemplateChanged));

        public static void SetVisualStateGroupTemplate(UIElement element, DataTemplate value)
        {
            element.SetValue(VisualStateGroupTemplateProperty, value);
        }

        public static DataTemplate GetVisualStateGroupTemplate(UIElement element)
        {
            return (DataTemplate) element.GetValue(VisualStateGroupTemplateProperty);
        }

        /// <summary>
        /// Reads the same attached value as GetVisualStateGroupTemplate.
        /// </summary>
        public static DataTemplate GetOverWidth(UIElement element)
        {
            return (DataTemplate) element.GetValue(VisualStateGroupTemplateProperty);
        }

        public static void SetVisualStateFromTemplate(UIElement element, DataTemplate value)
        {
            element.SetValue(VisualStateFromTemplateProperty, value);
        }

        public static DataTemplate GetVisualStateFromTemplate(UIElement element)
        {
            return (DataTemplate) element.GetValue(VisualStateFromTemplateProperty);
        }

        /// <summary>
        /// Runs on every change of VisualStateFromTemplate. Targets that are not FrameworkElements
        /// are ignored.
        /// </summary>
        private static void VisualStateFromTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement fe)
            {
                var targetStates = VisualStateManager.GetVisualStateGroups(fe);
                // Groups are copied only when the target already exposes a group collection.
                if (targetStates != null)
                {
                    // LoadContent builds a fresh instance of the template's content on each
                    // change. Its root must be a FrameworkElement, or the cast throws.
                    var sourceStates = VisualStateManager.GetVisualStateGroups((FrameworkElement) ((DataTemplate) e.NewValue).LoadContent());

                    // A template without state groups leaves the target's existing groups
                    // untouched rather than clearing them.
                    if (sourceStates != null && sourceStates.Count > 0)
                    {
                        targetStates.Clear();

                        foreach (var state in sourceStates)
                        {
                            targetStates.Add(state);
                        }
                    }
                }

                // Layout is refreshed even when no groups were copied.
                fe.UpdateLayout();
            }
        }
    }
}
