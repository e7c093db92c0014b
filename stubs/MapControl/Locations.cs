// Stand-in for the map control's location types (Location, LocationRect, AltitudeReference) and for
// Orientation, which travels with them: plain data holders with the members 003 calls.
using Microsoft.MapPoint.Geometry.VectorMath;

namespace Microsoft.Maps.MapControl
{
    /// <summary>What an altitude is measured from.</summary>
    public enum AltitudeReference
    {
        SeaLevel,
        Ellipsoid
    }

    /// <summary>Latitude and longitude in degrees, altitude in metres above its reference.</summary>
    public class Location
    {
        public Location(double latitude, double longitude, double altitude, AltitudeReference altitudeReference)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
            AltitudeReference = altitudeReference;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public double Altitude { get; }

        public AltitudeReference AltitudeReference { get; }
    }

    /// <summary>A latitude/longitude box, edges in degrees.</summary>
    public class LocationRect
    {
        public LocationRect(double north, double west, double south, double east)
        {
            North = north;
            West = west;
            South = south;
            East = east;
        }

        public double North { get; }

        public double West { get; }

        public double South { get; }

        public double East { get; }
    }

    /// <summary>Which way a viewer looks, as a view direction and an up direction.</summary>
    public class Orientation
    {
        public Orientation(LookAtLookUp lookAtLookUp)
        {
            LookAtLookUp = lookAtLookUp;
        }

        public LookAtLookUp LookAtLookUp { get; }
    }
}
