/*
 * One calendar day of an archive month. It is present when the month's directory list holds a
 * folder named with the two-digit year, month and day; it then records that folder and its total
 * size.
 */
namespace SELVETIX
{
  public class ArhDay
  {
    public SELVETIX.ArhMonth ParentMonth;
    public bool Present = false;
    public int DayId;
    /// <summary>
    /// Задается в архиваторе
    /// </summary>
    public bool Selected = false;
    /// <summary>
    /// Задается в архиваторе
    /// </summary>
    public bool Checked = false;
    /// <summary>
    /// Копирован
    /// </summary>
    public bool Copyed = false;
    public long DayByteSize = 0;
    public System.IO.DirectoryInfo DayDir;
 
    public ArhDay(SELVETIX.ArhMonth ParentMonth, int DayId)
    {
      this.ParentMonth = ParentMonth;
      this.DayId = DayId;
      // ParentMonth.Dirs must be set before days are created. For example, year 23, month 4, day 5
      // looks for a folder named 230405.
      foreach(System.IO.DirectoryInfo Dir in ParentMonth.Dirs)
      {
        if (Dir.Name == ParentMonth.ParentYear.YearId.ToString("00") + ParentMonth.MonthId.ToString("00") + DayId.ToString("00"))
        {
          Present = true;
          DayDir = Dir;
          DayByteSize = GetDirSize(Dir);
        }
      }
    }

    /// <summary>
    /// Sums file lengths through all nested folders. A folder that fails to list keeps what was
    /// summed before the failure, and a file named copyed.day at any depth sets Copyed.
    /// </summary>
    public long GetDirSize(System.IO.DirectoryInfo Dir)
    {
      long tmpSize = 0;
      try
      {
        System.IO.DirectoryInfo[] Dirs = Dir.GetDirectories();
        foreach (System.IO.DirectoryInfo DIr in Dirs)
        {
          tmpSize += GetDirSize(DIr);
        }
        System.IO.FileInfo[] Files = Dir.GetFiles();
        foreach (System.IO.FileInfo File in Files)
        {
          tmpSize += File.Length;
          if (File.Name == "copyed.day")
            this.Copyed = true;
        }
      }
      catch
      {
      }
      return tmpSize;
    }
  }
}
