/*
 * Returns three fixed string-to-string tables, one per method, each pairing an upper-case field
 * name with a companion field name. Numbered families pair each index with the same index on the
 * companion side, such as MEMBERID4 to MEMBERIDTYPE4 or REFERENCEID12 to REFERENCEQUAL12, while
 * other names pair with themselves, such as BENEFITSTATUS to BENEFITSTATUS. The methods share no
 * state and can be called in any order. Each call builds a new dictionary from literals, so a
 * caller that edits its copy leaves later calls untouched.
 */
using System.Collections.Generic;

namespace HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Holds no fields; an instance serves only to reach the three builder methods, and separate
    /// instances return equal tables.
    /// </summary>
    public class DefaultKeyValue
    {
        /// <summary>
        /// Builds the table for names such as IDs, dates, communication numbers, race entries and
        /// several coded fields. Keys are upper-case and the dictionary uses the default ordinal,
        /// case-sensitive comparer, so a caller must pass keys in upper case: TryGetValue with
        /// "memberid1" finds nothing, while "MEMBERID1" yields "MEMBERIDTYPE1".
        /// </summary>
        public Dictionary<string, string> getEnrollmentDefaultKeyValue()
        {
            // A collection initializer calls Add for each pair, so a repeated key throws
            // ArgumentException when the method runs rather than at compile time; a new pair must
            // use a key not already listed. Race entries run the other way from the numbered
            // families: the key ends in _2 and the value is the same number ending in _1, so
            // MEMBERRACE3_2 gives MEMBERRACE3_1. The value for TPAID keeps its mixed case,
            // "TPAIDType", and is returned exactly as written.
            Dictionary<string, string> dictDefaultKeyValue = new Dictionary<string, string>
                    {
                        {"MASTERPOLICYNUMBER",                "MASTERPOLICYNUMBER"},
                        {"SPONSORID",                         "SPONSORIDTYPE"},
                        {"PAYERID",                           "PAYERIDTYPE"},
                        {"TPAID",                             "TPAIDType"},
                        {"BROKERID",                          "BROKERIDTYPE"},
                        {"BROKERENTITYCODE",                  "BROKERENTITYCODE"},
                        {"TPAENTITYCODE",                     "TPAENTITYCODE"},
                        {"MAINTENANCETYPE",                   "MAINTENANCETYPE"},
                        {"BENEFITSTATUS",                     "BENEFITSTATUS"},
                        {"MEDICAREPLANCODE",                  "MEDICAREPLANCODE"},
                        {"MEDICAREELIGIBILITYREASON",         "MEDICAREELIGIBILITYREASON"},
                        {"COBRACODE",                         "COBRACODE"},
                        {"EMPLOYMENTSTATUS",                  "EMPLOYMENTSTATUS"},
                        {"STUDENTSTATUS",                     "STUDENTSTATUS"},
                        {"MEMBERID1",                         "MEMBERIDTYPE1"},
                        {"MEMBERID2",                         "MEMBERIDTYPE2"},
                        {"MEMBERID3",                         "MEMBERIDTYPE3"},
                        {"MEMBERID4",                         "MEMBERIDTYPE4"},
                        {"MEMBERID5",                         "MEMBERIDTYPE5"},
                        {"MEMBERID6",                         "MEMBERIDTYPE6"},
                        {"MEMBERID7",                         "MEMBERIDTYPE7"},
                        {"MEMBERID8",                         "MEMBERIDTYPE8"},
                        {"MEMBERID9",                         "MEMBERIDTYPE9"},
                        {"MEMBERID10",                        "MEMBERIDTYPE10"},
                        {"MEMBERID11",                        "MEMBERIDTYPE11"},
                        {"MEMBERID12",                        "MEMBERIDTYPE12"},
                        {"MEMBERID13",                        "MEMBERIDTYPE13"},
                        {"DATE1",                             "DATETYPE1"},
                        {"DATE2",                             "DATETYPE2"},
                        {"DATE3",                             "DATETYPE3"},
                        {"DATE4",                             "DATETYPE4"},
                        {"DATE5",                             "DATETYPE5"},
                        {"DATE6",                             "DATETYPE6"},
                        {"MEMBERID",                          "MEMBERIDTYPE"},
                        {"INCORRECTID",                       "INCORRECTIDTYPE"},
                        {"CUSTODIANID",                       "CUSTODIANIDTYPE"},
                        {"RESPONSIBLEID",                     "RESPONSIBLEIDTYPE"},
                        {"COMMUNICATIONNUMBER1",              "COMMQUAL1"},
                        {"COMMUNICATIONNUMBER2",              "COMMQUAL2"},
                        {"COMMUNICATIONNUMBER3",              "COMMQUAL3"},
                        {"EMPLOYERCOMMNUMBER1",               "EMPLOYERCOMMQUAL1"},
                        {"EMPLOYERCOMMNUMBER2",               "EMPLOYERCOMMQUAL2"},
                        {"EMPLOYERCOMMNUMBER3",               "EMPLOYERCOMMQUAL3"},
                        {"SCHOOLCOMMNUMBER1",                 "SCHOOLCOMMQUAL1"},
                        {"SCHOOLCOMMNUMBER2",                 "SCHOOLCOMMQUAL2"},
                        {"SCHOOLCOMMNUMBER3",                 "SCHOOLCOMMQUAL3"},
                        {"CUSTODIANCOMMNUMBER1",              "CUSTODIANCOMMQUAL1"},
                        {"CUSTODIANCOMMNUMBER2",              "CUSTODIANCOMMQUAL2"},
                        {"CUSTODIANCOMMNUMBER3",              "CUSTODIANCOMMQUAL3"},
                        {"RESPONSIBLECOMMNUMBER1",            "RESPONSIBLECOMMQUAL1"},
                        {"RESPONSIBLECOMMNUMBER2",            "RESPONSIBLECOMMQUAL2"},
                        {"RESPONSIBLECOMMNUMBER3",            "RESPONSIBLECOMMQUAL3"},
                        {"MEMBERRACE1_2",                     "MEMBERRACE1_1"},
                        {"MEMBERRACE2_2",                     "MEMBERRACE2_1"},
                        {"MEMBERRACE3_2",                     "MEMBERRACE3_1"},
                        {"MEMBERRACE4_2",                     "MEMBERRACE4_1"},
                        {"MEMBERRACE5_2",                     "MEMBERRACE5_1"},
                        {"MEMBERRACE6_2",                     "MEMBERRACE6_1"},
                        {"MEMBERRACE7_2",                     "MEMBERRACE7_1"},
                        {"MEMBERRACE8_2",                     "MEMBERRACE8_1"},
                        {"MEMBERRACE9_2",                     "MEMBERRACE9_1"},
                        {"MEMBERRACE10_2",                    "MEMBERRACE10_1"},
                        {"HEALTHRELATEDCODE",                 "HEALTHRELATEDCODE"},
                        {"LANGUAGEUSE",                       "LANGUAGEUSE"},
                        {"LANGUAGEUSE2",                      "LANGUAGEUSE2"},
                        {"LANGUAGEUSE3",                      "LANGUAGEUSE3"},
                        {"RESPONSIBLETYPE",                   "RESPONSIBLETYPE"},
                        {"DISABILITYTYPE",                    "DISABILITYTYPE"},
                    };

            // Hands back the new dictionary; nothing else holds a reference to it.
            return dictDefaultKeyValue;
        }

        /// <summary>
        /// Builds the table for coverage, ID card, provider and COB names under the same rules as
        /// the enrollment table: upper-case keys, case-sensitive lookup, a fresh instance per call.
        /// MAINTENANCETYPE appears here as well as in the enrollment table, each time paired with
        /// itself, and the two tables remain independent dictionaries.
        /// </summary>
        public Dictionary<string,string> getBenefitDefaultKeyValue()
        {
            // Three patterns appear: numbered IDs pair with a qualifier of the same number
            // (COVERAGEID10 to COVERAGEIDQUAL10, PROVIDER3ID to PROVIDER3IDTYPE); provider
            // locations gain a QUALIFIER suffix (PROVIDER2LOCATION to PROVIDER2LOCATIONQUALIFIER);
            // the rest pair with themselves. The unnumbered PROVIDER and COB names are separate
            // keys from the numbered PROVIDER1 to PROVIDER5 and COB2 ones. Several COB values keep
            // mixed case, such as COB_CODE to "COB_Code" and COB_COMMNUM to "COB_CommQual", and
            // are returned as written.
            Dictionary<string, string> dictDefaultKeyValue = new Dictionary<string, string>
                    {
                        {"MAINTENANCETYPE",                   "MAINTENANCETYPE"},
                        {"INSURANCELINE",                     "INSURANCELINE"},
                        {"COVERAGELEVEL",                     "COVERAGELEVEL"},
                        {"COINSURANCE",                       "COINSURANCE"},
                        {"COVERAGEID1",                       "COVERAGEIDQUAL1"},
                        {"COVERAGEID2",                       "COVERAGEIDQUAL2"},
                        {"COVERAGEID3",                       "COVERAGEIDQUAL3"},
                        {"COVERAGEID4",                       "COVERAGEIDQUAL4"},
                        {"COVERAGEID5",                       "COVERAGEIDQUAL5"},
                        {"COVERAGEID6",                       "COVERAGEIDQUAL6"},
                        {"COVERAGEID7",                       "COVERAGEIDQUAL7"},
                        {"COVERAGEID8",                       "COVERAGEIDQUAL8"},
                        {"COVERAGEID9",                       "COVERAGEIDQUAL9"},
                        {"COVERAGEID10",                      "COVERAGEIDQUAL10"},
                        {"IDCARDTYPE1",                       "IDCARDTYPE1"},
                        {"IDCARDTYPE2",                       "IDCARDTYPE2"},
                        {"IDCARDTYPE3",                       "IDCARDTYPE3"},
                        {"IDCARDACTION1",                     "IDCARDACTION1"},
                        {"IDCARDACTION2",                     "IDCARDACTION2"},
                        {"IDCARDACTION3",                     "IDCARDACTION3"},
                        {"PROVIDERID",                        "PROVIDERIDTYPE"},
                        {"PROVIDER1ID",                       "PROVIDER1IDTYPE"},
                        {"PROVIDER2ID",                       "PROVIDER2IDTYPE"},
                        {"PROVIDER3ID",                       "PROVIDER3IDTYPE"},
                        {"PROVIDER4ID",                       "PROVIDER4IDTYPE"},
                        {"PROVIDER5ID",                       "PROVIDER5IDTYPE"},
                        {"PROVIDERRELATIONSHIP",              "PROVIDERRELATIONSHIP"},
                        {"PROVIDER1RELATIONSHIP",             "PROVIDER1RELATIONSHIP"},
                        {"PROVIDER2RELATIONSHIP",             "PROVIDER2RELATIONSHIP"},
                        {"PROVIDER3RELATIONSHIP",             "PROVIDER3RELATIONSHIP"},
                        {"PROVIDER4RELATIONSHIP",             "PROVIDER4RELATIONSHIP"},
                        {"PROVIDER5RELATIONSHIP",             "PROVIDER5RELATIONSHIP"},
                        {"PROVIDERLOCATION",                  "PROVIDERLOCATIONQUALIFIER"},
                        {"PROVIDER1LOCATION",                 "PROVIDER1LOCATIONQUALIFIER"},
                        {"PROVIDER2LOCATION",                 "PROVIDER2LOCATIONQUALIFIER"},
                        {"PROVIDER3LOCATION",                 "PROVIDER3LOCATIONQUALIFIER"},
                        {"PROVIDER4LOCATION",                 "PROVIDER4LOCATIONQUALIFIER"},
                        {"PROVIDER5LOCATION",                 "PROVIDER5LOCATIONQUALIFIER"},
                        {"COB_SEQUENCE",                      "COB_SEQUENCE"},
                        {"COB2_SEQUENCE",                     "COB2_SEQUENCE"},
                        {"COB_CODE",                          "COB_Code"},
                        {"COB2_CODE",                         "COB2_Code"},
                        {"COB_SERVICETYPECODE",               "COB_SERVICETYPECODE"},
                        {"COB2_SERVICETYPECODE",              "COB2_SERVICETYPECODE"},
                        {"COB_TYPE",                          "COB_TYPE"},
                        {"COB2_TYPE",                         "COB2_TYPE"},
                        {"COB_ID",                            "COB_IDTYPE"},
                        {"COB2_ID",                           "COB2_IDTYPE"},
                        {"COB_COMMNUM",                       "COB_CommQual"},
                        {"COB2_COMMNUM",                      "COB2_CommQual"},
                    };

            // Returns the freshly built table, which the caller then owns.
            return dictDefaultKeyValue;
        }

        /// <summary>
        /// Builds the smallest table: twelve reference-ID names, each paired with the qualifier of
        /// the same number, for example REFERENCEID7 to REFERENCEQUAL7.
        /// </summary>
        public Dictionary<string, string> getCategoryDefaultKeyValue()
        {
            // Keys run from REFERENCEID1 to REFERENCEID12 with no gaps; a name outside that range,
            // such as REFERENCEID13, is absent, so an indexer lookup on it throws
            // KeyNotFoundException while TryGetValue returns false.
            Dictionary<string, string> dictDefaultKeyValue = new Dictionary<string, string>
                    {
                        {"REFERENCEID1",                      "REFERENCEQUAL1"},
                        {"REFERENCEID2",                      "REFERENCEQUAL2"},
                        {"REFERENCEID3",                      "REFERENCEQUAL3"},
                        {"REFERENCEID4",                      "REFERENCEQUAL4"},
                        {"REFERENCEID5",                      "REFERENCEQUAL5"},
                        {"REFERENCEID6",                      "REFERENCEQUAL6"},
                        {"REFERENCEID7",                      "REFERENCEQUAL7"},
                        {"REFERENCEID8",                      "REFERENCEQUAL8"},
                        {"REFERENCEID9",                      "REFERENCEQUAL9"},
                        {"REFERENCEID10",                     "REFERENCEQUAL10"},
                        {"REFERENCEID11",                     "REFERENCEQUAL11"},
                        {"REFERENCEID12",                     "REFERENCEQUAL12"},
                    };

            return dictDefaultKeyValue;
        }


    }
}
