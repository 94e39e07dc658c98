/*
 * Shows nine device properties as rows on a fixed-size form and lets the user edit them from the
 * keyboard. Each paint after the form gains focus copies the values from MForm.Device into the
 * value labels. Up and Down move the highlight with MenuKeyUpDown. Return or Right opens the
 * editor stored in MenuWindows for the current row, passing it a handler on the device object that
 * writes the new value back. Escape or Left saves through SaveCurrProjName if an editor was
 * opened, then hides this form and the error list and redraws the underlying menu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SELVETIX.Variables;
using static SELVETIX.MainForm;
using System.Collections;
using OpenNETCF.Drawing;
using Menu.VirtualKeyboard;
using Dlgs = OpenNETCF.Windows.Forms;


namespace Menu {
  public class VIPProperties : Form
  {
    /// <summary>
    /// 1-based current item, kept between 1 and CountPunkts.
    /// </summary>
    byte CurrPunkt = 1;
    /// <summary>
    /// Nonzero once any editor has been opened since the last successful exit; the exit code checks
    /// it to decide whether to save.
    /// </summary>
    byte Changed;
    /// <summary>
    /// The device object whose values are displayed and whose handlers receive edits. It is null
    /// until the first paint.
    /// </summary>
    DeviceVariables This;
    /// <summary>
    /// 0 asks the next paint to reread the device values, and that paint sets it to 1. A value of 2
    /// would reread on every paint without being reset.
    /// </summary>
    byte OnePaint;
    /// <summary>
    /// Upper bound for CurrPunkt. It must equal the number of MenuWindows entries and the cases in
    /// MenuKeyUpDown and MenuKeyDown.
    /// </summary>
    byte CountPunkts = 9;
    /// <summary>
    /// Starts false, so the first Tab shows the cursor and the next one hides it again.
    /// </summary>
    bool MouseVisible;

    /// <summary>
    /// One editor form per row, indexed by item number minus one.
    /// </summary>
    ArrayList MenuWindows = new ArrayList();
    /// <summary>
    /// Choices for the two selector rows. CompressDataEnable is shown by indexing OnOff, so a
    /// chosen index maps back to the same text.
    /// </summary>
    ArrayList YesNoList = new ArrayList();

    /// <summary>
    /// MForm.Keyboard and MForm.UniSelForm are read once, here. If either is null at this point,
    /// its rows open nothing, because MenuKeyDown checks each entry for null.
    /// </summary>
    public VIPProperties()
    {
      InitializeComponent();
      // YesNoList follows the order of OnOff, so a selector index is also an OnOff index.
      for (byte i = 0; i < Constants_Enums.OnOff.Length; i++ )
      {
        YesNoList.Add(new NamesClass());
        ((NamesClass)YesNoList[i]).Name = Constants_Enums.OnOff[i];
      }
      YesNoList.TrimToSize();
      // Entry order must match item numbers 1 to 9 and the switch in MenuKeyDown. The switch casts
      // items 1 to 7 to the keyboard form and items 8 and 9 to the selector.
      MenuWindows.Add(MForm.Keyboard);      // №1
      MenuWindows.Add(MForm.Keyboard);      // №2 
      MenuWindows.Add(MForm.Keyboard);      // №3 
      MenuWindows.Add(MForm.Keyboard);      // №4 
      MenuWindows.Add(MForm.Keyboard);      // №5 
      MenuWindows.Add(MForm.Keyboard);      // №6
      MenuWindows.Add(MForm.Keyboard);      // №7 
      MenuWindows.Add(MForm.UniSelForm);    // №8
      MenuWindows.Add(MForm.UniSelForm);    // №9
      //----------------------------------------------------
      MenuWindows.TrimToSize();
    }

    protected override void Dispose( bool disposing ) { base.Dispose( disposing ); }

    /// <summary>
    /// Builds nine rows. Each row is a 257 by 17 panel placed 18 px below the previous one (y = 1,
    /// 19, … 145) and holds a name label and a right-aligned value label, with a 10 px picture
    /// beside it at x = 264. Row 1 starts in the highlighted colours and the rest in silver, which
    /// matches CurrPunkt starting at 1. The label texts set here are replaced on the first paint.
    /// KeyPreview lets MenuKeyDown receive keys before child controls do.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VIPProperties));
      this.pictureBox4 = new System.Windows.Forms.PictureBox();
      this.DeviceTypePanel = new System.Windows.Forms.Panel();
      this.valDeviceTypeL = new System.Windows.Forms.Label();
      this.DeviceTypeLabel = new System.Windows.Forms.Label();
      this.pictureBox5 = new System.Windows.Forms.PictureBox();
      this.ErrMissingCountPanel = new System.Windows.Forms.Panel();
      this.valErrMissingCountL = new System.Windows.Forms.Label();
      this.ErrMissingCountLabel = new System.Windows.Forms.Label();
      this.pictureBox13 = new System.Windows.Forms.PictureBox();
      this.TypePanel = new System.Windows.Forms.Panel();
      this.valTypeL = new System.Windows.Forms.Label();
      this.TypeLabel = new System.Windows.Forms.Label();
      this.SlotCountPanel = new System.Windows.Forms.Panel();
      this.valSlotCountL = new System.Windows.Forms.Label();
      this.SlotCountLabel = new System.Windows.Forms.Label();
      this.pictureBox6 = new System.Windows.Forms.PictureBox();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.ZavNumPanel = new System.Windows.Forms.Panel();
      this.valZavNumL = new System.Windows.Forms.Label();
      this.ZavNumLabel = new System.Windows.Forms.Label();
      this.pictureBox2 = new System.Windows.Forms.PictureBox();
      this.BlockLengthPanel = new System.Windows.Forms.Panel();
      this.valBlockLengthL = new System.Windows.Forms.Label();
      this.BlockLengthLabel = new System.Windows.Forms.Label();
      this.PrecisionPanel = new System.Windows.Forms.Panel();
      this.valPrecisionL = new System.Windows.Forms.Label();
      this.PrecisionLabel = new System.Windows.Forms.Label();
      this.pictureBox3 = new System.Windows.Forms.PictureBox();
      this.pictureBox7 = new System.Windows.Forms.PictureBox();
      this.CompressDataEnablePanel = new System.Windows.Forms.Panel();
      this.valCompressDataEnableLabel = new System.Windows.Forms.Label();
      this.CompressDataEnableLabel = new System.Windows.Forms.Label();
      this.pictureBox8 = new System.Windows.Forms.PictureBox();
      this.KbdHookPanel = new System.Windows.Forms.Panel();
      this.valKbdHookLabel = new System.Windows.Forms.Label();
      this.KbdHookLabel = new System.Windows.Forms.Label();
      this.DeviceTypePanel.SuspendLayout();
      this.ErrMissingCountPanel.SuspendLayout();
      this.TypePanel.SuspendLayout();
      this.SlotCountPanel.SuspendLayout();
      this.ZavNumPanel.SuspendLayout();
      this.BlockLengthPanel.SuspendLayout();
      this.PrecisionPanel.SuspendLayout();
      this.CompressDataEnablePanel.SuspendLayout();
      this.KbdHookPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // pictureBox4
      // 
      this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
      this.pictureBox4.Location = new System.Drawing.Point(264, 78);
      this.pictureBox4.Name = "pictureBox4";
      this.pictureBox4.Size = new System.Drawing.Size(10, 10);
      this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      // 
      // DeviceTypePanel
      // 
      this.DeviceTypePanel.BackColor = System.Drawing.Color.Silver;
      this.DeviceTypePanel.Controls.Add(this.valDeviceTypeL);
      this.DeviceTypePanel.Controls.Add(this.DeviceTypeLabel);
      this.DeviceTypePanel.Location = new System.Drawing.Point(1, 19);
      this.DeviceTypePanel.Name = "DeviceTypePanel";
      this.DeviceTypePanel.Size = new System.Drawing.Size(257, 17);
      // 
      // valDeviceTypeL
      // 
      this.valDeviceTypeL.ForeColor = System.Drawing.Color.Red;
      this.valDeviceTypeL.Location = new System.Drawing.Point(136, 1);
      this.valDeviceTypeL.Name = "valDeviceTypeL";
      this.valDeviceTypeL.Size = new System.Drawing.Size(112, 17);
      this.valDeviceTypeL.Text = "[34]PMT 5901";
      this.valDeviceTypeL.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // DeviceTypeLabel
      // 
      this.DeviceTypeLabel.ForeColor = System.Drawing.Color.Black;
      this.DeviceTypeLabel.Location = new System.Drawing.Point(4, 1);
      this.DeviceTypeLabel.Name = "DeviceTypeLabel";
      this.DeviceTypeLabel.Size = new System.Drawing.Size(244, 17);
      this.DeviceTypeLabel.Text = "Имя типа :";
      // 
      // pictureBox5
      // 
      this.pictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox5.Image")));
      this.pictureBox5.Location = new System.Drawing.Point(264, 24);
      this.pictureBox5.Name = "pictureBox5";
      this.pictureBox5.Size = new System.Drawing.Size(10, 10);
      this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      // 
      // ErrMissingCountPanel
      // 
      this.ErrMissingCountPanel.BackColor = System.Drawing.Color.Silver;
      this.ErrMissingCountPanel.Controls.Add(this.valErrMissingCountL);
      this.ErrMissingCountPanel.Controls.Add(this.ErrMissingCountLabel);
      this.ErrMissingCountPanel.Location = new System.Drawing.Point(1, 73);
      this.ErrMissingCountPanel.Name = "ErrMissingCountPanel";
      this.ErrMissingCountPanel.Size = new System.Drawing.Size(257, 17);
      // 
      // valErrMissingCountL
      // 
      this.valErrMissingCountL.ForeColor = System.Drawing.Color.Red;
      this.valErrMissingCountL.Location = new System.Drawing.Point(200, 1);
      this.valErrMissingCountL.Name = "valErrMissingCountL";
      this.valErrMissingCountL.Size = new System.Drawing.Size(40, 17);
      this.valErrMissingCountL.Text = "2";
      this.valErrMissingCountL.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // ErrMissingCountLabel
      // 
      this.ErrMissingCountLabel.ForeColor = System.Drawing.Color.Black;
      this.ErrMissingCountLabel.Location = new System.Drawing.Point(4, 1);
      this.ErrMissingCountLabel.Name = "ErrMissingCountLabel";
      this.ErrMissingCountLabel.Size = new System.Drawing.Size(244, 17);
      this.ErrMissingCountLabel.Text = "Число игнор. пропущ. ответов :";
      // 
      // pictureBox13
      // 
      this.pictureBox13.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox13.Image")));
      this.pictureBox13.Location = new System.Drawing.Point(264, 42);
      this.pictureBox13.Name = "pictureBox13";
      this.pictureBox13.Size = new System.Drawing.Size(10, 10);
      this.pictureBox13.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      // 
      // TypePanel
      // 
      this.TypePanel.BackColor = System.Drawing.Color.Silver;
      this.TypePanel.Controls.Add(this.valTypeL);
      this.TypePanel.Controls.Add(this.TypeLabel);
      this.TypePanel.Location = new System.Drawing.Point(1, 37);
      this.TypePanel.Name = "TypePanel";
      this.TypePanel.Size = new System.Drawing.Size(257, 17);
      // 
      // valTypeL
      // 
      this.valTypeL.ForeColor = System.Drawing.Color.Red;
      this.valTypeL.Location = new System.Drawing.Point(184, 1);
      this.valTypeL.Name = "valTypeL";
      this.valTypeL.Size = new System.Drawing.Size(56, 17);
      this.valTypeL.Text = "34";
      this.valTypeL.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // TypeLabel
      // 
      this.TypeLabel.ForeColor = System.Drawing.Color.Black;
      this.TypeLabel.Location = new System.Drawing.Point(4, 1);
      this.TypeLabel.Name = "TypeLabel";
      this.TypeLabel.Size = new System.Drawing.Size(244, 17);
      this.TypeLabel.Text = "Тип прибора :";
      // 
      // SlotCountPanel
      // 
      this.SlotCountPanel.BackColor = System.Drawing.Color.Silver;
      this.SlotCountPanel.Controls.Add(this.valSlotCountL);
      this.SlotCountPanel.Controls.Add(this.SlotCountLabel);
      this.SlotCountPanel.Location = new System.Drawing.Point(1, 55);
      this.SlotCountPanel.Name = "SlotCountPanel";
      this.SlotCountPanel.Size = new System.Drawing.Size(257, 17);
      // 
      // valSlotCountL
      // 
      this.valSlotCountL.ForeColor = System.Drawing.Color.Red;
      this.valSlotCountL.Location = new System.Drawing.Point(184, 1);
      this.valSlotCountL.Name = "valSlotCountL";
      this.valSlotCountL.Size = new System.Drawing.Size(56, 17);
      this.valSlotCountL.Text = "7";
      this.valSlotCountL.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // SlotCountLabel
      // 
      this.SlotCountLabel.ForeColor = System.Drawing.Color.Black;
      this.SlotCountLabel.Location = new System.Drawing.Point(4, 1);
      this.SlotCountLabel.Name = "SlotCountLabel";
      this.SlotCountLabel.Size = new System.Drawing.Size(244, 17);
      this.SlotCountLabel.Text = "Число слотов для устройств :";
      // 
      // pictureBox6
      // 
      this.pictureBox6.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox6.Image")));
      this.pictureBox6.Location = new System.Drawing.Point(264, 60);
      this.pictureBox6.Name = "pictureBox6";
      this.pictureBox6.Size = new System.Drawing.Size(10, 10);
      this.pictureBox6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      // 
      // pictureBox1
      // 
      this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
      this.pictureBox1.Location = new System.Drawing.Point(264, 6);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(10, 10);
      this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      // 
      // ZavNumPanel
      // 
      this.ZavNumPanel.BackColor = System.Drawing.Color.DarkBlue;
      this.ZavNumPanel.Controls.Add(this.valZavNumL);
      this.ZavNumPanel.Controls.Add(this.ZavNumLabel);
      this.ZavNumPanel.Location = new System.Drawing.Point(1, 1);
      this.ZavNumPanel.Name = "ZavNumPanel";
      this.ZavNumPanel.Size = new System.Drawing.Size(257, 17);
      // 
      // valZavNumL
      // 
      this.valZavNumL.ForeColor = System.Drawing.Color.Yellow;
      this.valZavNumL.Location = new System.Drawing.Point(136, 1);
      this.valZavNumL.Name = "valZavNumL";
      this.valZavNumL.Size = new System.Drawing.Size(112, 17);
      this.valZavNumL.Text = "1234";
      this.valZavNumL.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // ZavNumLabel
      // 
      this.ZavNumLabel.ForeColor = System.Drawing.Color.White;
      this.ZavNumLabel.Location = new System.Drawing.Point(4, 1);
      this.ZavNumLabel.Name = "ZavNumLabel";
      this.ZavNumLabel.Size = new System.Drawing.Size(244, 17);
      this.ZavNumLabel.Text = "Заводской номер :";
      // 
      // pictureBox2
      // 
      this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
      this.pictureBox2.Location = new System.Drawing.Point(264, 96);
      this.pictureBox2.Name = "pictureBox2";
      this.pictureBox2.Size = new System.Drawing.Size(10, 10);
      this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      // 
      // BlockLengthPanel
      // 
      this.BlockLengthPanel.BackColor = System.Drawing.Color.Silver;
      this.BlockLengthPanel.Controls.Add(this.valBlockLengthL);
      this.BlockLengthPanel.Controls.Add(this.BlockLengthLabel);
      this.BlockLengthPanel.Location = new System.Drawing.Point(1, 91);
      this.BlockLengthPanel.Name = "BlockLengthPanel";
      this.BlockLengthPanel.Size = new System.Drawing.Size(257, 17);
      // 
      // valBlockLengthL
      // 
      this.valBlockLengthL.ForeColor = System.Drawing.Color.Red;
      this.valBlockLengthL.Location = new System.Drawing.Point(184, 1);
      this.valBlockLengthL.Name = "valBlockLengthL";
      this.valBlockLengthL.Size = new System.Drawing.Size(56, 17);
      this.valBlockLengthL.Text = "10";
      this.valBlockLengthL.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // BlockLengthLabel
      // 
      this.BlockLengthLabel.ForeColor = System.Drawing.Color.Black;
      this.BlockLengthLabel.Location = new System.Drawing.Point(4, 1);
      this.BlockLengthLabel.Name = "BlockLengthLabel";
      this.BlockLengthLabel.Size = new System.Drawing.Size(244, 17);
      this.BlockLengthLabel.Text = "Длина архивного блока";
      // 
      // PrecisionPanel
      // 
      this.PrecisionPanel.BackColor = System.Drawing.Color.Silver;
      this.PrecisionPanel.Controls.Add(this.valPrecisionL);
      this.PrecisionPanel.Controls.Add(this.PrecisionLabel);
      this.PrecisionPanel.Location = new System.Drawing.Point(1, 109);
      this.PrecisionPanel.Name = "PrecisionPanel";
      this.PrecisionPanel.Size = new System.Drawing.Size(257, 17);
      // 
      // valPrecisionL
      // 
      this.valPrecisionL.ForeColor = System.Drawing.Color.Red;
      this.valPrecisionL.Location = new System.Drawing.Point(160, 1);
      this.valPrecisionL.Name = "valPrecisionL";
      this.valPrecisionL.Size = new System.Drawing.Size(80, 17);
      this.valPrecisionL.Text = "0.00001";
      this.valPrecisionL.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // PrecisionLabel
      // 
      this.PrecisionLabel.ForeColor = System.Drawing.Color.Black;
      this.PrecisionLabel.Location = new System.Drawing.Point(4, 1);
      this.PrecisionLabel.Name = "PrecisionLabel";
      this.PrecisionLabel.Size = new System.Drawing.Size(244, 17);
      this.PrecisionLabel.Text = "Точность сравнения";
      // 
      // pictureBox3
      // 
      this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
      this.pictureBox3.Location = new System.Drawing.Point(264, 114);
      this.pictureBox3.Name = "pictureBox3";
      this.pictureBox3.Size = new System.Drawing.Size(10, 10);
      this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      // 
      // pictureBox7
      // 
      this.pictureBox7.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox7.Image")));
      this.pictureBox7.Location = new System.Drawing.Point(264, 132);
      this.pictureBox7.Name = "pictureBox7";
      this.pictureBox7.Size = new System.Drawing.Size(10, 10);
      this.pictureBox7.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      // 
      // CompressDataEnablePanel
      // 
      this.CompressDataEnablePanel.BackColor = System.Drawing.Color.Silver;
      this.CompressDataEnablePanel.Controls.Add(this.valCompressDataEnableLabel);
      this.CompressDataEnablePanel.Controls.Add(this.CompressDataEnableLabel);
      this.CompressDataEnablePanel.Location = new System.Drawing.Point(1, 127);
      this.CompressDataEnablePanel.Name = "CompressDataEnablePanel";
      this.CompressDataEnablePanel.Size = new System.Drawing.Size(257, 17);
      // 
      // valCompressDataEnableLabel
      // 
      this.valCompressDataEnableLabel.ForeColor = System.Drawing.Color.Red;
      this.valCompressDataEnableLabel.Location = new System.Drawing.Point(184, 1);
      this.valCompressDataEnableLabel.Name = "valCompressDataEnableLabel";
      this.valCompressDataEnableLabel.Size = new System.Drawing.Size(56, 17);
      this.valCompressDataEnableLabel.Text = "вкл";
      this.valCompressDataEnableLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // CompressDataEnableLabel
      // 
      this.CompressDataEnableLabel.ForeColor = System.Drawing.Color.Black;
      this.CompressDataEnableLabel.Location = new System.Drawing.Point(4, 1);
      this.CompressDataEnableLabel.Name = "CompressDataEnableLabel";
      this.CompressDataEnableLabel.Size = new System.Drawing.Size(244, 17);
      this.CompressDataEnableLabel.Text = "Сжатое архивирование";
      // 
      // pictureBox8
      // 
      this.pictureBox8.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox8.Image")));
      this.pictureBox8.Location = new System.Drawing.Point(264, 150);
      this.pictureBox8.Name = "pictureBox8";
      this.pictureBox8.Size = new System.Drawing.Size(10, 10);
      this.pictureBox8.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      // 
      // KbdHookPanel
      // 
      this.KbdHookPanel.BackColor = System.Drawing.Color.Silver;
      this.KbdHookPanel.Controls.Add(this.valKbdHookLabel);
      this.KbdHookPanel.Controls.Add(this.KbdHookLabel);
      this.KbdHookPanel.Location = new System.Drawing.Point(1, 145);
      this.KbdHookPanel.Name = "KbdHookPanel";
      this.KbdHookPanel.Size = new System.Drawing.Size(257, 17);
      // 
      // valKbdHookLabel
      // 
      this.valKbdHookLabel.ForeColor = System.Drawing.Color.Red;
      this.valKbdHookLabel.Location = new System.Drawing.Point(184, 1);
      this.valKbdHookLabel.Name = "valKbdHookLabel";
      this.valKbdHookLabel.Size = new System.Drawing.Size(56, 17);
      this.valKbdHookLabel.Text = "вкл";
      this.valKbdHookLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // KbdHookLabel
      // 
      this.KbdHookLabel.ForeColor = System.Drawing.Color.Black;
      this.KbdHookLabel.Location = new System.Drawing.Point(4, 1);
      this.KbdHookLabel.Name = "KbdHookLabel";
      this.KbdHookLabel.Size = new System.Drawing.Size(244, 17);
      this.KbdHookLabel.Text = "Блокировка клавиатуры";
      // 
      // VIPProperties
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.ControlBox = false;
      this.Controls.Add(this.pictureBox8);
      this.Controls.Add(this.KbdHookPanel);
      this.Controls.Add(this.pictureBox7);
      this.Controls.Add(this.CompressDataEnablePanel);
      this.Controls.Add(this.pictureBox2);
      this.Controls.Add(this.BlockLengthPanel);
      this.Controls.Add(this.PrecisionPanel);
      this.Controls.Add(this.pictureBox3);
      this.Controls.Add(this.pictureBox1);
      this.Controls.Add(this.ZavNumPanel);
      this.Controls.Add(this.pictureBox6);
      this.Controls.Add(this.TypePanel);
      this.Controls.Add(this.SlotCountPanel);
      this.Controls.Add(this.pictureBox13);
      this.Controls.Add(this.pictureBox5);
      this.Controls.Add(this.ErrMissingCountPanel);
      this.Controls.Add(this.DeviceTypePanel);
      this.Controls.Add(this.pictureBox4);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "VIPProperties";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Закрытые свойства (tab->mouse)";
      this.ClientSize = new System.Drawing.Size(282, 166);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.DevProperties_Paint);
      this.GotFocus += new System.EventHandler(this.DevProperties_GotFocus);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MenuKeyDown);
      this.DeviceTypePanel.ResumeLayout(false);
      this.ErrMissingCountPanel.ResumeLayout(false);
      this.TypePanel.ResumeLayout(false);
      this.SlotCountPanel.ResumeLayout(false);
      this.ZavNumPanel.ResumeLayout(false);
      this.BlockLengthPanel.ResumeLayout(false);
      this.PrecisionPanel.ResumeLayout(false);
      this.CompressDataEnablePanel.ResumeLayout(false);
      this.KbdHookPanel.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    Panel DeviceTypePanel;
    Label valDeviceTypeL;
    Label DeviceTypeLabel;
    Panel TypePanel;
    Label valTypeL;
    Label TypeLabel;
    Panel SlotCountPanel;
    Label valSlotCountL;
    Label SlotCountLabel;
    PictureBox pictureBox4;
    PictureBox pictureBox5;
    PictureBox pictureBox13;
    PictureBox pictureBox6;
    PictureBox pictureBox1;
    Panel ZavNumPanel;
    Label valZavNumL;
    Label ZavNumLabel;
    PictureBox pictureBox2;
    Panel ErrMissingCountPanel;
    Label valErrMissingCountL;
    Label ErrMissingCountLabel;
    Panel BlockLengthPanel;
    Label valBlockLengthL;
    Label BlockLengthLabel;
    PictureBox pictureBox3;
    Panel PrecisionPanel;
    Label valPrecisionL;
    Label PrecisionLabel;
    PictureBox pictureBox7;
    Panel CompressDataEnablePanel;
    Label valCompressDataEnableLabel;
    Label CompressDataEnableLabel;
    PictureBox pictureBox8;
    Panel KbdHookPanel;
    Label valKbdHookLabel;
    Label KbdHookLabel;

    /// <summary>
    /// N is the 1-based item number (1 to 9, top to bottom). Any other value changes nothing, so
    /// callers may pass out-of-range neighbours.
    /// </summary>
    private void MenuKeyUpDown(int N, Color CPanel, Color CLabel, Color CValue)
    {
      // Recolours one row: the panel background, the name label and the value label.
      switch (N)
      {
        case 1:
          ZavNumPanel.BackColor = CPanel;
          valZavNumL.ForeColor = CValue;
          ZavNumLabel.ForeColor = CLabel;
          break;

        case 2:
          DeviceTypePanel.BackColor = CPanel;
          valDeviceTypeL.ForeColor = CValue;
          DeviceTypeLabel.ForeColor = CLabel;
          break;

        case 3:
          TypePanel.BackColor = CPanel;
          valTypeL.ForeColor = CValue;
          TypeLabel.ForeColor = CLabel;
          break;

        case 4:
          SlotCountPanel.BackColor = CPanel;
          valSlotCountL.ForeColor = CValue;
          SlotCountLabel.ForeColor = CLabel;
          break;

        case 5:
          ErrMissingCountPanel.BackColor = CPanel;
          valErrMissingCountL.ForeColor = CValue;
          ErrMissingCountLabel.ForeColor = CLabel;
          break;

        case 6:
          BlockLengthPanel.BackColor = CPanel;
          valBlockLengthL.ForeColor = CValue;
          BlockLengthLabel.ForeColor = CLabel;
          break;

        case 7:
          PrecisionPanel.BackColor = CPanel;
          valPrecisionL.ForeColor = CValue;
          PrecisionLabel.ForeColor = CLabel;
          break;

        case 8:
          CompressDataEnablePanel.BackColor = CPanel;
          valCompressDataEnableLabel.ForeColor = CValue;
          CompressDataEnableLabel.ForeColor = CLabel;
          break;

        case 9:
          KbdHookPanel.BackColor = CPanel;
          valKbdHookLabel.ForeColor = CValue;
          KbdHookLabel.ForeColor = CLabel;
          break;
      }
    }

    private void MenuKeyDown(object sender, KeyEventArgs e)
    {
      // Toggles the device save flag and returns, so these keys never move or open anything.
      if (e.KeyCode == Keys.F12 || e.KeyCode == Keys.F2)
      {
        MForm.Device.NeedToButtonSave = !MForm.Device.NeedToButtonSave;
        return;
      }
      // Kept so the highlight is redrawn only when an arrow key actually moved it.
      byte OldPunkt = CurrPunkt;
      // There is no wrap-around. Down on row 9 and Up on row 1 leave CurrPunkt unchanged, so no
      // repaint follows.
      if (e.KeyCode == Keys.Down) { if (CurrPunkt < CountPunkts) CurrPunkt++; }
      if (e.KeyCode == Keys.Up) { if (CurrPunkt > 1) CurrPunkt--; }
      if (OldPunkt != CurrPunkt)
      {
        // Moves are one step at a time, so only the rows next to the new one can still be
        // highlighted. At the ends N becomes 0 or 10, which MenuKeyUpDown ignores.
        MenuKeyUpDown(CurrPunkt - 1, Color.Silver, Color.Black, Color.Red);
        // Example: Down from row 3 to row 4 resets row 3, highlights row 4 and resets row 5, which
        // was already plain.
        MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White, Color.Yellow);
        MenuKeyUpDown(CurrPunkt + 1, Color.Silver, Color.Black, Color.Red);
      }
      // Opens the editor for the current row. This check runs after the movement code, so it
      // always uses the row that is current after this key.
      if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Right)
      {
        // The editor is placed just right of this form and level with the row: 29 px down plus 18
        // px per row. For row 3 that is Location.Y + 65.
        if (MenuWindows[CurrPunkt - 1] != null)
        {
          // Set when an editor opens, even if the value is left unchanged, so leaving afterwards
          // always attempts a save.
          Changed = 1;
          ((Control)MenuWindows[CurrPunkt - 1]).Location
            = new Point(Location.X + Width - 4, Location.Y + 29 + ((CurrPunkt - 1) * 18));
          // Rows 1 to 7 pass the caption, the current label text, a number that is 1 for the two
          // text rows, 2 for the integer rows and 4 for precision, and two further numbers per row
          // (0 and 0, 1 and 255, 1 and 50, 1 and 10, 1 and 250, 0 and 0.1). Rows 8 and 9 pass
          // YesNoList together with a getter and a setter from the device.
          switch (CurrPunkt)
          {
            //-----------------------------
            case 1: ((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog
              ("Заводской номер :", valZavNumL.Text, 1, 0, 0, new VirtualKeyboardFullForm.Set_Val_Handler(This.Set_ZavNumber));
              break;
            //-----------------------------
            case 2: ((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog
              ("Имя типа :", valDeviceTypeL.Text, 1, 0, 0, new VirtualKeyboardFullForm.Set_Val_Handler(This.Set_DeviceType));
              break;
            //-----------------------------
            case 3: ((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog
              ("Тип прибора :", valTypeL.Text, 2, 1, 255, new VirtualKeyboardFullForm.Set_Val_Handler(This.Set_Type));
              break;
            //-----------------------------
            case 4: ((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog
              ("Число слотов для устройств :", valSlotCountL.Text, 2, 1, 50, new VirtualKeyboardFullForm.Set_Val_Handler(This.Set_SlotCount));
              break;
            //-----------------------------
            case 5: ((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog
              ("Число игнор. пропущ. ответов :", valErrMissingCountL.Text, 2, 1, 10, new VirtualKeyboardFullForm.Set_Val_Handler(This.Set_ErrMissingCount));
              break;
            //-----------------------------
            case 6: ((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog
              ("Длина архивного блока:", valBlockLengthL.Text, 2, 1, 250, new VirtualKeyboardFullForm.Set_Val_Handler(This.Set_BlockLength));
              break;
            //-----------------------------
            case 7: ((VirtualKeyboardFullForm)MenuWindows[CurrPunkt - 1]).ShowDialog
              ("Точность сравнения", valPrecisionL.Text, 4, 0, 0.1, new VirtualKeyboardFullForm.Set_Val_Handler(This.Set_Precision));
              break;
            //-----------------------------
            case 8: ((UniSelMenuForm)MenuWindows[CurrPunkt - 1]).ShowDialog(this, YesNoList
              , 0, "Сжатое архивирование", null, null, new UniSelMenuForm.Get_Val_Handler(This.Get_CompressDataEnable)
              ,new UniSelMenuForm.Set_Val_Handler(This.Set_CompressDataEnable)); 
              break;
            //-----------------------------
            case 9: ((UniSelMenuForm)MenuWindows[CurrPunkt - 1]).ShowDialog(this, YesNoList
              , 0, "Блокировка клавиатуры", null, null, new UniSelMenuForm.Get_Val_Handler(This.Get_KbdHook)
              ,new UniSelMenuForm.Set_Val_Handler(This.Set_KbdHook));
              break;
            //-----------------------------
          }
          // Без оконного менеджера (Mono) GotFocus после клавиатуры не приходит: значения перечитываются здесь
          if (MenuWindows[CurrPunkt - 1] is VirtualKeyboardFullForm)
          {
            // Clearing OnePaint before Invalidate makes the forced paint reread the device, so the
            // label shows the value the keyboard handler just stored.
            OnePaint = 0;
            Invalidate();
          }
        }
      }
      // Exit keys. The highlight is moved back to row 1 before the save is tried, even when the
      // form then stays open.
      if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Left)
      {
        MenuKeyUpDown(CurrPunkt, Color.Silver, Color.Black, Color.Red);
        // Resets the highlight to the first row so the next opening starts there.
        CurrPunkt = 1;
        MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White, Color.Yellow);
        // If the save fails, the dialog stays visible and Changed stays set, so the next exit
        // tries again.
        if (Changed > 0 && !This.SaveCurrProjName())
        {
          // The warning appears at a fixed screen point rather than relative to this form.
          MForm.Message.Location = new Point(228, 240);
          MForm.Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.SaveSettingsErrText, 1, null);
        }
        else
        {
          Changed = 0;
          // Each control is refreshed right after it is hidden, so it disappears before the
          // blocking DoEvents and ReDraw calls that follow.
          MForm.ErrList.Visible = false;
          MForm.ErrList.Refresh();
          MForm.ErrListLabel.Visible = false;
          MForm.ErrListLabel.Refresh();
          // Lets the hide be processed before the underlying menu redraws over the freed area.
          Visible = false; Application.DoEvents();
          MForm.NewMenu.menu.ReDraw();
        }
      }
      if (e.KeyCode == Keys.Tab)
      {
        // The caption names this Tab toggle for the mouse cursor.
        if (!MouseVisible) { Cursor.Show(); MouseVisible = true; }
        else { Cursor.Hide(); MouseVisible = false; }
      }
      // Screen capture through MForm.BitmapSave works whatever row is selected and does not change
      // the menu state.
      if (e.KeyCode == Keys.Snapshot) { MForm.BitmapSave(true); }
    }

    private void DevProperties_Paint(object sender, PaintEventArgs e)
    {
      // GotFocus resets OnePaint to 0. The values are then reread from MForm.Device on the first
      // paint after each focus and kept on later paints. This also refreshes the labels after an
      // editor dialog has written through the handlers.
      if (OnePaint == 0 || OnePaint == 2)
      {
        // This is assigned only here, so the edit handlers in MenuKeyDown rely on a paint having
        // happened first.
        This = MForm.Device;
        valZavNumL.Text = This.ZavNumber;
        valDeviceTypeL.Text = This.DeviceType;
        valTypeL.Text = This.Type.ToString();
        valSlotCountL.Text = This.SlotCount.ToString();
        valErrMissingCountL.Text = This.ErrMissingCount.ToString();
        valBlockLengthL.Text = This.BlockLength.ToString();
        valPrecisionL.Text = This.Precision.ToString();
        // CompressDataEnable is used as an index into OnOff and must be below OnOff.Length.
        valCompressDataEnableLabel.Text = Constants_Enums.OnOff[This.CompressDataEnable];
        valKbdHookLabel.Text = This.Get_strKbdHook();
        if (OnePaint == 0) OnePaint = 1;
      }
      // Example: at Y = 500 with Height 190, the bottom edge is at 690, which is more than 600, so
      // the form moves up to Y = 400. Forms that already fit are not moved.
      Point P = this.Location;
      // Keeps the bottom edge above 600 px by lifting the form to end at 590.
      if (P.Y + this.Height > 600) this.Location = new Point(this.Location.X,590 - this.Height);
    }

    /// <summary>
    /// Regaining focus, for example when a dialog shown over this form closes, makes the next paint
    /// reload every value from the device.
    /// </summary>
    private void DevProperties_GotFocus(object sender, EventArgs e) { OnePaint = 0; }
  }
}
