/*
 * Starts the real program through MainForm.Main on its own STA thread, drives it with keypad keys
 * sent to its private key handlers, and checks the screens, the card files and the logs. Recorder
 * waits until the main form and menu are built and the start form is gone. Dispose ends the
 * program, stops the background threads, unhooks the form from the static events and empties the
 * card folders. Classes in the Recorder collection run one at a time, since they share
 * MainForm.MForm, the threads and the card folders.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SELVETIX;
using SELVETIX.Variables;
using Xunit;

[CollectionDefinition("Recorder", DisableParallelization = true)]
public class RecorderRuns { }

// The recorder started by Main, as a user starts it; ended in Dispose.
public class Recorder : IDisposable
{
	public const string Card = @"\Storage Card\";
	public MainForm F;
	public Exception End;
	/// <summary>
	/// The form that was current before, used to tell when Main has made its own and restored on
	/// Dispose.
	/// </summary>
	readonly MainForm old = MainForm.MForm;
	readonly Thread run;

	public Recorder(bool fresh)
	{
		if (fresh) Clean();
		// Any exception out of Main is kept in End, which the update tests read after the program
		// ends.
		run = new Thread(() => { try { MainForm.Main(); } catch (Exception e) { End = e; } });
		// Windows Forms needs a single-threaded apartment on its UI thread.
		run.SetApartmentState(ApartmentState.STA);
		run.Start();
		while (run.IsAlive && (MainForm.MForm == old || MainForm.MForm.NewMenu == null || MainForm.MForm.StartForm != null)) Thread.Sleep(100);
		// The wait above ends once Main has replaced the form, built the menu and dropped the
		// start form, or once the thread dies, in which case this fails with End's text.
		Assert.True(run.IsAlive, "" + End);
		F = MainForm.MForm;
		Thread.Sleep(1500);
	}

	// keys as the keypad sends them to MainForm's KeyDown
	public void Key(params Keys[] keys)
	{
		// Invoke runs each key on the UI thread and waits, so every key is handled before the next
		// is sent.
		foreach (Keys k in keys)
			F.Invoke((MethodInvoker)(() => typeof(MainForm).GetMethod("MainForm_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(F, new object[] { F, new KeyEventArgs(k) })));
	}

	// Down, and Right into each next panel, to the menu row of each name in turn
	public void Row(params string[] names)
	{
		MenuVALMETRA.SubMenuPanel p = F.NewMenu.menu.BaseNode;
		foreach (string name in names)
		{
			// Only names after the first step Right into the selected row's next panel. Each
			// search is capped at 40 Down keys and then asserted.
			if (name != names[0]) { Key(Keys.Right); p = p.SelectedItem.NextPanel; }
			for (int i = 0; i < 40 && p.SelectedItem.Name != name; i++) Key(Keys.Down);
			Assert.Equal(name, p.SelectedItem.Name);
		}
	}

	// Enter on a row that opens the modal dialog d; once it is shown and ready, the keys go to its own key handler
	public void Dialog(Form d, string handler, Func<bool> ready, params Keys[] keys)
	{
		// BeginInvoke queues the Enter without waiting, since the modal dialog it opens would
		// block an Invoke until closed. The polling Invoke below still runs because the dialog
		// pumps the UI thread's messages.
		F.BeginInvoke((MethodInvoker)(() => Key(Keys.Return)));
		// Polls every 100 ms and fails after 100 tries, about 10 seconds.
		for (int t = 0; !(bool)F.Invoke((Func<bool>)(() => d.Visible && ready())); t++) { Assert.True(t < 100, d.Text + " not shown"); Thread.Sleep(100); }
		F.Invoke((MethodInvoker)(() => { foreach (Keys k in keys) d.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(d, new object[] { d, new KeyEventArgs(k) }); }));
	}

	public void Ended()
	{
		// Fails if Main has not returned within 20 seconds.
		Assert.True(run.Join(20000));
	}

	public void Dispose()
	{
		// Application.Exit must run on the UI thread, and the join waits up to 20 seconds for Main
		// to return.
		if (run.IsAlive) { F.Invoke((MethodInvoker)Application.Exit); run.Join(20000); }
		Threads.StopThreads();
		Threads.StopWatchDog();
		// StopThreads leaves the external port answering $5 until a start; the next test's program starts fresh
		typeof(Threads).GetField("RefreshDevTreeEnable", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		// These static events outlive the form, so its handlers are removed before the next
		// program starts.
		Constants_Enums.ErrorEvent -= F.OnError;
		Constants_Enums.EVENTEvent -= F.OnEvent;
		MainForm.MForm = old;
		Clean();
	}

	// a main window without a start, for the tests that use the program's classes alone
	public static void Window()
	{
		// The lock is needed because classes outside the Recorder collection may call this in
		// parallel. A form is made when there is none or when the current one has no StartForm, as
		// a started program's form has.
		lock (typeof(MainForm))
			if (MainForm.MForm == null || MainForm.MForm.StartForm == null)
			{
				MainForm.MForm = new MainForm();
				MainForm.MForm.StartForm = new StartDemoForm();
			}
	}

	public static void Clean()
	{
		// Only these three folders are removed, and everything else on the card stays.
		foreach (string d in new[] { "Projects", "Logs", "DB" })
			if (Directory.Exists(Card + d)) Directory.Delete(Card + d, true);
	}
}

[Collection("Recorder")]
public class StartTests : IClassFixture<StartTests.FreshCard>
{
	/// <summary>
	/// A class fixture, so every test in StartTests sees one program started on a clean card, in
	/// whatever state earlier tests left it.
	/// </summary>
	public class FreshCard : Recorder { public FreshCard() : base(true) { } }

	readonly Recorder R;
	public StartTests(FreshCard r) { R = r; }

	internal static T Field<T>(object o, string name)
	{
		// Reads a public or private instance field by name. A misspelt name makes GetField return
		// null and throws NullReferenceException.
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);
	}

	[Fact]
	public void FirstStartSavesNewProjectAndShowsMenuAndStatusBar()
	{
		// With the card cleaned, the first start saves a project named New project and records it
		// as the last project.
		Assert.Equal("New project", File.ReadAllLines(Recorder.Card + @"Projects\LastProjName.rmt")[0]);
		Assert.True(File.Exists(Recorder.Card + @"Projects\New project\Device.rmt"));
		Assert.True(R.F.MenuMode);
		Assert.False(R.F.ControlPnl.Visible);
		Assert.Equal("Главное меню ( Администратор )", R.F.ModeNameLbl.Text);
		Assert.Equal("Регистратор ( New project ) ", Field<Label>(R.F, "DevNameLbl").Text);
		Assert.Matches(@"^\d\d\.\d\d\.\d{4}   \d\d:\d\d:\d\d$", Field<Label>(R.F, "MainFormDateTimeLabel").Text);
		Assert.Contains(R.F.EventLog.Items.Cast<string>(), s => s.EndsWith("ВКЛЮЧЕНИЕ ПИТАНИЯ ПРИБОРА---------------"));
		Assert.Contains("ВКЛЮЧЕНИЕ ПИТАНИЯ", File.ReadAllText(Recorder.Card + @"Logs\EventLog\10.log"));
		// The missing Projects folder at start is logged as an error. 10.log is the newest log
		// file, as the rotation test shows.
		Assert.Contains("Папка 'Projects' не найдена", File.ReadAllText(Recorder.Card + @"Logs\ErrorLog\10.log"));
	}

	[Fact]
	public void MenuKeysOpenTheTwoJournalViewers()
	{
		MenuVALMETRA.SubMenuPanel root = R.F.NewMenu.menu.BaseNode;
		R.Key(Keys.Down, Keys.Down, Keys.Down, Keys.Down);
		Assert.Equal("Журналы", root.SelectedItem.Name);
		// Right opens the Журналы panel on its first row, the error log, and Escape, Down, Return
		// then opens the event log below it.
		R.Key(Keys.Right, Keys.Return);
		Assert.True(R.F.ErrorLog.Visible);
		R.Key(Keys.Escape, Keys.Down, Keys.Return);
		Assert.False(R.F.ErrorLog.Visible);
		Assert.True(R.F.EventLog.Visible);
		Assert.Equal(R.F.EventLog.Items.Count, File.ReadAllLines(Recorder.Card + @"Logs\EventLog\10.log").Length);
		// Escape closes the viewer, Left returns to the root, and four Ups undo the four Downs
		// back to the first item.
		R.Key(Keys.Escape, Keys.Left, Keys.Up, Keys.Up, Keys.Up, Keys.Up);
		Assert.False(R.F.EventLog.Visible);
		Assert.True(root.Focused);
		Assert.Equal("Доступ", root.SelectedItem.Name);
	}

	[Fact]
	public void DateAndTimeRowSetsTheClock()
	{
		string file = Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".selvetix_clock_offset");
		// The clock offset file is kept and written back, so the year change does not outlast the
		// test.
		string old = File.Exists(file) ? File.ReadAllText(file) : null;
		Form f = Field<Form>(R.F.NewMenu, "DateTimeSelForm");
		TextBox year = Field<TextBox>(f, "Year");
		DateTime before = Menu.Time.GetDateTime();
		try
		{
			// The Dialog call waits until the form shows the current year, so its keys act on a
			// filled-in form.
			R.Row("Настройки", "Настройки регистратора", "Ввод времени и даты");
			// once the form shows the clock: to «Год», one up, Enter
			R.Dialog(f, "TestsMenuForm_KeyDown", () => year.Text.Trim() == before.Year.ToString(), Keys.Right, Keys.Right, Keys.Up, Keys.Return);
			// These keys return to the root's first item, which is asserted after the finally
			// block.
			R.Key(Keys.Left, Keys.Left, Keys.Up, Keys.Up, Keys.Up);
			Assert.False(f.Visible);
			// The new time must be one year ahead, within -1 to 10 seconds to allow for the run
			// time.
			Assert.InRange((Menu.Time.GetDateTime() - before.AddYears(1)).TotalSeconds, -1, 10);
			Assert.InRange((R.F.Device.Now_Time - before.AddYears(1)).TotalSeconds, -1, 10);
		}
		finally
		{
			if (old != null) File.WriteAllText(file, old);
			else File.Delete(file);
			// Puts the device time back in step with the restored clock.
			R.F.Device.Set_Time(Menu.Time.GetDateTime());
		}
		Assert.True(R.F.NewMenu.menu.BaseNode.Focused);
		Assert.Equal(0, R.F.NewMenu.menu.BaseNode.SelectedIndex);
	}

	[Fact]
	public void PrintScreenSavesTheFirstFreeImageAs16BitBmp()
	{
		bool made = !Directory.Exists(@"\Hard Disk");
		Directory.CreateDirectory(@"\Hard Disk");
		// An existing image1.bmp makes image2.bmp the first free name.
		File.WriteAllText(@"\Hard Disk\image1.bmp", "");
		try
		{
			R.Key(Keys.PrintScreen);
			byte[] b = File.ReadAllBytes(@"\Hard Disk\image2.bmp");
			// 54 header bytes plus 800×600 pixels at 2 bytes each is 960054 bytes, and offset 28
			// is the BMP bits-per-pixel field.
			Assert.Equal(54 + 800 * 600 * 2, b.Length);
			Assert.Equal(16, BitConverter.ToInt16(b, 28));
			// the top row is the file's last: the black status bar, then the grey form at the right edge
			Assert.Equal(0, BitConverter.ToUInt16(b, 54 + 599 * 1600));
			Assert.Equal(0x4210, BitConverter.ToUInt16(b, 54 + 300 * 1600 + 795 * 2));
		}
		finally
		{
			File.Delete(@"\Hard Disk\image1.bmp");
			File.Delete(@"\Hard Disk\image2.bmp");
			if (made) Directory.Delete(@"\Hard Disk");
		}
	}
}

[Collection("Recorder")]
public class SecondStartTests
{
	[Fact]
	public void SecondStartLoadsSavedProjectAndF11EndsThenStartsUpdate()
	{
		Recorder.Clean();
		MainForm old = MainForm.MForm;
		// A temporary main form with a StartForm is current while the project is built and saved.
		// The previous form is put back before the program starts.
		MainForm.MForm = new MainForm();
		MainForm.MForm.StartForm = new StartDemoForm();
		DeviceVariables d = new DeviceVariables();
		d.Set_DeviceName("Самописец");
		d.AddScreen("");
		Assert.True(d.SaveProject("Цех 2", true, false));
		MainForm.MForm = old;

		// false keeps the card, so Main loads the saved project and opens on the control panel
		// instead of the menu.
		using (Recorder r = new Recorder(false))
		{
			Assert.Equal("Цех 2", r.F.Device.PrjName);
			Assert.Equal("Самописец", r.F.Device.DeviceName);
			Assert.False(r.F.MenuMode);
			Assert.True(r.F.ControlPnl.Visible);
			// F11 ends the program, and the updater launch that follows fails, leaving a
			// Win32Exception in End.
			r.Key(Keys.F11);
			r.Ended();
			Win32Exception e = Assert.IsType<Win32Exception>(r.End);
			Assert.Contains(@"\Storage Card\UpdatePMT59Programm.exe", e.Message);
		}
	}
}

[Collection("Recorder")]
public class JournalTests : IDisposable
{
	const string Dir = @"\Storage Card\Logs\";

	static void Save(string method, string line)
	{
		// Calls the private save method on a new MainForm with a one-line list.
		typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new MainForm(), new object[] { new System.Collections.ArrayList { line } });
	}

	public void Dispose() { Recorder.Clean(); }

	[Fact]
	public void EventLogRotatesElevenFilesAtMaxFileLength()
	{
		Directory.CreateDirectory(Dir + "EventLog");
		for (int i = 0; i < 10; i++) File.WriteAllText(Dir + @"EventLog\" + i + ".log", i + "\n");
		// A 5000-byte current file forces rotation: each file moves one number down, the old 0.log
		// is dropped and a new 10.log starts with the line.
		File.WriteAllText(Dir + @"EventLog\10.log", new string('x', 5000));
		Save("SaveEventLog", "новое");
		Assert.Equal("новое\n", File.ReadAllText(Dir + @"EventLog\10.log"));
		Assert.Equal(5000, new FileInfo(Dir + @"EventLog\9.log").Length);
		Assert.Equal("1\n", File.ReadAllText(Dir + @"EventLog\0.log"));
		Assert.Equal(11, Directory.GetFiles(Dir + "EventLog").Length);
	}

	[Fact]
	public void ErrorLogAppendsBelowMaxFileLength()
	{
		Directory.CreateDirectory(Dir + "ErrorLog");
		// A 4999-byte current file gets the line appended, and no other file is made.
		File.WriteAllText(Dir + @"ErrorLog\10.log", new string('x', 4998) + "\n");
		Save("SaveErrorLog", "ошибка");
		Assert.EndsWith("x\nошибка\n", File.ReadAllText(Dir + @"ErrorLog\10.log"));
		Assert.Single(Directory.GetFiles(Dir + "ErrorLog"));
	}
}

[Collection("Recorder")]
public class FormResourceTests
{
	static System.Collections.Generic.IEnumerable<Control> All(Control c)
	{
		// Yields each child and then all of its descendants, depth first.
		return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
	}

	[Fact]
	public void EveryFormShowsThePicturesOfItsResources()
	{
		MainForm old = MainForm.MForm;
		// A new MainForm is current while the forms are built, and the old one is restored
		// afterwards.
		MainForm.MForm = new MainForm();
		try
		{
			// Only Form types with a parameterless constructor are built. Each named PictureBox
			// must have an image, and the failure message names the form and the box.
			foreach (Type t in typeof(MainForm).Assembly.GetTypes().Where(t => typeof(Form).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
				using (Form f = (Form)Activator.CreateInstance(t))
					foreach (PictureBox p in All(f).OfType<PictureBox>().Where(p => p.Name != ""))
						Assert.True(p.Image != null, t.Name + "." + p.Name);
		}
		finally { MainForm.MForm = old; }
	}
}
