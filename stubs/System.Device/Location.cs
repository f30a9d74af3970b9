// Stand-in for the .NET Framework's System.Device assembly (the GPS device API), which Mono
// lacks. It holds only the members LocationService uses. There is no device here: a watcher
// never reports a position.
namespace System.Device.Location
{
    public enum GeoPositionStatus
    {
        Ready,
        NoData
    }

    public class GeoCoordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GeoPosition<T>
    {
        public T Location { get; set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        public GeoPosition<T> Position { get; private set; }
    }

    public class GeoCoordinateWatcher
    {
        public GeoCoordinateWatcher()
        {
            Status = GeoPositionStatus.NoData;
            Position = new GeoPosition<GeoCoordinate> { Location = new GeoCoordinate() };
        }

        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public GeoPositionStatus Status { get; private set; }

        public GeoPosition<GeoCoordinate> Position { get; private set; }
    }
}
