// Stands in for System.Device.Location (System.Device.dll of the .NET Framework, absent from Mono):
// the members ralmelio.bsynccore calls. There is no location provider here, and a watcher that was
// never started reports an unknown position, as the framework's does.
namespace System.Device.Location
{
    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate(double.NaN, double.NaN);

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public bool IsUnknown => double.IsNaN(Latitude) || double.IsNaN(Longitude);
    }

    public class GeoPosition<T>
    {
        public GeoPosition(DateTimeOffset timestamp, T position)
        {
            Timestamp = timestamp;
            Location = position;
        }

        public DateTimeOffset Timestamp { get; }
        public T Location { get; }
    }

    public class GeoCoordinateWatcher : IDisposable
    {
        public GeoPosition<GeoCoordinate> Position { get; } = new GeoPosition<GeoCoordinate>(DateTimeOffset.MinValue, GeoCoordinate.Unknown);

        public void Dispose()
        {
        }
    }
}
