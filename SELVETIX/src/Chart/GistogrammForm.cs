/*
 * Draws a live bar chart on its own borderless form, with one bar per pen of a ScreenClass,
 * arranged vertically or horizontally. Show stores the screen and layout settings and sets
 * FirstDraw. The next Paint creates a graphics object, runs FirstPaint to compute the geometry and
 * draw the frame, scales and setpoint pointers through DrawTable, and then starts the Work thread.
 * Work polls the pens every LoopPeriod milliseconds and turns each new value into a pixel position
 * for DrawNewCoordinate, which paints only the strip between the old and new bar ends; changed
 * scale bounds or setpoints call DrawTable again. End stops the thread and frees the drawing
 * objects.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DrawingVALMETRA;
using OpenNETCF.Drawing;
using System.Threading;
using SELVETIX;
using SELVETIX.Variables;
namespace Chart
{
    /// <summary>
    /// In Horizontal mode the value axis runs left to right on screen and the pens are laid out
    /// down the form, so every stored y value is then a screen x coordinate.
    /// </summary>
    public class GistogrammForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Background of a bar's slot when ShowTableRamka is 1; without frames the paper color is
        /// used for erasing instead.
        /// </summary>
        private Color BackGistColor = Color.Silver;

        private const int RamkaWidth = 1;
        /// <summary>
        /// Pixels left free at each end of the value axis, where the min and max labels are
        /// printed.
        /// </summary>
        private const int TopInterval = 25;
        private const int DownInterval = 25;

        private const int ShkalaWidth = 7;
        private const int ShkalaOffset = 7;

        /// <summary>
        /// Show sets this and Work clears it as soon as the thread starts; while it is set, each
        /// Paint repeats the setup and End returns at once without stopping anything.
        /// </summary>
        public bool FirstDraw = false;
        /// <summary>
        /// Show or End clears this to ask Work to finish; Work then sets Testthread to null, which
        /// those callers poll.
        /// </summary>
        private bool ThreadRunning = false;
        private GraphicsVALMETRA Gist;
        /// <summary>
        /// Pens and histogram settings being drawn; Show assigns it before any drawing.
        /// </summary>
        private ScreenClass Screen = null;

        private int LPBorder; //левая граница гистограммы
        private int RPBorder; //правая граница гистограммы
        private int TPBorder; //верхняя граница гистограммы
        private int BPBorder; //нижняя граница гистограммы

        private PenVALMETRA UniPen;
        private PenVALMETRA ErasePen;
        private PenVALMETRA ShkalaPen;

        private FontEx TFont;

        private Color  PaperColor;
        private Color  CantColor;
        private Color  ShkalaColor = Color.Navy;

        /// <summary>
        /// Show resets MinStandInterval, StandRamkaInterval and StandRamkaWidth before each layout,
        /// and FirstPaint derives BarWidth and the values below from them.
        /// </summary>
        private int BarWidth;
        private int MinStandInterval = 20;
        private int StandRamkaInterval = 1;
        private int StandRamkaWidth = 2;

        /// <summary>
        /// BarMinY is the value-axis coordinate of a bar's base and BarMaxY that of a full bar:
        /// bottom and top in Vertical mode, left and right in Horizontal mode, so BarMinY &gt;
        /// BarMaxY only in Vertical mode.
        /// </summary>
        private int BarHeight;
        private int BarMinY;
        private int BarMaxY;
        /// <summary>
        /// Cross-axis start of bar 0; bar i starts BarStep * i pixels further on.
        /// </summary>
        private int BarXbase;

        private int BarStep;

        /// <summary>
        /// Cross-axis position of the scale line for pen 0.
        /// </summary>
        private int ShkalaXbase;

        /// <summary>
        /// Milliseconds Work sleeps between polls; Show sets 100 when the device emulates setpoint
        /// values and 500 otherwise.
        /// </summary>
        private int LoopPeriod = 500;

        private double MinValScale=0;//значение максимума и минимума шкалы, по которой строилась гистограмма для одного из регистраторов, или для шкалы построенной по общим границам
	
        /// <summary>
        /// The byte values feed into arithmetic: (1 + -2 * (byte)Align) is +1 for Vertical and -1
        /// for Horizontal, which flips offsets along the value axis.
        /// </summary>
        private enum gAlign : byte {Vertical=0,Horizontal=1};
        gAlign Align;
        /// <summary>
        /// Pointer styles for DrawUst; Clr erases a pointer by drawing it in the paper color.
        /// </summary>
        private enum gUst : byte {None=0,High=1,Low=2,Clr=3};

        /// <summary>
        /// Thread running Work; Work itself sets it to null on exit, and Show and End wait for
        /// that.
        /// </summary>
        private System.Threading.Thread Testthread=null;

        public GistogrammForm()
        {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ClientSize = new System.Drawing.Size(570, 304);
            this.ControlBox = false;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold);
            this.Location = new System.Drawing.Point(0, 40);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "GraphikForm";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.GistForm_Paint);
        }

        /// <summary>
        /// Polling loop on Testthread. For each pen it redraws the scales when the bounds changed,
        /// converts a new value into a clamped pixel position, updates the bar in steps and redraws
        /// the column when a setpoint changed.
        /// </summary>
        private void Work()
        {
            SELVETIX.Variables.PenClass.UstClass TmpUst = null;
            SELVETIX.Variables.PenClass TmpPen = null;

            // Clearing FirstDraw stops later Paint events from repeating the setup and starting a
            // second thread.
            FirstDraw = false;

            while (ThreadRunning)
            {
                System.Threading.Thread.Sleep(LoopPeriod);
			
			
                // Checked again after the sleep, so a stop request made during it ends the loop
                // before any drawing.
                if (ThreadRunning == false)
                {
                    Testthread = null;
                    return;
                }

                for (int i=0; i< Screen.Pen.Count;i++)
                {
                    TmpPen = (SELVETIX.Variables.PenClass)Screen.Pen[i];
                    if (TmpPen.gistMaxVal_new || TmpPen.gistMinVal_new)
                    {
                        // With a common scale (Scale 1), new bounds on one pen move every bar, so
                        // all pens are redrawn; otherwise only this pen's column is.
                        if (Screen.Gistogram.Scale == 1) 
                        { 
                            DrawTable(int.MaxValue);
                        }
                        else
                        {
                            DrawTable(i);
                        }
                    }
                    if (TmpPen.gValue_new == true)
                    {
                        try
                        {
                            // Per-pen scale: the value is measured from this pen's own minimum.
                            // With a common scale, MinValScale keeps the overall minimum that
                            // DrawTable set.
                            if (Screen.Gistogram.Scale == 0)
                            {
                                MinValScale = TmpPen.MinVal;
                            }
                      
                            // Only DrawTable makes gValueOnPixel positive; until then y is left
                            // unchanged.
                            if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).gValueOnPixel > 0)
                            {
                                if (Align == gAlign.Vertical)
                                {
                                    // Screen y grows downward, so larger values subtract from the
                                    // base. Example: BarMinY 272, minimum 0, value 50 and 0.415
                                    // units per pixel give 272 - 120 = 152. The result is then
                                    // clamped between BarMaxY and BarMinY.
                                    TmpPen.y = BarMinY - (int)((TmpPen.cValue - MinValScale) / TmpPen.gValueOnPixel);
                                    if (TmpPen.y >= BarMinY) TmpPen.y = BarMinY;
                                    if (TmpPen.y <= BarMaxY) TmpPen.y = BarMaxY;
                                }
                                else
                                {
                                    // Horizontal: larger values move right from the base, clamped
                                    // between BarMinY and BarMaxY.
                                    TmpPen.y = BarMinY + (int)((TmpPen.cValue - MinValScale) / TmpPen.gValueOnPixel);
                                    if (TmpPen.y < BarMinY) TmpPen.y = BarMinY;
                                    if (TmpPen.y > BarMaxY) TmpPen.y = BarMaxY;
                                }
                            }
                            // Reached only when no exception was thrown; after an exception the
                            // flag stays set and the value is converted again on the next poll.
                            TmpPen.gValue_new = false;
                        }
                        catch
                        {
                            // On an exception the bar drops to its base.
                            TmpPen.y = BarMinY;
                        }

                    }
                    // Brings the bar to its new position before the setpoints are checked.
                    DrawNewCoordinate(TmpPen, i);
                    for (int j = 0; j < TmpPen.Ust.Count; j++)
                    {
                        TmpUst = (SELVETIX.Variables.PenClass.UstClass)TmpPen.Ust[j];
                        // A changed setpoint redraws this pen's column through DrawTable, which
                        // also moves yold back to the base.
                        if (TmpUst.gistType_new == true || TmpUst.gistValue_new == true)
                        {
                            DrawTable(i);
                        }
                    }
                    // This second call repaints the bar that DrawTable may have wiped, growing it
                    // again from the base up to y.
                    DrawNewCoordinate(TmpPen, i);
                }
            }
            Testthread = null; 
        }

        /// <summary>
        /// Moves pen i's bar end from yold to y by painting only the strip between them. It then
        /// redraws any test-selected setpoint marker that the strip touched, and finally records y
        /// as yold.
        /// </summary>
        private void DrawNewCoordinate(SELVETIX.Variables.PenClass TmpPen, int i)
        {

            Color tmpColor = Color.White;
            SELVETIX.Variables.PenClass.UstClass TmpUst;

            if (TmpPen.y != TmpPen.yold)
            {
                // Erased strips take the slot background: silver inside a frame, the paper color
                // without one.
                if (Screen.Gistogram.ShowTableRamka==1) tmpColor = this.BackGistColor;
                else tmpColor = this.PaperColor;
                                        
                // In Vertical mode a larger y means a shorter bar, so the strip is erased; in
                // Horizontal mode it means a longer bar, so the strip is filled with the pen's
                // color. Example (Vertical): yold 150 and y 200 clear a strip 50 pixels high
                // starting at 150.
                if (TmpPen.y > TmpPen.yold)
                {
                    if (Align == gAlign.Vertical)
                    {
                        Gist.FillRectangle(tmpColor, new Rectangle(BarXbase + BarStep * i, TmpPen.yold, BarWidth, (TmpPen.y - TmpPen.yold)));
                    }
                    if (Align == gAlign.Horizontal)
                    {
                        Gist.FillRectangle(TmpPen.wPen.Color, new Rectangle(TmpPen.yold, BarXbase + BarStep * i,  (TmpPen.y - TmpPen.yold), BarWidth));
                    }

                }
                // The opposite case: the Vertical bar grows and the Horizontal bar shrinks.
                if (TmpPen.y < TmpPen.yold)
                {
                    if (Align == gAlign.Vertical)
                    {
                        Gist.FillRectangle(TmpPen.wPen.Color, new Rectangle(BarXbase + BarStep * i, TmpPen.y, BarWidth, (TmpPen.yold - TmpPen.y)));
                    }
                    if (Align == gAlign.Horizontal)
                    {
                        Gist.FillRectangle(tmpColor, new Rectangle(TmpPen.y, BarXbase + BarStep * i, (TmpPen.yold - TmpPen.y), BarWidth));
                    }
                }
                
                 
            }

            for (int j = 0; j < TmpPen.Ust.Count; j++)
            {
                TmpUst = (SELVETIX.Variables.PenClass.UstClass)TmpPen.Ust[j];
                if (TmpUst.SelectedByTest == true)
                {
                    // True when either bar end lies within 2 pixels of the marker, or the bar end
                    // crossed the marker in either direction; in each case the strip just painted
                    // may have covered it.
                    if ((TmpPen.yold <= TmpUst.y + 2) && (TmpPen.yold >= TmpUst.y - 2) || (TmpPen.y <= TmpUst.y + 2) && (TmpPen.y >= TmpUst.y - 2) ||
                        (TmpPen.y <= TmpUst.y - 2) && (TmpPen.yold >= TmpUst.y - 2) || (TmpPen.y >= TmpUst.y + 2) && (TmpPen.yold <= TmpUst.y + 2))
                    {
                        if (Align == gAlign.Vertical)
                        {
                            // A red 3-pixel band with a 5-pixel outline across the bar, centered
                            // on the setpoint position.
                            Gist.FillRectangle(Color.Red, new Rectangle(BarXbase + BarStep * i, TmpUst.y - 1, BarWidth, 3));
                            Gist.DrawRectangle(UniPen, new Rectangle(BarXbase + BarStep * i, TmpUst.y - 2, BarWidth, 5));
                        }
                        else
                        {
                            Gist.FillRectangle(Color.Red, new Rectangle(TmpUst.y - 1, BarXbase + BarStep * i, 3, BarWidth));
                            Gist.DrawRectangle(UniPen, new Rectangle(TmpUst.y - 2, BarXbase + BarStep * i, 5, BarWidth));
                        }
                    }
                }
            }
            // The next call paints relative to this position.
            TmpPen.yold = TmpPen.y;
        }

        /// <summary>
        /// Draws a setpoint pointer at (x, y), given in Vertical coordinates and swapped for
        /// Horizontal. It then draws a band on the bar: red with an outline when SelByTest is set,
        /// plain white otherwise.
        /// </summary>
        private void DrawUst(int x, int y, gUst mode, gAlign Align, bool SelByTest)
        {
            gUst TypePoint = mode;
	  
            // Pointer colors are white for None, red for High and blue for Low, each followed by a
            // black pass. Clr makes a single pass in the paper color, which erases the pointer.
            switch (TypePoint)
            {
                case gUst.None:
                    if (Align == gAlign.Vertical)
                    {
                        Gist.TRPointer(x, y, Color.White, 1, 1);// Orientation: 1 - up, 2 - right
                        Gist.TRPointer(x, y, Color.Black, 1, 2);// Orientation: 1 - up, 2 - right
                    }
                    else
                    {
                        Gist.TRPointer(y, x, Color.White, 2, 1);// Orientation: 1 - up, 2 - right
                        Gist.TRPointer(y, x, Color.Black, 2, 2);// Orientation: 1 - up, 2 - right
                    }
                    break;
                case gUst.High:
                    if (Align == gAlign.Vertical)
                    {
                        Gist.TRPointer(x, y, Color.Red, 1, 1);// Orientation: 1 - up, 2 - right
                        Gist.TRPointer(x, y, Color.Black, 1, 2);// Orientation: 1 - up, 2 - right
                    }
                    else
                    {
                        Gist.TRPointer(y, x, Color.Red, 2, 1);// Orientation: 1 - up, 2 - right
                        Gist.TRPointer(y, x, Color.Black, 2, 2);// Orientation: 1 - up, 2 - right
                    }
                    break;
                case gUst.Low:
                    if (Align == gAlign.Vertical)
                    {
                        Gist.TRPointer(x, y, Color.Blue, 1, 1);// Orientation: 1 - up, 2 - right
                        Gist.TRPointer(x, y, Color.Black, 1, 2);// Orientation: 1 - up, 2 - right
                    }
                    else
                    {
                        Gist.TRPointer(y, x, Color.Blue, 2, 1);// Orientation: 1 - up, 2 - right
                        Gist.TRPointer(y, x, Color.Black, 2, 2);// Orientation: 1 - up, 2 - right
                    }
                    break;
                case gUst.Clr:
                    if (Align == gAlign.Vertical)
                    {
                        Gist.TRPointer(x, y, PaperColor, 1, 1);// Orientation: 1 - up, 2 - right

                    }
                    else
                    {
                        Gist.TRPointer(y, x, PaperColor, 2, 1);// Orientation: 1 - up, 2 - right
                    }
                    break;
            }

            // In Clr mode with no selection, the white band below covers any earlier band.
            if (SelByTest == true)
            {
                if (Align == gAlign.Vertical)
                {
                    Gist.FillRectangle(Color.Red, new Rectangle(x + 2, y - 1, BarWidth, 3));
                    Gist.DrawRectangle(UniPen, new Rectangle(x + 2, y - 2, BarWidth, 5));
                }
                else
                {
                    Gist.FillRectangle(Color.Red, new Rectangle(y - 1, x - BarWidth, 3, BarWidth));
                    Gist.DrawRectangle(UniPen, new Rectangle(y - 2, x - BarWidth, 5, BarWidth));
                }


            }
            else
            {
                if (Align == gAlign.Vertical)
                {
                    Gist.FillRectangle(Color.White, new Rectangle(x + 2, y - 2, BarWidth, 5));
                }
                else
                {
                    Gist.FillRectangle(Color.White, new Rectangle(y - 2, x - BarWidth, 5, BarWidth));
                }
            }
        }

        /// <summary>
        /// Shorthand for an unselected pointer; DrawTable uses it with gUst.Clr to erase old
        /// pointers.
        /// </summary>
        private void DrawUst(int x, int y, gUst mode, gAlign Align)
        {
            DrawUst(x, y, mode, Align, false);
        }

        /// <summary>
        /// Draws the three-line outer frame and derives all bar and scale geometry from the client
        /// size, pen count and spacing fields. It then draws the table and marks every pen to be
        /// redrawn from its base on the first Work pass.
        /// </summary>
        private void FirstPaint(gAlign mode)
        {
          
            PenVALMETRA TmpPen = new PenVALMETRA(Color.Gray, 1);

            Gist.DrawRectangle(UniPen, this.ClientRectangle);
            Gist.DrawRectangle(TmpPen, 1, 1, this.ClientRectangle.Width - 2, this.ClientRectangle.Height - 2);
                        TmpPen.Dispose();
            TmpPen = null;
            Gist.DrawRectangle(UniPen, 2, 2, this.ClientRectangle.Width - 2 - 2, this.ClientRectangle.Height - 2 - 2);

            // The borders sit one pixel inside the frame. Horizontal mode swaps the axes: the pen
            // axis uses the client height, and the value axis runs from BPBorder on the left to
            // TPBorder on the right. Example for a 570x304 Vertical form: L 3, R 566, T 3, B 300.
            if (mode == gAlign.Vertical)
            {
                LPBorder = 2 + 1;
                RPBorder = this.ClientRectangle.Width - 1 - 2 - 1;
                TPBorder = 2 + 1;
                BPBorder = this.ClientRectangle.Height - 1 - 2 - 1;
            }
            else
            {
                LPBorder = 2 + 1;
                RPBorder = this.ClientRectangle.Height - 1 - 2 - 1;
                TPBorder = this.ClientRectangle.Width - 1 - 2 - 1;
                BPBorder = 2 + 1; 
            }

            // The base and full-bar positions sit TopInterval plus the frame thickness inside the
            // borders, with the sign factor pointing inward. Example for 570x304 with frames (3
            // pixels): Vertical BarMinY 272, BarMaxY 31, BarHeight 241; Horizontal BarMinY 31,
            // BarMaxY 538, BarHeight 507.
            BarMinY = BPBorder - (TopInterval + (StandRamkaWidth+StandRamkaInterval)) * (1 + -2 * (byte)mode);
            BarMaxY = TPBorder + (TopInterval + (StandRamkaWidth+StandRamkaInterval))* (1 + -2 * (byte)mode);

            BarHeight = (BarMinY - BarMaxY) * (1 + -2 * (byte)mode);

            // The pen-axis length, minus one gap more than the pen count and both frame sides of
            // every bar, is shared evenly among the pens.
            if (Screen.Pen.Count > 0)
            {
                // Example: 563 pixels, 3 pens, gap 20 and frame 3 give (563 - 80 - 18) / 3 = 155.
                BarWidth = (RPBorder - LPBorder - MinStandInterval * (Screen.Pen.Count + 1)-(StandRamkaWidth+StandRamkaInterval)*2* Screen.Pen.Count) / (Screen.Pen.Count);
            }
            else
            {
                // With no pens, a fixed width of 10 is used instead of dividing by zero.
                BarWidth = 10;
            }

            // Bar 0 starts after one gap and its frame (3 + 23 = 26 in the example); each further
            // bar adds one bar, one gap and two frame sides (155 + 20 + 6 = 181).
            BarXbase = LPBorder + (MinStandInterval+StandRamkaWidth+StandRamkaInterval);
            

            BarStep = BarWidth + MinStandInterval+(StandRamkaWidth+StandRamkaInterval) * 2;

            // The scale line sits left of bar 0 in Vertical mode (26 - 11 = 15 in the example) and
            // past the far side of the bar in Horizontal mode.
            ShkalaXbase = BarXbase - (StandRamkaWidth + StandRamkaInterval + ShkalaOffset - 2 + 3 + (BarWidth - 6) * (byte)mode) * (1 + -2 * (byte)mode);
			
			
            // UniPen outlines drawn from here on use the frame thickness; the three frame lines
            // above were drawn before this.
            UniPen.Width = StandRamkaWidth;
			
            // Full redraw of frames, scales and pointers; it also sets every pen's gValueOnPixel.
            DrawTable(int.MaxValue);
			

			
            // y and yold start at the base and gValue_new is set, so the first Work pass converts
            // each value and paints the whole bar.
            for (int i = 0; i < Screen.Pen.Count; i++)
            {
                ((SELVETIX.Variables.PenClass)Screen.Pen[i]).gValue_new = true;
                ((SELVETIX.Variables.PenClass)Screen.Pen[i]).y = BarMinY;
                ((SELVETIX.Variables.PenClass)Screen.Pen[i]).yold = BarMinY;
            }
        }

        /// <summary>
        /// Redraws the table for one pen index, or for all pens when given int.MaxValue, in four
        /// passes: erase old pointers, repaint frames and slots, draw scales and recompute
        /// gValueOnPixel, then place and draw the setpoint pointers. An index past the last pen
        /// does nothing.
        /// </summary>
        private void DrawTable(int tNum)
        {

            int StartPen = 0;
            int EndPen = 0;
                SELVETIX.Variables.PenClass.UstClass TmpUst;
            gAlign TmpAlign = Align;	// Вертикальная - горизонтальная

            gUst TmpUstType = gUst.None;

            if (tNum != int.MaxValue)
            {
                if (tNum >= Screen.Pen.Count) return;
                StartPen = tNum;
                EndPen = StartPen + 1;
            }
            else
            {
                StartPen = 0;
                EndPen = Screen.Pen.Count;
            }

            // The first pass erases pointers at their stored positions before those positions are
            // recomputed; pointers with y of 0 or less are skipped.
            TmpUstType = gUst.Clr;
            for (int i = StartPen; i < EndPen; i++)
            {
                if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).gValueOnPixel > 0)
                {
                    for (int j = 0; j < ((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust.Count; j++)
                    {

                        TmpUst = (SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust[j];

                        if (TmpUst.y > 0)
                        {
                            // Pointer position on the cross axis: in Vertical mode the frame
                            // thickness plus 2 pixels before the bar; in Horizontal mode the frame
                            // thickness past the bar's far side.
                            DrawUst(BarXbase - ((StandRamkaWidth+StandRamkaInterval) + 2 * (1 + -1 * (byte)TmpAlign)) * (1 + -2 * (byte)TmpAlign) + BarWidth * (byte)TmpAlign + BarStep * i, TmpUst.y, TmpUstType, Align);
                        }
                    }
                }
            }

            
            // Frame mode outlines each slot and refills it with BackGistColor, which wipes the
            // bar; the yold reset at the end makes Work repaint it.
            if (Screen.Gistogram.ShowTableRamka == 1)
            {
                for (int i = StartPen; i < EndPen; i++)
                {
                    if (TmpAlign == gAlign.Vertical)
                    {
                        // The outline starts the frame thickness before BarXbase and TopInterval
                        // past the top border, so it encloses the bar and its frame on every side.
                        Gist.DrawRectangle(UniPen, new Rectangle(LPBorder + MinStandInterval + BarStep * i, TPBorder + TopInterval, BarWidth + (StandRamkaWidth+StandRamkaInterval) * 2, BarHeight + (StandRamkaWidth + StandRamkaInterval) * 2));
                    }
                    else
                    {
                        Gist.DrawRectangle(UniPen, new Rectangle(BPBorder + DownInterval, LPBorder + MinStandInterval + BarStep * i, BarHeight + (StandRamkaWidth+StandRamkaInterval) * 2, BarWidth + (StandRamkaWidth+StandRamkaInterval) *2));
                    }

                    if (TmpAlign == gAlign.Vertical)
                    {						
                        Gist.FillRectangle(this.BackGistColor, new Rectangle(BarXbase + BarStep * i, BarMaxY, BarWidth, BarHeight));
                    }
                    else
                    {						
                        Gist.FillRectangle(this.BackGistColor, new Rectangle(BarMinY, BarXbase + BarStep * i, BarHeight, BarWidth));
                    }
                }
            }
        

            double tmpMinVal = 0, tmpMaxVal = 0;

            // Common scale: the lowest MinVal and the highest MaxVal across all pens, so every bar
            // and pointer is measured from one minimum.
            if (Screen.Gistogram.Scale == 1)
            {
                if (Screen.Pen.Count > 0)
                {
                    tmpMinVal = ((SELVETIX.Variables.PenClass)Screen.Pen[0]).MinVal;
                    tmpMaxVal = ((SELVETIX.Variables.PenClass)Screen.Pen[0]).MaxVal;

                    for (int i = 1; i < Screen.Pen.Count; i++)
                    {
                        if (tmpMinVal > ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinVal) tmpMinVal = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinVal;
                        if (tmpMaxVal < ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MaxVal) tmpMaxVal = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MaxVal;
                    }
                    MinValScale = tmpMinVal;
                }
            }
            bool TableByElementCenter = false;
            // With an even element count, the middle division is marked at half the axis span
            // instead of by the value formula.
            if ((Screen.Gistogram.ShkalaNumElements & 0x01) == 0) { TableByElementCenter = true; }
            float ShkalaValPerElement = 0;
            float ShkalaValPerPixel = 0;
            int dBPminusLPplus;
            // Value-axis span between the two label gaps, plus two frame widths plus one. For a
            // 304-pixel Vertical form this is 300 - 25 - 3 - 25 + 3 = 250, so the middle tick
            // lands at 3 + 125 + 24 = 152.
            if (TmpAlign == gAlign.Vertical)
            {
                dBPminusLPplus = BPBorder - TopInterval - TPBorder - DownInterval + (RamkaWidth << 1) + 1;
            }
            else
            {
                dBPminusLPplus = TPBorder - BPBorder - TopInterval - DownInterval + (RamkaWidth << 1) + 1;
            }

            for (int i = StartPen; i < EndPen; i++)
            {//========================================== вывод шкалы
                // With a common scale, the main scale line and the min/max labels are drawn only
                // on the i = 0 pass; per-pen scales draw them for each pen.
                if ((Screen.Gistogram.Scale == 1 && i == 0) || Screen.Gistogram.Scale == 0)
                {
                    if (Screen.Gistogram.Scale == 0)
                    {
                        tmpMinVal = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinVal;
                        tmpMaxVal = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MaxVal;
                    }

                    if (TmpAlign == gAlign.Vertical)
                    {
                        // Values per pixel over the scale span. Example: a range of 100 over 300 -
                        // 25 - 3 - 25 + 1 = 248 pixels gives about 0.403.
                        ShkalaValPerPixel = (float)(tmpMaxVal - tmpMinVal) / (BPBorder - TopInterval - TPBorder - DownInterval + 1);
                    }
                    else
                    {
                        ShkalaValPerPixel = (float)(tmpMaxVal - tmpMinVal) / (TPBorder - BPBorder - TopInterval - DownInterval + 1);
                    }
                    // A zero range is replaced by 0.0001 before it is used as the divisor for tick
                    // offsets.
                    if (ShkalaValPerPixel == 0) ShkalaValPerPixel = (float)0.0001;
                    // With no elements, ShkalaValPerElement stays 0 and the tick loop below does
                    // not run.
                    if (Screen.Gistogram.ShkalaNumElements > 0) ShkalaValPerElement = (float)(tmpMaxVal - tmpMinVal) / (Screen.Gistogram.ShkalaNumElements);

                #region рисования вертикальной шкалы
                    // In Horizontal mode with a common scale, the line goes at the last pen's slot
                    // instead of pen 0's; otherwise it follows pen i.
                    Gist.DrawLine(ShkalaPen, ShkalaXbase + BarStep * (Screen.Pen.Count-1) * (((byte)TmpAlign) * Screen.Gistogram.Scale) + BarStep * i * (1 + -2 * (((byte)TmpAlign) * Screen.Gistogram.Scale)),
                        TPBorder + (TopInterval - (1 + -2 * (byte)TmpAlign)) * (1 + -2 * (byte)TmpAlign),
                        ShkalaXbase + BarStep * (Screen.Pen.Count-1) * (((byte)TmpAlign) * Screen.Gistogram.Scale) + BarStep * i * (1 + -2 * (((byte)TmpAlign) * Screen.Gistogram.Scale)),
                        BPBorder - (byte)TmpAlign - DownInterval * (1 + -2 * (byte)TmpAlign), (int)TmpAlign);
                    // Each label area is first filled with the paper color so the previous bound's
                    // text does not show: the maximum in red at the top, the minimum in blue at
                    // the bottom.
                    if (TmpAlign == gAlign.Vertical)//рисование мин и макс значений шкалы
                    {
                        Gist.FillRectangle(PaperColor, new Rectangle(ShkalaXbase - 3 + BarStep * i, TPBorder + 4, BarWidth + ShkalaWidth + 8, 12));
                        Gist.DrawString(tmpMaxVal.ToString(), TFont, Color.Red, new Rectangle(ShkalaXbase - 3 + BarStep * i, TPBorder + 4, BarWidth + ShkalaWidth + 8, 12));
                        Gist.FillRectangle(PaperColor, new Rectangle(ShkalaXbase - 3 + BarStep * i, BPBorder - DownInterval + 2, BarWidth + ShkalaWidth + 8, 12));
                        Gist.DrawString(tmpMinVal.ToString(), TFont, Color.RoyalBlue, new Rectangle(ShkalaXbase - 3 + BarStep * i, BPBorder - DownInterval + 2, BarWidth + ShkalaWidth + 8, 12));
                    }
                    else
                    {
                        // Horizontal: the maximum label sits at the right end just before
                        // TPBorder, the minimum just right of BPBorder.
                        Gist.FillRectangle(PaperColor, new Rectangle(TPBorder - DownInterval, ShkalaXbase - 3 + BarStep * (Screen.Pen.Count-1) * (((byte)TmpAlign) * Screen.Gistogram.Scale) + BarStep * i * (1 + -2 * (((byte)TmpAlign) * Screen.Gistogram.Scale)), DownInterval, (3 << 1)+4));
                        Gist.DrawString(tmpMaxVal.ToString(), TFont, Color.Red, new Rectangle(TPBorder - DownInterval, ShkalaXbase - 3 + BarStep * (Screen.Pen.Count-1) * (((byte)TmpAlign) * Screen.Gistogram.Scale) + BarStep * i * (1 + -2 * (((byte)TmpAlign) * Screen.Gistogram.Scale)), DownInterval, (3 << 1)+4));
                        Gist.FillRectangle(PaperColor, new Rectangle(BPBorder + 2, ShkalaXbase - 3 + BarStep * (Screen.Pen.Count-1) * (((byte)TmpAlign) * Screen.Gistogram.Scale) + BarStep * i * (1 + -2 * (((byte)TmpAlign) * Screen.Gistogram.Scale)), DownInterval, (3 << 1)+4));
                        Gist.DrawString(tmpMinVal.ToString(), TFont, Color.RoyalBlue, new Rectangle(BPBorder + 2, ShkalaXbase - 3 + BarStep * (Screen.Pen.Count-1) * (((byte)TmpAlign) * Screen.Gistogram.Scale) + BarStep * i * (1 + -2 * (((byte)TmpAlign) * Screen.Gistogram.Scale)), DownInterval, (3 << 1)+4));
                    }
                #endregion

                }
			
                ////-------------------------------------  вертикальные маленькие линии

                Gist.DrawLine(ShkalaPen, ShkalaXbase - 3 + BarStep * i,
                    TPBorder + (TopInterval - (1 + -2 * (byte)TmpAlign)) * (1 + -2 * (byte)TmpAlign),
                    ShkalaXbase + ShkalaWidth + 3 - 2 + BarStep * i,
                    TPBorder + (TopInterval - (1 + -2 * (byte)TmpAlign)) * (1 + -2 * (byte)TmpAlign), (int)TmpAlign);
                // End tick at the far end of the scale, paired with the tick drawn just above.
                Gist.DrawLine(ShkalaPen, ShkalaXbase - 3 + BarStep * i,
                    BPBorder - (DownInterval + (1 + -2 * (byte)TmpAlign)) * (1 + -2 * (byte)TmpAlign),
                    ShkalaXbase + ShkalaWidth + 3 - 2 + BarStep * i,
                    BPBorder - (DownInterval + (1 + -2 * (byte)TmpAlign)) * (1 + -2 * (byte)TmpAlign), (int)TmpAlign);
			
                //-------------------------------------  вертикальные промежуточные линии
                if (Screen.Gistogram.ShkalaNumElements > 1)
                {
                    // For an even count, the middle tick goes at the geometric center of the span.
                    if (TableByElementCenter)
                    {
                        Gist.DrawLine(ShkalaPen, ShkalaXbase - 3 + BarStep * i,
                            TPBorder + ((dBPminusLPplus >> 1) + TopInterval - 1) * (1 + -2 * (byte)TmpAlign),
                            ShkalaXbase + ShkalaWidth + 3 - 2 + BarStep * i,
                            TPBorder + ((dBPminusLPplus >> 1) + TopInterval - 1) * (1 + -2 * (byte)TmpAlign), (int)TmpAlign);
                    }
                }
                // Division ticks j = 1 to N-1, each offset from the top by j elements in pixels;
                // the middle one is skipped for even N. Example: N 4, range 100, 0.403 per pixel
                // puts j = 1 62 pixels in, at 3 + 24 + 62 = 89.
                for (int j = 1; j < Screen.Gistogram.ShkalaNumElements; j++)
                {
                    if (!TableByElementCenter || (j != (Screen.Gistogram.ShkalaNumElements >> 1)))
                    {
                        Gist.DrawLine(ShkalaPen, ShkalaXbase + 3 + BarStep * i,
                            TPBorder + (TopInterval - RamkaWidth + (int)(ShkalaValPerElement * j / ShkalaValPerPixel)) * (1 + -2 * (byte)TmpAlign),
                            ShkalaXbase - 3 + BarStep * i,
                            TPBorder + (TopInterval - RamkaWidth + (int)(ShkalaValPerElement * j / ShkalaValPerPixel)) * (1 + -2 * (byte)TmpAlign), (int)TmpAlign);
                    }
                }
                ////------------------------------------

                if (BarHeight > 0)
                {
                    ((SELVETIX.Variables.PenClass)Screen.Pen[i]).gValueOnPixel = (float)(tmpMaxVal - tmpMinVal) / (BarHeight);
                }

                ((SELVETIX.Variables.PenClass)Screen.Pen[i]).gistMaxVal_new = false;
                ((SELVETIX.Variables.PenClass)Screen.Pen[i]).gistMinVal_new = false;
            }
            ////--------------------------------------  вывод указателей уставок для каждого регистратора
            for (int i = StartPen; i < EndPen; i++)
            {
                // Fourth pass: only pens whose scale has a positive span get pointers. Each
                // setpoint is converted the way Work converts a bar value and is clamped to the
                // bar.
                if (((SELVETIX.Variables.PenClass)Screen.Pen[i]).gValueOnPixel > 0)
                {

                    if (Screen.Gistogram.Scale == 0)
                    {
                        MinValScale = ((SELVETIX.Variables.PenClass)Screen.Pen[i]).MinVal;
                    }
                    
                    for (int j = 0; j < ((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust.Count; j++)
                    {
                        TmpUst = (SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)Screen.Pen[i]).Ust[j];
                        try
                        {
                            if (Align == gAlign.Vertical)
                            {
                                // Example: BarMinY 272, minimum 0, setpoint 50 and 0.415 per pixel
                                // (range 100 over 241 pixels) give y = 272 - 120 = 152.
                                TmpUst.y = BarMinY - (int)((TmpUst.Value - MinValScale) / (((SELVETIX.Variables.PenClass)Screen.Pen[i]).gValueOnPixel));
                                if (TmpUst.y > BarMinY) { TmpUst.y = BarMinY; }
                                if (TmpUst.y < BarMaxY) { TmpUst.y = BarMaxY; }
                            }
                            else
                            {
                                TmpUst.y = BarMinY + (int)((TmpUst.Value - MinValScale) / (((SELVETIX.Variables.PenClass)Screen.Pen[i]).gValueOnPixel));
                                if (TmpUst.y < BarMinY) { TmpUst.y = BarMinY; }
                                if (TmpUst.y > BarMaxY) { TmpUst.y = BarMaxY; }
                            }
                        }
                        catch
                        {
                            // An exception puts the pointer at the bar base.
                            TmpUst.y = BarMinY;
                        }
                        // A type other than 0, 1 or 2 keeps the style of the previous pointer in
                        // this call, or Clr if there was none.
                        switch (TmpUst.Type)
                        {
                            case 0: TmpUstType = gUst.None; break;
                            case 1: TmpUstType = gUst.High; break;
                            case 2: TmpUstType = gUst.Low; break;
                        }

                        DrawUst(BarXbase - ((StandRamkaWidth + StandRamkaInterval) + 2 * (1 + -1 * (byte)TmpAlign)) * (1 + -2 * (byte)TmpAlign) + BarWidth * (byte)TmpAlign + BarStep * i, TmpUst.y, TmpUstType, Align, TmpUst.SelectedByTest);
                        // Clearing these flags stops Work from calling DrawTable again for this
                        // setpoint.
                        TmpUst.gistValue_new = false;
                        TmpUst.gistType_new = false;
                    }
                    // A single-pen redraw, or any redraw with a frame, may have wiped the bar.
                    // Resetting yold makes the next DrawNewCoordinate repaint it from the base.
                    if (tNum != int.MaxValue || Screen.Gistogram.ShowTableRamka == 1)
                    {
                        ((SELVETIX.Variables.PenClass)Screen.Pen[i]).yold = BarMinY;
                    }
                }
            }
        }

        /// <summary>
        /// Stops any previous Work thread, waiting about 5 seconds (500 x 10 ms) and returning
        /// without showing if it has not finished. It then drops deleted pens, stores the screen
        /// and layout settings and shows the form; drawing starts at the next Paint.
        /// </summary>
        public void Show(SELVETIX.Variables.ScreenClass Screen, int X, int Y, int Width, int Height, byte Mode)
        {
            int Counter=0;

            if (Testthread != null)
            {
                ThreadRunning = false;
            }
            while (Testthread != null)
            {
                System.Threading.Thread.Sleep(10);
                Counter++;
                if (Counter > 500)
                {
                    return;
                }
            }

            //-----------------------------
            lock (Screen.Pen.SyncRoot)
            {
                for (int i = 0; i < Screen.Pen.Count; i++)
                {
                    if (((SELVETIX.Variables.NamesClass)Screen.Pen[i]).Deleted == true)
                    {
                        // Decrementing i re-examines the index the next pen has moved into, so
                        // consecutive deleted pens are all removed.
                        Screen.Pen.RemoveAt(i--);
                    }

                }

            }
            this.Screen = Screen;
            // The paper color comes from ColorList, indexed by the histogram's PaperColor value.
            PaperColor = SELVETIX.Variables.Constants_Enums.ColorList[(int)Screen.Gistogram.PaperColor];
            CantColor = Color.Black;

            if (MainForm.MForm.Device.PenUstValEmul == true)
            {
                LoopPeriod = 100;
            }
            else LoopPeriod = 500;

            this.BackColor = PaperColor;
            this.Location = new System.Drawing.Point(X, Y);
            this.ClientSize = new System.Drawing.Size(Width, Height);

            // End disposes these pens, the font and the graphics object.
            UniPen = new PenVALMETRA(CantColor);
            ErasePen = new PenVALMETRA(PaperColor);
            ShkalaPen = new PenVALMETRA(ShkalaColor);
            // Mode 0 selects Vertical and 1 Horizontal; Horizontal labels use a 6.5-point font,
            // Vertical ones 9 points.
            Align = (gAlign)Mode;
            if (Align == gAlign.Vertical)
            {
                TFont = new FontEx("GenericSansSerif", 9, FontStyle.Bold);
            }
            else
            {
                TFont = new FontEx("GenericSansSerif", 6.5F, FontStyle.Bold);
            }

            // A common scale (Scale 1) packs the bars closer together.
            if (Screen.Gistogram.Scale == 0) MinStandInterval = 20;
            else MinStandInterval = 12;

            // Without frames the frame thickness is 0 and the gap between bars is at least 13
            // pixels.
            if (Screen.Gistogram.ShowTableRamka == 1)
            {
                StandRamkaInterval = 1;
                StandRamkaWidth = 2;
            }
            else
            {
                if (MinStandInterval < 13)
                    MinStandInterval = 13;
                StandRamkaInterval = 0;
                StandRamkaWidth = 0;
            }
            // Tells the next Paint to lay out the chart and start Work.
            FirstDraw = true;
            this.BringToFront();
            base.Show();
        }

        /// <summary>
        /// Returns true at once while FirstDraw is still set, or after Work has stopped and the
        /// drawing objects are disposed. Returns false, leaving everything in place, if the thread
        /// has not exited within about 10 seconds (100 x 100 ms).
        /// </summary>
        public bool End()
        {
            int Counter = 0;

            if (FirstDraw == true) return true;

            if (Testthread != null)
            {
                ThreadRunning = false;
            }

            while (Testthread != null)
            {
                System.Threading.Thread.Sleep(100);
                Counter++;
                if (Counter > 100)
                {
                    return false;
                }
            }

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
        /// Acts only while FirstDraw is set: it creates the graphics object, lays out and draws the
        /// table, and starts Work.
        /// </summary>
        private void GistForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (FirstDraw == true)
            {
                Gist = GraphicsVALMETRA.FromControl(this);

                FirstPaint(Align);

                Testthread = new System.Threading.Thread(new System.Threading.ThreadStart(Work));
                // ThreadRunning is set before Start, so the loop condition in Work holds when the
                // thread enters it.
                ThreadRunning = true;
                Testthread.Start();
            }
        }
    }
}
