namespace GPSPortSettings.Properties
{
    using System.Reflection;
    using System.Resources;
    using System.Globalization;
    using System.ComponentModel;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        /// <summary>
        /// Created lazily on first use of ResourceManager and then reused for every lookup.
        /// </summary>
        private static ResourceManager _resMgr;
        /// <summary>
        /// Stays null until Culture is set, so lookups fall back to the thread's current UI
        /// culture.
        /// </summary>
        private static CultureInfo _resCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]	
        public static ResourceManager ResourceManager {
            get {
                if ((_resMgr == null)) {
                    // The name must match the embedded resource's full name, or every lookup fails
                    // at run time.
                    ResourceManager temp = new ResourceManager("GPSPortSettings.Properties.Resources", typeof(Resources).Assembly);
                    _resMgr = temp;
                }
                return _resMgr;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]	
        public static System.Globalization.CultureInfo Culture {
            get {
                return _resCulture;
            }
            set {
                _resCulture = value;
            }
        }
    }
}
