// Stand-in for OpenNETCF.Win32: the registry (Mono keeps it on disk), SystemTime and the time zones.
using System;
using System.Collections.Generic;

namespace OpenNETCF.Win32
{
	public static class Registry
	{
		public static readonly RegistryKey LocalMachine = new RegistryKey(Microsoft.Win32.Registry.LocalMachine);
	}

	public class RegistryKey
	{
		private readonly Microsoft.Win32.RegistryKey key;

		internal RegistryKey(Microsoft.Win32.RegistryKey key)
		{
			this.key = key;
		}

		// Mono's registry takes no leading backslash ("\comm\...").
		public RegistryKey OpenSubKey(string name, bool writable)
		{
			Microsoft.Win32.RegistryKey sub = key.OpenSubKey(name.TrimStart('\\'), writable);
			return sub == null ? null : new RegistryKey(sub);
		}

		public RegistryKey CreateSubKey(string name)
		{
			return new RegistryKey(key.CreateSubKey(name.TrimStart('\\')));
		}

		public void SetValue(string name, object value)
		{
			key.SetValue(name, value);
		}

		public void Close()
		{
			key.Close();
		}
	}

	/// <summary>A SYSTEMTIME: eight 16-bit fields, year to milliseconds.</summary>
	public class SystemTime
	{
		private DateTime time;

		public static SystemTime FromDateTime(DateTime dt)
		{
			SystemTime st = new SystemTime();
			st.time = dt;
			return st;
		}

		public byte[] ToByteArray()
		{
			ushort[] fields = { (ushort)time.Year, (ushort)time.Month, (ushort)time.DayOfWeek, (ushort)time.Day,
				(ushort)time.Hour, (ushort)time.Minute, (ushort)time.Second, (ushort)time.Millisecond };
			byte[] bytes = new byte[16];
			Buffer.BlockCopy(fields, 0, bytes, 0, 16);
			return bytes;
		}
	}

	public class TimeZoneInformation
	{
		public readonly TimeZoneInfo Zone;

		public TimeZoneInformation(TimeZoneInfo zone)
		{
			Zone = zone;
		}
	}

	/// <summary>The system's time zones, in the host's order.</summary>
	public class TimeZoneCollection : List<TimeZoneInformation>
	{
		public void Initialize()
		{
			Clear();
			foreach (TimeZoneInfo zone in TimeZoneInfo.GetSystemTimeZones())
				Add(new TimeZoneInformation(zone));
		}
	}
}
