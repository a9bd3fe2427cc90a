/*
 * Drives the sample game and its engine end to end under a real display, with one initialised game
 * shared by every test in the collection. Tests either call the game's handlers directly or push
 * raw SDL events and run frames of the engine's own loop, so the Dear ImGui editor sees them. The
 * editor's selection is read back by reflection, and tests remove the nodes they add.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using NorreLor;
using Xunit;

namespace NorreLor.Tests
{
    /// <summary>
    /// One game for every test: SDL and Dear ImGui hold process-wide state. Needs a display
    /// (xvfb-run -a).
    /// </summary>
    public class GameFixture : IDisposable
    {
        public MyGame.MyGame Game = new MyGame.MyGame();

        public GameFixture()
        {
            Game.Init();
            // A null Scene after Init is taken to mean no window could be opened, so the
            // collection fails with this message instead of on a null reference later.
            if (Game.Scene == null)
                throw new InvalidOperationException("The engine found no display: run the tests under xvfb-run -a.");
            GameTests.Frames(Game, 3);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// The game's jobs through its own and the engine's code. Input reaches the engine's
    /// real loop as SDL events; the mouse is moved with SDL's warp. Each test leaves the scene as it
    /// found it (Camera, Plane, Stack of boxes).
    /// </summary>
    [Collection("Game")]
    public class GameTests
    {
        const string Sdl = "libSDL2-2.0.so.0";
        /// <summary>
        /// The libc setenv changes the process's native environment, which is where Frames leaves
        /// NORRELOR_MAX_FRAMES for the engine's loop to read.
        /// </summary>
        [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [DllImport(Sdl)] static extern int SDL_PushEvent(byte[] ev);
        [DllImport(Sdl)] static extern void SDL_WarpMouseInWindow(IntPtr window, int x, int y);
        [DllImport(Sdl)] static extern IntPtr SDL_GetWindowFromID(uint id);
        [DllImport(Sdl)] static extern void SDL_SetModState(int modstate);

        const uint KeyDown = 0x300, KeyUp = 0x301, ButtonDown = 0x401, ButtonUp = 0x402, Quit = 0x100, TextInput = 0x303;
        /// <summary>
        /// Ctrl and Shift are masks for SDL_SetModState; LeftCtrlKey and LeftShiftKey are scancodes
        /// that Click pushes as key events, so both the modifier state and a key event reach the
        /// engine.
        /// </summary>
        const int Ctrl = 0x40, Shift = 0x1, LeftCtrlKey = 224, LeftShiftKey = 225;

        readonly MyGame.MyGame game;
        readonly Scene scene;

        public GameTests(GameFixture fixture)
        {
            game = fixture.Game;
            scene = game.Scene;
        }

        /// <summary>
        /// Runs the engine's loop for n frames.
        /// </summary>
        internal static void Frames(Engine engine, int n)
        {
            // Overwrite is 1, so each call replaces the previous limit; any return from Run other
            // than 0 fails the test.
            setenv("NORRELOR_MAX_FRAMES", n.ToString(), 1);
            Assert.Equal(0, engine.Run());
        }

        static void Push(uint type, int value, string text = "")
        {
            // The buffer starts zeroed, so every field not written below reads as 0, as does the
            // byte after the text.
            var ev = new byte[56];
            BitConverter.TryWriteBytes(ev.AsSpan(0), type);
            // Only text events use this: "7" becomes one byte at offset 12 followed by the zeroes
            // that end it; an empty string writes nothing.
            System.Text.Encoding.ASCII.GetBytes(text).CopyTo(ev, 12);
            // The scancode or mouse button number, as four bytes at offset 16.
            BitConverter.TryWriteBytes(ev.AsSpan(16), value);
            SDL_PushEvent(ev);
        }

        /// <summary>
        /// A key press and release, with the given modifiers held while the key is down.
        /// </summary>
        void Key(int scancode, int mods = 0)
        {
            // The modifiers are set before the key-down and cleared before the key-up, with one
            // frame between, so the press is handled with them and the release without.
            SDL_SetModState(mods);
            Push(KeyDown, scancode);
            Frames(game, 1);
            SDL_SetModState(0);
            Push(KeyUp, scancode);
            Frames(game, 1);
        }

        /// <summary>
        /// A left click at (x, y) in the window, with the given modifier key held.
        /// </summary>
        void Click(int x, int y, int modKey = 0, int mods = 0)
        {
            // The mouse is warped inside the window with SDL ID 1, and two frames run before the
            // button goes down, so the loop handles the pointer's new place before the press.
            SDL_WarpMouseInWindow(SDL_GetWindowFromID(1), x, y);
            SDL_SetModState(mods);
            if (modKey != 0)
                Push(KeyDown, modKey);
            Frames(game, 2);
            Push(ButtonDown, 1);
            Frames(game, 1);
            Push(ButtonUp, 1);
            Frames(game, 1);
            // Modifiers are released only after the button, so the whole click is seen with the
            // modifier held.
            SDL_SetModState(0);
            if (modKey != 0)
                Push(KeyUp, modKey);
            Frames(game, 1);
        }

        /// <summary>
        /// The names of the nodes the editor has selected, sorted.
        /// </summary>
        string[] Selected()
        {
            // The editor is the root node's component whose type is named SceneGraphController;
            // Single fails the test if there is none or more than one.
            var editor = scene.RootNode.Components.Single(c => c.GetType().Name == "SceneGraphController");
            // The selection lives in a private field, read as a non-generic dictionary so the test
            // need not name its key type; unnamed nodes are listed as empty strings.
            var nodes = (IDictionary)editor.GetType().GetField("_selectedNodes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            return nodes.Values.Cast<SceneNode>().Select(n => n.Name ?? "").OrderBy(n => n).ToArray();
        }

        static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            // Rotates v by q as q·v·q*, building the conjugate by negating x, y and z; this equals
            // the inverse only for a unit quaternion.
            var r = q * new Quaternion(v.X, v.Y, v.Z, 0) * new Quaternion(-q.X, -q.Y, -q.Z, q.W);
            return new Vector3(r.X, r.Y, r.Z);
        }

        static void AssertNear(Vector3 expected, Vector3 actual, int precision = 3)
        {
            Assert.Equal(expected.X, actual.X, precision);
            Assert.Equal(expected.Y, actual.Y, precision);
            Assert.Equal(expected.Z, actual.Z, precision);
        }

        SceneNode Node(string name) => scene.RootNode.FindChild(name);

        /// <summary>
        /// Destroys a node the test made and lets the engine finish it.
        /// </summary>
        void Remove(SceneNode node)
        {
            node.Destroy();
            game.OnUpdate(0);
        }

        // Rows of the Scene window's tree (the window opens at the top left): RootNode, Camera,
        // Plane, Stack of boxes, then nodes the test adds.
        static int Row(int i) => 44 + 13 * i;

        [Fact]
        public void InitMakesCameraPlaneAndStack()
        {
            var camera = Node("Camera");
            // From (0, 15, 30) looking along (0, -10, -30), the line of sight reaches (0, 5, 0)
            // after one step of that vector; StackTarget later puts a model there.
            AssertNear(new Vector3(0, 15, 30), camera.GetWorldPosition());
            var forward = Rotate(camera.GetWorldOrientation(), -Vector3.UnitZ);
            AssertNear(new Vector3(0, -10, -30) * (1 / new Vector3(0, -10, -30).Length), forward);
            Assert.Same(scene.DefaultCamera, camera.GetComponents<Camera>().Single());
            Assert.Single(camera.GetComponents<MyGame.CameraController>());
            Assert.Single(Node("Plane").GetComponents<NewtonBody>(), b => b.Mass == 0);
            Assert.Equal(125, Node("Stack of boxes").Children.Count);
            Assert.NotNull(scene.DefaultNewtonWorld);
        }

        [Fact]
        public void BoxesFallAndRestOnThePlane()
        {
            var boxes = Node("Stack of boxes").Children;
            // Two hundred steps of 0.5 s are given to settle; the next ten steps must then move
            // each box by less than 0.05 and leave it between 0.45 and 6 high.
            for (int i = 0; i < 200; i++)
                game.OnUpdate(0.5f);
            var before = boxes.Select(b => b.GetWorldPosition()).ToArray();
            for (int i = 0; i < 10; i++)
                game.OnUpdate(0.5f);
            Assert.All(boxes, b => Assert.InRange(b.GetWorldPosition().Y, 0.45f, 6f));
            Assert.All(boxes.Select((b, i) => (b.GetWorldPosition() - before[i]).Length), d => Assert.True(d < 0.05f));
        }

        [Fact]
        public void SpaceReplacesTheStack()
        {
            var old = Node("Stack of boxes");
            Key((int)KeyCode.KEY_SPACE);
            Assert.True(old.Destroyed);
            // The old stack is destroyed with its children gone, and a different node under the
            // same name now holds 125 new boxes.
            Assert.Empty(old.Children);
            var stack = Node("Stack of boxes");
            Assert.NotSame(old, stack);
            Assert.Equal(125, stack.Children.Count);
            // The first new box starts between 14 and 15.5 high, so the new stack begins in the
            // air.
            Assert.InRange(stack.Children[0].GetWorldPosition().Y, 14f, 15.5f);
        }

        [Fact]
        public void RightMouseFliesTheCamera()
        {
            var camera = Node("Camera");
            // The pose is saved and restored at the end because the fixture's game is shared with
            // the other tests.
            var (position, orientation) = (camera.Position, camera.Orientation);
            // Handlers are called directly here, bypassing SDL; holding the right button turns on
            // game mode, and the mouse move and W act in that mode.
            game.OnMouseButtonDown(MouseButton.RIGHT);
            Assert.True(game.InputGameMode);
            // A move of a tenth of the screen width to the left turns the camera by 0.1 radians
            // about Y, as the assertion below checks.
            game.OnMouseMoved(-game.ScreenWidth / 10, 0);
            game.OnKeyPressed(KeyCode.KEY_W);
            game.OnUpdate(1);
            var forward = Rotate(camera.Orientation, -Vector3.UnitZ);
            // One second with W held moves the camera 5 units along its new forward direction;
            // with key 0xE5 also held, half a second more reaches 15.
            AssertNear(position + forward * 5, camera.Position);
            AssertNear(Rotate(Quaternion.RotationAxis(Vector3.UnitY, 0.1f), Rotate(orientation, -Vector3.UnitZ)), forward);
            game.OnKeyPressed((KeyCode)0xE5);
            game.OnUpdate(0.5f);
            AssertNear(position + forward * 15, camera.Position);
            game.OnKeyReleased((KeyCode)0xE5);
            game.OnKeyReleased(KeyCode.KEY_W);
            game.OnMouseButtonUp(MouseButton.RIGHT);
            Assert.False(game.InputGameMode);
            camera.Position = position;
            camera.Orientation = orientation;
        }

        [Fact]
        public void SceneWindowClickCtrlAndShiftSelect()
        {
            // Row(1) is y = 57, the Camera row; a shift-click on Row(3) selects the range Camera
            // to Stack of boxes, and a ctrl-click on Row(2) takes Plane out of it.
            Click(60, Row(1));
            Assert.Equal(new[] { "Camera" }, Selected());
            Click(60, Row(3), LeftShiftKey, Shift);
            Assert.Equal(new[] { "Camera", "Plane", "Stack of boxes" }, Selected());
            Click(60, Row(2), LeftCtrlKey, Ctrl);
            Assert.Equal(new[] { "Camera", "Stack of boxes" }, Selected());

            // A range across the collapsed stack takes the rows as they are drawn.
            var after = scene.RootNode.CreateChild("After");
            // After is the root's fourth child and is drawn at Row(4) = 96, because the stack
            // above it is collapsed. The range from Camera therefore covers four nodes, not the
            // stack's boxes.
            Click(60, Row(1));
            Click(60, Row(4), LeftShiftKey, Shift);
            Assert.Equal(new[] { "After", "Camera", "Plane", "Stack of boxes" }, Selected());
            Click(60, Row(1));
            Remove(after);
        }

        [Fact]
        public void InspectorEditsTheNodeAndClosesComponents()
        {
            var node = scene.RootNode.CreateChild("Inspected");
            var rotator = node.CreateComponent<MyGame.RotatorController>();
            // One update runs before the click, so the new node is listed at Row(4).
            game.OnUpdate(0);
            Click(60, Row(4));
            // The Inspector opens beside the Scene window: Position X, then select all, type, Enter.
            Click(411, 70);
            // Ctrl+A selects the field's text, so the typed "7" replaces it rather than being
            // added to it.
            Key((int)KeyCode.KEY_A, Ctrl);
            Push(TextInput, 0, "7");
            Key(40);
            Assert.Equal(7f, node.Position.X);
            // The close button of the first component's header, under the Transform header.
            Click(605, 138);
            Assert.True(rotator.Destroyed);
            Assert.Empty(node.Components);
            // The sky: the selection is cleared before the node goes.
            Click(1000, 40);
            Remove(node);

            // A text field's buffer set to a shorter string holds that string alone.
            var buffer = Activator.CreateInstance(typeof(Scene).Assembly.GetType("NorreLor.ImGuiTextBuffer"), 64);
            var setString = buffer.GetType().GetMethod("SetString");
            setString.Invoke(buffer, new object[] { "Sphere1000.mesh" });
            setString.Invoke(buffer, new object[] { "Box" });
            Assert.Equal("Box", buffer.GetType().GetMethod("GetString").Invoke(buffer, null));
        }

        [Fact]
        public void DeleteAsksThenDestroysTheNodeAndItsBody()
        {
            // One update lets the new node's model, body and collider come into the scene before
            // the node is selected at Row(4).
            var doomed = scene.RootNode.CreateChild("Doomed");
            doomed.Position = new Vector3(20, 1, 0);
            doomed.CreateComponent<Model>().Mesh = "Box";
            var body = doomed.CreateComponent<NewtonBody>();
            doomed.CreateComponent<NewtonBoxCollider>();
            game.OnUpdate(0);
            Click(60, Row(4));
            Key((int)KeyCode.KEY_DELETE);
            // Escape cancels the confirmation, so the node must survive; only the second Delete,
            // answered with Yes, destroys it.
            Key((int)KeyCode.KEY_ESCAPE);
            Assert.False(doomed.Destroyed);
            Key((int)KeyCode.KEY_DELETE);
            // The dialog's Yes button, left of the window's centre.
            Click(590, 368);
            Assert.True(doomed.Destroyed);
            Assert.True(body.Destroyed);
            Assert.Null(Node("Doomed"));

            // A node taken out of the tree is destroyed too.
            var detached = scene.RootNode.CreateChild("Detached");
            detached.Parent = null;
            Remove(detached);
            Assert.True(detached.Destroyed);
        }

        [Fact]
        public void CtrlASelectsEveryNode()
        {
            Key((int)KeyCode.KEY_A, Ctrl);
            Assert.Equal(scene.GetFlattenedSceneGraph().Count, Selected().Length);
            // The sky: no model under the mouse.
            Click(1000, 40);
            Assert.Empty(Selected());
        }

        /// <summary>
        /// A model at (0,5,0) in the stack, where the camera looks.
        /// </summary>
        void StackTarget()
        {
            var target = Node("Stack of boxes").CreateChild("Target");
            target.Position = new Vector3(0, 5, 0);
            target.CreateComponent<Model>().Mesh = "Box";
            game.OnUpdate(0);
        }

        [Fact]
        public void ClickPicksTheModelUnderTheMouseEvenAfterSpaceDestroyedTheSelection()
        {
            StackTarget();
            // The screen's centre lies on the camera's line of sight through (0, 5, 0), where the
            // target is.
            Click(game.ScreenWidth / 2, game.ScreenHeight / 2);
            Assert.Equal(new[] { "Target" }, Selected());
            // Space destroys the stack with the selected target; the clicks step over it.
            Key((int)KeyCode.KEY_SPACE);
            // The selected Target was destroyed by Space; the click must not fail on it, and it
            // picks Plane instead.
            Click(game.ScreenWidth / 2, game.ScreenHeight / 2);
            Assert.Equal(new[] { "Plane" }, Selected());
            StackTarget();
            Click(game.ScreenWidth / 2, game.ScreenHeight / 2);
            Key((int)KeyCode.KEY_SPACE);
            Click(1000, 40);
            Assert.Empty(Selected());
        }

        [Fact]
        public void F1SavesTheSceneAsJsonAndF3BuildsItAgain()
        {
            // The save is read back from this fixed path, which is deleted first so that a file
            // left from an earlier run cannot pass for this one.
            const string file = @"C:\tempextract\scene.txt";
            File.Delete(file);
            var position = Node("Camera").Position;
            game.OnKeyPressed(KeyCode.KEY_F1);
            var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
            Assert.Contains(json["SceneNodes"], n => (string)n["Name"] == "Stack of boxes");
            Assert.Contains(json["Components"], c => (string)c["ComponentType"] == "Camera" && (string)c["Name"] == "DefaultCam");
            // The stack's 125 boxes plus the plane's collider give 126.
            Assert.Equal(126, json["Components"].Count(c => (string)c["ComponentType"] == "NewtonBoxCollider"));

            // The camera is moved and Plane removed, so F3 must restore both from the saved file.
            Node("Camera").Position = new Vector3(40, 40, 40);
            Remove(Node("Plane"));
            Key((int)KeyCode.KEY_F3);
            // After F3 the root holds exactly these three nodes in this order, so the loaded scene
            // replaces the live one rather than being added to it.
            Assert.Equal(new[] { "Camera", "Plane", "Stack of boxes" }, scene.RootNode.Children.Select(n => n.Name));
            AssertNear(position, Node("Camera").Position);
            Assert.Same(scene.DefaultCamera, Node("Camera").GetComponents<Camera>().Single());
            Assert.Single(Node("Camera").GetComponents<MyGame.CameraController>());
            var plane = Node("Plane");
            Assert.Equal("White", plane.GetComponents<Model>().Single().Material);
            Assert.Single(plane.GetComponents<NewtonBody>(), b => b.Mass == 0);
            AssertNear(new Vector3(0, -0.5f, 0), plane.GetComponents<NewtonBoxCollider>().Single().OffsetPos);
            var boxes = Node("Stack of boxes").Children;
            Assert.Equal(125, boxes.Count);
            // The loaded boxes must have working bodies: after 200 steps of 0.5 s, they rest in
            // the same height range as in BoxesFallAndRestOnThePlane.
            for (int i = 0; i < 200; i++)
                game.OnUpdate(0.5f);
            Assert.All(boxes, b => Assert.InRange(b.GetWorldPosition().Y, 0.45f, 6f));
            Click(game.ScreenWidth / 4, game.ScreenHeight * 9 / 10);
            Assert.Equal(new[] { "Plane" }, Selected());
            Click(1000, 40);

            // Space replaces the loaded stack too, found among the root's children, an unnamed one
            // among them.
            var unnamed = scene.RootNode.CreateChild();
            // The unnamed child sits among the root's children; Space must find the stack by its
            // name past that child and leave just one Stack of boxes, with 125 children.
            Key((int)KeyCode.KEY_SPACE);
            Assert.Single(scene.RootNode.Children, n => n.Name == "Stack of boxes");
            Assert.Equal(125, Node("Stack of boxes").Children.Count);
            Remove(unnamed);
        }

        [Fact]
        public void GridAndRotatorControllersAct()
        {
            // The grid sits at (-30, 10, 0); its first update fills it with 100 cells, and two
            // more steps of 0.1 s must change cell 12's height.
            var gridNode = scene.RootNode.CreateChild("Grid");
            gridNode.Position = new Vector3(-30, 10, 0);
            var grid = gridNode.CreateComponent<MyGame.GridController>();
            game.OnUpdate(0);
            Assert.Equal(100, gridNode.Children.Count);
            var cell = gridNode.Children[12];
            var wave = cell.Position.Y;
            game.OnUpdate(0.1f);
            game.OnUpdate(0.1f);
            Assert.NotEqual(wave, cell.Position.Y);
            grid.CastShadows = false;
            Assert.All(gridNode.Children, c => Assert.False(c.GetComponents<Model>().Single().CastShadows));
            // After GetPhysical is set and two zero-length updates run, a one-second step must
            // drop cell 12 by more than 0.01.
            grid.GetPhysical = true;
            game.OnUpdate(0);
            game.OnUpdate(0);
            var y = cell.GetWorldPosition().Y;
            game.OnUpdate(1);
            Assert.True(cell.GetWorldPosition().Y < y - 0.01f);

            var spinner = scene.RootNode.CreateChild("Spinner");
            spinner.CreateComponent<MyGame.RotatorController>().RotationAxis = MyGame.RotatorController.Axis.Y;
            game.OnUpdate(0);
            // One second with Left held turns the spinner 25 degrees about Y: a unit quaternion
            // holds half the angle, so Y is sin 12.5° and W is cos 12.5°.
            game.OnKeyPressed(KeyCode.KEY_LEFT);
            game.OnUpdate(1);
            game.OnKeyReleased(KeyCode.KEY_LEFT);
            var q = spinner.Orientation;
            Assert.Equal(Math.Sin(MathHelper.DegreesToRadians(12.5f)), q.Y, 4);
            Assert.Equal(Math.Cos(MathHelper.DegreesToRadians(12.5f)), q.W, 4);
            Remove(gridNode);
            Remove(spinner);
        }

        [Fact]
        public void ClosingTheWindowDestroysTheSceneThenDisposeEndsTheEngine()
        {
            var other = new MyGame.MyGame();
            other.Init();
            Frames(other, 2);
            Push(Quit, 0);
            // After the quit event, the loop leaves the root with no children and no components,
            // while Frames still sees Run return 0.
            Frames(other, 100);
            Assert.Empty(other.Scene.RootNode.Children);
            Assert.Empty(other.Scene.RootNode.Components);
            other.Dispose();
            // Once the game is disposed, Run returns 1.
            Assert.Equal(1, other.Run());
        }
    }
}
