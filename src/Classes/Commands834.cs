/*
 * Runs the 834 enrollment workflow: it validates the chosen output actions, then parses one file
 * or each file of a directory, creates an optional compliance check, and can also build an
 * outgoing 834 file from a database query. ParseFile creates a Handler834 and the output objects
 * (printer, one of two Excel writers, SQL exporter), then starts parsing. The handler raises
 * ClaimIsReady for each record, which feeds the enabled outputs, and FinishParsing once at the
 * end. Every finished, rejected or failed file ends in EndWorkWithFile, which moves or deletes the
 * file, writes the transmission log, disposes the handler and, in directory mode, moves on to the
 * next file. _stopFlag, _hndl, _isLoadFile and _errorMsg carry state between these steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using DynamicArrayNamespace;
using EDI_Exchange.Classes;
using HIPAABase;
using HIPAAUtilities;
using HipaaCustomControls;

namespace HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Класс команд для обработки 834 формата
    /// </summary>
    public class Commands834 : EdiCommands
    {
        #region Fields (8)

        /// <summary>
        /// Created only in Initialize when EDI exchange is used. It backs the compliance worker and
        /// the transmission log, is disposed at the end of Execute, and stays null if its
        /// constructor threw.
        /// </summary>
        private ComplianceCheck _chk;
        private Print834 _prnt;
        private Handler834 _hndl;
        /// <summary>
        /// Only one of the two Excel writers is created per file. The registry value
        /// "SpreadsheetFormatExport" chooses between them, and the value "xlsold" selects the older
        /// writer.
        /// </summary>
        private PrintExcel834 _printExcel834 = null;
        private PrintExcel834_old _printExcel834Old = null;
        private SqlExport834 _sqlExp;
        /// <summary>
        /// Set from the autoprocess settings only when printing is selected. It is cleared after
        /// each autoprocess run, so interactive runs pass an empty printer name to
        /// SetTypeOfPrinting.
        /// </summary>
        private string _printerNameAutoprocess;
        private Thread _complianceThread = null;

        #endregion Fields

        #region Properties (6)

        public bool NeedToExportToExcel { get; set; }

        public bool NeedToExportToAscii { get; set; }

        public bool NeedToCreateEdiFile { get; set; }
        /// <summary>
        /// False both before StartComplianceCheck has created a thread and after that thread has
        /// ended.
        /// </summary>
        public override bool CheckingOnCompliance
        {
            get
            {
                if (_complianceThread == null)
                {
                    return false;
                }
                return _complianceThread.IsAlive;
            }
        }

        /// <summary>
        /// Reads progress from the current file's handler. It reports 0 between files, because
        /// EndWorkWithFile disposes the handler and sets it to null.
        /// </summary>
        public override int PercentDone
        {
            get
            {
                if (_hndl == null)
                {
                    return 0;
                }
                return _hndl.PercentDone;
            }
        }

        public override int RecordsCount
        {
            get
            {
                if (_hndl == null)
                {
                    return 0;
                }
                return _hndl.m834Counter;
            }
        }
        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Конструктор
        /// </summary>
        public Commands834()
        {
            Reg = Registry834.GetRegistryWrapper();
            _log = Log834.GetLog();
            // Suppresses message boxes when no form is visible or when the registry flag
            // "RecordsOnlyInLog" is set. In a console run, for example, FormIsVisible is false, so
            // messages are suppressed whatever the registry says.
            _log.WithoutMessage = !LogUtil.FormIsVisible || (Reg.BooleanValue("RecordsOnlyInLog"));
            if (!LogUtil.FormIsVisible) //  консольное приложение
            {
                // The new instance is not stored, so only what its constructor does matters here.
                new Dictionaries834();
            }
        }

        #endregion Constructors

        #region Methods (17)

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <returns>
        /// true - инициализация завершена успешно
        /// false - инициализация завершена с ошибкой
        /// </returns>
        public override bool Initialize()
        {
            // проверка необходимых настроек
            if (!NeedToShowOnScreen && !NeedToPrintForm && !NeedToCreateImage && !NeedToExportToDb && !NeedToExportToExcel && !NeedToExportToAscii)
            {
                // At least one output action must be on. NeedToCreateEdiFile and
                // NeedToCheckOnCompliance do not count as actions for this test.
                _log.ErrorMessage("No action is selected for file or directory!");
                return false;
            }
            // проверка пути
            if (!CheckPath())
            {
                return false;
            }
            if (EdiExchange.EdiExchangeIsUsed)
            {
                // ProcessedFolder is taken from the exchange settings before CheckSettings runs.
                // EndWorkWithFile later replaces it with a trading-partner-specific folder.
                ProcessedFolder = EdiExchange.GetProcessedFileDir();
            }
            if (!CheckSettings(EdiExchange.EdiExchangeIsUsed))
            {
                return false;
            }
            if (EdiExchange.EdiExchangeIsUsed)
            {
                try
                {
                    // A failure here does not stop initialization. _chk stays null, the later
                    // calls use _chk?., and StartComplianceCheck then reports the check as
                    // finished without running it.
                    _chk = new ComplianceCheck();
                }
                catch
                {
                    if (NeedToCheckOnCompliance)
                    {
                        _log.ErrorMessage("Can't check on compliance");
                    }

                }
            }
            // Clears the flag left by an earlier Stop, so a new run starts in an unstopped state.
            _stopFlag = false;
            _log.ShowOnlyOnScreen = NeedToShowOnScreen;
            // File-processing logging is on only when results are not shown on screen.
            _log.FileProcessing = !NeedToShowOnScreen;

            return true;
        }
        
        private void SetAutoprocessSettings()
        {
            AutoprocessSettings st;
            // When no autoprocess settings are stored, the flags keep their previous values.
            // AutoprocessInternal still calls Initialize, which fails if none of the action flags
            // is set.
            if (!EdiAutoprocess.AutoProcessSettings(out st))
            {
                _log.ErrorMessage("You have not set Autoprocess Options!");
                return;
            }
            NeedToExportToDb = st.NeedToExportToDb;
            NeedToCreateImage = st.NeedToCreateImage;
            NeedToExportToAscii = st.NeedToExportToAscii;
            NeedToExportToExcel = st.NeedToExportToExcel;
            NeedToPrintForm = st.NeedToPrintForm;
            _printerNameAutoprocess = NeedToPrintForm ? st.PrinterName : String.Empty;
        }

        private void AutoprocessInternal()
        {
            SetAutoprocessSettings();
            if (Initialize())
            {
                Execute();
            }
            // Cleared whether or not Initialize succeeded, so later interactive runs do not reuse
            // the autoprocess printer.
            _printerNameAutoprocess = string.Empty;
        }

        /// <summary>
        /// Автоматическая обработка снаружи
        /// </summary>
        public override void Autoprocess()
        {
            // Autoprocess reads a subfolder named 834 under the exchange inbox and treats it as a
            // directory to process.
            Path = EdiExchange.GetInboxDir() + "\\834";
            AutoprocessInternal();
        }

        /// <summary>
        /// Автоматическая обработка одного файла
        /// </summary>
        /// <param name="pathToFile">путь к обрабатываемому файлу</param>
        public override void AutoprocessOneFile(string pathToFile)
        {
            Path = pathToFile;
            AutoprocessInternal();
        }

        /// <summary>
        /// Выполнение
        /// </summary>
        public override void Execute()
        {
            LogUtil.NewLogItem();
            if (!NeedToShowOnScreen)
            {
                // Logged only in file-processing mode, because screen mode uses the log only for
                // display.
                _log.LogEvent(Environment.NewLine + "Processing started at " + DateTime.Now + "; User: " + WindowsIdentity.GetCurrent().Name + Environment.NewLine);
            }
            if (UseDirectory)
            {
                // In directory mode, EndWorkWithFile starts the next file after each file
                // finishes.
                ProcessEdiDirectory();
            }
            else
            {
                ParseFile();
            }
            _log.FileProcessing = false;
            if (_chk != null)
            {
                // _chk is disposed but not set to null. A later Execute without a new Initialize
                // would reuse the disposed instance.
                _chk.Dispose();
            }

            _log.ShowOnlyOnScreen = false;
        }
        /// <summary>
        /// Executes in Iplementation Manager
        /// </summary>
        public override void StartComplianceCheck()
        {
            try
            {
                // Without EDI exchange, or without a compliance request or a ComplianceCheck
                // instance, listeners are told at once that the check is finished, so they do not
                // wait.
                if (!EdiExchange.EdiExchangeIsUsed)
                {
                    InvokeCheckIsFinished();
                    return;
                }
                if (!NeedToCheckOnCompliance || _chk == null)
                {
                    InvokeCheckIsFinished();
                    return;
                }
                ComplianceCheckWorker worker = new ComplianceCheckWorker(_chk, Path, FileName, UseDirectory);
                worker.FileIsChecked += ComplianceWorker_FileIsChecked;
                worker.CheckIsFinished += ComplianceWorker_CheckIsFinished;
                _complianceThread = new Thread(worker.ComplianceCheckProcess);
                // The worker thread runs in a single-threaded apartment, and as a background
                // thread it does not keep the process alive on exit.
                _complianceThread.SetApartmentState(ApartmentState.STA);
                _complianceThread.IsBackground = true;

                _complianceThread.Start();
            }
            catch (Exception ex)
            {
                _log.ErrorMessage(ex);
            }
        }
        /// <summary>
        /// Executes in Iplementation Manager
        /// </summary>
        public override void CancelComplianceCheck()
        {
            // StopProcess is a static flag, so setting it affects every ComplianceCheck instance.
            // The method does not wait for the thread to end.
            ComplianceCheck.StopProcess = true;
            _log.LogEvent("Process aborted by user.");
        }

        /// <summary>
        /// These handlers run on whichever thread the worker raises its events on, which may not be
        /// the UI thread.
        /// </summary>
        private void ComplianceWorker_CheckIsFinished(object sender, EventArgs e)
        {
            InvokeCheckIsFinished();
        }

        private void ComplianceWorker_FileIsChecked(object sender, EventArgs e)
        {
            InvokeFileIsChecked(e);
        }

        /// <summary>
        /// Разбор файла
        /// </summary>
        protected override void ParseFile()
        {
            try
            {
                // проверка существования файла
                if (!File.Exists(FileName))
                {
                    // A missing file returns without any event and without EndWorkWithFile, so the
                    // file is neither moved nor logged.
                    return;
                }
                // начало обработки файла
                InvokeStartParseFile(EventArgs.Empty);
                // запуск обработчика файла
                _hndl = new Handler834(ShortFileName);
                // регистрация обработчиков готовности блока и завершения файла
                _hndl.ClaimIsReady += Hndl_ClaimIsReady;
                // FinishParsing leads to EndWorkWithFile, which closes the normal path of each
                // file. The caught exceptions reach EndWorkWithFile directly.
                _hndl.FinishParsing += Hndl_FinishParsing;
                _hndl.MaxClaimsQuantity = MaxClaimsQuantity;
                _hndl.MaxClaimQuantityExceeded += Hndl_MaxClaimQuantityExceeded;
                // создание принтера 834
                _prnt = new Print834 { ShortFileName = ShortFileName };
                if (!NeedToShowOnScreen)
                {
                    _log.LogEvent("Processing of the file " + ShortFileName + " began at " + DateTime.Now + "; User: " + WindowsIdentity.GetCurrent().Name + Environment.NewLine);
                }
                if (NeedToExportToDb)
                {
                    // Turning a flag off here lasts beyond this file: the properties are not
                    // restored, so later files in the same run also skip the unlicensed action.
                    if (!Program.License.DatabaseIsLicensed)
                    {
                        _log.LogEvent("\tExport to database is not licensed. Enrollment Records will NOT be exported.");
                        NeedToExportToDb = false;
                    }
                }
                if (NeedToCreateImage)
                {
                    if (!Program.License.CreateImagesIsLicensed)
                    {
                        _log.LogEvent("\tImage creation is not licensed. Enrollment Record Images will NOT be created");
                        NeedToCreateImage = false;
                    }
                }
                // если выбрана печать, то информируем о начале печати
                if (NeedToShowOnScreen || NeedToPrintForm || NeedToCreateImage || NeedToExportToAscii)
                {
                    // If printing setup fails, this file is neither parsed nor finalized. In
                    // directory mode the next file is started directly instead.
                    if (!_prnt.SetTypeOfPrinting(NeedToShowOnScreen, NeedToPrintForm, NeedToCreateImage, false, NeedToExportToAscii, _printerNameAutoprocess))
                    {
                        if (UseDirectory)
                        {
                            ProcessFilesInEdiDirectory();
                        }
                        return;
                    }
                }

                //  экспорт в Excel
                if (NeedToExportToExcel)
                {
                    // The same registry test is repeated in Hndl_FinishParsing, which uses
                    // whichever Excel writer was created here.
                    if (Registry834.GetRegistryWrapper()["SpreadsheetFormatExport"] != null && Registry834.GetRegistryWrapper()["SpreadsheetFormatExport"].ToString() == "xlsold")
                    {
                        _printExcel834Old = new PrintExcel834_old { ShortFileName = ShortFileName };
                        _log.LogEvent("\tPayment Spread Sheet will be created");
                        // If the writer fails to initialize, Excel export is turned off, so the
                        // later Excel steps are skipped for this file.
                        if (!_printExcel834Old.Initialize())
                        {
                            NeedToExportToExcel = false;
                        }
                    }
                    else
                    {
                        _printExcel834 = new PrintExcel834 { ShortFileName = ShortFileName };
                        _log.LogEvent("\tPayment Spread Sheet will be created");
                        if (!_printExcel834.Initialize())
                        {
                            NeedToExportToExcel = false;
                        }
                    }                  
                }
                if (NeedToPrintForm)
                {
                    _log.LogEvent("\tEnrollment Records will be printed");
                }
                if (NeedToExportToAscii)
                {
                    _log.LogEvent("\tEnrollment Records will be exported to ASCII file");
                }

                if (NeedToExportToExcel)
                {
                    _log.LogEvent("\tEnrollment Records will be exported to Excel");
                }
                if (NeedToCreateImage)
                {
                    _log.LogEvent("\tEnrollment Record Images will be created");
                }
                if (NeedToExportToDb)
                {
                    _sqlExp = new SqlExport834();
                    _log.LogEvent("\tEnrollment Records will be exported");
                    // If the exporter fails to initialize, database export is turned off, but the
                    // _sqlExp instance is kept. EndWorkWithFile still finishes it and can still
                    // write the transmission log.
                    if (!_sqlExp.Initialize())
                    {
                        _log.LogEvent("\tNo Records will be exported");
                        NeedToExportToDb = false;
                    }
                }
                // StartTiming is called before parsing begins.
                StartTiming();
                // разбор файла
                if (!_stopFlag)
                {
                    // If every action was switched off above, the file is not parsed. It is still
                    // recorded as a successful load, then moved or deleted by EndWorkWithFile.
                    if (NeedToShowOnScreen || NeedToPrintForm || NeedToCreateImage || NeedToExportToExcel || NeedToExportToAscii || NeedToExportToDb)
                    {
                        _hndl.Parse(FileName);
                    }
                    else
                    {
                        _isLoadFile = true;
                        _errorMsg = string.Empty;
                        EndWorkWithFile();
                    }
                }
            }
            catch (ApplicationException ex)
            {
                // In screen mode the error is shown as a message; otherwise it only goes to the
                // log. In both cases the file is finalized as failed.
                if (NeedToShowOnScreen)
                {
                    _log.ErrorMessage(ex.Message);
                }
                else
                {
                    _log.LogEvent(ex.Message);
                }
                _isLoadFile = false;
                // A blank exception message does not overwrite _errorMsg.
                if (!string.IsNullOrWhiteSpace((ex.Message)))
                {
                    _errorMsg = ex.Message;
                }
                EndWorkWithFile();
            }
            catch (Exception ex)
            {
                _log.ErrorMessage(ex);
                _isLoadFile = false;
                if (!string.IsNullOrWhiteSpace((ex.Message)))
                {
                    _errorMsg = ex.Message;
                }
                EndWorkWithFile();
            }
        }

        /// <summary>
        /// Просмотр файла
        /// </summary>
        /// <param name="owner">родитель, то есть - основная форма</param>
        public static void ShowEdiEditor(IWin32Window owner, ref string fileName, ref string shortFileName)
        {
            // Opens the shared EDI editor with the 834 settings, help page and log. The file names
            // are passed by ref, so the editor can change them for the caller.
            EdiCommands.ShowEditor(owner, ref fileName, ref shortFileName, "Edi834", "ViewEDIFile.htm", Log834.GetLog());
        }

        private void Hndl_FinishParsing(object sender, EventArgs e)
        {
            int count = _hndl.m834Counter;

            if (NeedToExportToExcel)
            {
                // The list is null when no record reached the Excel step, so an empty list is
                // created to let the export run with zero rows.
                _hndl.lstEnrollment = _hndl.lstEnrollment ?? new List<DynamicArray>();
                if (Registry834.GetRegistryWrapper()["SpreadsheetFormatExport"] != null && Registry834.GetRegistryWrapper()["SpreadsheetFormatExport"].ToString() == "xlsold")
                {
                    for (int i = 0; i < _hndl.lstEnrollment.Count; i++)
                    {
                        DynamicArray item = _hndl.lstEnrollment[i];
                        // Each record is written with a 1-based row index (i + 1) and the
                        // transaction-set value StArray[1].
                        _printExcel834Old.Print(item, FileName, i + 1, _hndl.StArray[1]);
                    }

                    int paymentQntt = 0;
                    string trN = string.Empty;
                    foreach (DynamicArray itm in _hndl.lstEnrollment)
                    {
                        if (trN != itm.Value(3, 2).StringValue)
                        {
                            paymentQntt++;
                            trN = itm.Value(3, 2).StringValue ;
                        }
                    }       
                    _log.LogEvent("Claims have been exported");
                    _printExcel834Old.Finish();
                }
                else
                {
                    // A payment is counted each time the value at (3,2) differs from that of the
                    // previous record. For example, the values A, A, B, A give 3 payments.
                    _printExcel834.LstEnrollment = _hndl.lstEnrollment;
                    _printExcel834.Print(_hndl.lstEnrollment, FileName);
                    int paymentQntt = 0;
                    string trN = string.Empty;
                    foreach (DynamicArray itm in _hndl.lstEnrollment)
                    {
                        if (trN != itm.Value(3, 2).StringValue)
                        {
                            paymentQntt++;
                            trN = itm.Value(3, 2).StringValue;
                        }
                    }
                    _log.LogEvent("\t" + paymentQntt.ToString() + " Payments with " + _printExcel834.LstEnrollment.Count.ToString() + " claims have been exported");

                    _printExcel834.Finish();
                }
            }

            // The printer is finished here, and EndWorkWithFile finishes it again only if it is
            // still non-null.
            _prnt.Finish();
            if (!NeedToShowOnScreen && !_stopFlag)
            {
                // The record count is logged only for file processing that was not stopped.
                _log.LogEvent("\t" + count + " Records have been processed");
            }
            if (NeedToExportToDb && _sqlExp != null)
            {
                if(_sqlExp.RecordCount_834 > 0)
                {
                    _log.LogEvent("\t" + _sqlExp.RecordCount_834 + " Enrollment Records have been exported to database");
                }
            }
            // Reaching this point marks the file as loaded without error before it is finalized.
            _isLoadFile = true;
            _errorMsg = string.Empty;
            EndWorkWithFile();
        }
        private void EndWorkWithFile()
        {
            if (_prnt != null)
            {
                // _prnt is set to null after Finish, so any later call on this path skips the
                // printer.
                _prnt.Finish();
                _prnt = null;
            }
            if (EdiExchange.EdiExchangeIsUsed)
            {
                // This depends on ParseFile having created _hndl before any path that ends here.
                // _chk is null when Initialize could not create it.
                ProcessedFolder = EdiExchange.GetProcessedFileDirForTP(_hndl.TraidingPartnerID, "834", _chk?.Sql, "");
            }
            // After a stop, the file is left in place and its path is kept for the transmission
            // log, instead of being moved or deleted.
            if (_stopFlag)
            {
                // нужно переместить файл в папку Aborted - формирование ссылки
                _filePath = FileName;
            }
            else
            {
                DeleteOrRemoveFile();
            }

            // Presave transation to TransmissionProcessing
            if (_sqlExp != null && !_stopFlag)
            {
                if (EdiExchange.EdiExchangeIsUsed)
                {
                    if (_sqlExp.RecordIDs != null && !string.IsNullOrEmpty(_sqlExp.RecordIDs.StringValue))
                    {
                        _chk?.WriteProcessingInTransLog(_hndl.TraidingPartnerID, ShortFileName, "834", _sqlExp.RecordIDs.Field(1).StringValue, _sqlExp.RecordCount_834, "",
                                                   _StartDateTime, DateTime.Now, _hndl.EdiVersion, _isLoadFile, _filePath, _errorMsg, "");
                    }
                    else
                    {
                        _chk?.WriteProcessingInTransLog(_hndl.TraidingPartnerID, ShortFileName, "834", String.Empty, 0, "",
                                                   _StartDateTime, DateTime.Now, _hndl.EdiVersion, _isLoadFile, _filePath, _errorMsg, "");
                    }
                }
                _sqlExp.Finish();
                _sqlExp = null;
            }


            // если процесс остановлен
            if (_stopFlag)
            {
                // After a stop, FileIsReady is raised before the handler is disposed, and no
                // statistics are logged.
                InvokeFileIsReady(EventArgs.Empty);
                // закрытие
                if (_hndl != null)
                {
                    _hndl.Dispose();
                    _hndl = null;
                }
            }
            else
            {
                if (_hndl != null)
                {
                    if (!NeedToShowOnScreen)
                    {
                        _log.LogEvent("\tNumber of Records in File: " + _hndl.m834Counter);
                    }
                    // Statistics and timing are taken from the handler's record counter before the
                    // handler is disposed.
                    _log.ProcessingTimeResultInLog(_hndl.m834Counter, StartFileTime, false);
                    _log.StatsInLog(_hndl.m834Counter);
                    _hndl.Dispose();
                    _hndl = null;
                }
                InvokeFileIsReady(EventArgs.Empty);
                // информировать о конце обработки
                if (!NeedToShowOnScreen)
                {
                    _log.LogEvent("\tProcessing  ended at " + DateTime.Now);
                    _log.LogEvent("");
                }
                // если обработка по каталогу, то разобрать следующий файл
                if (UseDirectory)
                {
                    // Directory processing continues only when the file ended without a stop.
                    ProcessFilesInEdiDirectory();
                }
            }
        }

        private void Hndl_ClaimIsReady(object sender, EventArgs e)
        {
            // Listeners are notified of the parsed record before any output runs.
            InvokeRecordParsingIsReady(e);

            if (!_stopFlag && (NeedToShowOnScreen || NeedToCreateImage || NeedToExportToAscii || NeedToPrintForm))
            {
                bool printed = _prnt.Print(_hndl.mitemMember, _hndl.m834Counter, _hndl.StArray[1]);
                if (NeedToShowOnScreen && !printed)
                {
                    // In screen mode, a false result from Print stops the handler, so parsing ends
                    // after this record.
                    _hndl.Stop = true;
                }

            }
            // Excel Export
            if (NeedToExportToExcel)
            {
                // Only non-empty member arrays are collected. The list is created lazily on the
                // first one.
                if (_hndl.mitemMember != null && _hndl.mitemMember.Length() > 0)
                {
                    if (_hndl.lstEnrollment == null)
                    {
                        _hndl.lstEnrollment = new List<DynamicArray>();
                    }
                    _hndl.lstEnrollment.Add(_hndl.mitemMember);
                }
            }
            // экспорт в базу данных, 
            if (NeedToExportToDb && !_stopFlag && !_sqlExp.WriteSQLEnrollmentRecord(_hndl.mitemMember, _hndl.EdiVersion))
            {
                NeedToExportToDb = false;
            }
            // расчет времени обработки
            CalculateRecordTime();
            // The second notification tells listeners that this record's outputs are done.
            InvokeRecordPrintingIsReady(e);
        }
        public void CreateEdiFile(string query, string path, string tradingPartnerID, string MarketCode, string frequency)
        {
            // An empty query is rejected before any trading partner lookup or logging takes place.
            if (string.IsNullOrWhiteSpace(query))
            {
                _log.ErrorMessage("The query to database is empty. The EDI file will not be created!");
                return;
            }
            CreateEdi834 ediCreator = new CreateEdi834 { MarketCode = MarketCode };
            TradingPartnerUtility tpUtil = null;
            // The trading partner is looked up only when an ID is given and EDI exchange is used.
            // It must have the status "Approved" or "Test only".
            if (tradingPartnerID != "" && EdiExchange.EdiExchangeIsUsed)
            {

                if (!TradingPartner.GetTPUtilityFromID(tradingPartnerID, ref tpUtil, true))
                {
                    return;
                }
                if (tpUtil.Status != "Approved" && tpUtil.Status != "Test only")
                {
                    _log.ErrorMessage("The trading partner is not active");
                    return;
                }
            }
            LogUtil.NewLogItem();
            _log.LogEvent(Environment.NewLine + "Processing of '" + query + "' started at " + DateTime.Now + "; User: " + WindowsIdentity.GetCurrent().Name + Environment.NewLine);

            try
            {
                CompanySetup comp;
                CompanySetup.ReadCompany(Registry834.GetRegistryWrapper(), _log, out comp);
                // When initialization from the company setup fails, the method returns without
                // writing a file.
                if (!ediCreator.InitializeFromCommandLine(comp, ref tpUtil))
                {
                    return;
                }
                ediCreator._tradingPartner = tpUtil;
                ediCreator.CreateEdi(query, false);
                // Without a path, the file is written to a default location built from the company
                // file ID, the partner and the frequency. The out parameter returns the resulting
                // path for the send step.
                if (String.IsNullOrWhiteSpace(path))
                {
                    string fileID = "";
                    if (comp != null) fileID = comp.FileID;
                    ediCreator.WriteToDefaultFile(fileID, tradingPartnerID, comp, tpUtil, DateTime.Now, frequency, out path);
                }
                else
                {
                    // When CheckPath returns true, the method returns without writing the file.
                    if (TradingPartner.CheckPath(ref path, Registry834.GetRegistryWrapper().RegistryValue("OutboxDir"), "834", tradingPartnerID, tpUtil))
                    {
                        return;
                    }
                    ediCreator.WriteToFile(path);
                }
                // The file is sent automatically only when the partner uses FTP and its status is
                // not "Inactive".
                if (tpUtil.SendMethod == "FTP" && tpUtil.Status != "Inactive")
                {
                    ediCreator.SendToTP(path);
                }
            }
            catch (Exception ex)
            {
                _log.ErrorMessage(ex);
                return;
            }
        }
        /// <summary>
        /// Остановка процесса
        /// </summary>
        public override void Stop(bool auto = false)
        {
            // The stop flag is checked by ClaimIsReady, ParseFile and EndWorkWithFile. It is also
            // passed to the handler and the printer so that they stop their own work.
            _stopFlag = true;
            if (_hndl != null)
            {
                _hndl.Stop = true;
            }
            if (_prnt != null)
            {
                _prnt.Stop();
            }
            // The auto parameter only changes the log message.
            _log.LogEvent(auto ? "\tProcess was aborted." : "\tProcess was aborted by user.");
            _log.LogEvent("");
        }

        #endregion Methods
    }
}
