/*
 * Shows a borderless popup at caller-given screen coordinates where the user picks a default value
 * for one named property. On load it fills the combo box from a code table chosen by the property
 * name, then preselects the value stored earlier under that name in a single registry entry. Save
 * reads that same entry as a dictionary, sets the property's key to the first space-delimited
 * field of the combo text, writes the whole dictionary back and closes the popup. The label text
 * is the key for both the load lookup and the save, so it is set from the property name before
 * binding.
 */
using HIPAAUtilities;
using HIPAAUtilities.ImportData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using HIPAAEnrollmentMaster.Classes;

namespace HIPAAClaimMaster.DataImport
{
    public partial class frmFloatingBase : Form
    {
        #region Objects
        /// <summary>
        /// Assigned only by the three-argument constructor; the parameterless one leaves it null,
        /// so loading and saving defaults rely on the form being built with that constructor.
        /// </summary>
        private readonly Registry834 _reg;
        #endregion
        #region Variables
        /// <summary>
        /// Stored by the constructor and applied in the Load handler, after the designer's
        /// CenterScreen start position, so the popup appears at the caller's coordinates.
        /// </summary>
        private Int32 desiredStartLocationX, desiredStartLocationY;
        /// <summary>
        /// Name of the one registry entry that holds the defaults for every property as one
        /// serialized dictionary; each popup reads and rewrites the whole entry, keyed by
        /// upper-cased property name.
        /// </summary>
        const string DEFAULT_KEY_VALUE = "DefaultkeyValue";
        /// <summary>
        /// Drives both the label text, which becomes the storage key, and the switch that picks
        /// which codes are offered.
        /// </summary>
        string defaultPropertiesName;
        #endregion

        /// <summary>
        /// Only builds the designer controls; position, property name and registry wrapper stay
        /// unset.
        /// </summary>
        public frmFloatingBase()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chains to this() so the controls exist before the fields used by the Load handler are
        /// assigned.
        /// </summary>
        public frmFloatingBase(int x, int y, string defaultPropertiesName) : this()
        {
            this.desiredStartLocationX = x;
            this.desiredStartLocationY = y;
            this.defaultPropertiesName = defaultPropertiesName;
            // Gets the wrapper through the static GetRegistryWrapper rather than constructing one.
            _reg = Registry834.GetRegistryWrapper();
        }
        /// <summary>
        /// Any exception during setup is logged and swallowed, so the popup still shows, possibly
        /// with an empty list or no preselection.
        /// </summary>
        private void frmFloatingBase_Load(object sender, EventArgs e)
        {
            try
            {
                // Must run before BindDeafaultValue, which reads the saved value under the
                // upper-cased label text; with the designer text still in place the lookup would
                // use the wrong key.
                lblDefaultProperties.Text = defaultPropertiesName;
                this.SetDesktopLocation(desiredStartLocationX, desiredStartLocationY);
                BindDeafaultValue();
            }
            catch (Exception ex)
            { Log834.GetLog().ErrorMessage(ex); }
        }

        /// <summary>
        /// Closes without writing anything, so the stored entry is unchanged.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Read-modify-write of the whole stored dictionary: other properties' defaults are carried
        /// over untouched and only this property's key changes.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Re-reads the entry at save time instead of reusing what Load read, so defaults
                // saved by other popups in the meantime are kept.
                Dictionary<string,string>dataDictionary = Common.ConvertElelemtToDict(_reg.RegistryValue(DEFAULT_KEY_VALUE));
                if (dataDictionary != null)
                {
                    // The key is the upper-cased label text, matching the key BindDeafaultValue
                    // looks up; an existing entry is overwritten, otherwise a new one is added, so
                    // the key never appears twice.
                    if (dataDictionary.ContainsKey(lblDefaultProperties.Text.ToUpper()))
                    {
                        // Only the first space-delimited field of the combo text is stored; for
                        // text such as "38 Some description" the stored value is "38".
                        dataDictionary[lblDefaultProperties.Text.ToUpper()] = Unidata.Field(this.cmDefaultValue.Text, " ", 1);
                    }
                    else
                    {
                        dataDictionary.Add(lblDefaultProperties.Text.ToUpper(), Unidata.Field(this.cmDefaultValue.Text, " ", 1));
                    }
                }
                else
                {
                    // A null result, such as when nothing has been stored yet, starts a new
                    // dictionary holding just this property.
                    dataDictionary = new Dictionary<string, string>();
                    dataDictionary.Add(lblDefaultProperties.Text.ToUpper(), Unidata.Field(this.cmDefaultValue.Text, " ", 1));
                }
                // The popup closes only after the write returns; if reading, converting or writing
                // throws, the error is logged and the popup stays open.
                _reg.SetFieldInArray(DEFAULT_KEY_VALUE,Common.ConvertDictionaryToString(dataDictionary));
                this.Close();
            }
            catch (Exception ex)
            { Log834.GetLog().ErrorMessage(ex); }
        }

        /// <summary>
        /// Fills cmDefaultValue for the current property name, then preselects any stored value.
        /// Each case pairs one Dictionaries834 table with a space-separated list of codes and hands
        /// both to FillComboBox; numbered variants of a property share a case and so get the same
        /// list. A name matching no case leaves the combo unfilled, but the stored-value lookup
        /// below still runs.
        /// </summary>
        private void BindDeafaultValue()
        {
            Dictionary<string, string> additionalCodes = new Dictionary<string, string>();
            string defaultValues = string.Empty;
            // Upper-casing the name lets it match the upper-case case labels whatever case the
            // caller used.
            switch (defaultPropertiesName.ToUpper())
            {
                case "MASTERPOLICYNUMBER":
                    defaultValues = "38";
                    // The REFCode table is also used for MEMBERIDTYPEn, COVERAGEIDQUALn and
                    // REFERENCEQUALn, each with a different code list, so changing one list does
                    // not affect the others.
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.REFCode, defaultValues);
                    break;
                case "SPONSORIDTYPE":
                case "PAYERIDTYPE":
                case "TPAIDTYPE":
                case "BROKERIDTYPE":
                    // The IDCode table is shared by several cases below with different lists; this
                    // list applies only to these four ID types.
                    defaultValues = "24 94 FI XV";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.IDCode, defaultValues);
                    break;
                case "BROKERENTITYCODE":
                case "TPAENTITYCODE":
                    defaultValues = "BO TV";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.EntityIdentifierCode, defaultValues);
                    break;
                case "MAINTENANCETYPE":
                case "BENEFITMAINTENANCETYPE":
                    defaultValues = "001 002 021 024 025 030 032";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.MaintenanceTypeCode, defaultValues);
                    break;
                case "BENEFITSTATUS":
                    defaultValues = "A C S T";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.BenefitStatusCode, defaultValues);
                    break;
                case "MEDICAREPLANCODE":
                    defaultValues = "A B C D E";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.MedicarePlanCode, defaultValues);
                    break;
                case "MEDICAREELIGIBILITYREASON":
                    defaultValues = "0 1 2";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.MedicareEligReason, defaultValues);
                    break;
                case "COBRACODE":
                    defaultValues = "1 2 3 4 5 6 7 8 9 10 ZZ";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.CobraEvent, defaultValues);
                    break;
                case "EMPLOYMENTSTATUS":
                    defaultValues = "AC AO AU FT L1 PT RT TE";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.EmployeeStatusCode, defaultValues);
                    break;
                case "STUDENTSTATUS":
                    defaultValues = "F N P";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.StudentStatusCode, defaultValues);
                    break;
                case "MEMBERIDTYPE1":
                case "MEMBERIDTYPE2":
                case "MEMBERIDTYPE3":
                case "MEMBERIDTYPE4":
                case "MEMBERIDTYPE5":
                case "MEMBERIDTYPE6":
                case "MEMBERIDTYPE7":
                case "MEMBERIDTYPE8":
                case "MEMBERIDTYPE9":
                case "MEMBERIDTYPE10":
                case "MEMBERIDTYPE11":
                case "MEMBERIDTYPE12":
                case "MEMBERIDTYPE13":
                    // Thirteen numbered member ID type properties share this one list.
                    defaultValues = "17 23 3H 4A 60 ABB D3 DX F6 P5 Q4 QQ ZZ";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.REFCode, defaultValues);
                    break;
                case "DATETYPE1":
                case "DATETYPE2":
                case "DATETYPE3":
                case "DATETYPE4":
                case "DATETYPE5":
                case "DATETYPE6":
                    // Six numbered date type properties share this list from the DTPCode table.
                    defaultValues = "050 286 296 297 300 301 303 336 337 338 339 340 341 350 351 356 357 383 385 386 393 394 473 474";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.DTPCode, defaultValues);
                    break;
                case "MEMBERIDTYPE":
                case "INCORRECTIDTYPE":
                case "CUSTODIANIDTYPE":
                case "RESPONSIBLEIDTYPE":
                    defaultValues = "34 ZZ";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.IDCode, defaultValues);
                    break;
                case "COMMQUAL1":
                case "COMMQUAL2":
                case "COMMQUAL3":
                case "EMPLOYERCOMMQUAL1":
                case "EMPLOYERCOMMQUAL2":
                case "EMPLOYERCOMMQUAL3":
                    // ContactCode lists differ per group: the school cases offer a shorter list,
                    // and the custodian and responsible cases add HP to this one.
                    defaultValues = "AP BN CP EM EX FX TE WP";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.ContactCode, defaultValues);
                    break;
                case "SCHOOLCOMMQUAL1":
                case "SCHOOLCOMMQUAL2":
                case "SCHOOLCOMMQUAL3":
                    defaultValues = "EM EX FX TE";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.ContactCode, defaultValues);
                    break;
                case "CUSTODIANCOMMQUAL1":
                case "CUSTODIANCOMMQUAL2":
                case "CUSTODIANCOMMQUAL3":
                case "RESPONSIBLECOMMQUAL1":
                case "RESPONSIBLECOMMQUAL2":
                case "RESPONSIBLECOMMQUAL3":
                    defaultValues = "AP BN CP EM EX FX TE WP HP";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.ContactCode, defaultValues);
                    break;
                case "MEMBERRACE1_1":
                case "MEMBERRACE2_1":
                case "MEMBERRACE3_1":
                case "MEMBERRACE4_1":
                case "MEMBERRACE5_1":
                case "MEMBERRACE6_1":
                case "MEMBERRACE7_1":
                case "MEMBERRACE8_1":
                case "MEMBERRACE9_1":
                case "MEMBERRACE10_1":
                    // Applies only to the ten names ending in _1; other MEMBERRACE names have no
                    // case and get no list.
                    defaultValues = "7 8 A B C D E F G H I J N O P Z";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.RaceCode, defaultValues);
                    break;
                case "HEALTHRELATEDCODE":
                    defaultValues = "N S T U X";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.HealthRelatedCauses, defaultValues);
                    break;
                case "LANGUAGEUSE":
                case "LANGUAGEUSE2":
                case "LANGUAGEUSE3":
                    defaultValues = "5 6 7 8";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.LanguageUse, defaultValues);
                    break;
                case "RESPONSIBLETYPE":
                    defaultValues = "6Y 9K E1 EI EXS GB GD J6 LR QD S1 TZ X4";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.EntityIdentifierCode, defaultValues);
                    break;
                case "DISABILITYTYPE":
                    defaultValues = "1 2 3 4";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.DisabilityTypeCode, defaultValues);
                    break;
                case "INSURANCELINE":
                    defaultValues = "AG AH AJ AK DCP DEN EPO FAC HE HLT HMO LTC LTD MM MOD PDG POS PPO PRA STD UR VIS";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.InsuranceLineCode, defaultValues);
                    break;
                case "COVERAGELEVEL":
                    defaultValues = "CHD DEP E1D E2D E3D E5D E6D E7D E8D E9D ECH EMP ESP FAM IND SPC SPO TWO";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.CoverageLevelCode, defaultValues);
                    break;
                case "COINSURANCE":
                    defaultValues = "B9 C1 D2 EBA FK P3 R";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.AmountQualifierCode, defaultValues);
                    break;
                case "COVERAGEIDQUAL1":
                case "COVERAGEIDQUAL2":
                case "COVERAGEIDQUAL3":
                case "COVERAGEIDQUAL4":
                case "COVERAGEIDQUAL5":
                case "COVERAGEIDQUAL6":
                case "COVERAGEIDQUAL7":
                case "COVERAGEIDQUAL8":
                case "COVERAGEIDQUAL9":
                case "COVERAGEIDQUAL10":
                    defaultValues = "17 1L 9V CE E8 M7 PID RB X9 XM XX1 XX2 ZX ZZ";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.REFCode, defaultValues);
                    break;
                case "IDCARDTYPE1":
                case "IDCARDTYPE2":
                case "IDCARDTYPE3":
                    defaultValues = "D H P";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.CardType, defaultValues);
                    break;
                case "IDCARDACTION1":
                case "IDCARDACTION2":
                case "IDCARDACTION3":
                    defaultValues = "1 2 RX";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.CardAction, defaultValues);
                    break;
                case "PROVIDERIDTYPE":
                case "PROVIDER1IDTYPE":
                case "PROVIDER2IDTYPE":
                case "PROVIDER3IDTYPE":
                case "PROVIDER4IDTYPE":
                case "PROVIDER5IDTYPE":
                    defaultValues = "34 FI XX";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.IDCode, defaultValues);
                    break;
                case "PROVIDERRELATIONSHIP":
                case "PROVIDER1RELATIONSHIP":
                case "PROVIDER2RELATIONSHIP":
                case "PROVIDER3RELATIONSHIP":
                case "PROVIDER4RELATIONSHIP":
                case "PROVIDER5RELATIONSHIP":
                    defaultValues = "25 26 72";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.ProviderRelationship, defaultValues);
                    break;
                case "PROVIDERLOCATIONQUALIFIER":
                case "PROVIDER1LOCATIONQUALIFIER":
                case "PROVIDER2LOCATIONQUALIFIER":
                case "PROVIDER3LOCATIONQUALIFIER":
                case "PROVIDER4LOCATIONQUALIFIER":
                case "PROVIDER5LOCATIONQUALIFIER":
                    defaultValues = "CY 60";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.LocationQualifier, defaultValues);
                    break;
                case "COB_SEQUENCE":
                case "COB2_SEQUENCE":
                    defaultValues = "P S T U";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.PayerSequenceCode, defaultValues);
                    break;
                case "COB_CODE":
                case "COB2_CODE":
                    defaultValues = "1 5 6";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.COBCode, defaultValues);
                    break;
                case "COB_SERVICETYPECODE":
                case "COB2_SERVICETYPECODE":
                    // The only case without a Dictionaries834 table: it builds a local
                    // code-to-description map and leaves defaultValues empty, and the map is
                    // loaded after the switch.
                    additionalCodes.Add("1", "Medical Care");
                    additionalCodes.Add("35", "Dental Care");
                    additionalCodes.Add("48", "Hospital - Inpatient");
                    additionalCodes.Add("50", "Hospital - Outpatient");
                    additionalCodes.Add("54", "Long Term Care");
                    additionalCodes.Add("89", "Free Standing Prescription Drug");
                    additionalCodes.Add("90", "Mail Order Prescription Drug");
                    additionalCodes.Add("A4", "Psychiatric");
                    additionalCodes.Add("AG", "Skilled Nursing Care");
                    additionalCodes.Add("AL", "Vision");
                    additionalCodes.Add("BB", "Partial Hospitalization");
                    break;
                case "COB_TYPE":
                case "COB2_TYPE":
                    defaultValues = "36 GW IN";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.EntityIdentifierCode, defaultValues);
                    break;
                case "COB_IDTYPE":
                case "COB2_IDTYPE":
                    defaultValues = "FI NI XV";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.IDCode, defaultValues);
                    break;
                case "COB_COMMQUAL":
                case "COB2_COMMQUAL":
                    defaultValues = "TE";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.ContactCode, defaultValues);
                    break;
                case "REFERENCEQUAL1":
                case "REFERENCEQUAL2":
                case "REFERENCEQUAL3":
                case "REFERENCEQUAL4":
                case "REFERENCEQUAL5":
                case "REFERENCEQUAL6":
                case "REFERENCEQUAL7":
                case "REFERENCEQUAL8":
                case "REFERENCEQUAL9":
                case "REFERENCEQUAL10":
                case "REFERENCEQUAL11":
                case "REFERENCEQUAL12":
                    defaultValues = "00 17 18 19 26 3L 6M 9V 9X GE LU PID XX1 XX2 XY ZZ";
                    DictionariesMethods.FillComboBox(this.cmDefaultValue, Dictionaries834.REFCode, defaultValues);
                    break;
            }
            // Only the service-type case adds to additionalCodes, so this dictionary overload runs
            // for that case alone.
            if (additionalCodes.Any()) DictionariesMethods.FillComboBox(this.cmDefaultValue, additionalCodes);
            // Reads the same registry entry that btnSave_Click rewrites, keyed by the upper-cased
            // label text.
            Dictionary<string, string> dataDictionary = Common.ConvertElelemtToDict(_reg.RegistryValue(DEFAULT_KEY_VALUE));
            if (dataDictionary != null)
            {
                string savedValue = Common.GetValue(dataDictionary, this.lblDefaultProperties.Text.ToUpper());
                // A missing or empty stored value leaves the selection as FillComboBox left it.
                if (!string.IsNullOrEmpty(savedValue))
                {
                    // GetComboBoxIndex turns the stored code into a combo index.
                    cmDefaultValue.SelectedIndex = StringFunc.GetComboBoxIndex(savedValue, cmDefaultValue);
                }
            }
        }
    }
}
