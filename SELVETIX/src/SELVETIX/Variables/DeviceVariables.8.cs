/*
 * Keeps one device's settings and live state, together with its lists of peripherals, pens,
 * events, reports and screens, and saves and loads them as one-value-per-line text files in a
 * project folder on the storage card. LoadProject reads Device.rmt, rebuilds each list from
 * numbered subfolders and then connects the database. SaveProject writes the same fields in the
 * same order, so the two methods must change together. The class also drives the main form: it
 * shows the selected screen, switches to a generated set of test screens and back, and sets the
 * output COM port's DTR line from the screen-saver state. Shared lists are guarded by their
 * SyncRoot locks, and time and saver state by locking the object itself.
 */
using System;
using System.Windows.Forms;
using OpenNETCF.Win32;
using OpenNETCF.IO;
using System.Collections;
using System.IO;
using System.Drawing;
using RMT.DB;
using System.Globalization;
using SELVETIX;

namespace SELVETIX.Variables
{
    /// <summary>
    /// Device-wide settings object; the inherited Name member stores the device name that the
    /// DeviceName property exposes.
    /// </summary>
    public class DeviceVariables : NamesClass
    {
        #region Внешние переменные
        /// <summary>
        /// Project database handle, used by Get_OldDbSize and connected through Initiate at the end
        /// of LoadProject and, when no flash target is given, SaveProject.
        /// </summary>
        public BD DataBase;
        /// <summary>
        /// Stopped while project files are written or read, then pinned and re-armed in the finally
        /// blocks of SaveProject and LoadProject.
        /// </summary>
        public WatchDogClass WatchDog;
        /// <summary>
        /// Last clock value that Now_Time accepted; Now_Time returns it, and Set_Time overwrites it
        /// directly.
        /// </summary>
        public DateTime rNow_Time;
        /// <summary>
        /// Raised by the DeviceName setter whenever the name changes; nothing in this class clears
        /// it.
        /// </summary>
        public bool DeviceName_New;
        /// <summary>
        /// Set_Type accepts only 1 to 254; LoadLastProjName assigns it directly after a successful
        /// byte parse.
        /// </summary>
        public byte Type; // тип устройства
        public string DeviceType;
        public string ZavNumber;
        /// <summary>
        /// Network address; Set_DevAddr keeps it in 1 to 240 and logs the change, while the
        /// DevAddress setter stores any byte.
        /// </summary>
        byte DevAddr;
        public byte Language;
        /// <summary>
        /// Backing flag for ChanValEmul; fields marked NonSerialized are left out by the runtime
        /// serializer.
        /// </summary>
        [NonSerialized()]
        bool prChanValEmul;
        /// <summary>
        /// Backing flag for PenUstValEmul, which SetTestMode turns on and CloseTestMode turns off.
        /// </summary>
        [NonSerialized()]
        private bool prPenUstValEmul;
        /// <summary>
        /// Position of the pen on the selected test screen whose setpoints are being tried; chosen
        /// by SetTestMode.
        /// </summary>
        [NonSerialized()]
        public int PenEmulIndex;
        /// <summary>
        /// Setpoint position within that pen; SetTestMode leaves it at -1 when no pen on the first
        /// test screen has setpoints.
        /// </summary>
        [NonSerialized()]
        public int UstEmulIndex;
        public byte StartScreen;//номер экрана, открываемого при запуске прибора
        public int ActiveScreen; // активный экран, включенный в данный момент
        /// <summary>
        /// Index into Constants_Enums.TypeOfScreenDataList; Set_TypeOfScreenData hides the archive
        /// panel when it is 0.
        /// </summary>
        [NonSerialized()]
        public int TypeOfScreenData;
        /// <summary>
        /// Raised by Set_TypeOfScreenData only when the stored value actually changes.
        /// </summary>
        public bool TypeOfScreenData_new;
        /// <summary>
        /// Raised by the PrjName setter on any change, including the assignment made at the start
        /// of SaveProject and LoadProject.
        /// </summary>
        public bool PrjName_New;
        string pPrjName;
        public bool LowMemory;
        public byte uCriticalSize;
        public bool LowDBMemory;
        public byte DBCriticalSize;
        public byte HDDCriticalSize;
        /// <summary>
        /// Backing field for EndOfMemory; it is public, so writing it directly skips the events the
        /// property raises.
        /// </summary>
        public bool pEndOfMemory;
        public byte HDDVeryCriticalSize; //критический размер диска


        public long TotalBytes;
        public long FreeBytes;
        public long SystemSize;
        /// <summary>
        /// Filled through the out argument of DataBase.GetSize in Get_OldDbSize.
        /// </summary>
        public long OldDbSize;
        public byte ScreenScroll;
        /// <summary>
        /// Moment when the next automatic screen change is due; ShowScreen() sets it only when
        /// ScreenScroll is non-zero.
        /// </summary>
        public DateTime NextScreenSwitchTime;
        public byte SWtime; // Переход на время летнее - зимнее
        public byte ScrSaveOnEvent; //Включать заставку при событии
        /// <summary>
        /// Object whose value ScreenSaverRefresh checks when ScrSaveOnEvent is 1; it is replaced by
        /// AddEventObject and rebuilt by LoadProject.
        /// </summary>
        public DPenClass EventObject;
        public byte ScrSaveOnTime; // Включать заставку через время, указанное в WaitTime
        /// <summary>
        /// Minutes of inactivity, 1 to 60 as accepted by Set_WaitTime, that KeyWasPressed adds to
        /// the current time.
        /// </summary>
        public byte WaitTime;
        public bool ScreenSaverState;
        /// <summary>
        /// Deadline after which the timed screen saver may switch; moved forward by every
        /// KeyWasPressed call.
        /// </summary>
        DateTime TimeToOff;


        /// <summary>
        /// Set_BlockLength keeps it in 1 to 254.
        /// </summary>
        public byte BlockLength;
        /// <summary>
        /// Set_Precision keeps it strictly between 0 and 1.
        /// </summary>
        public double Precision;
        public byte CompressDataEnable;
        /// <summary>
        /// Backing flag for RegOnLine; a change of state appends a marker record to every pen's
        /// buffer.
        /// </summary>
        bool tRegOnLine;
        /// <summary>
        /// Continuous save mode; it excludes the button, alarm and time modes, since each setter
        /// clears the other side when it enables its own.
        /// </summary>
        public byte DataConstSave;
        public byte DataButtonSave;
        /// <summary>
        /// Reset to false by Set_DataButtonSave whenever the button-save setting changes.
        /// </summary>
        public bool NeedToButtonSave;
        public byte DataAlarmSave;
        public byte DataTimeSave;
        /// <summary>
        /// Stored in Device.rmt as separate hour, minute and second lines.
        /// </summary>
        public TimeSpan onTime;
        public TimeSpan offTime;
        bool tRegOnLineF;
        public byte DataAlarmSaveF;
        public bool AlarmFastSave;
        /// <summary>
        /// Selects how ALARMfast measures its post window: 0 counts from the event start, any other
        /// value counts from the event end.
        /// </summary>
        public byte DataAlarmSaveMode;
        public byte DataTimeSaveF;
        public TimeSpan onTimeF;
        public TimeSpan offTimeF;
        /// <summary>
        /// PostTimeF is the window ALARMfast adds after the event start or end; both values are
        /// saved as hour, minute and second lines.
        /// </summary>
        public TimeSpan PredTimeF;
        public TimeSpan PostTimeF;

        [NonSerialized()]
        public COM_port COM;
        /// <summary>
        /// Output COM port; Set_OutCOM_BaudRate changes its speed and ScreenSaverRefresh drives its
        /// DTR line, and both check it for null first.
        /// </summary>
        [NonSerialized()]
        public COM_port oCOM;
        /// <summary>
        /// Index into Constants_Enums.ComSpeedArray; it changes only after the port has accepted
        /// the new speed.
        /// </summary>
        public byte OutCOM_BaudRate;
        public byte SlotCount;
        public byte ErrMissingCount; // Количество пропущенных опросов
        [NonSerialized()]
        public byte InCOM_BaudRate;
        public byte ExtDevEn;
        [NonSerialized()]
        public bool NeedToScreenRedrawByCOMPort;
        byte ParSection;
        public bool NeedToSaveParameters;

        public int MaxPeriferalsCount;
        public int MaxUsersCount;
        public int MaxDataCount;
        /// <summary>
        /// Peripheral list, guarded by its SyncRoot; entries carry an Index taken from their
        /// numbered project subfolder.
        /// </summary>
        public ArrayList Periferals;
        [NonSerialized()]
        public int MaxPenCount;
        public ArrayList Pen;
        [NonSerialized()]
        public int MaxEventCount;
        /// <summary>
        /// Event list; LoadProject always leaves at least one entry, and entry 0 is the one ALARM
        /// and ALARMfast read.
        /// </summary>
        public ArrayList Event;
        [NonSerialized()]
        public int MaxReportCount;
        public ArrayList Report;
        [NonSerialized()]
        public int MaxScreenCount;
        #endregion

        #region Внутренние переменные для тестовых уставок
        /// <summary>
        /// Holds the real screen list while test mode has swapped Screen for the generated test
        /// screens.
        /// </summary>
        [NonSerialized()]
        ArrayList TmpScreen;
        /// <summary>
        /// Screen list currently shown; SetTestMode points it at TestScreen and CloseTestMode
        /// restores it from TmpScreen.
        /// </summary>
        public ArrayList Screen;
        /// <summary>
        /// Generated test screens; SetTestMode clears and refills it, so it must already be
        /// allocated before that call.
        /// </summary>
        [NonSerialized()]
        ArrayList TestScreen;
        /// <summary>
        /// ActiveScreen saved on entering test mode and written back by CloseTestMode.
        /// </summary>
        [NonSerialized()]
        int OldActiveScreen;
        #endregion


        [NonSerialized()]
        public byte FindState;
        [NonSerialized()]
        public bool StopFind;
        [NonSerialized()]
        public byte ShowMessageFlag;
        [NonSerialized()]
        public byte Addr;

        /// <summary>
        /// Set by Okfunc.
        /// </summary>
        [NonSerialized()]
        bool bOk;

        /// <summary>
        /// Set to true while LoadProject runs and set back to false after a load or save finishes.
        /// </summary>
        public bool ITsLoadPrjNow;
        

        /// <summary>
        /// Returns the device clock but refuses small backward steps. A jump back of more than 30
        /// minutes is reported and accepted, and a forward or equal reading is taken as it is.
        /// </summary>
        public DateTime Now_Time
        {
            get
            {
                // Locking the object makes the read-compare-update of rNow_Time atomic; Set_Time
                // and several callers take the same lock, and a thread may enter it again.
                lock (this)
                {
                    try
                    {
                        DateTime Time = Variables.Menu.Time.GetDateTime();
                        // For example, with rNow_Time at 12:00 a reading of 11:40 is 20 minutes
                        // back, so 12:00 is still returned; a reading of 11:00 is 60 minutes back
                        // and becomes the new time.
                        if (Time < rNow_Time)
                        {
                            TimeSpan Dif = rNow_Time.Subtract(Time);
                            if (Dif.TotalMinutes > 30)
                            {
                                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(">>Произошёл скачок времени назад: " + rNow_Time.ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo) + "  " +
                                rNow_Time.ToString("T", DateTimeFormatInfo.InvariantInfo) + " -> " + Time.ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo) + "  " +
                                Time.ToString("T", DateTimeFormatInfo.InvariantInfo), 0));
                                rNow_Time = Time;
                            }
                        }
                        else
                        {
                            rNow_Time = Time;
                        }
                    }
                    catch (Exception Ex)
                    {
                        // When the clock cannot be read, the error is reported and the last
                        // accepted time is returned unchanged.
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка получения системного времени: " + Ex.Message, 0));
                    }
                    return rNow_Time;
                }
            }
        }

        /// <summary>
        /// Overwrites the held time directly without the jump check, so the value can move backward
        /// here.
        /// </summary>
        public void Set_Time(DateTime rNow_Time)
        {
            lock (this)
            {
                this.rNow_Time = rNow_Time;
            }
        }

        /// <summary>
        /// Sets DeviceName_New only when the text actually differs from the stored name.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return Name;
            }
            set
            {
                if (Name != value)
                {
                    DeviceName_New = true;
                    Name = value;
                }
            }
        }

        /// <summary>
        /// An empty string leaves the name as it is; a null argument throws on Length.
        /// </summary>
        public void Set_DeviceName(string val)
        {
            if (val.Length > 0)
            {
                DeviceName = val;
            }
        }

        /// <summary>
        /// Parses with StrToInt and accepts 1 to 254 only when the parse status is 0; other input
        /// leaves Type unchanged.
        /// </summary>
        public void Set_Type(string val)
        {
            byte status = 0;
            int temp = 0;
            temp = StrToInt(val, out status);
            if (temp > 0 && temp < 255 && status == 0)
            {
                Type = (byte)temp;
            }
        }

        public void Set_DeviceType(string val)
        {
            DeviceType = val;
        }

        public string Get_DeviceType()
        {
            return DeviceType;
        }

        public void Set_ZavNumber(string val)
        {
            ZavNumber = val;
        }

        public string Get_ZavNumber()
        {
            return ZavNumber;
        }

        /// <summary>
        /// Accepts 1 to 240 with a clean parse, logs the old and new address, then stores it; "0"
        /// or "241" is ignored.
        /// </summary>
        public void Set_DevAddr(string val)
        {
            byte status = 0;
            int temp = 0;
            temp = StrToInt(val, out status);
            if (temp > 0 && temp < 241 && status == 0)
            {
                Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Изменён сетевой адрес прибора: " + DevAddr.ToString() + " >> " + temp.ToString(), 0));
                DevAddr = (byte)temp;
            }
        }

        public string Get_DevAddr()
        {
            return DevAddr.ToString();
        }

        /// <summary>
        /// Direct access to the address, with no range check and no event.
        /// </summary>
        public byte DevAddress
        {
            get
            {
                return DevAddr;
            }
            set
            {
                DevAddr = value;
            }
        }

        /// <summary>
        /// Any value above 1 is stored as 1, so only 0 and 1 can result.
        /// </summary>
        public void Set_Language(byte val)
        {
            if (val > 1)
            {
                val = 1;
            }

            Language = val;
        }

        public byte Get_Language()
        {
            return Language;
        }

        /// <summary>
        /// The setter logs an on or off event on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool ChanValEmul
        {
            get
            {
                return prChanValEmul;
            }
            set
            {
                if (value)
                { Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Включен режим эмуляции значений каналов", 0)); }
                else
                { Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Выключен режим эмуляции значений каналов", 0)); }
                prChanValEmul = value;
            }
        }

        /// <summary>
        /// Logs on every assignment, like ChanValEmul; SetTestMode and CloseTestMode drive it.
        /// </summary>
        public bool PenUstValEmul
        {
            get
            {
                return prPenUstValEmul;
            }
            set
            {
                if (value)
                { Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Включен режим тестирования уставок", 0)); }
                else
                { Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Выключен режим тестирования уставок", 0)); }
                prPenUstValEmul = value;
            }
        }

        /// <summary>
        /// Ignored when there are no screens; out-of-range values are clamped to the last screen,
        /// so 7 with three screens becomes 2.
        /// </summary>
        public void Set_StartScreen(byte val)
        {
            if (Screen.Count == 0)
            {
                return;
            }
            if (val >= Screen.Count)
            {
                val = (byte)(Screen.Count - 1);
            }
            StartScreen = val;
        }

        public byte Get_StartScreen()
        {
            return (byte)StartScreen;
        }

        /// <summary>
        /// Returns the start screen's name, or a fixed fallback string when the index is past the
        /// current list.
        /// </summary>
        public string Getstr_StartScreen()
        {
            if (StartScreen < Screen.Count)
            {
                return ((ScreenClass)Screen[StartScreen]).Name;
            }
            return "Нет";
        }

        /// <summary>
        /// Same clamp as Set_StartScreen; SelectedScreen clamps again later if the list shrinks.
        /// </summary>
        public void Set_ActiveScreen(byte val)
        {
            if (Screen.Count == 0)
            {
                return;
            }
            if (val >= Screen.Count)
            {
                val = (byte)(Screen.Count - 1);
            }
            ActiveScreen = val;
        }

        public byte Get_ActiveScreen()
        {
            return (byte)(ActiveScreen);
        }

        /// <summary>
        /// Clamps to the last list entry, raises TypeOfScreenData_new only on a change, and sets
        /// the archive panel's visibility on every call.
        /// </summary>
        public void Set_TypeOfScreenData(byte val)
        {
            if (val >= Constants_Enums.TypeOfScreenDataList.Length)
            {
                val = (byte)(Constants_Enums.TypeOfScreenDataList.Length - 1);
            }
            if (TypeOfScreenData != val)
            {
                TypeOfScreenData = val;
                TypeOfScreenData_new = true;
            }
            if (TypeOfScreenData == 0)
            {
                MainForm.MForm.ArhivPnl.Visible = false;
            }
            else
            {
                MainForm.MForm.ArhivPnl.Visible = true;
            }
        }

        public byte Get_TypeOfScreenData()
        {
            return (byte)TypeOfScreenData;
        }

        /// <summary>
        /// Raises PrjName_New only when the name differs from the stored one.
        /// </summary>
        public string PrjName
        {
            get
            {
                return pPrjName;
            }
            set
            {
                if (value != pPrjName)
                {
                    pPrjName = value;
                    PrjName_New = true;
                }
            }
        }

        /// <summary>
        /// Logs only on a transition: the critical-memory message when set and the memory-freed
        /// message when cleared.
        /// </summary>
        public bool EndOfMemory
        {
            get
            {
                return pEndOfMemory;
            }
            set
            {
                if (value != pEndOfMemory)
                {
                    pEndOfMemory = value;
                    if (value)
                    {
                        Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Критическое заполнение памяти. Регистрация приостановлена. Выполните копирование архива.", 0));
                    }
                    else
                    {
                        Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Память освобождена после критического заполнения", 0));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the database's success flag, and writes the size into OldDbSize through the out
        /// argument.
        /// </summary>
        public bool Get_OldDbSize()
        {
            return DataBase.GetSize((byte)1, out OldDbSize);
        }

        /// <summary>
        /// Values past the ScreenScroll list reset to 0, which turns scrolling off, instead of
        /// clamping to the last entry.
        /// </summary>
        public void Set_ScreenScroll(byte val)
        {
            if (val >= Constants_Enums.ScreenScroll.Length)
            {
                val = 0;
            }
            ScreenScroll = val;
        }

        public byte Get_ScreenScroll()
        {
            return (byte)ScreenScroll;
        }

        public string Getstr_ScreenScroll()
        {
            return Constants_Enums.ScreenScroll[(int)ScreenScroll];
        }

        /// <summary>
        /// Out-of-range values become 0. Only a real change writes the daylight-saving registry
        /// values and calls SetDaylightTime, so reloading the same value does not touch the clock
        /// settings.
        /// </summary>
        public void Set_SWtime(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
            {
                val = 0;
            }
            if (SWtime != val)
            {
                SWtime = val;
                if (val == 0)
                {
                    // The two DWORD values under the Clock key are both set to 0 here and to 1 in
                    // the other branch, through the OpenNETCF registry wrapper.
                    RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Clock");
                    rk.SetValue("AutoDST", (object)0);
                    rk.SetValue("HomeDST", (object)0);
                    rk.Close();
                    Variables.Menu.Time.SetDaylightTime(0);
                }
                else
                {
                    RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Clock");
                    rk.SetValue("AutoDST", (object)1);
                    rk.SetValue("HomeDST", (object)1);
                    rk.Close();
                    Variables.Menu.Time.SetDaylightTime(1);
                }
            }
        }

        public byte Get_SWtime()
        {
            return SWtime;
        }

        public string Getstr_SWtime()
        {
            return Constants_Enums.OnOff[(int)SWtime];
        }

        /// <summary>
        /// Values past the OnOff list clamp to its last entry; the other OnOff-based setters below
        /// follow the same rule.
        /// </summary>
        public void Set_ScrSaveOnEvent(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
            {
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            }
            ScrSaveOnEvent = val;
        }

        public byte Get_ScrSaveOnEvent()
        {
            return ScrSaveOnEvent;
        }

        public string Get_strScrSaveOnEvent()
        {
            return Constants_Enums.OnOff[(int)ScrSaveOnEvent];
        }

        /// <summary>
        /// Negative indices leave the current object in place; otherwise a new DPenClass is built
        /// under the object lock so ScreenSaverRefresh never sees it half-made.
        /// </summary>
        public void AddEventObject(int i, int j)
        {
            lock (this)
            {
                int l = -1;
                if (j < 0 || i < 0)
                {
                    return;
                }
                EventObject = new DPenClass(i, j);
                // Keeps only the text after the first '|': "A|B" becomes "B", while "A|" keeps its
                // full name because nothing follows the bar.
                l = EventObject.Name.IndexOf('|');
                if (l != -1 && l + 1 < EventObject.Name.Length)
                {
                    EventObject.Name = EventObject.Name.Substring(l + 1);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no event object has been set.
        /// </summary>
        public string Get_strEventObject()
        {
            if (EventObject != null)
            {
                return EventObject.Name;
            }
            return "";
        }

        public void Set_ScrSaveOnTime(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
            {
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            }
            ScrSaveOnTime = val;
        }

        public byte Get_ScrSaveOnTime()
        {
            return ScrSaveOnTime;
        }

        public string Get_strScrSaveOnTime()
        {
            return Constants_Enums.OnOff[(int)ScrSaveOnTime];
        }

        /// <summary>
        /// Accepts 1 to 60 through StrToByte; anything else, or a failed parse, keeps the previous
        /// value.
        /// </summary>
        public void Set_WaitTime(string val)
        {
            byte status = 0;
            byte temp = 0;
            temp = StrToByte(val, out status);
            if (temp >= 1 && temp < 61 && status == 0)
            {
                WaitTime = temp;
            }
        }

        public string Get_strWaitTime()
        {
            return WaitTime.ToString();
        }

        /// <summary>
        /// Pushes the saver deadline forward: WaitTime 5 at 10:00 sets TimeToOff to 10:05.
        /// </summary>
        public void KeyWasPressed()
        {
            lock (this)
            {
                TimeToOff = Now_Time.AddMinutes(WaitTime);
            }
        }

        /// <summary>
        /// Works out whether the display should stay active: always in menu mode; otherwise when
        /// both saver options are off, when event mode is on and the watched object's value is
        /// above 0, or when timed mode is on and the deadline has not passed.
        /// </summary>
        public void ScreenSaverRefresh()
        {
            bool state = false;
            lock (this)
            {
                if (!MainForm.MForm.MenuMode)
                {
                    if (ScrSaveOnEvent == 0 && ScrSaveOnTime == 0)
                    {
                        state = true;
                    }
                    if (ScrSaveOnEvent == 1 && EventObject != null && EventObject.GetNamesObject() != null && EventObject.GetNamesObject().pValue > 0)
                    {
                        state = true;
                    }
                    // With timed mode on, WaitTime 5 and a last key press at 10:00, a call at
                    // 10:03 keeps the state true and a call at 10:06 makes it false.
                    if (!state && ScrSaveOnTime == 1 && TimeToOff > Now_Time)
                    {
                        state = true;
                    }
                }
                else
                {
                    state = true;
                }
                // The DTR line is touched only on a change of state: raised for true and cleared
                // for false, and skipped when there is no output port.
                if (ScreenSaverState != state)
                {
                    ScreenSaverState = state;
                    if (oCOM != null)
                    {
                        if (state)
                        {
                            oCOM.Set_DTR();
                        }
                        else
                        {
                            oCOM.Clr_DTR();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts 1 to 254 with a clean parse; other input is ignored.
        /// </summary>
        public void Set_BlockLength(string val)
        {
            byte status = 0;
            byte temp = 0;
            temp = StrToByte(val, out status);
            if (temp > 0 && temp < 255 && status == 0)
            {
                BlockLength = temp;
            }
        }

        /// <summary>
        /// Accepts only values strictly between 0 and 1, so "0.5" is stored and "1" is ignored.
        /// </summary>
        public void Set_Precision(string val)
        {
            byte status = 0;
            double temp = 0;
            temp = StrToFloat(val, out status);
            if (temp > 0 && temp < 1.0 && status == 0)
            {
                Precision = temp;
            }
        }

        /// <summary>
        /// Values past the OnOff list clamp to its last entry.
        /// </summary>
        public void Set_CompressDataEnable(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
            {
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            }
            CompressDataEnable = val;
        }

        public byte Get_CompressDataEnable()
        {
            return (byte)CompressDataEnable;
        }

        /// <summary>
        /// On a real change the setter logs the switch and appends a marker PenData record, stamped
        /// with the current time, to every pen before the flag flips.
        /// </summary>
        public bool RegOnLine
        {
            get
            {
                return tRegOnLine;
            }
            set
            {
                if (tRegOnLine != value)
                {
                    if (value)
                    { Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Включена типовая регистрация", 0)); }
                    else
                    { Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Выключена типовая регистрация", 0)); }
                    // The pen list lock is held while each pen's arDB lock is taken in turn.
                    lock (Pen.SyncRoot)
                    {
                        foreach (PenClass tPen in Pen)
                        {
                            lock (tPen.arDB.SyncRoot)
                            {
                                tPen.arDB.Add(new DB.PenData(Now_Time, -11111, 191));
                                // Keeps at most 300 records: a buffer holding 300 that gets one
                                // more drops its oldest entry.
                                while (tPen.arDB.Count > 300)
                                {
                                    tPen.arDB.RemoveAt(0);
                                }
                                tPen.arDB.TrimToSize();
                            }
                        }
                    }
                    tRegOnLine = value;
                }
            }
        }

        /// <summary>
        /// Enabling continuous save clears the button, alarm and time modes; disabling it leaves
        /// them as they are.
        /// </summary>
        public void Set_DataConstSave(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
            {
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            }
            if (val > 0)
            {
                DataButtonSave = 0;
                DataAlarmSave = 0;
                DataTimeSave = 0;
            }
            DataConstSave = val;
        }

        public byte Get_DataConstSave()
        {
            return DataConstSave;
        }

        public string Get_strDataConstSave()
        {
            return Constants_Enums.OnOff[(int)DataConstSave];
        }

        /// <summary>
        /// Enabling button save clears continuous save, and a changed setting also drops any
        /// pending NeedToButtonSave request.
        /// </summary>
        public void Set_DataButtonSave(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
            {
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            }
            if (val > 0) { DataConstSave = 0; }
            if (val != DataButtonSave)
            {
                NeedToButtonSave = false;
                DataButtonSave = val;
            }
        }

        public byte Get_DataButtonSave()
        {
            return DataButtonSave;
        }

        public string Get_strDataButtonSave()
        {
            return Constants_Enums.OnOff[(int)DataButtonSave];
        }

        /// <summary>
        /// True only when at least one event exists and event 0's Event flag is set.
        /// </summary>
        public bool ALARM
        {
            get
            {
                return ((Event.Count > 0 && ((EventClass)Event[0]).Event) ? true : false);
            }
        }

        /// <summary>
        /// Enabling alarm save clears continuous save, so these modes can coexist with each other
        /// but not with it.
        /// </summary>
        public void Set_DataAlarmSave(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
            {
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            }
            if (val > 0) { DataConstSave = 0; }
            DataAlarmSave = val;
        }

        public byte Get_DataAlarmSave()
        {
            return DataAlarmSave;
        }

        public string Get_strDataAlarmSave()
        {
            return Constants_Enums.OnOff[(int)DataAlarmSave];
        }

        /// <summary>
        /// Enabling time save clears continuous save as well.
        /// </summary>
        public void Set_DataTimeSave(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
            {
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            }
            if (val > 0) { DataConstSave = 0; }
            DataTimeSave = val;
        }

        public byte Get_DataTimeSave()
        {
            return DataTimeSave;
        }

        public string Get_strDataTimeSave()
        {
            return Constants_Enums.OnOff[(int)DataTimeSave];
        }

        /// <summary>
        /// These TimeSpan setters store any value without a range check.
        /// </summary>
        public void Set_onTime(TimeSpan val)
        {
            onTime = val;
        }

        public TimeSpan Get_onTime()
        {
            return onTime;
        }

        public string Get_stronTime()
        {
            return onTime.ToString();
        }

        public void Set_offTime(TimeSpan val)
        {
            offTime = val;
        }

        public TimeSpan Get_offTime()
        {
            return offTime;
        }

        public string Get_stroffTime()
        {
            return offTime.ToString();
        }

        /// <summary>
        /// Unlike RegOnLine, a change here is only logged; no marker records are written.
        /// </summary>
        public bool RegOnLineF
        {
            get
            {
                return tRegOnLineF;
            }
            set
            {
                if (tRegOnLineF != value)
                {
                    if (value)
                    { Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Включена ускоренная регистрация", 0)); }
                    else
                    { Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Выключена ускоренная регистрация", 0)); }
                    tRegOnLineF = value;
                }
            }
        }

        /// <summary>
        /// Values past the OnOff list clamp to its last entry.
        /// </summary>
        public void Set_DataAlarmSaveF(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
            {
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            }
            DataAlarmSaveF = val;
        }

        public byte Get_DataAlarmSaveF()
        {
            return DataAlarmSaveF;
        }

        public string Get_strDataAlarmSaveF()
        {
            return Constants_Enums.OnOff[(int)DataAlarmSaveF];
        }

        /// <summary>
        /// Clamped to the last entry of Constants_Enums.DataAlarmSaveMode.
        /// </summary>
        public void Set_DataAlarmSaveMode(byte val)
        {
            if (val >= Constants_Enums.DataAlarmSaveMode.Length)
            {
                val = (byte)(Constants_Enums.DataAlarmSaveMode.Length - 1);
            }
            DataAlarmSaveMode = val;
        }

        public byte Get_DataAlarmSaveMode()
        {
            return DataAlarmSaveMode;
        }

        public string Get_strDataAlarmSaveMode()
        {
            return Constants_Enums.DataAlarmSaveMode[(int)DataAlarmSaveMode];
        }

        /// <summary>
        /// False when there are no events. Otherwise it reads event 0 with one current time, and an
        /// onEvent or offEvent found in the future is first pulled back to now.
        /// </summary>
        public bool ALARMfast
        {
            get
            {
                if (Event.Count > 0)
                {
                    EventClass ev = (EventClass)Event[0];
                    DateTime Now = Now_Time;
                    if (DataAlarmSaveMode == 0)
                    {
                        if (ev.onEvent > Now)
                        {
                            ev.onEvent = Now;
                        }
                        // In mode 0, onEvent 10:00 with PostTimeF 1 minute gives true up to
                        // 10:01:00 inclusive and false after.
                        if (ev.onEvent.Add(PostTimeF).CompareTo(Now) >= 0)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // In other modes the result is true while the event is active, then for
                        // PostTimeF after offEvent: with offEvent 10:00:00 and 30 s, 10:00:20 is
                        // true and 10:00:40 is false.
                        if (ev.Event)
                        {
                            return true;
                        }
                        if (ev.offEvent > Now)
                        {
                            ev.offEvent = Now;
                        }
                        if (ev.offEvent.Add(PostTimeF).CompareTo(Now) >= 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Values past the OnOff list clamp to its last entry.
        /// </summary>
        public void Set_DataTimeSaveF(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
            {
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            }
            DataTimeSaveF = val;
        }

        public byte Get_DataTimeSaveF()
        {
            return DataTimeSaveF;
        }

        public string Get_strDataTimeSaveF()
        {
            return Constants_Enums.OnOff[(int)DataTimeSaveF];
        }

        public void Set_onTimeF(TimeSpan val)
        {
            onTimeF = val;
        }

        public TimeSpan Get_onTimeF()
        {
            return onTimeF;
        }

        public string Get_stronTimeF()
        {
            return onTimeF.ToString();
        }

        public void Set_offTimeF(TimeSpan val)
        {
            offTimeF = val;
        }

        public TimeSpan Get_offTimeF()
        {
            return offTimeF;
        }

        public string Get_stroffTimeF()
        {
            return offTimeF.ToString();
        }

        public void Set_PredTimeF(TimeSpan val)
        {
            PredTimeF = val;
        }

        public TimeSpan Get_PredTimeF()
        {
            return PredTimeF;
        }

        public string Get_strPredTimeF()
        {
            return PredTimeF.ToString();
        }

        public void Set_PostTimeF(TimeSpan val)
        {
            PostTimeF = val;
        }

        public TimeSpan Get_PostTimeF()
        {
            return PostTimeF;
        }

        public string Get_strPostTimeF()
        {
            return PostTimeF.ToString();
        }



        /// <summary>
        /// Clamps to the speed list, then acts only when an output port exists. The index is stored
        /// and logged only after SetBaudRate succeeds, so with no port the old index stays.
        /// </summary>
        public void Set_OutCOM_BaudRate(byte val)
        {
            if (val >= Constants_Enums.ComSpeedArray.Length)
            {
                val = (byte)(Constants_Enums.ComSpeedArray.Length - 1);
            }
            if (oCOM != null)
            {
                if (oCOM.SetBaudRate(Constants_Enums.ComSpeed[(int)val]))
                {
                    Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Изменена скорость обмена по СОМ-порту прибора: " + Constants_Enums.ComSpeedArray[(int)OutCOM_BaudRate] + " >> " + Constants_Enums.ComSpeedArray[(int)val], 0));
                    OutCOM_BaudRate = val;
                }
                // DTR is raised again after every attempt, whether or not the speed changed.
                oCOM.Set_DTR();
            }
        }

        public byte Get_OutCOM_BaudRate()
        {
            return OutCOM_BaudRate;
        }

        /// <summary>
        /// Reads the speed text directly at the stored index.
        /// </summary>
        public string Getstr_OutCOM_BaudRate()
        {
            return Constants_Enums.ComSpeedArray[OutCOM_BaudRate];
        }

        /// <summary>
        /// Accepts 1 to 254 with a clean parse.
        /// </summary>
        public void Set_SlotCount(string val)
        {
            byte status = 0;
            int temp = 0;
            temp = StrToInt(val, out status);
            if (temp > 0 && temp < 255 && status == 0)
            {
                SlotCount = (byte)temp;
            }
        }

        /// <summary>
        /// Accepts 1 to 199 with a clean parse.
        /// </summary>
        public void Set_ErrMissingCount(string val)
        {
            byte status = 0;
            int temp = 0;
            temp = StrToInt(val, out status);
            if (temp > 0 && temp < 200 && status == 0)
            {
                ErrMissingCount = (byte)temp;
            }
        }

        /// <summary>
        /// Values above 1 are stored as 1.
        /// </summary>
        public void Set_ExtDevEn(byte val)
        {
            if (val > 1)
            {
                val = 1;
            }
            ExtDevEn = val;
        }

        public byte Get_ExtDevEn()
        {
            return ExtDevEn;
        }

        /// <summary>
        /// Gives the new peripheral an Index one above the largest present, so indices 1 and 4 lead
        /// to 5 and an empty list starts at 1; the SyncRoot lock is reentrant, so LoadProject can
        /// call this while holding it.
        /// </summary>
        public void AddPeriferal(string name)
        {
            int index = 0;
            lock (Periferals.SyncRoot)
            {
                foreach (PeriferalsClass tPryboy in Periferals)
                {
                    if (tPryboy.Index > index)
                    {
                        index = tPryboy.Index;
                    }
                }
                index++;
                ((PeriferalsClass)Periferals[Periferals.Add(new PeriferalsClass(this, name))]).Index = index;
                Periferals.TrimToSize();
            }
        }

        /// <summary>
        /// Picks the first free name "Перо N" starting at the count plus one, restarting the scan
        /// after each clash. With pens named 1 and 3, the count 2 proposes 3, which is taken, so 4
        /// is used and the colour index is 4 &lt;&lt; 1 = 8.
        /// </summary>
        public PenClass AddPen(string need)
        {
            byte i;
            byte res = 1;
            string temp2;
            int index = 0;
            i = (byte)(Pen.Count + 1);
            temp2 = "Перо " + i.ToString();
            int ind;
            lock (Pen.SyncRoot)
            {
                while (res == 1)
                {
                    res = 0;
                    foreach (PenClass tPen in Pen)
                    {
                        if (tPen.Name == temp2)
                        {
                            i++;
                            temp2 = "Перо " + i.ToString();
                            res = 1;
                            break;
                        }
                    }
                }
                // Index is one above the largest existing Index, independent of the number in the
                // name.
                foreach (PenClass tPen in Pen)
                {
                    if (tPen.Index > index)
                    {
                        index = tPen.Index;
                    }
                }
                index++;
                // ArrayList.Add returns the position of the new entry, which is then used to set
                // its Index and colour.
                ind = Pen.Add(new PenClass(this, temp2));
                ((PenClass)Pen[ind]).Index = index;
                ((PenClass)Pen[ind]).Set_color((byte)(i << 1));
                Pen.TrimToSize();
            }
            // Logged after the lock is released; the returned object is read from the stored
            // position.
            Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Добавлено перо: " + temp2 + ".", 0));
            return (PenClass)Pen[ind];
        }

        /// <summary>
        /// Same naming and indexing scheme as AddPen with "Событие N" names, but no colour is
        /// assigned.
        /// </summary>
        public EventClass AddEvent(string need)
        {
            byte i;
            byte res = 1;
            string temp2;
            int index = 0;
            i = (byte)(Event.Count + 1);
            temp2 = "Событие " + i.ToString();
            int ind;
            lock (Event.SyncRoot)
            {
                while (res == 1)
                {
                    res = 0;
                    foreach (EventClass tEv in Event)
                    {
                        if (tEv.Name == temp2)
                        {
                            i++;
                            temp2 = "Событие " + i.ToString();
                            res = 1;
                            break;
                        }
                    }
                }
                foreach (EventClass tEv in Event)
                {
                    if (tEv.Index > index)
                    {
                        index = tEv.Index;
                    }
                }
                index++;
                ind = Event.Add(new EventClass(this, temp2));
                ((EventClass)Event[ind]).Index = index;
                Event.TrimToSize();
            }
            Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Добавлено событие: " + temp2 + ".", 0));
            return (EventClass)Event[ind];
        }

        /// <summary>
        /// Same naming and indexing scheme as AddEvent, with "Отчёт N" names.
        /// </summary>
        public ReportClass AddReport(string need)
        {
            byte i;
            byte res = 1;
            string temp2;
            int index = 0;
            i = (byte)(Report.Count + 1);
            temp2 = "Отчёт " + i.ToString();
            int ind;
            lock (Report.SyncRoot)
            {
                while (res == 1)
                {
                    res = 0;
                    foreach (ReportClass tEv in Report)
                    {
                        if (tEv.Name == temp2)
                        {
                            i++;
                            temp2 = "Отчёт " + i.ToString();
                            res = 1;
                            break;
                        }
                    }
                }
                foreach (ReportClass tEv in Report)
                {
                    if (tEv.Index > index)
                    {
                        index = tEv.Index;
                    }
                }
                index++;
                ind = Report.Add(new ReportClass(this, temp2));
                ((ReportClass)Report[ind]).Index = index;
                Report.TrimToSize();
            }
            Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Добавлен отчёт: " + temp2 + ".", 0));
            return (ReportClass)Report[ind];
        }

        /// <summary>
        /// Names the screen from the count plus one without checking for clashes, so two screens
        /// can share a name; Index is still one above the largest present.
        /// </summary>
        public ScreenClass AddScreen(string need)
        {
            byte i;
            string temp2;
            int index = 0;

            i = (byte)(Screen.Count + 1);
            temp2 = "Экран " + i.ToString();
            int ind;
            lock (Screen.SyncRoot)
            {
                foreach (ScreenClass tScr in Screen)
                {
                    if (tScr.Index > index)
                    {
                        index = tScr.Index;
                    }
                }
                index++;
                ind = Screen.Add(new ScreenClass(this, temp2));
                ((ScreenClass)Screen[ind]).Index = index;
                Screen.TrimToSize();
            }
            Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Добавлен экран: " + temp2 + ".", 0));
            return (ScreenClass)Screen[ind];
        }

        /// <summary>
        /// Returns false with no pens. Otherwise it parks the real screens, builds histogram-only
        /// test screens of up to 12 pens each, shows the first one, and selects the first pen that
        /// has setpoints.
        /// </summary>
        public bool SetTestMode()
        {
            int i = 0;
            int j = 0;
            int k = 0;
            bool f = false;
            if (Pen.Count == 0)
            {
                return false;
            }
            TmpScreen = Screen;
            TestScreen.Clear();
            // Each screen is named from its first and last pen numbers: 15 pens give "Тестовый
            // экран 1-12" and "Тестовый экран 13-15", and exactly 12 pens give one screen.
            while (!f)
            {
                TestScreen.Add(new ScreenClass(this, "Тестовый экран " + (j + 1).ToString() + "-"));
                TestScreen.TrimToSize();
                for (k = 0; k < 12; k++)
                {
                    ((ScreenClass)TestScreen[i]).Pen.Add(Pen[j]);
                    j++;
                    if (j >= Pen.Count)
                    {
                        f = true;
                        break;
                    }
                }
                ((ScreenClass)TestScreen[i]).Name += j.ToString();
                ((ScreenClass)TestScreen[i]).Graphic.Set_Visible(0);
                ((ScreenClass)TestScreen[i]).Gistogram.Set_Visible(1);
                ((ScreenClass)TestScreen[i]).Gistogram.Set_ShowTableRamka(0);
                i++;
            }
            // From here on SelectedScreen, ShowScreen and the other screen methods work on the
            // test list.
            Screen = TestScreen;
            OldActiveScreen = ActiveScreen;
            ActiveScreen = 0;
            MainForm.MForm.ArhiveBtn.Visible = false;
            MainForm.MForm.PrevUstBtn.Visible = true;
            MainForm.MForm.NextUstBtn.Visible = true;
            PenEmulIndex = 0;
            UstEmulIndex = -1;
            // Steps through the first test screen's pens until one has setpoints. With three pens
            // where only the third has any, it stops at index 2 with UstEmulIndex 0; with none it
            // stops on the last pen and leaves UstEmulIndex at -1.
            while (UstEmulIndex == -1)
            {
                if (((PenClass)(SelectedScreen().Pen[PenEmulIndex])).Ust.Count == 0)
                {
                    PenEmulIndex++;
                }
                else
                {
                    UstEmulIndex = 0;
                }
                if (PenEmulIndex >= SelectedScreen().Pen.Count)
                {
                    PenEmulIndex--;
                    break;
                }
            }
            // Emulation is switched on and the test panel is shown before drawing, and menu mode
            // is left last.
            PenUstValEmul = true;
            MainForm.MForm.TestUstPnl.Visible = true;
            ShowScreen();
            MainForm.MForm.MenuMode = false;
            return true;
        }

        /// <summary>
        /// Only meaningful after a successful SetTestMode, since it restores Screen from TmpScreen
        /// and the saved active index.
        /// </summary>
        public void CloseTestMode()
        {
            PenUstValEmul = false;
            MainForm.MForm.TestUstPnl.Visible = false;
            // The lock taken is the one on the test list that Screen still points at when the swap
            // happens.
            lock (Screen.SyncRoot)
            {
                Screen = TmpScreen;
                ActiveScreen = OldActiveScreen;
            }
            MainForm.MForm.ArhiveBtn.Visible = true;
            MainForm.MForm.PrevUstBtn.Visible = false;
            MainForm.MForm.NextUstBtn.Visible = false;
        }
        

        /// <summary>
        /// When scrolling is on, schedules the next switch and then draws at the current time;
        /// ScreenScroll 3 at 10:00 sets NextScreenSwitchTime to 10:05.
        /// </summary>
        public void ShowScreen()
        {
            if (ScreenScroll != 0)
            {
                TimeSpan tTimeSpan;
                // Values 1 to 5 map to 1, 2, 5, 10 and 30 minutes, and any other non-zero value
                // falls back to 15 minutes.
                switch ((int)ScreenScroll)
                {
                    case 1: tTimeSpan = new TimeSpan(0, 1, 0); break;
                    case 2: tTimeSpan = new TimeSpan(0, 2, 0); break;
                    case 3: tTimeSpan = new TimeSpan(0, 5, 0); break;
                    case 4: tTimeSpan = new TimeSpan(0, 10, 0); break;
                    case 5: tTimeSpan = new TimeSpan(0, 30, 0); break;
                    default: tTimeSpan = new TimeSpan(0, 15, 0); break;
                }
                NextScreenSwitchTime = Now_Time.Add(tTimeSpan);
            }
            ShowScreen(Now_Time);
        }

        /// <summary>
        /// Returns at once with no screen. Otherwise it sets up the control panel for the selected
        /// screen, then passes the time and the drawing area to that screen's ShowScreen.
        /// </summary>
        public void ShowScreen(DateTime TimeToShow)
        {
            int tX = 0;
            int tY = 0;
            int tW = 0;
            int tH = 0;
            if (SelectedScreen() == null)
            {
                return;
            }
            MainForm.MForm.ModeNameLbl.Text = SelectedScreen().Name;
            // The base count is 4, raised to 6 when the graphic is shown, and the channel count is
            // added below.
            MainForm.MForm.CountPunkts = 4;
            if (SelectedScreen().Graphic.Visible == 1)
            {
                MainForm.MForm.PSpeedPnl.Visible = true;
                MainForm.MForm.PSpeedPnl.BackColor = Color.SteelBlue;
                MainForm.MForm.CountPunkts = 6;
                MainForm.MForm.PSpeedEnabled = true;
                MainForm.MForm.PSpeedTxt.Text = Constants_Enums.PaperSpeed[(int)SelectedScreen().Graphic.PaperSpeed];
            }
            else
            {
                MainForm.MForm.PSpeedPnl.Visible = false;
                MainForm.MForm.PSpeedEnabled = false;
            }
            MainForm.MForm.ChCount = 0;
            int i;
            // Channel buttons are updated only when a table or graphic is visible; otherwise the
            // panel is hidden and the buttons keep their previous visibility.
            if (SelectedScreen().Table.Visible == 1 || SelectedScreen().Graphic.Visible == 1)
            {
                MainForm.MForm.ChPnl.Visible = true;
                MainForm.MForm.ChPnl.BackColor = Color.Black;
                MainForm.MForm.ChCount = SelectedScreen().Pen.Count;

                // Buttons 1 to 12 are shown for the first ChCount channels and hidden for the
                // rest, so a screen with more than 12 pens still shows only 12 buttons.
                for (i = 1; i < 13; i++)
                {
                    switch (i)
                    {
                        case 1:
                            if (MainForm.MForm.ChCount > 0)
                            {
                                MainForm.MForm.Ch1btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch1btn.Visible = false;
                            }
                            break;
                        case 2:
                            if (MainForm.MForm.ChCount > 1)
                            {
                                MainForm.MForm.Ch2btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch2btn.Visible = false;
                            }
                            break;
                        case 3:
                            if (MainForm.MForm.ChCount > 2)
                            {
                                MainForm.MForm.Ch3btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch3btn.Visible = false;
                            }
                            break;
                        case 4:
                            if (MainForm.MForm.ChCount > 3)
                            {
                                MainForm.MForm.Ch4btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch4btn.Visible = false;
                            }
                            break;
                        case 5:
                            if (MainForm.MForm.ChCount > 4)
                            {
                                MainForm.MForm.Ch5btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch5btn.Visible = false;
                            }
                            break;
                        case 6:
                            if (MainForm.MForm.ChCount > 5)
                            {
                                MainForm.MForm.Ch6btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch6btn.Visible = false;
                            }
                            break;
                        case 7:
                            if (MainForm.MForm.ChCount > 6)
                            {
                                MainForm.MForm.Ch7btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch7btn.Visible = false;
                            }
                            break;
                        case 8:
                            if (MainForm.MForm.ChCount > 7)
                            {
                                MainForm.MForm.Ch8btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch8btn.Visible = false;
                            }
                            break;
                        case 9:
                            if (MainForm.MForm.ChCount > 8)
                            {
                                MainForm.MForm.Ch9btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch9btn.Visible = false;
                            }
                            break;
                        case 10:
                            if (MainForm.MForm.ChCount > 9)
                            {
                                MainForm.MForm.Ch10btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch10btn.Visible = false;
                            }
                            break;
                        case 11:
                            if (MainForm.MForm.ChCount > 10)
                            {
                                MainForm.MForm.Ch11btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch11btn.Visible = false;
                            }
                            break;
                        case 12:
                            if (MainForm.MForm.ChCount > 11)
                            {
                                MainForm.MForm.Ch12btn.Visible = true;
                            }
                            else
                            {
                                MainForm.MForm.Ch12btn.Visible = false;
                            }
                            break;
                    }
                }
            }
            else
            {
                MainForm.MForm.ChPnl.Visible = false;
            }
            // With the graphic visible and 3 pens, the count becomes 6 + 3 = 9, and the current
            // item is set to that last position.
            MainForm.MForm.CountPunkts += MainForm.MForm.ChCount;
            MainForm.MForm.CurrPunkt = MainForm.MForm.CountPunkts;
            MainForm.MForm.ScrNumTxt.Text = (ActiveScreen + 1).ToString();
            MainForm.MForm.ControlPnl.Visible = true;
            MainForm.MForm.ControlPnl.Refresh();
            tX = 0;
            // The drawing area starts below the status bar and fills an 800 by 600 surface minus
            // the control panel, which is refreshed first so its height is current.
            tY = MainForm.MForm.StatusBar.Height;
            tW = 799;
            tH = 599 - MainForm.MForm.ControlPnl.Height;
            SelectedScreen().TimeToShow = TimeToShow;
            SelectedScreen().ShowScreen(tX, tY, tW, tH);
        }

        /// <summary>
        /// Returns false while any of the four views is still on its first draw, so the caller must
        /// retry; with no screen there is nothing to hide and it returns true.
        /// </summary>
        public bool HideScreen()
        {
            if (SelectedScreen() == null)
            {
                return true;
            }
            if (MainForm.MForm.GraphikF.FirstDraw || MainForm.MForm.GistF.FirstDraw || MainForm.MForm.TableF.FirstDraw || MainForm.MForm.DiskretF.FirstDraw)
            {
                return false;
            }
            SelectedScreen().HideScreen();
            return true;
        }

        /// <summary>
        /// Does nothing when no screen is available.
        /// </summary>
        public void ReDrawScreen()
        {
            if (SelectedScreen() == null)
            {
                return;
            }
            SelectedScreen().ReDrawScreen();
        }

        /// <summary>
        /// Returns null for an empty list. As a side effect, an out-of-range ActiveScreen is pulled
        /// to the last screen, so 5 with three screens becomes 2.
        /// </summary>
        public ScreenClass SelectedScreen()
        {
            if (Screen.Count == 0)
            {
                return null;
            }
            if (ActiveScreen >= Screen.Count)
            {
                ActiveScreen = Screen.Count - 1;
            }
            return ((ScreenClass)Screen[ActiveScreen]);
        }



        /// <summary>
        /// Only sets bOk.
        /// </summary>
        public void Okfunc()
        {
            bOk = true;
        }

        /// <summary>
        /// Ensures the projects folder and the last-project file exist, reads the device identity
        /// fields back from the file, and rebuilds the user list. It returns false after reporting
        /// any exception.
        /// </summary>
        public bool LoadLastProjName()
        {
            string temp = "";
            byte status = 0;
            byte tempb = 0;
            int temp2 = 0;
            StreamWriter sw1 = null;
            StreamReader sr1 = null;
            int tt = 0;
            byte tBlN = 0;
            string[] DirList;
            ArrayList tAr = new ArrayList();
            Identify_User_class ident = MainForm.MForm.AccessC;
            try
            {
                if (!Directory.Exists(@"\Storage Card\Projects"))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Папка 'Projects' не найдена. Создана новая.", 0));
                    Directory.CreateDirectory(@"\Storage Card\Projects\");
                }
                // A missing file is created holding the default project name and the current field
                // values, in the same nine-line order that SaveCurrProjName writes.
                if (!File.Exists(@"\Storage Card\Projects\LastProjName.rmt"))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл имени последнего проекта не найден. Создан новый.", 0));
                    FileStream f1 = File.Create(@"\Storage Card\Projects\LastProjName.rmt");
                    sw1 = new StreamWriter(f1);
                    sw1.WriteLine(Constants_Enums.DefaultPrjName);
                    sw1.WriteLine(Type.ToString());
                    sw1.WriteLine(DeviceType);
                    sw1.WriteLine(ZavNumber);
                    sw1.WriteLine(ErrMissingCount.ToString());
                    sw1.WriteLine(SlotCount.ToString());
                    sw1.WriteLine(BlockLength.ToString());
                    sw1.WriteLine(Precision.ToString());
                    sw1.WriteLine(CompressDataEnable.ToString());
                    sw1.Flush();
                    sw1.Close();
                    sw1 = null;
                }
                // Lines are read in written order: project name, Type, DeviceType, serial number,
                // missed-poll count, slot count, block length, precision and compression flag.
                sr1 = new StreamReader(@"\Storage Card\Projects\LastProjName.rmt");
                PrjName = sr1.ReadLine();
                temp = sr1.ReadLine();
                // Type is taken only on a clean parse; later numeric lines go through the
                // validating setters, so bad values keep the previous settings.
                temp2 = StrToByte(temp, out  tempb);
                if (tempb == 0)
                {
                    Type = (byte)temp2;
                }
                DeviceType = sr1.ReadLine();
                ZavNumber = sr1.ReadLine();
                Set_ErrMissingCount(sr1.ReadLine());
                Set_SlotCount(sr1.ReadLine());
                Set_BlockLength(sr1.ReadLine());
                Set_Precision(sr1.ReadLine());
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out tempb);
                if (tempb == 0)
                {
                    Set_CompressDataEnable((byte)temp2);
                }
                // The user list is cleared and rebuilt only when the Users folder exists;
                // otherwise the users already loaded stay as they are.
                if (Directory.Exists(@"\Storage Card\Projects\Users"))
                {
                    ident.User.Clear();
                    DirList = Directory.GetDirectories(@"\Storage Card\Projects\Users");
                    tBlN = (byte)DirList.Length;
                    lock (ident.User)
                    {
                        if (tBlN > 0)
                        {
                            tAr.Clear();
                            for (int i = 0; i < tBlN; i++)
                            {
                                // Keeps only the last path part, so "...\Users\12" gives "12";
                                // names that do not parse as integers are skipped.
                                tt = DirList[i].LastIndexOf(@"\");
                                if (DirList[i].Length > tt + 1)
                                {
                                    DirList[i] = DirList[i].Substring(tt + 1);
                                }
                                temp = DirList[i];
                                temp2 = StrToInt(temp, out status);
                                if (status == 0)
                                {
                                    tAr.Add(temp2);
                                }
                            }
                            // Sorting integers puts folder "2" before "10"; each user is added,
                            // given that number as its Index, and then loads its own settings.
                            tAr.Sort();
                            foreach (int i in tAr)
                            {
                                ident.AddUser("g");
                                ((Identify_User_class.UserClass)(ident.User[ident.User.Count - 1])).Index = i;
                                ((Identify_User_class.UserClass)(ident.User[ident.User.Count - 1])).LoadSettings();
                            }
                            tAr.Clear();
                        }
                    }
                }
                // If no user survives, a single administrator with access to Int32.MaxValue is
                // added so the device is never left without an account.
                if (ident.User.Count == 0)
                {
                    ((Identify_User_class.UserClass)(ident.User[ident.User.Add(new Identify_User_class.UserClass("Администратор", "0"))])).AddAccessedElement(Int32.MaxValue);
                }
            }
            catch (Exception e)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Сбой загрузки имени проекта. " + e.Message, 0));
                return false;
            }
            finally
            {
                // Closes whichever stream is still open, whether the method succeeded or failed.
                if (sw1 != null)
                {
                    sw1.Flush();
                    sw1.Close();
                }
                if (sr1 != null) { sr1.Close(); }
            }
            return true;
        }

        /// <summary>
        /// Rewrites the last-project file with the same nine lines that LoadLastProjName reads,
        /// then asks every user to save its settings.
        /// </summary>
        public bool SaveCurrProjName()
        {
            StreamWriter sw1 = null;
            Identify_User_class ident = MainForm.MForm.AccessC;
            try
            {
                if (!Directory.Exists(@"\Storage Card\Projects"))
                {
                    Directory.CreateDirectory(@"\Storage Card\Projects");
                }
                // File.Create truncates an existing file, so the old contents are replaced rather
                // than appended to.
                FileStream f1 = File.Create(@"\Storage Card\Projects\LastProjName.rmt");
                sw1 = new StreamWriter(f1);
                sw1.WriteLine(PrjName);
                sw1.WriteLine(Type.ToString());
                sw1.WriteLine(DeviceType);
                sw1.WriteLine(ZavNumber);
                sw1.WriteLine(ErrMissingCount.ToString());
                sw1.WriteLine(SlotCount.ToString());
                sw1.WriteLine(BlockLength.ToString());
                sw1.WriteLine(Precision.ToString());
                sw1.WriteLine(CompressDataEnable.ToString());
                // Users save their settings while the writer is still open; it is flushed and
                // closed in the finally block.
                lock (ident.User.SyncRoot)
                {
                    for (int i = 0; i < ident.User.Count; i++)
                    {
                        ((Identify_User_class.UserClass)(ident.User[i])).SaveSettings();
                    }
                }
            }
            catch (Exception e)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Сбой сохранения имени проекта. " + e.Message, 0));
                return false;
            }
            finally
            {
                if (sw1 != null)
                {
                    sw1.Flush();
                    sw1.Close();
                }
            }
            return true;
        }


        /// <summary>
        /// Writes Device.rmt into the project folder. With Allsettings it also writes every
        /// element, records this as the last project unless ToFlash is set, and reports the save.
        /// A failure is reported through the error event and returns false.
        /// </summary>
        public bool SaveProject(string PrjName, bool Allsettings, bool ToFlash)
        {
            // The writer is set to null after its normal close, so the finally block only closes
            // it again when an exception interrupted the writing.
            StreamWriter sw1 = null;
            try
            {
                // A full save first deletes the existing project folder recursively, so subfolders
                // of removed pens, screens and other items do not survive.
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName))
                {
                    if (Allsettings)
                    {
                        Directory.Delete(Constants_Enums.PrjDir + PrjName, true);
                    }
                }
                Directory.CreateDirectory(Constants_Enums.PrjDir + PrjName + @"\");
                this.PrjName = PrjName;
                // The watchdog is stopped for the duration of the file work and re-armed in the
                // finally block, whatever the outcome.
                WatchDog.StopTimer();
                // Device.rmt holds 36 lines whose order must match LoadProject line for line;
                // inserting or moving one shifts every later value.
                sw1 = new StreamWriter(Constants_Enums.PrjDir + PrjName + @"\Device.rmt", false);
                sw1.WriteLine(DeviceName);
                sw1.WriteLine(DevAddress.ToString());
                sw1.WriteLine(Language.ToString());
                sw1.WriteLine(StartScreen.ToString());
                sw1.WriteLine(OutCOM_BaudRate.ToString());
                sw1.WriteLine(ExtDevEn.ToString());
                sw1.WriteLine(DataConstSave.ToString());
                sw1.WriteLine(DataButtonSave.ToString());
                sw1.WriteLine(DataAlarmSave.ToString());
                sw1.WriteLine(DataTimeSave.ToString());
                // Only the Hours, Minutes and Seconds components are written, so a 26-hour span is
                // stored, and reloaded, as 2 hours.
                sw1.WriteLine(onTime.Hours.ToString());
                sw1.WriteLine(onTime.Minutes.ToString());
                sw1.WriteLine(onTime.Seconds.ToString());
                sw1.WriteLine(offTime.Hours.ToString());
                sw1.WriteLine(offTime.Minutes.ToString());
                sw1.WriteLine(offTime.Seconds.ToString());
                sw1.WriteLine(DataAlarmSaveF.ToString());
                sw1.WriteLine(DataAlarmSaveMode.ToString());
                sw1.WriteLine(DataTimeSaveF.ToString());
                sw1.WriteLine(onTimeF.Hours.ToString());
                sw1.WriteLine(onTimeF.Minutes.ToString());
                sw1.WriteLine(onTimeF.Seconds.ToString());
                sw1.WriteLine(offTimeF.Hours.ToString());
                sw1.WriteLine(offTimeF.Minutes.ToString());
                sw1.WriteLine(offTimeF.Seconds.ToString());
                sw1.WriteLine(PredTimeF.Hours.ToString());
                sw1.WriteLine(PredTimeF.Minutes.ToString());
                sw1.WriteLine(PredTimeF.Seconds.ToString());
                sw1.WriteLine(PostTimeF.Hours.ToString());
                sw1.WriteLine(PostTimeF.Minutes.ToString());
                sw1.WriteLine(PostTimeF.Seconds.ToString());
                sw1.WriteLine(ScrSaveOnEvent.ToString());
                // The event object writes its own settings into the project folder instead of a
                // line in Device.rmt.
                if (EventObject != null)
                {
                    EventObject.SaveSettings(Constants_Enums.PrjDir + PrjName);
                }
                sw1.WriteLine(ScrSaveOnTime.ToString());
                sw1.WriteLine(WaitTime.ToString());
                sw1.WriteLine(ScreenScroll.ToString());
                sw1.WriteLine(SWtime.ToString());
                sw1.Flush();
                sw1.Close();
                sw1 = null;
                // Each element list is saved under its own lock.
                if (Allsettings)
                {
                    lock (Periferals.SyncRoot)
                    {
                        for (int i = 0; i < Periferals.Count; i++)
                        {
                            ((PeriferalsClass)Periferals[i]).SaveSettings(true);
                        }
                    }
                    lock (Pen.SyncRoot)
                    {
                        for (int i = 0; i < Pen.Count; i++)
                        {
                            ((PenClass)Pen[i]).SaveSettings(true);
                        }
                    }
                    lock (Event.SyncRoot)
                    {
                        for (int i = 0; i < Event.Count; i++)
                        {
                            ((EventClass)Event[i]).SaveSettings();
                        }
                    }
                    lock (Report.SyncRoot)
                    {
                        for (int i = 0; i < Report.Count; i++)
                        {
                            ((ReportClass)Report[i]).SaveSettings();
                        }
                    }
                    lock (Screen.SyncRoot)
                    {
                        for (int i = 0; i < Screen.Count; i++)
                        {
                            ((ScreenClass)Screen[i]).SaveSettings(true);
                        }
                    }
                    // A save to flash does not become the recorded last project.
                    if (!ToFlash)
                    {
                        SaveCurrProjName();
                    }
                }
            }
            catch (Exception e)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Сбой сохранения проекта <" + PrjName + ">. " + e.Message, 0));
                ITsLoadPrjNow = false;
                return false;
            }
            finally
            {
                if (sw1 != null)
                {
                    sw1.Flush();
                    sw1.Close();
                }
                // Runs on both success and failure, so the watchdog always restarts after a save
                // attempt.
                WatchDog.PinTimer();
                WatchDog.SetTimer();
            }
            // Cleared on success as well as in the catch block.
            ITsLoadPrjNow = false;
            if (Allsettings)
            {
                Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Конфигурация '" + PrjName + "' сохранена.", 0));
                // Only a full save logs the saved-configuration message, and only a full save not
                // aimed at flash reconnects the project database.
                if (!ToFlash && !DataBase.Initiate(PrjName))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Невозможно выполнить подключение к БД проекта <" + PrjName + ">.", 0));
                }
            }
            return true;
        }

        /// <summary>
        /// Restores a project saved by SaveProject: reads Device.rmt, rebuilds every list from
        /// numbered subfolders, reloads channel data and the event object, records the name as last
        /// project and connects the database. Bad values are counted and reported once at the end.
        /// </summary>
        public bool LoadProject(string PrjName, bool ADCLoad)
        {
            string temp = "";
            byte status = 0;
            int temp2 = 0;
            int tt = 0;
            int tErr = 0;
            StreamReader sr1 = null;
            byte tBlN = 0;
            byte tCnN = 0;
            byte tEvN = 0;
            byte tRp = 0;
            byte tScN = 0;
            ArrayList tAr = new ArrayList();
            string[] DirList;
            try
            {
                // A missing folder or device file reports an error and returns false.
                if (!Directory.Exists(Constants_Enums.PrjDir + PrjName))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Проект " + PrjName + " не найден. Загрузка настроек невозможна.", 0));
                    return false;
                }
                Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Загрузка конфигурации '" + PrjName + "' ...", 0));
                // Set before the watchdog is stopped; the finally block restarts the watchdog on
                // every path, including the early return below.
                ITsLoadPrjNow = true;
                WatchDog.StopTimer();
                if (!File.Exists(Constants_Enums.PrjDir + PrjName + @"\Device.rmt"))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл прибора не найден. Загрузка настроек невозможна.", 0));
                    return false;
                }
                // Device.rmt must be read in exactly the order SaveProject writes it.
                this.PrjName = PrjName;
                sr1 = new StreamReader(Constants_Enums.PrjDir + PrjName + @"\Device.rmt");
                // The name and address go through their setters, so an empty name or an address
                // outside 1 to 240 keeps the current value and is not counted as an error.
                Set_DeviceName(sr1.ReadLine());
                Set_DevAddr(sr1.ReadLine());

                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_Language((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                // Start and active screen are stored without clamping because the screens are not
                // loaded yet; SelectedScreen clamps them later.
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    StartScreen = (byte)temp2;
                    ActiveScreen = (byte)temp2;
                }
                else
                {
                    tErr++;
                }
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    // The speed takes effect only when the output port already exists, since
                    // Set_OutCOM_BaudRate ignores it otherwise.
                    Set_OutCOM_BaudRate((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_ExtDevEn((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                // Continuous save is applied before the button, alarm and time modes, so if the
                // file has both continuous and alarm save set to 1, the later alarm setter clears
                // continuous save.
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_DataConstSave((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_DataButtonSave((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_DataAlarmSave((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_DataTimeSave((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                // Hour, minute and second parse failures fall back to 0 without adding to the
                // error count; "x", "5" and "0" gives 0:05:00.
                int h = 0, m = 0, s = 0;
                temp = sr1.ReadLine();
                h = StrToInt(temp, out status);
                if (status != 0)
                {
                    h = 0;
                }
                temp = sr1.ReadLine();
                m = StrToInt(temp, out status);
                if (status != 0)
                {
                    m = 0;
                }
                temp = sr1.ReadLine();
                s = StrToInt(temp, out status);
                if (status != 0)
                {
                    s = 0;
                }
                Set_onTime(new TimeSpan(h, m, s));
                temp = sr1.ReadLine();
                h = StrToInt(temp, out status);
                if (status != 0)
                {
                    h = 0;
                }
                temp = sr1.ReadLine();
                m = StrToInt(temp, out status);
                if (status != 0)
                {
                    m = 0;
                }
                temp = sr1.ReadLine();
                s = StrToInt(temp, out status);
                if (status != 0)
                {
                    s = 0;
                }
                Set_offTime(new TimeSpan(h, m, s));
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_DataAlarmSaveF((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_DataAlarmSaveMode((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_DataTimeSaveF((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                temp = sr1.ReadLine();
                h = StrToInt(temp, out status);
                if (status != 0)
                {
                    h = 0;
                }
                temp = sr1.ReadLine();
                m = StrToInt(temp, out status);
                if (status != 0)
                {
                    m = 0;
                }
                temp = sr1.ReadLine();
                s = StrToInt(temp, out status);
                if (status != 0)
                {
                    s = 0;
                }
                Set_onTimeF(new TimeSpan(h, m, s));
                temp = sr1.ReadLine();
                h = StrToInt(temp, out status);
                if (status != 0)
                {
                    h = 0;
                }
                temp = sr1.ReadLine();
                m = StrToInt(temp, out status);
                if (status != 0)
                {
                    m = 0;
                }
                temp = sr1.ReadLine();
                s = StrToInt(temp, out status);
                if (status != 0)
                {
                    s = 0;
                }
                Set_offTimeF(new TimeSpan(h, m, s));
                temp = sr1.ReadLine();
                h = StrToInt(temp, out status);
                if (status != 0)
                {
                    h = 0;
                }
                temp = sr1.ReadLine();
                m = StrToInt(temp, out status);
                if (status != 0)
                {
                    m = 0;
                }
                temp = sr1.ReadLine();
                s = StrToInt(temp, out status);
                if (status != 0)
                {
                    s = 0;
                }
                Set_PredTimeF(new TimeSpan(h, m, s));
                temp = sr1.ReadLine();
                h = StrToInt(temp, out status);
                if (status != 0)
                {
                    h = 0;
                }
                temp = sr1.ReadLine();
                m = StrToInt(temp, out status);
                if (status != 0)
                {
                    m = 0;
                }
                temp = sr1.ReadLine();
                s = StrToInt(temp, out status);
                if (status != 0)
                {
                    s = 0;
                }
                Set_PostTimeF(new TimeSpan(h, m, s));
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_ScrSaveOnEvent((byte)temp2);
                }
                else
                {
                    tErr++;
                }

                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_ScrSaveOnTime((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                // An invalid wait time keeps the previous value and is not counted as an error.
                Set_WaitTime(sr1.ReadLine());
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_ScreenScroll((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                temp = sr1.ReadLine();
                temp2 = StrToByte(temp, out status);
                if (status == 0)
                {
                    Set_SWtime((byte)temp2);
                }
                else
                {
                    tErr++;
                }
                // Each list is cleared and rebuilt from the numbered subfolders of its project
                // folder; a missing folder leaves the list empty.
                Periferals.Clear();
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName + @"\Periferals"))
                {
                    DirList = Directory.GetDirectories(Constants_Enums.PrjDir + PrjName + @"\Periferals");
                    tBlN = (byte)DirList.Length;
                    lock (Periferals.SyncRoot)
                    {
                        if (tBlN > 0)
                        {
                            tAr.Clear();
                            for (int i = 0; i < tBlN; i++)
                            {
                                // Only the last path part is kept; non-numeric folder names add to
                                // the error count and are skipped.
                                tt = DirList[i].LastIndexOf(@"\");
                                if (DirList[i].Length > tt + 1)
                                {
                                    DirList[i] = DirList[i].Substring(tt + 1);
                                }
                                temp = DirList[i];
                                temp2 = StrToInt(temp, out status);
                                if (status == 0)
                                {
                                    tAr.Add(temp2);
                                }
                                else
                                {
                                    tErr++;
                                }
                            }
                            // Numeric sorting sets the load order, so folder "3" loads before
                            // "12".
                            tAr.Sort();
                            foreach (int i in tAr)
                            {
                                // The item is created with a placeholder name, then given the
                                // folder number as its Index before it loads its own settings.
                                AddPeriferal("Устройство " + i.ToString());
                                ((PeriferalsClass)Periferals[Periferals.Count - 1]).Index = i;
                                if (!((PeriferalsClass)Periferals[Periferals.Count - 1]).LoadSettings(ADCLoad))
                                {
                                    tErr++;
                                }
                            }
                        }
                    }
                }
                // Pens are rebuilt the same way, each with its own added-pen event logged by
                // AddPen.
                Pen.Clear();
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName + @"\Pens"))
                {
                    DirList = Directory.GetDirectories(Constants_Enums.PrjDir + PrjName + @"\Pens");
                    tCnN = (byte)DirList.Length;
                    lock (Pen.SyncRoot)
                    {
                        if (tCnN > 0)
                        {
                            tAr.Clear();
                            for (int i = 0; i < tCnN; i++)
                            {
                                tt = DirList[i].LastIndexOf(@"\");
                                if (DirList[i].Length > tt + 1)
                                {
                                    DirList[i] = DirList[i].Substring(tt + 1);
                                }
                                temp = DirList[i];
                                temp2 = StrToInt(temp, out status);
                                if (status == 0)
                                {
                                    tAr.Add(temp2);
                                }
                                else
                                {
                                    tErr++;
                                }
                            }
                            tAr.Sort();
                            foreach (int i in tAr)
                            {
                                AddPen("g");
                                ((PenClass)Pen[Pen.Count - 1]).Index = i;
                                if (!((PenClass)Pen[Pen.Count - 1]).LoadSettings())
                                {
                                    tErr++;
                                }
                            }
                            // Data settings are loaded in a second pass, only after every pen has
                            // loaded its basic settings.
                            foreach (PenClass i in Pen)
                            {
                                if (!i.LoadDataSettings())
                                {
                                    tErr++;
                                }
                            }
                        }
                    }
                }
                // Events are rebuilt the same way as pens and peripherals.
                Event.Clear();
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName + @"\Events"))
                {
                    DirList = Directory.GetDirectories(Constants_Enums.PrjDir + PrjName + @"\Events");
                    tEvN = (byte)DirList.Length;
                    lock (Event.SyncRoot)
                    {
                        if (tEvN > 0)
                        {
                            tAr.Clear();
                            for (int i = 0; i < tEvN; i++)
                            {
                                tt = DirList[i].LastIndexOf(@"\");
                                if (DirList[i].Length > tt + 1)
                                {
                                    DirList[i] = DirList[i].Substring(tt + 1);
                                }
                                temp = DirList[i];
                                temp2 = StrToInt(temp, out status);
                                if (status == 0)
                                {
                                    tAr.Add(temp2);
                                }
                                else
                                {
                                    tErr++;
                                }
                            }
                            tAr.Sort();
                            foreach (int i in tAr)
                            {
                                AddEvent("g");
                                ((EventClass)Event[Event.Count - 1]).Index = i;
                                if (!((EventClass)Event[Event.Count - 1]).LoadSettings())
                                {
                                    tErr++;
                                }
                            }
                        }
                    }
                }
                // An event is created if none were loaded, and event 0 is always renamed to the
                // alarm string with colour 20, because ALARM and ALARMfast read entry 0.
                if (Event.Count == 0)
                {
                    AddEvent("");
                    ((EventClass)Event[0]).Set_Name(Constants_Enums.AlarmStr);
                    ((EventClass)Event[0]).Set_color(20);
                }
                else
                {
                    ((EventClass)Event[0]).Set_Name(Constants_Enums.AlarmStr);
                    ((EventClass)Event[0]).Set_color(20);
                }
                // Reports are rebuilt the same way.
                Report.Clear();
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName + @"\Reports"))
                {
                    DirList = Directory.GetDirectories(Constants_Enums.PrjDir + PrjName + @"\Reports");
                    tRp = (byte)DirList.Length;
                    lock (Report.SyncRoot)
                    {
                        if (tRp > 0)
                        {
                            tAr.Clear();
                            for (int i = 0; i < tRp; i++)
                            {
                                tt = DirList[i].LastIndexOf(@"\");
                                if (DirList[i].Length > tt + 1)
                                {
                                    DirList[i] = DirList[i].Substring(tt + 1);
                                }
                                temp = DirList[i];
                                temp2 = StrToInt(temp, out status);
                                if (status == 0)
                                {
                                    tAr.Add(temp2);
                                }
                                else
                                {
                                    tErr++;
                                }
                            }
                            tAr.Sort();
                            foreach (int i in tAr)
                            {
                                AddReport("g");
                                ((ReportClass)Report[Report.Count - 1]).Index = i;
                                if (!((ReportClass)Report[Report.Count - 1]).LoadSettings())
                                {
                                    tErr++;
                                }
                            }
                        }
                    }
                }
                // Screens are rebuilt the same way, which is what the start and active screen
                // indices read earlier refer to.
                Screen.Clear();
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName + @"\Screens"))
                {
                    DirList = Directory.GetDirectories(Constants_Enums.PrjDir + PrjName + @"\Screens");
                    tScN = (byte)DirList.Length;
                    lock (Screen.SyncRoot)
                    {
                        if (tScN > 0)
                        {
                            tAr.Clear();
                            for (int i = 0; i < tScN; i++)
                            {
                                tt = DirList[i].LastIndexOf(@"\");
                                if (DirList[i].Length > tt + 1)
                                {
                                    DirList[i] = DirList[i].Substring(tt + 1);
                                }
                                temp = DirList[i];
                                temp2 = StrToInt(temp, out status);
                                if (status == 0)
                                {
                                    tAr.Add(temp2);
                                }
                                else
                                {
                                    tErr++;
                                }
                            }
                            tAr.Sort();
                            foreach (int i in tAr)
                            {
                                AddScreen("g");
                                ((ScreenClass)Screen[Screen.Count - 1]).Index = i;
                                if (!((ScreenClass)Screen[Screen.Count - 1]).LoadSettings())
                                {
                                    tErr++;
                                }
                            }
                            tAr.Clear();
                        }
                    }
                }
                // Channel data is loaded only after all lists are in place.
                lock (Periferals.SyncRoot)
                {
                    foreach (PeriferalsClass tPer in Periferals)
                    {
                        lock (tPer.Channal.SyncRoot)
                        {
                            foreach (PeriferalsClass.Channal_class tCan in tPer.Channal)
                            {
                                tCan.LoadData();
                            }
                        }
                    }
                }
                // A fresh event object reads its settings from the project folder.
                EventObject = new DPenClass();
                EventObject.LoadSettings(Constants_Enums.PrjDir + PrjName);
                // A successful load becomes the recorded last project.
                SaveCurrProjName();
            }
            catch (Exception e)
            {
                // A failure is reported, and the steps after the finally block still run.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Сбой загрузки проекта <" + PrjName + ">. " + e.Message, 0));
            }
            finally
            {
                if (sr1 != null)
                {
                    sr1.Close();
                }
                // Re-arms the watchdog stopped at the start, on every path.
                WatchDog.PinTimer();
                WatchDog.SetTimer();
            }
            ITsLoadPrjNow = false;
            // All counted parse and load failures are reported in one message with their total.
            if (tErr > 0)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Во время загрузки проекта <" + PrjName + "> обнаружено " + tErr.ToString() + " ошибок.", 0));
            }
            // The database is connected for the loaded project name, and a failure is reported.
            if (!DataBase.Initiate(PrjName))
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Невозможно выполнить подключение к БД проекта <" + PrjName + ">.", 0));
            }
            Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Конфигурация '" + PrjName + "' загружена.", 0));
            return true;
        }

    }
}
