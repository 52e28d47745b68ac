using System.Collections.Generic;

namespace ZalsaVel.CAGCompare
{
    /// <summary>
    /// Comparison matrix between several GAC lists.
    /// </summary>
    public class GACMatrix
    {
        /// <summary>
        /// All the machines included in the comparison.
        /// </summary>
        public List<string> Machines { get; set; }

        /// <summary>
        /// The entries included in the comparison.
        /// </summary>
        public List<GACMatrixEntry> gacMatrixEntries = new List<GACMatrixEntry>();
    }
}
