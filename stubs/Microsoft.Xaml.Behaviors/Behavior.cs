// Stand-in for the Microsoft.Xaml.Behaviors library: Behavior<T> and the Interaction.Behaviors attached collection.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A Freezable, so that bindings on a behavior see the DataContext of the element it is attached to.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        protected DependencyObject AssociatedObjectBase { get; private set; }

        /// <summary>
        /// Only records the object; Microsoft.Xaml.Behaviors also throws on a second owner or on a
        /// type that does not fit, then calls OnAttached.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObjectBase = dependencyObject;
        }

        protected override Freezable CreateInstanceCore() => (Freezable)System.Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject => (T)AssociatedObjectBase;
    }

    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        internal DependencyObject Owner { get; set; }

        /// <summary>
        /// Removed behaviors stay attached here, unlike the library.
        /// </summary>
        public BehaviorCollection()
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (_, e) =>
            {
                foreach (Behavior behavior in e.NewItems ?? new Behavior[0])
                {
                    behavior.Attach(Owner);
                }
            };
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("AttachedBehaviorCollection", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj.GetValue(BehaviorsProperty) is not BehaviorCollection behaviors)
            {
                behaviors = new BehaviorCollection { Owner = obj };
                obj.SetValue(BehaviorsProperty, behaviors);
            }

            return behaviors;
        }
    }
}
