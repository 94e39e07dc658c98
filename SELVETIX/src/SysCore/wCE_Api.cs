using System;
using System.Runtime.InteropServices;

namespace SysCore 
{
	
	/// <summary>
	/// Thin wrappers over Windows CE system calls in coredll.dll, aygshell.dll and the board
	/// support library jida.dll.
	/// </summary>
	public class wCE_Api 
	{
		/// <summary>
		/// Action codes for SystemParametersInfo. Get and Set codes come in pairs, and a Set must
		/// be given data laid out the way its Get returns it.
		/// </summary>
		public enum SystemParametersInfoAction:int
		{	
			GetMouse					=	0x0003,
			SetMouse					=	0x0004,	//Функция устанавливает скорости перемещения курсора мыши. 

			SetDeskWallpaper			=	0x0014,	//Функция устанавливает фоновый рисунок рабочего стола на указанный файл. 
			SetDeskPattern				=	0x0015,	//Функция устанавливает узор рабочего стола (фоновый рисунок) в указанный двухцветный узор.

			/// <summary>
			/// With pvParam a four-int array { left, top, right, bottom }, as SetProgrammWorkArea
			/// sends it.
			/// </summary>
			SetWorkArea					=	0x002F,	//Указывает параметры рабочей области. Параметр pvParam должен содержать указатель на структуру
			GetWorkArea					=	0x0030,	//Указывает параметры рабочей области. Параметр pvParam должен содержать указатель на структуру

			GetShowSounds				=	0x0038,	//Указывает состояние флажка опции ShowSounds.
			SetShowSounds				=	0x0039,	//Указывает состояние flag опции ShowSounds.  

			GetWheelScrollLines			=	0x0068,
			SetWheelScrollLines			=	0x0069,	//Функция устанавливает число строк прокрутки для колеса мыши

			/// <summary>
			/// The sticky keys pair takes a STICKYKEYS struct, passed through the ref overload
			/// below.
			/// </summary>
			SPI_GETSTICKYKEYS			=   0x003A,
			SPI_SETSTICKYKEYS			=	0x003B,	//Функция устанавливает значения параметров специальных возможностей приклеивающихся клавиш. 

			GetFontSmoothingContrast	=	0x200C,
			SetFontSmoothingContrast	=	0x200D,	//Получает или устанавливает утонченность контраста текстов

			GetScreenSaveTimeout		=	0x000E,
			SetScreenSaveTimeout		=	0x000F,	//Функция получает или устанавливает значение системного таймера разрешающего экрану перейти в энергосберегающий режим без пользовательского вмешательства

			SetBatteryIdleTimeout		=	0x00FB,	//Функция позволяет программам устанавливать или получать текущее значение тайм аута, которое указывает, how long the device can be idle, not receiving input, while running on battery power, before transitioning to a lower power state.
			GetBatteryIdleTimeout		=	0x00FC,

			SetExternalIdleTimeout		=	0x00FD,	//Функция позволяет программам устанавливать или получать текущее значение тайм аута, которое указывает, how long the device can be idle, not receiving input, while running on external power, before transitioning to a lower power state.
			GetExternalIdleTimeout		=	0x00FE,

			SetWakeupIdleTimeout		=	0x00FF,	//Функция позволяет программам устанавливать или получать текущее значение тайм аута, которое указывает, how long the device can idle, not receiving input, in the wake state after leaving the off state until transitioning to a lower power state.
			GetWakeupIdleTimeout		=	0x0100,

			GetPlatformType				=	0x0101,	//Функция получает строку, содержащую тип платформы для данного устройства.
			GetOemInfo					=	0x0102,	//Функция получает строку, содержащую имя OEM для данной платформы. 
		}
		/// <summary>
		/// Bit flags that may be ORed together. None changes the setting only for the running
		/// session and tells no windows about it.
		/// </summary>
		public enum SystemParametersInfoFlags:int
		{
			None			= 0x00,
			UpdateIniFile	= 0x01,  //Записывает устанавливаемое значение в профайл пользователя и извещает систему об этом.
			SendChange		= 0x02,  //Транслирует WM_SETTINGCHANGE всем окнам верхнего уровня. Этот флаг должен устанавливаться, если он указан для параметра fWinIni. 
		}
		public enum StickyKeysdwFlagsField:int
		{ 
			SKF_STICKYKEYSON	= 0x00000001,
			SKF_AVAILABLE		= 0x00000002,
			SKF_HOTKEYACTIVE	= 0x00000004,

		}
		/// <summary>
		/// cbSize must be set to the struct's size (8 bytes, two UInt32) before the call.
		/// </summary>
		public struct STICKYKEYS
		{
			public UInt32 cbSize;
			public UInt32 dwFlags;
		}
      
		/// <summary>
		/// nCmdShow values for ShowWindow and SHFullScreen.
		/// </summary>
		public static int SW_HIDE = 0;
		public static int SW_SHOW = 1;
		
		//=============================================================
		//								Методы класса
		//=============================================================
		[DllImport("coredll.dll", EntryPoint="KernelIoControl", SetLastError=true)]
		public static extern bool KernelIoControl(
			int dwIoControlCode,
			IntPtr lpInBuf,
			int nInBufSize,
			byte[] lpOutBuf,
			int nOutBufSize,
			ref int lpBytesReturned
			);
      
		/// <summary>
		/// Fields that make up a Windows CE I/O control code: device type in bits 16 and up, access
		/// in bits 14-15, function in bits 2-13, method in bits 0-1.
		/// </summary>
		internal static int METHOD_BUFFERED = 0;
		internal static int FILE_ANY_ACCESS = 0;
		internal static int FILE_DEVICE_HAL = 0x00000101;
		/// <summary>
		/// Works out to (0x101 &lt;&lt; 16) | (0x0F &lt;&lt; 2) = 0x0101003C. This is a static
		/// initializer, so the fields above must stay declared before it or they would still read
		/// as zero.
		/// </summary>
		internal static int IOCTL_HAL_REBOOT = ((FILE_DEVICE_HAL)<<16) | (FILE_ANY_ACCESS<<14) | ((0x0F)<<2) | (METHOD_BUFFERED);

		[DllImport("coredll.dll", EntryPoint="FindWindow", SetLastError=true)]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		[DllImport("coredll.dll", EntryPoint="ShowWindow", SetLastError=true)]
		public static extern IntPtr ShowWindow(IntPtr hwnd, int nCmdShow);
      
		[DllImport("coredll.dll", EntryPoint="MoveWindow", SetLastError=true)]
		public static extern IntPtr MoveWindow(IntPtr hwnd, int X, int Y, int Width, int Height, bool Repaint);
		[DllImport("coredll.dll", EntryPoint="GetSystemMetrics", SetLastError=true)]
		public static extern int GetSystemMetrics(int Param);

		/// <summary>
		/// Four overloads of the same entry point, one for each kind of pvParam: byte array, int
		/// array, string buffer or struct by reference.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint="SystemParametersInfo" , SetLastError=true)]
		public static extern bool SystemParametersInfo (
								wCE_Api.SystemParametersInfoAction Action,
								int uiParam ,
								[In]		byte[] pvParam,
								SystemParametersInfoFlags WinINI);
		[DllImport("coredll.dll", EntryPoint="SystemParametersInfo" , SetLastError=true)]
		public static extern bool SystemParametersInfo (
								wCE_Api.SystemParametersInfoAction Action,
								int uiParam ,
								[In]		int[] pvParam,
								SystemParametersInfoFlags WinINI);
		/// <summary>
		/// The string overload is for the Get calls that return text, such as GetPlatformType and
		/// GetOemInfo; the caller has to pass a buffer long enough to hold the result.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint="SystemParametersInfo" , SetLastError=true)]
		public static extern bool SystemParametersInfo (
								wCE_Api.SystemParametersInfoAction Action,
								int uiParam ,
								[In,Out]	string pvParam,
								SystemParametersInfoFlags WinINI);
		[DllImport("coredll.dll", EntryPoint="SystemParametersInfo" , SetLastError=true)]
		public static extern bool SystemParametersInfo (
								wCE_Api.SystemParametersInfoAction Action,
								int uiParam ,
								[In,Out]	ref STICKYKEYS pvParam,
								SystemParametersInfoFlags WinINI);
		
		/// <summary>
		/// Coordinates are left, top, right, bottom in screen pixels, not a width and height.
		/// Returns false if the system rejects the call; the change is not stored in the user
		/// profile.
		/// </summary>
		public bool SetProgrammWorkArea ( int X1, int Y1, int X2, int Y2)
		{
			int[] WA={ X1, Y1, X2, Y2 };
			return SystemParametersInfo ( 
				wCE_Api.SystemParametersInfoAction.SetWorkArea,0,WA,
				wCE_Api.SystemParametersInfoFlags.None);

		}
		/// <summary>
		/// dwStorePages is a count of memory pages moved between storage and program memory, not a
		/// byte count.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint="SetSystemMemoryDivision" , SetLastError=true)]
		public static extern uint SetSystemMemoryDivision ( uint dwStorePages);
		

		/// <summary>
		/// dwPeriod is the interval that must be refreshed, dwWait the extra grace time before
		/// dwDfltAction runs. All values are in milliseconds.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint="CreateWatchDogTimer" , SetLastError=true)]
		public static extern IntPtr CreateWatchDogTimer(
			[MarshalAs(UnmanagedType.LPWStr)] string pszWatchDogName,  // address of watch-dog timer name 
			uint dwPeriod,       // timeout period, in milliseconds 
			uint dwWait,         // initial timeout period, in milliseconds 
			uint dwDfltAction,   // type of default action 
			uint dwParam,        // value passed to callback function
			uint dwFlags         // flags that control callback function 
			);
		[DllImport("coredll.dll", EntryPoint="SetSystemPowerState" , SetLastError=true)]
		public static extern uint SetSystemPowerState([MarshalAs(UnmanagedType.LPWStr)] string psState, uint StateFlags, uint Options);
		[DllImport("aygshell.dll", EntryPoint="SHFullScreen" , SetLastError=true)]
		public static extern bool SHFullScreen(IntPtr hwnd, int nCmdShow);



		//-------------------------------------------------------------
		//					Jida.DLL
		//-------------------------------------------------------------
		// Initializes DLL interface.  Must be called before any other function is called.
		[DllImport("jida.dll", EntryPoint="JidaDllInitialize", SetLastError=true)]
		public static extern bool JidaDllInitialize();	
		// Uninitializes DLL interface.  Must be called by caller as final step when done using JIDA function calls.
		[DllImport("jida.dll", EntryPoint="JidaDllUninitialize", SetLastError=true)]
		public static extern bool JidaDllUninitialize();	
		// Returns TRUE if DLL is initialized
		[DllImport("jida.dll", EntryPoint="JidaDllIsAvailable", SetLastError=true)]
		public static extern bool JidaDllIsAvailable();

		// Enumerates all boards of the specified type
		[DllImport("jida.dll", EntryPoint="JidaBoardCount", SetLastError=true)]
		public static extern uint JidaBoardCount(
				[MarshalAs(UnmanagedType.LPStr)] string classstr,// LPCTSTR classstr, 
				uint flags	// DWORD flags
				);
		// Opens a board of the specified type
		[DllImport("jida.dll", EntryPoint="JidaBoardOpen", SetLastError=true)]
		public static extern bool JidaBoardOpen(
				[MarshalAs(UnmanagedType.LPStr)] string classstr, 
				uint num, 
				uint flags, 
				ref uint handle
				);
		// Closes a board handle opened by JidaBoardOpen.
		[DllImport("jida.dll", EntryPoint="JidaBoardClose", SetLastError=true)]
		public static extern bool JidaBoardClose(uint handle);
		// Sets watchdog configuration parameters.
		[DllImport("jida.dll", EntryPoint="JidaWDogSetConfig", SetLastError=true)]
		public static extern bool JidaWDogSetConfig(uint handle, uint type, uint timeout, uint delay, uint mode);
		// Triggers selected watchdog timer.
		[DllImport("jida.dll", EntryPoint="JidaWDogTrigger", SetLastError=true)]
		public static extern bool JidaWDogTrigger(uint handle, uint type);
	
	}
}
