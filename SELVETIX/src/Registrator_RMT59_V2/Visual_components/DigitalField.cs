/*
 * Shows a number with a chosen count of decimals plus a unit suffix, or an error text instead,
 * inside a border. Paint recomputes the text rectangle and a font sized to the control height,
 * creates the drawing surface once, and draws the border. It then re-assigns ErrorStr or Value,
 * whose setters draw the text. Before the first Paint the setters only store values. SetValue
 * changes value, error and background together and redraws only when one of them differs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Drawing;
using DrawingVALMETRA;

namespace Registrator_RMT59_V2.Visual_components
{
    public partial class DigitalField : BasePMTcomponent
    {
        public Color BorderColor = Color.Brown;
        /// <summary>
        /// This is the border colour used on the last paint. It alternates on each paint while the
        /// control is selected.
        /// </summary>
        Color tmpColor = Color.Black;
        public int BorderWidth = 1;
        public FontStyle Font_Style = FontStyle.Bold;
        public Color FontColor = Color.Black;
        public string Units = ""; //км/ч км/г и т.д.
        /// <summary>
        /// This is the format string passed to double.ToString. The Precision setter keeps it in
        /// step with pPrecision.
        /// </summary>
        private string PrecisionMask = "#0.00"; //количество знаков после запятой [количество_символов.количество_знаков_после_запятой]
        private byte pPrecision = 2; //количество знаков после запятой в отображаемом значении
        GraphicsVALMETRA Table;
        FontEx ChanValFont;
        Rectangle DrawRect;

        public byte Precision
        {
            set
            {
                // Values of 6 and above are ignored, leaving both precision and mask unchanged.
                // For example, 3 gives "#0.000", so 12.5 is shown as "12.500".
                if (value < 6)
                {
                    pPrecision = value;
                    switch (pPrecision)
                    {
                        case 0:
                            PrecisionMask = "#0";
                            break;
                        case 1:
                            PrecisionMask = "#0.0";
                            break;
                        case 2:
                            PrecisionMask = "#0.00";
                            break;
                        case 3:
                            PrecisionMask = "#0.000";
                            break;
                        case 4:
                            PrecisionMask = "#0.0000";
                            break;
                        case 5:
                            PrecisionMask = "#0.00000";
                            break;
                    }
                }
            }
            get
            {
                return pPrecision;
            }
        }

        string pErrorStr = "";
        public string ErrorStr
        {
            set
            {
                pErrorStr = value;
                // Until the first Paint there is no surface and no DrawRect, so the text is only
                // stored and Paint draws it later.
                if (Table == null)
                {
                    return;
                }
                // The background is filled first so that shorter text does not leave old
                // characters visible.
                Table.FillRectangle(BackColor, DrawRect);
                Table.DrawString(pErrorStr, ChanValFont, FontColor, DrawRect);
            }
            get
            {
                return pErrorStr;
            }

        }

        double pValue = 0.0;
        public double Value
        {
            set
            {
                pValue = value;
                if (Table == null)
                {
                    return;
                }
                Table.FillRectangle(BackColor, DrawRect);
                // With Precision 2, the value 3.14159 is shown as "3.14" followed by a space and
                // Units. An empty Units still leaves the trailing space.
                Table.DrawString(pValue.ToString(PrecisionMask) + " " + Units, ChanValFont, FontColor, DrawRect);
            }
            get
            {
                return pValue;
            }
        }

        public void SetValue(double value, string Err, Color BackColor)
        {
            // Identical repeated updates cause no redraw. A non-empty Err takes precedence and the
            // number is not drawn.
            if ((pErrorStr != Err) || (this.BackColor != BackColor) || (pValue != value))
            {
                pValue = value;
                pErrorStr = Err;
                this.BackColor = BackColor;
                if (Err != "")
                {
                    ErrorStr = Err; //там наверху автоматически выведется !!!!!
                }
                else
                {
                    Value = value;
                }
            }
        }

        public DigitalField()
        {
            Type = ComponentType.DigitalField;
            InitializeComponent();
        }

        private void DigitalField_Paint(object sender, PaintEventArgs e)
        {
            // The text area starts 5 pixels from the left, inside the border. For example, a
            // 364x184 control with BorderWidth 1 gives (5, 1, 356, 182).
            DrawRect = new Rectangle(5, BorderWidth, ClientRectangle.Width - 6 - (BorderWidth << 1), ClientRectangle.Height - (BorderWidth << 1));
            if (ChanValFont != null)
            {
                ChanValFont.Dispose();
            }
            // The font height is 55% of the client height, so 184 gives 101.2. The previous font
            // is disposed first because a new one is made on every paint.
            ChanValFont = new FontEx("GenericSansSerif", (float)(ClientRectangle.Height * 0.55), Font_Style);
            if (Table == null)
            {
                Table = GraphicsVALMETRA.FromControl(this);
            }
            if (Selected)
            {
                // While selected, each paint swaps between the border colour and the background
                // colour, so repeated repaints make the border flash.
                tmpColor = (tmpColor == BorderColor) ? BackColor : BorderColor;
            }
            else
            {
                tmpColor = BorderColor;
            }
            PenVALMETRA pen = new PenVALMETRA(tmpColor, 1);
            for (int i = 0; i < BorderWidth; i++)
            {
                // The loop draws BorderWidth one-pixel rectangles, each inset one pixel further.
                // For example, a width of 2 draws at offsets 0 and 1.
                Table.DrawRectangle(pen, i, i, ClientRectangle.Width - (i << 1), ClientRectangle.Height - (i << 1));
            }
            pen.Dispose();
            pen = null;
            // Re-running the matching setter draws the current text over the freshly painted area.
            if (pErrorStr != "")
            {
                ErrorStr = pErrorStr; //там наверху автоматически выведется !!!!!
            }
            else
            {
                Value = pValue;
            }
        }
    }
}
