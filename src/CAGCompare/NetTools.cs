using System.Text.RegularExpressions;

namespace ZalsaVel.CAGCompare
{
    /// <summary>
    /// Network helpers.
    /// </summary>
    public static class NetTools
    {
        /// <summary>
        /// True when the name can stand as the machine in \\NAME\c$: letters and digits, with
        /// hyphens, underscores and dots after the first character.
        /// </summary>
        public static bool IsValidMachineName(string machineName)
        {
            return machineName != null && Regex.IsMatch(machineName, @"^[A-Za-z0-9][A-Za-z0-9._-]*$");
        }
    }
}
