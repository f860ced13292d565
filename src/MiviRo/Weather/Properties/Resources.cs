/*
 * Lazily creates one ResourceManager for this assembly's "MiviRo.Weather.Properties.Resources"
 * resources, and holds an optional culture setting alongside it.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace MiviRo.Weather.Properties
{
   [DebuggerNonUserCode]
   internal class Resources
   {
      // Fields
      private static ResourceManager resourceMan;
      private static CultureInfo resourceCulture;

      // Methods
      internal Resources()
      {
      }

      // Properties
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      internal static ResourceManager ResourceManager
      {
         get
         {
            // Created on first access and reused on every later call.
            if (object.ReferenceEquals(resourceMan, null))
            {
               resourceMan = new ResourceManager("MiviRo.Weather.Properties.Resources", typeof(Resources).Assembly);
            }
            return resourceMan;
         }
      }

      [EditorBrowsable(EditorBrowsableState.Advanced)]
      internal static CultureInfo Culture
      {
         get
         {
            // Stays null until assigned.
            return resourceCulture;
         }
         set
         {
            resourceCulture = value;
         }
      }
   }
}
