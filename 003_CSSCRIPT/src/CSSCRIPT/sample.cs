// Sample script for CSSCRIPT: converts an IP address (the /params value, default 192.168.1.200)
// and a text to the PanelView's pcditem hex form and back, and shows the device's memory.
//css_reference System.Xml;
//css_compiled true;
using System;

class Sample
{
    static void Main()
    {
        string ip = TorderiaSystem.CommandLine == "" ? "192.168.1.200" : TorderiaSystem.CommandLine;
        string hex = PcdDataConverter.ToPCDStringFromIP(ip, 4);
        Console.WriteLine("IP " + ip + " = " + hex + " = " + PcdDataConverter.ToIPAddressString(hex));
        string text = PcdDataConverter.ToPCDString("PV", 8);
        Console.WriteLine("Text PV = " + text + " = " + PcdDataConverter.ToString(text.Substring(0, 4)));
        Console.WriteLine(PcdDataConverter.UpdateXmlStringItem("<pcditem id=\"7\" size=\"4\">00000000</pcditem>", 7, 4, "00000000", hex));
        Console.WriteLine("Int32 " + PcdDataConverter.ToInt32(hex) + ", Int8 " + PcdDataConverter.ToInt8(hex));
        Console.WriteLine("Memory load " + TorderiaSystem.MemoryLoad + "% of " + TorderiaSystem.PhysicalMemoryTotal + " MB");
    }
}
