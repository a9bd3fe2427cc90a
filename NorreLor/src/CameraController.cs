/*
 * Moves and turns the parent node once per fixed step from keyboard and mouse input. WASD build a
 * direction in the node's own axes, which is scaled and turned into the parent's frame before
 * being added to Position. While the right button is held in a focused window, the cursor is
 * hidden and raw mouse deltas yaw and pitch the node. On release the cursor is put back where the
 * drag began.
 */
using System;
using OpenTK;
using OpenTK.Input;

namespace NorreLor
{
    public class CameraController : Controller
    {
        Vector3 prevPos = Vector3.Zero;
        Vector3 newPos = Vector3.Zero;
        Quaternion oldRot = Quaternion.Identity;


        GameWindow gameWindow;
        bool isDragging;
        int origX;
        int origY;
        /// <summary>
        /// pX and pY hold the last raw mouse reading, so each step turns by the change since the
        /// previous step.
        /// </summary>
        int pX;
        int pY;
        int dX;
        int dY;

        public float MoveSpeed { get; set; } = 5;
        public float RotateSpeed { get; set; } = 4;


        public CameraController(GameWindow gameWindow)
        {
            this.gameWindow = gameWindow;
        }

        public override void FixedUpdate(float dt)
        {
            Vector3 direction = Vector3.Zero;

            KeyboardState keyboard = Keyboard.GetState();
            MouseState mouse = Mouse.GetState();
            MouseState desktopMouse = Mouse.GetCursorState();

            if (keyboard.IsKeyDown(Key.W))
            {
                direction.Z -= 1;

            }
            if (keyboard.IsKeyDown(Key.S))
            {
                direction.Z += 1;
            }

            if (keyboard.IsKeyDown(Key.A))
            {
                direction.X -= 1;
            }
            if (keyboard.IsKeyDown(Key.D))
            {
                direction.X += 1;
            }

            // With W and D held, (1,0,-1) becomes about (0.707,0,-0.707), so diagonal moves are no
            // faster than straight ones.
            direction.Normalize();

            if (keyboard.IsKeyDown(Key.ShiftLeft))
            {
                direction *= 3;
            }


            if (direction.Length > 0)
            {
                var inverseRotation = MathTools.Matrix3Invert(new Matrix3(ParentNode.WorldTransform));
                // Example: W held, MoveSpeed 5 and dt 0.016 move the node 0.08 units; with Shift
                // the factor 3 makes it 0.24.
                ParentNode.Position += inverseRotation * direction * (MoveSpeed) * dt;
            }

            if (mouse.RightButton == ButtonState.Pressed && gameWindow.Focused)
            {
                if (!isDragging)
                {
                    gameWindow.CursorVisible = false;
                    isDragging = true;
                    origX = desktopMouse.X;
                    origY = desktopMouse.Y;
                    // Seeding pX and pY with the current reading makes the first drag step's delta
                    // zero, so the view does not jump.
                    pX = mouse.X;
                    pY = mouse.Y;
                }
                dX = mouse.X - pX;
                dY = mouse.Y - pY;
                pX = mouse.X;
                pY = mouse.Y;

                // Example: a dX of 10 with RotateSpeed 4 and dt 0.016 gives -0.64 degrees of yaw.
                var yRot = Quaternion.FromAxisAngle(Vector3.UnitY, MathHelper.DegreesToRadians(-dX * RotateSpeed * dt));
                var xRot = Quaternion.FromAxisAngle(Vector3.UnitX, MathHelper.DegreesToRadians(-dY * RotateSpeed * dt));
                // Yaw is multiplied on the left and pitch on the right, so yaw turns about the
                // fixed Y axis and pitch about the node's own X axis.
                ParentNode.Rotation = (yRot * ParentNode.Rotation);
                ParentNode.Rotation = (ParentNode.Rotation * xRot);
            }
            else
            {
                if (isDragging)
                {
                    gameWindow.CursorVisible = true;
                    isDragging = false;
                    Mouse.SetPosition(origX, origY);
                }
            }
        }
    }
}
