/*
 * Sends each enrollment record to one or more outputs: an on-screen preview, a printer, an image,
 * an ASCII file or a spreadsheet. Print834 runs the job: SetTypeOfPrinting creates and initializes
 * the requested outputs, Print is called once per record, Finish closes them and Stop asks them to
 * halt early. When the screen is requested, _typeOfPrinting becomes "Screen", and from then on
 * Print, Finish and Stop deal only with the preview. The registry value "OutputMode" records the
 * chosen mode, and "SpreadsheetFormatExport" decides which spreadsheet writer is used.
 */
using System;
using System.Windows.Forms;
using DynamicArrayNamespace;
using HIPAAUtilities;

namespace HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Holds one value together with the number of cells it spans and flags that mark it as the
    /// record-count cell or the file-name cell.
    /// </summary>
    public struct RowValue
    {
        public string Value;
        public int Cells;
        public bool IsCellRecordCount;
        public bool IsCellFileName;

        /// <summary>
        /// By default the value spans one cell and carries neither flag.
        /// </summary>
        public RowValue(
            string value,
            int cells = 1,
            bool cellIsRecordCount = false,
            bool cellIsFileName = false)
        {
            Value = value;
            Cells = cells;
            IsCellRecordCount = cellIsRecordCount;
            IsCellFileName = cellIsFileName;
        }
    }

    public class Print834
    {
        /// <summary>
        /// Stays "" unless the screen was requested, in which case it is "Screen". Print, Finish
        /// and Stop compare against it to choose between the preview and the other outputs.
        /// </summary>
        private string _typeOfPrinting;

        /// <summary>
        /// When it is non-empty, it replaces _shortFileName as the base name for the image,
        /// spreadsheet and ASCII outputs, and it is passed as imageFileName to their Print calls.
        /// </summary>
        public string ImageFileNameFromCommandLine;

        private string _shortFileName;
        public string ShortFileName { set => _shortFileName = value; }

        /// <summary>
        /// The other outputs stay null until SetTypeOfPrinting creates them, and they go back to
        /// null when initialization fails, when Print fails or after Finish.
        /// </summary>
        private readonly PrintScreen834 _prntScreen;
        private PrintPrinter834 _prntPrinter;
        private PrintImage834 _prntImage;
        private PrintAscii834 _prntAscii;
        private PrintExcel834 _prntExcel;
        private PrintExcel834_old _prntExcelOld;

        public Spreadsheet834 SpreadsheetFile => _prntExcel?.SpreadsheetFile;
        public Frm834PrintPreview PrintPreview => _prntScreen?.PrintPreview;

        /// <summary>
        /// The preview output exists only if LogUtil.FormIsVisible is true at this point, so screen
        /// mode cannot work without it.
        /// </summary>
        public Print834()
        {
            if (LogUtil.FormIsVisible)
            {
                _prntScreen = new PrintScreen834();
            }
        }

        /// <summary>
        /// Returns false when nothing usable was set up. For example, if only the printer is
        /// requested and its initialization fails, every output is null and the result is false.
        /// </summary>
        public bool SetTypeOfPrinting(
            bool needToShowOnScreen = false,
            bool needToPrintForm = false,
            bool needToCreateImage = false,
            bool needToExportToExcel = false,
            bool needToExportToAscii = false,
            string printerName = null)
        {
            // The printer is the one output that always uses _shortFileName; the file outputs use
            // this name.
            string image = string.IsNullOrEmpty(ImageFileNameFromCommandLine) ? _shortFileName : ImageFileNameFromCommandLine;

            _typeOfPrinting = "";
            if (needToShowOnScreen)
            {
                // _prntScreen exists only when LogUtil.FormIsVisible was true at construction, so
                // screen output needs a visible form; without it the method returns false below.
                _prntScreen?.Initialize();
                Registry834.GetRegistryWrapper()["OutputMode"]
                    = _typeOfPrinting = "Screen";
            }
            if (needToPrintForm)
            {
                _prntPrinter = new PrintPrinter834 { ShortFileName = _shortFileName };

                if (!_prntPrinter.Initialize(printerName)) _prntPrinter = null;
                else
                {
                    // When several outputs are requested, each successful one overwrites
                    // "OutputMode", so the last one wins: image over printer, printer over screen.
                    Registry834.GetRegistryWrapper()["OutputMode"] = "Printer";
                }
            }
            if (needToCreateImage)
            {
                _prntImage = new PrintImage834 { ShortFileName = image };
                if (!_prntImage.Initialize()) _prntImage = null;
                else
                {
                    Registry834.GetRegistryWrapper()["OutputMode"] = "Image";
                }
            }
            if (needToExportToExcel)
            {
                // Only the value "xlsold" selects the old spreadsheet writer; a missing key or any
                // other value selects PrintExcel834. Finish and Stop read this key again, so they
                // pick the same writer only if the value is unchanged.
                if (Registry834.GetRegistryWrapper()["SpreadsheetFormatExport"] != null && Registry834.GetRegistryWrapper()["SpreadsheetFormatExport"].ToString() == "xlsold")
                {
                    _prntExcelOld = new PrintExcel834_old { ShortFileName = image };
                    if (!_prntExcelOld.Initialize()) _prntExcelOld = null;
                }
                else
                {
                    _prntExcel = new PrintExcel834 { ShortFileName = image };
                    if (!_prntExcel.Initialize()) _prntExcel = null;
                }
            }
            if (needToExportToAscii)
            {
                _prntAscii = new PrintAscii834 { ShortFileName = image };
                if (!_prntAscii.Initialize()) _prntAscii = null;
            }
            // When the screen is requested, the result depends only on whether the preview exists.
            // Otherwise at least one output must have initialized.
            if (!needToShowOnScreen)
            {
                if (_prntPrinter == null
                    && _prntImage == null
                    && _prntExcel == null
                    && _prntExcelOld == null
                    && _prntAscii == null)
                    return false;
            }
            else if (_prntScreen == null) return false;

            return true;
        }

        /// <summary>
        /// Called once per record. In screen mode it returns false when the user cancels the
        /// preview. For the other outputs, a failure drops that output for the rest of the run, but
        /// the method still returns true. Any exception is logged and the method returns false.
        /// </summary>
        public bool Print(DynamicArray memberItem, int recordNumber, string transactionType)
        {
            Log834 log834 = Log834.GetLog();
            try
            {
                // In screen mode only the preview is used, even if other outputs were initialized
                // as well.
                if (_typeOfPrinting == "Screen")
                {
                    if (!_prntScreen.Print(memberItem, "", recordNumber, transactionType)) return false;
                }
                else
                {
                    if (_prntPrinter != null && !_prntPrinter.Print(memberItem, "", recordNumber, transactionType))
                        _prntPrinter = null;
                    if (_prntImage != null && !_prntImage.Print(memberItem, ImageFileNameFromCommandLine, recordNumber, transactionType))
                        _prntImage = null;
                    if (_prntAscii != null && !_prntAscii.Print(memberItem, ImageFileNameFromCommandLine, recordNumber, transactionType))
                        _prntAscii = null;
                }
            }
            catch (Exception e)
            {
                log834.ErrorMessage(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each output is finished and then set to null, so a second call does nothing. In screen
        /// mode nothing is finished.
        /// </summary>
        public void Finish()
        {
            if (_typeOfPrinting == "Screen") return;

            if (_prntPrinter != null)
            {
                _prntPrinter.Finish();
                _prntPrinter = null;
            }
            if (_prntImage != null)
            {
                _prntImage.Finish();
                _prntImage = null;
            }
            if (_prntAscii != null)
            {
                _prntAscii.Finish();
                _prntAscii = null;
            }
            if (Registry834.GetRegistryWrapper()["SpreadsheetFormatExport"] != null && Registry834.GetRegistryWrapper()["SpreadsheetFormatExport"].ToString() == "xlsold")
            {
                if (_prntExcelOld != null)
                {
                    _prntExcelOld.Finish();
                    _prntExcelOld = null;
                }
            }
            else if (_prntExcel != null)
            {
                _prntExcel.Finish();
                _prntExcel = null;
            }
        }

        /// <summary>
        /// Stop does not null any output, so Finish can still close them afterwards. In screen mode
        /// it closes the preview; the other outputs get their own Stop, which may just set
        /// StopFlag.
        /// </summary>
        public void Stop()
        {
            if (_typeOfPrinting == "Screen")
            {
                _prntScreen.Stop();
                return;
            }
            
            if (_prntPrinter != null)
            {
                _prntPrinter.Stop(); 
            }
            if (_prntImage != null)
            {
                _prntImage.Stop(); 
            }
            if (_prntAscii != null)
            {
                _prntAscii.Stop(); 
            }
            if (Registry834.GetRegistryWrapper()["SpreadsheetFormatExport"] != null && Registry834.GetRegistryWrapper()["SpreadsheetFormatExport"].ToString() == "xlsold")
            {
                if (_prntExcelOld != null)
                {
                    _prntExcelOld.Stop();
                }
            }
            else if (_prntExcel != null)
            {
                _prntExcel.Stop();
            }
        }
    }

    /// <summary>
    /// An output is used in this order: Initialize first, then Print for each record, where false
    /// means failure, then Finish. Stop sets StopFlag, which the Print implementations check before
    /// doing any work.
    /// </summary>
    public abstract class PrintVariant834
    {
        protected DynamicArray _memberItem;
        protected string _outputDir;
        protected string _shortFileName;
        protected bool StopFlag;

        public abstract bool Initialize();
        /// <summary>
        /// Вывод
        /// </summary>
        public abstract bool Print(DynamicArray memberItem, string imageFileName, int recordNumber, string transactionType);
        public abstract void Finish();
		
		public string ShortFileName { set => _shortFileName = value; }
        public virtual void Stop()
        {
            StopFlag = true;
        }
    }

    public abstract class PrintScreenOrPrinter834 : PrintVariant834
    {   
        /// <summary>
        /// A new form is created in each Print call, so no drawing state carries over from one
        /// record to the next.
        /// </summary>
        protected EnrollmentForm form;
        public System.Drawing.Printing.PrinterSettings DefaultPrinterSettings { get; set; }
        public System.Drawing.Printing.PageSettings DefaultPageSettings { get; set; }
        
        /// <summary>
        /// Picks the printer in this order: the explicit name, else the registry "PrinterName",
        /// else the system default. If the chosen printer is not valid, it falls back to the
        /// default. Pages are set to portrait Letter, 850 by 1100 hundredths of an inch, which is
        /// 8.5 by 11 inches.
        /// </summary>
        protected void InitializePrinterSettings(string printerNameAutoprocess = null)
        {
            DefaultPrinterSettings = new System.Drawing.Printing.PrinterSettings();
            string printerNameDefault = DefaultPrinterSettings.PrinterName;
            Registry834 RegHIPAA = Registry834.GetRegistryWrapper();
            if (string.IsNullOrEmpty(printerNameAutoprocess))
            {
                if (RegHIPAA["PrinterName"] != null)
                    DefaultPrinterSettings.PrinterName = RegHIPAA["PrinterName"].ToString();
            }
            else
            {
                DefaultPrinterSettings.PrinterName = printerNameAutoprocess;
            }

            if (!DefaultPrinterSettings.IsValid) DefaultPrinterSettings.PrinterName = printerNameDefault;

            DefaultPageSettings = new System.Drawing.Printing.PageSettings(DefaultPrinterSettings) { Landscape = false, 
                PaperSize = new System.Drawing.Printing.PaperSize("Letter", 850, 1100) };
        }

        /// <summary>
        /// Runs for each page: the form draws onto that page's Graphics. PrintForm returns true
        /// once the record is fully drawn, so HasMorePages is its negation and the event fires
        /// again until the record is done.
        /// </summary>
        protected void DocToPrint_PrintPage(object sender,
                            System.Drawing.Printing.PrintPageEventArgs e)
        {
            form.SetGraphics(e.Graphics);
            e.HasMorePages = !form.PrintForm(_memberItem);
        }

    }

    public class PrintScreen834 : PrintScreenOrPrinter834
    {
        public Frm834PrintPreview PrintPreview;
        public PrintScreen834()
        {
            // The preview shows a Next button, and it is reused for every record.
            PrintPreview = new Frm834PrintPreview
            {
                ShowNextButton = true
            };
        }

        /// <summary>
        /// Resets StopFlag so that a new run can follow an earlier stop.
        /// </summary>
        public override bool Initialize()
        {
            StopFlag = false; 
            InitializePrinterSettings();
            return true;
        }

        public override bool Print(DynamicArray memberItem, string imageFileName, int recordNumber, string transactionType)
        {
            // A stopped output returns true, so the caller does not take the stop as a failure.
            if (StopFlag)
            {
                return true; 
            }
            form = new EnrollmentForm();
            _memberItem = memberItem;
            System.Drawing.Printing.PrintDocument pd =
                new System.Drawing.Printing.PrintDocument
                {
                    PrinterSettings = DefaultPrinterSettings,
                    DefaultPageSettings = DefaultPageSettings
                };
            pd.PrintPage += DocToPrint_PrintPage;
            PrintPreview.Document = pd;

            // This check runs again just before the modal dialog, so a stop requested by then
            // skips the preview.
            if (StopFlag)
            {
                return true; 
            }

            // Brings the preview to the front. ShowDialog blocks until it closes, and a Cancel
            // result goes back through Print834.Print as false.
            ApiUtil.SetForegroundWindow(PrintPreview.Handle);
            if (PrintPreview.ShowDialog() == DialogResult.Cancel) return false;

            return true;
        }

        public override void Finish()
        {
        }

        public override void Stop()
        {
            StopFlag = true;

            // Closes the preview only if it is showing, so calling Stop with no dialog open just
            // sets the flag.
            if (PrintPreview.Visible) PrintPreview.Close();
        }
    }

    public class PrintPrinter834 : PrintScreenOrPrinter834
    {
        /// <summary>
        /// One controller is created per initialization and reused for every record.
        /// StandardPrintController prints without the progress dialog that WinForms shows by
        /// default.
        /// </summary>
        private System.Drawing.Printing.StandardPrintController _standardPrintController;

        public override bool Initialize()
        { 
            StopFlag = false; 
            InitializePrinterSettings();
            _standardPrintController = new System.Drawing.Printing.StandardPrintController();
            return true;
        }
        /// <summary>
        /// The overload Print834 uses; a null or empty name falls back to the registry printer or
        /// the default.
        /// </summary>
        public bool Initialize(string printerName)
        {
            StopFlag = false; 
            InitializePrinterSettings(printerName);
            _standardPrintController = new System.Drawing.Printing.StandardPrintController();
            return true;
        }

        public override bool Print(DynamicArray memberItem, string imageFileName, int recordNumber, string transactionType)
        {
            try
            {
                // Once Stop has been called, no more records are printed, but each call still
                // reports success.
                if (StopFlag)
                {
                    return true; 
                }

                form = new EnrollmentForm();
                _memberItem = memberItem;
                System.Drawing.Printing.PrintDocument pd =
                    new System.Drawing.Printing.PrintDocument
                    {
                        PrinterSettings = DefaultPrinterSettings,
                        DefaultPageSettings = DefaultPageSettings
                    };
                pd.PrintPage += DocToPrint_PrintPage;
                pd.PrintController = _standardPrintController;
                // Names the spooled job, for example "claims" with record 7 gives "claims_Enr7".
                pd.DocumentName = _shortFileName + "_Enr" + recordNumber;
                // Renders every page through DocToPrint_PrintPage before returning.
                pd.Print();
            }
            catch (Exception e)
            {
                // The error is logged, and returning false makes Print834 drop the printer for the
                // rest of the run.
                Log834.GetLog().ErrorMessage(e);
                return false;
            }
            return true;
        }

        public override void Finish()
        {
        }
    }
}
