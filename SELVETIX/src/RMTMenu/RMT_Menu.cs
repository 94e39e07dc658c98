/*
 * Holds the handlers behind the device's setup menu: each panel gets a BeforeRedraw method that
 * fills or gates its items from live device data, and each item gets an Execute method that opens
 * a dialog or submenu when chosen. Items carry their own getter in GetValStr and a setter delegate
 * in ItemObject, and the generic keyboard, list and time handlers read and write values only
 * through those delegates. Relay (channel type 2) and current-output (channel type 3) channels
 * share one properties panel per kind. The list panel's BeforeRedraw points that panel at the
 * selected channel, the channel's Execute method rebinds its items, and the OnExit method saves
 * the channel if anything changed. List panels are filled in the same order as their source
 * collections, so a panel's SelectedIndex doubles as the index into the user, screen or data list.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using SELVETIX.Variables;
using MenuVALMETRA;
using Menu;
using Menu.VirtualKeyboard;
using SELVETIX;

namespace RMTMenu
{
    //--------------------------------------------------------------------------
    public partial class RMT_Menu
    {
	//--------------------------------------------------------------------------
	public MenuVALMETRA.MainMenu menu;

        private SubMenuPanel ListPanel;
        /// <summary>
        /// The selected index of this panel is used directly as an index into AccessC.User when the
        /// password is checked.
        /// </summary>
        private SubMenuPanel AccessPanel;
        private SubMenuPanel ScreensPanel;
        private SubMenuPanel DataTypePanel;
        private SubMenuPanel RelayPropertiesPanel;
        private SubMenuPanel RelayListPanel;
        private SubMenuPanel PVIPropertiesPanel;
        private SubMenuPanel PVIListPanel;
        private SubMenuPanel ChanPropertiesPanel;
        private SubMenuPanel ChanListPanel;
        private SubMenuPanel PerifPropertiesPanel;
        private SubMenuPanel PerifListPanel;
        private SubMenuPanel SettingsPanel;
        private SubMenuPanel EthernetPanel;
        private SubMenuPanel UserPropertiesPanel;
        private SubMenuPanel UserListPanel;
        private SubMenuPanel PenPropertiesPanel;
        private SubMenuPanel RazmSelectPanel;
        private SubMenuPanel UstListPanel;
        private SubMenuPanel TrdListPanel;
        private SubMenuPanel UstPropertiesPanel;
        private SubMenuPanel TrdPropertiesPanel;
        private SubMenuPanel PenListPanel;
        private SubMenuPanel EventPropertiesPanel;
        private SubMenuPanel EventListPanel;
        private SubMenuPanel ReportPropertiesPanel;
        private SubMenuPanel ReportListPanel;
        private SubMenuPanel ScreenPropertiesPanel;
        private SubMenuPanel GraphikPropertiesPanel;
        private SubMenuPanel GistPropertiesPanel;
        private SubMenuPanel TablePropertiesPanel;
        private SubMenuPanel ScreenListPanel;
	//--------------------------------------------------------------------------
	bool ReSaveOk = false;
	bool NeedUpdateFlag = false;
	//--------------------------------------------------------------------------
	private void BeforeRedrawMainPanel(SubMenuPanel panel)
	{
	    // Если пользователь зарегистрирован
	    if (AccessC.CurrentUser != null)
	    {
		// Проверим разрешенеи однии пунктов меню
		//----------------------------------------------------------------------
		if (AccessC.CurrentUser.AccessGrantedFor(PUsLevel.PreferProperty))
		{
		    panel.GetItem(2).Active=true; // структура прибора - доступ разрешен
		}
		else
		{
		    panel.GetItem(2).Active=false;// структура прибора - доступ запрещен
		}
		panel.GetItem(3).Active=true;// разметка экранов - доступ всегда разрешен
		//
		if (AccessC.CurrentUser.AccessGrantedFor(PUsLevel.PreferGComm))
		{
		    panel.GetItem(4).Active=true;// связь - доступ разрешен
		}
		else
		{
		    panel.GetItem(4).Active=false;// связь - доступ запрещен
		}
		//
		if (AccessC.CurrentUser.AccessGrantedFor(PUsLevel.PreferService))
		{
		    panel.GetItem(5).Active=true;// сервис - доступ разрешен
		}
		else
		{
		    panel.GetItem(5).Active=false;// сервис - доступ запрещен
		}
		//
		if (AccessC.CurrentUser.Supervizored)
		{
		    // Reaches into the submenu of item 4, so that item must already have a NextPanel with
		    // at least four items when this runs.
		    panel.GetItem(4).NextPanel.GetItem(3).Visible=true;// пункт автосоездания пользователей виден
		}
		else
		{
		    panel.GetItem(4).NextPanel.GetItem(3).Visible=false;// пункт автосоездания пользователей невиден
		}
		//----------------------------------------------------------------------
		// ----- Разрешим доступ к контрлю платформы суперВизорам ---------------
		if (AccessC.CurrentUser.AccessGrantedFor(SUsLevel.PreferService))
		{
		    // This check uses the SUsLevel set of rights rather than PUsLevel, so platform control
		    // is granted separately from the other entries.
		    panel.GetItem(6).Visible=true; // Пункт контроль платформы - виден
		}
		else
		{
		    panel.GetItem(6).Visible=false; // Пункт контроль платформы - невиден
		}
		//-----------------------------------------------------------------------    
	    }
	    else
	    {
		// пользователь не зарегистрирован - заблокируем соотвествующие пункты
		//----------------------------------------------------------------------
		panel.GetItem(2).Active=false;// структура прибора - доступ запрещен
		// Without a logged-in user, screen layout is locked too, unlike the logged-in branch. The
		// visibility of the submenu item under entry 4 is left as it was.
		panel.GetItem(3).Active=false;// разметка экранов - доступ запрещен
		panel.GetItem(4).Active=false;// связь - доступ запрещен
		panel.GetItem(5).Active=false;// сервис - доступ запрещен
		//-----------------------------------------------------------------------    
		// Запретим видимость пункта контролья платформы
		panel.GetItem(6).Visible=false; 
	    }
	}
	//--------------------------------------------------------------------------
	private void BeforeEscapeFrom()
	{
	    // With no screen selected there is nothing to show, so the user gets a warning and stays
	    // in the menu.
	    if (Device.SelectedScreen()==null)
	    {
		Message.Location = new Point(228,240);
		Message.ShowDialog( Constants_Enums.WarningCaption, Constants_Enums.NoOneScreenText, 1, null );
		return;
	    }
	    menu.BaseNode.FillHide();
	    
	    // Goes to the live screen when the data type is 0, when the selected screen's graphic is
	    // hidden, or when the screen type is above 0. In every other case it opens the archive
	    // search window instead.
	    if ((Device.TypeOfScreenData==0)||(Device.SelectedScreen().Graphic.Visible == 0)||(Device.SelectedScreen().Type>0))
	    {
		// Leaving for the live screen also sets CurrentUserID to -1 and turns menu mode off.
		Device.KeyWasPressed();
		Device.ShowScreen();
		//
		AccessC.CurrentUserID = -1;
		MainForm.MForm.MenuMode=false;
	    }
	    else
	    {
		// In this branch menu mode stays on and the user stays logged in; menu keys are routed to
		// the archive window.
		ArhivFindWindow.Show(true);
		//
		MainForm.MForm.OnValmetraMenuKeyPressed=ArhivFindWindow.OnMenuKeyDown;
	    }
	}
	//--------------------------------------------------------------------------
	private bool ExecuteDevicePar(MenuItemClass item)
	{
	    // ItemObject holds the setter the keyboard calls with the new text, and GetValStr supplies
	    // the value shown at start. Without either, nothing opens and the method still returns
	    // true.
	    if (item.ItemObject!=null && item.GetValStr!=null)
	    {
		try
		{
		    // Places the keyboard 5 pixels inside the item's right edge, level with the item's
		    // top.
		    Keyboard.Location=new System.Drawing.Point( item.Rect.Right - 5, item.Rect.Y);
		    Keyboard.ShowDialog( item.Name, item.GetValStr(), item.ItemType, item.MinVal, item.MaxVal, item.ItemObject as VirtualKeyboardFullForm.Set_Val_Handler );
		}
		catch (Exception ex)
		{
		    Message.ShowDialog(ex.Message, Constants_Enums.ErrorCaption, 1);
		    return false;
		}
		finally
		{
		    // Runs on success and on error alike, repainting only the part of the panel the
		    // keyboard covered.
		    item.ParentPanel.RedrawIfIntersect(new Rectangle(Keyboard.Location.X, Keyboard.Location.Y, Keyboard.Size.Width, Keyboard.Size.Height));
		}
	    }
	    return true;
	}
	//------------------------------------------------------------------------------
	private bool ExecuteListPar(MenuItemClass item)
	{
	    try
	    {
		if (item.ItemObject!=null)
		{
		    if (item.GetValStr!=null)
		    {
			// The choice submenu is built once per item, on first use; later calls reuse it and
			// only move the selection.
			if (item.NextPanel==null)
			{
			    //
			    ListPanel = item.CreateNextPanel( item.Name );
			    ListPanel.Position = SubMenuPositionEnum.Paging;
			    //
			    if (item.ItemObjectCollection!=null)
			    {
				// Each string of ItemObjectCollection becomes one choice, in collection order, so
				// a choice's position equals the value index that ExecuteListPunkt passes back.
				foreach (string str in item.ItemObjectCollection)
				{
				    MenuItemClass itm=ListPanel.AddItem(str);   
				    itm.ExecuteItem=ExecuteListPunkt;
				}
			    }
			    else
				return false;
			}
			// Highlights the entry whose text equals the current value string.
			item.NextPanel.SelectItemByName(item.GetValStr());
		    }
		    else
			return false;
		}
	    }
	    catch (Exception ex)
	    {
		Message.ShowDialog(ex.Message, Constants_Enums.ErrorCaption, 1);
		return false;
	    }
	    return true;
	}
	//------------------------------------------------------------------------------
	private bool ExecuteListPunkt(MenuItemClass item) //  записывает значение для списков
	{
	    try
	    {
		// The setter is read from the list's parent item at selection time, not when the list was
		// built. Rebinding ItemObject, as ExecuteRelay and ExecutePVI do, therefore redirects a
		// reused list to the new channel.
		Menu_SetListVal_Handler SetListVal = item.ParentPanel.ParentItem.ItemObject as Menu_SetListVal_Handler;
		// The chosen position is passed as a byte; picking the third entry sends 2.
		if (SetListVal!=null)	SetListVal((byte)item.ParentPanel.SelectedIndex);
	    }
	    catch (Exception ex)
	    {
		Message.ShowDialog(ex.Message, Constants_Enums.ErrorCaption, 1);
	    }
	    finally
	    {
		// The list closes whether or not the setter threw.
		item.ParentPanel.Hide();
	    }
	    return true;
	}
	//------------------------------------------------------------------------------
	//**********************************************************************************************
	private bool ExecuteTimePar(MenuItemClass item) // установить время
	{
	    try
	    {
		// ItemObject is the time setter and ItemObject1 the getter; if either is missing nothing
		// opens and true is returned.
		if (item.ItemObject!=null && item.ItemObject1!=null)
		{
		    //
		    TimeSelForm.Location = new Point( item.Rect.Right - 5, item.Rect.Y );
		    //
		    TimeSelForm.ShowDialog( item.Name, item.ItemObject1 as TimeSForm.Get_Val_Handler, item.ItemObject as TimeSForm.Set_Val_Handler );
		    //
		    item.ParentPanel.Redraw();
		}
	    }
	    catch
	    {
		// Any exception is swallowed and reported only through the false result, with no message
		// shown.
		return false;
	    }
	    return true;
	}
	//**********************************************************************************************
	private bool ExecuteDateTimePar(MenuItemClass item) // установить дату - время
	{
	    try
	    {
		DateTimeSelForm.Location = new Point( item.Rect.Right - 5, item.Rect.Y );
		// Keeps the dialog on screen with a 10-pixel margin, as the other dialogs do.
		if (DateTimeSelForm.Location.Y + DateTimeSelForm.Height > Constants_Enums.ScrYres)
		    DateTimeSelForm.Location = new Point(DateTimeSelForm.Location.X, Constants_Enums.ScrYres - 10 - DateTimeSelForm.Height);
		// Example: with ScrXres 640, a form 200 wide and an item whose right edge is 700, X starts
		// at 695; 695 + 200 exceeds 640, so X becomes 640 - 10 - 200 = 430.
		if (DateTimeSelForm.Location.X + DateTimeSelForm.Width > Constants_Enums.ScrXres)
		    DateTimeSelForm.Location = new Point(Constants_Enums.ScrXres - 10 - DateTimeSelForm.Width, DateTimeSelForm.Location.Y);
		DateTimeSelForm.ShowDialog();
		// Lets pending window messages run after the dialog closes, before the panel is redrawn.
		Application.DoEvents();
		//
		item.ParentPanel.Redraw();//новое для улучшения перерисовки
	    }
	    catch
	    {
		return false;
	    }
	    return true;
	}
	//--------------------------------------------------------------------------
	private bool ExecuteAccess(MenuItemClass item)
	{
	    try
	    {
		Keyboard.Location=new Point(item.Rect.Right-5, item.Rect.Y);
		// Asks for the password with no starting text, input type 8 and no range; the entered text
		// is passed to SetPassword.
		Keyboard.ShowDialog("Введите пароль:", "",8,0,0,SetPassword);
		//
		item.ParentPanel.Hide();
		//
		menu.ReDraw();
	    }
	    catch
	    {
		return false;
	    }
	    return true;
	}
	//--------------------------------------------------------------------------
	private void SetPassword(string Pass)
	{
	    //
	    Identify_User_class.UserClass us = (Identify_User_class.UserClass)AccessC.User[AccessPanel.SelectedIndex];
	    //
	    if (us.IsCorrectPassword(Pass))
	    {
		//
		AccessC.CurrentUserID = AccessPanel.SelectedIndex;
		//
		Message.Location = new Point(228,240);
		// On success CurrentUserID becomes the list position, and the mode label shows the user's
		// name.
		Message.ShowDialog(Constants_Enums.PasswordCorrectCaption, Constants_Enums.PasswordCorrectText, 1, null );
		//
		MainForm.MForm.ModeNameLbl.Text="Главное меню ( " + AccessC.CurrentUser.Name + " )";
	    }
	    else
	    {
		Message.Location = new Point(228,240);
		// A wrong password leaves CurrentUserID as it was.
		Message.ShowDialog(Constants_Enums.PasswordInCorrectCaption, Constants_Enums.PasswordInCorrectText, 1, null );
	    }
	}
	//--------------------------------------------------------------------------
	private void BeforeRedrawAccessPanel(SubMenuPanel panel)
	{
	    //
	    for (int i = 0; i<panel.ItemsCount; i++)
	    {
		// This loop covers every item, including the last, unlike the screen and channel panels
		// below.
		panel.GetItem(i).Visible=false;
		panel.GetItem(i).ItemObject=null;
	    }
	    //
	    MenuItemClass ItemM;
	    //
	    lock (AccessC.User.SyncRoot)
	    {
		// Enumerates the user list under its SyncRoot lock so it cannot change mid-loop. Users
		// beyond the panel's item count are not listed.
		if (AccessC.User.Count > 0)
		{
		    int i = 0;
		    //
		    foreach (Identify_User_class.UserClass us in AccessC.User)
		    {
			// 
			ItemM = panel.GetItem(i);
			//
			if (ItemM==null) break;
			//
			ItemM.Name = us.Name;
			ItemM.Visible = true;
			//
			i++;
		    }
		}
	    }
	}
	//--------------------------------------------------------------------------
	private bool ExecuteArhWorkSel (MenuItemClass item)
	{
	    try
	    {
		MSF.Location=new Point(item.Rect.Right-5, item.Rect.Y);
		// MSF is shown with true here and with false for report copying; both open at the item's
		// right edge.
		MSF.Show(true);
	    }
	    catch
	    {
		return false;
	    }
	    return true;
	}
	//--------------------------------------------------------------------------
	private bool ExecuteCopyReports (MenuItemClass item)
	{
	    try
	    {
		MSF.Location=new Point(item.Rect.Right-5, item.Rect.Y);
		MSF.Show(false);
	    }
	    catch
	    {
		return false;
	    }
	    return true;
	}
	//--------------------------------------------------------------------------
	private bool ExecuteWatch(MenuItemClass item)
	{
	    if (item.NextPanel!=null)
	    {
		// Binds the watch submenu's items 0 and 1 to the current screen name and data type; false
		// when the item has no submenu.
		item.NextPanel.GetItem(0).GetValStr=Get_ScreensStrVal;
		item.NextPanel.GetItem(1).GetValStr=Get_DataTypeStrVal;
		return true;
	    }
	    else
		return false;
	}
	//--------------------------------------------------------------------------
	private bool ExecuteScreensSel(MenuItemClass item)
	{
	    // Returning false when the device has no screens keeps the screen list from opening.
	    if (Device.Screen.Count==0) return false;
	    return true;
	}
	//--------------------------------------------------------------------------
	private string Get_ScreensStrVal()
	{
	    // When no screen is selected, the fallback text is shown in place of a screen name.
	    if (Device.SelectedScreen() != null)
		return Device.SelectedScreen().Name;
	    else
		return "нет экранов";
	}
	//--------------------------------------------------------------------------
	private void BeforeRedrawScreensPanel(SubMenuPanel panel)
	{
	    //
	    // Очистим все пункты меню
	    for (int i = 0; i<panel.ItemsCount-1; i++)
	    {
		// The loop stops at ItemsCount-1, so the panel's last item is never hidden or overwritten.
		panel.GetItem(i).Visible=false;
		panel.GetItem(i).ItemObject=null;
	    }
	    //
	    MenuItemClass ItemM;
	    //
	    lock (Device.Screen.SyncRoot)
	    {
		// Если есть я хоть один, то заполним список доступных экранов из устройства
		//
		if (Device.Screen.Count > 0)
		{
		    int i = 0;
		    foreach(ScreenClass scr in Device.Screen)
		    {
			ItemM = panel.GetItem(i);
			if (ItemM==null) break;
			ItemM.Name=scr.Name;
			ItemM.Visible = true;
			i++;
		    }
		    // Highlights the active screen; item i corresponds to Device.Screen[i], which
		    // ExecuteScreens relies on.
		    panel.SelectedIndex = Device.ActiveScreen;
		}
	    }
	}
	//--------------------------------------------------------------------------
	private bool ExecuteScreens(MenuItemClass item)
	{
	    try
	    {
		// The item's position in the panel is taken as the screen index; the byte cast limits it
		// to 0 to 255.
		int SelScr = item.ParentPanel.IndexOf(item);
		Device.Set_ActiveScreen((byte)SelScr);
		item.ParentPanel.Hide();
	    }
	    catch
	    {
		return false;
	    }
	    return true;
	}
	//--------------------------------------------------------------------------
	private string Get_DataTypeStrVal()
	{
	    // TypeOfScreenData indexes the name list directly, so it must lie within
	    // TypeOfScreenDataList.
	    return Constants_Enums.TypeOfScreenDataList[Device.TypeOfScreenData];
	}
	//--------------------------------------------------------------------------
	private void BeforeRedrawDataTypePanel(SubMenuPanel panel)
	{
	    panel.SelectedIndex = Device.TypeOfScreenData;
	}
	//--------------------------------------------------------------------------
	private bool ExecuteDataType(MenuItemClass item)
	{
	    try
	    {
		// As with screens, the chosen item's position is the data type value: the first entry sets
		// type 0.
		int SelDT = item.ParentPanel.IndexOf(item);
		Device.Set_TypeOfScreenData((byte)SelDT);
		//
		item.ParentPanel.Hide();
	    }
	    catch
	    {
		return false;
	    }
	    return true;
	}
	//--------------------------------------------------------------------------
	private bool ExecuteWatchReports(MenuItemClass item)
	{
	    try
	    {
		if (Device.Report.Count > 0)
		{
		    // The report view opens at a fixed position, and menu keys are routed to it until it
		    // releases them.
		    ReportViewPanel.Location = new Point(200,170);
		    ReportViewPanel.BringToFront();
		    //
		    ReportViewPanel.ShowWnd();
		    //
		    MainForm.MForm.OnValmetraMenuKeyPressed=ReportViewPanel.OnMenuKeyDown;
		}
		else
		{
		    Message.Location = new Point(228,240);
		    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoOneReportText, 1, null );

		    // Repaints the menu tree after the warning and returns false, so nothing opens when
		    // there are no reports.
		    menu.BaseNode.Redraw();
		    return false;
		}
	    }
	    catch
	    {
		return false;
	    }
	    return true;
	}
	//--------------------------------------------------------------------------
	private void BeforeRedrawRelayPropertiesPanel(SubMenuPanel panel)
	{
	    // One properties panel serves every relay; pointing ParentItem at the selected list item
	    // makes the title, the save on exit and the formula setter act on that relay's channel.
	    panel.ParentItem = RelayListPanel.SelectedItem;
	    //
	    panel.Name = "Реле: " + panel.ParentItem.Name;
	}
	//--------------------------------------------------------------------------
	private void OnExitRelayPropertiesPanel()
	{
	    // Saves only when the panel was marked changed; on failure it warns and repaints the area
	    // under the message box.
	    if (RelayPropertiesPanel.Changed==true)
	    {
		PeriferalsClass.Channal_class ch = RelayPropertiesPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;
		//
		if (ch.SaveSettings()==false)
		{
		    //
		    Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
		    //
		    RelayPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
		}
	    }
	}
	//--------------------------------------------------------------------------
	private bool AddRelData(MenuItemClass item)
	{
	    PeriferalsClass.Channal_class ch;
	    //
	    ch= RelayPropertiesPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;
	    // New entries are allowed only below MaxDataCount: with a limit of 8 and 8 entries, the
	    // limit warning is shown instead.
	    if (ch.Data.Count<ch.MaxDataCount)
	    {
		AddDiskrForm.Location=new Point(item.Rect.Right - 5,item.Rect.Y);
		AddDiskrForm.ShowDialog(ch.AddData,true,true);
		//
		item.ParentPanel.RedrawIfIntersect(new Rectangle(AddDiskrForm.Location.X, AddDiskrForm.Location.Y, AddDiskrForm.Size.Width, AddDiskrForm.Size.Height));
		//
		return true;
	    }
	    else
	    {
		Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
		//
		item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
		//
		return false;
	    }
	}
	//--------------------------------------------------------------------------
	private bool DelRelData(MenuItemClass item)
	{
	    try
	    {
		// Dialog type 0 asks for confirmation; only Yes deletes anything.
		if (Message.ShowDialog(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, 0) == DialogResult.Yes)
		{
		    PeriferalsClass.Channal_class ch = RelayPropertiesPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;
		    // The selected position in the data list is the index into ch.Data; this holds because
		    // the data list is filled in ch.Data order.
		    ch.RemoveDataAt(item.ParentPanel.SelectedIndex);
		    //
		    item.ParentPanel.FillHide();
		}
		//
		item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
	    }
	    catch
	    {
		return false;
	    }
	    return true;
	}
	//--------------------------------------------------------------------------
	private void BeforeRedrawRelayListPanel(SubMenuPanel panel)
	{
	    //
	    // Очистим все пункты меню
	    for (int k = 0; k<panel.ItemsCount-1; k++)
	    {
		panel.GetItem(k).Visible=false;
		panel.GetItem(k).ItemObject=null;
	    }
	    //
	    MenuItemClass ItemM;
	    //
	    int i = 0;
	    //
	    lock (Device.Periferals.SyncRoot)
	    {
		foreach(PeriferalsClass p in Device.Periferals)
		{
		    //
		    foreach (PeriferalsClass.Channal_class ch in p.Channal) 
		    {
			// Collects type 2 channels from all peripherals into one flat list, in peripheral and
			// then channel order. Each item points to the shared properties panel and carries its
			// channel.
			if (ch.Type==2)
			{
			    ItemM = panel.GetItem(i);
			    //
			    if (ItemM==null) break;
			    //
			    ItemM.Name = ch.Name;
			    ItemM.NextPanel=RelayPropertiesPanel;
			    ItemM.ItemObject = ch;
			    ItemM.Visible = true;
			    //
			    i++;
			}
		    }
		}
	    }
	}
	//--------------------------------------------------------------------------
	private void SetRelayCalcFunc(string Func)
	{
	    bool err;
	    //
	    MenuItemClass ItemM = RelayPropertiesPanel.SelectedItem; 
	    // The channel is found through the properties panel's parent item, as set by
	    // BeforeRedrawRelayPropertiesPanel.
	    PeriferalsClass.Channal_class ch = ItemM.ParentPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;
	    //
	    Func=Func.Replace(',','.');
	    //
	    string OldCalc = ch.Get_Calc();
	    ch.Set_Calc(Func);
	    //
	    ch.Func.GetFuncResult(out err);
	    // Every comma was turned into a dot first, so "1,5" is stored as "1.5". Set_Calc has
	    // already run before this test evaluation; an error puts the previous formula back.
	    if (err)
	    {
		ch.Set_Calc(OldCalc);
		// The warning adds the evaluator's last error to the standard text.
		Message.ShowDialog(Constants_Enums.ErrFuncText+ch.Func.LastError, Constants_Enums.WarningCaption, 1);
		//
		RelayPropertiesPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
	    }
	}
	//--------------------------------------------------------------------------
	private bool ExecuteRelay(MenuItemClass item)
	{
	    // Rebinds the shared panel to this relay. Item 1 edits the formula through
	    // SetRelayCalcFunc, item 2 picks from MajorType through Set_Major, and item 3 shows the
	    // live value.
	    RelayPropertiesPanel.GetItem(1).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_Calc;
	    RelayPropertiesPanel.GetItem(1).ItemObject= new VirtualKeyboardFullForm.Set_Val_Handler(SetRelayCalcFunc);	    
	    //
	    RelayPropertiesPanel.GetItem(2).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_sMajor;
	    RelayPropertiesPanel.GetItem(2).ItemObject=  new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Major);
	    RelayPropertiesPanel.GetItem(2).ItemObjectCollection=Constants_Enums.MajorType;
	    //
	    RelayPropertiesPanel.GetItem(3).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_Value;

	    return true;
	}
	//--------------------------------------------------------------------------
	private void BeforeRedrawRelayDataListPanel(SubMenuPanel panel) 
	{
	    try
	    {
		// The channel comes from the relay list's current selection; any exception while filling
		// ends the method silently.
		PeriferalsClass.Channal_class ch = (PeriferalsClass.Channal_class)RelayListPanel.SelectedItem.ItemObject;
		//
		// Очистим все пункты меню
		for (int k = 0; k<panel.ItemsCount-1; k++)
		{
		    panel.GetItem(k).Visible=false;
		    panel.GetItem(k).ItemObject=null;
		}
		//
		MenuItemClass ItemM;
		//
		int i = 0;
		//
		lock (ch.Data.SyncRoot)
		{
		    foreach(DPenClass dp in ch.Data)
		    {
			//
			ItemM = panel.GetItem(i);
			//
			if (ItemM==null) break;
			//							
			ItemM.Name = dp.Name;
			ItemM.ItemObject=dp;
			// An entry's item becomes visible only when its data object is not null.
			if (dp!=null) ItemM.Visible = true;
			//
			i++;
		    }
		}
	    }
	    catch {}
	}
	//--------------------------------------------------------------------------
	private void BeforeRedrawPVIPropertiesPanel(SubMenuPanel panel)
	{
	    // Works like the relay case: the shared current-output panel is pointed at the output
	    // selected in its list.
	    panel.ParentItem = PVIListPanel.SelectedItem;
	    panel.Name = "Токовый выход: " + panel.ParentItem.Name;
	}
	//--------------------------------------------------------------------------
	private void OnExitPVIPropertiesPanel()
	{
	    if (PVIPropertiesPanel.Changed==true)
	    {
		PeriferalsClass.Channal_class ch = PVIPropertiesPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;
		//
		if (ch.SaveSettings()==false)
		{
		    //
		    Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
		    //
		    PVIPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
		}
	    }
	}
	//--------------------------------------------------------------------------
	private bool AddPVIData(MenuItemClass item)
	{
	    PeriferalsClass.Channal_class ch;
	    //
	    ch= PVIPropertiesPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;
	    // Same limit as for relays: adding is refused once Data.Count reaches MaxDataCount.
	    if (ch.Data.Count<ch.MaxDataCount)
	    {
		AddDiskrForm.Location=new Point(item.Rect.Right - 5,item.Rect.Y);
		AddDiskrForm.ShowDialog(ch.AddData,true,true);
		//
		item.ParentPanel.RedrawIfIntersect(new Rectangle(AddDiskrForm.Location.X, AddDiskrForm.Location.Y, AddDiskrForm.Size.Width, AddDiskrForm.Size.Height));
		//
		return true;
	    }
	    else
	    {
		Message.ShowDialog(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption, 1);
		//
		item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
		//
		return false;
	    }
	}
	//--------------------------------------------------------------------------
	private bool DelPVIData(MenuItemClass item)
	{
	    try
	    {
		if (Message.ShowDialog(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, 0) == DialogResult.Yes)
		{
		    PeriferalsClass.Channal_class ch;
		    ch = PVIPropertiesPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;
		    // Deletes by the data list's selected position, which matches ch.Data order.
		    ch.RemoveDataAt(item.ParentPanel.SelectedIndex);
		    item.ParentPanel.FillHide();
		}
		//
		item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
	    }
	    catch
	    {
		return false;
	    }
	    return true;
	}
	//--------------------------------------------------------------------------
	private void BeforeRedrawPVIListPanel(SubMenuPanel panel)
	{
	    //
	    // Очистим все пункты меню
	    for (int k = 0; k<panel.ItemsCount-1; k++)
	    {
		panel.GetItem(k).Visible=false;
		panel.GetItem(k).ItemObject=null;
	    }
	    //
	    MenuItemClass ItemM;
	    //
	    int i = 0;
	    //
	    lock (Device.Periferals.SyncRoot)
	    {
		foreach(PeriferalsClass p in Device.Periferals)
		{
		    //
		    foreach (PeriferalsClass.Channal_class ch in p.Channal) 
		    {
			// Lists only type 3 channels, across all peripherals, each linked to the shared
			// current-output properties panel.
			if (ch.Type==3)
			{
			    ItemM = panel.GetItem(i);
			    //
			    if (ItemM==null) break;
			    //
			    ItemM.Name = ch.Name;
			    ItemM.NextPanel=PVIPropertiesPanel;
			    ItemM.ItemObject = ch;
			    ItemM.Visible = true;
			    //
			    i++;
			}
		    }
		}
	    }
	}
	//--------------------------------------------------------------------------
	private void SetPVICalcFunc(string Func)
	{
	    bool err;
	    //
	    MenuItemClass ItemM = PVIPropertiesPanel.SelectedItem; 
	    // The channel is reached through the properties panel's parent item, the output chosen in
	    // the list.
	    PeriferalsClass.Channal_class ch = ItemM.ParentPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;
	    //
	    Func=Func.Replace(',','.');
	    //
	    string OldCalc = ch.Get_Calc();
	    ch.Set_Calc(Func);
	    //
	    ch.Func.GetFuncResult(out err);
	    // Same as for relays: commas became dots, Set_Calc ran before this check, and an error
	    // puts the previous formula back.
	    if (err)
	    {
		ch.Set_Calc(OldCalc);
		Message.ShowDialog(Constants_Enums.ErrFuncText+ch.Func.LastError, Constants_Enums.WarningCaption, 1);
		//
		PVIPropertiesPanel.RedrawIfIntersect(new Rectangle(Message.Location.X, Message.Location.Y, Message.Size.Width, Message.Size.Height));
	    }
	}
	//--------------------------------------------------------------------------
	private bool ExecutePVI(MenuItemClass item)
	{
	    // Rebinds the shared panel to this output: item 1 is the formula, item 2 the output type
	    // from ChanPVIType, items 3 and 4 the two range values, and item 5 the live value.
	    PVIPropertiesPanel.GetItem(1).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_Calc;
	    PVIPropertiesPanel.GetItem(1).ItemObject= new VirtualKeyboardFullForm.Set_Val_Handler(SetPVICalcFunc);	    
	    //
	    PVIPropertiesPanel.GetItem(2).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SPVIType;
	    PVIPropertiesPanel.GetItem(2).ItemObject=  new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_PVIType);
	    PVIPropertiesPanel.GetItem(2).ItemObjectCollection=Constants_Enums.ChanPVIType;
	    //	    
	    PVIPropertiesPanel.GetItem(3).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SdPH;
	    // The explicit cast turns the channel's setter into the keyboard's delegate type, so
	    // ExecuteDevicePar's cast back to Set_Val_Handler finds a usable setter.
	    PVIPropertiesPanel.GetItem(3).ItemObject = (VirtualKeyboardFullForm.Set_Val_Handler)(item.ItemObject as PeriferalsClass.Channal_class).Set_dPH;
	    //
	    PVIPropertiesPanel.GetItem(4).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SdPL;
	    PVIPropertiesPanel.GetItem(4).ItemObject = (VirtualKeyboardFullForm.Set_Val_Handler)(item.ItemObject as PeriferalsClass.Channal_class).Set_dPL;
	    //
	    PVIPropertiesPanel.GetItem(5).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_Value;
	    
	    return true;
	}
    }
}
