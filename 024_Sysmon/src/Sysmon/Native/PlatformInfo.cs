namespace Sysmon.Native
{
    using System;
    using Microsoft.Win32;
    using ValueSetExtensions;
    using Windows.Foundation.Collections;

    /// <summary>
    /// Answers with the operating system's platform and version, and the OEM information that
    /// Windows keeps in the registry ("Manufacturer", "Model").
    /// </summary>
    internal class PlatformInfo : IPlatformInfo
    {
        private const string OemInformationKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation";

        public void GetPlatformType(ValueSet request, ValueSet response)
        {
            response.SetValue("PlatformType", Environment.OSVersion.Platform.ToString());
            response.SetStatus(StatusCode.ERROR_SUCCESS);
        }

        public void GetPlatformVersion(ValueSet request, ValueSet response)
        {
            response.SetValue("PlatformVersion", Environment.OSVersion.Version.ToString());
            response.SetStatus(StatusCode.ERROR_SUCCESS);
        }

        public void GetOemInfo(ValueSet request, ValueSet response)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(OemInformationKey))
            {
                if (key == null)
                {
                    response.SetStatus(StatusCode.ERROR_READ_FAILED);
                    return;
                }

                response.SetValue("Manufacturer", Convert.ToString(key.GetValue("Manufacturer", "")));
                response.SetValue("Model", Convert.ToString(key.GetValue("Model", "")));
                response.SetStatus(StatusCode.ERROR_SUCCESS);
            }
        }

        public void Dispose()
        {
        }
    }
}
