/*
 * Declares an attribute allowed only on properties, whose public fields hold display settings for
 * inspecting that property, each with a default.
 */
using System;

namespace NorreLor
{
    [AttributeUsage(AttributeTargets.Property)]
    public class InspectableAttribute : Attribute
    {
        public bool UseSlider = false;
        public int TextBufferSize = 32;
        public int Precision = 2;
        public float FloatMin = -1f;
        public float FloatMax = 1f;
    }
}
