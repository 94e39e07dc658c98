/*
 * Models one peripheral module of a device, with its list of channels: it sends parameter reads
 * and writes to the module over the general communication thread and saves and loads its settings
 * as text files under the project folder. Each channel (Channal_class) keeps its configuration,
 * turns computed function results into relay or current-output values, and logs relay state
 * changes. A load runs top-down: the peripheral file is read first, then one channel is built per
 * numbered channel folder, then each channel reads its own file. With ADCLoad set, analog settings
 * are then read from the module instead of from the files. Save mirrors this layout line for line.
 */
using System;
using System.Collections;
using System.IO;

namespace SELVETIX.Variables
{
	public partial class PeriferalsClass : NamesClass
	{
		/// <summary>
		/// Owning device; supplies the project name for every file path and the COM helper used by
		/// SetParamToADC.
		/// </summary>
		public DeviceVariables ParentDevice;

		public string Get_TypeS()
		{
			return Types;
		}

		/// <summary>
		/// The setter also refreshes strAddress, so the two always match when written through this
		/// property; strAddress is what SetParamToADC puts into its command.
		/// </summary>
		public byte Address
		{ 
			get 
			{
				return pAddress;
			}
			set
			{
				pAddress = value;
				strAddress = value.ToString();
			}
		}
		public string Get_Address()
		{
			return Address.ToString();
		}
		/// <summary>
		/// Accepts only text that parses without error to 1..240; anything else, such as "0", "241"
		/// or a parse failure, leaves the address unchanged.
		/// </summary>
		public void Set_Address(string val)
		{
			int val_nt = 0;
			byte Error;
			val_nt = StrToInt(val, out Error);
			if ((val_nt > 0) && (val_nt < 241) && (Error == 0))
			{
				Address = (byte)val_nt;
			}
		}

		/// <summary>
		/// Добавление канала в устройство.
		/// </summary>
        public void AddChannal(string Type)
        {
            // Creates a channel of the given type code, numbers it within its type and gives it a
            // unique Index. The per-type counters are raised only for codes 0–3, so a load through
            // code 255 keeps the counts read from file. Example: with ADCCount = 2,
            // AddChannal("0") gives ADCCount 3, Number 3 and a name of ChanName[0] followed by "
            // 3".
            byte byte_result, byte_type;
            string tmp_str = "";
            int result;
            // The "add new" menu entry is treated as type 0.
            if (Type == Constants_Enums.AddNewStr)
            {
                Type = "0";
            }
            // Number used only by the default branch: one past the current channel count.
            byte_result = (byte)(Channal.Count + 1);
            // Convert.ToByte throws on text that is not a number from 0 to 255.
            byte_type = Convert.ToByte(Type);
            // Type codes with no entry in ChanName start with an empty name prefix.
            if (byte_type < Constants_Enums.ChanName.Length)
            {
                tmp_str = Constants_Enums.ChanName[byte_type];
            }
            switch (byte_type)
            {
                case 0:
                    ADCCount++;
                    tmp_str += " " + ADCCount.ToString();
                    byte_result = ADCCount;
                    break;
                case 1:
                    DInCount++;
                    tmp_str += " " + DInCount.ToString();
                    byte_result = DInCount;
                    break;
                case 2:
                    RelayCount++;
                    tmp_str += " " + RelayCount.ToString();
                    byte_result = RelayCount;
                    break;
                case 3:
                    PVICount++;
                    tmp_str += " " + PVICount.ToString();
                    byte_result = PVICount;
                    break;
                default:
                    // Any other code, such as the 255 used by LoadSettings, gets a generic name
                    // and the count-based number; the loaded channel file later overwrites both.
                    tmp_str = "Канал " + byte_result.ToString();
                    break;
            }
            //Ставим индекс в тело объекта
            int index = 0;
            // Index becomes one more than the largest existing Index, or 1 for an empty list. It
            // names the channel's folder, so it must not repeat.
            foreach (Channal_class cl in Channal)
            {
                if (cl.Index > index)
                {
                    index = cl.Index;
                }
            }
            index++;
            //Добавляем объект в список в containerе
            result = Channal.Add(new Channal_class(byte_result, byte_type));
            ((Channal_class)Channal[result]).Index = index;
            ((Channal_class)Channal[result]).Name = tmp_str;
            ((Channal_class)Channal[result]).ParentPeriferal = this;
            // Shrinks the list's capacity to its count after each addition.
            Channal.TrimToSize();

        }

		/// <summary>
		/// Запись параметра канала в АЦП
		/// </summary>
		unsafe public bool SetParamToADC(string ChID, string ParID, byte* pHex, int len)
		{
            // Converts len bytes at pHex to text with the device COM helper and sends command 38
            // as ":address;38;ChID+ParID;hex;". Example: address 5, ChID "01", ParID "0D" gives
            // ":5;38;010D;<hex>;". The result comes from WriteParameters; any exception gives
            // false.
            string result;
            try
            {
                result = "";
                ParentDevice.COM.HexToStr(pHex, ref result, len);
                return Threads.General_thread.WriteParameters(":" + strAddress + ";38;" + ChID + ParID + ";" + result + ";");
            }
			catch
			{
				return false;
			}
            
		}

        /// <summary>
        /// Reads settings of each analog input (type 0) and current output (type 3) from the module
        /// with command 37. Each request has the form ":address;37;0" + channel number + parameter
        /// code + ";". For address 5, channel 2 and code 0104 that is ":5;37;020104;". Returns the
        /// total number of failed reads, or int.MaxValue as soon as any analog channel fails its
        /// first three reads.
        /// </summary>
        public int GetParamsFromADC()
        {
            int result = 0;
            int error_result = 0;
            byte TmpByte = 0;
            double TmpFloat = 0;
            string pRea;
            // Type 37 modules are also asked for version text with command 198, stored in
            // brackets.
            if (Type == 37)
            {
                VerInfo = "[" + Threads.General_thread.ReadParcel(":" + Address.ToString() + ";198;") + "]";
            }
            // result counts failures for the current channel only; it is added to error_result and
            // reset to 0 at the end of each handled channel.
            foreach (Channal_class cl in Channal)
            {
                if (cl.Type == 0) // Аналоговый вход
                {
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "0104;";
                    // A successful read delivers its value in TmpByte or TmpFloat. Byte parameters
                    // take TmpByte and real ones take TmpFloat; a failed read leaves the channel
                    // field unchanged.
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.typedat = TmpByte;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "0106;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.Sxema = TmpByte;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "0109;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.Usr = TmpByte;
                    }
                    // When the first three parameters all fail, the module is taken as silent and
                    // the remaining reads are skipped.
                    if (result == 3) //если нет ответа у всего спсика параметров...
                    {
                        return int.MaxValue;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "010D;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.R0 = TmpFloat;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "010E;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.Rprov = TmpFloat;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "011B;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.CorrPointMax = TmpFloat;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "011C;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.CorrPointMin = TmpFloat;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "011E;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.CorrEnable = TmpByte;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "0114;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.Corr0 = TmpFloat;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "011A;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.CorrDiap = TmpFloat;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "0111;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.DiapMax = TmpFloat;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "0110;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.DiapMin = TmpFloat;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "0118;"; //CutLow
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.CutLow = TmpFloat;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "0119;"; //CutHi
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.CutHi = TmpFloat;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "010F;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.Pcomp0 = TmpFloat;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "0107;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.KvKor = TmpByte;
                    }
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "0108;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.LinKvKor = TmpByte;
                    }
                    // One error event per channel reports how many of its reads failed.
                    if (result != 0)
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(Name + "." + cl.Name + "->Ошибки чтения параметров: " + result.ToString(), 0));
                    }
                    error_result += result;
                    result = 0;
                } //если аналоговый вход
                else if (cl.Type == 3) // Токовый выход
                {
                    // Current outputs only need their output type read.
                    pRea = ":" + Address.ToString() + ";37;0" + cl.Number.ToString() + "0102;";
                    if (!Threads.General_thread.ReadParameters(pRea, ref TmpByte, ref TmpFloat))
                    {
                        result++;
                    }
                    else
                    {
                        cl.PVIType = TmpByte;
                    }
                    error_result += result;
                    result = 0;
                } //если токовый выход
            } //по каждому каналу
            return error_result;
        }
		/// <summary>
		/// Только для удаления устройства. Отмечает все объекты на удаление.
		/// </summary>
		public void SetDeleted()
		{
            // Holds the peripheral's lock, then the channel list's lock, so channels are flagged
            // and removed as one step. Code that still holds a channel reference can see its
            // Deleted flag.
            lock (this)
            {
                Deleted = true;
                lock (Channal.SyncRoot)
                {
                    foreach (Channal_class cl in Channal)
                    {
                        cl.Deleted = true;
                    }
                    Channal.Clear();
                }
            }
		}

		/// <summary>
		/// Загрузка состояния видового класса из файла.
		/// </summary>
		public bool LoadSettings(bool ADCLoad)
		{
            // Rebuilds the peripheral from Periferal.rmt and its channel folders. Returns false if
            // the folder or file is missing or an exception occurs. A missing folder is silent; a
            // missing file raises an error event.
            string tmp_str = "";
            StreamReader file_stream = null;
            byte i = 0;
            byte b_result = 0;
            int j;
            int result = 0;
            byte file_byte = 0;
            ArrayList Dir_List = new ArrayList();
            string[] dirs;
            bool Answer = true;
            string ChanPath = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Periferals\\" + Index.ToString();

            try
            {
                if (!Directory.Exists(ChanPath))
                {
                    return false;
                }
                if (!File.Exists(ChanPath + "\\Periferal.rmt"))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл устройства не найден. Загрузка настроек невозможна.", 0));
                    return false;
                }
                // Line order must match SaveSettings: Name, Types, Type, Address, DInCount,
                // RelayCount, ADCCount, PVICount.
                file_stream = new StreamReader(ChanPath + "\\Periferal.rmt");
                Set_Name(file_stream.ReadLine());
                Types = file_stream.ReadLine();
                tmp_str = file_stream.ReadLine();
                // A non-zero file_byte marks a parse failure; the field then keeps its current
                // value.
                b_result = NamesClass.StrToByte(tmp_str, out file_byte);
                if (file_byte == 0)
                {
                    Type = b_result;
                }
                Set_Address(file_stream.ReadLine());
                tmp_str = file_stream.ReadLine();
                b_result = StrToByte(tmp_str, out file_byte);
                if (file_byte == 0)
                {
                    DInCount = b_result;
                }
                tmp_str = file_stream.ReadLine();
                b_result = StrToByte(tmp_str, out file_byte);
                if (file_byte == 0)
                {
                    RelayCount = b_result;
                }
                tmp_str = file_stream.ReadLine();
                b_result = StrToByte(tmp_str, out file_byte);
                if (file_byte == 0)
                {
                    ADCCount = b_result;
                }
                tmp_str = file_stream.ReadLine();
                b_result = StrToByte(tmp_str, out file_byte);
                if (file_byte == 0)
                {
                    PVICount = b_result;
                }
                // Existing channels are discarded before the folders are scanned.
                Channal.Clear();
                //Загружаем все каналы
                if (Directory.Exists(Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Periferals\\" + Index.ToString() + "\\Channals"))
                {
                    dirs = Directory.GetDirectories(Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Periferals\\" + Index.ToString() + "\\Channals");
                    b_result = (byte)dirs.Length;
                    lock (Channal.SyncRoot)
                    {
                        if (b_result > 0)
                        {
                            Dir_List.Clear();
                            // Keeps only the last path segment of each folder and takes folders
                            // whose names parse as integers. Other names are ignored.
                            for (i = 0; i < b_result; i++)
                            {
                                j = dirs[i].LastIndexOf("\\");
                                if (dirs[i].Length > j + 1)
                                {
                                    dirs[i] = dirs[i].Substring(j + 1);
                                }
                                tmp_str = dirs[i];
                                j = NamesClass.StrToInt(tmp_str, out file_byte);
                                if (file_byte == 0)
                                {
                                    Dir_List.Add(j);
                                }
                            }
                            // Sorting the folder numbers gives a stable channel order, for example
                            // folders 3, 1, 10 load as 1, 3, 10.
                            Dir_List.Sort();
                            foreach (int b_index in Dir_List)
                            {
                                // Code 255 creates a channel without touching the type counters
                                // just loaded. Its Index is then set to the folder number so its
                                // own LoadSettings opens that folder.
                                AddChannal("255");
                                ((Channal_class)Channal[Channal.Count - 1]).Index = b_index;
                                ((Channal_class)Channal[Channal.Count - 1]).LoadSettings(ADCLoad);
                            }
                            Dir_List.Clear();
                        }
                    }
                }
                // With ADCLoad, analog settings come from the module, because the channel loads
                // skipped them in the files.
                if (ADCLoad)
                {
                    result = GetParamsFromADC();
                }
                if (result == int.MaxValue)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(Name + "->Ошибка чтения параметров АЦП. Устройство не отвечает.", 0));
                }
            }
            catch (Exception ex)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров устройства " + Name + "." + ex.Message, 0));
                Answer = false;
            }
            finally
            {
                // The reader is closed in every path, including an early return or exception after
                // it was opened.
                if (file_stream != null) file_stream.Close();
            }
            return Answer;
		}
		/// <summary>
		/// Метод сохраняет выбранные настройки в файл.
		/// </summary>
		public bool SaveSettings(bool Allsettings)
		{
			// Writes the eight header lines that LoadSettings reads in the same order. File.Create
			// replaces any existing file. With Allsettings each channel also writes its own
			// folder; otherwise channel files are left as they are.
			StreamWriter file_stream = null;
			string ChanPath = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Periferals\\" + Index.ToString();
			bool Answer = true;
			int i;
			try
			{
				if (!Directory.Exists(ChanPath)) 
				{
					Directory.CreateDirectory(ChanPath);
				}
				file_stream = new StreamWriter(File.Create(ChanPath + "\\Periferal.rmt"));
				file_stream.WriteLine(Name);
				file_stream.WriteLine(Types);
				file_stream.WriteLine(Type.ToString());
				file_stream.WriteLine(Address.ToString());
				file_stream.WriteLine(DInCount.ToString());
				file_stream.WriteLine(RelayCount.ToString());
				file_stream.WriteLine(ADCCount.ToString());
				file_stream.WriteLine(PVICount.ToString());
				//Сохраняем все каналы
				if (Allsettings)
				{
					lock (Channal.SyncRoot)
					{
                        for (i = 0; i < Channal.Count; i++)
						{
							((Channal_class)Channal[i]).SaveSettings();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров устройства " + Name + "." + ex.Message, 0));
				Answer = false;
			}
			finally
			{
				if (file_stream != null)
				{
					file_stream.Flush();
					file_stream.Close();
				}
			}
			return Answer;
		}//Метод сохраняет выбранные настройки в файл.

		/// <summary>
		/// Метод удаляет настройки каналов в файле
		/// </summary>
		public void DeleteSettings()
		{
			// Deletes the peripheral folder with every channel folder and file inside it. Failures
			// are reported as an error event, not thrown.
			string ChanPath = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Periferals\\" + Index.ToString();
			try
			{
				if (Directory.Exists(ChanPath))
				{
					Directory.Delete(ChanPath, true);
				}
			}
			catch (Exception ex)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров устройства " + Name + "." + ex.Message, 0));
			}
		}

		#region Класс Канала
		public partial class Channal_class : NamesClass
		{
			/// <summary>
			/// Also the name of the channel's folder under Channals, so it must stay unique within
			/// the peripheral.
			/// </summary>
			public int Index = 0; //индекс в коллекции (0.....255). Важно т.к. в файле сораняется структура в виде файлов/папок.
			public PeriferalsClass ParentPeriferal;
			public long iW = -1; //FileOffset for Write
			public int IndexDB = -1; //index for data base
			public long iR = -1; //FileOffset for Read


			#region Master
			/// <summary>
			/// Channel number within its type; it is placed in module commands and passed to
			/// SetRelayState.
			/// </summary>
			public byte Number;
			[NonSerialized]
			public int MaxDataCount = 20;
			/// <summary>
			/// DPenClass entries that feed the channel function as parameters D1, D2, ...; used by
			/// relay and current-output channels.
			/// </summary>
			public ArrayList Data = new ArrayList();
			public string Calc = "0";
			/// <summary>
			/// Evaluates the Calc expression; Set_Calc keeps Func.Function equal to Calc.
			/// </summary>
			public FuncCalc Func = new FuncCalc();
			public byte Type;
			public string Get_Number()
			{
				return Number.ToString();
			}
			/// <summary>
			/// Accepts 0..255 parsed without error; otherwise Number is unchanged.
			/// </summary>
			public void Set_Number(string val)
			{
				int val_nt = 0;
				byte Error;
				val_nt = StrToInt(val, out Error);
				if ((val_nt >= 0) && (val_nt < 256) && (Error == 0))
				{
					Number = (byte)val_nt;
				}
			}

			/// <summary>
			/// Codes past the end of ChanType are clamped to its last entry, so Get_sType can index
			/// ChanName with Type.
			/// </summary>
			public void Set_Type(byte val)
			{
				if (val >= Constants_Enums.ChanType.Length)
				{
                    val = (byte)(Constants_Enums.ChanType.Length - 1);
				}
				Type=val;
			}
			public byte Get_Type()
			{
				return Type;
			}
			public string Get_sType()
			{
				return Constants_Enums.ChanName[Type];
			}

			/// <summary>
			/// An empty string is ignored. For relays (2) and current outputs (3) the old and new
			/// expressions are logged before being replaced.
			/// </summary>
			public void Set_Calc(string val)
			{
				lock(this)
				{
					string newLimit="";
					if (val.Length>0)
					{
						if (Type==2)
						{
							newLimit="->Изменены условия срабатывания реле: "+Calc+" >> "+val;
							Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPeriferal.Name+"."+Name+newLimit,0));
						}
						if (Type==3)
						{
							newLimit="->Изменены условия вычисления токового выхода: "+Calc+" >> "+val;
							Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPeriferal.Name+"."+Name+newLimit,0));
						}
						Calc=val;
						Func.Function=val;
					}
				}
			}
			public string Get_Calc()
			{
				return Calc;
			}

			[NonSerialized]
			public bool Direction = false; //false - down; true - up
			[NonSerialized]
			public bool Value_new = false;
			
			/// <summary>
			/// Acts only when the value changes. For a relay the module is switched first. If that
			/// write fails, State becomes 140 and pValue is not updated, so the same value tries
			/// the write again next time. An error event is raised only when the previous State was
			/// 0.
			/// </summary>
			public double Value
			{
				get
				{
					return pValue;
				}
				set 
				{
					if (pValue != value)
					{
						#region Установка реле выходов
						if (Type == 2)
						{
							bool rel_on = false;
							if (value > 0)
							{
								rel_on = true;
							}
							else
							{
								rel_on = false;
							}
							lock (this)
							{
								if (!ParentPeriferal.SetRelayState(Number, rel_on))
								{
									if (State == 0)
									{
										Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(ParentPeriferal.Name + "." + Name + "->Ошибка установки реле. Устройство не отвечает.", (byte)Constants_Enums.SeverityType.Average));
									}
									State = 140;
									return;
								}
								else
								{
									string res;
									int b;
									if (value > 0)
									{
										res = "включено.";
										b = (int)Constants_Enums.SeverityType.OK;
									}
									else
									{
										res = "выключено.";
										b = (int)Constants_Enums.SeverityType.Cancel;
									}
									Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPeriferal.Name + "." + Name + "->Реле " + res, b));
									State = 0;
								}
							}
						}
						#endregion
						// Direction records whether the new value is higher than the previous one.
						if (pValue > value)
						{
							Direction = false;
						}
						else
						{
							Direction = true;
						}
						// The discrete view follows the number: any positive value counts as on.
						PVIValue = pValue = value;
						if (pValue > 0)
						{
							DiskrValue = true;
						}
						else
						{
							DiskrValue = false;
						}

						Value_new = true;
					}
				}
			} //value()
			/// <summary>
			/// State 0 or 6 shows the number, e.g. 4.56789 as "4.5679", or "4.57 mA" for a current
			/// output. States 1, 3 and 99 have their own labels; every other state shows "Ошибка".
			/// </summary>
			public string Val()
			{
				if (State == 0 || State == 6)
				{
					string b;
					b = pValue.ToString("#0.0000");
					if (Type == 3)
					{
						b = pValue.ToString("#0.00") + " mA";
					}
					return b;
				}
				else
				{
					switch (State)
					{
						case 1:
							return "-AL-";
						case 3:
							return "Обрыв";
						case 99:
							return "Связь";
						default:
							break;
					}
				}
				return "Ошибка";
			}
			#endregion
			#region PVI
			private double pPVIValue=0;
			public double PVIValue 
			{
				get
				{
					return pPVIValue;
				}
				set
				{
					pPVIValue = value;
				}
			}
			#endregion
			#region Diskret
			[NonSerialized]
			private bool cpDiskrValue=false;
			[NonSerialized]
			public bool DiskrValue_new = false;
			public ArrayList arDB = new ArrayList();
			public bool DiskrValue
			{
				get
				{
					return cpDiskrValue;
				}
				// On each change, while the device records online, the new state is stored with
				// the device time in arDB. With compression enabled, a state equal to the last
				// stored one is skipped. Only the newest 300 entries are kept.
				set 
				{
					if (cpDiskrValue != value)
					{
						cpDiskrValue = value;
						DiskrValue_new = true;
						if (ParentPeriferal.ParentDevice.RegOnLine || ParentPeriferal.ParentDevice.RegOnLineF)
						{
							bool insert_ok = true;
							lock (arDB.SyncRoot)
							{
								if ((ParentPeriferal.ParentDevice.CompressDataEnable == 1) && (arDB.Count > 0) && (((DB.ReleData)arDB[arDB.Count - 1]).State == value))
								{
									insert_ok = false;
								}
								if (insert_ok)
								{
									arDB.Add(new DB.ReleData(ParentPeriferal.ParentDevice.Now_Time, value));
								}
								while (arDB.Count > 300)
								{
									arDB.RemoveAt(0);
								}
                                arDB.TrimToSize();
							}
						}
					}
				}
			} //value()
			#endregion
			#region Major
			public byte Major = 0;
			[NonSerialized]
			private byte MajorSelect = 0;
			/// <summary>
			/// Out-of-range codes become 0. The change is logged using MajorType names for the old
			/// and new values.
			/// </summary>
			public void Set_Major(byte val)
			{
				if (val >= Constants_Enums.MajorType.Length)
				{
					val= 0;
				}
				lock(this)
				{
					Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(ParentPeriferal.Name+"."+Name+"->Изменена мажоритарная логика срабатывания реле: "+Constants_Enums.MajorType[Major]+" >> "+Constants_Enums.MajorType[val],0));
					Major = val;
				}
			}
			public byte Get_Major()
			{
				return Major;
			}
			public string Get_sMajor()
			{
				return Constants_Enums.MajorType[Major];
			}
			#endregion
			#region AIN_settings
			[NonSerialized]
			public byte typedat = 0;
			/// <summary>
			/// The Get_S... accessors below index lookup tables directly with the stored byte, or
			/// round real values to 4 decimals.
			/// </summary>
			public byte Get_typedat()
			{
				return typedat;
			}
			public string Get_Stypedat()
			{
				return Constants_Enums.ChanDatType[typedat];
			}
			[NonSerialized]
			public byte Sxema = 0;
			public byte Get_Sxema()
			{
				return Sxema;
			}
			public string Get_SSxema()
			{
				return Constants_Enums.ChanSxema[Sxema];
			}
			[NonSerialized]
			public byte Usr = 1;
			public string Get_SUsr()
			{
				return Usr.ToString();
			}
			[NonSerialized]
			public double R0 = 0;
			public string Get_SR0()
			{
				return Math.Round(R0, 4).ToString();
			}
			[NonSerialized]
			public double Rprov=0;
			public string Get_SRprov()
			{
				return Math.Round(Rprov, 4).ToString();
			}
			[NonSerialized]
			public double CorrPointMax = 0;
			public string Get_SCorrPointMax()
			{
				return Math.Round(CorrPointMax, 4).ToString();
			}
			[NonSerialized]
			public double CorrPointMin = 0;
			public string Get_SCorrPointMin()
			{
				return Math.Round(CorrPointMin, 4).ToString();
			}
			[NonSerialized]
			public byte CorrEnable = 1;
			public byte Get_CorrEnable()
			{
				return CorrEnable;
			}
			public string Get_SCorrEnable()
			{
				return Constants_Enums.YesNo[CorrEnable];
			}
			[NonSerialized]
			public double Corr0 = 0;
			public string Get_SCorr0()
			{
				return Math.Round(Corr0, 4).ToString();
			}
			[NonSerialized]
			public double CorrDiap = 0;
			public string Get_SCorrDiap()
			{
				return Math.Round(CorrDiap, 4).ToString();
			}
			[NonSerialized]
			public double DiapMax = 100;
			public string Get_SDiapMax()
			{
				return Math.Round(DiapMax, 4).ToString();
			}
			[NonSerialized]
			public double DiapMin = 0;
			public string Get_SDiapMin()
			{
				return Math.Round(DiapMin, 4).ToString();
			}
			[NonSerialized]
			public double CutLow = -9999.99;
			public string Get_SCutLo()
			{
				return Math.Round(CutLow, 4).ToString();
			}
			[NonSerialized]
			public double CutHi = 9999.99;
			public string Get_SCutHi()
			{
				return Math.Round(CutHi, 4).ToString();
			}
			[NonSerialized]
			public byte typecomp = 6;
			public byte Get_typecomp()
			{
				return typecomp;
			}
			public string Get_Stypecomp()
			{
				return Constants_Enums.ChanDatType[typecomp];
			}
			[NonSerialized]
			public double Pcomp0 = 0;
			public string Get_SPcomp0()
			{
				return Math.Round(Pcomp0, 4).ToString();
			}
			[NonSerialized]
			public byte KvKor = 0;
			public byte Get_KvKor()
			{
				return KvKor;
			}
			public string Get_SKvKor()
			{
				return Constants_Enums.YesNo[KvKor];
			}
			[NonSerialized]
			public byte LinKvKor = 0;
			public byte Get_LinKvKor()
			{
				return LinKvKor;
			}
			public string Get_SLinKvKor()
			{
				return Constants_Enums.LnKvKor[LinKvKor];
			}
			#endregion
			#region PVI_settings
			public double dPL = 0.00;
			/// <summary>
			/// Accepted only when parsed without error and within ±9999.99; otherwise dPL is
			/// unchanged.
			/// </summary>
			public void Set_dPL(string val)
			{
				byte Error;
				double ad = 0;
				ad = StrToFloat(val, out Error);
				if ((Error == 0) && (ad <= 9999.99) && (ad >= -9999.99))
				{
					lock (this)
					{
						dPL = ad;
					}
				}
			}
			public string Get_SdPL()
			{
				return Math.Round(dPL, 4).ToString();
			}

			public double dPH = 100.00;
			/// <summary>
			/// Same range and parse rule as Set_dPL.
			/// </summary>
			public void Set_dPH(string val)
			{
				byte Error;
				double ad = 0;
				ad = StrToFloat(val, out Error);
				if ((Error == 0) && (ad <= 9999.99) && (ad >= -9999.99))
				{
					lock (this)
					{
						dPH = ad;
					}
				}
			}
			public string Get_SdPH()
			{
				return Math.Round(dPH, 4).ToString();
			}

			public byte PVIType = 0;
			public byte Get_PVIType()
			{
				return PVIType;
			}
			public string Get_SPVIType()
			{
				return Constants_Enums.ChanPVIType[PVIType];
			}
			#endregion

			/// <summary>
			/// Name defaults to the generic channel label; LoadSettings can replace it.
			/// </summary>
			public Channal_class(byte Number, byte Type)
			{
				Name = "Канал " + Number.ToString();
				this.Number = Number;
				this.Type = Type;
				Data.TrimToSize();
			}

			//Копируем настройки канала в другой объект. Проверять на необходимость копирования НЕ НАДО!!!
			public void CopyTo(Channal_class Dest)
			{
				// Copies the analog-input settings through the destination's setters, so the
				// setters' checks apply. Real values pass through ToString and are parsed again.
				Dest.Set_typedat(typedat);
				Dest.Set_Sxema(Sxema);
				Dest.Set_Usr(Usr.ToString());
				Dest.Set_R0(R0.ToString());
				Dest.Set_Rprov(Rprov.ToString());
				Dest.Set_CorrPointMax(CorrPointMax.ToString());
				Dest.Set_CorrPointMin(CorrPointMin.ToString());
				Dest.Set_CorrEnable(CorrEnable);
				Dest.Set_Corr0(Corr0.ToString());
				Dest.Set_CorrDiap(CorrDiap.ToString());
				Dest.Set_DiapMax(DiapMax.ToString());
				Dest.Set_DiapMin(DiapMin.ToString());
				Dest.Set_CutLow(CutLow.ToString());
				Dest.Set_CutHi(CutHi.ToString());
				Dest.Set_Pcomp0(Pcomp0.ToString());
				Dest.Set_KvKor(KvKor);
				Dest.Set_LinKvKor(LinKvKor);
			}
			//После данной синхронизации нужно дернуть устройство на синхронизацию
			public void RefreshRelayState()
			{
                // Recomputes the channel output from Func. Relays (type 2) pass through the
                // majority filter; current outputs (type 3) take the result directly. On a
                // function error, the error is reported only when its code differs from State.
                // Codes below 100 are Average severity and the rest OK. The output is then forced
                // to 0 for a relay or −11111 for a current output.
                int Error;
				byte i,j;
				bool f;

				double rd=0;
				if (Type==2)
				{
					lock(this)
					{
						rd = Func.GetFuncResult(out f);
						if (f) // error
						{
							if (State != Func.LastErrorCode)
							{
								State = Func.LastErrorCode; //new error
								if (State < 100)
								{
									Error = (int)Constants_Enums.SeverityType.Average;
								}
								else
								{
									Error = (int)Constants_Enums.SeverityType.OK;
								}
                                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(ParentPeriferal.Name + "." + Name + "->" + Func.LastError, Error));
								Value = 0;
							}
							return;
						}
					}
					// Each evaluation shifts one bit into MajorSelect: 1 for a positive result, 0
					// otherwise. The low bits hold the most recent results.
					if (rd <= 0)
					{
						MajorSelect = (byte)(MajorSelect << 1);
						rd=0;
					}
					else
					{
						MajorSelect =(byte)(MajorSelect << 1);
						MajorSelect |=1;
						rd=1;
					}
					lock(this)
					{
						// With Major = m, the last 2m results are checked and the relay turns on
						// only if at least m+1 are set. Example: Major 1 needs both of the last
						// two; Major 2 needs 3 of the last 4. Major 0 uses the current result
						// alone.
						if (Major > 0)
						{
							i=0; 
							j=1;
							for (int k=0;k<(Major<<1);k++)
							{
								if ((MajorSelect & j) >0)
								{
									i++;
								}
								j <<=1;
							}
							if (i >= (Major + 1))
							{
								rd=1;
							}
							else
							{
								rd=0;
							}
						}
						// A failed relay write leaves the old value in place. The State check
						// below therefore clears a leftover function error only when the output
						// actually holds rd.
						Value = rd;
						if (Value == rd && State == Func.LastErrorCode)
						{
							State = 0;
						}
					} //lock
				}
				if (Type==3)
				{
					lock(this)
					{
						rd = Func.GetFuncResult(out f);
						if (f) // error
						{
							if (State != Func.LastErrorCode)
							{
								State = Func.LastErrorCode; //new error
								if (State < 100)
								{
									Error=(int)Constants_Enums.SeverityType.Average;
								}
								else
								{
									Error=(int)Constants_Enums.SeverityType.OK;
								}
                                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(ParentPeriferal.Name + "." + Name + "->" + Func.LastError, Error));
								Value = -11111;
							}
							return;
						}
						Value = rd;
						State = 0;
					}
				}
			}

			//добавление к коллекции Data
			public void AddData(int i, int j)
			{
				// Negative arguments are ignored. The new item becomes function parameter "D" +
				// new count, e.g. the third item is D3, matching the naming LoadData uses.
				lock (this)
				{
                    if (j < 0 || i < 0)
                    {
                        return;
                    }
					Data.Add(new DPenClass(i, j));
                    Data.TrimToSize();
					Func.AddParam("D" + Data.Count.ToString(), ((DPenClass)Data[Data.Count - 1]).GetNamesObject());
				}
			} //add data
			//удаление из коллекции Data
			public void RemoveDataAt(int index)
			{
				lock(this)
				{
					// The function parameter is removed before the bounds check, so it is dropped
					// even when index is beyond Data.
					Func.DelParam(index);
					if (index >= Data.Count)
					{
						return;
					}
					((NamesClass)Data[index]).Deleted = true;
					Data.RemoveAt(index);
				}
			} //remove data

			#region Работа с файлами
			/// <summary>
			/// Загрузка состояния видового класса из файла.
			/// </summary>
			public bool LoadSettings(bool ADCLoad)
			{
                // Reads Channal.rmt in the order SaveSettings writes it. The first five lines are
                // Name, Number, Type, Calc and Major. Only type 0 and type 3 then read further,
                // and each uses its own offset.
                byte b_result=0;
                byte i = 0;
                string tmp_str = "";
                StreamReader file_stream = null;
                bool Answer = true;

                int res;
                string ChanPath = Constants_Enums.PrjDir + ParentPeriferal.ParentDevice.PrjName + "\\Periferals\\" + ParentPeriferal.Index.ToString() + "\\Channals\\" + Index.ToString();

                try
                {
                    if (!Directory.Exists(ChanPath))
                    {
                        return false;
                    }
                    if (!File.Exists(ChanPath + "\\Channal.rmt"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл канала не найден. Загрузка настроек невозможна.", 0));
                        return false;
                    }
                    file_stream = new StreamReader(ChanPath + "\\Channal.rmt");
                    Set_Name(file_stream.ReadLine());
                    Set_Number(file_stream.ReadLine());
                    tmp_str = file_stream.ReadLine();
                    b_result = StrToByte(tmp_str, out i);
                    if (i == 0)
                    {
                        Set_Type(b_result);
                    }
                    Set_Calc(file_stream.ReadLine());
                    tmp_str = file_stream.ReadLine();
                    b_result = StrToByte(tmp_str, out i);
                    if (i == 0)
                    {
                        Set_Major(b_result);
                    }
                    if (Type == 0)
                    {
                        // With ADCLoad these file values are skipped, because the peripheral then
                        // reads them from the module.
                        if (!ADCLoad)
                        {
                            tmp_str = file_stream.ReadLine();
                            b_result = StrToByte(tmp_str, out i);
                            if (i == 0)
                            {
                                Set_typedat(b_result);
                            }
                            tmp_str = file_stream.ReadLine();
                            b_result = StrToByte(tmp_str, out i);
                            if (i == 0)
                            {
                                Set_Sxema(b_result);
                            }
                            Set_Usr(file_stream.ReadLine());
                            Set_R0(file_stream.ReadLine());
                            Set_Rprov(file_stream.ReadLine());
                            Set_CorrPointMax(file_stream.ReadLine());
                            Set_CorrPointMin(file_stream.ReadLine());
                            tmp_str = file_stream.ReadLine();
                            b_result = StrToByte(tmp_str, out i);
                            if (i == 0)
                            {
                                Set_CorrEnable(b_result);
                            }
                            Set_Corr0(file_stream.ReadLine());
                            Set_CorrDiap(file_stream.ReadLine());
                            Set_DiapMax(file_stream.ReadLine());
                            Set_DiapMin(file_stream.ReadLine());
                            Set_CutLow(file_stream.ReadLine());
                            Set_CutHi(file_stream.ReadLine());
                            // Consumes the typecomp line so the next read lands on Pcomp0.
                            tmp_str = file_stream.ReadLine();
                            b_result = StrToByte(tmp_str, out i);
                            Set_Pcomp0(file_stream.ReadLine());
                            tmp_str = file_stream.ReadLine();
                            b_result = StrToByte(tmp_str, out i);
                            if (i == 0)
                            {
                                Set_KvKor(b_result);
                            }
                            tmp_str = file_stream.ReadLine();
                            b_result = StrToByte(tmp_str, out i);
                            if (i == 0)
                            {
                                Set_LinKvKor(b_result);
                            }
                        }
                    }
                    else if (Type == 3)
                    {
                        // Skips the 18 analog-input lines (typedat through LinKvKor) to reach dPL,
                        // dPH and PVIType.
                        for (res = 0; res < 18; res++)
                        {
                            tmp_str = file_stream.ReadLine();
                        }
                        Set_dPL(file_stream.ReadLine());
                        Set_dPH(file_stream.ReadLine());
                        tmp_str = file_stream.ReadLine();
                        b_result = StrToByte(tmp_str, out i);
                        if (i == 0)
                        {
                            Set_PVIType(b_result);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров канала " + Name + "." + ex.Message, 0));
                    Answer = false;
                }
                finally
                {
                    if (file_stream != null) file_stream.Close();
                }
                return Answer;
			}

			public void LoadData()
			{
				// Clears Data and the function parameters. For relay and current-output channels
				// it then reloads one DPenClass per DPenData subfolder.
				byte i=0, maxCount=0;
				int j=0;
				string[] dirs;
				int k;
				string ChanPath = Constants_Enums.PrjDir + ParentPeriferal.ParentDevice.PrjName + "\\Periferals\\" + ParentPeriferal.Index.ToString() + "\\Channals\\" + Index.ToString();
				
				try
				{
					if (!Directory.Exists(ChanPath))
					{
						return;
					}
					Data.Clear();
					Func.ClrParam();
					if (Type == 2 || Type == 3) //if rele or aout
					{
						if (Directory.Exists(ChanPath+"\\DPenData"))
						{
							dirs=Directory.GetDirectories(ChanPath+"\\DPenData");
							maxCount=(byte)dirs.Length;

							lock(Data.SyncRoot)
							{
								if (maxCount > 0)
								{
									//извлекам имена файлов
									for (k=0;k<maxCount;k++)
									{
										j=dirs[k].LastIndexOf("\\");
										if (dirs[k].Length>j+1)
										{
											dirs[k]=dirs[k].Substring(j+1);
										}
									}
									// Folders are matched by the names "0", "1", ... up to the
									// folder count minus one, so items load in numeric order.
									// Example: folders 0 and 1 load as D1 and D2.
									for (;i<maxCount;i++) //из порядка папок в порядок файлов
									{
										for (k=0;k<maxCount;k++)
										{
											if (i.ToString() == dirs[k])
											{
												Data.Add(new DPenClass());
												((DPenClass)Data[Data.Count-1]).LoadSettings(ChanPath + "\\DPenData\\" + dirs[k]);
												Func.AddParam("D" + Data.Count.ToString(),((DPenClass)Data[Data.Count-1]).GetNamesObject());
												break;
											}
										}
									}
								}
							}
						} //directory exist
					} //if rele or aout
					Data.TrimToSize();
				}
				catch (Exception ex)
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. дискр. параметров выхода "+Name+"."+ex.Message, 0));
				}
			} //LoadData()

			/// <summary>
			/// Метод сохраняет выбранные настройки в файл.
			/// </summary>
			public bool SaveSettings()
			{
				// Writes all 26 setting lines whatever the type, so the fixed offsets in
				// LoadSettings stay valid for every channel.
				byte i=0;
				StreamWriter file_stream = null;
				string ChanPath = Constants_Enums.PrjDir + ParentPeriferal.ParentDevice.PrjName + "\\Periferals\\" + ParentPeriferal.Index.ToString() + "\\Channals\\" + Index.ToString();
				bool Answer = true;
				
				try
				{
					if (!Directory.Exists(ChanPath)) 
					{
						Directory.CreateDirectory(ChanPath);
					}
					file_stream = new StreamWriter(File.Create(ChanPath + "\\Channal.rmt"));
					file_stream.WriteLine(Name);
					file_stream.WriteLine(Number.ToString());
					file_stream.WriteLine(Type.ToString());
					file_stream.WriteLine(Calc);
					file_stream.WriteLine(Major.ToString());
					file_stream.WriteLine(typedat.ToString());
					file_stream.WriteLine(Sxema.ToString());
					file_stream.WriteLine(Usr.ToString());
					file_stream.WriteLine(R0.ToString());
					file_stream.WriteLine(Rprov.ToString());
					file_stream.WriteLine(CorrPointMax.ToString());
					file_stream.WriteLine(CorrPointMin.ToString());
					file_stream.WriteLine(CorrEnable.ToString());
					file_stream.WriteLine(Corr0.ToString());
					file_stream.WriteLine(CorrDiap.ToString());
					file_stream.WriteLine(DiapMax.ToString());
					file_stream.WriteLine(DiapMin.ToString());
					file_stream.WriteLine(CutLow.ToString());
					file_stream.WriteLine(CutHi.ToString());
					file_stream.WriteLine(typecomp.ToString());
					file_stream.WriteLine(Pcomp0.ToString());
					file_stream.WriteLine(KvKor.ToString());
					file_stream.WriteLine(LinKvKor.ToString());
					file_stream.WriteLine(dPL.ToString());
					file_stream.WriteLine(dPH.ToString());
					file_stream.WriteLine(PVIType.ToString());
					if ((Type == 2)||(Type == 3)) //if rele or aout
					{
						// The DPenData folder is deleted and rebuilt. Items are written to
						// subfolders 0, 1, ... in list order, which LoadData reads back in the
						// same order.
						ChanPath=ChanPath + "\\DPenData";
						if (Directory.Exists(ChanPath))
						{
							Directory.Delete(ChanPath, true);
						}
						Directory.CreateDirectory(ChanPath);
						lock(Data.SyncRoot)
						{
							foreach(DPenClass item in Data)
							{
								item.SaveSettings(ChanPath + "\\" + i.ToString());
								i++;
							}
						}
					} //if rele or aout
				}
				catch (Exception ex)
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров канала "+Name+"."+ex.Message, 0));
					Answer = false;
				}
				finally
				{
					if (file_stream != null)
					{
						file_stream.Flush();
						file_stream.Close();
					}
				}
				return Answer;
			}//SaveSettings

			#endregion
		}//class Channal_class

		#endregion

		/// <summary>
		/// Number of this peripheral's folder under Periferals; every settings path of the
		/// peripheral and its channels is built from it.
		/// </summary>
		public int Index = 0;

		/// <summary>
		/// Holds Channal_class objects. Writers lock its SyncRoot for bulk changes.
		/// </summary>
		public ArrayList Channal = new ArrayList();

		/// <summary>
		///  [37]-MT6-01-IA6Ex.
		/// </summary>
		public string Types = "[37]MT6-01-IA6Ex";

		/// <summary>
		/// Type 37 also triggers the version query in GetParamsFromADC.
		/// </summary>
		public byte Type = 37; // Type of device

		public string VerInfo = "";

		private byte pAddress = 1;
		public string strAddress = "1";

		public byte DInCount = 0;
		public byte RelayCount = 0;
		[NonSerialized]
		private byte RelayStateMass = 0;

		public byte ADCCount = 0;
		public byte PVICount = 0;

		public byte MissingParcels = 0;

		/// <summary>
		/// Only sets the name and owner; channels and settings come from AddChannal and
		/// LoadSettings.
		/// </summary>
		public PeriferalsClass(DeviceVariables ParentDevice, string name)
		{
			//Name
			Name = name;
			this.ParentDevice = ParentDevice;
		}
	}
}
