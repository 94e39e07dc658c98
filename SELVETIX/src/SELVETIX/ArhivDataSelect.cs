/*
 * Shows a month-by-month calendar of one stored archive, lets the operator mark days with the
 * keyboard, and then copies the marked days to a USB drive or deletes them. Show loads the archive
 * into the ArhClass held in Arhive. Each key press then either moves through the archive through
 * Arhive.KeyPress and redraws with RefreshScreen, or drives the action panel SelPanel. Copy and
 * delete run on a worker thread that calls the device database and clears its own thread field
 * when done. A one-second timer polls that field, mirrors progress into the shared InfoBox and
 * reports the result, and the watchdog is stopped around each long database call and pinned on
 * every timer tick.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using SELVETIX.Variables;
using System.Drawing;
using System.IO;
using System.Threading;
using RMT.Menu;
using OpenNETCF.IO;

namespace SELVETIX
{
    public partial class ArhivDataSelect : Form
    {
        public MessageForm Message = new MessageForm();
        /// <summary>
        /// Read once by the field initializer during construction, so MainForm.MForm and its Device
        /// must already exist before this form is created.
        /// </summary>
        private Variables.DeviceVariables Device = MainForm.MForm.Device;
        /// <summary>
        /// A single progress window reused for archive analysis, free-space checking, copying and
        /// deleting; it is shown and hidden around each of these steps.
        /// </summary>
        private InfoForm InfoBox = new InfoForm();
        /// <summary>
        /// Cell list in grid order: index i holds the picture for day i+1, and index 31 holds the
        /// whole-month cell Dall. RefreshScreen relies on this order to pick image i from each
        /// image list and marker cp(i+1).
        /// </summary>
        public ArrayList PicArray = new ArrayList();
        
        public ArhivDataSelect()
        {
            InitializeComponent();
            // The cells must be added in day order, because RefreshScreen pairs list position i
            // with day entry tDay[i].
            PicArray.Add(D1);PicArray.Add(D2);PicArray.Add(D3);PicArray.Add(D4);PicArray.Add(D5);PicArray.Add(D6);PicArray.Add(D7);
            PicArray.Add(D8);PicArray.Add(D9);PicArray.Add(D10);PicArray.Add(D11);PicArray.Add(D12);PicArray.Add(D13);PicArray.Add(D14);
            PicArray.Add(D15);PicArray.Add(D16);PicArray.Add(D17);PicArray.Add(D18);PicArray.Add(D19);PicArray.Add(D20);PicArray.Add(D21);
            PicArray.Add(D22);PicArray.Add(D23);PicArray.Add(D24);PicArray.Add(D25);PicArray.Add(D26);PicArray.Add(D27);PicArray.Add(D28);
            PicArray.Add(D29);PicArray.Add(D30);PicArray.Add(D31);PicArray.Add(Dall);
        }

        /// <summary>
        /// Opens the form only when a folder named after the archive exists under the storage DB
        /// directory. Otherwise it shows an error and returns with the form still hidden.
        /// </summary>
        public void Show(string ArhName)
        {
            // если архива нет то выход
            if (!Directory.Exists(Constants_Enums.StorageDir + "\\DB\\" + ArhName))
            {
                Message.ShowDialog(Constants_Enums.USBflashNODBText, Constants_Enums.ErrorCaption, (byte)1);
                return;
            }

            // The wait window is shown and repainted before ArhClass is built, so it stays visible
            // while the archive is scanned on this thread.
            InfoBox.Show(Constants_Enums.WaitArhAnalizeCaption, Constants_Enums.WaitArhAnalizeText);
            InfoBox.Refresh();

            // вывод данных по архиву
            Arhive = new ArhClass(ArhName);
            // Header labels take the archive name and its first and last day text straight from
            // the loaded archive.
            ArhNameLbl.Text = ArhName;
            MinDateLbl.Text = Arhive.FirstDay;
            MaxDateLbl.Text = Arhive.LastDay;
            RefreshScreen();

            InfoBox.Hide();
            InfoBox.Refresh();
            
            // The form itself appears only after the grid has been drawn for the selected month.
            base.Show();
        }

        /// <summary>
        /// Set by Show and read by every handler below, so key handling and copying expect Show to
        /// have run first.
        /// </summary>
        public ArhClass Arhive;

        /// <summary>
        /// Redraws the grid, header and totals from Arhive. The grid part needs both the selected
        /// year and the selected month index to be non-negative, while the totals line is
        /// recomputed for any loaded archive.
        /// </summary>
        private void RefreshScreen()
        {
            if (Arhive != null)
            {
                if (Arhive.SelectedYearId >= 0 && Arhive.SelectedYear.SelectedMonthId >= 0)
                {
                    // The left arrow is hidden only at month 0 of year 0, where there is no
                    // earlier month to move to.
                    if(Arhive.SelectedYearId == 0 && Arhive.SelectedYear.SelectedMonthId == 0)
                        LeftAr.Visible = false;
                    else LeftAr.Visible = true;

                    // The right arrow is hidden only at the last month of the last year in the
                    // archive.
                    if (Arhive.SelectedYearId == Arhive.Year.Count-1 && 
                        Arhive.SelectedYear.SelectedMonthId == Arhive.SelectedYear.Month.Count - 1)
                        RightAr.Visible = false;
                    else RightAr.Visible = true;

                    MonthName.Text = Arhive.SelectedYear.SelectedMonth.Month + " " + Arhive.SelectedYear.Year;
                    // Formatted with two decimals, so a month of 45.3 MB is shown as "45.30 Мб".
                    MothDescriptionLbl.Text = "Размер архива за месяц: " + Arhive.SelectedYear.SelectedMonth.MonthMBSize.ToString("#0.00") + " Мб";

                    // There are three cases here. A selected day shows its own size, with
                    // 2,500,000 bytes becoming "2.50 Мб". Otherwise a SelectedDayId of 31 means
                    // the cursor is on the whole-month cell. Any other case clears the text.
                    if (Arhive.SelectedYear.SelectedMonth.SelectedDay != null)
                        AboutLabel.Text = "Размер данных выделенного дня: " + 
                            (Arhive.SelectedYear.SelectedMonth.SelectedDay.DayByteSize / 1000000.0).ToString("#0.00") + 
                            " Мб";
                    else if (Arhive.SelectedYear.SelectedMonth.SelectedDayId == 31) 
                        AboutLabel.Text = "Выбрать все дни месяца";
                    else AboutLabel.Text = "";

                    int i = 0;
                    // Walks all 32 cells. Cells past the end of this month's day list are hidden,
                    // so a 30-day month hides D31 and, in this loop, also Dall.
                    foreach (PictureBox pic in PicArray)
                    {
                        if (i < Arhive.SelectedYear.SelectedMonth.tDay.Count)
                        {
                            ArhDay D = (ArhDay)Arhive.SelectedYear.SelectedMonth.tDay[i];
                            // The image is chosen by priority: cursor plus mark, then cursor only,
                            // then mark only, then day with data, then empty day. Each image list
                            // is indexed by the same i, so its picture i belongs to day i+1.
                            if (D.Selected)
                            {
                                if (D.Checked)
                                    pic.Image = SelCH_imageList.Images[i];
                                else
                                    pic.Image = Sel_imageList.Images[i];
                            }
                            else if (D.Checked)
                                pic.Image = CH_imageList.Images[i];
                            else if (D.Present)
                                pic.Image = F_imageList.Images[i];
                            else pic.Image = C_imageList.Images[i];

                            // The small marker over the cell follows the day's Copyed flag; SetCp
                            // maps the zero-based i to panel cp(i+1).
                            SetCp(i, D.Copyed);
                            pic.Visible = true;
                        }
                        else pic.Visible = false;
                        i++;
                    }

                    // Forced visible after the loop because the loop hides the cell at index 31
                    // whenever the month has at most 31 day entries.
                    Dall.Visible = true;
                    if (Arhive.SelectedYear.SelectedMonth.SelectedDayId == 31)
                        Dall.Image = ALL_imageList.Images[1];
                    else Dall.Image = ALL_imageList.Images[0];
                }

                // Totals cover every marked day in every year and month, not only the month on
                // screen. For example, three marked days of 1,500,000 bytes each give "4.50 Мб"
                // and "Выбрано дней: 3".
                double size = 0;
                int days = 0;
                foreach (ArhYear Y in Arhive.Year)
                {
                    foreach (ArhMonth M in Y.Month)
                    {
                        foreach(ArhDay D in M.tDay)
                        {
                            if (D.Checked)
                            {
                                days++;
                                size += (D.DayByteSize / 1000000.0);
                            }
                        }
                    }
                }
                // The '\r' splits the size and the day count onto two lines of the two-line-high
                // InfoLabel.
                InfoLabel.Text = "Размер выбранных данных: " + size.ToString("#0.00") + " Мб" + '\r' + "Выбрано дней: " + days.ToString();
            }
        }

        /// <summary>
        /// Pulls the form back onto the screen whenever it extends past the configured resolution,
        /// leaving a 10-pixel margin. For example, with a screen height of 480, a form height of
        /// 420 and Y at 100, the bottom edge at 520 is too low, so Y becomes 50.
        /// </summary>
        private void ArhivDataSelect_Paint(object sender, PaintEventArgs e)
        {
            if (Location.Y + Height > Constants_Enums.ScrYres)
                Location = new Point(Location.X, Constants_Enums.ScrYres - 10 - Height);
            if (Location.X + Width > Constants_Enums.ScrXres)
                Location = new Point(Constants_Enums.ScrXres - 10 - Width, Location.Y);
        }

        /// <summary>
        /// Handles two keyboard modes. While SelPanel is visible, keys pick and run an action.
        /// Otherwise they move the cursor or mark days through Arhive, or open or close the panel.
        /// </summary>
        private void ArhivDataSelect_KeyDown(object sender, KeyEventArgs e)
        {
            // сохраним снимок экрана
            if (e.KeyCode == Keys.Snapshot)
            {
                // The screenshot key is handled in both modes and does not return, so the same key
                // press continues through the checks below.
                MainForm.MForm.BitmapSave(false);
            }
            // работа с окном выбора действия
            if (SelPanel.Visible)
            {
                // закрываем окно выбора
                if (e.KeyCode == Keys.Escape)
                {
                    // Closing the panel redraws the grid, which the panel was covering.
                    SelPanel.Visible = false;
                    RefreshScreen();
                    return;
                }
                // вход
                if (e.KeyCode == Keys.Enter)
                {
                    // SelPunktID maps to the panel rows in screen order: 0 copy selected, 1
                    // delete, 2 copy new, 3 copy all. Every branch of this switch returns, so the
                    // highlight code below does not run for Enter.
                    switch (SelPunktID)
                    {
                        case 1:     // удалить
                            // OK is cleared before the dialog and is true afterwards only if
                            // ReSave has run by the time ShowDialog returns.
                            OK = false;
                            Message.ShowDialog(Constants_Enums.DelArhivCaption, Constants_Enums.DelArhivText, 0, new MessageForm.sfHandler(ReSave));
                            if (OK)
                            {
                                // проверка на существование данных
                                long size = 0;
                                // Sums the bytes of every marked day across the whole archive; a
                                // zero total stops here with a warning and starts no thread.
                                foreach (ArhYear Y in Arhive.Year)
                                {
                                    foreach (ArhMonth M in Y.Month)
                                    {
                                        foreach (ArhDay D in M.tDay)
                                        {
                                            if (D.Checked) size += D.DayByteSize;
                                        }
                                    }
                                }
                                if (size == 0)
                                {
                                    Message.ShowDialog(Constants_Enums.USBflashDBNoDataText, Constants_Enums.WarningCaption, 1);
                                    return;
                                }

                                // Passes null for the break handler, so unlike copying, the delete
                                // has no cancel hook from this form.
                                InfoBox.Show(Constants_Enums.WaitArhivDelCaption, Constants_Enums.WaitArhivDelText, null, true);

                                // The worker runs the delete off the UI thread. timer2 then polls
                                // ThDel once a second and reports when the worker has set it back
                                // to null.
                                ThDel = new Thread(new ThreadStart(ThDelWork));
                                ThDel.Start();
                                timer2.Enabled = true;
                            }
                            return;
                        case 2:     // выделить новые
                            foreach (ArhYear Y in Arhive.Year)
                            {
                                foreach (ArhMonth M in Y.Month)
                                {
                                    foreach (ArhDay D in M.tDay)
                                    {
                                        // Marks only days that have data and are not yet flagged
                                        // as copied. It then falls into the copy branch, and these
                                        // marks stay set even if that confirmation is declined.
                                        if (D.Present && !D.Copyed) D.Checked = true;
                                    }
                                }
                            }
                            goto case 0;
                        case 3:     // выделить все
                            foreach (ArhYear Y in Arhive.Year)
                            {
                                foreach (ArhMonth M in Y.Month)
                                {
                                    foreach (ArhDay D in M.tDay)
                                    {
                                        // Marks every day that has data, already copied or not,
                                        // and then continues into the same copy confirmation.
                                        if (D.Present) D.Checked = true;
                                    }
                                }
                            }
                            goto case 0;
                        case 0:     // копировать
                        default:
                            OK = false;
                            Message.ShowDialog(Constants_Enums.USBflashDBCopyCaption, Constants_Enums.USBflashDBCopyText, 0, new MessageForm.sfHandler(ReSave));
                            if (OK)
                            {
                                try
                                {
                                    // тестируем карту памяти
                                    if (!Directory.Exists(Constants_Enums.USBStorageDir))
                                    {
                                        Message.ShowDialog(Constants_Enums.NoUSBflashDiskText, Constants_Enums.WarningCaption, 1);
                                        return;
                                    }

                                    // проверка на существование данных
                                    long size = 0;
                                    foreach (ArhYear Y in Arhive.Year)
                                    {
                                        foreach (ArhMonth M in Y.Month)
                                        {
                                            foreach (ArhDay D in M.tDay)
                                            {
                                                if (D.Checked) size += D.DayByteSize;
                                            }
                                        }
                                    }
                                    // With nothing marked the copy is refused before the drive is
                                    // queried.
                                    if (size == 0)
                                    {
                                        Message.ShowDialog(Constants_Enums.USBflashDBNoDataText, Constants_Enums.WarningCaption, 1);
                                        return;
                                    }

                                    // тестируем карту памяти на свободное пространство
                                    InfoBox.Show(Constants_Enums.WaitDBAnalizeCaption, Constants_Enums.WaitDBAnalizeText);
                                    InfoBox.Refresh();
                                    // корректируем сторожевой таймер
                                    Device.WatchDog.StopTimer();
                                    // получаем реальный размер свободного пространства флешки
                                    long TotalStorageFreeSpace = StorageCard.GetDiskFreeSpace(Constants_Enums.USBStorageDir).TotalFreeBytes;
                                    // возобновляем работу сторожевого таймера
                                    Device.WatchDog.PinTimer();
                                    // The free-space query runs with the watchdog stopped, and
                                    // PinTimer then SetTimer restart it, as ThWork does around the
                                    // copy.
                                    Device.WatchDog.SetTimer();

                                    InfoBox.Hide();
                                    InfoBox.Refresh();

                                    // Requires a 1,000,000-byte reserve on top of the data. For
                                    // example, 45,300,000 marked bytes need more than 46,300,000
                                    // free bytes.
                                    if (size + 1000000 < TotalStorageFreeSpace)
                                    {
                                        // BreakC is handed to the progress window as its break
                                        // handler, which lets the user stop the copy while timer1
                                        // tracks progress.
                                        InfoBox.Show(Constants_Enums.WaitDBCopyCaption, Constants_Enums.WaitDBCopyText, new InfoForm.BreakHandler(BreakC), true);

                                        ThCopy = new Thread(new ThreadStart(ThWork));
                                        ThCopy.Start();
                                        timer1.Enabled = true;
                                    }
                                    else
                                    {
                                        // Shows the marked size by dropping the last three digits.
                                        // For example, 1234567 becomes "1234 Kb", while 512 stays
                                        // "512 Byte".
                                        string sValue = size.ToString();
                                        if (sValue.Length > 3)
                                        {
                                            sValue = sValue.Substring(0, sValue.Length - 3);
                                            sValue += " Kb";
                                        }
                                        else sValue += " Byte";
                                        Message.ShowDialog(Constants_Enums.NoUSBflashSpaceText + sValue, Constants_Enums.WarningCaption, 1);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any exception in the copy branch is shown to the user, and
                                    // the wait window is hidden in case it was still open.
                                    Message.ShowDialog("Ошибка! " + ex.Message, Constants_Enums.WarningCaption, 1);
                                    InfoBox.Hide();
                                    InfoBox.Refresh();
                                }
                            }
                            return;
                    }
                }
                // выбор действия в окне
                if (e.KeyCode == Keys.Up)
                {
                    // Up and Down keep SelPunktID within 0 to 3, the four panel rows.
                    if (SelPunktID > 0) SelPunktID--;
                }
                if (e.KeyCode == Keys.Down)
                {
                    if (SelPunktID < 3) SelPunktID++;
                }
                // рисуем результат выбора
                CopyLbl.BackColor = Color.Silver;
                DelLbl.BackColor = Color.Silver;
                CopyNewLbl.BackColor = Color.Silver;
                CopyAllLbl.BackColor = Color.Silver;
                switch (SelPunktID)
                {
                    case 0:
                        CopyLbl.BackColor = Color.DodgerBlue;
                        break;
                    case 1:
                        DelLbl.BackColor = Color.DodgerBlue;
                        break;
                    case 2:
                        CopyNewLbl.BackColor = Color.DodgerBlue;
                        break;
                    case 3:
                        CopyAllLbl.BackColor = Color.DodgerBlue;
                        break;
                }
            }
            else
            {
                if (e.KeyCode == Keys.Escape)
                {
                    // Escape in grid mode only hides the form; Arhive and its marks stay loaded
                    // for the next Show.
                    Hide();
                    return;
                }
                // вход
                if (e.KeyCode == Keys.Enter)
                {
                    // Opening the panel always starts on the copy row, both in SelPunktID and in
                    // the highlight.
                    SelPanel.Visible = true;
                    CopyLbl.BackColor = Color.DodgerBlue;
                    DelLbl.BackColor = Color.Silver;
                    CopyNewLbl.BackColor = Color.Silver;
                    CopyAllLbl.BackColor = Color.Silver;
                    SelPunktID = 0;
                    return;
                }
                // выбор 
                Arhive.KeyPress(e.KeyCode);

                // прорисовка
                RefreshScreen();
            }
        }

        /// <summary>
        /// Index of the highlighted action row, 0 to 3, reset to 0 each time the panel opens.
        /// </summary>
        private byte SelPunktID = 0;
        private bool OK = false;
        /// <summary>
        /// Confirmation callback given to MessageForm; the caller reads OK right after ShowDialog.
        /// </summary>
        private void ReSave() { OK = true; }

        /// <summary>
        /// Non-null while a copy worker runs. The worker sets it to null when it finishes, and
        /// timer1 uses that as its completion signal.
        /// </summary>
        private Thread ThCopy = null;
        /// <summary>
        /// Result of the last database call made by either worker, read by the matching timer once
        /// its thread field is null.
        /// </summary>
        private bool OkCopy;
        /// <summary>
        /// Clears StopCopy first so an earlier cancel does not end this copy. It then copies into
        /// USBStorageDir\ARHrep\&lt;device name&gt;\&lt;archive name&gt;\DB with the watchdog
        /// stopped for the whole call.
        /// </summary>
        private void ThWork()
        {
            Device.DataBase.StopCopy = false;

            string dat = Constants_Enums.USBStorageDir + "\\ARHrep\\" + Device.Name + "\\" + Arhive.ArhName + "\\DB";

            Device.WatchDog.StopTimer();
            OkCopy = Device.DataBase.CopyTo(Arhive, dat);
            ThCopy = null;
            Device.WatchDog.PinTimer();
            Device.WatchDog.SetTimer();
        }

        /// <summary>
        /// Non-null while a delete worker runs, and cleared by the worker when it finishes, as with
        /// ThCopy.
        /// </summary>
        private Thread ThDel = null;
        private void ThDelWork()
        {
            Device.WatchDog.StopTimer();
            OkCopy = Device.DataBase.Del(Arhive);
            // After the delete, the device storage size is refreshed, and a failed refresh is
            // reported as a separate error.
            if (!Device.Get_StorageSize()) Device.SendError("Ошибка получения состояния памяти!");
            ThDel = null;
            Device.WatchDog.PinTimer();
            Device.WatchDog.SetTimer();
        }
        /// <summary>
        /// Runs when the user breaks the copy: it sets StopCopy and updates the wait window text.
        /// timer1 later reports such a run as partially copied.
        /// </summary>
        private void BreakC()
        {
            Device.DataBase.StopCopy = true;
            InfoBox.StatusLbl.Text = Constants_Enums.WaitDBBreakCopyText;
            InfoBox.Refresh();
        }

        /// <summary>
        /// Runs every 1000 ms while a copy is active. It pins the watchdog and copies CopyValue
        /// into the progress bar only when the value has changed. Once ThCopy is null it stops
        /// itself, hides the wait window and reports the result.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                Device.WatchDog.PinTimer();
                if (ThCopy != null)
                {
                    if (InfoBox.ProgressBar.Value != Device.DataBase.CopyValue)
                    {
                        InfoBox.ProgressBar.Value = (int)Device.DataBase.CopyValue;
                        InfoBox.ProgressBar.Refresh();
                    }
                }
                else
                {
                    timer1.Enabled = false;
                    InfoBox.Hide();
                    InfoBox.Refresh();
                    string mesg = "";
                    try
                    {
                        // A failed copy sends an error with the database's last message and also
                        // shows that message in InfoLabel.
                        if (!OkCopy)
                        {
                            mesg = "Ошибка копирования архива: " + Device.DataBase.LastErrorMsg;
                            InfoLabel.Text = Device.DataBase.LastErrorMsg;
                            Device.SendError(mesg);
                        }
                        else
                        {
                            if (Device.DataBase.StopCopy) mesg = "Архив " + Arhive.ArhName + " частично скопирован";
                            else mesg = "Архив " + Arhive.ArhName + " скопирован";
                            // The current user's name is added only when someone is logged in.
                            if (MainForm.MForm.AccessC.CurrentUser != null) mesg += " пользователем " + MainForm.MForm.AccessC.CurrentUser.Name;
                            Device.SendEvent(mesg);
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same polling pattern as timer1 but for the delete worker. It still reads progress from
        /// CopyValue and reports the result held in OkCopy.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            try
            {
                Device.WatchDog.PinTimer();
                if (ThDel != null)
                {
                    if (InfoBox.ProgressBar.Value != Device.DataBase.CopyValue)
                    {
                        InfoBox.ProgressBar.Value = (int)Device.DataBase.CopyValue;
                        InfoBox.ProgressBar.Refresh();
                    }
                }
                else
                {
                    timer2.Enabled = false;
                    InfoBox.Hide();
                    InfoBox.Refresh();
                    string mesg = "";
                    try
                    {

                        if (!OkCopy)
                        {
                            mesg = "Ошибка удаления архива: " + Device.DataBase.LastErrorMsg;
                            InfoLabel.Text = Device.DataBase.LastErrorMsg;
                            Device.SendError(mesg);
                        }
                        else
                        {
                            mesg = "Часть архива " + Arhive.ArhName + " удалена";
                            if (MainForm.MForm.AccessC.CurrentUser != null) mesg += " пользователем " + MainForm.MForm.AccessC.CurrentUser.Name;
                            Device.SendEvent(mesg);
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Shows or hides the copied marker for grid position i, where 0 is day 1 and 30 is day 31;
        /// any other index changes nothing.
        /// </summary>
        private void SetCp(int i, bool set)
        {
            switch (i)
            {
                case 0:
                    cp1.Visible = set;
                    break;
                case 1:
                    cp2.Visible = set;
                    break;
                case 2:
                    cp3.Visible = set;
                    break;
                case 3:
                    cp4.Visible = set;
                    break;
                case 4:
                    cp5.Visible = set;
                    break;
                case 5:
                    cp6.Visible = set;
                    break;
                case 6:
                    cp7.Visible = set;
                    break;
                case 7:
                    cp8.Visible = set;
                    break;
                case 8:
                    cp9.Visible = set;
                    break;
                case 9:
                    cp10.Visible = set;
                    break;
                case 10:
                    cp11.Visible = set;
                    break;
                case 11:
                    cp12.Visible = set;
                    break;
                case 12:
                    cp13.Visible = set;
                    break;
                case 13:
                    cp14.Visible = set;
                    break;
                case 14:
                    cp15.Visible = set;
                    break;
                case 15:
                    cp16.Visible = set;
                    break;
                case 16:
                    cp17.Visible = set;
                    break;
                case 17:
                    cp18.Visible = set;
                    break;
                case 18:
                    cp19.Visible = set;
                    break;
                case 19:
                    cp20.Visible = set;
                    break;
                case 20:
                    cp21.Visible = set;
                    break;
                case 21:
                    cp22.Visible = set;
                    break;
                case 22:
                    cp23.Visible = set;
                    break;
                case 23:
                    cp24.Visible = set;
                    break;
                case 24:
                    cp25.Visible = set;
                    break;
                case 25:
                    cp26.Visible = set;
                    break;
                case 26:
                    cp27.Visible = set;
                    break;
                case 27:
                    cp28.Visible = set;
                    break;
                case 28:
                    cp29.Visible = set;
                    break;
                case 29:
                    cp30.Visible = set;
                    break;
                case 30:
                    cp31.Visible = set;
                    break;
            }
        }
    }
}
