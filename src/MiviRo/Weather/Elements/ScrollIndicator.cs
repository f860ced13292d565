/*
 * Draws single-direction scroll arrows as bitmaps centred in the indicator bounds. Only the Left,
 * Right, Up and Down hooks draw anything, and only while that direction is visible. The overrides
 * for combined styles are empty, so those styles draw nothing.
 */
namespace MiviRo.Weather.Elements
{
	using System.Drawing;

	using MiviRo.Drawing;

    public class ScrollIndicator : ScrollIndicatorElement
    {
        /// <summary>
        /// The short constructor uses the Winged style with no content attached.
        /// </summary>
        public ScrollIndicator(ElementChangedHandler changedHandler, Rectangle bounds)
            : this(changedHandler, bounds, IndicatorStyle.Winged, null)
        {
        }

        public ScrollIndicator(ElementChangedHandler changedHandler, Rectangle bounds, IndicatorStyle style, ScrollableElement content)
            : base(changedHandler, bounds, style, content)
        {
        }

        /// <summary>
        /// This hides the base method rather than overriding it; DrawArrow calls it through this
        /// type, so these sizes win. Left and Right give 7x13, and every other style gives 14x6.
        /// </summary>
        public new static Size GetIndicatorSize(IndicatorStyle style)
        {
            if (style == IndicatorStyle.Left ||
                style == IndicatorStyle.Right)
            {
                return new Size(7, 13);
            }
            else
            {
                return new Size(14, 6);
            }
        }

        protected override void OnDrawLeft(Graphics g, Point position, bool visible, ScrollableElement content)
        {
            // When that direction cannot scroll, nothing is drawn, and the background stays as it
            // is.
            if (visible)
                DrawArrow(g, position, WeatherApp.LeftArrow);
        }

        protected override void OnDrawRight(Graphics g, Point position, bool visible, ScrollableElement content)
        {
            if (visible)
                DrawArrow(g, position, WeatherApp.RightArrow);
        }

        protected override void OnDrawUp(Graphics g, Point position, bool visible, ScrollableElement content)
        {
            if (visible)
                DrawArrow(g, position, WeatherApp.UpArrow);
        }

        protected override void OnDrawDown(Graphics g, Point position, bool visible, ScrollableElement content)
        {
            if (visible)
                DrawArrow(g, position, WeatherApp.DownArrow);
        }

        /// <summary>
        /// Combined styles render nothing here.
        /// </summary>
        protected override void OnDrawLeftRight(Graphics g, Point position, bool leftVisible, bool rightVisible, ScrollableElement content)
        {
        }

        protected override void OnDrawUpDown(Graphics g, Point position, bool upVisible, bool downVisible, ScrollableElement content)
        {
        }

        protected override void OnDrawLeftRightUpDown(Graphics g, Point position, bool leftVisible, bool rightVisible, bool upVisible, bool downVisible, ScrollableElement content)
        {
        }

        /// <summary>
        /// The arrow is centred using the size for the current style rather than the bitmap size;
        /// for example, with bounds 20x20 and an up arrow (14x6), it is drawn at position +3, +7.
        /// </summary>
        private void DrawArrow(Graphics g, Point position, Bitmap arrow)
        {
            Size arrowSize = ScrollIndicator.GetIndicatorSize(this.style);

            ImageUtil.DrawImage(g, arrow, position.X + this.Bounds.Width/2 - arrowSize.Width/2, position.Y + this.Bounds.Height/2 - arrowSize.Height/2);
        }
    }
}
