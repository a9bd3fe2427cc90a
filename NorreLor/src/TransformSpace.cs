/*
 * Lists three coordinate spaces; TS_LOCAL is zero, so it is the default value.
 */
namespace NorreLor
{
    public enum TransformSpace
    {
        TS_LOCAL,
        TS_PARENT,
        TS_WORLD
    };
}
