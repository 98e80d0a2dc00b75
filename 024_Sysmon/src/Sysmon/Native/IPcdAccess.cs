using System;
using Windows.Foundation.Collections;

namespace Sysmon.Native
{
    /// <summary>
    /// Both calls take the request exactly as the service received it and put their outcome, status
    /// included, into the response set. Dispose once done.
    /// </summary>
    internal interface IPcdAccess : IDisposable
    {
        /// <summary>
        /// Reads a password protected configuration setting.
        /// </summary>
        /// <param name="request">The request ValueSet passed into the service.</param>
        /// <param name="response">The response ValueSet for this request.</param>
        void ReadPcdValue(ValueSet request, ValueSet response);

        /// <summary>
        /// Writes a value to a password protected configuration setting.
        /// </summary>
        /// <param name="request">The request ValueSet passed into the service.</param>
        /// <param name="response">The response ValueSet for this request.</param>
        void WritePcdValue(ValueSet request, ValueSet response);
    }
}
