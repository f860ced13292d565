/*
 * Tree of drawable elements with change tracking for partial repaints. Bounds are relative to the
 * parent, and Offset shifts an element's contents, which ScrollableElement uses for scrolling.
 * Setting Bounds, Offset or Visible marks the element changed and calls the handler.
 * GetInvalidRectangle then reports the area to repaint, and Draw renders the subtree inside a
 * clip, records where it drew in lastBounds and clears the flag, so a repaint covers both the old
 * and the new position.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Microsoft.WindowsCE.Forms;
using System.Diagnostics;
using System.Text;

namespace MiviRo.Drawing {
    public abstract class Element {
        protected ElementChangedHandler changedHandler;
        private Element parent = null;
        private List<Element> children;
        private Rectangle bounds;
        /// <summary>
        /// Clip rectangle from the last Draw, united into the invalid area so the old position is
        /// repainted too.
        /// </summary>
        private Rectangle lastBounds = Rectangle.Empty;
        private Point offset = new Point(0, 0);
        private bool visible = true;
        private bool changed = false;

        public static Font DefaultFont = null;
        /// <summary>
        /// Builds a font of the given pixel height. The result is bold only when the style is
        /// exactly Bold, so Bold|Italic gives Regular.
        /// </summary>
        public static Font GetBestFontSize(Font font, int desiredHeight) {
            return new Font(font.Name, desiredHeight, font.Style == FontStyle.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
        }

        public Element() : this(null, new Rectangle(0, 0, 0, 0)) {
        }
        public Element(ElementChangedHandler changedHandler, Rectangle bounds) {
            this.changedHandler = changedHandler;
            this.bounds = bounds;
            this.children = new List<Element>();
        }

        public Element Parent {
            get { return parent; }
            set { parent = value; }
        }
        public List<Element> Children {
            get { return children; }
        }
        public Rectangle Bounds {
            get { return bounds; }
            set {
                bounds = value;
                RaiseChangedEvent();
                this.OnReSize();
            }
        }
        public Size Size {
            get { return new Size(this.bounds.Width, this.bounds.Height); }
        }
        public Point Offset {
            get { return offset; }
            set {
                offset = value;
                RaiseChangedEvent();
            }
        }
        public bool Visible {
            get { return visible; }
            set { visible = value; RaiseChangedEvent(); }
        }


        /// <summary>
        /// Walks up the parents, summing each one's Bounds position minus its Offset, to find this
        /// element's origin in drawing coordinates. A changed element reports its shifted bounds
        /// united with lastBounds; otherwise its children are searched for changed areas.
        /// </summary>
        public Rectangle GetInvalidRectangle() {
            if (!visible)
                return Rectangle.Empty;
            Point point = Point.Empty;
            Element el = Parent;
            for (; el != null; el = el.parent)
                point.Offset(el.Bounds.X - el.offset.X, el.Bounds.Y - el.offset.Y);

            Rectangle rc;

            if (changed) {
                rc = Bounds;
                rc.Offset(point.X, point.Y);
                rc = Union(rc, lastBounds);
            } else {
                rc = GetInvalidRectangle(point.X, point.Y);
                rc.Offset(point.X, point.Y);
            }
            return rc;
        }
        /// <summary>
        /// Starts from a zero-size rectangle, which Union treats as empty, and collects the
        /// children's areas, each at its Bounds position less this element's Offset. A hidden
        /// element adds nothing unless it is itself changed.
        /// </summary>
        public Rectangle GetInvalidRectangle(int x, int y) {
            if (changed)
                return Union(bounds, lastBounds);
            Rectangle result = new Rectangle(x, y, 0, 0);
            if (visible) {
                foreach (Element e in children)
                    result = Union(result, e.GetInvalidRectangle(x + e.bounds.X - offset.X, y + e.bounds.Y - offset.Y));
            }
            return result;
        }

        /// <summary>
        /// A zero-width or zero-height rectangle counts as empty, not as a point:
        /// Union((0,0,0,0),(5,5,10,10)) gives (5,5,10,10), where Rectangle.Union would give
        /// (0,0,15,15).
        /// </summary>
        public static Rectangle Union(Rectangle a, Rectangle b) {
            if (a.Width == 0 || a.Height == 0)
                return b;
            if (b.Width == 0 || b.Height == 0)
                return a;
            return Rectangle.Union(a, b);
        }

        public void Draw(Graphics g, Point position, Rectangle clip) {
            // The clip is cut to this element's own area, so children cannot draw outside their
            // parent.
            clip.Intersect(new Rectangle(position.X, position.Y, this.Bounds.Width, this.Bounds.Height));
            this.lastBounds = clip;

            Point point = new Point(position.X, position.Y);
            using (Region region = new Region(clip))
                g.Clip = region;

            // Shifting by minus Offset scrolls the content: with Offset (0,30), the drawing and
            // every child move 30 pixels up.
            position.Offset(-offset.X, -offset.Y);

            if (visible) {
                OnDrawBackground(g, position, clip);
                OnDraw(g, position);
                if (DebugDrawing)
                    DebugDrawOutline(g, position, clip);
            }

            // Children receive this clip and cut it further. A child that is hidden or lies
            // outside the clip is not drawn, so its changed flag stays set.
            foreach (Element child in children) {
                if (visible && child.Visible
                    && clip.IntersectsWith(new Rectangle(position.X + child.Bounds.X, position.Y + child.Bounds.Y, child.Size.Width, child.Size.Height)))
                    child.Draw(g, new Point(position.X + child.Bounds.X, position.Y + child.Bounds.Y), clip);
            }
            changed = false;
        }

        protected virtual void OnReSize() { }
        protected virtual void OnDrawBackground(Graphics g, Point position, Rectangle clip) { }
        protected virtual void OnDraw(Graphics g, Point position) { }

        public virtual void Dispose() {
            foreach (Element child in Children)
                child.Dispose();
        }

        protected void RaiseChangedEvent() {
            changed = true;
            if (changedHandler != null) changedHandler(this);
        }


        #region Debug_Drawing
        private static bool debugDrawing = false;
        public static bool DebugDrawing {
            get { return debugDrawing; }
            set { debugDrawing = value; }
        }
        private static int elementCount = 0;
        /// <summary>
        /// Numbered in construction order from a static counter. ElementId shows that number modulo
        /// 26 as a letter, so element 27 is 'b'.
        /// </summary>
        private int elementId = elementCount++;
        public string ElementId {
            get { return "" + (char)('a' + (elementId % 26)); }
        }
        public override string ToString() {
            string className = this.GetType().Name;
            className = className.Substring(className.LastIndexOf(".") + 1);
            string sData = String.Format("({0},{1}) {2}x{3}", Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
            // The first flag is '+' for visible or '-' for hidden, the second '*' when changed,
            // e.g. "+*TextElement(b) (0,0) 176x20".
            string sFlags = (Visible ? "+" : "-") + (changed ? "*" : " ");
            return String.Format("{0}{1}({2}) {3}", sFlags, className, ElementId, sData);
        }
        public void Debug() {
            Debug(true, true);
        }
        public void Debug(bool showHidden, bool showUnchanged) {
            Console.WriteLine(Debug(showHidden, showUnchanged, String.Empty));
        }
        /// <summary>
        /// An element's own line is filtered by both flags, but its children are visited whenever
        /// it is visible or showHidden is set. Changed children therefore still appear under an
        /// unchanged parent, three spaces deeper per level.
        /// </summary>
        public string Debug(bool showHidden, bool showUnchanged, string indent) {
            StringBuilder sb = new StringBuilder();

            if (
              (Visible || showHidden) &&
              (changed || showUnchanged)) {
                sb.Append(indent);
                sb.Append(ToString());
                sb.Append("\n");
            }

            indent += "   ";
            if (Visible || showHidden) {
                foreach (Element el in Children) {
                    if (el.Visible || showHidden) {
                        sb.Append(el.Debug(showHidden, showUnchanged, indent));
                    }
                }
            }
            return sb.ToString();
        }
        private void DebugDrawOutline(Graphics g, Point position, Rectangle clip) {
            // Width and height are one less because DrawRectangle covers one pixel more than the
            // size it is given.
            g.DrawRectangle(new Pen(Color.MidnightBlue), new Rectangle(clip.X, clip.Y, clip.Width - 1, clip.Height - 1));

            Font labelFont = new Font("Arial", 5, FontStyle.Regular);

            string label = ElementId;
            SizeF size = g.MeasureString(label, labelFont);
            Rectangle rc = new Rectangle(clip.X + clip.Width - (int)size.Width - 2, clip.Y + clip.Height - (int)size.Height, ((int)size.Width + 3), (int)size.Height + 1);
            g.FillRectangle(new SolidBrush(Color.MidnightBlue), rc);
            rc.X += 1;

            g.DrawString(label, labelFont, new SolidBrush(Color.LightGray), rc);

            labelFont.Dispose();
        }
        #endregion
    }
}
