/*
 * Tests pin down the map and utility libraries: distances on a sphere and on the WGS84 ellipsoid,
 * point-in-polygon, an EXIF reader fed hand-built TIFF and JPEG bytes, asynchronous results and a
 * request pool keyed by string, sorted, thread-safe and observable collections, a moving average,
 * a dispatcher throttle and helper, and small value helpers. Each test builds its own inputs. The
 * EXIF tests share the Tiff and Jpeg builders and AssertRatio. The dispatcher tests share Pump,
 * which runs a nested dispatcher frame with a five-second guard, so a callback that never runs
 * ends the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.Maps.HumanScale.Utility;
using Microsoft.Maps.MapControl;
using Microsoft.Maps.MapExtensions;
using Xunit;

namespace Tests
{
    public class MapsTests
    {
        /// <summary>
        /// Builds a location whose altitude is measured from the ellipsoid, the reference the Wgs84
        /// conversions accept and the only one for which VerticalDistance gives a non-zero result
        /// in the theory below.
        /// </summary>
        private static Location Loc(double latitude, double longitude, double altitude)
        {
            return new Location(latitude, longitude, altitude, AltitudeReference.Ellipsoid);
        }

        /// <summary>
        /// Compares the three components separately so each may miss by the tolerance; the default
        /// 1e-9 suits unit direction vectors, while positions in metres are checked with 1e-6.
        /// </summary>
        private static void AssertVec(Vector3D expected, Vector3D actual, double tolerance = 1e-9)
        {
            Assert.Equal(expected.X, actual.X, tolerance);
            Assert.Equal(expected.Y, actual.Y, tolerance);
            Assert.Equal(expected.Z, actual.Z, tolerance);
        }

        // ---- geodesy ----

        [Fact]
        public void DistanceIsTheArcOnTheSphereWithAltitudeAsTheOtherLeg()
        {
            // One degree of longitude at the equator on the 6378100 m sphere.
            Assert.Equal(2 * Math.PI * 6378100 / 360, Loc(0, 0, 0).HorizontalDistance(Loc(0, 1, 0)), 1e-6);
            // Same latitude and longitude with different altitudes: horizontal distance ignores
            // height entirely, so it is exactly zero.
            Assert.Equal(0, Loc(12, 34, 0).HorizontalDistance(Loc(12, 34, 500)));

            // 300 m north by Add and 400 m up: 500 m.
            Location moved = Loc(0, 0, 400).Add(300, 0);
            // Add keeps the 400 m altitude, so only the 300 m northward move shows in the
            // horizontal distance.
            Assert.Equal(300, Loc(0, 0, 0).HorizontalDistance(moved), 1e-3);
            // Distance takes the 300 m arc and the 400 m height difference as the legs of a right
            // triangle: sqrt(300² + 400²) = 500.
            Assert.Equal(500, moved.Distance(Loc(0, 0, 0)), 1e-3);
            // A null other location throws instead of being treated as the origin.
            Assert.Throws<ArgumentNullException>(() => Loc(0, 0, 0).Distance(null));
        }

        [Theory]
        [InlineData(AltitudeReference.Ellipsoid, AltitudeReference.Ellipsoid, 70)]
        [InlineData(AltitudeReference.SeaLevel, AltitudeReference.SeaLevel, 0)]
        [InlineData(AltitudeReference.Ellipsoid, AltitudeReference.SeaLevel, 0)]
        public void VerticalDistanceOnlyBetweenLikeReferencesOtherThanSeaLevel(AltitudeReference first, AltitudeReference second, double expected)
        {
            // Both altitudes are 100 and 30, so two ellipsoid heights give 100 - 30 = 70, while
            // two sea-level heights give 0 and so does a mix of references.
            Assert.Equal(expected, new Location(0, 0, 100, first).VerticalDistance(new Location(0, 0, 30, second)));
        }

        [Theory]
        [InlineData(10, 10, true)]
        [InlineData(20, -5, true)]
        [InlineData(20.001, 10, false)]
        [InlineData(10, 30.5, false)]
        public void LocationRectContainsItsEdgesAndNothingOutside(double latitude, double longitude, bool expected)
        {
            // The cases fit a box from latitude 0 to 20 and longitude -5 to 30: the corner (20,
            // -5) lies on two edges and still counts as inside, while 0.001 past the north edge or
            // 0.5 past the east edge is outside.
            Assert.Equal(expected, new LocationRect(20, -5, 0, 30).Contains(Loc(latitude, longitude, 0)));
        }

        [Fact]
        public void Wgs84KnownPointsAndOnlyEllipsoidHeights()
        {
            // At latitude 0, longitude 0 the point lies on the global X axis at the WGS84
            // equatorial radius, 6378137 m.
            AssertVec(new Vector3D(6378137, 0, 0), Wgs84.LatLonAltToGlobalXyz(Loc(0, 0, 0)), 1e-6);
            // Longitude 90 turns the point onto the Y axis, and the 100 m height adds straight
            // outward: 6378137 + 100 = 6378237.
            AssertVec(new Vector3D(0, 6378237, 0), Wgs84.LatLonAltToGlobalXyz(Loc(0, 90, 100)), 1e-6);
            // At the pole the distance from the centre is the polar radius, the equatorial radius
            // shortened by the flattening.
            AssertVec(new Vector3D(0, 0, 6378137 * (1 - Wgs84.Flattening)), Wgs84.LatLonAltToGlobalXyz(Loc(90, 0, 0)), 1e-6);
            // A sea-level altitude is refused with ArgumentException, so only ellipsoid heights
            // can be converted.
            Assert.Throws<ArgumentException>(() => Wgs84.LatLonAltToGlobalXyz(new Location(0, 0, 0, AltitudeReference.SeaLevel)));
        }

        [Theory]
        [InlineData(47.6, -122.3, 150)]
        [InlineData(-33.9, 151.2, -20)]
        [InlineData(89.99, 10, 8000)]
        public void Wgs84RoundTrip(double latitude, double longitude, double altitude)
        {
            // Converting to global XYZ and back must reproduce the input: angles to 1e-9 degrees
            // and height to 1e-6 m, with the reference reported as Ellipsoid. The cases cover both
            // hemispheres, a negative height and a point 0.01 degrees from the pole.
            Location back = Wgs84.GlobalXyzToLatLonAlt(Wgs84.LatLonAltToGlobalXyz(Loc(latitude, longitude, altitude)));
            Assert.Equal(latitude, back.Latitude, 1e-9);
            Assert.Equal(longitude, back.Longitude, 1e-9);
            Assert.Equal(altitude, back.Altitude, 1e-6);
            Assert.Equal(AltitudeReference.Ellipsoid, back.AltitudeReference);
        }

        [Fact]
        public void LocalEastNorthUpTurnIntoGlobalDirections()
        {
            // At latitude 0, longitude 0, local east, north and up map to global Y, Z and X. The
            // vector is multiplied on the left of the matrix, so each local unit axis picks out
            // one row.
            Matrix4x4D origin = Wgs84.LocalToGlobalRotation(Loc(0, 0, 0));
            AssertVec(new Vector3D(0, 1, 0), new Vector3D(1, 0, 0) * origin);
            AssertVec(new Vector3D(0, 0, 1), new Vector3D(0, 1, 0) * origin);
            AssertVec(new Vector3D(1, 0, 0), new Vector3D(0, 0, 1) * origin);

            Location here = Loc(47.6, -122.3, 150);
            // The expected axes are the usual east and north unit vectors written from latitude
            // phi and longitude lambda in radians.
            double phi = 47.6 * Math.PI / 180, lambda = -122.3 * Math.PI / 180;
            Vector3D east = new Vector3D(-Math.Sin(lambda), Math.Cos(lambda), 0);
            Vector3D north = new Vector3D(-Math.Sin(phi) * Math.Cos(lambda), -Math.Sin(phi) * Math.Sin(lambda), Math.Cos(phi));
            Matrix4x4D rotation = Wgs84.LocalToGlobalRotation(here);
            AssertVec(east, new Vector3D(1, 0, 0) * rotation);
            AssertVec(north, new Vector3D(0, 1, 0) * rotation);
            // Up is the ellipsoid normal, so it is checked against GetNormalVector rather than a
            // spherical formula.
            AssertVec(Wgs84.GetNormalVector(here), new Vector3D(0, 0, 1) * rotation);

            // The transform also carries the local origin to the location's global position.
            AssertVec(Wgs84.LatLonAltToGlobalXyz(here), new Vector3D() * Wgs84.LocalToGlobalTransform(here), 1e-6);

            // Looking north, head up: the orientation turns the same way, without translation.
            Orientation turned = Wgs84.LocalToGlobalOrientation(here, new Orientation(new LookAtLookUp(new Vector3D(0, 1, 0), new Vector3D(0, 0, 1))));
            // LookAt, pointing local north, must come out as the global north vector computed
            // above.
            AssertVec(north, turned.LookAtLookUp.LookAt);
            AssertVec(Wgs84.GetNormalVector(here), turned.LookAtLookUp.LookUp);
            // A null orientation throws instead of yielding a default orientation.
            Assert.Throws<ArgumentNullException>(() => Wgs84.LocalToGlobalOrientation(here, null));
        }

        [Fact]
        public void NormalFromPositionMatchesNormalFromLocationAndHorizontalPartDropsIt()
        {
            Location here = Loc(45, 30, 0);
            Vector3D global = Wgs84.LatLonAltToGlobalXyz(here);
            // The normal computed from a global XYZ position must equal the one computed from the
            // location it came from, so either form can be passed.
            AssertVec(Wgs84.GetNormalVector(here), Wgs84.GetNormalVector(global));

            // At the north pole the normal is global Z, so removing the vertical part of (3, 0, 5)
            // leaves (3, 0, 0).
            AssertVec(new Vector3D(3, 0, 0), Wgs84.GetHorizontalPart(Wgs84.LatLonAltToGlobalXyz(Loc(90, 0, 0)), new Vector3D(3, 0, 5)));
            Vector3D horizontal = Wgs84.GetHorizontalPart(global, new Vector3D(1, 2, 3));
            // At any other point the horizontal part is orthogonal to the normal: its dot product
            // with the normal is zero to 1e-12.
            Assert.Equal(0, horizontal.Dot(Wgs84.GetNormalVector(here)), 1e-12);
        }

        [Theory]
        [InlineData(0.5, 2, true)]
        [InlineData(2.5, 2.5, true)]
        [InlineData(1.5, 0.5, true)]
        [InlineData(2, 0.5, true)]
        [InlineData(1.5, 2, false)]
        [InlineData(4, 1, false)]
        public void PointInConcavePolygon(double x, double y, bool expected)
        {
            // A U: two arms on a base, the notch between x 1 and 2 above y 1.
            var u = new[] { V(0, 0), V(3, 0), V(3, 3), V(2, 3), V(2, 1), V(1, 1), V(1, 3), V(0, 3) };
            // (0.5, 2) and (2.5, 2.5) sit in the arms, (1.5, 0.5) in the base and (2, 0.5)
            // straight below the inner corner at x 2; (1.5, 2) lies in the notch and (4, 1) beyond
            // the right side.
            Assert.Equal(expected, V(x, y).IsInsidePolygon(u));
        }

        [Fact]
        public void PolygonOfTwoVerticesHoldsNothingAndNullThrows()
        {
            // Two vertices enclose no area, so even a point lying on the segment between them is
            // outside.
            Assert.False(V(0.1, 0.1).IsInsidePolygon(new[] { V(0, 0), V(1, 1) }));
            // A null vertex array throws instead of counting as an empty polygon.
            Assert.Throws<ArgumentNullException>(() => V(0, 0).IsInsidePolygon(null));
        }

        private static Vector2D V(double x, double y)
        {
            return new Vector2D(x, y);
        }

        // ---- EXIF ----

        /// <summary>
        /// A TIFF with IFD0 { Make "Example", Orientation 6, XResolution 72/1, Exif IFD pointer } and
        /// the Exif IFD { ISOSpeedRatings [100, 200], ExposureBiasValue -2/3 }.
        /// </summary>
        private static byte[] Tiff(bool big)
        {
            // 116 bytes: an 8-byte header; IFD0 at 8 with a 2-byte count, four 12-byte entries and
            // a zero next-IFD link ending at 62; the Exif IFD at 62 with two entries and a zero
            // link ending at 92; then the Make text at 92 and the two rationals at 100 and 108.
            var b = new byte[116];
            // Writes a 16-bit value in the chosen byte order: big-endian puts the high byte first,
            // little-endian puts it second.
            Action<int, int> p16 = (at, v) => { b[at + (big ? 0 : 1)] = (byte)(v >> 8); b[at + (big ? 1 : 0)] = (byte)v; };
            // A 32-bit value is written as two 16-bit halves, the high half first when big-endian.
            // For -2 the arithmetic shift gives -1 for the high half and the mask gives 0xFFFE for
            // the low half, so the bytes are FF FF FF FE.
            Action<int, int> p32 = (at, v) => { p16(at + (big ? 0 : 2), v >> 16); p16(at + (big ? 2 : 0), v & 0xffff); };
            // Writes one 12-byte IFD entry: tag, type, count, then the 4-byte value-or-offset
            // field.
            Action<int, int, int, int, int> entry = (at, tag, type, count, value) =>
            {
                p16(at, tag);
                p16(at + 2, type);
                p32(at + 4, count);
                // SHORT values (type 3) sit left-justified in the 4-byte field. With a count of 2
                // the second short is 200, which is how ISOSpeedRatings gets [100, 200] from a
                // single call. Every other type stores one 32-bit value or offset.
                if (type == 3) { p16(at + 8, value); p16(at + 10, count == 2 ? 200 : 0); } else { p32(at + 8, value); }
            };
            // 'II' marks little-endian and 'MM' big-endian; 42 is the TIFF magic number, and 8 is
            // the offset of IFD0.
            b[0] = b[1] = (byte)(big ? 'M' : 'I');
            p16(2, 42);
            p32(4, 8);
            p16(8, 4);
            // Make is 8 ASCII bytes including the terminator, more than the 4-byte field holds, so
            // the entry points to offset 92.
            entry(10, 271, 2, 8, 92);
            entry(22, 274, 3, 1, 6);
            // A rational needs 8 bytes, so the entry holds the offset 100, where 72 and 1 are
            // written below.
            entry(34, 282, 5, 1, 100);
            // The Exif IFD pointer is a LONG holding offset 62; the reader must follow it and
            // return that IFD as a nested dictionary.
            entry(46, 34665, 4, 1, 62);
            p16(62, 2);
            entry(64, 34855, 3, 2, 100);
            // ExposureBiasValue is a signed rational stored at 108, holding -2 over 3.
            entry(76, 37380, 10, 1, 108);
            Encoding.ASCII.GetBytes("Example\0").CopyTo(b, 92);
            p32(100, 72);
            p32(104, 1);
            p32(108, -2);
            p32(112, 3);
            return b;
        }

        private static byte[] Jpeg(byte[] tiff)
        {
            // The APP1 length is big-endian and counts its own 2 bytes plus the 6-byte Exif header
            // and the TIFF: for 116 TIFF bytes that is 124.
            var jpeg = new List<byte> { 0xff, 0xd8, 0xff, 0xe1, (byte)((tiff.Length + 8) >> 8), (byte)(tiff.Length + 8) };
            jpeg.AddRange(Encoding.ASCII.GetBytes("Exif\0\0"));
            jpeg.AddRange(tiff);
            // A start-of-scan segment with a 2-byte length and two bytes of data, followed by the
            // end-of-image marker, close the file.
            jpeg.AddRange(new byte[] { 0xff, 0xda, 0x00, 0x02, 0x12, 0x34, 0xff, 0xd9 });
            return jpeg.ToArray();
        }

        private static void AssertRatio(long numerator, long denominator, object value)
        {
            // ExifRatio keeps its parts private.
            Assert.IsType<ExifRatio>(value);
            // Reads the numerator and denominator fields by reflection. Boxing the expected longs
            // makes Equal compare boxed values, so a field of another integer type would fail even
            // if its number matched.
            Func<string, object> part = name => typeof(ExifRatio).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(value);
            Assert.Equal((object)numerator, part("numerator"));
            Assert.Equal((object)denominator, part("denominator"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ExifTagsFromJpegAndTiffInEitherByteOrder(bool bigEndian)
        {
            byte[] tiff = Tiff(bigEndian);
            // The JPEG wrapper and the bare TIFF must give identical results, so the same
            // assertions run on both dictionaries.
            foreach (Dictionary<int, object> tags in new[] { ExifReader.ReadJpeg(new MemoryStream(Jpeg(tiff))), ExifReader.ReadTiff(new MemoryStream(tiff)) })
            {
                // The count is 4 because IFD0 has four entries; the Exif IFD's two tags appear
                // only inside the nested dictionary under its pointer tag.
                Assert.Equal(4, tags.Count);
                // ASCII values come back as strings without the terminating zero byte.
                Assert.Equal("Example", tags[271]);
                // A single SHORT comes back as a ushort, a SHORT array as ushort[], and rationals
                // as ExifRatio.
                Assert.Equal((ushort)6, tags[274]);
                AssertRatio(72, 1, tags[282]);
                var exif = Assert.IsType<Dictionary<int, object>>(tags[34665]);
                Assert.Equal(new ushort[] { 100, 200 }, exif[34855]);
                AssertRatio(-2, 3, exif[37380]);
            }
        }

        [Fact]
        public void BadHeadersGiveEmptyResults()
        {
            // Each input breaks one check and must give an empty dictionary rather than an
            // exception: four bytes without the JPEG start marker, a byte-order mark other than II
            // or MM, magic 43 instead of 42, and an APP1 header that no longer reads Exif.
            Assert.Empty(ExifReader.ReadJpeg(new MemoryStream(new byte[] { 0x89, 0x50, 0x4e, 0x47 })));
            Assert.Empty(ExifReader.ReadTiff(new MemoryStream(Encoding.ASCII.GetBytes("XX*\0\b\0\0\0"))));
            byte[] tiff = Tiff(false);
            tiff[2] = 43;
            Assert.Empty(ExifReader.ReadTiff(new MemoryStream(tiff)));
            byte[] jpeg = Jpeg(Tiff(true));
            jpeg[6] = (byte)'J';
            Assert.Empty(ExifReader.ReadJpeg(new MemoryStream(jpeg)));
        }

        // ---- asynchronous results ----

        [Fact]
        public void AsyncResultCompletesOnceAndGetResultRejectsWrongStates()
        {
            // The callback collects completed results, so the test can see that it fires exactly
            // once.
            var seen = new List<IAsyncResult>();
            var ar = new AsyncResult<int>(seen.Add, null);
            // Before completion GetResult throws InvalidOperationException instead of blocking.
            Assert.Throws<InvalidOperationException>(() => ar.GetResult<int>());
            ar.Result = 5;
            // Completing runs the callback, signals the wait handle and makes the stored Result
            // readable.
            ar.SetCompleted(true, null);
            Assert.Equal(new IAsyncResult[] { ar }, seen);
            Assert.True(ar.AsyncWaitHandle.WaitOne(0));
            Assert.Equal(5, ar.GetResult<int>());
            // The type argument must match the result type: asking for long from an int result
            // throws ArgumentException.
            Assert.Throws<ArgumentException>(() => ar.GetResult<long>());

            var failed = new AsyncResult<int>(null, null);
            var error = new TimeoutException();
            failed.SetCompleted(false, error);
            // An error given at completion is rethrown by GetResult as the same instance, not
            // wrapped.
            Assert.Same(error, Assert.Throws<TimeoutException>(() => failed.GetResult<int>()));
        }

        [Fact]
        public void RequestPoolSharesOneRequestAndCancelsOnlyWhenNoCallerIsLeft()
        {
            // The pool keys pending requests by string. begin counts how many underlying requests
            // really start, and its return value is the handle the pool later gives to the cancel
            // callback.
            var pool = new RequestPool<string, string>();
            int begun = 0;
            Func<object> begin = () => "request " + ++begun;
            var a = new AsyncResult<string>(null, null);
            var b = new AsyncResult<string>(null, null);
            pool.BeginRequest("tile", a, begin);
            pool.BeginRequest("tile", b, begin);
            // A second BeginRequest for a pending key joins the first instead of calling begin
            // again.
            Assert.Equal(1, begun);
            // EndRequest delivers one result to every caller joined on the key.
            pool.EndRequest("tile", "image");
            Assert.Equal("image", a.GetResult<string>());
            Assert.Equal("image", b.GetResult<string>());

            var cancelled = new List<object>();
            var c = new AsyncResult<string>(null, null);
            var d = new AsyncResult<string>(null, null);
            pool.BeginRequest("tile", c, begin);
            pool.BeginRequest("tile", d, begin);
            Assert.Equal(2, begun);
            // Cancelling one of two callers leaves the request running; only when the last caller
            // cancels does the callback receive the request handle, here "request 2".
            pool.CancelRequest("tile", c, cancelled.Add);
            Assert.Empty(cancelled);
            pool.CancelRequest("tile", d, cancelled.Add);
            Assert.Equal(new object[] { "request 2" }, cancelled);

            // After the cancel the same key starts a new request; the cancelled one's late result
            // reaches no one.
            var e = new AsyncResult<string>(null, null);
            pool.BeginRequest("tile", e, begin);
            // begun reaches 3 because the cancelled key no longer counts as pending.
            Assert.Equal(3, begun);
            pool.EndRequest("tile", "image 3");
            pool.EndRequest("tile", "image 2");
            Assert.Equal("image 3", e.GetResult<string>());
        }

        // ---- collections ----

        [Fact]
        public void SortedCollectionKeepsOrderAndInvalidatesEnumerators()
        {
            var sorted = new SortedCollection<int>();
            // Duplicates are kept, and each item lands in sorted position whatever the input
            // order.
            sorted.AddRange(new[] { 5, 1, 4, 1, 3 });
            Assert.Equal(new[] { 1, 1, 3, 4, 5 }, sorted.ToArray());
            Assert.True(sorted.Remove(4));
            Assert.False(sorted.Remove(9));
            Assert.Equal(new[] { 1, 1, 3, 5 }, sorted);
            // IndexOf finds 3 at index 2 in [1, 1, 3, 5] and gives -1 for a missing item.
            Assert.Equal(2, sorted.IndexOf(3));
            Assert.Equal(-1, sorted.IndexOf(4));
            // Passing that -1 to RemoveAt throws ArgumentOutOfRangeException and leaves the
            // contents unchanged.
            Assert.Throws<ArgumentOutOfRangeException>(() => sorted.RemoveAt(sorted.IndexOf(4)));
            Assert.Equal(new[] { 1, 1, 3, 5 }, sorted);
            // Setting by index throws InvalidOperationException, so the order can change only
            // through adding and removing.
            Assert.Throws<InvalidOperationException>(() => sorted[0] = 9);

            // The enumerator remembers the collection's state: after an Add, its next MoveNext
            // throws.
            SortedCollection<int>.Enumerator<int> e = sorted.GetEnumerator();
            Assert.True(e.MoveNext());
            sorted.Add(2);
            Assert.Throws<InvalidOperationException>(() => e.MoveNext());
        }

        [Fact]
        public void ThreadsafeListEnumeratesASnapshot()
        {
            // Enumeration runs over a copy taken when it starts, so adding inside the loop neither
            // throws nor extends it: three items are seen and three more are appended.
            var list = new ThreadsafeList<int>();
            list.AddRange(new[] { 1, 2, 3 });
            var seen = new List<int>();
            foreach (int item in list)
            {
                seen.Add(item);
                list.Add(item * 10);
            }

            Assert.Equal(new[] { 1, 2, 3 }, seen);
            Assert.Equal(new[] { 1, 2, 3, 10, 20, 30 }, list.ToArray());
        }

        [Fact]
        public void CollectionAndObservableCollectionAddRange()
        {
            // The fully qualified name picks the utility library's Collection<T>, here starting
            // from the given list's single item 1.
            var collection = new Microsoft.Maps.HumanScale.Utility.Collection<int>(new List<int> { 1 });
            collection.AddRange(new[] { 2, 3 });
            Assert.Equal(new[] { 1, 2, 3 }, collection);
            Assert.Throws<ArgumentNullException>(() => collection.AddRange(null));

            var observable = new System.Collections.ObjectModel.ObservableCollection<int>();
            int changes = 0;
            observable.CollectionChanged += (s, e) => changes++;
            // AddRange on ObservableCollection raises CollectionChanged once per item, 2 events
            // for two items, not one batch event.
            observable.AddRange(new[] { 4, 5 });
            Assert.Equal(new[] { 4, 5 }, observable);
            Assert.Equal(2, changes);
            Assert.Throws<ArgumentNullException>(() => observable.AddRange(null));
        }

        [Fact]
        public void MovingAverageFollowsTheExamplesInItsComments()
        {
            // Seeded with 6 and then given 9, the average is (6 + 9) / 2 = 7.5, so the seed counts
            // as a first value.
            var seeded = new MovingAverage(3, 6);
            seeded.Add(9);
            Assert.Equal(7.5, seeded.Average);

            var average = new MovingAverage(3);
            // An empty average reads 0. After 1, 2 and 3 it is 2, and adding 4 drops the oldest
            // value: (2 + 3 + 4) / 3 = 3.
            Assert.Equal(0, average.Average);
            foreach (double value in new[] { 1.0, 2, 3 })
            {
                average.Add(value);
            }

            Assert.Equal(2, average.Average);
            average.Add(4);
            Assert.Equal(3, average.Average);

            // A window of 0 keeps only the latest value, so after 5 and 7 the average is 7.
            var single = new MovingAverage(0);
            single.Add(5);
            single.Add(7);
            Assert.Equal(7, single.Average);
            Assert.Equal(109, MovingAverage.Size(10));
        }

        // ---- dispatcher ----

        /// <summary>Runs the dispatcher until the frame is ended, or five seconds at most.</summary>
        private static void Pump(DispatcherFrame frame)
        {
            // The guard ends the frame after five seconds if nothing sets Continue to false, so a
            // missing callback fails the assertions instead of hanging.
            var guard = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            guard.Tick += (s, e) => frame.Continue = false;
            guard.Start();
            // PushFrame runs the dispatcher loop on this thread, processing timers and queued
            // work, until Continue becomes false.
            Dispatcher.PushFrame(frame);
            guard.Stop();
        }

        [Fact]
        public void ThrottleRunsTheFirstCallAtOnceAndOnlyTheLastOfABurst()
        {
            var runs = new List<string>();
            var frame = new DispatcherFrame();
            var throttle = new Throttle(TimeSpan.FromMilliseconds(100));
            // The first call in a quiet period runs synchronously, before Invoke returns.
            throttle.Invoke(() => runs.Add("first"));
            Assert.Equal(new[] { "first" }, runs);

            throttle.Invoke(() => runs.Add("second"));
            throttle.Invoke(() => { runs.Add("third"); frame.Continue = false; });
            // Calls inside the 100 ms interval are held, and each replaces the pending one, so
            // "second" never runs.
            Assert.Equal(new[] { "first" }, runs);
            // The last action ends the frame itself, so Pump returns as soon as the delayed call
            // has run.
            Pump(frame);
            Assert.Equal(new[] { "first", "third" }, runs);
        }

        [Fact]
        public void DispatcherHelperRunsAtOnceOnTheDispatcherThread()
        {
            // Only the dispatcher's own thread: from another thread the helper queues with
            // Dispatcher.BeginInvoke(Delegate, params object[]), which Mono's WindowsBase does not implement.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            var runs = new List<string>();
            // On the dispatcher's own thread both overloads run the delegate synchronously, so
            // runs is filled without pumping.
            DispatcherHelper.Invoke(dispatcher, () => runs.Add("action"));
            // The params form passes "delegate" and 2 to the delegate's two parameters.
            DispatcherHelper.Invoke(dispatcher, new Action<string, int>((s, n) => runs.Add(s + n)), "delegate", 2);
            Assert.Equal(new[] { "action", "delegate2" }, runs);
            // A null delegate or a null dispatcher throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => DispatcherHelper.Invoke(dispatcher, (Action)null));
            Assert.Throws<ArgumentNullException>(() => DispatcherHelper.Invoke(null, () => { }));
        }

        // ---- small helpers ----

        [Fact]
        public void MaybeCastsANullInstanceToNull()
        {
            // Maybe.From wraps the value, and the assignment converts it back to string
            // implicitly.
            string value = Maybe.From("x");
            Assert.Equal("x", value);
            Maybe<string> none = null;
            // Converting a null Maybe reference gives null instead of throwing.
            string fromNone = none;
            Assert.Null(fromNone);
        }

        [Fact]
        public void SourceKeyPairEqualsByBothParts()
        {
            var pair = new SourceKeyPair<string, int>("layer", 1);
            var same = new SourceKeyPair<string, int>("layer", 1);
            // Pairs are equal only when both source and key are equal. Equal pairs share a hash
            // code, which lets the HashSet find a separately built pair. An object of another type
            // is never equal.
            Assert.True(pair.Equals((object)same));
            Assert.Equal(pair.GetHashCode(), same.GetHashCode());
            Assert.False(pair.Equals(new SourceKeyPair<string, int>("layer", 2)));
            Assert.False(pair.Equals(new SourceKeyPair<string, int>("other", 1)));
            Assert.False(pair.Equals((object)"layer"));
            Assert.Contains(same, new HashSet<SourceKeyPair<string, int>> { pair });
        }

        [Fact]
        public void DoubleHelperLerpAndClip()
        {
            // Lerp goes a quarter of the way from 10 to 20: 10 + (20 - 10) × 0.25 = 12.5.
            Assert.Equal(12.5, 10.0.Lerp(20, 0.25));
            Assert.Equal(5, 5.0.Clip(0, 10));
            // Clip clamps a value below the range to the lower bound and a value above it to the
            // upper bound.
            Assert.Equal(0, (-1.0).Clip(0, 10));
            Assert.Equal(10, 11.0.Clip(0, 10));
            // With the bounds given in reverse order, 5 comes out as 10.
            Assert.Equal(10, 5.0.Clip(10, 0));
        }

        [Fact]
        public void PointHelperAddAndDistance()
        {
            Assert.Equal(new Point(4, 6), new Point(1, 2).Add(new Point(3, 4)));
            // Distance is Euclidean: the 3-4-5 triangle gives 5.
            Assert.Equal(5, new Point(0, 0).Distance(new Point(3, 4)));
        }
    }
}
