/*
 * A Windows Forms control that shows one boolean state, either as a filled circle or as a colored
 * rectangle with text, or shows an error message in its place. All drawing goes through the
 * GraphicsVALMETRA Table, which is created on the first Paint. Paint also recomputes DrawRect and
 * the font from the client size, then draws the border and the current state. SetValue stores the
 * new state but draws it only once Table exists, so the ErrorStr and Value setters rely on a Paint
 * having run first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DrawingVALMETRA;

namespace Registrator_RMT59_V2.Visual_components
{
	public class DiskretField : BasePMTcomponent
	{
		private GraphicsVALMETRA Table;
		private OpenNETCF.Drawing.FontEx ChanValFont;
		private Color tmpColor = Color.Black;

		public Color BorderColor = Color.Brown;
		private Rectangle DrawRect;
		public int BorderWidth = 1;
		public FontStyle Font_Style = FontStyle.Bold;
		public Color FontColor = Color.Black;
		public bool TextMode = false;
		public string Str0 = "выкл.", Str1 = "вкл.";
		public Color Col0 = Color.LimeGreen;
		public Color Col1 = Color.Red;

		private bool pValue=false;
		private string pErrorStr = "";

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

	public string ErrorStr
	{
        get { return pErrorStr; }
		// Clears the drawing area with the background color and then writes the message over it.
		set { pErrorStr=value; Table.FillRectangle(BackColor,this.DrawRect);
				Table.DrawString(pErrorStr,ChanValFont,FontColor,this.DrawRect);
		}
	}

	public bool Value
	{
		get{return pValue;}

		set
		{
			pValue = value;
			// Col1 marks true and Col0 marks false, in both text and circle mode.
			Color tmpColor = pValue ? Col1: Col0;
			if (TextMode) 
			{
				string TempStr = pValue ? Str1 : Str0;
				Table.FillRectangle(tmpColor,this.DrawRect);
				Table.DrawString(TempStr,ChanValFont,FontColor,this.DrawRect);
			}
			// ------------------------ вывод кружка с значком -------------------------------
			else 
			{
				Table.FillEllipse(tmpColor,this.DrawRect);
			}
		}
	}

	public void SetValue(bool value, string Err) 
	{
		// Redraws only when the value or the error text has changed; an empty Err means there is
		// no error.
		if (this.pErrorStr != Err || this.pValue != value) 
		{
			this.pValue = value;
			this.pErrorStr = Err; 
			// Before the first Paint there is nothing to draw on, so Paint draws the stored state
			// later.
			if (Table == null) return;
		
			if (Err != "") 
			{
				ErrorStr = Err;
			}
			else 
			{
				Value = value;
			}
			
		}
	}

	public DiskretField()
		{
			this.Type = ComponentType.DiskrField;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		private void DiskretField_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Example: a 100x20 client with BorderWidth 1 gives a rectangle at (5,1) of size
			// 92x18.
			this.DrawRect = new Rectangle(5,this.BorderWidth,this.ClientRectangle.Width-6-(this.BorderWidth<<1),this.ClientRectangle.Height-(this.BorderWidth<<1));
            if (ChanValFont != null) ChanValFont.Dispose();
            // The font height is 55% of the client height.
            ChanValFont = new OpenNETCF.Drawing.FontEx("GenericSansSerif", 
                (float)(this.ClientRectangle.Height*.55), Font_Style);
			if(Table==null) Table = DrawingVALMETRA.GraphicsVALMETRA.FromControl(this);
			if (Selected)
			{
				// While selected, each paint swaps the border between BorderColor and BackColor,
				// so repeated repaints make it flash.
				tmpColor = (tmpColor==this.BorderColor) ? this.BackColor : this.BorderColor;
			}
			else
			{
				tmpColor = this.BorderColor;
			}
			PenVALMETRA BorderPen = new PenVALMETRA(tmpColor,1);

			// Draws BorderWidth nested one-pixel rectangles, each inset by one more pixel.
			for(int i=0;i<this.BorderWidth;i++)
				Table.DrawRectangle(BorderPen,i,i,this.ClientRectangle.Width-(i<<1),this.ClientRectangle.Height-(i<<1));
			BorderPen.Dispose();
			BorderPen = null;

			// Error text takes priority over the value.
			if (this.pErrorStr != "") 
			{
				ErrorStr = pErrorStr;
			}
			else 
			{
				Value = pValue;
			}

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Name = "DiskretField";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.DiskretField_Paint);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
