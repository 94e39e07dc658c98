/*
 * Shows a pop-up list menu that picks one entry of a NamesClass list by keyboard, on 51 rows that
 * are each made once as a panel, a label and an indicator picture. ShowDialog stores the list,
 * mode and callbacks, removes entries flagged Deleted, keeps the form on screen, resets OnePaint
 * and shows the form without blocking. The first Paint after that counts the rows, sizes them from
 * the longest name, picks the current row and lays the rows out through MyShow. Keys are ignored
 * until that first Paint has run. Enter or Right then adds an entry, opens NextForm or reports the
 * chosen index through Set_Val.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using SELVETIX.Variables;

namespace Menu
{
	public class UniSelMenuForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Get_Val returns the current choice as a zero-based index, and Set_Val receives one.
		/// </summary>
		public delegate byte Get_Val_Handler();
		public delegate void Set_Val_Handler(byte val);
		public delegate void sfHandler(string name);
		public Control ParentForm;
		public ArrayList pList;

		Get_Val_Handler Get_Val;
		Set_Val_Handler Set_Val;
		sfHandler pListAdd;

		private ArrayList mPanel	= new ArrayList();
		private ArrayList mLabel	= new ArrayList();
		private ArrayList mPicture	= new ArrayList();
		private PictureBox PicTuda;
		private PictureBox PicEnter;
		/// <summary>
		/// One-based number of the highlighted row; MyShow treats 0 as 1.
		/// </summary>
		public byte CurrPunkt = 1;
		private byte CountPunkts;
		private byte Mode;	//0 - просто выбор между ветвями, 1 - выбор между аргументами...
		/// <summary>
		/// Number of rows made by the constructor; when pListAdd is set, one of them is kept for
		/// the "Добавить" row.
		/// </summary>
		private byte MaxCountPunkts = 51;
		private bool IsFuncPar;
		/// <summary>
		/// Row pitch and row height; MyShow uses 16/15 for fewer than 30 rows and 13/12 otherwise.
		/// </summary>
		private byte PanelOffset = 13;
		private byte LPPcHeight = 12;
		/// <summary>
		/// Label width in pixels, set in Paint as mx*8+20.
		/// </summary>
		private int mWidth = 100;
		private Control NextForm;
		byte OnePaint = 0; // 0 - start state; 1 - second state; 2 - terminate state		

		public UniSelMenuForm()
		{
			InitializeComponent();

			// Initialize custom variables
			MyInitialize(MaxCountPunkts);
		}
		protected override void Dispose( bool disposing)
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// MyShow loops over MaxCountPunkts entries, so Count must be at least MaxCountPunkts.
		/// </summary>
		private void MyInitialize(byte Count)
		{
			for(byte i = 0; i < Count; i++)
			{
				mPanel.Add(new Panel());
				mLabel.Add(new Label());
				mPicture.Add(new PictureBox());
			}
			mPanel.TrimToSize();
			mLabel.TrimToSize();
			mPicture.TrimToSize();
		
			if(Count > 0)
			{
				//Создание панелей и лэйблов
				for(byte i = 0; i < Count; i++)
				{
					((Panel)mPanel[i]).BackColor = Color.Silver;
					((Panel)mPanel[i]).Controls.Add((Label)mLabel[i]);
					((Panel)mPanel[i]).Location = new Point(1, PanelOffset*i);
					((Panel)mPanel[i]).Visible = false;
					this.Controls.Add((Panel)mPanel[i]);
					((Label)mLabel[i]).Font = new Font("GenericSansSerif", 9.0F, FontStyle.Regular);
					((Label)mLabel[i]).ForeColor = Color.Black;
					((Label)mLabel[i]).Location = new Point(4, 0);
					((Label)mLabel[i]).Visible = true;

					//Настройка индикаторов
					((PictureBox)mPicture[i]).Size = new Size(8, 8);
					((PictureBox)mPicture[i]).SizeMode = PictureBoxSizeMode.StretchImage;
					((PictureBox)mPicture[i]).Visible = false;
					this.Controls.Add((PictureBox)mPicture[i]);
				}
			}
		}
		/// <summary>
		/// Hides all rows first, so rows left over from a longer list disappear, then shows the
		/// first Count rows.
		/// </summary>
		private void MyShow(byte Count)
		{
			for(byte i = 0; i < MaxCountPunkts; i++)
			{
				((Panel)mPanel[i]).Visible = false;
				((PictureBox)mPicture[i]).Visible = false;
			}

			if(CurrPunkt == 0)
			{
				CurrPunkt = 1;
			}

			if(Count < 30)
			{
				PanelOffset = 16;
				LPPcHeight = 15;
			}
			else
			{
				PanelOffset = 13;
				LPPcHeight = 12;
			}
		
			if(Count > 0)
			{
				//Создание панелей и лэйблов
				for(byte i = 0; i < Count; i++)
				{
					// CurrPunkt is one-based, so row i is highlighted when i equals CurrPunkt-1.
					if(i == CurrPunkt-1)
					{
						((Panel)mPanel[i]).BackColor = Color.MediumBlue;
					}
					else
					{
						((Panel)mPanel[i]).BackColor = Color.Silver;
					}
					((Panel)mPanel[i]).Location = new Point(1, PanelOffset*i);
					((Panel)mPanel[i]).Size = new Size(mWidth + 14, LPPcHeight);
					((Panel)mPanel[i]).Visible = true;
					if(Count < 30)
					{
						if(((Label)mLabel[i]).Font.Size != 9.0)
							((Label)mLabel[i]).Font = new Font("GenericSansSerif", 9.0F, FontStyle.Regular);
					}
					else
					{
						if(((Label)mLabel[i]).Font.Size != 7.5)
							((Label)mLabel[i]).Font = new Font("GenericSansSerif", 7.5F, FontStyle.Regular);
					}
						
					if(i == CurrPunkt-1)
						((Label)mLabel[i]).ForeColor = Color.White;
					else
						((Label)mLabel[i]).ForeColor = Color.Black;

					((Label)mLabel[i]).Size = new Size(mWidth, LPPcHeight);
                   
					// When pListAdd is set, the last row is the add entry and pList is not read
					// for it.
					if((pListAdd != null) && (i == Count - 1))
					{
						((Label)mLabel[i]).Text = "Добавить";
					}
					else
					{
						// Mode 0 shows the bare name; other modes add a "1. " prefix, or "D1= "
						// when IsFuncPar is set.
						if(Mode == 0)
						{
							((Label)mLabel[i]).Text = "";
						}
						else  if(IsFuncPar == false)
						{
								((Label)mLabel[i]).Text = (i+1) + ". ";
						}
						else
						{
							((Label)mLabel[i]).Text = "D" + (i+1) + "= ";
						}
						((Label)mLabel[i]).Text += ((NamesClass)pList[i]).Name;
					}
					
					if(Mode > 0)
					{
						if(Mode == 1)
						{
							((PictureBox)mPicture[i]).Image = PicTuda.Image;
						}
						// The add row gets the PicEnter image even in Mode 1, replacing the
						// PicTuda image set just above.
						if((Mode == 2) || ((pListAdd != null) && (i == Count - 1)))
						{
							((PictureBox)mPicture[i]).Image = PicEnter.Image;
						}
						((PictureBox)mPicture[i]).Location = new Point(mWidth + 17, 4 + PanelOffset*i);
						((PictureBox)mPicture[i]).Visible = true;
					}
				}
			}
			// The extra width in modes above 0 leaves room for the indicator column at mWidth+17;
			// 10 rows at pitch 16 give a height of 160.
			if(Mode > 0)
			{
				this.ClientSize = new Size(mWidth + 40, PanelOffset * Count);
			}
			else
			{
				this.ClientSize = new Size(mWidth + 14, PanelOffset * Count);
			}
		}

		/// <summary>
		/// PicTuda and PicEnter only supply images for the row indicators. KeyPreview lets
		/// MenuKeyDown see keys before child controls do.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UniSelMenuForm));
			this.PicTuda = new System.Windows.Forms.PictureBox();
			this.PicEnter = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 		
			// PicTuda
			// 		
			this.PicTuda.Image = ((System.Drawing.Image)(resources.GetObject("PicTuda.Image")));
			this.PicTuda.Location = new System.Drawing.Point(827, 530);
			this.PicTuda.Name = "PicTuda";
			this.PicTuda.Size = new System.Drawing.Size(10, 10);
			this.PicTuda.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// PicEnter
			// 
			this.PicEnter.Image = ((System.Drawing.Image)(resources.GetObject("PicEnter.Image")));
			this.PicEnter.Location = new System.Drawing.Point(827, 554);
			this.PicEnter.Name = "PicEnter";
			this.PicEnter.Size = new System.Drawing.Size(10, 10);
			this.PicEnter.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// UniSelMenuForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(92, 38);
			this.ControlBox = false;
			this.Controls.Add(this.PicTuda);
			this.Controls.Add(this.PicEnter);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(180, 80);
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UniSelMenuForm";
			this.Text = " ";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.UniSelMenuForm_Paint);
			this.GotFocus += new System.EventHandler(this.UniSelMenuForm_GotFocus);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.UniSelMenuForm_Closing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MenuKeyDown);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// N is one-based, and out-of-range values are ignored, so callers can pass the neighbours
		/// of the first and last rows.
		/// </summary>
		private void MenuKeyUpDown(int N, Color CPanel, Color CLabel)
		{
			if((N == 0) || (N > CountPunkts)) return;

			((Panel)mPanel[N-1]).BackColor = CPanel;
			((Label)mLabel[N-1]).ForeColor = CLabel;
		}

		private void MenuKeyDown(object sender, KeyEventArgs e)
		{
			int py = 0;

			// Setting OnePaint to 2 makes every later Paint lay out the rows again, so changes
			// made by the add callback show up.
			if(OnePaint == 0) return;
			OnePaint = 2;

			if(e.KeyCode == Keys.F12 || e.KeyCode == Keys.F2)
			{
				// F12 and F2 only toggle the device save flag and end key handling.
				SELVETIX.MainForm.MForm.Device.NeedToButtonSave = !SELVETIX.MainForm.MForm.Device.NeedToButtonSave;
				return;
			}

			if((mPanel.Count == 0) || (mLabel.Count == 0))
			{
				return;
			}

			int OldCurrPunkt = CurrPunkt;
            
			if((e.KeyCode == Keys.Down) && (CurrPunkt < CountPunkts))
			{
				CurrPunkt++;
			}
			if((e.KeyCode == Keys.Up) && (CurrPunkt > 1))
			{
				CurrPunkt--;
			}
			if(OldCurrPunkt != CurrPunkt)
			{
				// Movement is one row at a time, so recolouring both neighbours always clears the
				// old highlight.
				MenuKeyUpDown(CurrPunkt-1, Color.Silver, Color.Black);
				MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White);
				MenuKeyUpDown(CurrPunkt+1, Color.Silver, Color.Black);
			}
			
			if((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Right))
			{
				if((CurrPunkt == CountPunkts) && (pListAdd != null))
				{
					// Refresh raises Paint, and with OnePaint at 2 the row count is worked out
					// again, so the new entry appears.
					pListAdd.Invoke(Constants_Enums.AddNewStr);
					this.Refresh();
				}
				else
				{
					if(Mode > 0)
					{
						if(NextForm != null)
						{
							Point FormCoord = this.Location;
							py = (FormCoord.Y + 25);
							// The child form opens 25 px below this form's top; for example Y=580
							// gives 605, which is above 595, so it opens at 500.
							if(py > 595)
							{
								py = 500;
							}
							NextForm.Location = new Point(this.Location.X+2, py);
							if(NextForm is SELVETIX.MessageForm)
							{
								((SELVETIX.MessageForm)NextForm).ShowDialog();
							}
							else
							{
								NextForm.Show();
							}
						}
					}
					else
					{
						if(Set_Val != null)
						{
							// CurrPunkt is turned into a zero-based index; for example row 3 is
							// reported as 2.
							Set_Val((byte)(CurrPunkt-1));
							this.ParentForm.Refresh();
							this.Visible = false;
						}
					}
				}
			}
			if((e.KeyCode == Keys.Escape) || (e.KeyCode == Keys.Left))
			{
				this.Visible = false;
			}
			if(e.KeyCode == Keys.Snapshot)
			{
				SELVETIX.MainForm.MForm.BitmapSave(true);
			}
		}

		private void UniSelMenuForm_GotFocus(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Shows the form without blocking by calling Show, and catches and drops any exception.
		/// With an empty list and no add callback, it returns without showing the form.
		/// </summary>
		public void ShowDialog(Control ParentForm, ArrayList pList,
			byte Mode, String Caption, sfHandler pListAdd, Control NextForm,
			Get_Val_Handler Get_Val, Set_Val_Handler Set_Val, bool IsFuncPar)
		{
            try
            {
				this.IsFuncPar = IsFuncPar;
				this.Mode = Mode;
				this.Text = Caption;
				this.pList = pList;
				if((this.pList.Count == 0) && (pListAdd == null))
				{
					return;
				}				
				//Защита при потоках
				lock(pList.SyncRoot)
				{
					// Removes flagged entries from the caller's own list. The i-- makes the
					// element that moves down into slot i get checked too.
					for(int i = 0; i < pList.Count; i++)
					{
						//Удаляем удалённые
						if(((NamesClass)pList[i]).Deleted)
						{
							pList.RemoveAt(i);
							i--;
						}
					}
				}
				this.pList.TrimToSize();
				this.ParentForm = ParentForm;
				this.pListAdd = pListAdd;
				this.NextForm = NextForm;
				this.Get_Val = Get_Val;
				this.Set_Val = Set_Val;
				Point CreationPoint = this.Location;
				// Moves the form so that it ends 10 px inside the ScrXres by ScrYres area.
				if(CreationPoint.Y + this.Height > Constants_Enums.ScrYres)
				{
					this.Location = new Point(this.Location.X, Constants_Enums.ScrYres - 10 - this.Height);
				}
				if(this.Location.X + this.Width > Constants_Enums.ScrXres)
				{
					this.Location = new Point(Constants_Enums.ScrXres - 10 - this.Width, this.Location.Y);
				}
				// Resetting OnePaint makes the next Paint do the layout and blocks keys until
				// then.
				OnePaint = 0;
				this.Show();
            }
            catch
            {
            }
		}

		public void ShowDialog(Control ParentForm, ArrayList pList,
			byte Mode, String Caption, sfHandler pListAdd, Control NextForm,
			Get_Val_Handler Get_Val, Set_Val_Handler Set_Val)
		{
			// Same as the full overload, with IsFuncPar set to false.
			this.ShowDialog(ParentForm, pList, Mode, Caption, pListAdd, NextForm,
				Get_Val, Set_Val, false);
		}

		private void UniSelMenuForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// When there is nothing to list, the form hides itself.
			if((pList.Count == 0) && (pListAdd == null))
			{
				this.Visible = false;
				return;
			}
            
			if(OnePaint != 1)
			{
				int mx = 0;
				//Находим длину самого длинного названия
				CountPunkts = (byte)pList.Count;
				// For example, 60 entries with pListAdd set are cut to 50, and the add row below
				// makes 51.
				if(CountPunkts > MaxCountPunkts - (pListAdd != null ? 1 : 0))
					CountPunkts = (byte)(MaxCountPunkts - (pListAdd != null ? 1 : 0));

				// Every entry counts toward the width, including those past the cap.
				foreach(NamesClass nc in pList)
				{
					if(mx < nc.Name.Length)
						mx = nc.Name.Length;	
				}
				if(mx < this.Text.Length)
					mx = this.Text.Length;
				//Добавляем кнопку добавления при необходимости
				if(pListAdd != null)
				{
					CountPunkts++;
					// Leaves room for the eight-letter "Добавить" label.
					if(mx < 8)
						mx = 8;
				}
                
				if(Mode == 0)
				{
                    if (Get_Val != null)
					{
						// Get_Val gives a zero-based index, and adding 1 turns it into a row
						// number.
						CurrPunkt = (byte)(Get_Val()+1);
					}
					else
					{
                        CurrPunkt = 1;
					}
				}
				if(CurrPunkt > CountPunkts)
				{
					CurrPunkt = CountPunkts;
				}
				
				// For example, a longest text of 12 characters gives 12*8+20 = 116 px.
				mWidth = mx*8+20;	//getLength
				MyShow(CountPunkts);

				//Проверка положения окна
				Point CreationPoint = this.Location;
				// The check is repeated because MyShow has just changed ClientSize.
				if(CreationPoint.Y + this.Height > Constants_Enums.ScrYres)
				{
					this.Location = new Point(this.Location.X, Constants_Enums.ScrYres - 10 - this.Height);
				}
				if(this.Location.X + this.Width > Constants_Enums.ScrXres)
				{
					this.Location = new Point(Constants_Enums.ScrXres - 10 - this.Width, this.Location.Y);
				}
				
				if(OnePaint == 0)
				{
					OnePaint = 1;
				}
			}
		}

		private void UniSelMenuForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Clears the current row's highlight and resets the choice to row 1 for the next
			// showing.
			MenuKeyUpDown(CurrPunkt, Color.Silver, Color.Black);
			CurrPunkt = 1;
		}	
	}
}
