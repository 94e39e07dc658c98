/*
 * Shows a borderless window, placed at a fixed screen position, that holds a large headline label
 * and a smaller status line, with an optional progress bar and cancel hint. Each Show and
 * ShowDialog call resets the progress bar to zero and decides whether the bar and the hint are
 * visible. It also stores the cancel callback that Escape or F8 will invoke. SetText changes the
 * wording of an open window without touching that state. PrintScreen is passed on to the main
 * form's BitmapSave.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Menu
{
	/// <summary>
	/// Class to show messages to user
	/// </summary>
    public class InfoForm : System.Windows.Forms.Form
    {
        public System.Windows.Forms.Panel InfoPanel;
        private System.Windows.Forms.Panel panel3;
        public System.Windows.Forms.Label StatusLbl;
        public System.Windows.Forms.ProgressBar ProgressBar;
        private System.Windows.Forms.Label ESCLabel;
        private System.Windows.Forms.Label InfoTextLbl;

        public delegate void BreakHandler();
        /// <summary>
        /// Cancel callback for Escape/F8; null means those keys do nothing and the ESC hint stays
        /// hidden.
        /// </summary>
        private BreakHandler pBreak;

        public InfoForm()
        {
            InitializeComponent();
        }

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
			this.InfoPanel = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.ESCLabel = new System.Windows.Forms.Label();
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.StatusLbl = new System.Windows.Forms.Label();
			this.InfoTextLbl = new System.Windows.Forms.Label();
			// 
			// InfoPanel
			// 
			this.InfoPanel.BackColor = System.Drawing.Color.RosyBrown;
			this.InfoPanel.Controls.Add(this.panel3);
			this.InfoPanel.Location = new System.Drawing.Point(1, 1);
			this.InfoPanel.Size = new System.Drawing.Size(300, 200);
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.White;
			this.panel3.Controls.Add(this.ESCLabel);
			this.panel3.Controls.Add(this.ProgressBar);
			this.panel3.Controls.Add(this.StatusLbl);
			this.panel3.Controls.Add(this.InfoTextLbl);
			this.panel3.Location = new System.Drawing.Point(8, 8);
			this.panel3.Size = new System.Drawing.Size(284, 184);
			// 
			// ESCLabel
			// 
			this.ESCLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.ESCLabel.Location = new System.Drawing.Point(74, 137);
			this.ESCLabel.Size = new System.Drawing.Size(136, 15);
			this.ESCLabel.Text = "ESC-отмена";
			this.ESCLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.ESCLabel.Visible = false;
			// 
			// ProgressBar
			// 
			this.ProgressBar.Location = new System.Drawing.Point(6, 152);
			this.ProgressBar.Size = new System.Drawing.Size(272, 8);
			this.ProgressBar.Value = 14;
			this.ProgressBar.Visible = false;
			// 
			// StatusLbl
			// 
			this.StatusLbl.Location = new System.Drawing.Point(6, 160);
			this.StatusLbl.Size = new System.Drawing.Size(272, 16);
			this.StatusLbl.Text = "идёт процесс";
			this.StatusLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// InfoTextLbl
			// 
			this.InfoTextLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
			this.InfoTextLbl.Location = new System.Drawing.Point(8, 8);
			this.InfoTextLbl.Size = new System.Drawing.Size(268, 136);
			this.InfoTextLbl.Text = "Ждите... Выполняется загрузка конфигурации. Это может занять несколько минут.";
			this.InfoTextLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// InfoForm
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(300, 177);
			this.ControlBox = false;
			this.Controls.Add(this.InfoPanel);
			this.Location = new System.Drawing.Point(250, 200);
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.InfoForm_KeyDown);

		}
        #endregion

        /// <summary>
        /// Non-modal display with no progress bar and no cancel option.
        /// </summary>
        public void Show(string Name, string Text)
        {
            ProgressBar.Value = 0;
            ProgressBar.Visible = false;
            ESCLabel.Visible = false;
            // Cleared so that a callback from an earlier Show with a handler cannot still fire on
            // Escape.
            pBreak = null;
            InfoTextLbl.Text = Name;
            StatusLbl.Text = Text;
            base.Show();
        }

        /// <summary>
        /// Updates both labels while the window is already open; leaves progress bar, hint and
        /// callback unchanged.
        /// </summary>
        public void SetText(string Name, string Text)
        {
            InfoTextLbl.Text = Name;
            StatusLbl.Text = Text;
        }

        #region Обработка функциональных клавиш
        private void InfoForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {

            // Escape and F8 are both treated as cancel.
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.F8)
            {
                if (pBreak != null) pBreak();
            }
            if (e.KeyCode == Keys.PrintScreen)
            {
                SELVETIX.MainForm.MForm.BitmapSave(true);
            }
        }
        #endregion

        /// <summary>
        /// The ESC hint is visible exactly when pBreak is non-null, so the on-screen hint always
        /// matches whether the cancel keys do anything.
        /// </summary>
        public void Show(string Name, string Text, BreakHandler pBreak, bool Progress)
        {            
            this.ProgressBar.Value = 0;
            if (Progress) ProgressBar.Visible = true;
            else ProgressBar.Visible = false;
            
            this.pBreak = pBreak;
            if (pBreak != null) ESCLabel.Visible = true;
            else ESCLabel.Visible = false;
            InfoTextLbl.Text = Name;
            StatusLbl.Text = Text;
            base.Show();
        }

        /// <summary>
        /// Modal version of the four-argument Show; base.ShowDialog returns only once the form is
        /// closed, and this class never closes or hides itself, so the callback or the caller must
        /// do so.
        /// </summary>
        public void ShowDialog(string Name, string Text, BreakHandler pBreak, bool Progress)
        {
            this.ProgressBar.Value = 0;
            if (Progress) ProgressBar.Visible = true;
            else ProgressBar.Visible = false;
            this.pBreak = pBreak;
            if (pBreak != null) ESCLabel.Visible = true;
            else ESCLabel.Visible = false;
            InfoTextLbl.Text = Name;
            StatusLbl.Text = Text;
            base.ShowDialog();
        }

    }
}
