// Stand-in for the MiviRo weather server (weather.miviro.com/service/get_weather), which can't be had here.
// WeatherServer.exe PORT DATAFILE listens on http://*:PORT/ and is reached as the program's web proxy
// (http_proxy=http://127.0.0.1:PORT). It answers get_weather for the zip codes that DATAFILE holds, dated
// from the clock, as name=value pairs joined by '&', each value escaped, the form that WeatherService reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace MiviRo.Weather.Server
{
    public class WeatherServer
    {
        private class Part
        {
            public string Temperature, Conditions, Icon, Text;
        }

        private class Place
        {
            public string[] Fields; // zip, code, city, state, temperature, conditions, icon, and a notice where one is given
            public List<Part[]> Days = new List<Part[]>(); // day part, night part
        }

        private readonly Dictionary<string, Place> places = new Dictionary<string, Place>();
        private readonly HttpListener listener = new HttpListener();

        public WeatherServer(int port, string dataFile)
        {
            Place place = null;
            foreach (string line in File.ReadAllLines(dataFile))
            {
                if (line.Length == 0 || line[0] == '#')
                    continue;
                string[] fields = line.Split('|');
                if (fields[0] == "zip")
                {
                    place = new Place { Fields = fields };
                    places[fields[1]] = place;
                    continue;
                }
                int day = int.Parse(fields[1]);
                while (place.Days.Count < day)
                    place.Days.Add(new Part[2]);
                place.Days[day - 1][fields[0] == "day" ? 0 : 1] = new Part { Temperature = fields[2], Conditions = fields[3], Icon = fields[4], Text = fields[5] };
            }
            listener.Prefixes.Add(String.Format("http://*:{0}/", port));
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
            }
            catch (Exception) // the listener was closed
            {
                return;
            }
            listener.BeginGetContext(OnRequest, null);

            byte[] body = Encoding.ASCII.GetBytes(Answer(context.Request.QueryString["zip_code"], DateTime.UtcNow));
            context.Response.ContentType = "text/plain";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public string Answer(string zipCode, DateTime now)
        {
            List<string> pairs = new List<string>();
            Place place;
            if (zipCode == null || !places.TryGetValue(zipCode, out place))
            {
                Add(pairs, "response_code", "-1");
                Add(pairs, "response_message", String.Format("No weather is known for the zip code {0}.", zipCode));
                return String.Join("&", pairs.ToArray());
            }

            if (place.Fields.Length > 7)
            {
                Add(pairs, "response_code", "2");
                Add(pairs, "response_message", place.Fields[7]);
            }
            else
                Add(pairs, "response_code", "0");
            Add(pairs, "zip_code", zipCode);
            Add(pairs, "city", place.Fields[2]);
            Add(pairs, "state", place.Fields[3]);
            Add(pairs, "last_updated", HttpDate(now));
            Add(pairs, "as_of", now.ToString("h:mm tt", CultureInfo.InvariantCulture));
            Add(pairs, "temperature", place.Fields[4]);
            Add(pairs, "conditions_summary", place.Fields[5]);
            Add(pairs, "conditions_icon", place.Fields[6]);
            Add(pairs, "forecast_periods", place.Days.Count.ToString());
            for (int i = 0; i < place.Days.Count; i++)
            {
                string period = "period" + (i + 1);
                DateTime date = now.Date.AddDays(i);
                string dayName = date.ToString("dddd", CultureInfo.InvariantCulture);
                Part day = place.Days[i][0], night = place.Days[i][1];

                Add(pairs, period + "_label", date.ToString("ddd", CultureInfo.InvariantCulture).ToUpperInvariant());
                Add(pairs, period + "_date", HttpDate(date));
                Add(pairs, period + "_has_day", day != null ? "1" : "0");
                Add(pairs, period + "_has_night", night != null ? "1" : "0");
                if (day != null)
                {
                    Add(pairs, period + "_high", day.Temperature);
                    AddPart(pairs, period + "_day", dayName, day);
                }
                if (night != null)
                {
                    Add(pairs, period + "_low", night.Temperature);
                    AddPart(pairs, period + "_night", dayName + " Night", night);
                }
            }
            return String.Join("&", pairs.ToArray());
        }

        private static void AddPart(List<string> pairs, string prefix, string label, Part part)
        {
            Add(pairs, prefix + "_label", label);
            Add(pairs, prefix + "_conditions_summary", part.Conditions);
            Add(pairs, prefix + "_conditions_icon", part.Icon);
            Add(pairs, prefix + "_forecast_text", part.Text);
        }

        private static void Add(List<string> pairs, string name, string value)
        {
            pairs.Add(name + "=" + Uri.EscapeDataString(value));
        }

        // the form that NetHelper.ParseHttpDateTime reads
        private static string HttpDate(DateTime time)
        {
            return time.ToString("ddd MMM d H:m:s 'UTC' yyyy", CultureInfo.InvariantCulture);
        }

        public static void Main(string[] args)
        {
            WeatherServer server = new WeatherServer(int.Parse(args[0]), args[1]);
            server.Start();
            Console.WriteLine("Weather server stand-in listening on port {0}", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
