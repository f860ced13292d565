/*
 * Modal location picker offering a list of common cities and a zip-code box. Its events report
 * selection, typing and focus changes, and the presenter answers by writing ZipCode and enabling
 * OK.
 */
namespace MiviRo.Weather.Views
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

	using MiviRo.Drawing;
	using MiviRo.Weather.Models;

    /// <summary>
    /// Selecting a city reports the Location object, and the presenter copies its zip code into the
    /// view.
    /// </summary>
    public delegate void CitySelectionChangedHandler(Location city);
    public delegate void ZipCodeTextChangedHandler(string zipCode);

    public interface ILocationView
    {
        event EventHandler OKSelected;
        event EventHandler CancelSelected;
        event CitySelectionChangedHandler CitySelectionChanged;
        event ZipCodeTextChangedHandler ZipCodeTextChanged;
        event EventHandler CityListGotFocus;
        event EventHandler ZipCodeTextGotFocus;

        List<Location> CommonCities { set; }

        Location SelectedCity { get; }

        /// <summary>
        /// The presenter both writes this, from city selection and focus changes, and reads it when
        /// OK is chosen.
        /// </summary>
        string ZipCode { get; set; }

        DialogResult ShowDialog();

        void Close();

        void EnableDisableOKOption(bool enable);
    }
}
