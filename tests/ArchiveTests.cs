/*
 * Tests of the archive (BD) and of the screen classes, run on a fresh DeviceVariables put into
 * MainForm.MForm for each test and put back in Dispose. The constructor opens the archive for
 * project ArchiveTests at T, ten seconds before midnight, so a record a few seconds later lands in
 * the next day's folder. The file sizes asserted below give 15 bytes per pen record and 7 per
 * setpoint record, in day folders named yyMMdd. Both classes share the xUnit collection
 * "Recorder", so their tests run one after another and never at the same time.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DB;
using DrawingVALMETRA;
using SELVETIX;
using SELVETIX.Variables;
using Xunit;

// The archive (DB.BD) and the screens through the recorder's own classes.
[Collection("Recorder")]
public class ArchiveTests : IDisposable
{
	/// <summary>
	/// Dir holds the live archive. Root + "{" + Prj is where CopyTo with false sets the archive
	/// aside. Usb stands for the copy target.
	/// </summary>
	const string Prj = "ArchiveTests", Root = @"\Storage Card\DB\", Dir = Root + Prj + @"\", Usb = @"\Storage Card\ArchiveTestsUsb";
	/// <summary>
	/// 23:59:50, so T+15 s is 00:00:05 on the next day: folders 300305 and 300306.
	/// </summary>
	static readonly DateTime T = new DateTime(2030, 3, 5, 23, 59, 50);
	/// <summary>
	/// old is the form's device, restored in Dispose so later tests see it again.
	/// </summary>
	readonly DeviceVariables Dev, old;
	readonly BD Db = new BD();
	readonly PenClass Pen;

	public ArchiveTests()
	{
		Recorder.Window();
		old = MainForm.MForm.Device;
		MainForm.MForm.Device = Dev = new DeviceVariables();
		Dev.PrjName = Prj;
		Pen = new PenClass(Dev, "P");
		// AddBlock and the reads below need the archive opened for this project first.
		Assert.True(Db.Initiate(Prj, T));
	}

	public void Dispose()
	{
		MainForm.MForm.Device = old;
		// Deletes the live archive, the set-aside copy, the copy target and the project folder.
		// The parent folders go next only if they are empty, so content that was already there
		// stays.
		foreach (string d in new[] { Dir, Root + "{" + Prj, Usb, Constants_Enums.PrjDir + Prj })
			if (Directory.Exists(d)) Directory.Delete(d, true);
		foreach (string d in new[] { Root, Constants_Enums.PrjDir })
			if (Directory.Exists(d) && Directory.GetFileSystemEntries(d).Length == 0) Directory.Delete(d);
	}

	void Write(params double[] v)
	{
		// Record i gets time T+i s, and a negative value gets error code 3 (else 0). Write(1.5,
		// 2.5) thus gives two records, 30 bytes in 300305\P.pen.
		for (int i = 0; i < v.Length; i++) Pen.arDB.Add(new PenData(T.AddSeconds(i), v[i], (byte)(v[i] < 0 ? 3 : 0)));
		Assert.True(Db.AddBlock(Pen), Db.LastErrorMsg);
	}

	[Fact]
	public void BlocksGoToDayFoldersAndAreReadBackAcrossTheDayDivide()
	{
		Write(1.5, 2.5);
		// T+15 s is past midnight, so the divide is reported and the next block goes to 300306: 2
		// records (30 bytes) before it, 1 (15 bytes) after.
		Assert.True(Db.CheckForDayDivide(T.AddSeconds(15)));
		Pen.arDB.Add(new PenData(T.AddSeconds(15), 3.5, 0));
		Assert.True(Db.AddBlock(Pen));
		Assert.Equal(30, new FileInfo(Dir + @"300305\P.pen").Length);
		Assert.Equal(15, new FileInfo(Dir + @"300306\P.pen").Length);
		Assert.StartsWith("{P}", File.ReadAllText(Dir + @"300306\pen.txt"));

		ArrayList a;
		Assert.True(Db.SetIndex(Pen, T.AddSeconds(1), 1));
		// From the record at T+1 forwards, a block of 2 takes 2.5 from 300305 and 3.5 from 300306,
		// so reads cross the day divide.
		Assert.True(Db.GetBlock(Pen, 2, out a));
		Assert.Equal(new[] { 2.5, 3.5 }, a.Cast<PenData>().Select(p => p.Value));
		Assert.Equal(T.AddSeconds(15), ((PenData)a[1]).DT);
		// the newest record, as «Просмотр последних данных» asks for it: past it the pointer stays on it
		Assert.False(Db.SetIndex(Pen, DateTime.MaxValue, -1));
		Assert.True(Db.GetBlock(Pen, -1, out a));
		Assert.Equal(3.5, ((PenData)a.Cast<PenData>().Single()).Value);
	}

	[Fact]
	public void AReadPastTheEndLeavesTheDayFileFreeForTheNextBlock()
	{
		// The one-record file is 15 bytes long, so iR = 15 puts the read at its end. The second
		// Write must still succeed after the failed read.
		Write(1.5);
		ArrayList a;
		Assert.True(Db.SetIndex(Pen, T, 1));
		Pen.iR = 15;
		Assert.False(Db.GetBlock(Pen, 1, out a));
		Write(2.5);
	}

	[Fact]
	public void TheRingTailIsMergedWholeWhenAChunkEndsAtItsEnd()
	{
		PenClass q = new PenClass(Dev, "Q");
		for (int i = 1; i <= 60; i++) q.arDB.Add(new PenData(T.AddSeconds(i), i, 0));
		// 60 records, 900 bytes, copied below as the ring's content.
		Assert.True(Db.AddBlock(q));
		byte[] records = File.ReadAllBytes(Dir + @"300305\Q.pen");
		Pen.arDB.Add(new PenData(T, 0, 0));
		Pen.arDB.Add(new PenData(T.AddSeconds(100), 0, 0));
		Assert.True(Db.AddBlock(Pen));
		// a 900-byte ring whose oldest record is at 600
		File.WriteAllBytes(Dir + @"300305\P.ptm", records.Skip(300).Concat(records.Take(300)).ToArray());
		Pen.iF = 600;
		Pen.arDBF.Add(new PenData(T.AddSeconds(61), 61, 0));
		Assert.True(Db.AddBlockF(Pen, 2), Db.LastErrorMsg);
		byte[] pen = File.ReadAllBytes(Dir + @"300305\P.pen");
		// 62 records, and bytes 15 to 915 equal Q's 60 records in time order, so the ring was read
		// from 600, wrapped to 0 and merged whole.
		Assert.Equal(62 * 15, pen.Length);
		Assert.Equal(records, pen.Skip(15).Take(900));
	}

	[Fact]
	public void SetpointChangesGoUnderTheirPenAndAreReadBack()
	{
		PenClass.UstClass u = new PenClass.UstClass(Pen, "U");
		u.arDB.Add(new SetData(T, true));
		u.arDB.Add(new SetData(T.AddSeconds(3), false));
		Assert.True(Db.AddBlock(u), Db.LastErrorMsg);
		// Two states in 14 bytes. The file sits in a subfolder named after the pen.
		Assert.Equal(14, new FileInfo(Dir + @"300305\P\U.ust").Length);
		ArrayList a;
		Assert.True(Db.SetIndex(u, T.AddSeconds(3), -1));
		// Read backwards from T+3, the block still comes back in time order.
		Assert.True(Db.GetBlock(u, -2, out a));
		Assert.Equal(new[] { true, false }, a.Cast<SetData>().Select(s => s.State));
	}

	[Fact]
	public void SearchFindsValueInRangeThenTheNextAndErrorsOnRequest()
	{
		// a day before, recorded without this pen
		Directory.CreateDirectory(Dir + "300304");
		// Records at T..T+3. The -1 is stored with error 3.
		Write(10, 55, -1, 60);
		PenData pd;
		// The first value in 50..70 is 55 at T+1. With true the search goes on from it to 60, and
		// a third call finds nothing more.
		Assert.True(Db.Search(Pen, DateTime.MinValue, DateTime.MinValue, 50, 70, 0, false, out pd));
		Assert.Equal(T.AddSeconds(1), pd.DT);
		Assert.True(Db.Search(Pen, DateTime.MinValue, DateTime.MinValue, 50, 70, 0, true, out pd));
		Assert.Equal(60, pd.Value);
		Assert.False(Db.Search(Pen, DateTime.MinValue, DateTime.MinValue, 50, 70, 0, true, out pd));
		// With the value range at double.MinValue and 1 in place of 0, the hit is the record
		// written with error 3.
		Assert.True(Db.Search(Pen, DateTime.MinValue, DateTime.MinValue, double.MinValue, double.MinValue, 1, false, out pd));
		Assert.Equal(3, pd.Error);
		// The start (T+2) is after the end (T), so nothing is found.
		Assert.False(Db.Search(Pen, T.AddSeconds(2), T, double.MinValue, double.MinValue, 0, false, out pd));
	}

	[Fact]
	public void CopyNewDataSetsArchiveAsideThenCopyOldAndDelete()
	{
		Write(1, 2);
		long size;
		// Copying new data also moves the archive aside: afterwards CopyExists is true and the
		// live day folder is empty.
		Assert.True(Db.CopyTo(Prj, Usb + @"\new", false), Db.LastErrorMsg);
		Assert.Equal(30, new FileInfo(Usb + @"\new\300305\P.pen").Length);
		Assert.True(Db.CopyExists(Prj));
		Assert.Empty(Directory.GetFileSystemEntries(Dir + "300305"));
		Assert.True(Db.GetSize(Prj, true, out size));
		// With true the size is that of the set-aside copy: the 30-byte pen file plus its pen.txt.
		Assert.Equal(30 + new FileInfo(Root + "{" + Prj + @"\300305\pen.txt").Length, size);
		Assert.True(Db.CopyTo(Prj, Usb + @"\old", true));
		Assert.True(File.Exists(Usb + @"\old\300305\P.pen"));
		Assert.True(Db.DelCopy());
		Assert.False(Db.CopyExists(Prj));
		Assert.True(Db.Del(Prj));
		Assert.False(Directory.Exists(Dir));
	}

	[Fact]
	public void ScreenSettingsAreSavedAndLoaded()
	{
		Dev.AddPen("");
		ScreenClass s = Dev.AddScreen("");
		s.AddPen(0, 0);
		s.AddDPen(0, 0);
		s.Set_Align(1);
		s.Graphic.PaperSpeed = 4;
		Assert.True(s.SaveSettings(true));
		// A new screen with the same Index reads what SaveSettings wrote. The pens come back as
		// the device's own objects (Assert.Same), not copies.
		ScreenClass r = new ScreenClass(Dev, "") { Index = s.Index };
		Assert.True(r.LoadSettings());
		Assert.Equal("Экран 1", r.Name);
		Assert.Equal(1, r.Align);
		Assert.Same(Dev.Pen[0], r.Pen[0]);
		Assert.Same(Dev.Pen[0], ((DPenClass)r.DPen.Cast<object>().Single()).Pen);
		Assert.Equal(4, r.Graphic.PaperSpeed);
	}

	[Fact]
	public void ABoardInputOnTheDiscreteStripDrawsItsBarWhenOn()
	{
		Dev.AddPeriferal("Плата д.вх./реле");
		PeriferalsClass p = (PeriferalsClass)Dev.Periferals[0];
		p.AddChannal("1");
		ScreenClass s = Dev.AddScreen("");
		// the board's first discrete input, as «Дискретные данные» adds it
		s.AddDPen(Dev.Pen.Count + Dev.Event.Count, 0);
		s.Graphic.Set_FontColor(2);
		using (Chart.DiskretForm f = new Chart.DiskretForm())
		{
			f.Show(s, 0, 0, 200, 300, 0);
			f.Refresh();
			((PeriferalsClass.Channal_class)p.Channal[0]).Value = 1;
			// With channel 1 set to 1, WorkAddVal draws the strip. The private back buffer is read
			// by reflection, in the pen's column just above TPBorder.
			f.WorkAddVal();
			BindingFlags priv = BindingFlags.NonPublic | BindingFlags.Instance;
			Bitmap b = (Bitmap)typeof(GraphicsVALMETRA).GetField("Buffer", priv).GetValue(typeof(Chart.DiskretForm).GetField("Graphik", priv).GetValue(f));
			int row = (int)typeof(Chart.DiskretForm).GetField("TPBorder", priv).GetValue(f) - 1;
			DPenClass d = (DPenClass)s.DPen[0];
			Assert.Equal(Color.Red.ToArgb(), b.GetPixel((d.Xlo + d.Xhi) / 2, row).ToArgb());
			f.End();
		}
	}

	[Fact]
	public void ARelayPickedForTheDiscreteStripIsThatRelay()
	{
		Dev.AddPeriferal("Плата д.вх./реле");
		PeriferalsClass p = (PeriferalsClass)Dev.Periferals[0];
		p.AddChannal("1");
		p.AddChannal("2");
		p.AddChannal("2");
		ScreenClass s = Dev.AddScreen("");
		// «Реле 1», the second row of the board's list in «Выбор данных»
		s.AddDPen(Dev.Pen.Count + Dev.Event.Count, 1);
		// Channels are "1", "2", "2", and row 1 gives Channal[1], the first channel named "2".
		Assert.Same(p.Channal[1], ((DPenClass)s.DPen[0]).Channal);
	}

	[Fact]
	public void PaperScrollMovesOnlyTheCopiedBand()
	{
		using (Panel p = new Panel { BackColor = Color.White, Size = new Size(100, 60) })
		using (GraphicsVALMETRA g = GraphicsVALMETRA.FromControl(p))
		{
			g.DrawLine(new PenVALMETRA(Color.Red), 0, 2, 99, 2);
			g.DrawLine(new PenVALMETRA(Color.Blue), 0, 20, 99, 20);
			// Asserted: the red line at row 2 stays, the blue line at row 20 ends up at row 21,
			// row 20 turns white and row 55 stays white.
			g.CopyGraphics(g, 0, 20, 100, 30, 0, 19);
			Bitmap b = (Bitmap)typeof(GraphicsVALMETRA).GetField("Buffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g);
			Assert.Equal(Color.Red.ToArgb(), b.GetPixel(50, 2).ToArgb());
			Assert.Equal(Color.White.ToArgb(), b.GetPixel(50, 20).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(50, 21).ToArgb());
			Assert.Equal(Color.White.ToArgb(), b.GetPixel(50, 55).ToArgb());
		}
	}
}

// A screen shown by the running recorder, driven from its control panel.
[Collection("Recorder")]
public class ScreenTests
{
	[Fact]
	public void ScreenPlacesTableOverGraphAndPanelSwitchesSpeedArchiveAndScreen()
	{
		using (Recorder r = new Recorder(true))
		{
			DeviceVariables d = r.F.Device;
			// The setup runs on the form's thread through Invoke. The Sleep gives the screen time
			// to lay out before its bounds are read.
			r.F.Invoke((MethodInvoker)(() =>
			{
				d.AddPen("");
				d.AddScreen("").AddPen(0, 0);
				d.AddScreen("");
				r.F.MenuMode = false;
				d.ShowScreen();
			}));
			Thread.Sleep(1000);
			// The asserts take a 600-pixel-high form: the table sits under the status bar and the
			// graph fills the rest down to the control panel.
			int top = r.F.StatusBar.Height, bottom = 600 - r.F.ControlPnl.Height;
			Assert.Equal(top, r.F.TableF.Top);
			Assert.Equal(r.F.TableF.Bottom, r.F.GraphikF.Top);
			Assert.Equal(bottom, r.F.GraphikF.Bottom);
			Assert.Equal(7, r.F.CountPunkts);
			// from «Далее» (7): «Назад», «>» raises the paper speed and shows its label
			byte speed = d.SelectedScreen().Graphic.PaperSpeed;
			r.Key(Keys.Left, Keys.Left, Keys.Return);
			Assert.Equal(speed + 1, d.SelectedScreen().Graphic.PaperSpeed);
			Assert.Equal(Constants_Enums.PaperSpeed[speed + 1], r.F.PSpeedTxt.Text);
			// «АРХИВ» (2) turns the graph to archive data and back
			r.Key(Keys.Left, Keys.Left, Keys.Left, Keys.Return);
			Assert.Equal(1, d.TypeOfScreenData);
			r.Key(Keys.Return);
			Assert.Equal(0, d.TypeOfScreenData);
			// Two more steps left reach the screen switch, moving to screen index 1, shown as "2".
			r.Key(Keys.Left, Keys.Left, Keys.Return);
			Assert.Equal(1, d.ActiveScreen);
			Assert.Equal("2", r.F.ScrNumTxt.Text);
		}
	}
}
