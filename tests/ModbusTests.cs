/*
 * Checks the device's Modbus TCP answers and its network settings on one device built once for the
 * class. Requests are framed by Ask and either passed straight to ModbusTcpAnswer or sent over
 * loopback sockets to an EthernetClass listener, and the answers are compared byte for byte, MBAP
 * header included. Dispose runs after every test and removes the registry tree that the network
 * setters write.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using SELVETIX;
using SELVETIX.Variables;
using Xunit;

public class ModbusTests : IDisposable
{
	/// <summary>
	/// Static, so every test in the class shares this device and whatever earlier tests set on it.
	/// </summary>
	static readonly DeviceVariables Dev = NewDevice();

	static DeviceVariables NewDevice()
	{
		Recorder.Window();
		DeviceVariables d = new DeviceVariables(), keep = MainForm.MForm.Device;
		MainForm.MForm.Device = d;	// PenClass takes MForm.Device when made
		d.EventObject = new DPenClass(d);
		d.AddPen("need").tValue = 2.5;
		// Puts the previous device back so code outside this class keeps seeing it.
		MainForm.MForm.Device = keep;
		return d;
	}

	// the adapter keys the stand-in made
	public void Dispose()
	{
		Registry.LocalMachine.DeleteSubKeyTree("comm", false);
	}

	// request with the TCP header of transaction 7 and unit id 1
	static byte[] Ask(params byte[] pdu)
	{
		byte[] q = new byte[7 + pdu.Length];
		// The MBAP length counts the unit id and the PDU: Ask(4, 0x05, 0x10, 0, 4) gives 12 bytes
		// with length 6.
		q[1] = 7; q[5] = (byte)(1 + pdu.Length); q[6] = 1;
		pdu.CopyTo(q, 7);
		return q;
	}

	[Fact]
	public void AnswerKeepsTheMbapHeaderWithItsOwnLength()
	{
		// Reading 4 registers answers 8 data bytes, so the length is 11: unit id, function, byte
		// count and 8.
		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 11, 1, 4 }, Dev.ModbusTcpAnswer(Ask(4, 0x05, 0x10, 0, 4)).Take(8));
	}

	[Fact]
	public void WritesOnlyTheComSpeed()
	{
		Environment.SetEnvironmentVariable("SELVETIX_COM1", "/dev/null");
		Dev.oCOM = new COM_port();
		Assert.True(Dev.oCOM.Open("COM1:", 9600, 0));
		Environment.SetEnvironmentVariable("SELVETIX_COM1", null);

		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 6, 1, 0x10, 0x04, 0x09, 0, 1 }, Dev.ModbusTcpAnswer(Ask(0x10, 0x04, 0x09, 0, 1, 2, 0, 8)));
		Assert.Equal(7, Dev.OutCOM_BaudRate);
		// Exception replies set the high bit of the function, so 6 becomes 0x86. Modbus code 3 is
		// an illegal value and, on the next line, code 2 at 0x0400 is an illegal address.
		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 3, 1, 0x86, 3 }, Dev.ModbusTcpAnswer(Ask(6, 0x04, 0x09, 0, 11)));
		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 3, 1, 0x86, 2 }, Dev.ModbusTcpAnswer(Ask(6, 0x04, 0x00, 0, 1)));
	}

	[Fact]
	public void BadFunctionGetsException()
	{
		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 3, 1, 0x81, 1 }, Dev.ModbusTcpAnswer(Ask(1, 0, 0, 0, 1)));
	}

	[Fact]
	public void ServesClientsOnLoopbackAndIgnoresOtherUnits()
	{
		EthernetClass net = new EthernetClass(Dev) { Port = 50502, EnableLOG = true };
		net.StartNewTcpListener();
		Thread.Sleep(300);
		byte[] q = Ask(4, 0x04, 0x00, 0, 1), r = new byte[11];
		using (TcpClient a = new TcpClient("127.0.0.1", 50502), b = new TcpClient("127.0.0.1", 50502))
		{
			q[6] = 9;
			a.GetStream().Write(q, 0, 12);
			q[6] = 1;
			b.GetStream().Write(q, 0, 12);
			// Unit 9 from client a gets no reply at all, while b on the same listener is still
			// answered.
			Assert.Equal(11, b.GetStream().Read(r, 0, 11));
			Thread.Sleep(200);
			Assert.Equal(0, a.Available);
			a.GetStream().Write(q, 0, 12);
			Assert.Equal(11, a.GetStream().Read(r, 0, 11));
			Assert.Equal(46, r[10]);
		}
		net.StopTcpListener();
		Assert.Contains("Получено: 0 7 0 0 0 6 9 4 4 0 0 1 ", net.LOG.ToArray());
	}

	// the Ethernet panel's rows write the adapter's key, which the device binds with
	[Fact]
	public void EthernetRowsWriteTheAdapterKey()
	{
		Dev.Set_IPaddress("10.1.2.3");
		Dev.Set_SubnetMask("255.255.0.0");
		Dev.Set_Gateway("10.1.0.1");
		string key = @"comm\" + Dev.NetAdapter.AdapterName + @"\Parms\Tcpip";
		Assert.Equal(new object[] { 0, "10.1.2.3", "255.255.0.0", "10.1.0.1" }, new[] { "EnableDHCP", "IpAddress", "SubnetMask", "DefaultGateway" }.Select(n => Registry.LocalMachine.OpenSubKey(key).GetValue(n)));
		Dev.Set_DHCPenable(1);
		Assert.Equal(1, Registry.LocalMachine.OpenSubKey(key).GetValue("EnableDHCP"));
	}
}
