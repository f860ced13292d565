/*
 * A single day's forecast tile in a horizontal list: a day label, a conditions icon, a high and a
 * low temperature, stacked and centred vertically. The constructor sizes the fonts from the icon
 * size and measures them to find contentHeight. That value and the margin are then reused by
 * OnDrawBackground, so the painted band lines up with the labels. Assigning Forecast fills the
 * child elements and raises a change event.
 */
namespace MiviRo.Weather.Elements
{
	using System.Drawing;

	using MiviRo.Drawing;
	using MiviRo.Weather.Models;

    public class ForecastCell : ListItemElement
    {
        private WeatherIcon icon;
        private LabelElement day;
        private LabelElement high;
        private LabelElement low;
        /// <summary>
        /// Both are set once in the constructor and read back when painting, so the background
        /// matches the layout built there.
        /// </summary>
        private int margin = 0;
        private int contentHeight = 0;
        private static Color BackColor = Color.FromArgb(0x29, 0x6D, 0xC1);
        private static Color HighColor = Color.FromArgb(0xFF, 0xE0, 0x7E);
        private static Color ForeColor = Color.White;

        private ForecastItem forecast;
        /// <summary>
        /// The setter needs a non-null ForecastItem, because it reads Label, HasDay and HasNight
        /// straight away.
        /// </summary>
        public ForecastItem Forecast
        {
            get
            {
                return this.forecast;
            }
            set
            {
                this.forecast = value;
                this.day.Text = this.forecast.Label;
                // The day icon is preferred; the night icon is used only when the period has no
                // day part.
                this.icon.IconName = this.forecast.HasDay ? this.forecast.Day.ConditionsIcon : this.forecast.Night.ConditionsIcon;

                // The high is shown only for periods with a day part, and the low only for periods
                // with a night part, so a night-only period leaves the high label empty.
                if (this.forecast.HasDay)
                    this.high.Text = string.Format("{0}", this.forecast.High);
                else
                    this.high.Text = string.Empty;

                if (this.forecast.HasNight)
                    this.low.Text = string.Format("{0}", this.forecast.Low);
                else
                    this.low.Text = string.Empty;

                // This is raised once, after every child has its new text, so a redraw sees a
                // consistent cell.
                this.RaiseChangedEvent();
            }
        }

        /// <summary>
        /// The cell is exactly as wide as a default-sized icon.
        /// </summary>
        public static int GetCellWidth()
        {
            return WeatherIcon.DefaultIconSize.Width;
        }
       
        public ForecastCell(ElementChangedHandler changedHandler, Rectangle bounds, ForecastItem forecast)
            : base(changedHandler, bounds)
        {
            // The 1x1 bitmap exists only to get a Graphics for MeasureString, and both are
            // disposed once measuring is done.
            Bitmap bitmap = new Bitmap(1, 1);
            Graphics graphics = Graphics.FromImage(bitmap);

            // The icon is fitted into a square whose side is the cell width.
            Size bestIconSize = WeatherIcon.GetBestIconSize(new Size(this.Bounds.Width, this.Bounds.Width));

            // Font targets are 40%, 60% and 40% of the icon height; for a 60-pixel icon, the day
            // and low fonts aim at 24 and the high font at 36.
            Font dayFont = Element.GetBestFontSize(Element.DefaultFont, (int)(bestIconSize.Height * .4));
            // Each line height is the measured height of sample text times 0.9, which packs the
            // rows slightly tighter than the font's natural spacing.
            int dayFontHeight = (int)(graphics.MeasureString("WED", dayFont).Height * .9);

            Font highFont = Element.GetBestFontSize(Element.DefaultFont, (int)(bestIconSize.Height * .6));
            int highFontHeight = (int)(graphics.MeasureString("199°", highFont).Height * .9);

            Font lowFont = Element.GetBestFontSize(Element.DefaultFont, (int)(bestIconSize.Height * .4));
            int lowFontHeight = (int)(graphics.MeasureString("199°", lowFont).Height * .9);

            this.margin = WeatherApp.Margin.Width;
            // The margin is subtracted because the high row overlaps the icon by margin/2 and the
            // low row overlaps the high row by a full margin (see below).
            this.contentHeight = dayFontHeight + highFontHeight + lowFontHeight + bestIconSize.Height - this.margin;

            // The top of the stack is offset by half the spare height, which centres the block
            // vertically in the cell.
            Rectangle dayBounds = new Rectangle(this.margin, (this.Bounds.Height - this.contentHeight) / 2, this.Bounds.Width - this.margin*2, dayFontHeight);
            this.day = new LabelElement(changedHandler, dayBounds, Color.Empty, Color.White, dayFont, StringAlignment.Center);
            this.Children.Add(this.day);

            // The icon starts at x = 0 and is not inset by the margin like the labels are.
            Rectangle iconBounds = new Rectangle(0, dayBounds.Bottom, bestIconSize.Width, bestIconSize.Height);
            this.icon = new WeatherIcon(changedHandler, iconBounds);
            this.Children.Add(this.icon);

            Rectangle highBounds = new Rectangle(this.margin, iconBounds.Bottom - this.margin/2, this.Bounds.Width - this.margin*2, highFontHeight);
            this.high = new LabelElement(changedHandler, highBounds, Color.Empty, Color.White, highFont, StringAlignment.Center);
            this.Children.Add(this.high);

            Rectangle lowBounds = new Rectangle(this.margin, highBounds.Bottom - this.margin, this.Bounds.Width - this.margin*2, lowFontHeight);
            this.low = new LabelElement(changedHandler, lowBounds, Color.Empty, Color.White, lowFont, StringAlignment.Center);
            this.Children.Add(this.low);

            bitmap.Dispose();
            graphics.Dispose();

            // This is assigned last, because the setter writes into day, icon, high and low, which
            // must exist first.
            this.Forecast = forecast;
        }

        protected override void OnDrawBackground(Graphics g, Point position, Rectangle clip)
        {
            // When selected, a highlight strip the full width of the cell, reaching one margin
            // above and below the content, is painted first; the content fill drawn next leaves it
            // showing as a frame.
            if (this.Selected)
            {
                SolidBrush selectedBrush = new SolidBrush(HighColor);

                Rectangle selectedBounds = new Rectangle(position.X, 
                    position.Y + (this.Bounds.Height - this.contentHeight) / 2 - this.margin, 
                    this.Bounds.Width, 
                    this.contentHeight + this.margin*2);

                g.FillRectangle(selectedBrush, selectedBounds);
                selectedBrush.Dispose();
            }

            SolidBrush brush = new SolidBrush(BackColor);
            // The content fill is inset by the margin on the left and right, and is placed at the
            // same vertical offset as the labels.
            Rectangle contentBounds = new Rectangle(position.X + this.margin, position.Y + (this.Bounds.Height - this.contentHeight)/2, this.Bounds.Width - this.margin*2, this.contentHeight);

            g.FillRectangle(brush, contentBounds);
            brush.Dispose();
        }
    }
}
