/*
 * Allows only one running instance, then wires the application together. A named mutex built from
 * the module path detects a second launch; that launch brings the window titled "Weather" forward
 * and exits. Otherwise Main creates the service, the data singleton, the main form and three
 * dialogs owned by it. It hands them all to a WeatherPresenter and runs the main form's message
 * loop.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using MiviRo.Weather.Models;
using MiviRo.Weather.Presenters;
using MiviRo.Weather.Forms;
using MiviRo.Device;

namespace MiviRo.Weather
{
    static class Program
    {
		private const int ERROR_ALREADY_EXISTS = 183;

		[DllImport("coredll", EntryPoint="FindWindow")]
      private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

      [DllImport("coredll.dll", EntryPoint="GetLastError")]
      private static extern int GetLastError();

		[DllImport("coredll.dll", EntryPoint="CreateMutexW", SetLastError=true)]
		private static extern int CreateMutex(IntPtr lpMutexAttributes, 
         bool InitialOwner, string MutexName);
		
		[DllImport("coredll", EntryPoint="SetForegroundWindow")]
      private static extern bool SetForegroundWindow(IntPtr hWnd);

        [MTAThread]
        static void Main()
        {
			// create a name for our overview form based on the fully qualified name
         string thisFormName = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName + "-CB";

			// CreateMutex returns a nonzero handle even when the mutex already exists. Error 183
			// is what marks a second instance, and SetLastError=true lets
			// Marshal.GetLastWin32Error read it.
			if ((CreateMutex(IntPtr.Zero, true, thisFormName) != 0) &&
		      Marshal.GetLastWin32Error() == ERROR_ALREADY_EXISTS)
		   {
		   	// The lookup matches the title text exactly. If the running window's caption differs
		   	// from "Weather", it returns zero and this launch simply exits without activating
		   	// anything.
		   	IntPtr
		   		hWnd = FindWindow(null, "Weather");
		
		      if(hWnd != IntPtr.Zero)
            {
               SetForegroundWindow(hWnd);
            }

		   	return;
		   }

        	// initialize the model classes
         WeatherService weatherService = new WeatherService();
            
         // initialize main form's data provider - a singleton
         WeatherData weatherData = WeatherData.GetInstance();

			// initialize the inidividual forms
         MainForm overviewForm = new MainForm();

			// Giving each dialog the main form as Owner ties the dialogs to that form.
			ForecastDetailDialog forecastDetailView = new ForecastDetailDialog();
         forecastDetailView.Owner = overviewForm;
         
			LocationDialog locationView = new LocationDialog();
         locationView.Owner = overviewForm;
         
			AboutDialog aboutView = new AboutDialog();
         aboutView.Owner = overviewForm;
         
			// create our presenter
         new WeatherPresenter(weatherService, weatherData, overviewForm,
            forecastDetailView, locationView, aboutView);

         // invoke the run method within the Application class
            Application.Run(overviewForm);
        }
    }
}
