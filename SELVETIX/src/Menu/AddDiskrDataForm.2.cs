/*
 * Implements a keyboard-driven modal dialog for choosing one data item. The left list holds
 * sources: the pens of the current device, then its events, then peripherals that own at least one
 * channel of type 1. The right list holds the data of the highlighted source. Every Paint rebuilds
 * both lists from SELVETIX.MainForm.MForm.Device and puts the cursor back on the source column,
 * and the KeyDown handler does all navigation, refilling the right list whenever the source
 * changes. The custom ShowDialog overload stores the callback and the ShowEvent/ShowDin flags,
 * which Paint and KeyDown read. Confirming in the data column passes the source index and data
 * index to that callback and closes the dialog.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace Menu
{
	public class AddDiskrDataForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// 0 while the cursor is on the source list, 1 while it is on the data list. Right and
        /// Enter move it to 1, Left moves it back to 0, and every Paint resets it to 0.
        /// </summary>
        private byte hCurrPos = 0;                              // переменная индикации текущего столбца
        /// <summary>
        /// Set only through ShowDialog. When false, events are left out of the source list, so
        /// Right/Enter add Event.Count to rows past the pens to keep the index given to AddData in
        /// the full numbering.
        /// </summary>
        private bool ShowEvent = true;                          // true - выводить события, иначе пропускать
        private bool ShowDin = true;                            // true - выводить каналы периферии, иначе пропускать

        /// <summary>
        /// Scratch references reused inside the loops of Paint and KeyDown; their values are not
        /// read across calls.
        /// </summary>
        private SELVETIX.Variables.PeriferalsClass tmpPeriferal = null;
        private SELVETIX.Variables.PeriferalsClass.Channal_class tmpChannal = null;
        /// <summary>
        /// Peripherals shown in the source list, in display order. Entry k sits at DevList row
        /// Pen.Count + k, plus Event.Count when events are shown. Rebuilt on every Paint.
        /// </summary>
        ArrayList tmpPeriferals = new ArrayList();

        private ListBox DevList;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private ListBox ChanList;
        /// <summary>
        /// Callback stored by ShowDialog and called with the chosen source index and data index
        /// just before the dialog closes.
        /// </summary>
        private AddData_Handler AddData;



		/// <summary>
		/// Only builds the controls; the lists are filled later in Paint, after ShowDialog has set
		/// the flags.
		/// </summary>
		public AddDiskrDataForm()
		{
		    InitializeComponent();
        }
		
		
		protected override void Dispose(bool disposing)
		{
            base.Dispose(disposing);
		}


        /// <summary>
        /// Places the two lists side by side under their captions in a fixed dialog without a
        /// control box. Wires the form's KeyDown and Paint handlers, which hold all behaviour.
        /// </summary>
        private void InitializeComponent()
        {
            this.DevList = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ChanList = new System.Windows.Forms.ListBox();
            // 
            // DevList
            // 
            this.DevList.Location = new Point(3, 24);
            this.DevList.Size = new Size(176, 274);
            // 
            // label1
            // 
            this.label1.Location = new Point(3, 3);
            this.label1.Size = new Size(179, 20);
            this.label1.Text = "Источник";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.Location = new Point(184, 3);
            this.label2.Size = new Size(176, 20);
            this.label2.Text = "Данные";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ChanList
            // 
            this.ChanList.Location = new Point(184, 24);
            this.ChanList.Size = new Size(176, 274);

            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ClientSize = new Size(363, 301);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ChanList);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.DevList);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Выбор данных";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AccessMenuForm_KeyDown);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.AccessMenuForm_Paint);
        }


        private void AccessMenuForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Both lists and the column cursor are rebuilt from scratch on each repaint, so any
            // earlier selection is dropped and the cursor returns to the first source.
            DevList.Items.Clear();
            ChanList.Items.Clear();
            hCurrPos = 0;

            for (byte i = 0; i < SELVETIX.MainForm.MForm.Device.Pen.Count; i++)
            {
                DevList.Items.Add( ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[i]).Name );
            }

            if (ShowEvent)
            {
                for (byte i = 0; i < SELVETIX.MainForm.MForm.Device.Event.Count; i++)
                {
                    DevList.Items.Add(((SELVETIX.Variables.EventClass)SELVETIX.MainForm.MForm.Device.Event[i]).Name);
                }
            }

            tmpPeriferals.Clear();
            if (ShowDin)
            {
                for (byte i = 0; i < SELVETIX.MainForm.MForm.Device.Periferals.Count; i++)
                {
                    tmpPeriferal = (SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[i];
                    for (byte j = 0; j < tmpPeriferal.Channal.Count; j++)
                    {
                        tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)tmpPeriferal.Channal[j];
                        // A peripheral is listed once, at its first channel of type 1; the break
                        // stops later channels from adding it again. Peripherals without such a
                        // channel are left out of both DevList and tmpPeriferals.
                        if (tmpChannal.Type == 1)
                        {
                            tmpPeriferals.Add(tmpPeriferal);
                            DevList.Items.Add(tmpPeriferal.Name);
                            break;
                        }
                    }
                }
            }

            // Highlight the first source. With no sources at all, DevList stays unselected and
            // ChanList stays empty.
            if (DevList.Items.Count > 0)
            {
                DevList.SelectedIndex = 0;
            }

            tmpPeriferals.TrimToSize();



            // Fill the data list for row 0: a pen if any exist, otherwise the first event,
            // otherwise the first listed peripheral. For a pen the order is fixed: 0 Значение, 1
            // Ошибка, then its Ust names, then its Trend names. For example, 2 Ust and 1 Trend
            // give data indices 0 to 4.
            if (SELVETIX.MainForm.MForm.Device.Pen.Count > 0)
            {
                ChanList.Items.Add("Значение");
                ChanList.Items.Add("Ошибка");
              
                for (byte j = 0; j < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[0]).Ust.Count; j++)
                {
                   ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[0]).Ust[j]).Name);
                }
                
                for (byte j = 0; j < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[0]).Trend.Count; j++)
                {
                    ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[0]).Trend[j]).Name);
                }

                // No data item is highlighted until the cursor enters the data column.
                ChanList.SelectedIndex = -1;
            }
            else if (ShowEvent && SELVETIX.MainForm.MForm.Device.Event.Count > 0)
            {
                // An event offers a single data item.
                ChanList.Items.Add("Состояние");
            }
            else if (ShowDin && tmpPeriferals.Count > 0)
            {
                // Only type 1 channels are listed, so a data index counts those channels alone,
                // not positions in Channal.
                for (byte j = 0; j < ((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[0]).Channal.Count; j++)
                {
                    tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[0]).Channal[j];
                    if (tmpChannal.Type == 1)
                    {
                        ChanList.Items.Add(tmpChannal.Name);
                    }
                }
            }
            // Takes focus back to the form, whose KeyDown handler drives all navigation.
            this.Focus();
		}


        private void AccessMenuForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            int j = 0;
            if (e.KeyCode == System.Windows.Forms.Keys.F12)                                                                  // нажата кнопка F12
            {
                // F12 only flips the device's NeedToButtonSave flag; the dialog itself is
                // unchanged.
                SELVETIX.MainForm.MForm.Device.NeedToButtonSave = !SELVETIX.MainForm.MForm.Device.NeedToButtonSave;                
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Up)                                                              // нажата кнопка ВВЕРХ
            {
                // аналоговый график
                if (hCurrPos == 0)
                {
                    // курсор на втором столбце
                    if (DevList.SelectedIndex > 0)
                    {
                        // Moving the source refills the data list and leaves it without a
                        // selection. Rows below Pen.Count are pens; the rest map first to events
                        // (if shown), then to tmpPeriferals. E.g. 2 pens, 3 events, ShowEvent
                        // true: row 6 gives j = 4, which is not below 3, so j becomes 1 and
                        // tmpPeriferals[1] supplies the channels.
                        DevList.SelectedIndex--;
                        // очистка третьего
                        ChanList.Items.Clear();
                        // добавить значения
                        if (DevList.SelectedIndex < SELVETIX.MainForm.MForm.Device.Pen.Count)
                        {
                            // Same pen layout as built in Paint, so data indices mean the same
                            // thing after navigation.
                            ChanList.Items.Add("Значение");
                            ChanList.Items.Add("Ошибка");
                            // Перо УСТАВКИ
                            for (j = 0; j < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[DevList.SelectedIndex]).Ust.Count; j++)
                            {
                                ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[DevList.SelectedIndex]).Ust[j]).Name);
                            }
                            // Перо ТРЕНДА
                            for (j = 0; j < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[DevList.SelectedIndex]).Trend.Count; j++)
                            {
                                ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[DevList.SelectedIndex]).Trend[j]).Name);
                            }                                                                                    
                        }
                        else
                        {
                            // Дискретный график
                            j = DevList.SelectedIndex - SELVETIX.MainForm.MForm.Device.Pen.Count;
                            // событие или свойство события
                            if (ShowEvent && SELVETIX.MainForm.MForm.Device.Event.Count > 0 && j < SELVETIX.MainForm.MForm.Device.Event.Count)
                            {
                                ChanList.Items.Add("Состояние");
                            }
                            else
                            {
                                //если включен показ событий
                                if (ShowEvent) j -= SELVETIX.MainForm.MForm.Device.Event.Count;
                                // Линия перехода
                                if (ShowDin && tmpPeriferals.Count > 0 && j < tmpPeriferals.Count)
                                {
                                    // каналы в файле
                                    for (byte i = 0; i < ((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[j]).Channal.Count; i++)
                                    {
                                        // Here j is a position in tmpPeriferals, not in
                                        // Device.Periferals.
                                        tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[j]).Channal[i];
                                        if (tmpChannal.Type == 1)
                                        {
                                            ChanList.Items.Add(tmpChannal.Name);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // курсор на третьем столбце
                    if (ChanList.SelectedIndex > 0)
                    {
                        // Stops at the first item; there is no wrap-around.
                        ChanList.SelectedIndex--;
                    }
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Down)                                                            // нажата кнопка ВНИЗ
            {
                // аналоговый график
                if (hCurrPos == 0)
                {
                    // курсор на втором столбце
                    if (DevList.SelectedIndex < DevList.Items.Count - 1)
                    {
                        // Same refill logic as the Up branch, applied to the next row; stops at
                        // the last source.
                        DevList.SelectedIndex++;
                        // очистка третьего
                        ChanList.Items.Clear();
                        // Добавить значения
                        if (DevList.SelectedIndex < SELVETIX.MainForm.MForm.Device.Pen.Count)
                        {
                            ChanList.Items.Add("Значение");
                            ChanList.Items.Add("Ошибка");
                            // Перо УСТАВКИ
                            for (j = 0; j < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[DevList.SelectedIndex]).Ust.Count; j++)
                            {
                                ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[DevList.SelectedIndex]).Ust[j]).Name);
                            }
                            // Перо ТРЕНДА
                            for (j = 0; j < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[DevList.SelectedIndex]).Trend.Count; j++)
                            {
                                ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[DevList.SelectedIndex]).Trend[j]).Name);
                            }
                        }
                        else
                        {
                            // Дискретный график
                            j = DevList.SelectedIndex - SELVETIX.MainForm.MForm.Device.Pen.Count;
                            // событие или свойство события
                            if (ShowEvent && SELVETIX.MainForm.MForm.Device.Event.Count > 0 && j < SELVETIX.MainForm.MForm.Device.Event.Count)
                            {
                                ChanList.Items.Add("Состояние");
                            } 
                            else 
                            {
                                //если включен показ событий
                                if (ShowEvent) j -= SELVETIX.MainForm.MForm.Device.Event.Count;
                                // Линия перехода
                                if (ShowDin && tmpPeriferals.Count > 0 && j < tmpPeriferals.Count)
                                {
                                    // каналы в файле
                                    for (byte i = 0; i < ((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[j]).Channal.Count; i++)
                                    {
                                        tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[j]).Channal[i];
                                        if (tmpChannal.Type == 1)
                                        {
                                            ChanList.Items.Add(tmpChannal.Name);
                                        }
                                    }
                                }
                            }
                        }                        
                    }
                }
                else
                {
                    // курсор на третьем столбце
                    if (ChanList.SelectedIndex < ChanList.Items.Count - 1)
                    {
                        // Stops at the last item; there is no wrap-around.
                        ChanList.SelectedIndex++;
                    }
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Right)                                                           // нажата кнопка ВПРАВО
            {
                // Entering the data column highlights its first item if there is one. With an
                // empty data list nothing can be confirmed.
                if (hCurrPos == 0)
                {
                    if (ChanList.Items.Count > 0) ChanList.SelectedIndex = 0;
                    hCurrPos = 1;
                }
                else
                {
                    // добавление в контрол данных
                    if (DevList.SelectedIndex > -1 && ChanList.SelectedIndex > -1)
                    {
                        // AddData expects an index in the full pens-events-peripherals numbering,
                        // so when events are hidden, rows past the pens are shifted by
                        // Event.Count. E.g. 2 pens, 3 events, ShowEvent false: row 3 (first
                        // peripheral) becomes 6. The second argument is the row in the data list
                        // as built above.
                        j = DevList.SelectedIndex;
                        //если выключен показ событий
                        if (!ShowEvent && j >= SELVETIX.MainForm.MForm.Device.Pen.Count) j += SELVETIX.MainForm.MForm.Device.Event.Count;
                        
                        AddData(j, ChanList.SelectedIndex);
                        Close();
                    }
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Left)                                                            // нажата кнопка ВЛЕВО
            {
                if (hCurrPos == 1)
                {
                    // Leaving the data column clears its highlight, so a later Right or Enter
                    // starts again at its first item.
                    ChanList.SelectedIndex = -1;
                    hCurrPos = 0;
                }
                else
                {
                    // Left on the source column cancels without calling AddData.
                    Close();                    
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Enter)                                                           // нажата кнопка ВВОД
            {
                if (hCurrPos == 1)
                {
                    if (DevList.SelectedIndex > -1 && ChanList.SelectedIndex > -1)
                    {
                        // Same index shift and callback as Right in the data column.
                        j = DevList.SelectedIndex;
                        //если выключен показ событий
                        if (!ShowEvent && j >= SELVETIX.MainForm.MForm.Device.Pen.Count) j += SELVETIX.MainForm.MForm.Device.Event.Count;

                        AddData(j, ChanList.SelectedIndex);
                        Close();
                    }                    
                }
                else
                {
                    // Enter in the source column acts like Right: it only moves the cursor to the
                    // data column.
                    if (ChanList.Items.Count > 0) ChanList.SelectedIndex = 0;
                    hCurrPos = 1;
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Escape)                                                          // нажата кнопка ESC
            {
                // Cancels without calling AddData.
                Close();
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.PrintScreen)                                          // нажата кнопка ScreenShot
            {
                // Passes true to the main form's BitmapSave; the dialog stays open.
                SELVETIX.MainForm.MForm.BitmapSave(true);
            }
        }


        /// <summary>
        /// An overload, not an override, of Form.ShowDialog. The callback and flags are stored
        /// before base.ShowDialog, so the first Paint already builds the lists with them.
        /// </summary>
        public void ShowDialog(AddData_Handler AddData, bool ShowEvent, bool ShowDin)
        {
            this.AddData = AddData;            
            this.ShowEvent = ShowEvent;
            this.ShowDin = ShowDin;

            // Keeps the dialog inside an 800x600 area: if its bottom or right edge would pass 600
            // or 800, it is moved up or left to end at 590 or 790. E.g. Y = 400 with Height 330
            // ends at 730 > 600, so Y becomes 260.
            if (Location.Y + Height > 600) Location = new Point(Location.X, 590 - Height);
            if (Location.X + Width > 800) Location = new Point(790 - Width, Location.Y);

            // Blocks until the dialog closes through Left, Escape or a confirmed choice.
            base.ShowDialog();
            Application.DoEvents();                     // Для перерисовки главного окна
        }
    }
}
