using System;
using OpenTK;
using System.Runtime.InteropServices;
 
namespace NorreLor
{
	static class NewtonNative
	{
		// Newton DLL
		const string newtonLib = "newton";
		// Wrapper DLL
		const string wrapperLib = "newtonwrapper";
		#region ########################## Love Newton ###########################

		/// <summary>
		/// This function creates a newton world. After the newton world is successfully created one may choose to register materials and provide special collision culling detection. However if this steps are skipped,
		/// the world simulation will still run with a default material and a generic parallel dynamics collision culling function.
		/// <para></para>
		/// Xeon 3.0 Ghz and Pentium 4 3.0 Ghz:
		/// <para>50  bodies 2500  collisions cost about 1.5% CPU load</para>
		/// <para>150 bodies 13000 collisions cost about 9.0% CPU load</para>
		/// <para>200 bodies 27000 collisions cost about 25% CPU load</para>
		/// <para>250 bodies 36000 collisions cost about 30% CPU load</para>
		/// <para>250 bodies 300000 collisions will cost about ~2 frames per second</para>
		/// <para>250 bodies 360000 will bomb out the PC by running low on resources</para>
		/// <para></para>
		/// Play time for a 3D game physics time step of 1/60 of second on single core CPUs:
		/// <para>30 bodies, no collision cost around 0.1% CPU time on a single core CPU</para>
		/// <para>30 bodies with simple collisions around 0.2% CPU</para>
		/// <para>100 bodies with complex collisions around 8% CPU</para>
		/// <para></para>
		/// Also one can gain a slight gain in performance by disabling multi threading in the library for
		/// those application that bodies and collision counts are below 500. in which case calling
		/// the function NewtonSetThreadsCount(world, 1) will disabled multithreading.
		/// </summary>
		/// <returns>The newt world created.</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonCreate();

		/// <summary>
		/// This function is used to destroy a newton world, when the world is destroyed all
		/// resource are destroy by the internal memory manager back to the system.
		/// For example all outstanding bodies, contacts, materials pairs, and materials will
		/// be destroyed, therefore be destroyed is the application is responsible for
		/// </summary>
		/// <param name="world">of newton object</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonDestroy(IntPtr world);

		/// <summary>
		/// This updates the Newton physics simulation.
		/// </summary>
		/// <param name="world">Newton world to update.</param>
		/// <param name="timeStep">Timestep (can be fixed)</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonUpdate(IntPtr world, float timeStep);
		#endregion
		#region ########################## Collision ###########################

		/// <summary>
		/// This function creates a collision object for a rigid body. The collision primitive that is created restricts all the possibles position and orientation of a rigid body
		/// within the newton world. A body derives its shape and position from the collision primitive is attached to.
		/// </summary>
		/// <param name="world">Newton world.</param>
		/// <returns>Pointer to the collision object created.</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonCreateNull(IntPtr world);

		/// <summary>
		/// See above.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="radius"></param>
		/// <param name="shapeID"></param>
		/// <param name="offsetMatrix"></param>
		/// <returns></returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonCreateSphere(IntPtr world, float radius, Int32 shapeID, Matrix4 offsetMatrix);

		/// <summary>
		/// See above.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="dx"></param>
		/// <param name="dy"></param>
		/// <param name="dz"></param>
		/// <param name="shapeID"></param>
		/// <param name="offsetMatrix"></param>
		/// <returns></returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonCreateBox(IntPtr world, float dx, float dy, float dz, Int32 shapeID, Matrix4 offsetMatrix);

		/// <summary>
		/// See above.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="radius"></param>
		/// <param name="height"></param>
		/// <param name="shapeID"></param>
		/// <param name="offsetMatrix"></param>
		/// <returns></returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonCreateCone(IntPtr world, float radius, float height, Int32 shapeID, Matrix4 offsetMatrix);

		/// <summary>
		/// See above.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="radius0"></param>
		/// <param name="radius1"></param>
		/// <param name="height"></param>
		/// <param name="shapeID"></param>
		/// <param name="offsetMatrix"></param>
		/// <returns></returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonCreateCapsule(IntPtr world, float radius0, float radius1, float height, Int32 shapeID, Matrix4 offsetMatrix);

		/// <summary>
		/// See above.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="radius"></param>
		/// <param name="height"></param>
		/// <param name="shapeID"></param>
		/// <param name="offsetMatrix"></param>
		/// <returns></returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonCreateChamferCylinder(IntPtr world, float radius, float height, Int32 shapeID, Matrix4 offsetMatrix);

		/// <summary>
		/// See above.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="radius0"></param>
		/// <param name="radius1"></param>
		/// <param name="height"></param>
		/// <param name="shapeID"></param>
		/// <param name="offsetMatrix"></param>
		/// <returns></returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonCreateCylinder(IntPtr world, float radius0, float radius1, float height, Int32 shapeID, Matrix4 offsetMatrix);

		/// <summary>
		/// This function creates a convex collision primitive using the vertex of a a cloud of points. As name indicates
		/// the convex collision is the convex hull that a cloud of point represents.
		/// The convex collision is volume that has no concave area therefore it is less
		/// accurate that the collision tree, however it is considerable faster.
		/// <para></para>
		/// If the vertex count is zero or the vertex cloud does not represent a convex  volume the
		/// function returns NULL.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="vertexcount"></param>
		/// <param name="vertices">Vertices of the convex hull.</param>
		/// <param name="stride">Size in bytes of the unit vector that represents the vertex.
		/// Usually sizeof(Vector3).</param>
		/// <param name="tolerance">it is used to remove vertex in the convex hull calculation
		/// that may lay withing the volume created by other vertex, when this happens processor
		/// time is wasted when the parallel dynamics solver is simulating the collision of
		/// this volume. The recommended value is 1.0e-3f.</param>
		/// <param name="shapeID">ID of shape.</param>
		/// <param name="offsetMatrix">Matrix defining the shape transform.</param>
		/// <returns></returns>
		[CLSCompliant(false)]
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal unsafe static extern IntPtr NewtonCreateConvexHull(IntPtr world, Int32 vertexcount, Vector3 *vertices, Int32 stride, float tolerance, Int32 shapeID, Matrix4 offsetMatrix);

		/// <summary>
		/// This function creates a convex hull collision from an extended convex mesh.
		/// <para></para>
		/// If the vertex count is zero or the vertex cloud does not represent a convex 
		/// volume the function returns NULL.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="mesh"></param>
		/// <param name="tolerance">it is used to remove vertex in the convex hull calculation
		/// that may lay withing the volume created by other vertex, when this happens processor
		/// time is wasted when the parallel dynamics solver is simulating the collision of
		/// this volume. The recommended value is 1.0e-3f.</param>
		/// <param name="shapeID">ID of shape.</param>
		/// <returns></returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonCreateConvexHullFromMesh(IntPtr world, IntPtr mesh, float tolerance, int shapeID);

		/// <summary>
		/// Destroys a newton collision object. Must be called when a collision object is no longer used anymore,
		/// normally when all bodies or aggregate using configurations are destroyed.
		/// </summary>
		/// <param name="collision">Collision object to be destroyed.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonDestroyCollision(IntPtr collision);

		/// <summary>
		/// This function set a non uniform scale factor for the collision. This is useful to define an ellipsoid from a sphere primitive primitive.
		/// </summary>
		/// <param name="collision">The collision object.</param>
		/// <param name="x">The X axis scale factor.</param>
		/// <param name="y">The Y axis scale factor.</param>
		/// <param name="z">The Z axis scale factor.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonCollisionSetScale(IntPtr collision, float x, float y, float z);

		/// <summary>
		/// Called once per polygon while NewtonCollisionForEachPolygonDo walks a collision shape.
		/// faceArray points at vertexCount consecutive Vector3 values that live in native memory,
		/// and they are only valid during this call. Copy out any vertices you need before
		/// returning; keeping the pointer for later leaves it dangling. Reading past vertexCount
		/// entries reads memory that does not belong to the face. faceId carries the per-face
		/// identifier from the shape, and userData is the same value that was handed to the walk
		/// call, passed through unchanged. The delegate is unsafe because of the raw pointer, so
		/// any handler has to compile with unsafe code enabled.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		unsafe internal delegate void CollisionIterator(IntPtr userData, int vertexCount, Vector3 * faceArray, int faceId);

		/// <summary>
		/// Walks every polygon of a collision shape, transformed by offsetMatrix, and invokes
		/// callback synchronously for each one. The walk finishes before this call returns, so the
		/// delegate object only has to stay reachable for the length of the call. A local variable
		/// held across the call is enough for that. Passing a lambda built inline still works while
		/// the call runs, because the marshaller keeps it alive until the call returns. userData is
		/// an opaque pointer that reaches the callback untouched. A GCHandle converted to IntPtr is
		/// one way to get a managed object back inside the callback, and that handle must be freed
		/// after the walk.
		/// </summary>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		unsafe internal static extern void NewtonCollisionForEachPolygonDo(IntPtr collision, Matrix4 offsetMatrix, CollisionIterator callback, [In]IntPtr userData);

		#endregion
		#region ########################## Rigid Body ###########################

		/// <summary>
		/// This function creates a dynamics body object and initialize the body with an arbitrary position and orientation. 
		/// </summary>
		/// <param name="world">Newton world.</param>
		/// <param name="collision">Collision shape of the body.</param>
		/// <param name="matrix">Initial pose of the body.</param>
		/// <returns>Pointer to the body created.</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonCreateDynamicBody(IntPtr world, IntPtr collision, Matrix4 matrix);

		/// <summary>
		///  Destroys a body object. For example all forces, torque and acceleration values
		///  maintained for integration are discarded. All internal connectors are discarded and
		///  all client callbacks (application data, force and torque, transformations ect) are
		///  no longer used by the physics library. 
		/// </summary>
		/// <param name="body">Newton body object.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonDestroyBody(IntPtr body);

		/// <summary>
		/// This function sets the mass components of a rigid body.
		/// If the user wants to give more precise inertia distribution
		/// than the one calculated by the physics engine, the collision
		/// primitives a re-associated with the body immediately after
		/// the object is created. For example the inertia along each
		/// direction allow an object to have a different moment of inertia,
		/// increasing more air to the top of an object than looking from other
		/// angles. This technique is generally used for animal rag doll more
		/// than box or non symmetrical object in which the physics engine
		/// will calculate a very accurate mass moment inertia.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="mass">Mass of the body maximum value is 1.0e+15. Values higher than this
		/// will be set as non moving body, also negative mass are set to zero.</param>
		/// <param name="collision">Collision object associated with this body, the collision primitive is
		/// used to define the inertia distribution of the associated body.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetMassProperties(IntPtr body, float mass, IntPtr collision);

		/// <summary>
		/// Native code calls this for each body during NewtonUpdate, and this is where gravity and
		/// other forces for the step are applied, using NewtonBodySetForce or NewtonBodyAddForce.
		/// threadIndex identifies the worker thread making the call, so a handler that writes to
		/// shared managed state must be safe when called from several threads in one update. The
		/// delegate handed to NewtonBodySetForceAndTorqueCallback is stored by the native side and
		/// called long after the set call returns. The managed delegate instance must therefore be
		/// kept referenced, for example in a field, for as long as the body exists. If the garbage
		/// collector reclaims it, the next update jumps through a stale function pointer.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		internal delegate void OnApplyForceAndTorque(IntPtr body, float timestep, Int32 threadIndex);
		/// <summary>
		/// Delegate this function to let Newton know how forces should be applied.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="callback">Function delegate.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetForceAndTorqueCallback(IntPtr body, OnApplyForceAndTorque callback);

		/// <summary>
		/// Called after the simulation moves a body, with matrix pointing at the new transform in
		/// native memory. The pointer is only valid inside the call: dereference it and copy the
		/// Matrix4 rather than keeping the address. As with the force callback, the delegate
		/// registered through NewtonBodySetTransformCallback is held natively, so the managed
		/// instance must stay referenced until the body is destroyed. threadIndex means the
		/// callback can arrive on a worker thread. Any update of render-side data here must not
		/// assume it runs on the thread that owns the graphics context.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		unsafe internal delegate void OnTransform(IntPtr body, Matrix4 * matrix, int threadIndex);
		/// <summary>
		/// This function sets the transform callback that is called each time the body transformation has changed.
		/// In this callback the user can update any internal visual representation he may have for the body.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="callback">Method that will be called.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetTransformCallback(IntPtr body, OnTransform callback);

		/// <summary>
		/// Called when the native side destroys a body. This is the last point at which
		/// NewtonBodyGetUserData still returns what was stored, so any GCHandle or other allocation
		/// tied to the body should be released here. After the callback returns, the body pointer
		/// must not be used again. The delegate instance must remain referenced until every body
		/// that uses it has been destroyed, including bodies released indirectly by NewtonDestroy
		/// on their world.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		internal delegate void OnBodyDestroyed(IntPtr body);
		/// <summary>
		/// This function sets a destructor callback for a body.
		/// The body destructor in perform two task. First it allows the device
		/// driver to destroy any memory allocation used for that body in particular
		/// graphic mesh and graphic effects. Second it is to let the application library
		/// release and memory allocation previously acated in the NewtonBodySetUserData function;
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="callback">Method that is called when the body is destroyed.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetDestructorCallback(IntPtr body, OnBodyDestroyed callback);

		/// <summary>
		/// Sets the net force acting on a body. This amount of force will be applied
		/// to the body in the next Newton update function. This function has the same affects
		/// as calling the NewtonBodySetForce function inside the force callback.
		/// Because the force accumulates, the application must keep track of setting and
		/// resetting values.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="force">Force force in 3d space.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodyAddForce(IntPtr body, Vector3 force);

		/// <summary>
		/// Add a torque force to the body for the next simulation step.
		/// This function has the same affects as calling the NewtonBodySetTorque function
		/// inside the force callback. Because the torque accumulates,
		/// the application must keep track of setting and resetting values.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="torque">Torque force in 3d space.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodyAddTorque(IntPtr body, Vector3 torque);

		/// <summary>
		/// Gets the transformation Matrix and the location of the rigid body. This matrix uses the OpenGL representation and
		/// can be used for direct 3d rendering.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="matrix">Out returned Matrix4.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodyGetMatrix(IntPtr body, out Matrix4 matrix);

		/// <summary>
		/// This function is used to set the current position and orientation of a body. This can be used by the
		/// application to set the initial body position after the body is created or to change its position at
		/// any time during the simulation. For example in a car racing this function can be used to position the
		/// car a the initial starting grid, or to reposition a car when it has been flipped.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="matrix">New body transform Matrix4.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetMatrix(IntPtr body, Matrix4 matrix);

		/// <summary>
		/// Performs the same as NewtonBodySetMatrix but the body is not put to sleep.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="matrix">New body transform Matrix4.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetMatrixNoSleep(IntPtr body, Matrix4 matrix);

		/// <summary>
		/// Attaches a client-side structure to the rigid body to keep track of
		/// events and visualization of the body.
		/// This function is normally used by application to assign a user specific
		/// data to the body. the top level application can use this function to
		/// attach anything to a body. For example a cube object in a 3D physics
		/// application can attach its Open GL display list. This way when the
		/// application is collecting the picking results of a ray cast function it
		/// has also the visualization information of the body.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="userData">User-defined data.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetUserData(IntPtr body, IntPtr userData);

		/// <summary>
		/// Retrieves the current user data for the body.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <returns>Pointer to the user data previously set.</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonBodyGetUserData(IntPtr body);

		/// <summary>
		/// Sets the linear damping coefficients of the body. The calling of this function assumes
		/// the caller want to override the automatic calculation of damping.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="damping">Damping value.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetLinearDamping(IntPtr body, float damping);

		/// <summary>
		/// Sets the angular damping coefficients of a body.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="damping">Angular damping value.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetAngularDamping(IntPtr body, Vector3 damping);

		/// <summary>
		/// This function retrieves the collision primitive currently associated with a body. The index in the collision
		/// primitives array associated with the body. The index in the collision primitives array associated with the body. 
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <returns>Pointer to the collision object currently used by the body.</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonBodyGetCollision(IntPtr body);

		/// <summary>
		/// This function sets a material group identifier for a body and it is used to define the body interaction by the material system.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="id">Material group ID.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetMaterialGroupID(IntPtr body, Int32 id);

		/// <summary>
		/// This function is used to set the angular velocity of body in global space coordinates.
		/// This function is generally called after the body is created and after the
		/// position and orientation are initialized using the NewtonBodySetMatrix
		/// and NewtonBodySetCentreOfMass
		/// functions* .The first time the body is created NewtonBodySetOmega
		/// will internally calculate the Inertia tensor of the body, it will also calculate
		/// the friction normal acceleration that the body will experience along each
		/// principle axis rotation. Once the initialization has been performed the user
		/// should no longer call this function in any other place in the course of the
		/// simulation. Applying a torque and force or calling NewtonBodySetLinearDamping,
		/// NewtonBodySetAngularDamping,
		/// or NewtonBodySetDampingBounds* should be used to change body
		/// angular and linear velocity during the simulation.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="omega">Angular velocity vector in global space coordinates</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetOmega(IntPtr body, Vector3 omega);

		/// <summary>
		/// Performs the same function as NewtonBodySetOmega but the body
		/// is no longer put to sleep.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="omega">Angular velocity vector in global space coordinates.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetOmegaNoSleep(IntPtr body, Vector3 omega);

		/// <summary>
		/// This function is called after the body is initialized using
		/// NewtonBodySetMatrix* function. NewtonBodySetVelocity
		/// will internally calculate the Inertia tensor of the body, it will also calculate
		/// the friction force acceleration that the body will experience along each
		/// principle axis translation. Once the initialization has been performed the
		/// user should no longer call this function in any other place of the pro-
		/// gram. Applying a force or calling NewtonBodySetLinearDamping,
		/// NewtonBodySetAngularDamping,
		/// NewtonBodySetDampingBounds*
		/// are the only function that can change the velocity of a body during the
		/// simulation.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="velocity">Linear velocity vector in global space coordinates.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetVelocity(IntPtr body, Vector3 velocity);

		/// <summary>
		/// Performs the same function of NewtonBodySetVelocity but the
		/// body is not set to sleep state.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="velocity">Linear velocity vector in global space coordinates.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetVelocityNoSleep(IntPtr body, Vector3 velocity);

		/// <summary>
		/// This function sets the net force acting on a body. This amount of
		/// force will be applied to the body in the next Newton update function. This
		/// function should be used only when computing the reactive for going and not
		/// for applying external forces to the body.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="force">Force vector in 3d space.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetForce(IntPtr body, Vector3 force);

		/// <summary>
		/// This function sets the total torque acting on a body.
		/// This amount of torque will be applied to the body in
		/// the next Newton update function. This function should be used only
		/// when computing the reactive forces and not for applying external torque
		/// to the body.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="torque">Torque vector in 3d space.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetTorque(IntPtr body, Vector3 torque);

		/// <summary>
		/// This function retrieves the angular velocity of a body.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="omega">Out retrieved body's angular velocity vector.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodyGetOmega(IntPtr body, out Vector3 omega);

		/// <summary>
		/// This function retrieves the linear velocity of a body.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="velocity">Out retrieved body's linear velocity vector.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodyGetVelocity(IntPtr body, out Vector3 velocity);

		/// <summary>
		/// This function retrieves the angular acceleration of a body as calculated in the last update function.
		/// </summary>
		/// <param name="body">Newton body.</param>
		/// <param name="alpha">Out retrieved angular acceleration vector.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodyGetAlpha(IntPtr body, out Vector3 alpha);

		/// <summary>
		/// This function retrieves the linear acceleration of a body as calculated in the last Newton update function.
		/// </summary>
		/// <param name="body">Newton body.</param>
		/// <param name="acceleration">Out retrieved linear acceleration vector.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodyGetAcceleration(IntPtr body, out Vector3 acceleration);

		/// <summary>
		/// This function retrieves the current net force acting on a body.
		/// </summary>
		/// <param name="body">Newton body.</param>
		/// <param name="force">Out retrieved force vector.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodyGetForce(IntPtr body, out Vector3 force);

		/// <summary>
		/// This function retrieves the current net torque acting on a body.
		/// </summary>
		/// <param name="body">Newton body.</param>
		/// <param name="torque">Out retrieved torque vector.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodyGetTorque(IntPtr body, out Vector3 torque);

		/// <summary>
		/// This function gets the position of the center of mass in global space coordinates.
		/// </summary>
		/// <param name="body">Newton body.</param>
		/// <param name="com">Out retrieved vector position of body's center of mass.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodyGetCentreOfMass(IntPtr body, out Vector3 com);

		/// <summary>
		/// This function can be used to get the liner velocity at a point in the body but in global space coordinates.
		/// </summary>
		/// <param name="body">Newton body.</param>
		/// <param name="point">Point to calculate velocity at.</param>
		/// <param name="velocity">Out retrieved velocity vector.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodyGetPointVelocity(IntPtr body, Vector3 point, out Vector3 velocity);

		/// <summary>
		/// This function puts the body to sleep state.
		/// </summary>
		/// <param name="body">Newton body.</param>
		/// <param name="state">Zero if no sleep.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetSleepState(IntPtr body, int state);

		/// <summary>
		/// Sets whether collision recursion is enabled for the joints connected to this body.
		/// </summary>
		/// <param name="body">Newton body object.</param>
		/// <param name="state">Non zero is this body should have collision recursion for the joint it is connected to.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonBodySetJointRecursiveCollision(IntPtr body, int state);
		#endregion
		#region ########################## Mesh ###########################

		/// <summary>
		/// Create a mesh object from collision object.
		/// </summary>
		/// <param name="collision">Collision object.</param>
		/// <returns>Pointer to new mesh object.</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonMeshCreateFromCollision(IntPtr collision);

		/// <summary>
		/// Destroy mesh object.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMeshDestroy(IntPtr mesh);

		/// <summary>
		/// This function will calculate vertex normals for a mesh with a angle threshold.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="angleInRadians">Normal calculation threshold in radians.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMeshCalculateVertexNormals(IntPtr mesh, float angleInRadians);

		/// <summary>
		/// This function apply a sphere base mapping to the mesh genus zero.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="material">ID of material to apply.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMeshApplySphericalMapping(IntPtr mesh, int material);

		/// <summary>
		/// This function apply a cylindrical base mapping to the mesh genus zero.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="cylinderMaterial">Wrapped Cylinder material ID.</param>
		/// <param name="capMaterial">Top and bottom cap center mapping material ID.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMeshApplyCylindricalMapping(IntPtr mesh, int cylinderMaterial, int capMaterial);

		/// <summary>
		/// This function apply a planar base mapping to the mesh and all its hole boundaries.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="frontMaterial">Material ID used on the front face box mapping.</param>
		/// <param name="sideMaterial">Material ID used on the rear face box mapping.</param>
		/// <param name="topMaterial">Material ID used on the up face box mapping.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMeshApplyBoxMapping(IntPtr mesh, int frontMaterial, int sideMaterial, int topMaterial);

		/// <summary>
		/// Progress hook for NewtonMeshApplyAngleBasedMapping. progressPercent reports how far the
		/// mapping has run, and userData is the value supplied as reportProgressUserData. The int
		/// return is handed back to native code. The library defines what it means, so keep
		/// returning whatever value lets the mapping continue. When IntPtr.Zero-style absence is
		/// wanted, pass null for the delegate, which marshals as a null function pointer, as the
		/// parameter note on the import allows. The call is synchronous, so the delegate only needs
		/// to outlive the mapping call.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		internal delegate int OnReportProgress(float progressPercent, IntPtr userData);
		/// <summary>
		/// This function iterates over all the faces of the mesh and set the texture coordinates by projecting the projecting
		/// the texture using the angle base methods as close as the angle betweens the material vector and the face wil be used for the projection projection. 
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="material">Material ID.</param>
		/// <param name="callback">callback to report progress. Pass NULL if you do not need the progress report.</param>
		/// <param name="reportProgressUserData">User data to be passed to the callback.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMeshApplyAngleBasedMapping(IntPtr mesh, int material, OnReportProgress callback, IntPtr reportProgressUserData);

		/// <summary>
		/// This function force the mesh to triangulate all faces.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMeshTriangulate(IntPtr mesh);

		/// <summary>
		/// This function returns the total number of vertex in the data base of a polygonal mesh.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern Int32 NewtonMeshGetPointCount(IntPtr mesh);

		/// <summary>
		/// This function retrieve current number of faces of a polygonal mesh.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern Int32 NewtonMeshGetTotalFaceCount(IntPtr mesh);

		/// <summary>
		/// This function retrieves the number of index entries in all the faces of the mesh.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern Int32 NewtonMeshGetTotalIndexCount(IntPtr mesh);

		/// <summary>
		/// This function all the vertex attributes nodes and return the total number of vertex.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern Int32 NewtonMeshGetVertexCount(IntPtr mesh);

		/// <summary>
		/// This function retrieves the vertex attribute component from the vertex attribute array.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="vertexStrideInBytes">Size in bytes of vertex attribute component of buffer. 
		/// The attribute of the buffer equivalent to sizeof(floats)*number of vertex attribute component per vertex, plus the byte stride between each vertex.</param>
		/// <param name="outBuffer">Attribute buffer in floats.</param>
		[CLSCompliant(false)]
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal unsafe static extern Int32 NewtonMeshGetVertexChannel(IntPtr mesh, Int32 vertexStrideInBytes, float *outBuffer);

		/// <summary>
		/// This function retrieves the vertex attribute component from the vertex normal array.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="vertexStrideInBytes">Size in bytes of vertex attribute component of buffer. 
		/// The attribute of the buffer equivalent to sizeof(floats)*number of vertex attribute component per vertex, plus the byte stride between each vertex.</param>
		/// <param name="outBuffer">Attribute buffer in floats.</param>
		[CLSCompliant(false)]
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal unsafe static extern Int32 NewtonMeshGetNormalChannel(IntPtr mesh, Int32 vertexStrideInBytes, float *outBuffer);

		/// <summary>
		/// This function retrieves the vertex attribute component from the first texture vertex coordinate array.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="vertexStrideInBytes">Size in bytes of vertex attribute component of buffer. 
		/// The attribute of the buffer equivalent to sizeof(floats)*number of vertex attribute component per vertex, plus the byte stride between each vertex.</param>
		/// <param name="outBuffer">Attribute buffer in floats.</param>
		[CLSCompliant(false)]
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal unsafe static extern Int32 NewtonMeshGetUV0Channel(IntPtr mesh, Int32 vertexStrideInBytes, float *outBuffer);

		/// <summary>
		/// This function creates a reference mesh traversing iterator.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <returns>this a an opaque handle that can be used to access matrix geometric properties stored in the mesh.</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr NewtonMeshBeginHandle(IntPtr mesh);

		/// <summary>
		/// This function destroy an instance of a reference mesh traversing iterator.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="handle">Handle opaque object retrieved using NewtonMeshBeginHandle.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMeshEndHandle(IntPtr mesh, IntPtr handle);

		/// <summary>
		/// This function returns the first material index material id in the mesh.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="handle">Handle opaque object retrieved using NewtonMeshBeginHandle.</param>
		/// <returns>Returns a material ID.</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern Int32 NewtonMeshFirstMaterial(IntPtr mesh, IntPtr handle);

		/// <summary>
		/// This function returns the next material index material id in the mesh.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="handle">Newton handle object.</param>
		/// <param name="materialID">Material ID.</param>
		/// <returns>Returns a material ID or -1 if at the end or material IDs.</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern Int32 NewtonMeshNextMaterial(IntPtr mesh, IntPtr handle, Int32 materialID);

		/// <summary>
		/// This function retrieves the face material ID associated with the face currently being traversed by the iterator. 
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="handle">Newton handle object.</param>
		/// <param name="materialID">Material ID.</param>
		/// <returns>The face material ID.</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern Int32 NewtonMeshMaterialGetMaterial(IntPtr mesh, IntPtr handle, Int32 materialID);

		/// <summary>
		/// This function retrieves the number of triangles of a face denoted by its material index as is being traversed by the handle iterator .
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="handle">Newton handle object.</param>
		/// <param name="materialID">Material ID.</param>
		/// <returns>The count of triangles. </returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern Int32 NewtonMeshMaterialGetIndexCount(IntPtr mesh, IntPtr handle, Int32 materialID);

		/// <summary>
		/// This function retrieves all the vertex indices of a face denoted by the material index as is being traversed by the handle iterator .
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="handle">Newton handle object.</param>
		/// <param name="materialID">Material ID.</param>
		/// <param name="buffer">array of indices.</param>
		[CLSCompliant(false)]
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal unsafe static extern void NewtonMeshMaterialGetIndexStream(IntPtr mesh, IntPtr handle, Int32 materialID, Int32 *buffer);

		/// <summary>
		/// This function retrieves a mesh face vertex indices, denoted
		/// by its material id, as is being traversed by the handle iterator . Different
		/// format as the one use in NewtonMeshMaterialGetIndexStream,
		/// the function use 16 bit indices instead of the reference
		/// implementation 32 bit integers.
		/// </summary>
		/// <param name="mesh">Mesh object pointer.</param>
		/// <param name="handle">Newton handle object.</param>
		/// <param name="materialID">Material ID.</param>
		/// <param name="buffer">array of indices.</param>
		[CLSCompliant(false)]
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal unsafe static extern void NewtonMeshMaterialGetIndexStreamShort(IntPtr mesh, IntPtr handle, Int32 materialID, Int16 *buffer);

		#endregion
		#region ########################## Material ###########################

		/// <summary>
		/// This function creates a new material group ID from the pool of material ID system.
		/// </summary>
		/// <param name="world">Newton world.</param>
		/// <returns>The function returns a material ID or -1 if the material pool is full.</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern Int32 NewtonMaterialCreateGroupID(IntPtr world);

		/// <summary>
		/// This function retrieves to default material ID assigned automatically by the engine when a world is created.
		/// Newton some built in material system. When a world is created, the
		/// physics engine also create a material group ID for the default material, the
		/// default material is assigned by the physics engine to any body that started
		/// with an invalid material group ID.
		/// </summary>
		/// <param name="world">Newton world object</param>
		/// <returns>The material id</returns>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern Int32 NewtonMaterialGetDefaultGroupID(IntPtr world);

		/// <summary>
		/// This function destroys all the materials ID and the material pairs previously created with the newton world.
		/// </summary>
		/// <param name="world">Newton world object</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMaterialDestroyAllGroupID(IntPtr world);

		/// <summary>
		/// This function sets the surface width/ this means that when particle-based continuous collision is calculated
		/// (for now is only performed between the default material ID and user defined materials
		/// ID) the the collision sweeper will stop when the particle crosses this distance rather that when
		/// the collision actually happens. This can accelerate the collision computation by
		/// stoppings the sweep earlier at the expanse of possible penetration between objects
		/// at the moment of contact.
		/// </summary>
		/// <param name="world">Newton world object</param>
		/// <param name="id0">First ID material value.</param>
		/// <param name="id1">Second ID material value.</param>
		/// <param name="thickness">Surface thickness in meters</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMaterialSetSurfaceThickness(IntPtr world, Int32 id0, Int32 id1, float thickness);

		/// <summary>
		/// This determine how part a large two object should penetrate of they decide to inter penetrate
		/// Most framework will respond by adding energy to the simulation to separate the two object, this determine the
		/// maximum energy that can be added if the two objects are a overlap stated. The range of values is from 1.0e-3f to 1.0e-1f.
		/// </summary>
		/// <param name="world">Newton world object</param>
		/// <param name="id0">First ID material value.</param>
		/// <param name="id1">Second ID material value.</param>
		/// <param name="softness">Softness must be value between 1.0e-3f and 1.0e-1f.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMaterialSetDefaultSoftness(IntPtr world, Int32 id0, Int32 id1, float softness);

		/// <summary>
		/// This determine how likely two object are likely to bounce when the collide
		/// </summary>
		/// <param name="world">Newton world object</param>
		/// <param name="id0">First ID material value.</param>
		/// <param name="id1">Second ID material value.</param>
		/// <param name="elasticity">it must be value equal or higher than 0.0f.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMaterialSetDefaultElasticity(IntPtr world, Int32 id0, Int32 id1, float elasticity);

		/// <summary>
		/// This is totally a hack at the moment, for now is what it does. It stops the user specified collision
		/// call back to be called, but the application can still make contact and response via collision Response callbacks
		/// actions.
		/// </summary>
		/// <param name="world">Newton world object</param>
		/// <param name="id0">First ID material value.</param>
		/// <param name="id1">Second ID material value.</param>
		/// <param name="state">Collidable state. zero for collision off.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMaterialSetDefaultCollidable(IntPtr world, Int32 id0, Int32 id1, Int32 state);

		/// <summary>
		/// This function set the standard static and kinetic coefficients to the default interaction between
		/// two materials ID. At the moment Newton the engine the
		/// friction model uses multiple tangent direction, in cases such as a tire with pacejka
		/// curve, or a car wheel this force ignores the frection theme as established by Coulomb’s laws
		///	since the curve does not define normal force and tangential force. So for the moment this function
		///	define the direction the friction force is ramped up. This may require
		///	some explanation. The engine identifies several frictional case as follows:
		///
		/// <para>1) non Frictional case, 
		/// where staticFrictionCoef == 0.0f
		/// Then this contact has zero friction.
		/// This model is used to define object that
		/// do not have friction like ice, is ideal for
		/// simulating balls such rounding objects.
		/// <para></para>
		/// 2) Standard Laws of Friction case, 
		/// where staticFrictionCoef > 0.0f
		/// and kineticFrictionCoef > 0.0f 
		/// In this case the objects friction will
		/// follow the basic laws of friction, with
		/// a spicific static/Kinetics friction
		/// coefficients ratio.</para>
		///
		///<para>3) Static friction case, 
		/// where staticFrictionCoef > 0.0f 
		// and kineticFrictionCoef == 0.0f
		// In this case the objects friction will be
		/// ramped up quickly, but no kinetic
		/// friction will be applied when the object
		/// bounce on the surface, so objects are very
		/// slippery when they bounce, but very sticky
		/// when the sliding slowly in the surface,
		/// and the friction ramp up quickly when
		/// the sliding completely stop.</para>
		///</summary>
		/// <param name="world">Newton world object</param>
		/// <param name="id0">First ID material value.</param>
		/// <param name="id1">Second ID material value.</param>
		/// <param name="staticFriction">Static contact friction must have values between 0.0f and 2.0f.</param>
		/// <param name="kineticFriction">>Kinetic contact friction must have values between 0.0f and 2.0f.</param>
		[DllImport(newtonLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void NewtonMaterialSetDefaultFriction(IntPtr world, Int32 id0, Int32 id1, float staticFriction, float kineticFriction);

		#endregion
		#region ########################## Joint ###########################

		/// <summary>
		/// Creates a ball and socket joint derived from a generic custom joint.
		/// </summary>
		/// <param name="pinAndPivot">Location and orientation in global space of the axis of rotation of the joint.</param>
		/// <param name="child">Child body of the joint.</param>
		/// <param name="parent">Parent body of the joint.</param>
		/// <returns>Pointer to the custom ball and socket joint created.</returns>
		[DllImport(wrapperLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr CreateCustomBallAndSocket(Matrix4 pinAndPivot, IntPtr child, IntPtr parent);

		/// <summary>
		/// This functions implements a simple hinge using a custom joint.
		/// </summary>
		/// <param name="pinAndPivot">Location and orientation in global space of the axis of rotation of the joint.</param>
		/// <param name="child">Child body of the joint.</param>
		/// <param name="parent">parent body of the joint.</param>
		/// <returns>Pointer to the custom hinge created.</returns>
		[DllImport(wrapperLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr CreateCustomHinge(Matrix4 pinAndPivot, IntPtr child, IntPtr parent);

		/// <summary>
		/// This functions implements a simple Slide Actuator using a custom joint.
		/// </summary>
		/// <param name="pinAndPivot">Location and orientation in global space of the axis of rotation of the joint.</param>
		/// <param name="child">Child body of the joint.</param>
		/// <param name="parent">Parent body of the joint.</param>
		/// <returns>Pointer to the custom slider actuator created.</returns>
		[DllImport(wrapperLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr CreateCustomSliderActuator(Matrix4 pinAndPivot, IntPtr child, IntPtr parent);

		/// <summary>
		/// This function sets a desired linear speed for the slider actuator.
		/// </summary>
		/// <remarks>
		/// Warning: When using this function, inside the same frame
		///		NewtonBodySetVelocity should be called again
		///		to ensure both slider velocites makes sense.
		/// </remarks>
		/// <param name="joint">Custom jogint pointer.</param>
		/// <param name="rate">Value of the linear velocity in meters per second.</param>
		[DllImport(wrapperLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void CustomSliderActuatorSetLinearRate(IntPtr joint, float rate);

		/// <summary>
		/// This function sets a maximum and minimum travel limits for the slider actuator.
		/// </summary>
		/// <param name="joint">Custom jogint pointer.</param>
		/// <param name="min">Minimum travel limit in meters.</param>
		/// <param name="max">Maximum travel limit in meters.</param>
		[DllImport(wrapperLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void CustomSliderActuatorSetPositLimits(IntPtr joint, float min, float max);

		/// <summary>
		/// This function sets the maximum force the slider actuator calculates tan apply 
		/// to maintain its set velocity, provided the bodies allows such force.
		/// </summary>
		/// <param name="joint">Custom jogint pointer.</param>
		/// <param name="force">Maximum force in newton.</param>
		[DllImport(wrapperLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void CustomSliderActuatorSetMaxForce(IntPtr joint, float force);

		/// <summary>
		/// This function sets the position at which the actuator will reposition the body
		/// when changing the velocity.
		/// </summary>
		/// <param name="joint">Custom jogint pointer.</param>
		/// <param name="posit">Position in meters from the target (offset) position.</param>
		[DllImport(wrapperLib, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void CustomSliderActuatorSetPosit(IntPtr joint, float posit);

		#endregion
	}
}
