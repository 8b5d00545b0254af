using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace HIPAAEnrollmentMaster
{
    /// <summary>
    /// Shows one member's form on screen.
    /// </summary>
    public class Frm834PrintPreview : Form
    {
        public bool ShowNextButton
        {
            set => throw new NotImplementedException("issue: [forms]");
        }

        public PrintDocument Document
        {
            get => throw new NotImplementedException("issue: [forms]");
            set => throw new NotImplementedException("issue: [forms]");
        }
    }
}
