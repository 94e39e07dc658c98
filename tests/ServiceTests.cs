/*
 * Drives the Тесты, Журналы and Обновление ПО menu jobs of a running recorder with keypad keys,
 * then checks their effect on a simulated relay board, on files in the Stick folder and on the
 * windows. One Bench, built before the first test and disposed after the last, starts the program
 * with COM0 joined through a pseudo-terminal pair to a BoardBus serving board 2. Message boxes are
 * answered through Answer, which presses the box's own key handler. UpdateTests instead starts its
 * own program and confirms an update through to the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MenuVALMETRA;
using SELVETIX;
using SELVETIX.Variables;
using Xunit;

// The jobs of the Тесты, Журналы and Обновление ПО menus, chosen with the keypad in the running recorder.
[Collection("Recorder")]
public class ServiceTests : IClassFixture<ServiceTests.Bench>
{
	/// <summary>
	/// Folder used as the USB stick, where the USB, journal and update jobs read and write.
	/// </summary>
	public const string Stick = @"\Hard Disk\";

	// the recorder with a stand-in relay board (address 2, 8 inputs, 8 relays) on COM0: over a socat pty pair
	public class Bench : Recorder, IDisposable
	{
		public static Boards.BoardBus Bus;
		static Process Socat;
		static string Dir = Path.GetTempPath() + "svc" + Process.GetCurrentProcess().Id;
		/// <summary>
		/// Field initialisers run before the base constructor, so this records whether the folder
		/// existed before the bench made it, and Dispose deletes it only in that case.
		/// </summary>
		readonly bool made = !Directory.Exists(Stick);

		/// <summary>
		/// Plug() is evaluated as the base constructor's argument, so the board and the COM0
		/// variable are ready before Recorder starts Main.
		/// </summary>
		public Bench() : base(Plug())
		{
			Directory.CreateDirectory(Stick);
			// The peripheral is added on the UI thread. Its 16 channels are 8 of kind "1" then 8
			// of kind "2", matching the board's 8 inputs and 8 relays.
			F.Invoke((MethodInvoker)(() =>
			{
				F.Device.AddPeriferal("Плата д.вх./реле");
				PeriferalsClass p = (PeriferalsClass)F.Device.Periferals[0];
				p.Type = 38;
				p.Address = 2;
				for (int i = 0; i < 16; i++) p.AddChannal(i < 8 ? "1" : "2");
			}));
		}

		static bool Plug()
		{
			Directory.CreateDirectory(Dir);
			Socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Dir + "/com0 pty,raw,echo=0,link=" + Dir + "/board0") { UseShellExecute = false });
			while (!File.Exists(Dir + "/board0")) Thread.Sleep(50);
			// The bus opens the board end only after the pty pair's link has appeared.
			Bus = new Boards.BoardBus(Dir + "/board0", "relay:2:8:8") { Log = TextWriter.Null };
			Bus.Start();
			Environment.SetEnvironmentVariable("SELVETIX_COM0", Dir + "/com0");
			return true;
		}

		/// <summary>
		/// Bench lists IDisposable again, so the fixture's Dispose call reaches this method. It
		/// ends the program first and only then removes the port variable, the pty pair and the
		/// folders.
		/// </summary>
		public new void Dispose()
		{
			base.Dispose();
			Environment.SetEnvironmentVariable("SELVETIX_COM0", null);
			Socat.Kill();
			Directory.Delete(Dir, true);
			if (made) Directory.Delete(Stick, true);
		}
	}

	readonly Recorder R;
	readonly List<string> Said = new List<string>();
	public ServiceTests(Bench b) { R = b; }

	// moves to the root item `top` and, when given, to its row `row`, as the arrow keys do
	void Choose(string top, string row)
	{
		SubMenuPanel root = R.F.NewMenu.menu.BaseNode;
		// Each loop is capped at 9 keys, and the final assertion checks that the row was reached.
		for (int i = 0; i < 9 && !root.Focused; i++) R.Key(Keys.Left);
		for (int i = 0; i < 9 && root.SelectedItem.Name != top; i++) R.Key(Keys.Down);
		if (row == null) return;
		R.Key(Keys.Right);
		for (int i = 0; i < 9 && root.SelectedItem.NextPanel.SelectedItem.Name != row; i++) R.Key(Keys.Down);
		Assert.Equal(row, root.SelectedItem.NextPanel.SelectedItem.Name);
	}

	// the next message boxes get these answers (true: "Да"); their texts go to Said; returns the unused answers
	Queue<bool> Answer(params bool[] yes)
	{
		Queue<bool> q = new Queue<bool>(yes);
		MessageForm m = R.F.NewMenu.Message;
		// MenuKeyDown is private, so it is called by reflection.
		MethodInfo key = typeof(MessageForm).GetMethod("MenuKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
		m.VisibleChanged += (s, e) =>
		{
			// Boxes shown after the answers run out are left alone, so an empty returned queue
			// means every answer was used.
			if (!m.Visible || q.Count == 0) return;
			bool y = q.Dequeue();
			// BeginInvoke runs the answer on the UI thread after the show has finished. Left moves
			// to «Да», and Return alone gives the other answer.
			m.BeginInvoke((MethodInvoker)(() =>
			{
				Said.Add(m.LabelText.Text);
				if (y) key.Invoke(m, new object[] { m, new KeyEventArgs(Keys.Left) });
				key.Invoke(m, new object[] { m, new KeyEventArgs(Keys.Return) });
			}));
		};
		return q;
	}

	[Fact]
	public void KeyboardTestLightsEveryKeyThenSecondEscapeLeaves()
	{
		Choose("Тесты", "Тест встроенной клавиатуры");
		R.Key(Keys.Return);
		Menu.KeyboardTestForm kt = StartTests.Field<Menu.KeyboardTestForm>(R.F.NewMenu, "KeyboardTest");
		Label ok = StartTests.Field<Label>(kt, "OKLabel");
		Assert.True(kt.Visible);
		// None of these keys finishes the test. The first Escape shows the OK label, and the
		// second closes the form and removes the key hook.
		R.Key(Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.Return, Keys.F9, Keys.F12, Keys.Up, Keys.Up);
		Assert.False(ok.Visible);
		R.Key(Keys.Escape);
		Assert.True(ok.Visible);
		R.Key(Keys.Escape);
		Assert.False(kt.Visible);
		Assert.Null(R.F.OnValmetraMenuKeyPressed);
	}

	[Fact]
	public void DiscreteTestSwitchesRelaysOnTheBoardPollsInputsAndRestartsThreads()
	{
		Choose("Тесты", "Тест устройств дискретного ввода-вывода");
		R.Key(Keys.Return);
		Menu.DVVTestForm t = StartTests.Field<Menu.DVVTestForm>(R.F.NewMenu, "DVVTest");
		Assert.True(t.Visible);
		// While the test form is open the General_interface thread is stopped, and leaving the
		// form restarts it.
		Assert.Null(Threads.General_interface);
		Assert.Equal("Плата № 2", StartTests.Field<Label>(t, "DevNum").Text);
		// Relays is a bit mask: the second relay switched on reads 2 (bit 1), the all-on row reads
		// 0xFF and the all-off row reads 0.
		R.Key(Keys.Down, Keys.Down, Keys.Return);
		Assert.Equal(2, Bench.Bus[2].Relays);
		Assert.Equal("Реле 2 [ X ]", StartTests.Field<Label>(t, "Rel2Lbl").Text);
		R.Key(Keys.Up, Keys.Up, Keys.Up, Keys.Return);
		Assert.Equal(0xFF, Bench.Bus[2].Relays);
		R.Key(Keys.Down, Keys.Return);
		Assert.Equal(0, Bench.Bus[2].Relays);
		// Gives the form time to poll the inputs before its first input label is read.
		Thread.Sleep(700);
		Assert.Matches(@"^1\. = [01]$", StartTests.Field<Label>(t, "D1Lbl").Text);
		R.Key(Keys.Escape);
		Assert.False(t.Visible);
		Assert.NotNull(Threads.General_interface);
	}

	[Fact]
	public void DeviceTreeListsBoardChannelsWithLiveState()
	{
		Choose("Тесты", "Тест устройств ввода-вывода");
		R.Key(Keys.Return, Keys.Return);
		TreeView tree = R.F.PeriferalTestTree;
		Thread.Sleep(1500);
		Assert.True(tree.Visible);
		// The tree's nodes are read on the UI thread through Invoke.
		R.F.Invoke((MethodInvoker)(() =>
		{
			Assert.StartsWith("-->> Плата д.вх./реле", tree.Nodes[0].Text);
			Assert.True(tree.Nodes[0].IsExpanded);
			Assert.Equal(16, tree.Nodes[0].Nodes.Count);
			// Nodes 0 to 7 are the inputs and 8 to 15 the relays, so the last one is relay 8,
			// shown as O or X.
			Assert.Matches("^Реле 8: [OX]$", tree.Nodes[0].Nodes[15].Text);
		}));
		R.Key(Keys.Escape);
		Assert.False(tree.Visible);
	}

	[Fact]
	public void UsbTestWritesAndReadsBackTheTestFile()
	{
		Choose("Тесты", "Тест USB");
		// One box is expected, answered with Return alone.
		Queue<bool> left = Answer(false);
		R.Key(Keys.Return);
		Assert.Empty(left);
		Assert.Equal(new[] { Constants_Enums.USBflashTestOkText }, Said);
		// The fourth line of the written test file must read back as the digits.
		Assert.Equal("1234567890", File.ReadAllLines(Stick + "USBtest.rmt")[3]);
		File.Delete(Stick + "USBtest.rmt");
	}

	[Fact]
	public void JournalsCopyPutsBothLogsOnTheStick()
	{
		string dir = Stick + "PMT" + R.F.Device.ZavNumber + @"_Logs\";
		Choose("Журналы", "Скопировать журналы на USB-flash");
		Queue<bool> left = Answer(true);
		R.Key(Keys.Return);
		Assert.Empty(left);
		Assert.True(File.Exists(dir + @"EventLog\10.log"));
		Assert.True(File.Exists(dir + @"ErrorLog\10.log"));
		Directory.Delete(dir, true);
	}

	[Fact]
	public void UpdateIsRefusedWithoutNewerFileOrFullRightsAndAskedForLaterDate()
	{
		string missing = Constants_Enums.NoUSBflashUpdateText;
		Choose("Обновление ПО", null);
		// Six boxes, all refused. No Update folder, then a lower version, then the same version
		// and date each give the missing-file text. The same version with a later date brings the
		// version question and UpdateText0, and with user ID 1 the last Return ends in the access
		// error.
		Queue<bool> left = Answer(false, false, false, false, false, false);
		R.Key(Keys.Return);
		Directory.CreateDirectory(Stick + "Update");
		foreach (string v in new[] { "2.4.0076\n01.09.2010", "2.4.0077\n27.08.2010", "2.4.0077\n28.08.2010" })
		{
			File.WriteAllText(Stick + @"Update\Update.rmt", v + "\n");
			R.Key(Keys.Return);
		}
		// The added user is made current only for the last Return, then ID 0 is set again for the
		// other tests.
		R.F.AccessC.AddUser("");
		R.F.AccessC.CurrentUserID = 1;
		R.Key(Keys.Return);
		R.F.AccessC.CurrentUserID = 0;
		Directory.Delete(Stick + "Update", true);
		Assert.Empty(left);
		Assert.Equal(new[] { missing, missing, missing, "Version: 2.4.0077 -> 2.4.0077 \nDate: 27.08.2010 -> 28.08.2010",
			Constants_Enums.UpdateText0, Constants_Enums.AccessErrorText }, Said);
		// No update was started, so the program is still running.
		Assert.True(R.F.Visible);
	}
}

[Collection("Recorder")]
public class UpdateTests
{
	[Fact]
	public void ConfirmedUpdateStopsThreadsAndEndsThenMainStartsUpdater()
	{
		// The update is confirmed, so the program must end on its own. This test starts its own
		// recorder instead of sharing the bench.
		bool made = !Directory.Exists(@"\Hard Disk");
		Directory.CreateDirectory(@"\Hard Disk\Update\Files");
		File.WriteAllText(@"\Hard Disk\Update\Update.rmt", "2.5.0001\r\n01.02.2011\r\n");
		List<string> said = new List<string>();
		try
		{
			using (Recorder r = new Recorder(true))
			{
				MessageForm m = r.F.NewMenu.Message;
				MethodInfo key = typeof(MessageForm).GetMethod("MenuKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
				// Every box is answered Да by pressing Left and then Return in its key handler.
				m.VisibleChanged += (s, e) =>
				{
					if (m.Visible) m.BeginInvoke((MethodInvoker)(() =>
					{
						said.Add(m.LabelText.Text);
						key.Invoke(m, new object[] { m, new KeyEventArgs(Keys.Left) });
						key.Invoke(m, new object[] { m, new KeyEventArgs(Keys.Return) });
					}));
				};
				r.Key(Keys.Up, Keys.Return);
				r.Ended();
				// Ended waits for Main to return. The archive thread is then gone, and End holds
				// the failed launch of the updater.
				Assert.Null(Threads.Arhivation_interface);
				Assert.Equal(new[] { "Version: 2.4.0077 -> 2.5.0001 \nDate: 27.08.2010 -> 01.02.2011", Constants_Enums.UpdateText1 }, said);
				Assert.Contains(@"\Storage Card\UpdatePMT59Programm.exe", Assert.IsType<Win32Exception>(r.End).Message);
			}
		}
		finally
		{
			Directory.Delete(made ? @"\Hard Disk" : @"\Hard Disk\Update", true);
		}
	}
}
