// Stand-in for the outside HIPAAUtilities string helpers: X12 date and time display, number,
// phone, SSN and ZIP formats, file names and combo-box lookups.
using System;
using System.Globalization;
using System.Windows.Forms;

namespace HIPAAUtilities
{
    public static class StringFunc
    {
        public static CultureInfo EngCulture
        {
            get { throw new NotImplementedException("issue: [ascii]"); }
        }

        public static string DateFormat(string value, string format)
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        public static string Format(string value, string mask)
        {
            throw new NotImplementedException("issue: [create834]");
        }

        public static string FormatC(string value)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public static string Phone(string value)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public static string SSN(string value)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public static string Zip(string value)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public static string NumberFormat(string value)
        {
            throw new NotImplementedException("issue: [create834]");
        }

        public static int GetComboBoxIndex(string code, ComboBox comboBox)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static string MakeValidFileName(this string name)
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        public static int WeekNumber(this DateTime date)
        {
            throw new NotImplementedException("issue: [forms]");
        }
    }
}
