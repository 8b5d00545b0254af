// Stand-in for the outside Ediware X12 reader: reads the delimiters from ISA, keeps the ISA, GS
// and ST arrays and raises one event per segment.
using System;
using HIPAAUtilities;

namespace Ediware.ParserBase
{
    public abstract class EDIProcessor : IDisposable
    {
        protected LogUtil log;
        protected string[] ISA_Array;
        protected string[] GS_Array;
        public string[] StArray;

        protected EDIProcessor(string transactionType, LogUtil log)
        {
            this.log = log;
        }

        public event EventHandler FinishParsing;
        public event EventHandler MaxClaimQuantityExceeded;

        public bool Stop { get; set; }

        public string X12Version { get; protected set; }

        public string EdiVersion { get; protected set; }

        public char ChParserSubElementSeparator { get; protected set; }

        public char ParserRepetitionSeparator { get; protected set; }

        public int MaxClaimsQuantity { get; set; }

        public int PercentDone { get; protected set; }

        public string TraidingPartnerID { get; protected set; }

        protected virtual void Parser_OnSegmentReadArray(object sender, SegmentReadArrayEventArgs e)
        {
        }

        public void Parse(string fullFileName)
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        public bool CheckLimits(int count)
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        public void Dispose()
        {
        }
    }
}
