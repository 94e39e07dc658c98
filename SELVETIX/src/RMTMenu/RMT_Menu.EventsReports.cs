/*
 * Menu handlers for the pen, event and report screens of RMT_Menu. The BeforeRedraw handlers
 * rebuild list panels from the Device collections, under each collection's SyncRoot lock. Each
 * list slot keeps its object in ItemObject. The Execute handlers then bind the rows of a
 * properties panel to getter and setter delegates of the selected object. The Add and Del handlers
 * check limits, ask for confirmation and call Device, then redraw only the area a dialog covered.
 * The OnExit handlers save settings when the panel reports a change. The data list and properties
 * handlers read SelectedItem of the pen, event or report list panel, so that selection must be set
 * before they run.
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
    /// Binds each row of PenPropertiesPanel, and the two rows of RazmSelectPanel, to the selected
    /// pen. Every delegate is created from the pen instance itself, so later edits reach that pen
    /// even if the list is rebuilt. Rows 4, 13 and 14 are not touched here and keep their earlier
    /// bindings.
    /// </summary>
    bool ExecutePen(MenuItemClass item)
    {
      PenPropertiesPanel.GetItem(0).GetValStr = ((PenClass)item.ItemObject).Get_Name;
      // The name setter is SetPenName on this class rather than a pen method, so renaming goes
      // through the menu.
      PenPropertiesPanel.GetItem(0).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(SetPenName);
      PenPropertiesPanel.GetItem(1).GetValStr = ((PenClass)item.ItemObject).Get_RazmStr;

      // The size can be set in two ways: row 0 picks from the RazmRus list, and row 1 takes free
      // text from the keyboard form.
      RazmSelectPanel.GetItem(0).GetValStr = ((PenClass)item.ItemObject).Get_RazmStr;
      RazmSelectPanel.GetItem(0).ItemObject = new Menu_SetListVal_Handler(((PenClass)item.ItemObject).Set_Razm);
      RazmSelectPanel.GetItem(0).ItemObjectCollection = Constants_Enums.RazmRus;
      RazmSelectPanel.GetItem(1).GetValStr = ((PenClass)item.ItemObject).Get_RazmStr;
      RazmSelectPanel.GetItem(1).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_RazmStr);

      PenPropertiesPanel.GetItem(2).GetValColor = ((PenClass)item.ItemObject).Get_Color;
      PenPropertiesPanel.GetItem(3).GetValStr = ((PenClass)item.ItemObject).Getstr_width;
      PenPropertiesPanel.GetItem(3).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_width);
      PenPropertiesPanel.GetItem(5).GetValStr = ((PenClass)item.ItemObject).Get_Calc;
      PenPropertiesPanel.GetItem(5).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(SetPenCalcFunc);
      PenPropertiesPanel.GetItem(6).GetValStr = ((PenClass)item.ItemObject).Get_ValueRounded;
      PenPropertiesPanel.GetItem(7).GetValStr = ((PenClass)item.ItemObject).Getstr_DType;
      PenPropertiesPanel.GetItem(7).ItemObject = new Menu_SetListVal_Handler(((PenClass)item.ItemObject).Set_DType);
      PenPropertiesPanel.GetItem(7).ItemObjectCollection = Constants_Enums.DTypeList;
      PenPropertiesPanel.GetItem(8).GetValStr = ((PenClass)item.ItemObject).Getstr_MaxVar;
      PenPropertiesPanel.GetItem(8).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_MaxVar);
      PenPropertiesPanel.GetItem(9).GetValStr = ((PenClass)item.ItemObject).Getstr_MaxSkip;
      PenPropertiesPanel.GetItem(9).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_MaxSkip);
      PenPropertiesPanel.GetItem(10).GetValStr = ((PenClass)item.ItemObject).Getstr_zn;
      PenPropertiesPanel.GetItem(10).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_zn);
      PenPropertiesPanel.GetItem(11).GetValStr = ((PenClass)item.ItemObject).Getstr_MaxVal;
      PenPropertiesPanel.GetItem(11).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_MaxVal);
      PenPropertiesPanel.GetItem(12).GetValStr = ((PenClass)item.ItemObject).Getstr_MinVal;
      PenPropertiesPanel.GetItem(12).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_MinVal);
      PenPropertiesPanel.GetItem(15).GetValStr = ((PenClass)item.ItemObject).Getstr_ArchivationEnable;
      PenPropertiesPanel.GetItem(15).ItemObject = new Menu_SetListVal_Handler(((PenClass)item.ItemObject).Set_ArchivationEnable);
      PenPropertiesPanel.GetItem(15).ItemObjectCollection = Constants_Enums.OnOff;
      PenPropertiesPanel.GetItem(16).GetValStr = ((PenClass)item.ItemObject).Getstr_DataToDB;
      PenPropertiesPanel.GetItem(16).ItemObject = new Menu_SetListVal_Handler(((PenClass)item.ItemObject).Set_DataToDB);
      PenPropertiesPanel.GetItem(16).ItemObjectCollection = Constants_Enums.DataToDB;
      PenPropertiesPanel.GetItem(17).GetValStr = ((PenClass)item.ItemObject).Getstr_Period;
      // The time rows give TimeSForm a getter in ItemObject1 to load the current period, and a
      // setter in ItemObject to store the result.
      PenPropertiesPanel.GetItem(17).ItemObject1 = new TimeSForm.Get_Val_Handler(((PenClass)item.ItemObject).Get_Period);
      PenPropertiesPanel.GetItem(17).ItemObject = new TimeSForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_Period);
      PenPropertiesPanel.GetItem(18).GetValStr = ((PenClass)item.ItemObject).Getstr_PeriodF;
      PenPropertiesPanel.GetItem(18).ItemObject1 = new TimeSForm.Get_Val_Handler(((PenClass)item.ItemObject).Get_PeriodF);
      PenPropertiesPanel.GetItem(18).ItemObject = new TimeSForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_PeriodF);
      PenPropertiesPanel.GetItem(19).GetValStr = ((PenClass)item.ItemObject).Getstr_GMode;
      PenPropertiesPanel.GetItem(19).ItemObject = new Menu_SetListVal_Handler(((PenClass)item.ItemObject).Set_GMode);
      PenPropertiesPanel.GetItem(19).ItemObjectCollection = Constants_Enums.OnOff;
      
      // Row 20 gets the pen object itself, not a delegate.
      PenPropertiesPanel.GetItem(20).ItemObject = item.ItemObject;
      return true;
    }

    /// <summary>
    /// The colour list is two panel levels below the pen entry, so the chain
    /// ParentPanel.ParentItem, taken twice, climbs from the clicked colour to the list item that
    /// holds the pen. The index is cast to Byte and applied only when it is inside ColorList. The
    /// panel is hidden either way.
    /// </summary>
    bool ExecutePenColor(MenuItemClass item)
    {
      Byte NewColorIndex = ((Byte)item.ParentPanel.SelectedIndex);
      if (NewColorIndex < Constants_Enums.ColorList.Length)
      {
        (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as PenClass).Set_color(NewColorIndex);
      }
      item.ParentPanel.Hide();
      return true;
    }

    /// <summary>
    /// Rebuilds the pen list from Device.Pen. First all slots except the last are hidden and
    /// unbound, then pens fill slots 0, 1, 2 and so on in collection order. CanAdded is set on
    /// every redraw.
    /// </summary>
    void BeforeRedrawPenListPanel(SubMenuPanel panel)
    {
      panel.CanAdded = true;
      for (Int16 i = 0; i < panel.ItemsCount - 1; i++)
      {
        panel.GetItem(i).Visible = false;
        panel.GetItem(i).ItemObject = null;
      }

      MenuItemClass temp;

      lock (Device.Pen.SyncRoot)
        if (Device.Pen.Count > 0)
        {
          Int16 ind = 0;
          foreach (PenClass curPen in Device.Pen)
          {
            temp = panel.GetItem(ind);
            // When GetItem returns null there are no more slots, and the remaining pens are left
            // out.
            if (temp == null)
              break;
            temp.Name = curPen.Name;
            // Each pen slot opens PenPropertiesPanel, which ExecutePen fills from the ItemObject
            // set here.
            temp.NextPanel = PenPropertiesPanel;
            temp.ItemObject = curPen;
            temp.Visible = true;
            ind++;
          }
        }
    }

    /// <summary>
    /// Lists the Data entries of the pen selected in PenListPanel. Any exception, such as a missing
    /// selection or a failed cast, is swallowed, so the panel keeps whatever state it had reached.
    /// </summary>
    void BeforeRedrawPenDataListPanel(SubMenuPanel panel)
    {
      try
      {
        PenClass curPen = (PenClass)PenListPanel.SelectedItem.ItemObject;

        for (Int16 i = 0; i < panel.ItemsCount - 1; i++)
        {
          panel.GetItem(i).Visible = false;
          panel.GetItem(i).ItemObject = null;
        }

        MenuItemClass temp;
        Int16 ind = 0;

        // Data is locked while it is enumerated, so slot order matches the collection order.
        lock (curPen.Data.SyncRoot)
          foreach (PenClass.DataClass curData in curPen.Data)
          {
            temp = panel.GetItem(ind);
            if (temp == null)
              break;
            temp.Name = curData.Name;
            temp.ItemObject = curData;
            if (curData != null)
            {
              temp.Visible = true;
            }
            ind++;
          }
      }
      catch
      {
      }
    }



    /// <summary>
    /// Rebinds the panel to the current selection in EventListPanel and puts its name in the title.
    /// When that entry is at index 0 in its panel, rows 0 and 1 (name and colour) are disabled and
    /// row 5 is hidden. Any other index turns them back on.
    /// </summary>
    void BeforeRedrawEventPropertiesPanel(SubMenuPanel panel)
    {
      panel.ParentItem = EventListPanel.SelectedItem;
      panel.Name = "Событие: " + panel.ParentItem.Name;
      if (panel.ParentItem.ParentPanel.SelectedIndex == 0)
      {
        panel.GetItem(0).Active = false;
        panel.GetItem(1).Active = false;
        panel.GetItem(5).Visible = false;
      }
      else
      {
        panel.GetItem(0).Active = true;
        panel.GetItem(1).Active = true;
        panel.GetItem(5).Visible = true;
      }
    }

    /// <summary>
    /// Saves the event only when the panel reports Changed. If SaveSettings fails, a warning is
    /// shown and the part of the parent list under the message box is redrawn.
    /// </summary>
    void OnExitEventPropertiesPanel()
    {
      if (EventPropertiesPanel.Changed)
      {
        EventClass EventObj = EventPropertiesPanel.ParentItem.ItemObject as EventClass;
        if (!EventObj.SaveSettings())
        {
          Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
          EventPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
        }
      }
    }

    /// <summary>
    /// Opens the add form only while the event has fewer than MaxDataCount data entries. For
    /// example, with a limit of 8 and 8 entries, the limit warning is shown and false is returned.
    /// The form is placed 5 pixels left of the row's right edge, and curEvent.AddData is passed as
    /// its callback.
    /// </summary>
    bool AddEventData(MenuItemClass item)
    {
      EventClass curEvent = (EventClass)(EventPropertiesPanel.ParentItem.ItemObject);
      if (curEvent.Data.Count < curEvent.MaxDataCount)
      {
        AddDiskrForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
        AddDiskrForm.ShowDialog(curEvent.AddData, true, true);
        // Only the rectangle the modal form covered is redrawn, not the whole panel.
        item.ParentPanel.RedrawIfIntersect(new Rectangle(AddDiskrForm.Location, AddDiskrForm.Size));
        return true;
      }
      else
      {
        Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
        item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
      }
      return false;
    }

    /// <summary>
    /// Removes the data entry at the selected index of the data list. This index matches the
    /// position in Data because BeforeRedrawEventDataListPanel fills the slots in collection order.
    /// Any exception gives false. The area under the message box is redrawn whether or not the user
    /// confirmed.
    /// </summary>
    bool DelEventData(MenuItemClass item)
    {
      try
      {
        if (Message.ShowDialog(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, 0) == DialogResult.Yes)
        {
          EventClass curEvent = (EventClass)(EventPropertiesPanel.ParentItem.ItemObject);
          curEvent.RemoveDataAt(item.ParentPanel.SelectedIndex);
          item.ParentPanel.FillHide();
        }
        item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
      }
      catch
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// The low-memory check runs before the count limit, so a low-memory device gets the memory
    /// warning even when under MaxEventCount.
    /// </summary>
    bool AddEvent(MenuItemClass item)
    {
      if (Device.LowMemory)
      {
        Message.ShowDialog(Constants_Enums.MemWarningText, Constants_Enums.WarningCaption, 1);
        item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
        return false;
      }

      if (Device.Event.Count < Device.MaxEventCount)
      {
        // The new event starts with an empty name and is saved at once; the result of SaveSettings
        // is not checked. The whole panel is then redrawn so the new entry can appear.
        EventClass newEvent = Device.AddEvent("");
        newEvent.SaveSettings();
        item.ParentPanel.Redraw();
        return true;
      }
      else
      {
        Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
        item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
      }
      return false;
    }

    /// <summary>
    /// The event is flagged Deleted and its stored settings are removed before it leaves
    /// Device.Event. It is removed at the selected index of the list panel two levels up. The
    /// confirmation dialog comes first, so it is shown even when the count check then fails.
    /// </summary>
    bool DelEvnt(MenuItemClass item)
    {
      if (Message.ShowDialog(Constants_Enums.DelEventStrText, Constants_Enums.DelEventStrCaption, 0) == DialogResult.Yes && Device.Event.Count > 0)
      {
        (item.ItemObject as EventClass).Deleted = true;
        (item.ItemObject as EventClass).DeleteSettings();
        Device.Event.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
        // The log text takes its name from the properties panel's parent item, which is the list
        // entry.
        Device.SendEvent(item.ParentPanel.ParentItem.Name + "->Событие удалено.");
        // FillHide is used on the list and Hide on the properties panel, which is now unbound.
        item.ParentPanel.ParentItem.ParentPanel.FillHide();
        item.ParentPanel.Hide();
        return true;
      }
      item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
      return false;
    }

    /// <summary>
    /// Rejects a name another event already uses, comparing by Name and skipping the event being
    /// edited. On a duplicate the warning is shown and nothing changes.
    /// </summary>
    void SetEventName(String Name)
    {
      MenuItemClass curItem = EventPropertiesPanel.SelectedItem;
      EventClass curEvent = curItem.ParentPanel.ParentItem.ItemObject as EventClass;
      foreach (EventClass testEvent in Device.Event)
      {
        if ((testEvent != curEvent) && testEvent.Name == Name)
        {
          Message.ShowDialog(Constants_Enums.UnicNameText, Constants_Enums.WarningCaption, 1);
          EventPropertiesPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
          return;
        }
      }
      // DBName is read before Set_Name because the database update is given the key the event had
      // before the rename.
      String OldKey = curEvent.DBName;
      curEvent.Set_Name(Name);
      Device.DataBase.Update(curEvent, OldKey);
    }

    void SetEventCalcFunc(String Func)
    {
      Boolean error;
      MenuItemClass curItem = EventPropertiesPanel.SelectedItem;
      EventClass curEvent = curItem.ParentPanel.ParentItem.ItemObject as EventClass;
      // Decimal commas become points, so "1,5*A" is stored as "1.5*A".
      Func = Func.Replace(',', '.');
      // The formula is stored before the trial evaluation; when evaluation fails, the previous
      // formula is put back and the warning reports Func.LastError.
      String OldCalc = curEvent.Get_Calc();
      curEvent.Set_Calc(Func);
      curEvent.Func.GetFuncResult(out error);
      if (error)
      {
        curEvent.Set_Calc(OldCalc);
        Message.ShowDialog(Constants_Enums.ErrFuncText + curEvent.Func.LastError, Constants_Enums.WarningCaption, 1);
        EventPropertiesPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
      }
    }

    /// <summary>
    /// Binds the event properties rows to the event in item. As in
    /// BeforeRedrawEventPropertiesPanel, index 0 in the panel two levels up disables the name and
    /// colour rows. Row 5 gets the event object itself.
    /// </summary>
    bool ExecuteEvent(MenuItemClass item)
    {
      if (item.ParentPanel.ParentItem.ParentPanel.SelectedIndex == 0)
      {
        EventPropertiesPanel.GetItem(0).Active = false;
        EventPropertiesPanel.GetItem(1).Active = false;
      }
      else
      {
        EventPropertiesPanel.GetItem(0).Active = true;
        EventPropertiesPanel.GetItem(1).Active = true;
      }
      EventPropertiesPanel.GetItem(0).GetValStr = ((EventClass)item.ItemObject).Get_Name;
      EventPropertiesPanel.GetItem(0).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(SetEventName);
      EventPropertiesPanel.GetItem(1).GetValColor = ((EventClass)item.ItemObject).Get_Color;
      EventPropertiesPanel.GetItem(3).GetValStr = ((EventClass)item.ItemObject).Get_Calc;
      EventPropertiesPanel.GetItem(3).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(SetEventCalcFunc);
      EventPropertiesPanel.GetItem(4).GetValStr = ((EventClass)item.ItemObject).Get_diskrValue;
      EventPropertiesPanel.GetItem(5).ItemObject = item.ItemObject;
      return true;
    }

    /// <summary>
    /// Same pattern as the pen data list, with DPenClass entries taken from the event selected in
    /// EventListPanel. Errors are swallowed.
    /// </summary>
    void BeforeRedrawEventDataListPanel(SubMenuPanel panel)
    {
      try
      {
        EventClass curEvent = (EventClass)EventListPanel.SelectedItem.ItemObject;

        for (Int16 i = 0; i < panel.ItemsCount - 1; i++)
        {
          panel.GetItem(i).Visible = false;
          panel.GetItem(i).ItemObject = null;
        }

        MenuItemClass temp;
        Int16 ind = 0;

        lock (curEvent.Data.SyncRoot)
          foreach (DPenClass curData in curEvent.Data)
          {
            temp = panel.GetItem(ind);
            if (temp == null)
              break;
            temp.Name = curData.Name;
            temp.ItemObject = curData;
            if (curData != null)
            {
              temp.Visible = true;
            }
            ind++;
          }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Same upward climb as ExecutePenColor, applied to an EventClass. An index outside ColorList
    /// is ignored, but the panel still closes.
    /// </summary>
    bool ExecuteEventColor(MenuItemClass item)
    {
      Byte NewColorIndex = ((Byte)item.ParentPanel.SelectedIndex);
      if (NewColorIndex < Constants_Enums.ColorList.Length)
      {
        (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as EventClass).Set_color(NewColorIndex);
      }
      item.ParentPanel.Hide();
      return true;
    }

    /// <summary>
    /// Fills event slots in Device.Event order, each opening EventPropertiesPanel. The last slot is
    /// not cleared first, and once GetItem returns null the remaining events get no slot.
    /// </summary>
    void BeforeRedrawEventListPanel(SubMenuPanel panel)
    {
      panel.CanAdded = true;
      for (Int16 i = 0; i < panel.ItemsCount - 1; i++)
      {
        panel.GetItem(i).Visible = false;
        panel.GetItem(i).ItemObject = null;
      }
      MenuItemClass temp;
      lock (Device.Event.SyncRoot)
        if (Device.Event.Count > 0)
        {
          Int16 ind = 0;
          foreach (EventClass curEvent in Device.Event)
          {
            temp = panel.GetItem(ind);
            if (temp == null)
              break;
            temp.Name = curEvent.Name;
            temp.NextPanel = EventPropertiesPanel;
            temp.ItemObject = curEvent;
            temp.Visible = true;
            ind++;
          }
        }
    }



    /// <summary>
    /// Only rebinds the panel to the selected report and sets its title. Unlike the event screen,
    /// no rows are enabled or disabled by position.
    /// </summary>
    void BeforeRedrawReportPropertiesPanel(SubMenuPanel panel)
    {
      panel.ParentItem = ReportListPanel.SelectedItem;
      panel.Name = "Отчёт: " + panel.ParentItem.Name;
    }

    /// <summary>
    /// Saves the report only when Changed, and warns and redraws the covered area if SaveSettings
    /// fails.
    /// </summary>
    void OnExitReportPropertiesPanel()
    {
      if (ReportPropertiesPanel.Changed)
      {
        ReportClass ReportObj = ReportPropertiesPanel.ParentItem.ItemObject as ReportClass;
        if (!ReportObj.SaveSettings())
        {
          Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
          ReportPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
        }
      }
    }

    /// <summary>
    /// Adds report data while Data.Count is under MaxDataCount. The form is given curReport.AddData
    /// and three false flags, where the event version passes two true ones.
    /// </summary>
    bool AddReportData(MenuItemClass item)
    {
      ReportClass curReport = (ReportClass)(ReportPropertiesPanel.ParentItem.ItemObject);
      if (curReport.Data.Count < curReport.MaxDataCount)
      {
        AddDiskrForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
        AddDiskrForm.ShowDialog(curReport.AddData, false, false, false);
        item.ParentPanel.RedrawIfIntersect(new Rectangle(AddDiskrForm.Location, AddDiskrForm.Size));
        return true;
      }
      else
      {
        Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
        item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
      }
      return false;
    }

    /// <summary>
    /// Deletes the report data entry at the list's selected index after confirmation. Exceptions
    /// give false.
    /// </summary>
    bool DelReportData(MenuItemClass item)
    {
      try
      {
        if (Message.ShowDialog(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, 0) == DialogResult.Yes)
        {
          ReportClass curReport = (ReportClass)(ReportPropertiesPanel.ParentItem.ItemObject);
          curReport.RemoveDataAt(item.ParentPanel.SelectedIndex);
          item.ParentPanel.FillHide();
        }
        item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
      }
      catch
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Shows the add form with AddSyncObject as its callback. No limit is checked here, and the
    /// panel is fully redrawn afterwards.
    /// </summary>
    bool AddSygnalData(MenuItemClass item)
    {
      ReportClass curReport = (ReportClass)(ReportPropertiesPanel.ParentItem.ItemObject);
      AddDiskrForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
      AddDiskrForm.ShowDialog(curReport.AddSyncObject, true, true);
      item.ParentPanel.Redraw();
      return true;
    }

    /// <summary>
    /// Same order as AddEvent: memory check, then MaxReportCount. A new report starts with an empty
    /// name and is saved at once.
    /// </summary>
    bool AddReport(MenuItemClass item)
    {
      if (Device.LowMemory)
      {
        Message.ShowDialog(Constants_Enums.MemWarningText, Constants_Enums.WarningCaption, 1);
        item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
        return false;
      }

      if (Device.Report.Count < Device.MaxReportCount)
      {
        ReportClass newReport = Device.AddReport("");
        newReport.SaveSettings();
        item.ParentPanel.Redraw();
        return true;
      }
      else
      {
        Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
        item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
      }
      return false;
    }
    /// <summary>
    /// Removes the report's stored settings, then takes it out of Device.Report at the list panel's
    /// selected index and logs the removal. There is no Deleted flag here. The list is refilled and
    /// the properties panel hidden.
    /// </summary>
    bool DelReport(MenuItemClass item)
    {
      if (Message.ShowDialog(Constants_Enums.DelReportStrText, Constants_Enums.DelReportStrCaption, 0) == DialogResult.Yes && Device.Report.Count > 0)
      {
        (item.ItemObject as ReportClass).DeleteSettings();
        Device.Report.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
        Device.SendEvent(item.ParentPanel.ParentItem.Name + "->Отчёт удалён.");
        item.ParentPanel.ParentItem.ParentPanel.FillHide();
        item.ParentPanel.Hide();
        return true;
      }
      item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
      return false;
    }

    /// <summary>
    /// Decimal commas become points before the formula is stored. The formula is then
    /// trial-evaluated, and a failed evaluation produces the warning with Func.LastError.
    /// </summary>
    void SetReportCalcFunc(String Func)
    {
      Boolean error;
      MenuItemClass curItem = ReportPropertiesPanel.SelectedItem;
      ReportClass curReport = curItem.ParentPanel.ParentItem.ItemObject as ReportClass;
      Func = Func.Replace(',', '.');
      curReport.Set_Calc(Func);
      curReport.Func.GetFuncResult(out error);
      if (error)
      {
        Message.ShowDialog(Constants_Enums.ErrFuncText + curReport.Func.LastError, Constants_Enums.WarningCaption, 1);
        ReportPropertiesPanel.RedrawIfIntersect(new Rectangle(Message.Location, Message.Size));
      }
    }



  }
}
