/*
 * Runs the recorder's pen, formula, relay, setpoint and report classes directly on a fresh
 * DeviceVariables per test, without starting the program. The constructor makes that device the
 * main form's device so objects built during the test bind to it. Dispose puts back the previous
 * device and HOME, then deletes the clock, project and report folders, removing the shared parents
 * only when left empty. Formulas name their inputs D1, D2 and so on in the order they were added.
 */
using System;
using System.IO;
using SELVETIX;
using SELVETIX.Variables;
using Xunit;

// Pens, setpoints, events, relays and reports through the recorder's own classes.
[Collection("Recorder")]
public class PensTests : IDisposable
{
	const string Prj = "PensTests";
	readonly DeviceVariables Dev, old;
	readonly string home = Environment.GetEnvironmentVariable("HOME");
	/// <summary>
	/// Used as HOME by the periodic report test while it sets the clock, and deleted in Dispose.
	/// </summary>
	readonly string clock = Path.Combine(Path.GetTempPath(), "PensTestsClock");

	public PensTests()
	{
		Recorder.Window();
		old = MainForm.MForm.Device;
		MainForm.MForm.Device = Dev = new DeviceVariables();
		Dev.PrjName = Prj;
	}

	public void Dispose()
	{
		MainForm.MForm.Device = old;
		Environment.SetEnvironmentVariable("HOME", home);
		foreach (string d in new[] { clock, Constants_Enums.PrjDir + Prj, @"\Storage Card\Reports\" + Prj })
			if (Directory.Exists(d)) Directory.Delete(d, true);
		// The parents may hold other projects or reports, so they are removed only when nothing is
		// left in them.
		foreach (string d in new[] { Constants_Enums.PrjDir, @"\Storage Card\Reports" })
			if (Directory.Exists(d) && Directory.GetFileSystemEntries(d).Length == 0) Directory.Delete(d);
	}

	static FuncCalc Calc(string f, params double[] d)
	{
		FuncCalc c = new FuncCalc();
		// Values become D1, D2 and so on by position: Calc(f, 3, 4) sets D1 = 3 and D2 = 4.
		for (int i = 0; i < d.Length; i++) c.AddParam("D" + (i + 1), new NamesClass { pValue = d[i] });
		c.Function = f;
		return c;
	}

	// the text evaluator (first call) and the built tree (later calls) give the same value
	static double Twice(FuncCalc c)
	{
		bool e1, e2;
		double r1 = c.GetFuncResult(out e1), r2 = c.GetFuncResult(out e2);
		Assert.False(e1 || e2, c.LastError);
		// Compared to 6 decimal places, so the two paths may differ only below that.
		Assert.Equal(r1, r2, 6);
		return r2;
	}

	[Fact]
	public void FormulaOperatorsPrecedenceBracketsFunctions()
	{
		// ^ binds before * and * before +, so 2+3*4^2 = 2+3*16 = 50. The next line's 8-2-1 = 5
		// shows left-to-right subtraction, where right-to-left would give 7.
		Assert.Equal(50, Twice(Calc("2+3*4^2")));
		Assert.Equal(5, Twice(Calc("8-2-1")));
		Assert.Equal(11, Twice(Calc("(D1+D2)*2-sqrt(9)", 3, 4)));
		// Comparisons yield 1 or 0 and join with & and |. Here 3<4 is 1 and !(0) is 1, so 1&1 = 1,
		// while 3>4|0 is 0.
		Assert.Equal(1, Twice(Calc("D1<D2&!(0)", 3, 4)));
		Assert.Equal(0, Twice(Calc("D1>D2|0", 3, 4)));
		// Arithmetic is done before the comparison: 3 < 4*2 and 3+2 > 4^1 both give 1.
		Assert.Equal(1, Twice(Calc("D1<D2*2", 3, 4)));
		Assert.Equal(1, Twice(Calc("D1+2>D2^1", 3, 4)));
	}

	[Fact]
	public void FormulaErrorsAndFaultyChannel()
	{
		bool err;
		// An unclosed bracket, an unknown name and an input in error state each set the error
		// flag, with the text or code checked after each.
		FuncCalc c = Calc("D1*(2+1", 1);
		c.GetFuncResult(out err);
		Assert.True(err);
		Assert.Equal("Нет закрывающей скобки", c.LastError);
		c = Calc("D1+x", 1);
		c.GetFuncResult(out err);
		Assert.True(err);
		Assert.Equal(100, c.LastErrorCode);
		c = new FuncCalc();
		c.AddParam("D1", new NamesClass { pValue = 5, State = 3 });
		c.Function = "D1*2";
		c.GetFuncResult(out err);
		Assert.True(err);
		Assert.EndsWith("обрыв датчика", c.LastError);
	}

	[Fact]
	public void MathPenFollowsChannelAndShowsItsFault()
	{
		PenClass src = Dev.AddPen(""), pen = Dev.AddPen("");
		// src, the pen added first, becomes this pen's D1, so 10 gives 10*2+1 = 21.
		pen.AddData(Dev.Periferals.Count, 0);
		pen.Set_Calc("D1*2+1");
		src.cValue = 10;
		pen.RefreshPenValues(false);
		Assert.Equal(21, pen.cValue);
		// An error on the source replaces the value with -11111 and copies the error code 3 to the
		// pen.
		src.cError = 3;
		pen.RefreshPenValues(false);
		Assert.Equal(-11111, pen.cValue);
		Assert.Equal(3, pen.cError);
	}

	[Fact]
	public void RelayFormulaErrorClearsWhenTheFormulaRecoversToTheRelaysState()
	{
		PenClass src = Dev.AddPen("");
		Dev.AddPeriferal("Плата д.вх./реле");
		PeriferalsClass p = (PeriferalsClass)Dev.Periferals[0];
		p.AddChannal("2");
		PeriferalsClass.Channal_class relay = (PeriferalsClass.Channal_class)p.Channal[0];
		relay.AddData(0, 0);
		relay.Set_Calc("D1");
		// The relay follows its source's error state: 3 while the source is in error, then back to
		// 0 once the source clears.
		src.cError = 3;
		relay.RefreshRelayState();
		Assert.Equal(3, relay.State);
		src.cError = 0;
		relay.RefreshRelayState();
		Assert.Equal(0, relay.State);
	}

	[Fact]
	public void PenSkipsJumpsOverMaxVarAtMostMaxSkipTimes()
	{
		PenClass src = Dev.AddPen(""), pen = Dev.AddPen("");
		pen.AddData(Dev.Periferals.Count, 0);
		pen.Set_Calc("D1");
		pen.Set_MaxVar("5");
		pen.Set_MaxSkip("2");
		// The first refresh at 0 sets the base. The jump to 50 exceeds MaxVar 5, so it is held
		// back for two refreshes (MaxSkip 2) and accepted on the third.
		pen.RefreshPenValues(false);
		src.cValue = 50;
		double[] seen = new double[3];
		for (int i = 0; i < 3; i++) { pen.RefreshPenValues(false); seen[i] = pen.cValue; }
		Assert.Equal(new double[] { 0, 0, 50 }, seen);
	}

	[Fact]
	public void PenSettingsSurviveRestart()
	{
		PenClass pen = Dev.AddPen("");
		pen.Set_Calc("abs(D1)");
		pen.Set_MaxVar("2.5");
		pen.Set_MaxSkip("3");
		pen.AddUst("0");
		PenClass.UstClass u = (PenClass.UstClass)pen.Ust[0];
		u.Set_Value("90"); u.Set_Gister("4"); u.Set_Type(1); u.Set_Cost(1);
		Assert.True(pen.SaveSettings(true));

		// A new pen with the same Index reads what the first one saved, so stored settings are
		// found by index.
		PenClass back = new PenClass(Dev, "") { Index = pen.Index };
		Assert.True(back.LoadSettings());
		u = (PenClass.UstClass)back.Ust[0];
		Assert.Equal(new object[] { "abs(D1)", 2.5, (byte)3, 90.0, 4.0, (byte)1, (byte)1 },
			new object[] { back.Get_Calc(), back.MaxVar, back.MaxSkip, u.Value, u.Gister, u.Type, u.Cost });
	}

	[Fact]
	public void SetpointCrossingWithHysteresisRaisesAlarmEvent()
	{
		PenClass pen = Dev.AddPen("");
		pen.AddUst("0");
		PenClass.UstClass u = (PenClass.UstClass)pen.Ust[0];
		u.Set_Value("100"); u.Set_Gister("10"); u.Set_Type(1);
		EventClass alarm = (EventClass)Dev.Event[0];
		// The setpoint itself is the alarm's D1, so the alarm formula follows its tripped state.
		alarm.Func.AddParam("D1", u);
		alarm.Set_Calc("D1");
		bool[] seen = new bool[5];
		double[] values = { 105, 105, 95, 89, 99 };
		for (int i = 0; i < values.Length; i++)
		{
			// With setpoint 100 and band 10, 89 is the first value below 100-10 and releases, and
			// 99 stays under 100 so nothing is raised again.
			u.RefreshUstEvent(values[i]);
			alarm.RefreshEvent();
			seen[i] = Dev.ALARM;
		}
		// the first hit only starts the delay; inside the band the setpoint holds
		Assert.Equal(new[] { false, true, true, false, false }, seen);
	}

	[Fact]
	public void ReportPageSaveReadAndDelete()
	{
		ReportClass r = Dev.AddReport("");
		DateTime on = new DateTime(2030, 1, 1, 8, 0, 0), at = DateTime.MinValue, at2 = at, mt = at, nt = at;
		r.onEvent = on; r.offEvent = on.AddHours(1); r.Average = 12; r.AveragePC = 3; r.MaxVal = 6; r.MaxValTime = on.AddMinutes(5);
		r.MinVal = 2; r.MinValTime = on.AddMinutes(1); r.SummIntegr = 1.5; r.BreaksCount = 1;
		// Saving with true adds a page, so two pages exist. Saving with false rewrites the last
		// page, which is why page 1 reads Average 7 and there is no page 2.
		Assert.True(r.SaveReport(true));
		r.onEvent = on.AddHours(1); r.offEvent = on.AddHours(2);
		Assert.True(r.SaveReport(true));
		r.Average = 7;
		Assert.True(r.SaveReport(false));
		double avg = 0, max = 0, min = 0, integr = 0; int pc = 0, breaks = 0;
		Assert.True(r.ReadReport(0, ref at, ref at2, ref avg, ref pc, ref max, ref mt, ref min, ref nt, ref integr, ref breaks));
		Assert.Equal(new object[] { on, on.AddHours(1), 12.0, 3, 6.0, on.AddMinutes(5), 2.0, on.AddMinutes(1), 1.5, 1 },
			new object[] { at, at2, avg, pc, max, mt, min, nt, integr, breaks });
		Assert.True(r.ReadReport(1, ref at, ref at2, ref avg, ref pc, ref max, ref mt, ref min, ref nt, ref integr, ref breaks));
		Assert.Equal(7.0, avg);
		Assert.False(r.ReadReport(2, ref at, ref at2, ref avg, ref pc, ref max, ref mt, ref min, ref nt, ref integr, ref breaks));
		// Deleting page 0 moves the later page down into its place.
		r.DelReport(0);
		Assert.True(r.ReadReport(0, ref at, ref at2, ref avg, ref pc, ref max, ref mt, ref min, ref nt, ref integr, ref breaks));
		Assert.Equal(on.AddHours(1), at);
		// a page past the end deletes nothing
		r.DelReport(5);
		Assert.True(r.ReadReport(0, ref at, ref at2, ref avg, ref pc, ref max, ref mt, ref min, ref nt, ref integr, ref breaks));
	}

	[Fact]
	public void PeriodicReportClosesPageAtPeriodEnd()
	{
		Directory.CreateDirectory(clock);
		// HOME points at the scratch folder while the clock is set, and Dispose restores it.
		Environment.SetEnvironmentVariable("HOME", clock);
		PenClass pen = Dev.AddPen("");
		ReportClass r = Dev.AddReport("");
		r.AddData(0, 0);
		r.Set_Calc("D1");
		r.Set_ReportType(Constants_Enums.DATA_OLD_MONTH);
		r.Set_RepPeriod(0);
		r.Set_ReportState(Constants_Enums.Report_STATE_ON);
		DateTime t = new DateTime(2030, 1, 1, 10, 59, 0);
		// Samples come at 30 s steps from one minute before the hour. 4, 2 and 6 (the last exactly
		// on the hour) go to page 0, and 10, at 30 s past the hour, closes it and opens the next
		// page.
		foreach (double v in new double[] { 4, 2, 6, 10 })
		{
			global::Menu.Time.SetDateTime(t);
			pen.pValue = v;
			r.RefreshReport();
			t = t.AddSeconds(30);
		}
		double avg = 0, max = 0, min = 0, integr = 0; int pc = 0, breaks = 0;
		DateTime on = t, off = t, mt = t, nt = t;
		Assert.True(r.ReadReport(0, ref on, ref off, ref avg, ref pc, ref max, ref mt, ref min, ref nt, ref integr, ref breaks));
		// Average holds the sum with AveragePC the count: 4+2+6 = 12 over 3. The minimum of 2 is
		// timed at the second sample.
		Assert.Equal(new object[] { new DateTime(2030, 1, 1, 10, 59, 0), new DateTime(2030, 1, 1, 11, 0, 0), 12.0, 3, 6.0, 2.0, new DateTime(2030, 1, 1, 10, 59, 30) },
			new object[] { on, off, avg, pc, max, min, nt });
		// The open page starts at the first sample after the close, ends one hour later and so far
		// holds only the 10.
		Assert.Equal(new object[] { new DateTime(2030, 1, 1, 11, 0, 30), new DateTime(2030, 1, 1, 12, 0, 0), 10.0, 1 },
			new object[] { r.onEvent, r.offEvent, r.Average, r.AveragePC });
	}
}
