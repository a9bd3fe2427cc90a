/*
 * Physics component that ties a Newton dynamic body to its scene node. Preprocess picks a world,
 * falling back to the scene's default, then builds the body from the first NewtonCollider on the
 * same node. Each Update copies the body's world position and rotation back onto the node. The
 * world reports body destruction through a callback that clears _native and finishes the managed
 * destroy.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace NorreLor
{
    public class NewtonBody : Component
    {
        internal IntPtr _native;

        public NewtonWorld World { get; set; }

        [Inspectable, BESerialize]
        public float Mass { get; set; } = 1f;

        public override void Preprocess()
        {
            // An explicitly set World takes precedence; otherwise the scene's default is used, and
            // having neither is an error.
            if (World == null)
            {
                if (Scene.DefaultNewtonWorld != null)
                {
                    World = Scene.DefaultNewtonWorld;
                }
                else
                {
                    throw new Exception("No Newtonworld added to scene!");
                }
            }
            EnsureNotDestroyed();
            CreateNative();
        }
        public unsafe void GetPositionAndRotation(out Vector3 pos, out Quaternion rot)
        {
            fixed (Vector3* posPtr = &pos)
            {
                fixed (Quaternion* rotPtr = &rot)
                {
                    Native.NewtonBody_GetPositionAndRotation(_native, posPtr, rotPtr);
                }
            }
        }
        public override void Update(float elapsedTime)
        {
            GetPositionAndRotation(out Vector3 pos, out Quaternion rot);
            SceneNode.SetWorldPosition(pos);
            SceneNode.SetWorldOrientation(rot);
        }

        internal override void DestroyFinal(bool parentCall = false)
        {
            base.DestroyFinal(parentCall);
            DestroyNative();
        }

        private unsafe void CreateNative()
        {
            // A collider component on the same node is required, and only the first one found is
            // used.
            NewtonCollider collider = SceneNode.GetComponents<NewtonCollider>().FirstOrDefault();

            if (collider == null)
            {
                throw new Exception("No collider found when creating body");
            }

            if (_native == IntPtr.Zero)
            {
                IntPtr col = collider.CreateNative(World);
                // Rotation and position both come from the derived world transform.
                Matrix matrix = Matrix.AffineTransformation(1, SceneNode.GetWorldOrientation(true), SceneNode.GetWorldPosition(forceUpdate: true));
                _native = Native.NewtonWorld_CreateDynamicBody(World._native, col, &matrix);
                Native.NewtonBody_SetMassProperties(_native, Mass, col);
                // The collision shape is released once the body and its mass properties have been
                // built from it.
                Native.NewtonWorld_DestroyCollision(col);
                Native.NewtonBody_SetSceneNode(_native, SceneNode._native);
                // This handle is freed by the world's body-destroyed callback, not by
                // DestroyNative.
                var handle = GCHandle.Alloc(this);
                Native.NewtonBody_SetManagedInstance(_native, GCHandle.ToIntPtr(handle));
            }
        }

        private void DestroyNative()
        {
            if (_native != IntPtr.Zero)
            {
                Native.NewtonWorld_DestroyBody(_native);
            }
        }
    }
}
