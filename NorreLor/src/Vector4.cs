using System.Runtime.InteropServices;

namespace NorreLor
{
    /// <summary>
    /// Four sequential floats, read by native code through pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;
    }
}
