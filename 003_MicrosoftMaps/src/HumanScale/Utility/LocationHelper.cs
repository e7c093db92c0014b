using System;
using Microsoft.Maps.MapControl;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Extends the Location class with distance calculations and heading calculations
    /// to more accurately describe the features of a three-dimensional space.
    /// </summary>
    /// <remarks>
    /// The horizontal distance between two points is calculated on a sphere, while altitude
    /// is treated as a linear value. The horizontal and vertical distances are used as the
    /// two legs of a right triangle to calculate a single scalar distance between two points.
    /// </remarks>
    public static class LocationHelper
    {
        /// <summary>
        /// Calculates the distance between two locations as a scalar in three-dimensions.
        /// </summary>
        /// <param name="location">The first location.</param>
        /// <param name="other">The second location.</param>
        /// <returns>The distance between the two locations as a scalar.</returns>
        public static double Distance(this Location location, Location other)
        {
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // The horizontal distance is on the sphere and the vertical distance is linear. The
            // two are combined as the legs of a right triangle. For example, 300 m horizontal and
            // 400 m vertical give 500 m.
            double horizontalDistance = HorizontalDistance(location, other);
            double verticalDistance = VerticalDistance(location, other);

            // calculate the distance between the two points
            return Math.Sqrt(horizontalDistance * horizontalDistance + verticalDistance * verticalDistance);
        }

        /// <summary>
        /// Calculates the horizontal distance between the two locations, accounting for the
        /// spherical shape of the earth (well, our interpretation of the earth).
        /// </summary>
        /// <param name="location">The first location.</param>
        /// <param name="other">The second location.</param>
        /// <returns>The horizontal distance between the two locations.</returns>
        public static double HorizontalDistance(this Location location, Location other)
        {
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            return HorizontalDistance(location.Latitude, location.Longitude, other.Latitude, other.Longitude);
        }

        /// <summary>
        /// Calculates the horizontal distance between the latitude-longitude coordinates
        /// assuming that the earth is a sphere.
        /// </summary>
        /// <param name="lat1">The latitude of the first location</param>
        /// <param name="long1">The longitude of the first location.</param>
        /// <param name="lat2">The latitude of the second location.</param>
        /// <param name="long2">The longitude of the second location.</param>
        /// <returns>The horizontal distance between the two points in meters.</returns>
        /// <remarks>
        /// The radius of the sphere is the equatorial radius of 6378100 meters.
        /// </remarks>
        public static double HorizontalDistance(double lat1, double long1, double lat2, double long2)
        {
            // Identical coordinates return 0 directly. Rounding could otherwise leave the cosine
            // slightly off 1 and yield a small nonzero distance.
            if (lat1 == lat2 && long1 == long2)
            {
                return 0;
            }
            else
            {
                // Multiplying by π/180 converts degrees to the radians that Math.Sin and Math.Cos
                // expect.
                lat1 *= 0.017453292519943295;
                long1 *= 0.017453292519943295;
                lat2 *= 0.017453292519943295;
                long2 *= 0.017453292519943295;

                // calculation of the great-circle distance using the spherical law of cosines
                double cosine = Math.Sin(lat1) * Math.Sin(lat2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(long1 - long2);
                // Rounding can push the cosine slightly outside [-1, 1], where Math.Acos returns
                // NaN.
                cosine = Utility.DoubleHelper.Clip(cosine, -1, 1);

                // The central angle in radians times the sphere radius gives the arc length in
                // meters.
                return 6378100.0 * Math.Acos(cosine);
            }
        }

        /// <summary>
        /// Calculates the vertical distance between the two locations.
        /// Because vertical distance is linear rather than spherical, we need
        /// only to respect the altitude reference frame differentiation.
        /// </summary>
        /// <param name="location">The start location.</param>
        /// <param name="other">The end location.</param>
        /// <returns>The vertical distance from start to end.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when any parameter is null.</exception>
        public static double VerticalDistance(this Location location, Location other)
        {
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // Altitudes are compared only when both use the same reference and that reference is
            // not SeaLevel. Every other combination returns 0. The result is signed: location
            // minus other.
            if (location.AltitudeReference == other.AltitudeReference &&
                location.AltitudeReference != AltitudeReference.SeaLevel)
            {
                return location.Altitude - other.Altitude;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Performs the appropriate arithmetic to locate a new latitdue-longitude coordinate set
        /// from the parameter coordinates, with the provided distance displaced at the provided heading.
        /// Location instances are immutable--this is only a convenience wrapper.
        /// </summary>
        /// <param name="location">The starting point.</param>
        /// <param name="distance">The distance travelled to arrive at the new location.</param>
        /// <param name="heading">The heading of travel in radians clockwise from North.</param>
        /// <returns>The new location.</returns>
        public static Location Add(this Location location, double distance, double heading)
        {
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            // 40074784.20772212 is 2π × 6378100, the circumference in meters. Distance divided by
            // circumference, times 360, gives degrees. For example, 1000 m at heading 0 raises
            // latitude by about 0.008983°. Altitude and its reference are carried over unchanged.
            return new Location(
                location.Latitude + (((distance * Math.Cos(heading)) / 40074784.20772212) * 360),
                location.Longitude + (((distance * Math.Sin(heading)) / 40074784.20772212) * 360),
                location.Altitude,
                location.AltitudeReference);
        }
    }
}
