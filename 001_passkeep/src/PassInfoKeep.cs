/*
 * Keeps a table of named services, each with an encrypted user name and password, in an encrypted
 * file called data beside the executable, and shows it in a tray-resident, top-most dialog. On
 * load, a CheckPass dialog supplies the keys. The whole file is decrypted with Rijndael into XML,
 * and its Entry elements fill id2pass. Each user and password value stays TripleDES-encrypted and
 * Base64-encoded until it is used. The user picks a service and then drags a button onto another
 * window (drag and drop), or drags a send button over a field, which is framed while hovering and
 * gets the text through WM_SETTEXT on release. Every add, delete or import rewrites the whole file
 * from id2pass through XmlWriteSettings and then EncryptSaveStream, and a one-minute timer closes
 * the program once PreFilterMessage has seen no counted input for that long.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Xml;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;

namespace passkeep
{
	/// <summary>
	/// Serves as both the main window and an application-wide message filter, registered in
	/// PassInfoKeep_Load, so input anywhere in the application refreshes _lastUsed for the idle
	/// timer.
	/// </summary>
	internal sealed class PassInfoKeep : System.Windows.Forms.Form, System.Windows.Forms.IMessageFilter
	{		
		private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.ComboBox cmbKeys;
		private System.Windows.Forms.MenuItem fileMenuItem;
		private System.Windows.Forms.MenuItem menuFileAdd;
		private System.Windows.Forms.MenuItem menuFileExit;
		private System.Windows.Forms.MainMenu menuFile;
		private System.Windows.Forms.Button btnDND;
		private System.Windows.Forms.Button btnSend;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.MenuItem menuDelete;
		private System.Windows.Forms.MenuItem menuImport;
		private System.Windows.Forms.OpenFileDialog openFileImport;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.ToolTip tipSend;
      private System.Windows.Forms.Label lblService;
      private System.Windows.Forms.Label lblPass;
      private System.Windows.Forms.Label lblUser;
      private System.Windows.Forms.Button btnSendUser;
      private System.Windows.Forms.Button btnDNDUser;
      /// <summary>
      /// Starts enabled and ticks every 60000 ms (one minute), as set in InitializeComponent;
      /// timer1_Tick compares this interval with the time since _lastUsed.
      /// </summary>
      private System.Windows.Forms.Timer timer1;
      
		/// <summary>
		/// Background colour used for the dashed frame now on screen. The Prev copy is what erases
		/// that frame, because DrawReversibleFrame undoes a frame only when it is drawn again with
		/// the same rectangle and colour.
		/// </summary>
		private Color drawFrameBkColor, drawFrameBkColorPrev;
      /// <summary>
      /// True only when started with /autostart; the first Activated event hides the form and
      /// resets this, so later activations show it normally.
      /// </summary>
      private bool startupMode;
		/// <summary>
		/// Directory of the executable including its trailing separator, filled in during Load;
		/// datafile is appended to it for every read, write and backup of the store.
		/// </summary>
		private string assemblyPath;
		private string datafile;
		
		/// <summary>
		/// Maps each service id string to a UserData whose user and pass hold Base64 TripleDES
		/// ciphertext; the dictionary reaches the disk only through XmlWriteSettings.
		/// </summary>
		private HybridDictionary id2pass;
		
		/// <summary>
		/// Rijndael encryptor for the whole file, created once in Load, reused by every
		/// EncryptSaveStream call, and disposed in Clear when closing.
		/// </summary>
		private ICryptoTransform encRij;
		// Mono's TripleDES transforms keep the chaining state of the last value (CanReuseTransform
		// is false), so each value gets a new transform from the keyed algorithm
		private SymmetricAlgorithm alg3des;
		/// <summary>
		/// Each access builds a new transform, so every EncryptAndBase64 or DecryptFromBase64 call
		/// here receives its own.
		/// </summary>
		private ICryptoTransform enc3des { get { return alg3des.CreateEncryptor (); } }
		
		/// <summary>
		/// Rijndael decryptor for the whole file, used in Load to read the store and disposed in
		/// Clear.
		/// </summary>
		private ICryptoTransform decRij;
		private ICryptoTransform dec3des { get { return alg3des.CreateDecryptor (); } }
		
		/// <summary>
		/// Outer and inner rectangles of the frame drawn last; a zero size in previousRect means no
		/// frame is on screen, which MouseUp and FrameTargetWnd test before erasing.
		/// </summary>
		private Rectangle previousRect, previousRect2;
      /// <summary>
      /// Cursor saved when a send button is pressed and restored when it is released.
      /// </summary>
      private Cursor cursorCurrent;
      
      /// <summary>
      /// Static because Main creates it before the form exists and disposes it after
      /// Application.Run returns.
      /// </summary>
      private static NotifyIcon notifyIcon;

      /// <summary>
      /// UTC time of the last input counted by PreFilterMessage; it starts at construction, so the
      /// first idle minute is measured from then.
      /// </summary>
      private DateTime _lastUsed = DateTime.UtcNow;

		/// <summary>
		/// Its int result is handed to Color.FromArgb in FrameTargetWnd to pick the frame colour.
		/// </summary>
		[DllImport("gdi32.dll", SetLastError=false)]
		private static extern int GetBkColor (IntPtr hdc);  

		[DllImport("user32.dll", SetLastError=false)]
		private static extern bool GetWindowRect (IntPtr hWnd, out RECT rect);

		[DllImport("user32.dll", SetLastError=false)]
		private static extern bool ScreenToClient (IntPtr hWnd, ref POINT pt);

		[DllImport("user32.dll", SetLastError=false)]
		private static extern IntPtr GetParent (IntPtr hWnd);

		[DllImport("user32.dll", SetLastError=false)]
		private static extern IntPtr WindowFromPoint (POINT pt);

		/// <summary>
		/// Expects the point in the parent's client coordinates, which is why FindTargetWindow
		/// calls ScreenToClient first.
		/// </summary>
		[DllImport("user32.dll", SetLastError=false)]
		private static extern IntPtr RealChildWindowFromPoint (IntPtr hWndParent, POINT Point);

		/// <summary>
		/// Used only with WM_SETTEXT and a pointer to an unmanaged copy of the text, in
		/// SendUserPassToWnd.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=false, ThrowOnUnmappableChar=true)] 
		private static extern bool SendMessage (IntPtr hWnd, int msg, int wParam, IntPtr lParam);

		/// <summary>
		/// Registered in Load and released in PassInfoKeep_Closing with the same id 0x988b; WndProc
		/// reacts to the resulting messages.
		/// </summary>
		[DllImport("user32.dll", SetLastError=false)]
      private static extern bool RegisterHotKey (IntPtr hWnd, int id, uint fsModifiers, uint vk);

		[DllImport("user32.dll", SetLastError=false)]
      private static extern bool UnregisterHotKey (IntPtr hWnd, int id);
            
		/// <summary>
		/// datafile is a bare name; the directory that locates it is only worked out in Load.
		/// </summary>
		internal PassInfoKeep(bool startup)
		{
         //
         // Required for Windows Form Designer support
         //			
         InitializeComponent();
         id2pass = new HybridDictionary ();
		   datafile = "data";
		   startupMode = startup;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container ();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PassInfoKeep));
         this.btnExit = new System.Windows.Forms.Button();
			this.cmbKeys = new System.Windows.Forms.ComboBox();
			this.menuFile = new System.Windows.Forms.MainMenu (this.components);
			this.fileMenuItem = new System.Windows.Forms.MenuItem();
			this.menuFileAdd = new System.Windows.Forms.MenuItem();
			this.menuDelete = new System.Windows.Forms.MenuItem();
			this.menuImport = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuFileExit = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.lblService = new System.Windows.Forms.Label();
			this.btnDND = new System.Windows.Forms.Button();
			this.btnSend = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tipSend = new System.Windows.Forms.ToolTip (this.components);
			this.lblPass = new System.Windows.Forms.Label();
			this.lblUser = new System.Windows.Forms.Label();
			this.btnSendUser = new System.Windows.Forms.Button();
			this.btnDNDUser = new System.Windows.Forms.Button();
			this.openFileImport = new System.Windows.Forms.OpenFileDialog();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// btnExit
			// 
			this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnExit.Location = new System.Drawing.Point(97, 130);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(61, 20);
			this.btnExit.TabIndex = 12;
			this.btnExit.Text = "&Изход";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// cmbKeys
			// 
			this.cmbKeys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbKeys.Location = new System.Drawing.Point(99, 21);
			this.cmbKeys.Name = "cmbKeys";
			this.cmbKeys.Size = new System.Drawing.Size(126, 21);
			this.cmbKeys.Sorted = true;
			this.cmbKeys.TabIndex = 3;
			// 
			// menuFile
			// 
			this.menuFile.MenuItems.AddRange (new System.Windows.Forms.MenuItem[] {
                                                                               this.fileMenuItem,
                                                                               this.menuAbout});
			// 
			// fileMenuItem
			// 
			this.fileMenuItem.Index = 0;
			this.fileMenuItem.MenuItems.AddRange (new System.Windows.Forms.MenuItem[] {
                                                                                  this.menuFileAdd,
                                                                                  this.menuDelete,
                                                                                  this.menuImport,
                                                                                  this.menuItem1,
                                                                                  this.menuFileExit});
			this.fileMenuItem.Text = "Файл";
			// 
			// menuFileAdd
			// 
			this.menuFileAdd.Index = 0;
			this.menuFileAdd.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.menuFileAdd.Text = "&Добави/Замени...";
			this.menuFileAdd.Click += new System.EventHandler(this.menuFileAdd_Click);
			// 
			// menuDelete
			// 
			this.menuDelete.Index = 1;
			this.menuDelete.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.menuDelete.Text = "&Изтриване";
			this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
			// 
			// menuImport
			// 
			this.menuImport.Index = 2;
			this.menuImport.Shortcut = System.Windows.Forms.Shortcut.CtrlI;
			this.menuImport.Text = "&Вмъкване...";
			this.menuImport.Click += new System.EventHandler(this.menuImport_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 3;
			this.menuItem1.Text = "-";
			// 
			// menuFileExit
			// 
			this.menuFileExit.Index = 4;
			this.menuFileExit.Shortcut = System.Windows.Forms.Shortcut.AltF4;
			this.menuFileExit.Text = "&Изход";
			this.menuFileExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 1;
			this.menuAbout.Text = "&Относно";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			// 
			// lblService
			// 
			this.lblService.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblService.Location = new System.Drawing.Point(44, 21);
			this.lblService.Name = "lblService";
			this.lblService.Size = new System.Drawing.Size(49, 20);
			this.lblService.TabIndex = 2;
			this.lblService.Text = "&Услуга:";
			// 
			// btnDND
			// 
			this.btnDND.BackColor = System.Drawing.Color.Transparent;
			this.btnDND.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnDND.Image = ((System.Drawing.Image)(resources.GetObject("btnDND.Image")));
			this.btnDND.Location = new System.Drawing.Point(99, 94);
			this.btnDND.Name = "btnDND";
			this.btnDND.Size = new System.Drawing.Size(21, 20);
			this.btnDND.TabIndex = 10;
			this.btnDND.UseVisualStyleBackColor = false;
			this.btnDND.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnDND_MouseDown);
			// 
			// btnSend
			// 
			this.btnSend.BackColor = System.Drawing.Color.Transparent;
			this.btnSend.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSend.Image = ((System.Drawing.Image)(resources.GetObject("btnSend.Image")));
			this.btnSend.Location = new System.Drawing.Point(137, 94);
			this.btnSend.Name = "btnSend";
			this.btnSend.Size = new System.Drawing.Size(22, 20);
			this.btnSend.TabIndex = 11;
			this.btnSend.UseVisualStyleBackColor = false;
			this.btnSend.MouseMove += new System.Windows.Forms.MouseEventHandler(this.btnSend_MouseMove);
			this.btnSend.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnSend_MouseDown);
			this.btnSend.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnSend_MouseUp);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(0, -13);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(0, 13);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.TabStop = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblPass
			// 
			this.lblPass.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblPass.Location = new System.Drawing.Point(29, 94);
			this.lblPass.Name = "lblPass";
			this.lblPass.Size = new System.Drawing.Size(47, 20);
			this.lblPass.TabIndex = 9;
			this.lblPass.Text = "&Парола:";
			// 
			// lblUser
			// 
			this.lblUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblUser.Location = new System.Drawing.Point(27, 56);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(66, 20);
			this.lblUser.TabIndex = 5;
			this.lblUser.Text = "&Потребител:";
			// 
			// btnSendUser
			// 
			this.btnSendUser.BackColor = System.Drawing.Color.Transparent;
			this.btnSendUser.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSendUser.Image = ((System.Drawing.Image)(resources.GetObject("btnSendUser.Image")));
			this.btnSendUser.Location = new System.Drawing.Point(138, 56);
			this.btnSendUser.Name = "btnSendUser";
			this.btnSendUser.Size = new System.Drawing.Size(22, 20);
			this.btnSendUser.TabIndex = 7;
			this.btnSendUser.UseVisualStyleBackColor = false;
			this.btnSendUser.MouseMove += new System.Windows.Forms.MouseEventHandler(this.btnSendUser_MouseMove);
			this.btnSendUser.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnSendUser_MouseDown);
			this.btnSendUser.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnSendUser_MouseUp);
			// 
			// btnDNDUser
			// 
			this.btnDNDUser.BackColor = System.Drawing.Color.Transparent;
			this.btnDNDUser.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnDNDUser.Image = ((System.Drawing.Image)(resources.GetObject("btnDNDUser.Image")));
			this.btnDNDUser.Location = new System.Drawing.Point(100, 56);
			this.btnDNDUser.Name = "btnDNDUser";
			this.btnDNDUser.Size = new System.Drawing.Size(21, 20);
			this.btnDNDUser.TabIndex = 6;
			this.btnDNDUser.UseVisualStyleBackColor = false;
			this.btnDNDUser.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnDNDUser_MouseDown);
			// 
			// openFileImport
			// 
			this.openFileImport.Filter = "All Files|*.*";
			this.openFileImport.RestoreDirectory = true;
			this.openFileImport.Title = "File Import";
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 60000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// PassInfoKeep
			// 
			this.AcceptButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(260, 172);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                    this.lblUser,
                                                                    this.btnSendUser,
                                                                    this.btnDNDUser,
                                                                    this.lblPass,
                                                                    this.btnCancel,
                                                                    this.btnSend,
                                                                    this.btnDND,
                                                                    this.lblService,
                                                                    this.cmbKeys,
                                                                    this.btnExit});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Menu = this.menuFile;
			this.Name = "PassInfoKeep";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Пазач на паролите Ви";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.PassInfoKeep_Load);
			this.Activated += new System.EventHandler(this.PassInfoKeep_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PassInfoKeep_Closing);
			this.Resize += new System.EventHandler(this.PassInfoKeep_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{
         Application.EnableVisualStyles();

         // The tray icon outlives the form's window because it is disposed only in the finally
         // after Application.Run; the form subscribes to its Click in Load.
         notifyIcon = new NotifyIcon();

         // The Icon property sets the icon that will appear
         // in the systray for this application.
         notifyIcon.Icon = new Icon(Assembly.GetExecutingAssembly ().GetManifestResourceStream("passkeep.trayicon.ico"), 16, 16);

         // The Text property sets the text that will be displayed,
         // in a tooltip, when the mouse hovers over the systray icon.
         notifyIcon.Text = "PassInfoKeep";
         notifyIcon.Visible = true;

         bool startup = false;
         // Only an exact first argument of /autostart starts the form hidden; any other argument
         // is ignored.
         if (args.Length > 0 && args[0] == "/autostart")
            startup = true;

         PassInfoKeep pf = new PassInfoKeep (startup);
         pf.Icon = new Icon(Assembly.GetExecutingAssembly ().GetManifestResourceStream("passkeep.trayicon.ico"), 16, 16);
			try 
			{
				Application.Run (pf);
			}
			finally 
			{
				// Clean up any components being used.
            notifyIcon.Dispose ();
			}
		}

      /// <summary>
      /// Undoes the hiding done by btnCancel_Click and PassInfoKeep_Resize: visible first, then
      /// restored, then brought to the front.
      /// </summary>
      private void TrayClick(object sender, System.EventArgs e)
      {
         this.Visible = true;
         this.WindowState = FormWindowState.Normal;
         this.Activate ();
      }

		/// <summary>
		/// The keys have to come from CheckPass before the file is read, because the whole file is
		/// Rijndael-encrypted. Cancelling that dialog queues Close through BeginInvoke so the form
		/// closes after Load returns.
		/// </summary>
		private void PassInfoKeep_Load(object sender, System.EventArgs e)
		{
         Application.AddMessageFilter (this);
			assemblyPath = Assembly.GetExecutingAssembly ().Location;
			// Trims the path to its directory, e.g. C:\apps\pk.exe has its last separator at index
			// 7, and Remove(8, 14-7-1) leaves C:\apps\. Without any separator, Load returns here
			// before tooltips, keys or data are set up.
			int index = assemblyPath.LastIndexOf(Path.DirectorySeparatorChar);
			if (index == -1)
				return;
			//
			int count = assemblyPath.Length;
			//
			assemblyPath = assemblyPath.Remove(index+1, count-index-1);
         //
         tipSend.SetToolTip( this.btnSendUser, "Drag over the target password field.\nThis will use SendMessage(WM_SETTEXT,...)" );
         tipSend.SetToolTip( this.btnDNDUser, "Drag over the target password field.\nThis will use Drag and Drop operation" );
         tipSend.SetToolTip( this.btnSend, "Drag over the target password field.\nThis will use SendMessage(WM_SETTEXT,...)" );
         tipSend.SetToolTip( this.btnDND, "Drag over the target password field.\nThis will use Drag and Drop operation" );
         notifyIcon.Click += new EventHandler (this.TrayClick);

		   // CheckPass supplies the Rijndael key and IV for the file and the TripleDES key and IV
		   // for individual values.
		   CheckPass cp = new CheckPass();
         //
			if (cp.ShowDialog () == DialogResult.OK)
			{
            // Register hotkey CTRL + F12
            RegisterHotKey (this.Handle, 0x988b, 0x2u /*MOD_CONTROL*/, (uint)Keys.F12);

				// Both Rijndael transforms are created before rij.Clear and cp.Clear run. The
				// TripleDES algorithm itself is kept in alg3des so that enc3des and dec3des can
				// make transforms later.
				RijndaelManaged rij = new RijndaelManaged ();
				TripleDESCryptoServiceProvider des3 = new TripleDESCryptoServiceProvider ();
				//
				encRij = rij.CreateEncryptor (cp.KeyRij, cp.IVRij);
				des3.Key = cp.Key3des;
				des3.IV = cp.IV3des;
				alg3des = des3;
               //
				decRij = rij.CreateDecryptor (cp.KeyRij, cp.IVRij);
				//
				rij.Clear ();
				cp.Clear ();
         
				// Read access to the data file is demanded before it is opened.
				FileIOPermission filePerm = new FileIOPermission (FileIOPermissionAccess.Read, assemblyPath+datafile);
				filePerm.Demand ();
				//
				if (File.Exists (assemblyPath+datafile))
				{
					// FileShare.None keeps other processes out of the file while it is being
					// decrypted.
					Stream stream = new FileStream (assemblyPath+datafile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.None);
					try
					{
						MemoryStream memStream = new MemoryStream();
					   try
					   {
						   Byte [] buffer = new Byte [4096];
						   try
						   {
                        // Copies the decrypted content into memory 4096 bytes at a time until Read
                        // returns 0.
                        CryptoStream cs = new CryptoStream (stream, decRij, CryptoStreamMode.Read);
                        try
                        {
                           count = 0;
                           while (true)
						      {
							      count = cs.Read (buffer, 0, buffer.Length);
							      if (count == 0)
								      break;
							      memStream.Write (buffer, 0, count);
						      }
                           cs.Clear ();
                        }
                        finally
                        {
                           if (cs != null)
                              cs.Dispose ();
                        }
						      //
						      memStream.Position = 0;
						      // Only Entry elements count: id becomes the key, and user and data
						      // become UserData.user and UserData.pass, still in TripleDES/Base64
						      // form. A repeated id keeps the values of its last Entry.
						      XmlTextReader tr = new XmlTextReader (memStream);
						      try
						      {
						         while (tr.Read ())
						         {
							         if (tr.NodeType == XmlNodeType.Element && tr.LocalName == "Entry")
							         {
                              UserData ud;
                              ud.user = tr.GetAttribute ("user");
                              ud.pass = tr.GetAttribute ("data");
								      id2pass[tr.GetAttribute ("id")] = ud;
							         }
						         }
						         // GetBuffer returns the stream's own array, so clearing it up to
						         // Length wipes the plain XML that was held in memory.
						         Byte [] tmpBuf = memStream.GetBuffer ();
						         Array.Clear (tmpBuf, 0, (int)memStream.Length);
						      }
						      finally
						      {
						         if (tr != null)
                              tr.Dispose ();
						      }
						      memStream.Close();
						   }
						   catch (System.Exception)
						   {
							   // A decryption or XML failure shows this message and queues Close;
							   // the combo box below is still filled from whatever was read, but
							   // the form then closes.
							   MessageBox.Show ("Unable to decrypt","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							   BeginInvoke (new MethodInvoker (Close));
						   }
					   }
					   finally
					   {
						   stream.Close ();
					   }
					}
					finally
					{
						if (stream != null)
							stream.Dispose ();
					}
				}
				// cmbKeys is sorted, so index 0 is the alphabetically first id, not the first one
				// in the file.
				foreach (DictionaryEntry de in id2pass)
					cmbKeys.Items.Add (de.Key);
				if (cmbKeys.Items.Count > 0)
					cmbKeys.SelectedIndex = 0;
			}
			else
				BeginInvoke (new MethodInvoker (Close));
		}

      // Intercepts the WndProc of the hotkey, brings the form to the top and
      // activates it so the hotkey can be accessed quickly
      protected override void WndProc(ref Message m)
      {
         if (m.Msg == 0x0312) // WM_HOTKEY
         {
            // Any WM_HOTKEY message restores and activates the form; the message still goes on to
            // base.WndProc.
            this.Visible = true;
            this.WindowState = FormWindowState.Normal;
            this.Activate();
         }
         
         base.WndProc (ref m);
      }

      private void btnExit_Click(object sender, System.EventArgs e)
		{
         Close ();
		}

		/// <summary>
		/// btnCancel is a zero-width button set as both AcceptButton and CancelButton, so Enter or
		/// Escape hides the window to the tray instead of closing it.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
         this.WindowState = FormWindowState.Minimized;
         this.Visible = false;
		}

		/// <summary>
		/// An existing id is overwritten with the new values. The id is added to the combo box only
		/// when it is new, and it is selected only if nothing was selected before.
		/// </summary>
		private void menuFileAdd_Click(object sender, System.EventArgs e)
		{
			AddNew addNew = new AddNew ();
			if (addNew.ShowDialog () == DialogResult.OK)
			{
            UserData ud;
            // Each value gets its own new TripleDES encryptor from enc3des.
            ud.user = EncryptAndBase64 (addNew.User, enc3des);
            ud.pass = EncryptAndBase64 (addNew.Password, enc3des);
				id2pass[addNew.TxtID] = ud;
				if (!cmbKeys.Items.Contains (addNew.TxtID))
				{
					int ret = cmbKeys.Items.Add (addNew.TxtID);
					if (cmbKeys.SelectedIndex == -1)
						cmbKeys.SelectedIndex = ret;
				}
				//
				MemoryStream memStream = new MemoryStream ();
				try
				{
               // XmlWriteSettings serialises id2pass into memStream and rewinds it, and
               // EncryptSaveStream reads that same stream. The writer is disposed only after the
               // save, because disposing it closes memStream.
               XmlTextWriter tw = XmlWriteSettings (memStream);
					try
					{
						int dataSize = EncryptSaveStream (memStream);

						//
						byte [] tmpBuf = memStream.GetBuffer ();
						// dataSize is the plaintext XML length returned by EncryptSaveStream, so
						// exactly those bytes of the buffer are wiped.
						Array.Clear (tmpBuf, 0, dataSize);
						//
						addNew.Clear ();
					}
					finally
					{
						if (tw != null)
							tw.Dispose ();
					}
				}
				finally
				{
					if (memStream != null)
						memStream.Dispose ();
				}
			}
		}

		/// <summary>
		/// After confirmation, the selected id is removed from both id2pass and the combo box. The
		/// file is rewritten even when nothing was selected.
		/// </summary>
		private void menuDelete_Click(object sender, System.EventArgs e)
		{
         if (MessageBox.Show ("Continue?","Question",MessageBoxButtons.YesNo,MessageBoxIcon.Question) != DialogResult.Yes)
            return;
			int index = cmbKeys.SelectedIndex;
			if (index >= 0)
			{
				id2pass.Remove (cmbKeys.Items[index]);
				cmbKeys.Items.RemoveAt (index);
			}
			if (cmbKeys.Items.Count > 0)
				cmbKeys.SelectedIndex = 0;
			//
			MemoryStream memStream = new MemoryStream ();
			try
			{
            XmlTextWriter tw = XmlWriteSettings (memStream);
				try
				{
					int dataSize = EncryptSaveStream (memStream);

					//
					byte [] tmpBuf = memStream.GetBuffer ();
					Array.Clear (tmpBuf, 0, dataSize);
				}
				finally
				{
					if (tw != null)
						tw.Dispose ();
				}
			}
			finally
			{
				if (memStream != null)
					memStream.Dispose ();
			}
		}

		/// <summary>
		/// DoDragDrop blocks until the drop ends, so the decrypted text is handed to
		/// CheckPass.ClearString only after the target has taken its copy.
		/// </summary>
		private void btnDND_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int index = cmbKeys.SelectedIndex;
			if (index >= 0)
			{
				Object ohashtable = id2pass[cmbKeys.Items[index]];
				Debug.Assert (ohashtable != null && ohashtable is UserData);

				string passString = DecryptFromBase64 (((UserData)ohashtable).pass, dec3des);
				this.DoDragDrop (passString, DragDropEffects.Copy);
				CheckPass.ClearString (passString);
			}
		}

		private void btnDNDUser_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int index = cmbKeys.SelectedIndex;
			if (index >= 0)
			{
				Object ohashtable = id2pass[cmbKeys.Items[index]];
				Debug.Assert (ohashtable != null && ohashtable is UserData);

				string userString = DecryptFromBase64 (((UserData)ohashtable).user, dec3des);
				this.DoDragDrop (userString, DragDropEffects.Copy);
				CheckPass.ClearString (userString);
			}
		}

		/// <summary>
		/// Capturing the mouse keeps MouseMove and MouseUp arriving at this button while the
		/// pointer is over other windows. With no service selected nothing is captured, so
		/// MouseMove draws no frames.
		/// </summary>
		private void btnSend_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (cmbKeys.SelectedIndex < 0)
				return;
         this.cursorCurrent = this.Cursor;
			this.Cursor = Cursors.Hand;
			btnSend.Capture = true;
		}

		private void btnSendUser_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (cmbKeys.SelectedIndex < 0)
				return;
         this.cursorCurrent = this.Cursor;
			this.Cursor = Cursors.Hand;
			btnSendUser.Capture = true;
		}

		private void btnSendUser_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (btnSendUser.Capture == false)
				return;
			this.FrameTargetWnd ();
		}

		private void btnSend_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (btnSend.Capture == false)
				return;
			this.FrameTargetWnd ();
		}

		/// <summary>
		/// Erases the last frame by drawing both rectangles again in their saved colour, marks no
		/// frame as drawn, and then sends the password to whatever window is under the cursor now.
		/// </summary>
		private void btnSend_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			btnSend.Capture = false;
         this.Cursor = this.cursorCurrent;
			if (previousRect.Height > 0 || previousRect.Width > 0 )
			{
				ControlPaint.DrawReversibleFrame (previousRect, drawFrameBkColorPrev, FrameStyle.Dashed);
				ControlPaint.DrawReversibleFrame (previousRect2, drawFrameBkColorPrev, FrameStyle.Dashed);
				previousRect.Size = new Size (0,0);
			}
         this.SendUserPassToWnd (true);
		}

		/// <summary>
		/// Same as btnSend_MouseUp, except that false makes SendUserPassToWnd send the user name
		/// instead of the password.
		/// </summary>
		private void btnSendUser_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			btnSendUser.Capture = false;
         this.Cursor = this.cursorCurrent;
			if (previousRect.Height > 0 || previousRect.Width > 0 )
			{
				ControlPaint.DrawReversibleFrame (previousRect, drawFrameBkColorPrev, FrameStyle.Dashed);
				ControlPaint.DrawReversibleFrame (previousRect2, drawFrameBkColorPrev, FrameStyle.Dashed);
				previousRect.Size = new Size (0,0);
			}
         this.SendUserPassToWnd (false);
		}

		/// <summary>
		/// Releases the shared key transforms and the hotkey; nothing that runs after closing uses
		/// them.
		/// </summary>
		private void PassInfoKeep_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.Clear ();

         UnregisterHotKey (this.Handle, 0x988b);
		}

		/// <summary>
		/// A minimised form is hidden completely, which leaves only the tray icon to bring it back.
		/// </summary>
		private void PassInfoKeep_Resize(object sender, System.EventArgs e)
		{
			if (this.WindowState == FormWindowState.Minimized)
               this.Visible = false;
		}

		/// <summary>
		/// Writes an Entries root with one Entry per dictionary item, using the same attribute
		/// names that Load and import read, with the values exactly as stored (still encrypted). It
		/// returns the writer unclosed, with the stream rewound to 0, for the caller to read and
		/// then dispose.
		/// </summary>
		private XmlTextWriter XmlWriteSettings (MemoryStream memStream)
		{
			XmlTextWriter w = new XmlTextWriter (memStream, null);
			w.WriteStartElement("Entries");
			foreach (DictionaryEntry de in id2pass)
			{
				UserData ud = (UserData)de.Value;
				w.WriteStartElement("Entry");
				w.WriteAttributeString("id", (string)de.Key);
				w.WriteAttributeString("user", ud.user);
				w.WriteAttributeString("data", ud.pass);
				w.WriteEndElement();
			}
			w.WriteEndElement();
			w.Flush ();
			memStream.Position = 0;
         return w;
		}

      /// <summary>
      /// Keeps the previous file as data.bak before FileMode.Create truncates it, then pulls
      /// memStream through the Rijndael encryptor from its current position and writes the
      /// ciphertext. It returns memStream.Length, the plaintext size, so the caller can wipe that
      /// many bytes.
      /// </summary>
      private int EncryptSaveStream (MemoryStream memStream)
		{
			int dataSize = 0;
			if (File.Exists (assemblyPath+datafile))
				File.Copy (assemblyPath+datafile, assemblyPath+datafile+".bak", true);

			FileIOPermission filePerm = new FileIOPermission (FileIOPermissionAccess.Write, assemblyPath+datafile);
			filePerm.Demand ();
			Stream stream = new FileStream (assemblyPath+datafile, FileMode.Create, FileAccess.Write, FileShare.None);
         try
         {
            CryptoStream cs = new CryptoStream (memStream, encRij, CryptoStreamMode.Read);
            try
            {
               int count = 0;
               Byte [] buffer = new Byte [4096];
               while (true)
               {
	               count = cs.Read (buffer, 0, buffer.Length);
	               if (count == 0)
		               break;
	               stream.Write (buffer, 0, count);
               }
					
               //
               dataSize = (int)memStream.Length;
               cs.Clear ();
            }
            finally
            {
               if (cs != null)
                  cs.Dispose ();
            }
         }
         finally
         {
            if (stream != null)
               stream.Dispose ();
         }
			//
			return dataSize;
		}

      /// <summary>
      /// The target is looked up at release time; this form's own handle and a null handle are both
      /// skipped, so nothing is sent.
      /// </summary>
      private void SendUserPassToWnd (bool ispass)
		{
			Point cursorPt = Cursor.Position;
			IntPtr hwnd = this.FindTargetWindow (cursorPt);
			if (hwnd != this.Handle && hwnd.ToInt64() != 0)
			{
				int index = cmbKeys.SelectedIndex;
				if (index >= 0)
				{
					Object ohashtable = id2pass[cmbKeys.Items[index]];
					Debug.Assert (ohashtable != null && ohashtable is UserData);

					string passString = "";
					if (ispass)
						passString = DecryptFromBase64 (((UserData)ohashtable).pass, dec3des);
					else
						passString = DecryptFromBase64 (((UserData)ohashtable).user, dec3des);
					// lParam needs an unmanaged copy of the text. The length is read before the
					// managed string is cleared, and the byte count to wipe is that length times
					// the system character size, e.g. 8 characters at 2 bytes each wipes 16 bytes.
					IntPtr memIntPtr = Marshal.StringToCoTaskMemAuto (passString);
					int len = passString.Length;
					CheckPass.ClearString (passString);
					// SendMessage returns only after the target has handled the text, so the
					// unmanaged copy can be wiped and freed straight afterwards.
					SendMessage (hwnd, 0xC/*WM_SETTEXT*/, 0, memIntPtr);
					CheckPass.ClearString (memIntPtr, len*Marshal.SystemDefaultCharSize);
					Marshal.FreeCoTaskMem (memIntPtr);
				}
			}
		}

		/// <summary>
		/// Any point inside this form's bounds yields this form's handle. Otherwise the window
		/// under the point is refined by asking its parent for its real child at the same point in
		/// the parent's client coordinates; if that lookup fails, the WindowFromPoint result is
		/// returned.
		/// </summary>
		private IntPtr FindTargetWindow (Point pt)
		{
			POINT pt_temp = new POINT();
			pt_temp.x = pt.X;
			pt_temp.y = pt.Y;

			IntPtr hWnd = WindowFromPoint (pt_temp);
			//
			Rectangle rec = this.Bounds;
			if (rec.Contains(pt))
				return this.Handle;
			//
			if (hWnd.ToInt64() != 0)
			{
				IntPtr hWndParent = GetParent (hWnd);
				if (hWndParent.ToInt64() != 0 && ScreenToClient (hWndParent, ref pt_temp))
				{
					IntPtr hChildWndnew = RealChildWindowFromPoint (hWndParent, pt_temp);
					if (hChildWndnew.ToInt64() != 0)
						hWnd = hChildWndnew;
				}
			}
			return hWnd;
		}

		/// <summary>
		/// Encodes the text as UTF-16, encrypts it, and Base64-encodes exactly Length bytes,
		/// because GetBuffer may return a larger array. For example, abc gives 6 bytes, TripleDES
		/// padding makes one 8-byte block, and Base64 makes 12 characters. The plaintext bytes and
		/// the buffer are cleared before returning.
		/// </summary>
		private string EncryptAndBase64 (string val, ICryptoTransform trans)
		{
			byte [] byteVal = Encoding.Unicode.GetBytes (val);
			MemoryStream memStream = new MemoryStream ();
         try
         {
            CryptoStream cs = new CryptoStream (memStream, trans, CryptoStreamMode.Write);
            try
            {
               cs.Write (byteVal, 0, byteVal.Length);
               cs.FlushFinalBlock ();
               //
               Array.Clear (byteVal, 0, byteVal.Length);
               byteVal = memStream.GetBuffer ();
               val = Convert.ToBase64String (byteVal, 0, (int)memStream.Length);
               // Clear the memory stream
               Array.Clear (byteVal, 0, (int)memStream.Length);
               cs.Clear ();
               return val;
            }
            finally
            {
               if (cs != null)
                  cs.Dispose ();
            }
         }
         finally
         {
            if (memStream != null)
               memStream.Dispose ();
         }
		}

		/// <summary>
		/// Reverses EncryptAndBase64: Base64 to ciphertext, decrypt, then a UTF-16 string from
		/// exactly Length bytes. Invalid Base64 or padding throws, and the decrypted bytes are
		/// cleared after the string is built.
		/// </summary>
		private string DecryptFromBase64 (string base64str, ICryptoTransform trans)
		{
			byte [] byteVal = Convert.FromBase64String (base64str);
			MemoryStream memStream = new MemoryStream ();
         try
         {
            CryptoStream cs = new CryptoStream (memStream, trans, CryptoStreamMode.Write);
            try
            {
               cs.Write (byteVal, 0, byteVal.Length);
               cs.FlushFinalBlock ();
               //
               Array.Clear (byteVal, 0, byteVal.Length);
               byteVal = memStream.GetBuffer ();
               string str = Encoding.Unicode.GetString (byteVal, 0, (int)memStream.Length);
               // Clear the memory stream
               Array.Clear (byteVal, 0, (int)memStream.Length);
               //
               cs.Clear ();
               return str;
            }
            finally
            {
               if (cs != null)
                  cs.Dispose ();
            }
         }
         finally
         {
            if (memStream != null)
               memStream.Dispose ();
         }
		}

		/// <summary>
		/// Imports a store that may use other keys. It asks for those keys, decrypts the file with
		/// them, re-encrypts every value under this session's TripleDES key, merges the result into
		/// id2pass (imported ids overwrite existing ones), and saves.
		/// </summary>
		private void menuImport_Click(object sender, System.EventArgs e)
		{
			CheckPass cp = new CheckPass();
			if (cp.ShowDialog () != DialogResult.OK)
				return;

			//
         SymmetricAlgorithm rij = new RijndaelManaged ();
			ICryptoTransform decRij = rij.CreateDecryptor (cp.KeyRij, cp.IVRij);
			rij.Clear ();
         //
         SymmetricAlgorithm des3 = new TripleDESCryptoServiceProvider ();
			des3.Key = cp.Key3des;
			des3.IV = cp.IV3des;
			cp.Clear ();
			//
			if (openFileImport.ShowDialog () == DialogResult.OK)
			{
				Stream stream = openFileImport.OpenFile();
				try
				{
					Byte [] buffer = new Byte [4096];
					MemoryStream memStream = new MemoryStream ((int)stream.Length);

					CryptoStream cs = new CryptoStream (stream, decRij, CryptoStreamMode.Read);
					try
					{
					   int count = 0;
					   while (true)
						{
							count = cs.Read (buffer, 0, buffer.Length);
							if (count == 0)
								break;
							memStream.Write (buffer, 0, count);
						}
						cs.Clear ();
						stream.Close ();
						//
						memStream.Position = 0;
					}
					finally
					{
					   if (cs != null)
					      cs.Dispose ();
					}
					XmlTextReader tr = new XmlTextReader (memStream);
					// Entries are collected here first, so a failure part way through the file
					// leaves id2pass unchanged.
					HybridDictionary hd = new HybridDictionary ();
					while (tr.Read ())
					{
						if (tr.NodeType == XmlNodeType.Element && tr.LocalName == "Entry")
						{
                     UserData ud;
                     string s = tr.GetAttribute ("user");
							// Each value needs a new decryptor from the imported keys and a new
							// encryptor from enc3des.
							s = DecryptFromBase64 (s, des3.CreateDecryptor ());
							ud.user = EncryptAndBase64 (s, enc3des);
							CheckPass.ClearString (s);
                     //
							s = tr.GetAttribute ("data");
							s = DecryptFromBase64 (s, des3.CreateDecryptor ());
							ud.pass = EncryptAndBase64 (s, enc3des);
							CheckPass.ClearString (s);
							//
							hd[tr.GetAttribute ("id")] = ud;
						}
					}
					buffer = memStream.GetBuffer ();
					Array.Clear (buffer, 0, (int)memStream.Length);
					tr.Close ();
					memStream.Close ();
					//
					foreach (DictionaryEntry de in hd)
					{
						id2pass[de.Key] = de.Value;
						if (!cmbKeys.Items.Contains (de.Key))
							cmbKeys.Items.Add(de.Key);
					}
					if (cmbKeys.Items.Count > 0 && cmbKeys.SelectedIndex == -1)
						cmbKeys.SelectedIndex = 0;
					hd.Clear ();
					//
					memStream = new MemoryStream ();
					try
					{
                  XmlTextWriter tw = XmlWriteSettings (memStream);
						try
						{
							memStream.Position = 0;
							int dataSize = EncryptSaveStream (memStream);

							//
							buffer = memStream.GetBuffer ();
							Array.Clear (buffer, 0, dataSize);
						}
						finally
						{
							if (tw != null)
								tw.Dispose ();
						}
					}
					finally
					{
						if (memStream != null)
							memStream.Dispose ();
					}
				}
				catch (System.Exception)
				{
					// Wrong keys, malformed XML or Base64, and write errors all end up in this one
					// message.
					MessageBox.Show ("Unable to import","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
				finally
				{
               if (stream != null)
                  stream.Dispose ();
					// The imported key objects are released whether the import succeeded or not.
					decRij.Dispose ();
					des3.Clear ();
				}
			}
		}

		/// <summary>
		/// Called from Closing to release the session's key objects; the fields are set to null
		/// once they are released.
		/// </summary>
		private void Clear ()
		{
			if (encRij != null)	{ encRij.Dispose (); encRij = null; }
			if (alg3des != null){ alg3des.Clear (); alg3des = null; }
			if (decRij != null)	{ decRij.Dispose (); decRij = null; }
		}

		private void menuAbout_Click(object sender, System.EventArgs e)
		{
         About dlg = new About ();
         dlg.ShowDialog ();
		}

      /// <summary>
      /// Field order matches the Win32 RECT that GetWindowRect fills: left, top, right, bottom.
      /// </summary>
      private struct RECT
      {
         public int left; 
         public int top;
         public int right;
         public int bottom;
      }

      /// <summary>
      /// Passed by value to WindowFromPoint and RealChildWindowFromPoint, and by reference to
      /// ScreenToClient, which rewrites it into client coordinates.
      /// </summary>
      private struct POINT
      {
         public int x; 
         public int y;
      }

      /// <summary>
      /// For an /autostart launch, the first activation hides the form to the tray once and then
      /// clears the flag.
      /// </summary>
      private void PassInfoKeep_Activated(object sender, EventArgs e)
      {
         if (startupMode)
         {
            this.WindowState = FormWindowState.Minimized;
            this.Visible = false;
            startupMode = false;
         }
      }

      private void timer1_Tick(object sender, EventArgs e)
      {
         // e.g. last input 75 s ago gives 75000 >= 60000, so everything closes; 30 s ago gives
         // 30000, and nothing happens until a later tick.
         int elapsed_msecs = (int)(DateTime.UtcNow - _lastUsed).TotalMilliseconds;
         if (elapsed_msecs >= this.timer1.Interval)
         {
            if (!this.timer1.Enabled)
               return;

            // Disabling the timer before closing anything keeps this shutdown from being started a
            // second time.
            this.timer1.Enabled = false;

            // close any/all other forms
            System.Collections.Generic.List<Form> formList = new System.Collections.Generic.List<Form>();
            // The forms are copied into a list first, because closing them changes
            // Application.OpenForms while it would otherwise be enumerated.
            foreach (Form form in Application.OpenForms)
            {
               formList.Add(form);
            }
            bool dialogOpen = false;
            foreach (Form otherForm in formList)
            {
               if (otherForm == this)
                  continue;
               // a dialog's window goes once its modal loop has ended: this form closes after
               // that, in its own loop (Mono's Application.Run does not end if it closes in the dialog's)
               if (otherForm.Modal)
               {
                  otherForm.HandleDestroyed += delegate { BeginInvoke (new MethodInvoker (Close)); };
                  dialogOpen = true;
               }
               otherForm.Close();
            }

            // close this form
            if (!dialogOpen)
               this.Close();
         }
      }

      /// <summary>
      /// Draws a dashed reversible frame around the window under the cursor, made of an outer
      /// rectangle and one inset by a pixel. It redraws only when the target rectangle changes,
      /// erasing the old frame with its saved colour first. Over this form nothing is drawn and
      /// previousRect is zeroed.
      /// </summary>
      private void FrameTargetWnd ()
		{
			Point cursorPt = Cursor.Position;
			IntPtr hwnd = this.FindTargetWindow (cursorPt);
			if (hwnd.ToInt64() != 0 )
			{
            RECT rect;
            if (GetWindowRect (hwnd, out rect) == true)
				{
					Rectangle bounds = new Rectangle ();
					bounds.X = rect.left;
					bounds.Y = rect.top;
					bounds.Width = rect.right-rect.left;
					bounds.Height = rect.bottom-rect.top;
					if (bounds != previousRect)
					{
						// The target's device context is used only to read its background colour;
						// DrawReversibleFrame itself draws in screen coordinates.
						Graphics g = Graphics.FromHwnd (hwnd);
						IntPtr hDC = g.GetHdc ();
						if (hDC.ToInt64() != 0)
						{
							try
							{
							   if (previousRect.Height > 0 || previousRect.Width > 0 )
							   {
								   ControlPaint.DrawReversibleFrame (previousRect, drawFrameBkColorPrev, FrameStyle.Dashed);
								   ControlPaint.DrawReversibleFrame (previousRect2, drawFrameBkColorPrev, FrameStyle.Dashed);
							   }
							   if (hwnd != this.Handle)
							   {
								   drawFrameBkColor = Color.FromArgb (PassInfoKeep.GetBkColor (hDC));
								   ControlPaint.DrawReversibleFrame (bounds, drawFrameBkColor, FrameStyle.Dashed);
								   previousRect = bounds;
                           //
								   bounds.Offset (1, 1);
								   bounds.Height -= 2;
								   bounds.Width -= 2;

								   ControlPaint.DrawReversibleFrame (bounds, drawFrameBkColor, FrameStyle.Dashed);
								   previousRect2 = bounds;
								   drawFrameBkColorPrev = drawFrameBkColor;
							   }
							   else
								   previousRect.Size = new Size (0,0);
							}
							finally
							{
								g.ReleaseHdc (hDC);
								g.Dispose ();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Only refreshes the idle timestamp for messages in the two ranges tested; returning false
		/// lets every message continue to its window.
		/// </summary>
		public bool PreFilterMessage (ref Message m)
		{
			if (m.Msg >= 0x100 && m.Msg <= 0x109 || m.Msg >= 0x200 && m.Msg <= 0x20e)
			{
				_lastUsed = DateTime.UtcNow;
			}

			return false;
		}
   }
}
