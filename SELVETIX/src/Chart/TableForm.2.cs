/*
 * Shows a grid of pen cells and keeps them current from a background thread. Show stops any
 * earlier worker, drops deleted pens, picks colors and the share of each cell given to name and
 * unit text, sets FirstDraw and shows the form. The next Paint then draws the grid and starts
 * Work. Work polls every 500 ms, redraws changed cells, latches each pen's High and Low alarm
 * state, and paints values and min/max. End stops the worker and releases the drawing objects;
 * both Show and End learn that the worker has finished when Work sets Testthread to null.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using OpenNETCF;
using OpenNETCF.Drawing;
using DrawingVALMETRA;
using SELVETIX.Variables;
using RMT.Reports;



namespace Chart
{
	/// <summary>
	/// Summary description for TableForm.
	/// </summary>
	public partial class TableForm : System.Windows.Forms.Form
	{
		
		private ScreenClass Screen;
		/// <summary>
		/// Set by Show and read by Form_Paint, which starts the worker only while it is true. Work
		/// clears it once running, so later Paint events do not start it again. End returns at once
		/// while it is still true.
		/// </summary>
		public bool FirstDraw = false;
		/// <summary>
		/// Loop flag for Work; clearing it makes the worker leave within one 500 ms sleep and null
		/// Testthread.
		/// </summary>
		private bool ThreadRunning=false;

		private const int RamkaWidth  = 1;
		private const int RectStep = 1;
		private const int MaxCellHeight = 80;

		private const float MaxMinHiLoH = 0.08f;//размер ячейки для вывода MaxMin и HiLo выражается в процентах высоты ячейки
		private const float ValNameFH=0.7f;
		private const float ValEizmFH = 0.75f;
		private const float ValFH = 0.75f;
		/// <summary>
		/// Share of the cell height for name text; Show lowers it in whole-screen mode as more
		/// extra rows are enabled.
		/// </summary>
		private float ValNameH=0.3f;
		private float ValEizmH=0.3f;

		private int LPBorder;
		private int RPBorder;
		private int TPBorder;
		private int BPBorder;
		/// <summary>
		/// Per-cell corner coordinates indexed by pen position. The b arrays give the cell frame
		/// where alarm markers go; the others give the value area. With 12 entries, a pen index
		/// must stay below 12.
		/// </summary>
		private int[] rX1b =new int[12];
		private int[] rY1b =new int[12];
		private int[] rX2b =new int[12];
		private int[] rY2b =new int[12];
		private int[] rX1 =new int[12];
		private int[] rY1 =new int[12];
		private int[] rX2 =new int[12];
		private int[] rY2 =new int[12];
		private int NameArea=0;
		private int EizmArea=0;
		/// <summary>
		/// Height of the min/max text strip; that text starts MMHLArea*3 pixels from the value
		/// area's left edge.
		/// </summary>
		private int MMHLArea=0;
		Color PaperColor;
		Color CantColor;
		Color BackRectColor;
		private Color OffColor = Color.Black;
		private Color AlarmColor = Color.OrangeRed;
		GraphicsVALMETRA Table=null;
		PenVALMETRA UniPen = null;
		FontEx ChanValFont=null;
		FontEx ChanTextFont=null;
		FontEx ChanEizmFont=null;
		FontEx ChanMMHLFont=null;
        
		/// <summary>
		/// Matches the Type byte of each setpoint: 1 is High, 2 is Low.
		/// </summary>
		private enum gUst:byte{None=0,High=1,Low=2};
		/// <summary>
		/// Layout mode cast from Show's Mode byte; only AllScreen gets the larger alarm boxes and
		/// the min/max text.
		/// </summary>
		private gAlign Align;
		private enum gAlign : byte 
		{
			Vertical=0,
			Horizontal=1,
			AllScreen=2
		}
		private System.Threading.Thread Testthread=null;
		public TableForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ClientSize = new System.Drawing.Size(570, 304);
			this.ControlBox = false;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold);
			this.Location = new System.Drawing.Point(0, 40);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "TableForm";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form_Paint);

		}
		#endregion
		//========================================================
		//-------------Отрисовка окна--------------
		//========================================================

		private void Work()
		{
			double tValue;
			string s_Val="";
			bool Hi;
			bool Lo;
			Color RectC = BackRectColor;
			int Offset = 0;
			Color tColor;

			SELVETIX.Variables.PenClass.UstClass Ust4=null;
			if(FirstDraw)
				FirstDraw = false;
			while(ThreadRunning)
			{
				Thread.Sleep(500);
				// Checked again after the sleep, so a stop requested during it ends the thread
				// without one more drawing pass.
				if(!ThreadRunning)
				{
					Testthread=null;
					return;
				}
				for(int i=0;i<Screen.Pen.Count;i++)
				{
					// A name, unit or mode change rebuilds the whole cell before the alarm and
					// value steps below.
					if(((SELVETIX.Variables.PenClass)Screen.Pen[i]).GMode_new
						||((SELVETIX.Variables.PenClass)Screen.Pen[i]).Razm_new
						||((SELVETIX.Variables.PenClass)Screen.Pen[i]).Name_new)
						ReDrawCell(i);

					
					// An exception while handling one pen is dropped by the empty catch, and the
					// loop goes on to the next pen.
					try
					{
						Hi = false;
						Lo = false;
						
						if(Align == gAlign.AllScreen)
							Offset = 1;
						else
							Offset = 0;

							// Hi or Lo becomes true if any setpoint of that type has Event set;
							// several active setpoints of one type count once.
							for	(int j=0;j<((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust.Count;j++)
							{
								Ust4 = (SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust[j];
								if(Ust4.Event)
									switch(Ust4.Type)
									{
										case (byte)gUst.High:Hi = true;break;
										case (byte)gUst.Low:Lo = true;break;
										default : break;
									}
							}
						
						//======= Активные аварии =======
						if(Hi!=((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstHiSeted)
						{
							// Reached only when Hi differs from the latched UstHiSeted, so markers
							// are drawn once per transition, not on every pass. The whole cell is
							// redrawn only when Low is not also latched, because only then does
							// the background switch between normal and alarm color.
							if(Hi)
							{//Установлена Hi авария
								((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstHiSeted=true;
								if(!((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstLoSeted)
									ReDrawCell(i);
								if(Offset==1)
								{
									// Whole-screen mode draws a red 30 by 20 box in the frame's
									// top-right corner with a white pointer; other modes draw only
									// a pointer, first red and then white.
									Table.FillRectangle(Color.Red,new System.Drawing.Rectangle(rX2b[i]-32,rY1b[i]+2,30,20));
									Table.TRPointer(rX2b[i]-16,rY1b[i]+7,Color.White,2,2);
								}
								else
								{
									Table.TRPointer(rX2b[i]-10,rY1b[i]+2,Color.Red,2,1);
									Table.TRPointer(rX2b[i]-10,rY1b[i]+2,Color.White,2,2);
								}
								((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstHiSeted=true;
							}
							else
							{//Снята Hi авария
								((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstHiSeted=false;
								// When High clears while Low stays latched, the background stays
								// AlarmColor, so the High marker is painted over in AlarmColor
								// instead of redrawing the cell.
								if(!((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstLoSeted)
									ReDrawCell(i);
								else
								{
									Table.TRPointer(rX2b[i]-10,rY1b[i]+2,AlarmColor,2,1);
									if(Offset==1)
										Table.FillRectangle(AlarmColor,new System.Drawing.Rectangle(rX2b[i]-32,rY1b[i]+2,30,20));
								}
							}
						}

						// Same transition handling as High, with blue markers in the frame's
						// bottom-right corner: the box at rY2b-22 and the pointer at rY2b-3.
						if(Lo!=((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstLoSeted)
						{//Установлена или снята Lo авария
							if(Lo)
							{//Установлена Low авария
								((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstLoSeted=true;
								if(!((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstHiSeted)
									ReDrawCell(i);
								if(Offset==1)
								{
									Table.FillRectangle(Color.Blue,new System.Drawing.Rectangle(rX2b[i]-32,rY2b[i]-22,30,20));
									Table.TRPointer(rX2b[i]-16,rY2b[i]-7,Color.White,3,2);
								}
								else
								{
									Table.TRPointer(rX2b[i]-10,rY2b[i]-3,Color.Blue,3,1);
									Table.TRPointer(rX2b[i]-10,rY2b[i]-3,Color.White,3,2);
								}
							
								((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstLoSeted=true;
							}
							else
							{//Снята Lo авария
									((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstLoSeted=false;
								if(!((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstHiSeted)
									ReDrawCell(i);
								else
								{
									Table.TRPointer(rX2b[i]-10,rY2b[i]-3,AlarmColor,3,1);
									if(Offset==1)
										Table.FillRectangle(AlarmColor,new System.Drawing.Rectangle(rX2b[i]-32,rY2b[i]-22,30,20));
								}
							}
						}

						//перерисовка ячейки - начало
						if(((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstHiSeted || ((SELVETIX.Variables.PenClass)Screen.Pen[i]).UstLoSeted)
							RectC = AlarmColor;
						else
							if(((SELVETIX.Variables.PenClass)Screen.Pen[i]).GMode==0)
								RectC=OffColor;
							else
								RectC=BackRectColor;

						// Text in the pen's own color would vanish on a background of the same
						// color, so Teal is used then.
						if(((SELVETIX.Variables.PenClass)Screen.Pen[i]).wPen.Color==RectC)
							tColor=Color.Teal;
						else
							tColor=((SELVETIX.Variables.PenClass)Screen.Pen[i]).wPen.Color;
						// Value text is repainted only when a new value has arrived; the fill
						// clears the old text first.
						if(((SELVETIX.Variables.PenClass)Screen.Pen[i]).tValue_new)
						{
							Table.FillRectangle(RectC,new System.Drawing.Rectangle(rX1[i],rY1[i]+1,rX2[i]-rX1[i]+1,rY2[i]-rY1[i]-1));
							// A nonzero cError shows the pen's error text in place of the number.
							if(((SELVETIX.Variables.PenClass)Screen.Pen[i]).cError!=0)
								s_Val=((SELVETIX.Variables.PenClass)Screen.Pen[i]).GetError();
							else
							{
								// Rounded to zn decimals; for example, 12.3456 with zn 2 prints
								// 12.35.
								tValue = MathEx.Round(((SELVETIX.Variables.PenClass)Screen.Pen[i]).cValue,((SELVETIX.Variables.PenClass)Screen.Pen[i]).zn);
								s_Val=tValue.ToString();
							}
							// The text box is raised by (MaxPenCount - Pen.Count)>>2 pixels; with
							// 12 allowed pens and 4 shown, 8>>2 gives 2.
							Table.DrawString(s_Val,ChanValFont,tColor, new System.Drawing.Rectangle(rX1[i]+2,rY1[i]-3-((Screen.MaxPenCount-Screen.Pen.Count)>>2),rX2[i]-rX1[i]-3,rY2b[i]-rY1[i]));
							((SELVETIX.Variables.PenClass)Screen.Pen[i]).tValue_new=false;
						}

						//HiLo и MinMax показывают только если это окно всего экрана
						if(Align==gAlign.AllScreen && Screen.Table.HiLoEnable==1)
						{
							// The maximum is drawn in red above the value area and the minimum in
							// blue below it.
							if(((SELVETIX.Variables.PenClass)Screen.Pen[i]).MaxValue_new)
							{
								//Если зачистка y
								Table.FillRectangle(RectC,new System.Drawing.Rectangle(rX1[i]+MMHLArea*3,rY1[i]-MMHLArea+((Screen.MaxPenCount-Screen.Pen.Count)>>2),rX2[i]-rX1[i]-MMHLArea*3-1,MMHLArea));
								tValue = MathEx.Round(((SELVETIX.Variables.PenClass)Screen.Pen[i]).MaxValue,((SELVETIX.Variables.PenClass)Screen.Pen[i]).zn);
								Table.DrawString(tValue.ToString(),ChanMMHLFont,Color.Red, new System.Drawing.Rectangle(rX1[i]+MMHLArea*3,rY1[i]-MMHLArea,rX2[i]-rX1[i]-MMHLArea*3-1,MMHLArea+10));
							}
							if(((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinValue_new)
							{
								Table.FillRectangle(RectC,new System.Drawing.Rectangle(rX1[i]+MMHLArea*3,rY2[i],rX2[i]-rX1[i]-MMHLArea*3-1,MMHLArea));
								tValue = MathEx.Round(((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinValue,((SELVETIX.Variables.PenClass)Screen.Pen[i]).zn);
								Table.DrawString(tValue.ToString(),ChanMMHLFont,Color.Blue, new System.Drawing.Rectangle(rX1[i]+MMHLArea*3,rY2[i]-2-((Screen.MaxPenCount-Screen.Pen.Count)>>2),rX2[i]-rX1[i]-MMHLArea*3-1,MMHLArea+10));
							}
						}

						((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinValue_new=false;
						((SELVETIX.Variables.PenClass)Screen.Pen[i]).MaxValue_new=false;

						//перерисовка ячейки - конец
					}
					catch{}
				}
			}
			// Tells Show and End, which poll this field, that the worker has finished.
			Testthread=null;
		}
		public void Show(ScreenClass Screen,int X, int Y, int Width , int Height , byte Mode)
		{
			int i=0;
			//Stop the last procces
			if(Testthread!=null)
				ThreadRunning=false;
			// Waits up to about 500 × 10 ms = 5 s for Work to exit; if it has not, Show returns
			// and leaves the form as it was.
			while(Testthread!=null)
			{
				Thread.Sleep(10);
				i++;
				if(i>500)
				{
					return;
				}
			}
			this.Screen = Screen;

			//Remove deleted datum
			lock(Screen.Pen.SyncRoot)
			{
				// Runs under the collection's SyncRoot; i-- keeps the element that slides into
				// slot i from being skipped.
				for(i=0;i<Screen.Pen.Count;i++)
					if(((NamesClass)Screen.Pen[i]).Deleted)
						Screen.Pen.RemoveAt(i--);
			}
            
			PaperColor = Color.Silver;
			// The cell background comes from the table's palette index.
			BackRectColor = Constants_Enums.ColorList[Screen.Table.PaperColor];
			CantColor=Color.Black;

			this.BackColor = PaperColor;
			this.Location = new System.Drawing.Point(X,Y);
			this.ClientSize = new System.Drawing.Size(Width,Height);
			UniPen = new PenVALMETRA(CantColor);
			Align=(gAlign)Mode;
			// The switch key packs MaxMinEnable into bit 1 and HiLoEnable into bit 0. For example,
			// MaxMin on and HiLo off gives 2, which selects 0.21. Any other key keeps the previous
			// shares.
			if(Align==gAlign.AllScreen)//В случае режима Всего экрана уменьшаем размеры отображаемой информации и наименования
				switch(((byte)(Screen.Table.MaxMinEnable<<1 | Screen.Table.HiLoEnable)))
				{
						case 0://не выводими ничего
							ValNameH=0.25f;
							ValEizmH=0.25f;
							break;
						case 1://Выводим только HiLo
							ValNameH=0.21f;
							ValEizmH=0.21f;
							break;
						case 2://Ниводим только MaxMin
							ValNameH=0.21f;
							ValEizmH=0.21f;
							break;
						case 3://Выводим все
							ValNameH=0.17f;
							ValEizmH=0.17f;
							break;
					default: break;

				}
			else
			{
				ValNameH=0.3f;
				ValEizmH=0.3f;
			}

			// Arms Form_Paint to draw the grid and start the worker on the Paint that the
			// following Show() triggers.
			FirstDraw = true;
			this.BringToFront();
			this.Show();
		}
        
		/// <summary>
		/// Returns false, releasing nothing, if the worker has not exited after about 200 × 50 ms =
		/// 10 s. Returns true at once, also releasing nothing, if the first paint has not yet
		/// happened.
		/// </summary>
		public bool End()
		{
			int i=0;

			if(FirstDraw)
				return true;
			//Stop Work racing
			if (Testthread!=null)
				ThreadRunning=false;
			while(Testthread!=null)
			{
				//Ждать пока закончится построение
				Thread.Sleep(50);
				i++;
				if(i>200)
				{
					return false;
				}
			}
			//Destruction - начало
			if(UniPen!=null)
			{
				UniPen.Dispose();
				UniPen=null;
			}
			if(ChanValFont!=null)
			{
				ChanValFont.Dispose();
				ChanValFont=null;
			}
			if(ChanTextFont!=null)
			{
				ChanTextFont.Dispose();
				ChanTextFont=null;
			}
			if(ChanEizmFont!=null)
			{
				ChanEizmFont.Dispose();
				ChanEizmFont=null;
			}
			if(ChanMMHLFont!=null)
			{
				ChanMMHLFont.Dispose();
				ChanMMHLFont=null;
			}
            
			// Table is released only after the worker has stopped, since Work draws through it.
			if(Table!=null)
			{
				Table.Dispose();
				Table=null;
			}
			this.Visible = false;
			return true;
			//Destruction - конец
		}

		private void Form_Paint(object sender, System.Windows.Forms.PaintEventArgs e) 
		{
			if(FirstDraw)
			{
				// The graphics object is bound to this form and created before the thread starts,
				// because Work draws through Table.
				Table = GraphicsVALMETRA.FromControl(this);
				FirstPaint(Align);
				Testthread = new Thread(new ThreadStart(Work));
				ThreadRunning = true;
				Testthread.Start();
			}
		}
	}
}
