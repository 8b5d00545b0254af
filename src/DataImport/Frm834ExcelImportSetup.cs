/*
 * Lets the user pick which enrollment fields an Excel or CSV import will carry, then either stores
 * that pick or writes an empty template whose column headings are the picked field names. Three
 * checkbox trees (header, detail and reporting categories) are rebuilt in code. They are checked
 * through SQLSetupUtil.CheckSelectedFieldsInTree with _reg and the stored key names, and on load
 * their red-coloured nodes are checked as required. Checking a group node cascades to its
 * children, checking a child checks its group, and every check marks the form dirty; that enables
 * the save button and makes closing ask for confirmation. Templates are built from each checked
 * field's Name: .xlsx output goes through EPPlus as one sheet per tree or one sheet with a marker
 * row per tree, and .csv output is three marker-prefixed lines. Saving and template creation both
 * first require every red field in the header and detail trees to be checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Windows.Forms;
using OfficeOpenXml;
using HIPAAUtilities.Database;
using HIPAABase.Messages;
using HIPAAUtilities;
using HIPAAEnrollmentMaster.Classes;
using System.Drawing;
using HIPAAClaimMaster.DataImport;
using HIPAABase;

namespace HIPAAEnrollmentMaster.DataImport
{
    #region Frm834ExcelImportSetup
    public partial class Frm834ExcelImportSetup : Form
    {
        #region Constants
        /// <summary>
        /// Key for the header tree's selection. It is passed both to CheckSelectedFieldsInTree when
        /// the form loads and to SetFieldInArray in SaveFields, so the load and save paths stay
        /// paired only while both use this same constant.
        /// </summary>
        private const string ENROLLMENT_FIELDS_IMPORT = "EnrollmentFieldsImport";
        /// <summary>
        /// Key for the detail tree's selection, used the same paired way by CheckSelectedFields and
        /// SaveFields.
        /// </summary>
        private const string ENROLLMENT_DETAIL_FIELDS_IMPORT = "EnrollmentDetailFieldsImport";
        /// <summary>
        /// Key for the reporting-category tree's selection, used the same paired way by
        /// CheckSelectedFields and SaveFields.
        /// </summary>
        private const string ENROLLMENT_REPORTING_CATEGORY_IMPORT = "EnrollmentReportingCategoryFieldsImport";
        #endregion // Constants

        #region Member Fields
        /// <summary>
        /// Obtained once in the constructor and never replaced. It is the only store the form hands
        /// both to the load-time check path and to SaveFields.
        /// </summary>
        private readonly Registry834 _reg;
        #endregion // Member Fields

        /// <summary>
        /// The constructor only builds the controls and gets the registry wrapper; the trees stay
        /// empty until the Load handler fills them.
        /// </summary>
        public Frm834ExcelImportSetup()
        {
            InitializeComponent();
            // Runs after InitializeComponent, but nothing in the designer code reads _reg, so this
            // order has no effect on the controls.
            _reg = Registry834.GetRegistryWrapper();
        }

        /// <summary>
        /// Public, static and writable. The three NodeMouseClick handlers convert a clicked node's
        /// Tag to a string and compare it with this value, so changing it at run time changes which
        /// nodes open the value list.
        /// </summary>
        public static string DefaultValue = "DefaultValue";

        #region Utility Function

        /// <summary>
        /// Used only by the Load handler. The fill step must run first because each Fill method
        /// clears its tree, which would wipe any checks applied before it.
        /// </summary>
        private void FillTreeViewAndCheck()
        {
            FillTreeView();
            CheckSelectedFields();
        }

        /// <summary>
        /// Applies the stored selection to each tree under its own key. It expects FillTreeView to
        /// have run, since it can only check nodes that already exist.
        /// </summary>
        private void CheckSelectedFields()
        {
            SQLSetupUtil.CheckSelectedFieldsInTree(_reg, ENROLLMENT_FIELDS_IMPORT, tvwHeader);
            SQLSetupUtil.CheckSelectedFieldsInTree(_reg, ENROLLMENT_DETAIL_FIELDS_IMPORT, tvwDetail);
            SQLSetupUtil.CheckSelectedFieldsInTree(_reg, ENROLLMENT_REPORTING_CATEGORY_IMPORT, tvwCategories);
        }

        /// <summary>
        /// Rebuilds all three trees from scratch. Every check the user made and every node removed
        /// by the selected-only view is discarded, which is why callers follow it with
        /// CheckSelectedFields.
        /// </summary>
        private void FillTreeView()
        {
            FillTreeViewEnrollmentHeader();
            FillTreeViewEnrollmentDetail();
            FillTreeViewReportingCategories();
        }

        #region Enrollment Header Fields
        /// <summary>
        /// Builds the header tree as one top-level key field followed by top-level group nodes,
        /// each holding its field nodes one level down. For each Nodes.Add call, the first argument
        /// becomes the node's Name, which is what templates write as the column heading. The second
        /// argument is only the shown text, so "SubscriberNumber (REF*0F)" is displayed but
        /// "SubscriberNumber" is written.
        /// </summary>
        private void FillTreeViewEnrollmentHeader()
        {
            // The tree is hidden and its layout suspended while several hundred nodes are added.
            // Both are undone at the end of the method.
            tvwHeader.Visible = false;
            tvwHeader.Nodes.Clear();
            tvwHeader.SuspendLayout();

            // The only childless top-level node in this tree. GetOnlySelectedFieldsInTree and
            // ValidateRequiredFields test a childless top-level node directly rather than through
            // children, and ShowOnlySelectedFieldsInTree keeps it because its text starts with
            // "EnrollmentID ".
            SQLSetupUtil.SetRequired(tvwHeader.Nodes.Add("EnrollmentID", "EnrollmentID (Key)"));
            // 
            // File Level Stuff
            // 
            TreeNode nodeFileData = tvwHeader.Nodes.Add("FileData", "File Level Data");
            // Field nodes sit one level under their group. Every reader in this form (selection,
            // validation, expand and filter) looks at most one level deep, so a field added any
            // deeper would never be exported or validated.
            nodeFileData.Nodes.Add("TradingPartnerID", "TradingPartnerID");
            nodeFileData.Nodes.Add("SendersApplicationCode", "SendersApplicationCode");
            nodeFileData.Nodes.Add("ReceiversApplicationCode", "ReceiversApplicationCode");
            nodeFileData.Nodes.Add("EDIFileName", "EDIFileName");
            nodeFileData.Nodes.Add("ImageFilePath", "ImageFilePath");
            nodeFileData.Nodes.Add("ImageFileName", "ImageFileName");
            nodeFileData.Nodes.Add("LoadDate", "LoadDate");
            nodeFileData.Nodes.Add("LoadTime", "LoadTime");

            // 
            // Additional File Level Data
            // 
            TreeNode nodeAdditionalFileData = tvwHeader.Nodes.Add("AddiFileData", "Additional File Level Data");
            nodeAdditionalFileData.Nodes.Add("AuthInfoType", "AuthInfoType");
            nodeAdditionalFileData.Nodes.Add("AuthInfo", "AuthInfo");
            nodeAdditionalFileData.Nodes.Add("SecurityInfoType", "SecurityInfoType");
            nodeAdditionalFileData.Nodes.Add("SecurityInfo", "SecurityInfo");
            nodeAdditionalFileData.Nodes.Add("InterchangeReceiverIDType", "InterchangeReceiverIDType");
            nodeAdditionalFileData.Nodes.Add("InterchangeReceiverID", "InterchangeReceiverID");
            nodeAdditionalFileData.Nodes.Add("InterchangeDate", "InterchangeDate");
            nodeAdditionalFileData.Nodes.Add("InterchangeTime", "InterchangeTime");
            nodeAdditionalFileData.Nodes.Add("InterchangeControlNo", "InterchangeControlNo");
            nodeAdditionalFileData.Nodes.Add("AckRequested", "AckRequested");
            nodeAdditionalFileData.Nodes.Add("AppSenderCode", "AppSenderCode");
            nodeAdditionalFileData.Nodes.Add("AppRecieverCode", "AppRecieverCode");
            nodeAdditionalFileData.Nodes.Add("GroupCreationDate", "GroupCreationDate");
            nodeAdditionalFileData.Nodes.Add("GroupCreationTime", "GroupCreationTime");
            nodeAdditionalFileData.Nodes.Add("GroupControlNo", "GroupControlNo");
            nodeAdditionalFileData.Nodes.Add("TransactionSetControlNo", "TransactionSetControlNo");
            // 
            // ST / BGN
            // 
            TreeNode nodeHeader = tvwHeader.Nodes.Add("Header", "Header Data");
            nodeHeader.Nodes.Add("Purpose", "Purpose");
            nodeHeader.Nodes.Add("TransactionID", "TransactionID");
            nodeHeader.Nodes.Add("TransactionDate", "TransactionDate");
            nodeHeader.Nodes.Add("TransactionTime", "TransactionTime");
            // Some fields go through SQLSetupUtil helpers rather than Nodes.Add. They are still
            // children of nodeHeader, so the one-level readers in this form visit them like any
            // other field.
            SQLSetupUtil.AddNode(nodeHeader, "TimeZoneCode");
            SQLSetupUtil.AddNode(nodeHeader, "OriginalTSReference");
            nodeHeader.Nodes.Add("Action", "Action");
            // Fields added with AddDefaultNode are the ones meant to open the value list on click.
            // tvwHeader_NodeMouseClick decides this only by comparing the node's Tag with
            // DefaultValue, not by how the node was added.
            SQLSetupUtil.AddDefaultNode(nodeHeader, "MasterPolicyNumber", "MasterPolicyNumber");
            nodeHeader.Nodes.Add("EffectiveDate", "EffectiveDate");
            SQLSetupUtil.AddNode(nodeHeader, "DependentTotal");
            SQLSetupUtil.AddNode(nodeHeader, "EmployeeTotal");
            SQLSetupUtil.AddNode(nodeHeader, "MemberTotal");
            nodeHeader.Nodes.Add("ReportStartDate", "ReportStartDate");
            nodeHeader.Nodes.Add("ReportEndDate", "ReportEndDate");
            nodeHeader.Nodes.Add("MaintenanceEffectiveDate", "MaintenanceEffectiveDate");
            nodeHeader.Nodes.Add("EnrollmentDate", "EnrollmentDate");
            nodeHeader.Nodes.Add("PaymentCommencementDate", "PaymentCommencementDate");
            // 
            // N1 - PW
            // 
            nodeHeader.Nodes.Add("Sponsor", "Sponsor");
            SQLSetupUtil.AddDefaultNode(nodeHeader, "SponsorIDType", "SponsorIDType");
            nodeHeader.Nodes.Add("SponsorID", "SponsorID");
            // 
            // N1 - IN
            // 
            nodeHeader.Nodes.Add("Payer", "Payer");
            SQLSetupUtil.AddDefaultNode(nodeHeader, "PayerIDType", "PayerIDType");
            nodeHeader.Nodes.Add("PayerID", "PayerID");
            // 
            // N1 - BO
            // 
            SQLSetupUtil.AddDefaultNode(nodeHeader, "BrokerEntityCode", "BrokerEntityCode");
            nodeHeader.Nodes.Add("Broker", "Broker");
            SQLSetupUtil.AddDefaultNode(nodeHeader, "BrokerIDType", "BrokerIDType");
            nodeHeader.Nodes.Add("BrokerID", "BrokerID");
            nodeHeader.Nodes.Add("BrokerAccount", "BrokerAccount");
            nodeHeader.Nodes.Add("BrokerAccount2", "BrokerAccount2");
            // 
            // N1 - TV
            // 
            SQLSetupUtil.AddDefaultNode(nodeHeader, "TPAEntityCode", "TPAEntityCode");
            SQLSetupUtil.AddNode(nodeHeader, "TPA");
            SQLSetupUtil.AddDefaultNode(nodeHeader, "TPAIDType", "TPAIDType");
            SQLSetupUtil.AddNode(nodeHeader, "TPAID");
            SQLSetupUtil.AddNode(nodeHeader, "TPAAccount");
            SQLSetupUtil.AddNode(nodeHeader, "TPAAccount2");

            // 
            // INS stuff
            // 
            TreeNode nodeInsureInfo = tvwHeader.Nodes.Add("Insured", "Insured Information");
            // The insured group is the largest in the header tree. A user check on it cascades to
            // every field below it, including the numbered ID, date, race and language series.
            nodeInsureInfo.Nodes.Add("SubscriberIndicator", "SubscriberIndicator");
            nodeInsureInfo.Nodes.Add("Relationship", "Relationship");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MaintenanceType", "MaintenanceType");
            nodeInsureInfo.Nodes.Add("MaintenanceReason", "MaintenanceReason");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "BenefitStatus", "BenefitStatus");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MedicarePlanCode", "MedicarePlanCode");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MedicareEligibilityReason", "MedicareEligibilityReason");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "COBRACode", "COBRACode");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "EmploymentStatus", "EmploymentStatus");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "StudentStatus", "StudentStatus");
            nodeInsureInfo.Nodes.Add("HandicapIndicator", "HandicapIndicator");
            nodeInsureInfo.Nodes.Add("DeathDate", "DeathDate");
            nodeInsureInfo.Nodes.Add("ConfidentialityCode", "ConfidentialityCode");
            nodeInsureInfo.Nodes.Add("BirthSequence", "BirthSequence");
            nodeInsureInfo.Nodes.Add("IncomeFrequency", "IncomeFrequency");
            nodeInsureInfo.Nodes.Add("WageAmount", "WageAmount");
            nodeInsureInfo.Nodes.Add("HoursWorked", "HoursWorked");
            nodeInsureInfo.Nodes.Add("WorkLocation", "WorkLocation");
            nodeInsureInfo.Nodes.Add("SalaryGrade", "SalaryGrade");
            // 
            // REF
            // 
            nodeInsureInfo.Nodes.Add("SubscriberNumber", "SubscriberNumber (REF*0F)");
            nodeInsureInfo.Nodes.Add("PolicyNumber", "PolicyNumber (REF*1L)");
            // Each MemberIDTypeN qualifier is added right before its MemberIDN value, for N from 1
            // to 13. In the templates the pair therefore lands in adjacent columns, because column
            // order follows tree order.
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType1", "MemberIDType1");
            nodeInsureInfo.Nodes.Add("MemberID1", "MemberID1");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType2", "MemberIDType2");
            nodeInsureInfo.Nodes.Add("MemberID2", "MemberID2");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType3", "MemberIDType3");
            nodeInsureInfo.Nodes.Add("MemberID3", "MemberID3");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType4", "MemberIDType4");
            nodeInsureInfo.Nodes.Add("MemberID4", "MemberID4");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType5", "MemberIDType5");
            nodeInsureInfo.Nodes.Add("MemberID5", "MemberID5");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType6", "MemberIDType6");
            nodeInsureInfo.Nodes.Add("MemberID6", "MemberID6");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType7", "MemberIDType7");
            nodeInsureInfo.Nodes.Add("MemberID7", "MemberID7");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType8", "MemberIDType8");
            nodeInsureInfo.Nodes.Add("MemberID8", "MemberID8");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType9", "MemberIDType9");
            nodeInsureInfo.Nodes.Add("MemberID9", "MemberID9");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType10", "MemberIDType10");
            nodeInsureInfo.Nodes.Add("MemberID10", "MemberID10");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType11", "MemberIDType11");
            nodeInsureInfo.Nodes.Add("MemberID11", "MemberID11");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType12", "MemberIDType12");
            nodeInsureInfo.Nodes.Add("MemberID12", "MemberID12");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType13", "MemberIDType13");
            nodeInsureInfo.Nodes.Add("MemberID13", "MemberID13");
            nodeInsureInfo.Nodes.Add("PriorCoverageMonths", "PriorCoverageMonths");
            // 
            // DTP
            // 
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "DateType1", "DateType1");
            nodeInsureInfo.Nodes.Add("Date1", "Date1");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "DateType2", "DateType2");
            nodeInsureInfo.Nodes.Add("Date2", "Date2");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "DateType3", "DateType3");
            nodeInsureInfo.Nodes.Add("Date3", "Date3");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "DateType4", "DateType4");
            SQLSetupUtil.AddNode(nodeInsureInfo, "Date4");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "DateType5", "DateType5");
            SQLSetupUtil.AddNode(nodeInsureInfo, "Date5");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "DateType6", "DateType6");
            SQLSetupUtil.AddNode(nodeInsureInfo, "Date6");
            // 
            // NM1 - IL
            // 
            nodeInsureInfo.Nodes.Add("MemberLastName", "MemberLastName");
            nodeInsureInfo.Nodes.Add("MemberFirstName", "MemberFirstName");
            nodeInsureInfo.Nodes.Add("MemberMiddleName", "MemberMiddleName");
            SQLSetupUtil.AddNode(nodeInsureInfo, "MemberPrefix");
            SQLSetupUtil.AddNode(nodeInsureInfo, "MemberSuffix");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "MemberIDType", "MemberIDType");
            nodeInsureInfo.Nodes.Add("MemberID", "MemberID");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "CommQual1", "CommQual1");
            nodeInsureInfo.Nodes.Add("CommunicationNumber1", "CommunicationNumber1");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "CommQual2", "CommQual2");
            nodeInsureInfo.Nodes.Add("CommunicationNumber2", "CommunicationNumber2");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "CommQual3", "CommQual3");
            SQLSetupUtil.AddNode(nodeInsureInfo, "CommunicationNumber3");
            // 
            // N3, N4
            // 
            nodeInsureInfo.Nodes.Add("MemberAddress1", "MemberAddress1");
            nodeInsureInfo.Nodes.Add("MemberAddress2", "MemberAddress2");
            nodeInsureInfo.Nodes.Add("MemberCity", "MemberCity");
            nodeInsureInfo.Nodes.Add("MemberState", "MemberState");
            nodeInsureInfo.Nodes.Add("MemberZip", "MemberZip");
            nodeInsureInfo.Nodes.Add("MemberCountry", "MemberCountry");
            nodeInsureInfo.Nodes.Add("MemberArea", "MemberArea");
            nodeInsureInfo.Nodes.Add("MemberCounty", "MemberCounty");
            nodeInsureInfo.Nodes.Add("MemberSubdivision", "MemberSubdivision");
            // 
            // DMG
            // 
            nodeInsureInfo.Nodes.Add("MemberBirthday", "MemberBirthday");
            nodeInsureInfo.Nodes.Add("MemberSex", "MemberSex");
            nodeInsureInfo.Nodes.Add("MemberMaritialStatus", "MemberMaritialStatus");
            // 
            // Race Info
            // 
            nodeInsureInfo.Nodes.Add("MemberRace1", "MemberRace1");
            nodeInsureInfo.Nodes.Add("MemberRace2", "MemberRace2");
            // 
            // DMG_010_3B_Race
            // 
            for (int i = 2; i <= 10; i++)
            {
                // For i from 2 through 10 this adds a qualifier node and then a value node, giving
                // 18 fields. For example, i = 2 adds MemberRace2_1 then MemberRace2_2, and i = 10
                // ends with MemberRace10_2. MemberRace1 and MemberRace2 above are separate plain
                // fields.
                SQLSetupUtil.AddDefaultNode(nodeInsureInfo, $"MemberRace{i}_1", $"MemberRace{i}_1");
                SQLSetupUtil.AddNode(nodeInsureInfo, $"MemberRace{i}_2");
            }
            // Added after the loop, so it follows MemberRace10_2 in the tree and in any template
            // column order.
            nodeInsureInfo.Nodes.Add("MemberRaceCollection", "MemberRaceCollection");
            // 
            // Other
            // 
            nodeInsureInfo.Nodes.Add("MemberCitizenshipStatus", "MemberCitizenshipStatus");
            nodeInsureInfo.Nodes.Add("CoInsurance", "CoInsurance");
            nodeInsureInfo.Nodes.Add("CoPayment", "CoPayment");
            nodeInsureInfo.Nodes.Add("Deductible", "Deductible");
            nodeInsureInfo.Nodes.Add("Premium", "Premium");
            SQLSetupUtil.AddNode(nodeInsureInfo, "ExpectedExpenditure");
            SQLSetupUtil.AddNode(nodeInsureInfo, "OtherUnlistedAmt");
            SQLSetupUtil.AddNode(nodeInsureInfo, "SpendDown");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "HealthRelatedCode", "HealthRelatedCode");
            nodeInsureInfo.Nodes.Add("Height", "Height");
            nodeInsureInfo.Nodes.Add("Weight", "Weight");

            // 
            // LUI
            // 
            nodeInsureInfo.Nodes.Add("LanguageCodeList", "LanguageCodeList");
            nodeInsureInfo.Nodes.Add("Language", "Language");
            nodeInsureInfo.Nodes.Add("LanguageDescription", "LanguageDescription");
            // LanguageUse, LanguageUse2 and LanguageUse3 close each of the three language blocks.
            // Each block keeps code list, language, description and use together in that order.
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "LanguageUse", "LanguageUse");
            SQLSetupUtil.AddNode(nodeInsureInfo, "LanguageCodeList2");
            SQLSetupUtil.AddNode(nodeInsureInfo, "Language2");
            SQLSetupUtil.AddNode(nodeInsureInfo, "LanguageDescription2");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "LanguageUse2", "LanguageUse2");
            SQLSetupUtil.AddNode(nodeInsureInfo, "LanguageCodeList3");
            SQLSetupUtil.AddNode(nodeInsureInfo, "Language3");
            SQLSetupUtil.AddNode(nodeInsureInfo, "LanguageDescription3");
            SQLSetupUtil.AddDefaultNode(nodeInsureInfo, "LanguageUse3", "LanguageUse3");

            // 
            // Incorrect Loop
            // 
            TreeNode nodeIncorrectInfo = tvwHeader.Nodes.Add("Incorrect Information", "Incorrect Information");
            // The key here contains a space. Group keys are never written to templates, because
            // GetOnlySelectedFieldsInTree only collects the names of childless top-level nodes and
            // of group children.
            nodeIncorrectInfo.Nodes.Add("IncorrectLastName", "IncorrectLastName");
            nodeIncorrectInfo.Nodes.Add("IncorrectFirstName", "IncorrectFirstName");
            nodeIncorrectInfo.Nodes.Add("IncorrectMiddleName", "IncorrectMiddleName");
            SQLSetupUtil.AddDefaultNode(nodeIncorrectInfo, "IncorrectIDType", "IncorrectIDType");
            nodeIncorrectInfo.Nodes.Add("IncorrectID", "IncorrectID");
            nodeIncorrectInfo.Nodes.Add("IncorrectBirthday", "IncorrectBirthday");
            nodeIncorrectInfo.Nodes.Add("IncorrectSex", "IncorrectSex");
            // 
            // Mailing
            // 
            TreeNode nodeMailingInfo = tvwHeader.Nodes.Add("Mailing", "Mailing Address");
            // Mailing, employer, school, custodian and responsible-party groups each end with
            // address, city, state, zip, country and subdivision fields. Their headings therefore
            // come out in that order within each group's run of columns.
            nodeMailingInfo.Nodes.Add("MailingAddress1", "MailingAddress1");
            nodeMailingInfo.Nodes.Add("MailingAddress2", "MailingAddress2");
            nodeMailingInfo.Nodes.Add("MailingCity", "MailingCity");
            nodeMailingInfo.Nodes.Add("MailingState", "MailingState");
            nodeMailingInfo.Nodes.Add("MailingZip", "MailingZip");
            nodeMailingInfo.Nodes.Add("MailingCountry", "MailingCountry");
            nodeMailingInfo.Nodes.Add("MailingSubdivision", "MailingSubdivision");
            // 
            // Employer
            // 
            TreeNode nodeEmployerInfo = tvwHeader.Nodes.Add("Employer", "Employer Information");
            nodeEmployerInfo.Nodes.Add("EmployerName", "EmployerName");
            SQLSetupUtil.AddNode(nodeEmployerInfo, "EmployerFirstName");
            SQLSetupUtil.AddNode(nodeEmployerInfo, "EmployerMiddleName");
            SQLSetupUtil.AddNode(nodeEmployerInfo, "EmployerPrefix");
            SQLSetupUtil.AddNode(nodeEmployerInfo, "EmployerSuffix");
            nodeEmployerInfo.Nodes.Add("EmployerID", "EmployerID");
            SQLSetupUtil.AddDefaultNode(nodeEmployerInfo, "EmployerCommQual1", "EmployerCommQual1");
            nodeEmployerInfo.Nodes.Add("EmployerCommNumber1", "EmployerCommNumber1");
            SQLSetupUtil.AddDefaultNode(nodeEmployerInfo, "EmployerCommQual2", "EmployerCommQual2");
            nodeEmployerInfo.Nodes.Add("EmployerCommNumber2", "EmployerCommNumber2");
            SQLSetupUtil.AddDefaultNode(nodeEmployerInfo, "EmployerCommQual3", "EmployerCommQual3");
            SQLSetupUtil.AddNode(nodeEmployerInfo, "EmployerCommNumber3");
            nodeEmployerInfo.Nodes.Add("EmployerAddress1", "EmployerAddress1");
            nodeEmployerInfo.Nodes.Add("EmployerAddress2", "EmployerAddress2");
            nodeEmployerInfo.Nodes.Add("EmployerCity", "EmployerCity");
            nodeEmployerInfo.Nodes.Add("EmployerState", "EmployerState");
            nodeEmployerInfo.Nodes.Add("EmployerZip", "EmployerZip");
            nodeEmployerInfo.Nodes.Add("EmployerCountry", "EmployerCountry");
            nodeEmployerInfo.Nodes.Add("EmployerSubdivision", "EmployerSubdivision");
            // 
            // School
            // 
            TreeNode nodeSchoolInfo = tvwHeader.Nodes.Add("School", "School Information");
            nodeSchoolInfo.Nodes.Add("SchoolName", "SchoolName");
            SQLSetupUtil.AddDefaultNode(nodeSchoolInfo, "SchoolCommQual1", "SchoolCommQual1");
            nodeSchoolInfo.Nodes.Add("SchoolCommNumber1", "SchoolCommNumber1");
            SQLSetupUtil.AddDefaultNode(nodeSchoolInfo, "SchoolCommQual2", "SchoolCommQual2");
            nodeSchoolInfo.Nodes.Add("SchoolCommNumber2", "SchoolCommNumber2");
            SQLSetupUtil.AddDefaultNode(nodeSchoolInfo, "SchoolCommQual3", "SchoolCommQual3");
            SQLSetupUtil.AddNode(nodeSchoolInfo, "SchoolCommNumber3");
            nodeSchoolInfo.Nodes.Add("SchoolAddress1", "SchoolAddress1");
            nodeSchoolInfo.Nodes.Add("SchoolAddress2", "SchoolAddress2");
            nodeSchoolInfo.Nodes.Add("SchoolCity", "SchoolCity");
            nodeSchoolInfo.Nodes.Add("SchoolState", "SchoolState");
            nodeSchoolInfo.Nodes.Add("SchoolZip", "SchoolZip");
            nodeSchoolInfo.Nodes.Add("SchoolCountry", "SchoolCountry");
            nodeSchoolInfo.Nodes.Add("SchoolSubdivision", "SchoolSubdivision");
            // 
            // Custodian
            // 
            TreeNode nodeCustodianInfo = tvwHeader.Nodes.Add("Custodian", "Custodian Information");
            nodeCustodianInfo.Nodes.Add("CustodianLastName", "CustodianLastName");
            nodeCustodianInfo.Nodes.Add("CustodianFirstName", "CustodianFirstName");
            nodeCustodianInfo.Nodes.Add("CustodianMiddleName", "CustodianMiddleName");
            SQLSetupUtil.AddDefaultNode(nodeCustodianInfo, "CustodianIDType", "CustodianIDType");
            nodeCustodianInfo.Nodes.Add("CustodianID", "CustodianID");
            SQLSetupUtil.AddDefaultNode(nodeCustodianInfo, "CustodianCommQual1", "CustodianCommQual1");
            nodeCustodianInfo.Nodes.Add("CustodianCommNumber1", "CustodianCommNumber1");
            SQLSetupUtil.AddDefaultNode(nodeCustodianInfo, "CustodianCommQual2", "CustodianCommQual2");
            nodeCustodianInfo.Nodes.Add("CustodianCommNumber2", "CustodianCommNumber2");
            SQLSetupUtil.AddDefaultNode(nodeCustodianInfo, "CustodianCommQual3", "CustodianCommQual3");
            SQLSetupUtil.AddNode(nodeCustodianInfo, "CustodianCommNumber3");
            nodeCustodianInfo.Nodes.Add("CustodianAddress1", "CustodianAddress1");
            nodeCustodianInfo.Nodes.Add("CustodianAddress2", "CustodianAddress2");
            nodeCustodianInfo.Nodes.Add("CustodianCity", "CustodianCity");
            nodeCustodianInfo.Nodes.Add("CustodianState", "CustodianState");
            nodeCustodianInfo.Nodes.Add("CustodianZip", "CustodianZip");
            nodeCustodianInfo.Nodes.Add("CustodianCountry", "CustodianCountry");
            nodeCustodianInfo.Nodes.Add("CustodianSubdivision", "CustodianSubdivision");
            // 
            // Responsible
            // 
            TreeNode nodeResponsibleInfo = tvwHeader.Nodes.Add("Responsible", "Responsible Party Information");
            SQLSetupUtil.AddDefaultNode(nodeResponsibleInfo, "ResponsibleType", "ResponsibleType");
            nodeResponsibleInfo.Nodes.Add("ResponsibleLastName", "ResponsibleLastName");
            nodeResponsibleInfo.Nodes.Add("ResponsibleFirstName", "ResponsibleFirstName");
            nodeResponsibleInfo.Nodes.Add("ResponsibleMiddleName", "ResponsibleMiddleName");
            SQLSetupUtil.AddDefaultNode(nodeResponsibleInfo, "ResponsibleIDType", "ResponsibleIDType");
            nodeResponsibleInfo.Nodes.Add("ResponsibleID", "ResponsibleID");
            SQLSetupUtil.AddDefaultNode(nodeResponsibleInfo, "ResponsibleCommQual1", "ResponsibleCommQual1");
            nodeResponsibleInfo.Nodes.Add("ResponsibleCommNumber1", "ResponsibleCommNumber1");
            SQLSetupUtil.AddDefaultNode(nodeResponsibleInfo, "ResponsibleCommQual2", "ResponsibleCommQual2");
            nodeResponsibleInfo.Nodes.Add("ResponsibleCommNumber2", "ResponsibleCommNumber2");
            SQLSetupUtil.AddDefaultNode(nodeResponsibleInfo, "ResponsibleCommQual3", "ResponsibleCommQual3");
            SQLSetupUtil.AddNode(nodeResponsibleInfo, "ResponsibleCommNumber3");
            nodeResponsibleInfo.Nodes.Add("ResponsibleAddress1", "ResponsibleAddress1");
            nodeResponsibleInfo.Nodes.Add("ResponsibleAddress2", "ResponsibleAddress2");
            nodeResponsibleInfo.Nodes.Add("ResponsibleCity", "ResponsibleCity");
            nodeResponsibleInfo.Nodes.Add("ResponsibleState", "ResponsibleState");
            nodeResponsibleInfo.Nodes.Add("ResponsibleZip", "ResponsibleZip");
            nodeResponsibleInfo.Nodes.Add("ResponsibleCountry", "ResponsibleCountry");
            nodeResponsibleInfo.Nodes.Add("ResponsibleSubdivision", "ResponsibleSubdivision");
            // 
            // DropOffLocation
            // 
            TreeNode nodeDropoff = tvwHeader.Nodes.Add("DropOffLocation", "Drop Off Location");
            nodeDropoff.Nodes.Add("DropOffLocationLastName", "DropOffLocationLastName");
            nodeDropoff.Nodes.Add("DropOffLocationFirstName", "DropOffLocationFirstName");
            nodeDropoff.Nodes.Add("DropOffLocationMiddleName", "DropOffLocationMiddleName");
            nodeDropoff.Nodes.Add("DropOffLocationAddress1", "DropOffLocationAddress1");
            nodeDropoff.Nodes.Add("DropOffLocationAddress2", "DropOffLocationAddress2");
            nodeDropoff.Nodes.Add("DropOffLocationCity", "DropOffLocationCity");
            nodeDropoff.Nodes.Add("DropOffLocationState", "DropOffLocationState");
            nodeDropoff.Nodes.Add("DropOffLocationZip", "DropOffLocationZip");
            nodeDropoff.Nodes.Add("DropOffLocationCountry", "DropOffLocationCountry");
            nodeDropoff.Nodes.Add("DropOffLocationSubdivision", "DropOffLocationSubdivision");
            // 
            // Disability
            // 
            TreeNode nodeDisability = tvwHeader.Nodes.Add("Disability", "Disability Information");
            // The disability group is the last one added, so when every field is selected its
            // fields are the last columns of the header template.
            SQLSetupUtil.AddDefaultNode(nodeDisability, "DisabilityType", "DisabilityType");
            nodeDisability.Nodes.Add("DisabilityDiagnosisQual", "DisabilityDiagnosisQual");
            nodeDisability.Nodes.Add("DisabilityDiagnosis", "DisabilityDiagnosis");
            nodeDisability.Nodes.Add("DisabilityBegin", "DisabilityBegin");
            nodeDisability.Nodes.Add("DisabilityEnd", "DisabilityEnd");

            // Undoes the hiding and layout suspension from the start of the method. The groups
            // stay collapsed here, unlike the category tree, which is expanded when it is built.
            tvwHeader.Visible = true;
            tvwHeader.ResumeLayout(false);
            tvwHeader.PerformLayout();
            // Select first node 
            tvwHeader.SelectedNode = tvwHeader.Nodes[0];
        }
        #endregion

        #region Enrollment Detail Fields
        /// <summary>
        /// Builds the detail tree. Unlike the header tree, every top-level node here is a group, so
        /// the key field is only selectable as a child of "Benefit Data".
        /// </summary>
        private void FillTreeViewEnrollmentDetail()
        {
            tvwDetail.Visible = false;
            tvwDetail.Nodes.Clear();
            tvwDetail.SuspendLayout();

            TreeNode nodeBenefitData = tvwDetail.Nodes.Add("BenefitData", "Benefit Data");
            // Here the key is the first child of the benefit group rather than a top-level node.
            // ShowOnlySelectedFieldsInTree therefore removes it when unchecked, and its heading is
            // only written when it is checked.
            SQLSetupUtil.AddNode(nodeBenefitData, "EnrollmentID", "EnrollmentID (Header Table's Key)", true);
            // This field's text matches the header tree's MaintenanceType.
            // tvwDetail_NodeMouseClick therefore opens the list under a different key for this
            // tree.
            SQLSetupUtil.AddDefaultNode(nodeBenefitData, "MaintenanceType", "MaintenanceType");
            SQLSetupUtil.AddDefaultNode(nodeBenefitData, "InsuranceLine", "InsuranceLine");
            nodeBenefitData.Nodes.Add("Description", "Description");
            SQLSetupUtil.AddDefaultNode(nodeBenefitData, "CoverageLevel", "CoverageLevel");
            nodeBenefitData.Nodes.Add("ConditionResponseCode", "ConditionResponseCode");
            nodeBenefitData.Nodes.Add("SignatureDate", "SignatureDate");
            nodeBenefitData.Nodes.Add("EffectiveDate", "EffectiveDate");
            nodeBenefitData.Nodes.Add("PremiumPaidtoDateEnd", "PremiumPaidtoDateEnd");
            nodeBenefitData.Nodes.Add("BenefitBegin", "BenefitBegin");
            nodeBenefitData.Nodes.Add("BenefitEnd", "BenefitEnd");
            nodeBenefitData.Nodes.Add("LastPremiumPaidDate", "LastPremiumPaidDate");
            nodeBenefitData.Nodes.Add("PreviousPeriod", "PreviousPeriod");

            // These four fields show their reference qualifier in the text, but only the Name
            // before the parentheses reaches the template.
            nodeBenefitData.Nodes.Add("PolicyNumber", "PolicyNumber (REF*1L)");
            nodeBenefitData.Nodes.Add("ClientReportingCategory", "ClientReportingCategory (REF*17)");
            nodeBenefitData.Nodes.Add("PaymentPlanType", "PaymentPlanType (REF*ZZ)");
            nodeBenefitData.Nodes.Add("CountyCode", "CountyCode (REF*ZX)");

            // Adds ten qualifier/value pairs in order: CoverageIDQual1, CoverageID1, and so on
            // through CoverageIDQual10, CoverageID10, which is 20 fields.
            for (int i = 1; i <= 10; i++)
            {
                SQLSetupUtil.AddDefaultNode(nodeBenefitData, $"CoverageIDQual{i}", $"CoverageIDQual{i}");
                SQLSetupUtil.AddNode(nodeBenefitData, $"CoverageID{i}");
            }
            nodeBenefitData.Nodes.Add("PriorCoverageMonths", "PriorCoverageMonths");
            SQLSetupUtil.AddDefaultNode(nodeBenefitData, "CoInsurance", "CoInsurance");
            nodeBenefitData.Nodes.Add("CoPayment", "CoPayment");
            nodeBenefitData.Nodes.Add("Deductible", "Deductible");
            nodeBenefitData.Nodes.Add("Premium", "Premium");
            SQLSetupUtil.AddNode(nodeBenefitData, "ExpectedExpenditure");
            SQLSetupUtil.AddNode(nodeBenefitData, "OtherUnlistedAmt");
            SQLSetupUtil.AddNode(nodeBenefitData, "SpendDown");
            // Each pass adds four fields in a fixed order. For example, i = 2 adds
            // IDCardPlanCoverage2, IDCardType2, IDCardCount2 and IDCardAction2, so three passes
            // give 12 fields.
            for (int i = 1; i <= 3; i++)
            {
                SQLSetupUtil.AddNode(nodeBenefitData, $"IDCardPlanCoverage{i}");
                SQLSetupUtil.AddDefaultNode(nodeBenefitData, $"IDCardType{i}", $"IDCardType{i}");
                SQLSetupUtil.AddNode(nodeBenefitData, $"IDCardCount{i}");
                SQLSetupUtil.AddDefaultNode(nodeBenefitData, $"IDCardAction{i}", $"IDCardAction{i}");
            }
            // Adds five provider groups of 30 fields each. Only the suffix differs between groups,
            // so the field sets stay in step.
            for (int i = 1; i <= 5; i++)
            {
                // The first pass uses no suffix and later passes use the number. For example, i =
                // 1 gives ProviderType and PCP_ChangeReason, while i = 3 gives Provider3Type and
                // PCP3_ChangeReason.
                string extra = i == 1 ? "" : $"{i}";
                // The group key follows the same rule: ProviderInfo for the first pass, then
                // Provider2Info through Provider5Info.
                TreeNode nodeProviderInfo = tvwDetail.Nodes.Add($"Provider{extra}Info", $"Provider {extra} Information");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Type");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}LastName");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}FirstName");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}MiddleName");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Prefix");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Suffix");
                SQLSetupUtil.AddDefaultNode(nodeProviderInfo, $"Provider{extra}IDType", $"Provider{extra}IDType");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}ID");
                SQLSetupUtil.AddDefaultNode(nodeProviderInfo, $"Provider{extra}Relationship", $"Provider{extra}Relationship");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Address1");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Address2");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}City");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}State");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Zip");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Country");
                SQLSetupUtil.AddDefaultNode(nodeProviderInfo, $"Provider{extra}LocationQualifier", $"Provider{extra}LocationQualifier");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Location");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Subdivision");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Phone");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Fax");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Email");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}AltPhone");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Beeper");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Cellular");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}Extension");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}HomePhone");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"Provider{extra}WorkPhone");
                // For the PCP fields the suffix goes between "PCP" and the underscore, so the
                // second group gives PCP2_ChangeReason rather than PCP_ChangeReason2.
                SQLSetupUtil.AddNode(nodeProviderInfo, $"PCP{extra}_ChangeReason");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"PCP{extra}_ChangeDate");
                SQLSetupUtil.AddNode(nodeProviderInfo, $"PCP{extra}_ChangeTime");
            }
            //COB
            TreeNode nodeCOB = tvwDetail.Nodes.Add("COB", "COB Information");
            SQLSetupUtil.AddDefaultNode(nodeCOB, "COB_Sequence", "COB_Sequence");
            nodeCOB.Nodes.Add("COB_Policy", "COB_Policy");
            SQLSetupUtil.AddDefaultNode(nodeCOB, "COB_Code", "COB_Code");
            SQLSetupUtil.AddDefaultNode(nodeCOB, "COB_ServiceTypeCode", "COB_ServiceTypeCode");
            nodeCOB.Nodes.Add("COB_GroupNo", "COB_GroupNo");
            SQLSetupUtil.AddNode(nodeCOB, "COB_AccountSuffix");
            SQLSetupUtil.AddNode(nodeCOB, "COB_SSN");
            SQLSetupUtil.AddNode(nodeCOB, "COB_IndividualID");
            nodeCOB.Nodes.Add("COB_Begin", "COB_Begin");
            nodeCOB.Nodes.Add("COB_End", "COB_End");
            SQLSetupUtil.AddDefaultNode(nodeCOB, "COB_Type", "COB_Type");
            nodeCOB.Nodes.Add("COB_Name", "COB_Name");
            SQLSetupUtil.AddDefaultNode(nodeCOB, "COB_IDType", "COB_IDType");
            nodeCOB.Nodes.Add("COB_ID", "COB_ID");
            nodeCOB.Nodes.Add("COB_Address1", "COB_Address1");
            nodeCOB.Nodes.Add("COB_Address2", "COB_Address2");
            nodeCOB.Nodes.Add("COB_City", "COB_City");
            nodeCOB.Nodes.Add("COB_State", "COB_State");
            nodeCOB.Nodes.Add("COB_Zip", "COB_Zip");
            nodeCOB.Nodes.Add("COB_Country", "COB_Country");
            nodeCOB.Nodes.Add("COB_Subdivision", "COB_Subdivision");
            SQLSetupUtil.AddDefaultNode(nodeCOB, "COB_CommQual", "COB_CommQual");
            nodeCOB.Nodes.Add("COB_CommNum", "COB_CommNum");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2Type");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2Name");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2IDType");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2ID");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2Address1");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2Address2");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2City");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2State");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2Zip");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2Country");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2Subdivision");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2CommQual");
            SQLSetupUtil.AddNode(nodeCOB, "COB_Entity2CommNum");
            //COB2
            TreeNode nodeCOB2 = tvwDetail.Nodes.Add("COB2", "COB2 Information");
            SQLSetupUtil.AddDefaultNode(nodeCOB2, "COB2_Sequence", "COB2_Sequence");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Policy");
            SQLSetupUtil.AddDefaultNode(nodeCOB2, "COB2_Code", "COB2_Code");
            SQLSetupUtil.AddDefaultNode(nodeCOB2, "COB2_ServiceTypeCode", "COB2_ServiceTypeCode");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_GroupNo");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_AccountSuffix");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_SSN");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_IndividualID");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Begin");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_End");
            SQLSetupUtil.AddDefaultNode(nodeCOB2, "COB2_Type", "COB2_Type");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Name");
            SQLSetupUtil.AddDefaultNode(nodeCOB2, "COB2_IDType", "COB2_IDType");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_ID");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Address1");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Address2");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_City");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_State");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Zip");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Country");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Subdivision");
            SQLSetupUtil.AddDefaultNode(nodeCOB2, "COB2_CommQual", "COB2_CommQual");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_CommNum");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2Type");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2Name");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2IDType");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2ID");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2Address1");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2Address2");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2City");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2State");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2Zip");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2Country");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2Subdivision");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2CommQual");
            SQLSetupUtil.AddNode(nodeCOB2, "COB2_Entity2CommNum");
            //COB3
            TreeNode nodeCOB3 = tvwDetail.Nodes.Add("COB3", "COB3 Information");
            nodeCOB3.Nodes.Add("COB3_Sequence", "COB3_Sequence");
            nodeCOB3.Nodes.Add("COB3_Policy", "COB3_Policy");
            nodeCOB3.Nodes.Add("COB3_Code", "COB3_Code");
            nodeCOB3.Nodes.Add("COB3_ServiceTypeCode", "COB3_ServiceTypeCode");
            nodeCOB3.Nodes.Add("COB3_GroupNo", "COB3_GroupNo");
            nodeCOB3.Nodes.Add("COB3_AccountSuffix", "COB3_AccountSuffix");
            nodeCOB3.Nodes.Add("COB3_SSN", "COB3_SSN");
            nodeCOB3.Nodes.Add("COB3_IndividualID", "COB3_IndividualID");
            nodeCOB3.Nodes.Add("COB3_Begin", "COB3_Begin");
            nodeCOB3.Nodes.Add("COB3_End", "COB3_End");
            nodeCOB3.Nodes.Add("COB3_Type", "COB3_Type");
            nodeCOB3.Nodes.Add("COB3_Name", "COB3_Name");
            nodeCOB3.Nodes.Add("COB3_IDType", "COB3_IDType");
            nodeCOB3.Nodes.Add("COB3_ID", "COB3_ID");
            nodeCOB3.Nodes.Add("COB3_Address1", "COB3_Address1");
            nodeCOB3.Nodes.Add("COB3_Address2", "COB3_Address2");
            nodeCOB3.Nodes.Add("COB3_City", "COB3_City");
            nodeCOB3.Nodes.Add("COB3_State", "COB3_State");
            nodeCOB3.Nodes.Add("COB3_Zip", "COB3_Zip");
            nodeCOB3.Nodes.Add("COB3_Country", "COB3_Country");
            nodeCOB3.Nodes.Add("COB3_Subdivision", "COB3_Subdivision");
            nodeCOB3.Nodes.Add("COB3_CommQual", "COB3_CommQual");
            nodeCOB3.Nodes.Add("COB3_CommNum", "COB3_CommNum");
            nodeCOB3.Nodes.Add("COB3_Entity2Type", "COB3_Entity2Type");
            nodeCOB3.Nodes.Add("COB3_Entity2Name", "COB3_Entity2Name");
            nodeCOB3.Nodes.Add("COB3_Entity2IDType", "COB3_Entity2IDType");
            nodeCOB3.Nodes.Add("COB3_Entity2ID", "COB3_Entity2ID");
            nodeCOB3.Nodes.Add("COB3_Entity2Address1", "COB3_Entity2Address1");
            nodeCOB3.Nodes.Add("COB3_Entity2Address2", "COB3_Entity2Address2");
            nodeCOB3.Nodes.Add("COB3_Entity2City", "COB3_Entity2City");
            nodeCOB3.Nodes.Add("COB3_Entity2State", "COB3_Entity2State");
            nodeCOB3.Nodes.Add("COB3_Entity2Zip", "COB3_Entity2Zip");
            nodeCOB3.Nodes.Add("COB3_Entity2Country", "COB3_Entity2Country");
            nodeCOB3.Nodes.Add("COB3_Entity2Subdivision", "COB3_Entity2Subdivision");
            nodeCOB3.Nodes.Add("COB3_Entity2CommQual", "COB3_Entity2CommQual");
            nodeCOB3.Nodes.Add("COB3_Entity2CommNum", "COB3_Entity2CommNum");
            //COB4
            TreeNode nodeCOB4 = tvwDetail.Nodes.Add("COB4", "COB4 Information");
            nodeCOB4.Nodes.Add("COB4_Sequence", "COB4_Sequence");
            nodeCOB4.Nodes.Add("COB4_Policy", "COB4_Policy");
            nodeCOB4.Nodes.Add("COB4_Code", "COB4_Code");
            nodeCOB4.Nodes.Add("COB4_ServiceTypeCode", "COB4_ServiceTypeCode");
            nodeCOB4.Nodes.Add("COB4_GroupNo", "COB4_GroupNo");
            nodeCOB4.Nodes.Add("COB4_AccountSuffix", "COB4_AccountSuffix");
            nodeCOB4.Nodes.Add("COB4_SSN", "COB4_SSN");
            nodeCOB4.Nodes.Add("COB4_IndividualID", "COB4_IndividualID");
            nodeCOB4.Nodes.Add("COB4_Begin", "COB4_Begin");
            nodeCOB4.Nodes.Add("COB4_End", "COB4_End");
            nodeCOB4.Nodes.Add("COB4_Type", "COB4_Type");
            nodeCOB4.Nodes.Add("COB4_Name", "COB4_Name");
            nodeCOB4.Nodes.Add("COB4_IDType", "COB4_IDType");
            nodeCOB4.Nodes.Add("COB4_ID", "COB4_ID");
            nodeCOB4.Nodes.Add("COB4_Address1", "COB4_Address1");
            nodeCOB4.Nodes.Add("COB4_Address2", "COB4_Address2");
            nodeCOB4.Nodes.Add("COB4_City", "COB4_City");
            nodeCOB4.Nodes.Add("COB4_State", "COB4_State");
            nodeCOB4.Nodes.Add("COB4_Zip", "COB4_Zip");
            nodeCOB4.Nodes.Add("COB4_Country", "COB4_Country");
            nodeCOB4.Nodes.Add("COB4_Subdivision", "COB4_Subdivision");
            nodeCOB4.Nodes.Add("COB4_CommQual", "COB4_CommQual");
            nodeCOB4.Nodes.Add("COB4_CommNum", "COB4_CommNum");
            nodeCOB4.Nodes.Add("COB4_Entity2Type", "COB4_Entity2Type");
            nodeCOB4.Nodes.Add("COB4_Entity2Name", "COB4_Entity2Name");
            nodeCOB4.Nodes.Add("COB4_Entity2IDType", "COB4_Entity2IDType");
            nodeCOB4.Nodes.Add("COB4_Entity2ID", "COB4_Entity2ID");
            nodeCOB4.Nodes.Add("COB4_Entity2Address1", "COB4_Entity2Address1");
            nodeCOB4.Nodes.Add("COB4_Entity2Address2", "COB4_Entity2Address2");
            nodeCOB4.Nodes.Add("COB4_Entity2City", "COB4_Entity2City");
            nodeCOB4.Nodes.Add("COB4_Entity2State", "COB4_Entity2State");
            nodeCOB4.Nodes.Add("COB4_Entity2Zip", "COB4_Entity2Zip");
            nodeCOB4.Nodes.Add("COB4_Entity2Country", "COB4_Entity2Country");
            nodeCOB4.Nodes.Add("COB4_Entity2Subdivision", "COB4_Entity2Subdivision");
            nodeCOB4.Nodes.Add("COB4_Entity2CommQual", "COB4_Entity2CommQual");
            nodeCOB4.Nodes.Add("COB4_Entity2CommNum", "COB4_Entity2CommNum");
            //COB5
            TreeNode nodeCOB5 = tvwDetail.Nodes.Add("COB5", "COB5 Information");
            nodeCOB5.Nodes.Add("COB5_Sequence", "COB5_Sequence");
            nodeCOB5.Nodes.Add("COB5_Policy", "COB5_Policy");
            nodeCOB5.Nodes.Add("COB5_Code", "COB5_Code");
            nodeCOB5.Nodes.Add("COB5_ServiceTypeCode", "COB5_ServiceTypeCode");
            nodeCOB5.Nodes.Add("COB5_GroupNo", "COB5_GroupNo");
            nodeCOB5.Nodes.Add("COB5_AccountSuffix", "COB5_AccountSuffix");
            nodeCOB5.Nodes.Add("COB5_SSN", "COB5_SSN");
            nodeCOB5.Nodes.Add("COB5_IndividualID", "COB5_IndividualID");
            nodeCOB5.Nodes.Add("COB5_Begin", "COB5_Begin");
            nodeCOB5.Nodes.Add("COB5_End", "COB5_End");
            nodeCOB5.Nodes.Add("COB5_Type", "COB5_Type");
            nodeCOB5.Nodes.Add("COB5_Name", "COB5_Name");
            nodeCOB5.Nodes.Add("COB5_IDType", "COB5_IDType");
            nodeCOB5.Nodes.Add("COB5_ID", "COB5_ID");
            nodeCOB5.Nodes.Add("COB5_Address1", "COB5_Address1");
            nodeCOB5.Nodes.Add("COB5_Address2", "COB5_Address2");
            nodeCOB5.Nodes.Add("COB5_City", "COB5_City");
            nodeCOB5.Nodes.Add("COB5_State", "COB5_State");
            nodeCOB5.Nodes.Add("COB5_Zip", "COB5_Zip");
            nodeCOB5.Nodes.Add("COB5_Country", "COB5_Country");
            nodeCOB5.Nodes.Add("COB5_Subdivision", "COB5_Subdivision");
            nodeCOB5.Nodes.Add("COB5_CommQual", "COB5_CommQual");
            nodeCOB5.Nodes.Add("COB5_CommNum", "COB5_CommNum");
            nodeCOB5.Nodes.Add("COB5_Entity2Type", "COB5_Entity2Type");
            nodeCOB5.Nodes.Add("COB5_Entity2Name", "COB5_Entity2Name");
            nodeCOB5.Nodes.Add("COB5_Entity2IDType", "COB5_Entity2IDType");
            nodeCOB5.Nodes.Add("COB5_Entity2ID", "COB5_Entity2ID");
            nodeCOB5.Nodes.Add("COB5_Entity2Address1", "COB5_Entity2Address1");
            nodeCOB5.Nodes.Add("COB5_Entity2Address2", "COB5_Entity2Address2");
            nodeCOB5.Nodes.Add("COB5_Entity2City", "COB5_Entity2City");
            nodeCOB5.Nodes.Add("COB5_Entity2State", "COB5_Entity2State");
            nodeCOB5.Nodes.Add("COB5_Entity2Zip", "COB5_Entity2Zip");
            nodeCOB5.Nodes.Add("COB5_Entity2Country", "COB5_Entity2Country");
            nodeCOB5.Nodes.Add("COB5_Entity2Subdivision", "COB5_Entity2Subdivision");
            nodeCOB5.Nodes.Add("COB5_Entity2CommQual", "COB5_Entity2CommQual");
            nodeCOB5.Nodes.Add("COB5_Entity2CommNum", "COB5_Entity2CommNum");
            // Undoes the hiding and layout suspension. The groups are left collapsed until
            // ExpandTreeForRequiredFields or SelectAllRequiredFieldsInTree expands them.
            tvwDetail.Visible = true;
            tvwDetail.ResumeLayout(false);
            tvwDetail.PerformLayout();

            // Select first node 
            tvwDetail.SelectedNode = tvwDetail.Nodes[0];
        }
        #endregion

        #region REF*17
        /// <summary>
        /// Builds the reporting-category tree: one group holding a key, a name, twelve qualifier/ID
        /// pairs and two effective dates.
        /// </summary>
        private void FillTreeViewReportingCategories()
        {
            tvwCategories.Visible = false;
            tvwCategories.Nodes.Clear();
            tvwCategories.SuspendLayout();

            TreeNode nodeCategories = tvwCategories.Nodes.Add("ReportingCategories", "Member Reporting Categories");
            // In this tree the key is added without the extra true argument that the detail tree's
            // key passes to AddNode.
            SQLSetupUtil.AddNode(nodeCategories, "EnrollmentID", "EnrollmentID (Header Table's Key)");
            SQLSetupUtil.AddNode(nodeCategories, "Name");
            // Adds ReferenceQual1, ReferenceID1, and so on through ReferenceQual12, ReferenceID12,
            // which is 24 fields. Each qualifier node is a candidate for the value-list popup.
            for (int i = 1; i <= 12; i++)
            {
                SQLSetupUtil.AddDefaultNode(nodeCategories, $"ReferenceQual{i}", $"ReferenceQual{i}");
                SQLSetupUtil.AddNode(nodeCategories, $"ReferenceID{i}");
            }
            SQLSetupUtil.AddNode(nodeCategories, $"EffectiveDateStart");
            SQLSetupUtil.AddNode(nodeCategories, $"EffectiveDateEnd");

            tvwCategories.Visible = true;
            // Only this tree is expanded while it is built, so its fields are visible without a
            // click.
            tvwCategories.ExpandAll();
            tvwCategories.ResumeLayout(false);
            tvwCategories.PerformLayout();

            // Select first node 
            tvwCategories.SelectedNode = tvwCategories.Nodes[0];
        }
        #endregion
        #region Select Required Nodes
        /// <summary>
        /// Expands any top-level group that has at least one red child. It runs after the trees are
        /// rebuilt when the selected-only view is turned off, so required fields are visible again.
        /// </summary>
        private void ExpandTreeForRequiredFields(TreeView treeView)
        {
            for (int i = 0; i <= treeView.Nodes.Count - 1; i++)
            {
                TreeNode _node = treeView.Nodes[i];
                for (int j = 0; j <= _node.Nodes.Count - 1; j++)
                {
                    // Red is the only test for "required" here. Unlike
                    // SelectAllRequiredFieldsInTree, this method leaves check states alone and
                    // does not look at childless top-level nodes.
                    if (_node.Nodes[j].ForeColor == Color.Red)
                    {
                        // The IsExpanded test only skips groups that are already open. Calling
                        // ExpandAll again would make no visible change.
                        if (!_node.IsExpanded)
                            _node.ExpandAll();
                    }
                }
            }
        }

        /// <summary>
        /// Runs at load time after the stored selection is applied. It forces every red child and
        /// its group to be checked, so required fields are checked even if the stored selection
        /// lacked them.
        /// </summary>
        private void SelectAllRequiredFieldsInTree(TreeView treeView)
        {
            // Nothing is removed here, so looping backwards gives the same result as looping
            // forwards.
            for (int i = treeView.Nodes.Count - 1; i >= 0; i--)
            {
                TreeNode _node = treeView.Nodes[i]; // Group node
                for (int j = _node.Nodes.Count - 1; j >= 0; j--)
                {
                    TreeNode childNode = _node.Nodes[j]; // Field node
                    if (childNode.ForeColor == Color.Red)
                    {
                        // The child is set first and then its group. Both are set from code, so
                        // AfterCheck reports TreeViewAction.Unknown and SelectChildNodes does not
                        // cascade the group check to the other children. Dirty still becomes true,
                        // which is why Load resets it afterwards.
                        _node.Checked = childNode.Checked = true;
                        _node.ExpandAll();
                    }
                }
            }
        }
        #endregion
        



        #region Show Only Selected Fields
        /// <summary>
        /// Removes every unchecked field node, and then any group left with no children. The
        /// removed nodes are gone, not hidden, so getting them back means a full rebuild.
        /// </summary>
        private void ShowOnlySelectedFieldsInTree(TreeView treeView)
        {
            // Both loops walk backwards because Remove shifts the index of every later node. A
            // forward loop would skip the node that moves into the removed slot.
            for (int i = treeView.Nodes.Count - 1; i >= 0; i--)
            {
                TreeNode _node = treeView.Nodes[i]; // Header node
                for (int j = _node.Nodes.Count - 1; j >= 0; j--)
                {
                    TreeNode childNode = _node.Nodes[j]; // Fields node
                    if (!childNode.Checked)
                        childNode.Remove();
                }
                // A top-level node with no children is removed whatever its check state, unless
                // its text starts with "EnrollmentID ". For example, the header's "EnrollmentID
                // (Key)" survives even when unchecked, and an emptied "File Level Data" group is
                // removed.
                if (_node.Nodes.Count == 0 && !_node.Text.StartsWith("EnrollmentID "))
                    _node.Remove();
            }
        }

        /// <summary>
        /// Filters all three trees in place. Called when "Show selected Fields only" is ticked.
        /// </summary>
        private void ShowOnlySelectedFields()
        {
            ShowOnlySelectedFieldsInTree(tvwHeader);
            ShowOnlySelectedFieldsInTree(tvwDetail);
            ShowOnlySelectedFieldsInTree(tvwCategories);
        }

        /// <summary>
        /// Returns the Names of checked fields in tree order; this order becomes the template
        /// column order. A childless top-level node counts as a field itself, while a group's own
        /// check is ignored and only its direct children are read. An empty or all-unchecked tree
        /// gives an empty list.
        /// </summary>
        private List<string> GetOnlySelectedFieldsInTree(TreeView treeView)
        {
            List<string> selectedFields = new List<string>();
            for (int i = 0; i < treeView.Nodes.Count; i++)
            {
                TreeNode _node = treeView.Nodes[i];
                if (_node.Nodes.Count == 0)
                {
                    if (_node.Checked)
                    {
                        // Name, not Text, is collected, so the shown hints such as "(Key)" or
                        // "(REF*17)" never reach the file.
                        selectedFields.Add(_node.Name);
                    }
                }
                else
                {
                    for (int j = 0; j < _node.Nodes.Count; j++)
                    {
                        TreeNode childNode = _node.Nodes[j]; // Details node
                        if (childNode.Checked)
                        {
                            selectedFields.Add(childNode.Name);
                        }
                    }
                }

            }
            return selectedFields;
        }

        #endregion 

        #region Create Empty Excel File
        /// <summary>
        /// Builds one or two .xlsx templates from the current checks. Each guard returns early with
        /// a warning, and any exception from the dialog, the file system or EPPlus ends up in the
        /// error box below.
        /// </summary>
        private void CreateEmptyExcelFile()
        {
            try
            {
                // With both layout options unchecked there is nothing to write, so the user is
                // warned before the save dialog opens.
                if (!chkSingleSheet.Checked && !chkMultiSheet.Checked)
                {
                    HIPAAMessageBox.ShowWarning("Please select Excel sheet type", "Warning");
                    return;
                }
                List<string> selectedHeaderFields = GetOnlySelectedFieldsInTree(tvwHeader);
                List<string> selectedDetailFields = GetOnlySelectedFieldsInTree(tvwDetail);
                List<string> selectedReportingCategoryFields = GetOnlySelectedFieldsInTree(tvwCategories);
                // Only the header and detail lists are tested. A selection of reporting-category
                // fields alone is rejected, while a header or detail field with no category fields
                // passes and gives an empty category sheet or row.
                if (selectedHeaderFields.Count == 0 && selectedDetailFields.Count == 0)
                {
                    HIPAAMessageBox.ShowWarning("Please select field(s) to create excel file", "Warning");
                    return;
                }
                // The dialog offers a default name and an .xlsx filter. If the user closes it
                // without OK, the method returns quietly and writes no file.
                var sfd = new SaveFileDialog { FileName = "ExcelEnrollments.xlsx", Filter = "Excel files (*.xlsx)|*.xlsx" };
                if (sfd.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // Both targets start as the same chosen path. They are only split when both
                // layouts are wanted.
                string singleSheet = sfd.FileName;
                string multiSheet = sfd.FileName;

                // When both layouts are checked, a suffix is added before the extension of each
                // target. For example, ExcelEnrollments.xlsx becomes
                // ExcelEnrollments_SingleSheet.xlsx and ExcelEnrollments_MultipleSheet.xlsx.
                if (chkSingleSheet.Checked && chkMultiSheet.Checked)
                {
                    string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(singleSheet);
                    singleSheet = singleSheet.Replace(fileNameWithoutExtension + ".", fileNameWithoutExtension + "_SingleSheet.");
                    multiSheet = multiSheet.Replace(fileNameWithoutExtension + ".", fileNameWithoutExtension + "_MultipleSheet.");
                }
                // The multi-sheet file must be written first. CreateSingleSheetExcel inserts
                // marker entries at the front of these same lists, so writing it first would put
                // "#Header#" and the other markers into the multi-sheet headings.
                if (chkMultiSheet.Checked)
                {
                    if (File.Exists(multiSheet))
                    {
                        // Deleting an existing file first makes the EPPlus package start from an
                        // empty workbook instead of loading the old one, where adding a worksheet
                        // with a name already in use would fail.
                        File.Delete(multiSheet);
                    }
                    CreateMultiSheetExcel(multiSheet, selectedHeaderFields, selectedDetailFields, selectedReportingCategoryFields);
                }
                if (chkSingleSheet.Checked)
                {
                    if (File.Exists(singleSheet))
                    {
                        File.Delete(singleSheet);
                    }
                    CreateSingleSheetExcel(singleSheet, selectedHeaderFields, selectedDetailFields, selectedReportingCategoryFields);
                }
                // This success message is shown only after every requested file has been saved. An
                // exception on the first file skips it and any second file.
                HIPAAMessageBox.ShowSuccess("Excel file created successfully!", "Success");
            }
            catch (Exception ex)
            {
                // Only the exception's message is shown. A file written before the failure is left
                // on disk.
                HIPAAMessageBox.ShowError(ex.Message, "Error");
            }

        }
        #endregion

        #region Create MultiSheetExcel
        /// <summary>
        /// Writes the three lists to three worksheets, with one heading row each. An empty list
        /// still produces its sheet, with no cells filled.
        /// </summary>
        public void CreateMultiSheetExcel(string fileName,
            List<string> selectedHeaderFields,
            List<string> selectedDetailFields,
            List<string> selectedReportingCategoryFields)
        {
            // The package is tied to the target path and disposed when the block ends. Nothing is
            // on disk until Save runs.
            using (ExcelPackage excelPackage = new ExcelPackage(new FileInfo(fileName)))
            {
                GetWorkSheet(excelPackage, "EDI_Enrollment", selectedHeaderFields);
                GetWorkSheet(excelPackage, "EDI_Benefits", selectedDetailFields);
                GetWorkSheet(excelPackage, "EDI_ReportingCategories", selectedReportingCategoryFields);
                // Writes the workbook to the FileInfo path given to the package.
                excelPackage.Save();
            }
        }
        #endregion

        #region Create SingleSheetExcel
        /// <summary>
        /// Writes all three lists to one sheet, with one row per tree, each row starting with a
        /// marker cell. The caller's lists are changed: each gains its marker at index 0.
        /// </summary>
        public void CreateSingleSheetExcel(string fileName,
           List<string> selectedHeaderFields,
           List<string> selectedDetailFields,
           List<string> selectedReportingCategoryFields)
        {
            using (ExcelPackage excelPackage = new ExcelPackage(new FileInfo(fileName)))
            {
                var dic = new Dictionary<string, List<string>>();
                // Insert changes the caller's list itself. That is why CreateEmptyExcelFile writes
                // the multi-sheet file before calling this method.
                selectedHeaderFields.Insert(0, "#Header#");
                selectedDetailFields.Insert(0, "#Detail#");
                selectedReportingCategoryFields.Insert(0, "#ReportingCategory#");
                dic.Add("Header", selectedHeaderFields);
                dic.Add("Detail", selectedDetailFields);
                dic.Add("ReportingCategory", selectedReportingCategoryFields);
                GetWorkSheet(excelPackage, "Sheet1", dic);
                excelPackage.Save();
            }
        }
        /// <summary>
        /// Writes each dictionary entry's list as one row, starting at row 1, column A, one column
        /// per item. For example, a header list of marker, EnrollmentID and TradingPartnerID fills
        /// A1, B1 and C1, and the next entry starts at A2.
        /// </summary>
        private ExcelWorksheet GetWorkSheet(ExcelPackage excelPackage, string sheetName, Dictionary<string, List<string>> dic)
        {
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add(sheetName);
            worksheet.View.ShowGridLines = true;
            int row = 1;
            foreach (var rowItem in dic)
            {
                int column = 1;
                foreach (var item in rowItem.Value)
                {
                    // The cell address is the letter form of the column plus the row number. For
                    // example, column 3 in row 2 gives "C2".
                    var cellName = GetExcelColumnName(column) + row;
                    worksheet.Cells[cellName].Value = item;
                    // Sizes the column to fit the cell just written. Since this runs for each
                    // cell, a column used by several rows ends up sized by the last fit.
                    worksheet.Cells[cellName].AutoFitColumns();
                    column++;
                }
                row++;
            }

            return worksheet;
        }
        #endregion
        #region Common Method
        /// <summary>
        /// Writes the list as headings across row 1 only, one column per item in list order. An
        /// empty list leaves the sheet blank.
        /// </summary>
        private ExcelWorksheet GetWorkSheet(ExcelPackage excelPackage, string sheetName, List<string> fields)
        {
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add(sheetName);
            worksheet.View.ShowGridLines = true;
            int headerIndex = 1;
            foreach (var header in fields)
            {
                // Adding a char to a string joins them as text, so column 1 gives "A" + '1' =
                // "A1".
                var cellName = GetExcelColumnName(headerIndex) + '1';
                worksheet.Cells[cellName].Value = header;
                worksheet.Cells[cellName].AutoFitColumns();
                headerIndex++;
            }
            return worksheet;
        }
        /// <summary>
        /// Turns a 1-based column number into Excel letters using base 26 with no zero digit. For
        /// example, 1 gives "A", 26 gives "Z" and 28 gives "AB", while zero or a negative number
        /// gives an empty string.
        /// </summary>
        private string GetExcelColumnName(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = String.Empty;
            while (dividend > 0)
            {
                // Subtracting one maps 1 through 26 onto 0 through 25, so 65 plus the remainder
                // gives 'A' through 'Z'. For 26, (26 - 1) % 26 = 25, which gives 'Z'.
                int modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                // Removes the digit just used and moves up one place. For 28, the remainder is 1,
                // which gives 'B'; then (28 - 1) / 26 = 1, which gives 'A' on the next pass, so
                // the result is "AB".
                dividend = (dividend - modulo) / 26;
            }
            return columnName;
        }
        #endregion
        #region Create Empty CSV File
        /// <summary>
        /// Writes a three-line CSV template: a header line, a detail line and a category line, each
        /// starting with its marker. The sheet-layout options play no part here.
        /// </summary>
        private void CreateEmptyCSVFile()
        {
            try
            {
                List<string> selectedHeaderFields = GetOnlySelectedFieldsInTree(tvwHeader);
                List<string> selectedDetailFields = GetOnlySelectedFieldsInTree(tvwDetail);
                List<string> selectedReportingCategoryFields = GetOnlySelectedFieldsInTree(tvwCategories);

                // Here both the header list and the detail list must be non-empty. This is
                // stricter than the Excel path, which needs only one of the two.
                if (selectedHeaderFields.Count == 0 || selectedDetailFields.Count == 0)
                {
                    HIPAAMessageBox.ShowWarning("Please select field(s) to create CSV file", "Warning");
                    return;
                }
                // Each line is its marker followed by the field names joined with commas. For
                // example, a header list of EnrollmentID and TradingPartnerID gives
                // "#Header#,EnrollmentID,TradingPartnerID".
                string header = $"#Header#,{string.Join(",", selectedHeaderFields)}";
                string detail = $"#Detail#,{string.Join(",", selectedDetailFields)}";
                string reportingCategory = $"#ReportingCategory#,{string.Join(",", selectedReportingCategoryFields)}";
                // Trim(',') removes the trailing comma that an empty list leaves. For example, no
                // category fields gives "#ReportingCategory#," which becomes
                // "#ReportingCategory#". The three lines are joined with the platform's newline.
                string filecontent = $"{header?.Trim(',')}{Environment.NewLine}{detail?.Trim(',')}{Environment.NewLine}{reportingCategory?.Trim(',')}";
                // The content is built before the dialog opens, so cancelling the dialog only
                // discards the string.
                var save = new SaveFileDialog { FileName = "ExcelEnrollments.csv", Filter = "CSV (Comma delimited)|*.csv" };
                if (save.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // This StreamWriter constructor overwrites an existing file. WriteLine also adds
                // one newline after the third line.
                using (StreamWriter outputFile = new StreamWriter(save.FileName))
                {
                    outputFile.WriteLine(filecontent);
                }
                HIPAAMessageBox.ShowSuccess("CSV file created successfully!", "Success");

            }
            catch (Exception ex)
            {
                HIPAAMessageBox.ShowError(ex.Message, "Error");
            }

        }
        #endregion
        #region Validate Selected Fields
        /// <summary>
        /// Only the header and detail trees are checked for required fields. Red nodes in the
        /// category tree do not block saving or template creation.
        /// </summary>
        private bool ValidateFields()
        {
            // Both trees are validated before the results are combined, though neither call has
            // side effects, so only the two booleans matter.
            bool isHeaderFieldValid = ValidateRequiredFields(tvwHeader);
            bool isDetailFieldValid = ValidateRequiredFields(tvwDetail);
            return isHeaderFieldValid && isDetailFieldValid;
        }
        /// <summary>
        /// Returns false if any red node is unchecked. For a group it tests the children, and for a
        /// childless top-level node it tests the node itself. An empty tree returns true.
        /// </summary>
        private bool ValidateRequiredFields(TreeView treeView)
        {
            bool isValid = true;
            for (int i = 0; i < treeView.Nodes.Count; i++)
            {
                TreeNode _node = treeView.Nodes[i];
                if (_node.Nodes.Count > 0)
                {
                    for (int j = 0; j < _node.Nodes.Count; j++)
                    {
                        TreeNode childNode = _node.Nodes[j];
                        // In the child loop, break leaves only that inner loop, so the outer loop
                        // goes on. The result stays false because isValid is never set back to
                        // true.
                        if (childNode.ForeColor == Color.Red && !childNode.Checked)
                        {
                            isValid = false;
                            break;
                        }
                    }
                }
                else
                {
                    // Here break ends the outer loop, so the remaining top-level nodes are not
                    // examined. They are not needed, since the result is already false.
                    if (_node.ForeColor == Color.Red && !_node.Checked)
                    {
                        isValid = false;
                        break;
                    }
                }
            }
            return isValid;
        }
        #endregion
        #endregion

        #region Event Handlers

        #region Form Events
        /// <summary>
        /// On load the handler selects .xlsx output, builds and checks the trees, forces the
        /// required fields on, and then clears the dirty flag. Any exception is logged rather than
        /// shown, and it also skips the reset of the flag.
        /// </summary>
        private void Frm834ExcelImportSetup_Load(object sender, EventArgs e)
        {
            try
            {
                // The designer already checks this option, so setting it again here raises no
                // CheckedChanged event.
                optXlsx.Checked = true;
                FillTreeViewAndCheck();
                // Each programmatic check fires AfterCheck, which sets Dirty. That is why the flag
                // is cleared again once all three trees are done.
                SelectAllRequiredFieldsInTree(tvwHeader);
                SelectAllRequiredFieldsInTree(tvwDetail);
                SelectAllRequiredFieldsInTree(tvwCategories);
                // Clearing the flag disables the save button. FormClosing also reads that button,
                // so a form closed without edits does not ask for confirmation.
                Dirty = false;
            }
            catch (Exception ex)
            {
                Log834.GetLog().ErrorMessage(ex);
            }
        }
        #endregion // Form Events

        #region btnEmptyFile_Click
        /// <summary>
        /// Checks that the required fields are selected before either template path runs. The file
        /// type is chosen only by the .xlsx option; anything else takes the CSV path.
        /// </summary>
        private void CmdEmptyFile_Click(object sender, EventArgs e)
        {
            if (!ValidateFields())
            {
                // This check runs outside the try blocks of the two creators, so it is the first
                // gate for both formats.
                HIPAAMessageBox.ShowWarning("Please select all the required field(s)", "Warning");
                return;
            }
            if (optXlsx.Checked)
            {
                CreateEmptyExcelFile();
            }
            else
            {
                CreateEmptyCSVFile();
            }
        }
        #endregion

        #region TreeViewHeader - Buttons, Checkboxes
        /// <summary>
        /// Clears the header tree through the shared helper. Whatever that changes raises
        /// AfterCheck, which is where Dirty gets set.
        /// </summary>
        private void BtnSelectNoHeader_Click(object sender, EventArgs e)
        {
            SQLSetupUtil.SelectNone(tvwHeader);
        }

        /// <summary>
        /// Checks the whole header tree through the shared helper. Red fields are included, so
        /// validation passes afterwards.
        /// </summary>
        private void BtnSelectAllHeader_Click(object sender, EventArgs e)
        {
            SQLSetupUtil.SelectAll(tvwHeader);
        }

        /// <summary>
        /// Clears the detail tree through the shared helper.
        /// </summary>
        private void BtnSelectNoDetail_Click(object sender, EventArgs e)
        {
            SQLSetupUtil.SelectNone(tvwDetail);
        }

        /// <summary>
        /// Checks the whole detail tree through the shared helper.
        /// </summary>
        private void BtnSelectAllDetail_Click(object sender, EventArgs e)
        {
            SQLSetupUtil.SelectAll(tvwDetail);
        }
        #endregion

        #region Footer Buttons
        /// <summary>
        /// Opens the help topic by its page name relative to this form.
        /// </summary>
        private void CmdHelp_Click(object sender, EventArgs e)
        {
            HelpBase.ShowHelp(this, "selectingfieldsforexport_3.htm");
        }

        /// <summary>
        /// Close raises FormClosing, so unsaved changes still trigger the confirmation there.
        /// </summary>
        private void CmdCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Validates, stores the three selections and clears the dirty flag. If saving throws, the
        /// flag stays set, so the button stays enabled and closing still asks.
        /// </summary>
        private void CmdSaveFields_Click(object sender, EventArgs e)
        {
            try
            {
                if (!ValidateFields())
                {
                    HIPAAMessageBox.ShowWarning("Please select all the required field(s)", "Warning");
                    return;
                }
                SaveFields();
                HIPAAMessageBox.ShowSuccess("Selected field(s) saved successfully", "Success");
                // This runs only after SaveFields returned, which keeps the button's enabled state
                // matched to whether anything is still unsaved.
                Dirty = false;
            }
            catch (Exception ex)
            {
                HIPAAMessageBox.ShowError(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Uses the save button's enabled state as the unsaved-changes marker, since the Dirty
        /// setter keeps the two in step.
        /// </summary>
        private void Frm834ExcelImportSetup_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (cmdSaveFields.Enabled)
            {
                if (HIPAAMessageBox.ShowConfirmation(
                         "You have not saved your configuration. Are you sure?", "",
                         MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    // Any answer other than Yes cancels the close, and that includes the dialog
                    // being dismissed.
                    e.Cancel = true;
                }
            }
        }
        #endregion


        #endregion

        #region General Methods
        /// <summary>
        /// Applies the parent/child check rule and then marks the form dirty. This runs for
        /// programmatic checks as well as clicks.
        /// </summary>
        private void TvwHeader_AfterCheck(object sender, TreeViewEventArgs e)
        {
            SelectChildNodes(e);
            Dirty = true;
        }

        private void TvwDetail_AfterCheck(object sender, TreeViewEventArgs e)
        {
            SelectChildNodes(e);
            Dirty = true;
        }

        /// <summary>
        /// Ticking filters the trees in place. Unticking rebuilds them, reapplies the stored
        /// selection and expands groups that hold red fields. Checks made since the last save only
        /// survive unticking if CheckSelectedFieldsInTree brings them back from _reg.
        /// </summary>
        private void ChkSelectedOnly_CheckedChanged(object sender, EventArgs e)
        {
            if (chkSelectedOnly.Checked)
            {
                ShowOnlySelectedFields();
            }
            else
            {
                // A rebuild is needed because the filtered view removed nodes for good.
                // FillTreeView clears everything, so CheckSelectedFields must follow it.
                FillTreeView();
                CheckSelectedFields();
                ExpandTreeForRequiredFields(tvwHeader);
                ExpandTreeForRequiredFields(tvwDetail);
                ExpandTreeForRequiredFields(tvwCategories);
            }
        }

        /// <summary>
        /// Keeps a group and its fields in step for checks made by the user. A group check or
        /// uncheck is copied to every child, and any child check or uncheck checks the parent.
        /// </summary>
        private void SelectChildNodes(TreeViewEventArgs e)
        {
            // Checks set from code report TreeViewAction.Unknown. Skipping them stops the cascades
            // below from setting off further cascades when they set Checked themselves.
            if (e.Action != TreeViewAction.Unknown)
            {
                // select/deselect all child nodes
                if (e.Node.Parent == null)
                {
                    // The group's new state is read once and copied to each child. For example,
                    // unchecking "COB Information" unchecks all its COB_ fields, and each copy
                    // raises its own AfterCheck that marks the form dirty.
                    bool isChecked = e.Node.Checked;
                    foreach (var childNode in e.Node.Nodes)
                    {
                        ((TreeNode)childNode).Checked = isChecked;
                    }

                }
                else
                {
                    // This runs whether the child was just checked or unchecked. For example,
                    // unchecking MemberCity leaves "Insured Information" checked. Because this set
                    // is made from code, the parent's AfterCheck does not re-check its other
                    // children.
                    e.Node.Parent.Checked = true;
                }
            }
        }
        #endregion
     
        #region Save Fields
        /// <summary>
        /// Stores each tree's checked nodes under its own key, using the same constants that
        /// CheckSelectedFields passes when the trees are loaded.
        /// </summary>
        private void SaveFields()
        {
            _reg.SetFieldInArray(ENROLLMENT_FIELDS_IMPORT, SQLSetupUtil.CheckedNodesInArrays(tvwHeader));
            _reg.SetFieldInArray(ENROLLMENT_DETAIL_FIELDS_IMPORT, SQLSetupUtil.CheckedNodesInArrays(tvwDetail));
            _reg.SetFieldInArray(ENROLLMENT_REPORTING_CATEGORY_IMPORT, SQLSetupUtil.CheckedNodesInArrays(tvwCategories));
        }
        #endregion

        /// <summary>
        /// Backing field for Dirty. Read only through the property, which also drives the save
        /// button.
        /// </summary>
        private bool _dirty;

        /// <summary>
        /// Setting this value is the only place the save button is enabled or disabled outside the
        /// designer, where it starts disabled.
        /// </summary>
        private bool Dirty
        {
            get => _dirty;
            set
            {
                _dirty = value;
                // Keeps the button matched to the flag. FormClosing reads the button, not the
                // flag, to decide whether to ask.
                cmdSaveFields.Enabled = _dirty;
            }
        }

        /// <summary>
        /// Same rule as the header and detail trees: copy or propagate the check, then mark the
        /// form dirty.
        /// </summary>
        private void tvwCategories_AfterCheck(object sender, TreeViewEventArgs e)
        {
            SelectChildNodes(e);
            Dirty = true;
        }

        /// <summary>
        /// CSV output ignores the sheet layout, so both layout options are greyed out. This runs on
        /// every change of this option, whether it was checked or unchecked.
        /// </summary>
        private void optCSV_CheckedChanged(object sender, EventArgs e)
        {
            chkMultiSheet.Enabled = false;
            chkSingleSheet.Enabled = false;
        }

        /// <summary>
        /// Turns the layout options back on for Excel output. Like the CSV handler, it runs on
        /// every change of this option.
        /// </summary>
        private void optXlsx_CheckedChanged(object sender, EventArgs e)
        {
            chkMultiSheet.Enabled = true;
            chkSingleSheet.Enabled = true;
        }

        /// <summary>
        /// Clears the category tree through the shared helper.
        /// </summary>
        private void btnSelectNoCategory_Click(object sender, EventArgs e)
        {
            SQLSetupUtil.SelectNone(tvwCategories);
        }

        /// <summary>
        /// Checks the whole category tree through the shared helper.
        /// </summary>
        private void btnSelectAllCategory_Click(object sender, EventArgs e)
        {
            SQLSetupUtil.SelectAll(tvwCategories);
        }

        private void tvwHeader_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // Show the floating list of values for a field that has default values
                if (e.Node != null && e.Node.Tag != null && Convert.ToString(e.Node.Tag) == DefaultValue)
                {
                    // The value list is shown modally at the mouse position and keyed by the
                    // node's text. When it fails, the error is shown.
                    var menu = new frmFloatingBase(Cursor.Position.X, Cursor.Position.Y, e.Node.Text);
                    // The list is shown modally with this form as owner, then disposed once it
                    // closes.
                    menu.ShowDialog(this);
                    menu.Dispose();
                }
            }
            catch (Exception ex)
            {
                HIPAAMessageBox.ShowError(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Same popup rule as the header tree, with one exception: a field whose text is
        /// MaintenanceType (compared without regard to case) opens under the key
        /// "BENEFITMAINTENANCETYPE". That keeps it apart from the header field of the same text.
        /// </summary>
        private void tvwDetail_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // Show the floating list of values for a field that has default values
                if (e.Node != null && e.Node.Tag != null && Convert.ToString(e.Node.Tag) == DefaultValue)
                {
                    // Upper-casing the text makes "MaintenanceType", "maintenancetype" and any
                    // other casing take this branch.
                    if (e.Node.Text.ToUpper() == "MAINTENANCETYPE")
                    {
                        var menu = new frmFloatingBase(Cursor.Position.X, Cursor.Position.Y, "BENEFITMAINTENANCETYPE");
                        menu.ShowDialog(this);
                        menu.Dispose();
                    }
                    else
                    {
                        // Every other tagged detail field uses its shown text as the key, just as
                        // the header and category handlers do.
                        var menu = new frmFloatingBase(Cursor.Position.X, Cursor.Position.Y, e.Node.Text);
                        menu.ShowDialog(this);
                        menu.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                HIPAAMessageBox.ShowError(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Opens the value list keyed by the clicked node's text, for category nodes whose Tag
        /// matches DefaultValue. Any error goes to the error box.
        /// </summary>
        private void tvwCategories_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // Show the floating list of values for a field that has default values
                if (e.Node != null && e.Node.Tag != null && Convert.ToString(e.Node.Tag) == DefaultValue)
                {
                    var menu = new frmFloatingBase(Cursor.Position.X, Cursor.Position.Y, e.Node.Text);
                    menu.ShowDialog(this);
                    menu.Dispose();
                }
            }
            catch (Exception ex)
            {
                HIPAAMessageBox.ShowError(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Choosing a sheet layout implies Excel output, so .xlsx is selected. That raises
        /// optXlsx_CheckedChanged, which turns the layout options back on.
        /// </summary>
        private void chkSingleSheet_CheckedChanged(object sender, EventArgs e)
        {
            if (chkSingleSheet.Checked)
            {
                optXlsx.Checked = true;
            }
        }

        /// <summary>
        /// Same as the single-sheet handler: choosing the multi-sheet layout switches output to
        /// .xlsx. Unchecking a layout leaves the output type as it is.
        /// </summary>
        private void chkMultiSheet_CheckedChanged(object sender, EventArgs e)
        {
            if (chkMultiSheet.Checked)
            {
                optXlsx.Checked = true;
            }
        }
    }
    #endregion
}
