using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImageEditor
{
	public partial class BitmapFile
	{
		protected class Windows
		{
			/// <summary>
			/// The window holding the mouse capture: the open form whose Capture is set.
			/// </summary>
			public static IntPtr GetCapture()
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f.Capture)
						return f.Handle;
				}
				return IntPtr.Zero;
			}
		}

		/// <summary>
		/// Copies the screen under the window hWnd (biWidth x biHeight from its top left corner)
		/// into outData after the headers, bottom row first, 16 bpp in 5-5-5 packing. Returns false
		/// when hWnd is no window of this program.
		/// </summary>
		private static bool CopyImageSource(IntPtr hWnd, Byte[] outData, BITMAPFILEHEADER bfh, BITMAPINFOHEADER bih)
		{
			Control cont = Control.FromHandle(hWnd);
			if (cont == null)
				return false;
			int sizeOfLine = (int)(bfh.sizeOfImageData / (UInt32)bih.biHeight);
			using (Bitmap bmp = new Bitmap(bih.biWidth, bih.biHeight))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.CopyFromScreen(cont.PointToScreen(Point.Empty), Point.Empty, bmp.Size);
				}
				for (int iy = 0; iy < bih.biHeight; iy++)
				{
					int pos = (int)bfh.bfOffBits + (bih.biHeight - 1 - iy) * sizeOfLine;
					for (int ix = 0; ix < bih.biWidth; ix++)
					{
						Color c = bmp.GetPixel(ix, iy);
						ushort pix = (ushort)(((c.R >> 3) << 10) | ((c.G >> 3) << 5) | (c.B >> 3));
						outData[pos++] = (byte)pix;
						outData[pos++] = (byte)(pix >> 8);
					}
				}
			}
			return true;
		}
	}
}
