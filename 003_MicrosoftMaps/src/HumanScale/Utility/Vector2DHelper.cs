#region Using Directives
using System.Collections.Generic;
using Microsoft.MapPoint.Geometry.VectorMath;
#endregion

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Extends the Vector2D class with some polygon collision detection methods.
    /// </summary>
    public static class Vector2DHelper
    {
        /// <summary>
        /// Determines a two-dimensional vector is within a polygon with unknown convexity.
        /// </summary>
        /// <param name="point">The vector to test for containment.</param>
        /// <param name="polygon">The polygon to test the containment of a vector with.</param>
        /// <returns>A boolean value indicating whether the vector is inside the polygon.</returns>
        public static bool IsInsidePolygon(this Vector2D point, IList<Vector2D> polygon)
        {
            if (polygon == null)
            {
                throw new System.ArgumentNullException("polygon");
            }

            // Fewer than three vertices enclose no area, so no point can be inside.
            if (polygon.Count < 3)
            {
                return false;
            }

            Vector2D first;
            Vector2D second;
            bool result = false;

            // Starting with the last vertex makes the first edge the closing edge, from the last
            // vertex back to the first.
            Vector2D last = polygon[polygon.Count - 1];

            for (int i = 0; i < polygon.Count; i++)
            {
                Vector2D current = polygon[i];

                // Ordering the edge endpoints by X keeps the cross-product test below oriented the
                // same way for every edge.
                if (current.X > last.X)
                {
                    first = last;
                    second = current;
                }
                else
                {
                    first = current;
                    second = last;
                }

                // The comparison is half-open in X, so a vertex shared by two edges is counted for
                // only one of them. The second test checks whether the point lies below the edge.
                if ((current.X < point.X) == (point.X <= last.X) /* edge "open" at one end */ &&
                    ((point.Y - first.Y) * (second.X - first.X) < (second.Y - first.Y) * (point.X - first.X)))
                {
                    // Each edge crossing toggles the result, so an odd number of crossings means
                    // the point is inside.
                    result = !result;
                }

                last = current;
            }

            return result;
        }
    }
}
