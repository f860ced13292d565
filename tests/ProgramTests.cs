using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MiviRo.Drawing;
using MiviRo.Net;
using MiviRo.Weather.Elements;
using MiviRo.Weather.Models;
using Xunit;

namespace MiviRo.Weather.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// The location test deletes this file first, so the city it later finds there was written
        /// during that run.
        /// </summary>
        private static readonly string UserData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserData.xml");

        private static WeatherSummaryScene Summary(App app)
        {
            return App.Field<WeatherSummaryScene>(app.Main, "summaryScene");
        }

        private static string Header(Element scene, string label)
        {
            // Reads the Text of the named label inside the scene's private header element.
            return App.Field<LabelElement>(App.Field<WeatherHeader>(scene, "header"), label).Text;
        }

        private static Bitmap Draw(Element scene)
        {
            // Renders the whole scene at the origin with a clip of its full size; the caller
            // disposes the bitmap.
            Bitmap bitmap = new Bitmap(scene.Size.Width, scene.Size.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
                scene.Draw(g, Point.Empty, new Rectangle(Point.Empty, scene.Size));
            return bitmap;
        }

        private static Color Pixel(Element scene, int x, int y)
        {
            using (Bitmap bitmap = Draw(scene))
                return bitmap.GetPixel(x, y);
        }

        // the lower part of a drawn scene holds a pixel of that colour
        private static bool LowerPartHolds(Element scene, Color color)
        {
            // Scans the rows from three quarters of the height down; a 200-pixel-high scene gives
            // rows 150 to 199.
            using (Bitmap bitmap = Draw(scene))
                for (int y = bitmap.Height * 3 / 4; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                        if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                            return true;
            return false;
        }

        [Fact]
        public void StartShowsTheSplashWithoutWeatherAndTheSummaryWithIt()
        {
            using (App app = App.Start(null))
            {
                // Without weather the splash scene is current and Update is disabled.
                Assert.Same(App.Field<SplashScene>(app.Main, "splashScene"), App.Field<Element>(app.Main, "currentScene"));
                Assert.Equal(Color.FromArgb(0x66, 0x66, 0x66), Pixel(App.Field<SplashScene>(app.Main, "splashScene"), 5, 5));
                // the logo, loaded through ImageUtil.LoadImage, and under it the memory and version lines
                Assert.Equal(WeatherApp.LogoSize, WeatherApp.Logo.Size);
                using (Bitmap bitmap = new Bitmap(10, 10))
                using (Graphics g = Graphics.FromImage(bitmap))
                    Assert.True(ImageUtil.DrawImage(g, WeatherApp.Logo, 0, 0));
                Assert.True(LowerPartHolds(App.Field<SplashScene>(app.Main, "splashScene"), Color.White));
                Assert.False(App.Field<MenuItem>(app.Main, "updateMenuItem").Enabled);
            }
            using (App app = App.Start("98101"))
            {
                WeatherSummaryScene summary = Summary(app);
                Assert.Same(summary, App.Field<Element>(app.Main, "currentScene"));
                Assert.Equal("Seattle, WA", Header(summary, "caption"));
                Assert.Equal("48°F", Header(summary, "temperature"));
                Assert.Equal("Light Rain", Header(summary, "conditions"));
                Assert.Equal(5, App.Field<ListElement>(summary, "table").Children.Count);
                Assert.Equal(Color.FromArgb(0x29, 0x6D, 0xC1), Pixel(summary, 1, 1));
                Assert.True(App.Field<MenuItem>(app.Main, "updateMenuItem").Enabled);
            }
        }

        [Fact]
        public void ASecondStartBringsTheFirstForwardAndExits()
        {
            // Runs Weather.exe under mono and waits 3 seconds for the first copy to come up. The
            // second copy must exit with code 0 within 30 seconds while the first keeps running,
            // and both are killed at the end so no process outlives the test.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Weather.exe") + "\"");
            start.UseShellExecute = false;
            Process first = Process.Start(start), second = null;
            try
            {
                Thread.Sleep(3000);
                second = Process.Start(start);
                Assert.True(second.WaitForExit(30000));
                Assert.Equal(0, second.ExitCode);
                Assert.False(first.HasExited);
            }
            finally
            {
                first.Kill();
                if (second != null && !second.HasExited)
                    second.Kill();
            }
        }

        [Fact]
        public void AboutMenuOpensTheAboutDialogAndItsOkClosesIt()
        {
            using (App app = App.Start(null))
            {
                bool shown = false;
                // Visible is recorded inside the dialog's loop because the dialog is closed by the
                // time Modal returns. If OK did not close it, Modal would close it and fail with
                // "About stayed open".
                App.Modal(app.About, () => App.Click(app.Main, "aboutMenuItem"), () =>
                {
                    shown = app.About.Visible;
                    Assert.Contains("Version " + WeatherService.Major + ".", App.Field<Label>(app.About, "versionLabel").Text);
                    App.Click(app.About, "okMenuItem");
                });
                Assert.True(shown);
            }
        }

        [Fact]
        public void LeftAndRightMoveTheSelectionAcrossTheDaysClampedAtBothEnds()
        {
            using (App app = App.Start("98101"))
            {
                ListElement table = App.Field<ListElement>(Summary(app), "table");
                // Left at the first day leaves both the selection and the scroll at 0.
                App.Key(app.Main, Keys.Left);
                Assert.Equal(0, app.Data.SelectedIndex);
                Assert.Equal(0, table.ScrollX);
                // Six Rights from day 0 over five days stop at index 4. The model, the table and
                // the item flags all agree, and the table has scrolled right to keep the last day
                // in view.
                for (int i = 0; i < 6; i++)
                    App.Key(app.Main, Keys.Right);
                Assert.Equal(4, app.Data.SelectedIndex);
                Assert.Equal(4, table.SelectedIndex);
                Assert.True(((ListItemElement)table.Children[4]).Selected);
                Assert.False(((ListItemElement)table.Children[0]).Selected);
                Assert.True(table.ScrollX > 0);
                App.Key(app.Main, Keys.Left);
                Assert.Equal(3, table.SelectedIndex);
            }
        }

        [Fact]
        public void EnterOpensTheSelectedDayWhereDayNightTogglesOnlyWithBothParts()
        {
            using (App app = App.Start("98101"))
            {
                MenuItem dayNight = App.Field<MenuItem>(app.Detail, "dayNightMenuItem");
                Element scene = App.Field<Element>(app.Detail, "scene");
                // Return on the main form opens the detail dialog for the selected day, index 0.
                App.Modal(app.Detail, () => App.Key(app.Main, Keys.Return), () =>
                {
                    // Seattle's first day holds only its night
                    Assert.Same(app.Data.Weather.Forecast[0], app.Detail.Forecast);
                    Assert.Equal(app.Data.Weather.Forecast[0].Date.DayOfWeek + " Night", Header(scene, "caption"));
                    Assert.Equal("41°", Header(scene, "temperature"));
                    Assert.False(dayNight.Enabled);

                    // Right in the detail dialog changes the shared SelectedIndex. The second day
                    // opens on its day part at 50°, and the menu offers "Night".
                    App.Key(app.Detail, Keys.Right);
                    Assert.Equal(1, app.Data.SelectedIndex);
                    Assert.Equal("50°", Header(scene, "temperature"));
                    Assert.True(dayNight.Enabled);
                    Assert.Equal("Night", dayNight.Text);

                    // Toggling shows the night's 39° and its own conditions, and the menu then
                    // offers "Day".
                    dayNight.PerformClick();
                    Assert.Equal("39°", Header(scene, "temperature"));
                    Assert.Equal("Mostly Cloudy", Header(scene, "conditions"));
                    Assert.Equal("Day", dayNight.Text);
                    App.Click(app.Detail, "doneMenuItem");
                });
            }
        }

        [Fact]
        public void UpAndDownScrollALongForecastText()
        {
            using (App app = App.Start("60601"))
            {
                TextElement text = App.Field<TextElement>(App.Field<Element>(app.Detail, "scene"), "text");
                App.Modal(app.Detail, () => App.Key(app.Main, Keys.Return), () =>
                {
                    // Up at the top keeps ScrollY at 0. After two Downs a single Up must land
                    // strictly between the top and the scrolled position, so one key moves one
                    // step and not all the way back.
                    App.Key(app.Detail, Keys.Up);
                    Assert.Equal(0, text.ScrollY);
                    App.Key(app.Detail, Keys.Down);
                    App.Key(app.Detail, Keys.Down);
                    int scrolled = text.ScrollY;
                    Assert.True(scrolled > 0);
                    App.Key(app.Detail, Keys.Up);
                    Assert.InRange(text.ScrollY, 1, scrolled - 1);
                    App.Click(app.Detail, "doneMenuItem");
                });
            }
        }

        [Fact]
        public void ChooseLocationCancelsOrFetchesTheChosenCityAndSavesIt()
        {
            File.Delete(UserData);
            using (App app = App.Start(null))
            {
                ComboBox cities = App.Field<ComboBox>(app.Location, "cityComboBox");
                TextBox zipCode = App.Field<TextBox>(app.Location, "zipCodeTextBox");
                MenuItem ok = App.Field<MenuItem>(app.Location, "okMenuItem");

                // Cancel must close the dialog, or Modal fails with "Location stayed open".
                App.Modal(app.Location, () => App.Click(app.Main, "chooseLocationMenuItem"), () => App.Click(app.Location, "cancelMenuItem"));
                App.Modal(app.Location, () => App.Click(app.Main, "chooseLocationMenuItem"), () =>
                {
                    Assert.Equal(52, cities.Items.Count);
                    // A four-digit zip code disables OK. Choosing a city fills in its zip code and
                    // enables OK again.
                    zipCode.Text = "9810";
                    Assert.False(ok.Enabled);
                    cities.SelectedIndex = cities.Items.IndexOf("Seattle, WA");
                    Assert.Equal("98101", zipCode.Text);
                    Assert.True(ok.Enabled);
                    ok.PerformClick();
                });
                // The fetch after OK completes later, so messages are pumped until the weather
                // arrives.
                App.WaitFor(() => app.Data.Weather != null);
                Assert.Equal("Seattle, WA", Header(Summary(app), "caption"));
                Assert.Equal(5, App.Field<ListElement>(Summary(app), "table").Children.Count);
                Assert.Same(Summary(app), App.Field<Element>(app.Main, "currentScene"));
                Assert.Contains("<City>Seattle</City>", File.ReadAllText(UserData));
            }
        }

        [Fact]
        public void UpdateFetchesTheCurrentLocationAgain()
        {
            // The reference to the old weather is kept, so a new WeatherInfo object shows that a
            // fresh fetch happened, and Update is enabled again afterwards.
            using (App app = App.Start("10001"))
            {
                WeatherInfo before = app.Data.Weather;
                App.Click(app.Main, "updateMenuItem");
                App.WaitFor(() => app.Data.Weather != before);
                Assert.Equal("New York", app.Data.Weather.Location.City);
                Assert.True(App.Field<MenuItem>(app.Main, "updateMenuItem").Enabled);
            }
        }

        private static WeatherEventArgs Fetch(string zipCode)
        {
            WeatherEventArgs result = null;
            // The completion event is awaited through a ManualResetEvent for up to 30 seconds, and
            // a fresh WeatherService is used for each fetch.
            ManualResetEvent done = new ManualResetEvent(false);
            WeatherService service = new WeatherService();
            service.GetWeatherCompleted += delegate(object sender, WeatherEventArgs args) { result = args; done.Set(); };
            service.GetWeather(zipCode);
            Assert.True(done.WaitOne(30000));
            return result;
        }

        // what a server at the web proxy that answers with the reply gives
        private static WeatherEventArgs FetchReply(string reply)
        {
            // A one-shot server on a free loopback port that stands in as the web proxy.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            ThreadPool.QueueUserWorkItem(delegate
            {
                using (TcpClient client = server.AcceptTcpClient())
                using (StreamReader request = new StreamReader(client.GetStream()))
                {
                    // Reads the request's header lines up to the blank line, then answers with
                    // HTTP/1.0 and no Content-Length. The body therefore ends when the connection
                    // closes at the end of the using block.
                    while (request.ReadLine().Length > 0) { }
                    byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\n" + reply);
                    client.GetStream().Write(answer, 0, answer.Length);
                }
            });
            IWebProxy weatherServer = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
            try
            {
                return Fetch("98101");
            }
            finally
            {
                WebRequest.DefaultWebProxy = weatherServer;
                server.Stop();
            }
        }

        [Fact]
        public void ANoticeComesWithTheWeatherWhileAnUnknownZipABrokenReplyOrNoServerGivesANegativeCodeAndAMessage()
        {
            Assert.NotNull(App.Server);
            WeatherEventArgs notice = Fetch("33101");
            Assert.Equal(2, notice.ResponseCode);
            Assert.Equal("Forecasts for Miami are updated twice a day.", notice.ResponseMessage);
            Assert.Equal("Miami", notice.Weather.Location.City);

            WeatherEventArgs unknown = Fetch("11111");
            Assert.True(unknown.ResponseCode < 0);
            Assert.Equal("No weather is known for the zip code 11111.", unknown.ResponseMessage);
            Assert.Null(unknown.Weather);

            // a reply without a response code, or whose weather can't be read, is an error, not a crash
            foreach (string reply in new string[] { "city=Seattle", "response_code=0&city=Seattle" })
            {
                WeatherEventArgs broken = FetchReply(reply);
                Assert.Equal(-1, broken.ResponseCode);
                Assert.Contains("Please try again later", broken.ResponseMessage);
                Assert.Null(broken.Weather);
            }

            // '+' is an escaped space, an escaped '+' stays; the dates are read the same in any culture
            Assert.Equal("1+2 mph", NetHelper.UnescapeDataString("1%2B2+mph"));
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("Seattle", App.Forecast("98101").Location.City);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            IWebProxy server = WebRequest.DefaultWebProxy;
            // Nothing is expected to listen on loopback port 1, so the request fails to connect
            // and must come back as a negative code with a message.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            try
            {
                WeatherEventArgs none = Fetch("98101");
                Assert.True(none.ResponseCode < 0);
                Assert.Contains("Please try again later", none.ResponseMessage);
            }
            finally
            {
                WebRequest.DefaultWebProxy = server;
            }
        }

        [Fact]
        public void TheNextStartShowsTheSavedWeatherAndSelectedDay()
        {
            WeatherData data = WeatherData.GetInstance();
            // Saves Miami's weather with the third day selected.
            data.Weather = App.Forecast("33101");
            data.SelectedIndex = 2;
            data.Save();
            // Clearing the private static instance makes GetInstance build a new WeatherData,
            // which has to load what was just saved.
            typeof(WeatherData).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // The App is built directly rather than through Start, so the loaded weather is not
            // overwritten.
            using (App app = new App())
            {
                Assert.NotSame(data, app.Data);
                Assert.Equal("Miami, FL", Header(Summary(app), "caption"));
                Assert.Equal(2, App.Field<ListElement>(Summary(app), "table").SelectedIndex);
            }
        }
    }
}
