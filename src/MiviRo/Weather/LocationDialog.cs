/*
 * Lets the user pick a city from a list or type a zip code, and forwards each choice as a view
 * event. CommonCities fills the combo box with "City, State" strings in the same order as the
 * stored list. A combo index therefore doubles as an index into commonCities for both SelectedCity
 * and CitySelectionChanged. Focus changes, zip edits and the OK and Cancel menu items are each
 * re-raised as events. OK starts disabled and stays that way until EnableDisableOKOption turns it
 * on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using MiviRo.Weather.Models;
using MiviRo.Weather.Views;

namespace MiviRo.Weather
{
	/// <summary>
	/// The LocationDialog displays labels and controls that allow the user to
	/// select a city and enter a zip code.
	/// </summary>
   public class LocationDialog : System.Windows.Forms.Form, ILocationView
   {
		#region Private member variables
		/// <summary>
		/// Kept parallel to the combo box items: element i is the Location shown at combo index i.
		/// </summary>
		private List<Location> commonCities;
		#endregion

		#region ILocationView Implementation
		// events
		public event EventHandler OKSelected;
		public event EventHandler CancelSelected;
		public event CitySelectionChangedHandler CitySelectionChanged;
		public event ZipCodeTextChangedHandler ZipCodeTextChanged;
		public event EventHandler CityListGotFocus;
		public event EventHandler ZipCodeTextGotFocus;

		// properties
		public List<Location> CommonCities
		{
			set
			{
				commonCities = value;
				cityComboBox.SuspendLayout();
				cityComboBox.Items.Clear();
				foreach (Location location in value)
				{
					cityComboBox.Items.Add(String.Format("{0}, {1}", 
						location.City, location.State));
				}
				// Index 0 must exist, so the assigned list needs at least one city. Selecting it
				// raises SelectedIndexChanged, and because commonCities is already set,
				// subscribers get CitySelectionChanged for the first city.
				cityComboBox.SelectedIndex = 0;
				cityComboBox.ResumeLayout();
			}
		}

		public Location SelectedCity
		{
			get
			{
				if (commonCities != null)
				{
					// Returns null until CommonCities has been assigned. After that, the combo's
					// selected index picks the matching Location, e.g. index 2 returns
					// commonCities[2].
					return commonCities[cityComboBox.SelectedIndex];
				}
				else
				{
					return null;
				}
			}
		}

		public string ZipCode
		{
			get { return zipCodeTextBox.Text; }
			set { zipCodeTextBox.Text = value; }
		}

		// methods
		public void EnableDisableOKOption(bool enable)
		{
			// OK is created disabled in InitializeComponent, so this is the only way the user can
			// confirm.
			okMenuItem.Enabled = enable;
		}
		#endregion

		#region Constructors
		/// <summary>
		/// The text box must exist before its input mode is set, so this call has to follow
		/// InitializeComponent.
		/// </summary>
		public LocationDialog()
		{
         // Required for Windows Form Designer support
         InitializeComponent();

         // restrict the zip code text box to numeric input
         InputModeEditor.SetInputMode(zipCodeTextBox, InputMode.Numeric);
		}
		#endregion

      #region Private control event handlers
      private void OnOkMenuItemClicked(object sender, EventArgs e)
      {
      	if (OKSelected != null)
      	{
      		OKSelected(this, EventArgs.Empty);
      	}
      }
      
      private void OnCancelMenuItemClicked(object sender, EventArgs e)
      {
      	if (CancelSelected != null)
      	{
      		CancelSelected(this, EventArgs.Empty);
      	}
      }
      
      /// <summary>
      /// Subscribers receive the Location object itself, looked up by combo index, rather than the
      /// displayed text.
      /// </summary>
      private void OnSelectedCityChanged(object sender, EventArgs e)
      {
      	// the check for commonCities != null is to ensure that the user doesn't clear
      	// the zip code text box after having made a city selection
      	if (CitySelectionChanged != null && commonCities != null)
      	{
      		CitySelectionChanged(commonCities[cityComboBox.SelectedIndex]);
      	}
      }
      
      /// <summary>
      /// The raw text is passed on every keystroke, including empty or partial values such as
      /// "021". Any validation is up to the subscriber; the box only caps input at five characters.
      /// </summary>
      private void OnZipCodeTextChanged(object sender, EventArgs e)
      {
      	if (ZipCodeTextChanged != null)
      	{
      		ZipCodeTextChanged(zipCodeTextBox.Text);
      	}
      }
      
      private void OnCityComboBoxGotFocus(object sender, EventArgs e)
      {
      	if (CityListGotFocus != null)
      	{
      		CityListGotFocus(this, EventArgs.Empty);
      	}
      }
      
      private void OnZipCodeTextGotFocus(object sender, EventArgs e)
      {
      	if (ZipCodeTextGotFocus != null)
      	{
      		ZipCodeTextGotFocus(this, EventArgs.Empty);
      	}
      }
      #endregion

		#region Dispose
      protected override void Dispose( bool disposing )
      {
         if( disposing )
            if (components != null) 
               components.Dispose();

         base.Dispose( disposing );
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
         this.cancelMenuItem = new System.Windows.Forms.MenuItem();
         this.zipCodeLabel = new System.Windows.Forms.Label();
         this.zipCodeTextBox = new System.Windows.Forms.TextBox();
         this.instructionsLabel = new System.Windows.Forms.Label();
         this.cityLabel = new System.Windows.Forms.Label();
         this.cityComboBox = new System.Windows.Forms.ComboBox();
         this.SuspendLayout();
         // 
         // mainMenu
         // 
         this.mainMenu.MenuItems.Add(this.okMenuItem);
         this.mainMenu.MenuItems.Add(this.cancelMenuItem);
         // 
         // okMenuItem
         // 
         this.okMenuItem.Enabled = false;
         this.okMenuItem.Text = "OK";
         this.okMenuItem.Click += new System.EventHandler(this.OnOkMenuItemClicked);
         // 
         // cancelMenuItem
         // 
         this.cancelMenuItem.Text = "Cancel";
         this.cancelMenuItem.Click += new System.EventHandler(this.OnCancelMenuItemClicked);
         // 
         // zipCodeLabel
         // 
         this.zipCodeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.zipCodeLabel.Location = new System.Drawing.Point(8, 119);
         this.zipCodeLabel.Name = "zipCodeLabel";
         this.zipCodeLabel.Size = new System.Drawing.Size(160, 24);
         this.zipCodeLabel.Text = "Zip code:";
         // 
         // zipCodeTextBox
         // 
         this.zipCodeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.zipCodeTextBox.Location = new System.Drawing.Point(8, 146);
         this.zipCodeTextBox.MaxLength = 5;
         this.zipCodeTextBox.Name = "zipCodeTextBox";
         this.zipCodeTextBox.Size = new System.Drawing.Size(160, 22);
         this.zipCodeTextBox.TabIndex = 1;
         this.zipCodeTextBox.GotFocus += new System.EventHandler(this.OnZipCodeTextGotFocus);
         this.zipCodeTextBox.TextChanged += new System.EventHandler(this.OnZipCodeTextChanged);
         // 
         // instructionsLabel
         // 
         this.instructionsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.instructionsLabel.Location = new System.Drawing.Point(7, 10);
         this.instructionsLabel.Name = "instructionsLabel";
         this.instructionsLabel.Size = new System.Drawing.Size(160, 31);
         this.instructionsLabel.Text = "Select a city from the list below or enter a zip code.";
         // 
         // cityLabel
         // 
         this.cityLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.cityLabel.Location = new System.Drawing.Point(8, 52);
         this.cityLabel.Name = "cityLabel";
         this.cityLabel.Size = new System.Drawing.Size(160, 24);
         this.cityLabel.Text = "City:";
         // 
         // cityComboBox
         // 
         this.cityComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.cityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cityComboBox.Location = new System.Drawing.Point(8, 79);
         this.cityComboBox.Name = "cityComboBox";
         this.cityComboBox.Size = new System.Drawing.Size(159, 22);
         this.cityComboBox.TabIndex = 0;
         this.cityComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSelectedCityChanged);
         this.cityComboBox.GotFocus += new System.EventHandler(this.OnCityComboBoxGotFocus);
         // 
         // LocationDialog
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         this.AutoScroll = true;
         this.ClientSize = new System.Drawing.Size(176, 180);
         this.Controls.Add(this.cityLabel);
         this.Controls.Add(this.cityComboBox);
         this.Controls.Add(this.instructionsLabel);
         this.Controls.Add(this.zipCodeTextBox);
         this.Controls.Add(this.zipCodeLabel);
         this.Menu = this.mainMenu;
         this.Name = "LocationDialog";
         this.Text = "Choose a Location";
         this.ResumeLayout(false);

      }
      #endregion

		#region ILocationView Members

		/// <summary>
		/// Explicit interface member that returns the modal result to callers holding an
		/// ILocationView.
		/// </summary>
		DialogResult ILocationView.ShowDialog()
		{
			return this.ShowDialog();
		}

		void ILocationView.Close()
		{
			this.Close();
		}

		#endregion

		// child controls
      private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem okMenuItem;
      private System.Windows.Forms.MenuItem cancelMenuItem;
      private System.Windows.Forms.Label zipCodeLabel;
      private System.Windows.Forms.TextBox zipCodeTextBox;
      private System.Windows.Forms.Label instructionsLabel;
      private System.Windows.Forms.Label cityLabel;
      private System.Windows.Forms.ComboBox cityComboBox;
		private System.ComponentModel.IContainer components;		
   }
}
