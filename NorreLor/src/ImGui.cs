using System;
using System.Linq;

namespace NorreLor
{
    /// <summary>
    /// Thin wrappers over native Dear ImGui calls; every Begin/TreeNode/Combo/Popup/Push has to be
    /// followed by its matching End/Pop in the same frame, as Dear ImGui requires.
    /// </summary>
    public static class ImGui
    {
        unsafe public static void ShowDemoWindow() { Native.ImGui_ShowDemoWindow(); }

        public static bool KeyShift { get { return Native.ImGui_KeyShift(); } }
        public static bool KeyCtrl { get { return Native.ImGui_KeyCtrl(); } }
        public static bool KeyAlt { get { return Native.ImGui_KeyAlt(); } }
        public static bool KeySuper { get { return Native.ImGui_KeySuper(); } }

        /// <summary>
        /// Bit values must stay equal to Dear ImGui's ImGuiInputTextFlags because they are passed
        /// straight to native code; bit 19 is skipped and Multiline sits at bit 20.
        /// </summary>
        public enum ImGuiInputTextFlags
        {
            None                = 0,
            CharsDecimal        = 1 << 0,
            CharsHexadecimal    = 1 << 1,   
            CharsUppercase      = 1 << 2,   
            CharsNoBlank        = 1 << 3,   
            AutoSelectAll       = 1 << 4,   
            EnterReturnsTrue    = 1 << 5,   
            CallbackCompletion  = 1 << 6,   
            CallbackHistory     = 1 << 7,   
            CallbackAlways      = 1 << 8,   
            CallbackCharFilter  = 1 << 9,   
            AllowTabInput       = 1 << 10,  
            CtrlEnterForNewLine = 1 << 11,  
            NoHorizontalScroll  = 1 << 12,  
            AlwaysInsertMode    = 1 << 13,  
            ReadOnly            = 1 << 14,  
            Password            = 1 << 15,  
            NoUndoRedo          = 1 << 16,  
            CharsScientific     = 1 << 17,  
            CallbackResize      = 1 << 18,  
            Multiline           = 1 << 20   
        }

        /// <summary>
        /// The members are numbered implicitly from 0, so their order must match the native
        /// ImGuiStyleVar exactly; inserting or reordering a member shifts every later index.
        /// </summary>
        public enum ImGuiStyleVar
        {
            // Enum name -----------------------// Member in ImGuiStyle structure (see ImGuiStyle for descriptions)
            Alpha,               // float     Alpha
            WindowPadding,       // ImVec2    WindowPadding
            WindowRounding,      // float     WindowRounding
            WindowBorderSize,    // float     WindowBorderSize
            WindowMinSize,       // ImVec2    WindowMinSize
            WindowTitleAlign,    // ImVec2    WindowTitleAlign
            ChildRounding,       // float     ChildRounding
            ChildBorderSize,     // float     ChildBorderSize
            PopupRounding,       // float     PopupRounding
            PopupBorderSize,     // float     PopupBorderSize
            FramePadding,        // ImVec2    FramePadding
            FrameRounding,       // float     FrameRounding
            FrameBorderSize,     // float     FrameBorderSize
            ItemSpacing,         // ImVec2    ItemSpacing
            ItemInnerSpacing,    // ImVec2    ItemInnerSpacing
            IndentSpacing,       // float     IndentSpacing
            ScrollbarSize,       // float     ScrollbarSize
            ScrollbarRounding,   // float     ScrollbarRounding
            GrabMinSize,         // float     GrabMinSize
            GrabRounding,        // float     GrabRounding
            TabRounding,         // float     TabRounding
            ButtonTextAlign,     // ImVec2    ButtonTextAlign
            SelectableTextAlign, // ImVec2    SelectableTextAlign
        }

        // Flags for ImGui::Begin()
        public enum ImGuiWindowFlags
        {
            None                   = 0,
            NoTitleBar             = 1 << 0,   // Disable title-bar
            NoResize               = 1 << 1,   // Disable user resizing with the lower-right grip
            NoMove                 = 1 << 2,   // Disable user moving the window
            NoScrollbar            = 1 << 3,   // Disable scrollbars (window can still scroll with mouse or programmatically)
            NoScrollWithMouse      = 1 << 4,   // Disable user vertically scrolling with mouse wheel. On child window, mouse wheel will be forwarded to the parent unless NoScrollbar is also set.
            NoCollapse             = 1 << 5,   // Disable user collapsing window by double-clicking on it
            AlwaysAutoResize       = 1 << 6,   // Resize every window to its content every frame
            NoBackground           = 1 << 7,   // Disable drawing background color (WindowBg, etc.) and outside border. Similar as using SetNextWindowBgAlpha(0.0f).
            NoSavedSettings        = 1 << 8,   // Never load/save settings in .ini file
            NoMouseInputs          = 1 << 9,   // Disable catching mouse, hovering test with pass through.
            MenuBar                = 1 << 10,  // Has a menu-bar
            HorizontalScrollbar    = 1 << 11,  // Allow horizontal scrollbar to appear (off by default). You may use SetNextWindowContentSize(ImVec2(width,0.0f)); prior to calling Begin() to specify width. Read code in imgui_demo in the "Horizontal Scrolling" section.
            NoFocusOnAppearing     = 1 << 12,  // Disable taking focus when transitioning from hidden to visible state
            NoBringToFrontOnFocus  = 1 << 13,  // Disable bringing window to front when taking focus (e.g. clicking on it or programmatically giving it focus)
            AlwaysVerticalScrollbar = 1 << 14, // Always show vertical scrollbar (even if ContentSize.y < Size.y)
            AlwaysHorizontalScrollbar = 1 << 15,// Always show horizontal scrollbar (even if ContentSize.x < Size.x)
            AlwaysUseWindowPadding = 1 << 16,  // Ensure child windows without border uses style.WindowPadding (ignored by default for non-bordered child windows, because more convenient)
            /// <summary>
            /// Bit 17 is not used here; the values must stay identical to the native flags.
            /// </summary>
            NoNavInputs            = 1 << 18,  // No gamepad/keyboard navigation within the window
            NoNavFocus             = 1 << 19,  // No focusing toward this window with gamepad/keyboard navigation (e.g. skipped by CTRL+TAB)
            UnsavedDocument        = 1 << 20,  // Display a dot next to the title. When used in a tab/docking context, tab is selected when clicking the X + closure is not assumed (will wait for user to stop submitting the tab). Otherwise closure is assumed when pressing the X, so if you keep submitting the tab may reappear at end of tab bar.
            NoNav = NoNavInputs | NoNavFocus,
            NoDecoration = NoTitleBar | NoResize | NoScrollbar | NoCollapse,
            NoInputs = NoMouseInputs | NoNavInputs | NoNavFocus,
        }

        /// <summary>
        /// The bool goes through an sbyte copy because the native side writes a one-byte flag; the
        /// window close button clears it, and the result is read back as true only when it is
        /// exactly 1.
        /// </summary>
        unsafe public static bool Begin(string name, ref bool open, ImGuiWindowFlags flags = ImGuiWindowFlags.None)
        {
            sbyte _open = (sbyte)(open == true ? 1 : 0);
            bool ret = Native.ImGui_Begin(name, &_open, flags);
            open = _open == 1 ? true : false;
            return ret;
        }

        /// <summary>
        /// A null open pointer means no close button is shown.
        /// </summary>
        unsafe public static bool Begin(string name, ImGuiWindowFlags flags = ImGuiWindowFlags.None)
        {
            return Native.ImGui_Begin(name, null, flags);
        }

        unsafe public static void End() { Native.ImGui_End(); }
        unsafe public static void Text(string text) { Native.ImGui_Text(text); }
        unsafe public static void TextWrapped(string text) { Native.ImGui_TextWrapped(text); }
        /// <summary>
        /// buffer has to hold at least one byte, since buffer[0] throws on an empty array, and
        /// buffersize must not be larger than buffer.Length or the native side can write past its
        /// end. The text is edited in place as null-terminated bytes.
        /// </summary>
        unsafe public static bool InputText(string label, byte[] buffer, int buffersize, ImGuiInputTextFlags flags = 0)
        {
            fixed (byte *buf = &buffer[0])
                return Native.ImGui_InputText(label, buf, buffersize, flags);
        }
        unsafe public static bool InputTextMultiline(string label, byte[] buffer, int buffersize, Vector2 size, ImGuiInputTextFlags flags)
        {
            fixed (byte* buf = &buffer[0])
                return Native.ImGui_InputTextMultiline(label, buf, buffersize, &size, flags);
        }
        public static bool IsItemActive() { return Native.ImGui_IsItemActive(); }
        public static void SetItemDefaultFocus() { Native.ImGui_SetItemDefaultFocus(); }

        /// <summary>
        /// v is pinned so the native call can edit the caller's variable directly; the return value
        /// is true when the value changed.
        /// </summary>
        unsafe public static bool InputFloat(string label, ref float v, float step, float step_fast, int precision)
        {
            fixed(float *val = &v)
                return Native.ImGui_InputFloat(label, val, step, step_fast, precision);
        }

        /// <summary>
        /// Vector2 and Vector3 are passed as pointers to contiguous floats, so their layouts must
        /// remain 2 and 3 packed floats.
        /// </summary>
        unsafe public static bool InputVector2(string label, ref Vector2 vec, int precision)
        {
            fixed (Vector2 *val = &vec)
                return Native.ImGui_InputFloat2(label, val, precision);
        }

        unsafe public static bool InputVector3(string label, ref Vector3 vec, int precision = -1)
        {
            fixed (Vector3 *val = &vec)
                return Native.ImGui_InputFloat3(label, val, precision);
        }

        unsafe public static bool InputDouble(string label, ref double v, double step, double step_fast)
        {
            fixed (double* val = &v)
                return Native.ImGui_InputDouble(label, val, step, step_fast);
        }

        /// <summary>
        /// The defaults of 1 and 100 are the steps applied by the +/- buttons for a normal click
        /// and for a fast (Ctrl-held) click.
        /// </summary>
        unsafe public static bool InputInt(string label, ref int v, int step = 1, int step_fast = 100)
        {
            fixed (int* val = &v)
                return Native.ImGui_InputInt(label, val, step, step_fast);
        }

        unsafe public static bool SliderFloat(string label, ref float v, float min, float max)
        {
            fixed (float* val = &v)
                return Native.ImGui_SliderFloat(label, val, min, max);
        }

        unsafe public static bool SliderVector2(string label, ref Vector2 vec, float min, float max)
        {
            fixed (Vector2* val = &vec)
                return Native.ImGui_SliderFloat2(label, val, min, max);
        }

        unsafe public static bool SliderVector3(string label, ref Vector3 vec, float min, float max)
        {
            fixed (Vector3* val = &vec)
                return Native.ImGui_SliderFloat3(label, val, min, max);
        }

        /// <summary>
        /// Same sbyte round-trip as Begin; the return value is true on the frame the box is
        /// clicked.
        /// </summary>
        unsafe public static bool CheckBox(string label, ref bool v)
        {
            sbyte _v = (sbyte)(v == true ? 1 : 0);
            bool ret = Native.ImGui_CheckBox(label, &_v);
            v = _v == 1 ? true : false;
            return ret;
        }

        public enum TreeNodeFlags
        {
            None                 = 0,
            Selected             = 1 << 0,   // Draw as selected
            Framed               = 1 << 1,   // Draw frame with background (e.g. for CollapsingHeader)
            AllowItemOverlap     = 1 << 2,   // Hit testing to allow subsequent widgets to overlap this one
            NoTreePushOnOpen     = 1 << 3,   // Don't do a TreePush() when open (e.g. for CollapsingHeader) = no extra indent nor pushing on ID stack
            NoAutoOpenOnLog      = 1 << 4,   // Don't automatically and temporarily open node when Logging is active (by default logging will automatically open tree nodes)
            DefaultOpen          = 1 << 5,   // Default node to be open
            OpenOnDoubleClick    = 1 << 6,   // Need double-click to open node
            OpenOnArrow          = 1 << 7,   // Only open when clicking on the arrow part. If ImGuiTreeNodeFlags_OpenOnDoubleClick is also set, single-click arrow or double-click all box to open.
            Leaf                 = 1 << 8,   // No collapsing, no arrow (use as a convenience for leaf nodes).
            Bullet               = 1 << 9,   // Display a bullet instead of arrow
            FramePadding         = 1 << 10,  // Use FramePadding (even for an unframed text node) to vertically align text baseline to regular widget height. Equivalent to calling AlignTextToFramePadding().
            SpanAvailWidth = 1 << 11,  // Extend hit box to the right-most edge, even if not framed. This is not the default in order to allow adding other items on the same line without using AllowItemOverlap mode.
            NavLeftJumpsBackHere = 1 << 13,  // (WIP) Nav: left direction may move to this TreeNode() from any of its child (items submitted between TreeNode and TreePop)
            /// <summary>
            /// Composite flag matching Dear ImGui's CollapsingHeader: it is framed, does not push
            /// onto the tree, and needs no TreePop.
            /// </summary>
            CollapsingHeader = Framed | NoTreePushOnOpen | NoAutoOpenOnLog
        }

        /// <summary>
        /// When this returns true the caller must call TreePop; when it returns false it must not.
        /// </summary>
        public static bool TreeNode(string label)
        {
            return Native.ImGui_TreeNode(label);
        }

        public static bool TreeNodeEx(string label, TreeNodeFlags flags)
        {
            return Native.ImGui_TreeNodeEx(label, flags);
        }

        public static void TreePop()
        {
            Native.ImGui_TreePop();
        }

        /// <summary>
        /// flags is forwarded untyped as native ImGuiComboFlags. Call EndCombo only when this
        /// returns true.
        /// </summary>
        public static bool BeginCombo(string label, string preview, int flags = 0)
        {
            return Native.ImGui_BeginCombo(label, preview, flags);
        }

        public static void EndCombo()
        {
            Native.ImGui_EndCombo();
        }

        /// <summary>
        /// A size of zero lets Dear ImGui pick the size automatically.
        /// </summary>
        unsafe public static bool Selectable(string label, bool selected, int flags = 0, Vector2 size = default)
        {
            return Native.ImGui_Selectable(label, selected, flags, &size);
        }

        unsafe public static bool CollapsingHeader(string label, TreeNodeFlags flags = TreeNodeFlags.None)
        {
            return Native.ImGui_CollapsingHeader(label, null, flags);
        }

        /// <summary>
        /// When the close button is clicked open becomes false, and the caller should stop drawing
        /// the header.
        /// </summary>
        unsafe public static bool CollapsingHeader(string label, ref bool open, TreeNodeFlags flags = TreeNodeFlags.None)
        {
            sbyte _open = (sbyte)(open == true ? 1 : 0);
            bool ret = Native.ImGui_CollapsingHeader(label, &_open, flags);
            open = _open == 1 ? true : false;
            return ret;
        }

        public static bool IsItemClicked(int mouseButton = 0)
        {
            return Native.ImGui_IsItemClicked(mouseButton);
        }

        public static float GetTreeNodeToLabelSpacing()
        {
            return Native.ImGui_GetTreeNodeToLabelSpacing();
        }
        
        public static float GetFontSize()
        {
            return Native.ImGui_GetFontSize();
        }

        public static bool IsKeyDown(KeyCode key)
        {
            return Native.ImGui_IsKeyDown(key);
        }

        public static void Indent(float indent)
        {
            Native.ImGui_Indent(indent);
        }
        public static void Unindent(float indent)
        {
            Native.ImGui_Unindent(indent);
        }

        public static void PushStyleVar(ImGuiStyleVar idx, float val)
        {
            Native.ImGui_PushStyleVarFloat(idx, val);
        }

        unsafe public static void PushStyleVar(ImGuiStyleVar idx, Vector2 val)
        {
            Native.ImGui_PushStyleVarVec2(idx, &val);
        }

        /// <summary>
        /// count must not exceed the number of earlier PushStyleVar calls in this frame.
        /// </summary>
        public static void PopStyleVar(int count = 1)
        {
            Native.ImGui_PopStyleVar(count);
        }

        /// <summary>
        /// A w of -1 means the default item spacing is used.
        /// </summary>
        public static void SameLine(float x = 0.0f, float w = -1)
        {
            Native.ImGui_SameLine(x, w);
        }

        public static void AlignTextToFramePadding()
        {
            Native.ImGui_AlignTextToFramePadding();
        }

        public static bool IsPopupOpen(string id)
        {
            return Native.ImGui_IsPopupOpen(id);
        }

        public static void OpenPopup(string id)
        {
            Native.ImGui_OpenPopup(id);
        }

        /// <summary>
        /// Call EndPopup only when this returns true; the popup appears only after OpenPopup has
        /// been called with the same id.
        /// </summary>
        public static bool BeginPopupModal(string name, ImGuiWindowFlags flags = ImGuiWindowFlags.None)
        {
            return Native.ImGui_BeginPopupModal(name, flags);
        }

        public static void EndPopup()
        {
            Native.ImGui_EndPopup();
        }

        public static void CloseCurrentPopup()
        {
            Native.ImGui_CloseCurrentPopup();
        }

        unsafe public static bool Button(string label, Vector2 size)
        {
            return Native.ImGui_Button(label, &size);
        }

        /// <summary>
        /// Each push needs a matching pop from the native PopItemWidth, which this class does not
        /// wrap.
        /// </summary>
        public static void PushItemWidth(float item_width)
        {
            Native.ImGui_PushItemWidth(item_width);
        }
    }
}
