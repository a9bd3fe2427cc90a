/*
 * Collision shape components read by NewtonBody: each subclass turns its size and its offset
 * position and rotation into a new native collision shape in the given world.
 */
using System;

namespace NorreLor
{
    public abstract class NewtonCollider : Component
    {
        /// <summary>
        /// Each call returns a new native shape owned by the caller, which must release it, as
        /// NewtonBody does after building the body.
        /// </summary>
        internal abstract IntPtr CreateNative(NewtonWorld world);

        [Inspectable(Precision = -1), BESerialize]
        public Vector3 OffsetPos { get; set; }

        [Inspectable(Precision = -1), BESerialize]
        public Quaternion OffsetRot { get; set; } = Quaternion.Identity;
    }

    public class NewtonBoxCollider : NewtonCollider
    {
        [Inspectable(Precision = -1), BESerialize]
        public Vector3 Size { get; set; } = Vector3.One;

        internal override unsafe IntPtr CreateNative(NewtonWorld world)
        {
            // Unit scale means only the offset rotation and position place the shape relative to
            // the body.
            Matrix transform = Matrix.AffineTransformation(1, OffsetRot, OffsetPos);
            return Native.NewtonWorld_CreateBox(world._native, Size.X, Size.Y, Size.Z, 0, &transform);
        }
    }

    public class NewtonSphereCollider : NewtonCollider
    {
        [Inspectable(Precision = -1), BESerialize]
        public float Radius { get; set; } = 0.5f;

        internal override unsafe IntPtr CreateNative(NewtonWorld world)
        {
            Matrix transform = Matrix.AffineTransformation(1, OffsetRot, OffsetPos);
            return Native.NewtonWorld_CreateSphere(world._native, Radius, 0, &transform);
        }
    }
}
