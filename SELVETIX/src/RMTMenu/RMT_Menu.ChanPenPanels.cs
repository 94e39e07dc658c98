/*
 * Builds the channel and pen property menus as trees of SubMenuPanel objects made of MenuItemClass
 * rows. CreateChanPanel and CreatePenPanel each hang a properties panel off row 0 of an existing
 * list panel, so ChanListPanel and PenListPanel must already hold at least one row before either
 * runs. Rows are added in a fixed order, so each row's position matches the number in its comment.
 * Each editable row is bound to a shared handler such as ExecuteDevicePar, ExecuteListPar or
 * ExecuteTimePar, and panels get redraw and exit callbacks. List panels for copying, calculation
 * data, setpoints and trends are filled with a fixed number of hidden placeholder rows.
 */
using System;
using MenuVALMETRA;
using OpenNETCF.Drawing;
using System.Windows.Forms;
using SELVETIX.Variables;
using System.Runtime.CompilerServices;

namespace RMTMenu
{
    //Создание панелей меню выбора каналов и параметров устройства
    public partial class RMT_Menu
    {

        #region Создание панели свойств канала
        //Свойства канала
        private void CreateChanPanel()
        {

            // Only row 0 of the channel list gets this panel here. The call needs ChanListPanel to
            // be built and filled first, since it goes through GetItem(0).
            ChanPropertiesPanel = ChanListPanel.GetItem(0).CreateNextPanel("Канал: ");

            // When CreateNextPanel returns null, none of the rows below are built and
            // ChanPropertiesPanel stays null, so any code using the field has to allow for that.
            if (ChanPropertiesPanel != null)
            {

                ChanPropertiesPanel.Position = SubMenuPositionEnum.Paging;

                // Rows below get only labels, bounds and handlers. None receives a value here, and
                // the redraw callback is hooked to run before the panel draws.
                ChanPropertiesPanel.BeforeRedraw = BeforeRedrawChanPropertiesPanel;

                ChanPropertiesPanel.EscProcedure = OnExitChanPropertiesPanel;

                // 0: Имя
                MenuItemClass Item = ChanPropertiesPanel.AddItem("Имя : ");

                // The name row is editable through ExecuteDevicePar with MinVal set to 0 and
                // MaxVal set to 0. The same zero pair appears on the other name rows in this file.
                Item.ValueLength = 140;

                Item.MaxVal = 0;

                Item.ExecuteItem = ExecuteDevicePar;
                // 1: Номер
                Item = ChanPropertiesPanel.AddItem("Номер : ");

                Item.ValueLength = 90;

                // Number and type are inactive and get no handler. In this panel, only rows given
                // an ExecuteItem have an action bound to them.
                Item.Active = false;

                // 2: Тип
                Item = ChanPropertiesPanel.AddItem("Тип : ");

                Item.ValueLength = 140;

                Item.Active = false;

                //3
                Item = ChanPropertiesPanel.AddItem("_________________________________________");

                // Underscore rows serve as separators: inactive and with no handler. Each still
                // takes an index, which is why the numbering steps over 3, 6, 20 and 25.
                Item.Active = false;

                // 4: Текущее значение
                Item = ChanPropertiesPanel.AddItem("Текущее значение: ");

                Item.ValueLength = 90;

                Item.Active = false;

                // Current value and state are inactive but flagged AutoUpdate. They are the only
                // rows in the channel panel with that flag.
                Item.AutoUpdate = true;

                // 5: Состояние
                Item = ChanPropertiesPanel.AddItem("Состояние: ");

                Item.ValueLength = 90;

                Item.Active = false;

                Item.AutoUpdate = true;

                //6
                Item = ChanPropertiesPanel.AddItem("_________________________________________");

                Item.Active = false;

                // 7: Тип датчика
                Item = ChanPropertiesPanel.AddItem("Тип датчика : ");

                Item.ValueLength = 90;

                // Sensor type and connection scheme use ExecuteListPar instead of ExecuteDevicePar
                // and get no MinVal or MaxVal. The same applies to the other choice rows, 18, 19
                // and 24.
                Item.ExecuteItem = ExecuteListPar;

                // 8: Схема включения
                Item = ChanPropertiesPanel.AddItem("Схема включения : ");

                Item.ValueLength = 90;

                Item.ExecuteItem = ExecuteListPar;

                // 9: Количество усреднений
                Item = ChanPropertiesPanel.AddItem("Количество усреднений : ");

                Item.ValueLength = 90;

                // The averaging count takes ItemType 2 with bounds 1 to 100, so a count of 0 lies
                // outside its range.
                Item.ItemType = 2;

                Item.MinVal = 1;
                Item.MaxVal = 100;

                Item.ExecuteItem = ExecuteDevicePar;

                // 10: Сопротивление датчика
                Item = ChanPropertiesPanel.AddItem("Сопротивление датчика в 0,Ом : ");

                Item.ValueLength = 90;

                // Sensor resistance at zero is bounded 0 to 300. This is higher than the 0 to 200
                // used by the manual wire and compensator resistance rows.
                Item.ItemType = 4;

                Item.MinVal = 0;
                Item.MaxVal = 300;

                Item.ExecuteItem = ExecuteDevicePar;

                //11: Сопротивление провода
                Item = ChanPropertiesPanel.AddItem("Сопротивление провода,Ом : ");

                Item.ValueLength = 90;

                // Wire resistance is a Next row that has both a handler, ExecuteRprovPanel, and a
                // child panel. Selecting it can therefore run code as well as lead to the two ways
                // of setting the value.
                Item.Type = ItemTypeEnum.Next;

                Item.ExecuteItem = ExecuteRprovPanel;

                SubMenuPanel RprovPanel = Item.CreateNextPanel("Задать сопротивление...");

                if (RprovPanel != null)
                {

                    RprovPanel.Position = SubMenuPositionEnum.Paging;

                    // The manual row is an Exec item bounded 0 to 200 and written through
                    // ExecuteDevicePar. The automatic row below has no bounds and only calls
                    // ExecuteAutoRprov.
                    Item = RprovPanel.AddItem("Вручную");

                    Item.Type = ItemTypeEnum.Exec;

                    Item.ValueLength = 90;

                    Item.ItemType = 4;

                    Item.MinVal = 0;
                    Item.MaxVal = 200;

                    Item.ExecuteItem = ExecuteDevicePar;

                    Item = RprovPanel.AddItem("Автоматически");

                    Item.Type = ItemTypeEnum.Exec;

                    Item.ExecuteItem = ExecuteAutoRprov;

              }

                // 12: Диапазон верха
                Item = ChanPropertiesPanel.AddItem("Диапазон макс. : ");

                Item.ValueLength = 90;

                Item.ItemType = 4;

                // Range limits (rows 12 and 13) and break limits (rows 14 and 15) all share the
                // same ±9999.99 bounds and the ExecuteDevicePar handler.
                Item.MinVal = -9999.99;
                Item.MaxVal = 9999.99;

                Item.ExecuteItem = ExecuteDevicePar;

                // 13: Диапазон низа
                Item = ChanPropertiesPanel.AddItem("Диапазон мин. : ");

                Item.ValueLength = 90;

                Item.ItemType = 4;

                Item.MinVal = -9999.99;
                Item.MaxVal = 9999.99;

                Item.ExecuteItem = ExecuteDevicePar;

                // 14: Обрыв сверху
                Item = ChanPropertiesPanel.AddItem("Обрыв датчика (верх) : ");

                Item.ValueLength = 90;

                Item.ItemType = 4;

                Item.MinVal = -9999.99;
                Item.MaxVal = 9999.99;

                Item.ExecuteItem = ExecuteDevicePar;

                // 15: Обрыв снизу
                Item = ChanPropertiesPanel.AddItem("Обрыв датчика (низ) : ");

                Item.ValueLength = 90;

                Item.ItemType = 4;

                Item.MinVal = -9999.99;
                Item.MaxVal = 9999.99;

                Item.ExecuteItem = ExecuteDevicePar;

                // 16: Тип компенсатора
                Item = ChanPropertiesPanel.AddItem("Тип компенсатора ");

                Item.ValueLength = 90;

                // The compensator type is shown inactive. The compensator resistance row after it
                // is the one that can be set.
                Item.Active = false;

                //17: Сопротивление компесатора в 0
                Item = ChanPropertiesPanel.AddItem("Сопротивл. комп. в 0, Ом : ");

                Item.ValueLength = 90;

                // Row 17 has the same structure as row 11. It is a Next row with its own handler
                // and a child panel offering a manual value from 0 to 200 or an automatic action,
                // here ExecuteAutoPcomp0.
                Item.Type = ItemTypeEnum.Next;

                Item.ExecuteItem = ExecutePcomp0Panel;

                SubMenuPanel Pcomp0Panel = Item.CreateNextPanel("Задать сопротивление...");

                if (Pcomp0Panel != null)
                {

                    Pcomp0Panel.Position = SubMenuPositionEnum.Paging;

                    Item = Pcomp0Panel.AddItem("Вручную");

                    Item.Type = ItemTypeEnum.Exec;

                    Item.ValueLength = 90;

                    Item.ItemType = 4;

                    Item.MinVal = 0;
                    Item.MaxVal = 200;

                    Item.ExecuteItem = ExecuteDevicePar;

                    Item = Pcomp0Panel.AddItem("Автоматически");

                    Item.Type = ItemTypeEnum.Exec;

                    Item.ExecuteItem = ExecuteAutoPcomp0;
                }

                ///18: Квадратный корень
                Item = ChanPropertiesPanel.AddItem("Квадратный корень : ");

                // Rows 18 and 19 are choice rows handled by ExecuteListPar.
                Item.ValueLength = 90;

                Item.ExecuteItem = ExecuteListPar;

                ///19: Линеаризация
                Item = ChanPropertiesPanel.AddItem("Линеаризация квадр. корня : ");

                Item.ValueLength = 90;

                Item.ExecuteItem = ExecuteListPar;

                //20:
                Item = ChanPropertiesPanel.AddItem("_________________________________________");

                Item.Active = false;

                ///21: Корректировка нуля
                Item = ChanPropertiesPanel.AddItem("Корректировка нуля : ");

                Item.ValueLength = 90;

                Item.ItemType = 4;

                // Zero correction is bounded to ±999, which is narrower than the ±9999.99 allowed
                // for range values.
                Item.MinVal = -999;
                Item.MaxVal = 999;

                Item.ExecuteItem = ExecuteDevicePar;

                ///22: Корректировка чувствительности
                Item = ChanPropertiesPanel.AddItem("Корректир. диапазона : ");

                Item.ValueLength = 90;

                Item.ItemType = 4;

                // Range correction takes a band around 1: for example, 1.05 lies inside the 0.9 to
                // 1.1 bounds, while 1.2 lies outside.
                Item.MinVal = 0.9;
                Item.MaxVal = 1.1;

                Item.ExecuteItem = ExecuteDevicePar;

                ///23:  Автоматическая корректировка
                Item = ChanPropertiesPanel.AddItem("Скорректировать автоматически ");

                // Automatic correction opens a panel with two point rows, then the row that runs
                // ExecuteAutoCorr. The points come first, at positions 0 and 1, and the action
                // sits at position 2.
                Item.Type = ItemTypeEnum.Next;

                Item.ExecuteItem = ExecuteCorrPanel;

                SubMenuPanel CorrPanel = Item.CreateNextPanel("Скорректировать...");

                if (CorrPanel != null)
                {

                    CorrPanel.Position = SubMenuPositionEnum.Paging;

                    Item = CorrPanel.AddItem("Точка корр-ки макс.");

                    Item.Type = ItemTypeEnum.Exec;

                    Item.ValueLength = 90;

                    Item.ItemType = 4;

                    Item.MinVal = -9999.99;
                    Item.MaxVal = 9999.99;

                    Item.ExecuteItem = ExecuteDevicePar;

                    Item = CorrPanel.AddItem("Точка корр-ки мин.");

                    Item.Type = ItemTypeEnum.Exec;

                    Item.ValueLength = 90;

                    Item.ItemType = 4;

                    Item.MinVal = -9999.99;
                    Item.MaxVal = 9999.99;

                    Item.ExecuteItem = ExecuteDevicePar;

                    Item = CorrPanel.AddItem("Скорректировать");

                    Item.Type = ItemTypeEnum.Exec;

                    Item.ExecuteItem = ExecuteAutoCorr;

                }

                ///24: Рбарот с корректировками
                Item = ChanPropertiesPanel.AddItem("Учитывать корректировки : ");

                // Row 24 is a choice row, like 7, 8, 18 and 19, handled by ExecuteListPar.
                Item.ValueLength = 90;

                Item.ExecuteItem = ExecuteListPar;

                //25
                Item = ChanPropertiesPanel.AddItem("_________________________________________");

                Item.Active = false;


                ///26. Копирование параметров канала
                Item = ChanPropertiesPanel.AddItem("Копировать " );

                Item.Type = ItemTypeEnum.Next;

                SubMenuPanel CopyListPanel = Item.CreateNextPanel("Доступные каналы");
                if (CopyListPanel != null)
                {

                    CopyListPanel.Position = SubMenuPositionEnum.Paging;
                    // This list is numbered from 1 because ZeroBased is false. With CanAdded false
                    // and no CanAddedFunc, it has no add action, unlike the data, setpoint and
                    // trend lists in the pen panel.
                    CopyListPanel.Numerical = true;
                    CopyListPanel.ZeroBased = false;
                    CopyListPanel.CanAdded = false;


                    CopyListPanel.BeforeRedraw = BeforeRedrawCopyChListPanel;

                    // Fifty hidden "need" rows are created up front, each wired to CopyChData.
                    // This caps the list at 50 rows, and none is visible until something sets
                    // Visible.
                    for (int i = 0; i < 50; i++)
                    {
                        Item = CopyListPanel.AddItem("need");
                        Item.Visible = false;
                        Item.ExecuteItem = CopyChData;
                    }
                }

            }

        }
        #endregion

        #region Создание панели свойств пера

        //Свойства Пера
        private void CreatePenPanel()
        {
            // Like the channel panel, this one hangs off row 0 of its list, so PenListPanel must
            // be filled first. No Position is set here, unlike the channel properties panel, which
            // uses Paging.
            PenPropertiesPanel = PenListPanel.GetItem(0).CreateNextPanel("Перо: ");

            if (PenPropertiesPanel != null)
            {
                PenPropertiesPanel.BeforeRedraw = BeforeRedrawPenPropertiesPanel;

                PenPropertiesPanel.EscProcedure = OnExitPenPropertiesPanel;

                //0: Имя пера
                MenuItemClass Item = PenPropertiesPanel.AddItem("Имя: ");

                Item.ValueLength = 120;

                // ItemType is set to 0 explicitly. MinVal and MaxVal both get 0, the same pair as
                // the other name rows.
                Item.ItemType = 0;

                Item.MinVal = 0;
                Item.MaxVal = 0;

                Item.ExecuteItem = ExecuteDevicePar;

                //1: Выбор единиц измерения
                Item = PenPropertiesPanel.AddItem("Единицы измерения");

                Item.ValueLength = 90;

                Item.Type = ItemTypeEnum.Next;

                // RazmSelectPanel is kept in a field. Most other child panels here are locals,
                // reachable afterwards only through their parent row.
                RazmSelectPanel = Item.CreateNextPanel("Ед. измерения");

                if (RazmSelectPanel != null)
                {
                    RazmSelectPanel.Position = SubMenuPositionEnum.Paging;

                    Item = RazmSelectPanel.AddItem("Из списка   ");

                    Item.ValueLength = 90;

                    Item.ExecuteItem = ExecuteListPar;

                    // The units can come from a list through ExecuteListPar, or be typed freely
                    // through this ItemType 6 row with zero bounds and ExecuteDevicePar.
                    Item = RazmSelectPanel.AddItem("Произвольно   ");

                    Item.ValueLength = 90;

                    Item.ItemType = 6;

                    Item.MinVal = 0;
                    Item.MaxVal = 0;

                    Item.ExecuteItem = ExecuteDevicePar;
                }


                //2: Цвет пера
                Item = PenPropertiesPanel.AddItem("Цвет: ");

                Item.ValueLength = 90;

                // Unlike the other rows with a child panel, the color row keeps its default Type
                // and has no ExecuteItem of its own.
                SubMenuPanel ColorPanel = Item.CreateNextPanel("Цвет ");

                if (ColorPanel != null)
                {

                    ColorPanel.Position = SubMenuPositionEnum.Paging;

                    ColorPanel.Numerical = true;

                    // One row is added per ColorList entry, with a blank label, its color carried
                    // in ValColor and ExecutePenColor as the shared handler. A row's position
                    // equals its index in ColorList; for example, the third row holds
                    // ColorList[2].
                    for (int i = 0; i < SELVETIX.Variables.Constants_Enums.ColorList.Length; i++)
                    {
                        Item = ColorPanel.AddItem("    ");

                        Item.ValueLength = 50;

                        Item.ValColor = SELVETIX.Variables.Constants_Enums.ColorList[i];

                        Item.ExecuteItem = ExecutePenColor;
                    }
                }

                //3: Толщина пера
                Item = PenPropertiesPanel.AddItem("Толщина: ");

                Item.ValueLength = 90;

                Item.ItemType = 2;

                Item.MinVal = 1;
                Item.MaxVal = 5;

                Item.ExecuteItem = ExecuteDevicePar;


                //4: Данные для вычислений

                Item = PenPropertiesPanel.AddItem("Данные для вычислений");

                Item.Type = ItemTypeEnum.Next;

                // Пункт ВЫБОР ИСХОДНЫХ ДАННЫХ
                SubMenuPanel DataForCalcPanel = Item.CreateNextPanel("Исходные данные");

                if (DataForCalcPanel != null)
                {

                    DataForCalcPanel.Position = SubMenuPositionEnum.Paging;

                    DataForCalcPanel.Numerical = true;

                    // Rows in this list are numbered with the prefix "D" from 1, as the formula names them.
                    DataForCalcPanel.PrefixNumerical = "D";
                    DataForCalcPanel.ZeroBased = false;

                    // New data rows go through AddPenData. Each existing placeholder row is bound
                    // to DelPenData, so choosing a data row leads to the delete handler rather
                    // than to an editor.
                    DataForCalcPanel.CanAddedFunc = AddPenData;
                    DataForCalcPanel.CanAdded = true;

                    DataForCalcPanel.BeforeRedraw = BeforeRedrawPenDataListPanel;


                    // Seventy hidden rows cap the calculation data list, which has more room than
                    // the 20 setpoint and 20 trend placeholders.
                    for (int i = 0; i < 70; i++)
                    {

                        Item = DataForCalcPanel.AddItem("need");

                        Item.Visible = false;

                        Item.ExecuteItem = DelPenData;
                    }
                }




                //5: Способ вычисления пера
                Item = PenPropertiesPanel.AddItem("Расчёт: ");

                // The calculation row has the widest value length in the pen panel, at 180. It
                // uses ItemType 5, which no other row in this file uses.
                Item.ValueLength = 180;

                Item.ItemType = 5;

                Item.MinVal = 0;
                Item.MaxVal = 0;

                Item.ExecuteItem = ExecuteDevicePar;

                //6: Текущее значение
                Item = PenPropertiesPanel.AddItem("Текущее значение : ");

                // The current value row is flagged AutoUpdate but, unlike the channel's value
                // rows, is not set inactive and has no handler.
                Item.AutoUpdate = true;

                Item.ValueLength = 90;

                //7: Дискретное представление
                Item = PenPropertiesPanel.AddItem("Тип дискр. представления: ");

                Item.ValueLength = 90;

                Item.ExecuteItem = ExecuteListPar;

                // The discrete display row is created but hidden. It keeps index 7, so rows 8 and
                // later keep the numbers in their comments.
                Item.Visible = false;

                //8: Макс. изменение значения за цикл опроса
                Item = PenPropertiesPanel.AddItem("Макс. изменение значения: ");

                Item.ValueLength = 90;

                Item.ItemType = 4;

                Item.MinVal = 0;
                // The maximum change per cycle has a lower bound of 0 and reuses the 9999.99
                // ceiling of the range fields.
                Item.MaxVal = 9999.99;

                Item.ExecuteItem = ExecuteDevicePar;

                //9: Количество пропущенных значений
                Item = PenPropertiesPanel.AddItem("Макс. число пропущенных: ");

                Item.ValueLength = 90;

                Item.ItemType = 2;


                Item.MinVal = 0;
                // Skipped values and decimal places (row 10) both take an ItemType 2 count from 0
                // to 5.
                Item.MaxVal = 5;

                Item.ExecuteItem = ExecuteDevicePar;


                //10: Количество цифр после запятой
                Item = PenPropertiesPanel.AddItem("Количество знаков после зап.: ");

                Item.ValueLength = 90;

                Item.ItemType = 2;

                Item.MinVal = 0;
                Item.MaxVal = 5;

                Item.ExecuteItem = ExecuteDevicePar;


                //11: Шкала перьев верхняя граница
                Item = PenPropertiesPanel.AddItem("Шкала макс.: ");

                Item.ValueLength = 90;

                Item.ItemType = 4;

                // The scale limits in rows 11 and 12 share the ±9999.99 bounds used for the
                // channel's range and break limits.
                Item.MinVal = -9999.99;
                Item.MaxVal = 9999.99;

                Item.ExecuteItem = ExecuteDevicePar;

                //12: Шкала перьев Нижняя граница
                Item = PenPropertiesPanel.AddItem("Шкала мин.: ");

                Item.ValueLength = 90;

                Item.ItemType = 4;

                Item.MinVal = -9999.99;
                Item.MaxVal = 9999.99;

                Item.ExecuteItem = ExecuteDevicePar;

                //13:Уставки
                Item = PenPropertiesPanel.AddItem("Уставки ");

                Item.Type = ItemTypeEnum.Next;

                UstListPanel = Item.CreateNextPanel("Уставки");

                if (UstListPanel != null)
                {
                    // The setpoint list uses Intersect positioning, while the other list panels in
                    // this file use Paging or keep the default.
                    UstListPanel.Position = SubMenuPositionEnum.Intersect;

                    UstListPanel.Numerical = true;

                    UstListPanel.CanAddedFunc = AddUst;
                    // Setpoints are added through AddUst. The 20 placeholder rows below get no
                    // handler; only the properties panel reached from row 0 carries actions.
                    UstListPanel.CanAdded = true;

                    UstListPanel.BeforeRedraw = BeforeRedrawUstListPanel;

                    for (int i = 0; i < 20; i++)
                    {
                        Item = UstListPanel.AddItem("need");

                        Item.Visible = false;
                    }

                    // This must come after the loop, which is what creates row 0 of UstListPanel.
                    UstPropertiesPanel = UstListPanel.GetItem(0).CreateNextPanel("Уставка: ");

                    if (UstPropertiesPanel != null)
                    {
                        UstPropertiesPanel.BeforeRedraw = BeforeRedrawUstPropertiesPanel;

                        UstPropertiesPanel.EscProcedure = OnExitUstPropertiesPanel;

                        //0: Уставка:
                        Item = UstPropertiesPanel.AddItem("Имя: ");

                        Item.ValueLength = 90;

                        Item.MinVal = 0;
                        // The setpoint name row repeats the zero MinVal and MaxVal pair and the
                        // ExecuteDevicePar handler of the pen name row.
                        Item.MaxVal = 0;

                        Item.ExecuteItem = ExecuteDevicePar;

                        //Значение:
                        Item = UstPropertiesPanel.AddItem("Значение: ");

                        Item.ValueLength = 90;

                        Item.ItemType = 4;

                        Item.MinVal = -9999.99;
                        Item.MaxVal = 9999.99;

                        Item.ExecuteItem = ExecuteDevicePar;

                        //Гистерезис:
                        Item = UstPropertiesPanel.AddItem("Гистерезис: ");

                        Item.ValueLength = 90;

                        Item.ItemType = 4;

                        Item.MinVal = 0;
                        // Hysteresis cannot be negative: its lower bound is 0, whereas the
                        // setpoint value itself may go down to -9999.99.
                        Item.MaxVal = 9999.99;

                        Item.ExecuteItem = ExecuteDevicePar;

                        //Тип:
                        Item = UstPropertiesPanel.AddItem("Тип: ");

                        Item.ValueLength = 90;

                        Item.ExecuteItem = ExecuteListPar;

                        //Значимость: 
                        Item = UstPropertiesPanel.AddItem("Значимость: ");

                        Item.ValueLength = 90;

                        Item.ExecuteItem = ExecuteListPar;

                        //Мажоритарная логика: 
                        Item = UstPropertiesPanel.AddItem("Мажоритарная логика:  ");

                        Item.ValueLength = 90;

                        Item.ExecuteItem = ExecuteListPar;

                        //Задержка срабатывания,сек.
                        Item = UstPropertiesPanel.AddItem("Задержка срабатывания,сек.:    ");

                        Item.ValueLength = 90;

                        Item.ItemType = 2;

                        Item.MinVal = 0;
                        // The response delay takes an ItemType 2 count of seconds from 0 to 3600.
                        Item.MaxVal = 3600;

                        Item.ExecuteItem = ExecuteDevicePar;

                        //Удалить уставку
                        Item = UstPropertiesPanel.AddItem("Удалить уставку");

                        // The delete row has only a handler, DelUst, and keeps its default Type,
                        // unlike the Exec rows in the channel's child panels.
                        Item.ExecuteItem = DelUst;
                    }
                }

                //14:Тренды
                Item = PenPropertiesPanel.AddItem("Тренды ");

                Item.Type = ItemTypeEnum.Next;

                TrdListPanel = Item.CreateNextPanel("Тренды");

                if (TrdListPanel != null)
                {


                    // The trend list sets no Position and, like the setpoint list, relies on an
                    // add function and 20 hidden rows.
                    TrdListPanel.Numerical = true;

                    TrdListPanel.CanAddedFunc = AddTrd;
                    TrdListPanel.CanAdded = true;

                    TrdListPanel.BeforeRedraw = BeforeRedrawTrdListPanel;

                    for (int i = 0; i < 20; i++)
                    {
                        Item = TrdListPanel.AddItem("need");

                        Item.Visible = false;
                    }
                    // As with setpoints, the trend properties panel can only be attached once the
                    // loop above has created row 0.
                    TrdPropertiesPanel = TrdListPanel.GetItem(0).CreateNextPanel("Тренд: ");

                    if (TrdPropertiesPanel != null)
                    {
                        TrdPropertiesPanel.BeforeRedraw = BeforeRedrawTrdPropertiesPanel;

                        TrdPropertiesPanel.EscProcedure = OnExitTrdPropertiesPanel;

                        //Тренд:
                        Item = TrdPropertiesPanel.AddItem("Имя: ");

                        Item.ValueLength = 90;

                        Item.MinVal = 0;
                        Item.MaxVal = 0;

                        Item.ExecuteItem = ExecuteDevicePar;

                        //Значение:
                        Item = TrdPropertiesPanel.AddItem("Значение, ед/час: ");

                        Item.ValueLength = 90;

                        Item.ItemType = 4;

                        Item.MinVal = 0;
                        // The trend value, in units per hour, is bounded 0 to 9999.99, so only
                        // non-negative rates fall within range.
                        Item.MaxVal = 9999.99;

                        Item.ExecuteItem = ExecuteDevicePar;

                        //Тип:
                        Item = TrdPropertiesPanel.AddItem("Тип: ");

                        Item.ValueLength = 90;

                        Item.ExecuteItem = ExecuteListPar;

                        //Время вычислений:
                        Item = TrdPropertiesPanel.AddItem("Время вычисления,сек.:    ");

                        Item.ValueLength = 90;

                        Item.ItemType = 2;

                        Item.MinVal = 5;
                        // The calculation time has a floor of 5 seconds, so values from 0 to 4 lie
                        // outside its 5 to 10000 range.
                        Item.MaxVal = 10000;

                        Item.ExecuteItem = ExecuteDevicePar;

                        //Удалить тренд
                        Item = TrdPropertiesPanel.AddItem("Удалить тренд");

                        Item.ExecuteItem = DelTrd;
                    }


                }

                //15:Тип архивации
                Item = PenPropertiesPanel.AddItem("Архивация пера: ");

                Item.ValueLength = 90;

                Item.ExecuteItem = ExecuteListPar;

                //16: Сохраняемое значение
                Item = PenPropertiesPanel.AddItem("Сохраняемое значение: ");

                Item.ValueLength = 90;

                Item.ExecuteItem = ExecuteListPar;

                //17:Период архивации типовой
                Item = PenPropertiesPanel.AddItem("Период тип. архивации: ");

                Item.ValueLength = 90;

                // Rows 17 and 18 are the only rows in this file that use ExecuteTimePar.
                Item.ExecuteItem = ExecuteTimePar;

                // 18:Период архивации ускоренный
                Item = PenPropertiesPanel.AddItem("Период ускор. архивации: ");

                Item.ValueLength = 90;

                Item.ExecuteItem = ExecuteTimePar;

                //19:Индикация пера
                Item = PenPropertiesPanel.AddItem("Индикация пера: ");

                Item.ValueLength = 90;

                Item.ExecuteItem = ExecuteListPar;

                //20:Удаление пера
                Item = PenPropertiesPanel.AddItem("Удалить перо ");

                // DelPen is bound to a plain row with the default Type, like the setpoint and
                // trend delete rows.
                Item.ExecuteItem = DelPen;

                //21
                Item = PenPropertiesPanel.AddItem("_________________________________________");

                // This separator takes index 21, which puts the copy row at 22.
                Item.Active = false;



                ///22. Копирование параметров пера
                Item = PenPropertiesPanel.AddItem("Копировать");

                Item.Type = ItemTypeEnum.Next;

                SubMenuPanel CopyListPanel = Item.CreateNextPanel("Доступные перья");
                if (CopyListPanel != null)
                {

                    CopyListPanel.Position = SubMenuPositionEnum.Paging;
                    CopyListPanel.Numerical = true;

				    // This copy list sets neither ZeroBased nor CanAdded, so it keeps whatever
				    // defaults SubMenuPanel has, unlike the channel copy list.
				    CopyListPanel.BeforeRedraw = BeforeRedrawCopyPenListPanel;
					
					// The number of placeholder rows follows Device.MaxPenCount rather than the
					// fixed 50 used for channels. Each hidden row is bound to CopyPenData.
					for (int i = 0; i < Device.MaxPenCount; i++) 
                    {
                       Item = CopyListPanel.AddItem("need");
                       Item.Visible = false;
					   Item.ExecuteItem  = CopyPenData;
                    }


                }
            }

        }



        #endregion
    }

}
