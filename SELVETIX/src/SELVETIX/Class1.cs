/*
 * Event argument types for error and event messages: each stores the text and a numeric type, and
 * its constructor picks a display color from the type.
 */
using System;
using System.Drawing;

namespace SELVETIX
{
	public class ErrorEventArgs : EventArgs
	{
		public string ErrorParcel;
		public int ErrorType;
        	public Color color;

		public ErrorEventArgs(string ErrorParcel, int ErrorType)
		{
			this.ErrorParcel = ErrorParcel;
			this.ErrorType = ErrorType;
            		// Types 1 to 3 give red, chocolate and blue-violet; any other value, including
            		// the 0 the watchdog passes, gives black.
            		switch(ErrorType)
            		{
                		case 1: color = Color.Red; break;
                		case 2: color = Color.Chocolate; break;
                		case 3: color = Color.BlueViolet; break;
                		default: color = Color.Black; break;
            		}
		}
	}

	public class EVENTEventArgs : EventArgs
	{
		public string EVENTParcel;
		public int EVENTType;
        	public Color color;

		public EVENTEventArgs(string EVENTParcel, int EVENTType)
		{
			this.EVENTParcel = EVENTParcel;
			this.EVENTType = EVENTType;
            		// Types 1 to 8 each map to their own color; any other value gives black.
            		switch(EVENTType)
            		{
                		case 1: color = Color.Orange; break;
                		case 2: color = Color.MediumBlue; break;
                		case 3: color = Color.Red; break;
                		case 4: color = Color.Green; break;
                		case 5: color = Color.Gold; break;
                		case 6: color = Color.Brown; break;
                		case 7: color = Color.DarkViolet; break;
                		case 8: color = Color.MediumSlateBlue; break;
                		default: color = Color.Black; break;
            		}
		}
	}
}
