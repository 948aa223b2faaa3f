/*
 * A modal dialog whose three boxes the caller reads through TxtID, User and Password once it
 * returns. OK and Cancel only set the dialog result, mapped to Enter and Esc, and Clear lets the
 * same instance be shown again empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace passkeep
{
	/// <summary>
	/// Asks for the service ID, the user name and the password of a new or replaced entry.
	/// </summary>
	internal sealed class AddNew : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblID;
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.Label lblPass;
		private System.Windows.Forms.TextBox txtID;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.TextBox txtPass;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		internal AddNew()
		{
			InitializeComponent();
		}

		internal string TxtID { get { return txtID.Text; } }
		internal string User { get { return txtUser.Text; } }
		/// <summary>
		/// The asterisks mask the box on screen only; this property returns the plain typed text.
		/// </summary>
		internal string Password { get { return txtPass.Text; } }

		/// <summary>
		/// Empties the boxes.
		/// </summary>
		internal void Clear ()
		{
			// The password box is emptied too, so a reused dialog never shows the previous entry.
			txtID.Text = "";
			txtUser.Text = "";
			txtPass.Text = "";
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblID = new System.Windows.Forms.Label();
			this.lblUser = new System.Windows.Forms.Label();
			this.lblPass = new System.Windows.Forms.Label();
			this.txtID = new System.Windows.Forms.TextBox();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.txtPass = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblID
			// 
			this.lblID.Location = new System.Drawing.Point(12, 15);
			this.lblID.Name = "lblID";
			this.lblID.Size = new System.Drawing.Size(80, 20);
			this.lblID.Text = "&Услуга:";
			// 
			// txtID
			// 
			this.txtID.Location = new System.Drawing.Point(96, 12);
			this.txtID.Name = "txtID";
			this.txtID.Size = new System.Drawing.Size(150, 20);
			this.txtID.TabIndex = 0;
			// 
			// lblUser
			// 
			this.lblUser.Location = new System.Drawing.Point(12, 41);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(80, 20);
			this.lblUser.Text = "&Потребител:";
			// 
			// txtUser
			// 
			this.txtUser.Location = new System.Drawing.Point(96, 38);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(150, 20);
			this.txtUser.TabIndex = 1;
			// 
			// lblPass
			// 
			this.lblPass.Location = new System.Drawing.Point(12, 67);
			this.lblPass.Name = "lblPass";
			this.lblPass.Size = new System.Drawing.Size(80, 20);
			this.lblPass.Text = "П&арола:";
			// 
			// txtPass
			// 
			this.txtPass.Location = new System.Drawing.Point(96, 64);
			this.txtPass.Name = "txtPass";
			this.txtPass.PasswordChar = '*';
			this.txtPass.Size = new System.Drawing.Size(150, 20);
			this.txtPass.TabIndex = 2;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(96, 97);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(174, 97);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Отказ";
			// 
			// AddNew
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(260, 132);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                    this.lblID,
                                                                    this.txtID,
                                                                    this.lblUser,
                                                                    this.txtUser,
                                                                    this.lblPass,
                                                                    this.txtPass,
                                                                    this.btnOK,
                                                                    this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddNew";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Добави/Замени";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
