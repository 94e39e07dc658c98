/*
 * Lays out, draws and drives one panel of a nested text menu. It keeps an ordered list of items, a
 * selected index and an optional trailing add entry, works out the panel's size and position from
 * fonts and style offsets, and pages through the items when the panel is taller than MenuRect.
 * Panels form a chain: upward through ParentItem.ParentPanel and downward through
 * SelectedItem.NextPanel. Only the Focused panel acts on input; an unfocused panel forwards keys
 * and clicks to its selected item's child panel. Redraw must run before input handling relies on
 * Truncated, FirstItemIndex and LastItemIndex, since only Redraw sets them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using OpenNETCF.Drawing;
using System.Windows.Forms;
using DrawingVALMETRA;

namespace MenuVALMETRA
{
    public partial class SubMenuPanel
    {
        /// <summary>
        /// Owning menu. A click that focuses this panel calls BaseMenu.ReDraw, and erasing a panel
        /// uses BaseMenu.BaseControl.BackColor.
        /// </summary>
        public MainMenu BaseMenu;

        /// <summary>
        /// Item that opened this panel, or null for a top-level panel. When null, Redraw keeps the
        /// panel at Rect's own corner, and Left only calls EscProcedure without hiding.
        /// </summary>
        public MenuItemClass ParentItem;
        
        /// <summary>
        /// Area the panel must fit into. Redraw shifts the panel back inside its bottom and right
        /// edges, and switches to paging when the computed height exceeds its Height.
        /// </summary>
        public Rectangle MenuRect;

        public string Name;

        /// <summary>
        /// Placement relative to ParentItem; Redraw reads it only when ParentItem is set.
        /// </summary>
        public SubMenuPositionEnum Position;

        public bool Numerical; //добавлять ли нумерацию пунктам

        /// <summary>
        /// Text put in front of each item number; with prefix "F" and ZeroBased false the items
        /// read F1, F2 and so on.
        /// </summary>
        public string PrefixNumerical;

        public bool ZeroBased; //если номер не ZeroBased, то пункты начинаются с 1, иначе, с 0

        public bool Changed;

        private bool bCanAdded; //если bCanAdded в true, то добавляем в сабменю пункт добавления

        /// <summary>
        /// Handler given to the add entry as its ExecuteItem at the moment CanAdded is switched on.
        /// Assign it before setting CanAdded, because changing it later does not reach the entry
        /// already created.
        /// </summary>
        public Menu_ExecuteItem_Handler CanAddedFunc;

        public bool CanAdded
        {
            get { return bCanAdded; }
            set
            {
                if (value != bCanAdded)
                {
                    // Cleared before AddItem so that AddItem sees CanAdded as false and appends
                    // the add entry at the very end, instead of inserting it before the current
                    // last item. The new value is stored only after the list has been updated.
                    bCanAdded = false;
                    lock (this)
                    {
                        lock (Items.SyncRoot)
                        {
                            if (value)
                            {
                                ItemToAdd = AddItem(Style.AddItemString);
                                ItemToAdd.ExecuteItem = CanAddedFunc;
                            }
                            else if (ItemToAdd != null)
                            {
                                lock (Items.SyncRoot)
                                {
                                    Items.Remove(ItemToAdd);
                                }
                                ItemToAdd = null;
                            }
                        }
                    }
                    bCanAdded = value;
                }
            }
        }
        
        private Rectangle pRect;
        public Rectangle Rect
        {
            get { return pRect; }
            set
            {
                pRect = value;
                // Every assignment runs RecalcRects, even one that sets an equal rectangle.
                RecalcRects();
            }
        }

        public int ItemsCount
        {
            get
            {
                return Items.Count;
            }
        }

        /// <summary>
        /// Index into Items, counting hidden items as well, or -1 when nothing is selected. The
        /// SelectedItem and GetItem getters may rewrite it.
        /// </summary>
        public int SelectedIndex; //выделеный в данный момент пункт
        
        /// <summary>
        /// Reading this property has side effects. An empty list forces SelectedIndex to -1, and an
        /// index past the end is clamped to the last item; for example, index 5 with 3 items
        /// becomes 2.
        /// </summary>
        public MenuItemClass SelectedItem
        {
            get
            {
                if (Items.Count == 0)
                {
                    SelectedIndex = -1;
                }
                if (SelectedIndex < 0)
                {
                    return null;
                }
                lock(Items.SyncRoot)
                {
                    if (SelectedIndex >= Items.Count)
                    {
                        SelectedIndex = Items.Count - 1;
                    }
                }
                return (MenuItemClass)Items[SelectedIndex];
            }
        }

        public bool CaptionVisible;
        
        /// <summary>
        /// When false, OnMenuKeyDown and OnMouseDown hand input to SelectedItem.NextPanel, and
        /// Redraw also repaints that child after drawing itself.
        /// </summary>
        public bool Focused; //это меню в фокусе (или одно из sub-submenu)?
        public bool Visible;

        public MenuStyleClass Style;

        /// <summary>
        /// Called on the Left key: after Hide for a submenu, or on its own for a top-level panel.
        /// </summary>
        public Menu_SetVal_Handler EscProcedure;

        /// <summary>
        /// Invoked with this panel at the start of every Redraw, before the panel lock is taken.
        /// </summary>
        public Menu_BeforeRedraw_Handler BeforeRedraw;

        /// <summary>
        /// Drawing surface passed to each new MenuItemClass and shared with panels made by
        /// CreateFromThis.
        /// </summary>
        private GraphicsVALMETRA PlotArea;

        /// <summary>
        /// Guarded by its SyncRoot. While CanAdded is true, AddItem, both DelItem overloads and
        /// ClearItems keep ItemToAdd as the last element.
        /// </summary>
        private ArrayList Items;    //коллекция пунктов
        /// <summary>
        /// Rebuilt by Redraw only for a paged panel; it is used to place the selection on a page.
        /// </summary>
        private ArrayList VisibleItems; //коллекция видимых пунктов


        /// <summary>
        /// Add entry created when CanAdded is turned on, and null otherwise. While CanAdded is true
        /// it is drawn without a number.
        /// </summary>
        private MenuItemClass ItemToAdd;

        private int ItemsWidth; //максимальная ширина самого длинного пункта

        private int CaptionHigh;    //высота заголовка
        private int ItemsHigh;  //высота пункта

        private Rectangle CaptionRect;
        private Rectangle CaptionNameRect;
        
        private bool Truncated; //запись с прокруткой если true
        private int ItemsTVisCount; //по сколько пунктов страница при прокручивании
        private int FirstItemIndex; //индекс первого пункта на выводимой странице (с учётом нумерации с нуля)
        private int LastItemIndex;   //индекс последнего пункта на выводимой странице (с учётом нумерации с нуля)

        /// <summary>
        /// Inner area that Redraw fills with Style.BackColor. An Intersect child uses its X and Y
        /// as the origin for its own position.
        /// </summary>
        public Rectangle ClientRect;
        #region Constr
        /// <summary>
        /// The overloads differ only in what they pass on: a default MenuStyleClass when no style
        /// is given, and a null ParentItem when none is given.
        /// </summary>
        public SubMenuPanel(string Name, MenuItemClass ParentItem, GraphicsVALMETRA PlotArea, MainMenu BaseMenu)
            :this(Name, ParentItem, PlotArea, new MenuStyleClass(), BaseMenu)
        {

        }

        public SubMenuPanel(string Name, GraphicsVALMETRA PlotArea, MainMenu BaseMenu)
            : this(Name, null, PlotArea, new MenuStyleClass(), BaseMenu)
        {

        }
        public SubMenuPanel(string Name, GraphicsVALMETRA PlotArea, MenuStyleClass Style,MainMenu BaseMenu)
            : this(Name, null, PlotArea, Style, BaseMenu)
        {

        }
        
        /// <summary>
        /// Makes a new top-level panel that shares this panel's drawing surface, style object and
        /// owning menu; only these three are passed on.
        /// </summary>
        public SubMenuPanel CreateFromThis(string Name)
        {
            return new SubMenuPanel(Name, null, PlotArea, Style, BaseMenu);
        }
        #endregion

        #region Items
        /// <summary>
        /// Добавляет пункт в меню и возвращает ссылку на него
        /// </summary>
        public MenuItemClass AddItem(string Name)
        {
            // Inserts before the add entry while CanAdded is true, so with items A, B and the add
            // entry, a new C lands at index 2 and the add entry stays last. Otherwise the item is
            // appended.
            lock (this)
            {
                MenuItemClass item = new MenuItemClass(Name, this, PlotArea, Style);
                lock (Items.SyncRoot)
                {
                    if (!CanAdded)
                    {
                        Items.Add(item);
                    }
                    else
                    {
                        Items.Insert(Items.Count - 1, item);
                    }
                    
                }

                return item;
            }          
        }

        public void DelItem(int Index)
        {
            // Negative indexes are ignored, and so are indexes past the end. While CanAdded is
            // true the last index, which holds the add entry, is ignored as well; for example,
            // with three items plus the add entry, index 3 does nothing.
            if (Index < 0)
            {
                return;
            }
            lock (this)
            {
                if (Index < Items.Count)
                {
                    lock (Items.SyncRoot)
                    {
                        if (!CanAdded)
                        {
                            Items.RemoveAt(Index);
                        }
                        else if(Index < Items.Count - 1)
                        {
                            Items.RemoveAt(Index);
                        }
                    }
                }
            }
        }

        public void DelItem(MenuItemClass Item)
        {
            lock (this)
            {
                // The add entry is never removed this way; only the CanAdded setter removes it. An
                // item that is not in the list is ignored by ArrayList.Remove.
                if ((Item != ItemToAdd))
                {
                    lock (Items.SyncRoot)
                    {
                        Items.Remove(Item);
                    }
                    
                }
            }
        }

        public void SelectItemByName(string Iname)
        {
            lock (this)
            {
                // There is no break, so if several items share the name the last one wins. With no
                // match, SelectedIndex stays as it was.
                for (int i = 0; i < Items.Count; i++)
                {
                    if (((MenuItemClass)Items[i]).Name == Iname)
                    {
                        SelectedIndex = i;
                    }
                }
            }
        }

        public int IndexOf(MenuItemClass Item)
        {
            int tmp;
            lock (Items.SyncRoot)
            {
                // Gives -1 when the item is not in this panel.
                tmp = Items.IndexOf(Item);
            }
            return tmp;
        }

        public MenuItemClass GetItem(int Index)
        {
            // An empty list also resets SelectedIndex to -1. An index outside the list gives null
            // instead of throwing.
            if (Items.Count == 0)
            {
                SelectedIndex = -1;
                return null;
            }
            if (Index < 0)
            {
                return null;
            }
            lock (Items.SyncRoot)
            {
                if (Index < Items.Count)
                {
                    return (MenuItemClass)Items[Index];
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Отчищает коллекцию пунктов меню
        /// </summary>
        public void ClearItems()
        {
            lock (Items.SyncRoot)
            {
                // TrimToSize releases spare capacity. The add entry, if any, is put back so it
                // survives clearing. SelectedIndex is left alone here; the next read of
                // SelectedItem clamps it.
                Items.Clear();
                Items.TrimToSize();
                if ((ItemToAdd != null))
                {
                    Items.Add(ItemToAdd);
                }
            }
        }
        #endregion
        #region Redraw
        public void Redraw()
        {
            // The callback runs first, so any changes it makes to items or style are seen by the
            // layout below.
            if (BeforeRedraw != null)
            {
                BeforeRedraw(this);
            }
            lock (this)
            {

                try
                {
                    // The starting width comes from the caption: number of characters times the
                    // ceiling of the caption font size. A 5-letter name at 9.5 pt gives 5 * 10 =
                    // 50, so the panel is at least that wide even when all items are short.
                    int MaxWidth = Name.Length * (int)Math.Ceiling(Style.CaptionFont.Size);
                    int tmpwidth = 0;

                    int lItems = 0;

                    if (!ZeroBased)
                    {
                        lItems++;
                    }

                    lock (Items.SyncRoot)
                    {
                        //обрабатываем пункты
                        foreach (MenuItemClass Item in Items)
                        {
                            // Arrow markers from the previous paint are cleared first.
                            Item.CurType = ItemCurViewEnum.None;
                            // Hidden items get no number and do not advance the counter, so
                            // visible A, hidden B and visible C are numbered 1 and 2 when
                            // ZeroBased is false.
                            if (Item.Visible)
                            {
                                if (Numerical)
                                {
                                    Item.NumericalString = PrefixNumerical + lItems.ToString();
                                }
                                // The add entry is given a number string and still advances the
                                // counter, but it is drawn without its number.
                                if((CanAdded) && (Item == ItemToAdd))
                                {
                                    Item.Numerical = false;
                                }
                                else
                                {
                                    Item.Numerical = Numerical;
                                }
                                // ItemsWidth ends up as the larger of the caption estimate and the
                                // widest MinNeedWidth among visible items.
                                tmpwidth = Item.MinNeedWidth();
                                if (MaxWidth < tmpwidth)
                                {
                                    MaxWidth = tmpwidth;
                                }
                                lItems++;
                            }

                        }
                    }
                    //обрабатываем границы
                    ItemsWidth = MaxWidth;
                    // Total width adds the border and inner offset on both sides, plus the left
                    // inner offset and 10 px; for example, 80 + (2 + 1) * 2 + 4 + 10 = 100.
                    int rWidth = ItemsWidth + (Style.ItemsBrOffset + Style.BorderWidth) * 2 + Style.ItemsLeftBrOffset + 10;

                    //высчитываем/присваиваем высоту заголовка
                    if (CaptionVisible)
                    {
                        // Caption height is the caption font size plus 12, rounded down. Item
                        // height below is the item font size plus 10, rounded down.
                        CaptionHigh = (int)Math.Floor(Style.CaptionFont.Size + 12);
                    }
                    else
                    {
                        CaptionHigh = 0;
                    }
                    //высчитываем высоту пункта    
                    ItemsHigh = (int)Math.Floor(Style.ItemFont.Size + 10);

                    // Only visible items take vertical space. Height is the caption, plus border
                    // and inner offset at top and bottom, plus one row (item height plus
                    // ItemsOffset) per visible item; for example, 22 + (2 + 1) * 2 + (18 + 2) * 5
                    // = 128 for five items.
                    int LocItemsCount = 0;
                    lock (Items.SyncRoot)
                    {
                        foreach (MenuItemClass Item in Items)
                        {
                            if (Item.Visible)
                            {
                                LocItemsCount++;
                            }
                        }
                    }
                    //высчитываем высоту формы
                    int rHigth = CaptionHigh + (Style.ItemsBrOffset + Style.BorderWidth) * 2 + (ItemsHigh + Style.ItemsOffset) * LocItemsCount;

                    //высчитываем начальную позицию формы (левый верхний угол)
                    int rFormX = 0;
                    int rFormY = 0;

                    // A top-level panel keeps its own corner. Paging places a submenu just right
                    // of its parent item, overlapping it by 5 px and aligned with its top.
                    // Intersect places it 10 px right of and 1 px below the corner of the parent
                    // panel's ClientRect, and leaves it at 0,0 when there is no parent panel.
                    if (ParentItem == null)
                    {
                        rFormX = Rect.X;
                        rFormY = Rect.Y;
                    }
                    else
                    {
                        switch (Position)
                        {
                            case SubMenuPositionEnum.Paging:
                                rFormX = ParentItem.Rect.Right - 5;
                                rFormY = ParentItem.Rect.Y;
                                break;
                            case SubMenuPositionEnum.Intersect:
                                if(ParentItem.ParentPanel != null)
                                {
                                    rFormX = ParentItem.ParentPanel.ClientRect.X + 10;
                                    rFormY = ParentItem.ParentPanel.ClientRect.Y + 1;
                                }

                                break;
                        }
                    }

                    //Выделяем первый пункт, если его не выделили до этого
                    if ((SelectedIndex < 0) && (LocItemsCount > 0))
                    {
                        SelectedIndex = 0;
                    }
                    //найдём первый видимый активный пункт
                    int k = SelectedIndex;
                    // Walks backwards, wrapping from 0 to the last index, until an active visible
                    // item is selected. k stops the walk after a full cycle, so if no item
                    // qualifies the selection ends back where it started.
                    while ((!SelectedItem.Active) || (!SelectedItem.Visible))
                    {
                        if (SelectedIndex > 0)
                        {
                            SelectedIndex--;
                        }
                        else
                        {
                            SelectedIndex = ItemsCount - 1;
                        }
                        // если обошли все пункты, завершаем цикл
                        if (k == SelectedIndex)
                        {
                            break;
                        }
                    }

                    //если формы не помещается на экран, то прокручиваем
                    if (rHigth > MenuRect.Height)
                    {
                        Truncated = true;
                        rHigth = MenuRect.Height;

                        // Counts the whole rows that fit below the caption and borders, then
                        // rebuilds the height from those rows. For example, with height 100,
                        // caption 22, borders 6 and row 20: (100 - 22 - 6) / 20 = 3 rows, giving a
                        // panel height of 88.
                        ItemsTVisCount = (int)(Math.Floor((double)((rHigth - CaptionHigh - (Style.ItemsBrOffset + Style.BorderWidth) * 2) / (ItemsHigh + Style.ItemsOffset))));
                        rHigth = CaptionHigh + (Style.ItemsBrOffset + Style.BorderWidth) * 2 + (ItemsHigh + Style.ItemsOffset) * ItemsTVisCount;

                        //делаем выборку видимых пунктов
                        VisibleItems.Clear();
                        VisibleItems.TrimToSize();
                        lock (Items.SyncRoot)
                        {
                            foreach (MenuItemClass Item in Items)
                            {
                                if (Item.Visible)
                                {
                                    VisibleItems.Add(Item);
                                }
                            }
                        }

                        // The selection's position among visible items decides the page, while
                        // FirstItemIndex and LastItemIndex are stored as indexes into Items.
                        int SelIndexInVisCol = VisibleItems.IndexOf(SelectedItem);

                        // ti ends at the last visible index of the page holding the selection,
                        // counting pages of ItemsTVisCount from the top. The final page is clamped
                        // to the end and counted back, so it is filled back to ItemsTVisCount
                        // rows. For 7 visible items at 3 per page, selection 4 gives ti 5 and
                        // first 3; selection 6 gives ti 8, clamped to 6, and first 4.
                        int ti = ItemsTVisCount - 1;
                        while (SelIndexInVisCol > ti)
                        {
                            ti += ItemsTVisCount;
                            if (ti >= VisibleItems.Count)
                            {
                                ti = VisibleItems.Count - 1;
                                break;
                            }
                        }

                        LastItemIndex = IndexOf((MenuItemClass)VisibleItems[ti]);
                        FirstItemIndex = IndexOf((MenuItemClass)VisibleItems[ti - ItemsTVisCount + 1]);

                    }
                    else
                    {
                        Truncated = false;
                    }
                    //смещаем форму, чтобы она влезала на экран
                    if (rFormY + rHigth > MenuRect.Bottom)
                    {
                        // Shifts the panel up or left just enough to keep it inside MenuRect; the
                        // top and left edges are not checked.
                        rFormY = (MenuRect.Bottom) - rHigth;
                    }
                    if (rFormX + rWidth > MenuRect.Right)
                    {
                        rFormX = (MenuRect.Right) - rWidth;
                    }

                    //устанавливаем геометрию (при необходимости)
                    if ((Rect.Width != rWidth) || (Rect.Height != rHigth) || (Rect.X != rFormX) || (Rect.Y != rFormY) || (Truncated))
                    {
                        // The rectangle is reassigned when the geometry changed and on every paged
                        // pass; each assignment runs RecalcRects before the fills below.
                        Rect = new Rectangle(rFormX, rFormY, rWidth, rHigth);
                    }
                    //обозначем видимость
                    Visible = true;

                    //рисуем рамку
                    PlotArea.FillRectangle(Style.BorderColor, Rect);
                    //рисуем клиентскую область
                    PlotArea.FillRectangle(Style.BackColor, ClientRect);
                    //рисуем заголовок (при необходимости)
                    if (CaptionVisible)
                    {
                        PlotArea.FillRectangle(Style.CaptionColor, CaptionRect);
                        PlotArea.DrawString(Name, Style.CaptionFont, Style.CaptionFontColor, CaptionNameRect);
                    }
                    // For a paged panel, fuind and luind become the Items indexes of the first and
                    // last visible items; luind stays -1 when only one item is visible. An Up
                    // marker goes on the first shown row when visible items lie above the page,
                    // and a Down marker on the last shown row when some lie below.
                    if (Truncated)
                    {
                        int fuind = -1;
                        int luind = -1;
                        for (int i = 0; i < ItemsCount; i++)
                        {
                            MenuItemClass miC = this.GetItem(i);
                            if (miC.Visible)
                            {

                                if (fuind == -1)
                                {
                                    fuind = i;
                                }
                                else
                                {
                                    luind = i;
                                }
                            }
                        }
                        if (FirstItemIndex > fuind)
                        {
                            GetItem(FirstItemIndex).CurType = ItemCurViewEnum.Up;
                        }
                        if (LastItemIndex < luind)
                        {
                            GetItem(LastItemIndex).CurType = ItemCurViewEnum.Down;
                        }
                    }
                        //рисуем пункты (при необходимости с прокруткой)
                    int ind = 0;
                    lock (Items.SyncRoot)
                    {
                        foreach (MenuItemClass Item in Items)
                        {
                            // ind counts every item, hidden ones included, so it matches Items
                            // indexes. A paged panel draws only the rows from FirstItemIndex to
                            // LastItemIndex, and the row at SelectedIndex is drawn highlighted.
                            if ((!Truncated) || ((ind >= FirstItemIndex) && (ind <= LastItemIndex)))
                            {
                                if (ind == SelectedIndex)
                                {
                                    Item.Redraw(true);
                                }
                                else
                                {
                                    Item.Redraw(false);
                                }
                            }
                            ind++;
                        }
                    }
                }
                catch {
                    
                    }
                // Runs even when the drawing above threw. An unfocused panel repaints its selected
                // item's child panel after itself, so the chain down to the focused panel ends up
                // on top.
                if (!Focused)
                {
                    if (SelectedItem != null)
                    {
                        if (SelectedItem.NextPanel != null)
                        {
                            SelectedItem.NextPanel.Redraw();
                        }
                    }
                }
            }
        }
        #endregion

        #region MouseOper
        /// <summary>
        /// Returns true when this panel or one of its descendants took the click. An unfocused
        /// panel first offers the click to its child, since the child may overlap it; if the child
        /// declines, a click inside this panel focuses it.
        /// </summary>
        public bool OnMouseDown(object sender, MouseEventArgs e)
        {
            bool Handled = false;
            if (Rect.Contains(e.X, e.Y))
            {
                if (!Focused)
                {
                    if (SelectedItem != null)
                    {
                        if (SelectedItem.NextPanel != null)
                        {
                            Handled = SelectedItem.NextPanel.OnMouseDown(sender, e);
                        }
                    }
                    if (Handled)
                    {
                        return Handled;
                    }
                }
                Handled = true;
                int tmp = -1;
                // Hit-tests active visible items; on a paged panel only rows of the current page
                // count.
                foreach (MenuItemClass Item in Items)
                {
                    if (Item.Visible)
                    {
                        if (Item.Active)
                        {

                            if (Truncated)
                            {
                                if ((Items.IndexOf(Item) >= FirstItemIndex) && (Items.IndexOf(Item) <= LastItemIndex))
                                {
                                    if (Item.Rect.Contains(e.X, e.Y))
                                    {
                                        tmp = IndexOf(Item);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                if (Item.Rect.Contains(e.X, e.Y))
                                {
                                    tmp = IndexOf(Item);
                                    break;
                                }
                            }
                        }
                    }
                }
                // A click that only focuses the panel repaints the whole menu and may move the
                // selection, but never executes an item. A later click on the already selected
                // item does execute it.
                bool useTmp = true;
                if (!Focused)
                {
                    useTmp = false;
                    Focused = true;
                    BaseMenu.ReDraw();
                }
                if (tmp != -1)
                {
                    if (SelectedIndex != tmp)
                    {
                        SelectedItem.Redraw(false);
                        SelectedIndex = tmp;
                        if (Truncated)
                        {
                            // Clicking the first or last shown row repaints the whole panel, which
                            // recomputes the page from the new selection.
                            if ((SelectedIndex <= FirstItemIndex) || (SelectedIndex >= LastItemIndex))
                            {
                                this.Redraw();
                            }                        
                        }
                        SelectedItem.Redraw(true);
                    }
                    else if (useTmp)
                    {
                        SelectedItem.Execute();
                    }
                }
            }
            else
            {
                // Outside this panel, only an unfocused panel forwards the click to its child; a
                // focused one reports it as not handled.
                if (!Focused)
                {
                    if (SelectedItem != null)
                    {
                        if (SelectedItem.NextPanel != null)
                        {
                            Handled = SelectedItem.NextPanel.OnMouseDown(sender, e);
                        }
                    }
                }
            }
            return Handled;
        }
        #endregion

        /// <summary>
        /// Sets Focused before drawing, so the last step of Redraw does not repaint a child panel.
        /// </summary>
        public void Show()
        {
            Visible = true;
            Focused = true;
            Changed = false;
            Redraw();
        
        }
        

        #region OnKeyDown
        public void OnMenuKeyDown(KeyEventArgs e)
        {
            // Keys travel down the chain to a focused panel. An unfocused panel with no child
            // panel handles the key itself.
            if ((!Focused) && (SelectedItem != null) && (SelectedItem.NextPanel != null))
            {
                SelectedItem.NextPanel.OnMenuKeyDown(e);
            }
            else
            {
                if (e.KeyCode == Keys.Up)
                {
                    if (SelectedItem != null)
                    {
                        SelectedItem.Redraw(false);
                        // Up moves to the previous index, wrapping from 0 to the last, then keeps
                        // moving past inactive or hidden items; k ends the search after a full
                        // cycle. With 4 items where only index 1 is active, Up from 1 visits 0, 3
                        // and 2, then stops back on 1.
                        int k = SelectedIndex;
                        if (SelectedIndex > 0)
                        {
                            SelectedIndex--;
                        }
                        else
                        {
                            SelectedIndex = ItemsCount - 1;
                        }
                        while ((!SelectedItem.Active) ||(!SelectedItem.Visible))
                        {
                            if (SelectedIndex > 0)
                            {
                                SelectedIndex--;
                            }
                            else
                            {
                                SelectedIndex = ItemsCount - 1;
                            }
                            if (k == SelectedIndex)
                            {
                                break;
                            }
                        }
                        // On a paged panel, a selection that leaves the shown rows triggers a full
                        // Redraw to move the page; otherwise only the old and new rows are
                        // repainted.
                        if (Truncated)
                        {
                            if ((SelectedIndex < FirstItemIndex) || (SelectedIndex > LastItemIndex))
                            {
                                this.Redraw();
                            }
                        }

                        SelectedItem.Redraw(true);


                    }
                }
                else if (e.KeyCode == Keys.Down)
                {
                    if (SelectedItem != null)
                    {
                        SelectedItem.Redraw(false);
                        // Same walk as Up in the other direction, wrapping from the last index to
                        // 0.
                        int k = SelectedIndex;
                        if (SelectedIndex < ItemsCount - 1)
                        {
                            SelectedIndex++;
                        }
                        else
                        {
                            SelectedIndex = 0;
                        }
                        while ((!SelectedItem.Active) || (!SelectedItem.Visible))
                        {
                            if (SelectedIndex < ItemsCount - 1)
                            {
                                SelectedIndex++;
                            }
                            else
                            {
                                SelectedIndex = 0;
                            }
                            if (k == SelectedIndex)
                            {
                                break;
                            }
                        }

                        if (Truncated)
                        {

                            if ((SelectedIndex < FirstItemIndex) || (SelectedIndex > LastItemIndex))
                            {
                                this.Redraw();
                            }
                        }

                        SelectedItem.Redraw(true);
                    }
                }

                else if (e.KeyCode == Keys.Enter)
                {
                    if (SelectedItem != null)
                    {
                        SelectedItem.Execute();

                    }
                }
                else if (e.KeyCode == Keys.Right)
                {
                    if (SelectedItem != null)
                    {
                        // Right acts the same as Enter.
                        SelectedItem.Execute();
                    }
                }
                else if (e.KeyCode == Keys.Left)
                {
                    // Left closes a submenu by hiding it, which hands focus back to the parent
                    // panel, and then calls EscProcedure. A top-level panel only calls
                    // EscProcedure.
                    if (ParentItem != null)
                    {
                        Hide();
                        if (EscProcedure != null)
                        {
                           EscProcedure();
                        }
                    }
                    else
                    {
                        if (EscProcedure != null)
                        {
                            EscProcedure();
                        }
                    }

                }



            }
        }

        #endregion

        /// <summary>
        /// Moves focus to the parent panel, erases this panel with the base control's background,
        /// and asks the parent panel, and through it the ancestors, to repaint what the erased area
        /// uncovered. A panel without a parent panel is only marked hidden, not erased.
        /// </summary>
        public void Hide()
        {
            Focused = false;
            if (ParentItem != null)
            {
                if (ParentItem.ParentPanel != null)
                {
                    ParentItem.ParentPanel.Focused = true;
                    PlotArea.FillRectangle(BaseMenu.BaseControl.BackColor, Rect);
                    ParentItem.ParentPanel.RedrawIfIntersect(Rect);
                }
            }
            Visible = false;
        }

        /// <summary>
        /// Erases the panel area without changing Visible or Focused and without repainting
        /// anything underneath.
        /// </summary>
        public void FillHide()
        {
            PlotArea.FillRectangle(BaseMenu.BaseControl.BackColor, Rect);
        }
        /// <summary>
        /// перерисовывает прямоугольник, если он пересекается с прямоугольником RECT
        /// </summary>
        public void RedrawIfIntersect(Rectangle rect)
        {
            // If this panel's rectangle strictly contains rect on all four sides, repainting this
            // panel alone covers it, so ancestors are skipped. Otherwise ancestors get the request
            // first, and this panel then repaints if it overlaps, so it is drawn over them.
            if (
                    (Rect.Top < rect.Top) &&
                    (Rect.Left < rect.Left) &&
                    (Rect.Bottom > rect.Bottom) &&
                    (Rect.Right > rect.Right)
                )
            {
                Redraw();
                return;
            }
            if (ParentItem != null)
            {
                if (ParentItem.ParentPanel != null)
                {
                    ParentItem.ParentPanel.RedrawIfIntersect(rect);
                }
            }
            if (Rect.IntersectsWith(rect))
            {
                this.Redraw();
            }
        }
    }
}
