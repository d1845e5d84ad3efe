/*
 * Yes/no dialog centred on its parent: Enter picks Yes and Escape picks No, as they are its accept
 * and cancel buttons.
 */
using System;
using System.Windows.Forms;

namespace UserManagementTool
{
    /// <summary>
    /// Asks one question; ShowDialog ends with DialogResult.Yes or DialogResult.No.
    /// </summary>
    public class ConfirmDialog : Form
    {
        public ConfirmDialog(string message)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the label.
            this.messageLabel.Text = message;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.yesBtn = new System.Windows.Forms.Button();
            this.noBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(12, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(336, 60);
            // 
            // yesBtn
            // 
            this.yesBtn.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.yesBtn.Location = new System.Drawing.Point(192, 80);
            this.yesBtn.Name = "yesBtn";
            this.yesBtn.Size = new System.Drawing.Size(75, 25);
            this.yesBtn.Text = "Yes";
            // 
            // noBtn
            // 
            this.noBtn.DialogResult = System.Windows.Forms.DialogResult.No;
            this.noBtn.Location = new System.Drawing.Point(273, 80);
            this.noBtn.Name = "noBtn";
            this.noBtn.Size = new System.Drawing.Size(75, 25);
            this.noBtn.Text = "No";
            // 
            // ConfirmDialog
            // 
            this.AcceptButton = this.yesBtn;
            this.CancelButton = this.noBtn;
            this.ClientSize = new System.Drawing.Size(360, 117);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.yesBtn);
            this.Controls.Add(this.noBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ConfirmDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "User Management Tool";
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Button yesBtn;
        private System.Windows.Forms.Button noBtn;
    }
}
