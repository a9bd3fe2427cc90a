/*
 * Lists three plane-test outcomes; Back takes the implicit value zero, so it is the default.
 */
namespace NorreLor
{
    public enum PlaneIntersectionType
    {
        Back,
        Front,
        Intersecting
    };
}
