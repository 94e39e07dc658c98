/*
 * Shows a small keyboard-driven dialog for entering hours, minutes and seconds and passes the
 * result to a setter supplied by the caller. ShowDialog stores the setter, reads the starting
 * value through the getter into TimeS and opens the form modally, and the first Paint copies TimeS
 * into the three boxes. Left and Right move the highlight, Up and Down step the selected value,
 * Enter sends a TimeSpan built from the boxes to the setter, and Escape closes without calling it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SELVETIX;
using SELVETIX.Variables;

namespace Menu
{
	public class TimeSForm : System.Windows.Forms.Form
	{
		private const byte CountPunkts = 3;
		/// <summary>
		/// Number of the highlighted field: 1 hour, 2 minute, 3 second.
		/// </summary>
		private byte CurrPunkt = 0;

		private System.Windows.Forms.TextBox Sec;
		private System.Windows.Forms.TextBox Minute;
		private System.Windows.Forms.Label SecLabel;
		private System.Windows.Forms.Label MinLabel;
		private System.Windows.Forms.Label HourLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox Hour;

		public delegate void Set_Val_Handler(TimeSpan val);
		public delegate TimeSpan Get_Val_Handler();
		private Set_Val_Handler Set_Val;
		private TimeSpan TimeS= new TimeSpan();
		private bool FieldsLoaded = false;

		public TimeSForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.Sec = new System.Windows.Forms.TextBox();
			this.Sec.BackColor = System.Drawing.SystemColors.Window;
			this.Sec.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.0F, System.Drawing.FontStyle.Bold);
			this.Sec.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Sec.Location = new System.Drawing.Point(112, 20);
			this.Sec.Size = new System.Drawing.Size(50, 26);
			this.Sec.Text = "   0";

			this.Minute = new System.Windows.Forms.TextBox();
			this.Minute.BackColor = System.Drawing.SystemColors.Window;
			this.Minute.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.0F, System.Drawing.FontStyle.Bold);
			this.Minute.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Minute.Location = new System.Drawing.Point(58, 20);
			this.Minute.Size = new System.Drawing.Size(50, 26);
			this.Minute.Text = "   0";

			this.SecLabel = new System.Windows.Forms.Label();
			this.SecLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.SecLabel.Location = new System.Drawing.Point(112, 2);
			this.SecLabel.Size = new System.Drawing.Size(50, 14);
			this.SecLabel.Text = "Секунда";
			this.SecLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			this.MinLabel = new System.Windows.Forms.Label();
			this.MinLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.MinLabel.Location = new System.Drawing.Point(58, 2);
			this.MinLabel.Size = new System.Drawing.Size(50, 14);
			this.MinLabel.Text = "Минута";
			this.MinLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			
			this.HourLabel = new System.Windows.Forms.Label();
			this.HourLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.HourLabel.Location = new System.Drawing.Point(6, 2);
			this.HourLabel.Size = new System.Drawing.Size(48, 14);
			this.HourLabel.Text = "Час";
			this.HourLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			this.Hour = new System.Windows.Forms.TextBox();
			this.Hour.BackColor = System.Drawing.Color.MediumBlue;
			this.Hour.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.0F, System.Drawing.FontStyle.Bold);
			this.Hour.ForeColor = System.Drawing.Color.Yellow;
			this.Hour.Location = new System.Drawing.Point(4, 20);
			this.Hour.Size = new System.Drawing.Size(50, 26);
			this.Hour.Text = "   0";
			

			this.label1 = new System.Windows.Forms.Label();
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.label1.ForeColor = System.Drawing.Color.Green;
			this.label1.Location = new System.Drawing.Point(4, 48);
			this.label1.Size = new System.Drawing.Size(158, 20);
			this.label1.Text = "<ESC> - отмена";
			
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.ClientSize = new System.Drawing.Size(166, 70);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.Sec);
			this.Controls.Add(this.Minute);
			this.Controls.Add(this.SecLabel);
			this.Controls.Add(this.MinLabel);
			this.Controls.Add(this.HourLabel);
			this.Controls.Add(this.Hour);
			this.Location = new System.Drawing.Point(40, 40);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "|";
			this.KeyPreview = true;
			this.KeyDown += new KeyEventHandler(TestsMenuForm_KeyDown);
			this.Paint += new PaintEventHandler(TimeForm_Paint);
		}


		/// <summary>
		/// Colours field N with the given back and fore colours; any other N, such as the
		/// neighbours 0 or 4 passed at the ends of the row, changes nothing.
		/// </summary>
		void MenuKeyUpDown(int N, Color CPanel, Color CLabel)
		{
			switch (N) 
			{
				
				case 1:
					Hour.BackColor = CPanel;
					Hour.ForeColor = CLabel;
					break;
				case 2:
					Minute.BackColor = CPanel;
					Minute.ForeColor = CLabel;
					break;
				case 3:
					Sec.BackColor = CPanel;
					Sec.ForeColor = CLabel;
					break;
			}	
		}

		/// <summary>
		/// Steps field N down when ID is 0 or up when ID is 1, then clamps the value and writes it
		/// back after three spaces. Convert.ToUInt16 accepts those leading spaces; on a parse
		/// failure the exception is swallowed and the box keeps its text.
		/// </summary>
		void IncDec(int N, byte ID)
		{
			ushort val = 0;

			try
			{
				switch (N) 
				{
				
					case 1:
						val = Convert.ToUInt16(Hour.Text);
						break;
					case 2:
						val = Convert.ToUInt16(Minute.Text);
						break;
					case 3:
						val = Convert.ToUInt16(Sec.Text);
						break;
				}

				switch (ID) 
				{
				
					case 0:
						if (val>0)
						{
							val--;
						}
						break;
					case 1:
						if (val<65535)
						{
							val++;
						}
						break;
				}
				switch (N) 
				{
				
					case 1:
						// Clamping comes after the step, so Up on a minute of 59 gives 60, which
						// is written as 59, and Down on a typed 75 gives 74, which is also written
						// as 59.
						if (val>23) val = 23;
						Hour.Text = "   "+val.ToString();
						break;
					case 2:
						if (val>59) val = 59;
						Minute.Text = "   "+val.ToString();
						break;
					case 3:
						if (val>59) val = 59;
						Sec.Text = "   "+val.ToString();
						break;
				}

			}
			catch (Exception)
			{
			}

		}

		private void TestsMenuForm_KeyDown(object sender, KeyEventArgs e)
		{
			int CurPunkt = CurrPunkt;
			if ((e.KeyCode == System.Windows.Forms.Keys.Right)&&(CurrPunkt<CountPunkts)) {CurrPunkt++;}
			if ((e.KeyCode == System.Windows.Forms.Keys.Left)&&(CurrPunkt>1)) {CurrPunkt--;}

			if (CurPunkt!=CurrPunkt)
			{
				// Drawing both neighbours plain and the new field highlighted works for a move in
				// either direction.
				MenuKeyUpDown(CurrPunkt-1, Color.White, Color.Black);
				MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.Yellow);
				MenuKeyUpDown(CurrPunkt+1, Color.White, Color.Black);
			}
			if (e.KeyCode == System.Windows.Forms.Keys.Up)   {IncDec(CurrPunkt, 1);}
			if (e.KeyCode == System.Windows.Forms.Keys.Down) {IncDec(CurrPunkt, 0);}
			if (e.KeyCode == System.Windows.Forms.Keys.Enter)
			{
				try
				{
					// If any box fails to parse, this handler returns here and the dialog stays
					// open with what was typed.
					if (Set_Val != null) Set_Val(new TimeSpan(Convert.ToUInt16(Hour.Text),Convert.ToUInt16(Minute.Text),Convert.ToUInt16(Sec.Text)));
				}
				catch (Exception)
				{
					return;
				}

				// The highlight goes back to the hour field so the next showing starts there.
				MenuKeyUpDown(CurrPunkt, Color.White, Color.Black);
				
				CurrPunkt = 1;
				MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.Yellow);
				Close();
			}
			if (e.KeyCode == System.Windows.Forms.Keys.Escape) 
			{
				MenuKeyUpDown(CurrPunkt, Color.White, Color.Black);
				CurrPunkt = 1;
				MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.Yellow);
				Close();
			}
			if (e.KeyCode == System.Windows.Forms.Keys.PrintScreen) 
			{
                SELVETIX.MainForm.MForm.BitmapSave(true);
			}



		}

		/// <summary>
		/// Either delegate may be null: with no getter the boxes start from the previous TimeS, and
		/// with no setter Enter just closes.
		/// </summary>
		public void ShowDialog(string Caption, Get_Val_Handler Get_Val, Set_Val_Handler Set_Val)
		{
			this.Text = Caption;
			this.Set_Val = Set_Val;
			FieldsLoaded = false;
			if (Get_Val!=null)
			{
				TimeS = Get_Val();
			}
			// These are coarse bounds on the top-left corner only; the Paint handler applies the
			// size-aware correction.
			if (Location.Y>600) Location = new Point(Location.X, 560);
			if (Location.Y<0) Location = new Point(Location.X, 1);
			if (Location.X>800) Location = new Point(790, Location.Y);
			
			this.ShowDialog();
			Application.DoEvents();
		}


		/// <summary>
		/// The first repaint after ShowDialog loads the three fields from TimeS, which only ShowDialog
		/// sets. The position is corrected here because Height and Width are known by now.
		/// </summary>
		private void TimeForm_Paint(object sender, PaintEventArgs e) 
		{
			if (!FieldsLoaded)
			{
				Hour.Text = "   "+TimeS.Hours.ToString();
				Minute.Text = "   "+TimeS.Minutes.ToString();
				Sec.Text = "   "+TimeS.Seconds.ToString();
				FieldsLoaded = true;
			}
			if (Location.Y+Height>600) Location = new Point(Location.X, 590-Height);
			if (Location.X+Width>800) Location = new Point(790-Width,Location.Y);
		}

	}
}
