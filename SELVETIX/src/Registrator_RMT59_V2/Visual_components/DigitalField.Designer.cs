namespace Registrator_RMT59_V2.Visual_components
{
    partial class DigitalField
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
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "DigitalField";
            this.Size = new System.Drawing.Size(364, 184);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.DigitalField_Paint);
            this.ResumeLayout(false);
        }
    }
}
