/*
 * Shows the progress of a device search that runs elsewhere, sharing state through fields of
 * SELVETIX.MainForm.MForm.Device. A one-second timer copies Device.FindState into the progress bar
 * and percent label, and checks Device.ShowMessageFlag to show a dialog about a mismatched or
 * missing device. Painting resets the display and starts the timer. Escape sets StopFind, waits
 * for the search side to clear it, then hides the form and redraws the current menu panel.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using OpenNETCF.Drawing;
using Stream = System.IO.Stream;

using SELVETIX.Variables;

namespace Menu
{
	/// <summary>
    /// Панель "ФиД"
	/// </summary>
    public class FindMenuForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Polls every 1000 ms; the Escape handler also reads its Enabled state to decide whether a
        /// search is still running.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label PercentLabel;
        private System.Windows.Forms.Label label2;

        public FindMenuForm() : base()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer();
            this.PercentLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.progressBar1.Location = new System.Drawing.Point(8, 24);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(376, 20);
            this.label1.Location = new System.Drawing.Point(8, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(152, 20);
            this.label1.Text = "Идёт поиск устройств:";
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.label2.ForeColor = System.Drawing.Color.Maroon;
            this.label2.Location = new System.Drawing.Point(8, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(376, 20);
            this.label2.Text = "ESC - прервать поиск";
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.PercentLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.PercentLabel.ForeColor = System.Drawing.Color.Blue;
            this.PercentLabel.Location = new System.Drawing.Point(168, 6);
            this.PercentLabel.Name = "PercentLabel";
            this.PercentLabel.Size = new System.Drawing.Size(72, 20);
            this.PercentLabel.Text = "0 %";
            this.PercentLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.ClientSize = new System.Drawing.Size(394, 73);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.PercentLabel);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(200, 250);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindMenuForm";
            this.Text = "Поиск устройств ввода / вывода";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.AccessMenuForm_Paint);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AccessMenuForm_KeyDown);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Runs on every repaint, so each repaint restarts the display at 0 % and re-enables
        /// polling; the next tick restores the bar from FindState.
        /// </summary>
        private void AccessMenuForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            this.progressBar1.Value = 0;
            PercentLabel.Text = "0 %";
            this.label1.Text = "Идёт поиск устройств:";
            this.label2.Text = "ESC - прервать поиск";
            this.timer1.Enabled = true;
        }

        /// <summary>
        /// Обработка нажатия клавиши на этой панели
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void AccessMenuForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
			int i = 0;
			// F12 and F2 only toggle NeedToButtonSave and return, so they never reach the Escape
			// or Snapshot handling below.
			if (e.KeyCode == Keys.F12 || e.KeyCode == Keys.F2)
			{	// Режим настройки кнопки (выхода или настроек)
				SELVETIX.MainForm.MForm.Device.NeedToButtonSave = !SELVETIX.MainForm.MForm.Device.NeedToButtonSave;
				return;
			}
			if (e.KeyCode == Keys.Escape)
			{
				// The timer is switched off once the bar is full, so Escape after completion skips
				// the wait and just hides the form.
				if (this.timer1.Enabled)
				{	// Идет поиск - прервать его и выйти
					this.label2.Text = "Ждите. Идёт процесс прерывания поиска...";
					// Refresh is needed because the loop below blocks the UI thread, and the new
					// text would otherwise not be painted.
					this.label2.Refresh();
					this.timer1.Enabled = false;
					// Сигнал для потока поиска - прервать
					SELVETIX.MainForm.MForm.Device.StopFind = true;
					// Clearing the flag drops any dialog request still pending, so none pops up
					// after the search is stopped.
					SELVETIX.MainForm.MForm.Device.ShowMessageFlag = 0;
					i = 0;
					// Waits in 100 ms steps for the search side to reset StopFind; i reaches 101
					// before the break, so the UI blocks for at most about 10 seconds.
					while (SELVETIX.MainForm.MForm.Device.StopFind)
					{
						System.Threading.Thread.Sleep(100);
						i++;
						if (i > 100) break;
					}
				}

				// DoEvents lets the hide take effect before the panel underneath is redrawn.
				this.Visible = false;
				Application.DoEvents();
				// Обновить текущую панель
				SELVETIX.MainForm.MForm.NewMenu.menu.BaseNode.SelectedItem.NextPanel.SelectedItem.NextPanel.Redraw();
			}
			if (e.KeyCode == Keys.Snapshot)
			{
                SELVETIX.MainForm.MForm.BitmapSave(true);
			}
        }

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // The bar is updated only when FindState changes; for example, FindState 40 gives bar
            // value 40 and label "40 %". The bar's Maximum is not set here, so it keeps the
            // ProgressBar default of 100.
            if (progressBar1.Value != SELVETIX.MainForm.MForm.Device.FindState)
            {
                progressBar1.Value = (int)SELVETIX.MainForm.MForm.Device.FindState;// система показа прогресса обнаружения
                progressBar1.Refresh();
                PercentLabel.Text = SELVETIX.MainForm.MForm.Device.FindState.ToString() + " %";
            }
            // Reaching Maximum ends polling. The Periferals count picks the text: 0 gives "no
            // devices found", 3 gives "found devices: 3".
            if (progressBar1.Value >= progressBar1.Maximum)
            {
                timer1.Enabled = false;
                this.label1.Text = "Поиск завершен:";
				int i = SELVETIX.MainForm.MForm.Device.Periferals.Count;
				if (i == 0)
				{
					this.label2.Text = "Устройства не найдены. ESC-выход.";
				}
				else
				{
					this.label2.Text = "Найдено устройств: " + i.ToString() + "        ESC-выход";
				}
            }
            // For each flag value the timer is stopped while the dialog is shown, so a tick cannot
            // show a second dialog on top of it. The flag is then reset to 0 so the dialog appears
            // once. Finally only the part of the panel under the dialog's rectangle is redrawn,
            // and polling resumes.
            if (SELVETIX.MainForm.MForm.Device.ShowMessageFlag == 1)
            {
                timer1.Enabled = false;
                SELVETIX.MainForm.MForm.NewMenu.Message.ShowDialog("Подключено другое устройство...","Типы установленного и подключённого устройств не совпадают (слот "+SELVETIX.MainForm.MForm.Device.Addr.ToString()+" ). Возможно устройство было заменено. Исправить запись о устройстве?",0, new SELVETIX.MessageForm.sfHandler(SELVETIX.MainForm.MForm.Device.Okfunc));
				SELVETIX.MainForm.MForm.Device.ShowMessageFlag = 0;
				// Обновить текущую панель
				SELVETIX.MainForm.MForm.NewMenu.menu.BaseNode.SelectedItem.NextPanel.SelectedItem.NextPanel.RedrawIfIntersect(
											new Rectangle(SELVETIX.MainForm.MForm.NewMenu.Message.Location.X, 
														  SELVETIX.MainForm.MForm.NewMenu.Message.Location.Y,
														  SELVETIX.MainForm.MForm.NewMenu.Message.Size.Width, 
														  SELVETIX.MainForm.MForm.NewMenu.Message.Size.Height));
                timer1.Enabled = true;
            }
            // Flag 2 reports that the device in slot Addr was not found and passes Device.Okfunc
            // as the handler.
            if (SELVETIX.MainForm.MForm.Device.ShowMessageFlag == 2)
            {
                timer1.Enabled = false;
                SELVETIX.MainForm.MForm.NewMenu.Message.ShowDialog("Устройство не обнаружено...", 
									"Установленное устройство в слоте "+SELVETIX.MainForm.MForm.Device.Addr.ToString()+" не обнаружено. Устройство удалено или неисправно. Удалить запись о устройстве?",
									0, new SELVETIX.MessageForm.sfHandler(SELVETIX.MainForm.MForm.Device.Okfunc));
				SELVETIX.MainForm.MForm.Device.ShowMessageFlag = 0;
				// Обновить текущую панель
				SELVETIX.MainForm.MForm.NewMenu.menu.BaseNode.SelectedItem.NextPanel.SelectedItem.NextPanel.RedrawIfIntersect(
											new Rectangle(SELVETIX.MainForm.MForm.NewMenu.Message.Location.X, 
											SELVETIX.MainForm.MForm.NewMenu.Message.Location.Y,
											SELVETIX.MainForm.MForm.NewMenu.Message.Size.Width, 
											SELVETIX.MainForm.MForm.NewMenu.Message.Size.Height));
                timer1.Enabled = true;
            }
            // Flag 3 is the same case as flag 2, but for the device at address Addr on the
            // external COM port.
            if (SELVETIX.MainForm.MForm.Device.ShowMessageFlag == 3)
            {
                timer1.Enabled = false;
                SELVETIX.MainForm.MForm.NewMenu.Message.ShowDialog("Устройство не обнаружено...", 
					"Устройство с адресом "+SELVETIX.MainForm.MForm.Device.Addr.ToString()+" на внешнем СОМ-порте не обнаружено. Устройство отключено или неисправно. Удалить запись о устройстве?",
					0, new SELVETIX.MessageForm.sfHandler(SELVETIX.MainForm.MForm.Device.Okfunc));
				SELVETIX.MainForm.MForm.Device.ShowMessageFlag = 0;
				// Обновить текущую панель
				SELVETIX.MainForm.MForm.NewMenu.menu.BaseNode.SelectedItem.NextPanel.SelectedItem.NextPanel.RedrawIfIntersect(
											new Rectangle(SELVETIX.MainForm.MForm.NewMenu.Message.Location.X, 
											SELVETIX.MainForm.MForm.NewMenu.Message.Location.Y,
											SELVETIX.MainForm.MForm.NewMenu.Message.Size.Width, 
											SELVETIX.MainForm.MForm.NewMenu.Message.Size.Height));
                timer1.Enabled = true;
            }
            // Flag 4 is the only case that passes 1 as the third argument and no handler; its text
            // asks the user to change the exchange protocol.
            if (SELVETIX.MainForm.MForm.Device.ShowMessageFlag == 4)
            {
                timer1.Enabled = false;
                SELVETIX.MainForm.MForm.NewMenu.Message.ShowDialog("Устройство не обнаружено...", 
					"Устройство с адресом "+SELVETIX.MainForm.MForm.Device.Addr.ToString()+" не может быть проверено по выбранному протоколу обмена. Измените протокол обмена в настройках СОМ-порта и повторите попытку.",
					1);
				SELVETIX.MainForm.MForm.Device.ShowMessageFlag = 0;
				// Обновить текущую панель
				SELVETIX.MainForm.MForm.NewMenu.menu.BaseNode.SelectedItem.NextPanel.SelectedItem.NextPanel.RedrawIfIntersect(
					new Rectangle(SELVETIX.MainForm.MForm.NewMenu.Message.Location.X, 
					SELVETIX.MainForm.MForm.NewMenu.Message.Location.Y,
					SELVETIX.MainForm.MForm.NewMenu.Message.Size.Width, 
					SELVETIX.MainForm.MForm.NewMenu.Message.Size.Height));
                timer1.Enabled = true;
            }
            // Flag 5 reports a type mismatch at address Addr for a device on the instrument's
            // port, again with Device.Okfunc as the handler.
            if (SELVETIX.MainForm.MForm.Device.ShowMessageFlag == 5)
            {
                timer1.Enabled = false;
                SELVETIX.MainForm.MForm.NewMenu.Message.ShowDialog("Подключено другое устройство...","Типы установленного и подключённого к порту прибора устройств не совпадают (адрес"+SELVETIX.MainForm.MForm.Device.Addr.ToString()+" ). Возможно устройство было заменено. Исправить запись о устройстве?",0, new SELVETIX.MessageForm.sfHandler(SELVETIX.MainForm.MForm.Device.Okfunc));
				SELVETIX.MainForm.MForm.Device.ShowMessageFlag = 0;
				// Обновить текущую панель
				SELVETIX.MainForm.MForm.NewMenu.menu.BaseNode.SelectedItem.NextPanel.SelectedItem.NextPanel.RedrawIfIntersect(
											new Rectangle(SELVETIX.MainForm.MForm.NewMenu.Message.Location.X, 
											SELVETIX.MainForm.MForm.NewMenu.Message.Location.Y,
											SELVETIX.MainForm.MForm.NewMenu.Message.Size.Width, 
											SELVETIX.MainForm.MForm.NewMenu.Message.Size.Height));
                timer1.Enabled = true;
            }
        }
    }
}
