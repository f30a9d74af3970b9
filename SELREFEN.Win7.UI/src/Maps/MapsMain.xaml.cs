using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Maps.MapControl.WPF;
using SELREFEN.Win7.Models.Maps;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Weather;
using SELREFEN.Win7.UI.Controls.Buttons;

namespace SELREFEN.Win7.UI.Controls.Maps
{
    /// <summary>
    /// The weather map page: the map centred on the viewing location, one overlay layer at a time,
    /// its legend, the frame time and a play button that loops the layer's frames.
    /// </summary>
    public partial class MapsMain : BaseUserControl
    {
        private MapLayerManager layerManager;

        public MapsMain()
        {
            InitializeComponent();
            Loaded += MapsMainLoaded;
            Unloaded += MapsMainUnloaded;
        }

        void MapsMainLoaded(object sender, RoutedEventArgs e)
        {
            var loc = AppServices.Locations.CurrentViewLocation;
            MapSurface.Center = new Location(loc.Latitude, loc.Longitude);
            Messenger.Register<MapAnimationInfo>(OnMapAnimationInfo);
            ControlBar.ZoomMap += ZoomMap;
            layerManager = new MapLayerManager(MapSurface);
            ShowLegend(MapLayerType.Radar);
        }

        void MapsMainUnloaded(object sender, RoutedEventArgs e)
        {
            Messenger.UnRegister<MapAnimationInfo>(OnMapAnimationInfo);
            ControlBar.ZoomMap -= ZoomMap;
            layerManager.StopAnimation();
            layerManager.Dispose();
        }

        private void ZoomMap(int step)
        {
            MapSurface.ZoomLevel += step;
        }

        private void OnMapAnimationInfo(MapAnimationInfo msg)
        {
            FrameTime.Text = msg.Info.Effective.HasValue ? msg.Info.Effective.Value.ToString("h:mm tt") : string.Empty;
        }

        private void LayerClicked(object sender, RoutedEventArgs e)
        {
            var type = (MapLayerType)Enum.Parse(typeof(MapLayerType), ((SilverToggleButton)sender).Content.ToString());
            // Changing the layer stops any loop.
            PlayBtn.IsPlaying = false;
            layerManager.ChangeMapLayer(type);
            ShowLegend(type);
        }

        private void PlayClicked(object sender, RoutedEventArgs e)
        {
            PlayBtn.IsPlaying = !PlayBtn.IsPlaying;
            if (PlayBtn.IsPlaying)
                Messenger.Send(new MapAnimationStart());
            else
                Messenger.Send(new MapAnimationStop());
        }

        private void ShowLegend(MapLayerType type)
        {
            // A layer without a legend gives an empty string, and no legend URL is set until the
            // server settings arrive.
            Uri legend;
            Legend.Source = Uri.TryCreate(new MapProvider().GetMapLegend(type), UriKind.Absolute, out legend) ? new BitmapImage(legend) : null;
        }
    }
}
