using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using SLC_SERVER.Gui;
using System.Threading;
using SLC_SERVER.Users;
using System.Collections;
using SLC_SERVER.Settings;
using System.IO;
namespace SLC_SERVER
{
    public class SLC_MAIN : System.Windows.Forms.Form
    {
        private const int PortNo = 6120;
        private IPHostEntry iPHostEntry;
        private IPAddress[] iPAdress;
        private IPAddress IPAdd;
        private String PCName;
        private String LocalIP;
        private TcpListener Listener;
        private TcpClient tcpClient;
        private bool IsServerListening;
        private Thread ServerListenerThread;
        private UserManager userManager;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem usersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem servicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startListeningToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopListeningToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel ServerStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel LocalIPLabel;
        private System.Windows.Forms.ListView ListViewOnlineUser;
        /// <summary>
        /// Maps each signed-in TcpClient to its user name. It is static and shared by the listener,
        /// the per-client threads and GetTcpClient.
        /// </summary>
        private static System.Collections.Hashtable OnlineClients = new Hashtable(50); 
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.GroupBox groupBox1;
        private ToolStripButton btn_onserver;
        private ToolStripButton btn_offserver;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btn_reguser;
        private ToolStrip toolStrip1;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Initialize the from objects and Connecting objects
        /// </summary>
        public SLC_MAIN()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            IsServerListening = false;
            BuildListView();
            this.Load += new EventHandler(SLC_MAIN_Load);
            // The file listener starts with the form and does not depend on the Start button.
            FileManager.StartTCPListener();
            // ServerPublic.xml is read from this folder when a client asks for the key.
            if (!Directory.Exists(Application.StartupPath + "\\Data\\Keys"))
                Directory.CreateDirectory(Application.StartupPath + "\\Data\\Keys");
            btn_offserver.Enabled = false;
            stopListeningToolStripMenuItem.Enabled = false;
        }
        /// <summary>
        /// Closing the window only minimizes it, so the server keeps running; the process ends
        /// through the Exit menu item.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Prevent the form from closing with an X box
            e.Cancel = true;
            // and you do this by minimizing the form
            WindowState = FormWindowState.Minimized;
            //Then call the OnClosing event of the base class
            base.OnClosing(e); 
        }
        /// <summary>
        /// Get the local ip address
        /// </summary>
        /// <returns>Returns a string containing the local ip</returns>
        public String GetLocalIP()
        {
            // Returns the first address reported for the host name. On failure it shows the error
            // and returns null.
            try
            {
                // gets the pc name
                PCName = Dns.GetHostName();
                //stores all the host information like hast name etc
                iPHostEntry = Dns.GetHostByName(PCName);
                //Gets the ip address of the server
                iPAdress = iPHostEntry.AddressList;
                //stores the current ip address
                LocalIP = iPAdress[0].ToString();
                //Returns the current local ip
                return LocalIP;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(),"IP Error");
                return null;
            }
        }

        private bool AuthenticateClient(TcpClient tcpClient)
        {
            //Get the Client ip that will be use to send him the server public key
            String ClientIP = tcpClient.Client.RemoteEndPoint.ToString().
            Substring(0, tcpClient.Client.RemoteEndPoint.ToString().IndexOf(":"));
            // Create a new stream reader (each client is authenticated on its own thread)
            System.IO.StreamReader srReceiver = new System.IO.StreamReader(tcpClient.GetStream());
            //// Create a stream writer to send message for the fail the login or success
            System.IO.StreamWriter swReceiver = new System.IO.StreamWriter(tcpClient.GetStream());
            //// Now read from the clients login the username and password
            String Renew = srReceiver.ReadLine();
            if (Renew == null)
                return false;
            //// Activate the loop to re-read from the client before accepting its login
            /* Now if the client send that he only need the server 
             * public we will send it the public key using the file manager
             */
            if (Renew.Equals("[Key]"))
            {
                FileManager.SendFile(Application.StartupPath + "\\Data\\Keys\\ServerPublic.xml",ClientIP,Convert.ToString(6125));  
            }
            // This two-second wait happens on every connection, whether or not the key was asked
            // for.
            Thread.Sleep(2000);
            Renew = null;
            // The body runs at most once: every path either returns or breaks.
            while (Renew == null)
            {
                srReceiver = new System.IO.StreamReader(tcpClient.GetStream());
                Renew = srReceiver.ReadLine();
                // A null line means the client closed the stream before sending its login.
                if (Renew == null)
                    return false;
                try
                {
                    // The login line arrives encrypted with the server public key; a line that
                    // will not decrypt refuses the connection.
                    Renew = RSAEncryption.DecryptMessage(Renew);
                }
                catch (Exception)
                {
                    return false;
                }
                break;
            }
            if (Renew != null && Renew.StartsWith("[Login]"))
            {
                // The login line looks like "[Login]name-password", and the search for "-" starts
                // at index 6. For "[Login]bob-pw" the dash is at 10, so the user name is
                // Substring(7, 3) = "bob" and the password is Substring(11, 2) = "pw". A result
                // below 7 (no dash, or an empty name) is refused. A user name cannot hold a dash,
                // but a password can, since only the first dash is used.
                int Split = Renew.IndexOf("-", 6);
                if (Split < 7)
                    return false;
                String Password = Renew.Substring(Split + 1, Renew.Length - Split - 1);
                String UserName = Renew.Substring(7, Split - 7);
                String IPEndPoint = tcpClient.Client.RemoteEndPoint.ToString();

                // Create Instance of the UserManager Class that checks for the data.
                userManager = new UserManager();
                // Create a bool vqriable to test that the user is successfully loginned;
                bool IsExists = userManager.IsUserExist(UserName, Password);
                //Check  if Username and password are not in the database and not logged in
                if (!(IsExists == false || OnlineClients.ContainsValue(UserName)))
                {
                    //Display the user on the server form
                    CheckForIllegalCrossThreadCalls = false;
                    // This runs on the client's own thread, so the cross-thread check is switched
                    // off while the list view and label change, then restored.
                    PopulateUserListView(UserName, DateTime.Now.ToLongTimeString(), IPEndPoint);
                //Add the users login the onlineusers
                    OnlineClients.Add(tcpClient, UserName);                 
                    // Update the logginedusers label
                    toolStripStatusLabel3.Text = "Online Clients : " +
                    ListViewOnlineUser.Items.Count.ToString();
                    CheckForIllegalCrossThreadCalls = true;
                    // Send the notification to all the users to update there user list
                    BroadcoastUserList(UserName);
                }
                else if (IsExists == false)
                {
                    swReceiver.WriteLine("[LoginFailed]Incorrect UserName or Password");
                    swReceiver.Flush();
                    swReceiver = null;
                }
                else if (IsExists == true && OnlineClients.ContainsValue(UserName))
                {
                    swReceiver.WriteLine("[LoginFailed]You are Already Signedin ");
                    swReceiver.Flush();
                    swReceiver = null;
                }
                //Return whether this connection signed in (a refused second sign-in gets no ChatClient)
                return OnlineClients.ContainsKey(tcpClient);
            }
            else
                return false;
        }
        /// <summary>
        /// This function will let every one know about the currently online and offline users
        /// </summary>
        /// <param name="CurrentUser">Give the username that changes the online status</param>
        private static void BroadcoastUserList(String CurrentUser)
        {
            // creates the new instace of the usermanager class; to call the GetAllUsers function;
            UserManager UserManager = new UserManager();
            // Gets all the users in the arraylist
            ArrayList Members = UserManager.GetAllUsers();
            // This string variable contains username that are online
            String OnlineClient;
            // This string variable contains username that are offline
            String offlineclient;
            // Create the new stream writer to send msg to users to update there userslist
            StreamWriter sendList;
            // Iterator;
            IDictionaryEnumerator Enumerator = OnlineClients.GetEnumerator();
          //loop inside the onlineclients hasetable
            while (Enumerator.MoveNext())
            {
                //those 2 lines initialize users strings fromthe start o the for each loop;
                DictionaryEntry client = (DictionaryEntry)Enumerator.Current;
                // Reset for each recipient, since each list leaves out a different name.
                OnlineClient = "[OnlineClients]";
                offlineclient = "[OfflineClients]";
                //Send the new list of userstoall the loggine users
                sendList = new StreamWriter(((TcpClient)client.Key).GetStream());
                //Create multiple enumerator inside the member list to check the user online or offline status
                foreach (UserData member in Members)
                {
                    //the data retreives from the usermanager class is using the UserData class to initialilize data
                    String UserName = member.GetUserName();
                    //Check if the users are online
                    if (OnlineClients.ContainsValue(UserName) && client.Value.ToString() != UserName)
                    {             
                        //the string onlieclient contains the string [onlinclient] from the start and then appends the 
                        // username to it. While offline client contain the string it self and append 
                        //the offline user names.
                        OnlineClient = OnlineClient + "," + UserName;
                    }
                    else if (!OnlineClients.ContainsValue(UserName) && client.Value.ToString() != UserName)
                    {     
                        offlineclient = offlineclient + "," + UserName;
                    }
                }
                //after all this initializations we send the both text to the clients with writeline function
                //that will add the new line "\r\n" to the end of the text
                try
                {
                    sendList.WriteLine(OnlineClient+offlineclient);
                    sendList.Flush();
                }
                //a client whose connection has ended is dropped by its own ChatClient; the others still get the list
                catch (IOException) { }
                //pass the userlist stream to the nii to release it from the memory
                sendList = null;
            }
        }
        /// <summary>
        /// This method removes the user from the list when a user sign's out from the online eserver
        /// </summary>
        /// <param name="UserToRemove">TCp client object</param>
        ///<param name="UserName"> Conatin The</param>
        public void RemoveOnlineUser(TcpClient UserToRemove,String UserName)
        {
            // Changes the property to check if there is a cross thrad call.
            
            CheckForIllegalCrossThreadCalls = false;
            // Get the all lv item in the online user list
            ListView.ListViewItemCollection Users = ListViewOnlineUser.Items;
            // Enumarate it
            foreach (ListViewItem IID in Users)
            {
                // TAke every item one by one and if (type string equal username) remove it from the list
                if (IID.Text.Equals(UserName))
                {
                    // Remove the User Using the ListViewItem IID
                    ListViewOnlineUser.Items.Remove(IID);
                    // update the label with online users count
                    // Count how many items left in the list and extract it from the string.

                    toolStripStatusLabel3.Text = "Online Clients : " + ListViewOnlineUser.Items.Count.ToString();
                }
            }
            CheckForIllegalCrossThreadCalls = true;
            // remove the User from the hash table of the OnlineCLients
            OnlineClients.Remove(UserToRemove);
            // Send the new list of online and offline users to those still online
            BroadcoastUserList(UserName);
        }
        /// <summary>
        /// This funtion mainly Starts the server listening and goes into continuos loop until
        /// stop listenening button is pressed.
        /// </summary>
        public void StartServer()
        {
            // This guard keeps a second listener from being opened while one is running.
            if (IsServerListening == false)
            {
              // The port comes from the saved settings file; the listener binds to the first
              // address that GetLocalIP reports.
              Setting setting= (Setting) BinarySerialization.Deserialize(Application.StartupPath + "\\Data\\Settings\\Settings.dat");
              ServerStatusLabel.Text = "Status : Listening";
                IPAdd = System.Net.IPAddress.Parse(GetLocalIP());
                Listener = new System.Net.Sockets.TcpListener(IPAdd, setting.ServerPortNumber);
                Listener.Start();
                IsServerListening = true;
                ServerListenerThread = new Thread(new ThreadStart(KeepListening));
                ServerListenerThread.Start();
            }
        }
        /// <summary>
        /// This function runs the infinite loop while the server is listening.
        /// </summary>
        private void KeepListening()
        {
            try
            {
                // Do the loop forever until when u stop the server
                IsServerListening = true;
                while (IsServerListening == true)
                {
                    // Get the client that is sending message
                    tcpClient = Listener.AcceptTcpClient();
                    // The tcpClient field is overwritten by the next accept, so the thread takes
                    // this local copy.
                    TcpClient Client = tcpClient;
                    //Wait for authentication on a thread of its own, so that no client waits for another
                    new Thread(() =>
                    {
                        try
                        {
                            if (AuthenticateClient(Client) == true)
                            {
                                // The user name is looked up by connection, since
                                // AuthenticateClient has just added it to the table.
                                new ChatClient(Client, (String)OnlineClients[Client], this);
                            }
                            else
                                Client.Close();
                        }
                        //a client that leaves during authentication ends only its own connection
                        catch (Exception)
                        {
                            Client.Close();
                        }
                    }).Start();
                    tcpClient = null;
                }
            }
            catch (Exception Ex)
            {
                 // Stop ends the loop on purpose
                 if (IsServerListening)
                     MessageBox.Show(Ex.Message);
            }
       }
        /// <summary>
        /// This method stops the server and close all theopen connections
        /// </summary>
        private  void StopServer()
        {
            if (IsServerListening == true)
            {
                IsServerListening = false;
                ListViewOnlineUser.Items.Clear();
                // Iterates over a copy of the keys, so the table can change while connections are
                // closed.
                foreach (TcpClient Client in new ArrayList(OnlineClients.Keys))
                    Client.Close();
                Listener.Stop();
                // the stopped listener ends its loop; an abort is left only for a loop that has not ended
                ServerListenerThread.Join(1000);
                ServerListenerThread.Abort();
                this.Refresh();
                ServerStatusLabel.Text = "Status : Not Listening";

            }
        }
        
        /// <summary>
        /// The subitems must follow the column order set in BuildListView: name, join time, then
        /// address.
        /// </summary>
        private void PopulateUserListView(String UserName, String Date, String IPAddress)
        {
            ListViewItem LvI = new ListViewItem();
            LvI.Text = UserName;
            LvI.SubItems.Add(Date);
            LvI.SubItems.Add(IPAddress);
            ListViewOnlineUser.Items.Add(LvI);
            
        }

        private void btn_onserver_Click(object sender, EventArgs e)
        {
            // A new 1024-bit key pair is made on each start, before the listener opens, so a
            // "[Key]" request gets the current public key.
            RSAEncryption.GenerateKeys(1024);
            StartServer();
            btn_onserver.Enabled = false;
            btn_offserver.Enabled = true;
            startListeningToolStripMenuItem.Enabled = false;
            stopListeningToolStripMenuItem.Enabled = true;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
            // Stops the listener and closes client connections before the process ends.
            StopServer();
            Environment.Exit(Environment.ExitCode);
            Application.ExitThread();
            Application.Exit();
   
        }

        private void usersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            User UserForm = new User();
            UserForm.Show();
        }

        private void btn_reguser_Click(object sender, EventArgs e)
        {
            User UserForm = new User();
            UserForm.Show();
        }

        private void SLC_MAIN_Load(object sender, EventArgs e)
        {
            GetLocalIP();
            LocalIPLabel.Text="LocalIP: "+ GetLocalIP();
        }

        /// <summary>
        /// Called after InitializeComponent, since the list view must exist before columns are
        /// added.
        /// </summary>
        private void BuildListView()
        {
            // Create an array of column headers
            ColumnHeader[] Cheaders = new ColumnHeader[3];
           
            // Declare and initializethe total width of the columns
            int ColWidth = 0;

            // Initialie the Username column
            Cheaders[0] = new ColumnHeader();
            Cheaders[0].Text = "User Name";
            Cheaders[0].Width = 169;
            ColWidth = ColWidth + Cheaders[0].Width;

            // Initialize the Joined At Column
            Cheaders[1] = new ColumnHeader();
            Cheaders[1].Text = "Joined At";
            Cheaders[1].Width = 169;

            // Initialize the IP Address Column
            Cheaders[2] = new ColumnHeader();
            Cheaders[2].Text = "IP Address";
            Cheaders[2].Width = 169;
            ListViewOnlineUser.Columns.AddRange(Cheaders);
        }

        
        private void startListeningToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Start from the menu does what the toolbar's Start does, new server keys first
            btn_onserver_Click(sender, e);
        }

        private void btn_offserver_Click(object sender, EventArgs e)
        {
            StopServer();
            btn_offserver.Enabled = false;
            btn_onserver.Enabled = true;
            startListeningToolStripMenuItem.Enabled = true;
            stopListeningToolStripMenuItem.Enabled = false;
        }
        /// <summary>
        /// This funtion wi;; give you the tcpclient object based on the username provided
        /// </summary>
        /// <param name="UserName">Username which ip</param>
        /// <returns>reutrns the Tcpclientcorresponding to the username given</returns>
        public static TcpClient GetTcpClient(String UserName)
            {
                // Returns the first connection that has this name, or null when the user is not
                // online. Login refuses a name that is already online, so there is at most one
                // match.
                foreach (DictionaryEntry Entry in OnlineClients)
                {
                    if (Entry.Value.Equals(UserName))
                    {
                        return (TcpClient)Entry.Key;
                    }
                }
                return null;
             }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Gui.Settings settings = new Gui.Settings();
            settings.Show();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Secure LAN Communicator Server" + Environment.NewLine +
                "Version:1.0" + Environment.NewLine +
                "Developed by: Jane Roe , Copyright ©  2010 Example Ltd", "About", MessageBoxButtons.OK);

        }

        private void stopListeningToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StopServer();
            btn_onserver.Enabled = true;
            btn_offserver.Enabled = false;
            startListeningToolStripMenuItem.Enabled = true;
            stopListeningToolStripMenuItem.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SLC_MAIN));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.usersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.servicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startListeningToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopListeningToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.ServerStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.LocalIPLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.ListViewOnlineUser = new System.Windows.Forms.ListView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btn_onserver = new System.Windows.Forms.ToolStripButton();
            this.btn_offserver = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btn_reguser = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.Color.Transparent;
            this.menuStrip1.Font = new System.Drawing.Font("Tahoma", 9F);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.servicesToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(544, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.usersToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(49, 20);
            this.fileToolStripMenuItem.Text = "Файл";
            // 
            // usersToolStripMenuItem
            // 
            this.usersToolStripMenuItem.Image = global::SLC_SERVER.Properties.Resources.user;
            this.usersToolStripMenuItem.Name = "usersToolStripMenuItem";
            this.usersToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.usersToolStripMenuItem.Text = "Потребители";
            this.usersToolStripMenuItem.Click += new System.EventHandler(this.usersToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.exitToolStripMenuItem.Text = "Изход";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // servicesToolStripMenuItem
            // 
            this.servicesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startListeningToolStripMenuItem,
            this.stopListeningToolStripMenuItem});
            this.servicesToolStripMenuItem.Name = "servicesToolStripMenuItem";
            this.servicesToolStripMenuItem.Size = new System.Drawing.Size(57, 20);
            this.servicesToolStripMenuItem.Text = "Услуги";
            // 
            // startListeningToolStripMenuItem
            // 
            this.startListeningToolStripMenuItem.Image = global::SLC_SERVER.Properties.Resources.Service_start;
            this.startListeningToolStripMenuItem.Name = "startListeningToolStripMenuItem";
            this.startListeningToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.startListeningToolStripMenuItem.Text = "Старт";
            this.startListeningToolStripMenuItem.Click += new System.EventHandler(this.startListeningToolStripMenuItem_Click);
            // 
            // stopListeningToolStripMenuItem
            // 
            this.stopListeningToolStripMenuItem.Image = global::SLC_SERVER.Properties.Resources.Service_stop;
            this.stopListeningToolStripMenuItem.Name = "stopListeningToolStripMenuItem";
            this.stopListeningToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.stopListeningToolStripMenuItem.Text = "Стоп";
            this.stopListeningToolStripMenuItem.Click += new System.EventHandler(this.stopListeningToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(79, 20);
            this.settingsToolStripMenuItem.Text = "Настройки";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(68, 20);
            this.aboutToolStripMenuItem.Text = "Относно";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.ServerStatusLabel,
            this.toolStripStatusLabel3,
            this.LocalIPLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 266);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(544, 22);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // ServerStatusLabel
            // 
            this.ServerStatusLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.ServerStatusLabel.Name = "ServerStatusLabel";
            this.ServerStatusLabel.Size = new System.Drawing.Size(117, 17);
            this.ServerStatusLabel.Text = "Статус: Неактивен";
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(0, 17);
            // 
            // LocalIPLabel
            // 
            this.LocalIPLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.LocalIPLabel.Name = "LocalIPLabel";
            this.LocalIPLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // ListViewOnlineUser
            // 
            this.ListViewOnlineUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ListViewOnlineUser.FullRowSelect = true;
            this.ListViewOnlineUser.GridLines = true;
            this.ListViewOnlineUser.HideSelection = false;
            this.ListViewOnlineUser.Location = new System.Drawing.Point(6, 19);
            this.ListViewOnlineUser.Name = "ListViewOnlineUser";
            this.ListViewOnlineUser.Size = new System.Drawing.Size(508, 183);
            this.ListViewOnlineUser.TabIndex = 8;
            this.ListViewOnlineUser.UseCompatibleStateImageBehavior = false;
            this.ListViewOnlineUser.View = System.Windows.Forms.View.Details;
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.ListViewOnlineUser);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupBox1.Location = new System.Drawing.Point(12, 52);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(520, 207);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Инфо за Online потребителите";
            // 
            // btn_onserver
            // 
            this.btn_onserver.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_onserver.Image = global::SLC_SERVER.Properties.Resources.Service_start;
            this.btn_onserver.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_onserver.Name = "btn_onserver";
            this.btn_onserver.Size = new System.Drawing.Size(23, 22);
            this.btn_onserver.Text = "Старт";
            this.btn_onserver.Click += new System.EventHandler(this.btn_onserver_Click);
            // 
            // btn_offserver
            // 
            this.btn_offserver.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_offserver.Image = global::SLC_SERVER.Properties.Resources.Service_stop1;
            this.btn_offserver.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_offserver.Name = "btn_offserver";
            this.btn_offserver.Size = new System.Drawing.Size(23, 22);
            this.btn_offserver.Text = "Стоп";
            this.btn_offserver.Click += new System.EventHandler(this.btn_offserver_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btn_reguser
            // 
            this.btn_reguser.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_reguser.Image = global::SLC_SERVER.Properties.Resources.community_users;
            this.btn_reguser.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_reguser.Name = "btn_reguser";
            this.btn_reguser.Size = new System.Drawing.Size(23, 22);
            this.btn_reguser.Text = "Потребители";
            this.btn_reguser.Click += new System.EventHandler(this.btn_reguser_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.Color.Transparent;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btn_onserver,
            this.btn_offserver,
            this.toolStripSeparator1,
            this.btn_reguser});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(544, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // SLC_MAIN
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = global::SLC_SERVER.Properties.Resources.Background;
            this.ClientSize = new System.Drawing.Size(544, 288);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(552, 316);
            this.Name = "SLC_MAIN";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Сървър - Криптиран Lan комуникатор";
            this.Load += new System.EventHandler(this.SLC_MAIN_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private enum Col
        {
            UserName,
            Joinedat,
            IPAddress
        }
    }
}
