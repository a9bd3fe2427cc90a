/*
 * Base for components backed by a native movable object; it holds the pointer that subclasses
 * create and destroy. Property setters store their value, and both setters and flag helpers call
 * native code only while that pointer is set.
 */
using System;

namespace NorreLor
{
    public abstract class OgreMovableObjectComponent : Component
    {

        internal IntPtr _native;

        private bool _castShadows = true;

        [Inspectable, BESerialize]
        public bool CastShadows
        {
            get
            {
                return _castShadows;
            }
            set
            {
                _castShadows = value;
                if (_native == IntPtr.Zero)
                {
                    return;
                }
                Native.MovableObject_SetCastShadows(_native, value);
            }
        }

        bool _selected=false;

        [Inspectable]
        internal bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                if (_native == IntPtr.Zero)
                {
                    return;
                }
                // Selection adds or removes the same single visibility flag bit and leaves the
                // object's other flags as they are.
                if (_selected)
                    Native.MovableObject_AddVisibilityFlags(_native, 0x2000000);
                else
                    Native.MovableObject_RemoveVisibilityFlags(_native,0x2000000);
                Native.MovableObject_GetVisibilityFlags(_native);
            }
        }

        /// <summary>
        /// No value is kept here, so calls made while no native object exists have no effect.
        /// </summary>
        internal void AddVisiblityFlags(uint flags)
        {
            if (_native == IntPtr.Zero)
            {
                return;
            }
            Native.MovableObject_AddVisibilityFlags(_native, flags);
        }
        internal void RemoveVisiblityFlags(uint flags)
        {
            if (_native == IntPtr.Zero)
            {
                return;
            }
            Native.MovableObject_RemoveVisibilityFlags(_native, flags);
        }
    }
}
