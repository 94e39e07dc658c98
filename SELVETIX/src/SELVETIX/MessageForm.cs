/*
 * A modal message box driven only by the keyboard, plus two event-argument classes for port errors
 * and input changes. Mode 0 shows Yes and No panels; any other mode shows a single OK picture.
 * MenuKeyDown handles every key: Left and Right move the highlight held in CurrPunkt, Enter sets
 * Result (running OkFunc on Yes), and Escape sets None. CurrPunkt lives on the instance and is
 * reset to 2 (No) on each close, so a reused form opens with No highlighted, as the designer
 * colours show.
 */
using System;
using System;
using System.Drawing;
using System.Windows.Forms;
using SELVETIX.Variables;
namespace SELVETIX
{
    public class MessageForm : Form
	{
        public Panel YesBtn;
        public Panel NoBtn;
        public Label LabelText;
        private Label YesLbl;
        private Label NoLbl;
        private PictureBox OkBtn;
        /// <summary>
        /// Set only by Enter or Escape in MenuKeyDown and never cleared on open, so it keeps the
        /// value from the last closing key.
        /// </summary>
        public DialogResult Result;
        public byte Mode;
        /// <summary>
        /// Index of the highlighted choice: 1 is Yes, 2 is No.
        /// </summary>
        public byte CurrPunkt = 2;
        public delegate void sfHandler();
        /// <summary>
        /// Callback run on Enter while CurrPunkt is 1, before the form closes.
        /// </summary>
        public sfHandler OkFunc = null;
        //----------------------------------------------------------------------
        // Конструктор MessageForm
        //----------------------------------------------------------------------		
        public MessageForm()
        {
			InitializeComponent();
        }
        protected override void Dispose( bool disposing )
        {
			base.Dispose( disposing );
        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageForm));
            this.LabelText = new System.Windows.Forms.Label();
            this.YesBtn = new System.Windows.Forms.Panel();
            this.YesLbl = new System.Windows.Forms.Label();
            this.NoBtn = new System.Windows.Forms.Panel();
            this.NoLbl = new System.Windows.Forms.Label();
            this.OkBtn = new System.Windows.Forms.PictureBox();
            this.YesBtn.SuspendLayout();
            this.NoBtn.SuspendLayout();
            this.SuspendLayout();
            // 
            // LabelText
            // 
            this.LabelText.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.LabelText.Location = new System.Drawing.Point(8, 8);
            this.LabelText.Name = "LabelText";
            this.LabelText.Size = new System.Drawing.Size(328, 96);
            this.LabelText.Text = "Вы этого действительно хотите?";
            this.LabelText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // YesBtn
            // 
            this.YesBtn.BackColor = System.Drawing.Color.Silver;
            this.YesBtn.Controls.Add(this.YesLbl);
            this.YesBtn.Location = new System.Drawing.Point(8, 112);
            this.YesBtn.Name = "YesBtn";
            this.YesBtn.Size = new System.Drawing.Size(72, 24);
            // 
            // YesLbl
            // 
            this.YesLbl.ForeColor = System.Drawing.Color.Black;
            this.YesLbl.Location = new System.Drawing.Point(4, 4);
            this.YesLbl.Name = "YesLbl";
            this.YesLbl.Size = new System.Drawing.Size(68, 15);
            this.YesLbl.Text = "Да";
            this.YesLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // NoBtn
            // 
            this.NoBtn.BackColor = System.Drawing.Color.MediumBlue;
            this.NoBtn.Controls.Add(this.NoLbl);
            this.NoBtn.Location = new System.Drawing.Point(256, 112);
            this.NoBtn.Name = "NoBtn";
            this.NoBtn.Size = new System.Drawing.Size(72, 24);
            // 
            // NoLbl
            // 
            this.NoLbl.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.NoLbl.Location = new System.Drawing.Point(4, 4);
            this.NoLbl.Name = "NoLbl";
            this.NoLbl.Size = new System.Drawing.Size(68, 15);
            this.NoLbl.Text = "Нет";
            this.NoLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // OkBtn
            // 
            this.OkBtn.Image = (System.Drawing.Image)(resources.GetObject("OkBtn.Image"));
            this.OkBtn.Location = new System.Drawing.Point(128, 112);
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.Size = new System.Drawing.Size(73, 25);
            this.OkBtn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // MessageForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(338, 142);
            this.ControlBox = false;
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.NoBtn);
            this.Controls.Add(this.YesBtn);
            this.Controls.Add(this.LabelText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(255, 230);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageForm";
            this.Text = "|";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MenuKeyDown);
            this.YesBtn.ResumeLayout(false);
            this.NoBtn.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        //----------------------------------------------------------------------
        // Фунуция открытия формы
        //----------------------------------------------------------------------		
        public DialogResult ShowDialog(String Text, String Caption, Byte Mode)
        {
		    // The first parameter is the message and the second the caption, the reverse of the
		    // overload below.
		    this.Text = Caption;
		    LabelText.Text = Text;
            // Cleared so that a callback stored by an earlier showing of this instance does not
            // run.
            OkFunc = null;
            this.Mode = Mode;
            if (Mode == 0)
            {
                YesBtn.Visible = true;
                NoBtn.Visible = true;
                OkBtn.Visible = false;
            }
            else
            {
                YesBtn.Visible = false;
                NoBtn.Visible = false;
                OkBtn.Visible = true;
            }
            // Centres the form on the configured screen size by halving the free space. For
            // example, a screen width of 640 and a form width of 344 give X = (640 - 344) >> 1 =
            // 148.
            Location = new Point((Constants_Enums.ScrXres - Width) >> 1, (Constants_Enums.ScrYres - Height) >> 1);
		    base.ShowDialog();
		    // Runs once the modal loop has ended, handling messages queued while the form closed,
		    // before Result goes back to the caller.
		    Application.DoEvents();
            return this.Result;
        }
        //----------------------------------------------------------------------
        // Фунуция открытия формы
        //----------------------------------------------------------------------		
        public void ShowDialog(String Caption, String Text, Byte Mode, sfHandler OkFunc)
        {
		    this.Text = Caption;
		    LabelText.Text = Text;
            this.OkFunc = OkFunc;
            this.Mode = Mode;
            if(Mode == 0)
            {
                YesBtn.Visible = true;
                NoBtn.Visible = true;
                OkBtn.Visible = false;
            }
            else
            {
                YesBtn.Visible = false;
                NoBtn.Visible = false;
                OkBtn.Visible = true;
            }
            Location = new Point((Constants_Enums.ScrXres - Width) >> 1, (Constants_Enums.ScrYres - Height) >> 1);
		    base.ShowDialog();
		    Application.DoEvents();
        }
        public void ShowDialog()
        {
            // Keeps the form at least 10 pixels inside the bottom and right screen edges. For
            // example, Y = 400, Height = 150 and ScrYres = 480 give 550 > 480, so Y becomes 480 -
            // 10 - 150 = 320.
            if (this.Location.Y + this.Height > Constants_Enums.ScrYres)
            {
                this.Location = new Point(this.Location.X, Constants_Enums.ScrYres - 10 - this.Height);
            }
            if (this.Location.X + this.Width > Constants_Enums.ScrXres)
            {
                this.Location = new Point(Constants_Enums.ScrXres - 10 - this.Width, this.Location.Y);
            }
		    base.ShowDialog();
        }
        /// <summary>
        /// Paints choice N with the given colours. Any N other than 1 or 2 is ignored, so callers
        /// can pass neighbours 0 and 3 freely.
        /// </summary>
        private void MenuKeyUpDown(int N, Color CPanel, Color CLabel)
        {
            switch ((int)N)
            {
                case 1:
                    YesBtn.BackColor = CPanel;
                    YesLbl.ForeColor = CLabel;
                    break;
                case 2:
                    NoBtn.BackColor = CPanel;
                    NoLbl.ForeColor = CLabel;
                    break;
            }
        }
        #region MenuKeyDown
        //----------------------------------------------------------------------
        // Фунуция перемещения по меню
        //----------------------------------------------------------------------		
        private void MenuKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F12 || e.KeyCode == Keys.F2)
            {
                // F12 and F2 only toggle the device flag and return, so they never move the
                // highlight or close the form.
                MainForm.MForm.Device.NeedToButtonSave = !MainForm.MForm.Device.NeedToButtonSave;
                return;
            }
            if (Mode == 0)
            {
                int OldCurrPunkt = CurrPunkt;
                // Movement is clamped to 1..2. For example, Left from 2 gives 1; the three repaint
                // calls then hit 0 (no-op), highlight 1 and dim 2.
                if (e.KeyCode == Keys.Right && CurrPunkt < 2) CurrPunkt++;
                if (e.KeyCode == Keys.Left && CurrPunkt > 1) CurrPunkt--;
                if (OldCurrPunkt != CurrPunkt)
                {
                    MenuKeyUpDown(CurrPunkt - 1, Color.Silver, Color.Black);
                    MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White);
                    MenuKeyUpDown(CurrPunkt + 1, Color.Silver, Color.Black);
                }
            }
            else
            {
                // With only the OK picture shown, every key selects choice 1, so Enter always
                // gives Yes.
                CurrPunkt = 1;
            }
            if (e.KeyCode == Keys.Return)
            {
                if (CurrPunkt == 1)
                {
                    if (OkFunc != null)
                    {
                        OkFunc();
                    }
                    Result = DialogResult.Yes;
                }
                else
                {
                    Result = DialogResult.No;
                }
                // Restores No as the highlighted choice for the next showing of the same instance.
                MenuKeyUpDown(CurrPunkt, Color.Silver, Color.Black);
                CurrPunkt = 2;
                MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White);
                Close();
            }
            else
            {
                if (e.KeyCode == Keys.Escape)
                {
                    MenuKeyUpDown(CurrPunkt, Color.Silver, Color.Black);
                    CurrPunkt = 2;
                    MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White);
                    // Escape reports None rather than No, so callers can tell cancel from refusal.
                    Result = DialogResult.None;
                    Close();
                }
                if (e.KeyCode == Keys.Snapshot)
                {
                    MainForm.MForm.BitmapSave(true);
                }
            }            
        }
        #endregion
    }
    /// <summary>
    /// PortErrorEventArgs class define error data to send with PortError event.
    /// </summary>
    public class PortErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The numeric error code, delivered together with ErrorParcel.
        /// </summary>
        public uint ErrorCode;
        public string ErrorParcel;
        public PortErrorEventArgs(uint ErrorCode, string ErrorParcel)
        {
            this.ErrorCode = ErrorCode;
            this.ErrorParcel = ErrorParcel;
        }
    }
    /// <summary>
    /// PortInputEventArgs class define input change data to send with PortInput event.
    /// </summary>
    public class PortInputEventArgs : EventArgs
    {
        /// <summary>
        /// Input pin name.
        /// </summary>
        public InputSignals Signal;
        /// <summary>
        /// Current signal state.
        /// </summary>
        public bool State;
        /// <summary>
        /// Event arguments constructor.
        /// </summary>
        /// <param name="Signal">Input pin name.</param>
        /// <param name="State">Current signal state.</param>
        public PortInputEventArgs(InputSignals Signal, bool State)
        {
            this.Signal = Signal;
            this.State = State;
        }
    }
}
