using System;

namespace SELVETIX.Variables
{
	/// <summary>
	/// Карта регистров MODBUS прибора (та же, по которой прибор сам опрашивает модули РМТ). Чтение - функции 03 и 04, запись - 06 и 10:
	/// 1024 - тип прибора (только чтение);
	/// 1033 - скорость внешнего СОМ-порта, индекс ComSpeed + 1;
	/// 1296 + 4*n - перо n: значение float ABCD (2 регистра), состояние, резерв (только чтение).
	/// </summary>
	public partial class DeviceVariables
	{
		//--------------------------------------------------------------------
		// ответ на запрос MODBUS TCP (заголовок 6 байт, адрес, функция, данные)
		public byte[] ModbusTcpAnswer(byte[] Data)
		{
			if (Data.Length < 12) return SetMODBUSerror(Data, 3);
			int Reg = (Data[8] << 8) | Data[9], Cnt = (Data[10] << 8) | Data[11], i;
			ushort v = 0;
			byte[] Ans;
			lock (Pen.SyncRoot)
			{
				switch (Data[7])
				{
					case 0x03:
					case 0x04:
						if (Cnt < 1 || Cnt > 125) return SetMODBUSerror(Data, 3);
						Ans = new byte[9 + 2 * Cnt];
						for (i = 0; i < Cnt; i++)
						{
							if (!GetModbusReg(Reg + i, ref v)) return SetMODBUSerror(Data, 2);
							Ans[9 + 2 * i] = (byte)(v >> 8);
							Ans[10 + 2 * i] = (byte)v;
						}
						Ans[8] = (byte)(2 * Cnt);
						break;
					case 0x06:
					case 0x10:
						// писать можно только регистр 1033
						if (Reg != 1033 || (Data[7] == 0x10 && Cnt != 1)) return SetMODBUSerror(Data, 2);
						i = Data[7] == 0x06 ? 10 : 13;
						v = (ushort)((Data[i] << 8) | Data[i + 1]);
						if (v < 1 || v > Constants_Enums.ComSpeed.Length) return SetMODBUSerror(Data, 3);
						Set_OutCOM_BaudRate((byte)(v - 1));
						Ans = new byte[12];
						Array.Copy(Data, 8, Ans, 8, 4);
						break;
					default:
						return SetMODBUSerror(Data, 1);
				}
			}
			Array.Copy(Data, Ans, 4);
			Ans[4] = (byte)((Ans.Length - 6) >> 8);
			Ans[5] = (byte)(Ans.Length - 6);
			Ans[6] = Data[6];
			Ans[7] = Data[7];
			return Ans;
		}

		// значение регистра MODBUS; false - такого регистра нет
		private bool GetModbusReg(int Reg, ref ushort Val)
		{
			if (Reg == 1024) { Val = Type; return true; }
			if (Reg == 1033) { Val = (ushort)(OutCOM_BaudRate + 1); return true; }
			if (Reg < 1296 || Reg >= 1296 + 4 * Pen.Count) return false;
			PenClass pn = (PenClass)Pen[(Reg - 1296) / 4];
			switch ((Reg - 1296) % 4)
			{
				case 2: Val = pn.cError; return true;
				case 3: Val = 0; return true;
			}
			byte[] f = FloatToMass((float)pn.tValue);
			Val = (ushort)((f[2 * (Reg % 2)] << 8) | f[2 * (Reg % 2) + 1]);
			return true;
		}
	}
}
