/*
 * Draws a paper-chart recorder tape on a borderless form and keeps it moving. FirstPaint lays out
 * the frame, perforation strips, value grid, scale labels and setpoint marks. After that the tape
 * runs in one of two modes, chosen by Screen.ParentDevice.TypeOfScreenData. With 0, one timer
 * calls WorkPaperMove to shift the tape one pixel per Pspeed period, and a second timer calls
 * WorkAddVal every 500 ms to plot current pen values at the top row; otherwise ArhViewWork polls
 * WorkPaperMove every 50 ms to scroll archived data forward or back while UpBtn or DownBtn is set.
 * In both modes RedrawWork fills the visible tape from the database through ReDrawScreen, most
 * drawing steps run under lock(this), and StopThreads shuts the workers down before Show, ReDraw
 * and End touch the shared state.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

namespace Chart
{
    /// <summary>
    /// All drawing state lives in instance fields that the paint handler, two System.Threading
    /// timers and two worker threads read and write. Coordinates are client pixels; "top" means the
    /// tape end where new data appears (TPBorder) and "bottom" the opposite end (BPBorder),
    /// whichever screen axis the orientation maps them to.
    /// </summary>
    public class GraphikForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Its numeric value is used in arithmetic. 1 - 2*(int)Align is +1 for Vertical and -1 for
        /// Horizontal, the sign of a step from TPBorder toward BPBorder. Terms such as 1 +
        /// -3*(int)Align pick per-orientation pixel offsets (1 when Vertical, -2 when Horizontal).
        /// </summary>
        private enum gAlign : byte { Vertical = 0, Horizontal = 1 }; 

        const string WaitString = "Пожалуйста подождите...";
        const string WaitString1 = "Идёт восстановление экрана из архива";
        const string ErrPointerString = "Ошибка установки указателя в архиве";
        const string ErrGetIDDataString = "Ошибка получения данных из архива";

        #region Const
        const int RamkaWidth = 1;
        /// <summary>
        /// Tape geometry is in pixels at four per millimetre: the GridStep setting is multiplied by
        /// this, and the real-time ArhPos bump stops at 200 mm (800 px).
        /// </summary>
        const int PixPerMm = 4;
        const int PerfHeight = 10;
        const int PerfWidth = 15;
        /// <summary>
        /// 100 px between perforation holes. StopThreads also uses this value as a 100 ms sleep and
        /// as its retry cap, so each wait there gives up after about ten seconds.
        /// </summary>
        const int PerfStep = PixPerMm * 25;
        /// <summary>
        /// Used only to place the start time of the backward archive scroll: dt is DTBotBorder plus
        /// 7 pixels' worth of time, matching the literal 7-pixel bottom margin that DrawPenVal(int,
        /// int) keeps.
        /// </summary>
        const int BotLineWidth = 7;
        /// <summary>
        /// Minimum distance in pixels between time/date labels. The label interval is the smallest
        /// multiple of the grid step that reaches it: a 20 px grid gives 60 px, a 16 px grid gives
        /// 64 px.
        /// </summary>
        const int MinDateTimeStep = 60;
        /// <summary>
        /// Period in ms of the timer that calls WorkAddVal.
        /// </summary>
        const int ValueRefreshReqestPeriod = 500;
        /// <summary>
        /// Only its negation is used, as the "unset" marker for the per-step val1/val2 range in
        /// WorkPaperMove and ReDrawScreen.
        /// </summary>
        const double NoVals = 8104;
        #endregion

        #region Variables
        /// <summary>
        /// Across-tape limits set by FirstPaint: LBorder/RBorder are the inner edge of the frame,
        /// LPBorder/RPBorder the value area between the two perforation strips. In Vertical mode
        /// TPBorder &lt; BPBorder along Y; in Horizontal mode the across axis is taken from the
        /// client height, TPBorder lies near the right edge and BPBorder is 3, so TPBorder &gt;
        /// BPBorder.
        /// </summary>
        int LBorder;
        int LPBorder;
        int RBorder;
        int RPBorder;
        int TPBorder;
        int BPBorder;
        /// <summary>
        /// Milliseconds of time per pixel of tape, indexed by Screen.Graphic.PaperSpeed; the same
        /// value is the period of the timer that calls WorkPaperMove. Index 0 is 90 s per pixel,
        /// index 9 is 62 ms.
        /// </summary>
        int[] Pspeed = { 90000, 45000, 15000, 7500, 3750, 1500, 750, 250, 125, 62 };

        Color PaperColor, GridColor, CantColor, PerfColor, FontColor;
        
        gAlign Align;
        /// <summary>
        /// Set by Show so the next Paint event builds the graphics context, runs FirstPaint and
        /// starts the workers; cleared once that is done. End returns at once while it is still
        /// set.
        /// </summary>
        public bool FirstDraw = false;

        /// <summary>
        /// Busy flag for the WorkPaperMove body. StopThreads polls it after disposing the timer, so
        /// teardown waits for a step that is in progress.
        /// </summary>
        bool ThreadPMoveRunning = false;
        /// <summary>
        /// Same role for WorkAddVal and SetPointThread.
        /// </summary>
        bool ThreadSetPointRunning = false;
        /// <summary>
        /// Cooperative cancel for RedrawWork/ReDrawScreen. It is set true just before RedrawThread
        /// starts and cleared by StopThreads; the redraw loops test it between database calls and
        /// between samples.
        /// </summary>
        bool ThreadRunning = false;
        /// <summary>
        /// Raised at the end of a completed ReDrawScreen. The next archive-mode WorkPaperMove then
        /// makes six forward steps, even though UpBtn is not pressed and RedrawThread may not yet
        /// be null, and clears the flag.
        /// </summary>
        bool LitleMoveAfterShowArh = false;

        /// <summary>
        /// The screen being shown: pens, discrete pens, graphic settings and the parent device with
        /// its database and clock. It is assigned only in Show, and FirstPaint and the workers read
        /// it without a null check.
        /// </summary>
        SELVETIX.Variables.ScreenClass Screen = null;

        int PenAreaHeight = PerfWidth;                      //область отображения значения аналогового Пера 
        int PerforateAreaWidth = 25;                        //область перфорации
        int TimeScaleArea = 20;                             //область отображения значений шкалы
 
        // brushes, pens
        DrawingVALMETRA.PenVALMETRA UniPen = null;                    //кисть для рамки; цвет - красный или чёрный
        /// <summary>
        /// GridPen draws 1 px grid lines; FirstPaint widens it to 3 px for the edges of the value
        /// area and scale strip.
        /// </summary>
        DrawingVALMETRA.PenVALMETRA GridPen = null;
        DrawingVALMETRA.PenVALMETRA PerfPen = null;
        /// <summary>
        /// ErasePen has the paper colour; DrawPenVal uses it to wipe a pen head at its old
        /// position.
        /// </summary>
        DrawingVALMETRA.PenVALMETRA ErasePen = null;
        /// <summary>
        /// UstPen is 2 px wide and is recoloured before every setpoint mark.
        /// </summary>
        DrawingVALMETRA.PenVALMETRA UstPen = null;

        // fonts
        OpenNETCF.Drawing.FontEx TFont = null;
        OpenNETCF.Drawing.FontEx ChanValFont = null;


        // graphic contexts
        DrawingVALMETRA.GraphicsVALMETRA Graphik = null;

        // main events times and variables
        int GridStep = PerfHeight;
        /// <summary>
        /// Value mapped to LPBorder (RPBorder in Horizontal mode). With a common scale (Scale 1) it
        /// is the lowest MinVal of all pens. With per-pen scale (Scale 0) each conversion first
        /// overwrites it with that pen's MinVal, so it must be reassigned before every
        /// value-to-pixel step.
        /// </summary>
        double MinValScale = 0;
        /// <summary>
        /// Positions of the interior value grid columns, kept as doubles and rounded at each draw.
        /// </summary>
        ArrayList GridXcoord = new ArrayList();
        /// <summary>
        /// Grid phase counters in pixels. GridYstartCoord counts rows since the last grid line
        /// written at the top end, GridYstartCoord_ the same at the bottom end. Each move counts
        /// one up and the other down, so scrolling back continues the existing pattern.
        /// </summary>
        int GridYstartCoord = 0;
        int GridYstartCoord_ = 0;
        /// <summary>
        /// Same scheme for time/date labels: pixels since the last label at the top end and at the
        /// bottom end.
        /// </summary>
        int DateTimePixCounter = 0;
        int DateTimePixCounter_ = 0;
        /// <summary>
        /// Label interval in pixels for the bottom end, computed in FirstPaint as the first
        /// multiple of GridStep not below MinDateTimeStep.
        /// </summary>
        int DateTimeStep_ = 0;
        /// <summary>
        /// Perforation phase at the top end: PerfPeriod counts rows since the last hole ended,
        /// PerfLength counts rows of the hole being drawn.
        /// </summary>
        int PerfPeriod = 0;
        int PerfLength = 0;
        /// <summary>
        /// The same pair for the bottom end, used when scrolling back.
        /// </summary>
        int PerfPeriod_ = 0;
        int PerfLength_ = 0;
        /// <summary>
        /// Offset that centres a 15 px hole in its 25 px strip: (25 - 15) &gt;&gt; 1 = 5.
        /// </summary>
        int PerfOffset = 0;

        DateTime DTUpBorder = global::Menu.Time.GetDateTime();      //время самой верхней границы экрана
        DateTime DTBotBorder = global::Menu.Time.GetDateTime();     //время самой нижней границы экрана
        TimeSpan Time_OnPix = TimeSpan.FromMilliseconds(0); //время соответствующее одному пикселу
        /// <summary>
        /// Time covered by the whole plot length. In Vertical mode it is (BPBorder - TPBorder - 2)
        /// pixels times the speed, e.g. (300 - 38 - 2) = 260 px at 250 ms gives 65 s.
        /// </summary>
        TimeSpan Time_OnScreen = TimeSpan.FromMilliseconds(0);
        /// <summary>
        /// Row offset from TPBorder at which ReDrawScreen writes. In real-time mode WorkPaperMove
        /// also raises it on each shift up to 800, so rows being filled by ReDrawScreen follow the
        /// tape as it moves.
        /// </summary>
        int ArhPos = 0;
        /// <summary>
        /// True until the first WorkAddVal pass completes. While it is set, WorkPaperMove does
        /// nothing and RedrawWork waits, so the first live points are placed before the tape moves.
        /// </summary>
        bool FirstLine = true;
        /// <summary>
        /// Continuation flags for archive scrolling. While UpMoveFlag (or DownMoveFlag) is false,
        /// the next step re-seeks every pen's database index to the current edge time; after one
        /// step it is set, and later steps fetch a new block only when the cached one is used up.
        /// Switching direction or releasing both buttons clears them.
        /// </summary>
        bool UpMoveFlag = false;
        bool DownMoveFlag = false;
        
        // new timers and thread vars
        Thread ArhViewThread = null;
        /// <summary>
        /// A timer, not a thread: it calls WorkPaperMove every Pspeed[PaperSpeed] ms in real-time
        /// mode, and WorkAddVal changes its period when the speed setting changes.
        /// </summary>
        System.Threading.Timer PMoveThread = null;
        /// <summary>
        /// Timer calling WorkAddVal every ValueRefreshReqestPeriod ms in real-time mode.
        /// </summary>
        System.Threading.Timer SetPointThread = null;
        /// <summary>
        /// Thread running RedrawWork, which sets this field to null itself on exit. StopThreads
        /// waits for that, and WorkPaperMove checks it before archive scrolling.
        /// </summary>
        Thread RedrawThread = null;
        bool ArhViewWorkRun = false;                        //работает ли поток 
        #endregion

        #region Constructor, MyDispose and InitialazeComponent
        /// <summary>
        /// Only the window is set up here; pens, fonts, layout and the Screen reference come with
        /// Show and the first Paint.
        /// </summary>
        public GraphikForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pens, fonts and the graphics context are released by End, not here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Size and location are placeholders that Show overwrites. The Paint handler hooked here
        /// is where the first layout and worker start happen.
        /// </summary>
        private void InitializeComponent()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ClientSize = new Size(570, 304);
            this.ControlBox = false;
            this.Location = new Point(0, 40);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "GraphikForm";
            this.Paint += new PaintEventHandler(GraphikForm_Paint);

        }
        #endregion

        #region PaperMove
        /// <summary>
        /// Advances the tape one pixel toward BPBorder and brings the top row up to date. It moves
        /// the time window, draws a grid line and time/date labels at TPBorder when their counters
        /// say so, and draws perforation rows. In real-time mode it also plots each GMode 1 pen at
        /// the new row. RealTime true takes the window end from the device clock; false adds one
        /// Time_OnPix, which the forward archive scroll uses.
        /// </summary>
        private void PaperMoveDown(bool RealTime)
        {
            if (Align == gAlign.Vertical)
            {
                // Copies the plot block one pixel toward BPBorder, so every earlier row moves one
                // step down the tape.
                Graphik.CopyGraphics(Graphik, LBorder, TPBorder, RBorder - LBorder + 1, BPBorder - TPBorder -1 , 
                                              LBorder, TPBorder - 1);
            }
            else
            {
                // Same shift along X for Horizontal mode, where BPBorder is the low-X end of the
                // tape.
                Graphik.CopyGraphics(Graphik, BPBorder+1, LBorder,
                                               TPBorder - BPBorder, RBorder - LBorder + 1, 
                                               BPBorder + 2 ,LBorder );
            }

            //
            // загружаем время
            //
            if (!RealTime)
            {
                // Archive stepping keeps the window exact: one pixel of tape equals one
                // Time_OnPix.
                DTUpBorder = DTUpBorder.Add(Time_OnPix);
            }
            else
            {
                // Real-time stepping takes the device clock, so the window end is the device time
                // at this tick whether or not ticks arrived on schedule.
                DTUpBorder = Screen.ParentDevice.Now_Time;
            }

            // Here the bottom end is recomputed from the top, keeping the window Time_OnScreen
            // long.
            DTBotBorder = DTUpBorder.Subtract(Time_OnScreen);


            if (Screen.Graphic.GridEnable == 1)
            {
                // Every shifted pixel advances both top-end counters.
                GridYstartCoord++;
                DateTimePixCounter++;

                // A line is written at TPBorder every GridStep pixels; with a 5 mm grid setting
                // (20 px) that is on shifts 20, 40, 60 and so on.
                if (GridYstartCoord >= GridStep)
                {
                    Graphik.DrawLine(GridPen, LPBorder, TPBorder, RPBorder, TPBorder, (int)Align);
                    GridYstartCoord = 0;

                    // Labels go only on grid lines, on the first line at least MinDateTimeStep
                    // pixels after the previous label. With a 20 px grid the counter reads 20, 40,
                    // 60 at successive lines, so every third line gets a label.
                    if (DateTimePixCounter >= MinDateTimeStep)
                    {
                        if (Screen.Graphic.TimeEnable == 1)
                        {
                            if (Align == gAlign.Vertical)
                            { 
                                TFont.Angle = 0;
                                // The label shows the top-edge time with the invariant long-time
                                // pattern "T" (HH:mm:ss).
                                Graphik.DrawString( DTUpBorder.ToString("T", DateTimeFormatInfo.InvariantInfo),
                                                    TFont, FontColor, new Rectangle(LPBorder + 1 * PixPerMm, TPBorder + 2, PerfStep, 20));
                            }
                            else
                            {
                                // Horizontal layout rotates the font to 270 degrees and swaps the
                                // rectangle's axes, putting the label at the TPBorder column.
                                TFont.Angle = 270;
                                Graphik.DrawString(DTUpBorder.ToString("T", DateTimeFormatInfo.InvariantInfo),
                                              TFont, FontColor, new Rectangle(TPBorder - 2, LPBorder + 1 * PixPerMm, PerfStep, 20));
                            }
                        }

                        if (Screen.Graphic.DateEnable == 1)
                        {
                            if (Align == gAlign.Vertical)
                            { 
                                TFont.Angle = 0;
                                // Date label placed 65 px in from RPBorder.
                                Graphik.DrawString( DTUpBorder.ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo),
                                                    TFont, FontColor, new Rectangle (RPBorder - 65, TPBorder + 2, PerfStep, 20));
                            }
                            else
                            {
                                TFont.Angle = 270;
                                Graphik.DrawString( DTUpBorder.ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo),
                                                    TFont, FontColor, new Rectangle (TPBorder - 2, RPBorder - 65, PerfStep, 20));
                            }
                        }
                       
                        // Reset whenever a label position is reached, even if time and date are
                        // both disabled, so label spacing stays tied to the grid.
                        DateTimePixCounter = 0;
                    }
                }

                // The bottom-end counters run down as content moves away from BPBorder, wrapping
                // to GridStep - 1 and DateTimeStep_ - 1, so PaperMoveUp resumes from the right
                // phase if the user scrolls back.
                GridYstartCoord_--;
                DateTimePixCounter_--;
    
                if (GridYstartCoord_ < 0)
                {
                    GridYstartCoord_ = GridStep - 1;
                }

                if (DateTimePixCounter_ < 0)
                { 
                    DateTimePixCounter_ = DateTimeStep_ - 1;
                }

            }

            if (Screen.Graphic.PerfEnable == 1)
            {
                PerfPeriod++;

                // PerfPeriod reaches PerfStep (100) after 100 shifts. Holes are then drawn one row
                // per shift for PerfHeight (10) rows, and on the tenth row both counters reset.
                // Rows at PerfPeriod 1..99 carry no hole, so the cycle is 109 shifts, matching the
                // 109 px hole spacing FirstPaint lays out.
                if (PerfPeriod >= PerfStep)
                {
                    // Each hole row is PerfWidth (15 px) wide and is drawn in both strips: from
                    // LBorder + PerfOffset on the left and from RPBorder + 1 + PerfOffset on the
                    // right.
                    Graphik.DrawLine(PerfPen, LBorder + PerfOffset, TPBorder, LBorder + PerfOffset + PerfWidth, TPBorder, (int)Align);
                    Graphik.DrawLine(PerfPen, RPBorder + 1 + PerfOffset, TPBorder, RPBorder + 1 + PerfOffset + PerfWidth, TPBorder, (int)Align);

                    PerfLength++;
                    if (PerfLength >= PerfHeight)
                    {
                        PerfLength = 0;
                        PerfPeriod = 0;
                    }
                }
                
                // Bottom-end mirror: PerfPeriod_ counts down 108..0 (109 shifts), and PerfLength_
                // winds the remaining hole rows down to zero, ready for PaperMoveUp.
                PerfPeriod_--;

                if (PerfLength_ > 0)
                {
                    PerfLength_--;
                }

                if (PerfPeriod_ < 0)
                {
                    PerfPeriod_ = 108;
                    PerfLength_ = PerfHeight - 1;
                }

            }


            //
            // Рисуем значения
            //
            if (RealTime)
            {
                // Only in real-time mode; the archive scroll plots its own samples in
                // WorkPaperMove. DrawPenVal(i, false) redraws a pen head only if the pen moved or
                // on the first pass.
                for( int i = 0; i < Screen.Pen.Count; i++ )
                {
                    if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).GMode == 1)
                    {
                        DrawPenVal(i, false);
                    }
                }
            }

            //
            // Рисуем флажки ДП
            //
            if( Screen.Graphic.DiskrEnable == 1)
            {
                // DiskretF.PaperMoveDown is called once per step of this tape.
                SELVETIX.MainForm.MForm.DiskretF.PaperMoveDown();
            }

        }

        /// <summary>
        /// Inverse of PaperMoveDown, used by the backward archive scroll. It shifts the plot one
        /// pixel toward TPBorder and moves both window ends back by one Time_OnPix. It then writes
        /// the grid line, labels and perforation at the BPBorder end from the bottom-end counters,
        /// while rewinding the top-end counters.
        /// </summary>
        private void PaperMoveUp()
        {
            if (Align == gAlign.Vertical)
            {
                // Copies the plot block one pixel toward TPBorder.
                Graphik.CopyGraphics(Graphik, LBorder, TPBorder, RBorder - LBorder + 1, BPBorder - TPBorder - 1,
                                              LBorder, TPBorder + 1);
            }
            else
            {
                Graphik.CopyGraphics(Graphik, BPBorder + 1, LBorder,
                                               TPBorder - BPBorder, RBorder - LBorder + 1,
                                               BPBorder, LBorder);
            }

            //
            // загружаем время
            // 
            DTUpBorder = DTUpBorder.Subtract(Time_OnPix);
            // Both ends move by the same step here, unlike PaperMoveDown where the bottom is
            // recomputed from the top.
            DTBotBorder = DTBotBorder.Subtract(Time_OnPix);

            if (Screen.Graphic.GridEnable == 1)
            {
                // Top-end counters run backward, GridYstartCoord wrapping to GridStep - 1.
                GridYstartCoord--;
                DateTimePixCounter--;

                if (GridYstartCoord < 0)
                {
                    GridYstartCoord = GridStep - 1;
                }

                // On underflow the label counter restarts at one less than the first multiple of
                // GridStep reaching MinDateTimeStep, that is DateTimeStep_ - 1 (59 for a 20 px
                // grid).
                if (DateTimePixCounter < 0)
                {
                    DateTimePixCounter = 0;
                    while (DateTimePixCounter < MinDateTimeStep)
                    {
                        DateTimePixCounter += GridStep;
                    }
                    DateTimePixCounter--;

                } 

                GridYstartCoord_++;
                if (GridYstartCoord_ >= GridStep)
                {
                    // Bottom grid line every GridStep pixels, at BPBorder - 2 in Vertical mode and
                    // BPBorder + 1 in Horizontal mode, from -2 + 3*(int)Align.
                    Graphik.DrawLine(GridPen, LPBorder, BPBorder - 2 + 3 * (int)Align, RPBorder, BPBorder - 2 + 3 * (int)Align, (int)Align);
                    GridYstartCoord_ = 0;
                }

                // A bottom label every DateTimeStep_ pixels.
                DateTimePixCounter_++;
                if (DateTimePixCounter_ >= DateTimeStep_)
                {
                    DateTimePixCounter_ = 0;

                    if (Screen.Graphic.TimeEnable == 1)
                    {
                        if (Align == gAlign.Vertical)
                        { 
                            TFont.Angle = 0;
                            // The label rectangle sits 16 px above BPBorder, so the printed time
                            // is DTBotBorder plus 16 pixels' worth: at 250 ms per pixel, 4 s later
                            // than the bottom-edge time.
                            Graphik.DrawString( DTBotBorder.AddMilliseconds(16 * Pspeed[Screen.Graphic.PaperSpeed]).ToString("T", DateTimeFormatInfo.InvariantInfo),
                                                TFont, FontColor, new Rectangle(LPBorder + PixPerMm, BPBorder - 16, PerfStep, 20));
                        }
                        else
                        {
                            TFont.Angle = 270;
                            // Horizontal mode offsets the label by PerfWidth (15 px) instead, and
                            // the added time matches that offset.
                            Graphik.DrawString( DTBotBorder.AddMilliseconds(PerfWidth * Pspeed[Screen.Graphic.PaperSpeed]).ToString("T", DateTimeFormatInfo.InvariantInfo),
                                                TFont, FontColor, new Rectangle(BPBorder + PerfWidth, LPBorder + 1 * PixPerMm, PerfStep, 20));
                        }
                    }

                    if (Screen.Graphic.DateEnable == 1)
                    {
                        if (Align == gAlign.Vertical)
                        {
                            TFont.Angle = 0;
                            Graphik.DrawString( DTBotBorder.AddMilliseconds(16 * Pspeed[Screen.Graphic.PaperSpeed]).ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo),
                                                TFont, FontColor, new Rectangle(RPBorder - 65, BPBorder - 16, PerfStep, 20));
                        }
                        else
                        {
                            TFont.Angle = 270;
                            Graphik.DrawString( DTBotBorder.AddMilliseconds(PerfWidth * Pspeed[Screen.Graphic.PaperSpeed]).ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo),
                                                TFont, FontColor, new Rectangle(BPBorder + PerfWidth, RPBorder - 65, PerfStep, 20));
                        }
                    }
  
                }

            }

            if (Screen.Graphic.PerfEnable == 1)
            {
                // Top-end perforation rewinds: PerfPeriod counts down 108..0 and PerfLength drains
                // the current hole; on underflow a new 109-row cycle begins.
                PerfPeriod--;

                if (PerfLength > 0)
                {
                    PerfLength--;
                }

                if (PerfPeriod < 0)
                {
                    PerfPeriod = 108;
                    PerfLength = PerfHeight - 1;
                }

                PerfPeriod_ ++;

                if (PerfPeriod_ >= PerfStep)
                {
                    // Bottom-end holes are drawn 2 px inside BPBorder (BPBorder - 2 Vertical,
                    // BPBorder + 2 Horizontal), on the same 100-then-10-row cycle PaperMoveDown
                    // uses at the top.
                    Graphik.DrawLine(PerfPen, LBorder + PerfOffset, BPBorder - 2 * (1 - 2 * (int)Align), LBorder + PerfOffset + PerfWidth, BPBorder - 2 * (1 - 2 * (int)Align), (int)Align);
                    Graphik.DrawLine(PerfPen, RPBorder + 1 + PerfOffset, BPBorder - 2 * (1 - 2 * (int)Align), RPBorder + 1 + PerfOffset + PerfWidth, BPBorder - 2 * (1 - 2 * (int)Align), (int)Align);

                    PerfLength_++;
                    if (PerfLength_ >= PerfHeight)
                    {
                        PerfLength_ = 0;
                        PerfPeriod_ = 0;
                    }
                }
            }

            //
            // Рисуем флажки ДП
            //
            if (Screen.Graphic.DiskrEnable == 1)
            {
                // DiskretF.PaperMoveUp is called once per backward step.
                SELVETIX.MainForm.MForm.DiskretF.PaperMoveUp();
            }
        }

        /// <summary>
        /// Body of the archive-mode thread. Every 50 ms it runs one WorkPaperMove, which acts only
        /// if a scroll button or the post-redraw nudge is pending. StopThreads ends it by clearing
        /// ArhViewWorkRun and then waits for the thread to null ArhViewThread.
        /// </summary>
        private void ArhViewWork()
        {
            ArhViewWorkRun = true;
            while (ArhViewWorkRun)
            {
                Thread.Sleep(50);
                // The loop also stops if the field was cleared from outside; WorkPaperMove checks
                // the same field between samples.
                if (ArhViewThread == null)
                {
                    return;
                }

                WorkPaperMove(null);
            }

            // Tells StopThreads this thread has finished. The early return above skips it because
            // the field is already null there.
            ArhViewThread = null;
        }

        /// <summary>
        /// One tape step, called from the real-time timer or the archive thread; the parameter
        /// makes it usable as a TimerCallback. In real-time mode (TypeOfScreenData 0) it shifts the
        /// tape and nudges archived pen anchors. In archive mode it reads analog and discrete
        /// samples at the moving edge from the database and draws them, shifting forward while
        /// UpBtn (or the post-redraw nudge) is set and backward while DownBtn is set.
        /// </summary>
        private void WorkPaperMove(Object state)
        {

            // Nothing moves before WorkAddVal has placed the first points. ReDraw and the Paint
            // handler clear FirstLine before starting the archive thread.
            if (FirstLine)
            {
                return;
            }

            // Holding the form lock keeps a step from interleaving with WorkAddVal, the locked
            // blocks of ReDrawScreen, and StopThreads.
            lock (this)
            {
            // Show sets OkReady true only when discrete pens are disabled; otherwise every step is
            // skipped until it becomes true elsewhere.
            if (Screen.Graphic.OkReady)
            {
                ThreadPMoveRunning = true;

                // контроллер
                 if (Screen.ParentDevice.TypeOfScreenData == 0)
                {
                    // A timer callback can still arrive after StopThreads disposed the timer; the
                    // null field turns that call into a no-op.
                    if (PMoveThread == null)
                    {
                        ThreadPMoveRunning = false;
                        return;
                    }

                    // сдвигаем ленту на 1 пиксел
                    PaperMoveDown(true);

                    // сдвигаем координаты выоты на 1 пиксел
                    if (ArhPos < PixPerMm * 200)
                    {
                        // While ArhPos is below 800, each real-time shift also moves every pen's
                        // archive anchor yold1 one row with the content (downward in Horizontal
                        // mode, where rows run toward lower X), so the next archive segment starts
                        // where the old end now lies.
                        ArhPos++;
                        foreach (SELVETIX.Variables.PenClass P in Screen.Pen)
                        {
                            if (Align == gAlign.Vertical)
                            {
                                P.yold1++;
                            }
                            else
                            {
                                P.yold1--;
                            }
                        }
                    }
                }
                else
                {
                    //сервер
                    if ((RedrawThread == null) || LitleMoveAfterShowArh)
                    {
                        // Forward scroll. Right after ReDrawScreen finishes, six forward steps are
                        // made in one call; otherwise one step per call while UpBtn stays set.
                        if (Screen.UpBtn || LitleMoveAfterShowArh)
                        {
                            int h = 1;

                            if (LitleMoveAfterShowArh)
                            {
                                h = 6;
                            }

                            for (int L = 0; L < h; L++)
                            {
                                // Any forward step breaks a backward run, so the next backward
                                // step re-seeks.
                                DownMoveFlag = false;
                                //
                                // ДПшки
                                //
                                if (Screen.Graphic.DiskrEnable == 1)
                                {

                                    // Each discrete pen keeps a cached block in TmpArray and a
                                    // read position in DataIndex.
                                    foreach (SELVETIX.Variables.DPenClass D in Screen.DPen)
                                    {
                                        // поток убит?
                                        if (ArhViewThread == null)
                                        {
                                            break;
                                        }

                                        //Порверяем на наличие ошибок
                                        if (!D.Error)
                                        {
                                            //Работа с ДБ
                                            if ((D.DataIndex >= D.TmpArray.Count) || (!UpMoveFlag))
                                            {
                                                // A block of 30 records is read forward when the
                                                // cached one is used up or on the first step of a
                                                // run; on that first step SetIndex is called with
                                                // DTUpBorder. The record source is the setpoint
                                                // (Ust), else the trend, else the event.
                                                if (D.Ust != null)
                                                {
                                                    //Устройство
                                                    if (!UpMoveFlag)
                                                    {
                                                        Screen.ParentDevice.DataBase.SetIndex(D.Ust, DTUpBorder, -1);
                                                    }

                                                    Screen.ParentDevice.DataBase.GetBlock(D.Ust, 30, out D.TmpArray);
                                                }
                                                else if (D.Trend != null)
                                                {
                                                    //Тренд
                                                    if (!UpMoveFlag)
                                                    {
                                                        Screen.ParentDevice.DataBase.SetIndex(D.Trend, DTUpBorder, -1);
                                                    }

                                                    Screen.ParentDevice.DataBase.GetBlock(D.Trend, 30, out D.TmpArray);
                                                }
                                                else
                                                {
                                                    //события
                                                    if (!UpMoveFlag)
                                                    {
                                                        if (D.Event != null)
                                                        {
                                                            Screen.ParentDevice.DataBase.SetIndex(D.Event, DTUpBorder, -1);
                                                        }
                                                    }

                                                    Screen.ParentDevice.DataBase.GetBlock(D.Event, 30, out D.TmpArray);
                                                }

                                                D.DataIndex = 0;
                                            }

                                        }

                                        // A discrete pen in error that is linked to an analog pen
                                        // is drawn at TPBorder with that pen's ErrPix and gets no
                                        // data this step.
                                        if (D.Error && D.Pen != null)
                                        {
                                            SELVETIX.MainForm.MForm.DiskretF.DrawDPen(D, TPBorder, D.Pen.ErrPix);
                                            continue;
                                        }

                                        if ((D.TmpArray.Count > 0) && (D.DataIndex >= 0 && D.DataIndex < D.TmpArray.Count))
                                        { 
                                            // Every record not later than the new top-edge time is
                                            // applied in order: its State becomes LastPoint and
                                            // goes to DiskretF.ReFreshDPen. The loop stops at the
                                            // block end, leaving later records for later steps.
                                            while (((DB.SetData)D.TmpArray[D.DataIndex]).DT <= DTUpBorder)
                                            {
                                                // поток убит?
                                                if (ArhViewThread == null)
                                                {
                                                    break;
                                                }

                                                D.LastPoint = ((DB.SetData)D.TmpArray[D.DataIndex]).State;

                                                SELVETIX.MainForm.MForm.DiskretF.ReFreshDPen(D, true, D.LastPoint);

                                                D.DataIndex++;
                                                if (D.DataIndex >= D.TmpArray.Count)
                                                {
                                                    break;
                                                }
                                            }   
                                        }
                                        
                                      }// foreach (RMT.Variables.DPenClass D in Screen.DPen)
                        
                                  }// if (Screen.Graphic.DiskrEnable == 1)
                        
                        
                                // 
                                // Аналоги
                                //
                                int i = 0, EndCount = 0; long T = 0;

                                // i tracks the pen's position in Screen.Pen for DrawPenVal.
                                // EndCount counts pens with nothing left to show (no records, or
                                // GMode not 1), and T holds a pixel offset.
                                foreach (SELVETIX.Variables.PenClass P in Screen.Pen)
                                {
                                    // поток убит?
                                    if (ArhViewThread == null)
                                    {
                                        break;
                                    }

                                    if (P.GMode == 1)
                                    {
                                        //Работа с ДБ
                                        if ((P.DataIndex >= P.TmpArray.Count) || (!UpMoveFlag))
                                        {
                                            // First step of a run: re-seek at DTUpBorder and set
                                            // FirstPoint, so the first sample only anchors the
                                            // line and does not connect to an old position.
                                            if (!UpMoveFlag)
                                            {
                                                Screen.ParentDevice.DataBase.SetIndex(P, DTUpBorder, -1);
                                                P.FirstPoint = true;
                                            }   
                                            // Blocks are 300 records. A failed read leaves an
                                            // empty block, which counts the pen as ended below.
                                            if (!Screen.ParentDevice.DataBase.GetBlock(P, 300, out P.TmpArray))
                                            {
                                                P.TmpArray.Clear();
                                            }
                                            P.DataIndex = 0;
                                        }

                                        if (P.TmpArray.Count == 0)
                                        { 
                                            EndCount++;
                                        }

                                        // проверяем есть ли скролинг
                                        double val1 = -NoVals;
                                        double val2 = -NoVals;
                                        
                                        if ((P.TmpArray.Count > 0) && (P.DataIndex >= 0 && P.DataIndex < P.TmpArray.Count))
                                        {
                                            // Consumes every sample up to the top-edge time. Error
                                            // samples break the line (FirstPoint) and set ErrPix
                                            // unless the code is 190 or 191. A good sample is
                                            // drawn only when it lies outside val1..val2, which
                                            // starts unset and takes the first good value of this
                                            // step, so repeats of that value add no segment.
                                            while ( (((DB.PenData)P.TmpArray[P.DataIndex]).DT <= DTUpBorder) )
                                            {
                                                if (((DB.PenData)P.TmpArray[P.DataIndex]).Error != 0)
                                                {
                                                    P.FirstPoint = true;

                                                    if( (((DB.PenData)P.TmpArray[P.DataIndex]).Error != 190) &&
                                                        (((DB.PenData)P.TmpArray[P.DataIndex]).Error != 191)    )
                                                    {
                                                        P.ErrPix = true;
                                                    }
                                                }
                                                else if ((((DB.PenData)P.TmpArray[P.DataIndex]).Value < val1) ||
                                                         (((DB.PenData)P.TmpArray[P.DataIndex]).Value > val2) ||
                                                         (val1 == -NoVals             )    )
                                                {
                                                    if (val1 == -NoVals)
                                                    {
                                                        val1 = val2 = (float)((DB.PenData)P.TmpArray[P.DataIndex]).Value;
                                                    }

                                                    try
                                                    {
                                                        // Value to across-tape pixel: (value - MinValScale)
                                                        // / ValueOnPixel from LPBorder, or back from
                                                        // RPBorder in Horizontal mode. E.g. a 0..100 range
                                                        // over 514 px gives about 0.1946 per pixel, so 50
                                                        // maps to LPBorder + 257. The result is clamped to
                                                        // LPBorder+1..RPBorder-1, and a ValueOnPixel of zero
                                                        // or less leaves x1 at its previous value.
                                                        if (Screen.Graphic.Scale == 0)
                                                        {
                                                            MinValScale = P.MinVal;
                                                        }

                                                        if (P.ValueOnPixel > 0)
                                                        {
                                                            if (Align == gAlign.Vertical)
                                                            {
                                                                P.x1 = (int)((((DB.PenData)P.TmpArray[P.DataIndex]).Value - MinValScale) / P.ValueOnPixel) + LPBorder;
                                                            }
                                                            else
                                                            {
                                                                P.x1 = RPBorder - (int)((((DB.PenData)P.TmpArray[P.DataIndex]).Value - MinValScale) / P.ValueOnPixel);
                                                            }
                                                        }

                                                        if (P.x1 <= LPBorder)
                                                        {
                                                            P.x1 = LPBorder + 1;
                                                        }

                                                        if (P.x1 >= RPBorder)
                                                        {
                                                            P.x1 = RPBorder - 1;
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        // Any exception in the conversion puts the point at
                                                        // the left edge of the value area.
                                                        P.x1 = LPBorder + 1;
                                                    }

                                                    //
                                                    // сразу же рисуем точку
                                                    //
                                                    if (P.FirstPoint)
                                                    {
                                                        // A first sample only sets the anchor: xold1 is its
                                                        // position, and yold1 its row from its age relative
                                                        // to DTUpBorder in whole pixels. At 250 ms per
                                                        // pixel, a sample 1.1 s older than the top edge
                                                        // gives T = floor(1100 / 250) = 4, so yold1 =
                                                        // TPBorder + 4 in Vertical mode. T of zero or less
                                                        // gives one row past TPBorder, and rows past
                                                        // BPBorder - 7 are held there.
                                                        P.xold1 = P.x1;
                                                        TimeSpan TS = DTUpBorder.Subtract(((DB.PenData)P.TmpArray[P.DataIndex]).DT);
                                                        T = (long)Math.Floor(TS.TotalMilliseconds / Time_OnPix.TotalMilliseconds);

                                                        if (T <= 0)
                                                        {
                                                            P.yold1 = TPBorder + (1 - 2 * (int)Align);
                                                        }
                                                        else
                                                        {
                                                            T = TPBorder + T * (1 - 2 * (int)Align);

                                                            if (((Align == gAlign.Vertical) && (T > (BPBorder - 7))) ||
                                                                ((Align == gAlign.Horizontal) && (T < (BPBorder + 7)))
                                                                )
                                                            {
                                                                P.yold1 = BPBorder - 7 * (1 - 2 * (int)Align);
                                                            }
                                                            else
                                                            {
                                                                P.yold1 = (int)T;
                                                            }


                                                        }

                                                        P.FirstPoint = false;
                                                    }
                                                    else
                                                    {
                                                        // Later samples are drawn as a segment from the
                                                        // anchor to the top row TPBorder.
                                                        DrawPenVal(i, TPBorder);
                                                    }

                                                    // A good sample clears the error marker.
                                                    P.ErrPix = false;
                                                }
                                                
                                                // The read index advances whether or not the sample
                                                // was drawn.
                                                P.DataIndex++;
                                                if (P.DataIndex >= P.TmpArray.Count)
                                                {
                                                    break;
                                                }

                                                // поток убит?
                                                if (ArhViewThread == null)
                                                {
                                                    break;
                                                }

                                            }
                                        }
                                    
                                    }
                                    else
                                    {
                                        EndCount++;
                                    }

                                    i++;

                        }// foreach (RMT.Variables.PenClass P in Screen.Pen)

                        // When every pen has run out of data, the forward button is released and
                        // the tape stays still. Otherwise the tape shifts one step and the window
                        // advances by one Time_OnPix.
                        if (EndCount >= Screen.Pen.Count)
                        {

                            Screen.UpBtn = false;
                        }
                        else
                        {
                            PaperMoveDown(false);

                            // сдвигаем координаты выоты на 1 пиксел
                            foreach( SELVETIX.Variables.PenClass P in Screen.Pen)
                            {
                                if (Align == gAlign.Vertical)
                                {
                                    // Anchors follow the shifted content but stop 4 px before
                                    // BPBorder.
                                    if (P.yold1 < BPBorder - 4)
                                    {
                                        P.yold1++;
                                    }
                                }
                                else
                                {
                                    if (P.yold1 > BPBorder + 4)
                                    {
                                        P.yold1--;
                                    }
                                }
                            }

                        }

                        // Later steps in this run reuse the cached blocks instead of re-seeking.
                        UpMoveFlag = true;

                    }//for(int L = 0; L < h; L++)

                    // The post-redraw nudge happens only once.
                    LitleMoveAfterShowArh = false;

                    }//if (Screen.UpBtn)
                    else if (Screen.DownBtn)
                    {
                        // Backward scroll: samples are read from the bottom edge toward earlier
                        // times and drawn near BPBorder, then PaperMoveUp shifts the content
                        // toward TPBorder.
                        UpMoveFlag = false;
                        //
                        // ДПшки
                        //
                        if (Screen.Graphic.DiskrEnable == 1)
                        {

                            bool LastP = false;

                            foreach (SELVETIX.Variables.DPenClass D in Screen.DPen)
                            {
                                // поток убит?
                                if (ArhViewThread == null)
                                {
                                    break;
                                }

                                //Порверяем на наличие ошибок
                                if (!D.Error)
                                {
                                    //Работа с ДБ
                                    if ((D.DataIndex < 0) || (!DownMoveFlag))
                                    {
                                        // Discrete pens read blocks of 30 records backward
                                        // (negative count), calling SetIndex with DTBotBorder on
                                        // the first step of a run. The read index then starts at
                                        // the block's last record, or 0 for an empty block.
                                        if (D.Ust != null)
                                        {
                                            //Устройство
                                            if (!DownMoveFlag)
                                            {
                                                Screen.ParentDevice.DataBase.SetIndex(D.Ust, DTBotBorder, -1);
                                            }

                                            Screen.ParentDevice.DataBase.GetBlock(D.Ust, -30, out D.TmpArray);
                                        }
                                        else if (D.Trend != null)
                                        {
                                            //Тренд
                                            if (!DownMoveFlag)
                                            {
                                                Screen.ParentDevice.DataBase.SetIndex(D.Trend, DTBotBorder, -1);
                                            }

                                            Screen.ParentDevice.DataBase.GetBlock(D.Trend, -30, out D.TmpArray);
                                        }
                                        else
                                        {
                                            //события
                                            if (!DownMoveFlag)
                                            {
                                                if (D.Event != null)
                                                {
                                                    Screen.ParentDevice.DataBase.SetIndex(D.Event, DTBotBorder, -1);
                                                }
                                            }

                                            Screen.ParentDevice.DataBase.GetBlock(D.Event, -30, out D.TmpArray);
                                        }

                                        D.DataIndex = D.TmpArray.Count - 1;
                                        if (D.DataIndex < 0)
                                        {
                                            D.DataIndex = 0;
                                        }

                                    }
                                }

                                if (D.Error && D.Pen != null)
                                {
                                    // Error pens are drawn one row inside BPBorder with the linked
                                    // pen's ErrPix.
                                    SELVETIX.MainForm.MForm.DiskretF.DrawDPen(D, BPBorder - (1 - 2 * (int)Align), D.Pen.ErrPix);
                                    continue;
                                }

                                LastP = D.LastPoint;

                                if (D.TmpArray.Count > 0 && D.DataIndex >= 0 && D.DataIndex < D.TmpArray.Count)
                                {
                                    // LastP starts as the stored state and is replaced by the
                                    // State of the record at the read index. Records at or after
                                    // DTBotBorder are then walked backward, each setting LastPoint
                                    // to the inverse of its State, and LastP is what ReFreshDPen
                                    // receives for this row.
                                    LastP = ((DB.SetData)D.TmpArray[D.DataIndex]).State;

                                    while (((DB.SetData)D.TmpArray[D.DataIndex]).DT >= DTBotBorder)
                                    {
                                        // поток убит?
                                        if (ArhViewThread == null)
                                        {
                                            break;
                                        }

                                        D.LastPoint = ! (((DB.SetData)D.TmpArray[D.DataIndex]).State);
                                        
                                        D.DataIndex--;
                                        if (D.DataIndex < 0)
                                        {
                                            break;
                                        }
                                    }

                                }

                                SELVETIX.MainForm.MForm.DiskretF.ReFreshDPen(D, false, LastP);
                            }
                        }
                        
                        //
                        // Аналоги
                        //
                        int i = 0, EndCount = 0;
                        // Analog reads start from dt, the time BotLineWidth (7) pixels above
                        // DTBotBorder, and samples at or after dt are consumed backward. At 250 ms
                        // per pixel, dt is 1.75 s after the bottom-edge time.
                        DateTime dt = DTBotBorder.Add(TimeSpan.FromSeconds((Time_OnPix.TotalSeconds) * BotLineWidth));
                        long T = 0;

                        foreach (SELVETIX.Variables.PenClass P in Screen.Pen)
                        {
                            // поток убит?
                            if (ArhViewThread == null)
                            {
                                break;
                            }

                            if (P.GMode == 1)
                            {
                                //Работа с ДБ
                                if ((P.DataIndex < 0) || (!DownMoveFlag))
                                {
                                    if (!DownMoveFlag)
                                    {
                                        // First step of a backward run: SetIndex is called with dt
                                        // and direction argument 1, unlike the -1 used elsewhere,
                                        // and FirstPoint is set.
                                        Screen.ParentDevice.DataBase.SetIndex(P, dt, 1);
                                        P.FirstPoint = true;
                                    }
                                    // Blocks of 300 records are read backward, and the read index
                                    // starts at the last record, or 0 for an empty block.
                                    if (!Screen.ParentDevice.DataBase.GetBlock(P, -300, out P.TmpArray))
                                    {
                                        P.TmpArray.Clear();
                                    }
                                    P.DataIndex = P.TmpArray.Count - 1;
                                    if (P.DataIndex < 0)
                                    {
                                        P.DataIndex = 0;
                                    }
                                }

                                // An empty block counts the pen as ended.
                                if (P.TmpArray.Count == 0)
                                {
                                    EndCount++;
                                }

                                // проверяем есть ли скролинг
                                double val1 = -NoVals, val2 = -NoVals;

                                if (P.TmpArray.Count > 0 && P.DataIndex >= 0 && P.DataIndex < P.TmpArray.Count)
                                {
                                    while (((DB.PenData)P.TmpArray[P.DataIndex]).DT >= dt)
                                    {
                                        if (((DB.PenData)P.TmpArray[P.DataIndex]).Error != 0)
                                        {
                                            P.FirstPoint = true;

                                            if ((((DB.PenData)P.TmpArray[P.DataIndex]).Error != 190) &&
                                                (((DB.PenData)P.TmpArray[P.DataIndex]).Error != 191))
                                            {
                                                P.ErrPix = true;
                                            }
                                        }
                                        else if ((((DB.PenData)P.TmpArray[P.DataIndex]).Value < val1) ||
                                                    (((DB.PenData)P.TmpArray[P.DataIndex]).Value > val2) ||
                                                    (val1 == -NoVals))
                                        {
                                            if (val1 == -NoVals)
                                            {
                                                val1 = val2 = (float)((DB.PenData)P.TmpArray[P.DataIndex]).Value;
                                            }

                                            try
                                            {
                                                if (Screen.Graphic.Scale == 0)
                                                {
                                                    MinValScale = P.MinVal;
                                                }

                                                if (P.ValueOnPixel > 0)
                                                {
                                                    if (Align == gAlign.Vertical)
                                                    {
                                                        P.x1 = (int)((((DB.PenData)P.TmpArray[P.DataIndex]).Value - MinValScale) / P.ValueOnPixel) +
                                                            LPBorder;
                                                    }
                                                    else
                                                    {
                                                        P.x1 = RPBorder - (int)((((DB.PenData)P.TmpArray[P.DataIndex]).Value - MinValScale) / P.ValueOnPixel);
                                                    }
                                                }

                                                if (P.x1 <= LPBorder)
                                                {
                                                    P.x1 = LPBorder + 1;
                                                }

                                                if (P.x1 >= RPBorder)
                                                {
                                                    P.x1 = RPBorder - 1;
                                                }
                                            }
                                            catch
                                            {
                                                P.x1 = LPBorder + 1;
                                            }
                                            //
                                            // сразу же рисуем точку
                                            //
                                            if (P.FirstPoint)
                                            {
                                                P.xold1 = P.x1;
                                                // A first sample's anchor row is counted from the
                                                // bottom: T is how many whole pixels it lies after
                                                // dt, and yold1 = BPBorder - (9 + T) in Vertical
                                                // mode, so T = 4 gives BPBorder - 13. T of zero or
                                                // less gives BPBorder - 9, and rows within 4 px of
                                                // TPBorder are held at TPBorder + 4.
                                                TimeSpan TS = ((DB.PenData)P.TmpArray[P.DataIndex]).DT.Subtract(dt);
                                                T = (long)Math.Floor(TS.TotalMilliseconds / Time_OnPix.TotalMilliseconds);

                                                if (T <= 0)
                                                {
                                                    P.yold1 = BPBorder - 9 * (1 - 2 * (int)Align);
                                                }
                                                else
                                                {
                                                    T = BPBorder - (9 + T) * (1 - 2 * (int)Align);

                                                    if (((Align == gAlign.Vertical)   && (T < TPBorder + 4)) ||
                                                        ((Align == gAlign.Horizontal) && (T > TPBorder - 4))
                                                      )
                                                    {
                                                        P.yold1 = TPBorder + 4 * (1 - 2 * (int)Align);
                                                    }
                                                    else
                                                    {
                                                        P.yold1 = (int)T;
                                                    }
                                                }

                                                P.FirstPoint = false;
                                            }
                                            else
                                            {
                                                // Later samples connect the anchor to the drawing
                                                // row BPBorder - 9 (BPBorder + 9 in Horizontal
                                                // mode).
                                                DrawPenVal( i, BPBorder - 9 * (1 - 2 * (int)Align));
                                            }

                                            P.ErrPix = false;

                                        }

                                        // The walk stops at the start of the block with DataIndex
                                        // at -1, which makes the next step read a new block.
                                        P.DataIndex--;
                                        if (P.DataIndex < 0)
                                        {
                                            break;
                                        }

                                        // поток убит?
                                        if (ArhViewThread == null)
                                        {
                                            break;
                                        }
                              
                                    }
                                }
                            }
                            else
                            {
                                EndCount++;
                            }

                            i++;
                        }

                        //
                        // Сдвигаем
                        //
                        if (EndCount >= Screen.Pen.Count)
                        {
                            // All pens out of data: release the backward button without moving.
                            Screen.DownBtn = false;
                        }
                        else
                        {
                            // Otherwise shift one step back and pull the anchors toward TPBorder,
                            // stopping 4 px short of it.
                            PaperMoveUp();

                            // сдвигаем координаты выоты на 1 пиксел
                            foreach( SELVETIX.Variables.PenClass P in Screen.Pen)
                            {
                                if (Align == gAlign.Vertical)
                                { 
                                    if (P.yold1 > TPBorder + 4)
                                    {
                                        P.yold1--;
                                    }
                                }
                                else
                                {
                                    if (P.yold1 < TPBorder - 4)
                                    {
                                        P.yold1++;
                                    }
                                }
                            }
                        }

                        DownMoveFlag = true;

                    }
                    else
                    {
                       // With neither button pressed both runs end, so the next press re-seeks
                       // from the current edges.
                       UpMoveFlag = false;
                       DownMoveFlag = false;
                    }


                    }
                }

                // Cleared inside the lock; the early return above clears it itself.
                ThreadPMoveRunning = false;
            }
            }
        }

        #endregion
        //End PaperMove

        #region AddVal

        //
        // Добавление новых значений
        //
        private void WorkAddVal(Object state)
        {
            // Real-time update, run every 500 ms by SetPointThread. It applies a pending
            // paper-speed change, rescales pens whose limits changed, moves setpoint marks, and
            // converts each pen's current value to a pixel plotted at TPBorder. Its first
            // completed pass clears FirstLine, which releases WorkPaperMove and RedrawWork. count
            // holds the row offset that goes with a pen's line width.
            int count = 0;

            // In archive mode there is nothing live to plot; FirstLine is cleared so nothing keeps
            // waiting on it.
            if (Screen.ParentDevice.TypeOfScreenData != 0)
            {
                FirstLine = false;
                return;
            }

            lock (this)
            {
            // A call arriving after StopThreads disposed the timer only clears FirstLine.
            if (SetPointThread == null)
            {
                FirstLine = false;
                return;
            }

            ThreadSetPointRunning = true;
            

            //
            // Если задачи была только что изменена, применяем
            //
            if (Screen.Graphic.PaperSpeed_new)
            {
                Screen.Graphic.PaperSpeed_new = false;

                // A speed change restarts the tape timer at the new period with no delay and
                // rebuilds both time spans with the same formulas as FirstPaint. A UniPen line is
                // then drawn across the top row at the moment of the change.
                PMoveThread.Change(0, Pspeed[Screen.Graphic.PaperSpeed]);

                Time_OnPix = TimeSpan.FromMilliseconds(Pspeed[Screen.Graphic.PaperSpeed]);

                if (Align == gAlign.Vertical)
                { 
                    Time_OnScreen = TimeSpan.FromMilliseconds((BPBorder - TPBorder - 2) * Pspeed[Screen.Graphic.PaperSpeed]);
                }
                else
                {
                    Time_OnScreen = TimeSpan.FromMilliseconds((TPBorder - BPBorder - 1) * Pspeed[Screen.Graphic.PaperSpeed]);
                }

                Graphik.DrawLine(UniPen, LPBorder, TPBorder, RPBorder, TPBorder, (int)Align);
            }

            //
            // Обрабатываем значения
            //
            for (int i = 0; i < Screen.Pen.Count; i++)
            {
                //
                // Графики
                //
                if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).grafMaxVal_new || ((SELVETIX.Variables.PenClass)Screen.Pen[i]).grafMinVal_new)
                {
                    // Rescaling. With a common scale (Scale 1), the combined MinVal/MaxVal over
                    // all pens gives one ValueOnPixel for every pen, and all their setpoints are
                    // flagged for redraw; with per-pen scale, only this pen is recomputed from its
                    // own limits. Limits 0 and 100 over a 514 px plot give about 0.195 per pixel.
                    double fmin = 0, fmax = 0;

                    if (Screen.Graphic.Scale == 1)
                    {

                        if (Screen.Pen.Count > 0)
                        {
                            fmin = ((SELVETIX.Variables.PenClass)Screen.Pen[0]).MinVal;
                            fmax = ((SELVETIX.Variables.PenClass)Screen.Pen[0]).MaxVal;

                            for (int j = 1; j < Screen.Pen.Count; j++)
                            {
                                if (fmin > ((SELVETIX.Variables.PenClass)Screen.Pen[j]).MinVal)
                                {
                                    fmin = ((SELVETIX.Variables.PenClass)Screen.Pen[j]).MinVal;
                                }

                                if (fmax < ((SELVETIX.Variables.PenClass)Screen.Pen[j]).MaxVal)
                                {
                                    fmax = ((SELVETIX.Variables.PenClass)Screen.Pen[j]).MaxVal;
                                }
                            }

                            MinValScale = fmin;

                            for (int j = 0; j < Screen.Pen.Count; j++)
                            {
                                ((SELVETIX.Variables.PenClass)Screen.Pen[j]).ValueOnPixel = (float)((fmax - fmin) / (RPBorder - LPBorder + 1));

                                for (int j1 = 0; j1 < ((SELVETIX.Variables.PenClass)Screen.Pen[j]).Ust.Count; j1++)
                                {
                                     ((SELVETIX.Variables.PenClass.UstClass)(((SELVETIX.Variables.PenClass)Screen.Pen[j]).Ust[j1])).grafValue_new = true;
                                }
                            }
                        }

                    }

                    if (Screen.Graphic.Scale == 0)
                    {


                        ((SELVETIX.Variables.PenClass)Screen.Pen[i]).ValueOnPixel = (float)((((SELVETIX.Variables.PenClass)Screen.Pen[i]).MaxVal - ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinVal) / (RPBorder - LPBorder + 1));

                        for (int j1 = 0; j1 < ((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust.Count; j1++)
                        {
                            ((SELVETIX.Variables.PenClass.UstClass)(((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust[j1])).grafValue_new = true;
                        }

                    }

                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).grafMaxVal_new = false;
                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).grafMinVal_new = false;

                }

                //
                // Уставки
                //
                if (Screen.Graphic.UstEnable == 1)
                {
                    // Setpoint marks sit on the top row and are refreshed only when their type or
                    // value flag is set.
                    for (int j = 0; j < ((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust.Count; j++)
                    {
                        SELVETIX.Variables.PenClass.UstClass U = ((SELVETIX.Variables.PenClass.UstClass)(((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust[j]));

                        if ((U.grafType_new) || (U.grafValue_new))
                        {
                            U.grafType_new = false;
                            U.grafValue_new = false;

                            // The old mark is wiped first. Its position is clamped to
                            // LPBorder+4..RPBorder-4 so the three erase strokes (centre and 2 px
                            // either side) stay inside the value area, and they are drawn in paper
                            // colour.
                            if (U.x < LPBorder + 4)
                            {
                                U.x = LPBorder + 4;
                            }
                            if (U.x > RPBorder - 4)
                            {
                                U.x = RPBorder - 4;
                            }

                            UstPen.Color = PaperColor;
                            Graphik.DrawLine(UstPen, U.x, TPBorder - (1 + -3 * (int)Align), U.x, TPBorder + (1 + -3 * (int)Align), (int)Align);
                            Graphik.DrawLine(UstPen, U.x - (2 + -4 * (int)Align), TPBorder - (1 + -3 * (int)Align), U.x - (2 + -4 * (int)Align), TPBorder + (1 + -3 * (int)Align), (int)Align);
                            Graphik.DrawLine(UstPen, U.x + (2 + -4 * (int)Align), TPBorder - (1 + -3 * (int)Align), U.x + (2 + -4 * (int)Align), TPBorder + (1 + -3 * (int)Align), (int)Align);

                            // Type 0 leaves the mark erased. Other types get a new position from
                            // U.Value on the pen's scale, the same clamp, and a centre stroke in
                            // the pen colour.
                            if (U.Type != 0)
                            {
                                try
                                {
                                    if (Screen.Graphic.Scale == 0)
                                    {
                                        MinValScale = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinVal;
                                    }

                                    if (Align == gAlign.Vertical)
                                    {
                                        U.x = LPBorder + (int)((U.Value - MinValScale) / ((SELVETIX.Variables.PenClass)Screen.Pen[i]).ValueOnPixel);
                                    }
                                    else
                                    {
                                        U.x = RPBorder - (int)((U.Value - MinValScale) / ((SELVETIX.Variables.PenClass)Screen.Pen[i]).ValueOnPixel);
                                    }

                                    if (U.x < LPBorder + 4)
                                    {
                                        U.x = LPBorder + 4;
                                    }
                                    if (U.x > RPBorder - 4)
                                    {
                                        U.x = RPBorder - 4;
                                    }
                                }
                                catch
                                {
                                    // A failed conversion puts the mark at LPBorder.
                                    U.x = LPBorder;
                                }

                                UstPen.Color = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).wPen.Color;
                                Graphik.DrawLine(UstPen, U.x, TPBorder - (1 + -3 * (int)Align), U.x, TPBorder + (1 + -3 * (int)Align), (int)Align);

                                // Type 1 adds a red tick 2 px toward lower values, any other type
                                // a blue tick 2 px toward higher values. In Horizontal mode 2 +
                                // -4*(int)Align flips the pixel offset, keeping the ticks on the
                                // same side of the reversed value axis.
                                if (U.Type == 1)
                                {
                                    UstPen.Color = Color.Red;
                                    Graphik.DrawLine(UstPen, U.x - (2 + -4 * (int)Align), TPBorder - (1 + -3 * (int)Align), U.x - (2 + -4 * (int)Align), TPBorder + (1 + -3 * (int)Align), (int)Align);
                                }
                                else
                                {
                                    UstPen.Color = Color.Blue;
                                    Graphik.DrawLine(UstPen, U.x + (2 + -4 * (int)Align), TPBorder - (1 + -3 * (int)Align), U.x + (2 + -4 * (int)Align), TPBorder + (1 + -3 * (int)Align), (int)Align);
                                }
                            }

                        }
                    }
                }

                // On the first pass every pen is plotted regardless of GMode, so each gets a
                // starting point.
                if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).GMode == 1 || FirstLine)
                { 

                    //
                    // переводим из величин в координаты
                    //
                    if ((((SELVETIX.Variables.PenClass)Screen.Pen[i]).Value_new)) 
                    {
                        // Value_new marks a changed cValue. It is cleared only when the conversion
                        // succeeds, so a failed one is retried on the next tick.
                        try
                        {
                            if (Screen.Graphic.Scale == 0)
                            {
                                MinValScale = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinVal;
                            }

                            // Same mapping and LPBorder+1..RPBorder-1 clamp as for archive
                            // samples, written to x, the live position; a ValueOnPixel of zero or
                            // less leaves x unchanged.
                            if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).ValueOnPixel > 0)
                            {
                                if (Align == gAlign.Vertical)
                                {
                                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).x = (int)((((SELVETIX.Variables.PenClass)Screen.Pen[i]).cValue - MinValScale) / ((SELVETIX.Variables.PenClass)Screen.Pen[i]).ValueOnPixel) + LPBorder;
                                }
                                else
                                {
                                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).x = RPBorder - (int)((((SELVETIX.Variables.PenClass)Screen.Pen[i]).cValue - MinValScale) / ((SELVETIX.Variables.PenClass)Screen.Pen[i]).ValueOnPixel);
                                }
                            }

                            //
                            // границы по X
                            //
                            if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).x <= LPBorder)
                            {
                                ((SELVETIX.Variables.PenClass)Screen.Pen[i]).x = LPBorder + 1;
                            }

                            if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).x >= RPBorder)
                            {
                                ((SELVETIX.Variables.PenClass)Screen.Pen[i]).x = RPBorder - 1;
                            }

                            ((SELVETIX.Variables.PenClass)Screen.Pen[i]).Value_new = false;
                        }
                        catch
                        {
                            ((SELVETIX.Variables.PenClass)Screen.Pen[i]).x = LPBorder + 1;
                        }
                    }

                    // A segment is drawn only when the pixel position changed, or on the first
                    // pass.
                    if ((((SELVETIX.Variables.PenClass)Screen.Pen[i]).x != ((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold) || FirstLine)
                    {
                        //
                        // сразу же рисуем точку
                        //
                        if (FirstLine)
                        {
                            ((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold1 = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).x;

                            // First pass: both old positions start at x, so the first segment is
                            // one row long. yold1 is seeded at TPBorder offset by the width count:
                            // width 2 gives 1 row, 3 or 4 give 2, 5 gives 3, and any other width
                            // 0.
                            switch (((SELVETIX.Variables.PenClass)Screen.Pen[i]).width)
                            {
                                case 2: count = 1; break;
                                case 3: count = 2; break;
                                case 4: count = 2; break;
                                case 5: count = 3; break;
                                default: count = 0; break;
                            }

                            ((SELVETIX.Variables.PenClass)Screen.Pen[i]).yold1 = TPBorder + count * (1 - 2 * (int)Align);
                        }

                        //
                        // рисуем перо пера
                        //
                        DrawPenVal(i, false);
                    }
                }
            }

            // Clearing FirstLine here, still inside the lock, lets WorkPaperMove start shifting
            // and RedrawWork start the archive fill.
            FirstLine = false;
            }

            // DiskretF.WorkAddVal runs after the lock is released.
            if (Screen.Graphic.DiskrEnable == 1)
            {
                SELVETIX.MainForm.MForm.DiskretF.WorkAddVal();
            }
            
            ThreadSetPointRunning = false;
        }

        /// <summary>
        /// Draws pen i's live segment at the top row from xold to x, then its pen head when needed,
        /// and stores x as the new xold. DrawPenAnywhere forces the head to be redrawn even when x
        /// did not change.
        /// </summary>
        private void DrawPenVal(int i, bool DrawPenAnywhere)
        {
            lock (this)
            {
            int curcount, nextcount, count, x;

            curcount = nextcount = count = 0;
            x = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).x ;

            switch (((SELVETIX.Variables.PenClass)Screen.Pen[i]).width)
            {
                case 2: count = 1; break;
                case 3: count = 2; break;
                case 4: count = 2; break;
                case 5: count = 3; break;
                default: count = 0; break;
            }


            // nextcount is TPBorder moved by the width count into the tape. If the pen has not
            // moved, the segment starts one row further in, giving a two-pixel stroke: width 3
            // (count 2) draws from TPBorder+3 to TPBorder+2 in Vertical mode.
            nextcount = TPBorder + count * (1 - 2 * (int)Align);

            if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold == x)
            {
                curcount = TPBorder + (1 + count) * (1 - 2 * (int)Align); 
            }   
            else
            { 
                curcount = nextcount;          
            }

            Graphik.DrawLine(((SELVETIX.Variables.PenClass)Screen.Pen[i]).wPen, ((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold, curcount, x, nextcount, (int)Align);


            if (Screen.Graphic.PenEnable == 1)
            {
                //
                // рисуем изображение активного пера на ленте
                //
                if (x != ((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold || DrawPenAnywhere || FirstLine)
                {
                    // The old head is wiped with ErasePen at xold and the new one drawn at x, 3 px
                    // outside TPBorder, 5 px wide and PenAreaHeight - 4 long.
                    Graphik.DrawPen    ( ErasePen, ((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold, TPBorder - 3 * (1 - 2 * (int)Align), 5, PenAreaHeight - 4, (byte)Align);
                    Graphik.DrawPen(((SELVETIX.Variables.PenClass)Screen.Pen[i]).wPen, x,                                   TPBorder - 3 * (1 - 2 * (int)Align), 5, PenAreaHeight - 4, (byte)Align);

                    // The wipe can clip neighbouring heads. Any other pen whose old position lies
                    // within PerfHeight (10 px) of this pen's old position has its head redrawn at
                    // its current x.
                    for (int j = 0; j < Screen.Pen.Count; j++)
                    {
                        if ((j != i) && (((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold < ((SELVETIX.Variables.PenClass)Screen.Pen[j]).xold + PerfHeight) &&
                                        (((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold > ((SELVETIX.Variables.PenClass)Screen.Pen[j]).xold - PerfHeight))
                        {
                            Graphik.DrawPen    ( ((SELVETIX.Variables.PenClass)Screen.Pen[j]).wPen, ((SELVETIX.Variables.PenClass)Screen.Pen[j]).x,  TPBorder - 3 * (1 - 2 * (int)Align), 5, PenAreaHeight - 4, (byte)Align);
                        }
                    }
                }
      
            }


            ((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold = x;
            }
        }

        /// <summary>
        /// Archive counterpart: draws pen i's segment from its anchor (xold1, yold1) to (x1, Pos)
        /// and makes that end the new anchor. Rows outside TPBorder..BPBorder-7 (mirrored in
        /// Horizontal mode) are ignored without touching the anchor.
        /// </summary>
        private void DrawPenVal(int i, int Pos)
        {
            if (Align == gAlign.Vertical)
            {
                if (Pos < TPBorder || Pos > BPBorder - 7)
                { 
                    return;
                }
            }
            else
            {
                if (Pos > TPBorder || Pos < BPBorder + 7)
                { 
                    return;
                }
            }

            lock (this)
            {
            int curcount, nextcount, count, x;

            curcount = nextcount = count = 0;
            x = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).x1;

            switch (((SELVETIX.Variables.PenClass)Screen.Pen[i]).width)
            {
                case 2: count = 1; break;
                case 3: count = 2; break;
                case 4: count = 2; break;
                case 5: count = 3; break;
                default: count = 0; break;
            }

            // Pos is moved by the same width count as the live segment.
            nextcount = Pos + count * (1 - 2 * (int)Align);

            curcount = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).yold1;

            // The anchor row is clamped so a segment never starts beyond TPBorder on the outside
            // of the plot.
            if (Align == gAlign.Vertical)
            {
                 if (curcount < TPBorder) 
                 {
                     curcount = TPBorder;
                 }
            }
            else
            {
                 if (curcount > TPBorder) 
                 {
                     curcount = TPBorder;
                 }
            }

            // A zero-length segment is stretched by one row so it still leaves a mark.
            if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold1 == x && curcount == nextcount)
            {
                curcount = curcount + 1 * (1 - 2 * (int)Align);
            }

            Graphik.DrawLine(((SELVETIX.Variables.PenClass)Screen.Pen[i]).wPen, ((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold1, curcount, x, nextcount, (int)Align);



            ((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold1 = x;
            ((SELVETIX.Variables.PenClass)Screen.Pen[i]).yold1 = nextcount;
            }

        }
        #endregion
        //End AddVal Thread

        #region FirstPaint
        //
        // Первый вызов отрисовки
        //
        private void FirstPaint(gAlign mode)
        {
            // Builds the tape from scratch for the given orientation. It draws the frame, computes
            // the borders and pixel scales, ends the time window at Screen.TimeToShow, draws value
            // columns, scale labels, the time grid with labels, perforation and setpoint lines,
            // and initialises every pen's positions. It also leaves the phase counters from which
            // PaperMoveDown and PaperMoveUp continue. Any exception ends the layout early without
            // being rethrown, and the flag resets at the end still run.
            DrawingVALMETRA.PenVALMETRA FramePen = new DrawingVALMETRA.PenVALMETRA(Color.Gray, 1);

            try
            {
                //
                // Рамка
                //
                Graphik.DrawRectangle(UniPen, ClientRectangle);
                // Three nested outlines: UniPen around the client area, grey one pixel in, and
                // UniPen again two pixels in; the borders below start at 3 to clear them.
                Graphik.DrawRectangle(FramePen, 1, 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2);
                FramePen.Dispose();
                FramePen = null;
                Graphik.DrawRectangle(UniPen, 2, 2, ClientRectangle.Width - 2 - 2, ClientRectangle.Height - 2 - 2);

                // Vertical example for a 570 x 304 client area with perforation, scale strip and
                // pen heads: LBorder 3, LPBorder 28, RBorder 566, RPBorder 541, TPBorder 3 + 20 +
                // 15 = 38, BPBorder 300.
                if (mode == gAlign.Vertical)
                {
                    LBorder = 3; 
                    LPBorder = LBorder + PerforateAreaWidth;
                    RBorder = ClientRectangle.Width  - 1 - 3;
                    RPBorder = RBorder - PerforateAreaWidth;
                    TPBorder = 3 + TimeScaleArea + PenAreaHeight;
                    BPBorder = ClientRectangle.Height - 1 - 3;
                }
                else
                {
                    // Horizontal mode takes the across-tape size from the height and measures
                    // along the tape on the width from the right: for 570 x 304, RBorder 300,
                    // RPBorder 275, TPBorder 570 - 1 - 38 = 531, BPBorder 3.
                    LBorder = 3; 
                    LPBorder = LBorder + PerforateAreaWidth;
                    RBorder = ClientRectangle.Height - 1 - 3;
                    RPBorder = RBorder - PerforateAreaWidth;
                    TPBorder = ClientRectangle.Width  - 1 - (3 + TimeScaleArea + PenAreaHeight);
                    BPBorder = 3;
                }

                //
                // Получаем мин и макс по всем перьям
                //
                double fmin = 0, fmax = 0;

                // The combined range is computed only when the scale strip is shown; Show gives it
                // height 20 for a common scale or a single pen. Otherwise fmin and fmax stay 0.
                if (TimeScaleArea > 0)
                {

                    if (Screen.Pen.Count > 0)
                    {
                        fmin = ((SELVETIX.Variables.PenClass)Screen.Pen[0]).MinVal;
                        fmax = ((SELVETIX.Variables.PenClass)Screen.Pen[0]).MaxVal;

                        for (int i = 1; i < Screen.Pen.Count; i++)
                        {
                            if (fmin > ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinVal)
                            {
                                fmin = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinVal;
                            }

                            if (fmax < ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MaxVal)
                            {
                                fmax = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MaxVal;
                            }
                        }

                        MinValScale = fmin;
                    }
                }

                //
                // Переводим из величин в координаты
                //
                for (int i = 0; i < Screen.Pen.Count; i++)
                {
                    // Pixel scale per pen: its own span under Scale 0, the combined span
                    // otherwise, divided by the value-area width plus one (514 px in the vertical
                    // example).
                    if (Screen.Graphic.Scale == 0)
                    {
                        ((SELVETIX.Variables.PenClass)Screen.Pen[i]).ValueOnPixel = (float)(((SELVETIX.Variables.PenClass)Screen.Pen[i]).MaxVal - ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinVal) / (RPBorder - LPBorder + 1);
                    }
                    else
                    {
                        ((SELVETIX.Variables.PenClass)Screen.Pen[i]).ValueOnPixel = (float)(fmax - fmin) / (RPBorder - LPBorder + 1);
                    }
                }

                // Window length from the speed index; 260 px at 250 ms per pixel covers 65 s.
                Time_OnPix = TimeSpan.FromMilliseconds(Pspeed[Screen.Graphic.PaperSpeed]);

                if (mode == gAlign.Vertical)
                {
                    Time_OnScreen = TimeSpan.FromMilliseconds((BPBorder - TPBorder - 2) * Pspeed[Screen.Graphic.PaperSpeed]);
                }
                else
                {
                    Time_OnScreen = TimeSpan.FromMilliseconds((TPBorder - BPBorder - 1) * Pspeed[Screen.Graphic.PaperSpeed]);
                }

                // The top edge starts at TimeToShow. DTBotBorder serves as a running label time in
                // the grid loop below and is set to its real value afterwards.
                DTBotBorder = DTUpBorder = Screen.TimeToShow;

                ArhPos = 0;
                DateTimePixCounter = DateTimePixCounter_ = 0;

                //
                // Рисуем шаблон экрана
                //

                //
                // Сетка
                //
                GridXcoord.Clear();
                GridXcoord.TrimToSize();

                // количество столбцов сетки
                double d = 0;
                bool oddStep = false;
                // ShkalaNumElements splits the value area into equal columns whose interior
                // boundaries become grid lines. With 5 columns over 513 px, d = 102.6 and lines
                // fall at 130.6, 233.2, 335.8 and 438.4. An even count sets oddStep, which adds a
                // middle tick and a mid-range label.
                if (Screen.Graphic.ShkalaNumElements > 0)
                {
                    d = (double)(RPBorder - LPBorder) / (double)Screen.Graphic.ShkalaNumElements;
                    if ((Screen.Graphic.ShkalaNumElements & 0x01) == 0)
                    {
                        oddStep = true;
                    }
                }

                for (int i = 1; i < Screen.Graphic.ShkalaNumElements; i++)
                {
                    GridXcoord.Add((double)(LPBorder + d * i));
                }

                //
                // рисуем сетку
                //
                if (Screen.Graphic.GridEnable == 1)
                {
                    // 3 px lines at both edges of the value area, then 1 px interior columns.
                    GridPen.Width = 3;
                    Graphik.DrawLine(GridPen, LPBorder - 1, TPBorder - (1 - 3 * (int)mode), LPBorder - 1, BPBorder, (int)mode);
                    Graphik.DrawLine(GridPen, RPBorder + 1, TPBorder - (1 - 3 * (int)mode), RPBorder + 1, BPBorder, (int)mode);
                    GridPen.Width = 1;

                    foreach (double dx in GridXcoord)
                    {
                       Graphik.DrawLine(GridPen, (int)Math.Round(dx), TPBorder - (1 - 2 * (int)mode), (int)Math.Round(dx), BPBorder  - (int)mode, (int)mode);
                    }

                }

                //
                // Проставляем значения сверху под перьями
                //
                {
                
                if (TimeScaleArea > 0)
                {
                    // Scale strip beyond the pen heads: a baseline, thick edge ticks, an optional
                    // middle tick, then the max, min and mid values rounded to 5 decimals.
                    Graphik.DrawLine(GridPen, LPBorder, TPBorder - (PenAreaHeight + PerfHeight) * (1 - 2 * (int)mode),
                                              RPBorder, TPBorder - (PenAreaHeight + PerfHeight) * (1 - 2 * (int)mode), (int)mode);

                    GridPen.Width = 3;
                    Graphik.DrawLine(GridPen, LPBorder - 1, TPBorder - (PenAreaHeight + PerfHeight + (int)mode) * (1 - 2 * (int)mode), LPBorder - 1, TPBorder - (PenAreaHeight +  2)* (1 - 2 * (int)mode), (int)mode);
                    Graphik.DrawLine(GridPen, RPBorder + 1, TPBorder - (PenAreaHeight + PerfHeight + (int)mode) * (1 - 2 * (int)mode), RPBorder + 1, TPBorder - (PenAreaHeight +  2)* (1 - 2 * (int)mode), (int)mode);

                    if (oddStep == true)
                    {
                        Graphik.DrawLine(GridPen, LPBorder + (RPBorder - LPBorder) / 2, TPBorder - (PenAreaHeight + PerfHeight ) * (1 - 2 * (int)mode), LPBorder + (RPBorder - LPBorder) / 2, TPBorder - (PenAreaHeight + 2) * (1 - 2 * (int)mode), (int)mode);
                    }
                    GridPen.Width = 1;

                    string str1, str2, str3;
                    str1 = ((double)Math.Round(fmax, 5)).ToString();
                    str2 = ((double)Math.Round(fmin, 5)).ToString();
                    str3 = ((double)Math.Round(fmin + (double)(fmax - fmin) / 2, 5)).ToString();
                    // Text width is estimated at 5 px per character, and cw4 is half the mid
                    // label's width, used to centre it on the middle tick: "50" gives 2*5 >> 1 =
                    // 5.
                    int cw4 = str3.Length * 5 >> 1;

                    if (mode == gAlign.Vertical)
                    {
                        // Vertical mode prints the minimum at LPBorder and the maximum
                        // right-aligned at RPBorder using that estimate.
                        int cw = str1.Length * 5;

                        TFont.Angle = 0;
                        Graphik.DrawString( str2,TFont,FontColor,
                                            new Rectangle(LPBorder, TPBorder - (PenAreaHeight + 2 + TimeScaleArea), PerfStep, 20));
                        Graphik.DrawString( str1, TFont, FontColor,
                                            new Rectangle(RPBorder - cw, TPBorder - (PenAreaHeight + 2 + TimeScaleArea), PerforateAreaWidth + 20, 20));
                        if (oddStep == true)
                        {
                            Graphik.DrawString( str3, TFont, FontColor,
                                                new Rectangle(LPBorder + (RPBorder - LPBorder) / 2 - cw4, TPBorder - (PenAreaHeight + 2 + TimeScaleArea), PerfStep, 20));
                        }
                    }
                    else
                    {
                        int cw2 = str2.Length * 5;

                        TFont.Angle = (float)270;
                        // Horizontal mode puts the maximum at LPBorder and the minimum at
                        // RPBorder, matching x = RPBorder - offset in the value mapping.
                        Graphik.DrawString( str1,TFont,FontColor, 
                                            new Rectangle(TPBorder + PenAreaHeight + 3 + TimeScaleArea, LPBorder, PerfStep, 20));
                        Graphik.DrawString( str2,TFont,FontColor, 
                                            new Rectangle(TPBorder + PenAreaHeight + 3 + TimeScaleArea, RPBorder - cw2, PerforateAreaWidth + 20, 20));

                        if (oddStep == true)
                        {
                            Graphik.DrawString( str3, TFont, FontColor,
                                                new Rectangle(TPBorder + PenAreaHeight + 3 + TimeScaleArea, LPBorder + (RPBorder - LPBorder) / 2 - cw4, PerfStep, 20));
                        }
                    }



                    // Short ticks in the scale strip for each interior column.
                    foreach (double dx in GridXcoord)
                    {
                       Graphik.DrawLine(GridPen, (int)Math.Round(dx), TPBorder - (PenAreaHeight + PerfHeight) * (1 - 2 * (int)mode), (int)Math.Round(dx), TPBorder - (PenAreaHeight + PixPerMm) * (1 - 2 * (int)mode), (int)mode);
                    }

                }
                
                //
                // Рисуем сама сетка
                //
                GridStep = Screen.Graphic.GridStep * PixPerMm;  //1 мм = 4 пикселам

                // First multiple of GridStep at or above 60 px: 20 px gives 60, 16 px gives 64, 25
                // px gives 75.
                DateTimeStep_ = 0;
                while (DateTimeStep_ < MinDateTimeStep)
                {
                    DateTimeStep_ += GridStep;
                }

                GridYstartCoord = 0;
                GridYstartCoord_ = 16;
                if (Screen.Graphic.GridEnable == 1)
                {
                    int i = TPBorder;
                    int d1 = DateTimePixCounter;

                    if (mode == gAlign.Vertical)
                    {
                        // Lines are laid from TPBorder toward BPBorder every GridStep px. After
                        // the loop GridYstartCoord_ holds the distance from the last line to the
                        // bottom edge, the phase PaperMoveUp starts from.
                        while(i < BPBorder - 1)
                        {
                            Graphik.DrawLine(GridPen, LPBorder, i, RPBorder, i, (int)mode);
                            GridYstartCoord_ = BPBorder - 2 - i;
                            // A label goes on each line where d1 has wrapped to 0: the first line,
                            // then every DateTimeStep_ px. It is drawn only if more than PerfWidth
                            // rows remain below the line, and DateTimePixCounter_ records that
                            // label's distance from the bottom less 18 px (17 in Horizontal mode).
                            if ((d1 == 0) && (GridYstartCoord_ > PerfWidth))
                            {
                                DateTimePixCounter_ = BPBorder - i - 18;

                                if (Screen.Graphic.TimeEnable == 1)
                                {
                                    TFont.Angle = 0;
                                    Graphik.DrawString( DTBotBorder.ToString("T", DateTimeFormatInfo.InvariantInfo),
                                                        TFont, FontColor, new Rectangle (LPBorder + 1*1*4, i + 2, PerfStep, 20));
                                }

                                if (Screen.Graphic.DateEnable == 1)
                                {
                                    TFont.Angle = 0;
                                    Graphik.DrawString( DTBotBorder.ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo),
                                                        TFont, FontColor, new Rectangle (RPBorder - 65, i + 2, PerfStep, 20));
                                }
                            }

                            i += GridStep;
                            d1 += GridStep;
                            if (d1 >= MinDateTimeStep)
                            {
                                d1 = 0;
                            }
                        
                             // Each grid line steps the label time back by GridStep pixels' worth,
                             // so every label shows the time at its own line.
                             DTBotBorder = DTBotBorder.Subtract(TimeSpan.FromMilliseconds(GridStep * Pspeed[Screen.Graphic.PaperSpeed]));
                        }
                    }
                    else
                    { 
                        while(i > BPBorder)
                        {
                            Graphik.DrawLine(GridPen, LPBorder, i, RPBorder, i, (int)mode);
                            GridYstartCoord_ = i - BPBorder - 1;
                            if ((d1 == 0) && (GridYstartCoord_ > PerfWidth))
                            {
                                    DateTimePixCounter_ = i - BPBorder - 17;

                                if (Screen.Graphic.TimeEnable == 1)
                                {
                                    TFont.Angle = 270;
                                    Graphik.DrawString( DTBotBorder.ToString("T", DateTimeFormatInfo.InvariantInfo),
                                                        TFont, FontColor,
                                                        new Rectangle (i - 2, LPBorder + 1*1*4, PerfStep, 20));
                                }

                                if (Screen.Graphic.DateEnable == 1)
                                {
                                    TFont.Angle = 270;
                                    Graphik.DrawString( DTBotBorder.ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo),
                                                        TFont, FontColor,
                                                        new Rectangle (i - 2, RPBorder - 65, PerfStep, 20));
                                }
                            }

                            i -= GridStep;
                            d1 += GridStep;
                            if (d1 >= MinDateTimeStep)
                            {
                                d1 = 0;
                            }
                        
                             DTBotBorder = DTBotBorder.Subtract(TimeSpan.FromMilliseconds(GridStep * Pspeed[Screen.Graphic.PaperSpeed]));
                        }
                
                    }
                }
                }

                // Restores the real bottom edge after the label walk.
                DTBotBorder = DTUpBorder.Subtract(Time_OnScreen);

                //
                // Перфорация
                //
                if (Screen.Graphic.PerfEnable == 1)
                {
                    Rectangle Rct;

                    if (Align == gAlign.Vertical)
                    {
                        // Hole rectangle 15 x 10 px, turned for Horizontal mode.
                        Rct = new Rectangle(0, 0, PerfWidth, PerfHeight);
                    }
                    else
                    {
                        Rct = new Rectangle(0, 0, PerfHeight, PerfWidth);
                    }

                    int i = 0; PerfPeriod = 0; PerfLength = 0; PerfLength_ = 0;

                    PerfOffset = ((PerforateAreaWidth - PerfWidth) >> 1);

                    for (int j = 0; j < 2; j++)
                    {
                        // Two strips: j = 0 at LBorder + 5 and j = 1 at RPBorder + 1 + 5. Holes
                        // start at TPBorder (TPBorder - 10 in Horizontal mode) and repeat every
                        // 109 px, the cycle PaperMoveDown produces; PerfPeriod_ is left at the
                        // distance from the last hole to the bottom edge.
                        i = TPBorder - PerfHeight * (int)Align;

                        if (Align == gAlign.Vertical)
                        {
                            Rct.X = LBorder * (1 - j) + PerfOffset + (RPBorder + 1) * j;
                        }
                        else
                        {
                            Rct.Y = LBorder * (1 - j) + PerfOffset + (RPBorder + 1) * j;
                        }


                        while (( (i <= BPBorder - PerfHeight - 1 && Align == gAlign.Vertical) ||
                                 (i >= BPBorder + PerfHeight + 1 && Align == gAlign.Horizontal) ))
                        {
                            if (Align == gAlign.Vertical)
                            {
                                Rct.Y = i; PerfPeriod_ = BPBorder - (i + PerfHeight)-1;
                            }
                            else
                            {
                                Rct.X = i; PerfPeriod_ = i - PerfHeight - BPBorder + 1*2*4 ;
                            }

                            Graphik.FillRectangle(PerfColor, Rct);
                            i += 109 * ( 1 - 2 * (int)Align );
                        }
                    }
                }

                // инициализируем перья
                for(int i = 0; i < Screen.Pen.Count; i++)
                {
                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).x = LPBorder + 1;
                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).x1 = LPBorder + 1;
                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).LastPoint = -8000;
                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).Value_new = true;
                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold =  LPBorder + 1;
                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).xold1 = LPBorder + 1;
                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).grafMaxVal_new = false;
                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).grafMinVal_new = false;

                    // In archive mode FirstPoint makes the first archived sample anchor the line.
                    // In real-time mode it stays false, so ReDrawScreen's first segment connects
                    // to the start point WorkAddVal seeds at the top row.
                    if (Screen.ParentDevice.TypeOfScreenData != 0)
                    {
                        //левый край
                        ((SELVETIX.Variables.PenClass)Screen.Pen[i]).FirstPoint = true;
                    }
                    else
                    {
                        //правый край
                        ((SELVETIX.Variables.PenClass)Screen.Pen[i]).FirstPoint = false;
                    }
                }

                //
                // Уставки
                //
                SELVETIX.Variables.PenClass.UstClass U = null;
                if (Screen.Graphic.UstEnable == 1)
                {
                    for (int i = 0; i < Screen.Pen.Count; i++)
                    {
                        // Setpoint lines here run the whole tape length. They are placed with the
                        // pen's own MinVal under Scale 0 or the combined minimum otherwise,
                        // clamped 4 px inside the value area, and drawn only for pens with a
                        // positive scale.
                        if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).ValueOnPixel > 0)
                        {
                            if (Screen.Graphic.Scale == 0)
                            {
                                fmin = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinVal;
                            }

                            for (int j = 0; j < ((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust.Count; j++)
                            {
                                U = ((SELVETIX.Variables.PenClass.UstClass)(((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust[j]));

                                if (U.Type != 0)
                                {
                                    try
                                    {

                                        if (Align == gAlign.Vertical)
                                        {
                                            U.x = LPBorder + (int)((U.Value - fmin) / ((SELVETIX.Variables.PenClass)Screen.Pen[i]).ValueOnPixel);
                                        }
                                        else
                                        {
                                            U.x = RPBorder - (int)((U.Value - fmin) / ((SELVETIX.Variables.PenClass)Screen.Pen[i]).ValueOnPixel);
                                        }

                                        if (U.x < LPBorder + 4)
                                        {
                                            U.x = LPBorder + 4;
                                        }
                                        if (U.x > RPBorder - 4)
                                        {
                                            U.x = RPBorder - 4;
                                        }
                                    }
                                    catch
                                    {
                                        U.x = LPBorder;
                                    }

                                    UstPen.Color = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).wPen.Color;
                                    Graphik.DrawLine(UstPen, U.x, TPBorder - (1 - 3 * (int)mode), U.x, BPBorder, (int)mode);

                                    if (U.Type == 1)
                                    {
                                        UstPen.Color = Color.Red;
                                        Graphik.DrawLine(UstPen, U.x - (2 - 4 * (int)mode), TPBorder - (1 - 3 * (int)mode), U.x - (2 - 4 * (int)mode), BPBorder, (int)mode);
                                    }
                                    else 
                                    {
                                        UstPen.Color = Color.Blue;
                                        Graphik.DrawLine(UstPen, U.x + (2 - 4 * (int)mode), TPBorder - (1 - 3 * (int)mode), U.x + (2 - 4 * (int)mode), BPBorder, (int)mode);
                                    }

                                    // Flags cleared so WorkAddVal leaves these marks alone until
                                    // their type or value changes.
                                    U.grafType_new = false;
                                    U.grafValue_new = false;

                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            //
            // Сбрасываем все указатели
            // 
           UniPen.Color            = Color.Red;
           // A fresh layout starts with no scroll run in progress and no pending speed change, so
           // WorkAddVal does not restart the timer at the speed FirstPaint already used.
           UpMoveFlag              = false;
           DownMoveFlag            = false;
           LitleMoveAfterShowArh   = false;

           Screen.Graphic.PaperSpeed_new = false;
        }

        #endregion

        #region ReDraw


        //
        // Прорисовка архива от времени StartTime
        //
        private void RedrawWork()
        {
            // Archive fill thread: it lowers its own priority and polls every 10 ms while
            // FirstLine is set, unless cancelled. It then draws the visible window back from
            // DTUpBorder and clears RedrawThread to signal completion.
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

            while (FirstLine)
            {
                Thread.Sleep(PerfHeight);

                if (!ThreadRunning)
                {
                    break;
                }
            }

            if (ThreadRunning)
            {
                ReDrawScreen(DTUpBorder);
            }

            RedrawThread = null;
        }

        /// <summary>
        /// Fills the tape row by row back from StartTime; each row is one Time_OnPix earlier and is
        /// written at TPBorder + ArhPos. For each GMode 1 pen it reads blocks backward from the
        /// database and draws samples at or after the row time, then does the same for discrete
        /// pens. It stops at DTBotBorder, 7 px before BPBorder, or when ThreadRunning drops. It
        /// then empties the cached blocks and, if not cancelled, asks for the post-redraw forward
        /// nudge.
        /// </summary>
        private void ReDrawScreen(DateTime StartTime)
        {
            // With no analog pens nothing is drawn, not even discrete pens.
            if (Screen.Pen.Count == 0)
            {
                return;
            }

            double val1, val2;

            // Block sizes: 300 analog records and 30 discrete records per read, both read backward
            // through negative counts.
            int ReadDBBlockSize = 300;
            int DBIndexDistance = 30;

            bool LastP = false;

            //
            // Рисуем новое
            //
            int PenIndex;
            bool FirstTry;
        
            DateTime StopTime;
            DateTime MainCounter = StartTime;

            StopTime = DTBotBorder;
            PenIndex = 0;
            FirstTry = true;

            // Runs while the row time is later than the bottom edge. In the vertical example, with
            // ArhPos starting at 0, the row limit stops it after 256 rows (38 + 256 > 300 - 7),
            // four rows before MainCounter would reach DTBotBorder.
            while (MainCounter > StopTime)
            {
                if (!ThreadRunning)
                {
                    break;
                }

                PenIndex = 0;

                // получаем данные
                foreach (SELVETIX.Variables.PenClass P in Screen.Pen)
                {
                    if (!ThreadRunning)
                    {
                        break;
                    }

                    if (P.GMode == 1)
                    {
                        // A pen reloads on the first row, when the index is first positioned at
                        // the start time, or when its block is used up (index -1).
                        if ((P.DataIndex < 0) || (FirstTry))
                        {
                            lock(this)
                            { 
                                if (!ThreadRunning)
                                {
                                    break;
                                }

                                if (FirstTry)
                                {
                                    // задаём положение индекса
                                    Screen.ParentDevice.DataBase.SetIndex(P, MainCounter, -1);
                                }

                                // получаем данные
                                if (!ThreadRunning)
                                {
                                    break;
                                }

                                Screen.ParentDevice.DataBase.GetBlock( P, -ReadDBBlockSize, out P.TmpArray);
                            }

                            // читаем данные из локальной БД
                            if (!ThreadRunning)
                            {
                                break;
                            }

                            // In real-time mode the first block is extended with the samples held
                            // in memory (arDB, read under its own lock), appended after the
                            // database records; the read index then starts at the last of them.
                            if (FirstTry && Screen.ParentDevice.TypeOfScreenData == 0)
                            {
                                // сначала добавим то, что уже есть в памяти
                                lock (P.arDB.SyncRoot)
                                {
                                    foreach (DB.PenData PD in P.arDB)
                                    {
                                        P.TmpArray.Add(PD);
                                    }
                                }
                            }

                            // устанавливаем указатель на последнем элементе
                            P.DataIndex = P.TmpArray.Count - 1;
                            if (P.DataIndex < 0)
                            {
                                P.DataIndex = 0;
                            }
                        }


                        // val1..val2 is the range already drawn in this row. A sample inside it is
                        // skipped, and each drawn value widens it.
                        val1 = val2 = -NoVals;

                        // рисуем

                        lock(this)
                        { 
                            if (P.TmpArray.Count > 0 && P.DataIndex >= 0)
                            {
                                // Consumes the block downward while samples are not older than
                                // this row's time.
                                while (((DB.PenData)P.TmpArray[P.DataIndex]).DT >= MainCounter)
                                {
                                    if (((DB.PenData)P.TmpArray[P.DataIndex]).Error != 0)
                                    {
                                        P.FirstPoint = true;

                                        if ((((DB.PenData)P.TmpArray[P.DataIndex]).Error != 190) &&
                                           (((DB.PenData)P.TmpArray[P.DataIndex]).Error != 191))
                                        {
                                            P.ErrPix = true;
                                        }
                                    }
                                    else if (P.LastPoint != ((DB.PenData)P.TmpArray[P.DataIndex]).Value)
                                    {
                                        // A good sample equal to P.LastPoint is skipped as a
                                        // repeat. FirstPaint seeds LastPoint with -8000, so the
                                        // first sample passes unless it has exactly that value.
                                        if ((((DB.PenData)P.TmpArray[P.DataIndex]).Value < val1) ||
                                            (((DB.PenData)P.TmpArray[P.DataIndex]).Value > val2) ||
                                            (val1 == -NoVals))
                                        {
                                            if (val1 == -NoVals)
                                            {
                                                val1 = val2 = (float)((DB.PenData)P.TmpArray[P.DataIndex]).Value;
                                            }
                                            try
                                            {
                                                if (Screen.Graphic.Scale == 0)
                                                {
                                                    MinValScale = P.MinVal;
                                                }

                                                if (P.ValueOnPixel > 0)
                                                {
                                                    if (Align == gAlign.Vertical)
                                                    {
                                                        P.x1 = (int)((((DB.PenData)P.TmpArray[P.DataIndex]).Value - MinValScale) / P.ValueOnPixel) + 
                                                                    LPBorder;
                                                    }
                                                    else
                                                    {
                                                        P.x1 = RPBorder - 
                                                               (int)((((DB.PenData)P.TmpArray[P.DataIndex]).Value - MinValScale) / P.ValueOnPixel);
                                                    }
                                                }

                                                if (P.x1 <= LPBorder)
                                                {
                                                    P.x1 = LPBorder + 1;
                                                }

                                                if (P.x1 >= RPBorder)
                                                {
                                                    P.x1 = RPBorder - 1;
                                                }

                                                // LastPoint is updated only when the conversion
                                                // succeeded.
                                                P.LastPoint = ((DB.PenData)P.TmpArray[P.DataIndex]).Value;
                                            }
                                            catch
                                            {
                                                P.x1 = LPBorder + 1;
                                            }

                                            //
                                            // сразу же рисуем точку
                                            //
                                            if (P.FirstPoint)
                                            {
                                                P.xold1 = P.x1;
                                                // A first sample anchors at the current row and is
                                                // drawn at once from there.
                                                P.yold1 = TPBorder + ArhPos * (1 - 2 * (int)Align); 
                                                P.FirstPoint = false;
                                            }

                                            P.ErrPix = false;
                                            DrawPenVal( PenIndex, TPBorder + ArhPos * (1 - 2 * (int)Align));

                                            if (P.LastPoint < val1)
                                            {
                                                val1 = P.LastPoint;
                                            }

                                            if (P.LastPoint > val2)
                                            {
                                                val2 = P.LastPoint;
                                            }

                                        }
                                        
                                    }

                                    P.DataIndex--;

                                    if (P.DataIndex < 0)
                                    {
                                        break;
                                    }

                                     // поток убит?
                                    if (!ThreadRunning)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    PenIndex++;
                }

                //
                // ДПшки
                //
                if (Screen.Graphic.DiskrEnable == 1)
                {
                    foreach (SELVETIX.Variables.DPenClass D in Screen.DPen)
                    {
                        if (!ThreadRunning)
                        {
                            break;
                        }

                        //Порверяем на наличие ошибок
                        if (!D.Error)
                        {
                            // Discrete pens reload on the first row, seeking at the start time, or
                            // when their block is used up. The source order is setpoint, trend,
                            // event, as in WorkPaperMove.
                            if ((D.DataIndex < 0) || (FirstTry))
                            {
                                lock(this)
                                {
                                    if (!ThreadRunning)
                                    {
                                        break;
                                    }

                                    if (D.Ust != null)
                                    {
                                        //Устройство

                                        if (FirstTry)
                                        {
                                            // задаём положение индекса
                                            Screen.ParentDevice.DataBase.SetIndex(D.Ust, MainCounter, -1);
                                        }

                                        if (!ThreadRunning)
                                        {
                                            break;
                                        }

                                        Screen.ParentDevice.DataBase.GetBlock(D.Ust, -DBIndexDistance, out D.TmpArray);
                                    }
                                    else if (D.Trend != null)
                                    {
                                        //Тренд
                                        if (FirstTry)
                                        {
                                            // задаём положение индекса
                                            Screen.ParentDevice.DataBase.SetIndex(D.Trend, MainCounter, -1);
                                        }

                                        if (!ThreadRunning)
                                        {
                                            break;
                                        }

                                        Screen.ParentDevice.DataBase.GetBlock(D.Trend, -DBIndexDistance, out D.TmpArray);
                                    }
                                    else
                                    {
                                        //события
                                        if (FirstTry)
                                        {
                                            // задаём положение индекса
                                            if (D.Event != null)
                                            {
                                                Screen.ParentDevice.DataBase.SetIndex(D.Event, MainCounter, -1);
                                            }
                                        }

                                        if (!ThreadRunning)
                                        {
                                            break;
                                        }

                                        Screen.ParentDevice.DataBase.GetBlock(D.Event, -DBIndexDistance, out D.TmpArray);
                                    }

                                    // устанавливаем указатель на последнем элементе
                                    D.DataIndex = D.TmpArray.Count - 1;
                                    if (D.DataIndex < 0)
                                    {
                                        D.DataIndex = 0;
                                    }
                                }
                            }
                        }

                        if (D.Error && D.Pen != null)
                        {
                            // Error pens are drawn at the current row with the linked pen's
                            // ErrPix.
                            SELVETIX.MainForm.MForm.DiskretF.DrawDPen(D, TPBorder + ArhPos * (1 - 2 * (int)Align), D.Pen.ErrPix);
                            continue;
                        }

                        LastP = D.LastPoint;

                        lock(this)
                        { 
                            if (D.TmpArray.Count > 0 && D.DataIndex >= 0 && D.DataIndex < D.TmpArray.Count)
                            {
                                // LastP starts from the record at the read index. Records not
                                // older than the row time are walked, each setting LastPoint to
                                // its inverse State, and LastP ends true if it started true or any
                                // walked record has State true.
                                LastP = ((DB.SetData)D.TmpArray[D.DataIndex]).State;

                                while (((DB.SetData)D.TmpArray[D.DataIndex]).DT >= MainCounter)
                                {
                                    D.LastPoint = ! (((DB.SetData)D.TmpArray[D.DataIndex]).State);

                                    if (!LastP)
                                    {
                                        LastP = ((DB.SetData)D.TmpArray[D.DataIndex]).State;
                                    }

                                    D.DataIndex--;
                                    if (D.DataIndex < 0)
                                    {
                                        break;
                                    }
                                }

                            }
                        }

                        lock(this)
                        { 
                            // The row is drawn with the state in LastP.
                            SELVETIX.MainForm.MForm.DiskretF.DrawDPen(D, TPBorder + ArhPos * (1 - 2 * (int)Align), LastP);
                        }
                    
                    }
                
                }

                lock(this)
                {
                    // Next row: one pixel further from TPBorder and one Time_OnPix earlier. This
                    // runs under the lock because WorkPaperMove also raises ArhPos while the tape
                    // moves.
                    ArhPos++;

                    MainCounter = MainCounter.Subtract(Time_OnPix);
                }

                if (Align == gAlign.Vertical)
                {
                    // Row limit 7 px before BPBorder, the same margin DrawPenVal(int, int)
                    // enforces.
                    if (TPBorder + ArhPos > BPBorder - 7)
                    {
                        break;
                    }
                }
                else
                {
                    if (TPBorder - ArhPos < BPBorder + 7)
                    {
                        break;
                    }
                }

                // After the first row, pens reload only when a block runs out.
                FirstTry = false;
            }

            // удаляем весь непотребный хлам из переменных
            foreach (SELVETIX.Variables.PenClass P in Screen.Pen)
            {
                // Cached blocks are emptied and trimmed to free memory.
                P.TmpArray.Clear();
                P.TmpArray.TrimToSize();
            }

            if (Screen.Graphic.DiskrEnable == 1)
            {
                foreach (SELVETIX.Variables.DPenClass D in Screen.DPen)
                {
                    D.TmpArray.Clear();
                    D.TmpArray.TrimToSize();
                }
            }

            // если мы не выходим из потока, то задаём флаги о том, что нужно проделать небольшое смещение ленты
            if (!ThreadRunning)
            {
                return;
            }

            // Only a completed, uncancelled fill asks WorkPaperMove for the six-step forward
            // nudge.
            LitleMoveAfterShowArh = true;
        }
       #endregion

        #region MAIN
        /// <summary>
        /// Prepares the form for a screen and shows it; drawing starts on the next Paint. It stops
        /// running workers first and does nothing more if any of them is still alive. Mode is cast
        /// to gAlign, so 0 gives a vertical tape and 1 a horizontal one. X, Y, Width and Height set
        /// the client area in which FirstPaint lays out the tape.
        /// </summary>
        public void Show(SELVETIX.Variables.ScreenClass Screen, int X, int Y, int Width, int Height, byte Mode)
        {


            // 1) Если мы приказали закрыть форму, то сначала нужно закрыть все бесконечные циклы
            StopThreads();

            // если потоки ещё не закрыты, ничего не делаем
            if          ((ArhViewThread == null)  && (PMoveThread == null)   && 
                        (SetPointThread == null) && (RedrawThread == null))
            {
                // The screen reference is replaced only after all four workers have stopped.
                this.Screen = Screen;
                // инициализируем
                lock(Screen.Pen.SyncRoot)
                {
                    // Pens flagged Deleted are dropped under the list's lock; i-- makes the loop
                    // re-check the index the next pen shifts into.
                    for(int i = 0; i < Screen.Pen.Count; i++)
                    {
                        if( ((SELVETIX.Variables.NamesClass)Screen.Pen[i]).Deleted )
                        {
                            Screen.Pen.RemoveAt(i--);
                        }
                    }
                }


                // Paper, grid and font colours are indexes into Constants_Enums.ColorList.
                PaperColor = SELVETIX.Variables.Constants_Enums.ColorList[Screen.Graphic.PaperColor];
                GridColor  = SELVETIX.Variables.Constants_Enums.ColorList[Screen.Graphic.GridColor];
                FontColor  = SELVETIX.Variables.Constants_Enums.ColorList[Screen.Graphic.FontColor];
                CantColor  = Color.Black;
                PerfColor  = Color.Brown;

                this.BackColor = PaperColor;
                this.Location = new Point(X, Y);
                this.ClientSize = new Size(Width, Height);    

                // Layout sizes depend on the settings: a 25 px perforation strip or a 2 px margin,
                // a 20 px scale strip only for a common scale or a single pen, and a 15 px
                // pen-head area or 3 px without heads.
                if (Screen.Graphic.PerfEnable == 1)
                {
                    PerforateAreaWidth = 25;
                }
                else
                {
                    PerforateAreaWidth = 2;
                }

                if ((Screen.Graphic.Scale == 1) || (Screen.Pen.Count == 1))
                {
                    TimeScaleArea = 20;
                }
                else
                {
                    TimeScaleArea = 0;
                }

                if (Screen.Graphic.PenEnable == 1)
                {
                    PenAreaHeight = PerfWidth;
                }
                else
                {
                    PenAreaHeight = PixPerMm * 0 + 3;
                }

                // With discrete pens shown OkReady starts false, which keeps WorkPaperMove idle
                // until it is set true elsewhere.
                if (Screen.Graphic.DiskrEnable == 0)
                {
                    Screen.Graphic.OkReady = true;
                }
                else
                {
                    Screen.Graphic.OkReady = false;
                }

                // задаём цвета кистей, шрифтов и так далее
                if (Screen.ParentDevice.TypeOfScreenData == 0)
                {
                    //левый край
                    UniPen  = new DrawingVALMETRA.PenVALMETRA(CantColor);
                }
                else
                {
                    //правый край
                    UniPen = new DrawingVALMETRA.PenVALMETRA(Color.Red);
                }
                // UniPen, used for the frame and the speed-change line, was made black in
                // real-time mode and red in archive mode just above.
                GridPen = new DrawingVALMETRA.PenVALMETRA(GridColor);
                PerfPen = new DrawingVALMETRA.PenVALMETRA(PerfColor);
                ErasePen = new DrawingVALMETRA.PenVALMETRA(PaperColor);
                UstPen = new DrawingVALMETRA.PenVALMETRA(Color.Blue, 2);
                // FontEx exposes Angle, which the label code sets to 0 or 270 depending on
                // orientation.
                TFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 8f, FontStyle.Regular);
                ChanValFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 16f, FontStyle.Bold);

      
                // The orientation must be set before Paint, since FirstPaint and every step read
                // it.
                this.Align = (gAlign)Mode;

                // Makes the next Paint event run the first layout and start the workers.
                this.FirstDraw = true;


                // Делаем Show
                this.BringToFront();
                this.Show();

            }
 
        }

        /// <summary>
        /// Отключение всех потоков, установка обработчиков на null
        /// </summary>
        private void StopThreads()
        {
            //1. Stop all timers
            int k = 0;

            // Stops every worker and waits for each to finish. Under the form lock it disposes
            // both timers and waits on their busy flags, clears the two threads' run flags and
            // raises the database BreakFlag. Outside the lock it waits for RedrawThread and
            // ArhViewThread to null themselves, so their own lock(this) blocks can finish. Each
            // wait sleeps 100 ms up to 101 times, then reports an error event and gives up;
            // BreakFlag is lowered at the end.
            lock (this)
            {   
                if (PMoveThread != null)
                {
                    // The timer is disposed and its field nulled first, so a late callback sees
                    // the null field and returns.
                    PMoveThread.Dispose();
                    PMoveThread = null;

                    k = 0;
                    while (ThreadPMoveRunning)
                    {
                        Thread.Sleep(PerfStep);
                        k++;
                        if (k > PerfStep)
                        {
                            SELVETIX.Variables.Constants_Enums.SetErrorEvent(this, new SELVETIX.ErrorEventArgs("->Невозможно закрыть поток PMoveThread.", 0));
                            break;
                        }
                    }
                }

                if (SetPointThread != null)
                {
                    SetPointThread.Dispose();
                    SetPointThread = null;

                    k = 0;
                    while (ThreadSetPointRunning)
                    {
                        Thread.Sleep(PerfStep);
                        k++;
                        if (k > PerfStep)
                        {
                            SELVETIX.Variables.Constants_Enums.SetErrorEvent(this, new SELVETIX.ErrorEventArgs("->Невозможно закрыть поток SetPointThread.", 0));
                            break;
                        }
                    }
                }

                if (ArhViewThread != null)
                {
                      ArhViewWorkRun = false;

                }

                if (RedrawThread != null)
                { 
                    // 1. передаём событие прогрузки на выход
                    ThreadRunning = false;
                }

                if (Screen != null)
                {
                    Screen.ParentDevice.DataBase.BreakFlag = true;
                }
            }



            // 2. ждём их полного выхода
            k = 0;
            while (RedrawThread != null)
            {
                Thread.Sleep(PerfStep);
                k++;
                if (k > PerfStep)
                {
                    SELVETIX.Variables.Constants_Enums.SetErrorEvent(this, new SELVETIX.ErrorEventArgs("->Невозможно закрыть поток RedrawThread.", 0));
                    break;
                }
            }

            // ждём их полного выхода
            k = 0;
            while (ArhViewThread != null)
            {
                Thread.Sleep(PerfStep);
                k++;
                if (k > PerfStep)
                {
                    SELVETIX.Variables.Constants_Enums.SetErrorEvent(this, new SELVETIX.ErrorEventArgs("->Невозможно закрыть поток ArhViewThread.", 0));
                    break;
                }
            }

            if (Screen != null)
            {
                Screen.ParentDevice.DataBase.BreakFlag = false;
            }
        }


        /// <summary>
        /// Закрытие графических объектов, Graphics и остановка потоков
        /// </summary>      
        public bool End()
        {
            // Releases the drawing objects, hides the form and returns true. If any worker is
            // still alive after StopThreads it returns false and leaves everything in place, so
            // the caller can try again. While FirstDraw is set it returns true at once without
            // stopping or releasing anything.
            if (FirstDraw)
            {
                return true;
            }

            StopThreads();

            // если потоки ещё не закрыты, ничего не освобождаем
            if ((ArhViewThread == null) && (PMoveThread == null) &&
                (SetPointThread == null) && (RedrawThread == null))
            {
               //3. убиваем графические объекты
               lock (this)
                {   
                    // Освобождаем все Graphic объекты: Pens, Brushes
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
                    if (PerfPen != null)
                    {
                        PerfPen.Dispose();
                        PerfPen = null;
                    }
                    if (ErasePen != null)
                    {
                        ErasePen.Dispose();
                        ErasePen = null;
                    }
                    if (UstPen != null)
                    {
                        UstPen.Dispose();
                        UstPen = null;
                    }
                    if (TFont != null)
                    {
                        TFont.Dispose();
                        TFont = null;
                    }
                    if (ChanValFont != null)
                    {
                        ChanValFont.Dispose();
                        ChanValFont = null;
                    }

                    // The graphics context is released last; only the Paint handler creates it
                    // again, once FirstDraw is set anew.
                    if (Graphik != null)
                    {
                        Graphik.Dispose();
                        Graphik = null;
                    }

                    // объекты освободились - скрываем форму
                    this.Visible = false;

                    return true;

                }//lock
        }

            return false;
        
        }


        /// <summary>
        /// Перерисовка всего экрана
        /// </summary>        
        public void ReDraw()
        {
            // Rebuilds the whole tape in place: it stops the workers, chooses the time the new top
            // edge shows, and clears the surface. It then redraws the discrete view, runs
            // FirstPaint, and restarts the workers the same way the first Paint does.
            StopThreads();

            // Real-time mode restarts at the device clock; archive mode keeps the current top
            // edge, so the view stays at the same point in the archive.
            if (Screen.ParentDevice.TypeOfScreenData == 0)
            {
                Screen.TimeToShow = Screen.ParentDevice.Now_Time;
            }
            else
            {
                Screen.TimeToShow = DTUpBorder;
            }

            // убираем весь бред с экрана
             this.Refresh();
             // Filling with the form's background colour wipes the old tape before FirstPaint
             // draws over it.
             Graphik.FillRectangle(BackColor, ClientRectangle);

            // обновляем ДП - ы
            if (Screen.Graphic.DiskrEnable == 1)
            {
                SELVETIX.MainForm.MForm.DiskretF.ReDraw();
            }

            if (Screen.ParentDevice.TypeOfScreenData == 0)
            {
                UniPen.Color = CantColor;
            }
            else
            {
                UniPen.Color = Color.Red;
            }

            // An out-of-range speed index falls back to index 7 (250 ms per pixel) before the
            // layout and the timer period are read from Pspeed.
            if (Screen.Graphic.PaperSpeed >= Pspeed.Length)
            {
                Screen.Graphic.PaperSpeed = (byte)(Pspeed.Length - 3);
            }

            FirstPaint(Align);

            if (Screen.ParentDevice.TypeOfScreenData == 0)
            {
                //левый 
                //Запускаем рисование
                PMoveThread = new System.Threading.Timer(new System.Threading.TimerCallback(WorkPaperMove), null, 0, Pspeed[Screen.Graphic.PaperSpeed]);

                // FirstLine is set before the value timer starts, so WorkPaperMove and RedrawWork
                // wait for its first pass; in archive mode it is cleared since no value timer
                // runs.
                FirstLine = true;
                SetPointThread = new System.Threading.Timer(new System.Threading.TimerCallback(WorkAddVal), null, 0, ValueRefreshReqestPeriod);
            }
            else
            {
                 //правый
                FirstLine = false;
                ArhViewThread = new Thread( new ThreadStart(ArhViewWork) );
                ArhViewThread.Start();
            }   
            
            //Запускаем перерисовку
            ThreadRunning = true;
            // The archive fill starts last, after ThreadRunning is raised.
            RedrawThread  = new Thread ( new ThreadStart(RedrawWork));
            RedrawThread.Start();
        }

        #endregion



        #region Events

         
        /// <summary>
        /// First paint after Show: builds the graphics context from the form and resets an
        /// out-of-range speed index as ReDraw does. It then lays out the tape and starts the fill
        /// thread, then the mode's workers. Later Paint events do nothing; all drawing goes through
        /// Graphik.
        /// </summary>
        private void GraphikForm_Paint(object sender, PaintEventArgs e)
        {
            if (FirstDraw)
            {        
                this.Graphik = DrawingVALMETRA.GraphicsVALMETRA.FromControl(this);

                if (Screen.Graphic.PaperSpeed >= Pspeed.Length)
                {
                    Screen.Graphic.PaperSpeed = (byte)(Pspeed.Length - 3);
                }

                FirstPaint(Align);

                //Запускаем перерисовку
                ThreadRunning = true;
                RedrawThread = new Thread ( new ThreadStart(RedrawWork));
                RedrawThread.Start();

                if (Screen.ParentDevice.TypeOfScreenData == 0)
                {
                    //левый 
                    //Запускаем рисование
                    PMoveThread = new System.Threading.Timer(new System.Threading.TimerCallback(WorkPaperMove), null, 0, Pspeed[Screen.Graphic.PaperSpeed]);

                    FirstLine = true;
                    SetPointThread = new System.Threading.Timer(new System.Threading.TimerCallback(WorkAddVal), null, 0, ValueRefreshReqestPeriod);
                }
                else
                {
                    //правый
                    FirstLine = false;
                    ArhViewThread = new Thread( new ThreadStart(ArhViewWork) );
                    ArhViewThread.Start();
                }   



                // Cleared last, so End's early return applies until the workers are running.
                FirstDraw = false;
            }
        }

        #endregion
    }

}
