/*
 * Flies the camera's node from keyboard and mouse input. The key handlers record which movement
 * keys are held and a speed factor. Mouse motion adds to pending yaw and pitch, but only while a
 * held right button keeps the engine in game input mode. Update applies the pending rotation and a
 * normalized movement each frame, and does nothing outside game input mode.
 */
using System;

using NorreLor;

namespace MyGame {
    public class CameraController : Controller {
        /// <summary>
        /// Held state of W, A, S and D in that order: 1 while the key is down, 0 after it is
        /// released.
        /// </summary>
        private int[] wasd = new int[4];
        private float yaw;
        private float pitch;
        private float speedBoost = 1f;

        public override void OnKeyPressed(KeyCode key) {
            if(key == KeyCode.KEY_W) {
                wasd[0] = 1;
            } else if(key == KeyCode.KEY_A) {
                wasd[1] = 1;
            } else if(key == KeyCode.KEY_S) {
                wasd[2] = 1;
            } else if(key == KeyCode.KEY_D) {
                wasd[3] = 1;
            }

            // Two raw key codes, compared as integers, set the speed factor to 4 while held;
            // releasing either one sets it back to 1.
            if((int)key == 0xE1 || (int)key == 0xE5) {
                speedBoost = 4f;
            }
        }

        public override void OnKeyReleased(KeyCode key) {
            if(key == KeyCode.KEY_W) {
                wasd[0] = 0;
            } else if(key == KeyCode.KEY_A) {
                wasd[1] = 0;
            } else if(key == KeyCode.KEY_S) {
                wasd[2] = 0;
            } else if(key == KeyCode.KEY_D) {
                wasd[3] = 0;
            }

            if((int)key == 0xE1 || (int)key == 0xE5) {
                speedBoost = 1f;
            }
        }

        public override void OnMouseButtonDown(MouseButton button) {
            if(button == MouseButton.RIGHT) {
                Engine.InputGameMode = true;
            }
        }

        public override void OnMouseButtonUp(MouseButton button) {
            if(button == MouseButton.RIGHT) {
                Engine.InputGameMode = false;
            }
        }

        public override void OnMouseMoved(int deltaX, int deltaY) {
            if(Engine.InputGameMode == false) {
                return;
            }

            var width = Engine.ScreenWidth;
            var height = Engine.ScreenHeight;

            // Deltas are divided by screen size, so a drag across the full width adds 1 to yaw;
            // values pile up over many mouse events until the next Update uses them.
            yaw += ((float)-deltaX) / width;
            pitch += ((float)-deltaY) / height;
        }

        public override void Update(float elapsedTime) {
            if(Engine.InputGameMode == false) {
                return;
            }

            // Yaw is applied in world space and pitch in local space; both are then zeroed so each
            // mouse movement is applied only once.
            if(yaw != 0 || pitch != 0) {
                SceneNode.UpdateTransform();

                SceneNode.Yaw(yaw, TransformSpace.TS_WORLD);
                SceneNode.Pitch(pitch, TransformSpace.TS_LOCAL);

                yaw = pitch = 0;
            }

            // Example: W and D held give transX 1 and transZ -1; normalizing keeps the diagonal as
            // fast as a single key, at 5 units per second or 20 with the boost.
            var transX = wasd[3] - wasd[1];
            var transZ = wasd[2] - wasd[0];

            if(transX != 0 || transZ != 0) {
                var translation = new Vector3(transX, 0, transZ);
                translation.Normalize();

                var moveSpeed = 5f * speedBoost;

                translation *= elapsedTime * moveSpeed;
                SceneNode.Translate(translation, TransformSpace.TS_LOCAL);
            }
        }
    }
}
