/*
 * A fixed-size dialog that shows the program's name over the running assembly's version; its one
 * OK button also answers Enter and Esc.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace passkeep
{
	/// <summary>
	/// Shows the program's name and version.
	/// </summary>
	internal sealed class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Button btnOK;

		internal About()
		{
			InitializeComponent();
			// The version is read from the assembly at run time, so the text follows the build.
			lblName.Text = "Пазач на паролите Ви" + Environment.NewLine + "Версия " + Assembly.GetExecutingAssembly ().GetName ().Version;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(12, 12);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(220, 40);
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(86, 60);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			// 
			// About
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(244, 95);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                    this.lblName,
                                                                    this.btnOK});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Относно";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
