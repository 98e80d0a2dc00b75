using System;
using Windows.Foundation.Collections;

namespace Sysmon.Native
{
    /// <summary>
    /// Results, including failure status, come back in the response set. Callers own disposal.
    /// </summary>
    internal interface ISmbiosAccess : IDisposable
    {
        /// <summary>
        /// Reads a SMBIOS value by address on the device.
        /// </summary>
        /// <param name="request">The request ValueSet passed into the service.</param>
        /// <param name="response">The response ValueSet for this request.</param>
        void ReadSmbiosValue(ValueSet request, ValueSet response);
    }
}
