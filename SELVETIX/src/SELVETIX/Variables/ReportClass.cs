using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Globalization;

using OpenNETCF.Drawing;
namespace SELVETIX.Variables
{
	/// <summary>
	/// Report Class
	/// </summary>
	public partial class ReportClass:SELVETIX.Variables.NamesClass
	{
		public DeviceVariables ParentDevice;
		public int Index;//Номер объекта
		public byte ReportState=Constants_Enums.Report_STATE_OFF;//Статус
		public byte ReportType=Constants_Enums.DATA_AVERAGE;//Тип данных
		public byte IntegrOn=Constants_Enums.Report_DISABLED;//интегратор включен или нет
		public byte IntegrNegFlow=Constants_Enums.Report_ENABLED;//интегратор обратный поток 
		public string Razm="";//Размерность
		public byte TimeScale=Constants_Enums.Report_HOUR;//Временной масштаб
		public string RazmInt="";//Размерность интегратора
		public TimeSpan RepPeriod=new TimeSpan(8,0,0);//период сбора и сохранения отчётов
		public byte RepPeriodID=Constants_Enums.Report_8H;//ID в массиве доступных периодов
		public TimeSpan SyncTime=new TimeSpan(8,0,0);//Синхронизация суток
		public byte SyncHour=8;//час синхронизации
		public DPenClass SyncObject;
		private bool pOnLine=false; //онлайн или нет
		public ArrayList arDB;//указатели на перья которые подключены к формуле

		public string Calc="0+0";//Формула
		public FuncCalc Func;//для вычислений
		
		// for report only
		public  DateTime onEvent = new DateTime();//дата/время начала после сброса
		public  DateTime offEvent = new DateTime();//дата/время конца

		/// <summary>
		/// Holds a running sum, not a mean. For example, samples 2, 4 and 6 give Average 12 with
		/// AveragePC 3, which is shown as 4.0000.
		/// </summary>
		public  double Average = 0f; //среднее -нужно делить на число записей !!
		public  int AveragePC = 0; // количество записей для среднего ( первая страница отчёта )
		public  double MinVal = 0f; //минимальное
		public  DateTime MinValTime = new DateTime();// дата/время минимального
		public  double MaxVal = 0f; //максимальное
		public  DateTime MaxValTime = new DateTime();// дата/время максимального
		public  double SummIntegr = 0f; //сумма интегратора
		private double LastIntegrVal = 0f; // последнее значение для интегрирования
		private DateTime LastIntegrValTime = new DateTime();// дата/время последнего значения для интегрирования
		public  int BreaksCount = 0; // счётчик перерывов (перегорания)
		
		public  int MaxDataCount =0; //максимальное количество вычислений в пределах страницы отчёта
		public  byte PageLength = 72; //длина страницы целиком
		public  int MaxPageCount = 28; //максимальное количество страниц отчёта, после чего отчёт перезаписывается с начала
		public ArrayList Data; //содержит данные отчёта
		/// <summary>
		/// возвращает статус
		/// </summary>
		/// <returns></returns>
		public byte Get_ReportState()
		{
			return ReportState;
		}
		/// <summary>
		/// возвращает строковое значение статуса
		/// </summary>
		/// <returns></returns>
		public string Getstr_ReportState()
		{
			return Constants_Enums.OnOff[ReportState];
		}
		/// <summary>
		/// устанавливает значение статуса
		/// </summary>
		/// <param name="val"></param>
		public void Set_ReportState(byte val)
		{
			// Out-of-range values are clamped to the last entry instead of being rejected. An
			// event is raised only on an actual change.
			if (val>=Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length-1);
			if (ReportState!=val){
				ReportState=val;
				if (ReportState==0) {
					Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Отчёт "+Name+" выключен",Constants_Enums.MAINEVT));
				} else {
					Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Отчёт "+Name+" включен",Constants_Enums.MAINEVT));
				}
			}
		}
		/// <summary>
		/// возвращает тип отчёта
		/// </summary>
		/// <returns></returns>
		public byte Get_ReportType()
		{
			return ReportType;
		}
		/// <summary>
		/// возвращает строковое значение типа отчёта
		/// </summary>
		/// <returns></returns>
		public string Getstr_ReportType()
		{
			return Constants_Enums.ReportType[ReportType];
		}

		/// <summary>
		/// возвращает статус интегратора
		/// </summary>
		/// <returns></returns>
		public byte Get_IntegrOn()
		{
			return IntegrOn;
		}
		/// <summary>
		/// возвращает строковое значение статуса интегратора
		/// </summary>
		/// <returns></returns>
		public string Getstr_IntegrOn()
		{
			return Constants_Enums.OnOff[IntegrOn];
		}
		/// <summary>
		/// устанавливает значение статуса
		/// </summary>
		/// <param name="val"></param>
		public void Set_IntegrOn(byte val)
		{
			if (val>=Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length-1);
			if (IntegrOn!=val){
				IntegrOn=val;
				if (IntegrOn==0) {
					Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Отчёт "+Name+"->интегратор выключен",Constants_Enums.MAINEVT));
				}
				else {
					Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Отчёт "+Name+"->интегратор включен",Constants_Enums.MAINEVT));
				}
			}
		}
		/// <summary>
		/// возвращает статус интегратора
		/// </summary>
		/// <returns></returns>
		public byte Get_IntegrNegFlow()
		{
			return IntegrNegFlow;
		}
		/// <summary>
		/// возвращает строковое значение статуса интегратора
		/// </summary>
		/// <returns></returns>
		public string Getstr_IntegrNegFlow()
		{
			return Constants_Enums.OnOff[IntegrNegFlow];
		}
		/// <summary>
		/// устанавливает значение статуса
		/// </summary>
		/// <param name="val"></param>
		public void Set_IntegrNegFlow(byte val)
		{
			if (val>=Constants_Enums.OnOff.Length) val=(byte)(Constants_Enums.OnOff.Length-1);
			if (IntegrNegFlow!=val){
				IntegrNegFlow=val;
				if (IntegrNegFlow==0) {
					Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Отчёт "+Name+"->обратный поток интегратора запрещён",Constants_Enums.MAINEVT));
				}
				else {
					Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Отчёт "+Name+"->обратный поток интегратора разрешён",Constants_Enums.MAINEVT));
				}
			}
		}
		/// <summary>
		/// возвращает размерность
		/// </summary>
		/// <returns></returns>
		public string Get_Razm()
		{
			return Razm;
		}
		/// <summary>
		/// устанавливает размерность
		/// </summary>
		/// <param name="val"></param>
		public void Set_Razm(string val)
		{
			// An empty string is ignored, so a blank line in the settings file keeps the previous
			// unit.
			if (val.Length>0){
				Razm=val;
			}
		}
		/// <summary>
		/// возвращает временной масштаб
		/// </summary>
		/// <returns></returns>
		public byte Get_TimeScale()
		{
			return TimeScale;
		}
		/// <summary>
		/// возвращает строковое значение типа отчёта
		/// </summary>
		/// <returns></returns>
		public string Getstr_TimeScale()
		{
			return Constants_Enums.TimeScale[TimeScale];
		}

		/// <summary>
		/// устанавливает временной масштаб
		/// </summary>
		/// <param name="val"></param>
		public void Set_TimeScale(byte val)
		{
			if (val>=Constants_Enums.TimeScale.Length) val=(byte)(Constants_Enums.TimeScale.Length-1);
			if (TimeScale!=val){
				TimeScale=val;
				Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Отчёт "+Name+"->изменён масштаб по оси времени",Constants_Enums.MAINEVT));
			}
		}
		/// <summary>
		/// возвращает размерность
		/// </summary>
		/// <returns></returns>
		public string Get_RazmInt()
		{
			return RazmInt;
		}
		/// <summary>
		/// устанавливает размерность
		/// </summary>
		/// <param name="val"></param>
		public void Set_RazmInt(string val)
		{
			if (val.Length>0){
				RazmInt=val;
			}
		}

		/// <summary>
		/// возвращает id периода отчётов
		/// </summary>
		/// <returns></returns>
		public byte Get_RepPeriod()
		{
			return RepPeriodID;
		}
		/// <summary>
		/// возвращает строковое значение периода отчётов в часах
		/// </summary>
		/// <returns></returns>
		public string Getstr_RepPeriod()
		{
			return Constants_Enums.RepPeriod[RepPeriodID];
		}
		/// <summary>
		/// устанавливает период отчётов в часах
		/// </summary>
		/// <param name="val"></param>
		public void Set_RepPeriod(byte val)
		{
			if (val>=Constants_Enums.RepPeriod.Length) val=(byte)(Constants_Enums.RepPeriod.Length-1);
			byte val_new=val;
			if (RepPeriodID!=val_new){
				lock(this){
					// Indexed by RepPeriodID, so the entries must match the order of
					// Constants_Enums.RepPeriod.
					double[] RepPRR={1,2,3,4,6,8,12};
					RepPeriod=TimeSpan.FromHours(RepPRR[val_new]);
					if (ReportType==Constants_Enums.DATA_OLD_MONTH){
						//если действует
						try{
							// Moves the end of an open DATA_OLD_MONTH period by the change in
							// length. For example, going from 8 h to 3 h ends the period 5 hours
							// earlier. This must run before RepPeriodID is overwritten, because it
							// reads the old ID. The catch swallows the out-of-range error that Add
							// or Subtract throws near MinValue or MaxValue.
							if(RepPeriodID>val_new){
								offEvent=offEvent.Subtract(TimeSpan.FromHours(RepPRR[RepPeriodID]-RepPRR[val_new]));
							}else{
								offEvent=offEvent.Add(TimeSpan.FromHours(RepPRR[val_new]-RepPRR[RepPeriodID]));
							}
						}catch{}
					}
					RepPeriodID=val_new;
				}
			}
		}
		/// <summary>
		/// возвращает смещение суток для отчётов в часах
		/// </summary>
		/// <returns></returns>
		public string Get_SyncTime()
		{
			return SyncHour.ToString()+":00";
		}
		/// <summary>
		/// устанавливает смещение суток для отчётов в часах
		/// </summary>
		/// <param name="val"></param>
		public void Set_SyncTime(string val)
		{
			byte ost=0;
			byte tmp=0;
			tmp=StrToByte(val,out ost);
			// A value is accepted only when the second output of StrToByte is zero and the hour is
			// 0–23. Anything else keeps the current sync hour.
			if (tmp>=0&&tmp<24&&ost==0){
				if (SyncHour!=tmp){
					lock(this){
						SyncTime=TimeSpan.FromHours(tmp);
						SyncHour=tmp;
					}
				}
			}
		}
		/// <summary>
		/// добавляет объект синхронизации к указанному отчёту
		/// </summary>
		/// <param name="i"></param>
		/// <param name="j"></param>
		public void AddSyncObject(int i,int j)
		{
			int ind=-1;
			lock(this){
				if (j<0||i<0) return;
				SyncObject=new DPenClass(i,j);
				// Keeps only the text after the first '|'. If '|' is the last character, the name
				// is left unchanged.
				ind=SyncObject.Name.IndexOf('|');
				if (ind!=-1&&ind+1<SyncObject.Name.Length) SyncObject.Name=SyncObject.Name.Substring(ind+1);
			}
		}

		/// <summary>
		/// возвращает строковое значение объекта синхронизации
		/// </summary>
		/// <returns></returns>
		public string Get_strSyncObject()
		{
			if (SyncObject!=null) return SyncObject.Name;
			return "";
		}

		/// <summary>
		/// возвращает OnLine
		/// </summary>
		///<returns></returns>
		public bool OnLine
		{
			get{return pOnLine;}
			set{
				if (value!=pOnLine){
					if (ReportType==Constants_Enums.DATA_AVERAGE){
						if (value){
							//сбрасываем все данные
							bool BadResult=false;
							double res=0f;
							res=Func.GetFuncResult(out BadResult);
							// If the formula fails at the start of a period, the old average,
							// minimum and maximum are kept, while the integrator and break counter
							// are still reset.
							if (!BadResult){
								State=Constants_Enums.OK;
								Value=res;
								Average = Value;
								AveragePC = 1;
								MinVal = Value;
								MaxValTime = MinValTime = ParentDevice.Now_Time;
								MaxVal = Value;
							}
							SummIntegr = 0f;
							LastIntegrVal = 0f;
							onEvent = LastIntegrValTime = ParentDevice.Now_Time;
							// An average period has no fixed end. It stays open until OnLine turns
							// false, which closes and saves it.
							offEvent = System.DateTime.MaxValue;
							BreaksCount = 0;
							SaveReport(true);
						}else{
							//закрываем отчёт
							offEvent=ParentDevice.Now_Time;
							SaveReport(false);
						}
					}else{
						// For period-based reports, every offline-to-online transition counts as a
						// break.
						if (value) BreaksCount ++;
					}
					// pOnLine changes only after SaveReport, so the save runs while OnLine still
					// reports the previous state.
					pOnLine=value;
				}
			}
		}
	
			/// <summary>
		/// возвращает формулу
		/// </summary>
		/// <returns></returns>
		public string Get_Calc()
		{
			return Calc;
		}
		/// <summary>
		/// устанавливает формулу
		/// </summary>
		/// <param name="val"></param>
		public void Set_Calc(string val)
		{
			if (val.Length>0){lock(this){
				Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs(Name+"->Изменена формула отчёта: "+Calc+" >> "+val,Constants_Enums.MAINEVT));
				Calc=val;
				Func.Function=val;}
			}
		}

		/// <summary>
		/// возвращает мгновенное значение
		/// </summary>
		/// <returns></returns>
		public double Value
		{
			get{return pValue;}
			set{
				if (pValue!=value){
					pValue=value;
				}
			}
		}
		/// <summary>
		/// возвращает строковое значение мгновенного состояния
		/// </summary>
		/// <returns></returns>
		public string Getstr_Value()
		{
			if (OnLine)
				return Value.ToString("#0.0000")+" "+Razm;
			else return "--- "+Razm;
		}
		/// <summary>
		/// возвращает строковое значение времени события
		/// </summary>
		/// <returns></returns>
		public string Getstr_onEvent()
		{
			if (OnLine)
				return onEvent.ToString("dd.MM.yyyy",CultureInfo.InvariantCulture)+" "+onEvent.ToString("T",CultureInfo.InvariantCulture);
			else return "-.-.- -:-:-";
		}
		/// <summary>
		/// возвращает строковое значение времени события
		/// </summary>
		/// <returns></returns>
		public string Getstr_offEvent()
		{
			// Average reports show no end time, because theirs is MaxValue while open.
			if (ReportType>Constants_Enums.DATA_AVERAGE&&OnLine)
				return offEvent.ToString("dd.MM.yyyy",CultureInfo.InvariantCulture)+" "+offEvent.ToString("T",CultureInfo.InvariantCulture);
			else return "-.-.- -:-:-";
		}
		/// <summary>
		/// возвращает строковое значение среднего
		/// </summary>
		/// <returns></returns>
		public string Getstr_Average()
		{
			if (OnLine)
				if (AveragePC>0) return (Average/(double)AveragePC).ToString("#0.0000")+" "+Razm;
				else return "---";
			else return "--- "+Razm;
		}
		/// <summary>
		/// возвращает строковое значение минимума
		/// </summary>
		/// <returns></returns>
		public string Getstr_MinVal()
		{
			if (OnLine)
				return MinVal.ToString("#0.0000")+" "+Razm;
			else return "--- "+Razm;
		}
		/// <summary>
		/// возвращает строковое значение максимума
		/// </summary>
		/// <returns></returns>
		public string Getstr_MaxVal()
		{
			if (OnLine)
				return MaxVal.ToString("#0.0000")+" "+Razm;
			else return "--- "+Razm;
		}
		/// <summary>
		/// возвращает строковое значение суммы интегратора с размерностью
		/// </summary>
		/// <returns></returns>
		public string Getstr_SummIntegr()
		{
			if (OnLine)
				return SummIntegr.ToString("#0.0000")+" "+RazmInt;
			else return "--- "+RazmInt;
		}
		/// <summary>
		/// обновляет данные отчёта
		/// </summary>
		public void RefreshReport()
		{

			bool BadResult=false;
			double res=0f;
			if (ReportState==Constants_Enums.Report_STATE_ON){
				lock(this){
					// Period-based reports are online whenever the report is on. Average reports
					// are online only while the sync object exists and its value is above zero.
					if (ReportType>Constants_Enums.DATA_AVERAGE){
						OnLine=true;
					}else{
						if (SyncObject!=null){
							if (SyncObject.GetNamesObject()!=null){
								if (SyncObject.GetNamesObject().pValue>0) OnLine=true;
								else OnLine=false;
							}else OnLine=false;
						}else OnLine=false;
					}
					if (OnLine){
						res=Func.GetFuncResult(out BadResult);
						if (BadResult){
							// An error event is raised only when the error code changes, so a
							// persisting error is reported once. Codes below 100 are classed as
							// formula errors, and the others as value errors.
							if (State!=Func.LastErrorCode){//если ошибка произошла
								State=Func.LastErrorCode;
								int evt;
								if (State<100) evt=Constants_Enums.FUNCCALC;
								else evt=Constants_Enums.VALUE;
								Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Отчёт "+Name+"->"+Func.LastError,evt));
							}
						}else{
							State=Constants_Enums.OK;
							// On error Value keeps the last good result, and the statistics below
							// skip the sample because State is not OK.
							Value=res;
						}
						DateTime now=ParentDevice.Now_Time;
						// A sample outside [onEvent, offEvent] starts a new period. Average
						// reports are excluded here because offEvent is MaxValue while they are
						// open. On the very first pass both times are the default value, so the
						// check fires but nothing is saved.
						if (now<onEvent||now>offEvent){
							if (ReportType!=Constants_Enums.DATA_AVERAGE){
								// The previous period is saved only if one was actually set up,
								// meaning onEvent and offEvent differ.
								if (onEvent!=offEvent) SaveReport(false);//сохраняем
								Average = Value;
								AveragePC = 1;
								MinVal = Value;
								MinValTime = now;
								MaxVal = Value;
								MaxValTime = now;
								SummIntegr = 0f;
								LastIntegrVal = 0f;
								LastIntegrValTime = now;
								BreaksCount = 0;
								DateTime ev=now;
								onEvent = ev;
								DateTime ofev = ev.Date.Add(SyncTime);
								switch (ReportType){
									case Constants_Enums.DATA_OLD_MONTH://Архив месяца
										// Next boundary on a grid of RepPeriod steps anchored at
										// today's SyncTime. With sync at 8:00 and a 3 h period,
										// 03:00 gives 05:00, 05:30 gives 08:00 and 10:00 gives
										// 11:00. A time exactly on a boundary moves on to the next
										// one.
										if (ev < ofev)
										{
											while (ev < ofev.Subtract(RepPeriod))ofev = ofev.Subtract(RepPeriod);
										}
										else
										{
											while (ev >= ofev)ofev = ofev.Add(RepPeriod);
										}
										offEvent = ofev;
										break;
									case Constants_Enums.DATA_SUMMARY://Суточный-вычисляется от заданного времени
										// Next occurrence of the sync hour. With sync at 8:00,
										// 07:00 ends today at 08:00 and 09:00 ends tomorrow at
										// 08:00.
										if (ev >= ofev)
										{
											offEvent = ofev.AddDays(1);
										}
										else
										{
											offEvent = ofev;
										}
										break;
									case Constants_Enums.DATA_SUMMARY_MONTH://Месячный
										// The period ends at the first of the month at the sync
										// hour. Before that moment on the 1st, the period ends the
										// same day; otherwise it ends on the 1st of next month.
										ofev = new DateTime(ofev.Year,ofev.Month,1);
										ofev=ofev.Add(SyncTime);
										if (ev>=ofev)
										{
											offEvent = ofev.AddMonths(1);
										}
										else
										{
											offEvent = ofev;
										}
										break;
									case Constants_Enums.DATA_SUMMARY_YEAR://Годовой
										// Same rule as the month case, anchored on 1 January.
										ofev = new DateTime(ofev.Year,1,1);
										ofev=ofev.Add(SyncTime);
										if (ev>=ofev){
											offEvent = ofev.AddYears(1);
										}else{
											offEvent = ofev;
										}
										break;
								}
								SaveReport(true);//сохраняем
								// Returning here keeps the sample that seeded the new period from
								// being counted a second time below.
								return;
							}
						}
						//если действительное значение
						if (State==Constants_Enums.OK) {
							//вычисляемые значения
							Average +=Value;
							AveragePC ++;
							// Strict comparisons keep the earliest time when an extreme value
							// repeats.
							if (Value<MinVal){
								MinVal=Value;
								MinValTime = now;
							}
							if (Value>MaxVal){
								MaxVal=Value;
								MaxValTime = now;
							}
							//если интегратор
							if (IntegrOn==Constants_Enums.Report_ENABLED){
								// When negative flow is disabled, a negative value skips the whole
								// block, LastIntegrValTime included. The next accepted sample then
								// multiplies the last accepted value by the entire gap.
								if (IntegrNegFlow==Constants_Enums.Report_ENABLED||Value>=0){
									double mult=0f;
									// Only 0, 1 and 2 are handled. Any other TimeScale leaves mult
									// at 0, so nothing is integrated.
									switch (TimeScale){
										case 0://час
											mult=now.Subtract(LastIntegrValTime).TotalHours;
											break;
										case 1://минута
											mult=now.Subtract(LastIntegrValTime).TotalMinutes;
											break;
										case 2://секунда
											mult=now.Subtract(LastIntegrValTime).TotalSeconds;
											break;
									}
									// Rectangle rule on the previous sample: the last accepted
									// value is multiplied by the time elapsed since it was taken,
									// in the unit chosen by TimeScale. For example, with a
									// previous value of 10, a 30 minute gap and TimeScale 0
									// (hours), 5 is added. After a reset LastIntegrVal is 0, so
									// the first sample adds nothing.
									SummIntegr+=LastIntegrVal*mult;
									LastIntegrVal=Value;
                                    LastIntegrValTime = now;
                                    
								}
							}
						}
					}
				}
			}else{
				OnLine=false;
			}

		}

		/// <summary>
		/// добавляет данные
		/// </summary>
		/// <param name="i"></param>
		/// <param name="j"></param>
		public void AddData(int i,int j)
		{
			lock(this){
				if (i<0||i>=ParentDevice.Pen.Count) return;
				Data.Add(ParentDevice.Pen[i]);
				// Parameters are named by position after the add, so the Nth data channel is D1,
				// D2 … DN in the formula.
				Func.AddParam("D"+Data.Count.ToString(),(NamesClass)ParentDevice.Pen[i]);
			}
		}
		public void RemoveDataAt(int index)
		{
			lock(this){
				Func.DelParam(index);
				if (index>=Data.Count) return;
				Data.RemoveAt(index);
			}
		}
		#region IO

		/// <summary>
		/// загружает настройки из файла
		/// </summary>
		public bool LoadSettings()
		{
			string s="";
			StreamReader sr=null;
			StreamReader srd=null;
			FileStream fs=null;
			byte tmp=0;
			byte val=0;
			int pindex=0;
			// Despite the name this is a directory. Report.rmt and the PenData subdirectory sit
			// inside it.
			string settingsfile=Constants_Enums.PrjDir+ParentDevice.PrjName+"\\Reports\\"+Index.ToString();//имя файла с настройками модуля
			bool result=true;
			int test;
			try{
                
				if (Directory.Exists(settingsfile)){
					if (File.Exists(settingsfile+"\\Report.rmt")){
						sr=new StreamReader(settingsfile+"\\Report.rmt");
						// Lines are read in exactly the order SaveSettings writes them. At end of
						// file ReadLine returns null, and the following Set_ call throws into the
						// catch below.
						Set_Name(sr.ReadLine());
						
						Set_Calc(sr.ReadLine());
						s=sr.ReadLine();
						val=StrToByte(s,out tmp);
						if (tmp==0){
							Set_ReportState(val);
						}
						s=sr.ReadLine();
						val=StrToByte(s,out tmp);
						if (tmp==0){
							Set_ReportType(val);
						}
						s=sr.ReadLine();
						val=StrToByte(s,out tmp);
						if (tmp==0){
							Set_IntegrOn(val);
						}
						s=sr.ReadLine();
						val=StrToByte(s,out tmp);
						if (tmp==0){
							Set_IntegrNegFlow(val);
						}
						Set_Razm(sr.ReadLine());
						s=sr.ReadLine();
						val=StrToByte(s,out tmp);
						if (tmp==0){
							Set_TimeScale(val);
						}
						Set_RazmInt(sr.ReadLine());
						s=sr.ReadLine();
						val=StrToByte(s,out tmp);
						if (tmp==0){
							Set_RepPeriod(val);
						}
						Set_SyncTime(sr.ReadLine());
						if (Directory.Exists(Constants_Enums.PrjDir+ParentDevice.PrjName+"\\Reports\\"+Index.ToString()+"\\DPenData\\SyncObject")){
							SyncObject=new DPenClass();
							SyncObject.LoadSettings(Constants_Enums.PrjDir+ParentDevice.PrjName+"\\Reports\\"+Index.ToString()+"\\DPenData\\SyncObject");
						}
						Data.Clear();
						// загрузка перьев в массив отчёта
						
						if (Directory.Exists(settingsfile+"\\PenData")){
							if (File.Exists(settingsfile+"\\PenData\\PenArray.rmt")){
								srd=new StreamReader(settingsfile+"\\PenData\\PenArray.rmt");
								s=srd.ReadLine();
								while(s!=null){
									// The file holds one pen Index per line, matched against
									// PenClass.Index rather than list position. Unmatched indexes
									// are skipped, so the remaining channels are numbered D1, D2 …
									// without gaps.
									pindex=StrToInt(s,out tmp);
									if (tmp==0){
										lock(MainForm.MForm.Device.Pen.SyncRoot){
											foreach(PenClass p in MainForm.MForm.Device.Pen){
												if (pindex==p.Index){
													Data.Add(p);
													Func.AddParam("D"+Data.Count.ToString(),(NamesClass)p);
													break;
												}
											}
										}
									}
									s=srd.ReadLine();
								}
							} else {
								Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Файл массива перьев отчёта не найден.",Constants_Enums.ERROR));
								// Settings read so far stay applied, but the stored report state
								// is not loaded.
								return false;
							}
						}
						Data.TrimToSize();
						test=0;
						// Report pages live on the storage card, separate from the settings
						// directory.
						settingsfile="\\Storage Card\\Reports\\"+ParentDevice.PrjName+"\\"+Index.ToString();
						if (File.Exists(settingsfile+"\\Report.rmt")){
							fs=new FileStream(settingsfile+"\\Report.rmt",FileMode.Open,FileAccess.Read);
							// Number of whole pages. For example, 200 bytes with PageLength 72
							// gives 2 pages, so the last page index is 1.
							if (fs==null) test=0; else test=(int)Math.Floor((double)fs.Length/(double)PageLength);
							ReadReport(test - 1,ref onEvent,ref offEvent,ref Average,ref AveragePC,ref MaxVal,ref MaxValTime,ref MinVal,ref MinValTime,ref SummIntegr,ref BreaksCount);
						}
					} else {
						Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Файл отчёта не найден. Загрузка настроек невозможна.",Constants_Enums.ERROR));
						return false;
					}
				} else return false;
			}catch (Exception e){
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка загр. параметров отчёта "+Name+"."+e.Message,Constants_Enums.ERROR));
				result=false;
			}finally{
				if (sr!=null) sr.Close();
				if (srd!=null) srd.Close();
				if (fs!=null) fs.Close();
			}
			return result;
		}

		/// <summary>
		/// сохраняет настройки в файл
		/// </summary>
		public bool SaveSettings()
		{
			string settingsfile=Constants_Enums.PrjDir+ParentDevice.PrjName+"\\Reports\\"+Index.ToString();//имя файла с настройками
			StreamWriter sw=null;
			StreamWriter swd=null;
			bool result=true;
			try{
				if (!Directory.Exists(settingsfile)){
					Directory.CreateDirectory(settingsfile);
				}
				// File.Create truncates, so the whole settings file is rewritten on every save.
				FileStream fl=File.Create(settingsfile+"\\Report.rmt");
				sw=new StreamWriter(fl);
				sw.WriteLine(Name);
				sw.WriteLine(Calc);
				sw.WriteLine(ReportState.ToString());
				sw.WriteLine(ReportType.ToString());
				sw.WriteLine(IntegrOn.ToString());
				sw.WriteLine(IntegrNegFlow.ToString());
				sw.WriteLine(Razm);
				sw.WriteLine(TimeScale.ToString());
				sw.WriteLine(RazmInt);
				sw.WriteLine(RepPeriodID.ToString());
				// Only the hour is stored. Set_SyncTime rebuilds SyncTime from it on load.
				sw.WriteLine(SyncHour.ToString());
				settingsfile=settingsfile+"\\PenData";
				if (!Directory.Exists(settingsfile)){
					Directory.CreateDirectory(settingsfile);
				}
				FileStream fld=File.Create(settingsfile+"\\PenArray.rmt");
				swd=new StreamWriter(fld);
				foreach(object p in Data){
					swd.WriteLine(((PenClass)p).Index.ToString());
				}
				if (SyncObject!=null){
					settingsfile=Constants_Enums.PrjDir+ParentDevice.PrjName+"\\Reports\\"+Index.ToString()+"\\DPenData";
					if (!Directory.Exists(settingsfile)){
						Directory.CreateDirectory(settingsfile);
					}
					SyncObject.SaveSettings(settingsfile+"\\SyncObject");
				}
			}catch (Exception e){
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка сохр. параметров отчёта "+Name+"."+e.Message,Constants_Enums.ERROR));
				result=false;
			}finally{
				if (sw!=null){
					sw.Flush();
					sw.Close();
				}
				if (swd!=null){
					swd.Flush();
					swd.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// удаляет файл настроек
		/// </summary>
		public void DeleteSettings()
		{
			string settingsfile=Constants_Enums.PrjDir+ParentDevice.PrjName+"\\Reports\\"+Index.ToString();
			try{
				if (Directory.Exists(settingsfile)){
					Directory.Delete(settingsfile,true);
				}
				settingsfile="\\Storage Card\\Reports\\"+ParentDevice.PrjName+"\\"+Index.ToString();
				if (Directory.Exists(settingsfile)){
					Directory.Delete(settingsfile,true);
				}
			}catch (Exception e){
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка удал. файла параметров отчёта "+Name+"."+e.Message,Constants_Enums.ERROR));
			}
		}
		#endregion
		#region DELETE REPORT'S DATA's

		/// <summary>
		/// удаляет данные из файла отчёта (путём переноса)
		/// </summary>
		/// <param name="FileIndex">Номер страницы</param>
		public void DelReport(long FileIndex)
		{
			FileStream fsrep=null;//исх
			FileStream wfsrep=null;
			bool restore=false;
			string settingsfile="\\Storage Card\\Reports\\"+ParentDevice.PrjName+"\\"+Index.ToString();
			lock(this){
				try{
					if (File.Exists(settingsfile+"\\Report.rmt")){
						//переименовываем
						File.Move(settingsfile+"\\Report.rmt",settingsfile+"\\Report.old");
						fsrep=new FileStream(settingsfile+"\\Report.old",FileMode.Open,FileAccess.Read);
						if (fsrep==null) {
							// rename back
							File.Move(settingsfile+"\\Report.old",settingsfile+"\\Report.rmt");
							return;
						}
						if (fsrep.Length>PageLength){
							// For example, 216 bytes, PageLength 72 and FileIndex 1 copy bytes 0–71
							// and 144–215, writing 144 bytes.
							long pagepos=FileIndex*PageLength;
							if (fsrep.Length>=pagepos+PageLength&&fsrep.Length<1000000L){
								wfsrep=new FileStream(settingsfile+"\\Report.rmt",FileMode.Create,FileAccess.Write);
								if (wfsrep==null) {
									if (fsrep!=null) fsrep.Close();
									File.Move(settingsfile+"\\Report.old",settingsfile+"\\Report.rmt");
									return;
								}
								fsrep.Seek(0,SeekOrigin.Begin);
								byte[] arrAllBytes=new byte[fsrep.Length];
								fsrep.Read(arrAllBytes,0,arrAllBytes.Length);
								byte[] BytesBeforeEndPage=new byte[fsrep.Length-PageLength];
								long x=0;
								for (long i=0;i<arrAllBytes.Length;i++){
									// Jumps over the page being deleted. The output buffer is
									// exactly one page shorter than the input.
									if (i==pagepos) i=i+PageLength;
									if (i>=arrAllBytes.Length) break;
									BytesBeforeEndPage[x]=arrAllBytes[i];
									x ++;
								}
								wfsrep.Write(BytesBeforeEndPage,0, BytesBeforeEndPage.Length);
								wfsrep.Flush();
							} else restore=true;
						} else if (FileIndex!=0) restore=true;
					}
				}catch(Exception e){
					restore=true;
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка удаления страницы "+FileIndex.ToString()+" отчёта "+Name+"."+e.Message,Constants_Enums.ERROR));
				}finally{
					if (fsrep!=null) fsrep.Close();
					if (wfsrep!=null) {
                        wfsrep.Flush();
                        wfsrep.Close();
					}
					if (restore&&File.Exists(settingsfile+"\\Report.old")){
						File.Delete(settingsfile+"\\Report.rmt");
						File.Move(settingsfile+"\\Report.old",settingsfile+"\\Report.rmt");
					}
					// Report.old is removed on every path; when no replacement was written it is moved back first.
					File.Delete(settingsfile+"\\Report.old");
				}
			}
		}

		/// <summary>
		/// полностью удаляет данные файла отчёта
		/// </summary>
		public void DelAllReport()
		{
			// Only the report pages on the storage card are removed. DeleteSettings removes both
			// the settings and the pages.
			string settingsfile="\\Storage Card\\Reports\\"+ParentDevice.PrjName+"\\"+Index.ToString();
			lock(this){
				try{
					if (Directory.Exists(settingsfile)){
						Directory.Delete(settingsfile,true);
					}
				}catch(Exception e){
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка удаления страниц отчёта "+Name+"."+e.Message,Constants_Enums.ERROR));
				}
			}
		}
		#endregion	
	}
}
