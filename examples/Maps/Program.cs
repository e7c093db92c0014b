/*
 * Parses two positions from the command line and prints the distance between them, with its
 * horizontal and vertical parts. It also prints each position's Earth-centred XYZ coordinates from
 * Wgs84. Given a third argument, it then dumps the EXIF tags that ExifReader finds in that JPEG.
 * Parse turns each argument into a Location, Print walks the tag dictionary into nested
 * directories, and Show formats each leaf value. Numbers in the output go through Invariant, so
 * they use a '.' decimal point in any locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.Maps.HumanScale.Utility;
using Microsoft.Maps.MapControl;

namespace Maps
{
    /// <summary>
    /// Maps.exe LAT,LON[,HEIGHT] LAT,LON[,HEIGHT] [photo.jpg]
    /// Degrees, heights in metres above the WGS84 ellipsoid.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Names printed beside tag ids; an id not listed here prints with an empty name. Nested
        /// directories look their keys up in this same table, so the low GPS ids resolve here like
        /// the top-level ones.
        /// </summary>
        private static readonly Dictionary<int, string> TagNames = new Dictionary<int, string>
        {
            { 271, "Make" }, { 272, "Model" }, { 274, "Orientation" }, { 282, "XResolution" }, { 283, "YResolution" },
            { 306, "DateTime" }, { 33434, "ExposureTime" }, { 33437, "FNumber" }, { 34665, "ExifIFD" },
            { 34853, "GPSInfo" }, { 34855, "ISOSpeedRatings" }, { 36867, "DateTimeOriginal" }, { 37386, "FocalLength" },
            { 1, "GPSLatitudeRef" }, { 2, "GPSLatitude" }, { 3, "GPSLongitudeRef" }, { 4, "GPSLongitude" },
        };

        public static int Main(string[] args)
        {
            // Exit code 2 means a wrong argument count, 1 means bad input or an unreadable file,
            // and 0 means success. Exceptions of other types are not caught here.
            if (args.Length < 2 || args.Length > 3)
            {
                Console.Error.WriteLine("usage: Maps.exe LAT,LON[,HEIGHT] LAT,LON[,HEIGHT] [photo.jpg]");
                return 2;
            }

            try
            {
                Location from = Parse(args[0]);
                Location to = Parse(args[1]);
                Console.WriteLine(Invariant($"distance: {from.Distance(to) / 1000:0.000} km (horizontal {from.HorizontalDistance(to) / 1000:0.000} km on the 6378100 m sphere, vertical {from.VerticalDistance(to):0.0} m)"));
                foreach (Location location in new[] { from, to })
                {
                    Vector3D xyz = Wgs84.LatLonAltToGlobalXyz(location);
                    Console.WriteLine(Invariant($"ECEF of {location.Latitude}, {location.Longitude}, {location.Altitude} m: x {xyz.X:0.000} y {xyz.Y:0.000} z {xyz.Z:0.000} m"));
                }

                if (args.Length == 3)
                {
                    // The file stream is disposed once the tags are read and printed, also when
                    // reading throws.
                    using (FileStream jpeg = File.OpenRead(args[2]))
                    {
                        Dictionary<int, object> tags = ExifReader.ReadJpeg(jpeg);
                        Console.WriteLine(tags.Count == 0 ? "no EXIF tags in " + args[2] : "EXIF tags of " + args[2] + ":");
                        Print(tags, "  ");
                    }
                }

                return 0;
            }
            catch (Exception e) when (e is FormatException || e is IOException || e is UnauthorizedAccessException)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        private static Location Parse(string text)
        {
            double value;
            // A part that fails to parse becomes NaN, so the single check below rejects it, and a
            // literal "NaN" is rejected the same way. For example, "47.6,-122.3" gives [47.6,
            // -122.3], while an empty argument gives a single NaN.
            double[] parts = text.Split(',').Select(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : double.NaN).ToArray();
            // Only the latitude is range-checked; longitude and height are taken as given. "91,0"
            // and "1,2,3,4" both throw.
            if (parts.Length < 2 || parts.Length > 3 || parts.Any(double.IsNaN) || Math.Abs(parts[0]) > 90)
            {
                throw new FormatException("not LAT,LON[,HEIGHT] in degrees and metres: " + text);
            }

            // A missing height becomes 0 m on the ellipsoid.
            return new Location(parts[0], parts[1], parts.Length == 3 ? parts[2] : 0, AltitudeReference.Ellipsoid);
        }

        private static void Print(Dictionary<int, object> tags, string indent)
        {
            foreach (KeyValuePair<int, object> tag in tags.OrderBy(t => t.Key))
            {
                string name;
                TagNames.TryGetValue(tag.Key, out name);
                // A value that is itself a tag dictionary is a nested directory: its line shows no
                // value, and its tags follow, indented two more spaces.
                var directory = tag.Value as Dictionary<int, object>;
                Console.WriteLine("{0}{1} {2}: {3}", indent, tag.Key, name ?? "", directory != null ? "" : Show(tag.Value));
                if (directory != null)
                {
                    Print(directory, indent + "  ");
                }
            }
        }

        private static string Show(object value)
        {
            if (value is ExifRatio)
            {
                // ExifRatio keeps its numerator and denominator private.
                Func<string, object> part = name => typeof(ExifRatio).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(value);
                return Invariant($"{part("numerator")}/{part("denominator")}");
            }

            var array = value as Array;
            if (array != null)
            {
                // An array of more than 16 elements prints as a count only. A shorter one lists
                // each element through Show, e.g. int[] {1, 2} prints [1, 2].
                return array.Length > 16 ? array.Length + " items" : "[" + string.Join(", ", array.Cast<object>().Select(Show)) + "]";
            }

            return value is string ? "\"" + value + "\"" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string Invariant(FormattableString text)
        {
            return text.ToString(CultureInfo.InvariantCulture);
        }
    }
}
