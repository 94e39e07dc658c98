/*
 * Keyboard-driven modal dialog for picking one data item. The left list holds sources: pens, then
 * optionally events, then optionally peripherals that have a channel of Type 1 or 2. The right
 * list holds the items of the selected source. A caller opens it through one of the ShowDialog
 * overloads, which store the callback and the visibility flags. The Paint handler then rebuilds
 * both lists, and the KeyDown handler moves the selection and switches between the lists through
 * hCurrPos. On confirmation it passes a source index and an item index to the AddData callback and
 * closes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using static SELVETIX.MainForm;
using SELVETIX.Variables;
namespace Menu
{
  /// <summary>
  /// Диалог выбора данных.
  /// </summary>
  public class AddDiskrDataForm : System.Windows.Forms.Form
  {
    /// <summary>
    /// Which list the arrow keys act on: 0 for the source list (DevList), 1 for the item list
    /// (ChanList).
    /// </summary>
    byte hCurrPos;
    private ListBox DevList;
    private Label label1;
    private Label label2;
    private ListBox ChanList;
    AddData_Handler AddData;
    SELVETIX.Variables.PeriferalsClass tmpPeriferal;
    SELVETIX.Variables.PeriferalsClass.Channal_class tmpChannal;
    /// <summary>
    /// The source row confirmed last. It is restored on the next repaint if that row still exists;
    /// otherwise row 0 is used.
    /// </summary>
    int LastDevId;
    bool ShowEvent = true;
    bool ShowDin = true;
    /// <summary>
    /// Peripherals listed in DevList, in the same order as their rows, so a row past the pens and
    /// events maps to an entry here.
    /// </summary>
    ArrayList tmpPeriferals = new ArrayList();
    /// <summary>
    /// Whether pen rows list the error, Ust and Trend items after the value item. It is reset to
    /// true when the form closes.
    /// </summary>
    bool ShowPenAttr = true;
    public AddDiskrDataForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.DevList = new System.Windows.Forms.ListBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.ChanList = new System.Windows.Forms.ListBox();
      this.SuspendLayout();
      // 
      // DevList
      // 
      this.DevList.Location = new System.Drawing.Point(3, 24);
      this.DevList.Name = "DevList";
      this.DevList.Size = new System.Drawing.Size(176, 258);
      this.DevList.TabIndex = 3;
      this.DevList.TabStop = false;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(3, 3);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(179, 20);
      this.label1.Text = "Источник";
      this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(184, 3);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(176, 20);
      this.label2.Text = "Данные";
      this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // ChanList
      // 
      this.ChanList.Location = new System.Drawing.Point(184, 24);
      this.ChanList.Name = "ChanList";
      this.ChanList.Size = new System.Drawing.Size(176, 258);
      this.ChanList.TabIndex = 1;
      this.ChanList.TabStop = false;
      // 
      // AddDiskrDataForm
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.ClientSize = new System.Drawing.Size(363, 301);
      this.ControlBox = false;
      this.Controls.Add(this.label2);
      this.Controls.Add(this.ChanList);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.DevList);
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AddDiskrDataForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Выбор данных";
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.AccessMenuForm_Paint);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.AddDiskrDataForm_Closing);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AccessMenuForm_KeyDown);
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Rebuilds both lists from MForm.Device on every repaint. This also returns the cursor to the
    /// source list and clears the item selection.
    /// </summary>
    private void AccessMenuForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
      int PenId = 0;
      this.DevList.Items.Clear();
      this.ChanList.Items.Clear();
      hCurrPos = 0;
      for(byte i = 0; i < MForm.Device.Pen.Count; i++)
      {
        this.DevList.Items.Add(((SELVETIX.Variables.PenClass)MForm.Device.Pen[i]).Name);
      }
      if(ShowEvent)
      {
        for(byte i = 0; i < MForm.Device.Event.Count; i++)
        {
          this.DevList.Items.Add(((SELVETIX.Variables.EventClass)MForm.Device.Event[i]).Name);
        }
      }
      // A peripheral is listed once, at its first channel of Type 1 or 2. Peripherals without such
      // a channel get no row.
      tmpPeriferals.Clear();
      if(ShowDin)
      {
        for(byte i = 0; i < MForm.Device.Periferals.Count; i++)
        {
          tmpPeriferal = (SELVETIX.Variables.PeriferalsClass)MForm.Device.Periferals[i];
          for(byte j = 0; j < tmpPeriferal.Channal.Count; j++)
          {
            tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)tmpPeriferal.Channal[j];
            if ((tmpChannal.Type == 1) || (tmpChannal.Type == 2))
            {
              tmpPeriferals.Add(tmpPeriferal);
              DevList.Items.Add(tmpPeriferal.Name);
              break;
            }
          }
        }
      }
      tmpPeriferals.TrimToSize();
      if(DevList.Items.Count > 0)
      {
        // LastDevId can be out of range when the device lists have shrunk or the flags have
        // changed since the last confirmation.
        if(LastDevId < DevList.Items.Count)
        {
          DevList.SelectedIndex = LastDevId;
        }
        else
        {
          DevList.SelectedIndex = 0;
        }
        // Rows are laid out as pens first, then events (when ShowEvent), then peripherals (when
        // ShowDin). For example, with 3 pens and 2 events shown, row 4 is event 1 and row 5 is
        // peripheral 0.
        if(DevList.SelectedIndex < MForm.Device.Pen.Count)
        {
          // The order of a pen's items fixes the item index given to AddData: 0 is the value, 1
          // the error, then every Ust name, then every Trend name.
          ChanList.Items.Add("Значение");
          if (ShowPenAttr)
          {
            ChanList.Items.Add("Ошибка");
            for (byte i = 0; i < ((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Ust.Count; i++)
            {
              ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Ust[i]).Name);
            }
            for (byte i = 0; i < ((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Trend.Count; i++)
            {
              ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Trend[i]).Name);
            }
          }
        }
        else
        {
          PenId = DevList.SelectedIndex - MForm.Device.Pen.Count;
          if((ShowEvent) && (MForm.Device.Event.Count > 0) && (PenId < MForm.Device.Event.Count))
          {
            // An event has a single state item. Returning here skips the selection reset and the
            // Focus call at the end of the method.
            ChanList.Items.Add("Состояние");
            return;
          }
          else
          {
            if (ShowEvent)
            {
              PenId -= MForm.Device.Event.Count;
            }
            if ((ShowDin) && (tmpPeriferals.Count > 0) && (PenId < tmpPeriferals.Count))
            {
              for (byte i = 0; i < ((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[PenId]).Channal.Count; i++)
              {
                tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[PenId]).Channal[i];
                if ((tmpChannal.Type == 1) || (tmpChannal.Type == 2))
                {
                  // Only channels of Type 1 or 2 are listed, so the item index counts those
                  // channels, not the peripheral's full channel list.
                  ChanList.Items.Add(tmpChannal.Name);
                }
              }
            }
          }
        }
      }
      this.ChanList.SelectedIndex = -1;
      this.Focus();
    }

    /// <summary>
    /// Every key is marked handled. With a non-empty source list, Up and Down move within the list
    /// that hCurrPos points to, Right and Enter go from sources to items or confirm, and Left goes
    /// back or closes.
    /// </summary>
    private void AccessMenuForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      int PenId;
      e.Handled = true;
      if((e.KeyCode == Keys.F12) || (e.KeyCode == Keys.F2))
      {
        // F12 and F2 only toggle the device's NeedToButtonSave flag and skip all navigation below.
        MForm.Device.NeedToButtonSave = !MForm.Device.NeedToButtonSave;
      }
      else
      {
        if(DevList.Items.Count > 0)
        {
          if(e.KeyCode == Keys.Up)
          {
            // In the source list, Up wraps from the first row to the last. It then refills the
            // item list by the same rules as the Paint handler.
            if(hCurrPos == 0)
            {
              if(DevList.SelectedIndex > 0)
              {
                DevList.SelectedIndex --;
              }
              else
              {
                DevList.SelectedIndex = DevList.Items.Count - 1;
              }
              ChanList.Items.Clear();
              if(DevList.SelectedIndex < MForm.Device.Pen.Count)
              {
                ChanList.Items.Add("Значение");
                if (ShowPenAttr)
                {
                  ChanList.Items.Add("Ошибка");
                  for (byte i = 0; i < ((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Ust.Count; i++)
                  {
                    ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Ust[i]).Name);
                  }
                  for (byte i = 0; i < ((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Trend.Count; i++)
                  {
                    ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Trend[i]).Name);
                  }
                }
              }
              else
              {
                PenId = DevList.SelectedIndex - MForm.Device.Pen.Count;
                if((ShowEvent) && (MForm.Device.Event.Count > 0) && (PenId < MForm.Device.Event.Count))
                {
                  ChanList.Items.Add("Состояние");
                }
                else
                {
                  if (ShowEvent)
                  {
                    PenId -= MForm.Device.Event.Count;
                  }
                  if ((ShowDin) && (tmpPeriferals.Count > 0) && (PenId < tmpPeriferals.Count))
                  {
                    for (byte i = 0; i < ((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[PenId]).Channal.Count; i++)
                    {
                      tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[PenId]).Channal[i];
                      if ((tmpChannal.Type == 1) || (tmpChannal.Type == 2))
                      {
                        ChanList.Items.Add(tmpChannal.Name);
                      }
                    }
                  }
                }
              }
            }
            else
            {
              // In the item list, Up stops at the first item instead of wrapping.
              if(ChanList.SelectedIndex > 0)
              {
                ChanList.SelectedIndex --;
              }
            }
          }
          else
          {
            if (e.KeyCode == Keys.Down)
            {
              if (hCurrPos == 0)
              {
                // Down wraps from the last source row back to row 0.
                if (DevList.SelectedIndex < DevList.Items.Count - 1)
                {
                  DevList.SelectedIndex ++;
                }
                else
                {
                  DevList.SelectedIndex = 0;
                }
                ChanList.Items.Clear();
                if (DevList.SelectedIndex < MForm.Device.Pen.Count)
                {
                  ChanList.Items.Add("Значение");
                  if (ShowPenAttr)
                  {
                    ChanList.Items.Add("Ошибка");
                    for (byte i = 0; i < ((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Ust.Count; i++)
                    {
                      ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Ust[i]).Name);
                    }
                    for (byte i = 0; i < ((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Trend.Count; i++)
                    {
                      ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)MForm.Device.Pen[DevList.SelectedIndex]).Trend[i]).Name);
                    }
                  }
                }
                else
                {
                  PenId = DevList.SelectedIndex - MForm.Device.Pen.Count;
                  if ((ShowEvent) && (MForm.Device.Event.Count > 0) && (PenId < MForm.Device.Event.Count))
                  {
                    ChanList.Items.Add("Состояние");
                  }
                  else
                  {
                    if (ShowEvent)
                    {
                      PenId -= MForm.Device.Event.Count;
                    }
                    if ((ShowDin) && (tmpPeriferals.Count > 0) && (PenId < tmpPeriferals.Count))
                    {
                      for (byte i = 0; i < ((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[PenId]).Channal.Count; i++)
                      {
                        tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[PenId]).Channal[i];
                        if ((tmpChannal.Type == 1) || (tmpChannal.Type == 2))
                        {
                          ChanList.Items.Add(tmpChannal.Name);
                        }
                      }
                    }
                  }
                }
              }
              else
              {
                // Down in the item list stops at the last item.
                if (ChanList.SelectedIndex < ChanList.Items.Count - 1) 
                {
                  ChanList.SelectedIndex ++;
                }
              }
            }
            else
            {
              if (e.KeyCode == Keys.Left)
              {
                if (hCurrPos == 1)
                {
                  // Going back to the sources drops the item selection, so a later Right or Enter
                  // starts again at item 0.
                  ChanList.SelectedIndex = -1;
                  hCurrPos = 0;
                }
                else
                {
                  this.Close();
                }
              }
              else
              {
                if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Right))
                {
                  if (hCurrPos == 1)
                  {
                    // Confirming needs both a selected source and a selected item; otherwise the
                    // key does nothing and the dialog stays open.
                    if ((this.DevList.SelectedIndex > -1) && (this.ChanList.SelectedIndex > -1)) 
                    {
                      PenId = this.DevList.SelectedIndex;
                      LastDevId = PenId;
                      // Without event rows, peripheral rows are shifted by the event count, so the
                      // callback receives the index it would get with events shown. For example,
                      // with 3 pens, 2 events and ShowEvent false, row 3 (the first peripheral)
                      // becomes 5.
                      if((!ShowEvent) && (PenId >= MForm.Device.Pen.Count))
                      {
                        PenId += MForm.Device.Event.Count;
                      }
                      AddData(PenId, this.ChanList.SelectedIndex);
                      this.Close();
                    }
                  }
                  else
                  {
                    // Moving to the item list selects its first entry when there is one. hCurrPos
                    // switches even when the item list is empty.
                    if (ChanList.Items.Count > 0)
                    {
                      ChanList.SelectedIndex = 0;
                    }
                    hCurrPos = 1;
                  }
                }
              }
            }
          }
        }
      }
      // Checked outside the chain above, so Escape and Snapshot also work when the source list is
      // empty.
      if (e.KeyCode == Keys.Escape)
      {
        this.Close();
      }
      if (e.KeyCode == Keys.Snapshot)
      {
        MForm.BitmapSave(true);
      }
    }

    /// <summary>
    /// Запуск диалога выбора данных
    /// </summary>
    /// <param name="AddData">Указатель на обработчик события добавления данных</param>
    /// <param name="ShowEvent">Показать события?</param>
    /// <param name="ShowDin">Показать данные с модулей дискретого ввода?</param>
    public void ShowDialog(AddData_Handler AddData, bool ShowEvent, bool ShowDin)
    {
      this.AddData = AddData;
      this.ShowEvent = ShowEvent;
      this.ShowDin = ShowDin;
      System.Drawing.Point OldLocation = this.Location;
      // Keeps the dialog on screen. If its bottom or right edge would pass ScrYres or ScrXres, it
      // is moved to end 10 pixels inside that edge. For example, with a height of 301, ScrYres 480
      // and Y 300, Y becomes 169.
      if (OldLocation.Y + this.Height > SELVETIX.Variables.Constants_Enums.ScrYres)   // проверка на позиционирование 
      {
        this.Location = new System.Drawing.Point(this.Location.X, SELVETIX.Variables.Constants_Enums.ScrYres - 10 - this.Height);
      }
      OldLocation = this.Location;
      if (OldLocation.X + this.Width > SELVETIX.Variables.Constants_Enums.ScrXres)     // проверка на позиционирование 
      {
        this.Location = new System.Drawing.Point(SELVETIX.Variables.Constants_Enums.ScrXres - 10 - this.Width, this.Location.Y);
      }
      base.ShowDialog();
      // Processes pending window messages after the modal loop ends, before control returns to the
      // caller.
      System.Windows.Forms.Application.DoEvents();
    }

    private void AddDiskrDataForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Resets the flag so that the three-argument ShowDialog shows pen attributes, unless the
      // four-argument overload turns them off again.
      ShowPenAttr = true;
    }
    /// <summary>
    /// Запуск диалога выбора данных
    /// </summary>
    /// <param name="AddData">Указатель на обработчик события добавления данных</param>
    /// <param name="ShowEvent">Показать события?</param>
    /// <param name="ShowDin">Показать данные с модулей дискретого ввода?</param>
    /// <param name="ShowPenAttr">Показать дополнительные данные приборов?</param>
    public void ShowDialog(AddData_Handler AddData, bool ShowEvent, bool ShowDin, bool ShowPenAttr)
    {
      // Set before delegating, because the three-argument overload leaves ShowPenAttr as it is.
      this.ShowPenAttr = ShowPenAttr;
      ShowDialog(AddData, ShowEvent, ShowDin);
    }

  }
}
