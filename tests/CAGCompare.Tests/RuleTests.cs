/*
 * Checks the parsing and matching rules against the two machine folders that OnTwoMachines lays
 * out fresh before each test. GACList turns cache folder names into entries, GACEntry equality
 * ignores the machine, NetTools screens machine names, and HTMLReportWriter reports a failed write
 * through LastError.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ZalsaVel.CAGCompare.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests : OnTwoMachines
    {
        [Fact]
        public void LoadListReadsTheEntriesFromTheFolderNames()
        {
            GACList a = new GACList(), b = new GACList();
            // The "B*" filter leaves only Beta on CAGTESTA, which lets Single succeed; the empty
            // filter on CAGTESTB still yields Alpha.
            a.LoadList("CAGTESTA", "B*");
            b.LoadList("CAGTESTB", "");

            GACEntry beta = a.Assemblies.Single();
            Assert.Equal("Beta", beta.AssemblyName);
            Assert.Equal(new Version(4, 0, 0, 0), beta.AssemblyVersion);
            Assert.Equal("de-DE", beta.Culture);
            Assert.Equal(Token, beta.PublicKeyToken);
            Assert.Equal("GAC4_MSIL", beta.GacType);
            Assert.Equal("CAGTESTA", beta.MachineName);
            // Beta on CAGTESTA is a copy of Large, so its size must match Large's.
            Assert.Equal(new FileInfo(Large).Length, beta.FileSize);
            Assert.Equal("neutral", b.Assemblies.First(entry => entry.AssemblyName == "Alpha").Culture);
            // Gamma's folder on CAGTESTB holds no dll, so it yields no entry.
            Assert.DoesNotContain(b.Assemblies, entry => entry.AssemblyName == "Gamma");
        }

        [Fact]
        public void EntriesAreEqualAcrossMachinesButNotAcrossGacTypes()
        {
            GACEntry entry = new GACEntry() { AssemblyName = "A", AssemblyVersion = new Version(1, 0), Culture = "neutral", PublicKeyToken = Token, GacType = "GAC_MSIL", MachineName = "ONE" };
            GACEntry onOther = new GACEntry() { AssemblyName = "A", AssemblyVersion = new Version(1, 0), Culture = "neutral", PublicKeyToken = Token, GacType = "GAC_MSIL", MachineName = "TWO", FileSize = 5 };
            GACEntry otherType = new GACEntry() { AssemblyName = "A", AssemblyVersion = new Version(1, 0), Culture = "neutral", PublicKeyToken = Token, GacType = "GAC_32", MachineName = "ONE" };

            // MachineName and FileSize differ here, so equality and the hash ignore both.
            Assert.True(entry.Equals(onOther));
            Assert.Equal(entry.GetHashCode(), onOther.GetHashCode());
            Assert.False(entry.Equals(otherType));
        }

        [Fact]
        public void MachineNamesMustFitInAnAdminSharePath()
        {
            Assert.True(NetTools.IsValidMachineName("SRV-01"));
            Assert.True(NetTools.IsValidMachineName("build_2.corp.local"));
            // Each name holds a space, a separator, "..", "$" or nothing; passing it as the
            // message shows which one failed.
            foreach (string name in new[] { "", " ", "bad name", @"a\b", "a/b", "..", "a$" })
                Assert.False(NetTools.IsValidMachineName(name), name);
        }

        [Fact]
        public void AReportThatCannotBeWrittenGivesTheReason()
        {
            HTMLReportWriter writer = new HTMLReportWriter();
            writer.AddHeading1("x");

            Assert.False(writer.WriteDocument("/CAGTESTA/no such folder/report.htm"));
            Assert.False(string.IsNullOrEmpty(writer.LastError));
        }
    }
}
