/*
 * Scrollable block of wrapped text. Its StringFormatter is built with the element's width and no
 * height limit, so the formatter's measured size becomes the canvas size and text taller than the
 * bounds scrolls vertically. Text is drawn at the position that Element.Draw has already moved by
 * the scroll offset.
 */
using System.Drawing;

namespace MiviRo.Drawing {
    public class TextElement : ScrollableElement {
        private Color backColor = Color.Empty;
        private Color foreColor = Color.Black;
        private StringFormatter formatter;

        public TextElement(ElementChangedHandler handler, Rectangle bounds, Color backColor, Color foreColor, Font font, StringFormatOptions options)
            : this(handler, bounds, backColor, foreColor, font, options, string.Empty) { }

        public TextElement(ElementChangedHandler handler, Rectangle bounds, Color backColor, Color foreColor, Font font, StringFormatOptions options, string text)
            : base(handler, bounds) {
            this.backColor = backColor;
            this.foreColor = foreColor;
            this.formatter = new StringFormatter(text, font, bounds.Width, options);
        }

        public string Text {
            get { return formatter.Text; }
            set {
                formatter.Text = value;
                CanvasSize = formatter.Size;
                // New text sends the scroll back to the top-left after CanvasSize has updated the
                // limits.
                ScrollHome();
                RaiseChangedEvent();
            }
        }

        /// <summary>
        /// Scrolls by the height of the first line, or not at all when there are no lines.
        /// </summary>
        public void ScrollUp() { ScrollUp(formatter.TextLines.Length > 0 ? formatter.TextLines[0].Size.Height : 0); }
        public void ScrollDown() { ScrollDown(formatter.TextLines.Length > 0 ? formatter.TextLines[0].Size.Height : 0); }
        protected override void OnDrawBackground(Graphics g, Point position, Rectangle clip) {
            // Color.Empty means no background is painted.
            if (backColor != Color.Empty) {
                g.Clear(backColor);
            }
        }
        protected override void OnDraw(Graphics g, Point position) {
            SolidBrush b = new SolidBrush(foreColor);
            formatter.DrawString(g, b, position.X, position.Y);
            b.Dispose();
        }
    }
}
