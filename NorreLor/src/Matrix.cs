using System.Runtime.InteropServices;

namespace NorreLor
{
    /// <summary>
    /// A 4x4 matrix of sequential floats, row by row, for row vectors (v * M): the translation
    /// stands in the fourth row. Native code reads it through pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        /// <summary>
        /// Scales uniformly, then rotates, then translates.
        /// </summary>
        public static Matrix AffineTransformation(float scaling, Quaternion rotation, Vector3 translation)
        {
            float xx = rotation.X * rotation.X, yy = rotation.Y * rotation.Y, zz = rotation.Z * rotation.Z;
            float xy = rotation.X * rotation.Y, zw = rotation.Z * rotation.W, zx = rotation.Z * rotation.X;
            float yw = rotation.Y * rotation.W, yz = rotation.Y * rotation.Z, xw = rotation.X * rotation.W;
            return new Matrix
            {
                M11 = scaling * (1 - 2 * (yy + zz)), M12 = scaling * 2 * (xy + zw), M13 = scaling * 2 * (zx - yw),
                M21 = scaling * 2 * (xy - zw), M22 = scaling * (1 - 2 * (zz + xx)), M23 = scaling * 2 * (yz + xw),
                M31 = scaling * 2 * (zx + yw), M32 = scaling * 2 * (yz - xw), M33 = scaling * (1 - 2 * (yy + xx)),
                M41 = translation.X, M42 = translation.Y, M43 = translation.Z, M44 = 1
            };
        }
    }
}
