/*
 * Carries an error text and a numeric type for error events, and takes a display colour from the
 * type: 1 red, 2 chocolate, 3 blue-violet, anything else black.
 */
using System;
using System.Drawing;

namespace SELVETIX
{
    public class ErrorEventArgs : EventArgs 
	{
        public string ErrorParcel ;
		public int ErrorType;
        public Color color;

        public ErrorEventArgs(string ErrorParcel, int ErrorType) 
		{
            this.ErrorParcel = ErrorParcel;
			this.ErrorType = ErrorType;
			switch (ErrorType)
			{
				case 1:
					color = Color.Red;
					break;
				case 2:
					color = Color.Chocolate;
					break;
				case 3:
					color = Color.BlueViolet;
					break;
				default:
					color = Color.Black;
					break;
			}
		}
	}
}
