/*
 * Holds a position, an Euler rotation in degrees and a scale as public fields and builds a
 * scale-rotate-translate matrix from them; Clone gives an independent copy because the vector
 * fields are value types.
 */
using OpenTK;

namespace NorreLor
{
    public class Transform
    {
        public Vector3 Position;
        public Vector3 Rotation;
        public Vector3 Scale;

        public const float deg2rad = 0.017453292f;

        public Transform()
        {
            Position = Vector3.Zero;
            Rotation = Vector3.Zero;
            Scale = Vector3.One;
        }

        public Transform(Transform other)
        {
            Position = other.Position;
            Rotation = other.Rotation;
            Scale = other.Scale;
        }

        public Transform Clone()
        {
            return new Transform(this);
        }

        public Matrix4 RotationMatrix
        {
            get {
                // Rotation is in degrees; multiplying by deg2rad, pi over 180, converts it to the
                // radians Quaternion.FromEulerAngles expects, so 90 becomes about 1.5708.
                return Matrix4.CreateFromQuaternion(Quaternion.FromEulerAngles(Rotation * deg2rad));
            }
        }

        public Matrix4 Matrix
        {
            get
            {
                var mScale = Matrix4.CreateScale(Scale);
                var mRotation = RotationMatrix;
                var mTranslation = Matrix4.CreateTranslation(Position);

                return  mScale * mRotation * mTranslation;
            }
        }
    }
}
