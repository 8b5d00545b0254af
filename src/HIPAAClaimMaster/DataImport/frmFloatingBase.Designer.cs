using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HIPAAClaimMaster.DataImport
{
    partial class frmFloatingBase
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( Boolean disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmDefaultValue = new System.Windows.Forms.ComboBox();
            this.lblDefaultProperties = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cmDefaultValue
            // 
            this.cmDefaultValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmDefaultValue.FormattingEnabled = true;
            this.cmDefaultValue.Location = new System.Drawing.Point(15, 28);
            this.cmDefaultValue.Name = "cmDefaultValue";
            this.cmDefaultValue.Size = new System.Drawing.Size(375, 23);
            this.cmDefaultValue.TabIndex = 31;
            // 
            // lblDefaultProperties
            // 
            this.lblDefaultProperties.AutoSize = true;
            this.lblDefaultProperties.BackColor = System.Drawing.SystemColors.Control;
            this.lblDefaultProperties.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblDefaultProperties.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblDefaultProperties.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDefaultProperties.Location = new System.Drawing.Point(12, 9);
            this.lblDefaultProperties.Name = "lblDefaultProperties";
            this.lblDefaultProperties.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblDefaultProperties.Size = new System.Drawing.Size(88, 16);
            this.lblDefaultProperties.TabIndex = 32;
            this.lblDefaultProperties.Text = "Default Value";
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.SystemColors.Control;
            this.btnClose.Location = new System.Drawing.Point(315, 57);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 33;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.SystemColors.Control;
            this.btnSave.Location = new System.Drawing.Point(234, 57);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 34;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // frmFloatingBase
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(416, 91);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblDefaultProperties);
            this.Controls.Add(this.cmDefaultValue);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmFloatingBase";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DefaultValuePopup";
            this.Load += new System.EventHandler(this.frmFloatingBase_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private ComboBox cmDefaultValue;
        private Label lblDefaultProperties;
        private Button btnClose;
        private Button btnSave;
    }
}
