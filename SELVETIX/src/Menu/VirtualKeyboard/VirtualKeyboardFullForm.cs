using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SELVETIX;

namespace Menu.VirtualKeyboard
{
	/// <summary>
	/// On-screen keyboard of the menu. Arrows move over the character grid and the row of keys
	/// under it, Enter types the character or works the key, Escape leaves without Set_Val.
	/// Modes: 0 text (Russian first), 1 text, 2 integer, 4 real, 5 formula, 6 units (Russian first),
	/// 7 date and time, 8 password. Modes 2, 4 and 7 show only the first row.
	/// </summary>
	public class VirtualKeyboardFullForm : Form
	{
		public delegate void Set_Val_Handler(string val);

		/// <summary>
		/// Both tables have 14 columns, which MenuKeyDown and OnPaint assume. English has 4 rows
		/// and Russian 5, so Rows changes with the language.
		/// </summary>
		public static char[,] Alphabet_eng = {
			{'1','2','3','4','5','6','7','8','9','0','.','-',':',' '},
			{'q','w','e','r','t','y','u','i','o','p','+','*','/','^'},
			{'a','s','d','f','g','h','j','k','l','(',')','[',']','='},
			{'z','x','c','v','b','n','m',',','_','<','>','|','&','!'}};
		public static char[,] Alphabet_rus = {
			{'1','2','3','4','5','6','7','8','9','0','.','-',':',' '},
			{'й','ц','у','к','е','н','г','ш','щ','з','х','ъ','+','*'},
			{'ф','ы','в','а','п','р','о','л','д','ж','э','ё','/','^'},
			{'я','ч','с','м','и','т','ь','б','ю',',','_','(',')','='},
			{'[',']','<','>','|','&','!','"','\'','%','#','?',';','№'}};
		/// <summary>
		/// Indexed as FirstFKey + Col. Numeric modes start at 2 and show only delete and enter.
		/// </summary>
		private static string[] FKeys = {"Рус/Eng", "Аа", "Удалить", "Ввод"};
		private static StringFormat Centered = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
		private const int CellW = 24, CellH = 22;

		private string Value = "";
		private string Hint;
		private byte Mode;
		private double MinVal, MaxVal;
		private bool Rus, Upper, Ok;
		/// <summary>Row == Rows is the row of keys; there Col counts the keys shown.</summary>
		private int Row, Col;

		public VirtualKeyboardFullForm()
		{
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ControlBox = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.Manual;
			this.BackColor = Color.White;
			this.DoubleBuffered = true;
			this.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold);
			this.KeyDown += new KeyEventHandler(MenuKeyDown);
		}

		private bool Numeric { get { return Mode == 2 || Mode == 4 || Mode == 7; } }
		private char[,] Alphabet { get { return Rus ? Alphabet_rus : Alphabet_eng; } }
		private int Rows { get { return Numeric ? 1 : Alphabet.GetLength(0); } }
		private int FirstFKey { get { return Numeric ? 2 : 0; } }

		public void ShowDialog(string Caption, string Val, byte Mode, double Min, double Max, Set_Val_Handler Set_Val)
		{
			this.Text = Caption;
			this.Value = Val == null ? "" : Val;
			this.Mode = Mode;
			MinVal = Min;
			MaxVal = Max;
			Rus = Mode == 0 || Mode == 6;
			Upper = Ok = false;
			Hint = null;
			Row = Col = 0;
			Relayout();
			base.ShowDialog();
			Application.DoEvents();
			// Called after the form has closed, so a setter's exception reaches the caller.
			if (Ok && Set_Val != null) Set_Val(Value);
		}

		private void Relayout()
		{
			// Width is 14*24+4 = 340. Height for Russian text is (5+2)*22+26 = 180, and for
			// numeric modes (1+2)*22+26 = 92. The form is then pulled back inside 800x600.
			this.ClientSize = new Size(14 * CellW + 4, (Rows + 2) * CellH + 26);
			if ((this.Location.Y + this.Height) > 600)
				this.Location = new Point(this.Location.X, 590 - this.Height);
			if ((this.Location.X + this.Width) > 800)
				this.Location = new Point(790 - this.Width, this.Location.Y);
		}

		private bool Check()
		{
			double D;
			DateTime T;
			string S = Value.Trim();
			switch (Mode)
			{
				case 2:
				case 4:
					// A comma is taken as the decimal point. Mode 2 parses with Integer style, so
					// "1.5" fails.
					if (!double.TryParse(S.Replace(',', '.'), Mode == 2 ? NumberStyles.Integer : NumberStyles.Float,
						CultureInfo.InvariantCulture, out D)) return false;
					// MaxVal <= MinVal, as in 0..0, turns the range check off.
					return MaxVal <= MinVal || (D >= MinVal && D <= MaxVal);
				case 7:
					return S == "00.00.0000 00:00:00" || DateTime.TryParseExact(S, "dd.MM.yyyy HH:mm:ss",
						CultureInfo.InvariantCulture, DateTimeStyles.None, out T);
			}
			return true;
		}

		private void Press()
		{
			if (Row < Rows)
			{
				Value += Upper ? Char.ToUpper(Alphabet[Row, Col]) : Alphabet[Row, Col];
				return;
			}
			switch (FirstFKey + Col)
			{
				// The language switch changes Rows, so Row is moved to keep the cursor on the key
				// row.
				case 0: Rus = !Rus; Row = Rows; Relayout(); break;
				case 1: Upper = !Upper; break;
				case 2: if (Value.Length > 0) Value = Value.Remove(Value.Length - 1, 1); break;
				case 3:
					if (Check())
					{
						Ok = true;
						this.Close();
					}
					else if ((Mode == 2 || Mode == 4) && MaxVal > MinVal)
						Hint = "Допустимо от " + MinVal + " до " + MaxVal;
					else
						Hint = "Неверное значение";
					break;
			}
		}

		private void MenuKeyDown(object sender, KeyEventArgs e)
		{
			// A grid row has 14 cells. The key row has N keys: 4, or 2 in numeric modes.
			int N = 4 - FirstFKey, Count = Row < Rows ? 14 : N;
			Hint = null;
			switch (e.KeyCode)
			{
				case Keys.Left: Col = (Col + Count - 1) % Count; break;
				case Keys.Right: Col = (Col + 1) % Count; break;
				case Keys.Up:
					// The column is scaled between the two rows. Key 3 of 4 maps to 3*14/4 = 10,
					// and cell 13 maps down to 13*4/14 = 3.
					if (Row == Rows) Col = Col * 14 / N;
					if (Row > 0) Row--;
					break;
				case Keys.Down:
					if (Row < Rows && ++Row == Rows) Col = Col * N / 14;
					break;
				case Keys.Enter: Press(); break;
				case Keys.Escape: this.Close(); break;
				case Keys.F12: MainForm.MForm.Device.NeedToButtonSave = !MainForm.MForm.Device.NeedToButtonSave; break;
				case Keys.PrintScreen: MainForm.MForm.BitmapSave(true); break;
			}
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Key width is 336/4 = 84, or 168 when only two keys are shown.
			int N = 4 - FirstFKey, W = 14 * CellW / N;
			g.DrawRectangle(Pens.Gray, 2, 2, 14 * CellW - 2, CellH - 2);
			g.DrawString(Mode == 8 ? new string('*', Value.Length) : Value, this.Font, Brushes.Black, 4, 5);
			for (int i = 0; i <= Rows; i++)
				for (int j = 0; j < (i < Rows ? 14 : N); j++)
				{
					Rectangle R = i < Rows ? new Rectangle(2 + j * CellW, 4 + (i + 1) * CellH, CellW - 2, CellH - 2)
						: new Rectangle(2 + j * W, 4 + (i + 1) * CellH, W - 2, CellH - 2);
					bool Cur = i == Row && j == Col;
					g.FillRectangle(Cur ? Brushes.MediumBlue : Brushes.Silver, R);
					g.DrawString(i < Rows ? (Upper ? Char.ToUpper(Alphabet[i, j]) : Alphabet[i, j]).ToString() : FKeys[FirstFKey + j],
						this.Font, Cur ? Brushes.White : Brushes.Black, R, Centered);
				}
			if (Hint != null) g.DrawString(Hint, this.Font, Brushes.Red, 4, 6 + (Rows + 2) * CellH);
		}
	}
}
