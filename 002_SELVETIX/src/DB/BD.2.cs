using System;
using System.IO;
using System.Collections;


namespace DB
{

	public partial class BD
	{
		#region Constants
		/// <summary>
		/// pen.txt, ust.txt and trend.txt at the archive root are text indexes. Update finds an
		/// entry by its number times a fixed byte stride, so every entry in one file must keep the
		/// same length.
		/// </summary>
		const string filenamePen = "pen.txt";
		const string filenameUst = "ust.txt";
		const string filenameTrend = "trend.txt";
		const string filenameRele = "rele.txt";
		/// <summary>
		/// .pen, .evt and .rel files sit in the archive folder, while .ust and .trd files sit in a
		/// subfolder named after their pen. Here .ptm is only renamed together with its .pen file.
		/// </summary>
		const string fileextPen = ".pen";
		const string fileextPenTail = ".ptm";
		const string fileextUst = ".ust";
		const string fileextTrend = ".trd";
		const string fileextEvent = ".evt";
		const string fileextRele = ".rel";
		const long MaxLengthPen = 9223372036854775807;
		/// <summary>
		/// A pen record is 15 bytes: six timestamp bytes (year minus 2000, month, day, hour,
		/// minute, second), a 4-byte float at offset 6 and an error byte at offset 14. Bytes 10 to
		/// 13 are not read by this class.
		/// </summary>
		const byte L_pen = 15;
		/// <summary>
		/// Threshold, trend, event and relay records are 7 bytes: the same six timestamp bytes
		/// followed by one state byte, 0 or 1.
		/// </summary>
		const byte L_set = 7;
		const byte L_event = 7;
		#endregion

		#region Variables
		/// <summary>
		/// BreakFlag cancels reads and searches, and AbortFlag cancels writes. Both are read
		/// outside the lock so another thread can stop a call. A cancelled call returns true, the
		/// same value as success.
		/// </summary>
		public bool BreakFlag = false;
		public bool AbortFlag = false;
		public string Name;
		/// <summary>
		/// StopCopy makes CopyTo return true at its next check, and files already copied stay in
		/// place. CopyValue is a 0 to 100 progress figure shared by CopyTo and Search.
		/// </summary>
		public bool StopCopy = false;
		public byte CopyValue = 0;
		/// <summary>
		/// SearchSize is the byte span of the current Search window and the divisor for CopyValue.
		/// SearchCount counts records examined since the last search that started with Next false.
		/// </summary>
		public long SearchSize = 0;
		long SearchCount = 0;
		public string LastErrorMsg = "";
		#endregion

		#region Creation
		public BD() {}

		/// <summary>
		/// Sets the archive name used by every later path and creates Storage Card\BD\&lt;name&gt;\
		/// if it is missing. Returns false only when the folder cannot be created.
		/// </summary>
		public bool Initiate(string sName)
		{
			lock(this)
			{
				try 
				{
					Name = sName;
					string path = "Storage Card\\BD\\" + sName + "\\";
					
					try 
					{ 
						if(!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path); 
						return true;
					}
					catch
					{
						return false;
					}
				}
				finally
				{}
			}
		}
		#endregion

		#region Запись
		/// <summary>
		/// Appends the state changes queued in mySet.arDB to the pen's .ust file, which loops. Once
		/// the device reports LowDBMemory, writing wraps to offset 0 and overwrites the oldest
		/// records. mySet.iW is the byte offset of the next write and is kept on a 7-byte record
		/// boundary. Returns true when there is nothing to write or on a cancel, and false on an
		/// I/O failure.
		/// </summary>
		public bool AddBlock(SELVETIX.Variables.PenClass.UstClass mySet)
		{
			// Checked before taking the lock so a pending write can be dropped without waiting for
			// a read in progress.
			if(AbortFlag) return AbortFlag;
			lock(this)
			{
				#region Установки
				if (mySet.arDB.Count == 0)
			 	{
					return(true);
				}
				FileStream fs = null;
				ArrayList arUstWrite = new ArrayList();

				try
				{
					// Takes the queued items and empties the queue under its SyncRoot, so the
					// producer can keep adding while the file is written. Items taken here are not
					// put back if the write later fails.
					lock (mySet.arDB.SyncRoot)
					{
						foreach (SetData SD in mySet.arDB)
						{
							arUstWrite.Add(SD);
						}
						mySet.arDB.Clear();
						mySet.arDB.TrimToSize();
					}
					if(AbortFlag) 
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					string folderPath = "Storage Card\\BD\\" + Name + "\\" + mySet.ParentPen.Name;
					string filePath = folderPath + "\\" + mySet.Name + fileextUst;

					// Only state changes are stored, and a run of equal states keeps just its
					// first item. Example: states 0,0,1,1,0 become 0,1,0, each with the time of
					// its first item.
					int i = 1;
					while(i < arUstWrite.Count)
					{
						if(((SetData)arUstWrite[i-1]).State == ((SetData)arUstWrite[i]).State)
						{
							arUstWrite.RemoveAt(i);
						}
						else i++;
					}

					// A lone off state for a set with no file yet is not written, so no file is
					// created only to say the state is off.
					if ((arUstWrite.Count == 1) && !((SetData)arUstWrite[0]).State  && ! System.IO.File.Exists(filePath)) // если пустая установка в архиве и первое состояние пустая
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(true);
					}

					if (!System.IO.Directory.Exists(folderPath))  // проверю наличие директорий. Сначало директория для совокупности датчиков
					{
						System.IO.Directory.CreateDirectory(folderPath);
					}					

					if (!System.IO.File.Exists(filePath)) // проверю наличие файла. Если его нет, то список установок был изменен.
					{
						Update(mySet, mySet.Name);  //Будет запись установок в файл BD.ust
					}

					fs = new FileStream(filePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
					if (fs == null)
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(false);
					}
					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					// An empty file always restarts writing at offset 0, whatever iW held.
					if(fs.Length == 0) mySet.iW = 0;
					// A negative or past-the-end iW is rebuilt from the record timestamps by
					// GetIndex. That fails when the file holds less than one whole record.
					if(mySet.iW < 0 ||  mySet.iW > fs.Length)
					{
						long indTemp;
						if(!GetIndex(fs, L_set, out indTemp))
						{
							fs.Close();
							if(arUstWrite != null) { arUstWrite.Clear(); arUstWrite.TrimToSize(); }
							return(false);
						}
						mySet.iW = indTemp;
					}

					// Ring wrap: when the card is short of space, a write point at the end of the
					// file moves to offset 0. New records then overwrite the oldest and the file
					// stops growing. From then on, records from iW to the end are older than those
					// before iW.
					if(mySet.iW == fs.Length && mySet.ParentPen.ParentDevice.LowDBMemory) mySet.iW = 0;

					if(arUstWrite.Count > 0)
					{
						// The state byte of the newest stored record is the last byte before iW,
						// or the last byte of the file after a wrap to 0. A first new item equal
						// to it is dropped so the file still holds only changes. With less than
						// one record in the file there is nothing to compare, so leading off
						// states are dropped instead and the file begins with an on state.
						if(fs.Length >= L_set) 
						{
							#region остановка, если прверяемый сегмент такой же
							byte[] temp = new byte[1];

							if(mySet.iW == 0) fs.Seek(fs.Length - 1, System.IO.SeekOrigin.Begin);
							else fs.Seek(mySet.iW - 1, System.IO.SeekOrigin.Begin); 

							if(AbortFlag) 
							{
								fs.Close();
								arUstWrite.Clear();
								arUstWrite.TrimToSize();
								return(AbortFlag);
							}
					
							fs.Read(temp, 0, temp.Length);

							if(Convert.ToBoolean(temp[0]) == ((SetData)arUstWrite[0]).State) 
							{
								arUstWrite.RemoveAt(0);
							}
							#endregion
						}
						else
						{
							while(arUstWrite.Count > 0 && !((SetData)arUstWrite[0]).State) arUstWrite.RemoveAt(0);
						}
					}

					if(arUstWrite.Count == 0)
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(true);
					}

					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}
					
					#region Воспроизведение записи в конец файла
					// Writing at iW overwrites old records after a wrap and extends the file
					// otherwise.
					fs.Seek(mySet.iW, System.IO.SeekOrigin.Begin);

					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					// The whole block goes out in one Write, so a cancel inside the loop below
					// writes nothing.
					byte[] bar = new byte[arUstWrite.Count * L_set];

					for (int i2 = 0; i2 < arUstWrite.Count; i2++)
					{
						if(AbortFlag) 
						{
							fs.Close();
							arUstWrite.Clear();
							arUstWrite.TrimToSize();
							return(AbortFlag);
						}

						DateTime dtTemp = ((SetData)arUstWrite[i2]).DT;
						// The year is stored as an offset from 2000 in one byte, so only 2000 to
						// 2255 round-trip; other years wrap in the unchecked cast. Example: 2013
						// is stored as 13.
						bar[i2 * L_set + 0] =  (byte)(dtTemp.Year - 2000);
						bar[i2 * L_set + 1] =  (byte)dtTemp.Month;
						bar[i2 * L_set + 2] =  (byte)dtTemp.Day;
						bar[i2 * L_set + 3] =  (byte)dtTemp.Hour;
						bar[i2 * L_set + 4] =  (byte)dtTemp.Minute;
						bar[i2 * L_set + 5] =  (byte)dtTemp.Second;
						bar[i2 * L_set + 6] =  Convert.ToByte(((SetData)arUstWrite[i2]).State);
					}

					fs.Write(bar, 0, bar.Length);
					fs.Flush();
					fs.Close();
					#endregion
					
					// iW advances past the whole block: 3 records move it by 21 bytes.
					mySet.iW += bar.Length;
					arUstWrite.Clear();
					arUstWrite.TrimToSize();
					return(true);
				}
				catch(Exception exception)
				{
					// Failures are reported through LastErrorMsg and a false return, not by an
					// exception.
					LastErrorMsg = "AddBlock()Уст. - " + exception.Message;
					if(fs != null) fs.Close();
					if (arUstWrite != null) { arUstWrite.Clear(); arUstWrite.TrimToSize(); }
					return(false);
				}
				#endregion
			}
		}

		/// <summary>
		/// Same steps as the threshold overload, applied to the pen's .trd file.
		/// </summary>
		public bool AddBlock(SELVETIX.Variables.PenClass.TrendClass mySet)
		{
			if(AbortFlag) return AbortFlag;
			lock(this)
			{
				#region Тренды
				if (mySet.arDB.Count == 0)
			 	{
					return(true);
				}
				FileStream fs = null;
				ArrayList arUstWrite = new ArrayList();
				try
				{
					lock (mySet.arDB.SyncRoot)
					{
						foreach (SetData SD in mySet.arDB)
						{
							arUstWrite.Add(SD);
						}
						mySet.arDB.Clear();
						mySet.arDB.TrimToSize();
					}
					if(AbortFlag) 
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					string folderPath = "Storage Card\\BD\\" + Name + "\\" + mySet.ParentPen.Name;
					string filePath = folderPath + "\\" + mySet.Name + fileextTrend;

					int i = 1;
					while(i < arUstWrite.Count)
					{
						if(((SetData)arUstWrite[i-1]).State == ((SetData)arUstWrite[i]).State)
						{
							arUstWrite.RemoveAt(i);
						}
						else i++;
					}

					if ((arUstWrite.Count == 1) && !((SetData)arUstWrite[0]).State  && ! System.IO.File.Exists(filePath)) // если пустая установка в архиве и первое состояние пустая
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(true);
					}

					if (!System.IO.Directory.Exists(folderPath))  // проверю наличие директорий. Сначало директория для совокупности датчиков
					{
						System.IO.Directory.CreateDirectory(folderPath);
					}					

					if (!System.IO.File.Exists(filePath)) // проверю наличие файла. Если его нет, то список установок был изменен.
					{
						Update(mySet, mySet.Name);
					}

					fs = new FileStream(filePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
					if (fs == null)
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(false);
					}
					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					if(fs.Length == 0) mySet.iW = 0;
					if(mySet.iW < 0 ||  mySet.iW > fs.Length)
					{
						long indTemp;
						if(!GetIndex(fs, L_set, out indTemp))
						{
							fs.Close();
							if(arUstWrite != null) { arUstWrite.Clear(); arUstWrite.TrimToSize(); }
							return(false);
						}
						mySet.iW = indTemp;
					}

					if(mySet.iW == fs.Length && mySet.ParentPen.ParentDevice.LowDBMemory) mySet.iW = 0;

					if(arUstWrite.Count > 0)
					{
						if(fs.Length >= L_set) 
						{
							#region остановка, если прверяемый сегмент такой же
							byte[] temp = new byte[1];

							if(mySet.iW == 0) fs.Seek(fs.Length - 1, System.IO.SeekOrigin.Begin);
							else fs.Seek(mySet.iW - 1, System.IO.SeekOrigin.Begin); 

							if(AbortFlag) 
							{
								fs.Close();
								arUstWrite.Clear();
								arUstWrite.TrimToSize();
								return(AbortFlag);
							}
					
							fs.Read(temp, 0, temp.Length);

							if(Convert.ToBoolean(temp[0]) == ((SetData)arUstWrite[0]).State) 
							{
								arUstWrite.RemoveAt(0);
							}
							#endregion
						}
						else
						{
							while(arUstWrite.Count > 0 && !((SetData)arUstWrite[0]).State) arUstWrite.RemoveAt(0);
						}
					}

					if(arUstWrite.Count == 0)
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(true);
					}

					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}
					
					#region Воспроизведение записи в конец файла
					fs.Seek(mySet.iW, System.IO.SeekOrigin.Begin);

					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					byte[] bar = new byte[arUstWrite.Count * L_set];

					for (int i2 = 0; i2 < arUstWrite.Count; i2++)
					{
						if(AbortFlag) 
						{
							fs.Close();
							arUstWrite.Clear();
							arUstWrite.TrimToSize();
							return(AbortFlag);
						}

						DateTime dtTemp = ((SetData)arUstWrite[i2]).DT;
						bar[i2 * L_set + 0] =  (byte)(dtTemp.Year - 2000);
						bar[i2 * L_set + 1] =  (byte)dtTemp.Month;
						bar[i2 * L_set + 2] =  (byte)dtTemp.Day;
						bar[i2 * L_set + 3] =  (byte)dtTemp.Hour;
						bar[i2 * L_set + 4] =  (byte)dtTemp.Minute;
						bar[i2 * L_set + 5] =  (byte)dtTemp.Second;
						bar[i2 * L_set + 6] =  Convert.ToByte(((SetData)arUstWrite[i2]).State);
					}

					fs.Write(bar, 0, bar.Length);
					fs.Flush();
					fs.Close();
					#endregion
					
					mySet.iW += bar.Length;
					arUstWrite.Clear();
					arUstWrite.TrimToSize();
					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "AddBlock()Тренд. - " + exception.Message;
					if(fs != null) fs.Close();
					if (arUstWrite != null) { arUstWrite.Clear(); arUstWrite.TrimToSize(); }
					return(false);
				}
				#endregion
			}
		}

		/// <summary>
		/// Same steps for the event's .evt file, which sits in the archive folder itself. No pen
		/// subfolder is created here and Update is not called.
		/// </summary>
		public bool AddBlock(SELVETIX.Variables.EventClass mySet)
		{
			if(AbortFlag) return AbortFlag;
			lock(this)
			{
				#region События
				if (mySet.arDB.Count == 0)
				{
					return(true);
				}
				FileStream fs = null;
				ArrayList arUstWrite = new ArrayList();

				try
				{
					lock (mySet.arDB.SyncRoot)
					{
						foreach (SetData SD in mySet.arDB)
						{
							arUstWrite.Add(SD);
						}
						mySet.arDB.Clear();
						mySet.arDB.TrimToSize();
					}
					if(AbortFlag) 
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					string filePath = "Storage Card\\BD\\" + Name + "\\" + mySet.Name + fileextEvent;

					int i = 1;
					while(i < arUstWrite.Count)
					{
						if(((SetData)arUstWrite[i-1]).State == ((SetData)arUstWrite[i]).State)
						{
							arUstWrite.RemoveAt(i);
						}
						else i++;
					}

					if ((arUstWrite.Count == 1) && !((SetData)arUstWrite[0]).State  && ! System.IO.File.Exists(filePath)) // если пустая установка в архиве и первое состояние пустая
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(true);
					}

					fs = new FileStream(filePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
					if (fs == null)
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(false);
					}
					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					if(fs.Length == 0) mySet.iW = 0;
					if(mySet.iW < 0 ||  mySet.iW > fs.Length)
					{
						long indTemp;
						if(!GetIndex(fs, L_set, out indTemp))
						{
							fs.Close();
							if(arUstWrite != null) { arUstWrite.Clear(); arUstWrite.TrimToSize(); }
							return(false);
						}
						mySet.iW = indTemp;
					}

					if(mySet.iW == fs.Length && mySet.ParentDevice.LowDBMemory) mySet.iW = 0;

					if(arUstWrite.Count > 0)
					{
						if(fs.Length >= L_set) 
						{
							#region остановка, если прверяемый сегмент такой же
							byte[] temp = new byte[1];

							if(mySet.iW == 0) fs.Seek(fs.Length - 1, System.IO.SeekOrigin.Begin);
							else fs.Seek(mySet.iW - 1, System.IO.SeekOrigin.Begin); 

							if(AbortFlag) 
							{
								fs.Close();
								arUstWrite.Clear();
								arUstWrite.TrimToSize();
								return(AbortFlag);
							}
					
							fs.Read(temp, 0, temp.Length);

							if(Convert.ToBoolean(temp[0]) == ((SetData)arUstWrite[0]).State) 
							{
								arUstWrite.RemoveAt(0);
							}
							#endregion
						}
						else
						{
							while(arUstWrite.Count > 0 && !((SetData)arUstWrite[0]).State) arUstWrite.RemoveAt(0);
						}
					}

					if(arUstWrite.Count == 0)
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(true);
					}

					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}
					
					#region Воспроизведение записи в конец файла
					fs.Seek(mySet.iW, System.IO.SeekOrigin.Begin);

					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					byte[] bar = new byte[arUstWrite.Count * L_set];

					for (int i2 = 0; i2 < arUstWrite.Count; i2++)
					{
						if(AbortFlag) 
						{
							fs.Close();
							arUstWrite.Clear();
							arUstWrite.TrimToSize();
							return(AbortFlag);
						}

						DateTime dtTemp = ((SetData)arUstWrite[i2]).DT;
						bar[i2 * L_set + 0] =  (byte)(dtTemp.Year - 2000);
						bar[i2 * L_set + 1] =  (byte)dtTemp.Month;
						bar[i2 * L_set + 2] =  (byte)dtTemp.Day;
						bar[i2 * L_set + 3] =  (byte)dtTemp.Hour;
						bar[i2 * L_set + 4] =  (byte)dtTemp.Minute;
						bar[i2 * L_set + 5] =  (byte)dtTemp.Second;
						bar[i2 * L_set + 6] =  Convert.ToByte(((SetData)arUstWrite[i2]).State);
					}

					fs.Write(bar, 0, bar.Length);
					fs.Flush();
					fs.Close();
					#endregion
					
					mySet.iW += bar.Length;
					arUstWrite.Clear();
					arUstWrite.TrimToSize();
					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "AddBlockF()Событие - " + exception.Message;
					if(fs != null) fs.Close();
					if (arUstWrite != null) { arUstWrite.Clear(); arUstWrite.TrimToSize(); }
					return(false);
				}
				#endregion
			}
		}

		/// <summary>
		/// Same steps for a relay channel's .rel file in the archive folder, using ReleData items.
		/// </summary>
		public bool AddBlock(SELVETIX.Variables.PeriferalsClass.Channal_class mySet)
		{
			if(AbortFlag) return AbortFlag;
			lock(this)
			{
				#region Реле
				if (mySet.arDB.Count == 0)
			 	{
					return(true);
				}
				FileStream fs = null;
				ArrayList arUstWrite = new ArrayList();
				try
				{
					lock (mySet.arDB.SyncRoot)
					{
						foreach (ReleData SD in mySet.arDB)
						{
							arUstWrite.Add(SD);
						}
						mySet.arDB.Clear();
						mySet.arDB.TrimToSize();
					}
					if(AbortFlag) 
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					string filePath = "Storage Card\\BD\\" + Name + "\\" + mySet.Name + fileextRele;

					int i = 1;
					while(i < arUstWrite.Count)
					{
						if(((ReleData)arUstWrite[i-1]).State == ((ReleData)arUstWrite[i]).State)
						{
							arUstWrite.RemoveAt(i);
						}
						else i++;
					}

					if ((arUstWrite.Count == 1) && !((ReleData)arUstWrite[0]).State  && ! System.IO.File.Exists(filePath)) // если пустая установка в архиве и первое состояние пустая
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(true);
					}

					fs = new FileStream(filePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
					if (fs == null)
					{
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(false);
					}
					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					if(fs.Length == 0) mySet.iW = 0;
					if(mySet.iW < 0 ||  mySet.iW > fs.Length)
					{
						long indTemp;
						if(!GetIndex(fs, L_set, out indTemp))
						{
							fs.Close();
							if(arUstWrite != null) { arUstWrite.Clear(); arUstWrite.TrimToSize(); }
							return(false);
						}
						mySet.iW = indTemp;
					}

					if(mySet.iW == fs.Length && mySet.ParentPeriferal.ParentDevice.LowDBMemory) mySet.iW = 0;

					if(arUstWrite.Count > 0)
					{
						if(fs.Length >= L_set) 
						{
							#region остановка, если прверяемый сегмент такой же
							byte[] temp = new byte[1];

							if(mySet.iW == 0) fs.Seek(fs.Length - 1, System.IO.SeekOrigin.Begin);
							else fs.Seek(mySet.iW - 1, System.IO.SeekOrigin.Begin); 

							if(AbortFlag) 
							{
								fs.Close();
								arUstWrite.Clear();
								arUstWrite.TrimToSize();
								return(AbortFlag);
							}
					
							fs.Read(temp, 0, temp.Length);

							if(Convert.ToBoolean(temp[0]) == ((ReleData)arUstWrite[0]).State) 
							{
								arUstWrite.RemoveAt(0);
							}
							#endregion
						}
						else
						{
							while(arUstWrite.Count > 0 && !((ReleData)arUstWrite[0]).State) arUstWrite.RemoveAt(0);
						}
					}

					if(arUstWrite.Count == 0)
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(true);
					}

					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}
					
					#region Воспроизведение записи в конец файла
					fs.Seek(mySet.iW, System.IO.SeekOrigin.Begin);

					if(AbortFlag) 
					{
						fs.Close();
						arUstWrite.Clear();
						arUstWrite.TrimToSize();
						return(AbortFlag);
					}

					byte[] bar = new byte[arUstWrite.Count * L_set];

					for (int i2 = 0; i2 < arUstWrite.Count; i2++)
					{
						if(AbortFlag) 
						{
							fs.Close();
							arUstWrite.Clear();
							arUstWrite.TrimToSize();
							return(AbortFlag);
						}

						DateTime dtTemp = ((ReleData)arUstWrite[i2]).DT;
						bar[i2 * L_set + 0] =  (byte)(dtTemp.Year - 2000);
						bar[i2 * L_set + 1] =  (byte)dtTemp.Month;
						bar[i2 * L_set + 2] =  (byte)dtTemp.Day;
						bar[i2 * L_set + 3] =  (byte)dtTemp.Hour;
						bar[i2 * L_set + 4] =  (byte)dtTemp.Minute;
						bar[i2 * L_set + 5] =  (byte)dtTemp.Second;
						bar[i2 * L_set + 6] =  Convert.ToByte(((ReleData)arUstWrite[i2]).State);
					}

					fs.Write(bar, 0, bar.Length);
					fs.Flush();
					fs.Close();
					#endregion
					
					mySet.iW += bar.Length;
					arUstWrite.Clear();
					arUstWrite.TrimToSize();
					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "AddBlock()Реле - " + exception.Message;
					if(fs != null) fs.Close();
					if (arUstWrite != null) { arUstWrite.Clear(); arUstWrite.TrimToSize(); }
					return(false);
				}
				#endregion
			}
		}
		#endregion

		#region Индекс

		/// <summary>
		/// Points myPen.iR at a record of the looping .pen file by time. IndexType -1 picks the
		/// last record at or before DT_index, 1 the first record at or after it, and 0 accepts only
		/// an exact match. Returns false for a bad IndexType, a missing file or no matching record.
		/// For -1, an iR of -1 means nothing is earlier than DT_index. A cancel returns true and
		/// leaves iR unchanged.
		/// </summary>
		public bool SetIndex(SELVETIX.Variables.PenClass myPen, DateTime DT_index, int IndexType)
		{
			if(BreakFlag) return BreakFlag;
			lock(this)
			{
				FileStream fs = null;
				try
				{
					if(IndexType < -1 || IndexType > 1) 
					{
						return(false);
					}
					string fileName = "Storage Card\\BD\\" + Name + "\\" + myPen.Name + fileextPen;
					if(!System.IO.File.Exists(fileName))
					{
						return(false);
					}

					fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					if(fs == null)
					{
						return(false);
					}
					if(BreakFlag) 
					{
						fs.Close();
						return(false);
					}
					long indexNow1 = 0;
					long indexNow2 = fs.Length;

					if(myPen.iW < 0 ||  myPen.iW > fs.Length)
					{
						long indTemp;
						if(!GetIndex(fs, L_pen, out indTemp))
						{
							fs.Close();
							return(false);
						}
						myPen.iW = indTemp;
					}
					long indexTail = myPen.iW;

					// The range checks need at least two records before iW; with fewer, the whole
					// file is searched as one span. DT1 is the record at offset 0 and DT2 the
					// newest record, just before iW.
					if(indexTail - L_pen - indexNow1 >= L_pen)
					{
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}
						DateTime DT1;
						if(!GetDT(fs, indexNow1, out DT1)) 
						{
							fs.Close();
							return(false);
						}

						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}
						DateTime DT2;
						if(!GetDT(fs, indexTail - L_pen, out DT2)) 
						{
							fs.Close();
							return(false);
						}

						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}
						// DT_index is later than the newest record: -1 gives that record and 1
						// gives iW, where the next record will go.
						if(DT_index > DT2)
						{
							bool tempbool1 = true;
							switch(IndexType)
							{
								case -1: myPen.iR = indexTail - L_pen; break;	
								case 0: tempbool1 = false; break;
								case 1: myPen.iR = indexTail; break;								
							}
							fs.Close();
							return(tempbool1);
						}
						// DT_index is earlier than offset 0, so it can only lie in the older part
						// from iW to the end of the file. That part exists only after a wrap.
						if(DT_index < DT1)
						{
							if(indexNow2 - indexTail >= L_pen)
							{

								if(BreakFlag) 
								{
									fs.Close();
									return(BreakFlag);
								}
								if(!GetDT(fs, indexTail, out DT1)) 
								{
									fs.Close();
									return(false);
								}

								if(BreakFlag) 
								{
									fs.Close();
									return(BreakFlag);
								}

								if(!GetDT(fs, indexNow2 - L_pen, out DT2)) 
								{
									fs.Close();
									return(false);
								}

								if(BreakFlag) 
								{
									fs.Close();
									return(BreakFlag);
								}
								// DT_index is older than everything kept: -1 finds nothing and 1
								// gives iW, the oldest record.
								if(DT_index < DT1)
								{
									bool tempbool1 = true;
									switch(IndexType)
									{
										case -1: myPen.iR = -1; break;
										case 0: tempbool1 = false; break;
										case 1: myPen.iR = indexTail; break;
									}
									fs.Close();
									return(tempbool1);
								}
								// DT_index falls between the last record in the file and the one
								// at offset 0: -1 gives the last record in the file and 1 gives
								// offset 0.
								if(DT_index > DT2)
								{
									bool tempbool2 = true;
									switch(IndexType)
									{
										case -1: myPen.iR = indexNow2 - L_pen; break;
										case 0: tempbool2 = false; break;
										case 1: myPen.iR = indexNow1; break;
									}
									fs.Close();
									return(tempbool2);
								}
								
								// The search continues inside the older part, from iW to the end
								// of the file.
								indexNow1 = indexTail;
							}
							else
							{
								bool tempbool1 = true;
								switch(IndexType)
								{
									case -1: myPen.iR = -1; break;
									case 0: tempbool1 = false; break;
									case 1: myPen.iR = 0; break;
								}
								fs.Close();
								return(tempbool1);
							}							
						}

						// DT_index lies in the newer part, so the search is limited to offsets 0
						// to iW.
						if(indexNow1 != indexTail)
						{
							indexNow2 = indexTail;
						}
					}


					double size = indexNow2 - indexNow1;
					long offset = indexNow2 - L_pen;
					if(Math.Floor(size/L_pen) != size/L_pen) offset += (int)Math.Floor((double)(L_pen/2)) + 1;

					byte result = 1;
					byte Err = 0;
					while(result != 0)
					{
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}

						DateTime tempDT;
						if(!GetDT(fs, offset, L_pen, out tempDT, out Err)) 
						{
							fs.Close();
							return(false);
						}

						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}

						// result 0 means the probe matches, 1 that DT_index is earlier than the
						// probe, and 2 that it is later. The shorter-record searches below use
						// other codes.
						if(DT_index == tempDT) result = 0;
						else result = (byte)(Convert.ToByte(DT_index > tempDT) + 1);

						switch(result)
						{			
							case 0:										
								if(Err == 190 || Err == 191) indexNow2 = offset;
							break;
							case 1:										
								indexNow2 = offset;
							break;
							case 2:										
								indexNow1 = offset;
							break;
						}

						if(result != 0)
						{
							// Halves the span. A half ending mid-record is rounded up to the next
							// boundary by adding floor(15/2)+1 = 8. Example: bounds 0 and 45 give
							// a half of 22.5, so the probe is 22 + 8 = 30, the start of the third
							// record.
							size = indexNow2 - indexNow1;
							size /= 2;

							// The search stops when less than one record remains; offset is then
							// the last probe and is adjusted below.
							if(Math.Abs(size) < L_pen) break;

							offset = indexNow1 + (long)Math.Floor(Math.Abs(size));
							if(Math.Floor(size) != size) offset += (int)Math.Floor((double)(L_pen/2)) + 1;
						}
					}

					// After a miss, IndexType -1 steps back one record from a probe later than
					// DT_index, and 1 steps forward one record from a probe earlier than it. A
					// step below offset 0 becomes -1.
					switch(result)
					{			
						case 0:										
							myPen.iR = offset;							
						break;
						case 1:
							if(IndexType == -1) offset -= L_pen;
							if(offset < 0) offset = -1;
							myPen.iR = offset;							
						break;
						case 2:										
							if(IndexType == 1) offset += L_pen;
							myPen.iR = offset;							
						break;
					}
					fs.Close();
					// IndexType 0 succeeds only on an exact match.
					return(result == 0 || IndexType != 0);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "SetIndex() - " + exception.Message;
					if(fs != null) fs.Close();
					return(false);
				}
			}
		}
	
		/// <summary>
		/// Same time search as SetIndex(PenClass), but on a stream the caller opened, for
		/// L_obj-byte records, with the write offset passed in as iW and the result returned in
		/// Index. Unlike SetIndex, an exact hit on a record whose error byte is 190 or 191 does not
		/// end the search. The call also returns false when the last record read had such an error
		/// byte.
		/// </summary>
		public bool GetIndex(FileStream readStream, byte L_obj, DateTime DT_index, int IndexType, long iW, out long Index)
		{
			lock(this)
			{		
				#region объявления
				Index = 0;
				try
				{
					if(IndexType < -1 || IndexType > 1) 
					{
						return(false);
					}

					long indexNow1 = 0;
					long indexNow2 = readStream.Length;

					if(iW < 0 ||  iW > readStream.Length)
					{
						long indTemp;
						if(!GetIndex(readStream, L_obj, out indTemp))
						{
							return(false);
						}
						iW = indTemp;
					}
					long indexTail = iW;

					if(indexTail - L_obj - indexNow1 >= L_obj)
					{
						if(BreakFlag) 
						{
							return(BreakFlag);
						}
						DateTime DT1;
						if(!GetDT(readStream, indexNow1, out DT1)) 
						{
							return(false);
						}

						if(BreakFlag) 
						{
							return(BreakFlag);
						}
						DateTime DT2;
						if(!GetDT(readStream, indexTail - L_obj, out DT2)) 
						{
							return(false);
						}

						if(BreakFlag) 
						{
							return(BreakFlag);
						}
						if(DT_index > DT2)
						{
							bool tempbool1 = true;
							switch(IndexType)
							{
								case -1: Index = indexTail - L_obj; break;	
								case 0: tempbool1 = false; break;
								case 1: Index = indexTail; break;								
							}
							return(tempbool1);
						}
						if(DT_index < DT1)
						{
							if(indexNow2 - indexTail >= L_obj)
							{

								if(BreakFlag) 
								{
									return(BreakFlag);
								}
								if(!GetDT(readStream, indexTail, out DT1)) 
								{
									readStream.Close();
									return(false);
								}

								if(BreakFlag) 
								{
									return(BreakFlag);
								}
								if(!GetDT(readStream, indexNow2 - L_obj, out DT2)) 
								{
									readStream.Close();
									return(false);
								}

								if(BreakFlag) 
								{
									return(BreakFlag);
								}
								if(DT_index < DT1)
								{
									bool tempbool1 = true;
									switch(IndexType)
									{
										case -1: Index = -1; break;
										case 0: tempbool1 = false; break;
										case 1: Index = indexTail; break;
									}
									return(tempbool1);
								}
								if(DT_index > DT2)
								{
									bool tempbool2 = true;
									switch(IndexType)
									{
										case -1: Index = indexNow2 - L_obj; break;
										case 0: tempbool2 = false; break;
										case 1: Index = indexNow1; break;
									}
									return(tempbool2);
								}
								
								indexNow1 = indexTail;
							}
							else
							{
								bool tempbool1 = true;
								switch(IndexType)
								{
									case -1: Index = -1; break;
									case 0: tempbool1 = false; break;
									case 1: Index = 0; break;
								}
								return(tempbool1);
							}							
						}

						if(indexNow1 != indexTail)
						{
							indexNow2 = indexTail;
						}
					}
					double size = indexNow2 - indexNow1;
					long offset = indexNow2 - L_obj;
					if(Math.Floor(size/L_obj) != size/L_obj) offset += (int)Math.Floor((double)(L_obj/2)) + 1;
					#endregion	

					#region Поиск Индекса
					byte result = 1;
					byte Err = 0;
					// After an exact hit on a record with error byte 190 or 191, the upper bound
					// moves to that record so earlier records are tried.
					while(result != 0 || Err == 190 || Err == 191)
					{
						if(BreakFlag) 
						{
							return(BreakFlag);
						}

						DateTime tempDT;
						if(!GetDT(readStream, offset, L_obj, out tempDT, out Err)) 
						{
							return(false);
						}

						if(BreakFlag) 
						{
							return(BreakFlag);
						}

						if(DT_index == tempDT) result = 0;
						else result = (byte)(Convert.ToByte(DT_index > tempDT) + 1);

						switch(result)
						{			
							case 0:										
								if(Err == 190 || Err == 191) indexNow2 = offset;
								break;
							case 1:										
								indexNow2 = offset;
								break;
							case 2:										
								indexNow1 = offset;
								break;
						}

						if(result != 0 || Err == 190 || Err == 191)
						{
							size = indexNow2 - indexNow1;
							size /= 2;

							if(Math.Abs(size) < L_obj) break;

							offset = indexNow1 + (long)Math.Floor(Math.Abs(size));
							if(Math.Floor(size) != size) offset += (int)Math.Floor((double)(L_obj/2)) + 1;
						}
					}

					switch(result)
					{			
						case 0:					
							// An exact hit on such a record leaves Index at 0, and the call
							// returns false below.
							if(Err != 190 && Err != 191) Index = offset;
						break;
						case 1:
							if(IndexType == -1) offset -= L_obj;
							if(offset < 0) offset = -1;
							Index = offset;							
						break;
						case 2:										
							if(IndexType == 1) offset += L_obj;
							Index = offset;							
						break;
					}
					#endregion
					if(Err == 190 || Err == 191)
					{
						return(false);
					}
					return(result == 0 || IndexType != 0);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "GetIndex() - " + exception.Message;
					return(false);				
				}
			}
		}

		/// <summary>
		/// Time search over a .ust file. It treats the whole file as one rising run from offset 0
		/// to the end and ignores iW. IndexType has the same meaning as in the pen search. The
		/// result goes to mySet.iR, which is -1 when IndexType is -1 and the search ends at offset
		/// 0 without a match.
		/// </summary>
		public bool SetIndex(SELVETIX.Variables.PenClass.UstClass mySet, DateTime DT_index, int IndexType)
		{
			if(BreakFlag) return BreakFlag;
			lock(this)
			{
				FileStream fs = null;
				try
				{
					if(IndexType < -1 || IndexType > 1) 
					{
						return(false);
					}
					string fileName = "Storage Card\\BD\\" + Name + "\\" + mySet.ParentPen.Name + "\\" + mySet.Name + fileextUst;

					if(!System.IO.File.Exists(fileName))
					{
						return(false);
					}

					fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

					// The lower bound starts one record before offset 0 so that the first record
					// can be probed. Example: a 70-byte file of 10 records gives a half span of
					// (70 + 7) / 2 = 38.5, so the first probe is 38 + 4 = 42, the seventh record.
					long indexnow1 = -L_set;
					long indexnow2 = fs.Length;

					// Only the six timestamp bytes are read; the state byte plays no part in the
					// comparison.
					byte[] time = new byte[L_set - 1];

					double size = indexnow2 - indexnow1;
					size /= 2;
					long index = (long)Math.Floor(size);
					if(Math.Floor(size/7d) != size/7d) index += (int)Math.Floor(L_set/2d) + 1;

					byte result = 0;
					bool found = false;
					while(!found && Math.Abs(size) >= L_set)
					{
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}

						fs.Seek(index, System.IO.SeekOrigin.Begin);
						fs.Read(time, 0, time.Length);
						
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}

						// Every branch breaks, so the body runs once and the first differing field
						// decides. Here result 1 means DT_index is later than the probe and 0 that
						// it is earlier. The pen search uses 1 for earlier and 2 for later.
						for(int i = 1; i <= time.Length; i++)
						{
							if(BreakFlag) 
							{
								fs.Close();
								return(BreakFlag);
							}

							if(2000 + time[0] != DT_index.Year)
							{
								result = Convert.ToByte(DT_index.Year > time[0] + 2000);
								break;
							}
							else if(time[1] != DT_index.Month)
							{
								result = Convert.ToByte(DT_index.Month > time[1]);
								break;
							}
							else if(time[2] != DT_index.Day)
							{
								result = Convert.ToByte(DT_index.Day > time[2]);
								break;
							}
							else if(time[3] != DT_index.Hour)
							{
								result = Convert.ToByte(DT_index.Hour > time[3]);
								break;
							}
							else if(time[4] != DT_index.Minute)
							{
								result = Convert.ToByte(DT_index.Minute > time[4]);
								break;
							}
							else if(time[5] != DT_index.Second)
							{
								result = Convert.ToByte(DT_index.Second > time[5]);
								break;
							}
							else { found = true; break; }
						}

						if(!found)
						{
							if(result == 0) indexnow2 = index;
							else indexnow1 = index;

							size = indexnow2 - indexnow1;
							size /= 2;

							// With less than one record left, IndexType -1 steps back from a later
							// probe and 1 steps forward from an earlier one.
							if(Math.Abs(size) < L_set) 
							{
								if(result == 0 && IndexType == -1) index -= L_set;
								else if(result == 1 && IndexType == 1) index += L_set;

								break;
							}

							index = indexnow1 + (long)Math.Floor(Math.Abs(size));
							if(Math.Floor(size) != size) index += (int)Math.Floor(L_set/2d) + 1;
						}
					}
					fs.Close();//время закрытия на вывод
					if(index == 0 && !found && IndexType == -1) index = -1;
					mySet.iR = index;
					// IndexType 0 succeeds only on an exact match.
					return(found || IndexType != 0 );
				}
				catch(Exception exception)
				{
					LastErrorMsg = "SetIndex()ust - " + exception.Message;
					if(fs != null) fs.Close();
					return(false);
				}
			}
		}

		/// <summary>
		/// Same search over a .trd file.
		/// </summary>
		public bool SetIndex(SELVETIX.Variables.PenClass.TrendClass mySet, DateTime DT_index, int IndexType)
		{
			if(BreakFlag) return BreakFlag;
			lock(this)
			{
				FileStream fs = null;
				try
				{
					if(IndexType < -1 || IndexType > 1) 
					{
						return(false);
					}
					string fileName = "Storage Card\\BD\\" + Name + "\\" + mySet.ParentPen.Name + "\\" + mySet.Name + fileextTrend;

					if(!System.IO.File.Exists(fileName))
					{
						return(false);
					}

					fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

					long indexnow1 = -L_set;
					long indexnow2 = fs.Length;

					byte[] time = new byte[L_set - 1];

					double size = indexnow2 - indexnow1;
					size /= 2;
					long index = (long)Math.Floor(size);
					if(Math.Floor(size/7d) != size/7d) index += (int)Math.Floor(L_set/2d) + 1;

					byte result = 0;
					bool found = false;
					while(!found && Math.Abs(size) >= L_set)
					{
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}

						fs.Seek(index, System.IO.SeekOrigin.Begin);
						fs.Read(time, 0, time.Length);
						
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}

						for(int i = 1; i <= time.Length; i++)
						{
							if(BreakFlag) 
							{
								fs.Close();
								return(BreakFlag);
							}

							if(2000 + time[0] != DT_index.Year)
							{
								result = Convert.ToByte(DT_index.Year > time[0] + 2000);
								break;
							}
							else if(time[1] != DT_index.Month)
							{
								result = Convert.ToByte(DT_index.Month > time[1]);
								break;
							}
							else if(time[2] != DT_index.Day)
							{
								result = Convert.ToByte(DT_index.Day > time[2]);
								break;
							}
							else if(time[3] != DT_index.Hour)
							{
								result = Convert.ToByte(DT_index.Hour > time[3]);
								break;
							}
							else if(time[4] != DT_index.Minute)
							{
								result = Convert.ToByte(DT_index.Minute > time[4]);
								break;
							}
							else if(time[5] != DT_index.Second)
							{
								result = Convert.ToByte(DT_index.Second > time[5]);
								break;
							}
							else { found = true; break; }
						}

						if(!found)
						{
							if(result == 0) indexnow2 = index;
							else indexnow1 = index;

							size = indexnow2 - indexnow1;
							size /= 2;

							if(Math.Abs(size) < L_set) 
							{
								if(result == 0 && IndexType == -1) index -= L_set;
								else if(result == 1 && IndexType == 1) index += L_set;

								break;
							}

							index = indexnow1 + (long)Math.Floor(Math.Abs(size));
							if(Math.Floor(size) != size) index += (int)Math.Floor(L_set/2d) + 1;
						}
					}
					fs.Close();
					if(index == 0 && !found && IndexType == -1) index = -1;
					mySet.iR = index;
					return(found || IndexType != 0 );
				}
				catch(Exception exception)
				{
					LastErrorMsg = "SetIndex()trd - " + exception.Message;
					if(fs != null) fs.Close();
					return(false);
				}
			}
		}

		/// <summary>
		/// Same search over an .evt file in the archive folder.
		/// </summary>
		public bool SetIndex(SELVETIX.Variables.EventClass mySet, DateTime DT_index, int IndexType)
		{
			if(BreakFlag) return BreakFlag;
			lock(this)
			{
				FileStream fs = null;
				try
				{
					if(IndexType < -1 || IndexType > 1) 
					{
						return(false);
					}
					string fileName = "Storage Card\\BD\\" + Name + "\\" + mySet.Name + fileextEvent;

					if(!System.IO.File.Exists(fileName))
					{
						return(false);
					}

					fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

					long indexnow1 = -L_set;
					long indexnow2 = fs.Length;

					byte[] time = new byte[L_set - 1];

					double size = indexnow2 - indexnow1;
					size /= 2;
					long index = (long)Math.Floor(size);
					if(Math.Floor(size/7d) != size/7d) index += (int)Math.Floor(L_set/2d) + 1;

					byte result = 0;
					bool found = false;
					while(!found && Math.Abs(size) >= L_set)
					{
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}

						fs.Seek(index, System.IO.SeekOrigin.Begin);
						fs.Read(time, 0, time.Length);
						
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}

						for(int i = 1; i <= time.Length; i++)
						{
							if(BreakFlag) 
							{
								fs.Close();
								return(BreakFlag);
							}

							if(2000 + time[0] != DT_index.Year)
							{
								result = Convert.ToByte(DT_index.Year > time[0] + 2000);
								break;
							}
							else if(time[1] != DT_index.Month)
							{
								result = Convert.ToByte(DT_index.Month > time[1]);
								break;
							}
							else if(time[2] != DT_index.Day)
							{
								result = Convert.ToByte(DT_index.Day > time[2]);
								break;
							}
							else if(time[3] != DT_index.Hour)
							{
								result = Convert.ToByte(DT_index.Hour > time[3]);
								break;
							}
							else if(time[4] != DT_index.Minute)
							{
								result = Convert.ToByte(DT_index.Minute > time[4]);
								break;
							}
							else if(time[5] != DT_index.Second)
							{
								result = Convert.ToByte(DT_index.Second > time[5]);
								break;
							}
							else { found = true; break; }
						}

						if(!found)
						{
							if(result == 0) indexnow2 = index;
							else indexnow1 = index;

							size = indexnow2 - indexnow1;
							size /= 2;

							if(Math.Abs(size) < L_set) 
							{
								if(result == 0 && IndexType == -1) index -= L_set;
								else if(result == 1 && IndexType == 1) index += L_set;

								break;
							}

							index = indexnow1 + (long)Math.Floor(Math.Abs(size));
							if(Math.Floor(size) != size) index += (int)Math.Floor(L_set/2d) + 1;
						}
					}
					fs.Close();
					if(index == 0 && !found && IndexType == -1) index = -1;
					mySet.iR = index;
					return(found || IndexType != 0 );
				}
				catch(Exception exception)
				{
					LastErrorMsg = "SetIndex()evt - " + exception.Message;
					if(fs != null) fs.Close();
					return(false);
				}
			}
		}

		/// <summary>
		/// Same search over a .rel file in the archive folder.
		/// </summary>
		public bool SetIndex(SELVETIX.Variables.PeriferalsClass.Channal_class mySet, DateTime DT_index, int IndexType)
		{
			if(BreakFlag) return BreakFlag;
			lock(this)
			{
				FileStream fs = null;
				try
				{
					if(IndexType < -1 || IndexType > 1) 
					{
						return(false);
					}
					string fileName = "Storage Card\\BD\\" + Name + "\\" + mySet.Name + fileextRele;

					if(!System.IO.File.Exists(fileName))
					{
						return(false);
					}

					fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

					long indexnow1 = -L_set;
					long indexnow2 = fs.Length;

					byte[] time = new byte[L_set - 1];

					double size = indexnow2 - indexnow1;
					size /= 2;
					long index = (long)Math.Floor(size);
					if(Math.Floor(size/7d) != size/7d) index += (int)Math.Floor(L_set/2d) + 1;

					byte result = 0;
					bool found = false;
					while(!found && Math.Abs(size) >= L_set)
					{
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}

						fs.Seek(index, System.IO.SeekOrigin.Begin);
						fs.Read(time, 0, time.Length);
						
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}

						for(int i = 1; i <= time.Length; i++)
						{
							if(BreakFlag) 
							{
								fs.Close();
								return(BreakFlag);
							}

							if(2000 + time[0] != DT_index.Year)
							{
								result = Convert.ToByte(DT_index.Year > time[0] + 2000);
								break;
							}
							else if(time[1] != DT_index.Month)
							{
								result = Convert.ToByte(DT_index.Month > time[1]);
								break;
							}
							else if(time[2] != DT_index.Day)
							{
								result = Convert.ToByte(DT_index.Day > time[2]);
								break;
							}
							else if(time[3] != DT_index.Hour)
							{
								result = Convert.ToByte(DT_index.Hour > time[3]);
								break;
							}
							else if(time[4] != DT_index.Minute)
							{
								result = Convert.ToByte(DT_index.Minute > time[4]);
								break;
							}
							else if(time[5] != DT_index.Second)
							{
								result = Convert.ToByte(DT_index.Second > time[5]);
								break;
							}
							else { found = true; break; }
						}

						if(!found)
						{
							if(result == 0) indexnow2 = index;
							else indexnow1 = index;

							size = indexnow2 - indexnow1;
							size /= 2;

							if(Math.Abs(size) < L_set) 
							{
								if(result == 0 && IndexType == -1) index -= L_set;
								else if(result == 1 && IndexType == 1) index += L_set;

								break;
							}

							index = indexnow1 + (long)Math.Floor(Math.Abs(size));
							if(Math.Floor(size) != size) index += (int)Math.Floor(L_set/2d) + 1;
						}
					}
					fs.Close();
					if(index == 0 && !found && IndexType == -1) index = -1;
					mySet.iR = index;
					return(found || IndexType != 0 );
				}
				catch(Exception exception)
				{
					LastErrorMsg = "SetIndex()rel - " + exception.Message;
					if(fs != null) fs.Close();
					return(false);
				}
			}
		}
		#endregion

		#region биржа
		/// <summary>
		/// Finds the write offset of a looping .pen file from its contents alone: the end of the
		/// run of rising timestamps that starts at offset 0. Returns false when the file is missing
		/// or holds less than one record. Index is one record past the last probe, or the last
		/// probe itself when that probe fell in case 2.
		/// </summary>
		public bool GetIndex(SELVETIX.Variables.PenClass myPen, out long Index)
		{
			lock(this)
			{
				Index = 0;
				FileStream fs = null;
				try
				{
					string fileName = "Storage Card\\BD\\" + Name + "\\" + myPen.Name + fileextPen;
					if(!System.IO.File.Exists(fileName))
					{
						return(false);
					}
					fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					
					long indexnow1 = 0;
					long indexnow2 = fs.Length;
				
					if(indexnow2 - indexnow1 < L_pen)
					{
						return(false);
					}
					DateTime DTnow;
					// The record at offset 0 is the first reference time. A probe in case 0 or 1
					// moves the lower bound to it and becomes the new reference; case 2 moves the
					// upper bound down to the probe.
					if(!GetDT(fs, 0, out DTnow)) 
					{
						return(false);
					}

					double size = indexnow2 - indexnow1;
					long offset = indexnow2 - L_pen;
					if(Math.Floor(size/L_pen) != size/L_pen) offset += (int)Math.Floor((double)(L_pen/2)) + 1;

					byte result = 1;
					while(result != 0)
					{
						DateTime tempDT;
						if(!CheckDT(fs, offset, DTnow, out tempDT, out result))
						{
							return(false);
						}

						switch(result)
						{			
							case 0:
							case 1:
								indexnow1 = offset;
								DTnow = tempDT;
								break;
							case 2:															
								indexnow2 = offset;
								break;
						}

						if(result != 0)
						{
							size = indexnow2 - indexnow1;
							size /= 2;

							if(Math.Abs(size) < L_pen) break;

							offset = indexnow1 + (long)Math.Floor(Math.Abs(size));
							if(Math.Floor(size) != size) offset += (int)Math.Floor((double)(L_pen/2)) + 1;
						}
					}

					fs.Close();
					if(result != 2)
					{
						Index = offset + L_pen;
					}
					else 
					{
						Index = offset;
					}

					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "GetIndex() - " + exception.Message;
					if(fs != null) fs.Close();
					return(false);
				}
			}
		}

		/// <summary>
		/// Same search on a stream the caller opened, for L_obj-byte records; this method leaves
		/// the stream open. It rebuilds iW wherever a stored iW is negative or past the end of the
		/// file.
		/// </summary>
		public bool GetIndex(FileStream readStream, byte L_obj, out long Index)
		{
			lock(this)
			{
				Index = 0;
				try
				{
					long indexnow1 = 0;
					long indexnow2 = readStream.Length;
				
					// An empty file, or one shorter than a single record, gives false.
					if(indexnow2 - indexnow1 < L_obj)
					{
						LastErrorMsg = "GetIndex()-((L2-L1) < L_obj) меньше одной записи в файле ";
						return(false);
					}

					DateTime DTnow;
					if(!GetDT(readStream, 0, out DTnow)) 
					{
						return(false);
					}

					double size = indexnow2 - indexnow1;
					long offset = indexnow2 - L_obj;
					if(Math.Floor(size/L_obj) != size/L_obj) offset += (int)Math.Floor((double)(L_obj/2)) + 1;

					byte result = 1;
					while(result != 0)
					{
						DateTime tempDT;
						if(!CheckDT(readStream, offset, DTnow, out tempDT, out result))
						{
							return(false);
						}

						switch(result)
						{			
							case 0:
							case 1:
								indexnow1 = offset;
								DTnow = tempDT;
								break;
							case 2:															
								indexnow2 = offset;
								break;
						}

						size = indexnow2 - indexnow1;
						size /= 2;

						if(Math.Abs(size) < L_obj) break;

						offset = indexnow1 + (long)Math.Floor(Math.Abs(size));
						if(Math.Floor(size) != size) offset += (int)Math.Floor((double)(L_obj/2)) + 1;
					}

					if(result != 2)
					{
						Index = offset + L_obj;
					}
					else 
					{
						Index = offset;
					}

					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "GetIndex()- " + exception.Message;
					return(false);
				}
			}
		}

		/// <summary>
		/// Compares the six timestamp bytes at offset k with DT. r is 0 when all fields match, 1
		/// when DT is earlier than the record and 2 when it is later.
		/// </summary>
		private bool CheckDT(FileStream readStream, long k, DateTime DT, out byte r)
		{
			lock(this)
			{
				r = 0;

				try
				{
					#region Получение
					readStream.Seek(k, System.IO.SeekOrigin.Begin);
					byte[] DTread = new byte[L_set-1];
					readStream.Read(DTread, 0, DTread.Length);
					#endregion

					#region Проверка
					if(2000 + DTread[0] != DT.Year) r = (byte)(Convert.ToByte(DT.Year > 2000 + DTread[0]) + 1);
					if(DTread[1] != DT.Month && r == 0) r = (byte)(Convert.ToByte(DT.Month > DTread[1]) + 1);
					if(DTread[2] != DT.Day && r == 0) r = (byte)(Convert.ToByte(DT.Day > DTread[2]) + 1);
					if(DTread[3] != DT.Hour && r == 0) r = (byte)(Convert.ToByte(DT.Hour > DTread[3]) + 1);
					if(DTread[4] != DT.Minute && r == 0) r = (byte)(Convert.ToByte(DT.Minute > DTread[4]) + 1);
					if(DTread[5] != DT.Second) r = (byte)(Convert.ToByte(DT.Second > DTread[5]) + 1);
					#endregion

					return(true);
				}
				catch (Exception exception)
				{
					LastErrorMsg = "CheckDT() "+exception.Message;
					return(false);
				}
			}
		}

		/// <summary>
		/// Reads up to |Count| records starting at myPen.iR and moves iR past them. A positive
		/// Count reads forward toward iW and may continue from offset 0 after the end of the file.
		/// A negative Count reads backward. An iR of -1 means nothing is left and gives an empty
		/// list with true.
		/// </summary>
		public unsafe bool GetBlock(SELVETIX.Variables.PenClass myPen, long Count, out System.Collections.ArrayList arDB)
		{
			lock(this)
			{
				#region Описание переменных
				ArrayList arPenRead = new ArrayList();
				arDB = arPenRead;
				FileStream fs = null;

				try
				{
					#region Проверка файла
					if (BreakFlag || myPen.iR == -1) return(true);

					string fileName = "Storage Card\\BD\\" + Name + "\\" + myPen.Name + fileextPen;
					if(!System.IO.File.Exists(fileName))
					{
						return(true);
					}

					fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					if(fs == null)
					{
						return(false);
					}

					// A read position past the end of the file fails the call.
					if(myPen.iR > fs.Length) 
					{
						if(fs != null) fs.Close();
						return(false);
					}
					

					if(myPen.iW < 0 ||  myPen.iW > fs.Length)
					{
						long indTemp;
						if(!GetIndex(fs, L_pen, out indTemp))
						{
							fs.Close();
							return(false);
						}
						myPen.iW = indTemp;
					}
					#endregion
			
					#region Поиск диапазона
					long range = Math.Abs(Count);

					long cont_range = 0; //диапазон за окончанием файла
					long cont_index = 0; // индекс окончания файла


					if(Count >= 0)
					{
						
						if(myPen.iR < myPen.iW)
						{
							// Reading forward before the write point, the block is cut at iW.
							// Example: iR 0, iW 45 and Count 5 give 3 records.
							if(myPen.iR + (Count - 1) * L_pen > myPen.iW)
							{
								range = (long)Math.Floor((myPen.iW - myPen.iR)/((double)L_pen));
							}
						}
						else
						{
							// Reading forward in the older part after a wrap, the block runs to
							// the end of the file and the rest comes from offset 0, never past iW.
							if(myPen.iR + (Count - 1) * L_pen > fs.Length)
							{
								range = (long)Math.Floor((fs.Length - myPen.iR)/((double)L_pen));
								cont_range = Count - range;
								if(cont_range * L_pen > myPen.iW) cont_range = (long)Math.Floor(((double)myPen.iW)/L_pen);
							}
						}
						fs.Seek(myPen.iR, System.IO.SeekOrigin.Begin);
					}
					else
					{
						long offset;
						if(myPen.iR < myPen.iW)
						{
							// A backward read ends with the record at iR itself: Count -3 at iR 45
							// reads offsets 15, 30 and 45.
							offset = myPen.iR + (Count + 1)*L_pen;
							if(offset < 0)
							{
								// The block crosses offset 0, so records are read from 0 through
								// iR and the rest from the end of the file, stopping short of iW.
								// The list then holds the span from offset 0 first and the span at
								// the end of the file after it.
								offset = 0;
								range = myPen.iR/L_pen + 1;
								cont_range = Math.Abs(Count) - range;
								if(fs.Length - cont_range * L_pen < myPen.iW) cont_range = (long)Math.Floor(((double)(fs.Length - myPen.iW))/L_pen);
								cont_index = fs.Length - cont_range * L_pen;
							}
						}
						else if(range * L_pen > myPen.iR - myPen.iW)
						{
							range = (long)Math.Floor((myPen.iR - myPen.iW)/((double)L_pen));
							offset = myPen.iW;
						}
						else offset = myPen.iR - range*L_pen;

						fs.Seek(offset, System.IO.SeekOrigin.Begin);
					}
					
					byte[] baPen = new byte[range * L_pen];
					fs.Read(baPen, 0, baPen.Length);
					
					// iR moves by the whole block before parsing, so records skipped when
					// BreakFlag stops the loop are not read again. A Count of 0 reads nothing and
					// moves iR one record forward.
					if(Count != 0) myPen.iR += Count/Math.Abs(Count) * range * L_pen;
					else myPen.iR += L_pen;

					float fValue = new float();
					for(int i = 1; i <= range; i++)
					{
						if(BreakFlag) break;
						DateTime A = new DateTime(baPen[(i-1)*L_pen + 0] + 2000, baPen[(i-1)*L_pen + 1], baPen[(i-1)*L_pen + 2], baPen[(i-1)*L_pen + 3], baPen[(i-1)*L_pen + 4], baPen[(i-1)*L_pen + 5]);
						// The four bytes at offset 6 are copied as a float in the device's byte
						// order.
						fixed(byte* p = &baPen[(i-1)*L_pen + 6]) { float* pFloat = (float*)p; fValue = *pFloat;}
						byte B = baPen[(i-1)*L_pen + 14];
						arPenRead.Add(new PenData(A, fValue, B));
					}

					if(cont_range > 0 && !BreakFlag)
					{
						fs.Seek(cont_index, System.IO.SeekOrigin.Begin);
					
						baPen = new byte[cont_range*L_pen];
						fs.Read(baPen, 0, baPen.Length);
						
						// After a second span, iR is based on cont_index, the start of that span.
						if(Count != 0) myPen.iR = cont_index + Count/Math.Abs(Count) * cont_range*L_pen;
						else myPen.iR = cont_index + L_pen;

						float fValue2 = new float();
						for(int i = 1; i <= cont_range; i++)
						{
							if(BreakFlag) break;
							DateTime A = new DateTime(baPen[(i-1)*L_pen + 0] + 2000, baPen[(i-1)*L_pen + 1], baPen[(i-1)*L_pen + 2], baPen[(i-1)*L_pen + 3], baPen[(i-1)*L_pen + 4], baPen[(i-1)*L_pen + 5]);
							fixed(byte* p = &baPen[(i-1)*L_pen + 6]) { float* pFloat = (float*)p; fValue2 = *pFloat;}
							byte B = baPen[(i-1)*L_pen + 14];
							arPenRead.Add(new PenData(A, fValue2, B));
						}
					}

					// The reader has caught up with the writer, and -1 marks that nothing is left.
					if(myPen.iW == myPen.iR) myPen.iR = -1;
					
					fs.Close();
					
					#endregion

					arDB = arPenRead;
					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "GetBlock() - " + exception.Message;
					if(fs != null) fs.Close();
					return(false);
				}
				#endregion
			}
		}

		/// <summary>
		/// Same block read for a .ust file with 7-byte records, returning SetData items.
		/// </summary>
		public bool GetBlock(SELVETIX.Variables.PenClass.UstClass mySet, int Count, out System.Collections.ArrayList arDB)
		{
			lock(this)
			{
				#region Описание переменных
				System.Collections.ArrayList penArray = new ArrayList();
				arDB = penArray;
				FileStream fs = null;

				try
				{
					#region Проверка файла
					if (BreakFlag || mySet.iR == -1) return(true);
					string fileName = "Storage Card\\BD\\" + Name + "\\" + mySet.ParentPen.Name + "\\" + mySet.Name + fileextUst;
					if(!System.IO.File.Exists(fileName))
					{
						return(true);
					}

					fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					if(fs == null)
					{
						return(false);
					}

					if(mySet.iR > fs.Length) 
					{
						if(fs != null) fs.Close();
						return(false);
					}
					

					if(mySet.iW < 0 ||  mySet.iW > fs.Length)
					{
						long indTemp;
						if(!GetIndex(fs, L_set, out indTemp))
						{
							fs.Close();
							return(false);
						}
						mySet.iW = indTemp;
					}
					#endregion
			
					#region Поиск диапазона
					long range = Math.Abs(Count);

					long cont_range = 0; //диапазон за окончанием файла
					long cont_index = 0; // индекс окончания файла


					if(Count >= 0)
					{
						
						if(mySet.iR < mySet.iW)
						{
							if(mySet.iR + (Count - 1) * L_set > mySet.iW)
							{
								range = (long)Math.Floor((mySet.iW - mySet.iR)/((double)L_set));
							}
						}
						else
						{
							if(mySet.iR + (Count - 1) * L_set > fs.Length)
							{
								range = (long)Math.Floor((fs.Length - mySet.iR)/((double)L_set));
								cont_range = Count - range;
								if(cont_range * L_set > mySet.iW) cont_range = (long)Math.Floor(((double)mySet.iW)/L_set);
							}
						}
						fs.Seek(mySet.iR, System.IO.SeekOrigin.Begin);
					}
					else
					{
						long offset;
						if(mySet.iR < mySet.iW)
						{
							offset = mySet.iR + (Count + 1)*L_set;
							if(offset < 0)
							{
								offset = 0;
								range = mySet.iR/L_set + 1;
								cont_range = Math.Abs(Count) - range;
								if(fs.Length - cont_range * L_set < mySet.iW) cont_range = (long)Math.Floor(((double)(fs.Length - mySet.iW))/L_set);
								cont_index = fs.Length - cont_range * L_set;
							}
						}
						else if(range * L_set > mySet.iR - mySet.iW)
						{
							range = (long)Math.Floor((mySet.iR - mySet.iW)/((double)L_set));
							offset = mySet.iW;
						}
						else offset = mySet.iR - range*L_set;

						fs.Seek(offset, System.IO.SeekOrigin.Begin);
					}
					
					byte[] ustArray = new byte[range * L_set];
					fs.Read(ustArray, 0, ustArray.Length);
					
					if(Count != 0) mySet.iR += Count/Math.Abs(Count) * range * L_set;
					else mySet.iR += L_set;

					for(int i = 1; i <= range; i++)
					{
						if(BreakFlag) break;
						DateTime A = new DateTime(ustArray[(i-1)*L_set + 0] + 2000, ustArray[(i-1)*L_set + 1], ustArray[(i-1)*L_set + 2], ustArray[(i-1)*L_set + 3], ustArray[(i-1)*L_set + 4], ustArray[(i-1)*L_set + 5]);
						byte B = ustArray[(i-1)*L_set + 6];
						penArray.Add(new SetData(A, Convert.ToBoolean(B)));
					}

					if(cont_range > 0 && !BreakFlag)
					{
						fs.Seek(cont_index, System.IO.SeekOrigin.Begin);
					
						ustArray = new byte[cont_range*L_set];
						fs.Read(ustArray, 0, ustArray.Length);
						
						if(Count != 0) mySet.iR = cont_index + Count/Math.Abs(Count) * cont_range*L_set;
						else mySet.iR = cont_index + L_set;

						for(int i = 1; i <= cont_range; i++)
						{
							if(BreakFlag) break;
							DateTime A = new DateTime(ustArray[(i-1)*L_set + 0] + 2000, ustArray[(i-1)*L_set + 1], ustArray[(i-1)*L_set + 2], ustArray[(i-1)*L_set + 3], ustArray[(i-1)*L_set + 4], ustArray[(i-1)*L_set + 5]);
							byte B = ustArray[(i-1)*L_set + 6];
							penArray.Add(new SetData(A, Convert.ToBoolean(B)));
						}
					}

					if(mySet.iW == mySet.iR) mySet.iR = -1;
					
					fs.Close();
					
					#endregion

					arDB = penArray;
					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "GetBlock()ust - " + exception.Message;
					if(fs != null) fs.Close();
					return(false);
				}
				#endregion
			}
		}

		/// <summary>
		/// Same block read for a .trd file.
		/// </summary>
		public bool GetBlock(SELVETIX.Variables.PenClass.TrendClass mySet, int Count, out System.Collections.ArrayList arDB)
		{
			lock(this)
			{
				#region Описание переменных
				System.Collections.ArrayList penArray = new ArrayList();
				arDB = penArray;
				FileStream fs = null;

				try
				{
					#region Проверка файла
					if (BreakFlag || mySet.iR == -1) return(true);
					string filename = "Storage Card\\BD\\" + Name + "\\" + mySet.ParentPen.Name + "\\" + mySet.Name + fileextTrend;
					if(!System.IO.File.Exists(filename))
					{
						return(true);
					}

					fs = new FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					if(fs == null)
					{
						return(false);
					}

					if(mySet.iR > fs.Length) 
					{
						if(fs != null) fs.Close();
						return(false);
					}
					

					if(mySet.iW < 0 ||  mySet.iW > fs.Length)
					{
						long indTemp;
						if(!GetIndex(fs, L_set, out indTemp))
						{
							fs.Close();
							return(false);
						}
						mySet.iW = indTemp;
					}
					#endregion
			
					#region Поиск диапазона
					long range = Math.Abs(Count);

					long cont_range = 0; //диапазон за окончанием файла
					long cont_index = 0; // индекс окончания файла


					if(Count >= 0)
					{
						
						if(mySet.iR < mySet.iW)
						{
							if(mySet.iR + (Count - 1) * L_set > mySet.iW)
							{
								range = (long)Math.Floor((mySet.iW - mySet.iR)/((double)L_set));
							}
						}
						else
						{
							if(mySet.iR + (Count - 1) * L_set > fs.Length)
							{
								range = (long)Math.Floor((fs.Length - mySet.iR)/((double)L_set));
								cont_range = Count - range;
								if(cont_range * L_set > mySet.iW) cont_range = (long)Math.Floor(((double)mySet.iW)/L_set);
							}
						}
						fs.Seek(mySet.iR, System.IO.SeekOrigin.Begin);
					}
					else
					{
						long offset;
						if(mySet.iR < mySet.iW)
						{
							offset = mySet.iR + (Count + 1)*L_set;
							if(offset < 0)
							{
								offset = 0;
								range = mySet.iR/L_set + 1;
								cont_range = Math.Abs(Count) - range;
								if(fs.Length - cont_range * L_set < mySet.iW) cont_range = (long)Math.Floor(((double)(fs.Length - mySet.iW))/L_set);
								cont_index = fs.Length - cont_range * L_set;
							}
						}
						else if(range * L_set > mySet.iR - mySet.iW)
						{
							range = (long)Math.Floor((mySet.iR - mySet.iW)/((double)L_set));
							offset = mySet.iW;
						}
						else offset = mySet.iR - range*L_set;

						fs.Seek(offset, System.IO.SeekOrigin.Begin);
					}
					
					byte[] trendArray = new byte[range * L_set];
					fs.Read(trendArray, 0, trendArray.Length);
					
					if(Count != 0) mySet.iR += Count/Math.Abs(Count) * range * L_set;
					else mySet.iR += L_set;

					for(int i = 1; i <= range; i++)
					{
						if(BreakFlag) break;
						DateTime A = new DateTime(trendArray[(i-1)*L_set + 0] + 2000, trendArray[(i-1)*L_set + 1], trendArray[(i-1)*L_set + 2], trendArray[(i-1)*L_set + 3], trendArray[(i-1)*L_set + 4], trendArray[(i-1)*L_set + 5]);
						byte B = trendArray[(i-1)*L_set + 6];
						penArray.Add(new SetData(A, Convert.ToBoolean(B)));
					}

					if(cont_range > 0 && !BreakFlag)
					{
						fs.Seek(cont_index, System.IO.SeekOrigin.Begin);
					
						trendArray = new byte[cont_range*L_set];
						fs.Read(trendArray, 0, trendArray.Length);
						
						if(Count != 0) mySet.iR = cont_index + Count/Math.Abs(Count) * cont_range*L_set;
						else mySet.iR = cont_index + L_set;

						for(int i = 1; i <= cont_range; i++)
						{
							if(BreakFlag) break;
							DateTime A = new DateTime(trendArray[(i-1)*L_set + 0] + 2000, trendArray[(i-1)*L_set + 1], trendArray[(i-1)*L_set + 2], trendArray[(i-1)*L_set + 3], trendArray[(i-1)*L_set + 4], trendArray[(i-1)*L_set + 5]);
							byte B = trendArray[(i-1)*L_set + 6];
							penArray.Add(new SetData(A, Convert.ToBoolean(B)));
						}
					}

					if(mySet.iW == mySet.iR) mySet.iR = -1;
					
					fs.Close();
					
					#endregion

					arDB = penArray;
					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "GetBlock()trd - " + exception.Message;
					if(fs != null) fs.Close();
					return(false);
				}
				#endregion
			}
		}

		/// <summary>
		/// Same block read for an .evt file in the archive folder.
		/// </summary>
		public bool GetBlock(SELVETIX.Variables.EventClass mySet, int Count, out System.Collections.ArrayList arDB)
		{
			lock(this)
			{
				#region Описание переменных
				System.Collections.ArrayList penArray = new ArrayList();
				arDB = penArray;
				FileStream fs = null;

				try
				{
					#region Проверка файла
					if (BreakFlag || mySet.iR == -1) return(true);
					string fileName = "Storage Card\\BD\\" + Name + "\\" + mySet.Name + fileextEvent;
					if(!System.IO.File.Exists(fileName))
					{
						return(true);
					}

					fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					if(fs == null)
					{
						return(false);
					}

					if(mySet.iR > fs.Length) 
					{
						if(fs != null) fs.Close();
						return(false);
					}
					

					if(mySet.iW < 0 ||  mySet.iW > fs.Length)
					{
						long indTemp;
						if(!GetIndex(fs, L_set, out indTemp))
						{
							fs.Close();
							return(false);
						}
						mySet.iW = indTemp;
					}
					#endregion
			
					#region Поиск диапазона
					long range = Math.Abs(Count);

					long cont_range = 0; //диапазон за окончанием файла
					long cont_index = 0; // индекс окончания файла


					if(Count >= 0)
					{
						
						if(mySet.iR < mySet.iW)
						{
							if(mySet.iR + (Count - 1) * L_set > mySet.iW)
							{
								range = (long)Math.Floor((mySet.iW - mySet.iR)/((double)L_set));
							}
						}
						else
						{
							if(mySet.iR + (Count - 1) * L_set > fs.Length)
							{
								range = (long)Math.Floor((fs.Length - mySet.iR)/((double)L_set));
								cont_range = Count - range;
								if(cont_range * L_set > mySet.iW) cont_range = (long)Math.Floor(((double)mySet.iW)/L_set);
							}
						}
						fs.Seek(mySet.iR, System.IO.SeekOrigin.Begin);
					}
					else
					{
						long offset;
						if(mySet.iR < mySet.iW)
						{
							offset = mySet.iR + (Count + 1)*L_set;
							if(offset < 0)
							{
								offset = 0;
								range = mySet.iR/L_set + 1;
								cont_range = Math.Abs(Count) - range;
								if(fs.Length - cont_range * L_set < mySet.iW) cont_range = (long)Math.Floor(((double)(fs.Length - mySet.iW))/L_set);
								cont_index = fs.Length - cont_range * L_set;
							}
						}
						else if(range * L_set > mySet.iR - mySet.iW)
						{
							range = (long)Math.Floor((mySet.iR - mySet.iW)/((double)L_set));
							offset = mySet.iW;
						}
						else offset = mySet.iR - range*L_set;

						fs.Seek(offset, System.IO.SeekOrigin.Begin);
					}
					
					byte[] eventArray = new byte[range * L_set];
					fs.Read(eventArray, 0, eventArray.Length);
					
					if(Count != 0) mySet.iR += Count/Math.Abs(Count) * range * L_set;
					else mySet.iR += L_set;

					for(int i = 1; i <= range; i++)
					{
						if(BreakFlag) break;
						DateTime A = new DateTime(eventArray[(i-1)*L_set + 0] + 2000, eventArray[(i-1)*L_set + 1], eventArray[(i-1)*L_set + 2], eventArray[(i-1)*L_set + 3], eventArray[(i-1)*L_set + 4], eventArray[(i-1)*L_set + 5]);
						byte B = eventArray[(i-1)*L_set + 6];
						penArray.Add(new SetData(A, Convert.ToBoolean(B)));
					}

					if(cont_range > 0 && !BreakFlag)
					{
						fs.Seek(cont_index, System.IO.SeekOrigin.Begin);
					
						eventArray = new byte[cont_range*L_set];
						fs.Read(eventArray, 0, eventArray.Length);
						
						if(Count != 0) mySet.iR = cont_index + Count/Math.Abs(Count) * cont_range*L_set;
						else mySet.iR = cont_index + L_set;

						for(int i = 1; i <= cont_range; i++)
						{
							if(BreakFlag) break;
							DateTime A = new DateTime(eventArray[(i-1)*L_set + 0] + 2000, eventArray[(i-1)*L_set + 1], eventArray[(i-1)*L_set + 2], eventArray[(i-1)*L_set + 3], eventArray[(i-1)*L_set + 4], eventArray[(i-1)*L_set + 5]);
							byte B = eventArray[(i-1)*L_set + 6];
							penArray.Add(new SetData(A, Convert.ToBoolean(B)));
						}
					}

					if(mySet.iW == mySet.iR) mySet.iR = -1;
					
					fs.Close();
					
					#endregion

					arDB = penArray;
					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "GetBlock()evt - " + exception.Message;
					if(fs != null) fs.Close();
					return(false);
				}
				#endregion
			}
		}
		#endregion

		#region Отношения между Архивом и установками
		/// <summary>
		/// Writes myPen's name and RazmStr into its entry in pen.txt. If the name changed, it also
		/// renames the .pen and .ptm files, the pen folder, and the headers of its entries in
		/// ust.txt and trend.txt. An entry not found under oldName is appended at the end of
		/// pen.txt. Steps already done are not undone when a later step fails.
		/// </summary>
		public bool Update(SELVETIX.Variables.PenClass myPen, string oldName)
		{
			lock(this)
			{
				FileStream fs = null;
				StreamReader sr = null;
				FileStream fs2 = null;
				StreamWriter sw = null;

				try
				{
					#region Работа с файлом датчика
					int num = 0; //Номер строки изменяемого датчика
					string fileName = "Storage Card\\BD\\" + Name + "\\" + filenamePen;
					fs = new FileStream(fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read);
					sr = new StreamReader(fs);

					string s;
					// Each pen takes two lines, and its header line starts with {name}. num ends
					// as the entry number, or as the entry count when no header matches.
					while( (s = sr.ReadLine()) != null)
					{
						if(s.IndexOf('{' + oldName + '}') == 0) break;
						sr.ReadLine();
						num ++;
					}
					sr.Close();
					fs.Close();
					fs2 = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Write);
					sw = new StreamWriter(fs2);

					// Entries are 86 bytes: a 42-byte header line and a 40-byte second line, each
					// followed by a CR LF. The padding counts UTF-8 bytes, not characters, so the
					// stride holds for non-ASCII names as long as each line fits its width.
					fs2.Seek(86 * num, System.IO.SeekOrigin.Begin);

					s = '{' + myPen.Name + '}';
					int b = System.Text.Encoding.UTF8.GetByteCount(s);
					s = s.PadRight(s.Length + (L_pen*3 - 3 - b));
					sw.WriteLine(s);
					
					s = myPen.RazmStr;
					b = System.Text.Encoding.UTF8.GetByteCount(s);
					s = s.PadRight(s.Length + (L_pen*3 - 5 - b));
					sw.WriteLine(s);
					sw.Flush();
					sw.Close();
					fs2.Close();
					#endregion
								
					if(myPen.Name != oldName)
					{					
						#region Проверка существования файлов в BD
						string path1 = "Storage Card\\BD\\" + Name + "\\" + oldName + fileextPen;
						string path2 = "Storage Card\\BD\\" + Name + "\\" + myPen.Name + fileextPen;

						if(System.IO.File.Exists(path1))
						{
							// File.Move fails when the target exists, so a file already under the
							// new name is deleted first.
							if(System.IO.File.Exists(path2)) System.IO.File.Delete(path2);
							System.IO.File.Move(path1, path2);
						}


						path1 = "Storage Card\\BD\\" + Name + "\\" + oldName + fileextPenTail;
						path2 = "Storage Card\\BD\\" + Name + "\\" + myPen.Name + fileextPenTail;
						if(System.IO.File.Exists(path1))
						{
							if(System.IO.File.Exists(path2)) System.IO.File.Delete(path2);
							System.IO.File.Move(path1, path2);
						}
						#endregion

						#region Проверка существования каталогов Ust и Trend
						path1 = "Storage Card\\BD\\" + Name + "\\" + oldName;
						path2 = "Storage Card\\BD\\" + Name + "\\" + myPen.Name;
						if(System.IO.Directory.Exists(path1))
						{
							// Directory.Delete without recursion throws if the folder under the
							// new name is not empty. Update then returns false after the .pen and
							// .ptm files were already renamed.
							if(System.IO.Directory.Exists(path2)) System.IO.Directory.Delete(path2);
							System.IO.Directory.Move(path1, path2);
						}
						#endregion
					
						if(myPen.Ust.Count > 0 || myPen.Trend.Count > 0)
						{
							#region Работа с файлом установок
							// There is one slot per set of the pen, and -1 marks a slot with no
							// entry found. More entries for this pen in ust.txt than sets on the
							// pen throw, and Update returns false.
							int[] ustNum = new int [myPen.Ust.Count];
							for(int i = 0; i < myPen.Ust.Count; i++) ustNum[i] = -1;

							int[] trendNum = new int [myPen.Trend.Count];
							for(int i = 0; i < myPen.Trend.Count; i++) trendNum[i] = -1;

							string[] ustNames = new string [myPen.Ust.Count];
							string[] trendNames = new string [myPen.Trend.Count];
							fileName = "Storage Card\\BD\\" + Name + "\\" + filenameUst;
							fs = new FileStream(fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read);
							sr = new StreamReader(fs);

							int num2 = 0; //Номер строки c параметрами unsigned int (4 байта) параметрами float (4 байта)
							int j = 0;
							while( (s = sr.ReadLine()) != null)
							{
								// An entry header starts with {pen|set}. Entries are 6 lines long,
								// so 5 lines are skipped.
								if(s.IndexOf('{' + oldName + '|') == 0) 
								{
									ustNum[j] = num2;

									s = s.Trim();						
									s = s.Replace('{' + oldName + '|', '{' + myPen.Name + '|');
									b = System.Text.Encoding.UTF8.GetByteCount(s);
									// The renamed header is padded to 84 UTF-8 bytes, which with
									// its CR LF keeps the line at 86 bytes.
									s = s.PadRight(s.Length + (84 - b));

									ustNames[j] = s;

									j++;
								}	
								for(int i = 1; i <= 5; i ++) sr.ReadLine();
								num2 ++;
							}
							sr.Close();
							fs.Close();
							#endregion

							#region Работа с файлом трендов
							fileName = "Storage Card\\BD\\" + Name + "\\" + filenameTrend;
							fs = new FileStream(fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read);
							sr = new StreamReader(fs);

							num2 = 0; //Номер строки c параметрами unsigned int (4 байта) параметрами float (4 байта)
							j = 0;
							while( (s = sr.ReadLine()) != null)
							{
								if(s.IndexOf('{' + oldName + '|') == 0) 
								{
									trendNum[j] = num2;

									s = s.Trim();						
									s = s.Replace('{' + oldName + '|', '{' + myPen.Name + '|');
									b = System.Text.Encoding.UTF8.GetByteCount(s);
									s = s.PadRight(s.Length + (84 - b));

									trendNames[j] = s;

									j++;
								}	
								// trend.txt entries are 4 lines long.
								for(int i = 1; i <= 3; i ++) sr.ReadLine();
								num2 ++;
							}
							sr.Close();
							fs.Close();
							#endregion

							#region Запись в файл установок
							fileName = "Storage Card\\BD\\" + Name + "\\" + filenameUst;
							fs2 = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Write);
							sw = new StreamWriter(fs2);

							for(int i = 0; i < ustNum.Length; i++)
							{
								if(ustNum[i] != -1)
								{
									// Each ust.txt entry is taken to be 138 bytes long, and only
									// its header line is rewritten.
									fs2.Seek(138 * ustNum[i], System.IO.SeekOrigin.Begin);
									sw.WriteLine(ustNames[i]);
									sw.Flush();
								}
							}
										
							sw.Flush();
							sw.Close();
							fs2.Close();
							#endregion

							#region Запись в файл трендов
							fileName = "Storage Card\\BD\\" + Name + "\\" + filenameTrend;
							fs2 = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Write);
							sw = new StreamWriter(fs2);

							for(int i = 0; i < trendNum.Length; i++)
							{
								if(trendNum[i] != -1)
								{
									// Each trend.txt entry is taken to be 119 bytes long.
									fs2.Seek(119 * trendNum[i], System.IO.SeekOrigin.Begin);
									sw.WriteLine(trendNames[i]);
									sw.Flush();
								}
							}
										
							sw.Flush();
							sw.Close();
							fs2.Close();
							#endregion
						}
					}

					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "Update() - " + exception.Message;
					if(sr != null) sr.Close();
					if(fs != null) fs.Close();
					if(sw != null) sw.Close();
					if(fs2 != null) fs2.Close();
					return(false);
				}
			}
		}

		/// <summary>
		/// Returns in strRazm the trimmed line that follows the {name} header in pen.txt.
		/// </summary>
		public bool ReadSets(SELVETIX.Variables.PenClass myPen, out string strRazm)
		{
			lock(this)
			{
				strRazm = "";
				FileStream fs = null;
				StreamReader sr = null;

				try
				{
					//Открытие файла датчиков
					fs = new FileStream("Storage Card\\BD\\" + Name + "\\" + filenamePen, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					sr = new StreamReader(fs);

					//Процесс нахождения в файле параметра с именем датчика
					string s;
					while( (s = sr.ReadLine()) != null)
					{
						if(BreakFlag) 
						{
							sr.Close();
							fs.Close();
							return(BreakFlag);
						}

						if(s.IndexOf('{' + myPen.Name + '}') == 0)
						{
							s = sr.ReadLine();	//Считал строку
							break;
						}
						sr.ReadLine();
					}

					if(sr != null) sr.Close();
					if(fs != null) fs.Close();

					s = s.Trim();				//Убрал все пробелы

					if(s != null) strRazm = s;
					return(s != null);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "ReadSets() - " + exception.Message;
					if(sr != null) sr.Close();
					if(fs != null) fs.Close();
					return(false);
				}
			}
		}

		/// <summary>
		/// Reads the {pen|set} entry of ust.txt: the Value and Gister lines, Type and Major as hex
		/// bytes, and TimeOut. The Value, Gister and TimeOut lines hold four bytes as three decimal
		/// digits each, reinterpreted in the device's byte order. Example: "001002003004" gives the
		/// bytes 1, 2, 3, 4. Returns false when no entry matches; a cancel returns true with zeroed
		/// outputs.
		/// </summary>
		public unsafe bool ReadSets(SELVETIX.Variables.PenClass.UstClass mySet, out float Value, out float Gister, out byte Type, out byte Major, out int TimeOut)
		{
			lock(this)
			{
				FileStream fs = null;
				StreamReader sr = null;

				Value = 0;
				Gister = 0;
				Type = 0;
				Major = 0;
				TimeOut = 0;

				try
				{
					fs = new FileStream("Storage Card\\BD\\" + Name + "\\" + filenameUst, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					sr = new StreamReader(fs);

					string s;
					while( (s = sr.ReadLine()) != null)
					{
						if(BreakFlag) 
						{
							sr.Close();
							fs.Close();
							return(BreakFlag);
						}
						
						if(s.IndexOf('{' + mySet.ParentPen.Name + '|' + mySet.Name + '}') == 0)
						{
							string l;
							s = sr.ReadLine();
							byte[] ba = new byte[4];
							
							for(int i = 0; i < ba.Length; i++)
							{
								if(BreakFlag) 
								{
									sr.Close();
									fs.Close();
									return(BreakFlag);
								}
								l = s.Substring(i*3, 3);
								ba[i] = Convert.ToByte(l);
							}

							fixed(byte* p = &ba[0]) 
							{
								float *pFl = (float *)p;
								Value = *pFl;
							}

							s = sr.ReadLine();
							ba = new byte[4];

							for(int i = 0; i < ba.Length; i++)
							{
								if(BreakFlag) 
								{
									sr.Close();
									fs.Close();
									return(BreakFlag);
								}
								l = s.Substring(i*3, 3);
								ba[i] = Convert.ToByte(l);
							}

							fixed(byte* p = &ba[0]) 
							{
								float *pFl = (float *)p;
								Gister = *pFl;
							}							
							
							s = sr.ReadLine();
							s = s.Trim();
							Type = Convert.ToByte(s, 16);

							s = sr.ReadLine();
							s = s.Trim();
							Major = Convert.ToByte(s, 16);

							s = sr.ReadLine();
							ba = new byte[4];
							for(int i = 0; i < ba.Length; i++)
							{
								if(BreakFlag) 
								{
									sr.Close();
									fs.Close();
									return(BreakFlag);
								}
								l = s.Substring(i*3, 3);
								ba[i] = Convert.ToByte(l);
							}

							fixed(byte* p = &ba[0]) 
							{
								int *pInt = (int *)p;
								TimeOut = *pInt;
							}
							
							break;
						}

						for(int i = 1; i <= 5; i++) sr.ReadLine();
					}
					
					sr.Close();
					fs.Close();
					return(s != null);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "ReadSets()ust - " + exception.Message;
					if(sr != null) sr.Close();
					if(fs != null) fs.Close();
					return(false);
				}
			}
		}

		/// <summary>
		/// Same reading for trend.txt: Value, Type as a hex byte, and TimeTrend.
		/// </summary>
		public unsafe bool ReadSets(SELVETIX.Variables.PenClass.TrendClass mySet, out float Value, out byte Type, out int TimeTrend)
		{
			lock(this)
			{
				FileStream fs = null;
				StreamReader sr = null;

				Value = 0;
				Type = 0;
				TimeTrend = 0;

				try
				{
					fs = new FileStream("Storage Card\\BD\\" + Name + "\\" + filenameTrend, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					sr = new StreamReader(fs);

					string s;
					while( (s = sr.ReadLine()) != null)
					{
						if(BreakFlag) 
						{
							sr.Close();
							fs.Close();
							return(BreakFlag);
						}
						
						if(s.IndexOf('{' + mySet.ParentPen.Name + '|' + mySet.Name + '}') == 0)
						{
							string l;
							s = sr.ReadLine();
							byte[] ba = new byte[4];
							
							for(int i = 0; i < ba.Length; i++)
							{
								if(BreakFlag) 
								{
									sr.Close();
									fs.Close();
									return(BreakFlag);
								}
								l = s.Substring(i*3, 3);
								ba[i] = Convert.ToByte(l);
							}

							fixed(byte* p = &ba[0]) 
							{
								float *pFl = (float *)p;
								Value = *pFl;
							}

							s = sr.ReadLine();
							s = s.Trim();
							Type = Convert.ToByte(s, 16);

							s = sr.ReadLine();
							ba = new byte[4];
							for(int i = 0; i < ba.Length; i++)
							{
								if(BreakFlag) 
								{
									sr.Close();
									fs.Close();
									return(BreakFlag);
								}
								l = s.Substring(i*3, 3);
								ba[i] = Convert.ToByte(l);
							}

							fixed(byte* p = &ba[0]) 
							{
								int *pInt = (int *)p;
								TimeTrend = *pInt;
							}
							
							break;
						}

						for(int i = 1; i <= 5; i++) sr.ReadLine();
					}
					
					sr.Close();
					fs.Close();
					return(s != null);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "ReadSets()trd - " + exception.Message;
					if(sr != null) sr.Close();
					if(fs != null) fs.Close();
					return(false);
				}
			}
		}

		/// <summary>
		/// Renames the event file when its name changed, replacing any file already under the new
		/// name.
		/// </summary>
		public bool Update(SELVETIX.Variables.EventClass myEvent, string oldName)
		{
			lock(this)
			{
				try
				{
					#region Проверка существования файлов в BD
					if(myEvent.Name != oldName)
					{
					string path1 = "Storage Card\\BD\\" + Name + "\\" + oldName + fileextEvent;
					string path2 = "Storage Card\\BD\\" + Name + "\\" + myEvent.Name + fileextEvent;

						if(System.IO.File.Exists(path1))
						{
							if(System.IO.File.Exists(path2)) System.IO.File.Delete(path2);
							System.IO.File.Move(path1, path2);
						}
					}
					#endregion
					
					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "Update()evt - " + exception.Message;
					return(false);
				}
			}
		}

		/// <summary>
		/// Renames the relay file when its name changed, replacing any file already under the new
		/// name.
		/// </summary>
		public bool Update(SELVETIX.Variables.PeriferalsClass.Channal_class myRele, string oldName)
		{
			lock(this)
			{
				try
				{
					#region Проверка существования файлов в BD
					if(myRele.Name != oldName)
					{
						string path1 = "Storage Card\\BD\\" + Name + "\\" + oldName + fileextRele;
						string path2 = "Storage Card\\BD\\" + Name + "\\" + myRele.Name + fileextRele;

						if(System.IO.File.Exists(path1))
						{
							if(System.IO.File.Exists(path2)) System.IO.File.Delete(path2);
							System.IO.File.Move(path1, path2);
						}
					}					
					#endregion

					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "Update()rel - " + exception.Message;
					return(false);
				}
			}
		}
		#endregion

		#region Поиск
		/// <summary>
		/// Returns in PD the next pen record that falls in [DT_start, DT_finish], has a value in
		/// [Value_start, Value_finish] and has an error byte that fits Err. Next false starts a new
		/// search; Next true resumes from myPen.iS. DateTime.MinValue for either date and
		/// double.MinValue for Value_finish mean no limit. Err 0 matches only error byte 0, Err 1
		/// matches any other error byte except 190 and 191, and a higher Err gives false.
		/// </summary>
		public unsafe bool Search(SELVETIX.Variables.PenClass myPen, DateTime DT_start, DateTime DT_finish, double Value_start, double Value_finish, byte Err, bool Next, out PenData PD)
		{
			lock(this)
			{
				FileStream fs = null;
				
				if(!Next)
				{
					CopyValue = 0;
					SearchCount = 0;
				}
				PD = new PenData(DateTime.MinValue, double.MinValue, 0);
				
				if(Err > 1) return(false);

				try
				{
					string fileName = "Storage Card\\BD\\" + Name + "\\" + myPen.Name + fileextPen;
					if(!System.IO.File.Exists(fileName))
					{
						CopyValue = 0;
						return(false);
					}

					fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

					if(myPen.iW < 0 ||  myPen.iW > fs.Length)
					{
						long indTemp;
						if(!GetIndex(fs, L_pen, out indTemp))
						{
							fs.Close();
							return(false);
						}
						myPen.iW = indTemp;
					}

					if(!Next)
					{
						long indexnow1; 
						if(DT_start == DateTime.MinValue) indexnow1 = 0;
						else
						{
							// The window runs from the first record at or after DT_start to just
							// past the last record at or before DT_finish.
							if(!GetIndex(fs, L_pen, DT_start, 1, myPen.iW, out indexnow1))
							{
								fs.Close();
								CopyValue = 100;
								return(false);
							}
						}

						long indexnow2;
						if(DT_finish == DateTime.MinValue) indexnow2 = myPen.iW;
						else 
						{
							if(!GetIndex(fs, L_pen, DT_finish, -1, myPen.iW, out indexnow2))
							{
								fs.Close();
								CopyValue = 100;
								return(false);
							}
							indexnow2 += L_pen;
						}
						
						// SearchSize is the window in bytes, and a window that crosses the end of
						// the file wraps through offset 0. Example: a 300-byte file with start 240
						// and end 60 gives 120.
						if(indexnow1 <= indexnow2) SearchSize = indexnow2 - indexnow1;
						else SearchSize = fs.Length - indexnow1 + indexnow2;
					}

					if(DT_start == DateTime.MinValue && !Next) myPen.iS = 0;
					if(!Next || myPen.iS == -1)
					{
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}
						long tempInd;
						// Resuming with an iS of -1 restarts from DT_start.
						if(!GetIndex(fs, L_pen, DT_start, 1, myPen.iW, out tempInd))
						{
							fs.Close();
							CopyValue = 100;
							return(false);
						}
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}
						myPen.iS = tempInd;
					}
					
					bool found = false;
					if(BreakFlag) return(BreakFlag);
				
					byte[] penArray = new byte[L_pen];
				
					fs.Seek(myPen.iS, System.IO.SeekOrigin.Begin);
					// The first pass runs from iS to the end of the file. iS advances one record
					// per read, so the next call with Next true resumes after the record returned.
					while(myPen.iS < fs.Length)
					{
						if(BreakFlag) 
						{
							fs.Close();
							return(BreakFlag);
						}

						fs.Read(penArray, 0, penArray.Length);
						myPen.iS += L_pen;
						if(BreakFlag) break;
						DateTime DT = new DateTime(penArray[0] + 2000, penArray[1], penArray[2], penArray[3], penArray[4], penArray[5]);
					
						if(DT_finish != DateTime.MinValue && DT > DT_finish) break;
						
						double SearchValue;

						fixed(byte* p = &penArray[6]) 
						{
							float *pFl = (float *)p;
							SearchValue = *pFl;
						}

						if(Value_finish == double.MinValue) Value_finish = double.MaxValue;
						if(SearchValue >= Value_start && SearchValue <= Value_finish)
						{
							byte byteErr = penArray[14];
							if( (byteErr == Err && Err == 0) ||
								(byteErr > 0 && Err == 1 && byteErr != 190 && byteErr != 191) )
							{
								PD.DT = DT;
								PD.Value = SearchValue;
								PD.Error = byteErr;

								found = true;

								SearchCount++;
								if(SearchSize == 0) break;
								// Progress is a percentage of the window in integer arithmetic: 10
								// records of 15 bytes in a 300-byte window give 100 × 10 × 15 /
								// 300 = 50.
								CopyValue = (byte)Math.Round((double)(100*SearchCount*L_pen/SearchSize));

								break;
							}
						}
						
						SearchCount++;
						if(SearchSize != 0) 
						{
							CopyValue = (byte)Math.Round((double)(100*SearchCount*L_pen/SearchSize));
						}
					}

					//банально дублирин содещимого цикла выше но адрес искомого находится во второй половине файла.
					if(myPen.iS >= fs.Length && myPen.iW != fs.Length)
					{
						// After a wrap, the rest of the window lies between offset 0 and iW.
						myPen.iS = 0;
					
						fs.Seek(myPen.iS, System.IO.SeekOrigin.Begin);
						while(myPen.iS < myPen.iW)
						{
							if(BreakFlag) 
							{
								fs.Close();
								return(BreakFlag);
							}

							fs.Read(penArray, 0, penArray.Length);
							myPen.iS += L_pen;
							if(BreakFlag) break;
							DateTime DT = new DateTime(penArray[0] + 2000, penArray[1], penArray[2], penArray[3], penArray[4], penArray[5]);
					
							if(DT_finish != DateTime.MinValue && DT > DT_finish) break;
						
							double SearchValue;
							fixed(byte* p = &penArray[6]) 
							{
								float *pFl = (float *)p;
								SearchValue = *pFl;
							}

							if(Value_finish == double.MinValue) Value_finish = double.MaxValue;
							if(SearchValue >= Value_start && SearchValue <= Value_finish)
							{
								byte byteErr = penArray[14];
								if( (byteErr == Err && Err == 0) ||
									(byteErr > 0 && Err == 1 && byteErr != 190 && byteErr != 191) )
								{
									PD.DT = DT;
									PD.Value = SearchValue;
									PD.Error = byteErr;

									found = true;
								
									SearchCount++;
									if(SearchSize == 0) break;
									CopyValue = (byte)Math.Round((double)(100*SearchCount*L_pen/SearchSize));

									break;
								}
							}
						
							SearchCount++;
							if(SearchSize != 0) 
							{
								CopyValue = (byte)Math.Round((double)(100*SearchCount*L_pen/SearchSize));
							}
						}
					}
					
					fs.Close();
					if(!found) 
					{
						// A search that ends without a hit reports 100 percent.
						CopyValue=100;
					}
					return(found);
				}
				catch (Exception exception)
				{
					LastErrorMsg = "Search() - " + exception.Message;
					if(fs != null) 
					{
						fs.Close();
					}
					return(false);
				}
			}
		}
		#endregion

		#region Сервис
		/// <summary>
		/// Copies archive sName to Dest. With Old false, the live folder is first renamed to {sName
		/// and an empty folder is recreated under the old name, so recording continues into a fresh
		/// folder while the copy runs. With Old true, an existing {sName copy is used. Only
		/// top-level files and one level of subfolders are copied. Returns true when stopped by
		/// StopCopy, and also when the live folder does not exist, even with Old true.
		/// </summary>
		public bool CopyTo(string sName, string Dest, bool Old)
		{
			try
			{
				CopyValue = 0;
				string copyPath = "Storage Card\\BD\\" + sName;
				System.IO.DirectoryInfo copyFolder = new System.IO.DirectoryInfo(copyPath);
				if(!copyFolder.Exists) 
				{
					return(true);
				}
                
				if(!System.IO.Directory.Exists(Dest)) System.IO.Directory.CreateDirectory(Dest);
				if(!Old)
				{
					// Only the rename is done under the lock; the copying runs unlocked so other
					// calls are not held up.
					lock(this)
					{
						if(StopCopy) return(true);
						copyPath = "Storage Card\\BD\\{" + sName;
						// A {sName folder left from an earlier copy is deleted to free the name.
						if(System.IO.Directory.Exists(copyPath)) System.IO.Directory.Delete(copyPath, true);
						copyFolder.MoveTo(copyPath);
						copyPath = "Storage Card\\BD\\" + sName;
						if(!System.IO.Directory.Exists(copyPath)) System.IO.Directory.CreateDirectory(copyPath);
					}
				}

				if(StopCopy) return(true);

				long all = 0;
				byte percent = 100;
		
				copyPath = "Storage Card\\BD\\{" + sName;
				if(Old) 
				{
					copyFolder = new System.IO.DirectoryInfo(copyPath);
					if(!copyFolder.Exists) 
					{
						return(true);
					}
				}
				long Length;
				if(!GetSize(sName, true, out Length)) return(false);
				if(StopCopy) return(true);
				System.IO.FileInfo[] FI_array = copyFolder.GetFiles();
				for(int i = 0; i < FI_array.Length; i++)
				{
					if(StopCopy) return(true);
					FI_array[i].CopyTo(Dest + "\\" + FI_array[i].Name, true);
					all += FI_array[i].Length;
					// Progress is a percentage of the total size from GetSize, in integer
					// arithmetic: 3 MB copied of 12 MB gives 25.
					CopyValue = (byte)(System.Math.Round((float)(percent * all / Length)));
				}
				
				System.IO.DirectoryInfo[] DI_array = copyFolder.GetDirectories();
				for(int j = 0; j < DI_array.Length; j++)
				{
					FI_array = DI_array[j].GetFiles();

					if(!System.IO.Directory.Exists(Dest + "\\" + DI_array[j].Name)) System.IO.Directory.CreateDirectory(Dest + "\\" + DI_array[j].Name);

					for(int i = 0; i < FI_array.Length; i++)
					{
						FI_array[i].CopyTo(Dest + "\\" + DI_array[j].Name + "\\" + FI_array[i].Name, true);
						all += FI_array[i].Length;
						CopyValue = (byte)(System.Math.Round((float)(percent * all / Length)));
					}
				}
				return(true);
			}
			catch (Exception exception)
			{
				LastErrorMsg = "CopyTo() - " + exception.Message;
				return(false);
			}
		}
 
		/// <summary>
		/// Total bytes of the current archive: its own files plus those one subfolder level down.
		/// </summary>
		public bool GetSize(out long Size)
		{
			lock(this)
			{
				Size = 0;
				try
				{
					string path = "Storage Card\\BD\\" + Name;
					System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(path);
					if(!folder.Exists) 
					{
						return(true);
					}

					System.IO.FileInfo[] FI_array = folder.GetFiles();
					for(int i=0; i < FI_array.Length; i++) Size = Size + FI_array[i].Length;

					System.IO.DirectoryInfo[] DI_array = folder.GetDirectories();
					foreach(System.IO.DirectoryInfo di in DI_array)
					{
						FI_array = di.GetFiles();
						for(int i=0; i < FI_array.Length; i++) Size = Size + FI_array[i].Length;
					}
					return(true);
				}
				catch (Exception exception)
				{
					LastErrorMsg = "GetSize() - " + exception.Message;
					return(false);
				}
			}
		}
 
		/// <summary>
		/// Old true measures the {sName copy, and false measures the live folder.
		/// </summary>
		public bool GetSize(string sName, bool Old, out long Size)
		{
			lock(this)
			{
				Size = 0;
				try
				{
					string path;
					if(Old) path = "Storage Card\\BD\\{" + sName;
					else path = "Storage Card\\BD\\" + sName;

					System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(path);
					if(!folder.Exists) 
					{
						return(true);
					}

					System.IO.FileInfo[] FI_array = folder.GetFiles();
					for(int i=0; i < FI_array.Length; i++) Size = Size + FI_array[i].Length;

					System.IO.DirectoryInfo[] DI_array = folder.GetDirectories();
					foreach(System.IO.DirectoryInfo di in DI_array)
					{
						FI_array = di.GetFiles();
						for(int i=0; i < FI_array.Length; i++) Size = Size + FI_array[i].Length;
					}

					return(true);
				}
				catch (Exception exception)
				{
					LastErrorMsg = "GetSize()name - " + exception.Message;
					return(false);
				}
			}
		}

		/// <summary>
		/// State 0 counts live archives only, 1 only folders starting with { (the copies), and 2
		/// all of them. A State above 2 gives false.
		/// </summary>
		public bool GetSize(byte State, out long Size)
		{
			lock(this)
			{
				Size = 0;
				try
				{
					if(State > 2) return(false);
					string path = "Storage Card\\BD";
					System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(path);
					if(!folder.Exists) 
					{
						return(true);
					}

					System.IO.DirectoryInfo[] DI_mainArray;
					
					if(State == 1) DI_mainArray = folder.GetDirectories("{*");
					else DI_mainArray = folder.GetDirectories();

					for(int k = 0; k < DI_mainArray.Length; k++)
					{
						if(State == 0) 
						{
							if(DI_mainArray[k].Name[0].ToString() == "{") continue;
						}

						folder = new System.IO.DirectoryInfo(DI_mainArray[k].FullName);
						if(!folder.Exists) 
						{
							continue;
						}

						System.IO.FileInfo[] FI_array = folder.GetFiles();
						for(int i=0; i < FI_array.Length; i++) Size = Size + FI_array[i].Length;

						System.IO.DirectoryInfo[] DI_array = folder.GetDirectories();
						foreach(System.IO.DirectoryInfo di in DI_array)
						{
							FI_array = di.GetFiles();
							for(int i=0; i < FI_array.Length; i++) Size = Size + FI_array[i].Length;
						}
					}
					return(true);
				}
				catch (Exception exception)
				{
					LastErrorMsg = "GetSize()all - " + exception.Message;
					return(false);
				}
			}
		}

		public bool CopyExists(string sName)
		{
			lock(this)
			{
				try
				{
					string path = "Storage Card\\BD\\{" + sName;
					return(System.IO.Directory.Exists(path));
				}
				catch (Exception exception)
				{
					LastErrorMsg = "CopyExists() - " + exception.Message;
					return(false);
				}
			}
		}
 
		/// <summary>
		/// Deletes the current archive folder with everything in it; a missing folder counts as
		/// success.
		/// </summary>
		public bool Del()
		{
			lock(this)
			{
				#region Del Current
				string path1 = "Storage Card\\BD\\" + Name;
				try
				{	
					if(System.IO.Directory.Exists(path1)) System.IO.Directory.Delete(path1, true);
					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "Ошибка удаления текущего архива: " + exception.Message;
					return(false);
				}
				#endregion
			}
		}
 
		public bool Del(string dbName)
		{
			lock(this)
			{
				#region Del System
				string path1 = "Storage Card\\BD\\" + dbName;
				try
				{	
					if(System.IO.Directory.Exists(path1)) System.IO.Directory.Delete(path1, true);
					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "Ошибка удаления архива " + dbName + ": " + exception.Message;
					return(false);
				}
				#endregion
			}
		}
 
		/// <summary>
		/// Deletes every folder whose name starts with {, stopping at the first failure and
		/// returning false.
		/// </summary>
		public bool DelCopy()
		{
			lock(this)
			{
				try
				{
					string path = "Storage Card\\BD";
					System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(path);
					if(!folder.Exists) 
					{
						return(true);
					}

					System.IO.DirectoryInfo[] DI_array = folder.GetDirectories("{*");
					
					for(int j = 0; j < DI_array.Length; j++)
					{
						if(!Del(DI_array[j].Name.ToString()))
						{
							return(false);
						}
					}
					return(true);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "Ошибка удаления старых архивов: " + exception.Message;
					return(false);
				}
			}
		}
		#endregion

		#region Доступ
		/// <summary>
		/// Gives the oldest and newest record times of a .pen file and its count of whole records.
		/// Before a wrap, or with iW at the end, the oldest record is at offset 0 and the newest is
		/// the last one. After a wrap, the oldest is at iW and the newest is just before it. A file
		/// shorter than one record returns true with DateTime.MinValue and 0.
		/// </summary>
		public bool GetInfo(SELVETIX.Variables.PenClass myPen, out DateTime DT1, out DateTime DT2, out long Number)
		{
			lock(this)
			{
				#region Описание переменных
				DT1 = DateTime.MinValue;
				DT2 = DateTime.MinValue;
				Number = 0;
				FileStream fs = null;

				try
				{

					#region Проверка файла
					if (BreakFlag) return(BreakFlag);
					string fileName = "Storage Card\\BD\\" + Name + "\\" + myPen.Name + fileextPen;
					if(!System.IO.File.Exists(fileName))
					{
						return(false);
					}

					fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					if(fs == null) 
					{
						return(false);
					}

					if(fs.Length < L_pen) 
					{
						return(true);
					}
					#endregion
			
					#region Поиск диапазона				
					if(myPen.iW < 0 ||  myPen.iW > fs.Length)
					{
						long indTemp;
						if(!GetIndex(fs, L_pen, out indTemp))
						{
							fs.Close();
							return(false);
						}
						myPen.iW = indTemp;
					}
					if(BreakFlag) return(BreakFlag);

					long index1, index2;
					if(myPen.iW == fs.Length || myPen.iW == fs.Length)
					{
						index1 = 0;	index2 = fs.Length - L_pen;
					}
					else
					{
						index1 = myPen.iW;	index2 = myPen.iW - L_pen;
					}
					
					bool dtResult = GetDT(fs, index1, out DT1);
					if(dtResult) dtResult = GetDT(fs, index2, out DT2);

					// Only whole records count: 100 bytes give 6.
					if(dtResult) Number = (long)Math.Floor((double)fs.Length/L_pen);
					#endregion
					
					fs.Close();
					return(dtResult);
						
				}
				catch(Exception exception)
				{
					LastErrorMsg = "GetInfo() - " + exception.Message;
					if(fs != null) fs.Close();
					return(false);
				}
				#endregion
			}
		}

		/// <summary>
		/// Lists the names of the folders under Path; returns false when Path does not exist.
		/// </summary>
		public bool vGetNames(string Path, out ArrayList arNames)
		{
			lock(this)
			{
				ArrayList names = new ArrayList();
				arNames  = names;
				try
				{
					if (!System.IO.Directory.Exists(Path))
						return false; 

					System.IO.DirectoryInfo path = new System.IO.DirectoryInfo(Path);
					System.IO.DirectoryInfo[] dirs = path.GetDirectories();
					for(int j = 0; j < dirs.Length; j++)
					{
						names.Add(dirs[j].Name);
					}
					arNames = names;
					return true;
				}
				catch (Exception exception)
				{
					LastErrorMsg = "vGetNames() - " + exception.Message;
					return false;
				}
			}
		}

		/// <summary>
		/// Looks in Path\DB, one folder level down, and lists each .pen file name once, extension
		/// included.
		/// </summary>
		public bool vGetPens(string Path, out ArrayList arNames)
		{
			lock(this)
			{
				ArrayList names = new ArrayList();
				arNames  = names;
				try
				{
					Path += "\\DB";
					if (!System.IO.Directory.Exists(Path))
						return false; 

					System.IO.DirectoryInfo path = new System.IO.DirectoryInfo(Path);


					foreach (System.IO.DirectoryInfo dir in path.GetDirectories())
					{
						System.IO.FileInfo[] files = dir.GetFiles("*" + fileextPen);
						for(int k = 0; k < files.Length; k++)
						{
							if(names.IndexOf(files[k].Name) < 0)
								names.Add(files[k].Name);
						}
					}

					arNames = names;
					return true;
				}
				catch (Exception exception)
				{
					LastErrorMsg = "vGetPens() - " + exception.Message;
					return false;
				}
			}
		}
		#endregion
	}
}
