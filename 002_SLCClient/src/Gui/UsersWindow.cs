/*
 * Shows the signed-in user's contacts as an Online/Offline tree and routes incoming chat and file
 * messages to per-contact ChatWindow instances, which are created on demand and tracked in
 * OpenedChatWindowArray by contact name. The user list arrives as one string.
 * PopulateOnlineUsersListBox parses it, and background threads reach it through
 * UpdateFromAnotherThread, which moves the call onto the tree view's thread. The main client
 * object stored by SetObj sends protocol messages such as sign-off and file-transfer replies, and
 * it is handed to every new chat window. Closing the form only minimizes it; the menu and tool
 * strip handlers do the real sign off and exit.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SLC_Client.Properties;

#endregion

namespace SLC_Client.Gui
{
    /// <summary>
    /// Class initialized when ever user signes in and when an incoming message needs to open ChatWindow
    /// </summary>
    public class UsersWindow : Form
    {
        /// <summary>
        /// Opened chat windows, keyed by contact name
        /// </summary>
        public Hashtable OpenedChatWindowArray;
        /// <summary>
        /// Main client object set by SetObj; it is null until then. Sending messages and handing
        /// the object to new chat windows both need SetObj to have run first.
        /// </summary>
        private SLC_ClientMain s;
        private TreeView ContactstreeView;
        private SaveFileDialog saveFileDialog1;
        private GroupBox groupBox1;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem signOffToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem signOffToolStripMenuItem1;
        private ToolStripMenuItem exitToolStripMenuItem1;
        private ToolStrip toolStrip1;
        private ToolStripButton btnSignOut;
        private ToolStripMenuItem aboutToolStripMenuItem;


        /// <summary>
        /// Stores the main client object and hides it
        /// </summary>
        /// <param name="ClientMain"></param>
        public void SetObj(SLC_ClientMain ClientMain)
        {
            // The client object is hidden rather than closed, because later sends and the sign off
            // path still call into it.
            s = ClientMain;
            ClientMain.Hide();
        }


        /// <summary>
        /// neccasery obj
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// main window constuctor , which inherits the client user name
        /// </summary>
        /// <param name="UserName">Clients name</param>
        public UsersWindow(string UserName)
		{
			// Must run first: it creates ContactstreeView and the other controls that every other
			// method in this class uses.
			InitializeComponent();
            // The title doubles as the local user name. Chat windows receive it as their own name,
            // and the file-transfer reply embeds it, so changing the title changes what is sent.
            Text = UserName;
            OpenedChatWindowArray = new Hashtable();//Keep Track of Opened Window
		}

        /// <summary>
        /// On closing this window , we have to minimized it , so that user can open chat win any time
        /// </summary>
        /// <param name="e">close event</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps this form and its table of chat windows alive. Only the
            // sign off and exit handlers actually tear them down.
            e.Cancel = true;
            WindowState = FormWindowState.Minimized;
            base.OnClosing(e);
        }

        /// <summary>
        /// Populates user list box with all clients which are logged in and out 
        /// </summary>
        /// <param name="AllUsersList">All users</param>
        public void PopulateOnlineUsersListBox(string AllUsersList)
        {
            // Any exception in the parse below, such as a missing icon file or a malformed list,
            // is shown in a message box. The tree keeps whatever state it had reached when the
            // exception was thrown.
            try
            {
                string Temp = null;
                string Temp1 = null;
                string[] Final;
                TreeNode OnlineTree = new TreeNode();
                TreeNode OfflineTree = new TreeNode();
                // Image index 0 is the offline icon and index 1 the online icon. The node Add
                // calls below pass 0 or 1 and depend on this order.
                ImageList SbImg = new ImageList();
                SbImg.ColorDepth = ColorDepth.Depth8Bit;
                SbImg.ImageSize = new Size(16, 16);
                Icon ico = new Icon(Application.StartupPath + "\\Data\\Icons\\offline.ico");
                SbImg.Images.Add(ico);
                ico = new Icon(Application.StartupPath + "\\Data\\Icons\\online.ico");
                SbImg.Images.Add(ico);
                ContactstreeView.ImageList = SbImg;
                Final = null;
                // Splits the string into the online part before this tag and the offline part
                // after it. If the tag is absent the index is -1, and the Substring calls below
                // throw into the catch.
                int OfflineStartIndex = AllUsersList.IndexOf("[OfflineClients]");
                int OnlineFound = 0;
                int OfflineFound = 0;
                // The whole tree is rebuilt from the new list on every call, so nodes for contacts
                // no longer listed disappear.
                ContactstreeView.Nodes.Clear();
                // An online part that is empty gives a header showing a count of 0 and no
                // children. Setting the flag to 1 marks the list as empty and skips the online
                // parse below.
                if (AllUsersList.StartsWith("[OnlineClients][OfflineClients]"))
                {
                    OnlineFound = 1;
                    OnlineTree = ContactstreeView.Nodes.Add("Online", "Online(" + 0 + ")", 1);
                }
                // Same rule for the offline part: a string ending in the offline tag gets an
                // "Offline(0)" header and skips the offline parse.
                if (AllUsersList.EndsWith("[OfflineClients]"))
                {
                    OfflineFound = 1;
                    OfflineTree = ContactstreeView.Nodes.Add("Offline", "Offline(" + 0 + ")", 0);
                }
                if (OnlineFound == 0)
                {
                    // Skips 16 characters, one past the 15-character online tag. For
                    // "[OnlineClients],ann,bob[OfflineClients],cy" the offline tag is at 23, so
                    // Substring(16, 7) gives "ann,bob" and the header reads "Online(2)".
                    Temp = AllUsersList.Substring(16, OfflineStartIndex - 16);
                    Final = Temp.Split(',');
                    OnlineTree = ContactstreeView.Nodes.Add("Online", "Online(" + Final.Length + ")", 1);
                    foreach (string str in Final)
                    {
                        OnlineTree.Nodes.Add("Online", str, 1);
                        // When a contact now listed online already has a window open, the window's
                        // title is reset and its send controls are enabled again.
                        if (OpenedChatWindowArray.ContainsKey(str))
                            foreach (DictionaryEntry de in OpenedChatWindowArray)
                            {
                                if (de.Key.ToString().Equals(str))
                                {
                                    ((ChatWindow)de.Value).Text = str + "- Conversation";
                                    ((ChatWindow)de.Value).button1.Enabled = true;
                                    ((ChatWindow)de.Value).sendFileToolStripMenuItem1.Enabled = true;
                                }
                            }
                    }
                    OnlineTree.ForeColor = Color.Green;
                }
                Final = null;
                if (OfflineFound == 0)
                {
                    // Skips 17 characters from the offline tag, one past its 16 characters. In the
                    // example above, 23 + 17 = 40, and the rest of the 42-character string is
                    // "cy".
                    Temp1 = AllUsersList.Substring((OfflineStartIndex + 17), AllUsersList.Length - (OfflineStartIndex + 17));
                    Final = Temp1.Split(',');
                    OfflineTree = ContactstreeView.Nodes.Add("Offline", "Offline(" + Final.Length + ")", 0);
                    foreach (string str in Final)
                    {
                        OfflineTree.Nodes.Add("Offline", str, 0);
                        // This is the reverse of the online case. An open window for a contact
                        // listed offline is retitled as offline and has its send controls
                        // disabled.
                        if (OpenedChatWindowArray.ContainsKey(str))
                        {
                            foreach (DictionaryEntry de in OpenedChatWindowArray)
                            {
                                if (de.Key.ToString().Equals(str))
                                {
                                    ((ChatWindow)de.Value).Text = str + "-Conversation(Offline)";
                                    ((ChatWindow)de.Value).button1.Enabled = false;
                                    ((ChatWindow)de.Value).sendFileToolStripMenuItem1.Enabled = false;
                                }
                            }
                        }
                    }
                    OfflineTree.ForeColor = Color.Red;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// On double click on any client , if he/she is in offline , it will open Chat window infomrming sender that client is offline
        /// </summary>
        /// <param name="sender">The Object that is passed form ContactstreeView's double click event handler</param>
        /// <param name="e">Event param</param>
        private void ContactDoubleClick(object sender, EventArgs e)
        {
            try
            {
                // Group headers end with ")", as in "Online(3)", so double-clicking one does
                // nothing. With no node selected, the null reference is swallowed by the empty
                // catch.
                string ToClient = ContactstreeView.SelectedNode.Text.ToString();
                if (!ContactstreeView.SelectedNode.Text.ToString().EndsWith(")"))
                {
                    // A contact under the Offline header gets a window with sending disabled and a
                    // note about delayed delivery. Other contacts go through OpenChatWindow, which
                    // opens only one window per contact.
                    if (ContactstreeView.SelectedNode.Parent.Text.ToString().StartsWith("Off"))
                    {
                        ChatWindow ChatWin = new ChatWindow(ContactstreeView.SelectedNode.Text.ToString(), this.Text.ToString(), this);
                        // If the contact already has a window, Add throws and the empty catch
                        // swallows it, so the second window built above is never shown.
                        OpenedChatWindowArray.Add(ToClient, ChatWin);
                        ChatWin.SetObj(s);
                        ChatWin.Text += " (Offline)";
                        ChatWin.WholeChatTextBox.AppendText("NOTE:Your sent message will be delievered when " + ContactstreeView.SelectedNode.Text.ToString() + " will get online" + Environment.NewLine);
                        ChatWin.button1.Enabled = false;
                        ChatWin.sendFileToolStripMenuItem.Enabled = false;
                        ChatWin.Show();
                    }
                    else
                    OpenChatWindow(ToClient);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Open Chat Window with the given name , it is called by ContactDoubleClick method probably
        /// </summary>
        /// <param name="ContactName"></param>
        private void OpenChatWindow(string ContactName)
        {
            // Creates a window only when none is registered for this contact. The window's name is
            // read from the selected node, which matches ContactName when called from
            // ContactDoubleClick.
            if (!OpenedChatWindowArray.Contains(ContactName))
            {
                ChatWindow ChatWin = new ChatWindow(ContactstreeView.SelectedNode.Text.ToString(), this.Text.ToString(), this);
                OpenedChatWindowArray.Add(ContactName, ChatWin);
                ChatWin.SetObj(s);
                ChatWin.Show();
            }
        }

        /// <summary>
        /// Recieve file in the give name with the given name
        /// </summary>
        /// <param name="FileName">The name of the file that needs to be recieved</param>
        /// <returns>The path of received file</returns>
        private string RecieveFile(string FileName)
        {
            // A new dialog, prefilled with the sender's file name, is created on each call. A
            // cancelled dialog returns null, which the caller treats as a refusal.
            saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.FileName = FileName;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                return FileManager.RecieveFile(FileName, saveFileDialog1.FileName);
            else
                return null;
        }

        /// <summary>
        /// Invoke delegate , updates the user list
        /// </summary>
        /// <param name="str">All users list</param>
        private delegate void UpdateUserListBox(string str);

        /// <summary>
        /// Update client list box from another thread
        /// </summary>
        /// <param name="AllUsersList">All clients list</param>
        public void UpdateFromAnotherThread(string AllUsersList)
        {
            // Invoke blocks the calling thread until the tree has been rebuilt on the UI thread.
            if (ContactstreeView.InvokeRequired)
                ContactstreeView.Invoke(new UpdateUserListBox(PopulateOnlineUsersListBox), new object[] { AllUsersList });
            else
            {
                PopulateOnlineUsersListBox(AllUsersList);
            }
        }

        /// <summary>
        /// Algoritham of displaying incoming message , adding message from another ChatWindow , Recieving files
        /// </summary>
        /// <param name="Sender">Sender Name</param>
        /// <param name="Message">Message</param>
        public void UpdateChat(string Sender, string Message)
        {
            // The 6-character "[Chat]" prefix is stripped before the text reaches the contact's
            // window. Messages with other prefixes fall through to the branches below.
            if (Message.StartsWith("[Chat]") && OpenedChatWindowArray.Contains(Sender))
            {
                foreach (DictionaryEntry de in OpenedChatWindowArray)
                {
                    if (de.Key.ToString().Equals(Sender))
                    {
                        ((ChatWindow)de.Value).UpdateChat(Message.Substring(6, Message.Length - 6));
                    }
                }
            }
            else
            {
                if (Message.StartsWith("[Chat]") && !OpenedChatWindowArray.Contains(Sender))
                {
                    try
                    {
                        // The window is registered before it is shown, so later messages from the
                        // same sender find it instead of opening another one.
                        ChatWindow ChatWin = new ChatWindow(Sender, this.Text.ToString(), this);
                        OpenedChatWindowArray.Add(Sender, ChatWin);
                        ChatWin.Show();
                        ChatWin.SetObj(s);
                        ChatWin.UpdateChat(Message.Substring(6, Message.Length - 6));
                        // This thread runs the new window until it is closed
                        Application.Run(ChatWin);
                    }
                    catch (Exception Ex)
                    {
                        MessageBox.Show(".." + Ex.Message + Ex.HelpLink);
                    }
                }
                else
                {
                    if (Message.StartsWith("[File]"))
                    {
                        try
                        {
                            // Message1 is the text after "[File]". The file name is everything
                            // before "Size :", and the size runs from "Size :" up to, but not
                            // including, the last character. For example, "a.txtSize : 10)" gives
                            // "a.txt" and "Size : 10". Without "Size :" the index is -1, Substring
                            // throws, and the catch reports it.
                            string Message1 = Message.Substring(6, Message.Length - 6);
                            int SizeIndexStarts = Message1.IndexOf("Size :");
                            string FileName = Message1.Substring(0, SizeIndexStarts);
                            string FileSize = Message1.Substring(SizeIndexStarts, Message1.Length - SizeIndexStarts - 1);
                            DialogResult Result = MessageBox.Show(Sender + " wants to Send you a file  " + Environment.NewLine + "File Name : " + FileName + Environment.NewLine + FileSize + Environment.NewLine + Environment.NewLine + "Do you want to Recieve it?",
                                                                  Sender + "File Request", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            // Only a Yes answer continues; answering No sends nothing to the
                            // sender.
                            if (Result == DialogResult.Yes)
                            {
                                string FilePath = RecieveFile(FileName);
                                // The reply has the form "[SendFile-<name>*$*<chosen path>]<local
                                // user>{sender}". It is sent only after the user accepts and picks
                                // where to save the file; a cancelled save dialog sends nothing.
                                if (FilePath == null)
                                    return;
                                string TransmitMessage = "[SendFile-" + FileName + "*$*" + FilePath + "]<" + Text + ">{" + Sender + "}";
                                s.SendMessage(TransmitMessage);
                                // With no window open for the sender, a new one shows the
                                // acceptance note, and Application.Run keeps this call inside that
                                // window's message loop until it closes. Otherwise the note is
                                // appended to the existing window.
                                if (!OpenedChatWindowArray.ContainsKey(Sender))
                                {
                                    ChatWindow ChatWin = new ChatWindow(Sender, this.Text.ToString(), this);
                                    OpenedChatWindowArray.Add(Sender, ChatWin);
                                    ChatWin.Show();
                                    ChatWin.SetObj(s);
                                    ChatWin.WholeChatTextBox.AppendText(Environment.NewLine + "NOTE : You Accepted '" + FileName + "' From " + Sender + ", Which is being Recieved");
                                    Application.Run(ChatWin);
                                }
                                else
                                {
                                    if (OpenedChatWindowArray.ContainsKey(Sender))
                                    {
                                        foreach (DictionaryEntry de in OpenedChatWindowArray)
                                        {
                                            if (de.Key.ToString().Equals(Sender))
                                            {
                                                ((ChatWindow)de.Value).WholeChatTextBox.AppendText(Environment.NewLine + "NOTE : You Accepted '" + FileName + "' From " + Sender + ", Which is being now recieved");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                            MessageBox.Show(Ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Send Recieve file Message
        /// </summary>
        /// <param name="RecievedMessage">Message for sending file</param>
        public void SendFile(string RecievedMessage)
        {
            try
            {
                MessageBox.Show("1"+RecievedMessage);
                // The file name is the text from offset 11 up to the character before ">{", which
                // is excluded. The IP and port come from between "}(" and the last character. The
                // recipient sits between ">{" and "}(", and the key text is everything after ")|".
                string Filename = RecievedMessage.Substring(11, RecievedMessage.IndexOf(">{") - 12);
                string Temp = RecievedMessage.Substring(RecievedMessage.IndexOf("}(") + 2, RecievedMessage.Length - 1 - (RecievedMessage.IndexOf("}(") + 2));
                string IP = Temp.Substring(0, Temp.IndexOf(":"));
                string Port = Temp.Substring(Temp.IndexOf(":") + 1, 4);
                string To = RecievedMessage.Substring(RecievedMessage.IndexOf(">{") + 2, RecievedMessage.IndexOf("}(") - (RecievedMessage.IndexOf(">{") + 2));
                string keys = RecievedMessage.Substring(RecievedMessage.IndexOf(")|") + 2, RecievedMessage.Length - (RecievedMessage.IndexOf(")|") + 2));
                // Both paths are made absolute so the prefix check compares resolved locations. If
                // the file name resolves outside the Keys folder, for example through "..\", the
                // method returns with nothing written and no window opened.
                string KeysFolder = Path.GetFullPath(Application.StartupPath + "\\Data\\Keys\\");
                string KeyPath = Path.GetFullPath(KeysFolder + Filename + ".xml");
                if (!KeyPath.StartsWith(KeysFolder, StringComparison.OrdinalIgnoreCase))
                    return;
                StreamWriter SW = new StreamWriter(KeyPath);
                SW.Write(keys);
                SW.Close();
                // An existing window for the recipient starts the transfer itself. Otherwise a new
                // window is registered, started, and run with Application.Run, which blocks as in
                // UpdateChat.
                if (OpenedChatWindowArray.Contains(To))
                {
                    foreach (DictionaryEntry de in OpenedChatWindowArray)
                    {
                        if (de.Key.ToString().Equals(To))
                        {
                            ((ChatWindow)de.Value).SendFile(Filename, IP, Port);
                        }
                    }
                }
                else
                {
                    ChatWindow ChatWin = new ChatWindow(To, this.Text.ToString(), this);
                    OpenedChatWindowArray.Add(To, ChatWin);
                    ChatWin.Show();
                    ChatWin.SetObj(s);
                    ChatWin.SendFile(Filename, IP, Port);
                    Application.Run(ChatWin);
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }

        /// <summary>
        /// Menu Strip item event handler , to sign off user
        /// </summary>
        /// <param name="sender">Event param</param>
        /// <param name="e">Event param</param>
        private void signOffToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            SignOff();
        }

        /// <summary>
        /// Signs off client , and closes the all application
        /// </summary>
        private void SignOff()
        {
            // "[SignOff]" is sent first, while the client object is still usable. The chat
            // windows, this form and the client object are then disposed. Application.Restart
            // starts a new instance of the program, and Environment.Exit ends this process, so it
            // is the last step that takes effect.
            s.SendMessage("[SignOff]");
            foreach (DictionaryEntry de in OpenedChatWindowArray)
            {
                ((ChatWindow)de.Value).Dispose();
                ((ChatWindow)de.Value).Close();
            }
            base.Dispose();
            Close();
            s.Dispose();
            s.Close();
            Application.DoEvents();
            Application.Restart();
            Application.DoEvents();
            Environment.Exit(Environment.ExitCode);
            Application.ExitThread();
        }

        /// <summary>
        /// Tool strip click even handler , to sign off user
        /// </summary>
        /// <param name="sender">Event param</param>
        /// <param name="e">Event param</param>
        private void btnSignOut_Click(object sender, EventArgs e)
        {
           SignOff();
        }

        /// <summary>
        /// Menustrip item click event handler , to exit the aplication
        /// </summary>
        /// <param name="sender">Event param</param>
        /// <param name="e">Event param</param>
        private void exitToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Follows the same teardown order as SignOff but without Application.Restart, so no
            // new instance is started when the process ends.
            s.SendMessage("[SignOff]");
            foreach (DictionaryEntry de in OpenedChatWindowArray)
            {
                ((ChatWindow)de.Value).Dispose();
                ((ChatWindow)de.Value).Close();
            }
            base.Dispose();
            Close();
            s.Dispose();
            s.Close();
            Application.DoEvents();
            Application.DoEvents();
            Environment.Exit(Environment.ExitCode);
            Application.ExitThread();
            Application.Exit();
        }

        /// <summary>
        /// Shows a fixed informational message box; it reads no state.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Secure LAN Communicator Client" + Environment.NewLine + "Version : 1.0" + Environment.NewLine + "Developed By : Jane Roe , Copyright 2010 Northwind Works Ltd",
                "About", MessageBoxButtons.OK);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit dispose. The base call then
			// disposes the form's controls in either case.
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UsersWindow));
            this.ContactstreeView = new System.Windows.Forms.TreeView();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.signOffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.signOffToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnSignOut = new System.Windows.Forms.ToolStripButton();
            this.groupBox1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ContactstreeView
            // 
            this.ContactstreeView.BackColor = System.Drawing.Color.White;
            this.ContactstreeView.Font = new System.Drawing.Font("MS Reference Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ContactstreeView.ForeColor = System.Drawing.Color.Black;
            this.ContactstreeView.LineColor = System.Drawing.Color.White;
            this.ContactstreeView.Location = new System.Drawing.Point(6, 21);
            this.ContactstreeView.Name = "ContactstreeView";
            this.ContactstreeView.Size = new System.Drawing.Size(196, 302);
            this.ContactstreeView.TabIndex = 0;
            this.ContactstreeView.DoubleClick += new System.EventHandler(this.ContactDoubleClick);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.ContactstreeView);
            this.groupBox1.Font = new System.Drawing.Font("MS Reference Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.ForeColor = System.Drawing.Color.Black;
            this.groupBox1.Location = new System.Drawing.Point(12, 65);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(208, 330);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Online/Offline Потребители";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(41, 20);
            this.toolStripMenuItem1.Text = "File";
            // 
            // signOffToolStripMenuItem
            // 
            this.signOffToolStripMenuItem.Name = "signOffToolStripMenuItem";
            this.signOffToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.signOffToolStripMenuItem.Text = "Sign Off";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.Color.Transparent;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(232, 24);
            this.menuStrip1.TabIndex = 2;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.signOffToolStripMenuItem1,
            this.exitToolStripMenuItem1});
            this.fileToolStripMenuItem.Font = new System.Drawing.Font("MS Reference Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
            this.fileToolStripMenuItem.Text = "Файл";
            // 
            // signOffToolStripMenuItem1
            // 
            this.signOffToolStripMenuItem1.BackColor = System.Drawing.Color.Lavender;
            this.signOffToolStripMenuItem1.Image = ((System.Drawing.Image)(resources.GetObject("signOffToolStripMenuItem1.Image")));
            this.signOffToolStripMenuItem1.Name = "signOffToolStripMenuItem1";
            this.signOffToolStripMenuItem1.Size = new System.Drawing.Size(158, 22);
            this.signOffToolStripMenuItem1.Text = "Отписване";
            this.signOffToolStripMenuItem1.Click += new System.EventHandler(this.signOffToolStripMenuItem1_Click);
            // 
            // exitToolStripMenuItem1
            // 
            this.exitToolStripMenuItem1.BackColor = System.Drawing.Color.Lavender;
            this.exitToolStripMenuItem1.Name = "exitToolStripMenuItem1";
            this.exitToolStripMenuItem1.Size = new System.Drawing.Size(158, 22);
            this.exitToolStripMenuItem1.Text = "Изход";
            this.exitToolStripMenuItem1.Click += new System.EventHandler(this.exitToolStripMenuItem1_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(62, 20);
            this.aboutToolStripMenuItem.Text = "Относно";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.Color.Transparent;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSignOut});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(232, 25);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnSignOut
            // 
            this.btnSignOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSignOut.Image = ((System.Drawing.Image)(resources.GetObject("btnSignOut.Image")));
            this.btnSignOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSignOut.Name = "btnSignOut";
            this.btnSignOut.Size = new System.Drawing.Size(23, 22);
            this.btnSignOut.Text = "Отписване";
            this.btnSignOut.Click += new System.EventHandler(this.btnSignOut_Click);
            // 
            // UsersWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = global::SLC_Client.Properties.Resources.Background;
            this.ClientSize = new System.Drawing.Size(232, 409);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "UsersWindow";
            this.Text = "Потребители";
            this.groupBox1.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
