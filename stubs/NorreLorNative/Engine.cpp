// Stands in for the native half of the NorreLor engine (NorreLorNative.dll, declared in
// NorreLor/src/Native.cs): the engine, its SDL2 window with an OpenGL context, the input
// callbacks, the frame loop and the Dear ImGui 1.86 calls. It draws no 3D scene: each frame
// clears the window and draws Dear ImGui over it.
#include "NorreLorNative.h"
#include <SDL.h>
#include <SDL_opengl.h>
#include <imgui.h>
#include <imgui_impl_opengl3.h>
#include <imgui_impl_sdl.h>
#include <imgui_internal.h>
#include <cstdlib>

struct Workspace
{
    void* camera;
    bool enabled = true;
};

struct Engine
{
    SDL_Window* window = nullptr;
    SDL_GLContext gl = nullptr;
    ImGuiContext* imgui = nullptr;
    SceneManager scene{};
    std::map<std::string, std::shared_ptr<Mesh>> meshes;
    std::string error;
    void (*onUpdate)(float) = nullptr;
    void (*onDestroy)() = nullptr;
    void (*onUpdateGUI)() = nullptr;
    void (*onKeyPressed)(int) = nullptr;
    void (*onKeyReleased)(int) = nullptr;
    void (*onMouseMoved)(int, int) = nullptr;
    void (*onMouseButtonDown)(int) = nullptr;
    void (*onMouseButtonUp)(int) = nullptr;
};

int WindowWidth(Engine* e) { int w, h; SDL_GetWindowSize(e->window, &w, &h); return w; }
int WindowHeight(Engine* e) { int w, h; SDL_GetWindowSize(e->window, &w, &h); return h; }
void SetError(Engine* e, const std::string& text) { e->error = text; }
std::shared_ptr<Mesh> FindMesh(Engine* e, const char* name)
{
    auto it = e->meshes.find(name);
    return it == e->meshes.end() ? nullptr : it->second;
}

API Engine* Engine_Create() { return new Engine(); }

API bool Engine_Init(Engine* e)
{
    if (SDL_InitSubSystem(SDL_INIT_VIDEO) != 0)
    {
        e->error = SDL_GetError();
        return false;
    }
    e->window = SDL_CreateWindow("NorreLor", SDL_WINDOWPOS_CENTERED, SDL_WINDOWPOS_CENTERED, 1280, 720,
                                 SDL_WINDOW_OPENGL | SDL_WINDOW_RESIZABLE);
    e->gl = e->window ? SDL_GL_CreateContext(e->window) : nullptr;
    if (!e->gl)
    {
        e->error = SDL_GetError();
        return false;
    }
    e->imgui = ImGui::CreateContext();
    ImGui::SetCurrentContext(e->imgui);
    ImGui::GetIO().IniFilename = nullptr;
    ImGui_ImplSDL2_InitForOpenGL(e->window, e->gl);
    ImGui_ImplOpenGL3_Init();
    e->scene.root = NewNode();
    // The context is made current again by each Run, on whichever thread calls it.
    SDL_GL_MakeCurrent(e->window, nullptr);
    return true;
}

API int Engine_Run(Engine* e)
{
    SDL_GL_MakeCurrent(e->window, e->gl);
    ImGui::SetCurrentContext(e->imgui);
    // NORRELOR_MAX_FRAMES=N ends the loop after N frames, for tests and scripted runs.
    const char* maxFrames = getenv("NORRELOR_MAX_FRAMES");
    int framesLeft = maxFrames ? atoi(maxFrames) : -1;
    bool quit = false;
    Uint64 last = SDL_GetPerformanceCounter();
    while (!quit && framesLeft != 0)
    {
        ImGuiIO& io = ImGui::GetIO();
        SDL_Event ev;
        while (SDL_PollEvent(&ev))
        {
            ImGui_ImplSDL2_ProcessEvent(&ev);
            bool keys = !io.WantCaptureKeyboard, mouse = !io.WantCaptureMouse;
            if (ev.type == SDL_QUIT || (ev.type == SDL_WINDOWEVENT && ev.window.event == SDL_WINDOWEVENT_CLOSE))
                quit = true;
            else if (ev.type == SDL_KEYDOWN && !ev.key.repeat && keys && e->onKeyPressed)
                e->onKeyPressed(ev.key.keysym.scancode);
            else if (ev.type == SDL_KEYUP && keys && e->onKeyReleased)
                e->onKeyReleased(ev.key.keysym.scancode);
            else if (ev.type == SDL_MOUSEMOTION && mouse && e->onMouseMoved)
                e->onMouseMoved(ev.motion.xrel, ev.motion.yrel);
            else if (ev.type == SDL_MOUSEBUTTONDOWN && mouse && e->onMouseButtonDown)
                e->onMouseButtonDown(ev.button.button);
            else if (ev.type == SDL_MOUSEBUTTONUP && mouse && e->onMouseButtonUp)
                e->onMouseButtonUp(ev.button.button);
        }
        if (quit)
            break;

        Uint64 now = SDL_GetPerformanceCounter();
        float elapsed = (float)(now - last) / SDL_GetPerformanceFrequency();
        last = now;
        if (e->onUpdate)
            e->onUpdate(elapsed);

        ImGui_ImplOpenGL3_NewFrame();
        ImGui_ImplSDL2_NewFrame();
        ImGui::NewFrame();
        if (e->onUpdateGUI)
            e->onUpdateGUI();
        ImGui::Render();
        glViewport(0, 0, (int)io.DisplaySize.x, (int)io.DisplaySize.y);
        glClearColor(0.2f, 0.2f, 0.25f, 1.0f);
        glClear(GL_COLOR_BUFFER_BIT);
        ImGui_ImplOpenGL3_RenderDrawData(ImGui::GetDrawData());
        SDL_GL_SwapWindow(e->window);
        if (framesLeft > 0)
            framesLeft--;
    }
    if (quit && e->onDestroy)
        e->onDestroy();
    SDL_GL_MakeCurrent(e->window, nullptr);
    return 0;
}

API void Engine_Destroy(Engine* e)
{
    if (e->imgui)
    {
        // Another engine's GUI, if one was current, stays current.
        ImGuiContext* prev = ImGui::GetCurrentContext();
        SDL_GL_MakeCurrent(e->window, e->gl);
        ImGui::SetCurrentContext(e->imgui);
        ImGui_ImplOpenGL3_Shutdown();
        ImGui_ImplSDL2_Shutdown();
        ImGui::DestroyContext(e->imgui);
        if (prev != e->imgui)
            ImGui::SetCurrentContext(prev);
    }
    if (e->gl)
        SDL_GL_DeleteContext(e->gl);
    if (e->window)
        SDL_DestroyWindow(e->window);
    SDL_QuitSubSystem(SDL_INIT_VIDEO);
    delete e;
}

API const char* Engine_GetException(Engine* e) { return e->error.c_str(); }
API SceneManager* Engine_GetSceneManager(Engine* e) { return &e->scene; }
API void Engine_GetWindowSize(Engine* e, int* width, int* height) { SDL_GetWindowSize(e->window, width, height); }
API unsigned Engine_GetMouseState(int* x, int* y) { return SDL_GetMouseState(x, y); }
API void Engine_SetInputGameMode(Engine*, bool enabled) { SDL_SetRelativeMouseMode(enabled ? SDL_TRUE : SDL_FALSE); }

API void Engine_SetOnUpdateCallback(Engine* e, void (*cb)(float)) { e->onUpdate = cb; }
API void Engine_SetOnDestroyCallback(Engine* e, void (*cb)()) { e->onDestroy = cb; }
API void Engine_SetOnUpdateGUICallback(Engine* e, void (*cb)()) { e->onUpdateGUI = cb; }
API void Engine_SetOnKeyPressedCallback(Engine* e, void (*cb)(int)) { e->onKeyPressed = cb; }
API void Engine_SetOnKeyReleasedCallback(Engine* e, void (*cb)(int)) { e->onKeyReleased = cb; }
API void Engine_SetOnMouseMovedCallback(Engine* e, void (*cb)(int, int)) { e->onMouseMoved = cb; }
API void Engine_SetOnMouseButtonDownCallback(Engine* e, void (*cb)(int)) { e->onMouseButtonDown = cb; }
API void Engine_SetOnMouseButtonUpCallback(Engine* e, void (*cb)(int)) { e->onMouseButtonUp = cb; }

// Workspaces render a camera into the window in the real engine; here they are handles only.
API Workspace* Engine_CreateEditorWorkspace(Engine*, void* camera) { return new Workspace{camera}; }
API Workspace* Engine_CreatePickingWorkspace(Engine*, void* camera) { return new Workspace{camera}; }
API Workspace* Engine_CreateGameWorkspace(Engine*, void* camera) { return new Workspace{camera}; }
API void Engine_DestroyWorkspace(Engine*, Workspace* w) { delete w; }
API void Engine_SetWorkspaceEnabled(Workspace* w, bool enabled) { w->enabled = enabled; }

// Copies the vertex positions (the first three floats of each vertex) and the indices.
API void MeshManager_CreateManual(Engine* e, const char* name, unsigned numVertices, const float* vertices,
                                  unsigned numIndices, const void* indices, bool is32Bits, bool hasNormals,
                                  bool hasColors, bool hasTangents, bool hasTexCoords)
{
    auto mesh = std::make_shared<Mesh>();
    int stride = 3 + (hasNormals ? 3 : 0) + (hasColors ? 4 : 0) + (hasTangents ? 3 : 0) + (hasTexCoords ? 2 : 0);
    for (unsigned i = 0; i < numVertices; i++)
    {
        const float* v = vertices + i * stride;
        mesh->positions.push_back(btVector3(v[0], v[1], v[2]));
    }
    for (unsigned i = 0; i < numIndices; i++)
        mesh->indices.push_back(is32Bits ? ((const uint32_t*)indices)[i] : ((const uint16_t*)indices)[i]);
    mesh->min = mesh->max = mesh->positions.empty() ? btVector3(0, 0, 0) : mesh->positions[0];
    for (auto& p : mesh->positions)
    {
        mesh->min.setMin(p);
        mesh->max.setMax(p);
    }
    e->meshes[name] = mesh;
}

// The Dear ImGui calls, forwarded. One-byte flags (sbyte* in C#) are C++ bools.
API void ImGui_ShowDemoWindow() { ImGui::ShowDemoWindow(); }
// Dear ImGui opens every new window at (60, 60); here new windows open side by side instead, so
// that the editor's windows do not cover one another.
API bool ImGui_Begin(const char* name, bool* open, int flags)
{
    static int opened = 0;
    if (!ImGui::FindWindowByName(name))
    {
        ImGui::SetNextWindowPos(ImVec2(10 + 310.0f * opened++, 10));
        ImGui::SetNextWindowSize(ImVec2(300, 400));
    }
    return ImGui::Begin(name, open, flags);
}
API void ImGui_End() { ImGui::End(); }
API void ImGui_Text(const char* text) { ImGui::TextUnformatted(text); }
API void ImGui_TextWrapped(const char* text) { ImGui::TextWrapped("%s", text); }
API bool ImGui_InputText(const char* label, char* buffer, int size, int flags) { return ImGui::InputText(label, buffer, size, flags); }
API bool ImGui_InputTextMultiline(const char* label, char* buffer, int size, Vec2* s, int flags)
{
    return ImGui::InputTextMultiline(label, buffer, size, ImVec2(s->x, s->y), flags);
}
API bool ImGui_IsItemActive() { return ImGui::IsItemActive(); }

// precision is a count of decimals; a negative one means Dear ImGui's default format.
static std::string Format(int precision) { return precision < 0 ? "%.3f" : "%." + std::to_string(precision) + "f"; }
API bool ImGui_InputFloat(const char* label, float* v, float step, float stepFast, int precision)
{
    return ImGui::InputFloat(label, v, step, stepFast, Format(precision).c_str());
}
API bool ImGui_InputFloat2(const char* label, float* v, int precision) { return ImGui::InputFloat2(label, v, Format(precision).c_str()); }
API bool ImGui_InputFloat3(const char* label, float* v, int precision) { return ImGui::InputFloat3(label, v, Format(precision).c_str()); }
API bool ImGui_InputDouble(const char* label, double* v, double step, double stepFast) { return ImGui::InputDouble(label, v, step, stepFast); }
API bool ImGui_InputInt(const char* label, int* v, int step, int stepFast) { return ImGui::InputInt(label, v, step, stepFast); }
API bool ImGui_SliderFloat(const char* label, float* v, float min, float max) { return ImGui::SliderFloat(label, v, min, max); }
API bool ImGui_SliderFloat2(const char* label, float* v, float min, float max) { return ImGui::SliderFloat2(label, v, min, max); }
API bool ImGui_SliderFloat3(const char* label, float* v, float min, float max) { return ImGui::SliderFloat3(label, v, min, max); }
API bool ImGui_CheckBox(const char* label, bool* v) { return ImGui::Checkbox(label, v); }
API bool ImGui_TreeNode(const char* label) { return ImGui::TreeNode(label); }
API bool ImGui_TreeNodeEx(const char* label, int flags) { return ImGui::TreeNodeEx(label, flags); }
API void ImGui_TreePop() { ImGui::TreePop(); }
API bool ImGui_BeginCombo(const char* label, const char* preview, int flags) { return ImGui::BeginCombo(label, preview, flags); }
API void ImGui_EndCombo() { ImGui::EndCombo(); }
API bool ImGui_Selectable(const char* label, bool selected, int flags, Vec2* size)
{
    return ImGui::Selectable(label, selected, flags, ImVec2(size->x, size->y));
}
API bool ImGui_CollapsingHeader(const char* label, bool* open, int flags)
{
    return open ? ImGui::CollapsingHeader(label, open, flags) : ImGui::CollapsingHeader(label, flags);
}
API bool ImGui_IsItemClicked(int button) { return ImGui::IsItemClicked(button); }
API void ImGui_SetItemDefaultFocus() { ImGui::SetItemDefaultFocus(); }
API bool ImGui_KeyShift() { return ImGui::GetIO().KeyShift; }
API bool ImGui_KeyCtrl() { return ImGui::GetIO().KeyCtrl; }
API bool ImGui_KeyAlt() { return ImGui::GetIO().KeyAlt; }
API bool ImGui_KeySuper() { return ImGui::GetIO().KeySuper; }
// Dear ImGui 1.86's SDL backend indexes KeysDown by SDL scancode, the values of KeyCode.
API bool ImGui_IsKeyDown(int key) { return ImGui::IsKeyDown(key); }
API float ImGui_GetTreeNodeToLabelSpacing() { return ImGui::GetTreeNodeToLabelSpacing(); }
API float ImGui_GetFontSize() { return ImGui::GetFontSize(); }
API void ImGui_Indent(float w) { ImGui::Indent(w); }
API void ImGui_Unindent(float w) { ImGui::Unindent(w); }
// The C# ImGuiStyleVar numbers the style variables as Dear ImGui did before 1.84; 1.86 has
// DisabledAlpha after Alpha and CellPadding after IndentSpacing.
static int StyleVar(int v) { return v + (v >= 1) + (v >= 16); }
API void ImGui_PushStyleVarFloat(int idx, float val) { ImGui::PushStyleVar(StyleVar(idx), val); }
API void ImGui_PushStyleVarVec2(int idx, Vec2* val) { ImGui::PushStyleVar(StyleVar(idx), ImVec2(val->x, val->y)); }
API void ImGui_PopStyleVar(int count) { ImGui::PopStyleVar(count); }
API void ImGui_SameLine(float x, float w) { ImGui::SameLine(x, w); }
API void ImGui_AlignTextToFramePadding() { ImGui::AlignTextToFramePadding(); }
API bool ImGui_IsPopupOpen(const char* id) { return ImGui::IsPopupOpen(id); }
API void ImGui_OpenPopup(const char* id) { ImGui::OpenPopup(id); }
API bool ImGui_BeginPopupModal(const char* name, int flags) { return ImGui::BeginPopupModal(name, nullptr, flags); }
API void ImGui_EndPopup() { ImGui::EndPopup(); }
API void ImGui_CloseCurrentPopup() { ImGui::CloseCurrentPopup(); }
API bool ImGui_Button(const char* label, Vec2* size) { return ImGui::Button(label, ImVec2(size->x, size->y)); }
API void ImGui_PushItemWidth(float w) { ImGui::PushItemWidth(w); }
