/*
 * Tests DeviceManagement against a fake board. Each test instance makes a unique temporary folder
 * with a MON0 subfolder and names it in the WINCE_DEVICE environment variable; Dispose clears the
 * variable and deletes the folder. Chain builds chain-table bytes, which the tests write as
 * MON0/runtime.chain or MON0/factory.chain, and the tests compare the decoded entries with the
 * values Chain put in. The board id test writes bootargs.txt and processor.txt at the folder's top
 * level between reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BELDATEC.WindowsCE;
using Xunit;

namespace Tests
{
    // Drives the library through the stand-in board of stubs/OpenNETCF: a folder named by WINCE_DEVICE.
    public class BeldatecWindowsCETests : IDisposable
    {
        readonly string device = Path.Combine(Path.GetTempPath(), "wince-" + Guid.NewGuid().ToString("N"));

        public BeldatecWindowsCETests()
        {
            Directory.CreateDirectory(Path.Combine(device, "MON0"));
            Environment.SetEnvironmentVariable("WINCE_DEVICE", device);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WINCE_DEVICE", null);
            Directory.Delete(device, true);
        }

        // A chain table as the SYSMON driver returns it: a 4-byte count, then 656-byte entries.
        static byte[] Chain(params string[] names)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                // For entry i the address is 0x80000000 + i * 0x100000 and the size is 0x1000 * (i
                // + 1). So entry 1 gets 0x80100000 and 0x2000, as the first test expects.
                w.Write(0x80000000u + (uint)i * 0x100000); w.Write(0x1000u * (uint)(i + 1)); w.Write(0x8000u);
                w.Write((ushort)i); w.Write((ushort)1); w.Write(0u);
                w.Write(Encoding.ASCII.GetBytes(names[i].PadRight(64, '\0')));
                // The third of these values is 1200 + i, which the first test reads back as usBld
                // 1201 for entry 1.
                w.Write((ushort)6); w.Write((ushort)0); w.Write((ushort)(1200 + i)); w.Write((ushort)3);
                // The fields above take 92 bytes, and 564 zero bytes bring each entry to 656.
                w.Write(new byte[564]);
            }
            return stream.ToArray();
        }

        [Fact]
        public void ChainsDecodeIntoEntries()
        {
            byte[] runtime = Chain("EBOOT.bin", "NK.bin");
            File.WriteAllBytes(Path.Combine(device, "MON0", "runtime.chain"), runtime);
            File.WriteAllBytes(Path.Combine(device, "MON0", "factory.chain"), Chain("XLDR.bin"));

            var entries = DeviceManagement.GetRuntimeChainInfo();
            Assert.Equal(2, entries.Length);
            Assert.Equal(0x80100000u, entries[1].dwAddress);
            Assert.Equal(0x2000u, entries[1].dwSize);
            Assert.Equal("NK.bin", Encoding.ASCII.GetString(entries[1].szBINName).TrimEnd('\0'));
            Assert.Equal(1201, entries[1].usBld);
            // Only as many bytes as were written are compared, against the start of the byte form.
            Assert.Equal(runtime, DeviceManagement.GetRuntimeChainInfoBytes().Take(runtime.Length));

            var factory = DeviceManagement.GetFactoryChainInfo();
            Assert.Equal("XLDR.bin", Encoding.ASCII.GetString(Assert.Single(factory).szBINName).TrimEnd('\0'));
        }

        [Fact]
        public void AFailedDriverReadGivesNoEntries()
        {
            // The fresh folder holds no factory.chain, so the read fails and an empty array comes
            // back.
            Assert.Empty(DeviceManagement.GetFactoryChainInfo());
        }

        [Fact]
        public void BoardIdIsReadUnderTheProcessorsArgumentNumber()
        {
            Assert.Equal(0u, DeviceManagement.GetLogBrdID());
            File.WriteAllText(Path.Combine(device, "bootargs.txt"), "132 07 00 00 00\n60 09 00 00 00\n");
            // With no processor.txt, the id comes from the line whose first number is 132. Once
            // processor.txt names Intel, it comes from the line led by 60.
            Assert.Equal(7u, DeviceManagement.GetLogBrdID());
            File.WriteAllText(Path.Combine(device, "processor.txt"), "Intel");
            Assert.Equal(9u, DeviceManagement.GetLogBrdID());
        }
    }
}
