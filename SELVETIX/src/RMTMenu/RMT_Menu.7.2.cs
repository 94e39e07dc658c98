/*
 * Builds, once, the pen editing menu tree under the first row of PenListPanel. It makes a
 * properties panel of pen fields, each bound to a shared edit handler, with nested panels for
 * units, colour, calculation source data, setpoints, trends and a copy source list. The list
 * panels are filled ahead of time with hidden "need" rows instead of creating rows later. The
 * BeforeRedraw and EscProcedure delegates registered here decide what those rows show and what
 * happens on leaving a panel. PenListPanel must already hold a row 0. Device must be set before
 * the setpoint and trend lists are built, because their row counts are read from it.
 */
using System;
namespace RMTMenu
{
	public partial class RMT_Menu
	{
		/// <summary>
		/// Each CreateNextPanel result is null-checked. When one fails, its whole branch is
		/// skipped, and fields such as RazmSelectPanel, UstListPanel or TrdListPanel keep whatever
		/// value they had before the call.
		/// </summary>
		private void CreatePenPanel()
		{
			// Only row 0 of the pen list gets a properties panel, so this one panel object serves
			// as the detail view for the list.
			this.PenPropertiesPanel = this.PenListPanel.GetItem(0).CreateNextPanel("Перо: ");
			if (this.PenPropertiesPanel != null)
			{
				// Both delegates refer to methods of this class, so the panel keeps this menu
				// object reachable while the panel exists.
				this.PenPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(this.BeforeRedrawPenPropertiesPanel);
				this.PenPropertiesPanel.EscProcedure = new MenuVALMETRA.Menu_SetVal_Handler(this.OnExitPenPropertiesPanel);
				// The AddItem call order fixes the row order on screen. Many rows share
				// ExecuteDevicePar or ExecuteListPar, so adding or removing a row shifts the
				// position of every row after it.
				MenuVALMETRA.MenuItemClass menuItemClass = this.PenPropertiesPanel.AddItem("Имя: ");
				// The name row is the only row here given a ValueLength of 120 rather than 90,
				// leaving more room for the value text.
				menuItemClass.ValueLength = 120;
				menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.String;
				menuItemClass.MinVal = 0.0;
				menuItemClass.MaxVal = 0.0;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
				// This row has Type Next, so choosing it opens RazmSelectPanel rather than editing
				// a value in place.
				menuItemClass = this.PenPropertiesPanel.AddItem("Единицы измерения");
				menuItemClass.ValueLength = 90;
				menuItemClass.Type = MenuVALMETRA.ItemTypeEnum.Next;
				this.RazmSelectPanel = menuItemClass.CreateNextPanel("Ед. измерения");
				if (this.RazmSelectPanel != null)
				{
					this.RazmSelectPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
					// The unit is either picked from a list through ExecuteListPar or typed freely
					// as letters and digits on the next row.
					menuItemClass = this.RazmSelectPanel.AddItem("Из списка   ");
					menuItemClass.ValueLength = 90;
					menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteListPar);
					menuItemClass = this.RazmSelectPanel.AddItem("Произвольно   ");
					menuItemClass.ValueLength = 90;
					menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.StringAlphaDigit;
					menuItemClass.MinVal = 0.0;
					menuItemClass.MaxVal = 0.0;
					menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
				}
				menuItemClass = this.PenPropertiesPanel.AddItem("Цвет: ");
				menuItemClass.ValueLength = 90;
				// The colour choice panel is kept only in a local, so no field refers to it after
				// this method returns.
				MenuVALMETRA.SubMenuPanel subMenuPanel = menuItemClass.CreateNextPanel("Цвет ");
				if (subMenuPanel != null)
				{
					subMenuPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
					subMenuPanel.Numerical = true;
					// One row is added per entry of ColorList; for example, a list of 8 colours
					// yields 8 rows. Each row has a four-space label, with the entry held in
					// ValColor, and every row shares ExecutePenColor.
					for (int i = 0; i < SELVETIX.Variables.Constants_Enums.ColorList.Length; i++)
					{
						menuItemClass = subMenuPanel.AddItem("    ");
						menuItemClass.ValueLength = 50;
						menuItemClass.ValColor = SELVETIX.Variables.Constants_Enums.ColorList[i];
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecutePenColor);
					}
				}
				menuItemClass = this.PenPropertiesPanel.AddItem("Толщина: ");
				menuItemClass.ValueLength = 90;
				// Line thickness is a Byte row limited to 1 through 5.
				menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.Byte;
				menuItemClass.MinVal = 1.0;
				menuItemClass.MaxVal = 5.0;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
				menuItemClass = this.PenPropertiesPanel.AddItem("Данные для вычислений");
				menuItemClass.Type = MenuVALMETRA.ItemTypeEnum.Next;
				// The source data panel numbers its rows with the "D" prefix. CanAdded with
				// AddPenData allows new entries, and BeforeRedrawPenDataListPanel is registered to
				// run before each redraw.
				MenuVALMETRA.SubMenuPanel subMenuPanel2 = menuItemClass.CreateNextPanel("Исходные данные");
				if (subMenuPanel2 != null)
				{
					subMenuPanel2.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
					subMenuPanel2.Numerical = true;
					subMenuPanel2.PrefixNumerical = "D";
					subMenuPanel2.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddPenData);
					subMenuPanel2.CanAdded = true;
					subMenuPanel2.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(this.BeforeRedrawPenDataListPanel);
					// Exactly 70 rows are created, all hidden. Here they are added with Visible
					// false and given DelPenData as their execute handler, and nothing in this
					// method makes them visible.
					for (int i = 0; i < 70; i++)
					{
						menuItemClass = subMenuPanel2.AddItem("need");
						menuItemClass.Visible = false;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelPenData);
					}
				}
				// The calculation text is a StringDigit row and goes through the same
				// ExecuteDevicePar path as the numeric fields.
				menuItemClass = this.PenPropertiesPanel.AddItem("Расчёт: ");
				menuItemClass.ValueLength = 90;
				menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.StringDigit;
				menuItemClass.MinVal = 0.0;
				menuItemClass.MaxVal = 0.0;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
				// The current value row has AutoUpdate set and no ExecuteItem handler, so it is
				// display-only from this method's point of view.
				menuItemClass = this.PenPropertiesPanel.AddItem("Текущее значение : ");
				menuItemClass.AutoUpdate = true;
				menuItemClass.ValueLength = 90;
				// This row and the archiving rows below get their choices through ExecuteListPar,
				// which is not given a range here.
				menuItemClass = this.PenPropertiesPanel.AddItem("Тип дискр. представления: ");
				menuItemClass.ValueLength = 90;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteListPar);
				// The number of decimal places is a Byte from 0 to 5.
				menuItemClass = this.PenPropertiesPanel.AddItem("Количество знаков после зап.: ");
				menuItemClass.ValueLength = 90;
				menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.Byte;
				menuItemClass.MinVal = 0.0;
				menuItemClass.MaxVal = 5.0;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
				// Scale maximum and minimum share the range -9999.99 to 9999.99. Nothing in this
				// method ties one bound to the other.
				menuItemClass = this.PenPropertiesPanel.AddItem("Шкала макс.: ");
				menuItemClass.ValueLength = 90;
				menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.SmallFlo;
				menuItemClass.MinVal = -9999.99;
				menuItemClass.MaxVal = 9999.99;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
				menuItemClass = this.PenPropertiesPanel.AddItem("Шкала мин.: ");
				menuItemClass.ValueLength = 90;
				menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.SmallFlo;
				menuItemClass.MinVal = -9999.99;
				menuItemClass.MaxVal = 9999.99;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
				// The setpoint list is wired to AddUst for new entries and
				// BeforeRedrawUstListPanel for redraws.
				menuItemClass = this.PenPropertiesPanel.AddItem("Уставки ");
				menuItemClass.Type = MenuVALMETRA.ItemTypeEnum.Next;
				this.UstListPanel = menuItemClass.CreateNextPanel("Уставки");
				if (this.UstListPanel != null)
				{
					// Unlike the other list panels here, which use Paging, the setpoint list uses
					// Intersect positioning.
					this.UstListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
					this.UstListPanel.Numerical = true;
					this.UstListPanel.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddUst);
					this.UstListPanel.CanAdded = true;
					this.UstListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(this.BeforeRedrawUstListPanel);
					// Device.MaxPenCount sets how many hidden setpoint rows exist. This is the
					// point where Device must not be null.
					for (int i = 0; i < this.Device.MaxPenCount; i++)
					{
						menuItemClass = this.UstListPanel.AddItem("need");
						menuItemClass.Visible = false;
					}
					// As with pens, only setpoint row 0 gets a properties panel, so that one panel
					// serves as the detail view for the setpoint list.
					this.UstPropertiesPanel = this.UstListPanel.GetItem(0).CreateNextPanel("Уставка: ");
					if (this.UstPropertiesPanel != null)
					{
						this.UstPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(this.BeforeRedrawUstPropertiesPanel);
						this.UstPropertiesPanel.EscProcedure = new MenuVALMETRA.Menu_SetVal_Handler(this.OnExitUstPropertiesPanel);
						menuItemClass = this.UstPropertiesPanel.AddItem("Имя: ");
						menuItemClass.ValueLength = 90;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
						menuItemClass = this.UstPropertiesPanel.AddItem("Значение: ");
						menuItemClass.ValueLength = 90;
						menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.SmallFlo;
						menuItemClass.MinVal = -9999.99;
						menuItemClass.MaxVal = 9999.99;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
						// Hysteresis starts at 0.0, while the setpoint value itself may be
						// negative, down to -9999.99.
						menuItemClass = this.UstPropertiesPanel.AddItem("Гистерезис: ");
						menuItemClass.ValueLength = 90;
						menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.SmallFlo;
						menuItemClass.MinVal = 0.0;
						menuItemClass.MaxVal = 9999.99;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
						menuItemClass = this.UstPropertiesPanel.AddItem("Тип: ");
						menuItemClass.ValueLength = 90;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteListPar);
						// Majority logic is chosen from a list through ExecuteListPar, like the
						// setpoint type above it.
						menuItemClass = this.UstPropertiesPanel.AddItem("Мажоритарная логика:  ");
						menuItemClass.ValueLength = 90;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteListPar);
						menuItemClass = this.UstPropertiesPanel.AddItem("Задержка срабатывания,сек.:    ");
						menuItemClass.ValueLength = 90;
						menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.Byte;
						menuItemClass.MinVal = 0.0;
						menuItemClass.MaxVal = 3600.0;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
						// The last setpoint row runs DelUst instead of editing a value.
						menuItemClass = this.UstPropertiesPanel.AddItem("Удалить уставку");
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelUst);
					}
				}
				menuItemClass = this.PenPropertiesPanel.AddItem("Тренды ");
				menuItemClass.Type = MenuVALMETRA.ItemTypeEnum.Next;
				// The trend list sets no Position, so it keeps the panel's default positioning.
				this.TrdListPanel = menuItemClass.CreateNextPanel("Тренды");
				if (this.TrdListPanel != null)
				{
					this.TrdListPanel.Numerical = true;
					this.TrdListPanel.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddTrd);
					this.TrdListPanel.CanAdded = true;
					this.TrdListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(this.BeforeRedrawTrdListPanel);
					// The trend list gets the same hidden row count as the setpoint list,
					// Device.MaxPenCount.
					for (int i = 0; i < this.Device.MaxPenCount; i++)
					{
						menuItemClass = this.TrdListPanel.AddItem("need");
						menuItemClass.Visible = false;
					}
					// Trend row 0 alone gets a properties panel, with its own redraw and exit
					// delegates.
					this.TrdPropertiesPanel = this.TrdListPanel.GetItem(0).CreateNextPanel("Тренд: ");
					if (this.TrdPropertiesPanel != null)
					{
						this.TrdPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(this.BeforeRedrawTrdPropertiesPanel);
						this.TrdPropertiesPanel.EscProcedure = new MenuVALMETRA.Menu_SetVal_Handler(this.OnExitTrdPropertiesPanel);
						menuItemClass = this.TrdPropertiesPanel.AddItem("Имя: ");
						menuItemClass.ValueLength = 90;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
						// The trend rate, in units per hour, is limited to 0.0 through 9999.99, so
						// a negative rate cannot be entered on this row.
						menuItemClass = this.TrdPropertiesPanel.AddItem("Значение, ед/час: ");
						menuItemClass.ValueLength = 90;
						menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.SmallFlo;
						menuItemClass.MinVal = 0.0;
						menuItemClass.MaxVal = 9999.99;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
						menuItemClass = this.TrdPropertiesPanel.AddItem("Тип: ");
						menuItemClass.ValueLength = 90;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteListPar);
						// The calculation time row has a lower limit of 5.0, so values under 5
						// seconds fall outside its set range.
						menuItemClass = this.TrdPropertiesPanel.AddItem("Время вычисления,сек.:    ");
						menuItemClass.ValueLength = 90;
						menuItemClass.ItemType = MenuVALMETRA.MenuItemEnum.Byte;
						menuItemClass.MinVal = 5.0;
						menuItemClass.MaxVal = 10000.0;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
						// The last trend row runs DelTrd.
						menuItemClass = this.TrdPropertiesPanel.AddItem("Удалить тренд");
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelTrd);
					}
				}
				menuItemClass = this.PenPropertiesPanel.AddItem("Архивация пера: ");
				menuItemClass.ValueLength = 90;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteListPar);
				menuItemClass = this.PenPropertiesPanel.AddItem("Сохраняемое значение: ");
				menuItemClass.ValueLength = 90;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteListPar);
				// Both archiving periods are edited through ExecuteTimePar rather than as plain
				// numbers.
				menuItemClass = this.PenPropertiesPanel.AddItem("Период тип. архивации: ");
				menuItemClass.ValueLength = 90;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteTimePar);
				menuItemClass = this.PenPropertiesPanel.AddItem("Период ускор. архивации: ");
				menuItemClass.ValueLength = 90;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteTimePar);
				menuItemClass = this.PenPropertiesPanel.AddItem("Индикация пера: ");
				menuItemClass.ValueLength = 90;
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteListPar);
				// DelPen is bound to this row of the pen properties panel itself.
				menuItemClass = this.PenPropertiesPanel.AddItem("Удалить перо ");
				menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelPen);
				// This row is only a visual separator. Setting Active to false keeps it from being
				// chosen.
				menuItemClass = this.PenPropertiesPanel.AddItem("_________________________________________");
				menuItemClass.Active = false;
				menuItemClass = this.PenPropertiesPanel.AddItem("Копировать");
				menuItemClass.Type = MenuVALMETRA.ItemTypeEnum.Next;
				// The copy panel lists candidate pens and is refreshed by
				// BeforeRedrawCopyPenListPanel.
				MenuVALMETRA.SubMenuPanel subMenuPanel3 = menuItemClass.CreateNextPanel("Доступные перья");
				if (subMenuPanel3 != null)
				{
					subMenuPanel3.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
					subMenuPanel3.Numerical = true;
					subMenuPanel3.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(this.BeforeRedrawCopyPenListPanel);
					// The copy panel also gets 70 hidden rows, each calling CopyPenData. This
					// count is fixed in the code and is not taken from Device.MaxPenCount.
					for (int i = 0; i < 70; i++)
					{
						menuItemClass = subMenuPanel3.AddItem("need");
						menuItemClass.Visible = false;
						menuItemClass.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.CopyPenData);
					}
				}
			}
		}
	}
}
