/*
 * Event handlers for a paged on-screen menu: they gate items by the logged-in user's rights, fill
 * list panels from users, screens and peripheral channels, and open editor dialogs next to the
 * chosen item. The list panels are filled in the order of the underlying collection, so an item's
 * position or the panel's SelectedIndex serves as the index back into that collection when the
 * user picks or deletes an entry. The relay, current-output and input-channel handlers share one
 * flow: a list handler stores each channel in its item's ItemObject, an execute handler binds the
 * properties panel's getters and setters to that channel, and the exit handler saves the settings
 * if the panel reports a change. Dialogs are modal, so after each one returns, only the area it
 * covered is redrawn where possible.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using MenuVALMETRA;
using SELVETIX;
using SELVETIX.Variables;
using Menu;
using Menu.VirtualKeyboard;

namespace RMTMenu
{
  public partial class RMT_Menu
  {
    /// <summary>
    /// Root of the menu tree; its BaseNode is hidden when the menu is left and redrawn in full
    /// after the report warning.
    /// </summary>
    public MenuVALMETRA.MainMenu menu;  //Главное мею
    /// <summary>
    /// Shared modal message box. Some calls move it to (228, 240) first; the others show it at
    /// whatever location it last had, and the redraw-after-dialog rectangles are taken from that
    /// location.
    /// </summary>
    public SELVETIX.MessageForm Message;
    
    //--------------------------------------------------//
    //-----------ОБРАБОТЧИКИ--------------------------//
    //--------------------------------------------------//
    //-->------/ОБРАБОТЧИКИ ГЛАВНОГО МЕНЮ/------<--//
    private void BeforeRedrawMainPanel(SubMenuPanel panel)
    {
      // With no user logged in, the else branch disables items 2 to 5 and hides item 6, so only
      // items 0 and 1 stay usable until a password is accepted in SetPassword.
      if (AccessC.CurrentUser != null)
      {
        if (AccessC.CurrentUser.AccessGrantedFor(AccessModeEnum.ModifyDeviceData))
          panel.GetItem(2).Active = true;
        else
          panel.GetItem(2).Active = false;
        // Item 3 needs no specific right, only a logged-in user.
        panel.GetItem(3).Active = true;
        if (AccessC.CurrentUser.AccessGrantedFor(AccessModeEnum.ReadArchive))
          panel.GetItem(4).Active = true;
        else
          panel.GetItem(4).Active = false;
        if (AccessC.CurrentUser.AccessGrantedFor(AccessModeEnum.ReadReports))
          panel.GetItem(5).Active = true;
        else
          panel.GetItem(5).Active = false;
        // Item 2 of the submenu under item 4 is shown only to supervised users; the logged-out
        // branch below leaves it as it was.
        if (AccessC.CurrentUser.Supervizored)
          panel.GetItem(4).NextPanel.GetItem(2).Visible = true;
        else
          panel.GetItem(4).NextPanel.GetItem(2).Visible = false;
        if (AccessC.CurrentUser.AccessGrantedFor(AccessModeEnum.Supercaliphragilisticexpialidocious))
          panel.GetItem(6).Visible = true;
        else
          panel.GetItem(6).Visible = false;
      }
      else
      {
        panel.GetItem(2).Active = false;
        panel.GetItem(3).Active = false;
        panel.GetItem(4).Active = false;
        panel.GetItem(5).Active = false;
        panel.GetItem(6).Visible = false;
      }
     
    }
    //--Выход из меню
    private void BeforeEscapeFrom()
    {
      // With no selected screen the menu stays open and only a warning is shown, because there is
      // nothing to return to.
      if (Device.SelectedScreen() == null)
      {
        Message.Location = new Point(228, 240);
        Message.ShowDialog(SELVETIX.Variables.Constants_Enums.WarningCaption , SELVETIX.Variables.Constants_Enums.NoOneScreenText, 1, null);
      }
      else 
      {
        menu.BaseNode.FillHide();
        // When the screen data type is 0 or the selected screen's graphic is not visible, leaving
        // the menu also logs the user out (CurrentUserID -1) and turns menu mode off. Otherwise
        // the archive search window opens instead and takes over the menu keys.
        if ((Device.TypeOfScreenData == 0) || (Device.SelectedScreen().Graphic.Visible == 0))
        {
          Device.KeyWasPressed();
          Device.ShowScreen();
          AccessC.CurrentUserID = -1;
          SELVETIX.MainForm.MForm.MenuMode = false;
        }
        else
        {
          ArhivFindWindow.Show(true);
          SELVETIX.MainForm.MForm.OnValmetraMenuKeyPressed = new OnKeyPressed(ArhivFindWindow.OnMenuKeyDown);
        }
      }
    }
    //-->-----/ПАРАМЕТРЫ (Установка значения Text_Param)/-------<--//
    private bool ExecuteDevicePar(MenuItemClass item)
    {
      // Returns false only when something throws. An item lacking ItemObject or GetValStr does
      // nothing and still returns true.
      try
      {
        if  ((item.ItemObject != null) && (item.GetValStr != null))
        {
          // Each editor dialog in this class is placed 5 pixels inside the item's right edge at
          // the item's top, so it appears beside the row being edited.
          Keyboard.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
          // The keyboard receives the current value as text, the item's type and its Min/Max
          // range. ItemObject is the setter it calls with the entered value. ExecuteRelay,
          // ExecutePVI and similar code store that setter.
          Keyboard.ShowDialog(
            item.Name,
            item.GetValStr(),
            item.ItemType,
            item.MinVal,
            item.MaxVal,
            item.ItemObject as VirtualKeyboardFullForm.Set_Val_Handler);

          // After the modal keyboard closes, only the panel part it covered is repainted.
          item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Keyboard.Location.X, Keyboard.Location.Y, Keyboard.Size.Width, Keyboard.Size.Height));
        }
      }
      catch
      {
        return false;
      }

      return true;
    }


    //--- Списки  

    //-->-----/ИНИЦИАЛИЗАЦИЯ (Списки)/-------<--//
    private bool ExecuteListPar(MenuItemClass item)
    {
      // Opens a choice list for an item whose ItemObject is a Menu_SetListVal_Handler and whose
      // ItemObjectCollection holds the option strings. For example, ExecuteRelay binds item 2 to
      // Set_Major with MajorType, so picking the k-th option calls Set_Major((byte)k) through
      // ExecuteListPunkt.
      try
      {
        if (item.ItemObject != null)
        {
          if (item.GetValStr != null)
          {
            // The list panel is built once, on the first call. Later calls reuse it, so options
            // added to the collection afterwards will not appear.
            if (item.NextPanel == null)
            {
              ListPanel = item.CreateNextPanel(item.Name);
              ListPanel.Position = SubMenuPositionEnum.Paging;
              // Without a collection the method returns false, after the panel has already been
              // created.
              if(item.ItemObjectCollection != null)
              foreach (String s in item.ItemObjectCollection)
              {
                MenuItemClass it = ListPanel.AddItem(s);
                it.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPunkt);

              }
              else return false;
            }

            // Highlights the option whose text equals the current value, so the list opens on the
            // present setting.
            item.NextPanel.SelectItemByName(item.GetValStr());
          }
          else return false;
        }
      }
      catch
      {
        return false;
      }

      return true;
    }

    //-->-----/ВЫБОР (Элемент списка)/-------<--//
    private bool ExecuteListPunkt(MenuItemClass item)
    {
      // The chosen row's position is the value passed back. This relies on the list being built in
      // collection order in ExecuteListPar. The index is narrowed to a byte.
      Menu_SetListVal_Handler h = item.ParentPanel.ParentItem.ItemObject as Menu_SetListVal_Handler;

      if (h != null)
        h((Byte)item.ParentPanel.SelectedIndex);

      item.ParentPanel.Hide();

      return true;
    }

    
    //--------- ВРЕМЯ

    //-->-----/ИНИЦИАЛИЗАЦИЯ (Время)/-------<--//
    private bool ExecuteTimePar(MenuItemClass item)
    {
      try
      {
        // ItemObject1 supplies the current time (getter) and ItemObject receives the new one
        // (setter). Both must be set or nothing opens.
        if ((item.ItemObject != null) && (item.ItemObject1 != null))
        {
          TimeSelForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
          TimeSelForm.ShowDialog(item.Name, item.ItemObject1 as TimeSForm.Get_Val_Handler, item.ItemObject as TimeSForm.Set_Val_Handler);
          item.ParentPanel.Redraw();
        }
      }
      catch
      {
        return false;
      }

      return true;
    }
    /// <summary>
    /// Unlike the other editors, this dialog takes no getter or setter from the item.
    /// </summary>
    private bool ExecuteDateTimePar(MenuItemClass item)
    {
      try
      {
        
        DateTimeSelForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
        DateTimeSelForm.ShowDialog();
        
        // Processes queued window messages, such as repaints left by the closed dialog, before the
        // panel is redrawn.
        Application.DoEvents();
        item.ParentPanel.Redraw();
      }
      catch
      {
        return false;
      }

      return true;
    }


    
   
    //-->-----/ИНИЦИАЛИЗАЦИЯ (Доступ)/-------<--//
    private bool ExecuteAccess(MenuItemClass item)
    {
      
      try
      {
        Keyboard.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
        // Password entry: empty initial text, type 1, range 0..0. SetPassword checks the text once
        // the dialog closes.
        Keyboard.ShowDialog("Введите пароль:",
                        "",
                        1,
                        0,
                        0,
                        new VirtualKeyboardFullForm.Set_Val_Handler(SetPassword));
        // The access panel closes and the whole menu is redrawn whether or not the password was
        // right, so the main panel re-evaluates item access against the possibly new user.
        item.ParentPanel.Hide();
        menu.ReDraw();
      }
      catch
      {
        return false;
      }
      return true;
    }

    //-->-----/ПРОВЕРКА ПАРОЛЯ (Пароль)/-------<--//
    private void SetPassword(string Pass)
    {
      // The access panel's SelectedIndex is used directly as the index into AccessC.User. This
      // holds because BeforeRedrawAccessPanel lists users in that same order.
      Identify_User_class.UserClass u = (Identify_User_class.UserClass)AccessC.User[AccessPanel.SelectedIndex];
      if (u.IsCorrectPassword(Pass))
      {
        // Setting CurrentUserID makes CurrentUser non-null, which BeforeRedrawMainPanel uses to
        // enable items by right.
        AccessC.CurrentUserID = AccessPanel.SelectedIndex;
        Message.Location = new Point(228, 240);
        Message.ShowDialog(SELVETIX.Variables.Constants_Enums.PasswordCorrectCaption, SELVETIX.Variables.Constants_Enums.PasswordCorrectText, 1, null);
        SELVETIX.MainForm.MForm.ModeNameLbl.Text = "Главное меню ( " + AccessC.CurrentUser.Name + " )";
      }
      else
      {
        Message.Location = new Point(228, 240);
        Message.ShowDialog(SELVETIX.Variables.Constants_Enums.PasswordInCorrectCaption, SELVETIX.Variables.Constants_Enums.PasswordInCorrectText, 1, null);
      }
    }
    //-->-----/ЗАПРОС ПАРОЛЯ (Пароль)/-------<--//
    private void BeforeRedrawAccessPanel(SubMenuPanel panel)
    {
      int i= 0;
      // Hides and clears every item but the last before refilling, so rows left over from a longer
      // earlier list do not stay visible.
      for (int n = 0; n < panel.ItemsCount - 1; n++)
      {
        panel.GetItem(n).Visible = false;
        panel.GetItem(n).ItemObject = null;
      }
      // The user list is locked while it is enumerated, so it cannot change between names being
      // copied into rows.
      lock (AccessC.User.SyncRoot)
      {
        if (AccessC.User.Count > 0)
        {
          i = 0;
          foreach (Identify_User_class.UserClass u in AccessC.User)
          {
            MenuItemClass it = (MenuItemClass)panel.GetItem(i);
            // Stops filling when the panel has fewer rows than there are users. Users past that
            // point get no row.
            if (it == null)
              break;
            it.Name = u.Name;
            it.Visible = true;
            i++;
          }
        }
      }
    }

    //-->-----/ИНИЦИАЛИЗАЦИЯ (Обзор архива)/-------<--//
    private bool ExecuteArhWorkSel(MenuItemClass item)
    {
      // Both the archive browse and report copy handlers open the same MSF form at the item. They
      // differ only in the flag passed to Show.
      try
      {
        MSF.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
        MSF.Show(true);
      }
      catch
      {
        return false;
      }

      return true;
    }
    private bool ExecuteCopyReports(MenuItemClass item)
    {
      try
      {
        MSF.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
        MSF.Show(false);
      }
      catch
      {
        return false;
      }

      return true;
    }
    
    //-->-----/ИНИЦИАЛИЗАЦИЯ (Вывод Информации)/-------<--//
    private bool ExecuteWatch(MenuItemClass item)
    {
      // Binds the value shown beside the first two rows of the submenu to the current screen name
      // and the data type text, each time the item is executed. Returns false when there is no
      // submenu.
      if (item.NextPanel != null)
      {
        item.NextPanel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler(Get_ScreensStrVal);
        item.NextPanel.GetItem(1).GetValStr = new Menu_GetStrVal_Handler(Get_DataTypeStrVal);

        return true;
      }
  
      return false;
    
    }

    //-->-----/ВЫВОД ИНФОРМАЦИИ ТЕКУЩИЙ ЭКРАН/-------<--//
    private bool ExecuteScreensSel(MenuItemClass item)
    {
      // Returns false when the device has no screens.
      if (Device.Screen.Count == 0)
        return false;
      
      return true;
    }
    private String Get_ScreensStrVal()
    { 
      // Falls back to a fixed "no screens" text when nothing is selected.
      if (Device.SelectedScreen()!= null)
        return Device.SelectedScreen().Name;

      return "нет экранов";
    }
    private void BeforeRedrawScreensPanel(SubMenuPanel panel)
    {
      int i = 0;
      // Same fill pattern as the access panel. Rows follow Device.Screen order, and the
      // highlighted row is set to Device.ActiveScreen so it matches the current screen.
      for (int n = 0; n < panel.ItemsCount - 1; n++)
      {
        panel.GetItem(n).Visible = false;
        panel.GetItem(n).ItemObject = null;
      }
      lock (Device.Screen.SyncRoot)
      {
        if (Device.Screen.Count > 0)
        {
          i = 0;
          foreach (ScreenClass u in Device.Screen)
          {
            MenuItemClass it = (MenuItemClass)panel.GetItem(i);
            if (it == null)
              break;
            it.Name = u.Name;
            it.Visible = true;
            i++;
          }
          panel.SelectedIndex = Device.ActiveScreen;
        }
      }
    }
    private bool ExecuteScreens(MenuItemClass item)
    {
      try
      {
        // The row's position equals the screen's index in Device.Screen because of the fill order
        // above. It is narrowed to a byte for Set_ActiveScreen.
        byte i = (Byte)item.ParentPanel.IndexOf(item);
        Device.Set_ActiveScreen(i); 
      
        item.ParentPanel.Hide();
      }
      catch
      {
        return false;
      }

      return true;
    }

    //-->-----/ВЫВОД ИНФОРМАЦИИ ТИП ДАННЫХ/-------<--//
    
    //--- На экране
    private String Get_DataTypeStrVal()
    {
        // TypeOfScreenData doubles as an index into TypeOfScreenDataList, so every value it can
        // take must have an entry there.
        return SELVETIX.Variables.Constants_Enums.TypeOfScreenDataList[Device.TypeOfScreenData];
    }
    private void BeforeRedrawDataTypePanel(SubMenuPanel panel)
    {
      // Highlights the row at the current type's index. This presumes the panel's rows are in
      // TypeOfScreenDataList order, which ExecuteDataType relies on too.
      panel.SelectedIndex = Device.TypeOfScreenData;

    }
    private bool ExecuteDataType(MenuItemClass item)
    {
      try
      {
        byte i = (Byte)item.ParentPanel.IndexOf(item);
        Device.Set_TypeOfScreenData(i); 
      
        item.ParentPanel.Hide();
      }
      catch
      {
        return false;
      }

      return true;
    }

    //-->-----/ВЫВОД ИНФОРМАЦИИ ОТЧЕТОВ/-------<--//
    private bool ExecuteWatchReports(MenuItemClass item)
    {
      try
      {
       
        // With no reports, a warning is shown, the whole menu is redrawn and the handler returns
        // false. Otherwise the report viewer opens at (200, 170) and takes the menu keys.
        if (Device.Report.Count <= 0)
        {
          Message.Location = new Point(228, 240);
          Message.ShowDialog(SELVETIX.Variables.Constants_Enums.WarningCaption, SELVETIX.Variables.Constants_Enums.NoOneReportText, 1, null);
          menu.BaseNode.Redraw();
          return false;
        }

        ReportViewPanel.Location = new Point(200, 170);
        ReportViewPanel.BringToFront();
        ReportViewPanel.ShowWnd();
        SELVETIX.MainForm.MForm.OnValmetraMenuKeyPressed = new OnKeyPressed(ReportViewPanel.OnMenuKeyDown);
        
      }
      catch
      {
        return false;
      }

      return true;
    }

    //-->------/ОБРАБОТЧИКИ МЕНЮ РЕЛЕ/------<--//
    //--- Меню Переферия/Реле/Свойства
    private void BeforeRedrawRelayPropertiesPanel(SubMenuPanel panel)
    {
      // The properties panel takes as its parent the relay currently selected in the list. The
      // exit and add/delete handlers read the channel from that parent.
      panel.ParentItem = RelayListPanel.SelectedItem;
      panel.Name = "Реле: " + panel.ParentItem.Name;
    }

    private void OnExitRelayPropertiesPanel()
    {
      // Settings are saved only when the panel reports a change. A failed save shows a warning but
      // leaves the new values in memory.
      if (RelayPropertiesPanel.Changed)
      {
        PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)((MenuItemClass)RelayPropertiesPanel.ParentItem).ItemObject;
      
        // попробовать сохранить настройки в энергонезависимой памяти
        if (!chan.SaveSettings())
        {
          Message.ShowDialog(SELVETIX.Variables.Constants_Enums.SaveSettingsErrText, SELVETIX.Variables.Constants_Enums.WarningCaption, 1);
          RelayPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
        }
      }
    }
    
    //--- РЕЛЕ/Свойства/Данные
    private bool AddRelData(MenuItemClass item)
    {
      PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)((MenuItemClass)RelayPropertiesPanel.ParentItem).ItemObject;
      // A relay holds at most 20 data entries. At 20 the add dialog is refused with a warning,
      // while 19 still allows one more.
      if (chan.Data.Count < 20)
      {
        AddDiskrForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
        // The add dialog calls the channel's AddData with the new entry.
        AddDiskrForm.ShowDialog(new AddData_Handler(chan.AddData), true, true);
        
        item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(AddDiskrForm.Location.X, AddDiskrForm.Location.Y, AddDiskrForm.Size.Width, AddDiskrForm.Size.Height));
        return true;
      }
      else
      {
        Message.ShowDialog(SELVETIX.Variables.Constants_Enums.ExtLimitStrText, SELVETIX.Variables.Constants_Enums.WarningCaption, 1);
        item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
        return false;
      }
    }
    private bool DelRelData(MenuItemClass item)
    {
      try
      {
        // Deletes only after a confirmation answered Yes. The selected index is the index into
        // chan.Data because BeforeRedrawRelayDataListPanel lists entries in that order.
        if (Message.ShowDialog(SELVETIX.Variables.Constants_Enums.DelDataStrText,
               SELVETIX.Variables.Constants_Enums.DelDataStrCaption,
               0) == DialogResult.Yes)
        {
          PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)((MenuItemClass)RelayPropertiesPanel.ParentItem).ItemObject;
          chan.RemoveDataAt(item.ParentPanel.SelectedIndex);
          // Closes the data list panel after the removal.
          item.ParentPanel.FillHide();
        }
        // The message area is redrawn whether or not the delete went ahead.
        item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));

      }
      catch
      {
        return false;
      }
      return true;
    }

    //--- РЕЛЕ/Список
    private void BeforeRedrawRelayListPanel(SubMenuPanel panel)
    {
      for (int n = 0; n < panel.ItemsCount - 1; n++)
      {
        panel.GetItem(n).Visible = false;
        panel.GetItem(n).ItemObject = null;
      }
      // Lists every channel of type 2 across all peripherals, in peripheral order, and links each
      // row to its channel and to the shared relay properties panel.
      lock (Device.Periferals.SyncRoot)
      {
        int i = 0;
        MenuItemClass it;
        foreach (PeriferalsClass p in Device.Periferals)
        {
          foreach (PeriferalsClass.Channal_class ch in p.Channal)
          {
            if (ch.Type == 2)
            {
              it = (MenuItemClass)panel.GetItem(i);
              if (it == null)
                break;
              it.Name = ch.Name;
              it.NextPanel = RelayPropertiesPanel;
              it.ItemObject = ch;
              it.Visible = true;
              i++;
            }
          }
        }
      }
    }

    private bool ExecuteRelay(MenuItemClass item)
    {
      // Points the shared properties panel at this relay: item 1 is edited by keyboard (Calc),
      // item 2 is chosen from the MajorType list through ExecuteListPar, and item 3 only shows the
      // value. These bindings are overwritten for each relay executed.
      RelayPropertiesPanel.GetItem(1).GetValStr = ((PeriferalsClass.Channal_class)item.ItemObject).Get_Calc;
      RelayPropertiesPanel.GetItem(1).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((PeriferalsClass.Channal_class)item.ItemObject).Set_Calc);

      RelayPropertiesPanel.GetItem(2).GetValStr = ((PeriferalsClass.Channal_class)item.ItemObject).Get_sMajor;
      RelayPropertiesPanel.GetItem(2).ItemObject = new Menu_SetListVal_Handler(((PeriferalsClass.Channal_class)item.ItemObject).Set_Major);
      
      RelayPropertiesPanel.GetItem(2).ItemObjectCollection = SELVETIX.Variables.Constants_Enums.MajorType;

      RelayPropertiesPanel.GetItem(3).GetValStr = ((PeriferalsClass.Channal_class)item.ItemObject).Get_Value;
      return true;
    }

    //--- РЕЛЕ/Свойства/Список
    private void BeforeRedrawRelayDataListPanel(SubMenuPanel panel)
    {
      try
      {
        // Uses the relay selected in the list. Any exception, for example with no selection, is
        // swallowed and the panel is drawn as it stands.
        PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)RelayListPanel.SelectedItem.ItemObject;
        for (int n = 0; n < panel.ItemsCount - 1; n++)
        {
          panel.GetItem(n).Visible = false;
          panel.GetItem(n).ItemObject = null;
        }

        int i = 0;
        lock (chan.Data.SyncRoot)
        {
          foreach (DPenClass d in chan.Data)
          {
            MenuItemClass itm = (MenuItemClass)panel.GetItem(i);
            if (itm == null)
              break;
            itm.Name = d.Name;
            itm.ItemObject = d;
            if (d != null)
              itm.Visible = true;
            i++;
          }
        }
      }
      catch
      {
      }
    }

    //-->------/ОБРАБОТЧИКИ МЕНЮ ТОКОВЫХ ВЫХОДОВ/------<--//
    //--- Меню Переферия/Токовые выходы/Свойства
    private void BeforeRedrawPVIPropertiesPanel(SubMenuPanel panel)
    {
      // Same pattern as the relay properties panel, for channels listed in the current-output
      // list.
      panel.ParentItem = PVIListPanel.SelectedItem;
      panel.Name = "Токовый выход: " + panel.ParentItem.Name;
    }

    private void OnExitPVIPropertiesPanel()
    {
      if (PVIPropertiesPanel.Changed)
      {
        PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)((MenuItemClass)PVIPropertiesPanel.ParentItem).ItemObject;
      
        // попробовать сохранить настройки в энергонезависимой памяти
        if (!chan.SaveSettings())
        {
          Message.ShowDialog(SELVETIX.Variables.Constants_Enums.SaveSettingsErrText, SELVETIX.Variables.Constants_Enums.WarningCaption, 1);
          PVIPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));

        }
      }
    }

    //--- ТОК/Свойства/Данные
    private bool AddPVIData(MenuItemClass item)
    {
      PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)((MenuItemClass)PVIPropertiesPanel.ParentItem).ItemObject;
      // Unlike relays, the entry limit here comes from the channel's own MaxDataCount.
      if (chan.Data.Count < chan.MaxDataCount)
      {
        AddDiskrForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
        AddDiskrForm.ShowDialog(new AddData_Handler(chan.AddData), true ,true);

        item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(AddDiskrForm.Location.X, AddDiskrForm.Location.Y, AddDiskrForm.Size.Width, AddDiskrForm.Size.Height));
        return true;
      }
      else
      {
        Message.ShowDialog(SELVETIX.Variables.Constants_Enums.ExtLimitStrText, SELVETIX.Variables.Constants_Enums.WarningCaption, 1);
        item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
        return false;
      }
    }
    private bool DelPVIData(MenuItemClass item)
    {
      try
      {
        if (Message.ShowDialog(SELVETIX.Variables.Constants_Enums.DelDataStrText,
               SELVETIX.Variables.Constants_Enums.DelDataStrCaption,
               0) == DialogResult.Yes)
        {
          PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)((MenuItemClass)PVIPropertiesPanel.ParentItem).ItemObject;
          // The selected row's index is used as the index into chan.Data, as filled by
          // BeforeRedrawPVIDataListPanel.
          chan.RemoveDataAt(item.ParentPanel.SelectedIndex);
          item.ParentPanel.FillHide();
        }
        item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));

      }
      catch
      {
        return false;
      }
      return true;
    }

    //--- ТОК/Список
    private void BeforeRedrawPVIListPanel(SubMenuPanel panel)
    {
      for (int n = 0; n < panel.ItemsCount - 1; n++)
      {
        panel.GetItem(n).Visible = false;
        panel.GetItem(n).ItemObject = null;
      }
      // Lists channels of type 3 across all peripherals and links each to the shared
      // current-output properties panel.
      lock (Device.Periferals.SyncRoot)
      {
        int i = 0;
        MenuItemClass it;
        foreach (PeriferalsClass p in Device.Periferals)
        {
          foreach (PeriferalsClass.Channal_class ch in p.Channal)
          {
            if (ch.Type == 3)
            {
              it = (MenuItemClass)panel.GetItem(i);
              if (it == null)
                break;
              it.Name = ch.Name;
              it.NextPanel = PVIPropertiesPanel;
              it.ItemObject = ch;
              it.Visible = true;
              i++;
            }
          }
        }
      }
    }

    private bool ExecutePVI(MenuItemClass item)
    {
      // Binds items 1 to 5 of the shared panel to this channel: Calc, output type (list from
      // ChanPVIType), and the two values set through Set_dPH and Set_dPL, each editable, with item
      // 5 showing the value only.
      PVIPropertiesPanel.GetItem(1).GetValStr = ((PeriferalsClass.Channal_class)item.ItemObject).Get_Calc;
      PVIPropertiesPanel.GetItem(1).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((PeriferalsClass.Channal_class)item.ItemObject).Set_Calc);

      PVIPropertiesPanel.GetItem(2).GetValStr = ((PeriferalsClass.Channal_class)item.ItemObject).Get_SPVIType;
      PVIPropertiesPanel.GetItem(2).ItemObject = new Menu_SetListVal_Handler(((PeriferalsClass.Channal_class)item.ItemObject).Set_PVIType);
      
      PVIPropertiesPanel.GetItem(2).ItemObjectCollection = SELVETIX.Variables.Constants_Enums.ChanPVIType;

      PVIPropertiesPanel.GetItem(3).GetValStr = ((PeriferalsClass.Channal_class)item.ItemObject).Get_SdPH;
      PVIPropertiesPanel.GetItem(3).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((PeriferalsClass.Channal_class)item.ItemObject).Set_dPH);
      
      PVIPropertiesPanel.GetItem(4).GetValStr = ((PeriferalsClass.Channal_class)item.ItemObject).Get_SdPL;
      PVIPropertiesPanel.GetItem(4).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((PeriferalsClass.Channal_class)item.ItemObject).Set_dPL);
      
      PVIPropertiesPanel.GetItem(5).GetValStr = ((PeriferalsClass.Channal_class)item.ItemObject).Get_Value;
      return true;
    }

    //--- ТОК/Свойства/Список
    private void BeforeRedrawPVIDataListPanel(SubMenuPanel panel)
    {
      try
      {
        // Reads the channel from the current-output list selection. Exceptions leave the panel as
        // is.
        PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)PVIListPanel.SelectedItem.ItemObject;
        for (int n = 0; n < panel.ItemsCount - 1; n++)
        {
          panel.GetItem(n).Visible = false;
          panel.GetItem(n).ItemObject = null;
        }

        int i = 0;
        lock (chan.Data.SyncRoot)
        {
          foreach (DPenClass d in chan.Data)
          {
            MenuItemClass itm = (MenuItemClass)panel.GetItem(i);
            if (itm == null)
              break;
            itm.Name = d.Name;
            itm.ItemObject = d;
            if (d != null)
              itm.Visible = true;
            i++;
          }
        }
      }
      catch
      {
      }
    }


    //-->------/ОБРАБОТЧИКИ МЕНЮ КАНАЛШИВ ВХОДОВ/------<--//
    //--- Меню Переферия/Каналы входов/Свойства
    private void BeforeRedrawChanPropertiesPanel(SubMenuPanel panel)
    {
      panel.ParentItem = ChanListPanel.SelectedItem;
      panel.Name = "Канал: " + panel.ParentItem.Name;

      // Items 6 to 26 (21 rows) apply only to type 0 channels. For other types they are all
      // hidden.
      byte chtype = ((PeriferalsClass.Channal_class)((MenuItemClass)panel.ParentItem).ItemObject).Type;

      int i;
      if (chtype == 0)
      {
        for (i = 6; i < 27; i++)
          panel.GetItem(i).Visible = true;

        PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)((MenuItemClass)panel.ParentItem).ItemObject;
        // Rows 8 to 22 map to columns 0 to 14 of ChanDatConn's row for the channel's typedat. For
        // example, row 8 is enabled only if column 0 holds 1. Rows 6, 7 and 23 to 26 stay enabled.
        for (i = 8; i < 23; i++)
        {
          if (SELVETIX.Variables.Constants_Enums.ChanDatConn[(int)chan.typedat, i - 8] == 1)
            panel.GetItem(i).Active = true;
          else
            panel.GetItem(i).Active = false;
        }
      }
      else
      {
        for (i = 6; i < 27; i++)
          panel.GetItem(i).Visible = false;
      }
    }
    private void OnExitChanPropertiesPanel()
    {
      // Saves the input channel's settings on exit only if the panel was changed. A failed save
      // warns and redraws the area under the message.
      if (ChanPropertiesPanel.Changed)
      {
        PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)((MenuItemClass)ChanPropertiesPanel.ParentItem).ItemObject;

        // попробовать сохранить настройки в энергонезависимой памяти
        if (!chan.SaveSettings())
        {
          Message.ShowDialog(SELVETIX.Variables.Constants_Enums.SaveSettingsErrText, SELVETIX.Variables.Constants_Enums.WarningCaption, 1);
          ChanPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
        }
      }
    }
  }
}
