/*
 * Lets the user choose which header and table fields go into an exported spreadsheet and which
 * file format (xls, xlsx or ods) to use, keeping both choices in the registry wrapper. On Load the
 * form builds two fixed checkbox trees, fetches the wrapper, checks the saved fields and format,
 * then clears the dirty state. Any check or option change sets Dirty, which enables Save. Save
 * first makes sure Excel is registered when xls or xlsx is chosen, then writes the checked nodes
 * and the format back and closes. Closing while Save is still enabled asks for confirmation.
 */
using HIPAABase;
using HIPAABase.Messages;
using HIPAAEnrollmentMaster.Classes;
using HIPAAUtilities;
using HIPAAUtilities.Database;
using System;
using System.Windows.Forms;

namespace HIPAAEnrollmentMaster
{
    public partial class FrmExcelSetup : Form
    {
        /// <summary>
        /// Assigned only in CheckSelectedFields during Load; CheckFormat, CheckedNodesInArrays and
        /// FormatInRegistry all read it, so they rely on Load having run that method first.
        /// </summary>
        private Registry834 _reg;

        private bool _dirty;

        /// <summary>
        /// Write-only flag that keeps the Save button's Enabled state in step with unsaved changes;
        /// FrmExcelSetup_FormClosing reads btnSave.Enabled as the unsaved-changes signal.
        /// </summary>
        private bool Dirty
        {
            set
            {
                _dirty = value;
                btnSave.Enabled = _dirty;
            }
        }

        public FrmExcelSetup() => InitializeComponent();

        private void CmdHeaderAll_Click(object sender, EventArgs e) => SQLSetupUtil.SelectAll(tvwHeader);

        private void CmdHeaderNone_Click(object sender, EventArgs e) => SQLSetupUtil.SelectNone(tvwHeader);

        private void CmdTableAll_Click(object sender, EventArgs e) => SQLSetupUtil.SelectAll(tvwTable);

        private void CmdTableNone_Click(object sender, EventArgs e) => SQLSetupUtil.SelectNone(tvwTable);

        /// <summary>
        /// Builds the flat header tree of 13 fields; in each Add the first argument becomes the
        /// node's Name and the second its displayed Text. Clearing first means a second call does
        /// not duplicate nodes, and hiding and suspending layout avoids redrawing per node.
        /// </summary>
        private void FillTreeViewExcelHeader()
        {
            tvwHeader.Visible = false;
            tvwHeader.Nodes.Clear();
            tvwHeader.SuspendLayout();

            _ = tvwHeader.Nodes.Add("FileHeader", "File Header");
            _ = tvwHeader.Nodes.Add("FileDate", "File Date");
            _ = tvwHeader.Nodes.Add("FileType", "File Type");
            _ = tvwHeader.Nodes.Add("PolicyNumber", "Policy Number");
            _ = tvwHeader.Nodes.Add("DTPDescription", "DTP01 Description");
            _ = tvwHeader.Nodes.Add("DTPValue", "DTP01 Value");
            _ = tvwHeader.Nodes.Add("EmployerName", "Employer Name");
            _ = tvwHeader.Nodes.Add("TaxID", "Tax ID");
            _ = tvwHeader.Nodes.Add("TPA", "TPA");
            _ = tvwHeader.Nodes.Add("NumberOfRecords", "Number of Records on File");
            _ = tvwHeader.Nodes.Add("FileName", "File Name");
            _ = tvwHeader.Nodes.Add("ProcessingDate", "Processing Date");
            _ = tvwHeader.Nodes.Add("ProcessingTime", "Processing Time");
            tvwHeader.Visible = true;
            tvwHeader.ExpandAll();
            tvwHeader.ResumeLayout(false);
            tvwHeader.PerformLayout();
            // Nodes[0] always exists here because the nodes were added just above.
            tvwHeader.SelectedNode = tvwHeader.Nodes[0];
        }

        /// <summary>
        /// Builds the two-level table tree: each top-level group node holds the field nodes for
        /// that group. Some group Names contain spaces and match their Text, while others use a
        /// short key that differs from the Text, such as "Mailing" shown as "Mailing Address".
        /// </summary>
        private void FillTreeViewExcelTable()
        {
            tvwTable.Visible = false;
            tvwTable.Nodes.Clear();
            tvwTable.SuspendLayout();
            TreeNode node = tvwTable.Nodes.Add("Member Level Benefit", "Member Level Benefit");
            _ = node.Nodes.Add("SubscriberIndicator", "Subscriber Indicator");
            _ = node.Nodes.Add("Relationship", "Relationship");
            _ = node.Nodes.Add("ActionCode", "Ind. Action Code");
            _ = node.Nodes.Add("MaintenanceReason", "Maintenance Reason Code");
            _ = node.Nodes.Add("BenefitStatus", "Benefit Status Code");
            _ = node.Nodes.Add("MedicarePlanCode", "Medicare Plan Code");
            _ = node.Nodes.Add("EmploymentStatus", "Employment Status Code");
            _ = node.Nodes.Add("StudentStatus", "Student Status Code");
            _ = node.Nodes.Add("HandicapIndicator", "Handicap Indicator");
            _ = node.Nodes.Add("BirthSequence", "Birth Sequence");

            // Child Names must stay unique within this tree even when the Text repeats, since both
            // Mailing and Member Address groups show "Street Address 1" under different Names.
            TreeNode mem = tvwTable.Nodes.Add("Member ID", "Member ID");
            _ = mem.Nodes.Add("SubscriberID", "Subscriber ID");
            _ = mem.Nodes.Add("GroupNumber", "GroupNumber");
            _ = mem.Nodes.Add("REFCodeDescription", "REF Code Descriptions");
            _ = mem.Nodes.Add("REFValue", "REF Values");

            TreeNode dt = tvwTable.Nodes.Add("Member Level Dates", "Member Level Dates");
            _ = dt.Nodes.Add("DTPCodeDescription", "DTP Code Description");
            _ = dt.Nodes.Add("DTPValue", "DTP Values");

            TreeNode am = tvwTable.Nodes.Add("Member Level Amounts", "Member Level Amounts");
            _ = am.Nodes.Add("AMTCodeDescription", "AMT Code Description");
            _ = am.Nodes.Add("AMTValue", "AMT Values");

            TreeNode nm = tvwTable.Nodes.Add("Member Name", "Member Name");
            _ = nm.Nodes.Add("MemberLastName", "Last Name");
            _ = nm.Nodes.Add("MemberFirstName", "First Name");
            _ = nm.Nodes.Add("MemberMiddleName", "Middle Name");
            _ = nm.Nodes.Add("MemberPrefix", "Name Prefix");
            _ = nm.Nodes.Add("MemberSuffix", "Name Suffix");
            _ = nm.Nodes.Add("SubscriberSSN", "Sub. SSN");

            TreeNode phone = tvwTable.Nodes.Add("Contact Numbers", "Contact Numbers");
            _ = phone.Nodes.Add("CommunicationNumber1", "Phone #1");
            _ = phone.Nodes.Add("CommunicationNumber2", "Phone #2");
            _ = phone.Nodes.Add("CommunicationNumber3", "Email");

            TreeNode addr = tvwTable.Nodes.Add("Member Address", "Member Address");
            _ = addr.Nodes.Add("MemberAddress1", "Street Address 1");
            _ = addr.Nodes.Add("MemberAddress2", "Street Address 2");
            _ = addr.Nodes.Add("MemberCity", "City");
            _ = addr.Nodes.Add("MemberState", "State");
            _ = addr.Nodes.Add("MemberZip", "Zip");
            _ = addr.Nodes.Add("MemberCountry", "Country");

            TreeNode demo = tvwTable.Nodes.Add("Member Demographics", "Member Demographics");
            _ = demo.Nodes.Add("MemberBirthday", "Birth Day");
            _ = demo.Nodes.Add("MemberRace1", "Gender");
            _ = demo.Nodes.Add("MemberMaritialStatus", "Marital Status");

            TreeNode PsnNm = tvwTable.Nodes.Add("Previous Name", "Previous Name");
            _ = PsnNm.Nodes.Add("OldLastName", "Old Last Name");
            _ = PsnNm.Nodes.Add("OldFirstName", "Old First Name");
            _ = PsnNm.Nodes.Add("OldSSN", "SSN");

            TreeNode mail = tvwTable.Nodes.Add("Mailing", "Mailing Address");
            _ = mail.Nodes.Add("MailingAddress1", "Street Address 1");
            _ = mail.Nodes.Add("MailingAddress2", "Street Address 2");
            _ = mail.Nodes.Add("MailingCity", "City");
            _ = mail.Nodes.Add("MailingState", "State");
            _ = mail.Nodes.Add("MailingZip", "Zip");
            _ = mail.Nodes.Add("MailingCountry", "Country");

            TreeNode custod = tvwTable.Nodes.Add("Custodian", "Custodial Parent Information");
            _ = custod.Nodes.Add("CustodianLastName", "Last Name");
            _ = custod.Nodes.Add("CustodianFirstName", "First Name");
            _ = custod.Nodes.Add("CustodianMiddleName", "Middle Name");
            _ = custod.Nodes.Add("CustodianSSN", "SSN");

            // The custodian address fields go under the same custodial parent group as the name
            // fields rather than a separate group.
            _ = custod.Nodes.Add("CustodianAddress1", "Street Address 1");
            _ = custod.Nodes.Add("CustodianAddress2", "Street Address 2");
            _ = custod.Nodes.Add("CustodianCity", "City");
            _ = custod.Nodes.Add("CustodianState", "State");
            _ = custod.Nodes.Add("CustodianZip", "Zip");

            TreeNode disb = tvwTable.Nodes.Add("Disability", "Disability");
            _ = disb.Nodes.Add("DisabilityType", "Disability Type");
            _ = disb.Nodes.Add("DisabilityBegin", "Begin Date");
            _ = disb.Nodes.Add("DisabilityEnd", "End Date");

            TreeNode inc = tvwTable.Nodes.Add("Income", "Income");
            _ = inc.Nodes.Add("IncomeFrequency", "IncomeFrequency");
            _ = inc.Nodes.Add("WageAmount", "WageAmount");
            _ = inc.Nodes.Add("HoursWorked", "HoursWorked");
            _ = inc.Nodes.Add("WorkLocation", "WorkLocation");
            _ = inc.Nodes.Add("SalaryGrade", "SalaryGrade");

            TreeNode hc = tvwTable.Nodes.Add("HealthCoverage", "Health Coverage");
            _ = hc.Nodes.Add("MaintenanceActionCode", "Ind. Action Code");
            _ = hc.Nodes.Add("MaintenanceType", "Type");
            _ = hc.Nodes.Add("CoverageDescription", "Coverage Description");
            _ = hc.Nodes.Add("CoverageLevel", "Coverage Level");
            _ = hc.Nodes.Add("MaintEffectiveDate", "Maint. Effective Date");
            _ = hc.Nodes.Add("BenefitBegin", "Benefit Begin Date");
            _ = hc.Nodes.Add("BenefitEnd", "Benefit End Date");
            _ = hc.Nodes.Add("GroupID", "Group ID");
            _ = hc.Nodes.Add("CoInsuranceActual", "Co-insurance - Actual Amount");
            _ = hc.Nodes.Add("CoPaymentAMT", "Co-Payment Amount");
            _ = hc.Nodes.Add("DeductibleAMT", "Deductible Amount");
            _ = hc.Nodes.Add("ExpectedExpenditureAMT", "Expected Expenditure Amount");
            _ = hc.Nodes.Add("OtherUnlistedAMT", "Other Unlisted Amount");
            _ = hc.Nodes.Add("PremiumAMT", "Premium Amount");
            _ = hc.Nodes.Add("SpendDown", "Spend Down Amount");

            TreeNode pcp = tvwTable.Nodes.Add("ProviderInfo", "PCP Information");
            _ = pcp.Nodes.Add("ProviderNumber", "Provider Number");
            _ = pcp.Nodes.Add("ProviderType", "Provider Type");
            _ = pcp.Nodes.Add("ProviderLastName", "Last Name");
            _ = pcp.Nodes.Add("ProviderFirstName", "First Name");
            _ = pcp.Nodes.Add("ProviderMiddleName", "Middle Name");
            _ = pcp.Nodes.Add("ProviderTaxID", "Federal Tax ID");
            _ = pcp.Nodes.Add("CurrentPatient", "Current Patient?");
            _ = pcp.Nodes.Add("ProviderCity", "City");
            _ = pcp.Nodes.Add("ProviderState", "State");
            _ = pcp.Nodes.Add("PCP_ActionCode", "PCP Action Code");
            _ = pcp.Nodes.Add("PCP_Date", "Effective Date");
            _ = pcp.Nodes.Add("PCP_Reason", "Reason");

            TreeNode cob = tvwTable.Nodes.Add("COB", "COB Information");
            _ = cob.Nodes.Add("COB_Sequence", "COB Sequence");
            _ = cob.Nodes.Add("COB_Policy", "COB Group/Policy Number");
            _ = cob.Nodes.Add("COB_Code", "COB Code");
            _ = cob.Nodes.Add("COB_SSN", "SSN");
            _ = cob.Nodes.Add("COB_Begin", "Begin Date");
            _ = cob.Nodes.Add("COB_End", "End Date");
            tvwTable.Visible = true;
            tvwTable.ExpandAll();
            tvwTable.ResumeLayout(false);
            tvwTable.PerformLayout();
            // Selecting the first group node leaves a defined selection after the rebuild.
            tvwTable.SelectedNode = tvwTable.Nodes[0];
        }

        /// <summary>
        /// Fills both trees before any saved selection is applied; the Dirty reset here is repeated
        /// in Load because checking saved fields afterwards marks the form dirty again.
        /// </summary>
        private void FillTreeView()
        {
            FillTreeViewExcelHeader();

            FillTreeViewExcelTable();

            Dirty = false;
        }

        /// <summary>
        /// Order matters: the trees must exist before saved fields can be checked, and
        /// CheckSelectedFields assigns _reg, which CheckFormat reads. Checking nodes and options
        /// raises AfterCheck and CheckedChanged, which set Dirty, so the final reset leaves Save
        /// disabled until the user changes something.
        /// </summary>
        private void FrmExcelSetup_Load(object sender, EventArgs e)
        {
            FillTreeView();

            CheckSelectedFields();

            CheckFormat();

            Dirty = false;
        }

        /// <summary>
        /// Maps the stored format string to a radio button. A missing value, or one outside the
        /// three lowercase strings (for example "XLSX"), leaves every option unchecked.
        /// </summary>
        private void CheckFormat()
        {
            if (_reg["SpreadsheetFormat"] == null)
            {
                return;
            }

            switch (_reg["SpreadsheetFormat"].ToString())
            {
                case "xls":
                    optXls.Checked = true;
                    break;

                case "xlsx":
                    optXlsx.Checked = true;
                    break;

                case "ods":
                    optOds.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Fetches the registry wrapper, then marks the nodes saved under "ExcelHeaderFields" and
        /// "ExcelTableFields" in the matching trees.
        /// </summary>
        private void CheckSelectedFields()
        {
            _reg = Registry834.GetRegistryWrapper();

            SQLSetupUtil.CheckSelectedFieldsInTree(_reg, "ExcelHeaderFields", tvwHeader);

            SQLSetupUtil.CheckSelectedFieldsInTree(_reg, "ExcelTableFields", tvwTable);
        }

        /// <summary>
        /// Passes the check event to SQLSetupUtil.SelectChildren, then flags the form as changed so
        /// Save becomes enabled.
        /// </summary>
        private void TvwHeader_AfterCheck(object sender, TreeViewEventArgs e)
        {
            SQLSetupUtil.SelectChildren(e);
            Dirty = true;
        }

        /// <summary>
        /// Same handling as the header tree, applied to the table tree.
        /// </summary>
        private void TvwTable_AfterCheck(object sender, TreeViewEventArgs e)
        {
            SQLSetupUtil.SelectChildren(e);
            Dirty = true;
        }

        /// <summary>
        /// Stores the checked nodes of each tree under the same registry names that
        /// CheckSelectedFields reads, so the next Load restores them.
        /// </summary>
        private void CheckedNodesInArrays()
        {
            _reg.SetFieldInArray("ExcelHeaderFields", SQLSetupUtil.CheckedNodesInArrays(tvwHeader));

            _reg.SetFieldInArray("ExcelTableFields", SQLSetupUtil.CheckedNodesInArrays(tvwTable));
        }

        /// <summary>
        /// When no option is checked, the stored format is left as it was.
        /// </summary>
        private void FormatInRegistry()
        {
            if (optXls.Checked)
            {
                _reg["SpreadsheetFormat"] = "xls";
            }
            else if (optXlsx.Checked)
            {
                _reg["SpreadsheetFormat"] = "xlsx";
            }
            else if (optOds.Checked)
            {
                _reg["SpreadsheetFormat"] = "ods";
            }
        }

        /// <summary>
        /// If xls or xlsx is chosen but Excel is not registered, the user is warned, ODS is
        /// selected instead and nothing is saved; selecting ODS raises CheckedChanged, so Save
        /// stays enabled for a second try. Any exception while saving is logged and the form stays
        /// open.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (CheckExcel())
                {
                    _ = HIPAAMessageBox.ShowWarning("To create XLS or XLSX files you need to have Excel installed");

                    optOds.Checked = true;
                    return;
                }

                CheckedNodesInArrays();

                FormatInRegistry();

                // Clearing Dirty disables Save before Close, so FrmExcelSetup_FormClosing skips
                // the unsaved-changes prompt.
                Dirty = false;
                Close();
            }
            catch (Exception ex)
            {
                Log834.GetLog().ErrorMessage(ex);
            }
        }

        /// <summary>
        /// Returns true when Excel appears to be missing. ODS, or no option at all, returns false
        /// without probing. For xls or xlsx it looks up the "Excel.Application" ProgID;
        /// GetTypeFromProgID returns null when that ProgID is not registered, and any exception
        /// from the lookup is logged and also counted as missing.
        /// </summary>
        private bool CheckExcel()
        {
            bool excelMissing;

            if (optXlsx.Checked || optXls.Checked)
            {
                try
                {
                    excelMissing = Type.GetTypeFromProgID("Excel.Application") == null;
                }
                catch (Exception ex)
                {
                    Log834.GetLog().ErrorMessage(ex);
                    excelMissing = true;
                }
            }
            else
            {
                return false;
            }

            return excelMissing;
        }

        /// <summary>
        /// Uses the Save button's Enabled state as the unsaved-changes marker. When it is enabled,
        /// any answer other than Yes cancels the close and keeps the form open.
        /// </summary>
        private void FrmExcelSetup_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!btnSave.Enabled)
            {
                return;
            }

            if (HIPAAMessageBox.ShowConfirmation("You have not saved your configuration. Are you sure?") != DialogResult.Yes)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// CheckedChanged fires on both the option being cleared and the one being set, so one
        /// click sets Dirty twice; the result is the same.
        /// </summary>
        private void OptXls_CheckedChanged(object sender, EventArgs e) => Dirty = true;

        private void OptXlsx_CheckedChanged(object sender, EventArgs e) => Dirty = true;

        private void OptOds_CheckedChanged(object sender, EventArgs e) => Dirty = true;

        /// <summary>
        /// One help topic serves both the Help button and the form's HelpRequested event, which F1
        /// raises.
        /// </summary>
        private void ShowHelp() => HelpBase.ShowHelp(this, "msexcelspreadsheet_2.htm");

        private void CmdHelp_Click_1(object sender, EventArgs e) => ShowHelp();

        private void FrmExcelSetup_HelpRequested(object sender, HelpEventArgs e) => ShowHelp();
    }
}
