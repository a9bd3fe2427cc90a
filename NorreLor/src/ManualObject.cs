/*
 * Component that wraps a native manual object, whose geometry is built by hand with Begin, then
 * vertex and index calls, then End. Preprocess creates the native object, attaches it to the scene
 * node and stores a GCHandle to this instance on it. DestroyFinal frees that handle and destroys
 * the native object. Each builder method checks that the component is not destroyed, then passes
 * its arguments straight to native code.
 */
using System;
using System.Runtime.InteropServices;

namespace NorreLor
{
    public class ManualObject : OgreMovableObjectComponent
    {

        public ManualObject() : base()
        {
        }
        
        public override void Preprocess()
        {
            EnsureNotDestroyed();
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
            // Creation runs once, so a second Preprocess while the native object exists does
            // nothing.
            if (_native == IntPtr.Zero)
            {
                _native = Native.SceneMgr_CreateManualObject(Engine._native, Scene._native);
                Native.SceneNode_AttachObject(SceneNode._native, _native);
                var handle = GCHandle.Alloc(this);
                Native.MovableObject_SetManagedInstance(_native, GCHandle.ToIntPtr(handle));
            }
        }
        private void DestroyNative()
        {
            if (_native != IntPtr.Zero)
            {
                // The handle is freed through the pointer stored on the native object, so this
                // must happen before that object is destroyed.
                GCHandle.FromIntPtr(Native.MovableObject_GetManagedInstance(_native)).Free();
                Native.SceneMgr_DestroyManualObject(Scene._native, _native);
                _native = IntPtr.Zero;
            }
        }


        /// <summary>
        /// Opens a section drawn with the named material, and the vertex and index calls up to End
        /// belong to it.
        /// </summary>
        public void Begin(string material, OperationType operationType)
        {
            EnsureNotDestroyed();
            Native.ManualObject_Begin(_native, material, operationType);
        }

        public unsafe void NewPosition(Vector3 position)
        {
            EnsureNotDestroyed();
            // The parameter is a stack copy, so its address stays valid for the whole native call
            // without pinning.
            Native.ManualObject_NewPosition(_native, &position);
        }

        public unsafe void SetNormal(Vector3 normal)
        {
            EnsureNotDestroyed();
            Native.ManualObject_SetNormal(_native, &normal);
        }
        public unsafe void SetColor(Color4 color)
        {
            EnsureNotDestroyed();
            Native.ManualObject_SetColor(_native, &color);
        }
        public unsafe void SetTangent(Vector3 tangent)
        {
            EnsureNotDestroyed();
            Native.ManualObject_SetTangent(_native, &tangent);
        }
        public unsafe void AddTextureCoord(Vector2 textureCoord)
        {
            EnsureNotDestroyed();
            Native.ManualObject_AddTextureCoord(_native, &textureCoord);
        }
        /// <summary>
        /// Indices refer to vertices added with NewPosition in the current section.
        /// </summary>
        public void AddLine(uint i1, uint i2)
        {
            EnsureNotDestroyed();
            Native.ManualObject_AddLine(_native, i1, i2);
        }
        public void AddTriangle(uint i1, uint i2, uint i3)
        {
            EnsureNotDestroyed();
            Native.ManualObject_AddTriangle(_native, i1, i2, i3);
        }
        public void AddQuad(uint i1, uint i2, uint i3, uint i4)
        {
            EnsureNotDestroyed();
            Native.ManualObject_AddQuad(_native, i1, i2, i3, i4);
        }
        public void End()
        {
            EnsureNotDestroyed();
            Native.ManualObject_End(_native);
        }

    }
}
