// Stand-in for the MapPoint coordinate-system library's WGS84 datum: a plain replacement with the
// members 003 calls. Ellipsoid a = 6378137 m with the flattening that Wgs84.cs states; angles in
// radians, heights above the ellipsoid in metres; earth-centred (ECEF) axes: x to latitude 0,
// longitude 0, y to longitude 90 E, z to the north pole.
using System;
using Microsoft.MapPoint.Geometry.VectorMath;

namespace Microsoft.MapPoint.CoordinateSystems
{
    public sealed class DatumWGS84
    {
        private const double A = 6378137.0;
        private const double Flattening = 0.003352810681182319;
        private const double E2 = Flattening * (2 - Flattening);

        private DatumWGS84()
        {
        }

        public static DatumWGS84 Instance { get; } = new DatumWGS84();

        /// <summary>Geodetic latitude, longitude, height to earth-centred x, y, z.</summary>
        public void ToGlobal(double latitude, double longitude, double altitude, ref double x, ref double y, ref double z)
        {
            double sinLat = Math.Sin(latitude), cosLat = Math.Cos(latitude);
            double n = A / Math.Sqrt(1 - E2 * sinLat * sinLat);
            x = (n + altitude) * cosLat * Math.Cos(longitude);
            y = (n + altitude) * cosLat * Math.Sin(longitude);
            z = (n * (1 - E2) + altitude) * sinLat;
        }

        /// <summary>Earth-centred x, y, z to geodetic latitude, longitude, height (fixed-point iteration on the latitude).</summary>
        public void FromGlobal(double x, double y, double z, out double latitude, out double longitude, out double altitude)
        {
            double p = Math.Sqrt(x * x + y * y);
            longitude = Math.Atan2(y, x);
            latitude = Math.Atan2(z, p * (1 - E2));
            for (int i = 0; i < 10; i++)
            {
                double s = Math.Sin(latitude);
                double next = Math.Atan2(z + E2 * A / Math.Sqrt(1 - E2 * s * s) * s, p);
                bool done = Math.Abs(next - latitude) < 1e-15;
                latitude = next;
                if (done)
                {
                    break;
                }
            }

            double sinLat = Math.Sin(latitude);
            altitude = p * Math.Cos(latitude) + z * sinLat - A * Math.Sqrt(1 - E2 * sinLat * sinLat);
        }

        /// <summary>Unit vector normal to the ellipsoid at the geodetic latitude and longitude.</summary>
        public Vector3D GetNormalVector(double latitude, double longitude)
        {
            return new Vector3D(Math.Cos(latitude) * Math.Cos(longitude), Math.Cos(latitude) * Math.Sin(longitude), Math.Sin(latitude));
        }
    }
}
