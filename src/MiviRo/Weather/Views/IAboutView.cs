/*
 * Modal about dialog whose only interaction is a done event, which the presenter answers by
 * closing it.
 */
namespace MiviRo.Weather.Views
{
    using System;
    using System.Windows.Forms;

	using MiviRo.Drawing;

    public interface IAboutView
    {
        event EventHandler DoneSelected;
        
        DialogResult ShowDialog();

        void Close();
    }
}
