/*
 * Builds the service menu pages for peripheral devices and their channels, and runs the channel
 * calibration commands. The BeforeRedraw handlers rebuild a panel's items from the device
 * collections each time it is drawn, locking each collection's SyncRoot while reading it.
 * ExecuteChannal binds the selected channel's getter and setter delegates to fixed item slots of
 * ChanPropertiesPanel, and the exit handlers save the settings when a panel reports Changed. The
 * Auto routines write a start value to an ADC parameter, poll its status once a second up to ten
 * times, and store the value they read back on the channel. Most handlers find their channel
 * through ChanListPanel.SelectedItem, so it must be set first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MenuVALMETRA;
using SELVETIX.Variables;
using Channal_class = SELVETIX.Variables.PeriferalsClass.Channal_class;

namespace RMTMenu
{
    public partial class RMT_Menu
    {
        #region  ---------------------ЗАПОЛНЕНИЕ СПИСКА ХАРАКТЕРИСТИК---------------------
        /// <summary>
        /// Lists the records in the selected channel's Data collection: one visible item per entry,
        /// named after it and carrying it in ItemObject. Any exception, such as no channel being
        /// selected, is swallowed, and the panel is left with whatever items were already reset.
        /// </summary>
        private void BeforeRedrawPVIDataListPanel(MenuVALMETRA.SubMenuPanel panel)
        {

            try
            {
                Channal_class Ch = (Channal_class)PVIListPanel.SelectedItem.ItemObject;
                int i;
                // The loop stops one short of ItemsCount, so the last item is never hidden or
                // cleared; with 10 items, indices 0 to 8 are reset and item 9 is left alone.
                for (i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuVALMETRA.MenuItemClass item;
                int n;
                // Holding the collection's SyncRoot keeps other code that locks the same root from
                // changing Data during the foreach.
                lock (Ch.Data.SyncRoot)
                {
                    n = 0;
                    foreach (DPenClass D in Ch.Data)
                    {
                        item = panel.GetItem(n);
                        // GetItem returns null once the panel has no more slots, so any entries
                        // beyond the slot count are not shown.
                        if (item == null) break;
                        item.Name = D.Name;                        
                        item.ItemObject = D;
                        if (D != null) item.Visible = true;                        
                        n++;
                    }
                }
            }
            catch { }
            return;
        }
        #endregion

        #region ---------------------ОТРИСОВКА ГРАДУИРОВКИ КАНАЛА--------------------
        /// <summary>
        /// Binds this panel to the channel selected in ChanListPanel and sets up items 6 to 26, the
        /// calibration part. These are all hidden when the channel Type is not 0 or its peripheral
        /// is an external device. Otherwise they are shown, and items 8 to 22 are made active or
        /// inactive from the ChanDatConn row for the channel's typedat.
        /// </summary>
        private void BeforeRedrawChanPropertiesPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // Together with FirstStepIndex this covers items 8 through 22, one per column of a
            // ChanDatConn row.
            const int MaxStepCount = 15;
            const int FirstStepIndex = 8;
            panel.ParentItem = ChanListPanel.SelectedItem;
            panel.Name = "Канал: " + panel.ParentItem.Name;
            byte ctype = (panel.ParentItem.ItemObject as Channal_class).Type;
            bool ExternalDevice = (panel.ParentItem.ItemObject as Channal_class).ParentPeriferal.ExternalDevice;
            // Returns early, so for these channels the Active flags from any earlier draw stay as
            // they were.
            if ((ctype!=0)||(ExternalDevice))            
            {
                for (int i = 6; i < 27; i++)
                {
                    panel.GetItem(i).Visible = false;

                }
                return;
            }
            Channal_class C = panel.ParentItem.ItemObject as Channal_class;
            for (int i = 6; i < 27; i++)
            {
                panel.GetItem(i).Visible = true;

            }
            for (int i = FirstStepIndex; i < FirstStepIndex+MaxStepCount; i++)
            {
                // Column index is the item index minus 8; for example, with typedat 2, item 10
                // reads ChanDatConn[2, 2] and is active only if that entry equals 1.
                if (Constants_Enums.ChanDatConn[C.typedat, i - FirstStepIndex] == 1)
                {
                    panel.GetItem(i).Active = true;
                }
                else
                {
                    panel.GetItem(i).Active = false;
                }
            }
            // Runs after the table loop, so for item 11 (the Rprov value that ExecuteChannal
            // binds) the Sxema value decides activity, whatever the table says.
            panel.GetItem(11).Active = (C.Sxema == 0) ? true : false;
        }

        /// <summary>
        /// Saves the channel only if the panel reports a change. On failure it shows a warning,
        /// then repaints the parent panel inside the message box's rectangle so the area under the
        /// dialog is drawn again.
        /// </summary>
        private void OnExitChanPropertiesPanel()
        {
            if(ChanPropertiesPanel.Changed)
            {
                Channal_class C = ChanPropertiesPanel.ParentItem.ItemObject as Channal_class;
                if (!C.SaveSettings())
                {
                 this.Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
                 ChanPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
                }
            }
        }
        /// <summary>
        /// Name setter handed to the virtual keyboard for item 0. It rejects a name already used by
        /// another channel of the same peripheral. The reference check Ch != ChH lets a channel
        /// keep its own name. Nothing is changed when a duplicate is found.
        /// </summary>
        private void SetChName(string Name)
        {
            MenuItemClass item;
            Channal_class ChH;
            string NewName;
            item = ChanPropertiesPanel.SelectedItem;
            ChH = item.ParentPanel.ParentItem.ItemObject as Channal_class;
            foreach (Channal_class Ch in ChH.ParentPeriferal.Channal)
                {
                if ((Ch != ChH) && (Ch.Name == Name))
                    {
                    this.Message.ShowDialog(Constants_Enums.UnicNameText, Constants_Enums.WarningCaption, 1);
                    ChanPropertiesPanel.RedrawIfIntersect(new Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
                    return ;
                    }
                }
            // NewName takes DBName before Set_Name runs, so the database update for Type 2
            // channels receives the name the record had before the rename.
            NewName = ChH.DBName;
            ChH.Set_Name(Name);
            if (ChH.Type == 2)
            Device.DataBase.Update(ChH, NewName);
        }
        #endregion

        /// <summary>
        /// Wires each slot of ChanPropertiesPanel to the chosen channel instance. GetValStr gives
        /// the displayed text. ItemObject holds either a keyboard setter for typed input or a list
        /// setter, and list setters are paired with ItemObjectCollection as the set of choices.
        /// Items 1, 2, 4, 5 and 16 get no setter and are read-only, and slots 3, 6, 20 and 23 are
        /// not bound here. Always returns true.
        /// </summary>
        private bool ExecuteChannal(MenuItemClass item)
        {
            ChanPropertiesPanel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_Name);
            // Item 0 uses SetChName rather than a channel setter so the uniqueness check runs
            // before any rename.
            ChanPropertiesPanel.GetItem(0).ItemObject =
    new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(SetChName);

            ChanPropertiesPanel.GetItem(1).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_Number);
            ChanPropertiesPanel.GetItem(2).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_sType);
            ChanPropertiesPanel.GetItem(4).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Val);
            ChanPropertiesPanel.GetItem(5).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SLineState);
            ChanPropertiesPanel.GetItem(7).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_Stypedat);
            ChanPropertiesPanel.GetItem(7).ItemObject = 
            new Menu_SetListVal_Handler((item.ItemObject as Channal_class).Set_typedat);
            ChanPropertiesPanel.GetItem(7).ItemObjectCollection = Constants_Enums.ChanDatType;
            ChanPropertiesPanel.GetItem(8).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SSxema);
            ChanPropertiesPanel.GetItem(8).ItemObject =
            new Menu_SetListVal_Handler((item.ItemObject as Channal_class).Set_Sxema);
            ChanPropertiesPanel.GetItem(8).ItemObjectCollection = Constants_Enums.ChanSxema;
            ChanPropertiesPanel.GetItem(9).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SUsr);
            ChanPropertiesPanel.GetItem(9).ItemObject =
    new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Channal_class).Set_Usr);
            ChanPropertiesPanel.GetItem(10).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SR0);
            ChanPropertiesPanel.GetItem(10).ItemObject =
    new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Channal_class).Set_R0);
            ChanPropertiesPanel.GetItem(11).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SRprov);
            ChanPropertiesPanel.GetItem(11).ItemObject =
    new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Channal_class).Set_Rprov);
            ChanPropertiesPanel.GetItem(12).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SDiapMax);
            ChanPropertiesPanel.GetItem(12).ItemObject =
    new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Channal_class).Set_DiapMax);
            ChanPropertiesPanel.GetItem(13).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SDiapMin);
            ChanPropertiesPanel.GetItem(13).ItemObject =
    new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Channal_class).Set_DiapMin);
            ChanPropertiesPanel.GetItem(14).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SCutHi);
            ChanPropertiesPanel.GetItem(14).ItemObject =
    new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Channal_class).Set_CutHi);
            ChanPropertiesPanel.GetItem(15).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SCutLo);
            ChanPropertiesPanel.GetItem(15).ItemObject =
    new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Channal_class).Set_CutLow);

            ChanPropertiesPanel.GetItem(16).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_Stypecomp);
            ChanPropertiesPanel.GetItem(17).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SPcomp0);
            ChanPropertiesPanel.GetItem(17).ItemObject =
   new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Channal_class).Set_Pcomp0);

            ChanPropertiesPanel.GetItem(18).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SKvKor);
            ChanPropertiesPanel.GetItem(18).ItemObject =
   new Menu_SetListVal_Handler((item.ItemObject as Channal_class).Set_KvKor);
            ChanPropertiesPanel.GetItem(18).ItemObjectCollection = Constants_Enums.YesNo;

            ChanPropertiesPanel.GetItem(19).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SLinKvKor);
            ChanPropertiesPanel.GetItem(19).ItemObject =
   new Menu_SetListVal_Handler((item.ItemObject as Channal_class).Set_LinKvKor);
            ChanPropertiesPanel.GetItem(19).ItemObjectCollection = Constants_Enums.LnKvKor;

            ChanPropertiesPanel.GetItem(21).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SCorr0);
            ChanPropertiesPanel.GetItem(21).ItemObject =
   new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Channal_class).Set_Corr0);

            ChanPropertiesPanel.GetItem(22).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SCorrDiap);
            ChanPropertiesPanel.GetItem(22).ItemObject =
   new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ItemObject as Channal_class).Set_CorrDiap);
            ChanPropertiesPanel.GetItem(24).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as Channal_class).Get_SCorrEnable);
            ChanPropertiesPanel.GetItem(24).ItemObject =
   new Menu_SetListVal_Handler((item.ItemObject as Channal_class).Set_CorrEnable);
            ChanPropertiesPanel.GetItem(24).ItemObjectCollection = Constants_Enums.YesNo;


            return true;
        }
        /// <summary>
        /// Binds the first item of the next panel to the Rprov value of the channel owning the
        /// calling panel. That channel is the ParentItem that BeforeRedrawChanPropertiesPanel
        /// assigned.
        /// </summary>
        private bool ExecuteRprovPanel(MenuItemClass item)
        {
            item.NextPanel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler((item.ParentPanel.ParentItem.ItemObject as Channal_class).Get_SRprov);
            item.NextPanel.GetItem(0).ItemObject =
    new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ParentPanel.ParentItem.ItemObject as Channal_class).Set_Rprov);
            return true;

        }

        /// <summary>
        /// Same pattern as ExecuteRprovPanel, for the Pcomp0 value.
        /// </summary>
        private bool ExecutePcomp0Panel(MenuItemClass item)
        {
            item.NextPanel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler((item.ParentPanel.ParentItem.ItemObject as Channal_class).Get_SPcomp0);
            item.NextPanel.GetItem(0).ItemObject = 
             new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ParentPanel.ParentItem.ItemObject as Channal_class).Set_Pcomp0);
            return true;

        }
        /// <summary>
        /// Automatic Rprov measurement after a Yes/No confirmation. It writes 1 to ADC parameter
        /// 010A of the selected channel and polls that parameter's status. The value read from 011F
        /// is stored through Set_Rprov.
        /// </summary>
        private unsafe bool ExecuteAutoRprov(MenuItemClass item)
        {
            if (this.Message.ShowDialog(Constants_Enums.AutoRprovText, Constants_Enums.AutoRprovCaption, 0) == System.Windows.Forms.DialogResult.Yes)
            {

                Channal_class C = (Channal_class)ChanListPanel.SelectedItem.ItemObject;
                // Passed by address to SetParamToADC, which is why the method is unsafe; the 1 is
                // the single byte length.
                byte cbb = 1;
                // The channel field is the number with a leading "0", so channel 3 gives "03".
                if (C.ParentPeriferal.SetParamToADC("0" + C.Number.ToString(), "010A", &cbb, 1))
                {
                    SELVETIX.MainForm.MForm.InfoBox.Show(Constants_Enums.WarningCaption, Constants_Enums.AutoRprovInfoText + "0");
                    SELVETIX.MainForm.MForm.InfoBox.Refresh();
                    byte ReadStatus = 0;
                    byte Counter = 0;
                    double r = 0;
                    // Ten polls one second apart. Status 255 means failure and stops the loop, and
                    // status 0 means the result is ready. Any other status, or a failed read,
                    // waits for the next pass.
                    for (int i = 0; i < 10; i++)
                    {
                        System.Threading.Thread.Sleep(1000);
                        // Request text is colon, address, command 37, channel and parameter;
                        // address 5, channel 3 gives ":5;37;03010A;".
                        if(SELVETIX.Threads.General_thread.ReadParameters(":" + C.ParentPeriferal.Address.ToString() + ";37;0" + C.Number.ToString() + "010A;",ref ReadStatus, ref r))
                        {
                        if (ReadStatus == 255)
                        {
                            SELVETIX.MainForm.MForm.InfoBox.SetText(Constants_Enums.WarningCaption, Constants_Enums.AutoRprovInfoText + "--X--");
                            SELVETIX.MainForm.MForm.InfoBox.Refresh();
                            this.Message.ShowDialog(Constants_Enums.AutoRprovErrText, Constants_Enums.WarningCaption, 1);
                            break;
                        }
                        if (ReadStatus == 0)
                        {
                            if (SELVETIX.Threads.General_thread.ReadParameters(":" + C.ParentPeriferal.Address.ToString() + ";37;0" + C.Number.ToString() + "011F;", ref ReadStatus, ref r))
                            {
                                SELVETIX.MainForm.MForm.InfoBox.SetText(Constants_Enums.WarningCaption, Constants_Enums.AutoRprovInfoText + r.ToString());
                                SELVETIX.MainForm.MForm.InfoBox.Refresh();
                                C.Set_Rprov(r.ToString());
                                this.Message.ShowDialog(Constants_Enums.AutoRprovOkText + r.ToString(), Constants_Enums.WarningCaption, 1);
                                break;
                            }
                        }
                        }
                       // Reached only on passes that did not break, so Counter counts unanswered
                       // polls; success on the fourth poll leaves it at 3.
                       Counter++;
                        SELVETIX.MainForm.MForm.InfoBox.SetText(Constants_Enums.WarningCaption, Constants_Enums.AutoRprovInfoText + Counter.ToString());                       
                        SELVETIX.MainForm.MForm.InfoBox.Refresh();
                    }
                    // Counter reaches 10 only when all ten polls ran without a result. A 255 break
                    // leaves it lower, so its error dialog is not repeated here.
                    if (Counter > 9)
                    {
                        this.Message.ShowDialog(Constants_Enums.AutoRprovErrText, Constants_Enums.WarningCaption, 1);
                    }
                    SELVETIX.MainForm.MForm.InfoBox.Hide();
                    // Lets queued window messages be processed after the info box is hidden,
                    // before the parent panel is hidden.
                    System.Windows.Forms.Application.DoEvents();
                    item.ParentPanel.Hide();
                }
                else
                {
                    this.Message.ShowDialog(Constants_Enums.AutoRprovErrText, Constants_Enums.WarningCaption, 1);
                }
            }
   
                // Runs whether or not the user confirmed, repainting two levels up over the
                // message box area.
                item.ParentPanel.ParentItem.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
            return true;
            
        }
        /// <summary>
        /// Same sequence as ExecuteAutoRprov for Pcomp0. It starts with parameter 010B and reads
        /// the result from 0120, and it assigns C.Pcomp0 directly instead of going through
        /// Set_Pcomp0. The progress text reuses AutoRprovInfoText.
        /// </summary>
        private unsafe bool ExecuteAutoPcomp0(MenuItemClass item)
        {
            if (this.Message.ShowDialog(Constants_Enums.AutoPcomp0Text, Constants_Enums.AutoPcomp0Caption, 0) == System.Windows.Forms.DialogResult.Yes)
            {
                Channal_class C = (Channal_class)ChanListPanel.SelectedItem.ItemObject;
                byte cbb = 1;
                if (C.ParentPeriferal.SetParamToADC("0" + C.Number.ToString(), "010B", &cbb, 1))
                {
                    SELVETIX.MainForm.MForm.InfoBox.Show(Constants_Enums.WarningCaption, Constants_Enums.AutoRprovInfoText + "0");
                    SELVETIX.MainForm.MForm.InfoBox.Refresh();
                    byte ReadStatus = 0;
                    byte Counter = 0;
                    double r = 0;
                    for (int i = 0; i < 10; i++)
                    {
                        System.Threading.Thread.Sleep(1000);
                        if (SELVETIX.Threads.General_thread.ReadParameters(":" + C.ParentPeriferal.Address.ToString() + ";37;0" + C.Number.ToString() + "010B;", ref ReadStatus, ref r))
                        {
                            if (ReadStatus == 255)
                            {
                                SELVETIX.MainForm.MForm.InfoBox.SetText(Constants_Enums.WarningCaption, Constants_Enums.AutoRprovInfoText + "--X--");
                                SELVETIX.MainForm.MForm.InfoBox.Refresh();
                                this.Message.ShowDialog(Constants_Enums.PCompCalErrText, Constants_Enums.WarningCaption, 1);
                                break;
                            }
                            if (ReadStatus == 0)
                            {
                                if (SELVETIX.Threads.General_thread.ReadParameters(":" + C.ParentPeriferal.Address.ToString() + ";37;0" + C.Number.ToString() + "0120;", ref ReadStatus, ref r))
                                {
                                    SELVETIX.MainForm.MForm.InfoBox.SetText(Constants_Enums.WarningCaption, Constants_Enums.AutoRprovInfoText + r.ToString());
                                    SELVETIX.MainForm.MForm.InfoBox.Refresh();
                                    // Assigned only when status 0 is followed by a successful read
                                    // of 0120.
                                    C.Pcomp0 = r;
                                    this.Message.ShowDialog(Constants_Enums.PCompCalOkText + r.ToString(), Constants_Enums.WarningCaption, 1);
                                    break;
                                }
                            }
                        }
                        Counter++;
                        SELVETIX.MainForm.MForm.InfoBox.SetText(Constants_Enums.WarningCaption, Constants_Enums.AutoRprovInfoText + Counter.ToString());
                        SELVETIX.MainForm.MForm.InfoBox.Refresh();
                    }
                    if (Counter > 9)
                    {
                        this.Message.ShowDialog(Constants_Enums.PCompCalErrText, Constants_Enums.WarningCaption, 1);
                    }
                    SELVETIX.MainForm.MForm.InfoBox.Hide();
                    System.Windows.Forms.Application.DoEvents();
                    item.ParentPanel.Hide();
                }
                else
                {
                    this.Message.ShowDialog(Constants_Enums.PCompSetErrText, Constants_Enums.WarningCaption, 1);
                }
            }

            item.ParentPanel.ParentItem.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
            return true;
        }
        /// <summary>
        /// Binds the next panel's first two items to the upper and lower correction points of the
        /// owning channel.
        /// </summary>
        private bool ExecuteCorrPanel(MenuItemClass item)
        {
            item.NextPanel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler((item.ParentPanel.ParentItem.ItemObject as Channal_class).Get_SCorrPointMax);
            item.NextPanel.GetItem(0).ItemObject =
    new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ParentPanel.ParentItem.ItemObject as Channal_class).Set_CorrPointMax);
            item.NextPanel.GetItem(1).GetValStr = new Menu_GetStrVal_Handler((item.ParentPanel.ParentItem.ItemObject as Channal_class).Get_SCorrPointMin);
            item.NextPanel.GetItem(1).ItemObject =
    new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler((item.ParentPanel.ParentItem.ItemObject as Channal_class).Set_CorrPointMin);

            return true;

        }
        /// <summary>
        /// The first dialog picks the byte written to parameter 0x11D: Yes gives 0, and any other
        /// answer leaves 1. The second dialog confirms the write. After the write, 0x114 is read
        /// into Corr0 and, a second later, 0x11A into CorrDiap.
        /// </summary>
        private unsafe bool ExecuteAutoCorr(MenuItemClass item)
        {
            byte cc = 1;
            bool Check = false;
            const int ParameterNumber = 0x11D;
            const int ParameterNumber1 = 0x114;
            const int ParameterNumber2 = 0x11A;
            double Value1 = 0, Value2 = 0;
            Channal_class C = (Channal_class)ChanListPanel.SelectedItem.ItemObject;

            if (this.Message.ShowDialog(Constants_Enums.AutoCorrText1, Constants_Enums.AutoCorrCaption, 0) == System.Windows.Forms.DialogResult.Yes)
            {
                cc = 0;
            }
            if (this.Message.ShowDialog(Constants_Enums.AutoCorrText, Constants_Enums.AutoCorrCaption, 0) == System.Windows.Forms.DialogResult.Yes)
            {
                Check = false;
                // ToString("X4") pads to four hex digits, so 0x11D becomes "011D", matching the
                // literal parameter codes in the Auto methods above.
                if (C.ParentPeriferal.SetParamToADC("0" + C.Number.ToString(), ParameterNumber.ToString("X4"), &cc, 1))
                {
                    Check = true;
                }
                if (!Check)
                {
                    this.Message.ShowDialog(Constants_Enums.CorrSetErrText, Constants_Enums.WarningCaption, 1);
                }
                else
                {
                    byte haa = 0;
                    // The status byte haa is read but not inspected. Both reads must succeed
                    // before Corr0 and CorrDiap change, and if either fails nothing is stored and
                    // no message is shown.
                    if (SELVETIX.Threads.General_thread.ReadParameters(":" + C.ParentPeriferal.Address.ToString() + ";37;0" + C.Number.ToString() + ParameterNumber1.ToString("X4") + ";", ref haa, ref Value1))
                    {
                        System.Threading.Thread.Sleep(1000);
                        if (SELVETIX.Threads.General_thread.ReadParameters(":" + C.ParentPeriferal.Address.ToString() + ";37;0" + C.Number.ToString() + ParameterNumber2.ToString("X4") + ";", ref haa, ref Value2))
                        {
                            C.Corr0 = Value1;
                            C.CorrDiap = Value2;
                            this.Message.ShowDialog(Constants_Enums.CorrSetText, Constants_Enums.WarningCaption, 1);
                        }
                    }
                }
            }
            item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
            return true;
          
        }

        /// <summary>
        /// Copies the channel selected in ChanListPanel onto the channel held by the chosen
        /// copy-list item, which BeforeRedrawCopyChListPanel filled in. On Yes it calls CopyTo. Any
        /// exception returns false and skips the repaint.
        /// </summary>
        private bool CopyChData(MenuItemClass item)
        {
            try
            {
                if (this.Message.ShowDialog(Constants_Enums.CopyChDataStrText, Constants_Enums.CopyChDataStrCaption, 0) == System.Windows.Forms.DialogResult.Yes)
                {
                    Channal_class SrcCh = (Channal_class)ChanListPanel.SelectedItem.ItemObject;
                    Channal_class DestCh = (Channal_class)item.ItemObject;
                    SrcCh.CopyTo(DestCh);
                }
                item.ParentPanel.RedrawIfIntersect(new System.Drawing.Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
            }
            catch { return false; }

            return true;

        }

        /// <summary>
        /// Fills the copy-target list with every channel of every peripheral that has the same Type
        /// as the selected channel, except that channel itself. Each item is labelled "peripheral /
        /// channel". Slot resetting has the same last-item exception as the data list, and
        /// exceptions are swallowed.
        /// </summary>
        private void BeforeRedrawCopyChListPanel(MenuVALMETRA.SubMenuPanel panel)
        {

            try
            {
                Channal_class ExcludeChannal = (Channal_class)ChanListPanel.SelectedItem.ItemObject;
                int i;
                for (i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuVALMETRA.MenuItemClass item;
                int n;
                // Locks the peripheral list and then each peripheral's channel list, always in
                // that order.
                lock (Device.Periferals.SyncRoot)
                {
                    n = 0;
                    foreach (PeriferalsClass P in Device.Periferals)
                    {
                        lock (P.Channal.SyncRoot)
                        {
                            foreach (Channal_class Ch in P.Channal)
                            {
                                if ((Ch != ExcludeChannal) && (Ch.Type == ExcludeChannal.Type))
                                {
                                    item = panel.GetItem(n);
                                    // This break leaves only the inner loop. Later peripherals
                                    // reach the same empty slot and stop at their first match, so
                                    // the list still ends at the last slot.
                                    if (item == null) break;
                                    item.Name = P.Name + " / " + Ch.Name;
                                    item.ItemObject = Ch;
                                    if (Ch != null) item.Visible = true;

                                    n++;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return;
        }

        #region  ---------------------ПЕРИФЕРИЙНЫЕ УСТРОЙСТВА---------------------
        /// <summary>
        /// Binds the properties panel to the peripheral selected in PerifListPanel and titles it
        /// with that item's name.
        /// </summary>
        private void BeforeRedrawPerifPropertiesPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            panel.ParentItem = PerifListPanel.SelectedItem;
            panel.Name = "Устройство: " + panel.ParentItem.Name;
        }
        /// <summary>
        /// Saves the peripheral only if the panel reports a change. A failed save is reported and
        /// the dialog area is repainted on the parent panel.
        /// </summary>
        private void OnExitPerifPropertiesPanel()
        {
            if (PerifPropertiesPanel.Changed)
            {
                PeriferalsClass P = PerifPropertiesPanel.ParentItem.ItemObject as PeriferalsClass;
                if (!P.SaveSettings(false))
                {
                    this.Message.ShowDialog(Constants_Enums.SaveSettingsErrText, Constants_Enums.WarningCaption, 1);
                    PerifPropertiesPanel.ParentItem.ParentPanel.RedrawIfIntersect(new Rectangle(this.Message.Location.X, this.Message.Location.Y, this.Message.Size.Width, this.Message.Size.Height));
                }
            }
        }
        #endregion

        #region  ---------------------ЗАПОЛНЕНИЕ СПИСКА КАНАЛОВ---------------------
        /// <summary>
        /// Lists the channels of the peripheral found two levels up: this panel's ParentItem, that
        /// item's panel, and that panel's ParentItem. There is no try/catch, so a missing parent or
        /// a non-peripheral ItemObject throws to the caller.
        /// </summary>
        private void BeforeRedrawChanListPanel(MenuVALMETRA.SubMenuPanel panel)
        {

            int i;
            for (i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuVALMETRA.MenuItemClass item;
            lock ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as PeriferalsClass).Channal.SyncRoot)
            {
                if ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as PeriferalsClass).Channal.Count > 0)
                {
                    i = 0;
                    foreach (Channal_class C in (panel.ParentItem.ParentPanel.ParentItem.ItemObject as PeriferalsClass).Channal)
                    {
                        item = panel.GetItem(i);
                        if (item == null) break;
                        item.Name = C.Name;
                        // Makes each channel item open ChanPropertiesPanel, whose BeforeRedraw
                        // reads ChanListPanel.SelectedItem to find the channel.
                        item.NextPanel = ChanPropertiesPanel;
                        item.ItemObject = C;
                        item.Visible = true;
                        i++;
                    }
                }
            }
            return;
        }
        #endregion
    }
}
