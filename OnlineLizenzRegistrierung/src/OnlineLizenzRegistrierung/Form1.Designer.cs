namespace OnlineLizenzRegistrierung
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.btnRegister = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.txtEntitlementID = new System.Windows.Forms.TextBox();
            this.lblEntitlementID = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.Button();
            this.txtEntitlementID_old = new System.Windows.Forms.TextBox();
            this.lblEntitlementID_old = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnRegister
            // 
            this.btnRegister.Location = new System.Drawing.Point(15, 51);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(101, 23);
            this.btnRegister.TabIndex = 5;
            this.btnRegister.Text = "Registrieren";
            this.btnRegister.UseVisualStyleBackColor = true;
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(134, 56);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(11, 13);
            this.lblStatus.TabIndex = 6;
            this.lblStatus.Text = "-";
            // 
            // txtEntitlementID
            // 
            this.txtEntitlementID.Location = new System.Drawing.Point(137, 10);
            this.txtEntitlementID.MaxLength = 50;
            this.txtEntitlementID.Name = "txtEntitlementID";
            this.txtEntitlementID.Size = new System.Drawing.Size(256, 20);
            this.txtEntitlementID.TabIndex = 4;
            this.txtEntitlementID.WordWrap = false;
            // 
            // lblEntitlementID
            // 
            this.lblEntitlementID.AutoSize = true;
            this.lblEntitlementID.Location = new System.Drawing.Point(12, 13);
            this.lblEntitlementID.Name = "lblEntitlementID";
            this.lblEntitlementID.Size = new System.Drawing.Size(94, 13);
            this.lblEntitlementID.TabIndex = 3;
            this.lblEntitlementID.Text = "Lizenzschlüssel ID";
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(163, 76);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(101, 23);
            this.btnExit.TabIndex = 7;
            this.btnExit.Text = "Beenden";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Visible = false;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // txtEntitlementID_old
            // 
            this.txtEntitlementID_old.Location = new System.Drawing.Point(137, 32);
            this.txtEntitlementID_old.MaxLength = 50;
            this.txtEntitlementID_old.Name = "txtEntitlementID_old";
            this.txtEntitlementID_old.Size = new System.Drawing.Size(256, 20);
            this.txtEntitlementID_old.TabIndex = 9;
            this.txtEntitlementID_old.Visible = false;
            this.txtEntitlementID_old.WordWrap = false;
            // 
            // lblEntitlementID_old
            // 
            this.lblEntitlementID_old.AutoSize = true;
            this.lblEntitlementID_old.Location = new System.Drawing.Point(12, 35);
            this.lblEntitlementID_old.Name = "lblEntitlementID_old";
            this.lblEntitlementID_old.Size = new System.Drawing.Size(114, 13);
            this.lblEntitlementID_old.TabIndex = 8;
            this.lblEntitlementID_old.Text = "alte Lizenzschlüssel ID";
            this.lblEntitlementID_old.Visible = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(425, 108);
            this.Controls.Add(this.txtEntitlementID_old);
            this.Controls.Add(this.lblEntitlementID_old);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.txtEntitlementID);
            this.Controls.Add(this.lblEntitlementID);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnRegister);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Online-Lizenz Registrierung";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnRegister;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.TextBox txtEntitlementID;
        private System.Windows.Forms.Label lblEntitlementID;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.TextBox txtEntitlementID_old;
        private System.Windows.Forms.Label lblEntitlementID_old;
    }
}
