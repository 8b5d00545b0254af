/*
 * Builds an X12 834 enrollment interchange as one string from database records, then writes it to
 * a file or passes it to a trading partner. InitializeFromCommandLine prepares the ISA and GS
 * envelope and Version. CreateEdi loads the records, and for each one BuildBody decides whether a
 * new group or transaction set starts before Loop_2000 builds that member's segments. Segments are
 * buffered in MainLoop objects and copied into InterChange only when a set closes, so a compliance
 * check can leave out one record's 2000 loop. The segment counter, the Last* break values and the
 * set and group counters are updated as side effects by the segment builders, so those builders
 * must run in the order the loop methods call them.
 */
using DynamicArrayNamespace;
using EDI_Exchange.Classes;
using EDI_Exchange.Classes.FileNames;
using HIPAABase.Messages;
using HIPAAUtilities;
using HIPAAUtilities.CreateFiles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace HIPAAEnrollmentMaster.Classes
{
    internal class CreateEdi834 : CreateEDI, ICreateString
    {
        /// <summary>
        /// ST02 of the open set. ST_834 sets it to TransactionSetCount padded to four digits,
        /// SE_834 repeats it, and BGN_834 copies it into BGN02 when the partner option asks for it.
        /// </summary>
        private string TransactionID;
        /// <summary>
        /// Group control number. Rework_GS_Segment writes it to GS06, and GE_834 writes it to GE02
        /// with leading zeros removed.
        /// </summary>
        public string GroupID;

        /// <summary>
        /// Set by WriteToDefaultFile and InitializeFromCommandLine and passed to the envelope
        /// creator. BGN dates use the current clock instead.
        /// </summary>
        public System.DateTime DateToUse { get; set; }

        /// <summary>
        /// Complete ISA and GS texts. BuildHeader copies both into the header buffer, and
        /// RunComplianceCheck puts them in front of every record it checks.
        /// </summary>
        public string ISA_segment;
        public string GS_Segment;
        /// <summary>
        /// Raised by BuildBody for every record it finishes, rejected ones included, and reported
        /// through the progress event.
        /// </summary>
        public int WrittenRecords;
        /// <summary>
        /// Substring tests on this value choose the layout. Containing "318" selects the 318 layout
        /// and tables, and containing "5010" adds the 5010 elements and loops. A few checks need
        /// the exact value 005010X220A1.
        /// </summary>
        public string Version;
        /// <summary>
        /// The finished interchange. Only closed transaction sets, GE, new GS segments and the
        /// trailer are appended, so a length of zero means no record was accepted.
        /// </summary>
        public StringBuilder InterChange;
        /// <summary>
        /// The open set holds the 2000 loops of accepted records and then SE. The header and 1000
        /// loops are inserted in front of them when the set closes.
        /// </summary>
        private StringBuilder TransactionSet;
        /// <summary>
        /// Field 21 of the current record as text. BGN_834 writes it as BGN06 when BGN01 is not
        /// "00", and BuildBody compares it with LastOrigTS to start a new set.
        /// </summary>
        public string ReferenceID;
        public string TimeQual;
        public string MarketCode;
        public TradingPartnerUtility _tradingPartner;
        /// <summary>
        /// The record being converted. CreateEdi reloads it for each ID, and every segment builder
        /// reads it by field, value, sub-value and text positions.
        /// </summary>
        private DynamicArray Enrollment;
        /// <summary>
        /// Values from the previous record that BuildBody compares with the current one; a change
        /// in any of them starts a new set or group. N1_834, REF_834 and BuildBody set them as side
        /// effects.
        /// </summary>
        private string LastMasterPolicy;
        private string LastSponsor;
        private string LastPayer;
        private string LastBroker;
        private string LastSubscriberID;
        private string LastGS02;
        private string LastGS03;
        /// <summary>
        /// Set only by BGN_834 when BGN01 is not "00". While it is null or empty it never causes a
        /// set break.
        /// </summary>
        private string LastOrigTS;
        /// <summary>
        /// Segments in the open transaction set. ST_834 resets it to 1, every builder that emits a
        /// segment adds 1, and SE_834 adds 1 for SE itself before writing the value. A rejected
        /// record rolls it back to _lastGoodEnrollment.
        /// </summary>
        private long mlngSegmentCounter;
        /// <summary>
        /// Current provider, coordination-of-benefits and 2330 positions. The loop methods set them
        /// before calling builders that receive only the benefit index, so those builders give
        /// correct results only when called inside those loops.
        /// </summary>
        private int mLX_Counter;
        private int mCOB_Counter;
        private int m2330_Counter;
        /// <summary>
        /// TransactionSetCount numbers ST02 across the whole interchange, while _STCountInGroup
        /// counts the sets of the current group for GE01. ST_834 raises both, and both are lowered
        /// together when a set is dropped.
        /// </summary>
        private int TransactionSetCount;
        private int _STCountInGroup;
        /// <summary>
        /// BGN settings read from the registry. Field 2 is BGN01, and field 9 is the last BGN
        /// element. A record's field 26 overwrites field 9, and the new value stays for later
        /// records whose field 26 is empty.
        /// </summary>
        private DynamicArray mitemBGN;
        /// <summary>
        /// Tested after BuildHeader and after Loop_1000. InitializeFromCommandLine sets it when
        /// saved ISA or GS data is missing, and InitializeVariables clears it.
        /// </summary>
        private bool Abort;
        /// <summary>
        /// Per-set counts for the calculated QTY segments. BuildBody adds every record to the
        /// member total and, depending on field 35, to the employee or dependent total.
        /// AddTransactionSet zeroes all three.
        /// </summary>
        private int _memberTotal;
        private int _dependentTotal;
        private int _employeeTotal;
        /// <summary>
        /// Segments already placed into output buffers, advanced by AddLoop and PrependLoop. Each
        /// loop takes its StartLine from this value, and RunComplianceCheck uses both to map
        /// reported lines to output positions.
        /// </summary>
        private long _linesInFile = 0;

        /// <summary>
        /// Registry switches read once in the constructor. Subscriber grouping adds a set break on
        /// field 48. GS02 and GS03 grouping start a new functional group when the record's field 14
        /// values change. The alternative setting only changes the sort keys.
        /// </summary>
        private readonly bool _groupBySubscriber;
        private readonly bool _groupByGS02;
        private readonly bool _groupByGS03;
        private readonly bool _AlternativeGroupSetting;
        /// <summary>
        /// Number of GS groups written, reported as IEA01. CreateEdi sets it to 1 on the first
        /// record, and BuildBody raises it with each new GS.
        /// </summary>
        private int _GroupCounter;
        private readonly Log834 _log;
        private readonly Registry834 _reg;
        private ComplianceCheck _complianceCheck;
        private const string FILE_TYPE = "834";

        /// <summary>
        /// Version must be set before this is read. Any value without the substring 5010 is
        /// reported as 4010.
        /// </summary>
        public HIPAAUtilities.CreateFiles.EDIVersion FileVersion
        {
            get
            {
                return Version.Contains("5010") ? EDIVersion.Version5010 : EDIVersion.Version4010;
            }
        }

        /// <summary>
        /// Empty while no trading partner is attached; otherwise the partner's receiver ID.
        /// </summary>
        public string TradingPartnerID
        {
            get
            {
                return _tradingPartner == null ? "" : _tradingPartner.EdiIdentification.ReceiverID;
            }
        }

        public string InterchangeID
        {
            get;
            set;
        }

        /// <summary>
        /// InterChange is created by InitializeVariables at the start of CreateEdi, so this needs a
        /// completed or running CreateEdi.
        /// </summary>
        public string ResultString
        {
            get
            {
                return InterChange.ToString();
            }
        }

        /// <summary>
        /// GS02 grouping is enabled only when EDI Exchange is in use. An exception while reading
        /// the registry is logged, and any flags not yet read stay false.
        /// </summary>
        public CreateEdi834()
        {
            try
            {
                _log = Log834.GetLog();
                _reg = Registry834.GetRegistryWrapper();
                _groupBySubscriber = _reg.BooleanValue("TSForSubScriber");
                _groupByGS02 = _reg.BooleanValue("GroupByGS02") && EdiExchange.EdiExchangeIsUsed;
                _groupByGS03 = _reg.BooleanValue("GroupByGS03");
                _groupByGS03 = _reg.BooleanValue("GroupByGS03");
                _AlternativeGroupSetting = _reg.BooleanValue("AlternativeGroupSetting");
            }
            catch (Exception ex)
            {
                _log.ErrorMessage(ex);
                return;
            }
        }
        /// <summary>
        /// Passed to SendFile.SendFileResponse. Fields 1 and 2 hold the first and last record IDs
        /// in the order the query returned them. Fields 3 to 5 hold the comma-terminated lists of
        /// accepted, rejected and all submitted IDs.
        /// </summary>
        private DynamicArray firstAndLastIDs;

        /// <summary>
        /// Returns true only if at least one record ends up in InterChange. Version, ISA_segment,
        /// GS_Segment and _tradingPartner must already be set. askToProcess lets an interactive run
        /// be cancelled once the record count is known.
        /// </summary>
        public bool CreateEdi(string txtQuery, bool askToProcess)
        {
            LogUtil.NewLogItem();
            _log.LogEvent("EDI creation started at " + System.DateTime.Now.ToString("HH:mm:ss"));
            
            List<string> sortOptions = new List<string>();
            mitemBGN = _reg.GetFieldInArray("BGN");

            // No set can be opened without the BGN settings, so the run stops before the database
            // is touched.
            if (mitemBGN == null || mitemBGN.StringValue == "")
            {
                _log.ErrorMessage("No data for BGN segment found");
                return false;
            }

            // BuildBody starts a new group or set whenever these values differ from the previous
            // record's, so the order the records arrive in decides how many sets are built.
            // TransactionID is added when BGN01 is not "00", where each reference ID gets its own
            // set.
            if (_groupByGS02) sortOptions.Add("SendersApplicationCode");
            if (_groupByGS03) sortOptions.Add("ReceiversApplicationCode");
            if (mitemBGN.Field(2).StringValue != "00")
                sortOptions.Add("TransactionID");
            if (txtQuery != "") _log.LogEvent("\tSQL Query:   " + '\u0022' + txtQuery.Replace(Environment.NewLine, " ") + '\u0022');

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            
            Database834 db = new Database834();
            try
            {
                // The "318" or "220" argument comes from the same Version test the builders use
                // for the 318 layout.
                using (var sql = new SqlToArray834(db, Version.Contains("318") ? "318" : "220"))
                {
                    if (!sql.CheckTablesNames()) return false;

                    // The alternative ordering places subscriber number and effective date ahead
                    // of master policy. Both orderings end with subscriber indicator descending
                    // and ID, which fixes the order of rows within a subscriber.
                    if (_AlternativeGroupSetting) sortOptions.AddRange(new[] { "SponsorID", "PayerID", "BrokerID", "SubscriberNumber", "EffectiveDate", "MasterPolicyNumber", "SubscriberIndicator DESC", "ID" });
                    else sortOptions.AddRange(new[] { "SponsorID", "PayerID", "BrokerID", "MasterPolicyNumber", "SubscriberNumber", "SubscriberIndicator DESC", "ID" });
                    DynamicArray da = sql.GetRecords(txtQuery, sortOptions.ToArray());

                    // A null record list ends the run. Otherwise the first and last IDs are read
                    // from positions 1 and count.
                    if (da == null)
                    {
                        return false;
                    }

                    int count = da.Count();
                    firstAndLastIDs = new DynamicArray();
                    firstAndLastIDs.Field(1).StringValue = da.Field(1).StringValue;
                    firstAndLastIDs.Field(2).StringValue = da.Field(count).StringValue;

                    _log.LogEvent("\tNumber of Records: " + count.ToString());

                    // The confirmation is shown only when the log form is visible and the caller
                    // asked for it. Any answer other than Yes cancels the run with false.
                    if (LogUtil.FormIsVisible & askToProcess)
                    {
                        if (HIPAAMessageBox.ShowConfirmation("You are about to create an 834 EDI file with " + count.ToString() + " records. Are you sure?", "Confirm EDI Creation", MessageBoxButtons.YesNo) != DialogResult.Yes) return false;
                    }

                    InvokeCreateStart(new CreateEventArgs(0, count));
                    // Resets the break values, counters and output buffers, so a second run on the
                    // same instance builds a new interchange.
                    InitializeVariables();

                    if (EdiExchange.EdiExchangeIsUsed && EdiExchange.CheckOnComplianceOutgoingFiles)
                        _complianceCheck = new ComplianceCheck();

                    // The header is first built from the current envelope. With GS grouping, it is
                    // rebuilt on the first record after Rework_GS_Segment puts that record's
                    // values and a new group number into GS.
                    BuildHeader();
                    if (Abort)
                    {
                        return false;
                    }

                    if (EdiExchange.EdiExchangeIsUsed && EdiExchange.CheckOnComplianceOutgoingFiles)
                        _complianceCheck.Initialize(FILE_TYPE, Version);

                    int rejectedCount = 0;

                    for (int j = 1; j <= count; j++)
                    {

                        string txtID = da.Field(j).StringValue;
                        Enrollment = sql.EnrollmentItemFromSQL(txtID);

                        if (j == 1)
                        {
                            // Rework_GS_Segment reads Enrollment, so the first-record GS rework
                            // can only happen here, after the record is loaded.
                            _GroupCounter = 1;
                            if (_groupByGS02 || _groupByGS03)
                            {
                                Rework_GS_Segment();
                                BuildHeader();
                            }
                        }

                        // ReferenceID must be read before BuildBody, which compares it with
                        // LastOrigTS and may write it into a new BGN.
                        ReferenceID = Enrollment.Field(21).ToString();
                        BuildBody();

                        bool lBadRecord = false;
                        // The check sees the record's 1000 and 2000 loops wrapped in their own
                        // envelope. A failed check drops the record only when HaltOutgoingFiles is
                        // set; otherwise the record is still written.
                        if (EdiExchange.EdiExchangeIsUsed && EdiExchange.CheckOnComplianceOutgoingFiles)
                        {
                            _log.LogEvent("\tRecord #" + txtID + ": check on compliance");
                            if (!RunComplianceCheck())
                            {
                                if (EdiExchange.HaltOutgoingFiles)
                                {
                                    _log.LogEvent("\tRecord is not included in outgoing file.");
                                    lBadRecord = true;
                                    // Rewinds the segment counter to its value after the last
                                    // accepted record of this set, or after its 1000 loop when
                                    // none was accepted yet. The rejected record's segments are
                                    // then left out of the SE count, and the next record continues
                                    // from there.
                                    mlngSegmentCounter = _lastGoodEnrollment.SegmentCount;
                                    _log.LogEvent("");
                                    rejectedCount++;
                                }
                            }
                            else
                            {
                                _log.LogEvent("");
                            }
                        }
                        // Progress is reported for every record, including rejected ones.
                        InvokeCreateProcess(new CreateEventArgs(WrittenRecords, count));
                        // Accepted IDs go to the success list and rejected IDs to the failed list,
                        // and every ID goes to the submit list. Only accepted records have their
                        // 2000 loop appended to the open set.
                        if (!lBadRecord)
                        {
                            sbRECORD_IDS_SUCCESS.Append(txtID + ",");
                            sbRECORD_IDS_SUBMIT.Append(txtID + ",");
                            AddRecord();
                        }
                        else
                        {
                            sbRECORD_IDS_FAILED.Append(txtID + ",");
                            sbRECORD_IDS_SUBMIT.Append(txtID + ",");
                        }
                    }

                    // The ID lists are stored before the trailer is built, so they are available
                    // to SendToTP.
                    firstAndLastIDs.Field(3).StringValue = sbRECORD_IDS_SUCCESS.ToString();
                    firstAndLastIDs.Field(4).StringValue = sbRECORD_IDS_FAILED.ToString();
                    firstAndLastIDs.Field(5).StringValue = sbRECORD_IDS_SUBMIT.ToString();
                    db.CloseSQLConnection();
                    // Closes the last open set and, if anything was written, adds GE and IEA. The
                    // connection is closed before this and closed again in finally.
                    BuildTrailer();
                    LogUtil.Offset = 0;
                    // The accepted count is the record count minus the records dropped by the
                    // compliance check.
                    _log.LogEvent("\tNumber of accepted records: " + (count - rejectedCount).ToString());
                    if (rejectedCount > 0)
                    {
                        _log.LogEvent("\tNumber of rejected records: " + rejectedCount.ToString());
                    }
                    _log.LogEvent("");
                    InvokeCreateEnd(EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                _log.ErrorMessage(ex);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early returns inside the using block. It logs
                // the end time, closes the connection, restores the cursor, and, if a compliance
                // check was created, disposes it and shows the log in a results window when the
                // form is visible.
                _log.LogEvent("Processing ended at " + System.DateTime.Now.ToString("HH:mm:ss"));
                _log.LogEvent("");
                db.CloseSQLConnection();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                if (_complianceCheck != null)
                {
                    _complianceCheck.Dispose();
                    _complianceCheck = null;
                    if (LogUtil.FormIsVisible)
                    {
                        FrmProcessResults frm = new FrmProcessResults();
                        frm.txtProcessResults.Text = _log.ItemLogStringValue();
                        frm.Show();
                    }
                }
            }
            // When every record was rejected the interchange stays empty, so this returns false.
            return InterChange.Length > 0;
        }
        /// <summary>
        /// Sends the interchange from the last CreateEdi run. It checks in order for the EDI
        /// Exchange license, the registry value Tested, a file path and non-empty content; each
        /// failure is logged and returns false. If CreateEdi never ran, InterChange is null, the
        /// length check throws, and the catch returns false.
        /// </summary>
        public bool SendToTP(string filePath)
        {
            try
            {
                if (!EdiExchange.EdiExchangeIsUsed)
                {
                    _log.ErrorMessage("EDI Exchange license is required for sending files to TP");
                    return false;
                }

                LogUtil.NewLogItem();
                if (_reg.IsNullOrEmpty("Tested"))
                {
                    _log.ErrorMessage("Send to TP: Please give SQL connection information");
                    return false;
                }
                if (string.IsNullOrEmpty(filePath))
                {
                    _log.ErrorMessage("Send to TP: File name is not specified");
                    return false;
                }
                if (InterChange.Length == 0)
                {
                    _log.ErrorMessage("Send to TP: No information to send");
                    return false;
                }

                string resultString = InterChange.ToString();
                // The text is passed by ref so SendFileResponse can change it, but the changed
                // local string is not copied back into InterChange.
                bool result = SendFile.SendFileResponse(_tradingPartner, FILE_TYPE, filePath, ref resultString, firstAndLastIDs);
                // On success with the log form visible, whatever the send logged is shown with
                // tabs trimmed from both ends. A new log item is then started.
                if (result && LogUtil.FormIsVisible)
                {
                    string resValue = _log.ItemLogStringValue().Trim('\t');
                    if (resValue.Length > 0)
                    {
                        HIPAAMessageBox.ShowInformation(resValue);
                    }
                }
                LogUtil.NewLogItem();
                return result;
            }
            catch (Exception ex)
            {
                _log.ErrorMessage(ex);
                return false;
            }
        }
        /// <summary>
        /// Appends the current 2000 loop to the open set and saves the segment counter as the point
        /// a later rejected record rolls back to.
        /// </summary>
        private void AddRecord()
        {
            AddLoop(_loop2000);
            _lastGoodEnrollment = new GoodEnrollment()
            {
                SegmentCount = mlngSegmentCounter
            };
        }

        /// <summary>
        /// Inserts at the front of TransactionSet, so AddTransactionSet prepends 1000A_C, then
        /// 1000, then the header, which leaves them in header, 1000, 1000A_C order. IsInResult
        /// turns a second call into a no-op. This is why the ISA and GS header is written only once
        /// until BuildHeader creates a new one.
        /// </summary>
        private void PrependLoop(MainLoop loop)
        {
            if (!loop.IsInResult)
            {
                loop.StartLine = _linesInFile;
                TransactionSet.Insert(0, loop.StringValue);
                loop.IsInResult = true;
                _linesInFile += loop.SegmentCount;
            }
        }

        /// <summary>
        /// Does the same bookkeeping as PrependLoop, but appends at the end.
        /// </summary>
        private void AddLoop(MainLoop loop)
        {
            if (!loop.IsInResult)
            {
                loop.StartLine = _linesInFile;
                TransactionSet.Append(loop.StringValue);
                loop.IsInResult = true;
                _linesInFile += loop.SegmentCount;
            }
        }

        /// <summary>
        /// Builds a one-set interchange from ISA, GS, the open 1000 and 1000A_C loops and the
        /// current record's 2000 loop, closed by SE, GE and IEA that each count one. It passes this
        /// with a line map to the compliance check. Nothing is added to TransactionSet or
        /// InterChange.
        /// </summary>
        private bool RunComplianceCheck()
        {
            var result = new StringBuilder(ISA_segment + GS_Segment + _loop1000.StringValue + _loop1000A_C.StringValue +
                                         _loop2000.StringValue);
            // _loop1000.SegmentCount already includes ST and the 1000A_C segments, because
            // Loop_1000 reads the counter after Loop_1000C.
            var completeSegmentCount = _loop1000.SegmentCount + _loop2000.SegmentCount;
            long offset = 0;
            var lines = new List<ComplianceCheck.Offset>();

            // When InterChange already holds output, offset is set to 2, and a written 1000 loop
            // gets its own entry based on its StartLine. With an empty interchange, offset stays 0
            // and a single entry covers everything up to SE.
            if (InterChange.Length > 0)
            {
                offset = 2;
                if (_loop1000.IsInResult)
                {
                    lines.Add(new ComplianceCheck.Offset(offset + 1, offset + _loop1000.SegmentCount, _loop1000.StartLine - offset));
                    offset += _loop1000.SegmentCount;
                }
            }
            lines.Add(new ComplianceCheck.Offset(offset + 1, completeSegmentCount + 2, _linesInFile - offset));

            result.Append("SE" + ES +
                         (completeSegmentCount + 1) + ES +
                         TransactionID + ST);

            // InterchangeID is shortened in place to its last nine characters, and that change
            // remains for IEA_834.
            if (InterchangeID.Length > 9) InterchangeID = InterchangeID.Substring(InterchangeID.Length - 9);

            // GE02 is GroupID without leading zeros. A null GroupID leaves the element empty
            // through the null-conditional call.
            result.Append("GE" + ES +
                         "1" + ES +
                         GroupID?.TrimStart('0') + ST);

            result.Append("IEA" + ES + "1" + ES +
                         InterchangeID.PadLeft(9, '0').Substring(0, 9) + ST);

            return _complianceCheck.ProcessOutgoingString(result.ToString(), lines);
        }
        /// <summary>
        /// Returns false without creating a file when there is nothing to write. An existing file
        /// is overwritten, using StreamWriter's default UTF-8 encoding without a byte order mark.
        /// Errors are logged and return false.
        /// </summary>
        public bool WriteToFile(string FileName)
        {
            try
            {
                if (InterChange == null || InterChange.Length == 0)
                    return false;

                using (StreamWriter outfile = new StreamWriter(FileName, false))
                {
                    outfile.Write(InterChange.ToString());
                }
                Log834.GetLog().LogEvent("File is saved: " + FileName);
            }
            catch (Exception ex)
            {
                Log834.GetLog().ErrorMessage(ex);
                return false;
            }
            return true;
        }

        private FileNames.FileNameCreator _fc;
        /// <summary>
        /// The file name comes from FileNameCreator using the outbox directory. A failure to
        /// produce a name returns false without writing anything, and a failed write returns false
        /// with no file name.
        /// </summary>
        public bool WriteToDefaultFile(string fileID, string tradingPartnerID, CompanySetup companyItem, TradingPartnerUtility tradingPartner, System.DateTime dateToUse, string frequency, out string resultFileName)
        {
            resultFileName = "";
            // DateToUse is set before the name is built because the name creator receives this
            // instance.
            DateToUse = dateToUse;
            Registry834 reg = Registry834.GetRegistryWrapper();

            _fc = new FileNames.FileNameCreator(FILE_TYPE, MarketCode, frequency);

            try
            {
                if (!_fc.GetDefaultFileName(fileID,
                                        reg.RegistryValue("OutboxDir"), this, companyItem, tradingPartner))
                    return false;
                if (!WriteToFile(_fc.FileName))
                    return false;
                resultFileName = _fc.FileName;
            }
            catch (Exception ex)
            {
                string msg = "Error while writing EDI File" + Environment.NewLine + ex.Message;
                _log.ErrorMessage(msg, ex.GetType().ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Fills ISA_segment, GS_Segment, Version, InterchangeID and GroupID from the envelope
        /// saved in the registry. Both ISA and GS are checked before returning, so each missing
        /// part is logged.
        /// </summary>
        public bool InitializeFromCommandLine(CompanySetup companyItem, ref TradingPartnerUtility tradingPartner)
        {
            DateToUse = DateTime.Now;
            SavedEnvelopeInReg savedEnv = new SavedEnvelopeInReg(_reg);
            if (savedEnv.SavedISA.StringValue == "")
            {
                _log.ErrorMessage("No ISA information found");
                Abort = true;
            }
            if (savedEnv.SavedGS.StringValue == "")
            {
                Abort = true;
                _log.ErrorMessage("No GS data found");
            }
            if (Abort) return false;

            bool needToSave = true;
            // With no partner given, one is looked up by saved ISA field 9, trimmed. If none is
            // found, a partner is built from ISA fields 8 and 9 and GS fields 4 and 9. needToSave
            // then becomes false, so CreateEnvelope receives null instead of this temporary
            // partner.
            if (tradingPartner == null)
            {
                string receiverId = savedEnv.SavedISA.Field(9).StringValue.Trim();
                EDI_Exchange.Classes.TradingPartner.GetTPUtilityFromID(receiverId, ref tradingPartner, true);
                // if still not there, make it
                if (tradingPartner == null)
                {
                    tradingPartner = new TradingPartnerUtility();
                    tradingPartner.EdiIdentification = new EDIIdentification();
                    tradingPartner.EdiIdentification.ReceiverID = receiverId;
                    tradingPartner.EdiIdentification.ReceiverIDQualifier = savedEnv.SavedISA.Field(8).StringValue;
                    tradingPartner.EdiIdentification.ReceiverAppCode = savedEnv.SavedGS.Field(4).StringValue;
                    Version = tradingPartner.EdiIdentification.Version4010or5010 = savedEnv.SavedGS.Field(9).StringValue;
                    tradingPartner.TradingPartnerId = receiverId;
                    needToSave = false;
                }
            }
            // A partner whose ToString is empty ends setup with true but leaves the envelope
            // fields unset.
            if (string.IsNullOrEmpty(tradingPartner.ToString())) return true;

            UpdateDelimiters();
            // GS06 is a tick ID with leading zeros removed; the null-conditional call passes on a
            // null tick ID.
            var gsSetting = new GSSettings("BE", "005010X220A1", "004010X095A1");
            gsSetting.GS06 = CreateUtil.CreateTickId()?.TrimStart('0');

            EDIEnvelope env;
            if (!EDIEnvelopeCreator.CreateEnvelope(_log, savedEnv, needToSave ? tradingPartner : null, companyItem, DateToUse, gsSetting, out env))
                return false;

            ISA_segment = env.ISA;
            GS_Segment = env.GS;
            // Version is replaced by the envelope's GS09, so later layout choices follow the
            // envelope and not the value set during the lookup.
            Version = env.GSSegment.Field(9).StringValue;
            InterchangeID = env.InterchangeID;
            GroupID = env.GroupID;

            return true;
        }
        
        /// <summary>
        /// Clears the break values, so comparisons in BuildBody start from empty strings. It also
        /// zeroes the set counters and creates fresh InterChange and TransactionSet buffers.
        /// </summary>
        private void InitializeVariables()
        {
            LastMasterPolicy = "";
            LastSponsor = "";
            LastPayer = "";
            LastBroker = "";
            LastSubscriberID = "";
            LastGS02 = "";
            LastGS03 = "";
            WrittenRecords = 0;
            TransactionSetCount = 0;
            _STCountInGroup = 0;
            Abort = false;
            InterChange = new StringBuilder();
            TransactionSet = new StringBuilder();
            UpdateDelimiters();
        }

        /// <summary>
        /// One buffered part of a transaction set: its text, the segments it holds, its start among
        /// the segments already placed, and whether it has been copied into TransactionSet. The
        /// loop builder sets SegmentCount; it is not derived from the text.
        /// </summary>
        private class MainLoop
        {
            public long SegmentCount;
            public long StartLine;
            public bool IsInResult;
            public StringBuilder StringValue = new StringBuilder();
        }
        private class GoodEnrollment
        {
            public long SegmentCount;
        }

        /// <summary>
        /// _ediHeader holds ISA and GS and counts as two segments. _loop1000 holds ST, BGN, REF and
        /// DTP, _loop1000A_C the N1 and ACT segments, and _loop2000 the current record.
        /// </summary>
        private MainLoop _ediHeader = new MainLoop();
        private MainLoop _loop1000 = new MainLoop();
        private MainLoop _loop1000A_C = new MainLoop();
        private MainLoop _loop2000 = new MainLoop();
        private GoodEnrollment _lastGoodEnrollment = new GoodEnrollment();
        /// <summary>
        /// Comma-terminated record ID lists that CreateEdi fills during a run, for example
        /// "12,15,".
        /// </summary>
        public StringBuilder sbRECORD_IDS_SUCCESS = new StringBuilder();
        public StringBuilder sbRECORD_IDS_FAILED = new StringBuilder();
        public StringBuilder sbRECORD_IDS_SUBMIT = new StringBuilder();

        /// <summary>
        /// A new MainLoop starts with IsInResult false, so the next set to close writes this ISA
        /// and GS in front of itself.
        /// </summary>
        private void BuildHeader()
        {
            _ediHeader = new MainLoop
            {
                SegmentCount = 2,
                StringValue = new StringBuilder(ISA_segment + GS_Segment)
            };
        }

        /// <summary>
        /// Closes the open transaction set and moves it into the interchange, or gives back the ST
        /// number of a set that has nothing to write. The quantity totals are reset whether or not
        /// anything was written, so each ST counts only its own members.
        /// </summary>
        private void AddTransactionSet()
        {
            if (TransactionSet.Length > 0)
            {
                // QTY goes at the end of the 1000 part, after BGN, REF and DTP and before the N1
                // segments. Its TrimSegment calls raise the segment counter just before SE_834
                // reads it.
                if (!Version.Contains("318")) _loop1000.StringValue.Append(QTY_834_Calculated());
                TransactionSet.Append(SE_834());
                PrependLoop(_loop1000A_C);
                PrependLoop(_loop1000);
                PrependLoop(_ediHeader);
                // A closed set moves into the interchange as a whole; TransactionSet is then
                // replaced with an empty buffer.
                InterChange.Append(TransactionSet);
            }
            else if (!_loop1000.IsInResult && _loop1000.SegmentCount > 0)
            {
                // Every record of this set was rejected, so the set is not written. Its ST number
                // is given back here, before the group's GE counts it, and not again in Loop_1000.
                TransactionSetCount -= 1;
                _STCountInGroup -= 1;
                _loop1000.SegmentCount = 0;
            }
            TransactionSet = new StringBuilder();
            _memberTotal = 0;
            _employeeTotal = 0;
            _dependentTotal = 0;
        }

        /// <summary>
        /// For each record, decides whether a new group, a new set or neither starts, then updates
        /// the per-set totals and builds the 2000 loop. The group test comes first, so a GS change
        /// also starts a new set. Empty Last values prevent a group break on the first record.
        /// </summary>
        private void BuildBody()
        {

            if (_groupByGS02 && Enrollment.Value(14, 1).StringValue != LastGS02 && LastGS02 != "" || _groupByGS03 && Enrollment.Value(14, 2).StringValue != LastGS03 && LastGS03 != "")
            {
                AddTransactionSet();
                // When nothing has been written yet, no GE and GS pair is added, and the pending
                // header opens the output as built earlier.
                if (InterChange.Length > 0)
                {
                    InterChange.Append(GE_834());
                    Rework_GS_Segment();
                    InterChange.Append(GS_Segment);
                    _GroupCounter += 1;
                }
                // The counter is zeroed after GE has used it, so the next ST starts the new group
                // at 1.
                _STCountInGroup = 0;
                Loop_1000();
                if (Abort) return;
            }
            else if (Enrollment.Field(4).StringValue != LastSponsor || Enrollment.Field(7).StringValue != LastPayer || Enrollment.Field(10).StringValue != LastBroker || Enrollment.Field(27).StringValue != LastMasterPolicy ||
                ((_groupBySubscriber && Enrollment.Field(48).StringValue != LastSubscriberID) || (!String.IsNullOrEmpty(LastOrigTS) && LastOrigTS != ReferenceID)))
            {
                // A set is closed only when one was already opened, judged by a non-empty
                // LastSponsor, or when the reference ID changed. On the first record only
                // Loop_1000 runs.
                if (LastSponsor != "" || (!String.IsNullOrEmpty(LastOrigTS) && LastOrigTS != ReferenceID))
                {
                    AddTransactionSet();
                }
                Loop_1000();
                if (Abort) return;
            }
            // Example: a set of three records, two with field 35 "Y" and one with "N", gives
            // member 3, employee 2 and dependent 1. Any other value counts only toward members.
            _memberTotal += 1;
            if (Enrollment.Field(35).StringValue == "Y")
            {
                _employeeTotal += 1;
            }
            else if (Enrollment.Field(35).StringValue == "N")
            {
                _dependentTotal += 1;
            }
            Loop_2000();
            // The GS values are saved after the 2000 loop, so the next record is compared with
            // this one.
            LastGS02 = Enrollment.Value(14, 1).StringValue;
            LastGS03 = Enrollment.Value(14, 2).StringValue;
            WrittenRecords += 1;

        }

        /// <summary>
        /// Rebuilds GS with a new group control number in element 6: the last 9 digits of a tick
        /// id without leading zeros, as GE02 sends it. Element 2 takes Value(14,2)
        /// and element 3 takes Value(14,1), and each keeps its existing value when the record's
        /// value is empty.
        /// </summary>
        private void Rework_GS_Segment()
        {
            GroupID = CreateUtil.CreateTickId();
            if (GroupID.Length > 9) GroupID = GroupID.Substring(GroupID.Length - 9).TrimStart('0');
            string[] gsElements = GS_Segment.Split(Convert.ToChar(ES));
            GS_Segment = "";
            for (int i = 0; i <= gsElements.Length - 1; i++)
            {
                if (i == 2 & Enrollment.Value(14, 2).StringValue != "")
                {
                    GS_Segment = GS_Segment + Enrollment.Value(14, 2).StringValue + ES;
                }
                else if (i == 3 & Enrollment.Value(14, 1).StringValue != "")
                {
                    GS_Segment = GS_Segment + Enrollment.Value(14, 1).StringValue + ES;
                }
                else if (i == 6)
                {
                    GS_Segment = GS_Segment + GroupID + ES;
                }
                else
                {
                    GS_Segment = GS_Segment + gsElements[i] + ES;
                }
            }
            GS_Segment = GS_Segment.TrimEnd(Convert.ToChar(ES));
        }

        /// <summary>
        /// Closes the last set. GE and IEA are added only when InterChange holds something, so a
        /// run with no accepted records produces an empty string.
        /// </summary>
        private void BuildTrailer()
        {
            AddTransactionSet();
            if (InterChange.Length > 0)
            {
                InterChange.Append(GE_834());
                InterChange.Append(IEA_834());
            }
        }

        /// <summary>
        /// Starts a set. ST_834 resets the segment counter, so everything built here is counted in
        /// the new set.
        /// </summary>
        private void Loop_1000()
        {
            // The previous 1000 loop was built but never written, and its set was not closed
            // through AddTransactionSet, which gives the number back itself. Its ST number is
            // given back so control numbers stay consecutive.
            if (_loop1000 != null && !_loop1000.IsInResult && _loop1000.SegmentCount > 0)
            {
                TransactionSetCount -= 1;
                _STCountInGroup -= 1;
            }
            _loop1000 = new MainLoop();
            _loop1000.StringValue.Append(ST_834());
            _loop1000.StringValue.Append(BGN_834());
            // Outside 318, the REF 38 builder also records LastMasterPolicy for BuildBody's break
            // test.
            if (!Version.Contains("318")) _loop1000.StringValue.Append(REF_834("1000"));
            _loop1000.StringValue.Append(DTP_834("1000"));
            _loop1000A_C = new MainLoop();
            // The sponsor and payer N1 segments (P5 and IN, or 41 and 40 for 318) also record
            // LastSponsor and LastPayer.
            _loop1000A_C.StringValue.Append(Version.Contains("318") ? N1_834("41") : N1_834("P5"));
            _loop1000A_C.StringValue.Append(Version.Contains("318") ? N1_834("40") : N1_834("IN"));
            Loop_1000C();
            _loop1000.SegmentCount = mlngSegmentCounter;
            // A new set has no accepted record yet, so a rejected one rolls back to its 1000 loop.
            _lastGoodEnrollment.SegmentCount = mlngSegmentCounter;
        }

        /// <summary>
        /// Writes one N1 per value of field 8, plus one ACT per value outside 318. N1_834 reads the
        /// values at that index, and ACT_834 reads the sub-values under it.
        /// </summary>
        private void Loop_1000C()  
        {
            for (int i = 1; i <= Enrollment.Field(8).count; i++)
            {

                _loop1000A_C.StringValue.Append(Version.Contains("318") ? N1_834("ACV", i) : N1_834("BO", i));
                if (!Version.Contains("318")) _loop1000A_C.StringValue.Append(ACT_834(i));
            }
        }

        /// <summary>
        /// SegmentCount is how far mlngSegmentCounter grew during this method, so it counts only
        /// the segments the builders actually emitted.
        /// </summary>
        private void Loop_2000()
        {
            _loop2000 = new MainLoop();
            long segmentCounterAtStart = mlngSegmentCounter;

            _loop2000.StringValue.Append(INS_834());

            _loop2000.StringValue.Append(REF_834("2000"));
            _loop2000.StringValue.Append(DTP_834("2000"));

            // The 318 layout gets no 2100F, 2100G or 2100H loop here, but Loop_2100E writes the
            // 2100G segments for it. 2100H is written only for 5010.
            Loop_2100A();
            Loop_2100B();
            Loop_2100C();
            Loop_2100D();
            Loop_2100E();
            if (!Version.Contains("318"))
            {
                Loop_2100F();
                Loop_2100G();
                if (Version.Contains("5010")) Loop_2100H();
            }
            Loop_2200();
            Loop_2300();
            Loop_2700();
            _loop2000.SegmentCount = mlngSegmentCounter - segmentCounterAtStart;
        }

        private void Loop_2100A()
        {
            _loop2000.StringValue.Append(NM1_834("2100A"));
            _loop2000.StringValue.Append(PER_834("2100A"));
            _loop2000.StringValue.Append(N3_834("2100A"));
            _loop2000.StringValue.Append(N4_834("2100A"));
            _loop2000.StringValue.Append(DMG_834("2100A"));
            _loop2000.StringValue.Append(EC_834());
            _loop2000.StringValue.Append(ICM_834());
            _loop2000.StringValue.Append(AMT_834("2100A"));
            _loop2000.StringValue.Append(HLH_834());
            _loop2000.StringValue.Append(LUI_834(1));
            _loop2000.StringValue.Append(LUI_834(2));
            _loop2000.StringValue.Append(LUI_834(3));
        }

        private void Loop_2100B()
        {
            _loop2000.StringValue.Append(NM1_834("2100B"));
            _loop2000.StringValue.Append(DMG_834("2100B"));
        }

        private void Loop_2100C()
        {
            _loop2000.StringValue.Append(NM1_834("2100C"));
            _loop2000.StringValue.Append(N3_834("2100C"));
            _loop2000.StringValue.Append(N4_834("2100C"));
        }

        /// <summary>
        /// One name and address group per value of field 101. The index selects the sub-values the
        /// builders read.
        /// </summary>
        private void Loop_2100D()
        {
            for (int i = 1; i <= Enrollment.Field(101).count; i++)
            {
                _loop2000.StringValue.Append(NM1_834("2100D", i));
                _loop2000.StringValue.Append(PER_834("2100D", i));
                _loop2000.StringValue.Append(N3_834("2100D", i));
                _loop2000.StringValue.Append(N4_834("2100D", i));
            }
        }
        private void Loop_2100E()
        {
            // Outside 318, writes one group per value of field 120.
            if (Version.Contains("318")) { Loop_2100G(); return; }
            for (int i = 1; i <= Enrollment.Field(120).count; i++)
            {
                _loop2000.StringValue.Append(NM1_834("2100E", i));
                _loop2000.StringValue.Append(PER_834("2100E", i));
                _loop2000.StringValue.Append(N3_834("2100E", i));
                _loop2000.StringValue.Append(N4_834("2100E", i));
            }
        }

        private void Loop_2100F()
        {
            _loop2000.StringValue.Append(NM1_834("2100F"));
            _loop2000.StringValue.Append(PER_834("2100F"));
            _loop2000.StringValue.Append(N3_834("2100F"));
            _loop2000.StringValue.Append(N4_834("2100F"));
        }

        private void Loop_2100G()
        {
            _loop2000.StringValue.Append(NM1_834("2100G"));
            _loop2000.StringValue.Append(PER_834("2100G"));
            _loop2000.StringValue.Append(N3_834("2100G"));
            _loop2000.StringValue.Append(N4_834("2100G"));
        }

        private void Loop_2100H()
        {
            _loop2000.StringValue.Append(NM1_834("2100H"));
            _loop2000.StringValue.Append(N3_834("2100H"));
            _loop2000.StringValue.Append(N4_834("2100H"));
        }

        private void Loop_2200()
        {
            _loop2000.StringValue.Append(DSB_834());
            _loop2000.StringValue.Append(DTP_834("2200"));
        }

        /// <summary>
        /// One HD group per value of field 195. The index i is the benefit position passed to every
        /// nested builder, and the 2310 and 2320 loops follow within the same benefit.
        /// </summary>
        private void Loop_2300()
        {
            for (int i = 1; i <= Enrollment.Field(195).count; i++)
            {
                _loop2000.StringValue.Append(HD_834(i));
                _loop2000.StringValue.Append(DTP_834("2300", i));
                _loop2000.StringValue.Append(AMT_834("2300", i));
                _loop2000.StringValue.Append(REF_834("2300", i));
                _loop2000.StringValue.Append(IDC_834(i));

                Loop_2310(i);
                Loop_2320(i);
            }

        }

        /// <summary>
        /// X and j advance together, so LX01 numbers entries 1, 2, 3 within the benefit while
        /// LX_834 stores j in mLX_Counter for the builders that follow. Example: benefit 2 with two
        /// entries in field 225 gives LX 1 and LX 2, reading sub-values 1 and 2 of benefit 2.
        /// </summary>
        private void Loop_2310(int bcount)
        {
            int X = 1;
            for (int j = 1; j <= Enrollment.Value(225, bcount).count; j++)
            {
                _loop2000.StringValue.Append(LX_834(X, j));
                _loop2000.StringValue.Append(NM1_834("2310", bcount));
                _loop2000.StringValue.Append(N3_834("2310", bcount));
                _loop2000.StringValue.Append(N4_834("2310", bcount));
                _loop2000.StringValue.Append(PER_834("2310", bcount));
                _loop2000.StringValue.Append(PRV_834(bcount));
                _loop2000.StringValue.Append(PLA_834(bcount));

                X += 1;
            }
        }

        /// <summary>
        /// mCOB_Counter is set before any builder runs. 4010 writes an N1 here, while 5010 writes
        /// the 2330 loop instead.
        /// </summary>
        private void Loop_2320(int Benefit)
        {

            for (int i = 1; i <= Enrollment.Value(251, Benefit).count; i++)
            {
                mCOB_Counter = i;
                _loop2000.StringValue.Append(COB_834(Benefit));
                _loop2000.StringValue.Append(REF_834("2320", Benefit));
                if (!Version.Contains("5010")) _loop2000.StringValue.Append(N1_834("2320", Benefit));
                _loop2000.StringValue.Append(DTP_834("2320", Benefit));
                if (Version.Contains("5010")) Loop_2330(Benefit);
            }
        }

        /// <summary>
        /// Loops over the 2330 entries of the current benefit and COB position. m2330_Counter
        /// selects the fourth index used by the 2330 builders.
        /// </summary>
        private void Loop_2330(int benefit)
        {
            for (int j = 1; j <= Enrollment.SubValue(270, benefit, mCOB_Counter).count; j++)
            {
                m2330_Counter = j;
                _loop2000.StringValue.Append(NM1_834("2330", benefit));
                _loop2000.StringValue.Append(N3_834("2330", benefit));
                _loop2000.StringValue.Append(N4_834("2330", benefit));
                _loop2000.StringValue.Append(PER_834("2330", benefit));
            }
        }

        /// <summary>
        /// The loop count is the largest of the three counts; the branches pick the maximum in
        /// every case. Example: counts 1, 3 and 2 give 3 iterations, each writing LX with its
        /// number and then N1, REF and DTP for that index.
        /// </summary>
        private void Loop_2700()
        {
            int supplementalInformationCount = Enrollment.Field(186).count;
            int policyNumberCount = Enrollment.Field(187).count;
            int validationCodeCount = Enrollment.Field(189).count;
            int max = 0;
            if (supplementalInformationCount >= policyNumberCount && supplementalInformationCount >= validationCodeCount)
            {
                max = supplementalInformationCount;
            }
            else if (policyNumberCount > supplementalInformationCount && policyNumberCount > validationCodeCount)
            {
                max = policyNumberCount;
            }
            else
            {
                max = validationCodeCount;
            }
            // Without any 2750 data nothing is written, not even LS.
            if (max == 0) return;
            // The LS and LE segments also bypass TrimSegment and are counted together below; LE is
            // not written for the 318 version.
            _loop2000.StringValue.Append("LS" + ES + "2700" + ST);
            var loopId = "2750";
            for (int i = 1; i <= max; i++)
            {
                _loop2000.StringValue.Append(String.Format("LX{1}{0}{2}", i, ES, ST));
                // LX is built directly rather than through TrimSegment, so it is counted here.
                mlngSegmentCounter += 1;
                _loop2000.StringValue.Append(N1_834(loopId, i));
                _loop2000.StringValue.Append(REF_834(loopId, i));
                _loop2000.StringValue.Append(DTP_834(loopId, i));
            }
            if (!Version.Contains("318")) _loop2000.StringValue.Append("LE" + ES + "2700" + ST);
            mlngSegmentCounter += Version.Contains("318") ? 1 : 2;
        }

        /// <summary>
        /// SE counts ST through SE. Example: ST, BGN, DTP and two N1 segments (5), then an INS, a
        /// REF and an NM1 (3), give SE01 9 after SE adds itself.
        /// </summary>
        private string SE_834()
        {
            mlngSegmentCounter += 1;
            return "SE" + ES + mlngSegmentCounter + ES + TransactionID + ST;
        }

        private string GE_834()
        {
            // GE02 is the last nine characters of GroupID with leading zeros removed; for example
            // "000123456" becomes "123456".
            if (GroupID.Length > 9) GroupID = GroupID.Substring(GroupID.Length - 9);
            return "GE" + ES + _STCountInGroup + ES + GroupID?.TrimStart('0') + ST;
        }

        private string IEA_834()
        {
            // IEA02 is always nine characters: longer IDs keep their last nine, and shorter ones
            // are left-padded with zeros, so "42" becomes "000000042".
            if (InterchangeID.Length > 9) InterchangeID = InterchangeID.Substring(InterchangeID.Length - 9);
            return "IEA" + ES + _GroupCounter + ES + InterchangeID.PadLeft(9, '0').Substring(0, 9) + ST;
        }
        /// <summary>
        /// Opens a set: both set counters go up and the segment counter restarts at 1 for ST
        /// itself. ST03 carries Version only when Version contains 5010.
        /// </summary>
        private string ST_834()
        {
            TransactionSetCount += 1;
            _STCountInGroup += 1;
            TransactionID = Convert.ToString(TransactionSetCount).PadLeft(4, '0');
            mlngSegmentCounter = 1;
            if (!Version.Contains("5010") && Version != "005010X318")
                return "ST" + ES + "834" + ES + TransactionID + ST;
            return "ST" + ES + "834" + ES + TransactionID + ES + Version + ST;
        }

        /// <summary>
        /// BGN02 is either a new upper-case GUID or ST02, depending on the partner option. BGN03
        /// and BGN04 use the current date and time. BGN05 comes from field 24, or TimeQual when
        /// that field is empty. BGN is counted directly, so it is never dropped.
        /// </summary>
        private string BGN_834()
        {
            string wrkTransactionID;
            if (!_tradingPartner.Options.CopyST02IntoBGN)
            {
                wrkTransactionID = Guid.NewGuid().ToString().ToUpper();
            }
            else wrkTransactionID = TransactionID;

            string timezoneCode = Enrollment.Field(24).StringValue != "" ? Enrollment.Field(24).StringValue : TimeQual;

            if (Enrollment.Field(26).StringValue != "")
                mitemBGN.Field(9).StringValue = Enrollment.Field(26).StringValue;

            if (!EdiExchange.EdiExchangeIsUsed)
            {
                mlngSegmentCounter += 1;
                // Layout: BGN01 to BGN05, then BGN06 holds ReferenceID when BGN01 is not "00" and
                // is empty otherwise; BGN07 stays empty; and mitemBGN field 9 closes the segment.
                string mstrBGN = "BGN" + ES + mitemBGN.Field(2).StringValue + ES + wrkTransactionID + ES + DateTime.Now.ToString("yyyyMMdd") + ES + DateTime.Now.ToString("HHmm") + ES + timezoneCode + ES;
                if (mitemBGN.Field(2).StringValue == "00")
                {
                    mstrBGN = mstrBGN + ES + ES;
                }
                else
                {
                    LastOrigTS = ReferenceID;
                    mstrBGN = mstrBGN + ReferenceID + ES + ES;
                }
                mstrBGN = mstrBGN + mitemBGN.Field(9).StringValue + ST;
                return mstrBGN;
            }
            else
            {
                mlngSegmentCounter += 1;
                string mstrBGN = "BGN" + ES + mitemBGN.Field(2).StringValue + ES + wrkTransactionID + ES + DateTime.Now.ToString("yyyyMMdd") + ES + DateTime.Now.ToString("HHmm") + ES + timezoneCode + ES;
                if (mitemBGN.Field(2).StringValue == "00")
                {
                    mstrBGN = mstrBGN + ES + ES;
                }
                else
                {
                    LastOrigTS = ReferenceID;
                    mstrBGN = mstrBGN + ReferenceID + ES + ES;
                }
                mstrBGN = mstrBGN + mitemBGN.Field(9).StringValue + ST;
                return mstrBGN;
            }
        }

        /// <summary>
        /// ACT01 is sub-value 1 of field 19 at the broker position; sub-value 2 follows only when
        /// present. With Length 4, a result of just "ACT" is dropped.
        /// </summary>
        private string ACT_834(int pos)
        {
            string mstrACT = "ACT" + ES + Enrollment.SubValue(19, pos, 1).StringValue;
            if (Enrollment.SubValue(19, pos, 2).StringValue != "")
            {
                mstrACT = mstrACT + MES(5) + Enrollment.SubValue(19, pos, 2).StringValue;
            }
            return TrimSegment(mstrACT, 4);
        }

        /// <summary>
        /// Drops segments too short to carry data and counts the ones it keeps. Trailing ChES
        /// characters are removed, and the rest must be longer than Length to be returned with ST
        /// appended. For example, N3_834 passes Length 2, so a result that is just "N3" after
        /// trimming returns empty and is not counted.
        /// </summary>
        private string TrimSegment(string Instring, int Length)
        {
            if (Instring == "") return "";
            string workstr = Instring.TrimEnd(ChES);

            if (workstr.Length > Length)
            {
                mlngSegmentCounter += 1;
                return workstr + ST;
            }
            return "";

        }

        /// <summary>
        /// INS01 to INS10 come from fields 35 to 44, with Unidata.VM in field 40 replaced by SS.
        /// Field 45, when present, becomes a D8 date; fields 57 and 46 follow after MES groups.
        /// </summary>
        private string INS_834()
        {
            string mstrINS = "INS" + ES + Enrollment.Field(35).StringValue + ES + Enrollment.Field(36).StringValue + ES + Enrollment.Field(37).StringValue + ES + Enrollment.Field(38).StringValue + ES + Enrollment.Field(39).StringValue + ES + Enrollment.Field(40).StringValue.Replace(Unidata.VM, SS) + ES + Enrollment.Field(41).StringValue + ES + Enrollment.Field(42).StringValue + ES + Enrollment.Field(43).StringValue + ES + Enrollment.Field(44).StringValue;
            if (Enrollment.Field(45).StringValue != "")
            {
                mstrINS = mstrINS + ES + "D8" + ES + DateFormat(Enrollment.Oconv("D4/", 45)) + ES;
            }
            else
            {
                mstrINS += MES(3);
            }

            mstrINS = mstrINS + Enrollment.Field(57).StringValue + MES(4);
            mstrINS += Enrollment.Field(46).StringValue;
            return TrimSegment(mstrINS, 10);
        }

        /// <summary>
        /// Returns nothing when field 78 is empty; otherwise each value of field 78 becomes the
        /// next element.
        /// </summary>
        private string ICM_834()
        {
            if (Enrollment.Field(78).StringValue == "") return "";
            string mstrICM = "ICM" + ES;
            for (int II = 1; II <= Enrollment.Field(78).count; II++)
            {

                mstrICM = mstrICM + Enrollment.Value(78, II).StringValue + ES;
            }
            return TrimSegment(mstrICM, 3);
        }

        private string HLH_834()
        {
            // HLH is skipped when field 37 is "024" or "24"; both spellings are tested.
            if (Enrollment.Field(37).StringValue == "024" || Enrollment.Field(37).StringValue == "24")
                return "";
            string mstrHLH = "HLH" + ES + Enrollment.Field(84).StringValue + ES + Enrollment.Field(85).StringValue + ES + Enrollment.Field(86).StringValue;
            return TrimSegment(mstrHLH, 3);
        }

        /// <summary>
        /// Called for indexes 1 to 3 whether or not data exists. TrimSegment drops the empty ones.
        /// </summary>
        private string LUI_834(int valueIndex)
        {
            string mstrLUI = "LUI" + ES + Enrollment.Value(81, valueIndex).StringValue + ES + Enrollment.SubValue(82, valueIndex, 1).StringValue + ES + Enrollment.SubValue(82, valueIndex, 2).StringValue + ES + Enrollment.Value(83, valueIndex).StringValue;
            return TrimSegment(mstrLUI, 3);
        }

        /// <summary>
        /// 2100A writes the date of field 73 and fields 74 and 75, then race values from field 76
        /// joined by RS, then Value(77,1). RET and REC parts are added outside 318 only for exactly
        /// 005010X220A1, and inside 318 for any 5010 version. 2100B writes extra fields 91, 90 and
        /// 89 only for 318. Other loop names return empty.
        /// </summary>
        private string DMG_834(string aLoop)
        {
            var result = "";
            switch (aLoop)
            {
                case "2100A":
                    if (!Version.Contains("318"))
                    {
                        result = "DMG" + ES + "D8" + ES + DateFormat(Enrollment.Oconv("D4/", 73)) + ES + Enrollment.Field(74).StringValue + ES + Enrollment.Field(75).StringValue + ES;
                        int raceCount = Enrollment.Field(76).count;
                        for (int i = 1; i <= raceCount; i++)
                        {
                            result = result + ((i > 1) ? RS : "") + Enrollment.SubValue(76, i, 1).StringValue;
                            if (Version == "005010X220A1" && Enrollment.SubValue(76, i, 3).StringValue != "")
                            {
                                result = result + SS + "RET" + SS + Enrollment.SubValue(76, i, 3).StringValue;
                            }
                        }
                        result = result + ES + Enrollment.Value(77, 1).StringValue;
                        if (Version == "005010X220A1" && Enrollment.Value(77, 2).StringValue != "")
                        {
                            result = result + MES(4) + "REC" + ES + Enrollment.Value(77, 2).StringValue;
                        }
                    }
                    else
                    {
                        result = "DMG" + ES + "D8" + ES + DateFormat(Enrollment.Oconv("D4/", 73)) + ES + Enrollment.Field(74).StringValue + ES + Enrollment.Field(75).StringValue + ES;
                        int raceCount = Enrollment.Field(76).count;
                        for (int i = 1; i <= raceCount; i++)
                        {
                            result = result + ((i > 1) ? RS : "") + Enrollment.SubValue(76, i, 1).StringValue;
                            if (Version.Contains("5010") && Enrollment.SubValue(76, i, 3).StringValue != "")
                            {
                                result = result + SS + "RET" + SS + Enrollment.SubValue(76, i, 3).StringValue;
                            }
                        }
                        result = result + ES + Enrollment.Value(77, 1).StringValue;
                        if (Version.Contains("5010") && Enrollment.Value(77, 2).StringValue != "")
                        {
                            result = result + MES(4) + "REC" + ES + Enrollment.Value(77, 2).StringValue;
                        }
                    }
                    break;
                case "2100B":
                    if (Version.Contains("318"))
                    {
                        result = "DMG" + ES + "D8" + ES + DateFormat(Enrollment.Oconv("D4/", 92)) + ES + Enrollment.Field(93).StringValue + ES;
                        result += Enrollment.Field(91).StringValue + ES;
                        for (int i = 1; i <= Enrollment.Field(90).count; i++)
                        {
                            result = result + ((i > 1) ? RS : "") + Enrollment.SubValue(90, i, 1).StringValue;
                        }
                        result = result + ES + Enrollment.Value(89, 1).StringValue;
                    }
                    else
                    {
                        result = "DMG" + ES + "D8" + ES + DateFormat(Enrollment.Oconv("D4/", 92)) + ES + Enrollment.Field(93).StringValue;
                    }
                    break;
                default:
                    break;
            }
            return TrimSegment(result, 6);
        }

        /// <summary>
        /// DSB uses fields 180, 181 and 182; it is dropped when nothing remains beyond the tag.
        /// </summary>
        private string DSB_834()
        {
            string mstrDSB = "DSB" + ES + Enrollment.Field(180).StringValue + MES(6) + Enrollment.Field(181).StringValue + ES + Enrollment.Field(182).StringValue;
            return TrimSegment(mstrDSB, 3);
        }
        /// <summary>
        /// HD01 and HD03 to HD05 come from fields 195 to 198 at the benefit index; HD02 is always
        /// empty. Fields 197 and 198 are formatted only when present. 5010 adds field 210 after a
        /// MES group when it has a value.
        /// </summary>
        private string HD_834(int bcount)
        {
            string mstrHD = "HD" + ES + Enrollment.Value(195, bcount).StringValue + ES + ES + Enrollment.Value(196, bcount).StringValue + ES + (string.IsNullOrEmpty(Enrollment.Value(197, bcount).StringValue) ? string.Empty : StringFunc.Format(Enrollment.Value(197, bcount).StringValue, "@@@")) + ES + (string.IsNullOrEmpty(Enrollment.Value(198, bcount).StringValue) ? string.Empty : StringFunc.Format(Enrollment.Value(198, bcount).StringValue, "@@@"));
            if (Version.Contains("5010") && Enrollment.Value(210, bcount).StringValue != "")
            {
                mstrHD = mstrHD + MES(4) + Enrollment.Value(210, bcount).StringValue;
            }
            return TrimSegment(mstrHD, 2);
        }

        /// <summary>
        /// One AMT per qualifier, with the amount from Oconv "MR2-EDI": from field 79 for 2100A, or
        /// from the sub-values of field 201 for the benefit in 2300. Empty pairs are dropped one by
        /// one.
        /// </summary>
        private string AMT_834(string aLoop, int bcount = 0)
        {
            string result = "";
            switch (aLoop)
            {
                case "2100A":
                    for (int i = 1; i <= Enrollment.Field(79).count; i++)
                    {
                        string tstr = "AMT" + ES + Enrollment.Value(79, i).StringValue + ES + Enrollment.Oconv("MR2-EDI", 80, i);
                        result += TrimSegment(tstr, 3);
                    }
                    break;
                case "2300":
                    for (int j = 1; j <= Enrollment.Value(201, bcount).count; j++)
                    {
                        string tstr = "AMT" + ES + Enrollment.SubValue(201, bcount, j).StringValue + ES + Enrollment.Oconv("MR2-EDI", 202, bcount, j);
                        result += TrimSegment(tstr, 3);
                    }
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// One IDC per sub-value of field 206 for the benefit, with fields 207 to 209 at the same
        /// position.
        /// </summary>
        private string IDC_834(int bcount)
        {
            string result = "";
            for (int j = 1; j <= Enrollment.Value(206, bcount).count; j++)
            {
                string tstr = "IDC" + ES + Enrollment.SubValue(206, bcount, j).StringValue + ES + Enrollment.SubValue(207, bcount, j).StringValue + ES + Enrollment.SubValue(208, bcount, j).StringValue + ES + Enrollment.SubValue(209, bcount, j).StringValue;
                result += TrimSegment(tstr, 3);
            }
            return result;
        }

        /// <summary>
        /// Saves bcount as the current provider position for the builders that follow; LX is
        /// counted directly.
        /// </summary>
        private string LX_834(int X, int bcount)
        {
            mLX_Counter = bcount;
            mlngSegmentCounter += 1;
            return "LX" + ES + X + ST;
        }

        /// <summary>
        /// Builds the NM1 for the named loop, reading at Count where the loop repeats. Most cases
        /// return empty when their key field is empty, and the rest pass through TrimSegment with
        /// Length 8. 2100C and the non-318 2100E are written directly and counted here.
        /// </summary>
        private string NM1_834(string aLoop, int Count = 0)
        {
            string result;
            switch (aLoop)
            {
                case "2100A":
                    if (!Version.Contains("318"))
                    {
                        // Outside 318, the entity is "74" when field 87 has a value and "IL"
                        // otherwise. Name elements start at value 3 of field 61, while the 318
                        // layout writes every value from 1.
                        result = Enrollment.Field(87).StringValue != "" ? "NM1" + ES + "74" + ES + "1" : "NM1" + ES + "IL" + ES + "1";
                        for (int i = 3, nameValueCount = Enrollment.Field(61).count; i <= nameValueCount; i++)
                            result = result + ES + ((string)Enrollment.Value(61, i));
                    }
                    else
                    {
                        result = "NM1";
                        for (int i = 1, nameValueCount = Enrollment.Field(61).count; i <= nameValueCount; i++)
                            result = result + ES + ((string)Enrollment.Value(61, i));
                    }
                    break;
                case "2100B":
                    // Written only when field 87 or field 92 or 93 has data. The name comes from
                    // field 87 when present, otherwise from field 61.
                    bool hasIncorrectName = Enrollment.Field(87).StringValue != "";
                    bool hasIncorrectDemographics = Enrollment.Field(92).StringValue != "" || Enrollment.Field(93).StringValue != "";
                    if (!hasIncorrectName && !hasIncorrectDemographics)
                        return "";
                    int NameIndex = (Enrollment.Field(87).StringValue != "" ? 87 : 61);
                    result = "NM1" + ES + "70" + ES + "1";

                    for (int i = 3, nameValueCount = Enrollment.Field(NameIndex).count; i <= nameValueCount; i++)
                        result = result + ES + ((string)Enrollment.Value(NameIndex, i));

                    break;
                case "2100C":
                    // A value in field 94 is enough for a fixed NM1 with entity 31; the address
                    // follows in N3 and N4.
                    if (Enrollment.Field(94).StringValue == "")
                        return "";
                    mlngSegmentCounter += 1;
                    return "NM1" + ES + "31" + ES + "1" + ST;
                case "2100D":
                    // A second sub-value in field 101 makes this a person (type "1") with five
                    // name parts; otherwise it is type "2" with one name. Fields 102 and 103 end
                    // the segment.
                    if (Enrollment.SubValue(101, Count, 2).StringValue != "")
                        result = "NM1" + ES + "36" + ES + "1" + ES + Enrollment.SubValue(101, Count, 1).StringValue + ES + Enrollment.SubValue(101, Count, 2).StringValue + ES + Enrollment.SubValue(101, Count, 3).StringValue + ES + Enrollment.SubValue(101, Count, 4).StringValue + ES + Enrollment.SubValue(101, Count, 5).StringValue + ES;
                    else
                        result = "NM1" + ES + "36" + ES + "2" + ES + Enrollment.SubValue(101, Count, 1).StringValue + MES(5);
                    result = result + Enrollment.SubValue(102, Count, 1).StringValue + ES + Enrollment.Value(103, Count).StringValue;
                    break;
                case "2100E":
                    if (Version.Contains("318"))
                    {
                        if (Enrollment.Field(157).StringValue == "")
                            return "";
                        result = "NM1" + ES + Enrollment.Value(157, 1).StringValue + ES + "1" + ES;
                        for (int i = 3, nameValueCount = Enrollment.Field(157).count; i <= nameValueCount; i++)
                            result = result + Enrollment.Value(157, i).StringValue + ES;
                    }
                    else
                    {
                        // Outside 318, a fixed M8 entity with the value of field 120 at Count.
                        mlngSegmentCounter += 1;
                        return string.Format("NM1{0}M8{1}2{2}{3}{4}", ES, ES, ES, Enrollment.Value(120, Count), ST);
                    }
                    
                    break;
                case "2100F":
                    if (Enrollment.Field(136).StringValue == "")
                        return "";
                    result = "NM1" + ES + "S3" + ES + "1" + ES + Enrollment.Value(136, 1).StringValue + ES + Enrollment.Value(136, 2).StringValue + ES + Enrollment.Value(136, 3).StringValue + MES(3) + Enrollment.Field(137).StringValue + ES + Enrollment.Field(138).StringValue;
                    break;
                case "2100G":
                    if (Enrollment.Field(157).StringValue == "")
                        return "";
                    result = "NM1" + ES + Enrollment.Value(157, 1).StringValue + ES + "1" + ES;
                    for (int i = 3, nameValueCount = Enrollment.Field(157).count; i <= nameValueCount; i++)
                        result = result + Enrollment.Value(157, i).StringValue + ES;
                    break;
                case "2100H":
                    if (Enrollment.Value(169, 1).StringValue == "")
                        return "";
                    result = "NM1" + ES + "45" + ES + "1" + ES + Enrollment.Value(169, 1).StringValue + ES + Enrollment.Value(169, 2).StringValue + ES + Enrollment.Value(169, 3).StringValue + ES + Enrollment.Value(169, 4).StringValue + ES + Enrollment.Value(169, 5).StringValue;
                    break;
                case "2310":
                    if (Enrollment.SubValue(225, Count, mLX_Counter).StringValue == "")
                        return "";
                    result = ("NM1" + ES + Enrollment.SubValue(225, Count, mLX_Counter).StringValue + ES + "1" + ES + Enrollment.TextValue(226, Count, mLX_Counter, 1).StringValue + ES + Enrollment.TextValue(226, Count, mLX_Counter, 2).StringValue + ES + Enrollment.TextValue(226, Count, mLX_Counter, 3).StringValue + MES(3) + Enrollment.SubValue(227, Count, mLX_Counter).StringValue + ES + Enrollment.SubValue(228, Count, mLX_Counter).StringValue + ES + Enrollment.SubValue(229, Count, mLX_Counter).StringValue);
                    break;
                case "2330":
                    {
                        if (Enrollment.TextValue(270, Count, mCOB_Counter, m2330_Counter).StringValue == "")
                            return "";
                        result = ("NM1" + ES + Enrollment.TextValue(270, Count, mCOB_Counter, m2330_Counter).StringValue + ES + "2" + ES + Enrollment.TextValue(267, Count, mCOB_Counter, m2330_Counter).StringValue + MES(5) + Enrollment.TextValue(268, Count, mCOB_Counter, m2330_Counter).StringValue + ES + Enrollment.TextValue(269, Count, mCOB_Counter, m2330_Counter).StringValue);
                        break;
                    }

                default:
                    return "";
            }
            return TrimSegment(result, 8);
        }
        /// <summary>
        /// Writes two address lines from the field for the named loop. Loops with optional parties
        /// return empty when their field is empty; the others rely on TrimSegment to drop a bare
        /// "N3".
        /// </summary>
        private string N3_834(string aLoop, int acount = 0)
        {
            string result = "";
            switch (aLoop)
            {
                case "2100A":
                    result = "N3" + ES + Enrollment.Value(69, 1).StringValue + ES + Enrollment.Value(69, 2).StringValue;
                    break;
                case "2100C":
                    if (Enrollment.Field(94).StringValue == "")
                        return "";
                    result = "N3" + ES + Enrollment.Value(94, 1).StringValue + ES + Enrollment.Value(94, 2).StringValue;
                    break;
                case "2100D":
                    result = "N3" + ES + Enrollment.SubValue(104, acount, 1).StringValue + ES + Enrollment.SubValue(104, acount, 2).StringValue;
                    break;
                case "2100E":
                    result = "N3" + ES + Enrollment.SubValue(123, acount, 1).StringValue + ES + Enrollment.SubValue(123, acount, 2).StringValue;
                    break;
                case "2100F":
                    if (Enrollment.Field(141).StringValue == "")
                        return "";
                    result = "N3" + ES + Enrollment.Value(141, 1).StringValue + ES + Enrollment.Value(141, 2).StringValue;
                    break;
                case "2100G":
                    if (Enrollment.Field(165).StringValue == "")
                        return "";
                    result = "N3" + ES + Enrollment.Value(165, 1).StringValue + ES + Enrollment.Value(165, 2).StringValue;
                    break;
                case "2100H":
                    if (Enrollment.Field(170).StringValue == "")
                        return "";
                    result = "N3" + ES + Enrollment.Value(170, 1).StringValue + ES + Enrollment.Value(170, 2).StringValue;
                    break;
                case "2310":
                    result = "N3" + ES + Enrollment.TextValue(230, acount, mLX_Counter, 1).StringValue + ES + Enrollment.TextValue(230, acount, mLX_Counter, 2).StringValue;
                    break;
                case "2330":
                    result = "N3" + ES + Enrollment.TextValue(280, acount, mCOB_Counter, m2330_Counter).StringValue + ES + Enrollment.TextValue(281, acount, mCOB_Counter, m2330_Counter).StringValue;
                    break;
                default:
                    break;
            }
            return TrimSegment(result, 2);
        }
        /// <summary>
        /// Returns empty when field 98 is null or empty; otherwise each class code becomes one
        /// element.
        /// </summary>
        private string EC_834()
        {
            string resultStr;
            if (string.IsNullOrEmpty((string)Enrollment.Field(98)))
                return string.Empty;
            resultStr = "EC";
            for (int i = 1, classCodeCount = Enrollment.Field(98).count; i <= classCodeCount; i++)
                resultStr += string.Format("{0}{1}", ES, Enrollment.Value(98, i));
            return TrimSegment(resultStr, 2);
        }
        /// <summary>
        /// City, state and postal code from the loop's fields. 5010 adds a country element when
        /// present, and a country subdivision after a MES group only if the country element was
        /// written.
        /// </summary>
        private string N4_834(string aLoop, int acount = 0)
        {
            string result = "";
            switch (aLoop)
            {
                case "2100A":
                    result = "N4" + ES + Enrollment.Field(70).StringValue + ES + Enrollment.Field(71).StringValue + ES + Enrollment.Value(72, 1).StringValue + ES + Enrollment.Value(72, 2).StringValue + ES + Enrollment.Value(72, 3).StringValue + ES + Enrollment.Value(72, 4).StringValue;
                    if (Version.Contains("5010") && Enrollment.Value(72, 5).StringValue != "")
                    {
                        result = result + ES + Enrollment.Value(72, 5).StringValue;
                    }
                    break;
                case "2100C":
                    if (Enrollment.Field(95).StringValue == "")
                        return "";
                    result = "N4" + ES + Enrollment.Field(95).StringValue + ES + Enrollment.Field(96).StringValue + ES + Enrollment.Value(97, 1).StringValue;
                    if (Version.Contains("5010") && Enrollment.Value(97, 2).StringValue != "")
                    {
                        result = result + ES + Enrollment.Value(97, 2).StringValue;
                        if (Enrollment.Value(97, 3).StringValue != "")
                        {
                            result = result + MES(3) + Enrollment.Value(97, 3).StringValue;
                        }
                    }
                    break;
                case "2100D":
                    result = "N4" + ES + Enrollment.Value(105, acount).StringValue + ES + Enrollment.Value(106, acount).StringValue + ES + Enrollment.SubValue(107, acount, 1).StringValue;
                    if (Version.Contains("5010") && Enrollment.SubValue(107, acount, 2).StringValue != "")
                    {
                        result = result + ES + Enrollment.SubValue(107, acount, 2).StringValue;
                        if (Enrollment.SubValue(107, acount, 3).StringValue != "")
                        {
                            result = result + MES(3) + Enrollment.SubValue(107, acount, 3).StringValue;
                        }
                    }
                    break;
                case "2100E":
                    result = "N4" + ES + Enrollment.Value(124, acount).StringValue + ES + Enrollment.Value(125, acount).StringValue + ES + Enrollment.SubValue(126, acount, 1).StringValue;
                    if (Version.Contains("5010") && Enrollment.SubValue(126, acount, 2).StringValue != "")
                    {
                        result = result + ES + Enrollment.SubValue(126, acount, 2).StringValue;
                        if (Enrollment.SubValue(126, acount, 3).StringValue != "")
                        {
                            result = result + MES(3) + Enrollment.SubValue(126, acount, 3).StringValue;
                        }
                    }
                    break;
                case "2100F":
                    if (Enrollment.Field(142).StringValue == "")
                        return "";
                    result = "N4" + ES + Enrollment.Field(142).StringValue + ES + Enrollment.Field(143).StringValue + ES + Enrollment.Value(144, 1).StringValue;
                    if (Version.Contains("5010") && Enrollment.Value(144, 2).StringValue != "")
                    {
                        result = result + ES + Enrollment.Value(144, 2).StringValue;
                        if (Enrollment.Value(144, 3).StringValue != "")
                        {
                            result = result + MES(3) + Enrollment.Value(144, 3).StringValue;
                        }
                    }
                    break;
                case "2100G":
                    if (Enrollment.Field(166).StringValue == "")
                        return "";
                    result = "N4" + ES + Enrollment.Field(166).StringValue + ES + Enrollment.Field(167).StringValue + ES + Enrollment.Value(168, 1).StringValue;
                    if (Version.Contains("5010") && Enrollment.Value(168, 2).StringValue != "")
                    {
                        result = result + ES + Enrollment.Value(168, 2).StringValue;
                        if (Enrollment.Value(168, 3).StringValue != "")
                        {
                            result = result + MES(3) + Enrollment.Value(168, 3).StringValue;
                        }
                    }
                    break;
                case "2100H":
                    if (Enrollment.Field(171).StringValue == "")
                        return "";
                    result = "N4" + ES + Enrollment.Field(171).StringValue + ES + Enrollment.Field(172).StringValue + ES + Enrollment.Value(173, 1).StringValue;
                    if (Version.Contains("5010") && Enrollment.Value(173, 2).StringValue != "")
                    {
                        result = result + ES + Enrollment.Value(173, 2).StringValue;
                        if (Enrollment.Value(173, 3).StringValue != "")
                        {
                            result = result + MES(3) + Enrollment.Value(173, 3).StringValue;
                        }
                    }
                    break;
                case "2310":
                    result = "N4" + ES + Enrollment.SubValue(231, acount, mLX_Counter).StringValue + ES + Enrollment.SubValue(232, acount, mLX_Counter).StringValue + ES + Enrollment.SubValue(233, acount, mLX_Counter).StringValue + ES + Enrollment.SubValue(236, acount, mLX_Counter).StringValue + ES + Enrollment.SubValue(237, acount, mLX_Counter).StringValue + ES + Enrollment.SubValue(238, acount, mLX_Counter).StringValue;
                    if (Version.Contains("5010") && Enrollment.SubValue(239, acount, mLX_Counter).StringValue != "")
                    {
                        result = result + ES + Enrollment.SubValue(239, acount, mLX_Counter).StringValue;
                    }
                    break;
                case "2330":
                    result = "N4" + ES + Enrollment.TextValue(282, acount, mCOB_Counter, m2330_Counter).StringValue + ES + Enrollment.TextValue(283, acount, mCOB_Counter, m2330_Counter).StringValue + ES + Enrollment.TextValue(284, acount, mCOB_Counter, m2330_Counter).StringValue + ES + Enrollment.TextValue(285, acount, mCOB_Counter, m2330_Counter).StringValue + MES(3) + Enrollment.TextValue(286, acount, mCOB_Counter, m2330_Counter).StringValue;
                    break;
                default:
                    break;
            }
            return TrimSegment(result, 2);
        }

        /// <summary>
        /// Starts with the loop's function code, then adds qualifier and number pairs. The 2330
        /// case adds a single pair. With Length 6, a PER that has no pairs left after trimming is
        /// dropped.
        /// </summary>
        private string PER_834(string aLoop, int acount = 0)
        {
            string resultPER = "";
            switch (aLoop)
            {
                case "2100A":
                    resultPER = "PER" + ES + "IP" + ES + ES;
                    for (int i = 1, commCount = Enrollment.Field(67).count; i <= commCount; i++)
                        resultPER = resultPER + Enrollment.Value(67, i).StringValue + ES + Enrollment.Value(68, i).StringValue + ES;
                    break;
                case "2100D":
                    resultPER = "PER" + ES + "EP" + ES + ES;
                    for (int i = 1, commCount = Enrollment.Value(108, acount).count; i <= commCount; i++)
                        resultPER = resultPER + Enrollment.SubValue(108, acount, i).StringValue + ES + Enrollment.SubValue(109, acount, i).StringValue + ES;
                    break;
                case "2100E":
                    if (Version.Contains("318"))
                    {
                        resultPER = "PER" + ES + "RP" + ES + ES;
                        for (int i = 1, commCount = Enrollment.Field(163).count; i <= commCount; i++)
                            resultPER = resultPER + Enrollment.Value(163, i).StringValue + ES + Enrollment.Value(164, i).StringValue + ES;
                    }
                    else
                    {
                        resultPER = "PER" + ES + "EP" + ES + ES;
                        for (int i = 1, commCount = Enrollment.Value(121, acount).count; i <= commCount; i++)
                            resultPER = resultPER + Enrollment.SubValue(121, acount, i).StringValue + ES + Enrollment.SubValue(122, acount, i).StringValue + ES;
                    }
                    break;
                case "2100F":
                    resultPER = "PER" + ES + "PQ" + ES + ES;
                    for (int i = 1, commCount = Enrollment.Field(139).count; i <= commCount; i++)
                        resultPER = resultPER + Enrollment.Value(139, i).StringValue + ES + Enrollment.Value(140, i).StringValue + ES;
                    break;
                case "2100G":
                    resultPER = "PER" + ES + "RP" + ES + ES;
                    for (int i = 1, commCount = Enrollment.Field(163).count; i <= commCount; i++)
                        resultPER = resultPER + Enrollment.Value(163, i).StringValue + ES + Enrollment.Value(164, i).StringValue + ES;
                    break;
                case "2310":
                    resultPER = "PER" + ES + "IC" + ES + ES;
                    for (int i = 1, commCount = Enrollment.SubValue(234, acount, mLX_Counter).count; i <= commCount; i++)
                        resultPER = resultPER + Enrollment.TextValue(234, acount, mLX_Counter, i).StringValue + ES + Enrollment.TextValue(235, acount, mLX_Counter, i).StringValue + ES;
                    break;
                case "2330":
                    resultPER = "PER" + ES + "CN" + ES + ES;
                    resultPER = resultPER + Enrollment.TextValue(288, acount, mCOB_Counter, m2330_Counter).StringValue + ES + Enrollment.TextValue(289, acount, mCOB_Counter, m2330_Counter).StringValue;
                    break;
                default:
                    break;
            }
            return TrimSegment(resultPER, 6);
        }

        /// <summary>
        /// Returns empty without sub-value 240 at the current provider position. 318 writes fields
        /// 240 and 244 with the date; other versions use fixed codes with the date and field 242.
        /// </summary>
        private string PLA_834(int bcount)
        {
            if ((string)Enrollment.SubValue(240, bcount, mLX_Counter) == "")
                return "";
            string newDate = DateFormat(Enrollment.Oconv("D4/", 241, bcount, mLX_Counter));
            return TrimSegment(Version.Contains("318") ? "PLA" + ES + Enrollment.SubValue(240, bcount, mLX_Counter).StringValue + ES + Enrollment.SubValue(244, bcount, mLX_Counter).StringValue + ES + newDate
                                                         : "PLA" + ES + "2" + ES + "1P" + ES + newDate + ES + ES + Enrollment.SubValue(242, bcount, mLX_Counter).StringValue, 3);
        }

        private string PRV_834(int bcount)
        {
            // The early exit tests the whole field; the segment itself reads one sub-value.
            if (string.IsNullOrEmpty(Enrollment.Field(245).StringValue))
                return string.Empty;
            // The subvalue is indexed by the benefit number and the provider of the current LX.
            return TrimSegment("PRV" + ES + "OT" + ES + "PXC" + ES + Enrollment.SubValue(245, bcount, mLX_Counter).StringValue, 2);
        }

        /// <summary>
        /// COB01 to COB03 come from fields 251 to 253 at the benefit and COB position; 5010 adds
        /// field 254.
        /// </summary>
        private string COB_834(int bcount)
        {
            string mstrCOB = "COB" + ES + Enrollment.SubValue(251, bcount, mCOB_Counter).StringValue + ES + Enrollment.SubValue(252, bcount, mCOB_Counter).StringValue + ES + Enrollment.SubValue(253, bcount, mCOB_Counter).StringValue;
            if (Version.Contains("5010"))
            {
                mstrCOB = mstrCOB + ES + Enrollment.SubValue(254, bcount, mCOB_Counter).StringValue;
            }
            return TrimSegment(mstrCOB, 3);
        }

        /// <summary>
        /// Builds the REF segments for a loop, each through TrimSegment with Length 7. The 1000 and
        /// 2000 cases also record LastMasterPolicy and LastSubscriberID for BuildBody.
        /// </summary>
        private string REF_834(string aLoop, int bcount = 0)
        {
            string result = "";
            switch (aLoop)
            {
                case "1000":
                    if (Enrollment.Field(27).StringValue != "")
                    {
                        result = "REF" + ES + "38" + ES + Enrollment.Field(27).StringValue;
                        result = TrimSegment(result, 7);
                        LastMasterPolicy = Enrollment.Field(27).StringValue;
                    }
                    else
                    {
                        LastMasterPolicy = "";
                    }

                    break;
                case "2000":
                    LastSubscriberID = Enrollment.Field(48).StringValue;
                    if (LastSubscriberID != "")
                    {
                        result = "REF" + ES + "0F" + ES + LastSubscriberID;
                        result = TrimSegment(result, 7);
                    }
                    if (Enrollment.Field(49).StringValue != "")
                    {
                        string stmp = "REF" + ES + "1L" + ES + Enrollment.Field(49).StringValue;
                        stmp = TrimSegment(stmp, 7);
                        result += stmp;
                    }

                    // Qualifiers are de-duplicated, and the first value for each one wins.
                    // Example: codes 17, 23, 17 produce two REF segments; the second 17 value is
                    // not written.
                    List<string> ListOfREF2000 = new List<string>();
                    for (int i = 1; i <= Enrollment.Field(50).count; i++)
                    {
                        string strREFCode = Enrollment.Value(50, i).StringValue;
                        if (!ListOfREF2000.Contains(strREFCode))
                        {
                            ListOfREF2000.Add(strREFCode);
                            string stmp = "REF" + ES + strREFCode + ES + Enrollment.Value(51, i).StringValue;
                            stmp = TrimSegment(stmp, 7);
                            result += stmp;
                        }
                    }

                    if (Enrollment.Field(56).StringValue != "")
                    {
                        string stmp = "REF" + ES + "QQ" + ES + Enrollment.Field(56).StringValue;
                        stmp = TrimSegment(stmp, 7);
                        result += stmp;
                    }
                    break;
                case "2300":
                    List<string> ListOfREF2300 = new List<string>();
                    for (int i = 1; i <= Enrollment.Value(203, bcount).count; i++)
                    {
                        string strREFCode = Enrollment.SubValue(203, bcount, i).StringValue;
                        if (!ListOfREF2300.Contains(strREFCode))
                        {
                            ListOfREF2300.Add(strREFCode);
                            string stmp = "REF" + ES + strREFCode + ES + Enrollment.SubValue(204, bcount, i).StringValue;
                            stmp = TrimSegment(stmp, 7);
                            result += stmp;
                        }
                    }
                    if (Enrollment.Value(205, bcount).StringValue != "")
                    {
                        string stmp = "REF" + ES + "QQ" + ES + Enrollment.Value(205, bcount).StringValue;
                        stmp = TrimSegment(stmp, 7);
                        result += stmp;
                    }
                    break;
                case "2320":
                    List<string> ListOfREF2320 = new List<string>();
                    for (int i = 1; i <= Enrollment.SubValue(265, bcount, mCOB_Counter).count; i++)
                    {
                        string strREFCode = Enrollment.TextValue(265, bcount, mCOB_Counter, i).StringValue;
                        if (!ListOfREF2320.Contains(strREFCode))
                        {
                            // For 318 a ZZ qualifier is written as 1W.
                            if (strREFCode == "ZZ" && Version.Contains("318"))
                                strREFCode = "1W";
                            ListOfREF2320.Add(strREFCode);
                            string stmp = "REF" + ES + strREFCode + ES + Enrollment.TextValue(266, bcount, mCOB_Counter, i).StringValue;
                            stmp = TrimSegment(stmp, 7);
                            result += stmp;
                        }
                    }
                    break;
                case "2750":
                    List<string> ListOfREF2750 = new List<string>();
                    for (int i = 1; i <= Enrollment.Value(187, bcount).count; i++)
                    {
                        string strREFCode = Enrollment.SubValue(187, bcount, i).StringValue;
                        if (!ListOfREF2750.Contains(strREFCode))
                        {
                            ListOfREF2750.Add(strREFCode);
                            string stmp = "REF" + ES + strREFCode + ES + Enrollment.SubValue(188, bcount, i).StringValue;
                            stmp = TrimSegment(stmp, 7);
                            result += stmp;
                        }
                    }
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Sponsor and payer cases also record LastSponsor and LastPayer, and the broker case
        /// records the whole of field 10 as LastBroker, so BuildBody compares complete fields.
        /// </summary>
        private string N1_834(string ID, int bcount = 0)
        {
            string result = "";
            switch (ID)
            {
                case "P5":
                case "41":
                    result = "N1" + ES + ID + ES + Enrollment.Field(2).StringValue + ES + Enrollment.Field(3).StringValue + ES + Enrollment.Field(4).StringValue;
                    LastSponsor = Enrollment.Field(4).StringValue;
                    break;
                case "IN":
                case "40":
                    result = "N1" + ES + ID + ES + Enrollment.Field(5).StringValue + ES + Enrollment.Field(6).StringValue + ES + Enrollment.Field(7).StringValue;
                    LastPayer = Enrollment.Field(7).StringValue;
                    break;
                case "BO":
                case "ACV":
                    result = "N1" + ES + Enrollment.Value(11, bcount).StringValue + ES + Enrollment.Value(8, bcount).StringValue + ES + Enrollment.Value(9, bcount).StringValue + ES + Enrollment.Value(10, bcount).StringValue;
                    LastBroker = Enrollment.Field(10).StringValue;
                    break;
                case "2320":
                    result = "N1" + ES + "IN" + ES + Enrollment.TextValue(267, bcount, mCOB_Counter, 1).StringValue + ES + Enrollment.TextValue(268, bcount, mCOB_Counter, 1).StringValue + ES + Enrollment.TextValue(269, bcount, mCOB_Counter, 1).StringValue;
                    break;
                case "2750":
                    result = "N1" + ES + (Version.Contains("318") ? "IAE" : "75") + ES + Enrollment.Value(186, bcount).StringValue;
                    break;
                default:
                    break;
            }
            return TrimSegment(result, 6);
        }

        /// <summary>
        /// Builds the DTP segments for a loop. Every DTP goes through TrimSegment with Length 10,
        /// so a date that comes back empty can leave the segment too short to be written.
        /// </summary>
        private string DTP_834(string aLoop, int bcount = 0)
        {
            string result = "";
            string srtDTP = "", tstr, stmp;
            int maxDtpSegments;
            switch (aLoop)
            {
                case "1000":
                    if (!Version.Contains("5010"))
                    {
                        srtDTP = "007 303 382 388";
                    }
                    else
                    {
                        srtDTP = "007 090 091 303 382 388";
                    }
                    for (int i = 1; i <= Enrollment.Field(28).count; i++)
                    {
                        string dateKind = Enrollment.Value(28, i).StringValue;
                        // Only listed qualifiers are written, matched exactly; 5010 adds 090 and
                        // 091. Example: a 356 date in field 28 is skipped.
                        if (srtDTP.Split(' ').Contains(dateKind))
                        {
                            tstr = "DTP" + ES + dateKind + ES + "D8" + ES + DateFormat(Enrollment.Oconv("D4/", 29, i));
                            result += TrimSegment(tstr, 10);
                        }
                    }
                    break;
                case "2000":
                    for (int i = 1; i <= Enrollment.Field(52).count; i++)
                    {
                        stmp = "DTP" + ES + Enrollment.Value(52, i).StringValue + ES + "D8" + ES + DateFormat(Enrollment.Oconv("D4/", 53, i));
                        result += TrimSegment(stmp, 10);
                    }
                    break;
                case "2200":
                    tstr = "DTP" + ES + "360" + ES + "D8" + ES + DateFormat(Enrollment.Oconv("D4/", 184));
                    result += TrimSegment(tstr, 10);
                    tstr = "DTP" + ES + "361" + ES + "D8" + ES + DateFormat(Enrollment.Oconv("D4/", 185));
                    result += TrimSegment(tstr, 10);
                    break;
                case "2300":
                    // Only written segments count toward the limit of 4, or 6 for 5010; dropped
                    // segments do not use a slot.
                    maxDtpSegments = 4;
                    if (Version.Contains("5010")) maxDtpSegments = 6;
                    int dtpSegmentsWritten = 0;
                    for (int i = 1; i <= Enrollment.Value(199, bcount).count; i++)
                    {
                        if (Version != "005010X220A1" && !"300 343 543 695".Contains(Enrollment.SubValue(199, bcount, i).StringValue))
                        {
                            tstr = "DTP" + ES + Enrollment.SubValue(199, bcount, i).StringValue + ES + "D8" + ES + DateFormat(Enrollment.SubValue(200, bcount, i).StringValue);
                        }
                        else
                        {
                            // Qualifier 695 with a hyphen in its value becomes an RD8 range, with
                            // each side converted on its own. Every other case is a single D8
                            // date.
                            tstr = ((Enrollment.SubValue(199, bcount, i).StringValue == "695") & Enrollment.SubValue(200, bcount, i).StringValue.Contains("-")) ? "DTP" + ES + Enrollment.SubValue(199, bcount, i).StringValue + ES + "RD8" + ES + DateFormat(Unidata.Field(Enrollment.SubValue(200, bcount, i).StringValue, "-", 1)) + "-" + DateFormat(Unidata.Field(Enrollment.SubValue(200, bcount, i).StringValue, "-", 2)) : "DTP" + ES + Enrollment.SubValue(199, bcount, i).StringValue + ES + "D8" + ES + DateFormat(Enrollment.SubValue(200, bcount, i).StringValue);
                        }
                        tstr = TrimSegment(tstr, 10);
                        result += tstr;
                        if (tstr != "")
                        {
                            dtpSegmentsWritten += 1;
                            if (dtpSegmentsWritten >= maxDtpSegments)
                                break;
                        }

                    }
                    break;
                case "2320":
                    tstr = "DTP" + ES + "344" + ES + "D8" + ES + DateFormat(Enrollment.Oconv("D4/", 272, bcount, mCOB_Counter));
                    result += TrimSegment(tstr, 10);
                    tstr = "DTP" + ES + "345" + ES + "D8" + ES + DateFormat(Enrollment.Oconv("D4/", 273, bcount, mCOB_Counter));
                    result += TrimSegment(tstr, 10);
                    break;
                case "2750":
                    // Field 189 and field 190 are written as given, without DateFormat.
                    tstr = String.Format("DTP{2}007{2}{0}{2}{1}", Enrollment.Value(189, bcount).StringValue,
                                         Enrollment.Value(190, bcount).StringValue, ES);
                    result = TrimSegment(tstr, 10);
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Converts a parseable date to CCYYMMDD, so a month/day/year string becomes year, month,
        /// day with no separators, whatever the machine's culture. Unparseable text, including
        /// empty text, is returned unchanged.
        /// </summary>
        private static string DateFormat(string strToConvert)
        {
            string result = strToConvert;
            DateTime date;
            if (DateTime.TryParse(result, StringFunc.EngCulture, System.Globalization.DateTimeStyles.None, out date))
                result = date.ToString("yyyyMMdd");
            return result;
        }

        /// <summary>
        /// One QTY per value of field 30, paired with the matching value of field 31.
        /// </summary>
        private string QTY_834()
        {
            string result = "";
            int maxRecords = Enrollment.Field(30).count;
            for (int Count = 1; Count <= maxRecords; Count++)
            {
                string tstr = "QTY" + ES + Enrollment.Value(30, Count).StringValue + ES + Enrollment.Value(31, Count).StringValue;
                result += TrimSegment(tstr, 7);
            }
            return result;
        }
        /// <summary>
        /// Only partners of type "HIX" get the calculated QTY segments. Example: totals of one
        /// dependent, two employees and three members give QTY DT 1, QTY ET 2 and QTY TO 3.
        /// </summary>
        private string QTY_834_Calculated()
        {
            if (_tradingPartner != null && _tradingPartner.Type == "HIX")
            {
                string result = TrimSegment("QTY" + ES + "DT" + ES + _dependentTotal.ToString(), 7);
                result += TrimSegment("QTY" + ES + "ET" + ES + _employeeTotal.ToString(), 7);
                result += TrimSegment("QTY" + ES + "TO" + ES + _memberTotal.ToString(), 7);
                return result;
                
            }
            return "";
        }

    }
}
