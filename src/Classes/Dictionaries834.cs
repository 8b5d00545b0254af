/*
 * Loads code tables into static dictionaries on construction, using the base utility with the log
 * from Log834.GetLog(), the name "code_sets.htm" and a true flag. The constructor assigns every
 * static field in one fixed pass, then disposes and clears the base ds object, then calls
 * SetMenuItems with the parent menu item. Because the fields are static, each completed
 * construction replaces the tables for all readers; until one completes they are null.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using HIPAAUtilities;

namespace HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly; readers reach its tables through
    /// the static fields.
    /// </summary>
    class Dictionaries834 : DictionariesUtil
    {
        /// <summary>
        /// Each field below is set once per constructor run from the load whose name matches it,
        /// apart from the names noted at their assignments.
        /// </summary>
        public static Dictionary<string, string> ActionCode;
        public static Dictionary<string, string> AmountQualifierCode;
        public static Dictionary<string, string> BenefitStatusCode;
        public static Dictionary<string, string> CardAction;
        public static Dictionary<string, string> CardType;
        public static Dictionary<string, string> CitizenShipStatusCode;
        public static Dictionary<string, string> COBCode;
        public static Dictionary<string, string> CobraEvent;
        public static Dictionary<string, string> CoordinationBenefitsCode;
        public static Dictionary<string, string> ContactCode;
        public static Dictionary<string, string> CoverageLevelCode;
        public static Dictionary<string, string> DisabilityTypeCode;
        public static Dictionary<string, string> DTPCode;
        public static Dictionary<string, string> EmployeeStatusCode;
        public static Dictionary<string, string> EntityIdentifierCode;
        public static Dictionary<string, string> FileTypeCode;
        public static Dictionary<string, string> FrequencyCode;
        public static Dictionary<string, string> GenderCode;
        public static Dictionary<string, string> IDCode;
        public static Dictionary<string, string> InsuranceLineCode;
        public static Dictionary<string, string> HealthRelatedCauses;
        public static Dictionary<string, string> LanguageCodesISO;
        public static Dictionary<string, string> LanguageCodesNISO;
        public static Dictionary<string, string> LanguageUse;
        public static Dictionary<string, string> LocationQualifier;
        public static Dictionary<string, string> MaintenanceTypeCode;
        public static Dictionary<string, string> MaintenanceReasonCode;
        public static Dictionary<string, string> MaritalStatusCode;
        public static Dictionary<string, string> MedicarePlanCode;
        public static Dictionary<string, string> MedicareEligReason;
        public static Dictionary<string, string> PayerSequenceCode;
        public static Dictionary<string, string> ProviderRelationship;
        public static Dictionary<string, string> ProviderTypeCode;
        public static Dictionary<string, string> Purpose;
        public static Dictionary<string, string> RaceCode;
        public static Dictionary<string, string> RaceOrEthnicity;
        public static Dictionary<string, string> REFCode;
        public static Dictionary<string, string> RelationshipCode;
        public static Dictionary<string, string> StudentStatusCode;
        public static Dictionary<string, string> YesNo;

        public Dictionaries834(ToolStripMenuItem parentMenuItem) : base(Log834.GetLog(), "code_sets.htm", true)
        {
            // When the base foundFile flag is false the constructor stops here: no field is
            // assigned, ds is not disposed and SetMenuItems is not called, so the static fields
            // keep whatever an earlier construction left.
            if (!foundFile)
                return;

            // A menu item list is created only when a parent is given; with a null parent, as from
            // the parameterless constructor, this step is skipped.
            if (parentMenuItem != null)
            {
                _menuItemsNames = new List<ToolStripMenuItem>();
            }

            // These loads all run before the block below disposes ds and sets it to null, so a new
            // load placed after that block would run with ds null.
            ActionCode = LoadDictionaryWithMenuItem("ActionCode");
            AmountQualifierCode = LoadDictionaryWithMenuItem("AmountQualifierCode");
            BenefitStatusCode = LoadDictionaryWithMenuItem("BenefitStatusCode");
            CardAction = LoadDictionaryWithMenuItem("CardAction");
            CardType = LoadDictionaryWithMenuItem("CardType");
            CitizenShipStatusCode = LoadDictionaryWithMenuItem("CitizenShipStatusCode");
            COBCode = LoadDictionaryWithMenuItem("COBCode");
            CobraEvent = LoadDictionaryWithMenuItem("CobraEvent");
            CoordinationBenefitsCode = LoadDictionaryWithMenuItem("CoordinationBenefitsCode");
            ContactCode = LoadDictionaryWithMenuItem("ContactCode");
            CoverageLevelCode = LoadDictionaryWithMenuItem("CoverageLevelCode");
            DisabilityTypeCode = LoadDictionaryWithMenuItem("DisabilityTypeCode");
            DTPCode = LoadDictionaryWithMenuItem("DTPCode");
            EmployeeStatusCode = LoadDictionaryWithMenuItem("EmployeeStatusCode");
            EntityIdentifierCode = LoadDictionaryWithMenuItem("EntityIdentifierCode");
            FileTypeCode = LoadDictionaryWithMenuItem("FileTypeCode");
            FrequencyCode = LoadDictionaryWithMenuItem("FrequencyCode");
            GenderCode = LoadDictionaryWithMenuItem("GenderCode");
            IDCode = LoadDictionaryWithMenuItem("IDCode");
            InsuranceLineCode = LoadDictionaryWithMenuItem("InsuranceLineCode");
            HealthRelatedCauses = LoadDictionaryWithMenuItem("HealthRelatedCauses");
            // Two-argument calls pass a second text beside the name, such as "Language Codes ISO
            // 639". The next call loads "LanguageCodesNiso", whose case differs from the field
            // LanguageCodesNISO; the string, not the field name, is what gets loaded.
            LanguageCodesISO = LoadDictionaryWithMenuItem("LanguageCodesISO", "Language Codes ISO 639");
            LanguageCodesNISO = LoadDictionaryWithMenuItem("LanguageCodesNiso", "Language Codes NISO Z39.53");
            LanguageUse = LoadDictionaryWithMenuItem("LanguageUse");
            LocationQualifier = LoadDictionaryWithMenuItem("LocationQualifier");
            MaintenanceTypeCode = LoadDictionaryWithMenuItem("MaintenanceTypeCode");
            MaintenanceReasonCode = LoadDictionaryWithMenuItem("MaintenanceReasonCode");
            MaritalStatusCode = LoadDictionaryWithMenuItem("MaritalStatusCode");
            MedicarePlanCode = LoadDictionaryWithMenuItem("MedicarePlanCode");
            // The name loaded here, "MedicareEligobibilityReason", differs from the field
            // MedicareEligReason; renaming the field leaves the load unchanged, while changing the
            // string changes what is looked up.
            MedicareEligReason = LoadDictionaryWithMenuItem("MedicareEligobibilityReason");
            PayerSequenceCode = LoadDictionaryWithMenuItem("PayerSequenceCode");
            ProviderRelationship = LoadDictionaryWithMenuItem("ProviderRelationship");
            ProviderTypeCode = LoadDictionaryWithMenuItem("ProviderTypeCode");
            Purpose = LoadDictionaryWithMenuItem("Purpose");
            RaceCode = LoadDictionaryWithMenuItem("RaceCode", "Race codes");
            RaceOrEthnicity = LoadDictionaryWithMenuItem("RaceOrEthnicity", "Race or Ethnicity (RET)");
            REFCode = LoadDictionaryWithMenuItem("REFCode", "REF Codes");
            RelationshipCode = LoadDictionaryWithMenuItem("RelationshipCode", "Relationship codes");
            StudentStatusCode = LoadDictionaryWithMenuItem("StudentStatusCode", "Student Status");
            YesNo = LoadDictionaryWithMenuItem("YesNo", "Yes/No");

            // Disposes and releases ds after the last load; the null check skips this when ds was
            // never set.
            if (ds != null)
            {
                ds.Dispose();
                ds = null;
            }

            // Runs last, after every table is loaded, receiving the same parentMenuItem, which may
            // be null.
            SetMenuItems(parentMenuItem);
        }

        /// <summary>
        /// Chains to the main constructor with a null parent, so the tables load without a menu
        /// item list being created.
        /// </summary>
        public Dictionaries834() : this(null)
        {
        }
    }
}
