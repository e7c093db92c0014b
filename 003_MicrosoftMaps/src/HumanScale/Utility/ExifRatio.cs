using System.Diagnostics.CodeAnalysis;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Used for storage of ratios in Exif tags.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Exif")]
    public class ExifRatio
    {
        /// <summary>
        /// Ratio numerator.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private long numerator;

        /// <summary>
        /// Ratio denominator.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private long denominator;

        /// <summary>
        /// Initializes a new instance of the ExifRatio class.
        /// </summary>
        /// <param name="numerator">Ratio numerator.</param>
        /// <param name="denominator">Ratio denominator.</param>
        public ExifRatio(long numerator, long denominator)
        {
            // Values are stored exactly as given. The ratio is not reduced, and a zero denominator
            // is accepted because nothing here divides.
            this.numerator = numerator;
            this.denominator = denominator;
        }
    }
}
