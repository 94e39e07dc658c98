/*
 * A menu entry that paints itself as a name, an optional value and a marker, reports the width it
 * needs, and runs its action. Redraw fills the whole item in selected or normal colours. While
 * AutoUpdate is set and the parent panel is focused, it also starts a timer whose callback
 * repaints only the value area. Redraw and that callback both lock the item, so a tick never
 * interleaves with a full repaint. Execute calls ExecuteItem and then, if the result allows, opens
 * NextPanel. Setting Rect calls RecalcRects, so Rect must be set before the first draw.
 */
using System;
using System.Threading;
using System.Drawing;
using OpenNETCF.Drawing;
using DrawingVALMETRA;


namespace MenuVALMETRA
{
    public partial class MenuItemClass
    {
        /// <summary>
        /// Pixels reserved at the right edge for the marker. Redraw uses it as the marker's x
        /// offset and MinNeedWidth adds it to the width.
        /// </summary>
        private const int PictSize = 10;
        
        public MainMenu BaseMenu;

        public SubMenuPanel ParentPanel;
        
        public Rectangle MenuRect;

        public object ItemObject;
        public object ItemObject1;
        public object[] ItemObjectCollection;

        /// <summary>
        /// Chooses the marker Redraw paints. None draws the Next or Exec pointer according to Type;
        /// Up and Down draw a scroll arrow at the top or bottom edge.
        /// </summary>
        public ItemCurViewEnum CurType;

        private string pName;
        private Rectangle NameRect;
        public Rectangle ValRect;

        public string Name
        {
            get
            {
                return pName;
            }
            set
            {
                if (value != pName)
                {
                    pName = value;
                }
            }
        }

        public string ActualName
        {
            get
            {
                string tStr = "";
                if (Numerical)
                {
                    // With Numerical set, NumericalString "3" and name "Speed" give "3. Speed".
                    tStr = NumericalString + ". " + pName;
                }
                else
                {
                    tStr = pName;
                }
                return tStr;
            }
        }

        public ItemTypeEnum Type;

        public bool Active;
        public bool Visible;

        private Rectangle pRect;
        public Rectangle Rect
        {
            get
            {
                return pRect;
            }
            set
            {
                // Assign a new value rather than change a copy, so RecalcRects runs and NameRect
                // and ValRect follow the new bounds.
                pRect = value;
                RecalcRects();
            }

        }

        public MenuStyleClass Style;

        public bool Selected;
        
        public bool Numerical;
        public string NumericalString;

        public SubMenuPanel NextPanel;

        /// <summary>
        /// Обработчик события получения строкового значения параметра
        /// </summary>
        public Menu_GetStrVal_Handler GetValStr;
        /// <summary>
        /// автоматическое обновлени значения
        /// </summary>
        
        public bool AutoUpdate;

        /// <summary>
        /// период обновления
        /// </summary>
        
        public int AutoUpdatePeriod;
        
        /// <summary>
        /// Null means no refresh timer is running. Redraw creates the timer only when this is null,
        /// and the callback swaps it back to null before disposing it.
        /// </summary>
        Timer UpdateThread;

        /// <summary>
        /// MinNeedWidth uses this as the value width when GetValStr is set.
        /// </summary>
        public int ValueLength; //длина значения, пр которую его можно отобразить без проблем если это строка

        /// <summary>
        /// Обработчик события получения значения цветового параметра
        /// </summary>
        public Menu_GetColorVal_Handler GetValColor;
        /// <summary>
        /// Painted only when neither GetValStr nor GetValColor is set; Color.Empty means no swatch
        /// is drawn.
        /// </summary>
        public Color ValColor;




        /// <summary>
        /// Drawing surface passed in at construction; CreateNextPanel hands it on to the child
        /// panel.
        /// </summary>
        private GraphicsVALMETRA PlotArea;
        
        public Menu_ExecuteItem_Handler ExecuteItem;
        public byte ItemType;

        public double MinVal;
        public double MaxVal;
        #region Constr

        /// <summary>
        /// Delegates to a four-argument constructor with a default MenuStyleClass.
        /// </summary>
        public MenuItemClass(string Name, SubMenuPanel ParentPanel, GraphicsVALMETRA PlotArea)
            : this(Name, ParentPanel, PlotArea, new MenuStyleClass()) {}

        public SubMenuPanel CreateNextPanel(string Name)
        {
            // The new panel gets this item as its parent, with the same surface, style and base
            // menu. A second call replaces the earlier NextPanel.
            NextPanel = new SubMenuPanel(Name, this, PlotArea, Style,BaseMenu);
            return NextPanel;
        }

        
        #endregion        
        
        public void Redraw()
        {
            if (Visible)
            {
                // Also taken by RefreshValSection, so a timer tick cannot paint the value area
                // halfway through this repaint.
                lock (this)
                {
                    // Inactive items are never drawn as selected.
                    if (!Active)
                    {
                        Selected = false;
                    }
                    // The value source is chosen in order: string handler, then colour handler,
                    // then fixed ValColor. If none of these is set, only the name is drawn.
                    // Selected items use the selected fonts and background.
                    if (Selected)
                    {
                        PlotArea.FillRectangle(Style.ItemSelColor, Rect);
                        PlotArea.DrawString(ActualName, Style.ItemFontSel, Style.ItemFontSelColor, NameRect);
                        if (GetValStr != null)
                        {
                            PlotArea.DrawString(GetValStr(), Style.ItemFont, Style.ItemFontSelValColor, ValRect);
                        }
                        else if (GetValColor != null)
                        {
                            PlotArea.FillRectangle(GetValColor(), ValRect);
                        }
                        else if (ValColor != Color.Empty)
                        {
                            PlotArea.FillRectangle(ValColor, ValRect);
                        }
                    }
                    else
                    {
                        PlotArea.FillRectangle(Style.BackColor, Rect);
                        PlotArea.DrawString(ActualName, Style.ItemFont, Style.ItemFontColor, NameRect);
                        if (GetValStr != null)
                        {
                            PlotArea.DrawString(GetValStr(), Style.ItemFont, Style.ItemFontValColor, ValRect);
                        }
                        else if (GetValColor != null)
                        {
                            PlotArea.FillRectangle(GetValColor(), ValRect);
                        }
                        else if (ValColor != Color.Empty)
                        {
                            PlotArea.FillRectangle(ValColor, ValRect);
                        }
                    }
                    // One timer per item, started only while its panel is focused; the callback
                    // disposes it once focus is lost, so it is created again on a later redraw.
                    if ((AutoUpdate) && (ParentPanel.Focused) && (GetValStr != null) && (UpdateThread == null))
                    {
                        // The first tick comes after 1000 ms, then one every AutoUpdatePeriod ms.
                        // A System.Threading timer runs the callback on a thread-pool thread, not
                        // the UI thread.
                        UpdateThread = new Timer(new TimerCallback(RefreshValSection), null, 1000, AutoUpdatePeriod);
                    }
                    switch (CurType)
                    {
                        case ItemCurViewEnum.None:
                            switch (Type)
                            {
                                case ItemTypeEnum.Next:
                                    // The marker is centred vertically, using integer division of
                                    // the height.
                                    PlotArea.TRMenuPointer(Rect.Right - PictSize, Rect.Y + (int)(Math.Ceiling((double)(Rect.Height / 2))), Style.ItemSymbColor, 1, 0);
                                    break;
                                case ItemTypeEnum.Exec:
                                    PlotArea.TRMenuPointer(Rect.Right - PictSize, Rect.Y + (int)(Math.Ceiling((double)(Rect.Height / 2))), Style.ItemSymbColor, 1, 1);
                                    break;
                            }
                            break;
                        case ItemCurViewEnum.Up:
                            // The up arrow sits one pixel below the top edge, and the down arrow
                            // one pixel above the bottom edge.
                            PlotArea.TRPointer(Rect.Right - PictSize, Rect.Y + 1, Style.ItemSymbColor, 2, 1);
                            break;
                        case ItemCurViewEnum.Down:
                            PlotArea.TRPointer(Rect.Right - PictSize, Rect.Bottom - 1, Style.ItemSymbColor, 3, 1);
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Setting Selected has no effect on an inactive item, because Redraw clears the flag
        /// before painting.
        /// </summary>
        public void Redraw(bool Selected)
        {
            this.Selected = Selected;
            this.Redraw();
        }

        /// <summary>
        /// Timer callback; the state argument is unused.
        /// </summary>
        private void RefreshValSection(Object state)
        {
            if (!ParentPanel.Focused)
            {
                // The timer stops itself when the panel loses focus, so the value stops refreshing
                // while a child panel or another panel is in front.
                Timer tTimer = Interlocked.Exchange(ref UpdateThread, null);
                // Interlocked.Exchange hands the timer to just one caller, so overlapping ticks
                // cannot both dispose it.
                if (tTimer != null)
                {
                    tTimer.Dispose();
                }
                return;
            }
            if (Visible)
            {
                lock (this)
                {
                    // Fixed ValColor swatches are not repainted on ticks, because that value does
                    // not change.
                    if (GetValStr != null)
                    {
                        if (Selected)
                        {
                            // Only the value area is repainted, with the same background as the
                            // item state, so the name is not redrawn on each tick.
                            PlotArea.FillRectangle(Style.ItemSelColor, ValRect);
                            PlotArea.DrawString(GetValStr(), Style.ItemFont, Style.ItemFontSelValColor, ValRect);
                        }
                        else
                        {
                            PlotArea.FillRectangle(Style.BackColor, ValRect);
                            PlotArea.DrawString(GetValStr(), Style.ItemFont, Style.ItemFontValColor, ValRect);
                        }
                    }
                    else if (GetValColor != null)
                    {
                        PlotArea.FillRectangle(GetValColor(), ValRect);
                    }
                }
            }
        }

        public int MinNeedWidth()
        {
            int Width = 0;
            // Name width is estimated from character count, for example "5. Speed" with an
            // 11-point font gives 8 * 9 = 72.
            int iLength = ActualName.Length * (int)(Math.Ceiling(Style.ItemFont.Size - 2));
            if (GetValStr != null)
            {
                Width = ValueLength;
            }
            else if (GetValColor != null)
            {
                // A colour value gets a fixed 50-pixel swatch.
                Width = 50;
            }
            // Name estimate plus value width plus marker plus a 15-pixel margin. For example, 72 +
            // ValueLength 40 + 10 + 15 = 137.
            return (Width + iLength + PictSize + 15);
        }

        public void Execute()
        {
            bool tmp = true;
            if (ExecuteItem != null)
            {
                // The parent panel is marked changed before the handler runs, whatever the handler
                // returns.
                if (ParentPanel != null)
                {
                    ParentPanel.Changed = true;
                }
                // The handler's result decides whether the next panel opens; with no handler it
                // always opens.
                tmp = ExecuteItem(this);
            }
            // With no NextPanel, Execute only runs the handler, and the focus stays where it is.
            if (NextPanel != null)
            {
                if (tmp)
                {
                    if (ParentPanel != null)
                    {
                        // The parent loses focus before the child is shown so keys and taps go to
                        // the child.
                        ParentPanel.Focused = false;
                        ParentPanel.Changed = true;
                    }
                    NextPanel.Show();
                }
            }
        }

    }
}
