/*
 * A modal dialog that turns the master password into a 32-byte key and 16-byte IV, then a 24-byte
 * key and 8-byte IV, read through the four properties after OK. Cancel derives nothing, and Clear
 * and the static ClearString pair overwrite memory with zeros.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace passkeep
{
	/// <summary>
	/// Asks for the master password and derives from it the keys and IVs of the data file.
	/// </summary>
	internal sealed class CheckPass : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPass;
		private System.Windows.Forms.TextBox txtPass;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		// Fixed salt, so that the same password gives the same keys every time
		private static readonly byte [] salt = { 0x70, 0x61, 0x73, 0x73, 0x6b, 0x65, 0x65, 0x70, 0x2d, 0x73, 0x61, 0x6c, 0x74, 0x2d, 0x76, 0x31 };

		private byte [] keyRij = new byte [32];
		private byte [] ivRij = new byte [16];
		private byte [] key3des = new byte [24];
		private byte [] iv3des = new byte [8];

		internal CheckPass()
		{
			InitializeComponent();
		}

		internal byte [] KeyRij { get { return keyRij; } }
		internal byte [] IVRij { get { return ivRij; } }
		internal byte [] Key3des { get { return key3des; } }
		internal byte [] IV3des { get { return iv3des; } }

		/// <summary>
		/// Zeroes the keys and IVs.
		/// </summary>
		internal void Clear ()
		{
			// Clears the arrays the properties return now, so a caller holding those same
			// references sees them zeroed too.
			Array.Clear (keyRij, 0, keyRij.Length);
			Array.Clear (ivRij, 0, ivRij.Length);
			Array.Clear (key3des, 0, key3des.Length);
			Array.Clear (iv3des, 0, iv3des.Length);
		}

		/// <summary>
		/// Overwrites the characters of the string in place.
		/// </summary>
		internal static void ClearString (string str)
		{
			if (str == null || str.Length == 0)
				return;
			// Pinning stops the GC from moving the string while its raw address is in use; each
			// UTF-16 char takes two bytes.
			GCHandle handle = GCHandle.Alloc (str, GCHandleType.Pinned);
			try
			{
				ClearString (handle.AddrOfPinnedObject (), str.Length * sizeof (char));
			}
			finally
			{
				handle.Free ();
			}
		}

		/// <summary>
		/// Zeroes the given number of bytes of unmanaged memory.
		/// </summary>
		internal static void ClearString (IntPtr ptr, int bytes)
		{
			// A new byte array starts as all zeros, so copying it over the region clears it.
			Marshal.Copy (new byte [bytes], 0, ptr, bytes);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Uses 10000 iterations; each GetBytes call continues one output stream, so the four
			// values are successive slices, 80 bytes in all.
			Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes (txtPass.Text, salt, 10000);
			keyRij = derive.GetBytes (keyRij.Length);
			ivRij = derive.GetBytes (ivRij.Length);
			key3des = derive.GetBytes (key3des.Length);
			iv3des = derive.GetBytes (iv3des.Length);
			derive.Reset ();
			// Empties the box so the typed password is not left in the control.
			txtPass.Text = "";
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblPass = new System.Windows.Forms.Label();
			this.txtPass = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblPass
			// 
			this.lblPass.Location = new System.Drawing.Point(12, 15);
			this.lblPass.Name = "lblPass";
			this.lblPass.Size = new System.Drawing.Size(96, 20);
			this.lblPass.Text = "&Главна парола:";
			// 
			// txtPass
			// 
			this.txtPass.Location = new System.Drawing.Point(112, 12);
			this.txtPass.Name = "txtPass";
			this.txtPass.PasswordChar = '*';
			this.txtPass.Size = new System.Drawing.Size(150, 20);
			this.txtPass.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(112, 45);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(190, 45);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Отказ";
			// 
			// CheckPass
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(276, 80);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                    this.lblPass,
                                                                    this.txtPass,
                                                                    this.btnOK,
                                                                    this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CheckPass";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Главна парола";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
