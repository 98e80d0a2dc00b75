using System;
using System.Text;
using System.Net;

namespace CSSCRIPT
{
    public class PcdDataConverter
    {
        /// <summary>
        /// Only an exact text match of the whole element is replaced, including attribute order,
        /// double quotes and single spaces. Every occurrence changes, and with no match sText comes
        /// back unchanged.
        /// </summary>
        public string UpdateXmlStringItem(string sText, int uiId, int uiSize, string sFromText, string sToText)
        {
            string fromElement = "<pcditem id=" + '"' + uiId.ToString() + '"' + " size=" + '"' + uiSize.ToString() + '"' + ">" + sFromText + "</pcditem>";

            string toElement = "<pcditem id=" + '"' + uiId.ToString() + '"' + " size=" + '"' + uiSize.ToString() + '"' + ">" + sToText + "</pcditem>";

            return sText.Replace(fromElement, toElement);
        }


        /// <summary>
        /// iSize counts hex characters, not bytes, and only pads: "AB" with iSize 8 gives
        /// "41420000". Longer output is never cut. Non-ASCII characters encode as '?' (3F).
        /// </summary>
        public string ToPCDString(string sText, int iSize)
        {
            System.Text.Encoding enc = System.Text.Encoding.ASCII;
            byte[] bText = enc.GetBytes(sText);
            string str = "";
            foreach (byte b in bText)
            {
                str = str + String.Format("{0:X2}", b);
            }
            while (str.Length < iSize)
            {
                str = str + "00";
            }
            return str;
        }
        public string ToPCDStringFromIP(string sText, int iSize)
        {

            Int64 IntVar = System.BitConverter.ToUInt32(System.Net.IPAddress.Parse(sText).GetAddressBytes(), 0);
            return String.Format("{0:X" + (iSize * 2) + "}", IntVar);
        }
        public string ToPCDString(byte bVal)
        {
            return String.Format("{0:X2}", bVal);
        }

        /// <summary>
        /// Needs an even-length hex string, and each pair becomes one character: "4142" gives "AB".
        /// </summary>
        public string ToString(string sText)
        {
            string outText = "";
            for (int i = 0; i < sText.Length; i = i + 2)
            {
                outText = outText + (char)Convert.ToInt32(sText.Substring(i, 2), 16);
            }
            return outText;
        }
        /// <summary>
        /// Needs at least 8 hex characters. Pairs become bytes in string order and are read in
        /// machine byte order, so on x86 "0A000001" gives 16777226 (0x0100000A). Only the first
        /// four bytes are used.
        /// </summary>
        public Int32 ToInt32(string sText)
        {
            Int32 iRetValue = 0;
            int i = 0;
            byte[] tempArray = new byte[sText.Length / 2];
            for (int x = 0; x < sText.Length; x = x + 2)
            {
                tempArray[i++] = (byte)Convert.ToUInt32(sText.Substring(x, 2), 16);
            }
            iRetValue = BitConverter.ToInt32(tempArray, 0);
            return iRetValue;
        }
        /// <summary>
        /// Reads only the first two hex characters, giving 0 to 255.
        /// </summary>
        public Int32 ToInt8(string sText)
        {
            Int32 iRetValue = 0;
            byte[] tempArray = new byte[1];
            tempArray[0] = (byte)Convert.ToUInt32(sText.Substring(0, 2), 16);
            iRetValue = tempArray[0];
            return iRetValue;
        }
        public string ToIPAddressString(string sText)
        {
            Int32 iRetValue = 0;
            int i = 4;
            byte[] tempArray = new byte[sText.Length / 2];
            for (int x = 0; x < sText.Length; x = x + 2)
            {
                tempArray[--i] = (byte)Convert.ToUInt32(sText.Substring(x, 2), 16);
            }
            iRetValue = BitConverter.ToInt32(tempArray, 0);
            IPAddress x1 = new IPAddress((uint)iRetValue);
            return x1.ToString();
        }
    }
}
