/*
 * Declares the menu's shared state: the device variables and user-access object, taken from the
 * main form's static instance, dialog forms that are created as soon as a menu object is built,
 * and submenu panels that start as null. NewPrjName starts empty and NeedUpdateFlag starts false.
 * Message and ArhivFindWindow are public, so code outside the menu can reach them.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using OpenNETCF;
using OpenNETCF.IO;
using OpenNETCF.Threading;
using OpenNETCF.Drawing;
using OpenNETCF.Win32;
using RMT59;
using DebugVALMETRA;
using Menu.VirtualKeyboard;
using MenuVALMETRA;
using RMT.DeviceACC;
using SELVETIX.Variables;
using RMT.Reports;

namespace RMTMenu
{
	public partial class RMT_Menu
	{
		/// <summary>
		/// Field initializers run before any constructor body, so SELVETIX.MainForm.MForm must
		/// already be assigned when the menu is created; otherwise reading Device throws a
		/// NullReferenceException.
		/// </summary>
		private DeviceVariables Device = SELVETIX.MainForm.MForm.Device;
		private Identify_User_class AccessC = SELVETIX.MainForm.MForm.AccessC;
		private VirtualKeyboardFullForm Keyboard = new VirtualKeyboardFullForm();
		public SELVETIX.MessageForm Message = new SELVETIX.MessageForm();
		private Menu.AddDiskrDataForm AddDiskrForm = new Menu.AddDiskrDataForm();
		private Menu.AddDataForPenForm AddDataForm = new Menu.AddDataForPenForm();
		private Menu.TimeSForm TimeSelForm = new Menu.TimeSForm();
		private Menu.TimeForm DateTimeSelForm = new Menu.TimeForm();
		public Menu.ArhivFindForm ArhivFindWindow = new Menu.ArhivFindForm();
		/// <summary>
		/// Each panel field stays null until something assigns it; any reader must allow for null.
		/// </summary>
		private SubMenuPanel ListPanel = null;
		private SubMenuPanel AccessPanel = null;
		private Menu.MemoryStateForm MSF = new Menu.MemoryStateForm();
		private SubMenuPanel ScreensPanel = null;
		private SubMenuPanel DataTypePanel = null;
		private Menu.ReportViewForm ReportViewPanel = new Menu.ReportViewForm();
		private SubMenuPanel RelayPropertiesPanel = null;
		private SubMenuPanel RelayListPanel = null;
		private SubMenuPanel PVIPropertiesPanel = null;
		private SubMenuPanel PVIListPanel = null;
		private SubMenuPanel ChanPropertiesPanel = null;
		private SubMenuPanel ChanListPanel = null;
		private SubMenuPanel PerifPropertiesPanel = null;
		private SubMenuPanel PerifListPanel = null;
		private Menu.FindMenuForm FindForm = new Menu.FindMenuForm();
		private SubMenuPanel SettingsPanel = null;
		private string NewPrjName = "";
		private SubMenuPanel UserPropertiesPanel = null;
		private SubMenuPanel UserListPanel = null;
		private SubMenuPanel PenPropertiesPanel = null;
		private SubMenuPanel RazmSelectPanel = null;
		private SubMenuPanel UstListPanel = null;
		private SubMenuPanel TrdListPanel = null;
		private SubMenuPanel UstPropertiesPanel = null;
		private SubMenuPanel TrdPropertiesPanel = null;
		private SubMenuPanel PenListPanel = null;
		private SubMenuPanel EventPropertiesPanel = null;
		private SubMenuPanel EventListPanel = null;
		private SubMenuPanel ReportPropertiesPanel = null;
		private SubMenuPanel ReportListPanel = null;
		private SubMenuPanel ScreenPropertiesPanel = null;
		private SubMenuPanel GraphikPropertiesPanel = null;
		private SubMenuPanel GistPropertiesPanel = null;
		private SubMenuPanel TablePropertiesPanel = null;
		private SubMenuPanel ScreenListPanel = null;
		private Menu.VIPProperties VIP = new Menu.VIPProperties();
		/// <summary>
		/// Constructed with a null argument.
		/// </summary>
		private Menu.KeyboardTestForm KeyboardTest = new Menu.KeyboardTestForm(null);
		private Menu.DVVTestForm DVVTest = new Menu.DVVTestForm();
		private bool NeedUpdateFlag = false;
	}
}
