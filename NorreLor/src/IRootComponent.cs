namespace NorreLor
{
    /// <summary>
    /// Marks the components that live on the scene's root node alone.
    /// </summary>
    public interface IRootComponent
    {
    }
}
