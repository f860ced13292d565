/*
 * Flag set for text placement: the low two bits pick horizontal alignment, the next two vertical,
 * and higher bits single-line and ellipsis options. Example: MiddleRight 6 is 4 plus 2.
 */
using System;

namespace MiviRo.Drawing
{
    [Flags]
    public enum StringFormatOptions
    {
        None            = 0x0000,

        TopLeft         = 0x0000,
        TopCenter       = 0x0001,
        TopRight        = 0x0002,
        MiddleLeft      = 0x0004,
        MiddleCenter    = 0x0005,
        MiddleRight     = 0x0006,
        BottomLeft      = 0x0008,
        BottomCenter    = 0x0009,
        BottomRight     = 0x000A,

        SingleLine      = 0x0010,

        NoElipse        = 0x0020,
        ElipseString    = 0x0040
    }

}
