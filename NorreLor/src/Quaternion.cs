using System;
using System.Runtime.InteropServices;

namespace NorreLor
{
    /// <summary>
    /// A rotation as sequential floats X, Y, Z (the vector part) and W, read by native code through
    /// pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public static readonly Quaternion Identity = new Quaternion(0, 0, 0, 1);
        public static readonly Quaternion Zero = new Quaternion(0, 0, 0, 0);

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>
        /// The rotation by angle radians about axis, which need not be of unit length.
        /// </summary>
        public static Quaternion RotationAxis(Vector3 axis, float angle)
        {
            axis.Normalize();
            float sin = (float)Math.Sin(angle * 0.5f);
            return new Quaternion(axis.X * sin, axis.Y * sin, axis.Z * sin, (float)Math.Cos(angle * 0.5f));
        }

        /// <summary>
        /// Yaw about Y, pitch about X and roll about Z, in radians; the roll is applied first and
        /// the yaw last.
        /// </summary>
        public static Quaternion RotationYawPitchRoll(float yaw, float pitch, float roll)
        {
            return RotationAxis(Vector3.UnitY, yaw) * RotationAxis(Vector3.UnitX, pitch) * RotationAxis(Vector3.UnitZ, roll);
        }

        /// <summary>
        /// The Hamilton product: rotating by the result rotates by b first, then by a.
        /// </summary>
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
                a.W * b.Y + a.Y * b.W + a.Z * b.X - a.X * b.Z,
                a.W * b.Z + a.Z * b.W + a.X * b.Y - a.Y * b.X,
                a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
        }
    }
}
