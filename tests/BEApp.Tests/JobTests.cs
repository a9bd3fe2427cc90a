using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using NorreLor;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Xunit;

namespace BEApp.Tests
{
    /// <summary>
    /// The demo's jobs, each through its own code in one window (see AppFixture).
    /// </summary>
    [Collection("app")]
    public class JobTests
    {
        readonly AppFixture fx;

        public JobTests(AppFixture fx)
        {
            this.fx = fx;
        }

        static List<NewtonDynamicBody> Bodies()
        {
            return SceneManager.GetAllNodesOfType<NewtonDynamicBody>().Cast<NewtonDynamicBody>().ToList();
        }

        // The green 50 kg box, on the slider, and the red 1 kg one.
        static NewtonDynamicBody Green => Bodies().Single(b => b.Mass == 50);
        static NewtonDynamicBody Red => Bodies().Single(b => b.Mass == 1);

        static Color Pixel(int x, int y)
        {
            byte[] rgb = new byte[3];
            GL.ReadBuffer(ReadBufferMode.Back);
            GL.ReadPixels(x, 600 - y, 1, 1, PixelFormat.Rgb, PixelType.UnsignedByte, rgb);
            return Color.FromArgb(rgb[0], rgb[1], rgb[2]);
        }

        [Fact]
        public void StartMakesTheMapsAndDrawsTheSceneUnderTheSky()
        {
            fx.Run(app =>
            {
                app.Frame();
                Assert.StartsWith("NorreLor v0.1: OpenGL Version: ", app.Title);

                // ground, four walls, two rails and the two boxes, the boxes with debug wireframes
                Assert.Equal(9, Bodies().Count);
                Assert.Equal(2, Bodies().Count(b => b.Debug));
                Assert.Equal(new[] { 1f, 50f }, Bodies().Where(b => b.Mass > 0).Select(b => b.Mass).OrderBy(m => m));
                // Found by name past the unnamed world and bodies.
                Assert.IsType<Model>(SceneManager.RootNode.FindNode("Ground"));

                Assert.True(SceneManager.IrradianceMapMaterial.IrradianceMapBuffer.TextureHandle > 0);
                Assert.True(SceneManager.PrefilterMapMaterial.PrefilterMapBuffer.TextureHandle > 0);
                Assert.True(SceneManager.BRDFMaterial.BRDFBuffer.TextureHandle > 0);
                foreach (string shader in new[] { "PBR_NOTEXTURE", "PBR_TEXTURED", "SKYBOX", "SHADOWMAP", "IRRADIANCE", "PREFILTER", "BRDF", "DEBUG" })
                {
                    GL.GetProgram(ShaderManager.GetShader(shader).Handle, GetProgramParameterName.LinkStatus, out int linked);
                    Assert.True(linked == 1, shader + ": " + ShaderManager.GetShader(shader).InfoLog);
                }

                // The orange ground right of the overlay, the blue sky above it.
                Color ground = Pixel(600, 450);
                Color sky = Pixel(600, 50);
                Assert.True(ground.R > 150 && ground.G > ground.B + 80, "ground " + ground);
                Assert.True(sky.B > sky.R + 40, "sky " + sky);
            });
        }

        [Fact]
        public void PhysicsRestsTheBoxesOnTheGroundAndMovesEachNode()
        {
            fx.Updates(180);
            fx.Run(app =>
            {
                // The ground's top is at 0.25: the 1-unit box rests at 0.75.
                Assert.InRange(Green.Position.Y, 0.7f, 0.8f);
                // The slider keeps the red box level with the green one.
                Assert.InRange(Red.Position.Y, 0.7f, 0.8f);
                Assert.True(Green.Velocity.Length < 0.1f);

                // The transform callback gave each node its own body's matrix.
                foreach (NewtonDynamicBody body in new[] { Green, Red })
                {
                    NewtonNative.NewtonBodyGetMatrix(body._bodyInstance, out Matrix4 matrix);
                    Assert.Equal(matrix, body._currTransform);
                }

                // A node given a world matrix under a moved and turned parent lands at it.
                Node parent = new Node { Position = new Vector3(1, 2, 3), Rotation = Quaternion.FromAxisAngle(Vector3.UnitY, 1) };
                Node child = new Node();
                parent.AddNode(child);
                parent.UpdateWorldTransform();
                Matrix4 pose = Matrix4.CreateRotationX(0.5f) * Matrix4.CreateTranslation(4, 5, 6);
                child.WorldTransform = pose;
                child.UpdateWorldTransform();
                Assert.True((child.WorldTransform.Row1 - pose.Row1).Length < 1e-4f && (child.WorldTransform.Row3 - pose.Row3).Length < 1e-4f, child.WorldTransform.ToString());
            });
        }

        [Fact]
        public void SpacePushesTheGreenBoxAlongMinusXAndUpDownMoveTheSlider()
        {
            fx.Updates(60);
            Vector3 start = fx.Run(_ => Green.Position);
            fx.Hold("space", 5);
            fx.Updates(30);
            Vector3 pushed = fx.Run(_ => Green.Position);
            Assert.True(pushed.X < start.X - 0.5f, start + " -> " + pushed);
            Assert.True(Math.Abs(pushed.Z - start.Z) < 0.1f);

            fx.Updates(120);
            float offset0 = fx.Run(_ => Green.Position.X - Red.Position.X);
            fx.Hold("Up", 40);
            fx.Updates(60);
            float offset1 = fx.Run(_ => Green.Position.X - Red.Position.X);
            fx.Hold("Down", 80);
            fx.Updates(60);
            float offset2 = fx.Run(_ => Green.Position.X - Red.Position.X);
            Assert.True(Math.Abs(offset1 - offset0) > 0.2f && Math.Abs(offset2 - offset1) > 0.2f, offset0 + " " + offset1 + " " + offset2);
            Assert.True(Math.Sign(offset1 - offset0) != Math.Sign(offset2 - offset1));

            // The manipulator can be taken off the box and put back.
            fx.Run(_ =>
            {
                Controller manip = Green.Controller;
                Green.Controller = null;
                Assert.Null(Green.Controller);
                Green.Controller = manip;
            });
        }

        [Fact]
        public void WASDMoveTheCameraLeftShiftTriplesTheSpeedAndRightDragTurnsIt()
        {
            Camera camera = fx.Run(_ => SceneManager.ActiveCamera);
            Matrix4 home = fx.Run(_ => camera.LocalTransform);

            // The view puts the camera at the origin, looking down -Z at the point it looks at.
            fx.Run(app => app.Frame());
            Vector3 target = fx.Run(_ => Vector3.TransformPosition(new Vector3(0, 4, 0), camera.viewMat));
            Assert.True(target.Xy.Length < 1e-3f && target.Z < 0, "target in view " + target);

            Vector3 p0 = fx.Run(_ => camera.Position);
            fx.Hold("w", 30);
            Vector3 p1 = fx.Run(_ => camera.Position);
            fx.Hold("Shift_L+w", 30);
            Vector3 p2 = fx.Run(_ => camera.Position);
            Vector3 forward = fx.Run(_ => -camera.LocalTransform.Row2.Xyz.Normalized());
            Assert.True(Vector3.Dot(p1 - p0, forward) > 0.95f * (p1 - p0).Length && (p1 - p0).Length > 1, p0 + " -> " + p1);
            Assert.InRange((p2 - p1).Length / (p1 - p0).Length, 2.5f, 3.5f);

            Quaternion r0 = fx.Run(_ => camera.Rotation);
            fx.Point(400, 300);
            AppFixture.Xdo("mousedown 3");
            fx.Updates(2);
            AppFixture.Xdo("mousemove_relative 60 0");
            fx.Updates(2);
            AppFixture.Xdo("mouseup 3");
            fx.Updates(2);
            Quaternion r1 = fx.Run(_ => camera.Rotation);
            Assert.NotEqual(r0, r1);

            fx.Run(_ => camera.LocalTransform = home);
        }

        [Fact]
        public void TheOverlayIsDrawnAndItsFullscreenCheckboxActs()
        {
            fx.Frames(1);
            fx.Run(app =>
            {
                Assert.True(ImGuiNative.ImGui_DrawData_GetCommandListCount() > 0);
                Assert.True(ImGuiNative.ImGui_DrawData_CommandList_GetVertexBufferSize(0) > 100);
                Assert.True(SceneManager.PerformanceInfo.ShaderSwitches >= 4);
                // The first row, "GC Total memory:", in Roboto Medium 14 px ends by x 166; in Dear
                // ImGui's default font, 7 px a letter, its ink runs to x 176.
                int right = Enumerable.Range(60, 130).Last(x => Enumerable.Range(86, 18).Any(y => Pixel(x, y).G > 150));
                Assert.InRange(right, 155, 166);
            });

            // The Fullscreen check box of the Debug window, which ImGui places at (60, 60), in the
            // tenth row of 18 px. (Xvfb has no swap control, so the Vsync box beside it changes
            // nothing that can be seen.)
            Point place = fx.Run(app => app.Location);
            fx.Click(170, 260);
            Assert.Equal(WindowBorder.Hidden, fx.Run(app => app.WindowBorder));
            Assert.Equal(new Rectangle(0, 0, DisplayDevice.Default.Width, DisplayDevice.Default.Height), fx.Run(app => app.Bounds));
            fx.Click(170, 260);
            Assert.Equal(new Rectangle(place, new Size(800, 600)), fx.Run(app => app.Bounds));
        }

        // The modal "Quit?" is the demo's only window that takes the keyboard.
        bool QuitDialogOpen()
        {
            fx.Frames(2);
            return fx.Run(_ => ImGui.WantCaptureKeyboard());
        }

        void OpenQuitDialog()
        {
            Assert.False(QuitDialogOpen());
            fx.Hold("Escape", 1);
            Assert.True(QuitDialogOpen());
        }

        [Fact]
        public void EscapeOpensQuitAndNoClosesIt()
        {
            OpenQuitDialog();
            // "No", right of "Yes" in the dialog at the middle of the window
            fx.Click(463, 319);
            Assert.False(QuitDialogOpen());
        }

        [Fact]
        public void YesInTheQuitDialogEndsTheProgram()
        {
            var start = new ProcessStartInfo("mono", "BEApp.exe") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process program = Process.Start(start))
            {
                Assert.Equal("HAI!", program.StandardOutput.ReadLine());
                // Its window opens over the tests' own, at the same place.
                System.Threading.Thread.Sleep(3000);
                fx.Point(700, 500);
                AppFixture.Xdo("keydown Escape sleep 0.5 keyup Escape sleep 1");
                fx.Point(335, 319);
                AppFixture.Xdo("mousedown 1 sleep 0.5 mouseup 1");
                Assert.True(program.WaitForExit(20000));
                Assert.Contains("BAI!", program.StandardOutput.ReadToEnd());
            }
            // The keyboard focus went with the program's window: the tests' window takes it back.
            AppFixture.Xdo("search --pid " + Process.GetCurrentProcess().Id + " --class \"\" windowfocus --sync");
        }

        [Fact]
        public void TypedCharactersGoToImGuiWhileItWantsTheKeyboard()
        {
            var typed = new List<char>();
            fx.Run(app => app.KeyPress += (s, e) => typed.Add(e.KeyChar));
            fx.Run(app => app.Type('a'));
            OpenQuitDialog();
            fx.Run(app => app.Type('b'));
            fx.Click(463, 319);
            Assert.Equal(new[] { 'a' }, typed);
        }
    }
}
