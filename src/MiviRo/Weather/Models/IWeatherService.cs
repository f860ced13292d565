/*
 * Contract for an asynchronous weather lookup by zip code; results arrive through
 * GetWeatherCompleted, which the presenter marshals to the UI thread.
 */
namespace MiviRo.Weather.Models
{
    public delegate void GetWeatherCompletedHandler(object sender, WeatherEventArgs args);

    public interface IWeatherService
    {
        event GetWeatherCompletedHandler GetWeatherCompleted;

        void GetWeather(string zipCode);
    }
}
