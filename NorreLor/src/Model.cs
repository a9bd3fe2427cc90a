/*
 * Wraps a native scene item built from a mesh name, attaches it to the component's scene node, and
 * links it back to this managed object through a GCHandle. Changing Mesh queues the component, and
 * Preprocess then destroys and rebuilds the item. Material is applied at once when an item exists,
 * or otherwise when the item is created. DestroyFinal frees the handle and the item.
 */
using System;
using System.Runtime.InteropServices;

namespace NorreLor
{
    public class Model : OgreMovableObjectComponent
    {
        private string _mesh;
        private string _material = string.Empty;

        public Model()
        {
        }

        public override void Preprocess()
        {
            // CreateNative returns early while _native is set, so destroying first is what makes a
            // mesh change take effect.
            DestroyNative();
            CreateNative();
        }

        internal override void DestroyFinal(bool parentCall = false)
        {
            base.DestroyFinal(parentCall);

            DestroyNative();

            Destroyed = true;
        }

        private void CreateNative()
        {
            // A null, empty or whitespace mesh leaves _native at zero, so no item is created.
            if (_native != IntPtr.Zero || string.IsNullOrWhiteSpace(_mesh))
            {
                return;
            }

            _native = Native.SceneMgr_CreateItem(Engine._native, Scene._native, _mesh);
            if (_native == IntPtr.Zero)
            {
                throw new Exception(Marshal.PtrToStringAnsi(Native.Engine_GetException(Engine._native)));
            }

            Native.SceneNode_AttachObject(SceneNode._native, _native);

            // Slot 0 carries the scene node ID as its first int, and the other three ints are
            // zero.
            SetCustomParameter(0, (int)SceneNode.ID, 0, 0, 0);

            // DestroyNative reads this handle back from the item and frees it, so every created
            // item must be released through DestroyNative.
            GCHandle handle = GCHandle.Alloc(this);
            Native.MovableObject_SetManagedInstance(_native, GCHandle.ToIntPtr(handle));

            if (!string.IsNullOrWhiteSpace(_material))
            {
                Native.Item_SetMaterial(_native, _material);
            }

            // Self-assignment runs these setters again with their current values once the item
            // exists.
            CastShadows = CastShadows;
            Selected = Selected;
        }

        private void DestroyNative()
        {
            if (_native != IntPtr.Zero)
            {
                // The handle must be freed before the item is destroyed, because the handle is
                // read from the item.
                GCHandle handle = GCHandle.FromIntPtr(Native.MovableObject_GetManagedInstance(_native));
                handle.Free();

                Native.SceneMgr_DestroyItem(Scene._native, _native);
                _native = IntPtr.Zero;
            }
        }

        [Inspectable(TextBufferSize = 64), BESerialize]
        public string Mesh
        {
            get
            {
                EnsureNotDestroyed();

                return _mesh;
            }
            set
            {
                EnsureNotDestroyed();

                // Setting the same name does not queue a rebuild, but while _mesh is null any
                // value is stored.
                if (_mesh != null && _mesh.Equals(value))
                {
                    return;
                }

                _mesh = value;

                if (Processed)
                {
                    // Clearing Processed stops later changes from queuing the component again
                    // until it is processed.
                    Scene._componentsToPreprocess.Add(this);

                    Processed = false;
                }
            }
        }

        [Inspectable(TextBufferSize = 64), BESerialize]
        public string Material
        {
            get
            {
                EnsureNotDestroyed();

                return _material;
            }
            set
            {
                EnsureNotDestroyed();

                _material = value;

                // The name is kept, and CreateNative applies it later.
                if (_native == IntPtr.Zero)
                {
                    return;
                }

                Native.Item_SetMaterial(_native, value);
            }
        }

        internal unsafe void SetCustomParameter(int index, Vector4 value)
        {
            Native.Item_SetCustomParameter(_native, index, &value);
        }

        internal unsafe void SetCustomParameter(int index, int a, int b, int c, int d)
        {
            Vector4 value;
            // The ints are written over the Vector4's own storage, so the native side receives
            // integer bits rather than float values: an ID of 5 arrives as the int 5, not as 5.0f.
            int* val = (int*)&value;
            val[0] = a;
            val[1] = b;
            val[2] = c;
            val[3] = d;
            SetCustomParameter(index, value);
        }
    }
}
