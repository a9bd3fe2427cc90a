// Stands in for the Newton Dynamics physics library (newton.dll): the functions of its C API that
// the demo calls through NewtonNative.cs, handing the work to Bullet. Newton has no world gravity
// (the force callback applies it), so Bullet's gravity is zero; NewtonUpdate is one Bullet step.
#include "newton.h"
#include <LinearMath/btConvexHullComputer.h>
#include <vector>

typedef void (*CollisionIterator)(void* userData, int vertexCount, const float* faceArray, int faceId);

static NMaterial Material(NWorld* w, int a, int b)
{
    auto i = w->materials.find({btMin(a, b), btMax(a, b)});
    return i == w->materials.end() ? NMaterial() : i->second;
}

static NBody* Body(const btCollisionObject* o) { return (NBody*)o->getUserPointer(); }

bool NFilter::needBroadphaseCollision(btBroadphaseProxy* p0, btBroadphaseProxy* p1) const
{
    if (!(p0->m_collisionFilterGroup & p1->m_collisionFilterMask) || !(p1->m_collisionFilterGroup & p0->m_collisionFilterMask))
        return false;
    return Material(world, Body((btCollisionObject*)p0->m_clientObject)->group, Body((btCollisionObject*)p1->m_clientObject)->group).collidable;
}

// Newton's per-pair friction and elasticity on each new contact
static bool ContactAdded(btManifoldPoint& cp, const btCollisionObjectWrapper* a, int, int, const btCollisionObjectWrapper* b, int, int)
{
    NBody* ba = Body(a->getCollisionObject());
    NMaterial m = Material(ba->world, ba->group, Body(b->getCollisionObject())->group);
    cp.m_combinedFriction = m.kineticFriction;
    cp.m_combinedRestitution = m.elasticity;
    return true;
}

static void Ring(NCollision* c, float x, float r)
{
    for (int i = 0; i < 16; i++)
        c->outline.push_back(btVector3(x, r * btCos(SIMD_2_PI * i / 16), r * btSin(SIMD_2_PI * i / 16)));
}

static void Ball(NCollision* c, float x, float r)
{
    for (int k = 0; k <= 8; k++)
        Ring(c, x + r * btCos(SIMD_PI * k / 8), r * btSin(SIMD_PI * k / 8));
}

static NCollision* Collision(const M4& offset)
{
    NCollision* c = new NCollision();
    c->offset = ToBullet(offset);
    return c;
}

static NCollision* Hull(NCollision* c)
{
    c->shape = new btConvexHullShape(&c->outline[0][0], c->outline.size(), sizeof(btVector3));
    return c;
}

static NCollision* Spheres(NCollision* c, int n, const btVector3* centres, const float* radii)
{
    for (int i = 0; i < n; i++)
        Ball(c, centres[i].x(), radii[i]);
    c->shape = new btMultiSphereShape(centres, radii, n);
    return c;
}

static void Release(NCollision* c)
{
    if (--c->refs == 0)
    {
        delete c->shape;
        delete c;
    }
}

extern "C" {

NWorld* NewtonCreate()
{
    NWorld* w = new NWorld();
    w->config.setConvexConvexMultipointIterations(); // whole contact patches from the first touch
    w->dynamics.setGravity(btVector3(0, 0, 0));
    w->filter.world = w;
    w->dynamics.getPairCache()->setOverlapFilterCallback(&w->filter);
    gContactAddedCallback = ContactAdded;
    return w;
}

void NewtonDestroyBody(NBody* b);

void NewtonDestroy(NWorld* w)
{
    while (w->dynamics.getNumConstraints() > 0)
        w->dynamics.removeConstraint(w->dynamics.getConstraint(0));
    while (w->dynamics.getNumCollisionObjects() > 0)
        NewtonDestroyBody(Body(w->dynamics.getCollisionObjectArray()[0]));
    delete w;
}

void NewtonUpdate(NWorld* w, float timestep)
{
    btCollisionObjectArray& objects = w->dynamics.getCollisionObjectArray();
    for (int i = 0; i < objects.size(); i++)
    {
        NBody* b = Body(objects[i]);
        if (b->rb->getInvMass() == 0)
            continue;
        b->f = btVector3(0, 0, 0);
        if (b->force)
            b->force(b, timestep, 0);
        b->rb->applyCentralForce(b->f);
    }
    w->dynamics.stepSimulation(timestep, 0);
    for (int i = 0; i < objects.size(); i++)
    {
        NBody* b = Body(objects[i]);
        if (b->rb->getInvMass() == 0 || !b->rb->isActive() || !b->transform)
            continue;
        M4 m;
        b->rb->getWorldTransform().getOpenGLMatrix(m.m);
        b->transform(b, &m, 0);
    }
}

int NewtonMaterialGetDefaultGroupID(NWorld*) { return 0; }
int NewtonMaterialCreateGroupID(NWorld* w) { return ++w->groups; }

// Bullet has one friction coefficient: the kinetic one
void NewtonMaterialSetDefaultFriction(NWorld* w, int id0, int id1, float, float kineticFriction)
{
    w->materials[{btMin(id0, id1), btMax(id0, id1)}].kineticFriction = kineticFriction;
}

void NewtonMaterialSetDefaultElasticity(NWorld* w, int id0, int id1, float elasticity)
{
    w->materials[{btMin(id0, id1), btMax(id0, id1)}].elasticity = elasticity;
}

void NewtonMaterialSetDefaultCollidable(NWorld* w, int id0, int id1, int state)
{
    w->materials[{btMin(id0, id1), btMax(id0, id1)}].collidable = state;
}

// Bullet's contacts have no softness to set: accepted and left at Bullet's own contact stiffness.
void NewtonMaterialSetDefaultSoftness(NWorld*, int, int, float) {}

// Shapes: Newton's round shapes lie along their local X axis.
NCollision* NewtonCreateBox(NWorld*, float dx, float dy, float dz, int, M4 offset)
{
    NCollision* c = Collision(offset);
    for (int i = 0; i < 8; i++)
        c->outline.push_back(btVector3(i & 1 ? dx : -dx, i & 2 ? dy : -dy, i & 4 ? dz : -dz) * 0.5f);
    c->shape = new btBoxShape(btVector3(dx, dy, dz) * 0.5f);
    return c;
}

NCollision* NewtonCreateSphere(NWorld*, float radius, int, M4 offset)
{
    btVector3 centre(0, 0, 0);
    return Spheres(Collision(offset), 1, &centre, &radius);
}

// radius0 and radius1 at the two ends, height between the two sphere centres
NCollision* NewtonCreateCapsule(NWorld*, float radius0, float radius1, float height, int, M4 offset)
{
    btVector3 centres[2] = {btVector3(-height / 2, 0, 0), btVector3(height / 2, 0, 0)};
    float radii[2] = {radius0, radius1};
    return Spheres(Collision(offset), 2, centres, radii);
}

NCollision* NewtonCreateCone(NWorld*, float radius, float height, int, M4 offset)
{
    NCollision* c = Collision(offset);
    Ring(c, -height / 2, radius);
    c->outline.push_back(btVector3(height / 2, 0, 0));
    return Hull(c);
}

NCollision* NewtonCreateCylinder(NWorld*, float radius0, float radius1, float height, int, M4 offset)
{
    NCollision* c = Collision(offset);
    Ring(c, -height / 2, radius0);
    Ring(c, height / 2, radius1);
    return Hull(c);
}

// a disc of the radius, its rim rounded by half the height
NCollision* NewtonCreateChamferCylinder(NWorld*, float radius, float height, int, M4 offset)
{
    NCollision* c = Collision(offset);
    Ring(c, 0, radius);
    btConvexHullShape* disc = new btConvexHullShape(&c->outline[0][0], c->outline.size(), sizeof(btVector3));
    disc->setMargin(height / 2);
    c->shape = disc;
    c->outline.clear();
    for (int k = 0; k <= 8; k++)
        Ring(c, height / 2 * btSin(SIMD_PI * k / 8 - SIMD_HALF_PI), radius + height / 2 * btCos(SIMD_PI * k / 8 - SIMD_HALF_PI));
    return c;
}

NCollision* NewtonCreateConvexHull(NWorld*, int count, const V3* vertices, int stride, float, int, M4 offset)
{
    NCollision* c = Collision(offset);
    for (int i = 0; i < count; i++)
    {
        const V3* v = (const V3*)((const char*)vertices + i * stride);
        c->outline.push_back(btVector3(v->x, v->y, v->z));
    }
    return Hull(c);
}

void NewtonDestroyCollision(NCollision* c) { Release(c); }

void NewtonCollisionSetScale(NCollision* c, float x, float y, float z)
{
    c->scale = btVector3(x, y, z);
    c->shape->setLocalScaling(c->scale);
}

// Each face of the shape (scaled, then placed by its offset and by matrix), as a loop of vertices.
void NewtonCollisionForEachPolygonDo(NCollision* c, M4 matrix, CollisionIterator callback, void* userData)
{
    btTransform t = ToBullet(matrix) * c->offset;
    btAlignedObjectArray<btVector3> points;
    for (int i = 0; i < c->outline.size(); i++)
        points.push_back(t * (c->outline[i] * c->scale));
    btConvexHullComputer hull;
    hull.compute(&points[0][0], sizeof(btVector3), points.size(), 0, 0);
    for (int f = 0; f < hull.faces.size(); f++)
    {
        std::vector<float> face;
        const btConvexHullComputer::Edge* start = &hull.edges[hull.faces[f]];
        const btConvexHullComputer::Edge* e = start;
        do
        {
            const btVector3& v = hull.vertices[e->getSourceVertex()];
            face.insert(face.end(), {v.x(), v.y(), v.z()});
            e = e->getNextEdgeOfFace();
        } while (e != start);
        callback(userData, face.size() / 3, face.data(), 0);
    }
}

// The body holds its own reference to the collision, so the caller may destroy its handle.
NBody* NewtonCreateDynamicBody(NWorld* w, NCollision* c, M4 matrix)
{
    btCompoundShape* shape = new btCompoundShape();
    shape->addChildShape(c->offset, c->shape);
    c->refs++;
    NBody* b = new NBody{w, new btRigidBody(0, nullptr, shape), c};
    b->rb->setWorldTransform(ToBullet(matrix));
    b->rb->setUserPointer(b);
    b->rb->setCollisionFlags(b->rb->getCollisionFlags() | btCollisionObject::CF_CUSTOM_MATERIAL_CALLBACK);
    w->dynamics.addRigidBody(b->rb);
    return b;
}

void NewtonDestroyBody(NBody* b)
{
    if (b->destructor)
        b->destructor(b);
    while (b->rb->getNumConstraintRefs() > 0)
        b->world->dynamics.removeConstraint(b->rb->getConstraintRef(0));
    b->world->dynamics.removeRigidBody(b->rb);
    delete b->rb->getCollisionShape();
    delete b->rb;
    Release(b->collision);
    delete b;
}

// mass 0 makes the body static; the inertia is the shape's about the body's origin
void NewtonBodySetMassProperties(NBody* b, float mass, NCollision* c)
{
    btVector3 inertia(0, 0, 0);
    if (mass > 0)
        c->shape->calculateLocalInertia(mass, inertia);
    b->world->dynamics.removeRigidBody(b->rb);
    b->rb->setMassProps(mass, inertia);
    b->rb->updateInertiaTensor();
    b->world->dynamics.addRigidBody(b->rb);
    b->rb->activate(true); // Bullet adds a body that was static asleep
}

void NewtonBodySetForceAndTorqueCallback(NBody* b, ForceCallback cb) { b->force = cb; }
void NewtonBodySetTransformCallback(NBody* b, TransformCallback cb) { b->transform = cb; }
void NewtonBodySetDestructorCallback(NBody* b, DestructorCallback cb) { b->destructor = cb; }
void NewtonBodySetUserData(NBody* b, void* userData) { b->userData = userData; }
void* NewtonBodyGetUserData(NBody* b) { return b->userData; }
NCollision* NewtonBodyGetCollision(NBody* b) { return b->collision; }
void NewtonBodySetMaterialGroupID(NBody* b, int id) { b->group = id; }

void NewtonBodySetForce(NBody* b, V3 f) { b->f = btVector3(f.x, f.y, f.z); }

void NewtonBodyGetMatrix(NBody* b, M4* m) { b->rb->getWorldTransform().getOpenGLMatrix(m->m); }

void NewtonBodySetMatrix(NBody* b, M4 m)
{
    b->rb->setWorldTransform(ToBullet(m));
    b->rb->setInterpolationWorldTransform(b->rb->getWorldTransform());
    b->rb->activate(true);
}

void NewtonBodySetVelocity(NBody* b, V3 v)
{
    b->rb->setLinearVelocity(btVector3(v.x, v.y, v.z));
    b->rb->activate(true);
}

void NewtonBodySetOmega(NBody* b, V3 v)
{
    b->rb->setAngularVelocity(btVector3(v.x, v.y, v.z));
    b->rb->activate(true);
}

void NewtonBodyGetVelocity(NBody* b, V3* v)
{
    const btVector3& u = b->rb->getLinearVelocity();
    *v = {u.x(), u.y(), u.z()};
}

void NewtonBodyGetOmega(NBody* b, V3* v)
{
    const btVector3& u = b->rb->getAngularVelocity();
    *v = {u.x(), u.y(), u.z()};
}

// state 0 wakes the body, any other value puts it to sleep
void NewtonBodySetSleepState(NBody* b, int state)
{
    if (state)
        b->rb->setActivationState(ISLAND_SLEEPING);
    else
        b->rb->activate(true);
}

}
