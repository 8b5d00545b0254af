// Stand-in for the outside HIPAAUtilities string helpers: X12 date and time display, number,
// phone, SSN and ZIP formats, file names and combo-box lookups.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace HIPAAUtilities
{
    public static class StringFunc
    {
        private static readonly CultureInfo _engCulture = CreateEngCulture();

        /// <summary>
        /// An English culture with '/' as the date and ':' as the time separator.
        /// </summary>
        public static CultureInfo EngCulture => _engCulture;

        private static CultureInfo CreateEngCulture()
        {
            CultureInfo culture = (CultureInfo)CultureInfo.GetCultureInfo("en-US").Clone();
            culture.DateTimeFormat.DateSeparator = "/";
            culture.DateTimeFormat.TimeSeparator = ":";
            return culture;
        }

        /// <summary>
        /// Turns an X12 date or time into display text: D8 (CCYYMMDD) and D6 (YYMMDD) give
        /// MM/dd/yyyy, RD8 (CCYYMMDD-CCYYMMDD) gives "MM/dd/yyyy-MM/dd/yyyy", DT (CCYYMMDDHHMM)
        /// gives "MM/dd/yyyy HH:mm" and TM (HHMM[SS]) gives HH:mm[:ss]. A value that does not fit
        /// its format is returned as it is.
        /// </summary>
        public static string DateFormat(string value, string format)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "";
            }
            value = value.Trim();
            switch ((format ?? "").Trim().ToUpperInvariant())
            {
                case "D8":
                    return Reformat(value, "yyyyMMdd", "MM/dd/yyyy");
                case "D6":
                    return Reformat(value, "yyMMdd", "MM/dd/yyyy");
                case "RD8":
                    string[] range = value.Split('-');
                    if (range.Length != 2)
                    {
                        return value;
                    }
                    return Reformat(range[0], "yyyyMMdd", "MM/dd/yyyy") + "-" + Reformat(range[1], "yyyyMMdd", "MM/dd/yyyy");
                case "DT":
                    return Reformat(value, "yyyyMMddHHmm", "MM/dd/yyyy HH:mm");
                case "TM":
                    if (value.Length >= 6)
                    {
                        return Reformat(value.Substring(0, 6), "HHmmss", "HH:mm:ss");
                    }
                    return Reformat(value, "HHmm", "HH:mm");
                default:
                    return value;
            }
        }

        private static string Reformat(string value, string from, string to)
        {
            return DateTime.TryParseExact(value, from, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                ? date.ToString(to, EngCulture)
                : value;
        }

        /// <summary>
        /// Fills a mask of '@' placeholders from the right; longer text is kept whole, shorter
        /// text is padded with spaces on the left.
        /// </summary>
        public static string Format(string value, string mask)
        {
            value = value ?? "";
            int places = mask.Count(c => c == '@');
            return value.PadLeft(places);
        }

        /// <summary>
        /// An amount as currency, e.g. "1234.5" -> "$1,234.50".
        /// </summary>
        public static string FormatC(string value)
        {
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal amount)
                ? amount.ToString("C2", EngCulture)
                : value ?? "";
        }

        /// <summary>
        /// A 10- or 7-digit phone number as (999) 999-9999 or 999-9999; other text (e-mail
        /// addresses among them) is returned unchanged.
        /// </summary>
        public static string Phone(string value)
        {
            value = value ?? "";
            if (value.Length == 10 && value.All(char.IsDigit))
            {
                return "(" + value.Substring(0, 3) + ") " + value.Substring(3, 3) + "-" + value.Substring(6);
            }
            if (value.Length == 7 && value.All(char.IsDigit))
            {
                return value.Substring(0, 3) + "-" + value.Substring(3);
            }
            return value;
        }

        /// <summary>
        /// A 9-digit number as 999-99-9999; other text is returned unchanged.
        /// </summary>
        public static string SSN(string value)
        {
            value = value ?? "";
            if (value.Length == 9 && value.All(char.IsDigit))
            {
                return value.Substring(0, 3) + "-" + value.Substring(3, 2) + "-" + value.Substring(5);
            }
            return value;
        }

        /// <summary>
        /// A 9-digit ZIP code as 99999-9999; other text is returned unchanged.
        /// </summary>
        public static string Zip(string value)
        {
            value = value ?? "";
            if (value.Length == 9 && value.All(char.IsDigit))
            {
                return value.Substring(0, 5) + "-" + value.Substring(5);
            }
            return value;
        }

        /// <summary>
        /// A number read from the database as plain text without trailing zeros
        /// ("125.5000" -> "125.5").
        /// </summary>
        public static string NumberFormat(string value)
        {
            return decimal.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out decimal number)
                || decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                ? number.ToString("0.############", CultureInfo.InvariantCulture)
                : value ?? "";
        }

        /// <summary>
        /// The index of the item whose text starts with the code, or -1.
        /// </summary>
        public static int GetComboBoxIndex(string code, ComboBox comboBox)
        {
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (comboBox.Items[i].ToString().Split(' ')[0] == code)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Replaces the characters that a file name cannot hold on any system with '_'.
        /// </summary>
        public static string MakeValidFileName(this string name)
        {
            char[] invalid = "<>:\"/\\|?*".ToCharArray().Concat(System.IO.Path.GetInvalidFileNameChars()).ToArray();
            StringBuilder result = new StringBuilder(name ?? "");
            for (int i = 0; i < result.Length; i++)
            {
                if (invalid.Contains(result[i]) || char.IsControl(result[i]))
                {
                    result[i] = '_';
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// The week of the year (weeks start on Monday; week 1 holds the first Thursday).
        /// </summary>
        public static int WeekNumber(this DateTime date)
        {
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }
    }
}
