/*
 * Keyboard controller for a Newton body and its slider actuator. Holding Space sets the body's
 * velocity to (-20, 0, 0), and Up or Down moves the joint's position value by 1 per second, waking
 * the body each time so the joint change is simulated.
 */
using OpenTK;
using OpenTK.Input;
using System;

namespace NorreLor
{
    public class BodyManipulator : Controller
    {
        NewtonDynamicBody body;
        float posit = 0.0f;
        public IntPtr joint;

        public BodyManipulator()
        {
        }

        public override void Preprocess()
        {
            // Update does nothing unless Preprocess finds a NewtonDynamicBody as the parent node.
            body = ParentNode as NewtonDynamicBody;
        }

        public override void Update(float dt)
        {
            if (body != null)
            {
                KeyboardState inputState = Keyboard.GetState();
                if (inputState.IsKeyDown(Key.Space))
                {
                    body.Velocity = new Vector3(-20, 0, 0);
                }

                if (inputState.IsKeyDown(Key.Up))
                {
                    // Holding Up for 0.5 s lowers posit by 0.5; the value has no bounds here.
                    posit -= 1.0f * dt;

                    NewtonNative.NewtonBodySetSleepState(body._bodyInstance, 0);
                    NewtonNative.CustomSliderActuatorSetPosit(joint, posit);
                }
                if (inputState.IsKeyDown(Key.Down))
                {
                    posit += 1.0f * dt;

                    NewtonNative.NewtonBodySetSleepState(body._bodyInstance, 0);
                    NewtonNative.CustomSliderActuatorSetPosit(joint, posit);
                }
            }
        }
    }
}
