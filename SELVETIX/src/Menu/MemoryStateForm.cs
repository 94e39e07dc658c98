/*
 * Shows the device's total and free memory and a list of either archive folders under \Storage
 * Card\DB or numbered report folders of the current project, each with its size in MB. Show(bool)
 * picks the mode and sets ReCalc, so the next Paint rebuilds the list; every Paint refreshes the
 * two memory labels and starts a 2-second timer that keeps them current. Keys move the selection
 * or close the form. In archive mode Enter opens CopyForm. In report mode Enter asks for
 * confirmation, checks space on \Hard Disk, copies Report.rmt there and logs an event. ReSaveOk
 * and BreakCopy are set only by callbacks handed to the message and info boxes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using MenuVALMETRA;
using DrawingVALMETRA;
using System.IO;
using System.Threading;
using OpenNETCF.IO;

namespace Menu
{
public class MemoryStateForm : Form
{ 
  private System.Windows.Forms.Label label1;
  public System.Windows.Forms.ListBox ArhiveList;
  private System.Windows.Forms.Label label2;
  private System.Windows.Forms.Label ALL;
  private System.Windows.Forms.Label FREE;
  private System.Windows.Forms.Timer timer1;
  private System.Windows.Forms.Label ListCaption;
  private System.Windows.Forms.Label label3;

  /// <summary>
  /// Created once in the constructor with this form passed in; shown on Enter in archive mode.
  /// </summary>
  private ArhivCopySelForm CopyForm = null;
   /// <summary>
   /// Set by Show; Paint rebuilds the list only while it is true and clears it first, so later
   /// repaints only refresh the memory labels.
   /// </summary>
   public bool ReCalc = false;
  /// <summary>
  /// Cleared before the confirmation dialog and read after it; only the ReSave callback sets it, so
  /// the copy goes ahead only if the dialog invoked that callback.
  /// </summary>
  private bool ReSaveOk = false;
   /// <summary>
   /// Cleared just before the report copy; only the BreakC callback given to InfoBox sets it.
   /// </summary>
   private bool BreakCopy = false;
  private void ReSave() { ReSaveOk = true; }
  private void BreakC() { BreakCopy = true; }

  /// <summary>
  /// Holds folder-name strings in archive mode and report folder numbers as ints in report mode; it
  /// is cleared on every rebuild, so the two kinds never mix.
  /// </summary>
  public ArrayList DirList = new ArrayList();
  // Folder number of each report row, kept in list row order.
  private ArrayList RowDirList = new ArrayList();
  /// <summary>
  /// List index of the row for the current project's archive, taken from Items.Add; it keeps its
  /// old value when no folder matches PrjName.
  /// </summary>
  public int CurARHID = 0;
  private bool Arh = true;
  public MemoryStateForm()
  {
   InitializeComponent();
   CopyForm = new ArhivCopySelForm(this);
  }

  /// <summary>
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose(bool disposing)
  {   
   base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
   this.ArhiveList = new System.Windows.Forms.ListBox();
   this.label1 = new System.Windows.Forms.Label();
   this.label2 = new System.Windows.Forms.Label();
   this.ALL = new System.Windows.Forms.Label();
   this.FREE = new System.Windows.Forms.Label();
   this.ListCaption = new System.Windows.Forms.Label();
   this.timer1 = new System.Windows.Forms.Timer();
   this.label3 = new System.Windows.Forms.Label();
   // 
   // ArhiveList
   // 
   this.ArhiveList.Items.Add("AAA");
   this.ArhiveList.Items.Add("aa1");
   this.ArhiveList.Location = new System.Drawing.Point(7, 87);
   this.ArhiveList.Size = new System.Drawing.Size(280, 306);
   // 
   // label1
   // 
   this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
   this.label1.Location = new System.Drawing.Point(5, 26);
   this.label1.Size = new System.Drawing.Size(76, 20);
   this.label1.Text = "Всего : ";
   // 
   // label2
   // 
   this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
   this.label2.Location = new System.Drawing.Point(5, 43);
   this.label2.Size = new System.Drawing.Size(76, 20);
   this.label2.Text = "Свободно : ";
   // 
   // ALL
   // 
   this.ALL.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
   this.ALL.ForeColor = System.Drawing.Color.MediumBlue;
   this.ALL.Location = new System.Drawing.Point(86, 26);
   this.ALL.Size = new System.Drawing.Size(201, 20);
   this.ALL.Text = "0 байт";
   // 
   // FREE
   // 
   this.FREE.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
   this.FREE.ForeColor = System.Drawing.Color.Green;
   this.FREE.Location = new System.Drawing.Point(86, 43);
   this.FREE.Size = new System.Drawing.Size(201, 20);
   this.FREE.Text = "0 байт";
   // 
   // ListCaption
   // 
   this.ListCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
   this.ListCaption.Location = new System.Drawing.Point(5, 64);
   this.ListCaption.Size = new System.Drawing.Size(276, 20);
   this.ListCaption.Text = "Занято архивами, Мб:";
   // 
   // timer1
   // 
   this.timer1.Interval = 2000;
   this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
   // 
   // label3
   // 
   this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
   this.label3.ForeColor = System.Drawing.Color.Black;
   this.label3.Location = new System.Drawing.Point(5, 5);
   this.label3.Size = new System.Drawing.Size(276, 20);
   this.label3.Text = "Состояние памяти";
   // 
   // MemoryStateForm
   // 
   this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
   this.ClientSize = new System.Drawing.Size(294, 400);
   this.ControlBox = false;
   this.Controls.Add(this.label3);
   this.Controls.Add(this.FREE);
   this.Controls.Add(this.ALL);
   this.Controls.Add(this.label2);
   this.Controls.Add(this.label1);
   this.Controls.Add(this.ArhiveList);
   this.Controls.Add(this.ListCaption);
   this.MaximizeBox = false;
   this.MinimizeBox = false;
   this.StartPosition = FormStartPosition.Manual;
   this.Text = "Копирование/удаление архивов";
   this.KeyPreview = true;
   this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AccessMenuForm_KeyDown);
   this.Paint += new System.Windows.Forms.PaintEventHandler(this.AccessMenuForm_Paint);
  }
  
  /// <summary>
  /// Hides nothing of the base Show: it sets the mode, titles and ReCalc, then calls base.Show(),
  /// whose paint rebuilds the list.
  /// </summary>
  public void Show(bool Arh)
  {
   this.Arh = Arh;
   if(Arh)
   {
    this.Text = "Копирование/удаление архивов";
    ListCaption.Text = "Занято архивами, Мб:";
   }
   else
   {
    this.Text = "Копирование отчётов";
    ListCaption.Text = "Занято отчётами, Мб:";
   }
   ReCalc = true;
   base.Show();
  }
  
  private void AccessMenuForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
  {
   // Sizes use 1,000,000 bytes per MB and two decimals, e.g. 2,345,678 bytes shows as "2.35 Мб".
   ALL.Text = System.Math.Round(SELVETIX.MainForm.MForm.Device.TotalBytes/1000000.0, 2).ToString() + " Мб";
   FREE.Text = System.Math.Round(SELVETIX.MainForm.MForm.Device.FreeBytes/1000000.0, 2).ToString() + " Мб";
   // Enabled on each paint; only Escape and Left turn it off again.
   timer1.Enabled = true;
   if(!ReCalc) return;
   ReCalc = false;
   FileInfo FInfo = null;
   long dirsize = 0;
   int ind = 0;
   string Name = "";
   byte x = 0;
   int arhi = 0;
   int i;
   // The wait box stays up during the rebuild and is hidden at the end even after an error,
   // because the catch below does not rethrow.
   SELVETIX.MainForm.MForm.InfoBox.Show(SELVETIX.Variables.Constants_Enums.WaitRepaintCaption, SELVETIX.Variables.Constants_Enums.WaitRepaintText);
   SELVETIX.MainForm.MForm.InfoBox.Refresh();
   ArhiveList.Items.Clear();
   
   try
   {
    DirList.Clear();
    RowDirList.Clear();
    DirList.TrimToSize();            
    if(this.Arh)
    {
     if(Directory.Exists(@"\Storage Card\DB"))
     {
      // Directory names are read while holding the DataBase object's lock.
      lock(SELVETIX.MainForm.MForm.Device.DataBase)
      {
       string[] sDir = Directory.GetDirectories(@"\Storage Card\DB");
       for(i=0;i<sDir.Length;i++)
       {
        // With no separator ind is -1 and Substring(0) keeps the whole string.
        ind = sDir[i].LastIndexOfAny(@"\/".ToCharArray());
        // Keeps only the last path segment: "\Storage Card\DB\X1" becomes "X1".
        if(sDir[i].Length > ind + 1) sDir[i] = sDir[i].Substring(ind+1);
        // Folders whose names begin with '{' are left out of the list.
        if(sDir[i][0]!='{')  DirList.Add(sDir[i]);
       }
      }
                    
      foreach(string s in DirList)
      {
       // When GetSize fails the size is set to 1 byte, which rounds to 0 in the row text.
       if(!SELVETIX.MainForm.MForm.Device.DataBase.GetSize(s, false, out dirsize))	dirsize = 1;
       if(s != SELVETIX.MainForm.MForm.Device.PrjName)
       {
        ArhiveList.Items.Add(s + " (" + System.Math.Round((double)dirsize/1000000.0, 2).ToString() + ")");
       }
       else
       {
        CurARHID = ArhiveList.Items.Add("Текущий архив (" + System.Math.Round((double)dirsize/1000000.0, 2).ToString() + ")");
       }
      }       
      if(ArhiveList.Items.Count > 0) ArhiveList.SelectedIndex = 0;
     }
    }
    else
    {
     // Report mode lists only folders of the current project, PrjName.
     if(Directory.Exists(@"\Storage Card\Reports\" + SELVETIX.MainForm.MForm.Device.PrjName))
     {
      string[] sDir = Directory.GetDirectories(@"\Storage Card\Reports\" + SELVETIX.MainForm.MForm.Device.PrjName);
      for(i=0;i<sDir.Length;i++)
      {
       ind = sDir[i].LastIndexOfAny(@"\/".ToCharArray());
       if(sDir[i].Length > ind + 1) Name = sDir[i] = sDir[i].Substring(ind+1);
       // Only names for which StrToInt sets x to 0 are kept, stored as ints.
       arhi = SELVETIX.MainForm.MForm.Device.StrToInt(Name, out x);
       if(x==0)
       {
        DirList.Add(arhi);
       }
      }

      // All entries are ints here, so the sort is numeric: folder 10 comes after 9.
      DirList.Sort();
      foreach(int iq in DirList)
      {
       dirsize = 0;
       
        // The size shown is the length of Report.rmt alone; if that file is missing
        // FileInfo.Length throws, and the catch below ends the rebuild.
        FInfo = new FileInfo(@"\Storage Card\Reports\" + SELVETIX.MainForm.MForm.Device.PrjName + @"\" + iq.ToString() + @"\Report.rmt");
        dirsize += FInfo.Length;
       
       // A folder with no matching report entry adds no list row; RowDirList keeps the folder of
       // each row.
       foreach(SELVETIX.Variables.ReportClass r in SELVETIX.MainForm.MForm.Device.Report)
        if(iq == r.Index)
        {
         ArhiveList.Items.Add(r.Name + " (" + System.Math.Round((double)dirsize/1000000.0, 2).ToString() + ")");
         RowDirList.Add(iq);
        }
      }      
      if(ArhiveList.Items.Count > 0) ArhiveList.SelectedIndex = 0;
     }
    }
   }
   catch
   {
    // Rows added before the exception stay in the list above this one.
    ArhiveList.Items.Add("Ошибка...");
   }
   SELVETIX.MainForm.MForm.InfoBox.Hide(); 
  }
  private void AccessMenuForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
  {    
   // Handled before the empty-list check, so the toggle works even when the list is empty.
   if (e.KeyCode == Keys.F12)      
   {       
    SELVETIX.MainForm.MForm.Device.NeedToButtonSave = !SELVETIX.MainForm.MForm.Device.NeedToButtonSave;
    return;    
   }
   if (e.KeyCode == Keys.Escape) 
   {
    timer1.Enabled = false;
    Visible = false;
    // Lets pending window messages run after hiding, before the menu beneath is redrawn.
    Application.DoEvents();    
    SELVETIX.MainForm.MForm.NewMenu.menu.ReDraw();
    return;
   }
   if(e.KeyCode == Keys.Left) 
   {
    timer1.Enabled = false;
    Visible = false;
    Application.DoEvents();
    SELVETIX.MainForm.MForm.NewMenu.menu.ReDraw();
    return;
   }
   // With an empty list Up, Down, Enter and PrintScreen are all ignored.
   if(ArhiveList.Items.Count < 1) return;
   if(e.KeyCode == Keys.Up) 
   {
    if(ArhiveList.SelectedIndex > 0) ArhiveList.SelectedIndex--;
    e.Handled = true;
    return;
   }
   if(e.KeyCode == Keys.Down) 
   {
    if(ArhiveList.SelectedIndex < ArhiveList.Items.Count - 1) ArhiveList.SelectedIndex++;
    e.Handled = true;
    return;
   }
   if (e.KeyCode == Keys.Enter) 
   {
    if (this.Arh)
    {
     // Opens CopyForm 60 pixels in from this form's right edge, level with its top.
     CopyForm.Location = new Point(this.Location.X + this.Width - 60, this.Location.Y);
     CopyForm.Show();
     return;
    }
    else
    {
      int DirToSaveIndex, DirToSave;
      long SaveBytes = 0;
      FileInfo FInfo = null;
      long FreeBytes = 0;
      string Num = "", Dest = "";
      try
      {        
       if(Directory.Exists(@"\Hard Disk"))
       {
	    // In report mode the list rows line up with RowDirList, not with DirList, since folders
	    // without a report entry add no row.
	    DirToSaveIndex = ArhiveList.SelectedIndex;
		// The list index is used straight as a RowDirList index, so it is checked against its range.
		if((DirToSaveIndex < 0) || (DirToSaveIndex > RowDirList.Count - 1)) return;
		DirToSave = (int)RowDirList[DirToSaveIndex];
		if(!Directory.Exists(@"\Storage Card\Reports\" + SELVETIX.MainForm.MForm.Device.PrjName + @"\" + DirToSave.ToString()))
		{
		 SELVETIX.MainForm.MForm.Message.Location = new Point(228, 240);
		 SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.ReportNotExistsText, SELVETIX.Variables.Constants_Enums.WarningCaption, (byte)1);
		 return;
		}
        ReSaveOk = false;
        SELVETIX.MainForm.MForm.Message.Location = new Point(228, 240);
        SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.USBflashReportCopyCaption, SELVETIX.Variables.Constants_Enums.USBflashReportCopyText, 0, new SELVETIX.MessageForm.sfHandler(ReSave));        
        // Cancelling the confirmation leaves without copying.
        if(!ReSaveOk) return;
         
        SELVETIX.MainForm.MForm.InfoBox.Show(SELVETIX.Variables.Constants_Enums.WaitDBAnalizeCaption, SELVETIX.Variables.Constants_Enums.WaitDBAnalizeText);
	    SELVETIX.MainForm.MForm.InfoBox.Refresh();
	    
	    SaveBytes = 0;
	    FInfo = null;
         FInfo = new FileInfo(@"\Storage Card\Reports\" + SELVETIX.MainForm.MForm.Device.PrjName + @"\" + DirToSave.ToString() + @"\Report.rmt");
         // Only Report.rmt is counted, matching the single file copied below.
         SaveBytes += FInfo.Length;
	    
        FreeBytes = StorageCard.GetDiskFreeSpace(@"\Hard Disk").TotalFreeBytes;	    
	    SELVETIX.MainForm.MForm.InfoBox.Hide();
	    
        // Asks for 100,000 spare bytes beyond the file: a 250,000-byte report needs more than
        // 350,000 bytes free.
        if(SaveBytes + 100000 < FreeBytes)
        {
         try
         {
          SELVETIX.MainForm.MForm.InfoBox.Show(SELVETIX.Variables.Constants_Enums.WaitReportCopyCaption, SELVETIX.Variables.Constants_Enums.WaitDBCopyText, new InfoForm.BreakHandler(BreakC), true);
          SELVETIX.MainForm.MForm.InfoBox.Refresh();
          // The destination folder name joins the report number and the whole row text, size
          // included: folder 5 with row "R (0.25)" gives ...\Reports\5_R (0.25).
          Num = "\\Hard Disk\\ARHrep\\" + SELVETIX.MainForm.MForm.Device.Name + "\\" + SELVETIX.MainForm.MForm.Device.PrjName + "\\Reports\\" + DirToSave.ToString() + "_" + ArhiveList.SelectedItem;
          Dest = Num;
          if(!Directory.Exists(Dest)) Directory.CreateDirectory(Dest);
          
          BreakCopy = false;
           // Overwrites any Report.rmt already there; BreakCopy is read only after DoEvents lets
           // the info box handle input.
           FInfo.CopyTo(Dest + @"\Report.rmt", true);
           Application.DoEvents();
          
          string s = "ОТЧЁТ " + ((string)ArhiveList.SelectedItem).ToString() + " скопирован";
          if (BreakCopy)
          {
           s = "ОТЧЁТ " + ((string)ArhiveList.SelectedItem).ToString() + " частично скопирован";
          }
          
          if (SELVETIX.MainForm.MForm.AccessC.CurrentUser != null)
          {              
           s += " пользователем " + SELVETIX.MainForm.MForm.AccessC.CurrentUser.Name;              
          }
          // The logged text names the report and, if someone is signed in, the current user.
          SELVETIX.Variables.Constants_Enums.SetEVENTEvent(this, new SELVETIX.EVENTEventArgs(s, 0));
         }
         catch(Exception e2)
         {
          SELVETIX.MainForm.MForm.Message.Location = new Point(228, 240);
          SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.ErrCopyText + " " + e2.Message, SELVETIX.Variables.Constants_Enums.WarningCaption, (byte)1);
         }
        }
        else
        {
         SELVETIX.MainForm.MForm.Message.Location = new Point(228, 240);
         string tmp = SaveBytes.ToString();
         if(tmp.Length > 3)
         {
          // Converts to Kb by dropping the last three digits, truncating: 250,000 gives "250 Kb",
          // 1,999 gives "1 Kb", 999 stays "999 Byte".
          tmp = tmp.Substring(0, tmp.Length - 3);
          tmp += " Kb";
         }
         else tmp += " Byte";
         SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.NoUSBflashSpaceText + tmp, SELVETIX.Variables.Constants_Enums.WarningCaption, (byte)1);
        }
        // Reached after both the copy and the no-space message, so the copy info box is always
        // hidden here.
        SELVETIX.MainForm.MForm.InfoBox.Hide();
       }
       else
       {
        SELVETIX.MainForm.MForm.Message.Location = new Point(228, 240);
        SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.NoUSBflashDiskText, SELVETIX.Variables.Constants_Enums.WarningCaption, (byte)1);
        return;
       }
      }
      catch(Exception e1)
      {
       SELVETIX.MainForm.MForm.Message.Location = new Point(228, 240);
       SELVETIX.MainForm.MForm.Message.ShowDialog("Ошибка! " + e1.Message, SELVETIX.Variables.Constants_Enums.WarningCaption, (byte)1);
      }
     }
   }
   if (e.KeyCode == Keys.PrintScreen)
   {
    SELVETIX.MainForm.MForm.BitmapSave(true);
    return;
   }
  }
  /// <summary>
  /// Repeats the memory-label refresh from Paint every 2,000 ms while the form is shown.
  /// </summary>
  private void timer1_Tick(object sender, EventArgs e)
  {
   ALL.Text = System.Math.Round(SELVETIX.MainForm.MForm.Device.TotalBytes/1000000.0, 2).ToString() + " Мб";
   FREE.Text = System.Math.Round(SELVETIX.MainForm.MForm.Device.FreeBytes/1000000.0, 2).ToString() + " Мб";
  }
 }
}
