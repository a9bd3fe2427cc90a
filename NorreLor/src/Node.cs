/*
 * Builds a scene graph of nodes, each holding a position, rotation and scale, a list of children
 * and an optional controller. A node's world matrix is its local scale-rotate-translate matrix
 * times its parent's cached world matrix. That matrix is recomputed during the render and debug
 * passes when the node or its parent is marked dirty. The update, logic and controller passes walk
 * the tree parent first, then children in list order. AddNode and RemoveNode keep the Parent link
 * and the Children list in step, and the find methods search depth first below the node they are
 * called on.
 */
using OpenTK;
using System;
using System.Collections.Generic;

namespace NorreLor
{
    public class Node
    {
        protected Node _parent;
        private Controller _controller;

        public Node Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
            }
        }

        public List<Node> Children
        {
            get; protected set;
        } = new List<Node>();

        /// <summary>
        /// Starts true so the first render pass computes a world matrix; the setters for position,
        /// rotation, scale and both transform matrices set it again.
        /// </summary>
        public bool IsDirty
        {
            get; protected set;
        } = true;

        public bool Visible
        {
            get; set;
        }

        public bool Debug
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public object UserData
        {
            get; set;
        }

        protected OpenTK.Vector3 _position = OpenTK.Vector3.Zero;
        protected OpenTK.Quaternion _rotation = OpenTK.Quaternion.Identity;
        protected OpenTK.Vector3 _scale = OpenTK.Vector3.One;

        /// <summary>
        /// Cached result of UpdateWorldTransform; WorldTransform and the World* shortcuts read this
        /// cache, so they can lag behind a local change until the next render or debug pass.
        /// </summary>
        protected OpenTK.Matrix4 _worldTransform = OpenTK.Matrix4.Identity;

        public Node()
        {
            Visible = true;
        }

        public Node(string name)
        {
            Name = name;
            Visible = true;
        }

        public OpenTK.Matrix4 LocalTransform
        {
            get {
                var mScale = OpenTK.Matrix4.CreateScale(_scale);
                var mRot = OpenTK.Matrix4.CreateFromQuaternion(_rotation);
                var mTrans = OpenTK.Matrix4.CreateTranslation(_position);
                // In OpenTK's row-vector order this applies scale first, then rotation, then
                // translation; with scale 2, identity rotation and position (1,0,0), the point
                // (1,0,0) maps to (3,0,0).
                return mScale * mRot * mTrans;
            }
            set
            {
                _rotation = value.ExtractRotation();
                _position = value.ExtractTranslation();
                _scale = value.ExtractScale();
                IsDirty = true;
            }
        }

        public OpenTK.Matrix4 WorldTransform
        {
            get { return _worldTransform; }
            set
            {
                if (_parent != null)
                {
                    // Multiplying by the parent's inverse world matrix turns the requested world
                    // matrix into a local one, so the node lands at that world pose under its
                    // current parent; with row vectors the parent's inverse comes last.
                    var worldLocal = value * _parent._worldTransform.Inverted();
                    _rotation = worldLocal.ExtractRotation();
                    _position = worldLocal.ExtractTranslation();
                    _scale = worldLocal.ExtractScale();
                }
                else
                {
                    _rotation = value.ExtractRotation();
                    _position = value.ExtractTranslation();
                    _scale = value.ExtractScale();
                }
                IsDirty = true;
            }
        }

        public void UpdateWorldTransform()
        {
            // Only the direct parent's flag is checked, and the parent's cached matrix is used as
            // is, so the parent must be updated first; RenderRecursive gets this by handling a
            // parent before its children.
            if (IsDirty || (_parent != null && _parent.IsDirty))
            {
                if (_parent != null)
                {
                    _worldTransform = LocalTransform * _parent._worldTransform;
                }
                else
                {
                    _worldTransform = LocalTransform;
                }
            }
        }

        // Transform property shortcuts.
        public Vector3 Position
        {
            get { return _position; }
            set
            {
                _position = value;
                IsDirty = true;
            }
        }

        public Quaternion Rotation
        {
            get { return _rotation; }
            set
            {
                // Normalizing keeps the stored quaternion a unit rotation, so repeated
                // multiplications such as those from Rotator do not let its length drift.
                _rotation = value.Normalized();
                IsDirty = true;
            }
        }

        public Vector3 Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                IsDirty = true;
            }
        }

        public Vector3 WorldPosition
        {
            get { return WorldTransform.ExtractTranslation(); }
        }

        public Quaternion WorldRotation
        {
            get { return WorldTransform.ExtractRotation(); }
        }

        public Vector3 WorldScale
        {
            get { return WorldTransform.ExtractScale(); }
        }

        public Controller Controller
        {
            get { return _controller; }
            set
            {
                _controller = value;
                // Assigning null detaches the controller; only a controller gets the back-reference.
                if (_controller != null)
                    _controller.ParentNode = this;
            }
        }

        internal virtual void UpdateNodeRecursive(float deltaTime)
        {
            Update(deltaTime);
            foreach (var child in Children)
                child.UpdateNodeRecursive(deltaTime);

        }

        internal virtual void LogicUpdateNodeRecursive(float deltaTime)
        {
            LogicUpdate(deltaTime);
            foreach (var child in Children)
                child.LogicUpdateNodeRecursive(deltaTime);

        }

        internal virtual void UpdateControllerRecursive(float deltaTime)
        {
            if (Controller != null)
                Controller.Update(deltaTime);

            foreach (var child in Children)
                child.UpdateControllerRecursive(deltaTime);
        }

        internal virtual void LogicUpdateControllerRecursive(float deltaTime)
        {
            if (Controller != null)
                Controller.FixedUpdate(deltaTime);

            foreach (var child in Children)
                child.LogicUpdateControllerRecursive(deltaTime);
        }

        internal virtual void RenderRecursive(Material material = null)
        {
            // The transform is refreshed before the visibility test, so a hidden node still gets a
            // current world matrix, but returning here skips rendering all of its descendants.
            UpdateWorldTransform();

            if (!Visible)
                return;

            // Only RenderNode instances draw themselves; the same material, possibly null, is
            // passed down to every descendant.
            if (this is RenderNode)
                (this as RenderNode).Render(material);


            foreach (var node in Children)
                node.RenderRecursive(material);
        }

        internal virtual void DebugRenderRecursive(Material material)
        {
            UpdateWorldTransform();

            // Unlike the render pass this ignores Visible, so hidden nodes and their children
            // still draw debug output when flagged or when SceneManager.DebugAll is set.
            if (Debug || SceneManager.DebugAll)
                DebugRender(material);

            foreach (var child in Children)
                child.DebugRenderRecursive(material);
        }

        internal virtual void DebugRender(Material material)
        {

        }

        public void AddNode(Node node)
        {
            // A node can have only one parent; it must be removed from its old parent with
            // RemoveNode before it is added elsewhere.
            if (node.Parent != null)
                throw new Exception("Node already have a parent");

            Children.Add(node);
            node.Parent = this;
        }

        public void RemoveNode(Node node)
        {
            // Also throws for a parentless node, since its Parent is null rather than this node.
            if (node.Parent != this)
                throw new Exception("Node is child of another parent");

            Children.Remove(node);
            node.Parent = null;
        }

        public Node FindNode(string name)
        {
            foreach (var node in Children)
            {
                // A child with a null Name does not match and is searched like any other.
                if (name.Equals(node.Name))
                    return node;

                // Depth first: a child's whole subtree is searched before its next sibling, so the
                // first match in that order wins, and the node the search starts on is never
                // tested.
                var result = node.FindNode(name);
                if (result != null)
                    return result;
            }
            return null;
        }

        public Node FindNode<T>()
        {
            foreach (var node in Children)
            {
                if (node is T)
                    return node;

                var result = node.FindNode<T>();
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Don't use in loops.
        /// </summary>
        public List<Node> FindNodes<T>()
        {
            var result = new List<Node>();
            FindNodes<T>(this, result);
            return result;
        }

        /// <summary>
        /// Collects every match in the subtree in depth-first order, leaving out the node the
        /// search starts from.
        /// </summary>
        private void FindNodes<T>(Node node, List<Node> list)
        {
            foreach (var child in node.Children)
            {
                if (child is T)
                    list.Add(child);

                FindNodes<T>(child, list);
            }
        }

        public Node GetRootNode()
        {
            var currentNode = this;

            // Follows parent links up to a node that has none; for a parentless node it returns
            // the node itself.
            while (currentNode._parent != null)
                currentNode = currentNode._parent;

            return currentNode;
        }

        public virtual void Preprocess() { }
        public virtual void Update(float dt) { }
        public virtual void LogicUpdate(float dt) { }
    }
}
