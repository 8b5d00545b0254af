/*
 * Builds a tab-separated ASCII export of 834 enrollment members. The constructor creates or
 * overwrites the file and writes one header row, and each later WriteLine call appends one row for
 * a member held in a DynamicArray. Each row is built by reading numbered fields, values and
 * subvalues. Coded values are turned into text through the Dictionaries834 tables by
 * DictionariesMethods.RefLookUpInDict, and dates are formatted with Oconv and the "D4/" code. The
 * two methods share only the file path, and each opens and closes the file itself. A column is
 * known only by its position, so WriteHeader and WriteLine must list columns in the same order and
 * count.
 */
using System;
using System.IO;
using System.Text;
using DynamicArrayNamespace;
using HIPAAUtilities;

namespace HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Holds no open stream between calls, so one instance can append any number of rows, reopening
    /// the file for each one.
    /// </summary>
    internal class Ascii834
    {
        /// <summary>
        /// Set once in the constructor, and every write, header and rows alike, goes to this path.
        /// </summary>
        private readonly string _filePath;

        /// <summary>
        /// Writing the header here makes it the first line before any WriteLine call. Creating a
        /// second instance on the same path truncates the file and loses rows already written.
        /// </summary>
        public Ascii834(string fileName)
        {
            this._filePath = fileName;
            WriteHeader();
        }

        /// <summary>
        /// Builds the whole header in memory and writes it as a single line. Every column after the
        /// first is prefixed by a tab, so the line has no trailing tab.
        /// </summary>
        private void WriteHeader()
        {
            // Append is false, so an existing file is truncated and replaced.
            var sw = new StreamWriter(this._filePath, false, Encoding.ASCII);
            var header = new StringBuilder("Master Policy Number");     // 27
            header.Append("\tSubscriber Yes/No");   // 35
            header.Append("\tRelationship");    // 36
            header.Append("\tMaintenance Type");    // 37
            header.Append("\tMaintenance Reasaon");
            header.Append("\tBenefit Status");
            header.Append("\tMedicare Plan Code");  // 40
            header.Append("\tEmployement Status");  // 42
            header.Append("\tStudent Status");  // 43
            header.Append("\tSubscriber Number"); // 48
            header.Append("\tGroup Number");   // 49
            // Three identifier slots, each a type column followed by a value column, giving "ID
            // Type 1", "ID 1", "ID Type 2" and so on. WriteLine fills them from values 1 to 3 of
            // fields 50 and 51.
            for (var q = 1; q <= 3; q++)
            {
                header.Append("\tID Type "+q); // 50
                header.Append("\tID " + q); // 51
            }
            // The same pairing for three dates, filled from values 1 to 3 of fields 52 and 53.
            for (var q = 1; q <= 3; q++)
            {
                header.Append("\tDate Type " + q); // 52
                header.Append("\tDate " + q); // 53
            }
            header.Append("\tMember Last Name"); // 61-3
            header.Append("\tMember First Name");// 61-4
            header.Append("\tMember Middle Name");// 61-5
            header.Append("\tMember NM1_09");// 61-9
            header.Append("\tFirst Comm Number");//68
            header.Append("\tSecond Comm Number"); //69
            header.Append("\tAddress 1");    //70
            header.Append("\tAddress 2");    // 71
            header.Append("\tCity");  // 72
            header.Append("\tState");    //  72-2
            header.Append("\tZip");  // 73
            header.Append("\tBirthdate");    //  74  
            header.Append("\tGender");    // 75
            header.Append("\tMaritial Status");   // 77
            header.Append("\tIncorrect Last Name"); //87-3
            header.Append("\tIncorrect First Name");    // 87-4
            header.Append("\tIncorrect ID");    // 87-9
            header.Append("\tMailing Address 1");    //  93
            header.Append("\t Mailing Address 2");    // 94
            header.Append("\tMailing City");    //  95
            header.Append("\tMailing State");    //  96
            header.Append("\tMailing Zip");    // 97
            header.Append("\tCustodian Last Name");    // 136-1
            header.Append("\tCustodian First Name");    // 136-2
            header.Append("\tCustodian Middle Name");    // 136-3
            header.Append("\tCustodian ID"); //138
            header.Append("\tAddress 1");    //  141
            header.Append("\tAddress 2");    // 142
            header.Append("\tCity");  // 143
            header.Append("\tState");    //  43-2
            header.Append("\tZip");  // 144
            header.Append("\tDisability Type");  // 180
            header.Append("\tDisability Begin");     //184
            header.Append("\tDisability End");   // 185
            // Twenty-four columns repeated for three coverages, 72 columns in all, each name
            // suffixed by its coverage number. WriteLine writes the same 24 cells per coverage in
            // this order.
            for (var q = 1; q <= 3; q++) // benefit information
            {
                header.Append("\tMaintenance Type " + q); // 195
                header.Append("\tInsurance Type " + q); // 196
                header.Append("\tDescription " + q); // 197
                header.Append("\tCoverage Level " + q); // 198
                header.Append("\tEffective Date " + q); // 199-01
                header.Append("\tBenefit Begin " + q); // 199-01
                header.Append("\tBenefit End " + q); // 199-01
                header.Append("\tPolicy Number " + q); // 204-01
                header.Append("\tProvider Type " + q); // 226-01
                header.Append("\tProvider Last Name " + q); // 226-01
                header.Append("\tProvider First Name " + q); // 226-01
                header.Append("\tProvider Middle Name " + q); // 226-01
                header.Append("\tProvider ID " + q); // 228-01
                header.Append("\tRelationship " + q); // 229-01
                header.Append("\tProvider City " + q); // 231-01
                header.Append("\tProvider State " + q); // 232-01
                header.Append("\tPCP Action Code " + q); // 240-01
                header.Append("\tEffective Date " + q); // 241-01
                header.Append("\tPCP Change Reason " + q); // 241-01
                header.Append("\tCOB Sequence " + q); // 251-01
                header.Append("\tGroup Number " + q); // 252-01
                header.Append("\tFirst Ref Value " + q); // 266-01
                header.Append("\tCOB From " + q); // 272-01
                header.Append("\tCOB To " + q); // 272-01
            }
            // Closing flushes the buffered text to the file before WriteLine reopens it for
            // appending.
            sw.WriteLine(header.ToString());
            sw.Close();
        }

        /// <summary>
        /// Appends one tab-separated row for a member, with cells in header order. Each cell's
        /// leading tab is written literally, so an empty value still occupies its column.
        /// </summary>
        public void WriteLine(DynamicArray memberItem)
        {
            // Append is true, so the row goes after the header and any earlier rows.
            var sw = new StreamWriter(this._filePath, true, Encoding.ASCII);
            // The first cell has no leading tab, which matches the header's first column. Every
            // following cell starts with one.
            var ascii = new StringBuilder(memberItem.Field(27).StringValue);    // 27
            // Coded fields are passed through the named dictionary, so the export holds the lookup
            // result rather than the raw code.
            ascii.Append("\t"+DictionariesMethods.RefLookUpInDict(Dictionaries834.YesNo,memberItem.Field(35).StringValue));   // 35
            ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.RelationshipCode, memberItem.Field(36).StringValue));    // 36
            ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceTypeCode, memberItem.Field(37).StringValue));    // 37
            ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceReasonCode, memberItem.Field(38).StringValue));    // 38
            ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.BenefitStatusCode, memberItem.Field(39).StringValue));    // 39
            // Only the first value of field 40 is exported, unlike the whole-field reads around
            // it.
            ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.MedicarePlanCode, memberItem.Value(40,1).StringValue));  // 40
            ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.EmployeeStatusCode, memberItem.Field(42).StringValue));  // 42
            ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.StudentStatusCode, memberItem.Field(43).StringValue));   // 43
            ascii.Append("\t" + memberItem.Field(48).StringValue); // 48
            ascii.Append("\t" + memberItem.Field(49).StringValue); // 49
            // Value q of field 50 is a qualifier translated through REFCode, and value q of field
            // 51 is its identifier. For example, q = 2 fills the "ID Type 2" and "ID 2" columns.
            for (var q = 1; q <= 3; q++)
            {
                ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.REFCode, memberItem.Value(50,q).StringValue)); // 50
                ascii.Append("\t" + memberItem.Value(51,q).StringValue); // 51
            }
            for (var q = 1; q <= 3; q++)
            {
                ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.DTPCode, memberItem.Value(52,q).StringValue));   // 52
                // Dates go through Oconv with the "D4/" code instead of being copied raw. The
                // other date cells in this method (73, 184, 185, 241, 272, 273) use the same code.
                ascii.Append("\t"+ memberItem.Oconv("D4/",53,q)); // 53
            }
            // Parts 3, 4, 5 and 9 of field 61 fill, in that order, the member last, first and
            // middle name columns and the NM1_09 column.
            ascii.Append("\t" + memberItem.Value(61,3).StringValue);    // 61-3
            ascii.Append("\t" + memberItem.Value(61,4).StringValue);    // 61-4
            ascii.Append("\t" + memberItem.Value(61,5).StringValue);    // 61-5
            ascii.Append("\t" + memberItem.Value(61,9).StringValue);    // 61-9
            // Field 68 holds the communication numbers and field 69 the address lines (N301,
            // N302), so these four values fill First and Second Comm Number and Address 1 and 2.
            ascii.Append("\t" + memberItem.Value(68,1).StringValue);    // 68
            ascii.Append("\t" + memberItem.Value(68,2).StringValue );   // 68-2
            ascii.Append("\t" + memberItem.Value(69,1).StringValue);    // 69
            ascii.Append("\t" + memberItem.Value(69,2).StringValue );   // 69-2
            ascii.Append("\t" + memberItem.Field(70).StringValue);    // 70
            ascii.Append("\t" + memberItem.Field(71).StringValue);  // 71
            ascii.Append("\t" + memberItem.Value(72,1).StringValue);  // 72-1
            // This is the eighth cell of the block and sits under the Birthdate header, so field
            // 73 is written through the date conversion.
            ascii.Append("\t" + memberItem.Oconv("D4/",73)); // 73
            ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.GenderCode, memberItem.Field(74).StringValue));    // 74
            ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.MaritalStatusCode, memberItem.Field(75).StringValue));   // 75
            ascii.Append("\t" + memberItem.Value(87,3).StringValue);    // 87-3
            ascii.Append("\t" + memberItem.Value(87,4).StringValue);    // 87-4
            ascii.Append("\t" + memberItem.Value(87,9).StringValue);    // 87-9
            ascii.Append("\t" + memberItem.Value(94,1).StringValue);    // 94-1
            ascii.Append("\t" + memberItem.Value(94,2).StringValue);    // 94-2
            ascii.Append("\t" + memberItem.Field(95).StringValue);  // 95
            ascii.Append("\t" + memberItem.Field(96).StringValue);  // 96
            ascii.Append("\t" + memberItem.Value(97,1).StringValue);  // 97
            // Parts 1 to 3 of field 136 and field 138 fill the four custodian columns. The next
            // five reads fill the second address block.
            ascii.Append("\t" + memberItem.Value(136,1).StringValue); // 136-1
            ascii.Append("\t" + memberItem.Value(136,2).StringValue); //136-2
            ascii.Append("\t" + memberItem.Value(136,3).StringValue); // 136-3
            ascii.Append("\t" + memberItem.Field(138).StringValue); // 138
            ascii.Append("\t" + memberItem.Value(141,1).StringValue);  // 141-1
            ascii.Append("\t" + memberItem.Value(141,2).StringValue);  // 141-2
            ascii.Append("\t" + memberItem.Field(142).StringValue);  // 142
            ascii.Append("\t" + memberItem.Field(143).StringValue);  // 143
            ascii.Append("\t" + memberItem.Value(144,1).StringValue);  // 144-1
            ascii.Append("\t" + memberItem.Field(180).StringValue);  // 180
            ascii.Append("\t" + memberItem.Oconv("D4/",184)); // 184
            ascii.Append("\t" + memberItem.Oconv("D4/",185)); // 185
            // Exactly three coverages are written for every member, which keeps each row at the
            // header's column count.
            for (var x = 1; x <= 3; x++) // benefit information
            {
                ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceTypeCode, memberItem.Value(195, x).StringValue)); // 195
                ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.InsuranceLineCode, memberItem.Value(196, x).StringValue)); // 196
                ascii.Append("\t" + memberItem.Value(197,x).StringValue); // 197
                ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.CoverageLevelCode, memberItem.Value(198, x).StringValue)); // 198

                // Field 199 holds the date qualifiers of coverage x. When "303" is found, y is its
                // position, and the subvalue at that position in field 200 fills Effective Date;
                // otherwise only the tab is written, leaving an empty cell.
                if (memberItem.Value(199, x).Locate("303", out var y, "AL"))
                    ascii.Append("\t" + memberItem.SubValue(200, x, y).StringValue); // 200
                else
                    ascii.Append("\t");
                // Each Locate overwrites y, which is read only when that Locate succeeds. Here
                // "348" fills Benefit Begin from field 200.
                if (memberItem.Value(199, x).Locate("348", out y, "AL"))
                    ascii.Append("\t" + memberItem.SubValue(200, x, y).StringValue); // 200
                else
                    ascii.Append("\t");
                // "349" fills Benefit End from field 200 in the same way.
                if (memberItem.Value(199, x).Locate("349", out y, "AL"))
                    ascii.Append("\t" + memberItem.SubValue(200, x, y).StringValue); // 200
                else
                    ascii.Append("\t");
                // If "1L" is found among the reference qualifiers of coverage x in field 203, the
                // matching value from field 204 is written to the Policy Number column. If it is
                // not found, an empty column is written.
                if (memberItem.Value(203, x).Locate("1L", out y, "AL"))
                    ascii.Append("\t" + memberItem.SubValue(204, x, y).StringValue); //204
                else
                    ascii.Append("\t");
                // From this point to the end of the loop, every read takes the first provider and
                // the first COB of coverage x (value x, subvalue 1).
                ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.ProviderTypeCode, memberItem.SubValue(225, x, 1).StringValue)); // 225
                // The last argument selects a part of subvalue 1 of field 226. Parts 1, 2 and 3
                // fill Provider Last, First and Middle Name.
                ascii.Append("\t" + memberItem.TextValue(226, x, 1, 1));// 226-1
                ascii.Append("\t" + memberItem.TextValue(226, x, 1, 2));// 226-2
                ascii.Append("\t" + memberItem.TextValue(226, x, 1, 3));// 226-3
                ascii.Append("\t" + memberItem.SubValue(228, x, 1).StringValue); // 228
                ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.ProviderRelationship, memberItem.SubValue(229, x, 1).StringValue)); // 229
                ascii.Append("\t" + memberItem.SubValue(231, x, 1).StringValue); // 231
                ascii.Append("\t" + memberItem.SubValue(232, x, 1).StringValue); // 232
                ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.ActionCode, memberItem.SubValue(240, x, 1).StringValue)); // 240
                // Subvalue 1 of value x in field 241 is formatted as a date for this coverage's
                // second "Effective Date" column, the one after PCP Action Code.
                ascii.Append("\t"+memberItem.Oconv("D4/", 241, x, 1));// 241
                ascii.Append("\t" + DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceReasonCode, memberItem.SubValue(242, x, 1).StringValue)); // 242
                ascii.Append("\t" + memberItem.SubValue(251, x, 1).StringValue); // 251
                ascii.Append("\t" + memberItem.SubValue(252, x, 1).StringValue); // 252
                ascii.Append("\t" + memberItem.TextValue(266, x, 1, 1)); // 266
                // Fields 272 and 273 fill COB From and COB To, both as dates.
                ascii.Append("\t" + memberItem.Oconv("D4/", 272, x, 1));// 272
                ascii.Append("\t" + memberItem.Oconv("D4/", 273, x, 1));// 273
            }
            // WriteLine ends the row with a line break. Closing flushes it, so the next call's
            // StreamWriter appends after it.
            sw.WriteLine(ascii.ToString());
            sw.Close();
        }

    } // End of class

} // End of namespace
