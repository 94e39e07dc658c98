/*
 * Binds menu panels of a device configuration UI to live data objects and reacts to actions on
 * them. The list panels (peripheral devices, channels, copy targets) are rebuilt before each
 * redraw by walking `Device.Periferals` and each device's `Channal` collection under their
 * `SyncRoot` locks, storing the data object in each item's `ItemObject`. The property panels copy
 * display sources into item `GetValStr` and put setter delegates (keyboard entry, list choice or
 * time entry) in `ItemObject`, with option lists in `ItemObjectCollection`. The device open in the
 * peripheral properties panel is found through `ParentItem` links, so
 * `BeforeRedrawPerifPropertiesPanel` must run before the channel list or the exit save can find
 * it. Exit handlers save only when the panel reports `Changed`; after every modal message, the
 * area the dialog covered is redrawn.
 */
using System;
using System.Drawing;
using SELVETIX.Variables;
using System.IO;
using SELVETIX;
using MenuVALMETRA;
using Menu.VirtualKeyboard;

namespace RMTMenu
	{
    public partial class RMT_Menu
        {
        //*****************************************************************************
        //функции обработки действий над выбранным объектом просмотра панели каналов
        private bool ExecuteChannal(MenuItemClass item)
            {
            // Fills the channel properties panel from the channel in the chosen item, by fixed
            // item index. Items with a `VirtualKeyboardFullForm.Set_Val_Handler` are edited as
            // text; items with a `Menu_SetListVal_Handler` pick from the collection set beside
            // them. Items 1, 2, 4, 5 and 16 get only a display source here. Indexes 3, 6, 20 and
            // 23 are not touched, so the panel layout must keep these positions. Nothing is
            // caught: an item whose object is not a channel makes the `as` casts yield null and
            // the binding throws.
            ChanPropertiesPanel.GetItem(0).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_Name;
            ChanPropertiesPanel.GetItem(0).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Name);
            ChanPropertiesPanel.GetItem(1).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_Number;
            ChanPropertiesPanel.GetItem(2).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_sType;
            ChanPropertiesPanel.GetItem(4).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Val;
            ChanPropertiesPanel.GetItem(5).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SLineState;
            ChanPropertiesPanel.GetItem(7).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_Stypedat;
            // The sensor type, scheme, quadratic correction, linearization and correction-enable
            // items take a list handler together with the list it chooses from.
            ChanPropertiesPanel.GetItem(7).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_typedat);
            ChanPropertiesPanel.GetItem(7).ItemObjectCollection = Constants_Enums.ChanDatType;
            ChanPropertiesPanel.GetItem(8).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SSxema;
            ChanPropertiesPanel.GetItem(8).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Sxema);
            ChanPropertiesPanel.GetItem(8).ItemObjectCollection = Constants_Enums.ChanSxema;
            ChanPropertiesPanel.GetItem(9).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SUsr;
            ChanPropertiesPanel.GetItem(9).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Usr);
            ChanPropertiesPanel.GetItem(10).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SR0;
            ChanPropertiesPanel.GetItem(10).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_R0);
            ChanPropertiesPanel.GetItem(11).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SRprov;
            ChanPropertiesPanel.GetItem(11).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Rprov);
            ChanPropertiesPanel.GetItem(12).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SDiapMax;
            ChanPropertiesPanel.GetItem(12).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_DiapMax);
            ChanPropertiesPanel.GetItem(13).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SDiapMin;
            ChanPropertiesPanel.GetItem(13).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_DiapMin);
            ChanPropertiesPanel.GetItem(14).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SCutHi;
            ChanPropertiesPanel.GetItem(14).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_CutHi);
            ChanPropertiesPanel.GetItem(15).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SCutLo;
            ChanPropertiesPanel.GetItem(15).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_CutLow);
            ChanPropertiesPanel.GetItem(16).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_Stypecomp;
            ChanPropertiesPanel.GetItem(17).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SPcomp0;
            ChanPropertiesPanel.GetItem(17).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Pcomp0);
            ChanPropertiesPanel.GetItem(18).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SKvKor;
            ChanPropertiesPanel.GetItem(18).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_KvKor);
            ChanPropertiesPanel.GetItem(18).ItemObjectCollection = Constants_Enums.YesNo;
            ChanPropertiesPanel.GetItem(19).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SLinKvKor;
            ChanPropertiesPanel.GetItem(19).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_LinKvKor);
            ChanPropertiesPanel.GetItem(19).ItemObjectCollection = Constants_Enums.LnKvKor;
            ChanPropertiesPanel.GetItem(21).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SCorr0;
            ChanPropertiesPanel.GetItem(21).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Corr0);
            ChanPropertiesPanel.GetItem(22).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SCorrDiap;
            ChanPropertiesPanel.GetItem(22).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_CorrDiap);
            ChanPropertiesPanel.GetItem(24).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SCorrEnable;
            ChanPropertiesPanel.GetItem(24).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_CorrEnable);
            ChanPropertiesPanel.GetItem(24).ItemObjectCollection = Constants_Enums.YesNo;
            return true;
            }

        /// <summary>
        /// The channel is not taken from this item but from the item that opened the current panel
        /// (`ParentPanel.ParentItem`). Its resistance value is bound into item 0 of the panel this
        /// item opens, before that panel is shown.
        /// </summary>
        private bool ExecuteRprovPanel(MenuItemClass item)
            {
            item.NextPanel.GetItem(0).GetValStr = (item.ParentPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class).Get_SRprov;
            item.NextPanel.GetItem(0).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ParentPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class).Set_Rprov);
            return true;
            }
        /// <summary>
        /// Same pattern as `ExecuteRprovPanel`, binding the channel's compensation value into item
        /// 0 of the next panel.
        /// </summary>
        private bool ExecutePcomp0Panel(MenuItemClass item)
            {
            item.NextPanel.GetItem(0).GetValStr = (item.ParentPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class).Get_SPcomp0;
            item.NextPanel.GetItem(0).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ParentPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class).Set_Pcomp0);
            return true;
            }
        /// <summary>
        /// Binds two correction points of the parent channel: the maximum point to item 0 and the
        /// minimum point to item 1 of the next panel.
        /// </summary>
        private bool ExecuteCorrPanel(MenuItemClass item)
            {
            item.NextPanel.GetItem(0).GetValStr = (item.ParentPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class). Get_SCorrPointMax;
            item.NextPanel.GetItem(0).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ParentPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class).Set_CorrPointMax);
            item.NextPanel.GetItem(1).GetValStr = (item.ParentPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class). Get_SCorrPointMin;
            item.NextPanel.GetItem(1).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ParentPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class).Set_CorrPointMin);
            return true;
            }

        /// <summary>
        /// Copies the characteristics of the channel selected in `ChanListPanel` (source) into the
        /// channel held by the clicked item (target). The copy list panel offers only channels of
        /// the same `Type`, other than the source. Declining the dialog copies nothing but still
        /// returns true.
        /// </summary>
        private bool CopyChData(MenuItemClass item)
            {
            PeriferalsClass.Channal_class src, dst;
            // Any exception, for example a null source or target reaching `CopyTo`, makes the
            // method return false instead of propagating.
            try
                {
                //выводит сообщение подтверждения
                if (Message.ShowDialog(Constants_Enums.CopyChDataStrText, Constants_Enums.CopyChDataStrCaption, 1) == System.Windows.Forms.DialogResult.Yes)
                    {
                    //копируем данные характеристик канала
                    src = (PeriferalsClass.Channal_class)ChanListPanel.SelectedItem.ItemObject;
                    dst = (PeriferalsClass.Channal_class)item.ItemObject;
                    src.CopyTo(dst);
                    }
                // перерисовать сообщение
                item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return true;
                }
            catch
                {
                return false;
                }
            }
        //*****************************************************************************
        //функции обработки действий над выбранным объектом просмотра панели копирования данных канала
        private void BeforeRedrawCopyChListPanel(SubMenuPanel panel)
            {
            int i;
            int CopyChCount = 0;
            PeriferalsClass.Channal_class src;
            MenuItemClass item;

            try
                {
                src = (PeriferalsClass.Channal_class)ChanListPanel.SelectedItem.ItemObject;
                
                // Hides and unbinds every item except the last one (the loop stops at `ItemsCount
                // - 1`), so stale targets from a previous channel do not remain.
                for (i = 0; i < panel.ItemsCount - 1; i++)
                    {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                    }

                // Locks are taken in the order device list, then each device's channel list. Other
                // code locking both collections must use the same order.
                lock (Device.Periferals.SyncRoot)
                    {
                    foreach (PeriferalsClass per in Device.Periferals)
                        {
                        //пролистываем список каналов перефирийного устройства
                        lock (per.Channal.SyncRoot)
                            {
                            foreach (PeriferalsClass.Channal_class chan in per.Channal)
                                {
                                if (chan != src)
                                    {
                                    //если их тип совпадает
                                    if (chan.Type == src.Type)
                                        {
                                        // Items are filled in order. `GetItem` returning null
                                        // means no slots are left.
                                        item = panel.GetItem(CopyChCount);
                                        if (item != null)
                                            {
                                            //делаем элемент видимым
                                            item.Name = per.Name + " / " + chan.Name;
                                            item.ItemObject = chan;
                                            if (chan != null) item.Visible = true;
                                            CopyChCount++;
                                            }
                                        else
                                            {
                                            // This break leaves only the current device's channel
                                            // loop. Later devices still run and stop at their
                                            // first matching channel.
                                            break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            catch
                {
                return;
                }
            }
        //*****************************************************************************
        //функции обработки действий над выбранным объектом просмотра панели свойств перефирийного устройства
        private void BeforeRedrawPerifPropertiesPanel(SubMenuPanel panel)
            {
            panel.ParentItem = PerifListPanel.SelectedItem;
            panel.Name = "Устройство: " + panel.ParentItem.Name;
            }
        /// <summary>
        /// On leaving the device properties panel, saves the device's settings only if something
        /// was edited. A failed save shows a warning and repaints the parent panel where the dialog
        /// was drawn.
        /// </summary>
        private void OnExitPerifPropertiesPanel()
            {
            if (PerifPropertiesPanel.Changed)
                {
                PeriferalsClass Per = PerifPropertiesPanel.ParentItem.ItemObject as PeriferalsClass;
                if (!Per.SaveSettings(false))
                    {
                    Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
                    PerifPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                    }
                }
            }
        //*****************************************************************************
        //функции обработки действий над объектом просмотра панели списка каналов перифирийного устройства
        private void BeforeRedrawChanListPanel(SubMenuPanel panel)
            {
            int i = 0;

            MenuItemClass item;
            // All items but the last are hidden and unbound first, so a device with fewer channels
            // does not show entries left over from the previous device.
            for (i = 0; i < panel.ItemsCount - 1; i++)
                {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
                }

            lock ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as PeriferalsClass).Channal.SyncRoot)
                {
                if ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as PeriferalsClass).Channal.Count > 0)
                    {
                    //пролистываем список каналов перефирийного устройства
                    int count = 0;
                    foreach (PeriferalsClass.Channal_class chan in (panel.ParentItem.ParentPanel.ParentItem.ItemObject as PeriferalsClass).Channal)
                        {
                        // Channels beyond the number of panel items are not shown: the loop stops
                        // at the first missing item.
                        item = panel.GetItem(count);
                        if (item != null)
                            {
                            //делаем элемент видимым
                            item.Name = chan.Name;
                            item.NextPanel = ChanPropertiesPanel;
                            item.ItemObject = chan;
                            item.Visible = true;
                            count++;
                            }
                        else
                            {
                            break;
                            }
                        }
                    }
                }
            }
        //*****************************************************************************
        //функции обработки действий над выбранным объектом просмотра панели свойств перефирийного устройства
        private bool ExecutePerif(MenuItemClass item)
            {
            PerifPropertiesPanel.GetItem(0).GetValStr = (item.ItemObject as PeriferalsClass).Get_Name;
            PerifPropertiesPanel.GetItem(0).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as PeriferalsClass).Set_Name);
            PerifPropertiesPanel.GetItem(1).GetValStr = (item.ItemObject as PeriferalsClass).Get_TypeS;
            PerifPropertiesPanel.GetItem(1).ItemObjectCollection = Constants_Enums.DeviceTypeArray;
            PerifPropertiesPanel.GetItem(2).GetValStr = (item.ItemObject as PeriferalsClass).Get_Address;
            return true;
            }
        //*****************************************************************************
        //функции обработки действия над объектом просмотра панели списка перефирийных устройств
        private void BeforeRedrawPerifListPanel (SubMenuPanel panel)
            {
            panel.CanAdded = false;
            int i = 0;

            MenuItemClass item;
            for (i = 0; i < panel.ItemsCount - 1; i++)
                {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
                }

            // The device list is locked while it is walked, matching the outer lock taken in
            // `BeforeRedrawCopyChListPanel`.
            lock (Device.Periferals.SyncRoot)
                {
                if (Device.Periferals.Count > 0)
                    {
                    //пролистываем список перефирийных устройств
                    int count = 0;
                    foreach (PeriferalsClass Per in Device.Periferals)
                        {
                        item = panel.GetItem(count);
                        if (item != null)
                            {
                            //делаем элемент видимым
                            item.Name = Per.Name;
                            item.NextPanel = PerifPropertiesPanel;
                            item.ItemObject = Per;
                            item.Visible = true;
                            count++;
                            }
                        else
                            {
                            break;
                            }
                        }
                    }
                }
            }
        /// <summary>
        /// Asks whether to search for peripheral devices again and starts the search only on Yes.
        /// The dialog area is repainted either way. An exception returns false.
        /// </summary>
        private bool ExecuteRefreshPerif(MenuItemClass item)
            {
            try
                {
                // Ищем еще раз перифирию
                if (Message.ShowDialog(Constants_Enums.FindPerifCaption, Constants_Enums.WarningCaption, 0) == System.Windows.Forms.DialogResult.Yes)
                    {
                    FindPeriferals();
                    }
                // перерисовать сообщение
                item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return true;
                }
            catch
                {
                return false;
                }
            }

        /// <summary>
        /// Starts the search thread before showing the search form, so the form appears while the
        /// search is already running.
        /// </summary>
        private void FindPeriferals()
            {
            Threads.StartFindThread();
            FindForm.Show();
            }
        //*****************************************************************************
        //функции обработки действий над объектом просмотра панели свойств настроек панели
        private void BeforeRedrawSettingsPanel(SubMenuPanel panel)
            {
            if (AccessC.CurrentUser != null)
                {
                //общие настройки
                if (AccessC.CurrentUser.AccessGrantedFor((int)Access_class.Access_Indexes.__COMM_SET))
                    {
                    panel.GetItem(1).Active = true;
                    panel.GetItem(3).Visible = true;
                    panel.GetItem(4).Visible = true;
                    panel.GetItem(5).Visible = true;
                    panel.GetItem(10).Visible = true;
                    panel.GetItem(11).Visible = true;
                    panel.GetItem(12).Visible = true;
                    panel.GetItem(13).Visible = true;
                    panel.GetItem(14).Visible = true;
                    panel.GetItem(15).Visible = true;
                    }
                else
                    {
                    panel.GetItem(1).Active = false;
                    panel.GetItem(3).Visible = false;
                    panel.GetItem(4).Visible = false;
                    panel.GetItem(5).Visible = false;
                    panel.GetItem(10).Visible = false;
                    panel.GetItem(11).Visible = false;
                    panel.GetItem(12).Visible = false;
                    panel.GetItem(13).Visible = false;
                    panel.GetItem(14).Visible = false;
                    panel.GetItem(15).Visible = false;
                    }


                if (AccessC.CurrentUser.AccessGrantedFor((int)Access_class.Access_Indexes.__DATETIME))
                    {
                    panel.GetItem(6).Visible = true;
                    panel.GetItem(7).Visible = true;
                    panel.GetItem(8).Visible = true;
                    }
                else
                    {
                    panel.GetItem(6).Visible = false;
                    panel.GetItem(7).Visible = false;
                    panel.GetItem(8).Visible = false;
                    }
                if (AccessC.CurrentUser.AccessGrantedFor((int)Access_class.Access_Indexes.__CALIBRATION))	// ТЕГИ - Калибровка прибора
                    {
                    panel.GetItem(9).Visible = true;
                    }
                else
                    {
                    panel.GetItem(9).Visible = false;
                    }
                }
            panel.GetItem(0).GetValStr = Device.Get_Name;
            panel.GetItem(0).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_DeviceName);
            panel.GetItem(1).GetValStr = Device.Get_DeviceType;
            panel.GetItem(2).GetValStr = Device.Get_ZavNumber;
            panel.GetItem(4).GetValStr = Device.Get_DevAddr;
            panel.GetItem(5).GetValStr = Device.Getstr_OutCOM_BaudRate;
            panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler(Device.Set_OutCOM_BaudRate);
            panel.GetItem(5).ItemObjectCollection = Constants_Enums.ComSpeedArray;

            // The start screen item is unbound first. With no screens it keeps only its display
            // source and cannot be changed.
            panel.GetItem(11).GetValStr = Device.Getstr_StartScreen;
            panel.GetItem(11).NextPanel = null;
            panel.GetItem(11).ItemObject = null;
            if (Device.Screen.Count > 0)
                {
                panel.GetItem(11).ItemObject = new Menu_SetListVal_Handler(Device.Set_StartScreen);
                // The option list is rebuilt on each redraw from `Device.Screen`, in that order.
                // Example: three screens give a three-name list, where index i is the name of
                // screen i.
                panel.GetItem(11).ItemObjectCollection = new string[Device.Screen.Count];
                for (int i = 0; i < Device.Screen.Count; i++)
                    {
                    panel.GetItem(11).ItemObjectCollection[i] = (Device.Screen[i] as ScreenClass).Name;
                    }
                }

            panel.GetItem(12).GetValStr = Device.Getstr_ScreenScroll;
            panel.GetItem(12).ItemObject = new Menu_SetListVal_Handler(Device.Set_ScreenScroll);
            panel.GetItem(12).ItemObjectCollection = Constants_Enums.ScreenScroll;
            panel.GetItem(15).GetValStr = Device.Getstr_SWtime;
            panel.GetItem(15).ItemObject = new Menu_SetListVal_Handler(Device.Set_SWtime);
            panel.GetItem(15).ItemObjectCollection = Constants_Enums.OnOff;
            }
        /// <summary>
        /// On leaving the settings panel, saves the whole project under its current name only when
        /// something changed. A failure shows a warning and repaints the area the dialog covered.
        /// </summary>
        private void OnExitSettingsPanel()
            {
            if (SettingsPanel.Changed)
                {
                if (!Device.SaveProject(Device.PrjName, false, false))
                    {
                    Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
                    SettingsPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                    }
                }
            }
        /// <summary>
        /// Binds the recorder settings. The on/off items (1, 2, 5, 6, 8, 12) pick from `OnOff`, and
        /// item 13 picks the alarm save mode. Time items 3, 4, 9, 10, 14 and 15 get both a time
        /// getter in `ItemObject1` and a setter in `ItemObject`, so the time form can show the
        /// current value before writing a new one. Indexes 0, 7 and 11 are not bound here.
        /// </summary>
        private void BeforeRedrawRegistrPanel(SubMenuPanel panel)
            {
            //Устанавливаем свойства регстратора
            panel.GetItem(1).GetValStr = Device.Get_strDataConstSave;
            panel.GetItem(1).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataConstSave);
            panel.GetItem(1).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(2).GetValStr = Device.Get_strDataTimeSave;
            panel.GetItem(2).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataTimeSave);
            panel.GetItem(2).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(3).GetValStr = Device.Get_stronTime;
            panel.GetItem(3).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_onTime);
            panel.GetItem(3).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_onTime);
            panel.GetItem(4).GetValStr = Device.Get_stroffTime;
            panel.GetItem(4).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_offTime);
            panel.GetItem(4).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_offTime);
            panel.GetItem(5).GetValStr = Device.Get_strDataAlarmSave;
            panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataAlarmSave);
            panel.GetItem(5).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(6).GetValStr = Device.Get_strDataButtonSave;
            panel.GetItem(6).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataButtonSave);
            panel.GetItem(6).ItemObjectCollection = Constants_Enums.OnOff;

            panel.GetItem(8).GetValStr = Device.Get_strDataTimeSaveF;
            panel.GetItem(8).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataTimeSaveF);
            panel.GetItem(8).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(9).GetValStr = Device.Get_stronTimeF;
            panel.GetItem(9).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_onTimeF);
            panel.GetItem(9).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_onTimeF);
            panel.GetItem(10).GetValStr = Device.Get_stroffTimeF;
            panel.GetItem(10).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_offTimeF);
            panel.GetItem(10).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_offTimeF);
            panel.GetItem(12).GetValStr = Device.Get_strDataAlarmSaveF;
            panel.GetItem(12).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataAlarmSaveF);
            panel.GetItem(12).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(13).GetValStr = Device.Get_strDataAlarmSaveMode;
            panel.GetItem(13).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataAlarmSaveMode);
            panel.GetItem(13).ItemObjectCollection = Constants_Enums.DataAlarmSaveMode;
            panel.GetItem(14).GetValStr = Device.Get_strPredTimeF;
            panel.GetItem(14).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_PredTimeF);
            panel.GetItem(14).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_PredTimeF);
            panel.GetItem(15).GetValStr = Device.Get_strPostTimeF;
            panel.GetItem(15).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_PostTimeF);
            panel.GetItem(15).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_PostTimeF);
            }
        /// <summary>
        /// Binds the screensaver settings. Items 0 and 3 are on/off choices; items 1 and 4 get only
        /// display sources here.
        /// </summary>
        private void BeforeRedrawScrSavePanel(SubMenuPanel panel)
            {
            panel.GetItem(0).GetValStr = Device.Get_strScrSaveOnEvent;
            panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler(Device.Set_ScrSaveOnEvent);
            panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(1).GetValStr = Device.Get_strEventObject;
            panel.GetItem(3).GetValStr = Device.Get_strScrSaveOnTime;
            panel.GetItem(3).ItemObject = new Menu_SetListVal_Handler(Device.Set_ScrSaveOnTime);
            panel.GetItem(3).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(4).GetValStr = Device.Get_strWaitTime;
            }

        /// <summary>
        /// Returns true as soon as the projects folder holds at least one project that could be
        /// loaded. A project counts only if it is not the default project, not the project now
        /// open, and not the "Users" folder. Otherwise it shows the no-projects warning, repaints
        /// the dialog area and returns false. Example: if the folder contains only the default
        /// project, the current project and "Users", the result is false.
        /// </summary>
        private bool ExecuteKonfLoad(MenuItemClass item)
            {
            int pos = 0;
            if (Directory.Exists("\\Storage Card\\Projects"))
                {
                string[] names = Directory.GetDirectories("\\Storage Card\\Projects\\");
                for (int i = 0; i < names.Length; i++)
                    {
                    // Reduces each full directory path to its last segment. If the path ends in a
                    // backslash, nothing follows it, and the full path is compared as is.
                    pos = names[i].LastIndexOf("\\");
                    if ((pos + 1) < names[i].Length)
                        {
                        names[i] = names[i].Substring(pos + 1);
                        }
                    if ((names[i] != Constants_Enums.DefaultPrjName) && (names[i] != Device.PrjName) && (names[i] != "Users"))
                        {
                        return true;
                        }
                    }
                }
            Message.ShowDialog(Constants_Enums.NoProjectsText, Constants_Enums.WarningCaption, 1);
            item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            return false;
            }
        }
    }
