using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Registrator_RMT59_V2.Visual_components
{
	public class BasePMTcomponent : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Kind tag for the gadget; DiskretField sets it to DiskrField in its constructor.
		/// </summary>
		public ComponentType Type;

		/// <summary>
		/// Read by derived Paint handlers; in DiskretField, a selected control swaps its border
		/// colour on every repaint.
		/// </summary>
		public bool Selected;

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
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		}
		#endregion

		public BasePMTcomponent()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
		}
	}
}
