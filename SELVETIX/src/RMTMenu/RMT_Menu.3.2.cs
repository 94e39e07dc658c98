/*
 * Event handlers for the RMT_Menu form that drive a nested menu of pens (PenClass), each pen's Ust
 * and Trend entries, and the pen data lists. Before-redraw handlers fill list panels from
 * Device.Pen or from a pen's Ust/Trend collections, binding each slot to its object and to the
 * properties panel it opens. Properties panels get getter and setter delegates of the selected
 * object, and the exit handlers persist changes. Add, delete and copy handlers change the
 * collections, save or delete stored settings and refresh panels. Handlers reach the owning pen by
 * walking ParentItem/ParentPanel links up the menu tree, so their depth depends on where each
 * panel sits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SELVETIX.Variables;
using SELVETIX;
using Menu;
using MenuVALMETRA;

namespace RMTMenu
{ 
	public partial class RMT_Menu
	{
		/// <summary>
		/// Sets which items are usable from the current user's rights before the panel is drawn.
		/// When no user is logged on, nothing is touched, so items keep whatever Active and Visible
		/// states they had.
		/// </summary>
		void BeforeRedrawGMPanel(SubMenuPanel panel)
		{	
			if(AccessC.CurrentUser != null)
				{
					if(AccessC.CurrentUser.AccessGrantedFor((int)Identify_User_class.User.UserRights.RIGHT_CHANGE_NAME))
						panel.GetItem(0).Active = true;
					else
						panel.GetItem(0).Active = false;

					if(AccessC.CurrentUser.AccessGrantedFor((int)Identify_User_class.User.UserRights.RIGHT_CHANGE_NAME))
						panel.GetItem(1).Active = true;
					else	
						panel.GetItem(1).Active = false;
					
					// Item 2 becomes active if the user holds any one of these three rights.
					if(AccessC.CurrentUser.AccessGrantedFor((int)Identify_User_class.User.UserRights.RIGHT_CHANGE_DIAG_GRANIC) ||
						AccessC.CurrentUser.AccessGrantedFor((int)Identify_User_class.User.UserRights.RIGHT_CHANGE_MIN_VAL) ||
						AccessC.CurrentUser.AccessGrantedFor((int)Identify_User_class.User.UserRights.RIGHT_CHANGE_MAX_VAL) )
						panel.GetItem(2).Active = true;
					else
						panel.GetItem(2).Active = false;
					
					if(AccessC.CurrentUser.AccessGrantedFor((int)Identify_User_class.User.UserRights.RIGHT_CHANGE_SHOW_RESULT))
						panel.GetItem(3).Active = true;
					else
						panel.GetItem(3).Active = false;
					
					if(AccessC.CurrentUser.AccessGrantedFor((int)Identify_User_class.User.UserRights.RIGHT_CHANGE_PARAM_ARCHIVE))
						panel.GetItem(4).Active = true;
					else
						panel.GetItem(4).Active = false;
					
					if(AccessC.CurrentUser.AccessGrantedFor((int)Identify_User_class.User.UserRights.RIGHT_CHANGE_PARAM_ARCHIVE))
						panel.GetItem(5).Active = true;
					else
						panel.GetItem(5).Active = false;

					if(AccessC.CurrentUser.AccessGrantedFor((int)Identify_User_class.User.UserRights.RIGHT_SWITCH_GM))
						panel.GetItem(6).Active = true;
					else
						panel.GetItem(6).Active = false;
					
					// Item 7 is made visible for every logged-on user, without a rights check.
					panel.GetItem(7).Visible = true;
					
					// Items 8 through 15, eight in all, are shown or hidden together, so the panel
					// must hold at least 16 items or GetItem would return nothing to set.
					if(AccessC.CurrentUser.AccessGrantedFor((int)Identify_User_class.User.UserRights.RIGHT_VIEW_PEN_PARAMETERS))
						for (int i=8; i<16; i++)
							panel.GetItem(i).Visible = true;
					else
						for (int i=8; i<16; i++)
							panel.GetItem(i).Visible = false; 
				}
		}
		/// <summary>
		/// Ties this shared panel to the pen currently selected in PenListPanel and titles it with
		/// that pen's name. PenListPanel must have a selection here, or reading ParentItem.Name
		/// throws.
		/// </summary>
		void BeforeRedrawPenPropertiesPanel(SubMenuPanel panel)
		{
			panel.ParentItem = this.PenListPanel.SelectedItem;
			panel.Name = "Перо: " + panel.ParentItem.Name;
		}
		/// <summary>
		/// Persists the pen only when the panel reports a change. If SaveSettings returns false, a
		/// warning dialog is shown.
		/// </summary>
		void OnExitPenPropertiesPanel()
		{
			if (PenPropertiesPanel.Changed)
			{
				PenClass cur_pen = ((PenClass)PenPropertiesPanel.ParentItem.ItemObject);
				if (!cur_pen.SaveSettings(false))
				{
					this.Message.ShowDialog(Constants_Enums.SaveSettingsErrText,Constants_Enums.WarningCaption,1);
					// After the dialog closes, only the region of the parent panel that it covered
					// is repainted, using the dialog's location and size.
					this.PenPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
				}
			}			
		}

		/// <summary>
		/// Rebinds items 0–5 to the Ust object selected in UstListPanel on every redraw, because
		/// one panel instance serves every entry. Free-text fields get VirtualKeyboard set
		/// handlers. Items 3 and 4 pick from a list, so they get Menu_SetListVal_Handler plus the
		/// collection of allowed values.
		/// </summary>
		void BeforeRedrawUstPropertiesPanel(SubMenuPanel panel)
		{
			panel.ParentItem = this.UstListPanel.SelectedItem;
			panel.Name = "Уставка: " + panel.ParentItem.Name;
			panel.GetItem(0).GetValStr =  new Menu_GetStrVal_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Get_Name);					
			panel.GetItem(0).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_Name);					
			panel.GetItem(1).GetValStr =  new Menu_GetStrVal_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Getstr_Value);					
			panel.GetItem(1).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_Value);					
			panel.GetItem(2).GetValStr =  new Menu_GetStrVal_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Getstr_Gister);					
			panel.GetItem(2).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_Gister);					
			panel.GetItem(3).GetValStr =  new Menu_GetStrVal_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Getstr_Type);					
			panel.GetItem(3).ItemObject =  new Menu_SetListVal_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_Type);					
			panel.GetItem(3).ItemObjectCollection = Constants_Enums.UstType;
			panel.GetItem(4).GetValStr =  new Menu_GetStrVal_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Getstr_Major);					
			panel.GetItem(4).ItemObject =  new Menu_SetListVal_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_Major);					
			panel.GetItem(4).ItemObjectCollection = Constants_Enums.MajorType;
			panel.GetItem(5).GetValStr =  new Menu_GetStrVal_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Getstr_TimeOut);					
			panel.GetItem(5).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.UstClass)(panel.ParentItem.ItemObject)).Set_TimeOut);					
			// Item 6 carries the Ust object itself rather than a delegate.
			panel.GetItem(6).ItemObject = panel.ParentItem.ItemObject;
		}

		/// <summary>
		/// Same save-on-exit pattern as the pen panel, but UstClass.SaveSettings takes no argument.
		/// </summary>
		void OnExitUstPropertiesPanel()
		{
			if (UstPropertiesPanel.Changed)
			{
				PenClass.UstClass cur_ust = ((PenClass.UstClass)UstPropertiesPanel.ParentItem.ItemObject);
				if (!cur_ust.SaveSettings())
				{
					this.Message.ShowDialog(Constants_Enums.SaveSettingsErrText,Constants_Enums.WarningCaption,1);
					this.UstPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
				}
			}			
		}
		/// <summary>
		/// Trend counterpart of the Ust binding. Item 2 chooses from TrendType, and item 4 carries
		/// the TrendClass object itself.
		/// </summary>
		void BeforeRedrawTrdPropertiesPanel(SubMenuPanel panel)
		{
			panel.ParentItem = this.TrdListPanel.SelectedItem;
			panel.Name = "Тренд: " + panel.ParentItem.Name;
			panel.GetItem(0).GetValStr =  new Menu_GetStrVal_Handler(((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Get_Name);					
			panel.GetItem(0).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Set_Name);					
			panel.GetItem(1).GetValStr =  new Menu_GetStrVal_Handler(((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Getstr_Value);					
			panel.GetItem(1).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Set_Value);					
			panel.GetItem(2).GetValStr =  new Menu_GetStrVal_Handler(((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Getstr_Type);					
			panel.GetItem(2).ItemObject =  new Menu_SetListVal_Handler(((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Set_Type);					
			panel.GetItem(2).ItemObjectCollection = Constants_Enums.TrendType;
			panel.GetItem(3).GetValStr =  new Menu_GetStrVal_Handler(((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Getstr_TimeTrend);					
			panel.GetItem(3).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass.TrendClass)(panel.ParentItem.ItemObject)).Set_TimeTrend);					
			panel.GetItem(4).ItemObject = panel.ParentItem.ItemObject;
		}
		void OnExitTrdPropertiesPanel()
		{
			if (TrdPropertiesPanel.Changed)
			{
				PenClass.TrendClass cur_trd = ((PenClass.TrendClass)TrdPropertiesPanel.ParentItem.ItemObject);
				if (!cur_trd.SaveSettings())
				{
					this.Message.ShowDialog(Constants_Enums.SaveSettingsErrText,Constants_Enums.WarningCaption,1);
					this.TrdPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
				}
			}			
		}


		/// <summary>
		/// The pen is found two levels up: the list panel's opening item, that item's panel, then
		/// the pen item above it. Example: with MaxUstCount 4 and 3 entries, a new entry with an
		/// empty name is added and saved. With 4 entries, a warning is shown and false is returned.
		/// </summary>
		bool AddUst(MenuItemClass item)
		{
			PenClass cur_pen = (((PenClass)item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject));
			if (cur_pen.Ust.Count < cur_pen.MaxUstCount)
			{
				cur_pen.AddUst("");
				((PenClass.UstClass)cur_pen.Ust[cur_pen.Ust.Count-1]).SaveSettings();
				// A full Redraw runs the before-redraw handler, so the new entry appears in the
				// list.
				item.ParentPanel.Redraw();
			return true;
			}
			else
			{
				this.Message.ShowDialog(Constants_Enums.ExtLimitStrText,Constants_Enums.WarningCaption,1);
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
				return false;
			}
		}
		/// <summary>
		/// Rebuilds the Ust list from the owning pen on each redraw. The reset loop stops before
		/// the last item, leaving that final slot untouched while all the others are hidden and
		/// unbound.
		/// </summary>
		void BeforeRedrawUstListPanel(SubMenuPanel panel)
		{
			panel.CanAdded = true;
			for (int i=0; i<panel.ItemsCount-1; i++)
			{
				panel.GetItem(i).Visible = false;
				panel.GetItem(i).ItemObject = null;
			}		
			MenuItemClass t_item;
			// Holding the collection's SyncRoot keeps other code that locks the same root from
			// changing the list while it is enumerated.
			lock (((PenClass)panel.ParentItem.ParentPanel.ParentItem.ItemObject).Ust.SyncRoot)
			{
				if (((PenClass)panel.ParentItem.ParentPanel.ParentItem.ItemObject).Ust.Count>0)
				{
					int count=0;
					foreach (PenClass.UstClass cur_ust in ((PenClass)panel.ParentItem.ParentPanel.ParentItem.ItemObject).Ust)
					{
						t_item = panel.GetItem(count);
						// A null slot means the panel has fewer slots than entries, so any
						// remaining entries are not listed. Example: 3 entries fill slots 0–2, and
						// each opens UstPropertiesPanel.
						if (t_item == null)
							break;
						t_item.Name = cur_ust.Name;
						t_item.NextPanel = UstPropertiesPanel;
						t_item.ItemObject = cur_ust;
						t_item.Visible = true;
						count++;
					}
				}
			}
		}

		/// <summary>
		/// Trend counterpart of AddUst, limited by MaxTrendCount and saving the appended last
		/// trend.
		/// </summary>
		bool AddTrd(MenuItemClass item)
		{
			PenClass cur_pen = (((PenClass)item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject));
			if (cur_pen.Trend.Count < cur_pen.MaxTrendCount)
			{
				cur_pen.AddTrend("");
				((PenClass.TrendClass)cur_pen.Trend[cur_pen.Trend.Count-1]).SaveSettings();
				item.ParentPanel.Redraw();
				return true;
			}
			else
			{
				this.Message.ShowDialog(Constants_Enums.ExtLimitStrText,Constants_Enums.WarningCaption,1);
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
				return false;
			}
		}
		/// <summary>
		/// Trend counterpart of BeforeRedrawUstListPanel: slots are cleared except the last, then
		/// filled from the pen's Trend collection under its SyncRoot.
		/// </summary>
		void BeforeRedrawTrdListPanel(SubMenuPanel panel)
		{
			panel.CanAdded = true;
			for (int i=0; i<panel.ItemsCount-1; i++)
			{
				panel.GetItem(i).Visible = false;
				panel.GetItem(i).ItemObject = null;
			}		
			MenuItemClass t_item;
			lock (((PenClass)panel.ParentItem.ParentPanel.ParentItem.ItemObject).Trend.SyncRoot)
			{
				if (((PenClass)panel.ParentItem.ParentPanel.ParentItem.ItemObject).Trend.Count>0)
				{
					int count=0;
					foreach (PenClass.TrendClass cur_trd in ((PenClass)panel.ParentItem.ParentPanel.ParentItem.ItemObject).Trend)
					{
						t_item = panel.GetItem(count);
						if (t_item == null)
							break;
						t_item.Name = cur_trd.Name;
						t_item.NextPanel = TrdPropertiesPanel;
						t_item.ItemObject = cur_trd;
						t_item.Visible = true;
						count++;
					}
				}
			}
		}

		/// <summary>
		/// Asks for confirmation; mode 0 makes ShowDialog return the user's choice. The pen lookup
		/// goes one level deeper than in AddUst, because this item sits in the properties panel
		/// opened from the list.
		/// </summary>
		bool DelUst(MenuItemClass item)
		{
			if (this.Message.ShowDialog(Constants_Enums.DelUstStrText,Constants_Enums.DelUstStrCaption,0)==DialogResult.Yes)
			{	
				// Deletion goes ahead only on Yes with a non-empty Ust list. The stored settings
				// are removed first, then the entry at the index selected in the Ust list panel.
				if (((PenClass)item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject).Ust.Count > 0)
				{
					((PenClass.UstClass)item.ItemObject).DeleteSettings();
					((PenClass)item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject).Ust.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
					// The list panel is cleared and the properties panel hidden. Then the panel
					// holding the item that opened the list is redrawn.
					item.ParentPanel.ParentItem.ParentPanel.FillHide();
					item.ParentPanel.Hide();
					item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Redraw();
					return true;
				}
			}
			// Reached on No or on an empty list; repaints the area under the dialog and reports
			// false.
			item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
			return false;
		}

		/// <summary>
		/// Trend counterpart of DelUst, with the same confirmation, lookup depth and panel
		/// clean-up.
		/// </summary>
		bool DelTrd(MenuItemClass item)
		{
			if (this.Message.ShowDialog(Constants_Enums.DelTrendStrText,Constants_Enums.DelTrendStrCaption,0)==DialogResult.Yes)
			{	
				if (((PenClass)item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject).Trend.Count > 0)
				{
					((PenClass.TrendClass)item.ItemObject).DeleteSettings();
					((PenClass)item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject).Trend.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
					item.ParentPanel.ParentItem.ParentPanel.FillHide();
					item.ParentPanel.Hide();
					item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Redraw();
					return true;
				}
			}
			item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
			return false;
		}

		/// <summary>
		/// Takes the pen from PenPropertiesPanel instead of walking the item chain. Below
		/// MaxDataCount, AddDataForm opens modally beside the item. Example: with item.Rect.Right
		/// 200 and Y 40, the form appears at (195, 40).
		/// </summary>
		bool AddPenData(MenuItemClass item)
		{
			PenClass cur_pen = ((PenClass)PenPropertiesPanel.ParentItem.ItemObject);
			if (cur_pen.Data.Count < cur_pen.MaxDataCount)
			{
				AddDataForm.Location = new Point(item.Rect.Right - 5, item.Rect.Y);
				this.AddDataForm.ShowDialog(cur_pen);
				item.ParentPanel.RedrawIfIntersect(new Rectangle(AddDataForm.Location.X,AddDataForm.Location.Y,AddDataForm.Size.Width,AddDataForm.Size.Height));
				// Returns true whenever the form was shown, whatever the user did in it.
				return true;
			}
			else
			{
				this.Message.ShowDialog(Constants_Enums.ExtLimitStrText,Constants_Enums.WarningCaption,1);
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
				return false;
			}


		}

		/// <summary>
		/// Removes the data entry at the index selected in this item's panel, after confirmation.
		/// Any exception is swallowed and reported as false.
		/// </summary>
		bool DelPenData(MenuItemClass item)
		{
			try
			{
				if (this.Message.ShowDialog(Constants_Enums.DelDataStrText,Constants_Enums.DelDataStrCaption,0)==DialogResult.Yes)
				{	
					PenClass cur_pen = ((PenClass)PenPropertiesPanel.ParentItem.ItemObject);
					cur_pen.RemoveDataAt(item.ParentPanel.SelectedIndex);
					item.ParentPanel.FillHide();
				}
				// Runs on both Yes and No, so a declined deletion still returns true.
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Copies from the pen selected in PenListPanel (source) into the pen bound to the chosen
		/// item (target). Exceptions become a false result.
		/// </summary>
		bool CopyPenData(MenuItemClass item)
		{

			try
			{
				if (this.Message.ShowDialog(Constants_Enums.CopyChDataStrText,Constants_Enums.CopyChDataStrCaption,0)==DialogResult.Yes)
				{	
					PenClass CopyPen	= (PenClass)PenListPanel.SelectedItem.ItemObject;
					PenClass PastePen = (PenClass)item.ItemObject;
					CopyPen.CopyTo(PastePen); 
				}
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Lists every pen except the copy source, packing them into consecutive slots. Example:
		/// for pens A, B and C with B selected, slot 0 gets A and slot 1 gets C.
		/// </summary>
		void BeforeRedrawCopyPenListPanel(SubMenuPanel panel)
		{
			try	
			{
				PenClass CopyPen	= (PenClass)PenListPanel.SelectedItem.ItemObject;
				for (int i=0; i<panel.ItemsCount-1; i++)
				{
					panel.GetItem(i).Visible = false;
					panel.GetItem(i).ItemObject = null;
				}		
				MenuItemClass t_item;
				int count=0;
				// Device.Pen is enumerated under its SyncRoot, like the main pen list.
				lock (Device.Pen.SyncRoot)
				{
					foreach (PenClass cur_pen in Device.Pen)
					{
						if (cur_pen!=CopyPen) 
						{
							t_item = panel.GetItem(count);
							if (t_item == null)
								break;
							t_item.Name = cur_pen.Name;
							t_item.ItemObject = cur_pen;
							if (cur_pen != null) t_item.Visible = true;
							count++;
						}
					}
				}
			}
			catch
			{}
		}
		/// <summary>
		/// Low memory is checked before the pen limit, so it is reported even when there is room
		/// for another pen.
		/// </summary>
		bool AddPen(MenuItemClass item)
		{
			if (Device.LowMemory)
			{
				this.Message.ShowDialog(Constants_Enums.MemWarningText,Constants_Enums.WarningCaption,1);
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
				return false;
			}
			if (Device.Pen.Count < Device.MaxPenCount)
			{
				// Device.AddPen returns the created pen, whose settings are saved straight away
				// before the list is redrawn.
				PenClass pen = Device.AddPen("");
				pen.SaveSettings(false);
				item.ParentPanel.Redraw();
				return true;
			}
			else
			{
				this.Message.ShowDialog(Constants_Enums.ExtLimitStrText,Constants_Enums.WarningCaption,1);
				item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
				return false;
			}
		}

		/// <summary>
		/// On Yes with at least one pen, the pen is first flagged deleted, then its stored settings
		/// are removed. Then it is dropped from Device.Pen at the index selected in the pen list
		/// panel.
		/// </summary>
		bool DelPen(MenuItemClass item)
		{
			if (this.Message.ShowDialog(Constants_Enums.DelPenStrText,Constants_Enums.DelPenStrCaption,0)==DialogResult.Yes)
			{	
				if (Device.Pen.Count > 0)
				{
					((PenClass)item.ItemObject).SetDeleted();
					((PenClass)item.ItemObject).DeleteSettings();
					Device.Pen.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
					// The pen list is cleared and the properties panel hidden; no explicit redraw
					// follows here.
					item.ParentPanel.ParentItem.ParentPanel.FillHide();
					item.ParentPanel.Hide();
					return true;
				}
			}
			item.ParentPanel.RedrawIfIntersect(new Rectangle(Message.Location.X,Message.Location.Y,Message.Size.Width,Message.Size.Height));
			return false;
		}

		/// <summary>
		/// Binds PenPropertiesPanel and RazmSelectPanel to the chosen pen before its properties are
		/// shown. Items 4, 11 and 12 are not bound here.
		/// </summary>
		bool ExecutePen(MenuItemClass item)
		{
			PenPropertiesPanel.GetItem(0).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Get_Name);
			PenPropertiesPanel.GetItem(0).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_Name);
			// Item 1 only displays the Razm string. Editing goes through RazmSelectPanel, where
			// item 0 picks from RazmRus and item 1 takes free text.
			PenPropertiesPanel.GetItem(1).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Get_RazmStr);
			RazmSelectPanel.GetItem(0).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Get_RazmStr);
			RazmSelectPanel.GetItem(0).ItemObject =  new Menu_SetListVal_Handler(((PenClass)item.ItemObject).Set_Razm);					
			RazmSelectPanel.GetItem(0).ItemObjectCollection = Constants_Enums.RazmRus;
			RazmSelectPanel.GetItem(1).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Get_RazmStr);
			RazmSelectPanel.GetItem(1).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_RazmStr);					
			// Item 2 only reads the color; it is set through ExecutePenColor.
			PenPropertiesPanel.GetItem(2).GetValColor =  new Menu_GetColorVal_Handler(((PenClass)item.ItemObject).Get_Color);
			PenPropertiesPanel.GetItem(3).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Getstr_width);					
			PenPropertiesPanel.GetItem(3).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_width);					
			PenPropertiesPanel.GetItem(5).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Get_Calc);					
			PenPropertiesPanel.GetItem(5).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_Calc);					
			PenPropertiesPanel.GetItem(6).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Get_ValueRounded);					
			PenPropertiesPanel.GetItem(7).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Getstr_DType);					
			PenPropertiesPanel.GetItem(7).ItemObject =  new Menu_SetListVal_Handler(((PenClass)item.ItemObject).Set_DType);					
			PenPropertiesPanel.GetItem(7).ItemObjectCollection = Constants_Enums.DTypeList;
			PenPropertiesPanel.GetItem(8).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Getstr_zn);					
			PenPropertiesPanel.GetItem(8).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_zn);					
			PenPropertiesPanel.GetItem(9).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Getstr_MaxVal);					
			PenPropertiesPanel.GetItem(9).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_MaxVal);					
			PenPropertiesPanel.GetItem(10).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Getstr_MinVal);					
			PenPropertiesPanel.GetItem(10).ItemObject =  new VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_MinVal);					
			PenPropertiesPanel.GetItem(13).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Getstr_ArchivationEnable);					
			PenPropertiesPanel.GetItem(13).ItemObject =  new Menu_SetListVal_Handler(((PenClass)item.ItemObject).Set_ArchivationEnable);					
			PenPropertiesPanel.GetItem(13).ItemObjectCollection = Constants_Enums.OnOff;
			PenPropertiesPanel.GetItem(14).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Getstr_DataToDB);					
			PenPropertiesPanel.GetItem(14).ItemObject =  new Menu_SetListVal_Handler(((PenClass)item.ItemObject).Set_DataToDB);					
			PenPropertiesPanel.GetItem(14).ItemObjectCollection = Constants_Enums.DataToDB;
			PenPropertiesPanel.GetItem(15).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Getstr_Period);					
			// Time items use TimeSForm delegates: ItemObject1 holds the getter that seeds the
			// form, and ItemObject holds the setter.
			PenPropertiesPanel.GetItem(15).ItemObject1 =  new TimeSForm.Get_Val_Handler(((PenClass)item.ItemObject).Get_Period);					
			PenPropertiesPanel.GetItem(15).ItemObject =  new TimeSForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_Period);					
			PenPropertiesPanel.GetItem(16).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Getstr_PeriodF);					
			PenPropertiesPanel.GetItem(16).ItemObject1 =  new TimeSForm.Get_Val_Handler(((PenClass)item.ItemObject).Get_PeriodF);					
			PenPropertiesPanel.GetItem(16).ItemObject =  new TimeSForm.Set_Val_Handler(((PenClass)item.ItemObject).Set_PeriodF);					

			PenPropertiesPanel.GetItem(17).GetValStr =  new Menu_GetStrVal_Handler(((PenClass)item.ItemObject).Getstr_GMode);					
			PenPropertiesPanel.GetItem(17).ItemObject =  new Menu_SetListVal_Handler(((PenClass)item.ItemObject).Set_GMode);					
			PenPropertiesPanel.GetItem(17).ItemObjectCollection = Constants_Enums.OnOff;

			// Item 18 carries the pen itself rather than a delegate.
			PenPropertiesPanel.GetItem(18).ItemObject = item.ItemObject;
			return true;
		}
		
		/// <summary>
		/// The selected row of the color panel is used as the color index. The byte cast keeps the
		/// low 8 bits, so SelectedIndex -1 becomes 255 and is applied only if ColorList has more
		/// than 255 entries.
		/// </summary>
		bool ExecutePenColor(MenuItemClass item)
		{
			byte col = (byte)item.ParentPanel.SelectedIndex;
			if (col < Constants_Enums.ColorList.Length)
			{
				((PenClass)item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject).Set_color(col);
			}
			// The panel closes whether or not a color was applied.
			item.ParentPanel.Hide();
			return true;
		}
		/// <summary>
		/// Rebuilds the top-level pen list from Device.Pen, linking each slot to
		/// PenPropertiesPanel. It uses the same reset, lock and slot-limit rules as the Ust and
		/// Trend lists.
		/// </summary>
		void BeforeRedrawPenListPanel(SubMenuPanel panel)
		{
			panel.CanAdded = true;
			for (int i=0; i<panel.ItemsCount-1; i++)
			{
				panel.GetItem(i).Visible = false;
				panel.GetItem(i).ItemObject = null;
			}		
			MenuItemClass t_item;
			lock (Device.Pen.SyncRoot)
			{
				if (Device.Pen.Count>0)
				{
					int count=0;
					foreach (PenClass cur_pen in Device.Pen)
					{
						t_item = panel.GetItem(count);
						if (t_item == null)
							break;
						t_item.Name = cur_pen.Name;
						t_item.NextPanel = PenPropertiesPanel;
						t_item.ItemObject = cur_pen;
						t_item.Visible = true;
						count++;
					}
				}
			}
		}

	}
}
