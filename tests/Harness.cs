using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MiviRo.Net;
using MiviRo.Weather;
using MiviRo.Weather.Forms;
using MiviRo.Weather.Models;
using MiviRo.Weather.Presenters;
using MiviRo.Weather.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiviRo.Weather.Tests
{
    // The program's parts joined as Program.Main joins them, with the weather server stand-in as the web proxy.
    public class App : IDisposable
    {
        public static readonly WeatherServer Server;

        static App()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new WeatherServer(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "forecasts.txt"));
            Server.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        public readonly WeatherService Service = new WeatherService();
        public readonly WeatherData Data = WeatherData.GetInstance();
        public readonly MainForm Main;
        public readonly ForecastDetailDialog Detail;
        public readonly LocationDialog Location;
        public readonly AboutDialog About;

        // starts with the weather that WeatherData holds
        public App()
        {
            Main = new MainForm();
            Detail = new ForecastDetailDialog();
            Detail.Owner = Main;
            Location = new LocationDialog();
            Location.Owner = Main;
            About = new AboutDialog();
            About.Owner = Main;
            new WeatherPresenter(Service, Data, Main, Detail, Location, About);
            Main.Show();
        }

        // starts with the stand-in's weather for the zip code, or with none
        public static App Start(string zipCode)
        {
            // The weather is set on the shared WeatherData before the forms exist, so the new App
            // starts with it. Passing null starts with no weather.
            WeatherData.GetInstance().Weather = zipCode == null ? null : Forecast(zipCode);
            return new App();
        }

        // the weather the stand-in gives for a zip code, read as WeatherService reads it
        public static WeatherInfo Forecast(string zipCode)
        {
            return new WeatherInfo(NetHelper.ParseNameValuePairs(NetHelper.UnescapeDataString(Server.Answer(zipCode, DateTime.UtcNow))));
        }

        public static T Field<T>(object owner, string name)
        {
            // A wrong field name makes GetField return null, so GetValue throws
            // NullReferenceException; a wrong T throws InvalidCastException.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        public static void Click(Form form, string menuItem)
        {
            // PerformClick raises the item's Click event as if the user had chosen it.
            Field<MenuItem>(form, menuItem).PerformClick();
        }

        public static void Key(Form form, Keys key)
        {
            // OnKeyDown is protected on Control, so it is called by reflection. This runs the
            // form's own key handling without the window needing focus.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { new KeyEventArgs(key) });
        }

        // Calls open, which shows the modal dialog; runs inside once the dialog's loop runs; the dialog is closed at the end.
        public static void Modal(Form dialog, Action open, Action inside)
        {
            Exception failure = null;
            // A Forms timer ticks on this thread's message loop, which the modal dialog runs while
            // open is blocked. Its tick therefore runs inside 100 ms after the dialog starts its
            // loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // Stopping the timer first makes the tick run only once.
                timer.Stop();
                try { inside(); }
                catch (Exception e) { failure = e; }
                if (dialog.Visible)
                {
                    // Closing a dialog that inside left open lets open return, and the leftover
                    // dialog is reported as a failure. If open never shows a modal dialog, it
                    // returns at once and the timer is disposed before it ticks, so inside never
                    // runs.
                    dialog.Close();
                    failure = failure ?? new Exception(dialog.Text + " stayed open");
                }
            };
            timer.Start();
            open();
            timer.Dispose();
            if (failure != null) throw failure;
        }

        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            // DoEvents lets queued window messages and timer ticks run on this thread while
            // waiting, polling every 20 ms for up to 20 seconds.
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        public void Dispose()
        {
            About.Dispose();
            Location.Dispose();
            Detail.Dispose();
            Main.Dispose();
        }
    }
}
