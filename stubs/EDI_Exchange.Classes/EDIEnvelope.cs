// Stand-in for the exchange module's envelope helpers: the saved ISA and GS settings and the
// ISA/GS envelope of an outgoing file.
using System;
using System.Linq;
using DynamicArrayNamespace;
using HIPAAUtilities;
using HIPAAUtilities.CreateFiles;

namespace EDI_Exchange.Classes
{
    /// <summary>
    /// The envelope kept in the settings ISA and GS, each a record whose Field(n) is element n-1
    /// of the segment (Field(1) is the segment id).
    /// </summary>
    public class SavedEnvelopeInReg
    {
        public SavedEnvelopeInReg(RegistryUtil reg)
        {
            SavedISA = reg.GetFieldInArray("ISA") ?? new DynamicArray();
            SavedGS = reg.GetFieldInArray("GS") ?? new DynamicArray();
        }

        /// <summary>
        /// The saved ISA; empty when none is saved.
        /// </summary>
        public DynamicArray SavedISA { get; }

        /// <summary>
        /// The saved GS; empty when none is saved.
        /// </summary>
        public DynamicArray SavedGS { get; }
    }

    /// <summary>
    /// What the functional group of one kind of file takes: its functional identifier (GS01),
    /// the implementation guides of the two versions, and the group control number.
    /// </summary>
    public class GSSettings
    {
        public GSSettings(string gs01, string version5010, string version4010)
        {
            GS01 = gs01;
            Version5010 = version5010;
            Version4010 = version4010;
        }

        internal string GS01 { get; }

        internal string Version5010 { get; }

        internal string Version4010 { get; }

        /// <summary>
        /// The group control number.
        /// </summary>
        public string GS06 { get; set; }
    }

    public static class CreateUtil
    {
        /// <summary>
        /// A numeric id from the clock's ticks (18 digits and more).
        /// </summary>
        public static string CreateTickId()
        {
            return DateTime.Now.Ticks.ToString();
        }
    }

    /// <summary>
    /// The envelope of an outgoing file: the ISA and GS segments as text (with their segment
    /// terminators), the interchange control number (ISA13), the group control number (GS06) and
    /// the GS elements (Field(n) = GS element n-1).
    /// </summary>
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
        /// <summary>
        /// Builds the ISA and GS of an outgoing file dated <paramref name="date"/>. The saved
        /// envelope gives every element; the company's sender identification (ISA05, ISA06, GS02)
        /// and the partner's receiver identification (ISA07, ISA08, GS03) and version (GS08) take
        /// its place where they are given. A version of "4010" or "5010" alone stands for the
        /// implementation guide of that version in <paramref name="gs"/>; 4010 files get ISA11 "U"
        /// and ISA12 00401, others the repetition separator and 00501. ISA13 is the last nine
        /// digits of a tick id; GS06 is the last nine digits of <paramref name="gs"/>.GS06 (a new
        /// tick id when empty) without leading zeros. False, after an error in the log, when the
        /// sender or the receiver id is missing.
        /// </summary>
        public static bool CreateEnvelope(ILogUtil log, SavedEnvelopeInReg saved, TradingPartnerUtility tp, CompanySetup company, DateTime date,
            GSSettings gs, out EDIEnvelope env)
        {
            env = null;
            DynamicArray isa = saved.SavedISA;
            DynamicArray savedGs = saved.SavedGS;
            EDIIdentification id = tp?.EdiIdentification;

            string senderQualifier = FirstGiven(company?.SenderIDQualifier, isa.Field(6).StringValue, "ZZ");
            string sender = FirstGiven(company?.SenderID, isa.Field(7).StringValue);
            string receiverQualifier = FirstGiven(id?.ReceiverIDQualifier, isa.Field(8).StringValue, "ZZ");
            string receiver = FirstGiven(id?.ReceiverID, isa.Field(9).StringValue);
            if (sender == "")
            {
                log.ErrorMessage("The envelope cannot be built: the interchange sender ID (ISA06) is not set.");
                return false;
            }
            if (receiver == "")
            {
                log.ErrorMessage("The envelope cannot be built: the interchange receiver ID (ISA08) is not set.");
                return false;
            }

            string version = FirstGiven(id?.Version4010or5010, savedGs.Field(9).StringValue);
            if (!version.Contains("X"))
            {
                version = version.Contains("4010") ? gs.Version4010 : gs.Version5010;
            }
            bool is4010 = version.StartsWith("004010", StringComparison.Ordinal);

            CreateEDI.Delimiters(isa, out string es, out string ss, out string rs, out string st);
            string controlNumber = LastDigits(CreateUtil.CreateTickId()).PadLeft(9, '0');
            string[] isaElements =
            {
                "ISA",
                FirstGiven(isa.Field(2).StringValue, "00").PadRight(2),
                isa.Field(3).StringValue.PadRight(10),
                FirstGiven(isa.Field(4).StringValue, "00").PadRight(2),
                isa.Field(5).StringValue.PadRight(10),
                senderQualifier.PadRight(2),
                sender.PadRight(15),
                receiverQualifier.PadRight(2),
                receiver.PadRight(15),
                date.ToString("yyMMdd"),
                date.ToString("HHmm"),
                is4010 ? "U" : rs,
                is4010 ? "00401" : "00501",
                controlNumber,
                FirstGiven(isa.Field(15).StringValue, "0"),
                FirstGiven(isa.Field(16).StringValue, "P"),
                ss
            };

            string groupId = LastDigits(FirstGiven(gs.GS06, CreateUtil.CreateTickId())).TrimStart('0');
            DynamicArray gsSegment = new DynamicArray();
            string[] gsElements =
            {
                "GS",
                FirstGiven(gs.GS01, savedGs.Field(2).StringValue),
                FirstGiven(company?.ApplicationSenderCode, savedGs.Field(3).StringValue, sender),
                FirstGiven(id?.ReceiverAppCode, savedGs.Field(4).StringValue, receiver),
                date.ToString("yyyyMMdd"),
                date.ToString("HHmm"),
                groupId == "" ? "0" : groupId,
                FirstGiven(savedGs.Field(8).StringValue, "X"),
                version
            };
            for (int i = 0; i < gsElements.Length; i++)
            {
                gsSegment.Field(i + 1).StringValue = gsElements[i];
            }

            env = new EDIEnvelope
            {
                ISA = string.Join(es, isaElements) + st,
                GS = string.Join(es, gsElements) + st,
                InterchangeID = controlNumber,
                GroupID = gsElements[6],
                GSSegment = gsSegment
            };
            return true;
        }

        private static string FirstGiven(params string[] values)
        {
            return values.Select(v => (v ?? "").Trim()).FirstOrDefault(v => v != "") ?? "";
        }

        private static string LastDigits(string number)
        {
            return number.Length > 9 ? number.Substring(number.Length - 9) : number;
        }
    }
}
