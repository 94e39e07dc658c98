/*
 * Models a computed discrete event of a device: a formula over linked input signals yields a
 * number, and a value above zero sets the event while zero or below clears it. RefreshEvent
 * evaluates the formula through Func and passes the result to Value, whose setter drives the Event
 * property. Each state change raises a notification, stamps onEvent or offEvent from the device
 * clock and, while online recording is on, appends a time-stamped state to arDB. Inputs are
 * DPenClass links in Data, registered with Func as D1, D2 and so on in list order. LoadSettings
 * reads the name, color and formula, and LoadDataSettings, run afterwards, rebuilds the input
 * links.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
namespace SELVETIX.Variables
{
    public class EventClass : NamesClass
    {
        /// <summary>
        /// Supplies the clock, the project name and the recording flags. Event, LoadSettings,
        /// SaveSettings and DeleteSettings all dereference it.
        /// </summary>
        public DeviceVariables ParentDevice;
        /// <summary>
        /// Number of this event's settings folder under Events, and the value DPenClass saves to
        /// find this event again.
        /// </summary>
        public int Index;
        public long iW;
        public long iR;
        public uint IndexDB;
        public int DirIntS;                 //Папка дня архива (ггммдд) для чтения
        public string DBName { get { return Name; } }   //Имя события в базе данных
        /// <summary>
        /// Device time of the latest switch on and the latest switch off, both set by the Event
        /// setter.
        /// </summary>
        public DateTime onEvent;
        public DateTime offEvent;
        [NonSerialized]
        private bool pEvent;
        /// <summary>
        /// Set to true on every change of Event's state.
        /// </summary>
        [NonSerialized]
        public bool Event_new;
        /// <summary>
        /// Reports the current state as the text 1 or 0.
        /// </summary>
        public string Get_diskrValue()
        {
            if (Event)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }
        public bool Event
        {
            get
            {
                return pEvent;
            }
            set
            {
                // This locks the instance. RefreshEvent already holds the same lock when it
                // reaches here through Value; the lock is re-entrant for the same thread, so this
                // does not block.
                lock (this)
                {
                    // Only a real change has any effect. Setting the same state again raises no
                    // notification and records nothing.
                    if (pEvent != value)
                    {
                        string S;
                        int EveNum;
                        if (value)
                        {
                            S = "произошло.";
                            // Notification code 7 marks the event going on, and code 8 below marks
                            // it going off.
                            EveNum = 7;
                            onEvent = ParentDevice.Now_Time;
                        }
                        else
                        {
                            S = "снято.";
                            EveNum = 8;
                            offEvent = ParentDevice.Now_Time;
                        }
                        Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(Name + "->Событие " + S, EveNum));
                        // pEvent is updated only after the notification call returns.
                        pEvent = value;
                        Event_new = true;
                        // History is kept only while one of the two online recording flags is on.
                        if (ParentDevice.RegOnLine || ParentDevice.RegOnLineF)
                        {
                            bool NotEqual = true;
                            lock (arDB.SyncRoot)
                            {
                                // With compression enabled, a state equal to the last stored one
                                // is not appended. Example: if the stored states are true, false,
                                // a new false is dropped and a new true is added.
                                if (ParentDevice.CompressDataEnable == 1 && arDB.Count > 0)
                                {
                                    if (((DB.SetData)arDB[arDB.Count - 1]).State == value)
                                    {
                                        NotEqual = false;
                                    }
                                }
                                if (NotEqual)
                                {
                                    arDB.Add(new DB.SetData(ParentDevice.Now_Time, value));
                                }
                                // The history keeps at most 300 entries and drops the oldest
                                // first; TrimToSize then releases spare capacity.
                                while (arDB.Count > 300)
                                {
                                    arDB.RemoveAt(0);
                                }
                                arDB.TrimToSize();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Ccolor is the palette entry at index color; Set_color keeps the two in step.
        /// </summary>
        public Color Ccolor;
        public byte color;
        /// <summary>
        /// Time-stamped state history filled by the Event setter and guarded by its SyncRoot.
        /// </summary>
        public ArrayList arDB;
        /// <summary>
        /// Formula text; Func receives the same text through its Function property.
        /// </summary>
        public string Calc;
        public FuncCalc Func;
        public int MaxDataCount;
        /// <summary>
        /// DPenClass links that feed the formula, in parameter order, so Data[0] is D1.
        /// </summary>
        public ArrayList Data;

        public EventClass(DeviceVariables ParentDevice, string name)
        {
            // Starts with formula 0 and palette color 0. Index is not set here and stays 0 until
            // it is assigned.
            this.ParentDevice = ParentDevice;
            Name = name;
            arDB = new ArrayList();
            Calc = "0";
            Func = new FuncCalc();
            MaxDataCount = 70;              //строк в списке исходных данных меню
            Data = new ArrayList();
            Set_color(0);
        }
//-------------------------------------------
        public void Set_color(byte val)
        {
            // An index past the palette is clamped to the last entry. For example, with 16 colors,
            // 20 becomes 15.
            if (val >= Constants_Enums.ColorList.Length)
            {
                val = (byte)(Constants_Enums.ColorList.Length - 1);
            }
            color = val;
            Ccolor = Constants_Enums.ColorList[color];
        }
        public byte Get_color()
        {
            return color;
        }
        public Color Get_Color()
        {
            return Ccolor;
        }
//-------------------------------------------
        public string Get_Calc()
        {
            return Calc;
        }
        public void Set_Calc(string val)
        {
            // An empty formula is ignored and the old one kept. The change is announced with the
            // old and new text before Func receives the new text.
            if (val.Length > 0)
            {
                lock (this)
                {
                    Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(Name + "->Изменена формула события: " + Calc + " >> " + val, 0));
                    Calc = val;
                    Func.Function = val;
                }
            }
        }
//-------------------------------------------
        public double Value
        {
            get
            {
                return pValue;
            }
            set
            {
                // Only a changed number updates Event, and any value above zero means on. Example:
                // 0.5 sets Event true, then 0 or -2 clears it, while setting 0.5 twice in a row
                // does nothing the second time.
                if (pValue != value)
                {
                    pValue = value;
                    if (pValue <= 0.0)
                    {
                        Event = false;
                    }
                    else
                    {
                        Event = true;
                    }
                }
            }
        }
//-------------------------------------------
        public void RefreshEvent()
        {
            bool Err;
            double rez = 0;
            // Evaluates the formula and either reports an error or passes the result to Value. An
            // error is reported only when its code differs from the stored State, so a formula
            // that keeps failing the same way is announced once. Codes below 100 are reported with
            // level 1 and all others with level 3. A good result resets State to 0, so the next
            // failure is reported again.
            lock (this)
            {
                rez = Func.GetFuncResult(out Err);
                if (Err)
                {
                    if (State != Func.LastErrorCode)
                    {
                        State = Func.LastErrorCode;
                        byte Errcod;
                        if (State < 100)
                        {
                            Errcod = 1;
                        }
                        else
                        {
                            Errcod = 3;
                        }
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(Name + "->" + Func.LastError, Errcod));
                    }
                }
                else
                {
                    State = 0;
                    Value = rez;
                }
            }
        }
//-------------------------------------------
        public void AddData(int i, int j)
        {
            lock (this)
            {
                // Negative indices add nothing. The new link is registered as D followed by the
                // new count, so the first input added is D1, which matches its position in Data.
                if ((j < 0) || (i < 0))
                {
                    return;
                }
                Data.Add(new DPenClass(i, j));
                Data.TrimToSize();
                Func.AddParam("D" + Data.Count.ToString(), ((DPenClass)Data[Data.Count - 1]).GetNamesObject());
            }
        }
//-------------------------------------------
        public void RemoveDataAt(int index)
        {
            lock (this)
            {
                // Func.DelParam runs before the range check. A link that is removed from the list
                // is flagged Deleted first.
                Func.DelParam(index);
                if (index < Data.Count)
                {
                    ((NamesClass)Data[index]).Deleted = true;
                    Data.RemoveAt(index);
                }
            }
        }

//-------------------------------------------
        public bool LoadSettings()
        {
            string Line = "";
            StreamReader sr = null;
            byte Err=0;
            byte x = 0;
            // Settings live under PrjDir, the project name, Events, then this event's Index.
            // Event.selvetix holds name, color and formula on three lines, and each linked signal
            // has its own numbered folder under DPenData.
            string Dir = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Events\\" + Index.ToString();
            bool rez = true;
            try
            {
                // A missing event folder returns false without a report, while a folder without
                // Event.selvetix is reported.
                if (!Directory.Exists(Dir))
                {
                    return false;
                }
                if (!File.Exists(Dir + "\\Event.selvetix"))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл события не найден. Загрузка настроек невозможна.", 0));
                    return false;
                }
                sr = new StreamReader(Dir + "\\Event.selvetix");

                Set_Name(sr.ReadLine());

                Line = sr.ReadLine();
                // If the color line cannot be parsed, the current color is kept.
                x = StrToByte(Line, out Err);
                if (Err == 0)
                {
                    Set_color(x);
                }

                // Set_Calc ignores an empty line and keeps the old formula. A missing third line
                // gives null, whose Length throws, and the catch below reports it.
                Set_Calc(sr.ReadLine());
            }
            catch (Exception E)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров события " + Name + "." + E.Message, 0));
                rez = false;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return rez;
        }
//-------------------------------------------
        // Сигналы события загружаются после того, как загружены все события.
        public bool LoadDataSettings()
        {
            byte DirInd = 0;
            byte k=0;
            int z=0;
            string[] a;
            bool rez = true;
            try
            {
                // Existing links and formula parameters are cleared first, so a reload replaces
                // the old inputs instead of adding to them.
                Data.Clear();
                Func.ClrParam();
                
                if (Directory.Exists(Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Events\\" + Index.ToString() + "\\DPenData"))
                {
                    a = Directory.GetDirectories(Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Events\\" + Index.ToString() + "\\DPenData");
                    k = (byte)a.Length;
                    
                    lock (Data.SyncRoot)
                    {
                        if (k > 0)
                        {
                            for (int t = 0; t < k; t++)
                            {
                                // Each path is cut down to its last folder name, splitting on
                                // either kind of slash.
                                z= a[t].LastIndexOfAny(@"\/".ToCharArray());
                                if (a[t].Length > z + 1)
                                {
                                    a[t] = a[t].Substring(z + 1);
                                }
                            }
                            // Folders are taken in numeric order from 0 up to the folder count
                            // minus one, so parameter numbering follows the saved order and not
                            // the order GetDirectories returns. Example: folders 2, 0, 1 load as
                            // D1 from 0, D2 from 1 and D3 from 2. With folders 0 and 5, only 0 is
                            // loaded, because DirInd stops after 1.
                            while (DirInd < k)
                            {
                                for (int t = 0; t < k; t++)
                                {
                                    if (DirInd.ToString() == a[t])
                                    {
                                        Data.Add(new DPenClass());
                                        ((DPenClass)Data[Data.Count - 1]).LoadSettings(Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Events\\" + Index.ToString() + "\\DPenData\\" + a[t]);
                                        Func.AddParam("D" + Data.Count.ToString(), ((DPenClass)Data[Data.Count - 1]).GetNamesObject());
                                        break;
                                    }
                                }
                                DirInd++;
                            }
                        }
                    }
                }
                Data.TrimToSize();
            }
            catch (Exception E)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров события " + Name + "." + E.Message, 0));
                rez = false;
            }
            return rez;
        }
//-------------------------------------------
        public bool SaveSettings()
        {
            byte i = 0;
            StreamWriter sw = null;

            string Dir = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Events\\" + Index.ToString();
            bool rez = true;
            try
            {
                if (!Directory.Exists(Dir))
                {
                    Directory.CreateDirectory(Dir);
                }
                // File.Create replaces any earlier Event.selvetix. The three lines written here
                // are the ones LoadSettings reads back.
                FileStream fs = File.Create(Dir + "\\Event.selvetix");
                sw = new StreamWriter(fs);

                sw.WriteLine(Name);
                sw.WriteLine(color.ToString());
                sw.WriteLine(Calc);

                // The whole DPenData folder is removed and rewritten, so no folder of a removed
                // link survives. The remaining links get consecutive folder names 0, 1, 2 in Data
                // order, which LoadDataSettings relies on.
                Dir = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Events\\" + Index.ToString() + "\\DPenData";
                if (Directory.Exists(Dir))
                {
                    Directory.Delete(Dir, true);
                }
                Directory.CreateDirectory(Dir);
                lock (Data.SyncRoot)
                {
                    foreach (DPenClass d in Data)
                    {
                        d.SaveSettings(Dir + "\\" + i.ToString());
                        i++;
                    }
                }
            }
            catch(Exception E)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров события " + Name + "." + E.Message, 0));
                rez = false;
            }
            finally
            {
                // Flush and Close run even when saving the links failed, so the three settings
                // lines still reach the file.
                if (sw!=null)
                {
                    sw.Flush();
                    sw.Close();
                }
            }
            return rez;
        }
//-------------------------------------------
        public void DeleteSettings()
        {
            // Removes the event's folder together with its DPenData links. A failure is reported
            // and not rethrown.
            string Dir = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Events\\" + Index.ToString();
            try
            {
                if (Directory.Exists(Dir))
                {
                    Directory.Delete(Dir, true);
                }
            }
            catch (Exception E)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров события " + Name + "." + E.Message, 0));
            }
        }
    }
}
