/*
 * Writes an uncompressed Windows BMP file at 16 or 24 bits per pixel. Both SaveToFile overloads
 * build a BITMAPINFOHEADER from the size and depth, then derive a BITMAPFILEHEADER from it. They
 * allocate a byte array of exactly bfSize and serialise both headers into it through a
 * BinaryWriter over a MemoryStream. The pixel rows then fill the rest of that same array, and the
 * whole array reaches disk in one File.Create write. One overload fills the pixels through
 * CopyImageSource from a control's window handle and can show a wait box; the other converts an
 * Image pixel by pixel.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Drawing.Imaging;
using SELVETIX;

namespace ImageEditor
{
	#region Bitmap file utilities

	public partial class BitmapFile
	{

		#region BITMAPFILEHEADER (10-msdn)

		/// <summary>
		/// This is the 14-byte file header; its constructor derives the total file size from the
		/// info header, so the info header must be built first.
		/// </summary>
		protected class BITMAPFILEHEADER
		{
			protected const UInt16 fBitmapFileDesignator = 19778;// 0x'BM'
			/// <summary>
			/// 54 is the 14-byte file header plus the 40-byte info header, so pixel data starts
			/// right after them; this holds only while the info header is stored without the three
			/// colour masks.
			/// </summary>
			protected const UInt32 fBitmapFileOffsetToData = 0x36;

			/// <summary>
			/// Store does not write this field; it only feeds bfSize.
			/// </summary>
			public UInt32 sizeOfImageData;
			public UInt16 bfType;
			public UInt32 bfSize;
			public Int16  bfReserved1;
			public Int16  bfReserved2;
			public UInt32 bfOffBits;

			public BITMAPFILEHEADER(BITMAPINFOHEADER infoHdr)
			{
				bfType = fBitmapFileDesignator;
				bfOffBits = fBitmapFileOffsetToData;
				bfReserved1 = bfReserved2 = 0;
				// Whole bytes per pixel: 16 bpp gives 2 and 24 bpp gives 3.
				UInt32 bytesPerPixel = (UInt32)(infoHdr.biBitCount >> 3);
				// Padding bytes that round the row byte count up to a multiple of 4.
				// Width 101 at 24 bpp: 303 bytes + 1 padding byte, row = 304
				// bytes.
				UInt32 pitch = (4u - ((UInt32)infoHdr.biWidth * bytesPerPixel) % 4u) % 4u;
				// At width 101 and 16 bpp a row is 202 bytes plus 2 padding bytes, 204 in all. The
				// outer % 4 keeps the padding at 0 for an already aligned row such as 100 × 3 =
				// 300.
				UInt32 sizeOfLine = bytesPerPixel * (UInt32)infoHdr.biWidth + pitch;
				sizeOfImageData = (UInt32)infoHdr.biHeight * sizeOfLine;
				// Example: 101 × 100 at 24 bpp gives 304 × 100 = 30400 data bytes and a bfSize of
				// 30454.
				bfSize = bfOffBits + sizeOfImageData;
			}

			/// <summary>
			/// Writes the fields in BMP order, 14 bytes in all, little-endian as BinaryWriter
			/// writes them.
			/// </summary>
			public void Store(BinaryWriter bw)
			{
				bw.Write(bfType);
				bw.Write(bfSize);
				bw.Write(bfReserved1);
				bw.Write(bfReserved2);
				bw.Write(bfOffBits);
			}

		}

		#endregion

		#region BITMAPINFOHEADER (10-msdn)

		/// <summary>
		/// This is the 40-byte info header; a positive biHeight means rows are stored bottom row
		/// first, and the Image overload of SaveToFile follows that order.
		/// </summary>
		protected class BITMAPINFOHEADER
		{
			private const UInt32 kBitmapInfoHeaderSize = 40;

			public UInt32 biSize;
			public Int32  biWidth;
			public Int32  biHeight;
			public Int16  biPlanes;
			public Int16  biBitCount;
			public UInt32 biCompression;
			public UInt32 biSizeImage;
			public Int32  biXPelsPerMeter;
			public Int32  biYPelsPerMeter;
			public UInt32 biClrUsed;
			public UInt32 biClrImportant;

			public BITMAPINFOHEADER(Int16 bpp, Int32 w, Int32 h)
			{
				biSize = kBitmapInfoHeaderSize;
				biWidth = w;
				biHeight = h;
				biPlanes = 1;
				biBitCount = bpp;
				biCompression = 0; // no compression
				biSizeImage = 0;
				biXPelsPerMeter = biYPelsPerMeter = 0;
				biClrUsed = 0;
				biClrImportant = 0;
			}

			/// <summary>
			/// With bFromDIB true and 16 bpp, this writes bit-field compression 3 and appends three
			/// 32-bit colour masks, 12 bytes beyond the 40. Both SaveToFile overloads pass false,
			/// so they write compression 0, which BMP readers treat as 5-5-5 at 16 bpp.
			/// </summary>
			public void Store(BinaryWriter bw, bool bFromDIB)
			{
				bw.Write(biSize);
				bw.Write(biWidth);
				bw.Write(biHeight);
				bw.Write(biPlanes);
				bw.Write(biBitCount);
				if ((bFromDIB) && (biBitCount == 16))
					bw.Write(3); // hard-coded for 16bpp (RGB555)
				else
					bw.Write(biCompression);
				bw.Write(biSizeImage);
				bw.Write(biXPelsPerMeter);
				bw.Write(biYPelsPerMeter);
				bw.Write(biClrUsed);
				bw.Write(biClrImportant);
				if ((bFromDIB) && (biBitCount == 16))
				{
					bw.Write((UInt32)0x7C00); // 5-bit Red
					bw.Write((UInt32)0x3E0);  // 5-bit Green
					bw.Write((UInt32)0x1F);   // 5-bit Blue
				}
			}
		}

		#endregion 

		//--------------------------------------------
		// Main foo
		//--------------------------------------------

		public static bool SaveToFile(Control cont, string fileName, Int16 bpp, int width, int height, bool WithDialogs)
		{
			BinaryWriter bw = null;
			MemoryStream ms = null;
			FileStream fs = null;

			try
			{
				BITMAPINFOHEADER bih = new BITMAPINFOHEADER(bpp, width, height);
				// The file header reads the info header's width, height and depth, hence this
				// order.
				BITMAPFILEHEADER bfh = new BITMAPFILEHEADER(bih);

				// allocate memory for resulting file...
				Byte[] outData = new Byte[bfh.bfSize];

				// ... and put Writer onto this memory block
				// NB: MemoryStream is needed to use due to BinaryWriter usage.
				ms = new MemoryStream(outData);
				bw = new BinaryWriter(ms);
				bfh.Store(bw);
				bih.Store(bw, false);

				// Setting Capture briefly makes the control the capture window, so GetCapture
				// returns its handle; the previous Capture state is restored straight after.
				bool capturing = cont.Capture;
				cont.Capture = true;
				IntPtr hDC = Windows.GetCapture();
				cont.Capture = capturing;
				// CopyImageSource gets the buffer with both headers already written. A false
				// result returns early, and the finally block still closes the streams.
				if (!CopyImageSource(hDC, outData, bfh, bih))
				{
                        return false;
				}

                    if (WithDialogs)
                    {
                        SELVETIX.MainForm.MForm.InfoBox.Show(SELVETIX.Variables.Constants_Enums.WaitBitmapSaveCaption,
                                                        SELVETIX.Variables.Constants_Enums.WaitBitmapSaveText);
                        SELVETIX.MainForm.MForm.InfoBox.Refresh();
                    }

				// File.Create replaces an existing file; the whole buffer of bfSize bytes is
				// written.
				fs = File.Create(fileName);
				fs.Write(outData, 0, (int)bfh.bfSize);

                    if (WithDialogs)
                    {
                        SELVETIX.MainForm.MForm.InfoBox.Hide();
                        SELVETIX.MainForm.MForm.InfoBox.Refresh();
                    }
			}
			finally
			{
				// This runs on the early false return and on exceptions, which still reach the
				// caller.
				if (fs != null) fs.Close();
				if (bw != null) bw.Close();
				if (ms != null) ms.Close();
			}
			return true;
		}

		public static bool SaveToFile(Image image, string fileName, Int16 bpp)
		{
			BinaryWriter bw = null;
			MemoryStream ms = null;
			FileStream fs = null;

			try
			{
				BITMAPINFOHEADER bih = new BITMAPINFOHEADER(bpp, image.Width, image.Height);
				BITMAPFILEHEADER bfh = new BITMAPFILEHEADER(bih);

				// allocate memory for resulting file...
				Byte[] outData = new Byte[bfh.bfSize];

				// ... and put Writer onto this memory block
				// NB: MemoryStream is needed to use due to BinaryWriter usage.
				ms = new MemoryStream(outData);
				bw = new BinaryWriter(ms);
				bfh.Store(bw);
				bih.Store(bw, false);
                                
                               // An Image that is not a Bitmap makes this cast throw
                               // InvalidCastException.
                               Bitmap bmp = (Bitmap)image;
                               // Rows run from the bottom row up, to match the positive biHeight.
                               for (int iy = image.Height - 1; iy >= 0; iy--)
                               {
                                    for (int ix = 0; ix < image.Width; ix++)
                                   {
                                   	int curPix = bmp.GetPixel(ix, iy).ToArgb();
                                   	uint red = (byte)((curPix & 0x00FF0000) >> 16);
                                   	uint green = (byte)((curPix & 0x0000FF00) >> 8);
                                   	uint blue = (byte)((curPix & 0x000000FF));
                                   	// At 16 bpp only the top 5 bits of each channel are kept: red
                                   	// 255, green 128, blue 0 become 31, 16, 0 and the word 0x7E00.
                                   	if (bpp == (Int16)(16))
                                   	{
                                   		// deeper conversion:
                                   		red >>= 3;
                                   		green >>= 3;
                                   		blue >>= 3;
                                   		ushort result = (ushort)((red << 10) | (green << 5) | (blue));
                                   		bw.Write((ushort)result);
                                   	}
                                   	else
                                   	{
                                   		// At 24 bpp each pixel is stored as blue, green, red.
                                   		bw.Write((byte)blue);
                                   		bw.Write((byte)green);
                                   		bw.Write((byte)red);
                                   	}
                                   }
                                   // This uses the same padding formula as the file header, so
                                   // every row ends on a 4-byte boundary and the rows fill the
                                   // buffer laid out by bfSize.
                                   for (int ip = 0; ip < (4 - (image.Width * (bpp >> 3)) % 4) % 4; ip++)
                                   	bw.Write((byte)0);
                               }

				fs = File.Create(fileName);
				fs.Write(outData, 0, (int)bfh.bfSize);
			}
			finally
			{
				if (fs != null) fs.Close();
				if (bw != null) bw.Close();
				if (ms != null) ms.Close();
			}
			return true;
		}
    }
    #endregion
}
