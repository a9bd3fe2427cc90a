/*
 * Owns one native Newton world and turns physics steps into node transforms. Material names map to
 * Newton group IDs, starting with the world's default group under "Default", and
 * SetMaterialInteraction sets the contact rules for a pair of named groups. PhysicsUpdate advances
 * the world; during the step Newton calls the two static callbacks, which find the managed
 * NewtonDynamicBody through the GCHandle stored as the body's user data, then apply gravity and
 * store the new matrix.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using OpenTK;

namespace NorreLor
{
    /// <summary>
    /// The Newton world as a scene node: material groups by name, and the callbacks that every
    /// NewtonDynamicBody hands to its native body.
    /// </summary>
    public class NewtonWorld : Node
    {
        internal IntPtr _worldInstance;
        internal Dictionary<string, int> _materials = new Dictionary<string, int>();

        // Fields keep the delegates alive while native bodies hold pointers to them.
        internal NewtonNative.OnApplyForceAndTorque onApplyForceAndTorqueCB;
        internal NewtonNative.OnTransform onTransformCB;

        public NewtonWorld()
        {
            _worldInstance = NewtonNative.NewtonCreate();
            _materials.Add("Default", NewtonNative.NewtonMaterialGetDefaultGroupID(_worldInstance));

            unsafe
            {
                onApplyForceAndTorqueCB = OnApplyForceAndTorque;
                onTransformCB = OnTransform;
            }
        }

        public void CreateMaterial(string name)
        {
            // Add throws on a name already present, Default included.
            _materials.Add(name, NewtonNative.NewtonMaterialCreateGroupID(_worldInstance));
        }

        public void SetMaterialInteraction(string material0, string material1, float friction, float elasticity, float softness, bool collidable)
        {
            // Unknown names throw KeyNotFoundException before any native call.
            int id0 = _materials[material0];
            int id1 = _materials[material1];
            // The one friction value serves as both the static and the kinetic coefficient.
            NewtonNative.NewtonMaterialSetDefaultFriction(_worldInstance, id0, id1, friction, friction);
            NewtonNative.NewtonMaterialSetDefaultElasticity(_worldInstance, id0, id1, elasticity);
            NewtonNative.NewtonMaterialSetDefaultSoftness(_worldInstance, id0, id1, softness);
            NewtonNative.NewtonMaterialSetDefaultCollidable(_worldInstance, id0, id1, collidable ? 1 : 0);
        }

        public void PhysicsUpdate(float dt)
        {
            NewtonNative.NewtonUpdate(_worldInstance, dt);
        }

        private static NewtonDynamicBody GetBody(IntPtr body)
        {
            // The user data must be a GCHandle to a NewtonDynamicBody; Target resolves it without
            // freeing it.
            return (NewtonDynamicBody)GCHandle.FromIntPtr(NewtonNative.NewtonBodyGetUserData(body)).Target;
        }

        private static void OnApplyForceAndTorque(IntPtr body, float timestep, int threadIndex)
        {
            // Weight only: a mass of 2 gives a force of -19.62 along Y each step.
            NewtonNative.NewtonBodySetForce(body, new Vector3(0, -9.81f * GetBody(body).Mass, 0));
        }

        private static unsafe void OnTransform(IntPtr body, Matrix4* matrix, int threadIndex)
        {
            NewtonDynamicBody node = GetBody(body);
            // The previous step's matrix is kept beside the new one.
            node._prevTransform = node._currTransform;
            node._currTransform = *matrix;
        }
    }
}
