using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Net.Sockets;
using Menu;


namespace SELVETIX.Variables
{
	public partial class DeviceVariables : NamesClass
	{
		public byte Type					= 46;
		public string DeviceType			= "[46]PMT 5901";
		public string ZavNumber				= "123456";

		#region Настройка регистратора

		//Параметры подключений
		private byte DevAddr				= 1;
		//Параметры работы проекта
		private string pPrjName				= Constants_Enums.DefaultPrjName;
		/// <summary>
		/// The critical levels are kept in order: 80 &lt; 90 &lt; 97.
		/// </summary>
		public byte uCriticalSize			= 80;				// процент заполнения, уровень свободной памяти, до которого программа обеспечивает нормальное функционирование
		public byte HDDCriticalSize			= 90;
		public byte HDDVeryCriticalSize		= 97;
		public byte DBCriticalSize			= 97;
		public bool LowDBMemory;

		//Служебные параметры
		public long TotalBytes				= 1000000000;		//Всего места на жёстком диске
		public long FreeBytes				= 1000000000;		//Свободно байт на жёстком диске
		public long OldDbSize;									//Размер скопированных архивов, подлежащих удалению
		public DateTime NextScreenSwitchTime= Time.GetDateTime();	//Следующее время переключения страниц
		public byte SWtime					= 1;		// период переключения экранов, с.
		public byte WaitTime				= 10;		// период выхода в ПЭ0 при отсутствии на входе при нажатии кнопки разблокировки, с
		public bool ScreenSaverState		= true;		// состояние ScreenSaver'a
		public byte ScreenBrightLevel		= 9;		// состояние яркости экрана
		private DateTime TimeToOff			= Time.GetDateTime();	// время, по истечении которого регистратор уходит в неактивное состояние, -

		public string TEXT					= "";		// текст пользховательского экрана
		public byte BlockLength				= 120;		// размер блока цифрового файла журнала работы, s
		public double Precision				= 0.00001;	// точность сравнения (дельта) текущих значений с предыдущими
		public byte CompressDataEnable		= 1;		// признак того, что нужно записывать файл с цифровыми данными сжатыми архиватором
		public TimeSpan onTime				= new TimeSpan(0,0,0);// время включения патрона
		public TimeSpan offTime				= new TimeSpan(0,0,0);// время выключения патрона
		public byte DataAlarmSaveMode		= 1;		// тип архива цифровых данных единичной аварии
		public TimeSpan onTimeF				= new TimeSpan(0,0,0);// время предварительной записи для цифрового файла срочной аварии
		public TimeSpan offTimeF			= new TimeSpan(0,0,0);// время дополнительной записи для цифрового файла срочной аварии
		public TimeSpan PredTimeF			= new TimeSpan(0,0,0);// время предварительной записи для цифрового файла каждой аварии
		public TimeSpan PostTimeF			= new TimeSpan(0,0,0);// время дополнительной записи для цифрового файла каждой аварии
		/// <summary>
		/// An index into Constants_Enums.ComSpeed, not a rate. It must stay within that array.
		/// </summary>
		public byte OutCOM_BaudRate			= 5;		// скорость внешнего порта
		public byte SlotCount				= 7;		// количество слотов в регистраторе PMT5900
		public byte MinAddrSearch			= 1;		// параметр для поиска периферии, если MinAddrSearch > MaxAddrSearch, то поиск проходит в произвольном порядке
		public byte MaxAddrSearch			= 10;		// -//- 
		public byte ErrMissingCount			= 4;		// количество ошибок при поиске, после которой данный адрос считается пустым		
		/// <summary>
		/// The same index rule as OutCOM_BaudRate applies to InCOM_BaudRate. Serialization leaves
		/// it out, so it keeps this default.
		/// </summary>
		[NonSerialized]
		public byte InCOM_BaudRate			= 9;		// параметры внутреннего порта

		public int  GPIO_exchange_pin		= 149;		// Номер ножки процессора
		
		//Константы
		public int MaxPeriferalsCount	= 60;
		public int MaxUsersCount		= 20;
		public int MaxDataCount			= 60;
		public int MaxPenCount			= 255;
		public int MaxEventCount		= 100;
		public int MaxReportCount		= 42;
		public int MaxScreenCount		= 25;

		public ArrayList Periferals	=new ArrayList();	// Массив периферии, подключенной к записывающему устройству
		public ArrayList Pen		=new ArrayList();	// Массив перьев записывающего устройства
		public ArrayList Event		=new ArrayList();	// Массив аварий записывающего устройства
		public ArrayList Report		=new ArrayList();	// Массив отчётов записывающего устройства
		public ArrayList Screen		=new ArrayList();	// Массив настраиваемых экранов записывающего устройства
		private ArrayList TestScreen	=new ArrayList();

		#endregion

		/// <summary>
		/// Opens both serial ports and reports each step on MainForm.MForm.StartForm. The main form
		/// and its start screen must exist before this object is built.
		/// </summary>
		public DeviceVariables()
		{
			Hook = new HookKbdDLL.UserActivityHook();
			
			WatchDog = new WatchDogClass(this);

			ITsLoadPrjNow = true;
            //Порядок, в котором создаются события и экраны сохранять НЕЛЬЗЯ!!!!!!!!!!!!!!!!!!!!!!!!!!
			Periferals.TrimToSize();
			Pen.TrimToSize();
			Screen.TrimToSize();
			Event.TrimToSize();
            // Event[0] is the catch-all alarm. The next two lines cast Event[0] to EventClass, so
            // this must be the first event added.
            AddEvent("Неизвестная авария");
			((EventClass)Event[0]).Set_Name(Constants_Enums.AlarmStr);
			((EventClass)Event[0]).Set_color(20);
			Set_DeviceName("Регистратор");

			#region Порты ввода-вывода

			//Начало захвата портов
			MainForm.MForm.StartForm.LoadLogAdd("Захват портов...");

			// The network adapter is created before the ports, whether or not they open.
			NetAdapter = new EthernetClass(this);

			COM = new COM_port();
			COM.PortType = false;
			COM.ErrorEvent += new ERROREventHandler(MainForm.MForm.OnCOMPortExchangeError);
			COM.InputEvent += new InputEventHandler(MainForm.MForm.COM_InputEvent);

			// The timeout argument is 1000 here and 0 for the external port. A failed open leaves
			// COM null, and General_thread.Port is assigned only on success. Code using COM must
			// allow for null.
			if(COM.Open(Constants_Enums.COMin, Constants_Enums.ComSpeed[InCOM_BaudRate], 1000) == false)
			{
				COM = null;
			}
			if(COM == null)
			{
				MainForm.MForm.StartForm.LoadLogAdd("Связь с устройствами невозможна. Ошибка порта!");
			}
			else
			{
				Threads.General_thread.Port = COM;
				COM.Clr_DTR();
				MainForm.MForm.StartForm.LoadLogAdd("Внутренний порт открыт. Ок.");
			}

			oCOM = new COM_port();
			oCOM.PortType = true;
			oCOM.ErrorEvent += new ERROREventHandler(MainForm.MForm.OnCOMPortExchangeError);
			oCOM.InputEvent += new InputEventHandler(MainForm.MForm.COM_InputEvent);
			oCOM.ReceiveEvent += new InputEventHandler(Threads.ReceivedParcelAnalize);

			// FireScreen runs only when the external port opened.
			if(oCOM.Open(Constants_Enums.COMout, Constants_Enums.ComSpeed[OutCOM_BaudRate], 0) == false)
			{
				oCOM = null;
			}
			else
			{
			    FireScreen();
			}
			if(oCOM == null)
			{
				MainForm.MForm.StartForm.LoadLogAdd("Связь с внешней программой невозможна. Ошибка СОМ-порта!");
			}
			else
			{
				MainForm.MForm.StartForm.LoadLogAdd("СОМ-порт открыт. Ок.");
				// Panel visibility is read once from the modem lines at start-up. RezervPnl shows
				// with DSR; AccPnl shows when CTS is absent.
				MainForm.MForm.RezervPnl.Visible = oCOM.DSR;
				MainForm.MForm.AccPnl.Visible = ! oCOM.CTS;
			}

			MainForm.MForm.StartForm.LoadLogAdd("Загрузка интерфейса...");

			#endregion
		}

		public SyncObjClass SyncDelPenArhObj = new SyncObjClass();

		public class SyncObjClass
		{
            public SyncObjClass() { }
		}
		
		public DB.BD DataBase = new DB.BD();
		public DateTime ArhDT = DateTime.MinValue;
		public DateTime rNow_Time = Time.GetDateTime();
        public bool MODBUS_AccessDenied	= true;
	}
}
