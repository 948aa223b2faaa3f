/*
 * Maintains the registered users through one UserManager, created with the form. Add builds a
 * UserData from the three text boxes and stamps it with the current local time. Delete removes
 * every selected row by user name. After each change, SaveData runs before the list view is
 * rebuilt from GetAllUsers, so the view shows what was stored.
 */
using System;
using System.Windows.Forms;
using SLC_SERVER.Users;

namespace SLC_SERVER.Gui
{
    /// <summary>
    /// Lists, adds and deletes the registered users (Data\users.dat through the UserManager)
    /// </summary>
    class User : System.Windows.Forms.Form
    {
        private UserManager userManager;
        private System.Windows.Forms.ListView ListViewUsers;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblIPAddress;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtIPAddress;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnDelete;

        public User()
        {
            InitializeComponent();
            userManager = new UserManager();
            PopulateUsers();
        }

        private void PopulateUsers()
        {
            // Clearing first makes each call a full rebuild, so refreshing after Add or Delete
            // never duplicates rows.
            ListViewUsers.Items.Clear();
            foreach (UserData userData in userManager.GetAllUsers())
            {
                ListViewItem LvI = new ListViewItem(userData.GetUserName());
                LvI.SubItems.Add(userData.GetIPAddress());
                LvI.SubItems.Add(userData.GetRegisteredDate());
                ListViewUsers.Items.Add(LvI);
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            UserData userData = new UserData();
            userData.SetAllUserData(txtUserName.Text, txtPassword.Text, txtIPAddress.Text, DateTime.Now.ToString());
            // Only when AddUser returns true does the form save, refresh and empty the boxes;
            // otherwise the typed text stays in them.
            if (userManager.AddUser(userData))
            {
                userManager.SaveData();
                PopulateUsers();
                txtUserName.Text = txtPassword.Text = txtIPAddress.Text = "";
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // LvI.Text is the first column, the user name, so deletion is by name. With nothing
            // selected, the loop does nothing, but SaveData and the refresh still run.
            foreach (ListViewItem LvI in ListViewUsers.SelectedItems)
                userManager.DeleteUser(LvI.Text);
            userManager.SaveData();
            PopulateUsers();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.ListViewUsers = new System.Windows.Forms.ListView();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblIPAddress = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtIPAddress = new System.Windows.Forms.TextBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ListViewUsers
            // 
            this.ListViewUsers.Columns.Add("User Name", 130);
            this.ListViewUsers.Columns.Add("IP Address", 120);
            this.ListViewUsers.Columns.Add("Registered", 150);
            this.ListViewUsers.FullRowSelect = true;
            this.ListViewUsers.GridLines = true;
            this.ListViewUsers.HideSelection = false;
            this.ListViewUsers.Location = new System.Drawing.Point(12, 12);
            this.ListViewUsers.Name = "ListViewUsers";
            this.ListViewUsers.Size = new System.Drawing.Size(420, 180);
            this.ListViewUsers.TabIndex = 0;
            this.ListViewUsers.View = System.Windows.Forms.View.Details;
            // 
            // lblUserName
            // 
            this.lblUserName.Location = new System.Drawing.Point(12, 205);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(90, 20);
            this.lblUserName.Text = "Потребител:";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(105, 202);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(200, 20);
            this.txtUserName.TabIndex = 1;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(12, 231);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(90, 20);
            this.lblPassword.Text = "Парола:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(105, 228);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(200, 20);
            this.txtPassword.TabIndex = 2;
            // 
            // lblIPAddress
            // 
            this.lblIPAddress.Location = new System.Drawing.Point(12, 257);
            this.lblIPAddress.Name = "lblIPAddress";
            this.lblIPAddress.Size = new System.Drawing.Size(90, 20);
            this.lblIPAddress.Text = "IP адрес:";
            // 
            // txtIPAddress
            // 
            this.txtIPAddress.Location = new System.Drawing.Point(105, 254);
            this.txtIPAddress.Name = "txtIPAddress";
            this.txtIPAddress.Size = new System.Drawing.Size(200, 20);
            this.txtIPAddress.TabIndex = 3;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(320, 200);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(112, 23);
            this.btnAdd.TabIndex = 4;
            this.btnAdd.Text = "Добави";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(320, 252);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(112, 23);
            this.btnDelete.TabIndex = 5;
            this.btnDelete.Text = "Изтрий";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // User
            // 
            this.AcceptButton = this.btnAdd;
            this.ClientSize = new System.Drawing.Size(444, 288);
            this.Controls.Add(this.ListViewUsers);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblIPAddress);
            this.Controls.Add(this.txtIPAddress);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnDelete);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "User";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Потребители";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
