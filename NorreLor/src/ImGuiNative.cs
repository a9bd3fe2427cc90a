/*
 * Declares the P/Invoke entry points into the native ImGuiWrapper library, through which the
 * program drives Dear ImGui: context lifetime, frame begin and end, widget calls, IO input, font
 * atlas setup and read-back of the generated draw data. In a frame, display size, delta time and
 * input go in through the IO setters, then ImGui_NewFrame is called, then the widget calls, then
 * ImGui_Render. After that the DrawData getters walk the resulting command lists by index. Every
 * call acts on one shared native context, so ImGui_CreateContext must come before any other call
 * and ImGui_DestroyContext after the last.
 */
using System;

using System.Runtime.InteropServices;

using OpenTK;
using OpenTK.Graphics.OpenGL4;
using OpenTK.Input;

namespace NorreLor
{
    /// <summary>
    /// Holds only extern declarations with no managed state, and every member is internal, so only
    /// code in this assembly can call them.
    /// </summary>
    static class ImGuiNative
    {
        /// <summary>
        /// The runtime probes for this name, adding the platform's usual library prefix and
        /// extension, so the deployed native binary's file name must match it.
        /// </summary>
        private const string ImGuiLib = "ImGuiWrapper";

        /// <summary>
        /// Every import uses Cdecl, which must match how the wrapper's exported C functions are
        /// compiled; a mismatch unbalances the stack on 32-bit x86.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_CreateContext();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_DestroyContext();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_NewFrame();

        /// <summary>
        /// The DrawData functions below read what this call produces, so they are meaningful only
        /// after it and before the next ImGui_NewFrame.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_Render();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_ShowDemoWindow();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_ShowMetricsWindow();

        /// <summary>
        /// Takes the scale by pointer; a framebuffer scale of (2, 2) doubles every clip rectangle,
        /// so rectangles in display units line up with framebuffer pixels.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void ImGui_DrawData_ScaleClipRects(Vector2* scale);

        /// <summary>
        /// Command lists are addressed by index from 0 to this count minus one, and every clIndex
        /// parameter below expects a value in that range.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ImGui_DrawData_GetCommandListCount();

        /// <summary>
        /// Size and Ptr come in pairs for each list; the pointer addresses memory owned by the
        /// native side, so managed code reads through it and never frees it.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ImGui_DrawData_CommandList_GetVertexBufferSize(int clIndex);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ImGui_DrawData_CommandList_GetVertexBufferPtr(int clIndex);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ImGui_DrawData_CommandList_GetIndexBufferSize(int clIndex);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ImGui_DrawData_CommandList_GetIndexBufferPtr(int clIndex);

        /// <summary>
        /// cbIndex for the three per-command getters runs from 0 to this size minus one within the
        /// same command list.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ImGui_DrawData_CommandList_GetCommandBufferSize(int clIndex);

        /// <summary>
        /// Returns the id as IntPtr, the same type handed to ImGui_IO_Fonts_SetTexID, whereas
        /// ImGui_Image takes an int.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ImGui_DrawData_CommandList_CommandBuffer_GetTextureId(int clIndex, int cbIndex);

        /// <summary>
        /// Writes four floats into the caller's Vector4, so the caller must pass the address of a
        /// local or pinned value.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void ImGui_DrawData_CommandList_CommandBuffer_GetClipRect(int clIndex, int cbIndex, Vector4* rect);

        /// <summary>
        /// Commands in a list consume consecutive ranges of that list's index buffer, so a renderer
        /// advances its index offset by this count after each command.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ImGui_DrawData_CommandList_CommandBuffer_GetElementCount(int clIndex, int cbIndex);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_StylesColorsDark();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_StylesColorsClassic();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_StylesColorsLight();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_Separator();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_SameLine(float pos_x, float spacing_w);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_NewLine();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_Spacing();

        /// <summary>
        /// Strings here use default DllImport marshalling, which passes a temporary null-terminated
        /// ANSI copy that lasts only for the call.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_Text(string text);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_Int(int value);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_Float(float value, int precision);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_Double(double value, int precision);

        /// <summary>
        /// The one-byte bool marshalling matches a C++ bool; without it the runtime would read a
        /// four-byte Win32 BOOL. The size is passed by pointer.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern unsafe bool ImGui_Button(string label, Vector2* size);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_OpenPopup(string str_id);

        /// <summary>
        /// Pairs with ImGui_OpenPopup under the same id; when this returns true, the caller must
        /// close the scope with ImGui_EndPopup, and when false, it must not.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_BeginPopupModal(string name);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_CloseCurrentPopup();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_EndPopup();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_IsPopupOpen(string name);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_SetItemDefaultFocus();

        /// <summary>
        /// The flag is passed by reference so native code can toggle it in place; the return is
        /// true on the frame the value changes.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_Checkbox(string label, ref bool value);

        /// <summary>
        /// stride is the byte distance between samples, so a packed float array uses sizeof(float)
        /// = 4; offset picks the starting sample, and the values must stay pinned for the call.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void ImGui_PlotLines(string label, float* values, int count, int offset, string overlayText,
            float scale_min, float scale_max, Vector2* graph_size, int stride);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void ImGui_Image(int texID, Vector2* size);

        /// <summary>
        /// A 1280x720 window on a display with twice the pixel density has display size (1280, 720)
        /// and framebuffer scale (2, 2); the getters read these values back into the caller's
        /// Vector2.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void ImGui_IO_SetDisplaySize(Vector2* size);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void ImGui_IO_GetDisplaySize(Vector2* size);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void ImGui_IO_SetDisplayFrameBufferScale(Vector2* scale);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void ImGui_IO_GetDisplayFrameBufferScale(Vector2* scale);

        /// <summary>
        /// Expects the seconds elapsed since the previous frame.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_SetDeltaTime(float deltaTime);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_Fonts_AddFontFromFileTTF(string filename, float size_pixels);

        /// <summary>
        /// Native code writes a pointer to its own pixel buffer into *out_buffer along with width
        /// and height. RGBA32 uses four bytes per pixel and Alpha8 one, so a 512x64 atlas is 131072
        /// or 32768 bytes. Fonts must be added before this call.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void ImGui_IO_Fonts_GetTexDataAsRGBA32(byte** out_buffer, out int out_width, out int out_height);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void ImGui_IO_Fonts_GetTexDataAsAlpha8(byte** out_buffer, out int out_width, out int out_height);

        /// <summary>
        /// The value stored here comes back from GetTextureId for commands that draw from the font
        /// atlas, which lets a renderer pick the right texture.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_Fonts_SetTexID(IntPtr texID);

        /// <summary>
        /// When true, the application should keep keyboard events out of its own handling; the
        /// mouse query below works the same way for mouse input.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_IO_WantCaptureKeyboard();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool ImGui_IO_WantCaptureMouse();

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_KeyMap(int key, int index);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_KeysDown(int key, bool state);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_AltPressed(bool state);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_CtrlPressed(bool state);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_ShiftPressed(bool state);

        /// <summary>
        /// Takes one UTF-16 code unit; text outside the basic plane needs the UTF-8 string variant
        /// below.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_AddInputCharacter(ushort c);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_AddInputCharacterUTF8(string chars);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void ImGui_IO_MousePos(Vector2* pos);

        /// <summary>
        /// index selects the mouse button, and state tells whether it is currently held.
        /// </summary>
        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_MouseDown(int index, bool state);

        [DllImport(ImGuiLib, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ImGui_IO_MouseWheel(float delta);
    }
}
