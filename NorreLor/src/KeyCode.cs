namespace NorreLor
{
    /// <summary>
    /// Keys by their USB HID keyboard usage ids, which are also SDL's scancodes; the shift keys,
    /// 0xE1 and 0xE5, are tested by value.
    /// </summary>
    public enum KeyCode
    {
        KEY_A = 4,
        KEY_D = 7,
        KEY_S = 22,
        KEY_W = 26,
        KEY_ESCAPE = 41,
        KEY_SPACE = 44,
        KEY_F1 = 58,
        KEY_F3 = 60,
        KEY_DELETE = 76,
        KEY_RIGHT = 79,
        KEY_LEFT = 80
    }
}
