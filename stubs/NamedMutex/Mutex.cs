// Stand-in for the Win32 named mutex that Sysmon.Native uses across processes: Mono's
// System.Threading.Mutex is seen only inside one process, so this one, compiled into Sysmon.Native
// (whose namespace it takes so that SysmonNative.cs picks it), holds a lock on a file of the same
// name in the temp folder. The lock goes when its process ends. Only waits of zero are made.
namespace Sysmon.Native
{
    using System;
    using System.IO;
    using System.Threading;

    public sealed class Mutex
    {
        private readonly FileStream file;
        private bool owned;

        public Mutex(bool initiallyOwned, string name)
        {
            file = new FileStream(Path.Combine(Path.GetTempPath(), name + ".mutex"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
            if (initiallyOwned)
            {
                WaitOne(TimeSpan.Zero, false);
            }
        }

        public bool WaitOne(TimeSpan timeout, bool exitContext)
        {
            try
            {
                if (!owned)
                {
                    file.Lock(0, 1);
                    owned = true;
                }
            }
            catch (IOException)
            {
            }
            return owned;
        }

        /// <summary>
        /// A named mutex is taken to exist while another process holds it.
        /// </summary>
        public static Mutex OpenExisting(string name)
        {
            var mutex = new Mutex(false, name);
            if (mutex.WaitOne(TimeSpan.Zero, false))
            {
                mutex.file.Dispose();
                throw new WaitHandleCannotBeOpenedException(name);
            }
            return mutex;
        }
    }
}
