/*
 * Renders each member's enrollment form as bitmap pages added to a TIFF file through TiffUtil. In
 * per-member mode, Print opens a new file, draws every page into it and closes it. In single-file
 * mode, each Print opens the run's one file, passing false instead of true, and Finish closes it.
 * Each page is drawn on a bitmap from NewImage, saved, then disposed. On success the image folder
 * and name are written back into the member record.
 */
using System;
using System.Drawing;
using DynamicArrayNamespace;
using HIPAAEnrollmentMaster.Code;
using HIPAAUtilities;

namespace HIPAAEnrollmentMaster.Classes
{
    public class PrintTiff834 : PrintTiffOrPdf834
    {
        /// <summary>
        /// Built in the constructor from the shared registry wrapper, and initialized only after
        /// the base Initialize has set up the folder and name.
        /// </summary>
        private readonly TiffUtil _tiff;

        public PrintTiff834()
        {
            // The extension therefore becomes '.tif', although the setting value that selects this
            // printer is 'TIFF'.
            _imageFormat = "TIF";
            _tiff = new TiffUtil(Registry834.GetRegistryWrapper());
        }

        /// <summary>
        /// Each call renders one page. PrintForm returning false means more is left, so it repeats;
        /// errors are logged and give false.
        /// </summary>
        private bool PrintInTiff()
        {
            var log = Log834.GetLog();
            Bitmap bmp = null;

            try
            {
                var ret = true;

                bmp = _tiff.NewImage();
                //  Obtain Graphics Object from image file
                using (var gInitial = Graphics.FromImage(bmp))
                {
                    // The form's drawing coordinates are taken as millimetres.
                    gInitial.PageUnit = GraphicsUnit.Millimeter;
                    form.SetGraphics(gInitial);
                    ret = form.PrintForm(_memberItem);
                }

                // if "Stop Creating Enrollment Files" then don't continue processing
                if (StopFlag)
                {
                    // When a stop was requested during drawing, the page is discarded instead of
                    // saved.
                    bmp.Dispose();
                    return true;
                }

                if (_tiff != null)
                {
                    _tiff.SavePageToTiff(bmp);
                }
                bmp.Dispose();

                if (!ret)
                {
                    // The result of the recursive call is returned, so an error on a later page
                    // fails the whole member.
                    return PrintInTiff();
                }
            }
            catch (Exception exc)
            {
                bmp?.Dispose();
                log.ErrorMessage(exc);
                return false;
            }
            return true;
        }

        public override bool Initialize()
        {
            if (!base.Initialize())
            {
                return false;
            }
            try
            {
                _tiff.Initialize();
                return true;
            }
            catch (Exception exc)
            {
                Log834.GetLog().ErrorMessage(exc);
                return false;
            }
        }

        public override bool Print(DynamicArray memberItem, string imageFileName, int recordNumber, string transactionType)
        {
            try
            {
                if (StopFlag)
                {
                    return true;
                }
                _memberItem = memberItem;

                form = new EnrollmentForm();

                if (!OneFile)
                {
                    _imageFileName = GenerateImageFileName() + "." + _imageFormat.ToLower();

                    // The file is opened with true here; single-file mode passes false for the
                    // same argument.
                    if (!_tiff.OpenFileTiff(_outputDir + _imageFileName, true, Log834.GetLog()))
                    {
                        Log834.GetLog().ErrorMessage("Can't create file " + _imageFileName);
                        return false;
                    }
                    var printed = PrintInTiff();
                    // The file is closed whether or not printing succeeded, and only then is a
                    // failure returned.
                    _tiff.CloseFileTiff();
                    if (!printed)
                    {
                        return false;
                    }
                }
                else
                {
                    // The name fixed in Initialize is used for every member, so all pages go to
                    // one file.
                    if (!_tiff.OpenFileTiff(_outputDir + _imageFileName, false, Log834.GetLog()))
                    {
                        return false;
                    }
                    if (!PrintInTiff())
                    {
                        return false;
                    }
                }

                memberItem.Value((int)EnrollmentDetail.IMAGE, (int)GenericImageElements.PATH).StringValue = _outputDir.TrimEnd('\\');
                memberItem.Value((int)EnrollmentDetail.IMAGE, (int)GenericImageElements.NAME).StringValue = _imageFileName;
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
            // A garbage collection is forced at the end of every run, in both modes.
            GC.Collect();

            // Per-member files were already closed in Print, so only the shared file is closed
            // here.
            if (!OneFile)
            {
                return;
            }
            _tiff.CloseFileTiff();
        }
    }
}
