// Stand-in for OpenNETCF's serial library: port "COMn:" is the device path in environment variable SELVETIX_COMn (unset or empty: the port does not open).
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace OpenNETCF.IO.Serial
{
	/// <summary>
	/// Serial port over a FileStream (works on a pseudo-terminal too). A device, once opened, stays
	/// open for the life of the process; Close only detaches the port, so reopening loses no partner.
	/// Modem lines are read with ioctl; a device that has none reads them as held.
	/// </summary>
	public class Port
	{
		static Hashtable Devices = new Hashtable();
		string PortName;
		Device Dev;

		/// <summary>Raised on the device's event thread when bytes arrive.</summary>
		public event EventHandler DataReceived;
		/// <summary>Raised on the device's event thread when DSR or CTS changes.</summary>
		public event EventHandler SignalsChanged;

		public Port(string PortName)
		{
			this.PortName = PortName;
		}

		public bool Open()
		{
			string path = Environment.GetEnvironmentVariable("SELVETIX_" + PortName.TrimEnd(':'));
			if (path == null || path == "") return false;
			try
			{
				lock (Devices)
				{
					if (Devices[path] == null) Devices[path] = new Device(path);
					Dev = (Device)Devices[path];
				}
				lock (Dev)
				{
					Dev.Count = 0;
					Dev.Owner = this;
				}
				return true;
			}
			catch
			{
				Dev = null;
				return false;
			}
		}

		/// <summary>
		/// Takes the line's speed, parity and stop bits; false when the port is not open. A pseudo-terminal
		/// has no line speed, so they are only kept.
		/// </summary>
		public bool SetLine(int BaudRate, byte Parity, byte StopBits)
		{
			if (Dev == null) return false;
			LineSettings = new int[] { BaudRate, Parity, StopBits };
			return true;
		}
		int[] LineSettings;

		public void Close()
		{
			if (Dev == null) return;
			lock (Dev)
				if (Dev.Owner == this) Dev.Owner = null;
			Dev = null;
		}

		public void Write(byte[] Data, int Count)
		{
			Dev.Output.Write(Data, 0, Count);
			Dev.Output.Flush();
		}

		/// <summary>
		/// Takes up to Count received bytes; waits at most Timeout ms for the first. Returns 0 on timeout.
		/// </summary>
		public int Read(byte[] Buf, int Offset, int Count, int Timeout)
		{
			Device d = Dev;
			if (d == null) return 0;
			int end = Environment.TickCount + Timeout;
			lock (d)
			{
				while (d.Count == 0)
				{
					int left = end - Environment.TickCount;
					if (left <= 0 || !Monitor.Wait(d, left)) return 0;
				}
				int n = Math.Min(Count, d.Count);
				Array.Copy(d.Buf, 0, Buf, Offset, n);
				Array.Copy(d.Buf, n, d.Buf, 0, d.Count - n);
				d.Count -= n;
				return n;
			}
		}

		public void Purge()
		{
			Device d = Dev;
			if (d != null) lock (d) d.Count = 0;
		}

		public bool DSR { get { return Line(TIOCM_DSR); } }
		public bool CTS { get { return Line(TIOCM_CTS); } }

		public bool DTR
		{
			set
			{
				int bits = TIOCM_DTR;
				if (Dev != null) ioctl(Dev.Fd, new UIntPtr(value ? TIOCMBIS : TIOCMBIC), ref bits);
			}
		}

		const uint TIOCMGET = 0x5415, TIOCMBIS = 0x5416, TIOCMBIC = 0x5417;
		const int TIOCM_DTR = 0x002, TIOCM_CTS = 0x020, TIOCM_DSR = 0x100;

		[DllImport("libc")]
		static extern int ioctl(int fd, UIntPtr request, ref int arg);

		bool Line(int Mask)
		{
			int bits = 0;
			if (Dev == null || ioctl(Dev.Fd, new UIntPtr(TIOCMGET), ref bits) != 0) return true;
			return (bits & Mask) != 0;
		}

		class Device
		{
			public FileStream Input, Output;
			public int Fd;
			public byte[] Buf = new byte[4096];
			public int Count;
			public Port Owner;
			AutoResetEvent Arrived = new AutoResetEvent(false);

			public Device(string Path)
			{
				Input = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
				Output = new FileStream(Path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
				Fd = Input.SafeFileHandle.DangerousGetHandle().ToInt32();
				Thread t = new Thread(ReadLoop);
				t.IsBackground = true;
				t.Start();
				t = new Thread(EventLoop);
				t.IsBackground = true;
				t.Start();
			}

			void ReadLoop()
			{
				byte[] b = new byte[256];
				while (true)
				{
					int n;
					try { n = Input.Read(b, 0, b.Length); }
					catch { n = 0; }
					if (n <= 0) { Thread.Sleep(100); continue; }
					lock (this)
					{
						if (Owner == null) continue;
						if (Count + n > Buf.Length) Array.Resize(ref Buf, (Count + n) * 2);
						Array.Copy(b, 0, Buf, Count, n);
						Count += n;
						Monitor.PulseAll(this);
					}
					Arrived.Set();
				}
			}

			/// <summary>
			/// Delivers the port's events one at a time, so a handler may read while the next bytes arrive.
			/// </summary>
			void EventLoop()
			{
				bool dsr = true, cts = true;
				while (true)
				{
					bool data = Arrived.WaitOne(100);
					Port p = Owner;
					if (p == null) continue;
					try
					{
						if (data && p.DataReceived != null) p.DataReceived(p, EventArgs.Empty);
						if ((p.DSR != dsr || p.CTS != cts) && p.SignalsChanged != null) p.SignalsChanged(p, EventArgs.Empty);
						dsr = p.DSR;
						cts = p.CTS;
					}
					catch { }
				}
			}
		}
	}
}
