/*
 * Engine subclass that attaches SceneController to the root node at startup.
 */
namespace MyGame {
    public class MyGame : NorreLor.Engine {
        public override void OnInit() {
            Scene.RootNode.CreateComponent<SceneController>();
        }
    }
}
