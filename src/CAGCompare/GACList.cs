using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ZalsaVel.CAGCompare
{
    /// <summary>
    /// A list of all entries (GAC DLLs) installed on a machine.
    /// </summary>
    public class GACList
    {
        /// <summary>
        /// Path on the local machine to the GAC folder.
        /// </summary>
        private readonly string GACDirectory = @"\c$\Windows\assembly\GAC\";

        private readonly string GAC_32Directory = @"\c$\Windows\assembly\GAC_32\";
        private readonly string GAC_64Directory = @"\c$\Windows\assembly\GAC_64\";

        private readonly string GAC_MSILDirectory = @"\c$\Windows\assembly\GAC_MSIL\";

        private readonly string GAC4_MSILDirectory = @"\c$\Windows\Microsoft.NET\assembly\GAC_MSIL\";

        private readonly string GAC4_32Directory = @"\c$\Windows\Microsoft.NET\assembly\GAC_32\";

        private readonly string GAC4_64Directory = @"\c$\Windows\Microsoft.NET\assembly\GAC_64\";

        /// <summary>
        /// Assemblies in this GAC list.
        /// </summary>
        private List<GACEntry> assemblies = new List<GACEntry>();

       /// <summary>
       /// All entries in this GAC list.
       /// </summary>
       public List<GACEntry> Assemblies
        {
            get { return assemblies; }
            set { assemblies = value; }
        }

        private string machineName;

        /// <summary>
        /// The name of the local machine this GAC list belongs to.
        /// </summary>
        public string MachineName
        {
            get { return machineName; }
            set { machineName = value; }
        }

        /// <summary>
        /// Scans the local machine for all entries in the GAC and puts them in a list.
        /// </summary>
        public void LoadList(string machineName, string filter)
        {
            this.MachineName = machineName;
            // An empty filter matches every assembly folder; the filter only applies to
            // assembly-name folders, not version folders.
            if(filter.Length == 0)
                filter = "*";

            assemblies = new List<GACEntry>();
            // Each folder is read through the c$ administrative share, so the caller needs admin
            // rights on the target machine. The call order here sets the order of entries in the
            // list.
            GetGACFiles(@"\\" + machineName + GACDirectory, filter, "GAC");
            GetGACFiles(@"\\" + machineName + GAC_MSILDirectory, filter, "GAC_MSIL");
            GetGACFiles(@"\\" + machineName + GAC_32Directory, filter, "GAC_32");
            GetGACFiles(@"\\" + machineName + GAC_64Directory, filter, "GAC_64");

            GetGACFiles(@"\\" + machineName + GAC4_MSILDirectory, filter, "GAC4_MSIL");
            GetGACFiles(@"\\" + machineName + GAC4_32Directory, filter, "GAC4_32");
            GetGACFiles(@"\\" + machineName + GAC4_64Directory, filter, "GAC4_64");
        }

        #region Private data/methods
        private void GetGACFiles(String rootDirectory, string filter, string gacEntryType)
        {
            // An unreachable share or missing folder is skipped silently, so that GAC type just
            // contributes nothing.
            if (Directory.Exists(rootDirectory))
            {
                string[] assemblyDirectories = Directory.GetDirectories(rootDirectory, filter);
                string[] versionDirectories;
                string[] files;

                GACEntry gacEntry;
                foreach (string assemblyDirectory in assemblyDirectories)
                {
                    versionDirectories = Directory.GetDirectories(assemblyDirectory);
                    foreach (string verDir in versionDirectories)
                    {
                        files = Directory.GetFiles(verDir, "*.*");
                        gacEntry = new GACEntry();
                        gacEntry.GacType = gacEntryType;
                        gacEntry.MachineName = this.MachineName;
                        gacEntry.AssemblyName = Path.GetFileName(assemblyDirectory);
                        gacEntry.AssemblyVersion = GetVersionFromVersionToken(verDir);
                        gacEntry.Culture = GetCultureFromVersionToken(verDir);
                        gacEntry.PublicKeyToken = GetTokenFromVersionToken(verDir);
                        gacEntry.AssemblyPath = files;

                        // If a folder holds several .dll or .exe files, the last one found sets
                        // FileSize and CreationDate. The extension is matched in any case, as
                        // Windows file names are.
                        foreach (string file in files)
                        {
                            if (file.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) // For some assemblies CreationTime only holds the date, make sure we catch the right file
                            {
                                FileInfo fileInfo = new FileInfo(file);
                                gacEntry.FileSize = fileInfo.Length;
                                gacEntry.CreationDate = fileInfo.CreationTime;
                            }
                        }
                        
                        // Version folders with no files are left out, and duplicates are detected
                        // through GACEntry.Equals.
                        if (gacEntry.AssemblyPath.Length > 0 && !assemblies.Contains(gacEntry))
                            assemblies.Add(gacEntry);
                    }
                }
            }
        }

        /// <summary>
        /// AssemblyName_Version_Culture_PublicKeyToken, or v4.0_Version_Culture_PublicKeyToken
        /// </summary>
        private string GetProperVersionToken(string versionTokenDirectory)
        {
            string properTokenPart = Path.GetFileName(versionTokenDirectory);

            if(properTokenPart.StartsWith("v4.0_"))
                return properTokenPart.Remove(0, 5);
            else
                return properTokenPart;
        }

        private string GetTokenFromVersionToken(string versionToken)
        {
            string tokenPart = GetProperVersionToken(versionToken);
            // The token is everything after the last underscore: "0123456789abcdef" in the example
            // above.
            tokenPart = tokenPart.Substring(tokenPart.LastIndexOf("_") + 1);
            return tokenPart;
        }

        private string GetCultureFromVersionToken(string versionToken)
        {
            string tokenPart = GetProperVersionToken(versionToken);
            tokenPart = tokenPart.Substring(tokenPart.IndexOf("_") + 1);
            if (tokenPart.StartsWith("_"))
                tokenPart = "neutral";
            else
                tokenPart = tokenPart.Substring(0, tokenPart.IndexOf("_"));
            return tokenPart;
        }

        private Version GetVersionFromVersionToken(string versionToken)
        {
            string tokenPart = GetProperVersionToken(versionToken);
            // The folder name must contain an underscore and start with a valid version, otherwise
            // Substring or the Version constructor throws.
            tokenPart = tokenPart.Substring(0, tokenPart.IndexOf("_"));
            return new Version(tokenPart);
        }

        /// <summary>
        /// Returns the assembly entries that don't exists in compareTo.
        /// </summary>
        /// <param name="compareTo"></param>
        /// <returns></returns>
        public List<GACEntry> GetUnique(List<GACEntry> compareTo)
        {
            #region Returns unique to system
            bool found = false;
            List<GACEntry> unique = new List<GACEntry>();
            foreach (GACEntry asm1 in assemblies)
            {
                found = false;
                foreach (GACEntry asm2 in compareTo)
                {
                    // Matching uses GACEntry.Equals; an entry is unique only if no entry in
                    // compareTo equals it.
                    if (asm1.Equals(asm2))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    unique.Add(asm1);
            }
            return unique;
            #endregion
        }

        /// <summary>
        /// Returns a list of assemblies that are located in both lists but with different versions.
        /// </summary>
        public List<GACEntry> GetUniqueVersion(List<GACEntry> compareTo)
        {
            #region Returns unique version
            bool isInList = false;
            bool foundSameVersion = false;

            List<GACEntry> uniqueVersion = new List<GACEntry>();
            foreach (GACEntry asm1 in assemblies)
            {
                isInList = false;
                foundSameVersion = false;
                foreach (GACEntry asm2 in compareTo)
                {
                    // An entry is added when compareTo has the same assembly name but no entry
                    // with that name has an equal version. Names missing from compareTo entirely
                    // are not added.
                    if (asm1.AssemblyName == asm2.AssemblyName)
                    {
                        isInList = true;

                        // Version number has to be the same.
                        if (asm1.AssemblyVersion.Equals(asm2.AssemblyVersion))
                        {                            
                            foundSameVersion = true;
                            break;
                        }
                    }
                }
                
                if (isInList && !foundSameVersion)
                    uniqueVersion.Add(asm1);

            }
            return uniqueVersion;
            #endregion
        }
        #endregion
    }
}
