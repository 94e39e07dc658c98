/*
 * Shows the progress of a device search run elsewhere by polling shared state on MForm.Device once
 * a second. Painting resets the texts and starts the timer. Each tick copies FindState into the
 * bar and percent label, switches to a summary when the bar reaches its maximum, and raises a
 * question dialog when ShowMessageFlag is 1 or 2. Escape or F8 sets StopFind, waits for it to
 * clear, then hides the form and redraws the current menu panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using OpenNETCF.Windows.Forms;

using RMT.Events;
using RMT.Controls;

using RMT2003;
using RMT.MainForm;


namespace Menu
{
	/// <summary>
	/// Summary description for FindMenuForm.
	/// </summary>
	public class FindMenuForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label PercentLabel;
		private System.Windows.Forms.Label label2;
		public FindMenuForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer();
			this.PercentLabel = new System.Windows.Forms.Label();
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 24);
			this.progressBar1.Size = new System.Drawing.Size(376, 20);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 6);
			this.label1.Size = new System.Drawing.Size(152, 20);
			this.label1.Text = "Идёт поиск устройств:";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.label2.ForeColor = System.Drawing.Color.Maroon;
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Size = new System.Drawing.Size(376, 20);
			this.label2.Text = "ESC - прервать поиск";
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// PercentLabel
			// 
			this.PercentLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.PercentLabel.ForeColor = System.Drawing.Color.Blue;
			this.PercentLabel.Location = new System.Drawing.Point(168, 6);
			this.PercentLabel.Size = new System.Drawing.Size(72, 20);
			this.PercentLabel.Text = "0 %";
			this.PercentLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// FindMenuForm
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.ClientSize = new System.Drawing.Size(394, 73);
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.PercentLabel);
			this.Location = new System.Drawing.Point(200, 250);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Поиск устройств ввода / вывода";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AccessMenuForm_KeyDown);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.AccessMenuForm_Paint);

		}
		#endregion

		private void AccessMenuForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Runs on every paint, so each redraw of the form resets the display to 0 % and turns
			// the timer back on.
			this.progressBar1.Value=0;
			this.PercentLabel.Text="0 %";
			this.label1.Text="Идёт поиск устройств:";
			this.label2.Text="ESC - прервать поиск";
			this.timer1.Enabled=true;
		}

		private void AccessMenuForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			int i=0;
			if(e.KeyCode==System.Windows.Forms.Keys.Escape || e.KeyCode==System.Windows.Forms.Keys.F8) //ESC
			{
				// A running timer means the search is still in progress; once it has finished, the
				// key only hides the form.
				if(this.timer1.Enabled)
				{
					this.label2.Text="Ждите. Идёт процесс прерывания поиска...";
					this.label2.Refresh();
					this.timer1.Enabled=false;
					MForm.Device.StopFind=true;
					// Clearing the flag keeps a pending device message from being shown after the
					// stop.
					MForm.Device.ShowMessageFlag=0;
					i=0;
					// Polls every 100 ms while StopFind is still set; after 101 polls (about 10 s)
					// it gives up and hides the form anyway.
					while(MForm.Device.StopFind)
					{
						Thread.Sleep(100);
						i++;
						if(i>100)
							break;
					}
				}
				this.Visible=false;
				// Lets the hide take effect before the panel underneath is redrawn.
				Application.DoEvents();
				MForm.NewMenu.menu.BaseNode.SelectedItem.NextPanel.SelectedItem.NextPanel.Redraw(); //обновление текущего пункта
			}
			if(e.KeyCode==System.Windows.Forms.Keys.PrintScreen) //Print Screen
			{
				MForm.BitmapSave(true); //запись в файл
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// FindState is read as a percentage, so a value of 40 gives a bar value of 40 and the
			// label "40 %"; the bar and label are updated only when the value changes.
			if(this.progressBar1.Value!=MForm.Device.FindState)
			{
				this.progressBar1.Value=(int)MForm.Device.FindState;
				this.progressBar1.Refresh();
				this.PercentLabel.Text=MForm.Device.FindState.ToString()+" %";
			}
			if(this.progressBar1.Value>=this.progressBar1.Maximum)
			{
				// Stopping the timer here also ends the flag checks below for this search.
				this.timer1.Enabled=false;
				this.label1.Text="Поиск завершен:";
				int ii=MForm.Device.Periferals .Count; //количество найденных устройств
				if(ii==0)
				this.label2.Text="Устройства не найдены. ESC-выход.";
				else
					this.label2.Text="Найдено устройств: "+ii.ToString()+"        ESC-выход";
			}
			// The timer is paused around the dialog, and the flag is reset so the same question is
			// not raised on the next tick. Only the panel area the dialog covered is redrawn.
			if(MForm.Device.ShowMessageFlag==1) // изменился тип устройства
			{
				timer1.Enabled=false;
				MForm.NewMenu.Message.ShowDialog("Подключено другое устройство...","Типы установленного и подключённого устройств не совпадают (слот "+MForm.Device.Addr.ToString()+" ). Возможно устройство было заменено. Исправить запись о устройстве?",0,new  SELVETIX.MessageForm.sfHandler(MForm.Device.Okfunc ));
				MForm.Device.ShowMessageFlag=0;
				MForm.NewMenu.menu.BaseNode.SelectedItem.NextPanel.SelectedItem.NextPanel.RedrawIfIntersect(new Rectangle(MForm.NewMenu.Message.Location.X,MForm.NewMenu.Message.Location.Y,
					MForm.NewMenu.Message.Size.Width,MForm.NewMenu.Message.Size.Height));
				timer1.Enabled=true;
			}
			// Same sequence as flag 1, with Okfunc handling the answer to the removal question.
			if(MForm.Device.ShowMessageFlag==2) // не обнаружено
			{
				timer1.Enabled=false;
				MForm.NewMenu.Message.ShowDialog("Устройство не обнаружено...","Установленное устройство в слоте "+MForm.Device.Addr.ToString()+" не обнаружено. Устройство удалено или неисправно. Удалить запись о устройстве?",0,new  SELVETIX.MessageForm.sfHandler(MForm.Device.Okfunc ));
				MForm.Device.ShowMessageFlag=0;
				MForm.NewMenu.menu.BaseNode.SelectedItem.NextPanel.SelectedItem.NextPanel.RedrawIfIntersect(new Rectangle(MForm.NewMenu.Message.Location.X,MForm.NewMenu.Message.Location.Y,
					MForm.NewMenu.Message.Size.Width,MForm.NewMenu.Message.Size.Height));
				timer1.Enabled=true;
			}
		}


	}
}
