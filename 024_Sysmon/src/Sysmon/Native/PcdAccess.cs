namespace Sysmon.Native
{
    using System.Text;
    using ValueSetExtensions;
    using Windows.Foundation.Collections;

    /// <summary>
    /// Reads and writes PCD values through Pcd. A request names the value by "Section" and "Id". A
    /// read answers "Value" as the "Type" asked for: String, UInt32, UInt16, Byte, or else "Size"
    /// raw bytes. A write takes "Value" as bytes, a string (written with its terminating zero) or a
    /// number.
    /// </summary>
    internal class PcdAccess : IPcdAccess
    {
        private const uint DefaultSize = 64;

        public void ReadPcdValue(ValueSet request, ValueSet response)
        {
            uint? section = request.GetUInt32Value("Section");
            uint? id = request.GetUInt32Value("Id");
            uint size = request.GetUInt32Value("Size") ?? DefaultSize;

            if (section == null || id == null)
            {
                response.SetStatus(StatusCode.ERROR_INVALID_ARGS);
                return;
            }

            switch (request.GetValue("Type", "Bytes"))
            {
                case "String":
                    response.SetValue("Value", Pcd.Read(section.Value, id.Value, size));
                    break;
                case "UInt32":
                    response.SetValue("Value", Pcd.ReadUInt32(section.Value, id.Value));
                    break;
                case "UInt16":
                    response.SetValue("Value", Pcd.ReadUInt16(section.Value, id.Value));
                    break;
                case "Byte":
                    response.SetValue("Value", Pcd.ReadByte(section.Value, id.Value));
                    break;
                default:
                    response.SetValue("Value", Pcd.ReadBytes(section.Value, id.Value, size));
                    break;
            }
            response.SetStatus(StatusCode.ERROR_SUCCESS);
        }

        public void WritePcdValue(ValueSet request, ValueSet response)
        {
            uint? section = request.GetUInt32Value("Section");
            uint? id = request.GetUInt32Value("Id");
            object value = request.GetValue<object>("Value", null);

            if (section == null || id == null || value == null)
            {
                response.SetStatus(StatusCode.ERROR_INVALID_ARGS);
                return;
            }

            byte[] bytes = value as byte[] ?? (value is string text ? Encoding.ASCII.GetBytes(text + "\0") : Pcd.RawSerialize(value));

            response.SetStatus(Pcd.WriteBytes(section.Value, id.Value, bytes, (uint)bytes.Length) ? StatusCode.ERROR_SUCCESS : StatusCode.ERROR_WRITE_FAILED);
        }

        public void Dispose()
        {
        }
    }
}
