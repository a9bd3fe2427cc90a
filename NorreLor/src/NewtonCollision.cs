/*
 * Describes collision shapes as scene nodes that each turn their parameters into a native Newton
 * collider on request. Each concrete shape keeps its dimensions and a local OffsetMatrix in
 * settable properties with defaults. CreateCollider passes the current values, together with the
 * world's native instance, to the matching NewtonNative constructor and returns the native handle.
 * The values are read at call time, so later property changes affect only colliders created
 * afterwards.
 */
using System;
using System.Linq;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL4;

namespace NorreLor
{
    /// <summary>
    /// Subclasses implement CreateCollider; the returned handle goes back to the caller, and no
    /// shape keeps it.
    /// </summary>
    public abstract class NewtonCollision : Node
    {
        /// <summary>
        /// Each call invokes the native create function again rather than reusing an earlier
        /// collider.
        /// </summary>
        internal abstract IntPtr CreateCollider(NewtonWorld world);
    }

    public class NewtonBox : NewtonCollision  
    {
        /// <summary>
        /// Passed as the X, Y and Z dimensions in that order; defaults to 1 on each axis.
        /// </summary>
        public Vector3 Size { get; set; } = Vector3.One;
        
        /// <summary>
        /// The default, identity, applies no offset.
        /// </summary>
        public Matrix4 OffsetMatrix { get; set; } = Matrix4.Identity;

        public NewtonBox() { }

        /// <summary>
        /// Only Size changes; OffsetMatrix keeps its identity default.
        /// </summary>
        public NewtonBox(Vector3 size) 
        {
            Size = size;
        }

        public NewtonBox(Vector3 size, Matrix4 offsetMatrix) 
        {
            Size = size;
            OffsetMatrix = offsetMatrix;
        }

        internal override IntPtr CreateCollider(NewtonWorld world)
        {
            // The literal 0 before the offset matrix is the same for every shape in this file.
            // Matrix4 is a struct, so the current matrix is copied into the call.
            return NewtonNative.NewtonCreateBox(world._worldInstance, Size.X, Size.Y, Size.Z, 0, OffsetMatrix);
        }        

    }

    public class NewtonSphere : NewtonCollision
    {
        /// <summary>
        /// A default radius of 0.5 gives a diameter of 1, the same extent as the default box.
        /// </summary>
        public float Radius { get; set; } = 0.5f;

        public Matrix4 OffsetMatrix { get; set; } = Matrix4.Identity;

        public NewtonSphere() { }

        public NewtonSphere(float radius)
        {
            Radius = radius;
        }

        public NewtonSphere(float radius, Matrix4 offsetMatrix)
        {
            Radius = radius;
            OffsetMatrix = offsetMatrix;

        }

        internal override IntPtr CreateCollider(NewtonWorld world)
        {
            return NewtonNative.NewtonCreateSphere(world._worldInstance, Radius, 0, OffsetMatrix);
        }
    }

    public class NewtonCone : NewtonCollision
    {
        public float Radius { get; set; } = 0.5f;
        /// <summary>
        /// With the default radius of 0.5 and height of 1, the cone fits inside the default unit
        /// box.
        /// </summary>
        public float Height { get; set; } = 1f;

        public Matrix4 OffsetMatrix { get; set; } = Matrix4.Identity;

        public NewtonCone() { }

        public NewtonCone(float radius, float height)
        {
            Radius = radius;
            Height = height;
        }

        public NewtonCone(float radius, float height, Matrix4 offsetMatrix)
        {
            Radius = radius;
            Height = height;
            OffsetMatrix = offsetMatrix;
        }

        internal override IntPtr CreateCollider(NewtonWorld world)
        {
            return NewtonNative.NewtonCreateCone(world._worldInstance, Radius, Height, 0, OffsetMatrix);
        }
    }

    public class NewtonCylinder : NewtonCollision
    {
        /// <summary>
        /// Passed in the order Radius0, Radius1, Height; both radii default to 0.5.
        /// </summary>
        public float Radius0 { get; set; } = 0.5f;
        public float Radius1 { get; set; } = 0.5f;
        public float Height { get; set; } = 1f;

        public Matrix4 OffsetMatrix { get; set; } = Matrix4.Identity;

        public NewtonCylinder() { }

        public NewtonCylinder(float radius0, float radius1, float height)
        {
            Radius0 = radius0;
            Radius1 = radius1;
            Height = height;
        }

        public NewtonCylinder(float radius0, float radius1, float height, Matrix4 offsetMatrix)
        {
            Radius0 = radius0;
            Radius1 = radius1;
            Height = height;
            OffsetMatrix = offsetMatrix;
        }

        internal override IntPtr CreateCollider(NewtonWorld world)
        {
            return NewtonNative.NewtonCreateCylinder(world._worldInstance, Radius0, Radius1, Height, 0, OffsetMatrix);
        }
    }

    public class NewtonCapsule : NewtonCollision    
    {
        /// <summary>
        /// Same parameter order and defaults as NewtonCylinder.
        /// </summary>
        public float Radius0 { get; set; } = 0.5f;
        public float Radius1 { get; set; } = 0.5f;
        public float Height { get; set; } = 1f;

        public Matrix4 OffsetMatrix { get; set; } = Matrix4.Identity;

        public NewtonCapsule() { }

        public NewtonCapsule(float radius0, float radius1, float height)
        {
            Radius0 = radius0;
            Radius1 = radius1;
            Height = height;
        }

        public NewtonCapsule(float radius0, float radius1, float height, Matrix4 offsetMatrix)
        {
            Radius0 = radius0;
            Radius1 = radius1;
            Height = height;
            OffsetMatrix = offsetMatrix;
        }

        internal override IntPtr CreateCollider(NewtonWorld world)
        {
            return NewtonNative.NewtonCreateCapsule(world._worldInstance, Radius0, Radius1, Height, 0, OffsetMatrix);
        }

    }

    public class NewtonChamferCylinder : NewtonCollision
    {
        public float Radius { get; set; } = 0.5f;
        /// <summary>
        /// The default height of 0.25 is smaller than the default radius of 0.5.
        /// </summary>
        public float Height { get; set; } = 0.25f;

        public Matrix4 OffsetMatrix { get; set; } = Matrix4.Identity;

        public NewtonChamferCylinder() { }

        public NewtonChamferCylinder(float radius, float height)
        {
            Radius = radius;
            Height = height;
        }

        public NewtonChamferCylinder(float radius, float height, Matrix4 offsetMatrix)
        {
            Radius = radius;
            Height = height;
            OffsetMatrix = offsetMatrix;
        }

        internal override IntPtr CreateCollider(NewtonWorld world)
        {
            return NewtonNative.NewtonCreateChamferCylinder(world._worldInstance, Radius, Height, 0, OffsetMatrix);
        }
    }

    public class NewtonConvexHull : NewtonCollision
    {
        /// <summary>
        /// Has no default, and CreateCollider reads Mesh.PositionBuffer, so a hull built with the
        /// tolerance-only constructor throws NullReferenceException unless Mesh is set first.
        /// </summary>
        public Mesh Mesh { get; set; }
        /// <summary>
        /// Passed to native code unchanged; defaults to 0.01 in every constructor.
        /// </summary>
        public float Tolerance { get; set; } = 0.01f;

        public Matrix4 OffsetMatrix { get; set; } = Matrix4.Identity;

        public NewtonConvexHull(float tolerance = 0.01f)
        {
            Tolerance = tolerance;
        }

        public NewtonConvexHull(Mesh mesh, float tolerance = 0.01f)
        {
            Mesh = mesh;
            Tolerance = tolerance;
        }

        public NewtonConvexHull(Mesh mesh, Matrix4 offsetMatrix, float tolerance = 0.01f)
        {
            Mesh = mesh;
            OffsetMatrix = offsetMatrix;
            Tolerance = tolerance;
        }

        internal override IntPtr CreateCollider(NewtonWorld world)
        {
            // fixed pins the vertex array so the garbage collector cannot move it while native
            // code reads it. The pointer is valid only inside the block, so the native call must
            // stay in it. An empty Vertices array throws IndexOutOfRangeException at element 0.
            unsafe
            {
                fixed (Vector3* ptr = &Mesh.PositionBuffer.Vertices[0])
                {
                    // A stride of 3 * sizeof(float) = 12 bytes tells native code that each vertex
                    // is one packed Vector3; the vertex count comes from PositionBuffer.Count.
                    return NewtonNative.NewtonCreateConvexHull(world._worldInstance, Mesh.PositionBuffer.Count, ptr, 3 * sizeof(float), Tolerance, 0, OffsetMatrix);
                }
            }
        }
    }
}
