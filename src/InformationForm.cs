/*
 * Read-only summary dialog. The constructor builds all the text once: header settings first, then
 * one "name: level" line per row of the group column's DataSource table. It puts the text in a
 * scrolling box with a Close button.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace UserManagementTool
{
    /// <summary>
    /// Shows the opened file's header settings and, from the group column's DataSource table,
    /// each group's name and security level.
    /// </summary>
    public class InformationForm : Form
    {
        public InformationForm(MainForm.Header header, DataGridViewComboBoxColumn groups)
        {
            InitializeComponent();

            StringBuilder text = new StringBuilder();
            text.AppendLine("Download level: " + header.downloadLevel);
            text.AppendLine("Password management: " + header.enablePasswordManagement);
            text.AppendLine("Password strength check: " + header.enablePasswordStrength);
            text.AppendLine("Minimum password length: " + header.passwordMinLength);
            text.AppendLine("Complex password: " + header.isComplexPassword);
            text.AppendLine();
            text.AppendLine("Groups (name: security level)");
            // The column's DataSource must be a DataTable with display and security_level columns;
            // any other source type makes this cast throw.
            foreach (DataRow row in ((DataTable)groups.DataSource).Rows)
            {
                // A row with display Administrator and security_level 3 gives the line
                // "Administrator: 3".
                text.AppendLine(row["display"] + ": " + row["security_level"]);
            }
            this.informationBox.Text = text.ToString();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.informationBox = new System.Windows.Forms.TextBox();
            this.closeBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // informationBox
            // 
            this.informationBox.Location = new System.Drawing.Point(12, 12);
            this.informationBox.Multiline = true;
            this.informationBox.Name = "informationBox";
            this.informationBox.ReadOnly = true;
            this.informationBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.informationBox.TabStop = false;
            this.informationBox.Size = new System.Drawing.Size(336, 220);
            // 
            // closeBtn
            // 
            this.closeBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeBtn.Location = new System.Drawing.Point(273, 240);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Size = new System.Drawing.Size(75, 25);
            this.closeBtn.Text = "Close";
            // 
            // InformationForm
            // 
            this.AcceptButton = this.closeBtn;
            this.CancelButton = this.closeBtn;
            this.ClientSize = new System.Drawing.Size(360, 277);
            this.Controls.Add(this.informationBox);
            this.Controls.Add(this.closeBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InformationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Information";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.TextBox informationBox;
        private System.Windows.Forms.Button closeBtn;
    }
}
