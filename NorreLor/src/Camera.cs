/*
 * Component that owns a native camera attached to its scene node, plus three render workspaces
 * created from that camera. Preprocess or a new Name builds the native side, and DestroyFinal or a
 * rename tears it down; creation uses Engine, Scene and SceneNode and needs a non-blank name. A
 * GCHandle to the managed object is stored on the native camera, and DestroyNative frees it
 * through the pointer read back from that camera.
 */
using System;
using System.Runtime.InteropServices;

namespace NorreLor
{
    public class Camera : OgreMovableObjectComponent
    {
        /// <summary>
        /// Only the editor workspace is left enabled after creation; picking and game are switched
        /// off at once.
        /// </summary>
        internal IntPtr _editorWorkspace, _pickingWorkspace, _gameWorkspace;

        string name;

        public Camera()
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
            // Creation is skipped while a native camera exists or while the name is null or blank;
            // a later Name assignment tries again.
            if (_native == IntPtr.Zero && !string.IsNullOrWhiteSpace(name))
            {
                _native = Native.SceneMgr_CreateCamera(Engine._native, Scene._native, name);
                if (_native == IntPtr.Zero)
                {
                    // A zero return means native creation failed, and the engine's last error text
                    // becomes the exception message.
                    throw new Exception(Marshal.PtrToStringAnsi(Native.Engine_GetException(Engine._native)));
                }
                Native.SceneNode_AttachObject(SceneNode._native, _native);
                var handle = GCHandle.Alloc(this);
                Native.MovableObject_SetManagedInstance(_native, GCHandle.ToIntPtr(handle));

                _editorWorkspace = Native.Engine_CreateEditorWorkspace(Engine._native, _native);
                _pickingWorkspace = Native.Engine_CreatePickingWorkspace(Engine._native, _native);
                _gameWorkspace = Native.Engine_CreateGameWorkspace(Engine._native, _native);

                Native.Engine_SetWorkspaceEnabled(_pickingWorkspace, false);
                Native.Engine_SetWorkspaceEnabled(_gameWorkspace, false);
            }
        }
        private void DestroyNative()
        {
            if (_native != IntPtr.Zero)
            {
                // The handle is freed before the camera is destroyed because the pointer to it is
                // read from that camera.
                GCHandle.FromIntPtr(Native.MovableObject_GetManagedInstance(_native)).Free();

                Native.Engine_DestroyWorkspace(Engine._native, _editorWorkspace);
                Native.Engine_DestroyWorkspace(Engine._native, _pickingWorkspace);
                Native.Engine_DestroyWorkspace(Engine._native, _gameWorkspace);
                Native.SceneMgr_DestroyCamera(Scene._native, _native);
                _native = IntPtr.Zero;
            }
        }

        [BESerialize]
        public string Name
        {
            get
            {
                EnsureNotDestroyed();
                return name;
            }
            set
            {
                EnsureNotDestroyed();
                // Assigning the same name again does nothing. Any other value rebuilds the camera
                // and its three workspaces, and a null or blank value leaves no native camera at
                // all.
                if (name != null && name.Equals(value))
                {
                    return;
                }
                name = value;
                DestroyNative();
                CreateNative();
            }
        }

        public Ray GetViewportRay(float x, float y)
        {
            Native.Camera_GetViewportRay(_native, x, y, out Ray ray);
            return ray;
        }
    }
}
