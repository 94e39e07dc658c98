/*
 * Builds a menu row from its parent panel's menu and rectangle, then splits the row rectangle
 * pRect into a name area and a value area.
 */
using System.Drawing;
using DrawingVALMETRA;

namespace MenuVALMETRA
{
    public partial class MenuItemClass
    {
        public MenuItemClass(string Name, SubMenuPanel ParentPanel, GraphicsVALMETRA PlotArea, MenuStyleClass Style)
        {
            this.Name = Name;
            this.ParentPanel = ParentPanel;
            this.PlotArea = PlotArea;
            this.Style = Style;
            // ParentPanel is dereferenced here, so a null panel throws before the row is built.
            BaseMenu = ParentPanel.BaseMenu;
            MenuRect = ParentPanel.MenuRect;
            Active = true;
            Visible = true;
            AutoUpdatePeriod = 1000;
        }

        /// <summary>
        /// The name from ItemsLeftBrOffset on, the value (ValueLength wide, or a 50-pixel colour
        /// swatch) ending 5 pixels before the mark at the right edge.
        /// </summary>
        public void RecalcRects()
        {
            int ValWidth = 0;
            // A string getter takes precedence over a colour; with neither, ValWidth stays 0 and
            // the name runs up to the mark.
            if (GetValStr != null)
            {
                ValWidth = ValueLength;
            }
            else if ((GetValColor != null) || (ValColor != Color.Empty))
            {
                ValWidth = 50;
            }
            // For pRect.Right 300, PictSize 16 and a swatch: X = 300 - 16 - 5 - 50 = 229.
            ValRect = new Rectangle(pRect.Right - PictSize - 5 - ValWidth, pRect.Y + 2, ValWidth, pRect.Height - 4);
            NameRect = new Rectangle(pRect.X + Style.ItemsLeftBrOffset, pRect.Y + 2, ValRect.X - pRect.X - Style.ItemsLeftBrOffset, pRect.Height - 4);
        }
    }
}
