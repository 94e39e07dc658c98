/*
 * Maximized white form without a control box, showing two resource images: an 800x40 strip at the
 * top and an 800x560 picture below it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Drawing;

namespace SELVETIX
{
  public class LogoForm : System.Windows.Forms.Form
  {
    private OpenNETCF.Windows.Forms.PictureBoxEx pictureBoxEx1;
    private OpenNETCF.Windows.Forms.PictureBoxEx FirstPic;
 
    public LogoForm()
    {
      InitializeComponent();
    }

    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LogoForm));
      this.pictureBoxEx1 = new OpenNETCF.Windows.Forms.PictureBoxEx();
      this.FirstPic = new OpenNETCF.Windows.Forms.PictureBoxEx();

      this.pictureBoxEx1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxEx1.Image")));
      this.pictureBoxEx1.Size = new System.Drawing.Size(800, 40);
      this.pictureBoxEx1.TransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), 0, ((System.Byte)(255)));
      this.FirstPic.Image = ((System.Drawing.Image)(resources.GetObject("FirstPic.Image")));
      this.FirstPic.Location = new System.Drawing.Point(0, 40);
      this.FirstPic.Size = new System.Drawing.Size(800, 560);
      this.FirstPic.TransparentColor = System.Drawing.Color.Transparent;
    
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.BackColor = System.Drawing.Color.White;
      this.ClientSize = new System.Drawing.Size(794, 594);
      this.ControlBox = false;
      this.Controls.Add(this.pictureBoxEx1);
      this.Controls.Add(this.FirstPic);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
   }
  }
}
