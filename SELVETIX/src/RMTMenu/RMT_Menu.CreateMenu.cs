using System;
using System.Windows.Forms;
using System.Drawing;
using OpenNETCF.Drawing;
using SELVETIX;
using SELVETIX.Variables;

using MenuVALMETRA;
using Menu;
using Menu.VirtualKeyboard;


namespace RMTMenu
{
    public partial class RMT_Menu
    {
        # region Подготовка системы меню + функции для ввода данных

        /// <summary>
        /// Builds the whole menu tree and the extra windows it uses, then stores the panels that
        /// handlers reach later in fields. The order of the AddItem calls on menu.BaseNode is the
        /// order of the main menu entries on screen.
        /// </summary>
        public void CreateMenu()
        {
            // The menu area starts one pixel below the status bar and is two pixels narrower than
            // the screen. Its height leaves the status bar plus 50 pixels unused. Example: a
            // 320x240 screen with a 20 px status bar gives (0, 21, 318, 170), ending at y = 191.
            System.Drawing.Rectangle Rectangle = new System.Drawing.Rectangle(0, MainForm.MForm.StatusBar.Height + 1, Constants_Enums.ScrXres - 2, Constants_Enums.ScrYres - MainForm.MForm.StatusBar.Height - 50);


            //Стиль по умолчанию
            MenuStyleClass style = new MenuStyleClass();
            // Only PMT69M gets explicit colours and fonts. PMT59 and PMT59big15 fall through with
            // the defaults of a new MenuStyleClass, as does any other device type.
            switch (Constants_Enums.DevType)
            {
                case Constants_Enums.DeviceType.PMT69M:
                    style.BackColor = Color.WhiteSmoke;
                    style.BorderColor = Color.Green;
                    style.ItemFontSelColor = Color.White;
                    style.ItemSelColor = Color.Green;

                    style.CaptionFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 12, FontStyle.Bold);
                    style.CaptionColor = Color.MediumBlue;
                    style.CaptionFontColor = Color.White;

                    style.ItemFontValColor = Color.Green;
                    style.ItemFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 10, FontStyle.Regular);
                    style.ItemFontSel = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 10, FontStyle.Bold);

                    break;
                case Constants_Enums.DeviceType.PMT59:
                    break;
                case Constants_Enums.DeviceType.PMT59big15:
                    break;
            }
            
            // The style has to be complete before this call, because it is handed to the main menu
            // here. Later rows copy or share menu.BaseNode.Style.
            menu = new MenuVALMETRA.MainMenu("Главное меню", MainForm.MForm, Rectangle, style);
            menu.BaseNode.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawMainPanel);
            // Pressing Esc from the main menu runs BeforeEscapeFrom.
            menu.BaseNode.EscProcedure = new Menu_SetVal_Handler(BeforeEscapeFrom);




            // The archive search window becomes a child of the main form here, not when an archive
            // is opened. ArhivFindWindow must already exist when CreateMenu runs.
            MainForm.MForm.Controls.Add(ArhivFindWindow);


            // Scratch references that are reassigned many times. Panels needed after this method
            // returns are kept in fields such as AccessPanel and RelayPropertiesPanel, not in
            // these locals.
            SubMenuPanel panel;
            SubMenuPanel panel2;
            SubMenuPanel subPanel;

            #region Доступ
            MenuItemClass item = menu.BaseNode.AddItem("Доступ");
            item.Type = ItemTypeEnum.Next;

            AccessPanel = item.CreateNextPanel("Пользователи");
            if (AccessPanel != null)
            {
                AccessPanel.Position = SubMenuPositionEnum.Paging;
                AccessPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawAccessPanel);

                // Rows are made in advance: exactly MaxUserCount hidden rows with the placeholder
                // text "need". This method never adds a user row later, so the loop count caps how
                // many entries this panel can show.
                for (int i = 0; i < AccessC.MaxUserCount; i++)
                {
                    item = AccessPanel.AddItem("need");
                    item.Visible = false;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteAccess);
                }
            }
            #endregion


            #region Просмотр
            // This entry has both a handler and a next panel, so ExecuteWatch is bound to the same
            // row that opens "Режимы индикации". "Тесты" and "Настройки Ethernet" are built the
            // same way.
            item = menu.BaseNode.AddItem("Просмотр");
            item.Type = ItemTypeEnum.Next;
            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteWatch);

            panel = item.CreateNextPanel("Режимы индикации");
            if(panel != null)
            {
                panel.Position = SubMenuPositionEnum.Paging;

                item = panel.AddItem("Способ отображения (экран)");
                item.ValueLength = 80;
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteScreensSel);

                ScreensPanel = item.CreateNextPanel("Экраны");
                if(ScreensPanel != null)
                {
                    ScreensPanel.Position = SubMenuPositionEnum.Paging;
                    ScreensPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawScreensPanel);

                    // One hidden placeholder row per possible screen, capped by
                    // Device.MaxScreenCount. The screen list in the settings branch uses the same
                    // cap.
                    for (int i = 0; i < Device.MaxScreenCount; i++)
                    {
                        item = ScreensPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteScreens);
                    }
                }

                item = panel.AddItem("Тип данных");
                item.ValueLength = 80;

                DataTypePanel = item.CreateNextPanel("Тип данных");
                if (DataTypePanel != null)
                {
                    DataTypePanel.Position = SubMenuPositionEnum.Paging;
                    DataTypePanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawDataTypePanel);

                    // One visible row per entry of TypeOfScreenDataList, all handled by
                    // ExecuteDataType. Unlike the placeholder lists, these rows are built visible.
                    foreach (string S in Constants_Enums.TypeOfScreenDataList)
                    {
                        item = DataTypePanel.AddItem(S);
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDataType);
                    }
                }

                item = panel.AddItem("Просмотр отчётов");
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteWatchReports);

                // The report viewer joins the main form while the menu is built, so it must be
                // created before this method runs.
                MainForm.MForm.Controls.Add(ReportViewPanel);
            }
            #endregion

            #region Архивы
            item = menu.BaseNode.AddItem("Архивы");
            item.Type = ItemTypeEnum.Next;

            panel = item.CreateNextPanel("Архивы/Отчёты");
            if (panel != null)
            {
                panel.Position = SubMenuPositionEnum.Paging;

                item = panel.AddItem("Работа с архивами");
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteArhWorkSel);

                item = panel.AddItem("Копирование отчётов");
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteCopyReports);
            }
            #endregion

            #region Настройки
            item = menu.BaseNode.AddItem("Настройки");
            item.Type = ItemTypeEnum.Next;

            panel = item.CreateNextPanel("Настройки");
            if (panel != null)
            {
                // The settings root and several list panels use Intersect, while most leaf panels
                // use Paging.
                panel.Position = SubMenuPositionEnum.Intersect;
                panel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawGMPanel);

                #region Управление коммутацией реле
                item = panel.AddItem("Управление коммутацией реле");
                item.Type = ItemTypeEnum.Next;

                RelayListPanel = item.CreateNextPanel("Реле");
                if(RelayListPanel != null)
                {
                    RelayListPanel.Position = SubMenuPositionEnum.Intersect;
                    // Relay rows are numbered by the panel.
                    RelayListPanel.Numerical = true;
                    RelayListPanel.CanAdded = false;
                    RelayListPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawRelayListPanel);

                    // The relay list is capped by the literal 60 rather than a Device constant.
                    // CanAdded is false, so this panel has no add action.
                    for (int i = 0; i < 60; i++)
                    {
                        item = RelayListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteRelay);
                    }

                    // The properties panel is created once, under the first relay row only. The
                    // other 59 rows get no next panel here, and the panel stays reachable through
                    // the RelayPropertiesPanel field.
                    RelayPropertiesPanel = RelayListPanel.GetItem(0).CreateNextPanel("Реле: ");
                    if(RelayPropertiesPanel != null)
                    {
                        RelayPropertiesPanel.Position = SubMenuPositionEnum.Paging;
                        RelayPropertiesPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawRelayPropertiesPanel);
                        RelayPropertiesPanel.EscProcedure = new Menu_SetVal_Handler(OnExitRelayPropertiesPanel);
                        

                        item = RelayPropertiesPanel.AddItem("Данные для вычислений");
                        item.Type = ItemTypeEnum.Next;

                        panel2 = item.CreateNextPanel("Дискретные данные");
                        if (panel2 != null)
                        {
                            panel2.Position = SubMenuPositionEnum.Paging;
                            panel2.Numerical = true;
                            // ZeroBased is set to false in every "D" data list, so rows are
                            // numbered D1, D2 ... as the formula names them.
                            panel2.ZeroBased = false;
                            panel2.PrefixNumerical = "D";
                            // Relay data rows can be added through AddRelData while the properties
                            // panel is open. Removal goes through each row's DelRelData handler.
                            panel2.CanAddedFunc = new Menu_ExecuteItem_Handler(AddRelData);
                            panel2.CanAdded = true;
                            panel2.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawRelayDataListPanel);

                            // The relay data list holds at most 20 rows. New rows come through
                            // AddRelData, and selecting an existing row runs DelRelData.
                            for (int i = 0; i < 20; i++)
                            {
                                item = panel2.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = new Menu_ExecuteItem_Handler(DelRelData);
                            }
                        }

                        item = RelayPropertiesPanel.AddItem("Расчёт");
                        item.ValueLength = 150;
                        item.ItemType = 5;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = RelayPropertiesPanel.AddItem("Мажоритарная логика");
                        item.ValueLength = 150;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        // AutoUpdate is set with no ExecuteItem, so this row only shows a value
                        // and has no action.
                        item = RelayPropertiesPanel.AddItem("Текущее состояние");
                        item.AutoUpdate = true;
                        item.ValueLength = 100;
                    }
                }
                #endregion

                #region Управление токовыми выходами
                item = panel.AddItem("Управление токовыми выходами");
                item.Type = ItemTypeEnum.Next;

                // On PMT69M the entry is hidden, but its whole panel tree below is still built and
                // the PVI fields are still assigned.
                if (Constants_Enums.DevType == Constants_Enums.DeviceType.PMT69M)
                {
                    item.Visible = false;
                }

                PVIListPanel = item.CreateNextPanel("Токовые выходы");
                if (PVIListPanel != null)
                {
                    PVIListPanel.Position = SubMenuPositionEnum.Intersect;
                    PVIListPanel.Numerical = true;
                    PVIListPanel.CanAdded = false;
                    PVIListPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawPVIListPanel);

                    // Current outputs also use a literal cap of 60 rows and no add action,
                    // mirroring the relay list.
                    for (int i = 0; i < 60; i++)
                    {
                        item = PVIListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecutePVI);
                    }

                    PVIPropertiesPanel = PVIListPanel.GetItem(0).CreateNextPanel("Токовый выход: ");
                    if (PVIPropertiesPanel != null)
                    {
                        PVIPropertiesPanel.Position = SubMenuPositionEnum.Paging;
                        PVIPropertiesPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawPVIPropertiesPanel);
                        PVIPropertiesPanel.EscProcedure = new Menu_SetVal_Handler(OnExitPVIPropertiesPanel);

                        item = PVIPropertiesPanel.AddItem("Данные для вычислений");
                        item.Type = ItemTypeEnum.Next;

                        panel2 = item.CreateNextPanel("Исходные данные");
                        if (panel2 != null)
                        {
                            panel2.Position = SubMenuPositionEnum.Paging;
                            panel2.Numerical = true;
                            panel2.ZeroBased = false;
                            panel2.PrefixNumerical = "D";
                            panel2.CanAddedFunc = new Menu_ExecuteItem_Handler(AddPVIData);
                            panel2.CanAdded = true;
                            panel2.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawPVIDataListPanel);

                            for (int i = 0; i < 20; i++)
                            {
                                item = panel2.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = new Menu_ExecuteItem_Handler(DelPVIData);
                            }
                        }

                        item = PVIPropertiesPanel.AddItem("Расчёт : ");
                        item.ValueLength = 150;
                        item.ItemType = 5;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);


                        item = PVIPropertiesPanel.AddItem("Тип токового выхода : ");
                        item.ValueLength = 150;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = PVIPropertiesPanel.AddItem("Верх диап. преобразования : ");
                        item.ValueLength = 150;
                        item.ItemType = 4;
                        item.MinVal = -9999.99;
                        item.MaxVal = 9999.99;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = PVIPropertiesPanel.AddItem("Низ диап. преобразования : ");
                        item.ValueLength = 150;
                        item.ItemType = 4;
                        item.MinVal = -9999.99;
                        item.MaxVal = 9999.99;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);


                        item = PVIPropertiesPanel.AddItem("Текущее состояние");
                        item.AutoUpdate = true;
                        item.ValueLength = 100;
                    }
                }
                #endregion

                #region Настройки регистратора
                item = panel.AddItem("Настройки регистратора");
                item.Type = ItemTypeEnum.Next;

                SettingsPanel = item.CreateNextPanel("Настройки регистратора");
                if (SettingsPanel != null)
                {
                    SettingsPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawSettingsPanel);
                    SettingsPanel.EscProcedure = new Menu_SetVal_Handler(OnExitSettingsPanel);
                    
                    // Alias for the settings panel while its rows are added. subPanel is
                    // reassigned to the graph, histogram and table panels further down.
                    subPanel = SettingsPanel;

                    item = subPanel.AddItem("Имя прибора: ");
                    item.ValueLength = 120;
                    item.ItemType = 0;
                    item.MinVal = 0;
                    item.MaxVal = 0;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);



                    // Type and serial number are inactive display rows with no handler.
                    item = subPanel.AddItem("Тип прибора:");
                    item.ValueLength = 90;
                    item.Active = false;

                    item = subPanel.AddItem("Зав. номер:");
                    item.ValueLength = 90;
                    item.Active = false;



                    // An inactive underscore row serves as a visual separator. The same pattern is
                    // used throughout the menu.
                    item = subPanel.AddItem("_________________________________________");
                    item.Active = false;



                    // The setter Device.Set_DevAddr travels in ItemObject next to the bounds 1 and
                    // 240. Rows without an ItemObject, such as the grid step, carry only their
                    // bounds.
                    item = subPanel.AddItem("Сетевой адрес:");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ItemType = 2;
                    item.MinVal = 1;
                    item.MaxVal = 240;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);
                    item.ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_DevAddr);

                    item = subPanel.AddItem("Скорость СОМ порта:  ");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                    item = subPanel.AddItem("Тип протокола обмена:  ");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                    item = subPanel.AddItem("Паритет:  ");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                    item = subPanel.AddItem("Количество стоп бит:  ");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                    // The bounds differ by row: the lower search limit gets 1..246, the upper one
                    // 1..247 below, and the device's own address 1..240 above.
                    item = subPanel.AddItem("Минимальный адрес:");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ItemType = 2;
                    item.MinVal = 1;
                    item.MaxVal = 246;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);
                    item.ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_MinAddrSearch);

                    item = subPanel.AddItem("Максимальный адрес:");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ItemType = 2;
                    item.MinVal = 1;
                    item.MaxVal = 247;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);
                    item.ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_MaxAddrSearch);


                    item = subPanel.AddItem("_________________________________________");
                    item.Active = false;


                    item = subPanel.AddItem("Расширение в/в по СОМ-порту");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);


                    item = subPanel.AddItem("Устройства ввода / вывода");
                    item.Type = ItemTypeEnum.Next;

                    PerifListPanel = item.CreateNextPanel("Устройства ввода / вывода");
                    if (PerifListPanel != null)
                    {
                        PerifListPanel.Position = SubMenuPositionEnum.Paging;
                        PerifListPanel.Numerical = true;
                        PerifListPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawPerifListPanel);

                        for (int i = 0; i < Device.MaxPeriferalsCount; i++)
                        {
                            item = PerifListPanel.AddItem("need");
                            item.Visible = false;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecutePerif);
                        }

                        // The device properties panel hangs off the first device row. The channel
                        // list and CreateChanPanel are built inside it.
                        PerifPropertiesPanel = PerifListPanel.GetItem(0).CreateNextPanel("Устройство: ");
                        if (PerifPropertiesPanel != null)
                        {
                            PerifPropertiesPanel.Position = SubMenuPositionEnum.Intersect;
                            PerifPropertiesPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawPerifPropertiesPanel);
                            PerifPropertiesPanel.EscProcedure = new Menu_SetVal_Handler(OnExitPerifPropertiesPanel);

                            item = PerifPropertiesPanel.AddItem("Имя : ");
                            item.ValueLength = 220;
                            item.ItemType = 0;
                            item.MinVal = 0;
                            item.MaxVal = 0;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                            item = PerifPropertiesPanel.AddItem("Тип : ");
                            item.ValueLength = 220;

                            item = PerifPropertiesPanel.AddItem("Сетевой адрес: ");
                            item.ValueLength = 200;

                            item = PerifPropertiesPanel.AddItem("_________________________________________");
                            item.Active = false;

                            item = PerifPropertiesPanel.AddItem("Каналы ");
                            item.Type = ItemTypeEnum.Next;

                            ChanListPanel = item.CreateNextPanel("Каналы ");
                            if (ChanListPanel != null)
                            {
                                ChanListPanel.Position = SubMenuPositionEnum.Intersect;
                                ChanListPanel.Numerical = true;
                                ChanListPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawChanListPanel);

                                for (int i = 0; i < 20; i++)
                                {
                                    item = ChanListPanel.AddItem("need");
                                    item.Visible = false;
                                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteChannal);
                                }

                                // Channel settings are built in CreateChanPanel, called after the
                                // 20 channel rows exist.
                                CreateChanPanel();
                            }
                        }
                    }

                    item = subPanel.AddItem("Обновить список устройств ");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteRefreshPerif);
 

                    item = subPanel.AddItem("Параметры регистрации");
                    item.Type = ItemTypeEnum.Next;

                    panel2 = item.CreateNextPanel("Параметры регистрации");
                    if(panel2 != null)
                    {
                        panel2.Position = SubMenuPositionEnum.Paging;
                        panel2.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawRegistrPanel);

                        #region Обычная регистрация

                        // This heading style starts from a fresh MenuStyleClass, not from a copy
                        // of the base style, so only the font is set and every other field keeps
                        // its default.
                        item = panel2.AddItem("_________Типовая регистрация__________");
                        item.Active = false;
                        item.Style = new MenuStyleClass();
                        item.Style.ItemFont = new FontEx("GenericSansSerif", 9, FontStyle.Bold);


                        item = panel2.AddItem("Постоянная:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = panel2.AddItem("По времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = panel2.AddItem("Запуск по времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteTimePar);

                        item = panel2.AddItem("Останов по времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteTimePar);

                        item = panel2.AddItem("При аварии:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);


                        item = panel2.AddItem("По кнопке:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        #endregion

                        #region Ускоренная регистрация
                        // Same fresh-default style as the first heading. It is a separate object,
                        // so changing one heading does not affect the other.
                        item = panel2.AddItem("_________Ускоренная регистрация__________");
                        item.Active = false;
                        item.Style = new MenuStyleClass();
                        item.Style.ItemFont = new FontEx("GenericSansSerif", 9, FontStyle.Bold);

                        item = panel2.AddItem("По времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = panel2.AddItem("Запуск по времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteTimePar);

                        item = panel2.AddItem("Останов по времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteTimePar);


                        item = panel2.AddItem("_________________________________________");
                        item.Active = false;

                        item = panel2.AddItem("При аварии:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = panel2.AddItem("Режим записи при аварии:  ");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = panel2.AddItem("Время предрегистрации:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteTimePar);

                        item = panel2.AddItem("Время пострегистрации:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteTimePar);
                        #endregion

                    }
                    

                    item = subPanel.AddItem("_________________________________________");
                    item.Active = false;

                    item = subPanel.AddItem("Стартовый экран");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                    item = subPanel.AddItem("Период переключения экранов     ");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                    item = subPanel.AddItem("Выключение дисплея");
                    item.Type = ItemTypeEnum.Next;
                    // Hidden on PMT69M only. panel3 and its rows are built on every device type.
                    if(Constants_Enums.DevType == Constants_Enums.DeviceType.PMT69M){item.Visible = false;}

                    SubMenuPanel panel3 = item.CreateNextPanel("Выключение экрана");
                    if(panel3 != null)
                    {
                        panel3.Position = SubMenuPositionEnum.Paging;
                        panel3.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawScrSavePanel);

                        item = panel3.AddItem("По сигналу:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = panel3.AddItem("Сигнал:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(AddScreenSygnalData);

                        item = panel3.AddItem("_________________________________________");
                        item.Active = false;

                        item = panel3.AddItem("По времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        // The wait interval is in minutes, bounded 1..60, and is applied through
                        // Device.Set_WaitTime.
                        item = panel3.AddItem("Интервал ожидания [мин].  ");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ItemType = 2;
                        item.MinVal = 1;
                        item.MaxVal = 60;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item.ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_WaitTime);
                    }
                    
                    
                    
                    
                    item = subPanel.AddItem("Ввод времени и даты");
                    item.Type = ItemTypeEnum.Exec;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDateTimePar);

                    // This row is built with a handler but hidden on every device type. This
                    // method contains nothing that shows it.
                    item = subPanel.AddItem("Переход на летнее/зимнее время");
                    item.Visible = false;
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);
                    



                    item = subPanel.AddItem("Настройки Ethernet");
                    item.Type = ItemTypeEnum.Next;
                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteEthernetPanel);

                    EthernetPanel = item.CreateNextPanel("Настройки Ethernet");
                    if (EthernetPanel != null)
                    {
                        EthernetPanel.Position = SubMenuPositionEnum.Paging;
                        EthernetPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawEthernetPanel);
                        EthernetPanel.EscProcedure = new Menu_SetVal_Handler(OnExitEthernetPanel);

                        // This row is a Next item with ExecuteListPar but creates no panel of its
                        // own.
                        item = EthernetPanel.AddItem("Получение настроек ");
                        item.ValueLength = 200;
                        item.Type = ItemTypeEnum.Next;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = EthernetPanel.AddItem("MAC адрес:");
                        // The condition is the reverse of the other device checks: the MAC address
                        // row is visible only on PMT69M and hidden on every other type.
                        if (Constants_Enums.DevType != Constants_Enums.DeviceType.PMT69M)
                        {
                            item.Visible = false;
                        }
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ItemType = 1;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = EthernetPanel.AddItem("IP адрес:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ItemType = 1;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = EthernetPanel.AddItem("Маска подсети:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ItemType = 1;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = EthernetPanel.AddItem("Шлюз:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ItemType = 1;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        // Port bounds are 49152..65535.
                        item = EthernetPanel.AddItem("Порт:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ItemType = 2;
                        item.MinVal = 49152;
                        item.MaxVal = 65535;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);
                    }
                }
                #endregion

                #region Перья
                item = panel.AddItem("Перья(карандаши)");
                // This row gets its own style, copied from the main menu and then given a 9 pt
                // bold font, so the font change does not leak into the shared base style.
                item.Style = new MenuStyleClass();
                item.Style.CopyStyleFrom(menu.BaseNode.Style);
                item.Style.ItemFont = new FontEx("GenericSansSerif", 9, FontStyle.Bold);
                item.Type = ItemTypeEnum.Next;

                PenListPanel = item.CreateNextPanel("Перья(карандаши)");
                if (PenListPanel != null)
                {
                    // The list panel takes the main menu's style object itself, not a copy, so any
                    // change made through PenListPanel.Style also changes the main menu style. The
                    // event, report and screen lists do the same.
                    PenListPanel.Style = menu.BaseNode.Style;
                    PenListPanel.Numerical = true;
                    PenListPanel.CanAddedFunc = new Menu_ExecuteItem_Handler(AddPen);
                    PenListPanel.CanAdded = true;
                    PenListPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawPenListPanel);

                    for (int i = 0; i < Device.MaxPenCount; i++)
                    {
                        item = PenListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecutePen);
                    }

                    // Pen settings are built in CreatePenPanel, called once the pen rows exist.
                    CreatePenPanel();
                }
                #endregion

                #region События
                item = panel.AddItem("События");
                item.Style = new MenuStyleClass();
                item.Style.CopyStyleFrom(menu.BaseNode.Style);
                item.Style.ItemFont = new FontEx("GenericSansSerif", 9, FontStyle.Bold);
                item.Type = ItemTypeEnum.Next;

                EventListPanel = item.CreateNextPanel("События");
                if (EventListPanel != null)
                {
                    EventListPanel.Style = menu.BaseNode.Style;
                    EventListPanel.Numerical = true;
                    EventListPanel.CanAddedFunc = new Menu_ExecuteItem_Handler(AddEvent);
                    EventListPanel.CanAdded = true;
                    EventListPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawEventListPanel);

                    for (int i = 0; i < Device.MaxEventCount; i++)
                    {
                        item = EventListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteEvent);
                    }

                    EventPropertiesPanel = EventListPanel.GetItem(0).CreateNextPanel("Событие: ");
                    if(EventPropertiesPanel != null)
                    {
                        EventPropertiesPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawEventPropertiesPanel);
                        EventPropertiesPanel.EscProcedure = new Menu_SetVal_Handler(OnExitEventPropertiesPanel);

                        item = EventPropertiesPanel.AddItem("Имя события: ");
                        item.ValueLength = 90;
                        item.ItemType = 0;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);


                        item = EventPropertiesPanel.AddItem("Цвет: ");
                        item.ValueLength = 90;

                        panel2 = item.CreateNextPanel("Цвет ");
                        if (panel2 != null)
                        {
                            panel2.Position = SubMenuPositionEnum.Paging;
                            panel2.Numerical = true;


                            // Colour rows are built in ColorList order, each showing its colour
                            // through ValColor with blank text. Row order therefore follows
                            // ColorList, and an empty ColorList leaves the picker with no rows.
                            for (int i = 0; i < Constants_Enums.ColorList.Length; i++)
                            {
                                item = panel2.AddItem("    ");
                                item.ValueLength = 50;
                                item.ValColor = Constants_Enums.ColorList[i];
                                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteEventColor);
                            }

                        }


                        item = EventPropertiesPanel.AddItem("Данные для вычислений");
                        item.Type = ItemTypeEnum.Next;

                        panel2 = item.CreateNextPanel("Исходные данные");
                        if (panel2 != null)
                        {
                            panel2.Position = SubMenuPositionEnum.Paging;
                            panel2.Numerical = true;
                            panel2.PrefixNumerical = "D";
                            panel2.ZeroBased = false;
                            panel2.CanAddedFunc = new Menu_ExecuteItem_Handler(AddEventData);
                            panel2.CanAdded = true;
                            panel2.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawEventDataListPanel);

                            // Event data is capped at 70 rows. The report data list uses the same
                            // literal.
                            for (int i = 0; i < 70; i++)
                            {
                                item = panel2.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = new Menu_ExecuteItem_Handler(DelEventData);
                            }
                        }

                        item = EventPropertiesPanel.AddItem("Расчёт: ");
                        item.ValueLength = 90;
                        item.ItemType = 5;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);



                        item = EventPropertiesPanel.AddItem("Текущее состояние : ");
                        item.AutoUpdate = true;
                        item.ValueLength = 90;

                        item = EventPropertiesPanel.AddItem("Удалить событие ");
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(DelEvnt);
                    }
                }
                #endregion

                #region Отчёты
                item = panel.AddItem("Отчёты");
                item.Style = new MenuStyleClass();
                item.Style.CopyStyleFrom(menu.BaseNode.Style);
                item.Style.ItemFont = new FontEx("GenericSansSerif", 9, FontStyle.Bold);
                item.Type = ItemTypeEnum.Next;

                ReportListPanel = item.CreateNextPanel("Отчёты");
                if (ReportListPanel != null)
                {
                    ReportListPanel.Style = menu.BaseNode.Style;
                    ReportListPanel.Numerical = true;
                    ReportListPanel.CanAddedFunc = new Menu_ExecuteItem_Handler(AddReport);
                    ReportListPanel.CanAdded = true;
                    ReportListPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawReportListPanel);

                    for (int i = 0; i < Device.MaxReportCount; i++)
                    {
                        item = ReportListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteReport);
                    }

                    ReportPropertiesPanel = ReportListPanel.GetItem(0).CreateNextPanel("Отчёт: ");
                    if(ReportPropertiesPanel != null)
                    {
                        ReportPropertiesPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawReportPropertiesPanel);
                        ReportPropertiesPanel.EscProcedure = new Menu_SetVal_Handler(OnExitReportPropertiesPanel);

                        item = ReportPropertiesPanel.AddItem("Имя : ");
                        item.ValueLength = 90;
                        item.ItemType = 0;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = ReportPropertiesPanel.AddItem("Тип отчёта : ");
                        item.ValueLength = 90;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = ReportPropertiesPanel.AddItem("Данные для вычислений");
                        item.Type = ItemTypeEnum.Next;

                        panel2 = item.CreateNextPanel("Исходные данные");
                        if (panel2 != null)
                        {
                            panel2.Position = SubMenuPositionEnum.Paging;
                            panel2.Numerical = true;
                            panel2.PrefixNumerical = "D";
                            panel2.ZeroBased = false;
                            panel2.CanAddedFunc = new Menu_ExecuteItem_Handler(AddReportData);
                            panel2.CanAdded = true;
                            panel2.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawReportDataListPanel);

                            for (int i = 0; i < 70; i++)
                            {
                                item = panel2.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = new Menu_ExecuteItem_Handler(DelReportData);
                            }
                        }

                        item = ReportPropertiesPanel.AddItem("Расчёт : ");
                        item.ValueLength = 90;
                        item.ItemType = 5;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = ReportPropertiesPanel.AddItem("Ед. измерения: ");
                        item.ValueLength = 90;
                        item.ItemType = 6;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        

                        // Active is false and AutoUpdate is true: the row shows a live value but
                        // cannot be chosen.
                        item = ReportPropertiesPanel.AddItem("Текущее значение : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.AutoUpdate = true;

                        // One style object serves this row and the six read-only value rows below
                        // it, because they assign sgStyle by reference. Changing sgStyle later
                        // recolours all seven rows together.
                        MenuStyleClass sgStyle = item.Style = new MenuStyleClass();
                        // item.Style and sgStyle are the same object at this point. The two colour
                        // overrides are set after the copy; moving them before it risks the copy
                        // replacing them.
                        item.Style.CopyStyleFrom(menu.BaseNode.Style);
                        sgStyle.BackColor = Color.DarkGray;
                        sgStyle.ItemFontValColor = Color.LawnGreen;

                        item = ReportPropertiesPanel.AddItem("Начало отчёта : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.AutoUpdate = true;
                        item.Style = sgStyle;

                        item = ReportPropertiesPanel.AddItem("Конец отчёта : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.AutoUpdate = true;
                        item.Style = sgStyle;
                        

                        item = ReportPropertiesPanel.AddItem("Среднее значение : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.Style = sgStyle;
                        item.AutoUpdate = true;

                        item = ReportPropertiesPanel.AddItem("Макс. значение : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.Style = sgStyle;
                        item.AutoUpdate = true;

                        item = ReportPropertiesPanel.AddItem("Мин. значение : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.Style = sgStyle;
                        item.AutoUpdate = true;

                        item = ReportPropertiesPanel.AddItem("Значение интегратора : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.Style = sgStyle;
                        item.AutoUpdate = true;




                        item = ReportPropertiesPanel.AddItem("Период: ");
                        item.ValueLength = 90;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        // The hour bounds are 0..23, so midnight is entered as 0.
                        item = ReportPropertiesPanel.AddItem("Время синхронизации, час.:  ");
                        item.ValueLength = 90;
                        item.ItemType = 2;
                        item.MinVal = 0;
                        item.MaxVal = 23;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = ReportPropertiesPanel.AddItem("Управляющий сигнал: ");
                        item.ValueLength = 150;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(AddSygnalData);

                        item = ReportPropertiesPanel.AddItem("___________________________________________");
                        item.Active = false;

                        item = ReportPropertiesPanel.AddItem("Интегратор: ");
                        item.ValueLength = 90;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = ReportPropertiesPanel.AddItem("Учёт обратного потока:  ");
                        item.ValueLength = 90;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = ReportPropertiesPanel.AddItem("Масштаб по оси времени:  ");
                        item.ValueLength = 90;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = ReportPropertiesPanel.AddItem("Ед. измерения интегратора:   ");
                        item.ValueLength = 90;
                        item.ItemType = 6;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = ReportPropertiesPanel.AddItem("___________________________________________");
                        item.Active = false;


                        item = ReportPropertiesPanel.AddItem("Состояние отчёта:  ");
                        item.ValueLength = 90;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);




                        // The delete row comes last in the event, report, screen and user panels.
                        item = ReportPropertiesPanel.AddItem("Удалить отчёт ");
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(DelReport);
                    }
                }
                #endregion

                #region Экранные формы
                item = panel.AddItem("Экранные формы");
                item.Style = new MenuStyleClass();
                item.Style.CopyStyleFrom(menu.BaseNode.Style);
                item.Style.ItemFont = new FontEx("GenericSansSerif", 9, FontStyle.Bold);
                item.Type = ItemTypeEnum.Next;

                ScreenListPanel = item.CreateNextPanel("Экраны");
                if (ScreenListPanel != null)
                {
                    ScreenListPanel.Style = menu.BaseNode.Style;
                    ScreenListPanel.Numerical = true;
                    ScreenListPanel.CanAddedFunc = new Menu_ExecuteItem_Handler(AddScreen);
                    ScreenListPanel.CanAdded = true;
                    ScreenListPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawScreenListPanel);

                    for (int i = 0; i < Device.MaxScreenCount; i++)
                    {
                        item = ScreenListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteScreen);
                    }

                    ScreenPropertiesPanel = ScreenListPanel.GetItem(0).CreateNextPanel("Отчёт: ");
                    if (ScreenPropertiesPanel != null)
                    {
                        ScreenPropertiesPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawScreenPropertiesPanel);
                        ScreenPropertiesPanel.EscProcedure = new Menu_SetVal_Handler(OnExitScreenPropertiesPanel);

                        item = ScreenPropertiesPanel.AddItem("Имя : ");
                        item.ValueLength = 120;
                        item.ItemType = 0;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = ScreenPropertiesPanel.AddItem("Тип экрана : ");
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = ScreenPropertiesPanel.AddItem("Расположение : ");
                        item.ValueLength = 120;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        item = ScreenPropertiesPanel.AddItem("__________________________________");
                        item.Active = false;

                        item = ScreenPropertiesPanel.AddItem("Аналоговые данные");
                        item.Type = ItemTypeEnum.Next;

                        panel2 = item.CreateNextPanel("Исходные данные");
                        if (panel2 != null)
                        {
                            panel2.Position = SubMenuPositionEnum.Paging;
                            panel2.Numerical = true;
                            panel2.CanAddedFunc = new Menu_ExecuteItem_Handler(AddAnalData);
                            panel2.CanAdded = true;
                            panel2.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawAnalDataListPanel);

                            // Analog data for a screen is capped at 255 rows, against 20 for
                            // discrete data below.
                            for (int i = 0; i < 255; i++)
                            {
                                item = panel2.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = new Menu_ExecuteItem_Handler(DelAnalData);
                            }
                        }


                        item = ScreenPropertiesPanel.AddItem("Дискретные данные");
                        item.Type = ItemTypeEnum.Next;

                        panel2 = item.CreateNextPanel("Исходные данные");
                        if (panel2 != null)
                        {
                            panel2.Position = SubMenuPositionEnum.Paging;
                            panel2.Numerical = true;
                            panel2.CanAddedFunc = new Menu_ExecuteItem_Handler(AddDiskrData);
                            panel2.CanAdded = true;
                            panel2.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawDiskrDataListPanel);

                            for (int i = 0; i < 20; i++)
                            {
                                item = panel2.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = new Menu_ExecuteItem_Handler(DelDiskrData);
                            }
                        }
                        item = ScreenPropertiesPanel.AddItem("__________________________________");
                        item.Active = false;





                        item = ScreenPropertiesPanel.AddItem("График : ");
                        item.Type = ItemTypeEnum.Next;
                        item.ValueLength = 120;

                        // The chained assignment stores the panel both in the field and in the
                        // local used to fill it. The histogram and table panels below follow the
                        // same pattern.
                        subPanel = GraphikPropertiesPanel = item.CreateNextPanel("Свойства графика");
                        if(subPanel != null)
                        {
                            subPanel.Position = SubMenuPositionEnum.Paging;
                            subPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawGraphikPanel);
                            subPanel.EscProcedure = new Menu_SetVal_Handler(OnExitGraphikPanel);

                            item = subPanel.AddItem("Отображение ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("__________________________________");
                            item.Active = false;

                            item = subPanel.AddItem("Cкорость бумаги: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("Цвет бумаги: ");

                            panel2 = item.CreateNextPanel("Цвет ");
                            if (panel2 != null)
                            {
                                panel2.Position = SubMenuPositionEnum.Paging;
                                panel2.Numerical = true;

                                
                                // Same colour list as the event picker, but ExecutePaperColor
                                // handles selection. The grid, font, background and cell pickers
                                // differ only in handler.
                                for (int i = 0; i < Constants_Enums.ColorList.Length; i++)
                                {
                                    item = panel2.AddItem("    ");
                                    item.ValueLength = 50;
                                    item.ValColor = Constants_Enums.ColorList[i];
                                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecutePaperColor);
                                }
                            }

                            item = subPanel.AddItem("__________________________________");
                            item.Active = false;

                            item = subPanel.AddItem("Показывать сетку: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            // The grid step is bounded 1..60 mm and the scale divisions 1..100.
                            // The histogram's division count below uses the same 1..100.
                            item = subPanel.AddItem("Шаг сетки по времени, мм: ");
                            item.ValueLength = 90;
                            item.ItemType = 2;
                            item.MinVal = 1;
                            item.MaxVal = 60;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                            item = subPanel.AddItem("Число делений шкалы: ");
                            item.ValueLength = 90;
                            item.ItemType = 2;
                            item.MinVal = 1;
                            item.MaxVal = 100;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                            item = subPanel.AddItem("Цвет сетки: ");

                            panel2 = item.CreateNextPanel("Цвет ");
                            if (panel2 != null)
                            {
                                panel2.Position = SubMenuPositionEnum.Paging;
                                panel2.Numerical = true;


                                for (int i = 0; i < Constants_Enums.ColorList.Length; i++)
                                {
                                    item = panel2.AddItem("    ");
                                    item.ValueLength = 50;
                                    item.ValColor = Constants_Enums.ColorList[i];
                                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteGridColor);
                                }
                            }

                            item = subPanel.AddItem("__________________________________");
                            item.Active = false;

                            item = subPanel.AddItem("Масштаб: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("Отображать уставки: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("Отображать перфорацию: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("Отображать карандаши: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("Отображать время: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("Отображать дату: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("Цвет надписей: ");

                            panel2 = item.CreateNextPanel("Цвет ");
                            if (panel2 != null)
                            {
                                panel2.Position = SubMenuPositionEnum.Paging;
                                panel2.Numerical = true;


                                for (int i = 0; i < Constants_Enums.ColorList.Length; i++)
                                {
                                    item = panel2.AddItem("    ");
                                    item.ValueLength = 50;
                                    item.ValColor = Constants_Enums.ColorList[i];
                                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteGrFontColor);
                                }
                            }

                            item = subPanel.AddItem("Отображать дискр. сигналы: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);
                        }
                        

                        item = ScreenPropertiesPanel.AddItem("Гистограмма : ");
                        item.Type = ItemTypeEnum.Next;
                        item.ValueLength = 120;

                        subPanel = GistPropertiesPanel = item.CreateNextPanel("Свойства гистограммы");
                        if (subPanel != null)
                        {
                            subPanel.Position = SubMenuPositionEnum.Paging;
                            subPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawGistogrammPanel);
                            subPanel.EscProcedure = new Menu_SetVal_Handler(OnExitGistPanel);

                            item = subPanel.AddItem("Отображение ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("__________________________________");
                            item.Active = false;



                            item = subPanel.AddItem("Цвет фона: ");

                            panel2 = item.CreateNextPanel("Цвет ");
                            if (panel2 != null)
                            {
                                panel2.Position = SubMenuPositionEnum.Paging;
                                panel2.Numerical = true;

                                
                                for (int i = 0; i < Constants_Enums.ColorList.Length; i++)
                                {
                                    item = panel2.AddItem("    ");
                                    item.ValueLength = 50;
                                    item.ValColor = Constants_Enums.ColorList[i];
                                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteBackColor);
                                }
                            }

                            item = subPanel.AddItem("Число делений шкалы:    ");
                            item.ValueLength = 90;
                            item.ItemType = 2;
                            item.MinVal = 1;
                            item.MaxVal = 100;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                            item = subPanel.AddItem("__________________________________");
                            item.Active = false;

                            item = subPanel.AddItem("Масштаб: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("Отображать рамки: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);
                        }

                        item = ScreenPropertiesPanel.AddItem("Таблица : ");
                        item.Type = ItemTypeEnum.Next;
                        item.ValueLength = 120;

                        subPanel = TablePropertiesPanel = item.CreateNextPanel("Свойства таблицы");
                        if (subPanel != null)
                        {
                            subPanel.Position = SubMenuPositionEnum.Paging;
                            subPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawTablePanel);
                            subPanel.EscProcedure = new Menu_SetVal_Handler(OnExitTablePanel);

                            item = subPanel.AddItem("Отображение ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("__________________________________");
                            item.Active = false;

                            item = subPanel.AddItem("Цвет фона ячеек: ");

                            panel2 = item.CreateNextPanel("Цвет ");
                            if (panel2 != null)
                            {
                                panel2.Position = SubMenuPositionEnum.Paging;
                                panel2.Numerical = true;
                                // Only the cell colour picker sets ZeroBased to false. The other
                                // colour pickers keep the default.
                                panel2.ZeroBased = false;


                                for (int i = 0; i < Constants_Enums.ColorList.Length; i++)
                                {
                                    item = panel2.AddItem("    ");
                                    item.ValueLength = 50;
                                    item.ValColor = Constants_Enums.ColorList[i];
                                    item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteBackTColor);
                                }
                            }

                            item = subPanel.AddItem("Отображать пределы шкалы:    ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                            item = subPanel.AddItem("Отображать люфт сигнала: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);
                        }




                        // Bounds are 1..20 rows and 1..12 columns.
                        item = ScreenPropertiesPanel.AddItem("Число строк : ");
                        item.ValueLength = 120;
                        item.ItemType = 2;
                        item.MinVal = 1;
                        item.MaxVal = 20;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = ScreenPropertiesPanel.AddItem("Число столбцов : ");
                        item.ValueLength = 120;
                        item.ItemType = 2;
                        item.MinVal = 1;
                        item.MaxVal = 12;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);

                        item = ScreenPropertiesPanel.AddItem("Редактировать экран");
#if false
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteMnemoProp);
#endif

                        item = ScreenPropertiesPanel.AddItem("Удалить экран ");
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(DelScreen);
                    }
                }
                #endregion

                #region Пользователи и пароли
                item = panel.AddItem("Пользователи и пароли");
                item.Type = ItemTypeEnum.Next;

                UserListPanel = item.CreateNextPanel("Пользователи и пароли");
                if (UserListPanel != null)
                {
                    UserListPanel.Position = SubMenuPositionEnum.Intersect;
                    UserListPanel.Numerical = true;
                    UserListPanel.CanAddedFunc = new Menu_ExecuteItem_Handler(AddUser);
                    UserListPanel.CanAdded = true;
                    UserListPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawUserListPanel);

                    for (int i = 0; i < Device.MaxUsersCount; i++)
                    {
                        item = UserListPanel.AddItem("need");
                        item.Visible = false;
                        item.ValueLength = 90;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteUser);
                    }

                    // The user properties panel hangs off the first user row only, like the relay,
                    // PVI, event, report and screen panels.
                    UserPropertiesPanel = UserListPanel.GetItem(0).CreateNextPanel("Пользователь: ");
                    if (UserPropertiesPanel != null)
                    {
                        UserPropertiesPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawUserPropertiesPanel);
                        UserPropertiesPanel.EscProcedure = new Menu_SetVal_Handler(OnExitUserPropertiesPanel);

                        item = UserPropertiesPanel.AddItem("Имя : ");
                        item.ValueLength = 90;
                        item.ItemType = 0;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);


                        item = UserPropertiesPanel.AddItem("Пароль : ");
                        item.ValueLength = 90;
                        item.ItemType = 1;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDevicePar);


                        // The access list row opens a panel and also carries ExecuteListPar.
                        item = UserPropertiesPanel.AddItem("Список доступа");
                        item.Type = ItemTypeEnum.Next;

                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteListPar);

                        subPanel = item.CreateNextPanel("Список доступа");
                        if (subPanel != null)
                        {
                            subPanel.Position = SubMenuPositionEnum.Paging;
                            subPanel.Numerical = true;
                            subPanel.ZeroBased = false;
                            subPanel.PrefixNumerical = "";
                            subPanel.CanAdded = true;
                            subPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawUserAccessListPanel);

                            // The access list gets one hidden placeholder row per AccessArray
                            // entry, so it can never hold more records than there are access
                            // points.
                            for (int i = 0; i < SELVETIX.Variables.Constants_Enums.AccessArray.Length; i++)
                            {
                                item = subPanel.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = new Menu_ExecuteItem_Handler(DelUserAccessRecord);
                            }




                            // The access choice panel hangs off the last row of the access list,
                            // found as ItemsCount - 1. This relies on the loop above adding
                            // AccessArray.Length rows. If AccessArray is empty, there is no last
                            // row and the index becomes -1.
                            SubMenuPanel panelx = subPanel.GetItem(subPanel.ItemsCount - 1).CreateNextPanel("Выбор пункта доступа ");
                            if(panelx != null)
                            {
                                panelx.Position = SubMenuPositionEnum.Paging;
                                panelx.Numerical = false;
                                panelx.ZeroBased = false;
                                panelx.PrefixNumerical = "";
                                panelx.CanAdded = false;

                                // The choice rows are visible from the start and labelled directly
                                // from AccessArray, so they keep the same count and order as that
                                // array.
                                for (int i = 0; i < SELVETIX.Variables.Constants_Enums.AccessArray.Length; i++)
                                {
                                    item = panelx.AddItem(SELVETIX.Variables.Constants_Enums.AccessArray[i]);
                                    item.Visible = true;
                                    item.ExecuteItem = new Menu_ExecuteItem_Handler(AddUserAccessRecord);
                                }
                            }
                        }

                        item = UserPropertiesPanel.AddItem("Удалить учётную запись ");
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(DelUser);
                    }
                }
                #endregion



                item = panel.AddItem("_____________________________");
                item.Active = false;


                item = panel.AddItem("Создать новую конфигурацию");
                item.Type = ItemTypeEnum.Exec;
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteNew);



                item = panel.AddItem("Загрузить конфигурацию");
                item.Type = ItemTypeEnum.Exec;
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteKonfLoad);
                subPanel = item.CreateNextPanel("Конфигурации");
                if (subPanel != null)
                {
                    subPanel.Position = SubMenuPositionEnum.Paging;
                    subPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawKonfLoadPanel);

                    // Configuration lists are capped at 100 rows. The delete list and the USB list
                    // use the same literal.
                    for (int i = 0; i < 100; i++)
                    {
                        item = subPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteLoad);
                    }
                }


                item = panel.AddItem("Сохранить конфигурацию как...");
                item.Type = ItemTypeEnum.Exec;
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteSave);


                item = panel.AddItem("Удалить конфигурацию");
                item.Type = ItemTypeEnum.Exec;
                // Deleting a configuration reuses the load entry's handler and the same
                // BeforeRedrawKonfLoadPanel list. Only the per-row action differs: ExecuteKonfDel
                // here, ExecuteLoad for loading.
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteKonfLoad);
                subPanel = item.CreateNextPanel("Удалить: ");
                if (subPanel != null)
                {
                    subPanel.Position = SubMenuPositionEnum.Paging;
                    subPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawKonfLoadPanel);

                    for (int i = 0; i < 100; i++)
                    {
                        item = subPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteKonfDel);
                    }
                }


                item = panel.AddItem("_____________________________");
                item.Active = false;



                item = panel.AddItem("Загрузить настройки с USB-flash");
                item.Type = ItemTypeEnum.Exec;
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteUSBKonfLoad);
                subPanel = item.CreateNextPanel("Конфигурации");
                if (subPanel != null)
                {
                    subPanel.Position = SubMenuPositionEnum.Paging;
                    subPanel.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedrawUSBKonfLoadPanel);

                    for (int i = 0; i < 100; i++)
                    {
                        item = subPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteUSBLoad);
                    }
                }


                item = panel.AddItem("Сохранить настройки на USB-flash");
                item.Type = ItemTypeEnum.Exec;
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteUSBSave);
            }
            #endregion

            #region Журналы
            item = menu.BaseNode.AddItem("Журналы");
            item.Type = ItemTypeEnum.Next;

            panel = item.CreateNextPanel("Журналы");
            if(panel != null)
            {
                panel.Position = SubMenuPositionEnum.Paging;
                // Leaving the journals panel runs OnCloseLogMenu.
                panel.EscProcedure = new Menu_SetVal_Handler(OnCloseLogMenu);

                item = panel.AddItem("Журнал ошибок");
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteErrLog);

                item = panel.AddItem("Журнал событий");
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteEvntLog);

                item = panel.AddItem("Скопировать журналы на USB-flash");
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteCopyLogs);

                item = panel.AddItem("Скрытые настройки");
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteVIPLogs);
            }
            #endregion

            #region Тесты
            item = menu.BaseNode.AddItem("Тесты");
            item.Type = ItemTypeEnum.Next;
            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteTests);

            panel = item.CreateNextPanel("Тесты");
            if (panel != null)
            {
                panel.Position = SubMenuPositionEnum.Paging;

                item = panel.AddItem("Эмуляция каналов");
                item.ValueLength = 80;
                item.Type = ItemTypeEnum.Exec;
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteChEmul);

                item = panel.AddItem("Тест уставок и реле");
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteRelUstTest);

                item = panel.AddItem("Тест устройств ввода-вывода");
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteIOTest);

                item = panel.AddItem("Тест встроенной клавиатуры");
                // The keyboard test window is added to the form here, whether or not the test is
                // ever run. DVVTest below is handled the same way.
                MainForm.MForm.Controls.Add(KeyboardTest);
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteKeybTest);

                item = panel.AddItem("Тест устройств дискретного ввода-вывода");
                MainForm.MForm.Controls.Add(DVVTest);
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteDIOTest);

                item = panel.AddItem("Тест USB");
                item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteUSBTest);
            }
            #endregion

            #region Обновление ПО
            // The software update entry is an Exec item with no panel, so it runs
            // ExecuteProgramming directly.
            item = menu.BaseNode.AddItem("Обновление ПО");
            item.Type = ItemTypeEnum.Exec;
            item.ExecuteItem = new Menu_ExecuteItem_Handler(ExecuteProgramming);
            #endregion
        }
        #endregion
    }
}
