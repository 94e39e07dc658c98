/*
 * Carries a log message and its numeric event type, and the constructor picks a display colour
 * from the type: 1 to 8 each map to a fixed colour, and any other value falls to black.
 */
using System.Drawing;

namespace SELVETIX
{
	public class EVENTEventArgs : System.EventArgs
	{
		public EVENTEventArgs(string EVENTParcel, int EVENTType)
		{
			this.EVENTParcel = EVENTParcel;
			this.EVENTType   = EVENTType;
			switch (EVENTType)
			{
				case 1:
					this.color = Color.Orange;
					break;

				case 2:
					this.color = Color.MediumBlue;
					break;

				case 3:
					this.color = Color.Red;
					break;
					
				case 4:
					this.color = Color.Green;
					break;
					
				case 5:
					this.color = Color.Gold ;
					break;
					
				case 6:
					this.color = Color.Brown ;
					break;
					
				case 7:
					this.color = Color.DarkViolet ;
					break;
					
				case 8:
					this.color = Color.MediumSlateBlue;
					break;
					
				// Type 0, which the account log messages pass, lands here and gets black.
				default:
					this.color = Color.Black ;
					break;
			}
		}

		public string EVENTParcel;
		public int    EVENTType;
		public Color  color;
	}
}
