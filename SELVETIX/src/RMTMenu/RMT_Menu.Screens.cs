namespace RMTMenu
{
    using Menu.VirtualKeyboard;
    using MenuVALMETRA;
    using SELVETIX;
    using SELVETIX.Variables;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    
    public partial class RMT_Menu
    {
        /// <summary>
        /// Binds each row of the report property panel to the chosen report's getters and setters.
        /// Rows 5 to 11 and 14 get only a getter, so they show values with no setter bound here.
        /// Rows 2, 15 and 20 are left untouched. Row 3 writes through SetReportCalcFunc instead of
        /// the report, and row 22 receives the report object itself.
        /// </summary>
        private bool ExecuteReport(MenuItemClass item)
        {
            this.ReportPropertiesPanel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Get_Name);
            this.ReportPropertiesPanel.GetItem(0).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((ReportClass) item.ItemObject).Set_Name);
            this.ReportPropertiesPanel.GetItem(1).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_ReportType);
            this.ReportPropertiesPanel.GetItem(1).ItemObject = new Menu_SetListVal_Handler(((ReportClass) item.ItemObject).Set_ReportType);
            this.ReportPropertiesPanel.GetItem(1).ItemObjectCollection = Constants_Enums.ReportType;
            this.ReportPropertiesPanel.GetItem(3).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Get_Calc);
            this.ReportPropertiesPanel.GetItem(3).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(this.SetReportCalcFunc);
            this.ReportPropertiesPanel.GetItem(4).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Get_Razm);
            this.ReportPropertiesPanel.GetItem(4).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((ReportClass) item.ItemObject).Set_Razm);
            this.ReportPropertiesPanel.GetItem(5).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_Value);
            this.ReportPropertiesPanel.GetItem(6).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_onEvent);
            this.ReportPropertiesPanel.GetItem(7).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_offEvent);
            this.ReportPropertiesPanel.GetItem(8).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_Average);
            this.ReportPropertiesPanel.GetItem(9).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_MaxVal);
            this.ReportPropertiesPanel.GetItem(10).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_MinVal);
            this.ReportPropertiesPanel.GetItem(11).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_SummIntegr);
            this.ReportPropertiesPanel.GetItem(12).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_RepPeriod);
            this.ReportPropertiesPanel.GetItem(12).ItemObject = new Menu_SetListVal_Handler(((ReportClass) item.ItemObject).Set_RepPeriod);
            this.ReportPropertiesPanel.GetItem(12).ItemObjectCollection = Constants_Enums.RepPeriod;
            this.ReportPropertiesPanel.GetItem(13).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Get_SyncTime);
            this.ReportPropertiesPanel.GetItem(13).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((ReportClass) item.ItemObject).Set_SyncTime);
            this.ReportPropertiesPanel.GetItem(14).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Get_strSyncObject);
            this.ReportPropertiesPanel.GetItem(16).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_IntegrOn);
            this.ReportPropertiesPanel.GetItem(16).ItemObject = new Menu_SetListVal_Handler(((ReportClass) item.ItemObject).Set_IntegrOn);
            this.ReportPropertiesPanel.GetItem(16).ItemObjectCollection = Constants_Enums.OnOff;
            this.ReportPropertiesPanel.GetItem(17).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_IntegrNegFlow);
            this.ReportPropertiesPanel.GetItem(17).ItemObject = new Menu_SetListVal_Handler(((ReportClass) item.ItemObject).Set_IntegrNegFlow);
            this.ReportPropertiesPanel.GetItem(17).ItemObjectCollection = Constants_Enums.OnOff;
            this.ReportPropertiesPanel.GetItem(18).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_TimeScale);
            this.ReportPropertiesPanel.GetItem(18).ItemObject = new Menu_SetListVal_Handler(((ReportClass) item.ItemObject).Set_TimeScale);
            this.ReportPropertiesPanel.GetItem(18).ItemObjectCollection = Constants_Enums.TimeScale;
            this.ReportPropertiesPanel.GetItem(19).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Get_RazmInt);
            this.ReportPropertiesPanel.GetItem(19).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(((ReportClass) item.ItemObject).Set_RazmInt);
            this.ReportPropertiesPanel.GetItem(21).GetValStr = new Menu_GetStrVal_Handler(((ReportClass) item.ItemObject).Getstr_ReportState);
            this.ReportPropertiesPanel.GetItem(21).ItemObject = new Menu_SetListVal_Handler(((ReportClass) item.ItemObject).Set_ReportState);
            this.ReportPropertiesPanel.GetItem(21).ItemObjectCollection = Constants_Enums.OnOff;
            this.ReportPropertiesPanel.GetItem(22).ItemObject = item.ItemObject;
            return true;
        }

        private void BeforeRedrawReportListPanel(SubMenuPanel panel)
        {
            panel.CanAdded = true;
            // The last item is neither hidden nor cleared here. The other slots are cleared first
            // so that items beyond the report count carry no stale report.
            for (int i = 0; i < (panel.ItemsCount - 1); i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            // The lock is held for the whole enumeration, so the collection cannot change under
            // the foreach through code that takes the same SyncRoot.
            lock (this.Device.Report.SyncRoot)
            {
                if (this.Device.Report.Count > 0)
                {
                    int num2 = 0;
                    foreach (ReportClass class2 in this.Device.Report)
                    {
                        MenuItemClass class3 = panel.GetItem(num2);
                        // Reports beyond the available items are not listed; a null item ends the
                        // loop.
                        if (class3 == null)
                        {
                            break;
                        }
                        class3.Name = class2.Name;
                        class3.NextPanel = this.ReportPropertiesPanel;
                        class3.ItemObject = class2;
                        class3.Visible = true;
                        num2++;
                    }
                }
            }
        }

        private void BeforeRedrawReportDataListPanel(SubMenuPanel panel)
        {
            // Any exception is swallowed, such as no selected report or a selection that is not a
            // ReportClass. The panel is left as far as it was filled.
            try
            {
                ReportClass itemObject = (ReportClass) this.ReportListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < (panel.ItemsCount - 1); i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                lock (itemObject.Data.SyncRoot)
                {
                    int num2 = 0;
                    foreach (PenClass class3 in itemObject.Data)
                    {
                        MenuItemClass class4 = panel.GetItem(num2);
                        if (class4 == null)
                        {
                            break;
                        }
                        class4.Name = class3.Name;
                        class4.ItemObject = class3;
                        // A null pen still takes its slot and advances the index but stays hidden,
                        // so each row keeps the position of its pen in Data.
                        if (class3 != null)
                        {
                            class4.Visible = true;
                        }
                        num2++;
                    }
                }
            }
            catch
            {
            }
        }

        private void BeforeRedrawScreenPropertiesPanel(SubMenuPanel panel)
        {
            // ParentItem is reassigned on every redraw, so the panel always follows the row
            // currently selected in the screen list.
            panel.ParentItem = this.ScreenListPanel.SelectedItem;
            panel.Name = "Экран: " + panel.ParentItem.Name;
            ScreenClass itemObject = panel.ParentItem.ItemObject as ScreenClass;
            // The pen check runs only when the panel is already visible with item 1 selected. A
            // redraw of the panel while it is hidden skips it.
            if (panel.Visible && (panel.SelectedIndex == 1))
            {
                if ((itemObject.Type == 0) && (itemObject.Pen.Count > itemObject.MaxPenCount))
                {
                    if (this.Message.ShowDialog(Constants_Enums.DelPensToMaxText, Constants_Enums.DelPensToMaxCaption, 0) == DialogResult.Yes)
                    {
                        // Pens are always removed at index MaxPenCount, so each removal shifts the
                        // next surplus pen into that slot. The loop runs Count minus MaxPenCount
                        // times. With 8 pens and a maximum of 6, it removes index 6 twice and
                        // keeps pens 0 to 5.
                        int maxPenCount = itemObject.Pen.Count;
                        int index = itemObject.MaxPenCount;
                        while (index < maxPenCount)
                        {
                            itemObject.RemovePenAt(itemObject.MaxPenCount);
                            index++;
                        }
                    }
                    else
                    {
                        // If the user declines the trim, every pen is kept and the screen switches
                        // to type 1 instead. Either way, a type 0 screen never keeps more pens
                        // than MaxPenCount past this check.
                        itemObject.Type = 1;
                    }
                }
                panel.FillHide();
                // The screen list gets focus only for the parent redraw and loses it right after.
                // This way the list is drawn in its focused state without keeping focus.
                this.ScreenListPanel.Focused = true;
                this.ScreenListPanel.ParentItem.ParentPanel.Redraw();
                this.ScreenListPanel.Focused = false;
            }
            // Items 0, 1 and 6 are never touched here, so they keep their visibility for every
            // type. An unknown type leaves every item as it was.
            switch (itemObject.Type)
            {
                case 0:
                    panel.GetItem(2).Visible = true;
                    panel.GetItem(3).Visible = true;
                    panel.GetItem(4).Visible = true;
                    panel.GetItem(5).Visible = true;
                    panel.GetItem(7).Visible = true;
                    panel.GetItem(8).Visible = true;
                    panel.GetItem(9).Visible = true;
                    panel.GetItem(10).Visible = false;
                    panel.GetItem(11).Visible = false;
                    panel.GetItem(12).Visible = false;
                    return;

                case 1:
                    panel.GetItem(2).Visible = false;
                    panel.GetItem(3).Visible = true;
                    panel.GetItem(4).Visible = true;
                    panel.GetItem(5).Visible = false;
                    panel.GetItem(7).Visible = false;
                    panel.GetItem(8).Visible = false;
                    panel.GetItem(9).Visible = false;
                    panel.GetItem(10).Visible = true;
                    panel.GetItem(11).Visible = true;
                    panel.GetItem(12).Visible = false;
                    return;

                case 2:
                    panel.GetItem(2).Visible = false;
                    panel.GetItem(3).Visible = false;
                    panel.GetItem(4).Visible = false;
                    panel.GetItem(5).Visible = false;
                    panel.GetItem(7).Visible = false;
                    panel.GetItem(8).Visible = false;
                    panel.GetItem(9).Visible = false;
                    panel.GetItem(10).Visible = false;
                    panel.GetItem(11).Visible = false;
                    panel.GetItem(12).Visible = true;
                    break;

                default:
                    return;
            }
        }

        private void OnExitScreenPropertiesPanel()
        {
            // Settings are written only when the panel reports a change. A failed save shows a
            // warning and then redraws the part of the parent panel the dialog covered.
            if (this.ScreenPropertiesPanel.Changed)
            {
                ScreenClass itemObject = this.ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass;
                if (!itemObject.SaveSettings(false))
                {
                    this.Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
                    this.ScreenPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
                }
            }
        }

        private void BeforeRedrawGraphikPanel(SubMenuPanel panel)
        {
            // The screen sits two panel levels up. Every handler is rebound on each redraw so the
            // rows act on whichever screen is current. Colour rows 3, 8 and 16 get only a getter;
            // their setters are called from ExecutePaperColor, ExecuteGridColor and
            // ExecuteGrFontColor.
            panel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_Visible);
            panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_Visible);
            panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(2).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_PaperSpeed);
            panel.GetItem(2).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_PaperSpeed);
            panel.GetItem(2).ItemObjectCollection = Constants_Enums.PaperSpeed;
            panel.GetItem(3).GetValColor = new Menu_GetColorVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getcol_PaperColor);
            panel.GetItem(5).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_GridEnable);
            panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_GridEnable);
            panel.GetItem(5).ItemObjectCollection = Constants_Enums.YesNo;
            panel.GetItem(6).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_GridStep);
            panel.GetItem(6).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_GridStep);
            panel.GetItem(7).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_ShkalaNumElements);
            panel.GetItem(7).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_ShkalaNumElements);
            panel.GetItem(8).GetValColor = new Menu_GetColorVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getcol_GridColor);
            panel.GetItem(10).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_Scale);
            panel.GetItem(10).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_Scale);
            panel.GetItem(10).ItemObjectCollection = Constants_Enums.GraphicScale;
            panel.GetItem(11).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_UstEnable);
            panel.GetItem(11).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_UstEnable);
            panel.GetItem(11).ItemObjectCollection = Constants_Enums.YesNo;
            panel.GetItem(12).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_PerfEnable);
            panel.GetItem(12).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_PerfEnable);
            panel.GetItem(12).ItemObjectCollection = Constants_Enums.YesNo;
            panel.GetItem(13).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_PenEnable);
            panel.GetItem(13).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_PenEnable);
            panel.GetItem(13).ItemObjectCollection = Constants_Enums.YesNo;
            panel.GetItem(14).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_TimeEnable);
            panel.GetItem(14).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_TimeEnable);
            panel.GetItem(14).ItemObjectCollection = Constants_Enums.YesNo;
            panel.GetItem(15).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_DateEnable);
            panel.GetItem(15).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_DateEnable);
            panel.GetItem(15).ItemObjectCollection = Constants_Enums.YesNo;
            panel.GetItem(16).GetValColor = new Menu_GetColorVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getcol_FontColor);
            panel.GetItem(17).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_DiskrEnable);
            panel.GetItem(17).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_DiskrEnable);
            panel.GetItem(17).ItemObjectCollection = Constants_Enums.YesNo;
        }

        private void OnExitGraphikPanel()
        {
            if (this.GraphikPropertiesPanel.Changed)
            {
                // The screen comes from the screen properties panel rather than from this panel's
                // own parents. Only the graphic part is saved here.
                ScreenClass.GraphicClass graphic = (this.ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass).Graphic;
                if (!graphic.SaveSettings())
                {
                    this.Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
                    this.ScreenPropertiesPanel.RedrawIfIntersect(new Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
                }
            }
        }

        private bool ExecutePaperColor(MenuItemClass item)
        {
            byte selectedIndex = (byte) item.ParentPanel.SelectedIndex;
            // The colour list's selected row is used as the colour index. A row at or past
            // ColorList.Length changes nothing but still closes the list. The screen is reached
            // three panel levels above the colour list.
            if (selectedIndex < Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_PaperColor(selectedIndex);
            }
            item.ParentPanel.Hide();
            return true;
        }

        private bool ExecuteGridColor(MenuItemClass item)
        {
            byte selectedIndex = (byte) item.ParentPanel.SelectedIndex;
            if (selectedIndex < Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_GridColor(selectedIndex);
            }
            item.ParentPanel.Hide();
            return true;
        }

        private bool ExecuteGrFontColor(MenuItemClass item)
        {
            byte selectedIndex = (byte) item.ParentPanel.SelectedIndex;
            if (selectedIndex < Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_FontColor(selectedIndex);
            }
            item.ParentPanel.Hide();
            return true;
        }

        private void BeforeRedrawGistogrammPanel(SubMenuPanel panel)
        {
            // Same binding pattern as the graphic panel. Colour row 2 gets only a getter and is
            // set through ExecuteBackColor.
            panel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Getstr_Visible);
            panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Set_Visible);
            panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(2).GetValColor = new Menu_GetColorVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Getcol_PaperColor);
            panel.GetItem(3).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Getstr_ShkalaNumElements);
            panel.GetItem(3).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Set_ShkalaNumElements);
            panel.GetItem(5).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Getstr_Scale);
            panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Set_Scale);
            panel.GetItem(5).ItemObjectCollection = Constants_Enums.GraphicScale;
            panel.GetItem(6).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Getstr_ShowTableRamka);
            panel.GetItem(6).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Set_ShowTableRamka);
            panel.GetItem(6).ItemObjectCollection = Constants_Enums.YesNo;
        }

        private void OnExitGistPanel()
        {
            if (this.GistPropertiesPanel.Changed)
            {
                ScreenClass.GistogramClass gistogram = (this.ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass).Gistogram;
                if (!gistogram.SaveSettings())
                {
                    this.Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
                    this.ScreenPropertiesPanel.RedrawIfIntersect(new Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
                }
            }
        }

        private bool ExecuteBackColor(MenuItemClass item)
        {
            byte selectedIndex = (byte) item.ParentPanel.SelectedIndex;
            if (selectedIndex < Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Set_PaperColor(selectedIndex);
            }
            item.ParentPanel.Hide();
            return true;
        }

        private void BeforeRedrawTablePanel(SubMenuPanel panel)
        {
            // Colour row 2 gets only a getter and is set through ExecuteBackTColor.
            panel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Getstr_Visible);
            panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Set_Visible);
            panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(2).GetValColor = new Menu_GetColorVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Getcol_PaperColor);
            panel.GetItem(3).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Getstr_MaxMinEnable);
            panel.GetItem(3).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Set_MaxMinEnable);
            panel.GetItem(3).ItemObjectCollection = Constants_Enums.YesNo;
            panel.GetItem(4).GetValStr = new Menu_GetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Getstr_HiLoEnable);
            panel.GetItem(4).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Set_HiLoEnable);
            panel.GetItem(4).ItemObjectCollection = Constants_Enums.YesNo;
        }

        private void OnExitTablePanel()
        {
            if (this.TablePropertiesPanel.Changed)
            {
                ScreenClass.TableClass table = (this.ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass).Table;
                if (!table.SaveSettings())
                {
                    this.Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
                    this.ScreenPropertiesPanel.RedrawIfIntersect(new Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
                }
            }
        }

        private bool ExecuteBackTColor(MenuItemClass item)
        {
            byte selectedIndex = (byte) item.ParentPanel.SelectedIndex;
            if (selectedIndex < Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Set_PaperColor(selectedIndex);
            }
            item.ParentPanel.Hide();
            return true;
        }

#if false
        private bool ExecuteMnemoProp(MenuItemClass item)
        {
            int num = 0;
            int num5 = 0;
            int num3 = 0;
            int num4 = 0;
            try
            {
                num = 0;
                num5 = MainForm.MForm.StatusBar.Height;
                num3 = Constants_Enums.ScrXres - 1;
                num4 = (Constants_Enums.ScrYres - 1) - MainForm.MForm.ControlPnl.Height;
                MainForm.MForm.MnemoToolPanel.Visible = true;
                // The area spans the full screen width and lies between the status bar and the
                // control panel. The bounds are inclusive, hence the +1. On an 800x600 screen with
                // a 20 pixel status bar and a 40 pixel control panel, it starts at (0, 20) and is
                // 800 by 540.
                MainForm.MForm.MnemoF.Show(item.ParentPanel.ParentItem.ItemObject as ScreenClass, true, num, num5, (num3 - num) + 1, (num4 - num5) + 1);
                // Key presses are redirected only after Show returns. If anything before this
                // throws, the method returns false and keys stay with the menu.
                MainForm.MForm.OnValmetraMenuKeyPressed = new OnKeyPressed(MainForm.MForm.MnemoF.MnemoScreenForm_KeyDown);
            }
            catch
            {
                return false;
            }
            return true;
        }
#endif

        private bool AddScreen(MenuItemClass item)
        {
            // MaxScreenCount caps Count exclusively. With a limit of 8, the eighth screen can be
            // added and the ninth is refused.
            if (this.Device.Screen.Count < this.Device.MaxScreenCount)
            {
                // A new screen gets an empty name and is saved at once. The save result is
                // ignored, so a failed write shows no warning here.
                ScreenClass class2 = this.Device.AddScreen("");
                class2.SaveSettings(false);
                item.ParentPanel.Redraw();
                return true;
            }
            this.Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
            // Only the area the warning dialog covered is redrawn, restoring the panel under it
            // without a full redraw.
            item.ParentPanel.RedrawIfIntersect(new Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
            return false;
        }

        private bool DelScreen(MenuItemClass item)
        {
            // The confirmation dialog is always shown. The Count check runs only after a Yes,
            // since && evaluates left to right.
            if ((this.Message.ShowDialog(Constants_Enums.DelScreenStrText, Constants_Enums.DelScreenStrCaption, 0) == DialogResult.Yes) && (this.Device.Screen.Count > 0))
            {
                (item.ItemObject as ScreenClass).DeleteSettings();
                // The screen is removed by the screen list's selected index, not by looking up
                // item.ItemObject, so Device.Screen must stay in the same order as the list rows.
                // Its stored settings are deleted first, while the object can still be reached
                // through item.ItemObject.
                this.Device.Screen.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                // The event text takes the screen name from its list row before the list is
                // refilled.
                this.Device.SendEvent(item.ParentPanel.ParentItem.Name + "->Экран удалён.");
                item.ParentPanel.ParentItem.ParentPanel.FillHide();
                item.ParentPanel.Hide();
                return true;
            }
            // The area under the confirmation dialog is redrawn whether the user answered No or
            // the screen list was empty.
            item.ParentPanel.RedrawIfIntersect(new Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
            return false;
        }
    }
}
