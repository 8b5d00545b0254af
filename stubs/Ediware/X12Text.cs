// Stand-in for the outside Ediware X12 reader: X12 text split into segments with the delimiters
// its ISA declares; the reader, the compliance check and the EDI viewer read files through it.
using System.Collections.Generic;

namespace Ediware
{
    /// <summary>
    /// One segment: its elements (index 0 is the segment ID) and its line, counted from 1 at the
    /// first ISA.
    /// </summary>
    internal sealed class X12Segment
    {
        public X12Segment(string[] elements, int line)
        {
            Elements = elements;
            Line = line;
        }

        public string[] Elements { get; }

        public int Line { get; }

        public string Id => Elements[0].Trim();

        /// <summary>
        /// Element n (1-based), "" when the segment is shorter.
        /// </summary>
        public string this[int n] => n < Elements.Length ? Elements[n] : "";
    }

    /// <summary>
    /// X12 text split into segments with the delimiters its ISA declares.
    /// </summary>
    internal sealed class X12Text
    {
        public char ElementSeparator { get; private set; }

        public char ComponentSeparator { get; private set; }

        /// <summary>
        /// ISA11 from version 00402 on; '\0' before that, when ISA11 holds "U".
        /// </summary>
        public char RepetitionSeparator { get; private set; }

        public char SegmentTerminator { get; private set; }

        /// <summary>
        /// The segments end with a line break as well as the terminator.
        /// </summary>
        public bool LineBreaks { get; private set; }

        public List<X12Segment> Segments { get; } = new List<X12Segment>();

        /// <summary>
        /// Reads the delimiters from the fixed-length ISA (element separator at position 3, the
        /// component separator and the segment terminator at 104 and 105) and splits the text.
        /// </summary>
        public static X12Text Read(string text, out string error)
        {
            error = null;
            string data = (text ?? "").TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            if (!data.StartsWith("ISA"))
            {
                error = "The text does not begin with an ISA segment.";
                return null;
            }
            if (data.Length < 106 || data.Substring(0, 106).Split(data[3]).Length != 17)
            {
                error = "The ISA segment is not 106 characters long with 16 elements; its delimiters cannot be read.";
                return null;
            }
            X12Text x12 = new X12Text
            {
                ElementSeparator = data[3],
                ComponentSeparator = data[104],
                RepetitionSeparator = char.IsLetterOrDigit(data[82]) ? '\0' : data[82],
                SegmentTerminator = data[105],
                LineBreaks = data.Length > 106 && (data[106] == '\r' || data[106] == '\n')
            };
            int line = 0;
            foreach (string part in data.Split(x12.SegmentTerminator))
            {
                string segment = part.Trim('\r', '\n');
                if (segment.Trim().Length == 0)
                {
                    continue;
                }
                x12.Segments.Add(new X12Segment(segment.Split(x12.ElementSeparator), ++line));
            }
            return x12;
        }
    }
}
