namespace Sysmon.Native
{
    using ValueSetExtensions;
    using Windows.Foundation.Collections;

    /// <summary>
    /// Reads SMBIOS values through Smbios. A request names the value by "Id" (see Smbios.smbioids)
    /// and gets "Value" as the "Type" asked for: String, UInt32, UInt16, Byte, or else "Size" raw
    /// bytes.
    /// </summary>
    internal class SmbiosAccess : ISmbiosAccess
    {
        private const uint DefaultSize = 64;

        public void ReadSmbiosValue(ValueSet request, ValueSet response)
        {
            uint? id = request.GetUInt32Value("Id");
            uint size = request.GetUInt32Value("Size") ?? DefaultSize;

            if (id == null)
            {
                response.SetStatus(StatusCode.ERROR_INVALID_ARGS);
                return;
            }

            switch (request.GetValue("Type", "Bytes"))
            {
                case "String":
                    response.SetValue("Value", Smbios.Read(id.Value, size));
                    break;
                case "UInt32":
                    response.SetValue("Value", Smbios.ReadUInt32(id.Value));
                    break;
                case "UInt16":
                    response.SetValue("Value", Smbios.ReadUInt16(id.Value));
                    break;
                case "Byte":
                    response.SetValue("Value", Smbios.ReadByte(id.Value));
                    break;
                default:
                    response.SetValue("Value", Smbios.ReadBytes(id.Value, size));
                    break;
            }
            response.SetStatus(StatusCode.ERROR_SUCCESS);
        }

        public void Dispose()
        {
        }
    }
}
