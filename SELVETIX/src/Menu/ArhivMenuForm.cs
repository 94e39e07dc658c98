/*
 * Two-item menu panel driven by keys forwarded to OnMenuKeyDown. Up and Down move the highlight
 * between items 1 and 2, and Enter or Right opens a MemoryStateForm beside the selected item.
 * Escape or Left hides the panel and hands key handling back to the parent handler stored at
 * construction. PrintScreen saves a screenshot through the main form.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Menu
{
    public class ArhivMenuForm : System.Windows.Forms.Panel
    {
        /// <summary>
        /// This is the upper bound for CurrPunkt; MenuKeyUpDown has cases for items 1 and 2 only.
        /// </summary>
        const byte CountPunkts = 2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label TopLbl;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Panel pnlNew;
        private System.Windows.Forms.Label lNew;
        private System.Windows.Forms.Panel pnlAll;
        private System.Windows.Forms.Label lAll;
        /// <summary>
        /// 1-based index of the highlighted item; it starts on item 1, matching the blue pnlAll set
        /// in InitializeComponent.
        /// </summary>
        private byte CurrPunkt = 1; //Текущий пункт меню

        /// <summary>
        /// This is the parent's key handler, put back into MainForm.MForm.OnMenuKeyPressed when
        /// this menu closes.
        /// </summary>
        private SELVETIX.OnKeyPressed OnParentMenuKeyPressed;
        //Попап Форма второго уровня
        MemoryStateForm MSF = null;
        public ArhivMenuForm(SELVETIX.OnKeyPressed OnParentMenuKeyPressed)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            this.OnParentMenuKeyPressed = OnParentMenuKeyPressed;
            this.Visible = false;
            // One popup instance is created here and reused for both items.
            MSF = new MemoryStateForm();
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
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ArhivMenuForm));
            this.panel2 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pnlNew = new System.Windows.Forms.Panel();
            this.lNew = new System.Windows.Forms.Label();
            this.pnlAll = new System.Windows.Forms.Panel();
            this.lAll = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.TopLbl = new System.Windows.Forms.Label();
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Silver;
            this.panel2.Controls.Add(this.pictureBox1);
            this.panel2.Controls.Add(this.pictureBox2);
            this.panel2.Controls.Add(this.pnlNew);
            this.panel2.Controls.Add(this.pnlAll);
            this.panel2.Location = new System.Drawing.Point(1, 24);
            this.panel2.Size = new System.Drawing.Size(214, 34);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(195, 4);
            this.pictureBox1.Size = new System.Drawing.Size(10, 10);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(195, 20);
            this.pictureBox2.Size = new System.Drawing.Size(10, 10);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // pnlNew
            // 
            this.pnlNew.BackColor = System.Drawing.Color.Silver;
            this.pnlNew.Controls.Add(this.lNew);
            this.pnlNew.Location = new System.Drawing.Point(1, 17);
            this.pnlNew.Size = new System.Drawing.Size(190, 16);
            // 
            // lNew
            // 
            this.lNew.ForeColor = System.Drawing.Color.Black;
            this.lNew.Location = new System.Drawing.Point(4, 0);
            this.lNew.Size = new System.Drawing.Size(180, 15);
            this.lNew.Text = "Копирование отчётов";
            // 
            // pnlAll
            // 
            this.pnlAll.BackColor = System.Drawing.Color.MediumBlue;
            this.pnlAll.Controls.Add(this.lAll);
            this.pnlAll.Location = new System.Drawing.Point(1, 1);
            this.pnlAll.Size = new System.Drawing.Size(190, 16);
            // 
            // lAll
            // 
            this.lAll.ForeColor = System.Drawing.Color.White;
            this.lAll.Location = new System.Drawing.Point(4, 0);
            this.lAll.Size = new System.Drawing.Size(180, 15);
            this.lAll.Text = "Работа с архивами";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.YellowGreen;
            this.panel1.Controls.Add(this.TopLbl);
            this.panel1.Location = new System.Drawing.Point(1, 1);
            this.panel1.Size = new System.Drawing.Size(214, 22);
            // 
            // TopLbl
            // 
            this.TopLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.TopLbl.ForeColor = System.Drawing.Color.Black;
            this.TopLbl.Location = new System.Drawing.Point(4, 2);
            this.TopLbl.Size = new System.Drawing.Size(180, 17);
            this.TopLbl.Text = "Архивы\\Отчёты";
            // 
            // ArhivMenuForm
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(216, 59);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);

        }
		#endregion
        #region Функции и методы управляющие меню
        /// <summary>
        /// Функция для командной строки, в случае необходимости изменяет цвет панели и надписи для каждого из пунктов меню
        /// </summary> 
        private void MenuKeyUpDown(int N, Color CPanel, Color CLabel)
        {
            // N outside 1..2 is ignored, so callers can repaint the neighbours of item 1 or 2
            // without range checks.
            switch (N)
            {
                case 1: pnlAll.BackColor = CPanel; lAll.ForeColor = CLabel; break;
                case 2: pnlNew.BackColor = CPanel; lNew.ForeColor = CLabel; break;
                default: break;
            }
        }
        /// <summary>
        /// Метод срабатывающий после нажатия клавиши Down
        /// </summary> 
        public void OnMenuKeyDown(KeyEventArgs e)
        {
            int PrevPunkt = CurrPunkt;
            if ((e.KeyCode == Keys.Down) && (CurrPunkt < CountPunkts))
                CurrPunkt++;
            if ((e.KeyCode == Keys.Up) && (CurrPunkt > 1))
                CurrPunkt--;

            // Repainting happens only on an actual move: going from 1 to 2 greys item 1,
            // highlights item 2 and skips the nonexistent item 3.
            if (PrevPunkt != CurrPunkt)
            {
                MenuKeyUpDown(CurrPunkt - 1, Color.Silver, Color.Black);
                MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White);
                MenuKeyUpDown(CurrPunkt + 1, Color.Silver, Color.Black);
            }

            if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Right))  //Вход в попап меню
            {
                if (MSF != null)
                {
                    // The popup sits at the menu's right edge less 4 and lines up with the chosen
                    // row, 18 pixels per item, so item 2 is placed 47 below the menu's top.
                    MSF.Location = new Point(Location.X + Width - 4, Location.Y + 29 + (CurrPunkt-1) * 18);
                    switch (CurrPunkt)
                    {
                        // Item 1 opens the popup with true and item 2 with false.
                        case 1: MSF.Show(true); break;
                        case 2: MSF.Show(false); break;
                        default: break;
                    }
                }
            }

            if ((e.KeyCode == Keys.Escape) || (e.KeyCode == Keys.Left))
            {
                MenuKeyUpDown(CurrPunkt, Color.Silver, Color.Black);
                // Resetting to item 1 here means the next opening starts on the first item.
                CurrPunkt = 1;
                MenuKeyUpDown(CurrPunkt, Color.MediumBlue, Color.White);
                Visible = false;
                // Key handling returns to the parent menu.
                SELVETIX.MainForm.MForm.OnMenuKeyPressed = OnParentMenuKeyPressed;
            }

            if (e.KeyCode == Keys.PrintScreen)
                SELVETIX.MainForm.MForm.BitmapSave(true);
            

        }

        #endregion
    }
}
