/*
 * Element whose content can be larger than its bounds and is scrolled by moving Element.Offset.
 * CanvasSize sets the content size and, from it, the largest scroll positions. ScrollX and ScrollY
 * clamp into that range, mark the element changed through Offset, and raise ScrollEvent for
 * listeners such as scroll indicators.
 */
using System;
using System.Drawing;

namespace MiviRo.Drawing {
    public abstract class ScrollableElement : Element {
        public event EventHandler ScrollEvent;
        private int maxhpos;
        private int maxvpos;
        private Size canvasSize;

        public ScrollableElement(ElementChangedHandler changedHandler, Rectangle bounds) : base(changedHandler, bounds) { }

        protected int MaxHpos {
            get { return maxhpos; }
        }
        protected int MaxVpos {
            get { return maxvpos; }
        }
        public int ScrollX {
            get { return Offset.X; }
            set {
                // Clamped to 0..maxhpos. With a 300-pixel canvas in a 176-pixel element, maxhpos
                // is 124, so 200 becomes 124 and -5 becomes 0. ScrollEvent fires even when the
                // position does not move.
                Offset = new Point(value < 0 ? 0 : value > maxhpos ? maxhpos : value, Offset.Y);
                if (ScrollEvent != null) ScrollEvent(this, EventArgs.Empty);
            }
        }
        public int ScrollY {
            get { return Offset.Y; }
            set {
                Offset = new Point(Offset.X, value < 0 ? 0 : value > maxvpos ? maxvpos : value);
                if (ScrollEvent != null) ScrollEvent(this, EventArgs.Empty);
            }
        }

        public Size CanvasSize {
            get { return canvasSize; }
            set {
                // Only a dimension whose value changed recomputes its limit and re-clamps the
                // current position. Limits use the element size at that moment, and this class
                // does not recompute them when Bounds change.
                if (canvasSize.Width != value.Width) {
                    canvasSize.Width = value.Width;
                    maxhpos = (canvasSize.Width < Size.Width) ? 0 : (canvasSize.Width - Size.Width);
                    ScrollX = this.Offset.X;
                }
                if (canvasSize.Height != value.Height) {
                    canvasSize.Height = value.Height;
                    maxvpos = (canvasSize.Height < Size.Height) ? 0 : (canvasSize.Height - Size.Height);
                    ScrollY = this.Offset.Y;
                }
            }
        }
        public bool AtLeft { get { return ScrollX <= 0; } }
        public void ScrollLeft(int by) { ScrollX -= by; }
        public bool AtRight { get { return ScrollX >= maxhpos; } }
        public void ScrollRight(int by) { ScrollX += by; }
        public bool AtTop { get { return ScrollY <= 0; } }
        public void ScrollUp(int by) { ScrollY -= by; }
        public bool AtBottom { get { return ScrollY >= maxvpos; } }
        public void ScrollDown(int by) { ScrollY += by; }
        public void ScrollHome() { ScrollX = 0; ScrollY = 0; }

        /// <summary>
        /// With no overflow the limit is 0, so both edges count as reached and no indicator is
        /// reported.
        /// </summary>
        public bool RightIndicator { get { return !AtRight; } }
        public bool LeftIndicator { get { return !AtLeft; } }
        public bool UpIndicator { get { return !AtTop; } }
        public bool DownIndicator { get { return !AtBottom; } }
    }
}
