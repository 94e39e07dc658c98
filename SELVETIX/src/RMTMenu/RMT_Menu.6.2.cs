/*
 * Handlers for a device's service menu, each taking the selected menu item and returning false
 * when an exception is caught (and, in some handlers, when a check fails). The test handlers place
 * a test view, show it, and point MainForm.MForm.OnValmetraMenuKeyPressed at that view's key
 * handler so later key presses reach the test instead of the menu. The USB test writes four known
 * lines to a file on "\Hard Disk", reads them back and compares them. The reflash handler checks
 * access, compares the update file's version and date with the running release, and exits the
 * application once the user confirms through the NeedUpdate callback. CreateChanPanel builds the
 * channel property submenu and wires each item to its handler.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

using SELVETIX;
using SELVETIX.Variables;
using Menu;
using MenuVALMETRA;
using System.IO;

namespace RMTMenu
{
    public partial class RMT_Menu
    {
        /// <summary>
        /// Asks the device to enter test mode and shows NoOnePenText when SetTestMode returns
        /// false. It still returns true in that case; false comes only from a caught exception.
        /// </summary>
        private bool ExecuteRelUstTest(MenuVALMETRA.MenuItemClass item)
        {
            try
            {
                if (MainForm.MForm.Device.SetTestMode() == false)
                {
                    Message.Location = new Point(228, 240);
                    Message.ShowDialog(Constants_Enums.WarningCaption, (string)Constants_Enums.NoOnePenText, 1);
                    // Pending window messages are handled after the dialog closes and before the
                    // menu is repainted, so the redraw happens on a settled screen.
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

        private bool ExecuteIOTest(MenuVALMETRA.MenuItemClass item)   // Функция тестирования портов ввода/вывода
        {
            try
            {
                // The tree fills the area below the status bar: with a status bar 30 high it sits
                // at y 31 and is 570 high (600 - 30), 798 wide from x 1.
                MainForm.MForm.PeriferalTestTree.Location = new Point(1, MainForm.MForm.StatusBar.Height + 1);
                MainForm.MForm.PeriferalTestTree.Size = new Size(798, 600 - MainForm.MForm.StatusBar.Height);
                MainForm.MForm.PeriferalTestTree.BringToFront();

                MainForm.MForm.ModeNameLbl.Text = "Тест устройств ввода/вывода";
                // The input/output states are loaded before the tree is made visible, so it
                // appears already filled.
                MainForm.MForm.PeriferalTestTreeLoad(); // Инициализация вывода состояний дискретных входов/выходов
                MainForm.MForm.PeriferalTestTree.Visible = true;

                // From here on, menu key presses go to the peripheral test tree's handler instead
                // of the menu.
                MainForm.MForm.OnValmetraMenuKeyPressed = new OnKeyPressed(MainForm.MForm.OnPeriferalTestTreeKeyDown);
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool ExecuteKeybTest(MenuVALMETRA.MenuItemClass item)   // Функция тестирования клавиатуры
        {
            try
            {
                // The keyboard test opens beside the selected item: its left edge is
                // item.Rect.Right - 5, so it overlaps the item by 5 pixels, and its top matches
                // the item's top.
                KeyboardTest.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
                KeyboardTest.BringToFront();
                KeyboardTest.ShowTest();

                MainForm.MForm.OnValmetraMenuKeyPressed = new OnKeyPressed(KeyboardTest.OnMenuKeyDown);
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool ExecuteDIOTest(MenuVALMETRA.MenuItemClass item)   // Функция тестирования сухих контактов дискретного выхода
        {
            try
            {
                // Key presses are routed to DVVTest before it is shown; unlike the keyboard test,
                // it opens at a fixed position.
                MainForm.MForm.OnValmetraMenuKeyPressed = new OnKeyPressed(DVVTest.OnMenuKeyDown);
                DVVTest.Location = new Point(115, 100);
                DVVTest.BringToFront();
                DVVTest.ShowTest();
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool ExecuteUSBTest(MenuVALMETRA.MenuItemClass item)  //Функция тестирования DiskOnKey (на прибыре установлен USB flash диск)
        {
            try
            {
                // A missing "\Hard Disk" directory is treated as no flash disk being present, so
                // the test stops with a warning and returns false.
                if (Directory.Exists("\\Hard Disk") == false)
                {
                    Message.Location = new Point(228, 240);
                    Message.ShowDialog(Constants_Enums.WarningCaption, (string)Constants_Enums.NoUSBflashDiskText, 1);
                    Application.DoEvents();
                    menu.ReDraw();
                    return false;
                }

                // These four lines are the reference data; the comparison after the read-back
                // checks each against the line read in the same position.
                string StrW0 = "Zalvorio MultiScreen";
                string StrW1 = "Это тестовый файл.";
                string StrW2 = "Тестирование USB.";
                string StrW3 = "1234567890";

                StreamWriter sw = null;
                try
                {
                    // File.Create replaces any existing test file, so each run starts from an
                    // empty file.
                    FileStream fs = File.Create("\\Hard Disk\\USBtest.rmt");

                    sw = new StreamWriter(fs);
                    sw.WriteLine(StrW0);
                    sw.WriteLine(StrW1);
                    sw.WriteLine(StrW2);
                    sw.WriteLine(StrW3);
                }
                catch
                {
                    Message.Location = new Point(228, 240);
                    Message.ShowDialog(Constants_Enums.WarningCaption, (string)Constants_Enums.NoUSBflashWriteText, 1);
                    Application.DoEvents();
                    menu.ReDraw();
                    return false;
                }
                finally
                {
                    // The writer is flushed and closed before the read-back opens the same path,
                    // so the reader sees all four lines. This finally block runs even when the
                    // catch above has already chosen to return false.
                    if (sw != null)
                    {
                        sw.Flush();
                        sw.Close();
                    }
                }

                // ReadLine returns null at end of file, so a file holding fewer than four lines
                // leaves null in the later strings and the comparison fails.
                string StrR0 = "";
                string StrR1 = "";
                string StrR2 = "";
                string StrR3 = "";

                StreamReader sr = null;
                try
                {
                    // The file is opened again by path, which makes the test depend on the data
                    // actually stored on the disk rather than on the writer's buffers.
                    sr = new StreamReader("\\Hard Disk\\USBtest.rmt");

                    StrR0 = sr.ReadLine();
                    StrR1 = sr.ReadLine();
                    StrR2 = sr.ReadLine();
                    StrR3 = sr.ReadLine();
                }
                catch
                {
                    Message.Location = new Point(228, 240);
                    Message.ShowDialog(Constants_Enums.WarningCaption, (string)Constants_Enums.NoUSBflashReadText, 1);
                    Application.DoEvents();
                    menu.ReDraw();
                    return false;
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }

                // All four lines must match exactly. Both the pass and the verify-error branches
                // fall through to return true, so true means the test ran, not that it passed.
                if (StrW0 == StrR0 && StrW1 == StrR1 && StrW2 == StrR2 && StrW3 == StrR3)
                {
                    Message.Location = new Point(228, 240);
                    Message.ShowDialog(Constants_Enums.OkCaption, (string)Constants_Enums.USBflashTestOkText, 1);
                    Application.DoEvents();
                    menu.ReDraw();
                }
                else
                {
                    Message.Location = new Point(228, 240);
                    Message.ShowDialog(Constants_Enums.ErrorCaption, (string)Constants_Enums.NoUSBflashVerifyText, 1);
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



        /// <summary>
        /// Callback passed to the update confirmation dialogs; it only raises NeedUpdateFlag, which
        /// ExecuteProgramming reads right after the dialog returns.
        /// </summary>
        void NeedUpdate()
        {
            NeedUpdateFlag = true;
        }

        // Compares dotted versions part by part as numbers; a missing or empty part counts as 0.
        private static int CompareVersions(string a, string b)
        {
            // Example: "1.10" against "1.9" splits to [1,10] and [1,9]; the first parts are equal
            // and 10 > 9, so the result is 1. "2.0" against "2" gives 0, because the missing
            // second part of "2" counts as 0.
            string[] pa = a.Split('.');
            string[] pb = b.Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                // Convert.ToUInt32 throws FormatException for non-digit text and OverflowException
                // for a minus sign or a value above 4294967295; a null string throws on Split, so
                // an empty update file also ends in the caller's catch.
                uint va = (i < pa.Length && pa[i].Length > 0) ? Convert.ToUInt32(pa[i]) : 0;
                uint vb = (i < pb.Length && pb[i].Length > 0) ? Convert.ToUInt32(pb[i]) : 0;
                if (va != vb) return va > vb ? 1 : -1;
            }
            return 0;
        }
        private bool ExecuteProgramming(MenuVALMETRA.MenuItemClass item)  //Функция перепрошивки всех модулей прибора
        {
            // With no logged-in user, nothing is checked or shown and the handler returns true.
            if (MainForm.MForm.AccessC.CurrentUser != null)
            {
                try
                {
                    // Only a user for whom AccessGrantedFor(int.MaxValue) is true may reflash;
                    // anyone else gets AccessErrorText.
                    if (MainForm.MForm.AccessC.CurrentUser.AccessGrantedFor(int.MaxValue))
                    {
                        // The location is set once here and used by every dialog this method
                        // shows.
                        Message.Location = new Point(228, 240);

                        if (Directory.Exists("\\Hard Disk") == false)
                        {
                            Message.ShowDialog(Constants_Enums.WarningCaption, (string)Constants_Enums.NoUSBflashDiskText, 1);
                            return false;
                        }
                        // Выполняем сравнение версий и дат верий Luter'а обновляемого по DiskOnKey и накрытого в данном приборе
                        // если версия и дата микропрограммы для обновления старше версии и даты обновляемого ПО, выводим запрос подтверждения перепрошивки

                        if (Directory.Exists(Constants_Enums.UpdateDir) && File.Exists(Constants_Enums.UpdateFile))
                        {
                            // The update file's first line is read as the version and its second
                            // line as the release date in dd.MM.yyyy form. ParseExact throws on
                            // any other layout or a missing line, which ends in the outer catch.
                            StreamReader sr = new StreamReader(Constants_Enums.UpdateFile);
                            string A = sr.ReadLine();
                            string B = MainForm.ReleaseVersion;
                            string Ad = sr.ReadLine();
                            sr.Close();
                            DateTime Ar = DateTime.ParseExact(Ad, "dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo);
                            DateTime Br = DateTime.ParseExact(MainForm.ReleaseDate, "dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo);

                            // The versions are compared part by part between the dots, each part
                            // as a number. Any other non-digit character throws, and the outer
                            // catch then shows the no-update warning.
                            int VC = CompareVersions(A, B);

                            // An update is offered only if it has a higher version, or the same
                            // version with a later date. Example: "6.3" against "6.2" gives VC = 1
                            // and is offered whatever the dates are. A lower version is never
                            // offered, even with a later date. An equal version with an equal or
                            // earlier date falls through to NoUSBflashUpdateText.
                            if (VC > 0 || (VC == 0 && Ar > Br))
                            {
                                // Shows the version and date change, old -> new, before the
                                // confirmation dialog.
                                Message.ShowDialog(Constants_Enums.UpdateCaption, "Version: " + B + " -> " + A + " \n" + "Date: " + MainForm.ReleaseDate + " -> " + Ad, 1);

                                // Whether the update directory has subdirectories selects which
                                // confirmation text is shown, UpdateText0 or UpdateText1.
                                string[] Subdirs = Directory.GetDirectories(Constants_Enums.UpdateDir);
                                // The flag is cleared before the confirmation dialog, so only a
                                // confirmation given during this call, through NeedUpdate, can
                                // lead to the exit below.
                                NeedUpdateFlag = false;
                                if (Subdirs.Length == 0)
                                {
                                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.UpdateText0, 0, new MessageForm.sfHandler(this.NeedUpdate));
                                }
                                else
                                {
                                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.UpdateText1, 0, new MessageForm.sfHandler(this.NeedUpdate));
                                }

                                // The application exits only if the user confirmed and
                                // Threads.StopThreads returns true. The watchdog is stopped and
                                // both serial ports are closed before Application.Exit.
                                if (NeedUpdateFlag && Threads.StopThreads())
                                {
                                    Threads.StopWatchDog();
                                    if (Device.COM != null) Device.COM.Close();
                                    if (Device.oCOM != null) Device.oCOM.Close();
                                    Application.Exit();
                                }
                                // Returns true whether or not the user confirmed, and also when
                                // the threads could not be stopped.
                                return true;
                            }
                        }
                        // Reached when the update directory or file is missing, or when the update
                        // is not newer than the running release.
                        Message.ShowDialog(Constants_Enums.WarningCaption, (string)Constants_Enums.NoUSBflashUpdateText, 1);
                        return false;
                    }
                    Message.ShowDialog(Constants_Enums.WarningCaption, (string)Constants_Enums.AccessErrorText, 1);
                    return false;
                }
                catch
                {
                    // Any exception while reading, parsing or comparing is reported to the user as
                    // no update being available.
                    Message.ShowDialog(Constants_Enums.WarningCaption, (string)Constants_Enums.NoUSBflashUpdateText, 1);
                    return false;
                }
            }
            else return true;
        }

        private void CreateChanPanel()
        {
            // The property page hangs under the first item of ChanListPanel. If CreateNextPanel
            // returns null, no items are built.
            ChanPropertiesPanel = ChanListPanel.GetItem(0).CreateNextPanel("Канал: ");
            if (ChanPropertiesPanel != null)
            {
                ChanPropertiesPanel.Position = SubMenuPositionEnum.Paging;
                ChanPropertiesPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(this.BeforeRedrawChanPropertiesPanel);
                ChanPropertiesPanel.EscProcedure = new Menu_SetVal_Handler(this.OnExitChanPropertiesPanel);

                MenuItemClass it = ChanPropertiesPanel.AddItem("Имя : ");
                it.ValueLength = 140;
                it.MaxVal = 0;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);

                it = ChanPropertiesPanel.AddItem("Номер : ");
                it.ValueLength = 90;
                // Number and type are read-only: they are inactive and have no ExecuteItem
                // handler.
                it.Active = false;

                it = ChanPropertiesPanel.AddItem("Тип : ");
                it.ValueLength = 140;
                it.Active = false;

                // Underscore rows act as inactive separators between groups of settings.
                it = ChanPropertiesPanel.AddItem("_________________________________________");
                it.Active = false;

                it = ChanPropertiesPanel.AddItem("Текущее значение: ");
                it.ValueLength = 90;
                it.Active = false;
                // The current value and the state rows are marked AutoUpdate, unlike the editable
                // settings.
                it.AutoUpdate = true;

                it = ChanPropertiesPanel.AddItem("Состояние: ");
                it.ValueLength = 90;
                it.Active = false;
                it.AutoUpdate = true;

                it = ChanPropertiesPanel.AddItem("_________________________________________");
                it.Active = false;

                it = ChanPropertiesPanel.AddItem("Тип датчика : ");
                it.ValueLength = 90;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteListPar);
                it = ChanPropertiesPanel.AddItem("Схема включения : ");
                it.ValueLength = 90;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteListPar);
                // The averaging count is limited to the range 1 to 100.
                it = ChanPropertiesPanel.AddItem("Количество усреднений : ");
                it.ValueLength = 90;
                it.ItemType = 2;
                it.MinVal = 1;
                it.MaxVal = 100;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                it = ChanPropertiesPanel.AddItem("Сопротивление датчика в 0,Ом : ");
                it.ValueLength = 90;
                it.ItemType = 4;
                it.MinVal = 0;
                it.MaxVal = 300;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);

                it = ChanPropertiesPanel.AddItem("Сопротивление провода,Ом : ");
                it.ValueLength = 90;
                // Type Next opens a submenu rather than editing in place: "Вручную" accepts a
                // manual entry from 0 to 200, and "Автоматически" runs ExecuteAutoRprov.
                it.Type = ItemTypeEnum.Next;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteRprovPanel);
                SubMenuPanel RprovPanel = it.CreateNextPanel("Задать сопротивление...");
                if (RprovPanel != null)
                {
                    RprovPanel.Position = SubMenuPositionEnum.Paging;
                    it = RprovPanel.AddItem("Вручную");
                    it.Type = ItemTypeEnum.Exec;
                    it.ValueLength = 90;
                    it.ItemType = 4;
                    it.MinVal = 0;
                    it.MaxVal = 200;
                    it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                    it = RprovPanel.AddItem("Автоматически");
                    it.Type = ItemTypeEnum.Exec;
                    it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteAutoRprov);
                }

                // The range limits and the sensor-break thresholds all accept values from -9999.99
                // to 9999.99.
                it = ChanPropertiesPanel.AddItem("Диапазон макс. : ");
                it.ValueLength = 90;
                it.ItemType = 4;
                it.MinVal = -9999.99;
                it.MaxVal = 9999.99;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                it = ChanPropertiesPanel.AddItem("Диапазон мин. : ");
                it.ValueLength = 90;
                it.ItemType = 4;
                it.MinVal = -9999.99;
                it.MaxVal = 9999.99;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                it = ChanPropertiesPanel.AddItem("Обрыв датчика (верх) : ");
                it.ValueLength = 90;
                it.ItemType = 4;
                it.MinVal = -9999.99;
                it.MaxVal = 9999.99;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                it = ChanPropertiesPanel.AddItem("Обрыв датчика (низ) : ");
                it.ValueLength = 90;
                it.ItemType = 4;
                it.MinVal = -9999.99;
                it.MaxVal = 9999.99;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);

                // The compensator type is shown but cannot be selected; its resistance at 0
                // follows the same manual/automatic submenu pattern as the wire resistance.
                it = ChanPropertiesPanel.AddItem("Тип компенсатора ");
                it.ValueLength = 90;
                it.Active = false;
                it = ChanPropertiesPanel.AddItem("Сопротивл. комп. в 0, Ом : ");
                it.ValueLength = 90;
                it.Type = ItemTypeEnum.Next;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecutePcomp0Panel);
                SubMenuPanel Pcomp0Panel = it.CreateNextPanel("Задать сопротивление...");
                if (Pcomp0Panel != null)
                {
                    Pcomp0Panel.Position = SubMenuPositionEnum.Paging;
                    it = Pcomp0Panel.AddItem("Вручную");
                    it.Type = ItemTypeEnum.Exec;
                    it.ValueLength = 90;
                    it.ItemType = 4;
                    it.MinVal = 0;
                    it.MaxVal = 200;
                    it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                    it = Pcomp0Panel.AddItem("Автоматически");
                    it.Type = ItemTypeEnum.Exec;
                    it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteAutoPcomp0);
                }
                it = ChanPropertiesPanel.AddItem("Квадратный корень : ");
                it.ValueLength = 90;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteListPar);
                it = ChanPropertiesPanel.AddItem("Линеаризация квадр. корня : ");
                it.ValueLength = 90;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteListPar);

                it = ChanPropertiesPanel.AddItem("_________________________________________");
                it.Active = false;

                // The zero and span corrections can be entered by hand here, or produced by the
                // automatic correction submenu below.
                it = ChanPropertiesPanel.AddItem("Корректировка нуля : ");
                it.ValueLength = 90;
                it.ItemType = 4;
                it.MinVal = -9999.99;
                it.MaxVal = 9999.99;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                it = ChanPropertiesPanel.AddItem("Корректир. диапазона : ");
                it.ValueLength = 90;
                it.ItemType = 4;
                it.MinVal = -9999.99;
                it.MaxVal = 9999.99;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                it = ChanPropertiesPanel.AddItem("Скорректировать автоматически ");
                it.Type = ItemTypeEnum.Next;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteCorrPanel);
                // The automatic correction takes a maximum and a minimum point, entered first, and
                // then "Скорректировать" runs ExecuteAutoCorr.
                SubMenuPanel CorrPanel = it.CreateNextPanel("Скорректировать...");
                if (CorrPanel != null)
                {
                    CorrPanel.Position = SubMenuPositionEnum.Paging;
                    it = CorrPanel.AddItem("Точка корр-ки макс.");
                    it.Type = ItemTypeEnum.Exec;
                    it.ValueLength = 90;
                    it.ItemType = 4;
                    it.MinVal = -9999.99;
                    it.MaxVal = 9999.99;
                    it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                    it = CorrPanel.AddItem("Точка корр-ки мин.");
                    it.Type = ItemTypeEnum.Exec;
                    it.ValueLength = 90;
                    it.ItemType = 4;
                    it.MinVal = -9999.99;
                    it.MaxVal = 9999.99;
                    it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                    it = CorrPanel.AddItem("Скорректировать");
                    it.Type = ItemTypeEnum.Exec;
                    it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteAutoCorr);
                }
                // This list setting is handled by ExecuteListPar, like the other choice settings.
                it = ChanPropertiesPanel.AddItem("Учитывать корректировки : ");
                it.ValueLength = 90;
                it.ExecuteItem = new Menu_ExecuteItem_Handler(this.ExecuteListPar);

                it = ChanPropertiesPanel.AddItem("_________________________________________");
                it.Active = false;

                it = ChanPropertiesPanel.AddItem("Копировать ");
                it.Type = ItemTypeEnum.Next;
                // The copy submenu lists target channels, numbered from 1 because ZeroBased is
                // false. CanAdded is false, so the list cannot be extended from the menu.
                SubMenuPanel ChanListPanel2 = it.CreateNextPanel("Доступные каналы");
                if (ChanListPanel2 != null)
                {
                    ChanListPanel2.Position = SubMenuPositionEnum.Paging;
                    ChanListPanel2.Numerical = true;
                    ChanListPanel2.ZeroBased = false;
                    ChanListPanel2.CanAdded = false;
                    ChanListPanel2.BeforeRedraw = new Menu_BeforeRedraw_Handler(this.BeforeRedrawCopyChListPanel);

                    // Only 50 hidden placeholder entries, each titled "need", are created here.
                    // Each one runs CopyChData when selected.
                    for (int i = 0; i < 50; i++)
                    {
                        it = ChanListPanel2.AddItem("need");
                        it.Visible = false;
                        it.ExecuteItem = new Menu_ExecuteItem_Handler(this.CopyChData);
                    }
                }
            }
        }
    }
}
