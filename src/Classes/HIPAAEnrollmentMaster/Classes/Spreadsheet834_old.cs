/*
 * Lays out one 834 enrollment record, held as a DynamicArray of fields, values and subvalues, as
 * spreadsheet text: a header block and one table row per WriteTableRow call. WriteHeaderRow and
 * WriteTableRow read fixed field numbers and turn codes into descriptions through Dictionaries834
 * lookups. They format dates and amounts with Oconv and pass each result, by column name, to the
 * abstract WriteInHeaderCell and WriteInTableCell. Repeating values are joined with
 * Environment.NewLine, so one cell can hold several lines. A derived class does the file handling
 * through Open, WriteLine, Save and Close, and the two width tables give it column widths keyed by
 * the same column names.
 */
using DynamicArrayNamespace;
using HIPAAUtilities;
using System;
using System.Collections.Generic;

namespace HIPAAEnrollmentMaster.Classes.HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Derived classes must implement all six abstract members. The protected helpers below only
    /// build strings and leave cell placement, file format and saving to those implementations.
    /// </summary>
    public abstract class Spreadsheet834_old
    {
        /// <summary>
        /// Column-name to integer lookups for the table and header areas. They are only declared
        /// here, so they stay null until a derived class assigns them.
        /// </summary>
        protected Dictionary<string, int> _dictTableFields;
        protected Dictionary<string, int> _dictHeaderFields;

        /// <summary>
        /// Number of table rows produced through WriteTableRow. The constructor sets it to zero and
        /// nothing in this class resets it.
        /// </summary>
        protected int _recordCount;

        /// <summary>
        /// WriteHeaderRow takes an argument of the same name, transactionType, and puts it in the
        /// FileHeader cell.
        /// </summary>
        public abstract void WriteLine(DynamicArray memberItem, int row, string transactionType);
        public abstract void Close();
        /// <summary>
        /// Reports success as a bool. How the short name and the full file name are used is left to
        /// the derived class.
        /// </summary>
        public abstract bool Save(string shortFileName, string excelFileName);
        public abstract void Open(string excelFileName);

        /// <summary>
        /// Both cell writers receive a column name and the text already formatted. The names the
        /// helpers pass are mostly keys of the width tables, plus a few those tables do not list,
        /// such as TPA, BirthSequence, MemberCountry and DisabilityType.
        /// </summary>
        protected abstract void WriteInHeaderCell(string columnName, string value);
        protected abstract void WriteInTableCell(string columnName, string value);

        protected Spreadsheet834_old()
        {
            _recordCount = 0;
        }

        /// <summary>
        /// Builds a new width map on each call and multiplies every base width by koef. With koef
        /// 1.5, MemberLastName becomes 46 × 1.5 = 69 and MemberState becomes 5 × 1.5 = 7.5. Keys
        /// must stay unique, because the collection initializer calls Add and a repeated key throws
        /// ArgumentException at run time.
        /// </summary>
        protected static Dictionary<string, float> FillTableFieldsWidth(float koef = 1f)
        {
            // Entry order does not matter for lookups. ProviderFirstName's base of 27 is an int
            // that is promoted to float, so it scales the same way as the others.
            return new Dictionary<string, float>
            {
                {  "Relationship", 17f * koef },
                { "ActionCode", 18f * koef },
                { "MaintenanceReason", 24f * koef },
                { "BenefitStatus", 17f * koef },
                { "MedicarePlanCode", 16f * koef },
                { "EmploymentStatus", 12f * koef },
                { "StudentStatus", 11.5f * koef },
                { "HandicapIndicator", 11.5f * koef },
                { "SubscriberID", 12f * koef },
                { "GroupNumber", 14f * koef },
                { "REFCodeDescription", 30f * koef },
                { "REFValue", 20f * koef },
                { "DTPCodeDescription", 35f * koef },
                { "DTPValue", 12.5f * koef },
                { "AMTCodeDescription", 28f * koef },
                { "AMTValue", 15f * koef },
                { "MemberLastName", 46f * koef},
                { "MemberFirstName", 36f * koef},
                { "MemberMiddleName", 9f * koef},
                { "SubscriberSSN", 14f * koef},
                { "CommunicationNumber1", 14f * koef },
                { "CommunicationNumber2", 14f * koef },
                { "CommunicationNumber3", 30f * koef},
                { "MemberAddress1", 45f * koef},
                { "MemberAddress2", 45f * koef},
                { "MemberCity", 40f * koef},
                { "MemberState", 5f * koef},
                { "MemberZip", 12f * koef},
                { "MemberBirthday", 11f * koef},
                { "MemberRace1", 12f * koef },
                { "MemberMaritialStatus", 20f * koef },
                { "OldLastName", 39f * koef},
                { "OldFirstName", 28f * koef},
                { "OldSSN", 14f * koef},
                { "MailingAddress1", 45f * koef},
                { "MailingAddress2", 45f * koef},
                { "MailingCity", 40f * koef},
                { "MailingState", 5f * koef},
                { "MailingZip", 12f * koef},
                { "CustodianLastName", 46f * koef},
                { "CustodianFirstName", 36f * koef},
                { "CustodianMiddleName", 9f * koef},
                { "CustodianSSN", 14f * koef},
                { "CustodianAddress1", 45f * koef},
                { "CustodianAddress2", 45f * koef},
                { "CustodianCity", 40f * koef},
                { "CustodianState", 5f * koef},
                { "CustodianZip", 12f * koef},
                { "DisabilityBegin", 11f * koef },
                { "DisabilityEnd", 11f * koef },
                { "MaintenanceActionCode", 17f * koef },
                { "MaintenanceType", 19f * koef},
                { "CoverageDescription", 21f * koef},
                { "CoverageLevel", 28f * koef},
                { "MaintEffectiveDate", 11f * koef},
                { "BenefitBegin", 11f * koef },
                { "BenefitEnd", 11f * koef },
                { "GroupID", 16f * koef},
                { "CoInsuranceActual", 11f * koef},
                { "CoPaymentAMT", 11f * koef},
                { "DeductibleAMT", 11f * koef},
                { "ExpectedExpenditureAMT", 11f * koef},
                { "OtherUnlistedAMT", 11f * koef},
                { "PremiumAMT", 11f * koef},
                { "SpendDown", 11f * koef},
                { "ProviderNumber", 12.5f * koef},
                { "ProviderType", 23f * koef},
                { "ProviderLastName", 41f * koef},
                { "ProviderFirstName", 27 * koef},
                { "ProviderMiddleName", 9f * koef},
                { "ProviderTaxID", 14f * koef},
                { "CurrentPatient", 16f * koef},
                { "ProviderCity", 40f * koef},
                { "ProviderState", 5f * koef},
                { "PCP_ActionCode", 18f * koef},
                { "PCP_Date", 11f * koef},
                { "PCP_Reason", 23f * koef},
                { "COB_Sequence", 9f * koef},
                { "COB_Policy", 21f * koef},
                { "COB_Code", 21f * koef},
                { "COB_SSN", 14f * koef},
                { "COB_Begin", 11f * koef},
                { "COB_End", 11f * koef},
            };
        }

        /// <summary>
        /// Uses the same scaling for the header area, so koef 2 turns FileHeader's 6.5 into 13.
        /// DTPValue is also a key in the table map with a different width, which is fine because
        /// the two maps are separate objects.
        /// </summary>
        protected static Dictionary<string, float> FillHeaderFieldsWidth(float koef = 1f)
        {
            return new Dictionary<string, float>
            {
                {"FileHeader", 6.5f * koef },
                {"FileDate", 11f * koef },
                {"FileType", 15f * koef },
                {"PolicyNumber", 13f * koef },
                {"DTPDescription", 18f * koef },
                {"DTPValue", 11f * koef },
                {"EmployerName", 40f * koef },
                {"TaxID", 10f * koef },
                {"NumberOfRecords", 14f * koef },
                {"FileName", 40f * koef },
                {"ProcessingDate", 11f * koef },
                {"ProcessingTime", 12f * koef },
            };
        }

        /// <summary>
        /// Fills the header cells from file-level fields: the caller's transaction type, the file
        /// date from field 22, the file type code from field 26 and the policy number from 27. Next
        /// come DTP code/date pairs from fields 28 and 29, then fields 2, 4 and 8, then the current
        /// local date and time.
        /// </summary>
        protected void WriteHeaderRow(DynamicArray memberItem, string transactionType)
        {
            WriteInHeaderCell("FileHeader", transactionType);

            // Field 22 goes through the "D4/" Oconv conversion code instead of being written raw.
            // Every date cell in this class uses that same code.
            WriteInHeaderCell("FileDate", memberItem.Oconv("D4/", 22));

            // The raw code in field 26 is replaced by its description from
            // Dictionaries834.FileTypeCode. What comes back for a code missing from that table is
            // decided by RefLookUpInDict.
            WriteInHeaderCell("FileType", DictionariesMethods.RefLookUpInDict(Dictionaries834.FileTypeCode, memberItem.Field(26).StringValue));

            WriteInHeaderCell("PolicyNumber", memberItem.Field(27).StringValue);

            // Both strings start empty, so a field 28 with no values still writes empty
            // DTPDescription and DTPValue cells.
            string res1, res2;

            res1 = "";
            res2 = "";

            // Values 1 to count of field 28 pair with the same positions in field 29. The first
            // value starts each string and each later one is added after a newline. Two codes give
            // "desc1", newline, "desc2" in one cell, with the two dates lined up line for line in
            // the next cell.
            for (int i = 1; i <= memberItem.Field(28).count; i++)
            {
                if (i == 1)
                {
                    // Value(28, 1) is the same position as i here, because this branch only runs
                    // when i is 1.
                    res1 = DictionariesMethods.RefLookUpInDict(Dictionaries834.DTPCode, memberItem.Value(28, 1).StringValue);
                    res2 = memberItem.Oconv("D4/", 29, i);
                }
                else
                {
                    res1 += Environment.NewLine;
                    res2 += Environment.NewLine;

                    res1 += DictionariesMethods.RefLookUpInDict(Dictionaries834.DTPCode, memberItem.Value(28, i).StringValue);
                    res2 += memberItem.Oconv("D4/", 29, i);
                }
            }

            WriteInHeaderCell("DTPDescription", res1);
            WriteInHeaderCell("DTPValue", res2);

            WriteInHeaderCell("EmployerName", memberItem.Field(2).StringValue);

            WriteInHeaderCell("TaxID", memberItem.Field(4).StringValue);

            WriteInHeaderCell("TPA", memberItem.Field(8).StringValue);

            // ProcessingDate and ProcessingTime come from the machine clock at write time, in the
            // current culture's format, not from the record.
            WriteInHeaderCell("ProcessingDate", DateTime.Now.ToShortDateString());

            WriteInHeaderCell("ProcessingTime", DateTime.Now.ToLongTimeString());
        }

        /// <summary>
        /// Writes one member row in a fixed order. It covers the coded fields 35 to 49, then the
        /// REF, DTP and AMT repeating groups, then name and SSN and up to three phone numbers.
        /// After that come the home and mailing addresses, demographics, previous name, custodian
        /// and disability. Last is one line per coverage value of field 196 for dates, amounts,
        /// provider and COB data.
        /// </summary>
        protected void WriteTableRow(DynamicArray memberItem)
        {
            // Each coded field is looked up in its own Dictionaries834 table, so the column
            // receives the description and not the code.
            WriteInTableCell("SubscriberIndicator", DictionariesMethods.RefLookUpInDict(Dictionaries834.YesNo, memberItem.Field(35).StringValue));

            WriteInTableCell("Relationship", DictionariesMethods.RefLookUpInDict(Dictionaries834.RelationshipCode, memberItem.Field(36).StringValue));

            WriteInTableCell("ActionCode", DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceTypeCode, memberItem.Field(37).StringValue));

            WriteInTableCell("MaintenanceReason", DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceReasonCode, memberItem.Field(38).StringValue));

            WriteInTableCell("BenefitStatus", DictionariesMethods.RefLookUpInDict(Dictionaries834.BenefitStatusCode, memberItem.Field(39).StringValue));

            // Only the first value of field 40 is read, so any further values in that field do not
            // appear in the row.
            WriteInTableCell("MedicarePlanCode", DictionariesMethods.RefLookUpInDict(Dictionaries834.MedicarePlanCode, memberItem.Value(40, 1).StringValue));

            WriteInTableCell("EmploymentStatus", DictionariesMethods.RefLookUpInDict(Dictionaries834.EmployeeStatusCode, memberItem.Field(42).StringValue));

            WriteInTableCell("StudentStatus", DictionariesMethods.RefLookUpInDict(Dictionaries834.StudentStatusCode, memberItem.Field(43).StringValue));

            WriteInTableCell("HandicapIndicator", DictionariesMethods.RefLookUpInDict(Dictionaries834.YesNo, memberItem.Field(44).StringValue));

            // BirthSequence, SubscriberID and GroupNumber are copied as stored, with no lookup.
            WriteInTableCell("BirthSequence", memberItem.Field(46).StringValue);

            WriteInTableCell("SubscriberID", memberItem.Field(48).StringValue);

            WriteInTableCell("GroupNumber", memberItem.Field(49).StringValue);

            string res1, res2;

            // One separator shared by every multi-line cell in the row. Environment.NewLine is
            // "\r\n" on Windows and "\n" on other platforms.
            string lineFeed = Environment.NewLine;

            // Unlike the header, each repeating group here writes its cells only when its field
            // has at least one value. With none, WriteInTableCell is not called for those columns
            // and they keep whatever the derived class left there.
            if (memberItem.Field(50).count > 0)
            {
                res1 = "";
                res2 = "";
                for (int i = 1; i <= memberItem.Field(50).count; i++)
                {
                    if (i == 1)
                    {
                        // Codes from field 50 go through REFCode, and values at the same position
                        // in field 51 are copied raw. Three codes produce three-line cells in both
                        // REF columns.
                        res1 = DictionariesMethods.RefLookUpInDict(Dictionaries834.REFCode, memberItem.Value(50, 1).StringValue);
                        res2 = memberItem.Value(51, 1).StringValue;
                    }
                    else
                    {
                        res1 += lineFeed + DictionariesMethods.RefLookUpInDict(Dictionaries834.REFCode, memberItem.Value(50, i).StringValue);
                        res2 += lineFeed + memberItem.Value(51, i).StringValue;
                    }
                }

                WriteInTableCell("REFCodeDescription", res1);
                WriteInTableCell("REFValue", res2);
            }

            // DTP pairs use codes in field 52 and dates in field 53, with the same first-value and
            // newline joining as the REF block.
            if (memberItem.Field(52).count > 0)
            {
                res1 = "";
                res2 = "";

                for (int i = 1; i <= memberItem.Field(52).count; i++)
                {
                    if (i == 1)
                    {
                        res1 = DictionariesMethods.RefLookUpInDict(Dictionaries834.DTPCode, memberItem.Value(52, i).StringValue);
                        res2 = memberItem.Oconv("D4/", 53, i);
                    }
                    else
                    {
                        res1 += lineFeed + DictionariesMethods.RefLookUpInDict(Dictionaries834.DTPCode, memberItem.Value(52, i).StringValue);
                        res2 += lineFeed + memberItem.Oconv("D4/", 53, i);
                    }
                }

                WriteInTableCell("DTPCodeDescription", res1);
                WriteInTableCell("DTPValue", res2);
            }

            // AMT pairs use qualifiers in field 79 and amounts in field 80. The amounts are
            // formatted with the "MR2" conversion code instead of a date code.
            if (memberItem.Field(79).count > 0)
            {
                res1 = "";
                res2 = "";

                for (int i = 1; i <= memberItem.Field(79).count; i++)
                {
                    if (i == 1)
                    {
                        res1 = DictionariesMethods.RefLookUpInDict(Dictionaries834.AmountQualifierCode, memberItem.Value(79, i).StringValue);
                        res2 = memberItem.Oconv("MR2", 80, i);
                    }
                    else
                    {
                        res1 += lineFeed + DictionariesMethods.RefLookUpInDict(Dictionaries834.AmountQualifierCode, memberItem.Value(79, i).StringValue);
                        res2 += lineFeed + memberItem.Oconv("MR2", 80, i);
                    }
                }

                WriteInTableCell("AMTCodeDescription", res1);
                WriteInTableCell("AMTValue", res2);
            }

            // Positions 3, 4, 5 and 9 of field 61 feed the name and SSN columns. Other positions
            // of that field are not read.
            WriteInTableCell("MemberLastName", memberItem.Value(61, 3).StringValue);

            WriteInTableCell("MemberFirstName", memberItem.Value(61, 4).StringValue);

            WriteInTableCell("MemberMiddleName", memberItem.Value(61, 5).StringValue);

            WriteInTableCell("SubscriberSSN", memberItem.Value(61, 9).StringValue);

            // Phone numbers come from the first three positions of fields 67 (qualifier) and 68
            // (number). An "EM" number always goes to CommunicationNumber3, an "EX" number is
            // dropped, and any other qualifier fills CommunicationNumber1, then 2, then 3. For
            // example, qualifiers TE, EM, TE put slot 1 in column 1, slot 2 in column 3 and slot 3
            // in column 2.
            int phoneCounter = 1;

            for (int i = 1; i <= 3; i++)
            {
                string qualifier = memberItem.Value(67, i).StringValue;

                if (qualifier == "EM")
                {
                    WriteInTableCell($"CommunicationNumber3", StringFunc.Phone(memberItem.Value(68, i).StringValue));
                }
                else if (qualifier == "EX")//do not add  this number
                {
                    continue;
                }
                else
                {
                    WriteInTableCell($"CommunicationNumber{phoneCounter}", StringFunc.Phone(memberItem.Value(68, i).StringValue));
                    // The counter can only reach 3 after two earlier non-EM numbers, so this break
                    // fires on the third pass at the earliest.
                    if (phoneCounter == 3)
                        break;
                    phoneCounter++;
                }
            }

            WriteInTableCell("MemberAddress1", memberItem.Value(69, 1).StringValue);

            WriteInTableCell("MemberAddress2", memberItem.Value(69, 2).StringValue);

            WriteInTableCell("MemberCity", memberItem.Field(70).StringValue);

            WriteInTableCell("MemberState", memberItem.Field(71).StringValue);

            // Field 72 holds the zip at position 1 and the country at position 2. The mailing
            // address in field 97 is split the same way.
            WriteInTableCell("MemberZip", memberItem.Value(72, 1).StringValue);

            WriteInTableCell("MemberCountry", memberItem.Value(72, 2).StringValue);

            WriteInTableCell("MemberBirthday", memberItem.Oconv("D4/", 73));

            // The MemberRace1 column receives field 74 looked up in the GenderCode table.
            WriteInTableCell("MemberRace1", DictionariesMethods.RefLookUpInDict(Dictionaries834.GenderCode, memberItem.Field(74).StringValue));

            WriteInTableCell("MemberMaritialStatus", DictionariesMethods.RefLookUpInDict(Dictionaries834.MaritalStatusCode, memberItem.Field(75).StringValue));

            WriteInTableCell("OldLastName", memberItem.Value(87, 3).StringValue);

            WriteInTableCell("OldFirstName", memberItem.Value(87, 4).StringValue);

            WriteInTableCell("OldSSN", memberItem.Value(87, 9).StringValue);

            WriteInTableCell("MailingAddress1", memberItem.Value(94, 1).StringValue);

            WriteInTableCell("MailingAddress2", memberItem.Value(94, 2).StringValue);

            WriteInTableCell("MailingCity", memberItem.Field(95).StringValue);

            WriteInTableCell("MailingState", memberItem.Field(96).StringValue);

            WriteInTableCell("MailingZip", memberItem.Value(97, 1).StringValue);

            WriteInTableCell("MailingCountry", memberItem.Value(97, 2).StringValue);

            // Custodian name parts come from positions 1 to 3 of field 136. The member and
            // previous-name blocks instead use positions 3, 4 and 9 of fields 61 and 87.
            WriteInTableCell("CustodianLastName", memberItem.Value(136, 1).StringValue);

            WriteInTableCell("CustodianFirstName", memberItem.Value(136, 2).StringValue);

            WriteInTableCell("CustodianMiddleName", memberItem.Value(136, 3).StringValue);

            WriteInTableCell("CustodianSSN", memberItem.Field(138).StringValue);

            WriteInTableCell("CustodianAddress1", memberItem.Value(141, 1).StringValue);

            WriteInTableCell("CustodianAddress2", memberItem.Value(141, 2).StringValue);

            WriteInTableCell("CustodianCity", memberItem.Field(142).StringValue);

            WriteInTableCell("CustodianState", memberItem.Field(143).StringValue);

            WriteInTableCell("CustodianZip", memberItem.Value(144, 1).StringValue);

            WriteInTableCell("DisabilityType", memberItem.Field(180).StringValue);

            WriteInTableCell("DisabilityBegin", memberItem.Oconv("D4/", 184));

            WriteInTableCell("DisabilityEnd", memberItem.Oconv("D4/", 185));

            // Collectors for the per-coverage loop. innerResultsString indexes 0 to 25 map to the
            // columns written after the loop, where 24 is CoverageDescription and 25 is COB_Code
            // out of sequence. innerResultsAmounts 0 to 6 map to the seven amount columns.
            // Elements start as null, and += on a null string treats it as empty.
            string[] innerResultsString = new string[26];
            string[] innerResultsAmounts = new string[7];
            int nn;
            // Runs one pass per value of field 196. If that field is empty the body never runs, so
            // the collectors stay null and every cell from MaintenanceActionCode to COB_End is
            // written with null.
            for (int i = 1; i <= memberItem.Field(196).count; i++)
            {
                // On the first pass res1 is empty and the string collectors are reset to "". On
                // later passes res1 is a newline, so anything appended for coverage i starts a new
                // line. The amount collectors are not reset here.
                if (i == 1)
                {
                    res1 = "";
                    for (int j = 0; j < innerResultsString.Length; j++)
                    {
                        innerResultsString[j] = "";
                    }
                }
                else
                {
                    res1 = lineFeed;
                }

                innerResultsString[0] += res1 + DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceTypeCode, memberItem.Value(195, i).StringValue);
                innerResultsString[1] += res1 + DictionariesMethods.RefLookUpInDict(Dictionaries834.InsuranceLineCode, memberItem.Value(196, i).StringValue);
                innerResultsString[24] += res1 + memberItem.Value(197, i).StringValue;
                innerResultsString[2] += res1 + DictionariesMethods.RefLookUpInDict(Dictionaries834.CoverageLevelCode, memberItem.Value(198, i).StringValue);

                // Locate searches field 199 at coverage i for the qualifier and, when found, sets
                // nn to its position. The date at that same position in field 200 is then used.
                // 303 feeds MaintEffectiveDate, 348 feeds BenefitBegin and 349 feeds BenefitEnd,
                // and a coverage without one of them adds nothing to that collector.
                if (memberItem.Value(199, i).Locate("303", out nn, "AL"))
                {
                    innerResultsString[3] += res1 + memberItem.Oconv("D4/", 200, i, nn);
                }

                if (memberItem.Value(199, i).Locate("348", out nn, "AL"))
                {
                    innerResultsString[4] += res1 + memberItem.Oconv("D4/", 200, i, nn);
                }

                if (memberItem.Value(199, i).Locate("349", out nn, "AL"))
                {
                    innerResultsString[5] += res1 + memberItem.Oconv("D4/", 200, i, nn);
                }

                // The "1L" entry in field 203 selects the subvalue at the same position in field
                // 204 for the GroupID column.
                if (memberItem.Value(203, i).Locate("1L", out nn, "AL"))
                {
                    innerResultsString[6] += res1 + memberItem.SubValue(204, i, nn).StringValue;
                }

                // Qualifiers in field 201 select amounts in field 202 by position, formatted with
                // "MR2". B9 feeds CoInsuranceActual, C1 CoPaymentAMT, D2 DeductibleAMT, EBA
                // ExpectedExpenditureAMT, FK OtherUnlistedAMT, P3 PremiumAMT and R SpendDown.
                if (memberItem.Value(201, i).Locate("B9", out nn, "AL"))
                {
                    innerResultsAmounts[0] += res1 + memberItem.Oconv("MR2", 202, i, nn);
                }

                if (memberItem.Value(201, i).Locate("C1", out nn, "AL"))
                {
                    innerResultsAmounts[1] += res1 + memberItem.Oconv("MR2", 202, i, nn);
                }

                if (memberItem.Value(201, i).Locate("D2", out nn, "AL"))
                {
                    innerResultsAmounts[2] += res1 + memberItem.Oconv("MR2", 202, i, nn);
                }

                if (memberItem.Value(201, i).Locate("EBA", out nn, "AL"))
                {
                    innerResultsAmounts[3] += res1 + memberItem.Oconv("MR2", 202, i, nn);
                }

                if (memberItem.Value(201, i).Locate("FK", out nn, "AL"))
                {
                    innerResultsAmounts[4] += res1 + memberItem.Oconv("MR2", 202, i, nn);
                }

                if (memberItem.Value(201, i).Locate("P3", out nn, "AL"))
                {
                    innerResultsAmounts[5] += res1 + memberItem.Oconv("MR2", 202, i, nn);
                }

                if (memberItem.Value(201, i).Locate("R", out nn, "AL"))
                {
                    innerResultsAmounts[6] += res1 + memberItem.Oconv("MR2", 202, i, nn);
                }

                //Provider
                if (memberItem.SubValue(225, i, 1).StringValue != "")
                { 
                    // Provider data is taken only when subvalue 1 of field 225 for this coverage
                    // is non-empty, and only subvalue 1 is read from fields 224 to 242. TextValue
                    // positions 1, 2 and 3 of field 226 feed the last, first and middle name
                    // columns.
                    innerResultsString[7] += res1 + memberItem.SubValue(224, i, 1).StringValue;
                    innerResultsString[8] += res1 + DictionariesMethods.RefLookUpInDict(Dictionaries834.ProviderTypeCode, memberItem.SubValue(225, i, 1).StringValue);
                    innerResultsString[9] += res1 + memberItem.TextValue(226, i, 1, 1).StringValue;
                    innerResultsString[10] += res1 + memberItem.TextValue(226, i, 1, 2).StringValue;
                    innerResultsString[11] += res1 + memberItem.TextValue(226, i, 1, 3).StringValue;
                    innerResultsString[12] += res1 + memberItem.SubValue(228, i, 1).StringValue;
                    innerResultsString[13] += res1 + DictionariesMethods.RefLookUpInDict(Dictionaries834.ProviderRelationship, memberItem.SubValue(229, i, 1).StringValue);
                    innerResultsString[14] += res1 + memberItem.SubValue(231, i, 1).StringValue;
                    innerResultsString[15] += res1 + memberItem.SubValue(232, i, 1).StringValue;
                    innerResultsString[16] += res1 + DictionariesMethods.RefLookUpInDict(Dictionaries834.ActionCode, memberItem.SubValue(240, i, 1).StringValue);
                    innerResultsString[17] += res1 + memberItem.Oconv("D4/", 241, i, 1);
                    innerResultsString[18] += res1 + DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceReasonCode, memberItem.SubValue(242, i, 1).StringValue);
                }

                //COB
                if (memberItem.SubValue(251, i, 1).StringValue != "")
                {
                    // COB data is gathered only when subvalue 1 of field 251 is non-empty.
                    // Sequence, policy, code, SSN and begin and end dates come from fields 251 to
                    // 253, 266, 272 and 273.
                    innerResultsString[19] += res1 + DictionariesMethods.RefLookUpInDict(Dictionaries834.PayerSequenceCode, memberItem.SubValue(251, i, 1).StringValue);
                    innerResultsString[20] += res1 + memberItem.SubValue(252, i, 1).StringValue;
                    innerResultsString[25] += res1 + DictionariesMethods.RefLookUpInDict(Dictionaries834.COBCode, memberItem.SubValue(253, i, 1).StringValue);
                    innerResultsString[21] += res1 + memberItem.TextValue(266, i, 1, 1).StringValue;//COBSSN
                    innerResultsString[22] += res1 + memberItem.Oconv("D4/", 272, i, 1);
                    innerResultsString[23] += res1 + memberItem.Oconv("D4/", 273, i, 1);

                }
            }

            // Each collector goes to exactly one column. When adding a column, keep these names in
            // step with the indexes filled inside the loop.
            WriteInTableCell("MaintenanceActionCode", innerResultsString[0]);

            WriteInTableCell("MaintenanceType", innerResultsString[1]);

            WriteInTableCell("CoverageDescription", innerResultsString[24]);

            WriteInTableCell("CoverageLevel", innerResultsString[2]);

            WriteInTableCell("MaintEffectiveDate", innerResultsString[3]);

            WriteInTableCell("BenefitBegin", innerResultsString[4]);

            WriteInTableCell("BenefitEnd", innerResultsString[5]);

            WriteInTableCell("GroupID", innerResultsString[6]);

            WriteInTableCell("CoInsuranceActual", innerResultsAmounts[0]);

            WriteInTableCell("CoPaymentAMT", innerResultsAmounts[1]);

            WriteInTableCell("DeductibleAMT", innerResultsAmounts[2]);

            WriteInTableCell("ExpectedExpenditureAMT", innerResultsAmounts[3]);

            WriteInTableCell("OtherUnlistedAMT", innerResultsAmounts[4]);

            WriteInTableCell("PremiumAMT", innerResultsAmounts[5]);

            WriteInTableCell("SpendDown", innerResultsAmounts[6]);

            WriteInTableCell("ProviderNumber", innerResultsString[7]);

            WriteInTableCell("ProviderType", innerResultsString[8]);

            WriteInTableCell("ProviderLastName", innerResultsString[9]);

            WriteInTableCell("ProviderFirstName", innerResultsString[10]);

            WriteInTableCell("ProviderMiddleName", innerResultsString[11]);

            WriteInTableCell("ProviderTaxID", innerResultsString[12]);

            WriteInTableCell("CurrentPatient", innerResultsString[13]);

            WriteInTableCell("ProviderCity", innerResultsString[14]);

            WriteInTableCell("ProviderState", innerResultsString[15]);

            WriteInTableCell("PCP_ActionCode", innerResultsString[16]);

            WriteInTableCell("PCP_Date", innerResultsString[17]);

            WriteInTableCell("PCP_Reason", innerResultsString[18]);

            WriteInTableCell("COB_Sequence", innerResultsString[19]);

            WriteInTableCell("COB_Policy", innerResultsString[20]);

            WriteInTableCell("COB_Code", innerResultsString[25]);

            WriteInTableCell("COB_SSN", innerResultsString[21]);

            WriteInTableCell("COB_Begin", innerResultsString[22]);

            WriteInTableCell("COB_End", innerResultsString[23]);

            // Incremented only after every cell of the row has been passed on, so a call that
            // throws earlier leaves the count unchanged.
            _recordCount++;
        }
    }
}
