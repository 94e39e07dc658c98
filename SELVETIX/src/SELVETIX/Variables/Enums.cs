using System.Windows.Forms;

namespace SELVETIX
{
	public delegate void OnKeyPressed(KeyEventArgs e);
	public delegate void VarERROREventHandler(object sender, ErrorEventArgs e);
	public delegate void VarEVENTEventHandler(object sender, EVENTEventArgs e);

	// протокол внешнего СОМ-порта, индекс в Constants_Enums.ComProtocolArray
	public enum ProtocolType {MODBUS, ZalvorioASCII};

	public enum InputSignals {CTS, DSR, RI, DCD};

	// код типа платы (внутренняя шина) или модуля MODBUS
	public enum BoardType : ushort
	{
		ADC = 0x25,				// MT6-01-IA6Ex, аналоговые входы
		RELAY = 0x26,			// дискретные входы/реле
		MVT_ECU = 0x2A,			// OiA6, токовые выходы
		MODBUS_RMT = 0x39,		// EL-4019, 8 аналог. входов
		MODBUS_BARS = 0x3B,		// EL-4015, 6 аналог. входов
		MODBUS_ZALVORIO = 0x3C,	// EL-4024, аналог. выходы
		MODBUS_MP3 = 0x4059,	// EL-4059, дискретные входы
		MODBUS_MTR = 0x4060		// EL-4060, дискр. входы/реле
	};

	// режим отображения пера (PenClass.GMode)
	public enum GraphicMode {OnlyNumeric = 0, OnlyGraphicNoChangeScale = 1};
	public enum IsOnOff : byte {Off = 0, On = 1};

	// EVENTEventArgs.EVENTType уставок
	public enum EVENT_TYPE : byte {OnPenUstManual = 1, OffPenUstManual = 2};
}

namespace SELVETIX.Variables
{
	// значения ReportClass.ReportType
	public static class ReportTypeEnum
	{
		public const byte Sync = Constants_Enums.DATA_AVERAGE;
		public const byte Periodic = Constants_Enums.DATA_OLD_MONTH;
	}
}

namespace Menu
{
	public delegate void AddData_Handler(int i, int j);
}
