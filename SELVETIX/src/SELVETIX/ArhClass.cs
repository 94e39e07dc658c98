/*
 * Builds an in-memory tree of an archive folder under StorageDir\DB. ArhClass groups the folder's
 * subdirectories by year, each ArhYear groups them by month, and each ArhMonth creates one ArhDay
 * per calendar day. Subdirectory names start with a two-digit year, month and day, and every level
 * is sorted ascending with its first entry selected. The constructor also derives FirstDay and
 * LastDay labels for the archive's range. KeyPress moves a day cursor over a seven-column calendar
 * layout, crossing into neighbouring months and years, and toggles day check marks.
 */
namespace SELVETIX
{
  public class ArhClass
  {
    public string ArhName = "";
    public System.IO.DirectoryInfo ArhDir;
    public System.IO.DirectoryInfo[] ArhDirs;
    public System.Collections.ArrayList Year;
    public string FirstDay = "";
    public string LastDay = "";
    public int SelectedYearId = -1;
    /// <summary>
    /// Returns the year at SelectedYearId, or null when that index is not below Year.Count.
    /// </summary>
    public SELVETIX.ArhYear SelectedYear
    {
      get
      {
        if (Year.Count > SelectedYearId)
          return (SELVETIX.ArhYear)Year[SelectedYearId];
        else
          return null;
      }
    }

    public ArhClass(string ArhName)
    {
      this.ArhName = ArhName;
      ArhDir = new System.IO.DirectoryInfo(Variables.Constants_Enums.StorageDir + "\\DB\\" + ArhName);
      // All subdirectories are read once here. ArhYear and ArhMonth take their own narrower
      // listings of ArhDir.
      ArhDirs = ArhDir.GetDirectories();
      Year = new System.Collections.ArrayList();
    int tmpY = 0;
    bool AccessY = false;
      foreach (System.IO.DirectoryInfo Dir in ArhDirs) {
        try
        {
					// The first two characters of the name are the year. If they cannot be read as
					// a number, tmpY keeps the previous directory's year (0 at the start), so the
					// directory is grouped with that year.
					tmpY = System.Convert.ToInt32(Dir.Name.Substring(0, 2));
        }
        catch{}

        AccessY = true;
        foreach (SELVETIX.ArhYear tmpYear in this.Year)
        {

          // Several directories share a year, so an ArhYear is created only for the first of them.
          if (tmpY == tmpYear.YearId)
          {
              AccessY = false;
            break;
          }
        }
        if (AccessY)
        {
          // SelectedYearId stays -1 when the archive has no subdirectories. In that case the
          // sorting and the range labels below are skipped.
          SelectedYearId = 0;
          this.Year.Add(new SELVETIX.ArhYear(this, tmpY));
        }
      }
      if (SelectedYearId >= 0)
      {
        System.Collections.ArrayList TmpYear = Year;
        Year = new System.Collections.ArrayList();
        // Selection sort into a new list: each pass moves the smallest remaining YearId, so Year
        // ends in ascending order.
        while (TmpYear.Count > 0)
        {
          SELVETIX.ArhYear SmathiestYear = TmpYear[0] as SELVETIX.ArhYear;
          foreach (SELVETIX.ArhYear TmpYear_I in TmpYear)
          {
            if (TmpYear_I.YearId < SmathiestYear.YearId)
              SmathiestYear = TmpYear_I;
          }
          Year.Add(SmathiestYear);
          TmpYear.Remove(SmathiestYear);
        }
        // SelectedYear is now the earliest year and its SelectedMonth the earliest month, so
        // FirstDay starts at the first present day there. If no day is present, the day part is
        // left out.
        foreach (SELVETIX.ArhDay Day in SelectedYear.SelectedMonth.tDay)
        {
          if (Day.Present)
          {
            FirstDay = Day.DayId.ToString("00") + "/";
            break;
          }
        }
        // Labels read day/month/20year. For example, day 5 of month 4 in year 23 gives 05/04/2023.
        FirstDay += SelectedYear.SelectedMonth.MonthId.ToString("00") + "/20" + SelectedYear.YearId.ToString("00");

        SELVETIX.ArhYear LastYear = Year[Year.Count - 1] as SELVETIX.ArhYear;
        SELVETIX.ArhMonth LastMonth = LastYear.Month[LastYear.Month.Count - 1] as SELVETIX.ArhMonth;
        // There is no break here, so LastDay ends up as the last present day of the latest month.
        foreach (SELVETIX.ArhDay Day in LastMonth.tDay)
        {
          if (Day.Present)
          {
            LastDay = Day.DayId.ToString("00") + "/";
          }
        }
        LastDay += LastMonth.MonthId.ToString("00") + "/20" + LastYear.YearId.ToString("00");
      }
    }

    /// <summary>
    /// The finalizer and Dispose both drop the directory references and empty Year. Dispose also
    /// keeps the finalizer from running afterwards.
    /// </summary>
    ~ArhClass()
    {
      Dispose();
    }
    
    public void Dispose()
    {
      ArhDirs = null;
      ArhDir = null;
      if (Year != null)
        Year.Clear();
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// SelectedDayId is a 0-based index into tDay (day number minus 1), laid out in rows of seven:
    /// 0-6, 7-13, 14-20, 21-27 and 28-30. Index 31 acts as a whole-month cell with no ArhDay, so
    /// SelectedDay is null there.
    /// </summary>
    public void KeyPress(System.Windows.Forms.Keys key)
    {
      if (SelectedYearId >= 0 && SelectedYear.SelectedMonthId >= 0)
      {
        // The first key after construction only places the cursor on index 0, whatever that key
        // is.
        if (SelectedYear.SelectedMonth.SelectedDayId < 0)
        {
          SelectedYear.SelectedMonth.SelectedDayId = 0;
            if (SelectedYear.SelectedMonth.SelectedDay != null)
          {
            SelectedYear.SelectedMonth.SelectedDay.Selected = true;
          }
          return;
        }
        if (SelectedYear.SelectedMonth.SelectedDay != null)
        {
          // The old day is unmarked before the move, because the move can switch to another month
          // or year, whose day is then marked at the end.
          SelectedYear.SelectedMonth.SelectedDay.Selected = false;
        }

        switch (key)
        {
          case System.Windows.Forms.Keys.Left:
            SelectedYear.SelectedMonth.SelectedDayId--;
            switch(SelectedYear.SelectedMonth.SelectedDayId)
            {
              // These values are reached by leaving the first column of a row. The cursor then
              // goes to the first day of the previous month, or to the first day of the first
              // month of the previous year, or stays put when already in the very first month.
              case -1:
              case 6:
              case 13:
              case 20:
              case 27:
                if (SelectedYear.SelectedMonthId - 1 >= 0)
                {
                  SelectedYear.SelectedMonthId--;
                  SelectedYear.SelectedMonth.SelectedDayId = 0;
                }
                else
                {
                  if (SelectedYearId - 1 >= 0)
                  {
                    SelectedYearId--;
                    SelectedYear.SelectedMonthId = 0;
                    SelectedYear.SelectedMonth.SelectedDayId = 0;
                  }
                  else
                  {
                    SelectedYear.SelectedMonth.SelectedDayId++;
                  }
                }
                break;
              default:
                // Leaving index 31 to the left lands on the last real day. For example, in a
                // 30-day month 31 becomes 30, which is clamped to 29.
                if (SelectedYear.SelectedMonth.SelectedDayId >= SelectedYear.SelectedMonth.tDay.Count)
                {
                  SelectedYear.SelectedMonth.SelectedDayId = SelectedYear.SelectedMonth.tDay.Count - 1;
                }
                break;
            }
            break;
          case System.Windows.Forms.Keys.Right:
            SelectedYear.SelectedMonth.SelectedDayId++;
            switch (SelectedYear.SelectedMonth.SelectedDayId)
            {
              // Leaving the last column of a row, or moving past index 31, goes to the first day
              // of the next month, or of the first month of the next year. At the last month the
              // move is undone.
              case 7:
              case 14:
              case 21:
              case 28:
              case 32:
                if (SelectedYear.Month.Count > SelectedYear.SelectedMonthId + 1)
                {
                  SelectedYear.SelectedMonthId++;
                  SelectedYear.SelectedMonth.SelectedDayId = 0;
                }
                else
                {
                  if (Year.Count > SelectedYearId + 1)
                  {
                    SelectedYearId++;
                    SelectedYear.SelectedMonthId = 0;
                    SelectedYear.SelectedMonth.SelectedDayId = 0;
                  }
                  else
                  {
                    SelectedYear.SelectedMonth.SelectedDayId--;
                  }
                }
                break;
              default:
                // Past the last real day the cursor jumps to the month cell 31; for example, in a
                // 30-day month, moving right from 29 gives 31. In a 28-day month, 27 to 28 is
                // caught by the row-edge case instead.
                if (SelectedYear.SelectedMonth.SelectedDayId >= SelectedYear.SelectedMonth.tDay.Count)
                {
                  SelectedYear.SelectedMonth.SelectedDayId = 31;
                }
                break;
            }
            break;
          case System.Windows.Forms.Keys.Up:
            SelectedYear.SelectedMonth.SelectedDayId -= 7;
            break;
          case System.Windows.Forms.Keys.Down:
            SelectedYear.SelectedMonth.SelectedDayId += 7;
            break;
          case System.Windows.Forms.Keys.F1:
          case System.Windows.Forms.Keys.F9:
            if (SelectedYear.SelectedMonth.SelectedDay != null)
            {
              if (SelectedYear.SelectedMonth.SelectedDay.Present)
              {
                SelectedYear.SelectedMonth.SelectedDay.Checked = !SelectedYear.SelectedMonth.SelectedDay.Checked;
              }
            }
            else
            {
              // On the month cell, F1 and F9 toggle each present day individually, so days that
              // were already checked become unchecked.
              if (SelectedYear.SelectedMonth.SelectedDayId == 31)
              {
                foreach (SELVETIX.ArhDay Day in SelectedYear.SelectedMonth.tDay)
                {
                  if (Day.Present)
                  {
                    Day.Checked = !Day.Checked;
                  }
                }
              }
            }
            break;
        }

        // Up and Down move by a whole row and then clamp: anything past the last real day goes to
        // 31, anything below 0 goes to 0. For example, 25 Down in a 30-day month gives 32, which
        // becomes 31.
        if (key == System.Windows.Forms.Keys.Up || key == System.Windows.Forms.Keys.Down)
        {
          if (SelectedYear.SelectedMonth.SelectedDayId >= SelectedYear.SelectedMonth.tDay.Count)
          {
            SelectedYear.SelectedMonth.SelectedDayId = 31;
          }
          if (SelectedYear.SelectedMonth.SelectedDayId < 0)
          {
            SelectedYear.SelectedMonth.SelectedDayId = 0;
          }
          if (SelectedYear.SelectedMonth.SelectedDayId > 31)
          {
            SelectedYear.SelectedMonth.SelectedDayId = 31;
          }
        }

        if (SelectedYear.SelectedMonth.SelectedDay != null)
        {
          SelectedYear.SelectedMonth.SelectedDay.Selected = true;
        }
      }
    }
  }
}
