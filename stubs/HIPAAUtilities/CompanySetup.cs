// Stand-in for the outside HIPAAUtilities company record: the default company, read from the
// COMPANY_SETUP table.
using System;

namespace HIPAAUtilities
{
    public class CompanySetup
    {
        public string FileID { get; private set; }

        public static bool ReadCompany(RegistryUtil reg, ILogUtil log, out CompanySetup company)
        {
            throw new NotImplementedException("issue: [create834]");
        }

        public static void SetID(RegistryUtil reg, ILogUtil log, string id)
        {
            throw new NotImplementedException("issue: [create834]");
        }
    }
}
