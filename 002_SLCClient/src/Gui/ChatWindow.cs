/*
 * One form per open conversation, holding the contact's name, our own name and the UsersWindow
 * that opened it. SetObj must hand it the SLC_ClientMain first, since every outgoing chat or offer
 * line goes through its SendMessage. Incoming text arrives through UpdateChat, possibly off the UI
 * thread, and every history line passes through AppendLine. A file goes out in two steps: the menu
 * records its path in FilesToSend and offers the name, then SendFile looks the name up, encrypts
 * the file and pushes it to the given IP and port.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace SLC_Client.Gui
{
    /// <summary>
    /// One conversation with a contact: the history, the input box, Send, and Send File
    /// </summary>
    public class ChatWindow : Form
    {
        private string Contact;
        private string Me;
        private UsersWindow usersWindow;
        private SLC_ClientMain s;
        /// <summary>
        /// The paths of the files offered to the contact, by file name
        /// </summary>
        private Hashtable FilesToSend = new Hashtable();
        private delegate void UpdateChatCallback(string text);

        public TextBox WholeChatTextBox;
        private TextBox MessageTextBox;
        public Button button1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        public ToolStripMenuItem sendFileToolStripMenuItem;
        private ContextMenuStrip contextMenuStrip1;
        public ToolStripMenuItem sendFileToolStripMenuItem1;
        private OpenFileDialog openFileDialog1;
        private System.ComponentModel.IContainer components = null;

        public ChatWindow(string contact, string me, UsersWindow usersWindow)
        {
            InitializeComponent();
            Contact = contact;
            Me = me;
            this.usersWindow = usersWindow;
            Text = contact + "- Conversation";
        }

        public void SetObj(SLC_ClientMain ClientMain)
        {
            // Both the Send button and the Send File handler call s, so this must run before
            // either is used.
            s = ClientMain;
        }

        /// <summary>
        /// Shows a line from the contact; may be called from another thread
        /// </summary>
        public void UpdateChat(string text)
        {
            AppendLine(Contact + ": " + text);
        }

        private void Note(string text)
        {
            AppendLine("NOTE : " + text);
        }

        private void AppendLine(string line)
        {
            // Called from the UI and from worker threads; Invoke runs the same method on the
            // control's thread and waits, so lines keep their order.
            if (WholeChatTextBox.InvokeRequired)
                WholeChatTextBox.Invoke(new UpdateChatCallback(AppendLine), new object[] { line });
            else
                WholeChatTextBox.AppendText(line + Environment.NewLine);
        }

        /// <summary>
        /// Sends the input box's text; Enter sends too, also to an offline contact, for whom the
        /// server keeps it
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // An empty box sends nothing, so Enter on an empty box does nothing either.
            if (MessageTextBox.Text.Length == 0)
                return;
            // For me "ann", contact "bob" and text "hi" this sends [Chat]<ann>{bob}(hi), then
            // echoes "ann: hi" locally.
            s.SendMessage("[Chat]<" + Me + ">{" + Contact + "}(" + MessageTextBox.Text + ")");
            AppendLine(Me + ": " + MessageTextBox.Text);
            MessageTextBox.Clear();
        }

        private void MessageTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Marks the key handled so the TextBox does not process Enter itself.
                e.SuppressKeyPress = true;
                button1_Click(sender, e);
            }
        }

        /// <summary>
        /// Offers a file to the contact: "[File]<me>{contact}(name Size : n bytes.)"
        /// </summary>
        private void sendFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
                return;
            string FileName = Path.GetFileName(openFileDialog1.FileName);
            // Keyed by the bare file name, so offering another file with the same name replaces
            // the earlier path, and an acceptance is matched by name alone.
            FilesToSend[FileName] = openFileDialog1.FileName;
            // For a 2048-byte report.pdf the text in brackets is "report.pdf Size : 2048 bytes.".
            s.SendMessage("[File]<" + Me + ">{" + Contact + "}(" + FileName + " Size : " + new FileInfo(openFileDialog1.FileName).Length + " bytes.)");
            Note("You offered '" + FileName + "' to " + Contact);
        }

        /// <summary>
        /// The contact accepted: encrypts the offered file with the contact's key and sends it
        /// </summary>
        public void SendFile(string name, string IP, string Port)
        {
            // A name never offered from this window finds no path, and the request is ignored.
            string FilePath = (string)FilesToSend[name];
            if (FilePath == null)
                return;
            // The bytes sent come from Data\FilesToSend under the file's own name, not from the
            // chosen path, so that copy must exist once EncryptFile returns true; on false nothing
            // is sent and no note appears.
            if (RSAEncryption.EncryptFile(FilePath, name))
            {
                FileManager.SendFile(Application.StartupPath + "\\Data\\FilesToSend\\" + Path.GetFileName(FilePath), IP, Port);
                Note("'" + name + "' was sent to " + Contact);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The contact opens again in a new window
            usersWindow.OpenedChatWindowArray.Remove(Contact);
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the context menu, the one designer part created with a container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.WholeChatTextBox = new System.Windows.Forms.TextBox();
            this.MessageTextBox = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.sendFileToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.menuStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(384, 24);
            this.menuStrip1.TabIndex = 3;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sendFileToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "Файл";
            // 
            // sendFileToolStripMenuItem
            // 
            this.sendFileToolStripMenuItem.Name = "sendFileToolStripMenuItem";
            this.sendFileToolStripMenuItem.Text = "Send File";
            this.sendFileToolStripMenuItem.Click += new System.EventHandler(this.sendFileToolStripMenuItem_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sendFileToolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // sendFileToolStripMenuItem1
            // 
            this.sendFileToolStripMenuItem1.Name = "sendFileToolStripMenuItem1";
            this.sendFileToolStripMenuItem1.Text = "Send File";
            this.sendFileToolStripMenuItem1.Click += new System.EventHandler(this.sendFileToolStripMenuItem_Click);
            // 
            // WholeChatTextBox
            // 
            this.WholeChatTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.WholeChatTextBox.BackColor = System.Drawing.Color.White;
            this.WholeChatTextBox.Location = new System.Drawing.Point(12, 30);
            this.WholeChatTextBox.Multiline = true;
            this.WholeChatTextBox.Name = "WholeChatTextBox";
            this.WholeChatTextBox.ReadOnly = true;
            this.WholeChatTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.WholeChatTextBox.Size = new System.Drawing.Size(360, 200);
            this.WholeChatTextBox.TabIndex = 2;
            // 
            // MessageTextBox
            // 
            this.MessageTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MessageTextBox.ContextMenuStrip = this.contextMenuStrip1;
            this.MessageTextBox.ContextMenu = null;
            this.MessageTextBox.Location = new System.Drawing.Point(12, 240);
            this.MessageTextBox.Name = "MessageTextBox";
            this.MessageTextBox.Size = new System.Drawing.Size(280, 20);
            this.MessageTextBox.TabIndex = 0;
            this.MessageTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MessageTextBox_KeyDown);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(297, 238);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Изпрати";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ChatWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 272);
            this.Controls.Add(this.WholeChatTextBox);
            this.Controls.Add(this.MessageTextBox);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "ChatWindow";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
