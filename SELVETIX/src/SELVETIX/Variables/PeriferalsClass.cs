/*
 * Models one peripheral module of a device and its channels: it keeps their settings in memory,
 * sends changes to the module over the device's serial link, and saves both to a per-project
 * folder tree. PeriferalsClass holds the module header (type, address, channel counts, protocol)
 * and a list of nested Channal_class objects. Each channel reaches back through ParentPeriferal,
 * whose SetParamToADC and SetRelayState carry most of its hardware writes. Most channel setters
 * clamp or range-check the value, send it to the module, and update the field only when the send
 * succeeds. Loading runs in a set order: the module header and IsThisType probe first, then each
 * channel's LoadSettings, then, if asked, GetParamsFromADC, which overwrites ADC fields with the
 * module's own values.
 */
using System;
using System.IO;
using System.Collections;


namespace SELVETIX.Variables
{
	/// <summary>
	/// A peripheral module whose header and channels are stored under Periferals\&lt;Index&gt;\ in
	/// the project folder.
	/// </summary>
	public class PeriferalsClass : NamesClass
	{
		/// <summary>
		/// Sets only the name and parent device. Address stays 1, Type stays 37 and the counts stay
		/// 0 until LoadSettings or the caller changes them.
		/// </summary>
		public PeriferalsClass(DeviceVariables ParentDevice,string name)
		{
			Name=name;
			this.ParentDevice=ParentDevice;
		}

		/// <summary>
		/// One channel of the module. The shown code branches on Type 0 (ADC parameters), 1
		/// (discrete display), 2 (relay driven by the Calc formula) and 3 (output value written to
		/// the module). Most members dereference ParentPeriferal, so it must be set before use.
		/// </summary>
		public class Channal_class:NamesClass
		{
			public int DirIntS;
			public int Index = 0; //индекс в коллекции (0.....255). Важно т.к. в файле сораняется структура в виде файлов/папок.
			public long iW = -1; //FileOffset for Write
			public int IndexDB = -1; //index for data base
			/// <summary>
			/// Left null by the constructor; AddChannal sets it right after creating the channel.
			/// </summary>
			public PeriferalsClass ParentPeriferal;
///			--------------------------------------------------------
//			Номер канала в модуле.
//			Каналов на один модуль может быть 1-255,отсюда тип переменной Byte.
///			--------------------------------------------------------
			public byte Number;
///			--------------------------------------------------------
//			У каждого канала(ветви) сбора данных есть свой тип,
//			тип - это какие сенсоры подключены к каналу(ветви)
//			и какие данные могут быть получены от них.
///			--------------------------------------------------------
			public byte Type;
///			--------------------------------------------------------
//			Направление изменения значения: true-рост,false-спад.
///			--------------------------------------------------------
			[NonSerialized]
			public bool Direction;
///			--------------------------------------------------------
//			Изменилось состояние Value(уровня сигнала).
//			Нужна также для события тревога,если значение
//			в колонке базы изменилось нужно записывать его в базу.
///			--------------------------------------------------------
			[NonSerialized]
			public bool Value_new;
///			--------------------------------------------------------
//			Логика среагировавших каналов для срабатывания рэле.
///			--------------------------------------------------------
			[NonSerialized]
			private byte MajorSelect;
///			--------------------------------------------------------
//			Число каналов(ветвей) одного модуля для одного из состояний тревог.
///			--------------------------------------------------------
			public byte Major;


///			--------------------------------------------------------
//			Тип сенсора подключённого к токовому входу.
///			--------------------------------------------------------
			public byte typedat;
///			--------------------------------------------------------
//			Запись схемы включения в плату АЦП.
///			--------------------------------------------------------
			[NonSerialized]
			public byte Sxema;
///			--------------------------------------------------------
//			Сопротивление датчика в сухом состоянии(при 0 град.)
///			--------------------------------------------------------
			[NonSerialized]
			public double R0;
///			--------------------------------------------------------
//			Сопротивление провода входной цепи датчика.
///			--------------------------------------------------------
			[NonSerialized]
			public double Rprov;
///			--------------------------------------------------------
//			Корректировочная точка1.
///			--------------------------------------------------------
			[NonSerialized]
			public double CorrPointMax;
///			--------------------------------------------------------
//			Корректировочная точка2.
///			--------------------------------------------------------
			[NonSerialized]
			public double CorrPointMin;
///			--------------------------------------------------------
//			Учёт поправочных коэффициентов.
///			--------------------------------------------------------
			private byte pCorrEnable;
///			--------------------------------------------------------
//			Корректировка нуля.
///			--------------------------------------------------------
			[NonSerialized]
			public double Corr0;
///			--------------------------------------------------------
//			Корректировка диапазона.В диапазоне 0.9-1.1
///			--------------------------------------------------------
			[NonSerialized]
			public double CorrDiap;
///			--------------------------------------------------------
//			Диапазон датчика.
///			--------------------------------------------------------
			public double DiapMin;
///			--------------------------------------------------------
//			Сопротивление компенсатора в 0.
///			--------------------------------------------------------
			[NonSerialized]
			public double Pcomp0;
///			--------------------------------------------------------
//			Квадратный корень 0-нет,1-да.
///			--------------------------------------------------------
			[NonSerialized]
			public byte KvKor;
///			--------------------------------------------------------
//			Линеаризация квадратного корня 0-нет,1-да.
///			--------------------------------------------------------
			[NonSerialized]
			public byte LinKvKor;

		//PVI

///			--------------------------------------------------------
//			Диапазон ПВИ минимум.
///			--------------------------------------------------------
			public double dPL;
///			--------------------------------------------------------
//			Диапазон ПВИ максимум.
///			--------------------------------------------------------
			public double dPH=100;
///			--------------------------------------------------------
//			Тип датчика подключённого к токовому выходу.
///			--------------------------------------------------------
			public byte PVIType;

			public long iR=-1;
			[NonSerialized]
			public int MaxDataCount=20;
			/// <summary>
			/// Formula inputs as DPenClass items. AddData and LoadData register each one in Func as
			/// D1, D2, ... in list order.
			/// </summary>
			public ArrayList Data=new ArrayList();
			/// <summary>
			/// Formula text, starting as "0". Set_Calc ignores empty or unchanged text, so loading
			/// a stored "0" changes nothing.
			/// </summary>
			public string Calc="0";
			/// <summary>
			/// Evaluated by RefreshRelayState. Set_Calc keeps its Function equal to Calc.
			/// </summary>
			public FuncCalc Func=new FuncCalc();
			[NonSerialized]
			public byte Usr=1;
			public double DiapMax=100;
			/// <summary>
			/// The defaults of -9999 and 9999 lie inside the ±9999.99 range that Set_CutLow and
			/// Set_CutHi accept.
			/// </summary>
			public double CutLow=-9999;	
			public double CutHi=9999;
			/// <summary>
			/// Set_typecomp stores 6 here whenever its module write succeeds.
			/// </summary>
			public byte typecomp=(byte)6;
///			--------------------------------------------------------
//			Имя канала в БД в формате '(Индекс)c.(Имя)'
///			--------------------------------------------------------
			public string DBName{get{return Index.ToString()+"c."+Name;}}
///			--------------------------------------------------------
//			Для сбора рунтайм данных(тревоги...)хранимы в памяти.Потом выводятся на экран
///			--------------------------------------------------------
			public ArrayList arDB=new ArrayList();

			public string Get_Number(){return Number.ToString();}
			/// <summary>
			/// Accepts 0..255 only when the parse reports no error. Any other input, such as "300"
			/// or text, leaves Number unchanged.
			/// </summary>
			public void Set_Number(string val){byte error;int n=0;
				n=StrToInt(val,out error);
				if((n>=0) && (n<256) && (error==0))
					Number=(byte)n;
			}

			/// <summary>
			/// Clamps to the last ChanType entry rather than rejecting. For example, if ChanType
			/// had 4 entries, 9 would become 3.
			/// </summary>
			public void Set_Type(byte val)
			{
				if(val>=Constants_Enums.ChanType.Length)
					val=(byte)(Constants_Enums.ChanType.Length-1);
				Type=val;
			}
			public byte Get_Type(){return Type;}

			public string Get_sType(){return Constants_Enums.ChanName[Type];}

			/// <summary>
			/// Runs under the channel lock, which RefreshRelayState also holds while evaluating
			/// Func, so the text cannot change during an evaluation. A null val throws on Length.
			/// For relay (2) and output (3) channels, the change is logged as an event showing the
			/// old and new text.
			/// </summary>
			public void Set_Calc(string val)
			{
				lock(this)
				{
					if((val.Length>0) && (val!=Calc))
					{
						if(Type==2)
							Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs(ParentPeriferal.Name+"."+Name+"->Изменены условия срабатывания реле: "+Calc+" >> "+val,0));
						if(Type==3)
							Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs(ParentPeriferal.Name+"."+Name+"->Изменены условия вычисления токового выхода: "+Calc+" >> "+val,0));
						Calc=val;
						Func.Function=val;
					}
				}
			}
			public string Get_Calc(){return Calc;}


			/// <summary>
			/// Main channel value. The setter drives the relay for Type 2 and, through PVIValue,
			/// the output for Type 3, then updates Direction, DiskrValue and Value_new.
			/// </summary>
			public double Value
			{
				get{return pValue;}
				set
				{
					// Only a real change does anything, so writing the same level again sends no
					// relay traffic and leaves Value_new as it is.
					if(pValue!=value)
					{	
						if(Type==2)//Включаем-выключаем реле-кнопка.
						{
                            // While the module is offline the new level is dropped and pValue
                            // keeps the old one. Value therefore still differs from the wanted
                            // level, and a later RefreshRelayState tries again.
                            if (ParentPeriferal.LineState == 1)
                                return;
                            bool valb=false;	
							if(value>0)
								valb=true;
							else
								valb=false;
							
							lock(this)
							{
                                // When the relay write fails, pValue is not updated, so the next
                                // call retries. The error event fires only if State was 0 at that
                                // moment, which avoids repeating it while the failure lasts, and
                                // State 140 marks the failure.
                                if (!ParentPeriferal.SetRelayState(Number, valb))//device line error
                                {
                                    if (State == 0)
                                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(ParentPeriferal.Name + "." + Name + "->Ошибка установки реле. Устройство не отвечает.", 1));
                                    State = 140;
                                    return;
                                }
							}

							string st;int sev;
							// The event severity is 3 for switching on and 4 for switching off.
							if(value>0)
							{
								st="включено.";sev=3;
							}
							else
							{
								st="выключено.";sev=4;
							}
							Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs(ParentPeriferal.Name+"."+Name+"->Реле "+st,sev));
							// A successful relay write clears any earlier error state.
							State=0;
						}//Включаем-выключаем реле-кнопка.
						
						if(pValue>value)Direction=false;else Direction=true;
						
						// pValue is assigned first, and the same value then goes to the PVIValue
						// setter. That setter acts only for Type 3 channels, so output channels
						// convert and send each new Value.
						PVIValue=pValue=value;//PVIValue пишется в плату ПВИ-если она есть.

						// Negative values count as off, the same as 0.
						if(pValue>0)
							DiskrValue=true;
						else
							DiskrValue=false;
					
						Value_new=true;
					}
				}
			}
			
			/// <summary>
			/// Builds the display text. In State 0 or 6 it shows the value formatted for the
			/// channel type; in any other state it shows a short state word.
			/// </summary>
			public string Val()
			{
				double IMin,IMax,ILow,IHi;
				if((State==0)||(State==6))
				{
					string val="0";//state=Normal,Channal error
					switch(Type)
					{
						// Example: 1.5 gives "1.5000".
						case 0:val=pValue.ToString("#0.0000");break;
						// Any nonzero value, including a negative one, shows as X.
						case 1:val=pValue==0?"O":"X";break;
						case 2:val=pValue==0?"O":"X";break;
						case 3:
							switch(ParentPeriferal.Type)
							{
								case 42:{
									IMax=0;IMin=0;
									ILow=0;IHi=0;
									// The PVIType selects the current range and the ILow..IHi
									// clamp band. An unlisted PVIType leaves all four limits at 0,
									// so the text becomes "0.00 mA".
									switch(PVIType)
									{
										case 0	:IMin=0		;IMax=5		;ILow=-0.5	;IHi=6	;break;
										case 1	:IMin=0		;IMax=20	;ILow=-2.5	;IHi=22.5;break;
										case 2	:IMin=4		;IMax=20	;ILow=3.7	;IHi=22.5;break;
									}
									double val2=0;
									// Maps the 0..1 fraction onto the range and then clamps it.
									// Example: PVIType 2 with fraction 0.5 gives 4+0.5*16 = 12,
									// shown as "12.00 mA".
									val2=IMin+PVIValue*(IMax-IMin);
									if(val2<ILow)val2=ILow;
									if(val2>IHi)val2=IHi;
									val=val2.ToString("#0.00")+" mA";
								}break;
								case 60:{
									// Example: a fraction of 0.25 gives "25.00 %".
									val=(PVIValue*100).ToString("#0.00")+" %";
							}break;
							}
						// Module types other than 42 and 60 leave the text as "0".
						break;
					}
					return val;
				}
				else 
				{
					// State 1 shows "-AL-", 3 and 99 show their own words, and every other state,
					// including 140 from a failed relay write, falls to the default error word.
					switch(State)
					{
						case 1:return "-AL-";
						case 3:return "Обрыв";
						case 99:return "Связь";
						default:
						case 2:return "Ошибка";
					}

				}
			}
			
			/// <summary>
			/// Output fraction, clamped to 0..1 while the line is up.
			/// </summary>
			private double pPVIValue;
			/// <summary>
			/// The setter turns an engineering value into a fraction of dPL..dPH and sends it to
			/// the module. It does nothing for non-output channels or when dPH equals dPL; that
			/// check also prevents a division by zero.
			/// </summary>
			public unsafe double PVIValue
			{
				get{return pPVIValue;}
				set
				{
				
					if((Type==3))
					{
						if(dPH!=dPL)
						{
							double v=0;
							// Example: with dPL 0 and dPH 100, a value of 25 gives 0.25. A value
							// of 150 gives 1.5, which is clamped to 1 with State 1.
							v=value-dPL;
							v/=(dPH-dPL);
							pPVIValue=v;

                            // The fraction is stored before this check, so pPVIValue updates even
                            // while offline. State and the module are left untouched in that case.
                            if (ParentPeriferal.LineState == 1)
                                return;

							// An in-range fraction sets State back to 0, clearing an earlier
							// out-of-range flag.
							if((pPVIValue>=0) && (pPVIValue<=1))
							{
								State=0;
							}
							else
							{
								if(pPVIValue<0)
								{
									State=1;
									pPVIValue=0;
								}
								if(pPVIValue>1)
								{
									State=1;
									pPVIValue=1;
								}
							}
						
					
							switch(ParentPeriferal.Type)
							{
								case 42:
									{
									// The fraction is sent as a 4-byte float under parameter 0101
									// of this channel.
									float pvi=(float)pPVIValue;
									lock(this)
									{
                                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0101", (byte*)&pvi, 4))
                                            Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(Name + "->Ошибка записи значения тока в плату ПВИ. Проверьте наличие платы в слоте " + ParentPeriferal.Address.ToString() + ".", 1));
									}
								}
								break;
								case 60:
								{
									// The value is sent only when the parent device has external
									// devices enabled over MODBUS; otherwise this branch does
									// nothing.
									if((ParentPeriferal.ParentDevice.ExtDevEn==1) && (ParentPeriferal.ParentDevice.OutCOM_Protocol==ProtocolType.MODBUS))
									{
										byte evl;
										ushort[] datal=new ushort[1];
										// Scales the fraction to a 16-bit register value with a
										// factor and offset chosen by PVIType. Example: fraction
										// 0.5 with PVIType 1 gives (ushort)29126.5 = 29126. An
										// unlisted PVIType sends 0.
										switch(PVIType)
										{
											case 0:datal[0]=(ushort)(54610*pPVIValue);break;
											case 1:datal[0]=(ushort)(58253*pPVIValue);break;
											case 2:datal[0]=(ushort)(+1046+55774*pPVIValue);break;
										}
										evl=0;
										bool errorl=false;
										// Writes to register Number-1, so channel 1 goes to
										// register 0.
										if(!this.ParentPeriferal.ParentDevice.oCOM.WriteRegisters10(ParentPeriferal.Address,(ushort)(Number-1),1,datal,ref evl))
											errorl=true;
										if(errorl)
										{
											// The failure counter saturates at 200. The next
											// successful write resets it to 0.
											ParentPeriferal.MissingParcels++;
											if(ParentPeriferal.MissingParcels>200)
												ParentPeriferal.MissingParcels=200;

											Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(Name+"->Ошибка записи значения тока в модуль УСО EL-4024. Проверьте наличие модуля по адресу "+ParentPeriferal.Address.ToString()+".",1));
											return;
										}
										ParentPeriferal.MissingParcels=0;
									}
								}
								break;
							}
						}
					}
				}
			}

			[NonSerialized]
			private bool cpDiskrValue;
			[NonSerialized]
			public bool DiskrValue_new;
			/// <summary>
			/// Discrete level that follows Value. A change sets DiskrValue_new and, while the
			/// device records online, appends a timestamped entry to arDB.
			/// </summary>
			public bool DiskrValue
			{
				get{return cpDiskrValue;}
				set
				{
					if(cpDiskrValue!=value)
					{
						cpDiskrValue=value;
						DiskrValue_new=true;
						if(ParentPeriferal.ParentDevice.RegOnLine || ParentPeriferal.ParentDevice.RegOnLineF)
						{
							bool a=true;
							lock(arDB.SyncRoot)
							{
								// With compression enabled, an entry equal to the last stored
								// state is not added again.
								if((ParentPeriferal.ParentDevice.CompressDataEnable==1)
									&& (arDB.Count>0)
									&& (((DB.ReleData)arDB[arDB.Count-1]).State==value))
									a=false;
	
								if(a)
									arDB.Add(new DB.ReleData(ParentPeriferal.ParentDevice.Now_Time,value));

								// The oldest entries are removed first, so at most 500 remain. For
								// example, the 501st add drops entry 0.
								while(arDB.Count>500)
									arDB.RemoveAt(0);
	
								arDB.TrimToSize();
							}
						}
	
					}
				}
			}

			/// <summary>
			/// An out-of-range value becomes 0, not the last entry as in the other clamped setters.
			/// A change is logged by name with old and new values and then stored; nothing is
			/// written to the module.
			/// </summary>
			public void Set_Major(byte val)
			{
				if(val>=Constants_Enums.MajorType.Length)
					val=0;
				lock(this)
				{
					if(val!=this.Major)
					{
						Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs(ParentPeriferal.Name+"."+Name+"->Изменена мажоритарная логика срабатывания реле: "+Constants_Enums.MajorType[Major]+" >> "+Constants_Enums.MajorType[val],0));
						Major=val;
					}
				}
			}
			public byte Get_Major(){return Major;}
			public string Get_sMajor(){return Constants_Enums.MajorType[Major];}

			/// <summary>
			/// Clamps to the last ChanDatType entry and skips an unchanged value. The new type is
			/// logged and stored only after the module accepts parameter 0104.
			/// </summary>
			public unsafe void Set_typedat(byte val)
			{
				if(val>=Constants_Enums.ChanDatType.Length)
					val=(byte)(Constants_Enums.ChanDatType.Length-1);
				if(val!=this.typedat)
				{
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0104", &val, 1))
                            Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(ParentPeriferal.Name + "." + Name + "->Ошибка записи типа датчика в плату АЦП. Проверьте наличие платы в слоте" + ParentPeriferal.Address.ToString() + ".", 1));
                        else
						{
							Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs(ParentPeriferal.Name+"."+Name+"->Изменён тип датчика: "+Constants_Enums.ChanDatType[typedat]+" >> "+Constants_Enums.ChanDatType[val],0));
							typedat=val;
						}
					}
				}
			}
			public byte Get_typedat(){return typedat;}
			public string Get_Stypedat(){return Constants_Enums.ChanDatType[typedat];}

			/// <summary>
			/// Same pattern as Set_typedat, using ChanSxema and parameter 0106.
			/// </summary>
			public unsafe void Set_Sxema(byte val)
			{
				if(val>=Constants_Enums.ChanSxema.Length)
					val=(byte)(Constants_Enums.ChanSxema.Length-1);
				if(val!=this.Sxema)
				{
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0106", &val, 1))
                            Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(ParentPeriferal.Name + "." + Name + "->Ошибка записи типа схемы включения на плату АЦП. Проверьте наличие платы в слоте" + ParentPeriferal.Address.ToString() + ".", 1));
                        else
						{
							Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs(ParentPeriferal.Name+"."+Name+"->Изменена схема включения: "+Constants_Enums.ChanSxema[Sxema]+" >> "+Constants_Enums.ChanSxema[val],0));
							Sxema=val;
						}
					}
				}
			}
			public byte Get_Sxema(){return Sxema;}
			public string Get_SSxema(){return Constants_Enums.ChanSxema[Sxema];}

			/// <summary>
			/// Accepts 1..100, so 0 is rejected. For example, "16" sends byte 16 as parameter 0109.
			/// If the send fails, Usr keeps its old value.
			/// </summary>
			public unsafe void Set_Usr(string val)
			{
				byte error;
				int n=0;
				
				n=StrToInt(val,out error);

				if((n>0) && (n<101) && (error==0))
				{
					byte p=(byte)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0109", &p, 1))
                            Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(ParentPeriferal.Name + "." + Name + "->Ошибка записи количества усреднений на плату АЦП. Проверьте наличие платы в слоте" + ParentPeriferal.Address.ToString() + ".", 1));
                        else
                            Usr = p;
					}
				}
			}
			public string Get_SUsr(){return Usr.ToString();}

			/// <summary>
			/// Accepts 0..300. The module receives a 4-byte float, while R0 keeps the full double
			/// parsed from the text, so the two can differ in the last digits.
			/// </summary>
			public unsafe void Set_R0(string val)
			{
				byte error;
				float l=0;
				double n=0;
				n=StrToFloat(val,out error);

				if((n>=0) && (n<=300) && (error==0))
				{
					l=(float)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "010D", (byte*)&l, 4))
                            Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(ParentPeriferal.Name + "." + Name + "->Ошибка записи сопротивления в 0 на плату АЦП. Проверьте наличие платы в слоте" + ParentPeriferal.Address.ToString() + ".", 1));
                        else
						{
							R0=n;
						}
					}
				}
			}
			public string Get_SR0(){return Math.Round(R0,4).ToString();}

			/// <summary>
			/// Accepts 0..200 and sends it as a float under parameter 010E. The field changes only
			/// when the send succeeds.
			/// </summary>
			public unsafe void Set_Rprov(string val)
			{
				byte error;
				float l=0;
				double n=0;
				n=StrToFloat(val,out error);

				if((n>=0) && (n<=200) && (error==0))
				{
					l=(float)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "010E", (byte*)&l, 4))
                            Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(ParentPeriferal.Name + "." + Name + "->Ошибка записи сопротивления провода на плату АЦП. Проверьте наличие платы в слоте" + ParentPeriferal.Address.ToString() + ".", 1));
                        else
						{
							Rprov=n;
						}
					}
				}
			}
			public string Get_SRprov(){return Math.Round(Rprov,4).ToString();}

			/// <summary>
			/// Accepts ±9999.99, the same range used by CorrPointMin, DiapMax, DiapMin, CutLow and
			/// CutHi. Each of these sends a float under its own parameter code.
			/// </summary>
			public unsafe void Set_CorrPointMax(string val)
			{
				byte error;
				float l=0;
				double n=0;
				n=StrToFloat(val,out error);
				if((error==0) && (n<=9999.99) && (n>=-9999.99))
				{
					l=(float)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "011B", (byte*)&l, 4))
							Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи точки корректировки(макс.) на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
						else
						{
							CorrPointMax=n;
						}
					}
				}
			}
			public string Get_SCorrPointMax(){return Math.Round(CorrPointMax,4).ToString();}

			public unsafe void Set_CorrPointMin(string val)
			{
				byte error;
				float l=0;
				double n=0;
				n=StrToFloat(val,out error);
				if((error==0) && (n<=9999.99) && (n>=-9999.99))
				{
					l=(float)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "011C", (byte*)&l, 4))
							Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи точки корректировки(мин.) на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
						else
						{
							CorrPointMin=n;
						}
					}
				}
			}
			public string Get_SCorrPointMin(){return Math.Round(CorrPointMin,4).ToString();}

			/// <summary>
			/// GetParamsFromADC assigns this property directly. A byte from the module outside the
			/// YesNo range is clamped to the last entry and reported as an error event.
			/// </summary>
			public byte CorrEnable
			{
				get{return pCorrEnable;}
				set{
					if(value>=Constants_Enums.YesNo.Length)
					{
						pCorrEnable=(byte)(Constants_Enums.YesNo.Length-1);
						Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибочное значение 'учёт поправочных коэффициентов' вернула плата АЦП. ",1));
					}
					else pCorrEnable=value;
				}
			}
			/// <summary>
			/// Clamps before sending, so the property's error branch is not reached from here. The
			/// value is sent even when unchanged.
			/// </summary>
			public unsafe void Set_CorrEnable(byte val)
			{
				if(val>=Constants_Enums.YesNo.Length)
					val=(byte)(Constants_Enums.YesNo.Length-1);
				lock(this)
				{
                    if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "011E", &val, 1))
						Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи 'учёт поправочных коэффициентов' на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
					else CorrEnable=val;
				}
			}
			public byte Get_CorrEnable(){return CorrEnable;}
			public string Get_SCorrEnable(){return Constants_Enums.YesNo[CorrEnable];}

			/// <summary>
			/// Accepts ±999 and sends it under parameter 0114.
			/// </summary>
			public unsafe void Set_Corr0(string val)
			{
				byte error;
				float l=0;
				double n=0;
				n=StrToFloat(val,out error);
				if((error==0) && (n<=999) && (n>=-999))
				{
					l=(float)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0114", (byte*)&l, 4))
							Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи корректировки нуля на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
						else
						{
							Corr0=n;
						}
					}
				}
			}
			public string Get_SCorr0(){return Math.Round(Corr0,4).ToString();}

			/// <summary>
			/// Accepts only 0.9..1.1, so for example 1.2 is ignored without any event.
			/// </summary>
			public unsafe void Set_CorrDiap(string val)
			{
				byte error;
				float l=0;
				double n=0;
				n=StrToFloat(val,out error);
				if((error==0) && (n<=1.1) && (n>=0.9))
				{
					l=(float)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "011A", (byte*)&l, 4))
							Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи корректировки диапазона на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
						else
						{
							CorrDiap=n;
						}
					}
				}
			}
			public string Get_SCorrDiap(){return Math.Round(CorrDiap,4).ToString();}

			/// <summary>
			/// Sends the upper range under parameter 0111. DiapMin below uses 0110 with the same
			/// checks.
			/// </summary>
			public unsafe void Set_DiapMax(string val)
			{
				byte error;
				float l=0;
				double n=0;
				n=StrToFloat(val,out error);
				if((error==0) && (n<=9999.99) && (n>=-9999.99))
				{
					l=(float)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0111", (byte*)&l, 4))
							Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи диапазона(макс.) на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
						else
						{
							DiapMax=n;
						}
					}
				}
			}
			public string Get_SDiapMax(){return Math.Round(DiapMax,4).ToString();}

			public unsafe void Set_DiapMin(string val)
			{
				byte error;
				float l=0;
				double n=0;
				n=StrToFloat(val,out error);
				if((error==0) && (n<=9999.99) && (n>=-9999.99))
				{
					l=(float)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0110", (byte*)&l, 4))
							Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи диапазона(мин.) на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
						else
						{
							DiapMin=n;
						}
					}
				}
			}
			public string Get_SDiapMin(){return Math.Round(DiapMin,4).ToString();}

			/// <summary>
			/// Sends the lower limit under parameter 0118. Set_CutHi uses 0119 with the same
			/// checks.
			/// </summary>
			public unsafe void Set_CutLow(string val)
			{
				byte error;
				float l=0;
				double n=0;
				n=StrToFloat(val,out error);
				if((error==0) && (n<=9999.99) && (n>=-9999.99))
				{
					l=(float)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0118", (byte*)&l, 4))
							Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи 'обрыв низ' на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
						else
						{
							CutLow=n;
						}
					}
				}
			}
			public string Get_SCutLo(){return Math.Round(CutLow,4).ToString();}


			public unsafe void Set_CutHi(string val)
			{
				byte error;
				float l=0;
				double n=0;
				n=StrToFloat(val,out error);
				if((error==0) && (n<=9999.99) && (n>=-9999.99))
				{
					l=(float)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0119", (byte*)&l, 4))
							Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи 'обрыв верх' на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
						else
						{
							CutHi=n;
						}
					}
				}
			}
			public string Get_SCutHi(){return Math.Round(CutHi,4).ToString();}

			/// <summary>
			/// The argument is replaced by 0 before sending. Every call therefore writes 0 under
			/// parameter 0105 and, on success, sets typecomp to 6. GetParamsFromADC calls this when
			/// the module reports a nonzero value.
			/// </summary>
			public unsafe void Set_typecomp(byte val)
			{
				if(val>=Constants_Enums.ChanDatType.Length)
					val=(byte)(Constants_Enums.ChanDatType.Length-1);
				lock(this)
				{
					val=0;
                    if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0105", &val, 1))
						Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи типа компенсатора на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
					else
					{
						typecomp=6;
					}
				}
			}
			public byte Get_typecomp(){return typecomp;}
			public string Get_Stypecomp(){return Constants_Enums.ChanDatType[typecomp];}

			/// <summary>
			/// Accepts 0..200 and sends it as a float under parameter 010F.
			/// </summary>
			public unsafe void Set_Pcomp0(string val)
			{
				byte error;
				float l=0;
				double n=0;
				n=StrToFloat(val,out error);

				if((n>=0) && (n<=200) && (error==0))
				{
					l=(float)n;
					lock(this)
					{
                        if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "010F", (byte*)&l, 4))
                            Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(ParentPeriferal.Name + "." + Name + "->Ошибка записи сопротивления компенсатора в 0 на плату АЦП. Проверьте наличие платы в слоте" + ParentPeriferal.Address.ToString() + ".", 1));
						else
						{
							Pcomp0=n;
						}
					}
				}
			}
			public string Get_SPcomp0(){return Math.Round(Pcomp0,4).ToString();}

			/// <summary>
			/// Clamps to YesNo and has no unchanged check, so every call writes parameter 0107.
			/// </summary>
			public unsafe void Set_KvKor(byte val)
			{
				if(val>=Constants_Enums.YesNo.Length)
					val=(byte)(Constants_Enums.YesNo.Length-1);
				lock(this)
				{
                    if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0107", &val, 1))
						Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи кв. корня на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
					else
						KvKor=val;
				}
			}
			public byte Get_KvKor(){return KvKor;}
			public string Get_SKvKor(){return Constants_Enums.YesNo[KvKor];}

			/// <summary>
			/// Clamps to LnKvKor and writes parameter 0108 on every call.
			/// </summary>
			public unsafe void Set_LinKvKor(byte val)
			{
				if(val>=Constants_Enums.LnKvKor.Length)
					val=(byte)(Constants_Enums.LnKvKor.Length-1);
				lock(this)
				{
                    if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0108", &val, 1))
						Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи линеаризации кв. корня на плату АЦП. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
					else
						LinKvKor=val;
				}
			}
			public byte Get_LinKvKor(){return LinKvKor;}
			public string Get_SLinKvKor(){return Constants_Enums.LnKvKor[LinKvKor];}

			/// <summary>
			/// Stored in memory only, with no module write. Setting dPL equal to dPH makes the
			/// PVIValue setter skip all its work.
			/// </summary>
			public void Set_dPL(string val)
			{
				byte error;
				double n=0;
				n=StrToFloat(val,out error);
				if((error==0) && (n<=9999.99) && (n>=-9999.99))
				{
					lock(this)
					{
						dPL=n;
					}
				}
			}
			public string Get_SdPL(){return Math.Round(dPL,4).ToString();}

			/// <summary>
			/// Stored in memory only and defaults to 100. Together with dPL it defines the span
			/// used by the PVIValue setter.
			/// </summary>
			public void Set_dPH(string val)
			{
				byte error;
				double n=0;
				n=StrToFloat(val,out error);
				if((error==0) && (n<=9999.99) && (n>=-9999.99))
				{
					lock(this)
					{
						dPH=n;
					}
				}
			}
			public string Get_SdPH(){return Math.Round(dPH,4).ToString();}

			/// <summary>
			/// Only type-42 modules receive parameter 0102, and the field changes only if that send
			/// succeeds. For other module types the change is just logged and stored.
			/// </summary>
			public unsafe void Set_PVIType(byte val)
			{
				if(val>=Constants_Enums.ChanPVIType.Length)
					val=(byte)(Constants_Enums.ChanPVIType.Length-1);
				if(val!=this.PVIType)
				{
					if(ParentPeriferal.Type==42)
					{
						lock(this)
						{
                            if (!ParentPeriferal.SetParamToADC("0" + Number.ToString(), "0102", &val, 1))
								Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка записи типа токового входа в плату ПВИ. Проверьте наличие платы в слоте"+ParentPeriferal.Address.ToString()+".",1));
							else
							{
								Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs(ParentPeriferal.Name+"."+Name+"->Изменён тип токового входа: "+Constants_Enums.ChanPVIType[PVIType]+" >> "+Constants_Enums.ChanPVIType[val],0));
								PVIType=val;
							}
						}
					}
					else
					{
						Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs(ParentPeriferal.Name+"."+Name+"->Изменён тип токового входа: "+Constants_Enums.ChanPVIType[PVIType]+" >> "+Constants_Enums.ChanPVIType[val],0));
						PVIType=val;
					}
				}
			}
			public byte Get_PVIType(){return PVIType;}
			public string Get_SPVIType(){return Constants_Enums.ChanPVIType[PVIType];}


			/// <summary>
			/// Evaluates the formula and drives Value. Relay channels (Type 2) reduce the result to
			/// 0 or 1 with optional majority filtering; output channels (Type 3) pass it through;
			/// other types do nothing.
			/// </summary>
			public void RefreshRelayState()
			{
				byte bmm1,bmm2;
				bmm1=0;bmm2=0;
				double d=0;
				bool error=false;
				if(Type==2)
				{
					lock(this)
					{	
						d=Func.GetFuncResult(out error);
						if(error==true)
						{
							// An error raises an event only when State differs from the error
							// code, with severity 1 below 100 and 3 otherwise. The relay is then
							// switched off through Value 0. The method returns without touching
							// the majority history.
							if(this.State!=Func.LastErrorCode)
							{
								this.State=Func.LastErrorCode;
								int vl;
								if(this.State<100)
									vl=1;
								else
									vl=3;
								Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(this.ParentPeriferal.Name+"."+Name+"->"+Func.LastError,vl));
								this.Value=0;
							}
							return;
						}
					}
					// Each successful evaluation shifts one bit into the 8-bit history
					// MajorSelect: 1 if the result is above 0, else 0. Bits older than eight
					// evaluations fall off.
					if(d<=0)
					{
						MajorSelect=(byte)(MajorSelect<<1);
						d=0;
					}
					else
					{
						MajorSelect=(byte)(MajorSelect<<1);
						MajorSelect=(byte)(MajorSelect|1);
						d=1;
					}
					
					lock(this)
					{
						// With Major above 0 the relay switches on only if at least Major+1 of the
						// last Major*2 results were positive. Example: Major 2 checks four results
						// and needs three. After eight shifts bmm2 becomes 0, so at most eight
						// results are ever counted. Major 0 uses the current result alone.
						if(Major>0)
						{
							bmm1=0;bmm2=1;
							for(int i=0;i<Major*2;i++)
							{
								if((MajorSelect&bmm2)>0)
									bmm1++;
								bmm2=(byte)(bmm2<<1);
							}
							if(bmm1>=(Major+1))
								d=1;
							else
								d=0;
						}
					
						// If the relay write fails, Value keeps its previous level, so the check
						// below leaves State as the setter set it.
						Value=d;
						// A formula that recovers to the relay's present state clears its own error too.
						if(Value==d && this.State==Func.LastErrorCode)
							this.State=0;
					}
				}
				// Output channels take the formula result as the new Value, which the PVIValue
				// setter then scales and sends.
				if(Type==3)
				{	
					lock(this)
					{
						d=Func.GetFuncResult(out error);
						if(error==true)
						{
							if(this.State!=Func.LastErrorCode)
							{
								this.State=Func.LastErrorCode;
								int vl;
								if(this.State<100)
									vl=1;
								else
									vl=3;
								Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(this.ParentPeriferal.Name+"."+Name+"->"+Func.LastError,vl));
								// On error, Value is set to -11111 and handled like any other
								// result.
								Value=-11111;
							}
							return;
						}
						Value=d;
					}
				}
			}
			
			/// <summary>
			/// Negative arguments are ignored. The new item is registered in Func as D followed by
			/// the new count, so the third item becomes D3.
			/// </summary>
			public void AddData(int i,int j)
			{
				if(j<0 || i<0)
					return;
				lock(this)
				{
					Data.Add(new DPenClass(i,j,ParentPeriferal.ParentDevice));
					Data.TrimToSize();
					Func.AddParam("D"+Data.Count.ToString(),((DPenClass)Data[Data.Count-1]).GetNamesObject());
				}
			}
			/// <summary>
			/// Func.DelParam is called even when index is out of range. The item itself is marked
			/// Deleted and removed only when index is below Data.Count.
			/// </summary>
			public void RemoveDataAt(int index)
			{
				lock(this)
				{
					Func.DelParam(index);
					if(index<Data.Count)
					{	
						((NamesClass)Data[index]).Deleted=true;
						Data.RemoveAt(index);
					}
				}
			}

			/// <summary>
			/// Reads Channal.rmt line by line in the order SaveSettings writes it: name, number,
			/// type, formula, Major, 18 ADC lines, then dPL, dPH and PVIType. Returns false when
			/// the folder or file is missing or reading fails. A line that does not parse leaves
			/// its field unchanged.
			/// </summary>
			public bool LoadSettings(bool ADCLoad)
			{
				string str="";StreamReader sr=null;byte b1,b2;int n;bool ret=true;
				
				string dir=Constants_Enums.PrjDir+ParentPeriferal.ParentDevice.PrjName+"\\Periferals\\"+ParentPeriferal.Index.ToString()+"\\Channals\\"+Index+"\\";
				try
				{
					if(!Directory.Exists(dir))
					{
						return false;
					}
					if(!File.Exists(dir+"Channal.rmt"))
					{
						Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Файл канала не найден. Загрузка настроек невозможна.",0));
						return false;
					}
					sr=new StreamReader(dir+"Channal.rmt");
					Set_Name(sr.ReadLine());
					Set_Number(sr.ReadLine());
					str=sr.ReadLine();
					b2=StrToByte(str,out b1);
					// Type is set before Calc so that Set_Calc logs with the loaded type, and
					// before the branches below that decide which lines to read.
					if(b1==(byte)0)
						Set_Type(b2);
					Set_Calc(sr.ReadLine());
					str=sr.ReadLine();
					b2=StrToByte(str,out b1);
					if(b1==(byte)0)
						Set_Major(b2);
					
					if(Type==0)
					{
						// With ADCLoad set, the 18 ADC lines are left unread because
						// GetParamsFromADC later fills these fields from the module. Otherwise
						// each stored value goes through its setter and is written to the module.
						if(!ADCLoad)//Если прибор сам не подключен или настройки неберутся из прибора.
						{
							
							str=sr.ReadLine();
							b2=StrToByte(str,out b1);
							if(b1==(byte)0)
								Set_typedat(b2);
							str=sr.ReadLine();
							b2=StrToByte(str,out b1);
							if(b1==(byte)0)
								Set_Sxema(b2);
							Set_Usr(sr.ReadLine());
							Set_R0(sr.ReadLine());
							Set_Rprov(sr.ReadLine());
							Set_CorrPointMax(sr.ReadLine());
							Set_CorrPointMin(sr.ReadLine());
							str=sr.ReadLine();
							b2=StrToByte(str,out b1);
							if(b1==(byte)0)
								Set_CorrEnable(b2);
							Set_Corr0(sr.ReadLine());
							Set_CorrDiap(sr.ReadLine());
							Set_DiapMax(sr.ReadLine());
							Set_DiapMin(sr.ReadLine());
							Set_CutLow(sr.ReadLine());
							Set_CutHi(sr.ReadLine());
					
							str=sr.ReadLine();
							b2=StrToByte(str,out b1);
							if(b1==(byte)0)
								Set_typecomp(b2);
							Set_Pcomp0(sr.ReadLine());

							str=sr.ReadLine();
							b2=StrToByte(str,out b1);
							if(b1==(byte)0)
								Set_KvKor(b2);
							str=sr.ReadLine();
							b2=StrToByte(str,out b1);
							if(b1==(byte)0)
								Set_LinKvKor(b2);
						}
					}
					else if(Type==3)
					{
						// Output channels skip the 18 ADC lines to reach dPL, dPH and PVIType.
						// Relay and discrete channels stop reading after Major.
						for(n=0;n<18;n++)
							str=sr.ReadLine();

						Set_dPL(sr.ReadLine());
						Set_dPH(sr.ReadLine());
						str=sr.ReadLine();
						b2=StrToByte(str,out b1);
						if(b1==(byte)0)
							Set_PVIType(b2);
					}
				}
				catch(Exception ex)
				{
					// Any exception is reported here and yields false. For example, Set_Calc
					// throws on a null line read past the end of the file.
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка загр. параметров канала "+Name+"."+ex.Message,0));
					ret=false;
				}
				finally
				{
					// The reader is closed on every path, including the early returns inside try.
					if(sr!=null)sr.Close();
				}
				return ret;
			}
			/// <summary>
			/// Rebuilds Data and the Func parameters from DPenData\&lt;n&gt; folders for relay and
			/// output channels. For other types both are cleared and left empty.
			/// </summary>
			public void LoadData()
			{
				byte count=0,n=0;int ind=0;string []dirs;
				
				string dir=Constants_Enums.PrjDir+ParentPeriferal.ParentDevice.PrjName+"\\Periferals\\"+ParentPeriferal.Index.ToString()+"\\Channals\\"+Index+"\\";
				try
				{
					if(!Directory.Exists(dir))
					{
						return;
					}
					Data.Clear();
					Func.ClrParam();
					if((Type==2)||(Type==3))
					{
						if(Directory.Exists(dir+"DPenData"))
						{
							dirs=Directory.GetDirectories(dir+"DPenData");
							count=(byte)dirs.Length;
							lock(Data.SyncRoot)
							{
								if(count>0)
								{
									for(int i=0;i<count;i++)
									{
										// Cuts each path down to its last segment, the folder
										// name.
										ind=dirs[i].LastIndexOfAny(@"\/".ToCharArray());
										if(dirs[i].Length>ind+1)
											dirs[i]=dirs[i].Substring(ind+1);
									}
									// Loads folders named 0, 1, ... up to count-1 in that order,
									// so D1 maps to folder 0, as SaveSettings wrote it. A folder
									// with any other name is not loaded.
									for(;n<count;n++)
									{
										for(ind=0;ind<count;ind++)
										{
											if(n.ToString()==dirs[ind])
											{
												Data.Add(new DPenClass(ParentPeriferal.ParentDevice));
												((DPenClass)Data[Data.Count-1]).LoadSettings(dir+"DPenData\\"+dirs[ind]);
												Func.AddParam("D"+Data.Count.ToString(),((DPenClass)Data[Data.Count-1]).GetNamesObject());
												break;
											}
										}
									}
								}
							}
						}
					}
					Data.TrimToSize();
				}
				catch(Exception ex)
				{
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка загр. дискр. параметров выхода "+Name+"."+ex.Message,0));
				}
			}

			
			/// <summary>
			/// Writes all 26 lines whatever the channel type, so LoadSettings finds each field at a
			/// fixed position. Relay and output channels also rewrite DPenData from scratch, with
			/// one numbered folder per Data item.
			/// </summary>
			public bool SaveSettings()
			{
				byte count=0;StreamWriter sw=null;string dir;DPenClass dp;bool ret=true;
				
				dir=Constants_Enums.PrjDir+ParentPeriferal.ParentDevice.PrjName+"\\Periferals\\"+ParentPeriferal.Index.ToString()+"\\Channals\\"+Index+"\\";
				try
				{
					if(!Directory.Exists(dir))
					{
						Directory.CreateDirectory(dir);
					}
					FileStream fs=File.Create(dir+"Channal.rmt");
					sw=new StreamWriter(fs);
					sw.WriteLine(Name);
					sw.WriteLine(Number.ToString());
					sw.WriteLine(Type.ToString());
					sw.WriteLine(Calc);
					sw.WriteLine(Major.ToString());

					sw.WriteLine(typedat.ToString());
					sw.WriteLine(Sxema.ToString());
					sw.WriteLine(Usr.ToString());
					sw.WriteLine(R0.ToString());
					sw.WriteLine(Rprov.ToString());
					sw.WriteLine(CorrPointMax.ToString());
					sw.WriteLine(CorrPointMin.ToString());
					sw.WriteLine(CorrEnable.ToString());
					sw.WriteLine(Corr0.ToString());
					sw.WriteLine(CorrDiap.ToString());
					sw.WriteLine(DiapMax.ToString());
					sw.WriteLine(DiapMin.ToString());
					sw.WriteLine(CutLow.ToString());
					sw.WriteLine(CutHi.ToString());

					sw.WriteLine(typecomp.ToString());
					sw.WriteLine(Pcomp0.ToString());
					sw.WriteLine(KvKor.ToString());
					sw.WriteLine(LinKvKor.ToString());

					sw.WriteLine(dPL.ToString());
					sw.WriteLine(dPH.ToString());
					sw.WriteLine(PVIType.ToString());

					if((Type==2)
						|| (Type==3))
					{
						dir+="DPenData";
						// Deleting the old folder first removes items that no longer exist in
						// Data.
						if(Directory.Exists(dir))
							Directory.Delete(dir,true);
						Directory.CreateDirectory(dir);
						lock(Data.SyncRoot)
						{
							foreach(object o in Data)
							{
								dp=(DPenClass)o;
								// Folder names follow list order starting at 0, which matches how
								// LoadData reads them.
								dp.SaveSettings(dir+"\\"+count.ToString());
								count++;
							}
						}
					}
				}
				catch(Exception ex)
				{
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка сохр. параметров канала "+Name+"."+ex.Message,0));
					ret=false;
				}
				finally
				{
					// Closing the writer also closes fs. If File.Create failed, sw is still null
					// and nothing is closed here.
					if(sw!=null)
					{
						sw.Flush();
						sw.Close();
					}
				}
				return ret;
			}

			/// <summary>
			/// Index stays 0 and ParentPeriferal stays null until the caller sets them, as
			/// AddChannal does.
			/// </summary>
			public Channal_class(byte Number,byte Type)
			{
				this.Name="Канал "+Number.ToString();
				this.Number=Number;
				this.Type=Type;
				Data.TrimToSize();
			}

			/// <summary>
			/// Copies ADC parameters through Dest's setters, so each is range-checked, written to
			/// Dest's module and kept only if that write succeeds. Type, Calc, Major, typecomp and
			/// the output settings are not copied.
			/// </summary>
			public void CopyTo(Channal_class Dest)
			{
				Dest.Set_typedat(this.typedat);
				Dest.Set_Sxema(this.Sxema);
				Dest.Set_Usr(this.Usr.ToString());
				Dest.Set_R0(this.R0.ToString());
				Dest.Set_Rprov(this.Rprov.ToString());
				Dest.Set_CorrPointMax(this.CorrPointMax.ToString());
				Dest.Set_CorrPointMin(this.CorrPointMin.ToString());
				Dest.Set_CorrEnable(this.CorrEnable);
				Dest.Set_Corr0(this.Corr0.ToString());
				Dest.Set_CorrDiap(this.CorrDiap.ToString());
				Dest.Set_DiapMax(this.DiapMax.ToString());
				Dest.Set_DiapMin(this.DiapMin.ToString());
				Dest.Set_CutLow(this.CutLow.ToString());
				Dest.Set_CutHi(this.CutHi.ToString());
				Dest.Set_Pcomp0(this.Pcomp0.ToString());
				Dest.Set_KvKor(this.KvKor);
				Dest.Set_LinKvKor(this.LinKvKor);
			}

		}


		/// <summary>
		/// Display text of the module type. Type is the numeric code that IsThisType compares
		/// against replies.
		/// </summary>
		public string Types="[37]MT6-01-IA6Ex";
		public ushort Type=37;
		public string VerInfo="";

		private byte pAddress=1;
		public string strAddress="1";

		/// <summary>
		/// Channal_class items, guarded by SyncRoot during load, save and delete.
		/// </summary>
		public ArrayList Channal=new ArrayList();

		/// <summary>
		/// When true, SetParamToADC sends nothing and IsThisType probes over the external protocol.
		/// </summary>
		public bool ExternalDevice;//Если прибор передаёт данные по модбас.
		public ProtocolType OutCOM_Protocol;


		public byte DInCount;
		public byte RelayCount;
		/// <summary>
		/// Bit n-1 holds relay n. SetRelayState keeps it so that each write sends every relay's
		/// state at once.
		/// </summary>
		private ushort RelayStateMass;
		public byte ADCCount;
		public byte PVICount;

		public DateTime LineOffTime=Menu.Time.GetDateTime();
		/// <summary>
		/// Counts failed writes, saturating at 200; any successful write resets it to 0.
		/// </summary>
		public byte MissingParcels=0;
		public TimeSpan MisCheckPeriod=new TimeSpan(0,5,0);
		public bool ReFreshLine=false;//повторная проверка связи: предупреждение об отключении не повторять

		public DeviceVariables ParentDevice;
		/// <summary>
		/// Name of this module's folder under Periferals, and the value each channel's path is
		/// built from.
		/// </summary>
		public int Index = 0;


		public string Get_TypeS(){return Types;}

		/// <summary>
		/// The setter also refreshes strAddress, which SetParamToADC uses in its packets.
		/// </summary>
		public byte Address
		{
			get{return pAddress;}
			set
			{
				pAddress=value;strAddress=value.ToString();
			}
		}
		public string Get_Address(){return Address.ToString();}
		/// <summary>
		/// Accepts 1..240, so for example "0" or "241" is ignored.
		/// </summary>
		public void Set_Address(string val){byte error;int n=0;
			n=StrToInt(val,out error);
			if((n>0) && (n<241) && (error==0))
				Address=(byte)n;
		}

		/// <summary>
		/// Creates a channel of the given numeric type and numbers it within that type: the third
		/// ADC channel gets Number 3 and a name ending in " 3". Types outside 0..3 keep Number =
		/// Count+1 and a generic name. LoadSettings uses "255" this way and then loads the real
		/// type. Non-numeric text makes Convert.ToByte throw.
		/// </summary>
		public void AddChannal(string Type)
		{
			byte nb,t;
			string s="";int ind=0;

			if(Type==Constants_Enums.AddNewStr)
				Type="0";

			nb=(byte)(Channal.Count+1);
			t=Convert.ToByte(Type);

			if(t<Constants_Enums.ChanName.Length)
				s=Constants_Enums.ChanName[t];
			
			switch(t)
			{
				case 0:
					ADCCount++;
					s+=" "+ADCCount.ToString();
					nb=ADCCount;
					break;
				case 1:
					DInCount++;
					s+=" "+DInCount.ToString();
					nb=DInCount;
					break;
				case 2:
					RelayCount++;
					s+=" "+RelayCount.ToString();
					nb=RelayCount;
					break;
				case 3:
					PVICount++;
					s+=" "+PVICount.ToString();
					nb=PVICount;
					break;
                default:
	                s="Канал " + nb.ToString();
		            break;
			}
			// Index is one past the highest existing Index rather than the count, so it stays
			// unique after removals. For example, indexes 1 and 4 give 5, and an empty list gives
			// 1.
			foreach(Channal_class o in Channal)
				if(o.Index>ind)
					ind=o.Index;
			ind++;
			int idx=Channal.Add(new Channal_class(nb,t));
			((Channal_class)Channal[idx]).Index=ind;
			((Channal_class)Channal[idx]).Name=s;
			((Channal_class)Channal[idx]).ParentPeriferal=this;
			Channal.TrimToSize();
		}

		/// <summary>
		/// Sets or clears one relay bit in the cached mask and sends the whole mask. Addr must be
		/// 1..16. For module types not listed below, or register-based types without MODBUS output
		/// enabled, it returns true without sending.
		/// </summary>
		public unsafe bool SetRelayState(byte Addr,bool state)
		{
		string ParamValData="";
		// Sends two bytes of the mask when more than 8 relays exist, otherwise one.
		int Count=RelayCount>8?2:1;

		ushort mask=(ushort)1;ushort rMask=RelayStateMass;

			if((Addr>16)||(Addr==0))
				return false;
			// Example: Addr 3 switched on with a mask of 0x0001 gives 0x0005.
			mask=(ushort)(mask<<(Addr-1));
			if(state==false)//выкл
				rMask=(ushort)(rMask&(~mask));
			else//вкл
				rMask=(ushort)(rMask|mask);
			
			// The cache is updated before sending, so after a failed send it still holds the
			// wanted state, and the next call resends it together with the new bit.
			RelayStateMass=rMask;
			switch(Type)
			{
				case 16480:
				case 16487:
					if((ParentDevice.ExtDevEn==1) && (ParentDevice.OutCOM_Protocol==ProtocolType.MODBUS))
					{
						byte evl;
						evl=0;
						ushort[] datal=new ushort[1];
						datal[0]=rMask;
						bool errorl=false;
						if(!ParentDevice.oCOM.WriteRegisters10(Address,1292,1,datal,ref evl))
							errorl=true;
						if(errorl)
						{
							MissingParcels++;
							if(MissingParcels>200)
								MissingParcels=200;
							Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(Name+"->Ошибка установки реле: "+ParentDevice.oCOM.DecryptError(evl),0));
							return false;
						}
						MissingParcels=0;
					}
				break;
				case 38:
                    // Hex-encodes Count bytes of the mask, starting from its first byte in memory.
                    ParentDevice.COM.HexToStr((byte*)&(rMask), ref ParamValData, Count);
                    if (!Threads.General_thread.WriteParameters(":" + Address.ToString() + ";38;000020;" + ParamValData + ";"))
                    {
                        MissingParcels++;
                        if (MissingParcels > 200)
                            MissingParcels = 200;
                        return false;
                    }
                    MissingParcels = 0;
				break;
			}
			return true;
			
		}
		/// <summary>
		/// Sends one channel parameter in hex as
		/// ":&lt;address&gt;;38;&lt;ChID&gt;&lt;ParID&gt;;&lt;hex&gt;;". For example, address 1,
		/// ChID "03" and ParID "010D" give ":1;38;03010D;...". For external or offline modules
		/// nothing is sent but true is returned, so callers store the value as if the module had
		/// accepted it.
		/// </summary>
		public unsafe bool SetParamToADC(string ChID,string ParID,byte* pHex,int len)
		{
			if((ExternalDevice==true) || (LineState==1))
				return true;

			string outdata;bool ret;
			try
			{
				outdata="";
				ParentDevice.COM.HexToStr(pHex,ref outdata,len);
                if (!Threads.General_thread.WriteParameters(":" + strAddress + ";38;" + ChID + ParID + ";" + outdata + ";"))
                {
					MissingParcels++;
					if(MissingParcels>200)
						MissingParcels=200;
					ret=false;
				}
				else
				{
					MissingParcels=0;
					ret=true;
				}
				
			}
			catch
			{
				// An exception counts as a failure but does not change MissingParcels.
				ret=false;
			}
			return ret;
				
		}
		
		/// <summary>
		/// Reads the 18 ADC parameters of each Type 0 channel and the PVIType of each Type 3
		/// channel directly into fields, bypassing the setters. Nothing is written back except a
		/// compensator type reset. Returns the number of failed reads, 0 when offline, or
		/// int.MaxValue when the first three reads of an ADC channel all fail; LoadSettings reports
		/// that as no response.
		/// </summary>
		public int GetParamsFromADC()
		{
			if(this.LineState==1)
				return 0;

			int count=0;int ret=0;byte inbata=0;double datav=0;
			// Only type-37 modules are asked for version text, which is stored in brackets.
			if(Type==37)
				VerInfo="["+Threads.General_thread.ReadParcel(":"+Address+";198;")+"]";
			foreach(Channal_class ch in Channal)
			{
				if(ch.Type==0)
				{
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0104;",ref inbata,ref datav))
					{count++;}else ch.typedat=inbata;
					
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0106;",ref inbata,ref datav))
					{count++;}else ch.Sxema=inbata;
					
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0109;",ref inbata,ref datav))
					{count++;}else ch.Usr=inbata;

					if(count==3)
						return int.MaxValue;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"010D;",ref inbata,ref datav))
					{count++;}else ch.R0=datav;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"010E;",ref inbata,ref datav))
					{count++;}else ch.Rprov=datav;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"011B;",ref inbata,ref datav))
					{count++;}else ch.CorrPointMax=datav;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"011C;",ref inbata,ref datav))
					{count++;}else ch.CorrPointMin=datav;
					// CorrEnable goes through its property, which clamps and reports an
					// out-of-range byte.
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"011E;",ref inbata,ref datav))
					{count++;}else ch.CorrEnable=inbata;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0114;",ref inbata,ref datav))
					{count++;}else ch.Corr0=datav;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"011A;",ref inbata,ref datav))
					{count++;}else ch.CorrDiap=datav;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0111;",ref inbata,ref datav))
					{count++;}else ch.DiapMax=datav;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0110;",ref inbata,ref datav))
					{count++;}else ch.DiapMin=datav;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0118;",ref inbata,ref datav))
					{count++;}else ch.CutLow=datav;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0119;",ref inbata,ref datav))
					{count++;}else ch.CutHi=datav;
					// A nonzero compensator type read from the module is reset on the module
					// through Set_typecomp.
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0105;",ref inbata,ref datav))
					{count++;}
					else if(inbata!=0)
						ch.Set_typecomp(0);
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"010F;",ref inbata,ref datav))
					{count++;}else ch.Pcomp0=datav;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0107;",ref inbata,ref datav))
					{count++;}else ch.KvKor=inbata;
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0108;",ref inbata,ref datav))
					{count++;}else ch.LinKvKor=inbata;

					if(count!=0)
						Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(Name+"."+ch.Name+"->Ошибки чтения параметров: "+count.ToString(),0));
					// Failures are summed across channels, and the per-channel counter starts
					// again at 0.
					ret+=count;count=0;
				}
				else if(ch.Type==3)
				{
					if(!Threads.General_thread.ReadParameters(":"+Address+";37;0"+ch.Number+"0102;",ref inbata,ref datav))
					{count++;}else ch.PVIType=inbata;
				}

			}
			return ret;
		}
		/// <summary>
		/// Asks the module for its type code and compares it with Type, over the external protocol
		/// or the internal link.
		/// </summary>
		public unsafe bool IsThisType()
		{
			string receivedata="",tp="";byte type=0,chAddr=0;int Cnt=0;
			ushort[] datat=null;byte evl=0;

			if(ParentDevice.COM==null)
				return false;
			if(ExternalDevice==true)
			{
				if(ParentDevice.ExtDevEn==0)
					return false;
				if(ParentDevice.OutCOM_Protocol==ProtocolType.MODBUS)
				{
					if(OutCOM_Protocol!=ProtocolType.MODBUS)
						return false;//Сам Modbus устройство других протоколов во внутренней сети не поддерживает.
					// Cnt starts at -1, so with MaxRecieveRepeated at 3, up to four requests are
					// made before giving up.
					Cnt=-1;
					do
					{
						Cnt++;
						datat=ParentDevice.oCOM.ReadRegisters04(Address,1024,1,ref evl);
					}while((evl!=0) && (Cnt<ParentDevice.COM.MaxRecieveRepeated));
					if((evl==0) && (datat!=null))
					{
						if(datat.Length>0)
						{
							if(datat[0]==Type)
								return true;
							else
								return false;
						}
					}
					else
						return false;
				}
			}
			else
			{
				Cnt=-1;
				do
				{
					Cnt++;
					// A nonzero Transmit result aborts at once, without a retry.
					if(ParentDevice.COM.Transmit(":"+Address.ToString()+";0;")!=0)
						return false;
					receivedata=ParentDevice.COM.Receive();
				}while(receivedata=="" && (Cnt<ParentDevice.COM.MaxRecieveRepeated));
				if(receivedata!="")
				{
					// A ParcelAnalize result of 0 means the reply did not parse. A reply from a
					// different address also fails the check.
					if(ParentDevice.COM.ParcelAnalize(receivedata,ref chAddr,ref tp)!=0)
					{
						if(chAddr!=Address)
							return false;
						try
						{
							type=Convert.ToByte(tp);
						}
						catch
						{
							return false;
						}
						if(type==Type)
						{
							// Type-38 modules are also checked by reading two bytes and
							// multiplying each by 8, so 2 gives 16. The check fails only when
							// neither the first matches DInCount nor the second matches
							// RelayCount.
							if(type==38)
							{
								byte value1,value2,c=0,h=0;
								Cnt=-1;
								do
								{
									Cnt++;
									ParentDevice.COM.Transmit(":"+Address.ToString()+";37;01;");

									receivedata=ParentDevice.COM.Receive();
								}while(receivedata=="" && (Cnt<ParentDevice.COM.MaxRecieveRepeated));
								
								if(receivedata=="")
									return false;
								if(ParentDevice.COM.ParcelAnalize(receivedata,ref chAddr,ref tp)==0)
									return false;
							
								if(!ParentDevice.COM.StrToHex(&c,tp,2,1))
									return false;
								value1=(byte)(c*8);
								Cnt=-1;
								do
								{
									Cnt++;
									ParentDevice.COM.Transmit(":"+Address.ToString()+";37;02;");

									receivedata=ParentDevice.COM.Receive();
								}while(receivedata=="" && (Cnt<ParentDevice.COM.MaxRecieveRepeated));
								if(receivedata=="")
									return false;
								if(ParentDevice.COM.ParcelAnalize(receivedata,ref chAddr,ref tp)==0)
									return false;
							
								if(!ParentDevice.COM.StrToHex(&h,tp,2,1))
									return false;
								value2=(byte)(h*8);

								if((value1!=DInCount) && (value2!=RelayCount))
									return false;
							}
							return true;
						}
						else
							return false;
					}
				}
				else
					return false;
				
			}
			// Reached for an external module when the parent device's protocol is not MODBUS, or
			// when the register reply is empty.
			return false;
		}


		/// <summary>
		/// Marks the module and every channel Deleted and empties the list. It locks this first and
		/// then Channal.SyncRoot.
		/// </summary>
		public void SetDeleted()
		{
			lock(this)
			{
				Deleted=true;
				lock(Channal.SyncRoot)
				{
					foreach(Channal_class ch in Channal)
						ch.Deleted=true;
					Channal.Clear();
				}
			}
		}


		/// <summary>
		/// Reads Periferal.rmt in the order SaveSettings writes it, probes the module, and then
		/// rebuilds the channels from the numbered Channals subfolders.
		/// </summary>
		public bool LoadSettings(bool ADCLoad)
		{
			string str="";StreamReader sr=null;byte count=0;int buf=0,ichain=0,error=0;
			byte b0=0,b1=0;ArrayList ar=new ArrayList();
			bool ret=true;

			string []dirs;
			string dir=Constants_Enums.PrjDir+ParentDevice.PrjName+"\\Periferals\\"+Index.ToString()+"\\";
			try
			{
				if(!Directory.Exists(dir))
				{
					return false;
				}
				if(!File.Exists(dir+"Periferal.rmt"))
				{
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Файл устройства не найден. Загрузка настроек невозможна.",0));
					return false;
				}
				sr=new StreamReader(dir+"Periferal.rmt");
				Set_Name(sr.ReadLine());
				Types=sr.ReadLine();
				str=sr.ReadLine();
				buf=StrToInt(str,out b0);
				if(b0==(byte)0)
					Type=(ushort)buf;
				Set_Address(sr.ReadLine());
				str=sr.ReadLine();
				b1=StrToByte(str,out b0);
				if(b0==(byte)0)
					DInCount=b1;
				str=sr.ReadLine();
				b1=StrToByte(str,out b0);
				if(b0==(byte)0)
					RelayCount=b1;
				str=sr.ReadLine();
				b1=StrToByte(str,out b0);
				if(b0==(byte)0)
					ADCCount=b1;
				str=sr.ReadLine();
				b1=StrToByte(str,out b0);
				if(b0==(byte)0)
					PVICount=b1;

				str=sr.ReadLine();
				b1=StrToByte(str,out b0);
				if(b0==(byte)0)
				{
					// An out-of-range protocol index is clamped to the last ComProtocolArray
					// entry.
					if(b1>=Constants_Enums.ComProtocolArray.Length)
						b1=(byte)(Constants_Enums.ComProtocolArray.Length-1);
					OutCOM_Protocol=(ProtocolType)b1;
				}

				str=sr.ReadLine();
				// A missing last line (null) leaves ExternalDevice as it was.
				if(str!=null)
				{
					if(str=="1")
						ExternalDevice=true;
					else
						ExternalDevice=false;
				}
				

				// A failed probe marks the module offline, but loading continues, so the channels
				// still exist and SetParamToADC skips the sends for them.
				if(IsThisType()==false)
				{
					LineState=1;LineOffTime=ParentDevice.Now_Time;
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(Name+"->Устройство отсутствует или установлено другого типа.",0));
				}
				
				Channal.Clear();

				if(Directory.Exists(Constants_Enums.PrjDir+ParentDevice.PrjName+"\\Periferals\\"+Index.ToString()+"\\Channals"))
				{
					dirs=Directory.GetDirectories(Constants_Enums.PrjDir+ParentDevice.PrjName+"\\Periferals\\"+Index.ToString()+"\\Channals");
					count=(byte)dirs.Length;
					lock(Channal.SyncRoot)
					{
						if(count>0)
						{
							ar.Clear();
							for(int i=0;i<count;i++)
							{
								ichain=dirs[i].LastIndexOfAny(@"\/".ToCharArray());
								if(dirs[i].Length>ichain+1)
									dirs[i]=dirs[i].Substring(ichain+1);
								// Only numeric folder names are kept. They are sorted as integers,
								// so 2 loads before 10.
								str=dirs[i];buf=StrToInt(str,out b0);
								if(b0==(byte)0)
									ar.Add(buf);
							}
							ar.Sort();
							foreach(int o in ar)
							{
								// "255" creates a placeholder channel without touching the
								// per-type counters. Its Index is then replaced by the folder
								// number so that LoadSettings reads the right folder.
								AddChannal("255");
								((Channal_class)Channal[Channal.Count-1]).Index=o;
								// The offline state is copied to each channel, and State 99 makes
								// Val show its link word.
								if(LineState==1)
								{
									((Channal_class)Channal[Channal.Count-1]).LineState=1;
									((Channal_class)Channal[Channal.Count-1]).State=99;
								}
								((Channal_class)Channal[Channal.Count-1]).LoadSettings(ADCLoad);
							}
							ar.Clear();
						}
					}
				}
				// Only internal modules are read back. With ADCLoad set, the channels skipped
				// their stored ADC lines, so these reads fill those fields.
				if(ADCLoad && (ExternalDevice==false))
				{
					error=GetParamsFromADC();
				}
				if(error==int.MaxValue)
				{
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(Name+"->Ошибка чтения параметров АЦП. Устройство не отвечает.",0));
				}
			}
			catch(Exception ex)
			{
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка загр. параметров устройства "+Name+"."+ex.Message,0));
				ret=false;
			}
			finally
			{
				if(sr!=null)
					sr.Close();
			}
			return ret;
		}
		

		/// <summary>
		/// Writes the header in the order LoadSettings reads it. With Allsettings set, each channel
		/// also saves its own file. The return value reflects only the header; channels report
		/// their failures through their own events.
		/// </summary>
		public bool SaveSettings(bool Allsettings)
		{
			StreamWriter sw=null;string dir;bool ret=true;
			

			dir=Constants_Enums.PrjDir+ParentDevice.PrjName+"\\Periferals\\"+Index.ToString()+"\\";
			try
			{
				if(!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}
				FileStream fs=File.Create(dir+"Periferal.rmt");
				sw=new StreamWriter(fs);
				sw.WriteLine(Name);
				sw.WriteLine(Types);
				sw.WriteLine(Type.ToString());
				sw.WriteLine(Address.ToString());
				sw.WriteLine(DInCount.ToString());
				sw.WriteLine(RelayCount.ToString());
				sw.WriteLine(ADCCount.ToString());
				sw.WriteLine(PVICount.ToString());

				// The protocol is written as its numeric byte, which LoadSettings clamps when
				// reading it back.
				sw.WriteLine(((byte)OutCOM_Protocol).ToString());

				if(ExternalDevice)
					sw.WriteLine("1");
				else
					sw.WriteLine("0");

				int n;
				if(Allsettings==true)
				{
					lock(Channal.SyncRoot)
					{
						for(n=0;n<Channal.Count;n++)
							((Channal_class)Channal[n]).SaveSettings();
					}
				}
				
			}
			catch(Exception ex)
			{
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка сохр. параметров устройства "+Name+"."+ex.Message,0));
				ret=false;
			}
			finally
			{
				if(sw!=null)
				{
					sw.Flush();
					sw.Close();
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Removes the module's whole folder, channel folders included. A missing folder is not
		/// treated as an error.
		/// </summary>
		public void DeleteSettings()
		{

			string dir;
			
			dir=Constants_Enums.PrjDir+ParentDevice.PrjName+"\\Periferals\\"+Index.ToString()+"\\";
			try
			{
				if(Directory.Exists(dir))
				{
					Directory.Delete(dir,true);
				}
			}
			catch(Exception ex)
			{	
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка удал. файла параметров устройства "+Name+"."+ex.Message,0));
			}
		}
	}
}
