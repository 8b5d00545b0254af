/*
 * Hands image output to a TIFF or PDF printer chosen from the ImageFormat setting. Initialize
 * picks that inner printer, passes on the short file name and then initializes it. Print and
 * Finish only forward to it, so Initialize must succeed before either is called. Print adds its
 * own StopFlag check and turns any exception into a logged false.
 */
using System;
using DynamicArrayNamespace;

namespace HIPAAEnrollmentMaster.Classes
{
    class PrintImage834 : PrintVariant834
    {
        /// <summary>
        /// Holds the raw setting value; only 'TIFF' and 'PDF' are accepted, and the match is
        /// case-sensitive.
        /// </summary>
        protected string _imageFormat;
        private PrintTiffOrPdf834 _prntImage;

        private bool InitializeImageSettings()
        {
            try
            {
                var reg = Registry834.GetRegistryWrapper();
                _imageFormat = "";
                if (reg["ImageFormat"] != null)
                {
                    _imageFormat = (string)reg["ImageFormat"];
                }

                // A missing key leaves the empty string set above, so an absent key and an empty
                // value both end here.
                if (_imageFormat == string.Empty)
                {
                    Log834.GetLog().ErrorMessage("Image format is not set!");
                    return false;
                }

                switch (_imageFormat)
                {
                    case "TIFF":
                        // The short file name is given at creation, before the inner printer's
                        // Initialize runs.
                        _prntImage = new PrintTiff834 { ShortFileName = _shortFileName };
                        break;
                    case "PDF":
                        _prntImage = new PrintPdf834 { ShortFileName = _shortFileName };
                        break;
                    default:
                        Log834.GetLog().ErrorMessage("Image format is not set!");
                        return false;
                }
                return true;
            }
            catch
            {
                // Any exception, such as one from reading the setting, becomes false without being
                // logged.
                return false;
            }
        }

        public override bool Initialize()
        {
            // Initialize image settings
            if (!InitializeImageSettings())
            {
                return false;
            }

            // Initialize image printer
            if (!_prntImage.Initialize())
            {
                return false;
            }
            return true;
        }

        public override bool Print(DynamicArray memberItem, string imageFileName, int recordNumber, string transactionType)
        {
            try
            {
                // if "Stop Creating Enrollment Files" then don't continue processing
                if (StopFlag)
                {
                    return true;
                }

                // The inner printer's failure is passed on, so the caller drops the image output.
                if (!_prntImage.Print(memberItem, imageFileName, recordNumber, transactionType))
                {
                    return false;
                }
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
            // This forwards every time; the inner printer decides whether anything is saved or
            // closed.
            _prntImage.Finish();
        }
    }
}
