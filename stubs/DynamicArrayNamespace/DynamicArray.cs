// Stand-in for the outside DynamicArrayNamespace library: a Pick-style multivalue record.
// Levels are field -> value -> subvalue -> text, all 1-based, separated by the marks of
// HIPAAUtilities.Unidata (FM 254, VM 253, SVM 252, TM 251). Position -1 appends.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DynamicArrayNamespace
{
    public class DynamicArray : IDisposable
    {
        internal const char FM = (char)254;
        internal static readonly char[] Marks = { FM, (char)253, (char)252, (char)251 };

        private List<string> _fields = new List<string>();

        public string ItemID { get; set; }

        /// <summary>
        /// The whole record as text; setting it replaces the record.
        /// </summary>
        public string StringValue
        {
            get => string.Join(FM.ToString(), _fields);
            set => _fields = string.IsNullOrEmpty(value) ? new List<string>() : new List<string>(value.Split(FM));
        }

        public DynamicArrayElement Field(int f) => Element(f);
        public DynamicArrayElement Value(int f, int v) => Element(f, v);
        public DynamicArrayElement SubValue(int f, int v, int s) => Element(f, v, s);
        public DynamicArrayElement TextValue(int f, int v, int s, int t) => Element(f, v, s, t);

        /// <summary>
        /// The number of fields.
        /// </summary>
        public int Count() => _fields.Count;

        /// <summary>
        /// The length of the record's text.
        /// </summary>
        public int Length() => StringValue.Length;

        public override string ToString() => StringValue;

        public void Dispose()
        {
            _fields.Clear();
        }

        /// <summary>
        /// Builds an element, turning each -1 into the position after the last item of its level.
        /// </summary>
        private DynamicArrayElement Element(params int[] pos)
        {
            int[] resolved = new int[pos.Length];
            for (int i = 0; i < pos.Length; i++)
            {
                resolved[i] = pos[i];
                if (pos[i] == -1)
                {
                    int[] parent = new int[i];
                    Array.Copy(resolved, parent, i);
                    resolved[i] = i == 0 ? _fields.Count + 1 : ItemCount(Get(parent), i) + 1;
                }
            }
            return new DynamicArrayElement(this, resolved);
        }

        /// <summary>
        /// The number of items of the given level in a text: 0 for an empty text.
        /// </summary>
        internal static int ItemCount(string text, int level)
        {
            return string.IsNullOrEmpty(text) ? 0 : text.Split(Marks[level]).Length;
        }

        internal string Get(int[] pos)
        {
            if (pos.Length == 0)
            {
                return StringValue;
            }
            if (pos[0] < 1 || pos[0] > _fields.Count)
            {
                return "";
            }
            string text = _fields[pos[0] - 1];
            for (int level = 1; level < pos.Length; level++)
            {
                string[] parts = text.Split(Marks[level]);
                if (pos[level] < 1 || pos[level] > parts.Length)
                {
                    return "";
                }
                text = parts[pos[level] - 1];
            }
            return text;
        }

        internal void Set(int[] pos, string value)
        {
            value = value ?? "";
            if (pos.Length == 0)
            {
                StringValue = value;
                return;
            }
            if (pos[0] < 1)
            {
                return;
            }
            while (_fields.Count < pos[0])
            {
                _fields.Add("");
            }
            _fields[pos[0] - 1] = Replace(_fields[pos[0] - 1], pos, 1, value);
        }

        private static string Replace(string text, int[] pos, int level, string value)
        {
            if (level == pos.Length)
            {
                return value;
            }
            if (pos[level] < 1)
            {
                return text;
            }
            List<string> parts = new List<string>(text.Split(Marks[level]));
            while (parts.Count < pos[level])
            {
                parts.Add("");
            }
            parts[pos[level] - 1] = Replace(parts[pos[level] - 1], pos, level + 1, value);
            return string.Join(Marks[level].ToString(), parts);
        }

        /// <summary>
        /// Output conversion of the element at the position.
        /// D4/: internal day -> MM/DD/YYYY; MT, MTS: seconds -> HH:MM, HH:MM:SS;
        /// MR2: scaled integer -> amount with 2 decimals; MR2-EDI: the same as an X12 decimal.
        /// </summary>
        public string Oconv(string conv, params int[] pos)
        {
            return OconvText(Get(pos), conv);
        }

        /// <summary>
        /// Input conversion of an external value, stored at the position.
        /// D: a date (MM/dd/yyyy, or the D8/D6 forms) -> internal day; MT: a time -> seconds;
        /// MR2: an amount -> scaled integer.
        /// </summary>
        public void Iconv(string external, string conv, params int[] pos)
        {
            Element(pos).StringValue = IconvText(external, conv);
        }

        private static readonly DateTime DayZero = new DateTime(1967, 12, 31);

        internal static string OconvText(string internalValue, string conv)
        {
            if (string.IsNullOrEmpty(internalValue))
            {
                return "";
            }
            switch (conv)
            {
                case "D4/":
                case "D":
                    if (!int.TryParse(internalValue, out int day))
                    {
                        return internalValue;
                    }
                    return DayZero.AddDays(day).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                case "MT":
                case "MTS":
                    if (!int.TryParse(internalValue, out int seconds))
                    {
                        return internalValue;
                    }
                    TimeSpan time = TimeSpan.FromSeconds(seconds);
                    return conv == "MT"
                        ? string.Format("{0:00}:{1:00}", time.Hours, time.Minutes)
                        : string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
                case "MR2":
                case "MR2-EDI":
                    if (!decimal.TryParse(internalValue, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal scaled))
                    {
                        return internalValue;
                    }
                    decimal amount = scaled / 100m;
                    return conv == "MR2"
                        ? amount.ToString("0.00", CultureInfo.InvariantCulture)
                        : amount.ToString("0.##", CultureInfo.InvariantCulture);
                default:
                    return internalValue;
            }
        }

        internal static string IconvText(string external, string conv)
        {
            if (string.IsNullOrWhiteSpace(external))
            {
                return "";
            }
            external = external.Trim();
            switch (conv)
            {
                case "D":
                    string[] formats = { "MM/dd/yyyy", "M/d/yyyy", "yyyyMMdd", "yyMMdd", "MM/dd/yy" };
                    if (DateTime.TryParseExact(external, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                    {
                        return ((int)(date.Date - DayZero).TotalDays).ToString(CultureInfo.InvariantCulture);
                    }
                    return "";
                case "MT":
                    string[] timeFormats = { @"hh\:mm\:ss", @"hh\:mm", "hhmmss", "hhmm", @"h\:mm", @"h\:mm\:ss" };
                    if (TimeSpan.TryParseExact(external, timeFormats, CultureInfo.InvariantCulture, out TimeSpan time))
                    {
                        return ((int)time.TotalSeconds).ToString(CultureInfo.InvariantCulture);
                    }
                    return "";
                case "MR2":
                    if (decimal.TryParse(external, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal amount))
                    {
                        return decimal.Round(amount * 100m, 0, MidpointRounding.AwayFromZero).ToString("0", CultureInfo.InvariantCulture);
                    }
                    return "";
                default:
                    return external;
            }
        }
    }

    /// <summary>
    /// A live position in a DynamicArray: reading gives the text there ("" when absent), writing
    /// creates the missing positions.
    /// </summary>
    public class DynamicArrayElement
    {
        private readonly DynamicArray _owner;
        private readonly int[] _pos;

        internal DynamicArrayElement(DynamicArray owner, int[] pos)
        {
            _owner = owner;
            _pos = pos;
        }

        public string StringValue
        {
            get => _owner.Get(_pos);
            set => _owner.Set(_pos, value);
        }

        /// <summary>
        /// The number of items one level below; 0 when empty.
        /// </summary>
        public int count => _pos.Length >= DynamicArray.Marks.Length ? 0 : DynamicArray.ItemCount(StringValue, _pos.Length);

        /// <summary>
        /// Finds an exact match one level below (a linear search: the lists are not sorted).
        /// </summary>
        public bool Locate(string value, out int pos, string order)
        {
            string text = StringValue;
            if (_pos.Length < DynamicArray.Marks.Length && text.Length > 0)
            {
                string[] items = text.Split(DynamicArray.Marks[_pos.Length]);
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i] == value)
                    {
                        pos = i + 1;
                        return true;
                    }
                }
                pos = items.Length + 1;
                return false;
            }
            pos = 1;
            return false;
        }

        public override string ToString() => StringValue;

        public static explicit operator string(DynamicArrayElement element) => element?.StringValue;
    }
}
