// Stands in for the native half of the NorreLor engine (NorreLorNative.dll, declared in
// NorreLor/src/Native.cs): its Newton physics world, bodies and collision shapes, handed to
// Bullet (libbullet-dev).
#include "NorreLorNative.h"
#include <btBulletDynamicsCommon.h>

struct Body;

struct World
{
    btDefaultCollisionConfiguration config;
    btCollisionDispatcher dispatcher{&config};
    btDbvtBroadphase broadphase;
    btSequentialImpulseConstraintSolver solver;
    btDiscreteDynamicsWorld world{&dispatcher, &broadphase, &solver, &config};
    void* managed = nullptr;
    void (*onBodyDestroyed)(Body*) = nullptr;
    float timeScale = 1;
    bool interpolate = true;
    std::set<Body*> bodies;
};

// A shape's description; each body builds its own Bullet shape from it, so the collision can be
// destroyed while the body lives on.
struct Collision
{
    bool box;
    btVector3 size;
    float radius;
    btTransform offset;
};

struct Body
{
    World* world;
    std::unique_ptr<btCollisionShape> child;
    btCompoundShape shape;
    btDefaultMotionState motion;
    std::unique_ptr<btRigidBody> rigid;
    void* managed = nullptr;
    Node* node = nullptr;
};

API World* NewtonWorld_Create() { return new World(); }
API void NewtonWorld_SetManagedInstance(World* w, void* handle) { w->managed = handle; }
API void* NewtonWorld_GetManagedInstance(World* w) { return w->managed; }
API void NewtonWorld_SetOnBodyDestroyedCallback(World* w, void (*cb)(Body*)) { w->onBodyDestroyed = cb; }
API void NewtonWorld_SetGravity(World* w, Vec3* g) { w->world.setGravity(bt(g)); }
API void NewtonWorld_SetTimeScale(World* w, float timeScale) { w->timeScale = timeScale; }
API void NewtonWorld_SetInterpolation(World* w, bool enabled) { w->interpolate = enabled; }

// Steps by timestep times the time scale, in fixed 1/60 s substeps.
API void NewtonWorld_Update(World* w, float timestep) { w->world.stepSimulation(timestep * w->timeScale, 10, 1.0f / 60); }

API void NewtonWorld_InvalidateCache(World* w)
{
    for (Body* b : w->bodies)
        w->broadphase.getOverlappingPairCache()->cleanProxyFromPairs(b->rigid->getBroadphaseHandle(), &w->dispatcher);
    w->solver.reset();
}

static Collision* NewCollision(bool box, btVector3 size, float radius, const float* offsetMatrix)
{
    Collision* c = new Collision{box, size, radius};
    c->offset.setFromOpenGLMatrix(offsetMatrix);
    return c;
}

// The box's full extents, as Newton takes them.
API Collision* NewtonWorld_CreateBox(World*, float dx, float dy, float dz, int, const float* offsetMatrix)
{
    return NewCollision(true, btVector3(dx, dy, dz), 0, offsetMatrix);
}
API Collision* NewtonWorld_CreateSphere(World*, float radius, int, const float* offsetMatrix)
{
    return NewCollision(false, btVector3(0, 0, 0), radius, offsetMatrix);
}
API void NewtonWorld_DestroyCollision(Collision* c) { delete c; }

// A body starts static (mass 0) at the given matrix, until SetMassProperties gives it a mass.
API Body* NewtonWorld_CreateDynamicBody(World* w, Collision* c, const float* matrix)
{
    Body* b = new Body();
    b->world = w;
    b->child.reset(c->box ? (btCollisionShape*)new btBoxShape(c->size / 2) : new btSphereShape(c->radius));
    b->shape.addChildShape(c->offset, b->child.get());
    btTransform start;
    start.setFromOpenGLMatrix(matrix);
    b->motion.setWorldTransform(start);
    b->rigid.reset(new btRigidBody(0, &b->motion, &b->shape));
    w->world.addRigidBody(b->rigid.get());
    w->bodies.insert(b);
    return b;
}

API void NewtonBody_SetMassProperties(Body* b, float mass, Collision*)
{
    btVector3 inertia(0, 0, 0);
    if (mass > 0)
        b->shape.calculateLocalInertia(mass, inertia);
    // Re-added so that the world files it as static or dynamic anew and gives it gravity.
    b->world->world.removeRigidBody(b->rigid.get());
    b->rigid->setMassProps(mass, inertia);
    b->rigid->updateInertiaTensor();
    b->world->world.addRigidBody(b->rigid.get());
    b->rigid->activate(true);
}

// Calls the body-destroyed callback, then frees the body.
API void NewtonWorld_DestroyBody(Body* b)
{
    World* w = b->world;
    if (w->onBodyDestroyed)
        w->onBodyDestroyed(b);
    w->world.removeRigidBody(b->rigid.get());
    w->bodies.erase(b);
    delete b;
}

API void NewtonWorld_Destroy(World* w)
{
    while (!w->bodies.empty())
        NewtonWorld_DestroyBody(*w->bodies.begin());
    delete w;
}

API void NewtonBody_SetManagedInstance(Body* b, void* handle) { b->managed = handle; }
API void* NewtonBody_GetManagedInstance(Body* b) { return b->managed; }
API void NewtonBody_SetSceneNode(Body* b, Node* node) { b->node = node; }

// The interpolated pose between the last two substeps when interpolation is on.
API void NewtonBody_GetPositionAndRotation(Body* b, Vec3* position, Quat* rotation)
{
    btTransform t = b->rigid->getWorldTransform();
    if (b->world->interpolate)
        b->motion.getWorldTransform(t);
    put(position, t.getOrigin());
    put(rotation, t.getRotation());
}
