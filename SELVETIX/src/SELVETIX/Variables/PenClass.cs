/*
 * Represents one computed signal of the device, called a pen. Each poll, RefreshPenValues
 * evaluates the pen's formula through FuncCalc under the pen lock, holds back sudden jumps, and
 * records the error code. It then assigns cValue, whose setter updates the session extremes, the
 * rounded value and the discrete state, and fills two archive buffers: arDB in normal registration
 * and arDBF in fault registration, each capped at 300 records. The new value then drives every
 * owned UstClass setpoint and TrendClass rate detector. DataClass entries bind the formula
 * parameters D1, D2, … to peripheral channels or to pen outputs. Settings are saved as
 * line-per-field text files under PrjDir\PrjName\Pens\<Index>, and the load methods read them in
 * the same order.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using SELVETIX;
using Menu;
using DrawingVALMETRA;
using SELVETIX.Variables;
using DB;

namespace SELVETIX.Variables
{
    /// <summary>
    /// Summary description for PenClass.
    /// </summary>
    public class PenClass:NamesClass,IDisposable
    {
        public DeviceVariables ParentDevice;						//Указатель на главный объект
        public int Index;											//Номер пера
        public int IndexDB;											//Номер пера в базе
        public int DirIntS;											//Папка дня архива (ггммдд) для чтения
        public string DBName{get{return Name;}}						//Имя пера в базе данных
        public long iW=-1;												//индекс для упрвления буфером записи
        public long iF=-1;												//индекс для упрвления буфером записи архива
        public long iR=-1;											//Индекс записи в таблице архива для загрузки из архива
		public long iS=-1;											//индекс для упрвления буфером записи текущих данных
		/// <summary>
		/// Initialised from MainForm.MForm.Device.Now_Time, so MainForm.MForm and its Device must
		/// already exist when a pen is constructed; nothing in this class assigns it afterwards.
		/// </summary>
		public DateTime dtLast = MainForm.MForm.Device.Now_Time;    //время последнего занесения данных
        public DateTime timeFistAfterSave;
        /// <summary>
        /// Drawing pen built in the constructor from ColorList[color] and width. Set_color and
        /// Set_width keep it in step with those two fields, and Dispose releases it.
        /// </summary>
        public PenVALMETRA wPen;											//Перо для рисования

		//**********************
		//***Поля базы данных***
		//**********************
		//**Общие**
		public byte Razm;											//Размерность пера
		public bool Razm_new;										//Флаг - размерность была обновлена
        /// <summary>
        /// Custom unit text. RazmStr returns it when Razm is 0xff, or when Razm lies outside the
        /// unit table of the current language; until Set_RazmStr or CopyTo assigns it, it is null.
        /// </summary>
        private string pRazmStr;                                    //задаваемая размерность
		public byte color;											//Цвет пера
		public int width;											//Ширина пера
		/// <summary>
		/// Formula text. Set_Calc copies it into Func.Function, and LoadSettings and CopyTo both go
		/// through Set_Calc, so this text and the evaluator stay equal.
		/// </summary>
		public string Calc;											//Функция вычисления пера
		public FuncCalc Func;										//Класс для вычисления пера

		//Значения
		public bool Value_new;										//Флаг - значение было обновлено
		public bool gValue_new;										//Флаг - значение было обновлено для графика в терминале

		/// <summary>
		/// Only updated when the value actually changes; an assignment of the same value keeps the
		/// previous direction.
		/// </summary>
		public bool Direction=false;								//Направление изменения сигнала (true=возрастает; false=убывает)

		public bool tValue_new;										//Флаг - значение было обновлено для таблицы в терминале
		/// <summary>
		/// Value rounded to zn decimal places by the cValue setter. With zn = 1, a change from
		/// 12.31 to 12.34 still rounds to 12.3, so tValue_new is not raised; a change to 12.36
		/// rounds to 12.4 and raises it.
		/// </summary>
		public double tValue;										//Округленное значение значение пера

		public bool Error_new;										//Флаг - ошибка была обновлена
		/// <summary>
		/// Companion object whose pValue the cError setter keeps at 1 for any non-zero error code
		/// and at 0 otherwise; DataClass hands it to the formula when a pen's error output is
		/// selected.
		/// </summary>
		public NamesClass ErrorObject;								//Объект для отображения/архивации ошибки

		//Параметры диаметра
		public byte DType;											//Тип переменной (1-прямой, 0-диаметр, -1-обратный)
		private bool cpDiskrValue;									//Дискретное значение сигнала
		public bool DiskrValue_new;									//Флаг - дискретное значение было обновлено
	
		//Значения
		private double cpMaxValue;									//Максимальные значения пера для HTML и архива
		public bool MaxValue_new;									//Флаг - MaxValue обновлено
		public double cpMinValue;									//Минимальные значения пера для HTML и архива
		public bool MinValue_new;									//Флаг - MinValue обновлено
		public double MinValOnPer;									//Минимальные значения пера для архива
		public double MaxValOnPer;									//Максимальные значения пера для архива
		/// <summary>
		/// A running sum, not an average; ValToDB divides it by EqalValCount when DataToDB is 3.
		/// </summary>
		public double EqalValOnPer;									//Среднее значения пера для архива
		public int EqalValCount;									//Кол-во значении пера для архива
		/// <summary>
		/// Pen state latched over the current registration period. It is reset to State when a
		/// period starts and overwritten by any non-zero State during the period, so one fault
		/// anywhere in a period marks that period's min, max and average as failed.
		/// </summary>
		private byte pErrOnPer;										//Ошибка за период времени

		//Архивация
		private DateTime StartTime;									//Время вычисления MinvalOnPer, MaxValOnPer
		private TimeSpan tsTimeOut;									//Задержка
		/// <summary>
		/// Same role as StartTime for fault registration, compared against PeriodF.
		/// </summary>
		private DateTime StartTimeF;								//Время вычисления MinvalOnPerF, MaxValOnPerF
		private TimeSpan tsTimeOutF;								//Задержка

		//Графики
		public byte zn;												//Кол. знаков после запятой
		public double MaxVal;										//Максимальное значения пера для отображения
		public bool gistMaxVal_new;									//Флаг - MaxVal обновлено на гистограме
		public bool grafMaxVal_new;									//Флаг - MaxVal обновлено на графике
		public double MinVal;										//Минимальное значения пера для отображения
		public bool gistMinVal_new;									//Флаг - MinVal обновлено на графике
		public bool grafMinVal_new;									//Флаг - MinVal обновлено на кривой
		/// <summary>
		/// A jump larger than this between two polls is held back by RefreshPenValues; 0 switches
		/// the jump filter off.
		/// </summary>
		public double MaxVar;										//Макс. изменение значения за цикл опроса
		/// <summary>
		/// Limit of consecutive held-back jumps, 0 to 5 through Set_MaxSkip; 0 means no jump is
		/// ever held back.
		/// </summary>
		public byte MaxSkip;										//Макс. число пропущенных значений
		/// <summary>
		/// Consecutive jumps held back so far; reset to 0 whenever a computed value is accepted.
		/// </summary>
		byte SkipCount;												//Пропущено значений подряд
		
	
		//Уставки пера
		[NonSerialized]
		public int MaxUstCount;										//Макимальное кол-во уставок
		/// <summary>
		/// UstClass setpoints of this pen; every iteration and change in this class happens under
		/// Ust.SyncRoot.
		/// </summary>
		public ArrayList Ust;										//Уставки
		
		//Тренд
		[NonSerialized]
		public int MaxTrendCount = 1;										//Викальное кол-во трендов
		public ArrayList Trend;										//Тренды

		//Режимы
		public Byte GMode;											//режим отображения на гистограме
		public bool GMode_new;										//Флаг - режим был обновлен

		//Регистрация
		public byte ArchivationEnable;                              //Разрешение регистрации (0-запрещено; 1-разрешено)
		/// <summary>
		/// Minimum time between two normal-mode records in arDB. SaveSettings writes only its
		/// hours, minutes and seconds, so any whole days are not kept in the file.
		/// </summary>
		public TimeSpan Period;                                     //Период регистрации параметров пера на линии
		/// <summary>
		/// Minimum time between two fault-mode records in arDBF; it is saved in the same hour,
		/// minute and second form as Period.
		/// </summary>
		public TimeSpan PeriodF;                                    //Период регистрации параметров пера при сбое
		/// <summary>
		/// Clamped by Set_DataToDB to the DataToDB table; the cases handled by ValToDB are 0 to 3,
		/// and any other code archives 0.
		/// </summary>
		public byte DataToDB;										//Передаваемая на архивацию величина (0-текущее значение; 1-минимальное; 2-максимальное; 3-среднее)
		/// <summary>
		/// PenData records for normal registration. Every writer in this class adds under
		/// arDB.SyncRoot and then trims the list to its newest 300 entries.
		/// </summary>
		public ArrayList arDB;                                      //буфер с данными, сохраняемыми в базу данных, при регистрации работы линии
		/// <summary>
		/// PenData records for fault registration, capped at 300 entries in the same way under
		/// arDBF.SyncRoot.
		/// </summary>
		public ArrayList arDBF;                                     //буфер с данными, сохраняемыми в базу данных, при регистрации работы линии при сбое
		public DateTime LastSaveTime; //время последней записи
		public long IndexTBL;       //номер таблицы, загружаемой из архива
        //---
        [NonSerialized]
        public bool UstHiSeted = false;
        [NonSerialized]
        public bool UstLoSeted = false;
		//**********************
        //***Другие Поля*******
        //**********************

        //Графики
        [NonSerialized]
        float pValueOnPixel;										//Значение пера в пикселах
        /// <summary>
        /// X backs the x property, whose setter turns negative coordinates into 0.
        /// </summary>
        [NonSerialized]
        int X;														//Координата последней линии графика кривой и тренда
        [NonSerialized]
        public int xold;											//Координата последней линии графика кривой и тренда
        public ArrayList TmpArray;									//буффер для передачи данных между графиками
        public int x1;												//Координата последней линии графика кривой и тренда временная
        public int xold1;											//Координата последней линии графика кривой и тренда временная
        public int yold1;											//Координата последней линии графика кривой и тренда временная
        public bool FirstPoint;										//Данные для начала графика
        public int DataIndex;										//указатель индекса буффера данных для рисования графика
        public double LastPoint=0;									//последняя точка
        //---
        public bool ErrPix = false;									//несоответствие значения и пиксела
        [NonSerialized]
        public float gValueOnPixel;									//Значение пера на графике терминала в пикселах
        /// <summary>
        /// Y backs the y property, whose setter turns negative coordinates into 0.
        /// </summary>
        [NonSerialized]
        int Y;
        [NonSerialized]
        public int yold;
        
        //---
        double pDelta;
        public double dVal;
        //

        //--выходные значения
        public int MaxDataCount = 3;								//Макимальное кол-во выходных значений
        /// <summary>
        /// DataClass entries. The entry at list position p is the formula parameter D(p+1), both
        /// when added by AddData and when reloaded by LoadDataSettings.
        /// </summary>
        public ArrayList Data;										//Буфер выходных значений

        /// <summary>
        /// Creates a pen with colour index 0, width 1, formula "0", scale 0 to 100 and empty
        /// setpoint, trend, data and archive lists. ParentDevice is used later by RazmStr, the
        /// archiving code and every settings path, so it must not be null.
        /// </summary>
        public PenClass(DeviceVariables ParentDevice, string name)
        {
            this.ParentDevice = ParentDevice;
            Name = name;
            width = 1;
            // color is still 0 at this point, so a new pen always starts with ColorList[0] until
            // Set_color changes it.
            wPen = new PenVALMETRA(Constants_Enums.ColorList[color], width);
            Calc = "0";
            Func = new FuncCalc();
            ErrorObject = new NamesClass();
            MaxUstCount = 20;										//строк в списке уставок меню
            Ust = new ArrayList();
            Trend = new ArrayList();
            Data = new ArrayList();
            arDB = new ArrayList();
            arDBF = new ArrayList();
            TmpArray = new ArrayList();
            MaxVal = 100;
            // MinVal is 0 by default, so this gives Delta = 100 / 16 = 6.25, and the Delta setter
            // sets dVal to 6.25 / 16 = 0.390625.
            Delta = (MaxVal - MinVal)/16;
        }
        //---
        public void Set_Razm(Byte val)
        {
            // Out-of-range codes are clamped to the last RazmRus index rather than rejected;
            // Razm_new is raised on every call, even when the value stays the same.
            if (val >= Constants_Enums.RazmRus.Length)
                val = (Byte)(Constants_Enums.RazmRus.Length - 1);
            Razm = val;
            Razm_new = true;
        }
        //---
        //---
        public Byte Get_Razm()
        {
            return Razm;
        }
        //---
        //---
        public void Set_RazmStr(string val)
        {
            // Empty text and text equal to the stored one are ignored; otherwise Razm becomes
            // 0xff, which makes RazmStr return this text. Passing the same text again after
            // Set_Razm therefore keeps the table unit.
            if ((val != pRazmStr) && (val.Length > 0))
            {
                pRazmStr = val;
                Razm = 0xff;
                Razm_new = true;
            }
        }
        //---
        public string Get_RazmStr()
        {
            return RazmStr;
        }
        //--- 
        public string RazmStr
        {
            get
            {
                // Resolution order: 0xff selects the custom text. Otherwise Language 0 reads
                // RazmRus and Language 1 reads RazmEng. Any other language, or a code beyond the
                // table, falls back to the custom text, which may still be null.
                if (Razm == 0xff)
                    return pRazmStr;
                if ((ParentDevice.Language == 0) && (Razm < Constants_Enums.RazmRus.Length))
                    return Constants_Enums.RazmRus[Razm];
                else if ((ParentDevice.Language == 1) && (Razm < Constants_Enums.RazmEng.Length))
                    return Constants_Enums.RazmEng[Razm];
                return pRazmStr;
            }
        }
        //---
        public void Set_color(Byte val)
        {
            // Clamps like Set_Razm and updates wPen at once, so Get_Color reports the new colour
            // immediately.
            if (val >= Constants_Enums.ColorList.Length)
                val = (Byte)(Constants_Enums.ColorList.Length - 1);
            color = val;
            wPen.Color = Constants_Enums.ColorList[color];
        }
        //---
        public Byte Get_color()
        {
            return color;
        }
        //---
        public Color Get_Color()
        {
            return wPen.Color;
        }
        //---
        //---
        public void Set_width(string val)
        {
            Byte e = 0;
            int k = 0;
            k = StrToInt(val, out e);
            // Only widths 1 to 5 that parse cleanly are applied; anything else leaves both width
            // and wPen.Width unchanged.
            if ((k > 0) && (k < 6) && (e == 0))
            {
                wPen.Width = k;
                width = k;
            }
        }
        //---
        public string Getstr_width()
        {
            return width.ToString();
        }
        //---
        //---
        public void Set_Calc(string val)
        {
            // Locked on the pen, the same lock RefreshPenValues holds while it evaluates Func, so
            // a formula swap cannot happen in the middle of an evaluation.
            lock (this)
            {
                // An empty formula is ignored. Otherwise the change is logged with the old and the
                // new text before Calc and Func receive the new formula.
                if (val.Length > 0)
                {
                    Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(this.Name + "->Изменена формула пера: " + Calc + " >> " + val, 0));
                    Calc = val;
                    Func.Function = val;
                }
            }
        }
        //---
        public string Get_Calc()
        {
            return Calc;
        }
        //---
        //---
        public double cValue
        {
            get
            {
                return pValue;
            }
            set
            {
                // Everything inside this block runs only when the value actually changes. The
                // registration blocks after it run on every assignment, so each poll adds to the
                // period's min, max and average even while the value is steady.
                if (pValue != value)
                {
                    //Определение направления изменения значения
                    if (pValue > value)
                        Direction = false;
                    else
                        Direction = true;
                    //---
                    pValue = value;
                    //---
                    if (State == 0)
                    {
                        // Session extremes widen only while State is 0. RefreshPenValues sets the
                        // error code before it assigns a value, so the -11111 it writes after a
                        // failed evaluation never reaches MaxValue or MinValue.
                        if (value > MaxValue)
                            MaxValue = value;
                        //---
                        if (value < MinValue)
                            MinValue = value;
                    }
                    //--
                    switch (DType)
                    {
                        // Discrete state by DType. 0 is true for any non-zero value, 1 only for
                        // positive values, and 2 only for negative values; any other DType leaves
                        // DiskrValue unchanged. For example, -3 gives true for DType 0 and 2 and
                        // false for DType 1.
                        case 0:
                            if ((value > 0) || (value < 0))
                                DiskrValue = true;
                            else
                                DiskrValue = false;
                            break;
                        case 1:
                            if (value > 0)
                                DiskrValue = true;
                            else
                                DiskrValue = false;
                            break;
                        case 2:
                            if (value < 0)
                                DiskrValue = true;
                            else
                                DiskrValue = false;
                            break;
                    }
                    // Both flags are raised on every change of the raw value, regardless of the
                    // rounding check that follows.
                    Value_new = true;
                    gValue_new = true;
                    // For example, zn = 2 and value 3.14159 give cmprval 3.14. tValue_new is
                    // raised only when this rounded number differs from the stored one.
                    double cmprval = Math.Round(value, zn);
                    if (tValue != cmprval)
                    {
                        tValue = cmprval;
                        tValue_new = true;
                    }
                    //--
                    LineState = 0;
                }
                //Регистрация
                if ((ArchivationEnable == 1) && (ParentDevice.RegOnLine) && (!ParentDevice.RegOnLineF))	//регистрация разрешена и нормальный режим работы
                {
                    // Normal registration: elapsed time since StartTime, taken from
                    // ParentDevice.Now_Time. A negative span means the clock went back, so
                    // StartTime restarts at now; the negative span is still the one compared
                    // below, so for a non-negative Period nothing is written on that call.
                    tsTimeOut = ParentDevice.Now_Time - StartTime;
                    if (tsTimeOut.Ticks < 0)
                        StartTime = ParentDevice.Now_Time;
                    // A record is due once at least Period has passed since StartTime. With Period
                    // zero, a record is due on every assignment, subject to compression.
                    if (tsTimeOut.CompareTo(Period) >= 0)		//делать архивацию с учетом времени между записями
                    {
                        StartTime = ParentDevice.Now_Time;
                        //---добавление записи
                        lock (this.arDB.SyncRoot)
                        {
                            bool writementValue = true;//признак необходимости записи
                            bool timeBack = false;     //признак перевода часов назад
                            if (arDB.Count > 0)
                            {
                                // With CompressDataEnable = 1, a record whose value and error code
                                // both equal the last stored record is dropped, so a steady signal
                                // leaves one record until it changes.
                                if (ParentDevice.CompressDataEnable == 1)
                                {
                                    if ((((PenData)arDB[arDB.Count - 1]).Value == ValToDB) &&
                                       (((PenData)arDB[arDB.Count - 1]).Error == ErrOnPer))
                                        writementValue = false;
                                }
                                //---
                                if (((PenData)arDB[arDB.Count - 1]).DT > StartTime)
                                    timeBack = true;
                            }
                            if (writementValue)
                            {
                                // timeBack means the last stored record is newer than the new
                                // timestamp. A separator record is then appended first, carrying
                                // the last record's time, value -11111 and error 192, before the
                                // earlier-stamped record.
                                if (timeBack)
                                    arDB.Add(new PenData(((PenData)arDB[arDB.Count - 1]).DT, -11111, 192));
                                arDB.Add(new PenData(StartTime, ValToDB, ErrOnPer));
                            }
                            // Oldest records are removed until at most 300 remain; TrimToSize then
                            // releases the spare capacity of the list.
                            while (arDB.Count > 300)
                                arDB.RemoveAt(0);
                            arDB.TrimToSize();
                        }
                        //---
                        MinValOnPer = value;
                        // A new period starts from the current value: min, max and sum all equal
                        // it with count 1, and the error latch starts from the current State.
                        MaxValOnPer = value;
                        EqalValOnPer = value; EqalValCount = 1;
                        pErrOnPer = State;
                    }
                    else //Определение минимального и максимального значения пера за пероид регистрации
                    {
                        // Between records the period statistics accumulate. For example, values
                        // 10, 20 and 30 give MinValOnPer 10, MaxValOnPer 30, EqalValOnPer 60 and
                        // EqalValCount 3, which ValToDB turns into an average of 20.
                        if (value < MinValOnPer) MinValOnPer = value;
                        if (value > MaxValOnPer) MaxValOnPer = value;
                        EqalValOnPer += value; EqalValCount++;
                        // The latch only moves to a non-zero State, so once set it stays set until
                        // the next record starts a new period.
                        if (State != 0) pErrOnPer = State;
                    }
                }
                else
                {
                    // Outside normal registration the statistics are pinned to the current value
                    // on each call, so the first record after registration resumes does not
                    // include values from before it.
                    MinValOnPer = MaxValOnPer = EqalValOnPer = value; EqalValCount = 1;
                    pErrOnPer = State;
                }

                //Регистрация при сбое
                if (ArchivationEnable == 1)														//регистрация данных разрешена
                {
                    // Fault registration is independent of the branch above: it runs while
                    // RegOnLineF is set or DataAlarmSaveF is 1. With DataAlarmSaveF 1, RegOnLine
                    // set and RegOnLineF clear, both branches record in the same call.
                    if ((ParentDevice.RegOnLineF) || (ParentDevice.DataAlarmSaveF == 1))					//если аварийный режим работы
                    {
                        //Буферизация данных для записи
                        tsTimeOutF = ParentDevice.Now_Time - StartTimeF;
                        // Same clock-back handling as the normal branch, applied to StartTimeF.
                        if (tsTimeOutF.Ticks < 0)
                            StartTimeF = ParentDevice.Now_Time;
                        if (tsTimeOutF.CompareTo(PeriodF) >= 0)
                        {
                            StartTimeF = ParentDevice.Now_Time;
                            //---
                            lock (this.arDBF.SyncRoot)
                            {
                                // Fault records always store the instant value as float together
                                // with the current State, not the DataToDB selection; compression
                                // compares both against the last arDBF entry.
                                bool writementValue = true;
                                if (ParentDevice.CompressDataEnable == 1)
                                {
                                    if (arDBF.Count > 0)
                                        if (((PenData)arDBF[arDBF.Count - 1]).Value == (float)pValue)
                                            if (((PenData)arDBF[arDBF.Count - 1]).Error == State)
                                                writementValue = false;
                                }
                                //---
                                if (writementValue)
                                    arDBF.Add(new PenData(StartTimeF, (float)pValue, State));
                                // Keeps the newest 300 fault records, like arDB.
                                while (arDBF.Count > 300)
                                    arDBF.RemoveAt(0);
                                arDBF.TrimToSize();
                            }
                        }
                    }
                }
                //---
            }
        }
        //---
        public string GetError()
        {
            // Maps State to a short display label. Codes 1, 3 and 99 have their own texts; 0, 2
            // and every other code return the generic error text.
            switch (State)
            {
                case 1:
                    return "-AL-";
                case 3:
                    return "Обрыв";
                case 99:
                    return "Связь";
                case 2:
                default:
                    return "Ошибка";
            }
        }
        //---
        public Byte cError
        {
            get
            {
                return State;
            }
            set
            {
                // Locked on the pen. RefreshPenValues already holds this lock when it assigns
                // cError; C# locks are re-entrant for the same thread, so that nested entry does
                // not block.
                lock (this)
                {
                    // An unchanged code does nothing, so the error event and Error_new fire once
                    // per transition, not once per poll.
                    if (State != value)
                    {
                        // After storing the code, ErrorObject.pValue becomes 1 for any non-zero
                        // code and 0 for 0, and ErrorObject.State is reset to 0.
                        State = value;
                        //---
                        if (State > 0)
                            ErrorObject.pValue = 1;
                        else
                            ErrorObject.pValue = 0;
                        //---
                        ErrorObject.State = 0;
                        //---
                        int x = 0;
                        // Codes below 100 are raised with event type 1, and codes 100 and above
                        // with type 3; the message text comes from Func.LastError. Returning to 0
                        // raises no error event.
                        if (State < 100)
                            x = 1;
                        else
                            x = 3;
                        //---
                        if (State != 0)
                            Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(Name + "->" + Func.LastError, x));

                        Error_new = true;
                    }
                }
            }
        }
        //---
        public void Set_DType(byte val)
        {
            // Unlike the other clamping setters, an out-of-range type falls back to 0 rather than
            // to the last table entry.
            if (val >= Constants_Enums.DTypeList.Length)
                val = 0;
            DType = val;
        }
        //---
        public byte Get_DType()
        {
            return DType;
        }
        //---
        public string Getstr_DType()
        {
            return Constants_Enums.DTypeList[DType];
        }
        //---
        //---
        public bool DiskrValue
        {
            get
            {
                return cpDiskrValue;
            }
            set
            {
                // Raises DiskrValue_new only on a real change; MaxValue and MinValue below follow
                // the same change-only pattern.
                if (cpDiskrValue != value)
                {
                    cpDiskrValue = value;
                    DiskrValue_new = true;
                }
            }
        }
        //---
        //---
        public double MaxValue
        {
            get
            {
                return cpMaxValue;
            }
            set
            {
                if (cpMaxValue != value)
                {
                    cpMaxValue = value;
                    MaxValue_new = true;
                }
            }
        }
        //---
        //---
        public double MinValue
        {
            get
            {
                return cpMinValue;
            }
            set
            {
                if (cpMinValue != value)
                {
                    cpMinValue = value;
                    MinValue_new = true;
                }
            }
        }
        //---
        //---
        public void MaxMinClr()
        {
            // Restarts the session extremes at the current raw value; each setter raises its _new
            // flag if the value differs.
            MaxValue = MinValue = pValue;
        }
        //---
        private Byte ErrOnPer
        {
            get
            {
                // With DataToDB 0 (instant value), the current State is archived. For min, max or
                // average, the latched period state is used, so the error code matches the kind of
                // value ValToDB writes.
                Byte val = DataToDB;

                if (val == 0) return State; //состояние пера
                return pErrOnPer;           //состояние пера за период
            }
        }
        //---
        //---
        public void Set_zn(string val)
        {
            Byte e = 0;
            int k = 0;
            k = StrToInt(val, out e);
            // Accepts 0 to 5 decimal places; other numbers and parse failures leave zn unchanged.
            if ((k >= 0) && (k < 6) && (e == 0))
                zn = (Byte)k;
        }
        //---
        public string Getstr_zn()
        {
            return zn.ToString();
        }
        //---
        public void Set_MaxVal(string val)
        {
            Byte e = 0;
            double k = 0;
            k = StrToFloat(val, out e);
            // The new upper limit must parse, differ from the current value and be strictly above
            // the current MinVal; otherwise nothing changes and no event is logged.
            if ((e == 0) && (k != MaxVal))
            {
                if (k <= MinVal)
                    return;
                Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(this.Name + "->Изменён верхний предел шкалы: " + MaxVal.ToString() + " >> " + k.ToString(), 0));
                MaxVal = k;
                gistMaxVal_new = true;
                grafMaxVal_new = true;
                // For example, MinVal 0 and a new MaxVal of 160 give Delta 10, and through the
                // Delta setter dVal 0.625.
                Delta = (MaxVal - MinVal)/16;
            }
        }
        //---
        public string Getstr_MaxVal()
        {
            return MaxVal.ToString();
        }
        //---
        //---
        public void Set_MinVal(string val)
        {
            Byte e = 0;
            double k = 0;
            k = StrToFloat(val, out e);
            if ((e == 0) && (k != MinVal))
            {
                // The new lower limit must stay strictly below the current MaxVal at the time of
                // the call; LoadSettings applies MaxVal first and then MinVal, each checked
                // against the other's value at that moment.
                if (k >= MaxVal)
                    return;
                Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(this.Name + "->Изменён нижний предел шкалы: " + MinVal.ToString() + " >> " + k.ToString(), 0));
                MinVal = k;
                gistMinVal_new = true;
                grafMinVal_new = true;
                Delta = (MaxVal - MinVal)/16;                
            }
        }
        //---
        public string Getstr_MinVal()
        {
            return MinVal.ToString();
        }
        //---
        public void Set_MaxVar(string val)
        {
            Byte e = 0;
            double k = StrToFloat(val, out e);
            // 0 to just below 10000; 0 switches the jump filter in RefreshPenValues off.
            if ((k >= 0) && (k < 10000) && (e == 0))
                MaxVar = k;
        }
        //---
        public string Getstr_MaxVar()
        {
            return MaxVar.ToString();
        }
        //---
        public void Set_MaxSkip(string val)
        {
            Byte e = 0;
            int k = StrToInt(val, out e);
            // 0 to 5; with 0, a jump is never held back even when MaxVar is set.
            if ((k >= 0) && (k < 6) && (e == 0))
                MaxSkip = (Byte)k;
        }
        //---
        public string Getstr_MaxSkip()
        {
            return MaxSkip.ToString();
        }
        //---
        public void Set_GMode(Byte val)
        {
            // Out-of-range modes are clamped to the last OnOff index; GMode_new is raised on every
            // call.
            if (val >= Constants_Enums.OnOff.Length)
                val = (Byte)(Constants_Enums.OnOff.Length - 1);
            GMode = val;
            GMode_new = true;
        }
        //---
        public Byte Get_GMode()
        {
            return GMode;
        }
        //---
        public string Getstr_GMode()
        {
            return Constants_Enums.OnOff[GMode];
        }
        //---
        public void Set_ArchivationEnable(Byte val)
        {
              // An unchanged setting returns before any clamping. Every other call appends a
              // marker record (value -11111, error 191) at the current device time to arDB, so the
              // archive shows where registration was switched; then it stores the clamped value.
              if (val == ArchivationEnable)
                  return;
              if (val >= Constants_Enums.OnOff.Length)
                  val = (Byte)(Constants_Enums.OnOff.Length - 1);
              lock (this.arDB.SyncRoot)
              {
                  arDB.Add(new PenData(ParentDevice.Now_Time, -11111, 191)); //неуказанная ошибка пера
                  while (arDB.Count > 300)
                      arDB.RemoveAt(0);
                  arDB.TrimToSize();
              }
            ArchivationEnable = val;
        }
        //---
        public Byte Get_ArchivationEnable()
        {
            return ArchivationEnable;
        }
        //---
        public string Getstr_ArchivationEnable()
        {
            return Constants_Enums.OnOff[ArchivationEnable];
        }
        //---
        public void Set_Period(TimeSpan val)
        {
            Period = val;
        }
        //---
        public TimeSpan Get_Period()
        {
            return Period;
        }
        //---
        public string Getstr_Period()
        {
            string s = "";
            // Formats the period as HH:MM:SS with two-digit fields. Days are not shown: 1 day, 2
            // h, 5 min, 7 s gives "02:05:07".
            if (Period.Hours < 10) s = s + "0" + Period.Hours.ToString() + ":";
            else s = s + Period.Hours.ToString() + ":";
            if (Period.Minutes < 10) s = s + "0" + Period.Minutes.ToString() + ":";
            else s = s + Period.Minutes.ToString() + ":";
            if (Period.Seconds < 10) s = s + "0" + Period.Seconds.ToString();
            else s = s + Period.Seconds.ToString();
            return s;
        }
        //---
        public void Set_PeriodF(TimeSpan val)
        {
            PeriodF = val;
        }
        //---
        public TimeSpan Get_PeriodF()
        {
            return PeriodF;
        }
        //---
        public string Getstr_PeriodF()
        {
            string s = "";
            // Same HH:MM:SS formatting as Getstr_Period, applied to PeriodF.
            if (PeriodF.Hours < 10) s = s + "0" + PeriodF.Hours.ToString() + ":";
            else s = s + PeriodF.Hours.ToString() + ":";
            if (PeriodF.Minutes < 10) s = s + "0" + PeriodF.Minutes.ToString() + ":";
            else s = s + PeriodF.Minutes.ToString() + ":";
            if (PeriodF.Seconds < 10) s = s + "0" + PeriodF.Seconds.ToString();
            else s = s + PeriodF.Seconds.ToString();
            return s;
        }
        //---
        public void Set_DataToDB(Byte val)
        {
            // Out-of-range codes are clamped to the last entry of the DataToDB table.
            if (val >= Constants_Enums.DataToDB.Length)
                val = (Byte)(Constants_Enums.DataToDB.Length - 1);
            DataToDB = val;
        }
        //---
        public Byte Get_DataToDB()
        {
            return DataToDB;
        }
        //---
        public string Getstr_DataToDB()
        {
            return Constants_Enums.DataToDB[DataToDB];
        }
        //---
        //---
        public float ValToDB
        {
            get
            {
                // Value written into arDB according to DataToDB: the instant value, or the period
                // minimum, maximum or average, all as float. For the three period kinds, a period
                // with any error yields -11111 instead, and an average over zero samples gives 0.
                switch (DataToDB)
                {
                    case 0:												//Текущее значение
                        return (float)pValue;
                    case 1:												//Минимальное значение
                        if (pErrOnPer != 0) return -11111;
                        return (float)MinValOnPer;
                    case 2:												//Максимальное значение
                        if (pErrOnPer != 0) return -11111;
                        return (float)MaxValOnPer;
                    case 3:												//среднее значение
                        if (pErrOnPer != 0) return -11111;
                        float x = 0;
                        if (EqalValCount > 0) x = (float)(EqalValOnPer / EqalValCount);
                        return x;
                    default:
                        return 0;
                }
            }
            // Assignments are discarded; the value is always derived from DataToDB and the period
            // statistics.
            set
            {
                //Ignor;
            }
        }
        //---
        //---
        //---
        public float ValueOnPixel
        {
            set
            {
                // Negative pixel values are stored as 0.
                if (value < 0) value = 0;
                pValueOnPixel = value;
            }
            get
            {
                return pValueOnPixel;
            }
        }
        //---
        //---
        public int x
        {
            set
            {
                // Negative coordinates are stored as 0; y below does the same.
                if (value < 0) value = 0;
                X = value;
            }
            get
            {
                return X;
            }
        }
        public int y
        {
            set
            {
                if (value < 0) value = 0;
                Y = value;
            }
            get
            {
                return Y;
            }
        }
        //---
        //---		
        public double Delta
        {
            set
            {
                // Keeps dVal at one sixteenth of Delta. The constructor and the limit setters set
                // Delta itself to one sixteenth of the scale range.
                pDelta = value;
                dVal = pDelta / 16;
            }
            get
            {
                return pDelta;
            }
        }
        //---
        public void RefreshPenValues(bool TestMode)
        {
            // One poll step. Outside TestMode, the value is recomputed under the pen lock; then
            // every setpoint and trend receives the resulting cValue. In TestMode only the second
            // part runs, so setpoints and trends see whatever cValue already holds.
            bool fl;
            double tmp = 0;
            
			if (!TestMode)
			{
				lock (this)
				{
					// Func reports failure through fl, and the matching code is then read from
					// Func.LastErrorCode.
					tmp = Func.GetFuncResult(out fl); //Вычисление пера
					if (fl)									//Были ошибки при вычислении
					{
						// The error is set before the value, so the cValue setter already sees a
						// non-zero State and keeps -11111 out of the extremes; setpoints and
						// trends also skip the -11111 value.
						cError = Func.LastErrorCode;
						cValue = -11111;
					}
					else									//Вычисление успешно
					{
						// Скачок больше MaxVar за цикл опроса пропускается, но не более MaxSkip раз подряд
						if ((State == 0) && (MaxVar > 0) && (Math.Abs(tmp - pValue) > MaxVar) && (SkipCount < MaxSkip))
						{
							// Example: MaxVar 5, MaxSkip 2, last value 50, new results 60, 61, 62.
							// The first two are replaced by 50 (SkipCount 1, then 2); the third is
							// accepted because SkipCount has reached MaxSkip, and SkipCount
							// returns to 0. Right after an error, State is non-zero, so the first
							// good value passes unfiltered.
							SkipCount++;
							tmp = pValue;
						}
						else
							SkipCount = 0;
						// Clearing the error before assigning the value lets the cValue setter
						// update the session extremes for this value.
						cError = 0;
						cValue = tmp;
					}
				}
				
			}
			
			//---Расчет уставок
            lock (this.Ust.SyncRoot)
                foreach (PenClass.UstClass tmpObj in Ust)
                     tmpObj.RefreshUstEvent(cValue);
            //---
            //---Расчет тренда
			lock (this.Trend.SyncRoot)
				foreach (PenClass.TrendClass tmpObj in Trend)
					tmpObj.RefreshTrendEvent(cValue);
		}

        //---
        public void AddData(int i, int j)
        {
            lock (this)
            {
				// Negative indices are rejected without any event.
				if (j<0 || i<0) return;

                // The DataClass constructor interprets i and j: i below the peripheral count
                // selects a peripheral channel, and a larger i selects an output of a pen.
                Data.Add(new PenClass.DataClass(i, j, ParentDevice));
                Data.TrimToSize();
                // Binds the new entry to Func as D<n>, where n is the new count, so the first
                // entry is D1 and the second D2.
                Func.AddParam("D" + Data.Count.ToString(), ((PenClass.DataClass)Data[Data.Count - 1]).GetNamesObject());
            }
        }
        //---
        //---
        public void RemoveDataAt(int index)
        {
            lock (this)
            {
                // Func.DelParam(index) is called before the bounds check; the entry itself is then
                // marked Deleted and removed from Data.
                Func.DelParam(index);
                if (index >= Data.Count)
                    return;
                ((PenClass.DataClass)(Data[index])).Deleted = true;
                Data.RemoveAt(index);
            }
        }
        //---
        //---
        public void AddUst(string need)
        {
            Byte Index = 0;
            bool NameOk = true;
            int IndexI = 0;
            int TmpIndex = 0;
            // Builds the name "Уставка N": N starts at the count plus 1 and is raised, with a full
            // rescan each time, until no setpoint has that name. The code is the largest existing
            // Index plus 1. With setpoints "Уставка 1" and "Уставка 3" (codes 1 and 3), N = 3 is
            // taken, so the new setpoint is "Уставка 4" with code 4.
            lock (this.Ust.SyncRoot)
            {
                NameOk = true;
                IndexI = 0;
                Index = (Byte)(Ust.Count + 1);
                string name = "Уставка " + Index.ToString();
                while (NameOk == true)
                {
                    NameOk = false;
                    foreach (PenClass.UstClass tmpObj in Ust)
                    {
                        if (tmpObj.Name == name)
                        {
                            Index++;
                            name = "Уставка " + Index.ToString();
                            NameOk = true;
                            break;
                        }
                    }

                }
                foreach (PenClass.UstClass tmpObj in Ust)     //Поиск наибольшего кода уставки
                    if (tmpObj.Index > IndexI) IndexI = tmpObj.Index;
                IndexI++;     //получили следующий не используемый код уставки
                // Index is the folder name used by the setpoint's SaveSettings, LoadSettings and
                // DeleteSettings; the pen's LoadSettings overwrites it with the folder number it
                // found.
                TmpIndex = Ust.Add(new PenClass.UstClass(this, name));
                ((PenClass.UstClass)Ust[TmpIndex]).Index = IndexI;
                Ust.TrimToSize();
                Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(Name + "->Добавлена уставка: " + name + ".", 0));
            }
        }
        //---
        //---
        public void AddTrend(string need)
        {
            //---
            Byte Index = 0;
            bool NameOk = true;
            int IndexI = 0;
            int TmpIndex = 0;
            // Same naming and code scheme as AddUst, with the name "Тренд N" and codes taken from
            // the Trend list.
            lock (this.Trend.SyncRoot)
            {
                NameOk = true;
                IndexI = 0;
                Index = (Byte)(Trend.Count + 1);
                string name = "Тренд " + Index.ToString();
                while (NameOk == true)
                {
                    NameOk = false;
                    foreach (PenClass.TrendClass tmpObj in Trend)
                    {
                        if (tmpObj.Name == name)
                        {
                            Index++;
                            name = "Тренд " + Index.ToString();
                            NameOk = true;
                            break;
                        }
                    }

                }
                foreach (PenClass.TrendClass tmpObj in Trend)     //Поиск наибольшего кода тренда
                    if (tmpObj.Index > IndexI) IndexI = tmpObj.Index;
                IndexI++;     //получили следующий не используемый код тренда
                TmpIndex = Trend.Add(new PenClass.TrendClass(this, name));
                ((PenClass.TrendClass)Trend[TmpIndex]).Index = IndexI;
                Trend.TrimToSize();
                Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(Name + "->Добавлен тренд: " + name + ".", 0));
            }
            //---
        }
        //---
        public void SetDeleted()
        {
            // Marks the pen, every owned setpoint, trend and data entry, and ErrorObject as
            // Deleted, then empties the lists. DataClass.deleted() of any entry that still refers
            // to this pen or its children then returns true.
            lock (this)
            {
                Deleted = true;
                lock (this.Ust.SyncRoot)
                {
                    foreach (NamesClass obj in Ust)
                        obj.Deleted = true;
                    Ust.Clear();
                }
                lock (this.Trend.SyncRoot)
                {
                    foreach (NamesClass obj in Trend)
                        obj.Deleted = true;
                    Trend.Clear();
                }
                lock (this.Data.SyncRoot)
                {
                    foreach (NamesClass obj in Data)
                        obj.Deleted = true;
                    Data.Clear();
                }
                ErrorObject.Deleted = true;
            }
        }
        //---
        //---
        public bool LoadSettings()
        {
            string s = "";
            StreamReader FILE = null;
            Byte Err = 0;
            Byte byteval = 0;
            Byte Count = 0;
            int ik = 0;
            int j = 0;
            string[] mas;
            ArrayList TmpStrings = new ArrayList();
            // Folder layout: <PrjDir><PrjName>\Pens\<Index>\Pen.rmt, with setpoints under
            // Settings\<code>, trends under Trends\<code> and data outputs under
            // PenData\<position>.
            string path = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Pens\\" + Index.ToString();
            bool res = true;
            // A missing pen folder returns false without an event; a missing Pen.rmt inside an
            // existing folder raises an error event.
            if (!Directory.Exists(path)) return false;
            try
            {
                if (!File.Exists(path + "\\Pen.rmt"))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл пера не найден. Загрузка настроек невозможна.", 0));
                    return false;
                }
                FILE = new StreamReader(path + "\\Pen.rmt");
                // Lines are read in the fixed order written by SaveSettings: Name, Razm, RazmStr,
                // color, width, Calc, DType, zn, MaxVal, MinVal, GMode, ArchivationEnable, Period
                // h/m/s, PeriodF h/m/s, DataToDB, MaxVar, MaxSkip. A line that fails to parse keeps
                // the current value.
                Set_Name(FILE.ReadLine());
                //---
                s = FILE.ReadLine();
                // A Razm line of 255 marks a custom unit: Set_Razm is skipped, and the next line
                // is later passed to Set_RazmStr, which sets Razm to 0xff itself. For any other
                // code, the RazmStr line is read and discarded.
                byteval = StrToByte(s, out Err);
                if (Err == 0)
                {
                    if (byteval < 255)
                        Set_Razm(byteval);
                }

                //---
                s = FILE.ReadLine();
                // Tests the value parsed from the Razm line just above.
                if (byteval == 255)
                    Set_RazmStr(s);
                //---
                s = FILE.ReadLine();
                byteval = StrToByte(s, out Err);
                if (Err == 0)
                    Set_color(byteval);
                //---
                Set_width(FILE.ReadLine());
                // Goes through Set_Calc, so loading also logs a formula-change event and updates
                // Func.
                Set_Calc(FILE.ReadLine());

                //---
                s = FILE.ReadLine();
                byteval = StrToByte(s, out Err);
                if (Err == 0)
                    Set_DType(byteval);
                //---
                Set_zn(FILE.ReadLine());
                //---
                Set_MaxVal(FILE.ReadLine());
                // MaxVal is applied before MinVal, and each is checked against the other's value
                // at the moment of the call.
                Set_MinVal(FILE.ReadLine());
                //---
                s = FILE.ReadLine();
                byteval = StrToByte(s, out Err);
                if (Err == 0)
                    Set_GMode(byteval);
                //Регистрация тренда
                s = FILE.ReadLine();
                byteval = StrToByte(s, out Err);
                // When the loaded value differs from the current one, Set_ArchivationEnable
                // appends its marker record to arDB.
                if (Err == 0)
                    Set_ArchivationEnable(byteval);
                //---
                //---
                int hours_, minuts_, secs_;
                // Period and PeriodF are stored as separate hour, minute and second lines; a line
                // that fails to parse counts as 0.
                s = FILE.ReadLine();
                hours_ = StrToInt(s, out Err);
                if (Err != 0) hours_ = 0;
                s = FILE.ReadLine();
                minuts_ = StrToInt(s, out Err);
                if (Err != 0) minuts_ = 0;
                s = FILE.ReadLine();
                secs_ = StrToInt(s, out Err);
                if (Err != 0) secs_ = 0;
                Set_Period(new TimeSpan(hours_, minuts_, secs_));

                s = FILE.ReadLine();
                hours_ = StrToInt(s, out Err);
                if (Err != 0) hours_ = 0;
                s = FILE.ReadLine();
                minuts_ = StrToInt(s, out Err);
                if (Err != 0) minuts_ = 0;
                s = FILE.ReadLine();
                secs_ = StrToInt(s, out Err);
                if (Err != 0) secs_ = 0;
                Set_PeriodF(new TimeSpan(hours_, minuts_, secs_));
                //---
                s = FILE.ReadLine();
                byteval = StrToByte(s, out Err);
                if (Err == 0)
                    Set_DataToDB(byteval);
                Set_MaxVar(FILE.ReadLine());
                Set_MaxSkip(FILE.ReadLine());
                //---
                //уставки
                Ust.Clear();
                // Setpoints are rebuilt from the subfolders of Settings. Each folder name that
                // parses as an integer becomes a code; for each code, AddUst creates an entry, its
                // Index is replaced by the code, and UstClass.LoadSettings reads its file. Folders
                // with non-numeric names are ignored.
                if (Directory.Exists(path + "\\Settings"))
                {
                    mas = Directory.GetDirectories(path + "\\Settings");
                    Count = (Byte)(mas.Length);
                    // AddUst takes Ust.SyncRoot again from the same thread; C# locks are
                    // re-entrant, so this nesting does not block.
                    lock (this.Ust.SyncRoot)
                    {
                        if (Count > 0)
                        {
                            TmpStrings.Clear();
                            for (ik = 0; ik < Count; ik++)
                            {
                                // Keeps only the last path segment, accepting either slash style,
                                // so only the folder name is parsed.
                                j = mas[ik].LastIndexOfAny(@"\/".ToCharArray());
                                if (mas[ik].Length > j + 1)
                                {
                                    mas[ik] = mas[ik].Substring(j + 1);
                                }
                                s = mas[ik];
                                j = StrToInt(s, out Err);
                                if (Err == 0)
                                    TmpStrings.Add(j);
                            }
                            // The codes are boxed ints, so the sort is numeric: folders "10" and
                            // "2" load as 2 then 10.
                            TmpStrings.Sort();
                            foreach (int k in TmpStrings)
                            {
                                // AddUst gives a generated name, and UstClass.LoadSettings then
                                // reads the stored name line from the setpoint's file.
                                AddUst("0");
                                ((PenClass.UstClass)Ust[Ust.Count - 1]).Index = k;
                                ((PenClass.UstClass)Ust[Ust.Count - 1]).LoadSettings();
                            }
                        }
                    }
                }
                //---
                //трнды
                Trend.Clear();
                // Trends are rebuilt from the Trends subfolders in the same way, through AddTrend
                // and TrendClass.LoadSettings.
                if (Directory.Exists(path + "\\Trends"))
                {
                    mas = Directory.GetDirectories(path + "\\Trends");
                    Count = (Byte)(mas.Length);
                    lock (this.Trend.SyncRoot)
                    {
                        if (Count > 0)
                        {
                            TmpStrings.Clear();
                            for (ik = 0; ik < Count; ik++)
                            {
                                j = mas[ik].LastIndexOfAny(@"\/".ToCharArray());
                                if (mas[ik].Length > j + 1)
                                {
                                    mas[ik] = mas[ik].Substring(j + 1);
                                }
                                s = mas[ik];
                                j = StrToInt(s, out Err);
                                if (Err == 0)
                                    TmpStrings.Add(j);
                            }
                            TmpStrings.Sort();
                            foreach (int k in TmpStrings)
                            {
                                AddTrend("0");
                                ((PenClass.TrendClass)Trend[Trend.Count - 1]).Index = k;
                                ((PenClass.TrendClass)Trend[Trend.Count - 1]).LoadSettings();
                            }
                            TmpStrings.Clear();
                        }
                    }
                }
                //---
            }
            catch (Exception ex)
            {
                // Any exception, such as an I/O failure partway through the file, is reported as
                // an error event and makes the result false; fields already applied keep their new
                // values.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров пера " + Name + "." + ex.Message, 0));
                res = false;
            }
            finally
            {
                if (FILE != null) FILE.Close();
            }
            return res;
        }
        //---
        //---
        public bool SaveSettings(bool Allsettings)
        {
            // Data folders are numbered by this counter, so they are named 0, 1, 2 … in list
            // order.
            Byte i = 0;
            StreamWriter FILE = null;
            string path = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Pens\\" + Index.ToString();
            bool res = true;
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                //---
                FILE = new StreamWriter(path + "\\Pen.rmt", false);
                // The line order must match LoadSettings exactly. RazmStr is written through the
                // property, so a table unit is stored as its text in the current language;
                // LoadSettings uses that line only when the Razm line is 255.
                FILE.WriteLine(Name);
				FILE.WriteLine(Razm.ToString());
                FILE.WriteLine(RazmStr);
                FILE.WriteLine(color.ToString());
                FILE.WriteLine(width.ToString());
                FILE.WriteLine(Calc);
                FILE.WriteLine(DType.ToString());
                FILE.WriteLine(zn.ToString());
                FILE.WriteLine(MaxVal.ToString());
                FILE.WriteLine(MinVal.ToString());
                FILE.WriteLine(GMode.ToString());
                FILE.WriteLine(ArchivationEnable.ToString());
                FILE.WriteLine(Period.Hours.ToString());
                FILE.WriteLine(Period.Minutes.ToString());
                FILE.WriteLine(Period.Seconds.ToString());
                FILE.WriteLine(PeriodF.Hours.ToString());
                FILE.WriteLine(PeriodF.Minutes.ToString());
                FILE.WriteLine(PeriodF.Seconds.ToString());
                FILE.WriteLine(DataToDB.ToString());
                FILE.WriteLine(MaxVar.ToString());
                FILE.WriteLine(MaxSkip.ToString());
                //---
               
				path = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Pens\\" + Index.ToString()+"\\PenData";
				// PenData is deleted and recreated on every save, so folders of removed entries do
				// not remain and the positions match the current list.
				if (Directory.Exists(path)) Directory.Delete(path, true);
				Directory.CreateDirectory(path);
				
                //запись выходов
                lock (this.Data.SyncRoot)
                    foreach (PenClass.DataClass tmpObj in Data)
                    {
                        // Each data entry writes into a folder named by its position, which
                        // LoadDataSettings relies on to restore the D1, D2 … order.
                        tmpObj.SaveSettings(path + "\\" + i.ToString());
                        i++;
                    }

					//Сохранение уставок и трендов
					if (Allsettings)
					{
						// Setpoint and trend files are written only when Allsettings is true;
						// Pen.rmt and the data outputs are written on every call.
						lock (this.Ust.SyncRoot)
						for (int j = 0; j < Ust.Count; j++)
							((UstClass)Ust[j]).SaveSettings();

						lock (this.Trend.SyncRoot)
						for (int j = 0; j < Trend.Count; j++)
							((TrendClass)Trend[j]).SaveSettings();
					}
            }
            catch (Exception ex)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров пера " + Name + "." + ex.Message, 0));
                res = false;
            }
            finally
            {
                if (FILE != null)
                {
                    FILE.Flush();
                    FILE.Close();
                }
            }
            return res;
        }
        //--
        //---
        public bool LoadDataSettings()
        {
            Byte i = 0;
            Byte res1 = 0;
            int ik = 0;
            int slash = 0;
            string[] mas;
            string path = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Pens\\" + Index.ToString();
            bool res = true;
            try
            {
                // Returns false without touching Data when there is no PenData folder. Otherwise
                // Data is cleared and Func.ClrParam is called before the outputs are reloaded.
                if (!Directory.Exists(path + "\\PenData")) return false;
                Data.Clear();
                Func.ClrParam();
                //выходы
                if (Directory.Exists(path + "\\PenData"))
                {
                    // Folder names are reduced to their last segment and then matched against "0",
                    // "1", … up to one less than the folder count, so entries return in saved
                    // order. For example, folders 0, 1 and 2 load as D1, D2 and D3; a name outside
                    // that range is not loaded.
                    mas = Directory.GetDirectories(path + "\\PenData");
                    res1 = (Byte)(mas.Length);
                    lock (this.Data.SyncRoot)
                        if (res1 > 0)
                        {
                            for (ik = 0; ik < res1; ik++)
                            {
                                slash = mas[ik].LastIndexOfAny(@"\/".ToCharArray());
                                if (mas[ik].Length > slash + 1)
                                {
                                    mas[ik] = mas[ik].Substring(slash + 1);
                                }
                            }
                            for (i = 0; i < res1; i++)
                            {
                                for (int j = 0; j < res1; j++)
                                {
                                    if (i.ToString() == mas[j])
                                    {
                                        // The parameterless constructor leaves ParentDevice null;
                                        // DataClass.LoadSettings resolves its references through
                                        // MainForm.MForm.Device instead.
                                        Data.Add(new PenClass.DataClass());
                                        ((PenClass.DataClass)Data[Data.Count - 1]).LoadSettings(path + "\\PenData\\" + mas[j]);
                                        // The parameter name comes from the running count, so each
                                        // reloaded entry receives the same D<n> as the position it
                                        // was saved from.
                                        Func.AddParam("D" + Data.Count.ToString(), ((PenClass.DataClass)Data[Data.Count - 1]).GetNamesObject());
                                        break;
                                    }
                                }
                            }
                        }
                }
                Data.TrimToSize();
            }
            catch (Exception ex)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров данных пера " + Name + "." + ex.Message, 0));
                res = false;
            }
            return res;
        }
        //---
        //---
        public void DeleteSettings()
        {
            // Removes the whole pen folder, including the setpoint, trend and data subfolders; a
            // failure is reported as an error event and not thrown.
            string path = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Pens\\" + Index.ToString();
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров пера " + Name + "." + ex.Message, 0));
            }
        }
        //---
        //---
        public void CopyTo(PenClass Dest)
        {
            // Copies configuration only. Name, color, width, Index, setpoints, trends and data
            // outputs are not copied. Fields are assigned directly, so no *_new flags are raised
            // and wPen and Delta keep their previous state.
            Dest.Razm = Razm;
            Dest.pRazmStr = pRazmStr;

            // The formula goes through Set_Calc so that the destination's Func receives it; this
            // also logs a formula-change event on the destination.
            Dest.Set_Calc(Calc);
            Dest.DType = DType;
            Dest.zn = zn;
            Dest.MaxVal = MaxVal;
            Dest.MinVal = MinVal;
            Dest.MaxVar = MaxVar;
            Dest.MaxSkip = MaxSkip;
            Dest.GMode = GMode;
            Dest.ArchivationEnable = ArchivationEnable;
            Dest.Period = Period;
            Dest.PeriodF = PeriodF;
            Dest.DataToDB = DataToDB;
        }
        //---
        //---		деструктор
        ~PenClass()
        {
            // The finalizer runs the same cleanup as Dispose.
            Dispose();
        }
        //---
        //---
        public void Dispose()
        {
            // Releases the drawing pen and empties the setpoint, trend and data lists without
            // marking their items Deleted, which is SetDeleted's job. SuppressFinalize then keeps
            // the finalizer from running this a second time.
            wPen.Dispose();
            Ust.Clear();
            Trend.Clear();
            Data.Clear();
            ErrorObject = null;
            GC.SuppressFinalize(this);
        }
        //---
        //--------------------------------------------------------------------------------------------------------------------------
        //Класс для хранения параметров устаок на пере
        public class UstClass:NamesClass
        {
            /// <summary>
            /// A setpoint of the parent pen. RefreshUstEvent compares each pen value with Value
            /// according to Type, with optional majority voting, hysteresis Gister and a switch-on
            /// delay TimeOut. Every change of Event is logged and, while registration is on,
            /// archived into arDB as SetData records.
            /// </summary>
            public PenClass ParentPen;								//Родитьльское перо
			/// <summary>
			/// Code used as the folder name under Settings; AddUst assigns it, and the pen's
			/// LoadSettings overwrites it with the code found on disk.
			/// </summary>
			public int Index = 0;									//Код уставки
			public int IndexDB = -1;								//Код уставки в базе данных
            public int DirIntS;										//Папка дня архива (ггммдд) для чтения
            public string DBName{get{return Name;}}					//Имя уставки в базе данных
            //---
            public long iR = -1;									//Указатель на запись в /Base/Archiv/Event_Ust/log
            //---
            public long iW = -1;									//Указатель на запись в /Base/Archiv/Data_Ust/log
            //---
            //---
            //--- Параметры вывода и архивации
            bool pEvent
            {
                get
                {
                    return cpEvent;
                }
                set
                {
                    // Runs on every assignment; Event assigns only on a change. It logs event type
                    // 1 when the setpoint trips and 2 when it clears, mirrors the state into
                    // pValue as 1 or 0, resets State and LineState, and appends a SetData record
                    // while normal or fault registration is on.
                    string s;
                    int OutType;
                    if (value)
                    {
                        s = "сработала.";
                        OutType = 1;
                    }
                    else
                    {
                        s = "отключилась.";
                        OutType = 2;
                    }
                    Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPen.Name + "." + Name + "->Уставка " + s, OutType));

                    cpEvent = value;
                    if (cpEvent) pValue = 1;
                    else pValue = 0;
                    State = 0;
                    LineState = 0;


                    // Either registration mode is enough here, unlike the pen's own normal branch,
                    // which requires RegOnLineF to be clear.
                    if ((ParentPen.ParentDevice.RegOnLine)||(ParentPen.ParentDevice.RegOnLineF))
                    {
                        bool writementValue = true;
                        lock (this.arDB.SyncRoot)
                        {
                            // With compression on, a record with the same state as the last one is
                            // dropped; the buffer is then capped at 300 entries.
                            if (ParentPen.ParentDevice.CompressDataEnable == 1)
                            {
                                if (arDB.Count > 0)
                                    if (((SetData)arDB[arDB.Count - 1]).State == value)
                                        writementValue = false;
                            }
                            if (writementValue)
                                arDB.Add(new SetData(ParentPen.ParentDevice.Now_Time, value));
                            while (arDB.Count > 300)
                                arDB.RemoveAt(0);
                            arDB.TrimToSize();
                        }
                    }
                }
            }
            //---
            public bool Event
            {
                get
                {
                    // Reading Event on a setpoint of Type 0 switches a pending true state off, so
                    // that transition is logged and archived during the read.
                    if (Type == 0)
                    {
                        if (pEvent) pEvent = false;
                    }
                    return pEvent;
                }
                set
                {
                    lock (this)
                    {
                        // Type 0 forces false. A real change raises all four change flags
                        // together.
                        if (Type == 0) value = false;
                        if (pEvent != value)
                        {
                            pEvent = value;
                            Event_new = true; dEvent_new = true; gistEvent_new = true; grafEvent_new = true;
                        }
                    }
                }
            }
            [NonSerialized]
            bool cpEvent = false;												//Была сработка уставки
            [NonSerialized]
            public bool Event_new = false;										//Флаг - Event обновленно на графиках и не сохранено
            [NonSerialized]
            public bool dEvent_new = false;										//Флаг - Event обновленно в архиве Data_Ust/log-файле
            [NonSerialized]
            public bool gistEvent_new = false;									//Флаг - Event обновленно в гистограме
            [NonSerialized]
            public bool grafEvent_new = false;									//Флаг - Event обновленно в кривой
            /// <summary>
            /// MajorSelect is a shift register of recent raw comparisons with the newest in bit 0;
            /// as a byte it holds the last 8 samples.
            /// </summary>
            [NonSerialized]
            byte MajorSelect = 0;												//маска для мажоритарной логики

            [NonSerialized]
            bool OldFactEvent = false;											//предыдущее значение сработки уставки

            [NonSerialized]
            bool FactEvent = false;												//Фактическое значение сработки уставки
            //---
            //---
            //--- Параметры уставки
            public double Value = 80;											//Порог для уставки
            public bool gistValue_new = false;									//Флаг - Value обновлено в гистограме
            public bool grafValue_new = false;									//Флаг - Value обновлено в кривой
            public double Gister = 5;											//Гистерезис срабатывания уставки
            public byte Type = 0;												//Тип уставки (0-не вычислять; 1-по верхнему пределу; 2-по нижнему пределу)
            public bool gistType_new = false;									//Флаг - Type обновлено в гистограме
            public bool grafType_new = false;									//Флаг - Type обновлено в кривой
            /// <summary>
            /// 0 disables majority voting; otherwise RefreshUstEvent needs at least Major+1 hits
            /// among the last 2·Major samples.
            /// </summary>
            public byte Major = 0;												//Мажоритарная логика срабатывания уставки
            /// <summary>
            /// Seconds, 0 to 3600 through Set_TimeOut, which also updates the tsTimeOut copy used
            /// by RefreshUstEvent.
            /// </summary>
            public int TimeOut = 0;												//Задержка включения уставки
            public byte Cost = 0;												//Значимость уставки (Constants_Enums.UstCostType)
            public bool SelectedByTest = false;									//Уставка выбрана в режиме теста уставок
            TimeSpan tsTimeOut = TimeSpan.FromSeconds(0);						//Время задержки включения уставки
            /// <summary>
            /// Moment after which a pending trip may switch Event on; RefreshUstEvent sets it on
            /// the first hit after a non-hit.
            /// </summary>
            public DateTime EventTime = Time.GetDateTime();						//Время задержки включения уставки
			

            //---
            //---

            //--Для графиков
            [NonSerialized]
            public int yold = 0;												//ордината на графике терминала
            [NonSerialized]
            int Y = 0;															//ордината на графике в HTML
            [NonSerialized]
            public int xold = 0;												//абцисса на графике терминала
            [NonSerialized]
            int X = 0;															//абцисса на графике в HTML
            //Архив
            public ArrayList arDB = new ArrayList();                            //архивная запись о состоянии долей
            /// <summary>
            /// Seeds arDB with an "off" record at the current device time, so a new setpoint's
            /// archive starts from a known state.
            /// </summary>
            public UstClass(PenClass ParentPen, string name)
            {
                this.ParentPen = ParentPen;
                Name = name;
                lock (arDB.SyncRoot)
                {
                    arDB.Add(new SetData(ParentPen.ParentDevice.Now_Time, false));
                    while (arDB.Count > 300)
                        arDB.RemoveAt(0);
                    arDB.TrimToSize();
                }
            }
            //---
            public int y
            {
                set
                {
                    if (value < 0) value = 0;
                    Y = value;
                }
                get
                {
                    return Y;
                }
            }
            //---
            //---
            public int x
            {
                set
                {
                    if (value < 0) value = 0;
                    X = value;
                }
                get
                {
                    return X;
                }
            }
            //---
            //---
            //---
            public void Set_Value(string val)
            {
                Byte err = 0;
                double k = 0;
                k = StrToFloat(val, out err);
                // Applied only when the text parses and differs from the current threshold; there
                // is no range check, unlike Gister and TimeOut.
                if ((err == 0) && (k != Value))
                {
                    lock (this)
                    {
                        Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPen.Name + "." + Name + "->Изменено значение уставки: " + Value.ToString() + " >> " + k.ToString(), 0));
                        Value = k;
                        gistValue_new = true; grafValue_new = true;
                    }
                }
            }
            //---
            public string Getstr_Value()
            {
                return Value.ToString();
            }
            //---
            //---
            public void Set_Gister(string val)
            {
                Byte err = 0;
                double k = 0;
                k = StrToFloat(val, out err);
                // 0 to just below 10000; the change is logged even when the value stays the same.
                if ((k >= 0) && (k < 10000) && (err == 0))
                {
                    lock (this)
                    {
                        Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPen.Name + "." + Name + "->Изменён гистерезис уставки: " + Gister.ToString() + " >> " + k.ToString(), 0));
                        Gister = k;
                    }
                }
            }
            //---
            public string Getstr_Gister()
            {
                return Gister.ToString();
            }
            //---
            //---
            public void Set_Type(Byte val)
            {
                lock (this)
                {
                    // Out-of-range types fall back to 0. Choosing 0 first switches Event off,
                    // logging and archiving that, before the type change itself is logged.
                    if (val >= Constants_Enums.UstType.Length)
                        val = 0;
                    if (val == 0) Event = false;
                    if (val != Type)
                    {
                        Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPen.Name + "." + Name + "->Изменён тип уставки: " + Constants_Enums.UstType[Type] + " >> " + Constants_Enums.UstType[val], 0));
                        Type = val;
                        gistType_new = true; grafType_new = true;
                    }
                }
            }
            //---
            public Byte Get_Type()
            {
                return Type;
            }
            //---
            public string Getstr_Type()
            {
                return Constants_Enums.UstType[Type];
            }
            //---
            //---
            public void Set_Major(Byte val)
            {
                // Out-of-range values fall back to 0; the change is logged even when the value
                // stays the same.
                if (val >= Constants_Enums.MajorType.Length)
                    val = 0;
                lock (this)
                {
                    Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPen.Name + "." + Name + "->Изменена мажоритарная логика срабатывания уставки: " + Constants_Enums.MajorType[Major] + " >> " + Constants_Enums.MajorType[val], 0));
                    Major = val;
                }
            }
            //---
            public Byte Get_Major()
            {
                return Major;
            }
            //---
            public string Getstr_Major()
            {
                return Constants_Enums.MajorType[Major];
            }
            //---
            public void Set_Cost(Byte val)
            {
                if (val >= Constants_Enums.UstCostType.Length)
                    val = 0;
                Cost = val;
            }
            //---
            public string Getstr_Cost()
            {
                return Constants_Enums.UstCostType[Cost];
            }
            //---
            //---
            public void Set_TimeOut(string val)
            {
                Byte err = 0;
                int k = 0;
                k = StrToInt(val, out err);
                // 0 to 3600 seconds. The TimeSpan copy tsTimeOut is what RefreshUstEvent adds to
                // the current time.
                if ((k >= 0) && (k < 3601) && (err == 0))
                {
                    lock (this)
                    {
                        Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPen.Name + "." + Name + "->Изменена задержка включения уставки: " + TimeOut.ToString() + " с. >> " + k.ToString() + " c.", 0));
                        TimeOut = k;
                        tsTimeOut = TimeSpan.FromSeconds(TimeOut);
                    }
                }
            }
            //---
            public string Getstr_TimeOut()
            {
                return TimeOut.ToString();
            }
            //---
            //---
            public void RefreshUstEvent(double Val)
            {
                // Called once per pen poll with the new pen value. maskValue counts hits in the
                // voting window, and maskSelect walks its bits.
                byte maskValue = 0; //количество сработок в выборке мажоритарной логики
                byte maskSelect = 0; //маска проверяемого бита выборки
                // Type 0 or the -11111 failure value switches the setpoint off and returns before
                // FactEvent or the voting register change.
                if ((Type == 0) || (Val == -11111))
                {
                    Event = false;
                    return;
                }
                // OldFactEvent keeps the previous outcome so the delay logic below can detect the
                // first hit of a new run.
                OldFactEvent = FactEvent;
                lock (this)
                {
                    // Raw comparison. Type 1 (upper limit) hits when Val is at or above Value, and
                    // Type 2 (lower limit) hits when Val is at or below Value. The result enters
                    // MajorSelect as bit 0.
                    if (((Val < Value) && (Type == 1)) || ((Val > Value) && (Type == 2)))
                    {
                        MajorSelect <<= 1;
                        FactEvent = false;
                    }
                    else
                    {
                        MajorSelect <<= 1;
                        MajorSelect |= 0x1;
                        FactEvent = true;
                    }
                    if (Major > 0)
                    { //выборка мажоритарной логики
                        maskValue = 0;
                        maskSelect = 1;
                        // Majority vote over the last 2·Major samples, needing Major+1 hits. With
                        // Major 1, both of the last 2 samples must hit. With Major 2, 3 of the
                        // last 4 must hit: low bits 0111 give 3 hits (true), 0101 give 2 hits
                        // (false).
                        for (int i = 0; i < (Major << 1); i++)
                        {
                            if ((MajorSelect & maskSelect) > 0)
                                maskValue++;
                            maskSelect <<= 1;
                        }
                        if (maskValue >= Major + 1)
                            FactEvent = true;
                        else
                            FactEvent = false;
                    }
                    //Определение срабатывания или включения с учетом задержки по времени
                    if (!FactEvent)
                    {
                        // Hysteresis: once on, the setpoint clears only when the value leaves the
                        // band by Gister. For Type 1 with Value 80 and Gister 5, it trips at 80 or
                        // above, stays on between 75 and 80, and clears below 75.
                        if (Event && (((Val < Value - Gister) && (Type == 1)) || ((Val > Value + Gister) && (Type == 2))))
                            Event = false;
                    }
                    else
                        if (!Event)
                        {
                            // Switch-on delay. The first hit after a non-hit only sets EventTime
                            // to now plus tsTimeOut; later consecutive hits switch Event on once
                            // that time has passed. So even with TimeOut 0, Event turns on at the
                            // second consecutive hit.
                            if (FactEvent != OldFactEvent)
                            {
                                EventTime = ParentPen.ParentDevice.Now_Time + tsTimeOut;
                            }
                            else
                            {
                                if (EventTime <= ParentPen.ParentDevice.Now_Time)
                                    Event = true;
                            }

                        }
                }
            }
			//---
			//---
            public void LoadSettings()
            {
                string s = "";
                StreamReader FILE = null;
                Byte Err = 0;
                Byte byteval = 0;
                // Reads Settings\<Index>\Setting.rmt. A missing folder returns silently, and a
                // missing file raises an error event. Each line goes through its setter, so
                // loading applies the same range checks and logs the same change events.
                string path = Constants_Enums.PrjDir + ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Settings\\" + Index.ToString();

				try
                {
                    if (!Directory.Exists(path))
                    {
                        return;
                    }
                    if (!File.Exists(path + "\\Setting.rmt"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл уставки не найден. Загрузка настроек невозможна.", 0));
                        return;
                    }
                    FILE = new StreamReader(path + "\\Setting.rmt");
                    // Lines are read in the order SaveSettings writes them: Name, Value, Gister,
                    // Type, Major, TimeOut, Cost.
                    Set_Name(FILE.ReadLine());
                    Set_Value(FILE.ReadLine());
                    Set_Gister(FILE.ReadLine());
                    //---
                    s = FILE.ReadLine();
                    byteval = StrToByte(s, out Err);
                    if (Err == 0)
                        Set_Type(byteval);
                    //---
                    s = FILE.ReadLine();
                    byteval = StrToByte(s, out Err);
                    if (Err == 0)
                        Set_Major(byteval);
                    //---
                    Set_TimeOut(FILE.ReadLine());
                    //---
                    s = FILE.ReadLine();
                    byteval = StrToByte(s, out Err);
                    if (Err == 0)
                        Set_Cost(byteval);
                }
                catch (Exception ex)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров уставки " + Name + "." + ex.Message, 0));
                }
                finally
                {
                    if (FILE != null) FILE.Close();
                }
            }
            //---
            //---
            public bool SaveSettings()
            {
                string path = Constants_Enums.PrjDir + ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Settings\\" + Index.ToString();
                StreamWriter FILE = null;
                bool res = true;
                try
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    // File.Create overwrites any existing file, so each save rewrites the whole
                    // setpoint file in the order LoadSettings reads it.
                    FileStream d33 = File.Create(path + "\\Setting.rmt");
                    FILE = new StreamWriter(d33);
                    FILE.WriteLine(Name);
                    FILE.WriteLine(Value.ToString());
                    FILE.WriteLine(Gister.ToString());
                    FILE.WriteLine(Type.ToString());
                    FILE.WriteLine(Major.ToString());
                    FILE.WriteLine(TimeOut.ToString());
                    FILE.WriteLine(Cost.ToString());
                }
                catch (Exception ex)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров уставки " + Name + "." + ex.Message, 0));
                    res = false;
                }
                finally
                {
                    if (FILE != null)
                    {
                        FILE.Flush();
                        FILE.Close();
                    }
                }
                return res;
            }
            //---
            //---
            public void DeleteSettings()
            {
                // Removes only this setpoint's folder; errors are reported as events, not thrown.
                string path = Constants_Enums.PrjDir + ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Settings\\" + Index.ToString();
                try
                {
                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                    }
                }
                catch (Exception ex)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров уставки " + Name + "." + ex.Message, 0));
                }
            }//---
        }

        //-----------------------------------------------------------------------------------------------------
        //Класс для хранения параметров тренда
        public class TrendClass:NamesClass
        {
            /// <summary>
            /// A rate detector on the parent pen. RefreshTrendEvent fits a least-squares line to
            /// pen values over TimeTrend seconds and switches Event on when the slope, in pen units
            /// per hour, exceeds Value in the direction set by Type.
            /// </summary>
            public PenClass ParentPen;								//Родительское перо
            public long iW = -1;
            /// <summary>
            /// Code used as the folder name under Trends, assigned like UstClass.Index.
            /// </summary>
            public int Index = 0;									//Код тренда
			public int IndexDB = -1;                                //Код тренда в базе данных
            public int DirIntS;										//Папка дня архива (ггммдд) для чтения
            public string DBName{get{return Name;}}					//Имя тренда в базе данных
            //---
            public long iR = -1;
            //---
            //---
            bool pEvent
            {
                get
                {
                    return cpEvent;
                }
                set
                {
                    // Same pattern as the setpoint version, but logged with event types 5 (rate
                    // above threshold) and 6 (back to normal).
                    string s;
                    int OutType;
                    if (value)
                    {
                        s = "превысила порог.";
                        OutType = 5;
                    }
                    else
                    {
                        s = "нормализовалась.";
                        OutType = 6;
                    }
                    Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPen.Name + "." + Name + "->Скорость сигнала " + s, OutType));
                    cpEvent = value;
                    if (cpEvent) pValue = 1;
                    else pValue = 0;
                    LineState = 0;
                    State = 0;
                    //архивация
                    if ((ParentPen.ParentDevice.RegOnLine)||(ParentPen.ParentDevice.RegOnLineF))
                    {
                        bool writementValue = true;
                        lock (this.arDB.SyncRoot)
                        {
                            if (ParentPen.ParentDevice.CompressDataEnable == 1)
                            {
                                if (arDB.Count > 0)
                                    if (((SetData)arDB[arDB.Count - 1]).State == value)
                                        writementValue = false;
                            }
                            if (writementValue)
                                arDB.Add(new SetData(ParentPen.ParentDevice.Now_Time, value));
                            while (arDB.Count > 300)
                                arDB.RemoveAt(0);
                            arDB.TrimToSize();
                        }
                    }
                }
            }
            //------------------------------------------------------------
            //---
            public bool Event
            {
                get
                {
                    // As for setpoints, reading Event when Type is 0 switches a pending true state
                    // off, with logging and archiving.
                    if (Type == 0)
                    {
                        if (pEvent) pEvent = false;
                    }
                    return pEvent;
                }
                set
                {
                    lock (this)
                    {
                        // Type 0 forces false; a real change raises Event_new.
                        if (Type == 0) value = false;
                        if (pEvent != value)
                        {
                            pEvent = value;
                            Event_new = true;
                        }
                    }
                }
            }
            [NonSerialized]
            bool cpEvent = false;												//Забита кривая тренда
            [NonSerialized]
            public bool Event_new = false;										//Флаг - Event обновленно на графиках и не сохранено	
            //----
            //---
            public double Value = 10;                                           //Порог для тренда
            //---
            public byte Type = 0;												//Тип тренда (0-не вычислять; 1-по скорости роста; 2-по скорости падения)
            /// <summary>
            /// Window length in seconds; Set_TimeTrend accepts 5 to 10000.
            /// </summary>
            public int TimeTrend = 30;											//Время вычисления тренда (в сек.)
            /// <summary>
            /// tPointPeriod is the sampling step: every tPointPeriod-th call inside a window adds a
            /// point to the sums.
            /// </summary>
            [NonSerialized]
            int tPointPeriod = 0;												//Период выборки точек для рассчета тренда
            [NonSerialized]
            int tPointPCount = 0;												//Счетчик для выборки
            [NonSerialized]
            int tN = 0;															//Объем выборки
            /// <summary>
            /// tTimeCounter holds the seconds since StartTime as measured on the previous call.
            /// </summary>
            [NonSerialized]
            double tTimeCounter = 0;											//Счетчик времени
            /// <summary>
            /// tX, tY, tX2 and tXY are the running sums Σt, Σv, Σt² and Σt·v of the least-squares
            /// fit, and tN counts their points.
            /// </summary>
            [NonSerialized]
            double tX = 0;														//Сумма значений времени
            [NonSerialized]
            double tY = 0;														//Сумма значений величины пера
            [NonSerialized]
            double tX2 = 0;														//Сумма квадратов времени
            [NonSerialized]
            double tXY = 0;														//Сумма X*Y
            [NonSerialized]
            DateTime StartTime = Time.GetDateTime();							//Время вычисления тренда
            [NonSerialized]
            TimeSpan tsTimeOut = TimeSpan.FromSeconds(0);						//Задержка					


            //Архив
            public ArrayList arDB = new ArrayList();                            //архивная запись о состоянии долей
            /// <summary>
            /// Seeds arDB with an "off" record at the current device time, as UstClass does.
            /// </summary>
            public TrendClass(PenClass ParentPen, string name)
            {
                this.ParentPen = ParentPen;
                Name = name;
                lock (arDB.SyncRoot)
                {
                    arDB.Add(new SetData(ParentPen.ParentDevice.Now_Time, false));
                    while (arDB.Count > 300)
                        arDB.RemoveAt(0);
                    arDB.TrimToSize();
                }
            }
            //---
            public void Set_Value(string val)
            {
                Byte err = 0;
                double k = 0;
                k = StrToFloat(val, out err);
                // Threshold in pen units per hour, 0 to just below 10000; 0 disables the detector,
                // because RefreshTrendEvent returns early.
                if ((k >= 0) && (k < 10000) && (err == 0))
                {
                    lock (this)
                    {
                        Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPen.Name + "." + Name + "->Изменено значение тренда: " + Value.ToString() + " >> " + k.ToString(), 0));
                        Value = k;
                    }
                }
            }
            //---
            public string Getstr_Value()
            {
                return Value.ToString();
            }
            //---
            //---
            public void Set_Type(Byte val)
            {
                if (val >= Constants_Enums.TrendType.Length)
                    val = 0;
                // Out-of-range types fall back to 0, and 0 first switches Event off. The type
                // change is logged even when the type stays the same.
                if (val == 0) Event = false;
                lock (this)
                {
                    Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPen.Name + "." + Name + "->Изменён тип тренда: " + Constants_Enums.TrendType[Type] + " >> " + Constants_Enums.TrendType[val], 0));
                    Type = val;
                }
            }
            //---
            public byte Get_Type()
            {
                return Type;
            }
            //---
            public string Getstr_Type()
            {
                return Constants_Enums.TrendType[Type];
            }
            //---
            //---
            public void Set_TimeTrend(string val)
            {
                Byte err = 0;
                int k = 0;
                k = StrToInt(val, out err);
                // 5 to 10000 seconds; the change is logged even when the value stays the same.
                if ((k >= 5) && (k < 10001) && (err == 0))
                {
                    lock (this)
                    {
                        Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPen.Name + "." + Name + "->Изменено время вычисления тренда: " + TimeTrend.ToString() + " с. >> " + k.ToString() + " c.", 0));
                        TimeTrend = k;
                        // Changing the window discards the collected sums and restarts the window
                        // timer from now.
                        tX = tX2 = 0;
                        tY = tXY = 0;
                        tN = 0;
                        tTimeCounter = 0;
                        StartTime = ParentPen.ParentDevice.Now_Time;
                        tsTimeOut = TimeSpan.FromSeconds(0);
                    }
                }
            }
            //---
            public string Getstr_TimeTrend()
            {
                return TimeTrend.ToString();
            }
            //---
            public void RefreshTrendEvent(double Val)
            {
                // Disabled when Type or Value is 0, or when the value is the -11111 failure value;
                // Event is then switched off, and the accumulated sums are left as they are.
                if ((Type == 0) || (Value == 0) || (Val == -11111))
                {
                    Event = false;
                    return;
                }
                double det, C;
                lock (this)
                {
                    det = 0;
                    C = 0;
                    // More than 1000 collected points force an evaluation on this call by treating
                    // the window as complete.
                    if (tN > 1000)
                        tTimeCounter = TimeTrend;
                    // Set_TimeTrend never stores less than 5, so this applies only when TimeTrend
                    // is assigned directly.
                    if (TimeTrend < 5)
                    {
                        tN = 0;
                        Event = false;
                        return;
                    }
                    //Буферизация входных данных
                    if (tTimeCounter == 0)
                    {
                        // At the start of a window the sampling step is chosen. TimeTrend 600
                        // gives 600 >> 7 = 4, so every fourth call is summed; 127 s or less
                        // samples every call, starting with this first call.
                        if (TimeTrend > 127)
                            tPointPeriod = TimeTrend >> 7;
                        else
                            tPointPeriod = 1;
                        tPointPCount = 1;
                    }
                    //---
                    if (tTimeCounter >= TimeTrend) //накопили данные
                    {
                        det = 0;
                        // det is (Σt)² − N·Σt², and C = (Σt·Σv − N·Σt·v) / det is the
                        // least-squares slope per second, scaled by 3600 to per hour. For points
                        // (0 s, 0), (1 s, 1), (2 s, 2): Σt 3, Σt² 5, Σv 3, Σt·v 5 and N 3 give det
                        // −6 and C = −6 / −6 = 1 per second, i.e. 3600 per hour.
                        det = (tX * tX - tN * tX2);
                        // det is 0 when all points share one time, for example a single point; the
                        // slope is then taken as 0.
                        if (det != 0)
                        {
                            C = (tX * tY - tN * tXY) / det;
                            C *= 3600;
                        }
                        else
                        {
                            C = 0;
                        }
                        // A zero slope leaves Event unchanged. For Type 1 or 2, Event is on only
                        // when the magnitude exceeds Value and the sign matches (1 rising, 2
                        // falling); otherwise it is switched off.
                        if (C != 0)
                        {
                            if ((double)OpenNETCF.MathEx.Abs((decimal)C) > Value)
                                switch (Type)
                                {
                                    case 1:
                                        if (C > 0) Event = true; else Event = false;
                                        break;
                                    case 2:
                                        if (C < 0) Event = true; else Event = false;
                                        break;
                                }
                            else Event = false;
                        }
                        //Обнуление буфера
                        tX = tX2 = 0; tY = tXY = 0; tN = 0; tTimeCounter = 0; StartTime = ParentPen.ParentDevice.Now_Time; tsTimeOut = TimeSpan.FromSeconds(0);
                    }
                    else //пополняем буфер
                    {
                        // Each point pairs the current value with tTimeCounter from the previous
                        // call, measured in seconds since StartTime.
                        if (tPointPCount >= tPointPeriod)
                        {
                            tPointPCount = 0;
                            tN++;
                            tX += tTimeCounter;
                            tX2 += tTimeCounter * tTimeCounter;
                            tY += Val;
                            tXY += Val * tTimeCounter;
                        }
                        tPointPCount++;
                        // The elapsed time is measured against the device clock; a negative span
                        // (clock moved back) restarts StartTime at now, as in the pen's
                        // registration timer.
                        tsTimeOut = ParentPen.ParentDevice.Now_Time - StartTime;
                        if (tsTimeOut.Ticks < 0)
                            StartTime = ParentPen.ParentDevice.Now_Time;
                        // When this reaches TimeTrend, the next call evaluates the slope instead
                        // of adding a point.
                        tTimeCounter = tsTimeOut.TotalSeconds;
                    }
                }
            }
            //---
            //---
            public void LoadSettings()
            {
                string s = "";
                StreamReader FILE = null;
                Byte Err = 0;
                Byte byteval = 0;
                // Reads Trends\<Index>\Trend.rmt in the order SaveSettings writes it: Name, Value,
                // Type, TimeTrend. A missing folder returns silently, and a missing file raises an
                // error event.
                string path = Constants_Enums.PrjDir + ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Trends\\" + Index.ToString();
                try
                {
                    if (!Directory.Exists(path))
                    {
                        return;
                    }
                    if (!File.Exists(path + "\\Trend.rmt"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл тренда не найден. Загрузка настроек невозможна.", 0));
                        return;
                    }
                    FILE = new StreamReader(path + "\\Trend.rmt");
                    Set_Name(FILE.ReadLine());
                    Set_Value(FILE.ReadLine());
                    //---
                    s = FILE.ReadLine();
                    byteval = StrToByte(s, out Err);
                    if (Err == 0)
                        Set_Type(byteval);
                    //---
                    Set_TimeTrend(FILE.ReadLine());

                }
                catch (Exception ex)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров тренда " + Name + "." + ex.Message, 0));
                }
                finally
                {
                    if (FILE != null) FILE.Close();
                }
            }
            //---
            //---
            public bool SaveSettings()
            {
                string path = Constants_Enums.PrjDir + ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Trends\\" + Index.ToString();
                StreamWriter FILE = null;
                bool res = true;
                try
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    // File.Create overwrites any existing trend file, so each save rewrites it
                    // completely.
                    FileStream d44 = File.Create(path + "\\Trend.rmt");
                    FILE = new StreamWriter(d44);
                    FILE.WriteLine(Name);
                    FILE.WriteLine(Value.ToString());
                    FILE.WriteLine(Type.ToString());
                    FILE.WriteLine(TimeTrend.ToString());
                }
                catch (Exception ex)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров тренда " + Name + "." + ex.Message, 0));
                    res = false;
                }
                finally
                {
                    if (FILE != null)
                    {
                        FILE.Flush();
                        FILE.Close();
                    }
                }
                return res;
            }
            //---
            //---
            public void DeleteSettings()
            {
                // Removes only this trend's folder; errors are reported as events, not thrown.
                string path = Constants_Enums.PrjDir + ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Trends\\" + Index.ToString();
                try
                {
                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                    }
                }
                catch (Exception ex)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров тренда " + Name + "." + ex.Message, 0));
                }
            }
            //---
        }
        //-----------------------------------------------------------------------------------------------------
        //Класс для хранения конфигурации выходной переменной
        public class DataClass : NamesClass
        {
            /// <summary>
            /// One formula input of a pen: either a peripheral channel, or an output of a pen (its
            /// value, its error flag, one of its setpoints or one of its trends). GetNamesObject
            /// supplies the object that FuncCalc receives as parameter D&lt;n&gt;.
            /// </summary>
            public DeviceVariables ParentDevice;                    //указатель на родителя
            //---
            public PeriferalsClass Periferal = null;				//Периферия для входной переменной
            public PeriferalsClass.Channal_class Channal = null;	//Канал для входной переменной
            //---
            public PenClass Pen = null;								//Перо для выходной переменной
            public PenClass.UstClass Ust = null;					//Уставка для выходной переменной
            public PenClass.TrendClass Trend = null;				//Тренд для выходной переменной
            /// <summary>
            /// Marks an entry that selects a pen's error output rather than its value;
            /// GetNamesObject then returns the pen's ErrorObject.
            /// </summary>
            public bool Error = false;								//Выходная переменная является ошибкой вычисления в Pen
            //---
            public new string Name
            {
                get
                {
                    // The display name is computed from the references, checked in this order:
                    // periphery and channel, setpoint, trend, then the pen's error or value. "Data
                    // NIL" is returned when none of these is set.
                    if ((Channal != null) && (Periferal != null))		//Входные данные (переменные)
                        return Periferal.Name + " | " + Channal.Name;
                    if ((Ust != null) && (Pen != null))					//Выходные переменные
                        return Pen.Name + " | " + Ust.Name;
                    if ((Trend != null) && (Pen != null))				//Выходные переменные
                        return Pen.Name + " | " + Trend.Name;
                    if (Pen != null)									//Выходные переменные
                        if (Error)
                            return Pen.Name + " | Ошибка";
                        else
                            return Pen.Name + " | Значение";
                    return "Data NIL";
                }
                set
                {
                    base.Name = value;
                }
            }
            //---
            //Конструктор данных (i-периферия, j-канал)
            public DataClass()
            {
                //---  
            }
            //---
            public DataClass(int i, int j, DeviceVariables ParentDevice)
            {
                this.ParentDevice = ParentDevice;
                // Index scheme: i below the peripheral count selects that peripheral, and j
                // selects its channel. A larger i selects pen i − peripheral count, and j picks
                // its output: 0 value, 1 error, then setpoints, then trends. With 3 peripherals, i
                // = 4 and j = 5 on a pen with 2 setpoints select pen 1's trend at position 1 (5 −
                // 2 − 2).
                if (i < ParentDevice.Periferals.Count)		//Если переменая входная, то используется номер периферии			
                {
                    Periferal = (PeriferalsClass)ParentDevice.Periferals[i];
                    // An out-of-range channel index leaves Channal null while Periferal is set.
                    if (j < ((PeriferalsClass)ParentDevice.Periferals[i]).Channal.Count)
                    {
                        Channal = (PeriferalsClass.Channal_class)Periferal.Channal[j];
                    }
				}
                else										//Если переменая выходная, то используется номер пера
                {
                    i = i - ParentDevice.Periferals.Count;
                    if (i < ParentDevice.Pen.Count)
                    {
                        Pen = (PenClass)ParentDevice.Pen[i];
                    }
                    if (Pen != null)
                    {
                        // If the pen index is out of range, Pen stays null and the entry resolves
                        // to nothing. A j beyond the setpoints and trends leaves only Pen set, so
                        // the entry behaves as the value output.
                        switch (j)
                        {
                            case 0:							//Первый параметр пера - значения
                                Name = Pen.Name + " | Значение";
                                break;
                            case 1:							//Второй параметр пера - код ошибки
                                Error = true;
                                Name = Pen.Name + " | Ошибка";
                                break;
                            default:
                                // Setpoint positions start after the value (0) and error (1)
                                // outputs; trend positions follow all setpoints.
                                if ((j - 2) < Pen.Ust.Count)	//Параметр уставки
                                {
                                    Ust = (PenClass.UstClass)Pen.Ust[j - 2];
                                    Name = Pen.Name + " | " + Ust.Name;
                                }
                                else if ((j - 2 - Pen.Ust.Count) < Pen.Trend.Count)	//параметр тренда
                                {
                                    Trend = (PenClass.TrendClass)Pen.Trend[j - 2 - Pen.Ust.Count];
                                    Name = Pen.Name + " | " + Trend.Name;
                                }
                                break;
                        }
                    }
                }
            }
            //---
            //Возвращает родителя выходной переменной
            public NamesClass GetNamesObject()
            {
                // Checked in order: channel, setpoint, trend, then the pen's ErrorObject for an
                // error output or the pen itself; null when nothing is bound.
                if (Channal != null)
                    return Channal;
                if (Ust != null)
                    return Ust;
                if (Trend != null)
                    return Trend;
                if (Pen != null)
                    if (Error)
                        return Pen.ErrorObject;
                    else
                        return Pen;
                return null;
            }
            //---
            //Проверка на удаление
            public bool deleted()
            {
                // True when any referenced periphery, channel, pen, setpoint or trend has been
                // marked Deleted, for example by PenClass.SetDeleted.
                if (Periferal != null)
                    if (Periferal.Deleted) return true;
                if (Channal != null)
                    if (Channal.Deleted) return true;
                if (Pen != null)
                    if (Pen.Deleted) return true;
                if (Ust != null)
                    if (Ust.Deleted) return true;
                if (Trend != null)
                    if (Trend.Deleted) return true;
                return false;
            }
            //---
            //Сохранение данных
            public void SaveSettings(string Dir)
            {
                // Writes DPen.rmt with the name, then the Index of each referenced periphery,
                // channel, pen, setpoint and trend or the word "null", then 1 or 0 for the error
                // output. References are stored by Index, not by list position.
                StreamWriter FILE = null;
                try
                {
                    if (!Directory.Exists(Dir))
                    {
                        Directory.CreateDirectory(Dir);
                    }
                    FileStream s11 = File.Create(Dir + "\\DPen.rmt");
                    FILE = new StreamWriter(s11);
                    // The stored name is the computed Name, so it reflects the current names of
                    // the referenced objects.
                    FILE.WriteLine(Name);
                    //---
                    if (Periferal != null)
                        FILE.WriteLine(Periferal.Index.ToString());
                    else
                        FILE.WriteLine("null");
                    //---
                    if (Channal != null)
                        FILE.WriteLine(Channal.Index.ToString());
                    else
                        FILE.WriteLine("null");
                    //---
                    if (Pen != null)
                        FILE.WriteLine(Pen.Index.ToString());
                    else
                        FILE.WriteLine("null");
                    //---
                    if (Ust != null)
                        FILE.WriteLine(Ust.Index.ToString());
                    else
                        FILE.WriteLine("null");
                    //---
                    if (Trend != null)
                        FILE.WriteLine(Trend.Index.ToString());
                    else
                        FILE.WriteLine("null");
                    //---
                    if (Error)
                        FILE.WriteLine("1");
                    else
                        FILE.WriteLine("0");
                }
                catch (Exception ex)
                {
                    // Failures are only reported as an error event; this method returns nothing to
                    // its caller.
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. данных пера " + Name + "." + ex.Message, 0));
                }
                finally
                {
                    if (FILE != null)
                    {
                        FILE.Flush();
                        FILE.Close();
                    }
                }
            }
            //---
            //Загрузка данных
            public bool LoadSettings(string Dir)
            {
                string s = "";
                StreamReader FILE = null;
                Byte Err = 0;
                int bitlength = 0;
                bool res = true;
                try
                {
                    if (!Directory.Exists(Dir))
                    {
                        return false;
                    }
                    if (!File.Exists(Dir + "\\DPen.rmt"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл данных пера не найден.", 0));
                        return false;
                    }
                    FILE = new StreamReader(Dir + "\\DPen.rmt");
                    Set_Name(FILE.ReadLine());
                    s = (FILE.ReadLine());

                    // References are resolved by matching Index in the live lists of
                    // MainForm.MForm.Device. A line that fails to parse or matches nothing leaves
                    // that reference null, so the pens, peripherals, setpoints and trends must
                    // already be loaded.
                    if (s != "null")
                    {
                        bitlength = (StrToInt(s, out Err));
                        if (Err == 0)
                        {
                            lock (MainForm.MForm.Device.Periferals.SyncRoot)
                                foreach (PeriferalsClass tmpObj in MainForm.MForm.Device.Periferals)
                                {
                                    if (tmpObj.Index == bitlength)
                                    {
                                        Periferal = tmpObj;
                                        break;
                                    }
                                }
                        }
                    }
                    s = (FILE.ReadLine());
                    if (s != "null")
                    {
                        bitlength = (StrToInt(s, out Err));
                        // A channel is looked up only inside the periphery resolved just before;
                        // without a periphery, the channel stays null.
                        if (Err == 0 && Periferal != null)
                        {
							lock (Periferal.Channal.SyncRoot)
								foreach (PeriferalsClass.Channal_class tmpObj in Periferal.Channal)
                                {
                                    if (tmpObj.Index == bitlength)
                                    {
                                        Channal = tmpObj;
                                        break;
                                    }
                                }
                        }
                    }
                    s = (FILE.ReadLine());
                    if (s != "null")
                    {
                        bitlength = (StrToInt(s, out Err));
                        if (Err == 0)
                        {
							lock (MainForm.MForm.Device.Pen.SyncRoot)
								foreach (PenClass tmpObj in MainForm.MForm.Device.Pen)
                                {
                                    if (tmpObj.Index == bitlength)
                                    {
                                        Pen = tmpObj;
                                        break;
                                    }
                                }
                        }
                    }
                    s = (FILE.ReadLine());
                    if (s != "null")
                    {
                        bitlength = (StrToInt(s, out Err));
                        // Setpoints, and trends below, are looked up only on the pen resolved just
                        // before.
                        if (Err == 0 && Pen != null)
                        {
							lock (Pen.Ust.SyncRoot)
								foreach (PenClass.UstClass tmpObj in Pen.Ust)
                                {
                                    if (tmpObj.Index == bitlength)
                                    {
                                        Ust = tmpObj;
                                        break;
                                    }
                                }
                        }
                    }
                    s = (FILE.ReadLine());
                    if (s != "null")
                    {
                        bitlength = (StrToInt(s, out Err));
                        if (Err == 0 && Pen != null)
                        {
							lock (Pen.Trend.SyncRoot)
								foreach (PenClass.TrendClass tmpObj in Pen.Trend)
                                {
                                    if (tmpObj.Index == bitlength)
                                    {
                                        Trend = tmpObj;
                                        break;
                                    }
                                }
                        }
                    }
                    s = (FILE.ReadLine());
                    // Only the exact text "1" marks an error output; anything else, including a
                    // missing line, gives false.
                    if (s == "1")
                        Error = true;
                    else
                        Error = false;
                    //---
                }
                catch (Exception ex)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. данных пера " + Name + "." + ex.Message, 0));
                    res = false;
                }
                finally
                {
                    if (FILE != null) FILE.Close();
                }
                return res;
            }
            //---
        }
        //-------------------------------------------------------------------------------------------------------------------------
    }
}
