using System.Runtime.InteropServices;

namespace NorreLor
{
    /// <summary>
    /// Red, green, blue and alpha as sequential floats, read by native code through pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Color4
    {
        public float R;
        public float G;
        public float B;
        public float A;
    }
}
