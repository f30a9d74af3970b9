/*
 * Makes toggle buttons in a named group behave like radio buttons by sharing one static event.
 * While loaded, each button listens to that event. A click, or a call to ChangeSelection,
 * broadcasts a content label and a group name. Every listening button in that group then checks
 * itself only if its content text equals the label.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace SELREFEN.Win7.UI.Controls.Buttons
{
    public partial class SilverToggleButton : ToggleButton
    {
        /// <summary>
        /// Shared by all instances; it is null while no button is loaded.
        /// </summary>
        public static event Action<string, string> SelectionChanged;

        public static readonly DependencyProperty ButtonGroupProperty =
            DependencyProperty.Register("ToggleButtonGroup", typeof(string), typeof(SilverToggleButton), new PropertyMetadata(string.Empty));

        public SilverToggleButton()
        {
            InitializeComponent();

            Loaded += TextButtonLoaded;
            Unloaded += TextButtonUnloaded;
        }

        //Properties
        public string ToggleButtonGroup
        {
            get { return (string)GetValue(ButtonGroupProperty); }
            set { SetValue(ButtonGroupProperty, value); }
        }

        //Events
        void TextButtonUnloaded(object sender, RoutedEventArgs e)
        {
            // The static event would otherwise keep this button alive after it leaves the tree.
            // Loaded and Unloaded stay hooked, so a button loaded again joins its group again.
            SelectionChanged -= TextButtonSelectionChanged;
            Click -= NavTextButtonClick;
        }

        void TextButtonLoaded(object sender, RoutedEventArgs e)
        {
            SelectionChanged += TextButtonSelectionChanged;
            Click += NavTextButtonClick;
        }

        void NavTextButtonClick(object sender, RoutedEventArgs e)
        {
            // The broadcast also reaches the clicked button, so that button ends up checked even
            // if the toggle had just unchecked it.
            if(SelectionChanged != null)
            SelectionChanged(Content.ToString(), ToggleButtonGroup);
        }

        void TextButtonSelectionChanged(string obj,string grp)
        {
            if (ToggleButtonGroup != grp)
                return;

            // Buttons in one group whose content text is the same are all checked together.
            IsChecked = Content.ToString() == obj;
        }

        //Static Methods
        public static void ChangeSelection(string label, string group)
        {
            if(SelectionChanged != null)
            SelectionChanged(label,group);
        }
    }
}
