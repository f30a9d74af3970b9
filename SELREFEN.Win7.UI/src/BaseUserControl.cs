using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SELREFEN.Win7.UI.Controls
{
    /// <summary>
    /// Base class for all users controls to inherit from.
    /// Used for autoloading/unloading of control.
    /// </summary>
    public class BaseUserControl : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(BaseViewModel), typeof(BaseUserControl),
                                        new PropertyMetadata(null));

        protected bool DesignMode { get; set; }

        /// <summary>
        /// Hooks load and unload so the assigned view model follows the control's time in the
        /// visual tree.
        /// </summary>
        public BaseUserControl()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            DesignMode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }

        //minimize memory allocations by not creating a new view model 
        //each time we revisit a user control / page

        public BaseViewModel ViewModel
        {
            get { return (BaseViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public object ViewModelParameter { get; set; }

        #region Event Declarations

        /// <summary>
        /// Separate from the view model's event; it is raised only for this control's own
        /// properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Other Functions

        /// <summary>
        /// Runs every time the control leaves the tree. The same view model instance is kept so it
        /// can be loaded again.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.UnLoad();
        }

        /// <summary>
        /// Order matters. DataParameter is set before Load so Load can read it, and DataContext is
        /// set last so bindings see the loaded state. With no ViewModel, the DataContext is left
        /// unchanged.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.DataParameter = ViewModelParameter;
                ViewModel.Load();
                DataContext = ViewModel;
            }
        }

        /// <summary>
        /// Call back function from BaseViewModel to the BaseUserControl
        /// </summary>
        /// <param name="propertyName"></param>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
