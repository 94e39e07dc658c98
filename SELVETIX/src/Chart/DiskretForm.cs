/*
 * Draws a scrolling strip chart of on/off signals in a borderless form, with one column per
 * discrete pen of a ScreenClass. Show stores the screen, drops deleted pens, picks colors, pen and
 * font objects and the orientation, and then shows the form. The first Paint event creates Graphik
 * and calls FirstPaint, which lays out the borders, grid, pen columns and labels and draws the
 * pens' current states. After that, callers drive the chart: PaperMoveDown or PaperMoveUp shift
 * the chart area by one pixel and keep grid lines and labels in step, while WorkAddVal and
 * DrawPenVal draw new pen states at the entry row through ReFreshDPen. The border fields, grid
 * counters and the shared UniPen and TFont objects are state common to all these methods; the
 * scrolling and pen-drawing methods lock on the form instance, and End releases the drawing
 * objects once the first paint has happened.
 */
using System.ComponentModel;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using System.Drawing;
using SELVETIX.Variables;
using DrawingVALMETRA;
using OpenNETCF.Drawing;

namespace Chart
{
    /// <summary>
    /// Every drawing member below writes through Graphik, which is assigned only in the first Paint
    /// event, so none of them may run before the form has been painted once. The lock(this) blocks
    /// nest (WorkAddVal calls DrawPenVal, which calls ReFreshDPen), which works because C# monitors
    /// are reentrant for the same thread.
    /// </summary>
    public class DiskretForm : Form
    {
        #region private constants

        /// <summary>
        /// Added into TPBorder in FirstPaint, together with the two extra frame pixels, the time
        /// scale area and the pen area.
        /// </summary>
        private const int RamkaWidth = 1;
        private const int PixPerMm = 4;			// 4 пикселя на 1мм
		/// <summary>
		/// Number of scroll pixels that must pass before the pen names are redrawn as labels,
		/// checked against DateTimePixCounter.
		/// </summary>
		private const int MinDateTimeStep = 200;
		private const int ValueRefreshReqestPeriod = 500; //период в мс, не более которого 

        #endregion
        /// <summary>
        /// Chart-area edges set by FirstPaint. In Vertical mode they are x (L/R) and y (TP/BP)
        /// pixel coordinates; in Horizontal mode the axes swap, so the L/R values run along the
        /// height and TPBorder is the right-hand x edge where new rows enter.
        /// </summary>
        private int LBorder;	// Положение рамки
        /// <summary>
        /// LPBorder and RPBorder are LBorder and RBorder moved inward by PerforateAreaWidth; grid
        /// lines and pen columns use these inner edges.
        /// </summary>
        private int LPBorder;
        private int RBorder;
        private int RPBorder;
        /// <summary>
        /// Entry edge of the chart: ReFreshDPen draws new states next to it and the pen indicator
        /// boxes sit just outside it.
        /// </summary>
        private int TPBorder;
        /// <summary>
        /// Opposite edge of the chart area; PaperMoveUp draws its grid lines next to it.
        /// </summary>
        private int BPBorder;
        /// <summary>
        /// PaperColor, GridColor and FontColor are looked up from Constants_Enums.ColorList in
        /// Show; PaperColor also serves as the erase color.
        /// </summary>
        private Color PaperColor;
        private Color GridColor;
        private Color CantColor;
        private Color FontColor;

        /// <summary>
        /// Set from the Mode byte in Show. It is passed as (int)Align to the Graphik line calls and
        /// used in offsets such as 1 - 2 * (int)Align, which gives +1 for Vertical and -1 for
        /// Horizontal.
        /// </summary>
        private gAlign Align;
  
        /// <summary>
        /// True from Show until the first Paint event has run FirstPaint; while it is true, End
        /// returns without releasing anything.
        /// </summary>
        public bool FirstDraw = false;
        
 		bool ThreadPMoveRunning = false;   
        bool ThreadSetPointRunning = false;
            
        private SELVETIX.Variables.ScreenClass Screen = null;

        /// <summary>
        /// Height in pixels of the strip holding the pen indicator boxes: 15 when Graphic.PenEnable
        /// is 1, otherwise 3 (set in Show).
        /// </summary>
        private int PenAreaHeight = 15;
        private int PerforateAreaWidth = 0;
        /// <summary>
        /// Space reserved for a time scale: 20 when Graphic.Scale is 1 or the screen has exactly
        /// one Pen, otherwise 0.
        /// </summary>
        private int TimeScaleArea = 20;
        /// <summary>
        /// Shared pen whose Color is changed before each use (frame, column boxes, pen states), so
        /// callers must set its color before drawing with it.
        /// </summary>
        private PenVALMETRA UniPen = null;
        private PenVALMETRA GridPen = null;
        /// <summary>
        /// Pen in the paper color, used to wipe a pen's column on the entry row before its new
        /// state is drawn.
        /// </summary>
        private PenVALMETRA ErasePen = null;
       /// <summary>
       /// Font shared by every label; its Angle is set to 270 or 0 just before each DrawString.
       /// </summary>
       private FontEx TFont = null;

        private GraphicsVALMETRA Graphik = null;
        /// <summary>
        /// Grid spacing in pixels, set in FirstPaint to Graphic.GridStep * 4. It has to be positive
        /// while the grid is enabled, because the grid loops and counters advance by it.
        /// </summary>
        private int GridStep = 10;
        /// <summary>
        /// Pixels scrolled since the last grid line at the entry edge (TPBorder), in the range 0 to
        /// GridStep - 1.
        /// </summary>
        private int GridYstartCoord = 0;
        /// <summary>
        /// Grid phase at the opposite edge (BPBorder). FirstPaint sets it to the gap between the
        /// last grid line and that edge, PaperMoveDown lowers it and PaperMoveUp raises it, so
        /// lines drawn there keep the same spacing.
        /// </summary>
        private int GridYstartCoord_ = 0;
        /// <summary>
        /// Pixels scrolled since the pen names were last drawn, compared with MinDateTimeStep.
        /// </summary>
        private int DateTimePixCounter = 0;

        public DiskretForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ClientSize = new System.Drawing.Size(570, 304);
           this.ControlBox = false;
            this.Location = new System.Drawing.Point(0, 40);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "GraphikForm";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.GraphikForm_Paint);
          
        }
        #endregion

        # region Drawing functions
        
        /// <summary>
        /// Scrolls the chart area one pixel with the grid enabled or not, then advances the grid
        /// counters. A grid line is drawn at TPBorder once every GridStep calls, and the pen names
        /// are redrawn only on such a line once at least MinDateTimeStep pixels have passed.
        /// </summary>
        public void PaperMoveDown()
        {
            string DPenName;
            int i;
            
            lock(this)
            {  
                
                DPenName= "";
                ThreadPMoveRunning = true;
                
                //----------------Сдвигаем графические области-------------------
                
                if (Align == gAlign.Vertical)
                {
                    // Copies the chart area onto itself offset by one pixel (y - 1 here, x + 1 in
                    // the Horizontal branch), freeing one row at the edge for new data.
                    Graphik.CopyGraphics(Graphik, LBorder, TPBorder, RBorder - LBorder +1, BPBorder - TPBorder, LBorder,TPBorder -1);
                       }
                else
                {
                     Graphik.CopyGraphics(Graphik, BPBorder + 1, LBorder, TPBorder - BPBorder, RBorder - LBorder + 1, BPBorder+2, LBorder);
   }
                //--------------------------------------------------------------
                
                //-------------Рисуем сетку-------------------------------------
                
                if (Screen.Graphic.GridEnable == 1)
                {
                    GridYstartCoord += 1;
                    DateTimePixCounter += 1;
                    // Example with GridStep 40 right after FirstPaint: the counter reaches 40 on
                    // the 40th call, a line is drawn at TPBorder and the counter restarts at 0.
                    if (GridYstartCoord >= GridStep)
                    {
                         Graphik.DrawLine(GridPen, LPBorder, TPBorder, RPBorder, TPBorder, (int)Align);
                        GridYstartCoord = 0;
                        //-----------Подпись под столбиками---------------------------
                        #region SubText
                        if (DateTimePixCounter >= MinDateTimeStep)	// По дате и времени
                        {
                            for (i = 0; i < Screen.DPen.Count; i++)
                            {
                                DPenName = ((DPenClass)Screen.DPen[i]).Name;

                                if (Align == gAlign.Vertical)
                                {
                                    // Vertical labels are rotated to 270 degrees and start at the
                                    // column's Xhi, just below TPBorder, in a 198 by 20 box.
                                    TFont.Angle = 270;
                                    Graphik.DrawString ( DPenName, TFont, FontColor, new Rectangle(((DPenClass)Screen.DPen[i]).Xhi, TPBorder + 2, 198, 20));
                                }
                                else
                                {
                                    TFont.Angle = 0;
                                    Graphik.DrawString ( DPenName, TFont, FontColor, new Rectangle(TPBorder -198, ((DPenClass)Screen.DPen[i]).Xhi, 196, 20));
                                }
                                // Restarting the count here means the next labels need another
                                // MinDateTimeStep pixels.
                                DateTimePixCounter = 0;
                            }
                        }
                        #endregion

                    }
                    // Moves the far-edge phase opposite to GridYstartCoord, wrapping from 0 to
                    // GridStep - 1, so that a later PaperMoveUp finds the grid lines where they
                    // are.
                    GridYstartCoord_ -= 1;
                    if (GridYstartCoord_ < 0)
                    {
                        GridYstartCoord_ = GridStep - 1;
                    }
                       
                }
                //--------------------------------------------------------------
                ThreadPMoveRunning = false;
            }
        }

        /// <summary>
        /// Reverse of PaperMoveDown: shifts the chart area one pixel the other way and runs the
        /// counters backwards. Grid lines are drawn at the BPBorder edge, and labels are drawn when
        /// DateTimePixCounter counts down to 0.
        /// </summary>
        public void PaperMoveUp()
        {
            string DPenName;
            int i;
            lock(this)
            {  
                
                DPenName = "";
                ThreadPMoveRunning = true;
              		
                //----------------Сдвигаем графические области-------------------
                
                if (Align == gAlign.Vertical)
                {
                    // Сдвигаем графическую область
                    Graphik.CopyGraphics(Graphik, LBorder, TPBorder, RBorder - LBorder + 1, BPBorder - TPBorder, LBorder, TPBorder + 1);
                }
                else
                {
                    // Horizontal copy: the same region as in PaperMoveDown with source and
                    // destination x swapped, so the shift is in the opposite direction.
                    Graphik.CopyGraphics(Graphik, BPBorder + 1, LBorder, TPBorder - BPBorder, RBorder - LBorder + 1, BPBorder, LBorder);
                }
                //--------------------------------------------------------------
              
                //-------------Рисуем сетку-------------------------------------
                if (Screen.Graphic.GridEnable == 1)
                {
                    // Runs the entry-edge grid phase backwards, wrapping from 0 to GridStep - 1.
                    GridYstartCoord -= 1;
                    DateTimePixCounter -= 1;
                    if (GridYstartCoord < 0)
                    {
                        GridYstartCoord = GridStep - 1;
                    }
                    // When the label counter underflows, it is reloaded with the smallest multiple
                    // of GridStep that is at least MinDateTimeStep, minus one, so labels stay on
                    // grid lines. Example: GridStep 40 gives 0, 40, ... 200 and then 199; GridStep
                    // 30 stops at 210 and gives 209.
                    if (DateTimePixCounter < 0)
                    {
                        DateTimePixCounter = 0;
                        while (DateTimePixCounter < MinDateTimeStep)
                        {
                            DateTimePixCounter += GridStep;
                        }
                        DateTimePixCounter -= 1;
                    }
                    // Labels are drawn when the counter reaches exactly 0, the point where
                    // PaperMoveDown had drawn them.
                    if (DateTimePixCounter == 0)
                    {
                        for (i = 0; i < Screen.DPen.Count; i++)
                        {
                            DPenName = ((DPenClass)Screen.DPen[i]).Name;
                            

                            if (Align == gAlign.Vertical)
                            {
                                TFont.Angle = 270;
                                Graphik.DrawString ( DPenName, TFont, FontColor, new Rectangle(((DPenClass)Screen.DPen[i]).Xhi, TPBorder + 2, 198, 20));
                            }
                            else
                            {
                                TFont.Angle = 0;
                                Graphik.DrawString ( DPenName, TFont, FontColor, new Rectangle(TPBorder - 198, ((DPenClass)Screen.DPen[i]).Xhi, 196, 20));
                            }
                            DateTimePixCounter = 0;
                        }
                    }
                    // Advances the far-edge phase; when it reaches GridStep, a line is drawn
                    // beside BPBorder (BPBorder - 1 for Vertical, BPBorder + 1 for Horizontal) and
                    // the phase restarts.
                    GridYstartCoord_ += 1;
                    if (GridYstartCoord_ >= GridStep)
                    {
                        Graphik.DrawLine(GridPen, LPBorder, BPBorder - 1 + 2 * (int)Align, RPBorder, BPBorder - 1 + 2 * (int)Align, (int)Align);
                        GridYstartCoord_ = 0;
                    }
                }
                //--------------------------------------------------------------
                ThreadPMoveRunning = false;
            }
        }

        /// <summary>
        /// Draws only pens whose source reports a new value (DrawPenVal with force off), and only
        /// when the parent device's TypeOfScreenData is 0; for any other value nothing is drawn.
        /// </summary>
        public void WorkAddVal()
        {
            int i;
            lock(this)
            {
                ThreadSetPointRunning = true;

                if (Screen.ParentDevice.TypeOfScreenData == 0)
                    for (i = 0; i < Screen.DPen.Count; i++)
                    {
                        DrawPenVal(i, false);
                    }
                ThreadSetPointRunning = false;
            } // lock
        } // WorkAddVal

        /// <summary>
        /// Chooses where pen i takes its on/off state, clears that source's new-value flag and
        /// draws the state at the entry row. When DrawPenAnywhere is true, the state is read and
        /// drawn even if no flag is set.
        /// </summary>
        public void DrawPenVal(int i, bool DrawPenAnywhere)
        {
            bool State, NewValue;
            DPenClass TmpDPen;

            lock (this)
            {
                // State defaults to off, and nothing is drawn unless some source sets NewValue.
                State = false;
                NewValue = false;

                TmpDPen = (DPenClass)Screen.DPen[i];

                // Source priority for a pen with a Pen object: Ust first, then Trend, then the
                // error state if TmpDPen.Error is set, else the Pen's own DiskrValue. Only one of
                // these is read.
                if (TmpDPen.Pen != null)
                {
                    if (TmpDPen.Ust != null)
                    {
                        if (TmpDPen.Ust.dEvent_new || DrawPenAnywhere)
                        {
                            TmpDPen.Ust.dEvent_new = false;
                            NewValue = true;
                            State = TmpDPen.Ust.Event;
                        }
                    }
                    else if (TmpDPen.Trend != null)
                    {
                        if (TmpDPen.Trend.Event_new || DrawPenAnywhere)
                        {
                            TmpDPen.Trend.Event_new = false;
                            NewValue = true;
                            State = TmpDPen.Trend.Event;
                        }
                    }
                    else if (TmpDPen.Error)
                    {
                        if (TmpDPen.Pen.Error_new || DrawPenAnywhere)
                        {
                            TmpDPen.Pen.Error_new = false;
                            NewValue = true;

                            // In error mode the pen is on while cError is above zero and off at
                            // zero or below.
                            if (TmpDPen.Pen.cError > 0)
                            {
                                State = true;
                            }
                            else
                                State = false;
                        }
                    }
                    else if (TmpDPen.Pen.DiskrValue_new || DrawPenAnywhere)
                    {
                        TmpDPen.Pen.DiskrValue_new = false;
                        NewValue = true;
                        State = TmpDPen.Pen.DiskrValue;
                    }
                }
                else if (TmpDPen.Channal != null)
                {
                    if (TmpDPen.Channal.DiskrValue_new || DrawPenAnywhere)
                    {
                        TmpDPen.Channal.DiskrValue_new = false;
                        NewValue = true;
                        State = TmpDPen.Channal.DiskrValue;
                    }
                }

                // Event is checked after the other sources and overrides their state whenever its
                // flag is set or drawing is forced. Both flags are cleared in that case, so the
                // earlier value is lost.
                if (TmpDPen.Event != null)
                {
                    if (TmpDPen.Event.Event_new || DrawPenAnywhere)
                    {
                        TmpDPen.Event.Event_new = false;
                        NewValue = true;
                        State = TmpDPen.Event.Event;
                    }
                }


                if (NewValue)
                    ReFreshDPen(TmpDPen, true, State);

            } // lock
        } // DrawPenVal

        /// <summary>
        /// Draws one pen state as a line across the pen's column, at the entry row when UpSide is
        /// true or at BPBorder otherwise. An on state runs from Xlo to Xhi; an off state is only a
        /// short stub from Xlo to Xlo - 2. With PenEnable it also fills the indicator box with the
        /// pen color when on or the paper color when off.
        /// </summary>
        public void ReFreshDPen(DPenClass TmpDPen, bool UpSide, bool State)
        {
            int l = 0;
            int Kt = -1;
            Color TmpColor = Color.White;
            int j;

            lock (this)
            {

                if (State)
                {
                    l = TmpDPen.Xhi;
                }
                else
                {
                    l = TmpDPen.Xlo - 2;
                }
                if (TmpDPen.Pen != null)
                {
                    // Color priority matches DrawPenVal: the Pen's wPen color, else FontColor for
                    // Channal pens, and an Event color overrides either.
                    UniPen.Color = TmpDPen.Pen.wPen.Color;
                }
                else if (TmpDPen.Channal != null)
                {
                    UniPen.Color = FontColor;
                }
                if (TmpDPen.Event != null)
                {
                    UniPen.Color = TmpDPen.Event.Ccolor;
                }

                j = 0;
                if (UpSide)
                {
                    // With Kt = -1 the entry row is TPBorder - 1 for Vertical and TPBorder + 1 for
                    // Horizontal, the pixel just inside the freed edge.
                    j = TPBorder + Kt * (1 + -2 * (int)Align);
                }
                else
                {
                    j = BPBorder;
                }
                // Erases the column on that row with the paper color first, so a switch from on to
                // off leaves no leftover bar. The end is Xhi + 1 for Vertical and Xhi - 1 for
                // Horizontal, where Xlo is greater than Xhi.
                Graphik.DrawLine(ErasePen, TmpDPen.Xlo + 1, j, TmpDPen.Xhi + 1 - 2 * (int)Align, j, (int)Align);
                Graphik.DrawLine(UniPen, TmpDPen.Xlo, j, l, j, (int)Align);

                if (Screen.Graphic.PenEnable == 1)
                {
                    if (UpSide)
                    {
                        // The on or off decision comes back from l: it equals Xhi only when State
                        // was true.
                        if (l == TmpDPen.Xhi)
                        {
                            TmpColor = UniPen.Color;
                        }
                        else
                        {
                            TmpColor = ErasePen.Color;
                        }
                        if (Align == gAlign.Vertical)
                        {
                            // Vertical indicator box, inside the frame FirstPaint drew above
                            // TPBorder: 3 pixels in from Xlo - 1 and PenAreaHeight - 7 high (8
                            // pixels with the default 15).
                            Graphik.FillRectangle(TmpColor, new Rectangle(TmpDPen.Xlo + 1,TPBorder - PenAreaHeight + 3, TmpDPen.Xhi - TmpDPen.Xlo - 3, PenAreaHeight - 7));
                        }
                        else
                        {
                            // Horizontal indicator box, to the right of TPBorder; here the column
                            // runs from Xhi up to Xlo.
                            Graphik.FillRectangle(TmpColor, new Rectangle(TPBorder + 5, TmpDPen.Xhi + 3, PenAreaHeight - 7, TmpDPen.Xlo - TmpDPen.Xhi - 4));
                        }
                    }
                }

            }// lock
        }// ReFreshDPen

        /// <summary>
        /// Draws a pen state on any given row y without erasing first; on spans Xlo - 1 to Xhi, off
        /// only Xlo - 1 to Xlo + 1. The color rules are the same as in ReFreshDPen.
        /// </summary>
        public void DrawDPen(DPenClass TmpDPen, int y, bool State)
        {
            int l = 0;
            lock (this)
            {
                if (State)
                {
                    l = TmpDPen.Xhi;
                }
                else
                {
                    l = TmpDPen.Xlo + 1;
                }
                if (TmpDPen.Pen != null)
                {
                    UniPen.Color = TmpDPen.Pen.wPen.Color;
                }
                else if (TmpDPen.Channal != null)
                {
                    UniPen.Color = FontColor;
                }
                if (TmpDPen.Event != null)
                {
                    UniPen.Color = TmpDPen.Event.Ccolor;
                }
                Graphik.DrawLine(UniPen, TmpDPen.Xlo - 1, y, l, y, (int)Align);
            }//lock
        }// DrawDPen

        #endregion
        #region Методы разовой отрисовки
        /// <summary>
        /// Lays out and paints the whole chart from scratch: a three-line frame, the chart borders
        /// for the orientation, the grid, each pen's column and indicator frame, the current pen
        /// states and the pen names. It also resets every grid and label counter, so scrolling
        /// restarts in phase with the lines drawn here.
        /// </summary>
        private void FirstPaint (gAlign mode)  // Перерисовка формы
        {
            int i;
            int j;
            float Shag;
            string DPenName;
            PenVALMETRA DPenPen = new PenVALMETRA(Color.Gray, 1);

            //-----------Рисуем рамку---------------
            //::::::::First
            Graphik.DrawRectangle(UniPen, this.ClientRectangle);
            //::::::::Second
            Graphik.DrawRectangle(DPenPen, 1, 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2);
            // The gray pen is local to this method and is disposed as soon as the middle frame
            // line is drawn.
            DPenPen.Dispose();
            DPenPen = null;
            //::::::::Third
            Graphik.DrawRectangle(UniPen, 2, 2, ClientRectangle.Width - 2 - 2, ClientRectangle.Height - 2 - 2);
            //----------------------------------------
            if (mode == gAlign.Vertical)
            {
                //:::::::::Bottom-Left
                LBorder = 3;
                // Example for the default 570x304 client with PenEnable 1 and TimeScaleArea 20:
                // LBorder 3, RBorder 566, TPBorder 1 + 2 + 20 + 15 = 38, BPBorder 300.
                LPBorder = LBorder + PerforateAreaWidth;
                //:::::::::Bottom-Right
                RBorder = this.ClientRectangle.Width - 1 - 3;
                RPBorder = RBorder - PerforateAreaWidth;
                //:::::::::Top-Right
                TPBorder = RamkaWidth + 2 + TimeScaleArea + PenAreaHeight;
                //:::::::::Top-Left
                BPBorder = this.ClientRectangle.Height - 1 - 3;
            }
            else
            {
                //:::::::::Bottom-Left
                LBorder = 3;
                // Horizontal layout on the same 570x304 client: columns run along the height from
                // 3 to 300, the entry edge TPBorder is 569 - 38 = 531, and BPBorder is 3.
                LPBorder = LBorder + PerforateAreaWidth;
                //:::::::::Bottom-Right
                RBorder = this.ClientRectangle.Height - 1 - 3;
                RPBorder = RBorder - PerforateAreaWidth;
                //:::::::::Top-Right
                TPBorder = ClientRectangle.Width - 1 - (RamkaWidth + 2 + TimeScaleArea + PenAreaHeight);
                //:::::::::Top-Left
                BPBorder = 3;
            }
            //-------------------------------------
            DateTimePixCounter = 0;
            // Graphic.GridStep is multiplied by 4 to get pixels.
            GridStep = Screen.Graphic.GridStep * 4;
            GridYstartCoord = 0;
            GridYstartCoord_ = 0;
            //-------------Рисуем сетку------------------------
            if (Screen.Graphic.GridEnable == 1)
            {
                //--------------горизонтальные линии------------------------
                if (mode == gAlign.Vertical)
                {
                    for (i = TPBorder; i < BPBorder; i = i + GridStep)
                    {
                        Graphik.DrawLine(GridPen, LPBorder, i, RPBorder, i, (int)mode);
                        // Ends as the gap from the last line to the far edge. Example: TPBorder
                        // 38, BPBorder 300 and GridStep 40 draw lines at 38 through 278, leaving
                        // 300 - 1 - 278 = 21.
                        GridYstartCoord_ = BPBorder - 1 - i;
                    }
                }
                else
                {
                    // The Horizontal grid runs from the right-hand TPBorder down toward BPBorder,
                    // so the loop counts down.
                    for (i = TPBorder; (i > BPBorder); i = i - GridStep)
                    {

                        Graphik.DrawLine(GridPen, LPBorder, i, RPBorder, i, (int)mode);
                        GridYstartCoord_ = i - BPBorder - 1;
                    }
                }
            }
            //---Рамки под столбики----------
            Shag = 0;
            if (Screen.DPen.Count > 0)
            {
                // The division is done in integers before being stored in Shag. Example: 563
                // pixels for 3 pens gives 187.
                Shag = (RPBorder - LPBorder) / Screen.DPen.Count;
            }
            for (j = 0; j < Screen.DPen.Count; j++)
            {
                UniPen.Color = Color.Black;

                // Vertical columns: Xlo = LPBorder + 4 + Shag * j and Xhi = LPBorder - 3 + Shag *
                // (j + 1). With Shag 187, column 0 spans 7 to 187 and column 1 spans 194 to 374.
                if (mode == gAlign.Vertical)
                {
                    ((DPenClass)Screen.DPen[j]).Xlo = (int)(LPBorder + 4 + Shag * j);
                    ((DPenClass)Screen.DPen[j]).Xhi = (int)(LPBorder - 3 + Shag * (j + 1));
                   
                    // The indicator frame sits above TPBorder, one pixel outside the column, and
                    // ReFreshDPen fills its inside.
                    if (Screen.Graphic.PenEnable == 1)
                    {
                        Graphik.DrawRectangle(UniPen, ((DPenClass)Screen.DPen[j]).Xlo - 1, TPBorder - PenAreaHeight + 1, ((DPenClass)Screen.DPen[j]).Xhi - ((DPenClass)Screen.DPen[j]).Xlo + 1, PenAreaHeight - 3);
                    }
                }
                else
                {
                    ((DPenClass)Screen.DPen[j]).Xhi = (int)(LPBorder + 3 + Shag * j);
                    ((DPenClass)Screen.DPen[j]).Xlo = (int)(LPBorder - 3 + Shag * (j + 1));
                    // Horizontal columns are reversed: with 297 pixels for 3 pens, Shag is 99 and
                    // column 0 has Xhi 6 and Xlo 99.
                    if (Screen.Graphic.PenEnable == 1)
                    {
                        Graphik.DrawRectangle(UniPen, TPBorder + 3, ((DPenClass)Screen.DPen[j]).Xhi + 1, PenAreaHeight -3, ((DPenClass)Screen.DPen[j]).Xlo - ((DPenClass)Screen.DPen[j]).Xhi);
                    }
                }

                ((DPenClass)Screen.DPen[j]).LastPoint = false;
                // Forced draw, so the pens show their present state right away whatever their
                // new-value flags are.
                DrawPenVal(j, true);
            } // for j

            //-----------Подпись под столбиками---------
            DPenName = "";
            for (j = 0; j < Screen.DPen.Count; j++)
            {
                DPenName = ((DPenClass)Screen.DPen[j]).Name;

                // Labels use the Align field; both callers pass Align as mode, so the two agree.
                if (Align == gAlign.Vertical)
                {
                    TFont.Angle = 270;
                    Graphik.DrawString ( DPenName, TFont, FontColor,new Rectangle(((DPenClass)Screen.DPen[j]).Xhi, TPBorder + 2, 198, 20));
                }
                else
                {
                    TFont.Angle = 0;
                    Graphik.DrawString ( DPenName, TFont, FontColor,new Rectangle(TPBorder - 198, ((DPenClass)Screen.DPen[j]).Xhi, 196, 20));
                }

            }
        } // FirstPaint
        /// <summary>
        /// Prepares the form for a screen and shows it; the chart itself is drawn later by the
        /// first Paint event. Mode 0 selects Vertical and 1 selects Horizontal. A screen with no
        /// discrete pens turns off its DiskrEnable flag and returns without showing the form.
        /// </summary>
        public void Show(SELVETIX.Variables.ScreenClass Screen, int X, int Y, int Width, int Height, byte Mode)
        {
            this.Screen = Screen;
            //----------------------------------------------

            if (Screen.DPen.Count == 0)
            {
                Screen.Graphic.Set_DiskrEnable(0);
                return;
            }
            //------------Исключаем удаленные перья----------
            lock (Screen.DPen.SyncRoot)
            {
                // Removes pens marked deleted while holding the list's SyncRoot; i-- makes the
                // loop check the element that moved into the freed index.
                for (int i = 0; i < Screen.DPen.Count; i++)
                {
                    if (((DPenClass)Screen.DPen[i]).deleted())
                    {
                        Screen.DPen.RemoveAt(i--);    // Удаление отдельной записи
                    }
                }
            }
            //--------------------------------------------

            PaperColor = SELVETIX.Variables.Constants_Enums.ColorList[(int)Screen.Graphic.PaperColor];
            // Colors come from the screen settings by index into ColorList; CantColor is always
            // black.
            GridColor = SELVETIX.Variables.Constants_Enums.ColorList[(int)Screen.Graphic.GridColor];
            FontColor = SELVETIX.Variables.Constants_Enums.ColorList[(int)Screen.Graphic.FontColor];
            CantColor = Color.Black;
            this.BackColor = PaperColor;
            this.Location = new System.Drawing.Point(X, Y);
            this.ClientSize = new System.Drawing.Size(Width, Height);
          // Note this tests Screen.Pen, not Screen.DPen.
          if (Screen.Graphic.Scale == 1 || Screen.Pen.Count == 1)
            {
                TimeScaleArea = 20;
            }
            else
            {
                TimeScaleArea = 0;
            }
            if (Screen.Graphic.PenEnable == 1)
            {
                PenAreaHeight = 15;
            }
            else
            {
                PenAreaHeight = 3;
            }

            // For TypeOfScreenData 0 the frame pen is CantColor (black); for other values it is
            // red, matching the color ReDraw restores.
            if (Screen.ParentDevice.TypeOfScreenData == 0)
            {
                UniPen = new PenVALMETRA(CantColor);
            }
            else
            {
                UniPen = new PenVALMETRA(Color.Red);
            }
            GridPen = new PenVALMETRA(GridColor);
            // These drawing objects are created on every call to Show and released in End.
            ErasePen = new PenVALMETRA(PaperColor);
            TFont = new FontEx("GenericSansSerif", 8, FontStyle.Regular);

            Align = (gAlign)Mode;

            // Makes the next Paint event run FirstPaint; this.Show() then displays the form, which
            // leads to that paint.
            FirstDraw = true;
            this.BringToFront();
            this.Show();
        }

        /// <summary>
        /// Releases the pens, font and Graphik and hides the form, unless the first paint has not
        /// happened yet, in which case nothing is released or hidden. It returns true in both
        /// cases.
        /// </summary>
        public bool End()
        {

            lock (this)
            {
                if (FirstDraw)
                {
                    return true;
                }
                else
                {
                    if (UniPen != null)
                    {
                        UniPen.Dispose();
                        UniPen = null;
                    }
                    if (GridPen != null)
                    {
                        GridPen.Dispose();
                        GridPen = null;
                    }
                    if (ErasePen != null)
                    {
                        ErasePen.Dispose();
                        ErasePen = null;
                    }
                    if (TFont != null)
                    {
                        TFont.Dispose();
                        TFont = null;
                    }
                    if (Graphik != null)
                    {
                        Graphik.Dispose();
                        Graphik = null;
                    }
                    this.Visible = false;
                }
                return true;              
            }
        }
        #endregion
        #region ReDraw
        /// <summary>
        /// Repaints the whole chart on demand: clears the client area to the back color, restores
        /// the frame color that FirstPaint and the pen drawing leave changed, then runs FirstPaint
        /// again. It needs Graphik, so it can only run after the first paint.
        /// </summary>
        public void ReDraw()
        {
            this.Refresh();
            Graphik.FillRectangle(BackColor, ClientRectangle);
            if (Screen.ParentDevice.TypeOfScreenData == 0)
            {
                UniPen.Color = CantColor;
            }
            else
            {
                UniPen.Color = Color.Red;
            }
            //Графические процедуры вывода
            FirstPaint(Align);
        }
        #endregion

        /// <summary>
        /// Only the first Paint after Show does anything: it creates Graphik for this form, draws
        /// the full chart, clears FirstDraw and sets Graphic.OkReady. Later Paint events leave the
        /// drawing as it is.
        /// </summary>
        private void GraphikForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (FirstDraw)
            {
                Graphik = GraphicsVALMETRA.FromControl(this);
                FirstPaint(Align);
                FirstDraw = false;
                Screen.Graphic.OkReady = true;
            }
        }

        /// <summary>
        /// Stored in a byte; the numeric values 0 and 1 are used directly in coordinate offsets as
        /// well as being passed to the drawing calls.
        /// </summary>
        private enum gAlign : byte
        {
            Vertical = 0,
            Horizontal = 1,
        }
    }
}
