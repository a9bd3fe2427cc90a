/*
 * Wraps a native Newton dynamics body as a scene node. Preprocess builds the body from the world
 * node and the first collision node found, wires the world's force and transform callbacks, and
 * stores a GCHandle to this node as user data so static native callbacks can reach it. Update
 * blends the previous and current body matrices by the scene's physics tween and converts the
 * result into the parent's space. DebugRender builds a line mesh from the collision polygons the
 * first time it is needed. Either Dispose or the native destructor callback frees the handle and
 * clears the body pointer.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Runtime.InteropServices;

namespace NorreLor
{
    public class NewtonDynamicBody : Node, IDisposable
    {
        internal IntPtr _bodyInstance;
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays alive as long as the body
        /// can call it.
        /// </summary>
        private NewtonNative.OnBodyDestroyed onDestroyCB;

        public float Mass { get; set; } = 1;
        public string Material { get; set; } = "Default";
        public bool Interpolate { get; set; } = true;

        /// <summary>
        /// Endpoints that Update interpolates between; the physics matrix itself is read through
        /// BodyMatrix from _currTransform.
        /// </summary>
        internal Matrix4 _prevTransform = Matrix4.Identity;
        internal Matrix4 _currTransform = Matrix4.Identity;

        private Mesh debugMesh;

        public NewtonDynamicBody() { }

        public NewtonDynamicBody(float mass)
        {
            Mass = mass;
        }

        public override void Preprocess()
        {
            // Refreshed first because WorldTransform becomes the body's starting matrix when the
            // body is created.
            UpdateWorldTransform();

            //Create the body
            NewtonWorld world = (NewtonWorld)SceneManager.RootNode.FindNode<NewtonWorld>();
            NewtonCollision collider = (NewtonCollision)FindNode<NewtonCollision>();
            IntPtr colliderPtr = collider.CreateCollider(world);
            // Scale is set on the collider before the body is created from it, and before mass
            // properties are computed from it.
            NewtonNative.NewtonCollisionSetScale(colliderPtr, collider.Scale.X, collider.Scale.Y, collider.Scale.Z);
            _bodyInstance = NewtonNative.NewtonCreateDynamicBody(world._worldInstance, colliderPtr, WorldTransform);

            //Set body properties
            NewtonNative.NewtonBodySetMassProperties(_bodyInstance, Mass, colliderPtr);
            NewtonNative.NewtonDestroyCollision(colliderPtr);
            NewtonNative.NewtonBodySetForceAndTorqueCallback(_bodyInstance, world.onApplyForceAndTorqueCB);
            NewtonNative.NewtonBodySetTransformCallback(_bodyInstance, world.onTransformCB);

            //Link the destructor callback
            onDestroyCB = new NewtonNative.OnBodyDestroyed(OnBodyDestroy);
            NewtonNative.NewtonBodySetDestructorCallback(_bodyInstance, onDestroyCB);

            //Link userdata
            GCHandle gcHandle = GCHandle.Alloc(this);
            // This handle lets native callbacks get back to this node. It stays allocated until
            // Dispose, or OnBodyDestroy when the native side destroys the body, frees it.
            NewtonNative.NewtonBodySetUserData(_bodyInstance, GCHandle.ToIntPtr(gcHandle));

            //Set the material
            NewtonNative.NewtonBodySetMaterialGroupID(_bodyInstance, world._materials[Material]);
        }

        public Matrix4 BodyMatrix
        {
            get { return _currTransform; }
            // Writes only to the native body, so the getter shows the new matrix only once
            // _currTransform is next updated; before Preprocess the value is dropped.
            set
            {
                if (_bodyInstance != IntPtr.Zero)
                {
                    NewtonNative.NewtonBodySetMatrix(_bodyInstance, value);
                }
            }
        }

        public Vector3 Velocity
        {
            get
            {
                // Stays zero when no body exists, before Preprocess or after disposal.
                Vector3 velocity = Vector3.Zero;
                if (_bodyInstance != IntPtr.Zero)
                {
                    NewtonNative.NewtonBodyGetVelocity(_bodyInstance, out velocity);
                }
                return velocity;
            }
            set
            {
                if (_bodyInstance != IntPtr.Zero)
                {
                    NewtonNative.NewtonBodySetVelocity(_bodyInstance, value);
                }
            }
        }

        public Vector3 Omega
        {
            get
            {
                Vector3 omega = Vector3.Zero;
                if (_bodyInstance != IntPtr.Zero)
                {
                    NewtonNative.NewtonBodyGetOmega(_bodyInstance, out omega);
                }
                return omega;
            }
            set
            {
                if (_bodyInstance != IntPtr.Zero)
                {
                    NewtonNative.NewtonBodySetOmega(_bodyInstance, value);
                }
            }
        }

        public override void Update(float deltaTime)
        {
            // Nodes with zero or negative mass are never moved here.
            if (Mass > 0) //Interpolate the position of the node with the last interpolation
            {
                // Multiplying by the inverse parent world matrix turns a world-space matrix into a
                // local one: with the parent at x=5 and the body at x=7, the local x is 2.
                Matrix4 world = MathTools.Matrix4Invert(Parent.WorldTransform);
                if (Interpolate)
                {
                    // A tween of 0 gives the previous position and 1 the current one; with x going
                    // from 0 to 4, a tween of 0.25 gives x=1.
                    Vector3 translation = Vector3.Lerp(_prevTransform.ExtractTranslation(), _currTransform.ExtractTranslation(), SceneManager.PhysicsTween);
                    // Rotation and translation are rebuilt separately, so any scale in the body
                    // matrices does not reach LocalTransform.
                    Matrix4 rotation = Matrix4.CreateFromQuaternion(Quaternion.Slerp(_prevTransform.ExtractRotation(true), _currTransform.ExtractRotation(true), SceneManager.PhysicsTween));
                    Matrix4 mtxTranslation = Matrix4.CreateTranslation(translation);
                    LocalTransform = rotation * mtxTranslation * world;
                }
                else
                {
                    LocalTransform = _currTransform * world;
                }
            }
        }

        internal override void DebugRender(Material material)
        {
            // The mesh is built once and reused; it reads the native collision, so the body must
            // already exist.
            if (debugMesh == null) GenerateDebugMesh();

            if (debugMesh != null)
            {
                //Prepare the program
                SceneManager.RenderState.StateChange(material, debugMesh);

                //Set model uniform
                material.SetModelUniform(_worldTransform);

                //Draw debug mesh
                debugMesh.Draw();
            }
        }

        private unsafe void GenerateDebugMesh()
        {
            IntPtr collision = NewtonNative.NewtonBodyGetCollision(_bodyInstance);

            debugMesh = new Mesh();
            debugMesh.EnablePositionBuffer();
            debugMesh.PrimitiveType = PrimitiveType.Lines;

            // Gives the static iterator a pointer back to the mesh; the handle is freed straight
            // after, so vertices are only gathered during this call.
            GCHandle gcHandle = GCHandle.Alloc(debugMesh);
            NewtonNative.NewtonCollisionForEachPolygonDo(collision, Matrix4.Identity, OnCollisionIterator, GCHandle.ToIntPtr(gcHandle));
            gcHandle.Free();

            // Buffers are prepared only after all edges have been added.
            debugMesh.PrepareBuffers();
            debugMesh.PrepareVAO();
        }

        private unsafe static void OnCollisionIterator(IntPtr userData, int vertexCount, Vector3* faceArray, int faceId)
        {
            Mesh mesh = (Mesh)GCHandle.FromIntPtr(userData).Target;
            // Emits one line segment per edge, the last one closing the face back to its first
            // vertex. For example, 4 vertices give 4 segments, which adds 8 vertices.
            for (int i = 0; i < vertexCount; i++)
            {
                mesh.PositionBuffer.AddVertex(faceArray[i]);
                mesh.PositionBuffer.AddVertex(faceArray[(i + 1) % vertexCount]);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public bool Disposed { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (_bodyInstance != IntPtr.Zero)
                {
                    // The user-data handle is recovered and freed before the body is destroyed,
                    // because it cannot be read afterwards.
                    GCHandle gcHandle = GCHandle.FromIntPtr(NewtonNative.NewtonBodyGetUserData(_bodyInstance));
                    gcHandle.Free();

                    // Clearing the destructor callback first keeps OnBodyDestroy from running and
                    // freeing the same handle twice.
                    NewtonNative.NewtonBodySetDestructorCallback(_bodyInstance, null);
                    NewtonNative.NewtonDestroyBody(_bodyInstance);
                    _bodyInstance = IntPtr.Zero;
                }
                Disposed = true;
            }
        }

        ~NewtonDynamicBody()
        {
            // The finalizer runs the same native teardown, since the disposing flag does not
            // change what Dispose does.
            Dispose(false);
        }

        /// <summary>
        /// Runs when the native side destroys the body. It frees the user-data handle, clears the
        /// pointer and marks the node disposed, so Dispose will not destroy the body a second time.
        /// </summary>
        private static void OnBodyDestroy(IntPtr bodyInstance)
        {
            GCHandle gcHandle = GCHandle.FromIntPtr(NewtonNative.NewtonBodyGetUserData(bodyInstance));
            NewtonDynamicBody body = (NewtonDynamicBody)gcHandle.Target;
            gcHandle.Free();
            // Clearing the pointer makes later property calls return defaults instead of touching
            // the destroyed body.
            body._bodyInstance = IntPtr.Zero;
            body.Disposed = true;
        }
    }
}
