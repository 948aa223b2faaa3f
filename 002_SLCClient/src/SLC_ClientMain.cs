/*
 * The sign-in form also owns the single TCP connection to the server. Sign-in runs in a fixed
 * order on the UI thread: generate 1024-bit RSA keys, open the port 6125 listener, connect, ask
 * for the server's key with a plain [Key] line, block until that key file arrives, send the
 * encrypted login, and only then start the background reader. The reader takes [OnlineClients] and
 * [LoginFailed] lines as plain text and decrypts every other line before Dispatch hands it to the
 * UsersWindow on a fresh thread. SendMessage is the single writer for outgoing lines, whichever
 * thread calls it.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using SLC_Client.Gui;

namespace SLC_Client
{
    /// <summary>
    /// The sign-in window, and the client's connection to the server: the key exchange, the
    /// encrypted login, and the loop that receives and dispatches the server's lines
    /// </summary>
    public class SLC_ClientMain : System.Windows.Forms.Form
    {
        private TcpClient tcpClient;
        private StreamWriter swSender;
        private StreamReader srReceiver;
        private Thread thrMessaging;
        private UsersWindow usersWindow;
        private string UserName;
        private string ServerIP;
        private delegate void UpdateStatusCallback(string strMessage);

        private System.Windows.Forms.Label lblServerIP;
        private System.Windows.Forms.Label lblServerPort;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtServerIP;
        private System.Windows.Forms.TextBox txtServerPort;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnSignIn;
        private System.Windows.Forms.Label lblStatus;
        private System.ComponentModel.IContainer components = null;

        public SLC_ClientMain()
        {
            InitializeComponent();
        }

        private void btnSignIn_Click(object sender, EventArgs e)
        {
            lblStatus.Text = "";
            UserName = txtUserName.Text;
            ServerIP = txtServerIP.Text;
            try
            {
                RSAEncryption.GenerateKeys(1024);
                // The server sends its public key to our port 6125 when it reads [Key]
                TcpListener KeyListener = FileManager.StartListener();
                // If connecting fails the listener is stopped before rethrowing, so port 6125 is
                // free for the next attempt; the outer catch shows the error in the status label.
                try
                {
                    tcpClient = new TcpClient(ServerIP, Convert.ToInt32(txtServerPort.Text));
                }
                catch
                {
                    KeyListener.Stop();
                    throw;
                }
                swSender = new StreamWriter(tcpClient.GetStream());
                srReceiver = new StreamReader(tcpClient.GetStream());
                // Sent unencrypted because the server's public key is not here yet; every later
                // line goes through SendMessage.
                swSender.WriteLine("[Key]");
                swSender.Flush();
                // Blocks the UI thread until one connection delivers the key file; Recieve then
                // stops the listener, freeing port 6125 for later file transfers.
                FileManager.Recieve(KeyListener, Application.StartupPath + "\\Data\\Keys\\ServerPublic.xml");
                // The login is name, dash, password: user ann with password secret gives
                // [Login]ann-secret before encryption.
                SendMessage("[Login]" + UserName + "-" + txtPassword.Text);
                // As a background thread the reader does not keep the process alive after the
                // forms close.
                thrMessaging = new Thread(new ThreadStart(ReceiveMessages));
                thrMessaging.IsBackground = true;
                thrMessaging.Start();
            }
            catch (Exception ex)
            {
                lblStatus.Text = ex.Message;
            }
        }

        /// <summary>
        /// Encrypts the message with the server's public key and sends it as one line
        /// </summary>
        public void SendMessage(string Message)
        {
            // The lock keeps each line whole when the UI thread and the reader thread write at the
            // same moment.
            lock (this)
            {
                swSender.WriteLine(RSAEncryption.EncryptMessage(Message, "ServerPublic"));
                swSender.Flush();
            }
        }

        private void ReceiveMessages()
        {
            try
            {
                string Line;
                while ((Line = srReceiver.ReadLine()) != null)
                {
                    // Checked before any decryption, because these lines arrive as plain text.
                    if (Line.StartsWith("[OnlineClients]"))
                    {
                        if (usersWindow == null)
                        {
                            // Invoke waits for the UI thread, so usersWindow is set before it is
                            // used below; a null usersWindow means this is the first such line, so
                            // this branch runs once per connection.
                            Invoke(new MethodInvoker(OpenUsersWindow));
                            // From now on the server encrypts to this user with our public key
                            SendMessage("[PKey]");
                            // Port 6126 is fixed here, apart from the port typed into the form.
                            FileManager.SendFile(Application.StartupPath + "\\Data\\Keys\\MinePublic.xml", ServerIP, "6126");
                        }
                        // Every [OnlineClients] line, the first included, is passed whole to the
                        // users window.
                        usersWindow.UpdateFromAnotherThread(Line);
                    }
                    else if (Line.StartsWith("[LoginFailed]"))
                    {
                        // 13 is the length of "[LoginFailed]", so the label gets only the text
                        // after the tag; closing the client ends this attempt while the form stays
                        // open for another.
                        Invoke(new UpdateStatusCallback(ShowStatus), new object[] { Line.Substring(13) });
                        tcpClient.Close();
                        return;
                    }
                    else
                        Dispatch(RSAEncryption.DecryptMessage(Line));
                }
            }
            catch (IOException)
            {
                // the connection ended
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void OpenUsersWindow()
        {
            usersWindow = new UsersWindow(UserName);
            usersWindow.SetObj(this);
            usersWindow.Show();
        }

        private void ShowStatus(string Message)
        {
            lblStatus.Text = Message;
        }

        /// <summary>
        /// [Chat][sender](text) and [File][sender](offer) go to UsersWindow.UpdateChat, [SendFile]
        /// to UsersWindow.SendFile, each on a new thread, which a new chat window keeps pumping until it is closed
        /// </summary>
        private void Dispatch(string Message)
        {
            // A null message is dropped here, as are unknown tags below.
            if (Message == null)
                return;
            ThreadStart Work = null;
            if (Message.StartsWith("[Chat]") || Message.StartsWith("[File]"))
            {
                // For "[Chat][bob](hi)" the "](" sits at 10, so TextStart is 12, Sender is the 3
                // chars from 7, "bob", and Text becomes "[Chat]hi".
                int TextStart = Message.IndexOf("](") + 2;
                string Sender = Message.Substring(7, TextStart - 2 - 7);
                // The tag stays in front so UsersWindow can tell a chat line from a file offer;
                // the closing ")" is cut off.
                string Text = Message.Substring(0, 6) + Message.Substring(TextStart, Message.Length - 1 - TextStart);
                Work = () => usersWindow.UpdateChat(Sender, Text);
            }
            else if (Message.StartsWith("[SendFile]"))
                Work = () => usersWindow.SendFile(Message);
            if (Work == null)
                return;
            // Each message gets its own STA background thread, so a handler that opens a window
            // cannot stall the reader loop.
            Thread WorkThread = new Thread(Work);
            WorkThread.IsBackground = true;
            WorkThread.SetApartmentState(ApartmentState.STA);
            WorkThread.Start();
        }

        protected override void Dispose(bool disposing)
        {
            // Closing the socket makes the reader's blocked ReadLine throw, and that thread ends
            // through its catch blocks.
            if (tcpClient != null)
                tcpClient.Close();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblServerIP = new System.Windows.Forms.Label();
            this.lblServerPort = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtServerIP = new System.Windows.Forms.TextBox();
            this.txtServerPort = new System.Windows.Forms.TextBox();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnSignIn = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblServerIP
            // 
            this.lblServerIP.Location = new System.Drawing.Point(12, 15);
            this.lblServerIP.Name = "lblServerIP";
            this.lblServerIP.Size = new System.Drawing.Size(95, 20);
            this.lblServerIP.Text = "IP на сървъра:";
            // 
            // txtServerIP
            // 
            this.txtServerIP.Location = new System.Drawing.Point(110, 12);
            this.txtServerIP.Name = "txtServerIP";
            this.txtServerIP.Size = new System.Drawing.Size(150, 20);
            this.txtServerIP.TabIndex = 0;
            // 
            // lblServerPort
            // 
            this.lblServerPort.Location = new System.Drawing.Point(12, 41);
            this.lblServerPort.Name = "lblServerPort";
            this.lblServerPort.Size = new System.Drawing.Size(95, 20);
            this.lblServerPort.Text = "Порт:";
            // 
            // txtServerPort
            // 
            this.txtServerPort.Location = new System.Drawing.Point(110, 38);
            this.txtServerPort.Name = "txtServerPort";
            this.txtServerPort.Size = new System.Drawing.Size(150, 20);
            this.txtServerPort.TabIndex = 1;
            this.txtServerPort.Text = "6120";
            // 
            // lblUserName
            // 
            this.lblUserName.Location = new System.Drawing.Point(12, 67);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(95, 20);
            this.lblUserName.Text = "Потребител:";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(110, 64);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(150, 20);
            this.txtUserName.TabIndex = 2;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(12, 93);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(95, 20);
            this.lblPassword.Text = "Парола:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(110, 90);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(150, 20);
            this.txtPassword.TabIndex = 3;
            // 
            // btnSignIn
            // 
            this.btnSignIn.Location = new System.Drawing.Point(110, 120);
            this.btnSignIn.Name = "btnSignIn";
            this.btnSignIn.Size = new System.Drawing.Size(150, 25);
            this.btnSignIn.TabIndex = 4;
            this.btnSignIn.Text = "Вписване";
            this.btnSignIn.Click += new System.EventHandler(this.btnSignIn_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.ForeColor = System.Drawing.Color.Red;
            this.lblStatus.Location = new System.Drawing.Point(12, 152);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(248, 35);
            // 
            // SLC_ClientMain
            // 
            this.AcceptButton = this.btnSignIn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::SLC_Client.Properties.Resources.Background;
            this.ClientSize = new System.Drawing.Size(274, 195);
            this.Controls.Add(this.lblServerIP);
            this.Controls.Add(this.txtServerIP);
            this.Controls.Add(this.lblServerPort);
            this.Controls.Add(this.txtServerPort);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.btnSignIn);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SLC_ClientMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Криптиран Lan комуникатор - Вписване";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
