namespace SELVETIX
{
    partial class ArhivDataSelect
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArhivDataSelect));
            this.C_imageList = new System.Windows.Forms.ImageList();
            this.MonthName = new System.Windows.Forms.Label();
            this.MinDateLbl = new System.Windows.Forms.Label();
            this.MaxDateLbl = new System.Windows.Forms.Label();
            this.ArhNameLbl = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.MothDescriptionLbl = new System.Windows.Forms.Label();
            this.D1 = new System.Windows.Forms.PictureBox();
            this.D2 = new System.Windows.Forms.PictureBox();
            this.D3 = new System.Windows.Forms.PictureBox();
            this.D4 = new System.Windows.Forms.PictureBox();
            this.D5 = new System.Windows.Forms.PictureBox();
            this.D6 = new System.Windows.Forms.PictureBox();
            this.D7 = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.SelPanel = new System.Windows.Forms.Panel();
            this.panel8 = new System.Windows.Forms.Panel();
            this.DelLbl = new System.Windows.Forms.Label();
            this.CopyNewLbl = new System.Windows.Forms.Label();
            this.CopyAllLbl = new System.Windows.Forms.Label();
            this.CopyLbl = new System.Windows.Forms.Label();
            this.cp30 = new System.Windows.Forms.Panel();
            this.cp29 = new System.Windows.Forms.Panel();
            this.cp28 = new System.Windows.Forms.Panel();
            this.cp31 = new System.Windows.Forms.Panel();
            this.cp14 = new System.Windows.Forms.Panel();
            this.cp23 = new System.Windows.Forms.Panel();
            this.cp9 = new System.Windows.Forms.Panel();
            this.cp27 = new System.Windows.Forms.Panel();
            this.cp13 = new System.Windows.Forms.Panel();
            this.cp22 = new System.Windows.Forms.Panel();
            this.cp8 = new System.Windows.Forms.Panel();
            this.cp26 = new System.Windows.Forms.Panel();
            this.cp12 = new System.Windows.Forms.Panel();
            this.cp21 = new System.Windows.Forms.Panel();
            this.cp7 = new System.Windows.Forms.Panel();
            this.cp25 = new System.Windows.Forms.Panel();
            this.cp20 = new System.Windows.Forms.Panel();
            this.cp11 = new System.Windows.Forms.Panel();
            this.cp24 = new System.Windows.Forms.Panel();
            this.cp6 = new System.Windows.Forms.Panel();
            this.cp19 = new System.Windows.Forms.Panel();
            this.cp10 = new System.Windows.Forms.Panel();
            this.cp15 = new System.Windows.Forms.Panel();
            this.cp5 = new System.Windows.Forms.Panel();
            this.cp18 = new System.Windows.Forms.Panel();
            this.cp1 = new System.Windows.Forms.Panel();
            this.cp17 = new System.Windows.Forms.Panel();
            this.cp4 = new System.Windows.Forms.Panel();
            this.cp16 = new System.Windows.Forms.Panel();
            this.cp3 = new System.Windows.Forms.Panel();
            this.cp2 = new System.Windows.Forms.Panel();
            this.Dall = new System.Windows.Forms.PictureBox();
            this.D30 = new System.Windows.Forms.PictureBox();
            this.D29 = new System.Windows.Forms.PictureBox();
            this.D31 = new System.Windows.Forms.PictureBox();
            this.D23 = new System.Windows.Forms.PictureBox();
            this.D28 = new System.Windows.Forms.PictureBox();
            this.D22 = new System.Windows.Forms.PictureBox();
            this.D27 = new System.Windows.Forms.PictureBox();
            this.D24 = new System.Windows.Forms.PictureBox();
            this.D26 = new System.Windows.Forms.PictureBox();
            this.D25 = new System.Windows.Forms.PictureBox();
            this.D16 = new System.Windows.Forms.PictureBox();
            this.D21 = new System.Windows.Forms.PictureBox();
            this.D15 = new System.Windows.Forms.PictureBox();
            this.D20 = new System.Windows.Forms.PictureBox();
            this.D17 = new System.Windows.Forms.PictureBox();
            this.D19 = new System.Windows.Forms.PictureBox();
            this.D18 = new System.Windows.Forms.PictureBox();
            this.D9 = new System.Windows.Forms.PictureBox();
            this.D14 = new System.Windows.Forms.PictureBox();
            this.D8 = new System.Windows.Forms.PictureBox();
            this.D13 = new System.Windows.Forms.PictureBox();
            this.D10 = new System.Windows.Forms.PictureBox();
            this.D12 = new System.Windows.Forms.PictureBox();
            this.D11 = new System.Windows.Forms.PictureBox();
            this.AboutLabel = new System.Windows.Forms.Label();
            this.F_imageList = new System.Windows.Forms.ImageList();
            this.CH_imageList = new System.Windows.Forms.ImageList();
            this.Sel_imageList = new System.Windows.Forms.ImageList();
            this.InfoLabel = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.panel9 = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer();
            this.timer2 = new System.Windows.Forms.Timer();
            this.ALL_imageList = new System.Windows.Forms.ImageList();
            this.SelCH_imageList = new System.Windows.Forms.ImageList();
            this.label5 = new System.Windows.Forms.Label();
            this.panel7 = new System.Windows.Forms.Panel();
            this.RightAr = new System.Windows.Forms.PictureBox();
            this.LeftAr = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SelPanel.SuspendLayout();
            this.panel8.SuspendLayout();
            this.panel6.SuspendLayout();
            this.SuspendLayout();
            // 
            // C_imageList
            // 
            this.C_imageList.ImageSize = new System.Drawing.Size(35, 35);
            this.C_imageList.Images.Clear();
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource14"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource15"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource16"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource17"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource18"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource19"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource20"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource21"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource22"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource23"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource24"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource25"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource26"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource27"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource28"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource29"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource30"))));
            this.C_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource31"))));
            // 
            // MonthName
            // 
            this.MonthName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.MonthName.BackColor = System.Drawing.Color.Gray;
            this.MonthName.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            this.MonthName.ForeColor = System.Drawing.Color.Black;
            this.MonthName.Location = new System.Drawing.Point(46, 0);
            this.MonthName.Name = "MonthName";
            this.MonthName.Size = new System.Drawing.Size(261, 24);
            this.MonthName.Text = "СЕНТЯБРЬ 2012";
            this.MonthName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // MinDateLbl
            // 
            this.MinDateLbl.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.MinDateLbl.ForeColor = System.Drawing.Color.Maroon;
            this.MinDateLbl.Location = new System.Drawing.Point(3, 3);
            this.MinDateLbl.Name = "MinDateLbl";
            this.MinDateLbl.Size = new System.Drawing.Size(101, 20);
            this.MinDateLbl.Text = "01/01/2012";
            this.MinDateLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // MaxDateLbl
            // 
            this.MaxDateLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.MaxDateLbl.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.MaxDateLbl.ForeColor = System.Drawing.Color.Maroon;
            this.MaxDateLbl.Location = new System.Drawing.Point(266, 3);
            this.MaxDateLbl.Name = "MaxDateLbl";
            this.MaxDateLbl.Size = new System.Drawing.Size(90, 20);
            this.MaxDateLbl.Text = "31/12/2012";
            this.MaxDateLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ArhNameLbl
            // 
            this.ArhNameLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ArhNameLbl.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.ArhNameLbl.Location = new System.Drawing.Point(106, 3);
            this.ArhNameLbl.Name = "ArhNameLbl";
            this.ArhNameLbl.Size = new System.Drawing.Size(154, 20);
            this.ArhNameLbl.Text = "Конфигурация 1";
            this.ArhNameLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Right;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(313, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(40, 42);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.Gray;
            this.panel1.Controls.Add(this.pictureBox2);
            this.panel1.Controls.Add(this.MothDescriptionLbl);
            this.panel1.Controls.Add(this.MonthName);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Location = new System.Drawing.Point(3, 23);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(353, 42);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Dock = System.Windows.Forms.DockStyle.Left;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(0, 0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(40, 42);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // MothDescriptionLbl
            // 
            this.MothDescriptionLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.MothDescriptionLbl.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.MothDescriptionLbl.Location = new System.Drawing.Point(46, 22);
            this.MothDescriptionLbl.Name = "MothDescriptionLbl";
            this.MothDescriptionLbl.Size = new System.Drawing.Size(261, 20);
            this.MothDescriptionLbl.Text = "Размер архива за месяц: 45.3 Мб";
            this.MothDescriptionLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // D1
            // 
            this.D1.BackColor = System.Drawing.Color.White;
            this.D1.Location = new System.Drawing.Point(36, 3);
            this.D1.Name = "D1";
            this.D1.Size = new System.Drawing.Size(35, 35);
            this.D1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D1.Visible = false;
            // 
            // D2
            // 
            this.D2.Location = new System.Drawing.Point(77, 3);
            this.D2.Name = "D2";
            this.D2.Size = new System.Drawing.Size(35, 35);
            this.D2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D2.Visible = false;
            // 
            // D3
            // 
            this.D3.Location = new System.Drawing.Point(118, 3);
            this.D3.Name = "D3";
            this.D3.Size = new System.Drawing.Size(35, 35);
            this.D3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D3.Visible = false;
            // 
            // D4
            // 
            this.D4.Location = new System.Drawing.Point(159, 3);
            this.D4.Name = "D4";
            this.D4.Size = new System.Drawing.Size(35, 35);
            this.D4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D4.Visible = false;
            // 
            // D5
            // 
            this.D5.Location = new System.Drawing.Point(200, 3);
            this.D5.Name = "D5";
            this.D5.Size = new System.Drawing.Size(35, 35);
            this.D5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D5.Visible = false;
            // 
            // D6
            // 
            this.D6.Location = new System.Drawing.Point(241, 3);
            this.D6.Name = "D6";
            this.D6.Size = new System.Drawing.Size(35, 35);
            this.D6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D6.Visible = false;
            // 
            // D7
            // 
            this.D7.Location = new System.Drawing.Point(282, 3);
            this.D7.Name = "D7";
            this.D7.Size = new System.Drawing.Size(35, 35);
            this.D7.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D7.Visible = false;
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.LeftAr);
            this.panel2.Controls.Add(this.RightAr);
            this.panel2.Controls.Add(this.SelPanel);
            this.panel2.Controls.Add(this.cp30);
            this.panel2.Controls.Add(this.cp29);
            this.panel2.Controls.Add(this.cp28);
            this.panel2.Controls.Add(this.cp31);
            this.panel2.Controls.Add(this.cp14);
            this.panel2.Controls.Add(this.cp23);
            this.panel2.Controls.Add(this.cp9);
            this.panel2.Controls.Add(this.cp27);
            this.panel2.Controls.Add(this.cp13);
            this.panel2.Controls.Add(this.cp22);
            this.panel2.Controls.Add(this.cp8);
            this.panel2.Controls.Add(this.cp26);
            this.panel2.Controls.Add(this.cp12);
            this.panel2.Controls.Add(this.cp21);
            this.panel2.Controls.Add(this.cp7);
            this.panel2.Controls.Add(this.cp25);
            this.panel2.Controls.Add(this.cp20);
            this.panel2.Controls.Add(this.cp11);
            this.panel2.Controls.Add(this.cp24);
            this.panel2.Controls.Add(this.cp6);
            this.panel2.Controls.Add(this.cp19);
            this.panel2.Controls.Add(this.cp10);
            this.panel2.Controls.Add(this.cp15);
            this.panel2.Controls.Add(this.cp5);
            this.panel2.Controls.Add(this.cp18);
            this.panel2.Controls.Add(this.cp1);
            this.panel2.Controls.Add(this.cp17);
            this.panel2.Controls.Add(this.cp4);
            this.panel2.Controls.Add(this.cp16);
            this.panel2.Controls.Add(this.cp3);
            this.panel2.Controls.Add(this.cp2);
            this.panel2.Controls.Add(this.Dall);
            this.panel2.Controls.Add(this.D30);
            this.panel2.Controls.Add(this.D29);
            this.panel2.Controls.Add(this.D31);
            this.panel2.Controls.Add(this.D23);
            this.panel2.Controls.Add(this.D28);
            this.panel2.Controls.Add(this.D22);
            this.panel2.Controls.Add(this.D27);
            this.panel2.Controls.Add(this.D24);
            this.panel2.Controls.Add(this.D26);
            this.panel2.Controls.Add(this.D25);
            this.panel2.Controls.Add(this.D16);
            this.panel2.Controls.Add(this.D21);
            this.panel2.Controls.Add(this.D15);
            this.panel2.Controls.Add(this.D20);
            this.panel2.Controls.Add(this.D17);
            this.panel2.Controls.Add(this.D19);
            this.panel2.Controls.Add(this.D18);
            this.panel2.Controls.Add(this.D9);
            this.panel2.Controls.Add(this.D14);
            this.panel2.Controls.Add(this.D8);
            this.panel2.Controls.Add(this.D13);
            this.panel2.Controls.Add(this.D10);
            this.panel2.Controls.Add(this.D12);
            this.panel2.Controls.Add(this.D11);
            this.panel2.Controls.Add(this.D2);
            this.panel2.Controls.Add(this.D7);
            this.panel2.Controls.Add(this.D1);
            this.panel2.Controls.Add(this.D6);
            this.panel2.Controls.Add(this.D3);
            this.panel2.Controls.Add(this.D5);
            this.panel2.Controls.Add(this.D4);
            this.panel2.Location = new System.Drawing.Point(3, 68);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(353, 207);
            // 
            // SelPanel
            // 
            this.SelPanel.BackColor = System.Drawing.Color.DimGray;
            this.SelPanel.Controls.Add(this.panel8);
            this.SelPanel.Location = new System.Drawing.Point(77, 44);
            this.SelPanel.Name = "SelPanel";
            this.SelPanel.Size = new System.Drawing.Size(199, 117);
            this.SelPanel.Visible = false;
            // 
            // panel8
            // 
            this.panel8.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panel8.BackColor = System.Drawing.Color.Silver;
            this.panel8.Controls.Add(this.DelLbl);
            this.panel8.Controls.Add(this.CopyNewLbl);
            this.panel8.Controls.Add(this.CopyAllLbl);
            this.panel8.Controls.Add(this.CopyLbl);
            this.panel8.Location = new System.Drawing.Point(3, 3);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(193, 111);
            // 
            // DelLbl
            // 
            this.DelLbl.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.DelLbl.ForeColor = System.Drawing.Color.Black;
            this.DelLbl.Location = new System.Drawing.Point(3, 35);
            this.DelLbl.Name = "DelLbl";
            this.DelLbl.Size = new System.Drawing.Size(187, 20);
            this.DelLbl.Text = "Удалить выбранные";
            this.DelLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // CopyNewLbl
            // 
            this.CopyNewLbl.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.CopyNewLbl.ForeColor = System.Drawing.Color.Black;
            this.CopyNewLbl.Location = new System.Drawing.Point(3, 58);
            this.CopyNewLbl.Name = "CopyNewLbl";
            this.CopyNewLbl.Size = new System.Drawing.Size(187, 20);
            this.CopyNewLbl.Text = "Копировать новые";
            this.CopyNewLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // CopyAllLbl
            // 
            this.CopyAllLbl.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.CopyAllLbl.ForeColor = System.Drawing.Color.Black;
            this.CopyAllLbl.Location = new System.Drawing.Point(3, 81);
            this.CopyAllLbl.Name = "CopyAllLbl";
            this.CopyAllLbl.Size = new System.Drawing.Size(187, 20);
            this.CopyAllLbl.Text = "Копировать все";
            this.CopyAllLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // CopyLbl
            // 
            this.CopyLbl.BackColor = System.Drawing.Color.DodgerBlue;
            this.CopyLbl.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.CopyLbl.ForeColor = System.Drawing.Color.Black;
            this.CopyLbl.Location = new System.Drawing.Point(3, 12);
            this.CopyLbl.Name = "CopyLbl";
            this.CopyLbl.Size = new System.Drawing.Size(187, 20);
            this.CopyLbl.Text = "Копировать выбранные";
            this.CopyLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // cp30
            // 
            this.cp30.BackColor = System.Drawing.Color.White;
            this.cp30.Location = new System.Drawing.Point(90, 191);
            this.cp30.Name = "cp30";
            this.cp30.Size = new System.Drawing.Size(10, 10);
            this.cp30.Visible = false;
            // 
            // cp29
            // 
            this.cp29.BackColor = System.Drawing.Color.White;
            this.cp29.Location = new System.Drawing.Point(49, 191);
            this.cp29.Name = "cp29";
            this.cp29.Size = new System.Drawing.Size(10, 10);
            this.cp29.Visible = false;
            // 
            // cp28
            // 
            this.cp28.BackColor = System.Drawing.Color.White;
            this.cp28.Location = new System.Drawing.Point(295, 150);
            this.cp28.Name = "cp28";
            this.cp28.Size = new System.Drawing.Size(10, 10);
            this.cp28.Visible = false;
            // 
            // cp31
            // 
            this.cp31.BackColor = System.Drawing.Color.White;
            this.cp31.Location = new System.Drawing.Point(131, 191);
            this.cp31.Name = "cp31";
            this.cp31.Size = new System.Drawing.Size(10, 10);
            this.cp31.Visible = false;
            // 
            // cp14
            // 
            this.cp14.BackColor = System.Drawing.Color.White;
            this.cp14.Location = new System.Drawing.Point(295, 68);
            this.cp14.Name = "cp14";
            this.cp14.Size = new System.Drawing.Size(10, 10);
            this.cp14.Visible = false;
            // 
            // cp23
            // 
            this.cp23.BackColor = System.Drawing.Color.White;
            this.cp23.Location = new System.Drawing.Point(90, 150);
            this.cp23.Name = "cp23";
            this.cp23.Size = new System.Drawing.Size(10, 10);
            this.cp23.Visible = false;
            // 
            // cp9
            // 
            this.cp9.BackColor = System.Drawing.Color.White;
            this.cp9.Location = new System.Drawing.Point(90, 68);
            this.cp9.Name = "cp9";
            this.cp9.Size = new System.Drawing.Size(10, 10);
            this.cp9.Visible = false;
            // 
            // cp27
            // 
            this.cp27.BackColor = System.Drawing.Color.White;
            this.cp27.Location = new System.Drawing.Point(254, 150);
            this.cp27.Name = "cp27";
            this.cp27.Size = new System.Drawing.Size(10, 10);
            this.cp27.Visible = false;
            // 
            // cp13
            // 
            this.cp13.BackColor = System.Drawing.Color.White;
            this.cp13.Location = new System.Drawing.Point(254, 68);
            this.cp13.Name = "cp13";
            this.cp13.Size = new System.Drawing.Size(10, 10);
            this.cp13.Visible = false;
            // 
            // cp22
            // 
            this.cp22.BackColor = System.Drawing.Color.White;
            this.cp22.Location = new System.Drawing.Point(49, 150);
            this.cp22.Name = "cp22";
            this.cp22.Size = new System.Drawing.Size(10, 10);
            this.cp22.Visible = false;
            // 
            // cp8
            // 
            this.cp8.BackColor = System.Drawing.Color.White;
            this.cp8.Location = new System.Drawing.Point(49, 68);
            this.cp8.Name = "cp8";
            this.cp8.Size = new System.Drawing.Size(10, 10);
            this.cp8.Visible = false;
            // 
            // cp26
            // 
            this.cp26.BackColor = System.Drawing.Color.White;
            this.cp26.Location = new System.Drawing.Point(213, 150);
            this.cp26.Name = "cp26";
            this.cp26.Size = new System.Drawing.Size(10, 10);
            this.cp26.Visible = false;
            // 
            // cp12
            // 
            this.cp12.BackColor = System.Drawing.Color.White;
            this.cp12.Location = new System.Drawing.Point(213, 68);
            this.cp12.Name = "cp12";
            this.cp12.Size = new System.Drawing.Size(10, 10);
            this.cp12.Visible = false;
            // 
            // cp21
            // 
            this.cp21.BackColor = System.Drawing.Color.White;
            this.cp21.Location = new System.Drawing.Point(295, 109);
            this.cp21.Name = "cp21";
            this.cp21.Size = new System.Drawing.Size(10, 10);
            this.cp21.Visible = false;
            // 
            // cp7
            // 
            this.cp7.BackColor = System.Drawing.Color.White;
            this.cp7.Location = new System.Drawing.Point(295, 27);
            this.cp7.Name = "cp7";
            this.cp7.Size = new System.Drawing.Size(10, 10);
            this.cp7.Visible = false;
            // 
            // cp25
            // 
            this.cp25.BackColor = System.Drawing.Color.White;
            this.cp25.Location = new System.Drawing.Point(171, 150);
            this.cp25.Name = "cp25";
            this.cp25.Size = new System.Drawing.Size(10, 10);
            this.cp25.Visible = false;
            // 
            // cp20
            // 
            this.cp20.BackColor = System.Drawing.Color.White;
            this.cp20.Location = new System.Drawing.Point(254, 109);
            this.cp20.Name = "cp20";
            this.cp20.Size = new System.Drawing.Size(10, 10);
            this.cp20.Visible = false;
            // 
            // cp11
            // 
            this.cp11.BackColor = System.Drawing.Color.White;
            this.cp11.Location = new System.Drawing.Point(171, 68);
            this.cp11.Name = "cp11";
            this.cp11.Size = new System.Drawing.Size(10, 10);
            this.cp11.Visible = false;
            // 
            // cp24
            // 
            this.cp24.BackColor = System.Drawing.Color.White;
            this.cp24.Location = new System.Drawing.Point(130, 150);
            this.cp24.Name = "cp24";
            this.cp24.Size = new System.Drawing.Size(10, 10);
            this.cp24.Visible = false;
            // 
            // cp6
            // 
            this.cp6.BackColor = System.Drawing.Color.White;
            this.cp6.Location = new System.Drawing.Point(254, 27);
            this.cp6.Name = "cp6";
            this.cp6.Size = new System.Drawing.Size(10, 10);
            this.cp6.Visible = false;
            // 
            // cp19
            // 
            this.cp19.BackColor = System.Drawing.Color.White;
            this.cp19.Location = new System.Drawing.Point(213, 109);
            this.cp19.Name = "cp19";
            this.cp19.Size = new System.Drawing.Size(10, 10);
            this.cp19.Visible = false;
            // 
            // cp10
            // 
            this.cp10.BackColor = System.Drawing.Color.White;
            this.cp10.Location = new System.Drawing.Point(130, 68);
            this.cp10.Name = "cp10";
            this.cp10.Size = new System.Drawing.Size(10, 10);
            this.cp10.Visible = false;
            // 
            // cp15
            // 
            this.cp15.BackColor = System.Drawing.Color.White;
            this.cp15.Location = new System.Drawing.Point(49, 109);
            this.cp15.Name = "cp15";
            this.cp15.Size = new System.Drawing.Size(10, 10);
            this.cp15.Visible = false;
            // 
            // cp5
            // 
            this.cp5.BackColor = System.Drawing.Color.White;
            this.cp5.Location = new System.Drawing.Point(213, 27);
            this.cp5.Name = "cp5";
            this.cp5.Size = new System.Drawing.Size(10, 10);
            this.cp5.Visible = false;
            // 
            // cp18
            // 
            this.cp18.BackColor = System.Drawing.Color.White;
            this.cp18.Location = new System.Drawing.Point(171, 109);
            this.cp18.Name = "cp18";
            this.cp18.Size = new System.Drawing.Size(10, 10);
            this.cp18.Visible = false;
            // 
            // cp1
            // 
            this.cp1.BackColor = System.Drawing.Color.White;
            this.cp1.Location = new System.Drawing.Point(49, 27);
            this.cp1.Name = "cp1";
            this.cp1.Size = new System.Drawing.Size(10, 10);
            this.cp1.Visible = false;
            // 
            // cp17
            // 
            this.cp17.BackColor = System.Drawing.Color.White;
            this.cp17.Location = new System.Drawing.Point(130, 109);
            this.cp17.Name = "cp17";
            this.cp17.Size = new System.Drawing.Size(10, 10);
            this.cp17.Visible = false;
            // 
            // cp4
            // 
            this.cp4.BackColor = System.Drawing.Color.White;
            this.cp4.Location = new System.Drawing.Point(171, 27);
            this.cp4.Name = "cp4";
            this.cp4.Size = new System.Drawing.Size(10, 10);
            this.cp4.Visible = false;
            // 
            // cp16
            // 
            this.cp16.BackColor = System.Drawing.Color.White;
            this.cp16.Location = new System.Drawing.Point(90, 109);
            this.cp16.Name = "cp16";
            this.cp16.Size = new System.Drawing.Size(10, 10);
            this.cp16.Visible = false;
            // 
            // cp3
            // 
            this.cp3.BackColor = System.Drawing.Color.White;
            this.cp3.Location = new System.Drawing.Point(130, 27);
            this.cp3.Name = "cp3";
            this.cp3.Size = new System.Drawing.Size(10, 10);
            this.cp3.Visible = false;
            // 
            // cp2
            // 
            this.cp2.BackColor = System.Drawing.Color.White;
            this.cp2.Location = new System.Drawing.Point(90, 27);
            this.cp2.Name = "cp2";
            this.cp2.Size = new System.Drawing.Size(10, 10);
            this.cp2.Visible = false;
            // 
            // Dall
            // 
            this.Dall.Location = new System.Drawing.Point(159, 167);
            this.Dall.Name = "Dall";
            this.Dall.Size = new System.Drawing.Size(158, 35);
            this.Dall.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.Dall.Visible = false;
            // 
            // D30
            // 
            this.D30.Location = new System.Drawing.Point(77, 167);
            this.D30.Name = "D30";
            this.D30.Size = new System.Drawing.Size(35, 35);
            this.D30.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D30.Visible = false;
            // 
            // D29
            // 
            this.D29.Location = new System.Drawing.Point(36, 167);
            this.D29.Name = "D29";
            this.D29.Size = new System.Drawing.Size(35, 35);
            this.D29.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D29.Visible = false;
            // 
            // D31
            // 
            this.D31.Location = new System.Drawing.Point(118, 167);
            this.D31.Name = "D31";
            this.D31.Size = new System.Drawing.Size(35, 35);
            this.D31.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D31.Visible = false;
            // 
            // D23
            // 
            this.D23.Location = new System.Drawing.Point(77, 126);
            this.D23.Name = "D23";
            this.D23.Size = new System.Drawing.Size(35, 35);
            this.D23.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D23.Visible = false;
            // 
            // D28
            // 
            this.D28.Location = new System.Drawing.Point(282, 126);
            this.D28.Name = "D28";
            this.D28.Size = new System.Drawing.Size(35, 35);
            this.D28.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D28.Visible = false;
            // 
            // D22
            // 
            this.D22.Location = new System.Drawing.Point(36, 126);
            this.D22.Name = "D22";
            this.D22.Size = new System.Drawing.Size(35, 35);
            this.D22.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D22.Visible = false;
            // 
            // D27
            // 
            this.D27.Location = new System.Drawing.Point(241, 126);
            this.D27.Name = "D27";
            this.D27.Size = new System.Drawing.Size(35, 35);
            this.D27.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D27.Visible = false;
            // 
            // D24
            // 
            this.D24.Location = new System.Drawing.Point(118, 126);
            this.D24.Name = "D24";
            this.D24.Size = new System.Drawing.Size(35, 35);
            this.D24.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D24.Visible = false;
            // 
            // D26
            // 
            this.D26.Location = new System.Drawing.Point(200, 126);
            this.D26.Name = "D26";
            this.D26.Size = new System.Drawing.Size(35, 35);
            this.D26.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D26.Visible = false;
            // 
            // D25
            // 
            this.D25.Location = new System.Drawing.Point(159, 126);
            this.D25.Name = "D25";
            this.D25.Size = new System.Drawing.Size(35, 35);
            this.D25.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D25.Visible = false;
            // 
            // D16
            // 
            this.D16.Location = new System.Drawing.Point(77, 85);
            this.D16.Name = "D16";
            this.D16.Size = new System.Drawing.Size(35, 35);
            this.D16.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D16.Visible = false;
            // 
            // D21
            // 
            this.D21.Location = new System.Drawing.Point(282, 85);
            this.D21.Name = "D21";
            this.D21.Size = new System.Drawing.Size(35, 35);
            this.D21.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D21.Visible = false;
            // 
            // D15
            // 
            this.D15.Location = new System.Drawing.Point(36, 85);
            this.D15.Name = "D15";
            this.D15.Size = new System.Drawing.Size(35, 35);
            this.D15.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D15.Visible = false;
            // 
            // D20
            // 
            this.D20.Location = new System.Drawing.Point(241, 85);
            this.D20.Name = "D20";
            this.D20.Size = new System.Drawing.Size(35, 35);
            this.D20.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D20.Visible = false;
            // 
            // D17
            // 
            this.D17.Location = new System.Drawing.Point(118, 85);
            this.D17.Name = "D17";
            this.D17.Size = new System.Drawing.Size(35, 35);
            this.D17.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D17.Visible = false;
            // 
            // D19
            // 
            this.D19.Location = new System.Drawing.Point(200, 85);
            this.D19.Name = "D19";
            this.D19.Size = new System.Drawing.Size(35, 35);
            this.D19.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D19.Visible = false;
            // 
            // D18
            // 
            this.D18.Location = new System.Drawing.Point(159, 85);
            this.D18.Name = "D18";
            this.D18.Size = new System.Drawing.Size(35, 35);
            this.D18.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D18.Visible = false;
            // 
            // D9
            // 
            this.D9.Location = new System.Drawing.Point(77, 44);
            this.D9.Name = "D9";
            this.D9.Size = new System.Drawing.Size(35, 35);
            this.D9.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D9.Visible = false;
            // 
            // D14
            // 
            this.D14.Location = new System.Drawing.Point(282, 44);
            this.D14.Name = "D14";
            this.D14.Size = new System.Drawing.Size(35, 35);
            this.D14.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D14.Visible = false;
            // 
            // D8
            // 
            this.D8.Location = new System.Drawing.Point(36, 44);
            this.D8.Name = "D8";
            this.D8.Size = new System.Drawing.Size(35, 35);
            this.D8.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D8.Visible = false;
            // 
            // D13
            // 
            this.D13.Location = new System.Drawing.Point(241, 44);
            this.D13.Name = "D13";
            this.D13.Size = new System.Drawing.Size(35, 35);
            this.D13.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D13.Visible = false;
            // 
            // D10
            // 
            this.D10.Location = new System.Drawing.Point(118, 44);
            this.D10.Name = "D10";
            this.D10.Size = new System.Drawing.Size(35, 35);
            this.D10.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D10.Visible = false;
            // 
            // D12
            // 
            this.D12.Location = new System.Drawing.Point(200, 44);
            this.D12.Name = "D12";
            this.D12.Size = new System.Drawing.Size(35, 35);
            this.D12.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D12.Visible = false;
            // 
            // D11
            // 
            this.D11.Location = new System.Drawing.Point(159, 44);
            this.D11.Name = "D11";
            this.D11.Size = new System.Drawing.Size(35, 35);
            this.D11.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.D11.Visible = false;
            // 
            // AboutLabel
            // 
            this.AboutLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.AboutLabel.Location = new System.Drawing.Point(3, 278);
            this.AboutLabel.Name = "AboutLabel";
            this.AboutLabel.Size = new System.Drawing.Size(353, 20);
            this.AboutLabel.Text = "Нет данных";
            this.AboutLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // F_imageList
            // 
            this.F_imageList.ImageSize = new System.Drawing.Size(35, 35);
            this.F_imageList.Images.Clear();
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource32"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource33"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource34"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource35"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource36"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource37"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource38"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource39"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource40"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource41"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource42"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource43"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource44"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource45"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource46"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource47"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource48"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource49"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource50"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource51"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource52"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource53"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource54"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource55"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource56"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource57"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource58"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource59"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource60"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource61"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource62"))));
            this.F_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource63"))));
            // 
            // CH_imageList
            // 
            this.CH_imageList.ImageSize = new System.Drawing.Size(35, 35);
            this.CH_imageList.Images.Clear();
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource64"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource65"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource66"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource67"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource68"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource69"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource70"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource71"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource72"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource73"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource74"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource75"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource76"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource77"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource78"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource79"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource80"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource81"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource82"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource83"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource84"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource85"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource86"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource87"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource88"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource89"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource90"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource91"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource92"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource93"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource94"))));
            this.CH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource95"))));
            // 
            // Sel_imageList
            // 
            this.Sel_imageList.ImageSize = new System.Drawing.Size(35, 35);
            this.Sel_imageList.Images.Clear();
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource96"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource97"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource98"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource99"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource100"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource101"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource102"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource103"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource104"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource105"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource106"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource107"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource108"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource109"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource110"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource111"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource112"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource113"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource114"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource115"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource116"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource117"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource118"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource119"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource120"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource121"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource122"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource123"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource124"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource125"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource126"))));
            this.Sel_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource127"))));
            // 
            // InfoLabel
            // 
            this.InfoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.InfoLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.InfoLabel.ForeColor = System.Drawing.Color.Maroon;
            this.InfoLabel.Location = new System.Drawing.Point(3, 298);
            this.InfoLabel.Name = "InfoLabel";
            this.InfoLabel.Size = new System.Drawing.Size(353, 50);
            this.InfoLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.DimGray;
            this.panel3.Location = new System.Drawing.Point(5, 350);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(28, 11);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(39, 347);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 22);
            this.label1.Text = "нет данных";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(216, 347);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 22);
            this.label2.Text = "есть данные";
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.DodgerBlue;
            this.panel4.Location = new System.Drawing.Point(182, 350);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(28, 11);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(39, 363);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(132, 22);
            this.label3.Text = "выбран кнопкой F";
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.Color.DarkRed;
            this.panel5.Location = new System.Drawing.Point(5, 366);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(28, 11);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(216, 363);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(139, 22);
            this.label4.Text = "уже копировался";
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.Color.DodgerBlue;
            this.panel6.Controls.Add(this.panel9);
            this.panel6.Location = new System.Drawing.Point(182, 366);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(28, 11);
            // 
            // panel9
            // 
            this.panel9.BackColor = System.Drawing.Color.Silver;
            this.panel9.Location = new System.Drawing.Point(9, 5);
            this.panel9.Name = "panel9";
            this.panel9.Size = new System.Drawing.Size(10, 10);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Interval = 1000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // ALL_imageList
            // 
            this.ALL_imageList.ImageSize = new System.Drawing.Size(158, 35);
            this.ALL_imageList.Images.Clear();
            this.ALL_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource128"))));
            this.ALL_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource129"))));
            // 
            // SelCH_imageList
            // 
            this.SelCH_imageList.ImageSize = new System.Drawing.Size(35, 35);
            this.SelCH_imageList.Images.Clear();
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource130"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource131"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource132"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource133"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource134"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource135"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource136"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource137"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource138"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource139"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource140"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource141"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource142"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource143"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource144"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource145"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource146"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource147"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource148"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource149"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource150"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource151"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource152"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource153"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource154"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource155"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource156"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource157"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource158"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource159"))));
            this.SelCH_imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource160"))));
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(39, 380);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(139, 23);
            this.label5.Text = "выделен курсором";
            // 
            // panel7
            // 
            this.panel7.BackColor = System.Drawing.Color.DarkOrange;
            this.panel7.Location = new System.Drawing.Point(5, 383);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(28, 11);
            // 
            // RightAr
            // 
            this.RightAr.Image = ((System.Drawing.Image)(resources.GetObject("RightAr.Image")));
            this.RightAr.Location = new System.Drawing.Point(323, 3);
            this.RightAr.Name = "RightAr";
            this.RightAr.Size = new System.Drawing.Size(24, 198);
            // 
            // LeftAr
            // 
            this.LeftAr.Image = ((System.Drawing.Image)(resources.GetObject("LeftAr.Image")));
            this.LeftAr.Location = new System.Drawing.Point(6, 3);
            this.LeftAr.Name = "LeftAr";
            this.LeftAr.Size = new System.Drawing.Size(24, 198);
            // 
            // ArhivDataSelect
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(359, 403);
            this.ControlBox = false;
            this.Controls.Add(this.AboutLabel);
            this.Controls.Add(this.InfoLabel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.panel7);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.panel6);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ArhNameLbl);
            this.Controls.Add(this.MaxDateLbl);
            this.Controls.Add(this.MinDateLbl);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ArhivDataSelect";
            this.Text = "Выберите даты";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ArhivDataSelect_Paint);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ArhivDataSelect_KeyDown);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.SelPanel.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ImageList C_imageList;
        private System.Windows.Forms.Label MonthName;
        private System.Windows.Forms.Label MinDateLbl;
        private System.Windows.Forms.Label MaxDateLbl;
        private System.Windows.Forms.Label ArhNameLbl;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label MothDescriptionLbl;
        private System.Windows.Forms.PictureBox D1;
        private System.Windows.Forms.PictureBox D2;
        private System.Windows.Forms.PictureBox D3;
        private System.Windows.Forms.PictureBox D4;
        private System.Windows.Forms.PictureBox D5;
        private System.Windows.Forms.PictureBox D6;
        private System.Windows.Forms.PictureBox D7;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox D30;
        private System.Windows.Forms.PictureBox D29;
        private System.Windows.Forms.PictureBox D31;
        private System.Windows.Forms.PictureBox D23;
        private System.Windows.Forms.PictureBox D28;
        private System.Windows.Forms.PictureBox D22;
        private System.Windows.Forms.PictureBox D27;
        private System.Windows.Forms.PictureBox D24;
        private System.Windows.Forms.PictureBox D26;
        private System.Windows.Forms.PictureBox D25;
        private System.Windows.Forms.PictureBox D16;
        private System.Windows.Forms.PictureBox D21;
        private System.Windows.Forms.PictureBox D15;
        private System.Windows.Forms.PictureBox D20;
        private System.Windows.Forms.PictureBox D17;
        private System.Windows.Forms.PictureBox D19;
        private System.Windows.Forms.PictureBox D18;
        private System.Windows.Forms.PictureBox D9;
        private System.Windows.Forms.PictureBox D14;
        private System.Windows.Forms.PictureBox D8;
        private System.Windows.Forms.PictureBox D13;
        private System.Windows.Forms.PictureBox D10;
        private System.Windows.Forms.PictureBox D12;
        private System.Windows.Forms.PictureBox D11;
        private System.Windows.Forms.Label AboutLabel;
        private System.Windows.Forms.PictureBox Dall;
        private System.Windows.Forms.ImageList F_imageList;
        private System.Windows.Forms.ImageList CH_imageList;
        private System.Windows.Forms.ImageList Sel_imageList;
        private System.Windows.Forms.Label InfoLabel;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel SelPanel;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Label CopyAllLbl;
        private System.Windows.Forms.Label CopyLbl;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.ImageList ALL_imageList;
        private System.Windows.Forms.Label CopyNewLbl;
        private System.Windows.Forms.Label DelLbl;
        private System.Windows.Forms.ImageList SelCH_imageList;
        private System.Windows.Forms.Panel cp2;
        private System.Windows.Forms.Panel cp4;
        private System.Windows.Forms.Panel cp3;
        private System.Windows.Forms.Panel cp8;
        private System.Windows.Forms.Panel cp7;
        private System.Windows.Forms.Panel cp6;
        private System.Windows.Forms.Panel cp5;
        private System.Windows.Forms.Panel cp1;
        private System.Windows.Forms.Panel cp9;
        private System.Windows.Forms.Panel cp30;
        private System.Windows.Forms.Panel cp29;
        private System.Windows.Forms.Panel cp28;
        private System.Windows.Forms.Panel cp31;
        private System.Windows.Forms.Panel cp14;
        private System.Windows.Forms.Panel cp23;
        private System.Windows.Forms.Panel cp27;
        private System.Windows.Forms.Panel cp13;
        private System.Windows.Forms.Panel cp22;
        private System.Windows.Forms.Panel cp26;
        private System.Windows.Forms.Panel cp12;
        private System.Windows.Forms.Panel cp21;
        private System.Windows.Forms.Panel cp25;
        private System.Windows.Forms.Panel cp20;
        private System.Windows.Forms.Panel cp11;
        private System.Windows.Forms.Panel cp24;
        private System.Windows.Forms.Panel cp19;
        private System.Windows.Forms.Panel cp10;
        private System.Windows.Forms.Panel cp15;
        private System.Windows.Forms.Panel cp18;
        private System.Windows.Forms.Panel cp17;
        private System.Windows.Forms.Panel cp16;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.PictureBox LeftAr;
        private System.Windows.Forms.PictureBox RightAr;
    }
}
