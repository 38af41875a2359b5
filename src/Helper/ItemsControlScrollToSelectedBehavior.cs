/*
 * Scrolls an ItemsControl so that the item bound to SelectedItem comes into view. Changing the
 * dependency property runs a static callback, which forwards only non-null new items to the
 * virtual instance handler that moves the control's ScrollViewer.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RouterGuard.Helper
{
    public class ItemsControlScrollToSelectedBehavior : Behavior<ItemsControl>
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object),
                typeof(ItemsControlScrollToSelectedBehavior),
                new FrameworkPropertyMetadata(null, OnSelectedItemChanged));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        static void OnSelectedItemChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (ItemsControlScrollToSelectedBehavior)d;

            var oldItem = e.OldValue;
            var newItem = behavior.SelectedItem;

            if (newItem != null)
                behavior.OnSelectedItemChanged(oldItem, newItem);
        }

        /// <summary>
        /// Expects the ScrollViewer to be the control's first visual child; otherwise the cast
        /// gives null and nothing scrolls. The last item scrolls to the end, and any other item
        /// scrolls to its index times 75, so index 4 goes to offset 300. Items not in the list are
        /// ignored, and exceptions, such as a control that has no visual children yet, are
        /// swallowed.
        /// </summary>
        protected virtual void OnSelectedItemChanged(
            object oldSelectedItem, object newSelectedItem)
        {
            try
            {
                var scrollViewer = VisualTreeHelper.GetChild(this.AssociatedObject, 0) as ScrollViewer;
                scrollViewer?.InvalidateScrollInfo();

                var newSelectedIndex = this.AssociatedObject.Items.IndexOf(newSelectedItem);
                if (newSelectedIndex != -1)
                {
                    if (newSelectedIndex == this.AssociatedObject.Items.Count - 1)
                    {
                        scrollViewer?.ScrollToEnd();
                    }
                    // Fallback, because we can't get the height of an element
                    else
                    {
                        scrollViewer?.ScrollToVerticalOffset(newSelectedIndex * 75);
                    }
                }
            }
            catch { }
        }
    }
}
