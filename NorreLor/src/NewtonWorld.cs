/*
 * Scene controller that owns a native Newton world and advances it by each Update's elapsed time.
 * Gravity, TimeScale and Interpolate keep their values in fields so they can be set before the
 * world exists. CreateNative pushes all three once the world is made, and later changes are sent
 * straight through. Creation also registers a static callback through which the native side
 * reports destroyed bodies, and stores a GCHandle to this instance that DestroyNative frees.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;

namespace NorreLor
{
    public class NewtonWorld : Controller, IRootComponent
    {
        internal IntPtr _native;

        /// <summary>
        /// Held here so a value set before creation is applied when the native world is made.
        /// </summary>
        Vector3 _gravity = new Vector3(0, -9.81f, 0);

        [Inspectable, BESerialize]
        public unsafe Vector3 Gravity
        {
            get
            {
                return _gravity;
            }
            set
            {
                _gravity = value;
                if (_native == IntPtr.Zero)
                    return;

                Native.NewtonWorld_SetGravity(_native, &value);
            }
        }

        private float _timeScale = 1;

        [Inspectable, BESerialize]
        public float TimeScale
        {
            get
            {
                return _timeScale;
            }
            set
            {
                _timeScale = value;
                if (_native == IntPtr.Zero)
                    return;

                Native.NewtonWorld_SetTimeScale(_native, value);
            }
        }

        private bool _interpolate = true;

        [Inspectable, BESerialize]
        public bool Interpolate
        {
            get
            {
                return _interpolate;
            }
            set
            {
                _interpolate = value;
                if (_native == IntPtr.Zero)
                    return;

                Native.NewtonWorld_SetInterpolation(_native, value);
            }
        }

        public void InvalidateCache()
        {
            Native.NewtonWorld_InvalidateCache(_native);
        }

        public override void Update(float elapsedTime)
        {
            Native.NewtonWorld_Update(_native, elapsedTime);
        }

        public override void Preprocess()
        {
            EnsureNotDestroyed();
            CreateNative();
        }

        internal override void DestroyFinal(bool parentCall = false)
        {
            DestroyNative();
            base.DestroyFinal(parentCall);
        }
        /// <summary>
        /// Kept in a field so the delegate stays alive while the native world holds its function
        /// pointer; if it were collected, the callback would dangle.
        /// </summary>
        Native.OnBodyDestroyedDelegate onBodyDestroyedCallback;

        /// <summary>
        /// Zeroing _native before DestroyFinal makes the body's DestroyNative skip its own native
        /// destroy call, since the native body is already being destroyed. The handle stored at
        /// body creation is freed last.
        /// </summary>
        static void OnBodyDestroy(IntPtr body)
        {
            var h = Native.NewtonBody_GetManagedInstance(body);
            // A body with no stored managed instance has nothing to finish.
            if (h == IntPtr.Zero)
                return;
            var handle = GCHandle.FromIntPtr(h);
            NewtonBody b = handle.Target as NewtonBody;
            b._native = IntPtr.Zero;
            b.DestroyFinal();
            handle.Free();
        }

        private unsafe void CreateNative()
        {
            if (_native == IntPtr.Zero)
            {
                _native = Native.NewtonWorld_Create();

                {
                    // Copied to a local because a class field's address can't be taken without
                    // pinning.
                    var gravity = _gravity;
                    Native.NewtonWorld_SetGravity(_native, &gravity);
                }
                Native.NewtonWorld_SetTimeScale(_native, _timeScale);
                Native.NewtonWorld_SetInterpolation(_native, _interpolate);
                onBodyDestroyedCallback = OnBodyDestroy;
                Native.NewtonWorld_SetOnBodyDestroyedCallback(_native, onBodyDestroyedCallback);
                var handle = GCHandle.Alloc(this);
                Native.NewtonWorld_SetManagedInstance(_native, GCHandle.ToIntPtr(handle));
            }
        }

        private void DestroyNative()
        {
            if (_native != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(Native.NewtonWorld_GetManagedInstance(_native)).Free();
                Native.NewtonWorld_Destroy(_native);
                _native = IntPtr.Zero;
                // The scene's default reference is cleared so bodies preprocessed later don't pick
                // up this world.
                if(Scene.DefaultNewtonWorld==this)
                {
                    Scene.DefaultNewtonWorld = null;
                }
            }
        }
    }
}
