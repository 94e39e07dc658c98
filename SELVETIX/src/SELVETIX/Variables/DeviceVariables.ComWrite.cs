/*
 * Applies one parameter write received over the COM port to the recorder's settings and returns a
 * short reply string: "$0;" on success, or "$" plus a numeric code otherwise. ComWritePar splits
 * the six-character ID into three two-character fields (section, group, parameter index) and
 * converts each one through oCOM.StrToHex. An ID whose first field is 0 goes to the device's
 * general settings. Any other ID is routed by ParSection, the section chosen earlier by writing
 * parameter 0:0:0. In those sections the first field is a 1-based item number, the group picks a
 * sub-object and the index picks the setter; most writes are checked by reading the property back
 * and comparing it with the value sent.
 */
using System;
using System.Windows.Forms;

/**************************************************************************
 формат параметров основного раздела 0 
------------------------------------------------
* 1 |     2    | байт |    3    |            4             |             5              |
* * * * * * * * * * * * * * * * * * * * * * * * * * *
* позиция | наименование | допуст.зн |   описание   |   действия ввод   |        дейст при чтеннии
* * * * * * * * * * * * * * * * * * * * * * * * * * *
* 0:0:0  |    секция    |   0-5  | определяет текущий |   1.сменить текущую секцию   | 
*     |        |     |    раздел    |                         | 
-----------------------------------------------
--------------------------------------------------------------------------*/
namespace SELVETIX.Variables {
	public partial class DeviceVariables : NamesClass		// общие настройки для всех видов регистраторов
	{
        /// <summary>
		/// команда записи параметра по COM порту
		/// </summary>
		/// <param name="ID">ID параметра, который надо записать</param>
		/// <param name="Data">значение параметра</param>
		/// <returns>ответ</returns>
		public unsafe string ComWritePar(string ID, string Data)
		{
            // The outer try turns any exception into "$3;". That covers a null ID or Data, a Data
            // string too short for the Substring or index calls below, and an out-of-range list
            // access. The method is unsafe because StrToHex receives the addresses of local byte,
            // float and int variables. Locals of value type can have their address taken without a
            // fixed statement.
            try
            {                
                // ID must be exactly six characters: two for the section, two for the group and
                // two for the parameter index. For example "000003" addresses index 3 of general
                // section 0.
                if (ID.Length != 6) return "$" + 3 + ";";	// нарушен формат запроса
                var tmp1 = ID.Substring(0, 2);										// секция
                // tmp2 is kept as text as well as parsed, because the pen section later tests its
                // two characters one by one to tell setpoint groups from trend groups.
                var tmp2 = ID.Substring(2, 2);										// номер группы параметров
                var tmp3 = ID.Substring(4, 2);
                byte SectID, num, par_idx;
                // t, fl and i are scratch targets shared by every case. t receives the
                // two-character values, fl the eight-character float values and i the
                // four-character integer values; all three start at zero.
                byte t = 0;
                float fl = 0f;
                int i = 0;
                // Each ID field is converted on its own. A failure in any of them means the ID
                // itself is malformed, so the reply is the format code "$3;" rather than "$11;",
                // the code used when Data cannot be converted.
                if (!oCOM.StrToHex(&SectID, tmp1, 2, 1)) 
                    return "$" + 3 + ";";
                if (!oCOM.StrToHex(&num, tmp2, 2, 1)) 
                    return "$" + 3 + ";";
                if (!oCOM.StrToHex(&par_idx, tmp3, 2, 1)) 
                    return "$" + 3 + ";";
                // Section 0 holds the general device settings. It is reached whatever ParSection
                // currently selects, and its group must be 0, so valid IDs here have the form
                // 0000xx.
                if (SectID == 0x00)
                {
                    // проверяем чтобы было $0000
                    if (num != 0)
                        // нарушен формат запроса  
                        return "$" + 3 + ";";

                    // Each case converts Data, checks it against a fixed range where one is
                    // defined and calls the matching setter. A range failure replies "$6;" and a
                    // conversion failure replies "$11;".
                    switch (par_idx)
                    {
                        case 0x00:	//0:0:0	
                            // секция 
                            if (!oCOM.StrToHex(&t, Data, 2, 1))
                                return "$" + 11 + ";";        //  следующий параметр $11;
                            if (t > 5) return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            // ParSection decides how every later ID with a non-zero first field is
                            // routed. This write must therefore come before any channel, pen,
                            // event, screen, user or report write. The accepted values 0 to 5 are
                            // exactly the cases of the ParSection switch below.
                            ParSection = t;
                            return "$0;";

                        // Data is passed to Set_DeviceName as it stands, with no conversion or
                        // range check in this method.
                        case 0x01:	//0:0:1
                            // имя устройства
                            Set_DeviceName(Data);
                            return "$0;";

                        // Parameter 0:0:2 accepts only 0 or 1. The value is stored straight into
                        // ExtDevEn, with no setter call and no readback.
                        case 0x02:	//0:0:2
                            if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        //  следующий параметр $11;
                            if (t > 1) return "$" + 6 + ";";
                            ExtDevEn = t;
                            return "$0;";


                        case 0x03:	//0:0:3
                            // The six fields are cut from Data at offsets 0, 2, 4, 6, 8 and 10, so
                            // Data needs twelve characters. If Data is shorter, a Substring call
                            // throws and the outer catch answers "$3;", not "$11;".
                            byte y, m, d, h, mm, s;
                            // дата в формате ГГ:М:Д:ЧЧ:ММ:СС
                            if (!oCOM.StrToHex(&y, Data.Substring(0, 2), 2, 1))          // год
                                return "$" + 11 + ";";        // следующий параметр $11;  
                            if (!oCOM.StrToHex(&m, Data.Substring(2, 2), 2, 1))          // месяц	
                                return "$" + 11 + ";";        // следующий параметр $11; 
                            if (!oCOM.StrToHex(&d, Data.Substring(4, 2), 2, 1))          // день	
                                return "$" + 11 + ";";        // следующий параметр $11; 
                            if (!oCOM.StrToHex(&h, Data.Substring(6, 2), 2, 1))          // часы	
                                return "$" + 11 + ";";        // следующий параметр $11; 
                            if (!oCOM.StrToHex(&mm, Data.Substring(8, 2), 2, 1))          // минуты	
                                return "$" + 11 + ";";        // следующий параметр $11; 
                            if (!oCOM.StrToHex(&s, Data.Substring(10, 2), 2, 1))          // секунды	
                                return "$" + 11 + ";";        // следующий параметр $11; 
                            // These bounds reject clearly impossible fields early with "$6;". A
                            // day that does not exist in its month, such as day 31 in a 30-day
                            // month, still passes here and is caught by the DateTime constructor
                            // below.
                            if ((y > 99) || (m > 12) || (d > 31) || (h > 23) || (mm > 59) || (s > 59)) return "$" + 6 + ";";
                            try
                            {
                                // The two-digit year is offset by 2000, so field values 0 to 99
                                // map to years 2000 to 2099. The constructor throws for a day past
                                // the end of the month, and the inner catch reports that as
                                // "$11;".
                                DateTime dt = new DateTime(y + 2000, m, d, h, mm, s);
                                // The clock is set first through Menu.Time. If it refuses the
                                // value, the reply is "$6;" and Set_Time is not called.
                                if (Menu.Time.SetDateTime(dt) == false) return "$" + 6 + ";";
                                // Set_Time receives the time read back from Menu.Time rather than
                                // dt, so the stored value is whatever the clock actually holds
                                // after the write.
                                Set_Time(Menu.Time.GetDateTime());
                            }
                            catch
                            {
                                return "$" + 11 + ";";
                            }
                            return "$0;";

                        // Parameters 0:0:4, 0:0:5 and 0:0:7 to 0:0:A share one pattern: a
                        // two-character flag limited to 0 or 1, passed to its setter with no
                        // readback.
                        case 0x04:	//0:0:4
                            // заставка при нажатии на любую кнопку
                            if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        //  следующий параметр $11;
                            if (t > 1) return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_ScrSaveOnEvent(t);
                            return "$0;";

                        case 0x05:	//0:0:5
                            // заставка при долгом отсутсвии обращения
                            if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        //  следующий параметр $11;
                            if (t > 1) return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_ScrSaveOnTime(t);
                            return "$0;";

                        case 0x06:	//0:0:6
                            // время через которое идет неактивный режим(заставка)
                            if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        //  следующий параметр $11;
                            if ((t < 1) || (t > 60)) return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            // The inactivity delay must be 1 to 60, so zero is rejected along with
                            // anything above 60. The value is stored straight into WaitTime
                            // without a setter.
                            WaitTime = t;
                            return "$0;";

                        case 0x07:	//0:0:7
                            // сохр. конст. данных при выкл. пит.
                            if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        //  следующий параметр $11;
                            if (t > 1) return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_DataConstSave(t);
                            return "$0;";

                        case 0x08:	//0:0:8
                            // сохранять нажатия кнопок при выкл. пит.
                            if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        //  следующий параметр $11;
                            if (t > 1) return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_DataButtonSave(t);
                            return "$0;";

                        case 0x09:	//0:0:9
                            // сохранять аварии при выкл. пит.
                            if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        //  следующий параметр $11;
                            if (t > 1) return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_DataAlarmSave(t);
                            return "$0;";

                        case 0x0A:	//0:0:A
                            // сохранять время при выкл. пит.
                            if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        //  следующий параметр $11;
                            if (t > 1) return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_DataTimeSave(t);
                            return "$0;";

                        // Times of day arrive as a float count of seconds: eight characters of
                        // Data are converted into the four bytes of fl. The range 0 to 86399
                        // covers one whole day, with 86399 being 23:59:59. For example, 3600
                        // becomes a TimeSpan of 01:00:00, while 86400 is rejected with "$6;".
                        case 0x0B:	//0:0:B
                            // время включения
                            if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                return "$" + 11 + ";";        // следующий параметр $11;
                            if (fl < 0 || fl > 86399)
                                return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_onTime(TimeSpan.FromSeconds(fl));
                            return "$0;";

                        // The switch-off time uses the same float-seconds form and the same 0 to
                        // 86399 range as 0:0:B.
                        case 0x0C:	//0:0:C
                            // время выключения
                            if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                return "$" + 11 + ";";        //  следующий параметр $11;
                            if (fl < 0 || fl > 86399)
                                return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_offTime(TimeSpan.FromSeconds(fl));
                            return "$0;";

                        // Parameters 0:0:D to 0:0:F are 0/1 flags for the options named in their
                        // comments. Each is passed to its setter with no readback.
                        case 0x0D:	//0:0:D
                            // сохЗап аварий в импульсном режиме
                            if (!oCOM.StrToHex(&t, Data, 2, 1))
                                return "$" + 11 + ";";        //  следующий параметр $11;
                            if (t > 1) return "$" + 6 + ";";

                            Set_DataAlarmSaveF(t);
                            return "$0;";

                        case 0x0e:	//0:0:E
                            // сохЗап аварий только в режиме - Лок
                            if (!oCOM.StrToHex(&t, Data, 2, 1))
                                return "$" + 11 + ";";        //  следующий параметр $11;
                            if (t > 1) return "$" + 6 + ";";

                            Set_DataAlarmSaveMode(t);
                            return "$0;";

                        case 0x0f:	//0:0:F
                            // сохЗап архива только в импульсный режим
                            if (!oCOM.StrToHex(&t, Data, 2, 1))
                                return "$" + 11 + ";";        //  следующий параметр $11;
                            if (t > 1) return "$" + 6 + ";";

                            Set_DataTimeSaveF(t);
                            return "$0;";

                        // Parameters 0:0:10 to 0:0:13 repeat the float-seconds form and the 0 to
                        // 86399 range of 0:0:B, each going to its own TimeSpan setter.
                        case 0x10:	//0:0:10
                            // время включения в импульсном режиме
                            if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                return "$" + 11 + ";";        // следующий параметр $11;
                            if ((fl < 0) || (fl > 86399))
                                return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_onTimeF(TimeSpan.FromSeconds(fl));
                            return "$0;";

                        case 0x11:	//0:0:11
                            // время выключения в импульсном режиме
                            if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                return "$" + 11 + ";";        //  следующий параметр $11;
                            if ((fl < 0) || (fl > 86399))
                                return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_offTimeF(TimeSpan.FromSeconds(fl));
                            return "$0;";

                        case 0x12:	//0:0:12
                            // предварительное включение в импульсном режиме
                            if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                return "$" + 11 + ";";        //  следующий параметр $11;
                            if ((fl < 0) || (fl > 86399))
                                return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_PredTimeF(TimeSpan.FromSeconds(fl));
                            return "$0;";

                        case 0x13:	//0:0:13
                            // оконч. включение в импульсном режиме
                            if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                return "$" + 11 + ";";        //  следующий параметр $11;
                            if ((fl < 0) || (fl > 86399))
                                return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы
                            Set_PostTimeF(TimeSpan.FromSeconds(fl));
                            return "$0;";

                        case 0x14:	//0:0:14
                            // период бегущей строки
                            if (!oCOM.StrToHex(&t, Data, 2, 1))
                                return "$" + 11 + ";";        //  следующий параметр $11;
                            // The scroll period accepts 0 to 5. Set_ScreenScroll is not read back
                            // afterwards.
                            if (t > 5) return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы

                            Set_ScreenScroll(t);
                            return "$0;";

                        // 0xC7 is 199. Data goes to Set_ZavNumber as raw text, the same way the
                        // device name is handled.
                        case 0xc7:	//0:0:00С7(199)
                            // номерприбора
                            Set_ZavNumber(Data);
                            return "$0;";

                        // This case ignores Data and only raises NeedToSaveParameters. No save is
                        // performed inside this method, so "$0;" here means the request was
                        // accepted.
                        case 0xC8:	//0:0:C8 
                            // запись всех параметров регистратора в ROM
                            NeedToSaveParameters = true;
                            return "$0;";

                        // Any other index in section 0, including the whole gap from 0x15 to 0xC6,
                        // is a format error.
                        default:
                            // нарушен формат запроса
                            return "$" + 3 + ";";
                    }
                }

                // With a non-zero first field, ParSection gives the meaning: 0 peripherals and
                // their channels, 1 pens, 2 events, 3 screens, 4 users, 5 reports. SectID is then
                // a 1-based item number, and it is at least 1 here because 0 was handled above.
                switch (ParSection)
                {
                    // The check allows SectID equal to Periferals.Count, which becomes the last
                    // item after the subtraction below. For example, with 4 peripherals, SectID 4
                    // selects index 3 and SectID 5 gets "$3;".
                    case 0x00:
                        // секция каналов
                        if (SectID > Periferals.Count) 
                            // нарушен формат запроса
                            return "$" + 3 + ";";

                        var per = (PeriferalsClass)Periferals[SectID - 1];
                        // Group 0 addresses the peripheral itself, and groups 1 and above address
                        // its channels.
                        if (num == 0x00)
                        {
                            switch (par_idx)
                            {
                                // Index 0x01 sets the peripheral name from Data without
                                // conversion.
                                case 0x01:	//1:1:0
                                    per.Set_Name(Data);
                                    return "$0;";

                                // Index 0xFF is a pass-through. Data must be wrapped in
                                // parentheses, and the text between the first character and the
                                // last ')' is either a local channel read or a request forwarded
                                // to the peripheral.
                                case 0xFF:	//1:1:FF
                                    if (Data[0] == '(')
                                    {
                                        // LastIndexOf finds the final ')', so anything before it,
                                        // even more parentheses, stays in the payload. For "(1;3)"
                                        // index is 4 and Substring(1, 3) yields "1;3"; for "()"
                                        // the payload is empty.
                                        int index = Data.LastIndexOf(')');
                                        if (index == -1) return "$" + 11 + ";"; // неправильный формат запроса
                                        Data = Data.Substring(1, index - 1);
                                    }
                                    else return "$" + 11 + ";"; // неправильный формат запроса

                                    // A payload starting with "1;" asks for the current value of
                                    // one channel of this peripheral. An empty or one-character
                                    // payload makes the index access throw, which the outer catch
                                    // answers with "$3;".
                                    if (Data[0] == '1' && Data[1] == ';')
                                    {
                                        byte err ;
                                        // The text after "1;" is turned into a signed number by
                                        // per.StrToInt. That number is then used as a 0-based
                                        // channel index, so "1;0" reads the first channel.
                                        int channal = per.StrToInt(Data.Substring(2), out err); // преобразование строки в число со знаком
                                        // On success the reply is the channel's rounded value
                                        // followed by ";", not a "$" code. A conversion failure is
                                        // reported as "$" followed by the error code from
                                        // StrToInt.
                                        if (err == 0)
                                        {
                                            // An index equal to or greater than the channel count
                                            // gives "$6;".
                                            if (channal < per.Channal.Count) return (per.Channal[channal] as NamesClass).Get_ValueRounded() + ";";
                                            else return "$" + 6 + ";";
                                        }
                                        else return "$" + err + ";";
                                    }
                                    else
                                    {
                                        // Any other payload is meant for the peripheral.
                                        // Characters from position 5 on are compared with two
                                        // fixed strings, and a match is acknowledged with "$0;"
                                        // without any exchange. The payload must have at least
                                        // five characters, or Substring throws and the reply is
                                        // "$3;".
                                        var t1 = Data.Substring(5);
                                        if (t1 == "0119;0000B040") return "$0;";    // это для ревизоров - им записывают внутрь адреса
                                        if (t1 == "0118;000000BF") return "$0;";    // это для ревизоров - им записывают внутрь адреса
                                        string[] strs;
                                        // The request is built as ":" + peripheral address + ";" +
                                        // payload + ";". For example, address 3 and payload "ABCD"
                                        // give ":3;ABCD;".
                                        strs = new string[] { ":", per.Address.ToString(), ";", Data, ";" };
                                        // The string returned by DirectExchange becomes the reply
                                        // with ";" appended, so the peripheral's answer replaces
                                        // the usual "$" code.
                                        Data = Threads.General_thread.DirectExchange(string.Concat(strs));
                                        return Data + ";";
                                    }

                                default:
                                    // нарушен формат запроса
                                    return "$" + 3 + ";";
                            }
                        }
                        else
                        {
                            // Groups 1 and above are 1-based channel numbers. num equal to the
                            // channel count selects the last channel, and anything larger is a
                            // format error.
                            if (num > per.Channal.Count)
                                // нарушен формат запроса
                                return "$" + 3 + ";";

                            var channalPer = (PeriferalsClass.Channal_class)per.Channal[num - 1];
                            // Most channel parameters apply only to channels whose Type is 0 and
                            // answer "$3;" otherwise. Indexes 0x15 to 0x19 require Type 2 or 3
                            // instead. Each converted write is checked by reading the property
                            // back and comparing it with the value sent.
                            switch (par_idx)
                            {
                                // The name applies to every channel type, so this case makes no
                                // Type check.
                                case 0x01:      //1:2:1
                                    channalPer.Set_Name(Data);
                                    return "$0;";

                                case 0x03:	//1:2:3

                                    // Type is checked before Data is converted. A write aimed at a
                                    // channel of another type therefore reports "$3;" even when
                                    // Data is malformed.
                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    //параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        //  следующий параметр $11;

                                    // The setter may refuse or change a value. Comparing typedat
                                    // with t afterwards turns any such refusal into "$5;".
                                    channalPer.Set_typedat(t);
                                    if (channalPer.typedat != t)
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x04:	//1:2:4

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    //параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        //  следующий параметр $11;
                                    // Set_Sxema takes the byte directly, and the stored Sxema must
                                    // equal it exactly.
                                    channalPer.Set_Sxema(t);
                                    if (channalPer.Sxema != t)
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x05:	//1:2:5

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    //параметр не используется

                                    if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        //  следующий параметр $11;
                                    // Set_Usr takes text, so the byte is passed as its decimal
                                    // string: t = 0x0A is passed as "10". The readback is still
                                    // compared with the byte.
                                    channalPer.Set_Usr(t.ToString());
                                    if (channalPer.Usr != t) 
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x06:	//1:2:6

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    //параметр не используется

                                    // Float parameters take eight characters of Data into the four
                                    // bytes of fl. The value is then passed to the setter as text,
                                    // and the property read back is compared with fl.
                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                    channalPer.Set_R0(fl.ToString());
                                    if (channalPer.R0 != fl) 
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x07:	//1:2:7

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    //параметр не используется

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) 
                                        return "$" + 11 + ";";        // следующий параметр $11;
                                    // Rprov follows the same float pattern as R0: write through
                                    // the text setter, then compare the stored float with fl.
                                    channalPer.Set_Rprov(fl.ToString());
                                    if (channalPer.Rprov != fl) 
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x08:	//1:2:8

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) 
                                        return "$" + 11 + ";";        // следующий параметр $11;
                                    // The two correction points 1:2:8 and 1:2:9 are written
                                    // independently. Neither write checks the value against the
                                    // other point.
                                    channalPer.Set_CorrPointMax(fl.ToString());
                                    if (channalPer.CorrPointMax != fl) 
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x09:	//1:2:9

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                    channalPer.Set_CorrPointMin(fl.ToString());
                                    if (channalPer.CorrPointMin != fl) 
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x0a:	//1:2:A

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                    // The correction enable takes the byte directly, without
                                    // converting it to text, and is checked for exact equality.
                                    channalPer.Set_CorrEnable(t);
                                    if (channalPer.CorrEnable != t) return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x0b:	//1:2:B

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                    // Corr0 and CorrDiap, the next case, use the float form with
                                    // "$5;" on a readback mismatch.
                                    channalPer.Set_Corr0(fl.ToString());
                                    if (channalPer.Corr0 != fl) return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x0C:	//1:2:С

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                    channalPer.Set_CorrDiap(fl.ToString());
                                    if (channalPer.CorrDiap != fl) return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x0D:	//1:2:D

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                    channalPer.Set_DiapMax(fl.ToString());
                                    // For the range and cut-off parameters 0x0D to 0x10, a
                                    // readback mismatch answers "$6;" rather than "$5;".
                                    if (channalPer.DiapMax != fl) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x0E:	//1:2:E

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                    channalPer.Set_DiapMin(fl.ToString());
                                    if (channalPer.DiapMin != fl) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x0F:	//1:2:F

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                    // CutLow and CutHi, the next case, are written independently;
                                    // neither write compares them with each other or with DiapMin
                                    // and DiapMax.
                                    channalPer.Set_CutLow(fl.ToString());
                                    if (channalPer.CutLow != fl) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x10:	//1:2:10

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                    channalPer.Set_CutHi(fl.ToString());
                                    if (channalPer.CutHi != fl) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x11:	//1:2:11

                                    if (channalPer.Type != 0)     // параметр не используется с текущим датчиком
                                        return "$" + 3 + ";";    

                                    if (!oCOM.StrToHex(&t, Data, 2, 1)) 
                                        return "$" + 11 + ";";        // следующий параметр $11;
                                    
                                    // typecomp takes the byte directly, unlike the Pcomp0 float
                                    // that follows it.
                                    channalPer.Set_typecomp(t);
                                    if (channalPer.typecomp != t) 
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x12:	//1:2:12

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    channalPer.Set_Pcomp0(fl.ToString());
                                    if (channalPer.Pcomp0 != fl) return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x13:	//1:2:13

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                    // KvKor and LinKvKor, the next case, are both single bytes
                                    // passed to their setters as bytes and checked for exact
                                    // equality.
                                    channalPer.Set_KvKor(t);
                                    if (channalPer.KvKor != t) 
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x14:	//1:2:14

                                    if (channalPer.Type != 0) // проверяем является ли таким же как и заявленный канал
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    channalPer.Set_LinKvKor(t);
                                    if (channalPer.LinKvKor != t)
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x15:	//1:2:15

                                    // 1:2:15 is accepted for Type 2 and Type 3 channels. Data is
                                    // passed to Set_Calc as unconverted text, with no readback.
                                    if (channalPer.Type != 2 &&     // параметр не используется с текущим датчиком
                                        channalPer.Type != 3)
                                        return "$" + 3 + ";";

                                    channalPer.Set_Calc(Data);
                                    return "$0;";

                                case 0x16:	//1:2:16

                                    // Major applies only to Type 2 channels.
                                    if (channalPer.Type != 2)     // параметр не используется с текущим датчиком
                                        return "$" + 3 + ";";

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    channalPer.Set_Major(t);
                                    if (channalPer.Major != t)
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x17:	//1:2:17

                                    // Indexes 0x17 to 0x19 apply only to Type 3 channels: two
                                    // float values and one byte, each checked by readback with
                                    // "$5;".
                                    if (channalPer.Type != 3)
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    channalPer.Set_dPL(fl.ToString());
                                    if (channalPer.dPL != fl) 
                                        return "$" + 5 + ";";    // ошибка записи в память
                                    return "$0;";

                                case 0x18:	//1:2:18

                                    if (channalPer.Type != 3)
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    channalPer.Set_dPH(fl.ToString());
                                    if (channalPer.dPH != fl) 
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x19:	//1:2:19

                                    if (channalPer.Type != 3)
                                        return "$" + 3 + ";";    // параметр не используется с текущим датчиком

                                    if (!oCOM.StrToHex(&t, Data, 2, 1)) 
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    channalPer.Set_PVIType(t);
                                    if (channalPer.PVIType != t) 
                                        return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                default:
                                    // нарушен формат запроса
                                    return "$" + 3 + ";";
                            }
                        }

                    case 0x01:
                        // секция перьев
                        PenClass pen;
                        // The count check and the fetch run under a lock on Pen.SyncRoot, so both
                        // see the same list. The lock is released before the write, so the setters
                        // below run on the fetched pen without it.
                        lock (Pen.SyncRoot)
                        {
                            if (SectID > Pen.Count)
                                // нарушен формат запроса
                                return "$" + 3 + ";";

                            pen = (PenClass)Pen[SectID - 1];
                        }

                        // Group 0 addresses the pen itself. Any other group selects a setpoint or
                        // a trend of this pen, as decided below.
                        if (num == 0x00)
                        {
                            switch (par_idx)
                            {
                                case 0x01:	//2:1:00
                                    pen.Set_Name(Data);
                                    return "$0;";


                                // The byte parameters 0x02, 0x03, 0x04 and 0x06 answer "$5;" on a
                                // readback mismatch. The checked parameters from 0x07 on answer
                                // "$6;".
                                case 0x02:	//2:1:01

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        //  следующий параметр $11;

                                    pen.Set_Razm(t);
                                    if (pen.Razm != t) return "$" + 5 + ";";    // ошибка записи в память
                                    return "$0;";

                                case 0x03:	//2:1:02

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    pen.Set_color(t);
                                    if (pen.color != t) return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x04:	//2:1:03

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    // Set_width takes the decimal text of the byte, so t = 0x0C is
                                    // passed as "12".
                                    pen.Set_width(t.ToString());
                                    if (pen.width != t) return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x05:	//2:1:04

                                    // Data is passed as unconverted text to become this pen's
                                    // calculation, with no readback.
                                    pen.Set_Calc(Data); // устанавливаем вычислителя для данного пера
                                    return "$0;";

                                case 0x06:	//2:1:05

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    pen.Set_zn(t.ToString());
                                    if (pen.zn != t) return "$" + 5 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x07:	//2:1:06

                                    // MaxVal and MinVal, the next case, are floats written through
                                    // text setters. Neither write compares them with each other.
                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    pen.Set_MaxVal(fl.ToString());
                                    if (pen.MaxVal != fl) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x08:	//2:1:07

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    pen.Set_MinVal(fl.ToString());
                                    if (pen.MinVal != fl) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x09:	//2:1:08

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    pen.Set_GMode(t);
                                    if (pen.GMode != t) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x0C:	//2:1:0C

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    pen.Set_ArchivationEnable(t);
                                    if (pen.ArchivationEnable != t) 
                                        return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x0D:	//2:1:0D

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    // The archiving periods 0x0D and 0x0E use the same
                                    // float-seconds form and the same 0 to 86399 range as the
                                    // general times, with no readback.
                                    if ((fl < 0) || (fl > 86399))
                                        return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы

                                    pen.Set_Period(TimeSpan.FromSeconds(fl));
                                    return "$0;";

                                case 0x0E:	//2:1:0E

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    if ((fl < 0) || (fl > 86399))
                                        return "$" + 6 + ";";    // введенное значение выходит за допустимые пределы

                                    pen.Set_PeriodF(TimeSpan.FromSeconds(fl));
                                    return "$0;";

                                case 0x0F:	//2:1:0F

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    pen.Set_DataToDB(t);
                                    if (pen.DataToDB != t) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x10:	//2:1:0x10

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    pen.Set_MaxVar(fl.ToString());
                                    if (pen.MaxVar != fl) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x11:	//2:1:11

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    // Set_MaxSkip takes the byte as decimal text, and the stored
                                    // MaxSkip is compared with the byte.
                                    pen.Set_MaxSkip(t.ToString());
                                    if (pen.MaxSkip != t) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                // Indexes 0x0A and 0x0B have no case for pens, so they fall here
                                // with every other unlisted index.
                                default:
                                    // нарушен формат запроса
                                    return "$" + 3 + ";";
                            }
                        }

                        // For a non-zero group, at least one of its two characters must be '0'. A
                        // group "x0" selects setpoint x and a group "0x" selects trend x. A group
                        // such as "12" is rejected here.
                        if (tmp2[0] != '0' && tmp2[1] != '0')
                            // нарушен формат запроса
                            return "$" + 3 + ";";

                        if (tmp2[1] == '0')
                        {
                            // The group was converted as one byte, so "20" arrived as 0x20.
                            // Shifting right by 4 keeps the first character's digit, 2 here, as
                            // the 1-based setpoint number. Because the group is non-zero and its
                            // low digit is 0, the result is never 0.
                            num >>= 4;

                            PenClass.UstClass ust;
                            lock (pen.Ust.SyncRoot)
                            {
                                // The setpoint is fetched under a lock on pen.Ust.SyncRoot, in the
                                // same way as the pen itself.
                                if (num > pen.Ust.Count)
                                    // нарушен формат запроса
                                    return "$" + 3 + ";";

                                ust = (PenClass.UstClass)pen.Ust[num - 1];
                            }
                            switch (par_idx)
                            {
                                case 0x01:	//2:2:1
                                    ust.Set_Name(Data);
                                    return "$0;";

                                case 0x02:	//2:2:2

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                    // Set_Value takes text, and the stored Value must equal fl
                                    // exactly, or the reply is "$6;".
                                    ust.Set_Value(fl.ToString());
                                    if (ust.Value != fl) 
                                        return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x03:	//2:2:3

                                    if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) 
                                        return "$" + 11 + ";";        // следующий параметр $11;
                                    
                                    ust.Set_Gister(fl.ToString());
                                    if (ust.Gister != fl) 
                                        return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x04:	//2:2:4

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    ust.Set_Type(t);
                                    if (ust.Type != t) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x05:	//2:2:5

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    ust.Set_Major(t);
                                    if (ust.Major != t) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x06:	//2:2:6

                                    // TimeOut takes four characters of Data into the int i. It is
                                    // passed to Set_TimeOut as decimal text, and the readback is
                                    // compared as an int.
                                    if (!oCOM.StrToHex((byte*)&i, Data, 4, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    ust.Set_TimeOut(i.ToString());
                                    if (ust.TimeOut != i) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                case 0x07:	//2:2:7

                                    if (!oCOM.StrToHex(&t, Data, 2, 1))
                                        return "$" + 11 + ";";        // следующий параметр $11;

                                    // Cost is a single byte, passed to Set_Cost as a byte and
                                    // checked with "$6;".
                                    ust.Set_Cost(t);
                                    if (ust.Cost != t) return "$" + 6 + ";";    // ошибка записи в память

                                    return "$0;";

                                default:
                                    // нарушен формат запроса
                                    return "$" + 3 + ";";
                            }
                        }

                        // This point is reached only when the group's first character is '0'. num
                        // is then the trend number taken from the second character, 1 to 15, with
                        // no shift needed.
                        PenClass.TrendClass trend;
                        lock (pen.Trend.SyncRoot)
                        {
                            if (num > pen.Trend.Count)
                                // нарушен формат запроса
                                return "$" + 3 + ";";

                            trend = (PenClass.TrendClass)pen.Trend[num - 1];
                        }

                        switch (par_idx)
                        {
                            case 0x01: //2:3:1
                                trend.Set_Name(Data);
                                return "$0;";

                            case 0x02: //2:3:2

                                // The trend value uses the float pattern, with "$6;" when the
                                // stored Value differs from fl.
                                if (!oCOM.StrToHex((byte*)&fl, Data, 8, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                trend.Set_Value(fl.ToString());
                                if (trend.Value != fl) return "$" + 6 + ";";    // ошибка записи в память

                                return "$0;";

                            case 0x03: //2:3:3

                                if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                trend.Set_Type(t);
                                if (trend.Type != t) return "$" + 6 + ";";    // ошибка записи в память

                                return "$0;";

                            case 0x04: //2:3:4

                                // TimeTrend uses the same four-character int form as the setpoint
                                // TimeOut.
                                if (!oCOM.StrToHex((byte*)&i, Data, 4, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                trend.Set_TimeTrend(i.ToString());
                                if (trend.TimeTrend != i) return "$" + 6 + ";";    // ошибка записи в память

                                return "$0;";

                            default:
                                // нарушен формат запроса
                                return "$" + 3 + ";";
                        }
                    case 0x02:
                        // секция событий
                        EventClass ev;
                        // The event is fetched under a lock on Event.SyncRoot, in the same way as
                        // pens.
                        lock (Event.SyncRoot)
                        {
                            if (SectID > Event.Count)
                                // нарушен формат запроса
                                return "$" + 3 + ";";

                            ev = (EventClass)Event[SectID - 1];
                        }

                        // Events have no sub-objects, so the group must be 0.
                        if (num != 0x00)
                            // нарушен формат запроса
                            return "$" + 3 + ";";

                        switch (par_idx)
                        {
                            case 0x01:	//3:1:0

                                ev.Set_Name(Data);
                                return "$0;";

                            case 0x02:	//3:1:1

                                if (!oCOM.StrToHex(&t, Data, 2, 1))
                                    return "$" + 11 + ";";        // следующий параметр $11;

                                ev.Set_color(t);
                                if (ev.color != t) return "$" + 6 + ";";    // ошибка записи в память

                                return "$0;";

                            case 0x03:	//3:1:2

                                // Data is passed as unconverted text to become this event's
                                // calculation, with no readback.
                                ev.Set_Calc(Data); // устанавливаем вычислителя для данного события

                                return "$0;";

                            default:
                                // нарушен формат запроса
                                return "$" + 3 + ";";
                        }
                    case 0x03:
                        // секция экранов
                        ScreenClass sc;
                        // The screen is fetched under a lock on Screen.SyncRoot before the group
                        // is examined.
                        lock (Screen.SyncRoot)
                        {
                            if (SectID > Screen.Count)
                                // нарушен формат запроса
                                return "$" + 3 + ";";

                            sc = (ScreenClass)Screen[SectID - 1];
                        }

                        // The group selects the part of the screen: 0 the screen itself, 1 its
                        // Graphic block, 2 its Gistogram block, 3 its Table block. Any other group
                        // is a format error.
                        switch (num)
                        {
                            case 0x00:
                                switch (par_idx)
                                {
                                    case 0x01:	//4:0:0
                                        sc.Set_Name(Data);
                                        return "$0;";

                                    case 0x02:	//4:0:1

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Set_Align(t);
                                        if (sc.Align != t) 
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    // This index ignores Data and the selected screen. It only
                                    // raises NeedToScreenRedrawByCOMPort and replies "$0;".
                                    case 0x03:	//4:0:2
                                        NeedToScreenRedrawByCOMPort = true;
                                        return "$0;";

                                    case 0x04:	//4:0:3

                                        if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        // следующий параметр $11;
                                        sc.Set_Type(t);
                                        if (sc.Type != t) return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    default:
                                        // нарушен формат запроса
                                        return "$" + 3 + ";";
                                }
                            // In the Graphic block every index converts one byte, calls the setter
                            // and answers "$6;" when the value read back differs.
                            case 0x01:
                                switch (par_idx)
                                {
                                    case 0x01:	//4:1:0

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_Visible(t);
                                        if (sc.Graphic.Visible != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";


                                    case 0x02:	//4:1:1

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_PaperSpeed(t);
                                        if (sc.Graphic.PaperSpeed != t) 
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x03:	//4:1:2

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_PaperColor(t);
                                        if (sc.Graphic.PaperColor != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";


                                    case 0x04:	//4:1:3

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_GridEnable(t);
                                        if (sc.Graphic.GridEnable != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";


                                    case 0x05:	//4:1:4

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        // GridStep takes the byte as decimal text, and the
                                        // readback is compared with the byte.
                                        sc.Graphic.Set_GridStep(t.ToString());
                                        if (sc.Graphic.GridStep != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    // Index 0x15 stands among the Graphic cases out of numeric
                                    // order. The order of cases has no effect on which one
                                    // matches.
                                    case 0x15:	//4:1:14

                                        if (!oCOM.StrToHex(&t, Data, 2, 1)) 
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_ShkalaNumElements(t.ToString());
                                        if (sc.Graphic.ShkalaNumElements != t) 
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x06:	//4:1:5

                                        if (!oCOM.StrToHex(&t, Data, 2, 1)) 
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_GridColor(t);
                                        if (sc.Graphic.GridColor != t) 
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x07:	//4:1:6

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_Scale(t);
                                        if (sc.Graphic.Scale != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x08:	//4:1:7

                                        if (!oCOM.StrToHex(&t, Data, 2, 1)) 
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_UstEnable(t);
                                        if (sc.Graphic.UstEnable != t) 
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x09:	//4:1:8

                                        if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_PerfEnable(t);
                                        if (sc.Graphic.PerfEnable != t) 
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x0A:	//4:1:9

                                        if (!oCOM.StrToHex(&t, Data, 2, 1)) return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_PenEnable(t);
                                        if (sc.Graphic.PenEnable != t) 
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x0B:	//4:1:0A

                                        if (!oCOM.StrToHex(&t, Data, 2, 1)) 
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_TimeEnable(t);
                                        if (sc.Graphic.TimeEnable != t) 
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x0C:	//4:1:0B

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_DateEnable(t);
                                        if (sc.Graphic.DateEnable != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x0D:	//4:1:0C

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_FontColor(t);
                                        if (sc.Graphic.FontColor != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x0E:	//4:1:0D

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Graphic.Set_DiskrEnable(t);
                                        if (sc.Graphic.DiskrEnable != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    default:
                                        // нарушен формат запроса
                                        return "$" + 3 + ";";

                                }
                            // The Gistogram block follows the same one-byte, readback-checked
                            // pattern as the Graphic block.
                            case 0x02:
                                switch (par_idx)
                                {
                                    case 0x01:	//4:2:0

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Gistogram.Set_Visible(t);
                                        if (sc.Gistogram.Visible != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x02:	//4:2:1

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Gistogram.Set_PaperColor(t);
                                        if (sc.Gistogram.PaperColor != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x03:	//4:2:2

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        // ShkalaNumElements takes decimal text here, as it does in
                                        // the Graphic block.
                                        sc.Gistogram.Set_ShkalaNumElements(t.ToString());
                                        if (sc.Gistogram.ShkalaNumElements != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x4:	//4:2:3

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Gistogram.Set_Scale(t);
                                        if (sc.Gistogram.Scale != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x5:	//4:2:4

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Gistogram.Set_ShowTableRamka(t);
                                        if (sc.Gistogram.ShowTableRamka != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    default:
                                        // нарушен формат запроса
                                        return "$" + 3 + ";";
                                }
                            // The Table block follows the same one-byte, readback-checked pattern,
                            // with four indexes.
                            case 0x03:
                                switch (par_idx)
                                {
                                    case 0x01:	//4:3:0

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Table.Set_Visible(t);
                                        if (sc.Table.Visible != t) 
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x02:	//4:3:1

                                        if (!oCOM.StrToHex(&t, Data, 2, 1)) 
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Table.Set_PaperColor(t);
                                        if (sc.Table.PaperColor != t) 
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x03:	//4:3:2

                                        if (!oCOM.StrToHex(&t, Data, 2, 1))
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Table.Set_MaxMinEnable(t);
                                        if (sc.Table.MaxMinEnable != t) 
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    case 0x04:	//4:3:3

                                        if (!oCOM.StrToHex(&t, Data, 2, 1)) 
                                            return "$" + 11 + ";";        // следующий параметр $11;

                                        sc.Table.Set_HiLoEnable(t);
                                        if (sc.Table.HiLoEnable != t)
                                            return "$" + 6 + ";";    // ошибка записи в память

                                        return "$0;";

                                    default:
                                        // нарушен формат запроса
                                        return "$" + 3 + ";";
                                }
                            default:
                                // нарушен формат запроса
                                return "$" + 3 + ";";
                        }
                    case 0x04:
                        // секция группы пользователей
                        Identify_User_class.UserClass us;
                        // User entries are fetched under the lock of the user list held by
                        // MainForm.MForm.AccessC, not a list owned by this class.
                        lock (MainForm.MForm.AccessC.User.SyncRoot)
                        {
                            if (SectID > MainForm.MForm.AccessC.User.Count)
                                // нарушен формат запроса
                                return "$" + 3 + ";";

                            us = (Identify_User_class.UserClass)MainForm.MForm.AccessC.User[SectID - 1];
                        }

                        if (num != 0x00) return "$" + 3 + ";";    // нарушен формат запроса
                        switch (par_idx)
                        {
                            // Only the password, index 0x02, can be written for a user. Data is
                            // passed to Set_Password as it stands, with no readback.
                            case 0x02:	//5:1:1
                                us.Set_Password(Data);
                                return "$0;";

                            default:
                                // нарушен формат запроса
                                return "$" + 3 + ";";
                        }

                    case 0x05:
                        // секция отчетов
                        ReportClass rep;
                        // The report is fetched under a lock on Report.SyncRoot, and its group
                        // must be 0, as with events.
                        lock (Report.SyncRoot)
                        {
                            if (SectID > Report.Count)
                                // нарушен формат запроса
                                return "$" + 3 + ";";

                            rep = (ReportClass)Report[SectID - 1];
                        }

                        if (num != 0x00)
                            // нарушен формат запроса
                            return "$" + 3 + ";";

                        // Most report parameters convert one byte and answer "$6;" on a readback
                        // mismatch. Indexes 0x05, 0x07 and 0x09 pass Data as text with no
                        // readback.
                        switch (par_idx)
                        {
                            case 0x01:	//6:1:0

                                rep.Set_Name(Data);
                                return "$0;";

                            case 0x02:	//6:1:1

                                if (!oCOM.StrToHex(&t, Data, 2, 1))
                                    return "$" + 11 + ";";        // следующий параметр $11;

                                rep.Set_ReportState(t);
                                if (rep.ReportState != t) return "$" + 6 + ";";    // ошибка записи в память

                                return "$0;";

                            case 0x03:	//6:1:2

                                if (!oCOM.StrToHex(&t, Data, 2, 1))
                                    return "$" + 11 + ";";        // следующий параметр $11;

                                rep.Set_ReportType(t);
                                if (rep.ReportType != t) 
                                    return "$" + 6 + ";";    // ошибка записи в память

                                return "$0;";

                            case 0x04:	//6:1:3

                                if (!oCOM.StrToHex(&t, Data, 2, 1))
                                    return "$" + 11 + ";";        // следующий параметр $11;

                                rep.Set_IntegrOn(t);
                                if (rep.IntegrOn != t)
                                    return "$" + 6 + ";";    // ошибка записи в память

                                return "$0;";

                            case 0x05:	//6:1:4

                                rep.Set_Calc(Data);
                                return "$0;";

                            case 0x06:	//6:1:5

                                if (!oCOM.StrToHex(&t, Data, 2, 1))
                                    return "$" + 11 + ";";        // следующий параметр $11;

                                rep.Set_IntegrNegFlow(t);
                                if (rep.IntegrNegFlow != t)
                                    return "$" + 6 + ";";    // ошибка записи в память

                                return "$0;";

                            case 0x07:	//6:1:6

                                rep.Set_Razm(Data);
                                return "$0;";

                            case 0x08:	//6:1:7

                                if (!oCOM.StrToHex(&t, Data, 2, 1))
                                    return "$" + 11 + ";";        // следующий параметр $11;

                                rep.Set_TimeScale(t);
                                if (rep.TimeScale != t)
                                    return "$" + 6 + ";";    // ошибка записи в память

                                return "$0;";

                            case 0x09:	//6:1:8

                                rep.Set_RazmInt(Data);
                                return "$0;";

                            case 0x0A:	//6:1:9

                                if (!oCOM.StrToHex(&t, Data, 2, 1))
                                    return "$" + 11 + ";";        // следующий параметр $11;

                                // Set_RepPeriod is checked through RepPeriodID, not through a
                                // property named after the setter.
                                rep.Set_RepPeriod(t);
                                if (rep.RepPeriodID != t) 
                                    return "$" + 6 + ";";

                                return "$0;";

                            case 0x0B:	//6:1:10

                                if (!oCOM.StrToHex(&t, Data, 2, 1))
                                    return "$" + 11 + ";";        // следующий параметр $11;

                                // The sync time is sent as one byte, passed as its decimal text
                                // and checked against SyncHour. A mismatch answers "$5;".
                                rep.Set_SyncTime(t.ToString());
                                if (rep.SyncHour != t)
                                    return "$" + 5 + ";";    // ошибка записи в память

                                return "$0;";

                            default:
                                // нарушен формат запроса
                                return "$" + 3 + ";";
                        }

                    // ParSection values above 5 match no section, so every ID with a non-zero
                    // first field then gets "$3;".
                    default:
                        // нарушен формат запроса
                        return "$" + 3 + ";";
                }
            }
            catch
            {
                // Every exception in the method ends here as "$3;". The date case is the only one
                // that catches its own exception, and it answers "$11;" instead.
                return "$" + 3 + ";";
            }
		}

	}
}
