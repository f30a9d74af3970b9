using System.Windows;

namespace SELREFEN.Win7
{
    /// <summary>
    /// Interaction logic for AppHost.xaml
    /// </summary>
    public partial class AppHost : Window
    {
        public AppHost()
        {
            InitializeComponent();
            // Hidden but open, so the app keeps running when other windows close.
            this.Hide();
        }

       
    }
}
