using System.Collections;
using System.Drawing;
using DrawingVALMETRA;

namespace MenuVALMETRA
{
    public partial class SubMenuPanel
    {
        public SubMenuPanel(string Name, MenuItemClass ParentItem, GraphicsVALMETRA PlotArea, MenuStyleClass Style, MainMenu BaseMenu)
        {
            this.Name = Name;
            this.ParentItem = ParentItem;
            this.PlotArea = PlotArea;
            this.Style = Style;
            this.BaseMenu = BaseMenu;
            MenuRect = BaseMenu.MenuRect;
            Items = new ArrayList();
            VisibleItems = new ArrayList();
            SelectedIndex = -1;
            CaptionVisible = true;
            // Lists number from 0 unless a panel sets ZeroBased to false.
            ZeroBased = true;
        }

        /// <summary>
        /// Lays out the panel inside Rect: the border, the caption under it, then the rows from the
        /// top of the client area, one per visible row (only the current page when scrolled), as
        /// wide as the client area less ItemsBrOffset on each side.
        /// </summary>
        private void RecalcRects()
        {
            int b = Style.BorderWidth;
            CaptionRect = new Rectangle(pRect.X + b, pRect.Y + b, pRect.Width - b * 2, CaptionHigh);
            CaptionNameRect = new Rectangle(CaptionRect.X + Style.ItemsLeftBrOffset, CaptionRect.Y + 3, CaptionRect.Width - Style.ItemsLeftBrOffset, CaptionRect.Height - 3);
            ClientRect = new Rectangle(pRect.X + b, CaptionRect.Bottom, pRect.Width - b * 2, pRect.Height - b * 2 - CaptionHigh);
            int y = ClientRect.Y + Style.ItemsBrOffset;
            lock (Items.SyncRoot)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    MenuItemClass Item = (MenuItemClass)Items[i];
                    if ((Item.Visible) && ((!Truncated) || ((i >= FirstItemIndex) && (i <= LastItemIndex))))
                    {
                        Item.Rect = new Rectangle(ClientRect.X + Style.ItemsBrOffset, y, ClientRect.Width - Style.ItemsBrOffset * 2, ItemsHigh);
                        y += ItemsHigh + Style.ItemsOffset;
                    }
                }
            }
        }
    }
}
