/*
 * Builds the whole on-screen menu tree for MForm in a single call to CreateMenu. A MainMenu is
 * placed below the status bar, and its base node gets seven top-level entries, each opening panels
 * of items. Items are wired to handler methods through ExecuteItem, and panels to BeforeRedraw and
 * EscProcedure callbacks. The panels that handlers must reach later are stored in fields such as
 * AccessPanel, ScreensPanel, RelayListPanel, SettingsPanel, PenListPanel and UserListPanel. Lists
 * whose contents change at run time are pre-filled with hidden placeholder items labelled "need",
 * up to a literal or Device-defined count. Several controls are added to MForm.Controls while the
 * tree is built, so MForm and those controls must exist before this runs.
 */
using System;
using System.Drawing;
using MenuVALMETRA;
using Menu.VirtualKeyboard;
using RMT.DataStructures;
using RMT.MainForm;
using RMT.LoadSaveStructures;
using SELVETIX.Variables;
using RMT.Logs;
using USBSendRecv;
using RMT.ProgrammingMenu;
using RMT.Tests;

namespace RMTMenu
{
    public partial class RMT_Menu
    {

        /// <summary>
        /// Reads MForm.StatusBar and MForm.ClientSize, and adds ArhivFindWindow, ReportViewPanel,
        /// KeyboardTest and DVVTest to MForm.Controls, so all of these must exist first. Each call
        /// creates a new MainMenu, stores it in the menu field and reassigns every panel field
        /// whose CreateNextPanel call succeeds.
        /// </summary>
        public void CreateMenu()
        {
            // Shared index for every colour-list loop below; each loop sets it back to zero, so
            // nothing carries from one colour panel to the next.
            int k;
            // Reused for every item built. Each AddItem result overwrites it, so the property
            // lines after an AddItem call always apply to the item just added, never to an earlier
            // one.
            MenuItemClass item;
            // Holds the style made for the first read-only report value row, so the later value
            // rows in that panel can be given the same style.
            MenuStyleClass ReportStyle;
            // Panel handles reused across sections. SArc is reassigned to the viewing, archives,
            // settings, journals and tests panels in turn, so after a section ends it no longer
            // refers to that section's panel.
            SubMenuPanel SArc, SHLoc, SSet, PenCrop, EvntCrop, PagesCrop, UsersCrop, BorderCrop, GMCrop, RelayListCrop, PVIListCrop;
            SubMenuPanel KonfLoadingCrop, SaveUSBCrop, LoadUSBCrop, ReportListCrop, USBKonfLoadingCrop, ScreenPropertiesCrop, StartupScrSaverCrop;
            // The menu area starts one pixel under the status bar and leaves 2 pixels at the right
            // and 50 at the bottom. For an 800×600 client area with a 30-pixel status bar, this
            // gives Rectangle(0, 31, 798, 520), because 600 − 30 − 50 = 520.
            Rectangle ClientRect = new Rectangle(0, MForm.StatusBar.Height + 1, MForm.ClientSize.Width - 2, MForm.ClientSize.Height - MForm.StatusBar.Height - 50);
            // The menu field is assigned before any node is touched, because every later call goes
            // through menu.BaseNode of this new MainMenu.
            menu = new MainMenu("Главное меню", MForm, ClientRect);

            // The root panel gets its redraw and Esc callbacks here. Sub-panels get their own
            // where set below; a panel that sets none here has none assigned by this method.
            menu.BaseNode.BeforeRedraw = BeforeRedrawMainPanel;
            menu.BaseNode.EscProcedure = BeforeEscapeFrom; 

            // ArhivFindWindow is put on the form at build time, not when an archive item is
            // chosen, and it is added once per CreateMenu call.
            MForm.Controls.Add(ArhivFindWindow);

            // Доступ      ------------------------    
            item = menu.BaseNode.AddItem("Доступ");
            item.Type = ItemTypeEnum.Next;

            // The user-selection panel is kept in AccessPanel. If CreateNextPanel returns null,
            // the whole block is skipped and the field gets null; the same null guard wraps every
            // panel built below, so any nested fields inside a skipped block are left unassigned
            // too.
            AccessPanel = item.CreateNextPanel("Пользователи");
            if (AccessPanel != null)
            {
                AccessPanel.Position = SubMenuPositionEnum.Paging;
                AccessPanel.BeforeRedraw = BeforeRedrawAccessPanel;
                // Pre-builds AccessC.MaxUserCount hidden placeholders that all share
                // ExecuteAccess. For example, a count of 8 creates items 0 to 7, and none is shown
                // until its Visible is set elsewhere. The loop fixes how many user rows this panel
                // gets here.
                for (int i = 0; i < AccessC.MaxUserCount; i++)
                {
                    item = AccessPanel.AddItem("need");
                    item.Visible = false;
                    item.ExecuteItem = ExecuteAccess;
                }
            }

            // Просмотр  --------------------------
            item = menu.BaseNode.AddItem("Просмотр");
            item.Type = ItemTypeEnum.Next;
            // The viewing item is both Type Next and given ExecuteWatch, so it carries a handler
            // as well as the child panel built right after it.
            item.ExecuteItem = ExecuteWatch;

            // SArc first holds the display-modes panel, which groups the screen choice, data type
            // choice and report viewing.
            SArc = item.CreateNextPanel("Режимы индикации");
            if (SArc != null)
            {
                SArc.Position = SubMenuPositionEnum.Paging;

                item = SArc.AddItem("Способ отображения (экран)");
                // ValueLength reserves space for an item's value text. Widths in this method range
                // from 50 for colour entries to 220 for device name and type.
                item.ValueLength = 80;
                item.ExecuteItem = ExecuteScreensSel;

                // ScreensPanel is sized by Device.MaxScreenCount, the same constant that sizes
                // ScreenListPanel in the settings section, so both lists have room for the same
                // number of screens.
                ScreensPanel = item.CreateNextPanel("Экраны");
                if (ScreensPanel != null)
                {
                    ScreensPanel.Position = SubMenuPositionEnum.Paging;
                    ScreensPanel.BeforeRedraw = BeforeRedrawScreensPanel;
                    for (int i = 0; i < Device.MaxScreenCount; i++)
                    {
                        item = ScreensPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = ExecuteScreens;
                    }
                }

                item = SArc.AddItem("Тип данных");
                item.ValueLength = 80;
                // The data-type item has no ExecuteItem of its own. The choice is made inside
                // DataTypePanel, whose items all call ExecuteDataType.
                DataTypePanel = item.CreateNextPanel("Тип данных");
                if (DataTypePanel != null)
                {
                    DataTypePanel.Position = SubMenuPositionEnum.Paging;
                    DataTypePanel.BeforeRedraw = BeforeRedrawDataTypePanel;
                    // Unlike the placeholder lists, this panel gets one visible item per string in
                    // Constants_Enums.TypeOfScreenDataList, with that string as its label. An
                    // empty list leaves the panel with no items.
                    foreach (string S in Constants_Enums.TypeOfScreenDataList)
                    {
                        item = DataTypePanel.AddItem(S);
                        item.ExecuteItem = ExecuteDataType;
                    }
                }

                item = SArc.AddItem("Просмотр отчётов");
                item.ExecuteItem = ExecuteWatchReports;
                // ReportViewPanel is added to the form only when the display-modes panel was
                // created, because the call sits inside its null guard.
                MForm.Controls.Add(ReportViewPanel);
            }

            // Архивы  ------------------------    
            item = menu.BaseNode.AddItem("Архивы");
            item.Type = ItemTypeEnum.Next;

            // SArc now points to the archives panel. The viewing panel above stays reachable only
            // through the menu tree and the fields set inside it.
            SArc = item.CreateNextPanel("Архивы/Отчёты");
            if (SArc != null)
            {
                SArc.Position = SubMenuPositionEnum.Paging;
                item = SArc.AddItem("Работа с архивами");
                // Both archive items are plain handler items with no child panel:
                // ExecuteArhWorkSel and ExecuteCopyReports.
                item.ExecuteItem = ExecuteArhWorkSel;

                item = SArc.AddItem("Копирование отчётов");
                item.ExecuteItem = ExecuteCopyReports;
            }

            // Настройки  ------------------------
            item = menu.BaseNode.AddItem("Настройки");
            item.Type = ItemTypeEnum.Next;

            // From here on, SArc is the settings panel. Every section down to the USB save item is
            // added to it, so the order of the AddItem calls below is the order of the settings
            // list.
            SArc = item.CreateNextPanel("Настройки");
            if (SArc != null)
            {

                        #region меню режимов настройки регистратора

                        // меню управления коммутацией реле

                SArc.Position = SubMenuPositionEnum.Intersect;
                // The settings panel uses Intersect positioning and BeforeRedrawGMPanel, while
                // most of the panels below it use Paging.
                SArc.BeforeRedraw = BeforeRedrawGMPanel;
                item = SArc.AddItem("Управление коммутацией реле");
                item.Type = ItemTypeEnum.Next;

                RelayListPanel = item.CreateNextPanel("Реле");
                if (RelayListPanel != null)
                {
                    RelayListPanel.Position = SubMenuPositionEnum.Intersect;
                    // Relay entries are numbered, and CanAdded is false. Unlike the pen, event,
                    // report, screen and user lists, no add function is wired, so the relay count
                    // depends only on what fills the placeholders.
                    RelayListPanel.Numerical = true;
                    RelayListPanel.CanAdded = false;
                    RelayListPanel.BeforeRedraw = BeforeRedrawRelayListPanel;

                    // The relay list gets exactly 60 hidden placeholders, a literal count rather
                    // than a Device constant. The current-output list below uses the same 60.
                    for (int i = 0; i < 60; i++)
                    {
                        item = RelayListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = ExecuteRelay;
                    }

                    // A single properties panel is created from placeholder 0 only and kept in
                    // RelayPropertiesPanel. This relies on the loop above having added at least
                    // one item; otherwise GetItem(0) would have no item to attach it to.
                    RelayPropertiesPanel = RelayListPanel.GetItem(0).CreateNextPanel("Реле: ");
                    if (RelayPropertiesPanel != null)
                    {
                        RelayPropertiesPanel.Position = SubMenuPositionEnum.Paging;
                        RelayPropertiesPanel.BeforeRedraw = BeforeRedrawRelayPropertiesPanel;
                        // OnExitRelayPropertiesPanel is set as the Esc procedure. The
                        // current-output, device, event, report, screen, graph, histogram, table
                        // and user panels each get their own exit handler in the same way.
                        RelayPropertiesPanel.EscProcedure = OnExitRelayPropertiesPanel;

                        item = RelayPropertiesPanel.AddItem("Данные для вычислений");
                        item.Type = ItemTypeEnum.Next;

                        // The discrete-data sub-list lives under the first properties item. Its
                        // handle is a block-local variable, so nothing outside this block keeps a
                        // reference to it.
                        SubMenuPanel SubSArc = item.CreateNextPanel("Дискретные данные");
                        if (SubSArc != null)
                        {
                            SubSArc.Position = SubMenuPositionEnum.Paging;
                            SubSArc.Numerical = true;
                            // Numbering is one-based with the prefix "D". The current-output data
                            // list sets the same pair, while the event and report data lists set
                            // the prefix but keep the default ZeroBased.
                            SubSArc.ZeroBased = false;
                            SubSArc.PrefixNumerical = "D";

                            // CanAddedFunc is set before CanAdded is switched on, the same order
                            // used for every addable list here. AddRelData supplies the add
                            // action, and each placeholder's ExecuteItem is DelRelData, so
                            // choosing an existing entry calls the delete handler.
                            SubSArc.CanAddedFunc = AddRelData;
                            SubSArc.CanAdded = true;

                            SubSArc.BeforeRedraw = BeforeRedrawRelayDataListPanel;

                            // Up to 20 data entries per relay. The current-output, channel, analog
                            // and discrete lists also use 20, while the event and report data
                            // lists use 70.
                            for (int i = 0; i < 20; i++)
                            {
                                item = SubSArc.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = DelRelData;
                            }
                        }

                        item = RelayPropertiesPanel.AddItem("Расчёт");
                        item.ValueLength = 150;
                        // List-type entries get MinVal and MaxVal of 0, as do the String, Units
                        // and password entries. Only the Integer and Real entries in this method
                        // carry a non-zero range.
                        item.ItemType = (byte)VirtKeyTypes.List;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = RelayPropertiesPanel.AddItem("Мажоритарная логика");
                        item.ValueLength = 150;
                        // Majority logic is a list parameter handled by ExecuteListPar, the shared
                        // handler for every list-valued setting in this tree.
                        item.ExecuteItem = ExecuteListPar;

                        item = RelayPropertiesPanel.AddItem("Текущее состояние");
                        // AutoUpdate marks the live state row. It has no ExecuteItem, so choosing
                        // it calls no handler set here.
                        item.AutoUpdate = true;
                        item.ValueLength = 100;
                    }
                }

                        // меню управления токовыми выходами
                item = SArc.AddItem("Управление токовыми выходами");
                item.Type = ItemTypeEnum.Next;

                // The current-output section mirrors the relay section: 60 hidden placeholders,
                // one properties panel built from item 0, and a 20-entry data list wired to
                // AddPVIData and DelPVIData.
                PVIListPanel = item.CreateNextPanel("Токовые выходы");
                if (PVIListPanel != null)
                {
                    PVIListPanel.Position = SubMenuPositionEnum.Intersect;
                    PVIListPanel.Numerical = true;
                    PVIListPanel.CanAdded = false;
                    PVIListPanel.BeforeRedraw = BeforeRedrawPVIListPanel;

                    for (int i = 0; i < 60; i++)
                    {
                        item = PVIListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = ExecutePVI;
                    }

                    // PVIPropertiesPanel is created from placeholder 0 only, just as the relay
                    // properties panel is, and needs at least one placeholder to exist.
                    PVIPropertiesPanel = PVIListPanel.GetItem(0).CreateNextPanel("Токовый выход: ");
                    if (PVIPropertiesPanel != null)
                    {
                        PVIPropertiesPanel.Position = SubMenuPositionEnum.Paging;
                        PVIPropertiesPanel.BeforeRedraw = BeforeRedrawPVIPropertiesPanel;
                        PVIPropertiesPanel.EscProcedure = OnExitPVIPropertiesPanel;

                        item = PVIPropertiesPanel.AddItem("Данные для вычислений");
                        item.Type = ItemTypeEnum.Next;

                        SubMenuPanel SubSArc = item.CreateNextPanel("Исходные данные");
                        if (SubSArc != null)
                        {
                            SubSArc.Position = SubMenuPositionEnum.Paging;
                            SubSArc.Numerical = true;
                            SubSArc.ZeroBased = false;
                            SubSArc.PrefixNumerical = "D";

                            SubSArc.CanAddedFunc = AddPVIData;
                            SubSArc.CanAdded = true;

                            SubSArc.BeforeRedraw = BeforeRedrawPVIDataListPanel;

                            for (int i = 0; i < 20; i++)
                            {
                                item = SubSArc.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = DelPVIData;
                            }
                        }

                        item = PVIPropertiesPanel.AddItem("Расчёт : ");
                        item.ValueLength = 150;
                        item.ItemType = (byte)VirtKeyTypes.List;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = PVIPropertiesPanel.AddItem("Тип токового выхода : ");
                        item.ValueLength = 150;
                        // The output type is chosen through ExecuteListPar. The calculation row
                        // above uses ExecuteDevicePar with the List keyboard type, so the two
                        // list-like rows go through different handlers.
                        item.ExecuteItem = ExecuteListPar;

                        item = PVIPropertiesPanel.AddItem("Верх диап. преобразования : ");
                        item.ValueLength = 150;
                        // The upper and lower conversion limits share the Real range −9999.99 to
                        // 9999.99, and each is edited on its own through ExecuteDevicePar.
                        item.ItemType = (byte)VirtKeyTypes.Real;
                        item.MinVal = -9999.99;
                        item.MaxVal = 9999.99;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = PVIPropertiesPanel.AddItem("Низ диап. преобразования : ");
                        item.ValueLength = 150;
                        item.ItemType = (byte)VirtKeyTypes.Real;
                        item.MinVal = -9999.99;
                        item.MaxVal = 9999.99;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = PVIPropertiesPanel.AddItem("Текущее состояние");
                        // Live state row for the current output, updated automatically and without
                        // a handler, like the relay one.
                        item.AutoUpdate = true;
                        item.ValueLength = 100;
                    }
                }


                item = SArc.AddItem("Настройки регистратора");
                item.Type = ItemTypeEnum.Next;

                // SettingsPanel sets no Position here, unlike the relay and current-output panels,
                // so it keeps whatever the menu library gives by default.
                SettingsPanel = item.CreateNextPanel("Настройки регистратора");
                if (SettingsPanel != null)
                {
                    SettingsPanel.BeforeRedraw = BeforeRedrawSettingsPanel;
                    SettingsPanel.EscProcedure = OnExitSettingsPanel;

                    // SSet is a shorter alias for SettingsPanel; both refer to the same panel
                    // while the recorder settings are added.
                    SSet = SettingsPanel;

                    item = SSet.AddItem("Имя прибора: ");
                    item.ValueLength = 120;
                    // Device name is a String entry with a 0..0 range, edited through
                    // ExecuteDevicePar with width 120.
                    item.ItemType = (byte)VirtKeyTypes.String; ;
                    item.MinVal = 0;
                    item.MaxVal = 0;
                    item.ExecuteItem = ExecuteDevicePar;

                    // The type and serial-number rows are display only: Active is false and no
                    // ExecuteItem is set.
                    item = SSet.AddItem("Тип прибора:");
                    item.ValueLength = 90;
                    item.Active = false;

                    item = SSet.AddItem("Зав. номер:");
                    item.ValueLength = 90;
                    item.Active = false;

                    // Rows of underscores are inactive separators. The same pattern divides groups
                    // in every panel built here.
                    item = SSet.AddItem("_________________________________________");
                    item.Active = false;

                    item = SSet.AddItem("Сетевой адрес:");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ItemType = (byte)VirtKeyTypes.Integer;
                    // The network address is an Integer from 1 to 240. Its ItemObject carries a
                    // Set_Val_Handler bound to Device.Set_DevAddr; this is one of only two items
                    // in this method given such a delegate, the other being the screen-off wait
                    // time.
                    item.MinVal = 1;
                    item.MaxVal = 240;
                    item.ExecuteItem = ExecuteDevicePar;
                    item.ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_DevAddr);

                    item = SSet.AddItem("Скорость СОМ порта:  ");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    // The COM port speed is a list parameter. The item sets no choices or range of
                    // its own, so these come from whatever ExecuteListPar does with it.
                    item.ExecuteItem = ExecuteListPar;

                    item = SSet.AddItem("_________________________________________");
                    item.Active = false;

                    item = SSet.AddItem("Устройства ввода / вывода");
                    item.Type = ItemTypeEnum.Next;

                    // The device list is sized by Device.MaxPeriferalsCount and is the parent of
                    // PerifPropertiesPanel, which in turn holds ChanListPanel. This gives a
                    // three-level path: device list, then one device, then its channels.
                    PerifListPanel = item.CreateNextPanel("Устройства ввода / вывода");
                    if (PerifListPanel != null)
                    {
                        PerifListPanel.Position = SubMenuPositionEnum.Paging;
                        PerifListPanel.Numerical = true;
                        PerifListPanel.BeforeRedraw = BeforeRedrawPerifListPanel;

                        // At least one placeholder must exist for GetItem(0) below. A
                        // MaxPeriferalsCount of 0 would leave the list empty.
                        for (int i = 0; i < Device.MaxPeriferalsCount; i++)
                        {
                            item = PerifListPanel.AddItem("need");
                            item.Visible = false;
                            item.ExecuteItem = ExecutePerif;
                        }

                        // The device properties panel uses Intersect positioning, unlike the
                        // Paging used by most property panels.
                        PerifPropertiesPanel = PerifListPanel.GetItem(0).CreateNextPanel("Устройство: ");
                        if (PerifPropertiesPanel != null)
                        {
                            PerifPropertiesPanel.Position = SubMenuPositionEnum.Intersect;
                            PerifPropertiesPanel.BeforeRedraw = BeforeRedrawPerifPropertiesPanel;
                            PerifPropertiesPanel.EscProcedure = OnExitPerifPropertiesPanel;

                            item = PerifPropertiesPanel.AddItem("Имя : ");
                            item.ValueLength = 220;
                            item.ItemType = (byte)VirtKeyTypes.String; ;
                            item.MinVal = 0;
                            item.MaxVal = 0;
                            item.ExecuteItem = ExecuteDevicePar;

                            item = PerifPropertiesPanel.AddItem("Тип : ");
                            // The type and address rows get widths but no handler or Active
                            // setting, so, unlike the device name above, they open nothing when
                            // chosen.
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
                                ChanListPanel.BeforeRedraw = BeforeRedrawChanListPanel;

                                // Each device gets room for 20 channel rows, all calling
                                // ExecuteChannal.
                                for (int i = 0; i < 20; i++)
                                {
                                    item = ChanListPanel.AddItem("need");
                                    item.Visible = false;
                                    item.ExecuteItem = ExecuteChannal;
                                }

                                // CreateChanPanel runs only when ChanListPanel was created, and
                                // only after its placeholders exist.
                                CreateChanPanel();
                            }
                        }
                    }

                    // Added to SSet after the whole device sub-tree, so the refresh item follows
                    // the device-list item in the settings panel.
                    item = SSet.AddItem("Обновить список устройств ");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = ExecuteRefreshPerif;

                    item = SSet.AddItem("Параметры регистрации");
                    item.Type = ItemTypeEnum.Next;

                    // SHLoc first holds the registration-parameters panel; it is reused for the
                    // screen-off panel further down.
                    SHLoc = item.CreateNextPanel("Параметры регистрации");

                    if (SHLoc != null)
                    {
                        SHLoc.Position = SubMenuPositionEnum.Paging;
                        SHLoc.BeforeRedraw = BeforeRedrawRegistrPanel;

                        item = SHLoc.AddItem("_________Типовая регистрация__________");
                        item.Active = false;
                        // Group headings here get a fresh MenuStyleClass with only a bold 9-point
                        // font set and no CopyStyleFrom, whereas the pen, event, report and screen
                        // headings further down copy the base style first.
                        item.Style = new MenuStyleClass();
                        item.Style.ItemFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 9, System.Drawing.FontStyle.Bold);

                        item = SHLoc.AddItem("Постоянная:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteListPar;

                        item = SHLoc.AddItem("По времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteListPar;

                        // Start and stop times go through ExecuteTimePar rather than
                        // ExecuteListPar. The pre- and post-registration times below use it too.
                        item = SHLoc.AddItem("Запуск по времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteTimePar;

                        item = SHLoc.AddItem("Останов по времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteTimePar;

                        item = SHLoc.AddItem("При аварии:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteListPar;

                        item = SHLoc.AddItem("По кнопке:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteListPar;

                        item = SHLoc.AddItem("_________Ускоренная регистрация__________");
                        item.Active = false;
                        item.Style = new MenuStyleClass();
                        item.Style.ItemFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 9, System.Drawing.FontStyle.Bold);

                        // The accelerated group repeats the standard group's time-based trio with
                        // the same labels and handlers, so only their position in SHLoc tells the
                        // two apart here.
                        item = SHLoc.AddItem("По времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteListPar;

                        item = SHLoc.AddItem("Запуск по времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteTimePar;

                        item = SHLoc.AddItem("Останов по времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteTimePar;

                        item = SHLoc.AddItem("_________________________________________");

                        item.Active = false;
                        item = SHLoc.AddItem("При аварии:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteListPar;

                        // The alarm write mode and the two registration windows below sit after
                        // the separator and belong to the alarm part of the panel.
                        item = SHLoc.AddItem("Режим записи при аварии:  ");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteListPar;

                        item = SHLoc.AddItem("Время предрегистрации:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteTimePar;

                        item = SHLoc.AddItem("Время пострегистрации:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteTimePar;

                    }

                    item = SSet.AddItem("_________________________________________");
                    item.Active = false;

                    item = SSet.AddItem("Стартовый экран");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = ExecuteListPar;

                    item = SSet.AddItem("Период переключения экранов     ");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = ExecuteListPar;

                    item = SSet.AddItem("Выключение дисплея");
                    item.Type = ItemTypeEnum.Next;

                    // SHLoc is reassigned to the screen-off panel; the registration panel built
                    // above stays reachable through its parent item.
                    SHLoc = item.CreateNextPanel("Выключение экрана");
                    if (SHLoc != null)
                    {

                        SHLoc.Position = SubMenuPositionEnum.Paging;
                        SHLoc.BeforeRedraw = BeforeRedrawScrSavePanel;

                        item = SHLoc.AddItem("По сигналу:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteListPar;

                        item = SHLoc.AddItem("Сигнал:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        // The signal row uses AddScreenSygnalData instead of a list or value
                        // handler, in the same way the report's control-signal row uses
                        // AddSygnalData.
                        item.ExecuteItem = AddScreenSygnalData;

                        item = SHLoc.AddItem("_________________________________________");
                        item.Active = false;

                        item = SHLoc.AddItem("По времени:");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        item.ExecuteItem = ExecuteListPar;

                        item = SHLoc.AddItem("Интервал ожидания [мин].  ");
                        item.Type = ItemTypeEnum.Exec;
                        item.ValueLength = 120;
                        // The wait interval is an Integer from 1 to 60, in minutes according to
                        // its label, and carries a Set_Val_Handler bound to Device.Set_WaitTime.
                        item.ItemType = (byte)VirtKeyTypes.Integer;
                        item.MinVal = 1;
                        item.MaxVal = 60;
                        item.ExecuteItem = ExecuteDevicePar;
                        item.ItemObject = new VirtualKeyboardFullForm.Set_Val_Handler(Device.Set_WaitTime);

                    }

                    item = SSet.AddItem("Ввод времени и даты");
                    item.Type = ItemTypeEnum.Exec;
                    // Date and time entry has its own handler, ExecuteDateTimePar, and no
                    // ValueLength, unlike the neighbouring rows.
                    item.ExecuteItem = ExecuteDateTimePar;

                    item = SSet.AddItem("Переход на летнее/зимнее время");
                    item.Type = ItemTypeEnum.Exec;
                    item.ValueLength = 90;
                    item.ExecuteItem = ExecuteListPar;
                }
                #endregion

                #region меню пера

                // The pen heading gets its own style, copied from the base style and then given a
                // bold font, so only this row is bold; the list panel itself is assigned
                // menu.BaseNode.Style.
                item = SArc.AddItem("Перья(карандаши)");
                item.Style = new MenuStyleClass();
                item.Style.CopyStyleFrom(menu.BaseNode.Style);
                item.Style.ItemFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 9, System.Drawing.FontStyle.Bold);
                item.Type = ItemTypeEnum.Next;

                PenListPanel = item.CreateNextPanel("Перья(карандаши)");
                if (PenListPanel != null)
                {
                    PenListPanel.Style = menu.BaseNode.Style;
                    PenListPanel.Numerical = true;

                    // The pen list can be added to through AddPen and is sized by
                    // Device.MaxPenCount. Its properties panel is built by CreatePenPanel rather
                    // than inline, as it is for events and reports.
                    PenListPanel.CanAddedFunc = AddPen;
                    PenListPanel.CanAdded = true;
                    PenListPanel.BeforeRedraw = BeforeRedrawPenListPanel;

                    for (int i = 0; i < Device.MaxPenCount; i++)
                    {
                        item = PenListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = ExecutePen;
                    }

                    CreatePenPanel();
                } 
                #endregion

                #region меню события

                item = SArc.AddItem("События");
                item.Style = new MenuStyleClass();
                item.Style.CopyStyleFrom(menu.BaseNode.Style);
                item.Style.ItemFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 9, System.Drawing.FontStyle.Bold);
                item.Type = ItemTypeEnum.Next;

                EventListPanel = item.CreateNextPanel("События");
                if (EventListPanel != null)
                {
                    EventListPanel.Style = menu.BaseNode.Style;
                    EventListPanel.Numerical = true;

                    // The event list can be added to through AddEvent and is sized by
                    // Device.MaxEventCount; every placeholder calls ExecuteEvent.
                    EventListPanel.CanAddedFunc = AddEvent;
                    EventListPanel.CanAdded = true;
                    EventListPanel.BeforeRedraw = BeforeRedrawEventListPanel;

                    for (int i = 0; i < Device.MaxEventCount; i++)
                    {
                        item = EventListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = ExecuteEvent;
                    }

                    // The event properties panel is created from placeholder 0, so
                    // Device.MaxEventCount must be at least 1 for it to have a parent item.
                    EventPropertiesPanel = EventListPanel.GetItem(0).CreateNextPanel("Событие: ");
                    if (EventPropertiesPanel != null)
                    {
                        EventPropertiesPanel.BeforeRedraw = BeforeRedrawEventPropertiesPanel;
                        EventPropertiesPanel.EscProcedure = OnExitEventPropertiesPanel;

                        item = EventPropertiesPanel.AddItem("Имя события: ");
                        item.ValueLength = 90;
                        item.ItemType = (byte)VirtKeyTypes.String;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = EventPropertiesPanel.AddItem("Цвет: ");
                        item.ValueLength = 90;
                        // PenCrop is reused as the handle for every colour panel. Each gets one
                        // item per Constants_Enums.ColorList entry, with a label of four spaces
                        // and ValColor set to that colour, so entries differ only by colour and
                        // number. With a 16-entry list, k runs from 0 to 15 and makes 16 items.
                        PenCrop = item.CreateNextPanel("Цвет ");
                        if (PenCrop != null)
                        {
                            PenCrop.Position = SubMenuPositionEnum.Paging;
                            PenCrop.Numerical = true;

                            for (k = 0; k < Constants_Enums.ColorList.Length; k++)
                            {
                                item = PenCrop.AddItem("    ");
                                item.ValueLength = 50;
                                item.ValColor = Constants_Enums.ColorList[k];
                                // Every colour panel builds its items the same way but has its own
                                // handler: ExecuteEventColor here, then paper, grid, text,
                                // histogram background and cell background further down.
                                item.ExecuteItem = ExecuteEventColor;
                            }
                        }

                        item = EventPropertiesPanel.AddItem("Данные для вычислений");
                        item.Type = ItemTypeEnum.Next;

                        SubMenuPanel SSetCrop = item.CreateNextPanel("Исходные данные");
                        if (SSetCrop != null)
                        {
                            SSetCrop.Position = SubMenuPositionEnum.Paging;
                            SSetCrop.Numerical = true;
                            // Unlike the relay and current-output data lists, ZeroBased is not
                            // cleared here, so this list keeps the panel's default numbering with
                            // the "D" prefix.
                            SSetCrop.PrefixNumerical = "D";

                            SSetCrop.CanAddedFunc = AddEventData;
                            SSetCrop.CanAdded = true;

                            SSetCrop.BeforeRedraw = BeforeRedrawEventDataListPanel;

                            // Up to 70 data entries per event, each placeholder calling
                            // DelEventData.
                            for (int i = 0; i < 70; i++)
                            {
                                item = SSetCrop.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = DelEventData;
                            }
                        }

                        item = EventPropertiesPanel.AddItem("Расчёт: ");
                        item.ValueLength = 90;
                        item.ItemType = (byte)VirtKeyTypes.List;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = EventPropertiesPanel.AddItem("Текущее состояние : ");
                        // Live state row for the event, refreshed automatically and not bound to
                        // any handler.
                        item.AutoUpdate = true;
                        item.ValueLength = 90;

                        item = EventPropertiesPanel.AddItem("Удалить событие ");
                        // Deletion is an ordinary item at the end of the properties panel and
                        // calls DelEvnt.
                        item.ExecuteItem = DelEvnt;
                    }
                }
                #endregion

                #region меню отчёты

                item = SArc.AddItem("Отчёты");
                item.Style = new MenuStyleClass();
                item.Style.CopyStyleFrom(menu.BaseNode.Style);
                item.Style.ItemFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 9, System.Drawing.FontStyle.Bold);
                item.Type = ItemTypeEnum.Next;

                ReportListPanel = item.CreateNextPanel("Отчёты");
                if (ReportListPanel != null)
                {
                    ReportListPanel.Style = menu.BaseNode.Style;
                    ReportListPanel.Numerical = true;

                    // The report list can be added to through AddReport and is sized by
                    // Device.MaxReportCount.
                    ReportListPanel.CanAddedFunc = AddReport;
                    ReportListPanel.CanAdded = true;
                    ReportListPanel.BeforeRedraw = BeforeRedrawReportListPanel;

                    for (int i = 0; i < Device.MaxReportCount; i++)
                    {
                        item = ReportListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = ExecuteReport;
                    }

                    // The report properties panel is created from placeholder 0, so
                    // Device.MaxReportCount must be at least 1.
                    ReportPropertiesPanel = ReportListPanel.GetItem(0).CreateNextPanel("Отчёт: ");
                    if (ReportPropertiesPanel != null)
                    {
                        ReportPropertiesPanel.BeforeRedraw = BeforeRedrawReportPropertiesPanel;
                        ReportPropertiesPanel.EscProcedure = OnExitReportPropertiesPanel;

                        item = ReportPropertiesPanel.AddItem("Имя : ");
                        item.ValueLength = 90;
                        item.ItemType = (byte)VirtKeyTypes.String;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = ReportPropertiesPanel.AddItem("Тип отчёта : ");
                        item.ValueLength = 90;
                        item.ExecuteItem = ExecuteListPar;

                        item = ReportPropertiesPanel.AddItem("Данные для вычислений");
                        item.Type = ItemTypeEnum.Next;

                        SubMenuPanel SSetCrop = item.CreateNextPanel("Исходные данные");
                        if (SSetCrop != null)
                        {
                            SSetCrop.Position = SubMenuPositionEnum.Paging;
                            SSetCrop.Numerical = true;
                            SSetCrop.PrefixNumerical = "D";

                            SSetCrop.CanAddedFunc = AddReportData;
                            SSetCrop.CanAdded = true;

                            SSetCrop.BeforeRedraw = BeforeRedrawReportDataListPanel;

                            for (int i = 0; i < 70; i++)
                            {
                                item = SSetCrop.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = DelReportData;
                            }
                        }

                        item = ReportPropertiesPanel.AddItem("Расчёт : ");
                        item.ValueLength = 90;
                        item.ItemType = (byte)VirtKeyTypes.List;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = ReportPropertiesPanel.AddItem("Ед. измерения: ");
                        item.ValueLength = 90;
                        // Units entries use the Units keyboard type with a 0..0 range; the
                        // integrator's units row below is built the same way.
                        item.ItemType = (byte)VirtKeyTypes.Units;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = ExecuteDevicePar;

                        // The first read-only value row gets a new style, filled from the base
                        // style by CopyStyleFrom and then given a dark grey background and
                        // lawn-green value text. The two colours are set after the copy, so
                        // whatever the copy writes for them is then replaced.
                        item = ReportPropertiesPanel.AddItem("Текущее значение : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.AutoUpdate = true;
                        ReportStyle = item.Style = new MenuStyleClass();
                        item.Style.CopyStyleFrom(menu.BaseNode.Style);
                        ReportStyle.BackColor = System.Drawing.Color.DarkGray;
                        ReportStyle.ItemFontValColor = System.Drawing.Color.LawnGreen;

                        // The later value rows are given ReportStyle, so all seven display rows
                        // (current, start, end, average, maximum, minimum and integrator) use the
                        // style set up above.
                        item = ReportPropertiesPanel.AddItem("Начало отчёта : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.AutoUpdate = true;
                        item.Style = ReportStyle;

                        item = ReportPropertiesPanel.AddItem("Конец отчёта : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.AutoUpdate = true;
                        item.Style = ReportStyle;

                        item = ReportPropertiesPanel.AddItem("Среднее значение : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.Style = ReportStyle;
                        item.AutoUpdate = true;

                        item = ReportPropertiesPanel.AddItem("Макс. значение : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.Style = ReportStyle;
                        item.AutoUpdate = true;

                        item = ReportPropertiesPanel.AddItem("Мин. значение : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.Style = ReportStyle;
                        item.AutoUpdate = true;

                        item = ReportPropertiesPanel.AddItem("Значение интегратора : ");
                        item.ValueLength = 125;
                        item.Active = false;
                        item.Style = ReportStyle;
                        item.AutoUpdate = true;

                        item = ReportPropertiesPanel.AddItem("Период: ");
                        item.ValueLength = 90;
                        item.ExecuteItem = ExecuteListPar;

                        item = ReportPropertiesPanel.AddItem("Время синхронизации:  ");
                        item.ValueLength = 90;
                        // The sync time is an Integer from 0 to 23, the only Integer range in this
                        // method that starts at 0.
                        item.ItemType = (byte)VirtKeyTypes.Integer;
                        item.MinVal = 0;
                        item.MaxVal = 23;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = ReportPropertiesPanel.AddItem("Управляющий сигнал: ");
                        item.ValueLength = 150;
                        // The control-signal row is 150 wide and uses AddSygnalData rather than a
                        // list or value handler.
                        item.ExecuteItem = AddSygnalData;

                        item = ReportPropertiesPanel.AddItem("___________________________________________");
                        item.Active = false;

                        item = ReportPropertiesPanel.AddItem("Интегратор: ");
                        item.ValueLength = 90;
                        item.ExecuteItem = ExecuteListPar;


                        item = ReportPropertiesPanel.AddItem("Учёт обратного потока:  ");
                        item.ValueLength = 90;
                        item.ExecuteItem = ExecuteListPar;


                        item = ReportPropertiesPanel.AddItem("Масштаб по оси времени:  ");
                        item.ValueLength = 90;
                        item.ExecuteItem = ExecuteListPar;

                        item = ReportPropertiesPanel.AddItem("Ед. измерения интегратора:   ");
                        item.ValueLength = 90;
                        item.ItemType = (byte)VirtKeyTypes.Units;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = ReportPropertiesPanel.AddItem("___________________________________________");
                        item.Active = false;

                        item = ReportPropertiesPanel.AddItem("Состояние отчёта:  ");
                        item.ValueLength = 90;
                        // Report state is a list parameter placed after the last separator, just
                        // before the delete item.
                        item.ExecuteItem = ExecuteListPar;

                        item = ReportPropertiesPanel.AddItem("Удалить отчёт ");
                        // Deletion of the report is the last row of the panel and calls DelReport.
                        item.ExecuteItem = DelReport;
                    }
                }
                #endregion

                #region меню экран

                item = SArc.AddItem("Экранные формы");
                item.Style = new MenuStyleClass();
                item.Style.CopyStyleFrom(menu.BaseNode.Style);
                item.Style.ItemFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 9, System.Drawing.FontStyle.Bold);
                item.Type = ItemTypeEnum.Next;

                // The screen list can be added to through AddScreen, is sized by
                // Device.MaxScreenCount, and has its properties panel built from placeholder 0.
                ScreenListPanel = item.CreateNextPanel("Экраны");
                if (ScreenListPanel != null)
                {
                    ScreenListPanel.Style = menu.BaseNode.Style;
                    ScreenListPanel.Numerical = true;

                    ScreenListPanel.CanAddedFunc = AddScreen;
                    ScreenListPanel.CanAdded = true;
                    ScreenListPanel.BeforeRedraw = BeforeRedrawScreenListPanel;

                    for (int i = 0; i < Device.MaxScreenCount; i++)
                    {
                        item = ScreenListPanel.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = ExecuteScreen;
                    }

                    ScreenPropertiesPanel = ScreenListPanel.GetItem(0).CreateNextPanel("Отчёт: ");
                    if (ScreenPropertiesPanel != null)
                    {
                        ScreenPropertiesPanel.BeforeRedraw = BeforeRedrawScreenPropertiesPanel;
                        ScreenPropertiesPanel.EscProcedure = OnExitScreenPropertiesPanel;

                        item = ScreenPropertiesPanel.AddItem("Имя : ");
                        item.ValueLength = 90;
                        item.ItemType = (byte)VirtKeyTypes.String;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = ScreenPropertiesPanel.AddItem("Расположение : ");
                        item.ValueLength = 90;
                        item.ExecuteItem = ExecuteListPar;

                        item = ScreenPropertiesPanel.AddItem("__________________________________");
                        item.Active = false;

                        // Each screen has two data lists of 20 entries: analog through AddAnalData
                        // and DelAnalData, and discrete through AddDiskrData and DelDiskrData.
                        // Neither sets PrefixNumerical or ZeroBased.
                        item = ScreenPropertiesPanel.AddItem("Аналоговые данные");
                        item.Type = ItemTypeEnum.Next;

                        SubMenuPanel SSetCrop = item.CreateNextPanel("Исходные данные");
                        if (SSetCrop != null)
                        {
                            SSetCrop.Position = SubMenuPositionEnum.Paging;
                            SSetCrop.Numerical = true;

                            SSetCrop.CanAddedFunc = AddAnalData;
                            SSetCrop.CanAdded = true;

                            SSetCrop.BeforeRedraw = BeforeRedrawAnalDataListPanel;

                            for (int i = 0; i < 20; i++)
                            {
                                item = SSetCrop.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = DelAnalData;
                            }
                        }

                        item = ScreenPropertiesPanel.AddItem("Дискретные данные");
                        item.Type = ItemTypeEnum.Next;

                        SubMenuPanel SSetCrp2 = item.CreateNextPanel("Исходные данные");
                        if (SSetCrp2 != null)
                        {
                            SSetCrp2.Position = SubMenuPositionEnum.Paging;
                            SSetCrp2.Numerical = true;

                            SSetCrp2.CanAddedFunc = AddDiskrData;
                            SSetCrp2.CanAdded = true;

                            SSetCrp2.BeforeRedraw = BeforeRedrawDiskrDataListPanel;

                            for (int i = 0; i < 20; i++)
                            {
                                item = SSetCrp2.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = DelDiskrData;
                            }
                        }

                        item = ScreenPropertiesPanel.AddItem("__________________________________");
                        item.Active = false;

                        item = ScreenPropertiesPanel.AddItem("График : ");
                        item.Type = ItemTypeEnum.Next;
                        item.ValueLength = 90;
                        // The graph, histogram and table settings each get their own field,
                        // BeforeRedraw callback and exit handler, and all three are Paging panels
                        // under ScreenPropertiesPanel.
                        GraphikPropertiesPanel = item.CreateNextPanel("Свойства графика");
                        if (GraphikPropertiesPanel != null)
                        {
                            GraphikPropertiesPanel.Position = SubMenuPositionEnum.Paging;
                            GraphikPropertiesPanel.BeforeRedraw = BeforeRedrawGraphikPanel;
                            GraphikPropertiesPanel.EscProcedure = OnExitGraphikPanel;


                            item = GraphikPropertiesPanel.AddItem("Отображение ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = GraphikPropertiesPanel.AddItem("__________________________________");
                            item.Active = false;

                            item = GraphikPropertiesPanel.AddItem("Cкорость бумаги: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;



                            // The colour rows (paper, grid and text) set no ValueLength and no
                            // handler; the choice is made in their child colour panels.
                            item = GraphikPropertiesPanel.AddItem("Цвет бумаги: ");
                            PenCrop = item.CreateNextPanel("Цвет ");
                            if (PenCrop != null)
                            {
                                PenCrop.Position = SubMenuPositionEnum.Paging;
                                PenCrop.Numerical = true;

                                for (k = 0; k < Constants_Enums.ColorList.Length; k++)
                                {
                                    item = PenCrop.AddItem("    ");
                                    item.ValueLength = 50;
                                    item.ValColor = Constants_Enums.ColorList[k];
                                    item.ExecuteItem = ExecutePaperColor;
                                }
                            }

                            item = GraphikPropertiesPanel.AddItem("__________________________________");
                            item.Active = false;

                            item = GraphikPropertiesPanel.AddItem("Показывать сетку: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = GraphikPropertiesPanel.AddItem("Шаг сетки по времени, мм: ");
                            item.ValueLength = 90;
                            // The grid step is an Integer from 1 to 60, in millimetres according
                            // to its label; the number of scale divisions below runs from 1 to
                            // 100.
                            item.ItemType = (byte)VirtKeyTypes.Integer;
                            item.MinVal = 1;
                            item.MaxVal = 60;
                            item.ExecuteItem = ExecuteDevicePar;

                            item = GraphikPropertiesPanel.AddItem("Число делений шкалы: ");
                            item.ValueLength = 90;
                            item.ItemType = (byte)VirtKeyTypes.Integer;
                            item.MinVal = 1;
                            item.MaxVal = 100;
                            item.ExecuteItem = ExecuteDevicePar;

                            item = GraphikPropertiesPanel.AddItem("Цвет сетки: ");
                            PenCrop = item.CreateNextPanel("Цвет ");
                            if (PenCrop != null)
                            {
                                PenCrop.Position = SubMenuPositionEnum.Paging;
                                PenCrop.Numerical = true;

                                for (k = 0; k < Constants_Enums.ColorList.Length; k++)
                                {
                                    item = PenCrop.AddItem("    ");
                                    item.ValueLength = 50;
                                    item.ValColor = Constants_Enums.ColorList[k];
                                    item.ExecuteItem = ExecuteGridColor;
                                }
                            }

                            item = GraphikPropertiesPanel.AddItem("__________________________________");
                            item.Active = false;

                            item = GraphikPropertiesPanel.AddItem("Масштаб: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = GraphikPropertiesPanel.AddItem("Отображать уставки: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = GraphikPropertiesPanel.AddItem("Отображать перфорацию: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = GraphikPropertiesPanel.AddItem("Отображать карандаши: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = GraphikPropertiesPanel.AddItem("Отображать время: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = GraphikPropertiesPanel.AddItem("Отображать дату: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = GraphikPropertiesPanel.AddItem("Цвет надписей: ");
                            PenCrop = item.CreateNextPanel("Цвет ");
                            if (PenCrop != null)
                            {
                                PenCrop.Position = SubMenuPositionEnum.Paging;
                                PenCrop.Numerical = true;

                                for (k = 0; k < Constants_Enums.ColorList.Length; k++)
                                {
                                    item = PenCrop.AddItem("    ");
                                    item.ValueLength = 50;
                                    item.ValColor = Constants_Enums.ColorList[k];
                                    item.ExecuteItem = ExecuteGrFontColor;
                                }
                            }

                            item = GraphikPropertiesPanel.AddItem("Отображать дискр. сигналы: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                        }

                        item = ScreenPropertiesPanel.AddItem("Гистограмма : ");
                        item.Type = ItemTypeEnum.Next;
                        item.ValueLength = 90;
                        // The histogram panel reuses the same row kinds as the graph panel: a
                        // display switch, a background colour list, a division count from 1 to
                        // 100, a scale and a frame switch.
                        GistPropertiesPanel = item.CreateNextPanel("Свойства гистограммы");
                        if (GistPropertiesPanel != null)
                        {
                            GistPropertiesPanel.Position = SubMenuPositionEnum.Paging;
                            GistPropertiesPanel.BeforeRedraw = BeforeRedrawGistogrammPanel;
                            GistPropertiesPanel.EscProcedure = OnExitGistPanel;

                            item = GistPropertiesPanel.AddItem("Отображение ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = GistPropertiesPanel.AddItem("__________________________________");
                            item.Active = false;

                            item = GistPropertiesPanel.AddItem("Цвет фона: ");
                            PenCrop = item.CreateNextPanel("Цвет ");
                            if (PenCrop != null)
                            {
                                PenCrop.Position = SubMenuPositionEnum.Paging;
                                PenCrop.Numerical = true;

                                for (k = 0; k < Constants_Enums.ColorList.Length; k++)
                                {
                                    item = PenCrop.AddItem("    ");
                                    item.ValueLength = 50;
                                    item.ValColor = Constants_Enums.ColorList[k];
                                    item.ExecuteItem = ExecuteBackColor;
                                }
                            }

                            item = GistPropertiesPanel.AddItem("Число делений шкалы:    ");
                            item.ValueLength = 90;
                            item.ItemType = (byte)VirtKeyTypes.Integer;
                            item.MinVal = 1;
                            item.MaxVal = 100;
                            item.ExecuteItem = ExecuteDevicePar;


                            item = GistPropertiesPanel.AddItem("__________________________________");
                            item.Active = false;

                            item = GistPropertiesPanel.AddItem("Масштаб: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = GistPropertiesPanel.AddItem("Отображать рамки: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;
                        }

                        item = ScreenPropertiesPanel.AddItem("Таблица : ");
                        item.Type = ItemTypeEnum.Next;
                        item.ValueLength = 90;
                        // The table panel holds a display switch, a cell background colour list
                        // and two list switches for scale limits and signal play.
                        TablePropertiesPanel = item.CreateNextPanel("Свойства таблицы");
                        if (TablePropertiesPanel != null)
                        {
                            TablePropertiesPanel.Position = SubMenuPositionEnum.Paging;
                            TablePropertiesPanel.BeforeRedraw = BeforeRedrawTablePanel;
                            TablePropertiesPanel.EscProcedure = OnExitTablePanel;

                            item = TablePropertiesPanel.AddItem("Отображение ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = TablePropertiesPanel.AddItem("__________________________________");
                            item.Active = false;



                            item = TablePropertiesPanel.AddItem("Цвет фона ячеек: ");
                            PenCrop = item.CreateNextPanel("Цвет ");
                            if (PenCrop != null)
                            {
                                PenCrop.Position = SubMenuPositionEnum.Paging;
                                PenCrop.Numerical = true;
                                // This colour panel is the only one that also sets ZeroBased to
                                // false; the other colour panels keep the default numbering.
                                PenCrop.ZeroBased = false;

                                for (k = 0; k < Constants_Enums.ColorList.Length; k++)
                                {
                                    item = PenCrop.AddItem("    ");
                                    item.ValueLength = 50;
                                    item.ValColor = Constants_Enums.ColorList[k];
                                    item.ExecuteItem = ExecuteBackTColor;
                                }
                            }

                            item = TablePropertiesPanel.AddItem("Отображать пределы шкалы:    ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;

                            item = TablePropertiesPanel.AddItem("Отображать люфт сигнала: ");
                            item.ValueLength = 90;
                            item.ExecuteItem = ExecuteListPar;
                        }

                        item = ScreenPropertiesPanel.AddItem("Удалить экран ");
                        // Deleting the screen is the last row of the screen properties panel and
                        // calls DelScreen.
                        item.ExecuteItem = DelScreen;
                    }
                }
                #endregion

                    #region меню пользователя

                item = SArc.AddItem("Пользователи и пароли");
                item.Type = ItemTypeEnum.Next;

                // The user list is Intersect positioned, can be added to through AddUser, and is
                // sized by Device.MaxUsersCount, which is a different constant from the
                // AccessC.MaxUserCount used for AccessPanel.
                UserListPanel = item.CreateNextPanel("Пользователи и пароли");
                if (UserListPanel != null)
                {
                    UserListPanel.Position = SubMenuPositionEnum.Intersect;
                    UserListPanel.Numerical = true;

                    UserListPanel.CanAddedFunc = AddUser;
                    UserListPanel.CanAdded = true;
                    UserListPanel.BeforeRedraw = BeforeRedrawUserListPanel;

                    for (int i = 0; i < Device.MaxUsersCount; i++)
                    {
                        item = UserListPanel.AddItem("need");
                        item.Visible = false;
                        item.ValueLength = 90;
                        item.ExecuteItem = ExecuteUser;
                    }

                    // The user properties panel is created from placeholder 0, so
                    // Device.MaxUsersCount must be at least 1.
                    UserPropertiesPanel = UserListPanel.GetItem(0).CreateNextPanel("Пользователь: ");
                    if (UserPropertiesPanel != null)
                    {
                        UserPropertiesPanel.BeforeRedraw = BeforeRedrawUserPropertiesPanel;
                        UserPropertiesPanel.EscProcedure = OnExitUserPropertiesPanel;

                        item = UserPropertiesPanel.AddItem("Имя : ");
                        item.ValueLength = 90;
                        item.ItemType = (byte)VirtKeyTypes.String;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = UserPropertiesPanel.AddItem("Пароль : ");
                        item.ValueLength = 90;
                        // The password row uses the PAssword keyboard type with a 0..0 range and
                        // is edited through ExecuteDevicePar like the name.
                        item.ItemType = (byte)VirtKeyTypes.PAssword;
                        item.MinVal = 0;
                        item.MaxVal = 0;
                        item.ExecuteItem = ExecuteDevicePar;

                        item = UserPropertiesPanel.AddItem("Список доступа");
                        item.Type = ItemTypeEnum.Next;
                        // The access-list item is Type Next and also calls ExecuteListPar, so it
                        // has a handler as well as its child panel.
                        item.ExecuteItem = ExecuteListPar;
                        UsersCrop = item.CreateNextPanel("Список доступа");
                        if (UsersCrop != null)
                        {
                            UsersCrop.Position = SubMenuPositionEnum.Paging;
                            // The access list is numbered from 1 with an empty prefix. CanAdded is
                            // true, but no CanAddedFunc is set on this panel, unlike every other
                            // addable list here.
                            UsersCrop.Numerical = true;
                            UsersCrop.ZeroBased = false;
                            UsersCrop.PrefixNumerical = "";
                            UsersCrop.CanAdded = true;
                            UsersCrop.BeforeRedraw = BeforeRedrawUserAccessListPanel;

                            // One hidden placeholder per Constants_Enums.AccessArray entry, each
                            // calling DelUserAccessRecord.
                            for (int i = 0; i < Constants_Enums.AccessArray.Length; i++)
                            {
                                item = UsersCrop.AddItem("need");
                                item.Visible = false;
                                item.ExecuteItem = DelUserAccessRecord;
                            }

                            // The access-item chooser is created from the last placeholder, found
                            // as ItemsCount − 1. With 5 AccessArray entries, that is placeholder
                            // 4, provided ItemsCount counts only the placeholders just added.
                            BorderCrop = UsersCrop.GetItem(UsersCrop.ItemsCount - 1).CreateNextPanel("Выбор пункта доступа ");
                            if (BorderCrop != null)
                            {
                                BorderCrop.Position = SubMenuPositionEnum.Paging;
                                BorderCrop.Numerical = false;
                                BorderCrop.ZeroBased = false;
                                BorderCrop.PrefixNumerical = "";
                                BorderCrop.CanAdded = false;

                                for (int i = 0; i < Constants_Enums.AccessArray.Length; i++)
                                {
                                    // The chooser's labels come straight from AccessArray and are
                                    // shown at once, unlike the hidden placeholders in UsersCrop;
                                    // every one calls AddUserAccessRecord.
                                    item = BorderCrop.AddItem(Constants_Enums.AccessArray[i]);
                                    item.Visible = true;
                                    item.ExecuteItem = AddUserAccessRecord;
                                }
                            }
                        }

                        item = UserPropertiesPanel.AddItem("Удалить учётную запись ");
                        // Deleting the account is the last row of the user properties panel and
                        // calls DelUser.
                        item.ExecuteItem = DelUser;
                    }
                }
                #endregion

                item = SArc.AddItem("_____________________________");
                item.Active = false;

                // Configuration management follows the section panels in this order: new, load,
                // save as, delete, then USB load and USB save.
                item = SArc.AddItem("Создать новую конфигурацию");
                item.Type = ItemTypeEnum.Exec;
                item.ExecuteItem = ExecuteNew;

                item = SArc.AddItem("Загрузить конфигурацию");
                item.Type = ItemTypeEnum.Exec;
                item.ExecuteItem = ExecuteKonfLoad;

                // The load and delete items each get a 100-placeholder list with
                // BeforeRedrawKonfLoadPanel, and both parent items use ExecuteKonfLoad. The lists
                // differ only in the placeholder handler: ExecuteLoad for loading and
                // ExecuteKonfDel for deleting.
                KonfLoadingCrop = item.CreateNextPanel("Конфигурации");
                if (KonfLoadingCrop != null)
                {
                    KonfLoadingCrop.Position = SubMenuPositionEnum.Paging;
                    KonfLoadingCrop.BeforeRedraw = BeforeRedrawKonfLoadPanel;

                    for (int i = 0; i < 100; i++)
                    {
                        item = KonfLoadingCrop.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = ExecuteLoad;
                    }
                }


                item = SArc.AddItem("Сохранить конфигурацию как...");
                item.Type = ItemTypeEnum.Exec;
                item.ExecuteItem = ExecuteSave;

                item = SArc.AddItem("Удалить конфигурацию");
                item.Type = ItemTypeEnum.Exec;
                item.ExecuteItem = ExecuteKonfLoad;

                // KonfLoadingCrop is reassigned to the delete list, so the load list above stays
                // reachable only through its parent item.
                KonfLoadingCrop = item.CreateNextPanel("Удалить: ");
                if (KonfLoadingCrop != null)
                {
                    KonfLoadingCrop.Position = SubMenuPositionEnum.Paging;
                    KonfLoadingCrop.BeforeRedraw = BeforeRedrawKonfLoadPanel;

                    for (int i = 0; i < 100; i++)
                    {
                        item = KonfLoadingCrop.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = ExecuteKonfDel;
                    }
                }

                item = SArc.AddItem("_____________________________");
                item.Active = false;

                item = SArc.AddItem("Загрузить настройки с USB-flash");
                item.Type = ItemTypeEnum.Exec;
                item.ExecuteItem = ExecuteUSBKonfLoad;

                // The USB load list has its own 100 placeholders, redraw callback and handler,
                // ExecuteUSBLoad.
                USBKonfLoadingCrop = item.CreateNextPanel("Конфигурации");
                if (USBKonfLoadingCrop != null)
                {
                    USBKonfLoadingCrop.Position = SubMenuPositionEnum.Paging;
                    USBKonfLoadingCrop.BeforeRedraw = BeforeRedrawUSBKonfLoadPanel;

                    for (int i = 0; i < 100; i++)
                    {
                        item = USBKonfLoadingCrop.AddItem("need");
                        item.Visible = false;
                        item.ExecuteItem = ExecuteUSBLoad;
                    }
                }

                item = SArc.AddItem("Сохранить настройки на USB-flash");
                item.Type = ItemTypeEnum.Exec;
                // Saving to USB is a plain Exec item with no child panel and is the last item in
                // the settings panel.
                item.ExecuteItem = ExecuteUSBSave;
            }

            item = menu.BaseNode.AddItem("Журналы");
            item.Type = ItemTypeEnum.Next;
            // SArc is reassigned again, now to the journals panel, which gets an Esc callback,
            // OnCloseLogMenu, and three items with their own handlers.
            SArc = item.CreateNextPanel("Журналы");

            if (SArc != null)
            {
                SArc.Position = SubMenuPositionEnum.Paging;
                SArc.EscProcedure = OnCloseLogMenu;
                item = SArc.AddItem("Журнал ошибок");
                item.ExecuteItem = ExecuteErrLog;

                item = SArc.AddItem("Журнал событий");
                item.ExecuteItem = ExecuteEvntLog;

                item = SArc.AddItem("Скрытые настройки");
                item.ExecuteItem = ExecuteVIPLogs;
            }

            item = menu.BaseNode.AddItem("Тесты");
            item.Type = ItemTypeEnum.Next;
            // Like the viewing entry, the tests entry is Type Next and also has a handler,
            // ExecuteTests.
            item.ExecuteItem = ExecuteTests;
            SArc = item.CreateNextPanel("Тесты");
            if (SArc != null)
            {
                SArc.Position = SubMenuPositionEnum.Paging;

                item = SArc.AddItem("Эмуляция каналов");
                item.ValueLength = 80;
                item.Type = ItemTypeEnum.Exec;
                // Channel emulation is the only test item given Type Exec and a ValueLength; the
                // others set only their handler.
                item.ExecuteItem = ExecuteChEmul;

                item = SArc.AddItem("Тест уставок и реле");
                item.ExecuteItem = ExecuteRelUstTest;

                item = SArc.AddItem("Тест устройств ввода-вывода");
                item.ExecuteItem = ExecuteIOTest;

                item = SArc.AddItem("Тест встроенной клавиатуры");
                // KeyboardTest and DVVTest are added to the form while the menu is built, and only
                // when the tests panel exists, because the calls sit inside its null guard.
                MForm.Controls.Add(KeyboardTest);
                item.ExecuteItem = ExecuteKeybTest;

                item = SArc.AddItem("Тест устройств дискретного ввода-вывода");
                MForm.Controls.Add(DVVTest);
                item.ExecuteItem = ExecuteDIOTest;

                item = SArc.AddItem("Тест USB");
                item.ExecuteItem = ExecuteUSBTest;
            }
            // The last top-level entry is Exec only, with no child panel, and calls
            // ExecuteProgramming directly.
            item = menu.BaseNode.AddItem("Обновление ПО");
            item.Type = ItemTypeEnum.Exec;
            item.ExecuteItem = ExecuteProgramming;

        }

    }

}
