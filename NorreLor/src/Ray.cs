using System.Runtime.InteropServices;

namespace NorreLor
{
    /// <summary>
    /// A ray as native code writes it: the origin, then the direction.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;
    }
}
