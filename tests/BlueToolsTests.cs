using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Privitix.BlueTools;
using Privitix.BlueTools.SDP;
using Xunit;

namespace Tests;

// The stand-in radio (stubs/native/BlueTools) sees the devices this settings file names; the GPS
// mouse's serial port is a socket that the test answers, and local services listen from ListenBase.
public class BlueToolsRadio : IDisposable
{
	/// <summary>
	/// Port 0 lets the system pick a free port. The settings file then gives that port to the GPS
	/// mouse's serial-port service, so connecting to that service reaches this listener.
	/// </summary>
	public readonly TcpListener Peer = new TcpListener(IPAddress.Loopback, 0);
	public readonly int ListenBase;
	public readonly Network Network;

	public BlueToolsRadio()
	{
		// xunit loads a shadow copy of the assemblies, away from the native stand-ins beside them.
		string shadow = Path.GetDirectoryName(typeof(Manager).Assembly.Location);
		foreach (string lib in new[] { "libBlueTools.so", "liboleaut32.so" })
			if (!File.Exists(Path.Combine(shadow, lib)))
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, lib), Path.Combine(shadow, lib));
		Peer.Start();
		var free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		// The free port is handed back and reused as ListenBase + 3, the port for channel 3 that
		// AdvertisedServiceAcceptsAClient advertises on. For example, a free port of 40003 gives a
		// ListenBase of 40000.
		ListenBase = ((IPEndPoint)free.LocalEndpoint).Port - 3;
		free.Stop();
		string path = Path.Combine(Path.GetTempPath(), "BlueToolsTests.cfg");
		File.WriteAllText(path, "device 00:0A:3A:11:22:33 0x1F00 0000 GPS Mouse\nservice 1 0x1101 " + ((IPEndPoint)Peer.LocalEndpoint).Port
			+ " Serial Port\ndevice 00:1B:44:55:66:77 0x020C - Phone\nservice 2 0x1105 1 OBEX Push\nservice 3 0x1103 1 Dial-up\nlisten " + ListenBase + "\n");
		// This is set before the first GetManager call on the next line.
		Environment.SetEnvironmentVariable("BLUETOOLS_CONFIG", path);
		Network = Manager.GetManager().Networks[0];
	}

	public void Dispose()
	{
		Manager.GetManager().Dispose();
		Peer.Stop();
	}
}

// One radio for every class that uses it: disposing the Manager ends the stack for the process.
[CollectionDefinition("BlueTools radio")]
public class BlueToolsRadioCollection : ICollectionFixture<BlueToolsRadio> { }

[Collection("BlueTools radio")]
public class BlueToolsTests
{
	readonly BlueToolsRadio radio;
	public BlueToolsTests(BlueToolsRadio radio) { this.radio = radio; }

	[Fact]
	public void DiscoversDevicesAndGpsReceivers()
	{
		// The names come back in the order the settings file lists the devices.
		Assert.Equal(new[] { "GPS Mouse", "Phone" }, Array.ConvertAll(radio.Network.DiscoverDevices(), d => d.Name));
		Device gps = Assert.Single(radio.Network.FindGpsReceivers());
		Assert.Equal("00:0A:3A:11:22:33", gps.Address.ToString());
		Assert.Equal(DeviceClass.Phone, Assert.Single(radio.Network.DiscoverDevices(DeviceClass.Phone)).MajorDevice);

		var done = new ManualResetEvent(false);
		Device[] found = null;
		// The handler is attached before discovery starts, so a completion that fires at once is
		// not missed.
		radio.Network.DeviceDiscoveryCompleted += (s, e) => { found = (Device[])((DiscoveryEventArgs)e).Discovery; done.Set(); };
		radio.Network.DiscoverDevicesAsync();
		Assert.True(done.WaitOne(5000));
		Assert.Equal(2, found.Length);

		// A network dropped after its discovery, as BluetoothDevices drops each one, is let go.
		WeakReference dropped = DiscoveredWith();
		// If the manager still held the dropped network, IsAlive would stay true after this full
		// collection and finalizer pass.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		Assert.False(dropped.IsAlive);
	}

	/// <summary>
	/// NoInlining keeps the network in this method's own frame, so no slot of the calling test
	/// still refers to it when the collection runs.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	static WeakReference DiscoveredWith()
	{
		Network network = Manager.GetManager().Networks[0];
		network.DiscoverDevices();
		return new WeakReference(network);
	}

	[Fact]
	public void BondsListsServicesAndExchangesBytes()
	{
		var gps = (RemoteDevice)radio.Network.FindGpsReceivers()[0];
		gps.Bond("0000");
		Assert.True(gps.Bonded);
		Service[] services = radio.Network.ConnectDevice(new Address("00:1B:44:55:66:77"), "Phone").DiscoverServices(ServiceType.PublicBrowseGroup);
		// Sorting makes the check independent of the order in which discovery returns the
		// services.
		Array.Sort(services);
		Assert.Equal(new[] { "Dial-up", "OBEX Push" }, Array.ConvertAll(services, s => s.Name));

		Stream stream = gps.ConnectService(1, "Serial Port").Stream;
		stream.Write(Encoding.ASCII.GetBytes("hi"), 0, 2);
		// ConnectService already connected to Peer's port. That connection waits in the listener's
		// backlog until this accept, and the "hi" written before it is read here.
		NetworkStream peer = radio.Peer.AcceptTcpClient().GetStream();
		var buffer = new byte[8];
		Assert.Equal(2, peer.Read(buffer, 0, 8));
		peer.Write(Encoding.ASCII.GetBytes("ok"), 0, 2);
		// The reply is read through BeginRead/EndRead rather than Read.
		Assert.Equal(2, stream.EndRead(stream.BeginRead(buffer, 0, 8, null, null)));
		Assert.Equal("ok", Encoding.ASCII.GetString(buffer, 0, 2));
		stream.Close();
		Assert.Throws<ObjectDisposedException>(() => stream.Read(buffer, 0, 1));
	}

	[Fact]
	public void SdpRecordIsBuiltAndReadBack()
	{
		var service = new LocalService(new ServiceType(new Guid("12345678-1234-1234-1234-123456789abc")), "Chat", null);
		ServiceRecord record = service.ServiceRecord;
		// Unsigned values read back widened to uint: ushort 7 gives 7u and byte 3 gives 3u, while
		// the int -5 stays signed.
		record.Attributes[0x200] = (ushort)7;
		record.Attributes[0x201] = new object[] { "a", -5, (byte)3 };
		Assert.Equal(7u, record[0x200]);
		Assert.Equal(new object[] { "a", -5, 3u }, (object[])record[0x201]);
		Assert.Equal("Chat", record[0x100]);
		Assert.Throws<SdpException>(() => record.Attributes[0x202] = 1.5f);

		// The 32-bit UUID is added and the 128-bit class UUID is removed. The one entry left
		// expands over the Bluetooth base UUID to 12345678-0000-1000-8000-00805f9b34fb.
		service.ServiceClassIDList.Add(0x12345678u);
		service.ServiceClassIDList.Remove(new ServiceType(new Guid("12345678-1234-1234-1234-123456789abc")));
		Assert.Equal(new Guid("12345678-0000-1000-8000-00805f9b34fb"), Assert.Single(record.ServiceClassIDList).GUID);
	}

	[Fact]
	public void AdvertisedServiceAcceptsAClient()
	{
		var service = new LocalService(new ServiceType(Guid.NewGuid()), "Chat", "talk");
		var connected = new ManualResetEvent(false);
		Session session = null;
		service.ClientConnected += (s, e) => { session = ((ConnectionEventArgs)e).Session; connected.Set(); };
		// With ListenBase from the fixture, channel 3 listens on ListenBase + 3.
		radio.Network.Server.Advertise(service, 3);
		new TcpClient("127.0.0.1", radio.ListenBase + 3).GetStream().Write(new byte[] { 42 }, 0, 1);
		Assert.True(connected.WaitOne(5000));
		Assert.Equal(42, session.Stream.ReadByte());
		Assert.Equal("Chat", session.LocalService.Name);
	}

	[Fact]
	public void StackErrorsBecomeExceptions()
	{
		// An address of three octets is rejected with the stack's format error code.
		Assert.Equal(ErrorCode.AddressFormatException, Assert.Throws<BlueToolsException>(() => new Address("00:0A:3A")).ErrorCode);
		Assert.Equal(ErrorCode.InvalidLicense, Assert.Throws<BlueToolsException>(() => new License().LicenseKey = "any key").ErrorCode);
	}
}
