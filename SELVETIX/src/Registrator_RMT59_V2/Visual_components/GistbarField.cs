/*
 * A WinForms control that draws a bar gauge: a bar filled in proportion to a value between MinDiap
 * and MaxDiap, in one of four orientations, with a border, optional ruler ticks, optional value
 * text, and an error-text mode. Paint builds the font and graphics wrapper, draws the border and
 * ruler, sizes DrawRect, clears oldValRect, and then redraws through the ErrorStr or Value setter.
 * The Value setter draws incrementally, repainting only the strip between the old and new bar ends
 * and the old text area, tracked in oldValRect and oldDigitRect. SetValue is the external update
 * path and forces a full redraw when the colour changes or the error state ends.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DrawingVALMETRA;
using OpenNETCF.Drawing;

namespace Registrator_RMT59_V2.Visual_components
{
    public class GistbarField : BasePMTcomponent
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Created on the first Paint and reused afterwards; the ErrorStr and Value setters draw
        /// through it, so they rely on Paint having run.
        /// </summary>
        private GraphicsVALMETRA Table;
        /// <summary>
        /// Rebuilt on every Paint; the Value setter switches its Angle between 0 and 270 depending
        /// on orientation.
        /// </summary>
        private OpenNETCF.Drawing.FontEx ChanValFont;
        /// <summary>
        /// Area inside the border and ruler strip, recomputed on every Paint; the bar, value text
        /// and error text are drawn inside it.
        /// </summary>
        private Rectangle DrawRect;
        public OrientationEnum Orientation;
        public Color BorderColor = Color.Blue;
        /// <summary>
        /// Border colour used by the last Paint; while Selected it alternates between BorderColor
        /// and BackColor on each paint.
        /// </summary>
        Color tmpColor = Color.Black;
        public Color GistColor = Color.Blue;
        public int BorderWidth = 2;
        public FontStyle Font_Style = FontStyle.Bold;
        public int FontSize = 8;
        public Color FontColor = Color.Black;
        public string Units = "";
        public bool ShowValue = true;
        public bool ShowRuler = true;
        /// <summary>
        /// Kept in step with pPrecision by the Precision setter.
        /// </summary>
        string PrecisionMask = "#0.00";
        byte pPrecision = 2;
        string pErrorStr = "";
        public double MinDiap;
        public double MaxDiap = 100;
        double pValue = 50;
        /// <summary>
        /// ValueRect is the bar just computed; oldValRect and oldDigitRect hold what was last
        /// drawn, and an empty oldValRect makes the next Value call clear and redraw the whole
        /// area.
        /// </summary>
        private Rectangle ValueRect= Rectangle.Empty;
        private Rectangle oldValRect = Rectangle.Empty;
        private Rectangle DigitRect = Rectangle.Empty;
        private Rectangle oldDigitRect = Rectangle.Empty;

        /// <summary>
        /// Точность (количество знаков после запятьй
        /// 0 - без дробной части
        /// >5 - ошибка
        /// </summary>
        public byte Precision
        {
            get { return pPrecision; }
            set 
            {
                // Values of 6 or more are ignored, leaving both the precision and the mask
                // unchanged; the switch assigns pPrecision before choosing the mask.
                if (value < 6)
                    switch (pPrecision = value)
                    {
                        case 0: { PrecisionMask = "#0"; break; }
                        case 1: { PrecisionMask = "#0.0"; break; }
                        case 2: { PrecisionMask = "#0.00"; break; }
                        case 3: { PrecisionMask = "#0.000"; break; }
                        case 4: { PrecisionMask = "#0.0000"; break; }
                        case 5: { PrecisionMask = "#0.00000"; break; }
                    }

            }
        }

        /// <summary>
        /// Сообщение об ошибке
        /// </summary>
        public string ErrorStr
        {
            get { return pErrorStr; }
            set 
            { 
                pErrorStr = value;
                // Error text replaces the bar over the whole DrawRect; SetValue empties oldValRect
                // when leaving this state so the bar is redrawn in full.
                Table.FillRectangle(this.BackColor, DrawRect);
                Table.DrawString(pErrorStr, ChanValFont, FontColor, DrawRect);
            }
        }
        /// <summary>
        /// Значение физической величины
        /// </summary>
        public double Value
        {
            get { return pValue; }
            set 
            {

                pValue = value;
                int x = 0;
                int y = 0;
                int width = 0;
                int height = 0;
                if (pValue < MinDiap) pValue = MinDiap;
                if (pValue > MaxDiap) pValue = MaxDiap;
                if (MaxDiap <= MinDiap) MaxDiap = MinDiap + 100;
                // Filled fraction of the range, e.g. MinDiap 0, MaxDiap 100 and value 25 give
                // 0.25.
                double delt = (pValue - MinDiap) / (MaxDiap - MinDiap);
                // tempRect becomes the strip between the old and new bar ends; only this strip is
                // repainted when the bar changes.
                Rectangle tempRect = oldValRect;
                switch (Orientation)
                {
                    // The bar is anchored at the bottom of DrawRect and grows upward, e.g.
                    // DrawRect.Y 2, Height 100, delt 0.25 give y = 77 and height 25.
                    case OrientationEnum.VerticalDown:
                        {
                            x = DrawRect.X;
                            y = (int)Math.Ceiling(DrawRect.Y + DrawRect.Height * (1 - delt));
                            width = DrawRect.Width;
                            height = (int)(DrawRect.Height * delt);
                            tempRect = new Rectangle(x, (oldValRect.Y < y) ? oldValRect.Y : y, width, Math.Abs(oldValRect.Height - height));
                            ChanValFont.Angle = 0;
                            // The text band is 2*FontSize high; if the bar top is in the upper
                            // half it sits just below the top, otherwise just above it.
                            DigitRect = new Rectangle(x + 3,(y<DrawRect.Y+(DrawRect.Height>>1)) ? y : y - (FontSize << 1), width -3, FontSize << 1);
                            break;
                        }
                    // The bar is anchored at the top of DrawRect and grows downward; the repaint
                    // strip starts at the higher of the old and new bottom edges.
                    case OrientationEnum.VerticalUp:
                        {
                            x = DrawRect.X;
                            y = DrawRect.Y;
                            width = DrawRect.Width;
                            height = (int)(DrawRect.Height * delt);
                            tempRect = new Rectangle(x, (oldValRect.Y + oldValRect.Height < y + height) ? oldValRect.Y + oldValRect.Height : y + height, width, Math.Abs(oldValRect.Height - height));
                            ChanValFont.Angle = 0;
                            DigitRect = new Rectangle(x + 3, (y + height < DrawRect.Y + (DrawRect.Height >> 1)) ? y + height : y + height - (FontSize << 1), width - 3, FontSize << 1);
                            break;
                        }
                    // The bar is anchored at the right edge and grows leftward; the text is
                    // rotated 270 degrees to fit the narrow band.
                    case OrientationEnum.HorizontalRight:
                        {
                            x = (int)Math.Ceiling(DrawRect.X + DrawRect.Width * (1 - delt));
                            y = DrawRect.Y;
                            width = (int)(DrawRect.Width * delt);
                            height = DrawRect.Height;
                            tempRect = new Rectangle((oldValRect.X < x) ? oldValRect.X : x, y, Math.Abs(oldValRect.Width - width), height);
                            ChanValFont.Angle = 270;
                            DigitRect = new Rectangle((x < DrawRect.X + (DrawRect.Width >> 1)) ? x : x - (FontSize << 1), y + 3, FontSize << 1, height - 3);
                            break;
                        }
                    // The bar is anchored at the left edge and grows rightward; the repaint strip
                    // starts at the nearer of the old and new right edges.
                    case OrientationEnum.HorizontalLeft:
                        {
                            x = DrawRect.X;
                            y = DrawRect.Y;
                            width = (int)(DrawRect.Width*delt);
                            height = DrawRect.Height;
                            tempRect = new Rectangle((oldValRect.X + oldValRect.Width < x + width) ? oldValRect.X + oldValRect.Width : x + width, y, Math.Abs(oldValRect.Width - width), height);
                            ChanValFont.Angle = 270;
                            DigitRect = new Rectangle((x+width <DrawRect.X+(DrawRect.Width>>1)) ? x + width : x + width - (FontSize<<1), y + 3, FontSize << 1, height - 3);
                            break;
                        }
                }
                ValueRect = new Rectangle(x, y, width, height);
                // Geometry changed: with a previous bar only the difference is painted; with an
                // empty oldValRect the whole area is cleared and the bar drawn in full.
                if (!ValueRect.Equals(oldValRect))
                {
                    if (oldValRect != Rectangle.Empty)
                    {
                        if (ShowValue)
                        {
                            // The old text is erased in whatever colour lay beneath it: bar colour
                            // if it was inside the old bar, background otherwise.
                            if (oldValRect.Contains(oldDigitRect)) Table.FillRectangle(GistColor, oldDigitRect);
                            else Table.FillRectangle(this.BackColor, oldDigitRect);
                        }
                        // If the new bar fits inside the old one, the bar shrank and the strip
                        // becomes background; otherwise it grew and the strip gets the bar colour.
                        if (oldValRect.Contains(ValueRect)) Table.FillRectangle(this.BackColor, tempRect);
                        else Table.FillRectangle(GistColor, tempRect);
                    }
                    else
                    {
                        Table.FillRectangle(this.BackColor, DrawRect);
                        Table.FillRectangle(GistColor, ValueRect);
                    }
                    oldValRect = ValueRect;
                }
                else if ((DigitRect != Rectangle.Empty) && (ShowValue))
                {
                    if (ValueRect.Contains(DigitRect)) Table.FillRectangle(GistColor, oldDigitRect);
                    else Table.FillRectangle(this.BackColor, oldDigitRect);
                }
                // Saved before the rotated-text offset below, so the next erase uses the unshifted
                // rectangle.
                oldDigitRect = DigitRect;
                if (ShowValue)
                {
                    // For rotated text the rectangle is moved right by its own width before
                    // drawing.
                    if (ChanValFont.Angle == 270)
                        DigitRect.Offset(DigitRect.Width, 0);
                    // E.g. 3.14159 with Precision 2 and Units "V" prints "3.14 V", using the
                    // current culture's decimal separator.
                    Table.DrawString(pValue.ToString(PrecisionMask) + " " + Units, ChanValFont, FontColor, DigitRect);
                }
            }
        }

        /// <summary>
        /// Redraws only when the error text, colour or value changed; a non-empty Err shows the
        /// error instead of the bar.
        /// </summary>
        public void SetValue(double value, string Err, Color GistColor)
        {
            if ((pErrorStr != Err) || (this.GistColor != GistColor) || (pValue != value))
            {
                pValue = value;
                // Error text covered the whole area, so leaving the error state needs a full redraw.
                if (pErrorStr != "") oldValRect = Rectangle.Empty;
                pErrorStr = Err;
                // A new colour must be applied to the whole bar, not just the changed strip.
                if (this.GistColor != GistColor) oldValRect = Rectangle.Empty;
                this.GistColor = GistColor;
                // Before the first paint there is nothing to draw on; Paint will draw the stored state.
                if (Table == null || ChanValFont == null) return;
                if (Err != "") ErrorStr = Err;
                else Value = value;
            }
        }

        public GistbarField()
        {
            // Sets the type tag from the base class; drawing is hooked to Paint in
            // InitializeComponent.
            Type = ComponentType.GistogrammField;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Name = "GistbarField";
            this.Paint += new PaintEventHandler(GistbarField_Paint);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Full redraw; the order matters because the border and ruler set DrawRect before the bar
        /// is drawn from it.
        /// </summary>
        private void GistbarField_Paint(object sender, PaintEventArgs e)
        {
            // A new font on every paint picks up changes to FontSize and Font_Style.
            ChanValFont = new FontEx("GenericSansSerif", FontSize, Font_Style);
            if (Table == null)
                Table = GraphicsVALMETRA.FromControl(this);
            if (Selected)
            {
                tmpColor = (tmpColor == BorderColor) ? this.BackColor : BorderColor;
            }
            else tmpColor = BorderColor;
            PenVALMETRA pn = new PenVALMETRA(tmpColor, 1);
            // BorderWidth nested 1-pixel rectangles, each inset by i; with BorderWidth 2 on a
            // 100x50 client they are (0,0,100,50) and (1,1,98,48).
            for (int i = 0; i < BorderWidth; i++)
                Table.DrawRectangle(pn, i, i, this.ClientRectangle.Width - (i << 1), this.ClientRectangle.Height - (i << 1));
            pn.Dispose();
            pn = null;
            if (!ShowRuler)
            {
                // With no ruler, DrawRect is inset by BorderWidth on every side.
                DrawRect = new Rectangle(BorderWidth, BorderWidth, ClientRectangle.Width - (BorderWidth<<1), ClientRectangle.Height - (BorderWidth<<1));
            }
            else
            {
                if ((Orientation == OrientationEnum.HorizontalLeft) || (Orientation == OrientationEnum.HorizontalRight))
                {
                    // Horizontal bars reserve a 6-pixel tick strip along the top.
                    DrawRect = new Rectangle(BorderWidth, BorderWidth + 6, this.ClientRectangle.Width - (BorderWidth << 1), this.ClientRectangle.Height - 6 - (BorderWidth << 1));
                    int hp = BorderWidth + 1;
                    int vp = BorderWidth;
                    int one_vp = 6;
                    double one_hp = (DrawRect.Width - 2) / 10.0;
                    PenVALMETRA penb = new PenVALMETRA(BorderColor, 2);
                    int tp = 0;
                    // Eleven ticks split the width into ten parts; ticks 0, 5 and 10 are 6 px
                    // long, the rest 3 px, e.g. Width 102 and BorderWidth 2 put ticks at x = 3,
                    // 13, ..., 103.
                    for (int i = 0; i < 11; i++)
                    {
                        tp = (int)Math.Round(hp + i * one_hp);
                        Table.DrawLine(penb, tp, vp, tp, (i == 0) || (i == 5) || (i == 10) ? vp + one_vp : vp + one_vp - 3);
                    }
                }
                else 
                {
                    // Vertical bars reserve a 6-pixel tick strip along the left edge, with ticks
                    // spaced down the height.
                    DrawRect = new Rectangle(BorderWidth+6, BorderWidth, this.ClientRectangle.Width - 6-(BorderWidth << 1), this.ClientRectangle.Height - (BorderWidth << 1));
                    int hp = BorderWidth;
                    int vp = BorderWidth + 1;
                    int one_vp = 6;
                    double one_hp = (DrawRect.Height -2) / 10.0;
                    PenVALMETRA penb = new PenVALMETRA(BorderColor, 2);
                    int tp = 0;
                    for (int i = 0; i < 11; i++)
                    {
                        tp = (int)Math.Round(vp + i * one_hp);
                        Table.DrawLine(penb, hp, tp, (i == 0) || (i == 5) || (i == 10) ? hp + one_vp : hp + one_vp - 3, tp);
                    }
                }
            }
            // Paint has just redrawn the border, so an empty oldValRect makes the setter below
            // clear DrawRect and redraw everything.
            oldValRect = Rectangle.Empty;
            if (pErrorStr != "") ErrorStr = pErrorStr;
            else Value = pValue;
        }
    }

}
