/*
 * Controller that spins its node about RotateAxis at RotateSpeed degrees per second; with speed 45
 * and dt 0.5, one Update turns the node 22.5 degrees.
 */
using OpenTK;

namespace NorreLor
{
    public class Rotator : Controller
    {
        public Vector3 RotateAxis { get; set; } = Vector3.UnitY;
        public float RotateSpeed { get; set; } = 45.0f;

        public Rotator() { }
        public Rotator(Vector3 axis, float speed)
        {
            RotateAxis = axis;
            RotateSpeed = speed; 
        }

        public override void Update(float dt)
        {
            var r = OpenTK.Quaternion.FromAxisAngle(RotateAxis, MathHelper.DegreesToRadians(RotateSpeed) * dt);
            ParentNode.Rotation *= r;
        }
    }
}
