/*
 * Runs a full-screen form that starts the device, shows its screens and menu, and keeps error and
 * event journals. Main hides the task bar and sets the work area. It then runs the form and, once
 * the message loop ends, starts the update program. MainForm_Load subscribes the journal handlers,
 * loads both journals, creates Device, starts the threads and the one-second timer, and then shows
 * the first screen or the main menu. OnError, OnEvent and COM_InputEvent only add lines to two
 * queues; timer1_Tick empties them into the lists and the rotating log files on the UI thread.
 * ProcessCmdKey sends every key to MainForm_KeyDown, which passes it to the menu, to an installed
 * key delegate, or to the control-panel item numbering that CmdPnlNavigation and MenuKeyUpDown
 * share.
 */
#region using
using System;
using System.Drawing;
using System.Collections;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using SELVETIX.Variables;
using ImageEditor;
using OpenNETCF.WindowsCE;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Win32;
using SysCore;
#endregion

namespace SELVETIX
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm :Form
	{
        /// <summary>
        /// Joined with ReleaseDate in MainForm_Load into the version text of VersionLbl and the
        /// start form, replacing the text set in InitializeComponent.
        /// </summary>
        public static string ReleaseVersion = "2.4.0077";
        public static string ReleaseDate = "27.08.2010";
        /// <summary>
        /// Single instance, assigned by Main before the message loop starts. COM_InputEvent,
        /// BitmapSave and MainForm_Load reach the form through this field instead of through this.
        /// </summary>
        public static MainForm MForm = null;
        /// <summary>
        /// Shown at the start of MainForm_Load, then hidden, disposed and set to null after the
        /// five-second pause, so it is null for the rest of the program.
        /// </summary>
        public LogoForm Logo = null;
        /// <summary>
        /// Collects startup progress lines through LoadLogAdd. It is disposed and set to null at
        /// the end of MainForm_Load, so any later use must check for null.
        /// </summary>
        public StartDemoForm StartForm = null;
        /// <summary>
        /// Created during MainForm_Load. BitmapSave uses it to show the missing-disk warning when
        /// dialogs are requested.
        /// </summary>
        public MessageForm Message = null;
        /// <summary>
        /// Created during MainForm_Load. ModeNameLbl_TextChanged reads CurrentUser and User from it
        /// to log in user 0 automatically and to add the user's name to the mode label.
        /// </summary>
        public Variables.Identify_User_class AccessC = null;
        public Menu.VirtualKeyboard.VirtualKeyboardFullForm Keyboard = null;
        public Menu.UniSelMenuForm UniSelForm = null;
        /// <summary>
        /// GraphikF, GistF, TableF and DiskretF are created near the end of MainForm_Load. They are
        /// non-top-level forms added to this form's Controls.
        /// </summary>
        public Chart.GraphikForm GraphikF = null;
        public Chart.GistogrammForm GistF = null;
        public Chart.TableForm TableF = null;
        public Chart.DiskretForm DiskretF = null;
        #region Variables
        /// <summary>
        /// Set at construction and used to stamp journal lines until the first timer tick replaces
        /// it.
        /// </summary>
        public DateTime DataTimeSys = global::Menu.Time.GetDateTime();
        public DateTime DataTimeSys1 = global::Menu.Time.GetDateTime();
        public FuncCalc FCalc = new FuncCalc();
        public Menu.InfoForm InfoBox = new Menu.InfoForm();
        /// <summary>
        /// Stays null until MainForm_Load creates it after the project loads. MainForm_KeyDown, the
        /// journal and tree key handlers, and MainForm_MouseDown all go through NewMenu.menu.
        /// </summary>
        public RMTMenu.RMT_Menu NewMenu = null;
        /// <summary>
        /// Stays null until MainForm_Load creates it after both journals load. OnEvent checks it
        /// for null, and timer1 is enabled only after it exists.
        /// </summary>
        public Variables.DeviceVariables Device = null;
        public OnKeyPressed OnMenuKeyPressed = null;
        /// <summary>
        /// While this is non-null in menu mode, MainForm_KeyDown gives it every key and does
        /// nothing else. The journal and tree key handlers set it back to null on Escape, which
        /// returns keys to the main menu.
        /// </summary>
        public OnKeyPressed OnValmetraMenuKeyPressed = null;
        /// <summary>
        /// F1 toggles it in menu mode. OnCOMPortExchangeError records nothing while it is false, so
        /// errors from that time are dropped rather than buffered.
        /// </summary>
        public bool EnableExLog = false;
        /// <summary>
        /// Size in bytes at which 10.log is rotated before the next write.
        /// </summary>
        long MaxFileLength = 5000;
        /// <summary>
        /// Both queues are guarded by their own SyncRoot. Producers on other threads add under the
        /// lock. timer1_Tick drains and clears under the same lock, so a line added during a drain
        /// is either written in that drain or kept for the next one.
        /// </summary>
        ArrayList ErrorsArray = new ArrayList();// При ошибке все ошибки записываются в этот ArrayList, а в timer1_Tick
                                                // все они для показа в ErrorLog переносятся из этого ArrayList
        ArrayList EventsArray = new ArrayList();
        #endregion
        #region Windows Form Designer generated code

        /// <summary>
        /// Cleared for the length of a power failure so timer1_Tick does nothing.
        /// </summary>
        private bool TimerEnableFlag = true;
        
        /// <summary>
        /// Rewritten from DataTimeSys on every tick. Its text from InitializeComponent is shown
        /// only until the first tick.
        /// </summary>
        private System.Windows.Forms.Label MainFormDateTimeLabel;
        /// <summary>
        /// Its interval is 1000 ms. It is enabled only near the end of MainForm_Load, after
        /// Threads.StartThreads, so the first tick already has Device and running threads.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// An 800 by 32 strip along the top. It holds the status panels, the device name, the
        /// storage bar and the clock.
        /// </summary>
        public System.Windows.Forms.Panel StatusBar;
        /// <summary>
        /// Any change to its text runs ModeNameLbl_TextChanged. Setting it to "Главное меню" is
        /// what triggers the automatic login.
        /// </summary>
        public System.Windows.Forms.Label ModeNameLbl;
        public System.Windows.Forms.Panel EmulPnl;
        public System.Windows.Forms.Label EmulLbl;
        /// <summary>
        /// Holds error lines newest first. It is filled from the files at startup and from
        /// ErrorsArray on each tick, and capped at 1000 lines. OnErrorLogKeyDown scrolls it.
        /// </summary>
        public System.Windows.Forms.ListBox ErrorLog;
        /// <summary>
        /// The control-panel buttons map to item numbers: MainMenuBtn is item 1, PrevScreenBtn is
        /// CountPunkts-1 and NextScreenBtn is CountPunkts. Only MenuKeyUpDown changes their colors.
        /// </summary>
        private OpenNETCF.Windows.Forms.ButtonEx NextScreenBtn;
        private OpenNETCF.Windows.Forms.ButtonEx PrevScreenBtn;
        private OpenNETCF.Windows.Forms.ButtonEx MainMenuBtn;
        /// <summary>
        /// True while the main menu owns the keys. MainForm_KeyDown branches on it first, and
        /// timer1_Tick does not auto-switch screens while it is set. Escape, Enter on item 1 and a
        /// start without screens all set it to true.
        /// </summary>
        public bool MenuMode = false;
        /// <summary>
        /// Starts at 100 until navigation or MainForm_Load sets a real item.
        /// </summary>
        public int CurrPunkt = 100;
        /// <summary>
        /// Highest item number, which belongs to the next-screen button. Right and Left in
        /// CmdPnlNavigation wrap CurrPunkt within 1 to this value. It is read again after
        /// ShowScreen when the screen changes.
        /// </summary>
        public int CountPunkts = 0;
        /// <summary>
        /// Item 2 outside setpoint-test mode. Enter on it toggles TypeOfScreenData between 0 and 1.
        /// </summary>
        public OpenNETCF.Windows.Forms.ButtonEx ArhiveBtn;
        public System.Windows.Forms.Panel ArhivPnl;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// A 25-pixel bar at the bottom of the form. It is hidden whenever menu mode is entered
        /// from the keyboard or at startup.
        /// </summary>
        public System.Windows.Forms.Panel ControlPnl;
        /// <summary>
        /// Ch1btn to Ch12btn are items 3 to 14. ChN is item N+2, so Ch5btn is item 7 and toggles
        /// pen index 4. They are added to ChPnl out of numeric order, but their X positions follow
        /// the numbers.
        /// </summary>
        public OpenNETCF.Windows.Forms.ButtonEx Ch12btn;
        public OpenNETCF.Windows.Forms.ButtonEx Ch11btn;
        public OpenNETCF.Windows.Forms.ButtonEx Ch10btn;
        public OpenNETCF.Windows.Forms.ButtonEx Ch9btn;
        public OpenNETCF.Windows.Forms.ButtonEx Ch8btn;
        public OpenNETCF.Windows.Forms.ButtonEx Ch7btn;
        public OpenNETCF.Windows.Forms.ButtonEx Ch6btn;
        public OpenNETCF.Windows.Forms.ButtonEx Ch4btn;
        public OpenNETCF.Windows.Forms.ButtonEx Ch5btn;
        public OpenNETCF.Windows.Forms.ButtonEx Ch3btn;
        public OpenNETCF.Windows.Forms.ButtonEx Ch2btn;
        public OpenNETCF.Windows.Forms.ButtonEx Ch1btn;
        /// <summary>
        /// SpeedDown is item ChCount+3 and SpeedUp is item ChCount+4. Both exist in the numbering
        /// only while PSpeedEnabled is true.
        /// </summary>
        private OpenNETCF.Windows.Forms.ButtonEx SpeedDown;
        private OpenNETCF.Windows.Forms.ButtonEx SpeedUp;
        /// <summary>
        /// Holds the paper-speed text and its two arrow buttons. PSpeedTxt shows the entry of
        /// Constants_Enums.PaperSpeed for the active screen's current speed index.
        /// </summary>
        public Panel PSpeedPnl;
        public Panel ChPnl;
        public Label ScrNumTxt;
        public Label PSpeedTxt;
        /// <summary>
        /// Number of channel items. The switches in CmdPnlNavigation and MenuKeyUpDown have cases
        /// only for items 3 to 14, which is a ChCount of up to 12.
        /// </summary>
        public int ChCount = 12;
        /// <summary>
        /// When true, the two paper-speed items are inserted between the last channel and the
        /// screen buttons. This shifts nothing before them and uses CountPunkts-1 and CountPunkts
        /// for the screen buttons either way.
        /// </summary>
        public bool PSpeedEnabled = false;
        /// <summary>
        /// PeriferalTestTreeLoad clears and rebuilds its nodes, so the sample nodes from
        /// InitializeComponent never survive the first load.
        /// </summary>
        public TreeView PeriferalTestTree;
        /// <summary>
        /// Its interval is 1000 ms. PeriferalTestTreeLoad enables it, and Escape or F8 in
        /// OnPeriferalTestTreeKeyDown disables it again.
        /// </summary>
        private System.Windows.Forms.Timer PeriferalTestTimer;
        public System.Windows.Forms.Panel TestUstPnl;
        public System.Windows.Forms.Label TestUstLbl;
        /// <summary>
        /// PrevUstBtn and NextUstBtn are the two buttons behind item 2 in setpoint-test mode.
        /// TestUstBtnInd 1 selects PrevUstBtn and 2 selects NextUstBtn.
        /// </summary>
        public OpenNETCF.Windows.Forms.ButtonEx PrevUstBtn;
        public OpenNETCF.Windows.Forms.ButtonEx NextUstBtn;
        /// <summary>
        /// Only 1 or 2. Right and Left in CmdPnlNavigation change it within that range, and
        /// entering menu mode resets it to 1.
        /// </summary>
        public int TestUstBtnInd = 1;
        /// <summary>
        /// MainForm_Load replaces the text from InitializeComponent with one built from
        /// ReleaseVersion and ReleaseDate.
        /// </summary>
        public System.Windows.Forms.Label VersionLbl;
        /// <summary>
        /// Holds COM exchange errors newest first, capped at 100 by OnCOMPortExchangeError.
        /// </summary>
        public ListBox ErrList;
        public Label ErrListLabel;
        /// <summary>
        /// RECPnl shows while either RegOnLine or RegOnLineF is set. RECFPnl beside it shows only
        /// for RegOnLineF. timer1_Tick sets both on every tick.
        /// </summary>
        public Panel RECPnl;
        private Label label4;
        public Panel RECFPnl;
        private Label label5;
        private Label label6;
        /// <summary>
        /// Visible exactly while Device.ALARM is true, as refreshed by each tick.
        /// </summary>
        public Panel AlarmPnl;
        /// <summary>
        /// Shows the percentage of the storage card in use, computed in timer1_Tick. It is forced
        /// to 95 or 100 when the low-memory flags are set.
        /// </summary>
        private ProgressBar HardSpaceBar;
        /// <summary>
        /// RezervPnl follows the DSR state of the port whose PortType is true, and AccPnl shows
        /// when that port's CTS is false. LowMemPnl follows Device.LowMemory on each tick.
        /// </summary>
        public Panel RezervPnl;
        private Label label8;
        public Panel AccPnl;
        public Label label9;
        public Panel LowMemPnl;
        private Label label10;
        public Panel RezervaNetPnl;
        private Label label11;
        /// <summary>
        /// Holds event lines newest first. It is filled from the files at startup and from
        /// EventsArray on each tick, and capped at 1000 lines.
        /// </summary>
        public ListBox EventLog;
        public Label GCLabel;
        public Label label7;
        public Label label12;
        /// <summary>
        /// A large label that Escape, or Enter on item 1, shows when entering the menu outside test
        /// mode. The first Enter or Right in menu mode hides it again.
        /// </summary>
        private Label DevNameL;
        /// <summary>
        /// Shows "device name ( project name )". timer1_Tick rewrites it only when Device flags a
        /// new device or project name.
        /// </summary>
        private Label DevNameLbl;
        #endregion
        /// <summary>
        /// Builds the controls. It then adds an idle handler that, after every batch of messages,
        /// moves focus to a visible top-level form if none holds it.
        /// </summary>
        public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Без оконного менеджера (Mono) фокус не возвращается видимой форме после закрытия или скрытия другой
			Application.Idle += delegate
			{
				// Starts from this form. The loop replaces it with the last visible top-level form
				// in Application.OpenForms. Example: with MainForm and a visible dialog opened
				// after it and neither holding focus, the dialog gets focus.
				Form top = this;
				foreach (Form f in Application.OpenForms)
				{
					if (f.TopLevel && f.Visible)
					{
						// If any visible top-level form already contains focus, the handler leaves
						// focus where it is instead of moving it.
						if (f.ContainsFocus) return;
						top = f;
					}
				}
				top.Focus();
			};
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child forms that MainForm_Load adds to Controls are disposed by the base class
            // together with the other child controls.
            base.Dispose(disposing);
        }
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode();
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode();
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode();
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode();
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode();
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode();
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode();
            this.StatusBar = new System.Windows.Forms.Panel();
            this.RezervaNetPnl = new System.Windows.Forms.Panel();
            this.label11 = new System.Windows.Forms.Label();
            this.LowMemPnl = new System.Windows.Forms.Panel();
            this.label10 = new System.Windows.Forms.Label();
            this.AccPnl = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.RezervPnl = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.AlarmPnl = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.RECFPnl = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.RECPnl = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.TestUstPnl = new System.Windows.Forms.Panel();
            this.TestUstLbl = new System.Windows.Forms.Label();
            this.ArhivPnl = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.DevNameLbl = new System.Windows.Forms.Label();
            this.HardSpaceBar = new System.Windows.Forms.ProgressBar();
            this.MainFormDateTimeLabel = new System.Windows.Forms.Label();
            this.ModeNameLbl = new System.Windows.Forms.Label();
            this.EmulPnl = new System.Windows.Forms.Panel();
            this.EmulLbl = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer();
            this.EventLog = new System.Windows.Forms.ListBox();
            this.ErrorLog = new System.Windows.Forms.ListBox();
            this.ControlPnl = new System.Windows.Forms.Panel();
            this.NextUstBtn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.PrevUstBtn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.ScrNumTxt = new System.Windows.Forms.Label();
            this.PSpeedPnl = new System.Windows.Forms.Panel();
            this.PSpeedTxt = new System.Windows.Forms.Label();
            this.SpeedUp = new OpenNETCF.Windows.Forms.ButtonEx();
            this.SpeedDown = new OpenNETCF.Windows.Forms.ButtonEx();
            this.ChPnl = new System.Windows.Forms.Panel();
            this.Ch11btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.Ch10btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.Ch9btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.Ch8btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.Ch7btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.Ch6btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.Ch4btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.Ch5btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.Ch3btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.Ch2btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.Ch1btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.Ch12btn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.ArhiveBtn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.MainMenuBtn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.PrevScreenBtn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.NextScreenBtn = new OpenNETCF.Windows.Forms.ButtonEx();
            this.PeriferalTestTree = new System.Windows.Forms.TreeView();
            this.PeriferalTestTimer = new System.Windows.Forms.Timer();
            this.VersionLbl = new System.Windows.Forms.Label();
            this.DevNameL = new System.Windows.Forms.Label();
            this.ErrListLabel = new System.Windows.Forms.Label();
            this.ErrList = new System.Windows.Forms.ListBox();
            this.GCLabel = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            // 
            // StatusBar
            // 
            this.StatusBar.BackColor = System.Drawing.Color.Black;
            this.StatusBar.Controls.Add(this.RezervaNetPnl);
            this.StatusBar.Controls.Add(this.LowMemPnl);
            this.StatusBar.Controls.Add(this.AccPnl);
            this.StatusBar.Controls.Add(this.RezervPnl);
            this.StatusBar.Controls.Add(this.AlarmPnl);
            this.StatusBar.Controls.Add(this.RECFPnl);
            this.StatusBar.Controls.Add(this.RECPnl);
            this.StatusBar.Controls.Add(this.TestUstPnl);
            this.StatusBar.Controls.Add(this.ArhivPnl);
            this.StatusBar.Controls.Add(this.DevNameLbl);
            this.StatusBar.Controls.Add(this.HardSpaceBar);
            this.StatusBar.Controls.Add(this.MainFormDateTimeLabel);
            this.StatusBar.Controls.Add(this.ModeNameLbl);
            this.StatusBar.Controls.Add(this.EmulPnl);
            this.StatusBar.Size = new System.Drawing.Size(800, 32);
            // 
            // RezervaNetPnl
            // 
            this.RezervaNetPnl.BackColor = System.Drawing.Color.Yellow;
            this.RezervaNetPnl.Controls.Add(this.label11);
            this.RezervaNetPnl.Location = new System.Drawing.Point(204, 18);
            this.RezervaNetPnl.Size = new System.Drawing.Size(85, 13);
            this.RezervaNetPnl.Visible = false;
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.label11.ForeColor = System.Drawing.Color.Black;
            this.label11.Location = new System.Drawing.Point(2, -1);
            this.label11.Size = new System.Drawing.Size(78, 16);
            this.label11.Text = "резерва нет";
            this.label11.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // LowMemPnl
            // 
            this.LowMemPnl.BackColor = System.Drawing.Color.Orange;
            this.LowMemPnl.Controls.Add(this.label10);
            this.LowMemPnl.Location = new System.Drawing.Point(290, 3);
            this.LowMemPnl.Size = new System.Drawing.Size(59, 14);
            this.LowMemPnl.Visible = false;
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold);
            this.label10.ForeColor = System.Drawing.Color.Black;
            this.label10.Location = new System.Drawing.Point(2, -1);
            this.label10.Size = new System.Drawing.Size(54, 16);
            this.label10.Text = "память";
            this.label10.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // AccPnl
            // 
            this.AccPnl.BackColor = System.Drawing.Color.Yellow;
            this.AccPnl.Controls.Add(this.label9);
            this.AccPnl.Location = new System.Drawing.Point(236, 18);
            this.AccPnl.Size = new System.Drawing.Size(53, 13);
            this.AccPnl.Visible = false;
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.label9.ForeColor = System.Drawing.Color.Black;
            this.label9.Location = new System.Drawing.Point(2, -1);
            this.label9.Size = new System.Drawing.Size(48, 16);
            this.label9.Text = "АКК";
            this.label9.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // RezervPnl
            // 
            this.RezervPnl.BackColor = System.Drawing.Color.Red;
            this.RezervPnl.Controls.Add(this.label8);
            this.RezervPnl.Location = new System.Drawing.Point(236, 3);
            this.RezervPnl.Size = new System.Drawing.Size(53, 14);
            this.RezervPnl.Visible = false;
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold);
            this.label8.ForeColor = System.Drawing.Color.Black;
            this.label8.Location = new System.Drawing.Point(2, -1);
            this.label8.Size = new System.Drawing.Size(48, 16);
            this.label8.Text = "резерв";
            this.label8.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // AlarmPnl
            // 
            this.AlarmPnl.BackColor = System.Drawing.Color.Red;
            this.AlarmPnl.Controls.Add(this.label6);
            this.AlarmPnl.Location = new System.Drawing.Point(512, 3);
            this.AlarmPnl.Size = new System.Drawing.Size(119, 14);
            this.AlarmPnl.Visible = false;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.label6.ForeColor = System.Drawing.Color.White;
            this.label6.Location = new System.Drawing.Point(6, -1);
            this.label6.Size = new System.Drawing.Size(106, 16);
            this.label6.Text = "-- АВАРИЯ --";
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // RECFPnl
            // 
            this.RECFPnl.BackColor = System.Drawing.Color.Red;
            this.RECFPnl.Controls.Add(this.label5);
            this.RECFPnl.Location = new System.Drawing.Point(496, 3);
            this.RECFPnl.Size = new System.Drawing.Size(13, 14);
            this.RECFPnl.Visible = false;
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.label5.ForeColor = System.Drawing.Color.SpringGreen;
            this.label5.Location = new System.Drawing.Point(1, -1);
            this.label5.Size = new System.Drawing.Size(10, 16);
            this.label5.Text = "F";
            this.label5.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // RECPnl
            // 
            this.RECPnl.BackColor = System.Drawing.Color.Red;
            this.RECPnl.Controls.Add(this.label4);
            this.RECPnl.Location = new System.Drawing.Point(451, 3);
            this.RECPnl.Size = new System.Drawing.Size(45, 14);
            this.RECPnl.Visible = false;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.label4.ForeColor = System.Drawing.Color.LightSkyBlue;
            this.label4.Location = new System.Drawing.Point(2, -1);
            this.label4.Size = new System.Drawing.Size(40, 16);
            this.label4.Text = "REC";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // TestUstPnl
            // 
            this.TestUstPnl.BackColor = System.Drawing.Color.Yellow;
            this.TestUstPnl.Controls.Add(this.TestUstLbl);
            this.TestUstPnl.Location = new System.Drawing.Point(512, 18);
            this.TestUstPnl.Size = new System.Drawing.Size(119, 13);
            this.TestUstPnl.Visible = false;
            // 
            // TestUstLbl
            // 
            this.TestUstLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.TestUstLbl.ForeColor = System.Drawing.Color.Maroon;
            this.TestUstLbl.Location = new System.Drawing.Point(8, -2);
            this.TestUstLbl.Size = new System.Drawing.Size(104, 16);
            this.TestUstLbl.Text = "тест уставок";
            this.TestUstLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ArhivPnl
            // 
            this.ArhivPnl.BackColor = System.Drawing.Color.Red;
            this.ArhivPnl.Controls.Add(this.label1);
            this.ArhivPnl.Location = new System.Drawing.Point(350, 3);
            this.ArhivPnl.Size = new System.Drawing.Size(100, 14);
            this.ArhivPnl.Visible = false;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.Yellow;
            this.label1.Location = new System.Drawing.Point(6, -1);
            this.label1.Size = new System.Drawing.Size(88, 16);
            this.label1.Text = "АРХИВ";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // DevNameLbl
            // 
            this.DevNameLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.DevNameLbl.ForeColor = System.Drawing.Color.White;
            this.DevNameLbl.Location = new System.Drawing.Point(3, 1);
            this.DevNameLbl.Size = new System.Drawing.Size(325, 16);
            // 
            // HardSpaceBar
            // 
            this.HardSpaceBar.Location = new System.Drawing.Point(290, 19);
            this.HardSpaceBar.Size = new System.Drawing.Size(220, 10);
            this.HardSpaceBar.Value = 80;
            // 
            // MainFormDateTimeLabel
            // 
            this.MainFormDateTimeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.MainFormDateTimeLabel.ForeColor = System.Drawing.Color.Gold;
            this.MainFormDateTimeLabel.Location = new System.Drawing.Point(624, 1);
            this.MainFormDateTimeLabel.Size = new System.Drawing.Size(174, 16);
            this.MainFormDateTimeLabel.Text = "02.05.2005   11:23:45";
            this.MainFormDateTimeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ModeNameLbl
            // 
            this.ModeNameLbl.ForeColor = System.Drawing.Color.PaleGreen;
            this.ModeNameLbl.Location = new System.Drawing.Point(3, 15);
            this.ModeNameLbl.Size = new System.Drawing.Size(261, 16);
            this.ModeNameLbl.Text = "Экран 1";
            this.ModeNameLbl.TextChanged += new System.EventHandler(this.ModeNameLbl_TextChanged);
            // 
            // EmulPnl
            // 
            this.EmulPnl.BackColor = System.Drawing.Color.LimeGreen;
            this.EmulPnl.Controls.Add(this.EmulLbl);
            this.EmulPnl.Location = new System.Drawing.Point(633, 18);
            this.EmulPnl.Size = new System.Drawing.Size(166, 13);
            this.EmulPnl.Visible = false;
            // 
            // EmulLbl
            // 
            this.EmulLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.EmulLbl.ForeColor = System.Drawing.Color.MediumBlue;
            this.EmulLbl.Location = new System.Drawing.Point(3, -2);
            this.EmulLbl.Size = new System.Drawing.Size(159, 16);
            this.EmulLbl.Text = "эмуляция каналов";
            this.EmulLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // EventLog
            // 
            this.EventLog.Location = new System.Drawing.Point(88, 32);
            this.EventLog.Size = new System.Drawing.Size(80, 15);
            this.EventLog.Visible = false;
            // 
            // ErrorLog
            // 
            this.ErrorLog.Location = new System.Drawing.Point(8, 32);
            this.ErrorLog.Size = new System.Drawing.Size(72, 15);
            this.ErrorLog.Visible = false;
            // 
            // ControlPnl
            // 
            this.ControlPnl.BackColor = System.Drawing.Color.Black;
            this.ControlPnl.Controls.Add(this.NextUstBtn);
            this.ControlPnl.Controls.Add(this.PrevUstBtn);
            this.ControlPnl.Controls.Add(this.ScrNumTxt);
            this.ControlPnl.Controls.Add(this.PSpeedPnl);
            this.ControlPnl.Controls.Add(this.ChPnl);
            this.ControlPnl.Controls.Add(this.ArhiveBtn);
            this.ControlPnl.Controls.Add(this.MainMenuBtn);
            this.ControlPnl.Controls.Add(this.PrevScreenBtn);
            this.ControlPnl.Controls.Add(this.NextScreenBtn);
            this.ControlPnl.Location = new System.Drawing.Point(0, 575);
            this.ControlPnl.Size = new System.Drawing.Size(800, 25);
            this.ControlPnl.Visible = false;
            // 
            // NextUstBtn
            // 
            this.NextUstBtn.BackColor = System.Drawing.Color.Silver;
            this.NextUstBtn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.NextUstBtn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.NextUstBtn.ForeColor = System.Drawing.Color.DarkGreen;
            this.NextUstBtn.Location = new System.Drawing.Point(130, 2);
            this.NextUstBtn.Size = new System.Drawing.Size(24, 21);
            this.NextUstBtn.Text = ">";
            this.NextUstBtn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            this.NextUstBtn.Visible = false;
            // 
            // PrevUstBtn
            // 
            this.PrevUstBtn.BackColor = System.Drawing.Color.Silver;
            this.PrevUstBtn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.PrevUstBtn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.PrevUstBtn.ForeColor = System.Drawing.Color.DarkGreen;
            this.PrevUstBtn.Location = new System.Drawing.Point(100, 2);
            this.PrevUstBtn.Size = new System.Drawing.Size(24, 21);
            this.PrevUstBtn.Text = "<";
            this.PrevUstBtn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            this.PrevUstBtn.Visible = false;
            // 
            // ScrNumTxt
            // 
            this.ScrNumTxt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.ScrNumTxt.ForeColor = System.Drawing.Color.Gold;
            this.ScrNumTxt.Location = new System.Drawing.Point(698, 4);
            this.ScrNumTxt.Size = new System.Drawing.Size(20, 16);
            this.ScrNumTxt.Text = "12";
            this.ScrNumTxt.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // PSpeedPnl
            // 
            this.PSpeedPnl.BackColor = System.Drawing.Color.SteelBlue;
            this.PSpeedPnl.Controls.Add(this.PSpeedTxt);
            this.PSpeedPnl.Controls.Add(this.SpeedUp);
            this.PSpeedPnl.Controls.Add(this.SpeedDown);
            this.PSpeedPnl.Location = new System.Drawing.Point(488, 2);
            this.PSpeedPnl.Size = new System.Drawing.Size(128, 20);
            this.PSpeedPnl.Visible = false;
            // 
            // PSpeedTxt
            // 
            this.PSpeedTxt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.PSpeedTxt.ForeColor = System.Drawing.Color.Gold;
            this.PSpeedTxt.Location = new System.Drawing.Point(24, 2);
            this.PSpeedTxt.Size = new System.Drawing.Size(80, 16);
            this.PSpeedTxt.Text = "240 мм/час";
            this.PSpeedTxt.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SpeedUp
            // 
            this.SpeedUp.BackColor = System.Drawing.Color.Silver;
            this.SpeedUp.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.SpeedUp.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.SpeedUp.ForeColor = System.Drawing.Color.DarkGreen;
            this.SpeedUp.Location = new System.Drawing.Point(104, 0);
            this.SpeedUp.Size = new System.Drawing.Size(24, 20);
            this.SpeedUp.Text = ">";
            this.SpeedUp.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SpeedDown
            // 
            this.SpeedDown.BackColor = System.Drawing.Color.Silver;
            this.SpeedDown.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.SpeedDown.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.SpeedDown.ForeColor = System.Drawing.Color.DarkGreen;
            this.SpeedDown.Size = new System.Drawing.Size(24, 20);
            this.SpeedDown.Text = "<";
            this.SpeedDown.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ChPnl
            // 
            this.ChPnl.Controls.Add(this.Ch11btn);
            this.ChPnl.Controls.Add(this.Ch10btn);
            this.ChPnl.Controls.Add(this.Ch9btn);
            this.ChPnl.Controls.Add(this.Ch8btn);
            this.ChPnl.Controls.Add(this.Ch7btn);
            this.ChPnl.Controls.Add(this.Ch6btn);
            this.ChPnl.Controls.Add(this.Ch4btn);
            this.ChPnl.Controls.Add(this.Ch5btn);
            this.ChPnl.Controls.Add(this.Ch3btn);
            this.ChPnl.Controls.Add(this.Ch2btn);
            this.ChPnl.Controls.Add(this.Ch1btn);
            this.ChPnl.Controls.Add(this.Ch12btn);
            this.ChPnl.Location = new System.Drawing.Point(160, 1);
            this.ChPnl.Size = new System.Drawing.Size(328, 24);
            this.ChPnl.Visible = false;
            // 
            // Ch11btn
            // 
            this.Ch11btn.BackColor = System.Drawing.Color.Silver;
            this.Ch11btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch11btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch11btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch11btn.Location = new System.Drawing.Point(256, 1);
            this.Ch11btn.Size = new System.Drawing.Size(32, 21);
            this.Ch11btn.Text = "11";
            this.Ch11btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Ch10btn
            // 
            this.Ch10btn.BackColor = System.Drawing.Color.Silver;
            this.Ch10btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch10btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch10btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch10btn.Location = new System.Drawing.Point(224, 1);
            this.Ch10btn.Size = new System.Drawing.Size(32, 21);
            this.Ch10btn.Text = "10";
            this.Ch10btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Ch9btn
            // 
            this.Ch9btn.BackColor = System.Drawing.Color.Silver;
            this.Ch9btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch9btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch9btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch9btn.Location = new System.Drawing.Point(200, 1);
            this.Ch9btn.Size = new System.Drawing.Size(24, 21);
            this.Ch9btn.Text = "9";
            this.Ch9btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Ch8btn
            // 
            this.Ch8btn.BackColor = System.Drawing.Color.Silver;
            this.Ch8btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch8btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch8btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch8btn.Location = new System.Drawing.Point(176, 1);
            this.Ch8btn.Size = new System.Drawing.Size(24, 21);
            this.Ch8btn.Text = "8";
            this.Ch8btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Ch7btn
            // 
            this.Ch7btn.BackColor = System.Drawing.Color.Silver;
            this.Ch7btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch7btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch7btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch7btn.Location = new System.Drawing.Point(152, 1);
            this.Ch7btn.Size = new System.Drawing.Size(24, 21);
            this.Ch7btn.Text = "7";
            this.Ch7btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Ch6btn
            // 
            this.Ch6btn.BackColor = System.Drawing.Color.Silver;
            this.Ch6btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch6btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch6btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch6btn.Location = new System.Drawing.Point(128, 1);
            this.Ch6btn.Size = new System.Drawing.Size(24, 21);
            this.Ch6btn.Text = "6";
            this.Ch6btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Ch4btn
            // 
            this.Ch4btn.BackColor = System.Drawing.Color.Silver;
            this.Ch4btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch4btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch4btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch4btn.Location = new System.Drawing.Point(80, 1);
            this.Ch4btn.Size = new System.Drawing.Size(24, 21);
            this.Ch4btn.Text = "4";
            this.Ch4btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Ch5btn
            // 
            this.Ch5btn.BackColor = System.Drawing.Color.Silver;
            this.Ch5btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch5btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch5btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch5btn.Location = new System.Drawing.Point(104, 1);
            this.Ch5btn.Size = new System.Drawing.Size(24, 21);
            this.Ch5btn.Text = "5";
            this.Ch5btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Ch3btn
            // 
            this.Ch3btn.BackColor = System.Drawing.Color.Silver;
            this.Ch3btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch3btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch3btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch3btn.Location = new System.Drawing.Point(56, 1);
            this.Ch3btn.Size = new System.Drawing.Size(24, 21);
            this.Ch3btn.Text = "3";
            this.Ch3btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Ch2btn
            // 
            this.Ch2btn.BackColor = System.Drawing.Color.Silver;
            this.Ch2btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch2btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch2btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch2btn.Location = new System.Drawing.Point(32, 1);
            this.Ch2btn.Size = new System.Drawing.Size(24, 21);
            this.Ch2btn.Text = "2";
            this.Ch2btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Ch1btn
            // 
            this.Ch1btn.BackColor = System.Drawing.Color.Silver;
            this.Ch1btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch1btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch1btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch1btn.Location = new System.Drawing.Point(8, 1);
            this.Ch1btn.Size = new System.Drawing.Size(24, 21);
            this.Ch1btn.Text = "1";
            this.Ch1btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Ch12btn
            // 
            this.Ch12btn.BackColor = System.Drawing.Color.Silver;
            this.Ch12btn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.Ch12btn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Ch12btn.ForeColor = System.Drawing.Color.ForestGreen;
            this.Ch12btn.Location = new System.Drawing.Point(288, 1);
            this.Ch12btn.Size = new System.Drawing.Size(32, 21);
            this.Ch12btn.Text = "12";
            this.Ch12btn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ArhiveBtn
            // 
            this.ArhiveBtn.BackColor = System.Drawing.Color.Silver;
            this.ArhiveBtn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.ArhiveBtn.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.ArhiveBtn.ForeColor = System.Drawing.Color.Maroon;
            this.ArhiveBtn.Location = new System.Drawing.Point(65, 2);
            this.ArhiveBtn.Size = new System.Drawing.Size(63, 21);
            this.ArhiveBtn.Text = "АРХИВ";
            this.ArhiveBtn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MainMenuBtn
            // 
            this.MainMenuBtn.BackColor = System.Drawing.Color.Silver;
            this.MainMenuBtn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.MainMenuBtn.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.MainMenuBtn.ForeColor = System.Drawing.Color.MediumBlue;
            this.MainMenuBtn.Location = new System.Drawing.Point(2, 2);
            this.MainMenuBtn.Size = new System.Drawing.Size(62, 21);
            this.MainMenuBtn.Text = "МЕНЮ";
            this.MainMenuBtn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // PrevScreenBtn
            // 
            this.PrevScreenBtn.BackColor = System.Drawing.Color.Silver;
            this.PrevScreenBtn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.PrevScreenBtn.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.PrevScreenBtn.ForeColor = System.Drawing.Color.Black;
            this.PrevScreenBtn.Location = new System.Drawing.Point(620, 2);
            this.PrevScreenBtn.Size = new System.Drawing.Size(78, 20);
            this.PrevScreenBtn.Text = "<< Назад";
            this.PrevScreenBtn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // NextScreenBtn
            // 
            this.NextScreenBtn.BackColor = System.Drawing.Color.Orange;
            this.NextScreenBtn.BorderColor = System.Drawing.Color.MediumSlateBlue;
            this.NextScreenBtn.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.NextScreenBtn.ForeColor = System.Drawing.Color.Black;
            this.NextScreenBtn.Location = new System.Drawing.Point(720, 2);
            this.NextScreenBtn.Size = new System.Drawing.Size(78, 20);
            this.NextScreenBtn.Text = "Далее >>";
            this.NextScreenBtn.TextAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
            // 
            // PeriferalTestTree
            // 
            this.PeriferalTestTree.ImageIndex = -1;
            this.PeriferalTestTree.Location = new System.Drawing.Point(8, 56);
            treeNode3.Text = "Node2";
            treeNode4.Text = "Node0";
            treeNode2.Nodes.Add(treeNode3);
            treeNode2.Nodes.Add(treeNode4);
            treeNode2.Text = "Node1";
            treeNode5.Text = "Node3";
            treeNode6.Text = "Node4";
            treeNode1.Nodes.Add(treeNode2);
            treeNode1.Nodes.Add(treeNode5);
            treeNode1.Nodes.Add(treeNode6);
            treeNode1.Text = "Node0";
            treeNode7.Text = "Node5";
            this.PeriferalTestTree.Nodes.Add(treeNode1);
            this.PeriferalTestTree.Nodes.Add(treeNode7);
            this.PeriferalTestTree.SelectedImageIndex = -1;
            this.PeriferalTestTree.Size = new System.Drawing.Size(88, 88);
            this.PeriferalTestTree.Visible = false;
            // 
            // PeriferalTestTimer
            // 
            this.PeriferalTestTimer.Interval = 1000;
            this.PeriferalTestTimer.Tick += new System.EventHandler(this.PeriferalTestTimer_Tick);
            // 
            // VersionLbl
            // 
            this.VersionLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular);
            this.VersionLbl.Location = new System.Drawing.Point(75, 580);
            this.VersionLbl.Size = new System.Drawing.Size(650, 16);
            this.VersionLbl.Text = "Copyright © 2006 НПП \"OBTAREN\" by Ivan Petrov, version 1.0.0000, date 31.01.2006";
            this.VersionLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // DevNameL
            // 
            this.DevNameL.Font = new System.Drawing.Font("Microsoft Sans Serif", 60F, System.Drawing.FontStyle.Bold);
            this.DevNameL.ForeColor = System.Drawing.Color.LightGray;
            this.DevNameL.Location = new System.Drawing.Point(160, 192);
            this.DevNameL.Size = new System.Drawing.Size(488, 184);
            this.DevNameL.Text = "Zalvorio           MultiScreen";
            this.DevNameL.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ErrListLabel
            // 
            this.ErrListLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.ErrListLabel.ForeColor = System.Drawing.Color.IndianRed;
            this.ErrListLabel.Location = new System.Drawing.Point(8, 344);
            this.ErrListLabel.Size = new System.Drawing.Size(252, 20);
            this.ErrListLabel.Text = "Ошибки СОМ порта";
            this.ErrListLabel.Visible = false;
            // 
            // ErrList
            // 
            this.ErrList.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.5F, System.Drawing.FontStyle.Regular);
            this.ErrList.Location = new System.Drawing.Point(8, 368);
            this.ErrList.Size = new System.Drawing.Size(784, 184);
            this.ErrList.Visible = false;
            // 
            // GCLabel
            // 
            this.GCLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular);
            this.GCLabel.Location = new System.Drawing.Point(696, 580);
            this.GCLabel.Size = new System.Drawing.Size(96, 16);
            this.GCLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(688, 72);
            this.label7.Size = new System.Drawing.Size(88, 20);
            this.label7.Text = "label7";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.label7.Visible = false;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(584, 72);
            this.label12.Size = new System.Drawing.Size(88, 20);
            this.label12.Text = "label12";
            this.label12.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.label12.Visible = false;
            // 
            // MainForm
            // 
            this.BackColor = System.Drawing.Color.Gray;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.ControlBox = false;
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.ErrListLabel);
            this.Controls.Add(this.ControlPnl);
            this.Controls.Add(this.ErrorLog);
            this.Controls.Add(this.EventLog);
            this.Controls.Add(this.StatusBar);
            this.Controls.Add(this.PeriferalTestTree);
            this.Controls.Add(this.VersionLbl);
            this.Controls.Add(this.ErrList);
            this.Controls.Add(this.DevNameL);
            this.Controls.Add(this.GCLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
            this.Load += new System.EventHandler(this.MainForm_Load);

        }
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		public static void Main()
		{
            // This is the first call in the program, made before any form is created.
            wCE_Api.SetSystemMemoryDivision(4000);
            // Скрываем панель задачи, стартовое меню и рабочий стол
            IntPtr HandleTaskBar = wCE_Api.FindWindow("HHTaskBar", null);
            // FindWindow returns IntPtr.Zero when no window of that class exists. Hiding is then
            // skipped and startup continues.
            if (HandleTaskBar != IntPtr.Zero)
            {
                wCE_Api.ShowWindow(HandleTaskBar, wCE_Api.SW_HIDE);
            }
            // The work area is set to the full 800x600 panel so the borderless maximized form
            // covers the screen once the task bar is hidden.
            int[] AreaRect = new int[] { 0, 0, 800, 600 };
            wCE_Api.SystemParametersInfo(wCE_Api.SystemParametersInfoAction.SetWorkArea, 0, AreaRect, wCE_Api.SystemParametersInfoFlags.None);
            AreaRect[2] = 800;
            AreaRect[3] = 570;
            // Создаем форму
            MainForm mForm = new MainForm();
            // Must be assigned before Application.Run. MainForm_Load runs inside Run and
            // subscribes MainForm.MForm.OnError and OnEvent, which would be null otherwise.
            MainForm.MForm = mForm;
            // Hides the pointer before the form runs. MainForm_Load hides it again as its last
            // step.
            Cursor.Hide();
            // Запускаем приложение
            System.Windows.Forms.Application.Run(mForm);
            // Reached only after the message loop ends, as with F11 calling Application.Exit. The
            // program on the storage card is then started.
            OpenNETCF.Diagnostics.ProcessStartInfo myProcessStartInfo = new OpenNETCF.Diagnostics.ProcessStartInfo();
            // The path is fixed on the storage card. Main returns right after Process.Start, so
            // the started program runs on its own once this one ends.
            myProcessStartInfo.FileName = @"\Storage Card\UpdatePMT59Programm.exe";
            OpenNETCF.Diagnostics.Process.Start(myProcessStartInfo);
        }
        /// <summary>
        /// Active only while EnableExLog is set (F1 in menu mode). Entries go newest first and the
        /// list is capped at 100. The Error table is indexed only when ErrorCode is within its
        /// length.
        /// </summary>
        public void OnCOMPortExchangeError(object sender, PortErrorEventArgs e)
        {
            // Only this flag gates recording. Nothing is queued while it is off, so turning F1 on
            // shows only later errors.
            if (EnableExLog)
            {
                lock (this)
                {
                    lock (ErrList)
                    {
                        // Uses DataTimeSys, which timer1_Tick refreshes, so the stamp can lag the
                        // real time by up to a second.
                        String Str = DataTimeSys.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture.DateTimeFormat) + "   " + DataTimeSys.ToString("T", CultureInfo.InvariantCulture.DateTimeFormat);
                        if (sender != null)
                        {
                            // sender must be a COM_port or null. With null, the line holds only
                            // the time and the error parcel.
                            Str += "|" + ((COM_port)sender).Name;
                            // Example: an Error table of 5 entries and ErrorCode 7 gives the port
                            // name followed directly by the parcel, without the " | " separator or
                            // a code text.
                            if (((COM_port)sender).Error.Length > e.ErrorCode) Str += " " + ((COM_port)sender).Error[e.ErrorCode] + " | ";
                        }
                        Str += e.ErrorParcel;
                        // Inserting at index 0 keeps the newest entry on top. Once a 101st entry
                        // arrives, the loop removes index 100, which is the oldest.
                        ErrList.Items.Insert(0, Str);
                        while (ErrList.Items.Count > 100) ErrList.Items.RemoveAt(100);
                    }
                }
            }
        }
        /// <summary>
        /// It may be called from any thread. It only queues the line; timer1_Tick moves it to
        /// ErrorLog and the file on the UI thread. DataTimeSys is refreshed once per tick, so the
        /// stamp can be up to a second old.
        /// </summary>
        public void OnError(Object sender, ErrorEventArgs e)
        {
            // Builds a line with a leading space, then the date as dd.MM.yyyy, two spaces, the
            // invariant "T" time (HH:mm:ss), " | " and the parcel. LoadErrorLog later reads these
            // lines back unchanged.
            string Str = " ";
            lock (ErrorsArray.SyncRoot)
            {
                Str += DataTimeSys.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture.DateTimeFormat) + "  " + DataTimeSys.ToString("T", CultureInfo.InvariantCulture.DateTimeFormat);
                Str += " | " + e.ErrorParcel;
                // The queue has no cap. It grows until the next successful tick drains it.
                ErrorsArray.Add(Str);
            }
        }
        /// <summary>
        /// Installed as OnValmetraMenuKeyPressed. Escape or Left hides the list and clears the handler
        /// so keys return to the main menu. Enter and Right are accepted and do nothing.
        /// </summary>
        public void OnErrorLogKeyDown(KeyEventArgs e)
        {
            // Takes the same lock as OnError, so a key press waits while a producer is adding to
            // the error queue.
            lock (ErrorsArray.SyncRoot)
            {
                if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Left)
                {
                    ErrorLog.Visible = false;
                    ModeNameLbl.Text = "Главное меню";
                    OnValmetraMenuKeyPressed = null;
                    // Lets pending messages run, so the hidden list is gone before the menu
                    // redraws over it.
                    Application.DoEvents();
                    NewMenu.menu.ReDraw();
                }
                else if (e.KeyCode == Keys.Up)
                {
                    // With nothing selected, SelectedIndex is -1, so Up does nothing. Down from -1
                    // then selects item 0 when the list is not empty.
                    if (ErrorLog.SelectedIndex > 0) ErrorLog.SelectedIndex--;
                }
                else if (e.KeyCode == Keys.Down)
                {
                    if (ErrorLog.SelectedIndex < ErrorLog.Items.Count - 1) ErrorLog.SelectedIndex++;
                }
                else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Right)
                {
                }
                else if (e.KeyCode == Keys.PrintScreen)
                {
                    // With true, a missing \Hard Disk shows the warning dialog instead of failing
                    // silently.
                    BitmapSave(true);
                }
                else if (e.KeyCode == Keys.F12)
                {
                    // The same F12 toggle as in MainForm_KeyDown, kept here because this handler
                    // takes every key while the list is open.
                    Device.NeedToButtonSave = !Device.NeedToButtonSave;
                }
            }
        }
        /// <summary>
        /// Directory on the storage card that holds the error journal files 0.log to 10.log.
        /// </summary>
        const string ERROR_PATH = @"\Storage Card\Logs\ErrorLog";
        /// <summary>
        /// Rotating journal in at most eleven files, 0.log (oldest) to 10.log (current). The size
        /// check happens before writing, so 10.log can pass MaxFileLength by one batch. Any
        /// exception is swallowed and reported only as false.
        /// </summary>
        private Boolean SaveErrorLog(ArrayList newLine)
        {
            FileInfo info = null;
            FileStream fs = null;
            StreamWriter writer = null;
            Boolean res = true;
            string DirPath = ERROR_PATH;
            try
            {
                // CreateDirectory also creates missing parent folders, so the first write on an
                // empty card still succeeds.
                if (!Directory.Exists(DirPath))
                {
                    Directory.CreateDirectory(DirPath);
                }
                // Only 10.log is ever written. The other files receive data only by being renamed
                // down during rotation.
                if (File.Exists(DirPath + @"\10.log"))
                {
                    info = new FileInfo(DirPath + @"\10.log");
                    // Example with MaxFileLength 5000: 10.log at 5100 bytes is rotated, and this
                    // batch starts a new empty 10.log. At 4900 bytes the batch is appended, so the
                    // file can end above 5000.
                    if (info.Length >= MaxFileLength)
                    {
                        // Order matters. 0.log is deleted first and the loop runs upward, so each
                        // destination (i-1).log has just been vacated before File.Move needs it.
                        // Example: 1.log becomes 0.log, then 2.log becomes 1.log, and finally
                        // 10.log becomes 9.log. Missing files are skipped, so gaps move down with
                        // the rest.
                        File.Delete(DirPath + @"\0.log");
                        for (int i = 1; i < 11; i++)
                        {
                            if (File.Exists(DirPath + @"\" + i.ToString() + ".log"))
                            {
                                File.Move(DirPath + @"\" + i.ToString() + ".log", DirPath + @"\" + (i - 1).ToString() + ".log");
                            }
                        }
                        // After the rename loop, the name 10.log is free, so File.Create makes a
                        // new, empty file for this batch.
                        fs = File.Create(DirPath + @"\10.log");
                    }
                    else
                    {
                        fs = info.OpenWrite();
                    }
                }	
			    else
			    {
				    fs = File.Create(DirPath + @"\10.log");				
			    }
			    // OpenWrite opens at offset 0 without truncating. Without this seek, new lines
			    // would overwrite the start of 10.log.
			    fs.Seek (0,SeekOrigin.End);			
                writer = new StreamWriter(fs);
                // Each queued string becomes one line, in queue order, so the oldest line of the
                // batch comes first in the file.
                foreach (string str in newLine)
                {
                    writer.WriteLine(str);
                }
            }
            catch
            {
                // timer1_Tick ignores the result and clears the queue either way, so a batch that
                // failed to write stays only in the on-screen list.
                res = false;
            }
            finally
            {
                // Closing the writer also closes fs. fs is closed directly only when the writer
                // was never created.
                if (writer != null)
                {
                    writer.Flush();
                    writer.Close();
                }
                else if (fs != null)
                {
                    fs.Close();
                }
            }
            // True only when the directory, open, seek and all writes succeeded.
            return res;
        }
        /// <summary>
        /// Files are read from 0.log to 10.log and each line is inserted at the top, so the list
        /// ends up newest first, the same order timer1_Tick produces. No line cap is applied here;
        /// the 1000-line cap is applied only when timer1_Tick adds new entries.
        /// </summary>
        private Boolean LoadErrorLog()
        {
            string line = "";
            StreamReader reader = null;
            string DirPath = ERROR_PATH;
            Boolean result = true;
            // With no directory, the method returns true and leaves the list unchanged.
            if (Directory.Exists(DirPath))
            {
                try
                {
                    int j;
                    lock (ErrorLog)
                    {
                        // Example: lines A and B in 0.log and C in 1.log are inserted in the order
                        // A, B, C, each at the top, giving the list C, B, A.
                        for (j = 0; j < 11; j++)
                        {
                            if (File.Exists(DirPath + @"\" + j.ToString() + ".log"))
                            {
                                // StreamReader's default UTF-8 detection matches the UTF-8 that
                                // StreamWriter writes by default, so the Cyrillic text is read
                                // back as written.
                                reader = new StreamReader(DirPath + @"\" + j.ToString() + ".log");
                                line = reader.ReadLine();
                                while (line != null)
                                {
                                    ErrorLog.Items.Insert(0, line);
                                    line = reader.ReadLine();
                                }
                                reader.Close();
                                // Set to null after closing so the finally block closes only a
                                // reader that an exception left open.
                                reader = null;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A load failure is written straight into the list, not queued through
                    // OnError.
                    ErrorLog.Items.Insert(0, "Ошибка загрузки журнала ошибок." + e.Message);
                    // The method stops at the first failing file. Files with higher numbers are
                    // not loaded.
                    result = false;
                }
                finally
                {
                    if (reader != null) reader.Close();
                }
            }
            return result;
        }
        /// <summary>
        /// Events are dropped while Device is null or a project is loading. Manual setpoint on and
        /// off events are also dropped while PenUstValEmul is set, so setpoint testing does not
        /// fill the journal.
        /// </summary>
        public void OnEvent(Object sender, EVENTEventArgs e)
        {
            // Events raised before MainForm_Load creates Device are dropped, not queued.
            if (Device != null)
            {
                // Checked before the lock, so no lock is taken while a project is loading.
                if (Device.ITsLoadPrjNow) return;
                lock (EventsArray.SyncRoot)
                {
                    string Str = " ";
                    // The return inside the lock releases it, and the event is then lost for good.
                    if (e.EVENTType == (byte)EVENT_TYPE.OnPenUstManual || e.EVENTType == (byte)EVENT_TYPE.OffPenUstManual)
                    {
                        if (Device.PenUstValEmul) return;
                    }
                    Str += DataTimeSys.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture.DateTimeFormat) + "  " + DataTimeSys.ToString("T", CultureInfo.InvariantCulture.DateTimeFormat);
                    // Event lines use " || " as separator, while error lines from OnError use " |
                    // ". Otherwise both share the same leading space and time format.
                    Str += " || " + e.EVENTParcel;
                    EventsArray.Add(Str);
                }
            }
        }
        /// <summary>
        /// Same key handling as OnErrorLogKeyDown, for the event list.
        /// </summary>
        public void OnEventLogKeyDown(KeyEventArgs e)
        {
            // Mirrors OnErrorLogKeyDown but takes EventsArray's lock and works on EventLog.
            lock (EventsArray.SyncRoot)
            {
                if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Left)
                {
                    EventLog.Visible = false;
                    ModeNameLbl.Text = "Главное меню";
                    OnValmetraMenuKeyPressed = null;
                    Application.DoEvents();
                    NewMenu.menu.ReDraw();
                }
                else if (e.KeyCode == Keys.Up)
                {
                    if (EventLog.SelectedIndex > 0) EventLog.SelectedIndex--;
                }
                else if (e.KeyCode == Keys.Down)
                {
                    if (EventLog.SelectedIndex < EventLog.Items.Count - 1) EventLog.SelectedIndex++;
                }
                else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Right)
                {
                }
                else if (e.KeyCode == Keys.PrintScreen)
                {
                    BitmapSave(true);
                }
                else if (e.KeyCode == Keys.F12)
                {
                    Device.NeedToButtonSave = !Device.NeedToButtonSave;
                }
            }
        }
        /// <summary>
        /// Directory on the storage card that holds the event journal files 0.log to 10.log.
        /// </summary>
        const string EVENT_PATH = @"\Storage Card\Logs\EventLog";
        /// <summary>
        /// Same rotation as SaveErrorLog. Unlike that method, a failure is also raised through the
        /// error event.
        /// </summary>
        private Boolean SaveEventLog(ArrayList newLine)
        {
            FileInfo info = null;
            FileStream fs = null;
            StreamWriter writer = null;
            Boolean res = true;
            string DirPath = EVENT_PATH;
            try
            {
                if (!Directory.Exists(DirPath))
                {
                    Directory.CreateDirectory(DirPath);
                }
                if (File.Exists(DirPath + @"\10.log"))
                {
                    info = new FileInfo(DirPath + @"\10.log");
                    if (info.Length >= MaxFileLength)
                    {
                        // The rotation is the same as in SaveErrorLog: delete 0.log, rename 1.log
                        // to 10.log down by one, then create a fresh 10.log.
                        File.Delete(DirPath + @"\0.log");
                        for (int i = 1; i < 11; i++)
                        {
                            if (File.Exists(DirPath + @"\" + i.ToString() + ".log"))
                            {
                                File.Move(DirPath + @"\" + i.ToString() + ".log", DirPath + @"\" + (i - 1).ToString() + ".log");
                            }
                        }
                        fs = File.Create(DirPath + @"\10.log");
                    }
                    else
                    {
                        fs = info.OpenWrite();
                    }
                }	
			    else
			    {
				    fs = File.Create(DirPath + @"\10.log");				
			    }
			    // Seeking to the end keeps appended batches from overwriting the start of an
			    // existing 10.log.
			    fs.Seek (0,SeekOrigin.End);			
                writer = new StreamWriter(fs);
                foreach (string str in newLine)
                {
                    writer.WriteLine(str);
                }
            }
            catch (Exception Err1)
            {
                // This runs inside timer1_Tick while EventsArray is locked. The error queue is a
                // separate list and is drained later in the same tick.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. записи журнала событий." + Err1.Message, 0));
                res = false;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Flush();
                    writer.Close();
                }
                else if (fs != null)
                {
                    fs.Close();
                }
            }
            // True only when every step succeeded. timer1_Tick does not read the result.
            return res;
        }
        /// <summary>
        /// Same loading order as LoadErrorLog. After it, a power-on banner is queued even when the
        /// directory is missing or loading failed, so the next tick shows it and writes it to the
        /// file.
        /// </summary>
        private Boolean LoadEventLog()
        {
            string line = "";
            StreamReader reader = null;
            string DirPath = EVENT_PATH;
            Boolean result = true;
            // With no directory, the load is skipped but the power-on banner below is still
            // queued.
            if (Directory.Exists(DirPath))
            {
                try
                {
                    int j;
                    lock (EventLog)
                    {
                        for (j = 0; j < 11; j++)
                        {
                            if (File.Exists(DirPath + @"\" + j.ToString() + ".log"))
                            {
                                reader = new StreamReader(DirPath + @"\" + j.ToString() + ".log");
                                line = reader.ReadLine();
                                while (line != null)
                                {
                                    // Same newest-first order as LoadErrorLog, so the list ends up
                                    // newest on top.
                                    EventLog.Items.Insert(0, line);
                                    line = reader.ReadLine();
                                }
                                reader.Close();
                                reader = null;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Unlike LoadErrorLog, the failure goes out through the error event.
                    // MainForm_Load has already subscribed OnError by then, so the message is
                    // queued into ErrorsArray.
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загрузки журнала событий." + e.Message, 0));
                    result = false;
                }
                finally
                {
                    if (reader != null) reader.Close();
                }
            }
            // The three banner lines are queued, not inserted. The first tick puts them above the
            // loaded lines and appends them to 10.log.
            line = "-------------------------------------------------------------------------------------------------";
            EventsArray.Add(line);
            line = " ";
            // DataTimeSys still holds the value from construction here, because timer1 is not yet
            // running.
            line += DataTimeSys.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture.DateTimeFormat) + "  " + DataTimeSys.ToString("T", CultureInfo.InvariantCulture.DateTimeFormat);
            line += " || --------------ВКЛЮЧЕНИЕ ПИТАНИЯ ПРИБОРА---------------";
            EventsArray.Add(line);
            line = "-------------------------------------------------------------------------------------------------";
            EventsArray.Add(line);
            return result;
        }
        /// <summary>
        /// For the port whose PortType is false, DSR going false is handled as a power failure and
        /// logged as "Сбой питания". For the other port, DSR, CTS, RI and DCD only drive status-bar
        /// panels.
        /// </summary>
        public void COM_InputEvent(object sender, PortInputEventArgs e)
        {
            // Holds the stamp for the power-failure line, built from Dt after power returns.
            String DateTime_Str;
            DateTime Dt;
            // PortType false marks the port whose DSR is watched as the power signal. sender must
            // be a COM_port.
            if (((COM_port)sender).PortType == false)
            {
                // Only a falling DSR edge starts the handling. A rising edge on this port is
                // ignored.
                if (e.Signal == InputSignals.DSR && e.State == false)
                {
                    // The outer loop repeats the whole stop, wait and restart cycle if DSR reads
                    // false again at the final refresh after restart.
                    while (!Device.COM.DSR)
                    {
                        // Read before the shutdown steps, so the stamp reflects the moment the
                        // loss was detected.
                        Dt = Device.Now_Time;
                        // Shutdown order: freeze the UI timer, stop threads fast, raise the
                        // database break, abort and stop-copy flags, then stop threads fully. The
                        // same thread spends the whole outage in this handler.
                        TimerEnableFlag = false;
                        Threads.StopThreads_fast();
                        Device.DataBase.BreakFlag = true;
                        Device.DataBase.AbortFlag = true;
                        Device.DataBase.StopCopy = true;
                        Threads.StopThreads();
                        // Priority is raised to Highest for the wait and restored only after
                        // StartThreads.
                        System.Threading.ThreadPriority OldPriority = System.Threading.Thread.CurrentThread.Priority;
                        System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Highest;
                        // Polls every 100 ms. When DSR returns, it waits one more second and
                        // re-reads, so a brief return of the signal does not end the wait.
                        while (!Device.COM.DSR)
                        {
                            // Example: DSR returns after 2.3 s of polling. The code sleeps 1 s and
                            // re-reads; if DSR is still true, the wait ends after about 3.3 s, and
                            // if it dropped again, polling continues.
                            System.Threading.Thread.Sleep(100);
                            Device.COM.RefreshSignals();
                            if (Device.COM.DSR)
                            {
                                //До тех пор пока есть питание - ждем, время для растановки всех последних данных
                                System.Threading.Thread.Sleep(1000);
                                Device.COM.RefreshSignals();
                            }
                        }
                        // Stamped with Dt, taken before shutdown, so the journal shows when power
                        // was lost rather than when it came back.
                        DateTime_Str = Dt.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture.DateTimeFormat) + "   " + Dt.ToString("T", CultureInfo.InvariantCulture.DateTimeFormat);
                        // Uses the same lock as OnError. This line has no leading space, puts
                        // three spaces before the time and has no " | " separator.
                        lock(ErrorsArray.SyncRoot) ErrorsArray.Add(DateTime_Str + "-------Сбой питания-------");
                        // The database flags must be cleared before StartThreads. Restarted
                        // threads would otherwise see abort and break still set.
                        Device.DataBase.AbortFlag = false;
                        Device.DataBase.BreakFlag = false;
                        Device.DataBase.StopCopy = false;
                        Threads.StartThreads();
                        // The thread's priority is restored only after the threads are running
                        // again.
                        System.Threading.Thread.CurrentThread.Priority = OldPriority;
                        // Re-enabled last, so timer1_Tick does not pin the watchdog or touch the
                        // journals until threads are running again.
                        TimerEnableFlag = true;
                        Device.COM.RefreshSignals();
                    }
                }
            }
            else
            {
                // For the port whose PortType is true, the signals only drive the status panels.
                switch (e.Signal)
                {
                    case InputSignals.DSR:
                        // RezervPnl shows while DSR is true.
                        MainForm.MForm.RezervPnl.Visible = e.State;   
                        break;
                    case InputSignals.CTS:
                        // The panel is shown when CTS is false, the inverse of the DSR panel
                        // above.
                        MainForm.MForm.AccPnl.Visible = !e.State;
                        break;
                    // RI and DCD changes are accepted and ignored.
                    case InputSignals.RI:
                        break;
                    case InputSignals.DCD:
                        break;
                }
            }
        }
        /// <summary>
        /// Runs once per second. It is skipped while TimerEnableFlag is cleared during a power
        /// failure.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // The early return comes before the try, so during an outage the clock label freezes
            // at its last value and the watchdog is not pinned.
            if (!TimerEnableFlag) return;
            try
            {
                // DataTimeSys is the stamp that OnError, OnEvent and OnCOMPortExchangeError read,
                // so they all use this once-per-second value.
                DataTimeSys = Device.Now_Time;
                MainFormDateTimeLabel.Text = DataTimeSys.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture.DateTimeFormat) + "   " + DataTimeSys.ToString("T", CultureInfo.InvariantCulture.DateTimeFormat);
                // Called on every tick. Anything that blocks the UI thread or clears
                // TimerEnableFlag also stops these calls.
                Device.WatchDog.PinTimer();

                #region Автопереключение экранов
                // Auto-switching happens only outside the menu, with ScreenScroll nonzero, at
                // least one screen, TypeOfScreenData 0, and NextScreenSwitchTime reached. It
                // advances only if HideScreen succeeded and wraps from the last screen to 0.
                if (!MenuMode && Device.ScreenScroll != 0 && Device.Screen.Count > 0 && Device.TypeOfScreenData == 0 && DataTimeSys>=Device.NextScreenSwitchTime)
                {
					// NextScreenSwitchTime is not changed here. If HideScreen fails, the same
					// condition holds and the switch is tried again on the next tick.
					bool tmp = Device.HideScreen();
					if (tmp == true)
					{
						// Example: with 3 screens and ActiveScreen 2, the next screen is 0.
						if (Device.ActiveScreen < Device.Screen.Count - 1)
						{
							Device.ActiveScreen++;
						}
						else
						{
							Device.ActiveScreen = 0;
						}
						Device.ShowScreen();
					}                    
                }
                #endregion
                // Count is read without the lock only as a quick check; the drain itself happens
                // under the lock. Lines go to the list in queue order, each on top, so the newest
                // ends up first. The file receives them oldest first, which LoadEventLog then
                // reverses.
                if (EventsArray.Count > 0)
                {
                    // OnEvent callers on other threads wait on this lock while the lines are
                    // inserted and the file is written.
                    lock (EventsArray.SyncRoot)
                    {
                        foreach (string str in EventsArray)
                        {
                            EventLog.Items.Insert(0, str);
                        }
                        // The list is updated before the file is saved, so a failed save still
                        // leaves the lines visible on screen.
                        SaveEventLog(EventsArray);
                        while (EventLog.Items.Count > 1000) EventLog.Items.RemoveAt(1000);
                        EventsArray.Clear();
                        // Releases the capacity a large burst left behind.
                        EventsArray.TrimToSize();
                    }
                }
                // The error queue is drained after the event queue, so a failure reported by
                // SaveEventLog in this tick appears in this tick.
                if (ErrorsArray.Count > 0)
                {
                    lock (ErrorsArray.SyncRoot)
                    {
                        foreach (string str in ErrorsArray)
                        {
                            ErrorLog.Items.Insert(0, str);
                        }
                        SaveErrorLog(ErrorsArray);
                        while (ErrorLog.Items.Count > 1000) ErrorLog.Items.RemoveAt(1000);
                        ErrorsArray.Clear();
                        ErrorsArray.TrimToSize();
                    }
                }
                // Both flags are cleared after the label is updated, so each change redraws the
                // label once.
                if (Device.DeviceName_New || Device.PrjName_New)
                {
                    DevNameLbl.Text = Device.DeviceName + " ( " + Device.PrjName + " ) ";
                    Device.DeviceName_New = false;
                    Device.PrjName_New = false;
                }
                
                // A redraw requested from the COM side is carried out here on the UI thread.
                if (Device.NeedToScreenRedrawByCOMPort)
                {
                    Device.HideScreen();
                    Device.ShowScreen();
                    Device.NeedToScreenRedrawByCOMPort = false;
                }
                // Both recording panels and the alarm panel are set on every tick, whether or not
                // the flags changed.
                RECPnl.Visible = Device.RegOnLine || Device.RegOnLineF;
                RECFPnl.Visible = Device.RegOnLineF;
                AlarmPnl.Visible = Device.ALARM;


                // Size is the percentage of the card in use, not counting SystemSize. Example:
                // total 1000 MB, SystemSize 100 MB, free 225 MB gives 900 MB usable, 25 % free,
                // Size 75. A usable total of zero or less leaves percent at 0, so Size becomes
                // 100.
                Device.TotalBytes = OpenNETCF.IO.StorageCard.GetDiskFreeSpace(@"\Storage Card").TotalBytes;
                Device.FreeBytes = OpenNETCF.IO.StorageCard.GetDiskFreeSpace(@"\Storage Card").TotalFreeBytes;
                // SystemSize is summed once in MainForm_Load and is not refreshed here.
                double HardTotalBytes = (double)(Device.TotalBytes) - (double)Device.SystemSize;
                double HardFreeBytes = (double)Device.FreeBytes;

                // A SystemSize larger than the card total would make the usable size negative, so
                // it is clamped to 0 before the division.
                if (HardTotalBytes <= 0) HardTotalBytes = 0;
                double percent = 0;
                if(HardTotalBytes!=0) percent=(double)(HardFreeBytes) / (double)(HardTotalBytes) * (double)(100);
                // The (int) cast truncates, so the percentage used rounds up. Example: 25.9 % free
                // gives Size 75.
                int Size = 100 - (int)(percent);
                // Free space larger than the usable total gives a negative Size, which is clamped
                // to 0. More than 100 cannot arise from the first computation, but the clamp keeps
                // the bar range.
                if (Size > 100) Size = 100;
                if (Size < 0) Size = 0;

                #region проверка оставшейся памяти с учетом архивов для удаления
                // When deletable copied archives exist, reaching HDDCriticalSize deletes them and
                // re-reads OldDbSize. Size is then recomputed treating OldDbSize as free, and
                // EndOfMemory stays false. Example: 225 MB free plus 100 MB of copies out of 900
                // MB gives 36 % free and Size 64.
                if (Device.OldDbSize > 0)
                {
                    // A failed DelCopy is reported through the error event, but Get_OldDbSize
                    // still runs and the recomputation below still uses the refreshed OldDbSize.
                    if (Size >= Device.HDDCriticalSize)
                    {
                        if (!Device.DataBase.DelCopy()) Constants_Enums.SetErrorEvent(null, new ErrorEventArgs(Device.DataBase.LastErrorMsg, 0));
                        Device.Get_OldDbSize();
                    }
                    if (HardTotalBytes != 0) percent = ((double)(HardFreeBytes) + (double)(Device.OldDbSize)) / (double)(HardTotalBytes) * (double)(100);
                    Size = 100 - (int)(percent);
                    Device.EndOfMemory = false;
                }
                else
                {
                    // Only without deletable copies can EndOfMemory be set, once Size reaches
                    // HDDVeryCriticalSize.
                    if (Size >= Device.HDDVeryCriticalSize)
                    {
                        Device.EndOfMemory = true;
                    }
                    else
                    {
                        Device.EndOfMemory = false;
                    }
                }
                #endregion


                // Example: with Size 85, uCriticalSize 80 and DBCriticalSize 90, LowMemory is true
                // and LowDBMemory is false, so the panel shows and the bar is forced to 95.
                Device.LowMemory = Size >= Device.uCriticalSize;
                Device.LowDBMemory = Size >= Device.DBCriticalSize;
                LowMemPnl.Visible = Device.LowMemory;
                // The bar is forced to 95 for LowMemory and to 100 for LowDBMemory. LowDBMemory
                // wins because it is assigned second.
                if (Device.LowMemory) Size = 95;
                if (Device.LowDBMemory) Size = 100;
                // The bar is written only on change, to avoid redrawing it every second.
                if (Size != HardSpaceBar.Value)
                {
                    // Refresh repaints the bar at once rather than waiting for the next paint
                    // pass.
                    HardSpaceBar.Value = Size;
                    HardSpaceBar.Refresh();
                }
            }
            catch (Exception err)
            {
                Constants_Enums.SetErrorEvent(null, new ErrorEventArgs("Ошибка главного таймера: " + err.Message, 0));
                // The queue is flushed here because the exception may have skipped the normal
                // flush above, and the error just raised would otherwise wait for the next good
                // tick.
                lock (ErrorsArray.SyncRoot)
                {
                    foreach (string str in ErrorsArray)
                    {
                        ErrorLog.Items.Insert(0, str);
                    }
                    SaveErrorLog(ErrorsArray);
                    while (ErrorLog.Items.Count > 1000) ErrorLog.Items.RemoveAt(1000);
                    ErrorsArray.Clear();
                    ErrorsArray.TrimToSize();
                }
            }
        }
        /// <summary>
        /// The name is the first free imageN.bmp from 1 upward, so gaps are reused. Example: with
        /// image1 and image3 present, image2.bmp is written. Every exception is swallowed.
        /// </summary>
        public void BitmapSave(bool WithDialogs)
        {
            try
            {
                // Screenshots go to \Hard Disk only. Whether that folder exists decides between
                // saving and the warning.
                if (Directory.Exists(@"\Hard Disk"))
                {
                    string baseFileName = @"image";
                    int idx = 1;
                    String FileName = "";
                    FileName = baseFileName + idx.ToString() + @".bmp";
                    // Each File.Exists call is one probe. With 50 saved images, a new capture
                    // checks 51 names before it writes.
                    while (File.Exists(@"\Hard Disk\" + FileName))
                    {
                        idx++;
                        FileName = baseFileName + idx.ToString() + @".bmp";
                    }

                    // Captures the whole 800 by 600 main form, including child forms added to its
                    // Controls, and passes WithDialogs on.
                    BitmapFile.SaveToFile((Control)MainForm.MForm, @"\Hard Disk\" + FileName, 16, 800, 600, WithDialogs);
                }
                else if (WithDialogs)
                {
                    // The warning shows only when dialogs were requested. Without dialogs, a
                    // missing disk does nothing.
                    Message.Location = new System.Drawing.Point(228, 240);
                    Message.ShowDialog(Constants_Enums.WarningCaption, Constants_Enums.NoUSBflashDiskText, (Byte)MessageForm.OpenFlag.OpenOk, null);
                }
            }
            catch
            {
            }
        }
        // Все клавиши идут в MainForm_KeyDown, даже когда фокус у дочерней формы графиков или кнопки
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // KeyCode of the new KeyEventArgs drops modifier bits, so Shift+F1 is handled as F1.
            // Returning true stops the key from being sent on, so the form's KeyDown subscription
            // does not fire a second time.
            MainForm_KeyDown(this, new KeyEventArgs(keyData));
            return true;
        }
        /// <summary>
        /// Keys are ignored while the form is hidden. In menu mode, an installed
        /// OnValmetraMenuKeyPressed handler takes every key exclusively; otherwise the menu gets it
        /// first and then F1, F12 and PrintScreen are checked.
        /// </summary>
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Keys arriving while the form is hidden are dropped, including those meant for an
                // installed key delegate.
                if (!Visible) return;
                if (MenuMode)
                {
                    if (DevNameL.Visible)
                    {
                        // The first Enter or Right in the menu hides the large device-name label.
                        if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Right)
                        {
                            DevNameL.Visible = false;
                            Application.DoEvents();
                        }
                    }
                    // The device-name label is hidden before the delegate runs, so even keys owned
                    // by the delegate can hide it.
                    if (OnValmetraMenuKeyPressed != null)
                    {
                        OnValmetraMenuKeyPressed(e);
                        return;
                    }
                    // The menu sees F1, F12 and PrintScreen before the toggles below act on them.
                    NewMenu.menu.OnMenuKeyDown(e);
                    if (e.KeyCode == Keys.F1)
                    {
                        EnableExLog = !EnableExLog;
                        if (EnableExLog)
                        {
                            ErrListLabel.Text = "Ошибки СОМ-порта включены:";
                        }
                        else
                        {
                            ErrListLabel.Text = "Ошибки СОМ-порта вЫключены:";
                        }
                    }
                    if (e.KeyCode == Keys.F12)
                    {
                        Device.NeedToButtonSave = !Device.NeedToButtonSave;
                    }
                    if (e.KeyCode == Keys.PrintScreen)
                    {
                        MainForm.MForm.BitmapSave(true);
                    }
                    return;
                }
                // Called for every key outside menu mode, before Escape or any other key is
                // handled.
                Device.KeyWasPressed();
                if (e.KeyCode == Keys.Escape)
                {
                    // Escape aborts if the screen cannot be hidden. Otherwise it does the same as
                    // Enter on item 1: highlight moves to the last item, the control panel hides
                    // and the main menu opens.
                    if (Device.HideScreen() == false) return;
                    // The old item is uncolored before CurrPunkt changes, because MenuKeyUpDown
                    // colors whatever number it is given.
                    MenuKeyUpDown(CurrPunkt, Color.Silver);
                    CurrPunkt = CountPunkts;
                    MenuKeyUpDown(CurrPunkt, Color.Orange);
                    ControlPnl.Visible = false;
                    MenuMode = true;
                    TestUstBtnInd = 1;
                    ModeNameLbl.Text = "Главное меню";
                    ModeNameLbl.Refresh();
                    if (Device.SelectedScreen() != null)
                    {
                        if (Device.PenUstValEmul == false)
                        {
                            DevNameL.Visible = true;
                            // With TypeOfScreenData 0 or no graphic on the screen, the plain menu
                            // is shown. Otherwise the archive search window is opened and takes
                            // over keys.
                            if (Device.TypeOfScreenData == 0 || Device.SelectedScreen().Graphic.Visible == 0)
                            {
                                NewMenu.ArhivFindWindow.Visible = false;
                                OnValmetraMenuKeyPressed = null;
                                Application.DoEvents();
                                NewMenu.menu.ReDraw();
                            }
                            else if (!NewMenu.ArhivFindWindow.Visible)
                            {
                                NewMenu.ArhivFindWindow.Show(true);
                                OnValmetraMenuKeyPressed = NewMenu.ArhivFindWindow.OnMenuKeyDown;
                            }
                        }
                        else
                        {
                            // Leaving while setpoint testing is active ends test mode instead of
                            // showing the label.
                            DevNameL.Visible = false;
                            Device.CloseTestMode();
                            Application.DoEvents();
                            NewMenu.menu.ReDraw();
                        }
                    }
                    return;
                }
                // F9 clears max and min only on a screen showing the table alone.
                if (e.KeyCode == Keys.F9 && Device.SelectedScreen() != null
                    && Device.SelectedScreen().Graphic.Visible == 0
                    && Device.SelectedScreen().Gistogram.Visible == 0
                    && Device.SelectedScreen().Table.Visible == 1)
                {
                    // Clears the stored maximum and minimum of every pen on the selected screen.
                    foreach (PenClass Pen in Device.SelectedScreen().Pen)
                    {
                        Pen.MaxMinClr();
                    }
                }
                // F12 returns before navigation, so it never moves the highlight.
                if (e.KeyCode == Keys.F12)
                {
                    Device.NeedToButtonSave = !Device.NeedToButtonSave;
                    return;
                }
                // Every remaining key reaches CmdPnlNavigation. It acts only on the arrows and
                // Enter, so the F keys and PrintScreen pass through it unchanged.
                CmdPnlNavigation(e);
                if (e.KeyCode == Keys.PrintScreen)
                {
                    // With false, a missing \Hard Disk gives no dialog outside menu mode.
                    BitmapSave(false);
                }
                // F4 reopens the output port on COM1, with a three-second pause between close and
                // open.
                if (e.KeyCode == Keys.F4)
                {
                    // The speed comes from Constants_Enums.ComSpeed indexed by OutCOM_BaudRate.
                    // DTR is raised only when Open succeeds.
                    if (Device.oCOM != null) Device.oCOM.Close();
                    System.Threading.Thread.Sleep(3000);
                    if (Device.oCOM.Open("COM1:", Constants_Enums.ComSpeed[(int)Device.OutCOM_BaudRate], 0))
                    {
                        Device.oCOM.Set_DTR();
                    }
                }
                // F5 stops the watchdog and threads before reopening COM0 and restarts them in
                // reverse order.
                if (e.KeyCode == Keys.F5)
                {
                    // The UI thread sleeps three seconds below, and timer1_Tick cannot pin the
                    // watchdog during that time. The watchdog timer is therefore stopped first and
                    // set again only after the threads restart.
                    Device.WatchDog.StopTimer();
                    Threads.StopThreads();
                    if (Device.COM != null) Device.COM.Close();
                    System.Threading.Thread.Sleep(3000);
                    // COM0 uses the InCOM_BaudRate entry of the same speed table.
                    if (Device.COM != null) Device.COM.Open("COM0:", Constants_Enums.ComSpeed[(int)Device.InCOM_BaudRate], 1000);
                    Threads.StartThreads();
                    Device.WatchDog.SetTimer();
                }
                // F6 and F7 stop and start the threads only. The watchdog and the ports are left
                // as they are.
                if (e.KeyCode == Keys.F6)
                {
                    Threads.StopThreads();
                }
                if (e.KeyCode == Keys.F7)
                {
                    Threads.StartThreads();
                }
                // F11 exits only if the screen hides and the threads stop. Main then starts the
                // update program.
                if (e.KeyCode == Keys.F11)
                {
                    if (Device.HideScreen() == false) return;
                    // StopThreads returns false when the threads could not be stopped. The exit is
                    // then abandoned with the screen already hidden.
                    if (!Threads.StopThreads()) return;
                    Threads.StopWatchDog();
                    if (Device.COM != null) Device.COM.Close();
                    if (Device.oCOM != null) Device.oCOM.Close();
                    // Application.Exit ends Application.Run in Main, which then starts the update
                    // program.
                    Application.Exit();
                }
            }
            catch (Exception err)
            {
                // Any exception in key handling is reported with the key's name and does not reach
                // the message loop.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка обработки нажатия клавиши " + e.KeyCode.ToString() + ". " + err.Message, 0));
            }
        }
        /// <summary>
        /// Item numbers used throughout: 1 is the menu, 2 is the archive (or the two setpoint-test
        /// buttons), 3 to ChCount+2 are the channels, then two paper-speed items when
        /// PSpeedEnabled, then CountPunkts-1 for the previous screen and CountPunkts for the next.
        /// Example: with ChCount 12, speed enabled and CountPunkts 18, speed down is 15, speed up
        /// 16, previous 17, next 18. MenuKeyUpDown must follow the same mapping.
        /// </summary>
        private void CmdPnlNavigation(KeyEventArgs e)
        {
            // Both old values are kept so that a move between the two test buttons, where
            // CurrPunkt stays the same, also repaints.
            Int32 OldPunkt = CurrPunkt, OldTestUstBtnInd = TestUstBtnInd;
            if (e.KeyCode == Keys.Right)
            {
                // In setpoint-test mode, Right and Left first move between the two buttons of item
                // 2. The old button is uncolored before TestUstBtnInd changes, because
                // MenuKeyUpDown reads the index.
                if (CurrPunkt == 2 && Device.PenUstValEmul && TestUstBtnInd < 2)
                {
                    MenuKeyUpDown(OldPunkt, Color.Silver);
                    TestUstBtnInd++;
                }
                else
                {
                    CurrPunkt++;
                    // The highlight wraps between 1 and CountPunkts.
                    if (CurrPunkt > CountPunkts) CurrPunkt = 1;
                }
            }
            if (e.KeyCode == Keys.Left)
            {
                if (CurrPunkt == 2 && Device.PenUstValEmul && TestUstBtnInd > 1)
                {
                    MenuKeyUpDown(OldPunkt, Color.Silver);
                    TestUstBtnInd--;
                }
                else
                {
                    CurrPunkt--;
                    if (CurrPunkt < 1) CurrPunkt = CountPunkts;
                }
            }
            // Example: CurrPunkt 18 with CountPunkts 18 and Right pressed wraps to 1. Button 18 is
            // uncolored and button 1 is highlighted.
            if (OldPunkt != CurrPunkt || OldTestUstBtnInd != TestUstBtnInd)
            {
                // For a move within item 2, OldPunkt equals CurrPunkt, so this pair clears and
                // then highlights the newly chosen test button.
                MenuKeyUpDown(OldPunkt, Color.Silver);
                MenuKeyUpDown(CurrPunkt, Color.Orange);
            }
            if (e.KeyCode == Keys.Up)
            {
                // Up lowers TestUstSpeed and Down raises it. Neither moves past 1 or 6.
                if (Device.PenUstValEmul)
                {
                    // In test mode, Up and Down change TestUstSpeed within 1 to 6.
                    if (Threads.PenEmulThread.TestUstSpeed > 1) Threads.PenEmulThread.TestUstSpeed--;
                }
                else if (Device.SelectedScreen() != null)
                {
                    // Up first cancels a pending DownBtn and only then sets UpBtn. Down does the
                    // reverse, so this code never sets both.
                    if (Device.SelectedScreen().DownBtn == true)
                    {
                        Device.SelectedScreen().DownBtn = false;
                    }
                    else
                    {
                        Device.SelectedScreen().UpBtn = true;
                    }
                }
            }
            if (e.KeyCode == Keys.Down)
            {
                if (Device.PenUstValEmul)
                {
                    if (Threads.PenEmulThread.TestUstSpeed < 6) Threads.PenEmulThread.TestUstSpeed++;
                }
                else if (Device.SelectedScreen().UpBtn == true)
                {
                    Device.SelectedScreen().UpBtn = false;
                }
                else
                {
                    Device.SelectedScreen().DownBtn = true;
                }
            }
            if (e.KeyCode == Keys.Enter)
            {
                if (CurrPunkt == 1)
                {
                    // If the screen cannot be hidden, nothing changes and the highlight stays on
                    // item 1.
                    if (Device.HideScreen() == false) return;
                    MenuKeyUpDown(CurrPunkt, Color.Silver);
                    CurrPunkt = CountPunkts;
                    MenuKeyUpDown(CurrPunkt, Color.Orange);
                    ControlPnl.Visible = false;
                    MenuMode = true;
                    TestUstBtnInd = 1;
                    ModeNameLbl.Text = "Главное меню";
                    ModeNameLbl.Refresh();
                    if (Device.SelectedScreen() != null)
                    {
                        if (Device.PenUstValEmul == false)
                        {
                            DevNameL.Visible = true;
                            if (Device.TypeOfScreenData == 0 || Device.SelectedScreen().Graphic.Visible == 0)
                            {
                                NewMenu.ArhivFindWindow.Visible = false;
                                OnValmetraMenuKeyPressed = null;
                                Application.DoEvents();
                                NewMenu.menu.ReDraw();
                            }
                            else if (!NewMenu.ArhivFindWindow.Visible)
                            {
                                NewMenu.ArhivFindWindow.Show(true);
                                OnValmetraMenuKeyPressed = NewMenu.ArhivFindWindow.OnMenuKeyDown;
                            }
                        }
                        else
                        {
                            DevNameL.Visible = false;
                            Device.CloseTestMode();
                            Application.DoEvents();			
                            NewMenu.menu.ReDraw();
                        }
                    }
                }
                else if (CurrPunkt == 2)
                {
                    if (Device.PenUstValEmul)
                    {
                        // TestUstBtnInd picks the direction: 1 steps to the previous setpoint and
                        // 2 to the next one.
                        switch (TestUstBtnInd)
                        {
                            case 1:
                                // Steps to the previous setpoint. At a pen's first setpoint it
                                // moves to the last setpoint of the nearest earlier pen that has
                                // any. If none exists, both indexes are restored.
                                if (Device.UstEmulIndex > 0)
                                {
                                    // Example: setpoint counts per pen [2, 0, 3], at pen 2
                                    // setpoint 0. Pen 1 is empty and skipped, so the result is pen
                                    // 0 setpoint 1.
                                    Device.UstEmulIndex--;
                                }
                                else if (Device.PenEmulIndex > 0)
                                {
                                    int OldPenEmulIndex = Device.PenEmulIndex;
                                    int OldUstEmulIndex = Device.UstEmulIndex;
                                    Device.PenEmulIndex--;
                                    Device.UstEmulIndex = -1;
                                    while (Device.UstEmulIndex == -1)
                                    {
                                        if (((PenClass)Device.SelectedScreen().Pen[Device.PenEmulIndex]).Ust.Count == 0)
                                        {
                                            Device.PenEmulIndex--;
                                        }
                                        else
                                        {
                                            Device.UstEmulIndex = ((PenClass)Device.SelectedScreen().Pen[Device.PenEmulIndex]).Ust.Count - 1;
                                        }
                                        // The check follows the decrement, so an index of -1 is
                                        // never used for the next Pen lookup.
                                        if (Device.PenEmulIndex < 0)
                                        {
                                            Device.PenEmulIndex = OldPenEmulIndex;
                                            Device.UstEmulIndex = OldUstEmulIndex;
                                            break;
                                        }
                                    }
                                }
                                break;
                            case 2:
                                // The mirror of case 1: moves to the first setpoint of the next
                                // pen that has any, or restores both indexes.
                                if (Device.UstEmulIndex < ((PenClass)Device.SelectedScreen().Pen[Device.PenEmulIndex]).Ust.Count - 1)
                                {
                                    Device.UstEmulIndex++;
                                }
                                else if (Device.PenEmulIndex < Device.SelectedScreen().Pen.Count - 1)
                                {
                                    // Example: setpoint counts [2, 0, 3], at pen 0 setpoint 1. Pen
                                    // 1 is skipped, so the result is pen 2 setpoint 0.
                                    int OldPenEmulIndex = Device.PenEmulIndex;
                                    int OldUstEmulIndex = Device.UstEmulIndex;
                                    Device.PenEmulIndex++;
                                    Device.UstEmulIndex = -1;
                                    while (Device.UstEmulIndex == -1)
                                    {
                                        if (((PenClass)Device.SelectedScreen().Pen[Device.PenEmulIndex]).Ust.Count == 0)
                                        {
                                            Device.PenEmulIndex++;
                                        }
                                        else
                                        {
                                            Device.UstEmulIndex = 0;
                                        }
                                        if (Device.PenEmulIndex >= Device.SelectedScreen().Pen.Count)
                                        {
                                            Device.PenEmulIndex = OldPenEmulIndex;
                                            Device.UstEmulIndex = OldUstEmulIndex;
                                            break;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Outside test mode, item 2 toggles TypeOfScreenData between 0 and 1 and
                        // clears the scroll flags before redrawing.
                        if (Device.TypeOfScreenData == 0)
                        {
                            // While TypeOfScreenData is 1, timer1_Tick does not auto-switch
                            // screens, and the paper-speed items redraw the screen.
                            Device.Set_TypeOfScreenData(1);
                        }
                        else
                        {
                            Device.Set_TypeOfScreenData(0);
                        }
                        if (Device.SelectedScreen() != null)
                        {
                            Device.SelectedScreen().DownBtn = false;
                            Device.SelectedScreen().UpBtn = false;
                        }

                        // Redraws the screen for the new data type after the scroll flags are
                        // cleared.
                        Device.ReDrawScreen();
                    }
                }
                #region Настройка пера
                else if (ChCount > 0 && CurrPunkt <= ChCount + 2)
                {
                    // Item N toggles pen N-3 of the active screen. OnlyNumeric becomes
                    // OnlyGraphicNoChangeScale, and any other mode becomes OnlyNumeric. A missing
                    // pen is ignored.
                    switch (CurrPunkt)
                    {
                        // Example: Ch5btn is item 7 and toggles Pen[4]. Each case checks Pen.Count
                        // first, so a channel without a pen does nothing.
                        case 3:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 0)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[0])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[0])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[0])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                        case 4:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 1)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[1])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[1])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[1])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                        case 5:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 2)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[2])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[2])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[2])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                        case 6:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 3)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[3])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[3])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[3])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                        case 7:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 4)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[4])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[4])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[4])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                        case 8:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 5)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[5])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[5])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[5])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                        case 9:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 6)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[6])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[6])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[6])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                        case 10:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 7)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[7])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[7])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[7])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                        case 11:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 8)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[8])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[8])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[8])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                        case 12:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 9)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[9])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[9])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[9])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                        case 13:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 10)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[10])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[10])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[10])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                        case 14:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen.Count > 11)
                            {
                                if (((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[11])).GMode == (int)GraphicMode.OnlyNumeric)
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[11])).Set_GMode((int)GraphicMode.OnlyGraphicNoChangeScale);
                                }
                                else
                                {
                                    ((PenClass)(((ScreenClass)Device.Screen[Device.ActiveScreen]).Pen[11])).Set_GMode((int)GraphicMode.OnlyNumeric);
                                }
                            }
                            break;
                    }
                }
                #endregion

                #region Настройка скорости бумаги
                else if (PSpeedEnabled && CurrPunkt < CountPunkts - 1)
                {
                    // Item ChCount+3 lowers and ChCount+4 raises PaperSpeed, kept within the
                    // PaperSpeed table indexes. The screen is redrawn only when TypeOfScreenData
                    // is nonzero.
                    switch (CurrPunkt - ChCount)
                    {
                        case 3:
                            // Example: at PaperSpeed 0 the speed-down item is ignored. At the last
                            // table index the speed-up item is ignored.
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Graphic.PaperSpeed > 0)
                            {
                                ((ScreenClass)Device.Screen[Device.ActiveScreen]).Graphic.PaperSpeed--;
                                ((ScreenClass)Device.Screen[Device.ActiveScreen]).Graphic.PaperSpeed_new = true;
                                // PaperSpeed_new is set with each change, and PSpeedTxt shows the
                                // table entry for the new index.
                                PSpeedTxt.Text = Constants_Enums.PaperSpeed[(int)((ScreenClass)Device.Screen[Device.ActiveScreen]).Graphic.PaperSpeed];
                                if(Device.TypeOfScreenData!=0) Device.ReDrawScreen();
                            }
                            break;
                        case 4:
                            if (((ScreenClass)Device.Screen[Device.ActiveScreen]).Graphic.PaperSpeed < Constants_Enums.PaperSpeed.Length - 1)
                            {
                                ((ScreenClass)Device.Screen[Device.ActiveScreen]).Graphic.PaperSpeed++;
                                ((ScreenClass)Device.Screen[Device.ActiveScreen]).Graphic.PaperSpeed_new = true;
                                PSpeedTxt.Text = Constants_Enums.PaperSpeed[(int)((ScreenClass)Device.Screen[Device.ActiveScreen]).Graphic.PaperSpeed];
                                if (Device.TypeOfScreenData != 0) Device.ReDrawScreen();
                            }
                            break;
                    }
                }
                #endregion
                else
                    switch (CountPunkts - CurrPunkt)
                    {
                        // The switch value is CountPunkts-CurrPunkt: 0 is the next-screen button
                        // and 1 is the previous-screen button.
                        case 0:
                            #region Следующий экран
                            // Screen switching needs more than one screen and wraps at both ends.
                            // Afterwards the emulation indexes point at the first pen with
                            // setpoints. If no pen has any, PenEmulIndex ends on the last pen and
                            // UstEmulIndex stays -1.
                            if (Device.ActiveScreen <= Device.Screen.Count - 1
                                && Device.Screen.Count > 1)
                            {
                                // If the current screen cannot be hidden, the active screen and
                                // the emulation indexes stay unchanged.
                                if (Device.HideScreen() == false) return;
                                // Reset before the switch, so the setpoint search starts at the
                                // first pen of the new screen.
                                Device.PenEmulIndex = 0;
                                if (Device.ActiveScreen < Device.Screen.Count - 1)
                                {
                                    Device.ActiveScreen++;
                                }
                                else
                                {
                                    Device.ActiveScreen = 0;
                                }
                                Device.UstEmulIndex = -1;
                                if (Device.SelectedScreen().Pen.Count > 0)
                                {
                                    // Example: setpoint counts [0, 0, 1] give pen 2 setpoint 0.
                                    // Counts [0, 0] give pen 1 and setpoint -1.
                                    while (Device.UstEmulIndex == -1)
                                    {
                                        if (((PenClass)Device.SelectedScreen().Pen[Device.PenEmulIndex]).Ust.Count == 0)
                                        {
                                            Device.PenEmulIndex++;
                                        }
                                        else
                                        {
                                            Device.UstEmulIndex = 0;
                                        }
                                        if (Device.PenEmulIndex >= Device.SelectedScreen().Pen.Count)
                                        {
                                            Device.PenEmulIndex--;
                                            break;
                                        }
                                    }
                                }
                                // The highlight is cleared before ShowScreen, which can change
                                // CountPunkts and so the number of the button.
                                MenuKeyUpDown(CurrPunkt, Color.Silver);
                                Device.ShowScreen();
                                // CountPunkts is read again after ShowScreen, and the highlight is
                                // put back on the same button.
                                CurrPunkt = CountPunkts;
                                MenuKeyUpDown(CurrPunkt, Color.Orange);
                            }
                            #endregion
                            break;
                        case 1:
                            #region Предыдущий экран
                            if (Device.ActiveScreen >= 0
                                && Device.Screen.Count > 1)
                            {
                                if (Device.HideScreen() == false) return;
                                Device.PenEmulIndex = 0;
                                if (Device.ActiveScreen > 0)
                                {
                                    Device.ActiveScreen--;
                                }
                                else
                                {
                                    // Going back from screen 0 wraps to the last screen.
                                    Device.ActiveScreen = Device.Screen.Count - 1;
                                }
                                Device.UstEmulIndex = -1;
                                if (Device.SelectedScreen().Pen.Count > 0)
                                {
                                    while (Device.UstEmulIndex == -1)
                                    {
                                        if (((PenClass)Device.SelectedScreen().Pen[Device.PenEmulIndex]).Ust.Count == 0)
                                        {
                                            Device.PenEmulIndex++;
                                        }
                                        else
                                        {
                                            Device.UstEmulIndex = 0;
                                        }
                                        if (Device.PenEmulIndex >= Device.SelectedScreen().Pen.Count)
                                        {
                                            Device.PenEmulIndex--;
                                            break;
                                        }
                                    }
                                }
                                MenuKeyUpDown(CurrPunkt, Color.Silver);
                                Device.ShowScreen();
                                // Re-reads CountPunkts after ShowScreen and puts the highlight
                                // back on the previous-screen button.
                                CurrPunkt = CountPunkts - 1;
                                MenuKeyUpDown(CurrPunkt, Color.Orange);
                            }
                            #endregion
                            break;
                    }

            }
        }
        /// <summary>
        /// Colors the button for item number N using the mapping described at CmdPnlNavigation. For
        /// item 2 in test mode, TestUstBtnInd at the time of the call picks the button. A number
        /// that maps to no button colors nothing.
        /// </summary>
        private void MenuKeyUpDown(Int32 N, Color CPanel)
        {
            switch (N)
            {
                case 1:
                    MainMenuBtn.BackColor = CPanel;
                    MainMenuBtn.Refresh();
                    break;
                case 2:
                    // In test mode, the archive button is never colored for item 2. Outside test
                    // mode, the test buttons are never colored.
                    if (Device.PenUstValEmul)
                    {
                        switch (TestUstBtnInd)
                        {
                            case 1:
                                PrevUstBtn.BackColor = CPanel;
                                PrevUstBtn.Refresh();
                                break;
                            case 2:
                                NextUstBtn.BackColor = CPanel;
                                NextUstBtn.Refresh();
                                break;
                        }
                    }
                    else
                    {
                        ArhiveBtn.BackColor = CPanel;
                        ArhiveBtn.Refresh();
                    }
                    break;
                default:
                    // Channel item N colors Ch(N-2)btn. Example: N 7 colors Ch5btn.
                    if (ChCount > 0 && N <= ChCount + 2)
                    {
                        switch (N)
                        {
                            case 3:
                                Ch1btn.BackColor = CPanel;
                                Ch1btn.Refresh();
                                break;
                            case 4:
                                Ch2btn.BackColor = CPanel;
                                Ch2btn.Refresh();
                                break;
                            case 5:
                                Ch3btn.BackColor = CPanel;
                                Ch3btn.Refresh();
                                break;
                            case 6:
                                Ch4btn.BackColor = CPanel;
                                Ch4btn.Refresh();
                                break;
                            case 7:
                                Ch5btn.BackColor = CPanel;
                                Ch5btn.Refresh();
                                break;
                            case 8:
                                Ch6btn.BackColor = CPanel;
                                Ch6btn.Refresh();
                                break;
                            case 9:
                                Ch7btn.BackColor = CPanel;
                                Ch7btn.Refresh();
                                break;
                            case 10:
                                Ch8btn.BackColor = CPanel;
                                Ch8btn.Refresh();
                                break;
                            case 11:
                                Ch9btn.BackColor = CPanel;
                                Ch9btn.Refresh();
                                break;
                            case 12:
                                Ch10btn.BackColor = CPanel;
                                Ch10btn.Refresh();
                                break;
                            case 13:
                                Ch11btn.BackColor = CPanel;
                                Ch11btn.Refresh();
                                break;
                            case 14:
                                Ch12btn.BackColor = CPanel;
                                Ch12btn.Refresh();
                                break;
                        }
                    }
                    else if (PSpeedEnabled && N < CountPunkts - 1)
                    {
                        // N-ChCount 3 is SpeedDown and 4 is SpeedUp. Example: ChCount 12 and N 16
                        // give SpeedUp.
                        switch (N - ChCount)
                        {
                            case 3:
                                SpeedDown.BackColor = CPanel;
                                SpeedDown.Refresh();
                                break;
                            case 4:
                                SpeedUp.BackColor = CPanel;
                                SpeedUp.Refresh();
                                break;
                        }
                    }
                    else
                        switch (CountPunkts - N)
                        {
                            case 0:
                                NextScreenBtn.BackColor = CPanel;
                                NextScreenBtn.Refresh();
                                break;
                            case 1:
                                PrevScreenBtn.BackColor = CPanel;
                                PrevScreenBtn.Refresh();
                                break;
                        }
                    break;
            }

        }
        /// <summary>
        /// The order matters. Handlers are subscribed before the journals load, so load errors
        /// reach the error queue. Device is created after loading, so OnEvent drops events until
        /// then. Threads get Device before they start.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Lets the form paint before the long startup work blocks the UI thread.
            Application.DoEvents();    
            StartForm = new StartDemoForm();
            // Both labels get the same string, built from ReleaseVersion and ReleaseDate.
            VersionLbl.Text = StartForm.VersionLbl.Text = "Copyright © 2010 НПП 'OBTAREN' by Ivan Petrov, version " + ReleaseVersion
                + ", date " + ReleaseDate;
            Logo = new LogoForm();
            Logo.Show();
            Logo.Refresh();
            Application.DoEvents();
            StartForm.LoadLogAdd("Загрузка прибора...");
            StartForm.LoadLogAdd("Загрузка журналов и запуск обработчиков событий...");
            // The handlers attach to static events on Constants_Enums, and MainForm.MForm is this
            // same form.
            Constants_Enums.ErrorEvent += new VarERROREventHandler(MainForm.MForm.OnError);
            Constants_Enums.EVENTEvent += new VarEVENTEventHandler(MainForm.MForm.OnEvent);
            LoadErrorLog();
            LoadEventLog();
            Device = new DeviceVariables();
            // Threads receives Device here, before StartThreads runs further down.
            Threads.Device = Device;
            
            UniSelForm = new Menu.UniSelMenuForm();
            Keyboard = new Menu.VirtualKeyboard.VirtualKeyboardFullForm();

            // Only files directly in the card's root are summed; subdirectories are not counted.
            // The sum is subtracted from the card total in timer1_Tick.
            Device.SystemSize = 0;
            String DirPath = @"Storage Card\";
            DirectoryInfo D = new DirectoryInfo(DirPath);
            if (D.Exists)
            {
                // GetFiles returns files only, so folders in the card root add nothing to
                // SystemSize.
                FileInfo[] F = D.GetFiles();
                for (int i = 0; i < F.Length; i++)
                {
                    Device.SystemSize = Device.SystemSize + F[i].Length;
                }
            }

            // T1 is taken before the five-second and three-second pauses, so the reported load
            // time includes both.
            DateTime T1 = Device.Now_Time;
            // A failure is only logged to the start form, and loading continues with whatever
            // OldDbSize holds.
            if (!Device.Get_OldDbSize())
            {
                StartForm.LoadLogAdd("Ошибка получения размера скопированных архивов!");
            }

            System.Threading.Thread.Sleep(5000);//В это время может показываться информация о версии регистратора
            Logo.Hide();
            Logo.Dispose();
            Logo = null;
            StartForm.Show();
            StartForm.Refresh();
            Application.DoEvents();
            StartForm.LoadLogAdd("Система сообщений");
            Message = new MessageForm();
            StartForm.LoadLogAdd("Доступ и пароли");
            AccessC = new Variables.Identify_User_class();
            StartForm.LoadLogAdd("Загрузка конфигурации...");
            // LoadLastProjName sets PrjName. PrjDir is assigned before LoadProject and SaveProject
            // use it.
            Device.LoadLastProjName();
            Constants_Enums.PrjDir = @"\Storage Card\Projects\";
            StartForm.LoadLogAdd("Загружается конфигурация <<" + Device.PrjName + ">> ...");
            Device.LoadProject(Device.PrjName, true);
            // A default project is saved at once under the name "New project".
            if (Device.PrjName == Constants_Enums.DefaultPrjName)
            {
                // Шаблон для «Создать новую конфигурацию»: заводские настройки, если его нет
                if (!System.IO.Directory.Exists(Constants_Enums.PrjDir + Constants_Enums.DefaultPrjName)) Device.SaveProject(Constants_Enums.DefaultPrjName, true, true);
                Device.SaveProject("New project", true, false);
            }
            StartForm.LoadLogAdd("Загрузка конфигурации. Выполнено.");
            StartForm.LoadLogAdd("Загрузка меню...");
			NewMenu = new RMTMenu.RMT_Menu();
            NewMenu.CreateMenu();
			StartForm.LoadLogAdd("Загрузка меню. Ок.");
            // Cleared only after the menu exists. Until here OnEvent drops every event.
            Device.ITsLoadPrjNow = false;
			StartForm.LoadLogAdd("Запуск процессов...");
			// A missing port is only logged, and startup continues without it.
			if (Device.COM == null)
			{
				StartForm.LoadLogAdd("Поток работы с внутренними устройствами не запущен! Порт недоступен!");
			}
			if (Device.oCOM == null)
			{
				StartForm.LoadLogAdd("Поток работы с СОМ-портом не запущен! Порт недоступен!");
			}
			// Called once before the threads start, as it is for every key outside menu mode.
			Device.KeyWasPressed();
			Threads.StartThreads();
			// The timer starts after the threads, so the first tick already pins the watchdog.
			timer1.Enabled = true;		
			StartForm.LoadLogAdd("Запуск процессов. Закончено.");
			StartForm.LoadLogAdd("Создание визуального интерфейса...");
			// Keeps the start form's log on screen for three seconds before the chart forms are
			// built.
			System.Threading.Thread.Sleep(3000);
            GraphikF = new Chart.GraphikForm();
			// A Form can be placed in another control's Controls only when TopLevel is false.
			GraphikF.TopLevel = false;
			Controls.Add(GraphikF);
            GistF = new Chart.GistogrammForm();
            GistF.TopLevel = false;
            Controls.Add(GistF);
            TableF = new Chart.TableForm();
			TableF.TopLevel = false;
			Controls.Add(TableF);
            DiskretF = new Chart.DiskretForm();
            DiskretF.TopLevel = false;
            Controls.Add(DiskretF);
			StartForm.LoadLogAdd("Создание визуального интерфейса. Ок.");
            DateTime T2 = Device.Now_Time;
			// Minutes and seconds components of the load time. Example: 95 s shows as "1мин.
			// 35сек.".
			String s = T2.Subtract(T1).Minutes.ToString() + "мин. " +
				T2.Subtract(T1).Seconds.ToString() + "сек.";
			// The text shows minutes and seconds of the difference between T2 and T1.
			StartForm.LoadLogAdd("Время загрузки: " + s);
			StartForm.LoadLogAdd("Запуск регистратора...");
			// The start form is disposed before the menu is shown, and StartForm is null from here
			// on.
			StartForm.Disable();
			StartForm.Dispose();
			StartForm = null;
			NewMenu.menu.Show();
			if (Device.Screen.Count > 0)
			{
				// With at least one screen, the form starts on the active screen rather than in
				// the menu.
				Device.ShowScreen();
			}
			else
			{
				// With no screens, the form starts in the main menu with item 1 highlighted.
				MenuKeyUpDown(CurrPunkt, Color.Silver);
				CurrPunkt = 1;
				MenuKeyUpDown(CurrPunkt, Color.Orange);
				ControlPnl.Visible = false;
				MenuMode = true;
				ModeNameLbl.Text = "Главное меню";
				Application.DoEvents();
                NewMenu.menu.ReDraw();
			}
            // The watchdog is started last, once the UI is fully built.
            Threads.StartWatchDog();
            // Hides the pointer again once every startup form has been shown and closed.
            Cursor.Hide();
        }

        /// <summary>
        /// The tree is rebuilt with one node per peripheral and one child per channel. Each child's
        /// Tag keeps "name: " so the timer can rewrite the text as prefix plus value. The selection
        /// marker "--&gt;&gt; " is five characters, which the key handler strips with Substring(5).
        /// </summary>
        public void PeriferalTestTreeLoad()
        {
            int CountChannals = 0;
            // BeginUpdate and EndUpdate bracket the rebuild, so the tree repaints once at the end.
            PeriferalTestTree.BeginUpdate();
            PeriferalTestTree.Nodes.Clear();
            foreach (PeriferalsClass Periferal in Device.Periferals)
            {
                // A peripheral node's text is its name, a space and its VerInfo. Its children are
                // the channel names.
                PeriferalTestTree.Nodes.Add(Periferal.Name + " " + Periferal.VerInfo);
                foreach (PeriferalsClass.Channal_class Channal in Periferal.Channal)
                {
                    PeriferalTestTree.Nodes[PeriferalTestTree.Nodes.Count - 1].Nodes.Add(Channal.Name);
                    // Index of the channel node just added, used to set that node's Tag.
                    CountChannals = PeriferalTestTree.Nodes[PeriferalTestTree.Nodes.Count - 1].Nodes.Count - 1;
                    PeriferalTestTree.Nodes[PeriferalTestTree.Nodes.Count - 1].Nodes[CountChannals].Tag = Channal.Name + ": ";
                }
            }
            if (PeriferalTestTree.Nodes.Count > 0)
            {
                // Only top-level nodes ever carry the marker, because Up and Down move only among
                // them.
                PeriferalTestTree.SelectedNode = PeriferalTestTree.Nodes[0];
                PeriferalTestTree.SelectedNode.Text = "-->> " + PeriferalTestTree.SelectedNode.Text;
                // Collapsing all nodes leaves only the peripherals visible until one is expanded.
                PeriferalTestTree.CollapseAll();
            }
            PeriferalTestTree.EndUpdate();
            // The timer starts as soon as the tree is built, and Escape or F8 stops it.
            PeriferalTestTimer.Enabled = true;
        }
        /// <summary>
        /// Runs once per second while the test tree is open. It assumes nodes follow
        /// Device.Periferals order. The index checks skip channels the tree has no node for.
        /// </summary>
        private void PeriferalTestTimer_Tick(object sender, EventArgs e)
        {
            PeriferalTestTree.BeginUpdate();
            // Tree node i is paired with peripheral i and child j with channel j. This holds only
            // while Device.Periferals keeps the order it had when the tree was built.
            for (int i = 0; i < Device.Periferals.Count; i++)
            {
                for (int j = 0; j < ((PeriferalsClass)Device.Periferals[i]).Channal.Count; j++)
                {
                    if (i < PeriferalTestTree.Nodes.Count && j < PeriferalTestTree.Nodes[i].Nodes.Count)
                    {
                        // The text becomes the stored "name: " prefix followed by the channel's
                        // current Val().
                        PeriferalTestTree.Nodes[i].Nodes[j].Text = (String)(PeriferalTestTree.Nodes[i].Nodes[j].Tag) + ((PeriferalsClass.Channal_class)(((PeriferalsClass)Device.Periferals[i]).Channal[j])).Val();
                    }
                }
            }
            PeriferalTestTree.EndUpdate();
        }
        /// <summary>
        /// Up and Down move only among top-level nodes, carrying the marker along. Enter toggles
        /// expansion and Right only expands. Every return path calls EndUpdate to match
        /// BeginUpdate.
        /// </summary>
        public void OnPeriferalTestTreeKeyDown(KeyEventArgs e)
        {
            // PrintScreen has no case in the switch below, so after the capture it reaches the
            // final EndUpdate.
            if (e.KeyCode == Keys.PrintScreen)
            {
                BitmapSave(true);
            }
            PeriferalTestTree.BeginUpdate();
            switch (e.KeyCode)
            {
                // Escape or F8 closes the tree, stops its timer and hands keys back to the main
                // menu.
                case Keys.Escape:
                case Keys.F8:
                    PeriferalTestTree.Visible = false;
                    ModeNameLbl.Text = "Главное меню";
                    OnValmetraMenuKeyPressed = null;
                    // EndUpdate runs before the early return to match the BeginUpdate above.
                    PeriferalTestTree.EndUpdate();
                    PeriferalTestTimer.Enabled = false;
                    Application.DoEvents();
                    NewMenu.menu.ReDraw();
                    return;
                case Keys.Up:
                    // The selected node always carries the five-character marker, so Substring(5)
                    // restores its plain text before the marker moves.
                    if (PeriferalTestTree.Nodes.Count > 0 && PeriferalTestTree.SelectedNode.Index > 0)
                    {
                        PeriferalTestTree.SelectedNode.Text = PeriferalTestTree.SelectedNode.Text.Substring(5);
                        PeriferalTestTree.SelectedNode = PeriferalTestTree.Nodes[PeriferalTestTree.SelectedNode.Index - 1];
                        PeriferalTestTree.SelectedNode.Text = "-->> " + PeriferalTestTree.SelectedNode.Text;
                    }
                    break;
                case Keys.Down:
                    if (PeriferalTestTree.Nodes.Count > 0 && PeriferalTestTree.SelectedNode.Index < PeriferalTestTree.Nodes.Count - 1)
                    {
                        PeriferalTestTree.SelectedNode.Text = PeriferalTestTree.SelectedNode.Text.Substring(5);
                        PeriferalTestTree.SelectedNode = PeriferalTestTree.Nodes[PeriferalTestTree.SelectedNode.Index + 1];
                        PeriferalTestTree.SelectedNode.Text = "-->> " + PeriferalTestTree.SelectedNode.Text;
                    }
                    break;
                case Keys.Right:
                case Keys.Enter:
                    if (PeriferalTestTree.Nodes.Count > 0)
                    {
                        // A peripheral without channels has nothing to expand. The method returns
                        // after EndUpdate.
                        if (PeriferalTestTree.SelectedNode.Nodes.Count == 0)
                        {
                            PeriferalTestTree.EndUpdate();
                            return;
                        }
                        // Right on an already expanded node does nothing. Only Enter collapses it.
                        if ((PeriferalTestTree.SelectedNode.IsExpanded) && (e.KeyCode == Keys.Enter))
                        {
                            PeriferalTestTree.SelectedNode.Collapse();
                        }
                        else if (!(PeriferalTestTree.SelectedNode.IsExpanded))
                        {
                            PeriferalTestTree.SelectedNode.Expand();
                        }
                    }
                    break;
            }
            PeriferalTestTree.EndUpdate();
        }
        /// <summary>
        /// Whenever the label becomes "Главное меню" with nobody logged in, user 0 is logged in
        /// automatically if its password is "0". Setting Text again re-enters this handler, but the
        /// new text no longer equals "Главное меню", so it stops there.
        /// </summary>
        private void ModeNameLbl_TextChanged(object sender, System.EventArgs e)
        {
            if (ModeNameLbl.Text.Trim() == "Главное меню")
            {
                // Only the first user in the list is tried, and only when nobody is logged in.
                if (AccessC.CurrentUser == null && AccessC.User.Count > 0)
                {
                    if (((Identify_User_class.UserClass)AccessC.User[0]).IsCorrectPassword("0"))
                    {
                        // After CurrentUserID is set, CurrentUser is read again below to put the
                        // name in the label.
                        AccessC.CurrentUserID = 0;
                    }
                }
                if (AccessC.CurrentUser != null)
                {
                    // The label becomes "Главное меню ( name )" with the user's name. This new
                    // text no longer equals the menu title, so the re-entered handler does
                    // nothing.
                    ModeNameLbl.Text = "Главное меню ( " + AccessC.CurrentUser.Name + " )";
                }
            }
        }

        /// <summary>
        /// Touch input goes straight to the menu.
        /// </summary>
        private void MainForm_MouseDown(object sender, MouseEventArgs e)
        {
            // Only presses on the form's own surface raise this event. Presses on child controls
            // and child forms go to those controls instead.
            NewMenu.menu.OnMouseDown(sender, e);
        }
    }
}
