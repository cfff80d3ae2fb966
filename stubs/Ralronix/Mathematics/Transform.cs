// Stand-in for the maker's library Ralronix.Common.Mathematics (not served by any registry):
// only the members the client library calls. See README.md.
//
// A Transform is a 6-DOF pose (with a scale): a point p becomes Scale * R * p + T, where T is
// (Tx, Ty, Tz) and R = Rz * Ry * Rx, the rotations about the fixed X, Y and Z axes by Rx, Ry and
// Rz degrees.
using System;

namespace Ralronix.Common.Mathematics
{
    /// <summary>
    /// A point or a triple of angles.
    /// </summary>
    public class Coordinate
    {
        public double X;
        public double Y;
        public double Z;

        public Coordinate(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>
    /// A pose: translation Tx, Ty, Tz, rotation Rx, Ry, Rz in degrees, and a scale.
    /// </summary>
    public class Transform
    {
        private double tx, ty, tz, rx, ry, rz;
        private double scale = 1.0;

        #region Constructors
        public Transform()
        {
        }

        public Transform(double tx, double ty, double tz, double rx, double ry, double rz)
            : this(tx, ty, tz, rx, ry, rz, 1.0)
        {
        }

        public Transform(double tx, double ty, double tz, double rx, double ry, double rz, double scale)
        {
            this.tx = tx;
            this.ty = ty;
            this.tz = tz;
            this.rx = rx;
            this.ry = ry;
            this.rz = rz;
            this.scale = scale;
        }

        public Transform(Coordinate translation, Coordinate rotation)
            : this(translation.X, translation.Y, translation.Z, rotation.X, rotation.Y, rotation.Z, 1.0)
        {
        }
        #endregion

        #region Properties
        public double Tx { get { return tx; } set { tx = value; } }
        public double Ty { get { return ty; } set { ty = value; } }
        public double Tz { get { return tz; } set { tz = value; } }
        public double Rx { get { return rx; } set { rx = value; } }
        public double Ry { get { return ry; } set { ry = value; } }
        public double Rz { get { return rz; } set { rz = value; } }
        #endregion

        #region Operations
        public Coordinate GetTranslation()
        {
            return new Coordinate(tx, ty, tz);
        }

        public Coordinate GetRotation()
        {
            return new Coordinate(rx, ry, rz);
        }

        /// <summary>
        /// Maps a point: Scale * R * point + T.
        /// </summary>
        public Coordinate Convert(Coordinate point)
        {
            double[,] r = Rotation();
            return new Coordinate(
                scale * (r[0, 0] * point.X + r[0, 1] * point.Y + r[0, 2] * point.Z) + tx,
                scale * (r[1, 0] * point.X + r[1, 1] * point.Y + r[1, 2] * point.Z) + ty,
                scale * (r[2, 0] * point.X + r[2, 1] * point.Y + r[2, 2] * point.Z) + tz);
        }

        /// <summary>
        /// Replaces this transform with its inverse.
        /// </summary>
        public void Invert()
        {
            double[,] r = Rotation();
            double[,] inverse = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    inverse[i, j] = r[j, i];
                }
            }
            scale = 1.0 / scale;
            Coordinate t = new Coordinate(tx, ty, tz);
            tx = -scale * (inverse[0, 0] * t.X + inverse[0, 1] * t.Y + inverse[0, 2] * t.Z);
            ty = -scale * (inverse[1, 0] * t.X + inverse[1, 1] * t.Y + inverse[1, 2] * t.Z);
            tz = -scale * (inverse[2, 0] * t.X + inverse[2, 1] * t.Y + inverse[2, 2] * t.Z);
            SetRotation(inverse);
        }

        /// <summary>
        /// Composes two transforms: a * b applies b, then a.
        /// </summary>
        public static Transform operator *(Transform a, Transform b)
        {
            double[,] ra = a.Rotation();
            double[,] rb = b.Rotation();
            double[,] r = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    r[i, j] = ra[i, 0] * rb[0, j] + ra[i, 1] * rb[1, j] + ra[i, 2] * rb[2, j];
                }
            }
            Coordinate t = a.Convert(b.GetTranslation());
            Transform result = new Transform(t.X, t.Y, t.Z, 0, 0, 0, a.scale * b.scale);
            result.SetRotation(r);
            return result;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2}, {3}, {4}, {5})", tx, ty, tz, rx, ry, rz);
        }
        #endregion

        #region Rotation matrix
        /// <summary>
        /// R = Rz * Ry * Rx.
        /// </summary>
        private double[,] Rotation()
        {
            double a = rx * Math.PI / 180.0, b = ry * Math.PI / 180.0, c = rz * Math.PI / 180.0;
            double sa = Math.Sin(a), ca = Math.Cos(a);
            double sb = Math.Sin(b), cb = Math.Cos(b);
            double sc = Math.Sin(c), cc = Math.Cos(c);
            return new double[,] {
                { cc * cb, cc * sb * sa - sc * ca, cc * sb * ca + sc * sa },
                { sc * cb, sc * sb * sa + cc * ca, sc * sb * ca - cc * sa },
                { -sb, cb * sa, cb * ca } };
        }

        /// <summary>
        /// Sets Rx, Ry, Rz from a rotation matrix R = Rz * Ry * Rx.
        /// </summary>
        private void SetRotation(double[,] r)
        {
            double cb = Math.Sqrt(r[0, 0] * r[0, 0] + r[1, 0] * r[1, 0]);
            ry = Math.Atan2(-r[2, 0], cb) * 180.0 / Math.PI;
            if (cb > 1e-12)
            {
                rx = Math.Atan2(r[2, 1], r[2, 2]) * 180.0 / Math.PI;
                rz = Math.Atan2(r[1, 0], r[0, 0]) * 180.0 / Math.PI;
            }
            else
            {
                rx = Math.Atan2(-r[1, 2], r[1, 1]) * 180.0 / Math.PI;
                rz = 0.0;
            }
        }
        #endregion
    }
}
