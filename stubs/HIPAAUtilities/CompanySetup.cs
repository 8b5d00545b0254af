// Stand-in for the outside HIPAAUtilities company record: the default company, read from the
// COMPANY_SETUP table.
using System;
using System.Data;
using System.Data.Common;
using HIPAAUtilities.Database;

namespace HIPAAUtilities
{
    /// <summary>
    /// A row of the COMPANY_SETUP table (src/Scripts). The ID of the default company is kept in
    /// the setting CompanyID.
    /// </summary>
    public class CompanySetup
    {
        private const string CompanyIdKey = "CompanyID";

        /// <summary>
        /// The file ID that begins the default names of outgoing files.
        /// </summary>
        public string FileID { get; private set; }

        /// <summary>
        /// The interchange sender ID qualifier (ISA05).
        /// </summary>
        internal string SenderIDQualifier { get; private set; }

        /// <summary>
        /// The interchange sender ID (ISA06).
        /// </summary>
        internal string SenderID { get; private set; }

        /// <summary>
        /// The application sender's code (GS02).
        /// </summary>
        internal string ApplicationSenderCode { get; private set; }

        /// <summary>
        /// Reads the default company from the COMPANY_SETUP table. False, with a null company,
        /// when no default company is set (logged as an event) or it cannot be read (logged as an
        /// error).
        /// </summary>
        public static bool ReadCompany(RegistryUtil reg, ILogUtil log, out CompanySetup company)
        {
            company = null;
            string id = reg.RegistryValue(CompanyIdKey).Trim();
            if (id == "")
            {
                log.LogEvent("No default company is set.");
                return false;
            }
            DatabaseUtil db = new DatabaseUtil(false, false, false);
            try
            {
                if (!db.OpenDataConnection())
                {
                    log.ErrorMessage("The default company " + id + " cannot be read: no database connection.");
                    return false;
                }
                using (DbCommand command = db.provider.CreateCommand())
                {
                    command.Connection = db.CurrentConnection;
                    command.CommandText = "SELECT * FROM COMPANY_SETUP WHERE ID = @id";
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@id";
                    parameter.Value = id;
                    command.Parameters.Add(parameter);
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            log.ErrorMessage("The default company " + id + " is not in the table COMPANY_SETUP.");
                            return false;
                        }
                        company = new CompanySetup
                        {
                            FileID = Text(reader, "FileID"),
                            SenderIDQualifier = Text(reader, "SenderIDQualifier"),
                            SenderID = Text(reader, "SenderID"),
                            ApplicationSenderCode = Text(reader, "ApplicationSenderCode")
                        };
                    }
                }
                return true;
            }
            catch (DbException ex)
            {
                log.ErrorMessage("The default company " + id + " cannot be read: " + ex.Message);
                return false;
            }
            finally
            {
                db.CloseConnection();
            }
        }

        /// <summary>
        /// Stores the ID of the default company.
        /// </summary>
        public static void SetID(RegistryUtil reg, ILogUtil log, string id)
        {
            reg[CompanyIdKey] = (id ?? "").Trim();
        }

        private static string Text(IDataRecord record, string column)
        {
            for (int i = 0; i < record.FieldCount; i++)
            {
                if (string.Equals(record.GetName(i), column, StringComparison.OrdinalIgnoreCase))
                {
                    return record.IsDBNull(i) ? "" : Convert.ToString(record.GetValue(i)).Trim();
                }
            }
            return "";
        }
    }
}
