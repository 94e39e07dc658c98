/*
 * Provides a test screen for discrete input/output boards. ShowTest copies the DV-type peripherals
 * into a local list, stops the worker threads and shows the panel. RefreshScreen binds the chosen
 * board's DOut channels to ten relay rows, and RefreshItems drives the outputs through
 * SetRelayState so that only the row at RelCurPos is on. OnMenuKeyDown moves the cursor or board
 * and, on Escape or F8, restarts the threads and hands control back to the menu.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using SELVETIX.Variables;

namespace Menu
{
	public partial class DVVTestForm : System.Windows.Forms.Panel
	{
		/// <summary>
		/// One row of the relay list. When Relay is set, the row drives that single channel. When
		/// only Dev is set, the row is an "all" row that drives every DOut channel of the device.
		/// </summary>
		private class RelItemClass 
		{
			public int Num = 0;
			public Label sLabel = null;
			public PeriferalsClass Dev = null;
			public PeriferalsClass.Channal_class Relay = null;
			public RelItemClass(int Num, Label sLabel)
			{
				this.Num = Num;
				this.sLabel = sLabel;
			}
			/// <summary>
			/// Colours the label cyan when selected. For an "all" row, writes happen only when it
			/// is selected: row 0 sets every DOut to 0, any other Num sets them to 1. An unbound
			/// row only recolours its label.
			/// </summary>
			public void SetRelayState (bool State)
			{
				if (null == sLabel) return;

				if (State) sLabel.ForeColor = Color.Cyan;
				else sLabel.ForeColor = Color.Black;

				if ( null != Relay)
				{
					if (State) Relay.Value = 1;
					else Relay.Value = 0;
				}
				else if (null != Dev)
				{
					if (State)
					{
						foreach (PeriferalsClass.Channal_class Ch in Dev.Channal)
						{
							if (Ch.Type == (byte)PeriferalsClass.ChanalTypesEnum.DOut)
							{
								if (0 == Num)
								{
									Ch.Value = 0;
								}
								else
								{
									Ch.Value = 1;
								}
							}
						}
					}
				}
			}
		}
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label TopLbl;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label DevNum;
		private System.Windows.Forms.Label DevName;
		private System.Windows.Forms.Label BackLbl;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Panel RelayPnl;
		private System.Windows.Forms.Panel DvPnl;
		private System.Windows.Forms.Label OffRelLbl;
		private System.Windows.Forms.Label Rel3Lbl;
		private System.Windows.Forms.Label Rel2Lbl;
		private System.Windows.Forms.Label Rel4Lbl;
		private System.Windows.Forms.Label Rel1Lbl;
		private System.Windows.Forms.Label Rel5Lbl;
		private System.Windows.Forms.Label Rel6Lbl;
		private System.Windows.Forms.Label Rel7Lbl;
		private System.Windows.Forms.Label Rel8Lbl;
		private System.Windows.Forms.Label OnRelLbl;
		private System.Windows.Forms.Label D8Lbl;
		private System.Windows.Forms.Label D7Lbl;
		private System.Windows.Forms.Label D6Lbl;
		private System.Windows.Forms.Label D5Lbl;
		private System.Windows.Forms.Label D1Lbl;
		private System.Windows.Forms.Label D4Lbl;
		private System.Windows.Forms.Label D2Lbl;
		private System.Windows.Forms.Label D3Lbl;
		private System.Windows.Forms.Label ForwardLbl;
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Snapshot of the DV-type devices taken by ShowTest; DevID indexes it.
		/// </summary>
		ArrayList Periferals = new ArrayList();
		/// <summary>
		/// Ten rows whose list index equals Num. Row 0 is "all off", rows 1 to 8 are single relays,
		/// and row 9 is "all on".
		/// </summary>
		ArrayList Relays = new ArrayList();
		/// <summary>
		/// Selected row, kept in the range 0 to 9 by OnMenuKeyDown.
		/// </summary>
		int RelCurPos = 0;
		int DevID = 0;

		public DVVTestForm()
		{
			InitializeComponent();
			// Order matters: RefreshItems walks this list in order, so row 0 writes before the
			// single rows and row 9 writes last.
			Relays.Add(new RelItemClass(0, OffRelLbl));
			Relays.Add(new RelItemClass(1, Rel1Lbl));
			Relays.Add(new RelItemClass(2, Rel2Lbl));
			Relays.Add(new RelItemClass(3, Rel3Lbl));
			Relays.Add(new RelItemClass(4, Rel4Lbl));
			Relays.Add(new RelItemClass(5, Rel5Lbl));
			Relays.Add(new RelItemClass(6, Rel6Lbl));
			Relays.Add(new RelItemClass(7, Rel7Lbl));
			Relays.Add(new RelItemClass(8, Rel8Lbl));
			Relays.Add(new RelItemClass(9, OnRelLbl));
			this.Visible = false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.TopLbl = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.RelayPnl = new System.Windows.Forms.Panel();
			this.OnRelLbl = new System.Windows.Forms.Label();
			this.Rel8Lbl = new System.Windows.Forms.Label();
			this.Rel7Lbl = new System.Windows.Forms.Label();
			this.Rel6Lbl = new System.Windows.Forms.Label();
			this.Rel5Lbl = new System.Windows.Forms.Label();
			this.Rel1Lbl = new System.Windows.Forms.Label();
			this.Rel4Lbl = new System.Windows.Forms.Label();
			this.Rel2Lbl = new System.Windows.Forms.Label();
			this.Rel3Lbl = new System.Windows.Forms.Label();
			this.OffRelLbl = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.DvPnl = new System.Windows.Forms.Panel();
			this.D8Lbl = new System.Windows.Forms.Label();
			this.D7Lbl = new System.Windows.Forms.Label();
			this.D6Lbl = new System.Windows.Forms.Label();
			this.D5Lbl = new System.Windows.Forms.Label();
			this.D1Lbl = new System.Windows.Forms.Label();
			this.D4Lbl = new System.Windows.Forms.Label();
			this.D2Lbl = new System.Windows.Forms.Label();
			this.D3Lbl = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.ForwardLbl = new System.Windows.Forms.Label();
			this.BackLbl = new System.Windows.Forms.Label();
			this.DevName = new System.Windows.Forms.Label();
			this.DevNum = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.YellowGreen  ;
			this.panel1.Controls.Add(this.TopLbl);
			this.panel1.Location = new System.Drawing.Point(1, 1);
			this.panel1.Size = new System.Drawing.Size(568, 23);
			// 
			// TopLbl
			// 
			this.TopLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.TopLbl.ForeColor = System.Drawing.Color.Black;
			this.TopLbl.Location = new System.Drawing.Point(4, 2);
			this.TopLbl.Size = new System.Drawing.Size(516, 17);
			this.TopLbl.Text = "Тест устройств дискретного ввода-вывода";
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.DimGray ;
			this.panel2.Controls.Add(this.RelayPnl);
			this.panel2.Controls.Add(this.DvPnl);
			this.panel2.Controls.Add(this.label3);
			this.panel2.Controls.Add(this.label2);
			this.panel2.Controls.Add(this.ForwardLbl);
			this.panel2.Controls.Add(this.BackLbl);
			this.panel2.Controls.Add(this.DevName);
			this.panel2.Controls.Add(this.DevNum);
			this.panel2.Location = new System.Drawing.Point(1, 24);
			this.panel2.Size = new System.Drawing.Size(568, 374);
			// 
			// RelayPnl
			// 
			this.RelayPnl.BackColor = System.Drawing.Color.Gray ;
			this.RelayPnl.Controls.Add(this.OnRelLbl);
			this.RelayPnl.Controls.Add(this.Rel8Lbl);
			this.RelayPnl.Controls.Add(this.Rel7Lbl);
			this.RelayPnl.Controls.Add(this.Rel6Lbl);
			this.RelayPnl.Controls.Add(this.Rel5Lbl);
			this.RelayPnl.Controls.Add(this.Rel1Lbl);
			this.RelayPnl.Controls.Add(this.Rel4Lbl);
			this.RelayPnl.Controls.Add(this.Rel2Lbl);
			this.RelayPnl.Controls.Add(this.Rel3Lbl);
			this.RelayPnl.Controls.Add(this.OffRelLbl);
			this.RelayPnl.Controls.Add(this.label4);
			this.RelayPnl.Location = new System.Drawing.Point(40, 30);
			this.RelayPnl.Size = new System.Drawing.Size(255,310);
			// 
			// OnRelLbl
			// 
			this.OnRelLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.OnRelLbl.ForeColor = System.Drawing.Color.Black;
			this.OnRelLbl.Location = new System.Drawing.Point(8, 256);
			this.OnRelLbl.Size = new System.Drawing.Size(240,20);
			this.OnRelLbl.Text = "Все вкл.";
			// 
			// Rel8Lbl
			// 
			this.Rel8Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.Rel8Lbl.ForeColor = System.Drawing.Color.Black;
			this.Rel8Lbl.Location = new System.Drawing.Point(8, 232);
			this.Rel8Lbl.Size = new System.Drawing.Size(240,20);
			this.Rel8Lbl.Text = "Реле 8";
			// 
			// Rel7Lbl
			// 
			this.Rel7Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.Rel7Lbl.ForeColor = System.Drawing.Color.Black;
			this.Rel7Lbl.Location = new System.Drawing.Point(8, 208);
			this.Rel7Lbl.Size = new System.Drawing.Size(240,20);
			this.Rel7Lbl.Text = "Реле 7";
			// 
			// Rel6Lbl
			// 
			this.Rel6Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.Rel6Lbl.ForeColor = System.Drawing.Color.Black;
			this.Rel6Lbl.Location = new System.Drawing.Point(8, 184);
			this.Rel6Lbl.Size = new System.Drawing.Size(240,20);
			this.Rel6Lbl.Text = "Реле 6";
			// 
			// Rel5Lbl
			// 
			this.Rel5Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.Rel5Lbl.ForeColor = System.Drawing.Color.Black;
			this.Rel5Lbl.Location = new System.Drawing.Point(8, 160);
			this.Rel5Lbl.Size = new System.Drawing.Size(240,20);
			this.Rel5Lbl.Text = "Реле 5";
			// 
			// Rel1Lbl
			// 
			this.Rel1Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.Rel1Lbl.ForeColor = System.Drawing.Color.Black;
			this.Rel1Lbl.Location = new System.Drawing.Point(8, 64);
			this.Rel1Lbl.Size = new System.Drawing.Size(240,20);
			this.Rel1Lbl.Text = "Реле 1";
			// 
			// Rel4Lbl
			// 
			this.Rel4Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.Rel4Lbl.ForeColor = System.Drawing.Color.Black;
			this.Rel4Lbl.Location = new System.Drawing.Point(8, 136);
			this.Rel4Lbl.Size = new System.Drawing.Size(240,20);
			this.Rel4Lbl.Text = "Реле 4";
			// 
			// Rel2Lbl
			// 
			this.Rel2Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.Rel2Lbl.ForeColor = System.Drawing.Color.Black;
			this.Rel2Lbl.Location = new System.Drawing.Point(8, 88);
			this.Rel2Lbl.Size = new System.Drawing.Size(240,20);
			this.Rel2Lbl.Text = "Реле 2";
			// 
			// Rel3Lbl
			// 
			this.Rel3Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.Rel3Lbl.ForeColor = System.Drawing.Color.Black;
			this.Rel3Lbl.Location = new System.Drawing.Point(8, 112);
			this.Rel3Lbl.Size = new System.Drawing.Size(240,20);
			this.Rel3Lbl.Text = "Реле 3";
			// 
			// OffRelLbl
			// 
			this.OffRelLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.OffRelLbl.ForeColor = System.Drawing.Color.Cyan;
			this.OffRelLbl.Location = new System.Drawing.Point(8, 40);
			this.OffRelLbl.Size = new System.Drawing.Size(240,20);
			this.OffRelLbl.Text = "Все выкл.";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline);
			this.label4.ForeColor = System.Drawing.Color.DarkOrange  ;
			this.label4.Location = new System.Drawing.Point(8, 8);
			this.label4.Size = new System.Drawing.Size(130,20);
			this.label4.Text = "Реле";
			// 
			// DvPnl
			// 
			this.DvPnl.BackColor = System.Drawing.Color.Gray ;
			this.DvPnl.Controls.Add(this.D8Lbl);
			this.DvPnl.Controls.Add(this.D7Lbl);
			this.DvPnl.Controls.Add(this.D6Lbl);
			this.DvPnl.Controls.Add(this.D5Lbl);
			this.DvPnl.Controls.Add(this.D1Lbl);
			this.DvPnl.Controls.Add(this.D4Lbl);
			this.DvPnl.Controls.Add(this.D2Lbl);
			this.DvPnl.Controls.Add(this.D3Lbl);
			this.DvPnl.Controls.Add(this.label5);
			this.DvPnl.Location = new System.Drawing.Point(305, 30);
			this.DvPnl.Size = new System.Drawing.Size(255,310);
			// 
			// D8Lbl
			// 
			this.D8Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.D8Lbl.ForeColor = System.Drawing.Color.Black;
			this.D8Lbl.Location = new System.Drawing.Point(7, 229);
			this.D8Lbl.Size = new System.Drawing.Size(240,20);
			this.D8Lbl.Text = "8";
			// 
			// D7Lbl
			// 
			this.D7Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.D7Lbl.ForeColor = System.Drawing.Color.Black;
			this.D7Lbl.Location = new System.Drawing.Point(7, 205);
			this.D7Lbl.Size = new System.Drawing.Size(240,20);
			this.D7Lbl.Text = "7";
			// 
			// D6Lbl
			// 
			this.D6Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.D6Lbl.ForeColor = System.Drawing.Color.Black;
			this.D6Lbl.Location = new System.Drawing.Point(7, 181);
			this.D6Lbl.Size = new System.Drawing.Size(240,20);
			this.D6Lbl.Text = "6";
			// 
			// D5Lbl
			// 
			this.D5Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.D5Lbl.ForeColor = System.Drawing.Color.Black;
			this.D5Lbl.Location = new System.Drawing.Point(7, 157);
			this.D5Lbl.Size = new System.Drawing.Size(240,20);
			this.D5Lbl.Text = "5";
			// 
			// D1Lbl
			// 
			this.D1Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.D1Lbl.ForeColor = System.Drawing.Color.Black;
			this.D1Lbl.Location = new System.Drawing.Point(7, 61);
			this.D1Lbl.Size = new System.Drawing.Size(240,20);
			this.D1Lbl.Text = "1";
			// 
			// D4Lbl
			// 
			this.D4Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.D4Lbl.ForeColor = System.Drawing.Color.Black;
			this.D4Lbl.Location = new System.Drawing.Point(7, 133);
			this.D4Lbl.Size = new System.Drawing.Size(240,20);
			this.D4Lbl.Text = "4";
			// 
			// D2Lbl
			// 
			this.D2Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.D2Lbl.ForeColor = System.Drawing.Color.Black;
			this.D2Lbl.Location = new System.Drawing.Point(7, 85);
			this.D2Lbl.Size = new System.Drawing.Size(240,20);
			this.D2Lbl.Text = "2";
			// 
			// D3Lbl
			// 
			this.D3Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.D3Lbl.ForeColor = System.Drawing.Color.Black;
			this.D3Lbl.Location = new System.Drawing.Point(7, 109);
			this.D3Lbl.Size = new System.Drawing.Size(240,20);
			this.D3Lbl.Text = "3";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline);
			this.label5.ForeColor = System.Drawing.Color.DarkOrange  ;
			this.label5.Location = new System.Drawing.Point(5, 5);
			this.label5.Size = new System.Drawing.Size(130,20);
			this.label5.Text = "Дискр. входы";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular);
			this.label3.ForeColor = System.Drawing.Color.White;
			this.label3.Location = new System.Drawing.Point(5, 300);
			this.label3.Size = new System.Drawing.Size(30,30);
			this.label3.Text = "V";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold);
			this.label2.ForeColor = System.Drawing.Color.White;
			this.label2.Location = new System.Drawing.Point(5, 60);
			this.label2.Size = new System.Drawing.Size(30,30);
			this.label2.Text = "^";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// ForwardLbl
			// 
			this.ForwardLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
			this.ForwardLbl.ForeColor = System.Drawing.Color.White;
			this.ForwardLbl.Location = new System.Drawing.Point(435, 350);
			this.ForwardLbl.Size = new System.Drawing.Size(130,20);
			this.ForwardLbl.Text = "Cледующая >>";
			this.ForwardLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// BackLbl
			// 
			this.BackLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
			this.BackLbl.ForeColor = System.Drawing.Color.White;
			this.BackLbl.Location = new System.Drawing.Point(5, 350);
			this.BackLbl.Size = new System.Drawing.Size(130,20);
			this.BackLbl.Text = "<< Предыдущая";
			// 
			// DevName
			// 
			this.DevName.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.DevName.ForeColor = System.Drawing.Color.White;
			this.DevName.Location = new System.Drawing.Point(100, 5);
			this.DevName.Size = new System.Drawing.Size(465,20);
			this.DevName.Text = "Плата дискретного ввода-вывода";
			// 
			// DevNum
			// 
			this.DevNum.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.DevNum.ForeColor = System.Drawing.Color.White;
			this.DevNum.Location = new System.Drawing.Point(5, 5);
			this.DevNum.Size = new System.Drawing.Size(95,20);
			this.DevNum.Text = "Плата № 1:";
			// 
			// timer1
			// 
			this.timer1.Interval = 500;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// DVVTestForm
			// 
			this.BackColor = System.Drawing.Color.Black ;
			this.ClientSize = new System.Drawing.Size(570, 399);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Text = "Просмотр";
		}
		#endregion

		void RefreshScreen() 
		{
			lock(this) 
			{
				// Guards against an empty or shrunk list before indexing.
				if (DevID < Periferals.Count)
				{
					PeriferalsClass device = Periferals[DevID] as PeriferalsClass;
					DevNum.Text = SELVETIX.Variables.Constants_Enums.DevNumText + device.Address.ToString();
					DevName.Text = device.Name;

					// Shows only the navigation arrows that lead to an existing neighbour.
					if (Periferals.Count < 2)
					{
						ForwardLbl.Visible = false;
						BackLbl.Visible = false;
					}
					else if (DevID + 1 == Periferals.Count)
					{
						ForwardLbl.Visible = false;
						BackLbl.Visible = true;
					}
					else if (DevID == 0)
					{
						ForwardLbl.Visible = true;
						BackLbl.Visible = false;
					}
					else 
					{
						ForwardLbl.Visible = true;
						BackLbl.Visible = true;
					}

					if (device.DInCount > 0)
					{
						DvPnl.Visible = true;
					}
					else
					{
						DvPnl.Visible = false;
					}
					// Row 0 becomes the "all off" row for this device, and rows 1 to 8 are unbound
					// first so channels from the previous board do not stay attached.
					int RelCount = 0;
					(Relays[RelCount] as RelItemClass).Dev = device;
					for (int i = 1; i < Relays.Count - 1; i++)
					{
						(Relays[i] as RelItemClass).Dev = null;
						(Relays[i] as RelItemClass).Relay = null;
					}

					foreach (PeriferalsClass.Channal_class Ch in device.Channal)
					{
						if (Ch.Type == (byte)PeriferalsClass.ChanalTypesEnum.DOut)
						{
							RelCount++;
							// Only the first eight DOut channels get their own row. For example,
							// with ten DOut channels, the 9th and 10th are changed only by the
							// "all" rows. With four, rows 5 to 8 stay unbound.
							if (RelCount < Relays.Count - 1)
							{
								(Relays[RelCount] as RelItemClass).Dev = device;
								(Relays[RelCount] as RelItemClass).Relay = Ch;
							}
						}
					}
					(Relays[Relays.Count - 1] as RelItemClass).Dev = device;
					RefreshItems();
				}
			}
		}
		void RefreshItems()
		{
			// Example with RelCurPos = 9: rows 1 to 8 each write 0 to their channel, then row 9
			// writes 1 to all DOut. With RelCurPos = 3, row 3's channel gets 1, rows 1, 2 and 4 to
			// 8 get 0, and the "all" rows write nothing.
			foreach (RelItemClass Relay in Relays)
			{
				if (Relay.Num == RelCurPos)
				{
					Relay.SetRelayState(true);
				}
				else
				{
					Relay.SetRelayState(false);
				}
			}
		}
		public void OnMenuKeyDown (KeyEventArgs e)
		{
			// Up and Down wrap around, so Down from 9 goes to 0 and Up from 0 goes to 9.
			if (Keys.Down == e.KeyCode)
			{
				if (RelCurPos < Relays.Count - 1)
				{
					RelCurPos++;
					RefreshItems();
				}
				else
				{
					RelCurPos = 0;
					RefreshItems();
				}
			}
			if (Keys.Up == e.KeyCode)
			{
				if (RelCurPos > 0)
				{
					RelCurPos--;
					RefreshItems();
				}
				else
				{
					RelCurPos = Relays.Count - 1;
					RefreshItems();
				}
			}
			// Changing board resets the cursor to row 0, so RefreshItems sets every DOut of the
			// new board to 0.
			if (Keys.Left == e.KeyCode && DevID > 0)
			{
				DevID--;
				RelCurPos = 0;
				RefreshScreen();
			}
			if (Keys.Right == e.KeyCode && DevID < Periferals.Count - 1)
			{
				DevID++;
				RelCurPos = 0;
				RefreshScreen();
			}
			// Stops the timer, restarts the threads, clears the key hook and redraws the menu. The
			// return skips the PrintScreen check.
			if (Keys.Escape == e.KeyCode || Keys.F8 == e.KeyCode)
			{
				timer1.Enabled = false;
				SELVETIX.Threads.StartThreads();
				this.Visible = false;
				SELVETIX.MainForm.MForm.OnValmetraMenuKeyPressed = null;
				Application.DoEvents();
				SELVETIX.MainForm.MForm.NewMenu.menu.ReDraw();
				return;
			}
			if (Keys.PrintScreen == e.KeyCode)
			{
				SELVETIX.MainForm.MForm.BitmapSave(true);
			}
		}
		
		
		public void ShowTest()
		{
			RelCurPos = 0;
			Periferals.Clear();
			Periferals.TrimToSize();
			// Holds the shared collection's SyncRoot while filtering, so the list cannot change
			// during enumeration.
			lock(SELVETIX.MainForm.MForm.Device.Periferals.SyncRoot)
			{
				foreach (PeriferalsClass Dev in SELVETIX.MainForm.MForm.Device.Periferals)
				{
					if (Dev.Type == (int)(PeriferalsClass.PeriferalsTypeEnum.DV))
					{
						Periferals.Add(Dev);
					}
				}
			}
			// Short-circuit: StopThreads is called only when at least one board exists. If it
			// returns false, the warning is shown as if no board were found.
			if (Periferals.Count > 0 && SELVETIX.Threads.StopThreads())
			{
				DevID = 0;
				RefreshScreen();
				this.Show();
				timer1.Enabled = true;
			}
			else
			{
				SELVETIX.MainForm.MForm.Message.Location = new Point(228, 240);
				SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.WarningCaption, SELVETIX.Variables.Constants_Enums.NoOneDVVText,(byte)SELVETIX.MessageForm.RadButtons.rbOk,null);
				SELVETIX.MainForm.MForm.OnValmetraMenuKeyPressed = null;
				Application.DoEvents();
				SELVETIX.MainForm.MForm.NewMenu.menu.ReDraw();
			}
		}
	}
}
