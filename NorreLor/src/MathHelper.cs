/*
 * Converts between degrees and radians in single precision, taking pi from System.Math.
 */
namespace NorreLor
{
    public static class MathHelper
    {
        public static float DegreesToRadians(float degrees) => degrees * (float)System.Math.PI / 180.0f;

        public static float RadiansToDegrees(float radians) => radians * 180.0f / (float)System.Math.PI;
    }
}
