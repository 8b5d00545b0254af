// Stand-in for the exchange module's file naming: the default name of an outgoing file.
using System;
using HIPAAUtilities;
using HIPAAUtilities.CreateFiles;

namespace EDI_Exchange.Classes.FileNames
{
    public class FileNames
    {
        public class FileNameCreator
        {
            public FileNameCreator(string fileType, string marketCode, string frequency)
            {
                throw new NotImplementedException("issue: [create834]");
            }

            public string FileName { get; private set; }

            public bool GetDefaultFileName(string fileID, string outboxDir, ICreateString creator, CompanySetup company, TradingPartnerUtility tp)
            {
                throw new NotImplementedException("issue: [create834]");
            }
        }
    }
}
