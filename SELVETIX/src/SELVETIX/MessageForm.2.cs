/*
 * Shows a modal, keyboard-only message box offering either Yes and No or a single Ok. Each
 * ShowDialog overload sets the caption, text and Mode, shows the matching panels, keeps the form
 * inside an 800 by 600 area and then blocks. MenuKeyDown, attached in InitializeComponent, moves
 * the highlight through CurrPunkt and MenuKeyUpDown, sets Result and closes the form. CurrPunkt is
 * reset to No on every close, so the next opening starts with No highlighted, as the designer
 * colours also set it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SELVETIX;

namespace SELVETIX
{
    public class MessageForm : Form
    {
        public Panel YesBtn;
        public Panel NoBtn;
        public Label LabelText;
        private Label YesLbl;
        private Label NoLbl;
        /// <summary>
        /// Written only by MenuKeyDown on Enter or Escape and not cleared when a dialog opens, so
        /// it holds the last outcome until a key sets it.
        /// </summary>
        public DialogResult Result = DialogResult.None;
        /// <summary>
        /// 1 selects Yes and 2 selects No; starting at 2 matches the blue NoBtn.
        /// </summary>
        public byte CurrPunkt = 2;
        private Label OkLbl;
        public Panel OkBtn;
        /// <summary>
        /// 0 shows Yes and No; any other value shows only Ok.
        /// </summary>
        public byte Mode;

        public delegate void sfHandler();
        /// <summary>
        /// Called on Enter when CurrPunkt is 1, before Result becomes Yes; the first ShowDialog
        /// overload sets it to null.
        /// </summary>
        public sfHandler OkFunc;
        /// <summary>Values of Mode: 0 Yes/No, 1 Ok.</summary>
        public enum OpenFlag { OpenYesNo, OpenOk }
        public enum MessageType { YesNo, Ok }

		public MessageForm()
		{
			InitializeComponent();
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.LabelText = new System.Windows.Forms.Label();
            this.YesBtn = new System.Windows.Forms.Panel();
            this.YesLbl = new System.Windows.Forms.Label();
            this.NoBtn = new System.Windows.Forms.Panel();
            this.NoLbl = new System.Windows.Forms.Label();
            this.OkBtn = new System.Windows.Forms.Panel();
            this.OkLbl = new System.Windows.Forms.Label();

            // LabelText
            this.LabelText.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.LabelText.Location = new System.Drawing.Point(8, 8);
            this.LabelText.Size = new System.Drawing.Size(328, 96);
            this.LabelText.Text = "Вы этого действительно хотите?";
            this.LabelText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // YesBtn
            this.YesBtn.BackColor = System.Drawing.Color.Silver;
            this.YesBtn.Controls.Add(this.YesLbl);
            this.YesBtn.Location = new System.Drawing.Point(8, 112);
            this.YesBtn.Size = new System.Drawing.Size(72, 24);
            // YesLbl
            this.YesLbl.ForeColor = System.Drawing.Color.Black;
            this.YesLbl.Location = new System.Drawing.Point(4, 4);
            this.YesLbl.Size = new System.Drawing.Size(68, 15);
            this.YesLbl.Text = "Да";
            this.YesLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // NoBtn
            this.NoBtn.BackColor = System.Drawing.Color.MediumBlue;
            this.NoBtn.Controls.Add(this.NoLbl);
            this.NoBtn.Location = new System.Drawing.Point(256, 112);
            this.NoBtn.Size = new System.Drawing.Size(72, 24);
            // NoLbl
            this.NoLbl.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.NoLbl.Location = new System.Drawing.Point(4, 4);
            this.NoLbl.Size = new System.Drawing.Size(68, 15);
            this.NoLbl.Text = "Нет";
            this.NoLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // OkBtn
            this.OkBtn.BackColor = System.Drawing.Color.MediumBlue;
            this.OkBtn.Controls.Add(this.OkLbl);
            this.OkBtn.Location = new System.Drawing.Point(128, 112);
            this.OkBtn.Size = new System.Drawing.Size(80, 24);
            // OkLbl
            this.OkLbl.ForeColor = System.Drawing.SystemColors.Window;
            this.OkLbl.Location = new System.Drawing.Point(0, 4);
            this.OkLbl.Size = new System.Drawing.Size(80, 15);
            this.OkLbl.Text = "Ok";
            this.OkLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // MessageForm
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(338, 142);
            this.ControlBox = false;
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.NoBtn);
            this.Controls.Add(this.YesBtn);
            this.Controls.Add(this.LabelText);
            this.Location = new System.Drawing.Point(255, 230);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "|";

            this.KeyDown += new KeyEventHandler(MenuKeyDown);
        }

        #region "Window handlers (ShowDialog and EventHandlers)"
		/// <summary>
		/// Returns Result once the modal loop ends; Escape yields None.
		/// </summary>
		public DialogResult ShowDialog(string Text, string Caption, byte Mode)
		{
            this.Text = Caption;
            this.LabelText.Text = Text;
            this.OkFunc = null;
	        this.Mode = Mode;

        	if (Mode == 0)
    	    {
            	this.YesBtn.Visible = true;
            	this.NoBtn.Visible = true;
            	this.OkBtn.Visible = false;
    	    }    
	        else
	        {
            	this.YesBtn.Visible = false;
            	this.NoBtn.Visible = false;
		        this.OkBtn.Visible = true;		
        	}

            // Starts from a fixed point and then pulls the form back with a 10 pixel margin: with
            // Y 500 and Height 150, 650 exceeds 600, so Y becomes 440.
            this.Location = new Point(228, 240);
            if ((this.Location.Y + this.Height) > 600)
                this.Location = new Point(this.Location.X, 590 - this.Height);
            
            if ((this.Location.X + this.Width) > 800)
                this.Location = new Point(790 - this.Width, this.Location.Y);

            base.ShowDialog();
            Application.DoEvents();

            return this.Result;
        }

        /// <summary>
        /// Takes Caption before Text, the reverse of the other overload, clamps the current
        /// Location and returns nothing, so callers read Result.
        /// </summary>
        public void ShowDialog(string Caption, string Text, byte Mode, sfHandler OkFunc)
        {
            this.Text = Caption;
            this.LabelText.Text = Text;
            this.OkFunc = OkFunc;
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

            if ((this.Location.Y + this.Height) > 600)
                this.Location = new Point(this.Location.X, 590 - this.Height);

            if ((this.Location.X + this.Width) > 800)
                this.Location = new Point(790 - this.Width, this.Location.Y);

            base.ShowDialog();
            Application.DoEvents();
        }
        
        /// <summary>
        /// Reuses whatever Mode, text and panels were set earlier and only clamps the position.
        /// </summary>
        public void ShowDialog()
        {
            if ((this.Location.Y + this.Height) > 600)
                this.Location = new Point(this.Location.X, 590 - this.Height);

            if ((this.Location.X + this.Width) > 800)
                this.Location = new Point(790 - this.Width, this.Location.Y);

            base.ShowDialog();
        }
        
        /// <summary>
        /// Recolours button 1 (Yes) or 2 (No); other values, such as 0 or 3 from a neighbour
        /// repaint, do nothing.
        /// </summary>
        void MenuKeyUpDown(int N, Color CPanel, Color CLabel)
        {
            switch (N)
            {
                case 1:
                    this.YesBtn.BackColor = CPanel;
                    this.YesLbl.ForeColor = CLabel;
                    break;
                case 2:
                    this.NoBtn.BackColor = CPanel;
                    this.NoLbl.ForeColor = CLabel;
                    break;
            }
        }

        void MenuKeyDown(Object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F12)
            {
                MainForm.MForm.Device.NeedToButtonSave = !MainForm.MForm.Device.NeedToButtonSave;
                return;
            }

            if (Mode == 0)
            {
                // Kept so that a repaint happens only when an arrow actually moved the selection.
                byte TMPPunkt = CurrPunkt;

        	    if (e.KeyCode == Keys.Right)
                    if (CurrPunkt < 2)
                        CurrPunkt += 1;

                if (e.KeyCode == Keys.Left)
   	                if (CurrPunkt > 1)
                        CurrPunkt -= 1;

                if (TMPPunkt != CurrPunkt)
        	    {
        		    // Paints both neighbours silver and the current button blue, so only one
        		    // button looks selected.
        		    MenuKeyUpDown((byte)(CurrPunkt - 1), System.Drawing.Color.Silver, Color.Black);
		            MenuKeyUpDown(CurrPunkt, System.Drawing.Color.MediumBlue, System.Drawing.Color.White);
	                MenuKeyUpDown((byte)(CurrPunkt + 1), System.Drawing.Color.Silver, System.Drawing.Color.Black);
	            }
        	}
        	else
		        CurrPunkt = 1;
    
       	    if (e.KeyCode == Keys.Enter)
       	    {
       	        if (CurrPunkt == 1)
       	        {
       		        if (OkFunc != null)
       		            OkFunc();

       		        Result = DialogResult.Yes;
       	        }
       	        else
       		        Result = DialogResult.No;
            
                // Returns the highlight to No before closing so the next opening starts there.
                MenuKeyUpDown(CurrPunkt, System.Drawing.Color.Silver, System.Drawing.Color.Black);
		        CurrPunkt = 2;
                MenuKeyUpDown(CurrPunkt, System.Drawing.Color.MediumBlue, System.Drawing.Color.White);
                this.Close();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                MenuKeyUpDown(CurrPunkt, System.Drawing.Color.Silver, System.Drawing.Color.Black);
                CurrPunkt = 2;
                MenuKeyUpDown(CurrPunkt, System.Drawing.Color.MediumBlue, System.Drawing.Color.White);
                Result = DialogResult.None;
                this.Close();
            }

            // Checked for every key, apart from the Enter and Escape handling.
            if (e.KeyCode == Keys.PrintScreen)
            {
                MainForm.MForm.BitmapSave(true);
            }
        }
        #endregion
    }
}
