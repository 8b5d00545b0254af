/*
 * Windows Forms dialog that lets the user pick an .xlsx or .csv file, runs Import834 on it with
 * the two checkbox options, and shows either the success and failure counts or the returned error.
 * Browse fills the read-only path box, and Go reads that path and the checkboxes. The result panel
 * stays hidden until an import returns an empty error message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using HIPAABase.Messages;
using HIPAAEnrollmentMaster.Classes;

namespace HIPAAEnrollmentMaster.DataImport
{
    public class Frm834ExcelImport : Form
    {
        private System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private CheckBox chkHasSingleSheet;
        private Label label1;
        private Button btnBrowser;
        private TextBox txtFilePath;
        private Button btnGo;
        private Button btnCancel;
        private CheckBox chkValidateData;
        private GroupBox GBClaimInfo;
        private Label lblImportFailClaims;
        private Label label7;
        private Label lblImportedClaims;
        private Label lblImportFileName;
        private Label label5;
        private Label label2;

        public Frm834ExcelImport()
        {
            InitializeComponent();
        }
        private void Frm834ExcelImport_Load(object sender, EventArgs e)
        {
        }
        private void BtnBrowser_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "Excel files (*.xlsx)|*.xlsx|CSV (Comma delimited)|*.csv"
            };
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                txtFilePath.Text = ofd.FileName;
                // The single-sheet checkbox is hidden when a .csv is chosen, but BtnGo_Click still
                // passes its Checked value to the import.
                chkHasSingleSheet.Visible = (Path.GetExtension(txtFilePath.Text).ToLower() != ".csv");
            }
            ofd.Dispose();
        }
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void BtnGo_Click(object sender, EventArgs e)
        {
            // Results from an earlier run are hidden first, so an empty path or a failed import
            // never leaves old counts on screen.
            GBClaimInfo.Visible = false;
            if (string.IsNullOrEmpty(txtFilePath.Text))
            {
                HIPAAMessageBox.ShowWarning("Please select file to import", "Import");
                return;
            }

            Import834 i834 = new Import834();
            string errorMessage;
            // A null or empty errorMessage counts as success. The two trailing true arguments are
            // the same on every call from this form.
            i834.ImportData(txtFilePath.Text, chkHasSingleSheet.Checked, chkValidateData.Checked, true, true, out errorMessage);
            if (string.IsNullOrEmpty(errorMessage))
            {
                // InitializeComponent starts both count labels with Visible false, so a successful
                // run must turn them on explicitly.
                lblImportFailClaims.Visible = true;
                lblImportedClaims.Visible = true;
                lblImportFileName.Visible = true;
                lblImportedClaims.Text = i834.TotalNoOfSuccessClaims.ToString();
                lblImportFailClaims.Text = i834.TotalNoOfFailClaims.ToString();
                lblImportFileName.Text = Path.GetFileName(txtFilePath.Text);
                GBClaimInfo.Visible = true;
            }
            else
            {
                lblImportedClaims.Text = string.Empty;
                lblImportFailClaims.Text = string.Empty;
                lblImportFileName.Text = string.Empty;
                GBClaimInfo.Visible = false;
                HIPAAMessageBox.ShowError(errorMessage, "Import");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null here.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            groupBox1 = new GroupBox();
            chkValidateData = new CheckBox();
            chkHasSingleSheet = new CheckBox();
            label1 = new Label();
            btnBrowser = new Button();
            txtFilePath = new TextBox();
            btnGo = new Button();
            btnCancel = new Button();
            GBClaimInfo = new GroupBox();
            lblImportFailClaims = new Label();
            label7 = new Label();
            lblImportedClaims = new Label();
            lblImportFileName = new Label();
            label5 = new Label();
            label2 = new Label();
            groupBox1.SuspendLayout();
            GBClaimInfo.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(chkValidateData);
            groupBox1.Controls.Add(chkHasSingleSheet);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(btnBrowser);
            groupBox1.Controls.Add(txtFilePath);
            groupBox1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            groupBox1.Location = new Point(13, 15);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(598, 74);
            groupBox1.TabIndex = 6;
            groupBox1.TabStop = false;
            groupBox1.Text = "Import Excel Data";
            // 
            // chkValidateData
            // 
            chkValidateData.AutoSize = true;
            chkValidateData.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkValidateData.Location = new Point(214, 53);
            chkValidateData.Name = "chkValidateData";
            chkValidateData.Size = new Size(152, 17);
            chkValidateData.TabIndex = 6;
            chkValidateData.Text = "Validate Data Before Save";
            chkValidateData.UseVisualStyleBackColor = true;
            // 
            // chkHasSingleSheet
            // 
            chkHasSingleSheet.AutoSize = true;
            chkHasSingleSheet.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkHasSingleSheet.Location = new Point(74, 53);
            chkHasSingleSheet.Name = "chkHasSingleSheet";
            chkHasSingleSheet.Size = new Size(134, 17);
            chkHasSingleSheet.TabIndex = 4;
            chkHasSingleSheet.Text = "Has Single Sheet Data";
            chkHasSingleSheet.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.Location = new Point(9, 31);
            label1.Name = "label1";
            label1.Size = new Size(62, 13);
            label1.TabIndex = 2;
            label1.Text = "Select File :";
            // 
            // btnBrowser
            // 
            btnBrowser.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnBrowser.Location = new Point(480, 26);
            btnBrowser.Name = "btnBrowser";
            btnBrowser.Size = new Size(75, 23);
            btnBrowser.TabIndex = 1;
            btnBrowser.Text = "Browse";
            btnBrowser.UseVisualStyleBackColor = true;
            btnBrowser.Click += new EventHandler(BtnBrowser_Click);
            // 
            // txtFilePath
            // 
            txtFilePath.BackColor = Color.White;
            txtFilePath.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtFilePath.Location = new Point(74, 27);
            txtFilePath.Name = "txtFilePath";
            txtFilePath.ReadOnly = true;
            txtFilePath.Size = new Size(400, 20);
            txtFilePath.TabIndex = 0;
            // 
            // btnGo
            // 
            btnGo.Location = new Point(453, 95);
            btnGo.Name = "btnGo";
            btnGo.Size = new Size(75, 23);
            btnGo.TabIndex = 8;
            btnGo.Text = "Go";
            btnGo.UseVisualStyleBackColor = true;
            btnGo.Click += new EventHandler(BtnGo_Click);
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(536, 95);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancel_Click);
            // 
            // GBClaimInfo
            // 
            GBClaimInfo.Controls.Add(lblImportFailClaims);
            GBClaimInfo.Controls.Add(label7);
            GBClaimInfo.Controls.Add(lblImportedClaims);
            GBClaimInfo.Controls.Add(lblImportFileName);
            GBClaimInfo.Controls.Add(label5);
            GBClaimInfo.Controls.Add(label2);
            GBClaimInfo.Location = new Point(13, 91);
            GBClaimInfo.Name = "GBClaimInfo";
            GBClaimInfo.Size = new Size(434, 49);
            GBClaimInfo.TabIndex = 20;
            GBClaimInfo.TabStop = false;
            // 
            // lblImportFailClaims
            // 
            lblImportFailClaims.AutoSize = true;
            lblImportFailClaims.Location = new Point(205, 29);
            lblImportFailClaims.Name = "lblImportFailClaims";
            lblImportFailClaims.Size = new Size(56, 13);
            lblImportFailClaims.TabIndex = 7;
            lblImportFailClaims.Text = "Fail Claims";
            lblImportFailClaims.Visible = false;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label7.Location = new Point(135, 29);
            label7.Name = "label7";
            label7.Size = new Size(71, 13);
            label7.TabIndex = 6;
            label7.Text = "Fail Claims:";
            // 
            // lblImportedClaims
            // 
            lblImportedClaims.AutoSize = true;
            lblImportedClaims.Location = new Point(66, 29);
            lblImportedClaims.Name = "lblImportedClaims";
            lblImportedClaims.Size = new Size(69, 13);
            lblImportedClaims.TabIndex = 4;
            lblImportedClaims.Text = "Import Claims";
            lblImportedClaims.Visible = false;
            // 
            // lblImportFileName
            // 
            lblImportFileName.AutoSize = true;
            lblImportFileName.Location = new Point(66, 10);
            lblImportFileName.Name = "lblImportFileName";
            lblImportFileName.Size = new Size(51, 13);
            lblImportFileName.TabIndex = 3;
            lblImportFileName.Text = "FileName";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label5.Location = new Point(2, 29);
            label5.Name = "label5";
            label5.Size = new Size(47, 13);
            label5.TabIndex = 1;
            label5.Text = "Claims:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label2.Location = new Point(3, 10);
            label2.Name = "label2";
            label2.Size = new Size(67, 13);
            label2.TabIndex = 0;
            label2.Text = "File Name:";
            // 
            // Frm834ExcelImport
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoSize = true;
            ClientSize = new Size(625, 149);
            Controls.Add(GBClaimInfo);
            Controls.Add(groupBox1);
            Controls.Add(btnGo);
            Controls.Add(btnCancel);
            Name = "Frm834ExcelImport";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Import Claims form Excel";
            Load += new EventHandler(Frm834ExcelImport_Load);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            GBClaimInfo.ResumeLayout(false);
            GBClaimInfo.PerformLayout();
            ResumeLayout(false);
        }
    }
}
