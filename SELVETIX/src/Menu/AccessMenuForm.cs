/*
 * Lists user names from the main form's access list, lets the operator move through them with the
 * arrow keys, and asks for a password through the shared virtual keyboard. Every Paint rebuilds
 * the list from AccessList.User under its SyncRoot lock. Right or Enter opens the keyboard, which
 * passes the typed text back to SetPassword. A matching password makes the selected index the
 * current user and updates the main form's mode label; a wrong one only shows a message.
 */
#region Using directives
using System.Drawing;
using System.Windows.Forms;
using Menu.VirtualKeyboard;
#endregion

namespace Menu
{
  public class AccessMenuForm : Form
  {
    /// <summary>
    /// Item positions match positions in AccessList.User, and SetPassword depends on that to find
    /// the chosen user.
    /// </summary>
    private ListBox UsersList;
    private Label label1;
    /// <summary>
    /// Assigned only in the Paint handler, so SetPassword sees the list captured at the last
    /// repaint.
    /// </summary>
    private SELVETIX.Variables.Identify_User_class AccessList;

    public AccessMenuForm() {
      InitializeComponent();
    }

    protected override void Dispose( bool disposing ) {
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.UsersList = new System.Windows.Forms.ListBox();
        this.label1 = new System.Windows.Forms.Label();
        // 
        // UsersList
        // 
        this.UsersList.Items.Add("AAA");
        this.UsersList.Items.Add("aa1");
        this.UsersList.Location = new System.Drawing.Point(5, 24);
        this.UsersList.Size = new System.Drawing.Size(176, 194);
        // 
        // label1
        // 
        this.label1.Location = new System.Drawing.Point(5, 3);
        this.label1.Size = new System.Drawing.Size(179, 20);
        this.label1.Text = "Выбор пользователя";
        // 
        // AccessMenuForm
        // 
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.ControlBox = false;
        this.ClientSize = new System.Drawing.Size(186, 224);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.UsersList);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Text = "Доступ к меню";
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AccessMenuForm_KeyDown);
        this.Paint += new System.Windows.Forms.PaintEventHandler(this.AccessMenuForm_Paint);
    }

    private void AccessMenuForm_Paint(object sender, PaintEventArgs e)
    {
      // Read again on every repaint so the list follows the main form's current access list.
      AccessList = SELVETIX.MainForm.MForm.AccessC;
      UsersList.Items.Clear();
      // Locking SyncRoot keeps the enumeration from overlapping with other code that locks the
      // same root.
      lock (AccessList.User.SyncRoot)
      {
        foreach (SELVETIX.Variables.Identify_User_class.UserClass Use in AccessList.User)
        {
          UsersList.Items.Add(Use.Name);
        }
      }
      // The selection returns to the first user on every repaint.
      UsersList.SelectedIndex = 0;
    }

    /// <summary>
    /// Called by the virtual keyboard with the entered text; it uses the list's selected index
    /// directly as the index into AccessList.User.
    /// </summary>
    void SetPassword(string Pass)
    {
      SELVETIX.Variables.Identify_User_class.UserClass Use = (SELVETIX.Variables.Identify_User_class.UserClass)AccessList.User[UsersList.SelectedIndex];
      if (Use.IsCorrectPassword(Pass))
      {
        AccessList.CurrentUserID = UsersList.SelectedIndex;
        // The message dialog is moved to a fixed screen point before it is shown.
        SELVETIX.MainForm.MForm.Message.Location = new Point(228,240);
        SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.PasswordCorrectCaption, SELVETIX.Variables.Constants_Enums.PasswordCorrectText,
          1, (SELVETIX.MessageForm.sfHandler)null);
        SELVETIX.MainForm.MForm.ModeNameLbl.Text = "Главное меню ( " + AccessList.CurrentUser.Name + " )";
      }
      else
      {
        SELVETIX.MainForm.MForm.Message.Location = new Point(228,240);
        SELVETIX.MainForm.MForm.Message.ShowDialog(SELVETIX.Variables.Constants_Enums.PasswordInCorrectCaption, SELVETIX.Variables.Constants_Enums.PasswordInCorrectText,
          1, (SELVETIX.MessageForm.sfHandler)null);
      }
    }

    private void AccessMenuForm_KeyDown(object sender, KeyEventArgs e)
    {
      // F12 toggles the device's NeedToButtonSave flag, and PrintScreen calls BitmapSave(true).
      if (e.KeyCode == Keys.F12) 
      {
        SELVETIX.MainForm.MForm.Device.NeedToButtonSave = !SELVETIX.MainForm.MForm.Device.NeedToButtonSave;
      }
      else if ((e.KeyCode == Keys.Escape) ||
        (e.KeyCode == Keys.Left))
      {
        // Hide rather than Close keeps the instance alive so it can be shown again.
        Hide();
      }
      else if (e.KeyCode == Keys.Up)
      {
        // The bounds checks keep the selection inside the list at both ends.
        if (UsersList.SelectedIndex > 0)
        {
          UsersList.SelectedIndex--;
        }
      }
      else if (e.KeyCode == Keys.Down)
      {
        if (UsersList.SelectedIndex < UsersList.Items.Count - 1)
        {
          UsersList.SelectedIndex++;
        }
      }
      else if ((e.KeyCode == Keys.Right) ||
        (e.KeyCode == Keys.Enter))
      {
        // The keyboard opens against this form's right edge, level with its top.
        SELVETIX.MainForm.MForm.Keyboard.Location = new Point(this.Location.X + this.Width, this.Location.Y);
        SELVETIX.MainForm.MForm.Keyboard.ShowDialog("Введите пароль:", "",
          1, 0d, 0d, new Menu.VirtualKeyboard.VirtualKeyboardFullForm.Set_Val_Handler(SetPassword));
      }
      else if (e.KeyCode == Keys.PrintScreen)
      {
        SELVETIX.MainForm.MForm.BitmapSave(true);
      }
    }

  }
}
