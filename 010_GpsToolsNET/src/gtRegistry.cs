/*
 * Static helpers that each return a new gtRegKey around one of the .NET Registry root keys, such
 * as CurrentUser or LocalMachine. Every call builds a separate wrapper, so two calls never return
 * the same object.
 */
namespace GpsToolsNET
{
    class gtRegistry
    {
        public static gtRegKey GetCurrentUser()
        {
            return new gtRegKey(Microsoft.Win32.Registry.CurrentUser);
        }

        public static gtRegKey GetLocalMachine()
        {
            return new gtRegKey(Microsoft.Win32.Registry.LocalMachine);
        }

        public static gtRegKey GetClassesRoot()
        {
            return new gtRegKey(Microsoft.Win32.Registry.ClassesRoot);
        }

        public static gtRegKey GetUsers()
        {
            return new gtRegKey(Microsoft.Win32.Registry.Users);
        }

        public static gtRegKey GetPerformanceData()
        {
            return new gtRegKey(Microsoft.Win32.Registry.PerformanceData);
        }

        public static gtRegKey GetCurrentConfig()
        {
            return new gtRegKey(Microsoft.Win32.Registry.CurrentConfig);
        }

        public static gtRegKey GetDynData()
        {
            return new gtRegKey(Microsoft.Win32.Registry.DynData);
        }
    }
}
