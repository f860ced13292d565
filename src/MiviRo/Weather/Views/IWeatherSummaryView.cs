/*
 * Main screen listing forecast periods. Its events report navigation and menu choices, and its
 * write-only properties are pushed by the presenter.
 */
namespace MiviRo.Weather.Views
{
	using System;

	using MiviRo.Weather.Models;

    public interface IWeatherSummaryView
    {
        event EventHandler LeftSelected;
        event EventHandler RightSelected;
        event EventHandler EnterSelected;
        event EventHandler UpdateSelected;
        event EventHandler ChooseLocationSelected;
        event EventHandler RecentLocationSelected;
        event EventHandler AboutSelected;

        /// <summary>
        /// This receives null when no weather is held, and the presenter then also sets ShowSplash.
        /// </summary>
        WeatherInfo Weather { set; }

        int SelectedIndex { set; }

        string Caption { set; }

        bool ShowSplash { set; }

        /// <summary>
        /// The presenter uses this to run the completion of a service call on the UI thread.
        /// </summary>
        void InvokeOnUIThread(Delegate callback, params object[] args);

        void DisplayWaitCursor(bool waiting);

        void EnableUpdateSelection(bool enable);
    }
}
