using System;
using System.Drawing;
using System.Threading;
using OpenNETCF.Drawing;
using System.Drawing.Drawing2D;

namespace DrawingVALMETRA
{
    #region Pen
    /// <summary>
    /// Defines an object used to draw lines and curves.
    /// </summary>
    public class PenVALMETRA : IDisposable
    {
        #region Member variables
        private Color color;
        private Dash penStyle;
        private int width;
        // Handle to the unmanaged Pen created by CreatePen API
        private IntPtr phPen = IntPtr.Zero;
        #endregion

        #region Constructors and disposer
        /// <summary>
        /// Initializes a new instance of the Pen class with the specified Color.
        /// </summary>
        /// <param name="color">I Color structure that indicates the color of new Pen</param>
        public PenVALMETRA(Color color)
            : this(color, Dash.Solid)
        {
        }
        /// <overloads>
        /// Initializes a new instance of the Pen class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the Pen class with the 
        /// specified Color and Width.
        /// </summary>
        /// <param name="color">A Color structure that indicates the color of the new Pen</param>
        /// <param name="width">A value indicating the width of the new Pen in pixels</param>
        public PenVALMETRA(Color color, int width)
        {
            this.color = color;
            this.penStyle = Dash.Solid;
            this.width = width;
            this.phPen = GDIPlus.CreatePen((int)penStyle, (int)width,
                        ColorTranslator.ToWin32(color));
        }
        /// <summary>
        /// Initializes a new instance of the Pen class with the specified 
        /// Color and Style.
        /// </summary>
        /// <param name="color">A Color structure that indicates the color of the new Pen</param>
        /// <param name="style">A Style enumeration that indicates the style of the new Pen</param>
        public PenVALMETRA(Color color, Dash style)
        {
            this.color = color;
            this.penStyle = style;
            // This constructor always draws one pixel wide. The width constructor always draws
            // solid.
            this.width = 1; // Default, matches GDI+
            this.phPen = GDIPlus.CreatePen((int)style, (int)width,
                        ColorTranslator.ToWin32(color));
        }

        /// <summary>
        /// Recreates the unmanaged pen object
        /// </summary>
        private void ReFresh()
        {
            // Only a live pen is rebuilt. After Dispose the handle is zero, so the setters still
            // store the new value but never create a new native pen.
            lock (this)
            {
                if (this.hPen != IntPtr.Zero)
                {
                    // The old pen is deleted before the new one is created, so this object never
                    // owns more than one native handle.
                    GDIPlus.DeleteObject(this.phPen);
                    this.phPen = GDIPlus.CreatePen
                        ((int)this.penStyle, (int)this.width,
                        ColorTranslator.ToWin32(this.color));
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The handle belongs to this object and reads zero after Dispose. Callers must not delete
        /// it, and must fetch it again after any setter because the value changes.
        /// </summary>
        public IntPtr hPen
        {
            get
            {
                IntPtr ret;
                lock (this)
                    ret = phPen;
                return ret;
            }
        }
        public Color Color
        {
            get
            {
                return this.color;
            }
            set
            {
                this.color = value;
                // Each setter deletes and recreates the native pen. A handle fetched earlier
                // through hPen is invalid once a setter runs.
                this.ReFresh();
            }
        }
        public Dash Dash
        {
            get
            {
                return this.penStyle;
            }
            set
            {
                this.penStyle = value;
                this.ReFresh();
            }
        }
        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
                this.ReFresh();
            }
        }
		#endregion

        #region DESTRUCTOR + DISPOSE
        ~PenVALMETRA()
        {
            Dispose();
        }

        /// <summary>
        /// Releases the resources used by this Pen.
        /// </summary>
        public void Dispose()
        {
            Monitor.Enter(this);
            try
            {
                if (this.phPen != IntPtr.Zero)
                {
					GDIPlus.DeleteObject(this.phPen);
                }
                // Zeroing the handle makes a second Dispose call, or the finalizer, skip the
                // delete.
                this.phPen = IntPtr.Zero;
				
				// An explicitly disposed pen is not finalized again.
				GC.SuppressFinalize(this);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
    }
    #endregion
}
