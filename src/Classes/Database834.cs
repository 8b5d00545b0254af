/*
 * Opens its data connection through the base Oracle helper with the log from Log834.GetLog(), and
 * loads three static name-to-name dictionaries by passing each source name to the base
 * LoadDictionary.
 */
using HIPAAUtilities.Database;

using System.Collections.Generic;

namespace HIPAAEnrollmentMaster.Classes
{
    public class Database834 : DatabaseUtil
    {
        public static Dictionary<string, string> mDictEnrollmentTable;
        public static Dictionary<string, string> mDictDetailTable;
        public static Dictionary<string, string> mDictCategoriesTable;

        public Database834() : base(false, false, false) { }

        public override bool OpenDataConnection(bool closeConnection = false)
        {
            return OpenDataConnectionWithOracle(Log834.GetLog(), closeConnection);
        }

        /// <summary>
        /// Each call builds fresh dictionaries before loading, so repeated calls replace rather
        /// than merge; the fields stay null until this runs.
        /// </summary>
        public static void LoadCollections()
        {
            mDictEnrollmentTable = new Dictionary<string, string>();
            LoadDictionary("EnrollmentFields", mDictEnrollmentTable, false);

            mDictDetailTable = new Dictionary<string, string>();
            LoadDictionary("EnrollmentDetailFields", mDictDetailTable, false);

            mDictCategoriesTable = new Dictionary<string, string>();
            LoadDictionary("ReportingCategoriesFields", mDictCategoriesTable, false);
        }


    }
}
