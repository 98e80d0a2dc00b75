using System;
using Windows.Foundation.Collections;

namespace Sysmon.Native
{
    /// <summary>
    /// None of these calls return a value; each fills the response set. The interface is
    /// disposable, so callers must release it.
    /// </summary>
    internal interface IPlatformInfo : IDisposable
    {
        /// <summary>
        /// Gets the name of the platform being used on the device.
        /// </summary>
        void GetPlatformType(ValueSet request, ValueSet response);

        /// <summary>
        /// Gets the version of the platform being used on the device.
        /// </summary>
        void GetPlatformVersion(ValueSet request, ValueSet response);

        /// <summary>
        /// Gets the OEM info for the platform being used on the device.
        /// </summary>
        void GetOemInfo(ValueSet request, ValueSet response);
    }
}
