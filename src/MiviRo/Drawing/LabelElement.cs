/*
 * Draws one block of text inside an element's bounds, optionally over a solid background. Setting
 * Text stores the new string and raises the element's changed event so its owner can redraw, while
 * colors, font and alignment are fixed at construction. The shorter constructor chains to the full
 * one with an empty string.
 */
using System.Drawing;

namespace MiviRo.Drawing
{
    public class LabelElement : Element
    {
        /// <summary>
        /// Color.Empty means no background, and OnDrawBackground then leaves the surface untouched.
        /// </summary>
        private Color backColor = Color.Empty;
        private Color foreColor = Color.Black;
        private Font font = null;
        private StringAlignment alignment = StringAlignment.Near;
        private string text = string.Empty;

        public string Text
        {
            get { return text; }
            set { text = value; RaiseChangedEvent(); }
        }

        public LabelElement(ElementChangedHandler handler, Rectangle bounds, Color backColor, Color foreColor, Font font, StringAlignment alignment)
            : this(handler, bounds, backColor, foreColor, font, alignment, string.Empty)
        {

        }

        public LabelElement(ElementChangedHandler handler, Rectangle bounds, Color backColor, Color foreColor, Font font, StringAlignment alignment, string text)
            : base(handler, bounds)
        {
            this.backColor = backColor;
            this.foreColor = foreColor;
            this.font = font;
            this.alignment = alignment;
            this.text = text;
        }

        protected override void OnDrawBackground(Graphics g, Point position, Rectangle clip)
        {
            if (backColor != Color.Empty)
            {
                g.Clear(backColor);
            }
        }

        protected override void OnDraw(Graphics g, Point position)
        {
            SolidBrush sb = new SolidBrush(foreColor);
            // NoClip lets text run past the layout rectangle instead of being cut off at the
            // element's bounds.
            StringFormat sf = new StringFormat(StringFormatFlags.NoClip);
            sf.Alignment = alignment;
            g.DrawString(text, font, sb, new RectangleF(position.X, position.Y, Bounds.Width, Bounds.Height), sf);
            sb.Dispose();
        }
    }
}
