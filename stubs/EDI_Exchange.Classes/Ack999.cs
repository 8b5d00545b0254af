// Stand-in for the exchange module's acknowledgment writer: builds the 999 implementation
// acknowledgment (005010X231A1) of checked X12 text, one 999 transaction set per functional
// group (AK1, AK2/IK3/IK4/IK5 per transaction set, AK9).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Ediware;

namespace EDI_Exchange.Classes
{
    internal static class Ack999
    {
        public const string Version = "005010X231A1";

        /// <summary>
        /// The 999 interchanges for the checked interchanges that hold functional groups, sent back
        /// from the receiver to the sender; "" when there is no group to acknowledge. The
        /// control numbers start at <paramref name="controlNumber"/>, one per interchange.
        /// </summary>
        public static string Build(X12Checker checker, X12Text x12, long controlNumber, DateTime now)
        {
            StringBuilder result = new StringBuilder();
            foreach (CheckedInterchange ic in checker.Interchanges.Where(i => i.Groups.Count > 0 && i.ISA.Elements.Length == 17))
            {
                result.Append(BuildInterchange(ic, x12, controlNumber++, now));
            }
            return result.ToString();
        }

        private static string BuildInterchange(CheckedInterchange ic, X12Text x12, long controlNumber, DateTime now)
        {
            List<string> segments = new List<string>();
            X12Segment isa = ic.ISA;
            X12Segment firstGs = ic.Groups[0].GS;
            string isaControl = (controlNumber % 1000000000).ToString("000000000", CultureInfo.InvariantCulture);
            string groupControl = (controlNumber % 1000000000).ToString(CultureInfo.InvariantCulture);
            string repetition = isa[12] == "00501" ? isa[11] : "^";
            segments.Add(Join("ISA", "00", new string(' ', 10), "00", new string(' ', 10), isa[7], isa[8].PadRight(15), isa[5], isa[6].PadRight(15),
                now.ToString("yyMMdd", CultureInfo.InvariantCulture), now.ToString("HHmm", CultureInfo.InvariantCulture), repetition, "00501",
                isaControl, "0", isa[15], x12.ComponentSeparator.ToString()));
            segments.Add(Join("GS", "FA", firstGs[3], firstGs[2], now.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                now.ToString("HHmm", CultureInfo.InvariantCulture), groupControl, "X", Version));
            int setNumber = 0;
            foreach (CheckedGroup group in ic.Groups)
            {
                string setControl = (++setNumber).ToString("0000", CultureInfo.InvariantCulture);
                int start = segments.Count;
                segments.Add(Join("ST", "999", setControl, Version));
                segments.Add(Join("AK1", group.GS[1], group.GS[6], group.GS[8]));
                foreach (CheckedSet set in group.Sets)
                {
                    segments.Add(Join("AK2", set.ST[1], set.ST[2], set.ST[3]));
                    foreach (SegmentError error in set.SegmentErrors.OrderBy(e => e.Position))
                    {
                        segments.Add(Join("IK3", error.SegmentId, error.Position.ToString(CultureInfo.InvariantCulture), error.LoopId, error.Code));
                        foreach (string[] element in error.ElementErrors)
                        {
                            segments.Add(Join("IK4", element[0], "", element[1], element[2]));
                        }
                    }
                    List<string> ik5 = new List<string> { "IK5", set.Accepted ? "A" : "R" };
                    ik5.AddRange(set.Codes.Take(5));
                    segments.Add(Join(ik5.ToArray()));
                }
                int accepted = group.Sets.Count(s => s.Accepted);
                string status = group.Codes.Count > 0 || accepted == 0 ? "R" : accepted == group.Sets.Count ? "A" : "P";
                List<string> ak9 = new List<string>
                {
                    "AK9", status,
                    (group.DeclaredCount >= 0 ? group.DeclaredCount : group.Sets.Count).ToString(CultureInfo.InvariantCulture),
                    group.Sets.Count.ToString(CultureInfo.InvariantCulture), accepted.ToString(CultureInfo.InvariantCulture)
                };
                ak9.AddRange(group.Codes.Take(5));
                segments.Add(Join(ak9.ToArray()));
                segments.Add(Join("SE", (segments.Count - start + 1).ToString(CultureInfo.InvariantCulture), setControl));
            }
            segments.Add(Join("GE", setNumber.ToString(CultureInfo.InvariantCulture), groupControl));
            segments.Add(Join("IEA", "1", isaControl));

            string terminator = x12.SegmentTerminator + (x12.LineBreaks ? Environment.NewLine : "");
            return string.Concat(segments.Select(s => s + terminator));

            string Join(params string[] elements)
            {
                int last = elements.Length;
                while (last > 1 && elements[last - 1] == "")
                {
                    last--;
                }
                return string.Join(x12.ElementSeparator.ToString(), elements, 0, last);
            }
        }
    }
}
