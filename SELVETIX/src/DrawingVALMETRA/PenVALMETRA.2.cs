using System;
using DrawingVALMETRA;
using OpenNETCF.Drawing;

namespace DrawingVALMETRA {
    /// <summary>
    /// Encapsulates a Win32 Gdi HPEN
    /// </summary>
    public class PenVALMETRA : IDisposable {
        private System.Drawing.Color color;
        private Dash penStyle;
        private int width;

        #region Constructor/Destructor
        /// <summary>
        /// Creates a new default Pen settings
        /// </summary>
        /// <param name="color">Pen color</param>
        public PenVALMETRA(System.Drawing.Color color) : this(color, Dash.Solid) {
        }

        /// <summary>
        /// Creates a new GDIPen instance with the specified color and size
        /// </summary>
        /// <param name="color">Pen color</param>
        /// <param name="width">Pen width</param>
        private IntPtr phPen = IntPtr.Zero;
        public PenVALMETRA(System.Drawing.Color color, int width) {
            this.color = color;
            this.penStyle = Dash.Solid;
            this.width = width;

            // The colour is turned into a Win32 COLORREF for the native pen.
            phPen = GDIPlus.CreatePen((int)penStyle, width, ColorTranslator.ToWin32(color));
        }

        /// <summary>
        /// Creates a new GDIPen instance with the specified color and size
        /// </summary>
        /// <param name="color">Pen color</param>
        /// <param name="style">Pen style</param>
        public PenVALMETRA(System.Drawing.Color color, Dash style) {
            this.color = color;
            this.penStyle = style;
            this.width = 1;
            // Width is assigned just above, so this pen is always 1 px wide.
            phPen = GDIPlus.CreatePen((int)style, width, ColorTranslator.ToWin32(color));
        }

        // Если логический карандаш выделен,
        // пересоздаёт его с текущими параметрами
        private void ReFresh() {
            // Recreates only while a handle exists, so after Dispose the setters just store
            // values. The handle value changes, so callers must read hPen again after changing
            // Color, Dash or Width. Re-entering the lock through hPen is allowed on the same
            // thread.
            lock (this) {
                if (this.hPen != IntPtr.Zero) {
                    GDIPlus.DeleteObject(this.phPen);
                    phPen = GDIPlus.CreatePen((int)this.penStyle, this.width, ColorTranslator.ToWin32(this.color));
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the underlying Win32 Gdi HPEN handle for this object
        /// </summary>
        public IntPtr hPen {
            get {
                lock (this) {
                    return phPen;
                }
            }
        }

        /// <summary>
        /// Gets/sets the pen color
        /// </summary>
        public System.Drawing.Color Color {
            get {
                return color;
            }
            set {
                color = value;
                this.ReFresh();
            }
        }

        /// <summary>
        /// Gets/sets the dash style for the pen
        /// </summary>
        public Dash Dash {
            get {
                return penStyle;
            }
            set {
                penStyle = value;
                this.ReFresh();
            }
        }

        /// <summary>
        /// Gets/sets the pen width
        /// </summary>
        public int Width {
            get {
                return width;
            }
            set {
                width = value;
                this.ReFresh();
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Destructor
        /// </summary>
        ~PenVALMETRA() {
            // The finalizer and Dispose share one path, so the handle is deleted once either way.
            Dispose();
        }

        /// <summary>
        /// Disposes of the pen, and destroys it if the framework created it
        /// </summary>
        public void Dispose() {
            lock (this) {
                if (this.phPen != IntPtr.Zero) {
                    GDIPlus.DeleteObject(this.phPen);
                }
                // Zeroing the handle makes later Dispose calls do nothing.
                this.phPen = IntPtr.Zero;
                System.GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
