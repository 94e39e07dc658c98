using System;

namespace SELVETIX.Variables
{
	/// <summary>
	/// Карта регистров MODBUS прибора. Чтение - функции 03 и 04, запись - 06 и 10:
	/// 1024 - тип прибора (только чтение);
	/// 1033 - скорость внешнего СОМ-порта, индекс ComSpeed + 1;
	/// 1296 + 4*n - перо n: значение float ABCD (2 регистра), состояние, резерв (только чтение);
	/// 4096 + 40*n + 2*u - уставка u пера n: значение float ABCD (2 регистра, пишутся парой функцией 10).
	/// </summary>
	public partial class DeviceVariables
	{
		//--------------------------------------------------------------------
		// ответ на запрос MODBUS TCP (заголовок 6 байт, адрес, функция, данные)
		public unsafe byte[] ModbusTcpAnswer(byte[] Data)
		{
			if (Data.Length < 12) return SetMODBUSerror(Data, 3);
			int Reg = (Data[8] << 8) | Data[9], Cnt = (Data[10] << 8) | Data[11], i, pos;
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
						if (Data[7] == 0x06) { Cnt = 1; pos = 10; }
						else pos = 13;
						if (Cnt < 1 || Data.Length < pos + 2 * Cnt) return SetMODBUSerror(Data, 3);
						// первый проход проверяет все регистры, второй записывает
						for (int pass = 0; pass < 2; pass++)
							for (i = 0; i < Cnt; i++)
							{
								v = (ushort)((Data[pos + 2 * i] << 8) | Data[pos + 2 * i + 1]);
								PenClass.UstClass ust = UstOfModbusReg(Reg + i);
								if (Reg + i == 1033)
								{
									if (v < 1 || v > Constants_Enums.ComSpeed.Length) return SetMODBUSerror(Data, 3);
									if (pass == 1) Set_OutCOM_BaudRate((byte)(v - 1));
								}
								else if (ust != null && (Reg + i) % 2 == 0 && i + 1 < Cnt)
								{
									if (pass == 1)
										fixed (byte* p = &Data[pos + 2 * i]) ust.Set_Value(MassToFloat(p).ToString());
									i++;
								}
								else return SetMODBUSerror(Data, 2);
							}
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
			byte[] f;
			if (Reg == 1024) { Val = Type; return true; }
			if (Reg == 1033) { Val = (ushort)(OutCOM_BaudRate + 1); return true; }
			if (Reg >= 1296 && Reg < 1296 + 4 * Pen.Count)
			{
				PenClass pn = (PenClass)Pen[(Reg - 1296) / 4];
				switch ((Reg - 1296) % 4)
				{
					case 2: Val = pn.cError; return true;
					case 3: Val = 0; return true;
				}
				f = FloatToMass((float)pn.tValue);
			}
			else if (UstOfModbusReg(Reg) != null) f = FloatToMass((float)UstOfModbusReg(Reg).Value);
			else return false;
			Val = (ushort)((f[2 * (Reg % 2)] << 8) | f[2 * (Reg % 2) + 1]);
			return true;
		}

		// уставка, значение которой лежит в регистре Reg, или null
		private PenClass.UstClass UstOfModbusReg(int Reg)
		{
			if (Reg < 4096 || (Reg - 4096) / 40 >= Pen.Count) return null;
			PenClass pn = (PenClass)Pen[(Reg - 4096) / 40];
			if ((Reg - 4096) % 40 / 2 >= pn.Ust.Count) return null;
			return (PenClass.UstClass)pn.Ust[(Reg - 4096) % 40 / 2];
		}
	}
}
