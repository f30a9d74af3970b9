/*
 * Shows weather tile overlays on a WPF map and animates them by frame. The constructor starts a
 * load of the layer collections from MapProvider without awaiting it; that load shows the latest
 * frame of a layer type and then subscribes to messenger messages that start or stop animation or
 * replace the layer data. During animation, PreloadNextLayer loads the next frame into the hidden
 * one of two tile layers and starts the timer, and each tick reveals that layer, hides the other,
 * reports the frame and preloads again. The state shared across these steps is displayingLayer,
 * frame, nextLayerToShow and isAnimating. Double-clicking the map adds a pushpin, and clicking a
 * pushpin removes it.
 */
using Microsoft.Maps.MapControl.WPF;

using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Maps;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Weather;
using SELREFEN.Win7.Services;
using System.Windows.Input;

namespace SELREFEN.Win7.UI.Controls.Maps
{
    public class MapLayerManager : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Fires once per frame: the tick handler stops it and PreloadNextLayer restarts it, so the
        /// interval is the delay between starting a frame's tile load and revealing it.
        /// </summary>
        private readonly DispatcherTimer animationTimer = new DispatcherTimer();
        private readonly MapTileLayer firstLayer = new MapTileLayer();
        private readonly Map mapSurface;
        private readonly MapTileLayer secondLayer = new MapTileLayer();
        /// <summary>
        /// Opacity of the visible overlay; the hidden layer sits at 0.
        /// </summary>
        private const double TransparencyValue = .8;
        /// <summary>
        /// Type last passed to ChangeMapLayer; GetCurrentMapLayer uses it to choose the collection
        /// the animation walks.
        /// </summary>
        private MapLayerType displayingLayer;
        /// <summary>
        /// Index in the current collection of the frame being loaded or shown. ChangeMapLayer does
        /// not reset it; IncrementFrame wraps it to 0.
        /// </summary>
        private int frame;
        private bool isAnimating;
        private MapLayers mapLayers;
        /// <summary>
        /// Which of the two tile layers receives the next frame's tiles; null until the first
        /// preload after a stop.
        /// </summary>
        private MapTileLayer nextLayerToShow;

        #region Constructor
              
        public MapLayerManager(Map map)
        {
            this.mapSurface = map;
            this.mapSurface.MouseDoubleClick += this.MapSurfaceDoubleClicked;


            // Default frame delay, which ChangeAnimationSpeed replaces.
            this.animationTimer.Interval = TimeSpan.FromMilliseconds(600);
            this.animationTimer.Tick += this.AnimationTimerTicked;
            
            // Not awaited, so the constructor returns before mapLayers is filled; a ChangeMapLayer
            // call in that window goes through its null branch and starts its own load.
            this.InitializeMapLayers(MapLayerType.Radar);
        }

        #endregion
              
        #region Public Methods

        /// <summary>
        /// Undoes the double-click subscription made in the constructor and the messenger
        /// subscriptions made by InitializeMapLayers.
        /// </summary>
        public void Dispose()
        {
            this.mapSurface.MouseDoubleClick -= this.MapSurfaceDoubleClicked;

            Messenger.UnRegister<MapLayersUpdated>(OnMapLayersUpdated);
            Messenger.UnRegister<MapAnimationStart>(OnMapAnimationStart);
            Messenger.UnRegister<MapAnimationStop>(OnMapAnimationStop);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Turns the click point into a geographic location, and marking the event handled stops it
        /// from routing on to other handlers.
        /// </summary>
        private void MapSurfaceDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            Location loc = this.mapSurface.ViewportPointToLocation(e.GetPosition(this.mapSurface));
            AddPushPin(loc);
            e.Handled = true;
        }

        private void OnMapAnimationStart(MapAnimationStart msg)
        {
            this.AnimateMap();
        }

        private void OnMapAnimationStop(MapAnimationStop msg)
        {
            this.StopAnimation();
            // Redraws the displayed type so the latest frame is back on firstLayer at full overlay
            // opacity, whichever layer the animation last showed.
            this.ChangeMapLayer(this.displayingLayer);
        }

        public event Action<MapLayerInfo> OnAnimationFrameChange;

        /// <summary>
        /// The new interval applies from the next timer start, which happens on each preload.
        /// </summary>
        public void ChangeAnimationSpeed(int milliSeconds)
        {
            this.animationTimer.Interval = TimeSpan.FromMilliseconds(milliSeconds);
        }
        
        #endregion
               
        #region Private Methods

        private void AnimationTimerTicked(object sender, EventArgs e)
        {
            // Once stopped here, the timer runs again only if PreloadNextLayer restarts it, so
            // animation ends after this frame if it was stopped or has fewer than two frames.
            this.animationTimer.Stop();
            // Reveal the layer loaded during the last interval and hide the other one, so only one
            // frame is visible.
            this.nextLayerToShow.Opacity = TransparencyValue;
            if (this.nextLayerToShow.Equals(this.firstLayer))
            {
                this.secondLayer.Opacity = 0d;
            }
            else
            {
                this.firstLayer.Opacity = 0d;
            }
                        
            // PreloadNextLayer advanced frame before loading these tiles, so layer[frame]
            // describes the frame now on screen.
            MapLayerInfoCollection layer = this.GetCurrentMapLayer();
            if (this.OnAnimationFrameChange != null)
            {
                this.OnAnimationFrameChange(layer[this.frame]);
            }

            Messenger.Send(new MapAnimationInfo
            {
                Info = layer[this.frame]
            });

            this.PreloadNextLayer();
        }

        /// <summary>
        /// Fetches all collections, shows the requested type, then replaces any earlier messenger
        /// subscriptions with new ones.
        /// </summary>
        private async Task InitializeMapLayers(MapLayerType typ)
        {
            MapProvider mp = new MapProvider();
            this.mapLayers = await mp.GetMapLayers();
            this.ChangeMapLayer(typ);


            //register here; a second load (see ChangeMapLayer) replaces the first one's handlers
            Messenger.UnRegister<MapLayersUpdated>(OnMapLayersUpdated);
            Messenger.UnRegister<MapAnimationStart>(OnMapAnimationStart);
            Messenger.UnRegister<MapAnimationStop>(OnMapAnimationStop);
            Messenger.Register<MapLayersUpdated>(OnMapLayersUpdated);
            Messenger.Register<MapAnimationStart>(OnMapAnimationStart);
            Messenger.Register<MapAnimationStop>(OnMapAnimationStop);
        }

        /// <summary>
        /// Replaces only the data; tiles already on the map stay until the next ChangeMapLayer or
        /// animation frame. A null payload keeps the current data.
        /// </summary>
        private void OnMapLayersUpdated(MapLayersUpdated msg)
        {
            if (msg.Layers != null)
            {
                this.mapLayers = msg.Layers;
            }
        }

        /// <summary>
        /// The pin takes its look from the application resource "LocationPin", and its DataContext
        /// gets a copy of the location for that template to bind to.
        /// </summary>
        private void AddPushPin(Location loc)
        {
            Pushpin pin = new Pushpin
                              {
                                  Height = 80,
                                  Width = 142,
                                  Location = new Location(loc.Latitude, loc.Longitude),
                                  Template = (ControlTemplate)Application.Current.Resources["LocationPin"],
                                  DataContext = new Location(loc.Latitude, loc.Longitude)
                              };
            pin.MouseLeftButtonDown += this.PushPinMouseDown;
            this.mapSurface.Children.Add(pin);
        }

        /// <summary>
        /// Clicking a pin removes it, and the handler is detached first so the removed pin no
        /// longer refers to this manager.
        /// </summary>
        private void PushPinMouseDown(object sender, MouseButtonEventArgs e)
        {
            Pushpin pin = sender as Pushpin;
            if (pin == null)
            {
                return;
            }
            pin.MouseLeftButtonDown -= this.PushPinMouseDown;
            this.mapSurface.Children.Remove(pin);
        }

        /// <summary>
        /// Stops any animation and empties the map, including pins and both tile layers, then shows
        /// the newest frame of the chosen type on firstLayer, announces it with MapAnimationInfo
        /// and adds a pin at the current view location. As async void, callers cannot await it.
        /// </summary>
        public async void ChangeMapLayer(MapLayerType type)
        {
            this.displayingLayer = type;
            this.StopAnimation();
            
            //first remove any map layers currently being displayed
            this.mapSurface.Children.Clear();

            //check the mapLayers are populated
            if (this.mapLayers == null)
            {
                // Covers a call that arrives before the constructor's unawaited load has filled
                // mapLayers. The load shows this type, and so also sets displayingLayer and the pin.
                await this.InitializeMapLayers(type);
                return;
            }

            MapLayerInfo layer;

            //add the new layer
            switch (type)
            {
                // None returns before firstLayer or a pin is added back, so the map stays empty.
                case MapLayerType.None:
                    this.firstLayer.Children.Clear();
                    return;

                // With no frames, every branch returns and leaves the map cleared, with no overlay
                // or pin.
                case MapLayerType.Radar:
                    if (this.mapLayers.Radar.Count == 0)
                        return;
                    
                    // The newest frame is the last entry: with 5 radar frames this takes index 4.
                    layer = this.mapLayers.Radar[this.mapLayers.Radar.Count - 1];
                    break;

                case MapLayerType.FutureRadar:
                    if (this.mapLayers.FutureRadar.Count == 0)
                        return;
                    
                    layer = this.mapLayers.FutureRadar[this.mapLayers.FutureRadar.Count - 1];
                    break;

                case MapLayerType.Clouds:

                    if (this.mapLayers.Clouds.Count == 0)
                        return;
                    

                    layer = this.mapLayers.Clouds[this.mapLayers.Clouds.Count - 1];

                    break;

                
                case MapLayerType.SatRad:
                    if (this.mapLayers.SatelliteRadar.Count == 0)
                        return;
                    
                    layer = this.mapLayers.SatelliteRadar[this.mapLayers.SatelliteRadar.Count - 1];
                    break;
                case MapLayerType.Temp:

                    if (this.mapLayers.Temp.Count == 0)
                        return;
                    
                    layer = this.mapLayers.Temp[this.mapLayers.Temp.Count - 1];
                    break;

                case MapLayerType.FeelsLike:
                    if (this.mapLayers.FeelsLike.Count == 0)
                        return;
                    
                    layer = this.mapLayers.FeelsLike[this.mapLayers.FeelsLike.Count - 1];

                    break;

                case MapLayerType.UV:
                    if (this.mapLayers.UV.Count == 0)
                        return;
                    
                    layer = this.mapLayers.UV[this.mapLayers.UV.Count - 1];

                    break;

                case MapLayerType.Rain:
                    if (this.mapLayers.Rain.Count == 0)
                        return;
                    
                    layer = this.mapLayers.Rain[this.mapLayers.Rain.Count - 1];

                    break;

                case MapLayerType.Snow:

                    if (this.mapLayers.Snow.Count == 0)
                        return;
                    
                    layer = this.mapLayers.Snow[this.mapLayers.Snow.Count - 1];
                    break;

                case MapLayerType.WindSpeed:
                    if (this.mapLayers.WindSpeed.Count == 0)
                        return;

                    layer = this.mapLayers.WindSpeed[this.mapLayers.WindSpeed.Count - 1];

                    break;

                case MapLayerType.Dewpoint:
                    if (this.mapLayers.DewPoint.Count == 0)
                        return;
                    
                    layer = this.mapLayers.DewPoint[this.mapLayers.DewPoint.Count - 1];
                    break;

                // Any other type leaves the map cleared and shows nothing.
                default:
                    return;
            }

            MapAnimationInfo animationInfo = new MapAnimationInfo();
            animationInfo.Info = layer;
            Messenger.Send<MapAnimationInfo>(animationInfo);
            // Only firstLayer carries the static frame; secondLayer is used only during animation.
            this.firstLayer.TileSource = new TileSource(layer.TileSourceUrl);

            this.firstLayer.Opacity = TransparencyValue;

            if (!this.mapSurface.Children.Contains(this.firstLayer))
            {
                this.mapSurface.Children.Add(this.firstLayer);
            }
            //now be sure if the second layer is on remove it
            if (this.mapSurface.Children.Contains(this.secondLayer))
            {
                this.mapSurface.Children.Remove(this.secondLayer);
            }

            //put back the pushpin
            this.AddPushPin(new Location(AppServices.Locations.CurrentViewLocation.Latitude, AppServices.Locations.CurrentViewLocation.Longitude));
        }

        /// <summary>
        /// Adds secondLayer, empty and transparent, so both alternating layers are on the map
        /// before the first preload. Nothing animates unless the current collection has at least
        /// two frames.
        /// </summary>
        public void AnimateMap()
        {
            if (!this.mapSurface.Children.Contains(this.secondLayer))
            {
                this.secondLayer.TileSource = new TileSource();
                this.secondLayer.Opacity = 0d;
                this.mapSurface.Children.Add(this.secondLayer);
            }

            this.isAnimating = true;
            this.PreloadNextLayer();
        }
        
        /// <summary>
        /// Stops further ticks and removes secondLayer, leaving firstLayer as the only overlay.
        /// </summary>
        public void StopAnimation()
        {
            this.isAnimating = false;
            this.animationTimer.Stop();
            // The next start loads its first frame behind firstLayer, where ChangeMapLayer puts the
            // latest frame.
            this.nextLayerToShow = null;
            
            if (this.mapSurface.Children.Contains(this.secondLayer))
            {
                this.mapSurface.Children.Remove(this.secondLayer);
            }
        }

        /// <summary>
        /// Returns null for None and for unknown types; PreloadNextLayer and IncrementFrame treat
        /// null as nothing to animate.
        /// </summary>
        private MapLayerInfoCollection GetCurrentMapLayer()
        {
            switch (this.displayingLayer)
            {
                case MapLayerType.None:
                    return null;
                case MapLayerType.Radar:
                    return this.mapLayers.Radar;
                case MapLayerType.FutureRadar:
                    return this.mapLayers.FutureRadar;
                case MapLayerType.Clouds:
                    return this.mapLayers.Clouds;
                case MapLayerType.SatRad:
                    return this.mapLayers.SatelliteRadar;
                case MapLayerType.Temp:
                    return this.mapLayers.Temp;
                case MapLayerType.FeelsLike:
                    return this.mapLayers.FeelsLike;
                case MapLayerType.UV:
                    return this.mapLayers.UV;
                case MapLayerType.Rain:
                    return this.mapLayers.Rain;
                case MapLayerType.Snow:
                    return this.mapLayers.Snow;
                case MapLayerType.WindSpeed:
                    return this.mapLayers.WindSpeed;
                case MapLayerType.Dewpoint:
                    return this.mapLayers.DewPoint;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Wraps past the end: with 4 frames, frame 3 becomes 4, which exceeds 3, so it resets to
        /// 0. With no collection the increment still happens but no wrap is applied.
        /// </summary>
        private void IncrementFrame()
        {
            this.frame++;

            MapLayerInfoCollection maps = this.GetCurrentMapLayer();
            if (maps == null)
            {
                return;
            }
            if (this.frame > maps.Count - 1)
            {
                this.frame = 0;
            }
        }

        /// <summary>
        /// Advances the frame, loads its tiles into the layer that is not showing and starts the
        /// timer whose tick reveals it.
        /// </summary>
        private void PreloadNextLayer()
        {
            if (!this.isAnimating)
            {
                return;
            }

            MapLayerInfoCollection maps = this.GetCurrentMapLayer();
            // A single frame has nothing to loop to, so no timer is started and the tick chain
            // ends here.
            if (maps == null || maps.Count < 2)
            {
                return;
            }

            this.IncrementFrame();
            if (this.nextLayerToShow == null)
            {
                this.nextLayerToShow = this.firstLayer;
            }


            // The two tile layers take turns. On the first pass after a stop null becomes firstLayer
            // and then flips to secondLayer, so the first looped frame loads behind the latest frame
            // that ChangeMapLayer put on firstLayer.
            this.nextLayerToShow = object.Equals(this.nextLayerToShow, this.firstLayer) ? this.secondLayer : this.firstLayer;

            // Kept hidden while its tiles load; the timer tick makes it visible.
            this.nextLayerToShow.Opacity = 0;
            this.nextLayerToShow.TileSource = new TileSource(maps[this.frame].TileSourceUrl);
            this.animationTimer.Start();
        }

     
        /// <summary>
        /// Raises PropertyChanged for the given name if anyone is subscribed.
        /// </summary>
        protected void RaisePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        
        #endregion
    }
}
