/*
 * Writes one parsed enrollment at a time into three database tables: a header row, one detail row
 * for each benefit line, and reporting-category rows, with each child row carrying the header's
 * new ID. Initialize must run first. It opens the connection, loads the field dictionaries, and
 * builds for each table an empty schema-only DataTable plus an adapter with a generated INSERT
 * command. WriteSQLEnrollmentRecord is then called once per enrollment. It writes the header and,
 * only when that succeeds, the details and categories, which get the ID through mstrEnrollmentID.
 * Finish releases the tables, adapters and RecordIDs and closes the connection.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Windows.Forms;
using DynamicArrayNamespace;
using EDI_Exchange;
using EDI_Exchange.Classes;
using System.Data;
using HIPAABase;
using HIPAAUtilities;
using System;

namespace HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Members used here but not declared here come from Database834 or its bases: provider,
    /// CurrentConnection, OpenDataConnection, LoadCollections, the three mDict dictionaries,
    /// GetAllFields, WriteInTableRow, GetLastID and CloseConnection. The class holds per-run state,
    /// so one instance serves one Initialize, many writes and one Finish.
    /// </summary>
    public class SqlExport834 : Database834
    {
        /// <summary>
        /// Source of the three table names read in Initialize. Its indexer is used for two of them
        /// and RegistryValue for the third.
        /// </summary>
        private readonly Registry834 _reg;
        /// <summary>
        /// Receives every error message. Its LogEvent also shows an OK/Cancel prompt, and the
        /// answer decides whether a failed database write stops the run or only skips the failed
        /// part.
        /// </summary>
        private readonly Log834 _log;

        /// <summary>
        /// Table names read from the registry in Initialize. They are concatenated into each
        /// adapter's SELECT text and into error messages, and they stay null until Initialize
        /// reaches them.
        /// </summary>
        private string _enrollmentTableName;
        private string _benefitsTableName;
        private string _categoriesTableName;

        /// <summary>
        /// ID of the header row inserted last. WriteHeader resets it to empty at its start and
        /// fills it from GetLastID after the insert. It is then written into the EnrollmentID
        /// column of every detail and category row of the same enrollment.
        /// </summary>
        private string mstrEnrollmentID;

        /// <summary>
        /// Version string passed to WriteSQLEnrollmentRecord. WriteLineCOB picks the COB individual
        /// ID qualifier from it, so it must be assigned before WriteDetails runs.
        /// </summary>
        private string _version;

        /// <summary>
        /// Number of header rows inserted with a usable ID. It is incremented only at the end of a
        /// successful WriteHeader and is not reset anywhere here.
        /// </summary>
        public int RecordCount_834;
        /// <summary>
        /// Used only when EdiExchange is in use. Value 1 of field 1 keeps the first enrollment ID
        /// written in the run, and value 2 keeps the most recent one. Finish disposes it and sets
        /// it to null.
        /// </summary>
        public DynamicArray RecordIDs;

        /// <summary>
        /// Holds at most one pending header row. WriteHeader adds the row, sends it with Update,
        /// and clears the table again.
        /// </summary>
        private DataTable _enrollmentTable;
        private DbDataAdapter _enrollmentAdapter;
        /// <summary>
        /// Whether FillSchema found a primary key on the header table. It is passed to GetLastID
        /// when the new ID is read back.
        /// </summary>
        private bool _enrollmentTableContainsPK;

        /// <summary>
        /// Benefit lines of one enrollment are gathered here, sent with a single Update call, then
        /// cleared.
        /// </summary>
        private DataTable _benefitsTable;
        private DbDataAdapter _benefitsAdapter;

        /// <summary>
        /// Category rows of one enrollment are gathered here, sent with a single Update call, then
        /// cleared.
        /// </summary>
        private DataTable _categoriesTable;
        private DbDataAdapter _categoriesAdapter;

        /// <summary>
        /// Only gets the shared registry wrapper and log and resets the counters. No connection or
        /// table is touched until Initialize.
        /// </summary>
        public SqlExport834()
        {
            _reg = Registry834.GetRegistryWrapper();
            _log = Log834.GetLog();
            mstrEnrollmentID = "";
            RecordCount_834 = 0;
            RecordIDs = new DynamicArray();
        }

        /// <summary>
        /// Reuses CurrentConnection when it is already open, so Initialize and every
        /// WriteSQLEnrollmentRecord call can go through here without reopening. Otherwise it defers
        /// to OpenDataConnection with false.
        /// </summary>
        private bool OpenConnection()
        {
            if (CurrentConnection != null && CurrentConnection.State == ConnectionState.Open)
                return true;
            return OpenDataConnection(false);
        }

        /// <summary>
        /// Runs its steps in a fixed order and stops with false at the first failure, logging why.
        /// The order is: connection, LoadCollections, header name, header field check, header
        /// adapter, detail name and adapter, category name and adapter. Any exception is also
        /// logged and turned into false. Adapters built before a failure stay assigned, and Finish
        /// disposes whatever exists.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                if (OpenConnection() == false)
                    return false;

                // Must come before the count check below, because that check reads
                // mDictEnrollmentTable, which this call fills.
                LoadCollections();

                _enrollmentTableName = _reg["EnrollmentHeader"]?.ToString();
                if (string.IsNullOrEmpty(_enrollmentTableName))
                {
                    _log.ErrorMessage("Write to database: Name of Enrollment Header table is not set!");
                    return false;
                }

                // Fewer than two entries is treated as no export fields, so a header dictionary
                // with a single entry stops Initialize here. The detail dictionary has no such
                // check, and the category dictionary is checked later, on each write.
                if (mDictEnrollmentTable.Count < 2)
                {
                    _log.ErrorMessage("Write to database: No fields have been selected for export to database.");
                    return false;
                }

                if (InitializeHeader() == false)
                    return false;
                _benefitsTableName = _reg["EnrollmentDetail"]?.ToString();
                if (string.IsNullOrEmpty(_benefitsTableName))
                {
                    _log.ErrorMessage("Write to database: Name of Enrollment Detail table is not set!");
                    return false;
                }

                if (InitializeDetails() == false)
                    return false;

                // Unlike the other two names, this one is read with RegistryValue instead of the
                // indexer.
                _categoriesTableName = _reg.RegistryValue("ReportingCategories");
                if (string.IsNullOrEmpty(_categoriesTableName))
                {
                    _log.ErrorMessage("Write to database: Name of Reporting Categories table is not set!");
                    return false;
                }

                if (InitializeCategories() == false)
                    return false;

            }
            catch (Exception ex)
            {
                _log.ErrorMessage(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires a successful Initialize. Details and categories are written only when
        /// WriteHeader returns true, because their rows need mstrEnrollmentID. The result is false
        /// only when an exception reaches the catch below, for example when the user picks Cancel
        /// in an error prompt. When WriteHeader returns false, the children are skipped and the
        /// method still reaches the final return true.
        /// </summary>
        public bool WriteSQLEnrollmentRecord(DynamicArray Enrollment, string version)
        {
            try
            {
                // Stored before any writing because WriteLineCOB, reached through WriteDetails,
                // reads it.
                _version = version;
                if (OpenConnection() == false)
                    return false;
                if (WriteHeader(Enrollment))
                {
                    WriteDetails(Enrollment);
                    WriteReportingCategories(Enrollment);
                    if (EdiExchange.EdiExchangeIsUsed)
                    {
                        // The first ID of the run goes into value 1, and every later ID overwrites
                        // value 2. Example: IDs 10, 11 and 12 written in turn leave value 1 as 10
                        // and value 2 as 12.
                        if (RecordIDs.Field(1).StringValue == "")
                        {
                            RecordIDs.Value(1, 1).StringValue = mstrEnrollmentID;
                        }
                        else
                        {
                            RecordIDs.Value(1, 2).StringValue = mstrEnrollmentID;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.ErrorMessage(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disposes each table and adapter and sets it to null, so a second call skips them.
        /// Initialize rebuilds the tables and adapters but not RecordIDs, which stays null after
        /// this.
        /// </summary>
        public void Finish()
        {
            if (_enrollmentTable != null)
            {
                _enrollmentTable.Dispose();
                _enrollmentTable = null;
            }
            if (_enrollmentAdapter != null)
            {
                _enrollmentAdapter.Dispose();
                _enrollmentAdapter = null;
            }
            if (_benefitsTable != null)
            {
                _benefitsTable.Dispose();
                _benefitsTable = null;
            }
            if (_benefitsAdapter != null)
            {
                _benefitsAdapter.Dispose();
                _benefitsAdapter = null;
            }
            if (_categoriesTable != null)
            {
                _categoriesTable.Dispose();
                _categoriesTable = null;
            }
            if (_categoriesAdapter != null)
            {
                _categoriesAdapter.Dispose();
                _categoriesAdapter = null;
            }
            if (RecordIDs != null)
            {
                RecordIDs.Dispose();
                RecordIDs = null;
            }

            // Runs last, after the adapters that used the connection are gone.
            CloseConnection();
        }

        #region Write Header

        /// <summary>
        /// Builds the header adapter from a SELECT of the dictionary's fields plus ID with "where
        /// 1=0". That query returns no rows and only supplies the column layout. The command
        /// builder turns the SELECT into the INSERT command that Update uses. FillSchema with
        /// SchemaType.Mapped adds the columns and any primary key to the table, and Fill then adds
        /// no rows.
        /// </summary>
        private bool InitializeHeader()
        {
            try
            {
                var command = provider.CreateCommand();
                _enrollmentAdapter = provider.CreateDataAdapter();
                var builder = provider.CreateCommandBuilder();
                // Only this initializer checks the factory results for null. In the detail and
                // category initializers a null result would surface as an exception, which their
                // catch logs.
                if (command == null || builder == null || _enrollmentAdapter == null)
                {
                    _log.ErrorMessage("Can't create command for header table because of internal error");
                    return false;
                }

                string fields = GetAllFields(mDictEnrollmentTable, "ID");
                string strSelectQuery = "SELECT " + fields + " FROM " + _enrollmentTableName + " where 1=0";
                command.CommandText = strSelectQuery;
                command.Connection = CurrentConnection;
                _enrollmentAdapter.SelectCommand = command;
                builder.DataAdapter = _enrollmentAdapter;
                _enrollmentAdapter.InsertCommand = builder.GetInsertCommand();

                _enrollmentTable = new DataTable();
                _enrollmentAdapter.FillSchema(_enrollmentTable, SchemaType.Mapped);
                _enrollmentAdapter.Fill(_enrollmentTable);

                _enrollmentTableContainsPK = _enrollmentTable.PrimaryKey.Length > 0 ? true : false;

                command.Dispose();
            }
            catch (Exception ex)
            {
                _log.ErrorMessage(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends one header column to the shared WriteInTableRow with the header table, its
        /// dictionary, its name and "WriteHeader" as the method name for messages. WriteInLineRow
        /// and WriteInCategoriesRow do the same for the other tables and add a line number.
        /// </summary>
        private void WriteInRow(DataRow newRow, string currentField, string currentValue)
        {
            WriteInTableRow(_enrollmentTable, newRow, mDictEnrollmentTable, _enrollmentTableName, "WriteHeader", currentField, currentValue, _log);
        }

        /// <summary>
        /// Fills one new row from the enrollment array. Field(n) is field n, Value(n, m) is its
        /// m-th value, and SubValue(n, m, s) is a part of that value. Many columns come from paired
        /// fields: a qualifier list in one field and the data at the same position in the next,
        /// found with Locate. The row is inserted at once so its ID can be read back before any
        /// child row is built.
        /// </summary>
        private bool WriteHeader(DynamicArray Enrollment)
        {
            var newRow = _enrollmentTable.NewRow();
            // Cleared first so that a header that fails cannot leave the previous enrollment's ID
            // behind for child rows.
            mstrEnrollmentID = "";

            WriteInRow(newRow, "TradingPartnerID", Enrollment.Value(1, 1).StringValue);

            WriteInRow(newRow, "EDIFileName", Enrollment.Field(12).StringValue);
            WriteInRow(newRow, "SendersApplicationCode", Enrollment.Value(14, 1).StringValue);
            WriteInRow(newRow, "ReceiversApplicationCode", Enrollment.Value(14, 2).StringValue);
            WriteInRow(newRow, "ImageFilePath", Enrollment.Value(13, 1).StringValue);
            WriteInRow(newRow, "ImageFileName", Enrollment.Value(13, 2).StringValue);

            // LoadDate uses the current culture's short date. LoadTime uses a fixed English
            // culture and 24-hour format, so a load at 2:05:09 PM gives "14:05:09".
            WriteInRow(newRow, "LoadDate", DateTime.Now.ToShortDateString());
            WriteInRow(newRow, "LoadTime", DateTime.Now.ToString("HH:mm:ss", StringFunc.EngCulture));

            WriteInRow(newRow, "AuthInfoType", Enrollment.Value(1, 3).StringValue);
            WriteInRow(newRow, "AuthInfo", Enrollment.Value(1, 4).StringValue);
            WriteInRow(newRow, "SecurityInfoType", Enrollment.Value(1, 5).StringValue);
            WriteInRow(newRow, "SecurityInfo", Enrollment.Value(1, 6).StringValue);

            WriteInRow(newRow, "InterchangeReceiverIDType", Enrollment.Value(1, 7).StringValue);
            WriteInRow(newRow, "InterchangeReceiverID", Enrollment.Value(1, 8).StringValue);
            WriteInRow(newRow, "InterchangeDate", Enrollment.Value(1, 9).StringValue);
            WriteInRow(newRow, "InterchangeTime", Enrollment.Value(1, 10).StringValue);
            WriteInRow(newRow, "InterchangeControlNo", Enrollment.Value(1, 11).StringValue);
            WriteInRow(newRow, "AckRequested", Enrollment.Value(1, 12).StringValue);

            WriteInRow(newRow, "AppSenderCode", Enrollment.Value(14, 1).StringValue);
            WriteInRow(newRow, "AppRecieverCode", Enrollment.Value(14, 2).StringValue);
            WriteInRow(newRow, "GroupCreationDate", Enrollment.Value(14, 3).StringValue);
            WriteInRow(newRow, "GroupCreationTime", Enrollment.Value(14, 4).StringValue);
            WriteInRow(newRow, "GroupControlNo", Enrollment.Value(14, 5).StringValue);
            WriteInRow(newRow, "TransactionSetControlNo", Enrollment.Value(14, 6).StringValue);

            WriteInRow(newRow, "Purpose", Enrollment.Field(20).StringValue);
            WriteInRow(newRow, "TransactionID", Enrollment.Field(21).StringValue);
            WriteInRow(newRow, "TransactionDate", Enrollment.Oconv("D4/", 22));
            TimeSpan reformatTime;
            // The field 23 time is converted with "MT" and then parsed. When parsing fails,
            // TransactionTime is left unwritten rather than written empty. A parsed "9:05" is
            // written as "09:05:00".
            if (TimeSpan.TryParse(Enrollment.Oconv("MT", 23), out reformatTime))
                WriteInRow(newRow, "TransactionTime", reformatTime.ToString(@"hh\:mm\:ss", StringFunc.EngCulture));
            WriteInRow(newRow, "TimeZoneCode", Enrollment.Field(24).StringValue);

            WriteInRow(newRow, "OriginalTSReference", Enrollment.Field(25).StringValue);
            WriteInRow(newRow, "Action", Enrollment.Field(26).StringValue);

            WriteInRow(newRow, "MasterPolicyNumber", Enrollment.Field(27).StringValue);
            int atPos;
            // Field 28 holds date qualifiers and field 29 holds the dates at the same positions,
            // and Locate returns the qualifier's position. Example: with field 28 holding "007"
            // then "303", the search for "303" gives position 2, and MaintenanceEffectiveDate is
            // taken from value 2 of field 29. A qualifier that is not present leaves its column
            // unset.
            if (Enrollment.Field(28).Locate("007", out atPos, "AL"))
                WriteInRow(newRow, "EffectiveDate", Enrollment.Oconv("D4/", 29, atPos));

            // Same pairing for totals: field 30 holds the qualifiers and field 31 holds the
            // numbers at matching positions. Each qualifier is looked up on its own, so any subset
            // may be present.
            if (Enrollment.Field(30).Locate("DT", out atPos, "AL"))
                WriteInRow(newRow, "DependentTotal", Enrollment.Value(31, atPos).StringValue);
            if (Enrollment.Field(30).Locate("ET", out atPos, "AL"))
                WriteInRow(newRow, "EmployeeTotal", (string)Enrollment.Value(31, atPos));
            if (Enrollment.Field(30).Locate("TO", out atPos, "AL"))
                WriteInRow(newRow, "MemberTotal", (string)Enrollment.Value(31, atPos));

            if (Enrollment.Field(28).Locate("090", out atPos, "AL"))
                WriteInRow(newRow, "ReportStartDate", Enrollment.Oconv("D4/", 29, atPos));
            if (Enrollment.Field(28).Locate("091", out atPos, "AL"))
                WriteInRow(newRow, "ReportEndDate", Enrollment.Oconv("D4/", 29, atPos));

            if (Enrollment.Field(28).Locate("303", out atPos, "AL"))
                WriteInRow(newRow, "MaintenanceEffectiveDate", Enrollment.Oconv("D4/", 29, atPos));
            if (Enrollment.Field(28).Locate("382", out atPos, "AL"))
                WriteInRow(newRow, "EnrollmentDate", Enrollment.Oconv("D4/", 29, atPos));
            if (Enrollment.Field(28).Locate("388", out atPos, "AL"))
                WriteInRow(newRow, "PaymentCommencementDate", Enrollment.Oconv("D4/", 29, atPos));

            WriteInRow(newRow, "Sponsor", Enrollment.Field(2).StringValue);
            WriteInRow(newRow, "SponsorIDType", Enrollment.Field(3).StringValue);
            WriteInRow(newRow, "SponsorID", Enrollment.Field(4).StringValue);
            WriteInRow(newRow, "Payer", Enrollment.Field(5).StringValue);
            WriteInRow(newRow, "PayerIDType", Enrollment.Field(6).StringValue);
            WriteInRow(newRow, "PayerID", Enrollment.Field(7).StringValue);

            // At most two party entries from field 11 are used. The first entry's code decides the
            // names: "BO" maps it to the Broker columns, and any other code maps it to TPA. The
            // second entry always takes the other prefix, whatever its own code is. Example: codes
            // "BO" and "BO" still give Broker first and TPA second.
            var countProvider = Math.Min(Enrollment.Field(11).count, 2);
            bool bBroker = false;
            for (var i = 1; i <= countProvider; i++)
            {
                string prefix;
                var entityCode = Enrollment.Value(11, i).StringValue;
                if (i == 1)
                {
                    if (entityCode == "BO")
                    {
                        prefix = "Broker";
                        bBroker = true;
                    }
                    else
                        prefix = "TPA";
                }
                else
                {
                    prefix = bBroker ? "TPA" : "Broker";
                }
                WriteInRow(newRow, prefix + "EntityCode", Enrollment.Value(11, i).StringValue);
                // The name column is the bare prefix, "Broker" or "TPA". The two account numbers
                // are subvalues 1 and 2 of the matching value in field 19.
                WriteInRow(newRow, prefix, Enrollment.Value(8, i).StringValue);
                WriteInRow(newRow, prefix + "IDType", Enrollment.Value(9, i).StringValue);
                WriteInRow(newRow, prefix + "ID", Enrollment.Value(10, i).StringValue);
                WriteInRow(newRow, prefix + "Account", Enrollment.SubValue(19, i, 1).StringValue);
                WriteInRow(newRow, prefix + "Account2", Enrollment.SubValue(19, i, 2).StringValue);
            }

            WriteInRow(newRow, "SubscriberIndicator", Enrollment.Field(35).StringValue);
            WriteInRow(newRow, "Relationship", Enrollment.Field(36).StringValue);
            WriteInRow(newRow, "MaintenanceType", Enrollment.Field(37).StringValue);
            WriteInRow(newRow, "MaintenanceReason", Enrollment.Field(38).StringValue);

            WriteInRow(newRow, "BenefitStatus", Enrollment.Field(39).StringValue);

            WriteInRow(newRow, "MedicarePlanCode", Enrollment.Value(40, 1).StringValue);
            WriteInRow(newRow, "MedicareEligibilityReason", Enrollment.Value(40, 2).StringValue);

            WriteInRow(newRow, "COBRACode", Enrollment.Field(41).StringValue);
            WriteInRow(newRow, "EmploymentStatus", Enrollment.Field(42).StringValue);
            WriteInRow(newRow, "StudentStatus", Enrollment.Field(43).StringValue);
            WriteInRow(newRow, "HandicapIndicator", Enrollment.Field(44).StringValue);
            WriteInRow(newRow, "DeathDate", Enrollment.Oconv("D4/", 45));
            WriteInRow(newRow, "ConfidentialityCode", Enrollment.Field(57).StringValue);
            WriteInRow(newRow, "BirthSequence", Enrollment.Field(46).StringValue);

            WriteInRow(newRow, "IncomeFrequency", Enrollment.Value(78, 1).StringValue);
            WriteInRow(newRow, "WageAmount", Enrollment.Value(78, 2).StringValue);
            WriteInRow(newRow, "HoursWorked", Enrollment.Value(78, 3).StringValue);
            WriteInRow(newRow, "WorkLocation", Enrollment.Value(78, 4).StringValue);
            WriteInRow(newRow, "SalaryGrade", Enrollment.Value(78, 5).StringValue);

            WriteInRow(newRow, "SubscriberNumber", Enrollment.Field(48).StringValue);
            WriteInRow(newRow, "PolicyNumber", Enrollment.Field(49).StringValue);

            // Writes one numbered pair per value of field 50, from MemberIDType1/MemberID1 up to
            // 13. Values past the thirteenth are dropped.
            for (var i = 1; i <= Enrollment.Field(50).count; i++)
            {
                if (i > 13)
                    break;

                WriteInRow(newRow, "MemberIDType" + i, Enrollment.Value(50, i).StringValue);
                WriteInRow(newRow, "MemberID" + i, Enrollment.Value(51, i).StringValue);
            }

            WriteInRow(newRow, "PriorCoverageMonths", Enrollment.Field(56).StringValue);

            // Date pairs are capped at six. Each date comes from field 53 at the same position as
            // its type in field 52 and goes through the date conversion, unlike the type.
            var countDateQual = Enrollment.Field(52).count;
            if (countDateQual > 6)
                countDateQual = 6;
            for (var i = 1; i <= countDateQual; i++)
            {
                WriteInRow(newRow, string.Format("DateType{0}", i), Enrollment.Value(52, i).StringValue);
                WriteInRow(newRow, string.Format("Date{0}", i), Enrollment.Oconv("D4/", 53, i));
            }

            WriteInRow(newRow, "EmploymentClassCode1", Enrollment.Value(98, 1).StringValue);
            WriteInRow(newRow, "EmploymentClassCode2", Enrollment.Value(98, 2).StringValue);
            WriteInRow(newRow, "EmploymentClassCode3", Enrollment.Value(98, 3).StringValue);

            WriteInRow(newRow, "EntityIdCode", Enrollment.Value(61, 1).StringValue);
            WriteInRow(newRow, "MemberLastName", Enrollment.Value(61, 3).StringValue);
            WriteInRow(newRow, "MemberFirstName", Enrollment.Value(61, 4).StringValue);
            WriteInRow(newRow, "MemberMiddleName", Enrollment.Value(61, 5).StringValue);
            WriteInRow(newRow, "MemberPrefix", Enrollment.Value(61, 6).StringValue);
            WriteInRow(newRow, "MemberSuffix", Enrollment.Value(61, 7).StringValue);
            WriteInRow(newRow, "MemberIDType", Enrollment.Value(61, 8).StringValue);
            WriteInRow(newRow, "MemberID", Enrollment.Value(61, 9).StringValue);

            // Exactly three communication pairs are written, whether or not field 67 has that many
            // values.
            for (var i = 1; i <= 3; i++)
            {
                WriteInRow(newRow, "CommQual" + i, Enrollment.Value(67, i).StringValue);
                WriteInRow(newRow, "CommunicationNumber" + i, Enrollment.Value(68, i).StringValue);
            }

            WriteInRow(newRow, "MemberAddress1", Enrollment.Value(69, 1).StringValue);
            WriteInRow(newRow, "MemberAddress2", Enrollment.Value(69, 2).StringValue);
            WriteInRow(newRow, "MemberCity", Enrollment.Field(70).StringValue);
            WriteInRow(newRow, "MemberState", Enrollment.Field(71).StringValue);
            WriteInRow(newRow, "MemberZip", Enrollment.Value(72, 1).StringValue);

            // Country and subdivision are written only when a country is present. Subdivision is
            // value 5, because values 3 and 4 are the code and data handled just below.
            if (Enrollment.Value(72, 2).StringValue != "")
            {
                WriteInRow(newRow, "MemberCountry", Enrollment.Value(72, 2).StringValue);
                WriteInRow(newRow, "MemberSubdivision", Enrollment.Value(72, 5).StringValue);
            }

            // Value 3 of field 72 is a code that says where value 4 goes: "CY" sends it to
            // MemberCounty and "60" to MemberArea. Any other code writes neither column.
            var currentCode = Enrollment.Value(72, 3).StringValue;
            switch (currentCode)
            {
                case "CY":
                    WriteInRow(newRow, "MemberCounty", Enrollment.Value(72, 4).StringValue);
                    break;
                case "60":
                    WriteInRow(newRow, "MemberArea", Enrollment.Value(72, 4).StringValue);
                    break;
            }

            WriteInRow(newRow, "MemberBirthday", Enrollment.Oconv("D4/", 73));
            WriteInRow(newRow, "MemberSex", Enrollment.Field(74).StringValue);
            WriteInRow(newRow, "MemberMaritialStatus", Enrollment.Field(75).StringValue);

            // One column pair per value of field 76, taken from subvalues 1 and 3. The first value
            // uses MemberRace1/MemberRace2, the second MemberRace2_1/MemberRace2_2, the third
            // MemberRace3_1 and so on, with no upper limit here.
            for (var i = 1; i <= Enrollment.Field(76).count; i++)
            {
                var suffix = i == 1 ? "" : i.ToString() + "_";
                WriteInRow(newRow, "MemberRace" + suffix + "1", Enrollment.SubValue(76, i, 1).StringValue);
                WriteInRow(newRow, "MemberRace" + suffix + "2", Enrollment.SubValue(76, i, 3).StringValue);
            }
            WriteInRow(newRow, "MemberRaceCollection", Enrollment.Value(77, 2).StringValue);
            WriteInRow(newRow, "MemberCitizenshipStatus", Enrollment.Value(77, 1).StringValue);

            // Amount qualifiers are in field 79 and the amounts in field 80 at the same positions,
            // formatted with the "MR2" conversion. Each qualifier maps to its own column, and
            // qualifiers not found leave their column unset.
            if (Enrollment.Field(79).Locate("B9", out atPos, "AL"))
                WriteInRow(newRow, "CoInsurance", Enrollment.Oconv("MR2", 80, atPos));
            if (Enrollment.Field(79).Locate("C1", out atPos, "AL"))
                WriteInRow(newRow, "CoPayment", Enrollment.Oconv("MR2", 80, atPos));
            if (Enrollment.Field(79).Locate("D2", out atPos, "AL"))
                WriteInRow(newRow, "Deductible", Enrollment.Oconv("MR2", 80, atPos));
            if (Enrollment.Field(79).Locate("P3", out atPos, "AL"))
                WriteInRow(newRow, "Premium", Enrollment.Oconv("MR2", 80, atPos));
            if (Enrollment.Field(79).Locate("EBA", out atPos, "AL"))
                WriteInRow(newRow, "ExpectedExpenditure", Enrollment.Oconv("MR2", 80, atPos));
            if (Enrollment.Field(79).Locate("FK", out atPos, "AL"))
                WriteInRow(newRow, "OtherUnlistedAmt", Enrollment.Oconv("MR2", 80, atPos));
            if (Enrollment.Field(79).Locate("R", out atPos, "AL"))
                WriteInRow(newRow, "SpendDown", Enrollment.Oconv("MR2", 80, atPos));

            WriteInRow(newRow, "HealthRelatedCode", Enrollment.Field(84).StringValue);
            WriteInRow(newRow, "Height", Enrollment.Field(85).StringValue);
            WriteInRow(newRow, "Weight", Enrollment.Field(86).StringValue);


            // At most three languages. The suffix is empty, then "2", then "3", without the
            // underscore used for race columns. Language and its description are subvalues 1 and 2
            // of field 82.
            var countLanguage = Math.Min(Enrollment.Field(81).count, 3);
            for (var i = 1; i <= countLanguage; i++)
            {
                var suffix = i == 1 ? "" : i.ToString();
                WriteInRow(newRow, "LanguageCodeList" + suffix, Enrollment.Value(81, i).StringValue);
                WriteInRow(newRow, "Language" + suffix, Enrollment.SubValue(82, i, 1).StringValue);
                WriteInRow(newRow, "LanguageDescription" + suffix, Enrollment.SubValue(82, i, 2).StringValue);
                WriteInRow(newRow, "LanguageUse" + suffix, Enrollment.Value(83, i).StringValue);
            }

            WriteInRow(newRow, "IncorrectLastName", Enrollment.Value(87, 3).StringValue);
            WriteInRow(newRow, "IncorrectFirstName", Enrollment.Value(87, 4).StringValue);
            WriteInRow(newRow, "IncorrectMiddleName", Enrollment.Value(87, 5).StringValue);
            WriteInRow(newRow, "IncorrectIDType", Enrollment.Value(87, 8).StringValue);
            WriteInRow(newRow, "IncorrectID", Enrollment.Value(87, 9).StringValue);
            WriteInRow(newRow, "IncorrectBirthday", Enrollment.Oconv("D4/", 92));
            WriteInRow(newRow, "IncorrectSex", Enrollment.Field(93).StringValue);
            WriteInRow(newRow, "IncorrectMaritalStatusCode", Enrollment.Field(91).StringValue);
            // Same naming scheme as the member race loop, applied to field 90 for the corrected
            // race values, with no upper limit.
            for (var i = 1; i <= Enrollment.Field(90).count; i++)
            {
                var suffix = i == 1 ? "" : i.ToString() + "_";
                WriteInRow(newRow, "IncorrectMemberRace" + suffix +"1", Enrollment.SubValue(90, i, 1).StringValue);
                WriteInRow(newRow, "IncorrectMemberRace" + suffix + "2", Enrollment.SubValue(90, i, 3).StringValue);
            }
            WriteInRow(newRow, "IncorrectMemberRaceCollection", Enrollment.Value(89, 2).StringValue);
            WriteInRow(newRow, "IncorrectMemberCitizenshipStatus", Enrollment.Value(89, 1).StringValue);

            WriteInRow(newRow, "MailingAddress1", Enrollment.Value(94, 1).StringValue);
            WriteInRow(newRow, "MailingAddress2", Enrollment.Value(94, 2).StringValue);
            WriteInRow(newRow, "MailingCity", Enrollment.Field(95).StringValue);
            WriteInRow(newRow, "MailingState", Enrollment.Field(96).StringValue);
            WriteInRow(newRow, "MailingZip", Enrollment.Value(97, 1).StringValue);
            WriteInRow(newRow, "MailingCountry", Enrollment.Value(97, 2).StringValue);
            WriteInRow(newRow, "MailingSubdivision", Enrollment.Value(97, 3).StringValue);

            // Employer data uses only value 1 of each employer field, split by subvalue. Any
            // further values in these fields are not exported.
            WriteInRow(newRow, "EmployerName", Enrollment.SubValue(101, 1, 1).StringValue);
            WriteInRow(newRow, "EmployerFirstName", Enrollment.SubValue(101, 1, 2).StringValue);
            WriteInRow(newRow, "EmployerMiddleName", Enrollment.SubValue(101, 1, 3).StringValue);
            WriteInRow(newRow, "EmployerPrefix", Enrollment.SubValue(101, 1, 4).StringValue);
            WriteInRow(newRow, "EmployerSuffix", Enrollment.SubValue(101, 1, 5).StringValue);

            WriteInRow(newRow, "EmployerID", Enrollment.Value(103, 1).StringValue);
            // Three fixed employer communication pairs, taken as subvalues 1 to 3 of value 1 of
            // fields 108 and 109.
            for (var i = 1; i <= 3; i++)
            {
                WriteInRow(newRow, "EmployerCommQual" + i, Enrollment.SubValue(108, 1, i).StringValue);
                WriteInRow(newRow, "EmployerCommNumber" + i, Enrollment.SubValue(109, 1, i).StringValue);
            }
            WriteInRow(newRow, "EmployerAddress1", Enrollment.SubValue(104, 1, 1).StringValue);
            WriteInRow(newRow, "EmployerAddress2", Enrollment.SubValue(104, 1, 2).StringValue);
            WriteInRow(newRow, "EmployerCity", Enrollment.Value(105, 1).StringValue);
            WriteInRow(newRow, "EmployerState", Enrollment.Value(106, 1).StringValue);
            WriteInRow(newRow, "EmployerZip", Enrollment.SubValue(107, 1, 1).StringValue);
            WriteInRow(newRow, "EmployerCountry", Enrollment.SubValue(107, 1, 2).StringValue);
            WriteInRow(newRow, "EmployerSubdivision", Enrollment.SubValue(107, 1, 3).StringValue);

            WriteInRow(newRow, "SchoolName", Enrollment.Value(120, 1).StringValue);
            // Three fixed school communication pairs from subvalues of value 1 of fields 121 and
            // 122, mirroring the employer block.
            for (var i = 1; i <= 3; i++)
            {
                WriteInRow(newRow, "SchoolCommQual" + i, Enrollment.SubValue(121, 1, i).StringValue);
                WriteInRow(newRow, "SchoolCommNumber" + i, Enrollment.SubValue(122, 1, i).StringValue);
            }
            WriteInRow(newRow, "SchoolAddress1", Enrollment.SubValue(123, 1, 1).StringValue);
            WriteInRow(newRow, "SchoolAddress2", Enrollment.SubValue(123, 1, 2).StringValue);
            WriteInRow(newRow, "SchoolCity", Enrollment.Value(124, 1).StringValue);
            WriteInRow(newRow, "SchoolState", Enrollment.Value(125, 1).StringValue);
            WriteInRow(newRow, "SchoolZip", Enrollment.SubValue(126, 1, 1).StringValue);
            WriteInRow(newRow, "SchoolCountry", Enrollment.SubValue(126, 1, 2).StringValue);
            WriteInRow(newRow, "SchoolSubdivision", Enrollment.SubValue(126, 1, 3).StringValue);

            WriteInRow(newRow, "CustodianLastName", Enrollment.Value(136, 1).StringValue);
            WriteInRow(newRow, "CustodianFirstName", Enrollment.Value(136, 2).StringValue);
            WriteInRow(newRow, "CustodianMiddleName", Enrollment.Value(136, 3).StringValue);
            WriteInRow(newRow, "CustodianIDType", Enrollment.Field(137).StringValue);
            WriteInRow(newRow, "CustodianID", Enrollment.Field(138).StringValue);
            // Custodian communication pairs are values 1 to 3 of fields 139 and 140, one level
            // higher than the employer and school pairs.
            for (var i = 1; i <= 3; i++)
            {
                WriteInRow(newRow, "CustodianCommQual" + i, Enrollment.Value(139, i).StringValue);
                WriteInRow(newRow, "CustodianCommNumber" + i, Enrollment.Value(140, i).StringValue);
            }
            WriteInRow(newRow, "CustodianAddress1", Enrollment.Value(141, 1).StringValue);
            WriteInRow(newRow, "CustodianAddress2", Enrollment.Value(141, 2).StringValue);
            WriteInRow(newRow, "CustodianCity", Enrollment.Field(142).StringValue);
            WriteInRow(newRow, "CustodianState", Enrollment.Field(143).StringValue);
            WriteInRow(newRow, "CustodianZip", Enrollment.Value(144, 1).StringValue);
            WriteInRow(newRow, "CustodianCountry", Enrollment.Value(144, 2).StringValue);
            WriteInRow(newRow, "CustodianSubdivision", Enrollment.Value(144, 3).StringValue);

            WriteInRow(newRow, "ResponsibleType", Enrollment.Value(157, 1).StringValue);
            WriteInRow(newRow, "ResponsibleLastName", Enrollment.Value(157, 3).StringValue);
            WriteInRow(newRow, "ResponsibleFirstName", Enrollment.Value(157, 4).StringValue);
            WriteInRow(newRow, "ResponsibleMiddleName", Enrollment.Value(157, 5).StringValue);
            WriteInRow(newRow, "ResponsibleIDType", Enrollment.Value(157, 8).StringValue);
            WriteInRow(newRow, "ResponsibleID", Enrollment.Value(157, 9).StringValue);
            // Three fixed pairs from values of fields 163 and 164, like the custodian pairs.
            for (var i = 1; i <= 3; i++)
            {
                WriteInRow(newRow, "ResponsibleCommQual" + i, Enrollment.Value(163, i).StringValue);
                WriteInRow(newRow, "ResponsibleCommNumber" + i, Enrollment.Value(164, i).StringValue);
            }
            WriteInRow(newRow, "ResponsibleAddress1", Enrollment.Value(165, 1).StringValue);
            WriteInRow(newRow, "ResponsibleAddress2", Enrollment.Value(165, 2).StringValue);
            WriteInRow(newRow, "ResponsibleCity", Enrollment.Field(166).StringValue);
            WriteInRow(newRow, "ResponsibleState", Enrollment.Field(167).StringValue);
            WriteInRow(newRow, "ResponsibleZip", Enrollment.Value(168, 1).StringValue);
            WriteInRow(newRow, "ResponsibleCountry", Enrollment.Value(168, 2).StringValue);
            WriteInRow(newRow, "ResponsibleSubdivision", Enrollment.Value(168, 3).StringValue);

            WriteInRow(newRow, "DropOffLocationLastName", Enrollment.Value(169, 1).StringValue);
            WriteInRow(newRow, "DropOffLocationFirstName", Enrollment.Value(169, 2).StringValue);
            WriteInRow(newRow, "DropOffLocationMiddleName", Enrollment.Value(169, 3).StringValue);
            WriteInRow(newRow, "DropOffLocationAddress1", Enrollment.Value(170, 1).StringValue);
            WriteInRow(newRow, "DropOffLocationAddress2", Enrollment.Value(170, 2).StringValue);
            WriteInRow(newRow, "DropOffLocationCity", Enrollment.Field(171).StringValue);
            WriteInRow(newRow, "DropOffLocationState", Enrollment.Field(172).StringValue);
            WriteInRow(newRow, "DropOffLocationZip", Enrollment.Value(173, 1).StringValue);
            WriteInRow(newRow, "DropOffLocationCountry", Enrollment.Value(173, 2).StringValue);
            WriteInRow(newRow, "DropOffLocationSubdivision", Enrollment.Value(173, 3).StringValue);

            WriteInRow(newRow, "DisabilityType", Enrollment.Field(180).StringValue);
            WriteInRow(newRow, "DisabilityDiagnosisQual", Enrollment.Field(181).StringValue);
            WriteInRow(newRow, "DisabilityDiagnosis", Enrollment.Field(182).StringValue);
            WriteInRow(newRow, "DisabilityBegin", Enrollment.Oconv("D4/", 184));
            WriteInRow(newRow, "DisabilityEnd", Enrollment.Oconv("D4/", 185));

            // Update runs the generated INSERT for the one added row. Clearing afterwards keeps
            // the table empty for the next enrollment. GetLastID then reads the new ID, and ItemID
            // receives it even when it comes back empty.
            try
            {
                _enrollmentTable.Rows.Add(newRow);
                _enrollmentAdapter.Update(_enrollmentTable);
                _enrollmentTable.Rows.Clear();

                mstrEnrollmentID = GetLastID(_enrollmentTableContainsPK, _enrollmentTableName, "");
                Enrollment.ItemID = mstrEnrollmentID;
                // An empty ID returns false even though the row is already inserted.
                // RecordCount_834 is not incremented, and the caller skips details and categories.
                if (string.IsNullOrEmpty(mstrEnrollmentID))
                {
                    _log.ErrorMessage("Can't identify ID for current record. Enrollment details will not be added.");
                    return false;
                }
            }
            catch (Exception err)
            {
                // The failed row is dropped so it is not sent again with the next enrollment.
                // Cancel rethrows, and WriteSQLEnrollmentRecord catches that and returns false. OK
                // goes on with the next enrollment: this one's details and categories are not
                // written and it is not counted.
                _enrollmentTable.Rows.Clear();
                // The same text layout that ErrorWhileUpdate builds, but without a line number. On
                // OK the method returns false.
                var strMsg = "Error while updating table '" + _enrollmentTableName + "'" + Environment.NewLine;
                strMsg += "Error: " + err.Message + " in method 'WriteHeader'" + Environment.NewLine + Environment.NewLine;
                if (_log.LogEvent(strMsg, MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel)
                    throw;
                return false;
            }
            // Reached only after both the insert and the ID read-back succeeded.
            RecordCount_834 ++;

            return true;
        }

        #endregion

        #region Write Details

        /// <summary>
        /// Same construction as InitializeHeader, using mDictDetailTable and the detail table name.
        /// No primary key flag is kept, because detail rows never need their own ID read back.
        /// </summary>
        private bool InitializeDetails()
        {
            try
            {
                string fields = GetAllFields(mDictDetailTable, "ID");
                string strSelectQuery = "SELECT " + fields + " FROM " + _benefitsTableName + " where 1=0";
                var command = provider.CreateCommand();
                command.CommandText = strSelectQuery;
                command.Connection = CurrentConnection;
                _benefitsAdapter = provider.CreateDataAdapter();
                _benefitsAdapter.SelectCommand = command;
                var builder = provider.CreateCommandBuilder();
                builder.DataAdapter = _benefitsAdapter;
                _benefitsAdapter.InsertCommand = builder.GetInsertCommand();

                _benefitsTable = new DataTable();
                _benefitsAdapter.FillSchema(_benefitsTable, SchemaType.Mapped);
                _benefitsAdapter.Fill(_benefitsTable);
            }
            catch (Exception ex)
            {
                _log.ErrorMessage(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Trim defaults to true and is passed on to WriteInTableRow. The benefit line number goes
        /// along too, so messages and mapping can tell which line a value came from.
        /// </summary>
        private void WriteInLineRow(DataRow newRow, int line, string currentField, string currentValue, bool Trim = true)
        {
            WriteInTableRow(_benefitsTable, newRow, mDictDetailTable, _benefitsTableName, "WriteDetail", currentField, currentValue, _log, line, Trim);
        }

        /// <summary>
        /// Builds one row per value of field 195. The line index X selects value X in every benefit
        /// field, and subvalues below it hold repeated items of that line. All rows are collected
        /// and sent with one Update, so a later Update failure affects the whole enrollment's
        /// lines.
        /// </summary>
        private void WriteDetails(DynamicArray Enrollment)
        {
            for (var X = 1; X <= Enrollment.Field(195).count; X++)
            {
                var newRow = _benefitsTable.NewRow();

                // Foreign key to the header row just inserted. WriteSQLEnrollmentRecord calls this
                // method only after WriteHeader has set mstrEnrollmentID.
                WriteInLineRow(newRow, X, "EnrollmentID", mstrEnrollmentID);

                WriteInLineRow(newRow, X, "MaintenanceType", Enrollment.Value(195, X).StringValue);

                WriteInLineRow(newRow, X, "InsuranceLine", Enrollment.Value(196, X).StringValue);

                // Description and CoverageLevel are the only columns in this method passed with
                // Trim false.
                WriteInLineRow(newRow, X, "Description", Enrollment.Value(197, X).StringValue, false);
                WriteInLineRow(newRow, X, "CoverageLevel", Enrollment.Value(198, X).StringValue, false);

                WriteInLineRow(newRow, X, "ConditionResponseCode", Enrollment.Value(210, X).StringValue);
                int atPos;
                // Benefit date qualifiers are subvalues of value X of field 199, and the dates are
                // the same subvalues of field 200. They are written as stored, without the date
                // conversion the header dates get.
                if (Enrollment.Value(199, X).Locate("300", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "SignatureDate", Enrollment.SubValue(200, X, atPos).StringValue);
                if (Enrollment.Value(199, X).Locate("303", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "EffectiveDate", Enrollment.SubValue(200, X, atPos).StringValue);
                if (Enrollment.Value(199, X).Locate("343", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "PremiumPaidtoDateEnd", Enrollment.SubValue(200, X, atPos).StringValue);
                if (Enrollment.Value(199, X).Locate("348", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "BenefitBegin", Enrollment.SubValue(200, X, atPos).StringValue);
                if (Enrollment.Value(199, X).Locate("349", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "BenefitEnd", Enrollment.SubValue(200, X, atPos).StringValue);
                if (Enrollment.Value(199, X).Locate("543", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "LastPremiumPaidDate", Enrollment.SubValue(200, X, atPos).StringValue);
                if (Enrollment.Value(199, X).Locate("695", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "PreviousPeriod", Enrollment.SubValue(200, X, atPos).StringValue);


                // Collects REF qualifiers that have their own named column. Each block runs only
                // when the detail table has a column with that exact name. It writes the value and
                // records the qualifier so the generic loop below does not repeat it.
                var listSkipCodes = new List<string>();
                if (_benefitsTable.Columns.Contains("ClientReportingCategory"))
                {
                    WriteLineREF(Enrollment, X, newRow, "ClientReportingCategory", "17");
                    listSkipCodes.Add("17");
                }
                if (_benefitsTable.Columns.Contains("PolicyNumber"))
                {
                    WriteLineREF(Enrollment, X, newRow, "PolicyNumber", "1L");
                    listSkipCodes.Add("1L");
                }
                if (_benefitsTable.Columns.Contains("PaymentCategory"))
                {
                    WriteLineREF(Enrollment, X, newRow, "PaymentCategory", "9V");
                    listSkipCodes.Add("9V");
                }
                if (_benefitsTable.Columns.Contains("ClassOfContractCode"))
                {
                    WriteLineREF(Enrollment, X, newRow, "ClassOfContractCode", "CE");
                    listSkipCodes.Add("CE");
                }
                if (_benefitsTable.Columns.Contains("ServiceContractNumber"))
                {
                    WriteLineREF(Enrollment, X, newRow, "ServiceContractNumber", "E8");
                    listSkipCodes.Add("E8");
                }
                if (_benefitsTable.Columns.Contains("MedicalAssistanceCategory"))
                {
                    WriteLineREF(Enrollment, X, newRow, "MedicalAssistanceCategory", "M7");
                    listSkipCodes.Add("M7");
                }
                if (_benefitsTable.Columns.Contains("ProgramID"))
                {
                    WriteLineREF(Enrollment, X, newRow, "ProgramID", "PID");
                    listSkipCodes.Add("PID");
                }
                if (_benefitsTable.Columns.Contains("RateCodeNumber"))
                {
                    WriteLineREF(Enrollment, X, newRow, "RateCodeNumber", "RB");
                    listSkipCodes.Add("RB");
                }
                if (_benefitsTable.Columns.Contains("InternalControlNumber"))
                {
                    WriteLineREF(Enrollment, X, newRow, "InternalControlNumber", "X9");
                    listSkipCodes.Add("X9");
                }
                if (_benefitsTable.Columns.Contains("IssuerNumber"))
                {
                    WriteLineREF(Enrollment, X, newRow, "IssuerNumber", "XM");
                    listSkipCodes.Add("XM");
                }
                if (_benefitsTable.Columns.Contains("SpecialProgramCode"))
                {
                    WriteLineREF(Enrollment, X, newRow, "SpecialProgramCode", "XX1");
                    listSkipCodes.Add("XX1");
                }
                if (_benefitsTable.Columns.Contains("ServiceAreaCode"))
                {
                    WriteLineREF(Enrollment, X, newRow, "ServiceAreaCode", "XX2");
                    listSkipCodes.Add("XX2");
                }
                if (_benefitsTable.Columns.Contains("CountyCode"))
                {
                    WriteLineREF(Enrollment, X, newRow, "CountyCode", "ZX");
                    listSkipCodes.Add("ZX");
                }
                if (_benefitsTable.Columns.Contains("PaymentPlanType"))
                {
                    WriteLineREF(Enrollment, X, newRow, "PaymentPlanType", "ZZ");
                    listSkipCodes.Add("ZZ");
                }

                // Writes the remaining coverage IDs into numbered pairs. coverageCount grows only
                // for written entries, so the numbering has no gaps. "ZZ" is never skipped.
                // Example: qualifiers "1L", "XY", "ZZ" with PolicyNumber and PaymentPlanType
                // columns present give pair 1 as "XY" and pair 2 as "ZZ".
                var countCoverageIDs = Enrollment.Value(203, X).count;
                var coverageCount = 1;
                for (var i = 1; i <= countCoverageIDs; i++)
                {
                    var currentCode = Enrollment.SubValue(203, X, i).StringValue;
                    if (currentCode != "ZZ" && listSkipCodes.Contains(currentCode))
                        continue;
                    WriteInLineRow(newRow, X, "CoverageIDQual" + coverageCount, currentCode);
                    WriteInLineRow(newRow, X, "CoverageID" + coverageCount, Enrollment.SubValue(204, X, i).StringValue);
                    coverageCount++;
                }

                WriteInLineRow(newRow, X, "PriorCoverageMonths", Enrollment.Value(205, X).StringValue);

                // Line-level amounts use the same qualifier/amount pairing as the header, one
                // level deeper: subvalues of value X of fields 201 and 202.
                if (Enrollment.Value(201, X).Locate("B9", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "CoInsurance", Enrollment.Oconv("MR2", 202, X, atPos));
                if (Enrollment.Value(201, X).Locate("C1", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "CoPayment", Enrollment.Oconv("MR2", 202, X, atPos));
                if (Enrollment.Value(201, X).Locate("D2", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "Deductible", Enrollment.Oconv("MR2", 202, X, atPos));
                if (Enrollment.Value(201, X).Locate("P3", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "Premium", Enrollment.Oconv("MR2", 202, X, atPos));
                if (Enrollment.Value(201, X).Locate("EBA", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "ExpectedExpenditure", Enrollment.Oconv("MR2", 202, X, atPos));
                if (Enrollment.Value(201, X).Locate("FK", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "OtherUnlistedAmt", Enrollment.Oconv("MR2", 202, X, atPos));
                if (Enrollment.Value(201, X).Locate("R", out atPos, "AL"))
                    WriteInLineRow(newRow, X, "SpendDown", Enrollment.Oconv("MR2", 202, X, atPos));

                // One numbered set of four ID card columns per subvalue of field 206 for this
                // line, with no cap.
                var countIdentification = Enrollment.Value(206, X).count;
                for (var Y = 1; Y <= countIdentification; Y++)
                {
                    WriteInLineRow(newRow, X, "IDCardPlanCoverage" + Y, Enrollment.SubValue(206, X, Y).StringValue);
                    WriteInLineRow(newRow, X, "IDCardType" + Y, Enrollment.SubValue(207, X, Y).StringValue);
                    WriteInLineRow(newRow, X, "IDCardCount" + Y, Enrollment.SubValue(208, X, Y).StringValue);
                    WriteInLineRow(newRow, X, "IDCardAction" + Y, Enrollment.SubValue(209, X, Y).StringValue);
                }

                // Five provider slots and five COB slots are tried for every line. COB slots may
                // skip themselves, and provider slots do not.
                for (var Y = 1; Y <= 5; Y++)
                {
                    WriteLineProvider(Enrollment, newRow, X, Y);
                }

                for (var Y = 1; Y <= 5; Y++)
                {
                    WriteLineCOB(Enrollment, newRow, X, Y);
                }

                // A failure to add the row is reported with the line number. On OK the line is
                // left out and the loop goes on; on Cancel the exception leaves the loop.
                try
                {
                    _benefitsTable.Rows.Add(newRow);
                }
                catch (Exception err)
                {
                    ErrorWhileUpdate(err, _benefitsTableName, "WriteDetails", X);
                }
            }
            // One Update sends every collected line. The finally block clears the rows whether the
            // Update worked, was answered with OK, or was rethrown on Cancel.
            try
            {
                _benefitsAdapter.Update(_benefitsTable);
            }
            catch (Exception err)
            {
                ErrorWhileUpdate(err, _benefitsTableName, "WriteDetails");
            }
            finally
            {
                _benefitsTable.Rows.Clear();
            }
        }

        /// <summary>
        /// Looks up the qualifier among the subvalues of value X of field 203 and writes the
        /// subvalue of field 204 at the same position. Nothing is written when the qualifier is
        /// absent, and only the first match is used.
        /// </summary>
        private void WriteLineREF(DynamicArray Enrollment, int X, DataRow newRow, string columnName, string qualifier)
        {
            var atPos = 0;
            if (Enrollment.Value(203, X).Locate(qualifier, out atPos, "AL"))
            {
                WriteInLineRow(newRow, X, columnName, Enrollment.SubValue(204, X, atPos).StringValue);
            }
        }

        /// <summary>
        /// Handles COB slot Y of line X. The suffix is empty for slot 1 and the slot number
        /// otherwise, giving COB_Sequence, COB2_Sequence and so on. The whole slot is skipped
        /// unless the dictionary has its Sequence entry and the detail table has the column that
        /// entry maps to. For example, with only COB_Sequence mapped, slots 2 to 5 write nothing.
        /// </summary>
        private void WriteLineCOB(DynamicArray Enrollment, DataRow newRow, int X, int Y)
        {
            var suffix = Y == 1 ? "" : Y.ToString();
            var strSequenceColumn = "COB" + suffix + "_Sequence";
            if (!mDictDetailTable.ContainsKey(strSequenceColumn))
                return;
            if (!_benefitsTable.Columns.Contains(mDictDetailTable[strSequenceColumn]))
                return;

            WriteInLineRow(newRow, X, strSequenceColumn, Enrollment.SubValue(251, X, Y).StringValue);
            WriteInLineRow(newRow, X, "COB" + suffix + "_Policy", Enrollment.SubValue(252, X, Y).StringValue);
            WriteInLineRow(newRow, X, "COB" + suffix + "_Code", Enrollment.SubValue(253, X, Y).StringValue);
            WriteInLineRow(newRow, X, "COB" + suffix + "_ServiceTypeCode", Enrollment.SubValue(254, X, Y).StringValue);
            WriteCOB_REF(Enrollment, newRow, X, Y, "COB" + suffix + "_GroupNo", "6P");
            WriteCOB_REF(Enrollment, newRow, X, Y, "COB" + suffix + "_AccountSuffix", "60");
            WriteCOB_REF(Enrollment, newRow, X, Y, "COB" + suffix + "_SSN", "SY");
            // The individual ID is looked up under "1W" when _version contains "318", and under
            // "ZZ" otherwise.
            WriteCOB_REF(Enrollment, newRow, X, Y, "COB" + suffix + "_IndividualID", _version.Contains("318") ? "1W" : "ZZ"); 

            WriteInLineRow(newRow, X, "COB" + suffix + "_Begin", Enrollment.Oconv("D4/", 272, X, Y));
            WriteInLineRow(newRow, X, "COB" + suffix + "_End", Enrollment.Oconv("D4/", 273, X, Y));

            // Two entities per slot. Z=1 uses no prefix (COB_Name) and Z=2 uses "Entity2"
            // (COB_Entity2Name, COB3_Entity2Name). TextValue reads a fourth level below the slot's
            // subvalue.
            for (var Z = 1; Z <= 2; Z++)
            {
                var prefix = Z == 1 ? "" : "Entity" + Z;
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix +"Type", Enrollment.TextValue(270, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "Name", Enrollment.TextValue(267, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "IDType", Enrollment.TextValue(268, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "ID", Enrollment.TextValue(269, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "Address1", Enrollment.TextValue(280, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "Address2", Enrollment.TextValue(281, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "City", Enrollment.TextValue(282, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "State", Enrollment.TextValue(283, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "Zip", Enrollment.TextValue(284, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "Country", Enrollment.TextValue(285, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "Subdivision", Enrollment.TextValue(286, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "CommQual", Enrollment.TextValue(288, X, Y, Z).StringValue);
                WriteInLineRow(newRow, X, "COB" + suffix + "_" + prefix + "CommNum", Enrollment.TextValue(289, X, Y, Z).StringValue);
            }
        }

        /// <summary>
        /// The qualifiers for slot Y are fourth-level items under subvalue Y of field 265. The
        /// value comes from field 266 at the same fourth-level position.
        /// </summary>
        private void WriteCOB_REF(DynamicArray Enrollment, DataRow newRow, int X, int Y, string fieldName, string codeToSearch)
        {
            var atPos = 0;
            if (Enrollment.SubValue(265, X, Y).Locate(codeToSearch, out atPos, "AL"))
                WriteInLineRow(newRow, X, fieldName, Enrollment.TextValue(266, X, Y, atPos).StringValue);
        }

        /// <summary>
        /// Handles provider slot Y of line X, with an empty suffix for slot 1. Unlike COB there is
        /// no gate, so all columns of all five slots go to WriteInLineRow. Names and addresses are
        /// split at the fourth level, in fields 226 and 230.
        /// </summary>
        private void WriteLineProvider(DynamicArray Enrollment, DataRow newRow, int X, int Y)
        {
            var suffix = Y == 1 ? "" : Y.ToString();

            WriteInLineRow(newRow, X, "Provider" + suffix + "Type", Enrollment.SubValue(225, X, Y).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "LastName", Enrollment.TextValue(226, X, Y, 1).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "FirstName", Enrollment.TextValue(226, X, Y, 2).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "MiddleName", Enrollment.TextValue(226, X, Y, 3).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "Prefix", Enrollment.TextValue(226, X, Y, 4).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "Suffix", Enrollment.TextValue(226, X, Y, 5).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "IDType", Enrollment.SubValue(227, X, Y).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "ID", Enrollment.SubValue(228, X, Y).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "Relationship", Enrollment.SubValue(229, X, Y).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "Address1", Enrollment.TextValue(230, X, Y, 1).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "Address2", Enrollment.TextValue(230, X, Y, 2).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "City", Enrollment.SubValue(231, X, Y).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "State", Enrollment.SubValue(232, X, Y).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "Zip", Enrollment.SubValue(233, X, Y).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "Country", Enrollment.SubValue(236, X, Y).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "LocationQualifier", Enrollment.SubValue(237, X, Y).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "Location", Enrollment.SubValue(238, X, Y).StringValue);
            WriteInLineRow(newRow, X, "Provider" + suffix + "Subdivision", Enrollment.SubValue(239, X, Y).StringValue);
            // Contact qualifiers are fourth-level items in field 234, and the numbers are in field
            // 235 at the same position. Each qualifier has its own column.
            WriteLineProviderPER(Enrollment, newRow, X, Y, "TE", "Provider" + suffix + "Phone");
            WriteLineProviderPER(Enrollment, newRow, X, Y, "FX", "Provider" + suffix + "Fax");
            WriteLineProviderPER(Enrollment, newRow, X, Y, "EM", "Provider" + suffix + "Email");
            WriteLineProviderPER(Enrollment, newRow, X, Y, "AP", "Provider" + suffix + "AltPhone");
            WriteLineProviderPER(Enrollment, newRow, X, Y, "BN", "Provider" + suffix + "Beeper");
            WriteLineProviderPER(Enrollment, newRow, X, Y, "CP", "Provider" + suffix + "Cellular");
            WriteLineProviderPER(Enrollment, newRow, X, Y, "EX", "Provider" + suffix + "Extension");
            WriteLineProviderPER(Enrollment, newRow, X, Y, "HP", "Provider" + suffix + "HomePhone");
            WriteLineProviderPER(Enrollment, newRow, X, Y, "WP", "Provider" + suffix + "WorkPhone");

            // The PCP columns share the provider slot number. ChangeDate goes through the date
            // conversion, while ChangeTime is written as stored.
            WriteInLineRow(newRow, X, "PCP" + suffix + "_ActionCode", Enrollment.SubValue(240, X, Y).StringValue);
            WriteInLineRow(newRow, X, "PCP" + suffix + "_ChangeCode", Enrollment.SubValue(244, X, Y).StringValue);
            WriteInLineRow(newRow, X, "PCP" + suffix + "_ChangeReason", Enrollment.SubValue(242, X, Y).StringValue);
            WriteInLineRow(newRow, X, "PCP" + suffix + "_ChangeDate", Enrollment.Oconv("D4/", 241, X, Y));
            WriteInLineRow(newRow, X, "PCP" + suffix + "_ChangeTime", Enrollment.SubValue(243, X, Y).StringValue);
            WriteInLineRow(newRow, X, "PCP" + suffix + "_TaxInfo", Enrollment.SubValue(245, X, Y).StringValue);
        }

        /// <summary>
        /// Returns whether the qualifier was found. The callers here ignore the result.
        /// </summary>
        private bool WriteLineProviderPER(DynamicArray Enrollment, DataRow newRow, int X, int Y, string qual, string columnName)
        {
            int atPos;
            if (Enrollment.SubValue(234, X, Y).Locate(qual, out atPos, "AL"))
            {
                WriteInLineRow(newRow, X, columnName, Enrollment.TextValue(235, X, Y, atPos).StringValue);
                return true;
            }
            return false;
        }

        #endregion

        #region Write Reporting Categories

        /// <summary>
        /// Same construction as InitializeHeader, using mDictCategoriesTable and the categories
        /// table name, without a primary key flag.
        /// </summary>
        private bool InitializeCategories()
        {
            try
            {
                var fields = GetAllFields(mDictCategoriesTable, "ID");
                string strSelectQuery = "SELECT " + fields + " FROM " + _categoriesTableName + " where 1=0";
                var command = provider.CreateCommand();
                command.CommandText = strSelectQuery;
                command.Connection = CurrentConnection;
                _categoriesAdapter = provider.CreateDataAdapter();
                _categoriesAdapter.SelectCommand = command;
                var builder = provider.CreateCommandBuilder();
                builder.DataAdapter = _categoriesAdapter;
                _categoriesAdapter.InsertCommand = builder.GetInsertCommand();

                _categoriesTable = new DataTable();
                _categoriesAdapter.FillSchema(_categoriesTable, SchemaType.Mapped);
                _categoriesAdapter.Fill(_categoriesTable);
            }
            catch (Exception ex)
            {
                _log.ErrorMessage(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes the category line X on to WriteInTableRow together with the categories table, its
        /// dictionary and its name.
        /// </summary>
        private void WriteInCategoriesRow(DataRow newRow, int line, string currentField, string currentValue)
        {
            WriteInTableRow(_categoriesTable, newRow, mDictCategoriesTable, _categoriesTableName, "WriteReportingCategories", currentField, currentValue, _log, line);
        }

        /// <summary>
        /// The field check runs on every enrollment. With too few fields it logs and returns each
        /// time, while the header and details are still written.
        /// </summary>
        private void WriteReportingCategories(DynamicArray Enrollment)
        {
            if (mDictCategoriesTable.Count < 2)
            {
                _log.ErrorMessage("There are no fields selected to dave in the Reporting Category table");
                return;
            }

            // The row count is the largest of the counts of fields 186, 187 and 189, so a category
            // with only a reference or only a date still gets a row. Example: counts 2, 3 and 1
            // give 3 rows. A count of zero returns before any Update.
            var countName = Enrollment.Field(186).count;
            var countRef = Enrollment.Field(187).count;
            var countDates = Enrollment.Field(189).count;

            var count = 0;
            if (countName > countRef)
            {
                if (countName > countDates)
                    count = countName;
                else
                    count = countDates;
            }
            else
            {
                if (countRef > countDates)
                    count = countRef;
                else
                    count = countDates;
            }
            if (count == 0)
                return;

            for (int X = 1; X <= count; X++)
            {
                var newRow = _categoriesTable.NewRow();

                WriteInCategoriesRow(newRow, X, "EnrollmentID", mstrEnrollmentID);
                WriteInCategoriesRow(newRow, X, "Name", Enrollment.Value(186, X).StringValue);

                // Twelve reference pairs per row, always written, from subvalues 1 to 12 of value
                // X of fields 187 and 188.
                for (var Y = 1; Y <= 12; Y++)
                {
                    WriteInCategoriesRow(newRow, X, "ReferenceQual" + Y, Enrollment.SubValue(187, X, Y).StringValue);
                    WriteInCategoriesRow(newRow, X, "ReferenceID" + Y, Enrollment.SubValue(188, X, Y).StringValue);
                }
                // Runs only when value X of field 189 is not empty. DateFormat combines value X of
                // fields 190 and 189. A result with a dash is split: the part before the first
                // dash becomes the start and the part after it the end, so "A-B" gives A and B. A
                // result without a dash becomes the start only, and an empty result writes
                // nothing.
                if (Enrollment.Value(189, X).StringValue != "")
                {
                    var dates = StringFunc.DateFormat(Enrollment.Value(190, X).StringValue, Enrollment.Value(189, X).StringValue);
                    if (dates.Contains("-"))
                    {
                        var parts = dates.Split('-');
                        if (parts.Length > 0)
                            WriteInCategoriesRow(newRow, X, "EffectiveDateStart", parts[0]);
                        if (parts.Length > 1)
                            WriteInCategoriesRow(newRow, X, "EffectiveDateEnd", parts[1]);
                    }
                    else if (dates != "")
                        WriteInCategoriesRow(newRow, X, "EffectiveDateStart", dates);
                }

                // As in WriteDetails, a failed add is reported with the line number, and the
                // OK/Cancel answer decides whether the loop continues.
                try
                {
                    _categoriesTable.Rows.Add(newRow);
                }
                catch (Exception err)
                {
                    ErrorWhileUpdate(err, _categoriesTableName, "WriteReportingCategories", X);
                }
            }

            // One Update for all category rows. The finally block empties the table for the next
            // enrollment whatever the outcome.
            try
            {
                _categoriesAdapter.Update(_categoriesTable);
            }
            catch (Exception err)
            {
                ErrorWhileUpdate(err, _categoriesTableName, "WriteReportingCategories");
            }
            finally
            {
                _categoriesTable.Rows.Clear();
            }
        }

        #endregion

        private void ErrorWhileUpdate(Exception ex, string tableName, string methodName, int line = 0)
        {
            var strMsg = string.Format("Error while updating table '{1}'{0}Error: {2} in method '{3}'{0}{0}", Environment.NewLine, tableName, ex.Message, methodName);
            if (line > 0)
                strMsg += "Line: " + line;
            if (_log.LogEvent(strMsg, MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel)
                throw ex;
        }
    }
}
