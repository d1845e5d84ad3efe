/*
 * One-button notice centred on its parent; Enter or OK closes it with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace UserManagementTool
{
    /// <summary>
    /// Shows one message with an OK button.
    /// </summary>
    public class MessageDialog : Form
    {
        public MessageDialog(string message)
        {
            InitializeComponent();
            // Set after InitializeComponent, which creates the label.
            this.messageLabel.Text = message;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.okBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(12, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(336, 60);
            // 
            // okBtn
            // 
            this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okBtn.Location = new System.Drawing.Point(273, 80);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 25);
            this.okBtn.Text = "OK";
            // 
            // MessageDialog
            // 
            this.AcceptButton = this.okBtn;
            this.ClientSize = new System.Drawing.Size(360, 117);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.okBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "User Management Tool";
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Button okBtn;
    }
}
