/*
 * Shared setup for the TIFF and PDF printers. It reads whether output goes to one file for the run
 * or one file per member, builds the output folder from the settings, and creates file names that
 * do not overwrite existing files. Subclasses set _imageFormat in their constructors because
 * naming uses it as the extension. Initialize must run before a subclass's Print, since it sets
 * OneFile, _outputDir and, in single-file mode, _imageFileName. Name numbering is carried across
 * calls in _fileCount and _previousPath.
 */
using System;
using System.IO;
using System.Threading;
using DynamicArrayNamespace;
using HIPAAEnrollmentMaster.Code;
using HIPAAUtilities;

namespace HIPAAEnrollmentMaster.Classes
{
    public abstract class PrintTiffOrPdf834 : PrintVariant834
    {
        /// <summary>
        /// Set in Initialize; when true, the subclass writes every member into the one file named
        /// there, otherwise it names a new file for each member.
        /// </summary>
        protected bool OneFile;

        protected string _imageFormat;
        protected string _imageFileName;
        protected EnrollmentForm form;
        /// <summary>
        /// The last suffix used for _previousPath; the next search for a free name continues from
        /// it.
        /// </summary>
        int _fileCount;
        /// <summary>
        /// Folder plus base name from the last generated name; when this changes, _fileCount
        /// restarts at 0.
        /// </summary>
        string _previousPath;

        public override bool Initialize()
        {
            StopFlag = false;
            var reg = Registry834.GetRegistryWrapper();
            try
            {
                // Convert.ToBoolean(null) is false, so a missing MultiImageFile key means one
                // shared file.
                OneFile = !Convert.ToBoolean(reg["MultiImageFile"]);
                if (!FolderOptions())
                {
                    return false;
                }
                // The name is chosen after FolderOptions, so the check for existing files runs in
                // the final dated folder.
                if (OneFile)
                {
                    _imageFileName = GenerateImageFileName() + "." + _imageFormat.ToLower();
                }
            }
            catch (Exception exc)
            {
                Log834.GetLog().ErrorMessage(exc);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds _outputDir from ImageFiles and the ImageFolder option, creating each missing
        /// level, and leaves it ending in one backslash. For example, base F with 'Day' becomes
        /// F\&lt;year&gt;\&lt;yyyyMMdd&gt;\.
        /// </summary>
        protected bool FolderOptions()
        {
            var reg = Registry834.GetRegistryWrapper();
            try
            {
                if (reg["ImageFiles"] != null)
                {
                    _outputDir = (string)reg["ImageFiles"];
                }

                if (string.IsNullOrEmpty(_outputDir))
                {
                    Log834.GetLog().ErrorMessage("Output folder for images is not set!");
                    return false;
                }

                if (_outputDir.EndsWith("\\"))
                {
                    _outputDir = _outputDir.Substring(0, _outputDir.Length - 1);
                }

                if (!Directory.Exists(_outputDir))
                {
                    Directory.CreateDirectory(_outputDir);
                }

                // If option is selected, create dirs
                var dt = DateTime.Now;
                // Any non-empty ImageFolder adds a year level; a value other than Week, Day or
                // MonthDay stops there, giving F\<year>\.
                if (reg["ImageFolder"] != null && (string)reg["ImageFolder"] != "")
                {
                    _outputDir = _outputDir + "\\" + dt.Year;
                    if (!Directory.Exists(_outputDir))
                    {
                        Directory.CreateDirectory(_outputDir);
                    }

                    switch ((string)reg["ImageFolder"])
                    {
                        case "Week":
                            _outputDir = _outputDir + "\\" + dt.WeekNumber();
                            if (!Directory.Exists(_outputDir))
                            {
                                Directory.CreateDirectory(_outputDir);
                            }
                            break;
                        case "Day":
                            _outputDir = _outputDir + "\\" + dt.ToString("yyyyMMdd");
                            if (!Directory.Exists(_outputDir))
                            {
                                Directory.CreateDirectory(_outputDir);
                            }
                            break;
                        case "MonthDay":
                            // MonthDay adds two levels, the full month name in the current culture
                            // and then the day without padding, for example F\<year>\<month
                            // name>\7\.
                            _outputDir = _outputDir + "\\" + dt.ToString("MMMM");
                            if (!Directory.Exists(_outputDir))
                            {
                                Directory.CreateDirectory(_outputDir);
                            }
                            _outputDir = _outputDir + "\\" + dt.Day;
                            if (!Directory.Exists(_outputDir))
                            {
                                Directory.CreateDirectory(_outputDir);
                            }
                            break;
                    }
                }

                _outputDir += "\\";
                return true;
            }
            catch (ThreadAbortException)
            {
                // ThreadAbortException is rethrown as is; any other failure becomes one generic
                // exception, which Initialize catches and logs.
                throw;
            }
            catch
            {
                throw new Exception("Output directory for images is not set!");
            }
        }

        /// <summary>
        /// With no argument the name comes from _shortFileName in the current output folder. A full
        /// path instead resets _outputDir to that path's folder, with its trailing backslash.
        /// </summary>
        protected string GenerateImageFileName(string strFileName = "")
        {
            if (strFileName == string.Empty)
            {
                strFileName = _shortFileName;
                var iPoint = strFileName.LastIndexOf('.');
                if (iPoint > 0)
                {
                    strFileName = strFileName.Substring(0, iPoint); //To avoid the use of ".",
                }                                               //which are Impossible to be included into Enrollment File Name.

                // To avoid having invalid characters in the filename
                strFileName = strFileName.MakeValidFileName();

                var fileTemplate = strFileName;

                // Example: the first call finds 'batch.tif' and 'batch_1.tif' taken, returns
                // 'batch_2' and stores 2. The next call tries 'batch', then goes straight to
                // 'batch_3'.
                if (_previousPath != _outputDir + fileTemplate)
                {
                    _fileCount = 0;
                }

                var tempCount = _fileCount;
                while (File.Exists(_outputDir + strFileName + "." + _imageFormat.ToLower()))
                {
                    tempCount++;
                    strFileName = fileTemplate + "_" + tempCount;
                }

                // A blank result throws, and the caller's catch logs it.
                if (strFileName == "")
                {
                    throw new Exception("The Image File Name is blank.");
                }
                _previousPath = _outputDir + fileTemplate;
                _fileCount = tempCount;
            }
            else
            {
                // The last backslash separates the folder from the file; the argument must contain
                // one, because Substring(0, -1) throws.
                var xi = strFileName.LastIndexOf('\\');
                _outputDir = strFileName.Substring(0, xi) + "\\";
                strFileName = strFileName.Substring(xi + 1);

                var iPoint = strFileName.LastIndexOf('.');
                if (iPoint > 0)
                {
                    strFileName = strFileName.Substring(0, iPoint); //To avoid the use of ".",
                }                                               //which are Impossible to be included into Enrollment File Name.

                // To avoid having invalid characters in the filename
                strFileName = strFileName.MakeValidFileName();

                // From here the naming works as in the branch above, but in the folder taken from
                // the argument.
                var fileTemplate = strFileName;

                if (_previousPath != _outputDir + fileTemplate)
                {
                    _fileCount = 0;
                }

                var tempCount = _fileCount;
                while (File.Exists(_outputDir + strFileName + "." + _imageFormat.ToLower()))
                {
                    tempCount++;
                    strFileName = fileTemplate + "_" + tempCount.ToString();
                }

                _previousPath = _outputDir + fileTemplate;
                _fileCount = tempCount;
            }

            return strFileName;
        }
    }
}
