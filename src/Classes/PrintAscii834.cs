/*
 * Writes each member record as one line of a text file, in the folder read from the ASCIIFiles
 * setting. Initialize must run first: it normalizes that folder, picks a .txt name that is not yet
 * taken and opens the writer. Print then appends one record per call unless StopFlag is set, and
 * Finish logs the file only if it exists on disk. Failures are logged and returned as false
 * instead of being thrown.
 */
using System;
using System.IO;
using DynamicArrayNamespace;
using HIPAABase;
using HIPAAUtilities;

namespace HIPAAEnrollmentMaster.Classes
{
    public class PrintAscii834 : PrintVariant834
    {
        /// <summary>
        /// Opened by Initialize and used by every Print call; it is not set when Initialize fails
        /// before the writer is created.
        /// </summary>
        private Ascii834 _asciiFile;
        /// <summary>
        /// The full path is kept so that Finish can check that the file exists.
        /// </summary>
        private string _asciiFileName;

        public override bool Initialize()
        {
            StopFlag = false;
            var reg = Registry834.GetRegistryWrapper();
            var log = Log834.GetLog();

            if (reg["ASCIIFiles"] != null)
            {
                _outputDir = (string) reg["ASCIIFiles"];
            }

            if (string.IsNullOrEmpty(_outputDir))
            {
                log.ErrorMessage("You need to determine the directory where the ASCII file will be saved!");
                return false;
            }

            // Open file to write
            try
            {
                // The trailing backslash is dropped so that Directory.Exists and CreateDirectory
                // get a plain path, and exactly one backslash is added back once the folder
                // exists.
                if (_outputDir.EndsWith("\\"))
                {
                    _outputDir = _outputDir.Substring(0, _outputDir.Length - 1);
                }

                if (!Directory.Exists(_outputDir))
                {
                    Directory.CreateDirectory(_outputDir);
                }

                _outputDir = _outputDir + "\\";

                var strFileName = _shortFileName;
                // Only the last extension is cut, so 'in.x12.edi' becomes 'in.x12'; a name
                // starting with a dot (iPoint 0) keeps it.
                var iPoint = strFileName.LastIndexOf('.');
                if (iPoint > 0)
                {
                    strFileName = strFileName.Substring(0, iPoint);
                }

                // This avoids overwriting: if 'batch.txt' exists the loop tries 'batch_1.txt',
                // then 'batch_2.txt', and so on.
                var count = 1;
                var fileTemplate = strFileName;
                while (File.Exists(_outputDir + strFileName + ".txt"))
                {
                    strFileName = fileTemplate + "_" + count;
                    count++;
                }

                // A blank name throws nothing here; it is logged and Initialize fails.
                if (strFileName == string.Empty)
                {
                    log.ErrorMessage("Ascii File Name is not set!");
                    return false;
                }

                strFileName = strFileName.MakeValidFileName();
                strFileName += ".txt";

                _asciiFile = new Ascii834(_outputDir + strFileName);
                _asciiFileName = _outputDir + strFileName;
            }
            catch (Exception exc)
            {
                log.ErrorMessage(exc);
                return false;
            }

            return true;
        }

        /// <summary>
        /// imageFileName, recordNumber and transactionType are unused here; only the member record
        /// is written.
        /// </summary>
        public override bool Print(DynamicArray memberItem, string imageFileName, int recordNumber, string transactionType)
        {
            // if "Stop Creating Enrollment Files" then don't continue processing
            if (StopFlag)
            {
                // A stop request is reported as success, not as a failure.
                return true;
            }

            try
            {
                _asciiFile.WriteLine(memberItem);
            }
            catch (Exception exc)
            {
                Log834.GetLog().ErrorMessage(exc);
                return false;
            }
            return true;
        }

        public override void Finish()
        {
            // File.Exists is false for a null path, so a run whose Initialize never set the name
            // logs nothing.
            if (File.Exists(_asciiFileName))
            {
                Log834.GetLog().LogEvent("\tThe file '" + _asciiFileName + "' has been created");
            }
        }
    }
}
