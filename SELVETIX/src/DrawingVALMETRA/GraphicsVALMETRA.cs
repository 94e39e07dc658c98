using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenNETCF.Drawing;

namespace DrawingVALMETRA
{
    /// <summary>
    /// Pen styles, valued as the GDI pen styles.
    /// </summary>
    public enum Dash
    {
        Solid = 0
    }

    /// <summary>
    /// Pen handles of PenVALMETRA: a handle holds a System.Drawing.Pen until DeleteObject.
    /// </summary>
    public class GDIPlus
    {
        /// <summary>
        /// Only the solid style exists, so the style is not read.
        /// </summary>
        public static IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor)
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(new Pen(ColorTranslator.FromWin32(crColor), nWidth)));
        }

        public static bool DeleteObject(IntPtr hObject)
        {
            GCHandle h = GCHandle.FromIntPtr(hObject);
            ((Pen)h.Target).Dispose();
            h.Free();
            return true;
        }
    }

    /// <summary>
    /// Drawing surface of a control. Each call draws into a bitmap kept for the control and copies
    /// the changed part onto the control, so timer threads may draw; Paint shows the bitmap again.
    /// Text is laid out on the control's thread only (libgdiplus breaks when two threads lay out
    /// text at once); calls made while text waits for that thread queue behind it, in order.
    /// Rectangles are drawn as GDI does: the outline of (x, y, w, h) ends at x + w - 1, y + h - 1.
    /// </summary>
    public class GraphicsVALMETRA : IDisposable
    {
        private Control BaseControl;
        private Bitmap Buffer;
        private Graphics Holst;
        private StringFormat Format = new StringFormat(StringFormatFlags.NoWrap);
        private Queue Pending = new Queue();

        private GraphicsVALMETRA(Control BaseControl)
        {
            this.BaseControl = BaseControl;
            // Big enough for the screen, because the charts change their size after this call.
            Rectangle scr = Screen.PrimaryScreen.Bounds;
            Buffer = new Bitmap(Math.Max(scr.Width, BaseControl.Width), Math.Max(scr.Height, BaseControl.Height));
            Holst = Graphics.FromImage(Buffer);
            // as a window's surface, the bitmap starts in the control's background colour
            Holst.Clear(BaseControl.BackColor);
            BaseControl.Paint += new PaintEventHandler(OnPaint);
        }

        public static GraphicsVALMETRA FromControl(Control BaseControl)
        {
            return new GraphicsVALMETRA(BaseControl);
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            lock (this)
            {
                if (Buffer != null)
                {
                    e.Graphics.DrawImage(Buffer, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
                }
            }
        }

        /// <summary>
        /// Draws with op into the bitmap and copies rc, widened by Border, onto the control.
        /// </summary>
        private void Draw(DrawHandler op, Rectangle rc, int Border, bool Text)
        {
            MethodInvoker run = delegate
            {
                op(Holst);
                rc.Inflate(Border, Border);
                rc.Intersect(new Rectangle(Point.Empty, Buffer.Size));
                if (BaseControl.IsHandleCreated && !rc.IsEmpty)
                {
                    using (Graphics g = BaseControl.CreateGraphics())
                    {
                        g.DrawImage(Buffer, rc, rc, GraphicsUnit.Pixel);
                    }
                }
            };
            lock (this)
            {
                if (((Pending.Count == 0) && !(Text && BaseControl.InvokeRequired)) || !BaseControl.IsHandleCreated)
                {
                    run();
                    return;
                }
                Pending.Enqueue(run);
                if (Pending.Count == 1)
                {
                    BaseControl.BeginInvoke(new MethodInvoker(RunPending));
                }
            }
        }

        private delegate void DrawHandler(Graphics g);

        private void RunPending()
        {
            lock (this)
            {
                object[] ops = Pending.ToArray();
                Pending.Clear();
                foreach (MethodInvoker run in ops)
                {
                    run();
                }
            }
        }

        /// <summary>
        /// A copy of the pen as it is now, since the drawing may wait for the control's thread.
        /// </summary>
        private static Pen PenOf(PenVALMETRA pen)
        {
            lock (pen)
            {
                return (Pen)((Pen)GCHandle.FromIntPtr(pen.hPen).Target).Clone();
            }
        }

        /// <summary>
        /// Mode 1 (horizontal chart) swaps x and y of both ends.
        /// </summary>
        public void DrawLine(PenVALMETRA pen, int x1, int y1, int x2, int y2, int mode = 0)
        {
            if (mode == 1)
            {
                DrawLine(pen, y1, x1, y2, x2);
                return;
            }
            Pen p = PenOf(pen);
            Draw(delegate(Graphics g) { g.DrawLine(p, x1, y1, x2, y2); p.Dispose(); },
                 Rectangle.FromLTRB(Math.Min(x1, x2), Math.Min(y1, y2), Math.Max(x1, x2) + 1, Math.Max(y1, y2) + 1), pen.Width, false);
        }

        public void DrawRectangle(PenVALMETRA pen, Rectangle rc)
        {
            DrawRectangle(pen, rc.X, rc.Y, rc.Width, rc.Height);
        }

        public void DrawRectangle(PenVALMETRA pen, int x, int y, int Width, int Height)
        {
            Pen p = PenOf(pen);
            Draw(delegate(Graphics g) { g.DrawRectangle(p, x, y, Width - 1, Height - 1); p.Dispose(); },
                 new Rectangle(x, y, Width, Height), pen.Width, false);
        }

        public void FillRectangle(Color color, Rectangle rc)
        {
            Draw(delegate(Graphics g) { using (SolidBrush b = new SolidBrush(color)) g.FillRectangle(b, rc); }, rc, 0, false);
        }

        /// <summary>
        /// One line of text from the top left corner of rc, turned counter-clockwise by font.Angle
        /// degrees about that corner (270 runs downwards).
        /// </summary>
        public void DrawString(string s, FontEx font, Color color, Rectangle rc)
        {
            float Angle = font.Angle;
            int d = (Angle == 0) ? 0 : rc.Width + rc.Height;
            Draw(delegate(Graphics g)
            {
                using (Font f = new Font(font.Name, font.Size, font.Style))
                using (SolidBrush b = new SolidBrush(color))
                {
                    g.TranslateTransform(rc.X, rc.Y);
                    g.RotateTransform(-Angle);
                    g.DrawString(s, f, b, new RectangleF(0, 0, rc.Width, rc.Height), Format);
                    g.ResetTransform();
                }
            }, (d == 0) ? rc : new Rectangle(rc.X - d, rc.Y - d, d * 2, d * 2), 0, true);
        }

        /// <summary>
        /// A triangle with its tip at (x, y) pointing right (1), up (2) or down (3); mode 1 fills
        /// it, mode 2 draws its outline.
        /// </summary>
        public void TRPointer(int x, int y, Color color, int Orientation, int mode)
        {
            Polygon(color, Triangle(x, y, Orientation, 10, 5), mode == 1);
        }

        /// <summary>
        /// The item mark of the menu: a triangle from x to x + 6 about the line y; mode 0 (a row
        /// opening a panel) fills it, mode 1 (a row that executes) draws its outline.
        /// </summary>
        public void TRMenuPointer(int x, int y, Color color, int Orientation, int mode)
        {
            Polygon(color, Triangle(x + 6, y, Orientation, 6, 4), mode == 0);
        }

        /// <summary>
        /// The pen marker of the chart: Width wide and Length long, its point at (x, y) facing the
        /// paper and its body behind y; mode 1 swaps x and y.
        /// </summary>
        public void DrawPen(PenVALMETRA pen, int x, int y, int Width, int Length, byte mode)
        {
            int s = 1 - 2 * mode;
            int h = Width / 2;
            Point[] p = new Point[] { new Point(x, y), new Point(x - h, y - h * s), new Point(x - h, y - Length * s),
                                      new Point(x + h, y - Length * s), new Point(x + h, y - h * s) };
            if (mode == 1)
            {
                for (int i = 0; i < p.Length; i++)
                {
                    p[i] = new Point(p[i].Y, p[i].X);
                }
            }
            Polygon(pen.Color, p, true);
        }

        /// <summary>
        /// Copies the Width x Height area at (xSrc, ySrc) of Source to (x, y): the paper scroll.
        /// </summary>
        public void CopyGraphics(GraphicsVALMETRA Source, int x, int y, int Width, int Height, int xSrc, int ySrc)
        {
            Draw(delegate(Graphics g)
            {
                // as BitBlt, only the part inside the source is copied
                Rectangle src = Rectangle.Intersect(new Rectangle(xSrc, ySrc, Width, Height), new Rectangle(Point.Empty, Source.Buffer.Size));
                if (src.Width <= 0 || src.Height <= 0) return;
                using (Bitmap part = Source.Buffer.Clone(src, Source.Buffer.PixelFormat))
                {
                    // libgdiplus clears all outside the image in SourceCopy mode, so it is clipped to it
                    g.SetClip(new Rectangle(x + src.X - xSrc, y + src.Y - ySrc, src.Width, src.Height));
                    g.CompositingMode = CompositingMode.SourceCopy;
                    g.DrawImage(part, x + src.X - xSrc, y + src.Y - ySrc, src.Width, src.Height);
                    g.CompositingMode = CompositingMode.SourceOver;
                    g.ResetClip();
                }
            }, new Rectangle(x, y, Width, Height), 0, false);
        }

        private static Point[] Triangle(int x, int y, int Orientation, int Length, int Half)
        {
            int dx = (Orientation == 1) ? 1 : 0;
            int dy = (Orientation == 2) ? -1 : ((Orientation == 3) ? 1 : 0);
            return new Point[] { new Point(x, y),
                                 new Point(x - dx * Length - dy * Half, y - dy * Length - dx * Half),
                                 new Point(x - dx * Length + dy * Half, y - dy * Length + dx * Half) };
        }

        /// <summary>
        /// Outline of p in color, filled too when Fill is set, so a fill in the background colour
        /// also wipes an outline drawn before.
        /// </summary>
        private void Polygon(Color color, Point[] p, bool Fill)
        {
            Rectangle rc = new Rectangle(p[0], Size.Empty);
            foreach (Point pt in p)
            {
                rc = Rectangle.Union(rc, new Rectangle(pt, new Size(1, 1)));
            }
            Draw(delegate(Graphics g)
            {
                if (Fill)
                {
                    using (SolidBrush b = new SolidBrush(color)) g.FillPolygon(b, p);
                }
                using (Pen pen = new Pen(color)) g.DrawPolygon(pen, p);
            }, rc, 1, false);
        }

        public void Dispose()
        {
            lock (this)
            {
                if (Buffer != null)
                {
                    BaseControl.Paint -= new PaintEventHandler(OnPaint);
                    Holst.Dispose();
                    Buffer.Dispose();
                    Buffer = null;
                }
            }
        }
    }
}
