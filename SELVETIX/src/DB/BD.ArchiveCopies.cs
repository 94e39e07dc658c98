/*
 * Gives access to an archive stored under DiscName\DB\<configuration>\yyMMdd\, where each pen has
 * a binary file of fixed-length time-stamped records and text files hold pen, setpoint and trend
 * settings. Initiate must run first, because it sets ConfigurationName and Name, and every path
 * here is built from those two. The GetIndex overloads binary-search record files by time, and the
 * ReadSets overloads parse the settings files. The service methods measure, copy and delete whole
 * archive folders; a folder whose name starts with "{" is the renamed snapshot that CopyTo copies
 * from. Most public methods lock on the instance, put exception text into LastErrorMsg and return
 * false, and long loops return true early once BreakFlag or StopCopy is set.
 */
using System;
using System.IO;
using System.Collections;


namespace DB
{

	public partial class BD
	{
		#region Variables
		public long SearchSize = 0;
		long SearchCount = 0;
		#endregion

		#region Creation
		/// <summary>
		/// Sets the archive name used by every later path and creates its current day folder
		/// DiscName\DB\&lt;name&gt;\yyMMdd\ if it is missing. Returns false only when the folder
		/// cannot be created.
		/// </summary>
		public bool Initiate(string sName)
		{
			lock(this)
			{
				try 
				{
					ConfigurationName = sName;
					// Name includes the day folder, so every later DiscName\DB\Name\ path points
					// into today's folder, while ConfigurationName keeps the archive root for
					// GetSize and Del.
					Name = sName + "\\" + NowDate.ToString("yyMMdd");
					string path = DiscName + "\\DB\\" + Name + "\\";
					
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

		#region Индекс

		/// <summary>
		/// Finds the byte offset of the record with time DT_index in a file of L_obj-byte records,
		/// read as a ring: records before write index iW are newer than those from iW on. IndexType
		/// 0 wants an exact match, -1 the record at or before the time and 1 the one at or after;
		/// any other value fails. Returns true on a match or whenever IndexType is non-zero, and
		/// returns true with Index still 0 when BreakFlag stops it.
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

					// An out-of-range iW is replaced by the write index that GetIndex(stream,
					// L_obj, out) finds.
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

					// The ends of the newer segment are only compared when at least two records
					// lie before iW; otherwise the whole file is searched.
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
						// The target is later than the newest record: -1 returns the newest
						// record, 1 returns iW, and 0 fails.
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
						// The target is older than record 0, so it can only lie in the older
						// segment from iW to the end, and only if that segment holds at least one
						// record.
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
								// The target is older than the oldest record, so nothing lies at
								// or before it: -1 gives Index -1, while 1 gives the oldest record
								// at iW.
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
								// The target falls between the two segments: -1 takes the last
								// record of the file and 1 takes record 0, the first record of the
								// newer segment.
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

						// The search range was not moved to the older segment, so the target lies
						// in the newer one and the range becomes 0 to iW.
						if(indexNow1 != indexTail)
						{
							indexNow2 = indexTail;
						}
					}
					// The first probe is the last record of the range. When the range is not a
					// whole number of records, the probe moves forward by half a record plus one:
					// L_obj 10 and range 95 give 85 + 6 = 91.
					double size = indexNow2 - indexNow1;
					long offset = indexNow2 - L_obj;
					if(Math.Floor(size/L_obj) != size/L_obj) offset += (int)Math.Floor((double)(L_obj/2)) + 1;
					#endregion	

					#region Поиск Индекса
					// result 0 means the probe time equals the target, 1 means the target is
					// earlier and 2 means it is later. GetDT codes 190 and 191 keep the loop going
					// even on an equal time and make the method return false.
					byte result = 1;
					byte Err = 0;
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

						// Halves the range between the bounds and stops once half is less than one
						// record. A fractional half moves the probe forward as in the first probe:
						// bounds 0 and 35 with L_obj 10 give 17.5, so the offset is 17 + 6 = 23.
						if(result != 0 || Err == 190 || Err == 191)
						{
							size = indexNow2 - indexNow1;
							size /= 2;

							if(Math.Abs(size) < L_obj) break;

							offset = indexNow1 + (long)Math.Floor(Math.Abs(size));
							if(Math.Floor(size) != size) offset += (int)Math.Floor((double)(L_obj/2)) + 1;
						}
					}

					// Turns the last probe into the answer: an earlier target with -1 steps back
					// one record and a negative offset becomes -1, while a later target with 1
					// steps forward one record.
					switch(result)
					{			
						case 0:					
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
					// Without an exact match, only the -1 and 1 modes succeed.
					return(result == 0 || IndexType != 0);
				}
				catch(Exception exception)
				{
					LastErrorMsg = "GetIndex() - " + exception.Message;
					return(false);				
				}
			}
		}

		#endregion

		#region биржа
		/// <summary>
		/// Opens the pen file in the current day folder and binary-searches it with CheckDT,
		/// starting from the time of the first record. Results 0 and 1 move the lower bound and
		/// carry its time forward; result 2 moves the upper bound. Index becomes the position just
		/// after the last probe, unless that probe returned 2, in which case it is the probe
		/// itself. Fails when the file is missing or shorter than one record.
		/// </summary>
		public bool GetIndex(SELVETIX.Variables.PenClass myPen, out long Index)
		{
			lock(this)
			{
				Index = 0;
				FileStream fs = null;
				try
				{
					string fileName = DiscName + "\\DB\\" + Name + "\\" + myPen.DBName + fileextPen;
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

		#endregion

		#region Отношения между Архивом и установками
		/// <summary>
		/// Scans the pen settings file, which is laid out as pairs of lines: a {DBName} header
		/// followed by one value line. Returns the trimmed value line for this pen. A header must
		/// start its line, and the extra ReadLine skips each value line so the scan stays on header
		/// lines.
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
					fs = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenamePen, System.IO.FileMode.Open, System.IO.FileAccess.Read);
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

						if(s.IndexOf('{' + myPen.DBName + '}') == 0)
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
		/// Looks up {pen|setpoint} in the setpoint file, where each entry is a header followed by
		/// five lines: Value and Gister as four three-digit decimal bytes each, Type and Major in
		/// hex, and TimeOut as four decimal bytes read as an int.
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
					fs = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenameUst, System.IO.FileMode.Open, System.IO.FileAccess.Read);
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
						
						if(s.IndexOf('{' + mySet.ParentPen.DBName + '|' + mySet.DBName + '}') == 0)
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
								// Each three-character slice is one decimal byte, and the four
								// bytes are reinterpreted in memory order; on a little-endian
								// machine "000000128063" reads as 1.0f. A slice above 255 throws
								// and ends in false.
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
							// Type and Major are parsed as hexadecimal, so "1A" gives 26.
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

						// A non-matching header is followed by five data lines, which are skipped
						// to reach the next header.
						for(int i = 1; i <= 5; i++) sr.ReadLine();
					}
					
					sr.Close();
					fs.Close();
					// s is null only when the file ran out without a matching header.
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
		/// Reads the trend file in the same way as the setpoint reader. After the {pen|trend}
		/// header come Value as four decimal bytes, Type in hex, and TimeTrend as four decimal
		/// bytes read as an int.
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
					fs = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenameTrend, System.IO.FileMode.Open, System.IO.FileAccess.Read);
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
						
						if(s.IndexOf('{' + mySet.ParentPen.DBName + '|' + mySet.DBName + '}') == 0)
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

						// A non-matching header is followed by five skipped lines.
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

		#endregion

		#region Сервис
		/// <summary>
		/// Copies archive sName to Dest. With Old false, the live folder is first renamed to {sName
		/// and an empty folder with today's day folder is recreated under the old name, so recording
		/// continues into a fresh folder while the copy runs. With Old true, an existing {sName copy
		/// is used. Its day folders are copied with their subfolders. Returns true when stopped by
		/// StopCopy, and also when the live folder does not exist, even with Old true.
		/// </summary>
		public bool CopyTo(string sName, string Dest, bool Old)
		{
			try
			{
				CopyValue = 0;
				string copyPath = DiscName + "\\DB\\" + sName;
				System.IO.DirectoryInfo copyFolder = new System.IO.DirectoryInfo(copyPath);
				if(!copyFolder.Exists) 
				{
					return(true);
				}
                
				if(!System.IO.Directory.Exists(Dest)) System.IO.Directory.CreateDirectory(Dest);
				if(!Old)
				{
					// The rename and the recreation run under the lock, so no other locked method
					// of this instance sees the archive while its folder is missing.
					lock(this)
					{
						if(StopCopy) return(true);
						copyPath = DiscName + "\\DB\\{" + sName;
						// A leftover snapshot is deleted first, because MoveTo fails when the
						// target folder already exists.
						if(System.IO.Directory.Exists(copyPath)) System.IO.Directory.Delete(copyPath, true);
						copyFolder.MoveTo(copyPath);
						copyPath = DiscName + "\\DB\\" + sName + "\\" + NowDate.ToString("yyMMdd");
						if(!System.IO.Directory.Exists(copyPath)) System.IO.Directory.CreateDirectory(copyPath);
					}
				}

				if(StopCopy) return(true);

				long all = 0;
				byte percent = 100;
		
				// After MoveTo, copyFolder already points at the snapshot; with Old true, the
				// snapshot is opened here instead.
				copyPath = DiscName + "\\DB\\{" + sName;
				if(Old) 
				{
					copyFolder = new System.IO.DirectoryInfo(copyPath);
					if(!copyFolder.Exists) 
					{
						return(true);
					}
				}
				long Length;
				// Length is the size of the snapshot and serves as the 100% mark for CopyValue.
				if(!GetSize(sName, true, out Length)) return(false);
				if(StopCopy) return(true);
				System.IO.FileInfo[] FI_array = copyFolder.GetFiles();
				for(int i = 0; i < FI_array.Length; i++)
				{
					if(StopCopy) return(true);
					FI_array[i].CopyTo(Dest + "\\" + FI_array[i].Name, true);
					all += FI_array[i].Length;
					// Progress is a percentage computed with integer division: 250 of 1000 bytes
					// copied gives 25. Only files at the top level update it here.
					if(Length > 0) CopyValue = (byte)(System.Math.Round((float)(percent * all / Length)));
				}
				
				System.IO.DirectoryInfo[] DI_array = copyFolder.GetDirectories();
				// The totals go into DBAllSize and DBCopedSize before CopyDir copies the
				// subfolders; the first CopyDir failure ends the whole copy with false.
				DBAllSize = Length;
				DBCopedSize = all;
				for(int j = 0; j < DI_array.Length; j++)
				{
					if(!CopyDir(DI_array[j], Dest + "\\" + DI_array[j].Name)) return(false);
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
		/// Total bytes of the current archive: its own files plus those in all its subfolders.
		/// </summary>
		public bool GetSize(out long Size)
		{
			lock(this)
			{
				Size = 0;
				try
				{
					// Uses ConfigurationName rather than Name, so all day folders are counted; a
					// missing folder gives size 0 and true.
					string path = DiscName + "\\DB\\" + ConfigurationName;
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
						Size += GetDirSize(di);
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
		/// Works like GetSize(out) but for archive sName, and reads the {sName snapshot when Old is
		/// true. A missing folder counts as size 0 with true.
		/// </summary>
		public bool GetSize(string sName, bool Old, out long Size)
		{
			lock(this)
			{
				Size = 0;
				try
				{
					string path;
					if(Old) path = DiscName + "\\DB\\{" + sName;
					else path = DiscName + "\\DB\\" + sName;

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
						Size += GetDirSize(di);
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
		/// Sums every archive folder directly under DiscName\DB. State 0 takes only live archives
		/// (names not starting with "{"), 1 only snapshots, and 2 both; larger values fail. Loose
		/// files directly in DB are not counted.
		/// </summary>
		public bool GetSize(byte State, out long Size)
		{
			lock(this)
			{
				Size = 0;
				try
				{
					if(State > 2) return(false);
					string path = DiscName + "\\DB";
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
							Size += GetDirSize(di);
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

		/// <summary>
		/// Returns true when a {sName snapshot folder exists; an error also gives false, with
		/// LastErrorMsg set.
		/// </summary>
		public bool CopyExists(string sName)
		{
			lock(this)
			{
				try
				{
					string path = DiscName + "\\DB\\{" + sName;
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
		/// Deletes the whole current archive root with every day folder, not just today's; a
		/// missing folder counts as success.
		/// </summary>
		public bool Del()
		{
			lock(this)
			{
				#region Del Current
				string path1 = DiscName + "\\DB\\" + ConfigurationName;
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
 
		/// <summary>
		/// Passes each snapshot folder name, brace included, to Del(string) and stops with false at
		/// the first failure; a missing DB folder counts as success.
		/// </summary>
		public bool DelCopy()
		{
			lock(this)
			{
				try
				{
					string path = DiscName + "\\DB";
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
		/// Gives the times of the oldest and newest records in the pen file and the number of whole
		/// records. With the write index at the end of the file, the oldest is record 0 and the
		/// newest is the last record; otherwise the oldest is at iW and the newest is just before
		/// it. A file shorter than one record returns true with MinValue times and a count of 0.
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
					string fileName = DiscName + "\\DB\\" + Name + "\\" + myPen.DBName + fileextPen;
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
					// An out-of-range write index is recomputed and stored back on the pen, so
					// later calls reuse it.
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

					// Partial trailing bytes are ignored: 1005 bytes with L_pen 10 give 100
					// records.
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
		/// Lists the names of the immediate subfolders of Path. arNames is an empty list, never
		/// null, when the path is missing or an error occurs.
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
		/// Collects the names, extension included, of files with the pen extension directly inside
		/// each folder under Path\DB. A name that appears in several folders is listed once;
		/// arNames stays an empty list on a missing path or an error.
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
