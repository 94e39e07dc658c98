/*
 * Shows a screen's pens as a grid of up to twelve colored cells on a borderless form, and keeps
 * the cells updated from a background thread. Show stops any earlier worker, drops pens marked
 * Deleted, picks colors and the layout, and sets FirstDraw. The next Paint then creates the Table
 * graphics, lets FirstPaint compute every cell rectangle and draw each cell through ReDrawCell,
 * and starts Work. Work polls every 500 ms, repaints changed cells, tracks high and low Ust
 * alarms, and redraws values flagged as new. End stops the worker and releases the pen, fonts and
 * graphics.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using DrawingVALMETRA;
using OpenNETCF;

using SELVETIX;
using Chart;
using SELVETIX.Variables;


namespace Chart
{
	public class TableForm : System.Windows.Forms.Form
	{

		/// <summary>
		/// Cell layout, cast from Show's Mode byte: Vertical stacks one full-width cell per pen,
		/// Horizontal puts cells side by side, and AllScreen tiles them in a grid sized by pen
		/// count.
		/// </summary>
		private enum gAlign : byte
		{Vertical,Horizontal,AllScreen}

		private enum gUst : byte
		{None,High,Low}

		/// <summary>
		/// Background of a cell whose pen has GMode Off.
		/// </summary>
		private System.Drawing.Color OffColor =System.Drawing.Color.Black; 
		/// <summary>
		/// Background while an active Ust entry has Cost 0; also used to paint over a marker whose
		/// alarm has cleared.
		/// </summary>
		private System.Drawing.Color AlarmColor =System.Drawing.Color.OrangeRed; 
		/// <summary>
		/// Background while alarm flags are set but no active Ust entry has Cost 0.
		/// </summary>
		private System.Drawing.Color WarningColor =System.Drawing.Color.Yellow;

		/// <summary>
		/// Width of the gray inner frame that FirstPaint draws around the form; it is also
		/// subtracted when the usable area is split into cells.
		/// </summary>
		private const int RamkaWidth = 1;
		/// <summary>
		/// Inset in pixels of the bevel lines that ReDrawCell draws inside each cell outline.
		/// </summary>
		private const int RectStep = 1;

		/// <summary>
		/// Cap on cell height in Vertical layout, so a few pens do not produce huge cells.
		/// </summary>
		private const int MaxCellHeight = 80;
		/// <summary>
		/// Fraction of a cell's inner height given to each max/min or Hi/Lo text band in AllScreen
		/// layout.
		/// </summary>
		private const float MaxMinHiLoH = 0.08F;
		
		
				


		/// <summary>
		/// Font size as a fraction of its strip height; ValEizmFH also sizes the max/min band font.
		/// </summary>
		private const float ValNameFH = 0.7F;
		private const float ValEizmFH = 0.75F;
		/// <summary>
		/// Fractions of the inner cell height reserved for the name strip at the top and the
		/// RazmStr strip at the bottom; Show overwrites both to suit the layout and the enabled
		/// bands.
		/// </summary>
		private float ValNameH = 0.3F;
		private float ValEizmH = 0.3F;
		/// <summary>
		/// Value font size as a fraction of the height left between the label strips and bands.
		/// </summary>
		private const float ValFH = 0.75F;
		

		/// <summary>
		/// Set by Show so that the next Paint builds the table; cleared by Work as soon as it
		/// starts.
		/// </summary>
		public bool FirstDraw =false;
		/// <summary>
		/// Loop condition for Work; Show and End clear it, then wait for Work to set Testthread to
		/// null.
		/// </summary>
		private bool ThreadRunning =false;

		/// <summary>
		/// Drawing surface created on the first Paint after Show and disposed by End; every cell is
		/// drawn straight onto it from FirstPaint and the worker.
		/// </summary>
		GraphicsVALMETRA Table;


		private SELVETIX.Variables.ScreenClass Screen = null;
		

		/// <summary>
		/// Outer bounds of each cell, indexed by pen position and set by FirstPaint; with twelve
		/// slots, pens past index 11 are never drawn.
		/// </summary>
		private int[] rX1b = new int[12];
		private int[] rY1b = new int[12];
		private int[] rX2b = new int[12];
		private int[] rY2b = new int[12];

		/// <summary>
		/// Inner area of each cell: the outer bounds inset by 2, then narrowed by ReDrawCell to the
		/// value band between the labels.
		/// </summary>
		private int[] rX1 = new int[12];
		private int[] rY1 = new int[12];
		private int[] rX2 = new int[12];
		private int[] rY2 = new int[12];

		/// <summary>
		/// Reset to 1 for each pen on each tick, and set to 0 when any active Ust entry has Cost 0.
		/// </summary>
		byte UstCost = 1;


		/// <summary>
		/// Edges of the space left for cells inside the three frame lines drawn by FirstPaint.
		/// </summary>
		private int LPBorder;
		private int RPBorder;
		private int TPBorder;
		private int BPBorder;

		

		/// <summary>
		/// Outline pen created in Show in CantColor; ReDrawCell recolors it for the bevel and then
		/// sets it back to black.
		/// </summary>
		private PenVALMETRA UniPen;

		private OpenNETCF.Drawing.FontEx ChanValFont;
		private OpenNETCF.Drawing.FontEx ChanTextFont;
		private OpenNETCF.Drawing.FontEx ChanEizmFont;

		private OpenNETCF.Drawing.FontEx ChanMMHLFont;

		
		private System.Drawing.Color PaperColor;
		private System.Drawing.Color CantColor;
		private System.Drawing.Color BackRectColor;

		/// <summary>
		/// Pixel heights of the name strip, the RazmStr strip and each max/min band, computed from
		/// cell 0 and shared by all cells.
		/// </summary>
		private int NameArea;
		private int EizmArea;
		private int MMHLArea;

		private gAlign Align = gAlign.Vertical;
		/// <summary>
		/// Worker running Work; null means no worker is running, and Work sets it to null on exit.
		/// </summary>
		private System.Threading.Thread Testthread;

		public TableForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ClientSize = new System.Drawing.Size(570, 304);
			this.ControlBox = false;
			this.Font = new Font("Microsoft Sans Serif", 20F, FontStyle.Bold);
			this.Location = new System.Drawing.Point(0, 40);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "TableForm";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form_Paint);

		}
		#endregion

		/// <summary>
		/// Worker loop: every 500 ms it walks all pens, compares each pen's Ust state with its
		/// stored flags, draws or erases markers on change, and redraws the value area when it is
		/// flagged new.
		/// </summary>
		private void Work()
		{

			

			double X;
	
			string Data = "";
			bool TrueUstH = false;
			bool TrueUstL = false;
			Color Brush = BackRectColor;


			int IsAgregat = 0;

			// Once this is cleared, later Paint events no longer rebuild the table or start
			// another worker, and End must stop this thread.
			if (FirstDraw)
				FirstDraw = false;

			for (;ThreadRunning;)
			{
				Thread.Sleep(500);

				// Checked after the sleep so that a stop requested meanwhile ends the thread
				// before it draws; the waits in Show and End look for the null Testthread.
				if (!ThreadRunning)
				{
					this.Testthread = null;
					return;
				}

				for (int Ch = 0;Ch<Screen.Pen.Count;Ch++)
				{
					PenClass APen = (SELVETIX.Variables.PenClass)Screen.Pen[Ch];
					// ReDrawCell clears both alarm flags, so any active alarm is detected again
					// below and its marker is drawn over the fresh cell.
					if (APen.GMode_new || APen.Razm_new || APen.Name_new)
						ReDrawCell (Ch);
					try
					{
						TrueUstH = false;
						TrueUstL = false;
						UstCost = 1;

						
						// AllScreen cells get larger boxed markers; the other layouts get plain
						// markers.
						if (Align == gAlign.AllScreen)
							IsAgregat = 1;
						else
							IsAgregat = 0;


						// Ust entries are evaluated only when TypeOfScreenData is 0 or
						// Graphic.Visible is 0; otherwise both flags stay false, so any shown
						// marker is removed.
						if(Screen.ParentDevice.TypeOfScreenData==0||Screen.Graphic.Visible==0)
						{
							// Among entries with Event set, Type 1 raises the high alarm and Type
							// 2 the low alarm; any one with Cost 0 makes the cell use AlarmColor
							// instead of WarningColor.
							foreach (PenClass.UstClass CurrUstClass in APen.Ust)
							{
								if(CurrUstClass.Event)
								{
									if (CurrUstClass.Type == 1)
										TrueUstH = true;
									else if (CurrUstClass.Type == 2)
										TrueUstL = true;
									if (CurrUstClass.Cost == 0)
										UstCost = 0;
								}
							}
						}



						// Markers are drawn only when the computed state differs from the stored
						// flag, so a steady alarm costs nothing per tick.
						if (TrueUstH != APen.UstHiSeted)
						{
							if (TrueUstH)
							{
								// The flag is set before ReDrawCell so that the cell is refilled
								// in AlarmColor; ReDrawCell then clears it, which is why it is set
								// again below.
								APen.UstHiSeted = true;
								// If the low alarm is already on, the cell is already in alarm
								// colors and only the high marker is added.
								if (!APen.UstLoSeted)
									ReDrawCell(Ch);
								if (IsAgregat == 1)
								{
									// In AllScreen the high marker is a white sign on a red 30x20
									// box at the cell's top right; in other layouts it is a red
									// and white marker near that corner.
									Table.FillRectangle(Color.Red, new Rectangle(rX2b[Ch] - 32,rY1b[Ch] + 2,30,20));
									Table.TRPointer(rX2b[Ch] - 16,rY1b[Ch] + 7,Color.White,RectStep<<1,2);
								}
								else
								{
									Table.TRPointer(rX2b[Ch] - 10,rY1b[Ch] + 2,Color.Red,1+RectStep,1);
									Table.TRPointer(rX2b[Ch] - 10,rY1b[Ch] + 2,Color.White,1+RectStep,2);
								}
							
								APen.UstHiSeted = true;
							}
							else
							{
								APen.UstHiSeted = false;
								// With no alarm left the whole cell is redrawn in normal colors;
								// if the low alarm remains, only the high marker is painted over
								// in AlarmColor.
								if (!APen.UstLoSeted)
									ReDrawCell(Ch);
								else
								{
									Table.TRPointer(rX2b[Ch] - 10,rY1b[Ch] + 2,AlarmColor,RectStep+1,1);
									if (IsAgregat == 1)
									{
										Table.FillRectangle(AlarmColor, new Rectangle(rX2b[Ch] - 32,rY1b[Ch] + 2,30,20));
									}

								}
							}
						}

						// The low alarm is handled the same way, with a blue marker at the cell's
						// bottom right.
						if (TrueUstL != APen.UstLoSeted)
						{
							if (TrueUstL)
							{
								APen.UstLoSeted = true;
								if (!APen.UstHiSeted)
									ReDrawCell(Ch);
								if (IsAgregat == 1)
								{
									Table.FillRectangle(Color.Blue, new Rectangle(rX2b[Ch] - 32,rY2b[Ch] - 22,30,20));
									Table.TRPointer(rX2b[Ch] - 16,rY2b[Ch] - 7,Color.White,RectStep+2,2);
								}
								else
								{
									Table.TRPointer(rX2b[Ch] -10,rY2b[Ch] -3,Color.Blue,RectStep+2,1);
									Table.TRPointer(rX2b[Ch] -10,rY2b[Ch] -3,Color.White,RectStep+2,2);
								}

								APen.UstLoSeted = true;
							}
							else
							{
								APen.UstLoSeted = false;
								if (!APen.UstHiSeted)
									ReDrawCell(Ch);
								else
								{
									Table.TRPointer(rX2b[Ch] -10,rY2b[Ch] -3,AlarmColor,RectStep+2,1);
									if (IsAgregat == 1)
										Table.FillRectangle(AlarmColor, new Rectangle(rX2b[Ch] - 32,rY2b[Ch] - 22,30,20));
								}
							}
						}

						// Example: a high alarm whose active entries all have Cost 1 gives
						// WarningColor; with no alarm, a pen whose GMode is Off gets OffColor.
						if (((APen.UstHiSeted)||(APen.UstLoSeted))
							&& (Screen.ParentDevice.TypeOfScreenData==0||Screen.Graphic.Visible==0))
						{
							if (UstCost == 0)
								Brush = AlarmColor;
							else
								Brush = WarningColor;
						}
						else
						{
							if (APen.GMode== (byte)IsOnOff.Off)
								Brush = OffColor;
							else
								Brush = BackRectColor;
						}
						Color TextColor;

						// When the pen's own color equals the background, the text switches to
						// Teal so it stays readable.
						if (APen.wPen.Color == Brush)
							TextColor = Color.Teal;
						else
							TextColor = APen.wPen.Color;

					
						// When TypeOfScreenData is 1 and the graph is visible, the value is
						// redrawn on every tick from TmpArray; otherwise it is redrawn only when
						// tValue_new is set.
						if(APen.tValue_new||(Screen.ParentDevice.TypeOfScreenData==1&&Screen.Graphic.Visible==1))
						{
							Table.FillRectangle(Brush, new Rectangle(rX1[Ch],rY1[Ch] + 1,rX2[Ch] - rX1[Ch] + 1,rY2[Ch] - rY1[Ch] - 1));
							if(Screen.ParentDevice.TypeOfScreenData==0||Screen.Graphic.Visible==0)
							{
								// A nonzero cError shows the pen's error text; otherwise the value
								// is rounded to zn decimals, so 12.3456 with zn 2 shows 12.35.
								if (APen.cError!=0)
									Data = APen.GetError();
								else
								{
									X = MathEx.Round(APen.cValue, (int)APen.zn);
									Data = X.ToString();
								}
							}
							else
							{
								Data = "";
								// The sample at DataIndex is shown only when that index lies
								// inside TmpArray; otherwise the cell stays blank.
								if(APen.DataIndex<APen.TmpArray.Count)
								{
									if(((DB.PenData)APen.TmpArray[APen.DataIndex]).Error!=0)
										Data = ((DB.PenData)(APen.TmpArray[APen.DataIndex])).GetError();
									else
									{
										X = MathEx.Round(((DB.PenData)(APen.TmpArray[APen.DataIndex])).Value, (int)APen.zn);
										Data = X.ToString();
									}
								}
							};

							// Text is raised by a quarter of the unused pen slots: 8 unused slots
							// lift it 2 pixels. ReDrawCell uses the same offset.
							Table.DrawString(Data, ChanValFont, TextColor, new Rectangle(rX1[Ch]+2, rY1[Ch] - 2 - ((Screen.MaxPenCount-Screen.Pen.Count)>>2), rX2[Ch] - rX1[Ch] - 3, rY2b[Ch] - rY1[Ch]));
							APen.tValue_new = false;
						}


							// Max and min values are drawn only in AllScreen with HiLoEnable,
							// placed three band heights right of the max: and min: labels.
							if (Align == gAlign.AllScreen)
								if(Screen.Table.HiLoEnable==1)
								{
									if (APen.MaxValue_new)
									{
										Table.FillRectangle(Brush, new Rectangle(rX1[Ch] + (MMHLArea*3), rY1[Ch] - MMHLArea+((Screen.MaxPenCount-Screen.Pen.Count)>>2),  (rX2[Ch] - rX1[Ch] -(MMHLArea*3))-1, MMHLArea));

										X = MathEx.Round(APen.MaxValue, (int)APen.zn);
										Data = X.ToString();

										Table.DrawString(Data  , ChanMMHLFont, Color.Red, new Rectangle(rX1[Ch] + (MMHLArea*3), rY1[Ch] - MMHLArea, (rX2[Ch] - rX1[Ch] -(MMHLArea*3))-1 ,  MMHLArea+10));
									}

									if (APen.MinValue_new)
									{
										Table.FillRectangle(Brush, new Rectangle(rX1[Ch] + (MMHLArea*3), rY2[Ch],  (rX2[Ch] - rX1[Ch] -(MMHLArea*3))-1  , MMHLArea));

										X = MathEx.Round(APen.MinValue, (int)APen.zn);
										Data = X.ToString();
									
										Table.DrawString(Data  , ChanMMHLFont, Color.Blue, new Rectangle(rX1[Ch] + (MMHLArea*3), rY2[Ch] - 2 - ((Screen.MaxPenCount-Screen.Pen.Count)>>2), (rX2[Ch] - rX1[Ch] - (MMHLArea*3))-1 ,  MMHLArea+10));
									}
								}

							// Both flags are cleared on every tick even when nothing was drawn, so
							// a change made while the bands are hidden is dropped.
							APen.MinValue_new = false;
							APen.MaxValue_new = false;

					}					
					catch
					{}
				}
			}

			this.Testthread = null;
		}

		/// <summary>
		/// Draws the form frame, computes each cell's outer and inner rectangles for the given
		/// layout, sizes the shared fonts from cell 0 and draws every cell; Table and Screen must
		/// already be set.
		/// </summary>
		private void FirstPaint(gAlign mode)
		{
			PenVALMETRA Pen = new PenVALMETRA(Color.Gray, RamkaWidth);

			// Three frame lines: black at the edge, gray one pixel in and black two pixels in;
			// cells start at 3.
			Table.DrawRectangle(UniPen, this.ClientRectangle);
			Table.DrawRectangle(Pen, RamkaWidth, RamkaWidth, this.ClientRectangle.Width - RamkaWidth*2, this.ClientRectangle.Height - RamkaWidth*2);
			Pen.Dispose();
			Pen = null;
			Table.DrawRectangle(UniPen, 2, 2, this.ClientRectangle.Width - 2 - 2, this.ClientRectangle.Height - 2 - 2);
			LPBorder = 3;
			RPBorder = this.ClientRectangle.Width - RamkaWidth-1 - 3;
			TPBorder = 3; 
			BPBorder = this.ClientRectangle.Height - RamkaWidth-1 - 3;

			// With no pens only the frame is drawn.
			if (Screen.Pen.Count == 0)
				return;
			float RWidth = 0.0F;
			float RHeight = 0.0F;
			int MaxC=0;
			int MaxR=0;
			
			switch (mode)
			{
				case gAlign.Vertical :
					// The division is done in integers before the float store, so leftover pixels
					// stay unused. Height 304 gives BPBorder 299 and 296 usable pixels; 4 pens get
					// 74 each.
					RHeight = ((BPBorder - TPBorder + 1 - RamkaWidth) / Screen.Pen.Count);
					if (RHeight>MaxCellHeight)
					{
						RHeight = MaxCellHeight;
					}
					break;
				case gAlign.Horizontal :
					// Width 570 gives RPBorder 565 and 562 usable pixels; 4 pens get 140 each and
					// the remainder is dropped.
					RWidth = ((RPBorder - LPBorder + 1 - RamkaWidth) / Screen.Pen.Count);
					break;
				case gAlign.AllScreen :
				// Grid of MaxC columns by MaxR rows for 1 to 12 pens; with more pens the layout is
				// abandoned and no cell is drawn.
				switch (Screen.Pen.Count)
				{
					case 1:
						MaxC = 1;
						MaxR = 1;
						break;
					case 2:
						MaxC = 1;
						MaxR = 2;
						break;
					case 3:
						MaxC = 1;
						MaxR = 3;
						break;
					case 4:
						MaxC = 2;
						MaxR = 2;
						break;
					case 5:
						MaxC = 2;
						MaxR = 3;
						break;
					case 6:
						MaxC = 2;
						MaxR = 3;
						break;

					case 7:
						MaxC = 3;
						MaxR = 3;
						break;
					case 8:
						MaxC = 3;
						MaxR = 3;
						break;
					case 9:
						MaxC = 3;
						MaxR = 3;
						break;
					case 10:
						MaxC = 3;
						MaxR = 4;
						break;
					case 11:
						MaxC = 3;
						MaxR = 4;
						break;
					case 12:
						MaxC = 3;
						MaxR = 4;
						break;
					default:
						return;
				}
					RWidth = ((RPBorder - LPBorder + 1 - RamkaWidth) / MaxC);
						RHeight = ((BPBorder - TPBorder + 1 - RamkaWidth) / MaxR);
					break;
			}

			// Cells fill the grid row by row: 5 pens in a 2x3 grid put pen 2 at row 1, column 0.
			// In the other layouts MaxC and MaxR stay 0, so both counters remain 0.
			int CCol = 0;
			int CRow = 0;

			for(int Ch = 0; Ch < Screen.Pen.Count;Ch++)
			{
				if (Ch > 11)
				{
					break;
				}
				switch (mode)
				{
					case gAlign.Vertical :
						rX1b[Ch] = LPBorder + 1;
						// With 74-pixel cells, cell 0 spans y 4 to 76 and cell 1 starts at 78,
						// leaving a gap of one pixel.
						rY1b[Ch] = (int)(TPBorder+1+RHeight*Ch);
						rX2b[Ch] = RPBorder - 1;
						rY2b[Ch] = (int)(TPBorder+RHeight-1+RHeight*Ch);
						break;
					case gAlign.Horizontal :
						rX1b[Ch] = (int)(LPBorder  + 1 + RWidth*(Ch));
						rY1b[Ch] = TPBorder + 1;
						rX2b[Ch] = (int)(LPBorder + RWidth - 1 + RWidth*(Ch));
						rY2b[Ch] = BPBorder - 1 ;
						break;
					case gAlign.AllScreen :
						rX1b[Ch] = (int)(LPBorder + 1 + RWidth*CCol);
						rY1b[Ch] = (int)(TPBorder + 1 + RHeight*CRow);
						rX2b[Ch] = (int)(LPBorder + RWidth - 1 + RWidth*CCol);
						rY2b[Ch] = (int)(TPBorder + RHeight-1 + RHeight*CRow);
						break;
				}

				CCol ++;
				if (CCol >= MaxC)
				{
					CCol = 0;
					CRow ++;
					if (CRow >= MaxR)
						CRow = 0;
				}
								

				rX1[Ch] = rX1b[Ch] + 2;
				rY1[Ch] = rY1b[Ch] + 2;
				rX2[Ch] = rX2b[Ch] - 2;
				rY2[Ch] = rY2b[Ch] - 2;
					
				// Fonts and band sizes come from cell 0 only, since all cells of one layout are
				// the same size.
				if (Ch == 0)
				{
					NameArea = (int) ((rY2[Ch] - rY1[Ch] + 1) * ValNameH);
					ChanTextFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", NameArea * ValNameFH, FontStyle.Regular);


					EizmArea = (int) ((rY2[Ch] - rY1[Ch] + 1) * ValEizmH);
					ChanEizmFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif" , EizmArea * ValEizmFH, FontStyle.Regular);

					if (Align == gAlign.AllScreen)
					{

						MMHLArea = (int) ((rY2[Ch] - rY1[Ch] + 1) * MaxMinHiLoH);
						ChanMMHLFont =  new OpenNETCF.Drawing.FontEx("GenericSansSerif", MMHLArea *ValEizmFH, FontStyle.Regular);
					}
					else
						MMHLArea = 0;

					// The value font is sized from the height left once the name, RazmStr and
					// enabled bands are removed; ReDrawCell recomputes these narrowed bounds.
					rY1[Ch] = rY1[Ch] + NameArea + MMHLArea * (Screen.Table.MaxMinEnable+Screen.Table.HiLoEnable);
					rY2[Ch] = rY2[Ch] - EizmArea - MMHLArea * (Screen.Table.MaxMinEnable+Screen.Table.HiLoEnable);

					ChanValFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", (rY2[Ch] - rY1[Ch]) * ValFH, FontStyle.Bold);

				}

				((PenClass)Screen.Pen[Ch]).UstLoSeted = false;
				((PenClass)Screen.Pen[Ch]).UstHiSeted = false;

				// The alarm flags were just cleared, so the worker's first pass redraws the marker
				// of any active alarm.
				ReDrawCell(Ch);
			}
		}

		/// <summary>
		/// Repaints one cell from scratch and leaves rX1..rY2 as the value area. It then marks
		/// value, min and max for redraw and clears the change and alarm flags, so Work redraws
		/// them next pass.
		/// </summary>
		private void ReDrawCell(int i)
		{
			if (i > 11)
				return;

			rX1[i]  = rX1b[i] + 2;
			rY1[i]  = rY1b[i] + 2;
			rX2[i]  = rX2b[i] - 2;
			rY2[i]  = rY2b[i] - 2;

			Color Brush, TextColor;


			// An alarm here always uses AlarmColor; Work's value fill may use WarningColor
			// instead.
			if (((PenClass)Screen.Pen[i]).UstHiSeted || ((PenClass)Screen.Pen[i]).UstLoSeted)
				Brush = AlarmColor;
			else
			{
				if (((PenClass)Screen.Pen[i]).GMode== (byte)IsOnOff.Off)
					Brush = OffColor;
				else
					Brush = BackRectColor;
			}

			if (((PenClass)Screen.Pen[i]).wPen.Color == Brush)
				TextColor = Color.Teal;
			else
				TextColor = ((PenClass)Screen.Pen[i]).wPen.Color;

	

			Table.FillRectangle(Brush, new Rectangle()
				{ X = rX1b[i], Y = rY1b[i], Width = rX2b[i] - rX1b[i] + 1, Height = rY2b[i] - rY1b[i] + 1});
			
			Table.DrawRectangle(UniPen, new Rectangle()
				{ X = rX1b[i], Y = rY1b[i], Width = rX2b[i] - rX1b[i] + 1, Height = rY2b[i] - rY1b[i] + 1});

			// Gray lines along the bottom and right and white ones along the top and left give a
			// raised bevel; UniPen is set back to black because it also outlines later cells.
			UniPen.Color = Color.Gray;
			Table.DrawLine(UniPen, rX1b[i] + RectStep, rY2b[i] - RectStep, rX2b[i], rY2b[i] - RectStep);
			
			Table.DrawLine(UniPen, rX2b[i] - RectStep, rY1b[i] + RectStep, rX2b[i] - RectStep, rY2b[i]);
				
			UniPen.Color = Color.White;
			Table.DrawLine(UniPen, rX1b[i] + RectStep, rY1b[i] + RectStep, rX2b[i], rY1b[i] + RectStep);
			Table.DrawLine(UniPen, rX1b[i] + RectStep, rY1b[i] + RectStep, rX1b[i] + RectStep, rY2b[i]);
				

			UniPen.Color = Color.Black;
			
			Table.DrawString(((PenClass)Screen.Pen[i]).Name , ChanTextFont, TextColor , new Rectangle(rX1[i]+2, rY1[i] - 2 - ((Screen.MaxPenCount-Screen.Pen.Count)>>2), (rX2[i] - rX1[i] - 2), NameArea + 10));
			Table.DrawString(((PenClass)Screen.Pen[i]).RazmStr , ChanEizmFont, TextColor , new Rectangle(rX1[i]+2, rY2[i] - EizmArea -2-((Screen.MaxPenCount-Screen.Pen.Count)>>2), (rX2[i] - rX1[i] - 2), EizmArea + 10));


			// The inner area is narrowed to the band between the labels, so Work can fill and
			// write the value without touching them.
			rY1[i] += NameArea-((Screen.MaxPenCount-Screen.Pen.Count)>>2);
			rY2[i] -= EizmArea;


				if (Align == gAlign.AllScreen)
					if (Screen.Table.MaxMinEnable == 1)
					{
						// Hi and Lo rows show the pen's MaxVal and MinVal as fixed text; each
						// enabled band takes a further MMHLArea from the top and the bottom.
						Table.DrawString(("Hi:" + ((PenClass)Screen.Pen[i]).MaxVal.ToString()) , ChanMMHLFont, Color.Maroon , new Rectangle(rX1[i] + 4, rY1[i]-((Screen.MaxPenCount-Screen.Pen.Count)>>2), (rX2[i] - rX1[i] - 2), MMHLArea + 10));
						Table.DrawString(("Lo:" + ((PenClass)Screen.Pen[i]).MinVal.ToString()) , ChanMMHLFont, Color.MediumBlue , new Rectangle(rX1[i] + 4, rY2[i] - MMHLArea -2-((Screen.MaxPenCount-Screen.Pen.Count)>>2), (rX2[i] - rX1[i] - 2), MMHLArea + 10));
						rY1[i] += MMHLArea-((Screen.MaxPenCount-Screen.Pen.Count)>>2);
						rY2[i] -= MMHLArea;
					}
				if (Align == gAlign.AllScreen)
					if (Screen.Table.HiLoEnable == 1)
					{
						Table.DrawString("max:" , ChanMMHLFont, Color.Red , new Rectangle(rX1[i] + 4, rY1[i]-((Screen.MaxPenCount-Screen.Pen.Count)>>2), (rX2[i] - rX1[i] - 2), MMHLArea + 10));
						Table.DrawString("min:" , ChanMMHLFont, Color.Blue , new Rectangle(rX1[i] + 4, rY2[i] - MMHLArea -2-((Screen.MaxPenCount-Screen.Pen.Count)>>2), (rX2[i] - rX1[i] - 2), MMHLArea + 10));
						

						rY1[i] += MMHLArea-((Screen.MaxPenCount-Screen.Pen.Count)>>2);
						rY2[i] -= MMHLArea;
					}
			
			((PenClass)Screen.Pen[i]).tValue_new = true;
			((PenClass)Screen.Pen[i]).MinValue_new = true;
			((PenClass)Screen.Pen[i]).MaxValue_new = true;			
			((PenClass)Screen.Pen[i]).GMode_new = false;			
			((PenClass)Screen.Pen[i]).Razm_new = false;			
			((PenClass)Screen.Pen[i]).Name_new = false;			
			((PenClass)Screen.Pen[i]).UstLoSeted = false;
			((PenClass)Screen.Pen[i]).UstHiSeted = false;
		}

		/// <summary>
		/// Waits up to about 5 seconds (500 polls of 10 ms) for a running worker to stop and
		/// returns without showing if it does not stop; then it prepares state for a fresh first
		/// paint.
		/// </summary>
		public void Show(SELVETIX.Variables.ScreenClass Screen , int X, int Y, int Width, int Height, byte Mode)
		{


			int c = 0;
			if (Testthread != null)
				ThreadRunning = false;

			while(Testthread != null)
			{
				Thread.Sleep(10);
				c ++;
				if (c > 500)
					return;
			}

			


			this.Screen = Screen;
			lock (Screen.Pen.SyncRoot)
			{
				// RemoveAt(i--) keeps the index on the element that moved into the removed slot.
				for(int i = 0; i < Screen.Pen.Count;i++)
				{
					if (((SELVETIX.Variables.NamesClass) Screen.Pen[i]).Deleted)
						Screen.Pen.RemoveAt(i--);
				}
			}

			PaperColor = Color.Silver;
			// Cell background comes from ColorList indexed by the screen's PaperColor; the form
			// itself is Silver.
			BackRectColor = SELVETIX.Variables.Constants_Enums.ColorList[(int)Screen.Table.PaperColor];
			CantColor  = Color.Black;
		
			this.BackColor = PaperColor;

			this.Location = new Point(X,Y);
			this.ClientSize = new Size(Width,Height);
			this.UniPen = new PenVALMETRA(CantColor);

			Align = (gAlign)Mode;

			// For flags of 0 or 1 the key packs both into bits: none gives 0 and 25% per label
			// strip, one gives 1 or 2 and 21%, both give 3 and 17%, leaving room for the bands.
			if (Align == gAlign.AllScreen)
				switch (Screen.Table.MaxMinEnable << 1 | Screen.Table.HiLoEnable)
				{
					case 0 :
						ValNameH = 0.25F;
						ValEizmH = 0.25F;
						break;
					case 1:
					case 2:
						ValNameH = 0.21F;
						ValEizmH = 0.21F;
						break;
					case 3:
						ValNameH = 0.17F;
						ValEizmH = 0.17F;
						break;
				}
				else
					{
						ValNameH = 0.3F;
						ValEizmH = 0.3F;
					}

			// Drawing waits for the Paint raised by showing the form.
			FirstDraw = true;
			this.BringToFront();
			this.Show();

		}

		/// <summary>
		/// Waits up to about 10 seconds (200 polls of 50 ms) for the worker and returns false if it
		/// is still running; otherwise it releases the pen, fonts and graphics and hides the form.
		/// </summary>
		public bool End()
		{

			// Shown but not yet painted: returns true at once without hiding or disposing
			// anything.
			if (FirstDraw)
				return true;

			int c = 0;

			if (Testthread != null)
				ThreadRunning = false;
		
			while(Testthread != null)
			{
				Thread.Sleep(50);
				c ++;
				if (c > 200)
					return false;
			}

			if (UniPen != null)
			{
				UniPen.Dispose();
				UniPen = null;
			}

			if(ChanValFont!=null)
			{
				ChanValFont.Dispose();
				ChanValFont = null;
			}

			if(ChanTextFont!=null)
			{
				ChanTextFont.Dispose();
				ChanTextFont = null;
			}

			if(ChanEizmFont!=null)
			{
				ChanEizmFont.Dispose();
				ChanEizmFont = null;
			}

			if(ChanMMHLFont!=null)
			{
				ChanMMHLFont.Dispose();
				ChanMMHLFont = null;
			}

			if (Table != null)
			{
				Table.Dispose();
				Table = null;
			}
			this.Visible = false;
			return true;
		}
		/// <summary>
		/// Only the first Paint after Show does work here: it builds the graphics, lays out and
		/// draws the cells, and starts Work, which does all later drawing.
		/// </summary>
		private void Form_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (FirstDraw)
			{
				Table = GraphicsVALMETRA.FromControl(this);
				FirstPaint(Align);
				Testthread = new Thread(new ThreadStart(Work));
				ThreadRunning = true;
				Testthread.Start();
			}
		}
	}
}
