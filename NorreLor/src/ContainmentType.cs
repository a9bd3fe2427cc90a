/*
 * Three int-backed values: Disjoint is 0, Contains 1, Intersects 2.
 */
namespace NorreLor
{
    public enum ContainmentType : int
    {
        Disjoint,
        Contains,
        Intersects
    }
}
