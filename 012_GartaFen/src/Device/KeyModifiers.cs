namespace GartaFen.Device
{
    /// <summary>
    /// Bit flags that can be combined; for example, Control | Shift = 0x6.
    /// </summary>
    public enum KeyModifiers
    {
        None = 0x0,
        Alt = 0x1,
        Control = 0x2,
        Shift = 0x4,
        Windows = 0x8,
        Modkeyup = 0x1000
    }
}
