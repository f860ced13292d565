/*
 * A Windows Forms dialog that shows the program's name and its version, built from
 * WeatherService's Major, Minor and Build numbers. Choosing OK only raises DoneSelected and does
 * not close the form, so whoever handles that event decides what happens next.
 */
#region File Header and using Statements
using System;
using System.Windows.Forms;

using MiviRo.Weather.Models;
using MiviRo.Weather.Views;
#endregion

namespace MiviRo.Weather.Forms
{
	/// <summary>
	/// Names the program and its version.
	/// </summary>
	public class AboutDialog : System.Windows.Forms.Form, IAboutView
	{
		#region IAboutView Members
		// events
		public event EventHandler DoneSelected;
		#endregion

		#region Constructors
		public AboutDialog()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// The "\n" puts the version on its own line under the name; with Major 1, Minor 2 and
			// Build 3 the label would read "Version 1.2.3".
			this.versionLabel.Text = String.Format("MiviRo Weather\nVersion {0}.{1}.{2}", WeatherService.Major, WeatherService.Minor, WeatherService.Build);
		}
		#endregion

		#region Private control event handlers
		private void OnOkMenuItemClicked(object sender, EventArgs e)
		{
			// With no handler attached, choosing OK does nothing and the dialog stays open.
			if (DoneSelected != null)
			{
				DoneSelected(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.okMenuItem = new System.Windows.Forms.MenuItem();
			this.versionLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.okMenuItem);
			// 
			// okMenuItem
			// 
			this.okMenuItem.Text = "OK";
			this.okMenuItem.Click += new System.EventHandler(this.OnOkMenuItemClicked);
			// 
			// versionLabel
			// 
			this.versionLabel.Location = new System.Drawing.Point(8, 10);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new System.Drawing.Size(160, 48);
			// 
			// AboutDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Controls.Add(this.versionLabel);
			this.Menu = this.mainMenu;
			this.Name = "AboutDialog";
			this.Text = "About";
			this.ResumeLayout(false);
		}
		#endregion

		// child controls
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem okMenuItem;
		private System.Windows.Forms.Label versionLabel;
	}
}
