// Stand-in for the outside Ediware X12 reader: reads the delimiters from ISA, keeps the ISA, GS
// and ST arrays (indexed by element number, 0 = the tag) and raises one event per segment.
using System;
using System.Collections.Generic;
using System.IO;
using HIPAAUtilities;

namespace Ediware.ParserBase
{
    public abstract class EDIProcessor : IDisposable
    {
        protected LogUtil log;
        protected string[] ISA_Array;
        protected string[] GS_Array;
        public string[] StArray;

        private readonly string _transactionType;
        private bool _limitReported;

        protected EDIProcessor(string transactionType, LogUtil log)
        {
            _transactionType = transactionType;
            this.log = log;
        }

        /// <summary>
        /// Raised after the last segment has been handed out.
        /// </summary>
        public event EventHandler FinishParsing;

        /// <summary>
        /// Raised once, when CheckLimits first finds the record limit reached.
        /// </summary>
        public event EventHandler MaxClaimQuantityExceeded;

        /// <summary>
        /// Set to stop reading after the current segment.
        /// </summary>
        public bool Stop { get; set; }

        /// <summary>
        /// The implementation guide of the group (GS08), e.g. 005010X220A1.
        /// </summary>
        public string X12Version { get; private set; } = "";

        /// <summary>
        /// The implementation guide of the transaction set (ST03, else GS08).
        /// </summary>
        public string EdiVersion { get; private set; } = "";

        public char ChParserSubElementSeparator { get; private set; }

        public char ParserRepetitionSeparator { get; private set; }

        /// <summary>
        /// The greatest number of records to hand out; 0 for no limit.
        /// </summary>
        public int MaxClaimsQuantity { get; set; }

        public int PercentDone { get; private set; }

        /// <summary>
        /// The sender of the interchange (ISA06).
        /// </summary>
        public string TraidingPartnerID { get; private set; } = "";

        protected virtual void Parser_OnSegmentReadArray(object sender, SegmentReadArrayEventArgs e)
        {
        }

        /// <summary>
        /// Reads the file segment by segment. A file that does not start with an ISA segment, or
        /// holds another transaction set than this processor's, raises an ApplicationException.
        /// </summary>
        public void Parse(string fullFileName)
        {
            X12Text x12 = X12Text.Read(File.ReadAllText(fullFileName), out string error);
            if (x12 == null)
            {
                throw new ApplicationException("The file " + System.IO.Path.GetFileName(fullFileName) + " is not an X12 file: " + error);
            }
            ChParserSubElementSeparator = x12.ComponentSeparator;
            ParserRepetitionSeparator = x12.RepetitionSeparator;

            Stop = false;
            _limitReported = false;
            for (int i = 0; i < x12.Segments.Count && !Stop; i++)
            {
                string[] parts = x12.Segments[i].Elements;
                string tag = x12.Segments[i].Id.ToUpperInvariant();
                switch (tag)
                {
                    case "ISA":
                        ISA_Array = parts;
                        TraidingPartnerID = parts.Length > 6 ? parts[6].Trim() : "";
                        break;
                    case "GS":
                        GS_Array = parts;
                        X12Version = parts.Length > 8 ? parts[8].Trim() : "";
                        EdiVersion = X12Version;
                        break;
                    case "ST":
                        StArray = parts;
                        if (parts.Length > 1 && parts[1] != _transactionType)
                        {
                            throw new ApplicationException("The file " + System.IO.Path.GetFileName(fullFileName) + " holds transaction set " + parts[1]
                                + ", not " + _transactionType + ".");
                        }
                        if (parts.Length > 3 && parts[3].Trim() != "")
                        {
                            EdiVersion = parts[3].Trim();
                        }
                        break;
                }
                List<etElement> elements = new List<etElement>(parts.Length - 1);
                for (int e = 1; e < parts.Length; e++)
                {
                    elements.Add(new etElement(parts[e]));
                }
                PercentDone = 100 * (i + 1) / x12.Segments.Count;
                Parser_OnSegmentReadArray(this, new SegmentReadArrayEventArgs(tag, elements));
            }
            PercentDone = 100;
            FinishParsing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// True once the number of records handed out has reached MaxClaimsQuantity.
        /// </summary>
        public bool CheckLimits(int count)
        {
            if (MaxClaimsQuantity <= 0 || count < MaxClaimsQuantity)
            {
                return false;
            }
            if (!_limitReported)
            {
                _limitReported = true;
                MaxClaimQuantityExceeded?.Invoke(this, EventArgs.Empty);
            }
            return true;
        }

        public void Dispose()
        {
            ISA_Array = null;
            GS_Array = null;
            StArray = null;
        }
    }
}
