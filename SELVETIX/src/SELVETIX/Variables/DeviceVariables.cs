/*
 * Holds the instrument's settings and runtime state, with Set_/Get_ pairs that clamp or validate
 * menu input before storing it and that log changes through the Constants_Enums event helpers.
 * Now_Time is the shared clock: it ignores small backward steps, and the screen-saver deadline,
 * the registration markers and the fast-alarm window all read it. KeyWasPressed pushes the
 * screen-saver deadline forward, and ScreenSaverRefresh turns the backlight on or off through the
 * oCOM DTR line and text commands on COM3. The save-mode setters keep constant saving exclusive of
 * button, alarm and time saving. The output COM-port setters change the live port first and store
 * the new index only if the port accepts it.
 */
using System;
using System.Collections;
using System.Globalization;
using HookKbdDLL;
using OpenNETCF.Win32;
using OpenNETCF.IO;
using OpenNETCF.Net;
namespace SELVETIX.Variables
{
	#region Структуры данных прибора
	public partial class DeviceVariables:NamesClass
	{
		// системные данные
		public HookKbdDLL.UserActivityHook Hook = null;
		public EthernetClass NetAdapter = null;
		public WatchDogClass WatchDog = null;
		public bool LowPower = false;
		public bool DeviceName_New = true;
		public byte KbdHook = 0;//1byte
		public byte Language = 0;//1 byte
		/// <summary>
		/// The attribute applies only to prChanValEmul on the next line; the fields after it are
		/// not covered by it.
		/// </summary>
		[NonSerialized]
		private bool prChanValEmul = false;// не сохранять
		private bool prPenUstValEmul = false;//не сохранять
		public int PenEmulIndex = -1;//не сохранять
		public int UstEmulIndex=-1;
		//==================
		public byte StartScreen=0;//1 byte
		public int ActiveScreen=0;//не сохраняем не надо
		//==================
		public int TypeOfScreenData=0;//тип выводимых данных на экран return 1byte
		public bool TypeOfScreenData_new=false;
		public bool PrjName_New=false;
		public bool LowMemory=false;
		public bool pEndOfMemory=false;
		//данные о памяти
		public Int64 SystemSize=0;// до 2Гигов (Int32)//return 4 byte
		//==================
		public byte ScreenScroll=0;//4 byte
		//==================
		public byte ScrSaveOnEvent=0;//1 byte
		/// <summary>
		/// The object the event-driven screen saver watches. AddEventObject builds it, and
		/// ScreenSaverRefresh turns the screen on while its value is above zero.
		/// </summary>
		public DPenClass EventObject = null;
		//==================
		public byte ScrSaveOnTime=0;//1 byte
		//==================
		public byte ArhiveNETCopyEnable=0;//1byte
		//==================
		private bool tRegOnLine=false;//
		/// <summary>
		/// Constant saving is on by default, so the button, alarm and time save modes start off,
		/// matching the exclusivity that Set_DataConstSave enforces.
		/// </summary>
		public byte DataConstSave=1;// 1 byte
		public byte DataButtonSave=0;// 1 byte
		public bool NeedToButtonSave=true;//не сохраняем не надо
		public byte DataAlarmSave=0;// 1 byte
		public byte DataTimeSave=0;
		//==================
		private bool tRegOnLineF = false;//
		public byte DataAlarmSaveF=0;// 1 byte
		public bool AlarmFastSave = false;
		public byte DataTimeSaveF=0;
		//==================
		//--------------------------------
		/// основной порт
		public COM_port COM=null;
		//--------------------------------
		/// выходной (выносимый) порт COM2
		public COM_port oCOM=null;// выходной (выносимый) порт
		//--------------------------------
		// выходной порт COM3
		public COM_port COM3=null;// выходной порт для подсветки
		//--------------------------------
		// параметры выходного СОМ-порта
		public byte OutCOM_Parity=0;
		public byte OutCOM_StopBits=0;
		public ProtocolType OutCOM_Protocol=ProtocolType.MODBUS;
		// работа с внешними приборами
		public byte ExtDevEn=0;
		//--------------------------------
		public bool NeedToScreenRedrawByCOMPort = false;//не сохранять
		//--------------------------------
		private byte ParSection = 0;//для записи в файл не сохраняем
		public bool NeedToSaveParameters = false;//не сохранять
		//--------------------------------
		public bool NewIpAddr=false;
		//--------------------------------
		//GPIO управление
		public GPIO_PORT.GPIO DevGPIO=null;//порт управления
		//--------------------------------
		// интерфейс
		private ArrayList TmpScreen=null;
		//--------------------------------
		// в процессе выполнения
		[NonSerialized]
		private int OldActiveScreen=-1;//не сохранять
		public byte FindState = 0;//не сохранять
		public bool StopFind = false;
		public byte ShowMessageFlag = 0;
		//сетевые данные

		public byte Addr=0;// не надо
		//--------------------------------
		private bool bOk=false;
		public bool ITsLoadPrjNow=false;
		//--------------------------------
		//указатели для точек автоматического опроса
		public byte MDPointer=0;//не сохранять
		public byte ChanPointer=0;//не сохранять
		public byte PenPointer=0;//не сохранять
		//--------------------------------
		public DateTime Now_Time
		{
			// Reads the clock and caches it in rNow_Time, so the returned time never steps back by
			// up to 30 minutes. For example, with 12:00 cached, a clock reading of 11:50 still
			// returns 12:00. A reading of 11:00 is a jump of more than 30 minutes, so it is logged
			// as an error and accepted. Forward readings are always accepted. If the clock read
			// throws, the error is logged and the last cached value is returned. The lock on this
			// serialises access with Set_Time.
			get
			{
				DateTime rTime;
				lock(this)
				{
					try
					{
						rTime=Menu.Time.GetDateTime();
						if(rTime<rNow_Time)
						{
							TimeSpan rTime1 = rNow_Time.Subtract(rTime);
							if(rTime1.TotalMinutes>30)
							{
								Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(">>Произошёл скачок времени назад: "+rNow_Time.ToString("dd.MM.yyyy",DateTimeFormatInfo.InvariantInfo)+"  "+
									rNow_Time.ToString("T",DateTimeFormatInfo.InvariantInfo)+" -> "+
									rTime.ToString("dd.MM.yyyy",DateTimeFormatInfo.InvariantInfo)+"  "+
									rTime.ToString("T",DateTimeFormatInfo.InvariantInfo),0));
								rNow_Time = rTime;
							}
						}
						else
						{
							rNow_Time = rTime;
						}
					}
					catch(Exception ex)
					{
						Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка получения системного времени: "+ex.Message,0));
					}
				}
				return rNow_Time;
			}
		}
		
		/// <summary>
		/// Overwrites the cached time under the same lock that Now_Time uses, so later
		/// backward-jump checks are measured from this value.
		/// </summary>
		public void Set_Time(DateTime rNow_Time)
		{
			lock(this)
			{
				this.rNow_Time = rNow_Time;
			}
		}

		public string DeviceName
		{
			get{return this.Name;}
			set
			{
				// DeviceName_New is raised only when the name really changes, so assigning the
				// same name again does not flag a change.
				if(this.Name!=value)
				{
					this.DeviceName_New=true;
					this.Name=value;
				}
			}
		}

		public void Set_DeviceName(string val)
		{
			// An empty string is ignored and the current name is kept. A null argument throws on
			// Length.
			if (val.Length>0)	this.DeviceName=val;
		}
		//--------------------------------
		public void Set_Type(string val)
		{
			// StrToInt reports parse failure through err. Only values from 1 to 254 that parse
			// cleanly are stored; anything else leaves Type unchanged.
			byte err;
			int k=0;
			k=StrToInt(Convert.ToString(val),out err);
			if ((k>0)&&(k<255)&&(err==0)) this.Type=(byte)k;
		}
		public void Set_DeviceType(string val)
		{
			this.DeviceType=val;
		}
		public string Get_DeviceType()
		{
			return this.DeviceType;
		}
		public void Set_ZavNumber(string val)
		{
			this.ZavNumber=val;
		}
		public string Get_ZavNumber()
		{
			return this.ZavNumber;
		}		
		public void Set_DevAddr(string val)
		{
			byte err;
			int k=0;
			k=StrToInt(Convert.ToString(val),out err);
			// Accepts addresses from 1 to 240. The event is logged before the assignment, so it
			// shows the old address and then the new one.
			if ((k>0)&&(k<241)&&(err==0))
			{
				Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Изменён сетевой адрес прибора: "+this.DevAddr.ToString()+" >> "+k.ToString(),0));
				this.DevAddr=(byte)k;
			}
		}
		public string Get_DevAddr()
		{
			return this.DevAddr.ToString();
		}
		//--------------------------------
		public byte DevAddress
		{
			get{return this.DevAddr;}
			set {this.DevAddr=value;}
		}
		//--------------------------------
		//--------------------------------
		public void Set_KbdHook(byte val)
		{
			// Acts only on a real change. The value is capped to the last OnOff index, and any
			// nonzero value starts the keyboard hook while zero stops it. Hook must already be
			// assigned, or the call fails.
			if (val!=this.KbdHook)
			{
				if (val >= Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length - 1);

				if (val>0) Hook.Start(); else Hook.Stop(); 
			
				this.KbdHook=val;
			}
		}
		public byte Get_KbdHook()
		{
			return this.KbdHook;
		}
		public string Get_strKbdHook()
		{
			return Constants_Enums.OnOff[this.KbdHook];
		}
		//--------------------------------
		public void Set_Language(byte val)
		{
			// Any value above 1 becomes 1, so only two language codes are ever stored.
			if (val>1) val = 1;
			this.Language=val;
		}
		public byte Get_Language()
		{
			return this.Language;
		}
		//--------------------------------
		public bool ChanValEmul
		{
			get{return this.prChanValEmul;}
			// Logs on every assignment, including one that repeats the current value.
			set
			{
				if (value) Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Включен режим эмуляции значений каналов",0));
				else Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Выключен режим эмуляции значений каналов",0));
				this.prChanValEmul=value;
			}
		}
		//--------------------------------
		public bool PenUstValEmul
		{
			// Logs on every assignment, as ChanValEmul does. Get_ returns the private backing
			// flag.
			set
			{
				if (value) Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Включен режим тестирования уставок",0));
				else Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Выключен режим тестирования уставок",0));
				this.prPenUstValEmul=value;
			}
			get{return this.prPenUstValEmul;}
		}
		//--------------------------------
		public void Set_StartScreen(byte val)
		{
			// With no screens, the request is ignored. Otherwise an index past the end is pulled
			// back to the last screen; with 3 screens, 7 becomes 2.
			if (this.Screen.Count==0) return;
			if (val >= this.Screen.Count) val=(byte)(this.Screen.Count-1);
			this.StartScreen=val;
		}
		public byte Get_StartScreen()
		{
			return this.StartScreen;
		}
		public string Getstr_StartScreen()
		{
			// StartScreen can point past the list if screens were removed after it was set, so the
			// index is checked before the cast and a fixed text is returned instead.
			if (this.StartScreen<this.Screen.Count) return ((ScreenClass)(Screen[this.StartScreen])).Name;
			else return "Нет";
		}
		//--------------------------------
		public void Set_ActiveScreen(byte val)
		{
			// Uses the same empty-list and clamping rule as Set_StartScreen.
			if (this.Screen.Count==0) return;
			if (val >= this.Screen.Count) val=(byte)(this.Screen.Count - 1);
			this.ActiveScreen=val;
		}
		public byte Get_ActiveScreen()
		{
			return (byte)this.ActiveScreen;
		}
		//--------------------------------
		public void Set_TypeOfScreenData(byte val)
		{
			// The value is capped to the last TypeOfScreenDataList entry. TypeOfScreenData_new is
			// raised only on a real change.
			if (val>=Constants_Enums.TypeOfScreenDataList.Length) val=(byte)(Constants_Enums.TypeOfScreenDataList.Length-1);
			if (this.TypeOfScreenData!=val) this.TypeOfScreenData_new=true;
			// The archive panel on the main form follows the mode: type 0 hides it, and any other
			// type shows it, even when the value did not change.
			this.TypeOfScreenData=val;
			
			// переключить архив
			if (TypeOfScreenData == 0)
				MainForm.MForm.ArhivPnl.Visible = false;
			else
				MainForm.MForm.ArhivPnl.Visible = true;					
		}
		public byte Get_TypeOfScreenData()
		{
			return (byte)this.TypeOfScreenData;
		}
		//--------------------------------
		public string PrjName
		{
			get{return this.pPrjName;}
			// PrjName_New is raised only when the project name really changes.
			set
			{
				if (value!=this.pPrjName)
				{
					this.pPrjName=value;
					this.PrjName_New=true;
				}
			}
		}
		//--------------------------------
		public bool EndOfMemory
		{
			get{return this.pEndOfMemory;}
			// Acts only on a transition. Entering the full state logs two warning events, and
			// leaving it logs one release event.
			set
			{
				if (value!=this.pEndOfMemory)
				{
					this.pEndOfMemory=value;
					if (value)
					{
						Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("==== Критическое заполнение памяти. Регистрация приостановлена.",0));
						Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("==== Выполните удаление старых архивов/конфигураций.",0));
					}
					else Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Память освобождена после критического заполнения",0));
				}
			}
		}
		//--------------------------------
		public bool Get_StorageSize()
		{
			// Holding the DataBase lock keeps the free-space query from overlapping database work
			// on the storage card.
			StorageCard.DiskFreeSpace spc;
			try
			{
				lock(this.DataBase)
				{
					spc=StorageCard.GetDiskFreeSpace(Constants_Enums.StorageDir);
					this.TotalBytes=spc.TotalBytes;
					this.FreeBytes=spc.TotalFreeBytes;
				}
			}
			catch{return false;}
			// Any exception during the query returns false and leaves TotalBytes and FreeBytes at
			// their previous values.
			return true;
		}		
		//--------------------------------
		public bool Get_OldDbSize()
		{
			// Delegates to DataBase.GetSize with selector 1 and writes the size straight into
			// OldDbSize. The returned bool reports success.
			return DataBase.GetSize((byte)1, out OldDbSize);
		}
		//--------------------------------
		//--------------------------------
		public void Set_ScreenScroll(byte val)
		{
			// Unlike most setters here, an out-of-range index resets to 0 rather than being
			// clamped to the last entry.
			if (val >= Constants_Enums.ScreenScroll.Length) val=0;
			ScreenScroll=val;
		}
		public byte Get_ScreenScroll()
		{
			return this.ScreenScroll;
		}
		public string Getstr_ScreenScroll()
		{
			return Constants_Enums.ScreenScroll[this.ScreenScroll];
		}
		//--------------------------------
		//--------------------------------
		public void Set_SWtime(byte val)
		{
			// An out-of-range value becomes 0, which disables daylight saving. Registry and clock
			// updates happen only on a real change.
			if (val >= Constants_Enums.OnOff.Length) val=0;
			if (this.SWtime!=val)
			{
				this.SWtime=val;
				if (val==0)
				{
					// disable
					RegistryKey key;
					// CreateSubKey opens the key or creates it, then AutoDST and HomeDST are
					// written as the same flag before the key is closed.
					key=Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\Clock");
					key.SetValue("AutoDST",0);
					key.SetValue("HomeDST",0);
					key.Close();
					// After the registry is written, the running clock is also told to apply the
					// daylight-saving flag, so the change takes effect without a restart.
					Menu.Time.SetDaylightTime(0);
				}
				else
				{
					// enable
					RegistryKey key;
 					key=Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\Clock");
					key.SetValue("AutoDST",1);
					key.SetValue("HomeDST",1);
					key.Close();
					Menu.Time.SetDaylightTime(1);
				}
			}
		}
		public byte Get_SWtime()
		{
			return this.SWtime;
		}
		public string Getstr_SWtime()
		{
			return Constants_Enums.OnOff[this.SWtime];
		}
		//--------------------------------
		//--------------------------------
		public void Set_ScrSaveOnEvent(byte val)
		{
			if (val >= Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length - 1);
			this.ScrSaveOnEvent=val;
		}
		public byte Get_ScrSaveOnEvent()
		{
			return this.ScrSaveOnEvent;
		}
		public string Get_strScrSaveOnEvent()
		{
			return Constants_Enums.OnOff[this.ScrSaveOnEvent];
		}
		//--------------------------------
		public void AddEventObject(int i, int j)
		{
			// Locks this instance so that ScreenSaverRefresh, which takes the same lock, never
			// sees a half-built EventObject.
			lock(this)
			{
				int ind=-1;
				// A negative index on either side returns early and keeps the previous
				// EventObject.
				if ((j<0) || (i<0)) return;
				this.EventObject=new DPenClass(i,j,this);
				// удаляем часть имени до символа '|' включительно
				ind=this.EventObject.Name.IndexOf('|');
				if ((ind!=-1)&&(ind+1<this.EventObject.Name.Length))
					this.EventObject.Name = this.EventObject.Name.Substring(ind+1);
			}
		}
		/// <summary>
		/// Returns an empty string when no event object has been chosen.
		/// </summary>
		public string Get_strEventObject()
		{
			if (this.EventObject!=null) return this.EventObject.Name;
			else return "";
		}
		//--------------------------------
		//--------------------------------
		public void Set_ScrSaveOnTime(byte val)
		{
			if (val >= Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length - 1);
			this.ScrSaveOnTime=val;
		}
		public byte Get_ScrSaveOnTime()
		{
			return this.ScrSaveOnTime;
		}
		public string Get_strScrSaveOnTime()
		{
			return Constants_Enums.OnOff[this.ScrSaveOnTime];
		}
		//--------------------------------
		public void Set_WaitTime(string val)
		{
			byte err=0;
			byte k=0;
			k=StrToByte(Convert.ToString(val),out err);
			// Only minute counts from 1 to 60 are stored, so KeyWasPressed never computes a zero
			// or negative delay.
			if ((k>=1)&&(k<61)&&(err==0)) this.WaitTime=k;
		}
		public string Get_strWaitTime()
		{
			return this.WaitTime.ToString();
		}
		//--------------------------------
		public void KeyWasPressed()
		{
			lock(this)
			{
					// Sets the screen-saver deadline to now plus WaitTime minutes. With WaitTime 5
					// at 10:00, TimeToOff becomes 10:05.
					this.TimeToOff=this.Now_Time.AddMinutes((double)this.WaitTime);
			}
		}
		//--------------------------------
		public void ScreenSaverRefresh()
		{
			// state means the screen should be lit. It starts false, and each rule below can only
			// turn it on.
			bool state=false;
			lock(this)
			{
				
				// немного странно но так как в скринсейвере есть кнопки запрещающие переключения
				//и ненадо отображать информацию об авторизованном пользователе поэтому так
				if (!MainForm.MForm.MenuMode)
				{
					// With both screen-saver modes off, the screen stays lit.
					if ((this.ScrSaveOnEvent==0) && (this.ScrSaveOnTime==0))	state=true;
					// In event mode, the screen is lit while the watched object exists and its
					// value is above zero.
					if (this.ScrSaveOnEvent==1)	
					{
						if ((this.EventObject!=null) && (this.EventObject.GetNamesObject()!=null) 
							&& (this.EventObject.GetNamesObject().pValue>0)) state=true;
					}
					// In time mode, the screen stays lit until the TimeToOff deadline set by
					// KeyWasPressed. This rule is checked only if the event rule has not already
					// lit it.
					if ((!state) && (this.ScrSaveOnTime==1) && (this.TimeToOff>this.Now_Time))
						state=true;
				}
				else 
				{
					// In menu mode, the screen is always kept lit.
					state=true;
				}
				// Outputs are switched only on a change of state. ScreenSaverState is still
				// updated when oCOM is null; the hardware is just not touched then.
				if (this.ScreenSaverState!=state)
				{
					this.ScreenSaverState=state;
					if (this.oCOM!=null)
					{
						if (state) this.FireScreen();
						else this.OffScreen();
					}
				}
			}
		}
		//--------------------------------
		public void FireScreen()
		{
			// A brightness outside 1 to 9 is replaced by 9 and stored back before "LIGHT_n" is
			// sent to COM3. For example, level 0 sends LIGHT_9.
			if (this.oCOM!=null) this.oCOM.Set_DTR();
			if ((this.ScreenBrightLevel<1) || (this.ScreenBrightLevel>9)) this.ScreenBrightLevel = 9;
			if (this.COM3!=null) this.COM3.Transmit("LIGHT_"+this.ScreenBrightLevel.ToString());
		}
		//--------------------------------
		public void OffScreen()
		{
			// Undoes FireScreen: it clears DTR and sends level 0 to COM3.
			if (this.oCOM!=null) this.oCOM.Clr_DTR();
			if (this.COM3!=null) this.COM3.Transmit("LIGHT_0");
		}
		//--------------------------------
		//--------------------------------
		public void Set_BlockLength(string val)
		{
			byte err=0;
			byte k=0;
			k=StrToByte(Convert.ToString(val),out err);
			// Values below 60 are raised to 60 before the parse check, so a clean parse never
			// stores a block shorter than 60.
			if (k<60) k=60;
			if (err==0) this.BlockLength=k;
		}
		//--------------------------------
		public void Set_Precision(string val)
		{
			byte err=0;
			double k=0;
			k=StrToFloat(Convert.ToString(val),out err);
			// Only values strictly between 0 and 1 are accepted; 0, 1 and parse failures are
			// ignored.
			if ((k>0d)&&(k<1d)&&(err==0)) this.Precision=k;
		}
		//--------------------------------
		public void Set_CompressDataEnable(byte val)
		{
			// Values past the OnOff list are capped to its last index.
			if (val >= Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length - 1);
			this.CompressDataEnable=val;
		}
		public byte Get_CompressDataEnable()
		{
			return this.CompressDataEnable;
		}
		//--------------------------------
		public bool RegOnLine
		{
			get{return this.tRegOnLine;}
			set
			{
				// Acts only on a real change. A marker entry is written into each pen's buffer
				// before the flag is switched.
				if (this.tRegOnLine!=value)
				{
					if (value)
					{
						Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Включена типовая регистрация",0));
					}
					else
					{
						Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Выключена типовая регистрация",0));
					}
					// Locks are taken in this order: the pen list first, then each pen's arDB.
					// Other code that takes both should keep the same order.
					lock(this.Pen.SyncRoot)
					{
						foreach (PenClass TmpPen in this.Pen)
						{
							lock(TmpPen.arDB.SyncRoot)
							{
								// The marker holds the current time, the value -11111 and the code
								// 191. The buffer is then cut to its newest 300 entries by
								// dropping the oldest, and its capacity is trimmed.
								TmpPen.arDB.Add(new DB.PenData(this.Now_Time,-11111d,191));
								// на всякий пожарный
								while ((TmpPen.arDB.Count)>300)	TmpPen.arDB.RemoveAt(0);
								TmpPen.arDB.TrimToSize();
							}
						}
					}
					// The flag changes only after every pen has received its marker.
					this.tRegOnLine = value;
				}
			}
		}
		//--------------------------------
		public void Set_DataConstSave(byte val)
		{
			// Values past the OnOff list are capped to its last index.
			if (val >= Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length - 1);

			// Turning constant saving on switches off button, alarm and time saving, so the two
			// kinds of saving are never active together.
			if (val > 0)
			{
				this.DataButtonSave = 0;
                this.DataAlarmSave = 0;
                this.DataTimeSave = 0;
			}

			this.DataConstSave=val;
		}
		public byte Get_DataConstSave()
		{
			return this.DataConstSave;
		}
		public string Get_strDataConstSave()
		{
			return Constants_Enums.OnOff[this.DataConstSave];
		}
		//--------------------------------
		public void Set_DataButtonSave(byte val)
		{
			// Turning button saving on switches off constant saving, keeping the two exclusive.
			if (val >= Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length - 1);

			if (val > 0)
			{
				this.DataConstSave = 0;
			}
					
			// только при реальном изменении
			if (val != this.DataButtonSave)
		{
			// On a real change, the pending NeedToButtonSave request is cleared along with the new
			// value.
			this.NeedToButtonSave = false;
                this.DataButtonSave = val;
            }
        }
		public byte Get_DataButtonSave()
		{
			return this.DataButtonSave;
		}
		public string Get_strDataButtonSave()
		{
			return Constants_Enums.OnOff[this.DataButtonSave];
		}
		//--------------------------------
		public bool ALARM
		{
			get
			{
				// Only the first Event entry is checked. An empty list reports no alarm.
				if ((this.Event.Count>0) && (((EventClass)(this.Event[0])).Event)) return true;
				else return false;
			}
		}
		//--------------------------------
		public void Set_DataAlarmSave(byte val)
		{
			if (val >= Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length - 1);
			// Alarm saving switches off constant saving when it is enabled. The value is capped to
			// the OnOff range first.
			if (val > 0)
			{
				this.DataConstSave = 0;
			}
			if (val != this.DataAlarmSave)
			{
				this.DataAlarmSave = val;
			}
		}
		public byte Get_DataAlarmSave()
		{
			return this.DataAlarmSave;
		}
		public string Get_strDataAlarmSave()
		{
			return Constants_Enums.OnOff[this.DataAlarmSave];
		}
		//--------------------------------
		public void Set_DataTimeSave(byte val)
		{
			if (val >= Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length - 1);

			// Time saving follows the same rule: enabling it clears constant saving.
			if (val > 0) this.DataConstSave = 0;

			this.DataTimeSave=val;
		}
		public byte Get_DataTimeSave()
		{
			return this.DataTimeSave;
		}
		public string Get_strDataTimeSave()
		{
			return Constants_Enums.OnOff[this.DataTimeSave];
		}
		//--------------------------------
		public void Set_onTime(TimeSpan val)
		{
			this.onTime=val;
		}
		public TimeSpan Get_onTime()
		{
			return this.onTime;
		}
		public string Get_stronTime()
		{
			return this.onTime.ToString();
		}
		//--------------------------------
		public void Set_offTime(TimeSpan val)
		{
			this.offTime=val;
		}
		public TimeSpan Get_offTime()
		{
			return this.offTime;
		}
		public string Get_stroffTime()
		{
			return this.offTime.ToString();
		}
		//--------------------------------
		public bool RegOnLineF
		{
			get{return this.tRegOnLineF;}
			// Switches only the flag and logs the change. Unlike RegOnLine, it writes no markers
			// into the pen buffers.
			set
			{
				if (this.tRegOnLineF!=value)
				{
					if (value)
					{
						Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Включена ускоренная регистрация",0));
					}
					else
					{
						Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Выключена ускоренная регистрация",0));
					}
					this.tRegOnLineF=value;
				}
			}
		}
		//--------------------------------
		public void Set_DataAlarmSaveF(byte val)
		{
			// Values past the OnOff list are capped to its last index.
			if (val >= Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length - 1);
			this.DataAlarmSaveF=val;
		}
		public byte Get_DataAlarmSaveF()
		{
			return this.DataAlarmSaveF;
		}
		public string Get_strDataAlarmSaveF()
		{
			return Constants_Enums.OnOff[this.DataAlarmSaveF];
		}
		//--------------------------------
		public void Set_DataAlarmSaveMode(byte val)
		{
			// The mode is capped to the last DataAlarmSaveMode entry. ALARMfast treats 0 as the
			// setpoint mode and any other value as the constant mode.
			if (val >= Constants_Enums.DataAlarmSaveMode.Length) val=(byte)(Constants_Enums.DataAlarmSaveMode.Length - 1);
			this.DataAlarmSaveMode=val;
		}
		public byte Get_DataAlarmSaveMode()
		{
			return this.DataAlarmSaveMode;
		}
		public string Get_strDataAlarmSaveMode()
		{
			return Constants_Enums.DataAlarmSaveMode[this.DataAlarmSaveMode];
		}
		//--------------------------------
		public bool ALARMfast
		{
			get
			{
				// Only Event[0] is examined. With no events, the property returns false.
				if (this.Event.Count>0)
				{
					EventClass TmpEventClass=(EventClass)(this.Event[0]);

					DateTime TmpTime = this.Now_Time;
					// In mode 0, the window opens at onEvent and lasts PostTimeF, whether or not
					// the event is still active.
					if (this.DataAlarmSaveMode==0)
					{
						// по типу уставка
						if (TmpEventClass.onEvent>TmpTime) TmpEventClass.onEvent=TmpTime;
						// A stored onset later than now, which happens after a backward clock
						// jump, is first pulled back to now. With onEvent 10:00 and PostTimeF 5
						// minutes, 10:04 gives true and 10:06 gives false.
						DateTime stime=TmpEventClass.onEvent.Add(this.PostTimeF);
						if (stime.CompareTo(TmpTime)>=0) return true;
					}
					else
					{
						// по типу посоянка
						if (TmpEventClass.Event) return true;
						else
						{
							// In the other mode, the property stays true while the event is active
							// and for PostTimeF after offEvent. A future offEvent is clamped to
							// now first.
							if (TmpEventClass.offEvent>TmpTime) TmpEventClass.offEvent=TmpTime;
							if (TmpEventClass.offEvent.Add(this.PostTimeF).CompareTo(TmpTime)>=0) return true;
						}
					}
				}
				return false;
			}
		}
		//--------------------------------
		public void Set_DataTimeSaveF(byte val)
		{
			if (val >= Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length - 1);
			this.DataTimeSaveF=val;
		}
		public byte Get_DataTimeSaveF()
		{
			return this.DataTimeSaveF;
		}
		public string Get_strDataTimeSaveF()
		{
			return Constants_Enums.OnOff[this.DataTimeSaveF];
		}
		//--------------------------------
		public void Set_onTimeF(TimeSpan val)
		{
			this.onTimeF=val;
		}
		public TimeSpan Get_onTimeF()
		{
			return this.onTimeF;
		}
		public string Get_stronTimeF()
		{
			return this.onTimeF.ToString();
		}
		//--------------------------------
		public void Set_offTimeF(TimeSpan val)
		{
			this.offTimeF=val;
		}
		public TimeSpan Get_offTimeF()
		{
			return this.offTimeF;
		}
		public string Get_stroffTimeF()
		{
			return this.offTimeF.ToString();
		}
		//--------------------------------
		public void Set_PredTimeF(TimeSpan val)
		{
			this.PredTimeF=val;
		}
		public TimeSpan Get_PredTimeF()
		{
			return this.PredTimeF;
		}
		public string Get_strPredTimeF()
		{
			return this.PredTimeF.ToString();
		}
		//--------------------------------
		public void Set_PostTimeF(TimeSpan val)
		{
			this.PostTimeF=val;
		}
		public TimeSpan Get_PostTimeF()
		{
			return this.PostTimeF;
		}
		public string Get_strPostTimeF()
		{
			return this.PostTimeF.ToString();
		}
		//--------------------------------
		public void Set_OutCOM_BaudRate(byte val)
		{
			// The value is capped to the ComSpeed range. The index is stored and logged only if
			// the port accepts the new speed; on failure the old index stays.
			if (val >= Constants_Enums.ComSpeed.Length) val=(byte)(Constants_Enums.ComSpeed.Length - 1);
			if (this.oCOM!=null)
			{
				if (this.oCOM.SetBaudRate(Constants_Enums.ComSpeed[val]))
				{
					Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Изменена скорость обмена по СОМ-порту прибора: "+Constants_Enums.ComSpeedArray[this.OutCOM_BaudRate]+" >> "+Constants_Enums.ComSpeedArray[val],0));
					this.OutCOM_BaudRate=val;
				}
				// DTR is raised again whether or not the speed change worked.
				this.oCOM.Set_DTR();
			}
		}
		public void SetM_OutCOM_BaudRate(byte val)
		{
			// This is the menu version. It can also retune external MODBUS devices before the
			// instrument's own port changes speed.
			if (val >= Constants_Enums.ComSpeedArray.Length) val=(byte)(Constants_Enums.ComSpeedArray.Length - 1);
			if (this.oCOM!=null)
			{
				// External devices are reprogrammed only when external work is enabled and the
				// port runs MODBUS.
				if (this.ExtDevEn==1 && this.OutCOM_Protocol==ProtocolType.MODBUS)
				{
					// Nothing is sent to the devices unless the user confirms the dialog. The port
					// speed is changed below in either case.
					if (MainForm.MForm.Message.ShowDialog(Constants_Enums.ChangeBaudText,Constants_Enums.ChangeBaudCaption,0)==System.Windows.Forms.DialogResult.Yes)
					{
						byte err=0;
						// Register 1033 receives the speed index plus one. For example, index 2 is
						// written as 3.
						ushort[]tdata=new ushort[1] {(ushort)(val+1)};
						// Each external peripheral on the same protocol is written while the port
						// still runs at the old speed, so it can understand the request. The
						// per-device err result is not checked.
						foreach(PeriferalsClass TmpPer in this.Periferals)
						{
							if (TmpPer.ExternalDevice && this.OutCOM_Protocol==TmpPer.OutCOM_Protocol)
								this.oCOM.WriteRegisters10(TmpPer.Address,1033,(ushort)1,tdata,ref err);
						}
					}
				}
				// Only after the peripherals are written does the local port switch speed. The
				// index is stored only on success.
				if (this.oCOM.SetBaudRate(Constants_Enums.ComSpeed[val]))
				{
					Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Изменена скорость обмена по СОМ-порту прибора: "+Constants_Enums.ComSpeedArray[this.OutCOM_BaudRate]+" >> "+Constants_Enums.ComSpeedArray[val],0));
					this.OutCOM_BaudRate=val;
				}
				this.oCOM.Set_DTR();
			}
		}
		
		public byte Get_OutCOM_BaudRate()
		{
			return this.OutCOM_BaudRate;
		}
		public string Getstr_OutCOM_BaudRate()
		{
			return Constants_Enums.ComSpeedArray[this.OutCOM_BaudRate];
		}
		//--------------------------------
		public void Set_OutCOM_Parity(byte val)
		{
			// The value is capped to the parity list. The port is touched only when the value
			// differs and oCOM exists.
			if (val >= Constants_Enums.ComParityArray.Length) val=(byte)(Constants_Enums.ComParityArray.Length - 1);
			if ((this.OutCOM_Parity!=val) && (this.oCOM!=null))
			{
				// The new parity is set on the port and then applied by reopening the active
				// protocol. If that fails, the port's parity is put back to the stored value, so
				// the port and the field stay in step.
				this.oCOM.Parity=val;
				if (this.oCOM.SetPortActiveProtocol(this.OutCOM_Protocol))
				{
					Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Изменён паритет в настройках СОМ-порта прибора: "+Constants_Enums.ComParityArray[this.OutCOM_Parity]+" >> "+Constants_Enums.ComParityArray[val],0));
					this.OutCOM_Parity=val;
				}
				else this.oCOM.Parity = this.OutCOM_Parity;
			}
		}
		//--------------------------------
		public string Getstr_OutCOM_Parity()
		{
			return Constants_Enums.ComParityArray[this.OutCOM_Parity];
		}
		//--------------------------------
		public void Set_OutCOM_StopBits(byte val)
		{
			if (val >= Constants_Enums.ComStopBitArray.Length) val=(byte)(Constants_Enums.ComStopBitArray.Length - 1);
			if ((this.OutCOM_StopBits!=val) && (this.oCOM!=null))
			{
				// Uses the same try-and-roll-back sequence as Set_OutCOM_Parity, applied to the
				// stop bits.
				this.oCOM.StopBits=val;
				if (this.oCOM.SetPortActiveProtocol(this.OutCOM_Protocol))
				{
					Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Изменено число стоп бит в настройках СОМ-порта прибора: "+Constants_Enums.ComStopBitArray[this.OutCOM_StopBits]+" >> "+Constants_Enums.ComStopBitArray[val],0));
					this.OutCOM_StopBits=val;
				}
				else this.oCOM.StopBits = this.OutCOM_StopBits;
			}
		}
		//--------------------------------
		public string Getstr_OutCOM_StopBits()
		{
			return Constants_Enums.ComStopBitArray[this.OutCOM_StopBits];
		}
		//--------------------------------
		public void Set_OutCOM_Protocol(byte val)
		{
			if (val >= Constants_Enums.ComProtocolArray.Length) val=(byte)(Constants_Enums.ComProtocolArray.Length - 1);
			// The protocol is stored and logged only if the port switches to it successfully.
			// Otherwise the port and the field keep the old protocol.
			if ((this.OutCOM_Protocol!=(ProtocolType)val) && (this.oCOM!=null))
			{
				if (this.oCOM.SetPortActiveProtocol((ProtocolType)val))
				{
					Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Изменён тип протокола обмена СОМ-порта прибора: "+Constants_Enums.ComProtocolArray[(int)this.OutCOM_Protocol]+" >> "+Constants_Enums.ComProtocolArray[val],0));
					this.OutCOM_Protocol=(ProtocolType)val;
				}
			}
		}
		//--------------------------------
		public string Getstr_OutCOM_Protocol()
		{
			return Constants_Enums.ComProtocolArray[(int)this.OutCOM_Protocol];
		}
		//--------------------------------
		public void Set_SlotCount(string val)
		{
			byte err;
			int k=0;
			k=StrToInt(Convert.ToString(val),out err);
			// Only slot counts from 1 to 254 that parse cleanly are stored.
			if ((k>0)&&(k<255)&&(err==0)) this.SlotCount=(byte)k;
		}
		//--------------------------------
		public void Set_MinAddrSearch(string val)
		{
			byte err=0;
			byte k=0;
			k=(byte)StrToInt(Convert.ToString(val),out err);
			if (err==0)
			{
				// The lower search bound is capped at 246 and never exceeds MaxAddrSearch. With
				// Max 10, entering 20 gives Min 10.
				if (k>246) k=246;
				this.MinAddrSearch=k;
				if (this.MinAddrSearch>this.MaxAddrSearch) this.MinAddrSearch=this.MaxAddrSearch;
			}
		}
		//--------------------------------
		public string Getstr_MinAddrSearch()
		{
			return this.MinAddrSearch.ToString();
		}
		//--------------------------------
		public void Set_MaxAddrSearch(string val)
		{
			byte err=0;
			byte k=0;
			k=(byte)StrToInt(Convert.ToString(val),out err);
			if (err==0)
			{
				if (k>247) k=247;
				this.MaxAddrSearch=k;
				// The upper bound is capped at 247 and never falls below MinAddrSearch. With Min
				// 30, entering 20 gives Max 30.
				if (this.MaxAddrSearch<this.MinAddrSearch) this.MaxAddrSearch=this.MinAddrSearch;
			}
		}
		//--------------------------------
		public string Getstr_MaxAddrSearch()
		{
			return this.MaxAddrSearch.ToString();
		}
		//--------------------------------
		public void Set_ErrMissingCount(string val)
		{
			byte err;
			int k=0;
			k=StrToInt(Convert.ToString(val),out err);
			// Only counts from 1 to 199 that parse cleanly are stored.
			if ((k>0)&&(k<200)&&(err==0)) this.ErrMissingCount=(byte)k;
		}
		//--------------------------------
		public void Set_ExtDevEn(byte val)
		{
			// Any nonzero value above 1 becomes 1, so only 0 and 1 are stored.
			// SetM_OutCOM_BaudRate checks for 1.
			if (val>1) val=1;
			if (this.ExtDevEn!=val)
			{
				this.ExtDevEn=val;
			}
		}
		public byte Get_ExtDevEn()
		{
			return this.ExtDevEn;
		}
		public string Getstr_ExtDevEn()
		{
			return Constants_Enums.OnOff[this.ExtDevEn];
		}
		//--------------------------------

	}
	#endregion
}
