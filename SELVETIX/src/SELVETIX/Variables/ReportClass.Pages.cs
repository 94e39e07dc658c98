using System;
using System.Collections;
using System.IO;

namespace SELVETIX.Variables
{
	/// <summary>
	/// Report pages: \Storage Card\Reports\PrjName\Index\Report.rmt holds PageLength-byte pages,
	/// oldest first; the last page is the running report. A page is written with BinaryWriter in
	/// ReadReport's order: onEvent, offEvent (Ticks), Average, AveragePC, MaxVal, MaxValTime,
	/// MinVal, MinValTime, SummIntegr, BreaksCount.
	/// </summary>
	public partial class ReportClass
	{
		public ReportClass(DeviceVariables ParentDevice,string name)
		{
			Name=name;
			this.ParentDevice=ParentDevice;
			MaxDataCount=ParentDevice.MaxDataCount;
			Data=new ArrayList();
			Func=new FuncCalc();
			Func.Function=Calc;
		}

		/// <summary>
		/// устанавливает тип отчёта
		/// </summary>
		/// <param name="val"></param>
		public void Set_ReportType(byte val)
		{
			if (val>=Constants_Enums.ReportType.Length) val=(byte)(Constants_Enums.ReportType.Length-1);
			if (ReportType!=val){
				lock(this){
					// The running page is closed now; with onEvent equal to offEvent the next
					// RefreshReport opens a page of the new type without saving the old one again.
					if (pOnLine){
						offEvent=ParentDevice.Now_Time;
						SaveReport(false);
						pOnLine=false;
					}
					ReportType=val;
					onEvent=offEvent;
				}
				Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Отчёт "+Name+"->изменён тип отчёта",Constants_Enums.MAINEVT));
			}
		}

		/// <summary>
		/// записывает текущую страницу отчёта: NewPage - в новую страницу в конце файла, иначе
		/// поверх последней. После MaxPageCount страниц удаляется самая старая. Без открытой
		/// страницы (onEvent равно offEvent) поверх последней не пишется ничего.
		/// </summary>
		public bool SaveReport(bool NewPage)
		{
			if (!NewPage&&onEvent==offEvent) return true;
			string settingsfile="\\Storage Card\\Reports\\"+ParentDevice.PrjName+"\\"+Index.ToString();
			FileStream fs=null;
			lock(this){
				try{
					if (!Directory.Exists(settingsfile)){
						Directory.CreateDirectory(settingsfile);
					}
					if (NewPage&&File.Exists(settingsfile+"\\Report.rmt")){
						if (new FileInfo(settingsfile+"\\Report.rmt").Length/PageLength>=MaxPageCount) DelReport(0);
					}
					fs=new FileStream(settingsfile+"\\Report.rmt",FileMode.OpenOrCreate,FileAccess.Write);
					long page=fs.Length/PageLength;
					if (!NewPage&&page>0) page--;
					fs.Seek(page*PageLength,SeekOrigin.Begin);
					BinaryWriter bw=new BinaryWriter(fs);
					bw.Write(onEvent.Ticks);
					bw.Write(offEvent.Ticks);
					bw.Write(Average);
					bw.Write(AveragePC);
					bw.Write(MaxVal);
					bw.Write(MaxValTime.Ticks);
					bw.Write(MinVal);
					bw.Write(MinValTime.Ticks);
					bw.Write(SummIntegr);
					bw.Write(BreaksCount);
					bw.Flush();
				}catch (Exception e){
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка сохранения страницы отчёта "+Name+"."+e.Message,Constants_Enums.ERROR));
					return false;
				}finally{
					if (fs!=null) fs.Close();
				}
			}
			return true;
		}

		/// <summary>
		/// читает страницу отчёта с номером PageIndex (с 0); false, если её нет
		/// </summary>
		public bool ReadReport(long PageIndex,ref DateTime onEvent,ref DateTime offEvent,ref double Average,ref int AveragePC,ref double MaxVal,ref DateTime MaxValTime,ref double MinVal,ref DateTime MinValTime,ref double SummIntegr,ref int BreaksCount)
		{
			string settingsfile="\\Storage Card\\Reports\\"+ParentDevice.PrjName+"\\"+Index.ToString()+"\\Report.rmt";
			FileStream fs=null;
			lock(this){
				try{
					if (!File.Exists(settingsfile)) return false;
					fs=new FileStream(settingsfile,FileMode.Open,FileAccess.Read);
					if (PageIndex<0||(PageIndex+1)*PageLength>fs.Length) return false;
					fs.Seek(PageIndex*PageLength,SeekOrigin.Begin);
					BinaryReader br=new BinaryReader(fs);
					onEvent=new DateTime(br.ReadInt64());
					offEvent=new DateTime(br.ReadInt64());
					Average=br.ReadDouble();
					AveragePC=br.ReadInt32();
					MaxVal=br.ReadDouble();
					MaxValTime=new DateTime(br.ReadInt64());
					MinVal=br.ReadDouble();
					MinValTime=new DateTime(br.ReadInt64());
					SummIntegr=br.ReadDouble();
					BreaksCount=br.ReadInt32();
					return true;
				}catch (Exception e){
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка чтения страницы "+PageIndex.ToString()+" отчёта "+Name+"."+e.Message,Constants_Enums.ERROR));
					return false;
				}finally{
					if (fs!=null) fs.Close();
				}
			}
		}
	}
}
