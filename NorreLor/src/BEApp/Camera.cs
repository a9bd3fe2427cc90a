using OpenTK;

namespace NorreLor
{
    /// <summary>
    /// A node that views the scene: projMat is its projection (BEApp.OnResize sets it), viewMat the
    /// inverse of its world transform.
    /// </summary>
    public class Camera : Node
    {
        public Matrix4 projMat;

        public Camera(GameWindow gameWindow)
        {
            projMat = Matrix4.CreatePerspectiveFieldOfView(MathHelper.DegreesToRadians(45.0f), (float)gameWindow.Width / gameWindow.Height, 0.1f, 100.0f);
        }

        public Matrix4 viewMat
        {
            get { return MathTools.Matrix4Invert(WorldTransform); }
        }
    }
}
