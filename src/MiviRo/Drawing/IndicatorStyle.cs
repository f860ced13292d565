/*
 * Enumerates indicator styles: none, single or paired directions, all four, or winged.
 */
namespace MiviRo.Drawing
{
    public enum IndicatorStyle
    {
        None,
        Left,
        Right,
        LeftRight,
        Up,
        Down,
        UpDown,
        LeftRightUpDown,
        Winged
    }
}
