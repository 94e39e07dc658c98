/*
 * Provides a keyboard test screen, built as a Panel that starts hidden, with eight key tiles that
 * switch between blue and orange each time their key is pressed. The owner passes key events to
 * OnMenuKeyDown, and ShowTest resets every tile and flag before showing the panel. A success label
 * appears once all eight flags are true at the same time. A second Escape or F8 press hides the
 * panel, clears the main form's OnValmetraMenuKeyPressed and redraws the main menu.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Menu
{
	/// <summary>
	/// Panel that lets you test the device keyboard
	/// </summary>
    public class KeyboardTestForm : System.Windows.Forms.Panel
    {
        private Panel panel1;
        private Label TopLbl;
        private Panel panel2;
        private Panel panel3;
        private Label label1;
        private Panel panel5;
        private Label label2;
        private Panel panel6;
        private Label label3;
        private Panel panel8;
        private Label label4;
        private Panel panel10;
        private Label label5;
        private Panel panel12;
        private Label label6;
        private Panel panel14;
        private Label label7;
        private Panel panel17;
        private Label label8;
        private Panel RecPnl;
        private Panel FPnl;
        private Panel EnterPnl;
        private Panel LeftPnl;
        private Panel UpPnl;
        private Panel RightPnl;
        private Panel DownPnl;
        private Panel EscPnl;
        private Label EscLabel;
        private Label OKLabel;
        /// <summary>
        /// One flag per tile, true meaning the tile is orange; because presses toggle, pressing Up
        /// twice leaves UpBtn false again.
        /// </summary>
        private bool RecBtn = false, FBtn = false, EscBtn = false, UpBtn = false, LeftBtn = false, DownBtn = false, RightBtn = false, EnterBtn = false;

        SELVETIX.OnKeyPressed OnParentMenuKeyPressed;

        /// <summary>
        /// Only ShowTest makes the panel visible; construction leaves it hidden.
        /// </summary>
        public KeyboardTestForm( SELVETIX.OnKeyPressed OnParentMenuKeyPressed)
        {
            InitializeComponent();
            this.OnParentMenuKeyPressed = OnParentMenuKeyPressed;
            Visible = false;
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
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.TopLbl = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel17 = new System.Windows.Forms.Panel();
            this.RecPnl = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.FPnl = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.EnterPnl = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.panel14 = new System.Windows.Forms.Panel();
            this.LeftPnl = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.panel12 = new System.Windows.Forms.Panel();
            this.UpPnl = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.panel10 = new System.Windows.Forms.Panel();
            this.RightPnl = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.panel8 = new System.Windows.Forms.Panel();
            this.DownPnl = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.EscPnl = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.EscLabel = new System.Windows.Forms.Label();
            this.OKLabel = new System.Windows.Forms.Label();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.YellowGreen;
            this.panel1.Controls.Add(this.TopLbl);
            this.panel1.Location = new System.Drawing.Point(1, 1);
            this.panel1.Size = new System.Drawing.Size(334, 22);
            // 
            // TopLbl
            // 
            this.TopLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.TopLbl.ForeColor = System.Drawing.Color.Black;
            this.TopLbl.Location = new System.Drawing.Point(4, 2);
            this.TopLbl.Size = new System.Drawing.Size(292, 17);
            this.TopLbl.Text = "Тест клавиатуры";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.DimGray;
            this.panel2.Controls.Add(this.OKLabel);
            this.panel2.Controls.Add(this.EscLabel);
            this.panel2.Controls.Add(this.panel17);
            this.panel2.Controls.Add(this.panel5);
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Controls.Add(this.panel14);
            this.panel2.Controls.Add(this.panel12);
            this.panel2.Controls.Add(this.panel10);
            this.panel2.Controls.Add(this.panel8);
            this.panel2.Controls.Add(this.panel6);
            this.panel2.Location = new System.Drawing.Point(1, 24);
            this.panel2.Size = new System.Drawing.Size(334, 99);
            // 
            // panel17
            // 
            this.panel17.BackColor = System.Drawing.Color.White;
            this.panel17.Controls.Add(this.RecPnl);
            this.panel17.Location = new System.Drawing.Point(7, 5);
            this.panel17.Size = new System.Drawing.Size(55, 37);
            // 
            // RecPnl
            // 
            this.RecPnl.BackColor = System.Drawing.Color.MediumBlue;
            this.RecPnl.Controls.Add(this.label8);
            this.RecPnl.Location = new System.Drawing.Point(2, 2);
            this.RecPnl.Size = new System.Drawing.Size(51, 33);
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.label8.ForeColor = System.Drawing.Color.White;
            this.label8.Location = new System.Drawing.Point(8, 8);
            this.label8.Size = new System.Drawing.Size(35, 20);
            this.label8.Text = "REC";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.Color.White;
            this.panel5.Controls.Add(this.FPnl);
            this.panel5.Location = new System.Drawing.Point(77, 5);
            this.panel5.Size = new System.Drawing.Size(55, 37);
            // 
            // FPnl
            // 
            this.FPnl.BackColor = System.Drawing.Color.MediumBlue;
            this.FPnl.Controls.Add(this.label2);
            this.FPnl.Location = new System.Drawing.Point(2, 2);
            this.FPnl.Size = new System.Drawing.Size(51, 33);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(8, 8);
            this.label2.Size = new System.Drawing.Size(35, 20);
            this.label2.Text = "F";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.EnterPnl);
            this.panel3.Location = new System.Drawing.Point(272, 5);
            this.panel3.Size = new System.Drawing.Size(55, 37);
            // 
            // EnterPnl
            // 
            this.EnterPnl.BackColor = System.Drawing.Color.MediumBlue;
            this.EnterPnl.Controls.Add(this.label1);
            this.EnterPnl.Location = new System.Drawing.Point(2, 2);
            this.EnterPnl.Size = new System.Drawing.Size(51, 33);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Size = new System.Drawing.Size(35, 20);
            this.label1.Text = "<=\"";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel14
            // 
            this.panel14.BackColor = System.Drawing.Color.White;
            this.panel14.Controls.Add(this.LeftPnl);
            this.panel14.Location = new System.Drawing.Point(162, 55);
            this.panel14.Size = new System.Drawing.Size(42, 37);
            // 
            // LeftPnl
            // 
            this.LeftPnl.BackColor = System.Drawing.Color.MediumBlue;
            this.LeftPnl.Controls.Add(this.label7);
            this.LeftPnl.Location = new System.Drawing.Point(2, 2);
            this.LeftPnl.Size = new System.Drawing.Size(38, 33);
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
            this.label7.ForeColor = System.Drawing.Color.White;
            this.label7.Location = new System.Drawing.Point(2, 5);
            this.label7.Size = new System.Drawing.Size(35, 20);
            this.label7.Text = "<";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel12
            // 
            this.panel12.BackColor = System.Drawing.Color.White;
            this.panel12.Controls.Add(this.UpPnl);
            this.panel12.Location = new System.Drawing.Point(217, 5);
            this.panel12.Size = new System.Drawing.Size(42, 37);
            // 
            // UpPnl
            // 
            this.UpPnl.BackColor = System.Drawing.Color.MediumBlue;
            this.UpPnl.Controls.Add(this.label6);
            this.UpPnl.Location = new System.Drawing.Point(2, 2);
            this.UpPnl.Size = new System.Drawing.Size(38, 33);
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold);
            this.label6.ForeColor = System.Drawing.Color.White;
            this.label6.Location = new System.Drawing.Point(3, 5);
            this.label6.Size = new System.Drawing.Size(32, 20);
            this.label6.Text = "^";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel10
            // 
            this.panel10.BackColor = System.Drawing.Color.White;
            this.panel10.Controls.Add(this.RightPnl);
            this.panel10.Location = new System.Drawing.Point(272, 55);
            this.panel10.Size = new System.Drawing.Size(42, 37);
            // 
            // RightPnl
            // 
            this.RightPnl.BackColor = System.Drawing.Color.MediumBlue;
            this.RightPnl.Controls.Add(this.label5);
            this.RightPnl.Location = new System.Drawing.Point(2, 2);
            this.RightPnl.Size = new System.Drawing.Size(38, 33);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Location = new System.Drawing.Point(2, 5);
            this.label5.Size = new System.Drawing.Size(35, 20);
            this.label5.Text = ">";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel8
            // 
            this.panel8.BackColor = System.Drawing.Color.White;
            this.panel8.Controls.Add(this.DownPnl);
            this.panel8.Location = new System.Drawing.Point(217, 55);
            this.panel8.Size = new System.Drawing.Size(42, 37);
            // 
            // DownPnl
            // 
            this.DownPnl.BackColor = System.Drawing.Color.MediumBlue;
            this.DownPnl.Controls.Add(this.label4);
            this.DownPnl.Location = new System.Drawing.Point(2, 2);
            this.DownPnl.Size = new System.Drawing.Size(38, 33);
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(2, 10);
            this.label4.Size = new System.Drawing.Size(35, 20);
            this.label4.Text = "V";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.Color.White;
            this.panel6.Controls.Add(this.EscPnl);
            this.panel6.Location = new System.Drawing.Point(147, 5);
            this.panel6.Size = new System.Drawing.Size(55, 37);
            // 
            // EscPnl
            // 
            this.EscPnl.BackColor = System.Drawing.Color.DarkOrange;
            this.EscPnl.Controls.Add(this.label3);
            this.EscPnl.Location = new System.Drawing.Point(2, 2);
            this.EscPnl.Size = new System.Drawing.Size(51, 33);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(8, 8);
            this.label3.Size = new System.Drawing.Size(35, 20);
            this.label3.Text = "ESC";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // EscLabel
            // 
            this.EscLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.EscLabel.ForeColor = System.Drawing.Color.White;
            this.EscLabel.Location = new System.Drawing.Point(10, 50);
            this.EscLabel.Size = new System.Drawing.Size(150, 20);
            this.EscLabel.Text = "ESC - выход";
            this.EscLabel.Visible = false;
            // 
            // OKLabel
            // 
            this.OKLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.OKLabel.ForeColor = System.Drawing.Color.White;
            this.OKLabel.Location = new System.Drawing.Point(10, 75);
            this.OKLabel.Size = new System.Drawing.Size(150, 20);
            this.OKLabel.Text = "Тест ОК.";
            this.OKLabel.Visible = false;
            // 
            // KeyboardTestForm
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(336, 124);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Text = "Просмотр";

        }
        #endregion


        /// <summary>
        /// Each recognized key flips its own flag and recolors its tile; KeyCode matches at most
        /// one branch, except that PrintScreen only triggers a screenshot.
        /// </summary>
        public void OnMenuKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down)
            {
                DownBtn = !DownBtn;
                if (DownBtn) DownPnl.BackColor = Color.DarkOrange;
                else DownPnl.BackColor = Color.MediumBlue;
            }
            if (e.KeyCode == Keys.Up)
            {
                UpBtn = !UpBtn;
                if (UpBtn) UpPnl.BackColor = Color.DarkOrange;
                else UpPnl.BackColor = Color.MediumBlue;
            }

            if (e.KeyCode == Keys.Left)
            {
                LeftBtn = !LeftBtn;
                if (LeftBtn) LeftPnl.BackColor = Color.DarkOrange;
                else LeftPnl.BackColor = Color.MediumBlue;
            }
            if (e.KeyCode == Keys.Right)
            {
                RightBtn = !RightBtn;
                if (RightBtn) RightPnl.BackColor = Color.DarkOrange;
                else RightPnl.BackColor = Color.MediumBlue;
            }
            if (e.KeyCode == Keys.Enter)
            {
                EnterBtn = !EnterBtn;
                if (EnterBtn) EnterPnl.BackColor = Color.DarkOrange;
                else EnterPnl.BackColor = Color.MediumBlue;
            }
            // Escape and F8 share the ESC tile; the first press sets EscBtn, and any later press
            // exits instead of toggling, so the ESC tile can never be switched back off by
            // pressing.
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.F8)
            {
                if (EscBtn)
                {
                    Visible = false;
                    SELVETIX.MainForm.MForm.OnValmetraMenuKeyPressed = null;
                    // Lets pending messages, such as the repaint after hiding, run before the menu
                    // is redrawn; return skips the label updates below.
                    Application.DoEvents();                  
                    SELVETIX.MainForm.MForm.NewMenu.menu.ReDraw();
                    return;
                }
                EscBtn = !EscBtn;
                if (EscBtn) EscPnl.BackColor = Color.DarkOrange;
                else EscPnl.BackColor = Color.MediumBlue;
            }
            // F9 drives the tile labelled F, and F12 the tile labelled REC.
            if (e.KeyCode == Keys.F9)
            {
                FBtn = !FBtn;
                if (FBtn) FPnl.BackColor = Color.DarkOrange;
                else FPnl.BackColor = Color.MediumBlue;
            }
            if (e.KeyCode == Keys.F12)
            {
                RecBtn = !RecBtn;
                if (RecBtn) RecPnl.BackColor = Color.DarkOrange;
                else RecPnl.BackColor = Color.MediumBlue;
            }
            if (e.KeyCode == Keys.PrintScreen)
            {
                SELVETIX.MainForm.MForm.BitmapSave(true);
            }
            // Once shown, the exit hint stays visible until ShowTest, since EscBtn cannot become
            // false here.
            if (EscBtn) EscLabel.Visible = true;
            // Example: Up, Down, Left, Right, Enter, F9, F12 and Escape each pressed once show the
            // OK label; if Up had been pressed twice, a third Up press is needed first. The label
            // is never hidden here even if a flag later flips back.
            if (RecBtn && FBtn && EscBtn && UpBtn && LeftBtn && DownBtn && RightBtn && EnterBtn) OKLabel.Visible = true;
        }

        /// <summary>
        /// Restores every flag to false and every tile to blue before showing, so each test starts
        /// fresh.
        /// </summary>
        public void ShowTest()
        {
            EscLabel.Visible = false;
            OKLabel.Visible = false;
            RecBtn = false;
            RecPnl.BackColor = Color.MediumBlue;
            FBtn = false;
            FPnl.BackColor = Color.MediumBlue;
            EscBtn = false;
            EscPnl.BackColor = Color.MediumBlue;
            UpBtn = false;
            UpPnl.BackColor = Color.MediumBlue;
            LeftBtn = false;
            LeftPnl.BackColor = Color.MediumBlue;
            DownBtn = false;
            DownPnl.BackColor = Color.MediumBlue;
            RightBtn = false;
            RightPnl.BackColor = Color.MediumBlue;
            EnterBtn = false;
            EnterPnl.BackColor = Color.MediumBlue;
            Show();
        }
    }
}
