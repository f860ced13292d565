/*
 * A place to fetch weather for, with a built-in table of common US cities. Entries come from the
 * static table, from a parsed service response (the dictionary constructor), or from XML
 * deserialization (the parameterless constructor). The static constructor copies the table into
 * the public CommonCities list, which the location picker shows.
 */
namespace MiviRo.Weather.Models
{
	using System.Collections.Generic;

    public class Location
    {
        /// <summary>
        /// This is filled once by the static constructor and handed to the location view; it is a
        /// separate list from Cities, so adding or removing entries does not touch the table.
        /// </summary>
        public static List<Location> CommonCities;

        /// <summary>
        /// Each entry is city, state, zip code and time-zone abbreviation, in the same order as the
        /// four-argument constructor.
        /// </summary>
        private static Location[] Cities = new Location[] {
            new Location("Albany", "NY", "12201", "EST"),
            new Location("Albuquerque", "NM", "87101", "MST"),
            new Location("Atlanta", "GA", "30301", "EST"),
            new Location("Auburn", "AL", "36830", "CST"),
            new Location("Austin", "TX", "78701", "CST"),
            new Location("Baltimore", "MD", "21201", "EST"),
            new Location("Birmingham", "AL", "35201", "CST"),
            new Location("Boston", "MA", "02215", "EST"),
            new Location("Buffalo", "NY", "14201", "EST"),
            new Location("Charleston", "SC", "29401", "EST"),
            new Location("Charlotte", "NC", "28201", "EST"),
            new Location("Chicago", "IL", "60601", "CST"),
            new Location("Cincinnati", "OH", "45201", "EST"),
            new Location("Cleveland", "OH", "44101", "EST"),
            new Location("Columbus", "OH", "43201", "EST"),
            new Location("Corvallis", "OR", "97331", "PST"),
            new Location("Dallas", "TX", "75201", "CST"),
            new Location("Detroit", "MI", "48201", "EST"),
            new Location("Hartford", "CT", "06101", "EST"),
            new Location("Houston", "TX", "77001", "CST"),            
			new Location("Indianapolis", "IN", "46201", "EST"),
            new Location("Jacksonville", "FL", "32201", "EST"),
            new Location("Kansas City", "MO", "64101", "CST"),
            new Location("Las Vegas", "NV", "89101", "PST"),
            new Location("Little Rock", "AR", "72201", "CST"),
            new Location("Los Angeles", "CA", "90001", "PST"),
            new Location("Louisville", "KY", "40201", "EST"),
            new Location("Memphis", "TN", "37501", "CST"),
            new Location("Miami", "FL", "33101", "EST"),
            new Location("Minneapolis", "MN", "55401", "CST"),
            new Location("Nashville", "TN", "37201", "CST"),
            new Location("New Orleans", "LA", "70121", "CST"),
            new Location("New York", "NY", "10001", "EST"),
            new Location("Norfolk", "VA", "23501", "EST"),
            new Location("Oklahoma City", "OK", "73101", "CST"),
            new Location("Orlando", "FL", "32801", "EST"),            
			new Location("Philadelphia", "PA", "19101", "EST"),
            new Location("Phoenix", "AZ", "85001", "MST"),
            new Location("Pittsburgh", "PA", "15201", "EST"),
            new Location("Portland", "OR", "97201", "PST"),
            new Location("Providence", "RI", "02901", "EST"),
            new Location("Raleigh", "NC", "27601", "EST"),
            new Location("Richmond", "VA", "23221", "EST"),
            new Location("Sacramento", "CA", "94211", "PST"),
            new Location("Salt Lake City", "UT", "84101", "MST"),
            new Location("San Diego", "CA", "92101", "PST"),
            new Location("San Francisco", "CA", "94101", "PST"),
            new Location("Seattle", "WA", "98101", "PST"),
            new Location("Saint Louis", "MO", "63101", "CST"),
            new Location("Tampa", "FL", "33601", "EST"),
            new Location("Tucson", "AZ", "85701", "MST"),
            new Location("Washington", "DC", "20001", "EST"),
        };

        /// <summary>
        /// These are public fields so they take part in XML serialization along with WeatherData.
        /// </summary>
        public string ZipCode;
        public string State;
        public string City;
        public string TimeZone;

        static Location()
        {
            // This copies the array's references into a new List.
            CommonCities = new List<Location>(Cities);
        }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to rebuild Location objects.
        /// </summary>
        public Location()
        {
        }

        public Location(string city, string state, string zipCode, string timeZone)
        {
            this.City = city;
            this.State = state;
            this.ZipCode = zipCode;
            this.TimeZone = timeZone;
        }

        /// <summary>
        /// This reads the zip_code, state and city keys, and throws if any is missing; TimeZone
        /// stays null for locations built this way.
        /// </summary>
        public Location(Dictionary<string, string> data)
        {
            this.ZipCode = data["zip_code"];
            this.State = data["state"];
            this.City = data["city"];
        }
    }
}
