/*
 * One archive year. From the archive folders whose names begin with the two-digit year, it creates
 * one ArhMonth per distinct month number, then sorts the months ascending and selects the first.
 */
namespace SELVETIX
{
  public class ArhYear
  {
    public SELVETIX.ArhClass Parent;
    public int YearId;
    public string Year = "";
    public System.IO.DirectoryInfo[] Dirs;
    public System.Collections.ArrayList Month;
    public int SelectedMonthId = -1;
    public SELVETIX.ArhMonth SelectedMonth
    {
      get
      {
        if (SelectedMonthId >= 0 && Month.Count > SelectedMonthId)
          return (SELVETIX.ArhMonth)Month[SelectedMonthId];
        else
          return null;
      }
    }
 
    public ArhYear(SELVETIX.ArhClass Parent, int YearId)
    {
      this.Parent = Parent;
      this.YearId = YearId;
      this.Year = "20" + YearId.ToString("00");
      this.Month = new System.Collections.ArrayList();
      this.Dirs = Parent.ArhDir.GetDirectories(YearId.ToString("00") + "*");
       int tmpY = 0;
      bool AccessY = false;
      foreach (System.IO.DirectoryInfo Dir in Dirs)
      {
        try
        {
          // Characters 3-4 of the name are the month. An unreadable value leaves tmpY at the
          // previous folder's month (0 at the start).
          tmpY = System.Convert.ToInt32(Dir.Name.Substring(2, 2));
        }
        catch
        {
        }
        AccessY = true;
        foreach (SELVETIX.ArhMonth tmpYear in Month)
        {

          if (tmpY == tmpYear.MonthId)
          {
              AccessY = false;
            break;
          }
        }
        if (AccessY)
        {
          // Stays -1 for a year without folders. SelectedMonth then returns null, and
          // ArhClass.KeyPress does nothing.
          SelectedMonthId = 0;
          Month.Add(new SELVETIX.ArhMonth(this, tmpY));
        }
      }
      if (SelectedMonthId >= 0)
      {
        System.Collections.ArrayList TmpMonth = Month;
        Month = new System.Collections.ArrayList();
        // The same selection sort as in ArhClass: each pass moves the smallest remaining MonthId.
        while (TmpMonth.Count > 0)
        {
          SELVETIX.ArhMonth SmathiestMonth = TmpMonth[0] as SELVETIX.ArhMonth;
          foreach (SELVETIX.ArhMonth TmpM in TmpMonth)
          {
            if (TmpM.MonthId < SmathiestMonth.MonthId)
              SmathiestMonth = TmpM;
          }
          Month.Add(SmathiestMonth);
          TmpMonth.Remove(SmathiestMonth);
        }
      }
    }
  }
}
