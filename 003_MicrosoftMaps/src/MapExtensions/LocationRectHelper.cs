using System;
using Microsoft.Maps.MapControl;

namespace Microsoft.Maps.MapExtensions
{
    /// <summary>
    /// Extends the LocationRect class with non-mutating helper methods for working with Map locations.
    /// </summary>
    public static class LocationRectHelper
    {
        /// <summary>
        /// Tests the containment of the input location within the location rectangle.
        /// </summary>
        /// <param name="locationRect">The rectangle to test for containment.</param>
        /// <param name="location">The location to test for containment.</param>
        /// <returns>A boolean value of true if the input location is within the location rectangle, otherwise false.</returns>
        public static bool Contains(this LocationRect locationRect, Location location)
        {
            if (locationRect == null)
            {
                throw new ArgumentNullException("locationRect");
            }

            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            // All four bounds are inclusive, so a location lying exactly on an edge counts as
            // contained.
            return location.Longitude <= locationRect.East &&
                   location.Longitude >= locationRect.West &&
                   location.Latitude <= locationRect.North &&
                   location.Latitude >= locationRect.South;
        }
    }
}
