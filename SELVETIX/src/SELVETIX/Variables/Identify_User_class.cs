/*
 * Keeps the list of operator accounts, tracks which one is logged in, and stores each account on
 * the storage card. Each account holds a name, a password and a list of granted access levels.
 * AccessGrantedFor checks that list, and IsCorrectPassword checks a login attempt. LoadSettings
 * and SaveSettings read and write one text file per account in a folder named after its Index, so
 * Index must be set before either is called. Changing CurrentUserID or adding an account raises a
 * log event through Constants_Enums.
 */
using System;
using System.Collections;

namespace SELVETIX.Variables
{
	public class Identify_User_class
	{
		#region Inner Classes
		
		public class UserClass: NamesClass
		{
			public UserClass(string Name, string Password)
			{
				this.Name = Name;
				this.Password = Password;
				AccessList.TrimToSize();
			}

			public int Index = 0;
			public class AccessClass: NamesClass
			{
				public AccessClass(string Name, int ID)
				{
					this.Name = Name;
					this.AccessIndex = ID;
				}

				public int AccessIndex = 0;
				
			}

			public string Getstr_Pass()
			{
				return this.Password;
			}

			public void Setstr_Pass(string pss)
			{
				Password = pss;
			}

			/// <summary>
			/// Unlike Setstr_Pass, this ignores an empty string, so an empty password line read by
			/// LoadSettings leaves the current value in place.
			/// </summary>
			public void Set_Password(string val)
			{
				if (val.Length > 0) Password = val;
			}

			private bool pSupervizored = false;

			public bool Supervizored
			{
				get
				{
					return pSupervizored;
				}
				set
				{
					// никогда не нужно
				}
			}
		
			/// <summary>
			/// Either supervisor password is accepted for any account and sets Supervizored. Every
			/// call clears the flag first, so it reflects only the latest check.
			/// </summary>
			public bool IsCorrectPassword(string Pass)
			{
				pSupervizored = false;

				if ((Pass == this.SupervizorPassword) ||
					(Pass == this.SupervizorPassword1))
				{
					pSupervizored = true;
					return true;
				}
				// An account with an empty password, as AddUser creates, accepts any input.
				if (Password == "")  return true;
				if (Pass == Password) return true;
				return false;
			}
		
			private string SupervizorPassword =  "<SUPERVISOR_PASSWORD>";
			private string SupervizorPassword1 = "<SUPERVISOR_PASSWORD_1>";

			public string Password = "";

			public ArrayList AccessList = new ArrayList();

			/// <summary>
			/// Appends an entry under the lock without filtering duplicates. int.MaxValue is the
			/// full-access marker that AccessGrantedFor treats as matching every level.
			/// </summary>
			public void AddAccessedElement(int NewElement)
			{
				// Если новый элемент - полный доступ, добавляем элемент - доступен всем
				if (NewElement == int.MaxValue)
				{
					lock(AccessList.SyncRoot)
					{
						AccessList.Add(new AccessClass("Полный доступ", NewElement)); 
					}
				}
				else
				{
					//Переводим возможные новые элементы в старые
					if (NewElement >= Constants_Enums.AccessArray.Length) 
						NewElement = Constants_Enums.AccessArray.Length - 1;
					//Специально используем lock на свойство SyncRoot объекта коллекции
					//Это необходимо, поскольку в любой момент может выполняться другой поток, обращающийся к коллекции
					//(thread-safety - функционирование в блокируемом режиме - примитив, лишающий других потоков возможности доступа к ресурсу во время эксплуатации)
					lock(AccessList.SyncRoot)
					{
						// Indexes past the end of AccessArray are clamped to its last entry, so
						// with a five-entry array a stored 7 is added as 4.
						AccessList.Add(new AccessClass(Constants_Enums.AccessArray[NewElement], NewElement));
					}
				}
			}

			public void RemoveAccessedElement(int index)
			{
				lock(AccessList.SyncRoot)
				{
					AccessList.RemoveAt(index);
				}
			}

			/// <summary>
			/// True if any entry equals Level or is the full-access marker. The lock keeps the list
			/// from changing during the scan.
			/// </summary>
			public bool AccessGrantedFor(int Level)
			{
				lock(AccessList.SyncRoot)
				{
					foreach (AccessClass AC in AccessList)
					{
						if ((AC.AccessIndex == Level) || (AC.AccessIndex == int.MaxValue))
							return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Reads Users\&lt;Index&gt;\User.selvetix: the name, then the password, then one
			/// access index per line. Entries are appended to whatever AccessList already holds.
			/// Returns false when the folder or file is missing or reading fails.
			/// </summary>
			public bool LoadSettings()
			{
				string P_Dir = "\\Storage Card\\Projects";
				string Str = "";
				byte i = 0;
				bool Ok = true;
				int  j = 0;
				System.IO.StreamReader m_streamReader = null;
				
				string TempDirName = "\\" + Index.ToString();
				string TempDir = P_Dir + "\\Users" + TempDirName;

				try
				{
					// проверяем директорию пользователя
					if (!System.IO.Directory.Exists(TempDir)) return false;

					// Проверяем наличие файла пользователя
					if (!System.IO.File.Exists(TempDir + "\\User.selvetix"))
					{
						Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл пользователя не найден.", 0));
						return false;
					}
					m_streamReader = new System.IO.StreamReader(TempDir + "\\User.selvetix");
			
					Set_Name(m_streamReader.ReadLine());
					Set_Password(m_streamReader.ReadLine());

					Str = m_streamReader.ReadLine();
					while (Str != null)
					{
						// Lines that do not parse as an int give a nonzero error code and are
						// skipped. A saved int.MaxValue line restores full access.
						j = StrToInt(Str, out i);
						if (i == 0) this.AddAccessedElement(j);
						Str = m_streamReader.ReadLine();
					}
				}
				catch(Exception E)
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров пользователя " + Name + "." + E.Message, 0));
					Ok = false;
				}
				finally
				{
					// Закрываем StreamReader 
					if (m_streamReader != null) m_streamReader.Close();
				}

				return Ok;
			}

			/// <summary>
			/// Writes the same layout LoadSettings reads. It creates the folder if needed and
			/// overwrites any earlier file.
			/// </summary>
			public bool SaveSettings()
			{
				System.IO.StreamWriter  m_streamWriter = null;
				string P_Dir = "\\Storage Card\\Projects";
				bool Ok = true;

				string TempDirName = "\\" + Index.ToString();
				string TempDir = P_Dir + "\\Users" + TempDirName;
				try 
				{
					// проверяем директорию пользователя
					if (!System.IO.Directory.Exists(TempDir)) 
						System.IO.Directory.CreateDirectory(TempDir);

					// Создаём объект StreamWriter - для записи файла
					System.IO.FileStream fs = System.IO.File.Create(TempDir + "\\User.selvetix");
					m_streamWriter = new System.IO.StreamWriter(fs);

					// Записываем имя, пароль и список доступных элементов
					m_streamWriter.WriteLine(this.Name);
					m_streamWriter.WriteLine(this.Password);
					lock(AccessList.SyncRoot)
					{	
						foreach (AccessClass AC in AccessList)
						{
							m_streamWriter.WriteLine(AC.AccessIndex.ToString());
						}
					}
					
				}
				catch(Exception E)
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров пользователя " + Name + "." + E.Message, 0));
					Ok = false;
				}
				finally 
				{
					// Закрываем StreamWriter 
					if (m_streamWriter != null) 
					{
						m_streamWriter.Flush();
						m_streamWriter.Close();
					}
				}

				return Ok;
			}

			/// <summary>
			/// Deletes the account's folder and everything in it. A missing folder is left alone,
			/// and any failure only raises the error event.
			/// </summary>
			public void DeleteSettings()
			{
				string P_Dir = "\\Storage Card\\Projects";
				string TempDirName = "\\" + Index.ToString();
				string TempDir = P_Dir + "\\Users" + TempDirName;
			
				try
				{
					// проверяем директорию пользователя
					if (!System.IO.Directory.Exists(TempDir)) return;

					System.IO.Directory.Delete(TempDir, true);
				}
				catch(Exception E)
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров пользователя " + 
						Name + "." + E.Message, 0));
				}
			}
		}
		#endregion
		
		#region Public vars

		public ArrayList User = new ArrayList();

		public int    MaxUserCount = 20;
		private int   pCurrentUserID = -1;

		#endregion

		#region Public properties

		public int CurrentUserID
		{
			get
			{
				return pCurrentUserID;
			}
			set
			{
				string CurrentUserName = "";
				string NewUserName = "";
				// Nothing happens when the value is unchanged. The old name is read before the
				// switch, and the event fires only if the new position resolves to an account, so
				// moving to -1 is silent.
				if (value != pCurrentUserID)
				{
					if (CurrentUser != null)
						CurrentUserName = CurrentUser.Name;
					else
						CurrentUserName = "";
					this.pCurrentUserID = value;
					if (CurrentUser != null)
					{
						NewUserName = CurrentUser.Name;
						Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Вход в меню/смена пользователя: " + CurrentUserName + "->" + NewUserName, 0));
					}
				}
			}
		}

		/// <summary>
		/// Returns null for -1 or for a position at or past the end of the list, e.g. 3 when only
		/// three accounts exist.
		/// </summary>
		public UserClass CurrentUser
		{
			get
			{
				if (CurrentUserID == -1) return null;
				if (CurrentUserID >= User.Count) return null;
				return (UserClass)User[CurrentUserID];
			}
		}

		#endregion

		#region Public consructor

		/// <summary>
		/// Every instance starts with one built-in administrator with password "0" and full access.
		/// Its Index stays 0, so it uses folder Users\0.
		/// </summary>
		public Identify_User_class()
		{
			((UserClass)User[User.Add(new UserClass("Администратор", "0"))]).AddAccessedElement(int.MaxValue);
			User.TrimToSize();
		}
		#endregion

		#region Public methods

		public void AddUser(string need)
		{
			int MaxNum = 0;

			byte K = 1;
			// Numbering starts at count + 1 and rises until no account has that name. With three
			// accounts and "Пользователь 4" already taken, the new one is "Пользователь 5".
			byte i = (byte)User.Count;
			i++;
			string needstr = "Пользователь " + i.ToString();
			lock(User.SyncRoot)
			{
				while (K == 1)
				{
					K = 0;
					foreach(UserClass AC in User)
					{
						if (AC.Name == needstr)
						{
							i++;
							needstr = "Пользователь " + i.ToString();
							K = 1;
							break;
						}
					}
				}
				// Index is taken as the largest existing Index plus one, so it never equals any
				// Index already in the list.
				foreach (UserClass UC in User)
				{
					if (UC.Index > MaxNum) MaxNum = UC.Index;
				}
				MaxNum++;
				
				((UserClass)User[User.Add(new UserClass(needstr, ""))]).Index = MaxNum;
				User.TrimToSize();
			}
			
			Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Добавлен пользователь: " + needstr + ".", 0));
		}
		#endregion
	}
}
