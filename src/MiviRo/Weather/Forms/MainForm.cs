#region File Header and using Statements
using System;
using System.Drawing;
using System.Windows.Forms;

using MiviRo.Drawing;
using MiviRo.Weather.Models;
using MiviRo.Weather.Views;
using MiviRo.Weather.Elements;
#endregion

namespace MiviRo.Weather.Forms
{
	/// <summary>
	/// Presents the user with a high-level weather overview for tomorrow, today, 
	/// and outlook.
	/// </summary>
	/// <remarks>The UI for the form is drawn by the system; no child controls make 
	/// up the UI.</remarks>
	public class MainForm : Canvas, IWeatherSummaryView
	{
		#region Private Member Variables
		private Element currentScene = null;
		private SplashScene splashScene = null;
		private WeatherSummaryScene summaryScene = null;
		#endregion

		#region IWeatherSummaryView Members
		// events
		public event EventHandler LeftSelected;
		public event EventHandler RightSelected;
      public event EventHandler EnterSelected;
      public event EventHandler UpdateSelected;
      public event EventHandler ChooseLocationSelected;
		public event EventHandler RecentLocationSelected;
		public event EventHandler AboutSelected;
		
		// properties
		public string Caption 
		{
			set { this.Text = value; }
		}
		
		/// <summary>
		/// The splash and summary scenes are always given opposite visibility, and currentScene
		/// follows the visible one, so OnDraw paints only that scene.
		/// </summary>
		public bool ShowSplash
		{
			set
			{
				// show the splash screen if it should be displayed
				splashScene.Visible = value;
				
				// hide the summary if the splash screen is being displayed
				summaryScene.Visible = !value;
				
				// set the currentScene variable when we're finished
				if (value)
				{
					currentScene = splashScene;
				}
				else
				{
					currentScene = summaryScene;
				}
			}
		}
		
		/// <summary>
		/// Write-only; the value goes straight to the summary scene, even while the splash is
		/// showing.
		/// </summary>
		public WeatherInfo Weather
		{
			set
			{
				summaryScene.Weather = value;
			}
		}
		
		public int SelectedIndex
		{
			set
			{
				summaryScene.SelectedIndex = value;
			}
		}
		#endregion

      #region Constructors
      /// <summary>
      /// DefaultFont is assigned before InitializeScene so it is already in place when the scenes
      /// are constructed.
      /// </summary>
      public MainForm()
      {
         // Required for Windows Form Designer support.
         InitializeComponent();
         
         // set up default font from the form's font
         Element.DefaultFont = this.Font;

			// initialize this Scene
         InitializeScene();
      }
		#endregion

		#region IWeatherSummaryView Members

		/// <summary>
		/// Control.Invoke is synchronous: the calling thread waits until the callback has run on
		/// the UI thread. It throws if the form's window handle does not exist yet.
		/// </summary>
		public void InvokeOnUIThread(Delegate callback, params object[] args)
		{
			// invoke on the thread that created this form
			this.Invoke(callback, args);
		}
		
		/// <summary>
		/// Sets the appearance of the cursor, indicating to the user whether or not
		/// they must wait. 
		/// </summary>
		/// <remarks>Also enables/disables the Menu choice, which should not 
		/// be accessible while a background update is processing.</remarks>
		public void DisplayWaitCursor(bool waiting)
		{
			// The Menu item stays disabled for as long as the wait cursor shows; passing false
			// restores both.
			if (waiting)
			{
				menuMenuItem.Enabled = false;
				Cursor.Current = Cursors.WaitCursor;
			}
			else
			{
				menuMenuItem.Enabled = true;
            Cursor.Current = Cursors.Default;
			}
		}
		
		/// <summary>
		/// Enables/disables the Update main menu item.
		/// </summary>
		public void EnableUpdateSelection(bool enable)
		{
			updateMenuItem.Enabled = enable;
		}

		#endregion
		
		#region Private Methods
		
		/// <summary>
		/// Screen setup runs before the scenes are created because each scene captures the client
		/// rectangle when it is constructed.
		/// </summary>
		private void InitializeScene()
      {
			// set up the main form based on the orientation of the SIP
			WeatherApp.InitializeScreen(this);

         // initialize our two scenes
			splashScene = new SplashScene(new ElementChangedHandler(OnElementChanged), this.ClientRectangle);
			summaryScene = new WeatherSummaryScene(new ElementChangedHandler(OnElementChanged), this.ClientRectangle);
			
			// hide the summary - we're going to display the splash screen first
			summaryScene.Visible = false;
			
			// the splash screen will be displayed first, so set the current scene accordingly
			currentScene = splashScene;
      }
      
		/// <summary>
		/// Invalidating just the element's rectangle keeps the repaint to the changed area rather
		/// than the whole form.
		/// </summary>
		protected void OnElementChanged(Element element)
      {
         // invalidate only the part of the canvas that has changed
         this.Invalidate(element.GetInvalidRectangle());
      }
		#endregion

      #region Private Event Handlers
      /// <summary>
      /// The constructor always sets currentScene, so the base drawing is only a fallback.
      /// </summary>
      protected override void OnDraw(Graphics g)
      {
      	if (currentScene != null)
      	{
      		currentScene.Draw(g, new Point(0,0), ClientRectangle);
      	}
      	else
      	{
      		// should never happen
      		base.OnDraw(g);	
      	}
      }
		
      /// <summary>
      /// Handlers receive the original sender and KeyEventArgs rather than this form and empty
      /// args. Up is consumed without raising anything; keys not listed are ignored.
      /// </summary>
      private void OnKeyDown(Object sender, KeyEventArgs e)
      {
      	switch(e.KeyCode)
      	{
      		case Keys.Left:
      			// navigate to Tomorrow
      			if (LeftSelected != null)
      			{
      				LeftSelected(sender, e);
      			}
      			break;
      		case Keys.Right:
       			// navigate to outlook
       			if (RightSelected != null)
      			{
      				RightSelected(sender, e);
      			}
      			break;
      		case Keys.Up:
      			break;
      		case Keys.Return:
      			// navigate to details page
      			if (EnterSelected != null)
      			{
      				EnterSelected(sender, e);
      			}
      			break;
		}
	}
		
		private void OnUpdateMenuItemClicked(object sender, EventArgs e)
      {
      	// update the summary
         if (UpdateSelected != null)
      	{
      		UpdateSelected(sender, e);
      	}
      }
		
		private void OnChooseLocationMenuItemClicked(object sender, EventArgs e)
      {
      	// display the choose location view
         if (ChooseLocationSelected != null)
      	{
      		ChooseLocationSelected(sender, e);
      	}
      }
		
		private void OnAboutMenuItemClicked(object sender, EventArgs e)
      {
      	if (AboutSelected != null)
      	{
      		AboutSelected(sender, e);
      	}
      }
      
		/// <summary>
		/// This event handler somehow fixes the clipping of fonts at the bottom of the canvas.
		/// </summary>
		private void OnActivated(object sender, EventArgs e)
      {
         this.Update();
      }
      #endregion

		#region Dispose
      /// <summary>
      /// The component container is disposed only on an explicit Dispose, not on the finalizer
      /// path.
      /// </summary>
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
         this.overviewMenu = new System.Windows.Forms.MainMenu();
         this.updateMenuItem = new System.Windows.Forms.MenuItem();
         this.menuMenuItem = new System.Windows.Forms.MenuItem();
         this.chooseLocationMenuItem = new System.Windows.Forms.MenuItem();
         this.recentLocationsMenuItem = new System.Windows.Forms.MenuItem();
         this.aboutMenuItem = new System.Windows.Forms.MenuItem();
         this.detailsMenu = new System.Windows.Forms.MainMenu();
         this.okMenuItem = new System.Windows.Forms.MenuItem();
         this.dayNightMenuItem = new System.Windows.Forms.MenuItem();
         this.aboutMenu = new System.Windows.Forms.MainMenu();
         this.menuItem1 = new System.Windows.Forms.MenuItem();
         this.SuspendLayout();
         // 
         // overviewMenu
         // 
         this.overviewMenu.MenuItems.Add(this.updateMenuItem);
         this.overviewMenu.MenuItems.Add(this.menuMenuItem);
         // 
         // updateMenuItem
         // 
         this.updateMenuItem.Enabled = false;
         this.updateMenuItem.Text = "Update";
         this.updateMenuItem.Click += new System.EventHandler(this.OnUpdateMenuItemClicked);
         // 
         // menuMenuItem
         // 
         this.menuMenuItem.MenuItems.Add(this.chooseLocationMenuItem);
         this.menuMenuItem.MenuItems.Add(this.recentLocationsMenuItem);
         this.menuMenuItem.MenuItems.Add(this.aboutMenuItem);
         this.menuMenuItem.Text = "Menu";
         // 
         // chooseLocationMenuItem
         // 
         this.chooseLocationMenuItem.Text = "Choose Location";
         this.chooseLocationMenuItem.Click += new System.EventHandler(this.OnChooseLocationMenuItemClicked);
         // 
         // recentLocationsMenuItem
         // 
         this.recentLocationsMenuItem.Enabled = false;
         this.recentLocationsMenuItem.Text = "Recent Locations";
         // 
         // aboutMenuItem
         // 
         this.aboutMenuItem.Text = "About";
         this.aboutMenuItem.Click += new System.EventHandler(this.OnAboutMenuItemClicked);
         // 
         // detailsMenu
         // 
         this.detailsMenu.MenuItems.Add(this.okMenuItem);
         this.detailsMenu.MenuItems.Add(this.dayNightMenuItem);
         // 
         // okMenuItem
         // 
         this.okMenuItem.Text = "OK";
         // 
         // dayNightMenuItem
         // 
         this.dayNightMenuItem.Text = "Night";
         // 
         // aboutMenu
         // 
         this.aboutMenu.MenuItems.Add(this.menuItem1);
         // 
         // menuItem1
         // 
         this.menuItem1.Text = "OK";
         // 
         // MainForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         this.ClientSize = new System.Drawing.Size(240, 266);
         this.Menu = this.overviewMenu;
         this.Name = "MainForm";
         this.Text = "Weather";
         this.Activated += new System.EventHandler(this.OnActivated);
         this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
         this.ResumeLayout(false);

      }
      #endregion

		// child controls
      private System.Windows.Forms.MainMenu overviewMenu;
		private System.Windows.Forms.MenuItem updateMenuItem;
      private System.Windows.Forms.MenuItem menuMenuItem;
      private System.Windows.Forms.MenuItem chooseLocationMenuItem;
      private System.Windows.Forms.MenuItem aboutMenuItem;
      private System.Windows.Forms.MenuItem recentLocationsMenuItem;
		private System.Windows.Forms.MainMenu detailsMenu;
		private System.Windows.Forms.MenuItem okMenuItem;
		private System.Windows.Forms.MenuItem dayNightMenuItem;
      private System.Windows.Forms.MainMenu aboutMenu;
      private System.Windows.Forms.MenuItem menuItem1;
		private System.ComponentModel.IContainer components;
   }
}
