/*
 * Map zoom buttons that report a step through ZoomMap: -1 for zoom out and +1 for zoom in. When
 * nothing is subscribed, a click does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SELREFEN.Win7.UI.Controls.Maps.MapBar
{
    public partial class MapControlBar : UserControl
    {
        public event Action<int> ZoomMap;
        
        public MapControlBar()
        {
            InitializeComponent();
        }

        private void ZoomOutClicked(object sender, RoutedEventArgs e)
        {
            if (ZoomMap != null)
                ZoomMap(-1);
        }

        private void ZoomInClicked(object sender, RoutedEventArgs e)
        {
            if (ZoomMap != null)
                ZoomMap(1);
        }
    }
}
