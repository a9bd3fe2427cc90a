/*
 * Wraps a native scene manager handle together with a managed root SceneNode. Plane and box meshes
 * are built as pinned vertex and index arrays and handed to the native mesh manager. PickSceneNode
 * and Raycast run native ray queries and mesh raycasts against Model components. SaveScene
 * flattens the tree parent first and writes each node's and component's BESerialize properties as
 * JSON, storing references as Guids. LoadScene rebuilds the nodes by those Guids, then the
 * components by type name. The lists near the end are shared with SceneNode, which appends created
 * components and nodes queued for destruction.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace NorreLor
{
    public class Scene
    {
        /// <summary>
        /// Vertex record handed to native mesh creation; sequential layout with 4-byte packing
        /// keeps position, normal and UV in declared order, so an array of these can be passed as a
        /// pointer to packed vertices.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        internal struct PosNormalTex
        {
            internal Vector3 Position;
            internal Vector3 Normal;
            internal Vector2 UV;

            internal PosNormalTex(Vector3 pos, Vector3 normal, Vector2 uv)
            {
                Position = pos;
                Normal = normal;
                UV = uv;
            }
        }

        /// <summary>
        /// Handle of the native scene manager, passed to the native scene calls in this class.
        /// </summary>
        internal nint _native;

        /// <summary>
        /// Builds a flat quad in the XZ plane centered on the origin, facing +Y, and registers it
        /// with the native mesh manager under meshName. For width 2 and height 4 the corners are x
        /// = ±1, z = ±2, with UV (0,0) at (-1,-2) and UV (1,1) at (1,2).
        /// </summary>
        public unsafe void CreatePlanePrimitive(string meshName, float width, float height)
        {
            PosNormalTex[] verts = {
                new PosNormalTex(new Vector3(-width / 2f, 0, -height / 2f), Vector3.UnitY, new Vector2(0,0)),
                new PosNormalTex(new Vector3(width / 2f, 0, -height / 2f), Vector3.UnitY, new Vector2(1,0)),
                new PosNormalTex(new Vector3(width / 2f, 0, height / 2f), Vector3.UnitY, new Vector2(1,1)),
                new PosNormalTex(new Vector3(-width / 2f, 0, height / 2f), Vector3.UnitY, new Vector2(0,1))
                };

            // Two triangles share the edge between vertex 1 and vertex 3; the order of each triple
            // sets its winding, which decides which side of the quad counts as the front.
            ushort[] indices = {
                0,3,1,
                1,3,2
                };

            // Both arrays are pinned only for the duration of the native call, so the pointers
            // stay valid while the mesh data is passed in.
            fixed (PosNormalTex* vertices = verts)
            {
                fixed (ushort* faces = indices)
                {
                    Native.MeshManager_CreateManual(Engine._native, meshName, (uint)verts.Length, vertices, (uint)indices.Length, faces, false, true, false, false, true);
                }
            }
        }

        /// <summary>
        /// Builds an axis-aligned box centered on the origin from 24 vertices: each face has its
        /// own four corners so it can carry its own normal and a full 0..1 UV square, instead of
        /// sharing the eight box corners.
        /// </summary>
        public unsafe void CreateBoxPrimitive(string meshName, float width, float height, float depth)
        {
            PosNormalTex[] verts = {
                // Front face
                new PosNormalTex(new Vector3(-width / 2, height / 2, depth / 2), Vector3.UnitZ, new Vector2(0,0)),
                new PosNormalTex(new Vector3(width / 2, height / 2, depth / 2), Vector3.UnitZ, new Vector2(1,0)),
                new PosNormalTex(new Vector3(width / 2, -height / 2, depth / 2), Vector3.UnitZ, new Vector2(1,1)),
                new PosNormalTex(new Vector3(-width / 2, -height / 2, depth / 2), Vector3.UnitZ, new Vector2(0,1)),
                // Back face
                new PosNormalTex(new Vector3(width / 2, height / 2, -depth / 2), -Vector3.UnitZ, new Vector2(0,0)),
                new PosNormalTex(new Vector3(-width / 2, height / 2, -depth / 2), -Vector3.UnitZ, new Vector2(1,0)),
                new PosNormalTex(new Vector3(-width / 2, -height / 2, -depth / 2), -Vector3.UnitZ, new Vector2(1,1)),
                new PosNormalTex(new Vector3(width / 2, -height / 2, -depth / 2), -Vector3.UnitZ, new Vector2(0,1)),
                // Right face
                new PosNormalTex(new Vector3(width / 2, height / 2, depth / 2), Vector3.UnitX, new Vector2(0,0)),
                new PosNormalTex(new Vector3(width / 2, height / 2, -depth / 2), Vector3.UnitX, new Vector2(1,0)),
                new PosNormalTex(new Vector3(width / 2, -height / 2, -depth / 2), Vector3.UnitX, new Vector2(1,1)),
                new PosNormalTex(new Vector3(width / 2, -height / 2, depth / 2), Vector3.UnitX, new Vector2(0,1)),
                // Left face
                new PosNormalTex(new Vector3(-width / 2, height / 2, -depth / 2), -Vector3.UnitX, new Vector2(0,0)),
                new PosNormalTex(new Vector3(-width / 2, height / 2, depth / 2), -Vector3.UnitX, new Vector2(1,0)),
                new PosNormalTex(new Vector3(-width / 2, -height / 2, depth / 2), -Vector3.UnitX, new Vector2(1,1)),
                new PosNormalTex(new Vector3(-width / 2, -height / 2, -depth / 2), -Vector3.UnitX, new Vector2(0,1)),
                // Top face
                new PosNormalTex(new Vector3(-width / 2, height / 2, -depth / 2), Vector3.UnitY, new Vector2(0,0)),
                new PosNormalTex(new Vector3(width / 2, height / 2, -depth / 2), Vector3.UnitY, new Vector2(1,0)),
                new PosNormalTex(new Vector3(width / 2, height / 2, depth / 2), Vector3.UnitY, new Vector2(1,1)),
                new PosNormalTex(new Vector3(-width / 2, height / 2, depth / 2), Vector3.UnitY, new Vector2(0,1)),
                // Bottom face
                new PosNormalTex(new Vector3(width / 2, -height / 2, -depth / 2), -Vector3.UnitY, new Vector2(0,0)),
                new PosNormalTex(new Vector3(-width / 2, -height / 2, -depth / 2), -Vector3.UnitY, new Vector2(1,0)),
                new PosNormalTex(new Vector3(-width / 2, -height / 2, depth / 2), -Vector3.UnitY, new Vector2(1,1)),
                new PosNormalTex(new Vector3(width / 2, -height / 2, depth / 2), -Vector3.UnitY, new Vector2(0,1))
                };

            // Each face uses the plane's pattern offset by its first vertex b: b, b+3, b+1 and
            // b+1, b+3, b+2, giving 36 indices, well inside ushort range. For the right face b =
            // 8, so the triangles are 8, 11, 9 and 9, 11, 10.
            ushort[] indices = {
                0,  3,  1,  1,  3,  2,  // front
                4,  7,  5,  5,  7,  6,  // back
                8,  11, 9,  9,  11, 10, // right
                12, 15, 13, 13, 15, 14, // left
                16, 19, 17, 17, 19, 18, // upper
                20, 23, 21, 21, 23, 22  // bottom
                };

            fixed (PosNormalTex* vertices = verts)
            {
                fixed (ushort* faces = indices)
                {
                    Native.MeshManager_CreateManual(Engine._native, meshName, (uint)verts.Length, vertices, (uint)indices.Length, faces, false, true, false, false, true);
                }
            }
        }

        public Engine Engine { get; private set; }
        public SceneNode RootNode { get; private set; }
        /// <summary>
        /// Set internally, for example by LoadScene when it creates a camera named DefaultCam.
        /// </summary>
        public Camera DefaultCamera { get; internal set; }

        public NewtonWorld DefaultNewtonWorld { get; internal set; }

        /// <summary>
        /// Casts a ray from cam through the mouse position and returns the node of the Model whose
        /// mesh is hit nearest the ray origin. It returns false, with node null, when the query
        /// finds nothing or no Model mesh is hit.
        /// </summary>
        public bool PickSceneNode(Camera cam, out SceneNode node)
        {
            int w = Engine.ScreenWidth;
            int h = Engine.ScreenHeight;
            Vector2 mouseCoords = Engine.MouseCoords;
            // Mouse pixels become 0..1 viewport fractions: at (960, 540) on a 1920 by 1080 screen
            // the ray goes through (0.5, 0.5).
            mouseCoords.X /= w;
            mouseCoords.Y /= h;

            Ray ray = cam.GetViewportRay(mouseCoords.X, mouseCoords.Y);
            nint query = Native.SceneMgr_CreateRayQuery(_native, ray);
            nint result = Native.RaySceneQuery_Execute(query);
            // Each query entry is checked again below with a mesh raycast, and only a mesh hit
            // counts.
            int numEntries = Native.RaySceneQueryResult_GetNumEntries(result);

            bool bHit = numEntries > 0;
            node = null;
            if (bHit)
            {
                Native.RaySceneQueryResultEntry entry;
                // Starts at float.MaxValue so the first mesh hit always replaces it.
                float closestMag = float.MaxValue;
                for (int i = 0; i < numEntries; ++i)
                {
                    Native.RaySceneQueryResult_GetEntry(result, i, out entry);
                    // Only Models are picked: any other object type, such as a camera, makes the
                    // cast yield null and is skipped.
                    GCHandle handle = GCHandle.FromIntPtr(Native.MovableObject_GetManagedInstance(entry.MovableObject));
                    Model model = handle.Target as Model;
                    if (model == null)
                        continue;
                    SceneNode node2 = model.SceneNode;

                    // A mesh helper is created and destroyed for each entry, so none outlives its
                    // loop iteration.
                    nint meshUtil = Native.MeshUtil_Create(node2._native, model._native);
                    Vector3 p;
                    bool bHitBB = Native.MeshUtil_Raycast(meshUtil, ray, out p);
                    Native.MeshUtil_Destroy(meshUtil);

                    if (bHitBB)
                    {
                        // Distance runs from the ray origin to the hit point p, so the nearest
                        // surface wins whatever order the entries arrive in.
                        float mag = (ray.Position - p).Length;
                        if (mag < closestMag)
                        {
                            closestMag = mag;
                            node = node2;
                        }
                    }
                }
            }

            // The query is released on every path, hit or not, since nothing above returns early.
            Native.SceneMgr_DestroyRayQuery(_native, query);
            return bHit && node != null;
        }

        /// <summary>
        /// Raycasts one model's mesh and, on a hit, drops a marker: a new child of the root at the
        /// hit point, scaled to 0.3, with a shadow-casting Sphere1000.mesh model using the Green
        /// material. Nothing is created on a miss.
        /// </summary>
        public void Raycast(Ray ray, SceneNode node, Model model)
        {
            nint meshUtil = Native.MeshUtil_Create(node._native, model._native);
            if (Native.MeshUtil_Raycast(meshUtil, ray, out Vector3 p))
            {
                SceneNode n = RootNode.CreateChild();
                n.Position = p;
                n.Scale = new Vector3(0.3f, 0.3f, 0.3f);
                Model m = n.CreateComponent<Model>();
                m.Mesh = "Sphere1000.mesh";
                m.Material = "Green";
                m.CastShadows = true;
            }
            // The helper is destroyed whether or not the ray hit.
            Native.MeshUtil_Destroy(meshUtil);
        }

        /// <summary>
        /// Writes every node below the root, in depth-first order, and their components to an
        /// indented UTF-8 JSON file, overwriting any existing file. The root itself and the root's
        /// components are not written.
        /// </summary>
        internal void SaveScene(string filepath)
        {
            var nodes = GetFlattenedSceneGraph();

            List<Dictionary<string, object>> scenenodes = [];
            List<Dictionary<string, object>> components = [];

            foreach (var node in nodes)
            {
                Dictionary<string, object> nodedata = [];
                // Only properties marked BESerialize are written, each under its property name.
                var properties = node.GetType().GetProperties().Where(prop => prop.IsDefined(typeof(BESerializeAttribute), false));
                foreach (PropertyInfo property in properties)
                {
                    object value = property.GetValue(node);
                    // Node and component references are stored as their Guid, and a null reference
                    // as Guid.Empty, so LoadScene can rebuild links by lookup. A Parent that is
                    // the root stores the root's Guid, which LoadScene does not find and so maps
                    // back to the root.
                    if (property.PropertyType.IsClass && property.PropertyType.Name == "SceneNode")
                    {
                        nodedata.Add(property.Name, value == null ? Guid.Empty : ((SceneNode)value).Guid);
                    }
                    else if (property.PropertyType.IsClass && typeof(Component).IsAssignableFrom(property.PropertyType))
                    {
                        nodedata.Add(property.Name, value == null ? Guid.Empty : ((Component)value).Guid);
                    }
                    else
                        nodedata.Add(property.Name, value);
                }
                // Nodes are added parent before child, an order LoadScene relies on to find each
                // saved parent already created.
                scenenodes.Add(nodedata);

                foreach (Component component in node.Components)
                {
                    // Component types marked BENoSerialize are skipped entirely, with all their
                    // properties.
                    if (!component.GetType().IsDefined(typeof(BENoSerializeAttribute), false))
                    {
                        Dictionary<string, object> componentdata = [];
                        // Only the short type name is stored; LoadScene takes the first loaded
                        // Component type with this Name.
                        componentdata.Add("ComponentType", component.GetType().Name);
                        properties = component.GetType().GetProperties().Where(prop => prop.IsDefined(typeof(BESerializeAttribute), false));
                        foreach (PropertyInfo property in properties)
                        {
                            object value = property.GetValue(component);
                            // Same reference handling as for nodes; LoadScene reads the entry
                            // named SceneNode as the Guid of the component's owning node.
                            if (property.PropertyType.IsClass && property.PropertyType.Name == "SceneNode")
                            {
                                componentdata.Add(property.Name, value == null ? Guid.Empty : ((SceneNode)value).Guid);
                            }
                            else if (property.PropertyType.IsClass && typeof(Component).IsAssignableFrom(property.PropertyType))
                            {
                                componentdata.Add(property.Name, value == null ? Guid.Empty : ((Component)value).Guid);
                            }
                            else
                                componentdata.Add(property.Name, value);
                        }
                        components.Add(componentdata);
                    }
                }
            }

            // Managers is not filled here, only the node and component lists.
            string json = JsonConvert.SerializeObject(new SceneData() { SceneNodes = scenenodes, Components = components }, Formatting.Indented);
            File.WriteAllText(filepath, json, Encoding.UTF8);
        }

        /// <summary>
        /// Replaces the nodes below the root with the saved ones; the root and its components stay.
        /// Each node is created under its saved parent, or under the root when the parent was not
        /// saved, and each component on its node by the type's short name.
        /// </summary>
        internal void LoadScene(string filepath)
        {
            string json = File.ReadAllText(filepath, Encoding.UTF8);
            SceneData data = JsonConvert.DeserializeObject<SceneData>(json);

            // Destruction is deferred as everywhere else: the old nodes go at the end of the next
            // update.
            foreach (var child in RootNode.Children)
                child.Destroy();

            // Maps each saved Guid to its new node. A node is added only after
            // SetSerializedProperties has given it its saved Guid, since CreateChild gives every
            // new node a fresh one.
            Dictionary<Guid, SceneNode> loaded = [];
            foreach (var nodedata in data.SceneNodes)
            {
                // A Parent Guid not yet in the map, such as the root's or Guid.Empty, falls back
                // to the root; because nodes were saved parent first, every other parent is
                // already here.
                SceneNode node = loaded.GetValueOrDefault(Guid.Parse((string)nodedata["Parent"]), RootNode).CreateChild();
                SetSerializedProperties(node, nodedata);
                loaded.Add(node.Guid, node);
            }

            // Candidate types: every type in every loaded assembly that is Component or derives
            // from it, built once before the loop.
            var componentTypes = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).Where(t => typeof(Component).IsAssignableFrom(t)).ToList();
            foreach (var componentdata in data.Components)
            {
                // First throws when no loaded type has the saved name; when several share it, the
                // first one found wins.
                Type type = componentTypes.First(t => t.Name == (string)componentdata["ComponentType"]);
                // The dictionary indexer throws KeyNotFoundException when the owning node's Guid
                // is not among the loaded nodes.
                SceneNode node = loaded[Guid.Parse((string)componentdata["SceneNode"])];
                // CreateComponent is generic, so it is called by reflection with the type found
                // above; its root and IRootComponent checks still apply, and any exception it
                // throws arrives wrapped in a TargetInvocationException.
                var component = (Component)typeof(SceneNode).GetMethod(nameof(SceneNode.CreateComponent)).MakeGenericMethod(type).Invoke(node, null);
                SetSerializedProperties(component, componentdata);

                // The editor picks through the default camera.
                if (component is Camera camera && camera.Name == "DefaultCam")
                    DefaultCamera = camera;
            }
        }

        /// <summary>
        /// Sets the BESerialize properties that the file holds, each read as its own type. The
        /// references to nodes (Parent, SceneNode) are made by creating the node or component there.
        /// </summary>
        private static void SetSerializedProperties(object target, Dictionary<string, object> data)
        {
            // Properties of type SceneNode are left out here; every other BESerialize property
            // whose name is a key in the file is set, and a missing key leaves the property as it
            // was.
            var properties = target.GetType().GetProperties().Where(prop => prop.IsDefined(typeof(BESerializeAttribute), false) && prop.PropertyType != typeof(SceneNode));
            foreach (PropertyInfo property in properties)
            {
                // Json.NET reads untyped values loosely, for example an int as a long and a
                // Vector3 as a JObject; the trip through JToken converts each to the property's
                // type, so a saved 5 becomes the int 5, while null stays null.
                if (data.TryGetValue(property.Name, out object value))
                    property.SetValue(target, value == null ? null : JToken.FromObject(value).ToObject(property.PropertyType));
            }
        }

        /// <summary>
        /// Lists the nodes below the root in depth-first pre-order, with the root first only when
        /// includeRoot is true. For root → A → A1 and root → B the result is A, A1, B.
        /// </summary>
        public List<SceneNode> GetFlattenedSceneGraph(bool includeRoot = false)
        {
            List<SceneNode> nodes = [];
            if (includeRoot)
                nodes.Add(RootNode);
            GetChildrenRecursive(RootNode, nodes);
            return nodes;
        }
        /// <summary>
        /// Appends each child before its own subtree, giving the parent-first order SaveScene
        /// relies on.
        /// </summary>
        private void GetChildrenRecursive(SceneNode node, List<SceneNode> nodelist)
        {
            foreach (var child in node.Children)
            {
                nodelist.Add(child);
                GetChildrenRecursive(child, nodelist);
            }
        }

        /// <summary>
        /// Scene-wide component list; SceneNode.DestroyFinal removes a node's components from here.
        /// </summary>
        internal List<Component> _components { get; private set; } = [];
        /// <summary>
        /// SceneNode.CreateComponent appends each new component here.
        /// </summary>
        internal List<Component> _componentsCreated { get; private set; } = [];
        internal List<Component> _componentsToPreprocess { get; private set; } = [];
        /// <summary>
        /// SceneNode.Destroy queues nodes here instead of destroying them at once.
        /// </summary>
        internal List<SceneNode> _nodesToDestroy { get; private set; } = [];
        internal List<Component> _componentsToDestroy { get; private set; } = [];

        /// <summary>
        /// Wraps the native scene manager and its native root node.
        /// </summary>
        internal Scene(Engine engine, nint nativeInstance)
        {
            Engine = engine;
            _native = nativeInstance;
            nint rootNode = Native.SceneMgr_GetRootNode(_native);
            RootNode = new(Engine, rootNode);
            // Set here because the SceneNode constructor reads engine.Scene, which cannot yet hold
            // this instance while it is still being constructed.
            RootNode.Scene = this;
            RootNode.Name = "RootNode";
        }
    }

    /// <summary>
    /// Shape of the scene file: each list holds one dictionary of property name to value per node
    /// or per component.
    /// </summary>
    public class SceneData { 
        public List<Dictionary<string,object>> Managers { get; set; }
        public List<Dictionary<string,object>> SceneNodes { get; set; }
        public List<Dictionary<string,object>> Components { get; set; }
    }

    /// <summary>
    /// Marks what SaveScene writes and LoadScene sets; the code here reads properties only, though
    /// fields may also carry it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class BESerializeAttribute : Attribute
    {

    }

    /// <summary>
    /// Component classes carrying this are left out of SaveScene.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BENoSerializeAttribute : Attribute
    {

    }
}
