/*
 * "Saving..." notice with no control box or taskbar button. StartPosition is Manual, so it opens
 * at whatever Location is set, and notifyClose closes it.
 */
using System;
using System.Windows.Forms;

namespace UserManagementTool
{
    /// <summary>
    /// Shown modeless while a save runs; notifyClose ends it.
    /// </summary>
    public class SaveDataForm : Form
    {
        public SaveDataForm()
        {
            InitializeComponent();
        }

        public void notifyClose()
        {
            this.Close();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(12, 20);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(276, 20);
            this.messageLabel.Text = "Saving...";
            this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SaveDataForm
            // 
            this.ClientSize = new System.Drawing.Size(300, 60);
            this.ControlBox = false;
            this.Controls.Add(this.messageLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SaveDataForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "User Management Tool";
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Label messageLabel;
    }
}
