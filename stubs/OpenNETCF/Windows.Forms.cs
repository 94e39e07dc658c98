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
