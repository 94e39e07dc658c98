/*
 * Runs the device's background work: a thread that polls the I/O boards and recalculates pens,
 * events and relays, one that emulates values and derives archive flags, one that writes the
 * archive, a timer supervising those three, a watchdog timer, a one-shot device search, and the
 * handler answering the external serial port. All share the static Device. Each thread handle
 * stays set until its Work loop ends and clears it; the start methods use this to avoid
 * duplicates, and StopThreads polls it. Workers stop when tRunning is cleared and prove liveness
 * through ItsAlive, which the supervisor clears on each run and checks on the next.
 */
#region Using directives

using System;
using System.Drawing;
using System.Threading;

using SELVETIX.Variables;

#endregion

namespace SELVETIX
{
    public class Threads
    {
        #region Variables

        /// <summary>
        /// Shared device model read by every handler and worker in this class.
        /// ReceivedParcelAnalize returns at once while it is null. StartThreads, StartWatchDog and
        /// the worker loops dereference it without a check, so it must be assigned before any of
        /// them runs.
        /// </summary>
        public static DeviceVariables 
            Device;
        /// <summary>
        /// WatchDog_interface calls WatchDogThread.Work immediately and then every 240000 ms.
        /// ThreadControl_interface first calls ThreadControlThread.Work after 10000 ms and then
        /// every 100000 ms. Each is null while stopped, and the stop methods dispose it and set it
        /// back to null.
        /// </summary>
        public static System.Threading.Timer 
            WatchDog_interface, 
            ThreadControl_interface;
        /// <summary>
        /// Each handle is non-null from the moment its thread is created until that thread's Work
        /// method ends and resets it to null. The start methods only create a thread when its
        /// handle is null, so a lingering handle blocks a second instance. StopThreads waits on
        /// these handles to learn that a worker has finished.
        /// </summary>
        public static System.Threading.Thread 
            FindPeriferals_interface,
            PenEmul_interface,
            General_interface,
            Arhivation_interface;

        #endregion
        #region Tools

        /// <summary>
        /// Cleared by StartThreads and set by StopThreads and StopThreads_fast. While it is true,
        /// the ASCII branch of ReceivedParcelAnalize answers the first request with error code 5
        /// and returns without parsing it. Its default value is false.
        /// </summary>
        private static bool
            RefreshDevTreeEnable;

        // Типы каналов
        private const byte
            ChanType_Analog = 0,
            ChanType_Discrete = 1,
            ChanType_Relay = 2;

        #endregion
       

        #region Specific Prohedures

        /// <summary>
        /// Разбор команды пришедшей в порт внешнего ASCII порта
        /// </summary>
        /// <param name="sender"></param>
        public unsafe static void ReceivedParcelAnalize(object sender, PortInputEventArgs e)
        {
            // The handler does nothing until Device exists. It also ignores all incoming data
            // while ExtDevEn is non-zero, which is the same mode in which General_thread polls
            // external Modbus boards.
            if (Device == null) return;
            if (Device.ExtDevEn != 0) return;

            // Every failure inside the handler, including a bad cast of sender to COM_port, ends
            // up in the single catch below. There it is reported with its message, and no reply is
            // sent for that request.
            try
            {
                // ReceivedData holds one raw ASCII request, and sTransmitData accumulates the
                // reply.
                string
                    ReceivedData = "",
                    sTransmitData = "";
                // iData holds the pen index parsed for command 1.
                int iData = 0;
                // InputAddr first receives the address parsed from the request. Commands 33 and 34
                // then reuse it for their parsed numeric argument.
                byte InputAddr = 0;
                byte InputCommand = 0;
                string
                    DataBody1 = "",
                    DataBody2 = "",
                    DataBody3 = "";

                // While a project is being loaded, nothing is answered: the else branch clears the
                // receive buffer, so requests that arrive in that window are discarded rather than
                // queued.
                if (!Device.ITsLoadPrjNow)
                {
                    // Сигнализируем передачу
                    if (Device.DevGPIO != null) Device.DevGPIO.Pin_GPIO_Set(Device.GPIO_exchange_pin);

                    // Only MODBUS and the ASCII protocol are handled. For any other
                    // OutCOM_Protocol value the switch does nothing and control goes straight to
                    // clearing the exchange pin.
                    switch (Device.OutCOM_Protocol)
                    {
                        // Modbus handling answers at most one frame per call, unlike the ASCII
                        // branch, which loops.
                        case ProtocolType.MODBUS:
                            // RECIEVE returns the raw bytes of a frame. A null result means there
                            // is nothing to process and the handler returns.
                            byte[] bRx = ((COM_port)sender).RECIEVE();
                            if (bRx == null) return;
                            // Frames of four bytes or fewer are dropped without a reply. The first
                            // byte must equal DevAddress, otherwise the frame is ignored silently.
                            if (bRx.Length > 4)
                            {
                                // Проверка адреса
                                if (bRx[0] != Device.DevAddress) return;
                                // Проверка контрольной суммы
                                fixed (byte* pRx = bRx)
                                {
                                    // The CRC is computed over every byte except the last two. The
                                    // array is pinned so that CRC16Table can read it through a
                                    // pointer.
                                    ushort crcTemp = ((COM_port)sender).CRC16Table((ushort)(bRx.Length - 2), pRx);
                                    // The received CRC is assembled low byte first. The byte at
                                    // Length-2 is the low half and the byte at Length-1 is the
                                    // high half, so a frame ending in 0x34 0x12 yields crcRx
                                    // 0x1234.
                                    ushort crcRx = bRx[bRx.Length - 1];
                                    crcRx = (ushort)(crcRx << 8);
                                    crcRx |= bRx[bRx.Length - 2];
                                    // Если контрольные суммы не равны выходим из обработки
                                    if (crcTemp != crcRx) return;
                                }
                                // ModbusAnswer builds the complete reply frame from the validated
                                // request, and it is sent back unchanged on the same port.
                                byte[] bTx = Device.ModbusAnswer(bRx);
                                ((COM_port)sender).TRANSMIT(bTx);
                            }
                            break;
                        // The ASCII branch keeps reading and answering requests in a loop. It ends
                        // when ReceiveExt returns an empty string or when one of the return paths
                        // below is taken. Most commands transmit their reply and then go on to the
                        // next request.
                        case ProtocolType.ZalvorioASCII:
                            // Inside this loop, break only leaves the inner command switch.
                            // Leaving the loop always happens through return.
                            while (true)
                            {
                                // The device address is passed to ReceiveExt. An empty string ends
                                // the processing of this call.
                                ReceivedData = ((COM_port)sender).ReceiveExt(Device.DevAddress);
                                // Returning here also leaves the handler before the exchange pin
                                // is cleared at the end of the method.
                                if (ReceivedData == "") return;
                                #region Эта вставка нужна для того чтобы завершить программу без ошибок
                                // While StopThreads has stopped the workers, every incoming
                                // request gets a fixed reply made of the own address and error
                                // code 5. With DevAddress 7 the reply is "!7;$5;".
                                if (RefreshDevTreeEnable)
                                {
                                    // The code 5 is appended as text, so the reply contains the
                                    // digit, not a raw byte.
                                    sTransmitData = "!" + Device.DevAddress.ToString() + ";$" + ((byte)5).ToString() + ";";
                                    ((COM_port)sender).Transmit(sTransmitData);
                                    return;
                                }
                                #endregion
                                // если запрос не верный выходим из цикла анализа
                                if (((COM_port)sender).ReqestAnalize(ReceivedData, ref InputAddr, ref InputCommand, ref DataBody1, ref DataBody2, ref DataBody3) == 0) return;
                                // Command 0 is answered before the InputAddr check that follows.
                                // It therefore gets a reply even when the parsed address is 0. The
                                // reply is "!", the own address, ";", the Type text and ";".
                                if (InputCommand == 0)
                                {
                                    ((COM_port)sender).Transmit("!" + Device.DevAddress.ToString() + ";" + Device.Type.ToString() + ";");
                                    return;
                                }
                                // если не верные начальные параметры выходим из цикла анализа
                                if (InputAddr == 0) return;

                                // если все параметры корректны анализиреум запрос
                                sTransmitData = "!" + Device.DevAddress.ToString() + ";";
                                // Every reply starts with "!", the own address and ";". Each case
                                // appends one field ending in ';'. Error replies take the form "$"
                                // plus a numeric code, and "$0;" marks success for the setter
                                // commands.
                                switch (InputCommand)
                                {
                                    // Read pen
                                    case 1:
                                        // Command 1 reads the pen given by DataBody1. With five
                                        // pens and DataBody1 "2", the reply contains
                                        // Pen[2].tValue. With "7" it carries error code 3. With
                                        // "abc", or a negative index that makes Pen[iData] throw,
                                        // the inner catch appends code 11.
                                        try
                                        {
                                            // Convert.ToInt32 throws for non-numeric or
                                            // overflowing text, and the catch below turns that
                                            // into code 11.
                                            iData = Convert.ToInt32(DataBody1);
                                            // Only the upper bound is checked here. A negative
                                            // index reaches the indexer and is handled by the
                                            // catch.
                                            if (iData < Device.Pen.Count) sTransmitData += ((PenClass)Device.Pen[iData]).tValue.ToString() + ";";
                                            else sTransmitData += "$" + ((byte)3).ToString() + ";";
                                        }
                                        catch
                                        {
                                            // Code 11 is the reply for any failure while parsing
                                            // or reading the pen.
                                            sTransmitData += "$" + ((byte)11).ToString() + ";";
                                        }
                                        break;
                                    // Send ID
                                    case 32:
                                        // Command 32 always answers with the constant field "1;".
                                        sTransmitData += "1;";
                                        break;
                                    // Set Address
                                    case 33:
                                        // Command 33 changes the device address. DataBody1 must
                                        // parse as a byte, or the reply carries code 11.
                                        try
                                        {
                                            // Convert.ToByte throws for text outside 0..255, so
                                            // for example "300" ends in code 11 rather than the
                                            // range error.
                                            InputAddr = Convert.ToByte(DataBody1);
                                        }
                                        catch
                                        {
                                            sTransmitData += "$" + ((byte)11).ToString() + ";";
                                            break;
                                        }

                                        // Only addresses 1 to 240 are accepted. 0 and 241 to 255
                                        // get code 6.
                                        if (InputAddr < 1 || InputAddr > 240)
                                            sTransmitData += "$" + ((byte)6).ToString() + ";";
                                        else
                                        {
                                            // The new address takes effect at once for later
                                            // requests. This reply still carries the old address,
                                            // because the reply prefix was built before the
                                            // change. With address 5 and body "17", the reply is
                                            // "!5;$0;", and the next request must use 17.
                                            Device.DevAddress = InputAddr;
                                            // After this case the reply is sent by the common
                                            // Transmit at the end of the loop.
                                            sTransmitData += "$0;";
                                        }
                                        break;
                                    // Set OutCOM_Baud
                                    case 34:
                                        try
                                        {
                                            // Command 34 takes a baud-rate index in DataBody1,
                                            // parsed as a byte, with code 11 on failure.
                                            InputAddr = Convert.ToByte(DataBody1);
                                        }
                                        catch
                                        {
                                            sTransmitData += "$" + ((byte)11).ToString() + ";";
                                            break;
                                        }

                                        // Indexes 10 and above are rejected with code 6. Only 0 to
                                        // 9 are passed on to Set_OutCOM_BaudRate.
                                        if (InputAddr >= 10)
                                            sTransmitData += "$" + ((byte)6).ToString() + ";";
                                        else
                                        {
                                            // The success reply is sent here instead of by the
                                            // common Transmit, because the handler returns before
                                            // reaching it.
                                            sTransmitData += "$0;";
                                            // The port object is locked while the confirmation is
                                            // written, so the transmit is not interleaved with
                                            // other code that locks the same port.
                                            lock (((COM_port)sender))
                                            {
                                                ((COM_port)sender).Transmit(sTransmitData);
                                            }

                                            // The pause leaves 500 ms for the confirmation to go
                                            // out before Set_OutCOM_BaudRate changes the port
                                            // speed.
                                            System.Threading.Thread.Sleep(500);
                                            // After the rate change the handler returns. No
                                            // further requests are read in this call, and the
                                            // break after this block is reached only on the
                                            // range-error path.
                                            Device.Set_OutCOM_BaudRate(InputAddr); //не изменять строку бо внизу выход!!!!
                                            return;
                                        }
                                        break;
                                    // Read parameter
                                    case 37:
                                        // ComReadPar returns the reply field for a parameter read,
                                        // and that text is appended unchanged.
                                        sTransmitData += Device.ComReadPar(DataBody1);
                                        break;
                                    // Write parameter
                                    case 38:
                                        // ComWritePar receives the parameter identifier and the
                                        // new value, and its result text is appended unchanged.
                                        sTransmitData += Device.ComWritePar(DataBody1, DataBody2);
                                        break;
                                    default:
                                        // Any command number not listed above gets error code 1.
                                        sTransmitData += "$" + ((byte)1).ToString() + ";";
                                        break;
                                }
                                ((COM_port)sender).Transmit(sTransmitData);
                            }
                    }
                    // Сбрасываем сигнал о передаче
                    if (Device.DevGPIO != null) Device.DevGPIO.Pin_GPIO_Clr(Device.GPIO_exchange_pin);
                }
                else
                {
                    ((COM_port)sender).ClrRxBuffer();
                }
            }
            catch (Exception E)
            {
                // The report is raised with a null sender and code 0, the same way as the other
                // errors in this class.
                string s = "Ошибка разбора запроса внешнего СОМ-порта: "+E.Message;
                Constants_Enums.SetErrorEvent(null, new ErrorEventArgs(s, 0)); //Запоминаем ошибку и выводим сообщение
            }
        }
        /// <summary>
        /// Старт потока поиска перьев и устройств
        /// </summary>
        public static void StartFindThread()
        {
            // Only one search runs at a time. The handle is cleared in the finally block of
            // FindPeriferalsThread.Work, so a new search can start once the previous one has ended
            // in any way.
            if (FindPeriferals_interface == null)
            {
                // The search itself stops and restarts the workers, so calling StartThreads around
                // it is not needed.
                FindPeriferals_interface = new System.Threading.Thread(new ThreadStart(FindPeriferalsThread.Work));
                FindPeriferals_interface.Start();
            }
        }
        /// <summary>
        /// Старт потоков обращения с ВВ
        /// </summary>
        public static void StartThreads()
        {
            // Clearing the flag first makes the ASCII handler answer requests normally again.
            RefreshDevTreeEnable = false;

            // Поток опроса устройств ВВ и вычисления объектов
            if (General_interface == null && Device.COM != null)
            {
                // The polling thread is created only when the internal port Device.COM exists. The
                // else branch reports an error whenever this combined check fails.
                General_interface = new System.Threading.Thread(new ThreadStart(General_thread.Work));
                // Port is assigned before the thread starts, because Work and the helper methods
                // WriteParameters, ReadParameters, DirectExchange and ReadParcel all exchange
                // through this static field.
                General_thread.Port = Device.COM;
                // The polling thread runs with AboveNormal priority, above the other workers,
                // which keep the default priority.
                General_interface.Priority = ThreadPriority.AboveNormal;

                General_interface.Start();
            }
            else Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Поток опроса устройств в/в не запущен. Порт недоступен.", 0));

            // Поток эмуляции данных
            if (PenEmul_interface == null)
            {
                // The emulation thread is started when its handle is null. Its loop sets tRunning
                // back to true on entry, so an earlier stop request does not end it.
                PenEmul_interface = new System.Threading.Thread(new ThreadStart(PenEmulThread.Work));
                PenEmul_interface.Start();
            }

            // Поток архивации данных
            if (Arhivation_interface == null)
            {
                // The archive thread is started the same way, with the same reset of tRunning on
                // entry.
                Arhivation_interface = new System.Threading.Thread(new ThreadStart(ArhivationThread.Work));
                Arhivation_interface.Start();
            }

            // Поток контроля потоков
            if (ThreadControl_interface == null)
            {
                // The supervisor gets its own Device reference before the timer is created,
                // because its callback dereferences that field on the first tick.
                ThreadControlThread.Device = Device;
                // The first supervision runs 10 s after start and then every 100 s. A worker must
                // therefore pass through its loop at least once per 100 s, or the supervisor
                // treats it as hung.
                ThreadControl_interface = new System.Threading.Timer(new TimerCallback(ThreadControlThread.Work), null, 10000, 100000);
            }

            // The TCP listener is started after all workers. StopThreads stops it before waiting
            // for the workers to end.
            Device.NetAdapter.StartNewTcpListener();
        }
        /// <summary>
        /// Стоп потоков обращения с ВВ
        /// </summary>
        public static bool StopThreads()
        {
            // Пробуем закрыть поток контроля потоков
            if (ThreadControl_interface != null)
            {
                // The supervisor timer is disposed first. Its callback recreates the archive and
                // emulation threads whenever their handles are null, which would undo the stop
                // while the threads are exiting.
                ThreadControl_interface.Dispose();
                ThreadControl_interface = null;
            }

            // From here on, the ASCII handler answers every request with code 5 until StartThreads
            // clears the flag.
            RefreshDevTreeEnable = true;

            // Выставляем команду закрытия потоков
            General_thread.tRunning = false;
            PenEmulThread.tRunning = false;
            ArhivationThread.tRunning = false;

            // Пробуем закрыть сервер TCP
            if (!Device.NetAdapter.StopTcpListener()) return false;

            // По таймауту ждём закрытия потоков
            int iCounter = 0;
            // A failure to stop the TCP listener has already returned false before this wait, even
            // though the workers were asked to stop and will still exit. Each thread then gets up
            // to 600 polls of 100 ms, about 60 s, checked one after another. The whole wait can
            // therefore take about three minutes, and the first timeout returns false without
            // checking the later threads.
            while (General_interface != null)
            {
                Thread.Sleep(100);
                iCounter++;
                if (iCounter > 600) return false;
            }
            iCounter = 0;
            while (PenEmul_interface != null)
            {
                Thread.Sleep(100);
                iCounter++;
                if (iCounter > 600) return false;
            }
            iCounter = 0;
            while (Arhivation_interface != null)
            {
                Thread.Sleep(100);
                iCounter++;
                if (iCounter > 600) return false;
            }
            // true means the TCP listener stopped and all three handles reached null.
            return true;
        }
        /// <summary>
        /// Sends the same stop signals as StopThreads but does not stop the TCP listener and does
        /// not wait. The handles can stay non-null for a while, so StartThreads called right after
        /// may see them set and skip creating new threads.
        /// </summary>
        public static void StopThreads_fast()
        {
            // Пробуем закрыть поток контроля потоков
            if (ThreadControl_interface != null)
            {
                ThreadControl_interface.Dispose();
                ThreadControl_interface = null;
            }

            RefreshDevTreeEnable = true;

            // Выставляем команду закрытия потоков
            General_thread.tRunning = false;
            PenEmulThread.tRunning = false;
            ArhivationThread.tRunning = false;
        }
      
        /// <summary>
        /// Disposes only the supervisor timer and stops the TCP listener. The worker threads keep
        /// running and RefreshDevTreeEnable is left unchanged.
        /// </summary>
        public static void TESTStopThreads_fast()
        {
            // Пробуем закрыть поток контроля потоков
            if (ThreadControl_interface != null)
            {
                ThreadControl_interface.Dispose();
                ThreadControl_interface = null;
            }

            Device.NetAdapter.StopTcpListener();
        }

        /// <summary>
        /// Asks only the emulation and archive threads to stop. The polling thread, the supervisor
        /// timer and the TCP listener are not touched.
        /// </summary>
        public static void TEST2StopThreads_fast()
        {
            PenEmulThread.tRunning = false;
            ArhivationThread.tRunning = false;
        }

       
       
        /// <summary>
        /// Старт поточка сторожевого таймера
        /// </summary>
        public static void StartWatchDog()
        {
            // The device watchdog is armed with SetTimer and refreshed with PinTimer before the
            // callback timer is created. The first ProceedWatchDog call happens immediately
            // because the due time is 0.
            WatchDogThread.Device = Device;
            WatchDogThread.Device.WatchDog.SetTimer();
            WatchDogThread.Device.WatchDog.PinTimer();

            // After the first call, WatchDogThread.Work runs every 240 s on a thread-pool thread.
            WatchDog_interface = new System.Threading.Timer(new TimerCallback(WatchDogThread.Work), null, 0, 240000);
        }
        /// <summary>
        /// Останов поточка сторожевого таймера
        /// </summary>
        public static void StopWatchDog()
        {
            // Nothing is done when the watchdog timer is not running. StopTimer is called on the
            // device watchdog before the callback timer is disposed.
            if (WatchDog_interface != null)
            {
                WatchDogThread.Device = Device;
                WatchDogThread.Device.WatchDog.StopTimer();

                // Disposing the timer prevents further callbacks. Setting the handle to null lets
                // StartWatchDog create a fresh timer later.
                WatchDog_interface.Dispose();
                WatchDog_interface = null;
            }
        }

        #endregion

        /// <summary>
        /// Поток перебора устройств на СОМ-портах
        /// </summary>
        public class FindPeriferalsThread
        {
            /// <summary>
            /// Stops the workers, searches for devices and starts the workers again. If the stop
            /// times out, the search does not run and the workers stay stopped. An exception is
            /// reported and the workers are started again.
            /// </summary>
            public static void Work()
            { 
                // Any exception from the steps below is caught, reported and followed by
                // StartThreads.
                try
                {
                    // A local copy of the shared Device is used for the whole search.
                    DeviceVariables Device = Threads.Device;

                    // The search state, the stop request and the message flag are reset before the
                    // search begins.
                    Device.FindState = 0;
                    Device.StopFind = false;
                    Device.ShowMessageFlag = 0;

                    // Пробуем закрыть потоки
                    if (!StopThreads())
                    {
                        // Зукрылись по таймауту сигнализируем об ошибке и выходим с выдачей сообщения оператору
                        Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Поиск устройств. Невозможно закрыть поток(ки).", 0));
                        // The finally block still runs on this return and clears the handle, so a
                        // later search can be started even though the workers stay stopped.
                        return;
                    }

                    // FindDevices runs while the workers are stopped and the ASCII handler is
                    // giving busy replies.
                    Device.FindDevices();

                    // Запускаем потоки опроса перьев и периферии
                    StartThreads();
                }
                catch (Exception exc)
                {
                    // StartThreads is also called after an exception, and any handle still set at
                    // that point makes it skip that thread.
                    Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Поиск устройств. Ошибка: " + exc.Message, 0));
                    StartThreads();
                }
                finally
                {
                    // The handle is cleared on every exit path, which is what allows
                    // StartFindThread to launch the next search.
                    FindPeriferals_interface = null;
                }
            }
        }
        /// <summary>
        /// Поток работы сторожевого таймера
        /// </summary>
        public class WatchDogThread
        {
            /// <summary>
            /// Assigned by StartWatchDog and StopWatchDog before the watchdog is used. Work
            /// dereferences it on every tick.
            /// </summary>
            public static DeviceVariables Device;

            /// <summary>
            /// Timer callback that hands each tick to the device watchdog. The state argument is
            /// not used.
            /// </summary>
            public static void Work(Object state)
            {
                // Runs on a thread-pool thread every 240 s, starting immediately.
                Device.WatchDog.ProceedWatchDog();
            }
        }

        /// <summary>
        /// Поток мониторинга работоспособности остальных
        /// </summary>
        public class ThreadControlThread
        {
            /// <summary>
            /// Assigned by StartThreads before the supervisor timer is created.
            /// </summary>
            public static DeviceVariables Device;

            /// <summary>
            /// Each run first refreshes the device watchdog and does nothing more while the
            /// watchdog is inactive. It then checks the internal port's error count and, for each
            /// of the three workers in turn, either checks liveness or restarts a missing thread.
            /// </summary>
            public static void Work(Object state)
            {
                // Сброс параметров сторожевого таймера
                Device.WatchDog.PinTimer();
                // PinTimer runs on every tick, so the device watchdog is refreshed every 100 s
                // even when the checks below are skipped.
                if (!Device.WatchDog.Active) return;
                //Проверка порта
                if(Device.COM != null)
                if (Device.COM.CryticalErrorCount > 20)
                {
                    // More than 20 critical errors on the internal port lead to a device restart.
                    // The method does not return after the restart call and goes on to check the
                    // threads.
                    Constants_Enums.SetErrorEvent(null, new ErrorEventArgs(">>>Внутренний СОМ-порт. Много критических ошибок. Перезагрузка через 5 сек.", 0));
                    Device.WatchDog.RestartDevice();
                }
                // Перезапуск General_thread
                if (Threads.General_interface != null)
                {
                    // This is the liveness handshake. The worker sets ItsAlive to true on every
                    // pass, and the supervisor clears it here. If it is still false on the next
                    // tick, 100 s later, the worker made no progress in that time: an error is
                    // reported and RestartDevice follows after a 5 s sleep.
                    if (Threads.General_thread.ItsAlive) Threads.General_thread.ItsAlive = false;
                    else
                    {
                        Constants_Enums.SetErrorEvent(null, new ErrorEventArgs(">>>Поток опроса устройств в/в и вычисления объектов завис. Перезагрузка через 10 сек.", 0));
                        // The sleep delays RestartDevice by 5 s after the error is raised.
                        Thread.Sleep(5000);
                        Device.WatchDog.RestartDevice();
                    }
                }
                else
                {
                    // A null handle means the polling thread has ended. It is recreated with the
                    // same port assignment and priority that StartThreads uses, provided the
                    // internal port exists.
                    if (General_interface == null && Device.COM != null)
                    {
                        General_interface = new System.Threading.Thread(new ThreadStart(General_thread.Work));
                        General_thread.Port = Device.COM;
                        General_interface.Priority = ThreadPriority.AboveNormal;

                        General_interface.Start();
                    }
                    else Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Поток опроса устройств в/в повторно не запущен. Порт недоступен.", 0));
                }

                // Active is checked again before each further section. If it has become false in
                // the meantime, the remaining checks are skipped.
                if (!Device.WatchDog.Active) return;

                // Перезапуск ArhivationThread
                if (Threads.Arhivation_interface != null)
                {
                    // The archive thread gets the same handshake as the polling thread: a flag
                    // that is still false one tick later leads to a report and a restart.
                    if (Threads.ArhivationThread.ItsAlive) Threads.ArhivationThread.ItsAlive = false;
                    else
                    {
                        Constants_Enums.SetErrorEvent(null, new ErrorEventArgs(">>>Поток архивации данных завис. Перезагрузка через 10 сек.", 0));
                        Thread.Sleep(5000);
                        Device.WatchDog.RestartDevice();
                    }
                }
                else
                {
                    // An ended archive thread is recreated here without further conditions.
                    // StopThreads therefore disposes this timer before it stops the workers.
                    Arhivation_interface = new System.Threading.Thread(new ThreadStart(ArhivationThread.Work));
                    Arhivation_interface.Start();
               }

                // Skips the emulation check if the watchdog has become inactive during the checks
                // above.
                if (!Device.WatchDog.Active) return;

                // Перезапуск PenEmulThread
                if (Threads.PenEmul_interface != null)
                {
                    // The emulation thread gets the same handshake.
                    if (Threads.PenEmulThread.ItsAlive) Threads.PenEmulThread.ItsAlive = false;
                    else
                    {
                        Constants_Enums.SetErrorEvent(null, new ErrorEventArgs(">>>Поток эмуляции данных завис. Перезагрузка через 10 сек.", 0));
                        Thread.Sleep(5000);
                        Device.WatchDog.RestartDevice();
                    }
                }
                else
                {
                    // An ended emulation thread is recreated unconditionally.
                    PenEmul_interface = new System.Threading.Thread(new ThreadStart(PenEmulThread.Work));
                    PenEmul_interface.Start();
                }
            }
        }

        /// <summary>
        /// Поток эмуляции данных
        /// </summary>
        public class PenEmulThread
        {
            /// <summary>
            /// tRunning is cleared by the stop methods and set again at the start of Work. ItsAlive
            /// is raised after every section of a pass and cleared by ThreadControlThread.
            /// </summary>
            public static bool
                tRunning = true,
                ItsAlive = true;
            /// <summary>
            /// One pass takes SpeedPeriod ms of sleep plus its work. The counters below divide
            /// passes into slower cycles. With the default 50 ms: port reopen about every 5 s,
            /// setpoint step every TestUstSpeed passes (6 passes is about 300 ms), channel
            /// emulation about every 500 ms, archive flags about every 300 ms, screen saver about
            /// every 550 ms and reports about every 200 ms.
            /// </summary>
            public static int
                SpeedPeriod = 50,
                TestUstSpeed = 6;           // проходов между шагами теста уставок (1..6, клавиши Вверх/Вниз)

            /// <summary>
            /// Each pass runs in order: external port reopen, setpoint emulation, channel
            /// emulation, archive flags, screen-saver check, report calculation and project saving.
            /// Any exception is swallowed by the empty catch, and the loop continues with the next
            /// pass.
            /// </summary>
            public static void Work()
            {
                // A local copy of the shared Device is read once when the thread starts.
                DeviceVariables Device = Threads.Device;

                PenClass
                    edPen = null;
                PenClass.UstClass
                    edUst = null;
                ProtocolType protTemp = ProtocolType.ZalvorioASCII;
                double temp = 0;
                int iPen = 0, iUst = 0, iChan = 0, iArh = 0, iClr = 0, iDisplay_Delay = 0, iReport = 0;
                int testUstCount = 0;
                bool saveNow = false;
                TimeSpan SaveRTime = new TimeSpan(0, 0, 0);

                // tRunning is set on entry, so a stop request made before this point is
                // overwritten. A stop therefore only takes effect after the thread is running.
                tRunning = true;
                ItsAlive = true;
                while (tRunning)
                {
                    // ItsAlive is raised right after the sleep and again between sections. A
                    // single slow section can delay the flag, but it cannot leave it false for a
                    // whole supervisor period unless that section stalls.
                    Thread.Sleep(SpeedPeriod);
                    ItsAlive = true;

                    // Эмуляция приёмо-передающего порта
                    try
                    {
                        #region Сброс очереди команд приёмопередатчика

                        // Every 100 passes the external port is reopened with the protocol read at
                        // that moment, so a changed OutCOM_Protocol takes effect here.
                        iClr++;
                        if (iClr >= 100)
                        {
                            iClr = 0;
                            protTemp = Device.OutCOM_Protocol;
                            // A failed reopen is reported and the screen is left alone. A
                            // successful reopen re-applies the screen state chosen by
                            // ScreenSaverState.
                            if (!Device.oCOM.ReLoadPort(protTemp))
                            {
                                Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Ошибка переоткрытия внешнего порта. ", 0));
                            }
                            else
                            {
                                if (Device.ScreenSaverState)
                                    Device.FireScreen();
                                else
                                    Device.OffScreen();
                            }
                        } 

                        #endregion

                        // ItsAlive is refreshed after each section so that a slow earlier section
                        // does not leave it stale.
                        ItsAlive = true;

                        #region Задание уставок

                        // Setpoint emulation moves the selected pen's cValue back and forth around
                        // the selected setpoint, one step every TestUstSpeed passes.
                        testUstCount++;
                        if (testUstCount >= TestUstSpeed)
                        {
                            testUstCount = 0;
                            // The indexes are read outside the lock. The condition inside the lock
                            // checks the emulation flag again, together with both indexes against
                            // the selected screen.
                            if (Device.PenUstValEmul)
                            {
                                iPen = Device.PenEmulIndex;
                                iUst = Device.UstEmulIndex;
                                // Holding Screen.SyncRoot keeps the selected screen's pen list
                                // stable while it is indexed.
                                lock (Device.Screen.SyncRoot)
                                {
                                    if (Device.PenUstValEmul && iPen >= 0
                                        && Device.SelectedScreen().Pen.Count > iPen
                                        && iUst >= 0
                                        && iUst < ((PenClass)Device.SelectedScreen().Pen[iPen]).Ust.Count)
                                    {
                                        // The pen itself is also locked while its emulation fields
                                        // change.
                                        edPen = (PenClass)Device.SelectedScreen().Pen[iPen];
                                        lock (edPen)
                                        {
                                            edUst = (PenClass.UstClass)edPen.Ust[iUst];
                                            // A Delta of 0 defaults to one sixteenth of the pen
                                            // range. MinVal 0 and MaxVal 160 give a Delta of 10.
                                            if (edPen.Delta == 0)
                                            {
                                                edPen.Delta = (edPen.MaxVal - edPen.MinVal) / 16;
                                            }
                                            // A cValue of exactly -10000 is replaced by the
                                            // setpoint value, so the oscillation starts at the
                                            // setpoint.
                                            if (edPen.cValue == -10000)
                                            {
                                                edPen.cValue = edUst.Value;
                                            }

                                            // The value moves by dVal per step and turns at
                                            // setpoint ± Delta. With setpoint 50, Delta 10 and
                                            // dVal 2 it runs 52, 54 … 60, turns down to 40, then
                                            // turns up again. cError is reset on every step.
                                            if (edPen.Direction)
                                            {
                                                edPen.cValue += edPen.dVal;
                                                if (edPen.cValue >= edUst.Value + edPen.Delta)
                                                {
                                                    edPen.Direction = false;
                                                }
                                                edPen.cError = 0;
                                            }
                                            else
                                            {
                                                // The downward half of the swing mirrors the upward
                                                // half. The turn happens once cValue reaches
                                                // setpoint − Delta or goes below it.
                                                edPen.cValue -= edPen.dVal;
                                                if (edPen.cValue <= edUst.Value - edPen.Delta)
                                                {
                                                    edPen.Direction = true;
                                                }
                                                edPen.cError = 0;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        ItsAlive = true;

                        #region Задание параметров каналов
                        // Every 10 passes, when channel emulation is on, each non-relay channel is
                        // swept between its range limits under the peripheral and channel locks.
                        iChan++;
                        if (iChan >= 10)
                        {
                            iChan = 0;
                            if (Device.ChanValEmul && Device.Periferals.Count > 0)
                            {
                                lock (Device.Periferals.SyncRoot)
                                {
                                    foreach (PeriferalsClass ps in Device.Periferals)
                                    {
                                        lock (ps.Channal.SyncRoot)
                                        {
                                            foreach (PeriferalsClass.Channal_class cn in ps.Channal)
                                            {
                                                // Relay channels are never emulated here.
                                                if (cn.Type != ChanType_Relay)
                                                {
                                                    // The value is first clamped into DiapMin..DiapMax,
                                                    // so a value that overshot on the previous step
                                                    // starts from the limit.
                                                    if (cn.Value > cn.DiapMax) cn.Value = cn.DiapMax;
                                                    if (cn.Value < cn.DiapMin) cn.Value = cn.DiapMin;
                                                    // The step divides the range by the channel Number
                                                    // times 10 for analog channels and times 5 for the
                                                    // others. A range of 0..100 with Number 2 gives 5
                                                    // for analog and 10 otherwise.
                                                    if (cn.Type == ChanType_Analog)
                                                    {
                                                        temp = ((double)(cn.DiapMax - cn.DiapMin)) / (cn.Number * 10);
                                                    }
                                                    else
                                                    {
                                                        temp = ((double)(cn.DiapMax - cn.DiapMin)) / (cn.Number * 5);
                                                    }
                                                    // State and LineState are set to 0 after each step,
                                                    // so emulated channels always look healthy.
                                                    if (cn.Direction) cn.Value = cn.Value + temp;
                                                    else cn.Value = cn.Value - temp;
                                                    cn.State = 0;
                                                    cn.LineState = 0;
                                                    // Analog channels turn at DiapMax and DiapMin. For
                                                    // other types the downward turn is checked against
                                                    // -DiapMax instead of DiapMin.
                                                    if (cn.Type == ChanType_Analog)
                                                    {
                                                        if (cn.Direction) { if (cn.Value > cn.DiapMax) cn.Direction = false; }
                                                        else { if (cn.Value < cn.DiapMin) cn.Direction = true; }
                                                    }
                                                    else
                                                    {
                                                        if (cn.Direction) { if (cn.Value > cn.DiapMax) cn.Direction = false; }
                                                        else { if (cn.Value < -cn.DiapMax) cn.Direction = true; }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        ItsAlive = true;

                        #region Признак необходимости сохранять данные в архив
                        // Every 6 passes the flags that ArhivationThread reads are recomputed:
                        // RegOnLine for normal saving, and RegOnLineF with AlarmFastSave for fast
                        // saving.
                        iArh++;
                        if (iArh >= 6)
                        {
                            iArh = 0;
                            saveNow = false;
                            // Constant saving wins over every other mode. Whenever saving is
                            // triggered by anything other than the button, NeedToButtonSave is
                            // cleared.
                            if (Device.DataConstSave == 1) { saveNow = true; Device.NeedToButtonSave = false; }
                            else
                            {
                                // Alarm saving applies while ALARM is set. When it triggers, the
                                // time window is not evaluated.
                                if (Device.DataAlarmSave == 1 && Device.ALARM) { saveNow = true; Device.NeedToButtonSave = false; }
                                // The time window is taken from the time of day of Now_Time.
                                if (Device.DataTimeSave == 1 && !saveNow)
                                {
                                    SaveRTime = Device.Now_Time.TimeOfDay;
                                    // When onTime ≤ offTime the window is onTime..offTime
                                    // inclusive. Otherwise it wraps past midnight: with 22:00 and
                                    // 06:00, both 23:00 and 05:00 count as inside, and 12:00 does
                                    // not.
                                    if (Device.onTime.CompareTo(Device.offTime) <= 0)
                                    {
                                        if (SaveRTime.CompareTo(Device.onTime) >= 0 && SaveRTime.CompareTo(Device.offTime) <= 0) { saveNow = true; Device.NeedToButtonSave = false; }
                                    }
                                    else
                                    {
                                        if (SaveRTime.CompareTo(Device.onTime) >= 0 || SaveRTime.CompareTo(Device.offTime) <= 0) { saveNow = true; Device.NeedToButtonSave = false; }
                                    }
                                }
                                // Button saving only applies while NeedToButtonSave is still set,
                                // so any other trigger earlier in this block ends it.
                                if (Device.DataButtonSave == 1 && Device.NeedToButtonSave) saveNow = true;
                            }
                            // RegOnLine is written once per cycle with the combined result.
                            Device.RegOnLine = saveNow;

                            //режим быстрой записи
                            saveNow = false;
                            // Fast saving is driven by ALARMfast when alarm fast saving is on.
                            // AlarmFastSave records whether the alarm was the trigger, and
                            // ArhivationThread passes 2 instead of 1 in that case.
                            if (Device.DataAlarmSaveF == 1)
                            {
                                if (Device.ALARMfast)
                                {
                                    saveNow = true;
                                    Device.AlarmFastSave = true;
                                }
                                else
                                {
                                    Device.AlarmFastSave = false;
                                }
                            }
                            else
                            {
                                Device.AlarmFastSave = false;
                            }

                            // The fast-save time window uses the same inclusive and
                            // midnight-wrapping rule with onTimeF and offTimeF. It is only
                            // evaluated when the alarm has not already triggered.
                            if (Device.DataTimeSaveF == 1 && !saveNow)
                            {
                                SaveRTime = Device.Now_Time.TimeOfDay;
                                if (Device.onTimeF.CompareTo(Device.offTimeF) <= 0)
                                {
                                    if (SaveRTime.CompareTo(Device.onTimeF) >= 0 && SaveRTime.CompareTo(Device.offTimeF) <= 0) { saveNow = true; }
                                }
                                else
                                {
                                    if (SaveRTime.CompareTo(Device.onTimeF) >= 0 || SaveRTime.CompareTo(Device.offTimeF) <= 0) { saveNow = true; }
                                }
                            }
                            // RegOnLineF is the combined fast-save result for this cycle.
                            Device.RegOnLineF = saveNow;

                        }
                        #endregion

                        ItsAlive = true;

                        #region Проверка блокировок экрана
                        // The screen saver is refreshed when the counter exceeds 10, so once every
                        // 11 passes.
                        iDisplay_Delay++;
                        if (iDisplay_Delay > 10)
                        {
                            iDisplay_Delay = 0;
                            Device.ScreenSaverRefresh();
                        }
                        #endregion

                        ItsAlive = true;

                        #region Вычисления Отчётов

                        // Every 4 passes all reports are recalculated under the report list lock.
                        // A stop request ends the loop early, and report errors are reported here
                        // instead of being swallowed by the outer catch.
                        iReport++;
                        if (iReport >= 4)
                        {
                            iReport = 0;
                            try
                            {
                                lock ((Device.Report).SyncRoot)
                                {
                                    foreach (ReportClass rpt in Device.Report)
                                    {
                                        if (!tRunning) break;

                                        rpt.RefreshReport();   
                                    }
                                }
                            }
                            catch(Exception REx)
                            {
                                Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Критическая ошибка при вычислении Отчётов: " + REx.Message, 0));
                            }
                        }
                        #endregion

                        ItsAlive = true;

                        //Если нужно сохранять на диск - сохраняем
                        if (Device.NeedToSaveParameters)
                        {
                            // The project is saved under its current name, and that name is
                            // stored. The flag is cleared only after both calls return. If either
                            // throws, the outer catch swallows the exception and the flag stays
                            // set, so the save is tried again on the next pass.
                            Device.SaveProject(Device.PrjName, true, true);
                            Device.SaveCurrProjName();
                            Device.NeedToSaveParameters = false;
                        }
                    }
                    catch { }
                }
                // Clearing the handle on exit is what StopThreads waits for and what lets the
                // start methods and the supervisor create a new thread.
                Threads.PenEmul_interface = null;
            }
        }
        /// <summary>
        /// Поток архивации данных
        /// </summary>
        public class ArhivationThread
        {
            /// <summary>
            /// Same stop and liveness protocol as PenEmulThread: the stop methods clear tRunning,
            /// Work sets it again on entry, and ThreadControlThread clears ItsAlive.
            /// </summary>
            public static bool
                tRunning = true,
                ItsAlive = true;
            /// <summary>
            /// One pass every 500 ms plus the time the writes take.
            /// </summary>
            public static int 
                SpeedPeriod = 500;

            /// <summary>
            /// Each pass writes due pen blocks, pending setpoint, trend, event and relay data to
            /// Device.DataBase, saves reports every 20th pass and refreshes storage information
            /// every 600th pass. None of this runs while memory is exhausted or an archive network
            /// copy is active.
            /// </summary>
            public static void Work()
            {
                // A local copy of the shared Device is read once when the thread starts.
                DeviceVariables Device = Threads.Device;

                DateTime
                    CurTime;
                TimeSpan
                    saveSpan = TimeSpan.FromSeconds(0);
                // iDB_Info_Refresh starts at 1000, so the storage size is queried on the first
                // archiving pass and then every 600 passes, which is about 5 minutes at 500 ms.
                int
                    Counter = 0,
                    iDB_Info_Refresh = 1000;
                byte 
                    NeedToFastSave = 0;

                // tRunning is set on entry, the same way as in the other workers.
                tRunning = true;
                ItsAlive = true;
                while (tRunning)
                {
                    Thread.Sleep(SpeedPeriod);
                    ItsAlive = true;

                    // While EndOfMemory is set or ArhiveNETCopyEnable is positive, a pass only
                    // sleeps and raises ItsAlive, and all counters stay still.
                    if (!Device.EndOfMemory && Device.ArhiveNETCopyEnable <= 0)
                    {
                        // One timestamp is taken per pass and used for all pens. The day split is
                        // checked before any block is written.
                        CurTime = Device.Now_Time;
                        Device.DataBase.CheckForDayDivide(CurTime);

                        // Архив перьев и уставок --------------------------------
                        try
                        {
                            // Pen archiving locks SyncDelPenArhObj, not Pen.SyncRoot, so it is
                            // serialised with whatever code takes that object when deleting pens
                            // or archives.
                            lock (Device.SyncDelPenArhObj)
                            {
                                foreach (PenClass pn in Device.Pen)
                                {
                                    if (!tRunning) break;
                                    ItsAlive = true;

                                    #region Архив данных перьев
                                    // The absolute difference is used, so a clock moved backwards
                                    // still counts as elapsed time. With LastSaveTime 10:00:30 and
                                    // a current time of 10:00:00 the span is 30 s, and with a
                                    // BlockLength of 10 the block is written.
                                    saveSpan = CurTime.Subtract(pn.LastSaveTime);
                                    if (saveSpan.TotalMilliseconds < 0) saveSpan = saveSpan.Negate();
                                    if (saveSpan.TotalSeconds >= Device.BlockLength)
                                    {
                                        // Write failures are reported through SendError, and the
                                        // loop goes on with the next step.
                                        if (!Device.DataBase.AddBlock(pn))
                                        {
                                            Device.SendError("AddBlock [" + pn.Name + "] Ошибка записи в архив. " + Device.DataBase.LastErrorMsg);
                                        }
                                        // The fast-save mode sent with each block is 2 when the
                                        // alarm triggered fast saving, 1 when the time window did,
                                        // and 0 when fast saving is off. AddBlockF is called for
                                        // every due block, whatever the mode.
                                        if (Device.RegOnLineF)
                                        {
                                            if (Device.AlarmFastSave)
                                            {
                                                NeedToFastSave = 2;
                                            }
                                            else
                                            {
                                                NeedToFastSave = 1;
                                            }
                                        }
                                        else
                                        {
                                            NeedToFastSave = 0;
                                        }
                                        if (!Device.DataBase.AddBlockF(pn, NeedToFastSave))
                                        {
                                            Device.SendError("AddBlockF [" + pn.Name + "] Ошибка записи быстр. дан. в архив. " + Device.DataBase.LastErrorMsg);
                                        }
                                        // LastSaveTime advances even when a write failed, so a
                                        // failed block is not retried until the next BlockLength
                                        // has passed.
                                        pn.LastSaveTime = CurTime;
                                    }
                                    #endregion

                                    #region Архив уставок данных перьев
                                    // Setpoints are written only when they hold pending data in
                                    // arDB, under the setpoint list lock.
                                    lock (pn.Ust.SyncRoot)
                                    {
                                        foreach (PenClass.UstClass us in pn.Ust)
                                        {
                                            if (us.arDB.Count > 0)
                                            {
                                                if (!tRunning) break;
                                                if (!Device.DataBase.AddBlock(us))
                                                {
                                                    Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("AddBlock [" + pn.Name + "." + us.Name + "] Ошибка сохранения данных уставки в архив." + Device.DataBase.LastErrorMsg, 0));
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                    // A stop request between the setpoint and trend stages ends
                                    // the pen loop.
                                    if (!tRunning) break;
                                    #region Архив данных трендов перьев
                                    // Trends follow the same rule as setpoints: a block is written
                                    // only when arDB holds data.
                                    lock (pn.Trend.SyncRoot)
                                    {
                                        foreach (PenClass.TrendClass tr in pn.Trend)
                                        {
                                            if (tr.arDB.Count > 0)
                                            {
                                                if (!tRunning) break;
                                                if (!Device.DataBase.AddBlock(tr))
                                                {
                                                    Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("AddBlock [" + pn.Name + "." + tr.Name + "] Ошибка сохранения данных тренда в архив." + Device.DataBase.LastErrorMsg, 0));
                                                }
                                            }
                                        }
                                    }
                                    #endregion

                                }
                            }
                        }
                        catch (Exception AEx)
                        {
                            Constants_Enums.SetErrorEvent(Device, new ErrorEventArgs("Критическая ошибка при сохранении в архив Перьев и Уставок: " + AEx.Message, 0));
                        }
                        //--------------------------------------------------------
                        //Архив журнала событий
                        try
                        {
                            // Events with pending data are written under the event list lock.
                            // Errors in this stage are reported separately, so they do not stop
                            // the report and relay stages.
                            lock (Device.Event.SyncRoot)
                            {
                                foreach (EventClass ev in Device.Event)
                                {
                                    if (!tRunning) break;
                                    ItsAlive = true;

                                    if (ev.arDB.Count > 0)
                                    {
                                        if (!Device.DataBase.AddBlock(ev))
                                        {
                                            Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("AddBlock [" + ev.Name + "] Ошибка сохранения данных события в архив." + Device.DataBase.LastErrorMsg, 0));
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception AEx)
                        {
                            Constants_Enums.SetErrorEvent(Device, new ErrorEventArgs("Критическая ошибка при сохранении в архив Событий: " + AEx.Message, 0));
                        }
                        //--------------------------------------------------------

                        //Архив отчëтов
                        try
                        {
                            // Reports are saved every 20 archiving passes, about every 10 s plus
                            // write time, with SaveReport(false).
                            Counter++;
                            if (Counter >= 20)
                            {
                                Counter = 0;
                                lock (Device.Report.SyncRoot)
                                {
                                    foreach (ReportClass rp in Device.Report)
                                    {
                                        if (!tRunning) break;
                                        ItsAlive = true;

                                        // A failed report save is reported, and the loop continues
                                        // with the next report.
                                        if (!rp.SaveReport(false))
                                        {
                                            Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("SaveReport [" + rp.Name + "] Ошибка сохранения данных отчета на диск." + Device.DataBase.LastErrorMsg, 0));
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception AEx)
                        {
                            Constants_Enums.SetErrorEvent(Device, new ErrorEventArgs("Критическая ошибка при сохранении в архив Отчётов: " + AEx.Message, 0));
                        }

                        //Архив Реле
                        try
                        {
                            // Relay channels with pending data are written without taking the
                            // peripheral or channel locks. Only channels of the relay type are
                            // considered.
                            foreach (PeriferalsClass pr in Device.Periferals)
                            {
                                foreach (PeriferalsClass.Channal_class chn in pr.Channal)
                                {
                                    if (chn.Type == ChanType_Relay)
                                    {
                                        if (!tRunning) break;
                                        ItsAlive = true;

                                        if (chn.arDB.Count > 0)
                                        {
                                            if (!Device.DataBase.AddBlock(chn))
                                            {
                                                Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("AddBlock [" + chn.Name + "] Ошибка сохранения данных реле в архив." + Device.DataBase.LastErrorMsg, 0));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception AEx)
                        {
                            Constants_Enums.SetErrorEvent(Device, new ErrorEventArgs("Критическая ошибка при сохранении в архив Реле: " + AEx.Message, 0));
                        }


                        //Периодический опрос свободного места на карте памяти
                        iDB_Info_Refresh++;
                        // Get_StorageSize refreshes the free-space information. A false result is
                        // reported, and the next query follows 600 passes later.
                        if (iDB_Info_Refresh >= 600)
                        {
                            iDB_Info_Refresh = 0;

                            if (!Device.Get_StorageSize())
                            {
                                Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Ошибка получения состояния памяти!", 0));
                            }
                        }
                    }

                }
                // Clearing the handle on exit lets StopThreads finish and lets the supervisor
                // start a new archive thread.
                Threads.Arhivation_interface = null;
            }
        }
      
        /// <summary>
        /// General_thread - поток опроса и обработки перьев и подключённой периферии
        /// </summary>
        public class General_thread
        {
            /// <summary>
            /// Internal port used by Work and by the four helper methods. It is set by StartThreads
            /// and by the supervisor before the thread starts, and the helpers treat null as a
            /// failure.
            /// </summary>
            public static COM_port Port;
            /// <summary>
            /// Same stop and liveness protocol as the other workers. Work also checks tRunning
            /// right after its sleep, so a stop does not trigger one more poll.
            /// </summary>
            public static bool
                ItsAlive = true,
                tRunning = true;
            /// <summary>
            /// The sleep per pass is 150 ms. ReadCalcPeriod is recalculated on every pass: 1 during
            /// setpoint emulation, so the work runs every pass, and 2 otherwise, so it runs about
            /// every 300 ms.
            /// </summary>
            public static int 
                SpeedPeriod = 150,
                ReadCalcPeriod = 1;

            /// <summary>
            /// Each working pass polls the hardware boards unless an emulation mode is on, then
            /// recalculates pens, events and relay states, each stage in its own try block. A
            /// failure in one stage is reported and does not skip the others.
            /// </summary>
            public static unsafe void Work()
            {
                DeviceVariables Device = Threads.Device;

                int
                    Counter = 0,
                    i1 = 0;
                byte 
                    OutAddr = 0,
                    tempByte = 0,
                    i2 = 0;
                string 
                    RxParcel = "",
                    TxData = "",
                    SignalTX = "";
                // TempFloat is the target for raw bytes and register words that are copied in
                // through pointers and then read as a float.
                float
                    TempFloat = 0;
                #region Modbus
                byte numAnsw = 0;
                ushort[] aar;
                ushort _temp_ushort = 0;
                #endregion

                // tRunning is set on entry, so a stop request made before the thread starts is
                // overwritten.
                tRunning = true;
                ItsAlive = true;
                while (tRunning)
                {
                    Thread.Sleep(SpeedPeriod);
                    ItsAlive = true;
                    if (!tRunning) break;

                    // The setpoint emulation flag is re-read on every pass, so switching it
                    // changes the pace immediately.
                    if (Device.PenUstValEmul)
                    {
                        ReadCalcPeriod = 1;
                    }
                    else
                    {
                        ReadCalcPeriod = 2;
                    }
                    // Counter runs from 0 up to ReadCalcPeriod and is reset when the work runs.
                    Counter++;
                    if (Counter >= ReadCalcPeriod)
                    {
                        Counter = 0;
                        //чтение значений АЦП с б/в
                        if (!Device.ChanValEmul && !Device.PenUstValEmul)
                        {
                            // Hardware is polled only when neither emulation mode is on. Polling
                            // uses a single try around all boards, so an exception ends the rest
                            // of this polling pass, while pens, events and relays are still
                            // recalculated.
                            try
                            {
                                // The peripheral list is iterated without its SyncRoot lock here,
                                // unlike the relay stage below.
                                foreach (PeriferalsClass pr in Device.Periferals)
                                {
                                    if (!tRunning) break;
                                    ItsAlive = true;
                                    // A board marked offline is skipped until MisCheckPeriod has
                                    // passed since LineOffTime. After that it gets exactly one
                                    // more chance.
                                    if (pr.LineState == 1)
                                    { //устройство флагом признано как не подключенное
                                        if (Device.Now_Time.Subtract(pr.LineOffTime) >= pr.MisCheckPeriod)
                                        {
                                            pr.LineState = 0;
                                            // MissingParcels is set one below the limit, so a
                                            // single further failure takes the board offline
                                            // again. ReFreshLine suppresses the repeated warning.
                                            // With an ErrMissingCount of 5 the counter becomes 4,
                                            // and one miss makes it 5.
                                            pr.MissingParcels = (byte)(Device.ErrMissingCount - 1);
                                            pr.ReFreshLine = true;
                                        }
                                        else continue;
                                    }
                                    // Reaching the miss limit marks the board and all its channels
                                    // as lost: LineState 1, State 99, and -11111 as the value of
                                    // non-relay channels. The time is recorded for the retry check
                                    // above.
                                    if (pr.MissingParcels >= Device.ErrMissingCount)
                                    { //1.  У устройства много ошибок приёма или оно управлется через другой внешний порт
                                        // Setting LineState to 1 sends this board to the offline
                                        // branch above on later passes, until MisCheckPeriod has
                                        // passed.
                                        pr.LineState = 1;
                                        pr.LineOffTime = Device.Now_Time;
                                        foreach (PeriferalsClass.Channal_class ch in pr.Channal)
                                        {
                                            ch.LineState = 1;
                                            ch.State = 99;
                                            if (ch.Type != ChanType_Relay) ch.Value = -11111;
                                        }
                                        // The warning is raised only when ReFreshLine is clear. A
                                        // board that fails its retry stays silent until a
                                        // successful exchange clears ReFreshLine.
                                        if (!pr.ReFreshLine) Device.SendError("ВНИМАНИЕ! Устройство <" + pr.Name + "> отсутствует или неисправно. Исключено из обмена.");
                                        continue; //устройство требует обслуживания (отправляем диагностику)!
                                    }

                                    // External boards are read here only over Modbus, only when
                                    // ExtDevEn is non-zero and only when the board's protocol
                                    // equals the external port protocol. ASCII external boards and
                                    // MODBUS_ZALVORIO boards are not polled here.
                                    if (pr.ExternalDevice)
                                    {
                                        // With the external port disabled, every channel of an
                                        // external board is marked lost on each pass.
                                        // MissingParcels is not changed.
                                        if (Device.ExtDevEn == 0)
                                        {
                                            // 2.  Внешний порт выключен: оповещение
                                            foreach (PeriferalsClass.Channal_class ch in pr.Channal)
                                            {
                                                ch.LineState = 1;
                                                ch.State = 99;
                                                if (ch.Type != ChanType_Relay) ch.Value = -11111;
                                            }
                                            continue;
                                        }
                                        else if (Device.OutCOM_Protocol != pr.OutCOM_Protocol)
                                        {
                                            // External boards whose protocol differs from the
                                            // external port's protocol are not polled at all.
                                            continue;//  3.  Устройство отведено на другой СОМ-порт. Как видим присоединены были устройства по двум интерфейсам.
                                        }
                                       
                                        // Only the MODBUS case polls anything. Every other path
                                        // continues with the next board.
                                        switch (pr.OutCOM_Protocol)
                                        {
                                            case ProtocolType.ZalvorioASCII:
                                                continue;//4.  Устройство отведено на СОМ-порт с отличным протоколом
                                            case ProtocolType.MODBUS:
                                                switch (pr.Type)
                                                {
                                                    #region Контроллеры Ж
                                                    case (ushort)BoardType.MODBUS_ZALVORIO:
                                                        continue;
                                                    #endregion
                                                    #region Контроллеры РМТ
                                                    case (ushort)BoardType.MODBUS_RMT:
                                                        // ReadRegisters04 reads 32 registers starting at
                                                        // 1296. A non-zero numAnsw counts as a miss, and
                                                        // MissingParcels is capped at 200 so the byte cannot
                                                        // wrap.
                                                        aar = Device.oCOM.ReadRegisters04(pr.Address, 1296, 32, ref numAnsw);
                                                        // A counted miss continues with the next board, and
                                                        // no channel values are touched.
                                                        if (numAnsw != 0)
                                                        {
                                                            pr.MissingParcels++;
                                                            if (pr.MissingParcels > 200) pr.MissingParcels = 200;
                                                            continue;
                                                        }
                                                        // A null result together with a zero numAnsw leaves
                                                        // the board and its channels as they were.
                                                        if (aar != null)
                                                        {
                                                            // A full answer of at least 32 registers resets the
                                                            // miss counter and clears ReFreshLine, so a later
                                                            // loss of the board raises the warning again.
                                                            if (aar.Length > 31)
                                                            {
                                                                pr.MissingParcels = 0;
                                                                pr.ReFreshLine = false;
                                                                #region
                                                                // Each channel uses four consecutive registers.
                                                                // Channel 1, for example, reads registers 4 to 7:
                                                                // registers 4 and 5 form the float, the low byte of
                                                                // register 6 is the State, and register 7 is not
                                                                // used.
                                                                for (byte i = 0; i < pr.Channal.Count; i++)
                                                                {
                                                                    // Register 4i+1 is stored in the first half of
                                                                    // TempFloat in memory and register 4i in the second
                                                                    // half. On a little-endian machine register 4i is
                                                                    // therefore the high word of the float.
                                                                    ushort* dd = (ushort*)&TempFloat;
                                                                    *dd = aar[i * 4 + 1]; dd++; *dd = aar[i * 4];
                                                                    ((PeriferalsClass.Channal_class)pr.Channal[i]).Value = TempFloat;
                                                                    ((PeriferalsClass.Channal_class)pr.Channal[i]).State = (byte)aar[i * 4 + 2];
                                                                    ((PeriferalsClass.Channal_class)pr.Channal[i]).LineState = 0;
                                                                }
                                                                #endregion
                                                            }
                                                            else
                                                            {
                                                                // A short answer marks the channels with State 99
                                                                // but LineState 0, and it does not count as a miss.
                                                                foreach (PeriferalsClass.Channal_class ch in pr.Channal)
                                                                {
                                                                    ch.LineState = 0;
                                                                    ch.State = 99;
                                                                    if (ch.Type != ChanType_Relay) ch.Value = -11111;
                                                                }
                                                            }
                                                        }
                                                        continue;
                                                    #endregion
                                                    #region Контроллер Барс
                                                    case (ushort)BoardType.MODBUS_BARS:
                                                        // The BARS board is read like RMT, but with 24
                                                        // registers, which is six channels of four registers
                                                        // each with the same layout.
                                                        aar = Device.oCOM.ReadRegisters04(pr.Address, 1296, 24, ref numAnsw);
                                                        if (numAnsw != 0)
                                                        {
                                                            pr.MissingParcels++;
                                                            if (pr.MissingParcels > 200) pr.MissingParcels = 200;
                                                            continue;
                                                        }
                                                        if (aar != null)
                                                        {
                                                            if (aar.Length > 23)
                                                            {
                                                                pr.MissingParcels = 0;
                                                                pr.ReFreshLine = false;
                                                                #region
                                                                for (byte i = 0; i < pr.Channal.Count; i++)
                                                                {
                                                                    ushort* dd = (ushort*)&TempFloat;
                                                                    *dd = aar[i * 4 + 1]; dd++; *dd = aar[i * 4];
                                                                    ((PeriferalsClass.Channal_class)pr.Channal[i]).Value = TempFloat;
                                                                    ((PeriferalsClass.Channal_class)pr.Channal[i]).State = (byte)aar[i * 4 + 2];
                                                                    ((PeriferalsClass.Channal_class)pr.Channal[i]).LineState = 0;
                                                                }
                                                                #endregion
                                                            }
                                                            else
                                                            {
                                                                foreach (PeriferalsClass.Channal_class ch in pr.Channal)
                                                                {
                                                                    ch.LineState = 0;
                                                                    ch.State = 99;
                                                                    if (ch.Type != ChanType_Relay) ch.Value = -11111;
                                                                }
                                                            }
                                                        }
                                                        continue;
                                                    #endregion
                                                    #region Метеоборудование
                                                    case (ushort)BoardType.MODBUS_MP3:
                                                        // For MP3 boards, two registers starting at 1283 are
                                                        // read, and bit i of the first register becomes the
                                                        // 0 or 1 value of channel i.
                                                        aar = Device.oCOM.ReadRegisters04(pr.Address, 1283, 2, ref numAnsw);
                                                        if (numAnsw != 0)
                                                        {
                                                            pr.MissingParcels++;
                                                            if (pr.MissingParcels > 200) pr.MissingParcels = 200;
                                                            continue;
                                                        }
                                                        if (aar != null)
                                                        {
                                                            if (aar.Length > 1)
                                                            {
                                                                pr.MissingParcels = 0;
                                                                pr.ReFreshLine = false;
                                                                #region
                                                                // With aar[0] equal to 0x0005, channels 0 and 2 get
                                                                // 1 and channel 1 gets 0.
                                                                _temp_ushort = aar[0];
                                                                // State and LineState are set to 0 for every channel
                                                                // that is read.
                                                                for (byte i = 0; i < pr.Channal.Count; i++)
                                                                {
                                                                    i2 = 1;
                                                                    i2 <<= i;
                                                                    i2 = (byte)(_temp_ushort & i2);
                                                                    if (i2 == 0) ((PeriferalsClass.Channal_class)pr.Channal[i]).Value = 0;
                                                                    else ((PeriferalsClass.Channal_class)pr.Channal[i]).Value = 1;
                                                                    ((PeriferalsClass.Channal_class)pr.Channal[i]).State = 0;
                                                                    ((PeriferalsClass.Channal_class)pr.Channal[i]).LineState = 0;
                                                                }
                                                                #endregion
                                                            }
                                                            else
                                                            {
                                                                // On a short answer these boards set the value to 0
                                                                // instead of -11111. LineState stays 0, and no miss
                                                                // is counted.
                                                                foreach (PeriferalsClass.Channal_class ch in pr.Channal)
                                                                {
                                                                    ch.LineState = 0;
                                                                    ch.State = 99;
                                                                    if (ch.Type != ChanType_Relay) ch.Value = 0;
                                                                }
                                                            }
                                                        }
                                                        continue;
                                                    case (ushort)BoardType.MODBUS_MTR:
                                                        // MTR boards are read from the same registers as
                                                        // MP3, but only channels of the discrete type take a
                                                        // bit.
                                                        aar = Device.oCOM.ReadRegisters04(pr.Address, 1283, 2, ref numAnsw);
                                                        if (numAnsw != 0)
                                                        {
                                                            pr.MissingParcels++;
                                                            if (pr.MissingParcels > 200) pr.MissingParcels = 200;
                                                            continue;
                                                        }
                                                        if (aar != null)
                                                        {
                                                            if (aar.Length > 1)
                                                            {
                                                                pr.MissingParcels = 0;
                                                                pr.ReFreshLine = false;
                                                                #region
                                                                _temp_ushort = aar[0];
                                                                for (byte i = 0; i < pr.Channal.Count; i++)
                                                                {
                                                                    // Channels of other types keep their previous values
                                                                    // and states.
                                                                    if (((PeriferalsClass.Channal_class)pr.Channal[i]).Type == ChanType_Discrete)
                                                                    {
                                                                        i2 = 1;
                                                                        i2 <<= i;
                                                                        i2 = (byte)(_temp_ushort & i2);
                                                                        if (i2 == 0) ((PeriferalsClass.Channal_class)pr.Channal[i]).Value = 0;
                                                                        else ((PeriferalsClass.Channal_class)pr.Channal[i]).Value = 1;
                                                                        ((PeriferalsClass.Channal_class)pr.Channal[i]).State = 0;
                                                                        ((PeriferalsClass.Channal_class)pr.Channal[i]).LineState = 0;
                                                                    }
                                                                }
                                                                #endregion
                                                            }
                                                            else
                                                            {
                                                                foreach (PeriferalsClass.Channal_class ch in pr.Channal)
                                                                {
                                                                    ch.LineState = 0;
                                                                    ch.State = 99;
                                                                    if (ch.Type != ChanType_Relay) ch.Value = 0;
                                                                }
                                                            }
                                                        }
                                                        continue;
                                                    #endregion
                                                    default: continue;
                                                }
                                            default:
                                                continue;
                                        }
                                    }
                                    else
                                    {
                                        // Internal boards are polled over the ASCII protocol. A
                                        // relay board is skipped when it has no discrete inputs,
                                        // and MVT_ECU boards are never polled here.
                                        if (pr.Type != (byte)BoardType.RELAY || pr.DInCount != 0)
                                        {
                                            // Boards of type MVT_ECU are left out of this polling
                                            // loop entirely.
                                            if (pr.Type != (byte)BoardType.MVT_ECU)
                                            {
                                                // i1 starts at -1 and is incremented before each
                                                // attempt. A board is therefore tried up to
                                                // MaxRecieveRepeated + 1 times while the answer is
                                                // empty, so a value of 2 gives three attempts.
                                                i1 = -1;
                                                do
                                                {
                                                    i1++;
                                                    switch (pr.Type)
                                                    {
                                                        case (byte)BoardType.ADC:
                                                            SignalTX = "010001";
                                                            break;
                                                        case (byte)BoardType.RELAY:
                                                            SignalTX = "000010";
                                                            break;
                                                    }
                                                    // Each request and its answer happen under the port
                                                    // lock. Exchanges from WriteParameters and the other
                                                    // helpers on other threads therefore cannot
                                                    // interleave with them.
                                                    lock (Port)
                                                    {
                                                        Port.Transmit(":" + pr.strAddress + ";37;" + SignalTX + ";");
                                                        RxParcel = Port.Receive();
                                                    }
                                                } while (RxParcel == "" && i1 < Port.MaxRecieveRepeated);
                                                // No answer after all attempts counts as one miss,
                                                // capped at 200.
                                                if (RxParcel == "") { pr.MissingParcels++; if (pr.MissingParcels > 200) pr.MissingParcels = 200; }
                                                else
                                                {
                                                    // An answer that ParcelAnalize cannot parse also
                                                    // counts as a miss.
                                                    if (Port.ParcelAnalize(RxParcel, ref OutAddr, ref TxData) == 0) { pr.MissingParcels++; if (pr.MissingParcels > 200) pr.MissingParcels = 200; }
                                                    else
                                                    {
                                                        // An answer from another address, an empty payload,
                                                        // or a payload starting with '$' (an error reply)
                                                        // each count as a miss.
                                                        if (OutAddr == pr.Address)
                                                        {
                                                            if (TxData.Length > 0)
                                                            {
                                                                if (TxData[0] == '$') { pr.MissingParcels++; if (pr.MissingParcels > 200) pr.MissingParcels = 200; }
                                                                else
                                                                {
                                                                    // A valid payload resets the miss counter and clears
                                                                    // ReFreshLine.
                                                                    pr.MissingParcels = 0;
                                                                    pr.ReFreshLine = false;

                                                                    switch (pr.Type)
                                                                    {
                                                                        case (byte)BoardType.ADC:
                                                                            // ADC payloads carry 10 hex characters per channel:
                                                                            // 2 for the state byte, then 8 for the float.
                                                                            // Channel 1, for example, uses characters 10 to 11
                                                                            // for its state and 12 to 19 for its value.
                                                                            for (i1 = 0; i1 < pr.Channal.Count; i1++)
                                                                            {
                                                                                // If the payload is too short to hold a channel's
                                                                                // state, that channel is marked lost and its value
                                                                                // part is skipped.
                                                                                if ((int)(i1 * 10 + 1) < (int)TxData.Length)
                                                                                {
                                                                                    RxParcel = TxData.Substring((int)i1 * 10, 2);
                                                                                    if (Port.StrToHex(&tempByte, RxParcel, 2,1))
                                                                                    {
                                                                                        ((PeriferalsClass.Channal_class)pr.Channal[i1]).State = tempByte;
                                                                                        ((PeriferalsClass.Channal_class)pr.Channal[i1]).LineState = 0;
                                                                                    }
                                                                                }
                                                                                else { ((PeriferalsClass.Channal_class)pr.Channal[i1]).State = 99; ((PeriferalsClass.Channal_class)pr.Channal[i1]).LineState = 1; ((PeriferalsClass.Channal_class)pr.Channal[i1]).Value = -11111; continue; }
                                                                                // If the payload is too short to hold the 8 value
                                                                                // characters, the channel is marked lost. A failed
                                                                                // hex conversion leaves the previous value in place.
                                                                                if ((int)(i1 * 10 + 9) < (int)TxData.Length)
                                                                                {
                                                                                    RxParcel = TxData.Substring((int)i1 * 10 + 2, 8);
                                                                                    if (Port.StrToHex((byte*)&TempFloat, RxParcel, 8,1)) { ((PeriferalsClass.Channal_class)pr.Channal[i1]).Value = TempFloat; ((PeriferalsClass.Channal_class)pr.Channal[i1]).LineState = 0; }
                                                                                }
                                                                                else { ((PeriferalsClass.Channal_class)pr.Channal[i1]).State = 99; ((PeriferalsClass.Channal_class)pr.Channal[i1]).LineState = 1; ((PeriferalsClass.Channal_class)pr.Channal[i1]).Value = -11111; }
                                                                            }
                                                                            break;
                                                                        case (byte)BoardType.RELAY:
                                                                            // For relay boards, the first two hex characters
                                                                            // form one byte, and bit i is the 0 or 1 value of
                                                                            // discrete input channel i. With "0A" and a DInCount
                                                                            // of 4, channels 1 and 3 get 1 and channels 0 and 2
                                                                            // get 0.
                                                                            if (pr.DInCount > 0)
                                                                            {
                                                                                // If the hex conversion fails, the channels keep
                                                                                // their previous values, and the exchange still
                                                                                // counts as successful.
                                                                                if (Port.StrToHex(&tempByte, TxData, 2,1))
                                                                                {
                                                                                    for (i1 = 0; i1 < pr.DInCount; i1++)
                                                                                    {
                                                                                        i2 = 1;
                                                                                        i2 <<= i1;
                                                                                        i2 = (byte)(tempByte & i2);
                                                                                        if (i2 == 0) ((PeriferalsClass.Channal_class)pr.Channal[i1]).Value = 0;
                                                                                        else ((PeriferalsClass.Channal_class)pr.Channal[i1]).Value = 1;
                                                                                        ((PeriferalsClass.Channal_class)pr.Channal[i1]).State = 0;
                                                                                        ((PeriferalsClass.Channal_class)pr.Channal[i1]).LineState = 0;
                                                                                    }
                                                                                }
                                                                            }
                                                                            break;
                                                                    }
                                                                }
                                                            }
                                                            else { pr.MissingParcels++; if (pr.MissingParcels > 200) pr.MissingParcels = 200; }
                                                        }
                                                        else { pr.MissingParcels++; if (pr.MissingParcels > 200) pr.MissingParcels = 200; }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception AEx)
                            {
                                Constants_Enums.SetErrorEvent(Port, new ErrorEventArgs("Критическая ошибка в цикле чтения значений АЦП по СОМ-порту: " + AEx.Message, 0));
                            }
                        }
                        #region Перья и уставки
                        // Pens are recalculated on every working pass, also during emulation, and
                        // the emulation flag is passed on.
                        try
                        {
                            // The pen list lock is held for the whole recalculation and is
                            // released before the event stage.
                            lock (Device.Pen.SyncRoot)
                            {
                                foreach (PenClass pn in Device.Pen)
                                {
                                    if (!tRunning) break;
                                    ItsAlive = true;
                                    // A stop request ends this stage before the next pen, and
                                    // ItsAlive is refreshed for each pen.
                                    pn.RefreshPenValues(Device.PenUstValEmul);
                                }
                            }
                        }
                        catch (Exception HEx)
                        {
                            Constants_Enums.SetErrorEvent(Port, new ErrorEventArgs("Критическая ошибка при вычислении Перьев и Уставок: " + HEx.Message, 0));
                        }
                        #endregion
                        #region События
                        try
                        {
                            // Events are recalculated under the event list lock. Errors in this
                            // stage are reported separately and do not affect the relay stage.
                            lock (Device.Event.SyncRoot)
                            {
                                foreach (EventClass ev in Device.Event)
                                {
                                    if (!tRunning) break;
                                    ItsAlive = true;
                                    ev.RefreshEvent();
                                }
                            }
                        }
                        catch (Exception HEx)
                        {
                            Constants_Enums.SetErrorEvent(Port, new ErrorEventArgs("Критическая ошибка при вычислении Событий: " + HEx.Message, 0));
                        }
                        #endregion
                        #region Реле
                        try
                        {
                            // The relay stage takes the peripheral list lock and then each board's
                            // channel lock.
                            lock (Device.Periferals.SyncRoot)
                            {
                                foreach (PeriferalsClass pr in Device.Periferals)
                                {
                                    lock (pr.Channal.SyncRoot)
                                    {
                                        foreach (PeriferalsClass.Channal_class ch in pr.Channal)
                                        {
                                            if (!tRunning) break;
                                            ItsAlive = true;
                                            // RefreshRelayState is called for every channel,
                                            // whatever its type.
                                            ch.RefreshRelayState();
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception HEx)
                        {
                            Constants_Enums.SetErrorEvent(Port, new ErrorEventArgs("Критическая ошибка при вычислении Реле: " + HEx.Message, 0));
                        }
                        #endregion
                    }
                }
                // Clearing the handle on exit is what StopThreads waits for and what lets the
                // supervisor restart the thread.
                Threads.General_interface = null;
            }

            /// <summary>
            /// Sends a complete request on the internal port and reports success only when the
            /// answer parses and its payload starts with "$0". For example, "$0" gives true, while
            /// "$3", "12" or a one-character payload give false. The address in the answer is not
            /// checked, and any exception gives false.
            /// </summary>
            public static bool WriteParameters(string Parcel)
            {
                int
                    i1 = 0;
                string
                    RxParcel = "";
                byte
                    OutAddr = 0;
                string
                    TxData = "";

                // Without a port nothing is sent.
                if (Port == null) return false;

                try
                {
                    // The retry rule is the same as in Work: up to MaxRecieveRepeated + 1 attempts
                    // while the answer is empty, each one under the port lock.
                    i1 = -1;
                    do
                    {
                        i1++;
                        lock (Port)
                        {
                            // A non-zero result from Transmit ends the call at once with false,
                            // without a further attempt.
                            if (Port.Transmit(Parcel) != 0) return false;
                            RxParcel = Port.Receive();
                        }
                    } while (RxParcel == "" && i1 < Port.MaxRecieveRepeated);

                    //не получили ответа
                    if (RxParcel == "") return false;

                    //ошибка разбора ответа
                    if (Port.ParcelAnalize(RxParcel, ref OutAddr, ref TxData) == 0) return false;

                    //анализируем код ошибки ответа
                    if (TxData.Length > 1)
                    {
                        // Only a payload whose first character is '$' and whose second is '0'
                        // counts as success.
                        if (TxData[0] == '$')
                        {
                            if (TxData[1] == '0') return true;
                            else return false;
                        }
                        else return false;
                    }
                    return false;
                }
                catch { return false; }
            }
            /// <summary>
            /// Sends a request and decodes the answer. A payload of 1 to 7 characters is converted
            /// from its first two hex characters into ByteData, and a payload of exactly 8
            /// characters into the float FloatData. Longer payloads give false. Only the output
            /// that matches the payload length is written.
            /// </summary>
            public static unsafe bool ReadParameters(string Parcel, ref byte ByteData, ref double FloatData)
            {
                int
                    i1 = 0;
                string
                    RxParcel = "";
                byte
                    OutAddr = 0;
                string
                    TxData = "";
                float
                    _tempfloat = 0;
                byte
                    _tempbyte = 0;

                // Without a port, false is returned and neither output is changed.
                if (Port == null) return false;

                i1 = -1;
                do
                {
                    i1++;
                    lock (Port)
                    {
                        if (Port.Transmit(Parcel) != 0) return false;
                        RxParcel = Port.Receive();
                    }
                } while (RxParcel == "" && i1 < Port.MaxRecieveRepeated);
                //не получили ответа
                if (RxParcel == "") return false;
                //ошибка разбора ответа
                if (Port.ParcelAnalize(RxParcel, ref OutAddr, ref TxData) == 0) return false;
                //анализируем код ошибки ответа
                if (TxData.Length > 0)
                {
                        // A short payload such as "1F" sets ByteData to 31 and leaves FloatData
                        // unchanged.
                        if (TxData.Length < 8)
                        {
                            if (!Port.StrToHex(&_tempbyte, TxData, 2,1)) return false;
                            ByteData = _tempbyte;
                            return true;
                        }
                        else
                        {
                            // A payload of exactly 8 hex characters is converted into the float
                            // through its raw bytes and then widened to double.
                            if (TxData.Length > 8) return false;
                            if (!Port.StrToHex((byte*)&_tempfloat, TxData, 8,1)) return false;
                            FloatData = _tempfloat;
                            return true;
                        }
                }
                return false;
            }
            /// <summary>
            /// Performs one request and returns a status string instead of a bool. "$5" means no
            /// port or a failed transmit, "$214" no answer, and "$215" an unparseable, empty or
            /// bare-"$" answer. A device error "$k" is mapped to "$2" plus k, and any other payload
            /// is returned unchanged.
            /// </summary>
            public static string DirectExchange(string Transmit)
            {
                int
                    i1 = 0;
                string
                    RxParcel = "";
                byte
                    OutAddr = 0;
                string
                    TxData = "";

                // Unlike the other helpers, this method reports the missing port as the code
                // string "$5".
                if (Port == null) return "$" + ((byte)5).ToString(); 

                i1 = -1;
                do
                {
                    i1++;
                    lock (Port)
                    {
                        if (Port.Transmit(Transmit) != 0) return "$" + ((byte)5).ToString();
                        RxParcel = Port.Receive();
                    }
                } while (RxParcel == "" && i1 < Port.MaxRecieveRepeated);
                //не получили ответа
                if (RxParcel == "") return "$214";
                //ошибка разбора ответа
                if (Port.ParcelAnalize(RxParcel, ref OutAddr, ref TxData) == 0) return "$215";
                //анализируем код ошибки ответа
                if (TxData.Length > 0) 
                {
                    // Any error reply whose second character is '0' is returned as plain "$0", so
                    // "$07" also gives "$0".
                    if (TxData[0] == '$')
                    {
                        if (TxData.Length > 1)
                        {
                            if (TxData[1] == '0') return "$0";
                            else
                            {
                                TxData = TxData.Substring(1);
                                // The device error code is prefixed with "$2", and single-digit
                                // codes are padded to two digits. "$3" becomes "$203" and "$12"
                                // becomes "$212".
                                if (TxData.Length > 1) return "$2" + TxData;
                                return "$20" + TxData;
                            }
                        }
                        return "$215";
                    }
                    // A payload that is not an error reply is returned exactly as ParcelAnalize
                    // extracted it.
                    return TxData;
                }
                return "$215";
            }
            /// <summary>
            /// Sends a request and returns the raw answer from ReceiveSimple without parsing it. It
            /// returns an empty string when there is no port, the transmit fails, or the answer has
            /// 5 characters or fewer.
            /// </summary>
            public static string ReadParcel(string Parcel)
            {
                int i1 = 0;
                string RxParcel = "";

                // Without a port, the empty string is returned before anything is sent.
                if (Port == null) return "";

                i1 = -1;
                do
                {
                    i1++;
                    lock (Port)
                    {
                        if (Port.Transmit(Parcel) != 0) return "";
                        // Retries follow the same rule as the other helpers. A usable answer loses
                        // its first two characters, so "ab12345" is returned as "12345".
                        RxParcel = Port.ReceiveSimple();
                    }
                } while (RxParcel == "" && i1 < Port.MaxRecieveRepeated);
                //не получили ответа
                if (RxParcel.Length > 5) return RxParcel.Substring(2, RxParcel.Length - 2);
                return "";
            }
        }
    }
}
