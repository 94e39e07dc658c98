/*
 * Shows the reports held in MForm.Device.Report one at a time on a panel, along with the pages
 * stored for each report. ShowWnd opens the panel on the first report's live page and starts a
 * 2-second timer. OnMenuKeyDown uses Left/Right to step between reports and Down/Up to step
 * between pages, and opens confirmation dialogs whose handlers, PageDel and AllPageDel, delete
 * stored pages. ReFresh works out the page count from the length of the report's Report.rmt file.
 * It fills the labels either from the live totals in CurReport or from ReadReport. The key handler
 * and the timer both change CurReport, CurPageNum and PageCount under lock(this).
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SELVETIX.Variables;
using static SELVETIX.MainForm;
using OpenNETCF.Windows.Forms;

namespace Menu
{
	/// <summary>
	/// Summary description for ReportViewForm.
	/// </summary>
	public class ReportViewForm : System.Windows.Forms.Panel
	{
        /// <summary>
        /// Enabled by ShowWnd and disabled on Escape/F8. Each tick calls ReFresh(true), which
        /// updates the live page but does not reread a stored one.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label RepCurLbl;
        private System.Windows.Forms.Label RepCountLbl;
		private System.Windows.Forms.PictureBox UpPB;
		private System.Windows.Forms.PictureBox DownPB;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label PagCountLbl;
		private System.Windows.Forms.Label PagCurLbl;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label ReportName;
		private System.Windows.Forms.Label RepTypeLbl;
		private System.Windows.Forms.Label TypeInfLbl;
		private System.Windows.Forms.Label SyncTimeLbl1;
		private System.Windows.Forms.Label SyncTimeLbl2;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Label StartLbl;
		private System.Windows.Forms.Label StopLbl;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label AverageLbl;
		private System.Windows.Forms.Label MaxLbl;
		private System.Windows.Forms.Label MaxTimeLbl;
		private System.Windows.Forms.Label MinLbl;
		private System.Windows.Forms.Label MinTimeLbl;
		private System.Windows.Forms.Label IntegrLbl;
		private System.Windows.Forms.Label InteruptLbl;
        private System.Windows.Forms.Label label2;
		/// <summary>
		/// Rebuilt by every ReFresh from the project name and CurReport.Index. It is the folder
		/// where Report.rmt is looked for.
		/// </summary>
		private string Dir = "";
		/// <summary>
		/// Counts from 1 and stays within 1..ReportCount. MForm.Device.Report is indexed at
		/// CurReportID - 1.
		/// </summary>
		private int CurReportID = 0; // текущий отчёт для вывода информации
        /// <summary>
        /// Replaced each time CurReportID changes, in ShowWnd and on Left/Right. Only PageDel,
        /// AllPageDel and ReFresh read it, and each of them returns early while it is null.
        /// </summary>
        ReportClass CurReport = null; // текущая модель отчёта
        /// <summary>
        /// Set only in ShowWnd, so reports added or removed while the panel is shown are not seen
        /// until the next ShowWnd.
        /// </summary>
        private int ReportCount = 0; // количество отчётов
        /// <summary>
        /// Counts from 1. ReadReport and DelReport take zero-based indexes, so callers pass
        /// CurPageNum - 1.
        /// </summary>
        private uint CurPageNum = 0; // текущая страница отчёта
        /// <summary>
        /// Recomputed by ReFresh from the file length. Once ReFresh gets past the file check it is
        /// at least 1, and it counts the live page as the last one.
        /// </summary>
        private uint PageCount = 0; // количество страниц отчёта
		public ReportViewForm() 
		{
            // Builds every child control. The timer starts disabled, so nothing refreshes before
            // ShowWnd.
            InitializeComponent();
            // Stays hidden until ShowWnd loads the first report.
            this.Visible = false;
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            base.Dispose(disposing);
		}
        #region  Windows Form Designer generated code 
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ReportViewForm));
            this.timer1 = new System.Windows.Forms.Timer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.RepCountLbl = new System.Windows.Forms.Label();
            this.RepCurLbl = new System.Windows.Forms.Label();
            this.UpPB = new System.Windows.Forms.PictureBox();
            this.DownPB = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label10 = new System.Windows.Forms.Label();
            this.PagCurLbl = new System.Windows.Forms.Label();
            this.PagCountLbl = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.SyncTimeLbl1 = new System.Windows.Forms.Label();
            this.SyncTimeLbl2 = new System.Windows.Forms.Label();
            this.TypeInfLbl = new System.Windows.Forms.Label();
            this.RepTypeLbl = new System.Windows.Forms.Label();
            this.ReportName = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.InteruptLbl = new System.Windows.Forms.Label();
            this.IntegrLbl = new System.Windows.Forms.Label();
            this.MinTimeLbl = new System.Windows.Forms.Label();
            this.MinLbl = new System.Windows.Forms.Label();
            this.MaxTimeLbl = new System.Windows.Forms.Label();
            this.MaxLbl = new System.Windows.Forms.Label();
            this.AverageLbl = new System.Windows.Forms.Label();
            this.StopLbl = new System.Windows.Forms.Label();
            this.StartLbl = new System.Windows.Forms.Label();
            // 
            // timer1
            // 
            this.timer1.Interval = 2000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Goldenrod;
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.RepCountLbl);
            this.panel1.Controls.Add(this.RepCurLbl);
            this.panel1.Location = new System.Drawing.Point(1, 1);
            this.panel1.Size = new System.Drawing.Size(398, 15);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)(9), System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(1, 0);
            this.label2.Size = new System.Drawing.Size(114, 20);
            this.label2.Text = "Отчёты";
            // 
            // RepCountLbl
            // 
            this.RepCountLbl.Location = new System.Drawing.Point(320, 0);
            this.RepCountLbl.Size = new System.Drawing.Size(72, 20);
            this.RepCountLbl.Text = "Всего: 0";
            // 
            // RepCurLbl
            // 
            this.RepCurLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)(9), System.Drawing.FontStyle.Bold);
            this.RepCurLbl.Location = new System.Drawing.Point(116, 0);
            this.RepCurLbl.Size = new System.Drawing.Size(168, 20);
            this.RepCurLbl.Text = "0 >>";
            this.RepCurLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // UpPB
            // 
            this.UpPB.Image = (System.Drawing.Image)(resources.GetObject("UpPB.Image"));
            this.UpPB.Location = new System.Drawing.Point(36, 43);
            this.UpPB.Size = new System.Drawing.Size(16, 15);
            this.UpPB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.UpPB.Visible = false;
            // 
            // DownPB
            // 
            this.DownPB.Image = (System.Drawing.Image)(resources.GetObject("DownPB.Image"));
            this.DownPB.Location = new System.Drawing.Point(36, 82);
            this.DownPB.Size = new System.Drawing.Size(16, 15);
            this.DownPB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Goldenrod;
            this.panel2.Controls.Add(this.label10);
            this.panel2.Controls.Add(this.PagCurLbl);
            this.panel2.Controls.Add(this.PagCountLbl);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.UpPB);
            this.panel2.Controls.Add(this.DownPB);
            this.panel2.Location = new System.Drawing.Point(1, 57);
            this.panel2.Size = new System.Drawing.Size(86, 194);
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)(8), System.Drawing.FontStyle.Regular);
            this.label10.Location = new System.Drawing.Point(6, 110);
            this.label10.Size = new System.Drawing.Size(78, 95);
            this.label10.Text = "Для удаления страницы нажмите \"Enter\", удаление всех страниц - \"F\"";
            this.label10.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // PagCurLbl
            // 
            this.PagCurLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)(8.25F), System.Drawing.FontStyle.Regular);
            this.PagCurLbl.Location = new System.Drawing.Point(4, 62);
            this.PagCurLbl.Size = new System.Drawing.Size(78, 14);
            this.PagCurLbl.Text = "0";
            this.PagCurLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // PagCountLbl
            // 
            this.PagCountLbl.Location = new System.Drawing.Point(4, 25);
            this.PagCountLbl.Size = new System.Drawing.Size(79, 14);
            this.PagCountLbl.Text = "Всего: 0";
            this.PagCountLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)(9), System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(0, 4);
            this.label1.Size = new System.Drawing.Size(82, 20);
            this.label1.Text = "Страницы";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Goldenrod;
            this.panel3.Controls.Add(this.SyncTimeLbl1);
            this.panel3.Controls.Add(this.SyncTimeLbl2);
            this.panel3.Controls.Add(this.TypeInfLbl);
            this.panel3.Controls.Add(this.RepTypeLbl);
            this.panel3.Controls.Add(this.ReportName);
            this.panel3.Location = new System.Drawing.Point(1, 17);
            this.panel3.Size = new System.Drawing.Size(398, 39);
            // 
            // SyncTimeLbl1
            // 
            this.SyncTimeLbl1.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)(8), System.Drawing.FontStyle.Regular);
            this.SyncTimeLbl1.ForeColor = System.Drawing.Color.MediumBlue;
            this.SyncTimeLbl1.Location = new System.Drawing.Point(272, 12);
            this.SyncTimeLbl1.Size = new System.Drawing.Size(128, 15);
            this.SyncTimeLbl1.Text = "Время синхронизации";
            this.SyncTimeLbl1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SyncTimeLbl2
            // 
            this.SyncTimeLbl2.ForeColor = System.Drawing.Color.MediumBlue;
            this.SyncTimeLbl2.Location = new System.Drawing.Point(280, 24);
            this.SyncTimeLbl2.Size = new System.Drawing.Size(120, 15);
            this.SyncTimeLbl2.Text = "0:00";
            this.SyncTimeLbl2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // TypeInfLbl
            // 
            this.TypeInfLbl.ForeColor = System.Drawing.Color.MediumBlue;
            this.TypeInfLbl.Location = new System.Drawing.Point(1, 19);
            this.TypeInfLbl.Size = new System.Drawing.Size(391, 15);
            this.TypeInfLbl.Text = "период: 12 часов";
            // 
            // RepTypeLbl
            // 
            this.RepTypeLbl.ForeColor = System.Drawing.Color.MediumBlue;
            this.RepTypeLbl.Location = new System.Drawing.Point(1, 2);
            this.RepTypeLbl.Size = new System.Drawing.Size(95, 15);
            this.RepTypeLbl.Text = "периодический";
            // 
            // ReportName
            // 
            this.ReportName.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)(9), System.Drawing.FontStyle.Bold);
            this.ReportName.ForeColor = System.Drawing.Color.DarkRed;
            this.ReportName.Location = new System.Drawing.Point(15, 1);
            this.ReportName.Size = new System.Drawing.Size(368, 15);
            this.ReportName.Text = "Имя отчёта";
            this.ReportName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.White;
            this.panel4.Controls.Add(this.InteruptLbl);
            this.panel4.Controls.Add(this.IntegrLbl);
            this.panel4.Controls.Add(this.MinTimeLbl);
            this.panel4.Controls.Add(this.MinLbl);
            this.panel4.Controls.Add(this.MaxTimeLbl);
            this.panel4.Controls.Add(this.MaxLbl);
            this.panel4.Controls.Add(this.AverageLbl);
            this.panel4.Controls.Add(this.StopLbl);
            this.panel4.Controls.Add(this.StartLbl);
            this.panel4.Location = new System.Drawing.Point(88, 57);
            this.panel4.Size = new System.Drawing.Size(311, 194);
            // 
            // InteruptLbl
            // 
            this.InteruptLbl.ForeColor = System.Drawing.Color.OrangeRed;
            this.InteruptLbl.Location = new System.Drawing.Point(8, 176);
            this.InteruptLbl.Size = new System.Drawing.Size(296, 15);
            this.InteruptLbl.Text = "Количество прерываний: 0";
            // 
            // IntegrLbl
            // 
            this.IntegrLbl.ForeColor = System.Drawing.Color.Green;
            this.IntegrLbl.Location = new System.Drawing.Point(8, 152);
            this.IntegrLbl.Size = new System.Drawing.Size(296, 15);
            this.IntegrLbl.Text = "Накопления интегратора: 0 м3";
            // 
            // MinTimeLbl
            // 
            this.MinTimeLbl.Location = new System.Drawing.Point(8, 128);
            this.MinTimeLbl.Size = new System.Drawing.Size(296, 15);
            this.MinTimeLbl.Text = "Время минимума:     00.00.00   00:00:00";
            // 
            // MinLbl
            // 
            this.MinLbl.Location = new System.Drawing.Point(8, 112);
            this.MinLbl.Size = new System.Drawing.Size(296, 15);
            this.MinLbl.Text = "Минимальное :          0 м3/ч";
            // 
            // MaxTimeLbl
            // 
            this.MaxTimeLbl.Location = new System.Drawing.Point(8, 88);
            this.MaxTimeLbl.Size = new System.Drawing.Size(296, 15);
            this.MaxTimeLbl.Text = "Время максимума:   00.00.00   00:00:00";
            // 
            // MaxLbl
            // 
            this.MaxLbl.Location = new System.Drawing.Point(8, 72);
            this.MaxLbl.Size = new System.Drawing.Size(296, 15);
            this.MaxLbl.Text = "Максимальное :        0 м3/ч";
            // 
            // AverageLbl
            // 
            this.AverageLbl.Location = new System.Drawing.Point(8, 48);
            this.AverageLbl.Size = new System.Drawing.Size(296, 15);
            this.AverageLbl.Text = "Среднее значение :   0 м3/ч";
            // 
            // StopLbl
            // 
            this.StopLbl.Location = new System.Drawing.Point(8, 24);
            this.StopLbl.Size = new System.Drawing.Size(296, 15);
            this.StopLbl.Text = "Конец отчёта:            00:00:00 00.00.00";
            // 
            // StartLbl
            // 
            this.StartLbl.Location = new System.Drawing.Point(8, 8);
            this.StartLbl.Size = new System.Drawing.Size(296, 15);
            this.StartLbl.Text = "Начало отчёта:          00:00:00 00.00.00";
            // 
            // ReportViewForm
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(400, 252);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
		}
		#endregion

		/// <summary>
		/// Registered as the confirm handler for the Enter dialog, which is offered only when
		/// CurPageNum &lt; PageCount, so the page removed is a stored one and never the live one.
		/// </summary>
		void PageDel()
		{
			// Guards against the handler running before any report has been selected.
			if (CurReport == null) return;
			// The page number is checked again because the report may have changed between opening
			// the dialog and confirming it.
			if (CurPageNum > PageCount) return;
            // Converts the 1-based page number to the zero-based index DelReport takes, e.g. page
            // 2 removes index 1.
            CurReport.DelReport(CurPageNum - 1);
		}
		/// <summary>
		/// Registered as the confirm handler for the F9 dialog. It removes every stored page of
		/// CurReport, leaving only the live one.
		/// </summary>
		void AllPageDel()
		{
			if (CurReport == null) return;
            // The Refresh calls force the wait box to paint before the blocking delete and to
            // disappear before control returns.
            MForm.InfoBox.Show(Constants_Enums.WaitDelReportCaption, Constants_Enums.WaitDelReportText);
			MForm.InfoBox.Refresh();
            // Runs synchronously while the wait box is on screen, so the panel does not respond
            // until it returns.
            CurReport.DelAllReport();
			MForm.InfoBox.Hide();
            MForm.InfoBox.Refresh();
		}
		// вывод информации о данном отчете
		private void ReFresh(bool ByTimer)
		{
            // Redraws the panel for CurReport and CurPageNum. The last page shows the live totals
            // held in CurReport; earlier pages are read from Report.rmt. Any exception is
            // swallowed by the empty catch, leaving the labels as far as they had been updated.
            System.IO.FileStream FileR = null;
            // Everything below runs inside the try so that a failing file or report call only
            // stops the redraw. The finally block still closes the stream.
            try
            {
                // Returning here still passes through finally, where FileR is null, so nothing is
                // closed.
                if (CurReport == null) return;
                ReportName.Text = CurReport.Name;
                // The ReportType enum value is used as the index into Constants_Enums.ReportType,
                // so the two must stay in the same order.
                RepTypeLbl.Text = Constants_Enums.ReportType[(int)CurReport.ReportType];
                // Sync reports show their sync object instead of a period and have no sync hour,
                // so both sync-time labels are hidden.
                if (CurReport.ReportType == ReportTypeEnum.Sync)
                {
                    SyncTimeLbl1.Visible = false;
                    SyncTimeLbl2.Visible = false;
                    if (CurReport.SyncObject == null)
                    {
                        TypeInfLbl.Text = "---";
                    }
                    else
                    {
                        TypeInfLbl.Text = CurReport.SyncObject.Name;
                    }
                }
                else
                {
                    SyncTimeLbl1.Visible = true;
                    SyncTimeLbl2.Visible = true;
                    if (CurReport.ReportType == ReportTypeEnum.Periodic)
                    {
                        // RepPeriodID is used directly as the index into
                        // Constants_Enums.RepPeriod, so a value outside that array throws and the
                        // catch ends the redraw.
                        TypeInfLbl.Text = "период: " + Constants_Enums.RepPeriod[(int)CurReport.RepPeriodID];
                    }
                    else
                    {
                        // Report types that are neither sync nor periodic get an empty detail line
                        // but still show their sync hour.
                        TypeInfLbl.Text = "";
                    }
                    // The hour is followed by a fixed ":00", so a value of 8 is shown as "8:00".
                    SyncTimeLbl2.Text = CurReport.SyncHour.ToString() + ":00";
                }
                // Each report keeps its pages under a folder named after the project and the
                // report Index.
                Dir = "\\Storage Card\\Reports\\" + MForm.Device.PrjName + "\\" + CurReport.Index.ToString();
                // Without a stored file, the only page is the live one, so page 1 is both current
                // and last.
                if (!System.IO.File.Exists(Dir + "\\Report.rmt"))
                {
                    CurPageNum = 1;
                    PageCount = 1;
                }
                else
                {
                    // Opened read-only only to learn the file length. An exception here, such as
                    // the file vanishing after the Exists check, is swallowed and leaves the page
                    // labels as they were.
                    FileR = new System.IO.FileStream(Dir + "\\Report.rmt", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    if (FileR == null)
                    {
                        PageCount = 0;
                    }
                    else
                    {
                        // Whole pages only. The long division already truncates, so a 1000-byte
                        // file with PageLength 300 gives 3 pages and the trailing 100 bytes are
                        // ignored.
                        PageCount = (uint)(System.Math.Floor((double)(FileR.Length / (long)CurReport.PageLength)));
                    }
                    // A file shorter than one page is treated like a missing file: a single live
                    // page.
                    if (PageCount > 0)
                    {
                        // Lifts the initial 0 up to the first page.
                        if (CurPageNum < 1)
                        {
                            CurPageNum = 1;
                        }
                        // Turns the uint.MaxValue set by ShowWnd or Left/Right into the last
                        // (live) page. It also pulls the page back after a deletion: with 5 pages
                        // on page 5, deleting one gives PageCount 4 and page 5 becomes 4.
                        if (CurPageNum > PageCount)
                        {
                            CurPageNum = PageCount;
                        }
                    }
                    else
                    {
                        CurPageNum = 1;
                        PageCount = 1;
                    }
                    if (FileR != null)
                    {
                        // Closed as soon as the length is known. Setting the field to null stops
                        // finally from closing it a second time.
                        FileR.Close();
                        FileR = null;
                    }
                }
                // Written on every call, including timer ticks, so a page count changed elsewhere
                // shows within one tick.
                PagCountLbl.Text = "Всего: " + PageCount.ToString();
                // The last page is the live one. Down leads to older stored pages, so only the
                // down arrow is shown here.
                if ((CurPageNum == PageCount))
                {
                    // The live page is labelled "текущая" plus its number to set it apart from
                    // stored pages.
                    PagCurLbl.Text = "текущая " + CurPageNum.ToString();
                    UpPB.Visible = false;
                    DownPB.Visible = true;
                    // Live values come from the in-memory CurReport. When the report is not
                    // running, every value is replaced by dashes.
                    if (CurReport.OnLine)
                    {
                        // Dates use the invariant culture: "dd.MM.yyyy" gives
                        // day.month.four-digit-year and "T" gives a 24-hour HH:mm:ss time.
                        StartLbl.Text = "Начало отчёта:          " + ((DateTime)(CurReport.onEvent)).ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo) + "  " + ((DateTime)(CurReport.onEvent)).ToString("T", DateTimeFormatInfo.InvariantInfo);
                        // Sync reports have no scheduled end, so the live stop time is left as
                        // dashes.
                        if (CurReport.ReportType != ReportTypeEnum.Sync)
                        {
                            StopLbl.Text = "Конец отчёта:            " + ((DateTime)(CurReport.offEvent)).ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo) + "  " + ((DateTime)(CurReport.offEvent)).ToString("T", DateTimeFormatInfo.InvariantInfo);
                        }
                        else
                        {
                            StopLbl.Text = "Конец отчёта:            --.--.--  --:--:--";
                        }
                        // AveragePC is the number of accumulated samples. A sum of 120 over 40
                        // samples shows 3. With no samples, dashes are shown instead of dividing
                        // by zero.
                        if (CurReport.AveragePC > 0)
                        {
                            AverageLbl.Text = "Среднее значение :   " + System.Math.Round(CurReport.Average / CurReport.AveragePC, 4).ToString() + " " + CurReport.Razm;
                        }
                        else
                        {
                            AverageLbl.Text = "Среднее значение :   ---";
                        }
                        // Values are rounded to 4 decimal places, e.g. 12.345678 becomes 12.3457.
                        // ToString uses the current culture, so the decimal separator follows the
                        // device settings, unlike the invariant dates.
                        MaxLbl.Text = "Максимальное :         " + System.Math.Round(CurReport.MaxVal, 4).ToString() + " " + CurReport.Razm;
                        MaxTimeLbl.Text = "Время максимума:      " + ((DateTime)(CurReport.MaxValTime)).ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo) + "  " + ((DateTime)(CurReport.MaxValTime)).ToString("T", DateTimeFormatInfo.InvariantInfo);
                        MinLbl.Text = "Минимальное :          " + System.Math.Round(CurReport.MinVal, 4).ToString() + " " + CurReport.Razm;
                        MinTimeLbl.Text = "Время минимума:       " + ((DateTime)(CurReport.MinValTime)).ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo) + "  " + ((DateTime)(CurReport.MinValTime)).ToString("T", DateTimeFormatInfo.InvariantInfo);
                        IntegrLbl.Text = "Накопления интегратора: " + System.Math.Round(CurReport.SummIntegr, 4).ToString() + " " + CurReport.RazmInt;
                        InteruptLbl.Text = "Количество прерываний: " + CurReport.BreaksCount.ToString();
                    }
                    else
                    {
                        // The unit names are kept after the dashes so the layout matches a running
                        // report.
                        StartLbl.Text = "Начало отчёта:          --.--.--  --:--:--";
                        StopLbl.Text = "Конец отчёта:            --.--.--  --:--:--";
                        AverageLbl.Text = "Среднее значение :   --- " + CurReport.Razm;
                        MaxLbl.Text = "Максимальное :         --- " + CurReport.Razm;
                        MaxTimeLbl.Text = "Время максимума:      --.--.--  --:--:--";
                        MinLbl.Text = "Минимальное :          --- " + CurReport.Razm;
                        MinTimeLbl.Text = "Время минимума:       --.--.--  --:--:--";
                        IntegrLbl.Text = "Накопления интегратора: --- " + CurReport.RazmInt;
                        InteruptLbl.Text = "Количество прерываний: ---";
                    }
                }
                else
                {
                    // Stored pages show a bare number, without the "текущая" prefix.
                    PagCurLbl.Text = CurPageNum.ToString();
                    // In this branch PageCount is at least 2. Page 1 is the oldest page, so only
                    // the Up arrow toward newer pages is offered there.
                    if (CurPageNum == 1)
                    {
                        UpPB.Visible = true;
                        DownPB.Visible = false;
                    }
                    else
                    {
                        UpPB.Visible = true;
                        DownPB.Visible = true;
                    }
                    // Stored pages do not change, so the timer skips the file read and only key
                    // presses reload them.
                    if (!ByTimer)
                    {
                        // ReadReport takes ref parameters, which C# requires to be definitely
                        // assigned first. Current time and zeros are just starting values that a
                        // successful read overwrites.
                        DateTime onDT = Time.GetDateTime();
                        DateTime offDT = Time.GetDateTime();
                        double summ = 0;
                        int akt_PC = 0;
                        double MaxVal = 0;
                        DateTime MaxValTime = Time.GetDateTime();
                        double MinVal = 0;
                        DateTime MinValTime = Time.GetDateTime();
                        double SummInt = 0;
                        int BreakCount = 0;
                        // Passes the zero-based page index. A false return sends the labels to the
                        // ERR branch instead of showing the starting values.
                        if (CurReport.ReadReport(CurPageNum - 1, 
                            ref onDT, 
                            ref offDT, 
                            ref summ, 
                            ref akt_PC, 
                            ref MaxVal, 
                            ref MaxValTime, 
                            ref MinVal, 
                            ref MinValTime, 
                            ref SummInt, 
                            ref BreakCount))
                        {
                            StartLbl.Text = "Начало отчёта:          " + onDT.ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo) + "  " + onDT.ToString("T", DateTimeFormatInfo.InvariantInfo);
                            // DateTime.MaxValue from ReadReport marks a page without a recorded
                            // end.
                            if (offDT == DateTime.MaxValue)
                            {
                                StopLbl.Text = "Конец отчёта:            --.--.--  --:--:--";
                            }
                            else
                            {
                                StopLbl.Text = "Конец отчёта:            " + offDT.ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo) + "  " + offDT.ToString("T", DateTimeFormatInfo.InvariantInfo);
                            }
                            // Same rule as the live average: the summed value divided by the
                            // sample count, with dashes when the count is zero.
                            if (akt_PC > 0)
                            {
                                // With 0 samples the division is skipped, so no NaN or infinity is
                                // shown.
                                AverageLbl.Text = "Среднее значение :   " + System.Math.Round(summ / akt_PC, 4).ToString() + " " + CurReport.Razm;
                            }
                            else
                            {
                                AverageLbl.Text = "Среднее значение :   ---";
                            }
                            MaxLbl.Text = "Максимальное :         " + System.Math.Round(MaxVal, 4).ToString() + " " + CurReport.Razm;
                            MaxTimeLbl.Text = "Время максимума:      " + MaxValTime.ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo) + "  " + MaxValTime.ToString("T", DateTimeFormatInfo.InvariantInfo);
                            MinLbl.Text = "Минимальное :          " + System.Math.Round(MinVal, 4).ToString() + " " + CurReport.Razm;
                            MinTimeLbl.Text = "Время минимума:       " + MinValTime.ToString("dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo) + "  " + MinValTime.ToString("T", DateTimeFormatInfo.InvariantInfo);
                            IntegrLbl.Text = "Накопления интегратора: " + System.Math.Round(SummInt, 4).ToString() + " " + CurReport.RazmInt;
                            InteruptLbl.Text = "Количество прерываний: " + BreakCount.ToString();
                        }
                        else
                        {
                            // "ERR" marks a page that ReadReport could not read, which is distinct
                            // from a report that is not running.
                            StartLbl.Text = "Начало отчёта:   ERR    --.--.--  --:--:--";
                            StopLbl.Text = "Конец отчёта:    ERR     --.--.--  --:--:--";
                            AverageLbl.Text = "Среднее значение :ERR--- " + CurReport.Razm;
                            MaxLbl.Text = "Максимальное :   ERR   --- " + CurReport.Razm;
                            MaxTimeLbl.Text = "Время максимума:ERR   --.--.--  --:--:--";
                            MinLbl.Text = "Минимальное :    ERR   --- " + CurReport.Razm;
                            MinTimeLbl.Text = "Время минимума:ERR    --.--.--  --:--:--";
                            IntegrLbl.Text = "Накопления интегратора:ERR --- " + CurReport.RazmInt;
                            InteruptLbl.Text = "Количество прерываний:ERR ---";
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Only reached with a non-null stream when an exception struck between opening the
                // file and the normal Close above.
                if (FileR != null) FileR.Close();
            }
		}
		#region overridden methods 
		/// <summary>
		/// Entry point that makes the panel visible. Call it after MForm.Device.Report has been
		/// filled, because it reads the count and the first element immediately.
		/// </summary>
		public void ShowWnd()
		{
            // The report list is read only here. Left/Right are bounded by this snapshot.
            ReportCount = MForm.Device.Report.Count;
            RepCountLbl.Text = "Всего: " + ReportCount.ToString();
            // The first report has no predecessor, so only the forward marker is shown.
            RepCurLbl.Text = "1 >>";
			CurReportID = 1;
            // CurReportID counts from 1 and indexes Report at CurReportID - 1. This line reads the
            // first report, so at least one report is expected.
            CurReport = (ReportClass)MForm.Device.Report[CurReportID - 1];
			// uint.MaxValue means "last page": ReFresh clamps it down to PageCount, so a report
			// always opens on its live page.
			CurPageNum = uint.MaxValue;
			// The panel is filled once, with a full read, before the timer starts, so it never
			// appears with placeholder text.
			ReFresh(false);
            // The first tick arrives 2000 ms later and keeps the live page current from then on.
            this.timer1.Enabled = true;
			this.Show();
		}
        /// <summary>
        /// Функция обработки нажатия клавиш меню.
        /// </summary>
        public void OnMenuKeyDown(KeyEventArgs e)
        {
            // There is no return here, so the panel still refreshes after the screenshot.
            if (e.KeyCode == Keys.PrintScreen)
            {
                // The screenshot does not consume the key. The code below still runs for
                // PrintScreen.
                MForm.BitmapSave(true);
            }
            // Returns before the refresh, since toggling this flag does not affect what is
            // displayed.
            if (e.KeyCode == Keys.F12)
            {
                // Flips a device-wide flag on each press, so pressing F12 twice restores the
                // original value.
                MForm.Device.NeedToButtonSave = !MForm.Device.NeedToButtonSave;
                return;
            }
            // Taken by both the key handler and the timer, so a timer refresh never interleaves
            // with a change of CurReport or CurPageNum.
            lock (this)
            {
                // Down moves toward page 1 (older), Up toward PageCount (the live page).
                if (e.KeyCode == Keys.Down)
                {
                    // Stops at page 1, so pressing Down there does nothing except refresh.
                    if (CurPageNum > 1)
                        CurPageNum--;
                }
                if (e.KeyCode == Keys.Up)
                {
                    // Bounded by the PageCount from the previous ReFresh, so paging cannot go past
                    // the live page.
                    if (CurPageNum < PageCount)
                        CurPageNum++;
                }
                if (e.KeyCode == Keys.Right)
                {
                    // Stops at the last report. The label then drops its forward marker.
                    if (CurReportID < ReportCount)
                    {
                        CurReportID++;
                        // The new report is taken from the shared list by the zero-based index
                        // CurReportID - 1.
                        CurReport = (ReportClass)MForm.Device.Report[CurReportID - 1];
                        if (CurReportID == 1)
                        {
                            RepCurLbl.Text = "1 >>";
                        }
                        else if (CurReportID == ReportCount)
                        {
                            // On the last report only the backward marker is shown, signalling
                            // that Right goes no further.
                            RepCurLbl.Text = "<< " + CurReportID.ToString();
                        }
                        else
                        {
                            RepCurLbl.Text = "<< " + CurReportID.ToString() + " >>";
                        }
                        // Each newly selected report opens on its live page, the same as in
                        // ShowWnd.
                        CurPageNum = uint.MaxValue;
                    }
                }
                if (e.KeyCode == Keys.Left)
                {
                    // Stops at the first report, mirroring the Right bound.
                    if (CurReportID > 1)
                    {
                        CurReportID--;
                        // Same selection as Right, one report back.
                        CurReport = (ReportClass)MForm.Device.Report[CurReportID - 1];
                        if (CurReportID == 1)
                        {
                            RepCurLbl.Text = "1 >>";
                        }
                        else if (CurReportID == ReportCount)
                        {
                            RepCurLbl.Text = "<< " + CurReportID.ToString();
                        }
                        else
                        {
                            RepCurLbl.Text = "<< " + CurReportID.ToString() + " >>";
                        }
                        // The new report opens on its live page, as in ShowWnd.
                        CurPageNum = uint.MaxValue;
                    }
                }
                if (e.KeyCode == Keys.Enter)
                {
                    // The shared message box is positioned before each use, since other screens
                    // may have moved it.
                    MForm.Message.Location = new System.Drawing.Point(228, 240);
                    // Only stored pages can be deleted. On the live last page the dialog only
                    // informs and registers no handler.
                    if (CurPageNum < PageCount)
                        MForm.Message.ShowDialog(Constants_Enums.DelRePageCaption, Constants_Enums.DelRePageText, 0, new SELVETIX.MessageForm.sfHandler(PageDel));
                    else
                        MForm.Message.ShowDialog(Constants_Enums.DelRePageCaption, Constants_Enums.DelNoRePageText, 1, null);
                }
                // Deleting all pages always asks for confirmation, even when the report has only
                // its live page.
                if (e.KeyCode == Keys.F9)
                {
                    MForm.Message.Location = new System.Drawing.Point(228, 240);
                    MForm.Message.ShowDialog(Constants_Enums.DelReAllPageCaption, Constants_Enums.DelReAllPageText, 0, new SELVETIX.MessageForm.sfHandler(AllPageDel));
                }
                // Escape and F8 both close the panel. They return before ReFresh, so a hidden
                // panel is not redrawn.
                if ((e.KeyCode == Keys.Escape) || (e.KeyCode == Keys.F8))
                {
                    // The timer is stopped before the panel is hidden, so no tick redraws a hidden
                    // panel. Clearing the hook stops further keys from being routed here; the menu
                    // under the panel is drawn again.
                    this.timer1.Enabled = false;
                    this.Visible = false;
                    MForm.OnValmetraMenuKeyPressed = null;
                    // Lets pending messages, including the hide, be processed before the menu
                    // underneath repaints.
                    Application.DoEvents();
                    // Repaints the menu that the panel was covering.
                    MForm.NewMenu.menu.ReDraw();
                    return;
                }
                // Every key that does not return refreshes, which also reloads a stored page after
                // navigation or deletion.
                ReFresh(false);
            }
        }
		/// <summary>
		/// Fires every 2000 ms while the panel is shown, to keep the live page current.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Shares the lock with OnMenuKeyDown so a tick cannot redraw halfway through a page or
			// report change.
			lock(this)
			{
				// ByTimer is true, so a stored page keeps the values from the last key-driven read
				// and only the header, page count and live page change.
				ReFresh(true);
			}
		}
		#endregion
	}
}
