using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using HIPAABase;
using HIPAABase.Messages;
using HIPAAEnrollmentMaster.Classes;
using HIPAAUtilities;

namespace HIPAAEnrollmentMaster
{
	public class Frm834CreateTable : Form
	{
        private List<ScriptControl> scriptControls;
        #region Windows Designer

		private IContainer components;
		public Button cmdHelp;
		public Button cmdCancel;
		public ToolTip ToolTip1;
		public Label Line1;
		private TabControl tabControl1;
		public GroupBox grpDB;
		public RadioButton optDB2;
		public RadioButton optOracle;
		public RadioButton optSQLServer;
		public RadioButton optMySQL;

		public Frm834CreateTable(string databaseType)
		{
			// InitializeComponent must run first so that tabControl1 and the radio buttons exist
			// before the script controls are built and docked into tabs.
			InitializeComponent();
			CreateRequestControls();
			// Matching is case-sensitive and goes in order: a null or empty type, or one
			// containing "SQL Server", selects SQL Server; e.g. "Oracle 19" selects Oracle, and
			// anything unmatched falls back to MySQL/Generic.
			if (string.IsNullOrEmpty(databaseType) || databaseType.Contains("SQL Server"))
				optSQLServer.Checked = true;
			else if (databaseType.Contains("Oracle"))
				optOracle.Checked = true;
			else if (databaseType.Contains("DB2"))
				optDB2.Checked = true;
			else
				optMySQL.Checked = true;
			// Setting Checked in code does not raise the Click handlers, so the scripts for the
			// initial database are loaded here explicitly.
			LoadScripts();
		}

        private void CreateRequestControls()
        {
            // These local functions read the radio buttons each time they are called, so every
            // script control sees the current selection rather than the one at construction. The
            // MySQL/Generic option is passed in the ODBC position.
            bool SQLChecked() => optSQLServer.Checked;
            bool ODBCChecked() => optMySQL.Checked;
            bool OracleChecked() => optOracle.Checked;
            bool DB2Checked() => optDB2.Checked;

            var registry834 = Registry834.GetRegistryWrapper();
            // All table entries share the one registry wrapper; the list must be filled before
            // LoadScripts, which iterates it.
            scriptControls = new List<ScriptControl>()
            {
                new ScriptControl("EDI_Enrollment", "Enrollment Header", "EDI_Enrollment",
                    SQLChecked, ODBCChecked, OracleChecked, DB2Checked,
                    "EnrollmentFields", registry834)
                    {SQLServerSuffix="SQLServer"},
                new ScriptControl("EDI_Benefits", "Enrollment Details", "EDI_Benefits",
                    SQLChecked, ODBCChecked, OracleChecked, DB2Checked, 
                    "EnrollmentDetailFields", registry834)
                    {SQLServerSuffix="SQLServer"},
                new ScriptControl("EDI_ReportingCategories", "Reporting Categories", "EDI_Categories",
                    SQLChecked, ODBCChecked, OracleChecked, DB2Checked,
                    "ReportingCategoriesFields", registry834)
                    {SQLServerSuffix="SQLServer"},
                new ScriptControl("COMPANY_SETUP", "CompanySetup",SQLChecked,ODBCChecked, OracleChecked, DB2Checked, null, null)
                    {SQLServerSuffix="SQLServer"}
            };
            try
            {
                foreach (var scriptControl in scriptControls)
                {
                    // Each control gets its own tab, captioned with its TableName and filling the
                    // page.
                    var page = new TabPage(scriptControl.TableName);
                    tabControl1.TabPages.Add(page);
                    page.BackColor = SystemColors.Control;
                    page.Font = this.Font;
                    page.Controls.Add(scriptControl);
                    scriptControl.Dock = DockStyle.Fill;
                }
            }
            catch (Exception ex)
            {
                // Because the loop is inside the try, a failure stops the remaining tabs from
                // being added; the error is shown, and the form still opens.
                HIPAAMessageBox.ShowError(LogUtil.MessageFromException(ex), "");
            }
        }

		protected override void Dispose(bool disposing)
		{
			// components holds only the tooltip; the child controls are disposed by the base Form.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			cmdHelp = new Button();
			cmdCancel = new Button();
			ToolTip1 = new ToolTip(components);
			Line1 = new Label();
			tabControl1 = new TabControl();
			grpDB = new GroupBox();
			optDB2 = new RadioButton();
			optOracle = new RadioButton();
			optSQLServer = new RadioButton();
			optMySQL = new RadioButton();
			grpDB.SuspendLayout();
			SuspendLayout();
			// cmdHelp
			cmdHelp.BackColor = SystemColors.Control;
			cmdHelp.Cursor = Cursors.Default;
			cmdHelp.Font = new Font("Arial", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			cmdHelp.ForeColor = SystemColors.ControlText;
			cmdHelp.Location = new Point(6, 504);
			cmdHelp.Name = "cmdHelp";
			cmdHelp.RightToLeft = RightToLeft.No;
			cmdHelp.Size = new Size(73, 25);
			cmdHelp.TabIndex = 27;
			cmdHelp.Text = "&Help";
			cmdHelp.UseVisualStyleBackColor = false;
			cmdHelp.Click += CmdHelp_Click;
			// cmdCancel
			cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cmdCancel.BackColor = SystemColors.Control;
			cmdCancel.Cursor = Cursors.Default;
			cmdCancel.DialogResult = DialogResult.Cancel;
			cmdCancel.Font = new Font("Arial", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			cmdCancel.ForeColor = SystemColors.ControlText;
			cmdCancel.Location = new Point(862, 504);
			cmdCancel.Name = "cmdCancel";
			cmdCancel.RightToLeft = RightToLeft.No;
			cmdCancel.Size = new Size(73, 25);
			cmdCancel.TabIndex = 26;
			cmdCancel.Text = "Close";
			cmdCancel.UseVisualStyleBackColor = false;
			cmdCancel.Click += CmdCancel_Click;
			// Line1
			Line1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Line1.BackColor = SystemColors.WindowText;
			Line1.Location = new Point(3, 500);
			Line1.Name = "Line1";
			Line1.Size = new Size(932, 1);
			Line1.TabIndex = 25;
			// tabControl1
			tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tabControl1.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 204);
			tabControl1.Location = new Point(6, 49);
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			tabControl1.Size = new Size(931, 448);
			tabControl1.TabIndex = 28;
			// grpDB
			grpDB.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			grpDB.BackColor = SystemColors.Control;
			grpDB.Controls.Add(optDB2);
			grpDB.Controls.Add(optOracle);
			grpDB.Controls.Add(optSQLServer);
			grpDB.Controls.Add(optMySQL);
			grpDB.Font = new Font("Arial", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			grpDB.ForeColor = SystemColors.ControlText;
			grpDB.Location = new Point(528, 5);
			grpDB.Name = "grpDB";
			grpDB.RightToLeft = RightToLeft.No;
			grpDB.Size = new Size(407, 37);
			grpDB.TabIndex = 31;
			grpDB.TabStop = false;
			grpDB.Text = "Database";
			// optDB2
			optDB2.AutoSize = true;
			optDB2.BackColor = SystemColors.Control;
			optDB2.Cursor = Cursors.Default;
			optDB2.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			optDB2.ForeColor = SystemColors.ControlText;
			optDB2.Location = new Point(357, 13);
			optDB2.Name = "optDB2";
			optDB2.RightToLeft = RightToLeft.No;
			optDB2.Size = new Size(50, 20);
			optDB2.TabIndex = 19;
			optDB2.TabStop = true;
			optDB2.Text = "DB2";
			optDB2.UseVisualStyleBackColor = false;
			optDB2.Click += OptDb_Click;
			// optOracle
			optOracle.AutoSize = true;
			optOracle.BackColor = SystemColors.Control;
			optOracle.Cursor = Cursors.Default;
			optOracle.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			optOracle.ForeColor = SystemColors.ControlText;
			optOracle.Location = new Point(284, 12);
			optOracle.Name = "optOracle";
			optOracle.RightToLeft = RightToLeft.No;
			optOracle.Size = new Size(63, 20);
			optOracle.TabIndex = 18;
			optOracle.TabStop = true;
			optOracle.Text = "Oracle";
			optOracle.UseVisualStyleBackColor = false;
			optOracle.Click += OptDb_Click;
			// optSQLServer
			optSQLServer.AutoSize = true;
			optSQLServer.BackColor = SystemColors.Control;
			optSQLServer.Cursor = Cursors.Default;
			optSQLServer.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			optSQLServer.ForeColor = SystemColors.ControlText;
			optSQLServer.Location = new Point(6, 13);
			optSQLServer.Name = "optSQLServer";
			optSQLServer.RightToLeft = RightToLeft.No;
			optSQLServer.Size = new Size(148, 20);
			optSQLServer.TabIndex = 14;
			optSQLServer.TabStop = true;
			optSQLServer.Text = "Microsoft SQL Server";
			optSQLServer.UseVisualStyleBackColor = false;
			optSQLServer.Click += OptDb_Click;
			// optMySQL
			optMySQL.AutoSize = true;
			optMySQL.BackColor = Color.Transparent;
			optMySQL.Cursor = Cursors.Default;
			optMySQL.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			optMySQL.ForeColor = SystemColors.ControlText;
			optMySQL.Location = new Point(160, 12);
			optMySQL.Name = "optMySQL";
			optMySQL.RightToLeft = RightToLeft.No;
			optMySQL.Size = new Size(118, 20);
			optMySQL.TabIndex = 15;
			optMySQL.TabStop = true;
			optMySQL.Text = "MySQL/Generic";
			optMySQL.UseVisualStyleBackColor = false;
			optMySQL.Click += OptDb_Click;
			// Frm834CreateTable
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoSize = true;
			ClientSize = new Size(938, 533);
			Controls.Add(grpDB);
			Controls.Add(tabControl1);
			Controls.Add(cmdHelp);
			Controls.Add(cmdCancel);
			Controls.Add(Line1);
			Name = "Frm834CreateTable";
			Text = "Create SQL Tables";
			HelpRequested += FrmCreateTable_HelpRequested;
			grpDB.ResumeLayout(false);
			grpDB.PerformLayout();
			ResumeLayout(false);
		}

        #endregion

		/// <summary>
		/// All four database options share this handler, and clicking the already-selected option
		/// reloads the scripts as well.
		/// </summary>
		private void OptDb_Click(object sender, EventArgs e)
		{
			LoadScripts();
		}

		private void LoadScripts()
		{
			foreach (var scriptControl in scriptControls)
			{
                scriptControl.LoadScript(false, "");
			}
		}

		#region Help

		/// <summary>
		/// F1 and the Help button open the same help topic through ShowHelp.
		/// </summary>
		private void FrmCreateTable_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			ShowHelp();
		}

		private void CmdHelp_Click(object sender, EventArgs e)
		{
			ShowHelp();
		}

		private void ShowHelp()
		{
			HelpBase.ShowHelp(this, "createtableswithsqlscripts.htm");
		}

		#endregion



		private void CmdCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
