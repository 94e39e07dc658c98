// Stand-in for OpenNETCF.Net: the host's network adapters (System.Net.NetworkInformation), set as the registry says.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace OpenNETCF.Net
{
	public static class Networking
	{
		/// <summary>The adapters that are up, loopback left out; the loopback alone when the host has no other (the device always has its adapter).</summary>
		public static AdapterCollection GetAdapters()
		{
			AdapterCollection adapters = new AdapterCollection();
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
				if (ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
					adapters.Add(new Adapter(ni));
			if (adapters.Count == 0)
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
					if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
						adapters.Add(new Adapter(ni));
			return adapters;
		}
	}

	public class AdapterCollection : List<Adapter>
	{
	}

	public class Adapter
	{
		public readonly string Name;
		public readonly byte[] MacAddress;
		public readonly bool DhcpEnabled;
		public readonly string CurrentIpAddress = "0.0.0.0";
		public readonly string CurrentSubnetMask = "0.0.0.0";
		public readonly string Gateway = "0.0.0.0";

		internal Adapter(NetworkInterface ni)
		{
			IPInterfaceProperties ip = ni.GetIPProperties();
			Name = ni.Name;
			MacAddress = ni.GetPhysicalAddress().GetAddressBytes();
			if (MacAddress.Length < 6) MacAddress = new byte[6];
			DhcpEnabled = ip.GetIPv4Properties().IsDhcpEnabled;
			foreach (UnicastIPAddressInformation a in ip.UnicastAddresses)
				if (a.Address.AddressFamily == AddressFamily.InterNetwork)
				{
					CurrentIpAddress = a.Address.ToString();
					CurrentSubnetMask = a.IPv4Mask.ToString();
					break;
				}
			foreach (GatewayIPAddressInformation g in ip.GatewayAddresses)
				if (g.Address.AddressFamily == AddressFamily.InterNetwork)
				{
					Gateway = g.Address.ToString();
					break;
				}
			// The device keeps the adapter's settings under HKLM\Comm\<name>\Parms\Tcpip and binds with them.
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("comm\\" + Name + "\\Parms\\Tcpip"))
			{
				DhcpEnabled = Convert.ToInt32(key.GetValue("EnableDHCP", DhcpEnabled ? 1 : 0)) != 0;
				if (!DhcpEnabled)
				{
					CurrentIpAddress = (string)key.GetValue("IpAddress", CurrentIpAddress);
					CurrentSubnetMask = (string)key.GetValue("SubnetMask", CurrentSubnetMask);
					Gateway = (string)key.GetValue("DefaultGateway", Gateway);
				}
			}
		}
	}

	public class AdapterException : Exception
	{
		public readonly uint ErrorCode;

		public AdapterException(uint errorCode, string message) : base(message)
		{
			ErrorCode = errorCode;
		}
	}
}
