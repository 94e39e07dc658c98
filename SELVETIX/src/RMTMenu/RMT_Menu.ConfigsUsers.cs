/*
 * Menu actions for project configurations, users, access rights, pens and their ust entries.
 * Execute* handlers run when a menu item is chosen and return whether the action went ahead;
 * BeforeRedraw* handlers fill or enable panel items just before a panel is drawn; OnExit* handlers
 * save edits when a panel closes. Keyboard callbacks (SetNewPrjName, SetUSBPrjName, SetUserName,
 * SetUstName) receive typed names and pass them on through the fields NewPrjName and NewUSBName or
 * by acting at once. Project loads and saves run only after Threads.StopThreads succeeds and are
 * followed by Threads.StartThreads. Constants_Enums.PrjDir is pointed at the USB folder only for
 * the span of one load or save and then set back to ProjectsStorage.
 */
namespace RMTMenu
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Threading;
	using System.Windows.Forms;
	using System.Drawing;

	using MenuVALMETRA;
	using SELVETIX;
	using SELVETIX.Variables;
	using Menu.VirtualKeyboard;

	public partial class RMT_Menu
	{
		/// <summary>
		/// Creates a configuration as a copy of the default project: it checks memory, asks for
		/// confirmation, reads a name from the virtual keyboard, loads DefaultPrjName and saves it
		/// under the new name. It returns true whenever the threads could be stopped, even if
		/// loading the default project failed and only an error was shown.
		/// </summary>
		private bool ExecuteNew(MenuItemClass item)
		{
			if (Device.LowMemory)
			{
				Message.ShowDialog(Constants_Enums.MemWarningText, Constants_Enums.WarningCaption, 1);
				// Only the area the message box covered is repainted, not the whole panel.
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
				return false;
			}

			if (Message.ShowDialog(Constants_Enums.LoadText, Constants_Enums.WarningCaption, 0) == DialogResult.No)
			{
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
				return false;
			}

			item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
			// Cleared first because only SetNewPrjName sets it; if the keyboard closes without
			// calling back, the name stays empty and the check below abandons creation.
			NewPrjName = "";
			Keyboard.Location = new Point(item.Rect.Right-5, item.Rect.Y);
			Keyboard.ShowDialog("Имя новой конфигурации:", "", Device.Language, 0, 0, new VirtualKeyboardFullForm.Set_Val_Handler(SetNewPrjName));
			item.ParentPanel.Redraw();
			if (NewPrjName == "")
			{
				return false;
			}
			
			SELVETIX.MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigLoadCaption, Constants_Enums.WaitKonfigLoadText);
			SELVETIX.MainForm.MForm.InfoBox.Refresh();
			// Loading and saving happen only with the worker threads stopped; if they cannot be
			// stopped nothing is changed and false is returned.
			if (Threads.StopThreads())
			{
				if (!Device.LoadProject(Constants_Enums.DefaultPrjName, true))
				{
					Message.ShowDialog(Constants_Enums.ProjectLoadErrText, Constants_Enums.WarningCaption, 1);
				}
				else
				{
					// The save is skipped when the default project failed to load, so no
					// half-loaded state is written under the new name.
					Device.SaveProject(NewPrjName, true, false);
				}
				Threads.StartThreads();
				SELVETIX.MainForm.MForm.InfoBox.Hide();
				// конец операции:
				Application.DoEvents();
				item.ParentPanel.Redraw();
				return true;
			}
			SELVETIX.MainForm.MForm.InfoBox.Hide();
			return false;
		}

		/// <summary>
		/// Keyboard callback for ExecuteNew. It resets NewPrjName first, so declining to overwrite
		/// an existing folder leaves it empty and ExecuteNew stops.
		/// </summary>
		private void SetNewPrjName(string Name)
		{
			NewPrjName = "";
			// "Users" becomes "Users.", so the new project does not take the name that the USB
			// listings below skip.
			if (Name == "Users")
			{
				Name = "Users.";
			}
			// An empty Name tests the storage folder itself; if the prompt is confirmed,
			// NewPrjName is still set to "" and ExecuteNew stops anyway.
			if (Directory.Exists(Constants_Enums.ProjectsStorage + "\\" + Name))
			{
				if (Message.ShowDialog(Constants_Enums.ProjectAlreadyExistsText, Constants_Enums.WarningCaption, 0) == DialogResult.No)
				{
					return;
				}
			}
			NewPrjName = Name;
			return;
		}

		/// <summary>
		/// Deletes the configuration named by item.Name: its database entry first, then its project
		/// folder and any reports folder. The watchdog timer is stopped for the duration and set
		/// again at the end. After confirmation it returns true whether or not anything was
		/// deleted.
		/// </summary>
		private bool ExecuteKonfDel(MenuItemClass item)
		{
			if (Message.ShowDialog(Constants_Enums.DelKonfText, Constants_Enums.DelKonfCaption, 0) == DialogResult.No)
			{
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
				return false;
			}

			item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
			Device.WatchDog.StopTimer();
			SELVETIX.MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigDelCaption, Constants_Enums.WaitKonfigDelText);
			SELVETIX.MainForm.MForm.InfoBox.Refresh();
			if (Directory.Exists(Constants_Enums.ProjectsStorage + "\\" + item.Name))
			{
				// If the database entry cannot be removed, both folders are left in place and the
				// database's last error is logged.
				if (Device.DataBase.Del(item.Name))
				{
					try
					{
						Directory.Delete(Constants_Enums.ProjectsStorage + "\\" + item.Name, true);
						// A missing reports folder is not an error; it is deleted only when
						// present.
						if (Directory.Exists(Constants_Enums.ReportsStorage + "\\" + item.Name))
						{
							Directory.Delete(Constants_Enums.ReportsStorage + "\\" + item.Name, true);
						}
						Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Конфигурация '" + item.Name + "' удалена.", 0));
						Message.ShowDialog(Constants_Enums.DelKonfOkText, Constants_Enums.DelKonfCaption, 1);
					}
					catch (Exception e)
					{
						Constants_Enums.SetErrorEvent(this, new SELVETIX.ErrorEventArgs("Ошибка удаления проекта <"+item.Name+">. "+e.Message, 0));
						Message.ShowDialog(Constants_Enums.ErrorCaption, Constants_Enums.DelKonfCaption, 1);
					}
				}
				else
				{
					Constants_Enums.SetErrorEvent(null, new SELVETIX.ErrorEventArgs("Ошибка удаления базы данных удаляемого архива." + Device.DataBase.LastErrorMsg, 0));
					Message.ShowDialog(Constants_Enums.ErrorCaption, Constants_Enums.DelKonfCaption, 1);
				}
			}
			SELVETIX.MainForm.MForm.InfoBox.Hide();
			// конец операции:
			Application.DoEvents();
			// The panel is hidden on every path past the confirmation, successful or not.
			item.ParentPanel.Hide();
			Device.WatchDog.PinTimer();
			Device.WatchDog.SetTimer();
			return true;
		}

		/// <summary>
		/// Checks that a USB load can start. It returns true as soon as the USB project folder
		/// holds one subfolder whose name is neither DefaultPrjName nor "Users"; otherwise it shows
		/// the no-folder warning and returns false.
		/// </summary>
		private bool ExecuteUSBKonfLoad(MenuItemClass item)
		{
            if(!Directory.Exists(Constants_Enums.USBStorageDir))
            {
			    Message.ShowDialog(Constants_Enums.NoUSBflashDiskText, Constants_Enums.WarningCaption, 1);
			    item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
				return false;
            }
			if(!Directory.Exists(Constants_Enums.ProjectsUSB))
			{
				Message.ShowDialog(Constants_Enums.NoUSBflashDirText, Constants_Enums.WarningCaption, 1);
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
				return false;
			}
			else
			{
				int i = 0;
				string[] strs = Directory.GetDirectories(Constants_Enums.ProjectsUSB + "\\");
				for (int j = 0; j < strs.Length; j++)
				{
					// Keeps the text after the last separator, e.g. "X\Prj\Line1" gives "Line1".
					i = strs[j].LastIndexOfAny(@"\/".ToCharArray());
					// With no separator, i is -1 and Substring(0) keeps the whole string; a path
					// ending in a separator is left unchanged.
					if (strs[j].Length > (i + 1))
					{
						strs[j] = strs[j].Substring(i + 1);
					}
					if ((strs[j] != Constants_Enums.DefaultPrjName) && (strs[j] != "Users"))
					{
						return true;
					}
				}
				Message.ShowDialog(Constants_Enums.NoUSBflashDirText, Constants_Enums.WarningCaption, 1);
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
				return false;
			}
		}

		/// <summary>
		/// Copies the USB project named by item.Name into local storage. It loads the project with
		/// PrjDir pointed at the USB folder, then resets PrjDir and saves under the same name. flag
		/// records a failure either to stop the threads or to load. After both confirmations it
		/// returns true on success or failure.
		/// </summary>
		private bool ExecuteUSBLoad(MenuItemClass item)
		{
			if (Message.ShowDialog(Constants_Enums.LoadText, Constants_Enums.LoadCaption, 0) == DialogResult.No)
			{
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
				return false;
			}

			item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
			// An existing local project with this name is overwritten only if the user agrees.
			if (Directory.Exists(Constants_Enums.ProjectsStorage + "\\" + item.Name))
			{
				if (Message.ShowDialog(Constants_Enums.ProjectAlreadyExistsText, Constants_Enums.WarningCaption, 0) == DialogResult.No)
				{
					item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
					return false;
				}
			}
			bool flag = false;
			SELVETIX.MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigLoadCaption, Constants_Enums.WaitKonfigLoadText);
			SELVETIX.MainForm.MForm.InfoBox.Refresh();
			if (Threads.StopThreads())
			{
				Constants_Enums.PrjDir = Constants_Enums.ProjectsUSB + "\\";
				if (!Device.LoadProject(item.Name, false))
				{
					flag = true;
				}
				// PrjDir is reset whatever the load result, so the following save and any later
				// project access use local storage again.
				Constants_Enums.PrjDir = Constants_Enums.ProjectsStorage + "\\";
				if (!flag)
				{
					Device.SaveProject(item.Name, true, true);
				}
				Threads.StartThreads();
			}
			else
			{
				flag = true;
			}
			if (flag)
			{
				Message.ShowDialog(Constants_Enums.ProjectLoadErrText, Constants_Enums.WarningCaption, 1);
			}
			else
			{
				Message.ShowDialog(Constants_Enums.LoadOkText, Constants_Enums.LoadCaption, 1);
			}
			SELVETIX.MainForm.MForm.InfoBox.Hide();
			// конец операции:
			Application.DoEvents();
			item.ParentPanel.Hide();
			return true;
		}

		/// <summary>
		/// Lists the USB project folders in the panel. Every item is hidden and adding is disabled,
		/// then the first items are named in folder order, skipping DefaultPrjName and "Users". If
		/// there are more folders than items, GetItem returns null and the rest are not shown.
		/// </summary>
		private void BeforeRedrawUSBKonfLoadPanel(SubMenuPanel panel)
		{
			ArrayList _prjs = new ArrayList();
			string str = "";
			panel.CanAdded = false;
			for (int i = 0; i < panel.ItemsCount; i++)
			{
				panel.GetItem(i).Visible = false;
			}

			int idx = 0;
			if (Directory.Exists(Constants_Enums.ProjectsUSB))
			{
				MenuItemClass _prj;
				string [] strs = Directory.GetDirectories(Constants_Enums.ProjectsUSB + "\\");
				for (int j = 0; j < strs.Length; j++)
				{
                    idx = strs[j].LastIndexOfAny(@"\/".ToCharArray());
                    if (strs[j].Length > (idx + 1))
                    {
                        str = strs[j].Substring(idx + 1);
                    }
					if ((str != Constants_Enums.DefaultPrjName) && (str != "Users"))
					{
						_prjs.Add(str);
					}
				}
				for (int k = 0; k < _prjs.Count; k++)
				{
					_prj = panel.GetItem(k);
					if (_prj == null)
					{
						break;
					}
					_prj.Name = (string)_prjs[k];
					_prj.Visible = true;
				}
			}
		}

		/// <summary>
		/// Starts a save of the current project to the USB disk. The disk must be present; the
		/// projects folder on it is created if missing. The keyboard opens prefilled with
		/// Device.PrjName, and the save itself happens in SetUSBPrjName. It returns true even if
		/// the keyboard is closed without a name.
		/// </summary>
		private bool ExecuteUSBSave(MenuItemClass item)
		{
            if (!Directory.Exists(Constants_Enums.USBStorageDir))
            {
                Message.ShowDialog(Constants_Enums.NoUSBflashDiskText, Constants_Enums.WarningCaption, 1);
                item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
			if (!Directory.Exists(Constants_Enums.ProjectsUSB))
			{
				Directory.CreateDirectory(Constants_Enums.ProjectsUSB);
			}
			Keyboard.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
			Keyboard.ShowDialog("Задайте имя конфигурации:", Device.PrjName, Device.Language, 0, 0, new VirtualKeyboardFullForm.Set_Val_Handler(SetUSBPrjName));
			item.ParentPanel.Redraw();
			return true;
		}

		/// <summary>
		/// Saves the current project to the USB folder under Name. If that folder exists and the
		/// user declines, it returns before any setting is changed.
		/// </summary>
		private void SetUSBPrjName(string Name)
		{
			// Kept so Device.PrjName can be restored after saving under the USB name.
			string oldpn = Device.PrjName;
			NewUSBName = Name;
			if (Directory.Exists(Constants_Enums.ProjectsUSB+"\\"+Name))
			{
				if (Message.ShowDialog(Constants_Enums.ProjectAlreadyExistsText, Constants_Enums.WarningCaption, 0) == DialogResult.No)
				{
					return;
				}
			}
			SELVETIX.MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigSaveCaption, Constants_Enums.WaitKonfigSaveText);
			SELVETIX.MainForm.MForm.InfoBox.Refresh();
			Constants_Enums.PrjDir = Constants_Enums.ProjectsUSB + "\\";
			// The save runs at BelowNormal priority; afterwards the priority is set to Normal, not
			// back to its earlier value.
			Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
			if (!Device.SaveProject(NewUSBName, true, true))
			{
				Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.USBflashCopyCaption, 1);
			}
			else
			{
				Message.ShowDialog(Constants_Enums.USBflashCopyText, Constants_Enums.USBflashCopyCaption, 1);
			}
			Thread.CurrentThread.Priority = ThreadPriority.Normal;
			Device.PrjName = oldpn;
			// PrjDir is returned to local storage whether or not the save succeeded.
			Constants_Enums.PrjDir = Constants_Enums.ProjectsStorage + "\\";
			SELVETIX.MainForm.MForm.InfoBox.Hide();
			SELVETIX.MainForm.MForm.InfoBox.Refresh();
		}

		/// <summary>
		/// Opens the discrete-data form next to the menu item, with Device.AddEventObject as the
		/// handler it calls with the data.
		/// </summary>
		private bool AddScreenSygnalData(MenuItemClass item)
		{
			AddDiskrForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
			AddDiskrForm.ShowDialog(new global::Menu.AddData_Handler(Device.AddEventObject), true, true);
			item.ParentPanel.Redraw();
			return true;
		}

		/// <summary>
		/// Adds a user with an empty name and saves it at once, which is the entry added last. With
		/// MaxUsersCount users already present, the limit message is shown and nothing is added.
		/// </summary>
		private bool AddUser(MenuItemClass item)
		{
			if (AccessC.User.Count < Device.MaxUsersCount)
			{
				AccessC.AddUser("");
				((Identify_User_class.UserClass)AccessC.User[AccessC.User.Count - 1]).SaveSettings();
				item.ParentPanel.Redraw();
				return true;
			}
			Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
			item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
			return false;
		}

		/// <summary>
		/// Sets up the user-properties panel. A current user granted access for int.MaxValue can
		/// use item 0 and sees items 2 and 3, except when the parent list's selected index is 0.
		/// Any other user gets item 0 inactive and items 2 and 3 hidden. The panel is then bound to
		/// the user list's selected item and titled with its name.
		/// </summary>
		private void BeforeRedrawUserPropertiesPanel(SubMenuPanel panel)
		{
			if (AccessC.CurrentUser.AccessGrantedFor(int.MaxValue))
			{
				panel.GetItem(0).Active = true;
				if (panel.ParentItem.ParentPanel.SelectedIndex == 0)
				{
					panel.GetItem(3).Visible = false;
					panel.GetItem(2).Visible = false;
				}
				else
				{
					panel.GetItem(3).Visible = true;
					panel.GetItem(2).Visible = true;
				}
			}
			else
			{
				panel.GetItem(0).Active = false;
				panel.GetItem(2).Visible = false;
				panel.GetItem(3).Visible = false;
			}
			panel.ParentItem = UserListPanel.SelectedItem;
			panel.Name = "Пользователь: " + panel.ParentItem.Name;
		}

		/// <summary>
		/// Writes the user's settings only when something in the panel changed; a failed write just
		/// shows a warning.
		/// </summary>
		private void OnExitUserPropertiesPanel()
		{
			if (UserPropertiesPanel.Changed)
			{
				Identify_User_class.UserClass _user = (Identify_User_class.UserClass)UserPropertiesPanel.ParentItem.ItemObject;
				if (!_user.SaveSettings())
				{
					Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
					UserPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
				}
			}
		}

		/// <summary>
		/// Deletes the user selected in the parent list. The settings are deleted before the entry
		/// is removed from AccessC.User at the list's selected index. This works because
		/// BeforeRedrawUserListPanel fills list items in AccessC.User order from index 0.
		/// </summary>
		private bool DelUser(MenuItemClass item)
		{
			if (Message.ShowDialog(Constants_Enums.DelUserStrText, Constants_Enums.DelUserStrCaption, 0) == DialogResult.Yes && AccessC.User.Count > 0)
			{
				((Identify_User_class.UserClass)item.ItemObject).DeleteSettings();
				AccessC.User.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
				Device.SendEvent(item.ParentPanel.ParentItem.Name + "->Пользователь удалён.");
				item.ParentPanel.ParentItem.ParentPanel.FillHide();
				item.ParentPanel.Hide();
				return true;
			}
			item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
			return false;
		}

		/// <summary>
		/// Shows the access list of the user three levels up the panel chain. The last item is
		/// never cleared, and entries beyond the panel's items are dropped.
		/// </summary>
		private void BeforeRedrawUserAccessListPanel(SubMenuPanel panel)
		{
			for (int i = 0; i < (panel.ItemsCount - 1); i++)
			{
				panel.GetItem(i).Visible = false;
				panel.GetItem(i).ItemObject = null;
			}
			MenuItemClass _item;
			int j;
			// AccessList is locked while it is enumerated, so it cannot change mid-loop through
			// code that takes the same lock.
			lock ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as Identify_User_class.UserClass).AccessList.SyncRoot)
			{
				if ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as Identify_User_class.UserClass).AccessList.Count > 0)
				{
					j = 0;
					foreach (NamesClass _names in (panel.ParentItem.ParentPanel.ParentItem.ItemObject as Identify_User_class.UserClass).AccessList)
					{
						_item = panel.GetItem(j);
						if (_item == null)
						{
							break;
						}
						_item.Name = _names.Name;
						_item.ItemObject = _names;
						_item.Visible = true;
						j++;
					}
				}
			}
		}

		/// <summary>
		/// Removes the access entry at the panel's selected index after confirmation. Declining
		/// still returns true; any exception is swallowed and gives false.
		/// </summary>
		private bool DelUserAccessRecord(MenuItemClass item)
		{
			try
			{
				if (Message.ShowDialog(Constants_Enums.DelUserAccessText, Constants_Enums.DelUserAccessCaption, 0) == DialogResult.Yes)
				{
					Identify_User_class.UserClass _user = (Identify_User_class.UserClass)UserPropertiesPanel.ParentItem.ItemObject;
					_user.RemoveAccessedElement(item.ParentPanel.SelectedIndex);
					item.ParentPanel.FillHide();
				}
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
				return true;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Grants the user the element whose index is the panel's selected index. If the user
		/// already has it, a warning is shown at a fixed position, the panel is hidden and false is
		/// returned, so no duplicate is added.
		/// </summary>
		private bool AddUserAccessRecord(MenuItemClass item)
		{
			Identify_User_class.UserClass _user = (Identify_User_class.UserClass)UserPropertiesPanel.ParentItem.ItemObject;
			if (_user.AccessGrantedFor(item.ParentPanel.SelectedIndex))
			{
				Message.Location = new Point(228, 240);
				Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.AccessWarningText, 1, null);
				item.ParentPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
				item.ParentPanel.Hide();
				return false;
			}
			_user.AddAccessedElement(item.ParentPanel.SelectedIndex);
			item.ParentPanel.FillHide();
			item.ParentPanel.ParentItem.ParentPanel.Redraw();
			return true;
		}

		/// <summary>
		/// Lists all users. Only a current user with int.MaxValue access may add users, and only
		/// that user can open every entry. Anyone else can open only their own entry. Each entry
		/// keeps its user object and leads to UserPropertiesPanel.
		/// </summary>
		private void BeforeRedrawUserListPanel(SubMenuPanel panel)
		{
			if (AccessC.CurrentUser.AccessGrantedFor(int.MaxValue))
			{
				panel.CanAdded = true;
			}
			else
			{
				panel.CanAdded = false;
			}
			// All entries except the «Добавить» row are cleared, so no stale user object stays reachable.
			for (int i = 0; i < (panel.ItemsCount - (panel.CanAdded ? 1 : 0)); i++)
			{
				panel.GetItem(i).Visible = false;
				panel.GetItem(i).ItemObject = null;
			}
			MenuItemClass _item;
			int j;
			// The user list is locked while it is enumerated, so it cannot change mid-loop through
			// code that takes the same lock.
			lock (AccessC.User.SyncRoot)
			{
				if (AccessC.User.Count > 0)
				{
					j = 0;
					foreach (Identify_User_class.UserClass _user in AccessC.User)
					{
						_item = panel.GetItem(j);
						// There are more users than panel items, so the remaining users are not
						// shown.
						if (_item == null)
						{
							break;
						}
						_item.Name = _user.Name;
						_item.ItemObject = _user;
						_item.NextPanel = UserPropertiesPanel;
						_item.Visible = true;
						if (AccessC.CurrentUser.AccessGrantedFor(int.MaxValue))
						{
							_item.Active = true;
						}
						else if (AccessC.CurrentUser == _user)
						{
							_item.Active = true;
						}
						else
						{
							_item.Active = false;
						}
						j++;
					}
				}
			}
		}

		/// <summary>
		/// Binds the shared properties panel to the chosen user: name getter and SetUserName on
		/// item 0, password getter and setter on item 1, and the user object on item 3. It must run
		/// before that panel is used, or its items still refer to the previously chosen user.
		/// </summary>
		private bool ExecuteUser(MenuItemClass item)
		{
			UserPropertiesPanel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Identify_User_class.UserClass).Get_Name);
			UserPropertiesPanel.GetItem(0).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(SetUserName);
			UserPropertiesPanel.GetItem(1).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Identify_User_class.UserClass).Getstr_Pass);
			UserPropertiesPanel.GetItem(1).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Identify_User_class.UserClass).Set_Password);
			UserPropertiesPanel.GetItem(3).ItemObject = item.ItemObject;
			return true;
		}

		/// <summary>
		/// Renames the user bound to the properties panel, found through the selected item's panel.
		/// A name used by any other user is rejected with a message; ordinal comparison means
		/// "Ivan" and "ivan" count as different. Keeping the user's own name is allowed.
		/// </summary>
		private void SetUserName(string Name)
		{
			MenuItemClass mi = UserPropertiesPanel.SelectedItem;
			Identify_User_class.UserClass user = (Identify_User_class.UserClass)mi.ParentPanel.ParentItem.ItemObject;
			foreach (Identify_User_class.UserClass userc in AccessC.User)
			{
				if (userc != user && userc.Name == Name)
				{
					Message.ShowDialog(Constants_Enums.UnicNameText, Constants_Enums.WarningCaption, 1);
					UserPropertiesPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
					return;
				}
			}
			user.Set_Name(Name);
		}

		/// <summary>
		/// Sets item states from the current user's access ids: 3 enables items 0 and 1, any of 8,
		/// 9 or 10 enables item 2, 4 enables item 3, 5 enables items 4 and 5, and 6 enables item 6.
		/// Item 7 is always shown, and items 8–15 are shown only with id 7. With no current user,
		/// nothing is changed.
		/// </summary>
		private void BeforeRedrawGMPanel(SubMenuPanel panel)
		{
			if (AccessC.CurrentUser != null)
			{
				if (AccessC.CurrentUser.AccessGrantedFor(3))
				{
					panel.GetItem(0).Active = true;
				}
				else
				{
					panel.GetItem(0).Active = false;
				}
				if (AccessC.CurrentUser.AccessGrantedFor(3))
				{
					panel.GetItem(1).Active = true;
				}
				else
				{
					panel.GetItem(1).Active = false;
				}
				if (AccessC.CurrentUser.AccessGrantedFor(8) || AccessC.CurrentUser.AccessGrantedFor(9) || AccessC.CurrentUser.AccessGrantedFor(10))
				{
					panel.GetItem(2).Active = true;
				}
				else
				{
					panel.GetItem(2).Active = false;
				}
				if (AccessC.CurrentUser.AccessGrantedFor(4))
				{
					panel.GetItem(3).Active = true;
				}
				else
				{
					panel.GetItem(3).Active = false;
				}
				if (AccessC.CurrentUser.AccessGrantedFor(5))
				{
					panel.GetItem(4).Active = true;
				}
				else
				{
					panel.GetItem(4).Active = false;
				}
				if (AccessC.CurrentUser.AccessGrantedFor(5))
				{
					panel.GetItem(5).Active = true;
				}
				else
				{
					panel.GetItem(5).Active = false;
				}
				if (AccessC.CurrentUser.AccessGrantedFor(6))
				{
					panel.GetItem(6).Active = true;
				}
				else
				{
					panel.GetItem(6).Active = false;
				}
				panel.GetItem(7).Visible = true;
				if (AccessC.CurrentUser.AccessGrantedFor(7))
				{
					for (int i = 8; i < 16; i++)
					{
						panel.GetItem(i).Visible = true;	
					}
				}
				else
				{
					for (int i = 8; i < 16; i++)
					{
						panel.GetItem(i).Visible = false;	
					}
				}
			}
		}

		/// <summary>
		/// Binds the pen-properties panel to the pen list's selected item and titles it with that
		/// pen's name.
		/// </summary>
		private void BeforeRedrawPenPropertiesPanel(SubMenuPanel panel)
		{
			panel.ParentItem = PenListPanel.SelectedItem;
			panel.Name = "Перо: " + panel.ParentItem.Name;
		}

		/// <summary>
		/// Pen settings are written only when the panel changed; a failed write just shows a
		/// warning.
		/// </summary>
		private void OnExitPenPropertiesPanel()
		{
			if (PenPropertiesPanel.Changed)
			{
				PenClass _pen = (PenClass)PenPropertiesPanel.ParentItem.ItemObject;
				if (!_pen.SaveSettings(false))
				{
					Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
					PenPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
				}
			}
		}

		/// <summary>
		/// Renames an ust entry, refusing any name already used by another ust of the same pen.
		/// </summary>
		private void SetUstName(string Name)
		{
			MenuItemClass mi = UstPropertiesPanel.SelectedItem;
			PenClass.UstClass ust = (PenClass.UstClass)mi.ParentPanel.ParentItem.ItemObject;
			foreach (PenClass.UstClass ustc in ust.ParentPen.Ust)
			{
				if (ustc != ust && ustc.Name == Name)
				{
					Message.ShowDialog(Constants_Enums.UnicNameText, Constants_Enums.WarningCaption, 1);
					PenPropertiesPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
					return;
				}
			}
			{
                // The old DBName is taken before Set_Name so that DataBase.Update receives the key
                // the record was stored under.
                string oldname = ust.DBName;
			    ust.Set_Name(Name);
                Device.DataBase.Update(ust, oldname);
			}
		}
    }
}
