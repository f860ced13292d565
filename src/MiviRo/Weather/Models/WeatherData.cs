/*
 * Holds the persisted user state: the last weather result, the chosen forecast index and recent
 * locations. It is saved as UserData.xml next to the executing module. GetInstance lazily loads
 * one shared instance, either deserialized from that file or new when the file is missing or
 * cannot be read. Save overwrites the file with the current state. The Weather and SelectedIndex
 * setters keep the index valid, -1 when there is no weather and otherwise inside the forecast
 * array.
 */
namespace MiviRo.Weather.Models
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml.Serialization;

    public class WeatherData
    {
        private byte[] deviceId = null;
        private WeatherInfo weather = null;
        /// <summary>
        /// -1 means nothing is selected and is paired with a null weather.
        /// </summary>
        private int selectedIndex = -1;
        private List<Location> recentLocations = new List<Location>();

        /// <summary>
        /// Every construction, including XmlSerializer's, records itself as the shared instance.
        /// </summary>
        private WeatherData() 
        {
            instance = this;
        }

        /// <summary>
        /// The first call loads from disk, and later calls return the cached object.
        /// </summary>
        public static WeatherData GetInstance()
        {
            if (instance == null)
                instance = WeatherData.Load();

            return instance;
        }

        private static string GetFilePath()
        {
            // The file sits in the directory of the first module of the executing assembly.
            string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            filePath = Path.Combine(filePath, "UserData.xml");
            return filePath;
        }

        public byte[] DeviceId
        {
            get
            {
                return this.deviceId;
            }
        }

        public WeatherInfo Weather
        {
            get
            {
                return this.weather;
            }
            set
            {
                // Any new weather resets the selection to the first forecast period, or to -1 when
                // cleared.
                this.weather = value;

                if (this.weather == null)
                    this.selectedIndex = -1;
                else
                    this.selectedIndex = 0;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                // Out-of-range values are silently ignored, and the old index is kept. This also
                // means an index is accepted only after Weather has been assigned.
                if (this.weather != null && value > -1 && value < this.weather.Forecast.Length)
                    this.selectedIndex = value;
            }
        }

        public List<Location> RecentLocations
        {
            get
            {
                return this.recentLocations;
            }
            set
            {
                this.recentLocations = value;
            }
        }

        private static WeatherData Load()
        {
            WeatherData user = null;
            FileStream file = null;
            
            // A missing file is not an error; a fresh empty state is returned.
            if (File.Exists(GetFilePath()))
            {
                try
                {
                    file = new FileStream(GetFilePath(), FileMode.Open);
                    XmlSerializer serializer = new XmlSerializer(typeof (WeatherData));
                    user = (WeatherData) serializer.Deserialize(file);
                }
                catch (Exception ex)
                {
                    // A file that cannot be opened or parsed is replaced in memory by an empty
                    // state, and the message goes to the console.
                    user = new WeatherData();
                    System.Console.WriteLine(ex.Message);
                }
                finally
                {
                    if (file != null)
                        file.Close();
                }
            }
            else
            {
                user = new WeatherData();
            }

            return user;
        }

        public void Save()
        {
            FileStream file = null;
            try
            {
                // FileMode.Create truncates any existing file, so each save fully replaces it;
                // errors are only written to the console.
                file = new FileStream(GetFilePath(), FileMode.Create);
                XmlSerializer serializer = new XmlSerializer(this.GetType());
                serializer.Serialize(file, this);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            finally
            {
                if (file != null)
                    file.Close();
            }
        }

        private static WeatherData instance = null;
    }
}
