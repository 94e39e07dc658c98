/*
 * Handles the menu actions for screen setup, viewing and copying logs, device tests and software
 * update. Each Execute, Add and Del method takes the chosen MenuItemClass. It returns true when
 * its action ran and false when it was refused or threw, and most end by redrawing the area a
 * dialog covered. The BeforeRedraw methods fill a SubMenuPanel's fixed item slots from the
 * device's screens, or from the chosen screen's analog or discrete pens, and store each object in
 * ItemObject so later handlers can reach it through ParentItem or SelectedItem. Confirm dialogs
 * report a Yes through small callbacks that set the ReSaveOk and NeedUpdateFlag fields, which
 * callers clear before the dialog and read after it. Several views take over keyboard input by
 * replacing MainForm.MForm.OnValmetraMenuKeyPressed.
 */
using System;
using MenuVALMETRA;
using SELVETIX;
using SELVETIX.Variables;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using OpenNETCF.WIN32;
using Menu.VirtualKeyboard;
using OpenNETCF.IO;

namespace RMTMenu
{
    public partial class RMT_Menu
    {
        //для свойств аналогового и дискретного каналов
        #region приватные методы для определения объектов экрана

        private bool ExecuteScreen(MenuItemClass item)
        {
            // Binds the properties panel to the screen chosen in the list, whose ScreenClass sits
            // in item.ItemObject. Getters are bound as delegates, so each slot's text is read
            // again from the screen whenever the panel draws. Text slots get a keyboard setter,
            // and list slots get a list setter plus their choices. Slots 7 to 9 get only a getter
            // here, and slots 3 to 6 and 12 are not touched.
            ScreenPropertiesPanel.GetItem(0).GetValStr = (item.ItemObject as ScreenClass).Get_Name;
            ScreenPropertiesPanel.GetItem(0).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as ScreenClass).Set_Name);
            ScreenPropertiesPanel.GetItem(1).GetValStr = (item.ItemObject as ScreenClass).Getstr_Type;
            ScreenPropertiesPanel.GetItem(1).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as ScreenClass).Set_Type);
            // ItemObjectCollection holds the entries offered for this list slot; slot 2 gets its
            // own set below.
            ScreenPropertiesPanel.GetItem(1).ItemObjectCollection = Constants_Enums.ScreenType;
            ScreenPropertiesPanel.GetItem(2).GetValStr = (item.ItemObject as ScreenClass).Getstr_Align;
            ScreenPropertiesPanel.GetItem(2).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as ScreenClass).Set_Align);
            ScreenPropertiesPanel.GetItem(2).ItemObjectCollection = Constants_Enums.ScreenAlign;
            ScreenPropertiesPanel.GetItem(7).GetValStr = (item.ItemObject as ScreenClass).Getstr_Graphic;
            ScreenPropertiesPanel.GetItem(8).GetValStr = (item.ItemObject as ScreenClass).Getstr_Gistogram;
            ScreenPropertiesPanel.GetItem(9).GetValStr = (item.ItemObject as ScreenClass).Getstr_Table;
            ScreenPropertiesPanel.GetItem(10).GetValStr = (item.ItemObject as ScreenClass).Getstr_RowCount;
            ScreenPropertiesPanel.GetItem(10).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as ScreenClass).Set_RowCount);
            ScreenPropertiesPanel.GetItem(11).GetValStr = (item.ItemObject as ScreenClass).Getstr_ColCount;
            ScreenPropertiesPanel.GetItem(11).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as ScreenClass).Set_ColCount);
            // Slot 13 carries the screen object itself instead of a delegate.
            ScreenPropertiesPanel.GetItem(13).ItemObject = item.ItemObject;
            return true;
        }

        private bool AddAnalData(MenuItemClass item)
        {
            // The screen is taken from the item that opened the properties panel, the same object
            // ExecuteScreen bound.
            ScreenClass currentscreen = (ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass);
            // A pen can be added while the count is below MaxPenCount, and a Type 1 screen may
            // instead go up to 240. Example: with MaxPenCount 8 and 8 pens, a Type 1 screen still
            // accepts a ninth, while any other type gets the limit warning.
            if (currentscreen.Pen.Count < currentscreen.MaxPenCount ||
                (currentscreen.Type == 1 && currentscreen.Pen.Count < 240))
            {
                // The add dialog opens just inside the item's right edge at its top, and the
                // screen's AddPen method is handed to it.
                AddDiskrForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
                AddDiskrForm.ShowDialog(currentscreen.AddPen, false, false, false);
                // Only the part of the panel under the dialog's bounds is repainted.
                item.ParentPanel.RedrawIfIntersect(new Rectangle(AddDiskrForm.Location.X, AddDiskrForm.Location.Y, AddDiskrForm.Size.Width, AddDiskrForm.Size.Height));
                return true;
            }
            // At the limit a warning is shown and the area under it repainted; false reports that
            // nothing was added.
            Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
            item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            return false;
        }
        private bool DelAnalData(MenuItemClass item)
        {
            try
            {
                // Removal needs a Yes. The pen at the list's SelectedIndex is removed, so list
                // order must match the Pen collection, which BeforeRedrawAnalDataListPanel keeps
                // by filling slots in enumeration order.
                if (Message.ShowDialog(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, (byte)0) == DialogResult.Yes)
                {
                    ScreenClass currentscreen = (ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass);
                    currentscreen.RemovePenAt(item.ParentPanel.SelectedIndex);
                    item.ParentPanel.FillHide();
                }
                // The message area is repainted after both Yes and No.
                item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            }
            catch
            {
                // Any exception, from the dialog, the removal or the redraw, ends in false.
                return false;
            }
            return true;
        }
        private bool AddDiskrData(MenuItemClass item)
        {
            ScreenClass currentscreen = (ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass);
            // Discrete pens have only the MaxDPenCount limit, with no exception by screen type.
            if (currentscreen.DPen.Count < currentscreen.MaxDPenCount)
            {
                AddDiskrForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
                // Same dialog as for analog pens, given AddDPen and different flags.
                AddDiskrForm.ShowDialog(currentscreen.AddDPen, true, true);
                item.ParentPanel.RedrawIfIntersect(new Rectangle(AddDiskrForm.Location.X, AddDiskrForm.Location.Y, AddDiskrForm.Size.Width, AddDiskrForm.Size.Height));
                return true;
            }
            Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
            item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            return false;
        }
        private bool DelDiskrData(MenuItemClass item)
        {
            try
            {
                if (Message.ShowDialog(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, (byte)0) == DialogResult.Yes)
                {
                    ScreenClass currentscreen = (ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass);
                    // Removes by SelectedIndex from DPen, relying on the slot order set by
                    // BeforeRedrawDiskrDataListPanel.
                    currentscreen.RemoveDPenAt(item.ParentPanel.SelectedIndex);
                    item.ParentPanel.FillHide();
                }
                
                item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            }
            catch
            {
                return false;
            }
            return true;
        }

        private void BeforeRedrawScreenListPanel(SubMenuPanel panel)
        {
            // CanAdded is set on every fill of the screen list.
            panel.CanAdded = true;
            // Every slot but the last is hidden and cleared, so screens from the previous fill do
            // not linger; the last slot keeps its state. Example: with 6 slots, j is 5 and slots 0
            // to 4 are reset.
            for (int j = panel.ItemsCount-1, i = 0; i< j; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuItemClass newitem;
            // Enumeration runs under the collection's SyncRoot, so code locking the same root
            // cannot change the list mid-loop.
            lock (Device.Screen.SyncRoot)
            {
                if (Device.Screen.Count > 0)
                {
                    int j = 0;
                    foreach (ScreenClass screen in Device.Screen)
                    {
                        // Screens fill slots from 0 in collection order. When GetItem returns
                        // null, the remaining screens are not shown, and a screen can also land in
                        // the last slot.
                        newitem = panel.GetItem(j);
                        if (newitem == null) break;
                        newitem.Name = screen.Name;
                        // Choosing this slot opens the properties panel with the screen in
                        // ItemObject, which ExecuteScreen reads.
                        newitem.NextPanel = ScreenPropertiesPanel;
                        newitem.ItemObject = screen;
                        newitem.Visible = true;
                        j++;
                    }
                }
            }
        }
        private void BeforeRedrawAnalDataListPanel(SubMenuPanel panel)
        {
            try
            {
                // If no screen is selected or the cast fails, the empty catch ends the method
                // before any slot is reset.
                ScreenClass curscreen = (ScreenClass)ScreenListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuItemClass newitem;
                // Slot j mirrors pen j of the selected screen, which DelAnalData depends on when
                // it removes by index.
                lock (curscreen.Pen.SyncRoot)
                {
                    int j = 0;
                    foreach (PenClass pen in curscreen.Pen)
                    {
                        newitem = panel.GetItem(j);
                        if (newitem == null) break;
                        newitem.Name = pen.Name;
                        newitem.ItemObject = pen;
                        if (pen != null) 
                            newitem.Visible = true;
                        j++;
                    }
                }
            }
            catch
            { }
        }
        private void BeforeRedrawDiskrDataListPanel(SubMenuPanel panel)
        {
            try
            {
                // Same fill as the analog list, but from the selected screen's DPen collection.
                ScreenClass curscreen = (ScreenClass)ScreenListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuItemClass newitem;
                lock (curscreen.DPen.SyncRoot)
                {
                    int j = 0;
                    foreach (DPenClass pen in curscreen.DPen)
                    {
                        newitem = panel.GetItem(j);
                        if (newitem == null) break;
                        newitem.Name = pen.Name;
                        newitem.ItemObject = pen;
                        if (pen != null)
                            newitem.Visible = true;
                        j++;
                    }
                }
            }
            catch
            { }
        }
        #endregion

        #region приватные методы для журнала регистрации
        private void OnCloseLogMenu()
        {
            // Hides the list and label that ExecuteVIPLogs shows.
            MainForm.MForm.ErrList.Visible = false;
            MainForm.MForm.ErrListLabel.Visible = false;
        }
        
        //exec
        private bool ExecuteErrLog(MenuItemClass item)
        {
            try
            {
                // The log starts one pixel below the status bar, is two pixels narrower than the
                // screen and fills the rest of its height. Example: ScrYres 600 and a 40 pixel bar
                // give a top of 41 and a height of 560.
                MainForm.MForm.ErrorLog.Location = new Point(1, ((MainForm)MainForm.MForm).StatusBar.Height + 1);
                MainForm.MForm.ErrorLog.Size = new Size(Constants_Enums.ScrXres - 2, Constants_Enums.ScrYres - ((MainForm)MainForm.MForm).StatusBar.Height);
                MainForm.MForm.ErrorLog.BringToFront();
                MainForm.MForm.ModeNameLbl.Text = "Журнал ошибок";
                MainForm.MForm.ErrorLog.Visible = true;
                // From here menu keys go to the error log's key handler instead of the menu.
                MainForm.MForm.OnValmetraMenuKeyPressed = MainForm.MForm.OnErrorLogKeyDown;
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool ExecuteEvntLog(MenuItemClass item)
        {
            try
            {
                // Same layout as the error log, applied to the event log.
                MainForm.MForm.EventLog.Location = new Point(1, ((MainForm)MainForm.MForm).StatusBar.Height + 1);
                MainForm.MForm.EventLog.Size = new Size(Constants_Enums.ScrXres - 2, Constants_Enums.ScrYres - ((MainForm)MainForm.MForm).StatusBar.Height);
                MainForm.MForm.EventLog.BringToFront();
                MainForm.MForm.ModeNameLbl.Text = "Журнал событий";
                MainForm.MForm.EventLog.Visible = true;
                // Menu keys now go to the event log's handler.
                MainForm.MForm.OnValmetraMenuKeyPressed = MainForm.MForm.OnEventLogKeyDown;
            }
            catch
            {
                return false;
            }
            return true;
        }


        private void ReSave()
        {
            // Passed as the confirm callback in ExecuteCopyLogs; it is the only code here that
            // sets ReSaveOk to true.
            ReSaveOk = true;
        }
        private bool ExecuteCopyLogs(MenuItemClass item)
        {           
            try
            {
                // Without the USB storage folder, only a warning is shown.
                if (Directory.Exists(Constants_Enums.USBStorageDir) == false)
                {
                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoUSBflashDiskText, 1, null);
                    return false;
                }
                // Cleared before the dialog so a true left from an earlier copy cannot count as a
                // confirmation.
                ReSaveOk = false;

                Message.ShowDialog(Constants_Enums.USBflashLogsCopyCaption, Constants_Enums.USBflashLogsCopyText, (byte)0, ReSave);
                if (ReSaveOk == false) return false;

                // The whole Logs folder under StorageDir is measured and copied.
                DirectoryInfo logFilesDir = new DirectoryInfo(Constants_Enums.StorageDir + "\\Logs");
                long cursize = Device.DataBase.GetDirSize(logFilesDir);
                long freesize = StorageCard.GetDiskFreeSpace(Constants_Enums.USBStorageDir).TotalFreeBytes;
                // Copying proceeds only when free space exceeds the log size by more than 100000
                // bytes. Example: 2000000 bytes of logs need more than 2100000 bytes free.
                if (cursize + 100000 < freesize)
                {
                    try
                    {
                        // Refresh paints the info box before the copy blocks the thread.
                        MainForm.MForm.InfoBox.Show(Constants_Enums.WaitLogsCopyCaption, Constants_Enums.WaitDBCopyText);
                    	MainForm.MForm.InfoBox.Refresh();
                    	// The target folder is named from the device's ZavNumber, and an existing
                    	// folder is reused.
                    	string newdirname = Constants_Enums.USBStorageDir + "\\PMT" + Device.ZavNumber + "_Logs";
                    	if (!Directory.Exists(newdirname))
                        	Directory.CreateDirectory(newdirname);
                    	string str = "";
                    	// A false from CopyDir still means part of the logs was copied, and the
                    	// event text then carries LastErrorMsg.
                    	if (Device.DataBase.CopyDir(logFilesDir, newdirname))
                            str = "Журналы скопированы ";
                        else
                            str = "Журналы частично скопированы(" + Device.DataBase.LastErrorMsg + ") ";
                    	if (MainForm.MForm.AccessC.CurrentUser != null)
                        	str = str + "пользователем " + MainForm.MForm.AccessC.CurrentUser.Name;
                        // The result is recorded through Device.SendEvent, with the user's name
                        // added when someone is logged in.
                        Device.SendEvent(str);
                    }
                    catch (Exception ex) 
                    {
                        // A copy error is shown here, but the method goes on, hides the info box
                        // and returns true.
                        Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.ErrCopyText + " " + ex.Message, 1, null);
                    }
                }
                else
                {
                    // The size is shown by cutting off the last three decimal digits, truncating
                    // rather than rounding. Example: 1234567 becomes "1234 Kb", while 512 stays
                    // "512 Byte".
                    string str = cursize.ToString();
                    if (str.Length > 3)
                    {
                        str = str.Substring(0, str.Length - 3);
                        str += " Kb";
                    }
                    else
                    {
                        str += " Byte";
                    }
                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoUSBflashSpaceText + str, 1, null);
                }
                // Reached after both branches, so it also runs when the info box was never shown.
                MainForm.MForm.InfoBox.Hide();
            }
            catch (Exception ex)
            {
                // Failures outside the inner copy, such as reading sizes, return false.
                Message.ShowDialog(Constants_Enums.WarningCaption, "Ошибка! " + ex.Message, 1, null);
                return false;
            }
            finally
            {
                // The finally block redraws the parent panel on every exit, including the early
                // returns for a missing drive or a declined confirm.
                item.ParentPanel.Redraw();
            }
            return true;
        }

        private bool ExecuteVIPLogs(MenuItemClass item)
        {
            try
            {
                // Each control is refreshed at once so it paints before the VIP panel opens;
                // OnCloseLogMenu hides them again.
                MainForm.MForm.ErrList.Visible = true;
                MainForm.MForm.ErrList.Refresh();
                MainForm.MForm.ErrListLabel.Visible = true;
                MainForm.MForm.ErrListLabel.Refresh();
                // The VIP panel opens just inside the item's right edge.
                VIP.Location = new System.Drawing.Point(item.Rect.Right-5, item.Rect.Y);
                VIP.Show();
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion
        //приватные методы для теста ИУ      
        private string Get_ChEmulStrVal()
        {
            // Index 1 of OnOff is shown while emulation is on, index 0 while it is off.
            if (Device.ChanValEmul) return Constants_Enums.OnOff[1];
            return Constants_Enums.OnOff[0];
        }
        private bool ExecuteTests(MenuItemClass item)
        {
            // Binds the first slot of the test panel to Get_ChEmulStrVal, so its text follows the
            // flag on each draw; without a next panel the action fails.
            if (item.NextPanel != null)
            {
                item.NextPanel.GetItem(0).GetValStr = Get_ChEmulStrVal;
                return true;
            }
            return false;
        }
        private bool ExecuteChEmul(MenuItemClass item)
        {
            try
            {
                // Toggles channel value emulation and shows EmulPnl while it is on. The redraw
                // lets the slot text from Get_ChEmulStrVal show the new state.
                Device.ChanValEmul = !MainForm.MForm.Device.ChanValEmul;
                MainForm.MForm.EmulPnl.Visible = MainForm.MForm.Device.ChanValEmul;
                item.ParentPanel.Redraw();
            }
            catch 
            {
                return false;
            }
            return true;
        }

        private bool ExecuteRelUstTest(MenuItemClass item)
        {
            try
            {
                // When SetTestMode refuses, the NoOnePenText warning is shown; either way the
                // method returns true.
                if (!MainForm.MForm.Device.SetTestMode())
                {
                    Message.Location = new Point(228, 240);
                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoOnePenText, 1, null);
                    // DoEvents handles pending window messages left by the closed dialog before
                    // menu.ReDraw repaints the whole menu.
                    Application.DoEvents();
                    menu.ReDraw();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool ExecuteIOTest(MenuItemClass item)
        {
            try
            {
                // The test tree covers a fixed 798 by 600 area below the status bar.
                MainForm.MForm.PeriferalTestTree.Location = new Point(1, MainForm.MForm.StatusBar.Height + 1);
                MainForm.MForm.PeriferalTestTree.Size = new Size(798, 600 - MainForm.MForm.StatusBar.Height);
                MainForm.MForm.PeriferalTestTree.BringToFront();
                MainForm.MForm.ModeNameLbl.Text = "Тест устройств ввода/вывода";
                
                // The tree is loaded before it is made visible, so it first appears already
                // filled.
                MainForm.MForm.PeriferalTestTreeLoad();
                
            	MainForm.MForm.PeriferalTestTree.Visible = true;
            	// Menu keys now go to the tree's key handler.
            	MainForm.MForm.OnValmetraMenuKeyPressed = MainForm.MForm.OnPeriferalTestTreeKeyDown;
            }
            catch
            {
                return false;
            }
            return true;
        }
        
        private bool ExecuteKeybTest(MenuItemClass item)
        {
            try
            {
                // The keyboard test opens beside the item, and after ShowTest the menu keys are
                // routed to it.
                KeyboardTest.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
                KeyboardTest.BringToFront();
                KeyboardTest.ShowTest();
                MainForm.MForm.OnValmetraMenuKeyPressed = KeyboardTest.OnMenuKeyDown;
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool ExecuteDIOTest(MenuItemClass item)
        {
            try
            {
            	// Key routing is switched to the discrete IO test before the test is shown.
            	MainForm.MForm.OnValmetraMenuKeyPressed = DVVTest.OnMenuKeyDown;
                DVVTest.Location = new Point(115, 40);
                DVVTest.BringToFront();
                DVVTest.ShowTest();
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool ExecuteUSBTest(MenuItemClass item)
        {
            try
            {
                // Without the USB storage folder, a warning is shown and the test fails.
                if (Directory.Exists(Constants_Enums.USBStorageDir) == false)
                {
                    Message.Location = new Point(228, 240);
                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoUSBflashDiskText, 1, null);
                    Application.DoEvents();
                    menu.ReDraw();
                    return false;
                }
                // Four known lines are written to the drive, read back and compared one by one.
                string str1 = "Zalvorio MultiScreen";
                string str2 = "Это тестовый файл.";
                string str3 = "Тестирование USB.";
                string str4 = "1234567890";
                StreamWriter writer=null;
                // File.Create replaces any earlier test file, and a failure to create or write
                // reports NoUSBflashWriteText.
                try
                {
                    //создание файла-теста
                    FileStream fs = File.Create(Constants_Enums.USBStorageDir + "\\USBtest.rmt");
                    writer = new StreamWriter(fs);
                    writer.WriteLine(str1);
                    writer.WriteLine(str2);
                    writer.WriteLine(str3);
                    writer.WriteLine(str4);
                }
                catch
                {
                    Message.Location = new Point(228, 240);
                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoUSBflashWriteText, 1, null);
                    Application.DoEvents();
                    menu.ReDraw();
                    return false;
                }
                finally
                {
                    // Flush and Close run even after a partial write. Closing the writer also
                    // closes the FileStream, so the file is free before it is read.
                    if (writer != null)
                    { 
                        writer.Flush();
                        writer.Close();
                    }
                }
                // Results start empty, so a read failure never compares stale text.
                string res1 = ""; //инициализация строк
                string res2 = "";
                string res3 = "";
                string res4 = "";
                StreamReader reader=null;
                try
                {
                    //чтение файла-теста
                    reader = new StreamReader(Constants_Enums.USBStorageDir + "\\USBtest.rmt");
                    // ReadLine returns null past the end, so a shorter file fails the comparison
                    // instead of throwing.
                    res1 = reader.ReadLine();
                    res2 = reader.ReadLine();
                    res3 = reader.ReadLine();
                    res4 = reader.ReadLine();
                }
                catch 
                {
                    Message.Location = new Point(228, 240);
                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoUSBflashReadText, 1, null);
                    Application.DoEvents();
                    menu.ReDraw();
                    return false;
                }
                finally
                {
                    // The reader is closed on every path, including a read error.
                    if (reader != null)
                        reader.Close();
                }
                //проверка
                if (str1 == res1 && str2 == res2 && str3 == res3 && str4 == res4)
                {
                    // All four lines matched. Both this and the mismatch branch return true,
                    // because the test itself ran.
                    Message.Location = new Point(228, 240);
                    Message.ShowDialog(Constants_Enums.OkCaption, Constants_Enums.USBflashTestOkText, 1, null);
                    Application.DoEvents();
                    menu.ReDraw();
                }
                else
                {
                    Message.Location = new Point(228, 240);
                    // Any line differing from what was written reports NoUSBflashVerifyText.
                    Message.ShowDialog(Constants_Enums.ErrorCaption, Constants_Enums.NoUSBflashVerifyText, 1, null);
                    Application.DoEvents();
                    menu.ReDraw();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        //приватные методы для программирования
        private void NeedUpdate() { NeedUpdateFlag = true; }

        // Compares dotted versions part by part as numbers; a missing or empty part counts as 0.
        private static int CompareVersions(string a, string b)
        {
            // Example: "1.10" against "1.9" gives 1 because 10 > 9, and "2.0" against "2" gives 0
            // because the missing part counts as 0.
            string[] pa = a.Split('.');
            string[] pb = b.Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                // Convert.ToUInt32 throws FormatException for non-digit text and OverflowException
                // for a minus sign or a value above uint.MaxValue.
                uint va = (i < pa.Length && pa[i].Length > 0) ? Convert.ToUInt32(pa[i]) : 0;
                uint vb = (i < pb.Length && pb[i].Length > 0) ? Convert.ToUInt32(pb[i]) : 0;
                if (va != vb) return va > vb ? 1 : -1;
            }
            return 0;
        }

        private bool ExecuteProgramming(MenuItemClass item)
        {
            // With nobody logged in, the method does nothing and returns true.
            if (MainForm.MForm.AccessC.CurrentUser != null)
            {
                try
                {
                    // Only a user for whom AccessGrantedFor(Int32.MaxValue) holds may continue;
                    // others get AccessErrorText.
                    if (MainForm.MForm.AccessC.CurrentUser.AccessGrantedFor(Int32.MaxValue))
                    {
                        // This position is set once for every message shown below.
                        Message.Location = new Point(228, 240); 
                        if (Directory.Exists(Constants_Enums.USBStorageDir) == false)
                        {
                            //проверка доступности обновления с текущей памяти
                            if (File.Exists(Constants_Enums.StartDir + "\\{Registrator_RMT59_V2.exe"))
                            {
                                // With no USB drive, an update file found in the start directory
                                // can still be confirmed; the NeedUpdate callback sets the flag on
                                // Yes.
                                NeedUpdateFlag = false;
                                Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.UpdateText2,  (byte)0,NeedUpdate);
                                if (NeedUpdateFlag == true)
                                {
                                    // Shutdown runs only if StopThreads succeeds. The watchdog is
                                    // then stopped, open ports and GPIO closed and the hook
                                    // stopped before the application exits; otherwise the app
                                    // keeps running.
                                    if (Threads.StopThreads())
                                    {
                                        Threads.StopWatchDog();
                                        if (Device.COM3 != null) Device.COM3.Close();
                                        if (Device.COM != null) Device.COM.Close();
                                        if (Device.oCOM != null) Device.oCOM.Close();
                                        if (Device.DevGPIO != null) Device.DevGPIO.Close_GPIO_port();
                                        Device.Hook.Stop();
                                        Application.Exit();
                                    }
                                }
                            }
                            else
                                Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoUSBflashDiskText, 1, null);
                            // This branch returns false whether or not the update was started.
                            return false;
                        }
                        //на флешке есть юсб устройство
                        //проверка наличия обновления и номера рел на флешке
                        if (Directory.Exists(Constants_Enums.UpdateDir) && File.Exists(Constants_Enums.UpdateFile))
                        {
                            //чтение файла обновления
                            StreamReader reader = new StreamReader(Constants_Enums.UpdateFile);
                            // The update file holds the version on its first line and the release
                            // date on its second.
                            string UpdateVersion = reader.ReadLine();
                            string CurrentVersion = MainForm.ReleaseVersion;
                            string UpdateDate = reader.ReadLine();
                            reader.Close();

                            //сравнение версий и дат релиза и обновления
                            DateTime xDate = DateTime.ParseExact(UpdateDate, "dd.MM.yyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                            // Both dates must match dd.MM.yyyy under the invariant culture, or
                            // ParseExact throws into the catch below.
                            DateTime yDate = DateTime.ParseExact(MainForm.ReleaseDate, "dd.MM.yyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                            // The versions are compared part by part between the dots, each part
                            // as a number. A non-digit or a missing line throws, and the catch
                            // below reports that no usable update was found.
                            int c = CompareVersions(UpdateVersion, CurrentVersion);
                            // The update is offered when its version is higher, or when the
                            // versions are equal and its date is later. Example: 1.4 over 1.3 is
                            // offered whatever the dates, 1.3 over 1.3 only with a later date, and
                            // 1.2 never.
                            if (c > 0 || (c == 0 && xDate > yDate))
                            {
                                Message.ShowDialog(Constants_Enums.UpdateCaption, "Version: " + CurrentVersion + " -> " + UpdateVersion +
                                                                                " \nDate: " + MainForm.ReleaseDate + " -> " + UpdateDate, 1, null);
                                // Whether UpdateDir has subfolders only chooses between
                                // UpdateText0 and UpdateText1 for the confirm text.
                                string[] catalogs = Directory.GetDirectories(Constants_Enums.UpdateDir);
                                NeedUpdateFlag = false;
                                if (catalogs.Length == 0)
                                {
                                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.UpdateText0, (byte)0, NeedUpdate);
                                }
                                else
                                {
                                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.UpdateText1, (byte)0, NeedUpdate);
                                }
                                // Same shutdown order as the update from internal memory above.
                                if (NeedUpdateFlag == true)
                                {
                                    if (Threads.StopThreads())
                                    {
                                        Threads.StopWatchDog();
                                        if (Device.COM3 != null) Device.COM3.Close();
                                        if (Device.COM != null) Device.COM.Close();
                                        if (Device.oCOM != null) Device.oCOM.Close();
                                        if (Device.DevGPIO != null) Device.DevGPIO.Close_GPIO_port();
                                        Device.Hook.Stop();
                                        Application.Exit();
                                    }
                                }
                                // Returns true once an update was offered, even if it was declined
                                // or StopThreads failed.
                                return true;
                            }
                        }
                        // A missing update folder or file, or an update that is not newer, ends
                        // here.
                        Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoUSBflashUpdateText, 1, null);
                        return false;
                    }
                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.AccessErrorText, 1, null);
                    return false;
                }
                catch
                {
                    // Every exception, including bad version or date text, shows the same
                    // no-update message as a missing update.
                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoUSBflashUpdateText, 1, null);
                    return false;
                }
            }
            return true;
        }
    }

}
