/*
 * Connects the pen editing menus to the pen objects. Before a list or property panel is drawn, its
 * items are bound to the selected pen's setpoints (Ust) or trends, with getter delegates for
 * display and setter delegates for editing. The add, delete and copy handlers change the pen
 * collections, save them and redraw the panels. Handlers reach their pen by walking
 * ParentItem/ParentPanel chains, so they depend on how the menu panels are nested. The Ust, Trend
 * and Pen collections are locked through SyncRoot while a list is filled, and Pen also while a pen
 * is removed. After a modal Message or AddDataForm closes, only the area it covered is repainted
 * with RedrawIfIntersect.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using SELVETIX.Variables;
using MenuVALMETRA;
using Menu.VirtualKeyboard;
using Menu;

namespace RMTMenu
{
    public partial class RMT_Menu
    {
        #region Панель UstPropertiesPanel
        /// <summary>
        /// Binds the panel to the setpoint selected in UstListPanel, so that item must already
        /// carry a UstClass in ItemObject. Each item gets GetValStr for display and, in ItemObject,
        /// the setter the menu calls after an edit. Items 0, 1, 2 and 6 take a virtual keyboard
        /// handler; items 3 to 5 take a list handler plus their choices in ItemObjectCollection.
        /// </summary>
        private void BeforeRedrawUstPropertiesPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            panel.ParentItem = UstListPanel.SelectedItem;
            panel.Name = "Уставка: " + panel.ParentItem.Name;

            //Обработчики:
            panel.GetItem(0).GetValStr = ((PenClass.UstClass)(panel.ParentItem.ItemObject)).Get_Name;
            // The name goes through SetUstName, not through a setter on the setpoint like the
            // other fields.
            panel.GetItem(0).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(SetUstName);

            panel.GetItem(1).GetValStr = ((PenClass.UstClass)(panel.ParentItem.ItemObject)).Getstr_Value;
            panel.GetItem(1).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_Value);

            panel.GetItem(2).GetValStr = ((PenClass.UstClass)(panel.ParentItem.ItemObject)).Getstr_Gister;
            panel.GetItem(2).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_Gister);

            panel.GetItem(3).GetValStr = ((PenClass.UstClass)(panel.ParentItem.ItemObject)).Getstr_Type;
            panel.GetItem(3).ItemObject = new Menu_SetListVal_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_Type);
            panel.GetItem(3).ItemObjectCollection = Constants_Enums.UstType;

            panel.GetItem(4).GetValStr = ((PenClass.UstClass)(panel.ParentItem.ItemObject)).Getstr_Cost;
            panel.GetItem(4).ItemObject = new Menu_SetListVal_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_Cost);
            panel.GetItem(4).ItemObjectCollection = Constants_Enums.UstCostType;

            panel.GetItem(5).GetValStr = ((PenClass.UstClass)(panel.ParentItem.ItemObject)).Getstr_Major;
            panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_Major);
            panel.GetItem(5).ItemObjectCollection = Constants_Enums.MajorType;

            panel.GetItem(6).GetValStr = ((PenClass.UstClass)(panel.ParentItem.ItemObject)).Getstr_TimeOut;
            panel.GetItem(6).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_TimeOut);

            // Unlike items 0 to 6, item 7 carries the setpoint itself rather than a delegate, so
            // code handling that item reaches the same object.
            panel.GetItem(7).ItemObject = panel.ParentItem.ItemObject;  //Ссылка на секунд. объект.
        }
        /// <summary>
        /// Saves the edited setpoint with SaveSettings only if the panel's Changed flag is set. If
        /// SaveSettings returns false, a warning is shown.
        /// </summary>
        private void OnExitUstPropertiesPanel()
        {
            //При выходе из панели:
            if (UstPropertiesPanel.Changed)
            {
                PenClass.UstClass SettedUst = (PenClass.UstClass)UstPropertiesPanel.ParentItem.ItemObject;
                if (!SettedUst.SaveSettings())
                {
                    this.Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, (byte)0x01);
                    // The closed message box's bounds are passed so the parent list panel repaints
                    // only the area it overlapped.
                    UstPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                }
            }
        }
        #endregion

        #region Панель TrdPropertiesPanel
        /// <summary>
        /// Renames the trend being edited, refusing a name already used by another trend of the
        /// same pen. The trend is found from TrdPropertiesPanel.SelectedItem through its panel's
        /// ParentItem, which BeforeRedrawTrdPropertiesPanel sets. Example: with trends "T1" and
        /// "T2", renaming T2 to "T1" warns and returns unchanged, while renaming T2 to "T2" passes
        /// because the trend itself is skipped.
        /// </summary>
        private void SetTrdName(String Name)
        {
            MenuVALMETRA.MenuItemClass item = TrdPropertiesPanel.SelectedItem;
            PenClass.TrendClass ch = (PenClass.TrendClass)item.ParentPanel.ParentItem.ItemObject;
            foreach (PenClass.TrendClass chr in ch.ParentPen.Trend)
            {
                if (chr != ch && chr.Name == Name)
                {
                    this.Message.ShowDialog(Constants_Enums.UnicNameText, Constants_Enums.WarningCaption, (byte)0x01);
                    PenPropertiesPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));

                    return;
                }
            }
            // The DBName is captured before Set_Name, as for pens, so DataBase.Update gets both
            // the renamed trend and the name its stored data was kept under.
            string Old_DBName = ch.DBName;
            ch.Set_Name(Name);
            Device.DataBase.Update(ch, Old_DBName);
        }
        /// <summary>
        /// Uses the same binding scheme as the setpoint panel, for the trend selected in
        /// TrdListPanel. Items 0, 1 and 3 use the virtual keyboard, item 2 picks from
        /// Constants_Enums.TrendType, and item 4 holds the trend object itself.
        /// </summary>
        private void BeforeRedrawTrdPropertiesPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            panel.ParentItem = TrdListPanel.SelectedItem;
            panel.Name = "Тренд: " + panel.ParentItem.Name;
      
            //Обработчики:
            panel.GetItem(0).GetValStr = ((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Get_Name;
            // Name edits go through SetTrdName so the duplicate check and the database update both
            // run.
            panel.GetItem(0).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(SetTrdName);

            panel.GetItem(1).GetValStr = ((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Getstr_Value;
            panel.GetItem(1).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Set_Value);

            panel.GetItem(2).GetValStr = ((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Getstr_Type;
            panel.GetItem(2).ItemObject = new Menu_SetListVal_Handler(((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Set_Type);
            panel.GetItem(2).ItemObjectCollection = Constants_Enums.TrendType;

            panel.GetItem(3).GetValStr = ((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Getstr_TimeTrend;
            panel.GetItem(3).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Set_TimeTrend);

            panel.GetItem(4).ItemObject = panel.ParentItem.ItemObject;      //Ссылка на секунд. объект.
        }
        /// <summary>
        /// Trend counterpart of OnExitUstPropertiesPanel: it saves on exit when Changed is set and
        /// warns if SaveSettings returns false.
        /// </summary>
        private void OnExitTrdPropertiesPanel()
        {
            //При выходе из панели:
            if (TrdPropertiesPanel.Changed)
            {
                PenClass.TrendClass SettedTrend = (PenClass.TrendClass)TrdPropertiesPanel.ParentItem.ItemObject;
                if (!SettedTrend.SaveSettings())
                {
                    this.Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, (byte)0x01);
                    TrdPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                }
            }
        }
        #endregion

        #region Панель списка УставокUstListPanel
        /// <summary>
        /// Adds a setpoint with an empty name to the pen found two panel levels up: the list
        /// panel's ParentItem, then that panel's ParentItem, whose ItemObject is the pen. Example:
        /// with MaxUstCount 8 and 8 setpoints, the limit warning is shown and false is returned.
        /// With 7, an eighth is added, saved and the list is redrawn.
        /// </summary>
        private bool AddUst(MenuVALMETRA.MenuItemClass item)
        {
            PenClass SettedPen = (PenClass)(item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject);
            if (SettedPen.Ust.Count < SettedPen.MaxUstCount)
            {
                SettedPen.AddUst("");
                ((PenClass.UstClass)(SettedPen.Ust[SettedPen.Ust.Count - 1])).SaveSettings();
                item.ParentPanel.Redraw();
                return true;
            }
            Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, (byte)0x01);
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));

            return false;
        }
        /// <summary>
        /// Rebuilds the setpoint list from the pen's Ust collection on every redraw, and CanAdded
        /// lets the panel offer adding. Every item except the last one (index ItemsCount - 1) is
        /// first hidden and unbound, so a setpoint removed since the last draw leaves no stale
        /// entry.
        /// </summary>
        private void BeforeRedrawUstListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            panel.CanAdded = true;
            //Убрать из списка все:
            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }

            //Заполнить список:
            MenuVALMETRA.MenuItemClass SettedElem;
            int i2;
            // Locking SyncRoot keeps other code that locks the same object from changing Ust while
            // the foreach enumerates it.
            lock (((PenClass)(panel.ParentItem.ParentPanel.ParentItem.ItemObject)).Ust.SyncRoot)
            {
                if (((PenClass)(panel.ParentItem.ParentPanel.ParentItem.ItemObject)).Ust.Count > 0)
                {
                    i2 = 0;
                    foreach (PenClass.UstClass UState in ((PenClass)(panel.ParentItem.ParentPanel.ParentItem.ItemObject)).Ust)
                    {
                        SettedElem = panel.GetItem(i2);
                        // When GetItem returns null, the loop stops, so setpoints beyond the
                        // panel's items are not listed.
                        if (SettedElem == null) break;
                        SettedElem.Name = UState.Name;
                        // Each shown entry opens UstPropertiesPanel, which takes its setpoint from
                        // this item's ItemObject via UstListPanel.SelectedItem.
                        SettedElem.NextPanel = UstPropertiesPanel;
                        SettedElem.ItemObject = UState;
                        SettedElem.Visible = true;
                        i2++;
                    }
                }
            }
        }

        #endregion
        #region Панель списка ТрендовTrdListPanel
        /// <summary>
        /// Trend counterpart of AddUst, limited by MaxTrendCount. The new trend is the last in
        /// Trend and is saved at once.
        /// </summary>
        private bool AddTrd(MenuVALMETRA.MenuItemClass item)
        {
            PenClass SettedPen = (PenClass)(item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject);
            if (SettedPen.Trend.Count < SettedPen.MaxTrendCount)
            {
                SettedPen.AddTrend("");
                ((PenClass.TrendClass)(SettedPen.Trend[SettedPen.Trend.Count - 1])).SaveSettings();
                item.ParentPanel.Redraw();
                return true;
            }
            Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, (byte)0x01);
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            return false;
        }
        /// <summary>
        /// Same rebuild as BeforeRedrawUstListPanel, over the pen's Trend collection, with each
        /// entry opening TrdPropertiesPanel.
        /// </summary>
        private void BeforeRedrawTrdListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            panel.CanAdded = true;
            //Убрать из списка все:
            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }

            //Заполнить список:
            MenuVALMETRA.MenuItemClass SettedElem;
            int i2;
            lock (((PenClass)(panel.ParentItem.ParentPanel.ParentItem.ItemObject)).Trend.SyncRoot)
            {
                if (((PenClass)(panel.ParentItem.ParentPanel.ParentItem.ItemObject)).Trend.Count > 0)
                {
                    i2 = 0;
                    foreach (PenClass.TrendClass UState in ((PenClass)(panel.ParentItem.ParentPanel.ParentItem.ItemObject)).Trend)
                    {
                        SettedElem = panel.GetItem(i2);
                        if (SettedElem == null) break;
                        SettedElem.Name = UState.Name;
                        SettedElem.NextPanel = TrdPropertiesPanel;
                        SettedElem.ItemObject = UState;
                        SettedElem.Visible = true;
                        i2++;
                    }
                }
            }
        }
       
        #endregion

        #region UstListPanel и TrdListPanel устройства
        /// <summary>
        /// Deletes the setpoint in item.ItemObject after a Yes in the confirm dialog, provided the
        /// pen found three levels up still has setpoints. The object is flagged Deleted, its
        /// settings are removed, and it is taken out of Ust. The index removed is SelectedIndex of
        /// the panel two steps up the chain, so that panel's items must be in Ust order. Returns
        /// false on No or when Ust is empty.
        /// </summary>
        private bool DelUst(MenuVALMETRA.MenuItemClass item)
        {
            if (Message.ShowDialog(Constants_Enums.DelUstStrText, Constants_Enums.DelUstStrCaption, (byte)0x00) == DialogResult.Yes && ((PenClass)(item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject)).Ust.Count > 0)
            {
                PenClass.UstClass SettedUst = (PenClass.UstClass)item.ItemObject;
                SettedUst.Deleted = true;
                SettedUst.DeleteSettings();
                SettedUst.ParentPen.Ust.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                // The event text can still use the setpoint's pen and name after RemoveAt, because
                // SettedUst keeps the reference.
                Device.SendEvent(SettedUst.ParentPen.Name + "." + SettedUst.Name + "->Уставка удалена.");
                // The two upper panels are closed, and the panel above them is redrawn so the
                // deleted entry no longer shows.
                item.ParentPanel.ParentItem.ParentPanel.FillHide();
                item.ParentPanel.Hide();
                item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Redraw();
                return true;
            }

            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));

            return false;
        }
        /// <summary>
        /// Trend counterpart of DelUst, with the same panel chain, the same confirmation and the
        /// same index rule applied to Trend.
        /// </summary>
        private bool DelTrd(MenuVALMETRA.MenuItemClass item)
        {
            if (Message.ShowDialog(Constants_Enums.DelTrendStrText, Constants_Enums.DelTrendStrCaption, (byte)0x00) == DialogResult.Yes && ((PenClass)(item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject)).Trend.Count > 0)
            {
                PenClass.TrendClass SettedTend = (PenClass.TrendClass)item.ItemObject;
                SettedTend.Deleted = true;
                SettedTend.DeleteSettings();
                SettedTend.ParentPen.Trend.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                Device.SendEvent(SettedTend.ParentPen.Name + "." + SettedTend.Name + "->Тренд удален.");
                item.ParentPanel.ParentItem.ParentPanel.FillHide();
                item.ParentPanel.Hide();
                item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Redraw();
                return true;
            }

            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));

            return false;
        }
        #endregion

        #region Функции для работы с дополнительными данными и панелей работы с ними#
        /// <summary>
        /// Opens AddDataForm for the pen bound to PenPropertiesPanel while Data.Count is below
        /// MaxDataCount. The form receives the pen and does the adding. Returns true once the form
        /// has been shown, whatever the user did in it.
        /// </summary>
        private bool AddPenData(MenuVALMETRA.MenuItemClass item)
        {
            PenClass SettedPen = (PenClass)(this.PenPropertiesPanel.ParentItem.ItemObject);
            if (SettedPen.Data.Count < SettedPen.MaxDataCount)
            {
                // Starts the form just right of the clicked item with a 5-pixel overlap, at the
                // item's top. Example: an item at X 10, width 200, Y 40 puts the form at (205,
                // 40).
                AddDataForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
                AddDataForm.ShowDialog(SettedPen);  //Форма занимет свое место, вычисляемое в процедуре показа.
                // Location is read again after ShowDialog, so the repaint covers where the form
                // actually ended up.
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(AddDataForm.Location.X, AddDataForm.Location.Y, AddDataForm.Size.Width, AddDataForm.Size.Height));
                return true;
            }
            this.Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, (byte)0x01);
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            return false;
        }

        /// <summary>
        /// After confirmation, removes the data entry at the panel's SelectedIndex from the pen in
        /// PenPropertiesPanel, then calls FillHide on the list. Returns true even when the user
        /// answers No, and false only if an exception is thrown.
        /// </summary>
        private bool DelPenData(MenuVALMETRA.MenuItemClass item)
        {
            try
            {
                if (Message.ShowDialog(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, (byte)0x00) == DialogResult.Yes)
                {
                    PenClass SettedPen = (PenClass)(this.PenPropertiesPanel.ParentItem.ItemObject);
                    SettedPen.RemoveDataAt(item.ParentPanel.SelectedIndex);
                    item.ParentPanel.FillHide();
                }
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Copies the pen selected in PenListPanel onto the pen bound to the clicked copy-list
        /// item, then saves the target with SaveSettings(false). A No answer returns true without
        /// copying; any exception returns false.
        /// </summary>
        private bool CopyPenData(MenuVALMETRA.MenuItemClass item)
        {
            try
            {
                if (Message.ShowDialog(Constants_Enums.CopyChDataStrText, Constants_Enums.CopyChDataStrCaption, (byte)0x00) == DialogResult.Yes)
                {
                    PenClass SelectedPen = (PenClass)this.PenListPanel.SelectedItem.ItemObject;
                    PenClass TargetPen = (PenClass)item.ItemObject;

                    SelectedPen.CopyTo(TargetPen);
                    TargetPen.SaveSettings(false);
                }
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Lists every pen except the one selected in PenListPanel as a copy target, so a pen is
        /// never offered as a target for itself. The index m advances only for listed pens.
        /// Example: pens A, B and C with B selected give item 0 = A and item 1 = C. An exception
        /// ends the fill silently.
        /// </summary>
        private void BeforeRedrawCopyPenListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            try
            {
                PenClass SelectedPen = (PenClass)this.PenListPanel.SelectedItem.ItemObject;

                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }

                MenuVALMETRA.MenuItemClass SettedElem;
                int m = 0;
                lock (Device.Pen.SyncRoot)
                {
                    foreach (PenClass chg in Device.Pen)
                    {
                        if (chg != SelectedPen)
                        {
                            SettedElem = panel.GetItem(m);
                            if (SettedElem == null) break;
                            SettedElem.Name = chg.Name;
                            SettedElem.ItemObject = chg;
                            if (chg != null) SettedElem.Visible = true;
                            m++;
                        }
                    }
                }
            }
            catch { }
        }

        #endregion
        #region Перья#
        /// <summary>
        /// Adds a pen with an empty name and saves it. It refuses when Device.LowMemory is set or
        /// when MaxPenCount is reached; each refusal shows its own warning and returns false.
        /// </summary>
        private bool AddPen(MenuVALMETRA.MenuItemClass item)
        {
            Thread.Sleep(10);   //Ждать запись настроек пера перед записью памяти.
            if (Device.LowMemory)//Все уставки запишутся сами даже при нехватке памяти, но потом если выйти, то будет большая задержка запуска. :(
            {
                this.Message.ShowDialog(Constants_Enums.MemWarningText, Constants_Enums.WarningCaption, (byte)0x01);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));

                return false;
            }
            if (Device.Pen.Count < Device.MaxPenCount)
            {
                // Device.AddPen returns the new pen, so it is saved directly rather than looked up
                // by index as new setpoints and trends are.
                PenClass Pen = Device.AddPen("");

                Pen.SaveSettings(false);
                item.ParentPanel.Redraw();
                return true;
            }
            Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, (byte)0x01);
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            return false;
        }

        /// <summary>
        /// Deletes the pen in item.ItemObject after confirmation, and only while Device.Pen is not
        /// empty. The pen is removed at SelectedIndex of the panel two steps up, which must follow
        /// Device.Pen order. Both locks are taken in this order, Pen.SyncRoot then
        /// SyncDelPenArhObj, and code that needs both should take them the same way.
        /// </summary>
        private bool DelPen(MenuVALMETRA.MenuItemClass item)
        {
            if (Message.ShowDialog(Constants_Enums.DelPenStrText, Constants_Enums.DelPenStrCaption, (byte)0x00) == DialogResult.Yes)
            {
                lock (Device.Pen.SyncRoot) //Для того, чтоб перо нельзя было подцепить, когда удаляется.
                {
                    if (Device.Pen.Count > 0)
                    {
                        //Чтоб не удалялись данные при удалении, которые еще не успели записаться. 
                        //Могут вылететь потому что уже не работает обработчик удаления.
                        lock (Device.SyncDelPenArhObj)
                        {
                            ((PenClass)(item.ItemObject)).SetDeleted();
                            ((PenClass)(item.ItemObject)).DeleteSettings();
                            Device.Pen.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                        }
                        // The event uses the name of the list item that opened this panel, and it
                        // is read before the panels are hidden.
                        Device.SendEvent(item.ParentPanel.ParentItem.Name + "->Перо удалено.");
                        item.ParentPanel.ParentItem.ParentPanel.FillHide();
                        item.ParentPanel.Hide();
                        return true;
                    }
                }
            }

            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));

            return false;
        }
        #endregion
        #region Редактирование свойств пера PenPropertiesPanel и дочерних панелей свойств
        /// <summary>
        /// Renames the pen being edited in PenPropertiesPanel, refusing a name another pen in
        /// Device.Pen already has. The duplicate check and the database update follow the same
        /// sequence as SetTrdName, but across all pens.
        /// </summary>
        private void SetPenName(String Name)
        {
            MenuVALMETRA.MenuItemClass item = PenPropertiesPanel.SelectedItem;
            PenClass ch = (PenClass)item.ParentPanel.ParentItem.ItemObject;
            foreach (PenClass chr in Device.Pen)
            {
                if (chr != ch && chr.Name == Name)
                {
                    this.Message.ShowDialog(Constants_Enums.UnicNameText, Constants_Enums.WarningCaption, (byte)0x01);
                    PenPropertiesPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));

                    return;
                }
            }

            String Old_DBName = ch.DBName;

            ch.Set_Name(Name);//Поменяется и имя базы данных, по которому найдется ранее архивированные данные.
            Device.DataBase.Update(ch, Old_DBName);
        }

        /// <summary>
        /// Tries a new calculation formula on the pen bound to PenPropertiesPanel and keeps it only
        /// if an evaluation reports no error.
        /// </summary>
        private void SetPenCalcFunc(String Func)
        {
            //Проверить разбор функции, если ошибка, то выдать сообщение и вернуть прежнюю функцию:
            MenuVALMETRA.MenuItemClass item = PenPropertiesPanel.SelectedItem;
            PenClass ch = (PenClass)item.ParentPanel.ParentItem.ItemObject;
            bool eroor;
            // Commas become points first, so "1,5*x" is stored as "1.5*x".
            Func = Func.Replace(',', '.');
            // The current formula is kept so it can be put back if the trial evaluation fails.
            string OldCalc = ch.Get_Calc();
            ch.Set_Calc(Func);
            // The function is evaluated once only to get the error flag; the result is thrown
            // away. On error the previous formula is put back.
            ch.Func.GetFuncResult(out eroor);
            if (eroor)
            {
                ch.Set_Calc(OldCalc);
                // LastError is appended to the warning so the user sees why the formula was
                // rejected.
                this.Message.ShowDialog(Constants_Enums.ErrFuncText + ch.Func.LastError, Constants_Enums.WarningCaption, (byte)0x01);
                PenPropertiesPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            }
        }

        #endregion
    }
}
