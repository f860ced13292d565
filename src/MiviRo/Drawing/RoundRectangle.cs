/*
 * Draws rounded rectangles through native GDI on the Graphics object's device context. Each method
 * takes the HDC, creates a pen and a solid brush, selects them in while keeping the previous
 * objects, calls RoundRect, then reselects the previous objects before deleting its own and
 * releases the HDC. The restore has to come first because a GDI object should not be deleted while
 * it is still selected into a device context. Fill passes the null pen style, while Draw uses a
 * solid or null pen depending on drawOutline.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MiviRo.Drawing
{
    /********************************************************************
     *
     * Draw a rounded rectangle with variable support for border color,
     * fill color, pen width, and corner size.
     *
     *****************************************************************************/

    public class RoundRectangle
    {
        [DllImport("coredll.dll")]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hGdiObj);
        [DllImport("coredll.dll")]
        private static extern IntPtr CreatePen(int penStyle, int width, uint color);
        [DllImport("coredll.dll")]
        private static extern IntPtr CreateSolidBrush(uint color);
        [DllImport("coredll.dll")]
        private static extern bool DeleteObject(IntPtr hGdiObj);
        [DllImport("coredll.dll")]
        private static extern bool RoundRect(IntPtr hdc, int leftRect, int topRect, int rightRect, int bottomRect,
            int width, int height);

        public static void Fill(Graphics g, Rectangle rect, int cornerSize, Color color)
        {
            IntPtr hdc = g.GetHdc();

            IntPtr penHandle = CreatePen((int)PenStyle.NullPen, 0, RGB(SystemColors.Window));
            IntPtr brushHandle = CreateSolidBrush(RGB(color));
            IntPtr prevPenHandle = SelectObject(hdc, penHandle);
            IntPtr prevBrushHandle = SelectObject(hdc, brushHandle);
            // RoundRect takes right and bottom coordinates, so width and height are added to the
            // origin; the corner size gives the width and height of the rounding ellipse.
            RoundRect(hdc, rect.X, rect.Y, rect.X + rect.Width, rect.Y + rect.Height, cornerSize, cornerSize);
            SelectObject(hdc, prevPenHandle);
            SelectObject(hdc, prevBrushHandle);
            DeleteObject(penHandle);
            DeleteObject(brushHandle);

            g.ReleaseHdc(hdc);
        }

        public static void Draw(Graphics g, Rectangle rect, int cornerWidth, int cornerHeight, bool drawOutline,
            int penWidth, Color penColor, Color brushColor)
        {
            IntPtr hdc = g.GetHdc();

            IntPtr penHandle = CreatePen(drawOutline ? (int)PenStyle.SolidPen : (int)PenStyle.NullPen, penWidth,
                RGB(penColor));
            IntPtr brushHandle = CreateSolidBrush(RGB(brushColor));
            IntPtr prevPenHandle = SelectObject(hdc, penHandle);
            IntPtr prevBrushHandle = SelectObject(hdc, brushHandle);
            RoundRect(hdc, rect.X, rect.Y, rect.X + rect.Width, rect.Y + rect.Height, cornerWidth, cornerHeight);
            SelectObject(hdc, prevPenHandle);
            SelectObject(hdc, prevBrushHandle);
            DeleteObject(penHandle);
            DeleteObject(brushHandle);

            g.ReleaseHdc(hdc);
        }

        /// <summary>
        /// Packs a Color into the GDI COLORREF layout 0x00BBGGRR, dropping alpha. Example: R 0x12,
        /// G 0x34, B 0x56 gives 0x563412.
        /// </summary>
        private static uint RGB(Color color)
        {
            return (uint)color.R | ((uint)color.G << 8) | ((uint)color.B << 16);
        }

        /// <summary>
        /// Inverse of RGB, unpacking 0x00BBGGRR back into an opaque Color.
        /// </summary>
        private static Color UnRGB(int color)
        {
            return Color.FromArgb(color & 0xFF, (color & 0xFF00) >> 8, (color & 0xFF0000)>> 16);
        }
    }

}
