/*
 * A three-item keyboard menu over an archive list owned by a MemoryStateForm. It copies the
 * selected archive's new or old data to the "\Hard Disk" storage, or deletes that archive. Up/Down
 * move a highlight, Enter/Right run the highlighted item, and Escape/Left reset the highlight and
 * hide the form. A copy is confirmed through modal dialogs, checked against free space, and then
 * run by DataBase.CopyTo on a background thread. A one-second timer polls ThCopy and CopyValue to
 * drive the InfoBox progress bar, and it raises a result event once the worker clears ThCopy.
 */
namespace Menu
{
	using System.Windows.Forms;

	public class ArhivCopySelForm : Form
	{
		private PictureBox pictureBox7;

		private Label label1;

		private PictureBox pictureBox3;

		private Panel DelPanel;

		private Label DelLabel;

		private Panel NewCopyPanel;

		private Label NewCopyLabel;

		private Panel OldCopyPanel;

		private Label OldCopyLabel;

		private System.Windows.Forms.Timer timer1;

		private PictureBox pictureBox10;

		/// <summary>
		/// Supplies DirList, the archive folder names read as strings by index, and ArhiveList,
		/// whose SelectedIndex picks the archive; ARHDel also uses CurARHID and ReCalc.
		/// </summary>
		public MemoryStateForm ParentForm = null;

		/// <summary>
		/// One-based highlighted item: 1 copies new data, 2 copies old data, 3 deletes; MenuKeyDown
		/// keeps it within 1..CountPunkts.
		/// </summary>
		private byte CurrPunkt = 1;

		private byte CountPunkts = 3;

		/// <summary>
		/// Set to 1 only inside ARHDel and reset on every Enter/Right, so the form hides only when
		/// the delete confirmation actually ran ARHDel.
		/// </summary>
		private byte Deleted = 0;

		/// <summary>
		/// Cleared before each confirmation dialog and set by the AreUShure callback; it is read
		/// right after ShowDialog returns to decide whether to go on.
		/// </summary>
		private bool AreUShureFlag = false;

		private string USBDir = "";

		/// <summary>
		/// Non-null while a copy runs; ThWork nulls it when CopyTo returns, and timer1_Tick treats
		/// null as completion.
		/// </summary>
		private System.Threading.Thread ThCopy = null;

		/// <summary>
		/// True for item 2; it is passed to GetSize and CopyTo, and it adds "{" before the
		/// timestamp in the target folder name.
		/// </summary>
		private bool Old = false;

		/// <summary>
		/// Written by the worker thread and read by the timer only after ThCopy turns null.
		/// </summary>
		private bool OkCopy = false;

		public ArhivCopySelForm(MemoryStateForm ParentForm)
		{
			this.ParentForm = ParentForm;
			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ArhivCopySelForm));
			this.pictureBox7 = new PictureBox();
			this.NewCopyPanel = new Panel();
			this.NewCopyLabel = new Label();
			this.label1 = new Label();
			this.pictureBox3 = new PictureBox();
			this.DelPanel = new Panel();
			this.DelLabel = new Label();
			this.pictureBox10 = new PictureBox();
			this.OldCopyPanel = new Panel();
			this.OldCopyLabel = new Label();
			this.timer1 = new System.Windows.Forms.Timer();
			this.pictureBox7.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox7.Image")));
			this.pictureBox7.Location = new System.Drawing.Point(219, 5);
			this.pictureBox7.Size = new System.Drawing.Size(10, 10);
			this.pictureBox7.SizeMode = PictureBoxSizeMode.StretchImage;
			this.NewCopyPanel.BackColor = System.Drawing.Color.MediumBlue;
			this.NewCopyPanel.Controls.Add(this.NewCopyLabel);
			this.NewCopyPanel.Location = new System.Drawing.Point(1, 1);
			this.NewCopyPanel.Size = new System.Drawing.Size(211, 17);
			this.NewCopyLabel.ForeColor = System.Drawing.Color.White;
			this.NewCopyLabel.Location = new System.Drawing.Point(4, 1);
			this.NewCopyLabel.Size = new System.Drawing.Size(202, 17);
			this.NewCopyLabel.Text = "Копирование новых данных";
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Location = new System.Drawing.Point(1, 25);
			this.label1.Size = new System.Drawing.Size(228, 17);
			this.label1.Text = "______________________________________________";
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(219, 47);
			this.pictureBox3.Size = new System.Drawing.Size(10, 10);
			this.pictureBox3.SizeMode = PictureBoxSizeMode.StretchImage;
			this.DelPanel.BackColor = System.Drawing.Color.Silver;
			this.DelPanel.Controls.Add(this.DelLabel);
			this.DelPanel.Location = new System.Drawing.Point(1, 43);
			this.DelPanel.Size = new System.Drawing.Size(211, 17);
			this.DelLabel.ForeColor = System.Drawing.Color.Black;
			this.DelLabel.Location = new System.Drawing.Point(4, 1);
			this.DelLabel.Size = new System.Drawing.Size(196, 17);
			this.DelLabel.Text = "Удалить архив";
			this.pictureBox10.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox10.Image")));
			this.pictureBox10.Location = new System.Drawing.Point(219, 23);
			this.pictureBox10.Size = new System.Drawing.Size(10, 10);
			this.pictureBox10.SizeMode = PictureBoxSizeMode.StretchImage;
			this.OldCopyPanel.BackColor = System.Drawing.Color.Silver;
			this.OldCopyPanel.Controls.Add(this.OldCopyLabel);
			this.OldCopyPanel.Location = new System.Drawing.Point(1, 19);
			this.OldCopyPanel.Size = new System.Drawing.Size(211, 17);
			this.OldCopyLabel.ForeColor = System.Drawing.Color.Black;
			this.OldCopyLabel.Location = new System.Drawing.Point(4, 1);
			this.OldCopyLabel.Size = new System.Drawing.Size(196, 17);
			this.OldCopyLabel.Text = "Копирование старых данных";
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ClientSize = new System.Drawing.Size(238, 61);
			this.ControlBox = false;
			this.Controls.Add(this.pictureBox10);
			this.Controls.Add(this.OldCopyPanel);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.DelPanel);
			this.Controls.Add(this.pictureBox7);
			this.Controls.Add(this.NewCopyPanel);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Выберите действие";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MenuKeyDown);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.DevProperties_Paint);
		}

		/// <summary>
		/// Callback handed to confirmation dialogs; it only records that the user agreed.
		/// </summary>
		private void AreUShure()
		{
			this.AreUShureFlag = true;
		}

		/// <summary>
		/// Break handler given to the InfoBox during a copy. StopCopy is left set, so timer1_Tick
		/// reports "partially copied" if CopyTo still returns true.
		/// </summary>
		private void BreakC()
		{
			SELVETIX.MainForm.MForm.Device.DataBase.StopCopy = true;
			SELVETIX.MainForm.MForm.InfoBox.StatusLbl.Text = SELVETIX.Variables.Constants_Enums.WaitDBBreakCopyText;
			SELVETIX.MainForm.MForm.InfoBox.Refresh();
		}

		/// <summary>
		/// Runs on ThCopy's thread. OkCopy is assigned before ThCopy is nulled, so the timer never
		/// sees completion without the result. For a new-data copy, Get_OldDbSize runs after the
		/// null, so it may overlap the timer's report.
		/// </summary>
		private void ThWork()
		{
			this.OkCopy = SELVETIX.MainForm.MForm.Device.DataBase.CopyTo((string)this.ParentForm.DirList[this.ParentForm.ArhiveList.SelectedIndex], this.USBDir, this.Old);
			this.ThCopy = null;

			if (!this.Old)
			{
				SELVETIX.MainForm.MForm.Device.Get_OldDbSize();
			}
		}

		/// <summary>
		/// Confirm callback of the delete dialog. An out-of-range selection, such as -1 with
		/// nothing chosen, returns without setting Deleted, so the menu stays open.
		/// </summary>
		private void ARHDel()
		{
			int I = this.ParentForm.ArhiveList.SelectedIndex;

			if (0 > I || I > this.ParentForm.DirList.Count - 1)
			{
				return;
			}

			SELVETIX.MainForm.MForm.InfoBox.Show(SELVETIX.Variables.Constants_Enums.WaitArhivDelCaption, SELVETIX.Variables.Constants_Enums.WaitArhivDelText);
			SELVETIX.MainForm.MForm.InfoBox.Refresh();

			// A failed Del raises an error event and shows the message, but the steps below still
			// run.
			if (!SELVETIX.MainForm.MForm.Device.DataBase.Del((string)this.ParentForm.DirList[I]))
			{
				SELVETIX.Variables.Constants_Enums.SetErrorEvent(null, new SELVETIX.ErrorEventArgs(SELVETIX.MainForm.MForm.Device.DataBase.LastErrorMsg, 0));
				SELVETIX.MainForm.MForm.Message.Location = new System.Drawing.Point(228, 240);
				SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.MainForm.MForm.Device.DataBase.LastErrorMsg, SELVETIX.Variables.Constants_Enums.ErrorCaption, 1);
			}
		
			// Deleting the currently open archive re-initiates the database with the project name.
			if (I == this.ParentForm.CurARHID)
			{
				SELVETIX.MainForm.MForm.Device.DataBase.Initiate(SELVETIX.MainForm.MForm.Device.PrjName);
			}
				
			SELVETIX.MainForm.MForm.InfoBox.Hide();
			SELVETIX.MainForm.MForm.InfoBox.Refresh();

			this.Deleted = 1;
			this.ParentForm.ReCalc = true;
		}
			
		/// <summary>
		/// Recolors item N's panel and label; any N outside 1..3 is ignored, so callers may pass 0
		/// or 4 at the ends of the list.
		/// </summary>
		private void MenuKeyUpDown(int N, System.Drawing.Color CPanel, System.Drawing.Color CLabel, System.Drawing.Color CValue)
		{
			switch (N)
			{
				case 1: this.NewCopyPanel.BackColor = CPanel; this.NewCopyLabel.ForeColor = CLabel; break;
				case 2: this.OldCopyPanel.BackColor = CPanel; this.OldCopyLabel.ForeColor = CLabel; break;
				case 3: this.DelPanel.BackColor = CPanel; this.DelLabel.ForeColor = CLabel; break;
			}
		}

		private void MenuKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// F12 toggles NeedToButtonSave and returns before any other key handling.
			if (e.KeyCode == System.Windows.Forms.Keys.F12)
			{
				SELVETIX.MainForm.MForm.Device.NeedToButtonSave = !SELVETIX.MainForm.MForm.Device.NeedToButtonSave;
				return;
			}
			
			int OldPunkt = this.CurrPunkt;

			if (e.KeyCode == System.Windows.Forms.Keys.Down && this.CurrPunkt < this.CountPunkts)
			{
				this.CurrPunkt++;
			}
			
			if (e.KeyCode == System.Windows.Forms.Keys.Up && this.CurrPunkt > 1)
			{
				this.CurrPunkt--;
			}
			
			// A single step always lands next to the old item, so greying both neighbours covers
			// it. For example, moving from 2 to 3 greys 2 and 4 (4 is ignored) and highlights 3.
			if (OldPunkt != this.CurrPunkt)
			{
				MenuKeyUpDown(this.CurrPunkt - 1, System.Drawing.Color.Silver, System.Drawing.Color.Black, System.Drawing.Color.Red);
				MenuKeyUpDown(this.CurrPunkt, System.Drawing.Color.MediumBlue, System.Drawing.Color.White,  System.Drawing.Color.Yellow);
				MenuKeyUpDown(this.CurrPunkt + 1, System.Drawing.Color.Silver, System.Drawing.Color.Black,  System.Drawing.Color.Red);
			}
				
			if (e.KeyCode == System.Windows.Forms.Keys.Enter || e.KeyCode == System.Windows.Forms.Keys.Right)
			{
				this.Deleted = 0;

				if (this.CurrPunkt < 3)
				{
					this.Old = false;
					if (this.CurrPunkt == 2)
					{
						this.Old = true;
					}
						
					try
					{
						int I = this.ParentForm.ArhiveList.SelectedIndex;

						if (I < 0 || I > this.ParentForm.DirList.Count - 1)
						{
							return;
						}
						
						// The copy needs the "\Hard Disk" folder; if it is missing, a warning is
						// shown and nothing else happens.
						if (!System.IO.Directory.Exists("\\Hard Disk"))
						{
							SELVETIX.MainForm.MForm.Message.Location = new System.Drawing.Point(228, 240);
							SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.WarningCaption, SELVETIX.Variables.Constants_Enums.NoUSBflashDiskText, 1, null);
							return;
						}
						
						string dwsf = SELVETIX.Variables.Constants_Enums.USBflashDBCopyText;

						// With an existing copy, a new-data copy shows the USBflashDBCopyTextOld
						// prompt; without one, an old-data copy is refused with DBNotExistsText.
						if (SELVETIX.MainForm.MForm.Device.DataBase.CopyExists((string)this.ParentForm.DirList[I]))
						{
							if (!this.Old)
							{
								dwsf = SELVETIX.Variables.Constants_Enums.USBflashDBCopyTextOld;
							}
						}
						else
						{
							if (this.Old)
							{
								SELVETIX.MainForm.MForm.Message.Location = new System.Drawing.Point(228, 240);
								SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.WarningCaption, SELVETIX.Variables.Constants_Enums.DBNotExistsText, 1, null);
								return;
							}
						}
						
						this.AreUShureFlag = false;
						SELVETIX.MainForm.MForm.Message.Location = new System.Drawing.Point(228, 240);
						SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.USBflashDBCopyCaption, dwsf, 0, new SELVETIX.MessageForm.sfHandler(this.AreUShure));

						if (!this.AreUShureFlag)
						{
							return;	
						}
						
						SELVETIX.MainForm.MForm.InfoBox.Show(SELVETIX.Variables.Constants_Enums.WaitDBAnalizeCaption, SELVETIX.Variables.Constants_Enums.WaitDBAnalizeText);
						SELVETIX.MainForm.MForm.InfoBox.Refresh();

						long  DBsize = 0;
						// Each StopTimer in this method is paired with PinTimer and SetTimer, both
						// on success and in the catch blocks.
						SELVETIX.MainForm.MForm.Device.WatchDog.StopTimer();

						// A failed size query counts as 0 bytes, so only the margin below must
						// fit.
						if (!SELVETIX.MainForm.MForm.Device.DataBase.GetSize((string)this.ParentForm.DirList[I], this.Old, out DBsize))
						{
							DBsize = 0;
						}
						
						long Space = OpenNETCF.IO.StorageCard.GetDiskFreeSpace("\\Hard Disk").TotalFreeBytes;

						SELVETIX.MainForm.MForm.Device.WatchDog.PinTimer();
						SELVETIX.MainForm.MForm.Device.WatchDog.SetTimer();

						SELVETIX.MainForm.MForm.InfoBox.Hide();
						SELVETIX.MainForm.MForm.InfoBox.Refresh();

						// Requires 100000 bytes of headroom. For example, a 2500000-byte archive
						// needs more than 2600000 free bytes.
						if (DBsize + 100000 < Space)
						{
							SELVETIX.MainForm.MForm.Device.DataBase.StopCopy = false;
							
							try
							{
								if (this.Old)
								{
									// Target is \Hard Disk\ARHrep\<device name>\<archive>\DB\ plus
									// the device time as yyMMddHHmmss, giving a new folder per
									// second.
									this.USBDir = "\\Hard Disk\\ARHrep\\" + SELVETIX.MainForm.MForm.Device.Name + "\\" + (string)this.ParentForm.DirList[I] + "\\DB\\{" + SELVETIX.MainForm.MForm.Device.Now_Time.ToString("yyMMddHHmmss");
								}
								else
								{
									this.USBDir = "\\Hard Disk\\ARHrep\\" + SELVETIX.MainForm.MForm.Device.Name + "\\" + (string)this.ParentForm.DirList[I] + "\\DB\\" + SELVETIX.MainForm.MForm.Device.Now_Time.ToString("yyMMddHHmmss");
								}
								
								// Two copies started within the same second produce the same name;
								// after confirmation, the old folder is deleted recursively and
								// recreated empty.
								if (System.IO.Directory.Exists(this.USBDir))
								{
									this.AreUShureFlag = false;
									SELVETIX.MainForm.MForm.Message.Location = new System.Drawing.Point(228, 240);
									SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.USBflashDBCopyCaption, SELVETIX.Variables.Constants_Enums.USBflashDBExistsText, 0, new SELVETIX.MessageForm.sfHandler(this.AreUShure));
									if (!this.AreUShureFlag)
									{
										return;
									}
								}
								
								SELVETIX.MainForm.MForm.InfoBox.Show(SELVETIX.Variables.Constants_Enums.WaitDBDelCaption, SELVETIX.Variables.Constants_Enums.WaitDBDelText);
								SELVETIX.MainForm.MForm.InfoBox.Refresh();

								SELVETIX.MainForm.MForm.Device.WatchDog.StopTimer();

								if (System.IO.Directory.Exists(this.USBDir))
								{
									System.IO.Directory.Delete(this.USBDir, true);
								}
								
								System.IO.Directory.CreateDirectory(this.USBDir);

								SELVETIX.MainForm.MForm.Device.WatchDog.PinTimer();
								SELVETIX.MainForm.MForm.Device.WatchDog.SetTimer();

								SELVETIX.MainForm.MForm.InfoBox.Hide();
								SELVETIX.MainForm.MForm.InfoBox.Refresh();

								// The thread starts before the timer is enabled. The progress
								// InfoBox with the BreakC handler is shown after this try block.
								this.ThCopy = new System.Threading.Thread(new System.Threading.ThreadStart(this.ThWork));
								this.ThCopy.Start();      

								this.timer1.Enabled = true;
							}
								
							catch (System.Exception ex)
							{
								SELVETIX.MainForm.MForm.Message.Location = new System.Drawing.Point(228, 240);
								SELVETIX.MainForm.MForm.Device.WatchDog.PinTimer();
								SELVETIX.MainForm.MForm.Device.WatchDog.SetTimer();

								SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.WarningCaption,SELVETIX.Variables.Constants_Enums.ErrCopyText + " " + ex.Message , 1, null);
			
								SELVETIX.MainForm.MForm.InfoBox.Hide();
								SELVETIX.MainForm.MForm.InfoBox.Refresh();
								return;
							}
							
							// Reached only when the copy thread and timer were started, since
							// the inner catch returns.
							SELVETIX.MainForm.MForm.InfoBox.Show(SELVETIX.Variables.Constants_Enums.WaitDBCopyCaption, SELVETIX.Variables.Constants_Enums.WaitDBCopyText,   new InfoForm.BreakHandler(this.BreakC),  true);
						}
						
						else
						{
							SELVETIX.MainForm.MForm.Message.Location = new System.Drawing.Point(228, 240);

							// Shortens the size by dropping its last three digits without
							// rounding, so 123456 shows as "123 Kb" and 999 as "999 Byte".
							string Otvet = DBsize.ToString();
							if (Otvet.Length > 3)
							{
								Otvet = Otvet.Substring(0, Otvet.Length - 3);
								Otvet = Otvet + " Kb";
							}
								
							else
							{
								Otvet = Otvet + " Byte";
							}
							
							SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.WarningCaption, SELVETIX.Variables.Constants_Enums.NoUSBflashSpaceText + Otvet, 1, null);
						}							
					}
						
					catch (System.Exception ex)
					{
						SELVETIX.MainForm.MForm.Message.Location = new System.Drawing.Point(228, 240);
						SELVETIX.MainForm.MForm.Device.WatchDog.PinTimer();
						SELVETIX.MainForm.MForm.Device.WatchDog.SetTimer();

						SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.WarningCaption, "Ошибка! " + ex.Message, 1, null);
			
						SELVETIX.MainForm.MForm.InfoBox.Hide();
						SELVETIX.MainForm.MForm.InfoBox.Refresh();
					}
				}
				
				// The delete dialog runs ARHDel only on confirmation; Deleted then tells whether
				// to close the menu.
				if (this.CurrPunkt == 3)
				{
					SELVETIX.MainForm.MForm.Message.Location = new System.Drawing.Point(228, 240);
					SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.DelArhivCaption, SELVETIX.Variables.Constants_Enums.DelArhivText, 0, new SELVETIX.MessageForm.sfHandler(this.ARHDel));

					if (this.Deleted == 1)
					{
						this.Hide();
					}
				}
			}

			// Resets the highlight to item 1 so the menu reopens on its first entry.
			if (e.KeyCode == System.Windows.Forms.Keys.Escape || e.KeyCode == System.Windows.Forms.Keys.Left)
			{
				MenuKeyUpDown(this.CurrPunkt, System.Drawing.Color.Silver, System.Drawing.Color.Black, System.Drawing.Color.Red);
				this.CurrPunkt = 1;
				MenuKeyUpDown(this.CurrPunkt, System.Drawing.Color.MediumBlue, System.Drawing.Color.White,  System.Drawing.Color.Yellow);
				this.Hide();
			}
						
			// PrintScreen saves a bitmap through the main form.
			if (e.KeyCode == System.Windows.Forms.Keys.PrintScreen)	
			{
				SELVETIX.MainForm.MForm.BitmapSave(true);
			}
		}

		/// <summary>
		/// Keeps the form's bottom edge within 600 pixels. For example, Y 550 with Height 80 gives
		/// 630, so Y becomes 510 and the bottom lands at 590.
		/// </summary>
		private void DevProperties_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (this.Location.Y + this.Height > 600)
			{
				this.Location = new System.Drawing.Point(this.Location.X, 590 - this.Height);
			}
		}			
	
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// PinTimer runs on every tick while the timer is enabled, including ticks during a
			// copy.
			SELVETIX.MainForm.MForm.Device.WatchDog.PinTimer();

			if (this.ThCopy != null)
			{
				// The progress bar is written only when CopyValue changes, which avoids a refresh
				// every second.
				if (SELVETIX.MainForm.MForm.InfoBox.ProgressBar.Value != SELVETIX.MainForm.MForm.Device.DataBase.CopyValue)
				{
					SELVETIX.MainForm.MForm.InfoBox.ProgressBar.Value = (int)SELVETIX.MainForm.MForm.Device.DataBase.CopyValue;
					SELVETIX.MainForm.MForm.InfoBox.ProgressBar.Refresh();
				}
			}
			else
			{
				// The timer is disabled first, so the completion report runs once per copy.
				this.timer1.Enabled = false;
				
				SELVETIX.MainForm.MForm.InfoBox.Hide();
				SELVETIX.MainForm.MForm.InfoBox.Refresh();

				string ST_rt = "";

				try
				{
					// The result text takes one of three forms: failure when CopyTo returned
					// false, "partially copied" when StopCopy was set, and "copied" otherwise. The
					// current user's name is appended when one is logged in.
					if (!this.OkCopy)
					{
						ST_rt = "Ошибка копирования архива";
					}
					else
					{
						if (SELVETIX.MainForm.MForm.Device.DataBase.StopCopy)
						{
							// The archive name is read from the parent's selection at report time,
							// not from the index used when the copy began.
							ST_rt = "Архив " + (string)this.ParentForm.DirList[this.ParentForm.ArhiveList.SelectedIndex] + " частично скопирован";
						}
						else
						{
							ST_rt = "Архив " + (string)this.ParentForm.DirList[this.ParentForm.ArhiveList.SelectedIndex] + " скопирован";
						}
					}

					if (SELVETIX.MainForm.MForm.AccessC.CurrentUser != null)
					{
						ST_rt = ST_rt + " пользователем " + SELVETIX.MainForm.MForm.AccessC.CurrentUser.Name;
					}
						
					// Any exception while building or raising the event is swallowed.
					SELVETIX.Variables.Constants_Enums.SetEVENTEvent(this, new SELVETIX.EVENTEventArgs(ST_rt, 0));
				}
				
				catch{}
			}
		}
	}
}
