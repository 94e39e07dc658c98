using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using DB;

namespace SELVETIX.Variables
{
    /// <summary>
    /// Класс содержит все параметры конфигурации прибора.
    /// </summary>
    public partial class DeviceVariables : NamesClass
    {

        //--------------------------------------------------------------------
        public bool LoadProject(string PrjName, bool ADCLoad)
        {            
            string tmpstr="";
            byte tmpb = 0;
            byte tmpb2 = 0;
            int tmpi = 0;
            int err_cnt = 0;
            int tmperr1, tmperr2, tmperr3;
            StreamReader sr = null;
            int L;
            byte pereferalsCount;
            byte penCount;
            byte EventCount;
            byte ReportCount;
            byte ScreenCount;
            ArrayList indxs = new ArrayList();
            try
            {
                // PrjName is appended directly to PrjDir, so PrjDir must end with a path
                // separator.
                if (!Directory.Exists(Constants_Enums.PrjDir + PrjName))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Проект " + PrjName + " не найден. Загрузка настроек невозможна.", 0));
                    return false;
                }
                Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Загрузка конфигурации '" + PrjName + "' ...", 0));
                // This flag stays true while the sections below are read.
                ITsLoadPrjNow = true;
                WatchDog.StopTimer();
                if (!File.Exists(Constants_Enums.PrjDir + PrjName + @"\" + "Device.rmt"))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл прибора не найден. Загрузка настроек невозможна.", 0));
                    return false;
                }
                // The property takes the project name before any file content is read, even if the
                // load later fails.
                this.PrjName = PrjName;
                sr = new StreamReader(Constants_Enums.PrjDir + PrjName + @"\" + "Device.rmt");
                //--------------------------------------------------------------------
                // Инфо

                Set_DeviceName(sr.ReadLine());

                //------------------------------------
                // сетевой адрес
                Set_DevAddr(sr.ReadLine());

                //------------------------------------
                // язык
                try
                {

                    // General settings are positional, one value per line, in the fixed order
                    // below. A value that fails to parse only increments err_cnt and keeps the
                    // previous setting. The line is still consumed, so the later fields stay
                    // aligned.
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_Language(tmpb);
                    }
                    else err_cnt++;
                    
                    //--------------------------------------------------------------------
                    // Разное

                    //------------------------------------
                    // экран при запуске
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        // Loading resets the active screen to the start screen.
                        StartScreen = tmpb;
                        ActiveScreen = tmpb;
                    }
                    else err_cnt++;

                    //------------------------------------
                    // Скорость COM-порта
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_OutCOM_BaudRate(tmpb);
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // использовать внешние устройства
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        // Any non-zero value is stored as 1, so the flag is always 0 or 1.
                        if (tmpb > 1) tmpb = 1;
                        ExtDevEn = tmpb;
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // сохранение константы
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_DataConstSave(tmpb);
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // сохранение кнопок
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_DataButtonSave(tmpb);
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // сохранение тревог
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_DataAlarmSave(tmpb);
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // сохранение времени суток
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_DataTimeSave(tmpb);
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // Время начала записи архива событий
                    tmpstr = sr.ReadLine();
                    // The three lines are hours, minutes and seconds. A value that fails to parse
                    // becomes 0 and is not counted as an error. The values are not range-checked,
                    // so 25, 0, 0 gives 1.01:00:00.
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr1 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr2 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr3 = tmpi;
                    Set_onTime(new TimeSpan(tmperr1, tmperr2, tmperr3));
                    //------------------------------------
                    // Время конца записи архива событий
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr1 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr2 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr3 = tmpi;
                    Set_offTime(new TimeSpan(tmperr1, tmperr2, tmperr3));
                    
                    //------------------------------------
                    // сохранение внешних тревог
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_DataAlarmSaveF(tmpb);
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // режим сохранения внешних тревог
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_DataAlarmSaveMode(tmpb);
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // сохранение внешнего времени
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_DataTimeSaveF(tmpb);
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // Время начала записи архива событий
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr1 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr2 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr3 = tmpi;
                    Set_onTimeF(new TimeSpan(tmperr1, tmperr2, tmperr3));
                    //------------------------------------
                    // Время конца записи архива событий
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr1 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr2 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr3 = tmpi;
                    Set_offTimeF(new TimeSpan(tmperr1, tmperr2, tmperr3));
                    //------------------------------------
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr1 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr2 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr3 = tmpi;
                    Set_PredTimeF(new TimeSpan(tmperr1, tmperr2, tmperr3));
                    //------------------------------------
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr1 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr2 = tmpi;
                    tmpstr = sr.ReadLine();
                    tmpi = StrToInt(tmpstr, out tmpb2);
                    if (tmpb2 != 0) tmpi = 0;
                    tmperr3 = tmpi;
                    Set_PostTimeF(new TimeSpan(tmperr1, tmperr2, tmperr3));

                    //------------------------------------
                    // сохранение снимка экрана по событию
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_ScrSaveOnEvent(tmpb);
                    }
                    else err_cnt++;

                    //------------------------------------
                    // сохранение снимка экрана по времени
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_ScrSaveOnTime(tmpb);
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // время ожидания
                    Set_WaitTime(sr.ReadLine());
                    
                    //------------------------------------
                    // Автоматическая прокрутка экранных форм
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_ScreenScroll(tmpb);
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // Период смены экранных форм
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_SWtime(tmpb);
                    }
                    else err_cnt++;

                    // протокол порта
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        // An out-of-range index is clamped to the last table entry. With a 3-entry
                        // table, 7 becomes 2.
                        if (tmpb >= Constants_Enums.ComProtocolArray.Length)
                            tmpb = (byte)(Constants_Enums.ComProtocolArray.Length - 1);

                        OutCOM_Protocol = (ProtocolType)tmpb;
                    }
                    else err_cnt++;

                    // Parity
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        if (tmpb >= Constants_Enums.ComParityArray.Length)
                            tmpb = (byte)(Constants_Enums.ComParityArray.Length - 1);
                        if (oCOM != null) oCOM.Parity = tmpb;
                        OutCOM_Parity = tmpb;
                    }
                    else err_cnt++;

                    // stopbits
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        if (tmpb >= Constants_Enums.ComStopBitArray.Length)
                            tmpb = (byte)(Constants_Enums.ComStopBitArray.Length - 1);
                        if (oCOM != null) oCOM.StopBits = tmpb;
                        OutCOM_StopBits = tmpb;
                    }

                    // обновить сведения о COM-порте с подчиненным устройством
                    if (oCOM != null)
                    {
                        oCOM.StopBits = OutCOM_StopBits;
                        oCOM.Parity = OutCOM_Parity;
                        oCOM.SetPortActiveProtocol(OutCOM_Protocol);
                    }

                    // адрес минимальный для поиска
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        // The minimum address is capped at 246, one below the maximum cap, so a
                        // valid range always remains. Modbus slave addresses end at 247.
                        if (tmpb > 246) tmpb = 246;
                        MinAddrSearch = tmpb;
                    }
                    else err_cnt++;

                    // адрес максимальный для поиска
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        if (tmpb > 247) tmpb = 247;
                        MaxAddrSearch = tmpb;
                        // If the range is inverted, the maximum is raised to the minimum. For
                        // example, min 250 and max 10 become 246 and 246.
                        if (MaxAddrSearch < MinAddrSearch)
                            MaxAddrSearch = MinAddrSearch;
                    }
                    else err_cnt++;
                    
                    //--------------------------------------------------------------------
                    // Адаптер

                    //------------------------------------
                    // получать IP автоматически
                    tmpstr = sr.ReadLine();
                    tmpb = StrToByte(tmpstr, out tmpb2);
                    if (tmpb2 == 0)
                    {
                        Set_DHCPenable(tmpb);
                    }
                    else err_cnt++;
                    
                    //------------------------------------
                    // IP-адрес, маска подсети, шлюз
                    tmpstr = sr.ReadLine();
                    // With DHCP on, the static address lines are still read so the following
                    // fields keep their positions, but their values are ignored.
                    if (NetAdapter.DHCPenable == 0) Set_IPaddress(tmpstr);
                    
                    tmpstr = sr.ReadLine();
                    if (NetAdapter.DHCPenable == 0) Set_SubnetMask(tmpstr);
                    
                    tmpstr = sr.ReadLine();
                    if (NetAdapter.DHCPenable == 0) Set_Gateway(tmpstr);
                    
                    // The watchdog is armed only while the adapter is rebound or reconfigured. It
                    // is stopped again before reading continues, and the finally block re-arms it.
                    WatchDog.PinTimer();
                    WatchDog.SetTimer();
                    // Only the value 1 selects DHCP rebinding. Any other value applies the
                    // adapter's stored static address.
                    if (NetAdapter.DHCPenable == 1)
                    {
                        NetAdapter.RebindAdapter();
                    }
                    else
                    {
                        NetAdapter.setAdapterSettings(NetAdapter.IP_adress, NetAdapter.Subnet_mask, NetAdapter.Gateway);
                    }
                    WatchDog.StopTimer();

                    //------------------------------------
                    // установить порт
                    Set_TCPort(sr.ReadLine());
                    
                    //------------------------------------
                    // адрес MODBUS'a
                    tmpstr = sr.ReadLine();
                    
                    // Lets the message loop run before the adapter settings are read back.
                    Application.DoEvents();
                    NetAdapter.RefreshAdapterSettings();

                }
                catch (Exception e)
                {
                    // A failure here leaves the remaining general settings at their previous
                    // values. Loading still continues with devices and the other sections.
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Сбой загрузки общих настроек. Возможно несоответствие конфигурации...", 0));
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("..."+e.ToString(), 0));
                }

                //--------------------------------------------------------------------
                // Устройства

                Periferals.Clear();
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName + @"\" + "Periferals"))
                {
                    string[] dirs = Directory.GetDirectories(Constants_Enums.PrjDir + PrjName + @"\" + "Periferals");
                    // The count is clamped before the names are sorted. Which folders survive the
                    // clamp therefore depends on the order GetDirectories returns them in, not on
                    // their numbers.
                    pereferalsCount = (byte)(dirs.Length);
                    if (pereferalsCount > MaxPeriferalsCount) pereferalsCount = (byte)MaxPeriferalsCount;

                    lock (Periferals.SyncRoot)	// обеспечим однопоточный доступ
                    {
                        if (pereferalsCount > 0)
                        {
                            indxs.Clear();
                            for (L = 0; L < pereferalsCount; L++)
                            {
                                // Only the last path segment is kept. The folder name must be an
                                // integer, and it becomes the item's Index. Folders with
                                // non-numeric names are counted as errors and skipped.
                                tmpi = dirs[L].LastIndexOfAny(@"\/".ToCharArray());
                                if (dirs[L].Length > (tmpi + 1)) dirs[L] = dirs[L].Substring(tmpi + 1);
                                tmpstr = dirs[L];
                                tmpi = StrToInt(tmpstr, out tmpb);
                                if (tmpb == 0)
                                {
                                    indxs.Add(tmpi);
                                }
                                else err_cnt++;
                            }
                            // The numbers are sorted as integers, so folders 1, 10 and 2 load as
                            // 1, 2, 10. A list position is not the same as Index.
                            indxs.Sort();
                            foreach (int indx in indxs)
                            {
                                // The new item is taken as the last element, so AddPeriferal must
                                // append exactly one item.
                                AddPeriferal("Устройство " + indx.ToString());
                                ((PeriferalsClass)Periferals[Periferals.Count - 1]).Index = indx;
                                if (!((PeriferalsClass)Periferals[Periferals.Count - 1]).LoadSettings(ADCLoad)) err_cnt++;
                            }
                        }
                    }
                }

                //--------------------------------------------------------------------
                // Точки измерения

                Pen.Clear();
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName + @"\" + "Pens"))
                {
                    string[] dirs = Directory.GetDirectories(Constants_Enums.PrjDir + PrjName + @"\" + "Pens");
                    penCount = (byte)(dirs.Length);
                    if (penCount > MaxPenCount) penCount = (byte)MaxPenCount;

                    lock (Pen.SyncRoot)	// обеспечим однопоточный доступ
                    {
                        if (penCount > 0)
                        {
                            indxs.Clear();
                            for (L = 0; L < penCount; L++)
                            {
                                tmpi = dirs[L].LastIndexOfAny(@"\/".ToCharArray());
                                if (dirs[L].Length > (tmpi + 1)) dirs[L] = dirs[L].Substring(tmpi + 1);
                                tmpstr = dirs[L];
                                tmpi = StrToInt(tmpstr, out tmpb);
                                if (tmpb == 0)
                                {
                                    indxs.Add(tmpi);
                                }
                                else err_cnt++;
                            }
                            indxs.Sort();
                            foreach (int indx in indxs)
                            {
                                // Even after the directory clamp, the list never grows past
                                // MaxPenCount.
                                if (Pen.Count < MaxPenCount)
                                {
                                    AddPen("g");
                                    ((PenClass)Pen[Pen.Count - 1]).Index = indx;
                                    if (!((PenClass)Pen[Pen.Count - 1]).LoadSettings()) err_cnt++;
                                }
                            }
                            // This second pass runs only after every pen has its settings, so each
                            // LoadDataSettings call sees the complete pen list.
                            foreach (PenClass currentPen in Pen)
                            {
                                if (!currentPen.LoadDataSettings()) err_cnt++;
                            }
                        }
                    }
                }

                //--------------------------------------------------------------------
                // События

                Event.Clear();
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName + @"\" + "Events"))
                {
                    string[] dirs = Directory.GetDirectories(Constants_Enums.PrjDir + PrjName + @"\" + "Events");
                    EventCount = (byte)(dirs.Length);
                    if (EventCount > MaxEventCount) EventCount = (byte)MaxEventCount;
                    lock (Event.SyncRoot)	// обеспечим однопоточный доступ
                    {
                        if (EventCount > 0)
                        {
                            indxs.Clear();
                            for (L = 0; L < EventCount; L++)
                            {
                                tmpi = dirs[L].LastIndexOfAny(@"\/".ToCharArray());
                                if (dirs[L].Length > (tmpi + 1)) dirs[L] = dirs[L].Substring(tmpi + 1);
                                tmpstr = dirs[L];
                                tmpi = StrToInt(tmpstr, out tmpb);
                                if (tmpb == 0)
                                {
                                    indxs.Add(tmpi);
                                }
                                else err_cnt++;
                            }
                            indxs.Sort();
                            foreach (int indx in indxs)
                            {
                                if (Event.Count < MaxEventCount)
                                {
                                    AddEvent("g");
                                    ((EventClass)Event[Event.Count - 1]).Index = indx;
                                    if (!((EventClass)Event[Event.Count - 1]).LoadSettings()) err_cnt++;
                                }
                            }
                            // As with pens, data settings load only after all events exist.
                            foreach (EventClass currentEvent in Event)
                            {
                                if (!currentEvent.LoadDataSettings()) err_cnt++;
                            }
                        }
                    }
                }

                // Event[0] always carries the alarm name and colour 20, whether it was loaded from
                // disk or created here. After this step the event list is never empty.
                if (Event.Count == 0)
                {
                    AddEvent("");
                    ((EventClass)Event[0]).Set_Name(Constants_Enums.AlarmStr);
                    ((EventClass)Event[0]).Set_color(20);
                }
                else
                {
                    // сетевое подключение - лампа ТРЕВОГА
                    ((EventClass)Event[0]).Set_Name(Constants_Enums.AlarmStr);
                    ((EventClass)Event[0]).Set_color(20);
                }

                //--------------------------------------------------------------------
                // Отчеты

                Report.Clear();
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName + @"\" + "Reports"))
                {
                    string[] dirs = Directory.GetDirectories(Constants_Enums.PrjDir + PrjName + @"\" + "Reports");
                    ReportCount = (byte)(dirs.Length);
                    if (ReportCount > MaxReportCount) ReportCount = (byte)MaxReportCount;
                    lock (Report.SyncRoot)	// обеспечим однопоточный доступ
                    {
                        if (ReportCount > 0)
                        {
                            indxs.Clear();
                            for (L = 0; L < ReportCount; L++)
                            {
                                tmpi = dirs[L].LastIndexOfAny(@"\/".ToCharArray());
                                if (dirs[L].Length > (tmpi + 1)) dirs[L] = dirs[L].Substring(tmpi + 1);
                                tmpstr = dirs[L];
                                tmpi = StrToInt(tmpstr, out tmpb);
                                if (tmpb == 0)
                                {
                                    indxs.Add(tmpi);
                                }
                                else err_cnt++;
                            }
                            indxs.Sort();
                            foreach (int indx in indxs)
                            {
                                if (Report.Count < MaxReportCount)
                                {
                                    AddReport("g");
                                    ((ReportClass)Report[Report.Count - 1]).Index = indx;
                                    if (!((ReportClass)Report[Report.Count - 1]).LoadSettings()) err_cnt++;
                                }
                            }
                        }
                    }
                }

                //--------------------------------------------------------------------
                // Экранные формы

                Screen.Clear();
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName + @"\" + "Screens"))
                {
                    string[] dirs = Directory.GetDirectories(Constants_Enums.PrjDir + PrjName + @"\" + "Screens");
                    ScreenCount = (byte)(dirs.Length);
                    if (ScreenCount > MaxScreenCount) ScreenCount = (byte)MaxScreenCount;
                    lock (Screen.SyncRoot)	// обеспечим однопоточный доступ
                    {
                        if (ScreenCount > 0)
                        {
                            indxs.Clear();
                            for (L = 0; L < ScreenCount; L++)
                            {
                                tmpi = dirs[L].LastIndexOfAny(@"\/".ToCharArray());
                                if (dirs[L].Length > (tmpi + 1)) dirs[L] = dirs[L].Substring(tmpi + 1);
                                tmpstr = dirs[L];
                                tmpi = StrToInt(tmpstr, out tmpb);
                                if (tmpb == 0)
                                {
                                    indxs.Add(tmpi);
                                }
                                else err_cnt++;
                            }
                            indxs.Sort();
                            foreach (int indx in indxs)
                            {
                                if (Screen.Count < MaxScreenCount)
                                {
                                    AddScreen("g");
                                    ((ScreenClass)Screen[Screen.Count - 1]).Index = indx;
                                    if (!((ScreenClass)Screen[Screen.Count - 1]).LoadSettings()) err_cnt++;
                                }
                            }
                            indxs.Clear();
                        }
                    }
                }

                //--------------------------------------------------------------------
                // Выполнить преобразование данных периферийных устройств 

                lock (Periferals.SyncRoot)
                {
                    foreach (PeriferalsClass currentPer in Periferals)
                    {
                        lock (currentPer.Channal.SyncRoot)
                        {
                            foreach (PeriferalsClass.Channal_class currentChannal in currentPer.Channal)
                            {
                                currentChannal.LoadData();
                            }
                        }
                    }
                }
                // A new DPenClass is created on every load.
                EventObject = new DPenClass(this);
                EventObject.LoadSettings(Constants_Enums.PrjDir + PrjName);
#if false // изображения мнемосхем: экранов мнемосхем в этой версии нет
                string dataDirectory = Constants_Enums.StorageDir + @"\" + Constants_Enums.ImgMnemoDir;
                if (Directory.Exists(dataDirectory))
                {
                    DirectoryInfo di = new DirectoryInfo(dataDirectory);
                    FileInfo[] fi = di.GetFiles();
                    bool bFound = false;
                    foreach (FileInfo currentFile in fi)
                    {
                        bFound = false;
                        foreach (ScreenClass currentScreen in Screen)
                        {
                            if (currentFile.Name == currentScreen.Mnemo.ImageFileName)
                            {
                                bFound = true;
                                break;
                            }
                        }
                        if (!bFound)
                        {
                            // Every file in the mnemonic image folder whose name is not exactly
                            // the ImageFileName of some loaded screen is deleted. The match is by
                            // file name only and is case-sensitive. If the Screens folder is
                            // missing or no screen loads, the screen list is empty and every file
                            // in the folder is removed.
                            currentFile.Delete();
                        }
                    }
                }
#endif
                // Reached only when nothing above threw.
                SaveCurrProjName();
            }
            catch (Exception e)
            {
                // After this error the method still goes on to initiate the database and returns
                // true. Only the two missing-file exits return false.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Сбой загрузки проекта <" + PrjName + ">. " +  e.Message, 0));
            }
            finally
            {
                // The finally block runs on every path, including the early returns, so the reader
                // is closed and the watchdog is re-armed.
                if(sr != null) sr.Close();
                WatchDog.PinTimer();
                WatchDog.SetTimer();
                ITsLoadPrjNow = false;
            }

            // err_cnt counts unparsed lines, non-numeric folder names and LoadSettings or
            // LoadDataSettings calls that returned false. The total is reported once.
            if (err_cnt > 0)
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Во время загрузки проекта <" + PrjName + "> обнаружено " + err_cnt.ToString() + " ошибок.", 0));

			if(!DataBase.Initiate(PrjName, Now_Time))
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Невозможно выполнить подключение к БД проекта <" + PrjName + ">.", 0));
			}

            Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Конфигурация '" + PrjName + "' загружена.", 0));
            return true;
        }

        //--------------------------------------------------------------------
        // возвращает массив байт MODBUS ошибки
        public byte[] SetMODBUSerror(byte[] Data, byte ErrCode)
        {
            // Data is taken as a Modbus TCP frame. Bytes 0-4 are copied unchanged. Byte 5, the low
            // byte of the length, becomes 3 to cover the unit id, function and exception code.
            // Byte 6 is the unit id. Byte 7 is the function with its high bit set. Byte 8 is
            // ErrCode. For example, function 0x03 with code 2 ends in 0x83, 0x02. Frames shorter
            // than 8 bytes give 9 zero bytes.
            if (Data != null && Data.Length > 7)
            {
                byte[] tmpData = new byte[9];

                for (int L = 0; L < 5; L++) tmpData[L] = Data[L];

                tmpData[5] = 3;
                tmpData[6] = Data[6];
                tmpData[7] = (byte)(0x80 | Data[7]);
                tmpData[8] = ErrCode;

                return tmpData;
            }
            else return new byte[9];
        }

        //--------------------------------------------------------------------
        // преобразует число float в ABCD массив байт
        public byte[] FloatToMass(float Val)
        {
            // Copies the float's memory bytes in reverse. On a little-endian CPU this gives the
            // most significant byte first, the ABCD order of Modbus registers. For example, 1.0f
            // becomes 3F 80 00 00.
            byte[] tmpByte = new byte[4];

            float tmpVal = Val;

            unsafe
            {
                byte* pb = (byte*)&tmpVal;

                tmpByte[3] = *pb;
                pb++;
                tmpByte[2] = *pb;
                pb++;
                tmpByte[1] = *pb;
                pb++;
                tmpByte[0] = *pb;
            }

            return tmpByte;
        }

        //--------------------------------------------------------------------
        // преобразует ABCD массив байт в float число
        public unsafe float MassToFloat(byte *p)
        {
            p += 3;
            float tmpVal;

            unsafe
            {
                byte* pb = (byte*)&tmpVal;

                *pb = *p;
                p--;
                pb++;
                *pb = *p;
                p--;
                pb++;
                *pb = *p;
                p--;
                pb++;
                *pb = *p;
            }

            return tmpVal;
        }

        //--------------------------------------------------------------------
        // передает ответ в формате ethernet tcp ip
        public byte[] ModbusAnswer(byte[] Data)
        {
            // Six zero bytes are put in front of Data in place of a TCP header, so ModbusTcpAnswer
            // can handle it. The first six bytes of its reply are then removed. Data starts with
            // the unit id, then the function code.
            try
            {
                byte[] inD = new byte[6 + Data.Length];
                int i;
                for (i = 6; i < inD.Length; i++)
                {
                    inD[i] = Data[i - 6];
                }

                byte[] outD = ModbusTcpAnswer(inD);
                byte[] outD2 = new byte[outD.Length - 6];
                for (i = 0; i < outD2.Length; i++)
                {
                    outD2[i] = outD[i + 6];
                }

                return outD2;
            }
            catch
            {
                // On any failure the reply is a 3-byte exception: the unit id, the function with
                // its high bit set, and code 4, which is server device failure in Modbus.
                byte[] tD = new byte[3];

                tD[0] = Data[0];
                tD[1] = (byte)(0x80 | Data[1]);
                tD[2] = 4;

                return tD;
            }
        }

    }
    
}
