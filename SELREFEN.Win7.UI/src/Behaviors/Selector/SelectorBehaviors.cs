using System.Windows;
using System.Windows.Controls;

namespace SELREFEN.Win7.UI.Behaviors.Selector
{
    /// <summary>
    /// Attached property that runs a RelayCommand whenever a Selector such as a ListBox, ComboBox
    /// or TabControl changes its selection.
    /// </summary>
    public static class SelectorBehaviors
    {
        public static DependencyProperty SelectionChangedCommandProperty =
            DependencyProperty.RegisterAttached(
                "SelectionChanged",
                typeof(RelayCommand),
                typeof(SelectorBehaviors),
                new FrameworkPropertyMetadata(null, SelectionChanged));

        #region Get and Set

        public static void SetSelectionChanged(DependencyObject target, RelayCommand value)
        {
            target.SetValue(SelectionChangedCommandProperty, value);
        }

        public static RelayCommand GetSelectionChanged(DependencyObject target)
        {
            return (RelayCommand)target.GetValue(SelectionChangedCommandProperty);
        }

        #endregion

        #region Handle PropertyChanged

        /// <summary>
        /// Works on any Selector subclass. Handlers are added only when the value goes from null to
        /// a command, and removed when it goes back to null.
        /// </summary>
        private static void SelectionChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var element = target as System.Windows.Controls.Primitives.Selector;

            // Let's make sure we have an element to attach the behavior
            if (element == null)
                return;

            // If the new value is not null and the old value is null we need to attach our behavior
            if (e.NewValue != null && e.OldValue == null)
            {
                element.SelectionChanged += ElementSelectionChanged;
                element.Unloaded += ElementUnloaded;
            }
            // If the new value is null and the old value is not null we need to detach our behavior
            else if (e.NewValue == null && e.OldValue != null)
            {
                element.SelectionChanged -= ElementSelectionChanged;
                element.Unloaded -= ElementUnloaded;
                element.Loaded -= ElementLoaded;
            }
        }

        /// <summary>
        /// Unhooks both handlers on unload and hooks them again on the next load.
        /// </summary>
        private static void ElementUnloaded(object sender, RoutedEventArgs e)
        {
            var element = sender as System.Windows.Controls.Primitives.Selector;
            if (element == null)
                return;
            element.SelectionChanged -= ElementSelectionChanged;
            element.Unloaded -= ElementUnloaded;
            element.Loaded += ElementLoaded;
        }

        private static void ElementLoaded(object sender, RoutedEventArgs e)
        {
            var element = sender as System.Windows.Controls.Primitives.Selector;
            if (element == null)
                return;
            element.Loaded -= ElementLoaded;
            element.SelectionChanged += ElementSelectionChanged;
            element.Unloaded += ElementUnloaded;
        }

        #endregion

        #region Invoke Event

        // This is the event (something that the behavior listens to - when it is raised we want to do something)

        private static void ElementSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so a selector nested inside this one
            // also triggers the command. The parameter is this element's SelectedItem, not the
            // control, and it is null when the selection is cleared.
            var element = (System.Windows.Controls.Primitives.Selector)sender;

            // Let's get the command from the element
            var command = (RelayCommand)element.GetValue(SelectionChangedCommandProperty);

            // Let's invoke the command with the selected value
            command.Execute(element.SelectedItem);
        }

        #endregion
    }
}
