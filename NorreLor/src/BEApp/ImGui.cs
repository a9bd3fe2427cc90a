/*
 * Wraps the native Dear ImGui context for an OpenTK window. Init creates the context, maps the
 * keys and makes the shader, vertex array and buffers that Render reuses every frame, so it must
 * run before any other call. AddFontFromFileTTF builds and uploads the font atlas that draw
 * commands sample. Each frame the caller hands over the display size, mouse, keys and characters,
 * calls NewFrame, issues widget calls, then calls Render, which ends the frame and draws it with
 * blending and scissoring.
 */
using System;
using System.Configuration;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;

namespace NorreLor
{
    /// <summary>
    /// The demo's Dear ImGui front over ImGuiNative: input and frames go to the native side, and
    /// Render draws the frame's draw lists with OpenGL.
    /// </summary>
    public static class ImGui
    {
        public enum ImGuiStyle
        {
            Dark, Classic, Light
        }

        // OpenTK keys in the order of Dear ImGui's ImGuiKey_ values, Tab to Z.
        private static readonly Key[] keyMap =
        {
            Key.Tab, Key.Left, Key.Right, Key.Up, Key.Down, Key.PageUp, Key.PageDown, Key.Home, Key.End, Key.Insert,
            Key.Delete, Key.BackSpace, Key.Space, Key.Enter, Key.Escape, Key.KeypadEnter, Key.A, Key.C, Key.V, Key.X, Key.Y, Key.Z
        };

        /// <summary>
        /// Positions arrive in window pixels; the projection uniform maps them to clip space, while
        /// colour and texture coordinates pass through unchanged.
        /// </summary>
        private const string VertexShader = @"#version 330 core
layout (location = 0) in vec2 aPos;
layout (location = 1) in vec2 aTexCoords;
layout (location = 2) in vec4 aColor;
uniform mat4 projection;
out vec2 TexCoords;
out vec4 Color;
void main()
{
    TexCoords = aTexCoords;
    Color = aColor;
    gl_Position = projection * vec4(aPos, 0.0, 1.0);
}";

        /// <summary>
        /// Each fragment is the vertex colour times the atlas sample, so solid shapes depend on the
        /// atlas's white pixel.
        /// </summary>
        private const string FragmentShader = @"#version 330 core
in vec2 TexCoords;
in vec4 Color;
uniform sampler2D fontTexture;
out vec4 FragColor;
void main()
{
    FragColor = Color * texture(fontTexture, TexCoords);
}";

        // ImDrawVert: position (2 floats), texture coordinates (2 floats), colour (4 bytes).
        private const int VertexSize = 20;

        /// <summary>
        /// GL names made once in Init and reused by every Render.
        /// </summary>
        private static GameWindow _window;
        private static ShaderProgram _program;
        private static int _projUniformIndex;
        private static int _vao;
        private static int _vbo;
        private static int _ebo;
        private static int _fontTexture;

        public static void Init(GameWindow window)
        {
            _window = window;
            // Creates the native context that every later ImGuiNative call works on.
            ImGuiNative.ImGui_CreateContext();

            // Slot i is Dear ImGui's key index and the value is the OpenTK key number, so KeysDown
            // must receive OpenTK key numbers for shortcuts and navigation to match.
            for (int i = 0; i < keyMap.Length; i++)
                ImGuiNative.ImGui_IO_KeyMap(i, (int)keyMap[i]);

            // The atlas is built when the program adds its font: built before, it would start with
            // Dear ImGui's default font, and the added one would never be used.
            _fontTexture = GL.GenTexture();

            _program = new ShaderProgram(new Shader(ShaderType.VertexShader, VertexShader), new Shader(ShaderType.FragmentShader, FragmentShader));
            _projUniformIndex = _program.GetUniformLocation("projection");

            _vao = GL.GenVertexArray();
            _vbo = GL.GenBuffer();
            _ebo = GL.GenBuffer();
            // Binding the element buffer while the vertex array is bound records it in the array's
            // state, so Render's element uploads land in _ebo just by binding _vao.
            GL.BindVertexArray(_vao);
            GL.BindBuffer(BufferTarget.ArrayBuffer, _vbo);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, _ebo);
            GL.EnableVertexAttribArray(0);
            // Stride 20 with position at byte 0, texture coordinates at 8 and colour at 16; the
            // colour bytes are normalized, so 255 becomes 1.0.
            GL.VertexAttribPointer(0, 2, VertexAttribPointerType.Float, false, VertexSize, 0);
            GL.EnableVertexAttribArray(1);
            GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, VertexSize, 8);
            GL.EnableVertexAttribArray(2);
            GL.VertexAttribPointer(2, 4, VertexAttribPointerType.UnsignedByte, true, VertexSize, 16);
            // Unbinding keeps later buffer binds from changing this array's state.
            GL.BindVertexArray(0);
        }

        /// <summary>
        /// Builds the font atlas and uploads it; the atlas is built again after each added font.
        /// </summary>
        private static unsafe void UploadFontTexture()
        {
            byte* pixels;
            // Builds the atlas if needed and returns its pixels at four bytes per texel, in memory
            // the native side owns.
            ImGuiNative.ImGui_IO_Fonts_GetTexDataAsRGBA32(&pixels, out int width, out int height);
            GL.BindTexture(TextureTarget.Texture2D, _fontTexture);
            // Linear filters are set because no mipmaps are made; GL's default minifying filter
            // needs mipmaps and would leave the texture incomplete.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, width, height, 0, PixelFormat.Rgba, PixelType.UnsignedByte, (IntPtr)pixels);
            // The GL texture name becomes the atlas ID that draw commands carry and Render binds.
            ImGuiNative.ImGui_IO_Fonts_SetTexID((IntPtr)_fontTexture);
        }

        public static void SetStyle(ImGuiStyle style)
        {
            // Any other value leaves the current style unchanged.
            switch (style)
            {
                case ImGuiStyle.Dark: ImGuiNative.ImGui_StylesColorsDark(); break;
                case ImGuiStyle.Classic: ImGuiNative.ImGui_StylesColorsClassic(); break;
                case ImGuiStyle.Light: ImGuiNative.ImGui_StylesColorsLight(); break;
            }
        }

        /// <summary>
        /// The file is read from AssetsPath, like the shaders and textures.
        /// </summary>
        public static void AddFontFromFileTTF(string file, float sizePixels)
        {
            // The file name is appended directly, so AssetsPath needs its trailing separator.
            ImGuiNative.ImGui_IO_Fonts_AddFontFromFileTTF(ConfigurationManager.AppSettings["AssetsPath"] + file, sizePixels);
            UploadFontTexture();
        }

        public static unsafe Vector2 DisplaySize
        {
            // value is a parameter, so its address stays valid for the whole call.
            set { ImGuiNative.ImGui_IO_SetDisplaySize(&value); }
        }

        public static void NewFrame(float dt)
        {
            // The delta time is set first because NewFrame reads it.
            ImGuiNative.ImGui_IO_SetDeltaTime(dt);
            ImGuiNative.ImGui_NewFrame();
        }

        /// <summary>
        /// Hands the cursor position in the window and the three mouse buttons to ImGui.
        /// </summary>
        public static unsafe void UpdateMouseInput()
        {
            MouseState mouse = Mouse.GetCursorState();
            // The cursor state is in screen coordinates; PointToClient moves it into the window's
            // client area, where the widgets are laid out.
            Point point = _window.PointToClient(new Point(mouse.X, mouse.Y));
            Vector2 position = new Vector2(point.X, point.Y);
            ImGuiNative.ImGui_IO_MousePos(&position);
            // Indices 0, 1 and 2 are Dear ImGui's left, right and middle buttons.
            ImGuiNative.ImGui_IO_MouseDown(0, mouse.LeftButton == ButtonState.Pressed);
            ImGuiNative.ImGui_IO_MouseDown(1, mouse.RightButton == ButtonState.Pressed);
            ImGuiNative.ImGui_IO_MouseDown(2, mouse.MiddleButton == ButtonState.Pressed);
        }

        public static void KeysDown(int key, bool down)
        {
            ImGuiNative.ImGui_IO_KeysDown(key, down);
        }

        public static void UpdateModifiers(KeyboardKeyEventArgs e)
        {
            ImGuiNative.ImGui_IO_AltPressed(e.Alt);
            ImGuiNative.ImGui_IO_CtrlPressed(e.Control);
            ImGuiNative.ImGui_IO_ShiftPressed(e.Shift);
        }

        public static bool WantCaptureKeyboard()
        {
            // True while a widget has keyboard focus, so the scene can leave keys to the
            // interface.
            return ImGuiNative.ImGui_IO_WantCaptureKeyboard();
        }

        public static void AddInputCharacter(char c)
        {
            ImGuiNative.ImGui_IO_AddInputCharacter(c);
        }

        /// <summary>
        /// Ends the frame and draws its lists over the window, each command clipped by its
        /// rectangle; then puts back the depth test and face culling that the scene uses.
        /// </summary>
        public static unsafe void Render()
        {
            // Ends the frame and fills the draw data that the loop below reads.
            ImGuiNative.ImGui_Render();

            // Alpha blending smooths the antialiased edges; culling and depth are off because
            // interface triangles are flat and may be wound either way.
            GL.Enable(EnableCap.Blend);
            GL.BlendEquation(BlendEquationMode.FuncAdd);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.Disable(EnableCap.CullFace);
            GL.Disable(EnableCap.DepthTest);
            GL.Enable(EnableCap.ScissorTest);

            _program.Use();
            // Top 0 and bottom Height flip y, so Dear ImGui's top-left pixel coordinates map
            // directly: (0, 0) lands in the window's top-left corner.
            Matrix4 projection = Matrix4.CreateOrthographicOffCenter(0, _window.Width, _window.Height, 0, -1, 1);
            GL.UniformMatrix4(_projUniformIndex, false, ref projection);
            GL.BindVertexArray(_vao);
            GL.ActiveTexture(TextureUnit.Texture0);

            for (int cl = 0; cl < ImGuiNative.ImGui_DrawData_GetCommandListCount(); cl++)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _vbo);
                // Sizes come as vertex and index counts; times 20 and times 2 give bytes, so 100
                // vertices are 2000 bytes.
                GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(ImGuiNative.ImGui_DrawData_CommandList_GetVertexBufferSize(cl) * VertexSize),
                    ImGuiNative.ImGui_DrawData_CommandList_GetVertexBufferPtr(cl), BufferUsageHint.StreamDraw);
                GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)(ImGuiNative.ImGui_DrawData_CommandList_GetIndexBufferSize(cl) * sizeof(ushort)),
                    ImGuiNative.ImGui_DrawData_CommandList_GetIndexBufferPtr(cl), BufferUsageHint.StreamDraw);

                // Each command draws the next run of indices in the list: with counts 6 then 12,
                // the second starts at index 6, byte 12.
                int offset = 0;
                for (int cb = 0; cb < ImGuiNative.ImGui_DrawData_CommandList_GetCommandBufferSize(cl); cb++)
                {
                    Vector4 clip;
                    // In a 600-pixel-high window, clip (10, 20, 110, 220) becomes a scissor at x
                    // 10, y 380, 100 wide and 200 high.
                    ImGuiNative.ImGui_DrawData_CommandList_CommandBuffer_GetClipRect(cl, cb, &clip);
                    int count = ImGuiNative.ImGui_DrawData_CommandList_CommandBuffer_GetElementCount(cl, cb);

                    // Each command binds its own texture ID, which is the font atlas unless the
                    // program supplied another.
                    GL.BindTexture(TextureTarget.Texture2D, (int)ImGuiNative.ImGui_DrawData_CommandList_CommandBuffer_GetTextureId(cl, cb));
                    // The clip rectangle is (left, top, right, bottom) from the top left; GL's
                    // scissor counts from the bottom left.
                    GL.Scissor((int)clip.X, (int)(_window.Height - clip.W), (int)(clip.Z - clip.X), (int)(clip.W - clip.Y));
                    // The offset is in bytes, two per index.
                    GL.DrawElements(PrimitiveType.Triangles, count, DrawElementsType.UnsignedShort, (IntPtr)(offset * sizeof(ushort)));
                    offset += count;
                }
            }

            GL.BindVertexArray(0);
            GL.Disable(EnableCap.ScissorTest);
            GL.Disable(EnableCap.Blend);
            GL.Enable(EnableCap.CullFace);
            GL.Enable(EnableCap.DepthTest);
        }

        public static void Destroy()
        {
            // Releases the native context; Init must run again before further calls.
            ImGuiNative.ImGui_DestroyContext();
        }

        public static void Text(string text)
        {
            ImGuiNative.ImGui_Text(text);
        }

        /// <summary>
        /// Spacing -1 asks Dear ImGui for its default item spacing.
        /// </summary>
        public static void SameLine(float posX = 0, float spacing = -1)
        {
            ImGuiNative.ImGui_SameLine(posX, spacing);
        }

        public static void Int(int value)
        {
            ImGuiNative.ImGui_Int(value);
        }

        public static void Float(float value, int precision)
        {
            ImGuiNative.ImGui_Float(value, precision);
        }

        public static void Double(double value, int precision)
        {
            ImGuiNative.ImGui_Double(value, precision);
        }

        public static bool Checkbox(string label, ref bool value)
        {
            // value toggles on a click, and the call returns true in that frame.
            return ImGuiNative.ImGui_Checkbox(label, ref value);
        }

        public static void Separator()
        {
            ImGuiNative.ImGui_Separator();
        }

        public static unsafe bool Button(string label, Vector2 size)
        {
            return ImGuiNative.ImGui_Button(label, &size);
        }

        public static void OpenPopup(string id)
        {
            ImGuiNative.ImGui_OpenPopup(id);
        }

        public static bool IsPopupOpen(string name)
        {
            return ImGuiNative.ImGui_IsPopupOpen(name);
        }

        public static bool BeginPopupModal(string name)
        {
            // EndPopup is to be called only when this returns true.
            return ImGuiNative.ImGui_BeginPopupModal(name);
        }

        public static void EndPopup()
        {
            ImGuiNative.ImGui_EndPopup();
        }

        public static void CloseCurrentPopup()
        {
            ImGuiNative.ImGui_CloseCurrentPopup();
        }

        public static void SetItemDefaultFocus()
        {
            ImGuiNative.ImGui_SetItemDefaultFocus();
        }
    }
}
