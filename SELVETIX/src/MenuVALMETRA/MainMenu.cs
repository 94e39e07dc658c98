/*
 * Wraps a root SubMenuPanel that draws on a surface created from a host control, and forwards
 * show, key, mouse and redraw requests to that panel. The two shorter constructors feed the full
 * one, supplying the control's client rectangle and a fresh default style where none is given. The
 * drawing surface belongs to this object and is released once, by Dispose or by the finalizer. Key
 * handling reports failures as a returned string instead of throwing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DrawingVALMETRA;


namespace MenuVALMETRA
{
    public class MainMenu
    {
        private GraphicsVALMETRA PlotArea;
        public Control BaseControl;
        public Rectangle MenuRect;
        public MenuStyleClass BaseMenuStyle;
        public SubMenuPanel BaseNode;
        public string LastError = "";
        bool Disposed;

        public MainMenu(string Name, Control BaseControl, Rectangle rc, MenuStyleClass Style)
        {
            this.BaseControl = BaseControl;
            PlotArea = GraphicsVALMETRA.FromControl(BaseControl);
            MenuRect = rc;
            BaseMenuStyle = Style;
            BaseNode = new SubMenuPanel(Name, PlotArea, BaseMenuStyle, this);
            BaseNode.MenuRect = MenuRect;
            // The root panel starts at the menu's top-left corner with zero width and height,
            // while MenuRect carries the full area.
            BaseNode.Rect = new Rectangle(MenuRect.X, MenuRect.Y, 0, 0);
        }

        /// <summary>
        /// The menu covers the whole client area of the control and uses default style values.
        /// </summary>
        public MainMenu(string Name, Control BaseControl)
            : this(Name, BaseControl, BaseControl.ClientRectangle, new MenuStyleClass())
        {
        }

        public MainMenu(string Name, Control BaseControl, Rectangle rc)
            : this(Name, BaseControl, rc, new MenuStyleClass())
        {
        }

        ~MainMenu()
        {
            // The finalizer releases the drawing surface if Dispose was never called.
            Dispose();
        }

        public void Dispose()
        {
            if (!Disposed)
            {
                if (PlotArea != null)
                {
                    PlotArea.Dispose();
                    PlotArea = null;
                }
                Disposed = true;
                // The Disposed flag stops a second release, and SuppressFinalize keeps the
                // finalizer from running after an explicit Dispose.
                GC.SuppressFinalize(this);
            }
        }

        public void Show()
        {
            // Nothing happens if the root panel is already visible. A hidden host control is shown
            // and refreshed first, so the panel draws onto a visible control.
            if (!BaseNode.Visible)
            {
                if (BaseControl != null)
                {
                    if (!BaseControl.Visible)
                    {
                        BaseControl.Show();
                        BaseControl.Refresh();
                    }
                    BaseNode.Show();
                }
            }
        }

        public string OnMenuKeyDown(KeyEventArgs e)
        {
            // LastError is cleared so text left by an earlier call is not returned. An exception's
            // message, or any text set in LastError during the call, is returned, and an empty
            // string means success.
            LastError = "";
            try
            {
                if (BaseNode.Visible)
                {
                    BaseNode.OnMenuKeyDown(e);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            if (LastError != "")
            {
                return LastError;
            }
            return "";
        }

        public void OnMouseDown(object sender, MouseEventArgs e)
        {
            BaseNode.OnMouseDown(sender, e);
        }

        public void ReDraw()
        {
            // The whole menu area is cleared to the control's background colour first, so a hidden
            // panel leaves nothing behind.
            PlotArea.FillRectangle(BaseControl.BackColor, MenuRect);
            if (BaseNode.Visible)
            {
                BaseNode.Redraw();
            };
        }

    }
}
