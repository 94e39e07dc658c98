/*
 * Keeps measurement history on storage as fixed-length binary records, one folder per day under
 * DiscName\DB\<configuration>\<yyMMdd>, and reads, searches, exports and deletes that history.
 * Write methods take a snapshot of an object's pending list, clear the list, and append 15-byte
 * pen records or 7-byte state records. Pen data can also go into a ring-buffered .ptm file, which
 * AddBlockF with State 2 later merges into the .pen file. Readers first position an offset with
 * SetIndex, which picks a day folder and binary-searches record dates through GetIndex, and then
 * GetBlock walks that offset across neighbouring day folders. Initiate sets the day name that
 * every write path is built from.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using SELVETIX;
using SELVETIX.Variables;

namespace DB
{
    public partial class BD
    {
        #region ПЕРЕМЕННЫЕ

        #region ИМЕНА ФАЙЛОВ И РАСШИРЕНИЯ

        /// <summary>
        /// Text registry of pens in the current day folder. Update(PenClass) keeps it as two-line
        /// blocks, and each block is rewritten in place at an offset of 86 bytes times the block's
        /// position.
        /// </summary>
        private const string filenamePen = "pen.txt";
        /// <summary>
        /// Text registry of UstClass objects in the current day folder. Update(UstClass) keeps it
        /// as six-line blocks and rewrites each one at an offset of 138 bytes times its position;
        /// Update(PenClass) rewrites the header lines of those blocks when a pen is renamed.
        /// </summary>
        private const string filenameUst = "ust.txt";
        /// <summary>
        /// Text registry of TrendClass objects, kept as four-line blocks that are rewritten at
        /// offsets of 119 bytes times the block's position, by Update(TrendClass) and by a pen
        /// rename.
        /// </summary>
        private const string filenameTrend = "trend.txt";
        private const string filenameRele = "rele.txt";
        /// <summary>
        /// Main pen file, named after the pen's DBName and stored directly in the day folder.
        /// Records are 15 bytes each and are appended in time order.
        /// </summary>
        private const string fileextPen = ".pen";
        /// <summary>
        /// Ring-buffer file for a pen. AddBlockF with State 0 or 1 writes it in a circle up to a
        /// capacity derived from PredTimeF and PeriodF, and State 2 copies it into the .pen file
        /// and deletes it.
        /// </summary>
        private const string fileextPenTail = ".ptm";
        /// <summary>
        /// Files for UstClass and TrendClass objects sit in a subfolder named after the parent pen
        /// inside the day folder. Their records are 7 bytes each.
        /// </summary>
        private const string fileextUst = ".ust";
        private const string fileextTrend = ".trd";
        /// <summary>
        /// Files for EventClass and Channal_class objects sit directly in the day folder. Their
        /// records are also 7 bytes each.
        /// </summary>
        private const string fileextEvent = ".evt";
        private const string fileextRele = ".rel";

        #endregion ИМЕНА ФАЙЛОВ И РАСШИРЕНИЯ
                       
        /// <summary>
        /// long.MaxValue used as a position marker. GetIndex returns it when the wanted date is
        /// later than a file's last record. GetBlock reads it as "start at the last record of the
        /// file", and GetBlock also sets it itself when stepping back into the previous day folder.
        /// </summary>
        private const long MaxLengthPen = 9223372036854775807;
    
        //Длины записей в байтах
        private const byte L_pen = 15;
        /// <summary>
        /// Length of records in .ust, .trd, .evt and .rel files. Bytes 0 to 5 hold year minus 2000,
        /// month, day, hour, minute and second, and byte 6 holds the state as 0 or 1.
        /// </summary>
        private const byte L_set = 7;
        private const byte L_event = 7;

        /// <summary>
        /// Folder under DB that holds all day folders of the running configuration. SetIndex,
        /// GetBlock, Search and DelOldDay list its subfolders to find the days.
        /// </summary>
        private string ConfigurationName;
        /// <summary>
        /// Relative path "&lt;configuration&gt;\&lt;yyMMdd&gt;" of the day being written. Every
        /// write and Update builds its paths from this value, while readers build theirs from the
        /// day number stored on the object.
        /// </summary>
        private string Name;

        /// <summary>
        /// Set from outside to stop reads. SetIndex, GetIndex, GetBlock and Search check it between
        /// steps, and most of them then return the flag's own value, true, so the caller sees a
        /// stopped read as success.
        /// </summary>
        public bool BreakFlag = false;
        /// <summary>
        /// Set from outside to stop writes. The AddBlock methods check it before and during their
        /// work; when it is set they return its value, true, and the records already taken from the
        /// object are not written.
        /// </summary>
        public bool AbortFlag = false;
        /// <summary>
        /// Checked by CopyTo, CopyDir and Del(ArhClass) before each day, folder or file. When it is
        /// set they return true at once and leave the work partly done.
        /// </summary>
        public bool StopCopy = false;
        /// <summary>
        /// Progress in percent. CopyTo and CopyDir drive it by bytes copied, Del(ArhClass) by bytes
        /// of days handled, and Search by the day folder reached; several methods reset it to 0
        /// when they find nothing to scan.
        /// </summary>
        public byte CopyValue = 0;
        
        /// <summary>
        /// Total byte size of the checked days, summed by CopyTo before copying starts. CopyDir
        /// updates CopyValue only while this is above zero, which avoids a division by zero.
        /// </summary>
        private long DBAllSize;
        /// <summary>
        /// Bytes copied so far. CopyDir adds each file's length after copying it and derives
        /// CopyValue as this value times 100 divided by DBAllSize.
        /// </summary>
        private long DBCopedSize;

        /// <summary>
        /// Day currently being written. CheckForDayDivide compares it with the clock to detect a
        /// new day, and Del(ArhClass) formats it to recognise the live day folder.
        /// </summary>
        private DateTime NowDate = DateTime.Now;
        /// <summary>
        /// Root of all database paths. The constructor replaces this default, so every path starts
        /// at Constants_Enums.StorageDir.
        /// </summary>
        private string DiscName = "Storage Card";
        /// <summary>
        /// Text of the most recent failure. Each catch block stores "&lt;method&gt; - &lt;exception
        /// message&gt;" here, and the methods themselves only return false.
        /// </summary>
        public string LastErrorMsg = "";

        #endregion ПЕРЕМЕННЫЕ


        #region ПОДПРОГРАММЫ

        #region ИНИЦИАЛИЗАЦИЯ

        /// <summary>
        /// Every later path is built from DiscName, so changing it after Initiate would point
        /// readers and writers at another root.
        /// </summary>
        public BD()
        {
            DiscName = Constants_Enums.StorageDir;
        }
        /// <summary>
        /// Records the configuration name and day, builds Name as sName plus "\" plus the day as
        /// yyMMdd, and creates DiscName\DB\Name if it is missing. It returns false only when the
        /// existence check or the creation throws. Writes must not run before this call, because
        /// their paths are built from Name.
        /// </summary>
        public bool Initiate(string sName, DateTime NowDate)
        {
            // Taken so that no other method builds a path while Name and NowDate are only half
            // updated. C# locks are re-entrant on the same thread, so nested calls inside this
            // class do not deadlock.
            lock (this)
            {
                this.NowDate = NowDate;

                this.ConfigurationName = sName;
                this.Name = ConfigurationName + "\\" + NowDate.ToString("yyMMdd");

                string dir = DiscName + "\\DB\\" + Name + "\\";
                try
                {
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Call this with the current time before writing. When the calendar day differs from
        /// NowDate, it moves NowDate and Name to the new day and creates that folder, so later
        /// writes land there. It returns true when nothing changed or the switch succeeded, and
        /// false when creating the folder throws.
        /// </summary>
        public bool CheckForDayDivide(DateTime NowTime)
        {
            lock (this)
            {
                try
                {
                    // Only the day, month and year are compared, so a change of time within the
                    // same day never switches the folder.
                    if (NowDate.Day != NowTime.Day || NowDate.Month != NowTime.Month || NowDate.Year != NowTime.Year)
                    {
                        this.NowDate = NowTime;

                        this.Name = ConfigurationName + "\\" + NowDate.ToString("yyMMdd");
                        string dir = DiscName + "\\DB\\" + Name + "\\";
                        try
                        {
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }
                            return true;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }     

        #endregion ИНИЦИАЛИЗАЦИЯ

        #region ЗАПИСЬ

        /// <summary>
        /// Добавить в базу данных блок данных от измерительного устройства.
        /// </summary>
        /// <param name="myPen">Класс "Показывающее устройство"</param>
        /// <param name="State">Состояние - перейден ли временной интервал усреднения: 0 - не перейден(добавить), 1 - перейден(добавить и сбросить таймер), 2 - контроль глубины базы данных </param>
        public bool AddBlockF(PenClass myPen, byte State)
        {
            // Checked before taking the lock, so an abort returns at once even while another call
            // holds the instance. The pending list on myPen is left untouched.
            if (AbortFlag)
            {
                return true;
            }

            lock (this)
            {
                // With nothing pending the method returns at once. For State 2 this means the ring
                // is not merged either, so a merge needs at least one pending record.
                if (myPen.arDBF.Count <= 0)
                {
                    return true;
                }

                // Overall result. Each stage that fails turns it false, but the later stages for
                // the same State still run, so a failed ring merge does not stop the append to the
                // .pen file.
                bool Flag = true;

                FileStream readStream = null;
                FileStream writeStream = null;

                // Local snapshot of the pending records. Every later step works on this copy, so
                // the shared list can refill while the files are written.
                ArrayList arDBF = new ArrayList();
                try
                {
                    // The copy and the clear happen under the list's SyncRoot, so they form one
                    // step for any code that locks the same object. Records added afterwards wait
                    // for the next call; TrimToSize releases the list's spare capacity.
                    lock (myPen.arDBF.SyncRoot)
                    {
                        foreach (PenData PD in myPen.arDBF)
                        {
                            arDBF.Add(PD);
                        }
                        myPen.arDBF.Clear();
                        myPen.arDBF.TrimToSize();
                    }

                    // State 2 merges the .ptm ring into the .pen file. It finds the oldest ring
                    // record, then the main record just before that date, copies the whole ring in
                    // time order over the main file from that point, and finally deletes the ring
                    // file and resets the stored ring position.
                    if (State == 2)//контроль глубины базы данных
                    {
                        string fileTailPenReadName = DiscName + "\\DB\\" + Name + "\\" + myPen.DBName + fileextPenTail;

                        if (File.Exists(fileTailPenReadName))
                        {
                            // The ring file is opened read-only, because this stage only reads it
                            // before deleting it.
                            readStream = new FileStream(fileTailPenReadName, FileMode.Open, FileAccess.Read);

                            bool Flag2 = false;

                            // A ring file shorter than one record is left in place. Flag2 stays
                            // false, so the whole call reports false even though nothing is
                            // damaged.
                            if (readStream.Length >= L_pen)
                            {
                                string fileTailPenWriteName = DiscName + "\\DB\\" + Name + "\\" + myPen.DBName + fileextPen;

                                // The main file is created empty if it is missing. An empty main
                                // file makes the date search below fail, so nothing is merged in
                                // that case.
                                writeStream = new FileStream(fileTailPenWriteName, FileMode.OpenOrCreate, FileAccess.ReadWrite);

                                // Offset in the ring of the record copied first, and offset in the
                                // main file where copying starts. Both stay -1 while they are
                                // unknown, and the merge needs both.
                                long index_r = -1;
                                long index_w = -1;

                                DateTime PD_r_start = DateTime.MinValue;

                                if (readStream != null)
                                {
                                    // When the stored ring position equals the ring length, the
                                    // next write goes to the end or wraps to 0, so the oldest
                                    // record is at offset 0.
                                    if (myPen.iF == readStream.Length)
                                    {
                                        index_r = 0;
                                    }

                                    // A stored position outside 0..length, for example -1 after an
                                    // earlier merge, is recomputed by GetIndex from the record
                                    // dates. The result, the offset just after the newest record,
                                    // is saved back to myPen.iF and used as the read start; in a
                                    // wrapped ring the oldest record lies there.
                                    if ((myPen.iF < 0) || (myPen.iF > readStream.Length))
                                    {
                                        if (GetIndex(readStream, L_pen, out myPen.iF))
                                        {
                                            index_r = myPen.iF;
                                        }
                                    }
                                    else
                                    {
                                        // A valid stored position is the place the next write
                                        // would overwrite, which is the oldest record of a wrapped
                                        // ring, so reading starts there.
                                        if (index_r == -1)
                                        {
                                            index_r = myPen.iF;
                                        }
                                    }

                                    if (index_r != -1)
                                    {
                                        // PD_r_start is the date of the first record to be copied.
                                        // Reading it also confirms that the offset decodes to a
                                        // valid date.
                                        Flag2 = GetDT(readStream, index_r, out PD_r_start);
                                    }
                                }
                                if (Flag2)
                                {
                                    if (writeStream != null)
                                    {
                                        // Finds the last main record dated at or before PD_r_start
                                        // (IndexType -1), and adding one record length makes
                                        // copying start right after it. GetIndex returns false
                                        // when the main file is empty or PD_r_start lies outside
                                        // its date range, and then the merge is skipped.
                                        Flag2 = GetIndex(writeStream, L_pen, PD_r_start, -1, out index_w);

                                        if (Flag2)
                                        {
                                            index_w += L_pen;
                                        }
                                    }
                                }

                                // All three conditions must hold before copying starts; otherwise
                                // both files are only closed.
                                Flag2 = Flag2 && (index_r != -1) && (index_w != -1);

                                if (Flag2)
                                {
                                    byte[] arPenDataBuf;

                                    // Copying runs through a buffer of at most 300 bytes, which is
                                    // 20 pen records. A smaller ring uses a buffer of exactly its
                                    // own length.
                                    if (readStream.Length >= 300)
                                    {
                                        arPenDataBuf = new byte[300];
                                    }
                                    else
                                    {
                                        arPenDataBuf = new byte[readStream.Length];
                                    }

                                    readStream.Seek(index_r, SeekOrigin.Begin);
                                    writeStream.Seek(index_w, SeekOrigin.Begin);

                                    // Number of buffer loads needed to copy the whole ring once.
                                    // For example, a 450-byte ring with a 300-byte buffer needs
                                    // Ceiling(1.5) = 2 loads, and the last load is 450 - 300 = 150
                                    // bytes.
                                    double N_blocks = Math.Ceiling((double)readStream.Length / (double)arPenDataBuf.Length);
                                    int tReadCount = 0;
                                    int tBlockLength = 0;

                                    // In total the loop reads exactly the ring length, starting at
                                    // the oldest record and wrapping to offset 0, so the main file
                                    // receives every ring record once and in time order.
                                    for (int b = 1; b <= N_blocks; b++)
                                    {
                                        if (b != N_blocks)
                                        {
                                            tBlockLength = arPenDataBuf.Length;
                                        }
                                        else
                                        {
                                            tBlockLength = (int)(readStream.Length - (N_blocks - 1) * arPenDataBuf.Length);
                                        }

                                        // This block ends at or before the end of the file, so it
                                        // is read in one piece.
                                        if (readStream.Length - index_r >= tBlockLength)
                                        {
                                            tReadCount = readStream.Read(arPenDataBuf, 0, tBlockLength);
                                            index_r += tReadCount;
                                            // After reading up to the end of the file, the reader
                                            // wraps to offset 0. Example: a 450-byte ring with
                                            // index_r 150 reads 300 bytes here, reaches 450, and
                                            // continues at 0 for the final 150 bytes.
                                            if (index_r == readStream.Length)
                                            {
                                                index_r = 0;
                                                readStream.Seek(0, SeekOrigin.Begin);
                                            }
                                        }
                                        else
                                        {
                                            // This block crosses the end of the file. It is read
                                            // as two pieces: first the bytes up to the end, then
                                            // the rest from offset 0 into the remaining part of
                                            // the buffer. Example: length 450, index_r 390 and
                                            // block 300 give 60 bytes and then 240 bytes, and
                                            // index_r becomes 240.
                                            tReadCount = readStream.Read(arPenDataBuf, 0, (int)(readStream.Length - index_r));
                                            readStream.Seek(0, SeekOrigin.Begin);
                                            tReadCount += readStream.Read(arPenDataBuf, (int)(readStream.Length - index_r), (int)(tBlockLength - (readStream.Length - index_r)));
                                            // The read position only matters when another block
                                            // follows, so it is not updated after the final block.
                                            if (b != N_blocks)
                                            {
                                                index_r = arPenDataBuf.Length - (readStream.Length - index_r);
                                            }
                                        }

                                        // Each block overwrites the main file at index_w, and
                                        // index_w moves forward by the number of bytes actually
                                        // read.
                                        writeStream.Write(arPenDataBuf, 0, tReadCount);
                                        index_w += tReadCount;
                                    }

                                    // When the main file extends past the copied range, its
                                    // remaining records are overwritten with repeats of the newest
                                    // copied record up to the old end. Example: copying ends at
                                    // 600 in a 645-byte file, so three copies are written.
                                    if (index_w < writeStream.Length)
                                    {
                                        byte[] last_write_data = new byte[L_pen];
                                        // Builds last_write_data from the final 15 bytes read. i
                                        // counts down from 15 to 1, so the bytes keep their order
                                        // from tReadCount - 15 to tReadCount - 1.
                                        for (int i = last_write_data.Length; i >= 1; i--)
                                        {
                                            last_write_data[last_write_data.Length - i] = arPenDataBuf[tReadCount - i];
                                        }

                                        while (index_w < writeStream.Length)
                                        {
                                            writeStream.Write(last_write_data, 0, last_write_data.Length);
                                            index_w += last_write_data.Length;
                                        }
                                    }

                                    // The ring file is deleted only after the copy completes, so
                                    // data is never lost to an early delete. Setting myPen.iF to
                                    // -1 makes the next ring write work out its position again.
                                    readStream.Close();

                                    File.Delete(fileTailPenReadName);

                                    myPen.iF = -1;

                                    writeStream.Flush();
                                    writeStream.Close();

                                    // dtLast takes the date of the newest copied record. The
                                    // append stage that follows compares the pending records with
                                    // this date to decide whether to write a marker record.
                                    myPen.dtLast = new DateTime(2000 + arPenDataBuf[tReadCount - L_pen],
                                                                      arPenDataBuf[tReadCount - L_pen + 1],
                                                                      arPenDataBuf[tReadCount - L_pen + 2],
                                                                      arPenDataBuf[tReadCount - L_pen + 3],
                                                                      arPenDataBuf[tReadCount - L_pen + 4],
                                                                      arPenDataBuf[tReadCount - L_pen + 5]);
                                }
                                else
                                {
                                    readStream.Close(); writeStream.Close();
                                }
                            }
                            else
                            {
                                readStream.Close();
                            }

                            // Flag only ever changes from true to false, so one successful stage
                            // cannot hide an earlier failure.
                            if ((Flag) && (!Flag2))
                            {
                                Flag = Flag2;
                            }
                        }
                    }
                    // States 0 and 1 write the snapshot into the .ptm ring. Its capacity in
                    // records is PredTimeF divided by PeriodF, rounded up.
                    if ((State == 0) || (State == 1))
                    {
                        // Ring writing happens only when PredTimeF covers at least one PeriodF.
                        // Otherwise this stage is skipped and leaves Flag unchanged.
                        if (myPen.ParentDevice.PredTimeF.TotalSeconds / myPen.PeriodF.TotalSeconds >= 1)
                        {
                            string fileTailPenWriteName = DiscName + "\\DB\\" + Name + "\\" + myPen.DBName + fileextPenTail;

                            // Opened for reading and writing, because the position search below
                            // reads record dates and the write goes into the same file.
                            writeStream = new FileStream(fileTailPenWriteName, FileMode.OpenOrCreate, FileAccess.ReadWrite);

                            bool Flag2 = false;
                            long N_max = 0;

                            if (writeStream.Length != L_pen * Math.Floor(writeStream.Length / (double)L_pen))//если длина записи не кратна L_pen, то очищаем файл
                            {
                                writeStream.Close();
                                File.Delete(DiscName + "\\DB\\" + Name + "\\" + myPen.DBName + fileextPenTail);
                                writeStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + myPen.DBName + fileextPenTail, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                            }

                            if (writeStream != null)
                            {
                                // An empty ring is always written from offset 0, whatever position
                                // was stored before.
                                if (writeStream.Length == 0)
                                {
                                    myPen.iF = 0;
                                }
                                // A stored position outside the file is recomputed from the record
                                // dates. If no position can be found, -1 is stored, the stage is
                                // skipped and the call reports false.
                                if ((myPen.iF < 0) || (myPen.iF > writeStream.Length))
                                {
                                    if (!GetIndex(writeStream, L_pen, out myPen.iF))
                                    {
                                        myPen.iF = -1;
                                    }
                                }
                            }

                            Flag2 = (writeStream != null) && (myPen.iF != -1);

                            if (Flag2)
                            {
                                // Ring capacity in bytes. Example: 60 s of PredTimeF with a 1 s
                                // PeriodF gives 60 records times 15 = 900 bytes; a ratio of 2.5
                                // rounds up to 3 records, which is 45 bytes.
                                N_max = (long)(Math.Ceiling(myPen.ParentDevice.PredTimeF.TotalSeconds / myPen.PeriodF.TotalSeconds) * L_pen);

                                // The capacity is never taken smaller than the current file, so
                                // records already on disk stay inside the ring after a settings
                                // change.
                                if (N_max < writeStream.Length)
                                {
                                    N_max = writeStream.Length;
                                }

                                if (myPen.iF < writeStream.Length)
                                {
                                    writeStream.Seek(myPen.iF, SeekOrigin.Begin);
                                }
                                // A position at the end of the file wraps to 0 once the ring has
                                // reached capacity; before that, new records grow the file.
                                if (myPen.iF == writeStream.Length)
                                {
                                    if (myPen.iF >= N_max)
                                    {
                                        myPen.iF = 0;
                                    }

                                    writeStream.Seek(myPen.iF, SeekOrigin.Begin);
                                }
                            }

                            // Writing also requires the position to fall on a record boundary and
                            // the batch to fit in the ring. Otherwise nothing is written to the
                            // ring; with State 0 the snapshot is then discarded, because it has
                            // already been removed from myPen.arDBF.
                            Flag2 = (Flag2) && (myPen.iF == L_pen * Math.Floor(myPen.iF / (double)L_pen) && !(arDBF.Count * L_pen > N_max));

                            if (Flag2)
                            {
                                byte[] last_write_data;
                                byte[] first_write_data;

                                // A batch that would run past capacity is split. The first part
                                // fills the ring up to N_max and the remainder is written from
                                // offset 0. Example: N_max 900, position 870 and 4 records give 30
                                // bytes at the end and 30 bytes at the start.
                                if (myPen.iF + L_pen * arDBF.Count > N_max)
                                {
                                    last_write_data = new byte[N_max - myPen.iF];
                                    first_write_data = new byte[L_pen * arDBF.Count - last_write_data.Length];
                                }
                                else
                                {
                                    last_write_data = new byte[L_pen * arDBF.Count];
                                    first_write_data = new byte[0];
                                }

                                // A byte pointer into tValue copies the float's four bytes in
                                // memory order. GetBlock and Search read them back the same way.
                                unsafe
                                {
                                    float tValue = 0;
                                    byte* tValueArray = (byte*)&tValue;

                                    // Pen record layout: bytes 0 to 5 hold year minus 2000, month,
                                    // day, hour, minute and second; bytes 6 to 9 hold the value as
                                    // a float; byte 14 holds the error code.
                                    for (int i = 1; i <= Math.Floor(last_write_data.Length / (float)L_pen); i++)
                                    {
                                        DateTime PD_DT1 = ((PenData)arDBF[i - 1]).DT;
                                        // The year is stored as an offset from 2000 in one byte,
                                        // and every reader in this class adds 2000 back.
                                        last_write_data[(i - 1) * L_pen + 0] = (byte)(PD_DT1.Year - 2000);
                                        last_write_data[(i - 1) * L_pen + 1] = (byte)PD_DT1.Month;
                                        last_write_data[(i - 1) * L_pen + 2] = (byte)PD_DT1.Day;
                                        last_write_data[(i - 1) * L_pen + 3] = (byte)PD_DT1.Hour;
                                        last_write_data[(i - 1) * L_pen + 4] = (byte)PD_DT1.Minute;
                                        last_write_data[(i - 1) * L_pen + 5] = (byte)PD_DT1.Second;
                                        if (AbortFlag)
                                        {
                                            break;
                                        }
                                        // The value is narrowed to float before storage, so
                                        // readers get float precision back.
                                        tValue = (float)((PenData)arDBF[i - 1]).Value;
                                        tValueArray = (byte*)&tValue;

                                        for (int j = 1; j <= 4; j++)
                                        {
                                            last_write_data[(i - 1) * L_pen + 5 + j] = *tValueArray;
                                            tValueArray++;
                                            if (AbortFlag)
                                            {
                                                break;
                                            }
                                        }

                                        last_write_data[(i - 1) * L_pen + 14] = ((PenData)arDBF[i - 1]).Error;
                                    }
                                    // The first part goes at the ring position chosen above,
                                    // because the stream was already seeked there.
                                    writeStream.Write(last_write_data, 0, last_write_data.Length);

                                    int first_write_index;

                                    // The wrapped remainder is written from the start of the ring.
                                    if (first_write_data.Length > 0)
                                    {
                                        writeStream.Seek(0, SeekOrigin.Begin);

                                        myPen.iF = 0;

                                        float tValue2 = 0;
                                        byte* tValueArray2 = (byte*)&tValue2;

                                        // Number of snapshot records already encoded into the
                                        // first part, so the remainder continues with the snapshot
                                        // item at that index.
                                        first_write_index = (int)Math.Floor(last_write_data.Length / (float)L_pen);

                                        for (int i = 1; i <= Math.Floor(first_write_data.Length / (float)L_pen); i++)
                                        {
                                            DateTime PD_DT2 = ((PenData)arDBF[first_write_index + i - 1]).DT;
                                            first_write_data[(i - 1) * L_pen + 0] = (byte)(PD_DT2.Year - 2000);
                                            first_write_data[(i - 1) * L_pen + 1] = (byte)PD_DT2.Month;
                                            first_write_data[(i - 1) * L_pen + 2] = (byte)PD_DT2.Day;
                                            first_write_data[(i - 1) * L_pen + 3] = (byte)PD_DT2.Hour;
                                            first_write_data[(i - 1) * L_pen + 4] = (byte)PD_DT2.Minute;
                                            first_write_data[(i - 1) * L_pen + 5] = (byte)PD_DT2.Second;
                                            if (AbortFlag)
                                            {
                                                break;
                                            }
                                            tValue2 = (float)((PenData)arDBF[first_write_index + i - 1]).Value;
                                            tValueArray2 = (byte*)&tValue2;

                                            for (int j = 1; j <= 4; j++)
                                            {
                                                first_write_data[(i - 1) * L_pen + 5 + j] = *tValueArray2;
                                                tValueArray2++;
                                                if (AbortFlag)
                                                {
                                                    break;
                                                }
                                            }

                                            first_write_data[(i - 1) * L_pen + 14] = ((PenData)arDBF[first_write_index + i - 1]).Error;
                                        }
                                        writeStream.Write(first_write_data, 0, first_write_data.Length);
                                    }
                                }

                                // After a wrap, the next position equals the bytes written from
                                // offset 0; otherwise the position advances by the bytes written.
                                // With the split example, 870 becomes 30.
                                if (first_write_data.Length > 0)
                                {
                                    myPen.iF = first_write_data.Length;
                                }
                                else
                                {
                                    myPen.iF += last_write_data.Length;
                                }
                            }

                            // Runs whether or not data was written, so the ring file is always
                            // closed before the main-file stage opens the .pen file.
                            writeStream.Flush();
                            writeStream.Close();

                            if ((Flag) && (!Flag2))
                            {
                                Flag = Flag2;
                            }
                        }
                    }
                    // States 1 and 2 append the snapshot to the end of the .pen file. In State 1
                    // the same records therefore go to both the ring and the main file.
                    if ((State == 1) || (State == 2))
                    {
                        // Existing records are kept, and the seek to the end makes this a pure
                        // append.
                        writeStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + myPen.DBName + fileextPen, FileMode.OpenOrCreate, FileAccess.ReadWrite);

                        bool Flag2 = false;

                        if (writeStream != null)
                        {
                            writeStream.Seek(0, SeekOrigin.End);

                            // The main file must hold a whole number of 15-byte records. If it
                            // does not, nothing is appended and the call reports false.
                            Flag2 = (writeStream.Length == L_pen * Math.Floor((writeStream.Length) / (float)L_pen));

                            if (Flag2)
                            {
                                // A dtLast of MinValue means the newest stored date is not known
                                // in memory, for example on the first write, so it is read from
                                // the last record on disk. If that read fails, the method returns
                                // false at once and the snapshot is discarded.
                                if ((myPen.dtLast == DateTime.MinValue) && (writeStream.Length >= L_pen))
                                {
                                    DateTime PD_wlast;
                                    if (!GetDT(writeStream, writeStream.Length - L_pen, out PD_wlast))
                                    {
                                        writeStream.Close();
                                        if (arDBF != null)
                                        {
                                            arDBF.Clear();
                                            arDBF.TrimToSize();
                                        }
                                        return false;
                                    }
                                    myPen.dtLast = PD_wlast;
                                }

                                // k is 1 when the newest stored date is later than the first
                                // pending record, that is, when time went backwards. In that case
                                // one extra record is written first, carrying the first pending
                                // record's date, the value -11111 and error byte 192.
                                byte k = Convert.ToByte(myPen.dtLast > ((PenData)arDBF[0]).DT);

                                // One slot per pending record plus the marker slot. Example: 3
                                // records with k = 1 need 4 times 15 = 60 bytes.
                                byte[] last_write_data = new byte[L_pen * (arDBF.Count + k)];
                                unsafe
                                {
                                    DateTime PD_DT3;
                                    float tValue = 0;
                                    byte* tValueArray = (byte*)&tValue;

                                    if (myPen.dtLast > ((PenData)arDBF[0]).DT)
                                    {
                                        PD_DT3 = ((PenData)arDBF[0]).DT;

                                        last_write_data[0] = (byte)(PD_DT3.Year - 2000);
                                        last_write_data[1] = (byte)PD_DT3.Month;
                                        last_write_data[2] = (byte)PD_DT3.Day;
                                        last_write_data[3] = (byte)PD_DT3.Hour;
                                        last_write_data[4] = (byte)PD_DT3.Minute;
                                        last_write_data[5] = (byte)PD_DT3.Second;

                                        tValue = -11111;
                                        tValueArray = (byte*)&tValue;

                                        for (int j = 1; j <= 4; j++)
                                        {
                                            last_write_data[5 + j] = *tValueArray;
                                            tValueArray++;
                                            // An abort while the marker is encoded closes the file
                                            // and returns before anything is written.
                                            if (AbortFlag)
                                            {
                                                writeStream.Close();
                                                arDBF.Clear();
                                                arDBF.TrimToSize();
                                                return AbortFlag;
                                            }
                                        }
                                        last_write_data[14] = 192;
                                    }
                                    // Data records start at slot 1 + k, so snapshot item i - 1 - k
                                    // lands right after the marker when one is present.
                                    for (int i = 1 + k; i <= Math.Floor(last_write_data.Length / (float)L_pen); i++)
                                    {
                                        PD_DT3 = ((PenData)arDBF[i - 1 - k]).DT;
                                        last_write_data[(i - 1) * L_pen + 0] = (byte)(PD_DT3.Year - 2000);
                                        last_write_data[(i - 1) * L_pen + 1] = (byte)PD_DT3.Month;
                                        last_write_data[(i - 1) * L_pen + 2] = (byte)PD_DT3.Day;
                                        last_write_data[(i - 1) * L_pen + 3] = (byte)PD_DT3.Hour;
                                        last_write_data[(i - 1) * L_pen + 4] = (byte)PD_DT3.Minute;
                                        last_write_data[(i - 1) * L_pen + 5] = (byte)PD_DT3.Second;
                                        if (AbortFlag)
                                        {
                                            break;
                                        }
                                        tValue = (float)((PenData)arDBF[i - 1 - k]).Value;
                                        tValueArray = (byte*)&tValue;

                                        for (int j = 1; j <= 4; j++)
                                        {
                                            last_write_data[(i - 1) * L_pen + 5 + j] = *tValueArray;
                                            tValueArray++;
                                            if (AbortFlag)
                                            {
                                                break;
                                            }
                                        }
                                        last_write_data[(i - 1) * L_pen + 14] = ((PenData)arDBF[i - 1 - k]).Error;
                                    }

                                    writeStream.Write(last_write_data, 0, last_write_data.Length);
                                }

                                writeStream.Flush();
                                writeStream.Close();

                                // dtLast is decoded from the last slot written, so it holds
                                // exactly the whole-second date stored in the file.
                                if (last_write_data.Length > 0)
                                {
                                    myPen.dtLast = new DateTime(2000 + last_write_data[last_write_data.Length - L_pen],
                                                                      last_write_data[last_write_data.Length - L_pen + 1],
                                                                      last_write_data[last_write_data.Length - L_pen + 2],
                                                                      last_write_data[last_write_data.Length - L_pen + 3],
                                                                      last_write_data[last_write_data.Length - L_pen + 4],
                                                                      last_write_data[last_write_data.Length - L_pen + 5]);
                                }
                            }
                        }

                        if ((Flag) && (!Flag2))
                        {
                            Flag = Flag2;
                        }
                    }

                    // The snapshot is cleared on every path that reaches here, whether or not each
                    // stage succeeded.
                    arDBF.Clear();
                    arDBF.TrimToSize();

                    return Flag;
                }
                catch (Exception e)
                {
                    // On an exception the snapshot is dropped and both streams are closed. The
                    // records taken from myPen.arDBF are not put back.
                    LastErrorMsg = "AddBlockF() - " + e.Message;

                    if (arDBF != null)
                    {
                        arDBF.Clear();
                        arDBF.TrimToSize();
                    }
                    if (readStream != null)
                    {
                        readStream.Close();
                    }
                    if (writeStream != null)
                    {
                        writeStream.Close();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Добавляет в базу данных базу данных (myPen.arDB) от показывающего устройства (PenClass).
        /// </summary>
        /// <param name="myPen">Класс "Показывающее устройство"</param>
        public bool AddBlock(PenClass myPen)
        {
            // Returns the abort flag's value, true, before taking the lock. The pending list stays
            // on myPen for a later call.
            if (AbortFlag)
            {
                return AbortFlag;
            }
            
            lock (this)
            {
                // Nothing pending means nothing to write, and the call reports success.
                if (myPen.arDB.Count == 0)
                {
                    return true;
                }

                FileStream writeStream = null;

                ArrayList arDB = new ArrayList();
                try
                {
                    // The copy and the clear form one step under SyncRoot for any code that also
                    // locks it, so records added afterwards wait for the next call.
                    lock (myPen.arDB.SyncRoot)
                    {
                        foreach (PenData PD in myPen.arDB)
                        {
                            arDB.Add(PD);
                        }
                        myPen.arDB.Clear();
                        myPen.arDB.TrimToSize();
                    }

                    // An abort after the snapshot discards the records that were just taken from
                    // myPen.arDB.
                    if (AbortFlag)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    string fileReadName = DiscName + "\\DB\\" + Name + "\\" + myPen.DBName + fileextPen;

                    // When the day's .pen file does not exist yet, the pen is first registered in
                    // pen.txt through Update. The old and new names are equal, so no files are
                    // renamed, and Update's result is not checked.
                    if (!File.Exists(fileReadName))
                    {
                        Update(myPen, myPen.DBName);
                    }

                    writeStream = new FileStream(fileReadName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    if (writeStream == null)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        LastErrorMsg = "AddBlock()-Ошибка при открытии файла. writeStream == null ";
                        return false;
                    }

                    long L1 = writeStream.Length;

                    // When dtLast is unknown, the newest stored date is read from the last record
                    // of the existing file. A failed read returns false, and the message produced
                    // by GetDT gets this method's name as a prefix.
                    if ((myPen.dtLast == DateTime.MinValue) && (writeStream.Length >= L_pen))
                    {
                        DateTime PD_wlast;
                        if (!GetDT(writeStream, L1 - L_pen, out PD_wlast))
                        {
                            writeStream.Close(); 
                            if (arDB != null)
                            {
                                arDB.Clear();
                                arDB.TrimToSize();
                            }
                            LastErrorMsg = "AddBlock()->" + LastErrorMsg;
                            return false;
                        }
                        myPen.dtLast = PD_wlast;
                    }

                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }
                    
                    // New records are always appended after the existing ones.
                    writeStream.Seek(0, SeekOrigin.End);

                    // Same marker rule as AddBlockF: if the file's newest date is later than the
                    // first new record, one record with that record's date, value -11111 and error
                    // byte 192 is written first.
                    byte k = Convert.ToByte(myPen.dtLast > ((PenData)arDB[0]).DT);

                    // Example: 5 records with no marker need 75 bytes; with a marker they need 90.
                    byte[] last_write_data = new byte[L_pen * (arDB.Count + k)];

                    unsafe
                    {
                        DateTime PD_DT = new DateTime();
                        float tValue = 0;
                        byte* tValueArray = (byte*)&tValue;

                        if (myPen.dtLast > ((PenData)arDB[0]).DT)
                        {
                            PD_DT = ((PenData)arDB[0]).DT;

                            last_write_data[0] = (byte)(PD_DT.Year - 2000);
                            last_write_data[1] = (byte)PD_DT.Month;
                            last_write_data[2] = (byte)PD_DT.Day;
                            last_write_data[3] = (byte)PD_DT.Hour;
                            last_write_data[4] = (byte)PD_DT.Minute;
                            last_write_data[5] = (byte)PD_DT.Second;

                            tValue = -11111;
                            tValueArray = (byte*)&tValue;

                            for (int j = 1; j <= 4; j++)
                            {
                                last_write_data[5 + j] = *tValueArray;
                                tValueArray++;
                            }
                            last_write_data[14] = 192;
                        }                       

                        // Snapshot item i - 1 goes to slot i - 1 + k, after the marker when there
                        // is one.
                        for (int i = 1; i <= arDB.Count; i++)
                        {
                            // An abort at any record closes the file before anything is written,
                            // so a batch is either written whole or not at all.
                            if (AbortFlag)
                            {
                                writeStream.Close();
                                arDB.Clear();
                                arDB.TrimToSize();
                                return AbortFlag;
                            }

                            PD_DT = ((PenData)arDB[i - 1]).DT;
                            last_write_data[(i - 1 + k) * L_pen + 0] = (byte)(PD_DT.Year - 2000);
                            last_write_data[(i - 1 + k) * L_pen + 1] = (byte)PD_DT.Month;
                            last_write_data[(i - 1 + k) * L_pen + 2] = (byte)PD_DT.Day;
                            last_write_data[(i - 1 + k) * L_pen + 3] = (byte)PD_DT.Hour;
                            last_write_data[(i - 1 + k) * L_pen + 4] = (byte)PD_DT.Minute;
                            last_write_data[(i - 1 + k) * L_pen + 5] = (byte)PD_DT.Second;

                            tValue = (float)((PenData)arDB[i - 1]).Value;
                            tValueArray = (byte*)&tValue;

                            for (int j=1; j<=4; j++)
                            {
                                last_write_data[(i - 1 + k) * L_pen + 5 + j] = *tValueArray;
                                tValueArray++;
                            }

                            last_write_data[(i - 1 + k) * L_pen + 14] = ((PenData)arDB[i - 1]).Error;
                        }
                        // The whole batch goes out in one Write call after encoding finishes.
                        writeStream.Write(last_write_data, 0, last_write_data.Length);
                    }

                    writeStream.Flush();
                    writeStream.Close();

                    // dtLast becomes the date of the last item in list order. The next call
                    // compares its first record with this date.
                    myPen.dtLast = ((PenData)arDB[arDB.Count - 1]).DT;

                    arDB.Clear();
                    arDB.TrimToSize();

                    return true;
                }
                catch (Exception e)
                {
                    // On failure the stream is closed and the snapshot dropped; the taken records
                    // are not returned to myPen.arDB.
                    if (writeStream != null)
                    {
                        writeStream.Close();
                    }

                    if (arDB != null)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                    }

                    LastErrorMsg = "AddBlock() exception - " + e.Message;

                    return false;
                }
            }
        }
     
        /// <summary>
        /// Добавляет в файл установки (.ust) базу данных (mySet.arDB) от уставки (UstClass).
        /// </summary>
        /// <param name="mySet">Класс "Разряд"</param>
        public bool AddBlock(PenClass.UstClass mySet)
        {
            // Returns true on abort without touching the pending list.
            if (AbortFlag)
            {
                return AbortFlag;
            }

            lock (this)
            {
                if (mySet.arDB.Count == 0)
                {
                    return true;
                }

                FileStream writeStream = null;

                ArrayList arDB = new ArrayList();
                try
                {
                    // Takes the pending list under its SyncRoot and clears it, as the pen
                    // overloads do.
                    lock (mySet.arDB.SyncRoot)
                    {
                        foreach (SetData SD in mySet.arDB)
                        {
                            arDB.Add(SD);
                        }
                        mySet.arDB.Clear();
                        mySet.arDB.TrimToSize();
                    }

                    if (AbortFlag)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    // The .ust file lives in the parent pen's subfolder inside the current day
                    // folder.
                    string DirName = DiscName + "\\DB\\" + Name + "\\" + mySet.ParentPen.DBName;
                    string fileReadName = DirName + "\\" + mySet.DBName + fileextUst;

                    //удалить лишние однотипные записи
                    for (int i = 1; i < arDB.Count; )
                    {
                        // i only moves forward when an element is kept, so each run of equal
                        // states shrinks to its first element in list order. Example: [true, true,
                        // false, false, true] becomes [true, false, true].
                        if (((SetData)arDB[i - 1]).State == ((SetData)arDB[i]).State)
                        {
                            arDB.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                    //удалить первую отключенную запись если БД новая
                    if ((arDB.Count == 1) && (((SetData)arDB[0]).State == false) && (!File.Exists(fileReadName)))
                    {
                        // A lone off state for a file that does not exist yet writes nothing and
                        // creates no file.
                        arDB.Clear();
                        arDB.TrimToSize();
                        return true;
                    }

                    // Creates the pen subfolder on the first write of the day.
                    if (!Directory.Exists(DirName))
                    {
                        Directory.CreateDirectory(DirName);
                    }
                    if (!File.Exists(fileReadName))
                    {
                        // A new .ust file is first registered in ust.txt through Update, which
                        // writes the object's current parameters. Its result is not checked.
                        Update(mySet, mySet.DBName);
                    }

                    writeStream = new FileStream(fileReadName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    if (writeStream == null)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return false;
                    }

                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    //удалить первую запись если БД не новая и первая запись равна последней записи в существующей бд
                    if (arDB.Count > 0)
                    {
                        // If the file already holds at least one record, its final byte is the
                        // last stored state. When that state equals the first new one, the
                        // duplicate is dropped, so stored states keep alternating across calls.
                        if (writeStream.Length >= L_set)
                        {
                            byte[] bufReadSet = new byte[1];

                            // Seek(-1, End) lands on byte 6 of the last record, which is its state
                            // byte.
                            writeStream.Seek(-1, SeekOrigin.End);

                            if (AbortFlag)
                            {
                                writeStream.Close();
                                arDB.Clear();
                                arDB.TrimToSize();
                                return AbortFlag;
                            }

                            writeStream.Read(bufReadSet, 0, bufReadSet.Length);
                            // Any nonzero stored byte reads as true.
                            if (Convert.ToBoolean(bufReadSet[0]) == ((SetData)arDB[0]).State)
                            {
                                arDB.RemoveAt(0);
                            }
                        }
                        else
                        {
                            // For an empty file, or one shorter than a record, leading off states
                            // are dropped, so the stored history starts with an on state.
                            while ((arDB.Count > 0) && (((SetData)arDB[0]).State == false))
                            {
                                arDB.RemoveAt(0);
                            }
                        }
                    }
                    // When every record has been dropped, nothing is written. The file created by
                    // OpenOrCreate above may still remain, possibly empty.
                    if (arDB.Count == 0)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return true;
                    }
                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    // New records are always appended at the end.
                    writeStream.Seek(0, SeekOrigin.End);

                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    // Seven bytes per state change. Example: 3 changes need 21 bytes.
                    byte[] last_write_data = new byte[L_set * arDB.Count];

                    for (int i = 0; i < arDB.Count; i++)
                    {
                        if (AbortFlag)
                        {
                            writeStream.Close();
                            arDB.Clear();
                            arDB.TrimToSize();
                            return AbortFlag;
                        }

                        DateTime SD_DT = ((SetData)arDB[i]).DT;
                        last_write_data[i * L_set + 0] = (byte)(SD_DT.Year - 2000);
                        last_write_data[i * L_set + 1] = (byte)SD_DT.Month;
                        last_write_data[i * L_set + 2] = (byte)SD_DT.Day;
                        last_write_data[i * L_set + 3] = (byte)SD_DT.Hour;
                        last_write_data[i * L_set + 4] = (byte)SD_DT.Minute;
                        last_write_data[i * L_set + 5] = (byte)SD_DT.Second;
                        // The state is stored as 1 for true and 0 for false.
                        last_write_data[i * L_set + 6] = Convert.ToByte(((SetData)arDB[i]).State);
                    }
                    writeStream.Write(last_write_data, 0, last_write_data.Length);

                    writeStream.Flush();
                    writeStream.Close();

                    arDB.Clear();
                    arDB.TrimToSize();

                    return true;
                }
                catch (Exception e)
                {
                    // On failure the stream is closed and the snapshot is dropped.
                    LastErrorMsg = "AddBlock()Уст. - " + e.Message;

                    if (writeStream != null)
                    {
                        writeStream.Close();
                    }

                    if (arDB != null)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Добавляет в файл установки (.trd) базу данных (mySet.arDB) от установки (TrendClass).
        /// </summary>
        /// <param name="mySet">Установка "Тренд"</param>
        public bool AddBlock(PenClass.TrendClass mySet)
        {
            // Same flow as the UstClass overload, but for .trd files and with trend.txt as the
            // registry.
            if (AbortFlag)
            {
                return AbortFlag;
            }

            lock (this)
            {
                if (mySet.arDB.Count == 0)
                {
                    return true;
                }

                FileStream writeStream = null;

                ArrayList arDB = new ArrayList();
                try
                {
                    // Takes the pending trend changes and clears the shared list under its
                    // SyncRoot.
                    lock (mySet.arDB.SyncRoot)
                    {
                        foreach (SetData SD in mySet.arDB)
                        {
                            arDB.Add(SD);
                        }
                        mySet.arDB.Clear();
                        mySet.arDB.TrimToSize();
                    }

                    if (AbortFlag)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    string DirName = DiscName + "\\DB\\" + Name + "\\" + mySet.ParentPen.DBName;
                    // Trend files also sit in the parent pen's subfolder of the current day.
                    string fileReadName = DirName + "\\" + mySet.DBName + fileextTrend;

                    //удалить лишние однотипные записи
                    for (int i = 1; i < arDB.Count; )
                    {
                        // Keeps only the first element of each run of equal states, the same as
                        // for .ust files.
                        if (((SetData)arDB[i - 1]).State == ((SetData)arDB[i]).State)
                        {
                            arDB.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                    //удалить первую отключенную запись если БД новая
                    if ((arDB.Count == 1) && (((SetData)arDB[0]).State == false) && (!File.Exists(fileReadName)))
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return true;
                    }

                    if (!Directory.Exists(DirName))
                    {
                        Directory.CreateDirectory(DirName);
                    }
                    if (!File.Exists(fileReadName))
                    {
                        // A new .trd file is first registered in trend.txt with the object's
                        // current parameters.
                        Update(mySet, mySet.DBName);
                    }

                    writeStream = new FileStream(fileReadName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    if (writeStream == null)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return false;
                    }

                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    //удалить первую запись если БД не новая и первая запись равна последней записи в существующей бд
                    if (arDB.Count > 0)
                    {
                        // Drops the first new state when it repeats the last stored one, which is
                        // the final byte of the file.
                        if (writeStream.Length >= L_set)
                        {
                            byte[] bufReadSet = new byte[1];

                            writeStream.Seek(-1, SeekOrigin.End);

                            writeStream.Read(bufReadSet, 0, bufReadSet.Length);
                            if (Convert.ToBoolean(bufReadSet[0]) == ((SetData)arDB[0]).State)
                            {
                                arDB.RemoveAt(0);
                            }
                        }
                        else
                        {
                            // A file with no complete record starts its history with the first on
                            // state.
                            while ((arDB.Count > 0) && (((SetData)arDB[0]).State == false))
                            {
                                arDB.RemoveAt(0);
                            }
                        }
                    }
                    if (arDB.Count == 0)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return true;
                    }
                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    writeStream.Seek(0, SeekOrigin.End);

                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    // Each change is encoded in the shared 7-byte layout: six date bytes and a
                    // state byte.
                    byte[] last_write_data = new byte[L_set * arDB.Count];

                    for (int i = 0; i < arDB.Count; i++)
                    {
                        if (AbortFlag)
                        {
                            writeStream.Close();
                            arDB.Clear();
                            arDB.TrimToSize();
                            return AbortFlag;
                        }

                        DateTime SD_DT = ((SetData)arDB[i]).DT;
                        last_write_data[i * L_set + 0] = (byte)(SD_DT.Year - 2000);
                        last_write_data[i * L_set + 1] = (byte)SD_DT.Month;
                        last_write_data[i * L_set + 2] = (byte)SD_DT.Day;
                        last_write_data[i * L_set + 3] = (byte)SD_DT.Hour;
                        last_write_data[i * L_set + 4] = (byte)SD_DT.Minute;
                        last_write_data[i * L_set + 5] = (byte)SD_DT.Second;
                        last_write_data[i * L_set + 6] = Convert.ToByte(((SetData)arDB[i]).State);
                    }
                    writeStream.Write(last_write_data, 0, last_write_data.Length);

                    writeStream.Flush();
                    writeStream.Close();

                    arDB.Clear();
                    arDB.TrimToSize();

                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "AddBlock()Тренд. - " + e.Message;

                    if (writeStream != null)
                    {
                        writeStream.Close();
                    }

                    if (arDB != null)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Добавляет в файл установки (.evt) базу данных (mySet.arDB) от установки (EventClass).
        /// </summary>
        /// <param name="mySet">Установка "Событие"</param>
        public bool AddBlock(EventClass mySet)
        {
            // Same flow for EventClass. There is no registry file and no subfolder: the .evt file
            // sits directly in the day folder.
            if (AbortFlag)
            {
                return AbortFlag;
            }

            lock (this)
            {
                if (mySet.arDB.Count == 0)
                {
                    return true;
                }

                FileStream writeStream = null;

                ArrayList arDB = new ArrayList();
                try
                {
                    // Takes and clears the pending events under the list's SyncRoot.
                    lock (mySet.arDB.SyncRoot)
                    {
                        foreach (SetData SD in mySet.arDB)
                        {
                            arDB.Add(SD);
                        }
                        mySet.arDB.Clear();
                        mySet.arDB.TrimToSize();
                    }

                    if (AbortFlag)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    // Built from the current day's Name, so events written after a day change go
                    // into the new day's folder.
                    string fileReadName = DiscName + "\\DB\\" + Name + "\\" + mySet.DBName + fileextEvent;

                    //удалить лишние однотипные записи
                    for (int i = 1; i < arDB.Count; )
                    {
                        // Collapses repeated states to their first occurrence.
                        if (((SetData)arDB[i - 1]).State == ((SetData)arDB[i]).State)
                        {
                            arDB.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                    //удалить первую отключенную запись если БД новая
                    if ((arDB.Count == 1) && (((SetData)arDB[0]).State == false) && (!File.Exists(fileReadName)))
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return true;
                    }

                    // OpenOrCreate relies on the day folder already existing, which Initiate or
                    // CheckForDayDivide ensure.
                    writeStream = new FileStream(fileReadName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    if (writeStream == null)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return false;
                    }

                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    //удалить первую запись если БД не новая и первая запись равна последней записи в существующей бд
                    if (arDB.Count > 0)
                    {
                        // Drops the first new state when it equals the last stored state byte.
                        if (writeStream.Length >= L_set)
                        {
                            byte[] bufReadSet = new byte[1];

                            writeStream.Seek(-1, SeekOrigin.End);

                            writeStream.Read(bufReadSet, 0, bufReadSet.Length);
                            if (Convert.ToBoolean(bufReadSet[0]) == ((SetData)arDB[0]).State)
                            {
                                arDB.RemoveAt(0);
                            }
                        }
                        else
                        {
                            // A file with no complete record starts with the first on state.
                            while ((arDB.Count > 0) && (((SetData)arDB[0]).State == false))
                            {
                                arDB.RemoveAt(0);
                            }
                        }
                    }
                    if (arDB.Count == 0)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return true;
                    }

                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    writeStream.Seek(0, SeekOrigin.End);

                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    // Each record gets six date bytes and one state byte.
                    byte[] last_write_data = new byte[L_set * arDB.Count];

                    for (int i = 0; i < arDB.Count; i++)
                    {
                        if (AbortFlag)
                        {
                            writeStream.Close();
                            arDB.Clear();
                            arDB.TrimToSize();
                            return AbortFlag;
                        }

                        DateTime SD_DT = ((SetData)arDB[i]).DT;
                        last_write_data[i * L_set + 0] = (byte)(SD_DT.Year - 2000);
                        last_write_data[i * L_set + 1] = (byte)SD_DT.Month;
                        last_write_data[i * L_set + 2] = (byte)SD_DT.Day;
                        last_write_data[i * L_set + 3] = (byte)SD_DT.Hour;
                        last_write_data[i * L_set + 4] = (byte)SD_DT.Minute;
                        last_write_data[i * L_set + 5] = (byte)SD_DT.Second;
                        last_write_data[i * L_set + 6] = Convert.ToByte(((SetData)arDB[i]).State);
                    }
                    writeStream.Write(last_write_data, 0, last_write_data.Length);

                    writeStream.Flush();
                    writeStream.Close();

                    arDB.Clear();
                    arDB.TrimToSize();

                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "AddBlockF()Событие - " + e.Message;

                    if (writeStream != null)
                    {
                        writeStream.Close();
                    }

                    if (arDB != null)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Добавляет в файл установки (.rel) базу данных (mySet.arDB) от уставки (Channal_class).
        /// </summary>
        /// <param name="mySet">Класс "Канал"</param>
        public bool AddBlock(PeriferalsClass.Channal_class mySet)
        {
            // Same flow for Channal_class, writing .rel files directly in the day folder with no
            // registry entry.
            if (AbortFlag)
            {
                return AbortFlag;
            }

            lock (this)
            {
                if (mySet.arDB.Count == 0)
                {
                    return true;
                }

                FileStream writeStream = null;

                ArrayList arDB = new ArrayList();
                try
                {
                    // The pending items are read as ReleData, and they are taken and cleared under
                    // the list's SyncRoot.
                    lock (mySet.arDB.SyncRoot)
                    {
                        foreach (ReleData RD in mySet.arDB)
                        {
                            arDB.Add(RD);
                        }
                        mySet.arDB.Clear();
                        mySet.arDB.TrimToSize();
                    }

                    if (AbortFlag)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    string fileReadName = DiscName + "\\DB\\" + Name + "\\" + mySet.DBName + fileextRele;

                    //удалить лишние однотипные записи
                    for (int i = 1; i < arDB.Count; )
                    {
                        // Consecutive equal ReleData states shrink to their first occurrence.
                        if (((ReleData)arDB[i - 1]).State == ((ReleData)arDB[i]).State)
                        {
                            arDB.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                    //удалить первую отключенную запись если БД новая
                    if ((arDB.Count == 1) && (((ReleData)arDB[0]).State == false) && (!File.Exists(fileReadName)))
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return true;
                    }

                    writeStream = new FileStream(fileReadName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    if (writeStream == null)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                        return false;
                    }

                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    //удалить первую запись если БД не новая и первая запись равна последней записи в существующей бд
                    if (arDB.Count > 0)
                    {
                        // Compares the final stored byte with the first new state and drops it
                        // when they repeat.
                        if (writeStream.Length >= L_set)
                        {
                            byte[] bufReadSet = new byte[1];

                            writeStream.Seek(-1, SeekOrigin.End);

                            if (AbortFlag)
                            {
                                writeStream.Close();
                                arDB.Clear();
                                arDB.TrimToSize();
                                return AbortFlag;
                            }

                            writeStream.Read(bufReadSet, 0, bufReadSet.Length);
                            if (Convert.ToBoolean(bufReadSet[0]) == ((ReleData)arDB[0]).State)
                            {
                                arDB.RemoveAt(0);
                            }
                        }
                        else
                        {
                            // An empty file starts with the first on state.
                            while ((arDB.Count > 0) && (((ReleData)arDB[0]).State == false))
                            {
                                arDB.RemoveAt(0);
                            }
                        }
                    }
                    if (arDB.Count == 0)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return true;
                    }

                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    writeStream.Seek(0, SeekOrigin.End);

                    if (AbortFlag)
                    {
                        writeStream.Close();
                        arDB.Clear();
                        arDB.TrimToSize();
                        return AbortFlag;
                    }

                    // Example: 4 kept changes make a 28-byte append.
                    byte[] last_write_data = new byte[L_set * arDB.Count];

                    for (int i = 0; i < arDB.Count; i++)
                    {
                        if (AbortFlag)
                        {
                            writeStream.Close();
                            arDB.Clear();
                            arDB.TrimToSize();
                            return AbortFlag;
                        }

                        DateTime RD_DT = ((ReleData)arDB[i]).DT;
                        last_write_data[i * L_set + 0] = (byte)(RD_DT.Year - 2000);
                        last_write_data[i * L_set + 1] = (byte)RD_DT.Month;
                        last_write_data[i * L_set + 2] = (byte)RD_DT.Day;
                        last_write_data[i * L_set + 3] = (byte)RD_DT.Hour;
                        last_write_data[i * L_set + 4] = (byte)RD_DT.Minute;
                        last_write_data[i * L_set + 5] = (byte)RD_DT.Second;
                        last_write_data[i * L_set + 6] = Convert.ToByte(((ReleData)arDB[i]).State);
                    }
                    writeStream.Write(last_write_data, 0, last_write_data.Length);

                    writeStream.Flush();
                    writeStream.Close();

                    arDB.Clear();
                    arDB.TrimToSize();

                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "AddBlock()Реле - " + e.Message;

                    if (writeStream != null)
                    {
                        writeStream.Close();
                    }

                    if (arDB != null)
                    {
                        arDB.Clear();
                        arDB.TrimToSize();
                    }
                    return false;
                }
            }
        }

        #endregion ЗАПИСЬ

        #region ПОЗИЦИОНИРОВАНИЕ УКАЗАТЕЛЯ

        /// <summary>
        /// Позиционирует указатель (myPen.iR) на файле базы данных каналов заносит("7DT, 6Err, 32Value").
        /// </summary>
        /// <param name="myPen">Класс "Показывающее устройство"</param>
        /// <param name="DT_index">Дата для позиционирования указателя</param> 
        /// <param name="IndexType">Заносить дату до (-1), после(0), начиная с(1)</param> 
        public bool SetIndex(PenClass myPen, DateTime DT_index, int IndexType)
        {
            // A set BreakFlag returns true without positioning anything, so callers cannot tell it
            // apart from a successful positioning.
            if (BreakFlag)
            {
                return BreakFlag;
            }

            lock (this)
            {
                FileStream readstream = null;

                try
                {
                    // Each subfolder of the configuration folder is one day, named yyMMdd.
                    DirectoryInfo dir = new DirectoryInfo(DiscName + "\\DB\\" + ConfigurationName);
                    DirectoryInfo[] vsD = dir.GetDirectories();

                    // With no day folders, progress resets and positioning fails.
                    if (vsD.Length == 0)
                    {
                        CopyValue = 0;
                        return false;
                    }

                    ArrayList FD = new ArrayList();

                    foreach (DirectoryInfo t in vsD)
                    {
                        FD.Add(t);
                    }

                    //сортировка архивов по возрастанию
                    ArrayList FD_Sort = new ArrayList();

                    // Selection sort by the numeric value of the folder names, in ascending order.
                    // A name that is not a number throws, which ends the call with false.
                    while (FD.Count > 0)
                    {
                        DirectoryInfo min = (FD[0] as DirectoryInfo);
                        foreach (DirectoryInfo t in FD)
                        {
                            if (Convert.ToInt32(t.Name) < Convert.ToInt32(min.Name))
                            {
                                min = t;
                            }
                        }

                        FD_Sort.Add(min);

                        FD.Remove(min);
                    }

                    // Integer forms of the sorted names, in the same order as FD_Sort.
                    int[] FD_Dirs = new int[FD_Sort.Count];
                    for (int i = 0; i < FD_Sort.Count; i++)
                    {
                        FD_Dirs[i] = Convert.ToInt32((FD_Sort[i] as DirectoryInfo).Name);
                    }

                    int firstDirInd = 0;
                    // The target day in the same yyMMdd integer form, so comparing it with the
                    // folder numbers orders days within one century.
                    int tDT_index = Convert.ToInt32(DT_index.ToString("yyMMdd"));

                    // Picks the first day not earlier than the target. If every day is earlier,
                    // IndexType -1 falls back to the last day and the other types fail.
                    for (int i = 0; i < FD_Sort.Count; i++)
                    {
                        if (FD_Dirs[i] >= tDT_index)
                        {
                            firstDirInd = i;
                            break;
                        }
                        else
                        {
                            if (i == FD_Sort.Count - 1)
                            {
                                if (IndexType == -1)
                                {
                                    firstDirInd = i;
                                    break;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }

                    // If even the oldest day is later than the target, the target precedes all
                    // data, and the call fails.
                    if (FD_Dirs[0] > tDT_index)
                    {
                        return false;
                    }

                    for (int o = firstDirInd; o < FD_Dirs.Length; o++)
                    {
                        if (BreakFlag)
                        {
                            if (readstream != null)
                            {
                                readstream.Close();
                            }

                            return BreakFlag;
                        }

                        // The day number is stored on each step. After a successful search it
                        // names the folder that the offset in myPen.iR belongs to, which GetBlock
                        // then reads.
                        myPen.DirIntS = FD_Dirs[o];

                        if (readstream != null)
                        {
                            readstream.Close();
                        }

                        string fileReadName = (FD_Sort[o] as DirectoryInfo).FullName + "\\" + myPen.DBName + fileextPen;
                        // A day without this channel's file is passed over.
                        if (!File.Exists(fileReadName)) continue;
                        readstream = new FileStream(fileReadName, FileMode.Open, FileAccess.Read);

                        // GetIndex writes the found offset straight into myPen.iR.
                        if (!GetIndex(readstream, L_pen, DT_index, IndexType, out myPen.iR))
                        {
                            // A target earlier than this day's first record sets the offset to the
                            // file start and ends the search with false.
                            if (myPen.iR == -1)
                            {
                                myPen.iR = 0;
                                break;
                            }
                            else
                            {
                                // Other failures move on to the next day: a target after the last
                                // record, or an empty or misaligned file.
                                continue;
                            }
                        }

                        if (readstream != null)
                        {
                            readstream.Close();
                        }

                        // Found: the stream is closed and myPen.iR and myPen.DirIntS now describe
                        // the position.
                        return true;
                    }

                    if (readstream != null)
                    {
                        readstream.Close();
                    }

                    return false;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "SetIndex() - " + e.Message;
                    if (readstream != null)
                    {
                        readstream.Close();
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Позиционирует указатель (mySet.iR) на файле базы данных установок заносит("6DT, 1Period").
        /// </summary>
        /// <param name="mySet">Класс "Разряд"</param>
        /// <param name="DT_index">Дата для позиционирования указателя</param> 
        /// <param name="IndexType">Заносить дату до (-1), после(0), начиная с(1)</param> 
        public bool SetIndex(PenClass.UstClass mySet, DateTime DT_index, int IndexType)
        {
            // Same day selection as the pen overload, for .ust files inside each day's pen
            // subfolder.
            if (BreakFlag)
            {
                return BreakFlag;
            }

            lock (this)
            {
                FileStream readstream = null;

                try
                {
                    DirectoryInfo dir = new DirectoryInfo(DiscName + "\\DB\\" + ConfigurationName);
                    DirectoryInfo[] vsD = dir.GetDirectories();

                    if (vsD.Length == 0)
                    {
                        CopyValue = 0;
                        return false;
                    }

                    ArrayList FD = new ArrayList();

                    foreach (DirectoryInfo t in vsD)
                    {
                        FD.Add(t);
                    }

                    //сортировка архивов по возрастанию
                    ArrayList FD_Sort = new ArrayList();

                    // Orders the day folders by their numeric names.
                    while (FD.Count > 0)
                    {
                        DirectoryInfo min = (FD[0] as DirectoryInfo);
                        foreach (DirectoryInfo t in FD)
                        {
                            if (Convert.ToInt32(t.Name) < Convert.ToInt32(min.Name))
                            {
                                min = t;
                            }
                        }

                        FD_Sort.Add(min);

                        FD.Remove(min);
                    }

                    int[] FD_Dirs = new int[FD_Sort.Count];
                    for (int i = 0; i < FD_Sort.Count; i++)
                    {
                        FD_Dirs[i] = Convert.ToInt32((FD_Sort[i] as DirectoryInfo).Name);
                    }

                    int firstDirInd = 0;
                    int tDT_index = Convert.ToInt32(DT_index.ToString("yyMMdd"));

                    for (int i = 0; i < FD_Sort.Count; i++)
                    {
                        if (FD_Dirs[i] >= tDT_index)
                        {
                            firstDirInd = i;
                            break;
                        }
                        else
                        {
                            if (i == FD_Sort.Count - 1)
                            {
                                // Unlike the pen overload, there is no fallback to the last day
                                // here: a target after every day simply fails.
                                return false;
                            }
                        }
                    }

                    if (FD_Dirs[0] > tDT_index)
                    {
                        return false;
                    }

                    for (int o = firstDirInd; o < FD_Dirs.Length; o++)
                    {
                        if (BreakFlag)
                        {
                            return BreakFlag;
                        }

                        mySet.DirIntS = FD_Dirs[o];

                        if (readstream != null)
                        {
                            readstream.Close();
                        }

                        // The file sits under the parent pen's subfolder, so a day whose pen
                        // folder or file is missing is skipped.
                        string fileReadName = (FD_Sort[o] as DirectoryInfo).FullName + "\\" + mySet.ParentPen.DBName + "\\" + mySet.DBName + fileextUst;
                        if (!File.Exists(fileReadName)) continue;
                        readstream = new FileStream(fileReadName, FileMode.Open, FileAccess.Read);

                        // Searches for the date in 7-byte records.
                        if (!GetIndex(readstream, L_set, DT_index, IndexType, out mySet.iR))
                        {
                            if (mySet.iR == -1)
                            {
                                mySet.iR = 0;
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        if (readstream != null)
                        {
                            readstream.Close();
                        }

                        return true;
                    }

                    if (readstream != null)
                    {
                        readstream.Close();
                    }

                    return false;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "SetIndex()ust - " + e.Message;
                    if (readstream != null)
                    {
                        readstream.Close();
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Позиционирует указатель (mySet.iR) на файле базы данных установок заносит("6DT, 1Period").
        /// </summary>
        /// <param name="mySet">Класс "Разряд"</param>
        /// <param name="DT_index">Дата для позиционирования указателя</param> 
        /// <param name="IndexType">Заносить дату до (-1), после(0), начиная с(1)</param> 
        public bool SetIndex(PenClass.TrendClass mySet, DateTime DT_index, int IndexType)
        {
            // Same positioning for .trd files.
            if (BreakFlag)
            {
                return BreakFlag;
            }

            lock (this)
            {
                FileStream readstream = null;

                try
                {
                    DirectoryInfo dir = new DirectoryInfo(DiscName + "\\DB\\" + ConfigurationName);
                    DirectoryInfo[] vsD = dir.GetDirectories();

                    if (vsD.Length == 0)
                    {
                        CopyValue = 0;
                        return false;
                    }

                    ArrayList FD = new ArrayList();

                    foreach (DirectoryInfo t in vsD)
                    {
                        FD.Add(t);
                    }

                    //сортировка архивов по возрастанию
                    ArrayList FD_Sort = new ArrayList();

                    while (FD.Count > 0)
                    {
                        DirectoryInfo min = (FD[0] as DirectoryInfo);
                        foreach (DirectoryInfo t in FD)
                        {
                            if (Convert.ToInt32(t.Name) < Convert.ToInt32(min.Name))
                            {
                                min = t;
                            }
                        }

                        FD_Sort.Add(min);

                        FD.Remove(min);
                    }

                    int[] FD_Dirs = new int[FD_Sort.Count];
                    for (int i = 0; i < FD_Sort.Count; i++)
                    {
                        FD_Dirs[i] = Convert.ToInt32((FD_Sort[i] as DirectoryInfo).Name);
                    }

                    int firstDirInd = 0;
                    int tDT_index = Convert.ToInt32(DT_index.ToString("yyMMdd"));

                    for (int i = 0; i < FD_Sort.Count; i++)
                    {
                        if (FD_Dirs[i] >= tDT_index)
                        {
                            firstDirInd = i;
                            break;
                        }
                        else
                        {
                            if (i == FD_Sort.Count - 1)
                            {
                                return false;
                            }
                        }
                    }

                    if (FD_Dirs[0] > tDT_index)
                    {
                        return false;
                    }

                    for (int o = firstDirInd; o < FD_Dirs.Length; o++)
                    {
                        if (BreakFlag)
                        {
                            return BreakFlag;
                        }

                        mySet.DirIntS = FD_Dirs[o];

                        if (readstream != null)
                        {
                            readstream.Close();
                        }

                        // Path of the trend file inside the parent pen's subfolder of that day.
                        string fileReadName = (FD_Sort[o] as DirectoryInfo).FullName + "\\" + mySet.ParentPen.DBName + "\\" + mySet.DBName + fileextTrend;
                        if (!File.Exists(fileReadName)) continue;
                        readstream = new FileStream(fileReadName, FileMode.Open, FileAccess.Read);

                        // A target earlier than the first record stops the search with offset 0;
                        // other misses try the next day.
                        if (!GetIndex(readstream, L_set, DT_index, IndexType, out mySet.iR))
                        {
                            if (mySet.iR == -1)
                            {
                                mySet.iR = 0;
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        if (readstream != null)
                        {
                            readstream.Close();
                        }

                        return true;
                    }

                    if (readstream != null)
                    {
                        readstream.Close();
                    }

                    return false;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "SetIndex()trd - " + e.Message;
                    if (readstream != null)
                    {
                        readstream.Close();
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Позиционирует указатель (mySet.iR) на файле базы данных установок заносит("6DT, 1Period").
        /// </summary>
        /// <param name="mySet">Класс "Разряд"</param>
        /// <param name="DT_index">Дата для позиционирования указателя</param> 
        /// <param name="IndexType">Заносить дату до (-1), после(0), начиная с(1)</param> 
        public bool SetIndex(EventClass mySet, DateTime DT_index, int IndexType)
        {
            // Same positioning for .evt files, which sit directly in each day folder.
            if (BreakFlag)
            {
                return BreakFlag;
            }

            lock (this)
            {
                FileStream readstream = null;

                try
                {
                    DirectoryInfo dir = new DirectoryInfo(DiscName + "\\DB\\" + ConfigurationName);
                    DirectoryInfo[] vsD = dir.GetDirectories();

                    if (vsD.Length == 0)
                    {
                        CopyValue = 0;
                        return false;
                    }

                    ArrayList FD = new ArrayList();

                    foreach (DirectoryInfo t in vsD)
                    {
                        FD.Add(t);
                    }

                    //сортировка архивов по возрастанию
                    ArrayList FD_Sort = new ArrayList();

                    while (FD.Count > 0)
                    {
                        DirectoryInfo min = (FD[0] as DirectoryInfo);
                        foreach (DirectoryInfo t in FD)
                        {
                            if (Convert.ToInt32(t.Name) < Convert.ToInt32(min.Name))
                            {
                                min = t;
                            }
                        }

                        FD_Sort.Add(min);

                        FD.Remove(min);
                    }

                    int[] FD_Dirs = new int[FD_Sort.Count];
                    for (int i = 0; i < FD_Sort.Count; i++)
                    {
                        FD_Dirs[i] = Convert.ToInt32((FD_Sort[i] as DirectoryInfo).Name);
                    }

                    int firstDirInd = 0;
                    int tDT_index = Convert.ToInt32(DT_index.ToString("yyMMdd"));

                    for (int i = 0; i < FD_Sort.Count; i++)
                    {
                        if (FD_Dirs[i] >= tDT_index)
                        {
                            firstDirInd = i;
                            break;
                        }
                        else
                        {
                            if (i == FD_Sort.Count - 1)
                            {
                                return false;
                            }
                        }
                    }

                    if (FD_Dirs[0] > tDT_index)
                    {
                        return false;
                    }

                    for (int o = firstDirInd; o < FD_Dirs.Length; o++)
                    {
                        if (BreakFlag)
                        {
                            return BreakFlag;
                        }

                        mySet.DirIntS = FD_Dirs[o];

                        if (readstream != null)
                        {
                            readstream.Close();
                        }

                        // The event file name is built from mySet.DBName without a pen subfolder.
                        string fileReadName = (FD_Sort[o] as DirectoryInfo).FullName + "\\" + mySet.DBName + fileextEvent;
                        if (!File.Exists(fileReadName)) continue;
                        readstream = new FileStream(fileReadName, FileMode.Open, FileAccess.Read);

                        if (!GetIndex(readstream, L_set, DT_index, IndexType, out mySet.iR))
                        {
                            if (mySet.iR == -1)
                            {
                                mySet.iR = 0;
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        if (readstream != null)
                        {
                            readstream.Close();
                        }

                        return true;
                    }

                    if (readstream != null)
                    {
                        readstream.Close();
                    }

                    return false;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "SetIndex()evt - " + e.Message;
                    if (readstream != null)
                    {
                        readstream.Close();
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Позиционирует указатель (mySet.iR) на файле базы данных каналов событий заносит("6DT, 1State").
        /// </summary>
        /// <param name="mySet">Класс "Разряд"</param>
        /// <param name="DT_index">Дата для позиционирования указателя</param> 
        /// <param name="IndexType">Заносить дату до (-1), после(0), начиная с(1)</param> 
        public bool SetIndex(PeriferalsClass.Channal_class mySet, DateTime DT_index, int IndexType)
        {
            // Same positioning for .rel files of Channal_class objects.
            if (BreakFlag)
            {
                return BreakFlag;
            }

            lock (this)
            {
                FileStream readstream = null;

                try
                {
                    DirectoryInfo dir = new DirectoryInfo(DiscName + "\\DB\\" + ConfigurationName);
                    DirectoryInfo[] vsD = dir.GetDirectories();

                    if (vsD.Length == 0)
                    {
                        CopyValue = 0;
                        return false;
                    }

                    ArrayList FD = new ArrayList();

                    foreach (DirectoryInfo t in vsD)
                    {
                        FD.Add(t);
                    }

                    //сортировка архивов по возрастанию
                    ArrayList FD_Sort = new ArrayList();

                    while (FD.Count > 0)
                    {
                        DirectoryInfo min = (FD[0] as DirectoryInfo);
                        foreach (DirectoryInfo t in FD)
                        {
                            if (Convert.ToInt32(t.Name) < Convert.ToInt32(min.Name))
                            {
                                min = t;
                            }
                        }

                        FD_Sort.Add(min);

                        FD.Remove(min);
                    }

                    int[] FD_Dirs = new int[FD_Sort.Count];
                    for (int i = 0; i < FD_Sort.Count; i++)
                    {
                        FD_Dirs[i] = Convert.ToInt32((FD_Sort[i] as DirectoryInfo).Name);
                    }

                    int firstDirInd = 0;
                    int tDT_index = Convert.ToInt32(DT_index.ToString("yyMMdd"));

                    for (int i = 0; i < FD_Sort.Count; i++)
                    {
                        if (FD_Dirs[i] >= tDT_index)
                        {
                            firstDirInd = i;
                            break;
                        }
                        else
                        {
                            if (i == FD_Sort.Count - 1)
                            {
                                return false;
                            }
                        }
                    }

                    if (FD_Dirs[0] > tDT_index)
                    {
                        return false;
                    }

                    for (int o = firstDirInd; o < FD_Dirs.Length; o++)
                    {
                        if (BreakFlag)
                        {
                            return BreakFlag;
                        }

                        mySet.DirIntS = FD_Dirs[o];

                        if (readstream != null)
                        {
                            readstream.Close();
                        }

                        // Relay-channel files are looked up directly in each day folder.
                        string fileReadName = (FD_Sort[o] as DirectoryInfo).FullName + "\\" + mySet.DBName + fileextRele;
                        if (!File.Exists(fileReadName)) continue;
                        readstream = new FileStream(fileReadName, FileMode.Open, FileAccess.Read);

                        if (!GetIndex(readstream, L_set, DT_index, IndexType, out mySet.iR))
                        {
                            if (mySet.iR == -1)
                            {
                                mySet.iR = 0;
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        if (readstream != null)
                        {
                            readstream.Close();
                        }

                        return true;
                    }

                    if (readstream != null)
                    {
                        readstream.Close();
                    }

                    return false;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "SetIndex()rel - " + e.Message;
                    if (readstream != null)
                    {
                        readstream.Close();
                    }

                    return false;
                }
            }
        }

        #endregion ПОЗИЦИОНИРОВАНИЕ УКАЗАТЕЛЯ

        #region ПОИСК ИНДЕКСА НА ЛЮБОМ ФАЙЛЕ БАЗЫ ДАННЫХ

        /// <summary>
        /// Получить индекс для располагаемой записи DateTime (DT_index), в потоке возможно несколько записей с одинаковыми датами.
        /// </summary>
        /// <param name="readstream">Входной поток базы данных</param>
        /// <param name="L_obj">Длина записи в файле базы данных</param>
        /// <param name="DT_index">Дата для позиционирования указателя</param>  
        /// <param name="IndexType">Заносить дату до (-1), после (0), начиная с (1)</param> 
        /// <param name="Index">Индекс в файле куда можно внести запись</param> 
        public bool GetIndex(FileStream readStream, byte L_obj, DateTime DT_index, int IndexType, out long Index)
        {
            lock (this)
            {
                Index = 0;

                try
                {
                    // Only -1, 0 and 1 are accepted. IndexType -1 yields the last record at or
                    // before the date, 1 the first record at or after it, and 0 succeeds only on
                    // an exact match.
                    if ((IndexType < -1) || (IndexType > 1))
                    {
                        return false;
                    }

                    long L1, L2, L3;

                    L1 = 0;
                    L2 = readStream.Length;

                    DateTime PD_lb;
                    // Before searching, the date is checked against the last and first records, so
                    // a date outside the file's range fails fast.
                    if (L2 >= L_obj)
                    {
                        if (!GetDT(readStream, L2 - L_obj, out PD_lb))
                        {
                            return false;
                        }
                        if (BreakFlag)
                        {
                            return BreakFlag;
                        }
                        // A date later than the last record returns the MaxLengthPen marker with
                        // false. Callers such as Search treat that as "the whole file is earlier".
                        if (DT_index > PD_lb)
                        {
                            Index = MaxLengthPen;
                            return false;
                        }

                        DateTime PD_fb;
                        if (!GetDT(readStream, L1, out PD_fb))
                        {
                            return false;
                        }
                        if (BreakFlag)
                        {
                            return BreakFlag;
                        }
                        // A date earlier than the first record returns -1 with false, which
                        // callers treat as "start from offset 0".
                        if (DT_index < PD_fb)
                        {
                            Index = -1;
                            return false;
                        }
                    }
                    else
                    {
                        // A file shorter than one record returns offset 0 with false.
                        Index = 0;
                        return false;
                    }

                    double tL = L2;
                    L3 = L2 - L_obj;

                    // A length that is not a whole number of records also returns 0 with false.
                    if (Math.Floor(tL / L_obj) != tL / L_obj)
                    {
                        Index = 0;
                        return false;
                    }

                    // Err starts as 1 so that the loop runs at least once. The search begins at
                    // the last record.
                    byte Err = 1;
                    byte errbyte = 0;

                    DateTime PD_mb;

                    // The loop continues while the probe misses the date, and also on an exact
                    // match whose last byte is 190 or 191; in that case the search keeps moving
                    // left among equal dates.
                    while ((Err != 0) || ((errbyte == 190) || (errbyte == 191)))
                    {
                        if (BreakFlag)
                        {
                            return BreakFlag;
                        }

                        if (!GetDT(readStream, L3, L_obj, out PD_mb, out errbyte))
                        {
                            return false;
                        }
                        if (BreakFlag)
                        {
                            return BreakFlag;
                        }

                        if (DT_index == PD_mb)
                        {
                            Err = 0;
                        }
                        else
                        {
                            // Err becomes 2 when the wanted date is later than the probed record,
                            // and 1 when it is earlier.
                            Err = (byte)(Convert.ToByte(DT_index > PD_mb) + 1);
                        }

                        switch (Err)
                        {
                            case 0:
                                // An exact match with byte 190 or 191 narrows the range to the
                                // left, like a miss on the early side.
                                if ((errbyte == 190) || (errbyte == 191))
                                {
                                    L2 = L3;
                                }
                                break;
                            case 1:
                                L2 = L3;
                                break;
                            case 2:
                                L1 = L3;
                                break;
                        }


                        // The next probe sits in the middle of the remaining range [L1, L2).
                        if ((Err != 0) || ((errbyte == 190) || (errbyte == 191)))
                        {
                            tL = L2 - L1;
                            tL /= 2;

                            // When less than one record separates the midpoint from L1, the
                            // neighbouring record has been found and the loop stops.
                            if (Math.Abs(tL) < L_obj)
                            {
                                break;
                            }

                            // L1 and L2 stay on record boundaries. When half the range is not a
                            // whole number, the added half record plus one byte moves the probe
                            // back onto a boundary. Example: L1 0, L2 45 and L_obj 15 give 22.5,
                            // so 22 + 8 = 30, the third record.
                            L3 = L1 + (long)Math.Floor(Math.Abs(tL));

                            if (Math.Floor(tL) != tL)
                            {
                                L3 += (int)Math.Floor(L_obj / 2d) + 1;
                            }
                        }
                    }

                    // After a miss, Err tells on which side of the last probe the date lies.
                    // Example: dates 10, 20, 30 and target 25 end on 20 with Err 2; IndexType 1
                    // then moves to 30, and -1 stays on 20.
                    switch (Err)
                    {
                        case 1:
                            // A date before the probed record with IndexType -1 steps back one
                            // record, giving -1 when the probe was the first record.
                            if (IndexType == -1)
                                L3 -= L_obj;
                            if (L3 < 0)
                                L3 = -1;
                            break;
                        case 2:
                            // A date after the probed record with IndexType 1 steps forward, but
                            // never past the file's last record.
                            if (IndexType == 1)
                                L3 += L_obj;
                            if (L3 > readStream.Length)
                                L3 -= L_obj;
                            break;
                        default:
                            break;
                    }

                    Index = L3;

                    // An exact match always succeeds. A near position succeeds for IndexType -1
                    // and 1, and a miss with IndexType 0 returns false with the nearby offset.
                    return (Err == 0) || IndexType != 0;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "GetIndex() - " + e.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Получить индекс для последней записи в потоке.
        /// </summary>
        /// <param name="readstream">Входной поток базы данных</param>
        /// <param name="L_obj">Длина записи в файле базы данных</param>
        /// <param name="Index">Индекс последней записи в файле базы данных</param> 
        public bool GetIndex(FileStream readStream, byte L_obj, out long Index)
        {
            // Finds where the next record goes in a ring file whose dates rise up to the newest
            // record and then drop back to the oldest one. It binary-searches for that drop and
            // returns the offset just after the newest record.
            lock (this)
            {
                Index = 0;

                try
                {
                    long L1, L2, L3;

                    L1 = 0;
                    L2 = readStream.Length;

                    // A file with less than one record cannot be searched and returns false with
                    // an explanatory message.
                    if (L2 - L1 < L_obj)
                    {
                        LastErrorMsg = "GetIndex()-((L2-L1) < L_obj) меньше одной записи в файле ";
                        return false;
                    }

                    DateTime PD_fb;
                    // The first record's date is the reference; probes are compared with it to
                    // tell which side of the wrap point they are on.
                    if (!GetDT(readStream, 0, out PD_fb))
                    {
                        return false;
                    }

                    double tL = L2 - L1;
                    // Probing starts with the last record, since a ring that has not wrapped ends
                    // with its newest record.
                    L3 = L2 - L_obj;

                    // For a length that is not a whole number of records, the first probe is
                    // shifted by half a record plus one byte.
                    if (Math.Floor(tL / L_obj) != tL / L_obj)//если длина не кратна длине записи
                    {
                        L3 = L3 + (int)Math.Floor(L_obj / 2d) + 1;
                    }

                    byte Err = 1;

                    DateTime PD_mb;

                    while (Err != 0)
                    {
                        // CheckDT returns Err 2 when the probed record is older than the
                        // reference, meaning it lies past the wrap point, and 0 or 1 otherwise.
                        if (!CheckDT(readStream, L3, PD_fb, out PD_mb, out Err))
                        {
                            return false;
                        }

                        switch (Err)
                        {
                            // A record not older than the reference lies before the wrap point.
                            // The search moves right and takes that record's date as the new
                            // reference.
                            case 0:
                                L1 = L3;
                                PD_fb = PD_mb;
                                break;
                            case 1:
                                L1 = L3;
                                PD_fb = PD_mb;
                                break;
                            // An older record lies after the wrap point, so the search moves left.
                            case 2:
                                L2 = L3;
                                break;
                            default:
                                break;
                        }

                        tL = L2 - L1;
                        tL /= 2;

                        // Stops once the remaining half is under one record. Example: dates 10, 11
                        // and 5 at offsets 0, 15 and 30 probe 30 (older), then 15 (newer) and
                        // stop.
                        if (Math.Abs(tL) < L_obj)
                        {
                            break;
                        }

                        L3 = L1 + (long)Math.Floor(Math.Abs(tL));

                        if (Math.Floor(tL) != tL)
                        {
                            L3 = L3 + (int)Math.Floor(L_obj / 2d) + 1;
                        }
                    }

                    // Index is the slot after the newest record. In the example above the probe at
                    // 15 ends with Err 1, so Index = 30, where the oldest record lies. For a ring
                    // that has not wrapped, the first probe ends the search and Index equals the
                    // file length.
                    if (Err != 2)
                    {
                        Index = L3 + L_obj;
                    }
                    else
                    {
                        Index = L3;
                    }

                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "GetIndex()- " + e.Message;
                    return false;
                }
            }
        }

        #endregion ПОИСК ИНДЕКСА НА ЛЮБОМ ФАЙЛЕ БАЗЫ ДАННЫХ

        #region ЧТЕНИЕ БЛОКА(сечения для тренда) С ЛЮБОГО ФАЙЛА БАЗЫ ДАННЫХ

        /// <summary>
        /// Получить блок данных базы данных от записи в которую был последний раз позицианирован указатель( DB1.iR) с шагом (Step).
        /// </summary>
        /// <param name="DB1">Класс "Показывающее устройство"</param>
        /// <param name="Count">Количество записей</param>  
        public bool GetBlock(PenClass myPen, long Count, out ArrayList arDB)
        {
            // Reads |Count| pen records from the day folder and offset that SetIndex or an earlier
            // call left in myPen.DirIntS and myPen.iR. A positive Count reads forward from the
            // offset, a negative Count reads backward so that the block ends with the record at
            // the offset, and a shortfall continues into the neighbouring day.
            lock (this)
            {
                arDB = new ArrayList();

                FileStream readStream = null;
                try
                {
                    // A break returns an empty list reported as success.
                    if (BreakFlag)
                    {
                        return true;
                    }

                    // The day number loses the leading zero of its folder name when it is parsed
                    // to int, so one "0" is put back below 100000 to rebuild the six-character
                    // name.
                    string tdir = myPen.DirIntS.ToString();
                    if (myPen.DirIntS < 100000)
                    {
                        tdir = "0" + myPen.DirIntS.ToString();
                    }

                    string fileReadName = DiscName + "\\DB\\" + ConfigurationName + "\\" + tdir + "\\" + myPen.DBName + fileextPen;

                    // A missing file for that day returns an empty list with true.
                    if (!File.Exists(fileReadName))
                    {
                        return true;
                    }

                    readStream = new FileStream(fileReadName, FileMode.Open, FileAccess.Read);
                    if (readStream == null)
                    {
                        return false;
                    }

                    long L1 = readStream.Length;

                    // The MaxLengthPen marker means "start at the last record", which is how a
                    // backward step into the previous day begins.
                    if (myPen.iR == MaxLengthPen)
                    {
                        myPen.iR = L1 - L_pen;
                    }

                    // long.MinValue means "start at the first record", which is how a forward step
                    // into the next day begins.
                    if ((myPen.iR == long.MinValue))
                    {
                        myPen.iR = 0;
                    }

                    // Any other offset outside the file fails, including the offset left past the
                    // end after reading the last day forward.
                    if (myPen.iR >= L1 || myPen.iR < 0)
                    {
                        readStream.Close();
                        return false;
                    }

                    long N_block = Math.Abs(Count);
                    long N_next = 0;

                    if (Count >= 0)
                    {
                        // When the block would run past the end of the file, only the records left
                        // in it are read and N_next keeps the rest for the next day. Example:
                        // offset 0 in a 45-byte file with Count 5 reads 3 records and leaves
                        // N_next = 2.
                        if (myPen.iR + Count * L_pen > L1)
                        {
                            N_block = (long)Math.Floor((L1 - myPen.iR) / (double)L_pen);
                            N_next = Count - N_block;
                        }
                        readStream.Seek(myPen.iR, SeekOrigin.Begin);
                    }
                    else
                    {
                        // F is the start of the earliest record in a backward block that ends with
                        // the record at the offset. Example: offset 150 and Count -3 give F = 120,
                        // so the records at 120, 135 and 150 are read.
                        long F = myPen.iR + (Count + 1) * L_pen;
                        if (F < 0)
                        {
                            // A backward block that reaches past the file start is cut at offset
                            // 0. Example: offset 15 and Count -5 read 2 records and leave N_next =
                            // 3 for the previous day.
                            F = 0;
                            N_block = myPen.iR / L_pen + 1;
                            N_next = (Math.Abs(Count) - N_block);
                        }
                        readStream.Seek(F, SeekOrigin.Begin);
                    }

                    byte[] PenDataBuffer = new byte[N_block * L_pen];
                    readStream.Read(PenDataBuffer, 0, PenDataBuffer.Length);

                    // The offset moves by the records read, in Count's direction. Example: offset
                    // 150 after reading 3 backward becomes 105, so the next Count -3 reads 75, 90
                    // and 105. A Count of 0 reads nothing and only advances one record.
                    if (Count != 0)
                    {
                        myPen.iR += Count / Math.Abs(Count) * N_block * L_pen;
                    }
                    else
                    {
                        myPen.iR += L_pen;
                    }

                    unsafe
                    {
                        float Value1 = 0;
                        byte* bytePtr1;

                        for (int i = 1; i <= N_block; i++)
                        {
                            if (BreakFlag)
                            {
                                break;
                            }

                            // Decodes the six date bytes. A byte out of range for DateTime throws,
                            // and the call ends with false.
                            DateTime PD_DT = new DateTime(2000 + PenDataBuffer[(i - 1) * L_pen],
                                                                PenDataBuffer[(i - 1) * L_pen + 1],
                                                                PenDataBuffer[(i - 1) * L_pen + 2],
                                                                PenDataBuffer[(i - 1) * L_pen + 3],
                                                                PenDataBuffer[(i - 1) * L_pen + 4],
                                                                PenDataBuffer[(i - 1) * L_pen + 5]);

                            // The four value bytes are copied back into a float in the same memory
                            // order AddBlock used when writing them.
                            bytePtr1 = (byte*)&Value1;
                            for (int o = 0; o < 4; o++)
                            {
                                *bytePtr1 = PenDataBuffer[(i - 1) * L_pen + 6 + o];
                                bytePtr1++;
                            }

                            // Byte 14 is the record's error code.
                            byte ByteError = PenDataBuffer[(i - 1) * L_pen + 14];
                            arDB.Add(new PenData(PD_DT, Value1, ByteError));
                        }
                    }

                    if (readStream != null)
                    {
                        readStream.Close();
                    }

                    // A shortfall, or an offset that has left the file, moves the read to the
                    // neighbouring day folder.
                    if ((N_next > 0) || (myPen.iR < 0) || (myPen.iR >= L1))
                    {
                        if (!BreakFlag)
                        {
                            DirectoryInfo dir = new DirectoryInfo(DiscName + "\\DB\\" + ConfigurationName);
                            DirectoryInfo[] vsD = dir.GetDirectories();

                            if (vsD.Length == 0)
                            {
                                return true;
                            }

                            ArrayList FD = new ArrayList();

                            foreach (DirectoryInfo t in vsD)
                            {
                                FD.Add(t);
                            }

                            //сортировка архивов по возрастанию
                            ArrayList FD_Sort = new ArrayList();

                            while (FD.Count > 0)
                            {
                                DirectoryInfo min = (FD[0] as DirectoryInfo);
                                foreach (DirectoryInfo t in FD)
                                {
                                    if (Convert.ToInt32(t.Name) < Convert.ToInt32(min.Name))
                                    {
                                        min = t;
                                    }
                                }

                                FD_Sort.Add(min);

                                FD.Remove(min);
                            }

                            int[] FD_Dirs = new int[FD_Sort.Count];
                            for (int i = 0; i < FD_Sort.Count; i++)
                            {
                                FD_Dirs[i] = Convert.ToInt32((FD_Sort[i] as DirectoryInfo).Name);
                            }

                            int indexFD = 0;

                            // Finds the current day among the sorted folders. If it is no longer
                            // present, the call fails even though records were already read.
                            for (int i = 0; i < FD_Dirs.Length; i++)
                            {
                                if (FD_Dirs[i] == myPen.DirIntS)
                                {
                                    indexFD = i;
                                    break;
                                }
                                else
                                {
                                    if (i == FD_Dirs.Length - 1)
                                    {
                                        return false;
                                    }
                                }
                            }

                            // Reading backward from the oldest day, or forward from the newest,
                            // ends here with what was read. The offset stays outside the file, so
                            // the next call in that direction returns false.
                            if ((FD_Dirs[0] == myPen.DirIntS) && (Count < 0))
                            {
                                return true;
                            }

                            if ((FD_Dirs[FD_Dirs.Length - 1] == myPen.DirIntS) && (Count > 0))
                            {
                                return true;
                            }

                            // Count / |Count| is +1 or -1, which selects the next or the previous
                            // day.
                            myPen.DirIntS = FD_Dirs[indexFD + Count / ((long)Math.Abs(Count))];
                            // The offset is set to a marker so that the next read starts at the
                            // far end of the new day: its last record going backward, its first
                            // going forward.
                            if (Count < 0)
                            {
                                myPen.iR = MaxLengthPen;
                            }
                            else
                            {
                                myPen.iR = long.MinValue;
                            }

                            // Reads the remaining records from the new day through a recursive
                            // call with the same direction.
                            if (N_next > 0)
                            {
                                ArrayList arDB2 = new ArrayList();
                                GetBlock(myPen, Count / Math.Abs(Count) * N_next, out arDB2);
                                if (arDB2.Count > 0)
                                {
                                    if (Count > 0)
                                    {
                                        arDB.AddRange(arDB2);
                                    }
                                    else
                                    {
                                        // Records from an earlier day go in front, so the list
                                        // stays in time order.
                                        arDB.InsertRange(0, arDB2);
                                    }
                                }
                            }
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "GetBlock() - " + e.Message;
                    if (readStream != null)
                    {
                        readStream.Close();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Получить блок данных базы данных от записи в которую был последний раз позицианирован указатель (mySet.iR) с шагом (Step).
        /// </summary>
        /// <param name="DB1">Класс "Разряд"</param>
        /// <param name="Count">Количество записей</param>  
        public bool GetBlock(PenClass.UstClass mySet, long Count, out ArrayList arDB)
        {
            // Same stepping logic as the pen overload, for 7-byte .ust records returned as
            // SetData.
            lock (this)
            {
                arDB = new ArrayList();

                FileStream readStream = null;
                try
                {
                    if (BreakFlag)
                    {
                        return true;
                    }

                    // The day folder name gets its leading zero restored, and the path continues
                    // into the parent pen's subfolder.
                    string tdir = mySet.DirIntS.ToString() + "\\" + mySet.ParentPen.DBName;
                    if (mySet.DirIntS < 100000)
                    {
                        tdir = "0" + mySet.DirIntS.ToString() + "\\" + mySet.ParentPen.DBName;
                    }

                    string fileReadName = DiscName + "\\DB\\" + ConfigurationName + "\\" + tdir + "\\" + mySet.DBName + fileextUst;

                    if (!File.Exists(fileReadName))
                    {
                        return true;
                    }

                    readStream = new FileStream(fileReadName, FileMode.Open, FileAccess.Read);
                    if (readStream == null)
                    {
                        return false;
                    }

                    long L1 = readStream.Length;

                    // The marker means "last record", here one 7-byte record before the end.
                    if (mySet.iR == MaxLengthPen)
                    {
                        mySet.iR = L1 - L_set;
                    }

                    if ((mySet.iR == long.MinValue))
                    {
                        mySet.iR = 0;
                    }

                    if (mySet.iR >= L1 || mySet.iR < 0)
                    {
                        readStream.Close();
                        return false;
                    }

                    long N_block = Math.Abs(Count);
                    long N_next = 0;

                    if (Count >= 0)
                    {
                        if (mySet.iR + Count * L_set > L1)
                        {
                            // Reads only the records left in this day and carries the rest over as
                            // N_next.
                            N_block = (long)Math.Floor((L1 - mySet.iR) / (double)L_set);
                            N_next = Count - N_block;
                        }
                        readStream.Seek(mySet.iR, SeekOrigin.Begin);
                    }
                    else
                    {
                        // Start of a backward block that ends at the current record, counted in
                        // 7-byte steps.
                        long F = mySet.iR + (Count + 1) * L_set;
                        if (F < 0)
                        {
                            F = 0;
                            N_block = mySet.iR / L_set + 1;
                            N_next = (Math.Abs(Count) - N_block);
                        }
                        readStream.Seek(F, SeekOrigin.Begin);
                    }

                    byte[] DataBuffer = new byte[N_block * L_set];
                    readStream.Read(DataBuffer, 0, DataBuffer.Length);

                    if (Count != 0)
                    {
                        mySet.iR += Count / Math.Abs(Count) * N_block * L_set;
                    }
                    else
                    {
                        mySet.iR += L_set;
                    }

                    for (int i = 1; i <= N_block; i++)
                    {
                        if (BreakFlag)
                        {
                            break;
                        }

                        DateTime SD_DT = new DateTime(2000 + DataBuffer[(i - 1) * L_set],
                                                            DataBuffer[(i - 1) * L_set + 1],
                                                            DataBuffer[(i - 1) * L_set + 2],
                                                            DataBuffer[(i - 1) * L_set + 3],
                                                            DataBuffer[(i - 1) * L_set + 4],
                                                            DataBuffer[(i - 1) * L_set + 5]);
                        // Byte 6 holds the state, and any nonzero value becomes true.
                        byte b102 = DataBuffer[(i - 1) * L_set + 6];

                        arDB.Add(new SetData(SD_DT, Convert.ToBoolean(b102)));
                    }

                    if (readStream != null)
                    {
                        readStream.Close();
                    }

                    if ((N_next > 0) || (mySet.iR < 0) || (mySet.iR >= L1))
                    {
                        if (!BreakFlag)
                        {
                            DirectoryInfo dir = new DirectoryInfo(DiscName + "\\DB\\" + ConfigurationName);
                            DirectoryInfo[] vsD = dir.GetDirectories();

                            if (vsD.Length == 0)
                            {
                                return true;
                            }

                            ArrayList FD = new ArrayList();

                            foreach (DirectoryInfo t in vsD)
                            {
                                FD.Add(t);
                            }

                            //сортировка архивов по возрастанию
                            ArrayList FD_Sort = new ArrayList();

                            while (FD.Count > 0)
                            {
                                DirectoryInfo min = (FD[0] as DirectoryInfo);
                                foreach (DirectoryInfo t in FD)
                                {
                                    if (Convert.ToInt32(t.Name) < Convert.ToInt32(min.Name))
                                    {
                                        min = t;
                                    }
                                }

                                FD_Sort.Add(min);

                                FD.Remove(min);
                            }

                            int[] FD_Dirs = new int[FD_Sort.Count];
                            for (int i = 0; i < FD_Sort.Count; i++)
                            {
                                FD_Dirs[i] = Convert.ToInt32((FD_Sort[i] as DirectoryInfo).Name);
                            }

                            int indexFD = 0;

                            for (int i = 0; i < FD_Dirs.Length; i++)
                            {
                                if (FD_Dirs[i] == mySet.DirIntS)
                                {
                                    indexFD = i;
                                    break;
                                }
                                else
                                {
                                    if (i == FD_Dirs.Length - 1)
                                    {
                                        return false;
                                    }
                                }
                            }

                            if ((FD_Dirs[0] == mySet.DirIntS) && (Count < 0))
                            {
                                return true;
                            }

                            if ((FD_Dirs[FD_Dirs.Length - 1] == mySet.DirIntS) && (Count > 0))
                            {
                                return true;
                            }

                            // Steps to the neighbouring day and sets the marker that makes the
                            // next read start at its far end.
                            mySet.DirIntS = FD_Dirs[indexFD + Count / ((long)Math.Abs(Count))];
                            if (Count < 0)
                            {
                                mySet.iR = MaxLengthPen;
                            }
                            else
                            {
                                mySet.iR = long.MinValue;
                            }

                            if (N_next > 0)
                            {
                                ArrayList arDB2 = new ArrayList();
                                GetBlock(mySet, Count / Math.Abs(Count) * N_next, out arDB2);
                                if (arDB2.Count > 0)
                                {
                                    if (Count > 0)
                                    {
                                        arDB.AddRange(arDB2);
                                    }
                                    else
                                    {
                                        arDB.InsertRange(0, arDB2);
                                    }
                                }
                            }
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "GetBlock()ust - " + e.Message;
                    if (readStream != null)
                    {
                        readStream.Close();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Получить блок данных базы данных от записи в которую был последний раз позицианирован указатель (mySet.iR) с шагом (Step).
        /// </summary>
        /// <param name="DB1">Класс "Разряд"</param>
        /// <param name="Count">Количество записей</param>  
        public bool GetBlock(PenClass.TrendClass mySet, long Count, out ArrayList arDB)
        {
            // Same as the UstClass overload, for .trd files.
            lock (this)
            {
                arDB = new ArrayList();

                FileStream readStream = null;
                try
                {
                    if (BreakFlag)
                    {
                        return true;
                    }

                    // Trend files are looked up under the parent pen's subfolder of the stored
                    // day.
                    string tdir = mySet.DirIntS.ToString() + "\\" + mySet.ParentPen.DBName;
                    if (mySet.DirIntS < 100000)
                    {
                        tdir = "0" + mySet.DirIntS.ToString() + "\\" + mySet.ParentPen.DBName;
                    }

                    string fileReadName = DiscName + "\\DB\\" + ConfigurationName + "\\" + tdir + "\\" + mySet.DBName + fileextTrend;

                    if (!File.Exists(fileReadName))
                    {
                        return true;
                    }

                    readStream = new FileStream(fileReadName, FileMode.Open, FileAccess.Read);
                    if (readStream == null)
                    {
                        return false;
                    }

                    long L1 = readStream.Length;

                    if (mySet.iR == MaxLengthPen)
                    {
                        mySet.iR = L1 - L_set;
                    }

                    if ((mySet.iR == long.MinValue))
                    {
                        mySet.iR = 0;
                    }

                    if (mySet.iR >= L1 || mySet.iR < 0)
                    {
                        readStream.Close();
                        return false;
                    }

                    long N_block = Math.Abs(Count);
                    long N_next = 0;

                    if (Count >= 0)
                    {
                        if (mySet.iR + Count * L_set > L1)
                        {
                            N_block = (long)Math.Floor((L1 - mySet.iR) / (double)L_set);
                            N_next = Count - N_block;
                        }
                        readStream.Seek(mySet.iR, SeekOrigin.Begin);
                    }
                    else
                    {
                        // A backward block ends at the record at the stored offset.
                        long F = mySet.iR + (Count + 1) * L_set;
                        if (F < 0)
                        {
                            F = 0;
                            N_block = mySet.iR / L_set + 1;
                            N_next = (Math.Abs(Count) - N_block);
                        }
                        readStream.Seek(F, SeekOrigin.Begin);
                    }

                    byte[] DataBuffer = new byte[N_block * L_set];
                    readStream.Read(DataBuffer, 0, DataBuffer.Length);

                    if (Count != 0)
                    {
                        mySet.iR += Count / Math.Abs(Count) * N_block * L_set;
                    }
                    else
                    {
                        mySet.iR += L_set;
                    }

                    for (int i = 1; i <= N_block; i++)
                    {
                        if (BreakFlag)
                        {
                            break;
                        }

                        DateTime SD_DT = new DateTime(2000 + DataBuffer[(i - 1) * L_set],
                                                            DataBuffer[(i - 1) * L_set + 1],
                                                            DataBuffer[(i - 1) * L_set + 2],
                                                            DataBuffer[(i - 1) * L_set + 3],
                                                            DataBuffer[(i - 1) * L_set + 4],
                                                            DataBuffer[(i - 1) * L_set + 5]); 
                        // The stored state byte is converted to bool when the SetData is built.
                        byte b102 = DataBuffer[(i - 1) * L_set + 6];

                        arDB.Add(new SetData(SD_DT, Convert.ToBoolean(b102)));
                    }

                    if (readStream != null)
                    {
                        readStream.Close();
                    }

                    if ((N_next > 0) || (mySet.iR < 0) || (mySet.iR >= L1))
                    {
                        if (!BreakFlag)
                        {
                            DirectoryInfo dir = new DirectoryInfo(DiscName + "\\DB\\" + ConfigurationName);
                            DirectoryInfo[] vsD = dir.GetDirectories();

                            if (vsD.Length == 0)
                            {
                                return true;
                            }

                            ArrayList FD = new ArrayList();

                            foreach (DirectoryInfo t in vsD)
                            {
                                FD.Add(t);
                            }

                            //сортировка архивов по возрастанию
                            ArrayList FD_Sort = new ArrayList();

                            while (FD.Count > 0)
                            {
                                DirectoryInfo min = (FD[0] as DirectoryInfo);
                                foreach (DirectoryInfo t in FD)
                                {
                                    if (Convert.ToInt32(t.Name) < Convert.ToInt32(min.Name))
                                    {
                                        min = t;
                                    }
                                }

                                FD_Sort.Add(min);

                                FD.Remove(min);
                            }

                            int[] FD_Dirs = new int[FD_Sort.Count];
                            for (int i = 0; i < FD_Sort.Count; i++)
                            {
                                FD_Dirs[i] = Convert.ToInt32((FD_Sort[i] as DirectoryInfo).Name);
                            }

                            int indexFD = 0;

                            for (int i = 0; i < FD_Dirs.Length; i++)
                            {
                                if (FD_Dirs[i] == mySet.DirIntS)
                                {
                                    indexFD = i;
                                    break;
                                }
                                else
                                {
                                    if (i == FD_Dirs.Length - 1)
                                    {
                                        return false;
                                    }
                                }
                            }

                            if ((FD_Dirs[0] == mySet.DirIntS) && (Count < 0))
                            {
                                return true;
                            }

                            if ((FD_Dirs[FD_Dirs.Length - 1] == mySet.DirIntS) && (Count > 0))
                            {
                                return true;
                            }

                            // Moves to the next or previous day according to Count's sign.
                            mySet.DirIntS = FD_Dirs[indexFD + Count / ((long)Math.Abs(Count))];
                            if (Count < 0)
                            {
                                mySet.iR = MaxLengthPen;
                            }
                            else
                            {
                                mySet.iR = long.MinValue;
                            }

                            if (N_next > 0)
                            {
                                ArrayList arDB2 = new ArrayList();
                                GetBlock(mySet, Count / Math.Abs(Count) * N_next, out arDB2);
                                if (arDB2.Count > 0)
                                {
                                    if (Count > 0)
                                    {
                                        arDB.AddRange(arDB2);
                                    }
                                    else
                                    {
                                        arDB.InsertRange(0, arDB2);
                                    }
                                }
                            }
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "GetBlock()trd - " + e.Message;
                    if (readStream != null)
                    {
                        readStream.Close();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Получить блок данных базы данных от записи в которую был последний раз позицианирован указатель (mySet.iR) с шагом (Step).
        /// </summary>
        /// <param name="DB1">Класс "Cобытие"</param>
        /// <param name="Count">Количество записей</param>  
        public bool GetBlock(EventClass mySet, long Count, out ArrayList arDB)
        {
            // Same as the other state-record overloads, for .evt files directly in the day folder.
            lock (this)
            {
                arDB = new ArrayList();

                FileStream readStream = null;
                try
                {
                    if (BreakFlag)
                    {
                        return true;
                    }

                    // Event files have no pen subfolder, so only the day name is rebuilt.
                    string tdir = mySet.DirIntS.ToString();
                    if (mySet.DirIntS < 100000)
                    {
                        tdir = "0" + mySet.DirIntS.ToString();
                    }

                    string fileReadName = DiscName + "\\DB\\" + ConfigurationName + "\\" + tdir + "\\" + mySet.DBName + fileextEvent;

                    if (!File.Exists(fileReadName))
                    {
                        return true;
                    }

                    readStream = new FileStream(fileReadName, FileMode.Open, FileAccess.Read);
                    if (readStream == null)
                    {
                        return false;
                    }

                    long L1 = readStream.Length;

                    if (mySet.iR == MaxLengthPen)
                    {
                        mySet.iR = L1 - L_set;
                    }

                    if ((mySet.iR == long.MinValue))
                    {
                        mySet.iR = 0;
                    }

                    if (mySet.iR >= L1 || mySet.iR < 0)
                    {
                        readStream.Close();
                        return false;
                    }

                    long N_block = Math.Abs(Count);
                    long N_next = 0;

                    if (Count >= 0)
                    {
                        if (mySet.iR + Count * L_set > L1)
                        {
                            N_block = (long)Math.Floor((L1 - mySet.iR) / (double)L_set);
                            N_next = Count - N_block;
                        }
                        readStream.Seek(mySet.iR, SeekOrigin.Begin);
                    }
                    else
                    {
                        long F = mySet.iR + (Count + 1) * L_set;
                        if (F < 0)
                        {
                            F = 0;
                            N_block = mySet.iR / L_set + 1;
                            N_next = (Math.Abs(Count) - N_block);
                        }
                        readStream.Seek(F, SeekOrigin.Begin);
                    }

                    byte[] DataBuffer = new byte[N_block * L_set];
                    readStream.Read(DataBuffer, 0, DataBuffer.Length);

                    if (Count != 0)
                    {
                        // Advances or rewinds the offset by the records read.
                        mySet.iR += Count / Math.Abs(Count) * N_block * L_set;
                    }
                    else
                    {
                        mySet.iR += L_set;
                    }

                    for (int i = 1; i <= N_block; i++)
                    {
                        if (BreakFlag)
                        {
                            break;
                        }

                        DateTime SD_DT = new DateTime(2000 + DataBuffer[(i - 1) * L_set],
                                                            DataBuffer[(i - 1) * L_set + 1],
                                                            DataBuffer[(i - 1) * L_set + 2],
                                                            DataBuffer[(i - 1) * L_set + 3],
                                                            DataBuffer[(i - 1) * L_set + 4],
                                                            DataBuffer[(i - 1) * L_set + 5]);

                        byte b102 = DataBuffer[(i - 1) * L_set + 6];

                        arDB.Add(new SetData(SD_DT, Convert.ToBoolean(b102)));
                    }

                    if (readStream != null)
                    {
                        readStream.Close();
                    }

                    if ((N_next > 0) || (mySet.iR < 0) || (mySet.iR >= L1))
                    {
                        if (!BreakFlag)
                        {
                            DirectoryInfo dir = new DirectoryInfo(DiscName + "\\DB\\" + ConfigurationName);
                            DirectoryInfo[] vsD = dir.GetDirectories();

                            if (vsD.Length == 0)
                            {
                                return true;
                            }

                            ArrayList FD = new ArrayList();

                            foreach (DirectoryInfo t in vsD)
                            {
                                FD.Add(t);
                            }

                            //сортировка архивов по возрастанию
                            ArrayList FD_Sort = new ArrayList();

                            while (FD.Count > 0)
                            {
                                DirectoryInfo min = (FD[0] as DirectoryInfo);
                                foreach (DirectoryInfo t in FD)
                                {
                                    if (Convert.ToInt32(t.Name) < Convert.ToInt32(min.Name))
                                    {
                                        min = t;
                                    }
                                }

                                FD_Sort.Add(min);

                                FD.Remove(min);
                            }

                            int[] FD_Dirs = new int[FD_Sort.Count];
                            for (int i = 0; i < FD_Sort.Count; i++)
                            {
                                FD_Dirs[i] = Convert.ToInt32((FD_Sort[i] as DirectoryInfo).Name);
                            }

                            int indexFD = 0;

                            for (int i = 0; i < FD_Dirs.Length; i++)
                            {
                                if (FD_Dirs[i] == mySet.DirIntS)
                                {
                                    indexFD = i;
                                    break;
                                }
                                else
                                {
                                    if (i == FD_Dirs.Length - 1)
                                    {
                                        return false;
                                    }
                                }
                            }

                            if ((FD_Dirs[0] == mySet.DirIntS) && (Count < 0))
                            {
                                return true;
                            }

                            if ((FD_Dirs[FD_Dirs.Length - 1] == mySet.DirIntS) && (Count > 0))
                            {
                                return true;
                            }

                            mySet.DirIntS = FD_Dirs[indexFD + Count / ((long)Math.Abs(Count))];
                            if (Count < 0)
                            {
                                mySet.iR = MaxLengthPen;
                            }
                            else
                            {
                                mySet.iR = long.MinValue;
                            }

                            if (N_next > 0)
                            {
                                ArrayList arDB2 = new ArrayList();
                                // Carries the remaining count into the neighbouring day and merges
                                // the result in time order.
                                GetBlock(mySet, Count / Math.Abs(Count) * N_next, out arDB2);
                                if (arDB2.Count > 0)
                                {
                                    if (Count > 0)
                                    {
                                        arDB.AddRange(arDB2);
                                    }
                                    else
                                    {
                                        arDB.InsertRange(0, arDB2);
                                    }
                                }
                            }
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "GetBlock()evt - " + e.Message;
                    if (readStream != null)
                    {
                        readStream.Close();
                    }
                    return false;
                }
            }
        }

        #endregion ЧТЕНИЕ БЛОКА(сечения для тренда) С ЛЮБОГО ФАЙЛА БАЗЫ ДАННЫХ

        #region ОБНОВИТЬ СВЕДЕНИЯ В ФАЙЛЕ НАСТРОЙВИ КАНАЛОВ, УСТАВОК

        /// <summary>
        /// Обновить сведения в файле настройви показывающий устройств.
        /// </summary>
        /// <param name="DB1">Класс "Показывающие устройство"</param>
        ///  <param name="oldName">Старое имя</param>
        public bool Update(PenClass myPen, string oldName)
        {
            // Writes the pen's two-line block into pen.txt, either replacing the block that starts
            // with {oldName} or appending a new one at the end. When the name has changed, it also
            // renames the pen's files and subfolder and fixes the headers in ust.txt and
            // trend.txt.
            lock (this)
            {
                FileStream readStream = null;
                StreamReader argReader = null;

                FileStream writeStream = null;
                StreamWriter argWriter = null;

                try
                {
                    int count = 0;

                    // OpenOrCreate makes sure pen.txt exists, so the FileMode.Open for writing
                    // below succeeds on the first registration.
                    readStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenamePen, FileMode.OpenOrCreate, FileAccess.Read);
                    argReader = new StreamReader(readStream);

                    string tr;
                    // Counts whole blocks, reading the header line and then skipping the second
                    // line. If oldName is not found, count ends as the number of blocks and the
                    // write goes after them.
                    while ((tr = argReader.ReadLine()) != null)
                    {
                        // The match is at the start of the line and includes the closing brace, so
                        // "{A}" does not match a header "{AB}".
                        if (tr.IndexOf('{' + oldName + '}') == 0) break;
                        argReader.ReadLine();
                        count++;
                    }
                    argReader.Close();
                    readStream.Close();

                    writeStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenamePen, FileMode.Open, FileAccess.Write);
                    argWriter = new StreamWriter(writeStream);

                    // Each block is 86 bytes: a header padded to 42 bytes and a second line padded
                    // to 40, plus two two-byte line endings. So 86 times count is the block's
                    // offset.
                    writeStream.Seek(86 * count, SeekOrigin.Begin);

                    tr = '{' + myPen.DBName + '}';
                    // Padding is computed in UTF-8 bytes, not characters. A header such as "{П1}"
                    // has 4 characters but 5 bytes, so it gets 37 spaces and fills exactly 42
                    // bytes.
                    int tr_count = System.Text.Encoding.UTF8.GetByteCount(tr);
                    tr = tr.PadRight((tr.Length + (42 - tr_count)));
                    argWriter.WriteLine(tr);

                    tr = myPen.RazmStr;
                    tr_count = System.Text.Encoding.UTF8.GetByteCount(tr);
                    // The second line, RazmStr, is padded the same way, to 40 bytes.
                    tr = tr.PadRight((tr.Length + (40 - tr_count)));
                    argWriter.WriteLine(tr);

                    argWriter.Flush();
                    argWriter.Close();
                    writeStream.Close();

                    // Renaming moves the old .pen file, the .ptm ring and the pen's subfolder to
                    // the new name, replacing anything already there.
                    if (myPen.DBName != oldName)
                    {
                        //PEN
                        string fileReadName = DiscName + "\\DB\\" + Name + "\\" + oldName + fileextPen;
                        string fileWriteName = DiscName + "\\DB\\" + Name + "\\" + myPen.DBName + fileextPen;

                        if (File.Exists(fileReadName))
                        {
                            if (File.Exists(fileWriteName))
                            {
                                File.Delete(fileWriteName);
                            }

                            // An existing target file was deleted first, because File.Move fails
                            // when the target exists.
                            File.Move(fileReadName, fileWriteName);
                        }

                        //HVOST
                        fileReadName = DiscName + "\\DB\\" + Name + "\\" + oldName + fileextPenTail;
                        fileWriteName = DiscName + "\\DB\\" + Name + "\\" + myPen.DBName + fileextPenTail;

                        if (File.Exists(fileReadName))
                        {
                            if (File.Exists(fileWriteName))
                            {
                                File.Delete(fileWriteName);
                            }

                            File.Move(fileReadName, fileWriteName);
                        }

                        //DIR
                        fileReadName = DiscName + "\\DB\\" + Name + "\\" + oldName;
                        fileWriteName = DiscName + "\\DB\\" + Name + "\\" + myPen.DBName;

                        if (Directory.Exists(fileReadName))
                        {
                            if (Directory.Exists(fileWriteName))
                            {
                                // Directory.Delete without recursion only succeeds on an empty
                                // folder. A folder with content throws, and Update returns false.
                                Directory.Delete(fileWriteName);
                            }

                            Directory.Move(fileReadName, fileWriteName);
                        }
                        // The header lines of this pen's UstClass and TrendClass blocks carry the
                        // pen name, so they are rewritten with the new one.
                        if ((myPen.Ust.Count > 0) || (myPen.Trend.Count > 0))
                        {
                            int[] counts_ust = new int[myPen.Ust.Count];
                            for (int i = 0; i < myPen.Ust.Count; i++)
                            {
                                counts_ust[i] = -1;
                            }
                            int[] counts_trend = new int[myPen.Trend.Count];
                            for (int i = 0; i < myPen.Trend.Count; i++)
                            {
                                counts_trend[i] = -1;
                            }

                            string[] strsUst = new string[myPen.Ust.Count];
                            string[] strsTrend = new string[myPen.Trend.Count];

                            readStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenameUst, FileMode.OpenOrCreate, FileAccess.Read);
                            argReader = new StreamReader(readStream);

                            int countUst = 0;
                            count = 0;

                            while ((tr = argReader.ReadLine()) != null)
                            {
                                // Finds blocks whose header starts with "{oldName|" and records
                                // each block index together with the rewritten header.
                                if (tr.IndexOf('{' + oldName + '|') == 0)
                                {
                                    counts_ust[countUst] = count;
                                    tr = tr.Trim();
                                    tr = tr.Replace('{' + oldName + '|', '{' + myPen.DBName + '|');
                                    int tr_c1 = System.Text.Encoding.UTF8.GetByteCount(tr);
                                    // The new header is padded to 84 UTF-8 bytes, so the block
                                    // keeps its fixed width.
                                    tr = tr.PadRight((tr.Length + (42 * 2 - tr_c1)));
                                    strsUst[countUst] = tr;
                                    countUst++;
                                }

                                // Skips the five remaining lines of each six-line block.
                                for (int i = 1; i <= 5; i++)
                                {
                                    argReader.ReadLine();
                                }
                                count++;
                            }
                            argReader.Close();
                            readStream.Close();


                            readStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenameTrend, FileMode.OpenOrCreate, FileAccess.Read);
                            argReader = new StreamReader(readStream);

                            int countTrend = 0;
                            count = 0;

                            while ((tr = argReader.ReadLine()) != null)
                            {
                                if (tr.IndexOf('{' + oldName + '|') == 0)
                                {
                                    counts_trend[countTrend] = count;
                                    tr = tr.Trim();
                                    tr = tr.Replace('{' + oldName + '|', '{' + myPen.DBName + '|');
                                    int tr_c1 = System.Text.Encoding.UTF8.GetByteCount(tr);
                                    tr = tr.PadRight((tr.Length + (42 * 2 - tr_c1)));
                                    strsTrend[countTrend] = tr;
                                    countTrend++;
                                }

                                // Trend blocks have four lines, so three are skipped after each
                                // header.
                                for (int i = 1; i <= 3; i++)
                                {
                                    argReader.ReadLine();
                                }
                                count++;
                            }
                            argReader.Close();
                            readStream.Close();

                            writeStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenameUst, FileMode.Open, FileAccess.Write);
                            argWriter = new StreamWriter(writeStream);

                            for (int i = 0; i < counts_ust.Length; i++)
                            {
                                if (counts_ust[i] != -1)
                                {
                                    // Only the header line at the start of each matching block is
                                    // overwritten; the other lines of the block are left as they
                                    // are.
                                    writeStream.Seek(138 * counts_ust[i], SeekOrigin.Begin);
                                    argWriter.WriteLine(strsUst[i]);
                                }
                            }

                            argWriter.Flush();
                            argWriter.Close();
                            writeStream.Close();

                            writeStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenameTrend, FileMode.Open, FileAccess.Write);
                            argWriter = new StreamWriter(writeStream);

                            for (int i = 0; i < counts_trend.Length; i++)
                            {
                                if (counts_trend[i] != -1)
                                {
                                    // Trend blocks are 119 bytes long, so the header goes at 119
                                    // times the block index.
                                    writeStream.Seek(119 * counts_trend[i], SeekOrigin.Begin);
                                    argWriter.WriteLine(strsTrend[i]);
                                }
                            }

                            argWriter.Flush();
                            argWriter.Close();
                            writeStream.Close();
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "Update() - " + e.Message;
                    if (argReader != null)
                    {
                        argReader.Close();
                    }

                    if (readStream != null)
                    {
                        readStream.Close();
                    }

                    if (argWriter != null)
                    {
                        argWriter.Close();
                    }
                    if (writeStream != null)
                    {
                        writeStream.Close();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Обновить сведения в файле настройви установки.
        /// </summary>
        /// <param name="DB1">Класс "Установки"</param>
        ///  <param name="oldName">Старое имя</param>
        public bool Update(PenClass.UstClass mySet, string oldName)
        {
            // Writes the object's six-line block into ust.txt, replacing the block whose header is
            // "{parent|oldName}" or appending one at the end, and renames the .ust file when the
            // name has changed.
            lock (this)
            {
                FileStream readStream = null;
                StreamReader argReader = null;

                FileStream writeStream = null;
                StreamWriter argWriter = null;
                try
                {
                    readStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenameUst, FileMode.OpenOrCreate, FileAccess.Read);
                    argReader = new StreamReader(readStream);

                    int count = 0;
                    string tr;
                    while ((tr = argReader.ReadLine()) != null)
                    {
                        // The header combines the parent pen's name and the object's name, so
                        // objects with the same name under different pens stay apart.
                        if (tr.IndexOf('{' + mySet.ParentPen.DBName + '|' + oldName + '}') == 0) break;
                        for (int i = 1; i <= 5; i++)
                        {
                            argReader.ReadLine();
                        }
                        count++;
                    }
                    argReader.Close();
                    readStream.Close();

                    writeStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenameUst, FileMode.Open, FileAccess.Write);
                    argWriter = new StreamWriter(writeStream);

                    // A block is 138 bytes: an 84-byte header, two 12-character numbers, two
                    // 3-character fields and a 12-character number, plus six two-byte line
                    // endings. This holds while Type and Major print in three characters or fewer.
                    writeStream.Seek(138 * count, SeekOrigin.Begin);

                    tr = '{' + mySet.ParentPen.DBName + '|' + mySet.DBName + '}';
                    int tr_count = System.Text.Encoding.UTF8.GetByteCount(tr);
                    tr = tr.PadRight((tr.Length + (42 * 2 - tr_count)));
                    argWriter.WriteLine(tr);

                    float tValue = (float)mySet.Value;
                    unsafe
                    {
                        byte* tValueArray = (byte*)&tValue;
                        tr = "";
                        for (int i = 1; i <= 4; i++)
                        {
                            // Each byte of the float is written as three decimal digits, giving 12
                            // characters. Example: bytes 7 and 200 are written as "007200".
                            tr = tr + ((*tValueArray).ToString()).PadLeft(3, '0');
                            tValueArray++;
                        }
                    }
                    argWriter.WriteLine(tr);

                    // Gister is encoded the same way, as four three-digit byte values.
                    float tValue1 = (float)mySet.Gister;
                    unsafe
                    {
                        byte* tValueArray = (byte*)&tValue1;
                        tr = "";
                        for (int i = 1; i <= 4; i++)
                        {
                            tr = tr + ((*tValueArray).ToString()).PadLeft(3, '0');
                            tValueArray++;
                        }
                    }
                    argWriter.WriteLine(tr);

                    // Type and Major are padded to three characters to keep the line width fixed.
                    tr = mySet.Type.ToString();
                    tr = tr.PadRight(3);
                    argWriter.WriteLine(tr);

                    tr = mySet.Major.ToString();
                    tr = tr.PadRight(3);
                    argWriter.WriteLine(tr);

                    // TimeOut is an int, and its four bytes are written as three digits each in
                    // memory order.
                    int tValue2 = mySet.TimeOut;
                    unsafe
                    {
                        byte* tValueArray = (byte*)&tValue2;
                        tr = "";
                        for (int i = 1; i <= 4; i++)
                        {
                            tr = tr + ((*tValueArray).ToString()).PadLeft(3, '0');
                            tValueArray++;
                        }
                    }
                    argWriter.WriteLine(tr);

                    argWriter.Flush();
                    argWriter.Close();
                    writeStream.Close();

                    // On a rename, the history file in the pen's subfolder moves to the new name,
                    // replacing any file already there.
                    if (mySet.DBName != oldName)
                    {
                        //history 
                        string fileReadName = DiscName + "\\DB\\" + Name + "\\" + mySet.ParentPen.DBName + "\\" + oldName + fileextUst;
                        string fileWriteName = DiscName + "\\DB\\" + Name + "\\" + mySet.ParentPen.DBName + "\\" + mySet.DBName + fileextUst;

                        if (File.Exists(fileReadName))
                        {
                            if (File.Exists(fileWriteName))
                            {
                                File.Delete(fileWriteName);
                            }

                            File.Move(fileReadName, fileWriteName);
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "Update()ust - " + e.Message;
                    if (argReader != null)
                    {
                        argReader.Close();
                    }

                    if (readStream != null)
                    {
                        readStream.Close();
                    }

                    if (argWriter != null)
                    {
                        argWriter.Close();
                    }
                    if (writeStream != null)
                    {
                        writeStream.Close();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Обновить сведения в файле настройви установки.
        /// </summary>
        /// <param name="DB1">Класс "Установки"</param>
        ///  <param name="oldName">Старое имя</param>
        public bool Update(PenClass.TrendClass mySet, string oldName)
        {
            // Writes the object's four-line block into trend.txt, replacing "{parent|oldName}" or
            // appending, and renames the .trd file when the name has changed.
            lock (this)
            {
                FileStream readStream = null;
                StreamReader argReader = null;

                FileStream writeStream = null;
                StreamWriter argWriter = null;
                try
                {
                    int count = 0;
                    readStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenameTrend, FileMode.OpenOrCreate, FileAccess.Read);
                    argReader = new StreamReader(readStream);

                    string tr;
                    while ((tr = argReader.ReadLine()) != null)
                    {
                        // Skips three lines after each non-matching header to move from block to
                        // block.
                        if (tr.IndexOf('{' + mySet.ParentPen.DBName + '|' + oldName + '}') == 0) break;
                        for (int i = 1; i <= 3; i++)
                        {
                            argReader.ReadLine();
                        }
                        count++;
                    }
                    argReader.Close();
                    readStream.Close();

                    writeStream = new FileStream(DiscName + "\\DB\\" + Name + "\\" + filenameTrend, FileMode.Open, FileAccess.Write);
                    argWriter = new StreamWriter(writeStream);

                    // A block is 119 bytes: an 84-byte header, a 12-character value, a 3-character
                    // type and a 12-character TimeTrend, plus four two-byte line endings.
                    writeStream.Seek(119 * count, SeekOrigin.Begin);

                    tr = '{' + mySet.ParentPen.DBName + '|' + mySet.DBName + '}';
                    int tr_count = System.Text.Encoding.UTF8.GetByteCount(tr);
                    tr = tr.PadRight((tr.Length + (42 * 2 - tr_count)));
                    argWriter.WriteLine(tr);

                    float tValue = (float)mySet.Value;
                    unsafe
                    {
                        byte* tValueArray = (byte*)&tValue;
                        tr = "";
                        for (int i = 1; i <= 4; i++)
                        {
                            tr = tr + ((*tValueArray).ToString()).PadLeft(3, '0');
                            tValueArray++;
                        }
                    }
                    argWriter.WriteLine(tr);

                    tr = mySet.Type.ToString();
                    tr = tr.PadRight(3);
                    argWriter.WriteLine(tr);

                    // TimeTrend's four bytes become three decimal digits each.
                    int tValue3 = mySet.TimeTrend;
                    unsafe
                    {
                        byte* tValueArray = (byte*)&tValue3;
                        tr = "";
                        for (int i = 1; i <= 4; i++)
                        {
                            tr = tr + ((*tValueArray).ToString()).PadLeft(3, '0');
                            tValueArray++;
                        }
                    }
                    argWriter.WriteLine(tr);

                    argWriter.Flush();
                    argWriter.Close();
                    writeStream.Close();

                    // When the name changed, the .trd history file moves to the new name.
                    if (mySet.DBName != oldName)
                    {
                        //history 
                        string fileReadName = DiscName + "\\DB\\" + Name + "\\" + mySet.ParentPen.DBName + "\\" + oldName + fileextTrend;
                        string fileWriteName = DiscName + "\\DB\\" + Name + "\\" + mySet.ParentPen.DBName + "\\" + mySet.DBName + fileextTrend;

                        if (File.Exists(fileReadName))
                        {
                            if (File.Exists(fileWriteName))
                            {
                                File.Delete(fileWriteName);
                            }

                            File.Move(fileReadName, fileWriteName);
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "Update()trd - " + e.Message;
                    if (argReader != null)
                    {
                        argReader.Close();
                    }

                    if (readStream != null)
                    {
                        readStream.Close();
                    }

                    if (argWriter != null)
                    {
                        argWriter.Close();
                    }
                    if (writeStream != null)
                    {
                        writeStream.Close();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// EventClass has no registry entry, so this only renames the .evt file in the current day
        /// folder when the name has changed, replacing any file with the new name.
        /// </summary>
        public bool Update(EventClass myEvent, string oldName)
        {
            lock (this)
            {
                try
                {
                    if (myEvent.DBName != oldName)
                    {
                        //history 
                        string fileReadName = DiscName + "\\DB\\" + Name + "\\" + oldName + fileextEvent;
                        string fileWriteName = DiscName + "\\DB\\" + Name + "\\" + myEvent.DBName + fileextEvent;

                        if (File.Exists(fileReadName))
                        {
                            if (File.Exists(fileWriteName))
                            {
                                File.Delete(fileWriteName);
                            }

                            File.Move(fileReadName, fileWriteName);
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "Update()evt - " + e.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Channal_class has no registry entry either, so this only renames the .rel file in the
        /// current day folder, replacing any existing target.
        /// </summary>
        public bool Update(PeriferalsClass.Channal_class myRele, string oldName)
        {
            lock (this)
            {
                try
                {
                    if (myRele.DBName != oldName)
                    {
                        //history 
                        string fileReadName = DiscName + "\\DB\\" + Name + "\\" + oldName + fileextRele;
                        string fileWriteName = DiscName + "\\DB\\" + Name + "\\" + myRele.DBName + fileextRele;

                        if (File.Exists(fileReadName))
                        {
                            if (File.Exists(fileWriteName))
                            {
                                File.Delete(fileWriteName);
                            }

                            File.Move(fileReadName, fileWriteName);
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "Update()rel - " + e.Message;
                    return false;
                }
            }
        }

        #endregion ОБНОВИТЬ СВЕДЕНИЯ В ФАЙЛЕ НАСТРОЙВИ КАНАЛОВ, УСТАВОК

        #region  ПОИСК

        /// <summary>
        /// Finds the first pen record, from the start or from where the last call stopped, whose
        /// date lies in [DT_start, DT_finish], whose value lies in [Value_start, Value_finish], and
        /// whose error code fits Err. It scans day folders in order, and the position is kept in
        /// myPen.DirIntS and myPen.iS between calls.
        /// </summary>
        public bool Search(PenClass myPen, DateTime DT_start, DateTime DT_finish, double Value_start, double Value_finish, byte Err, bool Next, out PenData PD)
        {
            // PD is returned with MinValue fields whenever nothing is found.
            PD = new PenData(DateTime.MinValue, double.MinValue, 0);
            // An empty date range fails before the lock is taken.
            if (DT_start > DT_finish)
            {
                CopyValue = 0;
                return false;
            }

            lock (this)
            {
                FileStream readStream = null;
                // A fresh search restarts progress; a continued search (Next) keeps it.
                if (!Next)
                {
                    CopyValue = 0;
                }

                try
                {
                    // Err only selects between two classes: 0 asks for records with error code 0,
                    // and 1 asks for records with a nonzero code.
                    if (Err > 1) Err = 1;

                    DirectoryInfo dir = new DirectoryInfo(DiscName + "\\DB\\" + ConfigurationName);
                    DirectoryInfo[] vsD = dir.GetDirectories();

                    if (vsD.Length == 0)
                    {
                        CopyValue = 0;
                        return false;
                    }

                    ArrayList FD = new ArrayList();

                    foreach (DirectoryInfo t in vsD)
                    {
                        FD.Add(t);
                    }

                    //сортировка архивов по возрастанию
                    ArrayList FD_Sort = new ArrayList();

                    while (FD.Count > 0)
                    {
                        DirectoryInfo min = (FD[0] as DirectoryInfo);
                        foreach (DirectoryInfo t in FD)
                        {
                            if (Convert.ToInt32(t.Name) < Convert.ToInt32(min.Name))
                            {
                                min = t;
                            }
                        }

                        FD_Sort.Add(min);

                        FD.Remove(min);
                    }

                    int[] FD_Dirs = new int[FD_Sort.Count];
                    for (int i = 0; i < FD_Sort.Count; i++)
                    {
                        FD_Dirs[i] = Convert.ToInt32((FD_Sort[i] as DirectoryInfo).Name);
                    }

                    int firstDirInd = 0;
                    int lastDirInd = FD_Sort.Count - 1;

                    int tDT_start = 0;
                    int tDT_finish = int.MaxValue;

                    // A DT_start of MinValue means no lower bound, so scanning starts at the
                    // oldest day. Otherwise it starts at the first day not earlier than DT_start,
                    // and no such day ends the search.
                    if (DT_start != DateTime.MinValue)
                    {
                        tDT_start = Convert.ToInt32(DT_start.ToString("yyMMdd"));

                        for (int i = 0; i < FD_Sort.Count; i++)
                        {
                            if (FD_Dirs[i] >= tDT_start)
                            {
                                firstDirInd = i;
                                break;
                            }
                            else
                            {
                                if (i == FD_Sort.Count - 1)
                                {
                                    CopyValue = 0;
                                    return false;
                                }
                            }
                        }
                    }

                    // A DT_finish of MinValue means no upper bound. Otherwise the last day not
                    // later than DT_finish ends the scan, and if every day is later the search
                    // fails.
                    if (DT_finish != DateTime.MinValue)
                    {
                        tDT_finish = Convert.ToInt32(DT_finish.ToString("yyMMdd"));

                        for (int i = FD_Sort.Count - 1; i >= 0; i--)
                        {
                            if (FD_Dirs[i] <= tDT_finish)
                            {
                                lastDirInd = i;
                                break;
                            }
                            else
                            {
                                if (i == 0)
                                {
                                    CopyValue = 0;
                                    return false;
                                }
                            }
                        }
                    }

                    int pos = 0;
                    // A fresh search starts at the first day in range. A continued one resumes at
                    // the first day not earlier than the day stored by the previous call.
                    if (!Next)
                    {
                        pos = firstDirInd;
                        myPen.DirIntS = FD_Dirs[pos];

                    }
                    else
                    {
                        for (int i = firstDirInd; i <= lastDirInd; i++)
                        {
                            if (FD_Dirs[i] >= myPen.DirIntS)
                            {
                                pos = i;
                                break;
                            }
                            if (i == lastDirInd)
                            {
                                CopyValue = 0;
                                return false;
                            }
                        }
                    }
                    // Records are read one at a time into this 15-byte buffer.
                    byte[] PenDataBuffer = new byte[L_pen];

                    for (int k = pos; k <= lastDirInd; k++)
                    {
                        if (FD_Dirs.Length > 0)
                        {
                            // Progress is the day index out of all days. Example: 5 day folders
                            // and k = 2 give 40.
                            CopyValue = (byte)(((k) * 100d) / (FD_Dirs.Length));
                        }

                        myPen.DirIntS = FD_Dirs[k];

                        if (readStream != null)
                        {
                            readStream.Close();
                        }
                        // A day without this pen's file is skipped, and the start offset resets
                        // for the next day. When it is the first day of the scan, pos moves along
                        // so that the next day computes its start from DT_start.
                        if (!File.Exists((FD_Sort[k] as DirectoryInfo).FullName + "\\" + myPen.DBName + fileextPen))
                        {
                            if (k == pos)
                            {
                                pos++;
                            }
                            myPen.iS = 0;
                            continue;
                        }
                        readStream = new FileStream((FD_Sort[k] as DirectoryInfo).FullName + "\\" + myPen.DBName + fileextPen, FileMode.Open, FileAccess.Read);

                        long start = 0;
                        long finish = 0;

                        // Only the first day of a fresh search seeks to DT_start. A continued
                        // search resumes at the offset stored in myPen.iS.
                        if ((!Next) && (k == pos))
                        {
                            if (DT_start == DateTime.MinValue)
                            {
                                start = 0;
                            }
                            else
                            {

                                // The scan starts at the first record at or after DT_start. A
                                // DT_start earlier than the file's data starts at 0, and one later
                                // than all of its data moves on to the next day.
                                if (!GetIndex(readStream, L_pen, DT_start, 1, out start))
                                {
                                    if (start == -1)
                                    {
                                        start = 0;
                                    }
                                    else
                                    {
                                        pos++;
                                        continue;
                                    }
                                }
                            }
                            myPen.iS = start;
                        }

                        // Every day except the last one in range is scanned to its end.
                        if ((DT_finish == DateTime.MinValue) || (k != lastDirInd))
                        {
                            finish = readStream.Length;
                        }
                        else
                        {
                            // On the last day the scan ends after the last record at or before
                            // DT_finish. When DT_finish precedes the file's data the day is
                            // skipped, and when it follows the data the whole file is scanned.
                            if (!GetIndex(readStream, L_pen, DT_finish, -1, out finish))
                            {
                                if (finish == -1)
                                {
                                    continue;
                                }
                                else
                                {
                                    finish = readStream.Length;
                                }
                            }
                            // Adding one record length makes the end exclusive while still
                            // including the last record in range.
                            finish = finish + L_pen;
                        }

                        readStream.Seek(myPen.iS, SeekOrigin.Begin);

                        unsafe
                        {
                            float tValue = 0;
                            byte* tValueArray = (byte*)&tValue; 
                            
                            while (myPen.iS < finish)
                            {
                                if (BreakFlag)
                                {
                                    readStream.Close();
                                    return BreakFlag;
                                }

                                readStream.Read(PenDataBuffer, 0, PenDataBuffer.Length);
                                // The offset moves past each record before it is tested, so after
                                // a match a Next call resumes with the following record.
                                myPen.iS += L_pen;

                                DateTime dt = new DateTime(2000 + PenDataBuffer[0], (int)PenDataBuffer[1],
                                                           (int)PenDataBuffer[2], (int)PenDataBuffer[3],
                                                           (int)PenDataBuffer[4], (int)PenDataBuffer[5]);

                                // A record dated after DT_finish ends the search with no match and
                                // progress at 100.
                                if ((DT_finish != DateTime.MinValue) && (dt > DT_finish))
                                {
                                    readStream.Close();
                                    CopyValue = 100;
                                    return false;
                                }

                                tValueArray = (byte*)&tValue;

                                for (int i = 0; i < 4; i++)
                                {
                                    *tValueArray = PenDataBuffer[6 + i];
                                    tValueArray++;
                                }

                                // A Value_finish of double.MinValue means no upper limit on the
                                // value.
                                if (Value_finish == double.MinValue)
                                {
                                    Value_finish = double.MaxValue;
                                }

                                if ((tValue >= Value_start) && (tValue <= Value_finish))
                                {
                                    byte Err1 = PenDataBuffer[14];

                                    // Err 0 accepts only error code 0. Err 1 accepts any nonzero
                                    // code except 190 and 191.
                                    if (((Err1 == Err) && (Err == 0)) || (((Err1 != 0)) && (Err == 1) && ((Err1 != 190) && (Err1 != 191))))
                                    {
                                        PD.DT = dt;
                                        PD.Value = tValue;
                                        PD.Error = Err1;

                                        readStream.Close();
                                        return true;
                                    }
                                }
                            }
                        }

                        // The next day is scanned from its first record.
                        myPen.iS = 0;

                        if (BreakFlag)
                        {
                            readStream.Close();
                            return BreakFlag;
                        }
                    }
                    if (readStream != null)
                    {
                        readStream.Close();
                    }
                    CopyValue = 100;
                    return false;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "Search() - " + e.Message;
                    if (readStream != null)
                    {
                        readStream.Close();
                    }

                    return false;
                }
            }
        }

        #endregion ПОИСК

        #region  ЭКСПОРТ, ИМПОРТ, ЗАПИСИ, УДАЛИТЬ 

        /// <summary>
        /// Экспортировать базу данных выбранные файлы и всю папку настроек в указанную папку назначения.
        /// </summary>
        /// <param name="Arhive">Массив имен элементов</param>
        /// <param name="Dest">Папка назначения</param>
        public bool CopyTo(ArhClass Arhive, string Dest)
        {
            // Progress and byte counters restart for every export.
            CopyValue = 0;

            DBAllSize = 0;
            DBCopedSize = 0;

            bool resFlag = true;

            // First pass: sums the stored sizes of the checked days, which CopyDir uses as 100
            // percent.
            foreach (ArhYear Y in Arhive.Year)
            {
                foreach (ArhMonth M in Y.Month)
                {
                    foreach (ArhDay D in M.tDay)
                    {
                        if (D.Checked)
                        {
                            DBAllSize += D.DayByteSize;
                        }
                    }
                }
            }

            try
            {
                if (!Directory.Exists(Dest))
                {
                    Directory.CreateDirectory(Dest);
                }

                // Name ends with the current day as yyMMdd, so its last six characters identify
                // the day folder being written.
                string curentDay = Name.Substring(Name.Length - 6);
                string tDirName = "";

                foreach (ArhYear Y in Arhive.Year)
                {
                    foreach (ArhMonth M in Y.Month)
                    {
                        foreach (ArhDay D in M.tDay)
                        {
                            // StopCopy ends the export with true, leaving the days copied so far
                            // in place.
                            if (StopCopy)
                            {
                                return true;
                            }

                            if (D.Checked)
                            {
                                // Compares the day folder's name, its last six path characters,
                                // with the current day.
                                tDirName = D.DayDir.FullName.Substring(D.DayDir.FullName.Length - 6);
                                if (tDirName.CompareTo(curentDay) == 0)
                                {
                                    // The current day is copied while holding this instance's
                                    // lock, so none of the write methods, which take the same
                                    // lock, can change its files during the copy. It gets no
                                    // marker file.
                                    lock (this)
                                    {
                                        if (!CopyDir(D.DayDir, Dest + "\\" + D.DayDir.Name))
                                        {
                                            resFlag = false;
                                        }
                                        continue;
                                    }
                                }

                                // Other days are copied without the lock, since nothing writes to
                                // them.
                                if (!CopyDir(D.DayDir, Dest + "\\" + D.DayDir.Name))
                                {
                                    resFlag = false;
                                }
                                else
                                {
                                    // After a successful copy, a one-byte file copyed.day (byte
                                    // 255) is left in the source day folder; File.Create
                                    // overwrites any earlier one.
                                    FileStream fs = File.Create(D.DayDir.FullName + "\\copyed.day");
                                    fs.WriteByte(byte.MaxValue);
                                    fs.Close();

                                }
                            }
                        }
                    }
                }
                return resFlag;
            }
            catch (Exception e)
            {
                LastErrorMsg = "CopyTo() - " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Скопировать каталог в указанный каталог назначения.
        /// </summary>
        /// <param name="Dir">Копируемый каталог</param>
        /// <param name="Dest">Каталог назначения</param>
        public bool CopyDir(DirectoryInfo Dir, string Dest)
        {
            // flag1 is the overall result. A failing subfolder sets it false, but copying of its
            // siblings continues.
            bool flag1 = true;
            bool flag2 = true;
            try
            {
                if (!Directory.Exists(Dest))
                {
                    Directory.CreateDirectory(Dest);
                }

                // Subfolders are copied first, recursively into matching subfolders of Dest.
                DirectoryInfo[] ds = Dir.GetDirectories();
                foreach (DirectoryInfo t in ds)
                {
                    if (StopCopy)
                    {
                        return true;
                    }

                    flag2 = CopyDir(t, Dest + "\\" + t.Name);
                    if (!flag2)
                    {
                        flag1 = false;
                    }
                }

                FileInfo[] fs = Dir.GetFiles();
                foreach (FileInfo t in fs)
                {
                    if (StopCopy)
                    {
                        return true;
                    }

                    // Existing target files are overwritten.
                    t.CopyTo(Dest + "\\" + t.Name, true);
                    if (DBAllSize > 0)
                    {
                        DBCopedSize += t.Length;
                        // Progress counts bytes copied against DBAllSize. Example: 3 MB copied out
                        // of 12 MB gives 25.
                        CopyValue = (byte)(((DBCopedSize)) * 100 / (DBAllSize));
                    }
                }
            }
            catch (Exception e)
            {
                LastErrorMsg = "CopyDir() - " + e.Message;
                flag1 = false;
            }

            return flag1;
        }

        /// <summary>
        /// Записать размер архива.
        /// </summary>
        public bool GetSize(string sName, out long Size)
        {
            // Reports the total size of DB\sName, which may be a configuration folder or a day
            // within one.
            lock (this)
            {
                Size = 0;
                try
                {
                    string dirname = DiscName + "\\DB\\" + sName;
                    DirectoryInfo di = new DirectoryInfo(dirname);
                    Size = GetDirSize(di);
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "GetSize()name - " + e.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Adds up file lengths recursively. Any exception ends the walk silently and returns the
        /// total reached so far.
        /// </summary>
        public long GetDirSize(DirectoryInfo Dir)
        {
            long Size = 0;

            try
            {
                DirectoryInfo[] dirs = Dir.GetDirectories();
                foreach (DirectoryInfo x in dirs)
                {
                    Size += GetDirSize(x);
                }

                FileInfo[] files = Dir.GetFiles();
                foreach (FileInfo x in files)
                {
                    Size += x.Length;
                }
            }
            catch
            {
            }
            return Size;
        }

        /// <summary>
        /// Удалить базу данных.
        /// </summary>
        /// <param name="Dir">Каталог назначения</param>
        public bool Del(string dbName)
        {
            // Deletes DB\dbName and everything inside it. A folder that does not exist counts as
            // success.
            lock (this)
            {
                string dirname = DiscName + "\\DB\\" + dbName;
                try
                {
                    if (Directory.Exists(dirname))
                    {
                        Directory.Delete(dirname, true);
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "Ошибка удаления архива " + dbName + ": " + e.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Удалить базу данных.
        /// </summary>
        /// <param name="Dir">Каталог назначения</param>
        public bool Del(ArhClass Arhive)
        {
            // Deletes the checked days of the archive tree and clears their Checked and Present
            // marks. The live day is emptied rather than removed.
            CopyValue = 0;

            // Formats the day being written the same way as the folder names, so it can be
            // compared with them.
            string curentDay = NowDate.ToString("yyMMdd");

            long tDBAllSize = 0;
            long tDBAllSizeTo = 0;

            // Sums the stored sizes of the checked days as the basis for progress.
            foreach (ArhYear Y in Arhive.Year)
            {
                foreach (ArhMonth M in Y.Month)
                {
                    foreach (ArhDay D in M.tDay)
                    {
                        if (D.Checked)
                        {
                            tDBAllSize += D.DayByteSize;
                        }
                    }
                }
            }

            try
            {
                foreach (ArhYear Y in Arhive.Year)
                {
                    foreach (ArhMonth M in Y.Month)
                    {
                        foreach (ArhDay D in M.tDay)
                        {
                            if (StopCopy)
                            {
                                return true;
                            }

                            if (D.Checked)
                            {
                                // Progress is raised before each day is deleted, so it reaches 100
                                // with the last checked day.
                                tDBAllSizeTo += D.DayByteSize;
                                if (tDBAllSize > 0)
                                {
                                    CopyValue = (byte)(tDBAllSizeTo * 100 / tDBAllSize);
                                }

                                // The current day's folder is removed and recreated empty under
                                // the lock, so writers keep a valid folder and never run during
                                // the swap.
                                if (D.DayDir.Name == curentDay)
                                {
                                    lock (this)
                                    {
                                        if (Directory.Exists(D.DayDir.FullName))
                                        {
                                            Directory.Delete(D.DayDir.FullName, true);
                                        }
                                        Directory.CreateDirectory(D.DayDir.FullName);
                                    }
                                }
                                else if (Directory.Exists(D.DayDir.FullName))
                                {
                                    Directory.Delete(D.DayDir.FullName, true);
                                }

                                // The day is marked as no longer selected and no longer present,
                                // so the archive view can update.
                                D.Checked = false;
                                D.Present = false;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                LastErrorMsg = "Удаление архива - " + e.Message;
                return false;
            }
        }

        #endregion ЭКСПОРТ, ИМПОРТ, ЗАПИСИ, УДАЛИТЬ


        /// <summary>
        /// Removes the day folder of this configuration with the earliest creation time, but only
        /// when there are at least two, so one day folder always remains.
        /// </summary>
        public bool DelOldDay()
        {
            lock(this)
            {
				try
				{
					DirectoryInfo dir = new DirectoryInfo(DiscName + "\\DB\\" + ConfigurationName);
					DirectoryInfo[] vsD = dir.GetDirectories();
					if(vsD.Length > 1)
					{
						DateTime t = vsD[0].CreationTime;
						DirectoryInfo t1 = vsD[0];
						
						foreach(DirectoryInfo t3 in vsD)
						{
							// Compares file-system creation times, not folder names. On a tie the
							// first folder listed is kept as the candidate.
							if(t3.CreationTime < t)
							{
								t = t3.CreationTime;
								t1 = t3;
							}
						}
						// Deletes that folder recursively with everything in it.
						t1.Delete(true);
					}
					return true;
				}
				catch(Exception e)
				{
					LastErrorMsg = "Удаление архива - " + e.Message;
					return false;
				}
            }
        }

        #endregion ПОДПРОГРАММЫ


        #region ВСПОМОГАТЕЛЬНЫЕ ПОДПРОГРАММЫ

        /// <summary>
        /// Проверить соответствие DT записи по индексу k. Длина записи L_set.
        /// </summary>
        /// <param name="k">Индекс записи (с какого байта начинается запись в файле)</param>
        /// <param name="DT">Проверяемая дата</param>
        /// <param name="r">Если r = 0, то DT равна дате записи с индексом k</param>
        private bool CheckDT(FileStream readStream, long k, DateTime DT, out byte r)
        {
            // Compares the date stored at offset k with DT. r becomes 0 when they match, 1 when DT
            // is earlier and 2 when DT is later. Year to minute are compared in order and only
            // until r is set, while a differing second always sets r.
            lock (this)
            {
                r = 0;

                try
                {
                    readStream.Seek(k, SeekOrigin.Begin);
                    byte[] bufRDT = new byte[6];
                    readStream.Read(bufRDT, 0, bufRDT.Length);

                    // The stored year byte is an offset from 2000.
                    if (2000 + bufRDT[0] != DT.Year)
                    {
                        r = (byte)(Convert.ToByte(DT.Year > (2000 + bufRDT[0])) + 1);
                    }
                    if ((bufRDT[1] != DT.Month) && (r == 0))
                    {
                        r = (byte)(Convert.ToByte(DT.Month > bufRDT[1]) + 1);
                    }
                    if ((bufRDT[2] != DT.Day) && (r == 0))
                    {
                        r = (byte)(Convert.ToByte(DT.Day > bufRDT[2]) + 1);
                    }
                    if ((bufRDT[3] != DT.Hour) && (r == 0))
                    {
                        r = (byte)(Convert.ToByte(DT.Hour > bufRDT[3]) + 1);
                    }
                    if ((bufRDT[4] != DT.Minute) && (r == 0))
                    {
                        r = (byte)(Convert.ToByte(DT.Minute > bufRDT[4]) + 1);
                    }
                    // The seconds comparison does not check r, so its result replaces any earlier
                    // one whenever the seconds differ.
                    if (bufRDT[5] != DT.Second)
                    {
                        r = (byte)(Convert.ToByte(DT.Second > bufRDT[5]) + 1);
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "CheckDT() " + e.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Проверить соответствие DT записи по индексу k. Длина записи L_set. DT2 - найденая дата.
        /// </summary>
        /// <param name="k">Индекс записи (с какого байта начинается запись в файле)</param>
        /// <param name="DT">Проверяемая дата</param>
        /// <param name="r">Если r = 0, то DT равна дате записи с индексом k</param>
        private bool CheckDT(FileStream readStream, long k, DateTime DT1, out DateTime DT2, out byte r)
        {
            // Reads the date at offset k into DT2 and sets r to 0 when it equals DT1, 1 when DT1
            // is earlier and 2 when DT1 is later. The ring-position search in GetIndex uses it.
            lock (this)
            {
                r = 0;
                DT2 = DateTime.MinValue;

                int hour = 0;
                int minute = 0;
                int second = 0;
                int day = 0;
                int month = 0;
                int year = 0;

                try
                {
                    readStream.Seek(k, SeekOrigin.Begin);
                    byte[] bufRDT = new byte[6];
                    readStream.Read(bufRDT, 0, bufRDT.Length);

                    hour = bufRDT[3];
                    minute = bufRDT[4];
                    second = bufRDT[5];
                    year = 2000 + bufRDT[0];
                    month = (bufRDT[1]);
                    day = (bufRDT[2]);

                    // Bytes that do not form a valid date throw here, and the method returns
                    // false.
                    DT2 = new DateTime(year, month, day, hour, minute, second);
                    if (DT1 != DT2)
                    {
                        r = (byte)(Convert.ToByte(DT1 > DT2) + 1);
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "CheckDT() " + e.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Получить дату и ошибку измерения по индексу k. Длина записи L_set.
        /// </summary>
        /// <param name="readstream">Поток базы данных</param>
        /// <param name="k">Индекс записи (с какого байта начинается запись в файле)</param>
        /// <param name="L">Длина записи в файле базы данных</param>
        /// <param name="DT">Возвращаемая дата</param> 
        /// <param name="ERR">Возвращаемая ошибка измерения</param>
        private bool GetDT(FileStream readStream, long k, byte L, out DateTime DT, out byte Err)
        {
            // Reads the whole L-byte record at offset k and returns its date and its last byte.
            // For pen records that is byte 14, the error code; for 7-byte records it is the state
            // byte.
            lock (this)
            {
                DT = DateTime.MinValue;
                Err = 0;

                try
                {
                    readStream.Seek(k, SeekOrigin.Begin);
                    byte[] bufRDT = new byte[L];
                    readStream.Read(bufRDT, 0, bufRDT.Length);

                    // A record holding an invalid date, such as a zero month, throws here, and the
                    // method returns false with the reason stored in LastErrorMsg.
                    DT = new DateTime(2000 + bufRDT[0], (int)bufRDT[1], (int)bufRDT[2],
                   (int)bufRDT[3], (int)bufRDT[4], (int)bufRDT[5]);

                    // L must be the file's record length, or the byte returned will not be the
                    // record's last byte.
                    Err = bufRDT[L - 1];
                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "GetDT() " + e.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Получить дату и ошибку измерения по индексу k. Длина записи L_set.
        /// </summary>
        /// <param name="readstream">Поток базы данных</param>
        /// <param name="k">Индекс записи (с какого байта начинается запись в файле)</param>
        /// <param name="DT">Возвращаемая дата</param> 
        private bool GetDT(FileStream readStream, long k, out DateTime DT)
        {
            // Reads only the six date bytes at offset k. The binary searches and the merge in
            // AddBlockF use it to read first, last and probed dates.
            lock (this)
            {
                DT = DateTime.MinValue;

                try
                {
                    readStream.Seek(k, SeekOrigin.Begin);
                    byte[] bufRDT = new byte[6];
                    readStream.Read(bufRDT, 0, bufRDT.Length);

                    // Reading past the end leaves the buffer zero, which makes the month 0 and the
                    // constructor throw, so an offset at or after the end returns false.
                    DT = new DateTime(2000 + bufRDT[0], (int)bufRDT[1], (int)bufRDT[2],
                    (int)bufRDT[3], (int)bufRDT[4], (int)bufRDT[5]);

                    return true;
                }
                catch (Exception e)
                {
                    LastErrorMsg = "GetDT() " + e.Message;
                    return false;
                }
            }
        }


        #endregion ВСПОМОГАТЕЛЬНЫЕ ПОДПРОГРАММЫ
    }
}
