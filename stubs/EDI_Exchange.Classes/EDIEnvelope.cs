// Stand-in for the exchange module's envelope helpers: the saved ISA and GS settings and the
// ISA/GS envelope of an outgoing file.
using System;
using DynamicArrayNamespace;
using HIPAAUtilities;

namespace EDI_Exchange.Classes
{
    public class SavedEnvelopeInReg
    {
        public SavedEnvelopeInReg(RegistryUtil reg)
        {
            throw new NotImplementedException("issue: [create834]");
        }

        public DynamicArray SavedISA { get; }

        public DynamicArray SavedGS { get; }
    }

    public class GSSettings
    {
        public GSSettings(string gs01, string version5010, string version4010)
        {
            throw new NotImplementedException("issue: [create834]");
        }

        public string GS06 { get; set; }
    }

    public static class CreateUtil
    {
        public static string CreateTickId()
        {
            throw new NotImplementedException("issue: [create834]");
        }
    }

    public class EDIEnvelope
    {
        public string ISA;
        public string GS;
        public string InterchangeID;
        public string GroupID;
        public DynamicArray GSSegment;
    }

    public static class EDIEnvelopeCreator
    {
        public static bool CreateEnvelope(ILogUtil log, SavedEnvelopeInReg saved, TradingPartnerUtility tp, CompanySetup company, DateTime date,
            GSSettings gs, out EDIEnvelope env)
        {
            throw new NotImplementedException("issue: [create834]");
        }
    }
}
