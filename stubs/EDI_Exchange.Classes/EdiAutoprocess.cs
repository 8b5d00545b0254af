// Stand-in for the exchange module's autoprocess settings: the outputs that inbox files get,
// kept in Autoprocess.txt in the module's folder.
using System.Collections.Generic;
using System.IO;

namespace EDI_Exchange.Classes
{
    public class AutoprocessSettings
    {
        public bool NeedToExportToDb;
        public bool NeedToCreateImage;
        public bool NeedToExportToAscii;
        public bool NeedToExportToExcel;
        public bool NeedToPrintForm;
        public string PrinterName;
    }

    public static class EdiAutoprocess
    {
        /// <summary>
        /// Reads Autoprocess.txt (keys ExportToDb, CreateImage, ExportToAscii, ExportToExcel,
        /// PrintForm: Yes/No; PrinterName). False when the module is not used or the file is
        /// missing or empty: the autoprocess options are not set.
        /// </summary>
        public static bool AutoProcessSettings(out AutoprocessSettings st)
        {
            st = null;
            if (!EdiExchange.EdiExchangeIsUsed)
            {
                return false;
            }
            Dictionary<string, string> values = KeyValueFile.Read(Path.Combine(EdiExchange.Folder, "Autoprocess.txt"));
            if (values == null || values.Count == 0)
            {
                return false;
            }
            st = new AutoprocessSettings
            {
                NeedToExportToDb = KeyValueFile.IsOn(values, "ExportToDb"),
                NeedToCreateImage = KeyValueFile.IsOn(values, "CreateImage"),
                NeedToExportToAscii = KeyValueFile.IsOn(values, "ExportToAscii"),
                NeedToExportToExcel = KeyValueFile.IsOn(values, "ExportToExcel"),
                NeedToPrintForm = KeyValueFile.IsOn(values, "PrintForm"),
                PrinterName = KeyValueFile.Value(values, "PrinterName")
            };
            return true;
        }
    }
}
