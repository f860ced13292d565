/*
 * Draws one day's forecast on a Canvas through a ForecastDetailScene, and turns key presses and
 * menu clicks into view events. The Forecast and DisplayDay properties pass straight through to
 * the scene. The scene is handed OnElementChanged as its change callback, so only a changed
 * element's rectangle is invalidated and then repainted by OnDraw. Arrow keys raise the four
 * direction events, and the two menu items raise DoneSelected and DayNightSelected. A subscriber
 * then drives the dialog back through ScrollUp, ScrollDown, SetDayNightSelectionLabel and
 * EnableDayNightToggle.
 */
#region File Header and using Statements
using System;
using System.Drawing;
using System.Windows.Forms;

using MiviRo.Drawing;
using MiviRo.Weather.Elements;
using MiviRo.Weather.Models;
using MiviRo.Weather.Views;
#endregion

namespace MiviRo.Weather.Forms
{
	/// <summary>
	/// Presents the user with detailed weather information for a particular day.
	/// </summary>
	/// <remarks>Presently, only scrolling between the days of a location is
	/// supported.</remarks>
	public class ForecastDetailDialog : Canvas, IForecastDetailView
	{
		#region IForecastDetailView Members
		// events
		public event EventHandler UpSelected;
		public event EventHandler DownSelected;
		public event EventHandler LeftSelected;
		public event EventHandler RightSelected;
		public event EventHandler DoneSelected;
		public event EventHandler DayNightSelected;

		// properties
		public ForecastItem Forecast
		{
			// The scene holds the forecast and day/night state, and the form caches neither, so
			// reads always reflect the scene.
			get { return scene.Forecast; }
			set { scene.Forecast = value; }
		}
		
		public bool DisplayDay
		{
			get { return scene.DisplayDay; }
			set { scene.DisplayDay = value; }
		}
		
		public string Caption
		{
			// Write-only: the value becomes the form's title bar text.
			set { this.Text = value; }
		}
		#endregion

		#region Constructors
      public ForecastDetailDialog()
      {
         // Required for Windows Form Designer support
         InitializeComponent();
         
			// set up the scene
         scene = new ForecastDetailScene(new ElementChangedHandler(OnElementChanged), this.ClientRectangle);
      }
		#endregion

		#region IForecastDetailView Members
		public void DisplayDialog()
		{
			this.ShowDialog();
		}

		/// <summary>
		/// The label starts as "Night" from InitializeComponent and keeps that text until this is
		/// first called. True shows "Day" and false shows "Night".
		/// </summary>
		public void SetDayNightSelectionLabel(bool displayDay)
		{
			if (displayDay)
			{
				dayNightMenuItem.Text = "Day";
			}
			else
			{
				dayNightMenuItem.Text = "Night";
			}
		}
		
		public void EnableDayNightToggle(bool enable)
		{
			dayNightMenuItem.Enabled = enable;
		}

		public void ScrollUp()
		{
			scene.ScrollUp();
		}

		public void ScrollDown()
		{
			scene.ScrollDown();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Invalidating just the element's rectangle limits the next OnDraw repaint to that region
		/// instead of the whole client area.
		/// </summary>
		protected void OnElementChanged(Element element)
      {
         // invalidate only the part of the canvas that has changed
         this.Invalidate(element.GetInvalidRectangle());
      }
		#endregion

		#region Private Event Handlers 
      protected override void OnDraw(Graphics g)
      {
      	// The scene is assigned in the constructor only after InitializeComponent returns, so a
      	// paint arriving before that point falls back to the base drawing.
      	if (scene != null)
      	{
      		scene.Draw(g, new Point(0,0), ClientRectangle);
      	}
      	else
      	{
      		// should never happen
      		base.OnDraw(g);	
      	}
      }
		
      /// <summary>
      /// Only the four arrow keys are handled and all other keys are ignored. Each event is raised
      /// with this dialog as sender and empty args, not the original key data.
      /// </summary>
      private void OnKeyDown(Object sender, KeyEventArgs e)
      {
      	switch(e.KeyCode)
      	{
      		case Keys.Up:
      			if (UpSelected != null)
      			{
      				UpSelected(this, EventArgs.Empty);
      			}
      			break;
      		case Keys.Down:
      			if (DownSelected != null)
      			{
      				DownSelected(this, EventArgs.Empty);
      			}
      			break;
      		case Keys.Left:
      			if (LeftSelected != null)
      			{
      				LeftSelected(this, EventArgs.Empty);
      			}
      			break;
      		case Keys.Right:      		
      			if (RightSelected != null)
      			{
      				RightSelected(this, EventArgs.Empty);
      			}
      			break;
      	}
      }
		
      private void OnDoneMenuItemClicked(object sender, EventArgs e)
      {
      	if (DoneSelected != null)
      	{
      		DoneSelected(this, EventArgs.Empty);
      	}
      }
		
      private void onDayNightMenuItemClicked(object sender, EventArgs e)
      {
      	if (DayNightSelected != null)
      	{
      		DayNightSelected(this, EventArgs.Empty);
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
         this.doneMenuItem = new System.Windows.Forms.MenuItem();
         this.dayNightMenuItem = new System.Windows.Forms.MenuItem();
         
         System.Windows.Forms.MainMenu mainMenu = new System.Windows.Forms.MainMenu();
         this.SuspendLayout();
         mainMenu.MenuItems.Add(this.doneMenuItem);
         mainMenu.MenuItems.Add(this.dayNightMenuItem);
         this.doneMenuItem.Text = "Done";
         this.doneMenuItem.Click += new System.EventHandler(this.OnDoneMenuItemClicked);
         this.dayNightMenuItem.Text = "Night";
         this.dayNightMenuItem.Click += new System.EventHandler(this.onDayNightMenuItemClicked);
         this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         this.AutoScroll = true;
         this.ClientSize = new System.Drawing.Size(176, 180);
         this.Menu = mainMenu;
         this.Name = "ForecastDetailDialog";
         this.Text = "Weather";
         this.Activated += new System.EventHandler(this.OnActivated);
         this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
         this.ResumeLayout(false);

      }
      #endregion

		#region IForecastDetailView Members

		/// <summary>
		/// Explicit interface member, so callers holding an IForecastDetailView get the modal
		/// DialogResult, which DisplayDialog discards.
		/// </summary>
		DialogResult IForecastDetailView.ShowDialog()
		{
			return this.ShowDialog();
		}

		void IForecastDetailView.Close()
		{
			this.Close();
		}

		#endregion

		// child controls
		private System.ComponentModel.IContainer components;
      private System.Windows.Forms.MenuItem doneMenuItem;
      private System.Windows.Forms.MenuItem dayNightMenuItem;

		/// <summary>
		/// Created once in the constructor with the initial client rectangle; every property,
		/// scroll call and paint goes through it.
		/// </summary>
		private ForecastDetailScene scene;
	}
}
