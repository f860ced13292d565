/*
 * One weather result: when it was created, where it applies, current conditions, and a list of
 * forecast periods. It is built from the flat key/value dictionary of a service response, or empty
 * for XML deserialization.
 */
namespace MiviRo.Weather.Models
{
    using System;
    using System.Collections.Generic;

    public class WeatherInfo
    {
        public DateTime Created;
        public CurrentConditions CurrentCondtions;
        public Location Location = null;
        public ForecastItem[] Forecast;

        public static int ToCelcius(int temperature)
        {
            // Fahrenheit to Celsius, truncated toward zero: 212 gives 100, and 0 gives -17 rather
            // than -18.
            return (int)((temperature - 32) * (1f / (9f / 5)));
        }

        public WeatherInfo()
        {
        }

        public WeatherInfo(Dictionary<string, string> data)
        {
            this.Created = DateTime.Now;
            this.Location = new Location(data);
            this.CurrentCondtions = new CurrentConditions(data);

            // The number of periods comes from forecast_periods, and int.Parse throws if it is
            // missing or not numeric. Each period i is read with the 1-based number i + 1.
            this.Forecast = new ForecastItem[int.Parse(data["forecast_periods"])];
            for (int i = 0; i < this.Forecast.Length; i++)
                this.Forecast[i] = new ForecastItem(data, i + 1);
        }
    }

}
