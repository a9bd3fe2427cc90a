/*
 * Inverts 4x4 and 3x3 OpenTK matrices by cofactor expansion, with the determinant expanded along
 * the first row. When the determinant is exactly zero, the all-zero matrix is returned instead of
 * an inverse. The light uses the 4x4 form for its view matrix, and the camera controller uses the
 * 3x3 form to turn movement into the parent frame.
 */
using System;
using OpenTK;

namespace NorreLor
{
    static class MathTools
    {
        public static Matrix4 Matrix4Invert(Matrix4 value)
        {
            Matrix4 result = Matrix4.Zero;

            // Each detAB_CD is a 2x2 determinant from rows 3 and 4 over columns C and D. The
            // minor1x values combine them into the 3x3 minors that omit row 1 and column x.
            float det34_12 = value.M31 * value.M42 - value.M32 * value.M41;
            float det34_13 = value.M31 * value.M43 - value.M33 * value.M41;
            float det34_41 = value.M34 * value.M41 - value.M31 * value.M44;
            float det34_23 = value.M32 * value.M43 - value.M33 * value.M42;
            float det34_42 = value.M34 * value.M42 - value.M32 * value.M44;
            float det34_34 = value.M33 * value.M44 - value.M34 * value.M43;
            float minor11 = value.M22 * det34_34 + value.M23 * det34_42 + value.M24 * det34_23;
            float minor12 = value.M21 * det34_34 + value.M23 * det34_41 + value.M24 * det34_13;
            float minor13 = value.M21 * - det34_42 + value.M22 * det34_41 + value.M24 * det34_12;
            float minor14 = value.M21 * det34_23 + value.M22 * - det34_13 + value.M23 * det34_12;

            // Example: diag(2,2,2,1) gives det34_34 = 2, minor11 = 2·2 = 4 and det = 2·4 = 8.
            float det = value.M11 * minor11 - value.M12 * minor12 + value.M13 * minor13 - value.M14 * minor14;
            // Only an exact zero stops here; a nonzero determinant, however small, is still
            // divided into.
            if (Math.Abs(det) == 0.0)
                return result;

            // det now holds the reciprocal, so each entry below is a multiplication.
            det = 1f / det;
            // These 2x2 determinants come from rows 1 and 2 and feed minors 3x and 4x, while
            // minors 2x reuse the row 3 and 4 values above.
            float det12_12 = value.M11 * value.M22 - value.M12 * value.M21;
            float det12_13 = value.M11 * value.M23 - value.M13 * value.M21;
            float det12_41 = value.M14 * value.M21 - value.M11 * value.M24;
            float det12_23 = value.M12 * value.M23 - value.M13 * value.M22;
            float det12_42 = value.M14 * value.M22 - value.M12 * value.M24;
            float det12_34 = value.M13 * value.M24 - value.M14 * value.M23;
            float minor21 = value.M12 * det34_34 + value.M13 * det34_42 + value.M14 * det34_23;
            float minor22 = value.M11 * det34_34 + value.M13 * det34_41 + value.M14 * det34_13;
            float minor23 = value.M11 * - det34_42 + value.M12 * det34_41 + value.M14 * det34_12;
            float minor24 = value.M11 * det34_23 + value.M12 * - det34_13 + value.M13 * det34_12;
            float minor31 = value.M42 * det12_34 + value.M43 * det12_42 + value.M44 * det12_23;
            float minor32 = value.M41 * det12_34 + value.M43 * det12_41 + value.M44 * det12_13;
            float minor33 = value.M41 * - det12_42 + value.M42 * det12_41 + value.M44 * det12_12;
            float minor34 = value.M41 * det12_23 + value.M42 * - det12_13 + value.M43 * det12_12;
            float minor41 = value.M32 * det12_34 + value.M33 * det12_42 + value.M34 * det12_23;
            float minor42 = value.M31 * det12_34 + value.M33 * det12_41 + value.M34 * det12_13;
            float minor43 = value.M31 * - det12_42 + value.M32 * det12_41 + value.M34 * det12_12;
            float minor44 = value.M31 * det12_23 + value.M32 * - det12_13 + value.M33 * det12_12;
            // Each entry is the signed minor of the transposed position times the reciprocal: the
            // adjugate over the determinant. For diag(2,2,2,1), M11 = 4 × 1/8 = 0.5.
            result.M11 = minor11 * det;
            result.M12 = - minor21 * det;
            result.M13 = minor31 * det;
            result.M14 = - minor41 * det;
            result.M21 = - minor12 * det;
            result.M22 = minor22 * det;
            result.M23 = - minor32 * det;
            result.M24 = minor42 * det;
            result.M31 = minor13 * det;
            result.M32 = - minor23 * det;
            result.M33 = minor33 * det;
            result.M34 = - minor43 * det;
            result.M41 = - minor14 * det;
            result.M42 = minor24 * det;
            result.M43 = - minor34 * det;
            result.M44 = minor44 * det;

            return result;
        }

        /// <summary>
        /// Same scheme in 3x3: minorRC is the 2x2 determinant left after removing row R and column
        /// C.
        /// </summary>
        public static Matrix3 Matrix3Invert(Matrix3 value)
        {
            Matrix3 result = Matrix3.Zero;

            float minor11 = value.M22 * value.M33 + value.M23 * -value.M32;
            float minor12 = value.M21 * value.M33 + value.M23 * -value.M31;
            float minor13 = value.M21 * value.M32 + value.M22 * -value.M31;
            // Example: diag(2,4,1) gives minor11 = 4 and det = 8, so result.M11 = 0.5 and
            // result.M22 = 2/8 = 0.25.
            float det = value.M11 * minor11 - value.M12 * minor12 + value.M13 * minor13;
            if (Math.Abs(det) == 0.0)
                return result;
            float invDet = 1f / det;
            float minor21 = value.M12 * value.M33 + value.M13 * -value.M32;
            float minor22 = value.M11 * value.M33 + value.M13 * -value.M31;
            float minor23 = value.M11 * value.M32 + value.M12 * -value.M31;
            float minor31 = value.M12 * value.M23 - value.M13 * value.M22;
            float minor32 = value.M11 * value.M23 - value.M13 * value.M21;
            float minor33 = value.M11 * value.M22 - value.M12 * value.M21;
            result.M11 = minor11 * invDet;
            result.M12 = -minor21 * invDet;
            result.M13 = minor31 * invDet;
            result.M21 = -minor12 * invDet;
            result.M22 = minor22 * invDet;
            result.M23 = -minor32 * invDet;
            result.M31 = minor13 * invDet;
            result.M32 = -minor23 * invDet;
            result.M33 = minor33 * invDet;

            return result;
        }
    }
}
