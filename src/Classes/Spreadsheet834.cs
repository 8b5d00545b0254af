/*
 * Flattens one parsed enrollment record, held as a multi-level DynamicArray addressed by field,
 * value and subvalue position, into named spreadsheet cells. It produces three kinds of rows: one
 * header row per member, one table row per coverage occurrence, and one reporting-category row per
 * category occurrence. The base class decides which column name gets which value. Concrete
 * subclasses supply the storage through the three abstract cell writers and manage the file
 * through Open, WriteLine, Save and Close. RowNumer and ClaimNo are set by the caller before each
 * row is written, and every row kind copies them into its Id and EnrollmentID columns.
 */
using DynamicArrayNamespace;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Base for spreadsheet writers. It turns each DynamicArray position into a named column, and a
    /// subclass decides how a named cell is stored. Every Write...Row method only calls the
    /// matching abstract cell writer. A derived class therefore only has to map column names to its
    /// own sheet layout and handle opening, saving and closing.
    /// </summary>
    public abstract class Spreadsheet834
    {
        public string SpreadSheetFormat { get; set; }
        public string SpreadSheetPath { get; set; }
        public bool IsMultiSheet { get; set; }
        public List<DynamicArray> LstPayment;

        protected Dictionary<string, int> _dictTableFields;
        protected Dictionary<string, int> _dictHeaderFields;
        protected Dictionary<string, int> _dictReportingCategoryFields;
        /// <summary>
        /// Counts the header rows written since construction. WriteHeaderRow increments it once per
        /// call, and the table and reporting-category writers leave it unchanged.
        /// </summary>
        protected int _recordCount;
        /// <summary>
        /// Caller-set value written as the "Id" column of header, table and reporting-category rows
        /// alike. Setting it once before writing a member's rows gives all of that member's rows
        /// the same Id.
        /// </summary>
        public int RowNumer { get; set; }
        /// <summary>
        /// Caller-set value written as the "EnrollmentID" column of table and reporting-category
        /// rows. The header row does not write it.
        /// </summary>
        public int ClaimNo { get; set; }

        public DynamicArray EnrollmentNodesFields { get; set; }
        public DynamicArray BenifitNodesFields { get; set; }
        public DynamicArray ReportingCategoryNodesField { get; set; }

        /// <summary>
        /// Protected so that only subclasses can be created; it starts the header-row count at
        /// zero.
        /// </summary>
        protected Spreadsheet834()
        {
            this._recordCount = 0;
        }

        /// <summary>
        /// Writes a batch of records. The subclass defines how each item is split into header,
        /// table and category rows.
        /// </summary>
        public abstract void WriteLine(List<DynamicArray> lstitem);

        /// <summary>
        /// Writes one member record at the given row. The transaction type is passed through for
        /// the subclass to interpret.
        /// </summary>
        public abstract void WriteLine(DynamicArray memberItem, int row, string transactionType);

        public abstract void Close();

        /// <summary>
        /// Returns whether the save succeeded. Both a short name and a full Excel file name are
        /// supplied, and the subclass decides how to use each one.
        /// </summary>
        public abstract bool Save(string shortFileName, string excelFileName);

        public abstract void Open(string excelFileName);

        /// <summary>
        /// Builds a new column-width map for the table sheet on every call, multiplying each base
        /// width by koef. For example, koef 1.2 turns MemberLastName's 46 into 55.2 and
        /// StudentStatus's 11.5 into 13.8. Keys must stay unique, because a repeated key in the
        /// initializer makes Dictionary.Add throw ArgumentException when the map is built.
        /// </summary>
        protected static Dictionary<string, float> FillTableFieldsWidth(float koef = 1.0f)
        {
            return new Dictionary<string, float> {
            { "Relationship", 17     * koef },
            { "ActionCode", 18       * koef},
            { "MaintenanceReason", 24 * koef},
            { "BenefitStatus", 17 * koef},
            { "MedicarePlanCode", 16 * koef},
            { "EmploymentStatus", 12 * koef},
            { "StudentStatus", 11.5f * koef},
            { "HandicapIndicator", 11.5f * koef},
            { "SubscriberID", 12 * koef},
            { "GroupNumber", 14 * koef},
            { "REFCodeDescription", 30 * koef},
            { "REFValue", 20 * koef},
            { "DTPCodeDescription", 35 * koef},
            { "DTPValue", 12.5f * koef},
            { "AMTCodeDescription", 28 * koef},
            { "AMTValue", 15 * koef},

            //Demographic
            { "MemberLastName", 46 * koef},
            { "MemberFirstName", 36 * koef},
            { "MemberMiddleName", 9 * koef},
            { "SubscriberSSN", 14 * koef},

            { "CommunicationNumber1", 14   * koef },
            { "CommunicationNumber2", 14   * koef },
            { "CommunicationNumber23", 30  * koef },

            { "MemberAddress1", 45  * koef},
            { "MemberAddress2", 45  * koef},
            { "MemberCity", 40  * koef},
            { "MemberState", 5  * koef},
            { "MemberZip", 12  * koef},

            { "MemberBirthday", 11  * koef},
            { "MemberRace1", 12  * koef},
            { "MemberMaritialStatus", 20  * koef},

            { "OldLastName", 39   * koef},
            { "OldFirstName", 28  * koef},
            { "OldSSN", 14  * koef},

            { "MailingAddress1", 45   * koef},
            { "MailingAddress2", 45   * koef},
            { "MailingCity", 40  * koef},
            { "MailingState", 5  * koef},
            { "MailingZip", 12   * koef },

            { "CustodianLastName", 46 * koef},
            { "CustodianFirstName", 36 * koef},
            { "CustodianMiddleName", 9 * koef},
            { "CustodianSSN", 14 * koef},

            { "CustodianAddress1", 45   * koef},
            { "CustodianAddress2", 45   * koef},
            { "CustodianCity", 40  * koef},
            { "CustodianState", 5  * koef},
            { "CustodianZip", 12    * koef},

            { "DisabilityBegin", 11 * koef},
            { "DisabilityEnd", 11 * koef},

            { "IncomeFrequency", 7 * koef},
            { "WageAmount", 6 * koef},
            { "HoursWorked", 6 * koef},
            { "WorkLocation", 20 * koef},
            { "SalaryGrade", 5 * koef},

            { "MaintenanceActionCode", 17    * koef},
            { "MaintenanceType", 19 * koef},
            { "CoverageDescription", 21 * koef},
            { "CoverageLevel", 28 * koef},

            { "MaintEffectiveDate", 11  * koef},
            { "BenefitBegin", 11 * koef},
            { "BenefitEnd", 11 * koef},
            { "GroupID", 16 * koef},

            { "CoInsuranceActual", 11 * koef},
            { "CoPaymentAMT", 11 * koef},
            { "DeductibleAMT", 11 * koef},
            { "ExpectedExpenditureAMT", 11 * koef},
            { "OtherUnlistedAMT", 11 * koef},
            { "PremiumAMT", 11 * koef},
            { "SpendDown", 11 * koef},

            { "ProviderNumber", 12.5f   * koef},
            { "ProviderType", 23 * koef},
            { "ProviderLastName", 41 * koef},
            { "ProviderFirstName", 27 * koef},
            { "ProviderMiddleName", 9 * koef},
            { "ProviderTaxID", 14 * koef},
            { "CurrentPatient", 16   * koef},
            { "ProviderCity", 40  * koef},
            { "ProviderState", 5  * koef},

            { "PCP_ActionCode", 18   * koef},
            { "PCP_Date", 11 * koef},
            { "PCP_Reason", 23 * koef},

            { "COB_Sequence", 9  * koef},
            { "COB_Policy", 21  * koef},
            { "COB_Code", 21    * koef},
            { "COB_SSN", 14    * koef},
            { "COB_Begin", 11 * koef},
            { "COB_End", 11 * koef}
            };
        }

        /// <summary>
        /// Builds the column-width map for the header sheet, scaled by koef in the same way as the
        /// table widths. It is a separate dictionary, so a key shared with the table map (DTPValue
        /// is 12.5 there and 11 here) keeps its own width in each map.
        /// </summary>
        protected static Dictionary<string, float> FillHeaderFieldsWidth(float koef = 1.0f)
        {
            return new Dictionary<string, float> {
            { "FileHeader", 6.5f * koef },
            { "FileDate", 11     * koef},
            { "FileType", 15     * koef},
            { "PolicyNumber", 13 * koef},

            { "DTPDescription", 18 * koef},
            { "DTPValue", 11 * koef},

            { "EmployerName", 40  * koef},
            { "TaxID", 10          * koef},
            { "NumberOfRecords", 14 * koef},

            { "FileName", 40 * koef},
            { "ProcessingDate", 11 * koef},
            { "ProcessingTime", 12 * koef}
            };

        }

        /// <summary>
        /// Writes one member's header row from fixed field positions of the record. Single-valued
        /// columns read a whole field or one value, and repeating groups are walked by their value
        /// count up to a column cap. Qualified columns such as dates, totals and amounts are found
        /// by locating a qualifier code in one field and reading the value at the same position in
        /// a parallel field. A qualifier that is absent leaves its column unwritten rather than
        /// blank. The method ends by incrementing _recordCount.
        /// </summary>
        protected void WriteHeaderRow(DynamicArray Enrollment)
        {
            WriteInHeaderCell("Id", Convert.ToString(this.RowNumer));
            WriteInHeaderCell("TradingPartnerID", Enrollment.Value(1, 1).StringValue);
            // Field 12 is read whole, while the fields around it are addressed value by value.
            WriteInHeaderCell("EDIFileName", Enrollment.Field(12).StringValue);

            WriteInHeaderCell("SendersApplicationCode", Enrollment.Value(14, 1).StringValue);
            // The application codes come from field 14, values 1 and 2. The same two values are
            // written again below as AppSenderCode and AppRecieverCode.
            WriteInHeaderCell("ReceiversApplicationCode", Enrollment.Value(14, 2).StringValue);

            WriteInHeaderCell("ImageFilePath", Enrollment.Value(13, 1).StringValue);
            WriteInHeaderCell("ImageFileName", Enrollment.Value(13, 2).StringValue);

            // Load date and time come from the clock at write time, not from the record. The time
            // is formatted as 24-hour HH:mm:ss with the English culture, and the date uses the
            // current culture's short date pattern.
            WriteInHeaderCell("LoadDate", DateTime.Now.ToShortDateString());
            WriteInHeaderCell("LoadTime", DateTime.Now.ToString("HH:mm:ss", HIPAAUtilities.StringFunc.EngCulture));
            WriteInHeaderCell("AuthInfoType", Enrollment.Value(1, 3).StringValue);
            WriteInHeaderCell("AuthInfo", Enrollment.Value(1, 4).StringValue);
            WriteInHeaderCell("SecurityInfoType", Enrollment.Value(1, 5).StringValue);
            WriteInHeaderCell("SecurityInfo", Enrollment.Value(1, 6).StringValue);
            WriteInHeaderCell("InterchangeReceiverIDType", Enrollment.Value(1, 7).StringValue);
            WriteInHeaderCell("InterchangeReceiverID", Enrollment.Value(1, 8).StringValue);
            WriteInHeaderCell("InterchangeDate", Enrollment.Value(1, 9).StringValue);
            WriteInHeaderCell("InterchangeTime", Enrollment.Value(1, 10).StringValue);
            WriteInHeaderCell("InterchangeControlNo", Enrollment.Value(1, 11).StringValue);
            WriteInHeaderCell("AckRequested", Enrollment.Value(1, 12).StringValue);
            WriteInHeaderCell("AppSenderCode", Enrollment.Value(14, 1).StringValue);
            WriteInHeaderCell("AppRecieverCode", Enrollment.Value(14, 2).StringValue);
            WriteInHeaderCell("GroupCreationDate", Enrollment.Value(14, 3).StringValue);
            WriteInHeaderCell("GroupCreationTime", Enrollment.Value(14, 4).StringValue);
            WriteInHeaderCell("GroupControlNo", Enrollment.Value(14, 5).StringValue);
            WriteInHeaderCell("TransactionSetControlNo", Enrollment.Value(14, 6).StringValue);
            WriteInHeaderCell("Purpose", Enrollment.Field(20).StringValue);
            WriteInHeaderCell("TransactionID", Enrollment.Field(21).StringValue);
            // Dates in this method go through Oconv with the D4/ conversion, and amounts later use
            // MR2. The conversion logic belongs to DynamicArray.
            WriteInHeaderCell("TransactionDate", Enrollment.Oconv("D4/", 22));
            // The time string from the MT conversion is written only if TimeSpan.TryParse accepts
            // it. An empty or unparsable value leaves TransactionTime unwritten instead of
            // throwing.
            if (TimeSpan.TryParse(Enrollment.Oconv("MT", 23), out TimeSpan time))
            {
                WriteInHeaderCell("TransactionTime", time.ToString(@"hh\:mm\:ss", HIPAAUtilities.StringFunc.EngCulture));
            }

            WriteInHeaderCell("TimeZoneCode", Enrollment.Field(24).StringValue);
            WriteInHeaderCell("OriginalTSReference", Enrollment.Field(25).StringValue);
            WriteInHeaderCell("Action", Enrollment.Field(26).StringValue);
            WriteInHeaderCell("MasterPolicyNumber", Enrollment.Field(27).StringValue);

            // Reused as the out position for every Locate call below. Each call overwrites it, so
            // it is only meaningful inside the if that just succeeded.
            int iDTPfld;
            // Field 28 holds the date qualifiers and field 29 the matching dates at the same value
            // position. If "007" is found at position 2, EffectiveDate is converted from field 29,
            // value 2.
            if (Enrollment.Field(28).Locate("007", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("EffectiveDate", Enrollment.Oconv("D4/", 29, iDTPfld));
            }

            // Field 30 holds total-type qualifiers and field 31 the counts at the same position.
            // DT, ET and TO each fill their own column only when present.
            if (Enrollment.Field(30).Locate("DT", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("DependentTotal", Enrollment.Value(31, iDTPfld).StringValue);
            }

            if (Enrollment.Field(30).Locate("ET", out iDTPfld, "AL"))
            {
                // Unlike the neighbouring lines, this value is converted with an explicit string
                // cast rather than StringValue.
                WriteInHeaderCell("EmployeeTotal", (string)Enrollment.Value(31, iDTPfld));
            }

            if (Enrollment.Field(30).Locate("TO", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("MemberTotal", (string)Enrollment.Value(31, iDTPfld));
            }

            // The report start, report end, maintenance, enrollment and payment-commencement dates
            // share field 28's qualifier lookup. Each one is written only if its code is present.
            if (Enrollment.Field(28).Locate("090", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("ReportStartDate", Enrollment.Oconv("D4/", 29, iDTPfld));
            }

            if (Enrollment.Field(28).Locate("091", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("ReportEndDate", Enrollment.Oconv("D4/", 29, iDTPfld));
            }

            if (Enrollment.Field(28).Locate("303", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("MaintenanceEffectiveDate", Enrollment.Oconv("D4/", 29, iDTPfld));
            }
            if (Enrollment.Field(28).Locate("382", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("EnrollmentDate", Enrollment.Oconv("D4/", 29, iDTPfld));
            }

            if (Enrollment.Field(28).Locate("388", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("PaymentCommencementDate", Enrollment.Oconv("D4/", 29, iDTPfld));
            }

            // Sponsor and payer are plain single-valued fields 2 through 7.
            WriteInHeaderCell("Sponsor", Enrollment.Field(2).StringValue);
            WriteInHeaderCell("SponsorIDType", Enrollment.Field(3).StringValue);
            WriteInHeaderCell("SponsorID", Enrollment.Field(4).StringValue);
            WriteInHeaderCell("Payer", Enrollment.Field(5).StringValue);
            WriteInHeaderCell("PayerIDType", Enrollment.Field(6).StringValue);
            WriteInHeaderCell("PayerID", Enrollment.Field(7).StringValue);

            // At most two entities from field 11 are written, one labelled Broker and one TPA.
            // Extra values are ignored.
            int iCnt = Math.Min(Enrollment.Field(11).count, 2);
            // Remembers whether the first entity was classified as a broker, so that the second
            // one can take the other label.
            bool bBroker = false;

            for (int i = 1; i <= iCnt; i++)
            {
                string sType;
                string sIdType = Enrollment.Value(11, i).StringValue;

                // Only the first entity's code is tested. A "BO" code makes it Broker and the
                // second TPA; any other code makes it TPA and the second Broker. For codes
                // ["XX","BO"] the first becomes TPA and the second Broker without checking its
                // "BO".
                if (i == 1)
                {
                    if (sIdType == "BO")
                    {
                        sType = "Broker";
                        bBroker = true;
                    }
                    else
                    {
                        sType = "TPA";
                    }

                }
                else
                {
                    if (bBroker)
                    {
                        sType = "TPA";
                    }
                    else
                    {
                        sType = "Broker";
                    }
                }

                // The label becomes the column prefix, for example "BrokerIDType" or "TPAAccount".
                // Fields 8 to 10 share the entity's value index, and field 19 holds two account
                // subvalues per entity.
                WriteInHeaderCell(sType + "EntityCode", Enrollment.Value(11, i).StringValue);
                WriteInHeaderCell(sType, Enrollment.Value(8, i).StringValue);
                WriteInHeaderCell(sType + "IDType", Enrollment.Value(9, i).StringValue);
                WriteInHeaderCell(sType + "ID", Enrollment.Value(10, i).StringValue);
                WriteInHeaderCell(sType + "Account", Enrollment.SubValue(19, i, 1).StringValue);
                WriteInHeaderCell(sType + "Account2", Enrollment.SubValue(19, i, 2).StringValue);

            }
            // Member-level status fields 35 to 46 map one-to-one to columns. Field 40 splits into
            // plan code and eligibility reason by value.
            WriteInHeaderCell("SubscriberIndicator", Enrollment.Field(35).StringValue);
            WriteInHeaderCell("Relationship", Enrollment.Field(36).StringValue);
            WriteInHeaderCell("MaintenanceType", Enrollment.Field(37).StringValue);
            WriteInHeaderCell("MaintenanceReason", Enrollment.Field(38).StringValue);
            WriteInHeaderCell("BenefitStatus", Enrollment.Field(39).StringValue);
            WriteInHeaderCell("MedicarePlanCode", Enrollment.Value(40, 1).StringValue);
            WriteInHeaderCell("MedicareEligibilityReason", Enrollment.Value(40, 2).StringValue);
            WriteInHeaderCell("COBRACode", Enrollment.Field(41).StringValue);
            WriteInHeaderCell("EmploymentStatus", Enrollment.Field(42).StringValue);
            WriteInHeaderCell("StudentStatus", Enrollment.Field(43).StringValue);
            WriteInHeaderCell("HandicapIndicator", Enrollment.Field(44).StringValue);
            WriteInHeaderCell("DeathDate", Enrollment.Oconv("D4/", 45));
            WriteInHeaderCell("ConfidentialityCode", Enrollment.Field(57).StringValue);
            WriteInHeaderCell("BirthSequence", Enrollment.Field(46).StringValue);
            // Field 78 packs five employment values in fixed value positions 1 to 5.
            WriteInHeaderCell("IncomeFrequency", Enrollment.Value(78, 1).StringValue);
            WriteInHeaderCell("WageAmount", Enrollment.Value(78, 2).StringValue);
            WriteInHeaderCell("HoursWorked", Enrollment.Value(78, 3).StringValue);
            WriteInHeaderCell("WorkLocation", Enrollment.Value(78, 4).StringValue);
            WriteInHeaderCell("SalaryGrade", Enrollment.Value(78, 5).StringValue);

            WriteInHeaderCell("SubscriberNumber", Enrollment.Field(48).StringValue);
            WriteInHeaderCell("PolicyNumber", Enrollment.Field(49).StringValue);

            //file layout has only 13 fields in the repeating group but reference files include more instances with same field tags
            for (int i = 1; i <= Enrollment.Field(50).count; i++)
            {
                if (i > 13)
                {
                    break;
                }

                WriteInHeaderCell("MemberIDType" + i.ToString(), Enrollment.Value(50, i).StringValue);
                WriteInHeaderCell("MemberID" + i.ToString(), Enrollment.Value(51, i).StringValue);
            }

            WriteInHeaderCell("PriorCoverageMonths", Enrollment.Field(56).StringValue);

            // Dates in field 52 (type) and field 53 (value) are paired by index and capped at six,
            // so DateType7 and beyond are never produced.
            int cnt = Enrollment.Field(52).count;

            if (cnt > 6)
            {
                cnt = 6;
            }

            for (int i = 1; i <= cnt; i++)
            {

                WriteInHeaderCell(string.Format("DateType{0}", i), Enrollment.Value(52, i).StringValue);
                WriteInHeaderCell(string.Format("Date{0}", i), Enrollment.Oconv("D4/", 53, i));
            }

            // Field 61 holds the member name block. Values 1 and 2 are skipped, and values 3 to 9
            // map to the name parts and ID.
            WriteInHeaderCell("MemberLastName", Enrollment.Value(61, 3).StringValue);
            WriteInHeaderCell("MemberFirstName", Enrollment.Value(61, 4).StringValue);
            WriteInHeaderCell("MemberMiddleName", Enrollment.Value(61, 5).StringValue);
            WriteInHeaderCell("MemberPrefix", Enrollment.Value(61, 6).StringValue);
            WriteInHeaderCell("MemberSuffix", Enrollment.Value(61, 7).StringValue);
            WriteInHeaderCell("MemberIDType", Enrollment.Value(61, 8).StringValue);
            WriteInHeaderCell("MemberID", Enrollment.Value(61, 9).StringValue);

            //file layout has only 3 fields in the repeating group but reference files include more instances with same field tags
            for (int i = 1; i <= 3; i++)
            {
                WriteInHeaderCell("CommQual" + i.ToString(), Enrollment.Value(67, i).StringValue);
                WriteInHeaderCell("CommunicationNumber" + i.ToString(), Enrollment.Value(68, i).StringValue);
            }


            WriteInHeaderCell("MemberAddress1", Enrollment.Value(69, 1).StringValue);
            WriteInHeaderCell("MemberAddress2", Enrollment.Value(69, 2).StringValue);
            WriteInHeaderCell("MemberCity", Enrollment.Field(70).StringValue);
            WriteInHeaderCell("MemberState", Enrollment.Field(71).StringValue);

            WriteInHeaderCell("MemberZip", Enrollment.Value(72, 1).StringValue);

            // Country and subdivision are written only when value 2 of field 72 is non-empty.
            // Subdivision comes from value 5 of the same field.
            if (Enrollment.Value(72, 2).StringValue != "")
            {
                WriteInHeaderCell("MemberCountry", Enrollment.Value(72, 2).StringValue);
                WriteInHeaderCell("MemberSubdivision", Enrollment.Value(72, 5).StringValue);
            }

            // Value 3 of field 72 is a location qualifier that decides the column for value 4:
            // "60" writes MemberArea, "CY" writes MemberCounty, and any other code writes nothing.
            switch (Enrollment.Value(72, 3).StringValue)
            {
                case "60":
                    WriteInHeaderCell("MemberArea", Enrollment.Value(72, 4).StringValue);
                    break;
                case "CY":
                    WriteInHeaderCell("MemberCounty", Enrollment.Value(72, 4).StringValue);
                    break;
            }

            WriteInHeaderCell("MemberBirthday", Enrollment.Oconv("D4/", 73));
            WriteInHeaderCell("MemberSex", Enrollment.Field(74).StringValue);
            WriteInHeaderCell("MemberMaritialStatus", Enrollment.Field(75).StringValue);

            // One pair per value in field 76, taking subvalues 1 and 3. The first value has no
            // postfix and later ones embed their index, so value 1 gives MemberRace1/MemberRace2
            // and value 2 gives MemberRace2_1/MemberRace2_2.
            for (int i = 1; i <= Enrollment.Field(76).count; i++)
            {
                string postfix = i == 1 ? "" : i.ToString() + "_";
                WriteInHeaderCell("MemberRace" + postfix + "1", Enrollment.SubValue(76, i, 1).StringValue);
                WriteInHeaderCell("MemberRace" + postfix + "2", Enrollment.SubValue(76, i, 3).StringValue);
            }
            WriteInHeaderCell("MemberRaceCollection", Enrollment.Value(77, 2).StringValue);
            WriteInHeaderCell("MemberCitizenshipStatus", Enrollment.Value(77, 1).StringValue);

            // Field 79 holds amount qualifiers and field 80 the amounts at the same position,
            // converted with MR2. Each of the seven qualifiers fills its own column only if found.
            if (Enrollment.Field(79).Locate("B9", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("CoInsurance", Enrollment.Oconv("MR2", 80, iDTPfld));
            }

            if (Enrollment.Field(79).Locate("C1", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("CoPayment", Enrollment.Oconv("MR2", 80, iDTPfld));
            }

            if (Enrollment.Field(79).Locate("D2", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("Deductible", Enrollment.Oconv("MR2", 80, iDTPfld));
            }

            if (Enrollment.Field(79).Locate("P3", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("Premium", Enrollment.Oconv("MR2", 80, iDTPfld));
            }

            if (Enrollment.Field(79).Locate("EBA", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("ExpectedExpenditure", Enrollment.Oconv("MR2", 80, iDTPfld));
            }

            if (Enrollment.Field(79).Locate("FK", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("OtherUnlistedAmt", Enrollment.Oconv("MR2", 80, iDTPfld));
            }

            if (Enrollment.Field(79).Locate("R", out iDTPfld, "AL"))
            {
                WriteInHeaderCell("SpendDown", Enrollment.Oconv("MR2", 80, iDTPfld));
            }

            WriteInHeaderCell("HealthRelatedCode", Enrollment.Field(84).StringValue);
            WriteInHeaderCell("Height", Enrollment.Field(85).StringValue);
            WriteInHeaderCell("Weight", Enrollment.Field(86).StringValue);

            // Up to three languages are written. The first has no suffix and later ones are
            // numbered, giving LanguageCodeList, LanguageCodeList2 and LanguageCodeList3. Fields
            // 81 to 83 share the index, and field 82 holds code and description as subvalues.
            iCnt = Math.Min(Enrollment.Field(81).count, 3);
            for (int i = 1; i <= iCnt; i++)
            {
                string postfix = i == 1 ? "" : i.ToString();
                WriteInHeaderCell("LanguageCodeList" + postfix, Enrollment.Value(81, i).StringValue);
                WriteInHeaderCell("Language" + postfix, Enrollment.SubValue(82, i, 1).StringValue);
                WriteInHeaderCell("LanguageDescription" + postfix, Enrollment.SubValue(82, i, 2).StringValue);
                WriteInHeaderCell("LanguageUse" + postfix, Enrollment.Value(83, i).StringValue);
            }

            // Field 87 mirrors the layout of field 61: values 3 to 5 are the name parts and 8 and
            // 9 the ID type and ID.
            WriteInHeaderCell("IncorrectLastName", Enrollment.Value(87, 3).StringValue);
            WriteInHeaderCell("IncorrectFirstName", Enrollment.Value(87, 4).StringValue);
            WriteInHeaderCell("IncorrectMiddleName", Enrollment.Value(87, 5).StringValue);
            WriteInHeaderCell("IncorrectIDType", Enrollment.Value(87, 8).StringValue);
            WriteInHeaderCell("IncorrectID", Enrollment.Value(87, 9).StringValue);
            WriteInHeaderCell("IncorrectBirthday", Enrollment.Oconv("D4/", 92));
            WriteInHeaderCell("IncorrectSex", Enrollment.Field(93).StringValue);

            WriteInHeaderCell("MailingAddress1", Enrollment.Value(94, 1).StringValue);
            WriteInHeaderCell("MailingAddress2", Enrollment.Value(94, 2).StringValue);
            WriteInHeaderCell("MailingCity", Enrollment.Field(95).StringValue);
            WriteInHeaderCell("MailingState", Enrollment.Field(96).StringValue);
            WriteInHeaderCell("MailingZip", Enrollment.Value(97, 1).StringValue);
            WriteInHeaderCell("MailingCountry", Enrollment.Value(97, 2).StringValue);
            WriteInHeaderCell("MailingSubdivision", Enrollment.Value(97, 3).StringValue);

            // Employer data sits in the first value of each field, with name parts and address
            // parts as subvalues of that value.
            WriteInHeaderCell("EmployerName", Enrollment.SubValue(101, 1, 1).StringValue);
            WriteInHeaderCell("EmployerFirstName", Enrollment.SubValue(101, 1, 2).StringValue);
            WriteInHeaderCell("EmployerMiddleName", Enrollment.SubValue(101, 1, 3).StringValue);
            WriteInHeaderCell("EmployerPrefix", Enrollment.SubValue(101, 1, 4).StringValue);
            WriteInHeaderCell("EmployerSuffix", Enrollment.SubValue(101, 1, 5).StringValue);

            WriteInHeaderCell("EmployerID", Enrollment.Value(103, 1).StringValue);

            // Three employer communication pairs are taken from subvalues 1 to 3 of value 1 in
            // fields 108 and 109.
            for (int i = 1; i <= 3; i++)
            {
                WriteInHeaderCell("EmployerCommQual" + i.ToString(), Enrollment.SubValue(108, 1, i).StringValue);
                WriteInHeaderCell("EmployerCommNumber" + i.ToString(), Enrollment.SubValue(109, 1, i).StringValue);
            }

            WriteInHeaderCell("EmployerAddress1", Enrollment.SubValue(104, 1, 1).StringValue);
            WriteInHeaderCell("EmployerAddress2", Enrollment.SubValue(104, 1, 2).StringValue);
            WriteInHeaderCell("EmployerCity", Enrollment.Value(105, 1).StringValue);
            WriteInHeaderCell("EmployerState", Enrollment.Value(106, 1).StringValue);
            WriteInHeaderCell("EmployerZip", Enrollment.SubValue(107, 1, 1).StringValue);
            WriteInHeaderCell("EmployerCountry", Enrollment.SubValue(107, 1, 2).StringValue);
            WriteInHeaderCell("EmployerSubdivision", Enrollment.SubValue(107, 1, 3).StringValue);

            WriteInHeaderCell("SchoolName", Enrollment.Value(120, 1).StringValue);

            // The school block uses the same layout as the employer block: value 1 of each field,
            // with repeating parts as subvalues.
            for (int i = 1; i <= 3; i++)
            {
                WriteInHeaderCell("SchoolCommQual" + i.ToString(), Enrollment.SubValue(121, 1, i).StringValue);
                WriteInHeaderCell("SchoolCommNumber" + i.ToString(), Enrollment.SubValue(122, 1, i).StringValue);
            }

            WriteInHeaderCell("SchoolAddress1", Enrollment.SubValue(123, 1, 1).StringValue);
            WriteInHeaderCell("SchoolAddress2", Enrollment.SubValue(123, 1, 2).StringValue);
            WriteInHeaderCell("SchoolCity", Enrollment.Value(124, 1).StringValue);
            WriteInHeaderCell("SchoolState", Enrollment.Value(125, 1).StringValue);
            WriteInHeaderCell("SchoolZip", Enrollment.SubValue(126, 1, 1).StringValue);
            WriteInHeaderCell("SchoolCountry", Enrollment.SubValue(126, 1, 2).StringValue);
            WriteInHeaderCell("SchoolSubdivision", Enrollment.SubValue(126, 1, 3).StringValue);

            // Unlike the employer and school blocks, custodian names and addresses are spread
            // across values, and communications across values 1 to 3 of fields 139 and 140.
            WriteInHeaderCell("CustodianLastName", Enrollment.Value(136, 1).StringValue);
            WriteInHeaderCell("CustodianFirstName", Enrollment.Value(136, 2).StringValue);
            WriteInHeaderCell("CustodianMiddleName", Enrollment.Value(136, 3).StringValue);
            WriteInHeaderCell("CustodianIDType", Enrollment.Field(137).StringValue);
            WriteInHeaderCell("CustodianID", Enrollment.Field(138).StringValue);

            for (int i = 1; i <= 3; i++)
            {
                WriteInHeaderCell("CustodianCommQual" + i.ToString(), Enrollment.Value(139, i).StringValue);
                WriteInHeaderCell("CustodianCommNumber" + i.ToString(), Enrollment.Value(140, i).StringValue);
            }

            WriteInHeaderCell("CustodianAddress1", Enrollment.Value(141, 1).StringValue);
            WriteInHeaderCell("CustodianAddress2", Enrollment.Value(141, 2).StringValue);
            WriteInHeaderCell("CustodianCity", Enrollment.Field(142).StringValue);
            WriteInHeaderCell("CustodianState", Enrollment.Field(143).StringValue);
            WriteInHeaderCell("CustodianZip", Enrollment.Value(144, 1).StringValue);
            WriteInHeaderCell("CustodianCountry", Enrollment.Value(144, 2).StringValue);
            WriteInHeaderCell("CustodianSubdivision", Enrollment.Value(144, 3).StringValue);

            // Field 157 follows the same value layout as the member name field: type at 1, name
            // parts at 3 to 5, and ID type and ID at 8 and 9.
            WriteInHeaderCell("ResponsibleType", Enrollment.Value(157, 1).StringValue);
            WriteInHeaderCell("ResponsibleLastName", Enrollment.Value(157, 3).StringValue);
            WriteInHeaderCell("ResponsibleFirstName", Enrollment.Value(157, 4).StringValue);
            WriteInHeaderCell("ResponsibleMiddleName", Enrollment.Value(157, 5).StringValue);
            WriteInHeaderCell("ResponsibleIDType", Enrollment.Value(157, 8).StringValue);
            WriteInHeaderCell("ResponsibleID", Enrollment.Value(157, 9).StringValue);

            for (int i = 1; i <= 3; i++)
            {
                WriteInHeaderCell("ResponsibleCommQual" + i.ToString(), Enrollment.Value(163, i).StringValue);
                WriteInHeaderCell("ResponsibleCommNumber" + i.ToString(), Enrollment.Value(164, i).StringValue);
            }

            WriteInHeaderCell("ResponsibleAddress1", Enrollment.Value(165, 1).StringValue);
            WriteInHeaderCell("ResponsibleAddress2", Enrollment.Value(165, 2).StringValue);
            WriteInHeaderCell("ResponsibleCity", Enrollment.Field(166).StringValue);
            WriteInHeaderCell("ResponsibleState", Enrollment.Field(167).StringValue);
            WriteInHeaderCell("ResponsibleZip", Enrollment.Value(168, 1).StringValue);
            WriteInHeaderCell("ResponsibleCountry", Enrollment.Value(168, 2).StringValue);
            WriteInHeaderCell("ResponsibleSubdivision", Enrollment.Value(168, 3).StringValue);

            // Drop-off location fields 169 to 173 are laid out like the custodian address: name
            // and address lines by value, city and state as whole fields.
            WriteInHeaderCell("DropOffLocationLastName", Enrollment.Value(169, 1).StringValue);
            WriteInHeaderCell("DropOffLocationFirstName", Enrollment.Value(169, 2).StringValue);
            WriteInHeaderCell("DropOffLocationMiddleName", Enrollment.Value(169, 3).StringValue);
            WriteInHeaderCell("DropOffLocationAddress1", Enrollment.Value(170, 1).StringValue);
            WriteInHeaderCell("DropOffLocationAddress2", Enrollment.Value(170, 2).StringValue);
            WriteInHeaderCell("DropOffLocationCity", Enrollment.Field(171).StringValue);
            WriteInHeaderCell("DropOffLocationState", Enrollment.Field(172).StringValue);
            WriteInHeaderCell("DropOffLocationZip", Enrollment.Value(173, 1).StringValue);
            WriteInHeaderCell("DropOffLocationCountry", Enrollment.Value(173, 2).StringValue);
            WriteInHeaderCell("DropOffLocationSubdivision", Enrollment.Value(173, 3).StringValue);

            WriteInHeaderCell("DisabilityType", Enrollment.Field(180).StringValue);
            WriteInHeaderCell("DisabilityDiagnosisQual", Enrollment.Field(181).StringValue);
            WriteInHeaderCell("DisabilityDiagnosis", Enrollment.Field(182).StringValue);
            WriteInHeaderCell("DisabilityBegin", Enrollment.Oconv("D4/", 184));
            WriteInHeaderCell("DisabilityEnd", Enrollment.Oconv("D4/", 185));
            // Counts this header row. Only this method changes the counter.
            _recordCount++;
        }

        /// <summary>
        /// Writes the table row for coverage occurrence X. X is the value index into fields 195 and
        /// above, so calling it for X = 1..n writes one row per coverage. Dates, reference IDs and
        /// amounts are found by locating a qualifier among the subvalues of value X and reading the
        /// parallel field at the same subvalue position. Providers and coordination-of-benefits
        /// entries then go one level deeper, to the fourth dimension through TextValue.
        /// </summary>
        protected void WriteTableRow(DynamicArray Enrollment, int X)
        {
            WriteInTableCell("Id", Convert.ToString(this.RowNumer));
            WriteInTableCell("MaintenanceType", Enrollment.Value(195, X).StringValue);
            WriteInTableCell("EnrollmentID", Convert.ToString(this.ClaimNo));
            WriteInTableCell("InsuranceLine", Enrollment.Value(196, X).StringValue);
            WriteInTableCell("Description", Enrollment.Value(197, X).StringValue);
            WriteInTableCell("CoverageLevel", Enrollment.Value(198, X).StringValue);

            WriteInTableCell("ConditionResponseCode", Enrollment.Value(210, X).StringValue);
            // Locate's result is compared with Equals(..., true), which is simply a test for a
            // found qualifier. The dates here are copied as raw subvalues with no D4/ conversion,
            // unlike the header dates.
            if (Equals(Enrollment.Value(199, X).Locate("300", out int iDTPfld, "AL"), true))
                this.WriteInTableCell("SignatureDate", Enrollment.SubValue(200, X, iDTPfld).StringValue);

            if (Equals(Enrollment.Value(199, X).Locate("303", out iDTPfld, "AL"), true))
                this.WriteInTableCell("EffectiveDate", Enrollment.SubValue(200, X, iDTPfld).StringValue);

            if (Equals(Enrollment.Value(199, X).Locate("343", out iDTPfld, "AL"), true))
                this.WriteInTableCell("PremiumPaidtoDateEnd", Enrollment.SubValue(200, X, iDTPfld).StringValue);

            if (Equals(Enrollment.Value(199, X).Locate("348", out iDTPfld, "AL"), true))
                this.WriteInTableCell("BenefitBegin", Enrollment.SubValue(200, X, iDTPfld).StringValue);

            if (Equals(Enrollment.Value(199, X).Locate("349", out iDTPfld, "AL"), true))
                this.WriteInTableCell("BenefitEnd", Enrollment.SubValue(200, X, iDTPfld).StringValue);

            if (Equals(Enrollment.Value(199, X).Locate("543", out iDTPfld, "AL"), true))
                this.WriteInTableCell("LastPremiumPaidDate", Enrollment.SubValue(200, X, iDTPfld).StringValue);

            if (Equals(Enrollment.Value(199, X).Locate("695", out iDTPfld, "AL"), true))
                this.WriteInTableCell("PreviousPeriod", Enrollment.SubValue(200, X, iDTPfld).StringValue);

            // Field 203 holds reference qualifiers and field 204 their IDs. The four qualifiers
            // handled here get dedicated columns.
            if (Equals(Enrollment.Value(203, X).Locate("1L", out iDTPfld, "AL"), true))
                this.WriteInTableCell("PolicyNumber", Enrollment.SubValue(204, X, iDTPfld).StringValue);

            if (Equals(Enrollment.Value(203, X).Locate("17", out iDTPfld, "AL"), true))
                this.WriteInTableCell("ClientReportingCategory", Enrollment.SubValue(204, X, iDTPfld).StringValue);

            if (Equals(Enrollment.Value(203, X).Locate("ZZ", out iDTPfld, "AL"), true))
                this.WriteInTableCell("PaymentPlanType", Enrollment.SubValue(204, X, iDTPfld).StringValue);

            if (Equals(Enrollment.Value(203, X).Locate("ZX", out iDTPfld, "AL"), true))
                this.WriteInTableCell("CountyCode", Enrollment.SubValue(204, X, iDTPfld).StringValue);

            // Lists the qualifiers already given dedicated columns above, so the loop below writes
            // only the remaining ones as numbered pairs.
            string ignoreFields = "17 1L ZX ZZ";
            int iEnd = Enrollment.Value(203, X).count;
            // k counts written pairs separately from the loop index, so numbering stays contiguous
            // after skips. For qualifiers [1L, AB, 17, CD], 1L and 17 are skipped, AB becomes
            // CoverageIDQual1 and CD becomes CoverageIDQual2.
            int k = 1;
            for (int cov = 1; cov <= iEnd; cov++)
            {
                string sCoverageIDQual = Enrollment.SubValue(203, X, cov).StringValue;
                if (ignoreFields.Contains(sCoverageIDQual))
                {
                    continue;
                }
                this.WriteInTableCell("CoverageIDQual" + k.ToString(), sCoverageIDQual);
                this.WriteInTableCell("CoverageID" + k.ToString(), Enrollment.SubValue(204, X, cov).StringValue);
                k++;
            }

            this.WriteInTableCell("PriorCoverageMonths", Enrollment.Value(205, X).StringValue);

            // Amounts use field 201 for qualifiers and field 202 for values, both at value X, and
            // are converted with MR2 through the four-argument Oconv.
            if (Equals(Enrollment.Value(201, X).Locate("B9", out iDTPfld, "AL"), true))
                this.WriteInTableCell("CoInsurance", Enrollment.Oconv("MR2", 202, X, iDTPfld));

            if (Equals(Enrollment.Value(201, X).Locate("C1", out iDTPfld, "AL"), true))
                this.WriteInTableCell("CoPayment", Enrollment.Oconv("MR2", 202, X, iDTPfld));

            if (Equals(Enrollment.Value(201, X).Locate("D2", out iDTPfld, "AL"), true))
                this.WriteInTableCell("Deductible", Enrollment.Oconv("MR2", 202, X, iDTPfld));

            if (Equals(Enrollment.Value(201, X).Locate("P3", out iDTPfld, "AL"), true))
                this.WriteInTableCell("Premium", Enrollment.Oconv("MR2", 202, X, iDTPfld));

            if (Equals(Enrollment.Value(201, X).Locate("EBA", out iDTPfld, "AL"), true))
                this.WriteInTableCell("ExpectedExpenditure", Enrollment.Oconv("MR2", 202, X, iDTPfld));

            if (Equals(Enrollment.Value(201, X).Locate("FK", out iDTPfld, "AL"), true))
                this.WriteInTableCell("OtherUnlistedAmt", Enrollment.Oconv("MR2", 202, X, iDTPfld));

            if (Equals(Enrollment.Value(201, X).Locate("R", out iDTPfld, "AL"), true))
                this.WriteInTableCell("SpendDown", Enrollment.Oconv("MR2", 202, X, iDTPfld));

            // One group of four ID-card columns per subvalue of field 206 at X. Fields 207 to 209
            // are read at the same subvalue index, and columns are numbered from 1 with no cap.
            iEnd = Enrollment.Value(206, X).count;
            for (int ucd = 1; ucd <= iEnd; ucd++)
            {
                this.WriteInTableCell("IDCardPlanCoverage" + ucd.ToString(), Enrollment.SubValue(206, X, ucd).StringValue);
                this.WriteInTableCell("IDCardType" + ucd.ToString(), Enrollment.SubValue(207, X, ucd).StringValue);
                this.WriteInTableCell("IDCardCount" + ucd.ToString(), Enrollment.SubValue(208, X, ucd).StringValue);
                this.WriteInTableCell("IDCardAction" + ucd.ToString(), Enrollment.SubValue(209, X, ucd).StringValue);
            }

            // Always writes five provider slots, whether or not they hold data. The first slot has
            // no number and the others are numbered 2 to 5, as in ProviderLastName and
            // Provider3LastName. Slot i is subvalue i of value X, and name and address parts go
            // one level further through TextValue.
            for (int i = 1; i <= 5; i++)
            {
                string pfx = i == 1 ? "" : i.ToString();
                this.WriteInTableCell("Provider" + pfx + "Type", Enrollment.SubValue(225, X, i).StringValue);
                this.WriteInTableCell("Provider" + pfx + "LastName", Enrollment.TextValue(226, X, i, 1).StringValue);
                this.WriteInTableCell("Provider" + pfx + "FirstName", Enrollment.TextValue(226, X, i, 2).StringValue);
                this.WriteInTableCell("Provider" + pfx + "MiddleName", Enrollment.TextValue(226, X, i, 3).StringValue);
                this.WriteInTableCell("Provider" + pfx + "Prefix", Enrollment.TextValue(226, X, i, 4).StringValue);
                this.WriteInTableCell("Provider" + pfx + "Suffix", Enrollment.TextValue(226, X, i, 5).StringValue);
                this.WriteInTableCell("Provider" + pfx + "IDType", Enrollment.SubValue(227, X, i).StringValue);
                this.WriteInTableCell("Provider" + pfx + "ID", Enrollment.SubValue(228, X, i).StringValue);
                this.WriteInTableCell("Provider" + pfx + "Relationship", Enrollment.SubValue(229, X, i).StringValue);

                this.WriteInTableCell("Provider" + pfx + "Address1", Enrollment.TextValue(230, X, i, 1).StringValue);
                this.WriteInTableCell("Provider" + pfx + "Address2", Enrollment.TextValue(230, X, i, 2).StringValue);
                this.WriteInTableCell("Provider" + pfx + "City", Enrollment.SubValue(231, X, i).StringValue);
                this.WriteInTableCell("Provider" + pfx + "State", Enrollment.SubValue(232, X, i).StringValue);
                this.WriteInTableCell("Provider" + pfx + "Zip", Enrollment.SubValue(233, X, i).StringValue);

                this.WriteInTableCell("Provider" + pfx + "Country", Enrollment.SubValue(236, X, i).StringValue);
                this.WriteInTableCell("Provider" + pfx + "LocationQualifier", Enrollment.SubValue(237, X, i).StringValue);
                this.WriteInTableCell("Provider" + pfx + "Location", Enrollment.SubValue(238, X, i).StringValue);
                this.WriteInTableCell("Provider" + pfx + "Subdivision", Enrollment.SubValue(239, X, i).StringValue);

                // Subvalue i of field 234 lists communication qualifiers for provider i, and field
                // 235 holds the numbers at the matching fourth-level position. Each of the nine
                // qualifiers writes its own column only when found.
                if (Equals(Enrollment.SubValue(234, X, i).Locate("TE", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("Provider" + pfx + "Phone", Enrollment.TextValue(235, X, i, iDTPfld).StringValue);

                if (Equals(Enrollment.SubValue(234, X, i).Locate("FX", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("Provider" + pfx + "Fax", Enrollment.TextValue(235, X, i, iDTPfld).StringValue);

                if (Equals(Enrollment.SubValue(234, X, i).Locate("EM", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("Provider" + pfx + "Email", Enrollment.TextValue(235, X, i, iDTPfld).StringValue);

                if (Equals(Enrollment.SubValue(234, X, i).Locate("AP", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("Provider" + pfx + "AltPhone", Enrollment.TextValue(235, X, i, iDTPfld).StringValue);

                if (Equals(Enrollment.SubValue(234, X, i).Locate("BN", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("Provider" + pfx + "Beeper", Enrollment.TextValue(235, X, i, iDTPfld).StringValue);

                if (Equals(Enrollment.SubValue(234, X, i).Locate("CP", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("Provider" + pfx + "Cellular", Enrollment.TextValue(235, X, i, iDTPfld).StringValue);

                if (Equals(Enrollment.SubValue(234, X, i).Locate("EX", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("Provider" + pfx + "Extension", Enrollment.TextValue(235, X, i, iDTPfld).StringValue);

                if (Equals(Enrollment.SubValue(234, X, i).Locate("HP", out iDTPfld, "AL"), true))
                    WriteInTableCell("Provider" + pfx + "HomePhone", Enrollment.TextValue(235, X, i, iDTPfld).StringValue);

                if (Equals(Enrollment.SubValue(234, X, i).Locate("WP", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("Provider" + pfx + "WorkPhone", Enrollment.TextValue(235, X, i, iDTPfld).StringValue);

                // PCP change columns share the provider slot prefix. The date is converted with
                // D4/, while reason and time are copied raw.
                this.WriteInTableCell("PCP" + pfx + "_ChangeReason", Enrollment.SubValue(242, X, i).StringValue);
                this.WriteInTableCell("PCP" + pfx + "_ChangeDate", Enrollment.Oconv("D4/", 241, X, i));
                this.WriteInTableCell("PCP" + pfx + "_ChangeTime", Enrollment.SubValue(243, X, i).StringValue);
            }

            // Always writes five coordination-of-benefits slots, using the same
            // empty-then-numbered prefix as providers, for example COB_Policy and COB4_Policy.
            for (int i = 1; i <= 5; i++)
            {
                string pfx = i == 1 ? "" : i.ToString();

                string COB_Sequence = "COB" + pfx + "_Sequence";
                this.WriteInTableCell(COB_Sequence, Enrollment.SubValue(251, X, i).StringValue);
                this.WriteInTableCell("COB" + pfx + "_Policy", Enrollment.SubValue(252, X, i).StringValue);
                this.WriteInTableCell("COB" + pfx + "_Code", Enrollment.SubValue(253, X, i).StringValue);
                this.WriteInTableCell("COB" + pfx + "_ServiceTypeCode", Enrollment.SubValue(254, X, i).StringValue);

                // Field 265 holds reference qualifiers for slot i and field 266 the values at the
                // matching position, giving group number, account suffix, SSN and individual ID.
                if (Equals(Enrollment.SubValue(265, X, i).Locate("6P", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("COB" + pfx + "_GroupNo", Enrollment.TextValue(266, X, i, iDTPfld).StringValue);

                if (Equals(Enrollment.SubValue(265, X, i).Locate("60", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("COB" + pfx + "_AccountSuffix", Enrollment.TextValue(266, X, i, iDTPfld).StringValue);

                if (Equals(Enrollment.SubValue(265, X, i).Locate("SY", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("COB" + pfx + "_SSN", Enrollment.TextValue(266, X, i, iDTPfld).StringValue);

                if (Equals(Enrollment.SubValue(265, X, i).Locate("ZZ", out iDTPfld, "AL"), true))
                    this.WriteInTableCell("COB" + pfx + "_IndividualID", Enrollment.TextValue(266, X, i, iDTPfld).StringValue);

                this.WriteInTableCell("COB" + pfx + "_Begin", Enrollment.Oconv("D4/", 272, X, i));
                this.WriteInTableCell("COB" + pfx + "_End", Enrollment.Oconv("D4/", 273, X, i));

                // Each COB slot carries two entities at fourth-level positions 1 and 2. The second
                // is labelled "Entity2", giving names such as COB2_Entity2Name next to COB2_Name
                // for the first.
                for (int j = 1; j <= 2; j++)
                {
                    string pfx2 = j == 1 ? "" : String.Format("Entity{0}", j);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "Type", Enrollment.TextValue(270, X, i, j).StringValue);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "Name", Enrollment.TextValue(267, X, i, j).StringValue);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "IDType", Enrollment.TextValue(268, X, i, j).StringValue);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "ID", Enrollment.TextValue(269, X, i, j).StringValue);

                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "Address1", Enrollment.TextValue(280, X, i, j).StringValue);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "Address2", Enrollment.TextValue(281, X, i, j).StringValue);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "City", Enrollment.TextValue(282, X, i, j).StringValue);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "State", Enrollment.TextValue(283, X, i, j).StringValue);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "Zip", Enrollment.TextValue(284, X, i, j).StringValue);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "Country", Enrollment.TextValue(285, X, i, j).StringValue);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "Subdivision", Enrollment.TextValue(286, X, i, j).StringValue);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "CommQual", Enrollment.TextValue(288, X, i, j).StringValue);
                    this.WriteInTableCell("COB" + pfx + "_" + pfx2 + "CommNum", Enrollment.TextValue(289, X, i, j).StringValue);
                }
            }
        }


        /// <summary>
        /// Writes one reporting-category row for occurrence index of fields 186 to 190. The row
        /// carries the caller-set Id and EnrollmentID, the category name and twelve reference
        /// pairs, then splits the effective date into start and end columns.
        /// </summary>
        protected void WriteReportingCategoriesRow(DynamicArray Enrollment, int index)
        {
            WriteInReportingCategooryCell("Id", Convert.ToString(this.RowNumer));
            WriteInReportingCategooryCell("EnrollmentID", Convert.ToString(this.ClaimNo));
            WriteInReportingCategooryCell("Name", Enrollment.Value(186, index).StringValue);

            // Always writes twelve reference qualifier/ID pairs from subvalues 1 to 12 of fields
            // 187 and 188 at this index, even when fewer exist.
            for (int i = 1; i <= 12; i++)
            {
                WriteInReportingCategooryCell("ReferenceQual" + i.ToString(), Enrollment.SubValue(187, index, i).StringValue);
                WriteInReportingCategooryCell("ReferenceID" + i.ToString(), Enrollment.SubValue(188, index, i).StringValue);
            }

            // Nothing is written for the effective date unless the value in field 189 at this
            // index is non-empty. That value and field 190's value are passed to DateFormat, in
            // that order, to build the date text.
            if (Enrollment.Value(189, index).StringValue != "")
            {
                string sEffDate = HIPAAUtilities.StringFunc.DateFormat(Enrollment.Value(190, index).StringValue, Enrollment.Value(189, index).StringValue);
                // A result containing "-" is treated as a range and split at each '-'. "A-B"
                // writes A as EffectiveDateStart and B as EffectiveDateEnd, and any pieces after
                // the second are ignored.
                if (sEffDate.Contains("-"))
                {
                    string[] aArr = sEffDate.Split('-');

                    if (aArr.Length >= 1)
                    {
                        WriteInReportingCategooryCell("EffectiveDateStart", aArr[0]);
                    }
                    if (aArr.Length > 1)
                    {
                        WriteInReportingCategooryCell("EffectiveDateEnd", aArr[1]);
                    }
                }
                else
                {
                    // A single date without a dash becomes the start column only, and an empty
                    // formatted result writes nothing.
                    if (sEffDate != "")
                    {
                        WriteInReportingCategooryCell("EffectiveDateStart", sEffDate);
                    }
                }
            }
        }

        /// <summary>
        /// Implemented by subclasses to place a value in the header sheet under the named column.
        /// The base class passes column names that may be built at run time, such as "MemberID7" or
        /// "BrokerAccount2".
        /// </summary>
        protected abstract void WriteInHeaderCell(string columnName, string value);
        /// <summary>
        /// Receives every table-row cell, including the numbered provider, COB, coverage-ID and
        /// ID-card columns built in WriteTableRow.
        /// </summary>
        protected abstract void WriteInTableCell(string columnName, string value);
        /// <summary>
        /// Receives every reporting-category cell written by WriteReportingCategoriesRow.
        /// </summary>
        protected abstract void WriteInReportingCategooryCell(string columnName, string value);
    }

}
