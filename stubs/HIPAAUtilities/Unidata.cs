// Stand-in for the outside HIPAAUtilities.Unidata helpers: the multivalue marks and field
// extraction.
using System;

namespace HIPAAUtilities
{
    public static class Unidata
    {
        public static readonly string FM = ((char)254).ToString();
        public static readonly string VM = ((char)253).ToString();
        public static readonly string SVM = ((char)252).ToString();
        public static readonly string TM = ((char)251).ToString();

        /// <summary>
        /// The n-th (1-based) part of the text split on the delimiter, or "".
        /// </summary>
        public static string Field(string s, string delimiter, int n)
        {
            if (string.IsNullOrEmpty(s) || n < 1)
            {
                return "";
            }
            string[] parts = s.Split(new[] { delimiter }, StringSplitOptions.None);
            return n <= parts.Length ? parts[n - 1] : "";
        }
    }
}
