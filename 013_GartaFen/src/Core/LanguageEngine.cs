/*
 * Looks up localized strings from one shared resource set and culture. Setup must run before any
 * lookup returns a translation. Until then, and whenever a lookup fails, GetString returns the key
 * itself.
 */
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace GartaFen.Core
{
	public class LanguageEngine
	{

		public static string GetString(string name) 
		{ 
			// Setting CurrentCulture to null after Setup also sends every lookup down this path.
			if (_resManager == null || _currentCulture == null)
				return name;

			string result ; 
			try 
			{ 
                result = _resManager.GetString(name, _currentCulture); 
			} 
			catch (System.Resources.MissingManifestResourceException) 
			{ 
				return name;
			} 

			if(result == null)
				result = name;

			return result; 
		} 

        /// <summary> 
		/// Gets or sets the current culture. 
		/// </summary> 
		public static CultureInfo CurrentCulture{ 
			get 
			{ 
				return _currentCulture; 
			} 
			set 
			{ 
				_currentCulture = value; 
			} 
		} 

		#region private members 
		private static ResourceManager _resManager; 
		private static CultureInfo _currentCulture; 
		
        private static string _resourcePath;

		#endregion 

        public static void Setup(string cultureString, System.Reflection.Assembly resourceAssembly, string embeddedResourcePath)
        {
            LanguageEngine._currentCulture = new System.Globalization.CultureInfo(cultureString);
            // The base name is the assembly's simple name plus the given path, for example
            // "GartaFen" and "Resources.Strings" give "GartaFen.Resources.Strings".
            _resourcePath = string.Format("{0}.{1}", resourceAssembly.GetName().Name, embeddedResourcePath);

            _resManager = new ResourceManager(_resourcePath, resourceAssembly);
        }
    }
}
