// Stand-in for the exchange module's X12 compliance engine: reads X12 text into segments and
// checks its structure (envelopes, control numbers, segment counts, the 834's required segments
// and elements). The results feed the log and the 999 acknowledgment (Ack999).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ediware;

namespace EDI_Exchange.Classes
{
    /// <summary>
    /// A compliance error with the line of the segment it was found at.
    /// </summary>
    internal sealed class X12Error
    {
        public X12Error(int line, string text)
        {
            Line = line;
            Text = text;
        }

        public int Line { get; }

        public string Text { get; }
    }

    /// <summary>
    /// A segment error of a transaction set, as a 999 reports it (IK3 with its IK4s).
    /// </summary>
    internal sealed class SegmentError
    {
        public string SegmentId;
        public int Position;
        public string LoopId;
        public string Code;
        public readonly List<string[]> ElementErrors = new List<string[]>();
    }

    internal sealed class CheckedSet
    {
        public X12Segment ST;
        public readonly List<SegmentError> SegmentErrors = new List<SegmentError>();
        public readonly List<string> Codes = new List<string>();

        public bool Accepted => SegmentErrors.Count == 0 && Codes.Count == 0;

        public void AddCode(string code)
        {
            if (!Codes.Contains(code))
            {
                Codes.Add(code);
            }
        }
    }

    internal sealed class CheckedGroup
    {
        public X12Segment GS;
        public int DeclaredCount = -1;
        public readonly List<CheckedSet> Sets = new List<CheckedSet>();
        public readonly List<string> Codes = new List<string>();
    }

    internal sealed class CheckedInterchange
    {
        public X12Segment ISA;
        public readonly List<CheckedGroup> Groups = new List<CheckedGroup>();
    }

    /// <summary>
    /// Checks X12 segments: envelopes and control numbers (ISA13/IEA02, GS06/GE02, ST02/SE02),
    /// counts (IEA01, GE01, SE01) and, for 834 sets, the required segments and elements of the
    /// 834 implementation guides (004010X095A1, 005010X220A1).
    /// </summary>
    internal sealed class X12Checker
    {
        private static readonly Dictionary<string, int[]> RequiredElements = new Dictionary<string, int[]>
        {
            { "BGN", new[] { 1, 2, 3 } },
            { "N1", new[] { 1 } },
            { "INS", new[] { 1, 2, 3 } },
            { "REF", new[] { 1, 2 } },
            { "NM1", new[] { 1, 2 } },
            { "DTP", new[] { 1, 2, 3 } },
            { "HD", new[] { 1, 3 } },
            { "N3", new[] { 1 } },
            { "N4", new[] { 1 } },
            { "LX", new[] { 1 } },
            { "LS", new[] { 1 } },
            { "LE", new[] { 1 } },
            { "QTY", new[] { 1, 2 } }
        };

        private static readonly HashSet<string> EnvelopeIds = new HashSet<string> { "ISA", "IEA", "GS", "GE", "ST", "SE" };

        private readonly string _transType;
        private readonly string _version;
        private List<X12Segment> _segments;

        /// <param name="transType">the expected transaction type ("834"); "" takes any</param>
        /// <param name="version">the expected version (GS08); "" takes the file's</param>
        public X12Checker(string transType, string version)
        {
            _transType = transType ?? "";
            _version = version ?? "";
        }

        public List<X12Error> Errors { get; } = new List<X12Error>();

        public List<CheckedInterchange> Interchanges { get; } = new List<CheckedInterchange>();

        /// <summary>
        /// The check was stopped (ComplianceCheck.StopProcess) before the end.
        /// </summary>
        public bool Stopped { get; private set; }

        public bool IsCompliant => Errors.Count == 0 && !Stopped;

        public void Check(List<X12Segment> segments)
        {
            _segments = segments;
            int i = 0;
            while (i < _segments.Count && !Stop())
            {
                X12Segment isa = _segments[i];
                if (isa.Id != "ISA")
                {
                    Error(isa, "Segment " + isa.Id + " is outside an interchange (ISA expected).");
                    i++;
                    continue;
                }
                CheckedInterchange ic = new CheckedInterchange { ISA = isa };
                Interchanges.Add(ic);
                CheckIsa(isa);
                i++;
                while (i < _segments.Count && _segments[i].Id != "IEA" && _segments[i].Id != "ISA" && !Stop())
                {
                    if (_segments[i].Id == "GS")
                    {
                        i = CheckGroup(i, ic);
                    }
                    else
                    {
                        Error(_segments[i], "Segment " + _segments[i].Id + " is outside a functional group (GS expected).");
                        i++;
                    }
                }
                if (Stopped)
                {
                    return;
                }
                if (i < _segments.Count && _segments[i].Id == "IEA")
                {
                    X12Segment iea = _segments[i];
                    if (iea[1].Trim() != ic.Groups.Count.ToString(CultureInfo.InvariantCulture))
                    {
                        Error(iea, "IEA01 is " + iea[1] + ", but the interchange has " + ic.Groups.Count + " functional group(s).");
                    }
                    if (iea[2].Trim() != isa[13].Trim())
                    {
                        Error(iea, "IEA02 " + iea[2] + " differs from ISA13 " + isa[13] + ".");
                    }
                    i++;
                }
                else
                {
                    Error(isa, "The interchange " + isa[13] + " has no IEA trailer.");
                }
            }
        }

        private bool Stop()
        {
            if (ComplianceCheck.StopProcess)
            {
                Stopped = true;
            }
            return Stopped;
        }

        private void Error(X12Segment segment, string text)
        {
            Errors.Add(new X12Error(segment.Line, text));
        }

        private void CheckIsa(X12Segment isa)
        {
            if (isa.Elements.Length != 17)
            {
                Error(isa, "ISA has " + (isa.Elements.Length - 1) + " elements; it must have 16.");
                return;
            }
            int[] lengths = { 0, 2, 10, 2, 10, 2, 15, 2, 15, 6, 4, 1, 5, 9, 1, 1, 1 };
            for (int n = 1; n <= 16; n++)
            {
                if (isa[n].Length != lengths[n])
                {
                    Error(isa, "ISA" + n.ToString("00") + " must be " + lengths[n] + " characters long.");
                }
            }
            if (!isa[13].All(char.IsDigit))
            {
                Error(isa, "ISA13 " + isa[13] + " is not a 9-digit control number.");
            }
            if (!ValidDate("20" + isa[9]))
            {
                Error(isa, "ISA09 " + isa[9] + " is not a valid date (YYMMDD).");
            }
        }

        private int CheckGroup(int i, CheckedInterchange ic)
        {
            X12Segment gs = _segments[i];
            CheckedGroup group = new CheckedGroup { GS = gs };
            ic.Groups.Add(group);
            for (int n = 1; n <= 8; n++)
            {
                if (gs[n].Trim() == "")
                {
                    Error(gs, "GS" + n.ToString("00") + " is missing.");
                }
            }
            if (!IsNumber(gs[6], 1, 9))
            {
                Error(gs, "GS06 " + gs[6] + " is not a control number of 1 to 9 digits.");
                AddCode(group.Codes, "6");
            }
            if (_transType == "834" && gs[1] != "BE")
            {
                Error(gs, "GS01 is " + gs[1] + "; a group of 834 transaction sets must be BE.");
                AddCode(group.Codes, "1");
            }
            if (_version != "" && gs[8] != _version)
            {
                Error(gs, "GS08 is " + gs[8] + "; " + _version + " is expected.");
                AddCode(group.Codes, "2");
            }
            i++;
            HashSet<string> controlNumbers = new HashSet<string>();
            while (i < _segments.Count && !new[] { "GE", "GS", "IEA", "ISA" }.Contains(_segments[i].Id) && !Stop())
            {
                if (_segments[i].Id == "ST")
                {
                    i = CheckSet(i, group, controlNumbers);
                }
                else
                {
                    Error(_segments[i], "Segment " + _segments[i].Id + " is outside a transaction set (ST expected).");
                    i++;
                }
            }
            if (i < _segments.Count && _segments[i].Id == "GE")
            {
                X12Segment ge = _segments[i];
                int.TryParse(ge[1].Trim(), out group.DeclaredCount);
                if (ge[1].Trim() != group.Sets.Count.ToString(CultureInfo.InvariantCulture))
                {
                    Error(ge, "GE01 is " + ge[1] + ", but the group has " + group.Sets.Count + " transaction set(s).");
                    AddCode(group.Codes, "5");
                }
                if (ge[2].Trim() != gs[6].Trim())
                {
                    Error(ge, "GE02 " + ge[2] + " differs from GS06 " + gs[6] + ".");
                    AddCode(group.Codes, "4");
                }
                return i + 1;
            }
            if (!Stopped)
            {
                Error(gs, "The functional group " + gs[6] + " has no GE trailer.");
                AddCode(group.Codes, "3");
            }
            return i;
        }

        private int CheckSet(int i, CheckedGroup group, HashSet<string> controlNumbers)
        {
            X12Segment st = _segments[i];
            CheckedSet set = new CheckedSet { ST = st };
            group.Sets.Add(set);
            string type = _transType != "" ? _transType : st[1];
            if (st[1] != type)
            {
                Error(st, "Transaction set " + st[1] + " is not supported here (" + type + " expected).");
                set.AddCode("1");
            }
            if (!IsNumber(st[2], 4, 9))
            {
                Error(st, "ST02 " + st[2] + " is not a control number of 4 to 9 digits.");
                set.AddCode("7");
            }
            else if (!controlNumbers.Add(st[2]))
            {
                Error(st, "ST02 " + st[2] + " is used twice in the functional group.");
                set.AddCode("23");
            }
            string version = group.GS[8];
            if (version.StartsWith("00501") && st[3] != version)
            {
                Error(st, "ST03 " + st[3] + " differs from GS08 " + version + ".");
                SegmentError(set, st, 1, "", "8").ElementErrors.Add(new[] { "3", "7", st[3] });
            }
            i++;
            List<X12Segment> body = new List<X12Segment>();
            while (i < _segments.Count && !EnvelopeIds.Contains(_segments[i].Id))
            {
                body.Add(_segments[i]);
                i++;
                if (Stop())
                {
                    return i;
                }
            }
            X12Segment se = i < _segments.Count && _segments[i].Id == "SE" ? _segments[i] : null;
            if (se == null)
            {
                Error(body.Count > 0 ? body[body.Count - 1] : st, "Transaction set " + st[2] + " has no SE trailer.");
                set.AddCode("2");
            }
            else
            {
                int count = body.Count + 2;
                if (se[1].Trim() != count.ToString(CultureInfo.InvariantCulture))
                {
                    Error(se, "SE01 is " + se[1] + ", but the transaction set has " + count + " segments.");
                    set.AddCode("4");
                }
                if (se[2].Trim() != st[2].Trim())
                {
                    Error(se, "SE02 " + se[2] + " differs from ST02 " + st[2] + ".");
                    set.AddCode("3");
                }
                i++;
            }
            if (st[1] == "834")
            {
                Check834(set, body, se ?? (body.Count > 0 ? body[body.Count - 1] : st), version);
            }
            if (set.SegmentErrors.Count > 0)
            {
                set.AddCode("5");
            }
            return i;
        }

        /// <summary>
        /// The 834's required segments: BGN, the sponsor and payer N1 loops (1000A, 1000B), at least
        /// one member loop (INS) with the subscriber identifier REF*0F and the member name NM1
        /// (2100A), and the coverage dates DTP*348 of each coverage (HD, 2300); then the required
        /// elements and the dates of every segment.
        /// </summary>
        private void Check834(CheckedSet set, List<X12Segment> body, X12Segment end, string version)
        {
            bool x318 = version.Contains("318");
            int endPosition = body.Count + 2;
            if (body.Count == 0 || body[0].Id != "BGN")
            {
                MissingSegment(set, "BGN", 2, body.Count > 0 ? body[0] : end, "", "BGN (beginning segment) is missing after ST.");
            }
            int firstIns = body.FindIndex(s => s.Id == "INS");
            int headerEnd = firstIns < 0 ? body.Count : firstIns;
            X12Segment headerNext = firstIns < 0 ? end : body[firstIns];
            int headerNextPosition = firstIns < 0 ? endPosition : firstIns + 2;
            string sponsor = x318 ? "41" : "P5";
            string payer = x318 ? "40" : "IN";
            if (!body.Take(headerEnd).Any(s => s.Id == "N1" && s[1] == sponsor))
            {
                MissingSegment(set, "N1", headerNextPosition, headerNext, "1000A", "The sponsor name N1*" + sponsor + " (loop 1000A) is missing.");
            }
            if (!body.Take(headerEnd).Any(s => s.Id == "N1" && s[1] == payer))
            {
                MissingSegment(set, "N1", headerNextPosition, headerNext, "1000B", "The payer name N1*" + payer + " (loop 1000B) is missing.");
            }
            if (firstIns < 0)
            {
                MissingSegment(set, "INS", endPosition, end, "2000", "The transaction set has no member loop (INS, loop 2000).");
            }
            for (int start = firstIns; start >= 0 && start < body.Count;)
            {
                int next = body.FindIndex(start + 1, s => s.Id == "INS");
                int stop = next < 0 ? body.Count : next;
                CheckMember(set, body, start, stop, stop < body.Count ? body[stop] : end, x318);
                start = next;
            }
            for (int k = 0; k < body.Count; k++)
            {
                CheckElements(set, body[k], k + 2);
            }
        }

        private void CheckMember(CheckedSet set, List<X12Segment> body, int start, int stop, X12Segment after, bool x318)
        {
            int nm1 = body.FindIndex(start, stop - start, s => s.Id == "NM1");
            int beforeName = nm1 < 0 ? stop : nm1;
            if (!body.Skip(start).Take(beforeName - start).Any(s => s.Id == "REF" && s[1] == "0F"))
            {
                MissingSegment(set, "REF", start + 3, start + 1 < body.Count ? body[start + 1] : after, "2000",
                    "The subscriber identifier REF*0F of the member at INS is missing.");
            }
            if (nm1 < 0 || (body[nm1][1] != "IL" && body[nm1][1] != "74"))
            {
                MissingSegment(set, "NM1", nm1 < 0 ? stop + 2 : nm1 + 2, nm1 < 0 ? after : body[nm1], "2100A",
                    "The member name NM1*IL (loop 2100A) is missing.");
            }
            if (x318)
            {
                return;
            }
            for (int k = start; k < stop; k++)
            {
                if (body[k].Id != "HD")
                {
                    continue;
                }
                int coverageEnd = k + 1;
                while (coverageEnd < stop && !new[] { "HD", "LS", "LX", "LE" }.Contains(body[coverageEnd].Id))
                {
                    coverageEnd++;
                }
                if (!body.Skip(k + 1).Take(coverageEnd - k - 1).Any(s => s.Id == "DTP" && s[1] == "348"))
                {
                    MissingSegment(set, "DTP", k + 3, k + 1 < body.Count ? body[k + 1] : after, "2300",
                        "The coverage dates DTP*348 of the coverage HD*" + body[k][3] + " are missing.");
                }
            }
        }

        private void CheckElements(CheckedSet set, X12Segment segment, int position)
        {
            if (RequiredElements.TryGetValue(segment.Id, out int[] required))
            {
                foreach (int n in required)
                {
                    if (segment[n].Trim() == "")
                    {
                        Error(segment, segment.Id + n.ToString("00") + " is missing.");
                        SegmentError(set, segment, position, "", "8").ElementErrors.Add(new[] { n.ToString(), "1", "" });
                    }
                }
            }
            int dateElement = 0;
            string format = "";
            switch (segment.Id)
            {
                case "DTP":
                    dateElement = 3;
                    format = segment[2];
                    break;
                case "DMG":
                    dateElement = 2;
                    format = segment[1];
                    break;
                case "BGN":
                    dateElement = 3;
                    format = "D8";
                    break;
            }
            string value = segment[dateElement];
            if (dateElement == 0 || value == "")
            {
                return;
            }
            bool valid = format == "D8" ? ValidDate(value)
                : format == "RD8" ? value.Split('-').Length == 2 && value.Split('-').All(ValidDate)
                : true;
            if (!valid)
            {
                Error(segment, segment.Id + dateElement.ToString("00") + " " + value + " is not a valid " + format + " date.");
                SegmentError(set, segment, position, "", "8").ElementErrors.Add(new[] { dateElement.ToString(), "8", value });
            }
        }

        private void MissingSegment(CheckedSet set, string id, int position, X12Segment at, string loop, string text)
        {
            Error(at, text);
            set.SegmentErrors.Add(new SegmentError { SegmentId = id, Position = position, LoopId = loop, Code = "3" });
        }

        /// <summary>
        /// The error entry of a segment with this code, made when there is none yet, so that its
        /// element errors are reported under one IK3.
        /// </summary>
        private static SegmentError SegmentError(CheckedSet set, X12Segment segment, int position, string loop, string code)
        {
            SegmentError error = set.SegmentErrors.FirstOrDefault(e => e.Position == position && e.Code == code);
            if (error == null)
            {
                error = new SegmentError { SegmentId = segment.Id, Position = position, LoopId = loop, Code = code };
                set.SegmentErrors.Add(error);
            }
            return error;
        }

        private static void AddCode(List<string> codes, string code)
        {
            if (!codes.Contains(code))
            {
                codes.Add(code);
            }
        }

        private static bool IsNumber(string value, int min, int max)
        {
            string v = value.Trim();
            return v.Length >= min && v.Length <= max && v.All(char.IsDigit);
        }

        private static bool ValidDate(string value)
        {
            return value.Length == 8 && DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
        }
    }
}
