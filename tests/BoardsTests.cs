/*
 * Each test gets its own temp directory. Socat links pty pairs into it, and a BoardBus serves
 * boards on the far ends. The program's port names are pointed at the near ends through SELVETIX_*
 * variables, which are set only while the device or port is built. The tests then run the polling,
 * emulation or watchdog code and wait on the shared objects. Device, PrjDir, the event hooks and
 * the thread flags are static, so the xUnit collection keeps these tests from running in parallel,
 * and Dispose restores or tears all of it down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Boards;
using SELVETIX;
using SELVETIX.Variables;
using Xunit;
using Chan = SELVETIX.Variables.PeriferalsClass.Channal_class;

// The measuring boards and the serial ports: the stand-in boards and a host on socat pty pairs, the recorder's own classes between.
[Collection("Recorder")]
public class BoardsTests : IDisposable
{
	static int N;
	/// <summary>
	/// xUnit builds a new instance per test, so the static counter gives each test its own
	/// directory, e.g. bt4321_1, then bt4321_2 for process 4321; Prj keeps the old PrjDir so
	/// Dispose can put it back.
	/// </summary>
	readonly string Dir = Path.GetTempPath() + "bt" + Process.GetCurrentProcess().Id + "_" + ++N, Prj = Constants_Enums.PrjDir;
	readonly List<Process> Socats = new List<Process>();
	readonly List<Thread> Workers = new List<Thread>();
	readonly StringWriter Log = new StringWriter();
	BoardBus Bus;

	// a pty pair; the program opens Dir/name, the device or host sits at Dir/far
	void Pty(string name, string far)
	{
		Directory.CreateDirectory(Dir);
		// Both ends are raw with echo off, so bytes pass unchanged; the loop below polls every 20
		// ms, with no timeout, until socat has created both links.
		Socats.Add(Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Dir + "/" + name + " pty,raw,echo=0,link=" + Dir + "/" + far) { UseShellExecute = false }));
		while (!File.Exists(Dir + "/" + far) || !File.Exists(Dir + "/" + name)) Thread.Sleep(20);
	}

	// the device as MainForm_Load makes it: COM0: on the stand-in boards, COM1: on the host's pty (or external modules)
	DeviceVariables Device(string boards, string modules = null)
	{
		Pty("com0", "board0");
		Pty("com1", "host1");
		// The bus is kept so tests can reach boards by address (Bus[1]) and read its log; the
		// module bus below is not kept and answers on the host side of COM1.
		Bus = new BoardBus(Dir + "/board0", boards) { Log = Log };
		Bus.Start();
		if (modules != null) new BoardBus(Dir + "/host1", modules).Start();
		Recorder.Window();
		// The variables are cleared right after the constructor, so a later port opened by name in
		// the same process doesn't pick up this test's paths.
		Environment.SetEnvironmentVariable("SELVETIX_COM0", Dir + "/com0");
		Environment.SetEnvironmentVariable("SELVETIX_COM1", Dir + "/com1");
		DeviceVariables d = new DeviceVariables();
		Environment.SetEnvironmentVariable("SELVETIX_COM0", null);
		Environment.SetEnvironmentVariable("SELVETIX_COM1", null);
		Threads.Device = MainForm.MForm.Device = d;
		d.ITsLoadPrjNow = false;
		d.COM.Timeout = 100;
		// With the trailing slash, project files land inside Dir, e.g. Dir/Default/Device.rmt,
		// which the ASCII test reads back.
		Constants_Enums.PrjDir = Dir + "/";
		return d;
	}

	// the host program on the far end of COM1:
	COM_port Host()
	{
		Environment.SetEnvironmentVariable("SELVETIX_HOST1", Dir + "/host1");
		COM_port h = new COM_port();
		Assert.True(h.Open("HOST1:", 9600, 500));
		Environment.SetEnvironmentVariable("SELVETIX_HOST1", null);
		return h;
	}

	/// <summary>
	/// Dispose clears the tRunning flags before joining these threads, so only loops that watch
	/// those flags may be run here, or Join would not return.
	/// </summary>
	void Run(ThreadStart work)
	{
		Thread t = new Thread(work);
		Workers.Add(t);
		t.Start();
	}

	static void Until(Func<bool> ok, int ms = 10000)
	{
		// t counts the milliseconds slept, so with the default 10000 the check runs 500 times, 20
		// ms apart, before the assertion fails.
		for (int t = 0; !ok(); t += 20) { Assert.True(t < ms, "timed out"); Thread.Sleep(20); }
	}

	// a board channel that reads a constant: DiapMin = DiapMax = v
	static void Level(Board b, int ch, float v)
	{
		// For ch = 1 the keys are "010110" and "010111"; both are written under the board's lock.
		lock (b) b.Param["0" + ch + "0110"] = b.Param["0" + ch + "0111"] = Board.FloatHex(v);
	}

	public void Dispose()
	{
		Threads.General_thread.tRunning = Threads.PenEmulThread.tRunning = false;
		foreach (Thread t in Workers) t.Join();
		foreach (Process p in Socats) { p.Kill(); p.WaitForExit(); }
		Constants_Enums.PrjDir = Prj;
		if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
		Recorder.Clean();
	}

	[Fact]
	public void DirectExchangeMarksABoardsErrorCodeWith2()
	{
		Device("adc:1");
		Assert.Equal("$201", Threads.General_thread.DirectExchange(":1;99;"));
	}

	[Fact]
	public void MenuSearchFindsTheBoardsSavesThemAndPollingReadsThem()
	{
		Pty("com0", "board0");
		Bus = new BoardBus(Dir + "/board0", "adc:1,relay:2:16:8") { Log = Log };
		Bus.Start();
		// Board channel 1 here is read back as Channal[0] at the end, so board channels count from
		// 1 and the list from 0.
		Level(Bus[1], 1, 250);
		Environment.SetEnvironmentVariable("SELVETIX_COM0", Dir + "/com0");
		using (Recorder r = new Recorder(true))
		{
			Environment.SetEnvironmentVariable("SELVETIX_COM0", null);
			DeviceVariables d = r.F.Device;
			d.SlotCount = 2;
			r.Row("Настройки", "Настройки регистратора", "Обновить список устройств ");
			r.Dialog(r.F.NewMenu.Message, "MenuKeyDown", () => true, Keys.Left, Keys.Return);
			Until(() => d.FindState == 100 && d.Periferals.Count == 2, 30000);
			PeriferalsClass adc = (PeriferalsClass)d.Periferals[0], rel = (PeriferalsClass)d.Periferals[1];
			Assert.Equal("[37]MT6-01-IA6Ex", adc.Types);
			Assert.Equal("[38]DI16-DO8", rel.Types);
			Assert.Equal(6, adc.Channal.Count);
			// The relay board was declared as 16:8, and 16 + 8 gives the 24 channels.
			Assert.Equal(24, rel.Channal.Count);
			Assert.Equal("Плата д.вх./реле[2]", File.ReadAllLines(Recorder.Card + @"Projects\New project\Periferals\2\Periferal.rmt")[0]);
			Until(() => ((Chan)adc.Channal[0]).Value == 250);
		}
	}

	[Fact]
	public void PollingFillsThePenAndSwitchesTheRelayBySetpoint()
	{
		DeviceVariables d = Device(null);
		// Bus[1] and Bus[2] are used below, so the null spec still gives boards at both addresses.
		Level(Bus[1], 1, 70);
		d.SlotCount = 2;
		d.FindDevices();
		PenClass pen = d.AddPen("need");
		pen.AddData(0, 0);
		pen.Set_Calc("D1");
		pen.AddUst("0");
		((PenClass.UstClass)pen.Ust[0]).Set_Type(1);
		((PenClass.UstClass)pen.Ust[0]).Set_Value("50");
		Chan relay = (Chan)((PeriferalsClass)d.Periferals[1]).Channal[8];
		relay.AddData(0, 2);
		relay.Set_Calc("D1");
		Run(Threads.General_thread.Work);
		// Level 70 is above the setpoint of 50, so the relay turns on; at level 30 below, it turns
		// off again.
		Until(() => Bus[2].Relays == 1);
		Assert.Equal(70, pen.cValue, 3);
		Level(Bus[1], 1, 30);
		Until(() => Bus[2].Relays == 0);
		Assert.Equal(30, pen.cValue, 3);
		Assert.Contains("board 2: relay 1 ON", Log.ToString());
	}

	[Fact]
	public void SilentBoardGoesOfflineAfterErrMissingCountAndIsRetriedAfterMisCheckPeriod()
	{
		DeviceVariables d = Device("adc:1");
		d.SlotCount = 1;
		d.FindDevices();
		PeriferalsClass adc = (PeriferalsClass)d.Periferals[0];
		Chan ch = (Chan)adc.Channal[0];
		int warnings = 0;
		VarERROREventHandler count = (s, e) => { if (e.ErrorParcel.StartsWith("ВНИМАНИЕ! Устройство")) warnings++; };
		Constants_Enums.ErrorEvent += count;
		try
		{
			Run(Threads.General_thread.Work);
			Until(() => ch.Value > 0);
			Bus[1].Online = false;
			// One miss short of ErrMissingCount the board must still count as online and its
			// channel not yet be marked 99.
			Until(() => adc.MissingParcels == d.ErrMissingCount - 1);
			Assert.Equal(0, adc.LineState);
			Assert.NotEqual(99, ch.State);
			Until(() => adc.LineState == 1);
			Assert.Equal(99, ch.State);
			Assert.Equal(-11111, ch.Value);
			// retried once after the period: one more miss and it is out again, with no second warning
			adc.MisCheckPeriod = TimeSpan.FromSeconds(1);
			Until(() => adc.ReFreshLine && adc.LineState == 0);
			Until(() => adc.LineState == 1);
			// Going offline a second time must not raise the warning again.
			Assert.Equal(1, warnings);
			Bus[1].Online = true;
			// A good answer brings the line, the channel state and the miss counter back to zero
			// together.
			Until(() => adc.LineState == 0 && ch.State == 0 && ch.Value > 0);
			Assert.Equal(0, adc.MissingParcels);
		}
		finally { Constants_Enums.ErrorEvent -= count; }
	}

	[Fact]
	public void SearchPromptsForAStoredBoardWhoseRequestCannotBeSent()
	{
		DeviceVariables d = Device("adc:1,adc:2");
		d.SlotCount = 2;
		d.FindDevices();
		((PeriferalsClass)d.Periferals[0]).Type = 99;
		Run(d.FindDevices);
		// The test clears ShowMessageFlag itself to dismiss each prompt; closing the port first
		// makes the request to address 2 fail, which gives flag 2 with Addr 2.
		Until(() => d.ShowMessageFlag == 1);
		d.COM.Close();
		d.ShowMessageFlag = 0;
		Until(() => d.ShowMessageFlag != 0 || d.FindState == 100);
		Assert.Equal(2, d.ShowMessageFlag);
		Assert.Equal(2, d.Addr);
		d.ShowMessageFlag = 0;
		Until(() => d.FindState == 100);
		Assert.Equal(2, d.Periferals.Count);
	}

	[Fact]
	public void ExternalAsciiPortAnswersTheHostAndC8SavesTheProject()
	{
		DeviceVariables d = Device(null);
		d.OutCOM_Protocol = ProtocolType.ZalvorioASCII;
		d.AddPen("need").tValue = 42;
		COM_port h = Host();
		Func<string, string> ask = q => { h.Transmit(q); return h.ReceiveSimple(); };
		// 46 is also what Modbus register 1024 returns in the next test.
		Assert.Equal("!1;46;", ask(":1;0;"));
		Assert.Equal("!1;42;", ask(":1;1;0;"));
		// Only pen 0 exists, so index 1 is refused, and a non-numeric index gets its own code.
		Assert.Equal("!1;$3;", ask(":1;1;1;"));
		Assert.Equal("!1;$11;", ask(":1;1;x;"));
		Assert.Equal("!1;1;", ask(":1;32;"));
		Assert.Equal("!1;$1;", ask(":1;99;"));
		Assert.Equal("!1;$0;", ask(":1;38;000001;Цех;"));
		Assert.Equal("!1;Цех;", ask(":1;37;000001;"));
		Assert.Equal("!1;$3;", ask(":1;37;0000FF;"));
		Assert.Equal("!1;$6;", ask(":1;34;10;"));
		Assert.Equal("!1;$6;", ask(":1;33;0;"));
		// Address 1 gets no answer after this, and the request sent to 7 is answered, so command
		// 33 with 7 moves the device to address 7.
		Assert.Equal("!1;$0;", ask(":1;33;7;"));
		Assert.Equal("", ask(":1;0;"));
		Assert.Equal("!7;$0;", ask(":7;38;0000C8;00;"));
		Run(Threads.PenEmulThread.Work);
		// PenEmulThread is what writes the project out, and it clears NeedToSaveParameters once it
		// has done so.
		Until(() => !d.NeedToSaveParameters);
		Assert.Equal("Цех", File.ReadAllLines(Dir + "/Default/Device.rmt")[0]);
	}

	[Fact]
	public void ModbusRtuSlaveAnswersWithCrcAndIgnoresOtherAddressOrBadCrc()
	{
		DeviceVariables d = Device(null);
		d.OutCOM_Protocol = ProtocolType.MODBUS;
		d.AddPen("need").tValue = 2.5;
		COM_port h = Host();
		byte e = 0;
		Assert.Equal(new ushort[] { 46 }, h.ReadRegisters04(1, 1024, 1, ref e));
		// 2.5 as an IEEE single is 0x40200000, sent high word first.
		Assert.Equal(new ushort[] { 0x4020, 0 }, h.ReadRegisters04(1, 1296, 2, ref e));
		Assert.Null(h.ReadRegisters04(1, 2000, 1, ref e));
		Assert.Equal(7, e);
		Assert.Null(h.ReadRegisters04(2, 1024, 1, ref e));
		Assert.Equal(3, e);
		// The frame is written straight to the host's pty, so no CRC is added by COM_port, and the
		// slave must stay silent for the 500 ms wait.
		using (FileStream f = new FileStream(Dir + "/host1", FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
			f.Write(new byte[] { 1, 4, 4, 0, 0, 1, 0x30, 0xFB }, 0, 8);
		Thread.Sleep(500);
		Assert.Null(h.RECIEVE());
	}

	[Fact]
	public void WithExtDevEnTheExternalPortFindsAndPollsModbusModules()
	{
		DeviceVariables d = Device(null, "el4019:3");
		d.ExtDevEn = 1;
		d.OutCOM_Protocol = ProtocolType.MODBUS;
		d.SlotCount = 0;
		// With no slots and a search range of just 3, the only device found is the module on the
		// external port.
		d.MinAddrSearch = d.MaxAddrSearch = 3;
		d.FindDevices();
		PeriferalsClass m = (PeriferalsClass)d.Periferals[0];
		Assert.True(m.ExternalDevice);
		Assert.Equal("EL-4019", m.Types);
		Assert.Equal(8, m.Channal.Count);
		Run(Threads.General_thread.Work);
		// Channel 7 is the last of the module's 8, so this waits for a full poll cycle.
		Until(() => ((Chan)m.Channal[7]).Value > 0);
		Assert.Equal(0, ((Chan)m.Channal[7]).State);
	}

	[Fact]
	public void EmulationSweepsChannelsAndSetpointTestSwingsThePenByKeys()
	{
		using (Recorder r = new Recorder(true))
		{
			DeviceVariables d = r.F.Device;
			Chan ch = null;
			PenClass pen = null;
			// The objects are added on the form's own thread.
			r.F.Invoke((MethodInvoker)(() =>
			{
				d.AddPeriferal("Плата");
				((PeriferalsClass)d.Periferals[0]).AddChannal("0");
				ch = (Chan)((PeriferalsClass)d.Periferals[0]).Channal[0];
				pen = d.AddPen("need");
				pen.AddUst("0");
				pen.AddUst("0");
				((PenClass.UstClass)pen.Ust[0]).Set_Value("30");
				((PenClass.UstClass)pen.Ust[1]).Set_Value("70");
			}));
			r.Key(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Right, Keys.Return);
			Assert.True(d.ChanValEmul);
			Until(() => ch.Value >= 20);
			double v = ch.Value;
			Until(() => ch.Value != v);
			// The emulation sweep moves a channel by 10 per step.
			Assert.Equal(10, Math.Abs(ch.Value - v), 3);
			r.Key(Keys.Return, Keys.Down, Keys.Return);
			Assert.False(d.ChanValEmul);
			Assert.True(d.PenUstValEmul);
			// Six Up presses bring the speed to 1; the five Down presses at the end take it back
			// to 6, one step per key.
			r.Key(Keys.Up, Keys.Up, Keys.Up, Keys.Up, Keys.Up, Keys.Up);
			Assert.Equal(1, Threads.PenEmulThread.TestUstSpeed);
			Until(() => Math.Abs(pen.cValue - 30) < pen.Delta);
			// Right moves along the control panel to «<», then to «>»
			while (r.F.CurrPunkt != 2) r.Key(Keys.Right);
			r.Key(Keys.Right, Keys.Return);
			Assert.Equal(1, d.UstEmulIndex);
			r.Key(Keys.Left, Keys.Return);
			Assert.Equal(0, d.UstEmulIndex);
			r.Key(Keys.Right, Keys.Return);
			// Setpoint index 1 (70) is active; the pen must then swing beyond Delta on both sides
			// of it.
			Until(() => Math.Abs(pen.cValue - 70) < pen.Delta, 20000);
			Until(() => pen.cValue >= 70 + pen.Delta);
			Until(() => pen.cValue <= 70 - pen.Delta);
			r.Key(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Escape);
			Assert.Equal(6, Threads.PenEmulThread.TestUstSpeed);
			Assert.False(d.PenUstValEmul);
		}
	}

	[Fact]
	public void ThreadControlPinsTheWatchdogAndRestartsStoppedWorkers()
	{
		using (Recorder r = new Recorder(true))
		{
			FieldInfo pinned = typeof(WatchDogClass).GetField("Pinned", BindingFlags.NonPublic | BindingFlags.Instance);
			pinned.SetValue(r.F.Device.WatchDog, false);
			// Once the workers are stopped, the thread control run set off by Change(0, 100000)
			// must start them again and pin the watchdog; ProceedWatchDog then unpins it.
			Threads.TEST2StopThreads_fast();
			Until(() => Threads.PenEmul_interface == null && Threads.Arhivation_interface == null);
			Threads.ThreadControl_interface.Change(0, 100000);
			Until(() => Threads.PenEmul_interface != null && Threads.Arhivation_interface != null);
			Assert.True((bool)pinned.GetValue(r.F.Device.WatchDog));
			r.F.Device.WatchDog.ProceedWatchDog();
			Assert.False((bool)pinned.GetValue(r.F.Device.WatchDog));
			Assert.True(Threads.PenEmul_interface.IsAlive);
		}
	}

	[Fact]
	public void UnpinnedWatchdogRebootsThroughSetSystemPowerState()
	{
		string exe = typeof(WatchDogClass).Assembly.Location;
		// The script runs in its own csharp process because the second ProceedWatchDog ends it:
		// only "pinned " is written, and "not rebooted" never appears.
		Process p = Process.Start(new ProcessStartInfo("csharp", "-r:" + exe + " -e \"var w = new SELVETIX.WatchDogClass(null); w.SetTimer(); w.ProceedWatchDog(); System.Console.Write(\\\"pinned \\\"); w.ProceedWatchDog(); System.Console.Write(\\\"not rebooted\\\");\"") { UseShellExecute = false, RedirectStandardOutput = true });
		string o = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		Assert.Equal("pinned ", o);
	}

	[Fact]
	public void ParcelsAndRequestsAreSplitAndMalformedOnesRejected()
	{
		COM_port c = new COM_port();
		int errors = 0;
		c.ErrorEvent += (s, e) => { if (e.ErrorCode == 4) errors++; };
		byte a = 0, cmd = 0;
		string d = "", d1 = "", d2 = "", d3 = "";
		Assert.Equal(1, c.ParcelAnalize("!12;0000C842;", ref a, ref d));
		Assert.Equal(12, a);
		Assert.Equal("0000C842", d);
		Assert.Equal(1, c.ReqestAnalize(":3;38;000001;Имя;", ref a, ref cmd, ref d1, ref d2, ref d3));
		Assert.Equal(new object[] { (byte)3, (byte)38, "000001", "Имя", "" }, new object[] { a, cmd, d1, d2, d3 });
		// Rejected: no '!', a non-numeric address, and no ';' after the address.
		foreach (string bad in new[] { "12;00;", "!x;00;", "!1" })
			Assert.Equal(0, c.ParcelAnalize(bad, ref a, ref d));
		// Rejected: no closing ';', address 300 beyond a byte, and no ':'.
		foreach (string bad in new[] { ":3;38;000001", ":300;0;", "3;0;" })
			Assert.Equal(0, c.ReqestAnalize(bad, ref a, ref cmd, ref d1, ref d2, ref d3));
		// Six rejected inputs, six error-4 events.
		Assert.Equal(6, errors);
	}

	[Fact]
	public void TransmitAppendsModbusCrc16LowByteFirst()
	{
		COM_port c = new COM_port();
		Pty("com1", "host1");
		Environment.SetEnvironmentVariable("SELVETIX_COM1", Dir + "/com1");
		Assert.True(c.Open("COM1:", 9600, 0));
		Environment.SetEnvironmentVariable("SELVETIX_COM1", null);
		COM_port h = Host();
		Assert.Equal(0, c.TRANSMIT(Encoding.ASCII.GetBytes("123456789")));
		Thread.Sleep(200);
		// CRC-16/MODBUS of "123456789" is 0x4B37, so the 9 data bytes are followed by 0x37 and
		// then 0x4B.
		Assert.Equal(new byte[] { 0x37, 0x4B }, h.RECIEVE().Skip(9));
	}
}
