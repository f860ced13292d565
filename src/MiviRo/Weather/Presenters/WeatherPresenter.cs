/*
 * Coordinates the weather service, the persisted WeatherData, and four views. The constructor
 * pushes the current data into each view and subscribes to their events. A fetch starts in
 * GetWeather. The service's completion event is sent to the UI thread through the summary view and
 * handled in GetWeatherCompleted, which stores, saves and displays the result. Selection changes
 * go through WeatherData.SelectedIndex, and the views always read back the value it accepted.
 */
namespace MiviRo.Weather.Presenters
{
    using System;
    using System.Windows.Forms;

    using MiviRo.Weather.Models;
    using MiviRo.Weather.Views;

    public class WeatherPresenter
    {
        private IWeatherService service;
        private WeatherData data;

        private IWeatherSummaryView summaryView;
        private IForecastDetailView detailView;
        private ILocationView locationView;
        private IAboutView aboutView;

        /// <summary>
        /// All views are initialized before the service event is attached, so a completion can only
        /// land on views that are already wired.
        /// </summary>
        public WeatherPresenter(IWeatherService service, WeatherData data, 
            IWeatherSummaryView summaryView, IForecastDetailView detailView, ILocationView locationView, IAboutView aboutView) 
        {
            this.service = service;
            this.data = data;
            
            this.summaryView = summaryView;
            this.detailView = detailView;
            this.locationView = locationView;
            this.aboutView = aboutView;

            this.InitializeSummaryView();
            this.InitializeDetailView();
            this.InitializeLocationView();
            this.InitializeAboutView();

            this.service.GetWeatherCompleted += new GetWeatherCompletedHandler(OnGetWeatherCompleted);
        }

        /// <summary>
        /// This puts the summary view into a busy state and disables updating until the completion
        /// handler runs.
        /// </summary>
        private void GetWeather(string zipCode)
        {
            this.summaryView.DisplayWaitCursor(true);
            this.summaryView.EnableUpdateSelection(false);
            this.summaryView.Caption = "Getting Weather...";

            this.service.GetWeather(zipCode);
        }

        private void OnGetWeatherCompleted(object sender, WeatherEventArgs args)
        {
            // The args object is passed as the sender argument, which is why GetWeatherCompleted
            // casts sender and ignores e.
            this.summaryView.InvokeOnUIThread(new EventHandler(GetWeatherCompleted), args, EventArgs.Empty);
        }

        public void GetWeatherCompleted(object sender, EventArgs e)
        {
            WeatherEventArgs args = (WeatherEventArgs)sender;

            this.summaryView.Caption = "Weather";
            this.summaryView.DisplayWaitCursor(false);

            // A negative code is an error and keeps the previous weather. A code above 1 shows the
            // message as information but still applies the result, and codes 0 and 1 apply it
            // silently.
            if (args.ResponseCode < 0)
            {
                MessageBox.Show(args.ResponseMessage, 
                                "Error Retrieving Weather", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
            else
            {
                if (args.ResponseCode > 1)
                    MessageBox.Show(args.ResponseMessage, "Weather", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                
                // Assigning Weather resets the selection to period 0, and the new state is saved
                // to disk at once.
                this.data.Weather = args.Weather;
                this.data.Save();

                this.summaryView.Weather = this.data.Weather;
                this.summaryView.SelectedIndex = this.data.SelectedIndex;
            }

            // This runs for both success and failure, so the splash and the update command always
            // follow whether any weather is held.
            this.summaryView.ShowSplash = this.data.Weather == null;
            this.summaryView.EnableUpdateSelection(this.data.Weather != null);
        }

        private void InitializeSummaryView()
        {
            this.summaryView.ShowSplash = this.data.Weather == null;
            this.summaryView.Weather = this.data.Weather;
            this.summaryView.SelectedIndex = this.data.SelectedIndex;
            this.summaryView.EnableUpdateSelection(this.data.Weather != null);
            
            this.summaryView.LeftSelected += new EventHandler(OnLeftSelected);
            this.summaryView.RightSelected += new EventHandler(OnRightSelected);
            this.summaryView.EnterSelected += new EventHandler(OnEnterSelected);
            this.summaryView.UpdateSelected += new EventHandler(OnUpdateSelected);
            this.summaryView.ChooseLocationSelected += new EventHandler(OnChooseLocationSelected);
            this.summaryView.RecentLocationSelected += new EventHandler(OnRecentLocationSelected);
            this.summaryView.AboutSelected += new EventHandler(OnAboutSelected);
        }

        private void InitializeDetailView()
        {
            // The detail view gets the currently selected period, or null when there is no weather
            // yet.
            if (this.data.Weather != null)
                this.detailView.Forecast = this.data.Weather.Forecast[this.data.SelectedIndex];
            else
                this.detailView.Forecast = null;
            this.detailView.UpSelected += new EventHandler(OnUpSelected);
            this.detailView.DownSelected += new EventHandler(OnDownSelected);
            this.detailView.LeftSelected += new EventHandler(OnLeftSelected);
            this.detailView.RightSelected += new EventHandler(OnRightSelected);
            this.detailView.DoneSelected += new EventHandler(OnDetailViewDoneSelected);
            this.detailView.DayNightSelected += new EventHandler(OnDayNightSelected);
        }

        private void InitializeLocationView()
        {
            this.locationView.CommonCities = Location.CommonCities;

            this.locationView.OKSelected += new EventHandler(OnOKSelected);
            this.locationView.CancelSelected += new EventHandler(OnCancelSelected);
            this.locationView.CitySelectionChanged += new CitySelectionChangedHandler(this.OnCitySelectionChanged);
            this.locationView.ZipCodeTextChanged += new ZipCodeTextChangedHandler(this.OnZipCodeTextChanged);
            this.locationView.CityListGotFocus += new EventHandler(this.OnCityListGotFocus);
            this.locationView.ZipCodeTextGotFocus += new EventHandler(this.OnZipCodeTextGotFocus);
        }

        private void InitializeAboutView()
        {
            this.aboutView.DoneSelected += new EventHandler(OnAboutViewDoneSelected);
        }

        /// <summary>
        /// The requested index goes through the WeatherData setter, which rejects out-of-range
        /// values; the views then read back the stored index, not the requested one. This needs
        /// Weather to be loaded.
        /// </summary>
        private void ChangeSelectedIndex(int index)
        {
            this.data.SelectedIndex = index;
            this.summaryView.SelectedIndex = this.data.SelectedIndex;

            this.detailView.Forecast = this.data.Weather.Forecast[this.data.SelectedIndex];
            // A period opens on its day side if it has one, and otherwise on its night side. The
            // label names the other side, and the toggle is enabled only when both sides exist.
            this.detailView.DisplayDay = this.data.Weather.Forecast[this.data.SelectedIndex].HasDay;
            this.detailView.SetDayNightSelectionLabel(!this.data.Weather.Forecast[this.data.SelectedIndex].HasDay);
            this.detailView.EnableDayNightToggle(this.data.Weather.Forecast[this.data.SelectedIndex].HasDay && this.data.Weather.Forecast[this.data.SelectedIndex].HasNight);
        }

        private void OnLeftSelected(object sender, EventArgs e)
        {
            // The prefix decrement already calls the setter once. At index 0, both that call and
            // ChangeSelectedIndex receive -1 and reject it, so the views stay on 0; Right behaves
            // the same way at the last index.
            ChangeSelectedIndex(--this.data.SelectedIndex);
        }

        private void OnRightSelected(object sender, EventArgs e)
        {
            ChangeSelectedIndex(++this.data.SelectedIndex);
        }

        private void OnEnterSelected(object sender, EventArgs e)
        {
            // The detail view is refreshed for the current index before it is shown modally.
            ChangeSelectedIndex(this.data.SelectedIndex);
            this.detailView.ShowDialog();
        }

        private void OnUpdateSelected(object sender, EventArgs e)
        {
            // A refresh fetches again for the zip code of the location already shown.
            GetWeather(this.data.Weather.Location.ZipCode);
        }

        private void OnChooseLocationSelected(object sender, EventArgs e)
        {
            this.locationView.ShowDialog();
        }

        private void OnRecentLocationSelected(object sender, EventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private void OnAboutSelected(object sender, EventArgs e)
        {
            this.aboutView.ShowDialog();
        }

        private void OnDetailViewDoneSelected(object sender, EventArgs e)
        {
            this.detailView.Close();
        }

        private void OnUpSelected(object sender, EventArgs e)
        {
            this.detailView.ScrollUp();
        }

        private void OnDownSelected(object sender, EventArgs e)
        {
            this.detailView.ScrollDown();
        }

        private void OnAboutViewDoneSelected(object sender, EventArgs e)
        {
            this.aboutView.Close();
        }

        private void OnDayNightSelected(object sender, EventArgs e)
        {
            // This flips the displayed side, and the label is set to name the side the next toggle
            // would show.
            this.detailView.DisplayDay = !this.detailView.DisplayDay;
            this.detailView.SetDayNightSelectionLabel(!this.detailView.DisplayDay);
        }

        private void OnOKSelected(object sender, EventArgs e)
        {
            // The zip code is read after the dialog closes, so the view must still hold its value.
            this.locationView.Close();
            GetWeather(this.locationView.ZipCode);
        }

        private void OnCancelSelected(object sender, EventArgs e)
        {
            this.locationView.Close();
        }

        private void OnCitySelectionChanged(Location city) 
        {
            this.locationView.ZipCode = city.ZipCode;
        }  

        private void OnZipCodeTextChanged(string zipCode)
        {
            // OK is enabled only when exactly five characters are entered; the content is not
            // checked.
            this.locationView.EnableDisableOKOption(zipCode.Length == 5);
        }

        private void OnCityListGotFocus(object sender, EventArgs e)
        {
            // When the list regains focus, the zip box shows the selected city's code, or is
            // cleared when nothing is selected.
            if (this.locationView.SelectedCity != null)
                this.locationView.ZipCode = this.locationView.SelectedCity.ZipCode;
            else
                this.locationView.ZipCode = string.Empty;
        }

        private void OnZipCodeTextGotFocus(object sender, EventArgs e)
        {
            // Focusing the zip box clears it, so the user types a fresh code.
            this.locationView.ZipCode = string.Empty;
        }
    }
}
