/*
 * Shows a full-screen start-up window with a bold log list and a small animated marker. When the
 * form loads, it wraps itself in a GraphicsVALMETRA surface and starts a background loop that
 * moves a 20x20 block along the row at PenY. Start-up code adds log lines with LoadLogAdd and ends
 * with Disable. Disable stops the loop, waits for it, releases the surface and hides the form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using OpenNETCF.Windows.Forms;
using DrawingVALMETRA;

namespace SELVETIX
{
  /// <summary>
  /// Start-up splash. LoadLogAdd appends lines while a background thread animates a marker.
  /// </summary>
  public class StartDemoForm : System.Windows.Forms.Form
  {
    /// <summary>
    /// Pause in milliseconds between marker steps, so one step of PenStep pixels gives about three
    /// pixels per second.
    /// </summary>
    private const int CycleFreq = 330;

    private Thread RedrawThread;
    private OpenNETCF.Windows.Forms.PictureBoxEx pictureBoxEx1;
    public ListBox LoadLog;
    private Label label1;
    private Label label3;
    public Label VersionLbl;
    private Label label2;
    private Panel panel1;
    private Label label4;
    private GraphicsVALMETRA Holst = null;

    private bool StopThread = false;
    private int PenX = 790;
    private int PenY = 131;
    private int PenStep = 1;
    private Color Pen0 = Color.Green;
    private Color Pen1 = Color.Orange;
    private Color PenPen = Color.Blue;

    public StartDemoForm()
    {
      InitializeComponent();
    }

    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.pictureBoxEx1 = new OpenNETCF.Windows.Forms.PictureBoxEx();
      this.LoadLog = new System.Windows.Forms.ListBox();
      this.label1 = new System.Windows.Forms.Label();
      this.VersionLbl = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.label4 = new System.Windows.Forms.Label();

      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StartDemoForm));
      this.pictureBoxEx1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxEx1.Image")));
      this.pictureBoxEx1.Size = new System.Drawing.Size(800, 40);
      this.pictureBoxEx1.TransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), 0, ((System.Byte)(255)));
      this.LoadLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
      this.LoadLog.Location = new System.Drawing.Point(8, 152);
      this.LoadLog.Size = new System.Drawing.Size(776, 416);
      this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 50F, System.Drawing.FontStyle.Bold);
      this.label1.ForeColor = System.Drawing.Color.Firebrick;
      this.label1.Location = new System.Drawing.Point(112, 48);
      this.label1.Size = new System.Drawing.Size(576, 80);
      this.label1.Text = "MultiScreen";
      this.label1.TextAlign = ContentAlignment.TopCenter;
      this.VersionLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
      this.VersionLbl.Location = new System.Drawing.Point(0, 580);
      this.VersionLbl.Size = new System.Drawing.Size(800, 16);
      this.VersionLbl.Text = "  Copyright © 2006 НПП \"ПРИМЕР\" by John Smith, version 1.0.0000, date 31.01.2006";
      this.VersionLbl.TextAlign = ContentAlignment.TopCenter;

      this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
      this.label3.ForeColor = System.Drawing.Color.Green;
      this.label3.Location = new System.Drawing.Point(112, 118);
      this.label3.Size = new System.Drawing.Size(576, 24);
      this.label3.Text = "Регистратор многоканальный технологический ( PMT 59 )";
      this.label3.TextAlign = ContentAlignment.TopCenter;

      this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold);
      this.label2.ForeColor = System.Drawing.Color.White;
      this.label2.Location = new System.Drawing.Point(616, 2);
      this.label2.Size = new System.Drawing.Size(176, 16);
      this.label2.Text = "Scientific Industrial Company";
      this.label2.TextAlign = ContentAlignment.TopCenter;
      this.panel1.BackColor = System.Drawing.Color.RoyalBlue;
      this.panel1.Controls.Add(this.label4);
      this.panel1.Controls.Add(this.label2);
      this.panel1.Location = new System.Drawing.Point(0, 40);
      this.panel1.Size = new System.Drawing.Size(800, 16);
      this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold);
      this.label4.ForeColor = System.Drawing.Color.White;
      this.label4.Location = new System.Drawing.Point(0, 2);
      this.label4.Size = new System.Drawing.Size(232, 16);
      this.label4.Text = "Научно-Производственное Предприятие";
      this.label4.TextAlign = ContentAlignment.TopCenter;

      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.BackColor = System.Drawing.Color.White;
      this.ClientSize = new System.Drawing.Size(800, 600);
      this.ControlBox = false;
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.pictureBoxEx1);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.LoadLog);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.VersionLbl);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Load += new System.EventHandler(this.StartDemoForm_Load);
    }

    /// <summary>
    /// Each pass waits CycleFreq (330 ms) and moves PenX by PenStep. Past LoadLog.Width-10, PenX
    /// wraps to 0, a pointer is drawn, and the color alternates between Pen1 and Pen0.
    /// </summary>
    private void WorkCycle()
    {
      while (!StopThread)
      {
        Thread.Sleep(CycleFreq);
        Holst.CopyGraphics(Holst, PenX+PenStep, PenY, 20, 20, PenX, PenY);
        PenX+=PenStep;
        // At the designed list width of 776 the limit is 766, so the starting PenX of 790 becomes
        // 791 and wraps to 0 on the first pass.
        if (PenX > (LoadLog.Width-10))
        {
          PenX = 0;
          Holst.TRPointer(8, 150, PenPen, 3, 1);
          if (PenPen == Color.Green)
          {
            PenPen = Pen1;
          }
          else
          {
            PenPen = Pen0;
          }
        }
      }
      // A null reference tells Disable that the loop has ended.
      RedrawThread = null;
    }

    public void LoadLogAdd(string Mess)
    {
      LoadLog.Items.Add("  " + Mess);
      // Repaints at once, so each line shows even while the caller keeps the UI thread busy
      // between calls.
      LoadLog.Refresh();
    }



    private void StartDemoForm_Load(object sender, System.EventArgs e)
    {
      // The surface must exist before the thread starts, because WorkCycle draws on it after its
      // first sleep.
      Holst = GraphicsVALMETRA.FromControl(this);
      StopThread = false;
      RedrawThread = new Thread(new ThreadStart(WorkCycle));
      RedrawThread.Start();
    }

    /// <summary>
    /// Waits for the animation thread to exit, so Holst is disposed only after drawing stops.
    /// </summary>
    public void Disable()
    {
      StopThread = true;
      // The loop sees StopThread only between passes, so this wait can last up to one CycleFreq
      // sleep plus one drawing pass.
      while (RedrawThread != null)
      {
        Thread.Sleep(10);
      }
      if (Holst != null)
      {
        Holst.Dispose();
        Holst = null;
      }
      this.Hide();
    }


  }
}
