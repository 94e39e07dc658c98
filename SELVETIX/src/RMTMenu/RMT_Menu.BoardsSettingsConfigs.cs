/*
 * Runs the controller's settings submenus: the peripheral list and its properties, controller
 * settings, Ethernet adapter, recorder, screen saver, and saving and loading of named
 * configurations. Each BeforeRedraw handler runs before its panel is drawn. It binds items to
 * getter and setter delegates on the shared Device object and sets which items are visible or
 * active. Execute handlers run when an item is pressed; OnExit handlers apply or save changes only
 * when the panel's Changed flag is set. Configurations are subdirectories of ProjectsStorage, and
 * worker threads are stopped through Threads before a configuration is loaded or the device is
 * rebooted. After a Message dialog closes, the panel under it is redrawn over the dialog's bounds.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using MenuVALMETRA;
using Menu.VirtualKeyboard;
using Menu;
using System.Threading;
using SELVETIX;
using SELVETIX.Variables;

namespace RMTMenu
{
	public partial class RMT_Menu
	{
		#region ПАНЕЛЬ ПЕРИФЕРИЙ
        /// <summary>
        /// Процедура, выполняемая при нажатии на элемент списка периферийных устройств
        /// </summary>
        /// <param name="item">Данные элемента</param>
        /// <returns>Всегда true</returns>
        private bool ExecutePerif(MenuVALMETRA.MenuItemClass item)
        {
            // Each of the three property items reads its value from the peripheral stored on the
            // pressed list item. BeforeRedrawPerifListPanel puts that peripheral in ItemObject, so
            // the properties panel shows whichever device was chosen.
            PerifPropertiesPanel.GetItem(0).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PeriferalsClass).Get_Name);
            // The name item gets SetPerifName as its keyboard callback, not a setter on the
            // peripheral itself, so a new name is checked for uniqueness before it is stored.
            PerifPropertiesPanel.GetItem(0).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(SetPerifName);
            PerifPropertiesPanel.GetItem(1).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PeriferalsClass).Get_TypeS);
            // The type item offers DeviceTypeArray as its choices. No setter is bound here, and
            // the address item below gets only a getter.
            PerifPropertiesPanel.GetItem(1).ItemObjectCollection = SELVETIX.Variables.Constants_Enums.DeviceTypeArray;
            PerifPropertiesPanel.GetItem(2).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PeriferalsClass).Get_Address);
            return true;
        }
        /// <summary>
        /// Обработчик события задания имени для периферийного устройства
        /// </summary>
        /// <param name="Name">Имя периферийного устройства</param>
        private void SetPerifName(string Name)
        {
            MenuVALMETRA.MenuItemClass SelItem = PerifPropertiesPanel.SelectedItem;
            // Finds the peripheral being edited by walking from the selected property item to its
            // panel's parent item, whose ItemObject is the PeriferalsClass set in ExecutePerif.
            SELVETIX.Variables.PeriferalsClass CurPerif = SelItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PeriferalsClass;
            foreach (SELVETIX.Variables.PeriferalsClass Perif in Device.Periferals)
            {
                // Entries are compared by reference, so keeping a device's own current name is
                // accepted. Any other device already holding the name stops the rename.
                if (Perif != CurPerif && Perif.Name == Name)
                {
                    Message.ShowDialog(SELVETIX.Variables.Constants_Enums.UnicNameText, SELVETIX.Variables.Constants_Enums.WarningCaption, (byte)1);
                    // Repaints the part of the properties panel covered by the warning box. The
                    // method then returns without renaming.
                    PerifPropertiesPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                    return;
                }
            }
            CurPerif.Set_Name(Name);
        }
        /// <summary>
        /// Обработчик, вызываемый перед перерисовкой панели с перечнем периферийных устройств
        /// </summary>
        /// <param name="panel">Панель, вызвавшая событие</param>
		private void BeforeRedrawPerifListPanel(MenuVALMETRA.SubMenuPanel panel)
		{
            // Turns off CanAdded on the list panel before it is refilled.
            panel.CanAdded = false;
            // Hides and clears every item except the last one, which keeps its visibility and
            // object. Any slot left unused when there are fewer devices stays hidden with no
            // peripheral attached.
            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuVALMETRA.MenuItemClass Item;
            // Holds the collection's SyncRoot while enumerating, so nothing that locks the same
            // object can change the list while items are filled.
            lock (Device.Periferals.SyncRoot)
            {
                if (Device.Periferals.Count > 0)
                {
                    int j = 0;
                    foreach (SELVETIX.Variables.PeriferalsClass Perif in Device.Periferals)
                    {
                        Item = panel.GetItem(j);
                        // GetItem returns null once the panel runs out of slots. Devices beyond
                        // the slot count are then left out; for example, 12 devices with 10 fixed
                        // slots show only the first 10.
                        if (Item == null)
                        {
                            break;
                        }
                        Item.Name = Perif.Name;
                        // Each visible device item leads to the shared properties panel, and
                        // ExecutePerif binds that panel to the pressed device.
                        Item.NextPanel = PerifPropertiesPanel;
                        Item.ItemObject = Perif;
                        Item.Visible = true;
                        // A device whose LineState is 1 keeps its slot but gets the "[нет связи]"
                        // prefix and is made inactive. Any other LineState makes the item active.
                        if (Perif.LineState == 1)
                        {
                            Item.Name = "[нет связи]" + Item.Name;
                            Item.Active = false;
                        }
                        else Item.Active = true;
                        j++;
                    }
                }
            }
        }
        /// <summary>
        /// Обработчик запуска пордцедуры в процессе обнаружения периферийных устройств
        /// </summary>
        /// <param name="item">Выбранный пункт меню</param>
        /// <returns></returns>
        private bool ExecuteRefreshPerif(MenuVALMETRA.MenuItemClass item)
        {
            try
            {
                // Dialog style 0 asks a Yes/No question, and only Yes starts the search. Either
                // way the area under the dialog is redrawn.
                if (Message.ShowDialog(Constants_Enums.FindPerifCaption, Constants_Enums.WarningCaption, (byte)0) == DialogResult.Yes)
                {
                    FindPeriferals();
                }
                item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            }
            catch
            {
                // Any exception from the dialog, the search start or the redraw makes the handler
                // return false instead of propagating.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Запускает процедуру обнаружения периферийных устройств
        /// </summary>
        private void FindPeriferals()
        {
            // Starts the background search thread first, then shows FindForm.
            Threads.StartFindThread();
            FindForm.Show();
        }
		#endregion
        #region ПАНЕЛЬ НАСТРОЕК КОНТРОЛЛЕРА
        /// <summary>
        /// Обработчик, вызываемый перед перерисовкой панели настроек контроллера
        /// </summary>
        /// <param name="panel">Панель, вызвавшая событие</param>
        private void BeforeRedrawSettingsPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // If the panel is already on screen, FillHide is called on it before visibility is
            // recalculated.
            if (panel.Visible) panel.FillHide();
            
            // Visibility is set by access rights only when a user is logged in. With no user,
            // these items keep whatever visibility they had before.
            if (AccessC.CurrentUser != null)
            {
                // Right 8 makes item 0 active, not just visible, and shows most of the panel. Item
                // 19 is still hidden for the PMT69M device type.
                if (AccessC.CurrentUser.AccessGrantedFor(8))
                {
                    panel.GetItem(0).Active = true;
                    panel.GetItem(3).Visible = true;
                    panel.GetItem(4).Visible = true;
                    panel.GetItem(5).Visible = true;
                    panel.GetItem(6).Visible = true;
                    panel.GetItem(7).Visible = true;
                    panel.GetItem(8).Visible = true;
                    panel.GetItem(9).Visible = true;
                    panel.GetItem(10).Visible = true;
                    panel.GetItem(12).Visible = true;
                    panel.GetItem(16).Visible = true;
                    panel.GetItem(17).Visible = true;
                    panel.GetItem(18).Visible = true;
                    panel.GetItem(19).Visible = !(Constants_Enums.DevType == Constants_Enums.DeviceType.PMT69M);
                    panel.GetItem(20).Visible = true;
                    panel.GetItem(21).Visible = true;
                    panel.GetItem(22).Visible = true;
                    
                }
                else
                {
                    panel.GetItem(0).Active = false;
                    panel.GetItem(3).Visible = false;
                    panel.GetItem(4).Visible = false;
                    panel.GetItem(5).Visible = false;
                    panel.GetItem(6).Visible = false;
                    panel.GetItem(7).Visible = false;
                    panel.GetItem(8).Visible = false;
                    panel.GetItem(9).Visible = false;
                    panel.GetItem(10).Visible = false;
                    panel.GetItem(12).Visible = false;
                    panel.GetItem(16).Visible = false;
                    panel.GetItem(17).Visible = false;
                    panel.GetItem(18).Visible = false;
                    panel.GetItem(19).Visible = false;
                    panel.GetItem(20).Visible = false;
                    panel.GetItem(21).Visible = false;
                    panel.GetItem(22).Visible = false;
                }
                // Right 9 controls items 11, 13 and 14 alone, separate from right 8.
                if (AccessC.CurrentUser.AccessGrantedFor(9))
                {
                    panel.GetItem(11).Visible = true;
                    panel.GetItem(13).Visible = true;
                    panel.GetItem(14).Visible = true;
                    
                }
                else
                {
                    panel.GetItem(11).Visible = false;
                    panel.GetItem(13).Visible = false;
                    panel.GetItem(14).Visible = false;
                    
                }
                // Right 10 controls only item 15.
                if (AccessC.CurrentUser.AccessGrantedFor(10))
                {
                    panel.GetItem(15).Visible = true;
                }
                else
                {
                    panel.GetItem(15).Visible = false;
                }
            }
            // Runs after the access checks and overrides them. Items 9 and 10 follow ExtDevEn, so
            // with ExtDevEn equal to 1 they appear even for a user without right 8.
            if (Device.ExtDevEn == 1)
            {
                panel.GetItem(9).Visible = true;
                panel.GetItem(10).Visible = true;
            }
            else
            {
                panel.GetItem(9).Visible = false;
                panel.GetItem(10).Visible = false;
            }
            // Protocol value 0 hides items 7 and 8, whose parity and stop-bit lists are bound
            // below. Any other protocol shows them, again regardless of the access result.
            if ((byte)Device.OutCOM_Protocol == 0)
            {
                panel.GetItem(7).Visible = false;
                panel.GetItem(8).Visible = false;
            }
            else
            {
                panel.GetItem(7).Visible = true;
                panel.GetItem(8).Visible = true;
            }
            // Checked last, so item 12 is hidden on a PMT69M device even when right 8 showed it.
            if (Constants_Enums.DevType == SELVETIX.Variables.Constants_Enums.DeviceType.PMT69M)
            {
                panel.GetItem(12).Visible = false;
            }
            // Item 0 edits the device name through the on-screen keyboard. Items 1, 2, 4, 9 and 10
            // get only display getters and no setter.
            panel.GetItem(0).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_Name);
            panel.GetItem(0).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_DeviceName);

            panel.GetItem(1).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_DeviceType);
            panel.GetItem(2).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_ZavNumber);
            panel.GetItem(4).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_DevAddr);
            panel.GetItem(5).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_OutCOM_BaudRate);
            // List items take a Menu_SetListVal_Handler in ItemObject and their choices in
            // ItemObjectCollection. Items 5 to 8 use the COM speed, protocol, parity and stop-bit
            // arrays.
            panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler(Device.SetM_OutCOM_BaudRate);
            panel.GetItem(5).ItemObjectCollection = Constants_Enums.ComSpeedArray;
            panel.GetItem(6).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_OutCOM_Protocol);
            panel.GetItem(6).ItemObject = new Menu_SetListVal_Handler(Device.Set_OutCOM_Protocol);
            panel.GetItem(6).ItemObjectCollection = Constants_Enums.ComProtocolArray;
            panel.GetItem(7).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_OutCOM_Parity);
            panel.GetItem(7).ItemObject = new Menu_SetListVal_Handler(Device.Set_OutCOM_Parity);
            panel.GetItem(7).ItemObjectCollection = Constants_Enums.ComParityArray;
            panel.GetItem(8).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_OutCOM_StopBits);
            panel.GetItem(8).ItemObject = new Menu_SetListVal_Handler(Device.Set_OutCOM_StopBits);
            panel.GetItem(8).ItemObjectCollection = Constants_Enums.ComStopBitArray;
            panel.GetItem(9).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_MinAddrSearch);
            panel.GetItem(10).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_MaxAddrSearch);
            panel.GetItem(12).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_ExtDevEn);
            panel.GetItem(12).ItemObject = new Menu_SetListVal_Handler(Device.Set_ExtDevEn);
            panel.GetItem(12).ItemObjectCollection = Constants_Enums.OnOff;

            panel.GetItem(17).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_StartScreen);
            // Item 17 is reset on every redraw so that, with no screens defined, it has no setter
            // and cannot open a selection.
            panel.GetItem(17).NextPanel = null;
            panel.GetItem(17).ItemObject = null;
            if (Device.Screen.Count > 0)
            {
                panel.GetItem(17).ItemObject = new Menu_SetListVal_Handler(Device.Set_StartScreen);
                // Builds the choice list from screen names in Device.Screen order. With three
                // screens the list holds their three names, and Set_StartScreen receives the
                // chosen entry.
                panel.GetItem(17).ItemObjectCollection = new string[Device.Screen.Count];
                for (int i = 0; i < Device.Screen.Count; i++)
                {
                    panel.GetItem(17).ItemObjectCollection[i] = (Device.Screen[i] as ScreenClass).Name;
                }
            }

            panel.GetItem(18).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_ScreenScroll);
            panel.GetItem(18).ItemObject = new Menu_SetListVal_Handler(Device.Set_ScreenScroll);
            panel.GetItem(18).ItemObjectCollection = Constants_Enums.ScreenScroll;


            panel.GetItem(21).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_SWtime);
            panel.GetItem(21).ItemObject = new Menu_SetListVal_Handler(Device.Set_SWtime);
            // Items 3, 11, 13 to 16, 19, 20 and 22 get only the visibility set above and no
            // bindings here.
            panel.GetItem(21).ItemObjectCollection = Constants_Enums.OnOff;

            
		}
        #endregion
        #region ПАНЕЛЬ ETHERNET
        /// <summary>
        /// Обработчик, вызываемый перед перерисовкой панели настроек Ethernet адаптера
        /// </summary>
        /// <param name="panel">Панель, вызвавшая событие</param>
		private void BeforeRedrawEthernetPanel(MenuVALMETRA.SubMenuPanel panel)
		{
			
			// Item 0 chooses the DHCP mode from EthernetIpArray. Items 1 to 5 take typed values
			// through the on-screen keyboard, and each edit goes straight to the matching Device
			// setter.
			panel.GetItem(0).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_DHCPenable);
			panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler(Device.Set_DHCPenable);
			panel.GetItem(0).ItemObjectCollection = Constants_Enums.EthernetIpArray;

			panel.GetItem(1).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_MACaddress);
			panel.GetItem(1).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_MACaddress);

			panel.GetItem(2).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_IPaddress);
			panel.GetItem(2).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_IPaddress);
			panel.GetItem(3).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_SubnetMask);
			panel.GetItem(3).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_SubnetMask);
			panel.GetItem(4).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_Gateway);
			panel.GetItem(4).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_Gateway);
			panel.GetItem(5).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Getstr_TCPort);
			panel.GetItem(5).ItemObject = new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_TCPort);
		
		}
        /// <summary>
        /// Обработчик события нажатия на пункт "Обновить данные" панели настроек Ethernet адаптера
        /// </summary>
        /// <param name="item">Пункт, вызвавший событие</param>
        /// <returns></returns>
		private bool ExecuteEthernetPanel(MenuVALMETRA.MenuItemClass item)
		{
            // The item's result is whatever RefreshAdapterSettings reports.
            return Device.NetAdapter.RefreshAdapterSettings();
		}
        /// <summary>
        /// Обработчик события выхода из панели настроек адаптера
        /// </summary>
        private void OnExitEthernetPanel()
        {
            // Nothing is applied unless something on the Ethernet panel was changed.
            if (EthernetPanel.Changed)
            {
                try
                {
                    MainForm.MForm.InfoBox.Show(Constants_Enums.WaitLANrebindCaption, Constants_Enums.WaitLANrebindText);
                    // Refreshes the info box right away so it appears before the adapter calls
                    // below block the UI thread.
                    MainForm.MForm.InfoBox.Refresh();
                    if (Device.NetAdapter.DHCPenable == 1)
                    {
                        // With DHCP enabled the adapter is rebound. Otherwise the stored IP
                        // address, mask and gateway are written to it directly.
                        Device.NetAdapter.RebindAdapter();
                        Message.ShowDialog("Параметры сетевого адаптера обновлены.", Constants_Enums.WarningCaption, (byte)1);
                    }
                    else
                    {
                        Device.NetAdapter.setAdapterSettings(Device.NetAdapter.IP_adress, Device.NetAdapter.Subnet_mask, Device.NetAdapter.Gateway);
                        Message.ShowDialog("Параметры сетевого адаптера обновлены.", Constants_Enums.WarningCaption, (byte)1);

                        // NewIpAddr is cleared before any dialogs, so the advice and reboot
                        // prompts appear once per manual address change even if the user declines.
                        if (Device.NewIpAddr)
                        {
                            Device.NewIpAddr = false;
                            Message.ShowDialog("При задании IP-адреса вручную рекомендуется отключить DHCP сервер в настройках роутера сети.", 
                                               Constants_Enums.WarningCaption, (byte)1);
                            // A reboot needs two Yes answers in a row; any other answer leaves the
                            // device running with the new settings.
                            if (Message.ShowDialog("Необходимо выйти из меню и перезагрузить прибор. Выполнить перезагрузку сейчас?", 
                                                   Constants_Enums.WarningCaption, (byte)0) == DialogResult.Yes)
                            {
                                if (Message.ShowDialog("Сейчас прибор выключится, сбросит состояния всех входов и выходов и включится вновь. Продолжить?", 
                                                       Constants_Enums.WarningCaption, (byte)0) == DialogResult.Yes)
                                {
                                    // Threads must stop before the project is saved and the reboot
                                    // starts. If they cannot be stopped, no save or reboot happens
                                    // and the user is told to try later.
                                    if (Threads.StopThreads())
                                    {
                                        MainForm.MForm.InfoBox.SetText("Прибор перезагрузится через несколько секунд", "перезагрузка...");
                                        MainForm.MForm.InfoBox.Refresh();
                                        Device.SaveProject(Device.PrjName, false, false);
                                        // Waits two seconds after saving before requesting the
                                        // cold reboot through SetSystemPowerState.
                                        Thread.Sleep(2000);
                                        SysCore.wCE_Api.SetSystemPowerState("coldreboot", 0, 0);
                                    }
                                    else
                                    {
                                        Message.ShowDialog("Перезагрузка в данный момент невозможна. Попробуйте позже.", 
                                                           Constants_Enums.WarningCaption, (byte)1);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception NetEx)
                {
                    // Any exception from the adapter calls, the save or the dialogs is shown to
                    // the user as its message text.
                    Message.ShowDialog(NetEx.Message, Constants_Enums.WarningCaption, (byte)1);
                }
                finally
                {
                    // Runs on success and on failure: hides the info box, processes pending UI
                    // events, then repaints the grandparent panel under the dialog area.
                    MainForm.MForm.InfoBox.Hide();
                    Application.DoEvents();
                    EthernetPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                }
            }
        }
        /// <summary>
        /// Обработчик события выхода из панели настроек
        /// </summary>
        private void OnExitSettingsPanel()
        {
            if (SettingsPanel.Changed)
            {
                // Settings edits are saved into the current project only when the panel reports a
                // change. A failed save shows an error, and the change is not retried.
                if (!Device.SaveProject(Device.PrjName, false, false))
                {
                    Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, (byte)1);
                    SettingsPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                }
            }
        }
        #endregion
        #region ПАНЕЛЬ НАСТРОЙКИ РЕГИСТРАТОРА
        /// <summary>
        /// Оброботчик события, вызываемый перед перерисовкой панели настроек регистратора
        /// </summary>
        /// <param name="panel">Панель, вызвавшая событие</param>
        private void BeforeRedrawRegistrPanel(MenuVALMETRA.SubMenuPanel panel)
		{
			// Items 1 to 6 configure the first group of recording options and items 8 to 15 the
			// group with the F suffix. Items 0, 7 and 11 are not bound here.
			panel.GetItem(1).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strDataConstSave);
			panel.GetItem(1).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataConstSave);
			panel.GetItem(1).ItemObjectCollection = Constants_Enums.OnOff;
			panel.GetItem(2).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strDataTimeSave);
			panel.GetItem(2).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataTimeSave);
			panel.GetItem(2).ItemObjectCollection = Constants_Enums.OnOff;
			panel.GetItem(3).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_stronTime);
			// Time items use ItemObject1 for the TimeSForm getter that fills the editor and
			// ItemObject for the setter that stores its result.
			panel.GetItem(3).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_onTime);
			panel.GetItem(3).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_onTime);
			panel.GetItem(4).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_stroffTime);
			panel.GetItem(4).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_offTime);
			panel.GetItem(4).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_offTime);
			panel.GetItem(5).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strDataAlarmSave);
			panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataAlarmSave);
			panel.GetItem(5).ItemObjectCollection = Constants_Enums.OnOff;
			panel.GetItem(6).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strDataButtonSave);
			panel.GetItem(6).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataButtonSave);
			panel.GetItem(6).ItemObjectCollection = Constants_Enums.OnOff;

			panel.GetItem(8).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strDataTimeSaveF);
			panel.GetItem(8).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataTimeSaveF);
			panel.GetItem(8).ItemObjectCollection = Constants_Enums.OnOff;
			panel.GetItem(9).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_stronTimeF);
			panel.GetItem(9).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_onTimeF);
			panel.GetItem(9).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_onTimeF);
			panel.GetItem(10).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_stroffTimeF);
			panel.GetItem(10).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_offTimeF);
			panel.GetItem(10).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_offTimeF);
			panel.GetItem(12).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strDataAlarmSaveF);
			panel.GetItem(12).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataAlarmSaveF);
			panel.GetItem(12).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(13).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strDataAlarmSaveMode);
            panel.GetItem(13).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataAlarmSaveMode);
            // Item 13 is the only one here whose choices come from DataAlarmSaveMode rather than
            // the On/Off list.
            panel.GetItem(13).ItemObjectCollection = Constants_Enums.DataAlarmSaveMode;
            panel.GetItem(14).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strPredTimeF);
            panel.GetItem(14).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_PredTimeF);
            panel.GetItem(14).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_PredTimeF);
            panel.GetItem(15).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strPostTimeF);
            panel.GetItem(15).ItemObject1 = new Menu.TimeSForm.Get_Val_Handler(Device.Get_PostTimeF);
            panel.GetItem(15).ItemObject = new Menu.TimeSForm.Set_Val_Handler(Device.Set_PostTimeF);
        }
        #endregion
        #region ПАНЕЛЬ ЭКРАННОЙ ЗАСТАВКИ
        /// <summary>
        /// Обработчик события, вызываемый перед перерисовкой панели экранной заставки
        /// </summary>
        /// <param name="panel">Панель, вызвавшая событие</param>
        private void BeforeRedrawScrSavePanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // Items 0 and 3 are On/Off switches. Items 1 and 4 only display values, and item 2 is
            // left untouched.
            panel.GetItem(0).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strScrSaveOnEvent);
            panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler(Device.Set_ScrSaveOnEvent);
            panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(1).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strEventObject);
            panel.GetItem(3).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strScrSaveOnTime);
            panel.GetItem(3).ItemObject = new Menu_SetListVal_Handler(Device.Set_ScrSaveOnTime);
            panel.GetItem(3).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(4).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(Device.Get_strWaitTime);
        }
        #endregion
        #region ПАНЕЛЬ ЗАГРУЗКИ НАСТРОЕК
        /// <summary>
        /// Обработчик события нажатия на пункт загрузки настроек: проверяет наличие сохранённых конфигураций
        /// </summary>
        /// <param name="item">Пункт, вызвавший событие</param>
        /// <returns>true, если есть конфигурации для загрузки</returns>
        private bool ExecuteKonfLoad(MenuVALMETRA.MenuItemClass item)
        {
            // Returns true on the first subdirectory that is not the default project, the current
            // project or "Users". These are the same exclusions BeforeRedrawKonfLoadPanel applies,
            // so the load panel opens only if it can list at least one configuration.
            int i = 0;
            if (System.IO.Directory.Exists(Constants_Enums.ProjectsStorage))
            {
                string[] PrjListArray = System.IO.Directory.GetDirectories(Constants_Enums.ProjectsStorage + "\\");
                for (i = 0; i < PrjListArray.Length; i++)
                {
                    // Keeps the text after the last separator, e.g. "...\\Prj1" gives "Prj1". A
                    // path ending in a backslash is left whole.
                    int j = PrjListArray[i].LastIndexOfAny(@"\/".ToCharArray());
                    if (PrjListArray[i].Length > j + 1)
                    {
                        PrjListArray[i] = PrjListArray[i].Substring(j + 1);
                    }
                    if (PrjListArray[i] != Constants_Enums.DefaultPrjName && PrjListArray[i] != Device.PrjName && PrjListArray[i] != "Users")
                    {
                        return true;
                    }
                }
            }
            
            // Reached when the storage directory is missing or holds only excluded folders. For
            // example, a storage with just the default, the current project and Users gives this
            // warning and false.
            Message.ShowDialog(Constants_Enums.NoProjectsText, Constants_Enums.WarningCaption, (byte)1);
            item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            return false;
        }
        /// <summary>
        /// Обработчик события загрузки выбранных настроек
        /// </summary>
        /// <param name="item">Пункт, вызвавший событие</param>
        /// <returns></returns>
        private bool ExecuteLoad(MenuVALMETRA.MenuItemClass item)
        {
            // Only an explicit No cancels the load and returns false. The panel under the dialog
            // is redrawn in both branches.
            if (Message.ShowDialog(Constants_Enums.LoadText, Constants_Enums.LoadCaption, (byte)0) == DialogResult.No)
            {
                item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
            item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            
            bool Error = false;
            MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigLoadCaption, Constants_Enums.WaitKonfigLoadText);
            MainForm.MForm.InfoBox.Refresh();
            // Worker threads are stopped before the project is loaded and restarted whether or not
            // the load succeeded. If they cannot be stopped, no load is attempted and the error
            // message is shown.
            if (Threads.StopThreads())
            {
                // The pressed item's Name is the configuration folder name placed there by
                // BeforeRedrawKonfLoadPanel.
                if (!Device.LoadProject(item.Name, false))
                {
                    Error = true;
                }
                Threads.StartThreads();
            }
            else
            {
                Error = true;
            }
            if (Error)
            {
                Message.ShowDialog(Constants_Enums.ProjectLoadErrText, Constants_Enums.WarningCaption, (byte)1);
            }
            else
            {
                Message.ShowDialog(Constants_Enums.LoadOkText, Constants_Enums.LoadCaption, (byte)1);                
            }
            MainForm.MForm.InfoBox.Hide();
            Application.DoEvents();
            // The configuration list panel is hidden after either outcome, and the handler returns
            // true even when loading failed.
            item.ParentPanel.Hide();
            return true;
        }
        /// <summary>
        /// Обработчик события, вызываемый перед перерисовкой панели для загрузки выбранной конфигурации
        /// </summary>
        /// <param name="panel">Панель, вызвавшая событие</param>
        private void BeforeRedrawKonfLoadPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            ArrayList PrjListArray = new ArrayList();
            string PrjName = "";
            panel.CanAdded = false;
            // Unlike the peripheral list, every item here is hidden first, including the last.
            // Slots that receive no name stay hidden.
            for (int i = 0; i < panel.ItemsCount; i++)
            {
                panel.GetItem(i).Visible = false;
            }
            // Заполняем массив имен проектов каталогами, имеющимися в директории
            int j = 0;
            if (System.IO.Directory.Exists(Constants_Enums.ProjectsStorage))
            {
                string[] Array = System.IO.Directory.GetDirectories(Constants_Enums.ProjectsStorage + "\\");
                for (int i = 0; i < Array.Length; i++)
                {
                    j = Array[i].LastIndexOfAny(@"\/".ToCharArray());
                    if (Array[i].Length > j + 1)
                    {
                        PrjName = Array[i].Substring(j + 1);
                    }
                    // The default project, the project now in use and the "Users" folder are never
                    // offered for loading.
                    if (PrjName != Constants_Enums.DefaultPrjName && PrjName != Device.PrjName && PrjName != "Users")
                    {
                        PrjListArray.Add(PrjName);
                    }
                }
                // Заполняем пункты панели меню именами проектов, но не более 
                // чем кол-во записей в массиве имен
                MenuVALMETRA.MenuItemClass Item;
                for (int i = 0; i < PrjListArray.Count; i++)
                {
                    Item = panel.GetItem(i);
                    // Stops when the panel has fewer slots than names, so the remaining
                    // configurations are not listed.
                    if (Item == null)
                    {
                        break;
                    }
                    Item.Name = (string)PrjListArray[i];
                    Item.Visible = true;
                }
            }
        }
        #endregion
        #region ПАНЕЛЬ СОХРАНЕНИЯ НАСТРОЕК
        /// <summary>
        /// Обработчик события сохранения проекта 
        /// </summary>
        /// <param name="item">Пункт, вызвавший событие</param>
        /// <returns></returns>
        private bool ExecuteSave(MenuVALMETRA.MenuItemClass item)
        {
            // Saving is refused while Device reports low memory. The handler then returns false
            // without opening the keyboard.
            if (Device.LowMemory)
            {
                Message.ShowDialog(Constants_Enums.MemWarningText, Constants_Enums.WarningCaption, (byte)1);
                item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
            // Places the keyboard just left of the pressed item's right edge at the item's top.
            // Its result arrives in SetPrjName, and the panel is redrawn once the dialog returns.
            Keyboard.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
            Keyboard.ShowDialog("Имя конфигурации:", "", Device.Language, 0, 0, new VirtualKeyboardFullForm.Set_Val_Handler(SetPrjName));
            item.ParentPanel.Redraw();
            
            return true;
        }
        /// <summary>
        /// Обработчик от клавиатуры на задание имени проекта
        /// </summary>
        /// <param name="Name">имя проекта</param>
        private void SetPrjName(string Name)
        {
            // An empty name cancels the save without any message.
            if (Name == "")
            {
                return;
            }
            // "Users" is excluded from the configuration lists, so a configuration with that name
            // is saved as "Users." instead.
            if (Name == "Users")
            {
                Name = "Users.";
            }
            // Saving over an existing folder needs a Yes; No leaves the existing configuration as
            // it is.
            if(System.IO.Directory.Exists(Constants_Enums.ProjectsStorage + "\\" + Name))
            {
                if (Message.ShowDialog(Constants_Enums.ProjectAlreadyExistsText, Constants_Enums.WarningCaption, (byte)0) == DialogResult.No)
                {
                    return;
                }
            }
            MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigSaveCaption, Constants_Enums.WaitKonfigSaveText);
            MainForm.MForm.InfoBox.Refresh();
            // Saves under the typed name, not under Device.PrjName, with the second flag set to
            // true, unlike the saves made on panel exit or before a reboot.
            if (!Device.SaveProject(Name, true, false))
            {
                Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, (byte)1);
            }
            else
            {
                Message.ShowDialog(Constants_Enums.SaveOkText, Constants_Enums.SaveCaption, (byte)1);
            }

            // The info box is hidden after the result message has been shown, whichever message it
            // was.
            MainForm.MForm.InfoBox.Hide();
            MainForm.MForm.InfoBox.Refresh();
        }
        #endregion
	}
}
