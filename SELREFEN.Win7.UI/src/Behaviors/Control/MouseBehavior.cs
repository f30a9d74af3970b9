using System.Windows;
using System.Windows.Input;

namespace SELREFEN.Win7.UI.Behaviors.Control
{
    /// <summary>
    /// Attached property that runs a RelayCommand when a Control is double-clicked.
    /// </summary>
    public static class MouseBehavior
    {
        public static DependencyProperty MouseDoubleClickCommandProperty =
            DependencyProperty.RegisterAttached(
                "MouseDoubleClick",
                typeof(RelayCommand),
                typeof(MouseBehavior),
                new FrameworkPropertyMetadata(null, DoubleClickChanged));

        public static void SetMouseDoubleClick(DependencyObject target, RelayCommand value)
        {
            target.SetValue(MouseDoubleClickCommandProperty, value);
        }

        public static RelayCommand GetMouseDoubleClick(DependencyObject target)
        {
            return (RelayCommand)target.GetValue(MouseDoubleClickCommandProperty);
        }

        /// <summary>
        /// Handlers are hooked only when the value goes from null to a command, and unhooked when it
        /// goes back to null. Swapping one command for another keeps the existing hooks, since the
        /// handler reads the current value at click time.
        /// </summary>
        private static void DoubleClickChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var element = target as System.Windows.Controls.Control;

            // Let's make sure we have an element to attach the behavior
            if (element == null)
                return;

            // If the new value is not null and the old value is null we need to attach our behavior
            if (e.NewValue != null && e.OldValue == null)
            {
                element.MouseDoubleClick += ElementMouseDoubleClick;
                element.Unloaded += ElementUnloaded;
            }
            // If the new value is null and the old value is not null we need to detach our behavior
            else if (e.NewValue == null && e.OldValue != null)
            {
                element.MouseDoubleClick -= ElementMouseDoubleClick;
                element.Unloaded -= ElementUnloaded;
                element.Loaded -= ElementLoaded;
            }
        }

        /// <summary>
        /// Detaches both handlers when the control unloads, and attaches them again when it is
        /// loaded again.
        /// </summary>
        private static void ElementUnloaded(object sender, RoutedEventArgs e)
        {
            var element = sender as System.Windows.Controls.Control;
            if (element == null)
                return;
            element.MouseDoubleClick -= ElementMouseDoubleClick;
            element.Unloaded -= ElementUnloaded;
            element.Loaded += ElementLoaded;
        }

        private static void ElementLoaded(object sender, RoutedEventArgs e)
        {
            var element = sender as System.Windows.Controls.Control;
            if (element == null)
                return;
            element.Loaded -= ElementLoaded;
            element.MouseDoubleClick += ElementMouseDoubleClick;
            element.Unloaded += ElementUnloaded;
        }


        // This is the event (something that the behavior listens to - when it is raised we want to do something)
        private static void ElementMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The command is looked up at click time, and the control itself is passed as the
            // parameter.
            var element = (UIElement)sender;

            // Let's get the command from the element
            var command = (RelayCommand)element.GetValue(MouseDoubleClickCommandProperty);

            // Let's invoke the command
            command.Execute(sender);
        }
    }
}
