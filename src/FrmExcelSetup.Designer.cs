namespace HIPAAEnrollmentMaster
{
    partial class FrmExcelSetup
    {
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.GroupBox Frame5;
        public System.Windows.Forms.Button cmdTableNone;
        public System.Windows.Forms.Button cmdTableAll;
        public System.Windows.Forms.Button cmdHeaderNone;
        public System.Windows.Forms.Button cmdHeaderAll;
        public System.Windows.Forms.TreeView tvwTable;
        public System.Windows.Forms.TreeView tvwHeader;
        public System.Windows.Forms.Label lblDetail;
        public System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton optOds;
        private System.Windows.Forms.RadioButton optXlsx;
        private System.Windows.Forms.RadioButton optXls;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.Button cmdHelp;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Frame5 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.lblDetail = new System.Windows.Forms.Label();
            this.tvwHeader = new System.Windows.Forms.TreeView();
            this.tvwTable = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cmdHeaderAll = new System.Windows.Forms.Button();
            this.cmdHeaderNone = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cmdTableAll = new System.Windows.Forms.Button();
            this.cmdTableNone = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.optOds = new System.Windows.Forms.RadioButton();
            this.optXlsx = new System.Windows.Forms.RadioButton();
            this.optXls = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdHelp = new System.Windows.Forms.Button();
            this.Frame5.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Frame5
            // 
            this.Frame5.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.Frame5.BackColor = System.Drawing.SystemColors.Control;
            this.Frame5.Controls.Add(this.tableLayoutPanel1);
            this.Frame5.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.Frame5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Frame5.Location = new System.Drawing.Point(5, 81);
            this.Frame5.Name = "Frame5";
            this.Frame5.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Frame5.Size = new System.Drawing.Size(585, 525);
            this.Frame5.TabIndex = 17;
            this.Frame5.TabStop = false;
            this.Frame5.Text = "Fields to be exported in Spreadsheet File";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.lblHeader, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblDetail, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.tvwHeader, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tvwTable, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(579, 506);
            this.tableLayoutPanel1.TabIndex = 13;
            // 
            // lblHeader
            // 
            this.lblHeader.BackColor = System.Drawing.SystemColors.Control;
            this.lblHeader.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblHeader.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblHeader.Location = new System.Drawing.Point(3, 0);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblHeader.Size = new System.Drawing.Size(281, 17);
            this.lblHeader.TabIndex = 7;
            this.lblHeader.Text = "Header";
            // 
            // lblDetail
            // 
            this.lblDetail.BackColor = System.Drawing.SystemColors.Control;
            this.lblDetail.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblDetail.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblDetail.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDetail.Location = new System.Drawing.Point(292, 0);
            this.lblDetail.Name = "lblDetail";
            this.lblDetail.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblDetail.Size = new System.Drawing.Size(281, 20);
            this.lblDetail.TabIndex = 8;
            this.lblDetail.Text = "Table";
            // 
            // tvwHeader
            // 
            this.tvwHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tvwHeader.CheckBoxes = true;
            this.tvwHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwHeader.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.tvwHeader.LabelEdit = true;
            this.tvwHeader.Location = new System.Drawing.Point(3, 23);
            this.tvwHeader.Name = "tvwHeader";
            this.tvwHeader.Size = new System.Drawing.Size(283, 449);
            this.tvwHeader.TabIndex = 5;
            this.tvwHeader.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TvwHeader_AfterCheck);
            // 
            // tvwTable
            // 
            this.tvwTable.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tvwTable.CheckBoxes = true;
            this.tvwTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwTable.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.tvwTable.LabelEdit = true;
            this.tvwTable.Location = new System.Drawing.Point(292, 23);
            this.tvwTable.Name = "tvwTable";
            this.tvwTable.Size = new System.Drawing.Size(284, 449);
            this.tvwTable.TabIndex = 6;
            this.tvwTable.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TvwTable_AfterCheck);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cmdHeaderAll);
            this.panel1.Controls.Add(this.cmdHeaderNone);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 475);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(289, 31);
            this.panel1.TabIndex = 9;
            // 
            // cmdHeaderAll
            // 
            this.cmdHeaderAll.BackColor = System.Drawing.SystemColors.Control;
            this.cmdHeaderAll.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdHeaderAll.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cmdHeaderAll.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.cmdHeaderAll.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdHeaderAll.Location = new System.Drawing.Point(3, 3);
            this.cmdHeaderAll.Name = "cmdHeaderAll";
            this.cmdHeaderAll.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdHeaderAll.Size = new System.Drawing.Size(120, 25);
            this.cmdHeaderAll.TabIndex = 9;
            this.cmdHeaderAll.Text = "Select All";
            this.cmdHeaderAll.UseVisualStyleBackColor = false;
            this.cmdHeaderAll.Click += new System.EventHandler(this.CmdHeaderAll_Click);
            // 
            // cmdHeaderNone
            // 
            this.cmdHeaderNone.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdHeaderNone.BackColor = System.Drawing.SystemColors.Control;
            this.cmdHeaderNone.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdHeaderNone.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cmdHeaderNone.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.cmdHeaderNone.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdHeaderNone.Location = new System.Drawing.Point(165, 3);
            this.cmdHeaderNone.Name = "cmdHeaderNone";
            this.cmdHeaderNone.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdHeaderNone.Size = new System.Drawing.Size(120, 25);
            this.cmdHeaderNone.TabIndex = 10;
            this.cmdHeaderNone.Text = "Select None";
            this.cmdHeaderNone.UseVisualStyleBackColor = false;
            this.cmdHeaderNone.Click += new System.EventHandler(this.CmdHeaderNone_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.cmdTableAll);
            this.panel2.Controls.Add(this.cmdTableNone);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(289, 475);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(290, 31);
            this.panel2.TabIndex = 10;
            // 
            // cmdTableAll
            // 
            this.cmdTableAll.BackColor = System.Drawing.SystemColors.Control;
            this.cmdTableAll.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdTableAll.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cmdTableAll.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.cmdTableAll.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdTableAll.Location = new System.Drawing.Point(6, 3);
            this.cmdTableAll.Name = "cmdTableAll";
            this.cmdTableAll.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdTableAll.Size = new System.Drawing.Size(120, 25);
            this.cmdTableAll.TabIndex = 11;
            this.cmdTableAll.Text = "Select All";
            this.cmdTableAll.UseVisualStyleBackColor = false;
            this.cmdTableAll.Click += new System.EventHandler(this.CmdTableAll_Click);
            // 
            // cmdTableNone
            // 
            this.cmdTableNone.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdTableNone.BackColor = System.Drawing.SystemColors.Control;
            this.cmdTableNone.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdTableNone.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cmdTableNone.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.cmdTableNone.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdTableNone.Location = new System.Drawing.Point(166, 3);
            this.cmdTableNone.Name = "cmdTableNone";
            this.cmdTableNone.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdTableNone.Size = new System.Drawing.Size(120, 25);
            this.cmdTableNone.TabIndex = 12;
            this.cmdTableNone.Text = "Select None";
            this.cmdTableNone.UseVisualStyleBackColor = false;
            this.cmdTableNone.Click += new System.EventHandler(this.CmdTableNone_Click);
            // 
            // btnSave
            // 
            this.btnSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            this.btnSave.Location = new System.Drawing.Point(5, 612);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 25);
            this.btnSave.TabIndex = 18;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            this.btnCancel.Location = new System.Drawing.Point(515, 612);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 19;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.optOds);
            this.groupBox1.Controls.Add(this.optXlsx);
            this.groupBox1.Controls.Add(this.optXls);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(5, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(585, 75);
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            // 
            // optOds
            // 
            this.optOds.AutoSize = true;
            this.optOds.Location = new System.Drawing.Point(212, 52);
            this.optOds.Name = "optOds";
            this.optOds.Size = new System.Drawing.Size(203, 17);
            this.optOds.TabIndex = 3;
            this.optOds.TabStop = true;
            this.optOds.Text = "ODS - Open Document Spread Sheet";
            this.optOds.UseVisualStyleBackColor = true;
            this.optOds.CheckedChanged += new System.EventHandler(this.OptOds_CheckedChanged);
            // 
            // optXlsx
            // 
            this.optXlsx.AutoSize = true;
            this.optXlsx.Location = new System.Drawing.Point(212, 32);
            this.optXlsx.Name = "optXlsx";
            this.optXlsx.Size = new System.Drawing.Size(219, 17);
            this.optXlsx.TabIndex = 2;
            this.optXlsx.TabStop = true;
            this.optXlsx.Text = "XLSX - for Microsoft Excel 2007 or higher";
            this.optXlsx.UseVisualStyleBackColor = true;
            this.optXlsx.CheckedChanged += new System.EventHandler(this.OptXlsx_CheckedChanged);
            // 
            // optXls
            // 
            this.optXls.AutoSize = true;
            this.optXls.Location = new System.Drawing.Point(212, 12);
            this.optXls.Name = "optXls";
            this.optXls.Size = new System.Drawing.Size(208, 17);
            this.optXls.TabIndex = 1;
            this.optXls.TabStop = true;
            this.optXls.Text = "XLS - for all versions of Microsoft Excel";
            this.optXls.UseVisualStyleBackColor = true;
            this.optXls.CheckedChanged += new System.EventHandler(this.OptXls_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            this.label1.Location = new System.Drawing.Point(8, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(188, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Spreadsheet Documents format:";
            // 
            // cmdHelp
            // 
            this.cmdHelp.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cmdHelp.BackColor = System.Drawing.SystemColors.Control;
            this.cmdHelp.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdHelp.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.cmdHelp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdHelp.Location = new System.Drawing.Point(261, 612);
            this.cmdHelp.Name = "cmdHelp";
            this.cmdHelp.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdHelp.Size = new System.Drawing.Size(73, 25);
            this.cmdHelp.TabIndex = 21;
            this.cmdHelp.Text = "Help";
            this.cmdHelp.UseVisualStyleBackColor = false;
            this.cmdHelp.Click += new System.EventHandler(this.CmdHelp_Click_1);
            // 
            // FrmExcelSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(596, 639);
            this.Controls.Add(this.cmdHelp);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.Frame5);
            this.MinimumSize = new System.Drawing.Size(604, 670);
            this.Name = "FrmExcelSetup";
            this.Text = "Spreadsheet Document setup";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmExcelSetup_FormClosing);
            this.Load += new System.EventHandler(this.FrmExcelSetup_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.FrmExcelSetup_HelpRequested);
            this.Frame5.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
