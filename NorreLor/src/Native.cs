/*
 * Declares the managed entry points into the NorreLorNative library: engine lifetime and input
 * callbacks, scene nodes and their attached objects, ray queries, procedurally built geometry and
 * meshes, an immediate-mode GUI, and a Newton physics world. Native objects travel as opaque
 * IntPtr handles. A create or get call returns a handle, later calls take it as their first
 * argument, and a matching destroy call ends it. Blittable structs such as Vector3, Quaternion and
 * Matrix pass by pointer, so native code reads or writes caller memory in place; this is why the
 * class is unsafe. Scene nodes, movable objects, worlds and bodies can each store a pointer-sized
 * managed instance value that the native side hands back later. The engine and the world call back
 * into managed code through registered delegates.
 */
using System;
using System.Runtime.InteropServices;

namespace NorreLor
{
    /// <summary>
    /// Every DllImport here uses the cdecl convention. Callers of the pointer overloads need an
    /// unsafe context, and the pointed-to memory must stay fixed for the whole call: a stack local,
    /// a fixed statement or a pinned buffer.
    /// </summary>
    internal static unsafe class Native
    {
        /// <summary>
        /// The runtime resolves this file name when the first extern in the class is called, not
        /// when the class loads. If the library cannot be found, that first call throws
        /// DllNotFoundException.
        /// </summary>
        private const string nativeLib = "NorreLorNative.dll";

        /// <summary>
        /// These callback delegates carry no UnmanagedFunctionPointer attribute, so the marshaler
        /// gives them the platform default convention (stdcall on 32-bit Windows), and native
        /// callers must match it. When a delegate is passed to a Set...Callback import, it becomes
        /// a function pointer that stays valid only while the managed delegate is alive.
        /// </summary>
        internal delegate void OnUpdateDelegate(float elapsedTime);
        internal delegate void OnDestroyDelegate();
        internal delegate void OnUpdateGUIDelegate();
        /// <summary>
        /// The only argument is the raw native pointer of the node, so the handler must identify
        /// the node from that pointer value alone.
        /// </summary>
        internal delegate void OnNodeDestroyedDelegate(IntPtr node);
        internal delegate void OnMovableObjectDestroyedDelegate(IntPtr movableObject);
        /// <summary>
        /// KeyCode and MouseButton arrive as enum values, so their underlying integer size must
        /// match what the native side passes.
        /// </summary>
        internal delegate void OnKeyPressedDelegate(KeyCode key);
        internal delegate void OnKeyReleasedDelegate(KeyCode key);
        /// <summary>
        /// The movement arrives as a pair of signed deltas, not as an absolute position; negative
        /// values mean motion toward the lower coordinate.
        /// </summary>
        internal delegate void OnMouseMovedDelegate(int deltaX, int deltaY);
        internal delegate void OnMouseButtonDownDelegate(MouseButton button);
        internal delegate void OnMouseButtonUpDelegate(MouseButton button);

        /// <summary>
        /// Returns the engine handle. Most Engine_ calls take it first, and
        /// SceneMgr_CreateSceneNode, CreateItem, CreateCamera, CreateManualObject,
        /// SceneNode_CreateChildSceneNode and MeshManager_CreateManual also take it.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Engine_Create();
        /// <summary>
        /// The return is marshaled as a one-byte native bool rather than the default four-byte
        /// BOOL, so only the low byte decides true or false.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Engine_Init(IntPtr engine);
        /// <summary>
        /// Returns a plain int chosen by the native side; this class attaches no meaning to it.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int Engine_Run(IntPtr engine);
        /// <summary>
        /// After this call the engine handle and anything obtained through it must not be passed to
        /// further imports.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_Destroy(IntPtr engine);
        /// <summary>
        /// The return type is a raw IntPtr, so no string is copied or freed here. The caller must
        /// read the text itself, for example with Marshal.PtrToStringAnsi, and must not free it.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern IntPtr Engine_GetException(IntPtr engine);
        /// <summary>
        /// The marshaler turns the delegate into a native function pointer at call time but keeps
        /// no reference to it. The caller must hold the delegate, for example in a field, for as
        /// long as the engine may invoke it. If the garbage collector reclaims the delegate, the
        /// native side is left with a dangling pointer.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetOnUpdateCallback(IntPtr engine, OnUpdateDelegate cb);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetOnDestroyCallback(IntPtr engine, OnDestroyDelegate cb);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetOnUpdateGUICallback(IntPtr engine, OnUpdateGUIDelegate cb);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetOnNodeDestroyedCallback(IntPtr engine, OnNodeDestroyedDelegate cb);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetOnMovableObjectDestroyedCallback(IntPtr engine, OnMovableObjectDestroyedDelegate cb);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetOnKeyPressedCallback(IntPtr engine, OnKeyPressedDelegate cb);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetOnKeyReleasedCallback(IntPtr engine, OnKeyReleasedDelegate cb);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetOnMouseMovedCallback(IntPtr engine, OnMouseMovedDelegate cb);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetOnMouseButtonDownCallback(IntPtr engine, OnMouseButtonDownDelegate cb);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetOnMouseButtonUpCallback(IntPtr engine, OnMouseButtonUpDelegate cb);
        /// <summary>
        /// The scene manager handle returned here feeds every SceneMgr_ call below.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Engine_GetSceneManager(IntPtr engine);
        /// <summary>
        /// Both dimensions are written through out parameters, so callers pass two ints and read
        /// them after the call returns.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_GetWindowSize(IntPtr engine, out int width, out int height);
        /// <summary>
        /// The flag crosses as a single byte because of the I1 marshaling, matching a native
        /// one-byte bool.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetInputGameMode(IntPtr engine, [MarshalAs(UnmanagedType.I1)] bool enabled);
        /// <summary>
        /// All three workspace factories take the engine and a camera handle, such as one from
        /// SceneMgr_CreateCamera. They return a workspace handle that is later passed to
        /// Engine_SetWorkspaceEnabled and Engine_DestroyWorkspace.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Engine_CreateEditorWorkspace(IntPtr engine, IntPtr camera);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Engine_CreatePickingWorkspace(IntPtr engine, IntPtr camera);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Engine_CreateGameWorkspace(IntPtr engine, IntPtr camera);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_DestroyWorkspace(IntPtr engine, IntPtr workspace);
        /// <summary>
        /// Unlike the other workspace calls, this one takes only the workspace handle and no
        /// engine.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Engine_SetWorkspaceEnabled(IntPtr workspace, [MarshalAs(UnmanagedType.I1)] bool enabled);
        /// <summary>
        /// Takes no engine handle. The cursor position comes back through the two outs, and the
        /// uint return is handed to the caller unchanged for decoding.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint Engine_GetMouseState(out int x, out int y);

        /// <summary>
        /// The root node handle can be passed to any SceneNode_ function, including
        /// SceneNode_CreateChildSceneNode to build the hierarchy under it.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneMgr_GetRootNode(IntPtr sceneMgr);
        /// <summary>
        /// Creation takes both the engine and the scene manager, while SceneMgr_DestroySceneNode
        /// needs only the scene manager.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneMgr_CreateSceneNode(IntPtr engine, IntPtr sceneMgr);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneMgr_DestroySceneNode(IntPtr sceneMgr, IntPtr node);
        /// <summary>
        /// The string parameters in this class use the default ANSI marshaling. Each string is
        /// copied into a temporary null-terminated buffer that lives only for the call, so native
        /// code must copy the text if it keeps it.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneMgr_CreateItem(IntPtr engine, IntPtr sceneMgr, string mesh);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneMgr_DestroyItem(IntPtr sceneMgr, IntPtr item);
        /// <summary>
        /// The name is marshaled as a temporary ANSI string, like the mesh name in
        /// SceneMgr_CreateItem.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneMgr_CreateCamera(IntPtr engine, IntPtr sceneMgr, string name);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneMgr_DestroyCamera(IntPtr sceneMgr, IntPtr camera);
        /// <summary>
        /// The returned handle is filled through the ManualObject_ functions and released with
        /// SceneMgr_DestroyManualObject.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneMgr_CreateManualObject(IntPtr engine, IntPtr sceneMgr);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneMgr_DestroyManualObject(IntPtr sceneMgr, IntPtr mo);
        /// <summary>
        /// Takes the uint identifier returned by SceneNode_GetID, so the two form a lookup pair.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneMgr_FindSceneNodeByID(IntPtr sceneMgr, uint id);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneMgr_FindSceneNodeByName(IntPtr sceneMgr, string name);
        /// <summary>
        /// Ray is passed by value, so its managed layout must match the native struct field for
        /// field. The same Ray type comes out of Camera_GetViewportRay and goes into
        /// MeshUtil_Raycast.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneMgr_CreateRayQuery(IntPtr sceneMgr, Ray ray);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneMgr_DestroyRayQuery(IntPtr sceneMgr, IntPtr query);
        /// <summary>
        /// The sequence is SceneMgr_CreateRayQuery, then Execute, then
        /// RaySceneQueryResult_GetNumEntries and GetEntry for indices 0 to count minus 1, then
        /// SceneMgr_DestroyRayQuery.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr RaySceneQuery_Execute(IntPtr query);

        /// <summary>
        /// The count bounds the index given to RaySceneQueryResult_GetEntry; a count of 0 means
        /// there is nothing to read.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RaySceneQueryResult_GetNumEntries(IntPtr queryresult);
        /// <summary>
        /// The native side fills a RaySceneQueryResultEntry through the out parameter. Its
        /// MovableObject pointer can be passed to the MovableObject_ functions, such as
        /// MovableObject_GetManagedInstance.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void RaySceneQueryResult_GetEntry(IntPtr queryresult, int index, out RaySceneQueryResultEntry hitInfo);

        /// <summary>
        /// The value is a uint and is accepted back by SceneMgr_FindSceneNodeByID.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint SceneNode_GetID(IntPtr sceneNode);
        /// <summary>
        /// Both arguments are node handles; the parent comes first and the child second.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_AddChild(IntPtr sceneNode, IntPtr childSceneNode);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_RemoveChild(IntPtr sceneNode, IntPtr childSceneNode);
        /// <summary>
        /// The returned count bounds the index passed to SceneNode_GetChild and
        /// SceneNode_GetChildManagedInstance.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SceneNode_GetNumChildren(IntPtr sceneNode);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneNode_GetChild(IntPtr sceneNode, int index);
        /// <summary>
        /// Returns the stored managed instance of the child at index in one native call, instead of
        /// calling SceneNode_GetChild and then SceneNode_GetManagedInstance.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneNode_GetChildManagedInstance(IntPtr sceneNode, int index);
        /// <summary>
        /// Creates the node and parents it in a single call. It needs the engine handle like
        /// SceneMgr_CreateSceneNode.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneNode_CreateChildSceneNode(IntPtr engine, IntPtr sceneNode);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_SetName(IntPtr sceneNode, string name);
        /// <summary>
        /// A string return makes the marshaler copy the native text into a managed string and then
        /// release the native buffer with CoTaskMemFree. The returned memory must therefore be
        /// allocated in a form that call can free.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern string SceneNode_GetName(IntPtr sceneNode);
        /// <summary>
        /// The native side only stores this pointer-sized value and returns it from
        /// SceneNode_GetManagedInstance. The managed caller decides what it refers to and must keep
        /// it meaningful while the node lives.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_SetManagedInstance(IntPtr sceneNode, IntPtr instance);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SceneNode_GetManagedInstance(IntPtr sceneNode);
        /// <summary>
        /// The movable object can be an item, camera or manual object handle created by the scene
        /// manager; detaching uses the same pair of handles.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_AttachObject(IntPtr sceneNode, IntPtr movableObject);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_DetachObject(IntPtr sceneNode, IntPtr movableObject);
        /// <summary>
        /// The Set variants read a Vector3 from caller memory. The Get variants below write one
        /// into it, so the pointer must refer to a writable, fixed Vector3.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_SetPosition(IntPtr sceneNode, Vector3* pos);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_SetWorldPosition(IntPtr sceneNode, Vector3* pos);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_GetPosition(IntPtr sceneNode, Vector3* pos);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_GetWorldPosition(IntPtr sceneNode, Vector3* pos);
        /// <summary>
        /// The ...Update getters are separate entry points from the plain world getters; the native
        /// side decides how each computes the world value.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_GetWorldPositionUpdate(IntPtr sceneNode, Vector3* pos);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_SetOrientation(IntPtr sceneNode, Quaternion* ori);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_SetWorldOrientation(IntPtr sceneNode, Quaternion* ori);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_GetOrientation(IntPtr sceneNode, Quaternion* ori);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_GetWorldOrientation(IntPtr sceneNode, Quaternion* ori);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_GetWorldOrientationUpdate(IntPtr sceneNode, Quaternion* ori);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_SetScale(IntPtr sceneNode, Vector3* scale);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_GetScale(IntPtr sceneNode, Vector3* scale);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_GetWorldScale(IntPtr sceneNode, Vector3* scale);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_GetWorldScaleUpdate(IntPtr sceneNode, Vector3* scale);
        /// <summary>
        /// No length is passed, so the caller must size the buffer for every Vector3 the native
        /// side writes, one per position it reports.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_GetAllChildPositions(IntPtr sceneNode, Vector3* PositionBuffer);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_UpdateTransform(IntPtr sceneNode);
        /// <summary>
        /// TransformSpace crosses as an enum value, so its underlying integer type must match the
        /// native enum. The same applies to SceneNode_Translate, Yaw, Pitch and Roll.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_LookAt(IntPtr sceneNode, Vector3 *pos, TransformSpace ts);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_Translate(IntPtr sceneNode, Vector3* vec, TransformSpace ts);
        /// <summary>
        /// Yaw, Pitch and Roll take a single float angle plus the space it applies in. Unlike the
        /// position calls, they need no pointer.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_Yaw(IntPtr sceneNode, float angle, TransformSpace ts);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_Pitch(IntPtr sceneNode, float angle, TransformSpace ts);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SceneNode_Roll(IntPtr sceneNode, float angle, TransformSpace ts);

        /// <summary>
        /// Returns the node the object is attached to, as a raw node handle usable with the
        /// SceneNode_ functions.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr MovableObject_GetParentSceneNode(IntPtr movableObject);
        /// <summary>
        /// Works like SceneNode_SetManagedInstance but on a movable object;
        /// MovableObject_GetManagedInstance returns the stored value.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void MovableObject_SetManagedInstance(IntPtr movableObject, IntPtr instance);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr MovableObject_GetManagedInstance(IntPtr movableObject);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void MovableObject_SetCastShadows(IntPtr movableObject, [MarshalAs(UnmanagedType.I1)] bool enabled);
        /// <summary>
        /// Visibility flags travel as a 32-bit mask. MovableObject_GetVisibilityFlags reads the
        /// current mask back, so for example (mask &amp; 4) != 0 tests bit 2 after an add or
        /// remove.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void MovableObject_AddVisibilityFlags(IntPtr movableObject, uint flags);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void MovableObject_RemoveVisibilityFlags(IntPtr movableObject, uint flags);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint MovableObject_GetVisibilityFlags(IntPtr movableObject);
        
        /// <summary>
        /// The material name is marshaled as a temporary ANSI string.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Item_SetMaterial(IntPtr item, string material);
        /// <summary>
        /// The Vector4 is read through the pointer at the given parameter index, so the caller
        /// keeps it fixed only for the call.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
#pragma warning disable IDE1006 // Naming Styles
        internal static extern void Item_SetCustomParameter(IntPtr item, int index, Vector4* value);
#pragma warning restore IDE1006 // Naming Styles
        
        /// <summary>
        /// Fills a Ray through the out parameter from the two float coordinates. The result can go
        /// straight to SceneMgr_CreateRayQuery or MeshUtil_Raycast.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Camera_GetViewportRay(IntPtr camera, float x, float y, out Ray ray);

        /// <summary>
        /// A manual object is built by calling Begin, then vertex and index calls, then
        /// ManualObject_End. The operation type and material are fixed at Begin.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
#pragma warning disable IDE1006 // Naming Styles
        internal static extern void ManualObject_Begin(IntPtr mo, string material, OperationType operationType);
        /// <summary>
        /// Vertex attributes are passed by pointer to fixed memory, like the SceneNode_ vector
        /// calls.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ManualObject_NewPosition(IntPtr mo, Vector3* position);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ManualObject_SetNormal(IntPtr mo, Vector3* normal);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ManualObject_SetColor(IntPtr mo, Color4* color);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ManualObject_SetTangent(IntPtr mo, Vector3* tangent);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ManualObject_AddTextureCoord(IntPtr mo, Vector2* textureCoord);
        /// <summary>
        /// Indices are uint, so 32-bit vertex indices are accepted. AddLine takes two indices,
        /// AddTriangle three and AddQuad four.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ManualObject_AddLine(IntPtr mo, uint i1, uint i2);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ManualObject_AddTriangle(IntPtr mo, uint i1, uint i2, uint i3);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ManualObject_AddQuad(IntPtr mo, uint i1, uint i2, uint i3, uint i4);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ManualObject_End(IntPtr mo);

        /// <summary>
        /// Vertex and index data arrive as untyped pointers with counts. The is32Bits flag selects
        /// the index width: 36 indices occupy 144 bytes when it is true and 72 bytes as 16-bit
        /// values when it is false. The has-flags tell the native side which attributes the vertex
        /// data contains, so they must agree with the layout of the buffer behind vertices.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void MeshManager_CreateManual(IntPtr engine, 
                                                            string meshName,
                                                            uint numVertices,
                                                            void* vertices,
                                                            uint numIndices,
                                                            void* indices,
                                                            [MarshalAs(UnmanagedType.I1)] bool is32Bits,
                                                            [MarshalAs(UnmanagedType.I1)] bool hasNormals,
                                                            [MarshalAs(UnmanagedType.I1)] bool hasColors,
                                                            [MarshalAs(UnmanagedType.I1)] bool hasTangents,
                                                            [MarshalAs(UnmanagedType.I1)] bool hasTexCoords);

        /// <summary>
        /// Pairs a node handle with an item handle. The returned handle is passed to
        /// MeshUtil_Raycast and released with MeshUtil_Destroy.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr MeshUtil_Create(IntPtr node, IntPtr item);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void MeshUtil_Destroy(IntPtr meshutil);
        /// <summary>
        /// Takes the Ray by value and returns a one-byte bool, writing the hit point through the
        /// out position.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
#pragma warning restore IDE1006 // Naming Styles
        internal static extern bool MeshUtil_Raycast(IntPtr meshutil, Ray ray, out Vector3 position);

        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_ShowDemoWindow();
        /// <summary>
        /// In ImGui, End must follow every Begin whether or not Begin returned true. The open
        /// pointer refers to a one-byte flag the GUI can clear when the window is closed.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_Begin(
            string name, 
            sbyte* open, 
            ImGui.ImGuiWindowFlags flags);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_End();
        /// <summary>
        /// The text is marshaled as a temporary ANSI string for the call; ImGui_TextWrapped takes
        /// the same form.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_Text(string text);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_TextWrapped(string text);
        /// <summary>
        /// The GUI edits the byte buffer in place, and buffersize tells it how many bytes it may
        /// use, including the terminating zero. The buffer must therefore hold a null-terminated
        /// string and stay fixed during the call.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_InputText(
            string label,
            byte* buffer,
            int buffersize,
            ImGui.ImGuiInputTextFlags flags);
        /// <summary>
        /// Same buffer contract as ImGui_InputText, plus a pointer to a Vector2 giving the widget
        /// size.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_InputTextMultiline(
            string label,
            byte* buffer,
            int buffersize,
            Vector2* size,
            ImGui.ImGuiInputTextFlags flags);
        /// <summary>
        /// Refers to the widget submitted just before the call, so it must follow the widget it
        /// asks about.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_IsItemActive();

        /// <summary>
        /// The value is edited in place through the pointer, and the return reports whether this
        /// call changed it. The other Input and Slider imports follow the same pattern.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_InputFloat(
            string label,
            float* v,
            float step,
            float stepfast,
            int precision);
        /// <summary>
        /// The vector overloads edit every component in place through one pointer, with a shared
        /// precision.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_InputFloat2(
            string label,
            Vector2* vec,
            int precision);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_InputFloat3(
            string label,
            Vector3* vec,
            int precision);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_InputDouble(
            string label,
            double* v,
            double step,
            double stepfast);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_InputInt(
            string label,
            int* v,
            int step,
            int stepfast);
        /// <summary>
        /// Min and max bound the slider range for every component; the 2 and 3 component variants
        /// share one range.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_SliderFloat(
            string label,
            float* v,
            float min,
            float max);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_SliderFloat2(
            string label,
            Vector2* vec,
            float min,
            float max);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_SliderFloat3(
            string label,
            Vector3* vec,
            float min,
            float max);
        /// <summary>
        /// The boolean state is a one-byte value edited through the pointer, and the call returns
        /// true when it was toggled.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_CheckBox(
            string label,
            sbyte* v);
        /// <summary>
        /// In ImGui, ImGui_TreePop may be called only after TreeNode or TreeNodeEx returned true.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_TreeNode(
            string label);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_TreeNodeEx(
            string label,
            ImGui.TreeNodeFlags flags);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_TreePop();
        /// <summary>
        /// In ImGui, ImGui_EndCombo must be called only when BeginCombo returned true. Flags pass
        /// as a plain int here rather than as an enum.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_BeginCombo(
            string label, 
            string preview, 
            int flags);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_EndCombo();
        /// <summary>
        /// The selected state is passed by value as one byte, and the return reports whether the
        /// item was clicked this frame. Size is passed by pointer to a Vector2.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_Selectable(
            string label, 
                                            [MarshalAs(UnmanagedType.I1)] bool selected, 
                                            int flags, 
                                            Vector2* size);
        /// <summary>
        /// With a non-null open pointer, the header shows a close control that clears the one-byte
        /// flag it points to.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_CollapsingHeader(
            string label,
            sbyte* open,
            ImGui.TreeNodeFlags flags);
        /// <summary>
        /// In ImGui, the int selects the button: 0 is left, 1 is right and 2 is middle.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_IsItemClicked(int mouseButton);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_SetItemDefaultFocus();

        /// <summary>
        /// The four modifier queries each read one key's current state and return a one-byte bool.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_KeyShift();
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_KeyCtrl();
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_KeyAlt();
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_KeySuper();
        /// <summary>
        /// The same KeyCode enum used by the key callbacks is passed by value here.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_IsKeyDown(KeyCode key);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern float ImGui_GetTreeNodeToLabelSpacing();
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern float ImGui_GetFontSize();
        /// <summary>
        /// Indent and ImGui_Unindent should use equal amounts so later widgets return to the
        /// previous horizontal position.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_Indent(float indent);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_Unindent(float indent);
        /// <summary>
        /// Every push must be matched by ImGui_PopStyleVar. For example, pushing one float and one
        /// Vector2 is undone by ImGui_PopStyleVar(2).
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_PushStyleVarFloat(ImGui.ImGuiStyleVar idx, float val);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_PushStyleVarVec2(ImGui.ImGuiStyleVar idx, Vector2* val);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_PopStyleVar(int count);
        /// <summary>
        /// In ImGui, an x of 0 continues right after the previous item, and a negative w uses the
        /// default spacing.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_SameLine(float x, float w);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_AlignTextToFramePadding();
        /// <summary>
        /// A popup opened with ImGui_OpenPopup is drawn by ImGui_BeginPopupModal under the same id.
        /// ImGui_EndPopup is called only when BeginPopupModal returned true.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_IsPopupOpen(string id);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_OpenPopup(string id);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_BeginPopupModal(string name, ImGui.ImGuiWindowFlags flags);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_EndPopup();
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_CloseCurrentPopup();
        /// <summary>
        /// Returns true on the frame the button is clicked; size points to a Vector2.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_Button(string label, Vector2* size);
        /// <summary>
        /// The width applies to items submitted after this call.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_PushItemWidth(float item_width);

        /// <summary>
        /// Has the same shape as the node and movable object destruction callbacks, receiving only
        /// the raw body pointer. Like those delegates, it must stay referenced while the world may
        /// call it.
        /// </summary>
        internal delegate void OnBodyDestroyedDelegate(IntPtr body);

        /// <summary>
        /// The layout is sequential by default and must match the native entry. On 64-bit, Distance
        /// sits at offset 0, followed by 4 padding bytes, with MovableObject at 8 and WorldFragment
        /// at 16, for 24 bytes in total. On 32-bit, the offsets are 0, 4 and 8, for 12 bytes.
        /// </summary>
        public struct RaySceneQueryResultEntry
        {
            public float Distance;
            public IntPtr MovableObject;
            public IntPtr WorldFragment;
        }

        /// <summary>
        /// Unlike Engine_Create, the world needs no engine handle. The returned handle is the first
        /// argument of every NewtonWorld_ call except NewtonWorld_DestroyCollision and
        /// NewtonWorld_DestroyBody.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr NewtonWorld_Create();
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonWorld_Destroy(IntPtr world);
        /// <summary>
        /// The world stores this pointer-sized value and returns it from
        /// NewtonWorld_GetManagedInstance, as scene nodes do.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonWorld_SetManagedInstance(IntPtr world, IntPtr handle);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr NewtonWorld_GetManagedInstance(IntPtr world);
        /// <summary>
        /// The delegate object must stay referenced for as long as the world can call it, the same
        /// rule as for the engine callbacks.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonWorld_SetOnBodyDestroyedCallback(IntPtr world, OnBodyDestroyedDelegate cb);
        /// <summary>
        /// Gravity is read from and written to a caller-held Vector3 through the pointer.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonWorld_SetGravity(IntPtr world, Vector3* gravity);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonWorld_GetGravity(IntPtr world, Vector3* gravity);
        /// <summary>
        /// The scale is stored on the world and can be read back with NewtonWorld_GetTimeScale.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonWorld_SetTimeScale(IntPtr world, float timeScale);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern float NewtonWorld_GetTimeScale(IntPtr world);
        /// <summary>
        /// The flag crosses as one byte in both directions, for setting and for
        /// NewtonWorld_GetInterpolation.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonWorld_SetInterpolation(IntPtr world, [MarshalAs(UnmanagedType.I1)] bool enabled);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool NewtonWorld_GetInterpolation(IntPtr world);
        /// <summary>
        /// The timestep is passed as a float for each call to advance the world.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonWorld_Update(IntPtr world, float timestep);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonWorld_InvalidateCache(IntPtr world);

        /// <summary>
        /// Box extents are three floats, and the shape id is an int chosen by the caller. The
        /// optional offset is a Matrix read through a pointer. The returned collision handle feeds
        /// NewtonWorld_CreateDynamicBody and NewtonBody_SetMassProperties, and is released with
        /// NewtonWorld_DestroyCollision.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr NewtonWorld_CreateBox(IntPtr world, float dx, float dy, float dz, int shapeID, Matrix* offsetMatrix);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr NewtonWorld_CreateSphere(IntPtr world, float radius, int shapeID, Matrix* offsetMatrix);
        /// <summary>
        /// Takes only the collision handle and no world.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonWorld_DestroyCollision(IntPtr collision);

        /// <summary>
        /// The body's initial transform is read from a caller-held Matrix through the pointer.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr NewtonWorld_CreateDynamicBody(IntPtr world, IntPtr collision, Matrix* matrix);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonWorld_DestroyBody(IntPtr body);
        /// <summary>
        /// Works like NewtonWorld_SetManagedInstance but per body; NewtonBody_GetManagedInstance
        /// returns the value.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonBody_SetManagedInstance(IntPtr body, IntPtr handle);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr NewtonBody_GetManagedInstance(IntPtr body);
        /// <summary>
        /// Links the body to a scene node handle, which NewtonBody_GetSceneNode returns later.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonBody_SetSceneNode(IntPtr body, IntPtr node);
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr NewtonBody_GetSceneNode(IntPtr body);
        /// <summary>
        /// The mass is given together with a collision handle, such as the one used to create the
        /// body.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonBody_SetMassProperties(IntPtr body, float mass, IntPtr collision);
        /// <summary>
        /// Both results are written into caller memory in a single call, so both pointers must
        /// refer to writable, fixed structs.
        /// </summary>
        [DllImport(nativeLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NewtonBody_GetPositionAndRotation(IntPtr body, Vector3* position, Quaternion* rotation);
    }
}
