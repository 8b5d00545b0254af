using System.Windows.Forms;

namespace HIPAAEnrollmentMaster
{
    /// <summary>
    /// The main window.
    /// </summary>
    public class Frm834Main : Form
    {
        public Frm834Main()
        {
            Text = "HIPAA Enrollment Master";
        }
    }
}
