using System;
using System.Windows;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Extension methods for Point.
    /// </summary>
    public static class PointHelper
    {
        /// <summary>
        /// Adds two Points.
        /// </summary>
        /// <param name="self">Left-hand side of the addition.</param>
        /// <param name="other">Right-hand side of the addition.</param>
        /// <returns>A new Point with the sum.</returns>
        public static Point Add(this Point self, Point other)
        {
            // Point is a value type, so neither argument changes.
            return new Point(self.X + other.X, self.Y + other.Y);
        }

        /// <summary>
        /// Computes the distance between two points in 2D.
        /// </summary>
        /// <param name="self">First point.</param>
        /// <param name="other">Second point.</param>
        /// <returns>The distance between the points.</returns>
        public static double Distance(this Point self, Point other)
        {
            double deltaX = self.X - other.X;
            double deltaY = self.Y - other.Y;

            // Euclidean distance. Example: (0, 0) and (3, 4) are 5 apart.
            return Math.Sqrt((deltaX * deltaX) + (deltaY * deltaY));
        }
    }
}
