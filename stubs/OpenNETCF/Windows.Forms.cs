// Stand-in for OpenNETCF.Windows.Forms (ButtonEx, PictureBoxEx), built on the WinForms controls.
using System.Drawing;

namespace OpenNETCF.Windows.Forms
{
	public class ButtonEx : System.Windows.Forms.Button
	{
		public ButtonEx()
		{
			FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		}

		public Color BorderColor
		{
			get { return FlatAppearance.BorderColor; }
			set { FlatAppearance.BorderColor = value; }
		}

		public new OpenNETCF.Drawing.ContentAlignment TextAlign
		{
			get { return (OpenNETCF.Drawing.ContentAlignment)base.TextAlign; }
			set { base.TextAlign = (System.Drawing.ContentAlignment)value; }
		}

		/// <summary>Drawn as the library draws it: the text is not dropped when the button is lower than a line.</summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			int a = (int)base.TextAlign;
			StringFormat sf = new StringFormat();
			sf.Alignment = (a & 0x444) != 0 ? StringAlignment.Far : (a & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Near;
			sf.LineAlignment = a >= 0x100 ? StringAlignment.Far : a >= 0x10 ? StringAlignment.Center : StringAlignment.Near;
			e.Graphics.Clear(BackColor);
			using (Pen p = new Pen(BorderColor)) e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
			using (Brush b = new SolidBrush(ForeColor)) e.Graphics.DrawString(Text, Font, b, ClientRectangle, sf);
		}
	}

	public class PictureBoxEx : System.Windows.Forms.PictureBox
	{
		private Color transparentColor;

		/// <summary>Pixels of this colour in the image already set are made transparent.</summary>
		public Color TransparentColor
		{
			get { return transparentColor; }
			set
			{
				transparentColor = value;
				if (Image is Bitmap) ((Bitmap)Image).MakeTransparent(value);
			}
		}
	}
}
