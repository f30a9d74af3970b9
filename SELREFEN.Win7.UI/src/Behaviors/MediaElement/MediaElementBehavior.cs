using System.Windows;

namespace SELREFEN.Win7.UI.Behaviors.MediaElement
{
    /// <summary>
    /// Attached property that runs a RelayCommand when a MediaElement finishes playback.
    /// </summary>
    public class MediaElementBehavior
    {
        public static DependencyProperty MediaEndedCommandProperty =
            DependencyProperty.RegisterAttached("MediaEnded", typeof(RelayCommand), typeof(MediaElementBehavior),
                                                new FrameworkPropertyMetadata(null, MediaEndedChanged));

        public static void SetMediaEnded(DependencyObject target, RelayCommand value)
        {
            target.SetValue(MediaEndedCommandProperty, value);
        }

        public static RelayCommand GetMediaEnded(DependencyObject target)
        {
            return (RelayCommand)target.GetValue(MediaEndedCommandProperty);
        }

        /// <summary>
        /// Only MediaElement targets are hooked, and only on a change from null to a command; a
        /// change back to null unhooks them. Later command swaps are picked up by the lookup in
        /// ElementMediaEnded.
        /// </summary>
        private static void MediaEndedChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var element = target as System.Windows.Controls.MediaElement;

            // Let's make sure we have an element to attach the behavior
            if (element == null)
                return;

            // If the new value is not null and the old value is null we need to attach our behavior
            if (e.NewValue != null && e.OldValue == null)
            {
                element.MediaEnded += ElementMediaEnded;
                element.Unloaded += ElementUnloaded;
            }
            // If the new value is null and the old value is not null we need to detach our behavior
            else if (e.NewValue == null && e.OldValue != null)
            {
                element.MediaEnded -= ElementMediaEnded;
                element.Unloaded -= ElementUnloaded;
                element.Loaded -= ElementLoaded;
            }
        }


        // This is the event (something that the behavior listens to - when it is raised we want to do something)
        private static void ElementMediaEnded(object sender, RoutedEventArgs e)
        {
            // Reads the command when playback ends and passes the MediaElement as the parameter.
            var element = (UIElement)sender;

            // Let's get the command from the element
            var command = (RelayCommand)element.GetValue(MediaEndedCommandProperty);

            // Let's invoke the command
            command.Execute(sender);
        }

        /// <summary>
        /// Removes both handlers on unload, which ends command calls for this element until it is
        /// loaded again.
        /// </summary>
        private static void ElementUnloaded(object sender, RoutedEventArgs e)
        {
            var element = sender as System.Windows.Controls.MediaElement;
            if (element == null)
                return;
            element.MediaEnded -= ElementMediaEnded;
            element.Unloaded -= ElementUnloaded;
            element.Loaded += ElementLoaded;
        }

        private static void ElementLoaded(object sender, RoutedEventArgs e)
        {
            var element = sender as System.Windows.Controls.MediaElement;
            if (element == null)
                return;
            element.Loaded -= ElementLoaded;
            element.MediaEnded += ElementMediaEnded;
            element.Unloaded += ElementUnloaded;
        }
    }
}
