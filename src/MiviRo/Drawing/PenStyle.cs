/*
 * Names two pen styles, each with a fixed numeric value.
 */
namespace MiviRo.Drawing
{
    public enum PenStyle
    {
        SolidPen = 0,
        NullPen = 5
    }
}
