/*
 * Drives the editor's scene tree panel and inspector: each GUI frame it draws the tree, applies
 * tree clicks to the selection, then draws editable fields for the node picked last. The selection
 * lives in _selectedNodes and is also changed by viewport clicks, Ctrl+A and the Delete dialog,
 * with each node's SetSelected flag kept in step. BuildTree numbers visible rows in preorder and
 * records expanded nodes, and TraverseSelect reuses that numbering in the same frame to select a
 * Shift-click range. The inspector finds properties marked with InspectableAttribute by reflection
 * and keeps per-component widget state in a cache that is cleared whenever the inspected node
 * changes.
 */
using NorreLor;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace NorreLor
{
    [BENoSerialize]
    class SceneGraphController : Controller, IRootComponent
    {
        /// <summary>
        /// Widget state per component: cached attributes, ID labels, text buffers and enum pickers.
        /// It is cleared when a different node is inspected, so values seeded from a component are
        /// read again after a selection change.
        /// </summary>
        Dictionary<Component, ComponentPropertyCache> InspectorComponentCache = new Dictionary<Component, ComponentPropertyCache>();
        /// <summary>
        /// Current selection keyed by node ID; entries must stay in step with each node's
        /// SetSelected flag.
        /// </summary>
        Dictionary<uint, SceneNode> _selectedNodes = new Dictionary<uint, SceneNode>();
        /// <summary>
        /// Node shown in the inspector; once RenderSceneTreeView returns it is either null or a
        /// member of the selection.
        /// </summary>
        SceneNode _lastSelectedNode = null;
        /// <summary>
        /// Node the inspector drew last frame; a mismatch marks a selection change that resets the
        /// cache and title.
        /// </summary>
        SceneNode _lastInspectedNode = null;
        /// <summary>
        /// Preorder row index of the anchor for Shift-click ranges, -1 until a row is clicked
        /// without Shift.
        /// </summary>
        int _lastClickedIdx = -1;
        /// <summary>
        /// IDs of the nodes the tree drew expanded this frame, so TraverseSelect numbers the rows
        /// as BuildTree did.
        /// </summary>
        HashSet<uint> _openNodes = new HashSet<uint>();
        /// <summary>
        /// Inspector window title containing the node name; null while nothing is selected.
        /// </summary>
        string _inspectTitle = null;
        /// <summary>
        /// Set by the Delete key and kept until the dialog's Yes or Cancel clears it.
        /// </summary>
        bool _showDeleteConfirm = false;

        public override void Preprocess()
        {
        }

        public override void OnKeyPressed(KeyCode key)
        {
            // Delete only requests the confirmation dialog, which OnUpdateGUI draws; nothing is
            // destroyed here and an empty selection is ignored.
            if (key == KeyCode.KEY_DELETE && !Engine.InputGameMode)
            {
                if (_selectedNodes.Count > 0)
                    _showDeleteConfirm = true;
            }

            // F1 saves the whole scene to a fixed file path and F3 loads it back from the same
            // file.
            if(key == KeyCode.KEY_F1 && !Engine.InputGameMode)
            {
                Scene.SaveScene(@"C:\tempextract\scene.txt");
            }
            else if (key == KeyCode.KEY_F3 && !Engine.InputGameMode)
            {
                Scene.LoadScene(@"C:\tempextract\scene.txt");
            }

            // Ctrl+A adds every node of the flattened graph not yet selected, skipping IDs already
            // present so Add cannot throw; the inspected node is left unchanged.
            if (key == KeyCode.KEY_A && ImGui.KeyCtrl && !Engine.InputGameMode)
            {
                foreach(var node in Scene.GetFlattenedSceneGraph(false))
                {
                    if(!_selectedNodes.ContainsKey(node.ID))
                    {
                        _selectedNodes.Add(node.ID, node);
                        node.SetSelected(true);
                    }
                }
            }
        }

        public override void OnMouseButtonDown(MouseButton button)
        {
            if(button == MouseButton.LEFT && !Engine.InputGameMode)
            {
                var camera = Scene.DefaultCamera; // In the editor active camera is always the default one 
                // Clicking a node that is already selected keeps the whole selection, so a
                // multi-selection survives; clicking any other node replaces the selection with
                // that one node and inspects it.
                if (Scene.PickSceneNode(camera, out var clickedNode))
                {
                    if (!_selectedNodes.ContainsKey(clickedNode.ID))
                    {
                        // Destroyed entries are skipped when clearing flags; only live nodes get
                        // SetSelected(false).
                        foreach (var node in _selectedNodes)
                            if(!node.Value.Destroyed)
                                node.Value.SetSelected(false);

                        _selectedNodes.Clear();
                        _selectedNodes.Add(clickedNode.ID, clickedNode);
                        clickedNode.SetSelected(true);
                        _lastSelectedNode = clickedNode;
                    }
                }
                else
                {
                    // A click on empty space clears both the selection and the inspected node.
                    foreach (var node in _selectedNodes)
                        if(!node.Value.Destroyed)
                            node.Value.SetSelected(false);

                    _selectedNodes.Clear();
                    _lastSelectedNode = null;
                }
            }
        }

        public override void OnUpdateGUI()
        {
            // The tree runs first because it updates the selection and _lastSelectedNode that the
            // inspector reads in this same frame; the dialog is drawn last.
            RenderSceneTreeView();           
            RenderInspector();

            // The flag stays set while the selection is non-empty, so the dialog is drawn again
            // each frame until it is answered.
            if (_showDeleteConfirm)
                if (_selectedNodes.Count > 0)
                    DialogDeleteSelected();
        }

        void DialogDeleteSelected()
        {
            // The popup is reopened on any frame it is not open; the part after ## is only its
            // ImGui ID, not shown text.
            if (!ImGui.IsPopupOpen("Delete nodes##DeleteNodes?"))
                ImGui.OpenPopup("Delete nodes##DeleteNodes?");

            if (ImGui.BeginPopupModal("Delete nodes##DeleteNodes?", ImGui.ImGuiWindowFlags.NoResize | ImGui.ImGuiWindowFlags.NoTitleBar | ImGui.ImGuiWindowFlags.NoMove))
            {
                if (_selectedNodes.Count == 1)
                    ImGui.Text("Delete the selected node?");
                else
                    ImGui.Text("Delete the selected nodes?");

                if (ImGui.Button("Yes", new Vector2(80.0f, 0.0f)))
                {
                    // Yes destroys every selected node and empties the selection;
                    // _lastSelectedNode is nulled by the next tree pass.
                    foreach (var node in _selectedNodes.Values)
                        node.Destroy();

                    _selectedNodes.Clear();
                    ImGui.CloseCurrentPopup();
                    _showDeleteConfirm = false;
                }

                ImGui.SameLine();

                // Cancel or Escape closes the dialog and keeps the selection as it was.
                if (ImGui.Button("Cancel", new Vector2(80.0f, 0.0f)) || ImGui.IsKeyDown(KeyCode.KEY_ESCAPE))
                {
                    ImGui.CloseCurrentPopup();
                    _showDeleteConfirm = false;
                }

                ImGui.EndPopup();
            }
        }

        void RenderSceneTreeView()
        {
            if (ImGui.Begin("Scene", ImGui.ImGuiWindowFlags.NoCollapse | ImGui.ImGuiWindowFlags.NoSavedSettings))
            {
                // idx counts preorder rows starting at 0 for the root; BuildTree reports the
                // clicked node and its row through the ref arguments.
                int idx = 0;
                SceneNode sceneNodeClicked = null;
                int clickedIdx = -1;

                // HACK: no ImGui API to disable defaultIndent
                ImGui.Unindent(ImGui.GetTreeNodeToLabelSpacing() - (15.0f));

                // The two style pushes tighten indent and row spacing for the tree and are undone
                // together by PopStyleVar(2); the Unindent above is reversed by the matching
                // Indent below.
                ImGui.PushStyleVar(ImGui.ImGuiStyleVar.IndentSpacing, 10.0f);
                ImGui.PushStyleVar(ImGui.ImGuiStyleVar.ItemSpacing, new Vector2(0.0f, 0.0f));

                // Cleared before drawing so it holds only nodes expanded this frame, which the
                // Shift range below depends on.
                _openNodes.Clear();
                BuildTree(Scene.RootNode, ref sceneNodeClicked, ref clickedIdx, ref idx);

                ImGui.PopStyleVar(2);

                // HACK: no ImGui API to disable defaultIndent 
                ImGui.Indent(ImGui.GetTreeNodeToLabelSpacing() - (15.0f));

                if (sceneNodeClicked != null)
                {
                    // A plain click replaces the selection with the clicked node, Ctrl toggles the
                    // node in or out, and Shift selects a range of rows.
                    if(!ImGui.KeyShift)
                    {
                        if (ImGui.KeyCtrl)
                        {
                            if(!_selectedNodes.ContainsKey(sceneNodeClicked.ID))
                            {
                                _selectedNodes.Add(sceneNodeClicked.ID, sceneNodeClicked);
                                sceneNodeClicked.SetSelected(true);
                            }
                            else
                            {
                                // Deselecting here can leave _lastSelectedNode outside the
                                // selection; the checks after the window reassign it.
                                _selectedNodes.Remove(sceneNodeClicked.ID);
                                sceneNodeClicked.SetSelected(false);
                            }                            
                        }
                        else
                        {
                            foreach (var node in _selectedNodes)
                                if(!node.Value.Destroyed)
                                    node.Value.SetSelected(false);
                            
                            _selectedNodes.Clear();

                            _selectedNodes.Add(sceneNodeClicked.ID, sceneNodeClicked);
                            sceneNodeClicked.SetSelected(true);
                        }
                    }
                    else
                    {
                        // Shift needs an anchor row. The range runs from the smaller to the larger
                        // of anchor and clicked row, both inclusive: anchor 2 with a Shift-click
                        // on row 5 selects rows 2, 3, 4 and 5, and anchor 5 with a click on row 2
                        // gives the same. Clicking the anchor row itself changes nothing, and
                        // Shift-clicks never move the anchor, so successive ranges share it.
                        if(clickedIdx != -1 && _lastClickedIdx != -1)
                        {
                            if(clickedIdx > _lastClickedIdx)
                            { 
                                foreach (var node in _selectedNodes)
                                    if(!node.Value.Destroyed)
                                        node.Value.SetSelected(false);

                                // Clearing first is required because TraverseSelect adds with Add,
                                // which throws on an ID already present.
                                _selectedNodes.Clear();
                                // Numbering restarts at 0 at the root, as in BuildTree, so row
                                // numbers match the ones just drawn.
                                idx = 0;
                                TraverseSelect(Scene.RootNode, _lastClickedIdx, clickedIdx, ref idx);
                            }
                            else if(clickedIdx < _lastClickedIdx)
                            {
                                foreach (var node in _selectedNodes)
                                    if(!node.Value.Destroyed)
                                        node.Value.SetSelected(false);

                                _selectedNodes.Clear();
                                idx = 0;
                                TraverseSelect(Scene.RootNode, clickedIdx, _lastClickedIdx, ref idx);
                            }
                        }
                    }
                }               
                ImGui.End();
            }

            // These checks run every frame, even when the window is not drawn: an empty selection
            // nulls _lastSelectedNode, and if it left the selection it becomes the first remaining
            // entry.
            if (_lastSelectedNode != null && _selectedNodes.Count == 0)
            {
                _lastSelectedNode = null;                
            }

            if (_lastSelectedNode != null && !_selectedNodes.ContainsKey(_lastSelectedNode.ID))
            {
                _lastSelectedNode = _selectedNodes.FirstOrDefault().Value;
            }
        }

        void BuildTree(SceneNode node, ref SceneNode nodeClicked, ref int clickedIdx, ref int idx)
        {
            // A destroyed node draws nothing, but its caller has already advanced idx, so it still
            // uses up a row number.
            if (node.Destroyed)
                return;

            var flags = _selectedNodes.ContainsKey(node.ID) ? ImGui.TreeNodeFlags.Selected : 0;
            // OpenOnArrow and OpenOnDoubleClick let a single click on the label select the row
            // without toggling its expansion.
            flags  = ImGui.TreeNodeFlags.OpenOnArrow | ImGui.TreeNodeFlags.OpenOnDoubleClick | ImGui.TreeNodeFlags.SpanAvailWidth | flags;

            // The root starts expanded.
            if (node.Parent == null)
                flags |= ImGui.TreeNodeFlags.DefaultOpen;

            if (node.Children.Count > 0 )
            {                
                // A null name falls back to the label SceneNode.
                var nodeOpen = ImGui.TreeNodeEx( node.Name == null ? "SceneNode" : node.Name,  flags); 
                if (ImGui.IsItemClicked(0))
                {
                    // The anchor row and inspected node move only on a non-Shift click on an
                    // unselected row; the clicked row and node are reported for every click.
                    if(!ImGui.KeyShift && !_selectedNodes.ContainsKey(node.ID))
                    {
                        _lastClickedIdx = idx;
                        _lastSelectedNode = node;
                    }

                    clickedIdx = idx;
                    nodeClicked = node;
                }

                if (nodeOpen)
                {
                    // Children are numbered only inside open nodes, and the ID is recorded so
                    // TraverseSelect skips the same collapsed subtrees. For root 0 with children A
                    // and B, where A is open with one child A1: A is row 1, A1 row 2 and B row 3.
                    _openNodes.Add(node.ID);
                    foreach (var child in node.Children)
                    {                        
                        ++idx;
                        BuildTree(child, ref nodeClicked, ref clickedIdx, ref idx);
                    }
                    // TreePop runs only when TreeNodeEx reported open, matching the push it made.
                    ImGui.TreePop();
                }
            }
            else
            {
                // Add Leaf flag
                flags = ImGui.TreeNodeFlags.Leaf | ImGui.TreeNodeFlags.NoTreePushOnOpen | flags;
                // NoTreePushOnOpen means a leaf pushes nothing, so no TreePop follows.
                ImGui.TreeNodeEx( node.Name == null ? "SceneNode" : node.Name, flags);                
                if (ImGui.IsItemClicked(0))
                {
                    if (!ImGui.KeyShift && !_selectedNodes.ContainsKey(node.ID))
                    {
                        _lastClickedIdx = idx;
                        _lastSelectedNode = node;
                    }

                    clickedIdx = idx;
                    nodeClicked = node;
                }
            }
        }

        /// <summary>
        /// Selects every node whose preorder index lies in [start, end], numbering as BuildTree
        /// does: a destroyed node keeps its index but is not selected, and the children of
        /// destroyed and collapsed nodes are not numbered.
        /// </summary>
        void TraverseSelect(SceneNode node, int start, int end, ref int idx)
        {
            // Once idx passes end no later row can be in range, so the walk stops here; a
            // destroyed node keeps the index its caller gave it.
            if (idx > end || node.Destroyed)
                return;

            // The node's own index is saved before its children advance idx.
            var cached = idx;

            // _openNodes comes from this frame's BuildTree, so only subtrees drawn expanded are
            // numbered.
            if(node.Children.Count > 0 && _openNodes.Contains(node.ID))
            {
                foreach (var child in node.Children)
                {                    
                    ++idx;
                    TraverseSelect(child, start, end, ref idx);
                }
            }

            // Nodes are added after their children, using the saved index rather than the advanced
            // one.
            if(cached >= start && cached <= end)
            {
                _selectedNodes.Add(node.ID, node);
                node.SetSelected(true);
            }
        }

        void RenderInspector()
        {
            // The title is built here only when none exists; a switch between nodes is handled by
            // RenderInspector_SceneNode, which rewrites it.
            if (_inspectTitle == null && _lastSelectedNode != null)
            {
                _inspectTitle = "Inspector (" + (_lastSelectedNode.Name == null ? "SceneNode" : _lastSelectedNode.Name) + ")###Inspector";
            }
            else if (_inspectTitle != null && _lastSelectedNode == null)
                _inspectTitle = null;

            // The ###Inspector suffix fixes the window ID, so the shown title can follow the node
            // name without ImGui treating it as a new window.
            if (ImGui.Begin( _inspectTitle == null ? "Inspector###Inspector" : _inspectTitle , ImGui.ImGuiWindowFlags.NoCollapse | ImGui.ImGuiWindowFlags.NoSavedSettings))
            {
                // A destroyed inspected node is dropped here, so the panel falls back to the empty
                // message.
                if (_lastSelectedNode == null || _lastSelectedNode.Destroyed)
                {
                    _lastSelectedNode = null;
                    ImGui.TextWrapped("No SceneNode selected");
                }
                else
                    RenderInspector_SceneNode(_lastSelectedNode);

                ImGui.End();
            }
        }

        void RenderInspector_SceneNode(SceneNode node)
        {
            // Cache widgets on selection change
            if(node != _lastInspectedNode)
            {
                // Cached text buffers and enum pickers hold values read when they were made, so
                // they are discarded and seeded again from the new node's components.
                InspectorComponentCache.Clear();
                // The caller passes _lastSelectedNode, so the title names the node being drawn.
                _inspectTitle = "Inspector (" + (_lastSelectedNode.Name == null ? "SceneNode" : _lastSelectedNode.Name) + ")###Inspector";
            }                

            _lastInspectedNode = node;

            // Render transform for all non-root nodes
            if (node.Parent != null)
            {
                // Position, rotation and scale are read each frame and written back only when a
                // field reports an edit.
                if (ImGui.CollapsingHeader("Transform", ImGui.TreeNodeFlags.DefaultOpen))
                {
                    ImGui.AlignTextToFramePadding();
                    ImGui.Text("Position");
                    ImGui.SameLine(60);

                    var position = node.Position;

                    if (ImGui.InputVector3("##Position", ref position))
                        node.Position = position;

                    ImGui.AlignTextToFramePadding();
                    ImGui.Text("Rotation");
                    ImGui.SameLine(60);

                    // Rotation is edited as Euler angles in degrees and converted back to a
                    // quaternion only on change.
                    QuatToEuler(node.Orientation, out var euler);

                    if (ImGui.InputVector3("##Rotation", ref euler))
                    {
                        EulerToQuat(euler, out var rotate);
                        node.Orientation = rotate;
                    }

                    ImGui.AlignTextToFramePadding();
                    ImGui.Text("Scale");
                    ImGui.SameLine(60);

                    var scale = node.Scale;

                    if (ImGui.InputVector3("##Scale", ref scale))
                        node.Scale = scale;
                }
            }

            // Render property fields for components
            foreach (var component in node.Components)
            {
                var type = component.GetType();
                // Only public properties marked with InspectableAttribute are shown; props is a
                // lazy query, evaluated again by Count and by the loop below.
                var props = type.GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(InspectableAttribute)));

                // The header's close button sets alive to false; the component is then destroyed
                // after its fields are drawn.
                bool alive = true;

                if(props.Count() == 0)
                {
                    // With no inspectable properties the header is a leaf, shown only so the
                    // component can be closed.
                    ImGui.CollapsingHeader(type.Name, ref alive, ImGui.TreeNodeFlags.Leaf);
                }
                else if (ImGui.CollapsingHeader(type.Name, ref alive, ImGui.TreeNodeFlags.DefaultOpen))
                {
                    if(InspectorComponentCache.TryGetValue(component, out var fieldCache) == false)
                    {
                        fieldCache = new ComponentPropertyCache();
                        InspectorComponentCache.Add(component, fieldCache);
                    }

                    foreach (var prop in props)
                    {
                        if (fieldCache.Attribs == null)
                            fieldCache.Attribs = new Dictionary<string, InspectableAttribute>();

                        // The attribute is reflected once per property name and reused on later
                        // frames.
                        if(fieldCache.Attribs.TryGetValue(prop.Name, out var attrib) == false)
                        {
                            attrib = (InspectableAttribute)Attribute.GetCustomAttribute(prop, typeof(InspectableAttribute));
                            fieldCache.Attribs.Add(prop.Name, attrib);
                        }

                        if (fieldCache.PropLabels == null)
                            fieldCache.PropLabels = new Dictionary<string, string>();

                        // The ## label gives the widget a per-property ID with no visible text,
                        // since the name is drawn by ImGui.Text beside it.
                        if (fieldCache.PropLabels.TryGetValue(prop.Name, out var propLabel) == false)
                        {
                            propLabel = $"##{prop.Name}";
                            fieldCache.PropLabels.Add(prop.Name, propLabel);
                        }

                        // Strings are edited in a fixed-size buffer sized by the attribute's
                        // TextBufferSize and seeded once from the property, so changes made
                        // elsewhere appear only after the inspected node changes.
                        if (prop.PropertyType == typeof(String))
                        {
                            if (fieldCache.TextBuffers == null)
                                fieldCache.TextBuffers = new Dictionary<string, ImGuiTextBuffer>();

                            if(fieldCache.TextBuffers.TryGetValue(prop.Name, out var buffer) == false)
                            {
                                buffer = new ImGuiTextBuffer(attrib.TextBufferSize);
                                var propValue = prop.GetValue(component) as string;
                                buffer.SetString(propValue);
                                fieldCache.TextBuffers.Add(prop.Name, buffer);
                            }

                            ImGui.Text(prop.Name);
                            ImGui.SameLine(100);
                            ImGui.PushItemWidth(-1);

                            if (ImGui.InputText(propLabel, buffer.Buffer, buffer.Size))
                                buffer.Modified = true;

                            // The setter runs once the field is no longer active after an edit,
                            // not on every keystroke.
                            if(!ImGui.IsItemActive() && buffer.Modified)
                            {
                                var value = buffer.GetString();
                                buffer.Modified = false;
                                prop.SetValue(component, value);
                            }
                        }
                        else if (prop.PropertyType == typeof(bool))
                        {
                            ImGui.Text(prop.Name);
                            ImGui.SameLine(100);

                            // Bool, float, double, int and vector fields are read fresh each frame
                            // and set only when the widget reports a change.
                            var value = (bool)prop.GetValue(component);

                            if (ImGui.CheckBox(propLabel, ref value))
                                prop.SetValue(component, value);
                        }
                        else if (prop.PropertyType == typeof(float))
                        {
                            ImGui.Text(prop.Name);
                            ImGui.SameLine(100);
                            ImGui.PushItemWidth(-1);

                            var value = (float)prop.GetValue(component);

                            // Step buttons move by 0.1, with 1.0 as the fast step; the digits
                            // shown come from the attribute's Precision.
                            if (ImGui.InputFloat(propLabel, ref value, 0.1f, 1.0f, attrib.Precision))
                                prop.SetValue(component, value);
                        }
                        else if (prop.PropertyType == typeof(double))
                        {
                            ImGui.Text(prop.Name);
                            ImGui.SameLine(100);
                            ImGui.PushItemWidth(-1);

                            var value = (double)prop.GetValue(component);

                            if (ImGui.InputDouble(propLabel, ref value, 0.1, 1.0))
                                prop.SetValue(component, value);
                        }
                        else if(prop.PropertyType == typeof(Int32))
                        {
                            ImGui.Text(prop.Name);
                            ImGui.SameLine(100);
                            ImGui.PushItemWidth(-1);

                            var value = (int)prop.GetValue(component);

                            if (ImGui.InputInt(propLabel, ref value))
                                prop.SetValue(component, value);
                        }
                        else if (prop.PropertyType == typeof(Vector2))
                        {
                            ImGui.Text(prop.Name);
                            ImGui.SameLine(100);
                            ImGui.PushItemWidth(-1);

                            var value = (Vector2)prop.GetValue(component);

                            if (ImGui.InputVector2(propLabel, ref value, attrib.Precision))
                                prop.SetValue(component, value);
                        }
                        else if (prop.PropertyType == typeof(Vector3))
                        {
                            ImGui.Text(prop.Name);
                            ImGui.SameLine(100);
                            ImGui.PushItemWidth(-1);

                            var value = (Vector3)prop.GetValue(component);

                            // With UseSlider set the vector is edited by sliders limited to
                            // FloatMin..FloatMax, otherwise by plain inputs.
                            if (!attrib.UseSlider)
                            {
                                if (ImGui.InputVector3(propLabel, ref value, attrib.Precision))
                                    prop.SetValue(component, value);
                            }
                            else
                            {
                                if (ImGui.SliderVector3(propLabel, ref value, attrib.FloatMin, attrib.FloatMax))
                                    prop.SetValue(component, value);
                            }        
                        }
                        else if (prop.PropertyType == typeof(Quaternion))
                        {
                            ImGui.Text(prop.Name);
                            ImGui.SameLine(100);
                            ImGui.PushItemWidth(-1);

                            // Quaternion properties go through the same degree-based Euler
                            // conversion as the Transform rotation.
                            QuatToEuler((Quaternion)prop.GetValue(component), out var euler);

                            if (ImGui.InputVector3(propLabel, ref euler, attrib.Precision))
                            {
                                EulerToQuat(euler, out var rotate);
                                prop.SetValue(component, rotate);
                            }                                
                        }
                        else if(prop.PropertyType.IsEnum)
                        {
                            if (fieldCache.Enums == null)
                                fieldCache.Enums = new Dictionary<string, ImGuiEnumObject>();

                            if(fieldCache.Enums.TryGetValue(prop.Name, out var enumObj) == false)
                            {
                                // The picker is seeded once from the current value; the cast to
                                // int unboxes it, which requires an enum whose underlying type is
                                // int.
                                enumObj = new ImGuiEnumObject(prop.PropertyType, (int)prop.GetValue(component));
                                fieldCache.Enums.Add(prop.Name, enumObj);
                            }

                            ImGui.Text(prop.Name);
                            ImGui.SameLine(100);
                            ImGui.PushItemWidth(-1);

                            // The preview shows the cached entry, and choosing item i writes
                            // EnumValues[i] to the property and moves Selected to i.
                            if (ImGui.BeginCombo(propLabel, enumObj.EnumTexts[enumObj.Selected]))
                            {
                                for (int i = 0; i < enumObj.EnumSize; i++)
                                {
                                    bool isSelected = (i == enumObj.Selected);
                                    if (ImGui.Selectable(enumObj.EnumTexts[i], isSelected))
                                    {
                                        enumObj.Selected = i;
                                        prop.SetValue(component, enumObj.EnumValues[i]);
                                    }

                                    // Focus goes to the current entry when the list opens.
                                    if(isSelected)
                                        ImGui.SetItemDefaultFocus();
                                }

                                ImGui.EndCombo();
                            }    
                        }
                    }
                }

                if (!alive)
                    component.Destroy();
            }
        }

        void QuatToEuler(Quaternion rotation, out Vector3 euler)
        {
            float xsqr = rotation.X * rotation.X;
            float ysqr = rotation.Y * rotation.Y;
            float zsqr = rotation.Z * rotation.Z;

            float xy = rotation.X * rotation.Y;
            float zw = rotation.Z * rotation.W;

            float zx = rotation.Z * rotation.X;
            float yw = rotation.Y * rotation.W;
            float yz = rotation.Y * rotation.Z;
            float xw = rotation.X * rotation.W;

            // Y comes from asin(2(yw - zx)); all three angles stay in radians until the conversion
            // at the end.
            euler.Y = (float)Math.Asin(2 * (yw - zx));

            // When cos(Y) is near zero, Y is about ±90 degrees and X and Z cannot be separated, so
            // X is fixed at 0 and the combined turn goes into Z.
            if (Math.Cos(euler.Y) > 1e-6f)
            {
                // For a 90 degree turn about Z, q = (0, 0, 0.7071, 0.7071): Y = asin(0) = 0, Z =
                // atan2(2·0.5, 1 − 2·0.5) = atan2(1, 0) = 90 degrees, and X = atan2(0, 1) = 0.
                euler.Z = (float)Math.Atan2(2 * (xy + zw), 1 - 2 * (ysqr + zsqr));
                euler.X = (float)Math.Atan2(2 * (yz + xw), (1 - 2 * (ysqr + xsqr)));
            }
            else
            {
                euler.Z = (float)Math.Atan2(2 * (zw - xy), 2 * (zx + yw));
                euler.X = 0;
            }

            euler.X = MathHelper.RadiansToDegrees(euler.X);
            euler.Y = MathHelper.RadiansToDegrees(euler.Y);
            euler.Z = MathHelper.RadiansToDegrees(euler.Z);
        }

        void EulerToQuat(Vector3 euler, out Quaternion rotation)
        {
            // Input is in degrees; the sine and cosine of each half angle build the quaternion.
            // For (0, 0, 90) the half Z angle is 45 degrees, giving X = 0, Y = 0, Z = 0.7071, W =
            // 0.7071, which QuatToEuler turns back into (0, 0, 90); all zeros give (0, 0, 0, 1).
            euler.X = MathHelper.DegreesToRadians(euler.X);
            euler.Y = MathHelper.DegreesToRadians(euler.Y);
            euler.Z = MathHelper.DegreesToRadians(euler.Z);

            // http://en.wikipedia.org/wiki/Conversion_between_quaternions_and_Euler_angles

            Vector3 rot = euler * 0.5f;

            float sinx = (float)Math.Sin(rot.X);
            float cosx = (float)Math.Cos(rot.X);
            float siny = (float)Math.Sin(rot.Y);
            float cosy = (float)Math.Cos(rot.Y);
            float sinz = (float)Math.Sin(rot.Z);
            float cosz = (float)Math.Cos(rot.Z);

            float cxcy = cosx * cosy;
            float sxsy = sinx * siny;

            rotation.X = sinx * cosy * cosz - sinz * siny * cosx;
            rotation.Y = siny * cosx * cosz + sinz * sinx * cosy;
            rotation.Z = sinz * cxcy - sxsy * cosz;
            rotation.W = cosz * cxcy + sxsy * sinz;
        }

    }
}
