using System.ComponentModel;

namespace SELREFEN.Win7.UI
{
    /// <summary>
    /// Ovveride INotifyPropertyChanged to establish data binding to XAML
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// True only when the visual designer constructs the view model; derived classes can check
        /// it to skip runtime-only work.
        /// </summary>
        protected bool DesignMode { get; set; }

        public BaseViewModel()
        {
            DesignMode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }

        public object DataParameter { get; set; }

        #region Event Declarations

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Invoked when the RootFlowctrl goes to this control
        /// </summary>
        public virtual void Load()
        {
        }

        /// <summary>
        /// Invoked when the rootFlowctrl navigates away from this control.
        /// </summary>
        public virtual void UnLoad()
        {
        }

        #region Other Functions

        /// <summary>
        /// Call back function from BaseViewModel to the BaseUserControl
        /// </summary>
        /// <param name="propertyName"></param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Checks for subscribers first, because raising the event with no handlers attached
            // would throw a NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
