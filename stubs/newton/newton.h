// Stands in for the internals of the Newton Dynamics library (newton.dll) that its joint library
// (newtonwrapper) reaches into: a Newton world, body and collision kept over Bullet.
#pragma once
#include <btBulletDynamicsCommon.h>
#include <map>

struct M4 { float m[16]; }; // OpenTK Matrix4 / Newton matrix: row vectors, translation in m[12..14]
struct V3 { float x, y, z; };

struct NBody;
typedef void (*ForceCallback)(NBody* body, float timestep, int threadIndex);
typedef void (*TransformCallback)(NBody* body, const M4* matrix, int threadIndex);
typedef void (*DestructorCallback)(NBody* body);

struct NCollision
{
    int refs = 1;
    btCollisionShape* shape = nullptr;
    btTransform offset;
    btVector3 scale{1, 1, 1};
    btAlignedObjectArray<btVector3> outline; // points whose hull gives the faces for NewtonCollisionForEachPolygonDo
};

struct NMaterial
{
    float kineticFriction = 0.5f, elasticity = 0.4f; // Newton's defaults
    int collidable = 1;
};

struct NWorld;

struct NBody
{
    NWorld* world;
    btRigidBody* rb;
    NCollision* collision;
    void* userData = nullptr;
    ForceCallback force = nullptr;
    TransformCallback transform = nullptr;
    DestructorCallback destructor = nullptr;
    btVector3 f{0, 0, 0};
    int group = 0;
};

struct NFilter : btOverlapFilterCallback
{
    NWorld* world;
    bool needBroadphaseCollision(btBroadphaseProxy* p0, btBroadphaseProxy* p1) const override;
};

struct NWorld
{
    btDefaultCollisionConfiguration config;
    btCollisionDispatcher dispatcher{&config};
    btDbvtBroadphase broadphase;
    btSequentialImpulseConstraintSolver solver;
    btDiscreteDynamicsWorld dynamics{&dispatcher, &broadphase, &solver, &config};
    std::map<std::pair<int, int>, NMaterial> materials;
    int groups = 0;
    NFilter filter;
};

inline btTransform ToBullet(const M4& m)
{
    btTransform t;
    t.setFromOpenGLMatrix(m.m); // the same 16 floats: basis columns = Newton rows, origin = fourth row
    return t;
}
