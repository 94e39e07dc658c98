/*
 * Shows a list of pens as bar gauges, each with a scale, min and max labels and TRPointer marks
 * for its Ust entries, drawn upright or, with Mode 1, on their side. Show takes the ScreenClass,
 * removes deleted pens, sizes the form and creates drawing pens and a font. The first Paint after
 * that creates the Gist surface, lays out the bars in FirstPaint and starts the Work thread. Work
 * polls every LoopPeriod ms, calls DrawTable when a pen's range or Ust flags are set, and repaints
 * only the strip of a bar between its old and new ends. The pens' y, yold, gValueOnPixel and _new
 * flags are shared between Work and DrawTable, and DrawTable clears the flags it handles.
 */
namespace Chart
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Threading;
    using DrawingVALMETRA;
    using OpenNETCF.Drawing;

    /// <summary>
    /// Layout uses two axes: an across axis for bar positions (BarXbase, BarStep) and a value axis
    /// running from BarMinY to BarMaxY. In horizontal mode the value axis is screen x, and the
    /// factor (1 + -2 * mode) becomes -1, flipping every offset taken along it.
    /// </summary>
    public class GistogrammForm : System.Windows.Forms.Form																		// Класс гистограммы
    {
        /// <summary>
        /// RamkaWidth is the inset between the three nested outer frame rectangles, and it is also
        /// the base of the four border fields.
        /// </summary>
        private const int RamkaWidth = 1;
        /// <summary>
        /// Pixel gaps at the two ends of the value axis: TopInterval is subtracted at the BarMinY
        /// end and DownInterval at the BarMaxY end.
        /// </summary>
        private const int TopInterval = 25;
        private const int DownInterval = 25;
        /// <summary>
        /// Enters both the tick length and the ShkalaXbase offset.
        /// </summary>
        private const int ShkalaWidth = 7;
        private const int ShkalaOffset = 7;
        /// <summary>
        /// Set by Show; its Pen list and Gistogram settings drive all layout and drawing.
        /// </summary>
        private SELVETIX.Variables.ScreenClass Screen;

        /// <summary>
        /// In vertical mode these are the left, right, top and bottom inner edges. In horizontal
        /// mode RPBorder comes from the height, TPBorder from the width and BPBorder is the small
        /// inset. Example, 570×304 vertical: 3, 566, 3, 300.
        /// </summary>
        private int LPBorder;
        private int RPBorder;
        private int TPBorder;
        private int BPBorder;
        /// <summary>
        /// Set from Screen.Gistogram.PaperColor through ColorList in Show. It is used to erase
        /// labels and Ust marks, and to erase bar strips when no slot frames are shown.
        /// </summary>
        private System.Drawing.Color PaperColor;
        private System.Drawing.Color CantColor;
        /// <summary>
        /// Fills each bar slot when ShowTableRamka is 1; a shrinking bar is also erased to this
        /// colour in that case.
        /// </summary>
        private System.Drawing.Color BackGistColor = System.Drawing.Color.Silver;
        private System.Drawing.Color ShkalaColor = System.Drawing.Color.Navy;
        
        /// <summary>
        /// Computed in FirstPaint. BarMinY is the coordinate of a value equal to MinValScale and
        /// BarMaxY is the full end of the bar. BarHeight is their distance as a positive count and
        /// is the divisor for gValueOnPixel.
        /// </summary>
        private int BarWidth;
        private int BarHeight;
        private int BarMinY;
        private int BarMaxY;
        /// <summary>
        /// Bar i starts at BarXbase + BarStep * i on the across axis; ShkalaXbase is the across
        /// position of bar 0's scale line.
        /// </summary>
        private int BarXbase;
        private int BarStep;
        private int ShkalaXbase;

        /// <summary>
        /// Set from Mode in Show. It is tested both as (byte) 0 and as gAlign.Horizontal, and it is
        /// used as a 0/1 factor in the layout arithmetic.
        /// </summary>
        private gAlign Align;
        /// <summary>
        /// Show sets this so the next Paint builds the surface and starts Work. Work clears it when
        /// it starts, so later Paints do nothing, and End returns at once while it is still true.
        /// </summary>
        public bool FirstDraw = false;

        /// <summary>
        /// Loop condition of Work. Show and End clear it to ask the thread to stop, then wait for
        /// Testthread to become null.
        /// </summary>
        private bool ThreadRunning = false;

        /// <summary>
        /// Created from this form in GistForm_Paint; every draw call here goes through it. End
        /// disposes it only after Work has ended.
        /// </summary>
        private GraphicsVALMETRA Gist = null;
        /// <summary>
        /// UniPen draws the frames in CantColor, and FirstPaint widens it to StandRamkaWidth once
        /// the outer frame is drawn. These pens and TFont are created in Show and released in End.
        /// </summary>
        private PenVALMETRA UniPen = null;
        private PenVALMETRA ErasePen = null;
        private PenVALMETRA ShkalaPen = null;
        private FontEx TFont = null;

        /// <summary>
        /// The value that maps to BarMinY. With Scale 0 it is reloaded from each pen's MinVal
        /// before that pen is placed; with Scale 1, DrawTable sets it to the lowest MinVal of all
        /// pens.
        /// </summary>
        private double MinValScale = 0;

        /// <summary>
        /// The gap between bar slots, and the width and gap of each slot's frame. Show resets all
        /// three from Scale and ShowTableRamka before any layout runs.
        /// </summary>
        private int MinStandInterval = 20;
        private int StandRamkaInterval = 1;
        private int StandRamkaWidth = 2;

        /// <summary>
        /// Sleep of Work between passes, in ms. Show sets it to 100 when PenUstValEmul is on and to
        /// 500 otherwise.
        /// </summary>
        private int LoopPeriod = 500;

        /// <summary>
        /// Non-null while Work runs. Work sets it to null on exit, and that is what Show and End
        /// wait for.
        /// </summary>
        private System.Threading.Thread Testthread = null;

        /// <summary>
        /// The byte values 0 and 1 are used directly as multipliers in layout formulas, so they
        /// must stay 0 and 1.
        /// </summary>
        private enum gAlign : byte
        {
            Vertical = 0,
            Horizontal = 1
        }

        /// <summary>
        /// Mark style for DrawUst. DrawTable maps Ust Type 0, 1 and 2 to None, High and Low, and
        /// uses Clr to erase a mark.
        /// </summary>
        private enum gUst : byte
        {
            None = 0,
            High = 1,
            Low = 2,
            Clr = 3
        }

        // Конструктор класса
        public GistogrammForm()
        {
            // Default form only. Show sets location, size and drawing objects and must run before
            // the Paint that starts drawing.
            InitializeComponent();
        }

        // Метод вызван для очистки всех используемых объектов
        protected override void Dispose(bool disposing)
        {
            // The drawing pens, font and Gist are released in End, not here.
            base.Dispose(disposing);
        }
        //----------------------------------------------------
        // Описание указанной формы
        //----------------------------------------------------
        private void InitializeComponent()
        {
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ClientSize = new System.Drawing.Size(570, 304);
            this.ControlBox = false;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 20, System.Drawing.FontStyle.Bold);
            this.Location = new System.Drawing.Point(0, 40);
         
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "GraphikForm";

            this.Paint += new System.Windows.Forms.PaintEventHandler(this.GistForm_Paint);
        }

        //---------------------------------------------------------------------
        // тело потока перерисовки гистограммы
        //---------------------------------------------------------------------
        private void Work()
        {
            // Colour used to erase a shrinking bar strip; it is chosen for each change from
            // ShowTableRamka.
            System.Drawing.Color ColorValue = System.Drawing.Color.White;
            SELVETIX.Variables.PenClass.UstClass cUst = null;
            // Clearing FirstDraw here stops later Paint events from creating another surface and
            // thread, and it lets End go on to wait for this thread.
            FirstDraw = false;

            while (ThreadRunning)
            {
                // The flag is checked again after the sleep, so a stop request is seen before any
                // drawing and Testthread is cleared at once.
                System.Threading.Thread.Sleep(LoopPeriod);
                if (!ThreadRunning)
                {
                    Testthread = null;
                    return;
                }

                // Each pen goes through three steps: rebuild its scale if its range changed,
                // recompute its bar end if its value changed, then paint the difference and check
                // its Ust entries.
                for (int i = 0; i < Screen.Pen.Count; i++)						// Перерисовка 
                {
                    // A new MinVal or MaxVal changes gValueOnPixel, so the scale is rebuilt. With
                    // Scale 1 the shared scale depends on every pen's range, so all pens are
                    // redrawn (int.MaxValue); otherwise only pen i is.
                    if ((((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gistMaxVal_new) || (((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gistMinVal_new))
                    {
                        if (Screen.Gistogram.Scale == 1)
                            DrawTable(int.MaxValue);
                        else
                            DrawTable(i);
                    }

                    // The bar end is y = BarMinY ∓ (cValue − MinValScale) / gValueOnPixel, clamped
                    // to the bar. Vertical example: range 0..100, BarHeight 241, BarMinY 272 give
                    // gValueOnPixel ≈ 0.415; a cValue of 50 gives 120 pixels, so y = 152.
                    if (((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValue_new)
                    {
                        try
                        {
                            // With Scale 0 each pen uses its own zero; with Scale 1, MinValScale
                            // keeps the common minimum set by DrawTable.
                            if (Screen.Gistogram.Scale == 0)
                                MinValScale = ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).MinVal;

                            // gValueOnPixel stays 0 until DrawTable runs with a positive
                            // BarHeight. Until then y is left unchanged, but the flag is still
                            // cleared.
                            if (((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValueOnPixel > 0)
                            {
                                // Vertical: larger values move up to smaller y, so the result is
                                // clamped between BarMaxY at the top and BarMinY.
                                if ((byte)Align == 0)
                                {
                                    ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y = BarMinY - (int)((((SELVETIX.Variables.PenClass)(Screen.Pen[i])).cValue - MinValScale) / ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValueOnPixel);
                                    if ((((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y >= BarMinY)) ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y = BarMinY;
                                    if (((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y <= BarMaxY) ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y = BarMaxY;
                                }
                                else
                                {
                                    ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y = BarMinY + (int)((((SELVETIX.Variables.PenClass)(Screen.Pen[i])).cValue - MinValScale) / ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValueOnPixel);
                                    // Horizontal: values grow rightwards from BarMinY, so the two
                                    // bounds swap roles.
                                    if (((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y < BarMinY) ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y = BarMinY;
                                    if (((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y > BarMaxY) ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y = BarMaxY;
                                }
                            }
                            ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValue_new = false;
                        }
                        catch
                        {
                            ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y = BarMinY;
                        }
                    }

                    // Only the strip between yold and y is painted, so an unchanged value costs no
                    // drawing.
                    if (((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y != ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold)
                    {
                        // Erased strips take the slot fill when frames are shown, otherwise the
                        // form background.
                        if (Screen.Gistogram.ShowTableRamka == 1) ColorValue = BackGistColor;
                        else ColorValue = PaperColor;
                        // In vertical mode a larger y means the bar shrank, so the strip is
                        // erased. In horizontal mode a larger y means it grew, so the strip takes
                        // the pen's wPen colour. The rectangles swap x and y for the horizontal
                        // case.
                        if (((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y > ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold)
                        {
                            if ((byte)Align == 0)
                                Gist.FillRectangle(ColorValue, new Rectangle(BarXbase + BarStep * i, ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold, BarWidth, ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y - ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold));
                            if (Align == gAlign.Horizontal)
                                Gist.FillRectangle(((SELVETIX.Variables.PenClass)(Screen.Pen[i])).wPen.Color, new Rectangle(((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold, BarXbase + BarStep * i, ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y - ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold, BarWidth));
                        }

                        // The opposite case: vertical growth is filled with the pen colour, and a
                        // horizontal shrink is erased.
                        if (((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y < ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold)
                        {
                            if ((byte)Align == 0)
                                Gist.FillRectangle(((SELVETIX.Variables.PenClass)(Screen.Pen[i])).wPen.Color, new Rectangle(BarXbase + BarStep * i, ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y, BarWidth, ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold - ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y));
                            if (Align == gAlign.Horizontal)
                                Gist.FillRectangle(ColorValue, new Rectangle(((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y, BarXbase + BarStep * i, ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold - ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y, BarWidth));
                        }
                        ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold = ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y;
                    }

                    // Any Ust whose value or type flag is set makes DrawTable(i) rebuild that
                    // pen's scale and marks. DrawTable also clears those flags, so each change is
                    // drawn once.
                    for (int j = 0; j < ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).Ust.Count; j++)
                    {
                        cUst = (SELVETIX.Variables.PenClass.UstClass)(((SELVETIX.Variables.PenClass)(Screen.Pen[i])).Ust[j]);
                        if ((cUst.gistType_new) || (cUst.gistValue_new))								// Выставляем новые уставки если они были измененны
                        {
                            DrawTable(i);	// новые уставки
                        }
                    }
                }
            }
            // Reached when ThreadRunning is false at the loop test. Clearing Testthread tells Show
            // or End that the thread is done.
            Testthread = null;
        }

        //-------------------------------------------------------
        // нарисовать или стереть уставку    
        //-------------------------------------------------------
        private void DrawUst(int x, int y, gUst mode, gAlign Align)
        {
            // Each style paints the mark in its colour with last argument 1, then again in black
            // with 2. Clr makes a single pass in PaperColor to wipe it. Horizontal swaps x and y
            // and passes 2 as the fourth argument.
            switch (mode)
            {
                case gUst.None:
                    if ((byte)Align == 0)
                    {
                        Gist.TRPointer(x, y, System.Drawing.Color.White, 1, 1);
                        Gist.TRPointer(x, y, System.Drawing.Color.Black, 1, 2);
                    }
                    else
                    {
                        Gist.TRPointer(y, x, System.Drawing.Color.White, 2, 1);
                        Gist.TRPointer(y, x, System.Drawing.Color.Black, 2, 2);
                    }
                    break;
                case gUst.High:
                    if ((byte)Align == 0)
                    {
                        Gist.TRPointer(x, y, System.Drawing.Color.Red, 1, 1);
                        Gist.TRPointer(x, y, System.Drawing.Color.Black, 1, 2);
                    }
                    else
                    {
                        Gist.TRPointer(y, x, System.Drawing.Color.Red, 2, 1);
                        Gist.TRPointer(y, x, System.Drawing.Color.Black, 2, 2);
                    }
                    break;
                case gUst.Low:
                    if ((byte)Align == 0)
                    {
                        Gist.TRPointer(x, y, System.Drawing.Color.Blue, 1, 1);
                        Gist.TRPointer(x, y, System.Drawing.Color.Black, 1, 2);
                    }
                    else
                    {
                        Gist.TRPointer(y, x, System.Drawing.Color.Blue, 2, 1);
                        Gist.TRPointer(y, x, System.Drawing.Color.Black, 2, 2);
                    }
                    break;
                case gUst.Clr:
                    if ((byte)Align == 0)
                        Gist.TRPointer(x, y, PaperColor, 1, 1);
                    else
                        Gist.TRPointer(y, x, PaperColor, 2, 1);
                    break;
            }
        }

        /// <summary>
        /// Draws the outer frame and derives all bar geometry from the client size. It then draws
        /// every scale through DrawTable and puts each bar at its zero end with gValue_new set, so
        /// Work paints it on its first pass.
        /// </summary>
        private void FirstPaint(gAlign mode)
        {
            // Three nested rectangles, each inset by RamkaWidth: black, gray, black.
            PenVALMETRA MovePen = new PenVALMETRA(Color.Gray, 1);

            Gist.DrawRectangle(UniPen, this.ClientRectangle);
            Gist.DrawRectangle(
                        MovePen,
                        RamkaWidth,
                        RamkaWidth,
                        this.ClientRectangle.Width - RamkaWidth - 1,
                        this.ClientRectangle.Height - RamkaWidth - 1);
            MovePen.Dispose();
            MovePen = null;
            Gist.DrawRectangle(
                        UniPen,
                        2 * RamkaWidth,
                        2 * RamkaWidth,
                        this.ClientRectangle.Width - 2 * RamkaWidth - 2,
                        this.ClientRectangle.Height - 2 * RamkaWidth - 2);

            // For 570×304 the borders are L 3, R 566, T 3, B 300 in vertical mode. Horizontal mode
            // uses width and height the other way: R 300, T 566, B 3.
            if ((byte)mode == 0)
            {
                LPBorder = 3 * RamkaWidth;
                RPBorder = this.ClientRectangle.Width - RamkaWidth - 3 * RamkaWidth;
                TPBorder = 3 * RamkaWidth;
                BPBorder = this.ClientRectangle.Height - RamkaWidth - 3 * RamkaWidth;
            }
            else
            {
                LPBorder = 3 * RamkaWidth;
                RPBorder = this.ClientRectangle.Height - RamkaWidth - 3 * RamkaWidth;
                TPBorder = this.ClientRectangle.Width - RamkaWidth - 3 * RamkaWidth;
                BPBorder = 3 * RamkaWidth;
            }
            // (1 + -2 * mode) is +1 for vertical and −1 for horizontal. Vertical example: BarMinY
            // = 300 − 28 = 272, BarMaxY = 3 + 28 = 31, BarHeight = 241. Horizontal: BarMinY = 3 +
            // 28 = 31, BarMaxY = 566 − 28 = 538, BarHeight = 507.
            BarMinY = BPBorder - (TopInterval + StandRamkaWidth + StandRamkaInterval) * (1 + -2 * (byte)mode);
            BarMaxY = TPBorder + (DownInterval + StandRamkaWidth + StandRamkaInterval) * (1 + -2 * (byte)mode);
            BarHeight = (BarMinY - BarMaxY) * (1 + -2 * (byte)mode);
            // The across length, minus Count+1 gaps and two frame widths per bar, is shared
            // between the bars. Example with 3 pens, width 570 and frames on: (563 − 80 − 18) / 3
            // = 155. With no pens a width of 10 is used instead of dividing by zero.
            if (Screen.Pen.Count > 0)
                BarWidth = (RPBorder - LPBorder - MinStandInterval * (Screen.Pen.Count + 1) - (StandRamkaWidth + StandRamkaInterval) * 2 * Screen.Pen.Count) / (Screen.Pen.Count);
            else
                BarWidth = 10;
            // Example: BarXbase = 3 + 20 + 3 = 26 and BarStep = 155 + 20 + 6 = 181.
            BarXbase = LPBorder + MinStandInterval + StandRamkaWidth + StandRamkaInterval;

            BarStep = BarWidth + MinStandInterval + (StandRamkaWidth + StandRamkaInterval) * 2;
            // Vertical puts the scale line left of bar 0: 26 − (3 + 7 − 2 + 3) = 15. In horizontal
            // mode the (BarWidth − 6) term and the sign flip place it at BarXbase + BarWidth + 5,
            // past the bar's far edge.
            ShkalaXbase = BarXbase - (StandRamkaWidth + StandRamkaInterval + ShkalaWidth - 2 + 3 + (BarWidth - 2 * 3) * (byte)mode) * (1 + -2 * (byte)mode);
            // The width is set only now, so the three outer rectangles use the default width and
            // the slot frames drawn by DrawTable use StandRamkaWidth.
            UniPen.Width = StandRamkaWidth;
            DrawTable(int.MaxValue);
            // y and yold both start at BarMinY, so Work's first pass paints each bar from its zero
            // end to its value.
            for (int i = 0; i < Screen.Pen.Count; i++)
            {
                ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValue_new = true;
                ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).y = BarMinY;
                ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold = BarMinY;
            }
        }
        /// <summary>
        /// Redraws the scale, frame and Ust marks for one pen, or for all pens when tNum is
        /// int.MaxValue; an index at or beyond Pen.Count does nothing. It works in order: erase old
        /// marks, refill slots, draw scale and labels, set gValueOnPixel, then place and draw marks
        /// on the new scale.
        /// </summary>
        private void DrawTable(int tNum)
        {
            int FromPen = 0;
            int ToPen = 0;
            gAlign Pen_Align = Align;
            SELVETIX.Variables.PenClass.UstClass cUst = null;
            gUst ClrMode = gUst.None;
            if (tNum != int.MaxValue)
            {
                if (tNum >= Screen.Pen.Count) return;
                FromPen = tNum;
                ToPen = FromPen + 1;
            }
            else
            {
                FromPen = 0;
                ToPen = Screen.Pen.Count;
            }
            // Erase pass: old marks are wiped at their stored y before the scale changes. A y of 0
            // is treated as not yet placed, and only pens with gValueOnPixel > 0 have placed
            // marks.
            ClrMode = gUst.Clr;
            for (int i = FromPen; i < ToPen; i++)
            {
                if (((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValueOnPixel > 0)
                {
                    for (int j = 0; j < ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).Ust.Count; j++)
                    {
                        cUst = (SELVETIX.Variables.PenClass.UstClass)(((SELVETIX.Variables.PenClass)(Screen.Pen[i])).Ust[j]);
                        if (cUst.y > 0)
                        {
                            DrawUst(BarXbase - (StandRamkaWidth + StandRamkaInterval + 2 * (1 + -1 * (byte)Pen_Align)) * (1 + -2 * (byte)Pen_Align) + BarWidth * (byte)Pen_Align + BarStep * i, cUst.y, ClrMode, Align);
                        }
                    }
                }
            }
            // Frames and slot fills cover the old bar, which is why the bar is restarted from its
            // zero end further down.
            if (Screen.Gistogram.ShowTableRamka == 1)
            {
                for (int i = FromPen; i < ToPen; i++)
                {
                    if ((byte)Pen_Align == 0)
                        Gist.DrawRectangle(UniPen, new Rectangle(LPBorder + MinStandInterval + BarStep * i, TPBorder + DownInterval, BarWidth + (StandRamkaWidth + StandRamkaInterval) * 2, BarHeight + (StandRamkaWidth + StandRamkaInterval) * 2));
                    else
                        Gist.DrawRectangle(UniPen, new Rectangle(BPBorder + DownInterval, LPBorder + MinStandInterval + BarStep * i, BarHeight + (StandRamkaWidth + StandRamkaInterval) * 2, BarWidth + (StandRamkaWidth + StandRamkaInterval) * 2));
                    if ((byte)Pen_Align == 0)
                        Gist.FillRectangle(BackGistColor, new Rectangle(BarXbase + BarStep * i, BarMaxY, BarWidth, BarHeight));
                    else
                        Gist.FillRectangle(BackGistColor, new Rectangle(BarMinY, BarXbase + BarStep * i, BarHeight, BarWidth));
                }
            }
            double MinVal = 0;
            double MaxVal = 0;

            // With Scale 1 all pens share one range, the lowest MinVal and the highest MaxVal,
            // even when only one pen is redrawn; MinValScale follows that minimum.
            if (Screen.Gistogram.Scale == 1)
            {
                if (Screen.Pen.Count > 0)
                {
                    MinVal = ((SELVETIX.Variables.PenClass)(Screen.Pen[0])).MinVal;
                    MaxVal = ((SELVETIX.Variables.PenClass)(Screen.Pen[0])).MaxVal;
                    for (int i = 1; i < Screen.Pen.Count; i++)
                    {
                        if (MinVal > ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).MinVal) MinVal = ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).MinVal;
                        if (MaxVal < ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).MaxVal) MaxVal = ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).MaxVal;
                    }
                    MinValScale = MinVal;
                }
            }
            // An even ShkalaNumElements gets its middle tick drawn separately at h, and the tick
            // loop skips index N/2.
            bool flag = false;
            if ((Screen.Gistogram.ShkalaNumElements & 1) == 0)
                flag = true;

            float ShkalaRec = 0;
            float DeltaVal = 0;

            int h;

            // Half the usable span. Vertical example: (300 − 25 − 3 − 25 + 3) >> 1 = 125.
            if ((byte)Align == 0)
                h = (BPBorder - DownInterval - TPBorder - TopInterval + 3) >> 1;
            else
                h = (TPBorder - BPBorder - TopInterval - DownInterval + 3) >> 1;

            for (int i = FromPen; i < ToPen; i++)
            {
                // Labels and the long scale line are drawn for every pen with Scale 0, and only
                // for pen 0 with Scale 1.
                if (((Screen.Gistogram.Scale == 1) && (i == 0)) || (Screen.Gistogram.Scale == 0))
                {
                    if (Screen.Gistogram.Scale == 0)
                    {
                        MinVal = ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).MinVal;
                        MaxVal = ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).MaxVal;
                    }
                    // Value per pixel of scale span. Example: 0..100 over 248 pixels gives ≈
                    // 0.403.
                    if ((byte)Align == 0)
                        ShkalaRec = (float)(MaxVal - MinVal) / (BPBorder - DownInterval - TPBorder - TopInterval + 1);
                    else
                        ShkalaRec = (float)(MaxVal - MinVal) / (TPBorder - BPBorder - TopInterval - DownInterval + 1);

                    // A zero range would make the tick offsets DeltaVal * j / ShkalaRec come out
                    // as 0/0. The small value keeps them at 0, at the scale's start.
                    if (ShkalaRec == 0)
                        ShkalaRec = 0.0001F;
                    if (Screen.Gistogram.ShkalaNumElements > 0)
                        DeltaVal = (float)(MaxVal - MinVal) / (Screen.Gistogram.ShkalaNumElements);
                    // xx is 1 only for a horizontal common scale. In that case the line is placed
                    // at the last slot (i is 0 there); otherwise it is placed at slot i.
                    int xx = (byte)Pen_Align * (Screen.Gistogram.Scale);
                    Gist.DrawLine(ShkalaPen, ShkalaXbase + BarStep * (Screen.Pen.Count - 1) * xx + BarStep * i * (1 + -2 * xx), TPBorder + (DownInterval - (1 + -2 * (byte)Pen_Align)) * (1 + -2 * (byte)Pen_Align), ShkalaXbase + BarStep * (Screen.Pen.Count - 1) * xx + BarStep * i * (1 + -2 * xx), BPBorder - (byte)Pen_Align - TopInterval * (1 + -2 * (byte)Pen_Align), (int)(byte)Pen_Align);
                    // Each label area is filled with PaperColor first so the old text is cleared.
                    // The max is drawn in red at the full end and the min in royal blue at the
                    // zero end.
                    if ((byte)Pen_Align == 0)
                    {
                        Gist.FillRectangle(PaperColor, new Rectangle(ShkalaXbase - 3 + BarStep * (i), TPBorder + 4, BarWidth + 15, 12));
                        Gist.DrawString(MaxVal.ToString(), TFont, Color.Red, new Rectangle(ShkalaXbase - 3 + BarStep * (i), TPBorder + 4, BarWidth + 15, 12));
                        Gist.FillRectangle(PaperColor, new Rectangle(ShkalaXbase - 3 + BarStep * (i), BPBorder - TopInterval + 2, BarWidth + 15, 12));
                        Gist.DrawString(MinVal.ToString(), TFont, Color.RoyalBlue, new Rectangle(ShkalaXbase - 3 + BarStep * (i), BPBorder - TopInterval + 2, BarWidth + 15, 12));
                    }
                    else
                    {
                        Gist.FillRectangle(PaperColor, new Rectangle(TPBorder - TopInterval, ShkalaXbase - 3 + BarStep * (Screen.Pen.Count - 1) * xx + BarStep * i * (1 + -2 * xx), 25, 10));
                        Gist.DrawString(MaxVal.ToString(), TFont, Color.Red, new Rectangle(TPBorder - TopInterval, ShkalaXbase - 3 + BarStep * (Screen.Pen.Count - 1) * xx + BarStep * i * (1 + -2 * xx), 25, 10));
                        Gist.FillRectangle(PaperColor, new Rectangle(BPBorder + 2, ShkalaXbase - 3 + BarStep * (Screen.Pen.Count - 1) * xx + BarStep * i * (1 + -2 * xx), 25, 10));
                        Gist.DrawString(MinVal.ToString(), TFont, Color.RoyalBlue, new Rectangle(BPBorder + 2, ShkalaXbase - 3 + BarStep * (Screen.Pen.Count - 1) * xx + BarStep * i * (1 + -2 * xx), 25, 10));
                    }
                }
                // Short ticks across both ends of each pen's scale.
                Gist.DrawLine(ShkalaPen, ShkalaXbase - 3 + BarStep * (i), TPBorder + (DownInterval - (1 + -2 * (byte)Pen_Align)) * (1 + -2 * (byte)Pen_Align), ShkalaXbase + 3 + ShkalaWidth - 2 + BarStep * (i), TPBorder + (DownInterval - (1 + -2 * (byte)Pen_Align)) * (1 + -2 * (byte)Pen_Align), (int)(byte)Pen_Align);
                Gist.DrawLine(ShkalaPen, ShkalaXbase - 3 + BarStep * (i), BPBorder - (TopInterval + (1 + -2 * (byte)Pen_Align)) * (1 + -2 * (byte)Pen_Align), ShkalaXbase + 3 + ShkalaWidth - 2 + BarStep * (i), BPBorder - (TopInterval + (1 + -2 * (byte)Pen_Align)) * (1 + -2 * (byte)Pen_Align), (int)(byte)Pen_Align);
                if (Screen.Gistogram.ShkalaNumElements > 1)
                    if (flag)
                        Gist.DrawLine(ShkalaPen, ShkalaXbase - 3 + BarStep * (i), TPBorder + (h + DownInterval - 1) * (1 + -2 * (byte)Pen_Align), ShkalaXbase + 3 + ShkalaWidth - 2 + BarStep * (i), TPBorder + (h + DownInterval - 1) * (1 + -2 * (byte)Pen_Align), (int)(byte)Pen_Align);
                // Tick j lies DeltaVal * j / ShkalaRec = j × 248 / N pixels from the top end in
                // the vertical example. With N = 4 that gives 62, 124 and 186; 124 is skipped
                // because the middle tick is drawn at h.
                for (int j = 1; j < Screen.Gistogram.ShkalaNumElements; j++)
                {
                    if (!flag || j != (Screen.Gistogram.ShkalaNumElements) >> 1)
                        Gist.DrawLine(ShkalaPen, ShkalaXbase + 3 + BarStep * (i), TPBorder + (DownInterval - 1 + (int)(DeltaVal * j / ShkalaRec)) * (1 + -2 * (byte)Pen_Align), ShkalaXbase - 3 + BarStep * (i), TPBorder + (DownInterval - 1 + (int)(DeltaVal * j / ShkalaRec)) * (1 + -2 * (byte)Pen_Align), (int)(byte)Pen_Align);
                }
                // gValueOnPixel = range / BarHeight, used by Work and by the mark placement below;
                // for example 100 / 241 ≈ 0.415. It is skipped when BarHeight is not positive,
                // which leaves the old value.
                if (BarHeight > 0)
                    ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValueOnPixel = (float)(MaxVal - MinVal) / BarHeight;
                ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gistMaxVal_new = false;
                ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gistMinVal_new = false;
                // The bar is placed again on the new scale. When its area was filled with the
                // background, it is redrawn from the zero end.
                if (Screen.Gistogram.ShowTableRamka == 1)
                    ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).yold = BarMinY;
                ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValue_new = true;
            }
            // Placement pass: marks use the same mapping and clamping as bar ends in Work. They
            // are then drawn in their Type colour, and the Ust flags are cleared so Work does not
            // call again for them.
            for (int i = FromPen; i < ToPen; i++)
            {
                if (((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValueOnPixel > 0)
                {
                    if (Screen.Gistogram.Scale == 0)
                        MinValScale = ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).MinVal;
                    for (int j = 0; j < ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).Ust.Count; j++)
                    {
                        cUst = (SELVETIX.Variables.PenClass.UstClass)(((SELVETIX.Variables.PenClass)(Screen.Pen[i])).Ust[j]);
                        // Any exception while mapping puts the mark at the zero end.
                        try
                        {
                            if ((byte)Pen_Align == 0)
                            {
                                cUst.y = BarMinY - (int)((cUst.Value - MinValScale) / ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValueOnPixel);
                                if ((cUst.y >= BarMinY)) cUst.y = BarMinY;
                                if (cUst.y <= BarMaxY) cUst.y = BarMaxY;
                            }
                            else
                            {
                                cUst.y = BarMinY + (int)((cUst.Value - MinValScale) / ((SELVETIX.Variables.PenClass)(Screen.Pen[i])).gValueOnPixel);
                                if (cUst.y < BarMinY) cUst.y = BarMinY;
                                if (cUst.y > BarMaxY) cUst.y = BarMaxY;
                            }
                        }
                        catch
                        {
                            cUst.y = BarMinY;
                        }
                        // A Type other than 0, 1 or 2 keeps ClrMode from the previous mark; for
                        // the first mark after the erase pass that is Clr.
                        switch (cUst.Type)
                        {
                            case 0:
                                ClrMode = gUst.None;
                                break;
                            case 1:
                                ClrMode = gUst.High;
                                break;
                            case 2:
                                ClrMode = gUst.Low;
                                break;
                        }
                        // Vertical marks sit 5 px left of the bar, at 21 + 181 i in the example.
                        // Horizontal marks sit 3 px past the bar's far edge, and DrawUst swaps the
                        // coordinates.
                        DrawUst(BarXbase - (StandRamkaWidth + StandRamkaInterval + 2 * (1 + -1 * (byte)Pen_Align)) * (1 + -2 * (byte)Pen_Align) + BarWidth * (byte)Pen_Align + BarStep * i, cUst.y, ClrMode, Align);
                        cUst.gistValue_new = false;
                        cUst.gistType_new = false;
                    }
                }
            }
        }

        //---------------------------------------------------------
        // Отобразить форму
        //---------------------------------------------------------
        public void Show(SELVETIX.Variables.ScreenClass Screen, int X, int Y, int Width, int Height, byte Mode)
        {
            // Waits up to about 5 s (500 × 10 ms) for a running Work to stop. If it does not stop,
            // Show returns without changing anything.
            int Delay = 0;
            if (Testthread != null)
                ThreadRunning = false;
            while (Testthread != null)
            {
                System.Threading.Thread.Sleep(10);
                Delay++;
                if (Delay > 500)
                    return;
            }
            // Deleted pens are removed while holding the list's SyncRoot. The i-- keeps the loop
            // from skipping the entry that moves into the removed slot.
            lock (Screen.Pen.SyncRoot)
            {
                for (int i = 0; i < Screen.Pen.Count; i++)
                {
                    if (((SELVETIX.Variables.NamesClass)(Screen.Pen[i])).Deleted)
                        Screen.Pen.RemoveAt(i--);
                }
            }

            this.Screen = Screen;
            PaperColor = SELVETIX.Variables.Constants_Enums.ColorList[Screen.Gistogram.PaperColor];
            CantColor = System.Drawing.Color.Black;
            if (SELVETIX.MainForm.MForm.Device.PenUstValEmul)
                LoopPeriod = 100;
            else
                LoopPeriod = 500;
            this.BackColor = PaperColor;

            this.Location = new Point(X, Y);
            this.ClientSize = new Size(Width, Height);
            UniPen = new PenVALMETRA(CantColor);
            ErasePen = new PenVALMETRA(PaperColor);
            ShkalaPen = new PenVALMETRA(ShkalaColor);
            // Mode 0 is vertical and 1 is horizontal; the horizontal layout gets a smaller label
            // font.
            Align = (gAlign)Mode;
            if ((byte)Align == 0)
                TFont = new FontEx("GenericSansSerif", 9.0F, FontStyle.Bold);
            else
                TFont = new FontEx("GenericSansSerif", 6.5F, FontStyle.Bold);
            // A common scale (Scale 1) draws a single set of labels, so narrower gaps between bars
            // are used.
            if (Screen.Gistogram.Scale == 0)
                MinStandInterval = 20;
            else
                MinStandInterval = 12;

            // Without frames, the frame width and gap are 0 and the gap between bars is at least
            // 13.
            if (Screen.Gistogram.ShowTableRamka == 1)
            {
                StandRamkaInterval = 1;
                StandRamkaWidth = 2;
            }
            else
            {
                if (MinStandInterval < 13) MinStandInterval = 13;
                StandRamkaInterval = 0;
                StandRamkaWidth = 0;
            }

            // Layout and drawing wait for the first Paint of the shown form; FirstDraw tells
            // GistForm_Paint to do them.
            FirstDraw = true;
            this.BringToFront();
            this.Show();
        }
        /// <summary>
        /// Returns true at once while FirstDraw is still set, leaving the form and its objects as
        /// they are. Otherwise it waits about 10 s (100 × 100 ms) for Work and returns false if the
        /// thread is still running. After that it disposes the pens, font and Gist and hides the
        /// form.
        /// </summary>
        public bool End()
        {
            int Delay = 0;
            if (FirstDraw)
                return true;

            if (Testthread != null)
                ThreadRunning = false;
            while (Testthread != null)
            {
                System.Threading.Thread.Sleep(100);
                Delay++;
                if (Delay > 100)
                    return false;
            }
            // Disposal happens only after Testthread is null, so Work has finished its last draw
            // by then.
            if (UniPen != null)
            {
                UniPen.Dispose();
                UniPen = null;
            }
            if (ErasePen != null)
            {
                ErasePen.Dispose();
                ErasePen = null;
            }
            if (ShkalaPen != null)
            {
                ShkalaPen.Dispose();
                ShkalaPen = null;
            }
            if (TFont != null)
            {
                TFont.Dispose();
                TFont = null;
            }
            if (Gist != null)
            {
                Gist.Dispose();
                Gist = null;
            }
            this.Visible = false;
            return true;
        }

        /// <summary>
        /// Only the Paint that follows Show does any work: it creates Gist from the form, lays out
        /// the bars in FirstPaint and starts Work. ThreadRunning is set before Start so the loop's
        /// first test passes.
        /// </summary>
        private void GistForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (FirstDraw)
            {
                Gist = DrawingVALMETRA.GraphicsVALMETRA.FromControl(this);
                FirstPaint(Align);
                Testthread = new Thread(new ThreadStart(Work));
                ThreadRunning = true;
                this.Testthread.Start();
            }
        }
    }
}
