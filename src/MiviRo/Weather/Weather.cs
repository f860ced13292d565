/*
 * Builds a small-screen weather viewer. WeatherApp.InitializeScreen picks small or large sizes and
 * loads shared images. The scene elements lay out headers, forecast tables and detail text from
 * those sizes. The model classes parse the flat name/value dictionary returned by the weather
 * service. WeatherService.GetWeather sends an asynchronous HTTP request, and EndGetWeather turns
 * the reply into a WeatherInfo plus a response code, then raises GetWeatherCompleted. The sizing
 * statics in WeatherApp and WeatherIcon.DefaultIconSize are shared state that the summary and
 * detail scene constructors read, so InitializeScreen has to run before those scenes are built.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using MiviRo.Drawing;
using MiviRo.Net;
using MiviRo.Device;
using MiviRo.Weather.Models;
using MiviRo.Weather.Elements;

namespace MiviRo.Weather
{
    /// <summary>
    /// Holds screen-wide layout values and images as statics. They are filled once by
    /// InitializeScreen and then read by the scenes while laying out and drawing.
    /// </summary>
    public class WeatherApp
    {
        public static int Width;
        public static int Height;
        public static float Dpi;
        /// <summary>
        /// Chosen by InitializeScreen from SmallMarginSize or LargeMarginSize. The scenes use it
        /// for padding and to derive header heights.
        /// </summary>
        public static Size Margin;
        public static Size SmallMarginSize = new Size(4, 4);
        public static Size LargeMarginSize = new Size(6, 6);
        public static Size LogoSize;
        public static Size SmallLogoSize = new Size(120, 138);
        public static Size LargeLogoSize = new Size(180, 209);
        public static Size WatermarkSize;
        public static Size SmallWatermarkSize = new Size(120, 120);
        public static Size LargeWatermarkSize = new Size(180, 180);
        public static Bitmap Logo;
        public static Bitmap DayWatermark;
        public static Bitmap NightWatermark;
        public static Bitmap UpArrow;
        public static Bitmap DownArrow;
        public static Bitmap LeftArrow;
        public static Bitmap RightArrow;

        /// <summary>
        /// Reads the form size and switches every sizing static between its small and large
        /// variant. Then it loads the matching embedded images. Scenes read these values in their
        /// constructors, so calling this after a scene is built leaves that scene laid out with the
        /// previous sizes.
        /// </summary>
        public static void InitializeScreen(Form form)
        {
            // Element.DefaultFont is the base font that the headers pass to GetBestFontSize and
            // that the splash and detail scenes copy by name.
            Element.DefaultFont = new Font("Segoe Condensed", 10f, System.Drawing.FontStyle.Bold);

            Width = form.Width;
            Height = form.Height;
            Dpi = form.AutoScaleDimensions.Height;

            bool small;

            // The form height alone decides the variant. A 240-pixel-high form gets the large
            // sizes (74-pixel icons, 6-pixel margins), while a 200-pixel-high one gets the small
            // sizes (50-pixel icons, 4-pixel margins).
            if (Height > 200)
            {
                small = false;
                LogoSize = LargeLogoSize;
                WatermarkSize = LargeWatermarkSize;
                WeatherIcon.DefaultIconSize = WeatherIcon.LargeIconSize;
                Margin = LargeMarginSize;
            }
            else
            {
                small = true;
                LogoSize = SmallLogoSize;
                WatermarkSize = SmallWatermarkSize;
                WeatherIcon.DefaultIconSize = WeatherIcon.SmallIconSize;
                Margin = SmallMarginSize;
            }

            // Load the Logo
            Logo = ImageUtil.LoadImage(String.Format("MiviRo.Weather.Resources.Logo.{0}.Logo.png", (small ? "Small" : "Large")));

            // Load the Watermarks
            DayWatermark = ImageUtil.LoadImage(String.Format("MiviRo.Weather.Resources.Watermarks.{0}.Day.png", (small ? "Small" : "Large")));
            // The day and night watermarks are loaded in the same size variant as the logo,
            // matching WatermarkSize set above. The arrow images below come in a single size.
            NightWatermark = ImageUtil.LoadImage(String.Format("MiviRo.Weather.Resources.Watermarks.{0}.Night.png", (small ? "Small" : "Large")));

            // Load the arrows
            UpArrow = ImageUtil.LoadImage("MiviRo.Weather.Resources.Arrows.Up.png");
            DownArrow = ImageUtil.LoadImage("MiviRo.Weather.Resources.Arrows.Down.png");
            LeftArrow = ImageUtil.LoadImage("MiviRo.Weather.Resources.Arrows.Left.png");
            RightArrow = ImageUtil.LoadImage("MiviRo.Weather.Resources.Arrows.Right.png");
        }
    }
}

namespace MiviRo.Weather.Models
{
    /// <summary>
    /// One half of a forecast period, either day or night, read from the service's flat key/value
    /// data.
    /// </summary>
    public class ForecastItemDetail
    {
        public string Label;
        public string ConditionsSummary;
        public string ConditionsIcon;
        public string ForecastText;

        public ForecastItemDetail()
        {
        }

        /// <summary>
        /// Reads keys shaped like "period{index}_{day|night}_{field}". For example, index 2 at
        /// night reads "period2_night_label". Only the conditions summary is optional and stays
        /// null when absent. The other three keys are read through the dictionary indexer, which
        /// throws KeyNotFoundException when a key is missing.
        /// </summary>
        public ForecastItemDetail(Dictionary<string, string> data, int periodIndex, bool isDay)
        {
            Label = data[String.Format("period{0}_{1}_label", periodIndex, (isDay ? "day" : "night"))];
            if (data.ContainsKey(String.Format("period{0}_{1}_conditions_summary", periodIndex, (isDay ? "day" : "night"))))
                ConditionsSummary = data[String.Format("period{0}_{1}_conditions_summary", periodIndex, (isDay ? "day" : "night"))];
            ConditionsIcon = data[String.Format("period{0}_{1}_conditions_icon", periodIndex, (isDay ? "day" : "night"))];
            ForecastText = data[String.Format("period{0}_{1}_forecast_text", periodIndex, (isDay ? "day" : "night"))];
        }
    }
}

namespace MiviRo.Weather.Elements
{
    /// <summary>
    /// Top-level summary screen: a WeatherHeader for current conditions over a horizontally
    /// scrolling list of ForecastCell elements, with left and right ScrollIndicators bound to that
    /// list.
    /// </summary>
    public class WeatherSummaryScene : Element
    {
        private WeatherHeader header;
        private ListElement table;
        private WeatherInfo weather;

        /// <summary>
        /// Truncates toward zero rather than rounding, so 72.9 gives "72" and -3.7 gives "-3". NaN,
        /// used for a missing temperature, becomes an empty string so the caller's unit suffix
        /// stands alone.
        /// </summary>
        public static string FormatTemperature(float temp)
        {
            if (Single.IsNaN(temp))
                return String.Empty;
            else return String.Format("{0}", (int)temp);
        }

        /// <summary>
        /// Assigning a WeatherInfo rebuilds the forecast list and refreshes the header. Assigning
        /// null empties the list and blanks the header, using the "Blank" icon name, which
        /// WeatherIcon maps to no image.
        /// </summary>
        public WeatherInfo Weather
        {
            get
            {
                return weather;
            }
            set
            {
                weather = value;

                // Removes every existing cell first, so each assignment replaces the forecast
                // rather than appending to it.
                table.Children.RemoveRange(0, table.Children.Count);

                string caption;
                string temperature;
                string conditions;
                string iconName;

                if (weather != null)
                {
                    caption = String.Format("{0}, {1}", value.Location.City, value.Location.State);
                    // "°F" is appended even when FormatTemperature returns empty, so a NaN reading
                    // shows just "°F".
                    temperature = FormatTemperature(value.CurrentCondtions.Temperature) + "°F";
                    conditions = value.CurrentCondtions.ConditionsSummary;
                    iconName = value.CurrentCondtions.CondtionsIcon;

                    int cellWidth = ForecastCell.GetCellWidth();

                    for (int index = 0; index < weather.Forecast.Length; index++)
                    {
                        // One cell per forecast entry, each as tall as the table. The table's
                        // bounds are set in the constructor, so this setter relies on the
                        // constructor having run first.
                        table.Children.Add(new ForecastCell(changedHandler, new Rectangle(0, 0, cellWidth, table.Bounds.Height), weather.Forecast[index]));
                    }

                    // Positions the newly added cells. Layout is only called when there is
                    // weather, since the null branch leaves the list empty.
                    table.Layout();
                }
                else
                {
                    caption = String.Empty;
                    temperature = String.Empty;
                    conditions = String.Empty;
                    iconName = "Blank";
                }

                header.Update(caption, temperature, conditions, iconName);
            }
        }

        /// <summary>
        /// Passes straight through to the forecast list, so the selection refers to a position in
        /// weather.Forecast.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return table.SelectedIndex;
            }
            set
            {
                table.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Lays out the header across the top and the list below it, with the scroll indicators in
        /// the side gutters. The gutter widths are widened so the list holds a whole number of
        /// cells.
        /// </summary>
        public WeatherSummaryScene(ElementChangedHandler changedHandler, Rectangle bounds)
            : base(changedHandler, bounds)
        {
            // Header
            header = new WeatherHeader(changedHandler, new Rectangle(0, 0, bounds.Width, WeatherIcon.DefaultIconSize.Height + WeatherApp.Margin.Height * 2), (WeatherApp.Height > WeatherApp.Width));
            Children.Add(header);

            // Table 
            table = new ListElement(changedHandler, new Rectangle());
            Children.Add(table);

            // Scroll indicators
            ScrollIndicator left = new ScrollIndicator(changedHandler, Rectangle.Empty, IndicatorStyle.Left, table);
            Children.Add(left);
            ScrollIndicator right = new ScrollIndicator(changedHandler, Rectangle.Empty, IndicatorStyle.Right, table);
            Children.Add(right);

            // Table

            Size leftSize = ScrollIndicator.GetIndicatorSize(IndicatorStyle.Left);
            Size rightSize = ScrollIndicator.GetIndicatorSize(IndicatorStyle.Right);
            int cellWidth = ForecastCell.GetCellWidth();

            // Adjust scroll indicator sizes so there's an equal number of pixels left over on both sides.
            table.Orientation = ListElement.ListOrientation.Horizontal;
            int leftWidth = leftSize.Width;
            int rightWidth = rightSize.Width;
            // Centres the cells by splitting the pixels that do not fill a whole cell between the
            // two gutters. For example, width 240, 20-pixel indicators and 60-pixel cells leave
            // 200, which is 3 cells with 20 pixels left over, so each gutter grows to 30. An odd
            // leftover of 21 gives 10 to the left and 11 to the right via (21 + 1) / 2.
            int leftWidthRemaining = Bounds.Width - (leftWidth + rightWidth);
            int totalPossibleCells = leftWidthRemaining / cellWidth;
            int totalLeftover = leftWidthRemaining - totalPossibleCells * cellWidth;
            leftWidth += (totalLeftover / 2);
            rightWidth += ((totalLeftover + 1) / 2);

            // Size and position the elements
            table.Bounds = new Rectangle(leftWidth, header.Bounds.Height, bounds.Width - leftWidth - rightWidth, bounds.Height - header.Bounds.Height);
            // Each indicator is centred in its gutter both ways. With a 30-pixel gutter and a
            // 20-pixel indicator, the left one sits at x = 5.
            left.Bounds = new Rectangle((leftWidth - leftSize.Width) / 2, table.Bounds.Top + (table.Bounds.Height - leftSize.Height) / 2, leftSize.Width, leftSize.Height);
            // Measured back from the right edge, so a 30-pixel gutter and a 20-pixel indicator put
            // its left edge 25 pixels in from Bounds.Right, centred in the gutter.
            right.Bounds = new Rectangle(Bounds.Right - (rightWidth + rightSize.Width) / 2, table.Bounds.Top + (table.Bounds.Height - rightSize.Height) / 2, rightSize.Width, rightSize.Height);
        }

        protected override void OnDrawBackground(Graphics g, Point position, Rectangle clip)
        {
            g.Clear(Color.FromArgb(238, 238, 238));
        }
    }

    /// <summary>
    /// Coloured band showing a caption, a large temperature, a conditions line and a weather icon.
    /// It is used for current conditions on the summary scene and for a single day or night on the
    /// detail scene.
    /// </summary>
    public class WeatherHeader : Element
    {
        private static Color BackColor = Color.FromArgb(0x29, 0x6D, 0xC1);

        private LabelElement caption;
        private LabelElement temperature;
        private LabelElement conditions;
        private WeatherIcon icon;

        /// <summary>
        /// Replaces all four displayed values at once. The icon name is resolved into a cached
        /// bitmap through WeatherIcon.IconName.
        /// </summary>
        public void Update(string caption, string temperature, string conditions, string iconName)
        {
            this.caption.Text = caption;
            this.temperature.Text = temperature;
            this.conditions.Text = conditions;
            this.icon.IconName = iconName;
        }

        /// <summary>
        /// Sizes every child from the icon height. A 1×1 bitmap supplies a Graphics object for
        /// MeasureString, and sample strings fix each label's height. Portrait puts the temperature
        /// at the left under the caption. Landscape right-aligns it just left of the icon and gives
        /// the text larger fonts.
        /// </summary>
        public WeatherHeader(ElementChangedHandler changedHandler, Rectangle bounds, bool layoutPortrait)
            : base(changedHandler, bounds)
        {
            int margin = WeatherApp.Margin.Width;
            Bitmap sizingImage = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(sizingImage);

            // Weather Icon
            Size iconSize = WeatherIcon.GetBestIconSize(new Size(Bounds.Height, Bounds.Height));
            // Right-aligned with one margin of padding and centred vertically. On a 480-wide
            // header with the large icon, x is 480 − 74 − 6 = 400.
            Rectangle iconBounds = new Rectangle(bounds.Width - iconSize.Width - margin, (Bounds.Height - iconSize.Height) / 2, iconSize.Width, iconSize.Height);
            icon = new WeatherIcon(changedHandler, iconBounds);
            Children.Add(icon);

            // Top of the scene: state and city
            Font captionFont = GetBestFontSize(DefaultFont, (layoutPortrait ? (int)(iconSize.Height * .3) : (int)(iconSize.Height * .6)));
            // The sample text only serves to measure a line height. The label width is the full
            // header width less the margins.
            SizeF captionSize = g.MeasureString("Los Angeles, CA", captionFont);
            Rectangle captionBounds = new Rectangle(margin, margin, Bounds.Width - margin * 2, (int)captionSize.Height);
            caption = new LabelElement(changedHandler, captionBounds, Color.Empty, Color.White, captionFont, StringAlignment.Near);
            Children.Add(caption);

            // large temperature display
            Font temperatureFont = GetBestFontSize(DefaultFont, (layoutPortrait ? (int)(iconSize.Height * .5) : iconSize.Height));
            // "999°" measures the widest expected reading, so the label box is wide enough for
            // three digits.
            SizeF temperatureSize = g.MeasureString("999°", temperatureFont);
            Rectangle temperatureBounds;

            if (layoutPortrait)
                temperatureBounds = new Rectangle(margin, bounds.Height / 2 - (int)(temperatureSize.Height / 2), (int)temperatureSize.Width, (int)temperatureSize.Height);
            else
                temperatureBounds = new Rectangle(iconBounds.X - margin - (int)temperatureSize.Width, bounds.Height / 2 - (int)(temperatureSize.Height / 2), (int)temperatureSize.Width, (int)temperatureSize.Height);

            temperature = new LabelElement(changedHandler, temperatureBounds, Color.Empty, Color.White, temperatureFont, (layoutPortrait ? StringAlignment.Near : StringAlignment.Far));
            Children.Add(temperature);

            // Conditions
            Font conditionsFont = GetBestFontSize(DefaultFont, (layoutPortrait ? (int)(iconSize.Height * .3) : (int)(iconSize.Height * .4)));
            SizeF conditionsSize = g.MeasureString("Chance of heavy rain", conditionsFont);
            // Anchored to the bottom of the header, one margin up, spanning the full width less
            // the margins.
            Rectangle conditionsBounds = new Rectangle(margin, Bounds.Height - margin - (int)conditionsSize.Height, Bounds.Width - margin * 2, (int)conditionsSize.Height);
            conditions = new LabelElement(changedHandler, conditionsBounds, Color.Empty, Color.White, conditionsFont, StringAlignment.Near);
            Children.Add(conditions);

            // The measuring surfaces are disposed once all the labels are measured.
            sizingImage.Dispose();
            g.Dispose();
        }

        protected override void OnDrawBackground(Graphics g, Point position, Rectangle clip)
        {
            g.Clear(BackColor);
        }
    }
}

namespace MiviRo.Weather.Models
{
    /// <summary>
    /// Result passed to GetWeatherCompleted. The defaults of −1, an empty message and no weather
    /// match the fallback state before any reply is read.
    /// </summary>
    public class WeatherEventArgs : EventArgs
    {
        public int ResponseCode = -1;
        public string ResponseMessage = String.Empty;
        public WeatherInfo Weather = null;

        public WeatherEventArgs()
        {
        }

        public WeatherEventArgs(int responseCode, string responseMessage, WeatherInfo weather)
        {
            ResponseCode = responseCode;
            ResponseMessage = responseMessage;
            this.Weather = weather;
        }
    }

    /// <summary>
    /// One forecast period, holding an optional day half and an optional night half with the high
    /// and low temperatures.
    /// </summary>
    public class ForecastItem
    {
        public string Label;
        public DateTime Date;
        public bool HasDay;
        public bool HasNight;
        public float High;
        public float Low;
        public ForecastItemDetail Day;
        public ForecastItemDetail Night;

        public ForecastItem()
        {
        }

        /// <summary>
        /// Reads keys shaped like "period{index}_{field}". A flag counts as set only when its value
        /// is exactly "1". High and Day are filled only when the day half exists, and Low and Night
        /// only for the night half. Otherwise they keep their defaults of 0 and null, which
        /// ForecastDetailScene checks through Day and Night.
        /// </summary>
        public ForecastItem(Dictionary<string, string> data, int periodIndex)
        {
            Label = data[String.Format("period{0}_label", periodIndex)];
            Date = NetHelper.ParseHttpDateTime(data[String.Format("period{0}_date", periodIndex)]);
            HasDay = (data[String.Format("period{0}_has_day", periodIndex)] == "1");
            if (HasDay)
            {
                High = Single.Parse(data[String.Format("period{0}_high", periodIndex)]);
                Day = new ForecastItemDetail(data, periodIndex, true);
            }
            HasNight = (data[String.Format("period{0}_has_night", periodIndex)] == "1");
            if (HasNight)
            {
                Low = Single.Parse(data[String.Format("period{0}_low", periodIndex)]);
                Night = new ForecastItemDetail(data, periodIndex, false);
            }
        }
    }
}

namespace MiviRo.Weather.Models
{
    /// <summary>
    /// Fetches weather for a ZIP code over HTTP and reports the outcome through
    /// GetWeatherCompleted. The static fields identify the application version and device in the
    /// query string.
    /// </summary>
    public class WeatherService : IWeatherService
    {
        public static string Application = "Weather Windows Mobile";
        public static string Major, Minor, Build;
        public static string DeviceId, DevicePlatform, DeviceModel;
        public static string Network;
        public static string Language;
        private static int RequestTimeout = 20; // seconds

        private GetWeatherCompletedHandler getWeatherCompleted;

        /// <summary>
        /// Runs once before first use. It takes the version parts from the executing assembly and
        /// asks DeviceHelper for a device id, so every request carries the same values.
        /// </summary>
        static WeatherService()
        {
            System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName assemblyName = executingAssembly.GetName();

            Major = assemblyName.Version.Major.ToString();
            Minor = assemblyName.Version.Minor.ToString();
            Build = assemblyName.Version.Build.ToString();

            DeviceId = DeviceHelper.GetDeviceID("MiviRo Weather");
        }

        /// <summary>
        /// The accessors are synchronized so subscribers can be added or removed from any thread
        /// while a request is pending.
        /// </summary>
        public event GetWeatherCompletedHandler GetWeatherCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getWeatherCompleted += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getWeatherCompleted -= value; }
        }

        /// <summary>
        /// Starts the request and returns at once. EndGetWeather runs when the response arrives or
        /// the request fails, and it receives the request object through AsyncState.
        /// </summary>
        public void GetWeather(string zipCode)
        {
            Uri uri = new Uri(String.Format("http://weather.miviro.com/service/get_weather?zip_code={0}&application={1}&major={2}&minor={3}&build={4}&device_id={5}", zipCode, Application, Major, Minor, Build, DeviceId));

            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uri);
            request.SendChunked = false;
            // HttpWebRequest.Timeout is in milliseconds, so 20 seconds becomes 20000.
            request.Timeout = RequestTimeout * 1000;
            request.BeginGetResponse(new AsyncCallback(EndGetWeather), request);
        }

        /// <summary>
        /// Runs as the asynchronous completion callback, so GetWeatherCompleted is raised on that
        /// callback's thread rather than on a form's thread. Response codes: −2 for an HTTP error
        /// response, −1 when no usable reply was read, otherwise the server's own response_code.
        /// </summary>
        public void EndGetWeather(IAsyncResult result)
        {
            System.Net.WebRequest request = (System.Net.WebRequest)result.AsyncState;

            int responseCode = -1;
            // This default message is kept unless the server supplies one for an out-of-range
            // code. It is also what an exception path reports.
            string responseMessage = "An error occured attempting to retrieve the weather. Please try again later.";
            WeatherInfo weather = null;

            try
            {
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.EndGetResponse(result);

                System.IO.StreamReader stream = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.ASCII);
                // The whole body is read, unescaped and then split into name/value pairs. The
                // response is closed before parsing because only the string is needed afterwards.
                string buffer = NetHelper.UnescapeDataString(stream.ReadToEnd());
                response.Close();
                Dictionary<string, string> data = NetHelper.ParseNameValuePairs(buffer);

                if (data.ContainsKey("response_code"))
                    {
                    responseCode = Int32.Parse(data["response_code"]);

                    // Codes 0 and 1 keep the default message. Any other code takes the server's
                    // response_message, which must then be present or the indexer throws and the
                    // general handler sets −1.
                    if (responseCode < 0 || responseCode > 1)
                        responseMessage = data["response_message"];

                    // A non-negative code also builds the model. Code 2, for example, yields both
                    // a server message and a WeatherInfo, while −3 yields only the message.
                    if (responseCode >= 0)
                        weather = new WeatherInfo(data);
                }
            }
            catch (System.Net.WebException web)
            {
                // A WebException with no response object, such as a timeout or a name-resolution
                // failure, leaves the code at −1. Only an actual HTTP reply maps to −2.
                System.Net.HttpWebResponse response = web.Response as System.Net.HttpWebResponse;
                if (response != null)
                {
                    responseCode = -2;
                    response.Close();
                }
            }
            catch (Exception)
            {
                // the reply can't be read
                responseCode = -1;
            }

            // The handler is raised for every outcome, success or failure, so subscribers always
            // get exactly one result per GetWeather call.
            if (getWeatherCompleted != null)
                getWeatherCompleted(this, new WeatherEventArgs(responseCode, responseMessage, weather));
        }
    }
}

namespace MiviRo.Weather.Elements
{
    /// <summary>
    /// Startup screen showing the logo centred on a grey background, with memory and version text
    /// along the bottom.
    /// </summary>
    public class SplashScene : Element
    {
        private static Color BackColor = Color.FromArgb(0x66, 0x66, 0x66);
        private static Color ForeColor = Color.White;
        /// <summary>
        /// Total managed memory recorded at the previous draw, so each draw can show the change.
        /// The first draw compares against 0 and shows the full amount.
        /// </summary>
        private static long last = 0;
        
        public SplashScene(ElementChangedHandler changedHandler, Rectangle bounds)
            : base(changedHandler, bounds)
        {
        }

        protected override void OnDrawBackground(Graphics g, Point position, Rectangle clip)
        {
            g.Clear(BackColor);
        }

        /// <summary>
        /// Allocates its own brush and font per draw and disposes them at the end. The logo and
        /// text are drawn only once WeatherApp.Logo has been loaded.
        /// </summary>
        protected override void OnDraw(Graphics g, Point position)
        {
            SolidBrush brush = new SolidBrush(ForeColor);
            Font versionFont = new Font(DefaultFont.Name, 10f, System.Drawing.FontStyle.Bold);
            Rectangle bounds = new Rectangle();

            // MiviRo Logo
            if (WeatherApp.Logo != null)
            {
                // Centres the logo, then lifts it by the version font size plus a margin so the
                // text line below stays clear.
                ImageUtil.DrawImage(g, WeatherApp.Logo, position.X + Bounds.Width / 2 - WeatherApp.LogoSize.Width / 2, position.Y + Bounds.Height / 2 - (WeatherApp.LogoSize.Height / 2 + (int)versionFont.Size + WeatherApp.Margin.Height));

                StringFormat format = new StringFormat(StringFormatFlags.NoClip);
                format.Alignment = StringAlignment.Center;

                String versionString = String.Format("Beta 1       Version {0}.{1}.{2}", WeatherService.Major, WeatherService.Minor, WeatherService.Build);

                // GetTotalMemory(true) forces a collection before measuring. The figures shown are
                // therefore live memory in whole kilobytes, with the change since the last draw in
                // parentheses.
                System.GC.Collect();
                long memory = System.GC.GetTotalMemory(true);
                long difference = memory - last;
                last = memory;

                // The memory line is prepended with a newline, so the measured box is two lines
                // tall and sits one margin above the bottom edge.
                versionString = String.Format("{0}k ({1}k)\n", memory / 1024, difference / 1024) + versionString;

                SizeF versionSize = g.MeasureString(versionString, versionFont);
                bounds = new Rectangle(position.X, position.Y + Bounds.Height - ((int)versionSize.Height + WeatherApp.Margin.Height), Bounds.Width, (int)versionSize.Height);

                g.DrawString(versionString, versionFont, brush, bounds, format);
                format.Dispose();
            }

            versionFont.Dispose();
            brush.Dispose();
        }
    }

    /// <summary>
    /// Shows one forecast period in full: a WeatherHeader for the chosen day or night half,
    /// scrollable forecast text below it, and a day or night watermark behind.
    /// </summary>
    public class ForecastDetailScene : Element
    {
        private static Color TextColor = Color.FromArgb(0x33, 0x33, 0x33);

        private bool displayDay = true;

        private ForecastItem forecast;
        private WeatherHeader header;
        private TextElement text;

        public ForecastItem Forecast
        {
            get
            {
                return forecast;
            }
            set
            {
                // Each assignment redraws through Update, so assigning null blanks the scene.
                forecast = value;
                Update();
            }
        }

        public bool DisplayDay
        {
            get
            {
                return displayDay;
            }
            set
            {
                // Switching halves reruns Update and also changes which watermark OnDrawBackground
                // paints.
                displayDay = value;
                Update();
            }
        }

        /// <summary>
        /// Fills the header and text from the selected half. It falls back to blanks when there is
        /// no forecast or that half is missing, for example DisplayDay true while forecast.Day is
        /// null. It then raises the changed event so the owner redraws.
        /// </summary>
        private void Update()
        {
            string label;
            string temperature;
            string conditions;
            string iconName;

            if (forecast != null && ((displayDay && forecast.Day != null) || (!displayDay && forecast.Night != null)))
            {
                // The label is the weekday name plus "Night" for the night half, as in "Monday
                // Night". Day labels end in a trailing space.
                label = String.Format("{0} {1}", forecast.Date.DayOfWeek.ToString(), (displayDay ? "" : "Night"));
                // The day half shows the high and the night half shows the low, each followed by
                // "°".
                temperature = WeatherSummaryScene.FormatTemperature(displayDay ? forecast.High : forecast.Low) + "°";
                conditions = (displayDay ? forecast.Day.ConditionsSummary : forecast.Night.ConditionsSummary);
                iconName = (displayDay ? forecast.Day.ConditionsIcon : forecast.Night.ConditionsIcon);
                text.Text = (displayDay ? forecast.Day.ForecastText : forecast.Night.ForecastText);
            }
            else
            {
                label = String.Empty;
                temperature = String.Empty;
                conditions = String.Empty;
                iconName = "Blank";
                text.Text = String.Empty;
            }

            header.Update(label, temperature, conditions, iconName);
            RaiseChangedEvent();
        }

        public void ScrollUp()
        {
            text.ScrollUp();
        }

        public void ScrollDown()
        {
            text.ScrollDown();
        }

        /// <summary>
        /// Builds the header the same way as the summary scene, fills the rest with the text
        /// element, and pins up and down indicators inside the text's top-right and bottom-right
        /// corners.
        /// </summary>
        public ForecastDetailScene(ElementChangedHandler changedHandler, Rectangle bounds)
            : base(changedHandler, bounds)
        {
            // Header
            header = new WeatherHeader(changedHandler, new Rectangle(0, 0, bounds.Width, WeatherIcon.DefaultIconSize.Height + WeatherApp.Margin.Height * 2), (WeatherApp.Height > WeatherApp.Width));
            Children.Add(header);

            // Forecast
            Font forecastFont = new Font(DefaultFont.Name, 10f, System.Drawing.FontStyle.Bold);
            Size margin = WeatherApp.Margin;
            // The text starts one margin below the header and runs to the bottom of the scene,
            // inset by a margin on each side.
            text = new TextElement(changedHandler, new Rectangle(margin.Width, header.Bounds.Bottom + margin.Height, bounds.Width - (margin.Width * 2), bounds.Height - header.Bounds.Height - (margin.Height)), Color.Empty, TextColor, forecastFont, MiviRo.Drawing.StringFormatOptions.None);
            Children.Add(text);

            // Scroll indicators
            Size upSize = ScrollIndicator.GetIndicatorSize(IndicatorStyle.Up);
            // Placed one pixel inside the right edge and one pixel below the header.
            ScrollIndicator up = new ScrollIndicator(changedHandler, new Rectangle(Bounds.Width - upSize.Width - 1, header.Bounds.Bottom + 1, upSize.Width, upSize.Height), IndicatorStyle.Up, text);
            Children.Add(up);

            Size downSize = ScrollIndicator.GetIndicatorSize(IndicatorStyle.Down);
            ScrollIndicator down = new ScrollIndicator(changedHandler, new Rectangle(bounds.Width - downSize.Width - 1, text.Bounds.Bottom - downSize.Height - 1, downSize.Width, downSize.Height), IndicatorStyle.Down, text);
            Children.Add(down);
        }

        /// <summary>
        /// Paints the light background, then the watermark matching DisplayDay.
        /// </summary>
        protected override void OnDrawBackground(Graphics g, Point position, Rectangle clip)
        {
            g.Clear(Color.FromArgb(238, 238, 238));

            Bitmap watermark = (displayDay ? WeatherApp.DayWatermark : WeatherApp.NightWatermark);
            // Offsets by the watermark size divided by 1.35, so only part of it shows in the
            // bottom-right corner. A 180-pixel watermark starts 133 pixels from each edge, and the
            // remaining 47 pixels fall past the scene.
            ImageUtil.DrawImage(g, watermark, position.X + Bounds.Width - (int)(WeatherApp.WatermarkSize.Width / 1.35), position.Y + Bounds.Height - (int)(WeatherApp.WatermarkSize.Height / 1.35));
        }
    }
}

namespace MiviRo.Weather.Models
{
    /// <summary>
    /// Current observation read from the service's key/value data.
    /// </summary>
    public class CurrentConditions
    {
        public DateTime LastUpdated;
        public string AsOf;
        public float Temperature;
        public string ConditionsSummary;
        public string CondtionsIcon;
        public bool IsDay;

        public CurrentConditions()
        {
        }

        /// <summary>
        /// Every key read here is required, and a missing one throws KeyNotFoundException. IsDay is
        /// not set by this constructor and stays false.
        /// </summary>
        public CurrentConditions(Dictionary<string, string> data)
        {
            LastUpdated = NetHelper.ParseHttpDateTime(data["last_updated"]);
            AsOf = data["as_of"];
            Temperature = Single.Parse(data["temperature"]);
            ConditionsSummary = data["conditions_summary"];
            CondtionsIcon = data["conditions_icon"];
        }
    }
}

// Weather App - WeatherIcon Class
namespace MiviRo.Weather.Elements
{
    /// <summary>
    /// Draws one weather conditions bitmap centred in its bounds. Bitmaps are loaded from embedded
    /// resources and cached per size.
    /// </summary>
    public class WeatherIcon : Element
    {
        #region Members

        public static Size SmallIconSize = new Size(50, 50);
        public static Size LargeIconSize = new Size(74, 74);
        /// <summary>
        /// Set by WeatherApp.InitializeScreen. It decides which cached icon size IconName loads,
        /// whatever the element's own bounds are.
        /// </summary>
        public static Size DefaultIconSize = SmallIconSize;

        /// <summary>
        /// Caches keyed by icon name, one per size, so each bitmap is loaded once and then shared
        /// by every WeatherIcon.
        /// </summary>
        private static Dictionary<string, Bitmap> smallIcons = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> largeIcons = new Dictionary<string, Bitmap>();

        #endregion

        #region Constructors

        public WeatherIcon(ElementChangedHandler changedHandler, Rectangle bounds)
            : base(changedHandler, bounds)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the best size for an icon that could fit inside a rectangle of the specified size
        /// </summary>
        public static Size GetBestIconSize(Size size)
        {
            // Both dimensions must fit. A 74×60 area gets the small icon even though it is wide
            // enough for the large one.
            if (LargeIconSize.Width <= size.Width && LargeIconSize.Height <= size.Height)
                return LargeIconSize;
            else
                return SmallIconSize;
        }

        /// <summary>
        /// Returns the cached bitmap or loads and caches it. The ContainsKey check keeps Add from
        /// throwing on a duplicate name. Any size other than SmallIconSize uses the large cache and
        /// resources. "Blank" returns null and is never cached.
        /// </summary>
        public static Bitmap GetConditionsIcon(string iconName, Size iconSize)
        {
            Bitmap b = null;

            Dictionary<string, Bitmap> list = (iconSize == SmallIconSize ? smallIcons : largeIcons);

            if (iconName != "Blank")
            {
                if (list.ContainsKey(iconName))
                    return list[iconName];

                b = ImageUtil.LoadImage(String.Format("MiviRo.Weather.Resources.Icons.{0}.{1}.png", (iconSize == SmallIconSize ? "Small" : "Large"), iconName));
                list.Add(iconName, b);
            }
            return b;
        }

        protected override void OnDraw(Graphics g, Point position)
        {
            // Centres the current bitmap in the element's bounds.
            ImageUtil.DrawImage(g, icon, position.X + Bounds.Width / 2 - Size.Width / 2, position.Y + Bounds.Height / 2 - Size.Height / 2);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Write-only. Resolving the name uses DefaultIconSize, then signals a redraw.
        /// </summary>
        public string IconName
        {
            set
            {
                icon = GetConditionsIcon(value, DefaultIconSize);
                RaiseChangedEvent();
            }
        }

        /// <summary>
        /// Returns the best size for an icon that would fit inside of this element's dimensions
        /// </summary>
        public Size IconSize
        {
            get
            {
                // Same fit test as GetBestIconSize, applied to this element's bounds.
                if (LargeIconSize.Height <= Bounds.Height && LargeIconSize.Width <= Bounds.Width)
                    return LargeIconSize;
                else
                    return SmallIconSize;
            }
        }

        #endregion

        #region Member variables

        /// <summary>
        /// Holds the bitmap OnDraw paints. It is null until IconName is set and also after the
        /// "Blank" name.
        /// </summary>
        Bitmap icon = null;
        string iconName = String.Empty;

        #endregion
    }
}
