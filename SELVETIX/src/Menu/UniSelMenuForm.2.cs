/*
 * Shows a keyboard-driven vertical menu built from a list of NamesClass entries, used either to
 * pick a value or to open a further form. The constructor creates a fixed pool of panel, label and
 * picture triples. ShowDialog stores the list and delegates and shows the form, the Paint handler
 * measures the entries and calls MyShow to lay out the first rows, and MenuKeyDown moves the
 * highlight and acts on keys. In Mode 0 choosing a row passes its zero-based index to Set_Val;
 * other modes open NextForm.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using SELVETIX;
using SELVETIX.Variables;

namespace Menu
{
	public class UniSelMenuForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox PicTuda;
		private System.Windows.Forms.PictureBox PicEnter;

		private ArrayList mPanel = new ArrayList();
		private ArrayList mLabel = new ArrayList();
		private ArrayList mPicture = new ArrayList();

		/// <summary>
		/// One-based number of the highlighted row; pool entry i is the row for CurrPunkt i+1.
		/// </summary>
		public byte CurrPunkt = 1;
		/// <summary>
		/// Rows in use: the list count clamped to the pool size, plus one for the add row when
		/// pListAdd is set and room remains.
		/// </summary>
		private byte CountPunkts = 0;
		private byte MaxCountPunkts = 51;

		/// <summary>
		/// Row step and row height in pixels; MyShow sets 16 and 15 for fewer than 30 rows,
		/// otherwise 13 and 12.
		/// </summary>
		private byte PanelOffset = 13;
		private byte LPPcHeight = 12;


		/// <summary>
		/// 0 picks a value through Set_Val with plain labels; above 0 the labels are numbered, each
		/// row gets an icon, and Enter opens NextForm.
		/// </summary>
		private byte Mode = 0;
		private bool IsFuncPar = false;

		private int mWidth = 100;

		private int StartXLocation = 0;
		private int StartYLocation = 0;

		public System.Windows.Forms.Control ParentForm;

		public System.Collections.ArrayList pList;

		public delegate byte Get_Val_Handler();
		public delegate void Set_Val_Handler(byte val);
		public delegate void sfHandler(string name);
		private Get_Val_Handler Get_Val;
		private Set_Val_Handler Set_Val;
		private sfHandler pListAdd;

		private Control NextForm;

		/// <summary>
		/// Keys are ignored while this is 0, until the first Paint has laid out the rows and set it
		/// to 1. Paint skips relayout while it is 1, and any handled key sets it to 2, after which
		/// every Paint lays out again.
		/// </summary>
		private byte OnePaint = 0;

		public UniSelMenuForm()
		{
			InitializeComponent();
			MyInitialize(MaxCountPunkts);
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Each panel holds its label, while the pictures are added to the form itself so they can
		/// sit to the right of the panel; all start hidden.
		/// </summary>
		private void MyInitialize(byte Count) 
		{
			for (byte i=0;i<Count;i++)
			{
				mPanel.Add(new Panel());
				mLabel.Add(new Label());
				mPicture.Add(new PictureBox());
			}

			mPanel.TrimToSize();
			mLabel.TrimToSize();
			mPicture.TrimToSize();
			if (Count>0)
				for (byte i=0;i<Count;i++)
				{
					((Panel)mPanel[i]).BackColor = Color.Silver;
					((Panel)mPanel[i]).Controls.Add(((Label)mLabel[i]));
					((Panel)mPanel[i]).Location= new Point(1,PanelOffset*i);
					((Panel)mPanel[i]).Visible=false;
					Controls.Add(((Panel)mPanel[i]));

					((Label)mLabel[i]).Font = new Font("GenericSansSerif", 9, System.Drawing.FontStyle.Regular);
					((Label)mLabel[i]).ForeColor = Color.Black;
					((Label)mLabel[i]).Location= new Point(4,0);
					((Label)mLabel[i]).Visible=true;

					((PictureBox)mPicture[i]).Size = new Size(8,8);
					((PictureBox)mPicture[i]).SizeMode = PictureBoxSizeMode.StretchImage;
					((PictureBox)mPicture[i]).Visible=false;
					Controls.Add(((PictureBox)mPicture[i]));
					
				}
			
		}

		

		/// <summary>
		/// Hides every pooled row first so rows from a longer earlier list disappear, then lays out
		/// rows 0 to Count-1. With 5 rows and mWidth 100, each panel is 114 by 15 at y = 16*i, and
		/// the client area becomes 140 by 80 when Mode is above 0 or 114 by 80 in Mode 0.
		/// </summary>
		private void MyShow(byte Count) 
		{
			for (byte i=0;i<MaxCountPunkts;i++)
			{
				((Panel)mPanel[i]).Visible=false;
				((PictureBox)mPicture[i]).Visible=false;
			}

			if (CurrPunkt==0) CurrPunkt=1;

			if (Count<30)
			{
				PanelOffset = 16;
				LPPcHeight = 15;
			}
			else
			{
				PanelOffset = 13;
				LPPcHeight = 12;
			}

			if (Count>0)
				for (byte i=0;i<Count;i++)
				{
					if (i==CurrPunkt-1) ((Panel)mPanel[i]).BackColor = Color.MediumBlue;
					else                ((Panel)mPanel[i]).BackColor = Color.Silver;

					((Panel)mPanel[i]).Location= new Point(1,PanelOffset*i);
					((Panel)mPanel[i]).Size    = new Size(mWidth+14,LPPcHeight);
					((Panel)mPanel[i]).Visible = true;

					if (Count<30)
					{
						if (((Label)mLabel[i]).Font.Size != 9) ((Label)mLabel[i]).Font = new Font("GenericSansSerif", 9, System.Drawing.FontStyle.Regular);
					}
					else
					{
						if (((Label)mLabel[i]).Font.Size != 7.5) ((Label)mLabel[i]).Font = new Font("GenericSansSerif", (float)7.5, System.Drawing.FontStyle.Regular);
					}

					if (i==CurrPunkt-1) ((Label)mLabel[i]).ForeColor = Color.White;
					else                ((Label)mLabel[i]).ForeColor = Color.Black;

					((Label)mLabel[i]).Size= new Size(mWidth,LPPcHeight);
					// With an add handler the last row is the add entry rather than a list item,
					// so with 51 or more items it takes the place of item 51.
					if ((pListAdd!=null)&&(i==Count-1)) ((Label)mLabel[i]).Text ="Добавить";
					else
					{
						if (Mode == 0) ((Label)mLabel[i]).Text="";
						else
						{
							// Non-zero modes put the row number before the name, e.g. "3. ", or
							// "D3= " for function parameters.
							if (!IsFuncPar) ((Label)mLabel[i]).Text=(i+1).ToString()+". ";
							else ((Label)mLabel[i]).Text="D"+(i+1).ToString()+"= ";
						}
						((Label)mLabel[i]).Text+=((NamesClass)pList[i]).Name;
					}

					if (Mode>0)
					{
						if (Mode == 1) ((PictureBox)mPicture[i]).Image = PicTuda.Image;
						if ((Mode==2)||
							((pListAdd!=null)&&(i==Count-1))) ((PictureBox)mPicture[i]).Image = this.PicEnter.Image;

						((PictureBox)mPicture[i]).Location= new Point((mWidth+17),(4+PanelOffset*i));
						((PictureBox)mPicture[i]).Visible=true;
					}
				}
                
			if (Mode>0)
			{
				ClientSize = new Size(mWidth+40,PanelOffset*Count);
			}
			else
			{
				ClientSize = new Size(mWidth+14,PanelOffset*Count);
			}
		}

		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UniSelMenuForm));
			
			this.PicTuda = new System.Windows.Forms.PictureBox();
			this.PicEnter = new System.Windows.Forms.PictureBox();
			// 
			// PicTuda
			// 
			this.PicTuda.Image = ((System.Drawing.Image)(resources.GetObject("PicTuda.Image")));
			this.PicTuda.Location = new System.Drawing.Point(827, 530);
			this.PicTuda.Size = new System.Drawing.Size(10, 10);
			this.PicTuda.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// PicEnter
			// 
			this.PicEnter.Image = ((System.Drawing.Image)(resources.GetObject("PicEnter.Image")));
			this.PicEnter.Location = new System.Drawing.Point(827, 554);
			this.PicEnter.Size = new System.Drawing.Size(10, 10);
			this.PicEnter.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// UniSelMenuForm
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.ClientSize = new System.Drawing.Size(92, 38);
			this.ControlBox = false;
			this.Controls.Add(this.PicTuda);
			this.Controls.Add(this.PicEnter);
			this.Location = new System.Drawing.Point(180, 80);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = " ";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MenuKeyDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.UniSelMenuForm_Closing);
			this.GotFocus += new System.EventHandler(UniSelMenuForm_GotFocus);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.UniSelMenuForm_Paint);

		}
		
		
		void MenuKeyUpDown(int N, Color CPanel, Color CLabel)
		{
			// Row numbers are one-based; 0 and numbers past the last row are ignored, so the
			// neighbour calls at the ends of the menu do nothing.
			if ((N==0)||(N>CountPunkts)) return;
			((Panel)mPanel[N-1]).BackColor = CPanel;
			((Label)mLabel[N-1]).ForeColor = CLabel;
		}



		private void MenuKeyDown(object sender, KeyEventArgs e)
		{
			int Y = 0;
			if (OnePaint==0) return;
			OnePaint = 2;
			if (e.KeyCode == System.Windows.Forms.Keys.F12)
			{
				SELVETIX.MainForm.MForm.Device.NeedToButtonSave = !SELVETIX.MainForm.MForm.Device.NeedToButtonSave;
				return;
			}

			if ((mPanel.Count == 0)||(mLabel.Count==0)) return;
            
			int tempCurrPunkt = CurrPunkt;
			if ((e.KeyCode == System.Windows.Forms.Keys.Down)&&(CurrPunkt<CountPunkts))
			{
				CurrPunkt++;
			}
			if ((e.KeyCode == System.Windows.Forms.Keys.Up)&&(CurrPunkt>1))
			{
				CurrPunkt--;
			}
			if (tempCurrPunkt!=CurrPunkt)
			{
				MenuKeyUpDown(CurrPunkt-1, Color.Silver, Color.Black);
				MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White);
				MenuKeyUpDown(CurrPunkt+1, Color.Silver, Color.Black);
			}
			if ((e.KeyCode == System.Windows.Forms.Keys.Enter)||(e.KeyCode == System.Windows.Forms.Keys.Right))
			{
				// Enter or Right on the add row calls the add handler and repaints; because
				// OnePaint is now 2, that Paint lays out any entry the handler appended to pList.
				if ((CurrPunkt==CountPunkts)&&(pListAdd!=null))
				{
					pListAdd(Constants_Enums.AddNewStr);
					Refresh();
				}
				else
				{
					if (Mode>0)
					{
						if (NextForm!=null)
						{
							// NextForm opens 25 px below this menu's top and 2 px to the right,
							// and a Y past 595 becomes 500. A MessageForm is shown modally, any
							// other control modelessly.
							Y = Location.Y+25;
							if (Y>595) Y=500;
							NextForm.Location = new Point(Location.X+2, Y);
							if (NextForm is SELVETIX.MessageForm) ((SELVETIX.MessageForm)NextForm).ShowDialog();
							else NextForm.Show();
						}
					}
					else if (Set_Val!=null)
					{	
						// Passes the zero-based index, so the third row gives 2.
						Set_Val((byte)(CurrPunkt-1));
						ParentForm.Refresh();
						Visible = false;
					}
				}
			}
			if ((e.KeyCode == System.Windows.Forms.Keys.Escape)||(e.KeyCode == System.Windows.Forms.Keys.Left))
			{
				Visible = false;
			}
			if (e.KeyCode == System.Windows.Forms.Keys.PrintScreen) SELVETIX.MainForm.MForm.BitmapSave(true);
		}

		private void UniSelMenuForm_GotFocus(object sender, System.EventArgs e)
		{
		}
        
		/// <summary>
		/// Shows the form modelessly and returns at once, or does nothing when the list is empty
		/// and there is no add handler. Entries marked Deleted are removed from the caller's list
		/// in place, walking backwards so each removal leaves the indices not yet visited
		/// unchanged. Any exception is swallowed.
		/// </summary>
		public void ShowDialog(Control ParentForm, ArrayList pList,byte Mode, string Caption, sfHandler pListAdd, Control NextForm, Get_Val_Handler Get_Val, Set_Val_Handler Set_Val, bool IsFuncPar)
		{
			try
			{
				this.IsFuncPar = IsFuncPar;
				this.Mode = Mode;
				this.Text = Caption;
				this.pList = pList;
				if ((this.pList.Count == 0)&&(pListAdd==null)) return;
				lock(pList.SyncRoot)
				{
					for(int i=pList.Count-1;i>=0;i--)
					{
						if (((NamesClass)pList[i]).Deleted)
						pList.RemoveAt(i);
					}
				}
				
				this.pList.TrimToSize();
				this.ParentForm = ParentForm;
				this.pListAdd = pListAdd;
				this.NextForm = NextForm;
				this.Get_Val = Get_Val;
				this.Set_Val = Set_Val;
				if (Location.Y>590) Location = new Point(Location.X, 550);
				if (Location.Y<0) Location = new Point(Location.X, 1);
				if (Location.X>800) Location = new Point(790, Location.Y);
				OnePaint=0;
				Show();
			}
			catch {}
		}
		public void ShowDialog(Control ParentForm, ArrayList pList,byte Mode, string Caption, sfHandler pListAdd, Control NextForm, Get_Val_Handler Get_Val, Set_Val_Handler Set_Val)
		{
			ShowDialog(ParentForm, pList, Mode, Caption, pListAdd, NextForm, Get_Val, Set_Val, false);
		}

		private void UniSelMenuForm_Paint(object sender, PaintEventArgs e) 
		{
			int Max_Width=0;
			if ((pList.Count == 0)&&(pListAdd==null))
			{
				Visible = false;
				return;
			}

			if (OnePaint==1) return;
			
			// The row count is recomputed from the list on each full Paint and clamped to the pool
			// size before the add row is counted.
			CountPunkts = ((byte)pList.Count);
			if (CountPunkts > MaxCountPunkts) CountPunkts = MaxCountPunkts;

			foreach(NamesClass name in pList)
			{
				if (Max_Width<name.Name.Length) Max_Width=name.Name.Length;
			}

			if (Max_Width<Text.Length) Max_Width=Text.Length;
			if (pListAdd!=null)
			{
				if (CountPunkts < MaxCountPunkts) CountPunkts++;
				if (Max_Width<8) Max_Width = 8;
			}

			if (Mode == 0)
			{
				// In Mode 0 the highlight starts on the current value: Get_Val returning 2
				// highlights the third row.
				if (Get_Val!=null) CurrPunkt = (byte)(Get_Val()+1);
				else CurrPunkt = 1;
			}

			if (CurrPunkt > CountPunkts) CurrPunkt = CountPunkts;

			// Width is counted in characters, from the longest name or the caption, and is at
			// least 8 when there is an add row; a 10-character maximum gives 8*10+20 = 100 px.
			mWidth = Max_Width*8+20;
			MyShow(CountPunkts);

			// Height is known only after MyShow, so the form is pulled back inside an 800 by 600
			// area here, 10 px from the edge.
			if (Location.Y+Height>600) Location = new Point(Location.X, 590-Height);

			if (Location.X+Width>800)    Location = new Point(790-Width, Location.Y);

			if (OnePaint==0) OnePaint=1;
		}
		

		private void UniSelMenuForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			MenuKeyUpDown((int)CurrPunkt, Color.Silver, Color.Black);
			CurrPunkt = 1;
		}

	}
}
