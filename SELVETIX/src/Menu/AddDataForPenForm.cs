/*
 * A modal tool window for choosing a data source for a pen by keyboard, with devices on the left
 * and their channels on the right. The device list holds every peripheral name followed by every
 * pen name from the main form's device, so one index covers both collections. Paint rebuilds both
 * lists, and KeyDown moves the selection and switches columns through hCurrPos. Enter or Right in
 * the channel column passes both indices to the pen given to ShowDialog(PenClass) and closes the
 * form. LastDevId stays in the instance, so a later paint starts on the last confirmed device.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Menu
{
    public class AddDataForPenForm : Form
    {
        /// <summary>
        /// Which column has the cursor: 0 for the device list, 1 for the channel list. Paint resets
        /// it to 0.
        /// </summary>
        int hCurrPos;
        /// <summary>
        /// Target of the confirmed choice, set by ShowDialog(PenClass) before the form is shown;
        /// AddData is called on it when the user confirms.
        /// </summary>
        SELVETIX.Variables.PenClass Pen;
        ListBox DevList;
        Label label1;
        Label label2;
        ListBox ChanList;
        /// <summary>
        /// Device index of the last confirmed choice; Paint restores the device selection from it
        /// while it is still in range.
        /// </summary>
        int LastDevId = 0;

        // Form overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        // NOTE: The following procedure is required by the Windows Forms Designer
        // It can be modified using the Windows Forms Designer.  
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {
            DevList = new System.Windows.Forms.ListBox();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            ChanList = new System.Windows.Forms.ListBox();
            SuspendLayout();
            // 
            // DevList
            // 
            DevList.Location = new System.Drawing.Point(3, 24);
            DevList.Name = "DevList";
            DevList.Size = new System.Drawing.Size(176, 194);
            DevList.TabIndex = 3;
            DevList.TabStop = false;
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(3, 3);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(179, 20);
            label1.Text = "Устройство";
            label1.TextAlign = ContentAlignment.TopCenter;
            // 
            // label2
            // 
            label2.Location = new System.Drawing.Point(184, 3);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(176, 20);
            label2.Text = "Канал";
            label2.TextAlign = ContentAlignment.TopCenter;
            // 
            // ChanList
            // 
            ChanList.Location = new System.Drawing.Point(184, 24);
            ChanList.Name = "ChanList";
            ChanList.Size = new System.Drawing.Size(176, 194);
            ChanList.TabIndex = 1;
            ChanList.TabStop = false;
            // 
            // AddDataForPenForm
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new System.Drawing.Size(363, 224);
            ControlBox = false;
            Controls.Add(label2);
            Controls.Add(ChanList);
            Controls.Add(label1);
            Controls.Add(DevList);
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddDataForPenForm";
            StartPosition = FormStartPosition.Manual;
            Text = "Выбор канала";
            Paint += new PaintEventHandler(AccessMenuForm_Paint);
            KeyDown += new KeyEventHandler(AccessMenuForm_KeyDown);
            ResumeLayout(false);
        }

        public AddDataForPenForm()
        {
            InitializeComponent();
        }
        /// <summary>  Перерисовка формы  </summary>
        void AccessMenuForm_Paint(object sender, PaintEventArgs e)
        {
            int h;
            // Both lists are rebuilt on every paint, so any repaint puts the cursor back on
            // LastDevId in the device column with no channel selected.
            DevList.Items.Clear();
            ChanList.Items.Clear();
            
            hCurrPos = 0;

            // Peripherals go in first and pens after them, and the index arithmetic below relies
            // on that order: with 3 peripherals and 2 pens there are 5 entries, and entry 4 maps
            // to pen 4 - 3 = 1.
            if (SELVETIX.MainForm.MForm.Device.Periferals.Count > 0)
            {
                for (int i = 0; i < SELVETIX.MainForm.MForm.Device.Periferals.Count; i++)
                    DevList.Items.Add(((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[i]).Name);
            }
            if (SELVETIX.MainForm.MForm.Device.Pen.Count > 0)
            {
                for (int i = 0;i<SELVETIX.MainForm.MForm.Device.Pen.Count; i++)
                    DevList.Items.Add(((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[i]).Name);
                DevList.SelectedIndex = 0;
            }

            if (DevList.Items.Count > 0)
            {
                // If the device lists shrank since the last choice, the selection falls back to
                // the first entry.
                if (LastDevId < DevList.Items.Count)
                    DevList.SelectedIndex = LastDevId;
                else
                    DevList.SelectedIndex = 0;

                // An index below the peripheral count is a peripheral; its channel names are
                // listed in order, so the channel index equals the position in Channal.
                if (DevList.SelectedIndex < SELVETIX.MainForm.MForm.Device.Periferals.Count)
                {
                    for (int i = 0; i < ((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[DevList.SelectedIndex]).Channal.Count; i++)
                        ChanList.Items.Add(((SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[DevList.SelectedIndex]).Channal[i]).Name);
                }
                else
                {
                    // Converts the combined index to a pen index, e.g. entry 3 with 3 peripherals
                    // gives pen 0.
                    h = DevList.SelectedIndex - SELVETIX.MainForm.MForm.Device.Periferals.Count;
                    // For a pen, the right list is two fixed entries, then the Ust names, then the
                    // Trend names: with 2 Ust and 1 Trend, indices 0–1 are fixed, 2–3 are Ust and
                    // 4 is the trend.
                    ChanList.Items.Add("Значение");
                    ChanList.Items.Add("Ошибка");

                    for (int i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Ust.Count; i++)
                        ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Ust[i]).Name);

                    for (int i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Trend.Count; i++)
                        ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Trend[i]).Name);

                }
            }
            // No channel is selected until the user moves into the right column.
            ChanList.SelectedIndex = -1;
            // Takes focus so key presses reach KeyDown; the lists have TabStop off and KeyPreview
            // is on.
            Focus();
                
        }
        /// <summary>  Оброботка клавиатуры  </summary>
        void AccessMenuForm_KeyDown(object sender, KeyEventArgs e)
        {
            int h;
            e.Handled = true;
            if (e.KeyCode == Keys.F12 || e.KeyCode == Keys.F2)       // Выбор добавления тревод и уставок системы вмести с добавлением доп данных
            {
                // F12 or F2 only toggles this device flag; no list navigation happens for these
                // keys.
                SELVETIX.MainForm.MForm.Device.NeedToButtonSave = !SELVETIX.MainForm.MForm.Device.NeedToButtonSave;
            }
            else
            {
                // Arrow keys and Enter act only when there are devices; Escape and Snapshot below
                // still work on an empty list.
                if (DevList.Items.Count > 0)
                {
                    if (e.KeyCode == Keys.Up)
                    {
                        // In the device column, Up moves to the previous device, wrapping from the
                        // first to the last. The channel list is then rebuilt with the same layout
                        // Paint uses.
                        if (hCurrPos == 0)
                        {
                            if (DevList.SelectedIndex > 0)
                                DevList.SelectedIndex--;
                            else
                                DevList.SelectedIndex = DevList.Items.Count - 1;

                            ChanList.Items.Clear();

                            if (DevList.SelectedIndex < SELVETIX.MainForm.MForm.Device.Periferals.Count)
                            {
                                for (int i = 0; i < ((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[DevList.SelectedIndex]).Channal.Count; i++)
                                    ChanList.Items.Add(((SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[DevList.SelectedIndex]).Channal[i]).Name);
                            }
                            else
                            {
                                h = DevList.SelectedIndex - SELVETIX.MainForm.MForm.Device.Periferals.Count;
                                ChanList.Items.Add("Значение");
                                ChanList.Items.Add("Ошибка");

                                for (int i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Ust.Count; i++)
                                    ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Ust[i]).Name);

                                for (int i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Trend.Count; i++)
                                    ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Trend[i]).Name);

                            }
                        }
                        else
                        {
                            // In the channel column, Up stops at the first entry and does not
                            // wrap.
                            if (ChanList.SelectedIndex > 0)
                                ChanList.SelectedIndex--;
                        }

                    }
                    else if (e.KeyCode == Keys.Down)
                    {
                        if (hCurrPos == 0)
                        {
                            // Down wraps from the last device to the first.
                            if (DevList.SelectedIndex < DevList.Items.Count - 1)
                                DevList.SelectedIndex++;
                            else
                                DevList.SelectedIndex = 0;

                            ChanList.Items.Clear();

                            if (DevList.SelectedIndex < SELVETIX.MainForm.MForm.Device.Periferals.Count)
                            {
                                for (int i = 0; i < ((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[DevList.SelectedIndex]).Channal.Count; i++)
                                    ChanList.Items.Add(((SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals[DevList.SelectedIndex]).Channal[i]).Name);
                            }
                            else
                            {
                                h = DevList.SelectedIndex - SELVETIX.MainForm.MForm.Device.Periferals.Count;
                                ChanList.Items.Add("Значение");
                                ChanList.Items.Add("Ошибка");

                                for (int i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Ust.Count; i++)
                                    ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Ust[i]).Name);

                                for (int i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Trend.Count; i++)
                                    ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen[h]).Trend[i]).Name);

                            }
                        }
                        else
                        {
                            // Down in the channel column stops at the last entry.
                            if (ChanList.SelectedIndex < ChanList.Items.Count - 1)
                                ChanList.SelectedIndex++;
                        }
                    }
                    else if (e.KeyCode == Keys.Left)
                    {
                        // Left in the channel column drops the channel selection and returns to
                        // the devices; in the device column it closes without adding anything.
                        if (hCurrPos == 1)
                        {
                            ChanList.SelectedIndex = -1;
                            hCurrPos = 0;
                        }
                        else
                            Close();
                    }
                    else if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Right)
                    {
                        if (hCurrPos == 1)
                        {
                            // Both selections are needed, so a peripheral with no channels leaves
                            // Enter without effect and the form stays open.
                            if (DevList.SelectedIndex > -1 && ChanList.SelectedIndex > -1)
                            {
                                // Remembered only on a confirmed choice; browsing or closing
                                // without confirming keeps the previous value.
                                LastDevId = DevList.SelectedIndex;

                                // AddData receives the combined device index (peripherals first,
                                // then pens) and the position in the channel list, so its decoding
                                // must follow the same layout built above.
                                Pen.AddData(DevList.SelectedIndex, ChanList.SelectedIndex);
                                Close();
                            }

                        }
                        else
                        {
                            // Moves to the channel column and selects the first channel if one
                            // exists; hCurrPos becomes 1 even when the list is empty.
                            if (ChanList.Items.Count > 0)
                                ChanList.SelectedIndex = 0;
                            hCurrPos = 1;
                        }
                    }
                }
                // Escape closes without adding anything; Snapshot calls BitmapSave(true) and
                // leaves the form open.
                if (e.KeyCode == Keys.Escape)
                    Close();
                else if (e.KeyCode == Keys.Snapshot)
                    SELVETIX.MainForm.MForm.BitmapSave(true);
            }
        }
        
        public void ShowDialog(SELVETIX.Variables.PenClass Pen)

        {
            // Stores the target pen, then shifts the caller-set location (StartPosition is Manual)
            // so the form stays 10 pixels inside the bottom and right edges. For example, with
            // ScrYres 480, Height 250 and Y 300, the bottom edge at 550 overflows and Y becomes
            // 480 - 10 - 250 = 220.
            this.Pen = Pen;

            if (Location.Y + Height > SELVETIX.Variables.Constants_Enums.ScrYres)
                Location = new Point(Location.X, SELVETIX.Variables.Constants_Enums.ScrYres - 10 - Height);
            if (Location.X + Width > SELVETIX.Variables.Constants_Enums.ScrXres)
                Location = new Point(SELVETIX.Variables.Constants_Enums.ScrXres - 10 - Width, Location.Y);


            // Blocks until the form closes; DoEvents then handles the window messages still
            // pending.
            ShowDialog();
            Application.DoEvents();
        }
    }
}
