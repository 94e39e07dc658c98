/*
 * Menu panel callbacks for editing a device's event, report and screen lists. Before a panel
 * draws, a BeforeRedraw handler copies the current objects into the panel's fixed item slots,
 * storing each object in ItemObject. The Execute handlers bind the chosen object's getter and
 * setter delegates to the properties panel's items. The Add, Del and OnExit handlers change the
 * device lists or settings and then redraw or hide the affected panels. Delete handlers use a
 * panel's SelectedIndex as the list index, so they rely on the BeforeRedraw handlers filling slots
 * in list order from slot 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Drawing;
using OpenNETCF.Windows.Forms;
using SELVETIX.Variables;
using MenuVALMETRA;
using Menu;

namespace RMTMenu
{
    public partial class RMT_Menu
    {
        #region Panel Events

        #region PenListPanel

        /// <summary>
        /// Fills the pen-data panel with the Data entries of the pen selected in PenListPanel, one
        /// entry per item slot, in list order.
        /// </summary>
        private void BeforeRedrawPenDataListPanel(SubMenuPanel panel)
        {
            // Any exception is swallowed, for example when nothing is selected in PenListPanel. A
            // failure partway through leaves the panel partly refilled.
            try
            {
                PenClass Pen = (PenClass)PenListPanel.SelectedItem.ItemObject;

                // Clears every slot except the last one, which this loop does not touch, so
                // entries left from a previously shown pen are not displayed.
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }

                MenuItemClass item;
                int cnt = 0;
                // Holds the list's SyncRoot while copying, so the collection is not modified
                // through that lock while it is enumerated.
                lock (Pen.Data.SyncRoot)
                {
                    foreach (PenClass.DataClass PenData in Pen.Data)
                    {
                        item = panel.GetItem(cnt);
                        // GetItem returned null: the panel has fewer slots than the list has
                        // entries, so the remaining entries are not shown.
                        if (item == null) break;
                        item.Name = PenData.Name;
                        item.ItemObject = PenData;
                        if (PenData != null) item.Visible = true;
                        cnt++;
                    }
                }
            }
            catch { }
        }

        #endregion

        #region EventPropertiesPanel

        /// <summary>
        /// Titles the properties panel with a fixed prefix and the selected event's name, and
        /// switches items by the event's position in the list.
        /// </summary>
        private void BeforeRedrawEventPropertiesPanel(SubMenuPanel panel)
        {

            panel.ParentItem = EventListPanel.SelectedItem;
            panel.Name = "Событие: " + panel.ParentItem.Name;

            // The first event (index 0) gets items 0 and 1 inactive and item 5 hidden. Every other
            // event gets them enabled and shown. Both branches set all three items, so state left
            // from a previously opened event does not carry over.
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
        /// Persists the event only when the panel reports a change. A failed save shows a warning
        /// and repaints the part of the parent panel that the message box covered.
        /// </summary>
        void OnExitEventPropertiesPanel()
        {
            if (EventPropertiesPanel.Changed == true)
            {
                EventClass Event;
                Event = (EventClass)EventPropertiesPanel.ParentItem.ItemObject;
                if (Event.SaveSettings() == false)
                {
                    Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
                    EventPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                }
            }
        }

        /// <summary>
        /// Opens the add-data form beside the pressed item while the event is below its data limit.
        /// For example, with MaxDataCount 8 and 7 entries the form opens, and with 8 entries only
        /// the limit warning appears.
        /// </summary>
        bool AddEventData(MenuItemClass item)
        {
            EventClass Event = (EventClass)EventPropertiesPanel.ParentItem.ItemObject;

            if (Event.Data.Count < Event.MaxDataCount)
            {
                AddDiskrForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
                // The form calls Event.AddData through the delegate. The two flags differ from
                // those used for reports and for AddSygnalData.
                AddDiskrForm.ShowDialog(new Menu.AddData_Handler(Event.AddData), false, true);

                // Repaints only the region the form covered once it closes.
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(AddDiskrForm.Location.X, AddDiskrForm.Location.Y, AddDiskrForm.Size.Width, AddDiskrForm.Size.Height));
                return true;
            }
            else
            {
                Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
        }

        /// <summary>
        /// After a Yes answer, removes the data entry at the selected slot's index. This index
        /// equals the list index because the data-list BeforeRedraw fills slots in list order from
        /// slot 0.
        /// </summary>
        bool DelEventData(MenuItemClass item)
        {
            try
            {
                if (Message.ShowDialog(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, 0) == DialogResult.Yes)
                {
                    EventClass Event = (EventClass)EventPropertiesPanel.ParentItem.ItemObject;
                    Event.RemoveDataAt(item.ParentPanel.SelectedIndex);
                    // FillHide runs only after a removal. The repaint under the message box runs
                    // whether the answer was Yes or not.
                    item.ParentPanel.FillHide();
                }
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            }
            catch { return false; }
            return true;
        }

        #endregion

        #region EventListPanel

        /// <summary>
        /// Creates a new event with an empty name when memory allows and the device is below
        /// MaxEventCount.
        /// </summary>
        private bool AddEvent(MenuItemClass item)
        {
            // The low-memory check comes first, so at the limit with low memory only the memory
            // warning appears.
            if (Device.LowMemory == true)
            {
                Message.ShowDialog(Constants_Enums.MemWarningText, Constants_Enums.WarningCaption, 1);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }

            if (Device.Event.Count < Device.MaxEventCount)
            {
                EventClass Event = Device.AddEvent("");
                // The result of SaveSettings is not checked here. The full Redraw then runs
                // BeforeRedrawEventListPanel, which shows the new event.
                Event.SaveSettings();
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
        }

        /// <summary>
        /// Deletes an event from its properties panel. Item 5 there holds the event object, set by
        /// ExecuteEvent.
        /// </summary>
        bool DelEvnt(MenuItemClass item)
        {
            // The confirmation dialog is always shown. The Count check is evaluated only after a
            // Yes answer.
            if (Message.ShowDialog(Constants_Enums.DelEventStrText, Constants_Enums.DelEventStrCaption, 0) == DialogResult.Yes && Device.Event.Count > 0)
            {
                EventClass Event = (EventClass)item.ItemObject;
                // The stored settings are deleted before the event leaves Device.Event, while the
                // object is still in hand.
                Event.DeleteSettings();
                // The index comes from the event list panel, reached through the properties
                // panel's parent item. It matches Device.Event because BeforeRedrawEventListPanel
                // fills slots in list order.
                Device.Event.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                item.ParentPanel.ParentItem.ParentPanel.FillHide();
                // The properties panel is hidden because its bound event no longer exists.
                item.ParentPanel.Hide();
                return true;
            }
            else
            {
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            }
            return false;
        }

        /// <summary>
        /// Runs when an event is chosen, before its properties panel opens. It wires each property
        /// item to delegates of this event, so the panel reads and writes the event directly.
        /// </summary>
        bool ExecuteEvent(MenuItemClass item)
        {
            EventClass Event;

            // Uses the same index-0 rule as BeforeRedrawEventPropertiesPanel, but here it reads
            // the SelectedIndex of the panel that holds the list panel's parent item.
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

            Event = (EventClass)item.ItemObject;
            EventPropertiesPanel.GetItem(0).GetValStr = Event.Get_Name;
            // For keyboard-edited items, GetValStr supplies the displayed text and ItemObject
            // holds the setter that receives the edited value.
            EventPropertiesPanel.GetItem(0).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Event.Set_Name);
            EventPropertiesPanel.GetItem(1).GetValColor = Event.Get_Color;
            EventPropertiesPanel.GetItem(3).GetValStr = Event.Get_Calc;
            EventPropertiesPanel.GetItem(3).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Event.Set_Calc);
            EventPropertiesPanel.GetItem(4).GetValStr = Event.Get_diskrValue;
            // Item 5 gets the event itself, which DelEvnt later casts back from item.ItemObject.
            EventPropertiesPanel.GetItem(5).ItemObject = item.ItemObject;

            return true;
        }

        #endregion

        #region EventDataListPanel

        /// <summary>
        /// Same slot-filling scheme as the pen-data panel, using the Data list of the event
        /// selected in EventListPanel. The foreach casts each entry to DPenClass, and a cast
        /// failure ends in the empty catch.
        /// </summary>
        private void BeforeRedrawEventDataListPanel(SubMenuPanel panel)
        {
            try
            {
                EventClass Event = (EventClass)EventListPanel.SelectedItem.ItemObject;

                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }

                MenuItemClass item;
                int cnt = 0;
                lock (Event.Data.SyncRoot)
                {
                    foreach (DPenClass PenData in Event.Data)
                    {
                        item = panel.GetItem(cnt);
                        if (item == null) break;
                        item.Name = PenData.Name;
                        item.ItemObject = PenData;
                        if (PenData != null) item.Visible = true;
                        cnt++;
                    }
                }
            }
            catch { }
        }

        #endregion

        #region EventColor
        /// <summary>
        /// Applies the color chosen in the color list panel, using the selected slot index as the
        /// color index.
        /// </summary>
        bool ExecuteEventColor(MenuItemClass item)
        {
            // The index is cast to byte before the range check, so only indexes below
            // ColorList.Length reach Set_color. For example, index 3 with 8 colors sets color 3.
            Byte ColorIndex = (byte)item.ParentPanel.SelectedIndex;

            if (ColorIndex < Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as EventClass).Set_color(ColorIndex);
            }
            // The color panel is hidden whether or not a color was set.
            item.ParentPanel.Hide();
            return true;
        }
        #endregion

        #region EventListPanel

        /// <summary>
        /// Lists every device event, one per slot, each linked to EventPropertiesPanel as its next
        /// panel. CanAdded lets this panel accept new entries through AddEvent.
        /// </summary>
        private void BeforeRedrawEventListPanel(SubMenuPanel panel)
        {
            MenuItemClass item;
            int cnt;

            panel.CanAdded = true;

            // Clears all but the last slot, as in the other list handlers. Unlike the data-list
            // handlers, this one has no try/catch.
            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            cnt = 0;
            lock (Device.Event.SyncRoot)
            {
                if (Device.Event.Count > 0)
                {
                    foreach (EventClass Event in Device.Event)
                    {
                        item = panel.GetItem(cnt);
                        if (item == null) break;
                        item.Name = Event.Name;
                        item.NextPanel = EventPropertiesPanel;
                        item.ItemObject = Event;
                        item.Visible = true;
                        cnt++;
                    }
                }
            }
        }

        #endregion

        #region ReportPropertiesPanel

        /// <summary>
        /// Binds the properties panel to the selected report and titles it with a fixed prefix and
        /// the report's name.
        /// </summary>
        private void BeforeRedrawReportPropertiesPanel(SubMenuPanel panel)
        {

            panel.ParentItem = ReportListPanel.SelectedItem;
            panel.Name = "Отчёт: " + panel.ParentItem.Name;
        }

        /// <summary>
        /// Saves the report only when the panel was changed, and warns if the save fails.
        /// </summary>
        void OnExitReportPropertiesPanel()
        {

            if (ReportPropertiesPanel.Changed == true)
            {
                ReportClass Report = (ReportClass)ReportPropertiesPanel.ParentItem.ItemObject;
                if (Report.SaveSettings() == false)
                {
                    Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
                    ReportPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                }
            }
        }

        /// <summary>
        /// Same limit check as AddEventData, using the report's MaxDataCount. Here the form is
        /// opened with both flags false.
        /// </summary>
        bool AddReportData(MenuItemClass item)
        {
            ReportClass Report = (ReportClass)ReportPropertiesPanel.ParentItem.ItemObject;

            if (Report.Data.Count < Report.MaxDataCount)
            {
                AddDiskrForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
                AddDiskrForm.ShowDialog(new Menu.AddData_Handler(Report.AddData), false, false);

                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(AddDiskrForm.Location.X, AddDiskrForm.Location.Y, AddDiskrForm.Size.Width, AddDiskrForm.Size.Height));
                return true;
            }
            else
            {
                Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
        }

        /// <summary>
        /// Same confirm-remove-redraw flow as DelEventData, using the report's Data list and the
        /// selected slot index.
        /// </summary>
        bool DelReportData(MenuItemClass item)
        {
            try
            {
                if (Message.ShowDialog(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, 0) == DialogResult.Yes)
                {
                    ReportClass Report = (ReportClass)ReportPropertiesPanel.ParentItem.ItemObject;
                    Report.RemoveDataAt(item.ParentPanel.SelectedIndex);
                    item.ParentPanel.FillHide();
                }
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Opens the same add form with Report.AddSyncObject as the handler. There is no limit
        /// check, and the whole panel is redrawn instead of just the form's area.
        /// </summary>
        bool AddSygnalData(MenuItemClass item)
        {
            ReportClass Report = (ReportClass)ReportPropertiesPanel.ParentItem.ItemObject;
            AddDiskrForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
            AddDiskrForm.ShowDialog(new Menu.AddData_Handler(Report.AddSyncObject), true, true);
            item.ParentPanel.Redraw();
            return true;
        }

        #endregion

        #region ReportListPanel

        /// <summary>
        /// Same order of checks as AddEvent: low memory first, then MaxReportCount. The new report
        /// starts with an empty name and is saved before the list redraws.
        /// </summary>
        private bool AddReport(MenuItemClass item)
        {
            if (Device.LowMemory == true)
            {
                Message.ShowDialog(Constants_Enums.MemWarningText, Constants_Enums.WarningCaption, 1);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }

            if (Device.Report.Count < Device.MaxReportCount)
            {
                ReportClass Report = Device.AddReport("");
                Report.SaveSettings();
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
        }

        /// <summary>
        /// Mirrors DelEvnt. Item 22 of the properties panel holds the report, its settings are
        /// deleted, and it is removed at the list panel's selected index.
        /// </summary>
        bool DelReport(MenuItemClass item)
        {
            if (Message.ShowDialog(Constants_Enums.DelReportStrText, Constants_Enums.DelReportStrCaption, 0) == DialogResult.Yes && Device.Report.Count > 0)
            {
                ReportClass Report = (ReportClass)item.ItemObject;
                Report.DeleteSettings();
                Device.Report.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                item.ParentPanel.ParentItem.ParentPanel.FillHide();
                item.ParentPanel.Hide();
                return true;
            }
            else
            {
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            }
            return false;
        }

        /// <summary>
        /// Wires the report properties panel to the chosen report. No items are active-toggled
        /// here, unlike for events.
        /// </summary>
        bool ExecuteReport(MenuItemClass item)
        {
            ReportClass Report;

            Report = (ReportClass)item.ItemObject;
            ReportPropertiesPanel.GetItem(0).GetValStr = Report.Get_Name;
            ReportPropertiesPanel.GetItem(0).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Report.Set_Name);
            ReportPropertiesPanel.GetItem(1).GetValStr = Report.Getstr_ReportType;
            // List-valued items take a Menu_SetListVal_Handler setter and, in
            // ItemObjectCollection, the choices offered.
            ReportPropertiesPanel.GetItem(1).ItemObject = new Menu_SetListVal_Handler(Report.Set_ReportType);
            ReportPropertiesPanel.GetItem(1).ItemObjectCollection = Constants_Enums.ReportType;
            ReportPropertiesPanel.GetItem(3).GetValStr = Report.Get_Calc;
            ReportPropertiesPanel.GetItem(3).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Report.Set_Calc);
            ReportPropertiesPanel.GetItem(4).GetValStr = Report.Get_Razm;
            ReportPropertiesPanel.GetItem(4).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Report.Set_Razm);
            // Items 5 to 11 get only display getters, so this method binds no setter for them.
            ReportPropertiesPanel.GetItem(5).GetValStr = Report.Getstr_Value;
            ReportPropertiesPanel.GetItem(6).GetValStr = Report.Getstr_onEvent;
            ReportPropertiesPanel.GetItem(7).GetValStr = Report.Getstr_offEvent;
            ReportPropertiesPanel.GetItem(8).GetValStr = Report.Getstr_Average;
            ReportPropertiesPanel.GetItem(9).GetValStr = Report.Getstr_MaxVal;
            ReportPropertiesPanel.GetItem(10).GetValStr = Report.Getstr_MinVal;
            ReportPropertiesPanel.GetItem(11).GetValStr = Report.Getstr_SummIntegr;
            ReportPropertiesPanel.GetItem(12).GetValStr = Report.Getstr_RepPeriod;
            ReportPropertiesPanel.GetItem(12).ItemObject = new Menu_SetListVal_Handler(Report.Set_RepPeriod);
            ReportPropertiesPanel.GetItem(12).ItemObjectCollection = Constants_Enums.RepPeriod;
            ReportPropertiesPanel.GetItem(13).GetValStr = Report.Get_SyncTime;
            ReportPropertiesPanel.GetItem(13).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Report.Set_SyncTime);
            // Items 2, 15 and 20 are not bound here. Item 14 shows the sync object that
            // AddSygnalData sets.
            ReportPropertiesPanel.GetItem(14).GetValStr = Report.Get_strSyncObject;
            ReportPropertiesPanel.GetItem(16).GetValStr = Report.Getstr_IntegrOn;
            ReportPropertiesPanel.GetItem(16).ItemObject = new Menu_SetListVal_Handler(Report.Set_IntegrOn);
            ReportPropertiesPanel.GetItem(16).ItemObjectCollection = Constants_Enums.OnOff;
            ReportPropertiesPanel.GetItem(17).GetValStr = Report.Getstr_IntegrNegFlow;
            ReportPropertiesPanel.GetItem(17).ItemObject = new Menu_SetListVal_Handler(Report.Set_IntegrNegFlow);
            ReportPropertiesPanel.GetItem(17).ItemObjectCollection = Constants_Enums.OnOff;
            ReportPropertiesPanel.GetItem(18).GetValStr = Report.Getstr_TimeScale;
            ReportPropertiesPanel.GetItem(18).ItemObject = new Menu_SetListVal_Handler(Report.Set_TimeScale);
            ReportPropertiesPanel.GetItem(18).ItemObjectCollection = Constants_Enums.TimeScale;
            ReportPropertiesPanel.GetItem(19).GetValStr = Report.Get_RazmInt;
            ReportPropertiesPanel.GetItem(19).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Report.Set_RazmInt);
            ReportPropertiesPanel.GetItem(21).GetValStr = Report.Getstr_ReportState;
            ReportPropertiesPanel.GetItem(21).ItemObject = new Menu_SetListVal_Handler(Report.Set_ReportState);
            ReportPropertiesPanel.GetItem(21).ItemObjectCollection = Constants_Enums.OnOff;
            // Item 22 gets the report itself, which DelReport casts back.
            ReportPropertiesPanel.GetItem(22).ItemObject = item.ItemObject;

            return true;
        }

        #endregion

        #region ReportDataListPanel

        /// <summary>
        /// Lists every device report, one per slot, each linked to ReportPropertiesPanel, following
        /// the same scheme as the event list.
        /// </summary>
        private void BeforeRedrawReportListPanel(SubMenuPanel panel)
        {
            MenuItemClass item;
            int cnt;

            panel.CanAdded = true;

            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            cnt = 0;
            lock (Device.Report.SyncRoot)
            {
                if (Device.Report.Count > 0)
                {
                    foreach (ReportClass Report in Device.Report)
                    {
                        item = panel.GetItem(cnt);
                        if (item == null) break;
                        item.Name = Report.Name;
                        item.NextPanel = ReportPropertiesPanel;
                        item.ItemObject = Report;
                        item.Visible = true;
                        cnt++;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the report data panel from the Data list of the report selected in
        /// ReportListPanel. The foreach casts entries to PenClass, and any exception is swallowed.
        /// </summary>
        private void BeforeRedrawReportDataListPanel(SubMenuPanel panel)
        {
            try
            {
                ReportClass Report = (ReportClass)ReportListPanel.SelectedItem.ItemObject;

                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }

                MenuItemClass item;
                int cnt = 0;
                lock (Report.Data.SyncRoot)
                {
                    foreach (PenClass ReportData in Report.Data)
                    {
                        item = panel.GetItem(cnt);
                        if (item == null) break;
                        item.Name = ReportData.Name;
                        item.ItemObject = ReportData;
                        if (ReportData != null) item.Visible = true;
                        cnt++;
                    }
                }
            }
            catch { }
        }

        #endregion

        #region ScreenPropertiesPanel

        /// <summary>
        /// Binds the screen properties panel to the selected screen and titles it with a fixed
        /// prefix and the screen's name.
        /// </summary>
        private void BeforeRedrawScreenPropertiesPanel(SubMenuPanel panel)
        {

            panel.ParentItem = ScreenListPanel.SelectedItem;
            panel.Name = "Экран: " + panel.ParentItem.Name;
        }

        /// <summary>
        /// Saves a changed screen by calling SaveSettings(false), and shows the save-error warning
        /// if it returns false.
        /// </summary>
        void OnExitScreenPropertiesPanel()
        {

            if (ScreenPropertiesPanel.Changed == true)
            {
                ScreenClass Screen = (ScreenClass)ScreenPropertiesPanel.ParentItem.ItemObject;
                if (Screen.SaveSettings(false) == false)
                {
                    Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
                    ScreenPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                }
            }
        }

        #endregion

        #endregion
    }
}
