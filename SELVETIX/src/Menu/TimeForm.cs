/*
 * Runs a fixed dialog for setting the device's local date and time from the keyboard. Left and
 * Right move the highlight across six text boxes, numbered by CurrPunkt. Up and Down step the
 * selected value through IncDec, which parses the box text, clamps it and writes it back. Enter
 * builds a DateTime from all six boxes, sets the clock through Time, and passes the clock as read
 * back to MainForm.MForm.Device. Esc closes without touching the clock. The first Paint after
 * opening fills the boxes from GetLocalTime, and both close paths reset FieldsLoaded so the next
 * opening reloads them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using SELVETIX;
using SELVETIX.Variables;

namespace Menu
{
	public class TimeForm : Form
	{
		/// <summary>
		/// Upper bound for CurrPunkt; Right stops when the selection reaches this value.
		/// </summary>
		private const byte CountPunkts = 6;
		/// <summary>
		/// Days per month, January first; February holds 28 and leap years are handled in IncDec.
		/// </summary>
		private byte[] bYear = {31,28,31,30,31,30,31,31,30,31,30,31};

		private System.Windows.Forms.Label DateLabel;
		private System.Windows.Forms.Label TimeLabel;
		private System.Windows.Forms.TextBox Day;
		private System.Windows.Forms.Label DayLabel;
		private System.Windows.Forms.Label MonthLabel;
		private System.Windows.Forms.Label YearLabel;
		private System.Windows.Forms.TextBox Month;
		private System.Windows.Forms.TextBox Year;
		private System.Windows.Forms.Label InfoLabel;
		private System.Windows.Forms.TextBox Sec;
		private System.Windows.Forms.TextBox Minute;
		private System.Windows.Forms.Label SecLabel;
		private System.Windows.Forms.Label MinLabel;
		private System.Windows.Forms.Label HourLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox Hour;
	
		/// <summary>
		/// Selected field, 1 to CountPunkts: 1 Day, 2 Month, 3 Year, 4 Hour, 5 Minute, 6 Sec.
		/// </summary>
		private byte CurrPunkt = 1;
		/// <summary>
		/// Guards TimeForm_Paint so the boxes are loaded only once per opening; otherwise every
		/// repaint would overwrite the user's edits with the current clock.
		/// </summary>
		private bool FieldsLoaded = false;

		public TimeForm()
		{
			/// Support for the Windows Form Designer
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		private void InitializeComponent() {
			this.DateLabel = new System.Windows.Forms.Label();
			this.TimeLabel = new System.Windows.Forms.Label();
			this.Day = new System.Windows.Forms.TextBox();
			this.DayLabel = new System.Windows.Forms.Label();
			this.MonthLabel = new System.Windows.Forms.Label();
			this.YearLabel = new System.Windows.Forms.Label();
			this.Month = new System.Windows.Forms.TextBox();
			this.Year = new System.Windows.Forms.TextBox();
			this.InfoLabel = new System.Windows.Forms.Label();
			this.Sec = new System.Windows.Forms.TextBox();
			this.Minute = new System.Windows.Forms.TextBox();
			this.SecLabel = new System.Windows.Forms.Label();
			this.MinLabel = new System.Windows.Forms.Label();
			this.HourLabel = new System.Windows.Forms.Label();
			this.Hour = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			// 
			// DateLabel
			// 
			this.DateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.DateLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.DateLabel.Location = new System.Drawing.Point(52, 4);
			this.DateLabel.Size = new System.Drawing.Size(60, 14);
			this.DateLabel.Text = "Дата";
			this.DateLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// TimeLabel
			// 
			this.TimeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.TimeLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.TimeLabel.Location = new System.Drawing.Point(240, 4);
			this.TimeLabel.Size = new System.Drawing.Size(62, 16);
			this.TimeLabel.Text = "Время";
			this.TimeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// Day
			// 
			this.Day.BackColor = System.Drawing.Color.MediumBlue;
			this.Day.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.Day.ForeColor = System.Drawing.Color.Yellow;
			this.Day.Location = new System.Drawing.Point(2, 40);
			this.Day.Size = new System.Drawing.Size(50, 26);
			this.Day.Text = "   1";
			// 
			// DayLabel
			// 
			this.DayLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.DayLabel.Location = new System.Drawing.Point(4, 22);
			this.DayLabel.Size = new System.Drawing.Size(48, 14);
			this.DayLabel.Text = "День";
			this.DayLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// MonthLabel
			// 
			this.MonthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.MonthLabel.Location = new System.Drawing.Point(56, 22);
			this.MonthLabel.Size = new System.Drawing.Size(50, 14);
			this.MonthLabel.Text = "Месяц";
			this.MonthLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// YearLabel
			// 
			this.YearLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.YearLabel.Location = new System.Drawing.Point(110, 22);
			this.YearLabel.Size = new System.Drawing.Size(50, 14);
			this.YearLabel.Text = "Год";
			this.YearLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// Month
			// 
			this.Month.BackColor = System.Drawing.SystemColors.Window;
			this.Month.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.Month.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Month.Location = new System.Drawing.Point(56, 40);
			this.Month.Size = new System.Drawing.Size(50, 26);
			this.Month.Text = "   1";
			// 
			// Year
			// 
			this.Year.BackColor = System.Drawing.SystemColors.Window;
			this.Year.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.Year.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Year.Location = new System.Drawing.Point(110, 40);
			this.Year.Size = new System.Drawing.Size(50, 26);
			this.Year.Text = " 2005";
			// 
			// InfoLabel
			// 
			this.InfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.InfoLabel.ForeColor = System.Drawing.Color.Green;
			this.InfoLabel.Location = new System.Drawing.Point(2, 68);
			this.InfoLabel.Size = new System.Drawing.Size(158, 20);
			this.InfoLabel.Text = "  <ENTER> - принять ";
			// 
			// Sec
			// 
			this.Sec.BackColor = System.Drawing.SystemColors.Window;
			this.Sec.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.Sec.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Sec.Location = new System.Drawing.Point(300, 40);
			this.Sec.Size = new System.Drawing.Size(50, 26);
			this.Sec.Text = "   0";
			// 
			// Minute
			// 
			this.Minute.BackColor = System.Drawing.SystemColors.Window;
			this.Minute.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.Minute.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Minute.Location = new System.Drawing.Point(246, 40);
			this.Minute.Size = new System.Drawing.Size(50, 26);
			this.Minute.Text = "   0";
			// 
			// SecLabel
			// 
			this.SecLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.SecLabel.Location = new System.Drawing.Point(300, 22);
			this.SecLabel.Size = new System.Drawing.Size(50, 14);
			this.SecLabel.Text = "Секунда";
			this.SecLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// MinLabel
			// 
			this.MinLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.MinLabel.Location = new System.Drawing.Point(246, 22);
			this.MinLabel.Size = new System.Drawing.Size(50, 14);
			this.MinLabel.Text = "Минута";
			this.MinLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// HourLabel
			// 
			this.HourLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.HourLabel.Location = new System.Drawing.Point(194, 22);
			this.HourLabel.Size = new System.Drawing.Size(48, 14);
			this.HourLabel.Text = "Час";
			this.HourLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// Hour
			// 
			this.Hour.BackColor = System.Drawing.SystemColors.Window;
			this.Hour.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.Hour.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Hour.Location = new System.Drawing.Point(192, 40);
			this.Hour.Size = new System.Drawing.Size(50, 26);
			this.Hour.Text = "   0";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.label1.ForeColor = System.Drawing.Color.Green;
			this.label1.Location = new System.Drawing.Point(192, 68);
			this.label1.Size = new System.Drawing.Size(158, 20);
			this.label1.Text = "<ESC> - отмена";
			// 
			// TimeForm
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ClientSize = new System.Drawing.Size(354, 91);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.Sec);
			this.Controls.Add(this.Minute);
			this.Controls.Add(this.SecLabel);
			this.Controls.Add(this.MinLabel);
			this.Controls.Add(this.HourLabel);
			this.Controls.Add(this.Hour);
			this.Controls.Add(this.InfoLabel);
			this.Controls.Add(this.Year);
			this.Controls.Add(this.Month);
			this.Controls.Add(this.YearLabel);
			this.Controls.Add(this.MonthLabel);
			this.Controls.Add(this.DayLabel);
			this.Controls.Add(this.Day);
			this.Controls.Add(this.TimeLabel);
			this.Controls.Add(this.DateLabel);
			this.Location = new System.Drawing.Point(40, 40);
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Установка даты и времени";
			this.KeyPreview = true;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TestsMenuForm_KeyDown);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.TimeForm_Paint);

		}
		#endregion

		/// <summary>
		/// Colours the field with number N; any N outside 1..6 does nothing, so callers may pass
		/// the neighbours of the first and last fields.
		/// </summary>
		private void MenuKeyUpDown(int N, Color CPanel, Color CLabel)
		{
			switch(N)
			{
				case 1:
					Day.BackColor = CPanel;
					Day.ForeColor = CLabel;
					break;
				case 2:
					Month.BackColor = CPanel;
					Month.ForeColor = CLabel;
					break;
				case 3:
					Year.BackColor = CPanel;
					Year.ForeColor = CLabel;
					break;
				case 4:
					Hour.BackColor = CPanel;
					Hour.ForeColor = CLabel;
					break;
				case 5:
					Minute.BackColor = CPanel;
					Minute.ForeColor = CLabel;
					break;
				case 6:
					Sec.BackColor = CPanel;
					Sec.ForeColor = CLabel;
					break;
			}
		}
	
		/// <summary>
		/// Steps field N down (ID 0) or up (ID 1) by one and clamps it. The local Day holds
		/// whichever field is selected, not only the day.
		/// </summary>
		private void IncDec(int N, byte ID)
		{
			// These locals shadow the TextBox fields of the same names, so the controls are
			// reached through this.Day, this.Month and this.Year. Hour, Minute and Sec have no
			// local of that name and refer to the controls directly.
			ushort Day = 0;
			ushort Month = 0;
			ushort Year = 0;
			try
			{
				switch(N)
				{
					case 1:
						Day = Convert.ToUInt16(this.Day.Text);
						break;
					case 2:
						Day = Convert.ToUInt16(this.Month.Text);
						break;
					case 3:
						Day = Convert.ToUInt16(this.Year.Text);
						break;
					case 4:
						Day = Convert.ToUInt16(Hour.Text);
						break;
					case 5:
						Day = Convert.ToUInt16(Minute.Text);
						break;
					case 6:
						Day = Convert.ToUInt16(Sec.Text);
						break;
				}
				// Month and Year are always parsed because the day limit depends on them. A parse
				// failure anywhere drops into the empty catch and leaves every field unchanged.
				Month = Convert.ToUInt16(this.Month.Text);
				Year =Convert.ToUInt16(this.Year.Text);
				switch(ID)
				{
					case 0: //-
						// Without this guard a ushort at 0 would wrap to 65535. Pressing Down on
						// day 1 gives 0 here, and the day case below raises it back to 1.
						if(Day>0)
							Day--;
						break;
					case 1: //+
						// Keeps the ushort from wrapping from 65535 to 0.
						if(Day<65535)
							Day++;
						break;
				}
				switch(N)
				{
					case 1://day
						// Example: day 31 with month 4 and Up gives 32, and bYear[3] clamps it to
						// 30.
						if(Day<1) 
							Day = 1;
						//проверка на високосный год
						if(Month!=2)
						{
							// Month is 1..12 because field 2 is clamped to that range, so Month-1
							// is a valid index.
							if(Day>bYear[Month-1])
								Day = bYear[Month-1];
						}
						else // (Month==2)
						{
							// Only a leap year allows 29 February; for any other year February stops
							// at 28.
							if(DateTime.IsLeapYear(Year))
							{
								if(Day>29) 
									Day=29;
							}
							else if(Day>28) 
								Day=28;
						}
						// The leading spaces are padding only; Convert.ToUInt16 and
						// Convert.ToInt32 accept surrounding whitespace, so the padded text parses
						// back on the next call.
						this.Day.Text = "   " + Day.ToString();
					break;
					// Changing month or year does not re-clamp the day; 31 with month 4 stays
					// until Enter, where the DateTime constructor throws and the form stays open.
					case 2://month
						if(Day<1) 
							Day=1;
						if(Day>12) 
							Day=12;
						this.Month.Text = "   " + Day.ToString();
					break;
					case 3://year
						// Years below 2004 are refused; there is no upper limit apart from ushort.
						if(Day<2004) 
							Day=2004;
						this.Year.Text = " " + Day.ToString();
					break;
					case 4://h
						// No lower clamp is needed, because the Down step cannot go below 0.
						if(Day>23) 
							Day=23;
						this.Hour.Text = "   " + Day.ToString();
					break;
					case 5://m
						if(Day>59) 
							Day=59;
						this.Minute.Text = "   " + Day.ToString();
					break;
					case 6://s
						if(Day>59) 
							Day=59;
						this.Sec.Text = "   " + Day.ToString();
					break;
				}
			}
			catch(Exception){}		
		}

		private void TestsMenuForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// F12 only toggles the device flag; all other keys are handled in the else branch.
			if(e.KeyCode == Keys.F12)
				MainForm.MForm.Device.NeedToButtonSave = !MainForm.MForm.Device.NeedToButtonSave;
			else
			{
				byte Num = CurrPunkt;
				if(e.KeyCode == Keys.Right)
				{
					if(CurrPunkt < CountPunkts) CurrPunkt++;
				}
				if(e.KeyCode == Keys.Left)
				{
					if(CurrPunkt > 1) CurrPunkt--;
				}
				// Colours are repainted only when Left or Right actually moved the selection, so
				// presses at either end change nothing.
				if(Num != CurrPunkt)
				{
					// Both neighbours are reset because the old selection may be on either side; 0
					// and 7 are ignored by MenuKeyUpDown.
					MenuKeyUpDown(CurrPunkt - 1, Color.White, Color.Black);
					MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.Yellow);
					MenuKeyUpDown(CurrPunkt + 1, Color.White, Color.Black);
				}
				// Each branch tests a different key code, so at most one action runs per press. Up
				// and Down act on the selection as it stands after any move above.
				if(e.KeyCode == Keys.Up)
				{
					IncDec(CurrPunkt, 1);
				}
				if(e.KeyCode == Keys.Down)
				{
					IncDec(CurrPunkt, 0);
				}
				if(e.KeyCode == Keys.Enter)
				{
					try
					{
						// An impossible combination such as 31 with month 4 makes the constructor
						// throw. The outer catch then returns and the form stays open with the
						// values unchanged.
						DateTime dt = new DateTime(Convert.ToInt32(this.Year.Text), 
							Convert.ToInt32(this.Month.Text),
							Convert.ToInt32(this.Day.Text),
							Convert.ToInt32(this.Hour.Text),
							Convert.ToInt32(this.Minute.Text),
							Convert.ToInt32(this.Sec.Text));
						// Only a warning; the clock is still set after the dialog.
						if(MainForm.MForm.Device.Now_Time > dt)
							MainForm.MForm.Message.ShowDialog(
								Constants_Enums.WarningCaption,
								Constants_Enums.TimeBackText,
								(byte)1, null);
						try
						{
							// A false return is ignored here; only an exception takes the catch
							// path.
							Time.SetDateTime(dt);
						}
						catch
						{
							// The device always gets the clock as read back, so it matches the
							// local clock whether or not the set worked. This path returns without
							// closing the form.
							MainForm.MForm.Device.Set_Time(Time.GetDateTime());
							return;
						}
						MainForm.MForm.Device.Set_Time(Time.GetDateTime());
					}
					catch(Exception){ return; }
					// The selection goes back to field 1 before closing, so the next opening
					// starts on the day box.
					MenuKeyUpDown(CurrPunkt, Color.White, Color.Black);
					CurrPunkt = 1;
					MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.Yellow);
					FieldsLoaded = false;
					this.Close();
				}
				// Discards the edits without touching the clock; FieldsLoaded is cleared so the
				// next opening reloads from the clock.
				if(e.KeyCode == Keys.Escape)
				{
					MenuKeyUpDown(CurrPunkt, Color.White, Color.Black);
					CurrPunkt = 1;
					MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.Yellow);
					FieldsLoaded = false;
					this.Close();
				}
				// Forwards the key to MainForm.MForm.BitmapSave with argument true.
				if(e.KeyCode == Keys.PrintScreen)
					MainForm.MForm.BitmapSave(true);
			}
		}

		private void TimeForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				// The first repaint after opening loads all six fields from the local clock.
				if(FieldsLoaded)
					return;
				FieldsLoaded = true;
				// Values are loaded as the clock reports them, without the clamps of IncDec, so a
				// year below 2004 can appear here. Any exception is swallowed, and FieldsLoaded
				// stays true because it is set before the read.
				DateTime dt = Time.GetDateTime();
				this.Day.Text = "   " + dt.Day.ToString();
				this.Month.Text = "   " + dt.Month.ToString();
				this.Year.Text = " " + dt.Year.ToString();
				this.Hour.Text = "   " + dt.Hour.ToString();
				this.Minute.Text = "   " + dt.Minute.ToString();
				this.Sec.Text = "   " + dt.Second.ToString();
			}
			catch{}
		}
	}

	public class Time 
	{
		/// <summary>
		/// Sequential layout keeps the eight ushort members in the order of the Win32 SYSTEMTIME,
		/// so GetLocalTime can fill the struct by reference.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SYSTEMTIME{
			public ushort wYear;
			public ushort wMonth;
			public ushort wDayOfWeek;
			public ushort wDay;
			public ushort wHour;
			public ushort wMinute;
			public ushort wSecond;
			public ushort wMilliseconds;
		}
		[DllImport("coredll.dll")]
		public static extern void GetLocalTime(ref SYSTEMTIME lpSystemTime);
    
		/// <summary>
		/// Takes the time as a raw byte array instead of the struct above; SetLastError lets
		/// Marshal.GetLastWin32Error give the reason after a false return.
		/// </summary>
		[DllImport("coredll", SetLastError=true)]
		internal static extern bool SetLocalTime(byte[] st);
		[DllImport("coredll.dll")]
		public static extern void SetDaylightTime(UInt32 dst);
	
		public static bool SetDateTime(DateTime dt)
		{
			// dt is passed on as local time; this method does no time-zone conversion.
			OpenNETCF.Win32.SystemTime stUTC = OpenNETCF.Win32.SystemTime.FromDateTime(dt);

			// Returns false when SetLocalTime reports failure; an exception from the conversion or
			// the call reaches the caller instead.
			if(!SetLocalTime(stUTC.ToByteArray()))
				return false;
			return true;
		}
		public static DateTime GetDateTime()
		{
			SYSTEMTIME lDt = new SYSTEMTIME();
			GetLocalTime (ref lDt);
			// Milliseconds and day of week are dropped.
			DateTime dlDt = new DateTime(lDt.wYear, lDt.wMonth, lDt.wDay, lDt.wHour,
				lDt.wMinute, lDt.wSecond);
			return(dlDt);
		}
	}
}
