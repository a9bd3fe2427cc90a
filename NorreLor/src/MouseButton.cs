namespace NorreLor
{
    /// <summary>
    /// Mouse buttons as SDL numbers them.
    /// </summary>
    public enum MouseButton
    {
        LEFT = 1,
        RIGHT = 3
    }
}
