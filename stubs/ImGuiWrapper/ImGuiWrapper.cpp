// Stands in for the native ImGuiWrapper library: the flat Cdecl C API that
// NorreLor/src/ImGuiNative.cs declares, each function handed to Dear ImGui 1.86.
// It does not render; the C# side draws the draw data with OpenGL.
// C# bool without MarshalAs arrives as a 4-byte int; Vector2/Vector4 are pointers to 2/4 floats.
#include <stdint.h>
#include <imgui.h>

#define API extern "C" __attribute__((visibility("default")))

API void ImGui_CreateContext() { ImGui::CreateContext(); }
API void ImGui_DestroyContext() { ImGui::DestroyContext(); }
API void ImGui_NewFrame() { ImGui::NewFrame(); }
API void ImGui_Render() { ImGui::Render(); }
API void ImGui_ShowDemoWindow() { ImGui::ShowDemoWindow(); }
API void ImGui_ShowMetricsWindow() { ImGui::ShowMetricsWindow(); }

API void ImGui_DrawData_ScaleClipRects(ImVec2* scale) { ImGui::GetDrawData()->ScaleClipRects(*scale); }
API int ImGui_DrawData_GetCommandListCount() { return ImGui::GetDrawData()->CmdListsCount; }

static ImDrawList* List(int cl) { return ImGui::GetDrawData()->CmdLists[cl]; }

API int ImGui_DrawData_CommandList_GetVertexBufferSize(int cl) { return List(cl)->VtxBuffer.Size; }
API void* ImGui_DrawData_CommandList_GetVertexBufferPtr(int cl) { return List(cl)->VtxBuffer.Data; }
API int ImGui_DrawData_CommandList_GetIndexBufferSize(int cl) { return List(cl)->IdxBuffer.Size; }
API void* ImGui_DrawData_CommandList_GetIndexBufferPtr(int cl) { return List(cl)->IdxBuffer.Data; }
API int ImGui_DrawData_CommandList_GetCommandBufferSize(int cl) { return List(cl)->CmdBuffer.Size; }
API void* ImGui_DrawData_CommandList_CommandBuffer_GetTextureId(int cl, int cb) { return List(cl)->CmdBuffer[cb].TextureId; }
API void ImGui_DrawData_CommandList_CommandBuffer_GetClipRect(int cl, int cb, ImVec4* rect) { *rect = List(cl)->CmdBuffer[cb].ClipRect; }
API int ImGui_DrawData_CommandList_CommandBuffer_GetElementCount(int cl, int cb) { return (int)List(cl)->CmdBuffer[cb].ElemCount; }

API void ImGui_StylesColorsDark() { ImGui::StyleColorsDark(); }
API void ImGui_StylesColorsClassic() { ImGui::StyleColorsClassic(); }
API void ImGui_StylesColorsLight() { ImGui::StyleColorsLight(); }

API void ImGui_Separator() { ImGui::Separator(); }
API void ImGui_SameLine(float pos_x, float spacing_w) { ImGui::SameLine(pos_x, spacing_w); }
API void ImGui_NewLine() { ImGui::NewLine(); }
API void ImGui_Spacing() { ImGui::Spacing(); }
API void ImGui_Text(const char* text) { ImGui::TextUnformatted(text); }
API void ImGui_Int(int value) { ImGui::Text("%d", value); }
API void ImGui_Float(float value, int precision) { ImGui::Text("%.*f", precision, value); }
API void ImGui_Double(double value, int precision) { ImGui::Text("%.*f", precision, value); }
API bool ImGui_Button(const char* label, ImVec2* size) { return ImGui::Button(label, *size); }

API void ImGui_OpenPopup(const char* str_id) { ImGui::OpenPopup(str_id); }
API bool ImGui_BeginPopupModal(const char* name) { return ImGui::BeginPopupModal(name); }
API void ImGui_CloseCurrentPopup() { ImGui::CloseCurrentPopup(); }
API void ImGui_EndPopup() { ImGui::EndPopup(); }
API bool ImGui_IsPopupOpen(const char* name) { return ImGui::IsPopupOpen(name); }
API void ImGui_SetItemDefaultFocus() { ImGui::SetItemDefaultFocus(); }

API bool ImGui_Checkbox(const char* label, int* value)
{
    bool v = *value != 0;
    bool changed = ImGui::Checkbox(label, &v);
    *value = v;
    return changed;
}

API void ImGui_PlotLines(const char* label, const float* values, int count, int offset, const char* overlayText,
    float scale_min, float scale_max, ImVec2* graph_size, int stride)
{
    ImGui::PlotLines(label, values, count, offset, overlayText, scale_min, scale_max, *graph_size, stride);
}

API void ImGui_Image(int texID, ImVec2* size) { ImGui::Image((ImTextureID)(intptr_t)texID, *size); }

API void ImGui_IO_SetDisplaySize(ImVec2* size) { ImGui::GetIO().DisplaySize = *size; }
API void ImGui_IO_GetDisplaySize(ImVec2* size) { *size = ImGui::GetIO().DisplaySize; }
API void ImGui_IO_SetDisplayFrameBufferScale(ImVec2* scale) { ImGui::GetIO().DisplayFramebufferScale = *scale; }
API void ImGui_IO_GetDisplayFrameBufferScale(ImVec2* scale) { *scale = ImGui::GetIO().DisplayFramebufferScale; }
API void ImGui_IO_SetDeltaTime(float deltaTime) { ImGui::GetIO().DeltaTime = deltaTime; }

API void ImGui_IO_Fonts_AddFontFromFileTTF(const char* filename, float size_pixels) { ImGui::GetIO().Fonts->AddFontFromFileTTF(filename, size_pixels); }
API void ImGui_IO_Fonts_GetTexDataAsRGBA32(unsigned char** out_buffer, int* out_width, int* out_height) { ImGui::GetIO().Fonts->GetTexDataAsRGBA32(out_buffer, out_width, out_height); }
API void ImGui_IO_Fonts_GetTexDataAsAlpha8(unsigned char** out_buffer, int* out_width, int* out_height) { ImGui::GetIO().Fonts->GetTexDataAsAlpha8(out_buffer, out_width, out_height); }
API void ImGui_IO_Fonts_SetTexID(void* texID) { ImGui::GetIO().Fonts->SetTexID(texID); }

API bool ImGui_IO_WantCaptureKeyboard() { return ImGui::GetIO().WantCaptureKeyboard; }
API bool ImGui_IO_WantCaptureMouse() { return ImGui::GetIO().WantCaptureMouse; }

// key: an ImGuiKey_ value; index: the caller's key code, an index into KeysDown (imgui.h: GetKeyIndex(key) == io.KeyMap[key]).
API void ImGui_IO_KeyMap(int key, int index) { ImGui::GetIO().KeyMap[key] = index; }
API void ImGui_IO_KeysDown(int key, int state) { ImGui::GetIO().KeysDown[key] = state != 0; }
API void ImGui_IO_AltPressed(int state) { ImGui::GetIO().KeyAlt = state != 0; }
API void ImGui_IO_CtrlPressed(int state) { ImGui::GetIO().KeyCtrl = state != 0; }
API void ImGui_IO_ShiftPressed(int state) { ImGui::GetIO().KeyShift = state != 0; }
API void ImGui_IO_AddInputCharacter(unsigned short c) { ImGui::GetIO().AddInputCharacterUTF16(c); }
API void ImGui_IO_AddInputCharacterUTF8(const char* chars) { ImGui::GetIO().AddInputCharactersUTF8(chars); }

API void ImGui_IO_MousePos(ImVec2* pos) { ImGui::GetIO().MousePos = *pos; }
API void ImGui_IO_MouseDown(int index, int state) { ImGui::GetIO().MouseDown[index] = state != 0; }
API void ImGui_IO_MouseWheel(float delta) { ImGui::GetIO().MouseWheel = delta; }
