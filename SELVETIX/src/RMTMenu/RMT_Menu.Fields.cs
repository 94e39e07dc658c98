using System.Windows.Forms;

using OpenNETCF.Drawing;
using OpenNETCF.Runtime;
using SELVETIX.Variables;
using Menu;

namespace RMTMenu
{
	/// <summary>
	/// Форма разработаной менюшки для прибора
	/// </summary>
	public partial class RMT_Menu
	{
		/// <summary>
		/// These fields are read once when the menu object is constructed, so MForm and its Device
		/// and AccessC must already be set by then.
		/// </summary>
		private SELVETIX.Variables.DeviceVariables Device = SELVETIX.MainForm.MForm.Device;
		private SELVETIX.Variables.Identify_User_class AccessC = SELVETIX.MainForm.MForm.AccessC;

        /// <summary>
        /// All of these forms are created together with the menu and stay alive as long as it does,
        /// not each time a panel opens.
        /// </summary>
        Menu.VirtualKeyboard.VirtualKeyboardFullForm Keyboard = new Menu.VirtualKeyboard.VirtualKeyboardFullForm(); // Электронная клавиатура
        /// <summary>
        /// Форма для вывода и удаления сообщений
        /// </summary>
        public SELVETIX.MessageForm Message = new SELVETIX.MessageForm();	// Форма для вывода и удаления сообщений
        private Menu.AddDiskrDataForm AddDiskrForm = new Menu.AddDiskrDataForm();	// Форма ввода данных для добавления нового устройства
        private Menu.AddDataForPenForm AddDataForm = new Menu.AddDataForPenForm();	// Форма ввода данных для добавления нового устройства
        private Menu.TimeSForm TimeSelForm = new Menu.TimeSForm();	// Форма для работы со временем (панель в форме)
        private Menu.TimeForm DateTimeSelForm = new Menu.TimeForm();	// Форма для работы с временем и датой (панели в форме)
        /// <summary>
        /// Форма для доступа к архиву событий
        /// </summary>
        public Menu.ArhivFindForm ArhivFindWindow = new Menu.ArhivFindForm();
		private Menu.MemoryStateForm MSF = new Menu.MemoryStateForm();	// Форма элементов на экране
        private Menu.ReportViewForm ReportViewPanel = new Menu.ReportViewForm();	// Форма для просмотра фрагментов отчета до печати
		/// <summary>
		/// A single search dialog is kept, so each search reuses it and its progress is reset when
		/// it repaints.
		/// </summary>
		private Menu.FindMenuForm FindForm = new Menu.FindMenuForm();	// Форма поиска диагностическим запросом подключённых устройств СПА-ГТ39/ГТ50
		private string NewPrjName = "";	// Имя нового проекта
		private string NewUSBName = "default";	// Новое имя накопителя
		private Menu.VIPProperties VIP = new Menu.VIPProperties();	// Форма для просмотра конфигурации выделенного устройства
        private Menu.KeyboardTestForm KeyboardTest = new Menu.KeyboardTestForm(null);	// Форма для проверки клавиатуры прибора (нажатия клавиш)
        private Menu.DVVTestForm DVVTest = new Menu.DVVTestForm();	// Форма для проверки дискретного входа ДВВ - моргание книгой

	}	// OF CLASS RMT_Menu
}	// END OF NAMESPACE
