namespace HIPAAEnrollmentMaster.DataImport
{
    partial class Frm834ExcelImportSetup
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.Frame5 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblHeader = new System.Windows.Forms.Label();
            this.lblDetail = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.cmdSaveFields = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdHelp = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.chkSingleSheet = new System.Windows.Forms.RadioButton();
            this.chkMultiSheet = new System.Windows.Forms.RadioButton();
            this.optXlsx = new System.Windows.Forms.RadioButton();
            this.optCSV = new System.Windows.Forms.RadioButton();
            this.cmdEmptyFile = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tvwDetail = new System.Windows.Forms.TreeView();
            this.tvwHeader = new System.Windows.Forms.TreeView();
            this.tvwCategories = new System.Windows.Forms.TreeView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnSelectAllDetail = new System.Windows.Forms.Button();
            this.btnSelectNoDetail = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.btnSelectAllCategory = new System.Windows.Forms.Button();
            this.btnSelectNoCategory = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSelectNoHeader = new System.Windows.Forms.Button();
            this.btnSelectAllHeader = new System.Windows.Forms.Button();
            this.chkSelectedOnly = new System.Windows.Forms.CheckBox();
            this.Frame5.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Frame5
            // 
            this.Frame5.BackColor = System.Drawing.SystemColors.Control;
            this.Frame5.Controls.Add(this.tableLayoutPanel1);
            this.Frame5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Frame5.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Frame5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Frame5.Location = new System.Drawing.Point(0, 0);
            this.Frame5.Name = "Frame5";
            this.Frame5.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Frame5.Size = new System.Drawing.Size(850, 707);
            this.Frame5.TabIndex = 17;
            this.Frame5.TabStop = false;
            this.Frame5.Text = "Fields to be imported";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblHeader, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblDetail, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.cmdEmptyFile, 2, 5);
            this.tableLayoutPanel1.Controls.Add(this.groupBox2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.chkSelectedOnly, 0, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 18F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(844, 688);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.Cursor = System.Windows.Forms.Cursors.Default;
            this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(565, 4);
            this.label1.Name = "label1";
            this.label1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label1.Size = new System.Drawing.Size(276, 16);
            this.label1.TabIndex = 74;
            this.label1.Text = "Reporting Categories";
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.BackColor = System.Drawing.Color.Transparent;
            this.lblHeader.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblHeader.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblHeader.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblHeader.Location = new System.Drawing.Point(3, 4);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblHeader.Size = new System.Drawing.Size(275, 16);
            this.lblHeader.TabIndex = 69;
            this.lblHeader.Text = "Header";
            // 
            // lblDetail
            // 
            this.lblDetail.AutoSize = true;
            this.lblDetail.BackColor = System.Drawing.SystemColors.Control;
            this.lblDetail.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblDetail.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblDetail.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDetail.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDetail.Location = new System.Drawing.Point(284, 4);
            this.lblDetail.Name = "lblDetail";
            this.lblDetail.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblDetail.Size = new System.Drawing.Size(275, 16);
            this.lblDetail.TabIndex = 68;
            this.lblDetail.Text = "Detail";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel3, 2);
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Controls.Add(this.cmdSaveFields, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.cmdCancel, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.cmdHelp, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 657);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(562, 31);
            this.tableLayoutPanel3.TabIndex = 73;
            // 
            // cmdSaveFields
            // 
            this.cmdSaveFields.BackColor = System.Drawing.SystemColors.Control;
            this.cmdSaveFields.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdSaveFields.Dock = System.Windows.Forms.DockStyle.Right;
            this.cmdSaveFields.Enabled = false;
            this.cmdSaveFields.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSaveFields.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdSaveFields.Location = new System.Drawing.Point(377, 3);
            this.cmdSaveFields.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.cmdSaveFields.Name = "cmdSaveFields";
            this.cmdSaveFields.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdSaveFields.Size = new System.Drawing.Size(185, 25);
            this.cmdSaveFields.TabIndex = 53;
            this.cmdSaveFields.Text = "Save Field Configuration";
            this.cmdSaveFields.UseVisualStyleBackColor = false;
            this.cmdSaveFields.Click += new System.EventHandler(this.CmdSaveFields_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCancel.Location = new System.Drawing.Point(204, 3);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCancel.Size = new System.Drawing.Size(73, 25);
            this.cmdCancel.TabIndex = 22;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = false;
            this.cmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
            // 
            // cmdHelp
            // 
            this.cmdHelp.BackColor = System.Drawing.SystemColors.Control;
            this.cmdHelp.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdHelp.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdHelp.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdHelp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdHelp.Location = new System.Drawing.Point(3, 3);
            this.cmdHelp.Name = "cmdHelp";
            this.cmdHelp.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdHelp.Size = new System.Drawing.Size(73, 25);
            this.cmdHelp.TabIndex = 21;
            this.cmdHelp.Text = "Help";
            this.cmdHelp.UseVisualStyleBackColor = false;
            this.cmdHelp.Click += new System.EventHandler(this.CmdHelp_Click);
            // 
            // groupBox1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.groupBox1, 2);
            this.groupBox1.Controls.Add(this.panel4);
            this.groupBox1.Controls.Add(this.optXlsx);
            this.groupBox1.Controls.Add(this.optCSV);
            this.groupBox1.Location = new System.Drawing.Point(3, 590);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(379, 64);
            this.groupBox1.TabIndex = 78;
            this.groupBox1.TabStop = false;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.chkSingleSheet);
            this.panel4.Controls.Add(this.chkMultiSheet);
            this.panel4.Location = new System.Drawing.Point(0, 31);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(373, 28);
            this.panel4.TabIndex = 57;
            // 
            // chkSingleSheet
            // 
            this.chkSingleSheet.AutoSize = true;
            this.chkSingleSheet.Checked = true;
            this.chkSingleSheet.Location = new System.Drawing.Point(9, 5);
            this.chkSingleSheet.Name = "chkSingleSheet";
            this.chkSingleSheet.Size = new System.Drawing.Size(134, 18);
            this.chkSingleSheet.TabIndex = 56;
            this.chkSingleSheet.TabStop = true;
            this.chkSingleSheet.Text = "Create Single Sheet";
            this.chkSingleSheet.UseVisualStyleBackColor = true;
            this.chkSingleSheet.CheckedChanged += new System.EventHandler(this.chkSingleSheet_CheckedChanged);
            // 
            // chkMultiSheet
            // 
            this.chkMultiSheet.AutoSize = true;
            this.chkMultiSheet.Location = new System.Drawing.Point(190, 5);
            this.chkMultiSheet.Name = "chkMultiSheet";
            this.chkMultiSheet.Size = new System.Drawing.Size(144, 18);
            this.chkMultiSheet.TabIndex = 55;
            this.chkMultiSheet.Text = "Create Multiple Sheet";
            this.chkMultiSheet.UseVisualStyleBackColor = true;
            this.chkMultiSheet.CheckedChanged += new System.EventHandler(this.chkMultiSheet_CheckedChanged);
            // 
            // optXlsx
            // 
            this.optXlsx.AutoSize = true;
            this.optXlsx.Checked = true;
            this.optXlsx.Location = new System.Drawing.Point(9, 11);
            this.optXlsx.Name = "optXlsx";
            this.optXlsx.Size = new System.Drawing.Size(89, 18);
            this.optXlsx.TabIndex = 54;
            this.optXlsx.TabStop = true;
            this.optXlsx.Text = "Excel (.xlsx)";
            this.optXlsx.UseVisualStyleBackColor = true;
            this.optXlsx.CheckedChanged += new System.EventHandler(this.optXlsx_CheckedChanged);
            // 
            // optCSV
            // 
            this.optCSV.AutoSize = true;
            this.optCSV.Location = new System.Drawing.Point(190, 11);
            this.optCSV.Name = "optCSV";
            this.optCSV.Size = new System.Drawing.Size(160, 18);
            this.optCSV.TabIndex = 53;
            this.optCSV.Text = "Comma separated (.csv)";
            this.optCSV.UseVisualStyleBackColor = true;
            this.optCSV.CheckedChanged += new System.EventHandler(this.optCSV_CheckedChanged);
            // 
            // cmdEmptyFile
            // 
            this.cmdEmptyFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdEmptyFile.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
            this.cmdEmptyFile.Location = new System.Drawing.Point(690, 659);
            this.cmdEmptyFile.Margin = new System.Windows.Forms.Padding(3, 2, 10, 2);
            this.cmdEmptyFile.Name = "cmdEmptyFile";
            this.cmdEmptyFile.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.cmdEmptyFile.Size = new System.Drawing.Size(144, 25);
            this.cmdEmptyFile.TabIndex = 59;
            this.cmdEmptyFile.Text = "Create Empty File";
            this.cmdEmptyFile.UseVisualStyleBackColor = false;
            this.cmdEmptyFile.Click += new System.EventHandler(this.CmdEmptyFile_Click);
            // 
            // groupBox2
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.groupBox2, 3);
            this.groupBox2.Controls.Add(this.tableLayoutPanel2);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(3, 23);
            this.groupBox2.Name = "groupBox2";
            this.tableLayoutPanel1.SetRowSpan(this.groupBox2, 2);
            this.groupBox2.Size = new System.Drawing.Size(838, 536);
            this.groupBox2.TabIndex = 79;
            this.groupBox2.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.27223F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 49.72777F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 283F));
            this.tableLayoutPanel2.Controls.Add(this.tvwDetail, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.tvwHeader, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tvwCategories, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.panel2, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.panel3, 2, 1);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 93.44262F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.557377F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(832, 517);
            this.tableLayoutPanel2.TabIndex = 77;
            // 
            // tvwDetail
            // 
            this.tvwDetail.CheckBoxes = true;
            this.tvwDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwDetail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tvwDetail.Location = new System.Drawing.Point(278, 3);
            this.tvwDetail.Name = "tvwDetail";
            this.tvwDetail.Size = new System.Drawing.Size(267, 477);
            this.tvwDetail.TabIndex = 6;
            this.tvwDetail.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TvwDetail_AfterCheck);
            this.tvwDetail.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvwDetail_NodeMouseClick);
            // 
            // tvwHeader
            // 
            this.tvwHeader.CheckBoxes = true;
            this.tvwHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tvwHeader.Location = new System.Drawing.Point(3, 3);
            this.tvwHeader.Name = "tvwHeader";
            this.tvwHeader.Size = new System.Drawing.Size(269, 477);
            this.tvwHeader.TabIndex = 60;
            this.tvwHeader.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TvwHeader_AfterCheck);
            this.tvwHeader.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvwHeader_NodeMouseClick);
            // 
            // tvwCategories
            // 
            this.tvwCategories.CheckBoxes = true;
            this.tvwCategories.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwCategories.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tvwCategories.Location = new System.Drawing.Point(551, 3);
            this.tvwCategories.Name = "tvwCategories";
            this.tvwCategories.Size = new System.Drawing.Size(278, 477);
            this.tvwCategories.TabIndex = 6;
            this.tvwCategories.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvwCategories_AfterCheck);
            this.tvwCategories.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvwCategories_NodeMouseClick);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnSelectAllDetail);
            this.panel2.Controls.Add(this.btnSelectNoDetail);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(278, 486);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.panel2.Size = new System.Drawing.Size(267, 28);
            this.panel2.TabIndex = 65;
            // 
            // btnSelectAllDetail
            // 
            this.btnSelectAllDetail.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnSelectAllDetail.Location = new System.Drawing.Point(5, 4);
            this.btnSelectAllDetail.Name = "btnSelectAllDetail";
            this.btnSelectAllDetail.Size = new System.Drawing.Size(73, 23);
            this.btnSelectAllDetail.TabIndex = 11;
            this.btnSelectAllDetail.Text = "Select All";
            this.btnSelectAllDetail.UseVisualStyleBackColor = false;
            this.btnSelectAllDetail.Click += new System.EventHandler(this.BtnSelectAllDetail_Click);
            // 
            // btnSelectNoDetail
            // 
            this.btnSelectNoDetail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectNoDetail.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnSelectNoDetail.Location = new System.Drawing.Point(194, 4);
            this.btnSelectNoDetail.Name = "btnSelectNoDetail";
            this.btnSelectNoDetail.Size = new System.Drawing.Size(73, 23);
            this.btnSelectNoDetail.TabIndex = 10;
            this.btnSelectNoDetail.Text = "Clear";
            this.btnSelectNoDetail.UseVisualStyleBackColor = false;
            this.btnSelectNoDetail.Click += new System.EventHandler(this.BtnSelectNoDetail_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.btnSelectAllCategory);
            this.panel3.Controls.Add(this.btnSelectNoCategory);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(551, 486);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(278, 28);
            this.panel3.TabIndex = 66;
            // 
            // btnSelectAllCategory
            // 
            this.btnSelectAllCategory.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnSelectAllCategory.Location = new System.Drawing.Point(5, 4);
            this.btnSelectAllCategory.Name = "btnSelectAllCategory";
            this.btnSelectAllCategory.Size = new System.Drawing.Size(73, 23);
            this.btnSelectAllCategory.TabIndex = 77;
            this.btnSelectAllCategory.Text = "Select All";
            this.btnSelectAllCategory.UseVisualStyleBackColor = false;
            this.btnSelectAllCategory.Click += new System.EventHandler(this.btnSelectAllCategory_Click);
            // 
            // btnSelectNoCategory
            // 
            this.btnSelectNoCategory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectNoCategory.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnSelectNoCategory.Location = new System.Drawing.Point(206, 4);
            this.btnSelectNoCategory.Name = "btnSelectNoCategory";
            this.btnSelectNoCategory.Size = new System.Drawing.Size(73, 23);
            this.btnSelectNoCategory.TabIndex = 76;
            this.btnSelectNoCategory.Text = "Clear";
            this.btnSelectNoCategory.UseVisualStyleBackColor = false;
            this.btnSelectNoCategory.Click += new System.EventHandler(this.btnSelectNoCategory_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnSelectNoHeader);
            this.panel1.Controls.Add(this.btnSelectAllHeader);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 486);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(269, 28);
            this.panel1.TabIndex = 63;
            // 
            // btnSelectNoHeader
            // 
            this.btnSelectNoHeader.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnSelectNoHeader.Location = new System.Drawing.Point(197, 4);
            this.btnSelectNoHeader.Name = "btnSelectNoHeader";
            this.btnSelectNoHeader.Size = new System.Drawing.Size(73, 23);
            this.btnSelectNoHeader.TabIndex = 5;
            this.btnSelectNoHeader.Text = "Clear Selection";
            this.btnSelectNoHeader.UseVisualStyleBackColor = false;
            this.btnSelectNoHeader.Click += new System.EventHandler(this.BtnSelectNoHeader_Click);
            // 
            // btnSelectAllHeader
            // 
            this.btnSelectAllHeader.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnSelectAllHeader.Location = new System.Drawing.Point(3, 4);
            this.btnSelectAllHeader.Name = "btnSelectAllHeader";
            this.btnSelectAllHeader.Size = new System.Drawing.Size(73, 23);
            this.btnSelectAllHeader.TabIndex = 4;
            this.btnSelectAllHeader.Text = "Select All";
            this.btnSelectAllHeader.UseVisualStyleBackColor = false;
            this.btnSelectAllHeader.Click += new System.EventHandler(this.BtnSelectAllHeader_Click);
            // 
            // chkSelectedOnly
            // 
            this.chkSelectedOnly.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel1.SetColumnSpan(this.chkSelectedOnly, 2);
            this.chkSelectedOnly.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkSelectedOnly.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSelectedOnly.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSelectedOnly.Location = new System.Drawing.Point(3, 565);
            this.chkSelectedOnly.Name = "chkSelectedOnly";
            this.chkSelectedOnly.Padding = new System.Windows.Forms.Padding(9, 0, 0, 0);
            this.chkSelectedOnly.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkSelectedOnly.Size = new System.Drawing.Size(201, 18);
            this.chkSelectedOnly.TabIndex = 58;
            this.chkSelectedOnly.Text = "Show selected Fields only";
            this.chkSelectedOnly.UseVisualStyleBackColor = false;
            this.chkSelectedOnly.CheckedChanged += new System.EventHandler(this.ChkSelectedOnly_CheckedChanged);
            // 
            // Frm834ExcelImportSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(850, 707);
            this.Controls.Add(this.Frame5);
            this.MinimumSize = new System.Drawing.Size(700, 700);
            this.Name = "Frm834ExcelImportSetup";
            this.Text = "Import Claims from Excel or text file: Setup";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Frm834ExcelImportSetup_FormClosing);
            this.Load += new System.EventHandler(this.Frm834ExcelImportSetup_Load);
            this.Frame5.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.GroupBox Frame5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button cmdEmptyFile;
        private System.Windows.Forms.RadioButton optXlsx;
        private System.Windows.Forms.RadioButton optCSV;
        public System.Windows.Forms.Label lblHeader;
        public System.Windows.Forms.CheckBox chkSelectedOnly;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnSelectNoHeader;
        private System.Windows.Forms.Button btnSelectAllHeader;
        private System.Windows.Forms.TreeView tvwHeader;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnSelectAllDetail;
        private System.Windows.Forms.Button btnSelectNoDetail;
        private System.Windows.Forms.TreeView tvwDetail;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        public System.Windows.Forms.Button cmdCancel;
        public System.Windows.Forms.Button cmdHelp;
        public System.Windows.Forms.Button cmdSaveFields;
        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.Label lblDetail;
        private System.Windows.Forms.Button btnSelectNoCategory;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TreeView tvwCategories;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button btnSelectAllCategory;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton chkSingleSheet;
        private System.Windows.Forms.RadioButton chkMultiSheet;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Panel panel4;
    }
}
