/*
 * Shows an archive search menu as a panel of eight rows: Up and Down move the highlight, and Enter
 * or Right opens a helper dialog for the row, jumps to the newest record or runs the search.
 * Dialogs return values through the Set_ methods, which only store criteria in fields. Paint turns
 * those fields into label text, and the sentinels DateTime.MinValue, double.MinValue and a PenID
 * past the pen list appear as placeholders. Item 8 runs DataBase.Search on a worker thread while
 * the UI thread polls ThSearch, updates a progress bar and pumps messages. The worker and the UI
 * thread share ThSearch, OkSearch, fPen and DataBase.BreakFlag, and BreakC uses BreakFlag to stop
 * a running search. After a match, NextSearch makes the next search a continuation, and changing
 * any other item resets it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Threading;
using System.Globalization;
using SELVETIX;
using SELVETIX.Variables;

namespace Menu
{
	public class ArhivFindForm : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Number of menu rows. Up stops at row 1 and Down stops at row CountPunkts.
		/// </summary>
		private const byte CountPunkts = 8;
		/// <summary>
		/// Highlighted row, numbered from 1 like the cases in MenuKeyUpDown and the switch in
		/// OnMenuKeyDown.
		/// </summary>
		private byte CurrPunkt;
		/// <summary>
		/// Cached device object; its DataBase and Pen list serve both the jump to the newest record
		/// and the search.
		/// </summary>
		private DeviceVariables	Device;
		private ArrayList MenuWindows;
		/// <summary>
		/// The Yes/No strings wrapped as NamesClass items for the chooser opened by item 7.
		/// </summary>
		public ArrayList YesNoList;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label TopLbl;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox6;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox7;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel FindNextPanel;
		private System.Windows.Forms.Label FindNextLabel;
		private System.Windows.Forms.Panel PenPanel;
		private System.Windows.Forms.Label PenLabel;
		private System.Windows.Forms.Panel MaxValPanel;
		private System.Windows.Forms.Label valMaxValL;
		private System.Windows.Forms.Label MaxValLabel;
		private System.Windows.Forms.Panel MaxTimePanel;
		private System.Windows.Forms.Label valMaxTimeL;
		private System.Windows.Forms.Label MaxTimeLabel;
		private System.Windows.Forms.Panel CurrPanel;
		private System.Windows.Forms.Label CurrLabel;
		private System.Windows.Forms.Label valPenL;
		private System.Windows.Forms.Panel MinTimePanel;
		private System.Windows.Forms.Label valMinTimeL;
		private System.Windows.Forms.Label MinTimeLabel;
		private System.Windows.Forms.PictureBox pictureBox11;
		private System.Windows.Forms.Panel MinValPanel;
		private System.Windows.Forms.Label valMinValL;
		private System.Windows.Forms.Label MinValLabel;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Panel ErrPanel;
		private System.Windows.Forms.Label valErrL;
		private System.Windows.Forms.Label ErrLabel;
		private System.Windows.Forms.PictureBox pictureBox4;
		/// <summary>
		/// True after a successful search. It is passed to Search so the next run continues, and
		/// Paint relabels item 8 while it is set.
		/// </summary>
		private bool NextSearch;
		/// <summary>
		/// Index into Device.Pen. Items 2 and 8 run only while it is below the pen count.
		/// </summary>
		private byte PenID;
		/// <summary>
		/// The two time bounds use DateTime.MinValue and the two value bounds use double.MinValue
		/// to mean unset, as AllClear sets them.
		/// </summary>
		private DateTime TimeMax;
		private DateTime TimeMin;
		private double ValMax;
		private double ValMin;

		/// <summary>
		/// Clamps the choice into the pen list. Example: with 3 pens, 7 becomes 2. With no pens
		/// PenID is 0, which Paint shows as "---".
		/// </summary>
		private void Set_PenID(byte value)
		{
			if(MainForm.MForm.Device.Pen.Count <= 0)
			{
				PenID = 0;
				return;
			}
			if(value >= MainForm.MForm.Device.Pen.Count)
			{
				value = (byte)(MainForm.MForm.Device.Pen.Count - 1);
			}
			PenID = value;
		}
		/// <summary>
		/// Paired with Set_PenID and handed to the pen chooser in item 1.
		/// </summary>
		private byte Get_PenID()
		{
			return PenID;
		}
		/// <summary>
		/// Parses "dd.MM.yyyy HH:mm:ss" at fixed offsets. The all-zero text clears the bound to
		/// DateTime.MinValue, meaning unset. A null, empty, short or out-of-range value leaves the
		/// bound unchanged.
		/// </summary>
		private void Set_TimeMax(string value)
		{
			// DT1 is stored only after every field parses and forms a valid date.
			DateTime DT1 = new DateTime(1,1,1);

			if(value == null)
			{
				return;
			}
			if(value == "00.00.0000 00:00:00")
			{
				TimeMax = DateTime.MinValue;
				return;
			}
			if(value.Length > 0)
			{
				try
				{
					// Each field is read at a fixed offset: day 0, month 3, year 6, hour 11,
					// minute 14, second 17. The separators between fields are not checked. Text
					// shorter than 19 characters, digits that fail to convert and an impossible
					// date such as month 13 all throw and land in the catch.
					Int32 Day = Convert.ToInt32(value.Substring(0,2));
					Int32 Month = Convert.ToInt32(value.Substring(3,2));
					Int32 Year = Convert.ToInt32(value.Substring(6,4));
					Int32 Hour = Convert.ToInt32(value.Substring(11,2));
					Int32 Minute = Convert.ToInt32(value.Substring(14,2));
					Int32 Second = Convert.ToInt32(value.Substring(17,2));
				
					DT1 = new DateTime(Year,Month,Day,Hour,Minute,Second);
				}
				catch
				{
					return;
				}
				TimeMax = DT1;
			}
		}
		/// <summary>
		/// Same offsets, all-zero clearing text and failure rules as Set_TimeMax, applied to the
		/// lower bound.
		/// </summary>
		private void Set_TimeMin(string value)
		{
			DateTime DT1 = new DateTime(1,1,1);

			if(value == null)
			{
				return;
			}
			if(value == "00.00.0000 00:00:00")
			{
				TimeMin = DateTime.MinValue;
				return;
			}
			if(value.Length > 0)
			{
				try
				{
					Int32 Day = Convert.ToInt32(value.Substring(0,2));
					Int32 Month = Convert.ToInt32(value.Substring(3,2));
					Int32 Year = Convert.ToInt32(value.Substring(6,4));
					Int32 Hour = Convert.ToInt32(value.Substring(11,2));
					Int32 Minute = Convert.ToInt32(value.Substring(14,2));
					Int32 Second = Convert.ToInt32(value.Substring(17,2));
				
					DT1 = new DateTime(Year,Month,Day,Hour,Minute,Second);
				}
				catch
				{
					return;
				}
				TimeMin = DT1;
			}
		}
		/// <summary>
		/// An empty entry clears the bound to double.MinValue, the unset marker that Paint shows as
		/// "---". Text that StrToFloat reports as an error leaves the bound unchanged.
		/// </summary>
		private void Set_ValMax(string value)
		{
			byte Err;
			double R1 = 0d;

			// Trim throws on null, unlike the time setters.
			value = value.Trim();
			if(value == "")
			{
				ValMax = double.MinValue;
				return;
			}
			R1 = MainForm.MForm.Device.StrToFloat(value, out Err);
			if(Err == 0)
			{
				ValMax = R1;
			}
		}
		/// <summary>
		/// Same rules as Set_ValMax for the lower bound: empty text clears it, and a nonzero Err
		/// keeps the old value.
		/// </summary>
		private void Set_ValMin(string value)
		{
			byte Err;
			double R1 = 0d;

			value = value.Trim();
			if(value == "")
			{
				ValMin = double.MinValue;
				return;
			}
			R1 = MainForm.MForm.Device.StrToFloat(value, out Err);
			if(Err == 0)
			{
				ValMin = R1;
			}
		}
		/// <summary>
		/// Clamps the choice into the YesNo table so Paint can index it.
		/// </summary>
		private void Set_OnError(byte value)
		{
			if(value >= Constants_Enums.YesNo.Length)
			{
				value = (byte)(Constants_Enums.YesNo.Length - 1);
			}
			OnError = value;
		}
		/// <summary>
		/// Paired with Set_OnError for the Yes/No chooser in item 7.
		/// </summary>
		private byte Get_OnError()
		{
			return OnError;
		}

		public ArhivFindForm()
		{
			InitializeComponent();
			// Stays hidden until Show opens the search.
			this.Visible = false;
			// Every use of Device in this class relies on this field, which is set here once.
			Device = MainForm.MForm.Device;
			YesNoList = new ArrayList();
			// Wraps each YesNo string so the chooser receives NamesClass items, the same type
			// Paint reads names from in the pen list.
			for(byte i = 0; i < Constants_Enums.YesNo.Length; i++)
			{
				YesNoList.Add(new NamesClass());
				((NamesClass)YesNoList[i]).Name = Constants_Enums.YesNo[i];
			}
			// One entry per item 1..8, in the order of the switch in OnMenuKeyDown.
			MenuWindows = new ArrayList(new object[] {MainForm.MForm.UniSelForm, MainForm.MForm.Message,
				MainForm.MForm.Keyboard, MainForm.MForm.Keyboard, MainForm.MForm.Keyboard, MainForm.MForm.Keyboard,
				MainForm.MForm.UniSelForm, MainForm.MForm.InfoBox});
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ArhivFindForm));
			this.panel2 = new System.Windows.Forms.Panel();
			this.ErrPanel = new System.Windows.Forms.Panel();
			this.valErrL = new System.Windows.Forms.Label();
			this.ErrLabel = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.MinValPanel = new System.Windows.Forms.Panel();
			this.valMinValL = new System.Windows.Forms.Label();
			this.MinValLabel = new System.Windows.Forms.Label();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.MinTimePanel = new System.Windows.Forms.Panel();
			this.valMinTimeL = new System.Windows.Forms.Label();
			this.MinTimeLabel = new System.Windows.Forms.Label();
			this.pictureBox11 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox6 = new System.Windows.Forms.PictureBox();
			this.FindNextPanel = new System.Windows.Forms.Panel();
			this.FindNextLabel = new System.Windows.Forms.Label();
			this.PenPanel = new System.Windows.Forms.Panel();
			this.valPenL = new System.Windows.Forms.Label();
			this.PenLabel = new System.Windows.Forms.Label();
			this.MaxValPanel = new System.Windows.Forms.Panel();
			this.valMaxValL = new System.Windows.Forms.Label();
			this.MaxValLabel = new System.Windows.Forms.Label();
			this.MaxTimePanel = new System.Windows.Forms.Panel();
			this.valMaxTimeL = new System.Windows.Forms.Label();
			this.MaxTimeLabel = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.pictureBox7 = new System.Windows.Forms.PictureBox();
			this.CurrPanel = new System.Windows.Forms.Panel();
			this.CurrLabel = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.TopLbl = new System.Windows.Forms.Label();
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Silver;
			this.panel2.Controls.Add(this.ErrPanel);
			this.panel2.Controls.Add(this.pictureBox4);
			this.panel2.Controls.Add(this.MinValPanel);
			this.panel2.Controls.Add(this.pictureBox3);
			this.panel2.Controls.Add(this.MinTimePanel);
			this.panel2.Controls.Add(this.pictureBox11);
			this.panel2.Controls.Add(this.pictureBox1);
			this.panel2.Controls.Add(this.pictureBox6);
			this.panel2.Controls.Add(this.FindNextPanel);
			this.panel2.Controls.Add(this.PenPanel);
			this.panel2.Controls.Add(this.MaxValPanel);
			this.panel2.Controls.Add(this.MaxTimePanel);
			this.panel2.Controls.Add(this.pictureBox2);
			this.panel2.Controls.Add(this.pictureBox5);
			this.panel2.Controls.Add(this.pictureBox7);
			this.panel2.Controls.Add(this.CurrPanel);
			this.panel2.Controls.Add(this.label4);
			this.panel2.Location = new System.Drawing.Point(1, 24);
			this.panel2.Size = new System.Drawing.Size(285, 150);
			// 
			// ErrPanel
			// 
			this.ErrPanel.BackColor = System.Drawing.Color.Silver;
			this.ErrPanel.Controls.Add(this.valErrL);
			this.ErrPanel.Controls.Add(this.ErrLabel);
			this.ErrPanel.Location = new System.Drawing.Point(1, 113);
			this.ErrPanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valErrL
			// 
			this.valErrL.ForeColor = System.Drawing.Color.Red;
			this.valErrL.Location = new System.Drawing.Point(96, 1);
			this.valErrL.Size = new System.Drawing.Size(139, 17);
			this.valErrL.Text = "Нет";
			this.valErrL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ErrLabel
			// 
			this.ErrLabel.ForeColor = System.Drawing.Color.Black;
			this.ErrLabel.Location = new System.Drawing.Point(4, 1);
			this.ErrLabel.Size = new System.Drawing.Size(244, 17);
			this.ErrLabel.Text = "Ошибка:";
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
			this.pictureBox4.Location = new System.Drawing.Point(262, 118);
			this.pictureBox4.Size = new System.Drawing.Size(10, 10);
			this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			// 
			// MinValPanel
			// 
			this.MinValPanel.BackColor = System.Drawing.Color.Silver;
			this.MinValPanel.Controls.Add(this.valMinValL);
			this.MinValPanel.Controls.Add(this.MinValLabel);
			this.MinValPanel.Location = new System.Drawing.Point(1, 95);
			this.MinValPanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valMinValL
			// 
			this.valMinValL.ForeColor = System.Drawing.Color.Red;
			this.valMinValL.Location = new System.Drawing.Point(96, 1);
			this.valMinValL.Size = new System.Drawing.Size(139, 17);
			this.valMinValL.Text = "-0.01";
			this.valMinValL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MinValLabel
			// 
			this.MinValLabel.ForeColor = System.Drawing.Color.Black;
			this.MinValLabel.Location = new System.Drawing.Point(4, 1);
			this.MinValLabel.Size = new System.Drawing.Size(244, 17);
			this.MinValLabel.Text = "Значение Min:";
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(262, 100);
			this.pictureBox3.Size = new System.Drawing.Size(10, 10);
			this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			// 
			// MinTimePanel
			// 
			this.MinTimePanel.BackColor = System.Drawing.Color.Silver;
			this.MinTimePanel.Controls.Add(this.valMinTimeL);
			this.MinTimePanel.Controls.Add(this.MinTimeLabel);
			this.MinTimePanel.Location = new System.Drawing.Point(1, 59);
			this.MinTimePanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valMinTimeL
			// 
			this.valMinTimeL.ForeColor = System.Drawing.Color.Red;
			this.valMinTimeL.Location = new System.Drawing.Point(75, 1);
			this.valMinTimeL.Size = new System.Drawing.Size(162, 17);
			this.valMinTimeL.Text = "31.12.05  23:00:00";
			this.valMinTimeL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MinTimeLabel
			// 
			this.MinTimeLabel.ForeColor = System.Drawing.Color.Black;
			this.MinTimeLabel.Location = new System.Drawing.Point(4, 1);
			this.MinTimeLabel.Size = new System.Drawing.Size(242, 17);
			this.MinTimeLabel.Text = "Время Min:";
			// 
			// pictureBox11
			// 
			this.pictureBox11.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox11.Image")));
			this.pictureBox11.Location = new System.Drawing.Point(262, 64);
			this.pictureBox11.Size = new System.Drawing.Size(10, 10);
			this.pictureBox11.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(263, 4);
			this.pictureBox1.Size = new System.Drawing.Size(10, 10);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			// 
			// pictureBox6
			// 
			this.pictureBox6.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox6.Image")));
			this.pictureBox6.Location = new System.Drawing.Point(263, 134);
			this.pictureBox6.Size = new System.Drawing.Size(10, 10);
			this.pictureBox6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			// 
			// FindNextPanel
			// 
			this.FindNextPanel.BackColor = System.Drawing.Color.Silver;
			this.FindNextPanel.Controls.Add(this.FindNextLabel);
			this.FindNextPanel.Location = new System.Drawing.Point(1, 131);
			this.FindNextPanel.Size = new System.Drawing.Size(257, 17);
			// 
			// FindNextLabel
			// 
			this.FindNextLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.FindNextLabel.ForeColor = System.Drawing.Color.Black;
			this.FindNextLabel.Location = new System.Drawing.Point(4, 1);
			this.FindNextLabel.Size = new System.Drawing.Size(244, 17);
			this.FindNextLabel.Text = "Найти далее";
			// 
			// PenPanel
			// 
			this.PenPanel.BackColor = System.Drawing.Color.MediumBlue;
			this.PenPanel.Controls.Add(this.valPenL);
			this.PenPanel.Controls.Add(this.PenLabel);
			this.PenPanel.Location = new System.Drawing.Point(1, 1);
			this.PenPanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valPenL
			// 
			this.valPenL.ForeColor = System.Drawing.Color.Yellow;
			this.valPenL.Location = new System.Drawing.Point(116, 0);
			this.valPenL.Size = new System.Drawing.Size(122, 17);
			this.valPenL.Text = "Перо1";
			this.valPenL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// PenLabel
			// 
			this.PenLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.PenLabel.ForeColor = System.Drawing.Color.White;
			this.PenLabel.Location = new System.Drawing.Point(4, 1);
			this.PenLabel.Size = new System.Drawing.Size(244, 17);
			this.PenLabel.Text = "Объект поиска:";
			// 
			// MaxValPanel
			// 
			this.MaxValPanel.BackColor = System.Drawing.Color.Silver;
			this.MaxValPanel.Controls.Add(this.valMaxValL);
			this.MaxValPanel.Controls.Add(this.MaxValLabel);
			this.MaxValPanel.Location = new System.Drawing.Point(1, 77);
			this.MaxValPanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valMaxValL
			// 
			this.valMaxValL.ForeColor = System.Drawing.Color.Red;
			this.valMaxValL.Location = new System.Drawing.Point(96, 1);
			this.valMaxValL.Size = new System.Drawing.Size(139, 17);
			this.valMaxValL.Text = "0.01";
			this.valMaxValL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MaxValLabel
			// 
			this.MaxValLabel.ForeColor = System.Drawing.Color.Black;
			this.MaxValLabel.Location = new System.Drawing.Point(4, 1);
			this.MaxValLabel.Size = new System.Drawing.Size(244, 17);
			this.MaxValLabel.Text = "Значение Max:";
			// 
			// MaxTimePanel
			// 
			this.MaxTimePanel.BackColor = System.Drawing.Color.Silver;
			this.MaxTimePanel.Controls.Add(this.valMaxTimeL);
			this.MaxTimePanel.Controls.Add(this.MaxTimeLabel);
			this.MaxTimePanel.Location = new System.Drawing.Point(1, 41);
			this.MaxTimePanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valMaxTimeL
			// 
			this.valMaxTimeL.ForeColor = System.Drawing.Color.Red;
			this.valMaxTimeL.Location = new System.Drawing.Point(75, 1);
			this.valMaxTimeL.Size = new System.Drawing.Size(162, 17);
			this.valMaxTimeL.Text = "01.01.06  01:00:00";
			this.valMaxTimeL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MaxTimeLabel
			// 
			this.MaxTimeLabel.ForeColor = System.Drawing.Color.Black;
			this.MaxTimeLabel.Location = new System.Drawing.Point(4, 1);
			this.MaxTimeLabel.Size = new System.Drawing.Size(242, 17);
			this.MaxTimeLabel.Text = "Время Max:";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(262, 82);
			this.pictureBox2.Size = new System.Drawing.Size(10, 10);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			// 
			// pictureBox5
			// 
			this.pictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox5.Image")));
			this.pictureBox5.Location = new System.Drawing.Point(262, 46);
			this.pictureBox5.Size = new System.Drawing.Size(10, 10);
			this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			// 
			// pictureBox7
			// 
			this.pictureBox7.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox7.Image")));
			this.pictureBox7.Location = new System.Drawing.Point(262, 21);
			this.pictureBox7.Size = new System.Drawing.Size(10, 10);
			this.pictureBox7.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			// 
			// CurrPanel
			// 
			this.CurrPanel.BackColor = System.Drawing.Color.Silver;
			this.CurrPanel.Controls.Add(this.CurrLabel);
			this.CurrPanel.Location = new System.Drawing.Point(1, 19);
			this.CurrPanel.Size = new System.Drawing.Size(257, 17);
			// 
			// CurrLabel
			// 
			this.CurrLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.CurrLabel.ForeColor = System.Drawing.Color.Black;
			this.CurrLabel.Location = new System.Drawing.Point(4, 1);
			this.CurrLabel.Size = new System.Drawing.Size(241, 17);
			this.CurrLabel.Text = "Просмотр последних данных";
			// 
			// label4
			// 
			this.label4.ForeColor = System.Drawing.Color.Black;
			this.label4.Location = new System.Drawing.Point(0, 23);
			this.label4.Size = new System.Drawing.Size(275, 17);
			this.label4.Text = "______________________________________________";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Orange;
			this.panel1.Controls.Add(this.TopLbl);
			this.panel1.Location = new System.Drawing.Point(1, 1);
			this.panel1.Size = new System.Drawing.Size(285, 22);
			// 
			// TopLbl
			// 
			this.TopLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.TopLbl.ForeColor = System.Drawing.Color.Maroon;
			this.TopLbl.Location = new System.Drawing.Point(4, 2);
			this.TopLbl.Size = new System.Drawing.Size(236, 17);
			this.TopLbl.Text = "Поиск в архиве";
			// 
			// ArhivFindForm
			// 
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(287, 175);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Location = new System.Drawing.Point(180, 80);
			this.Text = "Настройки регистратора";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.SettingsMenuForm_Paint);

		}
		#endregion

		/// <summary>
		/// Break handler for the progress box. It raises BreakFlag, then waits in 100 ms steps for
		/// ThWork to clear ThSearch, so BreakFlag is reset only after the search has stopped;
		/// resetting it earlier could leave the running search uninterrupted.
		/// </summary>
		private void BreakC()
		{
			Device.DataBase.BreakFlag = true;
			while(ThSearch != null)
			{
				Thread.Sleep(100);
			}
			// A canceled search counts as no match, so the key handler shows the not-found message
			// and resets NextSearch.
			OkSearch = false;
			Device.DataBase.BreakFlag = false;
		}

		/// <summary>
		/// Index into Constants_Enums.YesNo, passed to Search as the error criterion. AllClear sets
		/// it to 0.
		/// </summary>
		private byte OnError;
		/// <summary>
		/// The worker thread. It is non-null while a search runs, and only ThWork sets it back to
		/// null.
		/// </summary>
		private Thread ThSearch;
		/// <summary>
		/// Result of the last Search, forced to false by BreakC when the user cancels.
		/// </summary>
		private bool OkSearch;
		/// <summary>
		/// The record Search returns; the key handler reads its DT and Value after a match.
		/// </summary>
		private DB.PenData fPen;
		/// <summary>
		/// Runs on a worker thread. Clearing ThSearch is the only signal the key handler's wait
		/// loop and BreakC watch for, so it must stay the last statement; if Search throws,
		/// ThSearch is never cleared and both loops keep waiting.
		/// </summary>
		private void ThWork()
		{
			// The caller checks PenID against the pen count before starting this thread, so the
			// index is in range when the search starts.
			OkSearch = Device.DataBase.Search((PenClass)Device.Pen[(int)PenID], TimeMin, TimeMax, ValMin, ValMax, OnError, 
				NextSearch, out fPen);
			ThSearch = null;
		}
		/// <summary>
		/// Set only by LetsShow; the key handler tests it after the result box returns.
		/// </summary>
		private bool ShowOk;
		/// <summary>
		/// Callback handed to the result message box. It records that the box invoked it, so the
		/// code after ShowDialog knows to jump to the found time.
		/// </summary>
		private void LetsShow()
		{
			ShowOk = true;
		}
		/// <summary>
		/// Recolors row N using the panel, caption and value colors. Rows 2 and 8 have no value
		/// label, so CValue has no effect on them.
		/// </summary>
		private void MenuKeyUpDown(int N, Color CPanel, Color CLabel, Color CValue)
		{
			switch(N)
			{
				case 1:
					PenPanel.BackColor = CPanel;
					PenLabel.ForeColor = CLabel;
					valPenL.ForeColor = CValue;
					break;
				case 2:
					CurrPanel.BackColor = CPanel;
					CurrLabel.ForeColor = CLabel;
					break;
				case 3:
					MaxTimePanel.BackColor = CPanel;
					MaxTimeLabel.ForeColor = CLabel;
					valMaxTimeL.ForeColor = CValue;
					break;
				case 4:
					MinTimePanel.BackColor = CPanel;
					MinTimeLabel.ForeColor = CLabel;
					valMinTimeL.ForeColor = CValue;
					break;
				case 5:
					MaxValPanel.BackColor = CPanel;
					MaxValLabel.ForeColor = CLabel;
					valMaxValL.ForeColor = CValue;
					break;
				case 6:
					MinValPanel.BackColor = CPanel;
					MinValLabel.ForeColor = CLabel;
					valMinValL.ForeColor = CValue;
					break;
				case 7:
					ErrPanel.BackColor = CPanel;
					ErrLabel.ForeColor = CLabel;
					valErrL.ForeColor = CValue;
					break;
				case 8:
					FindNextPanel.BackColor = CPanel;
					FindNextLabel.ForeColor = CLabel;
					break;
			}
		}
		/// <summary>
		/// Handles one key press in a fixed order: arrow navigation, then Enter or Right actions,
		/// then PrintScreen, then Escape or Left to close.
		/// </summary>
		public void OnMenuKeyDown(KeyEventArgs e)
		{
			byte i;
			DateTime DT1 = new DateTime();
			string StrL;
			ArrayList Arr = new ArrayList();

			// The old row is kept in i so a real move can be detected; pressing Up at row 1 or
			// Down at row 8 changes nothing.
			i = CurrPunkt;
			if(e.KeyCode == Keys.Down && CurrPunkt < CountPunkts)CurrPunkt++;
			if(e.KeyCode == Keys.Up && CurrPunkt > 1)CurrPunkt--;
			if(CurrPunkt != i)
			{
				// Repaints the rows on both sides of the new selection, because the cursor moves
				// by one row in either direction. Rows 0 and 9 do not exist and MenuKeyUpDown
				// ignores them.
				MenuKeyUpDown(CurrPunkt-1, Color.Silver, Color.Black, Color.Red);
				MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White, Color.Yellow);
				MenuKeyUpDown(CurrPunkt+1, Color.Silver, Color.Black, Color.Red);
			}
			// Enter and Right act the same. The row's dialog is first moved to the right edge of
			// this panel, level with the row; for item 3 its Y is this.Location.Y + 29 + 2*18,
			// which is 65 below the panel's top.
			if(e.KeyCode == Keys.Enter || e.KeyCode == Keys.Right)
			{
				// MenuWindows is indexed from 0 while items run 1..8. A null entry makes Enter do
				// nothing for that item.
				if(MenuWindows[CurrPunkt - 1] != null)
				{
					((Control)MenuWindows[CurrPunkt - 1]).Location = new Point(this.Location.X + this.Width - 4,
						this.Location.Y + 29 + (CurrPunkt - 1)*18);
					// Changing any other item starts the next search from scratch.
					if(CurrPunkt != 8)
					{
						NextSearch = false;
					}
					switch(CurrPunkt)
					{
						// Item 1 opens the pen chooser over Device.Pen, and the choice comes back
						// clamped through Set_PenID.
						case 1:
							((UniSelMenuForm)MenuWindows[CurrPunkt - 1]).ShowDialog(this,
								MainForm.MForm.Device.Pen, 0,
								"Выбор пера", null, null, 
								new UniSelMenuForm.Get_Val_Handler(Get_PenID),
								new UniSelMenuForm.Set_Val_Handler(Set_PenID)
								);
							break;
						case 2:
							// SetIndex with DateTime.MaxValue and GetBlock with -1 ask for the
							// newest record of the pen; past it SetIndex gives false but leaves the
							// pointer there. A failed read, or an empty block, reaches the error
							// message below.
							if(PenID < Device.Pen.Count)
							{
								Device.DataBase.SetIndex((PenClass)Device.Pen[(int)PenID], DateTime.MaxValue, -1);
								Arr = new ArrayList();
								if(Device.DataBase.GetBlock((PenClass)Device.Pen[(int)PenID], -1L, out Arr) && Arr.Count > 0)
								{
									// The screen jumps to the time of the first record in the
									// block read from the newest position.
									DT1 = ((DB.PenData)Arr[0]).DT;
									Device.ShowScreen(DT1);
									// Before leaving, the highlight returns to item 1 so the menu
									// reopens there. CurrentUserID is set to -1 and MenuMode to
									// false as the menu closes.
									MenuKeyUpDown(CurrPunkt, Color.Silver, Color.Black, Color.Red);
									CurrPunkt = 1;
									MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White, Color.Yellow);
									this.Visible = false;
									MainForm.MForm.AccessC.CurrentUserID = -1;
									MainForm.MForm.MenuMode = false;
									// This break leaves the switch, skipping the error message
									// that follows.
									break;
								}
							}
							MainForm.MForm.Message.Location = new Point(228, 240);
							MainForm.MForm.Message.ShowDialog(Constants_Enums.ErrArhFindCaption, 
								Constants_Enums.ErrArhFindText, 1, null);
							break;
						// Items 3 and 4 give the keyboard the label text, which Paint writes in
						// the same dd.MM.yyyy HH:mm:ss layout the setters parse. An untouched
						// placeholder of all zeros comes back as the clearing value.
						case 3:
							((VirtualKeyboard.VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog(
								"Время MAX [день.мес.год час:мин:сек]:", valMaxTimeL.Text, 7, 
								0.0, 0.0, 
								new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Set_TimeMax));
							break;
						case 4:
							((VirtualKeyboard.VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog(
								"Время MIN [день.мес.год час:мин:сек]:", valMinTimeL.Text, 7, 
								0.0, 0.0, new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Set_TimeMin));
							break;
						// The keyboard receives the range -9999.99 to 9999.99, but Set_ValMax
						// itself applies no range check.
						case 5:
							// "---" marks an unset bound in Paint; the keyboard is given "0" to
							// edit instead.
							if(valMaxValL.Text == "---")StrL = "0";
							else StrL = valMaxValL.Text;
							((VirtualKeyboard.VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog(
								"Значение макс.:", StrL, 4, 
								-9999.99, 9999.99, 
								new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Set_ValMax));
							break;
						// Mirrors item 5 for the lower value bound.
						case 6:
							if(valMinValL.Text == "---")StrL = "0";
							else StrL = valMinValL.Text;
							((VirtualKeyboard.VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog(
								"Значение мин.:", StrL, 4, 
								-9999.99, 9999.99, 
								new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Set_ValMin));
							break;
						// Item 7 chooses the error criterion from YesNoList, and Set_OnError
						// clamps the result.
						case 7:
							((UniSelMenuForm)MenuWindows[CurrPunkt - 1]).ShowDialog(this,
								YesNoList, 0,
								"Ошибка", null, null, 
								new UniSelMenuForm.Get_Val_Handler(Get_OnError),
								new UniSelMenuForm.Set_Val_Handler(Set_OnError)
								);
							break;
						// Item 8 runs the search. Without a valid pen it shows only the error
						// message, and NextSearch stays as it was.
						case 8:
						if(PenID < Device.Pen.Count)
						{
							// The info box is shown with BreakC as its break handler before the
							// worker thread exists.
							MainForm.MForm.InfoBox.Show(Constants_Enums.WaitArhivFindCaption, Constants_Enums.WaitArhivFindText, 
								new InfoForm.BreakHandler(BreakC), true);
							MainForm.MForm.InfoBox.Refresh();
							// Clears the previous result and any leftover break request before the
							// new thread starts; a stale BreakFlag would stop the new search at
							// once.
							OkSearch = false;
							fPen = null;
							Device.DataBase.BreakFlag = false;
							ThSearch = new Thread(new ThreadStart(ThWork));
							ThSearch.Start();
							// Polls the worker every 200 ms, copies DataBase.CopyValue into the
							// progress bar and pumps messages so the info box stays responsive and
							// its break button can reach BreakC while the search runs.
							while(ThSearch != null)
							{
								Thread.Sleep(200);
								// The bar is set and redrawn only when CopyValue differs from it,
								// not on every 200 ms pass.
								if(MainForm.MForm.InfoBox.ProgressBar.Value != Device.DataBase.CopyValue)
								{
									MainForm.MForm.InfoBox.ProgressBar.Value = (int)Device.DataBase.CopyValue;
									MainForm.MForm.InfoBox.ProgressBar.Refresh();
								}
								Application.DoEvents();
							}
							// A match needs both a true result and a returned record; either one
							// alone counts as not found.
							if(OkSearch && fPen != null)
							{
								// Exceptions raised while the result is formatted or the screen
								// jumps are shown in a warning box rather than leaving the
								// handler.
								try
								{
									// NextSearch stays true after a match, so the next run of item
									// 8 passes it to Search as a continuation and Paint relabels
									// the item.
									NextSearch = true;
									DT1 = fPen.DT;
									// LetsShow is the message box's callback and sets ShowOk; it
									// is cleared first so a dismissed box does not leave the
									// previous run's true value.
									ShowOk = false;
									MainForm.MForm.Message.Location = new Point(228, 240);
									MainForm.MForm.Message.ShowDialog(Constants_Enums.ShowArhCaption, 
										"Время: " + DT1.ToString("dd.MM.yyyy") + " " + DT1.ToString("T", 
										DateTimeFormatInfo.InvariantInfo) + 
										"; Значение: " + Math.Round(fPen.Value, 5).ToString() + "; " + 
										Constants_Enums.ShowArhText, 0, 
										new MessageForm.sfHandler(LetsShow));
									// The screen jumps to the found time only if the box called
									// LetsShow. Otherwise the menu stays open with NextSearch set,
									// so item 8 continues from this match.
									if(ShowOk)
									{
										MainForm.MForm.InfoBox.Hide();
										MainForm.MForm.InfoBox.Refresh();
										Device.ShowScreen(DT1);
										this.Visible = false;
										Application.DoEvents();
										this.Visible = true;
										MainForm.MForm.AccessC.CurrentUserID = -1;
										MainForm.MForm.MenuMode = false;
									}
								}
								catch(Exception Ex)
								{
									MainForm.MForm.Message.Location = new Point(228, 240);
									MainForm.MForm.Message.ShowDialog(Constants_Enums.WarningCaption, 
										"Search out exception: " + Ex.Message, 1, null);
								}
							}
							else
							{
								MainForm.MForm.Message.Location = new Point(228, 240);
								MainForm.MForm.Message.ShowDialog(Constants_Enums.ArhNoFindCaption, 
									Constants_Enums.ArhNoFindText,1, null);
								NextSearch = false;
							}
							// Reached after a match, a miss or a canceled run, so the progress box
							// closes in each of these outcomes.
							MainForm.MForm.InfoBox.Hide();
						}
						else
						{
							MainForm.MForm.Message.Location = new Point(228, 240);
							MainForm.MForm.Message.ShowDialog(Constants_Enums.ErrArhFindCaption, 
								Constants_Enums.ErrArhFindText, 1, null);
						}
						break;
					}
				}
			}
			if(e.KeyCode == Keys.PrintScreen)
			{
				MainForm.MForm.BitmapSave(true);
			}
			// Escape and Left close the menu and reset the highlight to item 1. The criteria are
			// kept, and only Show(true) clears them.
			if(e.KeyCode == Keys.Escape || e.KeyCode == Keys.Left)
			{
				MenuKeyUpDown(CurrPunkt, Color.Silver, Color.Black, Color.Red);
				CurrPunkt = 1;
				MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White, Color.Yellow);
				this.Visible = false;
				MainForm.MForm.OnValmetraMenuKeyPressed = null;
				Application.DoEvents();
				MainForm.MForm.NewMenu.menu.ReDraw();
			}
		}
		/// <summary>
		/// Resets every criterion to its unset marker, using the same sentinels that Paint tests.
		/// </summary>
		private void AllClear()
		{
			NextSearch = false;
			TimeMax = DateTime.MinValue;
			TimeMin = DateTime.MinValue;
			ValMax = double.MinValue;
			ValMin = double.MinValue;
			OnError = 0;
		}
		/// <summary>
		/// With clr true the criteria and NextSearch are reset through AllClear. With false the
		/// menu reopens with the previous criteria, so a continued search is still possible.
		/// </summary>
		public void Show(bool clr)
		{
			if(clr)AllClear();
			this.Visible = true;
		}
		/// <summary>
		/// Paint sets the displayed text from the current criteria, so the setters only store
		/// values and rely on a repaint.
		/// </summary>
		private void SettingsMenuForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Fixes the panel position on every paint, which overrides the Location set in
			// InitializeComponent.
			this.Location = new Point(253, 190);
			// Item 8's caption shows whether the next run continues the last match or starts over.
			if(NextSearch)
			{
				FindNextLabel.Text = "Найти далее...";
			}
			else
			{
				FindNextLabel.Text = "Поиск...";
			}
			// With no pens Set_PenID stores 0, which is not below a count of 0, so the pen shows
			// as ---.
			if(PenID >= Device.Pen.Count)
			{
				valPenL.Text = "---";
			}
			else
			{
				valPenL.Text = ((NamesClass)Device.Pen[(int)PenID]).Name;
			}
			// The unset time is shown as the all-zero text that Set_TimeMax and Set_TimeMin turn
			// back into MinValue, so leaving that text unchanged keeps the bound unset.
			if(TimeMax != DateTime.MinValue)
			{
				valMaxTimeL.Text = TimeMax.ToString("dd.MM.yyyy") + " " + 
					TimeMax.ToString("T", DateTimeFormatInfo.InvariantInfo);
			}
			else
			{
				valMaxTimeL.Text = "00.00.0000 00:00:00";
			}
			if(TimeMin != DateTime.MinValue)
			{
				valMinTimeL.Text = TimeMin.ToString("dd.MM.yyyy") + " " + 
					TimeMin.ToString("T", DateTimeFormatInfo.InvariantInfo);
			}
			else
			{
				valMinTimeL.Text = "00.00.0000 00:00:00";
			}
			// This text is what items 5 and 6 hand back to the keyboard for editing.
			if(ValMax != double.MinValue)
			{
				valMaxValL.Text = ValMax.ToString();
			}
			else
			{
				valMaxValL.Text = "---";
			}
			if(ValMin != double.MinValue)
			{
				valMinValL.Text = ValMin.ToString();
			}
			else
			{
				valMinValL.Text = "---";
			}
			// OnError stays within the YesNo table because Set_OnError clamps it and AllClear sets
			// 0.
			valErrL.Text = Constants_Enums.YesNo[OnError];
			// Brings the panel to the front on every repaint, keeping it above the other controls.
			this.BringToFront();
		}
	}
}
