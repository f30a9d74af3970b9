/*
 * Draws one pollen reading as a coloured bar, with a label for the pollen type and a caption for
 * the severity. The reading arrives through the Pollen dependency property, and its change
 * callback restyles the bar, label and caption from the reading's type, level and description. A
 * null reading shows "No Data Available" with an empty, transparent bar, and the constructor
 * applies the same look when no reading is set yet.
 */
using System.Windows;
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.UI.Controls.Seasonal.Pollen
{
    /// <summary>
    /// Interaction logic for Chart.xaml
    /// </summary>
    public partial class Chart : BaseUserControl
    {
        /// <summary>
        /// Defaults to null, and every change goes through OnPollenTypeChanged.
        /// </summary>
        public static readonly DependencyProperty PollenProperty =
            DependencyProperty.Register(
            "Pollen",
            typeof(WxIndex),
            typeof(Chart), new PropertyMetadata(null, OnPollenTypeChanged));

        public WxIndex Pollen
        {
            get { return (WxIndex)GetValue(PollenProperty); }
            set { SetValue(PollenProperty, value); }
        }

        public Chart()
        {
            this.InitializeComponent();

            // When nothing has set Pollen by the time the control is built, it shows the no-data
            // look until the callback restyles it.
            if (Pollen == null)
            {
                Allergy.Text = "No Data Available";
                PollenLevel.Fill = System.Windows.Media.Brushes.Transparent;
                Severity.Text = string.Empty;
                Severity.Foreground = System.Windows.Media.Brushes.White;
                Severity.Margin = new Thickness(0);
            }
        }

        /// <summary>
        /// Static because dependency property callbacks are; it reaches the instance through target
        /// and ignores any object that is not a Chart.
        /// </summary>
        private static void OnPollenTypeChanged(DependencyObject target, DependencyPropertyChangedEventArgs eventArgs)
        {
            var pollenChart = target as Chart;
            if (pollenChart == null)
            {
                return;
            }

            pollenChart.Pollen = eventArgs.NewValue as WxIndex;
            // A null reading clears the bar and caption the same way the constructor does, then
            // stops.
            if (pollenChart.Pollen == null)
            {
                pollenChart.Allergy.Text = "No Data Available";
                pollenChart.PollenLevel.Fill = System.Windows.Media.Brushes.Transparent;
                pollenChart.Severity.Text = string.Empty;
                pollenChart.Severity.Foreground = System.Windows.Media.Brushes.White;
                pollenChart.Severity.Margin = new Thickness(0);
                return;
            }
            

            // Only the three pollen types set the label; any other type keeps whatever label was
            // shown before.
            switch (pollenChart.Pollen.IndexType)
            {
                case WxIndexType.TreePollen:
                    pollenChart.Allergy.Text = "Tree Pollen";
                    break;
                case WxIndexType.GrassPollen:
                    pollenChart.Allergy.Text = "Grass Pollen";
                    break;
                case WxIndexType.WeedPollen:
                    pollenChart.Allergy.Text = "Weed Pollen";
                    break;
            }

            // Black is the caption colour for levels 1 to 4; level 0 and unknown levels switch it
            // back to white.
            pollenChart.Severity.Foreground = System.Windows.Media.Brushes.Black;

            // Levels 0 to 4 each pick a colour and a bar height of 8 × (level + 1), so level 2
            // gives a yellow bar 24 high. Every case uppercases Description for the caption.
            switch (pollenChart.Pollen.Value)
            {
                case 0:
                    pollenChart.PollenLevel.Fill = System.Windows.Media.Brushes.Gray;
                    pollenChart.Severity.Text = pollenChart.Pollen.Description.ToUpper();
                    pollenChart.Severity.Foreground = System.Windows.Media.Brushes.White;
                    pollenChart.Severity.Margin = new Thickness(0);
                    pollenChart.PollenLevel.Height = 8;
                    break;

                case 1:
                    pollenChart.PollenLevel.Fill = System.Windows.Media.Brushes.Green;
                    pollenChart.Severity.Text = pollenChart.Pollen.Description.ToUpper();
                    pollenChart.Severity.Margin = new Thickness(8);
                    pollenChart.PollenLevel.Height = 16;
                    break;
                    
                case 2:
                    pollenChart.PollenLevel.Fill = System.Windows.Media.Brushes.Yellow;
                    pollenChart.Severity.Text = pollenChart.Pollen.Description.ToUpper();
                    pollenChart.Severity.Margin = new Thickness(5);
                    pollenChart.PollenLevel.Height = 24;
                    break;
                    
                case 3:
                    pollenChart.PollenLevel.Fill = System.Windows.Media.Brushes.DarkOrange;
                    pollenChart.Severity.Text = pollenChart.Pollen.Description.ToUpper();
                    pollenChart.Severity.Margin = new Thickness(0);
                    pollenChart.PollenLevel.Height = 32;
                    break;
                    
                case 4:
                    pollenChart.PollenLevel.Fill = System.Windows.Media.Brushes.Red;
                    pollenChart.Severity.Text = pollenChart.Pollen.Description.ToUpper();
                    pollenChart.Severity.Margin = new Thickness(0);
                    pollenChart.PollenLevel.Height = 40;
                    break;
                   

                // Any other level makes the bar transparent but does not set its height, so the
                // height from the previous reading stays.
                default:
                    pollenChart.PollenLevel.Fill = System.Windows.Media.Brushes.Transparent;
                    pollenChart.Severity.Text = pollenChart.Pollen.Description.ToUpper();
                    pollenChart.Severity.Foreground = System.Windows.Media.Brushes.White;
                    pollenChart.Severity.Margin = new Thickness(0);
                    break;
            }
        }
    }
}
