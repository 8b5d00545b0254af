/*
 * Turns the segment stream of an X12 834 file into one DynamicArray record per member and raises
 * ClaimIsReady as each record is finished. The EDIProcessor base calls Parser_OnSegmentReadArray
 * once per segment, and that method routes each segment by its tag to a handler that writes
 * element values into numbered fields of mitemMember. The handlers share mstrLoopId, which N1,
 * NM1, INS, HD, COB, LX, DSB, LS, DTP and REF set and which N3, N4, PER, DMG, DTP, AMT and REF
 * read to decide where data goes. They also share counters that index repeating groups. ST must
 * arrive first because it creates the record, the first INS after it snapshots the header, and
 * each later INS or SE closes the current member.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ediware;
using Ediware.ParserBase;
using HIPAAUtilities;

namespace HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Keeps one member record in progress at a time and carries the loop id and counters from one
    /// segment callback to the next, so segments must arrive in file order for the indexes to line
    /// up.
    /// </summary>
    internal class Handler834 : EDIProcessor
    {
        /// <summary>
        /// Current loop id. ST sets it to "". N3, N4, PER, DMG, AMT and REF compare it exactly,
        /// while N1 and LX test it by prefix or substring, so any new value must use the same
        /// spelling.
        /// </summary>
        private string mstrLoopId;
        /// <summary>
        /// Record being filled for the current member. It is replaced at each ST and at each INS
        /// after the first, so ClaimIsReady subscribers must read it while the event is running.
        /// </summary>
        public DynamicArrayNamespace.DynamicArray mitemMember;
        /// <summary>
        /// Copy of the record as it stood at the first INS of a transaction set, holding the ST,
        /// BGN, N1 and header-level data. Every later member in the same set starts from a fresh
        /// copy of it.
        /// </summary>
        private DynamicArrayNamespace.DynamicArray mitemMemberHeader;
        /// <summary>
        /// Field 61 of the most recent member whose field 35 was "Y". It is copied into field 60 of
        /// members whose field 35 is not "Y".
        /// </summary>
        private string _subscriberInfo;
        /// <summary>
        /// Position of the current HD within the member. HD raises it, and INS and NM1 IL/74/PJ
        /// reset it to 0. HD, IDC, 2310, COB and 2330 data use it as their value index.
        /// </summary>
        private int mHDCounter;
        /// <summary>
        /// Position of the current LX under the current HD. It is the subvalue index for 2310 data
        /// written by NM1, N3, N4, PER, PRV and PLA.
        /// </summary>
        private int mLXCounter;
        /// <summary>
        /// Number of EC segments seen so far for the member. It is used as the value index of field
        /// 98.
        /// </summary>
        private int mintEC_Count;
        /// <summary>
        /// Position of the current LX in the 2700 reporting loops. NM1 resets it to 0 on any path
        /// except the X318 early return, and LX inside 2700/2710/2750 raises it.
        /// </summary>
        private int mLX_CounterReporting;
        /// <summary>
        /// Index of the latest DSB entry in field 180. The DTP 360/361 segments that follow in loop
        /// 2200 write their dates at this same index.
        /// </summary>
        private int mintDSB_Count;
        /// <summary>
        /// Position of the current COB under the current HD, used as the second index of 2320 and
        /// 2330 data. HD and NM1 IL/74/PJ reset it.
        /// </summary>
        private int mCOB_Counter;
        /// <summary>
        /// Position of the current NM1 38/IN/GW entry under the current COB. Each COB resets it, so
        /// entries are numbered from 1 within each COB.
        /// </summary>
        private int m2330_Counter;
        /// <summary>
        /// Position of the current M8 NM1. It is the value index for the non-X318 loop 2100E fields
        /// 120 to 127.
        /// </summary>
        private int mintSchoolCounter;
        /// <summary>
        /// Position of the current ES/36 NM1. It is the value index for fields 100 to 110.
        /// </summary>
        private int mintEmployerCounter;
        /// <summary>
        /// Number of records raised through ClaimIsReady. CheckLimits receives it before each new
        /// record, and this class never resets it.
        /// </summary>
        public int m834Counter;
        public List<DynamicArrayNamespace.DynamicArray> lstEnrollment;
        /// <summary>
        /// Written into field 12 of every record just before it is raised.
        /// </summary>
        private readonly string _shortFilename;

        /// <summary>
        /// Raised synchronously with EventArgs.Empty. The finished record is not in the arguments;
        /// subscribers read the public mitemMember.
        /// </summary>
        public event EventHandler ClaimIsReady;

        /// <summary>
        /// Passes "834" and the log returned by Log834.GetLog() to EDIProcessor, and keeps the
        /// short file name for WrapUpMember.
        /// </summary>
        public Handler834(string shortFilename)
            : base("834", Log834.GetLog())
        {
            _shortFilename = shortFilename;
        }

        /// <summary>
        /// Entry point for every parsed segment. Once Stop is true, every later segment returns at
        /// once, so nothing after IEA reaches a handler. Tags without a case are ignored, and so
        /// are segments whose handler finds no matching loop id or qualifier.
        /// </summary>
        protected override void Parser_OnSegmentReadArray(object sender, SegmentReadArrayEventArgs e)
        {
            if (Stop) return;
            string segment = e.Segment;
            try
            {
                switch (segment)
                {
                    // Setting Stop makes the guard at the top of this method drop all remaining
                    // segments of the input.
                    case "IEA":
                        Stop = true;
                        break;
                    case "ST":
                        // Creates a new record, so any member not yet wrapped up by SE is
                        // discarded here.
                        StartTransactionSet(e.Elements);
                        break;
                    case "SE":
                        // Raises the last member of the transaction set, because no further INS
                        // will come to close it.
                        WrapUpMember();
                        break;
                    case "N1":
                        N1_Handler(e.Elements);
                        break;
                    case "INS":
                        // INS also raises the previous member before it starts the next one, so
                        // the segment order INS, INS, SE gives two records.
                        INS_Handler(e.Elements);
                        break;
                    case "COB":
                        COB_Handler(e.Elements);
                        break;
                    case "NM1":
                        NM1_Handler(e.Elements);
                        break;
                    case "N3":
                        N3_Handler(e.Elements);
                        break;
                    case "N4":
                        N4_Handler(e.Elements);
                        break;
                    case "ACT":
                        ACT_Handler(e.Elements);
                        break;
                    case "PER":
                        PER_Handler(e.Elements);
                        break;
                    case "DMG":
                        DMG_Handler(e.Elements);
                        break;
                    case "DTP":
                        DTP_Handler(e.Elements);
                        break;
                    case "ICM":
                        ICM_Handler(e.Elements);
                        break;
                    case "LUI":
                        LUI_Handler(e.Elements);
                        break;
                    case "AMT":
                        AMT_Handler(e.Elements);
                        break;
                    case "REF":
                        REF_Handler(e.Elements);
                        break;
                    case "HLH":
                        HLH_Handler(e.Elements);
                        break;
                    case "PRV":
                        PRV_Handler(e.Elements);
                        break;
                    case "PLA":
                        PLA_Handler(e.Elements);
                        break;
                    case "DSB":
                        DSB_Handler(e.Elements);
                        break;
                    case "IDC":
                        IDC_Handler(e.Elements);
                        break;
                    case "HD":
                        HD_Handler(e.Elements);
                        break;
                    case "LX":
                        LX_Handler(e.Elements);
                        break;
                    case "BGN":
                        BGN_Handler(e.Elements);
                        break;
                    case "EC":
                        EC_Handler(e.Elements);
                        break;
                    case "LS":
                        LS_Handler();
                        break;
                    case "QTY":
                        QTY_Handler(e.Elements);
                        break;
                } // switch
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (IndexOutOfRangeException)
            {
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Thread aborts pass through without logging. The two empty catches above mean a
                // segment with too few elements is dropped quietly, keeping whatever writes
                // happened before the failing index.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is reported through log.ErrorMessage with a message and a
                // caption that both name the segment, plus OK and hand-icon options, and is then
                // rethrown to the caller of this handler.
                log.ErrorMessage("Segment " + segment + ": " + ex.Message,
                    "Segment " + segment + ": Error parsing EDI-file", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                throw;
            }
        }

        /// <summary>
        /// Acts only at header level, where the loop id is still the "" set by ST. Each pair is
        /// appended at the count of field 30 plus one, so fields 30 and 31 stay parallel. For
        /// example, with two pairs stored the next goes to position 3 of both fields.
        /// </summary>
        private void QTY_Handler(List<etElement> elements)
        {
            if (mstrLoopId != "") return;
            // At least two elements are needed to fill both parallel fields.
            if (elements.Count < 2) return;
            var count = mitemMember.Field(30).count + 1;
            mitemMember.Value(30, count).StringValue = elements[0].DataAsString;
            mitemMember.Value(31, count).StringValue = elements[1].DataAsString;
        }

        /// <summary>
        /// Reads elements 0 to 2 without a length check. An EC with fewer elements throws after its
        /// first writes, and the dispatcher swallows the exception.
        /// </summary>
        private void EC_Handler(List<etElement> elements)
        {
            // INS resets this count, so the first EC of each member writes value 1 of field 98
            // with subvalues 1 to 3.
            mintEC_Count++;
            mitemMember.SubValue(98, mintEC_Count, 1).StringValue = elements[0].DataAsString;
            mitemMember.SubValue(98, mintEC_Count, 2).StringValue = elements[1].DataAsString;
            mitemMember.SubValue(98, mintEC_Count, 3).StringValue = elements[2].DataAsString;
        }

        /// <summary>
        /// Opens the reporting loop. LX steps mLX_CounterReporting only while the loop id is 2700,
        /// 2710 or 2750.
        /// </summary>
        private void LS_Handler()
        {
            mstrLoopId = "2700";
        }

        /// <summary>
        /// Starts a fresh record for each transaction set and stamps it with the group header.
        /// GS_Array entries 2 to 6 go to values 1 to 5 of field 14, with entry 4 formatted as a D8
        /// date and entry 5 as a TM time. Value 6 receives ST's second element when it is present.
        /// A new record has an empty field 35, which makes the next INS take the header snapshot.
        /// </summary>
        private void StartTransactionSet(List<etElement> elements)
        {
            mitemMember = new DynamicArrayNamespace.DynamicArray();
            mitemMember.Value(14, 1).StringValue = GS_Array[2];
            mitemMember.Value(14, 2).StringValue = GS_Array[3];
            mitemMember.Value(14, 3).StringValue = StringFunc.DateFormat(GS_Array[4], "D8");
            mitemMember.Value(14, 4).StringValue = StringFunc.DateFormat(GS_Array[5], "TM");
            mitemMember.Value(14, 5).StringValue = GS_Array[6];
            if (elements.Count > 1) mitemMember.Value(14, 6).StringValue = elements[1].DataAsString;
            // An empty loop id makes header-level REF, DTP and QTY write to their header fields
            // until N1 sets a loop.
            mstrLoopId = "";
        }

        private void N1_Handler(List<etElement> elements)
        {
            // Picks the loop from the qualifier in the first element. Qualifiers not listed change
            // neither the loop id nor the record.
            switch (elements[0].DataAsString)
            {
                // Writes elements 1 to 3 to single-valued fields 2 to 4; a later N1 of the same
                // kind overwrites them.
                case "P5":
                case "41":
                    mstrLoopId = "1000A";
                    mitemMember.Field(2).StringValue = elements[1].DataAsString;
                    mitemMember.Field(3).StringValue = elements[2].DataAsString;
                    mitemMember.Field(4).StringValue = elements[3].DataAsString;
                    break;
                case "40":
                case "IN":
                    // A loop id starting with "1" means a header loop, so 40/IN there fills fields
                    // 5 to 7. Inside a loop id starting with "23" it is stored as 2320 data at the
                    // current HD and COB indexes. In any other loop nothing is written. On an
                    // empty loop id Substring throws ArgumentOutOfRangeException, which the
                    // dispatcher discards.
                    if (mstrLoopId.Substring(0, 1) == "1")
                    {
                        mstrLoopId = "1100B";
                        mitemMember.Field(5).StringValue = elements[1].DataAsString;
                        mitemMember.Field(6).StringValue = elements[2].DataAsString;
                        mitemMember.Field(7).StringValue = elements[3].DataAsString;
                    }
                    else if (mstrLoopId.Substring(0, 2) == "23")
                    {
                        mstrLoopId = "2320";
                        // The qualifier itself goes into field 270, the same field NM1 38/IN/GW
                        // writes, but here with two indexes instead of three.
                        mitemMember.SubValue(270, mHDCounter, mCOB_Counter).StringValue = elements[0].DataAsString;
                        mitemMember.SubValue(267, mHDCounter, mCOB_Counter).StringValue = elements[1].DataAsString;
                        mitemMember.SubValue(268, mHDCounter, mCOB_Counter).StringValue = elements[2].DataAsString;
                        mitemMember.SubValue(269, mHDCounter, mCOB_Counter).StringValue = elements[3].DataAsString;
                    }
                    break;
                case "TV":
                case "BO":
                case "ACV":
                    mstrLoopId = "1100C";
                    // Each TV/BO/ACV entry is appended at the count of field 8 plus one, keeping
                    // fields 8 to 11 parallel, with the qualifier in 11. ACT later uses the same
                    // count, without the plus one, to attach to the latest entry. For example,
                    // with one entry stored this one goes to position 2.
                    var count = mitemMember.Field(8).count + 1;
                    mitemMember.Value(8, count).StringValue = elements[1].DataAsString;
                    mitemMember.Value(9, count).StringValue = elements[2].DataAsString;
                    mitemMember.Value(10, count).StringValue = elements[3].DataAsString;
                    mitemMember.Value(11, count).StringValue = elements[0].DataAsString;
                    break;
                case "75":
                case "IAE":
                    mstrLoopId = "2750";
                    // Writes at the reporting index that the latest LX in the 2700 loops set.
                    mitemMember.Value(186, mLX_CounterReporting).StringValue = elements[1].DataAsString;
                    break;
            } // switch
        }

        /// <summary>
        /// Begins a member. It resets the per-member counters, but mCOB_Counter and m2330_Counter
        /// are left for NM1, HD and COB to reset. mLXCounter starts at 1 here, and HD and NM1
        /// IL/74/PJ set it back to 0.
        /// </summary>
        private void INS_Handler(List<etElement> elements)
        {
            mstrLoopId = "2000";
            mHDCounter = 0;
            mintSchoolCounter = 0;
            mintEmployerCounter = 0;
            mintEC_Count = 0;
            mintDSB_Count = 0;
            mLXCounter = 1;
            // Field 35 is empty only at the first INS after ST, because ST builds a new record.
            // That record is then copied by string value as the header template. At every later
            // INS the finished member is raised first, and the next one starts from a new copy of
            // the template, so no fields carry over from the previous member.
            if (mitemMember.Field(35).StringValue == "")
            {
                mitemMemberHeader = new DynamicArrayNamespace.DynamicArray {StringValue = mitemMember.StringValue};
            }
            else
            {
                WrapUpMember();
                mitemMember = new DynamicArrayNamespace.DynamicArray {StringValue = mitemMemberHeader.StringValue};
            }
            mitemMember.Field(35).StringValue = elements[0].DataAsString;
            mitemMember.Field(36).StringValue = elements[1].DataAsString;
            mitemMember.Field(37).StringValue = elements[2].DataAsString;
            mitemMember.Field(38).StringValue = elements[3].DataAsString;
            mitemMember.Field(39).StringValue = elements[4].DataAsString;
            // Replaces the sub-element separator in element 5 with Unidata.VM, so the parts of
            // that composite become separate values of field 40.
            mitemMember.Field(40).StringValue = elements[5].DataAsString.Replace(ChParserSubElementSeparator.ToString(), Unidata.VM);
            mitemMember.Field(41).StringValue = elements[6].DataAsString;
            mitemMember.Field(42).StringValue = elements[7].DataAsString;
            mitemMember.Field(43).StringValue = elements[8].DataAsString;
            mitemMember.Field(44).StringValue = elements[9].DataAsString;
            // Element 11 is converted as a D8 date with code "D" into field 45. Element 10 and
            // elements 13 to 15 are not stored. Element 16 is read without a length check, so an
            // INS shorter than 17 elements stops here, and its exception is swallowed after fields
            // 35 to 57 have been written.
            mitemMember.Iconv(StringFunc.DateFormat(elements[11].DataAsString, "D8"), "D", 45);
            mitemMember.Field(57).StringValue = elements[12].DataAsString;
            mitemMember.Field(46).StringValue = elements[16].DataAsString;
        }

        /// <summary>
        /// Each COB opens a new 2320 slot under the current HD and restarts the 2330 numbering. For
        /// example, the second COB under HD 1 writes fields 251 to 254 at indexes (1, 2).
        /// </summary>
        private void COB_Handler(List<etElement> elements)
        {
            mCOB_Counter++;
            m2330_Counter = 0;

            // Later N1 40/IN, DTP 344/345 and REF segments write to this COB slot while the loop
            // id stays 2320.
            mstrLoopId = "2320";
            mitemMember.SubValue(251, mHDCounter, mCOB_Counter).StringValue = elements[0].DataAsString;
            mitemMember.SubValue(252, mHDCounter, mCOB_Counter).StringValue = elements[1].DataAsString;
            mitemMember.SubValue(253, mHDCounter, mCOB_Counter).StringValue = elements[2].DataAsString;
            mitemMember.SubValue(254, mHDCounter, mCOB_Counter).StringValue = elements[3].DataAsString;
        }

        /// <summary>
        /// Selects the loop from the qualifier in the first element and stores the name data at the
        /// indexes that loop uses. N3, N4, PER and DMG then follow the loop id set here.
        /// </summary>
        private void NM1_Handler(List<etElement> elements)
        {
            var count = elements.Count;
            int elementNumber;
            // For X318 versions the listed qualifiers go to loop 2100E, with every element copied
            // into field 157. The method returns before mLX_CounterReporting is reset; any other
            // qualifier falls through to the general switch.
            if (X12Version.Contains("X318"))
            {
                switch (elements[0].DataAsString)
                {
                    case "6Y":
                    case "E1":
                    case "S1":
                    case "EI":
                    case "GB":
                    case "GD":
                    case "QD":
                    case "J6":
                    case "LR":
                    case "S3":
                    case "TZ":
                    case "X4":
                    case "EXS":
                        mstrLoopId = "2100E";
                        elementNumber = 1;
                        // The value position is one-based, so value n receives element n-1. For
                        // example, a 9-element NM1 fills values 1 to 9.
                        while (elementNumber <= count)
                        {
                            mitemMember.Value(157, elementNumber).StringValue = elements[elementNumber - 1].DataAsString;
                            elementNumber++;
                        }
                        return;
                } // switch
            }

            // Any NM1 that reaches this point restarts the reporting count, even one whose
            // qualifier matches no case below.
            mLX_CounterReporting = 0;
            switch (elements[0].DataAsString)
            {
                case "IL":
                case "74":
                case "PJ":
                    // A member-name NM1 resets the HD, LX and COB counters, so coverage data that
                    // follows starts again from index 1.
                    mstrLoopId = "2100A";
                    mHDCounter = 0;
                    mLXCounter = 0;
                    mCOB_Counter = 0;
                    elementNumber = 1;
                    while (elementNumber <= count)
                    {
                        mitemMember.Value(61, elementNumber).StringValue = elements[elementNumber - 1].DataAsString;
                        elementNumber++;
                    }
                    // A member with field 35 "Y" saves its whole field 61, and other members
                    // receive that saved text in field 60. This depends on such a member coming
                    // first in the file; before one has appeared, _subscriberInfo holds no value.
                    if (mitemMember.Field(35).StringValue == "Y")
                        _subscriberInfo = mitemMember.Field(61).StringValue;
                    else
                        mitemMember.Field(60).StringValue = _subscriberInfo;
                    break;
                case "70":
                    mstrLoopId = "2100B";
                    elementNumber = 1;
                    while (elementNumber <= count)
                    {
                        mitemMember.Value(87, elementNumber).StringValue = elements[elementNumber - 1].DataAsString;
                        elementNumber++;
                    }
                    break;
                case "ES":
                case "36":
                    mstrLoopId = "2100D";
                    // Each employer NM1 takes the next index. Element 1 is skipped, elements 2 to
                    // 6 become subvalues 1 to 5 of field 101, and the count guards stop short
                    // segments early without an exception.
                    mintEmployerCounter++;
                    mitemMember.Value(100, mintEmployerCounter).StringValue = elements[0].DataAsString;
                    if (count > 2) mitemMember.SubValue(101, mintEmployerCounter, 1).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.SubValue(101, mintEmployerCounter, 2).StringValue = elements[3].DataAsString;
                    if (count > 4) mitemMember.SubValue(101, mintEmployerCounter, 3).StringValue = elements[4].DataAsString;
                    if (count > 5) mitemMember.SubValue(101, mintEmployerCounter, 4).StringValue = elements[5].DataAsString;
                    if (count > 6) mitemMember.SubValue(101, mintEmployerCounter, 5).StringValue = elements[6].DataAsString;
                    if (count > 7) mitemMember.Value(102, mintEmployerCounter).StringValue = elements[7].DataAsString;
                    if (count > 8) mitemMember.Value(103, mintEmployerCounter).StringValue = elements[8].DataAsString;
                    break;
                case "31":
                    // Only sets the loop. N3 and N4 in loop 2100C then fill fields 94 to 97.
                    mstrLoopId = "2100C";
                    break;
                case "45":
                    mstrLoopId = "2100H";
                    // Elements 2 to 6 go to values 1 to 5 of field 169; the count guards cover
                    // short segments.
                    if (count > 2) mitemMember.Value(169, 1).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.Value(169, 2).StringValue = elements[3].DataAsString;
                    if (count > 4) mitemMember.Value(169, 3).StringValue = elements[4].DataAsString;
                    if (count > 5) mitemMember.Value(169, 4).StringValue = elements[5].DataAsString;
                    if (count > 6) mitemMember.Value(169, 5).StringValue = elements[6].DataAsString;
                    break;
                case "P3":
                case "3D":
                case "1X":
                case "80":
                case "FA":
                case "OD":
                case "QA":
                case "QN":
                case "Y2":
                    // The provider is stored at the current HD and LX, so it belongs to the LX
                    // that last raised mLXCounter.
                    mstrLoopId = "2310";
                    mitemMember.SubValue(225, mHDCounter, mLXCounter).StringValue = elements[0].DataAsString;
                    if (count > 2) mitemMember.TextValue(226, mHDCounter, mLXCounter, 1).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.TextValue(226, mHDCounter, mLXCounter, 2).StringValue = elements[3].DataAsString;
                    if (count > 4) mitemMember.TextValue(226, mHDCounter, mLXCounter, 3).StringValue = elements[4].DataAsString;
                    if (count > 5) mitemMember.TextValue(226, mHDCounter, mLXCounter, 4).StringValue = elements[5].DataAsString;
                    if (count > 6) mitemMember.TextValue(226, mHDCounter, mLXCounter, 5).StringValue = elements[6].DataAsString;
                    if (count > 7) mitemMember.SubValue(227, mHDCounter, mLXCounter).StringValue = elements[7].DataAsString;
                    if (count > 8) mitemMember.SubValue(228, mHDCounter, mLXCounter).StringValue = elements[8].DataAsString;
                    if (count > 9) mitemMember.SubValue(229, mHDCounter, mLXCounter).StringValue = elements[9].DataAsString;
                    break;
                // S3 reaches this case only when X12Version lacks "X318", because the X318 branch
                // above returns for S3 first.
                case "S3":
                    mstrLoopId = "2100F";
                    if (count > 2) mitemMember.Value(136, 1).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.Value(136, 2).StringValue = elements[3].DataAsString;
                    if (count > 4) mitemMember.Value(136, 3).StringValue = elements[4].DataAsString;
                    if (count > 5) mitemMember.Value(136, 4).StringValue = elements[5].DataAsString;
                    if (count > 6) mitemMember.Value(136, 5).StringValue = elements[6].DataAsString;
                    if (count > 7) mitemMember.Field(137).StringValue = elements[7].DataAsString;
                    if (count > 8) mitemMember.Field(138).StringValue = elements[8].DataAsString;
                    break;
                case "M8":
                    mstrLoopId = "2100E";
                    // The school index advances even when the name element is missing, so N3, N4
                    // and PER still get their own slot.
                    mintSchoolCounter++;
                    if (count > 2) mitemMember.Value(120, mintSchoolCounter).StringValue = elements[2].DataAsString;
                    break;
                case "TZ":
                case "E1":
                case "EI":
                case "QD":
                case "S1":
                case "6Y":
                case "9K":
                case "X4":
                case "GB":
                case "GD":
                case "J6":
                case "EXS":
                    // For X318 versions only 9K reaches this case, because the X318 branch returns
                    // first for the other qualifiers listed here. The data goes to field 157, as
                    // in that branch.
                    mstrLoopId = "2100G";
                    elementNumber = 1;
                    while (elementNumber <= count)
                    {
                        mitemMember.Value(157, elementNumber).StringValue = elements[elementNumber - 1].DataAsString;
                        elementNumber++;
                    }
                    break;
                case "38":
                case "IN":
                case "GW":
                    // Each entry takes the next position under the current HD and COB, addressed
                    // by three indexes. Elements 1 and 3 to 6 are not stored; element 2 goes to
                    // field 267, element 7 to 268 and element 8 to 269.
                    mstrLoopId = "2330";
                    m2330_Counter++;
                    mitemMember.TextValue(270, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[0].DataAsString;
                    if (count > 2) mitemMember.TextValue(267, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[2].DataAsString;
                    if (count > 7) mitemMember.TextValue(268, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[7].DataAsString;
                    if (count > 8) mitemMember.TextValue(269, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[8].DataAsString;
                    break;
            } // switch
        }

        /// <summary>
        /// Routes address lines by the loop id that the preceding NM1 or N1 set. The first line
        /// always replaces the first value, and the second line is written only when it is present
        /// and non-empty. Loop ids not listed, such as 1000A or 2000, drop the segment.
        /// </summary>
        private void N3_Handler(List<etElement> elements)
        {
            switch (mstrLoopId)
            {
                case "2100A":
                    mitemMember.Field(69).StringValue = elements[0].DataAsString;
                    if (elements.Count > 1 && elements[1].DataAsString != "") mitemMember.Value(69, 2).StringValue = elements[1].DataAsString;
                    break;
                case "2100B":
                case "2100C":
                    mitemMember.Field(94).StringValue = elements[0].DataAsString;
                    if (elements.Count > 1 && elements[1].DataAsString != "") mitemMember.Value(94, 2).StringValue = elements[1].DataAsString;
                    break;
                case "2100D":
                    // Repeating loops write at their counter index; the second line becomes
                    // subvalue 2 of that index.
                    mitemMember.Value(104, mintEmployerCounter).StringValue = elements[0].DataAsString;
                    if (elements.Count > 1 && elements[1].DataAsString != "")
                    {
                        mitemMember.SubValue(104, mintEmployerCounter, 2).StringValue = elements[1].DataAsString;
                    }
                    break;
                case "2100E":
                    // When EdiVersion contains "318", the address goes to the same fields 165 to
                    // 168 that loop 2100G uses, matching the NM1 routing for X318. Otherwise it
                    // goes to the school fields at mintSchoolCounter.
                    if (EdiVersion.Contains("318"))
                    {
                        mitemMember.Field(165).StringValue = elements[0].DataAsString;
                        if (elements.Count > 1 && elements[1].DataAsString != "")
                        {
                            mitemMember.Value(165, 2).StringValue = elements[1].DataAsString;
                        }
                    }
                    else
                    {
                        mitemMember.Value(123, mintSchoolCounter).StringValue = elements[0].DataAsString;
                        if (elements.Count > 1 && elements[1].DataAsString != "")
                        {
                            mitemMember.SubValue(123, mintSchoolCounter, 2).StringValue = elements[1].DataAsString;
                        }
                    }
                    break;
                case "2100F":
                    mitemMember.Field(141).StringValue = elements[0].DataAsString;
                    if (elements.Count > 1 && elements[1].DataAsString != "") mitemMember.Value(141, 2).StringValue = elements[1].DataAsString;
                    break;
                case "2100G":
                    mitemMember.Field(165).StringValue = elements[0].DataAsString;
                    if (elements.Count > 1 && elements[1].DataAsString != "") mitemMember.Value(165, 2).StringValue = elements[1].DataAsString;
                    break;
                case "2100H":
                    mitemMember.Field(170).StringValue = elements[0].DataAsString;
                    if (elements.Count > 1 && elements[1].DataAsString != "") mitemMember.Value(170, 2).StringValue = elements[1].DataAsString;
                    break;
                case "2310":
                    mitemMember.SubValue(230, mHDCounter, mLXCounter).StringValue = elements[0].DataAsString;
                    // In loop 2310 the second line is appended to the same subvalue, joined by
                    // Unidata.TM, instead of going to a separate position.
                    if (elements.Count > 1 && elements[1].DataAsString != "") mitemMember.SubValue(230, mHDCounter, mLXCounter).StringValue += Unidata.TM + elements[1].DataAsString;
                    break;
                case "2330":
                    mitemMember.TextValue(280, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[0].DataAsString;
                    if (elements.Count > 1 && elements[1].DataAsString != "") mitemMember.TextValue(281, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[1].DataAsString;
                    break;
            } // switch
        }

        /// <summary>
        /// Stores element 0 and element 1 in their own fields, then elements 2 and 3 and element 6
        /// as a set of values. Elements 4 and 5 are kept only in loops 2100A and 2310. For example,
        /// a 7-element N4 in loop 2100C writes elements 0, 1, 2, 3 and 6.
        /// </summary>
        private void N4_Handler(List<etElement> elements)
        {
            var count = elements.Count;
            switch (mstrLoopId)
            {
                case "2100A":
                    mitemMember.Field(70).StringValue = elements[0].DataAsString;
                    if (count > 1) mitemMember.Field(71).StringValue = elements[1].DataAsString;
                    // In loop 2100A, elements 2 to 6 all go to values 1 to 5 of field 72.
                    if (count > 2) mitemMember.Value(72, 1).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.Value(72, 2).StringValue = elements[3].DataAsString;
                    if (count > 4) mitemMember.Value(72, 3).StringValue = elements[4].DataAsString;
                    if (count > 5) mitemMember.Value(72, 4).StringValue = elements[5].DataAsString;
                    if (count > 6) mitemMember.Value(72, 5).StringValue = elements[6].DataAsString;
                    break;
                case "2100C":
                    mitemMember.Field(95).StringValue = elements[0].DataAsString;
                    if (count > 1) mitemMember.Field(96).StringValue = elements[1].DataAsString;
                    if (count > 2) mitemMember.Value(97, 1).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.Value(97, 2).StringValue = elements[3].DataAsString;
                    if (count > 6) mitemMember.Value(97, 3).StringValue = elements[6].DataAsString;
                    break;
                case "2100D":
                    mitemMember.Value(105, mintEmployerCounter).StringValue = elements[0].DataAsString;
                    if (count > 1) mitemMember.Value(106, mintEmployerCounter).StringValue = elements[1].DataAsString;
                    if (count > 2) mitemMember.SubValue(107, mintEmployerCounter, 1).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.SubValue(107, mintEmployerCounter, 2).StringValue = elements[3].DataAsString;
                    if (count > 6) mitemMember.SubValue(107, mintEmployerCounter, 3).StringValue = elements[6].DataAsString;
                    break;
                case "2100E":
                    if (EdiVersion.Contains("318"))
                    {
                        mitemMember.Field(166).StringValue = elements[0].DataAsString;
                        if (count > 1) mitemMember.Field(167).StringValue = elements[1].DataAsString;
                        if (count > 2) mitemMember.Value(168, 1).StringValue = elements[2].DataAsString;
                        if (count > 3) mitemMember.Value(168, 2).StringValue = elements[3].DataAsString;
                        if (count > 6) mitemMember.Value(168, 3).StringValue = elements[6].DataAsString;
                    }
                    else
                    {
                        mitemMember.Value(124, mintSchoolCounter).StringValue = elements[0].DataAsString;
                        if (count > 1) mitemMember.Value(125, mintSchoolCounter).StringValue = elements[1].DataAsString;
                        if (count > 2) mitemMember.SubValue(126, mintSchoolCounter, 1).StringValue = elements[2].DataAsString;
                        if (count > 3) mitemMember.SubValue(126, mintSchoolCounter, 2).StringValue = elements[3].DataAsString;
                        if (count > 6) mitemMember.SubValue(126, mintSchoolCounter, 3).StringValue = elements[6].DataAsString;
                    }
                    break;
                case "2100F":
                    mitemMember.Field(142).StringValue = elements[0].DataAsString;
                    if (count > 1) mitemMember.Field(143).StringValue = elements[1].DataAsString;
                    if (count > 2) mitemMember.Value(144, 1).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.Value(144, 2).StringValue = elements[3].DataAsString;
                    if (count > 6) mitemMember.Value(144, 3).StringValue = elements[6].DataAsString;
                    break;
                case "2100G":
                    mitemMember.Field(166).StringValue = elements[0].DataAsString;
                    if (count > 1) mitemMember.Field(167).StringValue = elements[1].DataAsString;
                    if (count > 2) mitemMember.Value(168, 1).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.Value(168, 2).StringValue = elements[3].DataAsString;
                    if (count > 6) mitemMember.Value(168, 3).StringValue = elements[6].DataAsString;
                    break;
                case "2100H":
                    mitemMember.Field(171).StringValue = elements[0].DataAsString;
                    if (count > 1) mitemMember.Field(172).StringValue = elements[1].DataAsString;
                    if (count > 2) mitemMember.Value(173, 1).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.Value(173, 2).StringValue = elements[3].DataAsString;
                    if (count > 6) mitemMember.Value(173, 3).StringValue = elements[6].DataAsString;
                    break;
                case "2310":
                    // In loop 2310 each element has its own field at the current HD and LX:
                    // elements 0 to 2 go to fields 231 to 233, and elements 3 to 6 go to fields
                    // 236 to 239.
                    mitemMember.SubValue(231, mHDCounter, mLXCounter).StringValue = elements[0].DataAsString;
                    if (count > 1) mitemMember.SubValue(232, mHDCounter, mLXCounter).StringValue = elements[1].DataAsString;
                    if (count > 2) mitemMember.SubValue(233, mHDCounter, mLXCounter).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.SubValue(236, mHDCounter, mLXCounter).StringValue = elements[3].DataAsString;
                    if (count > 4) mitemMember.SubValue(237, mHDCounter, mLXCounter).StringValue = elements[4].DataAsString;
                    if (count > 5) mitemMember.SubValue(238, mHDCounter, mLXCounter).StringValue = elements[5].DataAsString;
                    if (count > 6) mitemMember.SubValue(239, mHDCounter, mLXCounter).StringValue = elements[6].DataAsString;
                    break;
                case "2330":
                    // 2330 data is addressed by HD, COB and 2330 entry, so it belongs to the NM1
                    // 38/IN/GW that came just before.
                    mitemMember.TextValue(282, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[0].DataAsString;
                    if (count > 1) mitemMember.TextValue(283, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[1].DataAsString;
                    if (count > 2) mitemMember.TextValue(284, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.TextValue(285, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[3].DataAsString;
                    if (count > 6) mitemMember.TextValue(286, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[6].DataAsString;
                    break;
            } // switch
        }

        /// <summary>
        /// Attaches to the latest 1100C entry by using the count of field 8 without adding one. For
        /// example, after two TV/BO/ACV N1s it writes value 2 of field 19.
        /// </summary>
        private void ACT_Handler(List<etElement> elements)
        {
            var count = mitemMember.Field(8).count;
            mitemMember.Value(19, count).StringValue = elements[0].DataAsString;
            // Element 5 is read without a length check. A shorter ACT writes field 19 and then
            // throws, and the dispatcher swallows the exception.
            if (elements[5].DataAsString == "") return;
            mitemMember.SubValue(19, count, 2).StringValue = elements[5].DataAsString;
        }

        /// <summary>
        /// Contact numbers come in qualifier/number pairs starting at element 2. For example, a
        /// 6-element PER gives pairs (2,3) and (4,5). A pair missing its number makes the read past
        /// the end throw after the qualifier is written, and the exception is swallowed.
        /// </summary>
        private void PER_Handler(List<etElement> elements)
        {
            switch (mstrLoopId)
            {
                case "2100A":
                    var elementIndex = 2;
                    while (elementIndex < elements.Count)
                    {
                        // The qualifier and the number are both written with position -1, the same
                        // for every pair, which keeps fields 67 and 68 parallel.
                        mitemMember.Value(67, -1).StringValue = elements[elementIndex].DataAsString;
                        mitemMember.Value(68, -1).StringValue = elements[elementIndex + 1].DataAsString;
                        elementIndex += 2;
                    }
                    break;
                case "2100D":
                    // In employer and school loops, element 1 is also stored at the entity's
                    // index; the pairs go into that index's subvalues.
                    if (elements.Count > 1) mitemMember.Value(110, mintEmployerCounter).StringValue = elements[1].DataAsString;
                    elementIndex = 2;
                    while (elementIndex < elements.Count)
                    {
                        mitemMember.SubValue(108, mintEmployerCounter, -1).StringValue = elements[elementIndex].DataAsString;
                        mitemMember.SubValue(109, mintEmployerCounter, -1).StringValue = elements[elementIndex + 1].DataAsString;
                        elementIndex += 2;
                    }
                    break;
                case "2100E":
                    // Uses X12Version to choose between the 2100G-style fields 163/164 and the
                    // school fields, following the same split NM1 made when it set loop 2100E.
                    if (X12Version.Contains("X318"))
                    {
                        elementIndex = 2;
                        while (elementIndex < elements.Count)
                        {
                            mitemMember.Value(163, -1).StringValue = elements[elementIndex].DataAsString;
                            mitemMember.Value(164, -1).StringValue = elements[elementIndex + 1].DataAsString;
                            elementIndex += 2;
                        }
                    }
                    else
                    {
                        if (elements.Count > 1)
                            mitemMember.Value(127, mintSchoolCounter).StringValue = elements[1].DataAsString;

                        for (int index = 2; index < elements.Count; index += 2)
                        {
                            mitemMember.SubValue(121, mintSchoolCounter, -1).StringValue = elements[index].DataAsString;
                            mitemMember.SubValue(122, mintSchoolCounter, -1).StringValue = elements[index + 1].DataAsString;
                        }
                    }
                    break;
                case "2100F":
                    elementIndex = 2;
                    while (elementIndex < elements.Count)
                    {
                        mitemMember.Value(139, -1).StringValue = elements[elementIndex].DataAsString;
                        mitemMember.Value(140, -1).StringValue = elements[elementIndex + 1].DataAsString;
                        elementIndex += 2;
                    }
                    break;
                case "2100G":
                    elementIndex = 2;
                    while (elementIndex < elements.Count)
                    {
                        mitemMember.Value(163, -1).StringValue = elements[elementIndex].DataAsString;
                        mitemMember.Value(164, -1).StringValue = elements[elementIndex + 1].DataAsString;
                        elementIndex += 2;
                    }
                    break;
                case "2310":
                    elementIndex = 2;
                    while (elementIndex < elements.Count)
                    {
                        // In loop 2310 the first pair fills the subvalue, and later pairs are
                        // appended with Unidata.TM. This keeps all numbers of one provider in a
                        // single subvalue, parallel across 234 and 235.
                        if (mitemMember.SubValue(234, mHDCounter, mLXCounter).StringValue == "")
                        {
                            mitemMember.SubValue(234, mHDCounter, mLXCounter).StringValue = elements[elementIndex].DataAsString;
                            mitemMember.SubValue(235, mHDCounter, mLXCounter).StringValue = elements[elementIndex + 1].DataAsString;
                        }
                        else
                        {
                            mitemMember.SubValue(234, mHDCounter, mLXCounter).StringValue += Unidata.TM + elements[elementIndex].DataAsString;
                            mitemMember.SubValue(235, mHDCounter, mLXCounter).StringValue += Unidata.TM + elements[elementIndex + 1].DataAsString;
                        }
                        elementIndex += 2;
                    }
                    break;
                case "2330":
                    // Only the first pair is kept, and element 3 is read without a length check.
                    mitemMember.TextValue(288, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[2].DataAsString;
                    mitemMember.TextValue(289, mHDCounter, mCOB_Counter, m2330_Counter).StringValue = elements[3].DataAsString;
                    break;
            } // switch
        }

        /// <summary>
        /// Used only for the member loop (2100A) and loop 2100B. The date in element 1 is formatted
        /// using the qualifier in element 0, then converted with code "D".
        /// </summary>
        private void DMG_Handler(List<etElement> elements)
        {
            var count = elements.Count;
            switch (mstrLoopId)
            {
                case "2100A":
                    mitemMember.Iconv(StringFunc.DateFormat(elements[1].DataAsString, elements[0].DataAsString), "D", 73);
                    mitemMember.Field(74).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.Field(75).StringValue = elements[3].DataAsString;
                    // Repetitions in element 4 become Unidata.VM and components become
                    // Unidata.SVM, so the list and its parts can be addressed in field 76.
                    if (count > 4) mitemMember.Field(76).StringValue = elements[4].DataAsString.Replace(ParserRepetitionSeparator.ToString(), Unidata.VM).Replace(ChParserSubElementSeparator.ToString(), Unidata.SVM);
                    if (count > 5) mitemMember.Value(77, 1).StringValue = elements[5].DataAsString;
                    // Element 5 fills value 1 and element 10 value 2; elements 6 to 9 are not
                    // stored.
                    if (count > 10) mitemMember.Value(77, 2).StringValue = elements[10].DataAsString;
                    break;
                case "2100B":
                    mitemMember.Iconv(StringFunc.DateFormat(elements[1].DataAsString, elements[0].DataAsString), "D", 92);
                    mitemMember.Field(93).StringValue = elements[2].DataAsString;
                    if (count > 3) mitemMember.Field(91).StringValue = elements[3].DataAsString;
                    if (count > 4) mitemMember.Field(90).StringValue = elements[4].DataAsString.Replace(ParserRepetitionSeparator.ToString(), Unidata.VM).Replace(ChParserSubElementSeparator.ToString(), Unidata.SVM);
                    if (count > 5) mitemMember.Value(89, 1).StringValue = elements[5].DataAsString;
                    if (count > 10) mitemMember.Value(89, 2).StringValue = elements[10].DataAsString;
                    break;
            } // switch
        }

        /// <summary>
        /// Chooses the target by loop id. Each date is formatted using the qualifier in element 1
        /// and converted with code "D", except in loop 2300 where the formatted text is stored as
        /// it is. Loops not listed drop the segment.
        /// </summary>
        private void DTP_Handler(List<etElement> elements)
        {
            switch (mstrLoopId)
            {
                case "":
                    mitemMember.Value(28, -1).StringValue = elements[0].DataAsString;
                    // The qualifier is written at position -1 of field 28, and the date at the
                    // next free position of field 29 (count plus one). For example, with two
                    // header dates stored, the third goes to value 3.
                    mitemMember.Iconv(StringFunc.DateFormat(elements[2].DataAsString, elements[1].DataAsString), "D", 29, mitemMember.Field(29).count + 1);
                    break;
                case "2000":
                    mitemMember.Value(52, -1).StringValue = elements[0].DataAsString;
                    mitemMember.Iconv(StringFunc.DateFormat(elements[2].DataAsString, elements[1].DataAsString), "D", 53, mitemMember.Field(53).count + 1);
                    break;
                case "2200":
                    // Only qualifiers 360 and 361 are kept in loop 2200, each stored at the index
                    // of the latest DSB; other qualifiers are dropped.
                    if (elements[0].DataAsString == "360")
                    {
                        mitemMember.Iconv(StringFunc.DateFormat(elements[2].DataAsString, elements[1].DataAsString), "D", 184, mintDSB_Count);
                        break;
                    }
                    if (elements[0].DataAsString == "361")
                    {
                        mitemMember.Iconv(StringFunc.DateFormat(elements[2].DataAsString, elements[1].DataAsString), "D", 185, mintDSB_Count);
                    }
                    break;
                case "2300":
                    mitemMember.SubValue(199, mHDCounter, -1).StringValue = elements[0].DataAsString;
                    mitemMember.SubValue(200, mHDCounter, -1).StringValue = StringFunc.DateFormat(elements[2].DataAsString, elements[1].DataAsString);
                    break;
                case "2320":
                    // Only qualifiers 344 and 345 are kept in loop 2320, each stored at the
                    // current HD and COB.
                    if (elements[0].DataAsString == "344")
                    {
                        mitemMember.Iconv(StringFunc.DateFormat(elements[2].DataAsString, elements[1].DataAsString), "D", 272, mHDCounter, mCOB_Counter);
                        break;
                    }
                    if (elements[0].DataAsString == "345")
                    {
                        mitemMember.Iconv(StringFunc.DateFormat(elements[2].DataAsString, elements[1].DataAsString), "D", 273, mHDCounter, mCOB_Counter);
                    }
                    break;
                case "2710":
                case "2750":
                    // A DTP in loop 2710 moves the loop id to 2750. REF and DTP segments that
                    // follow keep writing at the same reporting index until the next LX raises it.
                    mstrLoopId = "2750";
                    mitemMember.Value(189, mLX_CounterReporting).StringValue = elements[1].DataAsString;
                    mitemMember.Value(190, mLX_CounterReporting).StringValue = elements[2].DataAsString;
                    break;
            } // switch
        }

        /// <summary>
        /// Copies every element into field 78, with element n-1 going to value n. A second ICM in
        /// the same member overwrites positions it shares with the first.
        /// </summary>
        private void ICM_Handler(List<etElement> elements)
        {
            var index = 0;
            while (index < elements.Count)
            {
                mitemMember.Value(78, index + 1).StringValue = elements[index].DataAsString;
                ++index;
            }
        }

        /// <summary>
        /// Appends one language entry at the count of field 81 plus one, keeping fields 81 to 83
        /// parallel. A non-empty element 2 becomes subvalue 2 of that field 82 position. For
        /// example, with one entry stored, the next goes to position 2.
        /// </summary>
        private void LUI_Handler(List<etElement> elements)
        {
            var count = mitemMember.Field(81).count + 1;
            mitemMember.Value(81, count).StringValue = elements[0].DataAsString;
            mitemMember.Value(82, count).StringValue = elements[1].DataAsString;
            if (elements.Count > 2 && elements[2].DataAsString != "")
            {
                mitemMember.SubValue(82, count, 2).StringValue = elements[2].DataAsString;
            }
            if (elements.Count > 3) mitemMember.Value(83, count).StringValue = elements[3].DataAsString;
        }

        /// <summary>
        /// Stores the amount with conversion code "MR2" next to its qualifier, either as a
        /// member-level list or per HD. Other loops drop the segment.
        /// </summary>
        private void AMT_Handler(List<etElement> elements)
        {
            switch (mstrLoopId)
            {
                case "2100A":
                    mitemMember.Value(79, -1).StringValue = elements[0].DataAsString;
                    mitemMember.Iconv(elements[1].DataAsString, "MR2", 80, -1);
                    break;
                case "2300":
                    mitemMember.SubValue(201, mHDCounter, -1).StringValue = elements[0].DataAsString;
                    mitemMember.Iconv(elements[1].DataAsString, "MR2", 202, mHDCounter, -1);
                    break;
            } // switch
        }

        /// <summary>
        /// Chooses the target by loop id and by the qualifier in element 0. Qualifiers without
        /// their own field are kept as qualifier/value pairs.
        /// </summary>
        private void REF_Handler(List<etElement> elements)
        {
            switch (mstrLoopId)
            {
                case "":
                    // At header level only qualifier 38 is kept, in field 27.
                    if (elements[0].DataAsString == "38")
                        mitemMember.Field(27).StringValue = elements[1].DataAsString;
                    break;
                case "2000":
                    switch (elements[0].DataAsString)
                    {
                        case "0F":
                            mitemMember.Field(48).StringValue = elements[1].DataAsString;
                            // The return here ends the method, with the same effect as the breaks
                            // used elsewhere.
                            return;
                        case "1L":
                            mitemMember.Field(49).StringValue = elements[1].DataAsString;
                            return;
                        default:
                            // QQ gets its own field 56 only when X12Version lacks "5010X220".
                            // Otherwise QQ is stored like any other qualifier, as a pair in fields
                            // 50 and 51.
                            if (X12Version.IndexOf("5010X220") < 0 && elements[0].DataAsString == "QQ")
                            {
                                mitemMember.Field(56).StringValue = elements[1].DataAsString;
                                break;
                            }
                            mitemMember.Value(50, -1).StringValue = elements[0].DataAsString;
                            mitemMember.Value(51, -1).StringValue = elements[1].DataAsString;
                            break;
                    }
                    break;
                case "2300":
                    // Under HD, QQ fills a single value of field 205 at the current HD; any other
                    // qualifier is added as a pair in fields 203 and 204.
                    if (elements[0].DataAsString == "QQ")
                    {
                        mitemMember.Value(205, mHDCounter).StringValue = elements[1].DataAsString;
                        break;
                    }
                    mitemMember.SubValue(203, mHDCounter, -1).StringValue = elements[0].DataAsString;
                    mitemMember.SubValue(204, mHDCounter, -1).StringValue = elements[1].DataAsString;
                    break;
                case "2320":
                    mitemMember.TextValue(265, mHDCounter, mCOB_Counter, -1).StringValue = elements[0].DataAsString;
                    mitemMember.TextValue(266, mHDCounter, mCOB_Counter, -1).StringValue = elements[1].DataAsString;
                    break;
                case "2710":
                case "2750":
                    // A REF in loop 2710 moves the loop id to 2750, just as DTP does, so later
                    // reporting data stays at the same index.
                    mstrLoopId = "2750";
                    mitemMember.SubValue(187, mLX_CounterReporting, -1).StringValue = elements[0].DataAsString;
                    mitemMember.SubValue(188, mLX_CounterReporting, -1).StringValue = elements[1].DataAsString;
                    break;
            } // switch
        }

        /// <summary>
        /// Reads elements 0 to 2 without a length check; a shorter HLH throws part way, and the
        /// dispatcher swallows the exception.
        /// </summary>
        private void HLH_Handler(List<etElement> elements)
        {
            mitemMember.Field(84).StringValue = elements[0].DataAsString;
            mitemMember.Field(85).StringValue = elements[1].DataAsString;
            mitemMember.Field(86).StringValue = elements[2].DataAsString;
        }

        /// <summary>
        /// Keeps only element 2, storing it at the current HD and LX.
        /// </summary>
        private void PRV_Handler(List<etElement> elements)
        {
            mitemMember.SubValue(245, mHDCounter, mLXCounter).StringValue = elements[2].DataAsString;
        }

        /// <summary>
        /// Stores place data at the current HD and LX. Element 2 is converted as a D8 date into
        /// field 241, elements 1, 3 and 4 go to fields 244, 243 and 242, and a length check is
        /// missing for all five elements.
        /// </summary>
        private void PLA_Handler(List<etElement> elements)
        {
            mitemMember.SubValue(240, mHDCounter, mLXCounter).StringValue = elements[0].DataAsString;
            mitemMember.Iconv(StringFunc.DateFormat(elements[2].DataAsString, "D8"), "D", 241, mHDCounter, mLXCounter);
            mitemMember.SubValue(244, mHDCounter, mLXCounter).StringValue = elements[1].DataAsString;
            mitemMember.SubValue(243, mHDCounter, mLXCounter).StringValue = elements[3].DataAsString;
            mitemMember.SubValue(242, mHDCounter, mLXCounter).StringValue = elements[4].DataAsString;
        }

        private void DSB_Handler(List<etElement> elements)
        {
            // The index comes from the number of DSB entries already in field 180, so repeated
            // DSBs append. Setting loop 2200 sends the DTP 360/361 that follow to this same index.
            mintDSB_Count = mitemMember.Field(180).count + 1;
            mstrLoopId = "2200";
            mitemMember.Value(180, mintDSB_Count).StringValue = elements[0].DataAsString;
            // Elements 1 to 5 are not stored; elements 6 and 7 go to fields 181 and 182.
            mitemMember.Value(181, mintDSB_Count).StringValue = elements[6].DataAsString;
            mitemMember.Value(182, mintDSB_Count).StringValue = elements[7].DataAsString;
        }

        private void IDC_Handler(List<etElement> elements)
        {
            // The next card position is one past the number of subvalues already under the current
            // HD in field 206, keeping fields 206 to 209 parallel within that HD.
            var count = mitemMember.Value(206, mHDCounter).count + 1;
            mitemMember.SubValue(206, mHDCounter, count).StringValue = elements[0].DataAsString;
            mitemMember.SubValue(207, mHDCounter, count).StringValue = elements[1].DataAsString;
            mitemMember.SubValue(208, mHDCounter, count).StringValue = elements[2].DataAsString;
            mitemMember.SubValue(209, mHDCounter, count).StringValue = elements[3].DataAsString;
        }

        /// <summary>
        /// Opens a new coverage slot. It moves the loop to 2300 and resets the LX and COB counters,
        /// so 2310, 2320 and 2330 data numbers from 1 under this HD. Elements 1 and 5 to 7 are not
        /// stored, and element 8 is read without a length check.
        /// </summary>
        private void HD_Handler(List<etElement> elements)
        {
            mstrLoopId = "2300";
            mHDCounter++;
            mLXCounter = 0;
            mCOB_Counter = 0;
            mitemMember.Value(195, mHDCounter).StringValue = elements[0].DataAsString;
            mitemMember.Value(196, mHDCounter).StringValue = elements[2].DataAsString;
            mitemMember.Value(197, mHDCounter).StringValue = elements[3].DataAsString;
            mitemMember.Value(198, mHDCounter).StringValue = elements[4].DataAsString;
            mitemMember.Value(210, mHDCounter).StringValue = elements[8].DataAsString;
        }

        private void LX_Handler(List<etElement> elements)
        {
            // Contains("23") is true for loop ids 2300, 2310, 2320 and 2330. For example, after HD
            // the loop is 2300, so LX moves it to 2310 with mLXCounter 1, and another LX makes it
            // 2.
            if (mstrLoopId.Contains("23"))
            {
                mstrLoopId = "2310";
                mLXCounter++;
            }
            else
            {
                // Outside the coverage and reporting loops, LX changes nothing.
                if (!(mstrLoopId == "2700") && !(mstrLoopId == "2710") && !(mstrLoopId == "2750"))
                    return;
                mstrLoopId = "2710";
                mLX_CounterReporting++;
            }
        }

        /// <summary>
        /// Needs the record that ST created, and it fills both the interchange fields and the BGN
        /// fields.
        /// </summary>
        private void BGN_Handler(List<etElement> elements)
        {
            // Copies ISA_Array entries into field 1 values 1 to 12, in the order 6, 5, 1, 2, 3, 4,
            // 7, 8, 9, 10, 13, 14. Entry 9 is formatted as a D6 date and entry 10 as a TM time.
            mitemMember.Value(1, 1).StringValue = ISA_Array[6];
            mitemMember.Value(1, 2).StringValue = ISA_Array[5];
            mitemMember.Value(1, 3).StringValue = ISA_Array[1];
            mitemMember.Value(1, 4).StringValue = ISA_Array[2];
            mitemMember.Value(1, 5).StringValue = ISA_Array[3];
            mitemMember.Value(1, 6).StringValue = ISA_Array[4];
            mitemMember.Value(1, 7).StringValue = ISA_Array[7];
            mitemMember.Value(1, 8).StringValue = ISA_Array[8];
            mitemMember.Value(1, 9).StringValue = StringFunc.DateFormat(ISA_Array[9], "D6");
            mitemMember.Value(1, 10).StringValue = StringFunc.DateFormat(ISA_Array[10], "TM");
            mitemMember.Value(1, 11).StringValue = ISA_Array[13];
            mitemMember.Value(1, 12).StringValue = ISA_Array[14];
            mitemMember.Field(20).StringValue = elements[0].DataAsString;
            mitemMember.Field(21).StringValue = elements[1].DataAsString;
            mitemMember.Iconv(StringFunc.DateFormat(elements[2].DataAsString, "D8"), "D", 22);
            // The time is formatted with "TM" and converted with code "MT" into field 23. Element
            // 6 is not stored; element 7 goes to field 26.
            mitemMember.Iconv(StringFunc.DateFormat(elements[3].DataAsString, "TM"), "MT", 23);
            mitemMember.Field(24).StringValue = elements[4].DataAsString;
            mitemMember.Field(25).StringValue = elements[5].DataAsString;
            mitemMember.Field(26).StringValue = elements[7].DataAsString;
        }

        /// <summary>
        /// Closes the current member. When CheckLimits returns true for the current count, nothing
        /// is counted or raised. Otherwise the counter rises, field 12 gets the file name, and
        /// subscribers run before this method returns.
        /// </summary>
        private void WrapUpMember()
        {
            if (CheckLimits(m834Counter)) return;
            ++m834Counter;
            mitemMember.Field(12).StringValue = _shortFilename;
            OnClaimIsReady(EventArgs.Empty);
        }

        protected virtual void OnClaimIsReady(EventArgs e)
        {
            // Copies the delegate to a local before the null check, so a subscriber that detaches
            // between the check and the call cannot cause a null invocation.
            EventHandler eventHandler = ClaimIsReady;
            eventHandler?.Invoke(this, e);
        }
    }
}
