/*
 * Tests of the settings menu, of users and of project saving, each on a device made by NewDevice
 * with a fresh Identify_User_class in MainForm.MForm. Saved files go under \Storage Card\Projects.
 * At construction the class records the folders that do not exist yet, the current
 * LastProjName.rmt and whether the "comm" registry key exists. Dispose uses them to delete only
 * what the tests created and to put the last project name back.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Menu;
using Menu.VirtualKeyboard;
using MenuVALMETRA;
using RMTMenu;
using SELVETIX;
using SELVETIX.Variables;
using Xunit;
using User = SELVETIX.Variables.Identify_User_class.UserClass;

public class MenuTests : IDisposable
{
	const string Prj = @"\Storage Card\Projects\";
	/// <summary>
	/// Read at construction so Dispose can write the same text back or delete a file the tests
	/// made.
	/// </summary>
	readonly string LastPrj = File.Exists(Prj + "LastProjName.rmt") ? File.ReadAllText(Prj + "LastProjName.rmt") : null;
	// what the tests may create, and whether it was there before
	readonly string[] Made = new[] { @"Projects", @"Projects\Users", @"Projects\Users\0", @"Projects\Users\41", @"Projects\Users\42",
		@"Projects\MT_a", @"Projects\MT_b", @"Projects\MT_dev", @"DB", @"DB\MT_dev" }
		.Select(p => @"\Storage Card\" + p).Where(p => !Directory.Exists(p)).ToArray();
	/// <summary>
	/// Noted at construction, so Dispose removes the key tree only if the tests created it.
	/// </summary>
	readonly bool Comm = Registry.LocalMachine.OpenSubKey("comm") != null;	// the adapter keys LoadProject writes

	static DeviceVariables NewDevice()
	{
		Recorder.Window();
		Directory.CreateDirectory(Prj);
		// Each device starts with its own user list, not with users left by another test.
		MainForm.MForm.AccessC = new Identify_User_class();
		return new DeviceVariables();
	}

	// the menu as CreateMenu builds it, on its own device (RMT_Menu takes MForm.Device when made)
	static RMT_Menu NewMenu(out DeviceVariables d)
	{
		d = NewDevice();
		// The form's device is swapped only while RMT_Menu is constructed and is put back before
		// CreateMenu. The lock keeps another caller from swapping it at the same moment.
		lock (typeof(MainForm))
		{
			DeviceVariables keep = MainForm.MForm.Device;
			MainForm.MForm.Device = d;
			RMT_Menu m = new RMT_Menu();
			MainForm.MForm.Device = keep;
			m.CreateMenu();
			return m;
		}
	}

	static void Press(RMT_Menu m, params Keys[] keys)
	{
		// Keys go straight to the menu's handler, so no window focus is needed.
		foreach (Keys k in keys) m.menu.OnMenuKeyDown(new KeyEventArgs(k));
	}

	public void Dispose()
	{
		if (LastPrj != null) File.WriteAllText(Prj + "LastProjName.rmt", LastPrj);
		else if (File.Exists(Prj + "LastProjName.rmt")) File.Delete(Prj + "LastProjName.rmt");
		foreach (string p in Enumerable.Reverse(Made))
			if (Directory.Exists(p)) Directory.Delete(p, true);
		// With false, a missing key raises no error.
		if (!Comm) Registry.LocalMachine.DeleteSubKeyTree("comm", false);
	}

	[Fact]
	public void UserIsSavedLoadedAndChecksThePassword()
	{
		NewDevice();
		// Index 41 matches the folder Users\41 in Made, which DeleteSettings removes at the end.
		User u = new User("Оператор", "") { Index = 41 };
		u.Set_Password("12");
		u.AddAccessedElement(4);
		Assert.True(u.SaveSettings());

		User r = new User("", "") { Index = 41 };
		Assert.True(r.LoadSettings());
		Assert.Equal("Оператор", r.Name);
		Assert.False(r.IsCorrectPassword("1"));
		Assert.True(r.IsCorrectPassword("12"));
		Assert.False(r.Supervizored);
		// Only element 4 was granted, so 7 is refused.
		Assert.True(r.AccessGrantedFor(4));
		Assert.False(r.AccessGrantedFor(7));
		r.DeleteSettings();
		Assert.False(Directory.Exists(Prj + @"Users\41"));
	}

	[Fact]
	public void UsersAndHiddenSettingsComeBackAtStart()
	{
		DeviceVariables d = NewDevice();
		Identify_User_class acc = MainForm.MForm.AccessC;
		acc.AddUser("");
		User u = (User)acc.User[1];
		u.Index = 42;
		u.Set_Name("Оператор");
		d.Set_SlotCount("9");
		d.Set_KbdHook(1);
		// Saves the user list and the hidden settings, here slot count 9 and keyboard hook 1.
		// LoadLastProjName on a second device reads them back.
		Assert.True(d.SaveCurrProjName());

		DeviceVariables e = NewDevice();
		Assert.True(e.LoadLastProjName());
		Assert.Equal(new object[] { (byte)9, (byte)1 }, new object[] { e.SlotCount, e.KbdHook });
		Assert.Contains(MainForm.MForm.AccessC.User.Cast<User>(), x => x.Name == "Оператор" && x.Index == 42);
		Assert.Equal("Администратор", ((User)MainForm.MForm.AccessC.User[0]).Name);
	}

	[Fact]
	public void SettingsRowsFollowTheRightsOfTheUser()
	{
		DeviceVariables d;
		RMT_Menu m = NewMenu(out d);
		Identify_User_class acc = MainForm.MForm.AccessC;
		User u = new User("Техник", "5");
		u.AddAccessedElement(4);	// «Перья»
		acc.User.Add(u);
		// Index 1 in acc.User is read as the current user, here meant to be the technician just
		// added with only element 4 (the pens).
		acc.CurrentUserID = 1;
		m.menu.BaseNode.Show();
		SubMenuPanel main = m.menu.BaseNode, settings = main.GetItem(3).NextPanel;
		Assert.False(main.GetItem(6).Visible);	// «Обновление ПО»
		// Each Down skips the rows this user has no right to, so the selection jumps from row 0 to
		// row 3.
		Press(m, Keys.Down, Keys.Down);	// «Архивы» is closed
		Assert.Equal(3, main.SelectedIndex);
		Press(m, Keys.Enter, Keys.Down);
		Assert.Equal(3, settings.SelectedIndex);	// relays, current outputs, recorder settings closed
		Press(m, Keys.Down);
		Assert.Equal(7, settings.SelectedIndex);	// events, reports, screens closed; users always open
		Press(m, Keys.Down);
		Assert.Equal(3, settings.SelectedIndex);	// configuration rows hidden
		Assert.False(main.GetItem(4).NextPanel.GetItem(3).Visible);	// «Скрытые настройки»
	}

	[Fact]
	public void HiddenSettingsShowOnlyForTheSupervisor()
	{
		DeviceVariables d;
		RMT_Menu m = NewMenu(out d);
		Identify_User_class acc = MainForm.MForm.AccessC;
		acc.CurrentUserID = 0;
		Assert.True(acc.CurrentUser.IsCorrectPassword("<SUPERVISOR_PASSWORD>"));
		m.menu.BaseNode.Show();
		// Right after the supervisor's password is checked, the hidden row is visible. After "0"
		// and a Redraw it is hidden again, so visibility follows the last password checked.
		Assert.True(m.menu.BaseNode.GetItem(4).NextPanel.GetItem(3).Visible);
		Assert.True(acc.CurrentUser.IsCorrectPassword("0"));
		m.menu.BaseNode.Redraw();
		Assert.False(m.menu.BaseNode.GetItem(4).NextPanel.GetItem(3).Visible);
	}

	[Fact]
	public void AccessListDropsADeletedUser()
	{
		DeviceVariables d;
		RMT_Menu m = NewMenu(out d);
		Identify_User_class acc = MainForm.MForm.AccessC;
		while (acc.User.Count < acc.MaxUserCount) acc.AddUser("");
		acc.CurrentUserID = 0;
		m.menu.BaseNode.Show();
		Press(m, Keys.Enter);
		SubMenuPanel access = m.menu.BaseNode.GetItem(0).NextPanel;
		Assert.True(access.GetItem(19).Visible);
		acc.User.RemoveAt(19);
		// Going back and in again rebuilds the panel without the removed user.
		Press(m, Keys.Left, Keys.Enter);
		Assert.False(access.GetItem(19).Visible);
	}

	[Fact]
	public void LoadListOffersTheOtherSavedConfigurations()
	{
		DeviceVariables d;
		RMT_Menu m = NewMenu(out d);
		MainForm.MForm.AccessC.CurrentUserID = 0;
		Assert.True(d.SaveProject("MT_a", false, true));
		// MT_b, saved last, is the current configuration and must not be offered.
		Assert.True(d.SaveProject("MT_b", false, true));	// the current one
		m.menu.BaseNode.Show();
		Press(m, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
		Press(m, Enumerable.Repeat(Keys.Down, 9).Concat(new[] { Keys.Enter }).ToArray());
		SubMenuPanel list = m.menu.BaseNode.GetItem(3).NextPanel.GetItem(10).NextPanel;
		// Only visible rows count. The list must hold neither the Users folder nor any name with a
		// path separator.
		string[] names = Enumerable.Range(0, list.ItemsCount).Select(list.GetItem).Where(i => i.Visible).Select(i => i.Name).ToArray();
		Assert.Contains("MT_a", names);
		Assert.DoesNotContain("MT_b", names);
		Assert.DoesNotContain("Users", names);
		Assert.All(names, n => Assert.DoesNotContain("/", n));
	}

	[Fact]
	public void RefusedEventFormulaLeavesThePreviousOne()
	{
		DeviceVariables d;
		RMT_Menu m = NewMenu(out d);
		EventClass ev = (EventClass)d.Event[0];
		ev.Set_Calc("1>0");
		MainForm.MForm.AccessC.CurrentUserID = 0;
		Assert.True(MainForm.MForm.AccessC.CurrentUser.IsCorrectPassword("0"));
		// Each message shown is closed as soon as it appears, so the refusal does not stop the
		// test.
		m.Message.VisibleChanged += (s, e) => { if (m.Message.Visible) m.Message.BeginInvoke((MethodInvoker)m.Message.Close); };
		m.menu.BaseNode.Show();
		SubMenuPanel p = m.menu.BaseNode;
		foreach (string row in new[] { "Настройки", "События", ev.Name, "Расчёт: " })
		{
			if (row != "Настройки") { Press(m, Keys.Right); p = p.SelectedItem.NextPanel; }
			// At each level at most 9 Downs are pressed to find the row by its name. Right opens
			// the row's next panel.
			for (int i = 0; i < 9 && p.SelectedItem.Name != row; i++) Press(m, Keys.Down);
		}
		((VirtualKeyboardFullForm.Set_Val_Handler)p.SelectedItem.ItemObject)("1>(0");
		Assert.Equal("1>0", ev.Get_Calc());
	}

	[Fact]
	public void DeviceAndPortSettingsSurviveARestart()
	{
		DeviceVariables d = NewDevice();
		d.Set_DeviceName("Котельная");
		d.Set_DevAddr("17");
		d.Set_ExtDevEn(1);
		d.Set_MaxAddrSearch("30");
		d.Set_MinAddrSearch("5");
		d.Set_ScreenScroll(3);
		d.Set_ScrSaveOnTime(1);
		d.Set_WaitTime("7");
		d.Set_PostTimeF(new TimeSpan(0, 1, 3));
		d.OutCOM_Protocol = ProtocolType.ZalvorioASCII;
		d.OutCOM_Parity = 2;
		d.OutCOM_StopBits = 1;
		Assert.True(d.SaveProject("MT_dev", false, true));

		DeviceVariables e = NewDevice();
		Assert.True(e.LoadProject("MT_dev", false));
		// The expected values are listed in the order read below, with Min before Max, while the
		// setters ran Max first.
		Assert.Equal(new object[] { "Котельная", "17", (byte)1, "5", "30", (byte)3, (byte)1, "7", new TimeSpan(0, 1, 3), ProtocolType.ZalvorioASCII, (byte)2, (byte)1 },
			new object[] { e.DeviceName, e.Get_DevAddr(), e.ExtDevEn, e.Getstr_MinAddrSearch(), e.Getstr_MaxAddrSearch(), e.ScreenScroll, e.ScrSaveOnTime,
				e.Get_strWaitTime(), e.PostTimeF, e.OutCOM_Protocol, e.OutCOM_Parity, e.OutCOM_StopBits });
	}

	[Fact]
	public void ComSpeedSetForTheDeviceReachesThePort()
	{
		DeviceVariables d = NewDevice();
		// The port stub opens the device path named in SELVETIX_COM1. Clearing the variable
		// afterwards leaves the opened port in place.
		Environment.SetEnvironmentVariable("SELVETIX_COM1", "/dev/null");
		d.oCOM = new COM_port();
		Assert.True(d.oCOM.Open(Constants_Enums.COMout, 9600, 0));
		Environment.SetEnvironmentVariable("SELVETIX_COM1", null);
		d.Set_OutCOM_BaudRate(7);
		object port = typeof(COM_port).GetField("port", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d.oCOM);
		// Index 7 of ComSpeed must reach the port stub's LineSettings[0] (baud rate), read by
		// reflection.
		Assert.Equal(Constants_Enums.ComSpeed[7], ((int[])port.GetType().GetField("LineSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(port))[0]);
	}
}
