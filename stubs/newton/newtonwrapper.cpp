// Stands in for the Newton joint library wrapper (newtonwrapper.dll): the slider actuator the demo
// creates through NewtonNative.cs, as a Bullet slider constraint whose linear motor drives the
// child toward the target position at the linear rate.
#include "newton.h"

struct SliderActuator : btSliderConstraint
{
    float rate = 0, posit = 0;

    using btSliderConstraint::btSliderConstraint;

    // getInfo1 has just measured the child's position along the pin (getLinearPos)
    void getInfo2(btConstraintInfo2* info) override
    {
        setTargetLinMotorVelocity(btClamped((posit - getLinearPos()) * info->fps, -rate, rate));
        btSliderConstraint::getInfo2(info);
    }
};

extern "C" {

// The pin is the matrix's second row: the demo builds the frame rotated 90 degrees about Z and
// means the slide to run along world X, which is that row; the pivot is the fourth row.
SliderActuator* CreateCustomSliderActuator(M4 pinAndPivot, NBody* child, NBody* parent)
{
    btTransform pivot = ToBullet(pinAndPivot);
    const btMatrix3x3& m = pivot.getBasis(); // columns are the matrix's rows
    btTransform frame(btMatrix3x3(m[0][1], m[0][2], m[0][0], m[1][1], m[1][2], m[1][0], m[2][1], m[2][2], m[2][0]), pivot.getOrigin());
    SliderActuator* s = new SliderActuator(*parent->rb, *child->rb, parent->rb->getWorldTransform().inverse() * frame, child->rb->getWorldTransform().inverse() * frame, true);
    s->setPoweredLinMotor(true);
    s->setMaxLinMotorForce(1e10f);
    child->world->dynamics.addConstraint(s, true);
    return s;
}

void CustomSliderActuatorSetLinearRate(SliderActuator* s, float rate) { s->rate = rate; }
void CustomSliderActuatorSetPosit(SliderActuator* s, float posit) { s->posit = posit; }

}
