/*
 * Serves as the base for named items. It holds a name, a numeric value and state codes, and offers
 * string-to-number helpers. Set_Name filters typed text down to characters found in the on-screen
 * keyboard's alphabets. Each StrTo helper reports its outcome in Err: 0 parsed, 1 empty string, 2
 * conversion failed, 3 null. On any error it returns 0, or 1/1/1 for dates.
 */
using System;

namespace SELVETIX.Variables
{
	public class NamesClass
	{
		#region Public fields
	
		public string  Name;
		[NonSerialized]public bool    Name_new = false;
	
		public double  pValue    = 0;
		public byte    State     = 0;
		public byte    LineState = 0;

		public bool    Deleted = false;

		#endregion
		
		#region Public methods

		#region Алгоритмы ввода параметра
	
		/// <summary>
		/// Trims the text and cuts it to 20 characters. If the result differs from Name, it strips
		/// trailing dots, so "Abc.." becomes "Abc". It then keeps only characters whose lower-case
		/// form appears in English rows 0 to 3 or Russian rows 0 to 4 of the keyboard tables, in
		/// their original case. Errors raise the error event instead of throwing.
		/// </summary>
		public void Set_Name(string val)
		{
			try
			{
				string newName="";
				string Str = val.Trim();
				bool ItRus = false;
				char CharLow = '0';
				char Char;
				int i,j;
				if (Str.Length > 20) Str = Str.Substring(0, 20);
				if (Str != Name)
				{
					if (Str.Length > 0)
					{
						while (Str[Str.Length-1] == '.')
						{
							Str = Str.Remove(Str.Length-1,1);
							Str = Str.Trim();
						}

						foreach (char C in Str)
						{
							Char = C;
							CharLow = Char.ToLower(Char);
							ItRus = false;
							for (i=0; i<5;i++)
							{
								for (j=0; j<14; j++)
								{
									if (i<4)
									{
										if (CharLow == Menu.VirtualKeyboard.VirtualKeyboardFullForm.Alphabet_eng[i,j] ||
											CharLow == Menu.VirtualKeyboard.VirtualKeyboardFullForm.Alphabet_rus[i,j])
										{
											newName = newName + Char;
											ItRus   = true;
											break;
										}
									}
									else
									{
										if (CharLow == Menu.VirtualKeyboard.VirtualKeyboardFullForm.Alphabet_rus[i,j])
										{
											newName = newName + Char;
											ItRus   = true;
											break;
										}
									}
								
								}
								if (ItRus == true) break;
							}
						}
						// If no character survives the filter, Name and Name_new stay unchanged.
						if (newName.Length > 0)
						{
							Name = newName;
						}
						else
						{
							return;
						}
						Name_new = true;
					}
				}
			}
			catch (Exception E)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Неверное имя. Ошибка обработки строки. " + E.Message, 0));
			}
		}

		public string Get_Name()
		{
			return this.Name;
		}

		// Используется в цифровой клавиатуре
		public string Get_ValueRounded()
		{
			// Always four decimals: 3.14159 gives "3.1416" and 0.5 gives "0.5000".
			return pValue.ToString("#0.0000");
		}

		public string Get_Value()
		{
			return pValue.ToString();
		}

		public string Get_SLineState()
		{
			// LineState is used directly as an index into ChanLineState.
			return Constants_Enums.ChanLineState[LineState];
		}

		#endregion

		#region Convertaion algorithm
		//--------------------------------------------------------
		#region byte
		public byte StrToByte(string  val, out byte Err)
		{
			if (val == null)
			{
				Err = 3;
				return 0;
			}

			byte tempbyte = 0;
			if (val.Length > 0)
			{
				try 
				{
					tempbyte = Convert.ToByte(val);	
				}
				catch
				{
					Err = 2; 
					return 0;
				}
			}
			else
			{
				Err = 1;
				return 0;
			}
			
			Err = 0;
			return tempbyte;
		}
		#endregion
		//--------------------------------------------------------
		#region int
		public int StrToInt(string  val, out byte Err)
		{
			if (val == null)
			{
				Err = 3;
				return 0;
			}

			int tempint = 0;
			if (val.Length > 0)
			{
				try 
				{
					// Convert.ToInt32 parses with the current culture and throws on overflow or
					// bad format, and both cases are reported as Err 2.
					tempint = Convert.ToInt32(val);	
				}
				catch
				{
					Err = 2; 
					return 0;
				}
			}
			else
			{
				Err = 1;
				return 0;
			}
			
			Err = 0;
			return tempint;
		}
		#endregion
		//--------------------------------------------------------
		#region double
		public double StrToFloat(string  val, out byte Err)
		{
			double tempdouble = 0;
			if (val == null)
			{
				Err = 3;
				return 0;
			}
			if (val.Length > 0)
			{
				try 
				{
					tempdouble = Convert.ToDouble(val);	
				}
				catch
				{
					Err = 2; 
					return 0;
				}
			}
			else
			{
				Err = 1;
				return 0;
			}
			
			Err = 0;
			return tempdouble;
		}
		#endregion
		#region DateTime
		public DateTime StrToDateTime(string  val, out byte Err)
		{
			// Year 1, January 1 is the value returned on every error path.
			DateTime tempdatetime = new DateTime(1, 1, 1);
			if (val == null)
			{
				Err = 3;
				return tempdatetime;
			}
			if (val.Length > 0)
			{
				try 
				{
					tempdatetime = Convert.ToDateTime(val);	
				}
				catch
				{
					Err = 2; 
					return tempdatetime;
				}
			}
			else
			{
				Err = 1;
				return tempdatetime;
			}
			
			Err = 0;
			return tempdatetime;
		}
		#endregion
		//--------------------------------------------------------
		#endregion
		#endregion
	}
}
