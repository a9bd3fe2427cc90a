// Stands in for the native half of the NorreLor engine (NorreLorNative.dll, the flat C API that
// NorreLor/src/Native.cs declares): the types the three source files share. The math is
// Bullet's LinearMath; the C# value types arrive as plain floats (Vector3 X,Y,Z; Quaternion
// X,Y,Z,W; Ray = position then direction; Matrix = 16 floats, row vectors).
#pragma once
#include <LinearMath/btQuaternion.h>
#include <LinearMath/btVector3.h>
#include <map>
#include <memory>
#include <set>
#include <string>
#include <vector>

#define API extern "C" __attribute__((visibility("default")))

struct Vec2 { float x, y; };
struct Vec3 { float x, y, z; };
struct Quat { float x, y, z, w; };
struct Ray { Vec3 pos, dir; };

inline btVector3 bt(const Vec3* v) { return btVector3(v->x, v->y, v->z); }
inline btQuaternion bt(const Quat* q) { return btQuaternion(q->x, q->y, q->z, q->w); }
inline void put(Vec3* out, const btVector3& v) { *out = {v.x(), v.y(), v.z()}; }
inline void put(Quat* out, const btQuaternion& q) { *out = {q.x(), q.y(), q.z(), q.w()}; }

struct Node;
struct Engine;

struct MovableObject
{
    Node* node = nullptr;
    void* managed = nullptr;
    bool castShadows = true;
    unsigned visibilityFlags = 1;
    virtual ~MovableObject() {}
};

struct Mesh
{
    std::vector<btVector3> positions;
    std::vector<unsigned> indices;
    btVector3 min, max;
};

struct Item : MovableObject
{
    std::shared_ptr<Mesh> mesh;
    std::string material;
    std::map<int, std::vector<float>> customParameters;
};

struct Camera : MovableObject
{
    Engine* engine;
    std::string name;
};

// A scene node with Ogre's rules: local position, orientation and scale; the world (derived)
// transform is the parent's world transform applied to them.
struct Node
{
    unsigned id;
    std::string name;
    void* managed = nullptr;
    Node* parent = nullptr;
    std::vector<Node*> children;
    std::vector<MovableObject*> objects;
    btVector3 position{0, 0, 0};
    btQuaternion orientation = btQuaternion::getIdentity();
    btVector3 scale{1, 1, 1};

    btQuaternion worldOrientation() const { return parent ? parent->worldOrientation() * orientation : orientation; }
    btVector3 worldScale() const { return parent ? parent->worldScale() * scale : scale; }
    btVector3 worldPosition() const
    {
        return parent ? parent->worldPosition() + quatRotate(parent->worldOrientation(), parent->worldScale() * position) : position;
    }
    // A point of this node's space in world space.
    btVector3 toWorld(const btVector3& p) const { return worldPosition() + quatRotate(worldOrientation(), worldScale() * p); }
};

struct SceneManager
{
    Node* root;
    std::set<Item*> items;
};

// Scene.cpp makes the nodes; Engine.cpp owns the rest of these.
Node* NewNode();
int WindowWidth(Engine* engine);
int WindowHeight(Engine* engine);
std::shared_ptr<Mesh> FindMesh(Engine* engine, const char* name);
void SetError(Engine* engine, const std::string& text);
