// Stand-in for the OpenNETCF.Win32 pieces that GartaFen's hardware buttons (012) call: the
// device's registry, which here is the machine's (Mono's file-backed registry), and the hotkey
// modifiers.
using System;

namespace OpenNETCF.Win32
{
    [Flags]
    public enum KeyModifiers
    {
        Windows = 0x0008,
    }

    public static class Registry
    {
        public static readonly RegistryKey LocalMachine = new RegistryKey(Microsoft.Win32.Registry.LocalMachine);
    }

    public class RegistryKey : IDisposable
    {
        private readonly Microsoft.Win32.RegistryKey _key;

        internal RegistryKey(Microsoft.Win32.RegistryKey key)
        {
            _key = key;
        }

        /// <summary>Null when the key doesn't exist.</summary>
        public RegistryKey OpenSubKey(string name, bool writable)
        {
            Microsoft.Win32.RegistryKey key = _key.OpenSubKey(name, writable);
            return key == null ? null : new RegistryKey(key);
        }

        public string[] GetSubKeyNames()
        {
            return _key.GetSubKeyNames();
        }

        public int SubKeyCount
        {
            get { return _key.SubKeyCount; }
        }

        public void Close()
        {
            _key.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
