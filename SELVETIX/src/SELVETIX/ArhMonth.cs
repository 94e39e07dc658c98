/*
 * One month of an archive year. It lists the archive folders whose names begin with the year and
 * month, sets the month's name and length, and creates one ArhDay per calendar day while adding up
 * their sizes.
 */
namespace SELVETIX
{
  public class ArhMonth
  {
    public SELVETIX.ArhYear ParentYear;
    public int MonthId;
    public string Month = "";
    public System.IO.DirectoryInfo[] Dirs;
    public System.Collections.ArrayList tDay;
    public bool Checked = false;
    public double MonthMBSize = 0.0;
    public int SelectedDayId = -1;
    public int DayCount = 31;
    /// <summary>
    /// Returns the ArhDay at SelectedDayId. It returns null when nothing is selected (-1) or when
    /// the index is past the month's days, such as the month cell 31.
    /// </summary>
    public SELVETIX.ArhDay SelectedDay
    {
      get
      {
        if(SelectedDayId < 0)
          return null;
        if (tDay.Count > SelectedDayId)
          return (SELVETIX.ArhDay)tDay[SelectedDayId];
        else
          return null;
      }
    }
 
    public ArhMonth(SELVETIX.ArhYear ParentYear, int MonthId)
    {
      this.ParentYear = ParentYear; 
      this.MonthId = MonthId;
      this.tDay = new System.Collections.ArrayList();
      // Dirs must be assigned before the days are built, because every ArhDay searches it.
      this.Dirs = ParentYear.Parent.ArhDir.GetDirectories(ParentYear.YearId.ToString("00") + MonthId.ToString("00") + "*");
      // A MonthId outside 1-12 keeps the empty name and the default of 31 days.
      switch (MonthId)
      {
        case 1:
          this.Month = "ЯНВАРЬ";
          DayCount = 31;
          break;
        case 2:
          this.Month = "ФЕВРАЛЬ";
          DayCount = 28;
          // Leap test on the two-digit year. 24/4 floors to 6 and 6*4 is 24, so February gets 29
          // days; 23 gives 5*4 = 20, so it gets 28.
          double tmpCount = (double)ParentYear.YearId/4;
          tmpCount = System.Math.Floor(tmpCount);
          if (tmpCount*4 == ParentYear.YearId)
            DayCount = 29;
          break;
        case 3:
          this.Month = "МАРТ";
          DayCount = 31;
          break;
        case 4:
          this.Month = "АПРЕЛЬ";
          DayCount = 30;
          break;
        case 5:
          this.Month = "МАЙ";
          DayCount = 31;
          break;
        case 6:
          this.Month = "ИЮНЬ";
          DayCount = 30;
          break;
        case 7:
          this.Month = "ИЮЛЬ";
          DayCount = 31;
          break;
        case 8:
          this.Month = "АВГУСТ";
          DayCount = 31;
          break;
        case 9:
          this.Month = "СЕНТЯБРЬ";
          DayCount = 30;
          break;
        case 10:
          this.Month = "ОКТЯБРЬ";
          DayCount = 31;
          break;
        case 11:
          this.Month = "НОЯБРЬ";
          DayCount = 30;
          break;
        case 12:
          this.Month = "ДЕКАБРЬ";
          DayCount = 31;
          break;
      }
    
      // tDay index i-1 holds day i. Sizes are summed in decimal megabytes (bytes divided by
      // 1,000,000).
      MonthMBSize = 0;
      SELVETIX.ArhDay tmpDay;
      for (int i = 1; i <= DayCount; i++)
      {
        tmpDay = new ArhDay(this, i);
        MonthMBSize += tmpDay.DayByteSize / 1000000.0;
        tDay.Add(tmpDay);
      }
    }
  }
}
