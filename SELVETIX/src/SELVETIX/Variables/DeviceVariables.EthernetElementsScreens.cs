/*
 * Holds the network-settings accessors and the screen, pen, event and report management of the
 * device model, which is one part of a partial class. The text setters parse operator input,
 * report bad input through Constants_Enums.SetErrorEvent, and push a value to NetAdapter only when
 * it differs from the current one. The Add* methods lock the target list, give the new item an
 * Index one above the largest present, and announce the addition. Test mode replaces the Screen
 * list with generated histogram screens and restores it afterwards, and ShowScreen sets up the
 * control panel before the selected screen draws itself.
 */
namespace SELVETIX.Variables
{
	using System;
	using System.Windows.Forms;

	public partial class DeviceVariables: NamesClass
	{		
#region Get/Set функции
		public void Set_DHCPenable(byte val)
		{
			// Clamps the value to the last valid index of EthernetIpArray, because
			// Getstr_DHCPenable uses DHCPenable as an index into that array; for example, with a
			// two-element array, an input of 5 becomes 1.
			if( val > Constants_Enums.EthernetIpArray.Length - 1)
				val = (byte) (Constants_Enums.EthernetIpArray.Length - 1);
			if( (NetAdapter != null) && (NetAdapter.DHCPenable != val))
				NetAdapter.setEnableDHCP(val, false);
		}
		public string Getstr_DHCPenable()
		{
			return(Constants_Enums.EthernetIpArray[NetAdapter.DHCPenable]);
		}
		/// <summary>
		/// Takes six dot-separated fields, but the first three bytes are set to a fixed prefix
		/// whatever is typed. Only the last three fields are converted with Convert.ToByte, so each
		/// must be 0..255. Fewer than five dots makes IndexOf return -1, and the Substring call
		/// then throws. Any exception raises the error event and leaves the adapter unchanged.
		/// </summary>
		public void Set_MACaddress(string val)
		{
			string x = val.Trim();
			int ind, ind1, ind2, ind3, ind4;
			string sub;
			byte[] MAC = new byte[6];

			try
			{
				ind = x.IndexOf('.');
				// These Substring calls run only so that a missing dot throws here. Their results
				// are discarded.
				x.Substring(0,ind);
				MAC[0] = 0x00;

	       	       					
				ind1 = x.IndexOf('.', ind + 1);
				x.Substring(ind + 1,ind1 - ind - 1);
				MAC[1] = 30;

				ind2 = x.IndexOf('.', ind1 + 1);
				x.Substring(ind1 + 1, ind2 - ind1 - 1);
				MAC[2] = 0xDA;

				ind3 = x.IndexOf('.', ind2 + 1);
				sub = x.Substring(ind2 + 1, ind3 - ind2 - 1);
				MAC[3] = Convert.ToByte(sub);
	               				
				ind4 = x.IndexOf('.', ind3 + 1);
				string sub3 = x.Substring(ind3 + 1, ind4 - ind3 - 1);
				MAC[4] = Convert.ToByte(sub3);
            					
				string sub4 = x.Substring( ind4 + 1);
				MAC[5] = Convert.ToByte(sub4);
				// Rebuilds the address in the dotted-decimal form stored in NetAdapter.MACaddress,
				// so that the comparison below can skip an unchanged value.
				x = "00.30.218."+sub+"."+sub3+"."+sub4;
			}
			catch
			{
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибочно введён MAC-адрес: " + val,0));
				return;
			}
			if( (NetAdapter != null) && (NetAdapter.MACaddress != x))
				NetAdapter.setMACaddress(MAC, true);
		}
		public string Get_MACaddress()
		{
			return(NetAdapter.MACaddress);
		}
		/// <summary>
		/// Checks each of four dot-separated fields with ToUInt16, which accepts 0..65535, so a
		/// field such as 300 passes. Input like "1.2.3.4.5" fails, because the last field "4.5" is
		/// not a number. The stored text keeps the original digits, leading zeros included.
		/// </summary>
		public void Set_IPaddress(string val)
		{
			string x = val.Trim();
			int ind, ind1, ind2;
			string sub;

			try
			{
				ind = x.IndexOf('.');
				sub = x.Substring(0,ind);
				System.Convert.ToUInt16(sub);

				ind1 = x.IndexOf('.', ind + 1);
				sub = x.Substring(ind + 1,ind1 - ind - 1);
				System.Convert.ToUInt16(sub);

				ind2 = x.IndexOf('.', ind1  + 1);
				sub = x.Substring(ind1  + 1, ind2 - ind1 - 1);
				System.Convert.ToUInt16(sub);

				sub = x.Substring(ind2 + 1);
				System.Convert.ToUInt16(sub);

				x = x.Substring(0,ind)+"."+
					x.Substring(ind + 1,ind1 - ind - 1)+"."+
					x.Substring(ind1 + 1,ind2 - ind1 - 1)+"."+
					x.Substring(ind2 + 1);
			}
			catch
			{
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибочно введён IP-адрес: " + val,0));
				return;
			}
			if( (NetAdapter != null) && (NetAdapter.IP_adress != x))
			{
				NetAdapter.setIPaddress(x, false);
				// Marks that the adapter received a new IP address, and only when the value
				// actually changed.
				NewIpAddr = true;
			}
		}
		/// <summary>
		/// Like the other getters here, this dereferences NetAdapter without a null check, while
		/// the setters skip their work when it is null.
		/// </summary>
		public string Get_IPaddress()
		{
			return(NetAdapter.IP_adress);
		}
		public void Set_SubnetMask(string val)
		{
			string x = val.Trim();
			int ind, ind1, ind2;
			string sub;
			ushort val1,val2,val3,val4;

			try
			{
				ind = x.IndexOf('.');
				sub = x.Substring(0,ind);
				val1 = System.Convert.ToUInt16(sub);

				ind1 = x.IndexOf('.', ind + 1);
				sub = x.Substring(ind + 1,ind1 - ind - 1);
				val2 = System.Convert.ToUInt16(sub);

				ind2 = x.IndexOf('.', ind1  + 1);
				sub = x.Substring(ind1  + 1, ind2 - ind1 - 1);
				val3 = System.Convert.ToUInt16(sub);

				sub = x.Substring(ind2 + 1);
				val4 = System.Convert.ToUInt16(sub);

				x = val1.ToString()+"."+val2.ToString()+"."+val3.ToString()+"."+val4.ToString();
			}
			catch
			{				
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибочно введёна маска подсети: " + val,0));
				return;
			}
			if( (NetAdapter != null) && (NetAdapter.Subnet_mask != x))
			{
				NetAdapter.setSubnetMask(x, false);
			}
		}
		public string Get_SubnetMask()
		{
			return(NetAdapter.Subnet_mask);
		}
		/// <summary>
		/// Uses the same parse-and-normalise steps as Set_SubnetMask and reports its own error text
		/// on failure.
		/// </summary>
		public void Set_Gateway(string val)
		{
			string x = val.Trim();
			int ind, ind1, ind2;
			string sub;
			ushort val1,val2,val3,val4;

			try
			{
				ind = x.IndexOf('.');
				sub = x.Substring(0,ind);
				val1 = System.Convert.ToUInt16(sub);

				ind1 = x.IndexOf('.', ind + 1);
				sub = x.Substring(ind + 1,ind1 - ind - 1);
				val2 = System.Convert.ToUInt16(sub);

				ind2 = x.IndexOf('.', ind1  + 1);
				sub = x.Substring(ind1  + 1, ind2 - ind1 - 1);
				val3 = System.Convert.ToUInt16(sub);

				sub = x.Substring(ind2 + 1);
				val4 = System.Convert.ToUInt16(sub);

				x = val1.ToString()+"."+val2.ToString()+"."+val3.ToString()+"."+val4.ToString();
			}
			catch
			{				
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибочно введён Шлюз: " + val,0));
				return;
			}
			if( (NetAdapter != null) && (NetAdapter.Gateway != x))
			{
				NetAdapter.setGateway(x, false);
			}
		}
		public string Get_Gateway()
		{
			return(NetAdapter.Gateway);
		}
		/// <summary>
		/// Accepts a value only when StrToInt reports no error and the number is in 0..65535. Any
		/// other input is dropped without an error event.
		/// </summary>
		public void Set_TCPort(string val)
		{
			byte err;
			int tmp = 0;
			tmp = (int) StrToInt(val, out err);
			if( (tmp >= 0) && (tmp <= 0xFFFF) && (err == (byte)0))
			{
				if( (NetAdapter != null) && (NetAdapter.Port != tmp))
					NetAdapter.Port = tmp;
			}
		}
		public string Getstr_TCPort()
		{
			return(NetAdapter.Port.ToString());
		}
#endregion

		/// <summary> Функция формирования события "ошибка"
		/// </summary>
		public void SendError(string Msg)
		{
			// Locking on this makes calls from different threads raise their error events one at a
			// time.
			lock(this)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(Msg, 0));
			}
		}

		/// <summary> Функция формирования сообщения событий
		/// </summary>
		public void SendEvent(string Msg)
		{
			lock(this)
			{
				Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs(Msg, 0));
			}
		}

		/// <summary>Функция добавления новой периферии</summary>
		public void AddPeriferal(string name)
		{
			int max_index = 0;
			lock (Periferals.SyncRoot)
			{
				foreach (PeriferalsClass item in Periferals)
				{
					if(item.Index > max_index)
						max_index = item.Index;
				}
				max_index++;
					
				int add = Periferals.Add(new PeriferalsClass(this, name));
				((PeriferalsClass)Periferals[add]).Index = max_index;
				// TrimToSize shrinks the list's capacity to its count after every addition.
				Periferals.TrimToSize();
			}
		}
		/// <summary>Функция добавления нового пера</summary>
		public PenClass AddPen(string need)
		{						
			// The colour code is the pen number shifted left by this amount, so pen 3 gets colour
			// 6.
			const byte ColorCode = 1;
			// The first candidate number is Count+1, and it is raised until no existing pen has
			// the same name.
			byte Id = (byte)(Pen.Count + 1);
			string name = "Перо " + Id.ToString();
			byte SearchMode = 1;
			int max_index = 0;
			int add;
			
			lock (Pen.SyncRoot)
			{
				// The scan restarts after every collision, because a raised number may match a pen
				// that was already checked. For example, with pens "Перо 1" and "Перо 3" the
				// candidate 3 is taken, so the new pen becomes "Перо 4".
				while( SearchMode == 1)
				{
					SearchMode = 0;
					foreach (PenClass item in Pen)
					{
						if( item.Name == name)
						{
							Id++;
							name = "Перо " + Id.ToString();
							SearchMode = 1;
							break;
						}
					}
				}
				foreach (PenClass item in Pen)
				{
					if(item.Index > max_index)
						max_index = item.Index;
				}
				max_index++;
					
				add = Pen.Add(new PenClass(this, name));
				((PenClass)Pen[add]).Index = max_index;
				((PenClass)Pen[add]).Set_color((byte)(Id << ColorCode));
				Pen.TrimToSize();
			}

			// The notification is raised after the lock on Pen is released.
			Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Добавлено перо: " + name + "." ,0));
			return((PenClass) Pen[add]);
		}

		/// <summary>Функция добавления нового события</summary>
		public EventClass AddEvent(string need)
		{						
			// Picks a unique name and the next Index in the same way as AddPen, but sets no
			// colour.
			byte Id = (byte)(Event.Count + 1);
			string name = "Событие " + Id.ToString();
			byte SearchMode = 1;
			int max_index = 0;
			int add;

			lock (Event.SyncRoot)
			{
				while( SearchMode == 1)
				{
					SearchMode = 0;
					foreach (EventClass item in Event)
					{
						if( item.Name == name)
						{
							Id++;
							name = "Событие " + Id.ToString();
							SearchMode = 1;
							break;
						}
					}
				}
				foreach (EventClass item in Event)
				{
					if(item.Index > max_index)
						max_index = item.Index;
				}
				max_index++;
					
				add = Event.Add(new EventClass(this, name));
				((EventClass) Event[add]).Index = max_index;
				Event.TrimToSize();
			}

			Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Добавлено событие: " + name + "." ,0));
			return((EventClass) Event[add]);
		}

		/// <summary>Функция добавления нового отчёта</summary>
		public ReportClass AddReport(string need)
		{						
			// Picks a unique name and the next Index in the same way as AddEvent.
			byte Id = (byte)(Report.Count + 1);
			string name = "Отчёт " + Id.ToString();
			byte SearchMode = 1;
			int max_index = 0;
			int add;

			lock (Report.SyncRoot)
			{
				while( SearchMode == 1)
				{
					SearchMode = 0;
					foreach (ReportClass item in Report)
					{
						if( item.Name == name)
						{
							Id++;
							name = "Отчёт " + Id.ToString();
							SearchMode = 1;
							break;
						}
					}
				}
				foreach (ReportClass item in Report)
				{
					if(item.Index > max_index)
						max_index = item.Index;
				}
				max_index++;
					
				add = Report.Add(new ReportClass(this, name));
				((ReportClass) Report[add]).Index = max_index;
				Report.TrimToSize();
			}

			Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Добавлен отчёт: " + name + "." ,0));
			return((ReportClass) Report[add]);
		}

		/// <summary>Функция добавления нового экрана </summary>
		public ScreenClass AddScreen(string need)
		{
			// Unlike the other Add methods, this one does not check for a duplicate name, so
			// "Экран N" can repeat after screens have been deleted.
			byte Id = (byte)(Screen.Count + 1);
			string name = "Экран " + Id.ToString();
			int max_index = 0;
			int add;

			lock (Screen.SyncRoot)
			{
				foreach (ScreenClass item in Screen)
				{
					if(item.Index > max_index)
						max_index = item.Index;
				}
				max_index++;
					
				add = Screen.Add(new ScreenClass(this, name));
				((ScreenClass) Screen[add]).Index = max_index;
				Screen.TrimToSize();
			}
			Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Добавлен экран: " + name + "." ,0));
			return((ScreenClass) Screen[add]);
		}

#region Тестовый режим
		/// <summary>
		/// Returns false and changes nothing when there are no pens. Otherwise it groups all pens
		/// into generated screens of up to 12 pens each and switches to them. CloseTestMode undoes
		/// the switch and depends on TmpScreen and OldActiveScreen saved here.
		/// </summary>
		public bool SetTestMode()
		{
			int scr_ind = 0;
			int pen_ind = 0, pen_subind = 0;
			bool Set_Exit = false;

			/* Проверим есть ли что проверять*/
			if(Pen.Count == 0)
				return(false);
			// Keeps the reference to the real screen list so that CloseTestMode can put it back.
			TmpScreen = Screen;
			/* Создадим нужный список экранов */
			TestScreen.Clear();
			while(!Set_Exit)
			{			
				// The name gets the first pen number now and the last pen number after the loop.
				// With 14 pens this gives "Тестовый экран 1-12" and "Тестовый экран 13-14".
				TestScreen.Add(new ScreenClass(this, "Тестовый экран " + (pen_ind + 1).ToString() + "-"));
				TestScreen.TrimToSize();
				for(pen_subind = 0; pen_subind < 12; pen_subind++)
				{
					(((ScreenClass)TestScreen[scr_ind])).Pen.Add(Pen[pen_ind]);
					pen_ind++;
					if(pen_ind >= Pen.Count)
					{
						Set_Exit = true;
						break;
					}				
				}
				((ScreenClass)TestScreen[scr_ind]).Name += pen_ind.ToString();
				((ScreenClass)TestScreen[scr_ind]).Graphic.Set_Visible(0);
				((ScreenClass)TestScreen[scr_ind]).Gistogram.Set_Visible(1);
				((ScreenClass)TestScreen[scr_ind]).Gistogram.Set_ShowTableRamka(0);
				scr_ind++;
			}
			// From here on, every method that reads Screen, including SelectedScreen and
			// ShowScreen, works on the test screens.
			Screen = TestScreen;
			OldActiveScreen = ActiveScreen;
			ActiveScreen = 0;
			// In test mode the archive button is hidden and the previous/next setpoint buttons are
			// shown. CloseTestMode reverses all three.
			MainForm.MForm.ArhiveBtn.Visible = false;
			MainForm.MForm.PrevUstBtn.Visible = true;
			MainForm.MForm.NextUstBtn.Visible = true;
			/* Найдём самое первое перо и его первую уставку */
			PenEmulIndex = 0;
			UstEmulIndex = -1;
			// Searches only the first test screen for the first pen that has a setpoint and marks
			// that setpoint as selected by the test. If no pen has one, PenEmulIndex ends on the
			// last pen and UstEmulIndex stays -1.
			while(UstEmulIndex == -1)
			{
				if( ((PenClass) ((ScreenClass)SelectedScreen()).Pen[PenEmulIndex]).Ust.Count == 0)
					PenEmulIndex++;
				else
				{
					UstEmulIndex = 0;
					((PenClass.UstClass) ((PenClass) ((ScreenClass)SelectedScreen()).Pen[PenEmulIndex]).Ust[UstEmulIndex]).SelectedByTest = true;
				}					

				// After the index is increased, it is stepped back when it runs past the end of
				// the list, so it always stays a valid pen index.
				if(PenEmulIndex >= ((ScreenClass)SelectedScreen()).Pen.Count)
				{
					PenEmulIndex--;
					break;
				}
			}

			PenUstValEmul = true;

			MainForm.MForm.TestUstPnl.Visible = true;

			ShowScreen();
			MainForm.MForm.MenuMode = false;
			return(true);

		}
		/// <summary>
		/// Clears the emulation flag and hides the test panel before restoring the saved screen
		/// list and active index. It does not redraw the screen.
		/// </summary>
		public void CloseTestMode()
		{
			PenUstValEmul = false;
			MainForm.MForm.TestUstPnl.Visible = false;
			lock(Screen.SyncRoot)
			{
				Screen = TmpScreen;
				ActiveScreen = OldActiveScreen;
			}
			MainForm.MForm.ArhiveBtn.Visible = true;
			MainForm.MForm.PrevUstBtn.Visible = false;
			MainForm.MForm.NextUstBtn.Visible = false;
		}
#endregion

		/// <summary>Функция отображения экрана с учётом режима прокрутки
		/// </summary>
		public void ShowScreen()
		{
			// When scrolling is enabled, codes 1 to 5 set the next automatic switch to 1, 2, 5, 10
			// or 30 minutes after Now_Time. Any other non-zero code uses 15 minutes.
			if(ScreenScroll != (byte) 0)
			{
				TimeSpan tsAdd;
				switch(ScreenScroll)
				{
					case (byte) 1:
						tsAdd = new TimeSpan(0,1,0);	/* 1 минута */
						break;

					case (byte) 2:
						tsAdd = new TimeSpan(0,2,0);	/* 2 минуты */
						break;

					case (byte) 3:
						tsAdd = new TimeSpan(0,5,0);	/* 5 минут  */
						break;
					
					case (byte) 4:
						tsAdd = new TimeSpan(0,10,0);	/* 10 минут */
						break;

					case (byte) 5:
						tsAdd = new TimeSpan(0,30,0);	/* 30 минут */
						break;

					default:
						tsAdd = new TimeSpan(0,15,0);	/* 15 минут */
						break;
				}
				NextScreenSwitchTime = Now_Time.Add(tsAdd);
				
			}
			// Draws the current screen at the present time.
			ShowScreen(Now_Time);
		}
		/// <summary>Функция отображения экрана с учётом режима прокрутки
		/// </summary>
		/// <param name="TimeToShow">Время, соответствующее последнему значению
		/// перед границей графика</param>
		public void ShowScreen(DateTime TimeToShow)
		{
			int x = 0,y,xr,yr;

			if(SelectedScreen() == null)
				return;
			/* Настроим панель функциональных клавиш */
			MainForm.MForm.ModeNameLbl.Text = ((ScreenClass)SelectedScreen()).Name;
			// The base menu has 4 items. A Restrict screen with a visible graphic raises this to
			// 6, and each pen channel adds one more. For example, 5 pens give 11 items and show
			// buttons Ch1 to Ch5.
			MainForm.MForm.CountPunkts = 4;
			MainForm.MForm.ArhiveBtn.Visible = false;
			if(((ScreenClass)SelectedScreen()).Type == (byte)ScreenClass.ScreenTypeVars.Restrict)
			{
				if(((ScreenClass)SelectedScreen()).Graphic.Visible == (byte)1)
				{
					/* Включим кнопку "Архив" */
					MainForm.MForm.ArhiveBtn.Visible = true;
					MainForm.MForm.PSpeedPnl.Visible = true;
					MainForm.MForm.PSpeedPnl.BackColor = System.Drawing.Color.SteelBlue;
					MainForm.MForm.CountPunkts = 6;
					MainForm.MForm.PSpeedEnabled = true;
					MainForm.MForm.PSpeedTxt.Text = Constants_Enums.PaperSpeed[((ScreenClass)SelectedScreen()).Graphic.PaperSpeed];
				}
				else
				{
					MainForm.MForm.PSpeedPnl.Visible = false;
					MainForm.MForm.PSpeedEnabled = false;
				}


				MainForm.MForm.ChCount = 0;
				if( (((ScreenClass)SelectedScreen()).Table.Visible == 1) ||
					(((ScreenClass)SelectedScreen()).Graphic.Visible == 1) )
				{
					MainForm.MForm.ChPnl.Visible = true;
					MainForm.MForm.ChPnl.BackColor = System.Drawing.Color.Black;
					/* Узнаем количество вкладок */
					MainForm.MForm.ChCount = ((ScreenClass)SelectedScreen()).Pen.Count;
					// Shows the first ChCount of the twelve channel buttons and hides the rest.
					for(x=1; x < 13; x++)
					{
						switch(x)
						{
							case 1:
								if(MainForm.MForm.ChCount > 0)
									MainForm.MForm.Ch1btn.Visible = true;
								else
									MainForm.MForm.Ch1btn.Visible = false;
								break;
							case 2:
								if(MainForm.MForm.ChCount > 1)
									MainForm.MForm.Ch2btn.Visible = true;
								else
									MainForm.MForm.Ch2btn.Visible = false;
								break;
							case 3:
								if(MainForm.MForm.ChCount > 2)
									MainForm.MForm.Ch3btn.Visible = true;
								else
									MainForm.MForm.Ch3btn.Visible = false;
								break;
							case 4:
								if(MainForm.MForm.ChCount > 3)
									MainForm.MForm.Ch4btn.Visible = true;
								else
									MainForm.MForm.Ch4btn.Visible = false;
								break;
							case 5:
								if(MainForm.MForm.ChCount > 4)
									MainForm.MForm.Ch5btn.Visible = true;
								else
									MainForm.MForm.Ch5btn.Visible = false;
								break;
							case 6:
								if(MainForm.MForm.ChCount > 5)
									MainForm.MForm.Ch6btn.Visible = true;
								else
									MainForm.MForm.Ch6btn.Visible = false;
								break;
							case 7:
								if(MainForm.MForm.ChCount > 6)
									MainForm.MForm.Ch7btn.Visible = true;
								else
									MainForm.MForm.Ch7btn.Visible = false;
								break;
							case 8:
								if(MainForm.MForm.ChCount > 7)
									MainForm.MForm.Ch8btn.Visible = true;
								else
									MainForm.MForm.Ch8btn.Visible = false;
								break;
							case 9:
								if(MainForm.MForm.ChCount > 8)
									MainForm.MForm.Ch9btn.Visible = true;
								else
									MainForm.MForm.Ch9btn.Visible = false;
								break;
							case 10:
								if(MainForm.MForm.ChCount > 9)
									MainForm.MForm.Ch10btn.Visible = true;
								else
									MainForm.MForm.Ch10btn.Visible = false;
								break;
							case 11:
								if(MainForm.MForm.ChCount > 10)
									MainForm.MForm.Ch11btn.Visible = true;
								else
									MainForm.MForm.Ch11btn.Visible = false;
								break;
							case 12:
								if(MainForm.MForm.ChCount > 11)
									MainForm.MForm.Ch12btn.Visible = true;
								else
									MainForm.MForm.Ch12btn.Visible = false;
								break;
							default:
								break;
						}
					}
				}
				else
				{
					MainForm.MForm.ChPnl.Visible = false;
				}
				// Adds the channel tabs to the item count. ChCount is 0 here when neither the
				// table nor the graphic is visible.
				MainForm.MForm.CountPunkts += MainForm.MForm.ChCount;
			}
			else
			{
				MainForm.MForm.PSpeedPnl.Visible = false;
				MainForm.MForm.PSpeedEnabled = false;
				MainForm.MForm.ChCount = 0;
				MainForm.MForm.ChPnl.Visible = false;
			}
			// The current menu item starts at the last item.
			MainForm.MForm.CurrPunkt = MainForm.MForm.CountPunkts;
			// The screen number is shown starting from 1, while ActiveScreen starts from 0.
			MainForm.MForm.ScrNumTxt.Text = (ActiveScreen + 1).ToString();
			MainForm.MForm.ControlPnl.Visible = true;
			MainForm.MForm.ControlPnl.Refresh();

			// The drawing area runs from just below the status bar down to just above the control
			// panel. The right and bottom bounds are inclusive pixel coordinates, hence the -1.
			x = 0;
			y = MainForm.MForm.StatusBar.Height;
			xr = Constants_Enums.ScrXres - 1;
			yr = Constants_Enums.ScrYres - 1 - MainForm.MForm.ControlPnl.Height;
			((ScreenClass)SelectedScreen()).TimeToShow = TimeToShow;
			((ScreenClass)SelectedScreen()).ShowScreen(x,y,xr,yr);

		}
		/// <summary>
		/// Returns true when there is no screen or the screen was hidden. Returns false without
		/// hiding anything while any of the four forms is still on its first draw.
		/// </summary>
		public bool HideScreen()
		{
			if(((ScreenClass)SelectedScreen()) == null)
				return(true);
			// Если Form ещё не нарисована - заканчиваем рисовать
			if(MainForm.MForm.GraphikF.FirstDraw
				|| MainForm.MForm.GistF.FirstDraw
				|| MainForm.MForm.TableF.FirstDraw
				|| MainForm.MForm.DiskretF.FirstDraw)
				return(false);			
			((ScreenClass)SelectedScreen()).HideScreen();
			return(true);
		}

		public void ReDrawScreen()
		{
			if(((ScreenClass)SelectedScreen()) == null)
				return;
			((ScreenClass)SelectedScreen()).ReDrawScreen();
		}

		/// <summary>Функция возвращает указатель на выбранный экран
		/// </summary>
		public ScreenClass SelectedScreen()
		{
			// Returns null for an empty list. An out-of-range ActiveScreen is also moved to the
			// last screen, so this call can change ActiveScreen.
			if(Screen.Count == 0)
				return(null);
			if(ActiveScreen >= Screen.Count)
				ActiveScreen = Screen.Count - 1;
			return((ScreenClass)Screen[ActiveScreen]);
		}

		/// <summary>Функция управления диалогом с оператором
		/// </summary>
		public void Okfunc()
		{
			bOk = true;
		}
	}
}
