/*
 * Links one input of an event formula to a single source in the device model: a pen's value or
 * error signal, one of a pen's Ust or Trend entries, an event, or a Type 1 or 2 channel of a
 * peripheral. The (i, j) constructors turn a flat pair of indices into these links by walking pens
 * first, then events, then peripherals. The other constructors leave the links empty so that
 * LoadSettings can fill them. Name and GetNamesObject read the links each time they are called,
 * and deleted reports whether any linked object is flagged Deleted. SaveSettings and LoadSettings
 * keep the links as element Index values in a DPen.selvetix file, one value per line.
 */
using System;
using System.IO;

namespace SELVETIX.Variables
{
    public class DPenClass : NamesClass
    {
        /// <summary>
        /// Links to the chosen source. Ust and Trend are only ever set together with their owning
        /// Pen, and Channal only together with its Periferal; links that are not set stay null.
        /// </summary>
        public PenClass Pen = null;
        public PenClass.UstClass Ust = null;
        public PenClass.TrendClass Trend = null;
        /// <summary>
        /// When true and a Pen is linked, the link points at the pen's error signal instead of its
        /// value; Name, GetNamesObject and SaveSettings all check this flag.
        /// </summary>
        public bool Error = false;
        public EventClass Event = null;
        public PeriferalsClass Periferal = null;
        public PeriferalsClass.Channal_class Channal = null;

        /// <summary>
        /// Only the one-argument and three-argument constructors set this. The two-argument
        /// constructor and LoadSettings resolve against MainForm.MForm.Device instead.
        /// </summary>
        public DeviceVariables ParentDevice;
        
        

        public int Xhi = 0;
        public int Xlo = 0;
        public System.Collections.ArrayList TmpArray = new System.Collections.ArrayList();
        public int DataIndex = 0;
        public bool LastPoint = false;

        /// <summary>
        /// Leaves every link null, so Name is empty. EventClass.LoadDataSettings uses this
        /// constructor and then calls LoadSettings to fill the links.
        /// </summary>
        public DPenClass()
            : base()
        {
            
        }

        public DPenClass(DeviceVariables ParentDevice)
            : base()
        {
            // Only the owning device is recorded; all links stay null until they are set.
            this.ParentDevice = ParentDevice;
        }

//--------------------------------------------
        public DPenClass(int i, int j)
            : base()
        {
            // i indexes one flat list: pens first, then events, then peripherals, each range
            // starting where the previous one ends. Example with 3 pens and 2 events: i = 1 gives
            // Pen[1], i = 4 gives Event[1], and i = 5 reaches the peripheral search with i = 0.
            if (i < MainForm.MForm.Device.Pen.Count)
            {
                Pen = (PenClass)MainForm.MForm.Device.Pen[i];
            }
            else
            {
                // Rebase i so that 0 names the first event.
                i -= MainForm.MForm.Device.Pen.Count;
                if (i < MainForm.MForm.Device.Event.Count)
                {
                    Event = (EventClass)MainForm.MForm.Device.Event[i];
                }
                else
                {
                    // Rebase again so that 0 names the first peripheral that has a Type 1 or 2
                    // channel.
                    i -= MainForm.MForm.Device.Event.Count;
                    if (i >= 0)
                    {
                        // Here i counts peripherals that own at least one channel of Type 1 or 2,
                        // and j picks among that peripheral's Type 1 or 2 channels. A peripheral
                        // lowers i once, at its first such channel, and the break then moves on to
                        // the next peripheral. Example: i = 1 and j = 2 name the third Type 1 or 2
                        // channel of the second peripheral that has any.
                        for (byte P = 0; P < MainForm.MForm.Device.Periferals.Count; P++)
                        {
                            Periferal = (PeriferalsClass)MainForm.MForm.Device.Periferals[P];
                            for (byte Cnl = 0; Cnl < Periferal.Channal.Count; Cnl++)
                            {
                                Channal = (PeriferalsClass.Channal_class)Periferal.Channal[Cnl];
                                if ((Channal.Type == 1) || (Channal.Type == 2))
                                {
                                    if (i == 0)
                                    {
                                        if (j == 0)
                                        {
                                            Name = Periferal.Name + " | " + Channal.Name;
                                            // Returning here skips the pen and event naming below,
                                            // which cannot apply because neither of those links
                                            // was set.
                                            return;
                                        }
                                        j--;
                                    }
                                    else
                                    {
                                        i--;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // For a pen, j picks the part: 0 the value, 1 the error signal, then each Ust entry,
            // then each Trend entry. Example with 3 Ust and 2 Trend entries: j = 4 gives Ust[2], j
            // = 5 gives Trend[0], and j = 7 matches neither, so only Pen stays linked and the name
            // falls back to the value.
            if (Pen != null)
            {
                switch (j)
                {
                    case 0:
                        Name = Pen.Name+" | Значение";
                        break;
                    case 1:
                        Error = true;
                        Name = Pen.Name + " | Ошибка";
                        break;
                    default:
                        if (j - 2 < Pen.Ust.Count)
                        {
                            Ust = (PenClass.UstClass)Pen.Ust[j - 2];
                            Name = Pen.Name + " | " + Ust.Name;
                        }
                        else if (j - 2 - Pen.Ust.Count < Pen.Trend.Count)
                        {
                            Trend = (PenClass.TrendClass)Pen.Trend[j - 2 - Pen.Ust.Count];
                            Name = Pen.Name + " | " + Trend.Name;
                        }
                        break;
                }
            }
            // An event link ignores j; its name is the event's own name.
            if (Event != null)
            {
                Name = Event.Name;
            }
        }
        /// <summary>
        /// Resolves i and j the same way as the two-argument constructor, but against the given
        /// device, which is also kept in ParentDevice.
        /// </summary>
        public DPenClass(int i, int j,DeviceVariables ParentDevice)
            : base()
        {
            this.ParentDevice = ParentDevice;
            if (i < ParentDevice.Pen.Count)
            {
                Pen = (PenClass)ParentDevice.Pen[i];
            }
            else
            {
                i -= ParentDevice.Pen.Count;
                if (i < ParentDevice.Event.Count)
                {
                    Event = (EventClass)ParentDevice.Event[i];
                }
                else
                {
                    i -= ParentDevice.Event.Count;
                    if (i >= 0)
                    {
                        for (byte P = 0; P < ParentDevice.Periferals.Count; P++)
                        {
                            Periferal = (PeriferalsClass)ParentDevice.Periferals[P];
                            for (byte Cnl = 0; Cnl < Periferal.Channal.Count; Cnl++)
                            {
                                Channal = (PeriferalsClass.Channal_class)Periferal.Channal[Cnl];
                                if ((Channal.Type == 1) || (Channal.Type == 2))
                                {
                                    if (i == 0)
                                    {
                                        if (j == 0)
                                        {
                                            Name = Periferal.Name + " | " + Channal.Name;
                                            return;
                                        }
                                        j--;
                                    }
                                    else
                                    {
                                        i--;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (Pen != null)
            {
                switch (j)
                {
                    case 0:
                        Name = Pen.Name + " | Значение";
                        break;
                    case 1:
                        Error = true;
                        Name = Pen.Name + " | Ошибка";
                        break;
                    default:
                        if (j - 2 < Pen.Ust.Count)
                        {
                            Ust = (PenClass.UstClass)Pen.Ust[j - 2];
                            Name = Pen.Name + " | " + Ust.Name;
                        }
                        else if (j - 2 - Pen.Ust.Count < Pen.Trend.Count)
                        {
                            Trend = (PenClass.TrendClass)Pen.Trend[j - 2 - Pen.Ust.Count];
                            Name = Pen.Name + " | " + Trend.Name;
                        }
                        break;
                }
            }
            if (Event != null)
            {
                Name = Event.Name;
            }
        }

//--------------------------------------------
        public new string Name { get {
            // The text is rebuilt from the current links on every read, so a renamed pen, event or
            // channel shows up here at once, and the stored base name is never read. Priority
            // order: Ust, then Trend, then the pen's own value or error, then Event, then a
            // peripheral channel; with no link the result is empty. Because the property hides
            // rather than overrides, code that reads Name through a NamesClass reference gets the
            // base value instead.
            if (Ust != null && Pen != null)
            {
                return Pen.Name + " | " + Ust.Name;
            }
            else if (Trend != null && Pen != null)
            {
                return Pen.Name + " | " + Trend.Name;
            }
            else if (Pen != null)
            {
                if (Error)
                {
                    return Pen.Name + " | Ошибка";
                }
                else
                {
                    return Pen.Name + " | Значение";
                }
            }
            else if (Event != null)
            {
                return Event.Name;
            }
            else if (Channal!=null && Periferal!=null)
            {
                return Periferal.Name+" | "+Channal.Name;
            }
            else
            {
                return "";
            }
        }
        set
        {
            // The Name assignments in the constructors end up here, in the base property.
            base.Name = value;
        }
        }
//--------------------------------------------
        public NamesClass GetNamesObject()
        {
            // Returns the object whose value feeds the formula parameter, using the same priority
            // as Name. With Error set, the pen's ErrorObject is returned instead of the pen
            // itself. Returns null when no link is set.
            if (Ust != null)
            {
                return Ust;
            }
            if (Trend != null )
            {
                return Trend;
            }
            if (Pen != null)
            {
                if (Error)
                {
                    return Pen.ErrorObject;
                }
                return Pen;
            }
            if (Event != null)
            {
                return Event;
            }
            if (Channal != null)
            {
                return Channal;
            }
            return null;
        }
//--------------------------------------------
        public bool deleted()
        {
            // Returns true as soon as any linked object is flagged Deleted. This means a link to a
            // removed Ust counts as deleted even while its pen remains.
            if (Pen != null && Pen.Deleted)
            { 
                return true; 
            }
            if (Ust != null && Ust.Deleted)
            {
                return true;
            }
            if (Trend != null && Trend.Deleted)
            {
                return true;
            }
            if (Event != null && Event.Deleted)
            {
                return true;
            }
            if (Periferal != null && Periferal.Deleted)
            {
                return true;
            }
            if (Channal != null && Channal.Deleted)
            {
                return true;
            }
            return false;
        }
        //--------------------------------------------
        public void SaveSettings(string Dir)
        {
            StreamWriter sw = null;
            try
            {
                // The numbered folder is created on first save; File.Create below replaces any
                // earlier DPen.selvetix.
                if (!Directory.Exists(Dir))
                {
                    Directory.CreateDirectory(Dir);
                }
                FileStream fs = File.Create(Dir + "\\DPen.selvetix");
                sw = new StreamWriter(fs);

                // Eight lines are written in a fixed order: the name, the Index of the pen, Ust
                // and Trend, the error flag as 1 or 0, then the Index of the event, peripheral and
                // channel. An empty link is written as null. LoadSettings reads the lines back in
                // this same order.
                sw.WriteLine(Name);
                if (Pen != null)
                {
                    sw.WriteLine(Pen.Index.ToString());
                }
                else
                {
                    sw.WriteLine("null");
                }
                if (Ust != null)
                {
                    sw.WriteLine(Ust.Index.ToString());
                }
                else
                {
                    sw.WriteLine("null");
                }
                if (Trend != null)
                {
                    sw.WriteLine(Trend.Index.ToString());
                }
                else
                {
                    sw.WriteLine("null");
                }
                if (Error)
                {
                    sw.WriteLine("1");
                }
                else
                {
                    sw.WriteLine("0");
                }
                if (Event != null)
                {
                    sw.WriteLine(Event.Index.ToString());
                }
                else
                {
                    sw.WriteLine("null");
                }
                if (Periferal != null)
                {
                    sw.WriteLine(Periferal.Index.ToString());
                }
                else
                {
                    sw.WriteLine("null");
                }
                if (Channal != null)
                {
                    sw.WriteLine(Channal.Index.ToString());
                }
                else
                {
                    sw.WriteLine("null");
                }
            }
            catch (Exception E)
            {
                // A failure is reported through the shared error event and is not rethrown.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров дискр. сигн. " + Name+"." + E.Message, 0));
            }
            finally
            {
                // This runs even after a failure partway through, so the lines already written
                // still reach the file.
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Restores the links written by SaveSettings from Dir, matching each stored Index against
        /// MainForm.MForm.Device. Returns false without a report when the folder or file is
        /// missing, and false after a report when an exception occurs. An Index line that cannot be
        /// parsed or matches nothing leaves that link null.
        /// </summary>
        public bool LoadSettings(string Dir)
        {
            string Line = "";
            StreamReader sr = null;
            byte Err = 0;
            int x = 0;
            bool rez = true;
            try
            {
                if (!Directory.Exists(Dir))
                {
                    return false;
                }
                if (!File.Exists(Dir + "\\DPen.selvetix"))
                {
                    return false;
                }
                sr = new StreamReader(Dir + "\\DPen.selvetix");

                // The first line is the saved name. After loading, the Name getter still builds
                // its text from the links and not from this line.
                Set_Name(sr.ReadLine());

                Line = sr.ReadLine();
                if (Line != "null")
                {
                    x = StrToInt(Line, out Err);
                    if (Err == 0)
                    {
                        // Each search holds the collection's SyncRoot, so other code that locks
                        // the same root cannot change the list while it is being walked.
                        lock (MainForm.MForm.Device.Pen.SyncRoot)
                        {
                            foreach (PenClass a in MainForm.MForm.Device.Pen)
                            {
                                if (a.Index == x)
                                {
                                    Pen = a;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Ust and Trend are searched only inside the pen resolved above, so the pen line
                // must be read first; if no pen matched, both stay null.
                Line = sr.ReadLine();
                if (Line != "null")
                {
                    x = StrToInt(Line, out Err);
                    if (Err == 0 && Pen != null)
                    {
                        lock (Pen.Ust.SyncRoot)
                        {
                            foreach (PenClass.UstClass u in Pen.Ust)
                            {
                                if (u.Index == x)
                                {
                                    Ust = u;
                                    break;
                                }
                            }
                        }
                    }
                }

                Line = sr.ReadLine();
                if (Line != "null")
                {
                    x = StrToInt(Line, out Err);
                    if (Err == 0 && Pen != null)
                    {
                        lock (Pen.Trend.SyncRoot)
                        {
                            foreach (PenClass.TrendClass t in Pen.Trend)
                            {
                                if (t.Index == x)
                                {
                                    Trend = t;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Any line other than 1, including a missing line, clears Error.
                Line = sr.ReadLine();
                if (Line == "1")
                {
                    Error = true;
                }
                else
                {
                    Error = false;
                }

                Line = sr.ReadLine();
                if (Line != "null")
                {
                    x = StrToInt(Line, out Err);
                    if (Err == 0)
                    {
                        lock (MainForm.MForm.Device.Event.SyncRoot)
                        {
                            foreach (EventClass e in MainForm.MForm.Device.Event)
                            {
                                if (e.Index == x)
                                {
                                    Event = e;
                                    break;
                                }
                            }
                        }
                    }
                }
                
                Line = sr.ReadLine();
                if (Line != "null")
                {
                    x = StrToInt(Line, out Err);
                    if (Err == 0)
                    {
                        lock (MainForm.MForm.Device.Periferals.SyncRoot)
                        {
                            foreach (PeriferalsClass p in MainForm.MForm.Device.Periferals)
                            {
                                if (p.Index == x)
                                {
                                    Periferal = p;
                                    break;
                                }
                            }
                        }
                    }
                }
                
                // The channel is searched only within the peripheral resolved just above.
                Line = sr.ReadLine();
                if (Line != "null")
                {
                    x = StrToInt(Line, out Err);
                    if (Err == 0 && Periferal != null)
                    {
                        lock (Periferal.Channal.SyncRoot)
                        {
                            foreach (PeriferalsClass.Channal_class c in Periferal.Channal)
                            {
                                if (c.Index == x)
                                {
                                    Channal = c;
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception E)
            {
                // Name here is built from whichever links were restored before the failure.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров дискр. сигн. " + Name + "." + E.Message, 0));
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
    }
}
