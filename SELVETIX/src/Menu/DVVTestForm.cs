/************************************************************************/
/*  Тест устройства дискретного ввода-вывода                            */
/************************************************************************/
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using SELVETIX;
using SELVETIX.Variables;


namespace Menu
{
    // Описание класса формы-меню
    public class DVVTestForm : System.Windows.Forms.Panel
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label TopLbl;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label DevNum;
        private System.Windows.Forms.Label DevName;
        private System.Windows.Forms.Label BackLbl;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel RelayPnl;
        private System.Windows.Forms.Panel DvPnl;
        private System.Windows.Forms.Label OffRelLbl;
        private System.Windows.Forms.Label Rel3Lbl;
        private System.Windows.Forms.Label Rel2Lbl;
        private System.Windows.Forms.Label Rel4Lbl;
        private System.Windows.Forms.Label Rel1Lbl;
        private System.Windows.Forms.Label Rel5Lbl;
        private System.Windows.Forms.Label Rel6Lbl;
        private System.Windows.Forms.Label Rel7Lbl;
        private System.Windows.Forms.Label Rel8Lbl;
        private System.Windows.Forms.Label OnRelLbl;
        private System.Windows.Forms.Label D8Lbl;
        private System.Windows.Forms.Label D7Lbl;
        private System.Windows.Forms.Label D6Lbl;
        private System.Windows.Forms.Label D5Lbl;
        private System.Windows.Forms.Label D1Lbl;
        private System.Windows.Forms.Label D4Lbl;
        private System.Windows.Forms.Label D2Lbl;
        private System.Windows.Forms.Label D3Lbl;
        private System.Windows.Forms.Label ForwardLbl;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Holds only the discrete I/O modules that ShowTest copies from the device list. DevID
        /// indexes into this list, and RefreshScreen and timer1_Tick both read Periferals[DevID].
        /// </summary>
        private ArrayList Periferals = new ArrayList();
        /// <summary>
        /// Holds the selectable rows for the current module, rebuilt by RefreshScreen. Each row's
        /// Num equals its index. Row 0 is "all off", rows 1 to 8 (or 1 to 16) are relays, and the
        /// last row is "all on".
        /// </summary>
        private ArrayList Relays = new ArrayList();
        
        /// <summary>
        /// Holds the Num of the highlighted row. Because Num equals the list index, it is bounded
        /// by Relays.Count - 1 when arrow keys move it.
        /// </summary>
        private int RelCurPos;
        private System.Windows.Forms.Label Rel13Lbl;
        private System.Windows.Forms.Label Rel9Lbl;
        private System.Windows.Forms.Label Rel12Lbl;
        private System.Windows.Forms.Label Rel10Lbl;
        private System.Windows.Forms.Label Rel11Lbl;
        private System.Windows.Forms.Panel RelayDopPnl;
        private System.Windows.Forms.Label Rel16Lbl;
        private System.Windows.Forms.Label Rel15Lbl;
        private System.Windows.Forms.Label Rel14Lbl;
        /// <summary>
        /// Is a position in Periferals, not a module address. The address shown on screen comes
        /// from Dev.Address.
        /// </summary>
        private int DevID;

        //======================================================================0
        // Конструктор
        //======================================================================0
        public DVVTestForm()
        {
            InitializeComponent();
            // The panel starts hidden and only ShowTest makes it visible, so nothing is drawn
            // before the module list is built.
            this.Visible = false;
        }

        //======================================================================0
        // Перегрузка Диспоузер для освобождения памяти компонентов меню
        //======================================================================0
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        //======================================================================0
        // InitializeComponent
        //======================================================================0
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.TopLbl = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.RelayPnl = new System.Windows.Forms.Panel();
            this.OnRelLbl = new System.Windows.Forms.Label();
            this.Rel8Lbl = new System.Windows.Forms.Label();
            this.Rel7Lbl = new System.Windows.Forms.Label();
            this.Rel6Lbl = new System.Windows.Forms.Label();
            this.Rel5Lbl = new System.Windows.Forms.Label();
            this.Rel1Lbl = new System.Windows.Forms.Label();
            this.Rel4Lbl = new System.Windows.Forms.Label();
            this.Rel2Lbl = new System.Windows.Forms.Label();
            this.Rel3Lbl = new System.Windows.Forms.Label();
            this.OffRelLbl = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.DvPnl = new System.Windows.Forms.Panel();
            this.D8Lbl = new System.Windows.Forms.Label();
            this.D7Lbl = new System.Windows.Forms.Label();
            this.D6Lbl = new System.Windows.Forms.Label();
            this.D5Lbl = new System.Windows.Forms.Label();
            this.D1Lbl = new System.Windows.Forms.Label();
            this.D4Lbl = new System.Windows.Forms.Label();
            this.D2Lbl = new System.Windows.Forms.Label();
            this.D3Lbl = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ForwardLbl = new System.Windows.Forms.Label();
            this.BackLbl = new System.Windows.Forms.Label();
            this.DevName = new System.Windows.Forms.Label();
            this.DevNum = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer();
            this.RelayDopPnl = new System.Windows.Forms.Panel();
            this.Rel16Lbl = new System.Windows.Forms.Label();
            this.Rel15Lbl = new System.Windows.Forms.Label();
            this.Rel14Lbl = new System.Windows.Forms.Label();
            this.Rel13Lbl = new System.Windows.Forms.Label();
            this.Rel9Lbl = new System.Windows.Forms.Label();
            this.Rel12Lbl = new System.Windows.Forms.Label();
            this.Rel10Lbl = new System.Windows.Forms.Label();
            this.Rel11Lbl = new System.Windows.Forms.Label();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.YellowGreen;
            this.panel1.Controls.Add(this.TopLbl);
            this.panel1.Location = new System.Drawing.Point(1, 1);
            this.panel1.Size = new System.Drawing.Size(568, 23);
            // 
            // TopLbl
            // 
            this.TopLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.TopLbl.ForeColor = System.Drawing.Color.Black;
            this.TopLbl.Location = new System.Drawing.Point(4, 2);
            this.TopLbl.Size = new System.Drawing.Size(516, 17);
            this.TopLbl.Text = "Тест устройств дискретного ввода-вывода";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.DimGray;
            this.panel2.Controls.Add(this.RelayPnl);
            this.panel2.Controls.Add(this.DvPnl);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.ForwardLbl);
            this.panel2.Controls.Add(this.BackLbl);
            this.panel2.Controls.Add(this.DevName);
            this.panel2.Controls.Add(this.DevNum);
            this.panel2.Location = new System.Drawing.Point(1, 24);
            this.panel2.Size = new System.Drawing.Size(568, 374);
            // 
            // RelayPnl
            // 
            this.RelayPnl.BackColor = System.Drawing.Color.Gray;
            this.RelayPnl.Controls.Add(this.RelayDopPnl);
            this.RelayPnl.Controls.Add(this.OnRelLbl);
            this.RelayPnl.Controls.Add(this.Rel8Lbl);
            this.RelayPnl.Controls.Add(this.Rel7Lbl);
            this.RelayPnl.Controls.Add(this.Rel6Lbl);
            this.RelayPnl.Controls.Add(this.Rel5Lbl);
            this.RelayPnl.Controls.Add(this.Rel1Lbl);
            this.RelayPnl.Controls.Add(this.Rel4Lbl);
            this.RelayPnl.Controls.Add(this.Rel2Lbl);
            this.RelayPnl.Controls.Add(this.Rel3Lbl);
            this.RelayPnl.Controls.Add(this.OffRelLbl);
            this.RelayPnl.Controls.Add(this.label4);
            this.RelayPnl.Location = new System.Drawing.Point(40, 30);
            this.RelayPnl.Size = new System.Drawing.Size(255, 310);
            // 
            // OnRelLbl
            // 
            this.OnRelLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.OnRelLbl.ForeColor = System.Drawing.Color.Black;
            this.OnRelLbl.Location = new System.Drawing.Point(8, 256);
            this.OnRelLbl.Size = new System.Drawing.Size(240, 20);
            this.OnRelLbl.Text = "Все вкл.";
            // 
            // Rel8Lbl
            // 
            this.Rel8Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel8Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel8Lbl.Location = new System.Drawing.Point(8, 232);
            this.Rel8Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel8Lbl.Text = "Реле 8";
            // 
            // Rel7Lbl
            // 
            this.Rel7Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel7Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel7Lbl.Location = new System.Drawing.Point(8, 208);
            this.Rel7Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel7Lbl.Text = "Реле 7";
            // 
            // Rel6Lbl
            // 
            this.Rel6Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel6Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel6Lbl.Location = new System.Drawing.Point(8, 184);
            this.Rel6Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel6Lbl.Text = "Реле 6";
            // 
            // Rel5Lbl
            // 
            this.Rel5Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel5Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel5Lbl.Location = new System.Drawing.Point(8, 160);
            this.Rel5Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel5Lbl.Text = "Реле 5";
            // 
            // Rel1Lbl
            // 
            this.Rel1Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel1Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel1Lbl.Location = new System.Drawing.Point(8, 64);
            this.Rel1Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel1Lbl.Text = "Реле 1";
            // 
            // Rel4Lbl
            // 
            this.Rel4Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel4Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel4Lbl.Location = new System.Drawing.Point(8, 136);
            this.Rel4Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel4Lbl.Text = "Реле 4";
            // 
            // Rel2Lbl
            // 
            this.Rel2Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel2Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel2Lbl.Location = new System.Drawing.Point(8, 88);
            this.Rel2Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel2Lbl.Text = "Реле 2";
            // 
            // Rel3Lbl
            // 
            this.Rel3Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel3Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel3Lbl.Location = new System.Drawing.Point(8, 112);
            this.Rel3Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel3Lbl.Text = "Реле 3";
            // 
            // OffRelLbl
            // 
            this.OffRelLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.OffRelLbl.ForeColor = System.Drawing.Color.Cyan;
            this.OffRelLbl.Location = new System.Drawing.Point(8, 40);
            this.OffRelLbl.Size = new System.Drawing.Size(240, 20);
            this.OffRelLbl.Text = "Все выкл.";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline);
            this.label4.ForeColor = System.Drawing.Color.DarkOrange;
            this.label4.Location = new System.Drawing.Point(8, 8);
            this.label4.Size = new System.Drawing.Size(130, 20);
            this.label4.Text = "Реле";
            // 
            // DvPnl
            // 
            this.DvPnl.BackColor = System.Drawing.Color.Gray;
            this.DvPnl.Controls.Add(this.D8Lbl);
            this.DvPnl.Controls.Add(this.D7Lbl);
            this.DvPnl.Controls.Add(this.D6Lbl);
            this.DvPnl.Controls.Add(this.D5Lbl);
            this.DvPnl.Controls.Add(this.D1Lbl);
            this.DvPnl.Controls.Add(this.D4Lbl);
            this.DvPnl.Controls.Add(this.D2Lbl);
            this.DvPnl.Controls.Add(this.D3Lbl);
            this.DvPnl.Controls.Add(this.label5);
            this.DvPnl.Location = new System.Drawing.Point(305, 30);
            this.DvPnl.Size = new System.Drawing.Size(255, 310);
            // 
            // D8Lbl
            // 
            this.D8Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.D8Lbl.ForeColor = System.Drawing.Color.Black;
            this.D8Lbl.Location = new System.Drawing.Point(7, 229);
            this.D8Lbl.Size = new System.Drawing.Size(240, 20);
            this.D8Lbl.Text = "8";
            // 
            // D7Lbl
            // 
            this.D7Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.D7Lbl.ForeColor = System.Drawing.Color.Black;
            this.D7Lbl.Location = new System.Drawing.Point(7, 205);
            this.D7Lbl.Size = new System.Drawing.Size(240, 20);
            this.D7Lbl.Text = "7";
            // 
            // D6Lbl
            // 
            this.D6Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.D6Lbl.ForeColor = System.Drawing.Color.Black;
            this.D6Lbl.Location = new System.Drawing.Point(7, 181);
            this.D6Lbl.Size = new System.Drawing.Size(240, 20);
            this.D6Lbl.Text = "6";
            // 
            // D5Lbl
            // 
            this.D5Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.D5Lbl.ForeColor = System.Drawing.Color.Black;
            this.D5Lbl.Location = new System.Drawing.Point(7, 157);
            this.D5Lbl.Size = new System.Drawing.Size(240, 20);
            this.D5Lbl.Text = "5";
            // 
            // D1Lbl
            // 
            this.D1Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.D1Lbl.ForeColor = System.Drawing.Color.Black;
            this.D1Lbl.Location = new System.Drawing.Point(7, 61);
            this.D1Lbl.Size = new System.Drawing.Size(240, 20);
            this.D1Lbl.Text = "1";
            // 
            // D4Lbl
            // 
            this.D4Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.D4Lbl.ForeColor = System.Drawing.Color.Black;
            this.D4Lbl.Location = new System.Drawing.Point(7, 133);
            this.D4Lbl.Size = new System.Drawing.Size(240, 20);
            this.D4Lbl.Text = "4";
            // 
            // D2Lbl
            // 
            this.D2Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.D2Lbl.ForeColor = System.Drawing.Color.Black;
            this.D2Lbl.Location = new System.Drawing.Point(7, 85);
            this.D2Lbl.Size = new System.Drawing.Size(240, 20);
            this.D2Lbl.Text = "2";
            // 
            // D3Lbl
            // 
            this.D3Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.D3Lbl.ForeColor = System.Drawing.Color.Black;
            this.D3Lbl.Location = new System.Drawing.Point(7, 109);
            this.D3Lbl.Size = new System.Drawing.Size(240, 20);
            this.D3Lbl.Text = "3";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline);
            this.label5.ForeColor = System.Drawing.Color.DarkOrange;
            this.label5.Location = new System.Drawing.Point(5, 5);
            this.label5.Size = new System.Drawing.Size(130, 20);
            this.label5.Text = "Дискр. входы";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular);
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(5, 300);
            this.label3.Size = new System.Drawing.Size(30, 30);
            this.label3.Text = "V";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(5, 60);
            this.label2.Size = new System.Drawing.Size(30, 30);
            this.label2.Text = "^";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ForwardLbl
            // 
            this.ForwardLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.ForwardLbl.ForeColor = System.Drawing.Color.White;
            this.ForwardLbl.Location = new System.Drawing.Point(435, 350);
            this.ForwardLbl.Size = new System.Drawing.Size(130, 20);
            this.ForwardLbl.Text = "Cледующая >>";
            this.ForwardLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // BackLbl
            // 
            this.BackLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.BackLbl.ForeColor = System.Drawing.Color.White;
            this.BackLbl.Location = new System.Drawing.Point(5, 350);
            this.BackLbl.Size = new System.Drawing.Size(130, 20);
            this.BackLbl.Text = "<< Предыдущая";
            // 
            // DevName
            // 
            this.DevName.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.DevName.ForeColor = System.Drawing.Color.White;
            this.DevName.Location = new System.Drawing.Point(100, 5);
            this.DevName.Size = new System.Drawing.Size(465, 20);
            this.DevName.Text = "Плата дискретного ввода-вывода";
            // 
            // DevNum
            // 
            this.DevNum.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.DevNum.ForeColor = System.Drawing.Color.White;
            this.DevNum.Location = new System.Drawing.Point(5, 5);
            this.DevNum.Size = new System.Drawing.Size(95, 20);
            this.DevNum.Text = "Плата № 1:";
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // RelayDopPnl
            // 
            this.RelayDopPnl.Controls.Add(this.Rel16Lbl);
            this.RelayDopPnl.Controls.Add(this.Rel15Lbl);
            this.RelayDopPnl.Controls.Add(this.Rel14Lbl);
            this.RelayDopPnl.Controls.Add(this.Rel13Lbl);
            this.RelayDopPnl.Controls.Add(this.Rel9Lbl);
            this.RelayDopPnl.Controls.Add(this.Rel12Lbl);
            this.RelayDopPnl.Controls.Add(this.Rel10Lbl);
            this.RelayDopPnl.Controls.Add(this.Rel11Lbl);
            this.RelayDopPnl.Location = new System.Drawing.Point(104, 40);
            this.RelayDopPnl.Size = new System.Drawing.Size(144, 240);
            // 
            // Rel16Lbl
            // 
            this.Rel16Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel16Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel16Lbl.Location = new System.Drawing.Point(28, 194);
            this.Rel16Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel16Lbl.Text = "Реле 16";
            // 
            // Rel15Lbl
            // 
            this.Rel15Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel15Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel15Lbl.Location = new System.Drawing.Point(28, 170);
            this.Rel15Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel15Lbl.Text = "Реле 15";
            // 
            // Rel14Lbl
            // 
            this.Rel14Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel14Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel14Lbl.Location = new System.Drawing.Point(28, 146);
            this.Rel14Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel14Lbl.Text = "Реле 14";
            // 
            // Rel13Lbl
            // 
            this.Rel13Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel13Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel13Lbl.Location = new System.Drawing.Point(28, 122);
            this.Rel13Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel13Lbl.Text = "Реле 13";
            // 
            // Rel9Lbl
            // 
            this.Rel9Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel9Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel9Lbl.Location = new System.Drawing.Point(28, 26);
            this.Rel9Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel9Lbl.Text = "Реле 9";
            // 
            // Rel12Lbl
            // 
            this.Rel12Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel12Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel12Lbl.Location = new System.Drawing.Point(28, 98);
            this.Rel12Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel12Lbl.Text = "Реле 12";
            // 
            // Rel10Lbl
            // 
            this.Rel10Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel10Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel10Lbl.Location = new System.Drawing.Point(28, 50);
            this.Rel10Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel10Lbl.Text = "Реле 10";
            // 
            // Rel11Lbl
            // 
            this.Rel11Lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.Rel11Lbl.ForeColor = System.Drawing.Color.Black;
            this.Rel11Lbl.Location = new System.Drawing.Point(28, 74);
            this.Rel11Lbl.Size = new System.Drawing.Size(88, 20);
            this.Rel11Lbl.Text = "Реле 11";

            // 
            // DVVTestForm
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(570, 399);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Text = "Просмотр";
        }

        
        //================================================================================
        // Обновление экрана для выбранного модуля
        //================================================================================
        private void RefreshScreen()
        {
            // Takes the same lock that timer1_Tick takes around its use of Periferals[DevID] and
            // the screen labels.
            lock (this)
            {
                // If DevID is past the end, for example when the list is empty, the screen is left
                // unchanged.
                if (DevID < Periferals.Count)
                {
                    //Заполняем информацию о модуле
                    PeriferalsClass Dev = Periferals[DevID] as PeriferalsClass;
                    // Shows the module's bus address after the constant prefix, not its position
                    // in the list.
                    DevNum.Text = Constants_Enums.DevNumText + Dev.Address.ToString();
                    DevName.Text = Dev.Name;
                    //Стрелки навигации
                    if (Periferals.Count < 2)
                    {
                        // Only arrows that lead somewhere are shown. With three modules, DevID 0
                        // shows only Forward, 1 shows both and 2 shows only Back. With one module
                        // neither arrow shows.
                        ForwardLbl.Visible = false;
                        BackLbl.Visible = false;
                    }
                    else if (DevID + 1 == Periferals.Count)
                    {
                        ForwardLbl.Visible = false;
                        BackLbl.Visible = true;
                    }
                    else if (DevID == 0)
                    {
                        ForwardLbl.Visible = true;
                        BackLbl.Visible = false;
                    }
                    else
                    {
                        ForwardLbl.Visible = true;
                        BackLbl.Visible = true;
                    }

                    //Проверяем наличие дискретных входов
                    if (Dev.DInCount > 0)
                    {
                        // timer1_Tick polls the module only while this panel is visible, so a
                        // module with no discrete inputs is never polled from this screen.
                        DvPnl.Visible = true;
                    }
                    else
                    {
                        DvPnl.Visible = false;
                    }

                    //Очищаем перечень реле
                    Relays.Clear();
                    //Добавляем в перечень реле только есть только реле модуля
                    Relays.Add(new RelItemClass(0, OffRelLbl));
                    // Rows 0 to 8 are always present, with Num equal to their index, so RelCurPos
                    // can be compared directly with Num.
                    Relays.Add(new RelItemClass(1, Rel1Lbl));
                    Relays.Add(new RelItemClass(2, Rel2Lbl));
                    Relays.Add(new RelItemClass(3, Rel3Lbl));
                    Relays.Add(new RelItemClass(4, Rel4Lbl));
                    Relays.Add(new RelItemClass(5, Rel5Lbl));
                    Relays.Add(new RelItemClass(6, Rel6Lbl));
                    Relays.Add(new RelItemClass(7, Rel7Lbl));
                    Relays.Add(new RelItemClass(8, Rel8Lbl));
                    // A module with more than 8 relays gets rows 9 to 16 and "all on" as row 17,
                    // giving 18 rows. Otherwise "all on" becomes row 9, giving 10 rows, and the
                    // extra panel is hidden.
                    if (Dev.RelayCount > 8)
                    {
                        RelayDopPnl.Visible = true;
                        Relays.Add(new RelItemClass(9, Rel9Lbl));
                        Relays.Add(new RelItemClass(10, Rel10Lbl));
                        Relays.Add(new RelItemClass(11, Rel11Lbl));
                        Relays.Add(new RelItemClass(12, Rel12Lbl));
                        Relays.Add(new RelItemClass(13, Rel13Lbl));
                        Relays.Add(new RelItemClass(14, Rel14Lbl));
                        Relays.Add(new RelItemClass(15, Rel15Lbl));
                        Relays.Add(new RelItemClass(16, Rel16Lbl));
                        Relays.Add(new RelItemClass(17, OnRelLbl));
                    }
                    else
                    {
                        Relays.Add(new RelItemClass(9, OnRelLbl));
                        RelayDopPnl.Visible = false;
                    }

                    //Привязываем реле к каналам модуля и выводим значение
                    int i = 0;
                    ((RelItemClass)Relays[i]).Dev = Dev;
                    // Walks the module's channels in order and binds the k-th DVV_Out channel to
                    // row k. The check i < Relays.Count - 1 keeps the last "all on" row unbound
                    // and drops surplus outputs. With 10 rows, outputs 1 to 8 are bound and a
                    // ninth output (i = 9) is skipped. Row 0 gets only Dev, which makes it the
                    // "all off" row. Relay rows with no matching output keep Dev and Relay null,
                    // so Enter does nothing on them.
                    foreach (PeriferalsClass.Channal_class ch in Dev.Channal)
                    {
                        if (ch.Type == (byte)Constants_Enums.ChannalTypes.DVV_Out)
                        {
                            i++;
                            if (i < Relays.Count - 1)
                            {
                                ((RelItemClass)Relays[i]).Dev = Dev;
                                ((RelItemClass)Relays[i]).Relay = ch;
                                // The label marks a closed relay with X and an open one with O,
                                // taken from the channel's current DiskrValue.
                                if (ch.DiskrValue)
                                {
                                    ((RelItemClass)Relays[i]).sLabel.Text = "Реле " + ((RelItemClass)Relays[i]).Num.ToString() + " [ X ]";
                                }
                                else
                                {
                                    ((RelItemClass)Relays[i]).sLabel.Text = "Реле " + ((RelItemClass)Relays[i]).Num.ToString() + " [ O ]";
                                }
                            }
                        }
                    }
                    ((RelItemClass)Relays[Relays.Count-1]).Dev = Dev;
                    // The last row has just received Dev without a Relay, making it the "all on"
                    // row. The highlight is then repainted, because the rebuilt rows all start
                    // black.
                    RefreshItems();
                }
            }
        }

        //================================================================================
        // Подсвечивает выбранный пункт перечня реле
        //================================================================================
        private void RefreshItems()
        {
            // Compares each row's Num with RelCurPos, so exactly one row turns cyan while
            // RelCurPos is within range.
            foreach (RelItemClass r in Relays)
            {
                if (r.Num == RelCurPos)
                {
                    r.SelectRelay(true);
                }
                else
                {
                    r.SelectRelay(false);
                }
            }
        }

        //================================================================================
        // Переключает выбранное реле
        //================================================================================
        private void SetRelay()
        {
            // Acts on the first row whose Num matches RelCurPos and then returns.
            foreach (RelItemClass r in Relays)
            {
                if (r.Num == RelCurPos)
                {
                    //Если если выбран выбран канал реле - управляем
                    if (r.Relay != null)
                    {
                        // A bound row toggles its own channel, deciding on and off from the
                        // channel's current DiskrValue.
                        if (r.Relay.DiskrValue == false)
                        {
                            r.SetRelay(true);
                        }
                        else
                        {
                            r.SetRelay(false);
                        }
                    }
                    //Устанавливаем все реле в модуле в выбранное значение
                    else
                    {
                        // An unbound row asks its RelItemClass to switch the whole module: row 0
                        // writes 0 and the last row writes 1 to every DVV_Out channel. Every bound
                        // label is then rewritten from DiskrValue and the highlight is repainted
                        // in the same pass.
                        r.SetRelay(true);
                        foreach (RelItemClass i in Relays)
                        {
                            if (i.Relay != null)
                            {
                                if (i.Relay.DiskrValue)
                                {
                                    i.sLabel.Text = "Реле " + i.Num.ToString() + " [ X ]";
                                }
                                else
                                {
                                    i.sLabel.Text = "Реле " + i.Num.ToString() + " [ O ]";
                                }
                            }
                            if (i.Num == RelCurPos)
                            { i.SelectRelay(true); }
                            else
                            { i.SelectRelay(false); }
                        }
                    }
                    // Stops the search so no later row with the same Num is processed.
                    return;
                }
            }
        }

        /// <summary>
        /// Pairs a row position (Num) with its label, the module and, for single-relay rows, the
        /// output channel. A null Relay with a set Dev marks a group row, "all off" or "all on".
        /// </summary>
        private class RelItemClass
        {
            //======================================================================0
            // Объект - конфигурации реле
            //======================================================================0
            public int Num;
            public System.Windows.Forms.Label sLabel;
            public PeriferalsClass Dev;
            /// <summary>
            /// Null for group rows and for relay rows with no matching output channel.
            /// </summary>
            public PeriferalsClass.Channal_class Relay;

            //======================================================================0
            // Конструктор объекта
            //======================================================================0
            public RelItemClass(int Num, System.Windows.Forms.Label sLabel)
            {
                this.Num = Num;
                this.sLabel = sLabel;
            }

            //================================================================================
            // Подвечивает выбранное реле
            //================================================================================
            public void SelectRelay(bool State)
            {
                // Rows are always built with a label, but the guard keeps a null label from
                // throwing during repaint.
                if (sLabel == null) return;
                if (State == true)
                {
                   sLabel.ForeColor = System.Drawing.Color.Cyan;
                }
                else
                {
                   sLabel.ForeColor = System.Drawing.Color.Black;
                }
            }

            //================================================================================
            // Управляет реле
            //================================================================================
            public void SetRelay(bool State)
            {
                // A bound row writes 1 or 0 straight to the channel's Value and updates its own
                // label at once.
                if (Relay != null)
                {
                    if (State == true)
                    {
                        Relay.Value = 1;
                        sLabel.Text = "Реле " + Num.ToString() + " [ X ]";
                    }
                    else
                    {
                        Relay.Value = 0;
                        sLabel.Text = "Реле " + Num.ToString() + " [ O ]";
                    }
                }
                else if (Dev != null)
                {
                    // A group row acts only when asked to switch on, and then writes to every
                    // DVV_Out channel of the module. Asking it to switch off does nothing.
                    if (State == true)
                    {
                        foreach (PeriferalsClass.Channal_class r in Dev.Channal)
                        {
                            if (r.Type == (byte)Constants_Enums.ChannalTypes.DVV_Out)
                            {
                                // Num 0 is the "all off" row and writes 0. Any other group row,
                                // Num 9 or 17, is "all on" and writes 1.
                                if (Num == 0)
                                {
                                    r.Value = 0;
                                }
                                else
                                {
                                    r.Value = 1;
                                }
                            }
                        }
                    }
                }
            }

        }

        //================================================================================
        // Обработка нажатия кнопки меню
        //================================================================================
        public void OnMenuKeyDown(KeyEventArgs e)
        {
            // Down moves the highlight and wraps from the last row back to row 0. With 10 rows,
            // position 9 goes to 0.
            if (e.KeyCode == Keys.Down)
            {
                if (RelCurPos < Relays.Count-1)
                {
                    RelCurPos++;
                    RefreshItems();
                }
                else
                {
                    RelCurPos = 0;
                    RefreshItems();
                }
            }
            // Up wraps from row 0 to the last row, which is row 9 or row 17 depending on the
            // module.
            if (e.KeyCode == Keys.Up)
            {
                if (RelCurPos > 0)
                {
                    RelCurPos--;
                    RefreshItems();
                }
                else
                {
                    RelCurPos = Relays.Count - 1;
                    RefreshItems();
                }
            }
            // Left and Right change module only inside the list bounds. The highlight resets to
            // row 0, because the new module may have fewer rows.
            if (e.KeyCode == Keys.Left && DevID > 0)
            {
                DevID--;
                RelCurPos = 0;
                RefreshScreen();
            }
            if (e.KeyCode == Keys.Right && DevID < Periferals.Count - 1)
            {
                DevID++;
                RelCurPos = 0;
                RefreshScreen();
            }
            // After switching, DoEvents lets the label changes repaint, and the 100 ms pause
            // spaces out repeated Enter presses.
            if (e.KeyCode == Keys.Enter)
            {
                SetRelay();
                Application.DoEvents();
                Thread.Sleep(100);
            }
            if (e.KeyCode == Keys.Escape)
            {
                // Stops this screen's polling first, then restarts the threads that ShowTest
                // stopped. It then hides the panel, releases the key handler and redraws the menu.
                // The return skips the remaining key checks.
                timer1.Enabled = false;
                Threads.StartThreads();
                this.Visible = false;
                MainForm.MForm.OnValmetraMenuKeyPressed = null;
                Application.DoEvents();
                MainForm.MForm.NewMenu.menu.ReDraw();
                return;
            }
            if (e.KeyCode == Keys.PrintScreen)
            {
                // Saves a screenshot through the main form.
                MainForm.MForm.BitmapSave(true);
            }
        }


        //================================================================================
        // Отображение информации о модулях на ешкране 
        //================================================================================
        public void ShowTest()
        {

            // Each showing starts with the "all off" row highlighted.
            RelCurPos = 0;
            //Очищаем массив периферийных устройств
            Periferals.Clear();
            // The module list is rebuilt from scratch on every call, so modules added or removed
            // since the last showing are picked up.
            Periferals.TrimToSize();
            //Копируем в массив только модули дискретного ввода-вывода
            lock (MainForm.MForm.Device.Periferals.SyncRoot)
            {
                // Iterates under the device list's SyncRoot, the lock object that list exposes for
                // synchronized access, and keeps only GlobDVV modules.
                foreach (PeriferalsClass p in MainForm.MForm.Device.Periferals)
                {
                    if (p.Type == (byte)Constants_Enums.PeriferalType.GlobDVV)
                    {
                        Periferals.Add(p);
                    }
                }
            }
            // StopThreads is called only when at least one module was found, because &&
            // short-circuits. The screen opens only if it also returns true.
            if (Periferals.Count > 0 && Threads.StopThreads())
            {
                DevID = 0;
                RefreshScreen();
                this.Show();
                timer1.Enabled = true;
            }
            else
            {
                // Runs both when there are no modules and when StopThreads returns false. In both
                // cases it shows the same warning, detaches the key handler and redraws the menu.
                MainForm.MForm.Message.Location = new System.Drawing.Point(228, 200);
                MainForm.MForm.Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoOneDVVText, (byte)MessageForm.MessageType.Ok, null);
                MainForm.MForm.OnValmetraMenuKeyPressed = null;
                Application.DoEvents();
                MainForm.MForm.NewMenu.menu.ReDraw();
            }
        }

        //================================================================================
        // целевой цикл
        //================================================================================
        unsafe private void timer1_Tick(object sender, EventArgs e)
        {
            // Every exception during polling or display is swallowed, so a failed tick simply
            // leaves the screen as it was.
            try
            {
                lock (this)
                {
                    // Polls only for modules with discrete inputs.
                    if (DvPnl.Visible == true)
                    {
                        PeriferalsClass Dev = Periferals[DevID] as PeriferalsClass;
                        //Вычитываем значение дискретных входов  
                        int i = 0;
                        byte addr = 0;
                        string param = "";
                        string pars = "";
                        byte DInitState = 0x00;
                        byte DIBit = 0x00;
                        // Sends the request while holding the port lock and retries while the
                        // reply is empty. That gives up to MaxRecieveRepeated + 1 attempts: a
                        // limit of 2 means three tries.
                        do
                        {
                            lock (Threads.General_thread.Port)
                            {
                                Threads.General_thread.Port.Transmit(":" + Dev.Address.ToString() + ";37;000010;");
                                pars = Threads.General_thread.Port.Receive();
                            }
                            i++;
                        } while (pars == "" && i <= Threads.General_thread.Port.MaxRecieveRepeated);
                        // A lost reply increments MissingParcels, capped at 200. Once the count
                        // exceeds the device's ErrMissingCount, every channel is marked
                        // Fault/BadCom. Only non-output channels get the fault value, so relay
                        // outputs keep their Value.
                        if (pars == "")
                        {
                            Dev.MissingParcels++;
                            if (Dev.MissingParcels > 200)
                            {
                                Dev.MissingParcels = 200;
                            }
                            if (Dev.MissingParcels > MainForm.MForm.Device.ErrMissingCount)
                            {
                                for (byte n = 0; n < Dev.Channal.Count; n++)
                                {
                                    ((PeriferalsClass.Channal_class)Dev.Channal[n]).LineState = (byte)Constants_Enums.ChStates.Fault;
                                    ((PeriferalsClass.Channal_class)Dev.Channal[n]).State = (byte)Constants_Enums.ChannalFaults.BadCom;
                                    if (((PeriferalsClass.Channal_class)Dev.Channal[n]).Type != (byte)Constants_Enums.ChannalTypes.DVV_Out)
                                    {
                                        ((PeriferalsClass.Channal_class)Dev.Channal[n]).Value = (double)Constants_Enums.mVoltFaultValues.Fault;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any reply clears the missed-reply count, even if it is then rejected
                            // below.
                            Dev.MissingParcels = 0;
                            // A reply that fails to parse, comes from another address, has an
                            // empty payload or starts with '$' ends the tick early, so the input
                            // labels are not redrawn this time.
                            if (Threads.General_thread.Port.ParcelAnalize(pars.ToString(), ref addr, ref param) == 0) return;
                            if (addr != Dev.Address) return;
                            if (param.Length > 0)
                            {
                                if (param[0] == '$') return;
                            }
                            else return;
                            //Данные модуля на дискретных входах
                            if (Dev.DInCount > 0 && Threads.General_thread.Port.StrToHex(&DInitState, param, 2, 1))
                            {
                                // Bit n of the parsed byte sets channel n, so the first DInCount
                                // entries of Dev.Channal are the ones updated. For 0x05, bits 0
                                // and 2 are set: channels 0 and 2 become Opened and the rest
                                // Closed. State and LineState are cleared for each channel
                                // updated.
                                for (byte n = 0; n < Dev.DInCount; n++)
                                {
                                    DIBit = (byte)0x01;
                                    DIBit <<= (int)n;
                                    DIBit = (byte)(DInitState & DIBit);
                                    if (DIBit == 0)
                                    {
                                        ((PeriferalsClass.Channal_class)Dev.Channal[n]).Value = (double)Constants_Enums.CloseSignal.Closed;
                                    }
                                    else
                                    {
                                        ((PeriferalsClass.Channal_class)Dev.Channal[n]).Value = (double)Constants_Enums.OpenSignal.Opened;
                                    }
                                    ((PeriferalsClass.Channal_class)Dev.Channal[n]).State = 0;
                                    ((PeriferalsClass.Channal_class)Dev.Channal[n]).LineState = 0;
                                }
                            }
                        }
                        // Fills D1 to D8 from the non-output channels in list order, and a ninth
                        // input is not shown. Each label shows X when the channel's State is
                        // nonzero, which is the case after the fault marking above, otherwise 1 or
                        // 0 from DiskrValue.
                        int t = 0;
                        string V = "";
                        foreach (PeriferalsClass.Channal_class ch in Dev.Channal)
                        {
                            if (ch.Type != (byte)Constants_Enums.ChannalTypes.DVV_Out)
                            {
                                if (ch.State != 0)
                                {
                                    V = "X";
                                }
                                else if (ch.DiskrValue==true)
                                {
                                    V = "1";
                                }
                                else
                                {
                                    V = "0";
                                }
                                t++;
                                switch (t)
                                {
                                    case 1: { D1Lbl.Text = "1. = " + V; break; }
                                    case 2: { D2Lbl.Text = "2. = " + V; break; }
                                    case 3: { D3Lbl.Text = "3. = " + V; break; }
                                    case 4: { D4Lbl.Text = "4. = " + V; break; }
                                    case 5: { D5Lbl.Text = "5. = " + V; break; }
                                    case 6: { D6Lbl.Text = "6. = " + V; break; }
                                    case 7: { D7Lbl.Text = "7. = " + V; break; }
                                    case 8: { D8Lbl.Text = "8. = " + V; break; }
                                }
                            }
                        }
                    }
                }
            }
            //Ошибки при работе с массивами при выключении модуля удаленного доступа приводит 
            //к исключению переполнения стека, поэтому над щиму все в попытку
            catch
            { }
        }
    }
}
