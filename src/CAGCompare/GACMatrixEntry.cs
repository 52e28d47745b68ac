using System;
using System.Collections.Generic;

namespace ZalsaVel.CAGCompare
{
    /// <summary>
    /// A comparison between several GAC lists.
    /// </summary>
    public class GACMatrixEntry : IComparable
    {
        #region Public constructors
        /// <summary>
        /// GACEntryName stays null with this constructor, and CompareTo needs it set before entries
        /// are sorted.
        /// </summary>
        public GACMatrixEntry() { }
        
        /// <summary>
        /// Constructor without file size.
        /// </summary>
        public GACMatrixEntry(string assemblyName, string version, string culture, string publicKeyToken, string gacType)
        {
            // The name is lower-cased, then each dotted part is capitalised, e.g.
            // "system.data.SQLServerCe" becomes "System.Data.Sqlserverce".
            assemblyName = this.ToTitle(assemblyName, '.');
            this.GACEntryName = string.Format("{0} ({1}, {2}, {3}, {4})", assemblyName, version, culture, publicKeyToken, gacType);
        }

        /// <summary>
        /// Constructor with file size.
        /// </summary>
        public GACMatrixEntry(string assemblyName, string version, string culture, string publicKeyToken, long fileSizeBytes, string gacType)
        {
            assemblyName = this.ToTitle(assemblyName, '.');
            // Integer division truncates the size, e.g. 1536 bytes shows as "1 KB" and anything
            // under 1024 bytes as "0 KB".
            this.GACEntryName = string.Format("{0} ({1}, {2}, {3}, {4} KB, {5})", assemblyName, version, culture, publicKeyToken, fileSizeBytes / 1024, gacType);
        }
        #endregion

        /// <summary>
        /// Complete name of an assembly. Sample:
        /// 'System.Data.SqlServerCe (3.5.1.0, Neutral, B77A5C561934E089, GAC_MSIL)'
        /// </summary>
        public string GACEntryName { get; set; }

        /// <summary>
        /// The path on the local filesystem where the assembly is located.
        /// </summary>
        public string EntryPath { get; set; }

        /// <summary>
        /// A list of all machines that contains this entry.
        /// </summary>
        public List<string> Machines { get; set; }

        #region Public methods
        public int CompareTo(object gacMatrixEntry2)
        {
            // Null or any other type compares as equal (0), so such items end up in no defined
            // position when sorted.
            if (gacMatrixEntry2 is GACMatrixEntry)
                return this.CompareTo((GACMatrixEntry)gacMatrixEntry2);
            else
                return 0;
        }

        public int CompareTo(GACMatrixEntry gacMatrixEntry2)
        {
            // This is a culture-sensitive compare of the whole display name, so entries sort by
            // title-cased name first, then by version text.
            return this.GACEntryName.CompareTo(gacMatrixEntry2.GACEntryName);
        }
        #endregion


        #region Private methods

        private string ToTitle(string thisString, char separator)
        {
            string[] splitted = thisString.ToLower().Split(separator);
            string retString = "";
            foreach (string subStr in splitted)
            {
                if (subStr.Length > 1)
                    retString += subStr.Substring(0, 1).ToUpper() + subStr.Substring(1);
                else
                    retString += subStr.ToUpper();

                // The separator is appended after every part and the trailing one is trimmed
                // below; Trim also drops leading separators from the input.
                retString += separator;
            }
            retString = retString.Trim(separator);
            return retString;
        }
        #endregion
    }
}
