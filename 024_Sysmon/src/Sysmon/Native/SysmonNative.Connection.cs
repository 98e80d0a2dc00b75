namespace Sysmon.Native
{
    internal partial class SysmonNative
    {
        /// <summary>
        /// Drops the connection to the app service, with the handlers on it, if there is one.
        /// </summary>
        private static void DisposeConnection()
        {
            var oldConnection = connection;
            connection = null;

            if (oldConnection != null)
            {
                oldConnection.RequestReceived -= Connection_RequestReceived;
                oldConnection.ServiceClosed -= Connection_ServiceClosed;
                oldConnection.Dispose();
            }
        }
    }
}
