// Stand-in for the exchange module's trading partners: their definitions, identification and
// sending (sending copies the file into the partner's outgoing folder).
using System;
using DynamicArrayNamespace;

namespace EDI_Exchange.Classes
{
    public static class TradingPartner
    {
        public static bool GetTPUtilityFromID(string id, ref TradingPartnerUtility tp, bool flag)
        {
            throw new NotImplementedException("issue: [exchange]");
        }

        /// <summary>
        /// True means the caller must abort.
        /// </summary>
        public static bool CheckPath(ref string path, string outboxDir, string fileType, string tpId, TradingPartnerUtility tp)
        {
            throw new NotImplementedException("issue: [create834]");
        }
    }

    public class TradingPartnerOptions
    {
        public bool CopyST02IntoBGN { get; set; }
    }

    public class TradingPartnerUtility
    {
        public EDIIdentification EdiIdentification { get; set; } = new EDIIdentification();

        public string TradingPartnerId { get; set; }

        public TradingPartnerOptions Options { get; } = new TradingPartnerOptions();

        public string Type { get; set; }

        public string Status { get; set; }

        public string SendMethod { get; set; }

        public override string ToString()
        {
            return TradingPartnerId ?? "";
        }
    }

    public class EDIIdentification
    {
        public string ReceiverID { get; set; }

        public string ReceiverIDQualifier { get; set; }

        public string ReceiverAppCode { get; set; }

        public string Version4010or5010 { get; set; }
    }

    public static class SendFile
    {
        public static bool SendFileResponse(TradingPartnerUtility tp, string fileType, string filePath, ref string content, DynamicArray ids)
        {
            throw new NotImplementedException("issue: [exchange]");
        }
    }
}
