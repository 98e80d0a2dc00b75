namespace GpsToolsNET
{
    partial class gtSerial
    {
        /// <summary>
        /// "COMn", or with device true the device path "\\.\COMn" that also opens ports above 9.
        /// </summary>
        public static gtString PortName(int number, bool device)
        {
            return new gtString((device ? "\\\\.\\COM" : "COM") + number);
        }

        /// <summary>
        /// The ports MIN_PORT..MAX_PORT that can be opened, plus those in use by someone else when
        /// include_used is true; each name's handle is its port number.
        /// </summary>
        public static unsafe gtLinkedList GetPorts(bool include_used)
        {
            gtLinkedList list = new gtLinkedList();

            for (int i = MIN_PORT; i <= MAX_PORT; i++)
            {
                gtString name = PortName(i, true);
                int handle = Module.CreateFile(name.TString(), GENERIC_READ | GENERIC_WRITE, 0, 0, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, 0);
                bool used = handle == INVALID_HANDLE_VALUE && Module.GetLastError() == ERROR_ACCESS_DENIED;
                if (name.ReleaseObject() == 0)
                    name.__dtor();

                if (handle != INVALID_HANDLE_VALUE)
                    Module.CloseHandle(handle);

                if (handle != INVALID_HANDLE_VALUE || (used && include_used))
                {
                    gtString port = PortName(i);
                    port.SetHandle(i);
                    list.Insert(port);
                    if (port.ReleaseObject() == 0)
                        port.__dtor();
                }
            }

            return list;
        }
    }
}
