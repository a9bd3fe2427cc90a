// Stands in for the native half of the NorreLor engine (NorreLorNative.dll, declared in
// NorreLor/src/Native.cs): the renderer's scene graph with Ogre's transform rules, its movable
// objects (items, cameras, manual objects), ray scene queries and per-triangle mesh raycasts.
// Nothing here is drawn.
#include "NorreLorNative.h"
#include <LinearMath/btMatrix3x3.h>
#include <algorithm>
#include <cmath>
#include <cstring>

enum { TS_LOCAL, TS_PARENT, TS_WORLD };

Node* NewNode()
{
    static unsigned nextId = 1;
    Node* node = new Node();
    node->id = nextId++;
    return node;
}

static void Detach(Node* child)
{
    if (child->parent)
    {
        auto& c = child->parent->children;
        c.erase(std::find(c.begin(), c.end(), child));
        child->parent = nullptr;
    }
}

API Node* SceneMgr_GetRootNode(SceneManager* sm) { return sm->root; }

API void SceneMgr_DestroySceneNode(SceneManager*, Node* node)
{
    Detach(node);
    for (Node* child : node->children)
        child->parent = nullptr;
    for (MovableObject* mo : node->objects)
        mo->node = nullptr;
    delete node;
}

API unsigned SceneNode_GetID(Node* n) { return n->id; }
API void SceneNode_SetName(Node* n, const char* name) { n->name = name ? name : ""; }
API void SceneNode_SetManagedInstance(Node* n, void* instance) { n->managed = instance; }
API void* SceneNode_GetManagedInstance(Node* n) { return n->managed; }

API void SceneNode_AddChild(Node* n, Node* child)
{
    Detach(child);
    child->parent = n;
    n->children.push_back(child);
}

API void SceneNode_RemoveChild(Node* n, Node* child)
{
    if (child->parent == n)
        Detach(child);
}

API Node* SceneNode_CreateChildSceneNode(void*, Node* n)
{
    Node* child = NewNode();
    SceneNode_AddChild(n, child);
    return child;
}

API void SceneNode_AttachObject(Node* n, MovableObject* mo)
{
    mo->node = n;
    n->objects.push_back(mo);
}

static void DetachObject(MovableObject* mo)
{
    if (mo->node)
    {
        auto& o = mo->node->objects;
        o.erase(std::find(o.begin(), o.end(), mo));
        mo->node = nullptr;
    }
}

API void SceneNode_SetPosition(Node* n, Vec3* p) { n->position = bt(p); }
API void SceneNode_GetPosition(Node* n, Vec3* p) { put(p, n->position); }
API void SceneNode_SetOrientation(Node* n, Quat* q) { n->orientation = bt(q).normalized(); }
API void SceneNode_GetOrientation(Node* n, Quat* q) { put(q, n->orientation); }
API void SceneNode_SetScale(Node* n, Vec3* s) { n->scale = bt(s); }
API void SceneNode_GetScale(Node* n, Vec3* s) { put(s, n->scale); }

// World transforms are derived from the parents on every read, so the plain and the Update
// variants give the same, current value.
API void SceneNode_GetWorldPosition(Node* n, Vec3* p) { put(p, n->worldPosition()); }
API void SceneNode_GetWorldPositionUpdate(Node* n, Vec3* p) { put(p, n->worldPosition()); }
API void SceneNode_GetWorldOrientation(Node* n, Quat* q) { put(q, n->worldOrientation()); }
API void SceneNode_GetWorldOrientationUpdate(Node* n, Quat* q) { put(q, n->worldOrientation()); }
API void SceneNode_GetWorldScale(Node* n, Vec3* s) { put(s, n->worldScale()); }
API void SceneNode_GetWorldScaleUpdate(Node* n, Vec3* s) { put(s, n->worldScale()); }
API void SceneNode_UpdateTransform(Node*) {}

API void SceneNode_SetWorldPosition(Node* n, Vec3* p)
{
    n->position = n->parent ? quatRotate(n->parent->worldOrientation().inverse(), bt(p) - n->parent->worldPosition()) / n->parent->worldScale()
                            : bt(p);
}

API void SceneNode_SetWorldOrientation(Node* n, Quat* q)
{
    n->orientation = n->parent ? n->parent->worldOrientation().inverse() * bt(q) : bt(q);
    n->orientation.normalize();
}

API void SceneNode_GetAllChildPositions(Node* n, Vec3* positions)
{
    for (size_t i = 0; i < n->children.size(); i++)
        put(positions + i, n->children[i]->position);
}

API void SceneNode_Translate(Node* n, Vec3* v, int ts)
{
    btVector3 d = bt(v);
    if (ts == TS_LOCAL)
        n->position += quatRotate(n->orientation, d);
    else if (ts == TS_WORLD && n->parent)
        n->position += quatRotate(n->parent->worldOrientation().inverse(), d) / n->parent->worldScale();
    else
        n->position += d;
}

static void Rotate(Node* n, const btVector3& axis, float angle, int ts)
{
    btQuaternion q(axis, angle);
    if (ts == TS_LOCAL)
        n->orientation = n->orientation * q;
    else if (ts == TS_PARENT)
        n->orientation = q * n->orientation;
    else
    {
        btQuaternion world = n->worldOrientation();
        n->orientation = n->orientation * world.inverse() * q * world;
    }
    n->orientation.normalize();
}

API void SceneNode_Yaw(Node* n, float angle, int ts) { Rotate(n, btVector3(0, 1, 0), angle, ts); }
API void SceneNode_Pitch(Node* n, float angle, int ts) { Rotate(n, btVector3(1, 0, 0), angle, ts); }
API void SceneNode_Roll(Node* n, float angle, int ts) { Rotate(n, btVector3(0, 0, 1), angle, ts); }

// Turns the node so that its -Z axis points at the target, keeping +Y up (a fixed yaw axis).
API void SceneNode_LookAt(Node* n, Vec3* target, int ts)
{
    btVector3 dir;
    if (ts == TS_WORLD)
        dir = bt(target) - n->worldPosition();
    else if (ts == TS_PARENT)
        dir = n->parent ? quatRotate(n->parent->worldOrientation(), bt(target) - n->position) : bt(target) - n->position;
    else
        dir = quatRotate(n->worldOrientation(), bt(target));
    btVector3 z = -dir.normalized();
    btVector3 x = btVector3(0, 1, 0).cross(z).normalized();
    btVector3 y = z.cross(x);
    btMatrix3x3 axes(x.x(), y.x(), z.x(), x.y(), y.y(), z.y(), x.z(), y.z(), z.z());
    btQuaternion q;
    axes.getRotation(q);
    Quat world;
    put(&world, q);
    SceneNode_SetWorldOrientation(n, &world);
}

// Movable objects.
API void* MovableObject_GetManagedInstance(MovableObject* mo) { return mo->managed; }
API void MovableObject_SetManagedInstance(MovableObject* mo, void* instance) { mo->managed = instance; }
API void MovableObject_SetCastShadows(MovableObject* mo, bool enabled) { mo->castShadows = enabled; }
API void MovableObject_AddVisibilityFlags(MovableObject* mo, unsigned flags) { mo->visibilityFlags |= flags; }
API void MovableObject_RemoveVisibilityFlags(MovableObject* mo, unsigned flags) { mo->visibilityFlags &= ~flags; }
API unsigned MovableObject_GetVisibilityFlags(MovableObject* mo) { return mo->visibilityFlags; }

API Item* SceneMgr_CreateItem(Engine* e, SceneManager* sm, const char* mesh)
{
    std::shared_ptr<Mesh> m = FindMesh(e, mesh);
    if (!m)
    {
        SetError(e, std::string("Mesh not found: ") + mesh);
        return nullptr;
    }
    Item* item = new Item();
    item->mesh = m;
    sm->items.insert(item);
    return item;
}

API void SceneMgr_DestroyItem(SceneManager* sm, Item* item)
{
    DetachObject(item);
    sm->items.erase(item);
    delete item;
}

API void Item_SetMaterial(Item* item, const char* material) { item->material = material ? material : ""; }
API void Item_SetCustomParameter(Item* item, int index, const float* value) { item->customParameters[index].assign(value, value + 4); }

API Camera* SceneMgr_CreateCamera(Engine* e, SceneManager*, const char* name)
{
    Camera* cam = new Camera();
    cam->engine = e;
    cam->name = name;
    return cam;
}

API void SceneMgr_DestroyCamera(SceneManager*, Camera* cam)
{
    DetachObject(cam);
    delete cam;
}

// The ray from the camera through (x, y), both 0..1 from the window's top left, with a 45 degree
// vertical field of view and the window's aspect ratio.
API void Camera_GetViewportRay(Camera* cam, float x, float y, Ray* ray)
{
    float t = tanf(SIMD_PI / 8);
    float aspect = (float)WindowWidth(cam->engine) / WindowHeight(cam->engine);
    btVector3 dir((2 * x - 1) * t * aspect, (1 - 2 * y) * t, -1);
    btVector3 pos(0, 0, 0);
    if (cam->node)
    {
        dir = quatRotate(cam->node->worldOrientation(), dir);
        pos = cam->node->worldPosition();
    }
    put(&ray->pos, pos);
    put(&ray->dir, dir.normalized());
}

// Manual objects record their sections: vertices with their attributes, and indices.
struct ManualObject : MovableObject
{
    struct Vertex { float position[3], normal[3], color[4], tangent[3], uv[2]; };
    struct Section
    {
        std::string material;
        int operation;
        std::vector<Vertex> vertices;
        std::vector<unsigned> indices;
    };
    std::vector<Section> sections;
    bool open = false;
};

API ManualObject* SceneMgr_CreateManualObject(Engine*, SceneManager*) { return new ManualObject(); }
API void SceneMgr_DestroyManualObject(SceneManager*, ManualObject* mo)
{
    DetachObject(mo);
    delete mo;
}
API void ManualObject_Begin(ManualObject* mo, const char* material, int operation)
{
    mo->sections.push_back({material ? material : "", operation});
    mo->open = true;
}
API void ManualObject_NewPosition(ManualObject* mo, float* p)
{
    ManualObject::Vertex v{};
    memcpy(v.position, p, sizeof v.position);
    mo->sections.back().vertices.push_back(v);
}
API void ManualObject_SetNormal(ManualObject* mo, float* n) { memcpy(mo->sections.back().vertices.back().normal, n, 3 * sizeof(float)); }
API void ManualObject_SetColor(ManualObject* mo, float* c) { memcpy(mo->sections.back().vertices.back().color, c, 4 * sizeof(float)); }
API void ManualObject_SetTangent(ManualObject* mo, float* t) { memcpy(mo->sections.back().vertices.back().tangent, t, 3 * sizeof(float)); }
API void ManualObject_AddTextureCoord(ManualObject* mo, float* uv) { memcpy(mo->sections.back().vertices.back().uv, uv, 2 * sizeof(float)); }
API void ManualObject_AddLine(ManualObject* mo, unsigned a, unsigned b) { mo->sections.back().indices.insert(mo->sections.back().indices.end(), {a, b}); }
API void ManualObject_AddTriangle(ManualObject* mo, unsigned a, unsigned b, unsigned c)
{
    mo->sections.back().indices.insert(mo->sections.back().indices.end(), {a, b, c});
}
API void ManualObject_AddQuad(ManualObject* mo, unsigned a, unsigned b, unsigned c, unsigned d)
{
    mo->sections.back().indices.insert(mo->sections.back().indices.end(), {a, b, c, c, d, a});
}
API void ManualObject_End(ManualObject* mo) { mo->open = false; }

// Ray scene queries: the attached items whose world bounding box the ray meets, nearest first.
struct QueryEntry
{
    float distance;
    void* movableObject;
    void* worldFragment;
};

struct RayQuery
{
    SceneManager* sm;
    Ray ray;
    std::vector<QueryEntry> result;
};

API RayQuery* SceneMgr_CreateRayQuery(SceneManager* sm, Ray ray) { return new RayQuery{sm, ray}; }
API void SceneMgr_DestroyRayQuery(SceneManager*, RayQuery* q) { delete q; }

// The distance along the ray to where it enters the box, or -1 when it misses.
static float RayBox(const btVector3& o, const btVector3& d, const btVector3& min, const btVector3& max)
{
    float tmin = 0, tmax = SIMD_INFINITY;
    for (int i = 0; i < 3; i++)
    {
        if (fabsf(d[i]) < 1e-9f)
        {
            if (o[i] < min[i] || o[i] > max[i])
                return -1;
            continue;
        }
        float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
        tmin = std::max(tmin, std::min(t1, t2));
        tmax = std::min(tmax, std::max(t1, t2));
    }
    return tmin <= tmax ? tmin : -1;
}

API RayQuery* RaySceneQuery_Execute(RayQuery* q)
{
    q->result.clear();
    btVector3 o = bt(&q->ray.pos), d = bt(&q->ray.dir);
    for (Item* item : q->sm->items)
    {
        if (!item->node)
            continue;
        btVector3 min(SIMD_INFINITY, SIMD_INFINITY, SIMD_INFINITY), max = -min;
        for (int c = 0; c < 8; c++)
        {
            btVector3 corner(c & 1 ? item->mesh->max.x() : item->mesh->min.x(), c & 2 ? item->mesh->max.y() : item->mesh->min.y(),
                             c & 4 ? item->mesh->max.z() : item->mesh->min.z());
            btVector3 w = item->node->toWorld(corner);
            min.setMin(w);
            max.setMax(w);
        }
        float t = RayBox(o, d, min, max);
        if (t >= 0)
            q->result.push_back({t, item, nullptr});
    }
    std::sort(q->result.begin(), q->result.end(), [](const QueryEntry& a, const QueryEntry& b) { return a.distance < b.distance; });
    return q;
}

API int RaySceneQueryResult_GetNumEntries(RayQuery* q) { return (int)q->result.size(); }
API void RaySceneQueryResult_GetEntry(RayQuery* q, int index, QueryEntry* entry) { *entry = q->result[index]; }

// Mesh raycasts: the ray against the item's triangles, placed in the world by the node.
struct MeshUtil
{
    Node* node;
    Item* item;
};

API MeshUtil* MeshUtil_Create(Node* node, Item* item) { return new MeshUtil{node, item}; }
API void MeshUtil_Destroy(MeshUtil* mu) { delete mu; }

API bool MeshUtil_Raycast(MeshUtil* mu, Ray ray, Vec3* position)
{
    btVector3 o = bt(&ray.pos), d = bt(&ray.dir);
    const Mesh& mesh = *mu->item->mesh;
    float best = SIMD_INFINITY;
    for (size_t i = 0; i + 2 < mesh.indices.size(); i += 3)
    {
        // Moller-Trumbore, both faces.
        btVector3 a = mu->node->toWorld(mesh.positions[mesh.indices[i]]);
        btVector3 e1 = mu->node->toWorld(mesh.positions[mesh.indices[i + 1]]) - a;
        btVector3 e2 = mu->node->toWorld(mesh.positions[mesh.indices[i + 2]]) - a;
        btVector3 p = d.cross(e2);
        float det = e1.dot(p);
        if (fabsf(det) < 1e-12f)
            continue;
        btVector3 s = o - a;
        float u = s.dot(p) / det;
        btVector3 qv = s.cross(e1);
        float v = d.dot(qv) / det;
        float t = e2.dot(qv) / det;
        if (u >= 0 && v >= 0 && u + v <= 1 && t >= 0 && t < best)
            best = t;
    }
    if (best == SIMD_INFINITY)
        return false;
    put(position, o + d * best);
    return true;
}
