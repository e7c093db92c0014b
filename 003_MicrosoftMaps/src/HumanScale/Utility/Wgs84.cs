using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maps.MapControl;
using Microsoft.MapPoint.CoordinateSystems;
using Microsoft.MapPoint.Geometry.VectorMath;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Facility to perform conversions between WGS84 spatial representations used in this application.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Wgs")]
    public static class Wgs84
    {
        #region Consts
        /// <summary>
        /// WGS84 spheroid flattening.
        /// </summary>
        /// <!-- Reverse engineered from the library, because no public property for this value. -->
        public const double Flattening = 0.003352810681182319;

        /// <summary>
        /// Derived constant.
        /// </summary>
        /// <!-- Reverse engineered from the library, because no public property for this value. -->
        private const double dEccentricity2 = 0.006694380022900787;

        /// <summary>
        /// Derived constant.
        /// </summary>
        /// <!-- Reverse engineered from the library, because no public property for this value. -->
        private const double invOneMinusEcc = 1.006739496775479;
        #endregion

        #region Orientation

        /// <summary>
        /// Converts orientationat a given location to be relative to global frame of reference.
        /// </summary>
        /// <param name="location">Location.</param>
        /// <param name="orientation">Orientation.</param>
        /// <returns>Orientation relative to the global frame of reference.</returns>
        public static Orientation LocalToGlobalOrientation(Location location, Orientation orientation)
        {
            // Uses the same rotation as LocalToGlobalRotation, so keep the two expressions
            // identical. Latitude and longitude are in degrees and are converted to radians.
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            if (orientation == null)
            {
                throw new ArgumentNullException("orientation");
            }

            // At latitude 0 and longitude 0 both angles are pi/2. At the north pole the X rotation
            // angle is 0.
            Matrix4x4D rotation = Matrix4x4D.RotationX(Math.PI / 2 - (location.Latitude * (Math.PI / 180))) * Matrix4x4D.RotationZ(Math.PI / 2 + (location.Longitude * (Math.PI / 180)));

            return new Orientation(LookAtLookUp.Transform(orientation.LookAtLookUp, rotation));
        }

        /// <summary>
        /// Computes the rotation matrix from local to global frame of reference, from a position on the surface of the spheroid.
        /// </summary>
        /// <param name="location">Location.</param>
        /// <returns>A Matrix4x4D to transform vectors from local to global frame of reference.</returns>
        /// <remarks>Transforms local cartesian coordinates at a given location to global cartesian coordinates.</remarks>
        public static Matrix4x4D LocalToGlobalRotation(Location location)
        {
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            // Rotates by pi/2 minus latitude about X and pi/2 plus longitude about Z, both in
            // radians. Altitude does not affect the rotation.
            return Matrix4x4D.RotationX(Math.PI / 2 - (location.Latitude * (Math.PI / 180))) * Matrix4x4D.RotationZ(Math.PI / 2 + (location.Longitude * (Math.PI / 180)));
        }

        /// <summary>
        /// Computes the transform matrix from local to global frame of reference, from a position on the surface of the spheroid.
        /// </summary>
        /// <param name="location">Location.</param>
        /// <returns>A Matrix4x4D to transform vectors from local to global frame of reference.</returns>
        /// <remarks>Transforms local cartesian coordinates at a given location to global cartesian coordinates.</remarks>
        public static Matrix4x4D LocalToGlobalTransform(Location location)
        {
            // The translation is written into the rotation matrix afterwards, so the local origin
            // maps to the location's global position. Throws unless the altitude reference is
            // Ellipsoid.
            Matrix4x4D transform = LocalToGlobalRotation(location);

            Vector3D translation = LatLonAltToGlobalXyz(location);
            transform.TranslationX = translation.X;
            transform.TranslationY = translation.Y;
            transform.TranslationZ = translation.Z;
            return transform;
        }
        #endregion

        #region Coordinate conversions
        /// <summary>
        /// Compute a location from a vector in global frame of reference.
        /// </summary>
        /// <param name="vector">Global location.</param>
        /// <returns>Latitude longitude altitude location.</returns>
        public static Location GlobalXyzToLatLonAlt(Vector3D vector)
        {
            double dlat;
            double dlon;
            double altitude;

            // FromGlobal returns radians and ellipsoid height. The Location is tagged Ellipsoid so
            // the result can be passed back to LatLonAltToGlobalXyz.
            DatumWGS84.Instance.FromGlobal(vector.X, vector.Y, vector.Z, out dlat, out dlon, out altitude);
            return new Location(dlat * (180 / Math.PI), dlon * (180 / Math.PI), altitude, AltitudeReference.Ellipsoid);
        }

        /// <summary>
        /// Compute a vector from a location.
        /// </summary>
        /// <param name="location">Latitude longitude altitude location.</param>
        /// <returns>Global location.</returns>
        public static Vector3D LatLonAltToGlobalXyz(Location location)
        {
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            // Altitude is passed to ToGlobal unchanged, so only the Ellipsoid reference is
            // accepted.
            if (location.AltitudeReference != AltitudeReference.Ellipsoid)
            {
                throw new ArgumentException("Argument altitude reference not supported.", "location");
            }

            Vector3D global = new Vector3D();

            DatumWGS84.Instance.ToGlobal(location.Latitude * (Math.PI / 180), location.Longitude * (Math.PI / 180), location.Altitude, ref global.X, ref global.Y, ref global.Z);
            return global;
        }
        #endregion

        #region Vector operations
        /// <summary>
        /// Returns a unitary vector orthogonal to the spheroid surface.
        /// </summary>
        /// <param name="global">Location.</param>
        /// <returns>Unitary vector.</returns>
        public static Vector3D GetNormalVector(Vector3D global)
        {
            // invOneMinusEcc equals 1 / (1 - dEccentricity2), and dEccentricity2 is f(2 - f) for
            // Flattening f. Since a²/b² = 1 / (1 - e²), scaling Z by it gives the direction of the
            // surface gradient (x/a², y/a², z/b²) up to a common factor.
            Vector3D result = new Vector3D(global.X, global.Y, global.Z * invOneMinusEcc);
            result.Normalize();
            return result;
        }

        /// <summary>
        /// Returns the normal vector from a location.
        /// </summary>
        /// <param name="location">Latitude Longitude Altitude location.</param>
        /// <returns>Normal vector.</returns>
        public static Vector3D GetNormalVector(Location location)
        {
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            // Uses latitude and longitude only; altitude does not change the normal.
            Vector3D result = DatumWGS84.Instance.GetNormalVector(location.Latitude * (Math.PI / 180), location.Longitude * (Math.PI / 180));
            return result;
        }

        /// <summary>
        /// Computes the horizontal portion of the vector at the current location.
        /// </summary>
        /// <param name="worldLocation">The current location.</param>
        /// <param name="vector">Vector.</param>
        /// <returns>Horizontal vector normal to global vector.</returns>
        public static Vector3D GetHorizontalPart(Vector3D worldLocation, Vector3D vector)
        {
            // Subtracts the component along the unit normal. Example: at the north pole the normal
            // is (0, 0, 1), so (3, 0, 5) becomes (3, 0, 0).
            Vector3D v = GetNormalVector(worldLocation);

            return vector - (vector.Dot(v) * v);
        }
        #endregion
    }
}
