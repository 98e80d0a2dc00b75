/*
 * Opens and closes a serial port through Win32 CreateFile and CloseHandle, keeping the handle as
 * an int in which 0 means closed. Open builds the device name with PortName, asks for exclusive
 * read and write access to an existing device, and turns the Win32 error into one of its own
 * messages. Static helpers check baud rates and port numbers. GetFreePorts lists port names for
 * numbers that GetPorts does not report.
 */
namespace GpsToolsNET
{
    partial class gtSerial : gtObject
    {
        public unsafe bool Open(short com_port)
        {
            if (m_err_num != 0)
                m_clear_err0();

            // An open port means success at once, even for a different com_port: Open(3) while
            // port 1 is open returns true, and port 1 stays in use.
            if (this.IsOpened())
                return true;
            
            gtString New_COM_Name = PortName(com_port, true);

            // Share mode 0 asks for exclusive access, so a port already held elsewhere fails with
            // access denied.
            m_port_handle = Module.CreateFile(New_COM_Name.TString(), GENERIC_READ | GENERIC_WRITE,
                    0, 0, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, 0);

            if (New_COM_Name != null && New_COM_Name.ReleaseObject() == 0)
                New_COM_Name.__dtor();

            if (m_port_handle == INVALID_HANDLE_VALUE)
            {
                int err;

                // A last error of 0 is replaced by the library's own code, so a failure is never
                // reported as code 0.
                if (Module.GetLastError() != 0)
                    err = Module.GetLastError();
                else
                    err = GTERR_COULD_NOT_OPEN_COM_PORT;


                // Set back to 0, not left at the -1 that CreateFile returned, so that IsOpened and
                // Close treat the port as closed.
                m_port_handle = 0;

                // Error 2 is reported as a port that does not exist and error 5 as a port in use.
                // Any other code keeps its own number and gets the general message.
                switch (err)
                {
                    case ERROR_FILE_NOT_FOUND:
                        m_set_err(ERROR_FILE_NOT_FOUND, Module.ERRMSG_COM_PORT_DOES_NOT_EXIST);
                        break;

                    case ERROR_ACCESS_DENIED:
                        m_set_err(ERROR_ACCESS_DENIED, Module.ERRMSG_COM_PORT_IN_USE);
                        break;

                    default:
                        m_set_err((short)err, Module.ERRMSG_COULD_NOT_OPEN_COM_PORT);
                        break;
                }

                return false;
            }
            else
                return true;
        }

        public override void Close()
        {
            if (m_err_num != 0)
                m_clear_err0();

            // A second call does nothing, because the handle is already 0.
            if (m_port_handle != 0)
            {
                Module.CloseHandle(m_port_handle);
                m_port_handle = 0;
            }
        }


        public bool IsOpened()
        {
            int success;

            if (m_port_handle == 0)
                success = 0;
            else
                success = 1;

            return (success != 0);
        }

        public static gtString PortName(int number)
        {
            return gtSerial.PortName(number, false);
        }

        public static bool ValidBaudRate(int baudrate)
        {
            /* Trap unsported baudrates */
            switch (baudrate)
            {
                // 0 is accepted along with the listed standard rates; any other value, such as
                // 250000, is rejected.
                case 0:
                case 110:
                case 300:
                case 600:
                case 1200:
                case 2400:
                case 4800:
                case 9600:
                case 14400:
                case 19200:
                case 38400:
                case 56000:
                case 57600:
                case 115200:
                case 128000:
                case 256000:
                    return true;

                default:
                    return false;
            }
        }

        public static bool ValidPort(int port)
        {
            int success;

            // Accepts 1 to 256 inclusive, so 0 and 257 both fail.
            if ((port <= 256) && (port >= 1))
                success = 1;
            else
                success = 0;

            return (success != 0);
        }


        public static gtLinkedList GetPorts()
        {
            return gtSerial.GetPorts(true);
        }

        public static gtLinkedList GetFreePorts(int iMaxPort)
        {
            int i;

            gtLinkedList Ports = GetPorts();

            gtObject item;
            gtLinkedList list = new gtLinkedList();

            // Runs from MIN_PORT to iMaxPort inclusive, so GetFreePorts() checks ports 1 to 32.
            for (i = MIN_PORT; i <= iMaxPort; i++)
            {
                item = Ports.GetByHandle(i);        // Get by port number
                if (item != null)
                {
                    // The found item is needed only as a test, so its reference is released
                    // straight away.
                    if (item.ReleaseObject() == 0)
                        item.__dtor();
                }
                else
                {
                    gtString SComName = PortName(i);
                    // The new name carries the port number as its handle, which is the same key
                    // used to look up Ports.
                    SComName.SetHandle(i);
                    list.Insert(SComName);

                    // Only this method's reference is dropped after the insert.
                    if (SComName != null && SComName.ReleaseObject() == 0)
                        SComName.__dtor();
                }
            }

            if (Ports != null && Ports.ReleaseObject() == 0)
                Ports.__dtor();

            return list;
        }

        public static gtLinkedList GetFreePorts()
        {
            return gtSerial.GetFreePorts(MAX_PORT);
        }




        /********************
		*** MEMBER FIELDS ***
		********************/

        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint OPEN_EXISTING = 3;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;
        private const int INVALID_HANDLE_VALUE = -1;
        private const int ERROR_FILE_NOT_FOUND = 2;
        private const int ERROR_ACCESS_DENIED = 5;
        private const int GTERR_COULD_NOT_OPEN_COM_PORT = 10007;
        private const int MIN_PORT = 1;
        private const int MAX_PORT = 32;

        /// <summary>
        /// 0 while closed; otherwise the handle from CreateFile.
        /// </summary>
        private int m_port_handle;
    }
}
