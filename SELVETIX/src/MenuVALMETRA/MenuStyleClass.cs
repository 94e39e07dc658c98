/*
 * Holds the colours, fonts, border and item offsets and a caption string used to draw menus. A new
 * instance carries the defaults in the field initializers, and CopyStyleFrom makes one style match
 * another field by field.
 */
using OpenNETCF.Drawing;
using System.Drawing;

namespace MenuVALMETRA
{
    public class MenuStyleClass
    {
        public Color CaptionColor=Color.Black;
        /// <summary>
        /// Every instance creates its own three fonts when it is constructed.
        /// </summary>
        public FontEx CaptionFont=new FontEx("GenericSansSerif", 10, FontStyle.Bold);
        public Color CaptionFontColor = Color.Gold;
        public int BorderWidth = 2;
        public Color BorderColor = Color.MediumBlue;
        public Color BackColor=Color.Silver;
        public Color ItemSelColor = Color.MediumBlue;
        public FontEx ItemFont=new FontEx("GenericSansSerif", 9, FontStyle.Regular);
        public FontEx ItemFontSel =new FontEx("GenericSansSerif", 9, FontStyle.Bold);
        public Color ItemFontSelColor = Color.Gold;
        public Color ItemFontColor = Color.Black;
        public Color ItemFontSelValColor = Color.Yellow;
        public Color ItemFontValColor = Color.Tomato;
        public Color ItemSymbColor = Color.Black;
        /// <summary>
        /// Unlike the other offsets, this one has no initializer and starts at 0.
        /// </summary>
        public int ItemsOffset;
        public int ItemsBrOffset=1;
        public int ItemsLeftBrOffset = 10;
        public string AddItemString="Добавить"; 

        public MenuStyleClass()
        {

        }

        /// <summary>
        /// Every field is copied. Colours are structs and are copied by value, but the FontEx
        /// fields end up referring to the same font objects as the source, so disposing a font
        /// through one style affects the other. A null source throws at the first assignment.
        /// </summary>
        public void CopyStyleFrom(MenuStyleClass SourceMenu)
        {
            CaptionColor=SourceMenu.CaptionColor;
            CaptionFont=SourceMenu.CaptionFont;
            CaptionFontColor=SourceMenu.CaptionFontColor;
            BorderWidth=SourceMenu.BorderWidth;
            BorderColor=SourceMenu.BorderColor;
            BackColor=SourceMenu.BackColor;
            ItemSelColor=SourceMenu.ItemSelColor;
            ItemFont=SourceMenu.ItemFont;
            ItemFontSel=SourceMenu.ItemFontSel;
            ItemFontSelColor=SourceMenu.ItemFontSelColor;
            ItemFontColor=SourceMenu.ItemFontColor;
            ItemFontSelValColor=SourceMenu.ItemFontSelValColor;
            ItemFontValColor=SourceMenu.ItemFontValColor;
            ItemSymbColor=SourceMenu.ItemSymbColor;
            ItemsOffset=SourceMenu.ItemsOffset;
            ItemsBrOffset=SourceMenu.ItemsBrOffset;
            ItemsLeftBrOffset=SourceMenu.ItemsLeftBrOffset;
            AddItemString=SourceMenu.AddItemString;
        }
    }
}
