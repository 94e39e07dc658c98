// Stand-in for the recorder's measuring boards: answers the internal bus parcels ":addr;cmd;data;" with "!addr;data;".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Boards
{
	/// <summary>
	/// One board. Type 37 - 6 ADC channels, 38 - discrete inputs and relays, 42 - 6 current outputs;
	/// 0x39 - an external MODBUS module EL-4019 with 8 analog inputs.
	/// Parameters are kept as the hex text of the parcels, keyed by "CC"+"PPPP" (channel, parameter).
	/// </summary>
	public class Board
	{
		public byte Address, Type, DInCount, RelayCount;
		public bool Online = true;
		public ushort Relays;
		public Dictionary<string, string> Param = new Dictionary<string, string>();
		static readonly string[] ByteParams = { "0104", "0105", "0106", "0107", "0108", "011E" };
		static readonly string[] FloatParams = { "010D", "010E", "010F", "0110", "0111", "0114", "011A", "011B", "011C", "0118", "0119" };
		static readonly float[] FloatDefaults = { 100, 0, 0, 0, 100, 0, 1, 100, 0, -9999, 9999 };

		public Board(byte Type, byte Address, byte DInCount, byte RelayCount)
		{
			this.Type = Type;
			this.Address = Address;
			this.DInCount = DInCount;
			this.RelayCount = RelayCount;
			for (int ch = 1; ch <= (Type == 0x39 ? 8 : 6) && Type != 38; ch++)
			{
				string c = ch.ToString("D2");
				if (Type == 42)
				{
					Param[c + "0101"] = FloatHex(0);
					Param[c + "0102"] = "00";
					continue;
				}
				foreach (string p in ByteParams) Param[c + p] = "00";
				Param[c + "0109"] = "01";
				for (int i = 0; i < FloatParams.Length; i++) Param[c + FloatParams[i]] = FloatHex(FloatDefaults[i]);
			}
			if (Type == 38) Param["000020"] = RelayCount > 8 ? "0000" : "00";
		}

		/// <summary>Answer body for a command; "$1" unknown command, "$3" unknown parameter, "$11" bad data.</summary>
		public string Answer(byte Cmd, string Data1, string Data2, double Seconds, TextWriter Log)
		{
			switch (Cmd)
			{
				case 0: return Type.ToString();
				case 198: return "[" + Type + "] stand-in board v1.0";
				case 37:
					if (Type == 38 && Data1 == "01") return (DInCount / 8).ToString("X2");
					if (Type == 38 && Data1 == "02") return (RelayCount / 8).ToString("X2");
					if (Type == 38 && Data1 == "000010") return Inputs(Seconds);
					if (Type == 37 && Data1 == "010001") return Channels(Seconds);
					return Param.ContainsKey(Data1) ? Param[Data1] : "$3";
				case 38:
					if (!Param.ContainsKey(Data1)) return "$3";
					uint u;
					if (Data2 == null || Data2.Length != Param[Data1].Length || !uint.TryParse(Data2, NumberStyles.AllowHexSpecifier, null, out u)) return "$11";
					u = HexNumber(Data2);
					Param[Data1] = Data2;
					if (Data1 == "000020")
					{
						for (int i = 0; i < RelayCount; i++)
							if (((Relays ^ u) >> i & 1) != 0) Log.WriteLine("board " + Address + ": relay " + (i + 1) + ((u >> i & 1) != 0 ? " ON" : " off"));
						Relays = (ushort)u;
					}
					else Log.WriteLine("board " + Address + ": channel " + Data1.Substring(0, 2) + " parameter " + Data1.Substring(2) + " = " + Data2 + (Data2.Length == 8 ? " (" + HexFloat(Data2) + ")" : ""));
					return "$0";
			}
			return "$1";
		}

		// Input i toggles every 5*2^i seconds; one byte per 8 inputs, inputs 1..8 first.
		string Inputs(double Seconds)
		{
			int bits = (int)(Seconds / 5);
			string s = "";
			for (int i = 0; i < DInCount / 8; i++) s += ((bits >> (8 * i)) & 0xFF).ToString("X2");
			return s;
		}

		// Per channel: state byte and float.
		string Channels(double Seconds)
		{
			StringBuilder s = new StringBuilder();
			byte state;
			for (int ch = 1; ch <= 6; ch++)
			{
				float v = Value(ch, Seconds, out state);
				s.Append(state.ToString("X2")).Append(FloatHex(v));
			}
			return s.ToString();
		}

		// Odd channels follow a sine, even ones a ramp, over DiapMin..DiapMax, with period 60 s + 30 s per channel;
		// corrected by Corr0/CorrDiap when CorrEnable; state 3 outside CutLow..CutHi.
		public float Value(int ch, double Seconds, out byte State)
		{
			string c = ch.ToString("D2");
			double x = Seconds / (30.0 + 30.0 * ch), f = x - Math.Floor(x);
			double k = ch % 2 == 1 ? 0.5 + 0.45 * Math.Sin(2 * Math.PI * x) : 0.05 + 0.9 * f;
			double v = HexFloat(Param[c + "0110"]) + k * (HexFloat(Param[c + "0111"]) - HexFloat(Param[c + "0110"]));
			if (Param[c + "011E"] == "01") v = v * HexFloat(Param[c + "011A"]) + HexFloat(Param[c + "0114"]);
			State = (byte)(v < HexFloat(Param[c + "0118"]) || v > HexFloat(Param[c + "0119"]) ? 3 : 0);
			return (float)v;
		}

		/// <summary>
		/// MODBUS input/holding register: 1024 - type; 1296 + 4*n - channel n+1: float high word, low word, state, 0.
		/// False if there is no such register.
		/// </summary>
		public bool Register(int Reg, double Seconds, out ushort Val)
		{
			Val = 0;
			byte state;
			if (Reg == 1024) Val = Type;
			else if (Reg >= 1296 && Reg < 1296 + 32)
			{
				uint u = BitConverter.ToUInt32(BitConverter.GetBytes(Value((Reg - 1296) / 4 + 1, Seconds, out state)), 0);
				int k = (Reg - 1296) % 4;
				Val = (ushort)(k == 0 ? u >> 16 : k == 1 ? u : k == 2 ? state : 0u);
			}
			else return false;
			return true;
		}

		// Numbers go as their bytes in memory order (least significant first), as COM_port.StrToHex reads them.
		public static string FloatHex(float v) { return BitConverter.ToString(BitConverter.GetBytes(v)).Replace("-", ""); }
		public static float HexFloat(string s) { return BitConverter.ToSingle(BitConverter.GetBytes(HexNumber(s)), 0); }
		static uint HexNumber(string s) { uint u = 0; for (int i = s.Length - 2; i >= 0; i -= 2) u = u << 8 | uint.Parse(s.Substring(i, 2), NumberStyles.AllowHexSpecifier); return u; }
	}

	/// <summary>
	/// The boards on one serial line. Spec: comma-separated "adc:ADDR", "relay:ADDR[:DI[:DO]]" (counts in 8s),
	/// "pvi:ADDR", or external MODBUS modules "el4019:ADDR" (the line then speaks MODBUS RTU). A board that is
	/// absent or not Online stays silent.
	/// </summary>
	public class BoardBus
	{
		public const string DefaultSpec = "adc:1,relay:2:8:8";
		public List<Board> Boards = new List<Board>();
		public TextWriter Log = Console.Out;
		public bool Modbus;
		Stream Input, Output;
		Thread Worker;
		DateTime Started = DateTime.Now;
		static Encoding Enc = Encoding.GetEncoding(1251);

		public BoardBus(string Path, string Spec)
			: this(new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1),
				new FileStream(Path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1), Spec) { }

		BoardBus(Stream Input, Stream Output, string Spec)
		{
			this.Input = Input;
			this.Output = Output;
			foreach (string b in (Spec ?? DefaultSpec).Split(','))
			{
				string[] f = b.Trim().Split(':');
				byte a = byte.Parse(f[1]);
				if (f[0] == "adc") Boards.Add(new Board(37, a, 0, 0));
				else if (f[0] == "pvi") Boards.Add(new Board(42, a, 0, 0));
				else if (f[0] == "el4019") { Boards.Add(new Board(0x39, a, 0, 0)); Modbus = true; }
				else if (f[0] == "relay") Boards.Add(new Board(38, a, f.Length > 2 ? byte.Parse(f[2]) : (byte)8, f.Length > 3 ? byte.Parse(f[3]) : (byte)8));
				else throw new ArgumentException("unknown board type: " + f[0]);
			}
		}

		public Board this[byte Address] { get { return Boards.Find(b => b.Address == Address); } }

		public void Start()
		{
			Worker = new Thread(Run);
			Worker.IsBackground = true;
			Worker.Start();
		}

		/// <summary>Reads requests (parcels ended by CR LF, or MODBUS frames) and answers each; runs until the stream fails.</summary>
		public void Run()
		{
			byte[] buf = new byte[1024], a;
			int n = 0, r, e;
			while (true)
			{
				try { r = Input.Read(buf, n, buf.Length - n); }
				catch (IOException) { r = 0; }
				catch (ObjectDisposedException) { return; }
				if (r <= 0) { Thread.Sleep(100); continue; }
				n += r;
				while ((e = Frame(buf, n)) > 0)
				{
					string s = Modbus ? null : Answer(Enc.GetString(buf, 0, e).TrimEnd('\r', '\n'));
					a = Modbus ? ModbusAnswer(buf, e) : s == null ? null : Enc.GetBytes(s + "\r\n");
					Array.Copy(buf, e, buf, 0, n -= e);
					if (a == null) continue;
					Output.Write(a, 0, a.Length);
					Output.Flush();
				}
				if (n == buf.Length) n = 0;
			}
		}

		// Length of the first whole request: a line up to LF, or a MODBUS frame (8 bytes; function 10h: 9 + byte count); 0 if none yet.
		int Frame(byte[] b, int n)
		{
			if (!Modbus) return Array.IndexOf(b, (byte)'\n', 0, n) + 1;
			int len = n > 6 && b[1] == 0x10 ? 9 + b[6] : 8;
			return n >= len ? len : 0;
		}

		/// <summary>
		/// MODBUS RTU answer to a request of Len bytes (functions 03 and 04 read registers; others get exception 1),
		/// or null when the CRC is wrong or no module has that address.
		/// </summary>
		public byte[] ModbusAnswer(byte[] q, int Len)
		{
			Board b = this[q[0]];
			if (b == null || !b.Online || Crc(q, Len - 2) != (q[Len - 2] | q[Len - 1] << 8)) return null;
			int reg = q[2] << 8 | q[3], cnt = q[4] << 8 | q[5];
			byte err = (byte)(q[1] != 3 && q[1] != 4 ? 1 : cnt < 1 || cnt > 125 ? 3 : 0);
			byte[] a = new byte[5 + 2 * (err == 0 ? cnt : 0)];
			ushort v;
			for (int i = 0; i < cnt && err == 0; i++)
				lock (b)
					if (b.Register(reg + i, (DateTime.Now - Started).TotalSeconds, out v)) { a[3 + 2 * i] = (byte)(v >> 8); a[4 + 2 * i] = (byte)v; }
					else err = 2;
			if (err != 0) a = new byte[5];
			a[0] = q[0];
			a[1] = (byte)(err != 0 ? q[1] | 0x80 : q[1]);
			a[2] = err != 0 ? err : (byte)(2 * cnt);
			ushort c = Crc(a, a.Length - 2);
			a[a.Length - 2] = (byte)c;
			a[a.Length - 1] = (byte)(c >> 8);
			return a;
		}

		public static ushort Crc(byte[] b, int Len)
		{
			int c = 0xFFFF;
			for (int i = 0; i < Len; i++)
			{
				c ^= b[i];
				for (int j = 0; j < 8; j++) c = (c & 1) != 0 ? c >> 1 ^ 0xA001 : c >> 1;
			}
			return (ushort)c;
		}

		/// <summary>The answer line to a request line, or null when no board answers.</summary>
		public string Answer(string Line)
		{
			int p = Line.IndexOf(':');
			if (p < 0) return null;
			string[] f = Line.Substring(p + 1).Split(';');
			byte a, cmd;
			if (f.Length < 3 || !byte.TryParse(f[0], out a) || !byte.TryParse(f[1], out cmd)) return null;
			Board b = this[a];
			if (b == null || !b.Online) return null;
			lock (b) return "!" + a + ";" + b.Answer(cmd, f.Length > 3 ? f[2] : "", f.Length > 4 ? f[3] : null, (DateTime.Now - Started).TotalSeconds, Log) + ";";
		}
	}
}
