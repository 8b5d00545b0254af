// Stand-in for the outside HIPAAUtilities form printer: the drawing surface of the enrollment
// form, in millimetres, over a printer or screen Graphics or a PDFsharp page.
using System;
using System.Drawing;
using PdfSharp.Drawing;

namespace HIPAAUtilities
{
    public class PrintForms
    {
        protected FormSurface oPrinter;
        protected Brush PaintBrush;
        protected Pen DrawPen;

        public PrintForms(RegistryUtil reg, LogUtil log)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public PrintForms(Graphics g, RegistryUtil reg, LogUtil log)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public PrintForms(XGraphics g, RegistryUtil reg, LogUtil log)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public void SetGraphics(Graphics g)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public void SetGraphics(XGraphics g)
        {
            throw new NotImplementedException("issue: [forms]");
        }
    }

    /// <summary>
    /// Draws text and rectangles, given in millimetres, on the current target.
    /// </summary>
    public class FormSurface
    {
        public void DrawString(string text, Font font, Brush brush, float x, float y)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public void DrawRectangle(Pen pen, float x, float y, float width, float height)
        {
            throw new NotImplementedException("issue: [forms]");
        }
    }
}
