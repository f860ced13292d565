/*
 * Base for elements that draw scroll arrows for another scrollable element. The constructor
 * subscribes to the content's ScrollEvent and marks the indicator changed on every scroll, so it
 * joins the next invalid area and is redrawn. OnDraw chooses one hook from the style and passes it
 * the content's indicator flags, each true while the content can still scroll that way. Subclasses
 * override only the hooks their style needs.
 */
using System;
using System.Drawing;

namespace MiviRo.Drawing {
    public abstract class ScrollIndicatorElement : ScrollableElement {
        protected ScrollableElement content;
        /// <summary>
        /// Any style other than None makes OnDraw read flags from content, so such a style needs a
        /// non-null content.
        /// </summary>
        protected IndicatorStyle style;

        /// <summary>
        /// With style None and no content, nothing is drawn and no scroll subscription is made.
        /// </summary>
        public ScrollIndicatorElement(ElementChangedHandler changedHandler, Rectangle bounds)
            : this(changedHandler, bounds, IndicatorStyle.None, null) {
        }
        public ScrollIndicatorElement(ElementChangedHandler changedHandler, Rectangle bounds, IndicatorStyle style, ScrollableElement content)
            : base(changedHandler, bounds) {
            this.style = style;
            this.content = content;
            if (this.content != null)
                this.content.ScrollEvent += new EventHandler(OnScrollEvent);
        }
        private void OnScrollEvent(object sender, EventArgs e) {
            this.RaiseChangedEvent();
        }

        /// <summary>
        /// Combined styles pass several flags at once. For UpDown with content scrolled to the top
        /// and more text below, the hook gets upVisible false and downVisible true.
        /// </summary>
        protected override void OnDraw(Graphics g, Point position) {
            switch (style) {
                case IndicatorStyle.None:
                    break;
                case IndicatorStyle.Left:
                    OnDrawLeft(g, position, content.LeftIndicator, content);
                    break;
                case IndicatorStyle.Right:
                    OnDrawRight(g, position, content.RightIndicator, content);
                    break;
                case IndicatorStyle.Up:
                    OnDrawUp(g, position, content.UpIndicator, content);
                    break;
                case IndicatorStyle.Down:
                    OnDrawDown(g, position, content.DownIndicator, content);
                    break;
                case IndicatorStyle.LeftRight:
                    OnDrawLeftRight(g, position, content.LeftIndicator, content.RightIndicator, content);
                    break;
                case IndicatorStyle.UpDown:
                    OnDrawUpDown(g, position, content.UpIndicator, content.DownIndicator, content);
                    break;
                case IndicatorStyle.LeftRightUpDown:
                    OnDrawLeftRightUpDown(g, position, content.LeftIndicator, content.RightIndicator, content.UpIndicator, content.DownIndicator, content);
                    break;
                default:
                    break;
            }
        }
        protected virtual void OnDrawLeft(Graphics g, Point position, bool visible, ScrollableElement content) { }
        protected virtual void OnDrawRight(Graphics g, Point position, bool visible, ScrollableElement content) { }
        protected virtual void OnDrawUp(Graphics g, Point position, bool visible, ScrollableElement content) { }
        protected virtual void OnDrawDown(Graphics g, Point position, bool visible, ScrollableElement content) { }
        protected virtual void OnDrawLeftRight(Graphics g, Point position, bool leftVisible, bool rightVisible, ScrollableElement content) { }
        protected virtual void OnDrawUpDown(Graphics g, Point position, bool upVisible, bool downVisible, ScrollableElement content) { }
        protected virtual void OnDrawLeftRightUpDown(Graphics g, Point position, bool leftVisible, bool rightVisible, bool upVisible, bool downVisible, ScrollableElement content) { }
    }
}
