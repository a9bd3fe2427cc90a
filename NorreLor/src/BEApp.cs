/*
 * Runs a fixed-size OpenGL window that builds a physics demo scene at load and then drives it
 * every frame. The constructor initialises SceneManager and attaches a NewtonWorld under its root
 * node. OnLoad sets up ImGui, registers materials and adds bodies, each pairing a Newton collider
 * with a rendered Model. OnUpdateFrame updates nodes and controllers with the frame delta, then
 * runs fixed-step logic and physics from two accumulators and publishes their leftover fractions
 * as tween values. OnRenderFrame draws a directional-light shadow pass, the camera pass, debug
 * geometry, the skybox and an ImGui overlay whose quit dialog is raised by Escape.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using System;
using System.Collections.Generic;
using OpenTK.Graphics;
using System.Diagnostics;

namespace NorreLor
{
    public class BEApp : GameWindow
    {
        /// <summary>
        /// Shared by every GenerateRandomObject call to pick which cached mesh, and so which
        /// collider, each random body gets.
        /// </summary>
        private static Random rand = new Random();

        // As the Logic update is not heavy we can reduce the update rate for better viewing experience
        public const float LogicUpdateRate = 1.0f / 60f;
        /// <summary>
        /// Fraction of one logic step still left in _logicaccumulator after the last update,
        /// normally in [0, 1); OnUpdateFrame copies it to SceneManager.LogicTween each frame.
        /// </summary>
        public float _logicalpha; // variable to smooth render logic updates
        /// <summary>
        /// Carries unspent frame time between updates, so a frame shorter than one logic step only
        /// adds to it and runs no step.
        /// </summary>
        public double _logicaccumulator = 0d;

        // For improving physics, we get fixed rate update, but nudge physics accumulator with variable updates to create smoother updates
        public const float PhysicsUpdateRate = 1.0f / 60f;
        /// <summary>
        /// Both accumulators gain at most this many steps of time per frame. Each holds less than
        /// one step before a frame and gains at most two, so it stays under three and its loop runs
        /// at most twice per frame.
        /// </summary>
        public const int MaxSubSteps = 2;
        /// <summary>
        /// Physics counterpart of _logicalpha, published as SceneManager.PhysicsTween.
        /// </summary>
        public float _physicsalpha; // variable to smooth render physics updates
        public double _physicsaccumulator = 0d;

        /// <summary>
        /// One stopwatch reused for every timed section; each section resets and restarts it, so
        /// only one measurement is live at a time.
        /// </summary>
        Stopwatch sw = new Stopwatch();

        /// <summary>
        /// Created in the constructor and added under the root node; OnLoad looks a NewtonWorld up
        /// again through FindNode, and OnUpdateFrame steps this instance.
        /// </summary>
        NewtonWorld world;
        bool showQuit = false;

        /// <summary>
        /// Shape meshes shared by all random bodies, built once on the first GenerateRandomObject
        /// call; the list order matches the collider cases there.
        /// </summary>
        static List<Mesh> meshes;

        /// <summary>
        /// Requests an 800x600 fixed-size window with 32-bit colour, a 24-bit depth buffer, no
        /// stencil and 4x multisampling. SceneManager.Init has to run before RootNode is used to
        /// attach the physics world.
        /// </summary>
        public BEApp()
            : base(800, 600, new GraphicsMode(new ColorFormat(32), 24, 0, 4), "NorreLor v0.1", GameWindowFlags.FixedWindow)
        {
            Title += ": OpenGL Version: " + GL.GetString(StringName.Version);

            SceneManager.Init(this);

            // Simulation node
            world = new NewtonWorld();
            SceneManager.RootNode.AddNode(world);
        }

        /// <summary>
        /// Keeps the GL viewport, the ImGui display size and the camera projection in step with the
        /// window. The projection uses a 45 degree vertical field of view, near 0.1 and far 100; at
        /// 800x600 the aspect is 800 / 600 = 1.333.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            GL.Viewport(0, 0, Width, Height);

            ImGui.DisplaySize = new Vector2(Width, Height);

            SceneManager.ActiveCamera.projMat = Matrix4.CreatePerspectiveFieldOfView(MathHelper.DegreesToRadians(45.0f), (float)ClientSize.Width / (float)ClientSize.Height, 0.1f, 100.0f);
        }

        /// <summary>
        /// Builds the scene once the window has loaded. ImGui is initialised before its style and
        /// font are set. The Ice material is registered and its pairing with Default is defined
        /// before any bodies are created. Then the ground, walls and slider rig are added.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Console.WriteLine("HAI!");

            // Init imgui and load fonts
            ImGui.Init(this);

            ImGui.SetStyle(ImGui.ImGuiStyle.Dark);

            ImGui.AddFontFromFileTTF("Roboto-Medium.ttf", 14);

            // Create materials
            NewtonWorld world = (NewtonWorld)SceneManager.RootNode.FindNode<NewtonWorld>();

            world.CreateMaterial("Ice");
            world.SetMaterialInteraction("Ice", "Default", 0.4f, 0.02f, 0.01f, true);

            // Create ground with walls
            CreateGroundWithWalls();

            // Create some boxes with slider
            CreateBoxAndSlider();

            CursorVisible = true;

            // Closing the window routes to OnClosed, which calls Exit.
            Closed += OnClosed;
        }

        /// <summary>
        /// Builds a static arena from zero-mass bodies, which Newton treats as static: a 20 x 0.5 x
        /// 20 floor and four 20 x 2 x 0.5 walls, each with a box collider and a matching box model.
        /// The floor's top is at y = 0.25, so walls of half-height 1 sit at y = 1.25 and reach from
        /// 0.25 to 2.25. At 9.75 from the centre with half-thickness 0.25, their outer faces land
        /// on the floor edge at 10.
        /// </summary>
        private void CreateGroundWithWalls()
        {
            // Ground
            PbrMaterial pbr1 = new PbrMaterial(Color4.Orange, 0.0f, 0.5f);
            pbr1.Ambient = pbr1.Albedo;

            NewtonDynamicBody ground = new NewtonDynamicBody(0.0f);
            ground.AddNode(new NewtonBox(new Vector3(20, 0.5f, 20)));

            Mesh meshground = Mesh.Box(20, 0.5f, 20);
            Model groundModel = new Model("Ground", meshground, pbr1);
            ground.AddNode(groundModel);

            SceneManager.RootNode.AddNode(ground);
            ground.Preprocess();

            // One wall mesh is shared by all four wall models, while each wall still gets its own
            // collider.
            Mesh mesh2 = Mesh.Box(20, 2.0f, 0.5f);

            NewtonDynamicBody wall1 = new NewtonDynamicBody(0.0f);
            wall1.AddNode(new NewtonBox(new Vector3(20, 2.0f, 0.5f)));

            Model wallModel1 = new Model("Wall1", mesh2, pbr1);
            wall1.AddNode(wallModel1);

            wall1.Position = new Vector3(0.0f, 1.25f, -9.75f);

            SceneManager.RootNode.AddNode(wall1);
            wall1.Preprocess();

            NewtonDynamicBody wall2 = new NewtonDynamicBody(0.0f);
            wall2.AddNode(new NewtonBox(new Vector3(20, 2.0f, 0.5f)));

            Model wallModel2 = new Model("Wall2", mesh2, pbr1);
            wall2.AddNode(wallModel2);

            wall2.Position = new Vector3(0.0f, 1.25f, 9.75f);

            SceneManager.RootNode.AddNode(wall2);
            wall2.Preprocess();

            NewtonDynamicBody wall3 = new NewtonDynamicBody(0.0f);
            wall3.AddNode(new NewtonBox(new Vector3(20, 2.0f, 0.5f)));

            Model wallModel3 = new Model("Wall3", mesh2, pbr1);
            wall3.AddNode(wallModel3);

            wall3.Position = new Vector3(-9.75f, 1.25f, 0.0f);
            // Walls 3 and 4 are turned 90 degrees about Y so their 20-unit length runs along Z,
            // closing the sides at x = -9.75 and 9.75.
            wall3.Rotation = Quaternion.FromEulerAngles(0.0f, MathHelper.DegreesToRadians(90.0f), 0.0f);

            SceneManager.RootNode.AddNode(wall3);
            wall3.Preprocess();

            NewtonDynamicBody wall4 = new NewtonDynamicBody(0.0f);
            wall4.AddNode(new NewtonBox(new Vector3(20, 2.0f, 0.5f)));

            Model wallModel4 = new Model("Wall4", mesh2, pbr1);
            wall4.AddNode(wallModel4);

            wall4.Position = new Vector3(9.75f, 1.25f, 0.0f);
            wall4.Rotation = Quaternion.FromEulerAngles(0.0f, MathHelper.DegreesToRadians(90.0f), 0.0f);

            SceneManager.RootNode.AddNode(wall4);
            wall4.Preprocess();
        }

        /// <summary>
        /// Drops a green body of mass 1 at y = 5 and creates a custom hinge on it. The visual uses
        /// the loaded mesh at half scale, while the collider is a 1 x 1 x 1 box.
        /// </summary>
        private void CreateBoxAndHinge()
        {
            Mesh mesh = Mesh.FromFile("smoothbox.obj");

            PbrMaterial pbr1 = new PbrMaterial(Color4.Green, 0.7f, 0.6f);
            pbr1.Ambient = pbr1.Albedo;

            NewtonDynamicBody body = new NewtonDynamicBody(1.0f);
            body.AddNode(new NewtonBox(new Vector3(1, 1, 1)));

            body.Position = new Vector3(0, 5, 0);

            var m = new Model("Box", mesh, pbr1);
            m.Scale = new Vector3(0.5f);
            body.AddNode(m);

            SceneManager.RootNode.AddNode(body);
            body.Preprocess();

            // The hinge frame is turned 90 degrees about Y and placed 0.5 up and 0.5 along +Z from
            // the box centre, which is the middle of its top +Z edge: (0, 5.5, 0.5). Only the
            // box's handle is passed; the second body argument is IntPtr.Zero.
            var joint = NewtonNative.CreateCustomHinge((Matrix4.CreateRotationY(MathHelper.DegreesToRadians(90.0f)) * Matrix4.CreateTranslation(body.Position + new Vector3(0, 0.5f, 0.5f))), body._bodyInstance, IntPtr.Zero);
        }

        /// <summary>
        /// Builds a two-body slider rig. A heavy green box (mass 50) is driven by a
        /// BodyManipulator, and a light red plate (mass 1) sits beside it on its -X side. A slider
        /// actuator joins the two, and two thin rails channel the box along X. The manipulator
        /// receives the joint handle so the Up and Down keys can move the actuator.
        /// </summary>
        private void CreateBoxAndSlider()
        {
            Mesh mesh = Mesh.Box(1, 1, 1);

            PbrMaterial pbr1 = new PbrMaterial(Color4.Green, 0.7f, 0.6f);

            PbrMaterial pbr2 = new PbrMaterial(Color4.Red, 0.7f, 0.6f);

            NewtonDynamicBody body = new NewtonDynamicBody(50f);
            body.AddNode(new NewtonBox(new Vector3(1, 1, 1)));
            body.Position = new Vector3(0, 1, 0);

            var m = new Model("Box", mesh, pbr1);
            body.AddNode(m);

            SceneManager.RootNode.AddNode(body);

            body.Debug = true;
            body.Preprocess();

            // controller
            BodyManipulator manip = new BodyManipulator();
            // BodyManipulator.Preprocess finds its body through ParentNode, so it is called after
            // the controller is attached to the body.
            body.Controller = manip;
            manip.Preprocess();

            NewtonDynamicBody body2 = new NewtonDynamicBody(1f);
            body2.AddNode(new NewtonBox(new Vector3(1, 0.25f, 1)));
            body2.Position = new Vector3(-1, 1, 0);

            var m2 = new Model("Box", mesh, pbr2);
            // The unit box mesh is shared with the green box, so the plate's model is scaled to 1
            // x 0.25 x 1 to match its collider.
            m2.Scale = new Vector3(1f ,0.25f, 1f);
            body2.AddNode(m2);

            SceneManager.RootNode.AddNode(body2);

            body2.Debug = true;
            body2.Preprocess();

            // Both bodies are preprocessed before their _bodyInstance handles are used here. The
            // pivot is the box position plus (-0.5, 0, 0) = (-0.5, 1, 0), the centre of the box's
            // -X face and also the +X face of the plate centred at x = -1. Rotating 90 degrees
            // about Z makes the frame's first row the world Y axis.
            var joint = NewtonNative.CreateCustomSliderActuator((Matrix4.CreateRotationZ(MathHelper.DegreesToRadians(90.0f)) * Matrix4.CreateTranslation(body.Position + new Vector3(-0.5f, 0f, 0f))), body._bodyInstance, body2._bodyInstance);

            // Sets the actuator's linear rate before the handle is given to the manipulator, which
            // later sets the joint position with CustomSliderActuatorSetPosit.
            NewtonNative.CustomSliderActuatorSetLinearRate(joint, 1f);

            manip.joint = joint;

            // ground with walls
            PbrMaterial pbr = new PbrMaterial(Color4.CornflowerBlue, 0.0f, 0.5f);
            pbr.Ambient = pbr.Albedo;
            // Two static rails of 19 x 0.5 x 0.1 sit at z = +0.6 and -0.6 with centres at y = 0.5,
            // so they span y 0.25 to 0.75 on the floor. Their inner faces are at z = ±0.55,
            // leaving 0.05 on each side of the unit box, whose faces are at z = ±0.5.
            var railMesh = Mesh.Box(19, 0.5f, 0.1f);

            NewtonDynamicBody wall1a = new NewtonDynamicBody(0.0f);
            wall1a.AddNode(new NewtonBox(new Vector3(19, 0.5f, 0.1f)));

            Model wallModela = new Model("WallA", railMesh, pbr);
            wall1a.AddNode(wallModela);

            wall1a.Position = new Vector3(0.0f, 0.5f, 0.6f);

            SceneManager.RootNode.AddNode(wall1a);
            wall1a.Preprocess();

            NewtonDynamicBody wall2a = new NewtonDynamicBody(0.0f);
            wall2a.AddNode(new NewtonBox(new Vector3(19, 0.5f, 0.1f)));

            Model wallModelb = new Model("WallB", railMesh, pbr);
            wall2a.AddNode(wallModelb);

            wall2a.Position = new Vector3(0.0f, 0.5f, -0.6f);

            SceneManager.RootNode.AddNode(wall2a);
            wall2a.Preprocess();
        }

        /// <summary>
        /// Stacks count unit-box bodies straight up from position, one unit apart, each nudged a
        /// further 0.001 along X; for i = 3 the body sits at (X + 0.003, Y + 3, Z). The collider is
        /// a 1 x 1 x 1 box, while the loaded mesh is drawn at half scale.
        /// </summary>
        private void CreateBoxStack(int count, Vector3 position)
        {
            Mesh mesh = Mesh.FromFile("smoothbox.obj");

            PbrMaterial pbr1 = new PbrMaterial(Color4.Gold, 1.0f, 0.0f);
            pbr1.Ambient = pbr1.Albedo;

            for (int i = 0; i < count; i++)
            {
                NewtonDynamicBody body = new NewtonDynamicBody(1.0f);
                body.AddNode(new NewtonBox(new Vector3(1, 1, 1)));

                body.Position = new Vector3(position.X + 0.001f * i, position.Y + i, position.Z);

                var m = new Model("StackedBox" + i.ToString(), mesh, pbr1);
                m.Scale = new Vector3(0.5f);
                body.AddNode(m);

                SceneManager.RootNode.AddNode(body);
                body.Preprocess();
            }
        }

        /// <summary>
        /// Fills a 7 x 7 wall of random bodies. Row i sets metallic to i / 7, and column j sets
        /// roughness to j / 7, floored at 0.05 so that column 0 gets 0.05 instead of 0. Spacing is
        /// 1.1, so x runs from -3.5 to 3.1 and y from 1.5 to 8.1.
        /// </summary>
        private void CreateBunchOfBodies()
        {
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    float metallic = i / 7f;
                    float roughness = j / 7f;
                    roughness = Math.Max(roughness, 0.05f);

                    Node node = GenerateRandomObject(metallic, roughness);

                    node.Position = new Vector3(-3.5f + j * 1.1f, -3.5f + i * 1.1f + 5, 0.0f);

                    node.Preprocess();

                    SceneManager.RootNode.AddNode(node);
                }
            }
        }

        /// <summary>
        /// Places a 3 x 3 grid of textured monkeys, 3 apart in X and 2.5 apart in Y. Without
        /// physics they all hang under one node that a Rotator spins about Y at rotateSpeed. With
        /// physics, each monkey becomes its own mass-1 body with a convex-hull collider built from
        /// the mesh.
        /// </summary>
        private void CreatePBRMonkeys(bool enablePhysics = false, float rotateSpeed = 15f)
        {
            Node node = null;

            // Create PBR monkeys
            if (!enablePhysics)
            {
                // The parent node exists only in the non-physics branch; it stays null otherwise
                // and is used only under the same condition.
                node = new Node();
                SceneManager.RootNode.AddNode(node);

                node.Controller = new Rotator(Vector3.UnitY, rotateSpeed);
            }

            Mesh mesh = Mesh.FromFile("monkey.obj");

            var pbr = new PbrMaterial("rustediron2_basecolor.png", "rustediron2_normal.png", "rustediron2_metallic.png", "rustediron2_roughness.png");
            pbr.Ambient = Color4.Silver;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    var model = new Model("Monkey", mesh, pbr);
                    model.Position = new Vector3(-1.5f + (j * 3f), -1.5f + (i * 2.5f) + 5, 0.0f);

                    if (!enablePhysics)
                        node.AddNode(model);
                    else
                    {
                        // Create physics
                        NewtonDynamicBody body = new NewtonDynamicBody(1f);

                        // The grid position moves onto the body, plus 0.1 per row in X and Z; for
                        // example, row 2 shifts by (0.2, 0, 0.2). The model is then zeroed so it
                        // sits at the body's origin.
                        body.Position = model.Position + new Vector3(0.1f * i, 0.0f, 0.1f * i);
                        model.Position = Vector3.Zero;

                        NewtonConvexHull collider = new NewtonConvexHull(mesh, 0.001f);

                        body.AddNode(model);
                        body.AddNode(collider);
                        body.Debug = false;

                        body.Preprocess();

                        SceneManager.RootNode.AddNode(body);
                    }
                }
            }
        }

        /// <summary>
        /// Shows a 7 x 7 grid of gold monkeys at half scale under one node turned about Y at 15.
        /// Each monkey gets its own material, with metallic rising by row (i / 7) and roughness by
        /// column (j / 7, at least 0.05). All models share one loaded mesh.
        /// </summary>
        private void CreateGoldenMonkeys()
        {
            Node node = new Node();
            SceneManager.RootNode.AddNode(node);

            node.Controller = new Rotator(Vector3.UnitY, 15f);

            Mesh mesh = Mesh.FromFile("monkey.obj");

            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    float metallic = i / 7f;
                    float roughness = j / 7f;
                    roughness = Math.Max(roughness, 0.05f);

                    var pbr = new PbrMaterial(Color4.Gold, metallic, roughness);
                    pbr.Ambient = Color4.Gold;
                    
                    var model = new Model("Monkey", mesh, pbr);
                    model.Position = new Vector3(-3.5f + (j * 1.5f), -3.5f + (i * 1.1f) + 5, 0.0f);
                    model.Scale = new Vector3(0.5f);

                    node.AddNode(model);
                }
            }
        }

        /// <summary>
        /// Returns an unpositioned body of mass 1 with a randomly chosen shape. One random index
        /// selects both the cached mesh and, through the switch, a collider of matching size. The
        /// cases must therefore stay in the same order as the list: box, sphere, cone, cylinder,
        /// capsule, chamfer cylinder, monkey. The caller sets the position and adds the body to the
        /// scene.
        /// </summary>
        private Node GenerateRandomObject(float metallic, float roughness)
        {
            if (meshes == null)
            {
                meshes = new List<Mesh>();

                meshes.Add(Mesh.Box(1.0f, 1.0f, 1.0f));
                meshes.Add(Mesh.Sphere(0.5f));
                meshes.Add(Mesh.Cone(0.5f, 1));
                meshes.Add(Mesh.Cylinder(0.25f, 0.25f, 1.0f));
                meshes.Add(Mesh.Capsule(0.25f, 0.25f, 0.5f));
                meshes.Add(Mesh.ChamferCylinder(0.3f, 0.3f));
                meshes.Add(Mesh.FromFile("monkey.obj"));
            }

            // rand.Next(n) returns 0 to n - 1, here 0 to 6 for the seven meshes.
            int meshIndex = rand.Next(meshes.Count);

            // Generate random meshes for bodies
            Mesh mesh = meshes[meshIndex];

            // Newton body with random collider
            var pbr = new PbrMaterial(Color4.Blue, metallic, roughness);

            NewtonDynamicBody body = new NewtonDynamicBody(1.0f);
            body.Debug = false;

            switch (meshIndex)
            {
                case 0:
                    {
                        body.AddNode(new NewtonBox(new Vector3(1.0f, 1.0f, 1.0f)));
                        body.AddNode(new Model("Box", mesh, pbr));
                        return body;
                    }
                case 1:
                    {
                        body.AddNode(new NewtonSphere(0.5f));
                        body.AddNode(new Model("Sphere",mesh, pbr));
                        return body;
                    }
                case 2:
                    {
                        body.AddNode(new NewtonCone());
                        body.AddNode(new Model("Cone",mesh, pbr));
                        return body;
                    }
                case 3:
                    {
                        body.AddNode(new NewtonCylinder(0.25f, 0.25f, 1.0f));
                        body.AddNode(new Model("Cylinder", mesh, pbr));
                        return body;
                    }
                case 4:
                    {
                        body.AddNode(new NewtonCapsule(0.25f, 0.25f, 0.5f));
                        body.AddNode(new Model("Capsule",mesh, pbr));
                        return body;
                    }
                case 5:
                    {
                        body.AddNode(new NewtonChamferCylinder(0.3f, 0.3f));
                        body.AddNode(new Model("ChamferCylinder", mesh, pbr));
                        return body;
                    }
                case 6:
                    {
                        // The monkey uses a convex hull built from its own mesh; hull and model
                        // are both scaled by 0.4 so the collider matches what is drawn.
                        NewtonConvexHull collider = new NewtonConvexHull(mesh, 0.01f);
                        collider.Scale = new Vector3(0.4f);
                        body.AddNode(collider);

                        Model m = new Model("Monkey", mesh, pbr);
                        m.Scale = new Vector3(0.4f);
                        body.AddNode(m);

                        return body;
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Tears down ImGui when the window unloads.
        /// </summary>
        protected override void OnUnload(EventArgs e)
        {
            Console.WriteLine("BAI!");

            ImGui.Destroy();
        }

        private void OnClosed(object sender, EventArgs eventArgs)
        {
            Exit();
        }

        /// <summary>
        /// Runs once per update frame in this order: node and controller updates with the raw
        /// delta, fixed-step logic, fixed-step physics, then the Escape check. Each fixed-step
        /// stage stores its leftover fraction on SceneManager as a tween value.
        /// </summary>
        protected override void OnUpdateFrame(FrameEventArgs e)
        {
            SceneManager.PerformanceInfo.UpdateInterval = e.Time;

            // update dt once
            float dt = (float)e.Time;

            // nodes update once with lerping back and forth
            SceneManager.RootNode.UpdateNodeRecursive(dt);

            // controllers now are logic updated
            sw.Reset();
            sw.Start();
            SceneManager.RootNode.UpdateControllerRecursive(dt);
            sw.Stop();

            // logic with lerping back and forth
            sw.Reset();
            sw.Start();
            // Caps the time added per frame at two logic steps. A 0.05 s frame adds 2 / 60 =
            // 0.0333 s instead, so a long stall is dropped rather than replayed.
            if (e.Time > MaxSubSteps * LogicUpdateRate)
            {
                // add max sub steps worth of update
                _logicaccumulator += MaxSubSteps * LogicUpdateRate;
            }
            else
                _logicaccumulator += e.Time;

            // Each pass advances logic by exactly one fixed step. For example, an accumulator of
            // 0.02 s runs one step and leaves 0.00333 s.
            while (_logicaccumulator >= LogicUpdateRate)
            {
                SceneManager.RootNode.LogicUpdateNodeRecursive(LogicUpdateRate);
                SceneManager.RootNode.LogicUpdateControllerRecursive(LogicUpdateRate);

                _logicaccumulator -= LogicUpdateRate;
            }

            // interpolation goes back and forth between previous and current logical state
            _logicalpha = (float)_logicaccumulator / LogicUpdateRate;
            // Continuing that example, 0.00333 / 0.01667 = 0.2 is published as LogicTween.
            SceneManager.LogicTween = _logicalpha;

            sw.Stop();
            SceneManager.PerformanceInfo.ControllersTime = sw.Elapsed.TotalSeconds;

            // physics
            sw.Reset();
            sw.Start();
            // multiply by 1 to go faster or slower
            var timestep = e.Time * 1d;
            // Clamped like the logic accumulator, so after a long stall physics runs at most
            // MaxSubSteps world updates in one frame, e.g. 0.5 s gives 2 instead of 30.
            _physicsaccumulator += Math.Min(timestep, MaxSubSteps * PhysicsUpdateRate);

            while (_physicsaccumulator >= PhysicsUpdateRate)
            {
                // Physics advances by the fixed PhysicsUpdateRate on every pass, whatever the
                // frame time was.
                world.PhysicsUpdate(PhysicsUpdateRate);

                _physicsaccumulator -= PhysicsUpdateRate;
            }

            // Leftover physics time as a fraction of one step; for example, 0.01 s / (1/60) gives
            // 0.6.
            _physicsalpha = (float)_physicsaccumulator / PhysicsUpdateRate;
            SceneManager.PhysicsTween = _physicsalpha;
            sw.Stop();
            SceneManager.PerformanceInfo.ControllersTime = sw.Elapsed.TotalSeconds;



            // Process input
            KeyboardState inputState = Keyboard.GetState();
            // Escape only raises showQuit. The popup itself is opened by QuitDialog during
            // rendering, between ImGui.NewFrame and ImGui.Render, and the flag stays set until the
            // dialog's No button clears it.
            if (inputState.IsKeyDown(Key.Escape) && showQuit == false)
            {
                showQuit = true;
            }
        }

        /// <summary>
        /// Draws a frame in passes: a depth shadow map from the directional light, the scene from
        /// the active camera, debug geometry, the skybox, and finally the ImGui overlay before
        /// swapping buffers. RenderTime covers the passes up to the skybox; the ImGui work and the
        /// swap fall outside it.
        /// </summary>
        protected override void OnRenderFrame(FrameEventArgs e)
        {
            SceneManager.PerformanceInfo.RenderInterval = e.Time;

            // Switch counters restart at zero here, so the counts the overlay shows cover only
            // what happens between this point and RenderDebugInfo in the same frame.
            SceneManager.PerformanceInfo.SwitchCounterReset();

            sw.Reset();
            sw.Start();

            // reset material, mesh and shader for new state
            SceneManager.RenderState.ActiveShaderProgram = null;
            // Clears the cached shader, mesh and material so nothing from the previous frame is
            // taken as already bound.
            SceneManager.RenderState.ActiveMesh = null;
            SceneManager.RenderState.ActiveMaterial = null;

            // render from primary directional light to shadow map first
            GL.CullFace(CullFaceMode.Front);

            // Front faces were just set to be culled for the shadow pass, which renders into the
            // light's depth framebuffer at that buffer's own size. Both the culling and the
            // viewport are restored before the camera pass.
            var dif = SceneManager.DirectionalLight;
            GL.Viewport(0, 0, dif.ShadowMap.DepthFrameBuffer.Width, dif.ShadowMap.DepthFrameBuffer.Height);
            dif.ShadowMap.DepthFrameBuffer.Bind();

            GL.Clear(ClearBufferMask.DepthBufferBit);

            // Render the scene from primary directional light perspective
            SceneManager.RootNode.RenderRecursive(dif.ShadowMap);

            dif.ShadowMap.DepthFrameBuffer.Unbind();

            GL.CullFace(CullFaceMode.Back);

            // Now use active camera
            // Render the scene from active camera
            GL.Viewport(0, 0, Width, Height);
            GL.ClearColor(new Color4(0.1f, 0.1f, 0.1f, 1));
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            GL.Enable(EnableCap.DepthTest);
            GL.Enable(EnableCap.CullFace);

            // Disable scissors after R2T
            GL.Disable(EnableCap.ScissorTest);

            // A null argument is used for the camera pass, whereas the shadow pass above passes
            // the light's shadow map.
            SceneManager.RootNode.RenderRecursive(null);

            // Depth testing and culling are off while debug geometry draws, so it shows through
            // the scene; both are turned back on for the skybox.
            GL.Disable(EnableCap.DepthTest);
            GL.Disable(EnableCap.CullFace);

            // Debug render
            SceneManager.RootNode.DebugRenderRecursive(SceneManager.DebugMaterial);

            GL.Enable(EnableCap.CullFace);
            GL.Enable(EnableCap.DepthTest);

            // With Lequal, skybox fragments whose depth equals the value already in the depth
            // buffer still pass; the default Less comparison is restored right after.
            GL.DepthFunc(DepthFunction.Lequal);

            SceneManager.Skybox.Render(null);

            GL.DepthFunc(DepthFunction.Less);

            sw.Stop();

            SceneManager.PerformanceInfo.RenderTime = sw.Elapsed.TotalSeconds;

            // The ImGui frame is built after the scene: mouse input, NewFrame, the performance
            // panel, the quit dialog, then Render. This keeps every widget call between NewFrame
            // and Render.
            ImGui.UpdateMouseInput();
            ImGui.NewFrame((float)e.Time);

            // Performance info overlay
            SceneManager.PerformanceInfo.RenderDebugInfo();

            QuitDialog();

            ImGui.Render();

            SwapBuffers();

            // Advances the performance sample slot once per rendered frame, after this frame's
            // render interval and render time have been stored. Update timings go into whichever
            // slot is current when OnUpdateFrame runs.
            SceneManager.PerformanceInfo.NextSample();
        }

        /// <summary>
        /// Forwards key presses and releases to ImGui's key table and modifier state after the base
        /// handler runs.
        /// </summary>
        protected override void OnKeyDown(KeyboardKeyEventArgs e)
        {
            base.OnKeyDown(e);

            {
                ImGui.KeysDown((int)e.Key, true);
                ImGui.UpdateModifiers(e);
            }
        }

        protected override void OnKeyUp(KeyboardKeyEventArgs e)
        {
            // Pass event to gui
            base.OnKeyUp(e);

            {
                ImGui.KeysDown((int)e.Key, false);
                ImGui.UpdateModifiers(e);
            }
        }

        /// <summary>
        /// Typed characters go to ImGui only while it wants keyboard input, such as when a text
        /// field has focus; otherwise the base window handles them.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (ImGui.WantCaptureKeyboard())
            {
                ImGui.AddInputCharacter(e.KeyChar);
            }
            else
                base.OnKeyPress(e);
        }

        /// <summary>
        /// Called every render frame. It opens the modal when showQuit is set and the modal isn't
        /// already open, then draws it while it stays open. Yes closes the popup and exits; No
        /// clears showQuit so that Escape can raise the dialog again.
        /// </summary>
        public void QuitDialog()
        {
            if (showQuit && !ImGui.IsPopupOpen("Quit?"))
            {
                ImGui.OpenPopup("Quit?");
            }

            if (ImGui.BeginPopupModal("Quit?"))
            {
                ImGui.Text("Are you sure you want to quit?");
                ImGui.Separator();

                if (ImGui.Button("Yes", new Vector2(120, 0)))
                {
                    ImGui.CloseCurrentPopup();
                    Exit();
                }
                // Makes the Yes button, the item just drawn, the modal's default focus.
                ImGui.SetItemDefaultFocus();
                ImGui.SameLine();

                if (ImGui.Button("No", new Vector2(120, 0)))
                {
                    showQuit = false;
                    ImGui.CloseCurrentPopup();
                }

                ImGui.EndPopup();
            }
        }
    }
}
