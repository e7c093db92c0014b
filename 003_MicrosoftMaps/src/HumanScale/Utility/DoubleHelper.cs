using System;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Extensions for the Double type.
    /// </summary>
    public static class DoubleHelper
    {
        /// <summary>
        /// Performs linear interpolation between two doubles.
        /// </summary>
        /// <param name="from">From value.</param>
        /// <param name="to">To value.</param>
        /// <param name="progress">Transition progress [0, 1].</param>
        /// <returns>Transition value.</returns>
        public static double Lerp(this double from, double to, double progress)
        {
            // Progress outside [0, 1] extrapolates. Example: from 10 to 20 at 0.25 gives 12.5.
            return from + ((to - from) * progress);
        }

        /// <summary>
        /// Forces a value into an interval keeping the original value if possible.
        /// </summary>
        /// <param name="value">Value to clip.</param>
        /// <param name="min">Minumum value.</param>
        /// <param name="max">Maximum value.</param>
        /// <returns>Clipped value.</returns>
        public static double Clip(this double value, double min, double max)
        {
            // If min exceeds max, the result is always min.
            return Math.Max(Math.Min(value, max), min);
        }
    }
}
