/*
 * Renders each member's enrollment form into PDF pages with PdfSharp, either as one document per
 * member or as one shared document for the whole run. In per-member mode, each Print call creates,
 * fills, saves and disposes its own document. In single-file mode, Print only adds pages to the
 * shared document and Finish saves it once. In both modes the folder and file name are written
 * back into the member record. The compression choice read in Initialize is applied at every save.
 */
using DynamicArrayNamespace;
using HIPAAEnrollmentMaster.Code;
using HIPAAEnrollmentMaster.Controller;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;

namespace HIPAAEnrollmentMaster.Classes
{
    public class PrintPdf834 : PrintTiffOrPdf834
    {
        private PdfDocument _pdfFDocument;
        /// <summary>
        /// Read once in Initialize; it stays false when the UsePdfCompression key is absent.
        /// </summary>
        private bool _useCompression;

        public PrintPdf834()
        {
            _imageFormat = "PDF";
        }

        public override bool Initialize()
        {
            var ret = base.Initialize();
            if (ret)
            {
                var reg = Registry834.GetRegistryWrapper();
                // Set compression off
                _useCompression = false;
                if (reg["UsePdfCompression"] != null)
                {
                    _useCompression = Convert.ToBoolean(reg["UsePdfCompression"]);
                }
            }
            return ret;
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

                // A new form for each member, so no form object from the previous member is
                // reused.
                form = new EnrollmentForm();

                if (!OneFile)
                {
                    // Each member gets its own name, for example 'batch.pdf', or 'batch_1.pdf'
                    // when that file already exists.
                    _imageFileName = GenerateImageFileName() + "." + _imageFormat.ToLower();
                    _pdfFDocument = new PdfDocument();
                }
                else if (_pdfFDocument == null)
                {
                    // In single-file mode the document is created for the first member only and is
                    // shared by all later calls.
                    _pdfFDocument = new PdfDocument();
                }

                DocToPrint_PrintInPDF();

                if (!OneFile)
                {
                    _pdfFDocument.Options.CompressContentStreams = _useCompression;
                    _pdfFDocument.Save(_outputDir + _imageFileName);
                    // Disposed right after saving; the next call creates a new document.
                    _pdfFDocument.Dispose();

                    Log834.GetLog().LogEvent("\tThe file '" + _outputDir + _imageFileName + "' has been created");
                }

                // The image folder, without its trailing backslash, and the file name are written
                // back into the member record for later steps.
                memberItem.Value((int)EnrollmentDetail.IMAGE, (int)GenericImageElements.PATH).StringValue = _outputDir.TrimEnd('\\');
                memberItem.Value((int)EnrollmentDetail.IMAGE, (int)GenericImageElements.NAME).StringValue = _imageFileName;
            }
            catch (Exception exc)
            {
                // A per-member document that could not be saved is released here.
                if (!OneFile)
                {
                    _pdfFDocument?.Dispose();
                }
                Log834.GetLog().ErrorMessage(exc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds one page per call and calls itself again while PrintForm returns false, which means
        /// the form has more to draw; a three-page form adds three pages through three nested
        /// calls.
        /// </summary>
        private void DocToPrint_PrintInPDF()
        {
            // if "Stop Creating Enrollment Files" then don't continue processing
            if (StopFlag)
            {
                return;
            }

            // Pages are appended to _pdfFDocument, so in single-file mode they follow the previous
            // member's pages.
            var pageGraphics = XGraphics.FromPdfPage(_pdfFDocument.AddPage());

            form.SetGraphics(pageGraphics);
            if (!form.PrintForm(_memberItem))
            {
                DocToPrint_PrintInPDF();
            }
        }

        public override void Finish()
        {
            // A run that printed no member has no document, and no file is written.
            if (OneFile && _pdfFDocument != null)
            {
                _pdfFDocument.Options.CompressContentStreams = _useCompression;
                // In single-file mode _imageFileName was fixed in Initialize, so the whole run is
                // saved to that one file.
                _pdfFDocument.Save(_outputDir + _imageFileName);
                _pdfFDocument.Dispose();

                Log834.GetLog().LogEvent("\tThe file '" + _outputDir + _imageFileName + "' has been created");
            }
        }
    }
}
