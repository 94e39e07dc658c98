using System;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using SELVETIX;
using SELVETIX.Variables;
using Xunit;

public class ModbusTests : IDisposable
{
	static readonly DeviceVariables Dev = NewDevice();

	static DeviceVariables NewDevice()
	{
		Recorder.Window();
		DeviceVariables d = new DeviceVariables();
		MainForm.MForm.Device = d;
		d.EventObject = new DPenClass(d);
		d.AddPen("need").tValue = 2.5;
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
		q[1] = 7; q[5] = (byte)(1 + pdu.Length); q[6] = 1;
		pdu.CopyTo(q, 7);
		return q;
	}

	[Fact]
	public void ReadsTypeAndPenValueAsFloat()
	{
		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 11, 1, 4, 8, 0x40, 0x20, 0, 0, 0, 0, 0, 0 }, Dev.ModbusTcpAnswer(Ask(4, 0x05, 0x10, 0, 4)));
		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 5, 1, 3, 2, 0, 46 }, Dev.ModbusTcpAnswer(Ask(3, 0x04, 0x00, 0, 1)));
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
		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 3, 1, 0x86, 3 }, Dev.ModbusTcpAnswer(Ask(6, 0x04, 0x09, 0, 11)));
		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 3, 1, 0x86, 2 }, Dev.ModbusTcpAnswer(Ask(6, 0x04, 0x00, 0, 1)));
	}

	[Fact]
	public void BadFunctionOrAddressGetsException()
	{
		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 3, 1, 0x81, 1 }, Dev.ModbusTcpAnswer(Ask(1, 0, 0, 0, 1)));
		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 3, 1, 0x84, 2 }, Dev.ModbusTcpAnswer(Ask(4, 0x05, 0x12, 0, 4)));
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

	[Fact]
	public void AdapterTakesTheRegistrySettings()
	{
		EthernetClass net = Dev.NetAdapter;
		net.setAdapterSettings("10.1.2.3", "255.255.0.0", "10.1.0.1");
		net.IP_adress = net.Gateway = "";
		Assert.True(net.RefreshAdapterSettings());
		Assert.Equal(new object[] { (byte)0, "10.1.2.3", "255.255.0.0", "10.1.0.1" }, new object[] { net.DHCPenable, net.IP_adress, net.Subnet_mask, net.Gateway });
		net.setEnableDHCP(1, true);
		net.RefreshAdapterSettings();
		Assert.NotEqual("10.1.2.3", net.IP_adress);
	}
}
