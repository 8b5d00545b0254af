/*
 * Reads enrollment data from database tables and packs it into a DynamicArray, which is addressed
 * by one to four indexes through Field, Value, SubValue and TextValue. GetRecords runs a caller's
 * query and returns the ID column of the matching rows. EnrollmentItemFromSQL takes one ID and
 * builds one item from three sources in turn: the header row, then the detail rows, then the
 * reporting category rows. The table names must be set first, either by SetTableNames or by
 * CheckTablesNames, which reads them from Registry834. Each column is reached through a
 * Database834 dictionary that maps a logical name to a column name, so a logical name with no
 * mapping or with a blank value leaves its array position untouched. The header rows and the item
 * being built live in instance fields that the private helpers share during one
 * EnrollmentItemFromSQL call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using HIPAABase.Messages;
using HIPAAUtilities;
using HIPAAUtilities.Database;
using DynamicArrayNamespace;

namespace HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Keeps one database wrapper for its lifetime and builds one enrollment item per
    /// EnrollmentItemFromSQL call. Dispose only drops the reference to that wrapper and leaves the
    /// connection to whoever owns it.
    /// </summary>
    class SqlToArray834 : IDisposable
    {
        /// <summary>
        /// The item being built by the current EnrollmentItemFromSQL call. It is replaced with a
        /// new array at the start of each call, every header, line and category helper writes into
        /// it, and it is the object handed back to the caller.
        /// </summary>
        private DynamicArray _enrollmentItem;

        /// <summary>
        /// Supplies the provider factory (CreateCommand, CreateDataAdapter) and the connection used
        /// by every query. Dispose sets it to null, after which the query methods can no longer
        /// run.
        /// </summary>
        private Database834 _db;
        /// <summary>
        /// GetRecords and CheckTablesNames report through this log. EnrollmentItemFromSQL and its
        /// helpers report through message boxes instead.
        /// </summary>
        private Log834 _log = Log834.GetLog();

        /// <summary>
        /// Holds the header rows for the ID being read. It is set only between the fill in
        /// EnrollmentItemFromSQL and the end of that call. Every header helper reads Rows[0] from
        /// it, so those helpers must run while it is set.
        /// </summary>
        private DataTable _dataTableEnrollment;
        

        /// <summary>
        /// Names of the three tables that EnrollmentItemFromSQL queries. All three must be
        /// non-empty, or that method returns null without touching the database. The names are
        /// concatenated into the SQL text as they stand.
        /// </summary>
        private string _headerTable = null, _detailTable = null, _categoriesTable = null;

        /// <summary>
        /// The only use of the version in this class is the "318" substring test that chooses the
        /// qualifier for a COB group number.
        /// </summary>
        private string _version = null;

        /// <summary>
        /// The version defaults to "220", which does not contain "318", so group numbers get the
        /// "6P" qualifier unless another version is passed. LoadCollections runs on every
        /// construction, before any method of this instance looks up Database834's mapping
        /// dictionaries.
        /// </summary>
        public SqlToArray834(Database834 db, string version = "220")
        {
            _db = db;
            _version = version;
            Database834.LoadCollections();
        }

        /// <summary>
        /// Runs a caller's select and returns a DynamicArray holding the ID of each result row, in
        /// the order the rewritten query returns them. Every failure returns null: connection not
        /// opened, empty query text, rewrite rejected, command or adapter not created, zero rows,
        /// or any exception, which is logged. An empty result therefore never comes back as an
        /// empty array.
        /// </summary>
        public DynamicArray GetRecords(string queryString, params string[] columnNames)
        {
            try
            {
                if (!_db.OpenDataConnection(false))
                    return null;

                if (queryString == "")
                    return null;

                // Resolves the requested column names against the enrollment mapping, with "ID"
                // passed as well. The rows are later read by their "ID" column, so the final query
                // must produce one.
                List<string> fields = SqlFieldsHelper.ExistingColumns(Database834.mDictEnrollmentTable,
                    columnNames, "ID");

                // queryString is passed by ref and may be rewritten in place. The rewritten text
                // is what the command runs, and a false result ends the call with null.
                if (!SqlFieldsHelper.AddIdAndOrderByToQuery(_log, fields, ref queryString, "ID"))
                    return null;

                // The provider factory may return null, so each object is checked before use. If
                // the adapter cannot be created, the command that was already created is disposed
                // before returning.
                DbCommand command = _db.provider.CreateCommand();
                if (command == null)
                {
                    _log.ErrorMessage("Read from database: can't create command object");
                    return null;
                }

                command.CommandText = queryString;
                command.Connection = _db.CurrentConnection;

                DbDataAdapter adapter = _db.provider.CreateDataAdapter();
                if (adapter == null)
                {
                    _log.ErrorMessage("Read from database: can't create adapter object");
                    command.Dispose();
                    return null;
                }

                adapter.SelectCommand = command;

                DataTable dt = new DataTable();

                // FillSchema runs before Fill so the table takes on the source's column types and
                // key constraints. With a primary key in place, Fill merges rows that share a key
                // instead of adding them twice.
                adapter.FillSchema(dt, SchemaType.Mapped);

                adapter.Fill(dt);

                adapter.Dispose();
                command.Dispose();

                // Only the "ID" column is read. A result without that column throws inside the
                // loop, and the catch below turns that into a logged null.
                if (dt.Rows.Count > 0)
                {
                    DynamicArray records = new DynamicArray();
                    foreach (DataRow row in dt.Rows)
                    {
                        // Each row's ID is written as text through Field(-1), the same -1 index
                        // this class uses for qualifier lists that grow alongside a counter. A
                        // numeric ID arrives in its default ToString form.
                        records.Field(-1).StringValue = row["ID"].ToString();
                    }

                    return records;
                }
                else
                {
                    // Zero rows is logged as an event, not as an error, and the method still
                    // returns null.
                    _log.LogEvent("Found no records.");
                }
            }
            catch (Exception e)
            {
                _log.ErrorMessage(e);
            }
            return null;
        }

        /// <summary>
        /// Sets all three names directly, without any checks. Empty values are caught later by
        /// EnrollmentItemFromSQL, which then returns null.
        /// </summary>
        public void SetTableNames(string headerTable, string detailTable, string categoriesTable)
        {
            _headerTable = headerTable;
            _detailTable = detailTable;
            _categoriesTable = categoriesTable;
        }

        /// <summary>
        /// Loads the three table names from Registry834 in a fixed order (header, detail,
        /// categories) and overwrites any names given to SetTableNames. It stops at the first
        /// missing or empty entry and logs which one it was; names read before that point stay set.
        /// For example, a header entry with no detail entry leaves _headerTable set and
        /// _detailTable empty and returns false, and a following EnrollmentItemFromSQL then returns
        /// null.
        /// </summary>
        public bool CheckTablesNames()
        {
            Registry834 reg834 = Registry834.GetRegistryWrapper();

            // The null-conditional turns a missing registry value into null, which IsNullOrEmpty
            // rejects just as it rejects an empty string.
            _headerTable = reg834["EnrollmentHeader"]?.ToString();
            if (String.IsNullOrEmpty(_headerTable))
            {
                _log.ErrorMessage("Name of Enrollment Header table is not set!");
                return false;
            }

            _detailTable = reg834["EnrollmentDetail"]?.ToString();
            if (String.IsNullOrEmpty(_detailTable))
            {
                _log.ErrorMessage("Name of Enrollment Detail table is not set!");
                return false;
            }

            _categoriesTable = reg834["ReportingCategories"]?.ToString();
            if (String.IsNullOrEmpty(_categoriesTable))
            {
                _log.ErrorMessage("Name of Reporting Categories Table is not set!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Doubles each single quote so the ID stays inside its quoted literal: A'1 becomes A''1. A
        /// null ID becomes an empty string, so the query then looks for rows whose ID is empty
        /// instead of throwing.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds one enrollment item for ID from three queries. The header rows must be in
        /// _dataTableEnrollment before GetHeaderData runs, and all three fill steps write into the
        /// same _enrollmentItem. Returns null when a table name is missing, an empty array with a
        /// warning box when no header row matches, and the filled array otherwise. Any exception is
        /// shown in an error box and rethrown after the header table is released.
        /// </summary>
        public DynamicArray EnrollmentItemFromSQL(string ID)
        {
            try
            {
                if (String.IsNullOrEmpty(_headerTable) || String.IsNullOrEmpty(_detailTable) || String.IsNullOrEmpty(_categoriesTable))
                    return null;

                DbCommand command = _db.provider.CreateCommand();
                command.Connection = _db.CurrentConnection;
                // Selects every column. Only the first matching row is used, because all header
                // helpers read Rows[0].
                command.CommandText = "Select * from " + _headerTable + " where ID ='" + EscapeSqlLiteral(ID) + "'";

                DbDataAdapter adapter = _db.provider.CreateDataAdapter();
                adapter.SelectCommand = command;

                _dataTableEnrollment = new DataTable();
                adapter.Fill(_dataTableEnrollment);
                
                command.Dispose();
                adapter.Dispose();

                // A new array is created before the row check, so the not-found path returns an
                // empty item rather than null. Callers can therefore tell table names not set
                // (null) apart from no such ID (empty array).
                _enrollmentItem = new DynamicArray();

                if (_dataTableEnrollment.Rows.Count == 0)
                {
                    HIPAAMessageBox.ShowWarning("Enrollment not found:'" + ID + "'", "");
                    return _enrollmentItem;
                }

                // Header first, then detail lines, then categories. The line and category steps
                // place their rows by row position X, so they do not depend on header positions.
                // GetHeaderData needs _dataTableEnrollment, which is released right after these
                // calls.
                GetHeaderData();
                GetLineData(ID, _detailTable);
                GetCategoriesData(ID, _categoriesTable);

                // Released and set to null on success, and again in the catch, so the header rows
                // never outlive the call.
                _dataTableEnrollment.Dispose();
                _dataTableEnrollment = null;

                return _enrollmentItem;
            }
            catch (Exception ex)
            {
                if (_dataTableEnrollment != null)
                {
                    _dataTableEnrollment.Dispose();
                    _dataTableEnrollment = null;
                }
                HIPAAMessageBox.ShowError("Error in method EnrollmentItemFromSQL of Module SqlToDynArray834. " + ex.Message, ex.GetType().ToString());
                // throw; rethrows the same exception with its stack trace, after the user has
                // already seen the message box.
                throw;
            }
        }

        /// <summary>
        /// Header-row counterpart of IconvLine. It reads CurrentField from Rows[0] through the
        /// enrollment mapping and, only when the value is not blank, passes the text and the
        /// conversion code to DynamicArray.Iconv together with the target indexes. The bool result
        /// lets callers write a matching qualifier only when a value was actually placed.
        /// </summary>
        private bool Iconv(string CurrentField, string conversion, params int[] fields)
        {
            string s;
            if (FieldInString(Database834.mDictEnrollmentTable, _dataTableEnrollment.Rows[0], CurrentField, out s))
            {
                _enrollmentItem.Iconv(s, conversion, fields);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Copies the header row into fixed positions of _enrollmentItem. Most columns map one to
        /// one. The remaining blocks build parallel lists, where one field holds values and a
        /// neighbouring field holds the code naming each value at the same position. Each of those
        /// blocks keeps a counter so present values are packed without gaps and codes stay aligned
        /// with their values. FieldInString silently skips missing mappings and blank columns.
        /// </summary>
        private void GetHeaderData()
        {
            FieldInArray("TradingPartnerID", _enrollmentItem.Value(1, 1));
            FieldInArray("SendersApplicationCode", _enrollmentItem.Value(14, 1));
            FieldInArray("ReceiversApplicationCode", _enrollmentItem.Value(14, 2));
            FieldInArray("EDIFileName", _enrollmentItem.Field(12));
            FieldInArray("ImageFilePath", _enrollmentItem.Value(13, 1));
            FieldInArray("ImageFileName", _enrollmentItem.Value(13, 2));
            FieldInArray("TransactionID", _enrollmentItem.Field(21));
            // Transaction date and time go through Iconv with the "D" and "MT" codes rather than
            // being copied as text. Iconv receives the text that FieldInString made of the column.
            Iconv("TransactionDate", "D", 22);
            Iconv("TransactionTime", "MT", 23);
            FieldInArray("AuthInfoType", _enrollmentItem.Value(1, 3));
            FieldInArray("AuthInfo", _enrollmentItem.Value(1, 4));
            FieldInArray("SecurityInfoType", _enrollmentItem.Value(1, 5));
            FieldInArray("SecurityInfo", _enrollmentItem.Value(1, 6));
            FieldInArray("InterchangeReceiverIDType", _enrollmentItem.Value(1, 7));
            FieldInArray("InterchangeReceiverID", _enrollmentItem.Value(1, 8));
            FieldInArray("InterchangeDate", _enrollmentItem.Value(1, 9));
            FieldInArray("InterchangeTime", _enrollmentItem.Value(1, 10));
            FieldInArray("InterchangeControlNo", _enrollmentItem.Value(1, 11));
            FieldInArray("AckRequested", _enrollmentItem.Value(1, 12));
            // These two columns target the same positions as SendersApplicationCode and
            // ReceiversApplicationCode above. When both columns of a pair have a value, the later
            // one stays; a blank later column leaves the earlier value in place.
            FieldInArray("AppSenderCode", _enrollmentItem.Value(14, 1));
            FieldInArray("AppRecieverCode", _enrollmentItem.Value(14, 2));
            FieldInArray("GroupCreationDate", _enrollmentItem.Value(14, 3));
            FieldInArray("GroupCreationTime", _enrollmentItem.Value(14, 4));
            FieldInArray("GroupControlNo", _enrollmentItem.Value(14, 5));
            FieldInArray("TransactionSetControlNo", _enrollmentItem.Value(14, 6));
            FieldInArray("Purpose", _enrollmentItem.Field(20));
            FieldInArray("TimeZoneCode", _enrollmentItem.Field(24));
            FieldInArray("OriginalTSReference", _enrollmentItem.Field(25));
            FieldInArray("Action", _enrollmentItem.Field(26));

            // Packs up to six dates into field 29, with their codes in field 28 at the same
            // position i. Absent dates leave no gap. If EffectiveDate is blank and ReportStartDate
            // is set, the start date goes to (29,1) with "090" at (28,1), and the next present
            // date goes to position 2. The last branch does not advance i because nothing follows
            // it.
            int i = 1;
            if (Iconv("EffectiveDate", "D", 29, i))
            {
                _enrollmentItem.Value(28, i).StringValue = "007";
                i++;
            }
            if (Iconv("ReportStartDate", "D", 29, i))
            {
                _enrollmentItem.Value(28, i).StringValue = "090";
                i++;
            }
            if (Iconv("ReportEndDate", "D", 29, i))
            {
                _enrollmentItem.Value(28, i).StringValue = "091";
                i++;
            }
            if (Iconv("MaintenanceEffectiveDate", "D", 29, i))
            {
                _enrollmentItem.Value(28, i).StringValue = "303";
                i++;
            }
            if (Iconv("EnrollmentDate", "D", 29, i))
            {
                _enrollmentItem.Value(28, i).StringValue = "382";
                i++;
            }
            if (Iconv("PaymentCommencementDate", "D", 29, i))
            {
                _enrollmentItem.Value(28, i).StringValue = "388";
            }

            // The three totals are packed the same way, with values in field 31 and codes in field
            // 30. With only EmployeeTotal and MemberTotal present, they take positions 1 and 2
            // with "ET" and "TO".
            i = 1;
            if (FieldInArray("DependentTotal", _enrollmentItem.Value(31, i)))
            {
                _enrollmentItem.Value(30, i).StringValue = "DT";
                i++;
            }
            if (FieldInArray("EmployeeTotal", _enrollmentItem.Value(31, i)))
            {
                _enrollmentItem.Value(30, i).StringValue = "ET";
                i++;
            }
            if (FieldInArray("MemberTotal", _enrollmentItem.Value(31, i)))
            {
                _enrollmentItem.Value(30, i).StringValue = "TO";
            }

            FieldInArray("Sponsor", _enrollmentItem.Field(2));
            FieldInArray("SponsorIDType", _enrollmentItem.Field(3));
            FieldInArray("SponsorID", _enrollmentItem.Field(4));
            FieldInArray("Payer", _enrollmentItem.Field(5));
            FieldInArray("PayerIDType", _enrollmentItem.Field(6));
            FieldInArray("PayerID", _enrollmentItem.Field(7));
            FieldInArray("MasterPolicyNumber", _enrollmentItem.Field(27));

            // Broker and TPA share fields 8 to 11 and field 19. j stays 1 unless a broker name was
            // found, so a TPA is written at position 1 when there is no broker and at position 2
            // when there is one. The broker's other columns are read only when its name is
            // present.
            int j = 1;
            if (FieldInArray("Broker", _enrollmentItem.Value(8, 1)))
            {
                FieldInArray("BrokerEntityCode", _enrollmentItem.Value(11, 1));
                FieldInArray("BrokerIDType", _enrollmentItem.Value(9, 1));
                FieldInArray("BrokerID", _enrollmentItem.Value(10, 1));
                FieldInArray("BrokerAccount", _enrollmentItem.SubValue(19, 1, 1));
                FieldInArray("BrokerAccount2", _enrollmentItem.SubValue(19, 1, 2));
                j = 2;
            }
            if (FieldInArray("TPA", _enrollmentItem.Value(8, j)))
            {
                // A TPA without its own entity code gets "TV", so a TPA that was written never has
                // a blank entity code.
                if (!FieldInArray("TPAEntityCode", _enrollmentItem.Value(11, j)))
                {
                    _enrollmentItem.Value(11, j).StringValue = "TV";
                }
                FieldInArray("TPAIDType", _enrollmentItem.Value(9, j));
                FieldInArray("TPAID", _enrollmentItem.Value(10, j));
                FieldInArray("TPAAccount", _enrollmentItem.SubValue(19, j, 1));
                FieldInArray("TPAAccount2", _enrollmentItem.SubValue(19, j, 2));
            }
            FieldInArray("SubscriberIndicator", _enrollmentItem.Field(35));
            FieldInArray("Relationship", _enrollmentItem.Field(36));
            FieldInArray("MaintenanceType", _enrollmentItem.Field(37));
            FieldInArray("MaintenanceReason", _enrollmentItem.Field(38));
            FieldInArray("BenefitStatus", _enrollmentItem.Field(39));
            FieldInArray("MedicarePlanCode", _enrollmentItem.Value(40, 1));
            FieldInArray("MedicareEligibilityReason", _enrollmentItem.Value(40, 2));
            FieldInArray("COBRACode", _enrollmentItem.Field(41));
            FieldInArray("EmploymentStatus", _enrollmentItem.Field(42));
            FieldInArray("StudentStatus", _enrollmentItem.Field(43));
            FieldInArray("HandicapIndicator", _enrollmentItem.Field(44));
            Iconv("DeathDate", "D", 45);
            FieldInArray("ConfidentialityCode", _enrollmentItem.Field(57));

            // BirthSequence is written to field 46 only when its text parses as a number greater
            // than zero. "2" is written as "2". "0", "-1" and "abc" leave the field empty. "1.5"
            // passes the test and is written as "1.5". An error here is shown, and the rest of the
            // header still fills.
            try
            {
                if (Database834.mDictEnrollmentTable.ContainsKey("BirthSequence"))
                {
                    DataRow dr = _dataTableEnrollment.Rows[0];
                    // A database null arrives as a DBNull object, not as null, but its text is
                    // empty, so the Trim test is what rejects it.
                    if (dr[Database834.mDictEnrollmentTable["BirthSequence"]] != null
                        && dr[Database834.mDictEnrollmentTable["BirthSequence"]].ToString().Trim() != "")
                    {
                        string seq = dr[Database834.mDictEnrollmentTable["BirthSequence"]].ToString();
                        double seqNum;
                        if (double.TryParse(seq, out seqNum) && seqNum > 0)
                        {
                            _enrollmentItem.Field(46).StringValue = seq.Trim();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HIPAAMessageBox.ShowError("Error trying write field 'BirthSequence'. " + e.Message, e.GetType().ToString());
            }
            
            FieldInArray("IncomeFrequency", _enrollmentItem.Value(78, 1));
            FieldInArray("WageAmount", _enrollmentItem.Value(78, 2));
            FieldInArray("HoursWorked", _enrollmentItem.Value(78, 3));
            FieldInArray("WorkLocation", _enrollmentItem.Value(78, 4));
            FieldInArray("SalaryGrade", _enrollmentItem.Value(78, 5));
            FieldInArray("SubscriberNumber", _enrollmentItem.Field(48));
            FieldInArray("PolicyNumber", _enrollmentItem.Field(49));
            
            // MemberIDType/MemberID pairs numbered 1 to 13 go to fields 50 and 51. The loop stops
            // at the first number whose type is missing: with types 1 and 2 present and type 3
            // blank, type 4 is never read even if it is set. A present type with a blank ID leaves
            // (51,p) empty.
            for (int p = 1; p <= 13; p++)
            {
                if (!FieldInArray("MemberIDType" + p.ToString(), _enrollmentItem.Value(50, p)))
                    break;
                FieldInArray("MemberID" + p.ToString(), _enrollmentItem.Value(51, p));
            }

            FieldInArray("PriorCoverageMonths", _enrollmentItem.Field(56));

            // Up to six date-type/date pairs, with the same stop-at-first-gap rule keyed on the
            // type. The date itself goes through Iconv "D" into field 53 at the same position as
            // its type.
            for (int p = 1; p <= 6; p++)
            {
                if (!FieldInArray(String.Format("DateType{0}", p), _enrollmentItem.Value(52, p)))
                    break;
                Iconv(String.Format("Date{0}", p), "D", 53, p);
            }

            FieldInArray("EmploymentClassCode1", _enrollmentItem.Value(98, 1));
            FieldInArray("EmploymentClassCode2", _enrollmentItem.Value(98, 2));
            FieldInArray("EmploymentClassCode3", _enrollmentItem.Value(98, 3));
            FieldInArray("EntityIdCode", _enrollmentItem.Value(61, 1));

            // The literal "1" at (61,2) is written only when a last name was placed, so a member
            // with no last name leaves that position blank.
            if (FieldInArray("MemberLastName", _enrollmentItem.Value(61, 3)))
            {
                _enrollmentItem.Value(61, 2).StringValue = "1";
            }
            FieldInArray("MemberFirstName", _enrollmentItem.Value(61, 4));
            FieldInArray("MemberMiddleName", _enrollmentItem.Value(61, 5));
            FieldInArray("MemberPrefix", _enrollmentItem.Value(61, 6));
            FieldInArray("MemberSuffix", _enrollmentItem.Value(61, 7));
            FieldInArray("MemberIDType", _enrollmentItem.Value(61, 8));
            FieldInArray("MemberID", _enrollmentItem.Value(61, 9));

            // The three communication qualifier/number pairs are read independently: a blank pair
            // 1 does not stop pairs 2 and 3, and each pair keeps its own position.
            for (int p = 1; p <= 3; p++)
            {
                FieldInArray("CommQual" + p.ToString(), _enrollmentItem.Value(67, p));
                FieldInArray("CommunicationNumber" + p.ToString(), _enrollmentItem.Value(68, p));
            }

            FieldInArray("MemberAddress1", _enrollmentItem.Value(69, 1));
            FieldInArray("MemberAddress2", _enrollmentItem.Value(69, 2));
            FieldInArray("MemberCity", _enrollmentItem.Field(70));
            FieldInArray("MemberState", _enrollmentItem.Field(71));
            FieldInArray("MemberZip", _enrollmentItem.Value(72, 1));
            FieldInArray("MemberCountry", _enrollmentItem.Value(72, 2));

            // County takes precedence. MemberArea is read only when no county was written. Either
            // value lands at (72,4), with "CY" or "60" at (72,3) saying which one it is.
            if (FieldInArray("MemberCounty", _enrollmentItem.Value(72, 4)))
            {
                _enrollmentItem.Value(72, 3).StringValue = "CY";
            }
            else if (FieldInArray("MemberArea", _enrollmentItem.Value(72, 4)))
            {
                _enrollmentItem.Value(72, 3).StringValue = "60";
            }
            FieldInArray("MemberSubdivision", _enrollmentItem.Value(72, 5));

            // The birthday goes through Iconv "D" into field 73 instead of being copied as text,
            // as the other header dates do.
            Iconv("MemberBirthday", "D", 73);
            FieldInArray("MemberSex", _enrollmentItem.Field(74));
            FieldInArray("MemberMaritialStatus", _enrollmentItem.Field(75));

            // Column names for the ten race entries: p = 1 reads MemberRace1 and MemberRace2,
            // while p = 3 reads MemberRace3_1 and MemberRace3_2. The two columns go to subvalues 1
            // and 3 of value p, and subvalue 2 is left untouched.
            for (int p = 1; p <= 10; p++)
            {
                string r = p == 1 ? "" : p.ToString() + "_";

                FieldInArray("MemberRace" + r + "1", _enrollmentItem.SubValue(76, p, 1));
                FieldInArray("MemberRace" + r + "2", _enrollmentItem.SubValue(76, p, 3));
            }
            // Race collection and citizenship status share field 77: citizenship is at value 1 and
            // the collection at value 2.
            FieldInArray("MemberRaceCollection", _enrollmentItem.Value(77, 2));
            FieldInArray("MemberCitizenshipStatus", _enrollmentItem.Value(77, 1));

            // The amount list starts after whatever entries field 80 already holds (count + 1).
            // Each present amount goes to position k through Iconv "MR2", and its code is written
            // to field 79 through index -1 rather than k. When k starts at 1 and only CoPayment
            // and Premium are set, they take positions 1 and 2, and "C1" then "P3" are written in
            // that order.
            int k = _enrollmentItem.Field(80).count + 1;
            if (Iconv("CoInsurance", "MR2", 80, k))
            {
                _enrollmentItem.Value(79, -1).StringValue = "B9";
                k++;
            }
            if (Iconv("CoPayment", "MR2", 80, k))
            {
                _enrollmentItem.Value(79, -1).StringValue = "C1";
                k++;
            }
            if (Iconv("Deductible", "MR2", 80, k))
            {
                _enrollmentItem.Value(79, -1).StringValue = "D2";
                k++;
            }
            if (Iconv("Premium", "MR2", 80, k))
            {
                _enrollmentItem.Value(79, -1).StringValue = "P3";
                k++;
            }
            if (Iconv("ExpectedExpenditure", "MR2", 80, k))
            {
                _enrollmentItem.Value(79, -1).StringValue = "EBA";
                k++;
            }
            if (Iconv("OtherUnlistedAmt", "MR2", 80, k))
            {
                _enrollmentItem.Value(79, -1).StringValue = "FK";
                k++;
            }
            if (Iconv("SpendDown", "MR2", 80, k))
            {
                _enrollmentItem.Value(79, -1).StringValue = "R";
            }

            FieldInArray("HealthRelatedCode", _enrollmentItem.Field(84));
            FieldInArray("Height", _enrollmentItem.Field(85));
            FieldInArray("Weight", _enrollmentItem.Field(86));

            // Language column names gain a number only from the second entry: p = 1 reads
            // LanguageCodeList, Language, LanguageDescription and LanguageUse, and p = 2 reads the
            // same names with "2" appended. LanguageDescription goes to subvalue 2 of the same
            // value p that Language fills.
            for (int p = 1; p <= 3; p++)
            {
                string r = p == 1 ? "" : p.ToString();

                FieldInArray("LanguageCodeList" + r, _enrollmentItem.Value(81, p));
                FieldInArray("Language" + r, _enrollmentItem.Value(82, p));
                FieldInArray("LanguageDescription" + r, _enrollmentItem.SubValue(82, p, 2));
                FieldInArray("LanguageUse" + r, _enrollmentItem.Value(83, p));
            }
            // The incorrect-member name block mirrors the member block. Last name, first name,
            // middle name, ID type and ID use the same value numbers (3, 4, 5, 8, 9) in field 87
            // that the member uses in field 61.
            FieldInArray("IncorrectLastName", _enrollmentItem.Value(87, 3));
            FieldInArray("IncorrectFirstName", _enrollmentItem.Value(87, 4));
            FieldInArray("IncorrectMiddleName", _enrollmentItem.Value(87, 5));
            FieldInArray("IncorrectIDType", _enrollmentItem.Value(87, 8));
            FieldInArray("IncorrectID", _enrollmentItem.Value(87, 9));

            Iconv("IncorrectBirthday", "D", 92);
            FieldInArray("IncorrectSex", _enrollmentItem.Field(93));
            FieldInArray("IncorrectMaritalStatusCode", _enrollmentItem.Field(91));
            // Same column naming as the member race loop, written into subvalues 1 and 3 of field
            // 90.
            for (int p = 1; p <= 10; p++)
            {
                string r = p == 1 ? "" : p.ToString() + "_";

                FieldInArray("IncorrectMemberRace" + r + "1", _enrollmentItem.SubValue(90, p, 1));
                FieldInArray("IncorrectMemberRace" + r + "2", _enrollmentItem.SubValue(90, p, 3));
            }
            FieldInArray("IncorrectMemberRaceCollection", _enrollmentItem.Value(89, 2));
            FieldInArray("IncorrectMemberCitizenshipStatus", _enrollmentItem.Value(89, 1));
            FieldInArray("MailingAddress1", _enrollmentItem.Value(94, 1));
            FieldInArray("MailingAddress2", _enrollmentItem.Value(94, 2));
            FieldInArray("MailingCity", _enrollmentItem.Field(95));
            FieldInArray("MailingState", _enrollmentItem.Field(96));
            FieldInArray("MailingZip", _enrollmentItem.Value(97, 1));
            FieldInArray("MailingCountry", _enrollmentItem.Value(97, 2));
            FieldInArray("MailingSubdivision", _enrollmentItem.Value(97, 3));

            // For the employer and the school, name parts, address lines, zip/country/subdivision
            // and communication pairs go to subvalues of value 1. The custodian and
            // responsible-party blocks below spread the same parts across values instead.
            FieldInArray("EmployerName", _enrollmentItem.SubValue(101, 1, 1));
            FieldInArray("EmployerFirstName", _enrollmentItem.SubValue(101, 1, 2));
            FieldInArray("EmployerMiddleName", _enrollmentItem.SubValue(101, 1, 3));
            FieldInArray("EmployerPrefix", _enrollmentItem.SubValue(101, 1, 4));
            FieldInArray("EmployerSuffix", _enrollmentItem.SubValue(101, 1, 5));
            FieldInArray("EmployerID", _enrollmentItem.Value(103, 1));
            // Employer communication pairs use subvalue p of value 1, unlike the member pairs,
            // which use value p.
            for (int p = 1; p <= 3; p++)
            {
                FieldInArray("EmployerCommQual" + p.ToString(), _enrollmentItem.SubValue(108, 1, p));
                FieldInArray("EmployerCommNumber" + p.ToString(), _enrollmentItem.SubValue(109, 1, p));
            }

            FieldInArray("EmployerAddress1", _enrollmentItem.SubValue(104, 1, 1));
            FieldInArray("EmployerAddress2", _enrollmentItem.SubValue(104, 1, 2));
            FieldInArray("EmployerCity", _enrollmentItem.Value(105, 1));
            FieldInArray("EmployerState", _enrollmentItem.Value(106, 1));
            FieldInArray("EmployerZip", _enrollmentItem.SubValue(107, 1, 1));
            FieldInArray("EmployerCountry", _enrollmentItem.SubValue(107, 1, 2));
            FieldInArray("EmployerSubdivision", _enrollmentItem.SubValue(107, 1, 3));

            FieldInArray("SchoolName", _enrollmentItem.Value(120, 1));
            for (int p = 1; p <= 3; p++)
            {
                FieldInArray("SchoolCommQual" + p.ToString(), _enrollmentItem.SubValue(121, 1, p));
                FieldInArray("SchoolCommNumber" + p.ToString(), _enrollmentItem.SubValue(122, 1, p));
            }

            FieldInArray("SchoolAddress1", _enrollmentItem.SubValue(123, 1, 1));
            FieldInArray("SchoolAddress2", _enrollmentItem.SubValue(123, 1, 2));
            FieldInArray("SchoolCity", _enrollmentItem.Value(124, 1));
            FieldInArray("SchoolState", _enrollmentItem.Value(125, 1));
            FieldInArray("SchoolZip", _enrollmentItem.SubValue(126, 1, 1));
            FieldInArray("SchoolCountry", _enrollmentItem.SubValue(126, 1, 2));
            FieldInArray("SchoolSubdivision", _enrollmentItem.SubValue(126, 1, 3));

            // The custodian's name parts occupy values 1 to 3 of field 136. Its communication
            // pairs use values 1 to 3 of fields 139 and 140.
            FieldInArray("CustodianLastName", _enrollmentItem.Value(136, 1));
            FieldInArray("CustodianFirstName", _enrollmentItem.Value(136, 2));
            FieldInArray("CustodianMiddleName", _enrollmentItem.Value(136, 3));
            FieldInArray("CustodianIDType", _enrollmentItem.Field(137));
            FieldInArray("CustodianID", _enrollmentItem.Field(138));
            for (int p = 1; p <= 3; p++)
            {
                FieldInArray("CustodianCommQual" + p.ToString(), _enrollmentItem.Value(139, p));
                FieldInArray("CustodianCommNumber" + p.ToString(), _enrollmentItem.Value(140, p));
            }
            FieldInArray("CustodianAddress1", _enrollmentItem.Value(141, 1));
            FieldInArray("CustodianAddress2", _enrollmentItem.Value(141, 2));
            FieldInArray("CustodianCity", _enrollmentItem.Field(142));
            FieldInArray("CustodianState", _enrollmentItem.Field(143));
            FieldInArray("CustodianZip", _enrollmentItem.Value(144, 1));
            FieldInArray("CustodianCountry", _enrollmentItem.Value(144, 2));
            FieldInArray("CustodianSubdivision", _enrollmentItem.Value(144, 3));

            // The responsible party's type and name use the same value numbers in field 157 that
            // the member uses in field 61.
            FieldInArray("ResponsibleType", _enrollmentItem.Value(157, 1));
            FieldInArray("ResponsibleLastName", _enrollmentItem.Value(157, 3));
            FieldInArray("ResponsibleFirstName", _enrollmentItem.Value(157, 4));
            FieldInArray("ResponsibleMiddleName", _enrollmentItem.Value(157, 5));
            FieldInArray("ResponsibleIDType", _enrollmentItem.Value(157, 8));
            FieldInArray("ResponsibleID", _enrollmentItem.Value(157, 9));
            for (int p = 1; p <= 3; p++)
            {
                FieldInArray("ResponsibleCommQual" + p.ToString(), _enrollmentItem.Value(163, p));
                FieldInArray("ResponsibleCommNumber" + p.ToString(), _enrollmentItem.Value(164, p));
            }
            FieldInArray("ResponsibleAddress1", _enrollmentItem.Value(165, 1));
            FieldInArray("ResponsibleAddress2", _enrollmentItem.Value(165, 2));
            FieldInArray("ResponsibleCity", _enrollmentItem.Field(166));
            FieldInArray("ResponsibleState", _enrollmentItem.Field(167));
            FieldInArray("ResponsibleZip", _enrollmentItem.Value(168, 1));
            FieldInArray("ResponsibleCountry", _enrollmentItem.Value(168, 2));
            FieldInArray("ResponsibleSubdivision", _enrollmentItem.Value(168, 3));

            FieldInArray("DropOffLocationLastName", _enrollmentItem.Value(169, 1));
            FieldInArray("DropOffLocationFirstName", _enrollmentItem.Value(169, 2));
            FieldInArray("DropOffLocationMiddleName", _enrollmentItem.Value(169, 3));
            FieldInArray("DropOffLocationAddress1", _enrollmentItem.Value(170, 1));
            FieldInArray("DropOffLocationAddress2", _enrollmentItem.Value(170, 2));
            FieldInArray("DropOffLocationCity", _enrollmentItem.Field(171));
            FieldInArray("DropOffLocationState", _enrollmentItem.Field(172));
            FieldInArray("DropOffLocationZip", _enrollmentItem.Value(173, 1));
            FieldInArray("DropOffLocationCountry", _enrollmentItem.Value(173, 2));
            FieldInArray("DropOffLocationSubdivision", _enrollmentItem.Value(173, 3));
            FieldInArray("DisabilityType", _enrollmentItem.Field(180));

            // The diagnosis qualifier is read only when a diagnosis was written, so a qualifier on
            // its own is never placed.
            if (FieldInArray("DisabilityDiagnosis", _enrollmentItem.Field(182)))
            {
                FieldInArray("DisabilityDiagnosisQual", _enrollmentItem.Field(181));
            }
            Iconv("DisabilityBegin", "D", 184);
            Iconv("DisabilityEnd", "D", 185);
        }

        /// <summary>
        /// Shared reader behind every field copy. It looks CurrentField up in the mapping, reads
        /// that column of row, and returns true only when the trimmed text is not blank. DateTime
        /// values are formatted in the English culture as MM/dd/yyyy, with HH:mm:ss added when the
        /// time of day is not midnight. Double and Decimal values go through
        /// StringFunc.NumberFormat. A missing mapping returns false quietly. A read error, such as
        /// a mapped column the row does not have, shows an error box and returns false.
        /// </summary>
        private bool FieldInString(Dictionary<string, string> dict, DataRow row, string CurrentField, out string value, bool preserveSpaces = false)
        {
            value = "";

            try
            {
                if (dict.ContainsKey(CurrentField))
                {
                    string columnName = dict[CurrentField];

                    object o = row[columnName];
                    // DBNull is not null, but its text is empty, so database nulls fail this test
                    // and return false.
                    if (o != null && o.ToString().Trim() != "")
                    {
                        Type t = o.GetType();
                        // Type.GetType("System.DateTime") resolves to typeof(DateTime), so this
                        // compares the exact runtime type of the column value.
                        if (t == Type.GetType("System.DateTime"))
                        {
                            DateTime dt = Convert.ToDateTime(o);
                            value = dt.ToString(dt.TimeOfDay.Equals(TimeSpan.Zero) ? "MM/dd/yyyy" : "MM/dd/yyyy HH:mm:ss", StringFunc.EngCulture);
                        }
                        else if (t == Type.GetType("System.Double") || t == Type.GetType("System.Decimal"))
                        {
                            value = StringFunc.NumberFormat(o.ToString().Trim());
                        }
                        else
                        {
                            // preserveSpaces affects only this branch. The blank test above always
                            // trims, so a value made only of spaces still counts as empty. The
                            // detail Description column is the one read that sets it.
                            value = preserveSpaces ? o.ToString() : o.ToString().Trim();
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                HIPAAMessageBox.ShowError("Error trying write field '" + CurrentField + "'. " + e.Message, e.GetType().ToString());
            }
            return false;
        }

        /// <summary>
        /// Writes the text from FieldInString into arrayElement and returns whether it did. A
        /// non-empty value argument is written instead of the column text, but only when the column
        /// itself has a value. When the result is false, the element is not touched and its earlier
        /// content stays.
        /// </summary>
        private bool FieldInArray(Dictionary<string, string> dict, DataRow row, string CurrentField, DynamicArrayElement arrayElement,
            string value = "", bool preserveSpaces = false)
        {
            string res;
            if (FieldInString(dict, row, CurrentField, out res, preserveSpaces))
            {
                arrayElement.StringValue = value == "" ? res : value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Header shortcut. It always reads Rows[0] of _dataTableEnrollment through the enrollment
        /// mapping, so it only works during EnrollmentItemFromSQL.
        /// </summary>
        private bool FieldInArray(string CurrentField, DynamicArrayElement arrayElement, string value = "")
        {
            DataRow row = _dataTableEnrollment.Rows[0];

            return FieldInArray(Database834.mDictEnrollmentTable, row, CurrentField, arrayElement, value);
        }

        /// <summary>
        /// Detail-table shortcut. Unlike the header and categories shortcuts, it passes
        /// preserveSpaces through.
        /// </summary>
        private bool FieldLineInArray(DataRow row, string CurrentField, DynamicArrayElement arrayElement,
            string value = "", bool preserveSpaces = false)
        {
            return FieldInArray(Database834.mDictDetailTable, row, CurrentField, arrayElement, value, preserveSpaces);
        }

        /// <summary>
        /// Categories-table shortcut, reading the given category row through the categories
        /// mapping.
        /// </summary>
        private bool FieldCategoriesInArray(DataRow row, string CurrentField, DynamicArrayElement arrayElement, string value = "")
        {
            return FieldInArray(Database834.mDictCategoriesTable, row, CurrentField, arrayElement, value);
        }

        /// <summary>
        /// Detail-row counterpart of Iconv. It reads from the given row through the detail mapping
        /// and converts into the positions in fields, which here also carry the line number X, for
        /// example (202, X, k).
        /// </summary>
        private bool IconvLine(DataRow row, string CurrentField, string conversion, params int[] fields)
        {
            string s;
            if (FieldInString(Database834.mDictDetailTable, row, CurrentField, out s))
            {
                _enrollmentItem.Iconv(s, conversion, fields);
                return true;
            }
            return false;
        }

        private void GetLineData(string ID, string detailTable)
        {
            DbCommand command = _db.provider.CreateCommand();
            command.Connection = _db.CurrentConnection;
            command.CommandText = "Select * from " + detailTable + " where EnrollmentID ='" + EscapeSqlLiteral(ID) + "'";

            DbDataAdapter adapter = _db.provider.CreateDataAdapter();
            adapter.SelectCommand = command;

            using (DataTable dtLine = new DataTable())
            {
                adapter.Fill(dtLine);

                command.Dispose();
                adapter.Dispose();

                for (int i = 0; i < dtLine.Rows.Count; i++)
                {
                    DataRow row = dtLine.Rows[i];
                    int X = i + 1;
                    FieldLineInArray(row, "MaintenanceType", _enrollmentItem.Value(195, X));
                    FieldLineInArray(row, "InsuranceLine", _enrollmentItem.Value(196, X));
                    // Passes preserveSpaces so the description keeps its leading and trailing
                    // spaces.
                    FieldLineInArray(row, "Description", _enrollmentItem.Value(197, X), string.Empty, true);
                    FieldLineInArray(row, "CoverageLevel", _enrollmentItem.Value(198, X));
                    FieldLineInArray(row, "ConditionResponseCode", _enrollmentItem.Value(210, X));
                    // Line dates go to subvalues of (200,X), starting after any existing ones.
                    // They are copied as text, not through IconvLine, and each code is written to
                    // (199,X) through index -1. When k starts at 1 and a row has only
                    // EffectiveDate and BenefitEnd, they take subvalues 1 and 2, and "303" then
                    // "349" are written.
                    int k = _enrollmentItem.Value(200, X).count + 1;
                    if (FieldLineInArray(row, "SignatureDate", _enrollmentItem.SubValue(200, X, k)))
                    {
                        _enrollmentItem.SubValue(199, X, -1).StringValue = "300";
                        k++;
                    }
                    if (FieldLineInArray(row, "EffectiveDate", _enrollmentItem.SubValue(200, X, k)))
                    {
                        _enrollmentItem.SubValue(199, X, -1).StringValue = "303";
                        k++;
                    }
                    if (FieldLineInArray(row, "PremiumPaidtoDateEnd", _enrollmentItem.SubValue(200, X, k)))
                    {
                        _enrollmentItem.SubValue(199, X, -1).StringValue = "343";
                        k++;
                    }
                    if (FieldLineInArray(row, "BenefitBegin", _enrollmentItem.SubValue(200, X, k)))
                    {
                        _enrollmentItem.SubValue(199, X, -1).StringValue = "348";
                        k++;
                    }
                    if (FieldLineInArray(row, "BenefitEnd", _enrollmentItem.SubValue(200, X, k)))
                    {
                        _enrollmentItem.SubValue(199, X, -1).StringValue = "349";
                        k++;
                    }
                    if (FieldLineInArray(row, "LastPremiumPaidDate", _enrollmentItem.SubValue(200, X, k)))
                    {
                        _enrollmentItem.SubValue(199, X, -1).StringValue = "543";
                        k++;
                    }
                    if (FieldLineInArray(row, "PreviousPeriod", _enrollmentItem.SubValue(200, X, k)))
                    {
                        _enrollmentItem.SubValue(199, X, -1).StringValue = "695";
                    }
                    // Reference list: values go in (204,X) and codes in (203,X) at the same
                    // subvalue k, not through -1 as for dates, so each value and its code are
                    // paired by position. The counter keeps running into the coverage ID loop
                    // below.
                    k = _enrollmentItem.Value(204, X).count + 1;
                    if (FieldLineInArray(row, "PolicyNumber", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "1L";
                        k++;
                    }
                    if (FieldLineInArray(row, "ClientReportingCategory", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "17";
                        k++;
                    }
                    if (FieldLineInArray(row, "PaymentPlanType", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "ZZ";
                        k++;
                    }
                    if (FieldLineInArray(row, "CountyCode", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "ZX";
                        k++;
                    }
                    if (FieldLineInArray(row, "PaymentCategory", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "9V";
                        k++;
                    }
                    if (FieldLineInArray(row, "ClassOfContractCode", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "CE";
                        k++;
                    }
                    if (FieldLineInArray(row, "ServiceContractNumber", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "E8";
                        k++;
                    }
                    if (FieldLineInArray(row, "MedicalAssistanceCategory", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "M7";
                        k++;
                    }
                    if (FieldLineInArray(row, "ProgramID", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "PID";
                        k++;
                    }
                    if (FieldLineInArray(row, "RateCodeNumber", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "RB";
                        k++;
                    }
                    if (FieldLineInArray(row, "InternalControlNumber", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "X9";
                        k++;
                    }
                    if (FieldLineInArray(row, "IssuerNumber", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "XM";
                        k++;
                    }
                    if (FieldLineInArray(row, "SpecialProgramCode", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "XX1";
                        k++;
                    }
                    if (FieldLineInArray(row, "ServiceAreaCode", _enrollmentItem.SubValue(204, X, k)))
                    {
                        _enrollmentItem.SubValue(203, X, k).StringValue = "XX2";
                        k++;
                    }
                    
                    // Ten numbered coverage IDs are added to the same reference list. Their code
                    // comes from the CoverageIDQual column with the same number instead of a fixed
                    // literal. Gaps are packed: with only CoverageID2 and CoverageID5 set after
                    // two fixed references, they take subvalues 3 and 4. A coverage ID whose
                    // qualifier column is blank leaves its code slot empty.
                    for (int i1 = 1; i1 <= 10; i1++)
                    {
                        if (FieldLineInArray(row, "CoverageID" + i1.ToString(), _enrollmentItem.SubValue(204, X, k)))
                        {
                            FieldLineInArray(row, "CoverageIDQual" + i1.ToString(), _enrollmentItem.SubValue(203, X, k));
                            k++;
                        }
                    }
                    FieldLineInArray(row, "PriorCoverageMonths", _enrollmentItem.Value(205, X));
                    // Line amounts use the same scheme as the header amounts, one level down:
                    // values go to (202,X,k) through Iconv "MR2", and codes go to (201,X) through
                    // index -1.
                    k = _enrollmentItem.Value(202, X).count + 1;
                    if (IconvLine(row, "CoInsurance", "MR2", 202, X, k))
                    {
                        _enrollmentItem.SubValue(201, X, -1).StringValue = "B9";
                        k++;
                    }
                    if (IconvLine(row, "CoPayment", "MR2", 202, X, k))
                    {
                        _enrollmentItem.SubValue(201, X, -1).StringValue = "C1";
                        k++;
                    }
                    if (IconvLine(row, "Deductible", "MR2", 202, X, k))
                    {
                        _enrollmentItem.SubValue(201, X, -1).StringValue = "D2";
                        k++;
                    }
                    if (IconvLine(row, "Premium", "MR2", 202, X, k))
                    {
                        _enrollmentItem.SubValue(201, X, -1).StringValue = "P3";
                        k++;
                    }
                    if (IconvLine(row, "ExpectedExpenditure", "MR2", 202, X, k))
                    {
                        _enrollmentItem.SubValue(201, X, -1).StringValue = "EBA";
                        k++;
                    }
                    if (IconvLine(row, "OtherUnlistedAmt", "MR2", 202, X, k))
                    {
                        _enrollmentItem.SubValue(201, X, -1).StringValue = "FK";
                        k++;
                    }
                    if (IconvLine(row, "SpendDown", "MR2", 202, X, k))
                    {
                        _enrollmentItem.SubValue(201, X, -1).StringValue = "R";
                    }

                    // The three ID-card column groups fill subvalues 1 to 3 of their fields
                    // independently, without packing.
                    for (int i2 = 1; i2 <= 3; i2++)
                    {
                        FieldLineInArray(row, "IDCardPlanCoverage" + i2.ToString(), _enrollmentItem.SubValue(206, X, i2));
                        FieldLineInArray(row, "IDCardType" + i2.ToString(), _enrollmentItem.SubValue(207, X, i2));
                        FieldLineInArray(row, "IDCardCount" + i2.ToString(), _enrollmentItem.SubValue(208, X, i2));
                        FieldLineInArray(row, "IDCardAction" + i2.ToString(), _enrollmentItem.SubValue(209, X, i2));
                    }
                    // Providers 1 to 5 and COB sets 1 to 4 each get their own subvalue Y of line
                    // X.
                    for (int i3 = 1; i3 <= 5; i3++)
                    {
                        LineProviderInArray(row, X, i3);
                    }
                    for (int i4 = 1; i4 <= 4; i4++)
                    {
                        LineCOBInArray(row, X, i4);
                    }
                }
            }
        }

        /// <summary>
        /// Fills COB set Y of line X. Column names put the number after "COB" for sets 2 to 4 and
        /// omit it for set 1: Y = 1 gives COB_Sequence, Y = 3 gives COB3_Sequence. The whole set is
        /// skipped unless the Sequence name is mapped and its column exists in the detail result.
        /// Otherwise a mapped but absent column would make FieldInString show an error box for each
        /// read.
        /// </summary>
        private void LineCOBInArray(DataRow row, int X, int Y)
        {
            string ext = Y == 1 ? "" : Y.ToString();
            string key = "COB" + ext + "_Sequence";

            if (!Database834.mDictDetailTable.ContainsKey(key))
                return;

            if (!row.Table.Columns.Contains(Database834.mDictDetailTable[key]))
                return;

            FieldLineInArray(row, "COB" + ext + "_Sequence", _enrollmentItem.SubValue(251, X, Y));
            FieldLineInArray(row, "COB" + ext + "_Policy", _enrollmentItem.SubValue(252, X, Y));
            FieldLineInArray(row, "COB" + ext + "_Code", _enrollmentItem.SubValue(253, X, Y));
            FieldLineInArray(row, "COB" + ext + "_ServiceTypeCode", _enrollmentItem.SubValue(254, X, Y));

            // Four reference numbers are added to a shared list through GetCOB_REF, each with its
            // own qualifier. The group number's qualifier depends on _version: "1W" when it
            // contains "318", and "6P" otherwise, including for the default "220".
            GetCOB_REF(row, X, Y, "COB" + ext + "_GroupNo", _version.Contains("318") ? "1W" : "6P");
            GetCOB_REF(row, X, Y, "COB" + ext + "_AccountSuffix", "60");
            GetCOB_REF(row, X, Y, "COB" + ext + "_SSN", "SY");
            GetCOB_REF(row, X, Y, "COB" + ext + "_IndividualID", "ZZ");

            IconvLine(row, "COB" + ext + "_Begin", "D", 272, X, Y);
            IconvLine(row, "COB" + ext + "_End", "D", 273, X, Y);

            // Two entities per COB set. k = 1 uses names such as COB_Type, while k = 2 inserts
            // "Entity2", as in COB_Entity2Type; for set 3 these become COB3_Type and
            // COB3_Entity2Type. Each entity's values go to text position k of subvalue Y.
            for (int k = 1; k <= 2; k++)
            {
                string subInd = k == 1 ? "" : String.Format("Entity{0}", k);
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "Type", _enrollmentItem.TextValue(270, X, Y, k));
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "Name", _enrollmentItem.TextValue(267, X, Y, k));
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "IDType", _enrollmentItem.TextValue(268, X, Y, k));
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "ID", _enrollmentItem.TextValue(269, X, Y, k));
                // An entity with a name or an ID type but no type code gets "IN". An entity with
                // none of these stays blank.
                if (_enrollmentItem.TextValue(270, X, Y, k).StringValue == "")
                {
                    if (_enrollmentItem.TextValue(267, X, Y, k).StringValue != "" || _enrollmentItem.TextValue(268, X, Y, k).StringValue != "")
                        _enrollmentItem.TextValue(270, X, Y, k).StringValue = "IN";
                }

                FieldLineInArray(row, "COB" + ext + "_" + subInd + "Address1", _enrollmentItem.TextValue(280, X, Y, k));
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "Address2", _enrollmentItem.TextValue(281, X, Y, k));
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "City", _enrollmentItem.TextValue(282, X, Y, k));
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "State", _enrollmentItem.TextValue(283, X, Y, k));
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "Zip", _enrollmentItem.TextValue(284, X, Y, k));
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "Country", _enrollmentItem.TextValue(285, X, Y, k));
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "Subdivision", _enrollmentItem.TextValue(286, X, Y, k));
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "CommQual", _enrollmentItem.TextValue(288, X, Y, k));
                FieldLineInArray(row, "COB" + ext + "_" + subInd + "CommNum", _enrollmentItem.TextValue(289, X, Y, k));
            }
        }

        /// <summary>
        /// Adds one reference to COB set Y of line X. The next position is one past the current
        /// count of (266,X,Y); the value goes there and the qualifier goes to the same position of
        /// field 265. Nothing is written when the column is blank, so absent references leave no
        /// gaps. With only the SSN and individual ID present and the count starting at 0, they take
        /// positions 1 and 2 with "SY" and "ZZ".
        /// </summary>
        private void GetCOB_REF(DataRow row, int X, int Y, string fieldName, string qualifier)
        {
            var refRow = _enrollmentItem.SubValue(266, X, Y).count + 1;
            
            if (FieldLineInArray(row, fieldName, _enrollmentItem.TextValue(266, X, Y, refRow)))
            {
                _enrollmentItem.TextValue(265, X, Y, refRow).StringValue = qualifier;
            }
        }

        /// <summary>
        /// Fills provider Y of line X. The number follows "Provider" for providers 2 to 5 and is
        /// omitted for provider 1 (Provider2LastName versus ProviderLastName), and the PCP columns
        /// follow the same rule. Name parts and address lines use text positions within subvalue Y;
        /// the other parts use subvalue Y directly.
        /// </summary>
        private void LineProviderInArray(DataRow row, int X, int Y)
        {
            string ext = Y == 1 ? "" : Y.ToString();
            FieldLineInArray(row, "Provider" + ext + "Type", _enrollmentItem.SubValue(225, X, Y));
            FieldLineInArray(row, "Provider" + ext + "LastName", _enrollmentItem.TextValue(226, X, Y, 1));
            FieldLineInArray(row, "Provider" + ext + "FirstName", _enrollmentItem.TextValue(226, X, Y, 2));
            FieldLineInArray(row, "Provider" + ext + "MiddleName", _enrollmentItem.TextValue(226, X, Y, 3));
            FieldLineInArray(row, "Provider" + ext + "Prefix", _enrollmentItem.TextValue(226, X, Y, 4));
            FieldLineInArray(row, "Provider" + ext + "Suffix", _enrollmentItem.TextValue(226, X, Y, 5));
            FieldLineInArray(row, "Provider" + ext + "IDType", _enrollmentItem.SubValue(227, X, Y));
            FieldLineInArray(row, "Provider" + ext + "ID", _enrollmentItem.SubValue(228, X, Y));
            FieldLineInArray(row, "Provider" + ext + "Relationship", _enrollmentItem.SubValue(229, X, Y));
            FieldLineInArray(row, "Provider" + ext + "Address1", _enrollmentItem.TextValue(230, X, Y, 1));
            FieldLineInArray(row, "Provider" + ext + "Address2", _enrollmentItem.TextValue(230, X, Y, 2));
            FieldLineInArray(row, "Provider" + ext + "City", _enrollmentItem.SubValue(231, X, Y));
            FieldLineInArray(row, "Provider" + ext + "State", _enrollmentItem.SubValue(232, X, Y));
            FieldLineInArray(row, "Provider" + ext + "Zip", _enrollmentItem.SubValue(233, X, Y));
            FieldLineInArray(row, "Provider" + ext + "Country", _enrollmentItem.SubValue(236, X, Y));
            FieldLineInArray(row, "Provider" + ext + "LocationQualifier", _enrollmentItem.SubValue(237, X, Y));
            FieldLineInArray(row, "Provider" + ext + "Location", _enrollmentItem.SubValue(238, X, Y));
            FieldLineInArray(row, "Provider" + ext + "Subdivision", _enrollmentItem.SubValue(239, X, Y));

            // Nine contact columns go into a shared list through LineProviderPERInArray, each
            // tagged with its own two-letter code. Only present values take a position.
            LineProviderPERInArray(row, X, Y, "Provider" + ext + "Phone", "TE");
            LineProviderPERInArray(row, X, Y, "Provider" + ext + "Fax", "FX");
            LineProviderPERInArray(row, X, Y, "Provider" + ext + "Email", "EM");
            LineProviderPERInArray(row, X, Y, "Provider" + ext + "AltPhone", "AP");
            LineProviderPERInArray(row, X, Y, "Provider" + ext + "Beeper", "BN");
            LineProviderPERInArray(row, X, Y, "Provider" + ext + "Cellular", "CP");
            LineProviderPERInArray(row, X, Y, "Provider" + ext + "Extension", "EX");
            LineProviderPERInArray(row, X, Y, "Provider" + ext + "HomePhone", "HP");
            LineProviderPERInArray(row, X, Y, "Provider" + ext + "WorkPhone", "WP");
            // A change reason sets the action code to "2". The PCP_ActionCode column, read next at
            // the same position, overwrites it when it has a value; a blank action column leaves
            // the "2".
            if (FieldLineInArray(row, "PCP" + ext + "_ChangeReason", _enrollmentItem.SubValue(242, X, Y)))
            {
                _enrollmentItem.SubValue(240, X, Y).StringValue = "2";
            }
            FieldLineInArray(row, "PCP" + ext + "_ActionCode", _enrollmentItem.SubValue(240, X, Y));
            FieldLineInArray(row, "PCP" + ext + "_ChangeCode", _enrollmentItem.SubValue(244, X, Y));
            FieldLineInArray(row, "PCP" + ext + "_ChangeDate", _enrollmentItem.SubValue(241, X, Y));
            FieldLineInArray(row, "PCP" + ext + "_ChangeTime", _enrollmentItem.SubValue(243, X, Y));
            FieldLineInArray(row, "PCP" + ext + "_TaxInfo", _enrollmentItem.SubValue(245, X, Y));
            IconvLine(row, "PCP" + ext + "_ChangeDate", "D", 241, X, Y);
        }

        /// <summary>
        /// Adds one contact. Position p is one past the count of (234,X,Y); the number goes to
        /// field 235 and the code to field 234 at p. Because the count is taken on the code field,
        /// and a code is written only after its number, the two fields grow together.
        /// </summary>
        private void LineProviderPERInArray(DataRow row, int X, int Y, string columnName, string qual)
        {
            var p = _enrollmentItem.SubValue(234, X, Y).count + 1;
            if (FieldLineInArray(row, columnName, _enrollmentItem.TextValue(235, X, Y, p)))
            {
                _enrollmentItem.TextValue(234, X, Y, p).StringValue = qual;
            }
        }

        /// <summary>
        /// Reads all category rows for the enrollment and writes row i into value i + 1 of fields
        /// 186 to 190. Each row supplies a name, twelve numbered qualifier/ID pairs at subvalues 1
        /// to 12, and a date code with its date text.
        /// </summary>
        private void GetCategoriesData(string ID, string categoriesTable)
        {
            DbCommand command = _db.provider.CreateCommand();
            command.Connection = _db.CurrentConnection;
            command.CommandText = "Select * from " + categoriesTable + " where EnrollmentID ='" + EscapeSqlLiteral(ID) + "'";

            DbDataAdapter adapter = _db.provider.CreateDataAdapter();
            adapter.SelectCommand = command;

            using (DataTable dtCateg = new DataTable())
            {
                adapter.Fill(dtCateg);

                command.Dispose();
                adapter.Dispose();

                for (int i = 0; i < dtCateg.Rows.Count; i++)
                {
                    DataRow row = dtCateg.Rows[i];
                    int X = i + 1;
                    FieldCategoriesInArray(row, "Name", _enrollmentItem.Value(186, X));
                    DateTime dtStart, dtEnd;
                    for (int k = 1; k <= 12; k++)
                    {
                        FieldCategoriesInArray(row, "ReferenceQual" + k.ToString(), _enrollmentItem.SubValue(187, X, k));
                        FieldCategoriesInArray(row, "ReferenceID" + k.ToString(), _enrollmentItem.SubValue(188, X, k));
                    }
                    // Date choice. When both end and start parse, the code is "RD8" and the text
                    // is yyyyMMdd-yyyyMMdd. When only the start parses, the code is "D8" with a
                    // single yyyyMMdd. An end date without a start writes nothing, because the
                    // else branch runs only when the end is missing. Dates are formatted from the
                    // parsed DateTime, so the column's own text form does not carry through.
                    if (FieldCategoriesInDate(row, "EffectiveDateEnd", out dtEnd))
                    {
                        if (FieldCategoriesInDate(row, "EffectiveDateStart", out dtStart))
                        {
                            _enrollmentItem.Value(189, X).StringValue = "RD8";
                            _enrollmentItem.Value(190, X).StringValue = String.Format("{0:yyyyMMdd}-{1:yyyyMMdd}", dtStart, dtEnd);
                        }
                    }
                    else
                    {
                        if (FieldCategoriesInDate(row, "EffectiveDateStart", out dtStart))
                        {
                            _enrollmentItem.Value(189, X).StringValue = "D8";
                            _enrollmentItem.Value(190, X).StringValue = dtStart.ToString("yyyyMMdd");
                        }
                    }
                }
            }
        }

        private bool FieldCategoriesInDate(DataRow row, string currentField, out DateTime dtp)
        {
            dtp = DateTime.MinValue;
            string value;
            // True only when the mapped column holds non-blank text that DateTime.TryParse
            // accepts in the English culture. The parse reads the text that FieldInString produced:
            // a DateTime column arrives as "MM/dd/yyyy" in English culture, with " HH:mm:ss" added
            // when it has a time part. A missing mapping, a blank column or unparsable text gives false, and dtp
            // is left at DateTime.MinValue.
            return FieldInString(Database834.mDictCategoriesTable, row, currentField, out value) && DateTime.TryParse(value, StringFunc.EngCulture, System.Globalization.DateTimeStyles.None, out dtp);
        }

        /// <summary>
        /// Only clears the database reference. It does not close or dispose the connection, and it
        /// leaves the last returned item untouched.
        /// </summary>
        public void Dispose()
        {
            _db = null;
        }
    }
}
