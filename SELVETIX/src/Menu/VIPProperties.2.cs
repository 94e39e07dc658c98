/*
 * A small form that shows eight settings of the current device, one row panel each, and lets the
 * user edit them from the keyboard. Up and Down move a highlight across the rows, Enter or Right
 * opens that row's editor form, and Escape or Left saves if needed and hides the form. The Paint
 * handler copies the values from MForm.Device into the value labels and keeps that object in This.
 * The key handler then hands This's setters to the editors. GotFocus makes the next paint reload
 * the labels, so edits show once focus returns.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using SELVETIX;
using SELVETIX.Variables;
using RMT.MainForm;
using RMT.MessageForm;
using Menu.VirtualKeyboard;

namespace Menu
{
	public class VIPProperties : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.PictureBox pictureBox13;
		private System.Windows.Forms.PictureBox pictureBox6;
		private System.Windows.Forms.Panel DeviceTypePanel;
		private System.Windows.Forms.Label valDeviceTypeL;
		private System.Windows.Forms.Label DeviceTypeLabel;
		private System.Windows.Forms.Panel TypePanel;
		private System.Windows.Forms.Label valTypeL;
		private System.Windows.Forms.Label TypeLabel;
		private System.Windows.Forms.Panel SlotCountPanel;
		private System.Windows.Forms.Label valSlotCountL;
		private System.Windows.Forms.Label SlotCountLabel;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Panel ZavNumPanel;
		private System.Windows.Forms.Label valZavNumL;
		private System.Windows.Forms.Panel ErrMissingCountPanel;
		private System.Windows.Forms.Label valErrMissingCountL;
		private System.Windows.Forms.Label ErrMissingCountLabel;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Panel BlockLengthPanel;
		private System.Windows.Forms.Label valBlockLengthL;
		private System.Windows.Forms.Label BlockLengthLabel;
		private System.Windows.Forms.Panel PrecisionPanel;
		private System.Windows.Forms.Label valPrecisionL;
		private System.Windows.Forms.Label PrecisionLabel;
		private System.Windows.Forms.PictureBox pictureBox7;
		private System.Windows.Forms.Panel CompressDataEnablePanel;
		private System.Windows.Forms.Label valCompressDataEnableLabel;
		private System.Windows.Forms.Label CompressDataEnableLabel;
		private System.Windows.Forms.Label ZavNumLabel;
		/// <summary>
		/// CurrPunkt is the 1-based highlighted row and CountPunkts caps it for Down. Changed
		/// becomes 1 once any editor is opened and decides whether Escape saves.
		/// </summary>
		byte CurrPunkt = 1, CountPunkts = 8, Changed = 0;
		/// <summary>
		/// Holds one editor form per row, in row order, indexed by CurrPunkt - 1; rows 1 to 7 share
		/// the same keyboard instance.
		/// </summary>
		ArrayList MenuWindows = new ArrayList();
		/// <summary>
		/// Assigned only in the Paint handler, so the setter delegates built in MenuKeyDown depend
		/// on a paint having run first.
		/// </summary>
		DeviceVariables This = null;
		/// <summary>
		/// 0 makes the next paint reload the labels and then turns into 1; 2 also reloads but is
		/// never changed by this code.
		/// </summary>
		byte OnePaint = 0;
		bool MouseVisible = false;
		/// <summary>
		/// One NamesClass per Constants_Enums.OnOff string, in the same order, so a list index
		/// equals the stored on/off value.
		/// </summary>
		ArrayList YesNoList = new ArrayList();
		
		public VIPProperties()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			for (byte i = 0; i < Constants_Enums.OnOff.Length; i++)
			{
				YesNoList.Add(new NamesClass());
				((NamesClass)YesNoList[i]).Name = Constants_Enums.OnOff[i];
			}
			YesNoList.TrimToSize();
			// Menu
			MenuWindows.Add(MForm.Keyboard);//ZavNumPanel
			MenuWindows.Add(MForm.Keyboard);//DeviceTypePanel
			MenuWindows.Add(MForm.Keyboard);//TypePanel
			MenuWindows.Add(MForm.Keyboard);//SlotCountPanel
			MenuWindows.Add(MForm.Keyboard);//ErrMissingCountPanel
			MenuWindows.Add(MForm.Keyboard);//BlockLengthPanel
			MenuWindows.Add(MForm.Keyboard);//PrecisionPanel
			MenuWindows.Add(MForm.UniSelForm);//CompressDataEnablePanel
			MenuWindows.TrimToSize();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VIPProperties));
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.DeviceTypePanel = new System.Windows.Forms.Panel();
			this.valDeviceTypeL = new System.Windows.Forms.Label();
			this.DeviceTypeLabel = new System.Windows.Forms.Label();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.ErrMissingCountPanel = new System.Windows.Forms.Panel();
			this.valErrMissingCountL = new System.Windows.Forms.Label();
			this.ErrMissingCountLabel = new System.Windows.Forms.Label();
			this.pictureBox13 = new System.Windows.Forms.PictureBox();
			this.TypePanel = new System.Windows.Forms.Panel();
			this.valTypeL = new System.Windows.Forms.Label();
			this.TypeLabel = new System.Windows.Forms.Label();
			this.SlotCountPanel = new System.Windows.Forms.Panel();
			this.valSlotCountL = new System.Windows.Forms.Label();
			this.SlotCountLabel = new System.Windows.Forms.Label();
			this.pictureBox6 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.ZavNumPanel = new System.Windows.Forms.Panel();
			this.valZavNumL = new System.Windows.Forms.Label();
			this.ZavNumLabel = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.BlockLengthPanel = new System.Windows.Forms.Panel();
			this.valBlockLengthL = new System.Windows.Forms.Label();
			this.BlockLengthLabel = new System.Windows.Forms.Label();
			this.PrecisionPanel = new System.Windows.Forms.Panel();
			this.valPrecisionL = new System.Windows.Forms.Label();
			this.PrecisionLabel = new System.Windows.Forms.Label();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.pictureBox7 = new System.Windows.Forms.PictureBox();
			this.CompressDataEnablePanel = new System.Windows.Forms.Panel();
			this.valCompressDataEnableLabel = new System.Windows.Forms.Label();
			this.CompressDataEnableLabel = new System.Windows.Forms.Label();
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
			this.pictureBox4.Location = new System.Drawing.Point(264, 78);
			this.pictureBox4.Size = new System.Drawing.Size(10, 10);
			this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// DeviceTypePanel
			// 
			this.DeviceTypePanel.BackColor = System.Drawing.Color.Silver;
			this.DeviceTypePanel.Controls.Add(this.valDeviceTypeL);
			this.DeviceTypePanel.Controls.Add(this.DeviceTypeLabel);
			this.DeviceTypePanel.Location = new System.Drawing.Point(1, 19);
			this.DeviceTypePanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valDeviceTypeL
			// 
			this.valDeviceTypeL.ForeColor = System.Drawing.Color.Red;
			this.valDeviceTypeL.Location = new System.Drawing.Point(136, 1);
			this.valDeviceTypeL.Size = new System.Drawing.Size(112, 17);
			this.valDeviceTypeL.Text = "[34]PMT 5901";
			this.valDeviceTypeL.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// DeviceTypeLabel
			// 
			this.DeviceTypeLabel.ForeColor = System.Drawing.Color.Black;
			this.DeviceTypeLabel.Location = new System.Drawing.Point(4, 1);
			this.DeviceTypeLabel.Size = new System.Drawing.Size(244, 17);
			this.DeviceTypeLabel.Text = "Имя типа :";
			// 
			// pictureBox5
			// 
			this.pictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox5.Image")));
			this.pictureBox5.Location = new System.Drawing.Point(264, 24);
			this.pictureBox5.Size = new System.Drawing.Size(10, 10);
			this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// ErrMissingCountPanel
			// 
			this.ErrMissingCountPanel.BackColor = System.Drawing.Color.Silver;
			this.ErrMissingCountPanel.Controls.Add(this.valErrMissingCountL);
			this.ErrMissingCountPanel.Controls.Add(this.ErrMissingCountLabel);
			this.ErrMissingCountPanel.Location = new System.Drawing.Point(1, 73);
			this.ErrMissingCountPanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valErrMissingCountL
			// 
			this.valErrMissingCountL.ForeColor = System.Drawing.Color.Red;
			this.valErrMissingCountL.Location = new System.Drawing.Point(200, 1);
			this.valErrMissingCountL.Size = new System.Drawing.Size(40, 17);
			this.valErrMissingCountL.Text = "2";
			this.valErrMissingCountL.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ErrMissingCountLabel
			// 
			this.ErrMissingCountLabel.ForeColor = System.Drawing.Color.Black;
			this.ErrMissingCountLabel.Location = new System.Drawing.Point(4, 1);
			this.ErrMissingCountLabel.Size = new System.Drawing.Size(244, 17);
			this.ErrMissingCountLabel.Text = "Число игнор. пропущ. ответов :";
			// 
			// pictureBox13
			// 
			this.pictureBox13.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox13.Image")));
			this.pictureBox13.Location = new System.Drawing.Point(264, 42);
			this.pictureBox13.Size = new System.Drawing.Size(10, 10);
			this.pictureBox13.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// TypePanel
			// 
			this.TypePanel.BackColor = System.Drawing.Color.Silver;
			this.TypePanel.Controls.Add(this.valTypeL);
			this.TypePanel.Controls.Add(this.TypeLabel);
			this.TypePanel.Location = new System.Drawing.Point(1, 37);
			this.TypePanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valTypeL
			// 
			this.valTypeL.ForeColor = System.Drawing.Color.Red;
			this.valTypeL.Location = new System.Drawing.Point(184, 1);
			this.valTypeL.Size = new System.Drawing.Size(56, 17);
			this.valTypeL.Text = "34";
			this.valTypeL.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// TypeLabel
			// 
			this.TypeLabel.ForeColor = System.Drawing.Color.Black;
			this.TypeLabel.Location = new System.Drawing.Point(4, 1);
			this.TypeLabel.Size = new System.Drawing.Size(244, 17);
			this.TypeLabel.Text = "Тип прибора :";
			// 
			// SlotCountPanel
			// 
			this.SlotCountPanel.BackColor = System.Drawing.Color.Silver;
			this.SlotCountPanel.Controls.Add(this.valSlotCountL);
			this.SlotCountPanel.Controls.Add(this.SlotCountLabel);
			this.SlotCountPanel.Location = new System.Drawing.Point(1, 55);
			this.SlotCountPanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valSlotCountL
			// 
			this.valSlotCountL.ForeColor = System.Drawing.Color.Red;
			this.valSlotCountL.Location = new System.Drawing.Point(184, 1);
			this.valSlotCountL.Size = new System.Drawing.Size(56, 17);
			this.valSlotCountL.Text = "7";
			this.valSlotCountL.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// SlotCountLabel
			// 
			this.SlotCountLabel.ForeColor = System.Drawing.Color.Black;
			this.SlotCountLabel.Location = new System.Drawing.Point(4, 1);
			this.SlotCountLabel.Size = new System.Drawing.Size(244, 17);
			this.SlotCountLabel.Text = "Число слотов для устройств :";
			// 
			// pictureBox6
			// 
			this.pictureBox6.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox6.Image")));
			this.pictureBox6.Location = new System.Drawing.Point(264, 60);
			this.pictureBox6.Size = new System.Drawing.Size(10, 10);
			this.pictureBox6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(264, 6);
			this.pictureBox1.Size = new System.Drawing.Size(10, 10);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// ZavNumPanel
			// 
			this.ZavNumPanel.BackColor = System.Drawing.Color.DarkBlue;
			this.ZavNumPanel.Controls.Add(this.valZavNumL);
			this.ZavNumPanel.Controls.Add(this.ZavNumLabel);
			this.ZavNumPanel.Location = new System.Drawing.Point(1, 1);
			this.ZavNumPanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valZavNumL
			// 
			this.valZavNumL.ForeColor = System.Drawing.Color.Yellow;
			this.valZavNumL.Location = new System.Drawing.Point(136, 1);
			this.valZavNumL.Size = new System.Drawing.Size(112, 17);
			this.valZavNumL.Text = "1234";
			this.valZavNumL.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ZavNumLabel
			// 
			this.ZavNumLabel.ForeColor = System.Drawing.Color.White;
			this.ZavNumLabel.Location = new System.Drawing.Point(4, 1);
			this.ZavNumLabel.Size = new System.Drawing.Size(244, 17);
			this.ZavNumLabel.Text = "Заводской номер :";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(264, 96);
			this.pictureBox2.Size = new System.Drawing.Size(10, 10);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// BlockLengthPanel
			// 
			this.BlockLengthPanel.BackColor = System.Drawing.Color.Silver;
			this.BlockLengthPanel.Controls.Add(this.valBlockLengthL);
			this.BlockLengthPanel.Controls.Add(this.BlockLengthLabel);
			this.BlockLengthPanel.Location = new System.Drawing.Point(1, 91);
			this.BlockLengthPanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valBlockLengthL
			// 
			this.valBlockLengthL.ForeColor = System.Drawing.Color.Red;
			this.valBlockLengthL.Location = new System.Drawing.Point(184, 1);
			this.valBlockLengthL.Size = new System.Drawing.Size(56, 17);
			this.valBlockLengthL.Text = "10";
			this.valBlockLengthL.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// BlockLengthLabel
			// 
			this.BlockLengthLabel.ForeColor = System.Drawing.Color.Black;
			this.BlockLengthLabel.Location = new System.Drawing.Point(4, 1);
			this.BlockLengthLabel.Size = new System.Drawing.Size(244, 17);
			this.BlockLengthLabel.Text = "Длина архивного блока";
			// 
			// PrecisionPanel
			// 
			this.PrecisionPanel.BackColor = System.Drawing.Color.Silver;
			this.PrecisionPanel.Controls.Add(this.valPrecisionL);
			this.PrecisionPanel.Controls.Add(this.PrecisionLabel);
			this.PrecisionPanel.Location = new System.Drawing.Point(1, 109);
			this.PrecisionPanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valPrecisionL
			// 
			this.valPrecisionL.ForeColor = System.Drawing.Color.Red;
			this.valPrecisionL.Location = new System.Drawing.Point(160, 1);
			this.valPrecisionL.Size = new System.Drawing.Size(80, 17);
			this.valPrecisionL.Text = "0.00001";
			this.valPrecisionL.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// PrecisionLabel
			// 
			this.PrecisionLabel.ForeColor = System.Drawing.Color.Black;
			this.PrecisionLabel.Location = new System.Drawing.Point(4, 1);
			this.PrecisionLabel.Size = new System.Drawing.Size(244, 17);
			this.PrecisionLabel.Text = "Точность сравнения";
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(264, 114);
			this.pictureBox3.Size = new System.Drawing.Size(10, 10);
			this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// pictureBox7
			// 
			this.pictureBox7.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox7.Image")));
			this.pictureBox7.Location = new System.Drawing.Point(264, 132);
			this.pictureBox7.Size = new System.Drawing.Size(10, 10);
			this.pictureBox7.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// CompressDataEnablePanel
			// 
			this.CompressDataEnablePanel.BackColor = System.Drawing.Color.Silver;
			this.CompressDataEnablePanel.Controls.Add(this.valCompressDataEnableLabel);
			this.CompressDataEnablePanel.Controls.Add(this.CompressDataEnableLabel);
			this.CompressDataEnablePanel.Location = new System.Drawing.Point(1, 127);
			this.CompressDataEnablePanel.Size = new System.Drawing.Size(257, 17);
			// 
			// valCompressDataEnableLabel
			// 
			this.valCompressDataEnableLabel.ForeColor = System.Drawing.Color.Red;
			this.valCompressDataEnableLabel.Location = new System.Drawing.Point(184, 1);
			this.valCompressDataEnableLabel.Size = new System.Drawing.Size(56, 17);
			this.valCompressDataEnableLabel.Text = "вкл";
			this.valCompressDataEnableLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// CompressDataEnableLabel
			// 
			this.CompressDataEnableLabel.ForeColor = System.Drawing.Color.Black;
			this.CompressDataEnableLabel.Location = new System.Drawing.Point(4, 1);
			this.CompressDataEnableLabel.Size = new System.Drawing.Size(244, 17);
			this.CompressDataEnableLabel.Text = "Сжатое архивирование";
			// 
			// VIPProperties
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.ClientSize = new System.Drawing.Size(282, 145);
			this.ControlBox = false;
			this.Controls.Add(this.pictureBox7);
			this.Controls.Add(this.CompressDataEnablePanel);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.BlockLengthPanel);
			this.Controls.Add(this.PrecisionPanel);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.ZavNumPanel);
			this.Controls.Add(this.pictureBox6);
			this.Controls.Add(this.TypePanel);
			this.Controls.Add(this.SlotCountPanel);
			this.Controls.Add(this.pictureBox13);
			this.Controls.Add(this.pictureBox5);
			this.Controls.Add(this.ErrMissingCountPanel);
			this.Controls.Add(this.DeviceTypePanel);
			this.Controls.Add(this.pictureBox4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Закрытые свойства (tab->mouse)";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(MenuKeyDown);
			this.GotFocus += new System.EventHandler(this.DevProperties_GotFocus);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.DevProperties_Paint);
		}
		//---------------------------------------------------------------------
		private void MenuKeyUpDown(int N, Color CPanel, Color CLabel, Color CValue)
		{
			// N is a 1-based row; any value outside 1..8 matches no case and does nothing, which
			// lets callers pass CurrPunkt - 1 = 0 or CurrPunkt + 1 = 9 at the edges.
			switch (N)
			{
				case 1:
					ZavNumPanel.BackColor = CPanel;
					valZavNumL.ForeColor = CValue;
					ZavNumLabel.ForeColor = CLabel;
					break;
				case 2:
					DeviceTypePanel.BackColor = CPanel;
					valDeviceTypeL.ForeColor = CValue;
					DeviceTypeLabel.ForeColor = CLabel;
					break;
				case 3:
					TypePanel.BackColor = CPanel;
					valTypeL.ForeColor = CValue;
					TypeLabel.ForeColor = CLabel;
					break;
				case 4:
					SlotCountPanel.BackColor = CPanel;
					valSlotCountL.ForeColor = CValue;
					SlotCountLabel.ForeColor = CLabel;
					break;
				case 5:
					ErrMissingCountPanel.BackColor = CPanel;
					valErrMissingCountL.ForeColor = CValue;
					ErrMissingCountLabel.ForeColor = CLabel;
					break;
				case 6:
					BlockLengthPanel.BackColor = CPanel;
					valBlockLengthL.ForeColor = CValue;
					BlockLengthLabel.ForeColor = CLabel;
					break;
				case 7:
					PrecisionPanel.BackColor = CPanel;
					valPrecisionL.ForeColor = CValue;
					PrecisionLabel.ForeColor = CLabel;
					break;
				case 8:
					CompressDataEnablePanel.BackColor = CPanel;
					valCompressDataEnableLabel.ForeColor = CValue;
					CompressDataEnableLabel.ForeColor = CLabel;
					break;
			}
		}
		//---------------------------------------------------------------------
		private void MenuKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == System.Windows.Forms.Keys.F12)
			{
				// F12 only flips this flag and skips all other key handling.
				MForm.Device.NeedToButtonSave = !MForm.Device.NeedToButtonSave;
			}
			else
			{
				byte CP1_OLD = CurrPunkt;
				if (e.KeyCode == System.Windows.Forms.Keys.Down)
					if (CurrPunkt < CountPunkts)
						CurrPunkt++;
				if (e.KeyCode == System.Windows.Forms.Keys.Up)
					if (CurrPunkt > 1)
						CurrPunkt--;
				if (CP1_OLD != CurrPunkt)
				{
					// Since a move is always one row, the old row is one of the two neighbours, so
					// painting both plain and the current row highlighted is enough. For example,
					// Down from 3 to 4 paints rows 3 and 5 silver and row 4 blue.
					MenuKeyUpDown(CurrPunkt - 1, Color.Silver, Color.Black, Color.Red);
					MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White, Color.Yellow);
					MenuKeyUpDown(CurrPunkt + 1, Color.Silver, Color.Black, Color.Red);
				}
						
				if (e.KeyCode == System.Windows.Forms.Keys.Enter || e.KeyCode == System.Windows.Forms.Keys.Right)
				{
					if (MenuWindows[CurrPunkt - 1] != null)
					{
					    // The flag is set before the editor opens, whether or not the value ends
					    // up different. The editor is placed at the right edge of this form, 18
					    // pixels lower per row; row 3 lands at this.Location.Y + 29 + 36.
					    Changed = 1;
						((System.Windows.Forms.Form)MenuWindows[CurrPunkt - 1]).Location = 
						new System.Drawing.Point(this.Location.X + this.Width - 4, this.Location.Y + 29 + (CurrPunkt - 1) * 18);
					    // Each case passes the row's caption, the label's current text and the
					    // matching DeviceVariables setter as a delegate, so the editor writes the
					    // result into This.
					    switch (CurrPunkt)
					    {
							case 1:
								((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog("Заводской номер :", valZavNumL.Text, 1, 0, 0, new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(This.Set_ZavNumber));
							break;
							case 2:
								((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog("Имя типа :", valDeviceTypeL.Text, 1, 0, 0, new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(This.Set_DeviceType));
							break;
							case 3:
								((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog("Тип прибора :", valTypeL.Text, 2, 1, 255, new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(This.Set_Type));
							break;
							case 4:
								((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog("Число слотов для устройств :", valSlotCountL.Text, 2, 1, 50, new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(This.Set_SlotCount));
							break;
							case 5:
								((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog("Число игнор. пропущ. ответов :", valErrMissingCountL.Text, 2, 0, 10, new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(This.Set_ErrMissingCount));
							break;
							case 6:
								((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog("Длина архивного блока:", valBlockLengthL.Text, 2, 1, 250, new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(This.Set_BlockLength));
							break;
							case 7:
								((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog("Точность сравнения", valPrecisionL.Text, 4, 0, 0.1, new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(This.Set_Precision));
							break;
							case 8:
								((UniSelMenuForm)MenuWindows[CurrPunkt - 1]).ShowDialog(this, YesNoList, 0, "Сжатое архивирование", null, null, new UniSelMenuForm.Get_Val_Handler(This.Get_CompressDataEnable), new UniSelMenuForm.Set_Val_Handler(This.Set_CompressDataEnable));
							break;
					    }
					}
				}
				if (e.KeyCode == System.Windows.Forms.Keys.Escape || e.KeyCode == System.Windows.Forms.Keys.Left)
				{
					// The highlight is reset to row 1 before leaving, so the form reopens on the
					// first row.
					MenuKeyUpDown(CurrPunkt, Color.Silver, Color.Black, Color.Red);
					CurrPunkt = 1;
					MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White, Color.Yellow);
					if (Changed > 0)
					{
						// Saving happens only after an editor was opened. On failure a warning is
						// shown and the method returns with the form still visible and Changed
						// still 1, so the next Escape tries again.
						if (!This.SaveCurrProjName())
						{
							MForm.Message.Location = new System.Drawing.Point(228, 240);
							MForm.Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.SaveSettingsErrText, 1, null);
							return;
						}
					}
					Changed = 0;
					// The error list and its label are hidden and the form is hidden. DoEvents
					// lets pending messages run before the main menu redraws.
					MForm.ErrList.Visible = false;
					MForm.ErrList.Refresh();
					MForm.ErrListLabel.Visible = false;
					MForm.ErrListLabel.Refresh();
					Visible = false;
                    Application.DoEvents();
					MForm.NewMenu.menu.ReDraw();
				}
		
				if((e.KeyCode == System.Windows.Forms.Keys.Tab))
				{
					// MouseVisible tracks the cursor state so that Show and Hide calls alternate
					// on each Tab.
					if(MouseVisible == false)
					{
						System.Windows.Forms.Cursor.Show();
						MouseVisible = true;
					}
					else
					{
						System.Windows.Forms.Cursor.Hide();
						MouseVisible = false;
					}
				}
				if(e.KeyCode == System.Windows.Forms.Keys.PrintScreen)
				{
                    // PrintScreen calls MForm.BitmapSave with true.
                    MForm.BitmapSave(true);
				}
			}
		}
		//---------------------------------------------------------------------
		private void DevProperties_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Labels are refilled only when a reload is pending, not on every repaint.
			if (OnePaint == 0 || OnePaint == 2)
			{
				This = MForm.Device;
				valZavNumL.Text = This.ZavNumber;
				valDeviceTypeL.Text = This.DeviceType;
				valTypeL.Text = this.This.Type.ToString();
				valSlotCountL.Text = this.This.SlotCount.ToString();
				valErrMissingCountL.Text = this.This.ErrMissingCount.ToString();
				valBlockLengthL.Text = This.BlockLength.ToString();
				valPrecisionL.Text = This.Precision.ToString();
				// CompressDataEnable is used as an index into Constants_Enums.OnOff, so it must
				// stay within that array's length.
				valCompressDataEnableLabel.Text = Constants_Enums.OnOff[This.CompressDataEnable];

				if (OnePaint == 0)
					OnePaint = 1;
			}
			// Keeps the bottom edge above 600. For example, Y = 500 with Height = 170 gives 670,
			// so Y moves to 420.
			if (Location.Y + Height > 600)
				Location = new Point(Location.X, 590 - Height);
		}
		//---------------------------------------------------------------------		
		private void DevProperties_GotFocus(object sender, System.EventArgs e)
		{
			// Forces a reload on the next paint, so values written by an editor dialog appear once
			// this form regains focus.
			OnePaint = 0;
		}
    }
}
