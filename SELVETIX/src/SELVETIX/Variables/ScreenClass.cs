/*
 * Holds the settings of one display screen of a device (graph, histogram and table panels plus its
 * chosen analog pens in Pen and discrete pens in DPen), lays those panels out inside a rectangle,
 * and saves and loads them as text files under the project folder. ShowScreen turns the three
 * Visible flags into a bitmask, splits the rectangle according to Align, and hands each piece to
 * one of the four forms held by MainForm.MForm; HideScreen asks the same forms to End.
 * LoadSettings and SaveSettings work on the folder Screens\<Index> of the device's project,
 * writing Screen.rmt plus PenData and DPenData, while the nested GraphicClass, GistogramClass and
 * TableClass each keep their own file in a subfolder of it. Index and ParentDevice must be set
 * before any file method runs, since every path is built from them. Setters clamp enumerated
 * values to the last entry of their Constants_Enums table so the Getstr_ and Getcol_ lookups stay
 * in range.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;


namespace SELVETIX.Variables
{
	#region групповые классы
	#region Класс Экран
	/// <summary>
	/// Pen holds references to entries of the device's pen list, while DPen holds DPenClass objects
	/// created by this screen; the three child objects keep a back reference to this screen and
	/// read its Index and ParentDevice to find their files. Most list changes are made under
	/// lock(this), and loops over the lists also lock their SyncRoot.
	/// </summary>
	public class ScreenClass : NamesClass
	{
		//---------  данные ------------
		public int Index = 0;       //Индекс экрана в массиве экранов
		/// <summary>
		/// Align picks one of the two layout branches of ShowScreen: 0 mostly stacks the histogram
		/// or table above the graph with the discrete strip on the left, other values mostly put
		/// them in a right-hand column with the discrete strip along the bottom.
		/// </summary>
		public byte Align = 0;         //выравнивание графиков
		/// <summary>
		/// Set_Type clamps Type to the last index of the ScreenType table, which lets Getstr_Type
		/// index that array directly.
		/// </summary>
		public byte Type = 0;          //тип экрана (Constants_Enums.ScreenType)
		/// <summary>
		/// Set_RowCount keeps RowCount between 1 and 20 and Set_ColCount keeps ColCount between 1
		/// and 12; values outside are ignored rather than clamped.
		/// </summary>
		public int RowCount = 20;      //число строк таблицы экрана
		public int ColCount = 12;      //число столбцов таблицы экрана
		public enum ScreenTypeVars : byte { Restrict = 0 }	//обычный экран: график, гистограмма, таблица

		public int MaxPenCount = 12;
		/// <summary>
		/// AddPen and LoadSettings append the objects found in the device's pen list, so a pen
		/// whose Deleted flag becomes set is dropped from here by the next ShowScreen.
		/// </summary>
		public ArrayList Pen = new ArrayList();  //активные перья
		
		public int MaxDPenCount = 20;
		/// <summary>
		/// DPen entries are built by this screen (AddDPen, LoadSettings) and saved into numbered
		/// subfolders of DPenData in list order.
		/// </summary>
		public ArrayList DPen = new ArrayList();   //активные перья дискрет

		public bool UpBtn = false;     //нажатие кнопки Вверх
		public bool DownBtn = false;   //нажатие кнопки Вниз

		/// <summary>
		/// Set once, when the object is built, from Menu.Time.GetDateTime; nothing in this class
		/// changes it afterwards.
		/// </summary>
		public DateTime TimeToShow = global::Menu.Time.GetDateTime();
	//---------- классы -------------
		public DeviceVariables ParentDevice;
		/// <summary>
		/// Created in the constructor and not reassigned anywhere in this class.
		/// </summary>
		public GraphicClass Graphic;
		public GistogramClass Gistogram;
		public TableClass Table;
		

		/// <summary>
		/// Stores the parent device and then builds the three children with a reference to this
		/// screen. Index keeps its default 0 until the owner assigns it; LoadSettings or
		/// SaveSettings called before that work on folder Screens\0.
		/// </summary>
		public ScreenClass(DeviceVariables ParentDevice, string name)
		{
			Name = name;
			this.ParentDevice = ParentDevice;
			// Trimming the still empty lists only drops spare capacity; AddDPen and LoadSettings
			// trim again after DPen grows.
			Pen.TrimToSize();
			DPen.TrimToSize();
			
			Graphic = new GraphicClass(this);
			Gistogram = new GistogramClass(this);
			Table = new TableClass(this);
		}

		//установка выравнивания графиков
		public void Set_Align(byte val)
		{
			// Too large a value is clamped, not rejected: with a ScreenAlign table of 3 entries, 7
			// becomes 2. The range check runs outside the lock, which only guards the store.
			if (val >= Constants_Enums.ScreenAlign.Length) val = (byte)(Constants_Enums.ScreenAlign.Length - 1);
			lock (this)
			{
                Align = val;
            }
		}

		//чтение номера выравнивания графиков
		public byte Get_Align()
		{
			return Align;
		}

		//строковое описание выравнивания графиков
		public string Getstr_Align()
		{
			// Relies on Align lying inside the ScreenAlign table, as Set_Align keeps it.
			return SELVETIX.Variables.Constants_Enums.ScreenAlign[(int)Align];
		}

		//установка типа экрана
		public void Set_Type(byte val)
		{
			// Same clamp as Set_Align, checked against the ScreenType table.
			if (val >= Constants_Enums.ScreenType.Length) val = (byte)(Constants_Enums.ScreenType.Length - 1);
			lock (this)
			{
				Type = val;
			}
		}

		//строковое описание типа экрана
		public string Getstr_Type()
		{
			return SELVETIX.Variables.Constants_Enums.ScreenType[(int)Type];
		}

		//установка числа строк таблицы экрана
		public void Set_RowCount(string val)
		{
			byte k;
			// StrToInt reports through k; the count is taken only when k is 0 and the value lies
			// between 1 and 20, so "25" or unparsable text leaves RowCount as it was.
			int k1 = StrToInt(val, out k);
			if ((k1 >= 1) && (k1 <= 20) && (k == 0)) RowCount = k1;
		}

		public string Getstr_RowCount()
		{
			return RowCount.ToString();
		}

		//установка числа столбцов таблицы экрана
		public void Set_ColCount(string val)
		{
			byte k;
			// Same rule with the range 1 to 12: "12" is taken, "13" and "0" leave ColCount
			// unchanged.
			int k1 = StrToInt(val, out k);
			if ((k1 >= 1) && (k1 <= 12) && (k == 0)) ColCount = k1;
		}

		public string Getstr_ColCount()
		{
			return ColCount.ToString();
		}

		//Возвращает надпись из массива строк Constants_Enums.OnOff для Showing экрана графика
		public string Getstr_Graphic()
		{
			// Graphic.Visible is used directly as the OnOff index; the child's Set_Visible keeps
			// it below OnOff.Length.
			return SELVETIX.Variables.Constants_Enums.OnOff[(int)Graphic.Visible];
		}

		//Возвращает надпись из массива строк Constants_Enums.OnOff для Showing экрана Гистограммы
		public string Getstr_Gistogram()
		{
			// Same lookup for the histogram's Visible flag.
			return SELVETIX.Variables.Constants_Enums.OnOff[(int)Gistogram.Visible];
		}

		//Возвращает надпись из массива строк Constants_Enums.OnOff для Showing экрана Таблицы
		public string Getstr_Table()
		{
			return SELVETIX.Variables.Constants_Enums.OnOff[(int)Table.Visible];
		}

		#region управление массивом DPen
		//добавление нового пера DPen
		public void AddDPen(int i, int j)
		{
			lock (this)
			{
				// When either index is negative the request is dropped without any message.
				if ((j < 0) || (i < 0))
                {
                    return;
                }
				// A new DPenClass is built from the two indices; TrimToSize afterwards keeps the
				// list capacity equal to its count.
				DPen.Add(new DPenClass(i, j));
				DPen.TrimToSize();
			}
		}	
		#endregion

		#region управление массивом Pen
		//добавление нового пера Pen
		public void AddPen(int i, int j)
		{
			lock (this)
			{
				// i selects an entry of the device's pen list and out-of-range values are dropped
				// silently. The element itself is appended, so the screen and the device share the
				// same object.
				if ((i < 0) || i >= ParentDevice.Pen.Count)
                {
                    return;
                }
				Pen.Add(ParentDevice.Pen[i]);
                
			}
		}
		#endregion

		#region удаление из массива DPen
        public void RemoveDPenAt(int index)
		{
			lock (this)
			{
				// Only an index at or past the end is rejected. The entry is flagged Deleted
				// before it leaves the list, so the object carries that flag after removal.
				if (index >= DPen.Count)
                {
                    return;
                }
				((NamesClass)DPen[index]).Deleted = true;
				DPen.RemoveAt(index);
			}
		}
        #endregion


		#region управление массивом Pen
		public void RemovePenAt(int index)
		{
			lock (this)
			{
				// Unlike RemoveDPenAt, the pen object is shared with the device's list, so only
				// this screen's reference is removed and its Deleted flag is left alone.
				if (index >= Pen.Count)
                {
                    return;
                }
				// Pen.SyncRoot is locked as well as this, matching the loops in ShowScreen and
				// SaveSettings that take that lock.
				lock (Pen.SyncRoot)
				{
					Pen.RemoveAt(index);
				}
			}
		}
		#endregion

        
		#region Функции отображения экрана Showing=true
	
        //Вывод экрана на дисплей и открытие потоков на отрисовку экрана
		public void ShowScreen(int X1, int Y1, int X2, int Y2)
		{
			// lock(this) is held for the whole layout, so AddPen, RemovePenAt and the locked
			// setters wait until the forms have their rectangles and have been refreshed.
			lock (this)
			{
                lock (DPen.SyncRoot)
                {
                    // Entries whose deleted() reports true are purged before any size is computed,
                    // because the strip widths below depend on DPen.Count. The i-- after RemoveAt
                    // makes the loop test the element that slid into slot i: with flags [no, yes,
                    // yes, no] both middle entries go.
                    for (int i = 0; i < DPen.Count; i++)
                    {
                        if ((DPen[i] as DPenClass).deleted())
                        {
                            DPen.RemoveAt(i--);
                        }
                    }
                }
                lock (Pen.SyncRoot)
                {
                    // Same purge for Pen using each shared pen's Deleted flag; Pen.Count then
                    // sizes the histogram and table bands.
                    for (int i = 0; i < Pen.Count; i++)
                    {
                        if (((NamesClass)Pen[i]).Deleted)
                        {
                            Pen.RemoveAt(i--);
                        }
                    }
                }
					
				// Band sizes in pixels; in several cases a variable is reused for a second band
				// after its first value has been consumed.
				int ShiftX = 0;
                int ShiftY = 0;
				// Bit 0 is the graph, bit 1 the histogram, bit 2 the table, so cases 0 to 7 cover
				// every combination. Example: graph on, histogram off, table on gives 1 | 0 | 4 =
				// 5. The arithmetic assumes each Visible is 0 or 1.
				byte ShowingByte = (byte)(Graphic.Visible | (Gistogram.Visible << 1) | (Table.Visible << 2));

				// Coordinates are inclusive, so widths are X2 - X1 + 1: X1 = 0 and X2 = 799 give
				// 800 pixels.
				if (Align == 0)
				{
					switch (ShowingByte)
					{
						case 0: //ничего не выводить
							break;

						case 1: //только график
							
							// With DiskrEnable equal to 1 a strip of MinPixForOneDiskr pixels per
							// discrete pen is cut from the left, e.g. 25 * 4 pens = 100 pixels,
							// and X1 moves right by that amount so the graph starts after it.
							if (Graphic.DiskrEnable == 1)
							{
								ShiftX = Graphic.MinPixForOneDiskr * DPen.Count;
								MainForm.MForm.DiskretF.Show(this, X1, Y1, ShiftX, Y2 - Y1 + 1, Align);
								X1 += ShiftX;
							}
							MainForm.MForm.GraphikF.Show(this, X1, Y1, X2 - X1 + 1, Y2 - Y1 + 1, Align);
							
							break;

						case 2: //только гистограмма
							
							MainForm.MForm.GistF.Show(this, X1, Y1, X2 - X1 + 1, Y2 - Y1 + 1, Align);

							break;

						case 3: //гистограмма и график
							
							// The histogram band grows with the pen count but never drops below
							// MinGistWidth: 3 pens at 40 give 120, 2 pens give 80, raised to 100.
							// Here it is a height laid across the top.
							ShiftX = Gistogram.MinPixForOneStand * Pen.Count;
							if (ShiftX < Gistogram.MinGistWidth)
							{
								ShiftX = Gistogram.MinGistWidth;
							}
							
							if (Graphic.DiskrEnable == 1)
							{
								ShiftY = Graphic.MinPixForOneDiskr * DPen.Count;
								// The discrete strip starts below the histogram band at Y1 +
								// ShiftX, and the histogram is then drawn from the shifted X1, so
								// neither covers the corner above the strip.
								MainForm.MForm.DiskretF.Show(this, X1, Y1 + ShiftX, ShiftY, Y2 - Y1 - ShiftX + 1, Align);
								X1 += ShiftY;
							}
							
							// The histogram gets an explicit last argument of 1 instead of Align;
							// the graph fills what is left below the band.
							MainForm.MForm.GistF.Show(this, X1, Y1, X2 - X1 + 1, ShiftX, 1);
							MainForm.MForm.GraphikF.Show(this, X1, Y1 + ShiftX, X2 - X1 + 1, Y2 - Y1 - ShiftX + 1, Align);

							break;

						case 4: //только таблица
							
							// With exactly one pen the table shares the area with a histogram
							// column on the right, at least MinGistWidth wide (40 for one pen is
							// raised to 100); with zero or several pens the table takes the whole
							// rectangle.
							if (Pen.Count == 1) //выводим только 1 параметр - вывод гистогр+таблица
							{
								ShiftX = Gistogram.MinPixForOneStand * Pen.Count;
								if (ShiftX < Gistogram.MinGistWidth) ShiftX = Gistogram.MinGistWidth;
								MainForm.MForm.GistF.Show(this, X2 - ShiftX + 1, Y1, ShiftX, Y2 - Y1 + 1, 0);
								MainForm.MForm.TableF.Show(this, X1, Y1, X2 - X1 - ShiftX + 1, Y2 - Y1 + 1, 2);
							}
							else
							{
								MainForm.MForm.TableF.Show(this, X1, Y1, X2 - X1 + 1, Y2 - Y1 + 1, 2);
							}
							
							break;

						case 5: //таблица и график
							
							// The table band shrinks by CellHeightStep per pen from MaxCellHeight
							// (98 with the static defaults): 3 pens give 98 - 12 = 86 pixels on
							// top, and Y1 then moves below it.
							ShiftX = TableClass.MaxCellHeight - TableClass.CellHeightStep * Pen.Count;
							MainForm.MForm.TableF.Show(this, X1, Y1, X2 - X1 + 1, ShiftX, 1);
							Y1 += ShiftX;
							
							if (Graphic.DiskrEnable == 1)
							{
								ShiftY = Graphic.MinPixForOneDiskr * DPen.Count;
								MainForm.MForm.DiskretF.Show(this, X1, Y1, ShiftY, Y2 - Y1 + 1, Align);
								X1 += ShiftY;
							}
							
							MainForm.MForm.GraphikF.Show(this, X1, Y1, X2 - X1 + 1, Y2 - Y1 + 1, Align);

							break;

						case 6: //таблица и гистограмма
							
							// Same table band on top; the histogram fills everything below it at
							// full width.
							ShiftX = TableClass.MaxCellHeight - TableClass.CellHeightStep * Pen.Count;
							MainForm.MForm.TableF.Show(this, X1, Y1, X2 - X1 + 1, ShiftX, 1);
							MainForm.MForm.GistF.Show(this, X1, Y1 + ShiftX, X2 - X1 + 1, Y2 - Y1 - ShiftX + 1, Align);

							break;

						case 7: //все
							
							// All three panels: the table becomes a right-hand column 50 pixels
							// wider than the band formula, so 3 pens give 50 + 98 - 12 = 136. X2
							// is pulled in by that width before the histogram and graph are
							// placed, and ShiftY is then reused for the discrete strip.
							ShiftY = 50 + TableClass.MaxCellHeight - TableClass.CellHeightStep * Pen.Count;
							MainForm.MForm.TableF.Show(this, X2 - ShiftY, Y1, ShiftY, Y2 - Y1 + 1, 0);
							X2 -= ShiftY;

							ShiftX = Gistogram.MinPixForOneStand * Pen.Count;
							if (ShiftX < Gistogram.MinGistWidth) ShiftX = Gistogram.MinGistWidth;

							if (Graphic.DiskrEnable == 1)
							{
								ShiftY = Graphic.MinPixForOneDiskr * DPen.Count;
								MainForm.MForm.DiskretF.Show(this, X1, Y1 + ShiftX, ShiftY, Y2 - Y1 - ShiftX + 1, Align);
								X1 += ShiftY;
							}
							MainForm.MForm.GistF.Show(this, X1, Y1, X2 - X1, ShiftX, 1);
							MainForm.MForm.GraphikF.Show(this, X1, Y1 + ShiftX, X2 - X1, Y2 - Y1 - ShiftX + 1, Align);

							break;
					}
				}
				else
				{
					// Non-zero Align: the discrete strip, when enabled, is cut from the bottom
					// instead of the left, and Y2 moves up by its height before the panels above
					// it are placed.
					switch (ShowingByte)
					{
                        //ничего не выводить
						case 0: 
							break;

                        //только график
						case 1:
							if (Graphic.DiskrEnable == 1)
							{
								// Example: 4 discrete pens take 25 * 4 = 100 rows; Y2 moves up by
								// 100 and the strip starts at the new Y2 + 1.
								ShiftX = Graphic.MinPixForOneDiskr * DPen.Count;
								Y2 -= ShiftX;
								MainForm.MForm.DiskretF.Show(this, X1, Y2 + 1, X2 - X1 + 1, ShiftX, Align);
							}
							MainForm.MForm.GraphikF.Show(this, X1, Y1, X2 - X1 + 1, Y2 - Y1 + 1, Align);

							break;

                        //только гистограмма
						case 2: 
							MainForm.MForm.GistF.Show(this, X1, Y1, X2 - X1 + 1, Y2 - Y1 + 1, Align);
							break;

                        //гистограмма и график
						case 3:
							// The histogram becomes a right-hand column ShiftX wide running down
							// to the reduced Y2; the discrete strip sits under the graph only, so
							// its width excludes that column.
							ShiftX = Gistogram.MinPixForOneStand * Pen.Count;
							if (ShiftX < Gistogram.MinGistWidth) ShiftX = Gistogram.MinGistWidth;

							if (Graphic.DiskrEnable == 1)
							{
								ShiftY = Graphic.MinPixForOneDiskr * DPen.Count;
								Y2 -= ShiftY;
								MainForm.MForm.DiskretF.Show(this, X1, Y2 + 1, X2 - X1 - ShiftX + 1, ShiftY, Align);
							}
							MainForm.MForm.GistF.Show(this, X2 - ShiftX + 1, Y1, ShiftX, Y2 - Y1 + 1, 0);
							MainForm.MForm.GraphikF.Show(this, X1, Y1, X2 - X1 - ShiftX + 1, Y2 - Y1 + 1, Align);

							break;

                        //только таблица
						case 4: 
							
							// Same single-pen split as in the Align 0 branch: table on the left,
							// histogram column on the right.
							if (Pen.Count == 1) //выводим только 1 параметр - вывод гистогр+таблица
							{
								ShiftX = Gistogram.MinPixForOneStand * Pen.Count;
								if (ShiftX < Gistogram.MinGistWidth) ShiftX = Gistogram.MinGistWidth;
								MainForm.MForm.GistF.Show(this, X2 - ShiftX + 1, Y1, ShiftX, Y2 - Y1 + 1, 0);
								MainForm.MForm.TableF.Show(this, X1, Y1, X2 - X1 - ShiftX + 1, Y2 - Y1 + 1, 2);
							}
							else
							{
								MainForm.MForm.TableF.Show(this, X1, Y1, X2 - X1 + 1, Y2 - Y1 + 1, 2);
							} 
							break;

                        //таблица и график
						case 5: 
							// Table column on the right, 50 + 98 - 4 * pens wide; X2 then shrinks
							// so the optional discrete strip and the graph share the remainder.
							ShiftX = 50 + TableClass.MaxCellHeight - TableClass.CellHeightStep * Pen.Count;
							MainForm.MForm.TableF.Show(this, X2 - ShiftX + 1, Y1, ShiftX, Y2 - Y1 + 1, 0);
							X2 -= ShiftX;

							if (Graphic.DiskrEnable == 1)
							{
								ShiftY = Graphic.MinPixForOneDiskr * DPen.Count;
								Y2 -= ShiftY;
								MainForm.MForm.DiskretF.Show(this, X1, Y2 + 1, X2 - X1 + 1, ShiftY, Align);
							}
							MainForm.MForm.GraphikF.Show(this, X1, Y1, X2 - X1 + 1, Y2 - Y1 + 1, Align);
							break;

                        //таблица и гистограмма
						case 6: 
							// Table column with the same width as in case 5; the histogram fills
							// the left part.
							ShiftX = 50 + TableClass.MaxCellHeight - TableClass.CellHeightStep * Pen.Count;
							MainForm.MForm.TableF.Show(this, X2 - ShiftX, Y1, ShiftX, Y2 - Y1 + 1, 0);
							MainForm.MForm.GistF.Show(this, X1, Y1, X2 - X1 - ShiftX + 1, Y2 - Y1 + 1, Align);
							break;

                        //все
						case 7: 
							// The table is a band across the top (98 - 4 * pens high) and Y1 moves
							// below it; the histogram then takes a right-hand column, and the
							// graph and optional bottom strip share the left part. ShiftY is
							// overwritten by the strip height after its use for the table.
							ShiftY = TableClass.MaxCellHeight - TableClass.CellHeightStep * Pen.Count;
							MainForm.MForm.TableF.Show(this, X1, Y1, X2 - X1 + 1, ShiftY, 1);
							Y1 += ShiftY;

							ShiftX = Gistogram.MinPixForOneStand * Pen.Count;
							if (ShiftX < Gistogram.MinGistWidth) ShiftX = Gistogram.MinGistWidth;

							if (Graphic.DiskrEnable == 1)
							{
								ShiftY = Graphic.MinPixForOneDiskr * DPen.Count;
								Y2 -= ShiftY;
								MainForm.MForm.DiskretF.Show(this, X1, Y2 + 1, X2 - X1 - ShiftX + 1, ShiftY, Align);
							}
							MainForm.MForm.GistF.Show(this, X2 - ShiftX + 1, Y1, ShiftX, Y2 - Y1 + 1, 0);
							MainForm.MForm.GraphikF.Show(this, X1, Y1, X2 - X1 - ShiftX + 1, Y2 - Y1 + 1, Align);
							break;
					}
				 }
		
				// Only forms whose Visible property is true after the layout are repainted, in the
				// order table, histogram, discrete strip, graph.
				if (MainForm.MForm.TableF.Visible)
                {
                    MainForm.MForm.TableF.Refresh();
                }
				if (MainForm.MForm.GistF.Visible)
                {
                    MainForm.MForm.GistF.Refresh();
                }
				if (MainForm.MForm.DiskretF.Visible)
				{
					MainForm.MForm.DiskretF.Refresh();
				}
				if (MainForm.MForm.GraphikF.Visible)
                {
                    MainForm.MForm.GraphikF.Refresh();
                }
			}
		}
		
		//Очистка всего
		public void HideScreen()
		{
            // Each form's End is called in turn even when an earlier one returned false; every
            // false raises an error event naming the screen, and any exception is reported as one
            // error instead of propagating.
            try
            {
            	lock (this)
                {
					if (!MainForm.MForm.GraphikF.End())
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(Name + "->Невозможно закрыть поток Графика аналог. сигн.", 0));
                    }
					if (!MainForm.MForm.GistF.End())
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(Name + "->Невозможно закрыть поток Гистограммы", 0));
                    }
					if (!MainForm.MForm.TableF.End())
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(Name + "->Невозможно закрыть поток Таблицы", 0));
                    }
					if (!MainForm.MForm.DiskretF.End())
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(Name + "->Невозможно закрыть поток Графика дискр. сигн.", 0));
                    }
                }
            }
            catch (Exception exc)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка закрытия экранов: " + exc.Message, 0));
            }
		}
	
        //обновление графика
		public void ReDrawScreen()
		{
			// Only the graph form is asked to redraw, and only while this screen's graph is
			// switched on; histogram and table are left as they are.
			if (Graphic.Visible == 1)
            {
                MainForm.MForm.GraphikF.ReDraw();
            }
		}
		#endregion

		#region функции чтения/записи параметров в программе и в файле

		//загружает настройки экрана из программы->файла Программы
		public bool LoadSettings()
		{
			// Returns false with no message when the screen folder does not exist, false with an
			// error event when Screen.rmt or the pen array file is missing, false after any caught
			// exception, and true otherwise. Values go through the setters, so out-of-range
			// numbers are clamped or ignored.
			string st = "";
			byte k = 0;
			int k1 = 0;
			byte k2 = 0;
			byte k3 = 0;
			
			string path = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Screens\\" + Index;
			StreamReader inf = null;
			bool flg = true;
			
			try
			{
				if (!System.IO.Directory.Exists(path)) //Програма еще не сохранена в файле
                {
                    return false;
                }
				
				if (!System.IO.File.Exists(path + "\\Screen.rmt"))
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл экрана не найден. Загрузка настроек невозможна.", 0));
					return false;
				}
				inf = new StreamReader(path + "\\Screen.rmt");
				// Screen.rmt line order is Name, Align, Type, RowCount, ColCount, matching SaveSettings.
				Set_Name(inf.ReadLine());
				// A line that fails to parse (k not 0) leaves Align unchanged but is still
				// consumed, so the following fields stay in step with the file.
				st = inf.ReadLine();
				k3 = StrToByte(st, out k);
				if (k == 0)
                {
                    Set_Align(k3);
                }
				k3 = StrToByte(inf.ReadLine(), out k);
				if (k == 0) Set_Type(k3);
				Set_RowCount(inf.ReadLine());
				Set_ColCount(inf.ReadLine());

				// Pen is cleared before its file is read, so a failure partway leaves the screen
				// with only the pens read so far.
				Pen.Clear();
				if (System.IO.Directory.Exists(path + "\\PenData"))	//загружаем перья
				{
					if (!System.IO.File.Exists(path + "\\PenData\\PenArray.rmt"))
					{
						Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл массива перьев экрана не найден.", 0));
						return false;
					}
					System.IO.StreamReader inf1 = new StreamReader(path + "\\PenData\\PenArray.rmt");
					st = inf1.ReadLine();
					while (st != null)
					{
						// Each line is a pen Index; the matching object is looked up in
						// MainForm.MForm.Device.Pen by its Index field, not by position, and lines
						// with no match or a bad number are skipped.
						int k4 = StrToInt(st, out k);
						if (k == 0)
						{
							lock (MainForm.MForm.Device.Pen.SyncRoot)
							{
								foreach (PenClass temppen in MainForm.MForm.Device.Pen)
								{
									if (k4 == temppen.Index)
									{
										Pen.Add(temppen);
										break;
									}
								}
							}
						}
						st = inf1.ReadLine();
					}
					// The pen array reader is closed once every line has been read.
					inf1.Close();
				}
				Pen.TrimToSize();

				DPen.Clear();
				if (System.IO.Directory.Exists(Constants_Enums.PrjDir + ParentDevice.PrjName 
					+ "\\Screens\\" + Index + "\\DPenData"))	//загружаем дискретные перья
				{
					// DPen is rebuilt from the subfolders of DPenData, which SaveSettings names 0,
					// 1, 2 in list order.
					string[] dirs = System.IO.Directory.GetDirectories(Constants_Enums.PrjDir + ParentDevice.PrjName 
						+ "\\Screens\\" + Index + "\\DPenData");
					
					k2 = (byte)dirs.Length;
					lock (DPen.SyncRoot)
					{
						if (k2 > 0)
						{
							for (int i = 0; i < k2; i++)
							{
								// Each full path is cut to its last component, so a path ending in
								// \DPenData\3 becomes "3".
								k1 = dirs[i].LastIndexOfAny(@"\/".ToCharArray());
								if (dirs[i].Length > k1 + 1) dirs[i] = dirs[i].Substring(k1 + 1);
							}
							// The outer loop asks for folder names 0 to count - 1 in turn,
							// restoring the saved order whatever order GetDirectories returns. A
							// name outside that run is never loaded: folders 0 and 2 give a count
							// of 2, so only 0 is read.
							for (byte i1 = 0; i1 < k2; i1++)
							{
								for (int j1 = 0; j1 < k2; j1++)
								{
									if (i1.ToString() == dirs[j1])
									{
										// The new DPenClass is appended first and then loads its
										// own settings from its folder.
										DPen.Add(new DPenClass());
										(DPen[DPen.Count - 1] as DPenClass).LoadSettings(Constants_Enums.PrjDir + ParentDevice.PrjName 
											+ "\\Screens\\" + Index + "\\DPenData\\" + dirs[j1]);
										break;
									}
								}
							}
						}
					}
				}
                // The three children load last; each reports its own errors, and none of them
                // changes the return value.
                DPen.TrimToSize();
                Graphic.LoadSettings();
				Gistogram.LoadSettings();
				Table.LoadSettings();
				
			}
			catch (Exception exc)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров экрана " + Name + "." + exc.Message, 0));
				flg = false;
			}
			finally
			{
				if (inf != null)
                {
                    inf.Close();
                }
			}
			return flg;
		}
		
        //Сохраняет все параметры экрана в файл Программы
		public bool SaveSettings(bool Allsettings)
		{
			
			int i = 0;
			// Screen.rmt is written in the order LoadSettings reads it: Name, Align, Type,
			// RowCount, ColCount. Its writer stays open until the finally block, after the pen
			// files and child settings are written.
			string path = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Screens\\" + Index.ToString();
			StreamWriter outf = null;
			bool flg = true;
			try
			{
				if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
				// File.Create replaces any existing file, so old contents are discarded rather
				// than appended to.
				FileStream fs = System.IO.File.Create(path + "\\Screen.rmt");
				outf = new StreamWriter(fs);
				outf.WriteLine(Name);
				outf.WriteLine(Align.ToString());
				outf.WriteLine(Type.ToString());
				outf.WriteLine(RowCount.ToString());
				outf.WriteLine(ColCount.ToString());

				//сохраняем массив настроек перьев
				path += "\\PenData";
				if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

				// PenArray.rmt gets one pen Index per line, which LoadSettings resolves back to
				// pens of the device.
				System.IO.FileStream fs1 = System.IO.File.Create(path + "\\PenArray.rmt");
				System.IO.StreamWriter outf1 = new StreamWriter(fs1);
				lock (Pen.SyncRoot)
				{
					foreach (PenClass temppen in Pen)
					{
						outf1.WriteLine(temppen.Index.ToString());
					}
				}
				outf1.Flush();
				outf1.Close();

				// DPenData is deleted with all its contents and recreated, so folders left from a
				// longer earlier list disappear; each discrete pen is then written to folder 0, 1,
				// 2 and so on, matching the order LoadSettings restores.
				path = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Screens\\" + Index.ToString() + "\\DPenData";
				if (System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.Delete(path, true);
                }
				System.IO.Directory.CreateDirectory(path);

				lock (DPen.SyncRoot)
				{
					foreach (DPenClass tempdpen in DPen)
					{
						tempdpen.SaveSettings(path + "\\" + i.ToString());
						i++;
					}
				}

				//сохраняем объекты класса
				if (Allsettings)
				{
					// Allsettings false saves only the screen's own file and pen lists. The
					// children's return values are not checked, since each raises its own error
					// event.
					Graphic.SaveSettings();
					Gistogram.SaveSettings();
					Table.SaveSettings();
				}
			}
			catch (Exception exc)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров экрана " + Name + "." + exc.Message, 0));
				flg = false;
			}
			finally
			{
				if (outf != null)
                {
                    outf.Flush();
                    outf.Close();
                }
			}
			return flg;
		}
	
        //удаляет данные об экране. если файла параметров нет, то ничего не делает
		public void DeleteSettings()
		{
			// Removes the whole Screens\<Index> folder recursively, which also takes the Graph,
			// Gist and Table subfolders and both pen lists; failures are reported, not thrown.
			string path = Constants_Enums.PrjDir + ParentDevice.PrjName + "\\Screens\\" + Index.ToString();
			try
			{
				if (System.IO.Directory.Exists(path)) //удаляем папку с этим объектом
                {
                    System.IO.Directory.Delete(path, true);
                }
			}
			catch (Exception exc)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров экрана " + Name + "." + exc.Message, 0));
			}
		}
		#endregion
		#endregion
		
		#region Дочерние классы
		#region Класс Графика экрана
		/// <summary>
		/// Graph panel settings: each enumerated value is stored as an index into a Constants_Enums
		/// table and clamped by its setter to the last entry. They are kept in Graph.rmt inside the
		/// Graph subfolder of the parent screen's folder.
		/// </summary>
		public class GraphicClass : NamesClass
		{
			private ScreenClass ParentScreen;

			//------ данные ------
			public int MinPixForOneDiskr = 25;//для времени кратно 20 с и 10 с
			/// <summary>
			/// Bit 0 of ShowScreen's layout mask; starts at 1, so a new screen shows its graph.
			/// </summary>
			public byte Visible = 1;
			public byte PaperSpeed = 7;
			/// <summary>
			/// Starts true and is set again by every Set_PaperSpeed call, including ones that store
			/// the same value.
			/// </summary>
			public bool PaperSpeed_new = true;
			public byte PaperColor = 0;
			public byte GridEnable = 1;
			public byte GridStep = 20;
			public byte ShkalaNumElements = 6;
			public byte GridColor = 9;
			public byte Scale = 0;
			public byte UstEnable = 0;
			public byte PerfEnable = 1;
			public byte PenEnable = 1;
			public byte TimeEnable = 1;
			public byte DateEnable = 1;
			public byte FontColor = 1;
			/// <summary>
			/// A value of 1 is what makes ShowScreen carve out the discrete strip; any other value
			/// leaves it out.
			/// </summary>
			public byte DiskrEnable = 0;
			/// <summary>
			/// NonSerialized only affects runtime serialization; OkReady is also not among the
			/// fields written to Graph.rmt.
			/// </summary>
			[NonSerialized]
			public bool OkReady = false;

			


			/// <summary>
			/// Only stores the parent screen; every field keeps its default until LoadSettings or a
			/// setter changes it.
			/// </summary>
			public GraphicClass(ScreenClass ParentScreen)
			{
				this.ParentScreen = ParentScreen;
			}

			//установка параметра Visible
			public void Set_Visible(byte val)
			{
				if (val >= Constants_Enums.OnOff.Length) val = (byte)(Constants_Enums.OnOff.Length - 1);
				Visible = val;
			}

			//чтение номера параметра Visible
			public byte Get_Visible()
			{
				return Visible;
			}

			//чтение строкового значения параметра
			public string Getstr_Visible()
			{
				return SELVETIX.Variables.Constants_Enums.OnOff[(int)Visible];
			}


			//установка параметра PaperSpeed
			public void Set_PaperSpeed(byte val)
			{
				// Clamped like the other indices, after which the change flag is raised.
				if (val >= Constants_Enums.PaperSpeed.Length) val = (byte)(Constants_Enums.PaperSpeed.Length - 1);
				PaperSpeed = val;
				PaperSpeed_new = true;
			}

			//чтение номера параметра PaperSpeed
			public byte Get_PaperSpeed()
			{
				return PaperSpeed;
			}

			//чтение строкового значения параметра
			public string Getstr_PaperSpeed()
			{
				return SELVETIX.Variables.Constants_Enums.PaperSpeed[(int)PaperSpeed];
			}


			//установка параметра PaperColor
			public void Set_PaperColor(byte val)
			{
				if (val >= Constants_Enums.ColorList.Length) val = (byte)(Constants_Enums.ColorList.Length - 1);
				PaperColor = val;
			}

			//чтение номера параметра PaperColor
			public byte Get_PaperColor()
			{
				return PaperColor;
			}

			//чтение строкового значения параметра перевод в Color
			public System.Drawing.Color Getcol_PaperColor()
			{
				return SELVETIX.Variables.Constants_Enums.ColorList[(int)PaperColor];
			}


			//установка параметра GridEnable
			public void Set_GridEnable(byte val)
			{
				if (val >= Constants_Enums.YesNo.Length) val = (byte)(Constants_Enums.YesNo.Length - 1);
				GridEnable = val;
			}

			//чтение номера параметра GridEnable
			public byte Get_GridEnable()
			{
				return GridEnable;
			}

			//чтение строкового значения параметра
			public string Getstr_GridEnable()
			{
				return SELVETIX.Variables.Constants_Enums.YesNo[(int)GridEnable];
			}


			//установка параметра GridStep
			public void Set_GridStep(string val)
			{
				byte k;
				int k1 = 0;

				// Accepts whole numbers 1 to 60 (k1 < 61); "0", "61" or unparsable text keep the
				// old step. That range also keeps the cast to byte from wrapping.
				k1 = StrToInt(val, out k);
				if ((k1 >= 1) && (k1 < 61) && (k == 0))
                {
                    GridStep = (byte)k1;
                }
			}

			//чтение строкового значения параметра GridStep
			public string Getstr_GridStep()
			{
				return GridStep.ToString();
			}
			/// <summary>
			/// Accepts 1 to 100 by the same rule, which keeps the cast to the byte field in range.
			/// </summary>
			public void Set_ShkalaNumElements(string val)
			{
				byte k;
				int k1 = StrToInt(val, out k);
				if ((k1 >= 1) && (k1 <= 100) && (k == 0)) ShkalaNumElements = (byte)k1;
			}

			//чтение строкового значения параметра ShkalaNumElements
			public string Getstr_ShkalaNumElements()
			{
				return ShkalaNumElements.ToString();
			}

			//установка параметра GridColor
			public void Set_GridColor(byte val)
			{
				if (val >= Constants_Enums.ColorList.Length) val = (byte)(Constants_Enums.ColorList.Length - 1);
				GridColor = val;
			}

			//чтение номера параметра GridColor
			public byte Get_GridColor()
			{
				return GridColor;
			}

			//чтение строкового значения параметра перевод в Color
			public System.Drawing.Color Getcol_GridColor()
			{
				return SELVETIX.Variables.Constants_Enums.ColorList[(int)GridColor];
			}


			//установка параметра Scale
			public void Set_Scale(byte val)
			{
				if (val >= Constants_Enums.GraphicScale.Length) val = (byte)(Constants_Enums.GraphicScale.Length - 1);
				Scale = val;
			}

			//чтение номера параметра Scale
			public byte Get_Scale()
			{
				return Scale;
			}

			//чтение строкового значения параметра
			public string Getstr_Scale()
			{
				return SELVETIX.Variables.Constants_Enums.GraphicScale[(int)Scale];
			}


			//установка параметра UstEnable
			public void Set_UstEnable(byte val)
			{
				if (val >= Constants_Enums.YesNo.Length) val = (byte)(Constants_Enums.YesNo.Length - 1);
				UstEnable = val;
			}

			//чтение номера параметра UstEnable
			public byte Get_UstEnable()
			{
				return UstEnable;
			}

			//чтение строкового значения параметра
			public string Getstr_UstEnable()
			{
				return SELVETIX.Variables.Constants_Enums.YesNo[(int)UstEnable];
			}


			//установка параметра PerfEnable
			public void Set_PerfEnable(byte val)
			{
				if (val >= Constants_Enums.YesNo.Length) val = (byte)(Constants_Enums.YesNo.Length - 1);
				PerfEnable = val;
			}

			//чтение номера параметра PerfEnable
			public byte Get_PerfEnable()
			{
				return PerfEnable;
			}

			//чтение строкового значения параметра
			public string Getstr_PerfEnable()
			{
				return SELVETIX.Variables.Constants_Enums.YesNo[(int)PerfEnable];
			}


			//установка параметра PenEnable
			public void Set_PenEnable(byte val)
			{
				if (val >= Constants_Enums.YesNo.Length) val = (byte)(Constants_Enums.YesNo.Length - 1);
				PenEnable = val;
			}

			//чтение номера параметра PenEnable
			public byte Get_PenEnable()
			{
				return PenEnable;
			}

			//чтение строкового значения параметра
			public string Getstr_PenEnable()
			{
				return SELVETIX.Variables.Constants_Enums.YesNo[(int)PenEnable];
			}


			//установка параметра TimeEnable
			public void Set_TimeEnable(byte val)
			{
				if (val >= Constants_Enums.YesNo.Length) val = (byte)(Constants_Enums.YesNo.Length - 1);
				TimeEnable = val;
			}

			//чтение номера параметра TimeEnable
			public byte Get_TimeEnable()
			{
				return TimeEnable;
			}

			//чтение строкового значения параметра
			public string Getstr_TimeEnable()
			{
				return SELVETIX.Variables.Constants_Enums.YesNo[(int)TimeEnable];
			}


			//установка параметра DateEnable
			public void Set_DateEnable(byte val)
			{
				if (val >= Constants_Enums.YesNo.Length) val = (byte)(Constants_Enums.YesNo.Length - 1);
				DateEnable = val;
			}

			//чтение номера параметра DateEnable
			public byte Get_DateEnable()
			{
				return DateEnable;
			}

			//чтение строкового значения параметра
			public string Getstr_DateEnable()
			{
				return SELVETIX.Variables.Constants_Enums.YesNo[(int)DateEnable];
			}


			//установка параметра FontColor
			public void Set_FontColor(byte val)
			{
				if (val >= Constants_Enums.ColorList.Length) val = (byte)(Constants_Enums.ColorList.Length - 1);
				FontColor = val;
			}

			//чтение номера параметра FontColor
			public byte Get_FontColor()
			{
				return FontColor;
			}

			//чтение строкового значения параметра перевод в Color
			public System.Drawing.Color Getcol_FontColor()
			{
				return SELVETIX.Variables.Constants_Enums.ColorList[(int)FontColor];
			}

			//установка параметра DiskrEnable
			public void Set_DiskrEnable(byte val)
			{
				if (val >= Constants_Enums.YesNo.Length) val = (byte)(Constants_Enums.YesNo.Length - 1);
				DiskrEnable = val;
			}

			//чтение номера параметра DiskrEnable
			public byte Get_DiskrEnable()
			{
				return DiskrEnable;
			}

			//чтение строкового значения параметра
			public string Getstr_DiskrEnable()
			{
				return SELVETIX.Variables.Constants_Enums.YesNo[(int)DiskrEnable];
			}







			//загружает все настройки окна из программы->файла Программы
			public void LoadSettings()
			{
				// Reads Graph.rmt line by line in the order SaveSettings writes it; every line is
				// consumed even when it fails to parse, so later values stay in place. A missing
				// folder returns quietly, a missing file raises an error event.
				StreamReader inf = null;
				string st = "";
				byte k = 0;
				byte k1 = 0;

				string path = Constants_Enums.PrjDir + ParentScreen.ParentDevice.PrjName + "\\Screens\\" + ParentScreen.Index + "\\Graph";
				try
				{
					if (!System.IO.Directory.Exists(path))
                    { //Програма еще не сохранена в файле
                        return;
                    }
					if (!System.IO.File.Exists(path + "\\Graph.rmt"))
					{
						Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл графика не найден. Загрузка настроек невозможна.", 0));
						return;
					}
					inf = new StreamReader(path + "\\Graph.rmt");
					
					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_Visible(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					// Loading through Set_PaperSpeed also raises PaperSpeed_new.
					if (k == 0) Set_PaperSpeed(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_PaperColor(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_GridEnable(k1);

					// GridStep and ShkalaNumElements go through their string setters, which apply
					// their own range checks.
					Set_GridStep(inf.ReadLine());

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_GridColor(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_Scale(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_UstEnable(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_PerfEnable(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_PenEnable(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_TimeEnable(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_DateEnable(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_FontColor(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_DiskrEnable(k1);

					Set_ShkalaNumElements(inf.ReadLine());
				}
				catch (Exception exc)
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров графика экрана " + ParentScreen.Name + "." + exc.Message, 0));
				}
				finally
				{
					if (inf != null)
                    {
                        inf.Close();
                    }
				}
			}
			
            //сохраняет все настройки окна в файл Программы
			public bool SaveSettings()
			{
				// Writes fifteen lines, one per setting, in the order LoadSettings reads them;
				// File.Create replaces an older Graph.rmt. Returns false only when an exception
				// was caught and reported.
				StreamWriter outf = null;
				string path = Constants_Enums.PrjDir + ParentScreen.ParentDevice.PrjName 
					+ "\\Screens\\" + ParentScreen.Index + "\\Graph";
				bool flg = true;
				try
				{
					if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
					FileStream fs = System.IO.File.Create(path + "\\Graph.rmt");
					outf = new StreamWriter(fs);
					outf.WriteLine(Visible.ToString());
					outf.WriteLine(PaperSpeed.ToString());
					outf.WriteLine(PaperColor.ToString());
					outf.WriteLine(GridEnable.ToString());
					outf.WriteLine(GridStep.ToString());
					outf.WriteLine(GridColor.ToString());
					outf.WriteLine(Scale.ToString());
					outf.WriteLine(UstEnable.ToString());
					outf.WriteLine(PerfEnable.ToString());
					outf.WriteLine(PenEnable.ToString());
					outf.WriteLine(TimeEnable.ToString());
					outf.WriteLine(DateEnable.ToString());
					outf.WriteLine(FontColor.ToString());
					outf.WriteLine(DiskrEnable.ToString());
					outf.WriteLine(ShkalaNumElements.ToString());
				}
				catch (Exception exc)
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров графика экрана " + ParentScreen.Name + "." + exc.Message, 0));
					flg = false;
				}
				finally
				{
					if (outf != null)
                    {
                        outf.Flush();
                        outf.Close();
                    }
				}
				return flg;
			}
		}
		#endregion
		
		#region Класс Гистограммы
		/// <summary>
		/// Histogram panel settings, kept in Gist.rmt in the Gist subfolder; MinPixForOneStand and
		/// MinGistWidth size the histogram band that ShowScreen reserves.
		/// </summary>
		public class GistogramClass : NamesClass
		{
			private ScreenClass ParentScreen;

			//------ данные ------
			public int MinPixForOneStand = 40;	//ширина гистограммы = MinPixForOneStand*кол-во перьев, но не менее MinGistWidth
			public int MinGistWidth = 100;
			/// <summary>
			/// Bit 1 of ShowScreen's mask; it starts at 0, so a new screen shows no histogram until
			/// it is switched on.
			/// </summary>
			public byte Visible = 0;
			public byte PaperColor = 0;
			public int ShkalaNumElements = 20;
			public byte Scale = 0;
			public byte ShowTableRamka = 0;
		

			//--- методы ---
			public GistogramClass(ScreenClass ParentScreen)
			{
				this.ParentScreen = ParentScreen;
			}

			//установка параметра Visible
			public void Set_Visible(byte val)
			{
				if (val >= Constants_Enums.OnOff.Length) val = (byte)(Constants_Enums.OnOff.Length - 1);
				Visible = val;
			}

			//чтение номера надписи из массива строк Constants_Enums.OnOff
			public byte Get_Visible()
			{
				return Visible;
			}

			//чтение строкового значения параметра
			public string Getstr_Visible()
			{
				return SELVETIX.Variables.Constants_Enums.OnOff[(int)Visible];
			}


			//установка параметра PaperColor
			public void Set_PaperColor(byte val)
			{
				if (val >= Constants_Enums.ColorList.Length) val = (byte)(Constants_Enums.ColorList.Length - 1);
				PaperColor = val;
			}

			//чтение номера параметра PaperColor
			public byte Get_PaperColor()
			{
				return PaperColor;
			}

			//чтение строкового значения параметра перевод в Color
			public System.Drawing.Color Getcol_PaperColor()
			{
				return SELVETIX.Variables.Constants_Enums.ColorList[(int)PaperColor];
			}


			//установка параметра ShkalaNumElements
			public void Set_ShkalaNumElements(string val)
			{
				byte k;
				int k1 = StrToInt(val, out k);
				// Stored in an int here, but the accepted range is the same 1 to 100 as in
				// GraphicClass.
				if ((k1 >= 1) && (k1 <= 100) && (k == 0)) ShkalaNumElements = k1;
			}

			//чтение строкового значения параметра ShkalaNumElements
			public string Getstr_ShkalaNumElements()
			{
				return ShkalaNumElements.ToString();
			}

			//установка параметра Scale
			public void Set_Scale(byte val)
			{
				if (val >= Constants_Enums.GraphicScale.Length) val = (byte)(Constants_Enums.GraphicScale.Length - 1);
				// Scale also resizes the bars: 0 gives 40 pixels per pen, any other value 30. With
				// 3 pens that is 120 or 90, and 90 is raised to MinGistWidth 100 in ShowScreen.
				// MinPixForOneStand itself is not saved; loading Scale restores it.
				if (val == 0)
                {
                    MinPixForOneStand = 40;
                }
                else
                {
                    MinPixForOneStand = 30;
                }
                Scale = val;
			}

			//чтение номера параметра Scale
			public byte Get_Scale()
			{
				return Scale;
			}

			//чтение строкового значения параметра
			public string Getstr_Scale()
			{
				return SELVETIX.Variables.Constants_Enums.GraphicScale[(int)Scale];
			}


			//установка параметра ShowTableRamka
			public void Set_ShowTableRamka(byte val)
			{
				if (val >= Constants_Enums.YesNo.Length) val = (byte)(Constants_Enums.YesNo.Length - 1);
				ShowTableRamka = val;
			}

			//чтение номера параметра ShowTableRamka
			public byte Get_ShowTableRamka()
			{
				return ShowTableRamka;
			}

			//чтение строкового значения параметра
			public string Getstr_ShowTableRamka()
			{
				return SELVETIX.Variables.Constants_Enums.YesNo[(int)ShowTableRamka];
			}



			//загружает все настройки окна из программы->файла Программы
			public void LoadSettings()
			{
				// Reads five lines in SaveSettings order: Visible, PaperColor, ShkalaNumElements,
				// Scale, ShowTableRamka. A missing folder returns silently, a missing file raises
				// an error event.
				StreamReader inf = null;
				string st = "";
				byte k = 0;
				byte k1 = 0;

				string path = Constants_Enums.PrjDir + ParentScreen.ParentDevice.PrjName + "\\Screens\\" + ParentScreen.Index + "\\Gist";
				try
				{
					if (!System.IO.Directory.Exists(path))
                    { //Програма еще не сохранена в файле
                        return;
                    }
					if (!System.IO.File.Exists(path + "\\Gist.rmt"))
					{
						Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл гистограммы не найден. Загрузка настроек невозможна.", 0));
						return;
					}
					inf = new StreamReader(path + "\\Gist.rmt");
					
					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_Visible(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_PaperColor(k1);

					Set_ShkalaNumElements(inf.ReadLine());

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_Scale(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_ShowTableRamka(k1);
				}
				catch (Exception exc)
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров гистогр. экрана " + ParentScreen.Name + "." + exc.Message, 0));
				}
				finally
				{
					if (inf != null)
                    {
                        inf.Close();
                    }
				}
			}
			
            //сохраняет все настройки окна в файл Программы
			public bool SaveSettings()
			{
				// Returns false only after a caught and reported exception; File.Create replaces
				// any older Gist.rmt.
				StreamWriter outf = null;
				string path = Constants_Enums.PrjDir + ParentScreen.ParentDevice.PrjName 
					+ "\\Screens\\" + ParentScreen.Index + "\\Gist";
				bool flg = true;
				try
				{
					if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
					FileStream fs = System.IO.File.Create(path + "\\Gist.rmt");
					outf = new StreamWriter(fs);
					outf.WriteLine(Visible.ToString());
					outf.WriteLine(PaperColor.ToString());
					outf.WriteLine(ShkalaNumElements.ToString());
					outf.WriteLine(Scale.ToString());
					outf.WriteLine(ShowTableRamka.ToString());
				}
				catch (Exception exc)
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров гистогр. экрана " + ParentScreen.Name + "." + exc.Message, 0));
					flg = false;
				}
				finally
				{
					if (outf != null)
                    {
                        outf.Flush();
                        outf.Close();
                    }
				}
				return flg;
		
			}
		}
		#endregion
	
        #region Класс Таблицы
		/// <summary>
		/// Table panel settings, saved as four lines in Table.rmt in the Table subfolder; its
		/// static cell sizes set the table band ShowScreen reserves.
		/// </summary>
		public class TableClass : NamesClass
		{
			private ScreenClass ParentScreen;

			//------ данные ------
			public static int CellHeightStep = 4;
			/// <summary>
			/// Both sizes are static, so every screen shares them. Static initializers run in text
			/// order, so MaxCellHeight is 50 + 4 * 12 = 98 and is not recomputed if CellHeightStep
			/// changes later.
			/// </summary>
			public static int MaxCellHeight = 50 + CellHeightStep * 12;
			/// <summary>
			/// Bit 2 of ShowScreen's layout mask.
			/// </summary>
			public byte Visible = 1;
			public byte PaperColor = 0;
			public byte MaxMinEnable = 0;
			public byte HiLoEnable = 1;	

			//--- методы ---
			public TableClass(ScreenClass ParentScreen)
			{
				this.ParentScreen = ParentScreen;
			}

			//установка параметра Visible
			public void Set_Visible(byte val)
			{
				if (val >= Constants_Enums.OnOff.Length) val = (byte)(Constants_Enums.OnOff.Length - 1);
				Visible = val;
			}

			//чтение номера надписи из массива строк Constants_Enums.OnOff
			public byte Get_Visible()
			{
				return Visible;
			}

			//чтение строкового значения параметра
			public string Getstr_Visible()
			{
				return SELVETIX.Variables.Constants_Enums.OnOff[(int)Visible];
			}


			//установка параметра PaperColor
			public void Set_PaperColor(byte val)
			{
				if (val >= Constants_Enums.ColorList.Length) val = (byte)(Constants_Enums.ColorList.Length - 1);
				PaperColor = val;
			}

			//чтение номера параметра PaperColor
			public byte Get_PaperColor()
			{
				return PaperColor;
			}

			//чтение строкового значения параметра перевод в Color
			public System.Drawing.Color Getcol_PaperColor()
			{
				return SELVETIX.Variables.Constants_Enums.ColorList[(int)PaperColor];
			}


			//установка параметра MaxMinEnable
			public void Set_MaxMinEnable(byte val)
			{
				if (val >= Constants_Enums.YesNo.Length) val = (byte)(Constants_Enums.YesNo.Length - 1);
				MaxMinEnable = val;
			}

			//чтение номера параметра MaxMinEnable
			public byte Get_MaxMinEnable()
			{
				return MaxMinEnable;
			}

			//чтение строкового значения параметра
			public string Getstr_MaxMinEnable()
			{
				return SELVETIX.Variables.Constants_Enums.YesNo[(int)MaxMinEnable];
			}


			//установка параметра HiLoEnable
			public void Set_HiLoEnable(byte val)
			{
				if (val >= Constants_Enums.YesNo.Length) val = (byte)(Constants_Enums.YesNo.Length - 1);
				HiLoEnable = val;
			}

			//чтение номера параметра HiLoEnable
			public byte Get_HiLoEnable()
			{
				return HiLoEnable;
			}

			//чтение строкового значения параметра
			public string Getstr_HiLoEnable()
			{
				return SELVETIX.Variables.Constants_Enums.YesNo[(int)HiLoEnable];
			}

			

			//загружает все настройки окна из программы->файла Программы
			public void LoadSettings()
			{
				// Reads Visible, PaperColor, MaxMinEnable and HiLoEnable in that order, each
				// through its clamping setter; a line that fails to parse keeps the old value.
				StreamReader inf = null;
				string st = "";
				byte k = 0;
				byte k1 = 0;

				string path = Constants_Enums.PrjDir + ParentScreen.ParentDevice.PrjName + "\\Screens\\" + ParentScreen.Index + "\\Table";
				try
				{
					if (!System.IO.Directory.Exists(path))
                    { //Програма еще не сохранена в файле
                        return;
                    }
					if (!System.IO.File.Exists(path + "\\Table.rmt"))
					{
						Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл таблицы не найден. Загрузка настроек невозможна.", 0));
						return;
					}
					inf = new StreamReader(path + "\\Table.rmt");
					
					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_Visible(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_PaperColor(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_MaxMinEnable(k1);

					st = inf.ReadLine();
					k1 = StrToByte(st, out k);
					if (k == 0) Set_HiLoEnable(k1);
				}
				catch (Exception exc)
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров табл. экрана" + ParentScreen.Name + "." + exc.Message, 0));
				}
				finally
				{
					if (inf != null)
                    {
                        inf.Close();
                    }
				}
			}
			
            //сохраняет все настройки экрана в файл Программы
            public bool SaveSettings()
            {
                // Creates the folder if needed, replaces Table.rmt, and returns false only after a
                // reported exception.
                StreamWriter outf = null;
                string path = Constants_Enums.PrjDir + ParentScreen.ParentDevice.PrjName
                    + "\\Screens\\" + ParentScreen.Index + "\\Table";
                bool flg = true;
                try
                {
                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
                    FileStream fs = System.IO.File.Create(path + "\\Table.rmt");
                    outf = new StreamWriter(fs);
                    outf.WriteLine(Visible.ToString());
                    outf.WriteLine(PaperColor.ToString());
                    outf.WriteLine(MaxMinEnable.ToString());
                    outf.WriteLine(HiLoEnable.ToString());
                }
                catch (Exception exc)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров табл. экрана " + ParentScreen.Name + "." + exc.Message, 0));
                    flg = false;
                }
                finally
                {
                    if (outf != null)
                    {
                        outf.Flush();
                        outf.Close();
                    }
                }
                return flg;

            }
		}
		#endregion
		#endregion
	}
	#endregion
}
