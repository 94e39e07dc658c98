/*
 * Runs the recorder's background work: a polling worker bound to the device's internal port, an
 * emulation and housekeeping worker, an archiving worker, and two timers, one for the resource
 * watchdog and one for a per-minute liveness check. All state is static and shared through the
 * Device field. Each Thread or Timer field also marks whether that worker runs: the shown worker
 * loops set their field to null when they exit, stop methods clear the tRunning flags and then
 * poll those fields, and the liveness timer restarts any worker whose field is null. A device
 * search stops the workers, scans, then starts them again. ReceivedParcelAnalize answers requests
 * that arrive on an external port.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Threading;
using SELVETIX.Variables;

using OpenNETCF.IO.Ports;


namespace SELVETIX
{
	
	public partial class Threads
	{

        /// <summary>
        /// Shared by every worker and both timers, and read without null checks everywhere except
        /// ReceivedParcelAnalize. It must be assigned before StartThreads or StartWatchDog, because
        /// both dereference it at once.
        /// </summary>
        static public DeviceVariables Device = null;     

		/// <summary>
		/// Every member is static, so instances carry no state and the constructor has nothing to
		/// set up.
		/// </summary>
		public Threads()
		{
            
            
			
		}


        /// <summary>
        /// Таймер WatchDog
        /// </summary>
        static public	System.Threading.Timer WatchDog_interface = null;


        /// <summary>
        /// Created by StartThreads and disposed by both stop methods. Its callback,
        /// ThreadControlThread.Work, first runs 10 s after creation and then every 60 s.
        /// </summary>
        static public	System.Threading.Timer ThreadControl_interface = null;


        /// <summary>
        /// Поток поиска периферийных устройств
        /// </summary>
        static public Thread FindPeriferals_interface = null;

        /// <summary>
        /// Поток эмуляции пера и уставок
        /// </summary>
		static public Thread PenEmul_interface = null;
		

      	/// <summary>
      	/// Поток общего назначения - опрос в/в и вычисление объектов
      	/// </summary>
		static public Thread General_interface = null;


		/// <summary>
		/// Поток архивации пера, событий, уставок
		/// </summary>
		static public Thread Arhivation_interface = null;


        /// <summary>
        /// Set to false by StartThreads and to true by both stop methods. While it is true,
        /// ReceivedParcelAnalize answers every request with a "$5" code and processes none of them.
        /// </summary>
        static private bool RefreshDevTreeEnable = false;
		

        //
		//	ПОИСК КОНТРОЛЛЕРОВ
		//
		
        /// <summary>
        /// Запуск потока поиска устройств
        /// </summary>
        static public void StartFindThread()
        {
            //Если поток не запущен уже - запуск
            if (FindPeriferals_interface == null)
            {
                // The worker clears this field in its own finally block, so a second search can
                // start only after the previous one has ended.
                FindPeriferals_interface = new Thread(new ThreadStart(FindPeriferalsThread.Work));
                FindPeriferals_interface.Start();
            }
        }





		
		#region ПОТОКИ

        /// <summary>
        /// Запуск потоков
        /// </summary>
		static public void StartThreads()
		{
			// Cleared first so that the external-port handler goes back to normal request
			// processing while the workers come up.
			RefreshDevTreeEnable=false;
            // The polling worker is started only when no polling thread exists and the internal
            // port object is present. The else branch runs whenever either condition fails.
            if(General_interface==null && Device.COM!=null) 
			{
                General_interface = new Thread(new ThreadStart(General_thread.Work));							
				// Port is set before Start so that the worker finds it in place from its first
				// pass.
				General_thread.Port=Device.COM;			
				// The polling worker gets AboveNormal priority. The emulation and archiving
				// threads below keep the default priority.
				General_interface.Priority = ThreadPriority.AboveNormal;
				General_interface.Start();								
			}
			else
			{
                Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Поток опроса устройств в/в не запущен. Порт недоступен.", 0));
 			}




			// The emulation and archiving workers do not depend on the port, so each one starts
			// whenever its field is null.
			if(PenEmul_interface==null) 
			{
				PenEmul_interface=new Thread(new ThreadStart(PenEmulThread.Work));				
				PenEmul_interface.Start();				
			}

            if (Arhivation_interface == null)
			{
				Arhivation_interface=new Thread(new ThreadStart(ArhivationThread.Work));				
				Arhivation_interface.Start();
			}

            if (ThreadControl_interface == null)
			{                
                ThreadControlThread.Device = Device;
                // Device is copied into ThreadControlThread before the timer exists, because the
                // callback reads that static field. Due time 10000 ms and period 60000 ms: the
                // first check comes 10 s after start, then one every minute.
                ThreadControl_interface = new System.Threading.Timer(new TimerCallback(ThreadControlThread.Work), null, 10000, 60000);               
            }

		}

        /// <summary>
        /// Остановка всех потоков
        /// </summary>
		static public bool StopThreads()
		{
            // The control timer is disposed first. Its callback recreates any worker whose field
            // is null, so it could otherwise restart workers that are being stopped here.
            if (ThreadControl_interface != null)
            {
                ThreadControl_interface.Dispose();
                ThreadControl_interface = null;
            }

            // From here on the external-port handler answers every request with "$5" and stops
            // processing them.
            RefreshDevTreeEnable=true;
			// Stopping is cooperative. Each loop tests its tRunning flag once per pass, after its
			// sleep, and then sets its own field to null on the way out.
			General_thread.tRunning=false;			
			PenEmulThread.tRunning=false;
			ArhivationThread.tRunning=false;
						
			// Each wait polls every 100 ms and gives up when iter passes 600, which is about 60 s
			// per worker and about 3 minutes at worst for all three. A false result leaves every
			// tRunning flag cleared, while any workers not yet waited for may still be running.
			int iter=0;
			while(General_interface != null)
			{
				Thread.Sleep(100);
				iter++;
				if(iter>600)
				{
					return false;
				}
			}

			iter=0;			
			// The emulation loop sleeps 50 ms per pass, but one pass can include a project save,
			// which can make the wait longer.
			while(PenEmul_interface != null)
			{
				Thread.Sleep(100);
				iter++;
				if(iter>600)
				{
					return false;
				}
			}

			iter=0;
            // The archiving loop sleeps 500 ms and then writes archive blocks, so its exit can
            // take noticeably longer than the other two.
            while (Arhivation_interface != null)
			{
				Thread.Sleep(100);
				iter++;
				if(iter>600)
				{
					return false;
				}
			}
			// Reached only when all three waited fields have become null within their limits.
			return true;
		}

        /// <summary>
        /// Остановка всех потоков
        /// </summary>
        static public void StopThreads_fast()
		{
            // Same signalling as StopThreads but without waiting. The worker fields stay non-null
            // until each loop actually exits, so a StartThreads call made right after this one
            // skips any worker that is still winding down.
            if (ThreadControl_interface != null)
            {
                ThreadControl_interface.Dispose();
                ThreadControl_interface = null;
            }

            RefreshDevTreeEnable=true;
			General_thread.tRunning=false;			
			PenEmulThread.tRunning=false;			
		    ArhivationThread.tRunning=false;			
		}





        /// <summary>
        /// Запуск контроля ресурсов
        /// </summary>
		static public void StartWatchDog()
		{
            // Device is copied into WatchDogThread before the timer is created, because the timer
            // callback reads that static field. The timer fires immediately (due time 0) and then
            // every 120000 ms, which is every 2 minutes.
            WatchDogThread.Device = Device;
            Threads.WatchDogThread.Device.WatchDog.SetTimer();            
            Threads.WatchDogThread.Device.WatchDog.PinTimer();
            WatchDog_interface = new System.Threading.Timer(new TimerCallback(WatchDogThread.Work), null, 0, 120000);
		}

        /// <summary>
        /// Остановка контроля ресурсов
        /// </summary>
        static public void StopWatchDog()
        {            
            // Does nothing when no watchdog timer exists. Otherwise it calls StopTimer on the
            // device's WatchDog object before disposing the timer and clearing the field.
            if (WatchDog_interface != null)
            {
                WatchDogThread.Device = Device;
                Threads.WatchDogThread.Device.WatchDog.StopTimer();

                WatchDog_interface.Dispose();
                WatchDog_interface = null;
            }
        }
		#endregion ПОТОКИ  



        #region ПОТОК ПОИСКА КОНТРОЛЛЕРОВ (FindPeriferalsThread)



        /// <summary>
        /// Поток поиска периферийных устройств
        /// </summary>
        public class FindPeriferalsThread
        {

            /// <summary>
            /// The scan runs with all workers stopped. Workers are restarted only when StopThreads
            /// reported that they all exited; if it timed out, an error event is raised and nothing
            /// restarts them, not even the control timer, which StopThreads has already disposed.
            /// </summary>
            static public void Work()
            {
                try
                {
                    DeviceVariables Dev = Threads.Device;


                    // These device search fields are reset before the workers are stopped and
                    // FindDevices runs.
                    Dev.FindState = 0;
                    Dev.StopFind = false;

                    Dev.ShowMessageFlag = 0;
                    // If any worker fails to exit within its wait, the search is abandoned. The
                    // finally block below still clears this thread's field, so a later search can
                    // start.
                    if (!Threads.StopThreads())
                    {
                        Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Поиск устройств. Невозможно закрыть поток(ки).", 0));
                        return;
                    }

                    try
                    {
                        Dev.FindDevices();
                    }
                    finally
                    {
                        // The workers are restarted after the scan, also when it ends with an
                        // exception.
                        Threads.StartThreads();
                    }

                    Threads.FindPeriferals_interface = null;
                }

                catch (Exception exc)
                {
                    // Any exception from the scan or from the restart in the inner finally ends up
                    // here and is reported as a search error.
                    Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Поиск устройств. Ошибка: " + exc.Message, 0));
                }
                finally
                {
                    // Clearing the field on every outcome lets StartFindThread start a new search
                    // afterwards.
                    Threads.FindPeriferals_interface = null;
                }
            }
        }
        #endregion



        #region ПОТОК ВНУТРЕННЕГО WATCHDOG (WatchDogThread)

        /// <summary>
        /// Timer callback holder for the resource watchdog. Its static Device is set by
        /// StartWatchDog and StopWatchDog before they use it.
        /// </summary>
        public class WatchDogThread
        {
            public static DeviceVariables Device;

            /// <summary>
            /// Called on a thread-pool thread every 2 minutes. The state argument is always null
            /// and is not used.
            /// </summary>
            public static void Work(object state)
            {
                Device.WatchDog.ProceedWatchDog();  
            }
        }

        #endregion



        #region ПОТОК КОНТРОЛЯ ПОТОКОВ (ThreadControlThread)

        /// <summary>
        /// Liveness check run every minute by ThreadControl_interface. Each worker sets its
        /// ItsAlive flag to true on every pass, and this callback sets it back to false. If a flag
        /// is still false at the next tick, that worker has not completed a pass for about a
        /// minute.
        /// </summary>
        public class ThreadControlThread
        {
            public static DeviceVariables Device;

            /// <summary>
            /// For every worker the rule is: field non-null means check its heartbeat, field null
            /// means start it again. One tick can therefore both detect hung workers and revive
            /// exited ones.
            /// </summary>
            public static void Work(object state)
            {
                // PinTimer is called before the Active test, so it runs on every tick even when
                // the watchdog is inactive.
                Device.WatchDog.PinTimer();

                // When the watchdog is inactive, none of the checks, restarts or RestartDevice
                // calls below take place.
                if (!Device.WatchDog.Active)
                    return;

                // Errors are counted on the internal port object. Once the count exceeds 20,
                // RestartDevice is requested, and the checks below still run in the same tick.
                if (Device.COM.CryticalErrorCount > 20)
                {
                    Constants_Enums.SetErrorEvent(null, new ErrorEventArgs(">>>Внутренний СОМ-порт. Много критических ошибок. Перезагрузка через 5 сек.", 0));
                    Device.WatchDog.RestartDevice();                    
                }

                if (General_interface != null)
                {
                    // Trace: at one tick the flag is true, so it is cleared. The worker sets it
                    // again on its next pass. If 60 s later it is still false, an error event is
                    // raised, the callback sleeps 5000 ms on its timer thread, and then it calls
                    // RestartDevice.
                    if (Threads.General_thread.ItsAlive)
                        Threads.General_thread.ItsAlive = false;
                    else
                    {
                        Constants_Enums.SetErrorEvent(null, new ErrorEventArgs(">>>Поток опроса устройств в/в и вычисления объектов завис. Перезагрузка через 10 сек.", 0));
                        Thread.Sleep(5000);
                        Device.WatchDog.RestartDevice();  
                    }
                }

                else if (General_interface == null && Device.COM != null)
                {
                    // The polling worker exited and the port is available, so it is recreated with
                    // the same setup as in StartThreads.
                    General_interface = new Thread(new ThreadStart(General_thread.Work));
                    Threads.General_thread.Port = Device.COM;
                    General_interface.Priority = ThreadPriority.AboveNormal;
                    General_interface.Start();                    
                }

                else
                {
                    // Raised on every tick for as long as the polling worker is absent and
                    // Device.COM is null.
                    Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Поток опроса устройств в/в повторно не запущен. Порт недоступен.", 0));
                }



                // Same heartbeat rule for the archiving worker, whose loop sets ItsAlive at the
                // start of every pass, including passes it skips while EndOfMemory is set.
                if (Arhivation_interface != null)
                {
                    if (ArhivationThread.ItsAlive)
                        ArhivationThread.ItsAlive = false;
                    else
                    {
                        Constants_Enums.SetErrorEvent(null, new ErrorEventArgs(">>>Поток архивации данных завис. Перезагрузка через 10 сек.", 0));
                        Thread.Sleep(5000);
                        Device.WatchDog.RestartDevice();  
                    }
                        
                }

                else
                {
                    // The archiving worker needs no port, so it is restarted whenever its field is
                    // null.
                    Arhivation_interface = new Thread(new ThreadStart(Threads.ArhivationThread.Work));
                    Arhivation_interface.Start();
                }


                // Same heartbeat rule for the emulation worker. Its loop runs every 50 ms, so a
                // stale flag after a full minute means it is stuck inside one pass.
                if (PenEmul_interface != null)
                {
                    if (PenEmulThread.ItsAlive)
                        PenEmulThread.ItsAlive = false;
                    else
                    {
                        Constants_Enums.SetErrorEvent(null, new ErrorEventArgs(">>>Поток эмуляции данных завис. Перезагрузка через 10 сек.", 0));
                        Thread.Sleep(5000);
                        Device.WatchDog.RestartDevice();  
                    }
                }

                else
                {
                    PenEmul_interface = new Thread(new ThreadStart(PenEmulThread.Work));
                    PenEmul_interface.Start();
                }
            }
        }

        #endregion



        #region ПОТОК верхнего уровня приёма-передачи по запросу ВЕДУЩЕГО внешнего СОМ-порта регистратора
        /// <summary>
        /// Handles data arriving on an external port, with sender being that port. It drains
        /// complete requests one at a time and answers each with "!" + DevAddress + ";" + payload,
        /// where a failure payload is "$n;". When ExtDevEn is non-zero, nothing is read at all.
        /// </summary>
        static public void ReceivedParcelAnalize(object sender, PortInputEventArgs e)
        {                                    
            if (Device == null)
                return;

            try
            {
                // Requests are read and answered only while ExtDevEn is 0.
                if (Device.ExtDevEn == 0)
                {
                    string InReceived = "";             //Полученые данные
                    string Transmitted = "";            //Передаваемые данные
                    int ChanNum = 0;

                    byte Adr = 0, Command = 0;
                    string DataW = "", DataR = "", PasswW = "";

                    // While a project is loading, the receive buffer is emptied, so requests that
                    // arrived in the meantime are dropped instead of being answered later.
                    if (Device.ITsLoadPrjNow)
                    {
                        ((COM_port)sender).ClrRxBuffer();
                        return;
                    }

                    // The handler returns when the port yields no request, when workers are
                    // stopped, when a request cannot be parsed or has no address, after a Command
                    // 0 reply, or after a baud change. In every other case it answers and then
                    // reads again.
                    while (true)
                    {
                        // Every read and write locks the port object, so other code that locks the
                        // same instance cannot interleave with one request/response step.
                        lock (((COM_port)sender))
                            InReceived = ((COM_port)sender).ReceiveExt(Device.DevAddress);
                        // An empty string means no complete request is waiting, and the handler
                        // returns.
                        if (InReceived == "")
                            return;
                        

                        //переход в общее дерево прибора (без перехода на телефон)
                        if (RefreshDevTreeEnable == true)
                        {
                            // Example with DevAddress 16: the reply is "!16;$5;". The request is
                            // not processed while the workers are stopped.
                            Transmitted = "!" + Device.DevAddress + ";$5;";
                            lock (((COM_port)sender)) ((COM_port)sender).Transmit(Transmitted);
                            return;
                        }


                        //Разбор полученного## пакета и подготовка ответа ##
                        if (((COM_port)sender).ReqestAnalize(InReceived, ref Adr, ref Command, ref DataW, ref DataR, ref PasswW) == 0)
                            return;


                        //Формирование ответа - 1-ый бит в 1 (разрешение терминалу на переход в общее дерево меню)
                        ((COM_port)sender).ActiveRespondFlag = true;                   

                        //Если поступил запрос длины пакета (или неизвестен)
                        if (Command == 0)
                        {
                            // Command 0 is answered with the device type, for example
                            // "!16;<Type>;" for address 16, and the handler then returns without
                            // reading further.
                            lock (((COM_port)sender))
                                ((COM_port)sender).Transmit("!" + Device.DevAddress + ";" + Device.Type + ";");
                            return;
                        }


                        //Если не смог разобрать вводимые данные формат
                        if (Adr == 0)
                            return;


                        // Built once with the current address, so every reply from the switch
                        // carries the address as it was before the command ran.
                        Transmitted = "!" + Device.DevAddress + ";";
                        switch (Command)
                        {
                            //Перо без имени
                            case 1:
                                try
                                {
                                    // DataW is the channel index into Device.Pen. A non-numeric
                                    // value, or a negative index that throws in the list indexer,
                                    // gives "$11;". An index at or beyond the count gives "$3;".
                                    // Example with four pens: "4" gives "$3;", and "2" gives pen
                                    // 2's tValue followed by ";".
                                    ChanNum = Convert.ToInt32(DataW);
                                    if (ChanNum >= Device.Pen.Count)
                                    {
                                        Transmitted += "$3;";
                                        break;
                                    }

                                    Transmitted += ((PenClass)Device.Pen[ChanNum]).tValue.ToString() + ";";

                                }
                                catch (Exception) { Transmitted += "$11;";  break; }
                                break;


                            // Command 32 always answers "1;" and reads no data.
                            case 32:
                                Transmitted += "1;";
                                break;
                            

                            //Запись адреса
                            case 33:
                                try
                                {
                                    // Adr is reused to hold the new address. Convert.ToByte
                                    // rejects text outside 0–255 or non-numeric text, which gives
                                    // "$11;". A value outside 1–240 gives "$6;". Example: "241" is
                                    // "$6;", while "17" sets the address, and the "$0;" reply
                                    // still carries the old address prefix.
                                    Adr = Convert.ToByte(DataW);
                                }
                                catch (Exception) { Transmitted += "$11;"; break; }

                                if (Adr < 1 || Adr > 240)
                                    { Transmitted += "$6;"; break; }
                                Device.DevAddress = Adr;
                                Transmitted += "$0;";
                                break;


                            //Перепрошивка контроллера
                            case 34:

                                try
                                {
                                    // Here Adr holds a speed index, and only 0–9 is accepted.
                                    // Anything larger gives "$6;", and unparsable text gives
                                    // "$11;".
                                    Adr = Convert.ToByte(DataW);
                                }
                                catch (Exception) { Transmitted += "$11;"; break; }

                                if (Adr > 9)
                                { Transmitted += "$6;"; break; }

                                Transmitted += "$0;";

                                // The "$0;" confirmation goes out at the current speed. The 500 ms
                                // pause comes before Set_OutCOM_BaudRate changes the speed, and
                                // the handler then returns without reading any further requests.
                                lock (((COM_port)sender))
                                    ((COM_port)sender).Transmit(Transmitted);

                                Thread.Sleep(500);

                                Device.Set_OutCOM_BaudRate(Adr);
                                return;                                




                            //Чтение параметра
                            case 37:
                                // The text returned by ComReadPar is appended unchanged, so that
                                // method supplies its own terminator or "$n;" code.
                                Transmitted += Device.ComReadPar(DataW);
                                break;


                            //Запись параметра
                            case 38:
                                // DataW and DataR from the parsed request are passed straight to
                                // ComWritePar, and its result is appended unchanged.
                                Transmitted += Device.ComWritePar(DataW, DataR);
                                break;


                            default:
                                // Any unrecognised command number is answered with "$1;".
                                Transmitted += "$1;";
                                break;
                        }


                        //Посылка ответа
                        lock (((COM_port)sender))
                            ((COM_port)sender).Transmit(Transmitted);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception ends this call after an error event, and no reply is sent for the
                // request that was being handled.
                Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Ошибка разбора запроса внешнего СОМ-порта: " + exc.Message, 0));
            }
        } 
        #endregion



        #region ПОТОК общего назначения (General_thread)

        /// <summary>
        /// Поток общего назначения. Выполняет опрос приборов (запись, чтение с\на МВ110, МВУ110)
        /// </summary>
      	public partial class General_thread
		{

			/// <summary>
			/// Heartbeat flag cleared by the control timer and expected to be set again by this
			/// worker. tRunning is cleared by both stop methods.
			/// </summary>
			static public bool ItsAlive			 = true;
			static public bool tRunning			 = true;

            static public int SpeedPeriod = 150;
            static public int ReadCalcPeriod = 1;
            
            /// <summary>
            /// Set from Device.COM by StartThreads and by the control timer before the worker
            /// starts. The exchange helpers below lock this object around each transmit/receive
            /// pair.
            /// </summary>
            static public COM_port Port;



            /// <summary>
			/// Записывание с проверкой.
			/// </summary> 
            static public bool WriteParameters(string Parcel)
			{
				// Writes a parcel and reports true only when the parsed reply data begins with
				// "$0". A null port, a failed transmit, no reply, an unparsable reply, any other
				// reply text or any exception gives false.
				int i=0;
				string rec = "";
				byte Command=0;
				string comment="";


                if (Port == null)
                    return false;


                try
                {
                    // i starts at -1, so the parcel is sent up to MaxRecieveRepeated + 1 times
                    // while no reply arrives. For example, a limit of 2 allows 3 attempts. A
                    // non-zero Transmit result ends the call at once.
                    i = -1;
                    do
                    {
                        i++;
                        // The lock covers one transmit/receive pair, so other users of Port can
                        // only step in between attempts.
                        lock (Port)
                        {
                            switch (Port.Transmit(Parcel))
                            {
                                case 0:
                                    break;
                                default:
                                    return false;                                    
                            }

                            rec = Port.Receive();
                        }
                    }
                    while (rec == "" && i < Port.MaxRecieveRepeated);

                    if (rec == "")
                        return false;

                    // ParcelAnalize fills Command and comment. A zero result means the reply could
                    // not be parsed.
                    if (Port.ParcelAnalize(rec, ref Command, ref comment) == 0)
                        return false;

                    // Only the first two characters are checked. "$0" and "$05" both return true,
                    // while "$1", a lone "$" or text without "$" return false.
                    if (comment.Length > 1)
                    {
                        if (comment[0] == '$')
                        {
                            if (comment[1] == '0')
                                return true;
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                catch
				{
					// Any exception, from the port or from parsing, is turned into a plain false.
					return false;
				}
			}





            /// <summary>
            /// Sends a raw request and returns either the reply data or a status code. "$5" means
            /// no port or a failed transmit, "$214" means no reply after the retries, "$215" means
            /// the reply is unparsable or has empty or bare "$" data, and "$0" is an
            /// acknowledgement. Error replies are remapped into the "$2xx" range.
            /// </summary>
            static public string DirectExchange(string Transmit)
			{
				int i=0;
                string rec = "";
                byte Command=0;
                string Data="";

                if (Port == null)
                    return "$5";


                // Same retry scheme as WriteParameters: up to MaxRecieveRepeated + 1 transmissions
                // while nothing is received, each inside one lock on Port.
                i = -1;
                do
                {
                    i++;
                    lock (Port)
                    {
                        switch (Port.Transmit(Transmit))
                        {
                            case 0:
                                break;
                            default:
                                return "$5";
                        }

                        rec = Port.Receive();
                    }
                }
                while (rec == "" && i < Port.MaxRecieveRepeated);

                if (rec == "")
                    return "$214";

                if (Port.ParcelAnalize(rec, ref Command, ref Data) == 0)
                    return "$215";

                
                if (Data.Length > 0)
                {
                    if (Data[0] == '$')
                    {
                        if (Data.Length > 1)
                        {
                            if (Data[1] == '0')
                                return "$0";
                            else
                            {
                                // The "$" is removed and the code is prefixed with "$2", padded to
                                // two digits. Trace: "$7" becomes "7" and then "$207", while "$12"
                                // becomes "12" and then "$212".
                                Data = Data.Substring(1);
                                if (Data.Length > 1)
                                    return "$2" + Data;
                                else return "$20" + Data;
                            }
                        }
                        return "$215";
                    }
                    // Data that does not start with "$" is treated as the actual answer and
                    // returned unchanged.
                    return Data;
                }

                return "$215";
			}



            


			/// <summary>
			/// Считывание без проверки.
			/// </summary> 
            static public string ReadParcel(string Parcel)
			{				
				// Reads without any parsing. Empty is returned for a null port, a failed transmit
				// or a short reply, and otherwise the reply minus its first two characters is
				// returned.
				int i=0;
				string Receive="";

				if(Port==null) return "";

				i=-1;
				do 
				{
					i++;
					lock(Port)
					{
						switch(Port.Transmit(Parcel))
						{
							case 0:								
								break;
							default:
								return "";
						}

						// ReceiveSimple is used here instead of Receive, and no reply validation
						// follows.
						Receive = Port.ReceiveSimple();
					}
				}
				while(Receive==""&&i<Port.MaxRecieveRepeated);

				// Only replies longer than 5 characters are used. A 6-character reply "ab1234"
				// returns "1234", and any reply of 5 characters or fewer returns "".
				if(Receive.Length>5)
					return Receive.Substring(2, Receive.Length-2);
				
				return "";
			}
		}
        #endregion



        #region ПОТОК ЭМУЛЯЦИИ ПЕРА (PenEmulThread)

        public class PenEmulThread
        {
            static public int SpeedPeriod   = 50;           //50 мс - Скорость работы потока
            static public int TestUstSpeed  = 6;            //6 циклов - Скорость проверки состояния уставок             

            /// <summary>
            /// Cleared by both stop methods and set true again when Work starts. The loop ends
            /// after the current pass once this flag is false.
            /// </summary>
            static public bool tRunning     = true;
            /// <summary>
            /// Set by the loop on every pass and cleared by the control timer, which treats a flag
            /// still false after a minute as a hung worker.
            /// </summary>
            static public bool ItsAlive     = true;

            /// <summary>
            /// Every housekeeping task is paced by counting loop passes of about SpeedPeriod ms:
            /// port reload every 100 passes, setpoint emulation every TestUstSpeed passes, channel
            /// emulation every 10, registration modes every 6, screen-saver refresh every 11,
            /// reports every 4. The project save is checked on every pass.
            /// </summary>
            static public void Work()
            {                
                DeviceVariables Dev= Threads.Device;

                PenClass Pen = null;
                PenClass.UstClass Ust= null;

                double ChanCalibrVal = 0;

                int RelayClcOld = 0;
                int RefreshRelaysTimer = 0;
                int RefreshReportTimer = 0;
                int UstTestTimer = 0;
                int FilesRefreshTimer = 0;
                int TestButtonSaveTimer = 0;

                // Both flags are set on entry, so the worker can run again after a previous stop
                // left tRunning false.
                tRunning = true;
                ItsAlive = true;

                while(tRunning)
                {
                    Thread.Sleep(SpeedPeriod);
                    // Set after the sleep on every pass, even if the body below then throws, since
                    // the catch swallows the exception.
                    ItsAlive = true;

                    try
                    {                                                        
                        /// Проверяем не отвалился ли USB.
                        /// 5 сек
                        TestButtonSaveTimer++;
                        // About every 5 s the external port is reopened. On success, DTR is set
                        // while ScreenSaverState is true and cleared otherwise.
                        if ( TestButtonSaveTimer >= 100)
                        {
                            TestButtonSaveTimer = 0;
                            if (!Dev.oCOM.ReLoadPort())
                            { Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Ошибка переоткрытия внешнего порта. ", 0)); }
                            else
                            {
                                ///Выводим на внешний порт что работает подсветка
                                if (Dev.ScreenSaverState )
                                { Dev.oCOM.Set_DTR(); }
                                else
                                { Dev.oCOM.Clr_DTR(); }
                            }
                            
                        }



                        /// Проверяем достижение уставок
                        /// 0.3 сек
                        UstTestTimer++;
                        // TestUstSpeed is public and can be changed at run time. The next
                        // comparison uses the new value.
                        if (UstTestTimer >= TestUstSpeed)
                        {
                            UstTestTimer = 0;

                            if (Dev.PenUstValEmul)
                            {
                                // The indexes are copied once, then checked again together with
                                // PenUstValEmul under the screen lock, because they or the
                                // screen's pen list may change between passes.
                                int Num1 = Dev.PenEmulIndex, Num2 = Dev.UstEmulIndex;


                                    lock (Dev.Screen.SyncRoot)
                                    {
                                        if (Dev.PenUstValEmul && Num1 >= 0 && Dev.SelectedScreen().Pen.Count > Num1)
                                            if (Num2 >= 0 && Num2 < ((PenClass)Dev.SelectedScreen().Pen[Num1]).Ust.Count)
                                            {
                                                Pen = ((PenClass)Dev.SelectedScreen().Pen[Num1]);
                                                lock (Pen)
                                                {
                                                    Ust = (PenClass.UstClass)Pen.Ust[Num2];

                                                    // A Delta of zero defaults to one sixteenth of the
                                                    // pen's range. For example, MinVal 0 and MaxVal 160
                                                    // give a Delta of 10.
                                                    if (Pen.Delta == 0)
                                                        Pen.Delta = (Pen.MaxVal - Pen.MinVal) / 16.0;

                                                    // A cValue of -10000 is the start value, and
                                                    // emulation then begins at the setpoint value
                                                    // itself.
                                                    if (Pen.cValue == (-10000))
                                                        Pen.cValue = Ust.Value;

                                                    // cValue moves by dVal each pass as a triangle wave
                                                    // around the setpoint. With Ust.Value 50, Delta 10
                                                    // and dVal 2 it rises from 50 to 60, turns, falls to
                                                    // 40 and turns again. The turn happens once the
                                                    // bound is reached or passed.
                                                    if (Pen.Direction)
                                                    {
                                                        Pen.cValue += Pen.dVal;
                                                        if (Pen.cValue >= (Ust.Value + Pen.Delta))
                                                        {
                                                            Pen.Direction = false;
                                                        }
                                                        // The pen's error code is reset on every emulated
                                                        // step in both directions.
                                                        Pen.cError = 0;
                                                    }
                                                    else
                                                    {
                                                        Pen.cValue -= Pen.dVal;
                                                        if (Pen.cValue <= (Ust.Value - Pen.Delta))
                                                        {
                                                            Pen.Direction = true;
                                                        }
                                                        Pen.cError = 0;
                                                    }
                                                }

                                            }
                                    }

                            }
                        }




                        /// Вычисление выходов каналов
                        /// 0.5 сек
                        RefreshRelaysTimer++;
                        // Channel emulation runs about every 0.5 s, but only when ChanValEmul is
                        // on and at least one peripheral exists.
                        if (RefreshRelaysTimer >= 10)
                        {
                            RefreshRelaysTimer = 0;

                            if (Dev.ChanValEmul && Dev.Periferals.Count > 0)
                            {
                                lock (Dev.Periferals.SyncRoot)
                                {
                                    PeriferalsClass Oper;
                                    foreach (object Obj in Dev.Periferals)
                                    {
                                        //каналы
                                        Oper = (PeriferalsClass)Obj;
                                        lock (Oper.Channal.SyncRoot)
                                        {
                                            //Управление каналами
                                            foreach (object Obj1 in Oper.Channal)
                                            {
                                                PeriferalsClass.Channal_class IOch = (PeriferalsClass.Channal_class)Obj1;
                                                
                                                // Type 2 channels are not emulated here. The
                                                // archiving loop handles exactly this channel type.
                                                if (IOch.Type == 2)
                                                    continue;
                                                
                                                //Рассчитываем шаг
                                                if (IOch.Value > IOch.DiapMax)
                                                    IOch.Value = IOch.DiapMax;
                                                // The value is clamped into [DiapMin, DiapMax]
                                                // before stepping, which removes any overshoot left
                                                // by the previous pass.
                                                if (IOch.Value < IOch.DiapMin)
                                                    IOch.Value = IOch.DiapMin;

                                                // The step is the range divided by Number·10 for
                                                // Type 0 and by Number·5 for other types. For
                                                // example, with a range of 0–100 and Number 2, a
                                                // Type 0 channel moves 5 per pass and other types
                                                // move 10.
                                                if (IOch.Type == 0)
                                                    ChanCalibrVal = (IOch.DiapMax - IOch.DiapMin) / (double)(IOch.Number * 10.00);

                                                else
                                                    ChanCalibrVal = (IOch.DiapMax - IOch.DiapMin) / (double)(IOch.Number * 5.00);

                                                if (IOch.Direction == true)
                                                {
                                                    //Увеличиваем или уменьшаем
                                                    IOch.Value += ChanCalibrVal;
                                                }
                                                else
                                                {
                                                    IOch.Value -= ChanCalibrVal;
                                                }
                                                // State and LineState are zeroed on every emulated
                                                // step.
                                                IOch.State = 0;
                                                IOch.LineState = 0;

                                                // Type 0 turns only after passing a bound. Trace
                                                // with DiapMax 100 and step 5: 95 goes to 100 with
                                                // no turn, 100 goes to 105 and turns, then the next
                                                // pass clamps to 100 and steps down to 95.
                                                if (IOch.Type == 0)
                                                {
                                                    if (IOch.Direction == true)
                                                    {
                                                        if (IOch.Value > IOch.DiapMax)
                                                            IOch.Direction = false;
                                                    }
                                                    else
                                                    {
                                                        if (IOch.Value < IOch.DiapMin)
                                                            IOch.Direction = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // For other types the upward turn is the same, but
                                                    // the downward turn comes only below -DiapMax
                                                    // instead of DiapMin.
                                                    if (IOch.Direction == true)
                                                    {
                                                        if (IOch.Value > IOch.DiapMax)
                                                            IOch.Direction = false;
                                                    }
                                                    else if (IOch.Value < (-(IOch.DiapMax)))
                                                            IOch.Direction = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }



                        /// Рассчитываем режимы регистрации
                        /// 0.3 сек
                        FilesRefreshTimer++;
                        // Registration modes are recomputed every 6 passes. Constant saving
                        // overrides everything else, and otherwise alarm, time window and button
                        // modes are tried in turn. NeedToButtonSave is cleared whenever a mode
                        // other than the button mode decides to save.
                        if (FilesRefreshTimer >= 6)
                        {
                            FilesRefreshTimer = 0;
                            bool toSave = false;

                            //Рассчитываем регистрацию основной базы
                            if (Dev.DataConstSave == 1)
                            {
                                toSave = true;
                                Dev.NeedToButtonSave = false;
                            }
                            
                            else
                            {
                                if (Dev.DataAlarmSave == 1 && Dev.ALARM == true)
                                {
                                    toSave = true;
                                    Dev.NeedToButtonSave = false;
                                }

                                if (Dev.DataTimeSave == 1 && !toSave)
                                {
                                    // Only the time of day from Now_Time is compared with the on
                                    // and off times.
                                    TimeSpan ts = Dev.Now_Time.TimeOfDay;
                                    //если укладывается в период
                                    if (Dev.onTime.CompareTo(Dev.offTime) <= 0)
                                    {
                                        // When onTime ≤ offTime, the window is inclusive on both
                                        // ends. For example, with 08:00–17:00, 17:00 saves and
                                        // 17:01 does not.
                                        if (ts.CompareTo(Dev.onTime) >= 0 && ts.CompareTo(Dev.offTime) <= 0)
                                        {
                                            toSave = true;
                                            Dev.NeedToButtonSave = false;
                                        }
                                    }
                                    else if (ts.CompareTo(Dev.onTime) >= 0 || ts.CompareTo(Dev.offTime) <= 0)
                                    {
                                        toSave = true;
                                        Dev.NeedToButtonSave = false;
                                    }
                                }

                                // The button mode neither sets nor clears NeedToButtonSave. Here
                                // the flag is cleared only when one of the other modes triggers
                                // saving.
                                if (Dev.DataButtonSave == 1 && Dev.NeedToButtonSave)
                                {
                                    toSave = true;
                                }
                            }
                            // RegOnLine is overwritten on every pass, so it reflects only the
                            // current conditions.
                            Dev.RegOnLine = toSave;


                            //Рассчитываем регистрацию быстрой базы
                            toSave = false;
                            // AlarmFastSave is true only when the fast alarm mode is on and
                            // ALARMfast is set. The archiving loop reads it to choose
                            // TypeModeStatistic.
                            if (Dev.DataAlarmSaveF == 1)
                            {
                                if (Dev.ALARMfast)
                                    {toSave = true; Dev.AlarmFastSave = true;}
                                else
                                    Dev.AlarmFastSave = false;
                            }
                            else
                                Dev.AlarmFastSave = false;

                            // The fast time window follows the same inclusive and
                            // wrap-past-midnight rules as the main one, using onTimeF and
                            // offTimeF.
                            if (Dev.DataTimeSaveF == 1 && !toSave)
                            {
                                TimeSpan ts = Dev.Now_Time.TimeOfDay;
                                //если укладывается в период
                                if (Dev.onTimeF.CompareTo(Dev.offTimeF) <= 0)
                                {
                                    if (ts.CompareTo(Dev.onTimeF) >= 0 && ts.CompareTo(Dev.offTimeF) <= 0)
                                        toSave = true;
                                }                                
                                else if (ts.CompareTo(Dev.onTimeF) >= 0 || ts.CompareTo(Dev.offTimeF) <= 0)
                                    toSave = true;
                            }
                            Dev.RegOnLineF = toSave;
                        }

                            
                            
                            
                        //Обновление окна скринсейвера
                        RelayClcOld++;
                        // The condition is > 10 rather than >= 10, so the refresh runs every 11
                        // passes.
                        if (RelayClcOld > 10)
                        {
                            RelayClcOld = 0;
                            Dev.ScreenSaverRefresh();
                        }

                            
                            
                                
                        //Вычисление отчетов
                        RefreshReportTimer++;
                        if (RefreshReportTimer >= 4)
                        {
                            RefreshReportTimer = 0;

                            // Report errors are caught here, so a failing report does not stop the
                            // project save check later in the same pass.
                            try
                            {
                                lock (Dev.Report.SyncRoot)
                                    foreach (ReportClass Oper in Dev.Report)
                                    {
                                        // Checking tRunning lets a stop request end the report
                                        // loop early, before the remaining reports are computed.
                                        if (!tRunning)
                                            break;

                                        Oper.RefreshReport();
                                    }
                            }
                            catch (Exception exc)
                            {
                                Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Критическая ошибка при вычислении Отчётов: " + exc.Message, 0));
                            }
                        }




                        //Если нужно сохранять на диск - сохраняем
                        if (Dev.NeedToSaveParameters)
                        {
                            // The flag is cleared only after both calls return. If either throws,
                            // the outer catch swallows the exception, the flag stays set, and the
                            // save is attempted again on the next pass.
                            Dev.SaveProject(Dev.PrjName, true, true);
                            Dev.SaveCurrProjName();
                            Dev.NeedToSaveParameters = false;
                        }
                    }
                    catch
                    {  }                   
                }
                // This null is what StopThreads waits for and what makes the control timer start a
                // new worker. It is reached only when tRunning ends the loop, because exceptions
                // inside the loop are caught.
                Threads.PenEmul_interface = null;
            }
        }
		#endregion



        #region ПОТОК АРХИВАЦИИ (ArhivationThread)

        /// <summary>
        /// Проверки перьев на дальшейший сохранения в архив.
        /// Создает и запускает потоки сохранения каждого пера.
        /// </summary>
        public class ArhivationThread
        {
            /// <summary>
            /// The archiving loop runs every 500 ms, so the report save below happens about every
            /// 10 s, plus the time the writes take.
            /// </summary>
            static public int SpeedPeriod			= 500;
            static public bool ItsAlive             = true;
            /// <summary>
            /// Cleared by both stop methods. It is checked between pens, setpoints, trends, events,
            /// reports and channels, so a stop ends a pass at the next item.
            /// </summary>
            static public bool tRunning			    = true;           

            static public void Work()
            {
                // Dev is captured once on entry. If Threads.Device is reassigned later, this
                // worker keeps using the old object.
                DeviceVariables Dev= Threads.Device;


                // The pens are copied into Tmp under the collection lock and processed outside it,
                // so the pen list stays locked only while it is copied.
                ArrayList Tmp = new ArrayList();

                TimeSpan Seconds = TimeSpan.FromSeconds(0);
                int RefreshReportTimer = 0;
                byte TypeModeStatistic = 0;

                tRunning = true;
                ItsAlive = true;

                while (tRunning)
                {
                    Thread.Sleep(SpeedPeriod);
                    ItsAlive = true;
                    
                    // While EndOfMemory is set, the whole pass is skipped, but ItsAlive has
                    // already been set, so the control timer still sees the worker as alive.
                    if (Dev.EndOfMemory)
                        continue;
                    
                    /// Проверяем не нужно ли сохранить перья и уставки в архив
                    #region Проверяем не нужно ли сохранить перья и уставки в архив
                    try
                    {
                        lock (Dev.Pen.SyncRoot)
                            foreach (PenClass PenOp in Dev.Pen)
                                Tmp.Add(PenOp);

                        foreach (PenClass PenOp in Tmp)
                        {
                            if (!tRunning)
                                break;


                            // The absolute time difference is used, so a clock moved backwards
                            // still triggers a save. For example, a last save at 10:00:00 with the
                            // time now 09:59:00 counts as 60 s.
                            Seconds = Dev.Now_Time.Subtract(PenOp.LastSaveTime);
                            if (Seconds.TotalMilliseconds < 0)
                                Seconds = Seconds.Negate();

                            // BlockLength is compared in seconds. The main and fast blocks are
                            // written together once a pen's interval has elapsed.
                            if (Seconds.TotalSeconds >= Dev.BlockLength)
                            {
                                if (!Dev.DataBase.AddBlock(PenOp))
                                    Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("AddBlock [" + PenOp.Name + "] Ошибка записи в архив. " + Dev.DataBase.LastErrorMsg, 0));


                                //Защита быстрой базы
                                if (Dev.RegOnLineF)
                                {
                                    // TypeModeStatistic is 2 when fast registration is on due to
                                    // an alarm, 1 when it is on for another reason, and 0 when
                                    // fast registration is off.
                                    if (Dev.AlarmFastSave)
                                        TypeModeStatistic = 2;
                                    else
                                        TypeModeStatistic = 1;
                                }
                                else
                                    TypeModeStatistic = 0;

                                if (!Dev.DataBase.AddBlockF(PenOp, TypeModeStatistic))
                                    Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("AddBlockF [" + PenOp.Name + "] Ошибка записи быстр. дан. в архив." + Dev.DataBase.LastErrorMsg, 0));

                                // LastSaveTime is updated even when either write failed, so a
                                // failed block waits for the next full interval instead of being
                                // retried at once.
                                PenOp.LastSaveTime = Dev.Now_Time;
                            }


                            // Only setpoints with pending arDB entries are written. A break here
                            // leaves only the setpoint loop, so tRunning is checked again after
                            // it.
                            lock (PenOp.Ust.SyncRoot)
                                foreach (PenClass.UstClass UstOp in PenOp.Ust)
                                {
                                    if (UstOp.arDB.Count > 0)
                                    {
                                        if (!tRunning)
                                            break;

                                        if (!Dev.DataBase.AddBlock(UstOp))
                                            Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("AddBlock [" + PenOp.Name + "." + UstOp.Name + "] Ошибка сохранения данных уставки в архив." + Dev.DataBase.LastErrorMsg, 0));
                                    }
                                }

                            if (!tRunning)
                                break;


                            // Trends follow the same rule as setpoints: only those with pending
                            // arDB entries are written, under the trend list's lock.
                            lock (PenOp.Trend.SyncRoot)
                                foreach (PenClass.TrendClass TrendOp in PenOp.Trend)
                                {
                                    if (TrendOp.arDB.Count > 0)
                                    {
                                        if (!tRunning)
                                            break;

                                        if (!Dev.DataBase.AddBlock(TrendOp))
                                            Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("AddBlock [" + PenOp.Name + "." + TrendOp.Name + "] Ошибка сохранения данных тренда в архив." + Dev.DataBase.LastErrorMsg, 0));
                                    }
                                }
                        }


                        // Tmp is emptied at the end of a successful pass, so the next snapshot
                        // starts from an empty list.
                        Tmp.Clear();
                    }
                    catch (Exception Ex)
                    {
                        Constants_Enums.SetErrorEvent(Dev, new ErrorEventArgs("Критическая ошибка при сохранении в архив Перьев и Уставок: " + Ex.Message, 0));
                    }
                    #endregion



                    
                    /// Проверяем не нужно ли сохранить события в архив
                    #region Проверяем не нужно ли сохранить события в архив
                    try
                    {                        
                        // Events are written while the event list is locked, and only events whose
                        // arDB holds pending entries are written.
                        lock (Dev.Event.SyncRoot)
                            foreach (EventClass EventOp in Dev.Event)
                            {
                                if (!tRunning)
                                    break;

                                if (EventOp.arDB.Count > 0)
                                    if (!Dev.DataBase.AddBlock(EventOp))
                                        Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("AddBlock [" + EventOp.Name + "] Ошибка сохранения данных события в архив." + Dev.DataBase.LastErrorMsg, 0));
                            }

                    }
                    catch (Exception Ex)
                    {
                        Constants_Enums.SetErrorEvent(Dev, new ErrorEventArgs("Критическая ошибка при сохранении в архив Событий: " + Ex.Message, 0));
                    }
                    #endregion



                    /// Проверяем не нужно ли сохранить в файлы отчеты
                    #region Проверяем не нужно ли сохранить в файлы отчеты
                    try
                    {
                        RefreshReportTimer++;
                        // Reports are saved every 20 passes of this loop, which is about 10 s at
                        // the default SpeedPeriod.
                        if (RefreshReportTimer >= 20)
                        {
                            RefreshReportTimer = 0;


                            lock (Dev.Report.SyncRoot)
                                foreach (ReportClass ReportOp in Dev.Report)
                                {
                                    if (!tRunning)
                                        break;

                                    if (!ReportOp.SaveReport(false))
                                        Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("SaveReport [" + ReportOp.Name + "] Ошибка сохранения данных отчета на диск." + Dev.DataBase.LastErrorMsg, 0));
                                }
                        }
                    }
                    catch (Exception Ex)
                    {
                        Constants_Enums.SetErrorEvent(Dev, new ErrorEventArgs("Критическая ошибка при сохранении в архив Отчётов: " + Ex.Message, 0));
                    }
                    #endregion



                    /// Проверяем не нужно ли сохранить в архив реле
                    #region Проверяем не нужно ли сохранить в архив реле
                    try
                    {
                        // Only Type 2 channels with pending arDB entries are written here. A break
                        // leaves only the inner channel loop, so the outer loop goes on to the
                        // next peripheral.
                        foreach (PeriferalsClass Oper in Dev.Periferals)
                            foreach (PeriferalsClass.Channal_class IOch in Oper.Channal)
                                if (IOch.Type == 2)
                                {
                                    if (!tRunning)
                                        break;

                                    if (IOch.arDB.Count > 0)
                                        if (!Dev.DataBase.AddBlock(IOch))
                                            Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("AddBlock [" + IOch.Name + "] Ошибка сохранения данных реле в архив." + Dev.DataBase.LastErrorMsg, 0));
                                }
                    }
                    catch (Exception Ex)
                    {
                        Constants_Enums.SetErrorEvent(Dev, new ErrorEventArgs("Критическая ошибка при сохранении в архив Реле: " + Ex.Message, 0));
                    }
                    #endregion                  
                }
                // Setting this field to null signals StopThreads that the worker has ended, and
                // tells the control timer to start a new archiving worker on its next tick.
                Threads.Arhivation_interface = null;
            }
        }
        #endregion
    }
}
