using System;

namespace ZalsaVel.CAGCompare
{
    /// <summary>
    /// One assembly (a version folder) found in the GAC of a machine.
    /// </summary>
    public class GACEntry
    {
        /// <summary>
        /// The GAC folder the entry was found in, e.g. 'GAC_MSIL' or 'GAC4_MSIL'.
        /// </summary>
        public string GacType { get; set; }

        /// <summary>
        /// The machine whose GAC holds the entry.
        /// </summary>
        public string MachineName { get; set; }

        public string AssemblyName { get; set; }

        public Version AssemblyVersion { get; set; }

        public string Culture { get; set; }

        public string PublicKeyToken { get; set; }

        /// <summary>
        /// The files in the version folder, as paths on the machine's share.
        /// </summary>
        public string[] AssemblyPath { get; set; }

        public long FileSize { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Entries are equal when name, version, culture, token and GAC type are the same; the
        /// machine is left out so that the lists of two machines can be compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            GACEntry other = obj as GACEntry;
            return other != null
                && this.AssemblyName == other.AssemblyName
                && object.Equals(this.AssemblyVersion, other.AssemblyVersion)
                && this.Culture == other.Culture
                && this.PublicKeyToken == other.PublicKeyToken
                && this.GacType == other.GacType;
        }

        public override int GetHashCode()
        {
            return string.Format("{0}|{1}|{2}|{3}|{4}", AssemblyName, AssemblyVersion, Culture, PublicKeyToken, GacType).GetHashCode();
        }
    }
}
