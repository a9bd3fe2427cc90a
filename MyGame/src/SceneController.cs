/*
 * Sets up the demo scene once it is processed. It registers the plane and box meshes, puts a
 * flying camera controller on the default camera, and adds a physics world at time scale 0.1. It
 * then lays a 200 by 200 ground plane and drops a 5 by 5 by 5 stack of physics boxes. Pressing
 * space destroys the current stack and builds a new one.
 */
using System.Collections.Generic;

namespace MyGame {
    public class SceneController : NorreLor.Controller, NorreLor.IRootComponent {
        private NorreLor.SceneNode boxStack;

        public override void Preprocess() {
            // These mesh names are the ones that later Model.Mesh assignments refer to, here and
            // in GridController.
            Scene.CreatePlanePrimitive("Plane", 200f, 200f);
            Scene.CreateBoxPrimitive("Box", 1f, 1f, 1f);

            Scene.DefaultCamera.SceneNode.CreateComponent<CameraController>();
            Scene.RootNode.CreateComponent<NorreLor.NewtonWorld>().TimeScale = 0.1f;

            var plane = SceneNode.CreateChild("Plane");
            var model = plane.CreateComponent<NorreLor.Model>();
            model.Mesh = "Plane";
            model.Material = "White";

            var body = plane.CreateComponent<NorreLor.NewtonBody>();

            var collider = plane.CreateComponent<NorreLor.NewtonBoxCollider>();

            // The collider is 1 unit thick and shifted down by half its thickness, so its top face
            // lies at the plane's height.
            body.Mass = 0;
            collider.Size = new NorreLor.Vector3(200, 1, 200);
            collider.OffsetPos = new NorreLor.Vector3(0, -0.5f, 0);

            CreateScene01();
        }

        public void CreateScene01() {
            boxStack = SceneNode.CreateChild("Stack of boxes");
            // The stack starts 15 units above the node and spans 4.4 units on each axis, e.g. box
            // i 4, j 4, k 4 sits at (4.4, 19.4, 4.4).
            var pos = new NorreLor.Vector3(0, 15, 0);

            for(int i = 0; i < 5; i++) {
                for(int j = 0; j < 5; j++) {
                    for(int k = 0; k < 5; k++) {
                        var box = boxStack.CreateChild();
                        box.Position = new NorreLor.Vector3(k * 1.1f, j * 1.1f, i * 1.1f) + pos;
                        // Every box gets the same starting yaw of 1 before physics takes over.
                        box.Orientation = NorreLor.Quaternion.RotationYawPitchRoll(1f, 0f, 0f);
                        box.Scale = NorreLor.Vector3.One;
                        var model = box.CreateComponent<NorreLor.Model>();
                        model.Mesh = "Box";
                        model.Material = "Green";
                        model.CastShadows = false;

                        box.CreateComponent<NorreLor.NewtonBody>();
                        box.CreateComponent<NorreLor.NewtonBoxCollider>();
                    }
                }
            }
        }

        public override void OnKeyPressed(NorreLor.KeyCode key) {
            if(key == NorreLor.KeyCode.KEY_SPACE) {
                if(boxStack != null && boxStack.Destroyed) {
                    // A scene loaded with F3 holds its own stack in place of the one made here.
                    boxStack = SceneNode.FindChild("Stack of boxes");
                }
                if(boxStack != null) {
                    boxStack.Destroy();
                }

                // A new stack is built even when no old stack was found.
                CreateScene01();
            }
        }
    }
}
