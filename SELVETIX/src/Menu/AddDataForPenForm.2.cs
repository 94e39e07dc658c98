/*
 * Two-column picker that chooses a data source for a pen. The left list holds every peripheral
 * followed by every pen, and the right list holds the entries of the selected device. hCurrPos
 * records which column the arrow keys move. Callers open it through ShowDialog(PenClass), which
 * stores the target pen, keeps the window inside an 800x600 area and blocks. Confirming in the
 * right column passes both selected indexes to Pen.AddData and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Menu
{
  public class AddDataForPenForm : Form
  {
    private ListBox DevList;
    private Label label1;
    private Label label2;
    private ListBox ChanList;

    /// <summary>
    /// 0 means Up and Down move the device list, 1 means they move the channel list. Paint resets
    /// it to 0.
    /// </summary>
    private byte hCurrPos = 0;

    /// <summary>
    /// Set only by ShowDialog(PenClass); AddData is called on it when the choice is confirmed.
    /// </summary>
    SELVETIX.Variables.PenClass Pen = null;

    public AddDataForPenForm() {
      InitializeComponent();
    }

    protected override void Dispose( bool disposing ) {
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.DevList = new System.Windows.Forms.ListBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.ChanList = new System.Windows.Forms.ListBox();

      this.DevList.Location = new System.Drawing.Point(3, 24);
      this.DevList.Size = new System.Drawing.Size(176, 197);
      this.label1.Location = new System.Drawing.Point(3, 3);
      this.label1.Size = new System.Drawing.Size(179, 20);
      this.label1.Text = "Устройство";
      this.label1.TextAlign = ContentAlignment.TopCenter;

      this.label2.Location = new System.Drawing.Point(184, 3);
      this.label2.Size = new System.Drawing.Size(176, 20);
      this.label2.Text = "Канал";
      this.label2.TextAlign = ContentAlignment.TopCenter;
      this.ChanList.Location = new System.Drawing.Point(184, 24);
      this.ChanList.Size = new System.Drawing.Size(176, 197);

      // 
      // AddDataForPenForm
      // 
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.ControlBox = false;
      this.ClientSize = new System.Drawing.Size(363, 224);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.ChanList);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.DevList);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Text = "Выбор канала";
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AccessMenuForm_KeyDown);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.AccessMenuForm_Paint);
    }

    /// <summary>
    /// Every repaint clears both lists and puts focus back in the device column.
    /// </summary>
    private void AccessMenuForm_Paint(object sender, PaintEventArgs e)
    {
      DevList.Items.Clear();
      ChanList.Items.Clear();
       hCurrPos = 0;
      // Pens are added only inside this check, so with no peripherals the device list stays empty.
      if (SELVETIX.MainForm.MForm.Device.Periferals.Count > 0)
      {
        for (byte i = 0; i < SELVETIX.MainForm.MForm.Device.Periferals.Count; i++)
        {
          DevList.Items.Add(((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[i]).Name);
        }
        // Pens come after peripherals, so a device index at or beyond Periferals.Count refers to
        // pen number index minus Periferals.Count.
        for (byte i = 0; i < SELVETIX.MainForm.MForm.Device.Pen.Count; i++)
        {
          DevList.Items.Add(((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[i]).Name);
        }
        DevList.SelectedIndex = 0;
      }
      // The channel list starts with the first peripheral's channels, matching the device
      // selection of 0.
      if (SELVETIX.MainForm.MForm.Device.Periferals.Count > 0)
      {
        for (byte j = 0; j < ((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[0]).Channal.Count; j++)
        {
          ChanList.Items.Add(((SELVETIX.Variables.PeriferalsClass.Channal_class)
            ((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[0]).Channal[j]).Name);
        }
      }
      // No channel is selected until the operator moves into the right column.
      ChanList.SelectedIndex = -1;
      this.Focus();
    }

    private void AccessMenuForm_KeyDown(object sender, KeyEventArgs e)
    {
      // Index into Device.Pen derived from the device selection.
      int p;
      if (e.KeyCode == Keys.F12)
      {
        SELVETIX.MainForm.MForm.Device.NeedToButtonSave = !SELVETIX.MainForm.MForm.Device.NeedToButtonSave;
      }
      else if (e.KeyCode == Keys.Up)
      {
        if (hCurrPos == 0)
        {
          if (DevList.SelectedIndex > 0)
          {
            DevList.SelectedIndex--;
            // A change of device rebuilds the channel list for the new device.
            ChanList.Items.Clear();
            // Example: with 3 peripherals and 2 pens the list has 5 items; index 1 is peripheral
            // 1, and index 4 gives p = 4 - 3 = 1, the second pen.
            if (DevList.SelectedIndex < SELVETIX.MainForm.MForm.Device.Periferals.Count)
            {
              for (byte m = 0; m < ((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[DevList.SelectedIndex]).Channal.Count; m++)
              {
                ChanList.Items.Add(((SELVETIX.Variables.PeriferalsClass.Channal_class)
                  ((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[DevList.SelectedIndex]).Channal[m]).Name);
              }
            }
            else
            {
              p = DevList.SelectedIndex - SELVETIX.MainForm.MForm.Device.Periferals.Count;
              // For a pen, the right list holds two fixed entries, then the Ust names, then the
              // Trend names, so the first Ust is at index 2.
              ChanList.Items.Add("Значение");
              ChanList.Items.Add("Ошибка");
              for (byte m = 0; m < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[p]).Ust.Count; m++)
              {
                ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)
                  ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[p]).Ust[m]).Name);
              }
              for (byte m = 0; m < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[p]).Trend.Count; m++)
              {
                ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)
                  ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[p]).Trend[m]).Name);
              }
            }
          }
        }
        else
        {
          // In the right column Up stops at the first entry.
          if (ChanList.SelectedIndex > 0)
          {
            ChanList.SelectedIndex--;
          }
        }
      }
      else if (e.KeyCode == Keys.Down)
      {
        if (hCurrPos == 0)
        {
          // Down mirrors Up and stops at the last device.
          if (DevList.SelectedIndex < (DevList.Items.Count - 1) )
          {
            DevList.SelectedIndex++;
            ChanList.Items.Clear();
            if (DevList.SelectedIndex < SELVETIX.MainForm.MForm.Device.Periferals.Count)
            {
              for (byte m = 0; m < ((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[DevList.SelectedIndex]).Channal.Count; m++)
              {
                ChanList.Items.Add(((SELVETIX.Variables.PeriferalsClass.Channal_class)
                  ((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[DevList.SelectedIndex]).Channal[m]).Name);
              }
            }
            else
            {
              p = DevList.SelectedIndex - SELVETIX.MainForm.MForm.Device.Periferals.Count;
              ChanList.Items.Add("Значение");
              ChanList.Items.Add("Ошибка");
              for (byte m = 0; m < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[p]).Ust.Count; m++)
              {
                ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)
                  ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[p]).Ust[m]).Name);
              }
              for (byte m = 0; m < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[p]).Trend.Count; m++)
              {
                ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)
                  ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[p]).Trend[m]).Name);
              }
            }
          }
        }
        else
        {
          // In the right column Down stops at the last entry.
          if (ChanList.SelectedIndex < (ChanList.Items.Count - 1) )
          {
            ChanList.SelectedIndex++;
          }
        }
      }
      else if (e.KeyCode == Keys.Right)
      {
        // Right from the device column moves to the channel column. If the channel list is empty
        // nothing gets selected, so a later Right or Enter adds nothing.
        if (hCurrPos == 0)
        {
          if (ChanList.Items.Count > 0)
          {
            ChanList.SelectedIndex = 0;   // иначе нечего вводить
          }
          hCurrPos = 1;
        }
        else
        {
          // Both indexes are passed to AddData as list positions, so the order built above is what
          // AddData receives.
          if ((DevList.SelectedIndex > -1) && (ChanList.SelectedIndex > -1))
          {
            Pen.AddData(DevList.SelectedIndex, ChanList.SelectedIndex);
            this.Close();
          }
        }
      }
      else if (e.KeyCode == Keys.Left)
      {
        // Left from the channel column clears its selection and goes back; Left from the device
        // column closes without adding.
        if (hCurrPos == 1)
        {
          ChanList.SelectedIndex = -1;
          hCurrPos = 0;
        }
        else
        {
          this.Close();
        }
      }
      else if (e.KeyCode == Keys.Enter)
      {
        // Enter works like Right in both columns.
        if (hCurrPos == 1)
        {
          if ((DevList.SelectedIndex > -1) && (ChanList.SelectedIndex > -1))
          {
            Pen.AddData(DevList.SelectedIndex, ChanList.SelectedIndex);
            this.Close();
          }
        }
        else
        {
          if (ChanList.Items.Count > 0)
          {
            ChanList.SelectedIndex = 0;   // иначе нечего вводить
          }
          hCurrPos = 1;
        }
      }
      else if (e.KeyCode == Keys.Escape)
      {
        // Escape closes without adding anything.
        this.Close();
      }
      else if (e.KeyCode == Keys.PrintScreen)
      {
        SELVETIX.MainForm.MForm.BitmapSave(true);
      }
    }

    /// <summary>
    /// Entry point for callers: it stores the target pen before showing the form.
    /// </summary>
    public void ShowDialog(SELVETIX.Variables.PenClass Pen)
    {
      this.Pen = Pen;
      // Keeps the bottom edge 10 pixels above 600. Example: Y = 500 and Height = 224 give 724 >
      // 600, so Y becomes 590 - 224 = 366.
      if (this.Location.Y + this.Height > 600)
      {
        this.Location = new Point(Location.X, 590 - this.Height);
      }
      // The same rule applies horizontally, with a limit of 800 and a margin of 10 pixels.
      if (this.Location.X + this.Width > 800)
      {
        this.Location = new Point(790 - this.Width, Location.Y);
      }
      this.ShowDialog();  // блокируюший диалог
      // Runs after the modal dialog has closed and handles any messages still queued.
      Application.DoEvents();
    }

  }
}
