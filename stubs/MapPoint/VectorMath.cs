// Stand-in for the MapPoint geometry library's vector maths (Vector2D, Vector3D, Matrix4x4D) and for
// LookAtLookUp, which travels with it: a plain replacement with the members 003 calls.
// Vectors are rows multiplied by the matrix (v' = v * M); the translation is the fourth row.
using System;

namespace Microsoft.MapPoint.Geometry.VectorMath
{
    public struct Vector2D
    {
        public double X;
        public double Y;

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Vector3D
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double Dot(Vector3D other)
        {
            return X * other.X + Y * other.Y + Z * other.Z;
        }

        public void Normalize()
        {
            double length = Math.Sqrt(Dot(this));
            X /= length;
            Y /= length;
            Z /= length;
        }

        public static Vector3D operator -(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3D operator *(double s, Vector3D v)
        {
            return new Vector3D(s * v.X, s * v.Y, s * v.Z);
        }

        /// <summary>The vector as a point (w = 1) times the matrix, so the translation applies.</summary>
        public static Vector3D operator *(Vector3D v, Matrix4x4D m)
        {
            return m.Transform(v, 1);
        }
    }

    public class Matrix4x4D
    {
        private readonly double[,] m = new double[4, 4];

        private Matrix4x4D()
        {
            for (int i = 0; i < 4; i++)
            {
                m[i, i] = 1;
            }
        }

        /// <summary>Turns y towards z by the angle in radians (counter-clockwise seen from +x).</summary>
        public static Matrix4x4D RotationX(double angle)
        {
            Matrix4x4D r = new Matrix4x4D();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            r.m[1, 1] = c;
            r.m[1, 2] = s;
            r.m[2, 1] = -s;
            r.m[2, 2] = c;
            return r;
        }

        /// <summary>Turns x towards y by the angle in radians (counter-clockwise seen from +z).</summary>
        public static Matrix4x4D RotationZ(double angle)
        {
            Matrix4x4D r = new Matrix4x4D();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            r.m[0, 0] = c;
            r.m[0, 1] = s;
            r.m[1, 0] = -s;
            r.m[1, 1] = c;
            return r;
        }

        /// <summary>a then b: v * (a * b) = (v * a) * b.</summary>
        public static Matrix4x4D operator *(Matrix4x4D a, Matrix4x4D b)
        {
            Matrix4x4D r = new Matrix4x4D();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a.m[i, k] * b.m[k, j];
                    }

                    r.m[i, j] = sum;
                }
            }

            return r;
        }

        public double TranslationX
        {
            get { return m[3, 0]; }
            set { m[3, 0] = value; }
        }

        public double TranslationY
        {
            get { return m[3, 1]; }
            set { m[3, 1] = value; }
        }

        public double TranslationZ
        {
            get { return m[3, 2]; }
            set { m[3, 2] = value; }
        }

        /// <summary>Row vector (x, y, z, w) times the matrix; w = 0 leaves out the translation.</summary>
        internal Vector3D Transform(Vector3D v, double w)
        {
            return new Vector3D(
                v.X * m[0, 0] + v.Y * m[1, 0] + v.Z * m[2, 0] + w * m[3, 0],
                v.X * m[0, 1] + v.Y * m[1, 1] + v.Z * m[2, 1] + w * m[3, 1],
                v.X * m[0, 2] + v.Y * m[1, 2] + v.Z * m[2, 2] + w * m[3, 2]);
        }
    }

    /// <summary>A view direction and an up direction.</summary>
    public struct LookAtLookUp
    {
        public LookAtLookUp(Vector3D lookAt, Vector3D lookUp)
        {
            LookAt = lookAt;
            LookUp = lookUp;
        }

        public Vector3D LookAt { get; }

        public Vector3D LookUp { get; }

        /// <summary>Turns both directions by the matrix; being directions, they take no translation.</summary>
        public static LookAtLookUp Transform(LookAtLookUp value, Matrix4x4D matrix)
        {
            return new LookAtLookUp(matrix.Transform(value.LookAt, 0), matrix.Transform(value.LookUp, 0));
        }
    }
}
