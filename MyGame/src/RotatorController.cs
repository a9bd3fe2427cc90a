/*
 * Rotates its node about the chosen axis while the left or right arrow key is held, at
 * RotationSpeed degrees per second.
 */
using NorreLor;

namespace MyGame {
    public class RotatorController : Controller {
        public enum Axis {
            X = 0,
            Y = 1,
            Z = 2
        };

        [Inspectable(Precision = 1)]
        public float RotationSpeed { get; set; } = 25f;

        [Inspectable]
        public Axis RotationAxis { get; set; } = Axis.Y;

        /// <summary>
        /// Held state of the left and right arrow keys; left minus right gives +1 or -1, and 0 when
        /// both or neither are held.
        /// </summary>
        private int[] keys = new int[2];

        public override void OnKeyPressed(KeyCode key) {
            if(key == KeyCode.KEY_LEFT) {
                keys[0] = 1;
            } else if(key == KeyCode.KEY_RIGHT) {
                keys[1] = 1;
            }
        }

        public override void OnKeyReleased(KeyCode key) {
            if(key == KeyCode.KEY_LEFT) {
                keys[0] = 0;
            } else if(key == KeyCode.KEY_RIGHT) {
                keys[1] = 0;
            }
        }

        public override void Update(float elapsedTime) {
            var value = keys[0] - keys[1];
            if(value != 0) {
                var orient = SceneNode.Orientation;
                var axis = RotationAxis == Axis.X ? Vector3.UnitX : (RotationAxis == Axis.Y ? Vector3.UnitY : Vector3.UnitZ);
                // Example: at 25 degrees per second and a 0.02 second frame, each step turns 0.5
                // degrees, converted to radians for the quaternion.
                orient *= Quaternion.RotationAxis(axis, MathHelper.DegreesToRadians(value * RotationSpeed * elapsedTime));

                SceneNode.Orientation = orient;
            }
        }
    }
}
