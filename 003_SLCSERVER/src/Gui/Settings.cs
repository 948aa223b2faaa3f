/*
 * Lets the user choose the server port, from 1 to 65535, and stores it as a serialized Setting
 * object. The constructor loads a saved port over the default of 6120 set in InitializeComponent.
 * Save writes a new Setting, then closes the dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SLC_SERVER.Settings;

namespace SLC_SERVER.Gui
{
    /// <summary>
    /// Sets the server port and saves it to Data\Settings\Settings.dat
    /// </summary>
    class Settings : System.Windows.Forms.Form
    {
        private string SettingsFile = Application.StartupPath + "\\Data\\Settings\\Settings.dat";
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.NumericUpDown numPort;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;

        public Settings()
        {
            InitializeComponent();
            // With no saved file, the control keeps the 6120 given in InitializeComponent, so the
            // dialog always shows a port.
            if (File.Exists(SettingsFile))
                numPort.Value = ((Setting)BinarySerialization.Deserialize(SettingsFile)).ServerPortNumber;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Setting setting = new Setting();
            // The cast to int cannot overflow because numPort is limited to 1..65535.
            setting.ServerPortNumber = (int)numPort.Value;
            // Serialize opens the file with FileMode.Create, which makes the file but not its
            // folder, so Data\Settings is created first. CreateDirectory does nothing if the
            // folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            BinarySerialization.Serialize(SettingsFile, setting);
            Close();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblPort = new System.Windows.Forms.Label();
            this.numPort = new System.Windows.Forms.NumericUpDown();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
            this.SuspendLayout();
            // 
            // lblPort
            // 
            this.lblPort.Location = new System.Drawing.Point(12, 15);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(120, 20);
            this.lblPort.Text = "Порт на сървъра:";
            // 
            // numPort
            // 
            this.numPort.Location = new System.Drawing.Point(135, 12);
            this.numPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numPort.Name = "numPort";
            this.numPort.Size = new System.Drawing.Size(100, 20);
            this.numPort.TabIndex = 0;
            this.numPort.Value = new decimal(new int[] { 6120, 0, 0, 0 });
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(79, 45);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Запис";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(160, 45);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Отказ";
            this.btnCancel.Click += new System.EventHandler((s, e) => Close());
            // 
            // Settings
            // 
            this.AcceptButton = this.btnSave;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(249, 80);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.numPort);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Settings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Настройки";
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
