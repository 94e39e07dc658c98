// Stand-in for the recorder's measuring boards: console entry, "Boards <pty path> [--boards SPEC]"; stdin "off N"/"on N" silences or wakes board N.
using System;

namespace Boards
{
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: Boards <pty path> [--boards " + BoardBus.DefaultSpec + " | el4019:ADDR,...]");
				return 1;
			}
			BoardBus bus = new BoardBus(args[0], args.Length > 2 && args[1] == "--boards" ? args[2] : null);
			foreach (Board b in bus.Boards)
				Console.WriteLine("board " + b.Address + ": type " + b.Type + (b.Type == 38 ? ", " + b.DInCount + " inputs, " + b.RelayCount + " relays" : b.Type == 0x39 ? ", 8 channels, MODBUS RTU" : ", 6 channels"));
			bus.Start();
			string s;
			while ((s = Console.ReadLine()) != null)
			{
				string[] f = s.Trim().Split(' ');
				byte a;
				if (f.Length == 2 && (f[0] == "on" || f[0] == "off") && byte.TryParse(f[1], out a) && bus[a] != null)
				{
					bus[a].Online = f[0] == "on";
					Console.WriteLine("board " + a + (bus[a].Online ? " answers" : " silent"));
				}
			}
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			return 0;
		}
	}
}
