/*
 * Modal dialog showing one forecast period, with scrolling, moving between periods and a day/night
 * toggle, all driven through events handled by the presenter.
 */
namespace MiviRo.Weather.Views
{
	using System;
	using System.Windows.Forms;

	using MiviRo.Weather.Models;

    public interface IForecastDetailView
    {
        event EventHandler UpSelected;
        event EventHandler DownSelected;
        event EventHandler LeftSelected;
        event EventHandler RightSelected;
        event EventHandler DoneSelected;
        event EventHandler DayNightSelected;

        string Caption { set; }

        ForecastItem Forecast { get; set; }

        bool DisplayDay { get; set; }

        void ScrollUp();

        void ScrollDown();

        DialogResult ShowDialog();

        void Close();

        /// <summary>
        /// The presenter passes the opposite of the side currently shown, that is, the side the
        /// toggle would switch to.
        /// </summary>
        void SetDayNightSelectionLabel(bool displayDay);

        void EnableDayNightToggle(bool enable);
    }
}
