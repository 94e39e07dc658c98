/*
 * Sets up a borderless, maximized splash form with a stretched, docked logo picture, a second
 * hidden picture, a label and a read-only-looking text box. InitializeComponent builds the 800x600
 * default layout; Show69M or Show59big15 then reshape it for a given screen before showing the
 * form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SELVETIX
{
    public class LogoForm : Form
    {
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.PictureBox Pb59L1024;
        private System.Windows.Forms.Label PMT59Label;
        private System.Windows.Forms.TextBox TextBox59;

        public LogoForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // No components container is held, so only the base class is disposed.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogoForm));
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.TextBox59 = new System.Windows.Forms.TextBox();
            this.Pb59L1024 = new System.Windows.Forms.PictureBox();
            this.PMT59Label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox.Image")));
            this.pictureBox.Location = new System.Drawing.Point(0, 0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(640, 480);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // TextBox59
            // 
            this.TextBox59.BackColor = System.Drawing.Color.Black;
            this.TextBox59.ForeColor = System.Drawing.Color.White;
            this.TextBox59.Location = new System.Drawing.Point(488, 536);
            this.TextBox59.Name = "TextBox59";
            this.TextBox59.Size = new System.Drawing.Size(296, 23);
            this.TextBox59.TabIndex = 2;
            this.TextBox59.TabStop = false;
            this.TextBox59.Text = "Created by John Doe and Jane Roe";
            // 
            // Pb59L1024
            // 
            this.Pb59L1024.Image = ((System.Drawing.Image)(resources.GetObject("Pb59L1024.Image")));
            this.Pb59L1024.Location = new System.Drawing.Point(222, 152);
            this.Pb59L1024.Name = "Pb59L1024";
            this.Pb59L1024.Size = new System.Drawing.Size(376, 232);
            this.Pb59L1024.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Pb59L1024.Visible = false;
            // 
            // PMT59Label
            // 
            this.PMT59Label.BackColor = System.Drawing.Color.Black;
            this.PMT59Label.Font = new Font("Tahoma",12F);
            this.PMT59Label.ForeColor = System.Drawing.Color.LightGreen;
            this.PMT59Label.Location = new System.Drawing.Point(105, 439);
            this.PMT59Label.Name = "PMT59Label";
            this.PMT59Label.Size = new System.Drawing.Size(78, 30);
            this.PMT59Label.Text = "PMT59";
            this.PMT59Label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // LogoForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.ControlBox = false;
            this.Controls.Add(PMT59Label);
            this.Controls.Add(Pb59L1024);
            this.Controls.Add(TextBox59);
            this.Controls.Add(pictureBox);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LogoForm";
            this.WindowState = FormWindowState.Maximized;
            this.StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Shows the splash for an 800x456 display, hiding the label and text box so only the logo
        /// picture is left.
        /// </summary>
        public void Show69M()
        {
            pictureBox.Size = new Size(800, 456);
            PMT59Label.Visible = false;
            TextBox59.Visible = false;
            // Visibility and size are changed before the form is shown, so the first paint already
            // uses this layout.
            base.Show();
        }

        /// <summary>
        /// Shows the splash for a 1024x768 display using the second picture, moved to the origin
        /// and stretched to full size, in place of the docked default picture.
        /// </summary>
        public void Show59big15()
        {
            // размер картинки 1024х768
            pictureBox.Size = new Size(1024, 768);
            PMT59Label.Visible = false;
            TextBox59.Visible = false;
            // Pb59L1024 starts hidden, so the default picture is hidden and the second one shown
            // in its place.
            pictureBox.Visible = false;
            Pb59L1024.Visible = true;
            Pb59L1024.Location = new Point(0, 0);
            Pb59L1024.Size = new Size(1024, 768);
            base.Show();
        }
        #endregion
    }
}
