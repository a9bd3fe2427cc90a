/*
 * Enumerates six primitive kinds, with explicit values starting at one rather than zero.
 */
namespace NorreLor
{
    public enum OperationType
    {
        OT_POINT_LIST = 1,
        OT_LINE_LIST = 2,
        OT_LINE_STRIP = 3,
        OT_TRIANGLE_LIST = 4,
        OT_TRIANGLE_STRIP = 5,
        OT_TRIANGLE_FAN = 6
    };
}
