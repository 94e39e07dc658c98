/*
 * Finds I/O boards and external modules on the serial link and keeps the device's list of
 * peripherals in step with them. It also reads and writes the plain-text files that hold startup
 * settings, users and the project configuration. FindDevices first polls every known peripheral
 * and marks for deletion those that are silent or report another type, once the user confirms
 * through the ShowMessageFlag/bOk handshake. It then removes the marked ones and probes each empty
 * slot and, when enabled, each free MODBUS address, adding and saving a peripheral for each reply.
 * LoadLastProjName and SaveCurrProjName share a one-value-per-line layout in LastProjName.rmt, so
 * their read and write orders must stay matched; SaveProject writes Device.rmt, optionally every
 * element's settings, and then refreshes LastProjName.rmt and the project database.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Threading;

namespace SELVETIX.Variables
{
    public partial class DeviceVariables : NamesClass
    {
        #region Операции

        /// <summary>
        /// Процедура выполняет динамический поиск устройств. Если порт промахтался, то причиной этого может быть изменение аппаратного обеспечвения устройств
        /// </summary>
        public unsafe void FindDevices()
        {
            // bufReceive holds the raw reply to the latest request; bufReceiveLimit becomes the
            // display name passed to AddPeriferal, and bufTypes becomes the type label stored in
            // Types.
            string bufReceive = "";
            string bufReceiveLimit = "";
            string bufType = "";
            string bufTypes = "";
            // COM.StrToHex writes the parsed reply value into Data through its address (&Data),
            // which is why the method is declared unsafe.
            byte Data = 0;
            byte Type = 0;
            bool TypeFind = false;
            // Channel counts of a 0x26 board, each one the byte reported by the board multiplied
            // by 8; they are compared with the saved counts or used to create channels.
            byte CountDInCh = 0;
            byte CountRelayCh = 0;
            // err_ind counts attempts. It starts at -1 and is incremented before each try, so
            // every do-while retry loop allows COM.MaxRecieveRepeated + 1 tries in total, e.g. 3
            // tries when the limit is 2.
            int err_ind;
            // Register values read from MODBUS modules; element 0 is the value compared with a
            // saved type or used to pick a new module's layout.
            ushort[] data;
            // Filled by oCOM.ReadRegisters04. Non-zero means the read failed; the value is passed
            // to oCOM.DecryptError to build the message text.
            byte TimeoutError = 0;

            // Resetting both values ensures a prompt or progress value left by an earlier run is
            // not seen at the start of this one.
            ShowMessageFlag = 0;
            FindState = 0;

            // Without a port nothing can be polled, so the method reports this and returns before
            // touching the list; FindState then stays 0.
            if (COM == null)
            {
                Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Поиск устройств ввода/вывода не может быть выполнен. Порт недоступен.", 0));
                return;
            }
            Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Запущен процесс поиска устройств ввода/вывода.", 0));

            // Запрос периферийных устройств
            lock (Periferals.SyncRoot)
            {
                // The whole re-check runs while holding the list's SyncRoot lock. Peripherals are
                // only marked with SetDeleted here; they are removed after this loop ends.
                foreach (PeriferalsClass p in Periferals)
                {
                    // StopFind ends the re-check early; peripherals not yet visited keep their
                    // entries and their previous LineState.
                    if (StopFind) break;
                    p.LineState = 0;
                    if (p.ExternalDevice)
                    {
                        // External devices are re-checked only when external devices are enabled
                        // and the outgoing port uses MODBUS; otherwise they are left as they are.
                        if ((ExtDevEn != 0) && (OutCOM_Protocol == ProtocolType.MODBUS))
                        {
                            // A device saved with another protocol cannot be queried over MODBUS,
                            // so prompt 4 is raised with its address in Addr. bOk is neither reset
                            // nor read on this path, so this prompt never deletes the device.
                            if (p.OutCOM_Protocol != ProtocolType.MODBUS)
                            {
                                Addr = p.Address;
                                ShowMessageFlag = 4;
                                // Waits in 100 ms steps until ShowMessageFlag is set back to 0
                                // outside this method or StopFind is set. After a StopFind break
                                // the flag stays non-zero until the end of the method clears it.
                                while (ShowMessageFlag != 0)
                                {
                                    System.Threading.Thread.Sleep(100);
                                    if (StopFind) break;
                                }
                            }
                            else
                            {
                                // Reads one register at 1024 from the module, repeating while
                                // TimeoutError is non-zero; the data and error code from the last
                                // try are the ones used.
                                err_ind = -1;
                                do
                                {
                                    err_ind += 1;
                                    data = oCOM.ReadRegisters04(p.Address, 1024, 1, ref TimeoutError);
                                }
                                while ((TimeoutError != 0) && (err_ind < COM.MaxRecieveRepeated));
                                // A successful read that returns an empty array counts as neither
                                // a match nor a failure, so the module is kept without any prompt.
                                if ((TimeoutError == 0) && (data != null))
                                {
                                    if (data.Length > 0)
                                    {
                                        // When the register value differs from the saved type,
                                        // prompt 5 is shown. The module is marked deleted only if
                                        // bOk is true once the wait ends.
                                        if (data[0] != p.Type)
                                        {
                                            // bOk is cleared before raising the prompt so that
                                            // only an answer given during this wait can confirm
                                            // deletion; a StopFind break leaves it false.
                                            bOk = false;
                                            ShowMessageFlag = 5;
                                            while (ShowMessageFlag != 0)
                                            {
                                                System.Threading.Thread.Sleep(100);
                                                if (StopFind) break;
                                            }
                                            if (bOk)
                                            {
                                                p.SetDeleted();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // No valid reply after all tries: Addr names the silent module
                                    // for prompt 3. The error event below is raised after the
                                    // prompt, whatever the answer was.
                                    Addr = p.Address;
                                    bOk = false;
                                    ShowMessageFlag = 3;
                                    while (ShowMessageFlag != 0)
                                    {
                                        System.Threading.Thread.Sleep(100);
                                        if (StopFind) break;
                                    }
                                    if (bOk)
                                    {
                                        p.SetDeleted();
                                    }
                                    // The decoded text comes from the error code of the final try,
                                    // not from earlier failed attempts.
                                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Поиск MODBUS устройств: " + oCOM.DecryptError(TimeoutError), 0));
                                }
                            }
                        }
                        else
                        {
                            // Устройства 2-го типа отключим - не разрабатывались.
                        }
                    }
                    else
                    {
                        // Internal board: sends the identify request ":<address>;0;" and repeats
                        // it while the reply stays empty.
                        err_ind = -1;
                        do
                        {
                            err_ind += 1;
                            // The reply is read only when Transmit returns 0; a failed send
                            // counts as no reply, not as the previous board's.
                            bufReceive = "";
                            if (COM.Transmit(":" + p.Address.ToString() + ";0;") == 0)
                            {
                                bufReceive = COM.Receive();
                            }
                        }
                        while ((bufReceive == "") && (err_ind < COM.MaxRecieveRepeated));
                        // An empty reply after all tries leads to prompt 2 below. A reply that
                        // does not parse, or that comes from a different address, leaves the board
                        // untouched with no prompt.
                        if (bufReceive != "")
                        {
                            if (COM.ParcelAnalize(bufReceive, ref Addr, ref bufType) != 0)
                            {
                                if (Addr == p.Address)
                                {
                                    try
                                    {
                                        // If the type text does not convert to a byte, e.g. "x1"
                                        // or "300", continue skips this board and shows no prompt.
                                        Type = Convert.ToByte(bufType);
                                    }
                                    catch
                                    {
                                        continue;
                                    }
                                    // Channel counts are re-read only when both the reply and the
                                    // saved type are 0x26. When the types differ, the mismatch
                                    // test below fires on the type alone, so stale counts are
                                    // never compared.
                                    if ((Type == 0x26) && (Type == p.Type))
                                    {
                                        CountDInCh = 0;
                                        CountRelayCh = 0;
                                        err_ind = -1;
                                        do
                                        {
                                            err_ind += 1;
                                            // 0x25.ToString() gives the decimal text "37", so the
                                            // request is ":<address>;37;01;". The reply to 01
                                            // becomes the input count and the reply to 02 below
                                            // becomes the relay count.
                                            COM.Transmit(":" + p.Address.ToString() + ";" + 0x25.ToString() + ";01;");
                                            bufReceive = COM.Receive();
                                        }
                                        while ((bufReceive == "") && (err_ind < COM.MaxRecieveRepeated));
                                        if (bufReceive != "")
                                        {
                                            if (COM.ParcelAnalize(bufReceive, ref Addr, ref bufType) != 0)
                                            {
                                                // Channels come in groups of 8, so a reported value
                                                // of 2 gives 16 channels. The (byte) cast keeps only
                                                // the low 8 bits of the product, so a reported value
                                                // of 32 gives 0.
                                                if (COM.StrToHex(&Data, bufType, 2, 1))
                                                {
                                                    CountDInCh = (byte)(Data * 8);
                                                    err_ind = -1;
                                                    do
                                                    {
                                                        err_ind += 1;
                                                        COM.Transmit(":" + p.Address.ToString() + ";" + 0x25.ToString() + ";02;");
                                                        bufReceive = COM.Receive();
                                                    }
                                                    while ((bufReceive == "") && (err_ind < COM.MaxRecieveRepeated));
                                                    if (bufReceive != "")
                                                    {
                                                        if (COM.ParcelAnalize(bufReceive, ref Addr, ref bufType) != 0)
                                                        {
                                                            if (COM.StrToHex(&Data, bufType, 2, 1))
                                                            {
                                                                CountRelayCh = (byte)(Data * 8);
                                                            }
                                                            else
                                                            {
                                                                // Each failure while reading the two counts ends in
                                                                // continue: the board is kept as saved and no
                                                                // mismatch prompt is raised.
                                                                continue;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            continue;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }

                                    // Prompt 1 is raised when the board reports another type or,
                                    // for a 0x26 board, when either count differs from the saved
                                    // DInCount or RelayCount. For example, saved 8/8 but read 16/8
                                    // triggers it; deletion again needs bOk to be true once the
                                    // wait ends.
                                    if ((Type != p.Type) || // Если устройство есть, но тип не соответствует,
                                        ((Type == 0x26) && ((CountDInCh != p.DInCount) || (CountRelayCh != p.RelayCount))))
                                    {
                                        bOk = false;
                                        ShowMessageFlag = 1;
                                        while (ShowMessageFlag != 0)
                                        {
                                            System.Threading.Thread.Sleep(100);
                                            if (StopFind) break;
                                        }
                                        if (bOk)
                                        {
                                            p.SetDeleted();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No reply at all: Addr carries the board's address for prompt 2, and
                            // the board is marked deleted only on confirmation.
                            Addr = p.Address;
                            bOk = false;
                            ShowMessageFlag = 2;
                            while (ShowMessageFlag != 0)
                            {
                                System.Threading.Thread.Sleep(100);
                                if (StopFind) break;
                            }
                            if (bOk)
                            {
                                p.SetDeleted();
                            }
                        }
                    }
                }
                // Удаляем помеченные для удаления
                for (int i = 0; i < this.Periferals.Count; i++)
                {
                    // Each marked peripheral has its stored settings removed before it leaves the
                    // list. RemoveAt(i--) steps the index back so the element that moves into
                    // position i is still checked.
                    if (((PeriferalsClass)(Periferals[i])).Deleted)
                    {
                        ((PeriferalsClass)(Periferals[i])).DeleteSettings();
                        Periferals.RemoveAt(i--);
                    }
                }
            }

            // addr drives both the slot scan and the external-module scan below, and it becomes
            // the Address of each peripheral they add.
            byte addr;

            // Поиск аналоговых плат
            for (addr = 1; addr < SlotCount + 1; addr++)
            {
                // Progress advances by 14 per slot, e.g. 42 after three slots; StopFind is checked
                // before each slot is probed.
                FindState += 14;
                if (StopFind) break;
                TypeFind = false;
                // A slot already held by an internal peripheral is not probed. Instead
                // GetParamsFromADC is called, and called once more when the first call returns
                // non-zero.
                foreach (PeriferalsClass p in Periferals)
                {
                    if (!p.ExternalDevice)
                    {
                        if (p.Address == addr)
                        {
                            if (p.GetParamsFromADC() != 0)  // Если была установлена новая конфигурация, установить её в плату ввода
                            {
                                p.GetParamsFromADC();
                            }
                            TypeFind = true;
                            break;
                        }
                    }
                }
                // For an empty slot the identify request is sent without checking Transmit's
                // result and is repeated while no reply arrives; after all tries fail, nothing is
                // added for that slot.
                if (!TypeFind)
                {
                    err_ind = -1;
                    do
                    {
                        err_ind += 1;
                        COM.Transmit(":" + addr + ";0;");
                        bufReceive = COM.Receive();
                    }
                    while ((bufReceive == "") && (err_ind < COM.MaxRecieveRepeated));
                    if (bufReceive != "")
                    {
                        // The reply's Addr is not compared with the polled slot here. It appears
                        // only in the display name, while the new peripheral's Address is set from
                        // addr.
                        if (COM.ParcelAnalize(bufReceive, ref Addr, ref bufType) != 0)
                        {
                            try
                            {
                                // If the type does not convert to a byte, continue moves on to the
                                // next slot without adding anything.
                                Type = Convert.ToByte(bufType);
                            }
                            catch
                            {
                                continue;
                            }
                            // A 0x26 board's input and relay counts are read with the same 37/01
                            // and 37/02 requests used in the re-check; any failure skips the slot
                            // entirely.
                            if (Type == 0x26)
                            {
                                CountDInCh = 0;
                                CountRelayCh = 0;
                                err_ind = -1;
                                do
                                {
                                    err_ind += 1;
                                    COM.Transmit(":" + addr + ";" + 0x25 + ";01;");
                                    bufReceive = COM.Receive();
                                }
                                while ((bufReceive == "") && (err_ind < COM.MaxRecieveRepeated));
                                if (bufReceive != "")
                                {
                                    if (COM.ParcelAnalize(bufReceive, ref Addr, ref bufType) != 0)
                                    {
                                        if (COM.StrToHex(&Data, bufType, 2, 1))
                                        {
                                            CountDInCh = (byte)(Data * 8);
                                            err_ind = -1;
                                            do
                                            {
                                                err_ind += 1;
                                                COM.Transmit(":" + addr + ";" + 0x25 + ";02;");
                                                bufReceive = COM.Receive();
                                            }
                                            while ((bufReceive == "") && (err_ind < COM.MaxRecieveRepeated));
                                            if (bufReceive != "")
                                            {
                                                if (COM.ParcelAnalize(bufReceive, ref Addr, ref bufType) != 0)
                                                {
                                                    if (COM.StrToHex(&Data, bufType, 2, 1))
                                                    {
                                                        CountRelayCh = (byte)(Data * 8);
                                                    }
                                                    else
                                                    {
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            // The type code selects the display name and type label. For example,
                            // a 0x26 board with 0 inputs and 8 relays becomes "[38]DO8", and one
                            // with 8 and 8 becomes "[38]DI8-DO8"; the bracketed numbers are the
                            // decimal forms of the codes.
                            switch (Type)
                            {
                                case 0x25:
                                    {
                                        bufReceiveLimit = "Плата аналог. вх.[" + Addr.ToString() + "]";
                                        bufTypes = "[37]MT6-01-IA6Ex";
                                        break;
                                    }
                                case 0x26:
                                    {
                                        if (CountDInCh == 0)
                                        {
                                            bufReceiveLimit = "Плата реле[" + Addr.ToString() + "]";
                                            bufTypes = "[38]DO" + CountRelayCh.ToString();
                                        }
                                        else
                                        {
                                            bufReceiveLimit = "Плата д.вх./реле[" + Addr.ToString() + "]";
                                            bufTypes = "[38]DI" + CountDInCh.ToString() + "-DO" + CountRelayCh.ToString();
                                        }
                                        break;
                                    }
                                case 0x2A:
                                    {
                                        bufReceiveLimit = "Плата ПВИ[" + Addr.ToString() + "]";
                                        bufTypes = "[42]OiA6";
                                        break;
                                    }
                                default:
                                    {
                                        bufTypes = "[" + Type.ToString() + "]Unknown type";
                                        break;
                                    }
                            }
                            // The new peripheral is then reached as the last element of the list,
                            // so the lines below depend on AddPeriferal appending at the end.
                            AddPeriferal(bufReceiveLimit);
                            ((PeriferalsClass)Periferals[Periferals.Count - 1]).Type = Type;
                            ((PeriferalsClass)Periferals[Periferals.Count - 1]).Address = addr;
                            ((PeriferalsClass)Periferals[Periferals.Count - 1]).Types = bufTypes;
                            // Channels are created by kind: six "0" channels for 0x25, CountDInCh
                            // "1" and CountRelayCh "2" channels for 0x26, and six "3" channels for
                            // 0x2A; other types get none. 0x25 and 0x2A boards then get
                            // GetParamsFromADC, and every new board is saved with
                            // SaveSettings(true).
                            switch (Type)
                            {
                                case 0x25:
                                    {
                                        for (int j = 0; j < 6; j++)
                                        {
                                            ((PeriferalsClass)Periferals[Periferals.Count - 1]).AddChannal("0");
                                        }
                                        if (((PeriferalsClass)Periferals[Periferals.Count - 1]).GetParamsFromADC() != 0)
                                        {
                                            ((PeriferalsClass)Periferals[Periferals.Count - 1]).GetParamsFromADC();
                                        }
                                        break;
                                    }
                                case 0x26:
                                    {
                                        for (int j = 0; j < CountDInCh; j++)
                                        {
                                            ((PeriferalsClass)Periferals[Periferals.Count - 1]).AddChannal("1");
                                        }
                                        for (int j = 0; j < CountRelayCh; j++)
                                        {
                                            ((PeriferalsClass)Periferals[Periferals.Count - 1]).AddChannal("2");
                                        }
                                        break;
                                    }
                                case 0x2A:
                                    {
                                        for (int j = 0; j < 6; j++)
                                        {
                                            ((PeriferalsClass)Periferals[Periferals.Count - 1]).AddChannal("3");
                                        }
                                        if (((PeriferalsClass)Periferals[Periferals.Count - 1]).GetParamsFromADC() != 0)
                                        {
                                            ((PeriferalsClass)Periferals[Periferals.Count - 1]).GetParamsFromADC();
                                        }
                                        break;
                                    }
                            }
                            ((PeriferalsClass)Periferals[Periferals.Count - 1]).SaveSettings(true);
                        }
                    }
                }
            }
            // Поиск внешних модулей ввода
            if (ExtDevEn == 1)
            {
                // The external scan restarts progress at 0 and spreads 100 evenly over the
                // inclusive address range. For example, MinAddrSearch 1 and MaxAddrSearch 4 give
                // 25 per address, so FindState reads 25, 50, 75 and 100.
                FindState = 0;
                double steps = (100.0 / ((double)((MaxAddrSearch - MinAddrSearch) + 1)));
                double percent = 0.0;

                for (addr = MinAddrSearch; addr < MaxAddrSearch + 1; addr++)
                {
                    percent += steps;
                    FindState = (byte)Math.Round(percent);
                    if (StopFind) break;
                    TypeFind = false;
                    // Addresses already held by an external peripheral are skipped, so only
                    // addresses not yet in the list are queried.
                    foreach (PeriferalsClass p in Periferals)
                    {
                        if (p.ExternalDevice)
                        {
                            if (p.Address == addr)
                            {
                                TypeFind = true;
                                break;
                            }
                        }
                    }
                    if (!TypeFind)
                    {
                        // With any outgoing protocol other than MODBUS, the address is passed over
                        // without sending a request.
                        if (OutCOM_Protocol == ProtocolType.MODBUS) // Опрашиваем только устройства, если включены
                        {
                            err_ind = -1;
                            do
                            {
                                err_ind += 1;
                                // Same type read as in the re-check: one register at 1024, up to
                                // MaxRecieveRepeated + 1 tries.
                                data = oCOM.ReadRegisters04(addr, 1024, 1, ref TimeoutError);
                            }
                            while ((TimeoutError != 0) && (err_ind < COM.MaxRecieveRepeated));
                            if ((TimeoutError == 0) && (data != null))
                            {
                                if (data.Length > 0)
                                {
                                    // The register value selects the name, label and channel
                                    // layout; e.g. 0x4060 gives "EL-4060" with four "1" and four
                                    // "2" channels. Because data holds ushort values, codes above
                                    // 255 such as 0x4059 can match.
                                    switch (data[0])
                                    {
                                    case 0x39:
                                    {
                                        bufReceiveLimit = "Модуль а.вх.-8[" + addr.ToString() + "]";
                                        bufTypes = "EL-4019";
                                        break;
                                    }
                                    case 0x3B:
                                    {
                                        bufReceiveLimit = "Модуль а.вх.-6[" + addr.ToString() + "]";
                                        bufTypes = "EL-4015";
                                        break;
                                    }
                                    case 0x3C:
                                    {
                                        bufReceiveLimit = "Модуль а.вых.-4[" + addr.ToString() + "]";
                                        bufTypes = "EL-4024";
                                        break;
                                    }
                                    case 0x4059:
                                    {
                                        bufReceiveLimit = "Модуль д.ввода-8[" + addr.ToString() + "]";
                                        bufTypes = "EL-4059";
                                        break;
                                    }
                                    case 0x4060:
                                    {
                                        bufReceiveLimit = "Модуль д.вх./реле[" + addr.ToString() + "]";
                                        bufTypes = "EL-4060";
                                        break;
                                    }
                                    case 0x4067:
                                    {
                                        bufReceiveLimit = "Модуль реле-7[" + addr.ToString() + "]";
                                        bufTypes = "EL-4067";
                                        break;
                                    }
                                    default:
                                    {
                                        bufTypes = "[" + data[0].ToString() + "]Unknown type";
                                        break;
                                    }
                                    }
                                    // The module is appended, marked external and given the
                                    // current outgoing protocol, which the re-check later compares
                                    // with MODBUS. It is saved once its channels exist.
                                    AddPeriferal(bufReceiveLimit);
                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).Type = data[0];
                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).Address = addr;
                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).Types = bufTypes;
                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).ExternalDevice = true;
                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).OutCOM_Protocol = OutCOM_Protocol;
                                    switch (data[0])
                                    {
                                        case 0x39:
                                            {
                                                for (int j = 0; j < 8; j++)
                                                {
                                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).AddChannal("0");
                                                }
                                                break;
                                            }
                                        case 0x3B:
                                            {
                                                for (int j = 0; j < 6; j++)
                                                {
                                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).AddChannal("0");
                                                }
                                                break;
                                            }
                                        case 0x3C:
                                            {
                                                for (int j = 0; j < 4; j++)
                                                {
                                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).AddChannal("3");
                                                }
                                                break;
                                            }
                                        case 0x4059:
                                            {
                                                for (int j = 0; j < 8; j++)
                                                {
                                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).AddChannal("1");
                                                }
                                                break;
                                            }
                                        case 0x4060:
                                            {
                                                for (int j = 0; j < 4; j++)
                                                {
                                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).AddChannal("1");
                                                }
                                                for (int j = 0; j < 4; j++)
                                                {
                                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).AddChannal("2");
                                                }
                                                break;
                                            }
                                        case 0x4067:
                                            {
                                                for (int j = 0; j < 8; j++)
                                                {
                                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).AddChannal("2");
                                                }
                                                break;
                                            }
                                    }
                                    ((PeriferalsClass)Periferals[Periferals.Count - 1]).SaveSettings(true);
                                }
                            }
                            else if (TimeoutError != 254)
                            {
                                // Failure code 254 raises no event. Any other non-zero code raises
                                // an error event carrying its decoded text.
                                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(oCOM.DecryptError(TimeoutError), 0));
                            }
                        }
                        else
                        {
                            // Устройства 2-го типа.
                            // Не разрабатывались
                        }
                    }
                }
            }
            // Подведение итогов
            Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Поиск устройств ввода/вывода закончен.", 0));
            // Clearing StopFind lets the next search run fully. FindState 100 marks completion,
            // and ShowMessageFlag 0 withdraws any prompt left pending by a StopFind break.
            StopFind = false;
            FindState = 100;
            ShowMessageFlag = 0;
        }

        /// <summary>
        /// Reads GPIO_exchange_pin from the first line of GPIO.ini on the mounted volume. It
        /// returns true only when the file exists and that line converts with StrToByte reporting
        /// error 0; a missing file, a bad value or any exception returns false and leaves the pin
        /// unchanged.
        /// </summary>
        public bool LoadGPIOName()
        {
            string b;
            byte error;
            byte b1;
            StreamReader sr = null;
            try
            {
                if (!File.Exists(@"\Mounted Volume\GPIO.ini"))
                {
                    return false;
                }
                sr = new StreamReader(@"\Mounted Volume\GPIO.ini");
                b = sr.ReadLine();
                b1 = StrToByte(b, out error);
                if (error == 0)
                {
                    GPIO_exchange_pin = b1;     // Загрузили GPIO_exchange_pin
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                // The reader is closed on every path, including the early returns inside the try
                // block.
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Процедура загружает из файла имя последнего опененного на устройстве проекта и необходимые для ктивации объекты.
        /// </summary>
        public bool LoadLastProjName()
        {
            string bufReceive;
            byte error;
            int b;
            byte b1;
            int iUser;
            StreamWriter sw = null;
            StreamReader sr = null;
            int pi;
            byte nUser;
            string[] sUser;
            ArrayList arri = new ArrayList();
            // Users are loaded into the access-control object held by MainForm.MForm, so that form
            // and its AccessC must exist before this is called.
            Identify_User_class hAccessC = MainForm.MForm.AccessC;

            // Reads LastProjName.rmt one value per line in a fixed order: project name, Type,
            // DeviceType, ZavNumber, ErrMissingCount, SlotCount, BlockLength, Precision,
            // CompressDataEnable, ScreenBrightLevel, KbdHook, and TEXT. This order must match the
            // one written by SaveCurrProjName.
            try
            {
                if (!Directory.Exists(@Constants_Enums.ProjectsStorage))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Папка 'Projects' не найдена. Создана новая.", 0));
                    Directory.CreateDirectory(@Constants_Enums.ProjectsStorage);
                }
                // A missing file is recreated from the current values and the default project
                // name. It gets 11 lines without TEXT, so the read below still finds every value
                // it expects.
                if (!File.Exists(@Constants_Enums.ProjectsStorage + @"\LastProjName.rmt"))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл имени последнего проекта не найден. Создан новый.", 0));
                    FileStream fs = File.Create(@Constants_Enums.ProjectsStorage + @"\LastProjName.rmt");
                    sw = new StreamWriter(fs);
                    sw.WriteLine(Constants_Enums.DefaultPrjName);
                    sw.WriteLine(this.Type.ToString());
                    sw.WriteLine(DeviceType);
                    sw.WriteLine(ZavNumber);
                    sw.WriteLine(ErrMissingCount.ToString());
                    sw.WriteLine(SlotCount.ToString());
                    sw.WriteLine(BlockLength.ToString());
                    sw.WriteLine(Precision.ToString());
                    sw.WriteLine(CompressDataEnable.ToString());
                    sw.WriteLine(ScreenBrightLevel.ToString());
                    sw.WriteLine(KbdHook.ToString());
                    sw.Flush();
                    sw.Close();
                    // sw is set to null after closing so the finally block does not close it
                    // again. If writing throws, the finally block flushes and closes it instead.
                    sw = null;
                }
                sr = new StreamReader(@Constants_Enums.ProjectsStorage + @"\LastProjName.rmt");
                PrjName = sr.ReadLine();
                bufReceive = sr.ReadLine();
                // Type is replaced only when the line parses; otherwise the current value is kept.
                b1 = StrToByte(bufReceive, out error);
                if (error == 0)
                {
                    this.Type = b1;
                }
                DeviceType = sr.ReadLine();
                ZavNumber = sr.ReadLine();
                bufReceive = sr.ReadLine();
                b1 = StrToByte(bufReceive, out error);
                // The missed-reply count is raised to at least 3, so "1" becomes "3" while "5" is
                // kept. The string, not b1, is what is passed to Set_ErrMissingCount.
                if (b1 < 3)
                {
                    bufReceive = "3";
                }
                Set_ErrMissingCount(bufReceive);
                // These setters receive the raw line text, so any parsing or range checking for
                // these values happens inside them.
                Set_SlotCount(sr.ReadLine());
                Set_BlockLength(sr.ReadLine());
                Set_Precision(sr.ReadLine());
                bufReceive = sr.ReadLine();
                b1 = StrToByte(bufReceive, out error);
                if (error == 0)
                {
                    Set_CompressDataEnable(b1);
                }
                bufReceive = sr.ReadLine();
                b1 = StrToByte(bufReceive, out error);
                if (error == 0)
                {
                    // Восстанавливаем настройки подсветки после подачи питания.
                    ScreenBrightLevel = b1;
                    FireScreen();
                }
                bufReceive = sr.ReadLine();
                b1 = StrToByte(bufReceive, out error);
                if (error == 0)
                {
                    Set_KbdHook(b1);
                }
                // TEXT is the twelfth line. A file created above has only 11 lines, so ReadLine
                // returns null and TEXT becomes the empty string.
                TEXT = sr.ReadLine();
                if (TEXT == null)
                {
                    TEXT = "";
                }
                // When the Users folder exists, the user list is cleared and rebuilt from its
                // subfolders whose names are integers.
                if (Directory.Exists(@Constants_Enums.ProjectsStorage + @"\Users"))
                {
                    // Загружаем пользователей из файловой системы
                    hAccessC.User.Clear();
                    sUser = Directory.GetDirectories(@Constants_Enums.ProjectsStorage + @"\Users");
                    nUser = (byte)sUser.Length;
                    lock (hAccessC.User.SyncRoot)
                    {
                        if (nUser > 0)
                        {
                            arri.Clear();
                            for (pi = 0; pi < nUser; pi++)
                            {
                                // Only the folder name after the last slash or backslash is kept,
                                // e.g. "...\Users\12" gives "12". Names that StrToInt rejects are
                                // skipped.
                                b = sUser[pi].LastIndexOfAny(@"\/".ToCharArray());
                                if (sUser[pi].Length > b + 1)
                                {
                                    sUser[pi] = sUser[pi].Substring(b + 1);
                                }
                                bufReceive = sUser[pi];
                                iUser = StrToInt(bufReceive, out error);
                                if (error == 0)
                                {
                                    arri.Add(iUser);
                                }
                            }
                            // Sorting puts users in ascending index order, e.g. folders 10, 2 and
                            // 7 give users 2, 7 and 10, regardless of the order GetDirectories
                            // returns.
                            arri.Sort();
                            foreach (int ind in arri)
                            {
                                // Each new user is added by AddUser and then reached as the last
                                // list element, so its Index is set before LoadSettings reads its
                                // stored settings.
                                hAccessC.AddUser("g");
                                ((Identify_User_class.UserClass)hAccessC.User[hAccessC.User.Count - 1]).Index = ind;
                                ((Identify_User_class.UserClass)hAccessC.User[hAccessC.User.Count - 1]).LoadSettings();
                            }
                            arri.Clear();
                        }
                    }
                }
                // If the user list is still empty, one administrator is created and granted
                // int.MaxValue through AddAccessedElement. The value returned by Add is used as
                // the index to reach the new entry.
                if (hAccessC.User.Count == 0) // Если пользователя загрузить не удалось, то создаём нового администратора
                {
                    ((Identify_User_class.UserClass)hAccessC.User[hAccessC.User.Add(new Identify_User_class.UserClass
                        ("Администратор", "0"))]).AddAccessedElement(int.MaxValue);
                }
            }
            catch (Exception e1)
            {
                // Any exception stops loading at that point: values already read stay applied, the
                // error is reported and false is returned.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Сбой загрузки имени проекта. " + e1.Message, 0));
                return false;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                }
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Сохранить имя проекта и имена пользователей при запуске опроса или выключения
        /// </summary>
        public bool SaveCurrProjName()
        {
            StreamWriter sw = null;
            Identify_User_class hAccessC = MainForm.MForm.AccessC;

            // Rewrites LastProjName.rmt from scratch, since File.Create truncates it. It writes
            // the twelve lines LoadLastProjName reads, in the same order, then saves each user's
            // own settings.
            try
            {
                if (!Directory.Exists(@Constants_Enums.ProjectsStorage))
                {
                    Directory.CreateDirectory(@Constants_Enums.ProjectsStorage);
                }
                FileStream fs = File.Create(@Constants_Enums.ProjectsStorage + @"\LastProjName.rmt");
                sw = new StreamWriter(fs);
                sw.WriteLine(PrjName);
                sw.WriteLine(this.Type.ToString());
                sw.WriteLine(DeviceType);
                sw.WriteLine(ZavNumber);
                sw.WriteLine(ErrMissingCount.ToString());
                sw.WriteLine(SlotCount.ToString());
                sw.WriteLine(BlockLength.ToString());
                sw.WriteLine(Precision.ToString());
                sw.WriteLine(CompressDataEnable.ToString());
                sw.WriteLine(ScreenBrightLevel.ToString());
                sw.WriteLine(KbdHook.ToString());
                sw.WriteLine(TEXT);
                // Users are saved while holding the user list's SyncRoot lock, the same lock
                // LoadLastProjName takes while it rebuilds the list.
                lock (hAccessC.User.SyncRoot)
                {
                    for (int i = 0; i < hAccessC.User.Count; i++)
                    {
                        ((Identify_User_class.UserClass)hAccessC.User[i]).SaveSettings();
                    }
                }
            }
            catch (Exception e1)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Сбой сохранения имени проекта. " + e1.Message, 0));
                return false;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Сохранить проект в папку
        /// </summary>
        public bool SaveProject(string PrjName, bool Allsettings, bool ToFlash)
        {
            StreamWriter sw = null;

            try
            {
                // With Allsettings the existing project folder is deleted with all its contents
                // first, so only what this call writes remains. A save without Allsettings keeps
                // the folder's other files and rewrites only Device.rmt.
                if (Directory.Exists(Constants_Enums.PrjDir + PrjName))
                {
                    if (Allsettings)
                    {
                        Directory.Delete(Constants_Enums.PrjDir + PrjName, true);
                    }
                }
                Directory.CreateDirectory(Constants_Enums.PrjDir + PrjName + @"\");
                // The parameter hides the field, so this.PrjName is needed to make the saved name
                // the current project name.
                this.PrjName = PrjName;
                // The watchdog timer is stopped while files are written. The finally block pins
                // and sets it again on every outcome, including exceptions.
                WatchDog.StopTimer();
                // Device.rmt is overwritten with one value per line. Each time value is written as
                // three lines (hours, minutes, seconds), so any reader must take the lines back in
                // exactly this order.
                sw = new StreamWriter(Constants_Enums.PrjDir + PrjName + @"\Device.rmt", false);
                sw.WriteLine(DeviceName);
                sw.WriteLine(DevAddress.ToString());
                sw.WriteLine(Language.ToString());
                sw.WriteLine(StartScreen.ToString());
                sw.WriteLine(OutCOM_BaudRate.ToString());
                sw.WriteLine(ExtDevEn.ToString());
                sw.WriteLine(DataConstSave.ToString());
                sw.WriteLine(DataButtonSave.ToString());
                sw.WriteLine(DataAlarmSave.ToString());
                sw.WriteLine(DataTimeSave.ToString());
                sw.WriteLine(onTime.Hours.ToString());
                sw.WriteLine(onTime.Minutes.ToString());
                sw.WriteLine(onTime.Seconds.ToString());
                sw.WriteLine(offTime.Hours.ToString());
                sw.WriteLine(offTime.Minutes.ToString());
                sw.WriteLine(offTime.Seconds.ToString());
                sw.WriteLine(DataAlarmSaveF.ToString());
                sw.WriteLine(DataAlarmSaveMode.ToString());
                sw.WriteLine(DataTimeSaveF.ToString());
                sw.WriteLine(onTimeF.Hours.ToString());
                sw.WriteLine(onTimeF.Minutes.ToString());
                sw.WriteLine(onTimeF.Seconds.ToString());
                sw.WriteLine(offTimeF.Hours.ToString());
                sw.WriteLine(offTimeF.Minutes.ToString());
                sw.WriteLine(offTimeF.Seconds.ToString());
                sw.WriteLine(PredTimeF.Hours.ToString());
                sw.WriteLine(PredTimeF.Minutes.ToString());
                sw.WriteLine(PredTimeF.Seconds.ToString());
                sw.WriteLine(PostTimeF.Hours.ToString());
                sw.WriteLine(PostTimeF.Minutes.ToString());
                sw.WriteLine(PostTimeF.Seconds.ToString());
                sw.WriteLine(ScrSaveOnEvent.ToString());
                // EventObject receives the folder path, not this writer, so whatever it saves does
                // not add lines to Device.rmt.
                if (EventObject != null)
                {
                    EventObject.SaveSettings(Constants_Enums.PrjDir + PrjName);
                }
                sw.WriteLine(ScrSaveOnTime.ToString());
                sw.WriteLine(WaitTime.ToString());
                sw.WriteLine(ScreenScroll.ToString());
                sw.WriteLine(SWtime.ToString());
                // The protocol is stored as its numeric byte value, not its name.
                sw.WriteLine(((byte)OutCOM_Protocol).ToString());
                sw.WriteLine(OutCOM_Parity.ToString());
                sw.WriteLine(OutCOM_StopBits.ToString());
                sw.WriteLine(MinAddrSearch.ToString());
                sw.WriteLine(MaxAddrSearch.ToString());
                sw.WriteLine(NetAdapter.DHCPenable.ToString());
                sw.WriteLine(NetAdapter.IP_adress);
                sw.WriteLine(NetAdapter.Subnet_mask);
                sw.WriteLine(NetAdapter.Gateway);
                sw.WriteLine(NetAdapter.Port.ToString());
                sw.WriteLine(NetAdapter.MACaddress);

                sw.Flush();
                sw.Close();
                sw = null;
                int i, j, k, l, m;
                // A full save also calls SaveSettings on each peripheral, pen, event, report and
                // screen, in that order.
                if (Allsettings)
                {
                    for (i = 0; i < Periferals.Count; i++)
                    {
                        ((PeriferalsClass)Periferals[i]).SaveSettings(true);
                    }
                    for (j = 0; j < Pen.Count; j++)
                    {
                        ((PenClass)Pen[j]).SaveSettings(true);
                    }
                    for (k = 0; k < Event.Count; k++)
                    {
                        ((EventClass)Event[k]).SaveSettings();
                    }
                    for (l = 0; l < Report.Count; l++)
                    {
                        ((ReportClass)Report[l]).SaveSettings();
                    }
                    for (m = 0; m < Screen.Count; m++)
                    {
                        ((ScreenClass)Screen[m]).SaveSettings(true);
                    }
                    // When not saving to flash, LastProjName.rmt and the users are refreshed too.
                    // SaveCurrProjName reports its own failure, but that failure does not make
                    // this method return false.
                    if (!ToFlash)
                    {
                        SaveCurrProjName();
                    }
                }
            }
            catch (Exception e1)
            {
                // The error names the project and false is returned; the finally block still
                // restarts the watchdog and clears ITsLoadPrjNow.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Сбой сохранения проекта <" + PrjName + ">. " + e1.Message, 0));
                return false;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                }
                WatchDog.PinTimer();
                WatchDog.SetTimer();
                // ITsLoadPrjNow is cleared on every outcome, whether the save succeeded or failed.
                ITsLoadPrjNow = false;
            }
            // The confirmation event and the database connection follow only a full save that did
            // not throw. A failed DataBase.Initiate is reported, but the method still returns
            // true.
            if (Allsettings)
            {
                Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Конфигурация '" + PrjName + "' сохранена.", 0));
                if (!ToFlash)
                {
                    if (!DataBase.Initiate(PrjName, Now_Time))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Невозможно выполнить подключение к БД проекта <" + PrjName + ">.", 0));
                    }
                }
            }
            return true;
        }

        #endregion
    }
}
