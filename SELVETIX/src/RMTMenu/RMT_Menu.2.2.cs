/*
 * Runs the menu actions of RMT_Menu for project configurations and users. Configurations are
 * loaded, saved, created and deleted under the storage card's Projects folder. They are copied to
 * or from a PMT59_projects folder on the USB disk by pointing Constants_Enums.PrjDir there around
 * a Device load or save and then setting it back. Most actions confirm through Message, show
 * InfoBox while they work, repaint only the area a message box covered, and wrap project loads in
 * Threads.StopThreads and StartThreads. BeforeRedraw methods refill a panel's fixed item slots
 * from a folder listing or a list, and user methods keep AccessC.User and each user's access list
 * in step with the list and property panels.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using SELVETIX.Variables;
using MenuVALMETRA;
using Menu;
using Menu.VirtualKeyboard;
using SELVETIX;

namespace RMTMenu
{
    public partial class RMT_Menu
    {
        //=== 
        private bool ExecuteLoad(MenuItemClass item)
        {
            // Confirms the load; on No the panel is repainted only where the message box covered
            // it and false is returned, so the menu stays open.
            if (Message.ShowDialog(Constants_Enums.LoadText, Constants_Enums.LoadCaption, (byte)MessageForm.MesFormType.YesNo) == DialogResult.No)
            {
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
            // The box also covered the panel on Yes, so the same area is repainted before the work
            // starts.
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            bool fail = false;
            // InfoBox is refreshed at once because the load below runs on this thread, and the box
            // would not be painted before it finishes otherwise.
            MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigLoadCaption, Constants_Enums.WaitKonfigLoadText);
            MainForm.MForm.InfoBox.Refresh();
            // Threads are restarted only when they were stopped; if StopThreads returns false no
            // load is attempted and the error message is shown.
            if (Threads.StopThreads())
            {
                // item.Name is the folder name that BeforeRedrawKonfLoadPanel put into this slot.
                if (!Device.LoadProject(item.Name, false))
                    fail = true;
                Threads.StartThreads();
            }
            else
                fail = true;
            // Either result message is followed by closing the panel, and true is returned even
            // after a failed load.
            if (fail)
                Message.ShowDialog(Constants_Enums.ProjectLoadErrText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
            else
                Message.ShowDialog(Constants_Enums.LoadOkText, Constants_Enums.LoadCaption, (byte)MessageForm.MesFormType.Ok);
            MainForm.MForm.InfoBox.Hide();
            // DoEvents lets the area under the hidden InfoBox repaint before the panel itself is
            // hidden.
            Application.DoEvents();
            item.ParentPanel.Hide();
            return true;
        }

        /// <summary>
        /// Fills the load panel's item slots with the project folders on the storage card before it
        /// is drawn. Slots are used in order: with folders A, B and the loaded project C, slot 0
        /// gets A, slot 1 gets B and C is left out. Folders beyond the number of slots are dropped
        /// once GetItem returns null.
        /// </summary>
        private void BeforeRedrawKonfLoadPanel(SubMenuPanel panel)
        {
            ArrayList dirs = new ArrayList();
            string buff = "";
            // All slots but the last are hidden first, since the loop stops at ItemsCount - 1, so
            // names left from an earlier, longer listing do not show.
            panel.CanAdded = false;
            //---
            for (int i = 0; i < panel.ItemsCount - 1; i++)
                panel.GetItem(i).Visible = false;
            int index = 0;
            if (Directory.Exists("\\Storage Card\\Projects"))
            {
                // Each entry is a full path; the text after the last backslash is the folder name.
                string[] arr = Directory.GetDirectories("\\Storage Card\\Projects\\");
                for (int i = 0; i < arr.Length; i++)
                {
                    index = arr[i].LastIndexOf("\\");
                    if (arr[i].Length > index + 1)
                        buff = arr[i].Substring(index + 1);
                    // The default project, the currently loaded project and the Users folder are
                    // never offered for loading.
                    if (buff != Constants_Enums.DefaultPrjName && buff != Device.PrjName && buff != "Users")
                        dirs.Add(buff);
                }
                MenuItemClass item;
                for (int i = 0; i < dirs.Count; i++)
                {
                    item = panel.GetItem(i);
                    if (item == null) break;
                    item.Name = (String)dirs[i];
                    item.Visible = true;
                }
            }
        }
        //===
        private bool ExecuteSave(MenuItemClass item)
        {
            // Saving is refused while Device.LowMemory is set.
            if (Device.LowMemory)
            {
                Message.ShowDialog(Constants_Enums.MemWarningText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
            // The keyboard opens beside the chosen item; the save itself runs in SetPrjName, which
            // the keyboard calls with the entered text.
            Keyboard.Location = new System.Drawing.Point(item.Rect.Right - 5, item.Rect.Y);
            Keyboard.ShowDialog("Имя конфигурации:", "", Device.Language, 0, 0, new VirtualKeyboardFullForm.Set_Val_Handler(SetPrjName));
            item.ParentPanel.Redraw();
            return true;
        }
        //===
        private void SetPrjName(String Name)
        {
            // Keyboard callback for saving. Empty input does nothing. A typed "Users" becomes
            // "Users." so a project never takes the Users folder name that the listings skip.
            if (Name == "") return;
            if (Name == "Users") Name = "Users.";
            // An existing folder of that name is overwritten only after the user answers Yes.
            if (Directory.Exists("\\Storage Card\\Projects\\" + Name))
                if (Message.ShowDialog(Constants_Enums.ProjectAlreadyExistsText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.YesNo) == DialogResult.No)
                    return;
            MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigSaveCaption, Constants_Enums.WaitKonfigSaveText);
            MainForm.MForm.InfoBox.Refresh();
            // The save goes through MainForm.MForm.Device; its result picks which message is
            // shown.
            if (MainForm.MForm.Device.SaveProject(Name, true, false))
                Message.ShowDialog(Constants_Enums.SaveOkText, Constants_Enums.SaveCaption, (byte)MessageForm.MesFormType.Ok);
            else
                Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
            MainForm.MForm.InfoBox.Hide();
            MainForm.MForm.InfoBox.Refresh();
        }
        //===
        private bool ExecuteNew(MenuItemClass item)
        {
            // Same low-memory guard as ExecuteSave.
            if (Device.LowMemory)
            {
                Message.ShowDialog(Constants_Enums.MemWarningText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
            // The prompt reuses the load text, because creating a project loads the default
            // project in place of the current one.
            if (Message.ShowDialog(Constants_Enums.LoadText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.YesNo) == DialogResult.No)
            {
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            // NewPrjName is cleared before the keyboard opens, and SetNewPrjName sets it only when
            // the name is accepted, so an empty value afterwards means cancel. This check relies
            // on the callback having run before ShowDialog returns.
            NewPrjName = "";
            Keyboard.Location = new System.Drawing.Point(item.Rect.Right - 5, item.Rect.Y);
            Keyboard.ShowDialog("Имя новой конфигурации:", "", Device.Language, 0, 0, new VirtualKeyboardFullForm.Set_Val_Handler(SetNewPrjName));
            item.ParentPanel.Redraw();
            if (NewPrjName == "") return false;
            MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigLoadCaption, Constants_Enums.WaitKonfigLoadText);
            MainForm.MForm.InfoBox.Refresh();
            // If threads cannot be stopped, the box is hidden and nothing is created; no message
            // is shown in this case.
            if (!Threads.StopThreads())
            {
                MainForm.MForm.InfoBox.Hide();
                return false;
            }
            // A new project is made by loading the default project and saving it under NewPrjName;
            // the result of that save is not checked.
            if (!Device.LoadProject(Constants_Enums.DefaultPrjName, true))
                Message.ShowDialog(Constants_Enums.ProjectLoadErrText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
            else
                Device.SaveProject(NewPrjName, true, false);
            // Threads restart whether or not the load worked, since they were stopped above.
            Threads.StartThreads();
            MainForm.MForm.InfoBox.Hide();
            Application.DoEvents();
            // Unlike ExecuteLoad, the panel is redrawn here rather than hidden.
            item.ParentPanel.Redraw();
            return true;
        }
        //===
        private void SetNewPrjName(String Name)
        {
            // Keyboard callback for a new project; it only records the name. "Users" is remapped
            // as in SetPrjName, and declining to overwrite an existing folder leaves NewPrjName
            // empty, which ExecuteNew treats as cancel.
            NewPrjName = "";
            if (Name == "Users") Name = "Users.";
            if (Directory.Exists("\\Storage Card\\Projects\\" + Name))
                if (Message.ShowDialog(Constants_Enums.ProjectAlreadyExistsText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.YesNo) == DialogResult.No)
                {
                    return;
                }
            NewPrjName = Name;
        }
        //===
        private bool ExecuteKonfDel(MenuItemClass item)
        {
            // Deletes the project named by item.Name, together with its database entry and its
            // report folder.
            if (Message.ShowDialog(Constants_Enums.DelKonfText, Constants_Enums.DelKonfCaption, (byte)MessageForm.MesFormType.YesNo) == DialogResult.No)
            {
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            // The watchdog timer is stopped for the deletion and set again with PinTimer and
            // SetTimer at the end, on every path past the confirmation.
            Device.WatchDog.StopTimer();
            MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigDelCaption, Constants_Enums.WaitKonfigDelText);
            MainForm.MForm.InfoBox.Refresh();
            // If the project folder is missing, nothing is deleted and no message is shown, yet
            // the method still closes the panel and returns true.
            if (Directory.Exists("\\Storage Card\\Projects\\" + item.Name))
            {
                // The database entry is removed first, and the folders are deleted only when
                // DataBase.Del succeeds, so a failed database delete leaves the files in place.
                if (Device.DataBase.Del(item.Name))
                {
                    try
                    {
                        // Recursive deletes; an exception from either one is passed to
                        // SetErrorEvent with its message, and a general error box is shown.
                        Directory.Delete("\\Storage Card\\Projects\\" + item.Name, true);
                        if (Directory.Exists("\\Storage Card\\Reports\\" + item.Name))
                            Directory.Delete("\\Storage Card\\Reports\\" + item.Name, true);
                        // Raises the EVENT event with a text naming the deleted project.
                        Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Конфигурация '" + item.Name + "' удалена.", 0));
                        Message.ShowDialog(Constants_Enums.DelKonfOkText, Constants_Enums.DelKonfCaption, (byte)MessageForm.MesFormType.Ok);
                    }
                    catch (Exception Ex)
                    {
                        Constants_Enums.SetErrorEvent(this, new SELVETIX.ErrorEventArgs("Ошибка удаления проекта <" + item.Name + ">. " + Ex.Message, 0));
                        Message.ShowDialog(Constants_Enums.ErrorCaption, Constants_Enums.DelKonfCaption, (byte)MessageForm.MesFormType.Ok);
                    }
                }
                else
                {
                    // The error text has DataBase.LastErrorMsg appended, and the sender passed is
                    // null here.
                    Constants_Enums.SetErrorEvent(null, new SELVETIX.ErrorEventArgs("Ошибка удаления базы данных удаляемого архива." + Device.DataBase.LastErrorMsg, 0));
                    Message.ShowDialog(Constants_Enums.ErrorCaption, Constants_Enums.DelKonfCaption, (byte)MessageForm.MesFormType.Ok);
                }
            }
            MainForm.MForm.InfoBox.Hide();
            Application.DoEvents();
            item.ParentPanel.Hide();
            Device.WatchDog.PinTimer();
            Device.WatchDog.SetTimer();
            return true;
        }
        //===
        private bool ExecuteUSBKonfLoad(MenuItemClass item)
        {
            // Gate for the USB load panel. It passes only when the USB disk, its PMT59_projects
            // folder and at least one eligible project folder all exist; otherwise it warns and
            // returns false.
            if (!Directory.Exists("\\Hard Disk"))
            {
                Message.ShowDialog(Constants_Enums.NoUSBflashDiskText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
            if (!Directory.Exists("\\Hard Disk\\PMT59_projects"))
            {
                Message.ShowDialog(Constants_Enums.NoUSBflashDirText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
            int index = 0;
            // Folder names are cut from the full paths in place. The first one that is neither the
            // default project nor Users is enough to return true, so a folder holding only Users
            // still gives the warning.
            string[] arr = Directory.GetDirectories("\\Hard Disk\\PMT59_projects\\");
            for (int i = 0; i < arr.Length; i++)
            {
                index = arr[i].LastIndexOf("\\");
                if (arr[i].Length > index + 1)
                    arr[i] = arr[i].Substring(index + 1);
                if (arr[i] != Constants_Enums.DefaultPrjName && arr[i] != "Users")
                    return true;
            }
            // Reached when no folder qualifies, including an empty PMT59_projects; the same text
            // is shown as when that folder is missing.
            Message.ShowDialog(Constants_Enums.NoUSBflashDirText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            return false;
        }

        //===
        private bool ExecuteUSBLoad(MenuItemClass item)
        {
            // Copies a project from the USB disk into local storage and makes it the loaded
            // project.
            if (Message.ShowDialog(Constants_Enums.LoadText, Constants_Enums.LoadCaption, (byte)MessageForm.MesFormType.YesNo) == DialogResult.No)
            {
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            // A local project with the same name would be overwritten, so a Yes is required first.
            if (Directory.Exists("\\Storage Card\\Projects\\" + item.Name))
                if (Message.ShowDialog(Constants_Enums.ProjectAlreadyExistsText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.YesNo) == DialogResult.No)
                {
                    item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                    return false;
                }
            bool fail = false;
            MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigLoadCaption, Constants_Enums.WaitKonfigLoadText);
            MainForm.MForm.InfoBox.Refresh();
            if (Threads.StopThreads())
            {
                // PrjDir points at the USB folder only for the load and is set back to the storage
                // card path before the save, so the save writes to local storage and later readers
                // of PrjDir see the local path again.
                Constants_Enums.PrjDir = "\\Hard Disk\\PMT59_projects\\";
                if (!Device.LoadProject(item.Name, false))
                    fail = true;
                Constants_Enums.PrjDir = "\\Storage Card\\Projects\\";
                // The save runs only when the load succeeded, and it runs before threads restart, so
                // it must not depend on the stopped threads.
                if (!fail)
                    Device.SaveProject(item.Name, true, true);
                Threads.StartThreads();
            }
            else
                fail = true;
            if (fail)
                Message.ShowDialog(Constants_Enums.ProjectLoadErrText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
            else
                Message.ShowDialog(Constants_Enums.LoadOkText, Constants_Enums.LoadCaption, (byte)MessageForm.MesFormType.Ok);
            MainForm.MForm.InfoBox.Hide();
            Application.DoEvents();
            item.ParentPanel.Hide();
            return true;
        }

        /// <summary>
        /// Works like BeforeRedrawKonfLoadPanel but lists the USB disk's PMT59_projects folder. It
        /// does not skip the loaded project's name, so that project can be brought in again from
        /// the USB disk.
        /// </summary>
        private void BeforeRedrawUSBKonfLoadPanel(SubMenuPanel panel)
        {
            ArrayList dirs = new ArrayList();
            string buff = "";
            panel.CanAdded = false;
            //---
            for (int i = 0; i < panel.ItemsCount - 1; i++)
                panel.GetItem(i).Visible = false;
            int index = 0;
            if (Directory.Exists("\\Hard Disk\\PMT59_projects\\"))
            {
                string[] arr = Directory.GetDirectories("\\Hard Disk\\PMT59_projects\\");
                for (int i = 0; i < arr.Length; i++)
                {
                    index = arr[i].LastIndexOf("\\");
                    if (arr[i].Length > index + 1)
                        buff = arr[i].Substring(index + 1);
                    if (buff != Constants_Enums.DefaultPrjName && buff != "Users")
                        dirs.Add(buff);
                }
                MenuItemClass item;
                for (int i = 0; i < dirs.Count; i++)
                {
                    item = panel.GetItem(i);
                    if (item == null) break;
                    item.Name = (String)dirs[i];
                    item.Visible = true;
                }
            }
        }
        //===
        private bool ExecuteUSBSave(MenuItemClass item)
        {
            // Copies the current project to the USB disk under a name typed on the keyboard, which
            // starts filled with Device.PrjName. The disk must be present; the PMT59_projects
            // folder is created if it is missing.
            if (!Directory.Exists("\\Hard Disk"))
            {
                Message.ShowDialog(Constants_Enums.NoUSBflashDiskText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return false;
            }
            if (!Directory.Exists("\\Hard Disk\\PMT59_projects"))
                Directory.CreateDirectory("\\Hard Disk\\PMT59_projects");
            Keyboard.Location = new System.Drawing.Point(item.Rect.Right - 5, item.Rect.Y);
            // The copy itself runs in SetUSBPrjName when the keyboard returns the name.
            Keyboard.ShowDialog("Задайте имя конфигурации:", Device.PrjName, Device.Language, 0, 0, new VirtualKeyboardFullForm.Set_Val_Handler(SetUSBPrjName));
            item.ParentPanel.Redraw();
            return true;
        }
        //===
        private void SetUSBPrjName(String Name)
        {
            // The loaded project's name is kept so it can be put back after the save, whatever the
            // save did to it, and the device keeps its original name.
            String oldPrj = Device.PrjName;
            bool ok = true;
            // The overwrite check is made against the USB folder, not local storage.
            if (Directory.Exists("\\Hard Disk\\PMT59_projects\\" + Name))
                if (Message.ShowDialog(Constants_Enums.ProjectAlreadyExistsText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.YesNo) == DialogResult.No)
                    return;
            MainForm.MForm.InfoBox.Show(Constants_Enums.WaitKonfigSaveCaption, Constants_Enums.WaitKonfigSaveText);
            MainForm.MForm.InfoBox.Refresh();
            // PrjDir points at the USB folder only around the save and is restored right after it,
            // before any message is shown.
            Constants_Enums.PrjDir = "\\Hard Disk\\PMT59_projects\\";
            ok = Device.SaveProject(Name, true, true);
            Device.PrjName = oldPrj;
            Constants_Enums.PrjDir = "\\Storage Card\\Projects\\";
            if (ok)
                Message.ShowDialog(Constants_Enums.USBflashCopyText, Constants_Enums.USBflashCopyCaption, (byte)MessageForm.MesFormType.Ok);
            else
                Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.USBflashCopyCaption, (byte)MessageForm.MesFormType.Ok);
            MainForm.MForm.InfoBox.Hide();
            MainForm.MForm.InfoBox.Refresh();
        }

        //===========================================
        private bool AddScreenSygnalData(MenuItemClass item)
        {
            // Opens AddDiskrForm beside the item and passes Device.AddEventObject as the handler
            // that receives the form's data.
            AddDiskrForm.Location = new System.Drawing.Point(item.Rect.Right - 5, item.Rect.Y);
            AddDiskrForm.ShowDialog(new AddData_Handler(Device.AddEventObject), true, true);
            item.ParentPanel.Redraw();
            return true;
        }
        //==========================Users=========
        private bool AddUser(MenuItemClass item)
        {
            // Users are added only while the count is below Device.MaxUsersCount; with a limit of
            // 10 and 10 users, the limit message is shown and false is returned.
            if (AccessC.User.Count < Device.MaxUsersCount)
            {
                // The new user starts with an empty name and is saved at once, taken as the last
                // entry of AccessC.User.
                AccessC.AddUser("");
                ((Identify_User_class.UserClass)AccessC.User[AccessC.User.Count - 1]).SaveSettings();
                item.ParentPanel.Redraw();
                return true;
            }
            else Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            return false;
        }

        /// <summary>
        /// Sets which property items show before the user panel is drawn. When the current user
        /// passes AccessGrantedFor(int.MaxValue), item 0 is active, and items 2 and 3 show for
        /// every user except the one at position 0 of the list. Otherwise item 0 is inactive and
        /// items 2 and 3 are hidden.
        /// </summary>
        private void BeforeRedrawUserPropertiesPanel(SubMenuPanel panel)
        {
            if (AccessC.CurrentUser.AccessGrantedFor(int.MaxValue))
            {
                panel.GetItem(0).Active = true;
                // SelectedIndex is read through ParentItem before ParentItem is reassigned below.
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
            // The panel is rebound to the item selected in UserListPanel, and its title names that
            // user.
            panel.ParentItem = UserListPanel.SelectedItem;
            panel.Name = "Пользователь: " + panel.ParentItem.Name;
        }

        /// <summary>
        /// Saves the user tied to the properties panel only when the panel reports changes; a
        /// failed save shows a warning and nothing else.
        /// </summary>
        private void OnExitUserPropertiesPanel()
        {
            if (UserPropertiesPanel.Changed)
            {
                Identify_User_class.UserClass user = UserPropertiesPanel.ParentItem.ItemObject as Identify_User_class.UserClass;
                if (!user.SaveSettings())
                {
                    Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, (byte)MessageForm.MesFormType.Ok);
                    UserPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                }
            }
        }

        /// <summary>
        /// Deletes the user whose properties panel is open, after a Yes.
        /// </summary>
        private bool DelUser(MenuItemClass item)
        {
            if (Message.ShowDialog(Constants_Enums.DelUserStrText, Constants_Enums.DelUserStrCaption, (byte)MessageForm.MesFormType.YesNo) == DialogResult.Yes)
            {
                // Settings are deleted for the user object stored on the item, which ExecuteUser
                // places on item 3. The list entry, however, is removed by the index selected in
                // the user list panel two levels up, so both must refer to the same user.
                if (AccessC.User.Count > 0)
                {
                    (item.ItemObject as Identify_User_class.UserClass).DeleteSettings();
                    AccessC.User.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                    // The user list is refilled and hidden, and the properties panel is closed.
                    item.ParentPanel.ParentItem.ParentPanel.FillHide();
                    item.ParentPanel.Hide();
                    return true;
                }
            }
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
            return false;
        }

        /// <summary>
        /// Refills the access list panel with the entries of the user that owns the properties
        /// panel, reached through ParentItem.ParentPanel.ParentItem. Each slot gets the entry's
        /// name and its NamesClass object, and extra entries are dropped when the slots run out.
        /// </summary>
        private void BeforeRedrawUserAccessListPanel(SubMenuPanel panel)
        {
            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuItemClass item;
            // The access list is enumerated under its SyncRoot, because an ArrayList changed
            // during a foreach makes the enumeration throw.
            lock ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as Identify_User_class.UserClass).AccessList.SyncRoot)
            {
                if ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as Identify_User_class.UserClass).AccessList.Count > 0)
                {
                    int index = 0;
                    foreach (NamesClass obj in (panel.ParentItem.ParentPanel.ParentItem.ItemObject as Identify_User_class.UserClass).AccessList)
                    {
                        item = panel.GetItem(index);
                        if (item == null) break;
                        item.Name = obj.Name;
                        item.ItemObject = obj;
                        item.Visible = true;
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the access entry at the panel's selected index after confirmation. Any exception
        /// returns false and skips the repaint.
        /// </summary>
        private bool DelUserAccessRecord(MenuItemClass item)
        {
            try
            {
                if (Message.ShowDialog(Constants_Enums.DelUserAccessText, Constants_Enums.DelUserAccessCaption, (byte)MessageForm.MesFormType.YesNo) == DialogResult.Yes)
                {
                    Identify_User_class.UserClass user = UserPropertiesPanel.ParentItem.ItemObject as Identify_User_class.UserClass;
                    // The access list panel's selected index is taken as the entry's position in
                    // the user's list.
                    user.RemoveAccessedElement(item.ParentPanel.SelectedIndex);
                    item.ParentPanel.FillHide();
                }
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Grants the user access to the element at this panel's selected index. If access is
        /// already granted, a warning is shown at a fixed screen point and the panel is hidden.
        /// Otherwise the element is added, this panel is refilled and hidden, and the panel above
        /// it is redrawn so the new entry shows.
        /// </summary>
        private bool AddUserAccessRecord(MenuItemClass item)
        {
            Identify_User_class.UserClass user = UserPropertiesPanel.ParentItem.ItemObject as Identify_User_class.UserClass;
            if (user.AccessGrantedFor(item.ParentPanel.SelectedIndex))
            {
                Message.Location = new System.Drawing.Point(228, 240);
                Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.AccessWarningText, (byte)MessageForm.MesFormType.Ok, null);
                item.ParentPanel.Hide();
                return false;
            }
            else
            {
                user.AddAccessedElement(item.ParentPanel.SelectedIndex);
                item.ParentPanel.FillHide();
                item.ParentPanel.ParentItem.ParentPanel.Redraw();
                return true;
            }
        }

        //===
        private void BeforeRedrawUserListPanel(SubMenuPanel panel)
        {
            // Adding users is enabled only for a current user that passes
            // AccessGrantedFor(int.MaxValue).
            if (AccessC.CurrentUser.AccessGrantedFor(int.MaxValue))
                panel.CanAdded = true;
            else
                panel.CanAdded = false;
            //---
            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuItemClass item;
            // Users are listed under AccessC.User.SyncRoot; each slot gets the user's name, the
            // user object and UserPropertiesPanel as its next panel.
            lock (AccessC.User.SyncRoot)
            {
                if (AccessC.User.Count > 0)
                {
                    int index = 0;
                    foreach (Identify_User_class.UserClass user in AccessC.User)
                    {
                        item = panel.GetItem(index);
                        if (item == null) break;
                        item.Name = user.Name;
                        item.ItemObject = user;
                        item.NextPanel = UserPropertiesPanel;
                        item.Visible = true;
                        // A slot is active for every user when the current user passes
                        // AccessGrantedFor(int.MaxValue); otherwise only the current user's own
                        // entry is active, and the others are listed inactive.
                        if (AccessC.CurrentUser.AccessGrantedFor(int.MaxValue))
                            item.Active = true;
                        else if (AccessC.CurrentUser == user)
                            item.Active = true;
                        else
                            item.Active = false;
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Binds UserPropertiesPanel to the chosen user before it opens: item 0 reads and sets the
        /// name and item 1 the password, each with its keyboard setter stored in ItemObject. Item 3
        /// gets the user object that DelUser reads, and item 2 is not touched here.
        /// </summary>
        private bool ExecuteUser(MenuItemClass item)
        {
            //set string name
            (UserPropertiesPanel.GetItem(0)).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Identify_User_class.UserClass).Get_Name);
            (UserPropertiesPanel.GetItem(0)).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Identify_User_class.UserClass).Set_Name);
            //set string password
            (UserPropertiesPanel.GetItem(1)).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Identify_User_class.UserClass).Getstr_Pass);
            (UserPropertiesPanel.GetItem(1)).ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Identify_User_class.UserClass).Set_Password);
            (UserPropertiesPanel.GetItem(3)).ItemObject = item.ItemObject;
            return true;
        }
    }
}
