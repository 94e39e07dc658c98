/*
 * Keeps the visual settings for a menu and the root object that draws it on a control.
 * MenuStyleClass holds colours, fonts, offsets and the add-item caption, and CopyStyleFrom copies
 * them from another style. MainMenu builds a drawing surface from the base control and a root
 * SubMenuPanel that gets that surface, the style and the menu itself. Showing, key presses, mouse
 * clicks and redraws are all passed on to that root panel, and Dispose releases the surface.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DrawingVALMETRA;

namespace MenuVALMETRA
{
	/// <summary>
	/// Every field is public and starts with a default value, so a style can be adjusted field by
	/// field after construction.
	/// </summary>
	public class MenuStyleClass
	{
		public Color		CaptionColor					= Color.Black;
		public OpenNETCF.Drawing.FontEx		CaptionFont						= new OpenNETCF.Drawing.FontEx("GenericSansSerif", 10, FontStyle.Bold);
		public Color		CaptionFontColor				= Color.Gold;

		public int			BorderWidth								= 2;
		public Color		BorderColor								= Color.MediumBlue;
		public Color		BackColor									= Color.Silver;

		public Color		ItemSelColor							= Color.MediumBlue;

		public OpenNETCF.Drawing.FontEx		ItemFont											= new OpenNETCF.Drawing.FontEx("GenericSansSerif", 9, FontStyle.Regular);
		public OpenNETCF.Drawing.FontEx		ItemFontSel										= new OpenNETCF.Drawing.FontEx("GenericSansSerif", 9, FontStyle.Bold);
		public Color		ItemFontSelColor					= Color.Gold;
		public Color		ItemFontColor							= Color.Black;
		public Color		ItemFontSelValColor				= Color.Yellow;
		public Color		ItemFontValColor					= Color.Tomato;

		public Color		ItemSymbColor							= Color.Black;

		public int			ItemsOffset								= 0;
		public int			ItemsBrOffset							= 1;
		public int			ItemsLeftBrOffset					= 10;

		public string		AddItemString							= "Добавить";

		public MenuStyleClass()
		{
		}
	/// <summary>
	/// Assigns every field from SourceMenu in turn, fonts included; a null SourceMenu throws at the
	/// first assignment.
	/// </summary>
	public void CopyStyleFrom(MenuStyleClass SourceMenu)
	{
	this.CaptionColor = SourceMenu.CaptionColor;
	this.CaptionFont = SourceMenu.CaptionFont;
	this.CaptionFontColor = SourceMenu.CaptionFontColor;

	this.BorderWidth = SourceMenu.BorderWidth;
	this.BorderColor = SourceMenu.BorderColor;
	this.BackColor = SourceMenu.BackColor;
	this.ItemSelColor = SourceMenu.ItemSelColor;

	this.ItemFont = SourceMenu.ItemFont;
	this.ItemFontSel = SourceMenu.ItemFontSel;
	this.ItemFontSelColor = SourceMenu.ItemFontSelColor;
	this.ItemFontColor = SourceMenu.ItemFontColor;
	this.ItemFontSelValColor = SourceMenu.ItemFontSelValColor;
	this.ItemFontValColor = SourceMenu.ItemFontValColor;

	this.ItemSymbColor = SourceMenu.ItemSymbColor;

	this.ItemsOffset = SourceMenu.ItemsOffset;
	this.ItemsBrOffset = SourceMenu.ItemsBrOffset;
	this.ItemsLeftBrOffset = SourceMenu.ItemsLeftBrOffset;
	this.AddItemString = SourceMenu.AddItemString;
	}
  }


  /// <summary>
  /// Root of an on-screen menu drawn straight onto BaseControl through a GraphicsVALMETRA surface
  /// owned by this object.
  /// </summary>
  public class MainMenu
  {
		public	Control							BaseControl							= null;
		public	Rectangle						MenuRect;
		public	SubMenuPanel				BaseNode;
		public	MenuStyleClass			BaseMenuStyle;

    /// <summary>
    /// Created from BaseControl in the constructor and owned by this menu; set to null by Dispose,
    /// so ReDraw must not be called after Dispose.
    /// </summary>
    private GraphicsVALMETRA         PlotArea                = null;
    private bool                Disposed                = false;

    public MainMenu(string Name, Control BaseControl, Rectangle rc, MenuStyleClass Style)
    {
     this.BaseControl = BaseControl;
     this.PlotArea = GraphicsVALMETRA.FromControl(BaseControl);
     this.MenuRect = rc;
     this.BaseMenuStyle = Style;
     // The root panel draws through the same surface and style objects as this menu.
     this.BaseNode = new SubMenuPanel(Name, this.PlotArea, this.BaseMenuStyle, this);
     this.BaseNode.MenuRect = this.MenuRect;
     // The root panel starts at the menu's top-left corner with zero size.
     this.BaseNode.Rect = new Rectangle(this.MenuRect.X, this.MenuRect.Y, 0, 0);
    }

    /// <summary>
    /// Without a rectangle or style, the menu covers the control's whole client area and gets a new
    /// default style.
    /// </summary>
    public MainMenu(string Name, Control BaseControl): this(Name, BaseControl, BaseControl.ClientRectangle, new MenuStyleClass()) {}
    public MainMenu(string Name, Control BaseControl, Rectangle rc): this(Name, BaseControl, rc, new MenuStyleClass()) {}
    ~MainMenu()
    {
     // The finalizer releases the drawing surface if Dispose was never called.
     Dispose();
    }
    public void Dispose()
    {
     // The Disposed flag makes later calls do nothing, so the surface is released only once.
     if(!this.Disposed)
     {
      if(this.PlotArea != null)
      {
       this.PlotArea.Dispose();
       this.PlotArea = null;
      }
      this.Disposed = true;
      GC.SuppressFinalize(this);
     }
    }

    public void Show()
    {
     // Does nothing if the root panel is already visible or there is no base control.
     if((this.BaseNode.Visible == false)&&(this.BaseControl != null))
     {
      if(this.BaseControl.Visible == false)
      {
       // A hidden control is shown and refreshed first, so it has painted before the panel draws
       // on it.
       this.BaseControl.Show();
       this.BaseControl.Refresh();
      }
      this.BaseNode.Show();
     }
    }

    public void OnMenuKeyDown(KeyEventArgs e)
    {
     try
     {
      // Keys go to the root panel only while it is visible, and any exception it throws is
      // swallowed.
      if(this.BaseNode.Visible == true) this.BaseNode.OnMenuKeyDown(e);
     }
     catch{}
    }

	public void OnMouseDown(object sender, MouseEventArgs e)
	{
		// Unlike key presses, mouse presses are forwarded whether or not the root panel is
		// visible.
		this.BaseNode.OnMouseDown(sender, e);
	}
	  
    public void ReDraw()
    {
     // Clears the menu area with the control's background colour first, so a hidden root panel
     // leaves an empty rectangle.
     this.PlotArea.FillRectangle(this.BaseControl.BackColor, this.MenuRect);
     if(this.BaseNode.Visible == true) this.BaseNode.Redraw();
    }

  }
}
