/*
 * Tests for vector, quaternion and matrix math, checked by transforming points and comparing
 * components to four decimal places. TransformPoint applies a matrix the way the library's affine
 * matrices are laid out, and AssertVector compares results within that tolerance.
 */
using System;
using NorreLor;
using Xunit;

namespace NorreLor.Tests
{
    public class MathTests
    {
        const int Precision = 4;

        /// <summary>
        /// Treats p as the row vector [x y z 1] times m, so the fourth row (M41 to M43) supplies
        /// translation; w is dropped, which suits affine matrices only.
        /// </summary>
        static Vector3 TransformPoint(Vector3 p, Matrix m)
        {
            return new Vector3(
                p.X * m.M11 + p.Y * m.M21 + p.Z * m.M31 + m.M41,
                p.X * m.M12 + p.Y * m.M22 + p.Z * m.M32 + m.M42,
                p.X * m.M13 + p.Y * m.M23 + p.Z * m.M33 + m.M43);
        }

        static void AssertVector(Vector3 expected, Vector3 actual)
        {
            Assert.Equal(expected.X, actual.X, Precision);
            Assert.Equal(expected.Y, actual.Y, Precision);
            Assert.Equal(expected.Z, actual.Z, Precision);
        }

        [Fact]
        public void AffineTransformationScalesRotatesThenTranslatesRowVectors()
        {
            var rotation = Quaternion.RotationAxis(Vector3.UnitY, (float)Math.PI / 2);
            var m = Matrix.AffineTransformation(2, rotation, new Vector3(10, 20, 30));

            // +X turned a quarter about +Y points along -Z; doubled, then moved.
            AssertVector(new Vector3(10, 20, 28), TransformPoint(Vector3.UnitX, m));
            // M44 must stay 1 so transformed points keep w equal to 1.
            Assert.Equal(1, m.M44);
        }

        [Fact]
        public void RotationAxisNormalizesTheAxisAndHalvesTheAngle()
        {
            // The axis has length 5, so the expected z of 1 (sin of half of pi) holds only if the
            // axis is normalized first; otherwise z would be 5.
            var q = Quaternion.RotationAxis(new Vector3(0, 0, 5), (float)Math.PI);

            Assert.Equal(0, q.X, Precision);
            Assert.Equal(1, q.Z, Precision);
            Assert.Equal(0, q.W, Precision);
        }

        [Fact]
        public void YawPitchRollAppliesRollFirstAndYawLast()
        {
            float quarter = (float)Math.PI / 2;
            var q = Quaternion.RotationYawPitchRoll(quarter, quarter, 0);
            var m = Matrix.AffineTransformation(1, q, Vector3.Zero);

            // Pitch turns +Y to +Z, then yaw turns +Z to +X.
            AssertVector(Vector3.UnitX, TransformPoint(Vector3.UnitY, m));
            // Yaw about Y applied after pitch about X should match this product; only W and Y are
            // compared.
            var product = Quaternion.RotationAxis(Vector3.UnitY, quarter) * Quaternion.RotationAxis(Vector3.UnitX, quarter);
            Assert.Equal(product.W, q.W, Precision);
            Assert.Equal(product.Y, q.Y, Precision);
        }

        [Fact]
        public void LengthAndNormalize()
        {
            var v = new Vector3(3, 0, 4);
            // 3-4-5 right triangle.
            Assert.Equal(5, v.Length, Precision);

            v.Normalize();
            AssertVector(new Vector3(0.6f, 0, 0.8f), v);

            // A zero vector stays zero after Normalize rather than becoming NaN.
            var zero = Vector3.Zero;
            zero.Normalize();
            AssertVector(Vector3.Zero, zero);
        }
    }
}
