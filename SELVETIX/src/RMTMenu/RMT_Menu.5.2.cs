/*
 * Menu callbacks for the RMT menu that bind screen settings to menu items, save them, edit the
 * lists of screens, analog pens and discrete pens, and open the log views and channel emulation
 * switch. Before-redraw handlers run each time a settings panel is drawn and attach getter and
 * setter delegates to fixed item indices, so each item reads and writes the screen that is
 * currently selected. Execute handlers receive the chosen MenuItemClass and return true or false.
 * Exit handlers save settings only when the panel's Changed flag is set, and show a warning if
 * saving fails. Every handler finds its ScreenClass by climbing ParentItem/ParentPanel links to an
 * ItemObject, so the code depends on the panels keeping their nesting depth.
 */
namespace RMTMenu
{
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Diagnostics;
using OpenNETCF.Net;
using OpenNETCF.ComponentModel;
using OpenNETCF.WindowsCE.Forms;

using MenuVALMETRA;
using SELVETIX.Variables;
using RMT.Menu.VirtualKeyboard;
using RMT.Menu.RS;
using RMTStatisticsObject;

// Класс реализует меню РМТ по типу "Каёмка" - меню и экранное меню совмещены
public partial class RMT_Menu
{
    /// <summary>
    /// Binds the graph settings panel to the Graphic of the screen two levels up (panel → parent
    /// item → its panel → that panel's parent item). Items with a list of choices get a
    /// Menu_SetListVal_Handler plus an ItemObjectCollection of options. Items 6 and 7 get a
    /// keyboard Set_Val_Handler and no collection. Colour items 3, 8 and 16 get only a GetValColor
    /// getter, because their value is set by the colour Execute handlers below. Indices 1, 4 and 9
    /// are not bound here. If that ItemObject is not a ScreenClass, the `as` yields null and the
    /// first dereference throws.
    /// </summary>
    void BeforeRedrawGraphikPanel(SubMenuPanel panel)
    {
    panel.GetItem(0).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_Visible;
    panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_Visible);
    panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;
    panel.GetItem(2).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_PaperSpeed;
    panel.GetItem(2).ItemObject = new Menu_SetListVal_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_PaperSpeed);
    panel.GetItem(2).ItemObjectCollection = Constants_Enums.PaperSpeed;
        // Цвет бумаги
    panel.GetItem(3).GetValColor = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getcol_PaperColor;
    panel.GetItem(5).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_GridEnable;
    panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_GridEnable);
    panel.GetItem(5).ItemObjectCollection = Constants_Enums.YesNo;
    panel.GetItem(6).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_GridStep;
    panel.GetItem(6).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_GridStep);
    panel.GetItem(7).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_ShkalaNumElements;
    panel.GetItem(7).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_ShkalaNumElements);
        // Цвет сетки
    panel.GetItem(8).GetValColor = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getcol_GridColor;
    panel.GetItem(10).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_Scale;
    panel.GetItem(10).ItemObject = new Menu_SetListVal_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_Scale);
    panel.GetItem(10).ItemObjectCollection = Constants_Enums.GraphicScale;
    panel.GetItem(11).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_UstEnable;
    panel.GetItem(11).ItemObject = new Menu_SetListVal_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_UstEnable);
    panel.GetItem(11).ItemObjectCollection = Constants_Enums.YesNo;
    panel.GetItem(12).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_PerfEnable;
    panel.GetItem(12).ItemObject = new Menu_SetListVal_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_PerfEnable);
    panel.GetItem(12).ItemObjectCollection = Constants_Enums.YesNo;
    panel.GetItem(13).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_PenEnable;
    panel.GetItem(13).ItemObject = new Menu_SetListVal_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_PenEnable);
    panel.GetItem(13).ItemObjectCollection = Constants_Enums.YesNo;
    panel.GetItem(14).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_TimeEnable;
    panel.GetItem(14).ItemObject = new Menu_SetListVal_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_TimeEnable);
    panel.GetItem(14).ItemObjectCollection = Constants_Enums.YesNo;
    panel.GetItem(15).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_DateEnable;
    panel.GetItem(15).ItemObject = new Menu_SetListVal_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_DateEnable);
    panel.GetItem(15).ItemObjectCollection = Constants_Enums.YesNo;
        // Цвет легенды
    panel.GetItem(16).GetValColor = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getcol_FontColor;
    panel.GetItem(17).GetValStr = 
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Getstr_DiskrEnable;
    panel.GetItem(17).ItemObject = new Menu_SetListVal_Handler(
        ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_DiskrEnable);
    panel.GetItem(17).ItemObjectCollection = Constants_Enums.YesNo;
    }
    /// <summary>
    /// Runs when the graph panel closes. Nothing is saved unless a value on GraphikPropertiesPanel
    /// was changed.
    /// </summary>
    void OnExitGraphikPanel()
    {
    if (GraphikPropertiesPanel.Changed)
    {        
        // The screen comes from the item that opened ScreenPropertiesPanel, which is the same
        // screen the graph panel was bound to through its parent chain.
        ScreenClass.GraphicClass td = (ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass).Graphic;
        if (td.SaveSettings() == false)     // Для экрана
        {
            // A failed save shows a warning box. The screen panel is then repainted only where the
            // box overlapped it, so the box leaves no trace.
            Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
            ScreenPropertiesPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
        }
    }
    }
    /// <summary>
    /// Handles a pick in the colour list opened from the graph panel. That list sits one panel
    /// deeper than the graph panel, so the screen is found three parent levels up.
    /// </summary>
    bool ExecutePaperColor(MenuVALMETRA.MenuItemClass item) 
    {
    // The selected index is cast to byte before the range check. For example, -1 becomes 255 and
    // is rejected by the check unless ColorList has more than 255 entries.
    byte Ind = (byte)item.ParentPanel.SelectedIndex;
    // With index 2 and a ColorList longer than two, Set_PaperColor(2) is called. An index at or
    // past the list length changes nothing, but the list still closes and true is returned.
    if (Ind < Constants_Enums.ColorList.Length)
        ((item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_PaperColor(Ind);
    item.ParentPanel.Hide();
    return true;
    }
    /// <summary>
    /// Same pattern as ExecutePaperColor, but stores the chosen colour index as the graph grid
    /// colour.
    /// </summary>
    bool ExecuteGridColor(MenuVALMETRA.MenuItemClass item) 
    {
    byte Ind = (byte)item.ParentPanel.SelectedIndex;
    if (Ind < Constants_Enums.ColorList.Length)
        ((item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_GridColor(Ind);
    item.ParentPanel.Hide();
    return true;
    }
    /// <summary>
    /// Same pattern as ExecutePaperColor, but stores the chosen colour index as the graph legend
    /// (font) colour, which item 16 of the graph panel displays.
    /// </summary>
    bool ExecuteGrFontColor(MenuVALMETRA.MenuItemClass item) 
    {
    byte Ind = (byte)item.ParentPanel.SelectedIndex;
    if (Ind < Constants_Enums.ColorList.Length)
        ((item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic).Set_FontColor(Ind);
    item.ParentPanel.Hide();
    return true;
    }

    /// <summary>
    /// Binds the histogram settings panel to the screen's Gistogram, found two levels up as for the
    /// graph panel. Item 0 is a visibility on/off choice, item 2 shows the background colour, item
    /// 3 is edited with the keyboard, and items 5 and 6 pick from a scale list and a yes/no list.
    /// Indices 1 and 4 are not bound here.
    /// </summary>
    void BeforeRedrawGistogrammPanel(SubMenuPanel panel)
    {
    panel.GetItem(0).GetValStr = ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram 
      as ScreenClass.GistogramClass).Getstr_Visible;
    panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler(((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram 
      as ScreenClass.GistogramClass).Set_Visible);
    panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;
        // Цвет бумаги
    panel.GetItem(2).GetValColor = ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram 
      as ScreenClass.GistogramClass).Getcol_PaperColor;
    panel.GetItem(3).GetValStr = ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram 
      as ScreenClass.GistogramClass).Getstr_ShkalaNumElements;
    panel.GetItem(3).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram 
      as ScreenClass.GistogramClass).Set_ShkalaNumElements);
    panel.GetItem(5).GetValStr = ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram 
      as ScreenClass.GistogramClass).Getstr_Scale;
    panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler(((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram 
      as ScreenClass.GistogramClass).Set_Scale);
    panel.GetItem(5).ItemObjectCollection = Constants_Enums.GraphicScale;
    panel.GetItem(6).GetValStr = ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram 
      as ScreenClass.GistogramClass).Getstr_ShowTableRamka;
    panel.GetItem(6).ItemObject = new Menu_SetListVal_Handler(((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram 
      as ScreenClass.GistogramClass).Set_ShowTableRamka);
    panel.GetItem(6).ItemObjectCollection = Constants_Enums.YesNo;
    }
    /// <summary>
    /// Saves the histogram settings on exit, only if GistPropertiesPanel reports a change. On
    /// failure it shows the warning and repaints the area under the message.
    /// </summary>
    void OnExitGistPanel()
    {
    if (GistPropertiesPanel.Changed)
    {        
      ScreenClass.GistogramClass td = (ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass).Gistogram;
      if (td.SaveSettings() == false)     // Для экрана
      {
        Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
        ScreenPropertiesPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
      }
    }
    }
    /// <summary>
    /// Colour-list handler for the histogram background. It applies the same byte cast and
    /// ColorList bound as the graph colour handlers, reaches the screen three levels up and always
    /// hides the list.
    /// </summary>
    bool ExecuteBackColor(MenuVALMETRA.MenuItemClass item)
    {
    byte Ind = (byte)item.ParentPanel.SelectedIndex;
    if (Ind < Constants_Enums.ColorList.Length)
        ((item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram
          as ScreenClass.GistogramClass).Set_PaperColor(Ind);
    item.ParentPanel.Hide();
    return true;
    }

    /// <summary>
    /// Binds the table settings panel to the screen's Table. Item 0 is visibility, item 2 shows the
    /// background colour, and items 3 and 4 are yes/no switches for the max/min and HiLo values.
    /// Only items 0, 2, 3 and 4 are bound.
    /// </summary>
    void BeforeRedrawTablePanel(SubMenuPanel panel)
    {
    panel.GetItem(0).GetValStr = ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table 
      as ScreenClass.TableClass).Getstr_Visible;
    panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler(((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table 
      as ScreenClass.TableClass).Set_Visible);
    panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;
        // Цвет бумаги
    panel.GetItem(2).GetValColor = ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table 
      as ScreenClass.TableClass).Getcol_PaperColor;
    panel.GetItem(3).GetValStr = ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table 
      as ScreenClass.TableClass).Getstr_MaxMinEnable;
    panel.GetItem(3).ItemObject = new Menu_SetListVal_Handler(((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table 
      as ScreenClass.TableClass).Set_MaxMinEnable);
    panel.GetItem(3).ItemObjectCollection = Constants_Enums.YesNo;
    panel.GetItem(4).GetValStr = ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table 
      as ScreenClass.TableClass).Getstr_HiLoEnable;
    panel.GetItem(4).ItemObject = new Menu_SetListVal_Handler(((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table 
      as ScreenClass.TableClass).Set_HiLoEnable);
    panel.GetItem(4).ItemObjectCollection = Constants_Enums.YesNo;
    }
    /// <summary>
    /// Saves the table settings on exit when TablePropertiesPanel.Changed is set. It reports a
    /// failed save the same way as the graph and histogram exit handlers.
    /// </summary>
    void OnExitTablePanel()
    {
    if (TablePropertiesPanel.Changed)
    {        
      ScreenClass.TableClass td = (ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass).Table;
      if (td.SaveSettings() == false)     // Для экрана
      {
        Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
        ScreenPropertiesPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
      }
    }
    }
    /// <summary>
    /// Colour-list handler for the table background, with the same index check and parent depth as
    /// ExecuteBackColor.
    /// </summary>
    bool ExecuteBackTColor(MenuVALMETRA.MenuItemClass item)
    {
    byte Ind = (byte)item.ParentPanel.SelectedIndex;
    if (Ind < Constants_Enums.ColorList.Length)
        ((item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table
          as ScreenClass.TableClass).Set_PaperColor(Ind);
    item.ParentPanel.Hide();
    return true;
    }

    /// <summary>
    /// Adds a screen only while Device.Screen holds fewer than Device.MaxScreenCount entries.
    /// </summary>
    bool  AddScreen(MenuVALMETRA.MenuItemClass item)
    {
    if (Device.Screen.Count < Device.MaxScreenCount)
    {
        // The new screen starts with an empty name. Its settings are saved straight away, so it
        // exists in storage before the user edits it.
        ScreenClass nsc = Device.AddScreen("");
        nsc.SaveSettings(false);
        item.ParentPanel.Redraw();
        return true;
    }
    // At the limit, a warning is shown and false is returned, so no screen is created.
    Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
    item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
    return false;
    }      
    /// <summary>
    /// Deletes the screen bound to this item after the user confirms.
    /// </summary>
    bool DelScreen(MenuVALMETRA.MenuItemClass item) 
    { 
    // The dialog is evaluated first, so it is shown even when the list is empty. The Count check
    // then keeps RemoveAt from running on an empty list.
    if (Message.ShowDialog(Constants_Enums.DelScreenStrText, Constants_Enums.DelScreenStrCaption, 0) ==
        DialogResult.Yes && Device.Screen.Count > 0)
       {
        (item.ItemObject as ScreenClass).DeleteSettings();
        // The list entry is removed by the selected index of the screen list panel two levels up.
        // That index must still point at the same screen whose settings were just deleted.
        Device.Screen.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
        // The screen list panel is closed with FillHide and the screen's own panel with Hide. The
        // list is rebuilt from Device.Screen the next time it is drawn.
        item.ParentPanel.ParentItem.ParentPanel.FillHide();
        item.ParentPanel.Hide();
        return true;
       }
    else
       {
        // On a No answer, only the area covered by the dialog is repainted.
        item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
        return false;
       }
    }
    /// <summary>
    /// Runs when a screen is chosen in the list, before ScreenPropertiesPanel is shown. It points
    /// the panel's items at that screen.
    /// </summary>
    bool ExecuteScreen(MenuVALMETRA.MenuItemClass item)  // Вызов свойств экрана
    {
    this.ScreenPropertiesPanel.GetItem(0).GetValStr =          // Название экрана
      (item.ItemObject as ScreenClass).Get_Name;
    this.ScreenPropertiesPanel.GetItem(0).ItemObject = 
      new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as ScreenClass).Set_Name);
    this.ScreenPropertiesPanel.GetItem(1).GetValStr =          // Локализация экрана
      (item.ItemObject as ScreenClass).Getstr_Align;
    this.ScreenPropertiesPanel.GetItem(1).ItemObject = 
      new Menu_SetListVal_Handler((item.ItemObject as ScreenClass).Set_Align);
    this.ScreenPropertiesPanel.GetItem(1).ItemObjectCollection = Constants_Enums.ScreenAlign;
    // Items 6 to 8 get only display getters. Their own panels are rebound by the before-redraw
    // handlers when they open.
    this.ScreenPropertiesPanel.GetItem(6).GetValStr =            // Свойства графика
      (item.ItemObject as ScreenClass).Getstr_Graphic;
    this.ScreenPropertiesPanel.GetItem(7).GetValStr =            // Свойства гистограммы
      (item.ItemObject as ScreenClass).Getstr_Gistogram;
    this.ScreenPropertiesPanel.GetItem(8).GetValStr =            // Свойства таблицы
      (item.ItemObject as ScreenClass).Getstr_Table;
    // Item 9 carries the screen object itself, not a delegate.
    this.ScreenPropertiesPanel.GetItem(9).ItemObject =           // Список аналоговых данных
     item.ItemObject;

     return true;
    }
    /// <summary>
    /// Opens the add-pen form for the screen being edited, up to Scr.MaxPenCount pens.
    /// </summary>
    bool AddAnalData(MenuVALMETRA.MenuItemClass item)
    {
      ScreenClass Scr = (ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass);
      if (Scr.Pen.Count < Scr.MaxPenCount)
      {
        // The form is placed 5 pixels inside the right edge of the pressed item and level with its
        // top.
        AddDiskrForm.Location = new Point(item.Rect.Right-5, item.Rect.Y); 
        // Scr.AddPen is passed as the callback. The first flag is false here, while AddDiskrData
        // passes true, which separates analog from discrete selection in the same form.
        AddDiskrForm.ShowDialog(Scr.AddPen, false, false);
        // Only the area the form covered is repainted. True is returned after the form closes,
        // whatever the user did in it.
        item.ParentPanel.RedrawIfIntersect(new Rectangle(AddDiskrForm.Location.X, AddDiskrForm.Location.Y, AddDiskrForm.Size.Width, AddDiskrForm.Size.Height));
        return true;
      }
      Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
      item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
      return false;
    }
    /// <summary>
    /// Removes the selected analog pen after confirmation. The index comes from the list panel that
    /// holds this item.
    /// </summary>
    bool DelAnalData(MenuVALMETRA.MenuItemClass item)
    {
      try
      {
        if (Message.ShowDialog(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, 0) == DialogResult.Yes)
        {
            ScreenClass Scr = (ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass);
            Scr.RemovePenAt(item.ParentPanel.SelectedIndex);
            item.ParentPanel.FillHide();
        }
        // The area under the dialog is repainted for both Yes and No, so a No answer also returns
        // true.
        item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
        return true;
      }
      catch{}
        return false;
    }
    /// <summary>
    /// Discrete counterpart of AddAnalData, limited by Scr.MaxDPenCount. After the form closes the
    /// whole panel is redrawn instead of just the form's area.
    /// </summary>
    bool AddDiskrData(MenuVALMETRA.MenuItemClass item)
    {
      ScreenClass Scr = (ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass);
      if (Scr.DPen.Count < Scr.MaxDPenCount)
      {
        AddDiskrForm.Location = new Point(item.Rect.Right-5, item.Rect.Y); 
        AddDiskrForm.ShowDialog(Scr.AddDPen, true, false);
        item.ParentPanel.Redraw();
        return true;
      }
      Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
      item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
      return false;
    }
    /// <summary>
    /// Discrete counterpart of DelAnalData. It removes from DPen by the list's selected index, and
    /// returns false only when an exception is caught.
    /// </summary>
    bool DelDiskrData(MenuVALMETRA.MenuItemClass item)
    {
      try
      {
        if (Message.ShowDialog(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, 0) == DialogResult.Yes)
        {
            ScreenClass Scr = (ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass);
            Scr.RemoveDPenAt(item.ParentPanel.SelectedIndex);
            item.ParentPanel.FillHide();
        }
        item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
        return true;
      }
      catch{}
        return false;
    }

    /// <summary>
    /// Rebuilds the screen list on every draw. CanAdded is set to true each time.
    /// </summary>
    void BeforeRedrawScreenListPanel(SubMenuPanel panel) // Построение меню списка экранов
    {
      panel.CanAdded = true;
      // The loop stops at ItemsCount-1, so the last item keeps its visibility and object. For
      // example, with 5 items, items 0 to 3 are reset and item 4 is left as it is.
      for (int i = 0; i < panel.ItemsCount-1; i++)  // Сделать все элементы невидимыми
      {
        panel.GetItem(i).Visible = false;
        panel.GetItem(i).ItemObject = null;
      }
      MenuItemClass mi;                          // Создадим пункты меню для списка экранов
      // Device.Screen is locked while it is read, so that other code locking the same SyncRoot
      // cannot change it during the loop.
      lock (Device.Screen.SyncRoot)
      {
        if (Device.Screen.Count > 0)
        {
          int j = 0;
          foreach(ScreenClass s in Device.Screen) 
          {
            mi = panel.GetItem(j);
            // A null item ends the loop, so screens beyond the available items are not listed.
            if (mi == null) break;
            mi.Name = s.Name;
            // Each visible entry opens ScreenPropertiesPanel and carries its ScreenClass in
            // ItemObject. The exit and add/delete handlers read the screen back from there.
            mi.NextPanel = ScreenPropertiesPanel;
            mi.ItemObject = s;
            mi.Visible = true;
            j++;
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds the analog pen list for the screen selected in ScreenListPanel. The hide, lock and
    /// fill pattern matches the screen list. Each entry stores its PenClass, and entries that get
    /// no pen stay hidden.
    /// </summary>
    void BeforeRedrawAnalDataListPanel(SubMenuPanel panel) // Построение меню  Аналоговые данные
    {
      try
      {
        ScreenClass scr = ((ScreenClass)ScreenListPanel.SelectedItem.ItemObject);
        for (int i = 0; i < panel.ItemsCount-1; i++)  // Сделать все элементы невидимыми
        {
          panel.GetItem(i).Visible = false;
          panel.GetItem(i).ItemObject = null;
        }
        MenuItemClass mi;                          // Создадим пункты меню для списка данных
        int j = 0;
        lock (scr.Pen.SyncRoot)
        {
          foreach(PenClass s in scr.Pen) 
          {
            mi = panel.GetItem(j);
            if (mi == null) break;
            mi.Name = s.Name;
            mi.ItemObject = s;
            if (s != null) mi.Visible = true;
            j++;
          }
        }
      }
      catch{}
    }
    /// <summary>
    /// Discrete counterpart of the analog list builder. It fills entries from scr.DPen under that
    /// collection's lock.
    /// </summary>
    void BeforeRedrawDiskrDataListPanel(SubMenuPanel panel) // Построение меню  Дискретные данные
    {
      try
      {
        ScreenClass scr = ((ScreenClass)ScreenListPanel.SelectedItem.ItemObject);
        for (int i = 0; i < panel.ItemsCount-1; i++)  // Сделать все элементы невидимыми
        {
          panel.GetItem(i).Visible = false;
          panel.GetItem(i).ItemObject = null;
        }
        MenuItemClass mi;                          // Создадим пункты меню для списка данных
        int j = 0;
        lock (scr.DPen.SyncRoot)
        {
          foreach(DPenClass s in scr.DPen) 
          {
            mi = panel.GetItem(j);
            if (mi == null) break;
            mi.Name = s.Name;
            mi.ItemObject = s;
            if (s != null) mi.Visible = true;
            j++;
          }
        }
      }
      catch{}
    }
    
    /// <summary>
    /// Hides the error list and its label when the log menu closes, undoing what ExecuteVIPLogs
    /// shows.
    /// </summary>
    void OnCloseLogMenu()
    {
    SELVETIX.MainForm.MForm.ErrList.Visible = false;
    SELVETIX.MainForm.MForm.ErrListLabel.Visible = false;
    }

    /// <summary>
    /// Shows the error log below the status bar. The top edge sits one pixel under the bar and the
    /// bottom stays at 601 for any bar height. For example, a 40-pixel bar gives location (1, 41)
    /// and size 798×560.
    /// </summary>
    bool ExecuteErrLog(MenuVALMETRA.MenuItemClass item) 
    {
    try
    {
    SELVETIX.MainForm.MForm.ErrorLog.Location = new Point(1, SELVETIX.MainForm.MForm.StatusBar.Height + 1);
    SELVETIX.MainForm.MForm.ErrorLog.Size = new Size(798, 600 - SELVETIX.MainForm.MForm.StatusBar.Height);
    SELVETIX.MainForm.MForm.ErrorLog.BringToFront();
    SELVETIX.MainForm.MForm.ModeNameLbl.Text = "Журнал ошибок";
    SELVETIX.MainForm.MForm.ErrorLog.Visible = true ;
    // From here on, menu key presses go to OnErrorLogKeyDown until that handler is replaced.
    SELVETIX.MainForm.MForm.OnValmetraMenuKeyPressed = SELVETIX.MainForm.MForm.OnErrorLogKeyDown;
    }
    catch
    {return false;}
    // False is returned only if one of the form calls above throws.
    return true;
    }
    /// <summary>
    /// Same layout and key routing as ExecuteErrLog, applied to the event log with
    /// OnEventLogKeyDown.
    /// </summary>
    bool ExecuteEvntLog(MenuVALMETRA.MenuItemClass item)
    {
    try
    {
    SELVETIX.MainForm.MForm.EventLog.Location = new Point(1, SELVETIX.MainForm.MForm.StatusBar.Height + 1);
    SELVETIX.MainForm.MForm.EventLog.Size = new Size(798, 600 - SELVETIX.MainForm.MForm.StatusBar.Height);
    SELVETIX.MainForm.MForm.EventLog.BringToFront();
    SELVETIX.MainForm.MForm.ModeNameLbl.Text = "Журнал событий";
    SELVETIX.MainForm.MForm.EventLog.Visible = true;
    SELVETIX.MainForm.MForm.OnValmetraMenuKeyPressed = SELVETIX.MainForm.MForm.OnEventLogKeyDown;
    }
    catch
    {return false;}
    return true;
    }
    /// <summary>
    /// Shows the error list and its label, repainting each at once, then opens VIP next to the
    /// pressed item. OnCloseLogMenu hides the list and label again.
    /// </summary>
    bool ExecuteVIPLogs(MenuVALMETRA.MenuItemClass item) 
    {
    try
    {
    SELVETIX.MainForm.MForm.ErrList.Visible = true;
    SELVETIX.MainForm.MForm.ErrList.Refresh();
    SELVETIX.MainForm.MForm.ErrListLabel.Visible = true;
    SELVETIX.MainForm.MForm.ErrListLabel.Refresh();
    VIP.Location = new Point(item.Rect.Right-5, item.Rect.Y); 
    VIP.Show();
    }
    catch
    { return false; }
    return true;
    }

    /// <summary>
    /// Maps the emulation flag to display text: OnOff[1] when it is set, OnOff[0] otherwise.
    /// </summary>
    string Get_ChEmulStrVal()
    {
    if (Device.ChanValEmul == true)
      return  Constants_Enums.OnOff[1];
    else
      return Constants_Enums.OnOff[0];
    }
    /// <summary>
    /// Binds the first item of the tests submenu to the emulation text before that submenu opens.
    /// It returns false when the item has no next panel.
    /// </summary>
    bool ExecuteTests(MenuVALMETRA.MenuItemClass item)
    {
    if (item.NextPanel != null)
    {
        item.NextPanel.GetItem(0).GetValStr = Get_ChEmulStrVal;
        return true;
    }
    return false;
    }
    /// <summary>
    /// Inverts the channel emulation flag and makes EmulPnl's visibility follow the flag's value
    /// read from MForm.Device.
    /// </summary>
    bool ExecuteChEmul(MenuVALMETRA.MenuItemClass item) 
    {
    try
    {
      Device.ChanValEmul = !SELVETIX.MainForm.MForm.Device.ChanValEmul;
      SELVETIX.MainForm.MForm.EmulPnl.Visible = SELVETIX.MainForm.MForm.Device.ChanValEmul;
      // The redraw refreshes the menu, and the tests item reads its On/Off text through
      // Get_ChEmulStrVal.
      item.ParentPanel.Redraw();
    }
    catch{ return false; }
    return true;
    }
}
}
