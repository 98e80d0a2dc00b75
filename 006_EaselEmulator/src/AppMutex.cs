using System.Threading;

namespace EaselEmulator
{
    /// <summary>
    /// A named mutex held while the program runs, so an installer or another program can see that
    /// it is running. It does not stop a second copy from starting.
    /// </summary>
    public static class AppMutex
    {
        private static Mutex _mutex;

        public static void Create(string name)
        {
            if (_mutex == null)
                _mutex = new Mutex(false, name);
        }

        public static void Release()
        {
            if (_mutex != null)
            {
                _mutex.Close();
                _mutex = null;
            }
        }
    }
}
