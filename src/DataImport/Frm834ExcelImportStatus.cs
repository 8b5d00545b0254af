/*
 * Shows the result of an enrollment import as a window with one tab per import table. The
 * constructor looks up each name of TableNames in the given DataSet, in that order, and
 * AddTablePage binds each table it finds to a read-only grid on a new tab. A missing table, or a
 * null DataSet, simply gives no tab.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HIPAAEnrollmentMaster.DataImport
{
    /// <summary>
    /// Shows the imported rows of each table with their import status.
    /// </summary>
    public class Frm834ExcelImportStatus : Form
    {
        /// <summary>
        /// The tables in the order of the import: header rows, then their benefits and reporting
        /// categories.
        /// </summary>
        private static readonly string[] TableNames = { "EDI_Enrollment", "EDI_Benefits", "EDI_ReportingCategories" };

        private TabControl tabTables;
        private Button btnClose;

        /// <summary>
        /// One read-only page per table of the import: its rows with their Import_Status and
        /// Import_ErrorMessage.
        /// </summary>
        public Frm834ExcelImportStatus(DataSet ds)
        {
            InitializeComponent();
            foreach (string tableName in TableNames)
            {
                // The null-conditional makes a null DataSet give no pages, and the name indexer
                // returns null for a table the set lacks.
                DataTable table = ds?.Tables[tableName];
                if (table != null)
                {
                    AddTablePage(table);
                }
            }
        }

        private void AddTablePage(DataTable table)
        {
            // The tab text carries the row count; for example, EDI_Benefits with 12 rows reads
            // "EDI_Benefits (12)".
            TabPage page = new TabPage(table.TableName + " (" + table.Rows.Count + ")") { Name = table.TableName };
            DataGridView grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells,
                DataSource = table
            };
            page.Controls.Add(grid);
            tabTables.TabPages.Add(page);
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            tabTables = new TabControl();
            btnClose = new Button();
            SuspendLayout();
            // 
            // tabTables
            // 
            tabTables.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabTables.Location = new Point(12, 12);
            tabTables.Name = "tabTables";
            tabTables.Size = new Size(760, 400);
            tabTables.TabIndex = 0;
            // 
            // btnClose
            // 
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.OK;
            btnClose.Location = new Point(697, 420);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(75, 23);
            btnClose.TabIndex = 1;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += new EventHandler(BtnClose_Click);
            // 
            // Frm834ExcelImportStatus
            // 
            AcceptButton = btnClose;
            CancelButton = btnClose;
            ClientSize = new Size(784, 455);
            Controls.Add(tabTables);
            Controls.Add(btnClose);
            MinimizeBox = false;
            Name = "Frm834ExcelImportStatus";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Import Status";
            ResumeLayout(false);
        }
    }
}
