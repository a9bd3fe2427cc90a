/*
 * Wraps one native scene node and keeps a managed copy of its parent, children and components in
 * step with the native tree. The constructor stores a GCHandle to this object on the native node
 * so native pointers can be mapped back to it. Destruction has two steps: Destroy queues the node
 * on its Scene, and DestroyFinal later tears down children and components depth first, then frees
 * the handle and the native node. Most members call EnsureNotDestroyed first and so throw
 * ObjectDisposedException once that has happened. Transform members pass the address of a local or
 * a parameter to native getters and setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace NorreLor
{
    public class SceneNode
    {
        /// <summary>
        /// Native node handle; set to zero once DestroyFinal has destroyed the native node.
        /// </summary>
        internal nint _native;

        public Engine Engine { get; internal set; }
        public Scene Scene { get; internal set; }
        /// <summary>
        /// Read once from the native node at construction.
        /// </summary>
        public uint ID { get; }

        /// <summary>
        /// Each new node gets a random Guid; LoadScene replaces it with the saved one so that saved
        /// references resolve.
        /// </summary>
        [BESerialize]
        public Guid Guid { get; internal set; } = Guid.NewGuid();

        private string _name;
        [BESerialize]
        public string Name
        {
            get
            {
                EnsureNotDestroyed();
                return _name;
            }
            set
            {
                EnsureNotDestroyed();
                _name = value;
                // The name is kept on the managed side and also pushed to the native node.
                Native.SceneNode_SetName(_native, _name);
            }
        }

        private SceneNode _parent;
        [BESerialize]
        public SceneNode Parent
        {
            get
            {
                EnsureNotDestroyed();
                return _parent;
            }
            set
            {
                EnsureNotDestroyed();
                // Null detaches the node from its current parent, if it has one, leaving it
                // outside the tree.
                if (value == null)
                {
                    if (_parent != null)
                    {
                        _parent.RemoveChild(this);
                    }
                }
                else if (!ReferenceEquals(_parent, value))
                {
                    // Reparenting removes the node from the old parent first because AddChild
                    // refuses a child that still has one; assigning the current parent again does
                    // nothing.
                    if (_parent != null)
                    {
                        _parent.RemoveChild(this);
                    }
                    value.AddChild(this);
                }
            }
        }

        /// <summary>
        /// Kept in step with the native children by AddChild, RemoveChild and CreateChild.
        /// </summary>
        public List<SceneNode> Children { get; private set; } = [];

        /// <summary>
        /// A read-only view over _components, made once in the constructor, so it shows components
        /// added later.
        /// </summary>
        public IReadOnlyList<Component> Components { get; private set; }
        internal List<Component> _components { get; private set; } = [];

        internal SceneNode(Engine engine, nint nativeInstance)
        {
            Engine = engine;
            // Taken from the engine; the scene's root node gets its Scene set by the Scene
            // constructor instead.
            Scene = engine.Scene;
            _native = nativeInstance;
            ID = Native.SceneNode_GetID(nativeInstance);
            Components = _components.AsReadOnly();
            // A normal GCHandle keeps this object alive and lets the pointer stored on the native
            // node be turned back into it; DestroyFinal frees it.
            GCHandle handle = GCHandle.Alloc(this);
            Native.SceneNode_SetManagedInstance(nativeInstance, GCHandle.ToIntPtr(handle));
        }

        public bool Destroyed { get; internal set; }
        /// <summary>
        /// Only queues the node on the scene; it stays usable, and not Destroyed, until
        /// DestroyFinal runs. Queuing it twice leads to a second DestroyFinal, which returns at its
        /// first check.
        /// </summary>
        public void Destroy()
        {
            if (Destroyed)
                return;
            Scene._nodesToDestroy.Add(this);
        }

        internal void EnsureNotDestroyed()
        {
            if (Destroyed)
                throw new ObjectDisposedException(GetType().Name, "Trying to call a member of a destroyed SceneNode");
        }

        /// <summary>
        /// Tears down the subtree depth first: children, then this node's components, then the node
        /// itself. parentCall is true when a parent makes the call; that parent clears its whole
        /// Children list at once, so the child does not detach itself from a list that is being
        /// enumerated.
        /// </summary>
        internal void DestroyFinal(bool parentCall = false)
        {
            if (Destroyed)
                return;

            foreach (var c in Children)
            {
                c.DestroyFinal(true);
                c.Destroyed = true;
            }

            Children.Clear();

            foreach (var c in _components)
            {
                // Each component leaves the scene-wide list before its own DestroyFinal runs.
                Scene._components.Remove(c);
                c.DestroyFinal(true);
            }

            _components.Clear();

            // The root returns here. Its children and components are cleared, but its own handle
            // and native node are kept, and it is not marked Destroyed.
            if (ReferenceEquals(this, Scene.RootNode))
                return;

            // Only the node where destruction started detaches from its parent, both natively and
            // in the parent's Children.
            if (!parentCall && _parent != null)
            {
                _parent.RemoveChild(this);
            }

            // The handle is read from the native node before that node is destroyed on the next
            // line.
            GCHandle.FromIntPtr(Native.SceneNode_GetManagedInstance(_native)).Free();
            Native.SceneMgr_DestroySceneNode(Scene._native, _native);
            _native = IntPtr.Zero;
            Destroyed = true;
        }

        /// <summary>
        /// Attaches an existing node that has no parent, both natively and in the managed tree. A
        /// child that already has a parent throws, so moving a node goes through the Parent setter.
        /// </summary>
        public void AddChild(SceneNode child)
        {
            EnsureNotDestroyed();
            if (child._parent != null)
                throw new Exception("Can't add a child that already has a parent");
            Native.SceneNode_AddChild(_native, child._native);
            child._parent = this;
            Children.Add(child);
        }

        /// <summary>
        /// Throws unless this node is the child's current parent; afterwards the child has no
        /// parent.
        /// </summary>
        public void RemoveChild(SceneNode child)
        {
            EnsureNotDestroyed();
            if (!ReferenceEquals(child._parent, this))
                throw new Exception("Can't remove a child that belongs to another parent");

            Native.SceneNode_RemoveChild(_native, child._native);
            child._parent = null;
            Children.Remove(child);
        }

        /// <summary>
        /// The native call creates the child already attached to this node, so only the managed
        /// links are set here, without AddChild.
        /// </summary>
        public SceneNode CreateChild()
        {
            EnsureNotDestroyed();
            SceneNode node = new(Engine, Native.SceneNode_CreateChildSceneNode(Engine._native, _native));
            node._parent = this;
            Children.Add(node);
            return node;
        }

        public SceneNode CreateChild(string name)
        {
            EnsureNotDestroyed();
            SceneNode node = CreateChild();
            node.Name = name;
            return node;
        }

        /// <summary>
        /// Only a node's own direct children are checked before descending into a child's subtree,
        /// so the first match in depth-first order is returned. A child whose Name is null does not
        /// match.
        /// </summary>
        public SceneNode FindChild(string name, bool recursive = false)
        {
            foreach (SceneNode child in Children)
            {
                // Equals is called on name, so a null name throws as soon as there is a child to
                // compare.
                if (name.Equals(child.Name))
                {
                    return child;
                }
                else if (recursive)
                {
                    SceneNode node = child.FindChild(name, true);
                    if (node != null)
                        return node;
                }
            }
            return null;
        }

        /// <summary>
        /// A null Parent is what marks the root here: a node without a parent accepts only
        /// IRootComponent types, and a node with one refuses them. The Parent getter throws first
        /// on a destroyed node.
        /// </summary>
        public T CreateComponent<T>() where T : Component, new()
        {
            if (Parent == null && !typeof(IRootComponent).IsAssignableFrom(typeof(T)))
                throw new Exception("Root node only accepts components implementing IRootComponent");

            if (Parent != null && typeof(IRootComponent).IsAssignableFrom(typeof(T)))
                throw new Exception("Components implementing IRootComponent can only be created on the RootNode");

            EnsureNotDestroyed();
            T component = new();
            component.SceneNode = this;
            component.Engine = Engine;
            component.Scene = Engine.Scene;
            _components.Add(component);
            Scene._componentsCreated.Add(component);

            return component;
        }

        public IEnumerable<T> GetComponents<T>() where T : Component
        {
            EnsureNotDestroyed();
            // OfType is lazy, so the filter runs over the component list as it stands when the
            // result is enumerated.
            return _components.OfType<T>();
        }

        [BESerialize]
        public unsafe Vector3 Position
        {
            get
            {
                EnsureNotDestroyed();
                Vector3 position = Vector3.Zero;
                // Native code fills the local through its address.
                Native.SceneNode_GetPosition(_native, &position);
                return position;
            }
            set
            {
                EnsureNotDestroyed();
                // The address of the value parameter is passed, so the native side reads the new
                // position from this call's copy.
                Native.SceneNode_SetPosition(_native, &value);
            }
        }

        /// <summary>
        /// forceUpdate chooses the native getter with Update in its name over the plain one; the
        /// world orientation and scale getters below make the same choice.
        /// </summary>
        public unsafe Vector3 GetWorldPosition(bool forceUpdate = false)
        {
            EnsureNotDestroyed();
            Vector3 position = Vector3.Zero;
            if (forceUpdate)
            {
                Native.SceneNode_GetWorldPositionUpdate(_native, &position);
            }
            else
                Native.SceneNode_GetWorldPosition(_native, &position);
            return position;
        }

        public unsafe void SetWorldPosition(Vector3 position)
        {
            EnsureNotDestroyed();
            Native.SceneNode_SetWorldPosition(_native, &position);
        }

        [BESerialize]
        public unsafe Quaternion Orientation
        {
            get
            {
                EnsureNotDestroyed();
                Quaternion orientation = Quaternion.Zero;
                Native.SceneNode_GetOrientation(_native, &orientation);
                return orientation;
            }
            set
            {
                EnsureNotDestroyed();
                Native.SceneNode_SetOrientation(_native, &value);
            }
        }

        public unsafe Quaternion GetWorldOrientation(bool forceUpdate = false)
        {
            EnsureNotDestroyed();
            Quaternion orientation = Quaternion.Zero;
            if (forceUpdate)
            {
                Native.SceneNode_GetWorldOrientationUpdate(_native, &orientation);
            }
            else
                Native.SceneNode_GetWorldOrientation(_native, &orientation);
            return orientation;
        }

        public unsafe void SetWorldOrientation(Quaternion orientation)
        {
            EnsureNotDestroyed();
            Native.SceneNode_SetWorldOrientation(_native, &orientation);
        }

        [BESerialize]
        public unsafe Vector3 Scale
        {
            get
            {
                EnsureNotDestroyed();
                Vector3 value = Vector3.Zero;
                Native.SceneNode_GetScale(_native, &value);
                return value;
            }
            set
            {
                EnsureNotDestroyed();
                Native.SceneNode_SetScale(_native, &value);
            }
        }

        public unsafe Vector3 GetWorldScale(bool forceUpdate = false)
        {
            EnsureNotDestroyed();
            Vector3 value = Vector3.Zero;
            if (forceUpdate)
            {
                Native.SceneNode_GetWorldScaleUpdate(_native, &value);
            }
            else
                Native.SceneNode_GetWorldScale(_native, &value);
            return value;
        }

        /// <summary>
        /// The array is pinned while native code writes positions into it; an empty array throws at
        /// PositionBuffer[0] before the native call.
        /// </summary>
        public unsafe void GetAllChildPositions(Vector3[] PositionBuffer)
        {
            EnsureNotDestroyed();
            fixed (Vector3* ptr = &PositionBuffer[0])
            {
                Native.SceneNode_GetAllChildPositions(_native, ptr);
            }
        }

        public void UpdateTransform()
        {
            EnsureNotDestroyed();
            Native.SceneNode_UpdateTransform(_native);
        }

        #region Orientation
        /// <summary>
        /// Default spaces differ: LookAt uses world space, Translate parent space, and Yaw, Pitch
        /// and Roll local space.
        /// </summary>
        public unsafe void LookAt(Vector3 targetPosition, TransformSpace ts = TransformSpace.TS_WORLD)
        {
            EnsureNotDestroyed();
            Native.SceneNode_LookAt(_native, &targetPosition, ts);
        }

        public unsafe void Translate(Vector3 vector, TransformSpace ts = TransformSpace.TS_PARENT)
        {
            EnsureNotDestroyed();
            Native.SceneNode_Translate(_native, &vector, ts);
        }

        public void Yaw(float angle, TransformSpace ts = TransformSpace.TS_LOCAL)
        {
            EnsureNotDestroyed();
            Native.SceneNode_Yaw(_native, angle, ts);
        }

        public void Pitch(float angle, TransformSpace ts = TransformSpace.TS_LOCAL)
        {
            EnsureNotDestroyed();
            Native.SceneNode_Pitch(_native, angle, ts);
        }

        public void Roll(float angle, TransformSpace ts = TransformSpace.TS_LOCAL)
        {
            EnsureNotDestroyed();
            Native.SceneNode_Roll(_native, angle, ts);
        }
        #endregion

        /// <summary>
        /// Sets Selected on every Model component of this node only, not on its children; a
        /// destroyed node throws from GetComponents.
        /// </summary>
        internal void SetSelected(bool state)
        {
            foreach(Model model in GetComponents<Model>())
                model.Selected = state;
        }
    }
}
